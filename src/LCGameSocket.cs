/*
 * Keeps one Socket.IO connection to the game server and turns its events into game state and UI
 * changes. OnEnable creates the manager, registers every event listener and opens the socket.
 * Update emits the first connection message once the socket is open, and StartSocketAndLogin polls
 * until then before sending the login. Each scene load refreshes the references to that scene's
 * managers and invitation panel, and listeners call them only while the matching scene is active.
 * Room members, the start-game payload, ready and online lists, pause state and the simulation
 * payload are stored here and read back through the getters.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using UnityEngine;
using System;
using System.IO;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class LCGameSocket : Singleton<LCGameSocket>
{
    #region Member Variables
    // Socket Manager
    private SocketManager Manager;

    /// <summary>
    /// Set after the one "connection" emit in Update, so that message goes out at most once while
    /// this stays true.
    /// </summary>
    public bool isRegistered;

    //Invite Panel
    private TeacherInvitation teacherInvitation;
    private LevelMapManagerOld levelMapManagerOld;

    //single mode command managers
    private SingleModeCodingGameManager singleModeCodingGameManager;

    //collaboration command managers
    private CollaborationCodingGameManager collaborationCodingGameManager;

    //multiplayer controller
    private LCMultiplayerManager multiplayerManager;

    //classroom common UI object
    public ClassroomModeCommonUIObjectManager classroomCommonUIMang;

    //save user details
    private List<UserJSON> savedUserJsonList = new List<UserJSON>();
    /// <summary>
    /// Both come from the latest users_in_room payload and keep their last values until the next
    /// one.
    /// </summary>
    private int totalUserInRoom;
    private int questionId;
    /// <summary>
    /// Replaced by SetRoomDetails and CheckReconnectListener; null until one of them runs.
    /// </summary>
    private AskToJoinRoom roomDetails;
    /// <summary>
    /// Holds the start_game payload between StartGameListener and the scene load; LeaveRoom,
    /// KickUserListener, EndGameListener and CheckInGameStatusListener reset it to null.
    /// </summary>
    private RoomDetailsJson savedStartGameJson;

    /// <summary>
    /// Carries state between separate check_reconnect_status events, so a later ROUND_ENDED status
    /// can tell whether an earlier one reported PLAYING_ANIMATION.
    /// </summary>
    private bool isWaitingForAnimation;

    private List<PlayerReadyStatus> allPlayerReadyStatus = new List<PlayerReadyStatus>();

    /// <summary>
    /// Both are replaced as whole objects by their listeners, so callers holding an older reference
    /// keep the old list.
    /// </summary>
    private UserReadyList userReadyList = new UserReadyList();
    private OnlinePlayerList onlinePlayerList = new OnlinePlayerList();
    /// <summary>
    /// Set by the pause and unpause events even when no game scene is active, so a scene that loads
    /// later can read the current state through GetIsGamePaused.
    /// </summary>
    private bool isGamePaused;

    //save the simulate all user json received from server
    private JSONObject simulateUserJsonObject;

    #endregion //end of Member Variables

    #region LifeCycle Events
    //remove level finish loading
    void OnDisable()
    {
        // Undoes the subscription made in OnEnable, so a disabled instance gets no scene-load
        // callbacks.
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// Scene objects are destroyed with their scene, so the references the listeners use are looked
    /// up again after every load; a reference whose object is absent from the new scene becomes
    /// null.
    /// </summary>
    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // In Classroom mode only the classroom UI manager is looked up, and only in the
        // "Classroom" scene; the game-mode managers and the invitation panel are left as they
        // were.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            if (scene.name == "Classroom")
            {
                classroomCommonUIMang = FindObjectOfType<ClassroomModeCommonUIObjectManager>();
            }
        }
        else
        {
            // GameLevel, or any scene whose name contains ARGameMode, provides the manager used
            // for pause, end-of-game and disconnect handling.
            if (scene.name == "GameLevel" || scene.name.Contains("ARGameMode"))
            {
                //for multiplayer mode
                multiplayerManager = FindObjectOfType<LCMultiplayerManager>();
            }

            if (scene.name == GameManager.GetGameSceneName(GameDataCtx.InGameGameMode.Single))
            {
                //for single player mode
                singleModeCodingGameManager = FindObjectOfType<SingleModeCodingGameManager>();
            }

            if (scene.name == GameManager.GetGameSceneName(GameDataCtx.InGameGameMode.Collaboration) ||
                scene.name == GameManager.GetGameSceneName(GameDataCtx.InGameGameMode.ACG))
            {
                //for collaboration mode and its replay
                collaborationCodingGameManager = FindObjectOfType<CollaborationCodingGameManager>();
            }

            //find invite panel
            teacherInvitation = FindObjectOfType<TeacherInvitation>();
            levelMapManagerOld = FindObjectOfType<LevelMapManagerOld>();
        }
    }
    #endregion //end of LifeCycle Events

    #region Class Core Functions
    public void StartSocketAndLogin()
    {
        print("StartSocketAndLogin");
        // Runs as a coroutine so the wait for the socket does not block the frame.
        StartCoroutine(CheckSocketOpenAndLogin());
    }

    private IEnumerator CheckSocketOpenAndLogin()
    {
        // Rechecks every half second; IsManagerOpen creates the manager if it is missing, so this
        // loop also works after DisconnectRoom has cleared it.
        while (!IsManagerOpen())
        {
            yield return new WaitForSeconds(0.5f);
        }
        print("Socket is opened. Start socket login.");
        LoginUser();
    }

    //check manager socket open
    public bool IsManagerOpen()
    {
        // Lazy creation lets callers test the connection before OnEnable has run or after
        // DisconnectRoom; the new manager opens asynchronously, so the first call usually returns
        // false.
        if (Manager == null)
        {
            InitManagerSocket();
        }

        return Manager.Socket.IsOpen;
    }

    #endregion //end of Class Core Functions

    #region Update Function
    void Update()
    {
        // Polled each frame because the socket opens asynchronously after Manager.Open; the first
        // frame that sees it open emits "connection".
        if (Manager != null && 
            Manager.Socket.IsOpen && 
            !isRegistered)
        {
            RegisterSocket();
            isRegistered = true;
        }
    }
    #endregion //end of Update Function

    #region Socket Init
    //add scene loaded listener and init socket
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
        // The socket starts after its first scene has loaded; that scene's references are looked
        // up now, as each later load does.
        OnLevelFinishedLoading(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        // Creating the socket here means listeners are in place before any scene code asks to log
        // in.
        InitManagerSocket();
    }


    //init all the socket listeners
    public void InitManagerSocket()
    {
        // Guard keeps one manager, so the listeners are never registered twice on the same socket.
        if (Manager != null)
        {
            return;
        }

        SocketOptions options = new SocketOptions();
        // With auto-connect off, the listeners below are registered before the connection starts,
        // so no early server event arrives without a handler; the Open call at the end is then
        // required.
        options.AutoConnect = false;

        // Transport comes from GameConfig; if neither value matches, ConnectWith is left at the
        // library default.
        if (GameConfig.SocketTransportType == GameConfigEnum.SocketTransportType.Polling)
        {
            options.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.Polling;
        }
        else if (GameConfig.SocketTransportType == GameConfigEnum.SocketTransportType.WebSocket)
        {
            options.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.WebSocket;
        }

        Manager = new SocketManager(new Uri(GameConfig.SocketURL), options);

        // Each server event name maps to one listener below; the names must match the server
        // exactly, as an event with no registered name is not handled here.
        Manager.Socket.On("login_callback", SaveUserIdListener);
        Manager.Socket.On("room_full", RoomFullListener);
        Manager.Socket.On("users_in_room", SyncUsersToClient);
        Manager.Socket.On("new_user_arrived", AddNewUserThatEntered);
        Manager.Socket.On("user_left_room", UserLeaveRoomListener);
        Manager.Socket.On("update_host", UpdateHostInRoomListener);
        Manager.Socket.On("start_game", StartGameListener);
        Manager.Socket.On("user_ready", UpdateUserReadyStatus);
        Manager.Socket.On("simulation_start", SimulationStartListener);
        Manager.Socket.On("end_game", EndGameListener);
        Manager.Socket.On("ask_for_join_room", AskForJoinRoomListener);
        Manager.Socket.On("reconnect", ReconnectListener);
        Manager.Socket.On("list_online_players", ListOnlinePlayersListener);
        Manager.Socket.On("check_reconnect_status", CheckReconnectListener);
        Manager.Socket.On("user_reconnect_to_game", UserReconnectedToGameListener);
        Manager.Socket.On("disconnect", DisconnectListener);
        Manager.Socket.On("pause_room", PauseRoomListener);
        Manager.Socket.On("unpause_room", UnPauseRoomListener);
        Manager.Socket.On("kick_out", KickUserListener);
        Manager.Socket.On("game_status", GetGameStatusListener);
        Manager.Socket.On("in_game_status", CheckInGameStatusListener);
        Manager.Socket.On("qrcode", SetClassroomQRCodeListener);
        Manager.Socket.On("loginSuccess", ClassroomLoginListener);
       
        Manager.Open(); //must call this to open socket manually
    }
    #endregion Socket Init

    #region Socket Emit Functions
    public void RegisterSocket()
    {
        // Emitted only once per isRegistered cycle, from Update.
        Manager.Socket.Emit("connection");
    }

    //login user to server
    public void LoginUser()
    {
        string deviceName = SystemInfo.deviceName;
        // Sent as one string array of token, device name and OS/version string; the server's reply
        // arrives as login_callback and is handled by SaveUserIdListener.
        Manager.Socket.Emit("login", new string[] {
            AccountManager.instance.Token, deviceName, GameManager.GetOSAndVersionString()
        });
    }

    //logout user
    public void LogoutUser()
    {
        Manager.Socket.Emit("logout", new string[] { AccountManager.instance.Token });
    }

    //get group status
    public void GetGroupStatus()
    {
        Manager.Socket.Emit("get_group_status");
    }

    //enter room
    public void EnterRoom()
    {
        print("room Id ::" + AccountManager.instance.RoomId);
        // The room id is kept as text, and the literal text "null" marks that no room is set, so
        // nothing is emitted then; ReconnectToGame uses the same check.
        if (AccountManager.instance.RoomId.Equals("null"))
        {
            return;
        }
        Manager.Socket.Emit("join_room", AccountManager.instance.RoomId);
    }

    //reconnect to server
    public void ReconnectToSocket()
    {
        // Sends the token and room id as two separate arguments, unlike LoginUser which wraps its
        // values in one array.
        Manager.Socket.Emit("user_reconnect_to_socket", AccountManager.instance.Token, AccountManager.instance.RoomId);
    }

    //update webportal question
    public void UpdateWebPortalQuestion(string groupUniqueId)
    {
        Manager.Socket.Emit("web_portal_update_question", AccountManager.instance.Token, groupUniqueId);
    }

    public void ReconnectToGame()
    {
        if (AccountManager.instance.RoomId.Equals("null"))
        {
            return;
        }
        Manager.Socket.Emit("user_reconnect_to_game", AccountManager.instance.RoomId);
    }

    //leave
    public void LeaveRoom()
    {
        // Local state is cleared before the leave message is sent, so the member list and the
        // stored start-game payload are already empty when the server answers.
        savedUserJsonList.Clear();
        ResetSavedGameJson();

        Manager.Socket.Emit("leave_room", AccountManager.instance.RoomId);
    }

    //start game
    public void StartGame()
    {
        Manager.Socket.Emit("start_game", AccountManager.instance.ChosenLevelKey);
    }

    //send answer command to server
    public void SendCommandsToServer(string token, int questionId, int starsCollected, int collectablesCollected, float timeSpent, string answerJson)
    {
        // Uses the same event name as SendCommandToServer but sends the token, the score values
        // and the room id as well; the argument order is what the server reads.
        Manager.Socket.Emit("submit_cmd", token, questionId, starsCollected, collectablesCollected, timeSpent, answerJson, AccountManager.instance.RoomId);
    }

    public void SendCommandToServer(int questionId, float timeSpent, string answerJson)
    {
        // Shorter form of submit_cmd with only question id, time and answer text, and no token or
        // room id.
        Manager.Socket.Emit("submit_cmd", questionId, timeSpent, answerJson);
    }

    //complete simulation
    public void CompleteSimulationSuccess()
    {
        Manager.Socket.Emit("mission_complete");
    }

    public void CompleteSimulationFail()
    {
        Manager.Socket.Emit("mission_fail");
    }

    //tell server to redo the commands, so update all users that move is cancelled
    public void ArrangeMoves()
    {
        // Sends the chosen stage id so the server can tell the other players in the room that the
        // submitted moves are cancelled.
        Manager.Socket.Emit("cancel_cmd", AccountManager.instance.ChosenStageId);
    }

    //disconnect socket
    public void DisconnectRoom()
    {
        // Clearing Manager means the next IsManagerOpen or InitManagerSocket call builds a fresh
        // manager with all listeners registered again.
        Manager.Socket.Disconnect();
        Manager = null;
        isRegistered = false;
    }
    #endregion

    #region Save and Set Game Details Before entering game scene
    public void SaveGameDetailsAndGoIntoGame()
    {
        // Called right after StartGameListener stores the payload; without a stored payload there
        // is nothing to copy, so the scene is not loaded.
        if (savedStartGameJson == null)
        {
            print("saved start game is null, cannot continue");
            return;
        }

        AccountManager.instance.RoomId = savedStartGameJson.roomID;
        AccountManager.instance.ChosenStageId = savedStartGameJson.questionID;
        AccountManager.instance.CollaborationMissionNum = savedStartGameJson.missionNum;
        // Marks the player as in a running game; ReconnectListener and DisconnectListener act only
        // while this status is not UNKNOWN.
        AccountManager.instance.DisconnectedStatus = (int)ReconnectionStatus.IN_GAME_RUNNING;

        GameDataCtx.isDeveloperMode = false;
        GameDataCtx.isShowTutorial = false;
        bool gameIsNormalMode = true;
        // Player count picks the mode: 1 player gives single player and level key 1, 3 players
        // give multiplayer and key 1, and 5 players give multiplayer and key 2 because 4 or more
        // switches gameIsNormalMode off.
        if (savedStartGameJson.playerList.Count > 1)
        {
            GameDataCtx.isSinglePlayer = false;

            if (savedStartGameJson.playerList.Count >= 4)
            {
                //team collab mode
                gameIsNormalMode = false;
            }
        }
        else
        {
            GameDataCtx.isSinglePlayer = true;
        }

        AccountManager.instance.ChosenLevelKey = (gameIsNormalMode) ? 1 : 2;

        //go into the game
        print("SceneManager.GetActiveScene().name :: " + SceneManager.GetActiveScene().name);
        // The Collaboration scene is loaded for every player count; the flags set above are what
        // tell it how many players there are.
        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Collaboration);
    }

    public void ResetSavedGameJson()
    {
        savedStartGameJson = null;
    }
    #endregion

    #region Socket Listeners

    /// <summary>
    /// Needs a game scene's coding game manager; the answer text comes from the main panel of its
    /// first in-use command manager and is sent back with the chosen stage id.
    /// </summary>
    public void GetGameStatusListener(Socket socket, Packet packet, params object[] args)
    {
        print("get game status listener");
        string answerJSON = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0].GetAnswerJSONString(CommandManagerDetails.PanelType.MainPanel);
        Manager.Socket.Emit("init_webgl", AccountManager.instance.ChosenStageId, answerJSON);
    }

    public void ReconnectListener(Socket socket, Packet packet, params object[] args)
    {
        print("reconnect");

        // In Classroom mode a reconnect does nothing here; other modes log in again and then
        // restore room and game membership.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            return;
        }

        // Login is emitted before the room and game messages, so they follow it on the same socket
        // in that order.
        LoginUser();

        print("room id ::: " + AccountManager.instance.RoomId);
        // UNKNOWN means the player was never placed in a room, so only login is repeated;
        // otherwise the room is joined again, and in a game scene the game too.
        if (AccountManager.instance.DisconnectedStatus != (int)ReconnectionStatus.UNKNOWN)
        {
            //reconnect to room
            EnterRoom();

            if (GameManager.CheckIsCurrentSceneGameScene())
            {
                ReconnectToGame();
                multiplayerManager.SelfReconnected();
            }
        }
    }

    //when player cannot connect
    public void DisconnectListener(Socket socket, Packet packet, params object[] args)
    {
        print("disconnect");
        // Single-player games have no other players to notify, so a disconnect is ignored.
        if (GameDataCtx.isSinglePlayer)
        {
            return;
        }
        //throw out a message to all user and let all others end game
        if (AccountManager.instance.DisconnectedStatus != (int)ReconnectionStatus.UNKNOWN
            && GameManager.CheckIsCurrentSceneGameScene())
        {
            multiplayerManager.SelfDisconnected();
        }
    }

    //check reconnect status and show panel, called after reconnected to server
    public void CheckReconnectListener(Socket socket, Packet packet, params object[] args)
    {
        print("check reconnect status");

        //check if is in game scene, do not show the panel again
        if (GameManager.CheckIsCurrentSceneGameScene())
        {
            return;
        }

        string returnData = packet.ToString();
        print("return data:::" + returnData);

        JSONObject jsonNodes = new JSONObject(returnData);
        print(jsonNodes);

        // The payload object is read from index 1 of the parsed packet, as in the other listeners.
        if (jsonNodes.Count >= 1)
        {
            AccountManager.instance.DisconnectedStatus = (int)ReconnectionStatus.IN_GAME;
            JSONObject roomData = jsonNodes[1];

            // Parsed first only to read the status; SetRoomDetails parses the same text again and
            // also fills the question details.
            roomDetails = JsonUtility.FromJson<AskToJoinRoom>(roomData.ToString());
            teacherInvitation.waitingAnimationPanel.SetActive(false);

            //go into different waiting room
            if (roomDetails.status.Equals("WAITING") ||
                roomDetails.status.Equals("WAITING_ROOM"))
            {
                // The field at position 2 of the room payload is parsed as the question details,
                // so this relies on the server's field order.
                SetRoomDetails(roomData[2].ToString(), roomData.ToString(), true);

            }
            else if (roomDetails.status.Equals("IN_GAME"))
            {
                //game is currently going on, autojoin
                SetRoomDetails(roomData[2].ToString(), roomData.ToString(), false);

                //enter the room
                EnterRoom();

                teacherInvitation.overlay.SetActive(true);
                teacherInvitation.reconnectPanel.SetActive(true);

            }
            else if (roomDetails.status.Equals("PLAYING_ANIMATION"))
            {
                isWaitingForAnimation = true;
                print("currently playing animation, wait for a while");
                // Invoke calls GetGroupStatus by its name after three seconds, so renaming that
                // method stops this call without a compile error.
                Invoke("GetGroupStatus", 3f);

                teacherInvitation.overlay.SetActive(true);
                teacherInvitation.waitingAnimationPanel.SetActive(true);

            }
            else if (roomDetails.status.Equals("ROUND_ENDED"))
            {
                // A round end shows its panel only when an earlier check saw the animation;
                // otherwise the status only clears the flag.
                if (isWaitingForAnimation)
                {
                    //previously is playing animation, show panel again
                    print("round ended");

                    teacherInvitation.overlay.SetActive(true);
                    teacherInvitation.roundEndPanel.SetActive(true);
                }

                isWaitingForAnimation = false;
            }

        }

    }

    public void SaveUserIdListener(Socket socket, Packet packet, params object[] args)
    {
        string userIdString = args[0].ToString();
        print("int.Parse(userIdString) :: " + int.Parse(userIdString));
        // The first argument is parsed as an integer; text that is not a whole number makes
        // int.Parse throw a FormatException and the user id is not set.
        AccountManager.instance.UserId = int.Parse(userIdString);
    }

    public void RoomFullListener(Socket socket, Packet packet, params object[] args)
    {
        string groupFullMsg = args[0].ToString();
        print(groupFullMsg);
    }

    //Sync all users in the room on initConnection
    public void SyncUsersToClient(Socket socket, Packet packet, params object[] args)
    {
        print("sync all users in the list");

        string returnData = packet.ToString();

        JSONObject jsonNodes = new JSONObject(returnData);
        if (jsonNodes.Count >= 1)
        {
            JSONObject jsonData = jsonNodes[1];
            print("userdata::" + jsonData);

            // The list is rebuilt from scratch on every sync, so entries added by earlier arrivals
            // or host updates are dropped.
            savedUserJsonList.Clear();
            JoinRoomJSON jrObj = JsonUtility.FromJson<JoinRoomJSON>(jsonData.ToString());
            totalUserInRoom = jrObj.total;
            questionId = jrObj.question_id;

            // Exactly 2 users give level key 1 and any other total gives 2, so a total of 3 or 1
            // both give 2.
            if (totalUserInRoom == 2)
            {
                //fixed level
                AccountManager.instance.ChosenLevelKey = 1;
            }
            else
            {
                AccountManager.instance.ChosenLevelKey = 2;
            }

            // Stage id and stage number are both set to the same question id.
            AccountManager.instance.ChosenStageId = questionId;
            AccountManager.instance.ChosenStageNum = questionId;

            for (int i = 0; i < jrObj.userList.Count; i++)
            {
                UserJSON userObj = jrObj.userList[i];
                print(userObj.id + "   " + userObj.name + "    " + userObj.isHost);

                //check if it is this player, if he is then save to account manager
                if (userObj.name == AccountManager.instance.DisplayName)
                {
                    AccountManager.instance.PlayerNumber = userObj.playerNum;
                }
                
                // Copies each entry into a new UserJSON, so later changes such as host updates act
                // on this list only.
                savedUserJsonList.Add(new UserJSON(userObj.id, userObj.name, userObj.isHost, userObj.playerNum));
            }

            print("saved user list count:::" + savedUserJsonList.Count);

            //disable and enable ui of each user
            teacherInvitation.SetUsersInRoom();
            if (levelMapManagerOld != null)
            {
                levelMapManagerOld.AddAllUser(true);
            }
        }
    }

    //user arrive
    public void AddNewUserThatEntered(Socket socket, Packet packet, params object[] args)
    {
        print("a new user arrive");
        string returnData = packet.ToString();
        JSONObject jsonNodes = new JSONObject(returnData);

        if (jsonNodes.Count >= 1)
        {
            JSONObject jsonData = jsonNodes[1];

            UserJSON userObj = JsonUtility.FromJson<UserJSON>(jsonData.ToString());
            print(userObj.id + "   " + userObj.name + "    " + userObj.isHost);

            // No check for an existing id is made, so a repeated arrival for the same user adds a
            // second entry; the invitation UI is not refreshed here.
            savedUserJsonList.Add(new UserJSON(userObj.id, userObj.name, userObj.isHost, userObj.playerNum));

            print("saved user list count:::" + savedUserJsonList.Count);
        }
    }

    public void UserLeaveRoomListener(Socket socket, Packet packet, params object[] args)
    {
        print("a user just left the room");

        // In a game scene the leaving user's name is only logged; the saved list is changed only
        // on the map scenes below.
        if (GameManager.CheckIsCurrentSceneGameScene())
        {
            string returnData = packet.ToString();
            JSONObject jsonNodes = new JSONObject(returnData);
            JSONObject getUserNode = jsonNodes[1];
            string userName = getUserNode.ToString();
            print("username::" + userName);
        }

        //turn on waiting panel
        if (SceneManager.GetActiveScene().name.Equals("LevelMap") ||
            SceneManager.GetActiveScene().name.Equals("StageMap"))
        {
            string returnData = packet.ToString();
            JSONObject jsonNodes = new JSONObject(returnData);
            print("userdata::" + jsonNodes);

            if (jsonNodes.Count >= 1)
            {
                JSONObject jsonData = jsonNodes[1];
                print("userData.ToString() :: " + jsonData.ToString());

                string userData = jsonData.ToString();
                int getIndexLeaveUser = -1;
                // The payload text is tested for each saved name, and the longest saved name it
                // contains wins; for names "Ann" and "Anna" and payload text containing "Anna",
                // both match and the "Anna" entry is removed.
                for (int j = 0; j < savedUserJsonList.Count; j++)
                {
                    print("test name :::" + userData + "             saveruser :::" + savedUserJsonList[j].name);
                    if (userData.Contains(savedUserJsonList[j].name) &&
                        (getIndexLeaveUser < 0 || savedUserJsonList[j].name.Length > savedUserJsonList[getIndexLeaveUser].name.Length))
                    {
                        getIndexLeaveUser = j;
                    }
                }

                // At most one entry is removed, and a name that matches nothing leaves the list as
                // it was before the UI refresh.
                if (getIndexLeaveUser > -1)
                {
                    UserJSON leftUser = savedUserJsonList[getIndexLeaveUser];
                    savedUserJsonList.RemoveAt(getIndexLeaveUser);
                    if (levelMapManagerOld != null)
                    {
                        levelMapManagerOld.RemoveUserById(leftUser);
                    }
                }

                print("user count:::" + savedUserJsonList.Count);

                //disable and enable ui of each user
                teacherInvitation.SetUsersInRoom();
            }
        }
    }

    public void UserReconnectedToGameListener(Socket socket, Packet packet, params object[] args)
    {
        // Only logs the reconnected user's name while a game scene is active; no stored state
        // changes.
        if (GameManager.CheckIsCurrentSceneGameScene())
        {
            string returnData = packet.ToString();
            JSONObject jsonNodes = new JSONObject(returnData);
            JSONObject getUserNode = jsonNodes[1];
            string userName = getUserNode.ToString();
            print("username::" + userName);
        }
    }

    public void UpdateHostInRoomListener(Socket socket, Packet packet, params object[] args)
    {
        print("update room host");

        string returnData = packet.ToString();
        JSONObject jsonNodes = new JSONObject(returnData);
        //[2,{"id":1}]
        if (jsonNodes.Count >= 1)
        {
            JSONObject jsonData = jsonNodes[1];
            UserJSON userObj = JsonUtility.FromJson<UserJSON>(jsonData.ToString());
            int getUserId = userObj.id;

            //get user index by id
            for (int i = 0; i < savedUserJsonList.Count; i++)
            {
                print("savedUserJsonList[i].id ::: " + savedUserJsonList[i].id + "    testid:::" + getUserId);
                if (savedUserJsonList[i].id == getUserId)
                {
                    savedUserJsonList[i].isHost = true;
                }
                else
                {
                    savedUserJsonList[i].isHost = false;
                }
            }
        }
    }

    public void StartGameListener(Socket socket, Packet packet, params object[] args)
    {
        string returnData = packet.ToString();
        print("return data ::" + returnData);

        JSONObject jsonNodes = new JSONObject(returnData);
        if (jsonNodes.Count >= 1)
        {
            JSONObject jsonData = jsonNodes[1];
            print(jsonData.ToString());
            RoomDetailsJson startGameJson = JsonUtility.FromJson<RoomDetailsJson>(jsonData.ToString());

            // A start_game for the question already being played is ignored in a game scene, so
            // the scene is not reloaded; for a different question id the game scene is left for
            // the new one.
            if (GameManager.CheckIsCurrentSceneGameScene())
            {
                print("AccountManager.instance.ChosenStageId :: " + AccountManager.instance.ChosenStageId +
                    "       startGameJson.questionID :: " + startGameJson.questionID);
                if  (AccountManager.instance.ChosenStageId == startGameJson.questionID)
                {
                    //is in the same stage already, do not save
                    return;
                }
            }

            // Stored before the call because SaveGameDetailsAndGoIntoGame reads the payload from
            // this field.
            savedStartGameJson = startGameJson;

            SaveGameDetailsAndGoIntoGame();
        }
    }


    public void UpdateUserReadyStatus(Socket socket, Packet packet, params object[] args)
    {
        string returnData = packet.ToString();
        print("return data ::" + returnData);

        JSONObject jsonNodes = new JSONObject(returnData);
        if (jsonNodes.Count >= 1)
        {
            JSONObject jsonData = jsonNodes[1];
            // The new list is stored before the collaboration manager is told, so reads through
            // GetUserReadyList return it.
            userReadyList = JsonUtility.FromJson<UserReadyList>(jsonData.ToString());

            if (GameManager.CheckIsCurrentSceneGameScene())
            {
                collaborationCodingGameManager.SetPlayerReadyStatus();
            }

        }
    }

    public void ListOnlinePlayersListener(Socket socket, Packet packet, params object[] args)
    {
        string returnData = packet.ToString();
        print("list online players return data ::" + returnData);

        JSONObject jsonNodes = new JSONObject(returnData);
        if (jsonNodes.Count >= 1)
        {
            JSONObject jsonData = jsonNodes[1];
            onlinePlayerList = JsonUtility.FromJson<OnlinePlayerList>(jsonData.ToString());

            // Outside a game scene the list is only stored, for GetUserOnlineList to return later.
            if (GameManager.CheckIsCurrentSceneGameScene())
            {
                collaborationCodingGameManager.SetPlayerConnectionStatus();
            }
        }
    }

    //listen to game freeze event
    public void PauseRoomListener(Socket socket, Packet packet, params object[] args)
    {
        print("pause was run by teacher");
        isGamePaused = true;

        if (GameManager.CheckIsCurrentSceneGameScene())
        {
            //launch pause overlay
            multiplayerManager.OpenPauseOverlay(true);
        }
    }

    public void UnPauseRoomListener(Socket socket, Packet packet, params object[] args)
    {
        print("unpause was run by teacher");
        isGamePaused = false;

        if (GameManager.CheckIsCurrentSceneGameScene())
        {
            //close pause overlay
            multiplayerManager.OpenPauseOverlay(false);
        }
    }
    

    //listen for user beign kicked out
    public void KickUserListener(Socket socket, Packet packet, params object[] args)
    {
        print("kick user");

        // Clearing the saved payload makes GetRoomDetailsJson return null until the next
        // start_game.
        ResetSavedGameJson();
        if (GameManager.CheckIsCurrentSceneGameScene())
        {
            multiplayerManager.EndGame();
        }
    }

    //start round
    public void SimulationStartListener(Socket socket, Packet packet, params object[] args)
    {
        print("ready to simulate all players");
        string returnData = packet.ToString();
        print("return data:::" + returnData);
        JSONObject jsonNodes = new JSONObject(returnData);

        if (jsonNodes.Count >= 1)
        {
            JSONObject jsonData = jsonNodes[1];
            print("userdata:::" + jsonData);

            // Stored in every scene so GetSimulateAllUserJson can return it, but the simulation
            // starts only when the active scene is the Collaboration scene.
            simulateUserJsonObject = jsonData;

            if (SceneManager.GetActiveScene().name == GameManager.GetGameSceneName(GameDataCtx.InGameGameMode.Collaboration))
            {
                collaborationCodingGameManager.StartCollaborationSimulation(jsonData);
            }
        }
    }


    //switch back to map
    public void EndGameListener(Socket socket, Packet packet, params object[] args)
    {
        print("end game now go back to main menu");

        // Set back to IN_GAME, not UNKNOWN, so a later reconnect still joins the room again while
        // the game scene is closed.
        AccountManager.instance.DisconnectedStatus = (int)ReconnectionStatus.IN_GAME;

        ResetSavedGameJson();

        if (GameManager.CheckIsCurrentSceneGameScene())
        {
            multiplayerManager.EndGame();
        }
    }

    public void CheckInGameStatusListener(Socket socket, Packet packet, params object[] args)
    {
        print("CheckInGameStatusListener");
        // The first argument is cast directly to bool; any other type throws an
        // InvalidCastException.
        bool status = (bool)args[0];
        // The game is ended only when the server reports false while a multiplayer game scene is
        // active.
        if (!status &&
            GameManager.CheckIsCurrentSceneGameScene() &&
            !GameDataCtx.isSinglePlayer)
        {
            //end game
            ResetSavedGameJson();
            multiplayerManager.EndGame();
        }
    }

    ////////automatically pop up this panel after login
    public void AskForJoinRoomListener(Socket socket, Packet packet, params object[] args)
    {
        string returnData = packet.ToString();
        print("return data:::" + returnData);
        //[3,{"groupId":10,"questionDetails":{"mapName":"town","levelName":"1"},"teacherDisplayName":"random","status":"WAITING ROOM"}]
        JSONObject jsonNodes = new JSONObject(returnData);
        print(jsonNodes);

        if (jsonNodes.Count >= 1)
        {
            // Receiving an invitation counts as being in a room, so reconnect and disconnect
            // handling is active from here on.
            AccountManager.instance.DisconnectedStatus = (int)ReconnectionStatus.IN_GAME;
        
            JSONObject jsonAskToJoinRoomData = jsonNodes[1];

            // Overwrites roomData.txt in the persistent data folder with the raw invitation
            // payload each time one arrives.
            File.WriteAllText(Application.persistentDataPath + "/roomData.txt", jsonAskToJoinRoomData.ToString());

            // Same field-position rule as in CheckReconnectListener: position 2 of the payload is
            // parsed as the question details, and the invitation panel is shown.
            SetRoomDetails(jsonAskToJoinRoomData[2].ToString(), jsonAskToJoinRoomData.ToString(), true);
        }
    }

    public void SetClassroomQRCodeListener(Socket socket, Packet packet, params object[] args)
    {
        // The code is drawn only in Classroom mode while the Classroom scene is active; other
        // events are dropped.
        if (GameConfig.GameMode != GameConfigEnum.GameMode.Classroom ||
            SceneManager.GetActiveScene().name != "Classroom")
        {
            return;
        }

        // Looked up here when the event comes before the scene-load lookup has set the reference.
        if (!classroomCommonUIMang)
        {
            classroomCommonUIMang = FindObjectOfType<ClassroomModeCommonUIObjectManager>();
        }

        // The first argument is passed on as base64 image text.
        classroomCommonUIMang.loginPanelCtrl.ShowQRCodeImageByBase64Data(args[0].ToString());
    }

    public void ClassroomLoginListener(Socket socket, Packet packet, params object[] args)
    {
        if (GameConfig.GameMode != GameConfigEnum.GameMode.Classroom)
        {
            return;
        }

        // The first argument is parsed as JSON text and its userToken and userDisplayName fields
        // are handed to the login panel; this relies on classroomCommonUIMang already being found.
        JSONNode data = JSON.Parse(args[0].ToString());
        classroomCommonUIMang.loginPanelCtrl.OnLoginSuccessEventReceived(data["userToken"].Value, data["userDisplayName"].Value);
    }

    public void SetRoomDetails(string questionDetailData, string json, bool showPanel)
    {
        // The question details are parsed from their own text and then assigned, because the main
        // parse does not fill the questionDetails field.
        QuestionDetails qnDetails = JsonUtility.FromJson<QuestionDetails>(questionDetailData);
        roomDetails = JsonUtility.FromJson<AskToJoinRoom>(json);
        roomDetails.questionDetails = qnDetails;

        // groupId is already text; appending the empty string keeps the stored room id as a
        // string.
        AccountManager.instance.RoomId = roomDetails.groupId + "";
        print("save room iddddd::" + AccountManager.instance.RoomId);

        // totalPlayer arrives as text and is parsed to an integer here, so a value that is not a
        // number throws before the panel is set.
        teacherInvitation.SetInviteDetails(roomDetails.teacherDisplayName, roomDetails.questionDetails.mapName,
            roomDetails.questionDetails.levelName, roomDetails.groupId, int.Parse(roomDetails.questionDetails.totalPlayer),
            roomDetails.questionDetails.thumbnail, roomDetails.mission, showPanel);
    }

    private IEnumerator DelayedReturnClassroomMenu()
    {
        yield return new WaitForSeconds(5f);

        // After a five-second wait the Classroom scene is loaded unless it is already active.
        if (SceneManager.GetActiveScene().name != "Classroom")
        {
            SceneManager.LoadScene("Classroom");
        }
    }
    #endregion //end of Socket Listeners

    #region Getter Setter Functions
    /// <summary>
    /// This and the other list getters return the stored list itself, so changes made by a caller
    /// change the list kept here.
    /// </summary>
    public List<PlayerReadyStatus> GetAllPlayerReadyStatus()
    {
        return allPlayerReadyStatus;
    }

    public int GetTotalUserInRoom()
    {
        return totalUserInRoom;
    }

    public int GetQuestionId()
    {
        return questionId;
    }

    public List<UserJSON> GetSavedUserJsonList()
    {
        return savedUserJsonList;
    }

    public AskToJoinRoom GetRoomDetails()
    {
        return roomDetails;
    }

    public RoomDetailsJson GetRoomDetailsJson()
    {
        return savedStartGameJson;
    }

    public ReconnectionStatus GetReconnectionStatus()
    {
        //function to get the reconnection

        RoomDetailsJson savedStartGameJson = Singleton<LCGameSocket>.instance.GetRoomDetailsJson();
        // Returns null access if no start-game payload is stored; comparison ignores case, so
        // "in_game_running" maps to IN_GAME_RUNNING and any text that names no member gives
        // UNKNOWN.
        string status = savedStartGameJson.roomStatus;

        if (status.ToUpper() == ReconnectionStatus.IN_GAME.ToString().ToUpper())
        {
            return ReconnectionStatus.IN_GAME;
        }
        else if (status.ToUpper() == ReconnectionStatus.IN_GAME_RUNNING.ToString().ToUpper())
        {
            return ReconnectionStatus.IN_GAME_RUNNING;
        }
        else if (status.ToUpper() == ReconnectionStatus.IN_GAME_WAITING.ToString().ToUpper())
        {
            return ReconnectionStatus.IN_GAME_WAITING;
        }
        else if (status.ToUpper() == ReconnectionStatus.IN_GAME_READY.ToString().ToUpper())
        {
            return ReconnectionStatus.IN_GAME_READY;
        }

        return ReconnectionStatus.UNKNOWN;
    }

    public List<UsersInRoomJson> GetUsersInRoomJson()
    {
        // Returns the player list of the stored start-game payload, which needs start_game to have
        // arrived since the last reset.
        return savedStartGameJson.playerList;
    }

    //get number of user in room
    public int GetUserInRoomCount()
    {
        int count = 0;
        foreach (UsersInRoomJson user in savedStartGameJson.playerList)
        {
            // Counts entries whose role contains "player" as a substring; roles "player", "player"
            // and "teacher" give a count of 2.
            if (user.role.Contains("player"))
            {
                count += 1;
            }
        }

        return count;
    }

    public UserReadyList GetUserReadyList()
    {
        return userReadyList;
    }

    public OnlinePlayerList GetUserOnlineList()
    {
        return onlinePlayerList;
    }

    public bool GetIsGamePaused()
    {
        return isGamePaused;
    }

    public JSONObject GetSimulateAllUserJson()
    {
        return simulateUserJsonObject;
    }
    #endregion //end of Getter Setter Functions

    /// <summary>
    /// JsonUtility fills these fields by name from the users_in_room payload.
    /// </summary>
    public class JoinRoomJSON //For [2,{userId:1}]
    {
        public int total;
        public int question_id;
        public List<UserJSON> userList;
    }

    public class AskToJoinRoom
    {
        /// <summary>
        /// Stored as text and copied into the room id by SetRoomDetails.
        /// </summary>
        public string groupId; //716
        public string teacherDisplayName;
        public QuestionDetails questionDetails;
        public List<string> mission;
        public string status;
    }

    public class QuestionDetails
    {
        public string mapName; //heart land
        public string levelName; //stage 1
        /// <summary>
        /// Kept as text and parsed to an integer by SetRoomDetails.
        /// </summary>
        public string totalPlayer;
        public string thumbnail;
    }

    public class PlayerReadyStatus
    {
        public bool playerReady;
        public string displayName;
    }

    /// <summary>
    /// Marked serializable so JsonUtility can fill the userList of JoinRoomJSON with these entries.
    /// </summary>
    [Serializable]
    public class UserJSON
    {
        public int id;
        public string name;
        public bool isHost;
        public int playerNum;

        public UserJSON(int id, string name, bool isHost, int playerNum)
        {
            this.id = id;
            this.name = name;
            this.isHost = isHost;
            this.playerNum = playerNum;
        }
    }

    [Serializable]
    public class UserIsSubmittedJSON
    {
        public int userId;
        public bool isSubmitted;
    }

    [Serializable]
    public class RoomDetailsJson
    {
        public string roomID;
        public RoomInfoJson roomInfo;
        public string roomStatus;
        public int roomNum;
        /// <summary>
        /// Its length decides single player, normal mode or team mode in
        /// SaveGameDetailsAndGoIntoGame.
        /// </summary>
        public List<UsersInRoomJson> playerList;
        public int questionID;
        public int missionNum;
    }

    [Serializable]
    public class RoomInfoJson
    {
        public string map;
        public string level;
    }

    [Serializable]
    public class UsersInRoomJson
    {
        public int amsID;
        public string name;
        public string gender;
        public string online;
        public string role;
    }

    /// <summary>
    /// Replaced as a whole by UpdateUserReadyStatus from the payload's playerList field.
    /// </summary>
    [Serializable]
    public class UserReadyList
    {
        public int[] playerList;
    }

    /// <summary>
    /// Replaced as a whole by ListOnlinePlayersListener from the payload's playerList field.
    /// </summary>
    [Serializable]
    public class OnlinePlayerList
    {
        public int[] playerList;
    }

    /// <summary>
    /// Stored in AccountManager as its int value, with UNKNOWN as 0, so reordering members changes
    /// what stored numbers mean; GetReconnectionStatus also matches the server's text against these
    /// member names, so renaming one changes that match.
    /// </summary>
    public enum ReconnectionStatus
    {
        UNKNOWN,
        IN_GAME,
        IN_GAME_RUNNING,
        IN_GAME_WAITING,
        IN_GAME_READY,
    }
}
