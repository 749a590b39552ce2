/*
 * Names the achievement kinds and the two states an achievement can be in.
 */
namespace DalraVo.Achievement
{
    public enum AchievementType
    {
        PlayEasterEvent
    }

    public enum AchievementStatus
    {
        Locked,
        Unlocked
    }
}
