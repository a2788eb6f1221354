/*
 * Drives the visuals of the results panel: which labels, notice animations and bottom buttons are
 * visible for a given mode and outcome, plus a two-stage typewriter effect.
 * SetShowAnimatedTextFlow records each label's full text in TextAndFullStringDict and types the
 * solution type label. It waits for that label to finish, types the description, then shows the
 * notice animation. When this component is disabled, any typing in progress is cut short by
 * writing the recorded full strings directly and clearing the record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ARBoardGameResultPanelViewPresenter : MonoBehaviour
{
    public GameObject blackBackgroundMaskObj;

    [Header("Text Labels")]
    public Text missionCompletedTitleText;
    public Text viewSolutionBtnText;
    public Text solutionTypeText;
    public Text solutionTypeDescriptionText;
    public Text gameNameText;
    public Text stepCountText;
    public Text commandCountText;

    [Header("Animations")]
    public GameObject animObj_Perfect;
    public GameObject animObj_Wrong;

    [Header("Buttons and Layout Group")]
    public Button viewSolutionBtn;
    public HorizontalLayoutGroup bottomBtnsLayoutGroup;
    public GameObject btnParent_HomeBlue;
    public GameObject btnParent_ScanBlue;
    public GameObject btnParent_ReplayBlue;
    public GameObject btnParent_ReplayWhite;
    public GameObject btnParent_HomeWhite;
    public GameObject btnParent_ScanWhite;
    public GameObject commandDetailObj;
    public GameObject stepDetailObj;

    [Header("View Solution Dialogue")]
    public GameObject viewSolutionObj;
    public Text viewSolutionTitleText;
    public Text viewSolutionDescriptionText;
    public Text viewBtnText;

    private const float FIRST_TIME_SHOW_DELAY = 0.2f;
    /// <summary>
    /// Holds the full target text per label for the current typing run; it is emptied only in
    /// ForceCompleteShowPanelAnim.
    /// </summary>
    private Dictionary<Text, string> TextAndFullStringDict = new Dictionary<Text, string>();

    private bool lastIsBestSolution;

    /// <summary>
    /// Runs when this component or its object is disabled, so labels are never left half-typed.
    /// </summary>
    private void OnDisable()
    {
        ForceCompleteShowPanelAnim();
    }

    #region ResultPanel View

    public void SetGeneralViewByIsBestSolution(bool isBestSolution)
    {
        viewSolutionBtn.gameObject.SetActive(!isBestSolution);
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

    public void SetTextLabelVisibilityByBoardMode(ARBoardVariable.BoardMode boardMode)
    {
        commandCountText.gameObject.SetActive(true);
        stepCountText.gameObject.SetActive(boardMode == ARBoardVariable.BoardMode.SpaceWalk);
        stepDetailObj.SetActive(boardMode == ARBoardVariable.BoardMode.SpaceWalk);
    }

    /// <summary>
    /// The layout group stays off while children are toggled and reordered, and is re-enabled once
    /// the final buttons and their order are set. Each branch shows two blue buttons and one white
    /// one from Home, Scan and Replay. If the run is not best and the mode is neither SpaceWalk nor
    /// ThunderGo, the buttons keep their previous state.
    /// </summary>
    public void SetBottomBtnGroup(bool isBestSolution, ARBoardVariable.BoardMode boardMode)
    {
        bottomBtnsLayoutGroup.enabled = false;

        if (isBestSolution)
        {
            btnParent_HomeBlue.SetActive(false);
            btnParent_ScanWhite.SetActive(false);
            btnParent_ReplayWhite.SetActive(false);
            btnParent_ScanBlue.SetActive(true);
            btnParent_ReplayBlue.SetActive(true);
            btnParent_HomeWhite.SetActive(true);

            // Sibling indexes 0 to 2 set the child order that the horizontal layout arranges, with
            // the white button placed last.
            btnParent_ScanBlue.transform.SetSiblingIndex(0);
            btnParent_ReplayBlue.transform.SetSiblingIndex(1);
            btnParent_HomeWhite.transform.SetSiblingIndex(2);
        }
        else if (boardMode == ARBoardVariable.BoardMode.SpaceWalk)
        {
            btnParent_ScanBlue.SetActive(false);
            btnParent_HomeWhite.SetActive(false);
            btnParent_ReplayWhite.SetActive(false);
            btnParent_HomeBlue.SetActive(true);
            btnParent_ReplayBlue.SetActive(true);
            btnParent_ScanWhite.SetActive(true);

            btnParent_HomeBlue.transform.SetSiblingIndex(0);
            btnParent_ReplayBlue.transform.SetSiblingIndex(1);
            btnParent_ScanWhite.transform.SetSiblingIndex(2);
        }
        else if (boardMode == ARBoardVariable.BoardMode.ThunderGo)
        {
            btnParent_ReplayBlue.SetActive(false);
            btnParent_HomeWhite.SetActive(false);
            btnParent_ScanWhite.SetActive(false);
            btnParent_HomeBlue.SetActive(true);
            btnParent_ScanBlue.SetActive(true);
            btnParent_ReplayWhite.SetActive(true);

            btnParent_HomeBlue.transform.SetSiblingIndex(0);
            btnParent_ScanBlue.transform.SetSiblingIndex(1);
            btnParent_ReplayWhite.transform.SetSiblingIndex(2);
        }

        bottomBtnsLayoutGroup.enabled = true;
    }

    #endregion ResultPanel View

    #region Text render

    public IEnumerator SetShowAnimatedTextFlow(bool isBestSolution, string solutionTypeDescStr)
    {
        string solutionTypeStr = Singleton<LanguageManager>.Instance.GetWord(isBestSolution ? "ARBOARDGAME_ENDGAMEPANEL_PERFECT" : "ARBOARDGAME_ENDGAMEPANEL_CAN_DO_BETTER");

        // Add throws on a key that is already present, so this relies on
        // ForceCompleteShowPanelAnim having cleared the record since the previous run.
        TextAndFullStringDict.Add(solutionTypeText, solutionTypeStr);
        TextAndFullStringDict.Add(solutionTypeDescriptionText, solutionTypeDescStr);
        lastIsBestSolution = isBestSolution;

        solutionTypeText.text = string.Empty;
        solutionTypeDescriptionText.text = string.Empty;
        StartCoroutine(ShowTypingText(solutionTypeText, solutionTypeStr));
        // Polls until the label contains the full string, which ShowTypingText reaches on its last
        // step. An empty string is contained in any text, so an empty target passes at once.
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

    /// <summary>
    /// After a fixed 0.2 s delay, reveals one more character each typeWriterDelay. The loop runs up
    /// to Length inclusive so the last step writes the whole string; "Hi" is written as "", "H",
    /// "Hi". A null or empty target just clears the label.
    /// </summary>
    IEnumerator ShowTypingText(Text targetText, string fullText)
    {
        if (string.IsNullOrEmpty(fullText))
        {
            targetText.text = string.Empty;
            yield break;
        }

        yield return new WaitForSeconds(FIRST_TIME_SHOW_DELAY);

        string currentText = string.Empty;
        for (int i = 0; i <= fullText.Length; i++)
        {
            currentText = fullText.Substring(0, i);
            targetText.text = currentText;
            yield return new WaitForSeconds(GameDataConstant.typeWriterDelay);
        }
    }

    /// <summary>
    /// Writes each recorded full string into its label at once, then clears the record so the next
    /// SetShowAnimatedTextFlow can add the same labels again.
    /// </summary>
    private void ForceCompleteShowPanelAnim()
    {
        foreach (KeyValuePair<Text, string> kvp in TextAndFullStringDict)
        {
            kvp.Key.text = kvp.Value;
        }

        ShowAnimObjectByIsBestSolution(lastIsBestSolution);

        TextAndFullStringDict.Clear();
    }

    #endregion Text render
}
