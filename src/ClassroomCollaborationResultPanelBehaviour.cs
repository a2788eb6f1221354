/*
 * Fills the team-play result panel: elapsed time as minutes and seconds, one player head per
 * player in the chosen play mode, and localized titles. The play-mode title also gets the mode
 * name and the capitalized difficulty as template arguments. Init must be called after the Text
 * fields and head objects are assigned.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ClassroomCollaborationResultPanelBehaviour : MonoBehaviour
{
   public Text resultTitleText;
   public Text playModeTitleText;
   public Text missionSuccessTitleText;
   public Text timeUsedTitleText;
   public Text usedTimeText;

   public GameObject[] playerHeadObjArr;

   public void Init(ClassroomCollabQuestionSelectionPanelManager.PlayMode playMode, ClassroomCollabQuestionSelectionPanelManager.Difficulty difficulty, float timeUsedSeconds)
   {
       // Formats minutes with a single quote and zero-padded seconds with a double quote. Example:
       // 125.6 seconds gives 2 minutes and 5.6 rounded to 06, so 2' 06".
       usedTimeText.text =  (Mathf.RoundToInt(timeUsedSeconds) / 60) + "\' " + (Mathf.RoundToInt(timeUsedSeconds) % 60).ToString("00") + "\"";
       for(int i = 0; i<playerHeadObjArr.Length; i++)
       {
           // Uses the play mode's integer value as the player count, so heads with an index below
           // that value are shown and the rest are hidden.
           playerHeadObjArr[i].SetActive(i < (int)playMode);
       }

       var updatePairDict = new System.Collections.Generic.Dictionary<Text, string>()
       {
           {resultTitleText, "RESULT"},
           {playModeTitleText, "CS_COLLAB_INTRO_PLAYMODE_TITLE"},
           {missionSuccessTitleText, "MISSION_SUCCESS"},
           {timeUsedTitleText, "CS_TIME_USED"}
       };
       
       string playModeKey = string.Empty + playMode;
       string difficultyString = difficulty.ToString();
       //Uppercase the first letter
       difficultyString = difficultyString.First().ToString().ToUpper() + difficultyString.Substring(1);
       var additionalInfoUpdatePairDict = new System.Collections.Generic.Dictionary<Text, string[]>()
       {
           {playModeTitleText, new string[]{playModeKey, difficultyString}}
       };
       
       Singleton<LanguageManager>.Instance.SetWord(updatePairDict, additionalInfoUpdatePairDict);
   }
}
