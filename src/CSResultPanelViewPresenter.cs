/*
 * Drives the end-of-mission result panel. Callers first set the solution button, the time row and
 * the bottom button layout according to whether the play was the best solution. They then run
 * SetShowAnimatedTextFlow as a coroutine, which types out the solution title and then the
 * description before showing the perfect or wrong animation. Every string being typed is recorded
 * in TextAndFullStringDict, so disabling the panel midway writes the full strings at once and
 * clears the record for the next run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CSResultPanelViewPresenter : MonoBehaviour
{
    #region Variables

    public GameObject blackBackgroundMaskObj;

    //Text labels
    [Header("Text Labels")]
    public Text missionCompletedTitleText;

    public Text viewSolutionBtnText;
    public Text solutionTypeText;
    public Text solutionTypeDescriptionText;
    public Text uniqueIdText;
    public Text collectedCrystalCountText;
    public Text commandCountText;
    public Text timeUsedTxt;
    public Text timeUsedTimeTxt;

    //Animations
    [Header("Animations")]
    public GameObject animObj_Perfect;
    public GameObject animObj_Wrong;

    //Buttons & Layout Group
    [Header("Buttons and Layout Group")]
    public Button viewSolutionBtn;
    public HorizontalLayoutGroup bottomBtnsLayoutGroup;
    public GameObject btnParent_HomeBlue;
    public GameObject btnParent_ReplayBlue;
    public GameObject btnParent_ReplayWhite;
    public GameObject btnParent_HomeWhite;
    public GameObject commandDetailObj;

    public GameObject stepDetailObj;

    //Used Time
    public GameObject timeUsedObj;

    //View solution
    [Header("View Solution Dialogue")]
    public GameObject viewSolutionObj;

    public Text viewSolutionTitleText;
    public Text viewSolutionDescriptionText;
    public Text viewBtnText;

    private const float FIRST_TIME_SHOW_DELAY = 0.2f;

    /// <summary>
    /// Maps each label being typed to its full string. SetShowAnimatedTextFlow fills it and
    /// ForceCompleteShowPanelAnim empties it. It must be empty before the flow starts, because Add
    /// throws on a label that is already present.
    /// </summary>
    private Dictionary<Text, string> TextAndFullStringDict = new Dictionary<Text, string>();

    private bool lastIsBestSolution;

    #endregion Variables

    #region Panel Logic

    /// <summary>
    /// Deactivating the object stops its coroutines, so any label still mid-typing is completed
    /// here instead of being left cut off.
    /// </summary>
    private void OnDisable()
    {
        ForceCompleteShowPanelAnim();
    }

    #endregion Panel Logic

    #region Panel UI Update

    public void SetGeneralViewByIsBestSolution(bool isBestSolution)
    {
        viewSolutionBtn.gameObject.SetActive(!isBestSolution);
    }

    public void SetUsedTimeByIsBestSolution(bool isBestSolution, int usedTime)
    {
        timeUsedObj.SetActive(isBestSolution);
        timeUsedTimeTxt.text = CSQuestionDetails.GetTimeSpendFormatedString(usedTime);
    }

    public void HideAllAnimNoticeObject()
    {
        animObj_Wrong.SetActive(false);
        animObj_Perfect.SetActive(false);
    }

    public void ShowAnimObjectByIsBestSolution(bool isBestSolution)
    {
        animObj_Wrong.SetActive(!isBestSolution);
        animObj_Perfect.SetActive(isBestSolution);
    }

    public void SetBottomBtnGroup(bool isBestSolution)
    {
        // The layout group is off while buttons are toggled and reordered and is turned back on at
        // the end, so it arranges the final set of buttons rather than each intermediate state.
        bottomBtnsLayoutGroup.enabled = false;
        if (isBestSolution)
        {
            btnParent_HomeBlue.SetActive(false);
            btnParent_ReplayWhite.SetActive(false);
            btnParent_ReplayBlue.SetActive(true);
            btnParent_HomeWhite.SetActive(true);
            // Best solution puts blue Replay and then white Home at sibling indices 1 and 2;
            // otherwise blue Home and then white Replay go at 0 and 1, so the blue button comes
            // first in either pair.
            btnParent_ReplayBlue.transform.SetSiblingIndex(1);
            btnParent_HomeWhite.transform.SetSiblingIndex(2);
        }
        else
        {
            btnParent_HomeWhite.SetActive(false);
            btnParent_ReplayBlue.SetActive(false);
            btnParent_HomeBlue.SetActive(true);
            btnParent_ReplayWhite.SetActive(true);
            btnParent_HomeBlue.transform.SetSiblingIndex(0);
            btnParent_ReplayWhite.transform.SetSiblingIndex(1);
        }
        bottomBtnsLayoutGroup.enabled = true;
    }

    public IEnumerator SetShowAnimatedTextFlow(bool isBestSolution, string solutionTypeDescStr)
    {
        string solutionTypeStr = Singleton<LanguageManager>.Instance.GetWord(isBestSolution ? "ARBOARDGAME_ENDGAMEPANEL_PERFECT" : "ARBOARDGAME_ENDGAMEPANEL_CAN_DO_BETTER");
        TextAndFullStringDict.Add(solutionTypeText, solutionTypeStr);
        TextAndFullStringDict.Add(solutionTypeDescriptionText, solutionTypeDescStr);
        lastIsBestSolution = isBestSolution;
        solutionTypeText.text = string.Empty;
        solutionTypeDescriptionText.text = string.Empty;

        StartCoroutine(ShowTypingText(solutionTypeText, solutionTypeStr));
        // Polls every typewriter tick until the label holds the whole string, so the description
        // starts only after the title finishes. An empty string passes at once because every
        // string contains it.
        while (!solutionTypeText.text.Contains(solutionTypeStr))
        {
            yield return new WaitForSeconds(GameDataConstant.typeWriterDelay);
        }
        StartCoroutine(ShowTypingText(solutionTypeDescriptionText, solutionTypeDescStr));
        while (!solutionTypeDescriptionText.text.Contains(solutionTypeDescStr))
        {
            yield return new WaitForSeconds(GameDataConstant.typeWriterDelay);
        }
        ShowAnimObjectByIsBestSolution(isBestSolution);
    }

    private IEnumerator ShowTypingText(Text targetText, string fullText)
    {
        if (string.IsNullOrEmpty(fullText))
        {
            targetText.text = string.Empty;
            yield break;
        }

        // For a non-empty string, waits FIRST_TIME_SHOW_DELAY and then grows the label one
        // character per tick. Because i runs up to Length inclusive, "Hi" shows "", then "H", then
        // "Hi".
        yield return new WaitForSeconds(FIRST_TIME_SHOW_DELAY);
        string currentText = string.Empty;

        for (int i = 0; i <= fullText.Length; i++)
        {
            currentText = fullText.Substring(0, i);
            targetText.text = currentText;
            yield return new WaitForSeconds(GameDataConstant.typeWriterDelay);
        }
    }

    private void ForceCompleteShowPanelAnim()
    {
        // Writes each recorded full string straight into its label, then sets the animation
        // objects and empties the record so the next flow can add the same labels again.
        foreach(KeyValuePair<Text, string> t in TextAndFullStringDict)
        {
            t.Key.text = t.Value;
        }
        ShowAnimObjectByIsBestSolution(lastIsBestSolution);
        TextAndFullStringDict.Clear();
    }

    #endregion Panel UI Update
}
