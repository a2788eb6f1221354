/*
 * Serializable data for one material question, including its order and popup info.
 */
using UnityEngine;

[System.Serializable]
public class CRMaterialQuestionDetails
{
    public string uuid;
    public string difficulty;
    public int noOfPlayers;
    public QuestionInStagePopupInfo info;
    public int order;
}
