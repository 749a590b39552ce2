/*
 * Holds the one AchievementSystem and its data store, and turns reported progress into unlock
 * events. CheckAchievement passes a value to each achievement of the given type. It raises
 * OnAchievementUnlocked only for those that go from Locked to Unlocked in that call, so listeners
 * hear each unlock once. The store's Init runs at wake, before any check.
 */
using System;
using UnityEngine;

namespace DalraVo.Achievement
{
    public class AchievementSystem : MonoBehaviour
    {
        private static AchievementSystem instance;
        public static AchievementSystem Instance { get { return instance; } }

        /// <summary>
        /// Raised with name, description and reward when an achievement unlocks.
        /// </summary>
        public static event Action<string, string, int> OnAchievementUnlocked;

        [SerializeField]
        private AchievementDataStore achievementDataStore;
        public AchievementDataStore AchievementDataStore { get { return achievementDataStore; } }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            achievementDataStore.Init();
        }

        public void CheckAchievement(AchievementType type, int value)
        {
            foreach (AchievementData achievement in achievementDataStore.Achievements)
            {
                if (achievement.Type != type)
                {
                    continue;
                }
                // Read before CheckPoint, which may change the status.
                bool wasLocked = achievement.GetAchievementStatus() == AchievementStatus.Locked;
                if (achievement.CheckPoint(value) == AchievementStatus.Unlocked && wasLocked && OnAchievementUnlocked != null)
                {
                    OnAchievementUnlocked(achievement.DisplayName, achievement.Description, achievement.Reward);
                }
            }
        }

        public bool CanCollectAnyReward()
        {
            // True if at least one achievement has a reward waiting; false for an empty list.
            return achievementDataStore.Achievements.Exists(a => a.CanCollectReward());
        }
    }
}
