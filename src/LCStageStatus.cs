/*
 * Holds one stage's unlock flag and star count and converts it to and from a three-field string
 * record used in LCLevelManager's saved progress.
 */
using UnityEngine;
using System;

public class LCStageStatus
{
    /// <summary>
    /// A new stage starts locked with zero stars.
    /// </summary>
    public LCStageStatus(int stageId)
    {
        this.stageId = stageId;
        isUnlocked = false;
        collectedStars = 0;
    }

    public LCStageStatus(int stageId, bool isUnlocked, int collectedStars)
    {
        this.stageId = stageId;
        this.isUnlocked = isUnlocked;
        this.collectedStars = collectedStars;
    }

    public int stageId { get; private set; }

    public bool isUnlocked { get; private set; }

    public int collectedStars { get; private set; }

    public void UpdateIsUnlocked(bool isUnlocked)
    {
        this.isUnlocked = isUnlocked;
    }

    public void UpdateCollectedStars(int collectedStars)
    {
        this.collectedStars = collectedStars;
    }

    /// <summary>
    /// For example, stage 12, unlocked, with 3 stars and delimiter "," gives "12,1,3".
    /// </summary>
    public static string ToPlayerPrefString(LCStageStatus stageStatus, string delimiter)
    {
        return stageStatus.stageId.ToString() + delimiter
               + Convert.ToInt32(stageStatus.isUnlocked).ToString() + delimiter
               + stageStatus.collectedStars.ToString();
    }

    /// <summary>
    /// Requires exactly three fields, and the flag is true only for "1". Unparsable numbers yield
    /// null instead of an exception.
    /// </summary>
    public static LCStageStatus GenerateFromPlayerPrefString(string playerPrefString, string delimiter)
    {
        string[] words = playerPrefString.Split(new string[] { delimiter }, StringSplitOptions.None);
        if (words == null || words.Length != 3)
        {
            Debug.Log("Wrong format. Return null.");
            return null;
        }
        try{
            int stageId = Convert.ToInt32(words[0]);
            bool isUnlocked = (words[1] == "1");
            int collectedStars = Convert.ToInt32(words[2]);

            return new LCStageStatus(stageId, isUnlocked, collectedStars);
        }
        catch (Exception){
            Debug.Log("Wrong format. Return null.");
            return null;
        }
    }
}
