/*
 * Runs a classroom collaboration round in which every student's character follows its own command
 * list on one shared map, one step per round. Init loads the map, either from a downloaded JSON
 * file or from the account manager. It then spawns one in-control player per start position and
 * resets the command managers, calling GameReady once the preset commands are in place. When every
 * command manager reports ready, TryStartRunningCommandSimulation collects the operations and
 * StartRunningCommands plays a ready-go delay. RunNextCommandSuccessively then advances all
 * players together, waits for every animation callback, and removes players that reached the goal
 * before starting the next round. When no steps remain, CheckGameFinished compares gameEndCounter
 * with the player count and either finishes the game or shows the retry button.
 */
using Dallatix.Core;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassroomCodingGameManager : CodingGameManagerBase
{
    // Game Scene Manager
    private ClassroomGameSceneManager gameSceneManager;
    ClassroomGameSceneUIManager uiManager;

    // Stage Result
    public LCStageResult stageResult;

    // For collaboration map running simulation
    private const float StartCollaborationSimulationWaitingTime = 3.2f;
    /// <summary>
    /// Set to the number of operations being run; a round ends only after this many
    /// animation-finished callbacks have arrived.
    /// </summary>
    private int collaborationRunCommandPlayerNo;
    /// <summary>
    /// Reset to zero at the start of every round and raised once per finished player animation or
    /// skipped player.
    /// </summary>
    private int collaborationRunCommandCounter;

    //To handle game status
    private int gameEndCounter = 0;
    /// <summary>
    /// Players that reached the goal during the current round; the list has no duplicates and is
    /// cleared once the round's callbacks are all in.
    /// </summary>
    List<int> thisTurnReachedEndPointPlayerIds = new List<int>();
    public ClassroomCodingGameManager() { }

    /// <summary>
    /// Scales the pause by animation speed, so at animSpeed 2 the check waits 0.25 seconds.
    /// </summary>
    private float GetCheckGameFinishedWaitingTime()
    {
        return (0.5f) / animSpeed;
    }

    //Load Map Data
    private void AfterGetMapDataInfoAction(LCMapDataInfo mapDataInfo)
    {
        // Init Map
        gameMapManager.InitMap(mapDataInfo);

        // Init All Players
        InitPlayers(mapDataInfo.GetPlayerStartPosList());

        // Reset all Command Manager when player no is changed.
        ResetCommandManagers(inControlPlayerCtrlDict);

        // Reset Command Pool
        int sizeLimit = mapDataInfo.GetCommandsSizeLimit();
        List<CommandManagerDetails.CommandsAvailable> commandListAvailable = mapDataInfo.GetCommandsAvailableList();
        JSONArray presetCommands = mapDataInfo.GetPresetCommands();

        // GameReady runs only after the coroutine below completes, so the game is not marked ready
        // while command managers are still being filled with preset commands.
        System.Action afterResetCommandManagerAvailableAndPresetCommands = () => {
            GameReady();
        };
        StartCoroutine(ResetCommandManagerAvailableAndPresetCommands(sizeLimit, commandListAvailable, presetCommands, true, afterResetCommandManagerAvailableAndPresetCommands));
    }

    /// <summary>
    /// When returning from the game with a reading book open, the map is read from
    /// "&lt;uuid&gt;/&lt;uuid&gt;.json" of the selected classroom question. Otherwise the map
    /// already held by the account manager is used. A missing or unreadable file throws from
    /// ReadAllText, and nothing here catches it.
    /// </summary>
    private void LoadMapDataInfo()
    {
        // Classroom sync mp data
        if (GameDataCtx.InteractiveLessonReadingBook != null && GameDataCtx.InteractiveLessonReadingBook.isBackFromGame)
        {
            string mapJsonFilePath = TextbookDownloadManager.GetJsonFilResourcerPath(GameDataCtx.SelectedClassroomQuestionDetails.uuid, GameDataCtx.SelectedClassroomQuestionDetails.uuid + ".json");
            print("collab map json path:" + mapJsonFilePath);
            string mapJson = System.IO.File.ReadAllText(mapJsonFilePath);
            JSONNode jsonData = JSON.Parse(mapJson);
            LCMapDataInfo mapInfo = new LCMapDataInfo(jsonData);
            AfterGetMapDataInfoAction(mapInfo);
        }
        else
        {
            AfterGetMapDataInfoAction(Singleton<AccountManager>.Instance.classroomCollabMapDataInfo);
        }
    }

    /// <summary>
    /// Player ids are the list indices and every player is in control, so player i is driven by
    /// command manager i. allCommandManagerList must hold at least as many ClassroomCommandManager
    /// entries as there are start positions. An empty or null list only logs an error and spawns
    /// nobody.
    /// </summary>
    private void InitPlayers(List<GameMapGeneralInfo.PlayerPositionAndDirection> playerPosList)
    {
        // Spawn/Init player
        if (playerPosList != null && playerPosList.Count > 0)
        {
            UnityEngine.MonoBehaviour.print("No of player ::: " + playerPosList.Count);
            List<SpawnPlayerDetails> spawnPlayerDetailsList = new List<SpawnPlayerDetails>();
            for (int i = 0; i < playerPosList.Count; i++)
            {
                SpawnPlayerDetails spawnPlayerDetails = new SpawnPlayerDetails(playerPosList[i], i, PlayerCtrlEnum.ControlType.InControl, true);
                spawnPlayerDetailsList.Add(spawnPlayerDetails);

                ((ClassroomCommandManager)allCommandManagerList[i]).ShowCommandUI();
            }
            SpawnPlayers(spawnPlayerDetailsList);
        }
        else
        {
            Debug.LogError("No Player position in map data info. Please check.");
        }
    }

    /// <summary>
    /// Runs after the last round. If fewer end-point reaches were counted than players in the game,
    /// the retry button is shown. Otherwise the game is marked finished, the winning animation
    /// plays and every player runs its end action.
    /// </summary>
    IEnumerator CheckGameFinished()
    {
        yield return new WaitForSeconds(GetCheckGameFinishedWaitingTime());
        if (gameEndCounter < currentInGamePlayerNo)
        {
            uiManager.SetTryAgainButtonActive(true);
        }
        else
        {
            isGameFinished = true;
            Singleton<AudioManager>.instance.PlayWinningAnimation();
            foreach (PlayerCtrlBase playerCtrl in currentAllPlayerCtrlList)
            {
                playerCtrl.DoEndGameAction();
            }
            GameFinished();
        }

    }

    /// <summary>
    /// Returns the first key the dictionary enumerates, or -1 when the dictionary is null or empty.
    /// </summary>
    int GetInControlPlayerId()
    {
        if (inControlPlayerCtrlDict != null && inControlPlayerCtrlDict.Count > 0)
        {
            foreach (int playerId in inControlPlayerCtrlDict.Keys)
            {
                return playerId;
            }
        }
        return -1;
    }

    public void ShowPlayers(bool isEnableCharacterStartAnimator)
    {
        // Each controller is cast to CRCollabPlayerController, so any other controller type in the
        // list throws here.
        foreach (CRCollabPlayerController playerCtrl in currentAllPlayerCtrlList)
        {
            playerCtrl.SetCharacterStartAnimatorEnable(isEnableCharacterStartAnimator);
            playerCtrl.ShowPlayer();
        }
    }

    /// <summary>
    /// Config array layout is [playerId, false for start animation, true].
    /// </summary>
    protected override object[] GetPlayerAdditionalConfigArray(SpawnPlayerDetails spawnPlayerDetails)
    {
        bool isPlayerStartAnimated = false;

        object[] obj = new object[3];
        obj[0] = spawnPlayerDetails.playerId;
        obj[1] = isPlayerStartAnimated;
        obj[2] = true;

        return obj;
    }

    /// <summary>
    /// Dragging is blocked while a run is in progress; otherwise the scene manager decides.
    /// </summary>
    public override bool CheckIsAbleToDragCommands()
    {
        if (isRunningInControlPlayersCommands == true)
        {
            return false;
        }
        else
        {
            return gameSceneManager.CheckIsAbleToDragCommands();
        }
    }

    /// <summary>
    /// Reaches reported after the game has finished are ignored, so they cannot change the result.
    /// </summary>
    public override void EndPointReached(int playerId)
    {
        if (isGameFinished == false)
        {
            gameEndCounter++;
            if (!thisTurnReachedEndPointPlayerIds.Contains(playerId))
            {
                thisTurnReachedEndPointPlayerIds.Add(playerId);
            }
            UnityEngine.MonoBehaviour.print("EndPointReached:: playerId:: " + playerId);
        }
    }

    /// <summary>
    /// Each manager is first closed out as finished and then reset, so a manager left mid-run is
    /// cleared before the next run.
    /// </summary>
    protected override void ResetCommandManagersToReadyToRunCommands()
    {
        foreach (CommandManagerBase commandManager in currentInUseCommandManagerList)
        {
            commandManager.FinishedRunAllCommands();
            commandManager.ResetAndReadyToRunCommands();
        }

    }

    /// <summary>
    /// The player id is used directly as an index into currentInUseCommandManagerList; this relies
    /// on ids equalling list positions, as set in InitPlayers.
    /// </summary>
    protected override void RunCommandManagerCommands(Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict)
    {
        if (operationStepDetailsDict == null)
        {
            return;
        }

        foreach(int playerId in operationStepDetailsDict.Keys)
        {
            currentInUseCommandManagerList[playerId].RunCommand(operationStepDetailsDict[playerId]);
        }
    }

    protected override void CommandManagerFinishedRunAllCommands(int playerId)
    {
        CommandManagerBase commandManager = GetCommandManager(playerId);
        if (commandManager)
        {
            commandManager.FinishedRunAllCommands();
        }
    }

    /// <summary>
    /// The scene manager and its UI manager are looked up once and cached. The game buttons are
    /// reset before the map is loaded, and the stage result is initialised last.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Game Scene Manager
        if (gameSceneManager == null)
        {
            gameSceneManager = (ClassroomGameSceneManager)CodingGameSceneManagerBase.Instance;
            uiManager = gameSceneManager.uiManager;
        }
        uiManager.ResetGameButtons();

        // Is Single Player
        GameDataCtx.isSinglePlayer = false;

        // Load Map Data 
        LoadMapDataInfo();

        // Init Stage Result
        stageResult.InitStageResult();
    }

    /// <summary>
    /// commandInfoArray[0] must be a List&lt;WholeOperation&gt;. maxPendingCommands is the longest
    /// main-panel command list, so with counts 3, 5 and 2 every manager shows 5 pending slots and
    /// the panels stay aligned. The first round starts after the 3.2 second ready-go delay.
    /// </summary>
    protected override void StartRunningCommands(object[] commandInfoArray)
    {
        base.StartRunningCommands(commandInfoArray);
        // Cleared here so reaches from an earlier run do not count toward this run's result.
        gameEndCounter = 0;
        thisTurnReachedEndPointPlayerIds.Clear();
        CommandOperationModel.WholeOperation[] wholeOperationsArr = ((List<CommandOperationModel.WholeOperation>)commandInfoArray[0]).ToArray();
        int maxPendingCommands = 0;
        foreach (CommandOperationModel.WholeOperation woItem in wholeOperationsArr)
        {
            maxPendingCommands = Mathf.Max(maxPendingCommands, woItem.GetCommandCount(CommandManagerDetails.PanelType.MainPanel));
            woItem.ResetAndReadyOperation();
        }

        ResetCommandManagersToReadyToRunCommands();

        foreach (ClassroomCommandManager commandManager in currentInUseCommandManagerList)
        {
            commandManager.SetStartButton(true);
            commandManager.SetPendingCommandList(maxPendingCommands);
        }

        uiManager.ShowReadyGoCanvas(StartCollaborationSimulationWaitingTime);
        Singleton<AudioManager>.instance.PlayReadyGo();

        // One animation callback per operation is expected in each round, including callbacks for
        // players with no step left.
        collaborationRunCommandPlayerNo = wholeOperationsArr.Length;
        StartCoroutine(RunNextCommandAfterSleep(StartCollaborationSimulationWaitingTime, wholeOperationsArr));
    } 

    /// <summary>
    /// Does nothing when no run is active, so repeated stop requests are harmless. With
    /// resetPosition, the players, map objects, breakable tiles, collected stars and start buttons
    /// all return to their pre-run state.
    /// </summary>
    protected override void StopRunningCommands(bool resetPosition, bool isSaveTrial)
    {
        if (isRunningInControlPlayersCommands == false)
        {
            UnityEngine.MonoBehaviour.print("Currently not running in control players commands. Do not need to stop running commands.");
            return;
        }

        base.StopRunningCommands(resetPosition, isSaveTrial);
        StopAllCommandManagerCommands(isSaveTrial);
        StopAllPlayersAction();
        if (resetPosition)
        {
            InitAllPlayersPos();
            // Reset Map Info
            ((LCStageMapManager)gameMapManager).CreateObjectsInMap();
            ((LCStageMapManager)gameMapManager).ResetBreakableTile();
            gameSceneManager.ResetStarCollected();

            if (currentInUseCommandManagerList.Count > 0)
            {
                foreach (ClassroomCommandManager cmdManager in currentInUseCommandManagerList)
                {
                    cmdManager.SetStartButton(false);
                }
            }
        }
    }

    /// <summary>
    /// Only acts when the retry button is hidden and every command manager has joined. In that case
    /// it stops the run with a reset and saves the trial, then puts each manager's UI back as a
    /// retry would.
    /// </summary>
    public override void Pause()
    {
        base.Pause();
        if(uiManager.tryAgainButton.activeInHierarchy == false)
        {
            foreach (ClassroomCommandManager cmdManager in currentInUseCommandManagerList)
            {
                if (cmdManager.GetIsClassroomModeJoined() == false)
                {
                    return;
                }
            }

            StopRunningCommands(true, true);
            foreach (ClassroomCommandManager cmdManager in currentInUseCommandManagerList)
            {
                cmdManager.uiManager.CollaborationTryAgainButton();
                cmdManager.OnClassroomModeStopBtnClick();
            }
        }
    }

    /// <summary>
    /// All existing player objects are destroyed and the dictionaries and counters cleared before
    /// spawning. The reuse list starts empty, so each entry instantiates a new controller from the
    /// template. A duplicate playerId throws on Dictionary.Add. Robot players count toward
    /// currentInGamePlayerNo but not currentInControlPlayerNo.
    /// </summary>
    protected override void SpawnPlayers(List<SpawnPlayerDetails> spawnPlayerDetailsList)
    {
        ////Clear 
        inControlPlayerCtrlDict.Clear();
        robotPlayerCtrlDict.Clear();

        foreach (var playerCtrl in currentAllPlayerCtrlList)
        {
            Destroy(playerCtrl.gameObject);
        }
        currentAllPlayerCtrlList.Clear();

        currentInGamePlayerNo = 0;
        currentInControlPlayerNo = 0;

        {
            List<PlayerCtrlBase> playerCTemRefList = new List<PlayerCtrlBase>();
            foreach (PlayerCtrlBase playerCtrl in playerCTemRefList)
            {
                playerCtrl.StopPlayerAction();
                playerCtrl.HidePlayer();
            }

            if (spawnPlayerDetailsList != null)
            {
                int count = spawnPlayerDetailsList.Count;
                for (int i = 0; i < count; i++)
                {
                    SpawnPlayerDetails spawnPlayerDetails = spawnPlayerDetailsList[i];

                    PlayerCtrlBase playerCtrl;
                    if (i < playerCTemRefList.Count)
                    {
                        playerCtrl = playerCTemRefList[i];
                    }
                    else
                    {
                        playerCtrl = Instantiate(playerCtrlTemplate);
                        playerCTemRefList.Add(playerCtrl);
                        GameUtil.InsertChildrenListToParentTransform<PlayerCtrlBase>(playerCtrlContainer, new List<PlayerCtrlBase> { playerCtrl });
                    }

                    playerCtrl.InitPlayer(this, spawnPlayerDetails.playerId, spawnPlayerDetails.initPos, spawnPlayerDetails.isPlaySFX, i);
                    playerCtrl.InitAdditionalConfig(GetPlayerAdditionalConfigArray(spawnPlayerDetails));
                    currentInGamePlayerNo++;
                    switch(spawnPlayerDetails.controlType)
                    {
                        case PlayerCtrlEnum.ControlType.InControl:
                            inControlPlayerCtrlDict.Add(spawnPlayerDetails.playerId, playerCtrl);
                            currentInControlPlayerNo++;
                            break;
                        case PlayerCtrlEnum.ControlType.Robot:
                            robotPlayerCtrlDict.Add(spawnPlayerDetails.playerId, playerCtrl);
                            break;
                    }
                    currentAllPlayerCtrlList.Add(playerCtrl);
                }
            }
        }
    }

    /// <summary>
    /// Stops with position reset and a saved trial, resets every manager's UI and hides the retry
    /// button.
    /// </summary>
    public void OnTryAgainBtnClick()
    {
        StopRunningCommands(true, true);
        foreach (ClassroomCommandManager cmdManager in currentInUseCommandManagerList)
        {
            cmdManager.uiManager.CollaborationTryAgainButton();
            cmdManager.OnClassroomModeStopBtnClick();
        }

        uiManager.SetTryAgainButtonActive(false);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Proceeds only when every command manager has joined; an empty manager list passes the check.
    /// </summary>
    public void TryShowCommandPanels()
    {
        foreach(ClassroomCommandManager cmdManager in currentInUseCommandManagerList)
        {
            if(cmdManager.GetIsClassroomModeJoined() == false)
            {
                return;
            }
        }

        StartCoroutine(DelayedShowCommandPanels());
    }

    /// <summary>
    /// Matches the 3 second ready-go display before the command panels are reset for input.
    /// </summary>
    IEnumerator DelayedShowCommandPanels()
    {
        uiManager.ShowReadyGoCanvas(3f);
        Singleton<AudioManager>.instance.PlayReadyGo();

        yield return new WaitForSeconds(3f);

        foreach (ClassroomCommandManager cmdManager in currentInUseCommandManagerList)
        {
            cmdManager.ClassroomMultiplayerTryAgainButton();
            cmdManager.OnClassroomModeStopBtnClick();
        }
    }

    /// <summary>
    /// Starts only when every manager reports ready; an empty manager list passes and starts a run
    /// with no operations.
    /// </summary>
    public void TryStartRunningCommandSimulation()
    {
        foreach (ClassroomCommandManager cmdManager in currentInUseCommandManagerList)
        {
            if(cmdManager.GetIsClassroomModeReady() == false)
            {
                return;
            }
        }

        List<CommandOperationModel.WholeOperation> wholeOperationList = GetWholeOperationListByCommandManagers();
        StartRunningCommands(new object[] { wholeOperationList });
    }

    /// <summary>
    /// With three players, the third call in a round returns true.
    /// </summary>
    private bool AddCountAndCheckIfAllPlayerAnimFinished()
    {

        collaborationRunCommandCounter++;
        if (collaborationRunCommandCounter >= collaborationRunCommandPlayerNo)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs one round, then calls itself from the last animation callback until no steps remain.
    /// Each non-null operation gives its next step; stepOrder keeps the order of the last step
    /// found, and skipped players use it. A player that reached the goal has its operation set to
    /// null after the round, so in later rounds it only receives dummy steps.
    /// </summary>
    void RunNextCommandSuccessively(CommandOperationModel.WholeOperation[] wholeOperationArr)
    {
        // Unused assets are released at the start of each round.
        Resources.UnloadUnusedAssets();
        if (isGameFinished == true)
        {
            return;
        }

        bool isExistingAnyOperation = false;
        int stepOrder = 0;
        CommandOperationModel.OperationStepDetails[] operationStepDetailsArray = new CommandOperationModel.OperationStepDetails[wholeOperationArr.Length];
        for (int i = 0; i < wholeOperationArr.Length; i++)
        {
            if (wholeOperationArr[i] != null)
            {
                operationStepDetailsArray[i] = wholeOperationArr[i].GetNextOperationStepDetails();
                if (operationStepDetailsArray[i] != null)
                {
                    isExistingAnyOperation = true;
                    stepOrder = operationStepDetailsArray[i].stepOrder;
                }
            }
        }

        //1. All commands run finished
        if (isExistingAnyOperation == false)
        {
            UnityEngine.MonoBehaviour.print("All command has been run.");
            StartCoroutine(CheckGameFinished());
            for (int i = 0; i < wholeOperationArr.Length; i++)
            {
                CommandManagerFinishedRunAllCommands(i);
            }

            return;
        }

        //2. Do for operation step of players and command managers
        collaborationRunCommandCounter = 0;
        // Only the call that completes the count goes on. It removes this round's goal reachers
        // from the run and starts the next round, so rounds never overlap.
        System.Action onCurrentAnimationFinished = () =>
        {
            bool isAllPlayerAnimFinished = AddCountAndCheckIfAllPlayerAnimFinished();
            if (isAllPlayerAnimFinished)
            {
                foreach (int reachedEndId in thisTurnReachedEndPointPlayerIds)
                {
                    wholeOperationArr[reachedEndId] = null;
                    CommandManagerFinishedRunAllCommands(reachedEndId);
                }
                thisTurnReachedEndPointPlayerIds.Clear();

                RunNextCommandSuccessively(wholeOperationArr);
            }
        };

        for (int i = 0; i < operationStepDetailsArray.Length; i++)
        {
            if (operationStepDetailsArray[i] != null)
            {
                Dictionary<int, CommandOperationModel.OperationStepDetails> operationDict = new Dictionary<int, CommandOperationModel.OperationStepDetails>();
                operationDict.Add(i, operationStepDetailsArray[i]);
                this.RunCommandManagerCommands(operationDict);

                System.Action<GameMapGeneralInfo.PlayerActionDetails> preCheckMapCommand = (GameMapGeneralInfo.PlayerActionDetails playerActionDetails) =>
                {
                    // The map check supplies the resolved action details; the player animates them
                    // and reports back through the shared round callback.
                    wholeOperationArr[i].GetPlayerCtrl().PlayCommand(playerActionDetails, onCurrentAnimationFinished);
                };
                CommandDetails.CommandActions commandAction = operationStepDetailsArray[i].actionBlocksAnswer.GetCommandAction();
                GameMapGeneralInfo.PlayerPositionAndDirection currentPos = wholeOperationArr[i].GetPlayerCtrl().GetCurrentPos();
                gameMapManager.CheckCommand(commandAction, currentPos, preCheckMapCommand);
            }
            else
            {
                // A player with no step still counts toward the round total. The dummy step with a
                // null action keeps its command panel on the same step order as the others.
                onCurrentAnimationFinished.Invoke();

                Dictionary<int, CommandOperationModel.OperationStepDetails> operationDict = new Dictionary<int, CommandOperationModel.OperationStepDetails>();
                CommandOperationModel.OperationStepDetails dummyStepDetail = new CommandOperationModel.OperationStepDetails(stepOrder, null, CommandManagerDetails.PanelType.MainPanel);
                operationDict.Add(i, dummyStepDetail);
                this.RunCommandManagerCommands(operationDict);
            }
        }
    }

    /// <summary>
    /// Switches every manager to the running-commands UI before the ready-go wait, then starts the
    /// first round.
    /// </summary>
    IEnumerator RunNextCommandAfterSleep(float sleepSecond, CommandOperationModel.WholeOperation[] wholeOperationsArr)
    {
        foreach (ClassroomCommandManager classroomCommandManeger in currentInUseCommandManagerList)
        {
            ((ClassroomCommandUIManager)classroomCommandManeger.uiManager).ShowRunningCommandsUI();
        }

        yield return new WaitForSeconds(sleepSecond);

        RunNextCommandSuccessively(wholeOperationsArr);
    }
}
