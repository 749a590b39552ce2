/*
 * Serialized asset holding ranking settings (rank count, point total, auto-name flag, a zero rank,
 * the rank list and a curve), with no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.Ranking
{
    [CreateAssetMenu(fileName = "RankingDataStorage", menuName = "RankingSystem/RankingData")]
    public class RankingData : ScriptableObject
    {
        public int RankCount;
        public int TotalPoint;
        public bool AutoName;
        public SubRank ZeroRank;
        public List<Rank> Ranking = new List<Rank>();
        public AnimationCurve RankingCurve = new AnimationCurve();
    }
}
