/*
 * Holds one question's progress (next-active flag, completion and stars) and converts it to and
 * from a four-field string record, which LCLevelManager joins into its saved progress. Values
 * change only through the Update methods.
 */
using UnityEngine;
using System;

public class LCQuestionStatus
{
    /// <summary>
    /// A fresh question is not next active, not completed and has no stars.
    /// </summary>
    public LCQuestionStatus(int questionId)
    {
        this.questionId = questionId;
        isNextActiveLevel = false;
        isCompleted = false;
        collectedStars = 0;
    }

    public LCQuestionStatus(int questionId, bool isNextActiveLevel, bool isCompleted, int collectedStars)
    {
        this.questionId = questionId;
        this.isNextActiveLevel = isNextActiveLevel;
        this.isCompleted = isCompleted;
        this.collectedStars = collectedStars;
    }

    public int questionId { get; private set; }

    public bool isNextActiveLevel { get; private set; }

    public bool isCompleted { get; private set; }

    public int collectedStars { get; private set; }

    public void UpdateIsNextActiveLevel(bool isNextActiveLevel)
    {
        this.isNextActiveLevel = isNextActiveLevel;
    }

    public void UpdateIsCompleted(bool isCompleted)
    {
        this.isCompleted = isCompleted;
    }

    public void UpdateCollectedStars(int collectedStars)
    {
        this.collectedStars = collectedStars;
    }

    /// <summary>
    /// Writes booleans as 0 or 1; for example, question 7, not next active, completed, with 2 stars
    /// and delimiter "," gives "7,0,1,2".
    /// </summary>
    public static string ToPlayerPrefString(LCQuestionStatus questionStatus, string delimiter)
    {
        return questionStatus.questionId.ToString() + delimiter
               + Convert.ToInt32(questionStatus.isNextActiveLevel).ToString() + delimiter
               + Convert.ToInt32(questionStatus.isCompleted).ToString() + delimiter
               + questionStatus.collectedStars.ToString();
    }

    /// <summary>
    /// Needs exactly four fields, and any flag field other than "1" reads as false. A non-numeric
    /// id or star count makes Convert throw, which becomes a null result.
    /// </summary>
    public static LCQuestionStatus GenerateFromPlayerPrefString(string playerPrefString, string delimiter)
    {
        string[] words = playerPrefString.Split(new string[] { delimiter }, StringSplitOptions.None);
        if (words == null || words.Length != 4)
        {
            Debug.Log("Wrong format. Return null.");
            return null;
        }
        try{
            int questionId = Convert.ToInt32(words[0]);
            bool isNextActiveLevel = (words[1] == "1");
            bool isCompleted = (words[2] == "1");
            int collectedStars = Convert.ToInt32(words[3]);

            return new LCQuestionStatus(questionId, isNextActiveLevel, isCompleted, collectedStars);
        }
        catch (Exception){
            Debug.Log("Wrong format. Return null.");
            return null;
        }
    }
}
