/*
 * Keeps the player's current sub-rank, stored in PlayerPrefs as its ID, and looks ranks up in the
 * LevellingData table of leagues and their sub-ranks. Awake restores the saved rank or falls back
 * to ZeroRank. SetRank maps a score to the last sub-rank in table order whose reachPoint the score
 * meets. The class also answers next-rank, previous-rank and points-remaining questions and deals
 * bronze, silver or gold ranks to AI opponents using a running histogram.
 */
using System.Linq;
using System;
using UnityEngine;

namespace DalraVo.Ranking
{
    public class RankingManager : MonoBehaviour
    {
        private static RankingManager _instance;
        public static RankingManager Instance => _instance;

        public RankingData LevellingData;
        private static int rankID;
        private static SubRank _currentRank;

        /// <summary>
        /// Counts the AI ranks dealt in the current batch: index 0 holds bronze, 1 silver and 2
        /// gold.
        /// </summary>
        int[] AiRankHistogram = new int[3];

        private void Awake()
        {
            _instance = this;
            // -1 is the PlayerPrefs default, meaning that no rank has been saved yet.
            if (RankID == -1)
                CurrentRank = LevellingData.ZeroRank;
            else
                CurrentRank = GetRankWithID(RankID);
        }

        public static int RankID
        {
            get { return PlayerPrefs.GetInt("CurrentRankID", -1); }
            set { PlayerPrefs.SetInt("CurrentRankID", value); }
        }

        /// <summary>
        /// Static, so it outlives any single instance; assigning it also writes the ID to
        /// PlayerPrefs.
        /// </summary>
        public static SubRank CurrentRank
        {
            get
            {
                return _currentRank;
            }
            set
            {
                RankID = value.subRankId;
                _currentRank = value;
            }
        }

        public void SetRank(int value)
        {
            // A score above TotalPoint goes straight to the last sub-rank of the last league.
            // Otherwise every sub-rank is scanned and the last one whose reachPoint is at most the
            // score wins; with reach points 0, 100 and 250, a score of 180 picks the 100 sub-rank.
            // If none match, the -1 sentinel leads to ZeroRank.
            if (value <= LevellingData.TotalPoint)
            {
                var maxRank = new SubRank();
                maxRank.subRankId = -1;
                foreach (var item in LevellingData.Ranking)
                {
                    foreach (var subRank in item.subRanks)
                    {
                        if (value >= subRank.reachPoint)
                        {
                            maxRank = subRank;
                        }
                    }
                }
                if (maxRank.subRankId == -1)
                {
                    CurrentRank = LevellingData.ZeroRank;
                }
                else
                {
                    CurrentRank = maxRank;
                }
            }
            else
            {
                var lastLigue = LevellingData.Ranking.Last();
                var lastSubRank = lastLigue.subRanks.Last();
                CurrentRank = lastSubRank;
            }
        }

        private int GetPreviousRankID()
        {
            // -1 marks that there is no previous rank, and GetRankWithID then finds nothing for it
            // unless the table holds that ID.
            if (CurrentRank.subRankId > 0)
                return CurrentRank.subRankId - 1;
            else
                return -1;
        }

        private int GetNextRankID()
        {
            if (CurrentRank.subRankId < LevellingData.RankCount - 1)
                return CurrentRank.subRankId + 1;
            else
                return -1;
        }

        public SubRank GetNextRank()
        {
            return GetRankWithID(GetNextRankID());
        }

        public SubRank GetPrevRank()
        {
            return GetRankWithID(GetPreviousRankID());
        }

        public int Remaining4NextLevel(int currentValue)
        {
            var nextRank = GetNextRank();
            if (nextRank.subRankId != -1)
            {
                // Returns the points still needed, so a next reach point of 300 and a value of 220
                // give 80. When the value already meets the next reach point, the expression adds
                // up to nextRank.reachPoint. At the top rank the result is 0.
                var currentDif = nextRank.reachPoint - currentValue;
                return currentDif > 0 ? currentDif : CurrentRank.reachPoint + (nextRank.reachPoint - CurrentRank.reachPoint);
            }
            else
            {
                return 0;
            }
        }

        public bool CanOpenABadge(int currentValue)
        {
            // The last rank has no next badge to open.
            if (CurrentRank.subRankId != LevellingData.RankCount - 1)
            {
                return (GetNextRank().reachPoint <= currentValue);
            }
            return false;
        }

        public SubRank GetRankWithID(int id)
        {
            var maxRank = new SubRank();
            maxRank.subRankId = -1;
            foreach (var item in LevellingData.Ranking)
            {
                // A miss shows up as a null subRankName on the FirstOrDefault result. The search
                // stops at the first league that holds the ID, and if none does, the returned rank
                // keeps ID -1.
                var r = item.subRanks.FirstOrDefault(s => s.subRankId == id);
                if (r.subRankName != null)
                {
                    maxRank = r;
                    break;
                }
            }
            return maxRank;
        }

        public int GetRankID4Ai(int totalAiCount)
        {
            // Starting at 1 counts the rank about to be dealt. When the count reaches totalAiCount
            // + 1, the batch starts over. With 100 AIs, deals 1 to 4 (1% to 4%) get gold, 5 to 19
            // get silver and 20 to 100 get bronze. With 20 AIs, the first deal is already 5%, so
            // none get gold.
            int handedOut = 1;

            for (int i = 0; i < AiRankHistogram.Length; i++)
            {
                handedOut += AiRankHistogram[i];
            }

            if (handedOut == totalAiCount + 1)
            {
                AiRankHistogram = new int[3];
                handedOut = 1;
            }

            float percentage = ((float)handedOut / totalAiCount) * 100;

            if (percentage < 5)
            {
                AiRankHistogram[2]++;
                return GetGoldID();
            }
            else if (percentage < 20)
            {
                AiRankHistogram[1]++;
                return GetSilverID();
            }
            else
            {
                AiRankHistogram[0]++;
                return GetBronzeID();
            }
        }

        private int GetBronzeID()
        {
            // Integer Random.Range excludes its upper bound, so bronze draws IDs from 0 to the
            // first league's sub-rank count minus one; silver and gold draw the same kind of range
            // offset by 6 and 12.
            return UnityEngine.Random.Range(0, LevellingData.Ranking[0].subRanks.Length);
        }

        private int GetSilverID()
        {
            return UnityEngine.Random.Range(6, 6 + LevellingData.Ranking[1].subRanks.Length);
        }

        private int GetGoldID()
        {
            return UnityEngine.Random.Range(12, 12 + LevellingData.Ranking[2].subRanks.Length);
        }

        public void SendAnalytic(int rankId)
        {
            // Analytics errors are logged and swallowed, so a failed send does not break the
            // caller.
            try
            {
                AnalyticManager.SendEvent(string.Format("GD_Player_Badge_{0}", rankId));
                AnalyticManager.LogGD_PlayerBadgeEvent(rankId);
            }
            catch (Exception e)
            {
                Debug.Log("error : " + e);
            }
        }
    }
}
