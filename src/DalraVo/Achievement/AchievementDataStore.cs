/*
 * Asset that lists all achievements and a sprite for each achievement type. Init forwards to every
 * achievement's Init, so it must run before any of them reads or writes saved status.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DalraVo.Achievement
{
    [CreateAssetMenu(fileName = "AchievementDataStore", menuName = "AchievementSystem/AchievementDataStore")]
    public class AchievementDataStore : ScriptableObject
    {
        public void Init()
        {
            foreach (var achievement in Achievements)
            {
                achievement.Init();
            }
        }

        public List<AchievementData> Achievements;
        [SerializeField]
        public AchievementTypeVisual[] AchievementVisuals;

        [Serializable]
        public struct AchievementTypeVisual
        {
            public AchievementType type;
            public Sprite visual;
        }
    }
}
