/*
 * Holds references to every panel, button and label in the board-game scene, and provides the show
 * and hide helpers that the game managers call. Labels are filled through LanguageManager from
 * dictionaries that map each Text to a key. ChangeScanningInstructionUI switches the scanning
 * prompts on tracker events, and it acts only while a mode is chosen or scanning. The class
 * listens for the Space Walk manager's end-of-path event to clear the core game controls. It
 * drives the command panel, confirm button and run button through Animator triggers and state
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ARBoardGameUIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; ARBoardGameManager.Start calls IniUI and IniText on it, which works because
    /// every Awake runs before any Start.
    /// </summary>
    public static ARBoardGameUIManager instance;

    #region Welcoming Message Panel
    [Header("Welcoming Message Panel")]
    public GameObject welcomingMessagePanelObj;
    public Text welcomingMessageTitleText;
    public Text welcomingMessageContentText;
    public Text getBoxsetBtnText;
    public Text okBtnText;
    #endregion

    #region BottomMessagePanel
    [Header("Bottom Notice Panel")]
    public Text bottomRequireBoxsetText;
    public Text bottomDontHaveBoxsetBtnText;
    #endregion

    // Select Mode Canvas
    [Header("Select Game Mode")]
    public GameObject selectGameModeCanvas;

    // Scanning Canvas
    [Header("ScanningCanvas")]
    public GameObject scanningCanvas;
    public GameObject scanningCanvasPanel;
    public Image centerIcon;
    public GameObject centerTakeAwayIcon;
    public GameObject centerScanBoardIcon;
    public GameObject centerZoomCardIcon;
    public GameObject helpButton;
    public GameObject confirmButton;
    public Animator confirmButtonAnimator;

    #region Instruction
    [Header("Instruction")]
    public Text takeawayTxt;
    public Text scanboardTxt;
    public Text zoomcardTxt;
    #endregion

    #region Mission Description Panel
    [Header("Mission Description Panel")]
    public GameObject missionDescriptionPanel;
    public Text missionTitleText;
    public Text gameModeTitleText;
    public Image missionImage;
    public GameObject missionTips1;
    public GameObject missionTips2;
    public Text missionDescriptionText;
    public Text missionTipsText1;
    public Text missionTipsText2;
    public Text startBtnText;
    #endregion

    #region General Buttons & Command Panel
    [Header("GeneralCanvas")]
    public GameObject backButton;
    public GameObject optionButton;
    public GameObject optionPanel;
    public Text optionPanelRetryTxt;
    public Text optionPanelQuitTxt;
    public GameObject commandPanel;
    /// <summary>
    /// Not serialized; it is fetched from commandPanel in OnEnable, so commandPanel must carry an
    /// Animator before the fade, toggle or reset methods are used.
    /// </summary>
    Animator commandPanelAnimator;
    public Text commandPanelCounterTxt;
    public Text commandPanelTitleTxt;
    public GameObject instruction;
    public Text instructionTxt;
    public GameObject coreGameStopBtn;
    public GameObject coreGameRunBtn;
    public Animator coreGameRunBtnAnimator;
    public GameObject coreGameRetryBtn;
    public Text coreGameStopBtnTxt;
    public Text coreGameRetryBtnTxt;
    public Text coreGameRunBtnTxt;
    public Text coreGameRunBtnCounterTxt;
    public ScrollRect commandPanelScrollRect;
    #endregion

    #region Other Game Object
    [Header("Other")]
    public GameObject dialogBox;
    public Text dialogTxt;
    public GameObject loadingScreenObj;
    #endregion

    // Help button activate coroutine
    Coroutine ShowHelpButtonCoroutineHandle = null;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        // OnEnable follows Awake before any Start, so the Animator is ready when
        // ARBoardGameManager.Start reaches IniUI and ResetCommandPanel.
        commandPanelAnimator = commandPanel.GetComponent<Animator>();
    }
    private void Start()
    {
        // Subscribed in Start, after every Awake has set the Space Walk instance; removed again in
        // OnDestroy.
        SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent += OnPlayerReachedEndOfPath;
    }

    private void OnDestroy()
    {
        SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent -= OnPlayerReachedEndOfPath;
    }

    /// <summary>
    /// Hides every control and zeroes both counters; it ends by hiding the help button, which also
    /// cancels a pending delayed re-show.
    /// </summary>
    public void IniUI()
    {
        HideOptionPanel();
        HideOptionButton();
        HideConfirmButton();
        HideCommandPanelObject();
        HideCoreGameRunBtn();
        HideCoreGameStopBtn();
        ResetCommandPanel();
        SetCoreGameRunBtnText(0);
        HideHelpButton();
    }

    /// <summary>
    /// Same reset as IniUI, except that the help button is shown instead of hidden.
    /// </summary>
    public void StartOverUI()
    {
        ShowHelpButton();
        HideOptionPanel();
        HideOptionButton();
        HideConfirmButton();
        HideCommandPanelObject();
        HideCoreGameRunBtn();
        HideCoreGameStopBtn();
        ResetCommandPanel();
        SetCoreGameRunBtnText(0);
    }

    public void IniText()
    {
        // Each Text is a key, so Add throws if two fields point to the same Text; two labels
        // sharing a key string, as the retry labels do, is fine.
        Dictionary<Text, string> wordsToSet = new Dictionary<Text, string>();
        wordsToSet.Add(welcomingMessageTitleText, "ARBOARD_WELCOME_TITLE");
        wordsToSet.Add(welcomingMessageContentText, "ARBOARD_WELCOME_MESSAGE");
        wordsToSet.Add(getBoxsetBtnText, "ARBOARD_WELCOME_GET_BOXSET");
        wordsToSet.Add(okBtnText, "OK");

        wordsToSet.Add(bottomRequireBoxsetText, "ARBOARD_BOXSET_REMINDER");
        wordsToSet.Add(bottomDontHaveBoxsetBtnText, "ARBOARD_I_DONT_HAVE_BOXSET_BUTTON");

        wordsToSet.Add(takeawayTxt, "ARBOARDGAME_INSTRUCTION_TAKE_AWAY");
        wordsToSet.Add(scanboardTxt, "ARBOARDGAME_INSTRUCTION_SCANBOARD");
        wordsToSet.Add(zoomcardTxt, "ARBOARDGAME_INSTRUCTION_ZOOM");

        wordsToSet.Add(optionPanelQuitTxt, "QUIT");
        wordsToSet.Add(optionPanelRetryTxt, "ARBOARDGAME_OPTIONPANEL_RETRY");

        wordsToSet.Add(coreGameStopBtnTxt, "STOP");
        wordsToSet.Add(coreGameRunBtnTxt, "RUN");
        wordsToSet.Add(coreGameRetryBtnTxt, "ARBOARDGAME_OPTIONPANEL_RETRY");

        wordsToSet.Add(dialogTxt, "ARBOARDGAME_ENDGAMEPANEL_CHARACTER_CONFUSED");
        wordsToSet.Add(commandPanelTitleTxt, "ARBOARDGAME_COMMANDPANEL_TITLE");

        LanguageManager.instance.SetWord(wordsToSet);
    }

    public void InitiateInstructionTxt()
    {
        ShowTakeAwayIcon();
        HideScanBoardIcon();
        HideZoomCardIcon();
    }

    /// <summary>
    /// In the Scanning or SelectedGameMode states only. When the board is lost it shows the scan
    /// prompt if instructions are pending, and the bottom message otherwise. When the board is
    /// found it shows the zoom hint once, clearing the pending flag; after that it hides the
    /// prompts.
    /// </summary>
    public void ChangeScanningInstructionUI(bool isBoardFound)
    {
        print("~~~~~ Change Instruction");
        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Scanning ||
            ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode)
        {
            if (!isBoardFound)
            {
                if (ARBGInstructionCanvasManager.instance.isToShowInstruction)
                {
                    ARBGInstructionCanvasManager.instance.ShowScanBoard();
                }
                else
                {
                    ARBGInstructionCanvasManager.instance.ShowBottomMessage();
                }
            }
            else
            {
                if (ARBGInstructionCanvasManager.instance.isToShowInstruction)
                {
                    ARBGInstructionCanvasManager.instance.ShowZoomCard();
                    ARBGInstructionCanvasManager.instance.isToShowInstruction = false;
                }
                else
                {
                    // Stops the canvas's coroutines first, so that none of them can change the
                    // prompts after the hides below.
                    ARBGInstructionCanvasManager.instance.StopAllCoroutines();
                    ARBGInstructionCanvasManager.instance.HideBottomMessage();
                    ARBGInstructionCanvasManager.instance.HideScanBoard(false);
                    ARBGInstructionCanvasManager.instance.HideBackground();
                }
            }
        }
    }

    /// <summary>
    /// Clears the run, stop and command controls when a path ends; in SuggestedSolution the run
    /// button is shown again.
    /// </summary>
    void OnPlayerReachedEndOfPath(bool reachGoal)
    {
        HideCoreGameRunBtn();
        HideCoreGameStopBtn();
        HideCommandPanelObject();
        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution)
        {
            ShowCoreGameRunBtn();
        }
    }

    #region Show & Hide Panels
    // [Select Game Mode Panel]
    public void ShowSelectGameModeCanvas()
    {
        selectGameModeCanvas.SetActive(true);
    }

    public void HideSelectGameModeCanvas()
    {
        selectGameModeCanvas.SetActive(false);
    }

    public void ShowTakeAwayIcon()
    {
        centerTakeAwayIcon.SetActive(true);
    }

    public void HideTakeAwayIcon()
    {
        centerTakeAwayIcon.SetActive(false);
    }

    public void ShowScanBoardIcon()
    {
        centerScanBoardIcon.SetActive(true);
    }

    public void HideScanBoardIcon()
    {
        centerScanBoardIcon.SetActive(false);
    }

    public void ShowZoomCardIcon()
    {
        centerZoomCardIcon.SetActive(true);
    }

    public void HideZoomCardIcon()
    {
        centerZoomCardIcon.SetActive(false);
    }

    public void ShowHelpButton()
    {
        helpButton.SetActive(true);
    }

    public void HideHelpButton()
    {
        // Cancels a pending delayed re-show, so that a button hidden here is not turned back on
        // afterwards.
        if (ShowHelpButtonCoroutineHandle != null)
        {
            StopCoroutine(ShowHelpButtonCoroutineHandle);
            ShowHelpButtonCoroutineHandle = null;
        }

        helpButton.SetActive(false);
    }

    /// <summary>
    /// Hides the button now and brings it back after the animator's current state length, through
    /// SpaceWalkCoreGameManager.ShowHelpButton rather than this class.
    /// </summary>
    public void HideHelpButton(Animator animator)
    {
        HideHelpButton();

        ShowHelpButtonCoroutineHandle = StartCoroutine(ShowHelpButtonCoroutine(animator));
    }

    IEnumerator ShowHelpButtonCoroutine(Animator animator) // Help button will activate after the animation of card drop is completed
    {
        // Read on the coroutine's first step, which runs inside StartCoroutine, so it is the
        // layer-0 state at call time; a 1.5 second state delays by 1.5 seconds.
        float waitingTime = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(waitingTime);
        SpaceWalkCoreGameManager.instance.ShowHelpButton();
    }

    public void ShowPlayCoreGameUI()
    {
        HideHelpButton();
        HideConfirmButton();
        ShowOptionButton();
    }

    public void ShowConfirmButton()
    {
        confirmButton.SetActive(true);
    }

    public void HideConfirmButton()
    {
        confirmButton.SetActive(false);
        confirmButtonAnimator.SetTrigger("stopScaling");
    }

    public void PlayConfirmBtnScalingAnim()
    {
        confirmButtonAnimator.SetTrigger("startScaling");
    }

    public void ToggleOptionPanel()
    {
        if (optionPanel.activeSelf)
        {
            HideOptionPanel();
        }
        else
        {
            ShowOptionPanel();
        }
    }

    public void ShowOptionPanel()
    {
        optionPanel.SetActive(true);
    }

    public void HideOptionPanel()
    {
        optionPanel.SetActive(false);
    }

    public void ShowOptionButton()
    {
        optionButton.SetActive(true);
    }

    public void HideOptionButton()
    {
        optionButton.SetActive(false);
    }

    public void ShowInstruction()
    {
        instruction.SetActive(true);
    }

    public void HideInstruction()
    {
        instruction.SetActive(false);
    }

    public void ShowCoreGameRunBtn()
    {
        coreGameRunBtn.SetActive(true);
    }

    public void HideCoreGameRunBtn()
    {
        coreGameRunBtn.SetActive(false);
        // Scale is restored to 1, because the scaling animation can leave the button enlarged if
        // it is hidden mid-pulse.
        coreGameRunBtn.transform.localScale = Vector3.one;
        coreGameRunBtnAnimator.SetTrigger("stopScaling");
    }

    public void SetCoreGameRunBtnText(int footstepNo)
    {
        coreGameRunBtnCounterTxt.text = footstepNo.ToString();
    }

    public void PlayCoreGameRunBtnAnim()
    {
        coreGameRunBtnAnimator.SetTrigger("startScaling");
    }

    public void ShowCoreGameStopBtn()
    {
        coreGameStopBtn.SetActive(true);
    }

    public void HideCoreGameStopBtn()
    {
        coreGameStopBtn.SetActive(false);
    }

    public void ShowCoreGameRetryBtn()
    {
        coreGameRetryBtn.SetActive(true);
    }

    public void HideCoreGameRetryBtn()
    {
        coreGameRetryBtn.SetActive(false);
    }

    public void ShowDialogBox()
    {
        dialogBox.SetActive(true);
    }

    public void HideDialogBox()
    {
        dialogBox.SetActive(false);
    }

    public void FadeInCommandPanel()
    {
        // Each fade clears the opposite trigger, so that an earlier unconsumed request cannot fire
        // after this one.
        commandPanelAnimator.ResetTrigger("FadeOut");
        commandPanelAnimator.SetTrigger("FadeIn");
    }

    public void FadeOutCommandPanel()
    {
        commandPanelAnimator.ResetTrigger("FadeIn");
        commandPanelAnimator.SetTrigger("FadeOut");
    }

    public void ToggleCommandPanel()
    {
        // Decided by the layer-0 state name: closed or fading out opens the panel, open or fading
        // in closes it, and any other state leaves it unchanged.
        if (commandPanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("CommandsPanel_ClosePos") || commandPanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("CommandsPanel_FadeOut"))
        {
            FadeInCommandPanel();
        }
        else if (commandPanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("CommandsPanel_OpenPos") || commandPanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("CommandsPanel_FadeIn"))
        {
            FadeOutCommandPanel();
        }
    }

    public void ShowCommandPanelObject()
    {
        commandPanel.SetActive(true);
    }

    public void HideCommandPanelObject()
    {
        commandPanel.SetActive(false);
    }

    public void ResetCommandPanel()
    {
        // Jumps straight to the closed pose without animating, then zeroes the counter.
        commandPanelAnimator.StopPlayback();
        commandPanelAnimator.Play("CommandsPanel_ClosePos");
        SetCommandPanelCounterText(0);
    }

    public void SetCommandPanelCounterText(int commandNo)
    {
        commandPanelCounterTxt.text = commandNo.ToString();
    }

    public IEnumerator SetCommandScrollRectToBottomCoroutine()
    {
        // Waits for the end of the frame so that the layout includes newly added commands; 0 is
        // the bottom of a vertical ScrollRect.
        yield return new WaitForEndOfFrame();
        commandPanelScrollRect.verticalNormalizedPosition = 0;
    }

    public void ShowLoadingScreen()
    {
        loadingScreenObj.SetActive(true);
    }

    public void HideLoadingScreen()
    {
        loadingScreenObj.SetActive(false);
    }

    void InitTextForMissionDescriptionPanel()
    {
        Dictionary<Text, string> wordsToSet = new Dictionary<Text, string>();
        wordsToSet.Add(missionTitleText, "ARBOARDGAME_MISSIONPANEL_TITLE");
        wordsToSet.Add(missionDescriptionText, "ARBOARDGAME_MISSIONPANEL_MISSION_DESCRIPTION");
        wordsToSet.Add(missionTipsText1, "ARBOARDGAME_MISSIONPANEL_MISSION_TIPS_1");
        wordsToSet.Add(missionTipsText2, "ARBOARDGAME_MISSIONPANEL_MISSION_TIPS_2");
        wordsToSet.Add(startBtnText, "GO");
        LanguageManager.instance.SetWord(wordsToSet);
    }

    /// <summary>
    /// Sets the title key and tip visibility for Space Walk and Thunder Go only; other modes keep
    /// the previous title and tip state. The shared mission texts are then applied and the panel is
    /// shown.
    /// </summary>
    public void SetAndShowMissionDescriptionPanelByMode(ARBoardVariable.BoardMode boardMode)
    {
        string gameModeStr = string.Empty;
        switch (boardMode)
        {
            case ARBoardVariable.BoardMode.SpaceWalk:
                gameModeStr = "SPACEWALK";
                missionTips1.SetActive(false);
                break;

            case ARBoardVariable.BoardMode.ThunderGo:
                gameModeStr = "THUNDERGO";
                missionTips1.SetActive(true);
                break;
        }

        // An unmatched mode leaves gameModeTitleText as it was.
        if(gameModeStr != string.Empty)
        {
            Dictionary<Text, string> wordsToSet = new Dictionary<Text, string>();
            wordsToSet.Add(gameModeTitleText, gameModeStr);
            LanguageManager.instance.SetWord(wordsToSet);
        }

        

        InitTextForMissionDescriptionPanel();
        missionDescriptionPanel.SetActive(true);
    }

    public void HideMissionDescriptionPanel()
    {
        missionDescriptionPanel.SetActive(false);
    }

    #endregion
}
