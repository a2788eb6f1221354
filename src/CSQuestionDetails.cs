/*
 * Holds one player-made level as read from JSON, with an optional nested best-player record. It
 * also formats the level's creation time and a millisecond play duration for display.
 */
using Dallatix.Core;
using System;
using UnityEngine;

#region Used for Json Serialisation

[Serializable]
public class CSQuestionDetails
{
    public string uniqueId;

    public string createdBy;

    public long createdAtTS;

    public int crystals;

    public int traps;

    public int compltedCount;

    public BestPlayer bestPlayer;

    [Serializable]
    public class BestPlayer
    {
        public string playBy;

        public long timeSpend = -1;

        /// <summary>
        /// The record counts as filled when either a name is present or the time is non-negative,
        /// which the -1 default of timeSpend makes possible.
        /// </summary>
        public bool CheckIfInited()
        {
            return playBy != null || timeSpend >= 0;
        }
    }

    public CSQuestionDetails()
    {

    }

    public CSQuestionDetails(string uniqueId, int traps, int crystals, string createdBy, long createdAtTS)
    {
        this.uniqueId = uniqueId;
        this.traps = traps;
        this.crystals = crystals;
        this.createdBy = createdBy;
        this.createdAtTS = createdAtTS;
    }

    public string GetCreatedTimeFormatedString()
    {
        string createdTimeFormatedString = GameManager.GetTimeFormatedStringFromTimeStamp(createdAtTS, "CS_TIME_AGO", "CS_ON_A_DATE", false);

        return createdTimeFormatedString;
    }

    /// <summary>
    /// Turns milliseconds into minutes and zero-padded seconds; 125400 gives 125 seconds, so 2 and
    /// 05, shown as 2’05”.
    /// </summary>
    public static string GetTimeSpendFormatedString(long timeSpend)
    {
        int sec = (int)timeSpend / 1000;
        int minPart = sec / 60;
        int secPart = sec % 60;

        string timeSpendStr = minPart + "’" + secPart.ToString("00") + "”";
        return timeSpendStr;
    }
}

#endregion Used for Json Serialisation
