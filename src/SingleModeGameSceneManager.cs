/*
 * Runs one single-player stage scene by wiring the coding game manager, the result panel and the
 * AR manager together through events. Start subscribes every handler, restores the saved playback
 * speed, sets the camera pivot and starts the first game, and OnDestroy removes the same handlers.
 * The button handlers first check GetIsUIButtonsBlocked and, for Learning Center tutorials, the
 * tutorial state; then they log the action and call into the coding game manager. The result
 * panel's restart, next and exit events lead back into StartNewGame or ExitGame. isFirstGame
 * decides whether the camera plays its opening animation or jumps to a fixed pose, and
 * isCommandPanelResetInProgress keeps a second reset from starting before the first one calls
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Dallatix.UI.AlertPopup;

public class SingleModeGameSceneManager : CodingGameSceneManagerBase
{
    /// <summary>
    /// Pivot that SetCameraRotatePoint copies into middlePosition for camera rotation in this mode.
    /// </summary>
    private static readonly Vector3 SINGLE_MODE_CAM_ROTATE_POINT = new Vector3(8.5f, 0, 9f);

    // [ Scene Objects ] 
    public SingleModeGameSceneUIManager uiManager;
    public SingleModeCodingGameManager codingGameManager;
    public LCARModeManager arModeManager;

    // [ Variables ]
    bool isCommandPanelResetInProgress;

    /// <summary>
    /// Fixed camera pose that InitCameraWithoutAnim applies on replays in place of the opening
    /// animation.
    /// </summary>
    private Vector3 perspectiveCameraInitialLocalPos = new Vector3(8.24f, 9.0145f, -1.56f);
    private Vector3 perspectiveCameraInitialLocalEulerAngles = new Vector3(35.993f, 0, 0);
    /// <summary>
    /// Stays true until StartNewGame runs with isReset; OnCodingGameReady reads it to decide
    /// whether to skip the opening camera animation.
    /// </summary>
    private bool isFirstGame = true;

    // [ Functions ]

    protected override void SetCameraRotatePoint()
    {
        // middlePosition is read by the base class's camera setup, so Start calls this before
        // StartNewGame.
        middlePosition = SINGLE_MODE_CAM_ROTATE_POINT;
    }

    protected override void InitUserProfile()
    {
        // The stage number comes from ChosenStageNum and is shown as the three-digit mission
        // label.
        uiManager.SetUserProfile(Singleton<AccountManager>.instance.DisplayName, 
                                 Singleton<AccountManager>.instance.UserGender,
                                 Singleton<AccountManager>.instance.ChosenStageNum);
    }

    public override void SetCompassAndBlockCameraDrag(bool isShowCompass)
    {
        // In classroom question mode the top-button compass animation is skipped, and only the
        // camera drag block changes.
        if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion)
        {
            UpdateCameraBlock(isShowCompass);
            return;
        }

        uiManager.ShowCompassWithAnim(isShowCompass);
        UpdateCameraBlock(isShowCompass);
    }

    public override bool CheckIsAbleToDragCommands()
    {
        // Command dragging is refused while the tutorial overlay is active or the AR camera
        // permission prompt is open.
        if (TutorialManager.instance.overlay.activeSelf 
            || arModeManager.GetIsCameraPermissionOpen())
        {
            return false;
        }

        return true;
    }

    private void Start() 
    {
        // Every subscription made here is undone in OnDestroy in the same grouping, so handlers do
        // not outlive this object.
        codingGameManager.gameReadyEvent += OnCodingGameReady;
        codingGameManager.gameFinishedEvent += OnCodingGameFinished;
        codingGameManager.startRunningInControlPlayersCommandsEvent += OnStartRunningInControlPlayersCommands;
        codingGameManager.stopRunningInControlPlayersCommandsEvent += OnStopRunningInControlPlayersCommands;

        resultPanel.restartQuestionEvent += OnRestartQuestion;
        resultPanel.startNextQuestionEvent += OnStartNextQuestion;
        resultPanel.exitGameEvent += OnExitGameAfterFinishedQuestion;

        arModeManager.vuforiaTrackerFoundEvent += OnVuforiaTrackerFound;
        arModeManager.vuforiaTrackerLostEvent += OnVuforiaTrackerLost;
        arModeManager.arKitFixedEvent += OnARKitFixed;
        arModeManager.arKitUnfixedEvent += OnARKitUnfixed;

        // The saved speed is applied before the first game so that both the run speed and the
        // speed button match it from the start.
        ChangeAnimSpeedLevel(Singleton<AccountManager>.instance.FastForwardSpeedLevel);

        // Center position need to be set before InitCamera/CameraCtrl.
        SetCameraRotatePoint();
        // isReset false takes the first-game path, which may play the opening camera animation.
        StartNewGame(false, false);
    }

    private void OnDestroy() 
    {
        codingGameManager.gameReadyEvent -= OnCodingGameReady;
        codingGameManager.gameFinishedEvent -= OnCodingGameFinished;
        codingGameManager.startRunningInControlPlayersCommandsEvent -= OnStartRunningInControlPlayersCommands;
        codingGameManager.stopRunningInControlPlayersCommandsEvent -= OnStopRunningInControlPlayersCommands;

        resultPanel.restartQuestionEvent -= OnRestartQuestion;
        resultPanel.startNextQuestionEvent -= OnStartNextQuestion;
        resultPanel.exitGameEvent -= OnExitGameAfterFinishedQuestion;

        arModeManager.vuforiaTrackerFoundEvent -= OnVuforiaTrackerFound;
        arModeManager.vuforiaTrackerLostEvent -= OnVuforiaTrackerLost;
        arModeManager.arKitFixedEvent -= OnARKitFixed;
        arModeManager.arKitUnfixedEvent -= OnARKitUnfixed;
    }

    /// <summary>
    /// Applies the speed, stores it in the account, and makes the button offer the other level; for
    /// example, level 1 gives GetNextSpeedLevel 2, so UpdateAnimSpeedBtn(2) shows
    /// fastForwardButton_x1 and hides x2.
    /// </summary>
    public void ChangeAnimSpeedLevel(int speedLevel)
    {
        codingGameManager.SetAnimSpeed(speedLevel);
        Singleton<AccountManager>.Instance.FastForwardSpeedLevel = speedLevel;
        uiManager.UpdateAnimSpeedBtn(GetNextSpeedLevel(speedLevel));
    }

    /// <summary>
    /// isReset is true only when coming from the result panel (restart or next question); that path
    /// clears tutorial objects, switches AR off and reinitialises the result panel and stage result
    /// before the stage is set up again.
    /// </summary>
    public void StartNewGame(bool isReset, bool isNextQuestion)
    {
        if(isReset)
        {
            // From here on, OnCodingGameReady places the camera directly instead of animating it.
            isFirstGame = false;

            LCInGameTutorial.instance.ResetTutorialObjects();
            arModeManager.SwitchOffARIfSwitchingOn();

            stageResult.resultPanel.InitResultPanel();
            stageResult.InitStageResult();
        }
        else
        {
            // init first stage.
            CheckAndShowOpeningAnim();
        }
        
        // Both paths refresh the profile and show the in-game canvas before the coding game is
        // initialised.
        InitUserProfile();
        uiManager.SetInGameCanvasActive(true);
        // Runs last; the game-ready work is done in OnCodingGameReady, which handles
        // gameReadyEvent.
        codingGameManager.Init();
    }

    public void SetEnableARFeature(bool isEnable) {
        arModeManager.IsShowArMode(isEnable);
    }

    /// <summary>
    /// After the first stage, camera will start without the camera opening animation.
    /// </summary>
    private void InitCameraWithoutAnim()
    {
        // The Animator is disabled first so that it cannot overwrite the position and rotation set
        // on the next two lines.
        perspectiveCamera.GetComponent<Animator>().enabled = false;
        perspectiveCamera.transform.localPosition = perspectiveCameraInitialLocalPos;
        perspectiveCamera.transform.localEulerAngles = perspectiveCameraInitialLocalEulerAngles;
    }

    private void CheckAndShowOpeningAnim()
    {
        // A tutorial can suppress the opening animation; the camera then keeps its current pose.
        bool isDisableOpeningAnimByTutorial = LCInGameTutorial.GetIsDisableOpeningAnimByTutorial();

        if (!isDisableOpeningAnimByTutorial) {
            StartCoroutine(ShowPerspectiveCameraAnim());
        }
    }

    /// <summary>
    /// Toggles between 1 and 2: 1 gives 2, while 2 and any other value give 1.
    /// </summary>
    private int GetNextSpeedLevel(int currentSpeed)
    {
        switch (currentSpeed)
        {
            case 1:
                return 2;
            case 2:
            default:
                return 1;
        }
    }

    /// <summary>
    /// Lets the camera Animator drive the transform for 1.5 seconds, then disables it so the camera
    /// stays wherever the animation left it.
    /// </summary>
    IEnumerator ShowPerspectiveCameraAnim()
    {
        // [ Camera ] 
        perspectiveCamera.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(1.5f);
        perspectiveCamera.GetComponent<Animator>().enabled = false;
    }

    /// <summary>
    /// Pauses the game and shows the pause panel together; UnPause undoes both.
    /// </summary>
    private void Pause()
    {
        codingGameManager.Pause();
        uiManager.SetPausePanelActive(true);
    }

    private void UnPause()
    {
        codingGameManager.UnPause();
        uiManager.SetPausePanelActive(false);
    }

    #region Button Click Event

    #region System Button
    /// <summary>
    /// Builds the exit step and passes it to the coding game manager, which receives it as its
    /// callback. In Learning Center, and in Classroom question mode, all trials are sent to the
    /// server before ExitGame runs as the send callback. In other classroom modes ExitGame runs
    /// directly. Any other game mode leaves the action empty.
    /// </summary>
    private void LeaveGameBeforeGameFinished()
    {
        Action exitGameProcess = () => { 
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter || GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
            {
                stageResult.SendEntireTrialsToServer(false, ExitGame);
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
            {
                if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion)
                {
                    stageResult.SendEntireTrialsToServer(false, ExitGame);
                }
                else
                {
                    ExitGame();
                }
            }
        };

        codingGameManager.LeaveGameBeforeGameFinished(exitGameProcess);
    }

    /// <summary>
    /// Logs the given start or end status with the current answer JSON of the main panel and both
    /// function panels.
    /// </summary>
    private void MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus startEndStatus)
    {
        Singleton<MicroBehaviourManager>.instance.AddStartEndGameLog(startEndStatus, 
                                                                     codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                     codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                     codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
    }

    /// <summary>
    /// Advances the tutorial when a reset is the step it is waiting for, logs the button touch,
    /// then resets commands and players. The callback that clears isCommandPanelResetInProgress
    /// runs when the reset completes.
    /// </summary>
    private void ResetCommands()
    {
        if (GameDataCtx.isShowTutorial)
        {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter 
            && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
            {
                // The Explorer and Hour of Code branches both move on from the same stage and
                // tutorial state; only the tutorial log entry differs.
                if (Singleton<AccountManager>.instance.ChosenStageId == 289 && LCInGameTutorial.instance.GetTutorialState() == 10)
                {
                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip5_Reset, true);

                    LCInGameTutorial.instance.AddTutorialState();
                    LCInGameTutorial.instance.Tut_E_01_01();
                }
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter 
            && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 289 && LCInGameTutorial.instance.GetTutorialState() == 10)
                {
                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip5_Reset, true);

                    LCInGameTutorial.instance.AddTutorialState();
                    LCInGameTutorial.instance.Tut_E_01_01();
                }
            }
            else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 87)
                {
                    // Level 1 checks stage 87 and level 2 checks stage 157, and both use the same
                    // state getter and state value 2.
                    int tutorialState = LCInGameTutorial.instance.GetLevelOneStageThreeState();
                    print("tutorialState :: " + tutorialState);

                    if (tutorialState == 2) {
                        LCInGameTutorial.instance.UpdateTutorialState();
                    }
                }
            }
            else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 157)
                {
                    int tutorialState = LCInGameTutorial.instance.GetLevelOneStageThreeState();

                    if (tutorialState == 2) {
                        LCInGameTutorial.instance.UpdateTutorialState();
                    }
                }
            }
        }

        Singleton<PLLogManager>.instance.logEvent("Button",
                                                  PLLog.TouchEventType.TouchEventTypeTouchUp,
                                                  SceneManager.GetActiveScene().name,
                                                  "reset_button");

        // The flag is cleared and the panels are logged only from this callback, so the logged
        // answers are read after the reset has finished.
        Action resetCompleteCallback = () => {
            isCommandPanelResetInProgress = false;

            Singleton<MicroBehaviourManager>.instance.AddResetPanelLog(codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                       codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                       codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
        };
        codingGameManager.ResetCommandsAndPlayers(resetCompleteCallback);
    }

    private void ExitGame()
    {
        // Only in AR mode: the Vuforia camera is turned off when ARKit is unsupported and a camera
        // exists, and gravity is set back to the standard -9.81 on Y.
        if (arModeManager.GetIsARMode())
        {
            if (!Dallatix.Core.GameUtil.IsSupportedARKit() && arModeManager.vuforiaCam != null)
            {
                arModeManager.vuforiaCam.gameObject.SetActive(false);
            }
            Physics.gravity = new Vector3(0, -9.81f, 0);
        }

        stageResult.BackToMainMenu();
    }

    #endregion

    /// <summary>
    /// True once the game is finished or while any command is being dragged; the speed, pause and
    /// reset buttons do nothing while it holds.
    /// </summary>
    public bool GetIsUIButtonsBlocked() {
        return codingGameManager.GetIsGameFinished() || codingGameManager.GetCurrentInUseCommandManager().GetIsAnyCommandDragging();
    }

    /// <summary>
    /// After the blocked check, the speed change is logged and applied, and on certain tutorial
    /// stages and states the next tutorial tip starts.
    /// </summary>
    public void OnChangeAnimSpeedBtnClick(int speedLevel)
    {
        if (GetIsUIButtonsBlocked()) {
            print("Dragging command. Cannot change animation speed.");
            return;
        }

        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.FastForward);

        ChangeAnimSpeedLevel(speedLevel);

        // The Explorer and Hour of Code branches both start the same tip on the same stage;
        // full-version Learning Center and MERS check a stage and tutorial state 3 before showing
        // the fast-forward tip.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            if(Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
            {
                if(Singleton<AccountManager>.Instance.ChosenStageId == 290)
                {
                    LCInGameTutorial.instance.AddTutorialState();
                    LCInGameTutorial.instance.Tut_E_01_02();
                }
            }
            else if(Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
            {
                if(Singleton<AccountManager>.Instance.ChosenStageId == 290)
                {
                    LCInGameTutorial.instance.AddTutorialState();
                    LCInGameTutorial.instance.Tut_E_01_02();
                }
            }
            else if(Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
            {
                if(Singleton<AccountManager>.instance.ChosenStageId == 88)
                {
                    if(LCInGameTutorial.instance.GetTutorialState() == 3)
                    {
                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10104_Tip02_FF, true);

                        LCInGameTutorial.instance.Tut_1_01_04();
                    }
                }
                else if(Singleton<AccountManager>.instance.ChosenStageId == 8)
                {
                    if(LCInGameTutorial.instance.GetTutorialState() == 3)
                    {
                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20104_Tip02_FF, true);

                        LCInGameTutorial.instance.Tut_2_01_04();
                    }
                }
            }
        }
        else if(GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            if(Singleton<AccountManager>.instance.ChosenStageId == 88)
            {
                if(LCInGameTutorial.instance.GetTutorialState() == 3)
                {
                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10104_Tip02_FF, true);
                    LCInGameTutorial.instance.Tut_1_01_04();
                }
            }
        }

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnPauseBtnClick()
    {
        if (GetIsUIButtonsBlocked()) {
            return;
        }

        // During an unfinished Learning Center tutorial, pausing is refused while the players'
        // commands are running.
        if (GameDataCtx.isShowTutorial && GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            bool isIncompletedTutorial = !LCInGameTutorial.instance.GetIsTutorialFlowCompleted();
            bool isRunningInControlCommand = codingGameManager.GetIsRunningInControlPlayersCommands();

            if (isIncompletedTutorial && isRunningInControlCommand)
            {
                print("block pause button :: incompleted tutorial & running commands");
                return;
            }
        }

        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Pause);
        Pause();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Shows a confirm popup and pauses the game logic without showing the pause panel. Cancel only
    /// unpauses the game logic; Quit goes to OnConfirmLeaveGameBtnClick.
    /// </summary>
    public void OnQuitBtnClick()
    {
        // Show pop up.
        var buttonDetails = new List<AlertPopupButtonDetails>(){
            new AlertPopupButtonDetails("CANCEL", StandardUIEnum.StandardButtonStyle.GeneralWhite_LC, true, true, delegate() {
                codingGameManager.UnPause();
                Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
            }),
            new AlertPopupButtonDetails("QUIT", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, OnConfirmLeaveGameBtnClick)
        };

        var alertDetails = new AlertPopupDetails(titleStrKey: "SURE_TO_QUIT",
                                                 titleStrParams: null,
                                                 contentStrKey: "IL_PLAY_PROGRESS_WILL_NOT_SAVE", 
                                                 contentStrParams: null, 
                                                 buttonDetailsList: buttonDetails, 
                                                 panelAdditionalInfo: null, 
                                                 otherAdditionalInfo: null);

        AlertPopupViewControllerBase generalPopup = Dallatix.Core.GameUtil.CreateAlertPopupInstance(alertDetails, "Prefabs/LCGeneralPopupCanvas_Type2");
        generalPopup.Show();

        // Pause game.
        codingGameManager.Pause();
        // The command panel's start button is turned off while the popup is open.
        codingGameManager.GetCurrentInUseCommandManager().SetStartButton(false);

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Logs the resume to both loggers, then unpauses and hides the pause panel through UnPause.
    /// </summary>
    public void OnClosePausePanelBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Resume);
        Singleton<PLLogManager>.instance.logEvent("Button",
                                                  PLLog.TouchEventType.TouchEventTypeTouchUp,
                                                  SceneManager.GetActiveScene().name,
                                                  "resume_game");
        UnPause();

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnConfirmLeaveGameBtnClick()
    {
        // The end status is logged before leaving, while the command panels still hold the
        // player's answers.
        MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus.LeaveGame);
        Singleton<PLLogManager>.instance.logEvent("Button",
                                                  PLLog.TouchEventType.TouchEventTypeTouchUp,
                                                  SceneManager.GetActiveScene().name,
                                                  "leave_game");

        LeaveGameBeforeGameFinished();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
    #endregion

    #region On Change Column
    /// <summary>
    /// Refuses a second reset while one is running and refuses when the UI is blocked. During a
    /// Learning Center tutorial, a reset is allowed only at the tutorial step that expects one or
    /// after the tutorial flow is complete.
    /// </summary>
    public void OnResetCommandsBtnClick()
    {
        if (isCommandPanelResetInProgress)
        {
            print("Command panel reset in progress. Cannot request reset again.");
            return;
        }

        if (GetIsUIButtonsBlocked()) {
            return;
        }

        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && GameDataCtx.isShowTutorial)
        {
            bool alertTutorialPhaseCompleted = false;

            // The checks here match those in ResetCommands, so a reset is let through exactly
            // where ResetCommands will advance the tutorial.
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter 
            && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
            {
                if (Singleton<AccountManager>.Instance.ChosenStageId == 289 && LCInGameTutorial.instance.GetTutorialState() == 10)
                {
                    alertTutorialPhaseCompleted = true;
                }
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter 
            && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
            {
                if (Singleton<AccountManager>.Instance.ChosenStageId == 289 && LCInGameTutorial.instance.GetTutorialState() == 10)
                {
                    alertTutorialPhaseCompleted = true;
                }
            }
            else if(Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 87)
                {
                    if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 2) 
                    {
                        alertTutorialPhaseCompleted = true;
                    }
                }
                else if (Singleton<AccountManager>.instance.ChosenStageId == 157)
                {
                    if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 2) 
                    {
                        alertTutorialPhaseCompleted = true;
                    }
                }
            }

            // For example, on stage 289 at tutorial state 10 the flag is true and the reset goes
            // ahead; at any other state on that stage the reset is refused until the tutorial flow
            // is complete.
            if (!alertTutorialPhaseCompleted && !LCInGameTutorial.instance.GetIsTutorialFlowCompleted())
            {
                return;
            }
        }

        // Set before ResetCommands so that clicks arriving before the completion callback are
        // refused at the top of this method.
        isCommandPanelResetInProgress = true;
        ResetCommands();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnARBtnClick()
    {
        // Only dragging blocks the AR toggle; a finished game does not.
        if (codingGameManager.GetCurrentInUseCommandManager().GetIsAnyCommandDragging())
        {
            print("Dragging command. Cannot switch AR mode status.");
            return;
        }

        // The command panel's start button is hidden only when switching into AR succeeds and AR
        // mode is then active.
        Action<bool> isEnterARModeSuccessAction = (isSucess) => {
            if (isSucess && arModeManager.GetIsARMode()) {
                // Due to command panel change position in AR mode, hide the start button in command panel. 
                codingGameManager.ForceHideCommandPanelStartButton();
            }
        };
        arModeManager.OnOffARMode(isEnterARModeSuccessAction);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
    #endregion

    #region Event Handler

    private void OnCodingGameReady()
    {
        // Logs the game start with the command panels' answers as they stand when the game becomes
        // ready.
        MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus.StartGame);
        
        if (!isFirstGame)
        {
            // On replays the camera goes straight to its fixed pose instead of animating.
            InitCameraWithoutAnim();
        }

        if(GameDataCtx.isShowTutorial)
        {
            LCInGameTutorial.instance.StartTutorial();
        }
    }

    private void OnCodingGameFinished()
    {
        // Logs the win before the stage result's end flow starts.
        MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus.WinGame);
        stageResult.GameEnd();
    }

    private void OnStartRunningInControlPlayersCommands()
    {
        // AR UI controls are locked while the players' commands run and unlocked when the run
        // stops.
        arModeManager.SetARModeUIComponentInteractable(false);
    }

    private void OnStopRunningInControlPlayersCommands()
    {
        arModeManager.SetARModeUIComponentInteractable(true);
    }

    private void OnRestartQuestion()
    {
        // Restart and next question both take the isReset path; they differ only in the
        // isNextQuestion argument.
        StartNewGame(true, false);
    }

    private void OnStartNextQuestion()
    {
        StartNewGame(true, true);
    }

    private void OnExitGameAfterFinishedQuestion()
    {
        ExitGame();
    }

    private void OnVuforiaTrackerFound()
    {
        // Finding or losing the Vuforia tracker turns the game's AR status on or off.
        codingGameManager.UpdateByARStatus(true);
    }

    private void OnVuforiaTrackerLost()
    {
        codingGameManager.UpdateByARStatus(false);
    }

    /// <summary>
    /// Trigger when ARKit made surface fixed.
    /// </summary>
    private void OnARKitFixed()
    {
        // A fixed surface shows the base slider and makes it usable before the game's AR status is
        // set on.
        arModeManager.lcArMoreUiManager.baseSlider.gameObject.SetActive(true);
        arModeManager.lcArMoreUiManager.baseSlider.interactable = true;
        codingGameManager.UpdateByARStatus(true);
    }

    /// <summary>
    /// Trigger when ARKit made surface unfixed.
    /// </summary>
    private void OnARKitUnfixed()
    {
        // An unfixed surface leaves the slider visible but not interactable and sets the game's AR
        // status off.
        arModeManager.lcArMoreUiManager.baseSlider.interactable = false;
        codingGameManager.UpdateByARStatus(false);
    }

    #endregion
}
