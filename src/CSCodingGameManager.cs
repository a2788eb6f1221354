/*
 * Loads a level's map data, builds the map, the player and the command panel, and then runs the
 * player's command blocks one step at a time. Each step chains to the next in one of three ways:
 * after a short hold for Loop and If, at once for function blocks, or after the map evaluates the
 * move and the player animation finishes. The animation callback decides whether to continue,
 * reset after a bad crystal, or end the level at the goal. The flags
 * isRunningInControlPlayersCommands, isGameFinished and isReachObstacle decide whether runs may
 * start, continue or be stopped.
 */
using Dallatix.Core;
using SimpleJSON;

using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class CSCodingGameManager : CodingGameManagerBase
{
    private CSGameSceneManager gameSceneManager;
    private CSGameSceneUIManager uiManager;

    /// <summary>
    /// These are cached during setup so ResetCommandsAndPlayers can rebuild the same panel later.
    /// </summary>
    private int mainPanelCommandLimit;
    /// <summary>
    /// Set when Pause interrupts a running program. While it is true, leaving the game does not
    /// save the command list.
    /// </summary>
    private bool isJustStoppedByPause;

    private List<CommandManagerDetails.CommandsAvailable> commandsAvailableList = new List<CommandManagerDetails.CommandsAvailable>();
    private JSONArray presetCommandJSONArray = new JSONArray();

    private enum PlayerAnimFinishStatus
    {
        GoNext,
        Stop,
        Reset,
        ReachedEndPoint
    }

    /// <summary>
    /// Only one player is spawned. This id keys the spawn details, the controller lookup and the
    /// command manager lookup.
    /// </summary>
    private const int PlayerId = 0;
    private PlayerCtrlBase currentInControlPlayerCtrl;
    private LCCommandManager currentInUseCommandManager;

    /// <summary>
    /// Set by ReachObstacle and cleared by ResetPlayerBySteppingIntoTrap. While it is set,
    /// StopAndResetGame refuses to stop the run.
    /// </summary>
    private bool isReachObstacle;

    public LCCommandManager GetCurrentInUseCommandManager()
    {
        return currentInUseCommandManager;
    }

    private float GetTimeToHoldLoopIfRootAction()
    {
        // Scales with animation speed, for example 0.2 / 2 = 0.1 s at double speed.
        return 0.2f / animSpeed;
    }

    private float GetCheckGameFinishedWaitingTime()
    {
        return 0.0f;
    }

    #region Init Functions
    
    /// <summary>
    /// The map must exist before players are placed on it. GameReady comes only after map, player,
    /// commands, star condition and compass are set.
    /// </summary>
    private void AfterGetMapDataInfoAction(LCMapDataInfo mapDataInfo)
    {
        gameMapManager.InitMap(mapDataInfo);
        InitCommandsAndPlayers(mapDataInfo);
        LCStarConditionManager.instance.SetStarCondition(mapDataInfo.GetConditionJson());
        SetCompassAndBlockCameraDrag(mapDataInfo);
        GameReady ();
    }

    /// <summary>
    /// Chooses the map source by game mode. Learning Center reads a local file named by the chosen
    /// level, chapter and stage, and if that name is empty it logs and loads nothing. Classroom
    /// reads the selected creative-space question file. Other modes use
    /// question_&lt;stageId&gt;.json in persistent data: the cache is used only when a database
    /// checksum row matches the chosen checksum; otherwise the map is fetched from the server.
    /// </summary>
    private void LoadMapDataInfo()
    {
        bool isMapNotYetLoad = false;
        string finalJSONFilePath = null;

        // On failure this method is passed back as the retry action, so a retry repeats the whole
        // source selection.
        System.Action<AccountManager.ErrorType> afterGetMapDataInfoFromServerErrorAction = (AccountManager.ErrorType errorType) =>
        {
            gameSceneManager.APICallFailedAction(errorType, LoadMapDataInfo);
        };

        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            string questionMapDataFileName = Singleton<AccountManager>.Instance.GetLevelManager_LC().GetQuestionMapDataJSONFileName(Singleton<AccountManager>.Instance.ChosenLevelId, Singleton<AccountManager>.Instance.ChosenChapterId, Singleton<AccountManager>.Instance.ChosenStageId);
            if (string.IsNullOrEmpty(questionMapDataFileName))
            {
                Debug.LogError("questionMapDataFileName is empty. Cannot generate map.");
                return;
            }
            finalJSONFilePath = Path.Combine(FrameworkConstant.LocalJSONFileFolderPath, questionMapDataFileName);
            isMapNotYetLoad = true;
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            finalJSONFilePath = CreativeSpaceQuestionDetailPanelManager.GetCreativeSpaceQuestionJsonPath(GameDataCtx.SelectedCreativeSpaceQuestionUniqueId);
            isMapNotYetLoad = true;
        }
        else
        {
            finalJSONFilePath = Application.persistentDataPath + "/Questions/question_" +
            Singleton<AccountManager>.Instance.ChosenStageId + ".json";

            List<DataRow> resultList = Singleton<APICallHandler>.Instance.GetChecksumByQuestionId(Singleton<AccountManager>.instance.ChosenStageId);

            print("resultList :: " + resultList.Count);
            print("checksum :: " + GameDataCtx.chosenChecksum);
            if (resultList.Count == 0)
            {
                print("doesnt exist in db");
                // Server branches leave isMapNotYetLoad false and rely on the callback to build
                // the level.
                GetMapDataInfoFromServer(true, finalJSONFilePath, false, AfterGetMapDataInfoAction, afterGetMapDataInfoFromServerErrorAction);
            }
            else if (resultList.Count > 0)
            {
                string preSavedChecksum = resultList[0]["checksum"].ToString();

                if (GameDataCtx.chosenChecksum == preSavedChecksum)
                {
                    isMapNotYetLoad = true;
                }
                else
                {
                    GetMapDataInfoFromServer(false, finalJSONFilePath, true, AfterGetMapDataInfoAction, afterGetMapDataInfoFromServerErrorAction);
                }
            }
        }

        // Only the cache branches reach here.
        if (isMapNotYetLoad == true)
        {
            LCMapDataInfo mapDataInfo = GetMapDataInfoByCacheFile(finalJSONFilePath);
            AfterGetMapDataInfoAction(mapDataInfo);
        }
    }

    private void InitPlayers(List<GameMapGeneralInfo.PlayerPositionAndDirection> playerPosList)
    {
        // Only the first start position is used. A null or empty list spawns no player, and setup
        // then stops in InitCommandsAndPlayers.
        if (playerPosList != null && playerPosList.Count > 0)
        {
            //Player and its position info
            CodingGameManagerBase.SpawnPlayerDetails spawnPlayerDetails = new SpawnPlayerDetails(playerPosList[0], PlayerId, PlayerCtrlEnum.ControlType.InControl, true);
            List<CodingGameManagerBase.SpawnPlayerDetails> spawnPlayerDetailsList = new List<SpawnPlayerDetails>();
            spawnPlayerDetailsList.Add(spawnPlayerDetails);
            SpawnPlayers(spawnPlayerDetailsList);
        }
        else
        {
            Debug.LogError("No Player position in map data info. Please check.");
        }
    }

    private void SetCompassAndBlockCameraDrag (LCMapDataInfo mapDataInfo)
    {
        // The compass appears only outside AR mode.
        bool isShowCompass = !mapDataInfo.GetIsArModeOn(); // If normal 
        gameSceneManager.SetCompassAndBlockCameraDrag(isShowCompass);
    }

    private void InitCommandsAndPlayers(LCMapDataInfo mapDataInfo)
    {
        InitPlayers(mapDataInfo.GetPlayerStartPosList());

        if (inControlPlayerCtrlDict.ContainsKey(PlayerId))
        {
            currentInControlPlayerCtrl = inControlPlayerCtrlDict[PlayerId];
        }
        else
        {
            // Returning here leaves the command panel and the cached limits unset.
            Debug.LogError("No player controller for player id : " + PlayerId.ToString() + " . Please check.");
            return;
        }

        ResetCommandManagers(inControlPlayerCtrlDict);

        // Assumes ResetCommandManagers created at least one manager, and the first one is treated
        // as this player's panel.
        currentInUseCommandManager = (LCCommandManager)currentInUseCommandManagerList[0];
        mainPanelCommandLimit = mapDataInfo.GetCommandsSizeLimit();
        commandsAvailableList = mapDataInfo.GetCommandsAvailableList();
        presetCommandJSONArray = mapDataInfo.GetPresetCommands();

        StartCoroutine(ResetCommandManagerAvailableAndPresetCommands(mainPanelCommandLimit, commandsAvailableList, presetCommandJSONArray, isShowMainPanel: true));
    }

    public void ResetCommandsAndPlayers(System.Action onFinished = null)
    {
        // Stops any run with positions reset before the panel is rebuilt, and onFinished is passed
        // on to the rebuild coroutine.
        StopRunningCommands(resetPosition: true, isSaveTrial: true);
        StartCoroutine(ResetCommandManagerAvailableAndPresetCommands(mainPanelCommandLimit, commandsAvailableList, presetCommandJSONArray, isShowMainPanel: true, onFinished: onFinished));
    }

    public void ForceHideCommandPanelStartButton()
    {
        // Passes true, the opposite of the false used at the end of StopRunningCommands.
        currentInUseCommandManager.SetStartButton(true);
    }

    private IEnumerator CheckGameFinished()
    {
        //Wait for animation finish
        yield return new WaitForSeconds(GetCheckGameFinishedWaitingTime());

        // Order: win audio, then the player's end-game action, then the base GameFinished.
        Singleton<AudioManager>.instance.PlayWinningAnimation();
        currentInControlPlayerCtrl.DoEndGameAction();
        GameFinished();
    }
    #endregion

    #region Public Functions 
    public void StopAndResetGame()
    {
        // A finished level and a pending obstacle reset both block a manual stop.
        if (isGameFinished)
        {
            print("Game already finished. Cannot stop command.");
            return;
        }

        if (isReachObstacle)
        {
            print("Reaching obstacle. Going to die so cannot stop command.");
            return;
        }

        StopRunningCommands(resetPosition: true, isSaveTrial: true);
    }

    #endregion

    protected override object[] GetPlayerAdditionalConfigArray(CodingGameManagerBase.SpawnPlayerDetails spawnPlayerDetails)
    {
        object[] configArray = new object[3];
        // Entry 0 is the player id; both flags are always false here.
        configArray[0] = spawnPlayerDetails.playerId; configArray[1] = false; configArray[2] = false;
        return configArray;
    }

    public override bool CheckIsAbleToDragCommands()
    {
        // Commands cannot be dragged during a run; otherwise the scene manager decides.
        if (isRunningInControlPlayersCommands)
        {
            return false;
        }
        return gameSceneManager.CheckIsAbleToDragCommands();
    }

    #region External Functions

    public override void EndPointReached(int playerId)
    {
        // Setting the flag before starting the coroutine means repeated end-point reports start
        // the win sequence only once. playerId is ignored.
        if (isGameFinished == false)
        {
            isGameFinished = true;
            StartCoroutine(CheckGameFinished());
        }
    }

    protected override void ResetCommandManagersToReadyToRunCommands()
    {
        foreach (LCCommandManager commandManager in currentInUseCommandManagerList)
        {
            commandManager.ResetAndReadyToRunCommands();
        }
    }

    protected override void RunCommandManagerCommands(Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict)
    {
        // A null dictionary is ignored, and ids with no command manager are skipped.
        if (operationStepDetailsDict == null) { return; }

        foreach (KeyValuePair<int, CommandOperationModel.OperationStepDetails> item in operationStepDetailsDict)
        {
            CommandManagerBase commandMgr = GetCommandManager(item.Key);
            if (commandMgr)
            {
                commandMgr.RunCommand(item.Value);
            }
        }
    }

    protected override void CommandManagerFinishedRunAllCommands(int playerId)
    {
        CommandManagerBase commandMgr = GetCommandManager(playerId);
        if (commandMgr)
        {
            commandMgr.FinishedRunAllCommands();
        }
    }

    #endregion

    #region 遊戲主邏輯

    public override void Init()
    {
        base.Init();

        // The scene manager and its UI manager are looked up only on the first Init and reused
        // after that.
        if (gameSceneManager == null)
        {
            gameSceneManager = (CSGameSceneManager)CodingGameSceneManagerBase.Instance;
            uiManager = gameSceneManager.uiManager;
        }

        GameDataCtx.isSinglePlayer = true;
        LoadMapDataInfo();
    }

    protected override void StartRunningCommands(object[] commandInfoArray)
    {
        base.StartRunningCommands(commandInfoArray);
        ((CSPlayerController)currentInControlPlayerCtrl).SetColliderActive(true);

        // The caller must put the player's WholeOperation at index 0.
        CommandOperationModel.WholeOperation wholeOperation = (CommandOperationModel.WholeOperation)commandInfoArray[0];
        wholeOperation.ResetAndReadyOperation();
        ResetCommandManagersToReadyToRunCommands();
        RunNextCommandSuccessively(wholeOperation);
    }

    protected override void StopRunningCommands(bool resetPosition, bool isSaveTrial)
    {
        // The early return makes repeated stops harmless, for example a Pause followed by a stop
        // click.
        if (isRunningInControlPlayersCommands == false)
        {
            print("Currently not running in control players commands. Do not need to stop running commands.");
            return;
        }

        base.StopRunningCommands(resetPosition, isSaveTrial);
        StopAllCommandManagerCommands(isSaveTrial);
        ((CSPlayerController)currentInControlPlayerCtrl).SetColliderActive(false);
        StopAllPlayersAction();

        // A reset also restores the map's objects and clears the crystal count, so a rerun starts
        // from the original layout.
        if (resetPosition)
        {
            InitAllPlayersPos();
            ((CSGameMapManager)gameMapManager).ResetObjectsInMap();
            gameSceneManager.ResetCrystalCollected();
        }

        ((LCCommandManager)currentInUseCommandManagerList[0]).SetStartButton(false);
    }

    public override void Pause()
    {
        // Read before stopping, so it records whether a run was actually interrupted.
        isJustStoppedByPause = isRunningInControlPlayersCommands;
        base.Pause();
        StopRunningCommands(resetPosition: true, isSaveTrial: true);
    }

    public override void UnPause()
    {
        base.UnPause();
        isJustStoppedByPause = false;
    }

    public override void LeaveGameBeforeGameFinished(System.Action onCodingGameActionDone)
    {
        // The callback runs whether or not the commands were saved.
        if (isJustStoppedByPause == false)
        {
            currentInUseCommandManager.SaveCommandToList();
        }

        onCodingGameActionDone?.Invoke();
    }

    protected override void SpawnPlayers(List<CodingGameManagerBase.SpawnPlayerDetails> spawnPlayerDetailsList)
    {
        base.SpawnPlayers(spawnPlayerDetailsList);
    }

    #endregion

    #region Button OnClick Function
    public void OnRunCommandBtnClick()
    {
        // Runs are refused after the level ends and while any block is being dragged.
        if (isGameFinished)
        {
            print("Game already finished. Cannot run command.");
            return;
        }

        if (currentInUseCommandManager.GetIsAnyCommandDragging())
        {
            print("Dragging command. Cannot run command.");
            return;
        }

        Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "run_commands");
        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Run);
        List<CommandOperationModel.WholeOperation> wholeOperationList = GetWholeOperationListByCommandManagers();

        CommandOperationModel.WholeOperation playerWholeOperation = null;
        // Picks the operation whose player controller has PlayerId, ignoring any others.
        foreach (CommandOperationModel.WholeOperation wholeOperation in wholeOperationList)
        {
            if (wholeOperation.GetPlayerCtrl().GetPlayerId() == PlayerId)
            {
                playerWholeOperation = wholeOperation;
                break;
            }
        }
        StartRunningCommands(new object[] { playerWholeOperation });

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnStopCommandBtnClick()
    {
        StopAndResetGame();
        Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "stop_commands");
        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Stop);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Each finished step calls this again, so the run is a chain of callbacks and coroutines, not
    /// a loop. Checking isGameFinished and the running flag on every call lets a stop or the end
    /// point break the chain between steps.
    /// </summary>
    private void RunNextCommandSuccessively(CommandOperationModel.WholeOperation wholeOperation)
    {
        Resources.UnloadUnusedAssets();

        if (isGameFinished)
        {
            return;
        }

        if (isRunningInControlPlayersCommands == false)
        {
            return;
        }

        CommandOperationModel.OperationStepDetails getCommandOperationStepDetails = wholeOperation.GetNextOperationStepDetails();

        // A null step means the program is exhausted, so the command manager is told the run is
        // complete.
        if (getCommandOperationStepDetails == null)
        {
            print("All command has been run.");
            CommandManagerFinishedRunAllCommands(PlayerId);

            return;
        }

        // Hands this step to the command manager for PlayerId.
        Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict = new Dictionary<int, CommandOperationModel.OperationStepDetails>();
        operationStepDetailsDict.Add(PlayerId, getCommandOperationStepDetails);
        RunCommandManagerCommands(operationStepDetailsDict);

        CommandDetails.CommandActions runningCommandAction = getCommandOperationStepDetails.actionBlocksAnswer.GetCommandAction();

        PlayerAnimFinishStatus playerAnimFinishStatus = PlayerAnimFinishStatus.GoNext;

        System.Action onCurrentAnimationFinished = () =>
        {
            // The end-point check overrides the status set earlier, so a step that ends on the
            // goal finishes the level even after a bad crystal.
            if (wholeOperation.GetPlayerCtrl().GetCurrentPos().position == ((CSGameMapManager)gameMapManager).GetEndPointPosition())
            {
                playerAnimFinishStatus = PlayerAnimFinishStatus.ReachedEndPoint;
            }

            switch (playerAnimFinishStatus)
            {
                case PlayerAnimFinishStatus.GoNext:
                    RunNextCommandSuccessively(wholeOperation);
                    break;
                case PlayerAnimFinishStatus.Stop:
                    print("Somehow player cannot go to next step.");
                    CommandManagerFinishedRunAllCommands(PlayerId);
                    break;
                case PlayerAnimFinishStatus.Reset:
                    print("Somehow need to reset the run command operation.");
                    CommandManagerFinishedRunAllCommands(PlayerId);
                    StopRunningCommands(resetPosition: true, isSaveTrial: true);
                    break;
                case PlayerAnimFinishStatus.ReachedEndPoint:
                    print("player reached endpoint.");
                    EndPointReached(PlayerId);
                    break;
            }
        };

        switch (runningCommandAction)
        {
            // Loop and If blocks do not move the player, so they hold briefly before the next
            // step.
            case CommandDetails.CommandActions.Loop:
            case CommandDetails.CommandActions.If:
                StartCoroutine(RunNextCommandAfterSleep(GetTimeToHoldLoopIfRootAction(), wholeOperation));
                break;
            // Function blocks chain to the next step at once, with no delay.
            case CommandDetails.CommandActions.FunctionOne:
            case CommandDetails.CommandActions.FunctionTwo:
                RunNextCommandSuccessively(wholeOperation);
                break;
            default:
                // Other actions go to the map manager with the player's current position. The map
                // reports the outcome: a bad crystal marks the step Reset, and anything else marks
                // it GoNext. The animation then plays and ends in onCurrentAnimationFinished.
                System.Action<GameMapGeneralInfo.PlayerActionDetails> getPlayerActionDetails = (GameMapGeneralInfo.PlayerActionDetails playerActionDetails) =>
                {
                    switch (playerActionDetails.situation)
                    {
                        case GameMapGeneralInfo.PlayerActionSituation.CollectBadCrystal:
                            playerAnimFinishStatus = PlayerAnimFinishStatus.Reset;
                            break;
                        default:
                            playerAnimFinishStatus = PlayerAnimFinishStatus.GoNext;
                            break;
                    }

                    wholeOperation.GetPlayerCtrl().PlayCommand(playerActionDetails, onCurrentAnimationFinished);
                };

                GameMapGeneralInfo.PlayerPositionAndDirection currentPos = wholeOperation.GetPlayerCtrl().GetCurrentPos();
                gameMapManager.CheckCommand(runningCommandAction, currentPos, getPlayerActionDetails);
                break;
        }
    }

    // Coroutine version
    private IEnumerator RunNextCommandAfterSleep(float sleepSecond, CommandOperationModel.WholeOperation wholeOperation)
    {
        // For example, at animSpeed 1 a Loop block holds 0.2 s before the next step.
        yield return new WaitForSeconds(sleepSecond);
        RunNextCommandSuccessively(wholeOperation);
    }

    public void ReachObstacle()
    {
        isReachObstacle = true;
    }

    public void ResetPlayerBySteppingIntoTrap()
    {
        // The flag is cleared first so that the stop guard in StopAndResetGame lets the reset
        // through.
        isReachObstacle = false;
        OnStopCommandBtnClick();
    }

    public bool CheckIsReachObstacle()
    {
        return isReachObstacle;
    }

    #region Show Suggested Solution
    public void PrepareToShowSuggestedSolution(List<CommandDetails.CommandActions> suggestedSolutionCmdList)
    {
        // isGameFinished is cleared so the suggested solution can run again after the level ended.
        isGameFinished = false;
        currentInUseCommandManager.ResetAndReadyToRunCommands();
        SetCommandToCmdPanel(suggestedSolutionCmdList);
    }

    private void SetCommandToCmdPanel(List<CommandDetails.CommandActions> commandActions)
    {
        if (commandActions == null) { return; }

        CommandPanelStructure cmdPanelStructure = currentInUseCommandManager.GetCommandPanelStructureFromPanelType(CommandManagerDetails.PanelType.MainPanel);
        // The solution is filled in only when the main panel is empty. Each block is appended at
        // the current child count and cannot be dragged.
        if (cmdPanelStructure.GetAllLevelChildCount() > 0) { return; }

        foreach (CommandDetails.CommandActions command in commandActions)
        {
            currentInUseCommandManager.CreateUserCommandActionAnswerBlock(command, isLocked: true, cmdPanelStructure, (int)cmdPanelStructure.GetAllLevelChildCount());
        }
    }
    #endregion
    #endregion
}
