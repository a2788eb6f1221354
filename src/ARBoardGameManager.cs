/*
 * Coordinates the board-game scene. On start it resets the shared UI and VFX, and it shows the
 * welcome panel until the AccountManager flag is set. Its buttons route the player's mode choice
 * to the matching core game manager. A mode button sets currentGameMode and moves the state to
 * SelectedGameMode; after that, the static tracker event from ImageTargetManager starts a scan.
 * Other managers reach this object through the static instance and read or change the phase
 * through GetCurrentGameState and SetCurrentGameState. The Space Walk flow records when scanning
 * begins, so that the mission start tap can log the elapsed scan time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class ARBoardGameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last object to wake owns it; the UI and core game managers use it
    /// to read the state and mode.
    /// </summary>
    public static ARBoardGameManager instance;

    #region Enum
    public enum ARBoardGameState
    {
        SelectingGameMode,
        SelectedGameMode,
        Scanning,
        Playing,
        Finished,
        SuggestedSolution,
    }
    #endregion

    #region Fields
    /// <summary>
    /// SelectingGameMode after IniGame and SelectedGameMode after any mode button; the other phases
    /// are set from outside through SetCurrentGameState.
    /// </summary>
    ARBoardGameState aRBoardGameState;
    ARBoardVariable.BoardMode currentGameMode;
    /// <summary>
    /// Time.time when Space Walk scanning began; -1 means never recorded, which GetScanTimeSpend
    /// turns into 0.
    /// </summary>
    float startScanTime = -1;

    #endregion

    /// <summary>
    /// Set by SetAndShowMissionDescriptionPanel and run by the panel's start button; each call
    /// replaces the previous callback rather than adding to it.
    /// </summary>
    System.Action onMissionDescriptionPanelStartBtnClickAction;

    void Awake()
    {
        instance = this;
        // Set in Awake so the mode is in place before any Start method in the scene runs.
        GameDataCtx.CurrentInGameGameMode = GameDataCtx.InGameGameMode.ARBoardGame;
    }

    private void Start()
    {
        IniGame();
        // The welcome panel is shown on every load of this scene until
        // OnWelcomingMessageOkBtnClick sets this flag.
        if (!AccountManager.Instance.LCHasShownBoxsetWelcome)
        {
            ARBoardGameUIManager.instance.welcomingMessagePanelObj.SetActive(true);
        }

        // The event is static, so it is removed in OnDestroy; otherwise it would keep calling a
        // destroyed manager.
        ImageTargetManager.BoardTrackerFoundEvent += OnBoardTrackerFound;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnDestroy()
    {
        ImageTargetManager.BoardTrackerFoundEvent -= OnBoardTrackerFound;
    }

    #region Implement By Inherit MonoBehaviour

    /// <summary>
    /// Resets the end-game panel and VFX, hides the instruction canvas, then shows mode selection
    /// and resets the scene UI and text; the loading screen is removed a frame later.
    /// </summary>
    public void IniGame()
    {
        aRBoardGameState = ARBoardGameState.SelectingGameMode;
        currentGameMode = ARBoardVariable.BoardMode.NotSelected;
        EndGamePanelManager.instance.IniUI();
        EndGamePanelManager.instance.IniText();
        ARBoardGameVFXManager.instance.IniGame();
        ARBGInstructionCanvasManager.instance.HideScanBoard(false);
        ARBGInstructionCanvasManager.instance.HideZoomCard(false);
        ARBGInstructionCanvasManager.instance.HideBackground();
        ARBoardGameUIManager.instance.ShowSelectGameModeCanvas();
        ARBoardGameUIManager.instance.IniUI();
        ARBoardGameUIManager.instance.IniText();

        StartCoroutine(DelayHideLoadingScreen());
    }

    IEnumerator DelayHideLoadingScreen()
    {
        // Waiting to the end of the frame lets the reset UI render before the loading screen is
        // taken away.
        yield return new WaitForEndOfFrame();
        ARBoardGameUIManager.instance.HideLoadingScreen();
    }

    /// <summary>
    /// Updates the scan prompts for the current tracking result, and starts the scan whenever the
    /// event fires while a mode is chosen but the state is still SelectedGameMode.
    /// </summary>
    void OnBoardTrackerFound()
    {
        ARBoardGameUIManager.instance.ChangeScanningInstructionUI(ImageTargetManager.IsBoardTrackerFound);

        if (aRBoardGameState == ARBoardGameState.SelectedGameMode)
        {
            ImageTargetManager.instance.Scan(true);
        }
    }

    #endregion

    #region GameMode Closet
    public ARBoardGameState GetCurrentGameState()
    {
        return aRBoardGameState;
    }

    /// <summary>
    /// No transition checks: any state can replace any other.
    /// </summary>
    public void SetCurrentGameState(ARBoardGameState state)
    {
        aRBoardGameState = state;
    }

    public ARBoardVariable.BoardMode GetCurrentGameMode()
    {
        return currentGameMode;
    }

    void SetInstructionTxt(string text)
    {
        ARBoardGameUIManager.instance.instructionTxt.text = text;
    }

    public void OnBottomDontHaveBoxsetBtnClick()
    {
        GameManager.OpenURL(GameDataConstant.LCBoxsetPricingURL, true, string.Empty);
    }

    public void OnWelcomingMessageGetBoxsetBtnClick()
    {
        GameManager.OpenURL(GameDataConstant.LCBoxsetPricingURL, true, string.Empty);
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Board Game", "tap_BoardGame_BoxsetRequied_GetBoxset");
    }

    public void OnWelcomingMessageOkBtnClick()
    {
        AccountManager.Instance.LCHasShownBoxsetWelcome = true;
        ARBoardGameUIManager.instance.welcomingMessagePanelObj.SetActive(false);
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Board Game", "tap_BoardGame_BoxsetRequied_OK");
    }

    /// <summary>
    /// The prepare-panel callback runs later, after the player is done with that panel; it shows
    /// the scan prompt, enables the tracker, shows the back button and records startScanTime.
    /// </summary>
    public void OnSpaceWalkBtnClick()
    {
        SpaceWalkCoreGameManager.instance.boardTrackerTransform.gameObject.SetActive(true);
        ARBGInstructionCanvasManager.instance.isToShowInstruction = true;
        ARBoardGameUIManager.instance.HideSelectGameModeCanvas();
        currentGameMode = ARBoardVariable.BoardMode.SpaceWalk;
        ARBGInstructionCanvasManager.instance.ShowPrepareBoardPanel(ARBoardVariable.BoardMode.SpaceWalk, () =>
        {
            ARBGInstructionCanvasManager.instance.ShowScanBoard();
            SpaceWalkCoreGameManager.instance.boardTracker.enabled = true;
            ARBoardGameUIManager.instance.backButton.SetActive(true);
            startScanTime = Time.time;
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Scan");
        });
        
        ImageTargetManager.instance.Init(currentGameMode);
        aRBoardGameState = ARBoardGameState.SelectedGameMode;
        ARBoardGameVFXManager.instance.spaceWalkBoardModel.SetActive(true);
        print("currentGameMode: " + currentGameMode);
        SetCoreGameCanvas(currentGameMode);
        // The callback above, not this method, is where boardTracker.enabled is set to true.
        StartCoroutine(SpaceWalkCoreGameManager.instance.SetBoardTrackerComponentEnableCoroutine(false));
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Board Game", "tap_BoardGame_SpaceWalk");
    }

    /// <summary>
    /// Unlike the other modes there is no prepare panel: if the board is already tracked it scans
    /// at once and shows the board model, otherwise it shows the scan prompt.
    /// </summary>
    public void OnSpeedMatchBtnClick()
    {
        SpeedMatchCoreGameManager.instance.boardTrackerTransform.gameObject.SetActive(true);
        ARBGInstructionCanvasManager.instance.isToShowInstruction = true;
        ARBoardGameUIManager.instance.HideSelectGameModeCanvas();
        currentGameMode = ARBoardVariable.BoardMode.SpeedMatch;
        ImageTargetManager.instance.Init(currentGameMode);
        aRBoardGameState = ARBoardGameState.SelectedGameMode;
        if (ImageTargetManager.IsBoardTrackerFound)
        {
            ImageTargetManager.instance.Scan(true);
            if (ARBGInstructionCanvasManager.instance.isToShowInstruction)
            {
                ARBGInstructionCanvasManager.instance.ShowZoomCard();
                ARBGInstructionCanvasManager.instance.isToShowInstruction = false;
            }
            else
            {
                ARBGInstructionCanvasManager.instance.HideBottomMessage();
            }
            ARBoardGameVFXManager.instance.speedMatchBoardModel.SetActive(true);
        }
        else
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
        SetCoreGameCanvas(currentGameMode);
        // Hides the Space Walk tracker; Thunder Go below hides both other modes' trackers the same
        // way.
        StartCoroutine(SpaceWalkCoreGameManager.instance.HideboardTrackerCoroutine());
        print("currentGameMode: " + currentGameMode);
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Board Game", "tap_BoardGame_SpeedMatch");
    }

    /// <summary>
    /// Follows the Space Walk pattern of prepare panel first, with the tracker and back button
    /// enabled in the callback, but it records no scan start time.
    /// </summary>
    public void OnThunderGoBtnClick()
    {
        ThunderGoCoreGameManager.instance.boardTrackerTransform.gameObject.SetActive(true);
        ARBGInstructionCanvasManager.instance.isToShowInstruction = true;
        ARBoardGameUIManager.instance.HideSelectGameModeCanvas();
        currentGameMode = ARBoardVariable.BoardMode.ThunderGo;
        ImageTargetManager.instance.Init(currentGameMode);
        aRBoardGameState = ARBoardGameState.SelectedGameMode;
        StartCoroutine(SpaceWalkCoreGameManager.instance.HideboardTrackerCoroutine());
        StartCoroutine(SpeedMatchCoreGameManager.instance.HideboardTrackerCoroutine());
        print("currentGameMode: " + currentGameMode);
        SetCoreGameCanvas(currentGameMode);
        StartCoroutine(ThunderGoCoreGameManager.instance.SetBoardTrackerComponentEnableCoroutine(false));
        
        ARBGInstructionCanvasManager.instance.ShowPrepareBoardPanel(ARBoardVariable.BoardMode.ThunderGo, () =>
        {
            ARBGInstructionCanvasManager.instance.ShowScanBoard();
            ThunderGoCoreGameManager.instance.boardTracker.enabled = true;
            ThunderGoCoreGameUIManager.instance.backBtn.SetActive(true);
        });
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Board Game", "tap_BoardGame_ThunderGo");
    }

    public void OnBackBtnClick()
    {
        print("BackBtnClick");
        // Resets through the Space Walk manager regardless of currentGameMode.
        SpaceWalkCoreGameManager.instance.ResetGame();
    }

    public void OnLeaveBtnClick()
    {
        // The loading screen is shown first so that it covers the switch to the VerifyAppData
        // scene.
        ARBoardGameUIManager.instance.ShowLoadingScreen();
        SceneManager.LoadScene("VerifyAppData");
    }

    public void OnOptionBtnClick()
    {
        print("OptionBtnClick");
        ARBoardGameUIManager.instance.ToggleOptionPanel();
    }

    public void OnOptionPanelRetryBtnClick()
    {
        // Retry only closes the panel; Quit below also resets the game through the Space Walk
        // manager.
        ARBoardGameUIManager.instance.HideOptionPanel();
    }

    public void OnOptionPanelQuitBtnClick()
    {
        ARBoardGameUIManager.instance.HideOptionPanel();
        SpaceWalkCoreGameManager.instance.ResetGame();
    }

    public void OnHelpBtnClick()
    {
        print("HelpBtnClick");
        // Re-shows the prompt that fits the tracking result: scan the board when it is lost, zoom
        // the card when it is found.
        if (!ImageTargetManager.IsBoardTrackerFound)
        {
            ARBGInstructionCanvasManager.instance.ShowScanBoard();
        }
        else
        {
            ARBGInstructionCanvasManager.instance.ShowZoomCard();
        }

    }

    /// <summary>
    /// Only Space Walk goes through the mission panel, and its ConfirmBtnClick runs when the player
    /// taps start; the other modes confirm at once, and NotSelected does nothing.
    /// </summary>
    public void OnConfirmBtnClick()
    {
        if (currentGameMode == ARBoardVariable.BoardMode.SpaceWalk)
        {
            SetAndShowMissionDescriptionPanel(SpaceWalkCoreGameManager.instance.ConfirmBtnClick);
        }
        else if (currentGameMode == ARBoardVariable.BoardMode.SpeedMatch)
        {
            SpeedMatchCoreGameManager.instance.ConfirmBtnClick();
        }
        else if (currentGameMode == ARBoardVariable.BoardMode.ThunderGo)
        {
            ThunderGoCoreGameManager.instance.ConfirmBtnClick();
        }
    }

    public void SetAndShowMissionDescriptionPanel(System.Action onStartBtnClickAction)
    {
        onMissionDescriptionPanelStartBtnClickAction = onStartBtnClickAction;
        ARBoardGameUIManager.instance.SetAndShowMissionDescriptionPanelByMode(currentGameMode);
    }

    public void OnMissionDescriptionPanelCloseBtnClick()
    {
        ARBoardGameUIManager.instance.HideMissionDescriptionPanel();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Mission_Back");
    }

    public void OnMissionDescriptionPanelStartBtnClick()
    {
        ARBoardGameUIManager.instance.HideMissionDescriptionPanel();
        onMissionDescriptionPanelStartBtnClickAction?.Invoke();
        // Measured at the start tap, so it includes time spent on the mission panel; the cast
        // truncates, so 12.7 seconds logs as 12, and an unrecorded start logs as 0.
        float scanTimeSpend = instance.GetScanTimeSpend(Time.time);
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Mission_Start", (long)scanTimeSpend);
    }

    #endregion

    #region Set Core Game Canvas
    /// <summary>
    /// Turns the Space Walk canvas off first and back on only for Space Walk; the other modes get
    /// no canvas here.
    /// </summary>
    void SetCoreGameCanvas(ARBoardVariable.BoardMode boardMode)
    {
        SpaceWalkCoreGameManager.instance.coreGameCanvas.SetActive(false);
        switch (boardMode)
        {
            case ARBoardVariable.BoardMode.SpaceWalk:
                SpaceWalkCoreGameManager.instance.coreGameCanvas.SetActive(true);
                break;

            case ARBoardVariable.BoardMode.SpeedMatch:
                break;

            case ARBoardVariable.BoardMode.ThunderGo:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Seconds from startScanTime to endScanTime: for example, a start of 3.5 and an end of 10.0
    /// give 6.5; a negative start gives 0.
    /// </summary>
    public float GetScanTimeSpend(float endScanTime)
    {
        if (startScanTime < 0)
        {
            return 0;
        }
        float timeSpend = endScanTime - startScanTime;
        print("Scan Time Spend: " + timeSpend);
        return timeSpend;
    }
}
