/*
 * Drives the level scene: on Start it subscribes to the coding game's ready and finished events
 * and to CSGameResult's replay and quit events, sets animation speed 2, and starts the first game.
 * Finishing hands off to CSGameResult.GameEnd; a replay calls StartNewGame with reset, which
 * clears the result state and marks later games so the camera is placed without its opening
 * animation. The quit button is guarded by game state and either stops a solution replay or asks
 * for confirmation, pausing the game. Confirming sends the unfinished attempt before returning to
 * level selection.
 */
using Dallatix.Core;
using Dallatix.UI.AlertPopup;
using static StandardUIEnum;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CSGameSceneManager : CodingGameSceneManagerBase
{
    [Header("CSGameSceneManager")]
    public CSGameSceneUIManager uiManager;
    public CSCodingGameManager codingGameManager;
    public CSGameResult cSGameResult;
    public Transform cameraTransform;
    public Transform sceneModelTransform;

    /// <summary>
    /// Cleared by the reset callback.
    /// </summary>
    private bool isCommandPanelResetInProgress;

    /// <summary>
    /// The point the camera rotates around in this single-player mode.
    /// </summary>
    private readonly static Vector3 SINGLE_MODE_CAM_ROTATE_POINT = new Vector3(8.5f, 0, 9);
    /// <summary>
    /// Fixed camera pose used instead of the opening animation for every game after the first.
    /// </summary>
    private Vector3 perspectiveCameraInitialLocalPos = new Vector3(8.24f, 9.0145f, -1.56f);
    private Vector3 perspectiveCameraInitialLocalEulerAngles = new Vector3(35.993f, 0, 0);

    private bool isFirstGame = true;




    protected override void SetCameraRotatePoint()
    {
        middlePosition = SINGLE_MODE_CAM_ROTATE_POINT;
    }

    protected override void InitUserProfile()
    {
    }

    public override void SetCompassAndBlockCameraDrag(bool isShowCompass)
    {
        UpdateCameraBlock(isShowCompass);
    }

    /// <summary>
    /// Commands cannot be dragged while the suggested solution is being shown.
    /// </summary>
    public override bool CheckIsAbleToDragCommands()
    {
        return !cSGameResult.GetIsShowingSolution();
    }

    void Start()
    {
        codingGameManager.gameReadyEvent += OnCodingGameReady;
        codingGameManager.gameFinishedEvent += OnCodingGameFinished;
        codingGameManager.startRunningInControlPlayersCommandsEvent += OnStartRunningInControlPlayersCommands;
        codingGameManager.stopRunningInControlPlayersCommandsEvent += OnStopRunningInControlPlayersCommands;

        cSGameResult.ReplayQuestionEvent += OnRestartQuestion;
        cSGameResult.QuitQuestionAfterFinishedEvent += OnExitGameAfterFinishedQuestion;

        ChangeAnimSpeedLevel(2);
        SetCameraRotatePoint();
        StartNewGame(false, false);
    }

    /// <summary>
    /// Mirrors the subscriptions in Start, so the events of surviving managers do not call into a
    /// destroyed scene manager.
    /// </summary>
    void OnDestroy()
    {
        codingGameManager.gameReadyEvent -= OnCodingGameReady;
        codingGameManager.gameFinishedEvent -= OnCodingGameFinished;
        codingGameManager.startRunningInControlPlayersCommandsEvent -= OnStartRunningInControlPlayersCommands;
        codingGameManager.stopRunningInControlPlayersCommandsEvent -= OnStopRunningInControlPlayersCommands;

        cSGameResult.ReplayQuestionEvent -= OnRestartQuestion;
        cSGameResult.QuitQuestionAfterFinishedEvent -= OnExitGameAfterFinishedQuestion;
    }

    public void ChangeAnimSpeedLevel(int speedLevel)
    {
        codingGameManager.SetAnimSpeed(speedLevel);
    }

    /// <summary>
    /// With isReset false, as on the first game, the opening camera animation may play; with it
    /// true, the result state is reset and isFirstGame is cleared for OnCodingGameReady.
    /// </summary>
    public void StartNewGame(bool isReset, bool isNextQuestion)
    {
        if (isReset)
        {
            isFirstGame = false;
            cSGameResult.InitGameResult();
        }
        else
        {
            CheckAndShowOpeningAnim();
        }

        if (isNextQuestion)
        {

        }

        InitUserProfile();
        uiManager.SetInGameCanvasActive(true);
        codingGameManager.Init();
    }

    /// <summary>
    /// Disables the Animator first, so it cannot overwrite the pose set here.
    /// </summary>
    private void InitCameraWithoutAnim()
    {
        perspectiveCamera.GetComponent<Animator>().enabled = false;
        perspectiveCamera.transform.localPosition = perspectiveCameraInitialLocalPos;
        perspectiveCamera.transform.localEulerAngles = perspectiveCameraInitialLocalEulerAngles;
    }

    private void CheckAndShowOpeningAnim()
    {
        // The tutorial can turn off the opening animation.
        bool isDisableOpeningAnimByTutorial = LCInGameTutorial.GetIsDisableOpeningAnimByTutorial();
        if (!isDisableOpeningAnimByTutorial)
        {
            StartCoroutine(ShowPerspectiveCameraAnim());
        }
    }

    /// <summary>
    /// Toggles between speed levels: 1 gives 2, and 2 or any other value gives 1.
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
    /// Lets the Animator drive the camera for 1.5 seconds, then stops it so the camera stays where
    /// the animation left it.
    /// </summary>
    private IEnumerator ShowPerspectiveCameraAnim()
    {
        perspectiveCamera.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(1.5f);
        perspectiveCamera.GetComponent<Animator>().enabled = false;
    }

    private void Pause()
    {
        codingGameManager.Pause();
    }

    private void UnPause()
    {
        codingGameManager.UnPause();
    }

    /// <summary>
    /// The coding game manager runs the callback, which sends the incomplete attempt with the
    /// loading canvas shown at once and then exits, whether the send succeeds or the player cancels
    /// after repeated network errors.
    /// </summary>
    private void LeaveGameBeforeGameFinished()
    {
        Action leaveGameCallback = () =>
        {
            var nickname = String.IsNullOrEmpty(Singleton<AccountManager>.Instance.DisplayName) ? GameDataCtx.ClassroomGuestUserName : Singleton<AccountManager>.Instance.DisplayName;
            cSGameResult.SendCreativeSpaceEntireTrialsToServer(GameDataCtx.SelectedCreativeSpaceQuestionUniqueId, nickname, false, ExitGame);
        };

        codingGameManager.LeaveGameBeforeGameFinished(leaveGameCallback);
    }

    private void MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus startEndStatus)
    {
    }



    #region BUTTON CLICK METHODS

    private void ResetCommands()
    {
        // Logs the reset tap, then resets commands and players; the three panel answers are logged
        // only after the reset completes.
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "reset_button");

        Action onCompleteCallback = () =>
        {
            isCommandPanelResetInProgress = false;
            Singleton<MicroBehaviourManager>.instance.AddResetPanelLog(
                codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                codingGameManager.GetCurrentInUseCommandManager().GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo)
            );
        };
        codingGameManager.ResetCommandsAndPlayers(onCompleteCallback);
    }

    private void ExitGame()
    {
        cSGameResult.BackToMainMenu();
    }

    /// <summary>
    /// UI buttons are blocked once the game is finished or while any command is being dragged.
    /// </summary>
    public bool GetIsUIButtonsBlocked()
    {
        return codingGameManager.GetIsGameFinished() || codingGameManager.GetCurrentInUseCommandManager().GetIsAnyCommandDragging();
    }

    /// <summary>
    /// Rotates about the world vertical axis through the scene model's position, so the camera
    /// orbits the model.
    /// </summary>
    public void RotateCamera(float angle)
    {
        cameraTransform.RotateAround(sceneModelTransform.position, Vector3.up, angle);
    }

    public void ResetCrystalCollected()
    {
        cSGameResult.RestartStarCollect();
    }


    #region PAUSE PANEL BUTTON CLICKS

    public void OnClosePausePanelBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Resume);
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "resume_game");

        UnPause();
    }

    public void OnConfirmLeaveGameBtnClick()
    {
        // BEGIN_LOG_001_087_microbehavior
        MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus.LeaveGame);
        // END_LOG_001_087_microbehavior

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "leave_game");
        LeaveGameBeforeGameFinished();

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    #endregion

    /// <summary>
    /// The checks run in order: a finished game or a run heading into an obstacle cannot be quit,
    /// and a solution replay is stopped without a popup.
    /// </summary>
    public void OnQuitBtnClick()
    {
        if (codingGameManager.GetIsGameFinished())
        {
            print("Game already finished. Cannot quit.");
            return;
        }

        // add a condition that if reaches obstacle, diable quit to fix the bug that will cause command after game is finished
        if (codingGameManager.CheckIsReachObstacle())
        {
            print("Reaching obstacle. Going to die so cannot stop command.");
            return;
        }

        if (cSGameResult.GetIsShowingSolution())
        {
            // Stop playing solution
            codingGameManager.StopAndResetGame();

            // Force reopen the result panel
            cSGameResult.ForceReopenResultPanel();
            return;
        }

        // Builds the confirmation popup from text keys; QUIT goes to OnConfirmLeaveGameBtnClick,
        // and CANCEL resumes the game and plays a sound.
        List<AlertPopupButtonDetails> buttonDetailsList = new List<AlertPopupButtonDetails>();
        AlertPopupButtonDetails closeButtonDetails = new AlertPopupButtonDetails("CANCEL", StandardUIEnum.StandardButtonStyle.GeneralBlueWhite_LC, true, true, delegate
        {
            UnPause();
            Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
        });
        buttonDetailsList.Add(closeButtonDetails);

        AlertPopupButtonDetails confirmButtonDetails = new AlertPopupButtonDetails("QUIT", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, OnConfirmLeaveGameBtnClick);
        buttonDetailsList.Add(confirmButtonDetails);

        AlertPopupDetails containerDetails = new AlertPopupDetails("SURE_TO_QUIT", null, "PROGRESS_WILL_NOT_SAVE", null, buttonDetailsList);
        AlertPopupViewControllerBase alertContainerCtr = GameUtil.CreateAlertPopupInstance(containerDetails, "Prefabs/LCGeneralPopupCanvas_Type2");
        alertContainerCtr.Show();
        // The game is paused while the popup is open.
        Pause();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    #endregion

    #region CALLBACK METHODS
    void OnCodingGameReady()
    {
        // BEGIN_LOG_001_086_microbehavior
        MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus.StartGame);
        // END_LOG_001_086_microbehavior
        if (!isFirstGame)
        {
            InitCameraWithoutAnim();
        }

        if (GameDataCtx.isShowTutorial)
        {
            LCInGameTutorial.instance.StartTutorial();
        }
    }

    void OnCodingGameFinished()
    {
        cSGameResult.GameEnd();
    }

    void OnStartRunningInControlPlayersCommands()
    {

    }

    void OnStopRunningInControlPlayersCommands()
    {

    }


    void OnRestartQuestion()
    {
        StartNewGame(true, false);
    }

    void OnStartNextQuestion()
    {
        StartNewGame(true, true);
    }

    void OnExitGameAfterFinishedQuestion()
    {
        ExitGame();
    }

    #endregion
}
