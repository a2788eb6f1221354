/*
 * Keeps one Socket.IO connection to the game server and turns server events into local state and
 * scene changes. InitManagerSocket creates the manager lazily, from OnEnable or IsManagerOpen, and
 * binds every handler before opening it; Update then emits "connection" once the socket is open,
 * and StartSocketAndLogin polls until the socket is open before it sends the login. Listeners
 * parse each packet with JSONObject and JsonUtility, cache room, player, ready, online and
 * start-game data in private fields, and pass it on to TeacherInvitation, MultiplayerManager or
 * CommandManager. OnLevelFinishedLoading looks these components up again after each scene load.
 * Most listeners only reach the game managers while the active scene name contains "ARGameMode",
 * and the getters expose the cached state to those components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.SocketIO;
using System.IO;
using BestHTTP.SocketIO.Events;
using System;
using UnityEngine.SceneManagement;

public class GameSocket : Singleton<GameSocket>
{
    #region Json
    /// <summary>
    /// Payload of "users_in_room": the room size, the question id and the full user list, read by
    /// SyncUsersToClient.
    /// </summary>
    public class JoinRoomJSON{
        public int total;
        public int question_id;
        public List<UserJSON> userList;
    }

    /// <summary>
    /// Invitation or reconnect payload. questionDetails is not filled by JsonUtility here;
    /// SetRoomDetails parses it separately and assigns it.
    /// </summary>
    public class AskToJoinRoom
    {
        public string groupId;
        public string teacherDisplayName;
        public QuestionDetails questionDetails;
        public List<string> mission;
        public string status;
    }

    public class QuestionDetails
    {
        public string mapName;
        public string levelName;
        /// <summary>
        /// Kept as a string; SetRoomDetails turns it into a number with int.Parse, which throws if
        /// the text is not numeric.
        /// </summary>
        public string totalPlayer;
        public string thumbnail;
    }


    /// <summary>
    /// Serializable so that JsonUtility can fill it; the constructor lets the listeners store their
    /// own copies in savedUserJsonList.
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

    #region RoomDetailsJson
    /// <summary>
    /// Payload of "start_game". It is cached in savedStartGameJson and drives the scene choice in
    /// SaveGameDetailsAndGoIntoGame.
    /// </summary>
    [Serializable]
    public class RoomDetailsJson
    {
        public string roomID;
        public RoomInfoJson roomInfo;
        public string roomStatus;
        public int roomNum;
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
        /// <summary>
        /// The server sends online as a string, not a bool, so JsonUtility reads it as text.
        /// </summary>
        public string online;
        /// <summary>
        /// GetUserInRoomCount counts an entry as a player when this text contains "player".
        /// </summary>
        public string role;
    }
    #endregion

    #region PlayerReadyStatus
    public class PlayerReadyStatus
    {
        public bool playerReady;
        public string displayName;
    }
    #endregion
    #region UserReady
    [Serializable]
    public class UserReadyList
    {
        /// <summary>
        /// Ids of ready users from "user_ready"; the whole list replaces the previous one on every
        /// event.
        /// </summary>
        public int[] playerList;
    }
    #endregion
    #region OnlinePlayers
    [Serializable]
    public class OnlinePlayerList
    {
        public int[] playerList;
    }
    #endregion
    #endregion

    /// <summary>
    /// Null until InitManagerSocket runs and again after DisconnectRoom; IsManagerOpen and
    /// InitManagerSocket recreate it when it is null.
    /// </summary>
    private SocketManager Manager;
    /// <summary>
    /// Set once Update has emitted "connection", so the emit happens only once per true value.
    /// </summary>
    public bool isRegistered;

    private TeacherInvitation teacherInvitation;
    private CommandManager commandManager;
    private MultiplayerManager multiplayerManager;

    /// <summary>
    /// Local copy of the room's users. SyncUsersToClient rebuilds it, the join, leave and host
    /// listeners edit it, and LeaveRoom clears it.
    /// </summary>
    private List<UserJSON> savedUserJsonList = new List<UserJSON>();
    private int totalUserInRoom, questionId;
    private AskToJoinRoom roomDetails;
    /// <summary>
    /// The last "start_game" payload. It is null after LeaveRoom, a kick, an end of game or a
    /// failed in-game status check, and some getters dereference it.
    /// </summary>
    private RoomDetailsJson savedStartGameJson;

    private List<PlayerReadyStatus> allPlayerReadyStatus = new List<PlayerReadyStatus>();
    private UserReadyList userReadyList = new UserReadyList();
    private OnlinePlayerList onlinePlayerList = new OnlinePlayerList();
    /// <summary>
    /// Set when a reconnect check reports PLAYING_ANIMATION, so that a later ROUND_ENDED shows the
    /// round-end panel.
    /// </summary>
    private bool isWaitingForAnimation;
    private bool isGamePaused;
    /// <summary>
    /// The last "simulation_start" payload, kept so that GetSimulateAllUserJson can return it after
    /// the event.
    /// </summary>
    private JSONObject simulateUserJsonObject;

    /// <summary>
    /// Undoes the sceneLoaded subscription made in OnEnable, so a disabled object gets no more
    /// scene callbacks.
    /// </summary>
    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// Cached component references go stale when a scene unloads, so they are looked up again on
    /// each load. The two game managers are only searched for in game scenes; teacherInvitation is
    /// searched for in every scene and is null when the scene has none.
    /// </summary>
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "GameLevel" || scene.name.Contains("ARGameMode"))
        {
            commandManager = FindObjectOfType<CommandManager>();
            multiplayerManager = FindObjectOfType<MultiplayerManager>();
        }
        
        teacherInvitation = FindObjectOfType<TeacherInvitation>();
    }

    public void StartSocketAndLogin()
    {
        print("StartSocketAndLogin");
        StartCoroutine(CheckSocketOpenAndLogin());
    }

    /// <summary>
    /// Checks every 0.5 s with no time limit. Each check goes through IsManagerOpen, which also
    /// rebuilds the manager if it was dropped.
    /// </summary>
    IEnumerator CheckSocketOpenAndLogin()
    {
        while (!IsManagerOpen()){
            yield return new WaitForSeconds(0.5f);
        }
        print("Socket is opened. Start socket login.");
        LoginUser();
    }

    /// <summary>
    /// Creates the manager on demand, so calling this after DisconnectRoom reopens a connection
    /// rather than failing on a null Manager.
    /// </summary>
    public bool IsManagerOpen()
    {
        if (Manager == null)
        {
            InitManagerSocket();
        }
        return Manager.Socket.IsOpen;
    }

    /// <summary>
    /// Polled every frame because opening happens asynchronously after Manager.Open; the first
    /// frame that sees an open socket emits "connection" once.
    /// </summary>
    void Update(){
        if (Manager != null && Manager.Socket.IsOpen && !isRegistered)
        {
            RegisterSocket();
            isRegistered = true;
        }
    }

    void OnEnable ()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;

        InitManagerSocket();
    }

    /// <summary>
    /// Does nothing if a manager exists, so repeated OnEnable or IsManagerOpen calls keep one
    /// connection. AutoConnect is off and Open comes last, so every handler below is bound before
    /// any event can arrive.
    /// </summary>
    public void InitManagerSocket()
    {
        if (Manager != null)
        {
            return;
        }
        var options = new SocketOptions();
        options.AutoConnect = false;

        // polling/websocket/empty(polling)
        if (GameConfig.SocketTransportType == GameConfigEnum.SocketTransportType.Polling)
        {
            // If neither branch matches, ConnectWith keeps the library default.
            options.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.Polling;
        }
        else if (GameConfig.SocketTransportType == GameConfigEnum.SocketTransportType.WebSocket)
        {
            options.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.WebSocket;
        }

        Manager = new SocketManager(new Uri(GameConfig.SocketURL), options);

        // Each server event maps to one listener below; renaming an event string here breaks that
        // path without an error.
        Manager.Socket.On("login_callback", new SocketIOCallback(SaveUserIdListener));
        Manager.Socket.On("room_full", new SocketIOCallback(RoomFullListener));
        Manager.Socket.On("users_in_room", new SocketIOCallback(SyncUsersToClient));
        Manager.Socket.On("new_user_arrived", new SocketIOCallback(AddNewUserThatEntered));
        Manager.Socket.On("user_left_room", new SocketIOCallback(UserLeaveRoomListener));
        Manager.Socket.On("update_host", new SocketIOCallback(UpdateHostInRoomListener));
        Manager.Socket.On("start_game", new SocketIOCallback(StartGameListener));
        Manager.Socket.On("user_ready", new SocketIOCallback(UpdateUserReadyStatus));
        Manager.Socket.On("simulation_start", new SocketIOCallback(SimulationStartListener));
        Manager.Socket.On("end_game", new SocketIOCallback(EndGameListener));
        Manager.Socket.On("ask_for_join_room", new SocketIOCallback(AskForJoinRoomListener));
        Manager.Socket.On("reconnect", new SocketIOCallback(ReconnectListener));
        Manager.Socket.On("list_online_players", new SocketIOCallback(ListOnlinePlayersListener));
        Manager.Socket.On("check_reconnect_status", new SocketIOCallback(CheckReconnectListener));
        Manager.Socket.On("user_reconnect_to_game", new SocketIOCallback(UserReconnectedToGameListener));
        Manager.Socket.On("disconnect", new SocketIOCallback(DisconnectListener));
        Manager.Socket.On("pause_room", new SocketIOCallback(PauseRoomListener));
        Manager.Socket.On("unpause_room", new SocketIOCallback(UnPauseRoomListener));
        Manager.Socket.On("kick_out", new SocketIOCallback(KickUserListener));
        Manager.Socket.On("game_status", new SocketIOCallback(GetGameStatusListener));
        Manager.Socket.On("in_game_status", new SocketIOCallback(CheckInGameStatusListener));

        Manager.Open();
    }

    public void RegisterSocket()
    {
        Manager.Socket.Emit("connection");

        
    }

    /// <summary>
    /// Sends the account token, the device name and the OS string. The server's "login_callback"
    /// answer is stored by SaveUserIdListener.
    /// </summary>
    public void LoginUser()
    {
        string deviceName = SystemInfo.deviceName;
        Manager.Socket.Emit("login", AccountManager.instance.Token, deviceName, GameManager.GetOSAndVersionString());
    }

    public void LogoutUser()
    {
        Manager.Socket.Emit("logout", AccountManager.instance.Token);
    }

    public void GetGroupStatus(){
        Manager.Socket.Emit("get_group_status");
    }

    /// <summary>
    /// A RoomId of the literal text "null" means there is no room to join, so nothing is emitted.
    /// </summary>
    public void EnterRoom()
    {
        print("room Id ::" + AccountManager.instance.RoomId);

        if (AccountManager.instance.RoomId.Equals("null"))
        {
            return;
        }
        Manager.Socket.Emit("join_room", AccountManager.instance.RoomId);
    }

    public void ReconnectToSocket()
    {
        Manager.Socket.Emit("user_reconnect_to_socket", AccountManager.instance.Token, AccountManager.instance.RoomId);
    }

    public void UpdateWebPortalQuestion(string groupUniqueId){
        Manager.Socket.Emit("web_portal_update_question", AccountManager.instance.Token, groupUniqueId);
    }

    /// <summary>
    /// Uses the same "null" RoomId guard as EnterRoom. ReconnectListener calls it only while an
    /// ARGameMode scene is active.
    /// </summary>
    public void ReconnectToGame()
    {
        if (AccountManager.instance.RoomId.Equals("null"))
        {
            return;
        }
        Manager.Socket.Emit("user_reconnect_to_game", AccountManager.instance.RoomId);
    }

    /// <summary>
    /// Clears the local user list and start-game data before telling the server, so no stale room
    /// state remains even if no reply comes.
    /// </summary>
    public void LeaveRoom()
    {
        savedUserJsonList.Clear();
        ResetSavedGameJson();
        Manager.Socket.Emit("leave_room", AccountManager.instance.RoomId);
    }

    public void StartGame(){
        Manager.Socket.Emit("start_game", AccountManager.instance.ChosenLevelKey);
    }

    /// <summary>
    /// Both submit methods emit "submit_cmd"; this one also sends the token, stars, collectables
    /// and room id, while the one below sends only the question, the time and the answer.
    /// </summary>
    public void SendCommandsToServer(string token, int questionId, int starsCollected, int collectablesCollected, float timeSpent, string answerJson)
    {
        Manager.Socket.Emit("submit_cmd", token, questionId, starsCollected, collectablesCollected, timeSpent, answerJson, AccountManager.instance.RoomId);
    }

    public void SendCommandToServer(int questionId, float timeSpent, string answerJson)
    {
        Manager.Socket.Emit("submit_cmd", questionId, timeSpent, answerJson);
    }

    public void CompleteSimulationSuccess()
    {
        Manager.Socket.Emit("mission_complete");
    }

    public void CompleteSimulationFail()
    {
        Manager.Socket.Emit("mission_fail");
    }

    public void ArrangeMoves()
    {
        Manager.Socket.Emit("cancel_cmd", AccountManager.instance.ChosenStageId);
    }

    /// <summary>
    /// Drops the manager after disconnecting; the next IsManagerOpen or InitManagerSocket call
    /// builds a fresh one with all handlers bound again.
    /// </summary>
    public void DisconnectRoom()
    {
        Manager.Socket.Disconnect();
        Manager = null;
        isRegistered = false;
    }

    public void SimulationEnd()
    {

    }

    /// <summary>
    /// Copies the cached start-game data into AccountManager and picks the level from the player
    /// count, then loads the game scene. DisconnectedStatus 2 marks the player as being in a game.
    /// Example: 1 player gives single player with key 1; 3 players give multiplayer with key 1; 4
    /// or more give multiplayer with key 2.
    /// </summary>
    public void SaveGameDetailsAndGoIntoGame()
    {
        if (savedStartGameJson == null){
            print("saved start game is null, cannot continue");
            return;
        }

        AccountManager.instance.RoomId = savedStartGameJson.roomID;
        AccountManager.instance.ChosenStageId = savedStartGameJson.questionID;
        AccountManager.instance.CollaborationMissionNum = savedStartGameJson.missionNum;
        AccountManager.instance.DisconnectedStatus = 2;
        GameDataCtx.isDeveloperMode = false;
        GameDataCtx.isShowTutorial = false;

        bool isTutorialIsland = true;
        if (savedStartGameJson.playerList.Count > 1){
            GameDataCtx.isSinglePlayer = false;

            if (savedStartGameJson.playerList.Count >= 4){
                isTutorialIsland = false;
            }
        } else {
            GameDataCtx.isSinglePlayer = true;
        }

        AccountManager.instance.ChosenLevelKey = isTutorialIsland ? 1 : 2;

        print("SceneManager.GetActiveScene().name :: " + SceneManager.GetActiveScene().name);
        // The single game-mode value is always passed, even when isSinglePlayer was set to false
        // above.
        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
    }

    public void ResetSavedGameJson()
    {
        savedStartGameJson = null;
    }

    #region Listeners
    /// <summary>
    /// Answers a status request by sending the current stage id and the main panel's answer JSON
    /// back as "init_webgl".
    /// </summary>
    public void GetGameStatusListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("get game status listener");
        string answerJSON = CommandManager.instance.GetAnswerJSON(CommandManager.Panel.MainPanel);
        Manager.Socket.Emit("init_webgl", AccountManager.instance.ChosenStageId, answerJSON);
    }

    /// <summary>
    /// After a reconnect the login is always sent again. Room recovery is skipped in single player
    /// and when DisconnectedStatus is 0. Otherwise the room is joined again and, inside an
    /// ARGameMode scene, the game is joined too. teacherInvitation must be present here or the
    /// panel call throws.
    /// </summary>
    public void ReconnectListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("reconnect");
        LoginUser();
        print("room id ::: " + AccountManager.instance.RoomId);
        if (GameDataCtx.isSinglePlayer)
        {
            return;
        }
        if (AccountManager.instance.DisconnectedStatus != 0){
            EnterRoom();
            if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
            {
                ReconnectToGame();
            }
            teacherInvitation.CloseReconnectPanel();
        }
    }

    /// <summary>
    /// Only a multiplayer player who is in an ARGameMode scene with a nonzero DisconnectedStatus
    /// gets the self-disconnected handling; in every other case the event is only logged.
    /// </summary>
    public void DisconnectListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("disconnect");
        if (GameDataCtx.isSinglePlayer)
        {
            return;
        }
        if (AccountManager.instance.DisconnectedStatus != 0)
        {
            if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
            {
                multiplayerManager.SelfDisconnected();
            }
        }
    }

    /// <summary>
    /// Ignored inside ARGameMode scenes. Otherwise it marks the player with status 1 and restores
    /// the room from the payload. The status picks the panel: a waiting room shows the invitation,
    /// IN_GAME joins the room and shows the reconnect panel, PLAYING_ANIMATION asks again after 3
    /// s, and ROUND_ENDED shows the round-end panel only after an animation wait.
    /// </summary>
    public void CheckReconnectListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("check reconnect status");

        Scene scene = SceneManager.GetActiveScene();
        if (scene.name.Contains("ARGameMode")){
            return;
        }
        string returnKeyValue = packet.ToString();
        print("return data:::" + returnKeyValue);
        // The packet text is parsed as an array whose element 1 is the payload object; every
        // listener below reads the payload the same way.
        JSONObject jsonData = new JSONObject(returnKeyValue);

        print(jsonData);
        if (jsonData.Count < 1)
        {
            return;
        }

        AccountManager.instance.DisconnectedStatus = 1;
        JSONObject usersObject = jsonData[1];
        roomDetails = JsonUtility.FromJson<AskToJoinRoom>(usersObject.ToString());
        teacherInvitation.waitingAnimationPanel.SetActive(false);
        if (roomDetails.status.Equals("WAITING") || roomDetails.status.Equals("WAITING_ROOM"))
        {
            // Element 2 of the payload is passed on as the QuestionDetails JSON; the whole payload
            // fills the rest of AskToJoinRoom.
            SetRoomDetails(usersObject[2].ToString(), usersObject.ToString(), true);
        }
        else if (roomDetails.status.Equals("IN_GAME"))
        {
            SetRoomDetails(usersObject[2].ToString(), usersObject.ToString(), false);
            EnterRoom();
            teacherInvitation.overlay.SetActive(true);
            teacherInvitation.reconnectPanel.SetActive(true);
        }
        else if (roomDetails.status.Equals("PLAYING_ANIMATION")){
            isWaitingForAnimation = true;
            print("currently playing animation, wait for a while");
            // Invoke finds the method by its name, so renaming GetGroupStatus would silently stop
            // this delayed status request.
            Invoke("GetGroupStatus", 3f);

            teacherInvitation.overlay.SetActive(true);
            teacherInvitation.waitingAnimationPanel.SetActive(true);
        }
        else if (roomDetails.status.Equals("ROUND_ENDED"))
        {
            if (isWaitingForAnimation)
            {
                print("round ended");
                teacherInvitation.overlay.SetActive(true);
                teacherInvitation.roundEndPanel.SetActive(true);
            }
            // Cleared on every ROUND_ENDED, so the round-end panel appears at most once per
            // animation wait.
            isWaitingForAnimation = false;
        }

    }

    /// <summary>
    /// The first argument must be numeric text; int.Parse throws otherwise, and it parses the text
    /// twice, once for the log and once to store it.
    /// </summary>
    public void SaveUserIdListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string userIdString = args[0].ToString();
        print("int.Parse(userIdString) :: " + int.Parse(userIdString));
        AccountManager.instance.UserId = int.Parse(userIdString);
    }

    public void RoomFullListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string roomStatus = args[0].ToString();
        print(roomStatus);
    }

    /// <summary>
    /// Rebuilds the user list from the full room snapshot and derives the level and stage from it.
    /// Example: total 2 gives ChosenLevelKey 1; total 3 or 4 gives 2. The question id becomes both
    /// the stage id and the stage number. The local player number is taken from the entry whose
    /// name contains DisplayName, and the last such entry wins.
    /// </summary>
    public void SyncUsersToClient(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args){
        print("sync all users in the list");
        string returnKeyValue = packet.ToString();

        JSONObject jsonData = new JSONObject(returnKeyValue);

        if (jsonData.Count < 1){
            return;
        }

        JSONObject usersObject = jsonData[1];
        print("userdata::" + usersObject);
        savedUserJsonList.Clear();
        JoinRoomJSON jsonDetails = new JoinRoomJSON();
        jsonDetails = JsonUtility.FromJson<JoinRoomJSON>(usersObject.ToString());

        totalUserInRoom = jsonDetails.total;
        questionId = jsonDetails.question_id;

        if (totalUserInRoom == 2) {
            AccountManager.instance.ChosenLevelKey = 1;
        } else {
            AccountManager.instance.ChosenLevelKey = 2;
        }

        AccountManager.instance.ChosenStageId = questionId;
        AccountManager.instance.ChosenStageNum = questionId;

        for (int i = 0; i < jsonDetails.userList.Count; i++){
            UserJSON user = jsonDetails.userList[i];
            print(user.id + "   " + user.name + "    " + user.isHost);
            if (user.name.Contains(AccountManager.instance.DisplayName)){
                AccountManager.instance.PlayerNumber = user.playerNum;
            }
            savedUserJsonList.Add(new UserJSON(user.id, user.name, user.isHost, user.playerNum));
        }
        print("saved user list count:::" + savedUserJsonList.Count);
        // The invitation UI is refreshed only here and in the leave handler; the new-user and host
        // listeners update the list without a refresh.
        teacherInvitation.SetUsersInRoom();
    }

    /// <summary>
    /// Appends the arriving user to the local list. Nothing checks for an id already in the list,
    /// so a repeated event adds a duplicate.
    /// </summary>
    public void AddNewUserThatEntered(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args){
        print("a new user arrive");
        string returnKeyValue = packet.ToString();
        JSONObject jsonData = new JSONObject(returnKeyValue);
        if (jsonData.Count < 1){
            return;
        }
        JSONObject usersObject = jsonData[1];
        UserJSON user = JsonUtility.FromJson<UserJSON>(usersObject.ToString());
        print(user.id + "   " + user.name + "    " + user.isHost);
        savedUserJsonList.Add(new UserJSON(user.id, user.name, user.isHost, user.playerNum));
        print("saved user list count:::" + savedUserJsonList.Count);
    }

    /// <summary>
    /// Only LevelMap and StageMap change local state. The leaving user is matched by a substring
    /// check of each saved name against the payload text, and the last match is removed. Example:
    /// saved names "Amy" and "Amyra" with payload text holding "Amyra" match both, and index 1 is
    /// removed. When nothing matches, the list stays the same.
    /// </summary>
    public void UserLeaveRoomListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args){

        print("a user just left the room");
        Scene scene = SceneManager.GetActiveScene();
        if (scene.name.Contains("ARGameMode"))
        {
            string returnKeyValue = packet.ToString();
            JSONObject jsonData = new JSONObject(returnKeyValue);

            JSONObject usersObject = jsonData[1];
            string userData = usersObject.ToString();
            print("username::" + userData);
        }

        Scene scene1 = SceneManager.GetActiveScene();
        if (scene1.name.Equals("LevelMap") || SceneManager.GetActiveScene().name.Equals("StageMap"))
        {
            string returnKeyValue = packet.ToString();
            JSONObject jsonData = new JSONObject(returnKeyValue);
            print("userdata::" + jsonData);
            if (jsonData.Count < 1)
            {
                return;
            }
            JSONObject usersObject = jsonData[1];
            print("userData.ToString() :: " + usersObject.ToString());
            string testnameString = usersObject.ToString();
            int removeIndex = -1;
            for (int i = 0; i < savedUserJsonList.Count; i++)
            {
                print("test name :::" + testnameString + "             saveruser :::" + savedUserJsonList[i].name);
                if (testnameString.Contains(savedUserJsonList[i].name))
                {
                    removeIndex = i;
                }
            }

            if (removeIndex > -1)
            {
                savedUserJsonList.RemoveAt(removeIndex);
            }
            print("user count:::" + savedUserJsonList.Count);

            teacherInvitation.SetUsersInRoom();
        }
    }

    public void UserReconnectedToGameListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args){
        Scene scene = SceneManager.GetActiveScene();
        if (scene.name.Contains("ARGameMode"))
        {
            string returnKeyValue = packet.ToString();
            JSONObject jsonData = new JSONObject(returnKeyValue);

            JSONObject usersObject = jsonData[1];
            string userData = usersObject.ToString();
            print("username::" + userData);
        }
    }

    /// <summary>
    /// Marks the user whose id matches the payload as host. Other entries keep their isHost value,
    /// so more than one can be true, and the UI is not refreshed.
    /// </summary>
    public void UpdateHostInRoomListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args){
        
        print("update room host");
        string returnKeyValue = packet.ToString();
        JSONObject jsonData = new JSONObject(returnKeyValue);
        if (jsonData.Count < 1){
            return;
        }
        JSONObject usersObject = jsonData[1];
        UserJSON host = JsonUtility.FromJson<UserJSON>(usersObject.ToString());
        int testId = host.id;

        for (int i = 0; i < savedUserJsonList.Count; i++)
        {
            print("savedUserJsonList[i].id ::: " + savedUserJsonList[i].id + "    testid:::" + testId);
            if (savedUserJsonList[i].id == testId)
            {
                savedUserJsonList[i].isHost = true;
            }

        }
    }

    /// <summary>
    /// Inside an ARGameMode scene, a start for the question already chosen is ignored so the
    /// running game is not reloaded. Any other start is cached and loads the game scene at once.
    /// </summary>
    public void StartGameListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string returnKeyValue = packet.ToString();
        print("return data ::" + returnKeyValue);
        JSONObject jsonData = new JSONObject(returnKeyValue);

        if (jsonData.Count < 1)
        {
            return;
        }

        JSONObject usersObject = jsonData[1];
        print(usersObject.ToString());

        RoomDetailsJson startGameJson = JsonUtility.FromJson<RoomDetailsJson>(usersObject.ToString());
        

        if (SceneManager.GetActiveScene().name.Contains("ARGameMode")){
            print("AccountManager.instance.ChosenStageId :: " + AccountManager.instance.ChosenStageId +
                  "       startGameJson.questionID :: " + startGameJson.questionID);
            if (AccountManager.instance.ChosenStageId == startGameJson.questionID)
            {
                return;
            }
        }

        savedStartGameJson = startGameJson;
        SaveGameDetailsAndGoIntoGame();
    }

    /// <summary>
    /// Replaces the whole ready list; in an ARGameMode scene MultiplayerManager then reads it back
    /// through GetUserReadyList.
    /// </summary>
    public void UpdateUserReadyStatus(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args){
        string returnKeyValue = packet.ToString();
        print("return data ::" + returnKeyValue);
        JSONObject jsonData = new JSONObject(returnKeyValue);

        if (jsonData.Count < 1)
        {
            return;
        }

        JSONObject usersObject = jsonData[1];

        UserReadyList readyList = JsonUtility.FromJson<UserReadyList>(usersObject.ToString());
        userReadyList = readyList;
        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            multiplayerManager.SetPlayerReadyStatus();
        }
    }

    /// <summary>
    /// Same replace-then-notify pattern as the ready list, using the online player ids.
    /// </summary>
    public void ListOnlinePlayersListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string returnKeyValue = packet.ToString();
        print("list online players return data ::" + returnKeyValue);
        JSONObject jsonData = new JSONObject(returnKeyValue);

        if (jsonData.Count < 1)
        {
            return;
        }

        JSONObject usersObject = jsonData[1];
        OnlinePlayerList onlineList = JsonUtility.FromJson<OnlinePlayerList>(usersObject.ToString());
        onlinePlayerList = onlineList;
        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            multiplayerManager.SetPlayerConnectionStatus();
        }
    }

    /// <summary>
    /// The paused flag is stored in every scene, so GetIsGamePaused holds the state even when the
    /// overlay is not shown.
    /// </summary>
    public void PauseRoomListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("pause was run by teacher");
        isGamePaused = true;
        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            multiplayerManager.OpenPauseOverlay(true);
        }
    }

    public void UnPauseRoomListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("unpause was run by teacher");
        isGamePaused = false;
        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            multiplayerManager.OpenPauseOverlay(false);
        }
    }

    /// <summary>
    /// Clears the cached start data in every scene, but only ends the game inside an ARGameMode
    /// scene.
    /// </summary>
    public void KickUserListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("kick user");
        ResetSavedGameJson();
        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            multiplayerManager.EndGame();
        }
    }
    
    /// <summary>
    /// Stores the simulation payload first so it can be fetched later, then starts the command run
    /// right away when an ARGameMode scene is active.
    /// </summary>
    public void SimulationStartListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args) {
        print("ready to simulate all players");
        
        string returnKeyValue = packet.ToString();
        print("return data:::" + returnKeyValue);
        JSONObject jsonData = new JSONObject(returnKeyValue);

        if (jsonData.Count < 1)
        {
            return;
        }

        JSONObject usersObject = jsonData[1];
        print("userdata:::" + usersObject);
        simulateUserJsonObject = usersObject;

        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            commandManager.ReadyToRunCommands(usersObject);
        }
    }

    /// <summary>
    /// Sets DisconnectedStatus back to 1, as an invitation does, so the reconnect and disconnect
    /// handlers still act afterwards.
    /// </summary>
    public void EndGameListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("end game now go back to main menu");
        AccountManager.instance.DisconnectedStatus = 1;
        ResetSavedGameJson();
        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            multiplayerManager.EndGame();
        }
    }

    /// <summary>
    /// args[0] is cast straight to bool, so a non-boolean value throws. A false status ends only a
    /// multiplayer game in an ARGameMode scene.
    /// </summary>
    public void CheckInGameStatusListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        print("CheckInGameStatusListener");
        bool status = (bool)args[0];
        if (!status){
            if (SceneManager.GetActiveScene().name.Contains("ARGameMode") && !GameDataCtx.isSinglePlayer)
            {
                ResetSavedGameJson();
                multiplayerManager.EndGame();
            }
        }
    }

    /// <summary>
    /// Marks the player with status 1, writes the raw invitation to roomData.txt under
    /// persistentDataPath, replacing any earlier file, and shows the invitation panel.
    /// </summary>
    public void AskForJoinRoomListener(Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {

        string returnKeyValue = packet.ToString();
        print("return data:::" + returnKeyValue);
        JSONObject jsonData = new JSONObject(returnKeyValue);
        print(jsonData);
        if (jsonData.Count < 1)
        {
            return;
        }
        AccountManager.instance.DisconnectedStatus = 1;
        JSONObject usersObject = jsonData[1];
        File.WriteAllText(Application.persistentDataPath + "/roomData.txt", usersObject.ToString());
        SetRoomDetails(usersObject[2].ToString(), usersObject.ToString(), true);

    }

    /// <summary>
    /// Parses the question details and the invitation, joins them, and saves the group id as the
    /// current RoomId. Concatenating with string.Empty turns a null groupId into an empty string,
    /// not "null", so EnterRoom's guard does not catch it. totalPlayer must be numeric text for
    /// int.Parse.
    /// </summary>
    public void SetRoomDetails(string questionDetailData, string json, bool showPanel)
    {
        QuestionDetails details = JsonUtility.FromJson<QuestionDetails>(questionDetailData);
        roomDetails = JsonUtility.FromJson<AskToJoinRoom>(json);
        roomDetails.questionDetails = details;
        AccountManager.instance.RoomId = roomDetails.groupId + string.Empty;
        print("save room iddddd::" + AccountManager.instance.RoomId);
        teacherInvitation.SetInviteDetails(roomDetails.teacherDisplayName, roomDetails.questionDetails.mapName, roomDetails.questionDetails.levelName, roomDetails.groupId, int.Parse(roomDetails.questionDetails.totalPlayer), roomDetails.questionDetails.thumbnail, roomDetails.mission, showPanel);
    }
    #endregion

    #region getters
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

    /// <summary>
    /// Returns the live list, so changes made by callers affect the state the listeners work on.
    /// </summary>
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

    /// <summary>
    /// Requires a cached start-game payload; after LeaveRoom, a kick or the end of a game
    /// savedStartGameJson is null and this throws.
    /// </summary>
    public List<UsersInRoomJson> GetUsersInRoomJson()
    {
        return savedStartGameJson.playerList;
    }

    /// <summary>
    /// Counts entries whose role contains "player", so any other role is left out. Example: roles
    /// "player", "player" and "teacher" give 2. Like the getter above, it needs savedStartGameJson
    /// to be set.
    /// </summary>
    public int GetUserInRoomCount()
    {
        int userCount = 0;
        foreach (UsersInRoomJson playerJson in savedStartGameJson.playerList){
            if (playerJson.role.Contains("player")){
                userCount++;
            }
        }
        return userCount;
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

    /// <summary>
    /// Null until the first "simulation_start" payload arrives; it is not cleared by any reset in
    /// this class.
    /// </summary>
    public JSONObject GetSimulateAllUserJson()
    {
        return simulateUserJsonObject;
    }
    #endregion
}
