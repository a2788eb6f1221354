/*
 * Runs the collaboration coding scene. On Start it hooks the coding game and result panel events,
 * resets the animation speed and starts a game. Starting sets the profile, shows the canvas,
 * initializes the coding game, picks this player's orbit pivot and hides the compass. Camera poses
 * and pivots come from fixed tables, chosen by focus index or by the user's place in the room
 * list. When the game reports ready, the socket's reconnection status decides whether to resume a
 * simulation or show a result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dallatix.Core;
using System.Linq;

public class CollaborationGameSceneManager : CodingGameSceneManagerBase
{
    
    public CollaborationGameSceneUIManager uiManager;

    public CollaborationCodingGameManager codingGameManager;

    public LCMultiplayerManager multiplayerManager;

    /// <summary>
    /// Camera start poses for focus index 0 to 3: the first two sit at z 0.58, and the last two sit
    /// at z 16.56 turned to 180 degrees.
    /// </summary>
    private List<Vector3> perspectiveCameraInitialLocalPosList = new List<Vector3>()
    {
        new Vector3(6.33f,7.67f,0.58f),
        new Vector3(12.54f,7.67f,0.58f),
        new Vector3(10.32f,7.67f,16.56f),
        new Vector3(4.9f,7.67f,16.56f),
    };

    private List<Vector3> perspectiveCameraInitialLocalEulerAnglesList = new List<Vector3>()
    {
        new Vector3(49f,1.549f,0),
        new Vector3(49f,1.549f,0),
        new Vector3(49f,180f,0),
        new Vector3(49f,180f,0),
    };

    /// <summary>
    /// Orbit pivots for each slot. Only a room of exactly two users uses these two pivots at z 8;
    /// every other count uses the four-player pivots.
    /// </summary>
    private readonly Vector3[] twoPlayerPositionArray = new Vector3[]
    {
        new Vector3(5.5f,0,8),
        new Vector3(11.5f,1,8)
    };

    private readonly Vector3[] fourPlayerPositionArray = new Vector3[]
    {
        new Vector3(5.5f,0,4.5f),
        new Vector3(11.5f,1,4.5f),
        new Vector3(11.5f,1,10.5f),
        new Vector3(5.5f,1,10.5f),
    };

    protected override void SetCameraRotatePoint()
    {
        // The slot is the user's position in the full user list, observers counted. The pivot is
        // taken only from the entry that is this account and has a role containing player; third
        // place in a four-player room gives (11.5, 1, 10.5). With no match, middlePosition keeps
        // its previous value.
        int index = 0;
        int userCountInRoom = Singleton<LCGameSocket>.instance.GetUserInRoomCount();
        Vector3[] positionArray = (userCountInRoom == 2) ? twoPlayerPositionArray : fourPlayerPositionArray;
        List<LCGameSocket.UsersInRoomJson> usersInRoomJson = Singleton<LCGameSocket>.instance.GetUsersInRoomJson();
        foreach (LCGameSocket.UsersInRoomJson user in usersInRoomJson) {
            // observer is not player
            if ((user.amsID == Singleton<AccountManager>.instance.AmsId) && (user.role.Contains("player"))) {
                middlePosition = positionArray[index];
                break;
            }
            index++;
        }
    }

    protected override void InitUserProfile()
    {
        uiManager.SetUserProfile(Singleton<AccountManager>.instance.UserGender, Singleton<AccountManager>.instance.CollaborationMissionNum);
    }

    public override void SetCompassAndBlockCameraDrag(bool isShowCompass)
    {
        uiManager.ShowCompassWithAnim(isShowCompass);
        UpdateCameraBlock(isShowCompass);
    }

    public override bool CheckIsAbleToDragCommands()
    {
        return !multiplayerManager.CheckIsBlockedDraging();
    }

    private void Start()
    {
        // The handlers are attached before StartNewGame runs; OnDestroy detaches the same three.
        codingGameManager.gameReadyEvent += OnCodingGameReady;
        codingGameManager.gameFinishedEvent += OnCodingGameFinished;
        resultPanel.exitGameEvent += OnExitGameAfterFinishedQuestion;
        ResetClientAnimSpeedLevel();
        StartNewGame();
    }

    private void OnDestroy()
    {
        codingGameManager.gameReadyEvent -= OnCodingGameReady;
        codingGameManager.gameFinishedEvent -= OnCodingGameFinished;
        resultPanel.exitGameEvent -= OnExitGameAfterFinishedQuestion;
    }

    public void ResetClientAnimSpeedLevel()
    {
        codingGameManager.SetAnimSpeed(1);// normal speed
    }

    public void StartNewGame()
    {
        InitUserProfile();
        uiManager.SetInGameCanvasActive(true);
        codingGameManager.Init();
        // The pivot is set before the compass call, which passes false to UpdateCameraBlock and so
        // unblocks rotation around that pivot.
        SetCameraRotatePoint();
        SetCompassAndBlockCameraDrag(isShowCompass: false);
    }

    public void SetIsObserver(bool isObserver)
    {
        multiplayerManager.OpenObserverOverlay(isObserver);
    }

    public void InitCamera(int focusPlayerIndex)
    {
        // focusPlayerIndex must be in 0 to 3 to index both pose lists.
        perspectiveCamera.transform.localPosition = perspectiveCameraInitialLocalPosList[focusPlayerIndex];
        perspectiveCamera.transform.localEulerAngles = perspectiveCameraInitialLocalEulerAnglesList[focusPlayerIndex];
    }

    #region Callbacks

    private void CheckForReconnectionStatus()
    {
        // A running game resumes from the server's all-user simulation JSON, WAITING shows the
        // success result and READY the failure result; any other status changes nothing.
        LCGameSocket.ReconnectionStatus status = Singleton<LCGameSocket>.instance.GetReconnectionStatus();
        switch (status)
        {
            case LCGameSocket.ReconnectionStatus.IN_GAME_RUNNING:
                JSONObject sumulateAllUserJson = Singleton<LCGameSocket>.instance.GetSimulateAllUserJson();
                codingGameManager.StartCollaborationSimulation(sumulateAllUserJson);
                break;
            case LCGameSocket.ReconnectionStatus.IN_GAME_WAITING:
                stageResult.HideUICanvas();
                stageResult.ShowResultPanel(isSendSimulationSuccess: true);
                break;
            case LCGameSocket.ReconnectionStatus.IN_GAME_READY:
                stageResult.HideUICanvas();
                stageResult.ShowResultPanel(isSendSimulationSuccess: false);
                break;
        }
    }

    public void UpdateUsersOnlineStatus(int[] userIds)
    {
        multiplayerManager.UpdateUsersOnlineStatus(userIds);
    }

    private void OnCodingGameReady()
    {
        CheckForReconnectionStatus();
    }

    private void OnCodingGameFinished()
    {
        stageResult.GameEnd();
    }

    private void OnExitGameAfterFinishedQuestion()
    {
        stageResult.BackToMainMenu();
    }

    #endregion Callbacks

}
