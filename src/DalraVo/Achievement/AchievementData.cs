/*
 * Asset for one achievement whose unlock and reward-collected state live in PlayerPrefs, under
 * keys built from its id. Init must run before any status call, because until then both save keys
 * are unset. CheckPoint compares a score with the target and persists an unlock. CanCollectReward
 * and CollectReward then gate a one-time reward.
 */
using UnityEngine;

namespace DalraVo.Achievement
{
    [CreateAssetMenu(fileName = "AchievementData", menuName = "AchievementSystem/AchievementData")]
    public class AchievementData : ScriptableObject
    {
        [SerializeField]
        private string displayName;
        [SerializeField]
        private string id;
        [SerializeField]
        private AchievementType type;
        [SerializeField]
        private string description;
        [SerializeField]
        private int targetPoint;
        [SerializeField]
        private Sprite visual;
        [SerializeField]
        private int reward;
        [SerializeField]
        private int level;
        /// <summary>
        /// Sets the direction of the check: true unlocks once the point reaches the target, false
        /// once it falls below it.
        /// </summary>
        [SerializeField]
        private bool largerIsBetter = true;

        private string unlockSaveTag;
        private string collectSaveTag;

        public string DisplayName
        {
            get { return displayName; }
        }
        public string Id
        {
            get { return id; }
        }
        public AchievementType Type
        {
            get { return type; }
        }
        public bool LargerIsBetter
        {
            get { return largerIsBetter; }
        }
        public string Description
        {
            get { return description; }
        }
        public int TargetPoint
        {
            get { return targetPoint; }
        }
        public Sprite Visual
        {
            get { return visual; }
        }
        public int Reward
        {
            get { return reward; }
        }
        public int Level
        {
            get { return level; }
        }

        public virtual void Init()
        {
            //Set Save Tags
            unlockSaveTag = string.Format("Achievement_Unlock_{0}", id);
            // Saved state is keyed only by id, so two assets with the same id share unlock and
            // collect status.
            collectSaveTag = string.Format("Achievement_Collect_{0}", id);
        }

        public AchievementStatus GetAchievementStatus()
        {
            // The stored int is cast back to the enum, and a missing key reads as Locked.
            return (AchievementStatus)PlayerPrefs.GetInt(unlockSaveTag, (int)AchievementStatus.Locked);
        }

        public AchievementStatus CheckPoint(int point)
        {
            if (GetAchievementStatus() == AchievementStatus.Locked)
            {
                // Example with target 100: when larger is better, a point of 100 unlocks;
                // otherwise 99 unlocks but 100 does not, because that comparison is strict.
                if (LargerIsBetter && targetPoint <= point)
                {
                    PlayerPrefs.SetInt(unlockSaveTag, (int)AchievementStatus.Unlocked);
                    return AchievementStatus.Unlocked;
                }
                else if (!LargerIsBetter && targetPoint > point)
                {
                    PlayerPrefs.SetInt(unlockSaveTag, (int)AchievementStatus.Unlocked);
                    return AchievementStatus.Unlocked;
                }
                else
                {
                    return AchievementStatus.Locked;
                }
            }
            else
            {
                // Once unlocked, an achievement stays unlocked and later points are not compared.
                return AchievementStatus.Unlocked;
            }
        }

        public bool IsRewardCollected()
        {
            return PlayerPrefs.GetInt(collectSaveTag, 0) == 1;
        }

        public bool CanCollectReward()
        {
            if (GetAchievementStatus() == AchievementStatus.Unlocked && IsRewardCollected() == false)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool CollectReward()
        {
            if (IsRewardCollected() == false)
            {
                // Unlock status is not checked here, only in CanCollectReward; this returns true
                // just once per saved id.
                PlayerPrefs.SetInt(collectSaveTag, 1);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
