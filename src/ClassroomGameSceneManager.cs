/*
 * Runs the classroom collaborative coding scene on top of CodingGameSceneManagerBase. Start wires
 * the coding game's ready and finished events and the result panel's exit and restart events, then
 * builds a new game. StartNewGame sets the profile, the canvas, the coding game, the camera pivot
 * and the compass state. When the game reports ready, the camera is placed at a fixed pose, and
 * when it finishes, the stage result is ended. Pausing asks for confirmation; quitting, or exiting
 * after the result, sends the collaborative trials and loads either the interactive lessons scene
 * or the classroom scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

using Dallatix.UI.AlertPopup;
using Dallatix.Core;

public class ClassroomGameSceneManager : CodingGameSceneManagerBase {
    /// <summary>
    /// Fixed camera pose applied by InitCamera once the coding game is ready; the rotate point
    /// becomes middlePosition in SetCameraRotatePoint.
    /// </summary>
    private static readonly Vector3 CR_COLLAB_CAM_POSITION = new Vector3(8.38f, 10.42f, 1.84f);
    private static readonly Vector3 CR_COLLAB_CAM_EULER_ANGLE = new Vector3(63.621f, 00f, 00f);
    private static readonly Vector3 CR_COLLAB_CAM_ROTATE_POINT = new Vector3(8.55f, 0.49f, 7.65f); // EP1에 맞추기 위해 x값 수정

    private readonly Vector3[] twoPlayerPositionArray = {
        new Vector3(5.5f, 0, 8f),
        new Vector3(11.5f, 1, 8f)
    };
    private readonly Vector3[] fourPlayerPositionArray = {
        new Vector3(5.5f, 0, 4.5f),
        new Vector3(11.5f, 1, 4.5f),
        new Vector3(11.5f, 1, 10.5f),
        new Vector3(5.5f, 1, 10.5f)
    };
    public ClassroomGameSceneUIManager uiManager;
    public ClassroomCodingGameManager codingGameManager;
    public LCMultiplayerManager multiplayerManager;
    public ClassroomCollaborationAllTagManager tagManager;
    public GameObject playModeDescriptionOverlayObj;
    protected override void SetCameraRotatePoint() {
        this.middlePosition = ClassroomGameSceneManager.CR_COLLAB_CAM_ROTATE_POINT;
    }
    protected override void InitUserProfile() {
        this.uiManager.SetUserProfile(
            AccountManager.instance.CollaborationMissionNum
        );
    }
    /// <summary>
    /// Called with no argument from StartNewGame, which hides the compass; the same flag is passed
    /// to UpdateCameraBlock.
    /// </summary>
    public override void SetCompassAndBlockCameraDrag(bool isShowCompass = false) {
        this.uiManager.ShowCompassWithAnim(isShowCompass);
        this.UpdateCameraBlock(isShowCompass);
    }
    /// <summary>
    /// Commands can be dragged only while the multiplayer manager does not report dragging as
    /// blocked.
    /// </summary>
    public override bool CheckIsAbleToDragCommands() {
        return !this.multiplayerManager.CheckIsBlockedDraging();
    }

    // Main Functions
    void Start() {
        // These handlers are attached before StartNewGame, so events raised while the game is
        // being built are caught; OnDestroy removes each one.
        this.codingGameManager.gameReadyEvent += this.OnCodingGameReady;
        this.codingGameManager.gameFinishedEvent += this.OnCodingGameFinished;
        this.resultPanel.exitGameEvent += this.OnExitGameAfterFinishedQuestion;
        this.resultPanel.restartQuestionEvent += this.RestartGame;
        this.ResetClientAnimSpeedLevel();

        // The play mode description overlay is switched on at every scene start.
        this.playModeDescriptionOverlayObj.SetActive(true);
        this.tagManager.Init();
        this.StartNewGame();
    }
    void OnDestroy() {
        this.codingGameManager.gameReadyEvent -= this.OnCodingGameReady;
        this.codingGameManager.gameFinishedEvent -= this.OnCodingGameFinished;
        this.resultPanel.exitGameEvent -= this.OnExitGameAfterFinishedQuestion;
        this.resultPanel.restartQuestionEvent -= this.RestartGame;
    }
    /// <summary>
    /// 결과창에서 문제 다시 풀기 버튼을 누를 때 호출되는 함수: 협력형에서만 사용 
    /// </summary>
    void RestartGame() {
        // Hides the collaborative result panel, rebuilds the game through StartNewGame, hides the
        // players and then runs the coding game's try-again flow, in that order.
        this.stageResult.crCollabResultPanel.gameObject.SetActive(false);
        StartNewGame();
        
        this.codingGameManager.ShowPlayers(false);
        this.codingGameManager.OnTryAgainBtnClick();
    }
    /// <summary>
    /// Sets the coding game's animation speed back to 1 when the scene starts.
    /// </summary>
    public void ResetClientAnimSpeedLevel() {
        this.codingGameManager.SetAnimSpeed(1);
    }
    /// <summary>
    /// Each start resets the compass to hidden and updates the camera block to match.
    /// </summary>
    public void StartNewGame() {
        this.InitUserProfile();
        this.uiManager.SetInGameCanvasActive(true);
        this.codingGameManager.Init();
        this.SetCameraRotatePoint();
        this.SetCompassAndBlockCameraDrag();
    }
    public void SetIsObserver(bool isObserver) {
        this.multiplayerManager.OpenObserverOverlay(isObserver);
    }
    /// <summary>
    /// Uses local coordinates, so the pose is relative to the camera's parent.
    /// </summary>
    public void InitCamera() {
        this.perspectiveCamera.transform.localPosition = ClassroomGameSceneManager.CR_COLLAB_CAM_POSITION;
        this.perspectiveCamera.transform.localEulerAngles = ClassroomGameSceneManager.CR_COLLAB_CAM_EULER_ANGLE;
    }
    public void UpdateUsersOnlineStatus(int[] userIds) {
        this.multiplayerManager.UpdateUsersOnlineStatus(userIds);
    }
    /// <summary>
    /// 문제가 다 준비 되었을 때 호출되는 이벤트 
    /// </summary>
    void OnCodingGameReady() {
        this.InitCamera();
    }
    /// <summary>
    /// 문제 모든 것이 끝난 후 호출되는 이벤트 
    /// </summary>
    void OnCodingGameFinished() {
        this.stageResult.GameEnd();
    }
    /// <summary>
    /// Goes back to the interactive lessons scene only when a reading book is set and flagged as
    /// returning from the game; otherwise it loads the classroom scene.
    /// </summary>
    void OnExitGameAfterFinishedQuestion() {
        if(GameDataCtx.InteractiveLessonReadingBook != null && GameDataCtx.InteractiveLessonReadingBook.isBackFromGame) {
            SceneManager.LoadScene("InteractiveLessons");
        } else {
            SceneManager.LoadScene("Classroom");
        }
    }

    /// <summary>
    /// Builds a two-button confirmation: cancel resumes the coding game and plays the confirm
    /// sound, and quit goes to OnPauseMenuLevelBtnClick. The coding game is paused after the popup
    /// is shown.
    /// </summary>
    public void OnPauseBtnClick() {
        List<AlertPopupButtonDetails> buttonInfos = new List<AlertPopupButtonDetails>();
        AlertPopupButtonDetails cancelButtonInfo = new AlertPopupButtonDetails("CANCEL", StandardUIEnum.StandardButtonStyle.GeneralGrey_LC_S, true, true, () => {
            this.codingGameManager.UnPause();
            AudioManager.Instance.PlayGeneralConfirmSFX();
         });
        buttonInfos.Add(cancelButtonInfo);

        AlertPopupButtonDetails quitButtonInfo = new AlertPopupButtonDetails("QUIT", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, this.OnPauseMenuLevelBtnClick);
        buttonInfos.Add(quitButtonInfo);

        AlertPopupDetails alertPopupDetails = new AlertPopupDetails("SURE_TO_QUIT", null,
            "PROGRESS_WILL_NOT_SAVE", null, buttonInfos, null, null);

        AlertPopupViewControllerBase alertPopup = GameUtil.CreateAlertPopupInstance(alertPopupDetails, "Prefabs/LCGeneralPopupCanvas_Type2");
        alertPopup.Show();
        this.codingGameManager.Pause();
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }
    /// <summary>
    /// Resumes the coding game and hides the pause panel.
    /// </summary>
    public void OnPauseMenuResumeBtnClick() {
        this.codingGameManager.UnPause();
        this.uiManager.SetPausePanelActive(false);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }
    /// <summary>
    /// Sends the collaborative trials first; the scene loads in the callback, using the same rule
    /// as OnExitGameAfterFinishedQuestion.
    /// </summary>
    public void OnPauseMenuLevelBtnClick() {
        System.Action onLoadSceneAction = () => {
            if(GameDataCtx.InteractiveLessonReadingBook != null && GameDataCtx.InteractiveLessonReadingBook.isBackFromGame) {
                SceneManager.LoadScene("InteractiveLessons");
            } else {
                SceneManager.LoadScene("Classroom");
            }
        };
        this.stageResult.SendClassroomCollabEntireTrialsToServer(onLoadSceneAction);
        
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }
}
