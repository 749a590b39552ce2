using System;

namespace DalraVo.Ranking
{
    [Serializable]
    public struct SubRank
    {
        public int subRankId;
        public int reachPoint;
        public string subRankName;
    }

    /// <summary>
    /// A league: its sub-ranks in ascending reachPoint order.
    /// </summary>
    [Serializable]
    public class Rank
    {
        public SubRank[] subRanks;
    }
}
