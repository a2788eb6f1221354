/*
 * Holds every panel, button and card image of the speed-match screen as inspector references, and
 * switches them between the setup, play, solution and quit layouts. One live instance is reached
 * through the static field set in Awake. Awake also caches the Button components that the activate
 * methods toggle, so it must run before those calls. The four layout methods each hide every card
 * image, reset the turn labels to zero and re-enable both characters' command buttons; they differ
 * only in which of the pre-game, in-game and post-game holders stay visible. The card methods map
 * a question id from 8 to 15 onto the matching child image, and the coroutine shows a cleared
 * question and answer pair for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpeedMatchCoreGameUIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; with more than one of these managers in a scene, the one whose Awake runs last
    /// is the one reached here.
    /// </summary>
    public static SpeedMatchCoreGameUIManager instance;

    // ============ UI Guides ============


    public GameObject optionPanel;
    public GameObject runBtn;
    public GameObject stopBtn;
    public GameObject retryBtn;
    public GameObject dialog;

    [Header("Left Character")]
    public GameObject leftCharRotLeftBtn;
    public GameObject leftCharForwardBtn;
    public GameObject leftCharRotRightBtn;

    /// <summary>
    /// Overwritten in Awake from the GameObjects above, so any Button assigned here in the
    /// inspector is replaced.
    /// </summary>
    public Button leftCharRotLeftBtnButton;
    public Button leftCharForwardBtnButton;
    public Button leftCharRotRightBtnButton;

    [Header("Right Character")]
    public GameObject rightCharRotLeftBtn;
    public GameObject rightCharForwardBtn;
    public GameObject rightCharRotRightBtn;

    public Button rightCharRotLeftBtnButton;
    public Button rightCharForwardBtnButton;
    public Button rightCharRotRightBtnButton;

    [Header("Pre Game")]
    public GameObject preGameUIHolder;

    public GameObject preGameLeftCharRotateLeftBtn;
    public GameObject preGameLeftCharRotateRightBtn;

    public GameObject preGameRightCharRotateLeftBtn;
    public GameObject preGameRightCharRotateRightBtn;

    public GameObject preGameErrorDialog;
    public Text preGameErrorDialogTxt;

    public string preGameErrorPlayerNotAtCornersString = "Players are not set up properly.";
    public string preGameErrorQuestionAndAnswerNumErrorString = "The Number of Question and Answer are not correct.";
    public string preGameErrorQuestionOnWrongSideString = "Some Questions are in the wrong side.";
    public string preGameErrorAnswerOnWrongSideString = "Some Answer are in the wrong side.";
    public string preGameErrorQuestionOnWrongPosString = "Some Question are in the wrong position.";
    public string preGameErrorAnswerOnWrongPosString = "Some Answer are in the wrong position.";
    public string preGameErrorQuestionAndAnswerMatchFailString = "Some Questions do not have matching Answer.";

    [Header("In Game")]
    public GameObject inGameUIHolder;

    public GameObject suggestedTurnPanelBG;
    public Text suggestedTurnPanelTitleTxt;
    public Text suggestedTurnPanelReadyChallengeTxt;
    public Text suggestedTurnPanelTryMatchTxt;
    public Text suggestedTurnPanelTurnsTxt;
    /// <summary>
    /// Format pattern whose {0} takes a turn count, so 5 gives "5 Turns".
    /// </summary>
    public string suggestedTurnPanelTurnsString = "{0} Turns";
    public Text suggestedTurnPanelIMReadyBtnTxt;

    public GameObject collectedAnswerPanel;

    public GameObject leftPlayerOnQuestionImg;
    public GameObject leftPlayerQuestionHolder;

    public GameObject rightPlayerOnQuestionImg;
    public GameObject rightPlayerQuestionHolder;

    public GameObject clearPairPanel;
    public GameObject clearQuestion;
    public GameObject clearAnswer;

    public Text turnNumBtnTxt;
    /// <summary>
    /// Also used for the solution label, so after a reset both the play and solution turn labels
    /// read "Turn 0".
    /// </summary>
    public string turnNumBtnString = "Turn {0}";

    public GameObject turnNumPanelBG;
    public Text turnNumTitleTxt;
    public Text turnNumMissionTxt;
    /// <summary>
    /// {0} takes the suggested turn count; 7 gives "Try to match cards in 7 turns".
    /// </summary>
    public string turnNumTryMatchString = "Try to match cards in {0} turns";
    public Text turnNumTryMatchTxt;

    public GameObject playerStuckIcon;

    [Header("Post Game")]
    public GameObject postGameUIHolder;
    public Text solutionTurnNumTxt;
    public GameObject solutionFinished;
    public Button solutionNextBtn;
    public Button solutionPreviousBtn;
    public GameObject solutionToggleBtn;


    // ============ UI Methods ============
    void Awake()
    {   
        instance = this;
        // Caches each Button once so the activate methods need no lookup per call; each of these
        // GameObjects must carry a Button component.
        leftCharRotLeftBtnButton = leftCharRotLeftBtn.GetComponent<Button>();
        leftCharForwardBtnButton = leftCharForwardBtn.GetComponent<Button>();
        leftCharRotRightBtnButton = leftCharRotRightBtn.GetComponent<Button>();

        rightCharRotLeftBtnButton = rightCharRotLeftBtn.GetComponent<Button>();
        rightCharForwardBtnButton = rightCharForwardBtn.GetComponent<Button>();
        rightCharRotRightBtnButton = rightCharRotRightBtn.GetComponent<Button>();
    }

    public void IniText() {
        Dictionary<Text, string> lanDict = new Dictionary<Text, string>() {
        };

        Singleton<LanguageManager>.instance.SetWord(lanDict, null, false);
    }

    /// <summary>
    /// Resets for a fresh play round: the in-game holder and suggested-turn panel are shown and the
    /// post-game holder is hidden, while the pre-game holder is left in whatever state it had.
    /// </summary>
    public void RetryGameUI()
    {
        inGameUIHolder.SetActive(true);

        runBtn.SetActive(false);
        suggestedTurnPanelBG.SetActive(true);

        // Hides every collected-answer image so the new round starts with none collected.
        foreach (Transform child in collectedAnswerPanel.transform)
        {
            child.gameObject.SetActive(false);
        }

        leftPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in leftPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        rightPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in rightPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        clearPairPanel.SetActive(false);

        turnNumPanelBG.SetActive(false);
        // Resets the turn button label to "Turn 0" through turnNumBtnString.
        turnNumBtnTxt.text = string.Format(turnNumBtnString, 0);

        playerStuckIcon.SetActive(false);

        // Both characters' command buttons become usable again, whatever state the last round left
        // them in.
        ActivateLeftCharPlayerCommandBtns();
        ActivateRightCharPlayerCommandBtns();

        postGameUIHolder.SetActive(false);
        solutionTurnNumTxt.text = string.Format(turnNumBtnString, 0);
        solutionNextBtn.interactable = true;
        solutionPreviousBtn.interactable = true;
        solutionFinished.SetActive(false);
        // Looked up on each call rather than cached in Awake, so the toggle object must carry a
        // Button component.
        solutionToggleBtn.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Switches to solution replay: the in-game holder is hidden and the post-game holder shown
    /// with its turn label at 0 and the next, previous and toggle buttons enabled, while play state
    /// is cleared the same way as in RetryGameUI.
    /// </summary>
    public void ShowSolutionUI() {
        inGameUIHolder.SetActive(false);

        runBtn.SetActive(false);
        suggestedTurnPanelBG.SetActive(false);

        foreach (Transform child in collectedAnswerPanel.transform)
        {
            child.gameObject.SetActive(false);
        }

        leftPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in leftPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        rightPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in rightPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        clearPairPanel.SetActive(false);

        turnNumPanelBG.SetActive(false);
        turnNumBtnTxt.text = string.Format(turnNumBtnString, 0);

        playerStuckIcon.SetActive(false);

        ActivateLeftCharPlayerCommandBtns();
        ActivateRightCharPlayerCommandBtns();

        postGameUIHolder.SetActive(true);
        solutionTurnNumTxt.text = string.Format(turnNumBtnString, 0);
        solutionFinished.SetActive(false);
        solutionNextBtn.interactable = true;
        solutionPreviousBtn.interactable = true;
        solutionToggleBtn.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Returns to setup: the pre-game holder is shown with its error dialog and rotate buttons
    /// hidden, and the in-game and post-game holders are hidden; unlike the retry and solution
    /// layouts, the play turn label keeps its current text.
    /// </summary>
    public void RestartGameUI()
    {
        preGameUIHolder.SetActive(true);
        preGameErrorDialog.SetActive(false);
        // The rotate buttons start hidden; the ShowPreGame rotate methods bring them back for each
        // character.
        HidePreGameLeftCharRotateBtns();
        HidePreGameRightCharRotateBtns();

        inGameUIHolder.SetActive(false);

        runBtn.SetActive(false);
        suggestedTurnPanelBG.SetActive(true);

        foreach (Transform child in collectedAnswerPanel.transform)
        {
            child.gameObject.SetActive(false);
        }

        leftPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in leftPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        rightPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in rightPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        clearPairPanel.SetActive(false);

        turnNumPanelBG.SetActive(false);

        playerStuckIcon.SetActive(false);

        ActivateLeftCharPlayerCommandBtns();
        ActivateRightCharPlayerCommandBtns();

        postGameUIHolder.SetActive(false);
        solutionTurnNumTxt.text = string.Format(turnNumBtnString, 0);
        solutionFinished.SetActive(false);
        solutionNextBtn.interactable = true;
        solutionPreviousBtn.interactable = true;
        solutionToggleBtn.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Hides all three holders; apart from keeping the pre-game holder hidden, it clears the same
    /// state as RestartGameUI.
    /// </summary>
    public void QuitGameUI()
    {
        preGameUIHolder.SetActive(false);
        preGameErrorDialog.SetActive(false);
        HidePreGameLeftCharRotateBtns();
        HidePreGameRightCharRotateBtns();

        inGameUIHolder.SetActive(false);

        runBtn.SetActive(false);
        suggestedTurnPanelBG.SetActive(true);

        foreach (Transform child in collectedAnswerPanel.transform)
        {
            child.gameObject.SetActive(false);
        }

        leftPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in leftPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        rightPlayerOnQuestionImg.SetActive(false);
        foreach (Transform child in rightPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        clearPairPanel.SetActive(false);

        turnNumPanelBG.SetActive(false);

        playerStuckIcon.SetActive(false);

        ActivateLeftCharPlayerCommandBtns();
        ActivateRightCharPlayerCommandBtns();

        postGameUIHolder.SetActive(false);
        solutionTurnNumTxt.text = string.Format(turnNumBtnString, 0);
        solutionFinished.SetActive(false);
        solutionNextBtn.interactable = true;
        solutionPreviousBtn.interactable = true;
        solutionToggleBtn.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Shows the left player's on-question image with exactly one question card under it, chosen by
    /// the question id.
    /// </summary>
    public void EnableLeftOnQuestionImg(int questionId)
    {
        leftPlayerOnQuestionImg.SetActive(true);

        // Hides every card first so only the one picked below stays visible.
        foreach (Transform child in leftPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        // Ids 8 to 15 map to child indices 0 to 7 (id minus 8, so id 11 gives index 3), which
        // means the holder's children must be in that order; any other id leaves the index at 99.
        int index = 99;
        switch (questionId)
        {
            case 8:
                index = 0;
                break;
            case 9:
                index = 1;
                break;
            case 10:
                index = 2;
                break;
            case 11:
                index = 3;
                break;
            case 12:
                index = 4;
                break;
            case 13:
                index = 5;
                break;
            case 14:
                index = 6;
                break;
            case 15:
                index = 7;
                break;
        }

        leftPlayerQuestionHolder.transform.GetChild(index).gameObject.SetActive(true);
    }

    /// <summary>
    /// Mirror of EnableLeftOnQuestionImg for the right player, with the same 8–15 to 0–7 mapping
    /// into rightPlayerQuestionHolder.
    /// </summary>
    public void EnableRightOnQuestionImg(int questionId)
    {
        rightPlayerOnQuestionImg.SetActive(true);
        foreach (Transform child in rightPlayerQuestionHolder.transform)
        {
            child.gameObject.SetActive(false);
        }

        int index = 99;
        switch (questionId)
        {
            case 8:
                index = 0;
                break;
            case 9:
                index = 1;
                break;
            case 10:
                index = 2;
                break;
            case 11:
                index = 3;
                break;
            case 12:
                index = 4;
                break;
            case 13:
                index = 5;
                break;
            case 14:
                index = 6;
                break;
            case 15:
                index = 7;
                break;
        }

        rightPlayerQuestionHolder.transform.GetChild(index).gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the cleared-pair panel with one question card and one answer card; both holders must
    /// list their children in the same order, because the same index picks from each.
    /// </summary>
    private void ShowClearQAPair(int questionId)
    {
        clearPairPanel.SetActive(true);

        foreach (Transform child in clearQuestion.transform)
        {
            child.gameObject.SetActive(false);
        }

        foreach (Transform child in clearAnswer.transform)
        {
            child.gameObject.SetActive(false);
        }


        // Same id-to-index mapping as the on-question images: id 8 picks the first child of both
        // holders and id 15 the eighth.
        int index = 99;
        switch (questionId)
        {
            case 8:
                index = 0;
                break;
            case 9:
                index = 1;
                break;
            case 10:
                index = 2;
                break;
            case 11:
                index = 3;
                break;
            case 12:
                index = 4;
                break;
            case 13:
                index = 5;
                break;
            case 14:
                index = 6;
                break;
            case 15:
                index = 7;
                break;
        }

        clearAnswer.transform.GetChild(index).gameObject.SetActive(true);
        clearQuestion.transform.GetChild(index).gameObject.SetActive(true);
    }

    /// <summary>
    /// Must be run through StartCoroutine; it shows the pair, waits one second of scaled game time,
    /// then hides the whole panel. Overlapping runs share the one panel, so an earlier run's hide
    /// also removes a pair shown by a later run.
    /// </summary>
    public IEnumerator ShowClearQAPairCoroutine(int questionId)
    {   
        ShowClearQAPair(questionId);
        yield return new WaitForSeconds(1.0f);
        clearPairPanel.SetActive(false);
    }

    public void HidePreGameLeftCharRotateBtns()
    {
        preGameLeftCharRotateLeftBtn.SetActive(false);
        preGameLeftCharRotateRightBtn.SetActive(false);
    }

    public void ShowPreGameLeftCharRotateBtns()
    {
        preGameLeftCharRotateLeftBtn.SetActive(true);
        preGameLeftCharRotateRightBtn.SetActive(true);
    }

    public void HidePreGameRightCharRotateBtns()
    {
        preGameRightCharRotateLeftBtn.SetActive(false);
        preGameRightCharRotateRightBtn.SetActive(false);
    }

    public void ShowPreGameRightCharRotateBtns()
    {
        preGameRightCharRotateLeftBtn.SetActive(true);
        preGameRightCharRotateRightBtn.SetActive(true);
    }

    /// <summary>
    /// Only sets interactable to true, through the Button references cached in Awake; nothing in
    /// this class turns these buttons off.
    /// </summary>
    public void ActivateLeftCharPlayerCommandBtns()
    {
        leftCharRotLeftBtnButton.interactable = true;
        leftCharForwardBtnButton.interactable = true;
        leftCharRotRightBtnButton.interactable = true;
    }

    public void ActivateRightCharPlayerCommandBtns()
    {
        rightCharRotLeftBtnButton.interactable = true;
        rightCharForwardBtnButton.interactable = true;
        rightCharRotRightBtnButton.interactable = true;
    }
}
