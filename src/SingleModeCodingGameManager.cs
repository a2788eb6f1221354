/*
 * Runs a single-player coding stage. It picks where the stage's map JSON comes from, builds the
 * map, spawns one controlled player, and fills that player's command panel with a size limit, the
 * allowed blocks and any preset commands. A run click takes the player's whole operation and
 * executes it one block at a time. Each step calls RunNextCommandSuccessively again only after a
 * player animation or a short coroutine delay, so execution is a chain of callbacks rather than a
 * loop. Stopping, pausing, losing the AR game base or collecting a bad crystal all go through
 * StopRunningCommands, which can restore the player, map objects and stars. Reaching the end point
 * sets isGameFinished once and finishes the game after a delay.
 */
using Dallatix.Core;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using static CodingGameManagerBase;

public class SingleModeCodingGameManager : CodingGameManagerBase
{
    /// <summary>
    /// Tells the animation-finished callback of one step whether to continue the chain, end it, or
    /// end it and reset. The map check sets it before the animation starts.
    /// </summary>
    private enum PlayerAnimFinishStatus
    {
        GoNext, Stop, Reset
    }

    private SingleModeGameSceneManager gameSceneManager;

    private SingleModeGameSceneUIManager uiManager;
    public LCStageResult stageResult;

    /// <summary>
    /// The limit, the available list and the preset array below are kept so that
    /// ResetCommandsAndPlayers can rebuild the panel with the same values loaded from the map data.
    /// </summary>
    private int mainPanelCommandLimit;

    /// <summary>
    /// Set when Pause interrupts a running program. LeaveGameBeforeGameFinished then skips saving
    /// the commands, and UnPause clears the flag.
    /// </summary>
    private bool isJustStoppedByPause;

    /// <summary>
    /// The only player in this mode. It keys the controller dictionary, the per-step dictionary and
    /// the search for the player's operation.
    /// </summary>
    private const int PlayerId = 0;

    private PlayerCtrlBase currentInControlPlayerCtrl;

    private LCCommandManager currentInUseCommandManager;

    private List<CommandManagerDetails.CommandsAvailable> commandsAvailableList = new List<CommandManagerDetails.CommandsAvailable>();

    private JSONArray presetCommandJSONArray = new JSONArray();

    public LCCommandManager GetCurrentInUseCommandManager()
    {
        return currentInUseCommandManager;
    }

    /// <summary>
    /// The delay is divided by animSpeed, so a loop or if block holds 0.2 s at speed 1 and 0.1 s at
    /// speed 2.
    /// </summary>
    private float GetTimeToHoldLoopIfRootAction()
    {
        return 0.2f / animSpeed;
    }

    /// <summary>
    /// The same scaling applies: 0.5 s at speed 1 and 0.25 s at speed 2 before the win sequence
    /// plays.
    /// </summary>
    private float GetCheckGameFinishedWaitingTime()
    {
        return 0.5f / animSpeed;
    }

    /// <summary>
    /// The order matters. The map must exist before players are spawned on it, and star conditions,
    /// AR, camera and tutorial are set up before GameReady.
    /// </summary>
    private void AfterGetMapDataInfoAction(LCMapDataInfo mapDataInfo)
    {
        gameMapManager.InitMap(mapDataInfo);
        InitCommandsAndPlayers(mapDataInfo);
        LCStarConditionManager.instance.SetStarCondition(mapDataInfo.GetConditionJson());
        SetEnableARFeature(mapDataInfo);
        SetCompassAndBlockCameraDrag(mapDataInfo);
        LCInGameTutorial.instance.InitTutorial();
        GameReady();
    }

    /// <summary>
    /// Learning center and classroom modes always read a local JSON file. Other modes compare the
    /// locally stored checksum with GameDataCtx.chosenChecksum, use the cached file only on a match
    /// and otherwise request the map from the server. Server requests reach
    /// AfterGetMapDataInfoAction through the callback, while the cache path calls it directly at
    /// the end.
    /// </summary>
    private void LoadMapDataInfo()
    {
        bool shouldLoadFromCache = false;
        string mapDataFileName = null;

        // On an API failure the scene manager gets LoadMapDataInfo itself as the retry action, so
        // a retry repeats the whole source selection.
        Action<AccountManager.ErrorType> APICallFailedAction = new Action<AccountManager.ErrorType>(
            (errorType) =>
        {
            gameSceneManager.APICallFailedAction(errorType, LoadMapDataInfo);
        });

        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            string questionMapDataFileName = Singleton<AccountManager>.Instance.GetLevelManager_LC().GetQuestionMapDataJSONFileName(
                Singleton<AccountManager>.Instance.ChosenLevelId,
                Singleton<AccountManager>.Instance.ChosenChapterId,
                Singleton<AccountManager>.Instance.ChosenStageId);

            // Returns without building a map, so GameReady is never reached for this stage.
            if (string.IsNullOrEmpty(questionMapDataFileName))
            {
                Debug.LogError("questionMapDataFileName is empty. Cannot generate map.");
                return;
            }

            mapDataFileName = Path.Combine(FrameworkConstant.LocalJSONFileFolderPath, questionMapDataFileName);
            shouldLoadFromCache = true;
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            // Only these two in-game modes assign a path in the classroom branch.
            if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.CreativeSpace)
            {
                mapDataFileName = CreativeSpaceQuestionDetailPanelManager.GetCreativeSpaceQuestionJsonPath(GameDataCtx.SelectedCreativeSpaceQuestionUniqueId);
            }
            else if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion)
            {
                mapDataFileName = TextbookDownloadManager.GetJsonFilResourcerPath(GameDataCtx.SelectedClassroomQuestionDetails.uuid, $"{GameDataCtx.SelectedClassroomQuestionDetails.uuid}.json");
            }
            shouldLoadFromCache = true;
        }
        else
        {
            // The path uses the chosen stage id; for example, stage 12 gives
            // "<persistentDataPath>/Questions/question_12.json".
            mapDataFileName = Application.persistentDataPath + "/Questions/question_" + Singleton<AccountManager>.Instance.ChosenStageId + ".json";
            List<DataRow> resultList = Singleton<APICallHandler>.Instance.GetChecksumByQuestionId(Singleton<AccountManager>.instance.ChosenStageId);
            print("resultList :: " + resultList.Count);
            print("checksum :: " + GameDataCtx.chosenChecksum);

            // No checksum row exists for the stage, so the map is requested from the server and
            // shouldLoadFromCache stays false.
            if (resultList.Count == 0)
            {
                print("doesnt exist in db");
                GetMapDataInfoFromServer(true, mapDataFileName, false, new Action<LCMapDataInfo>(this.AfterGetMapDataInfoAction), APICallFailedAction);
            }

            else if (resultList.Count > 0)
            {
                // Only the first row's checksum is compared.
                string tempChecksum = resultList[0]["checksum"].ToString();

                // On a match the file at mapDataFileName is read below. Otherwise a server request
                // is made, and the cache flag stays false so the map is not also loaded from the
                // file.
                if (GameDataCtx.chosenChecksum == tempChecksum)
                {
                    shouldLoadFromCache = true;
                }
                else
                {
                    GetMapDataInfoFromServer(false, mapDataFileName, true, new Action<LCMapDataInfo>(this.AfterGetMapDataInfoAction), APICallFailedAction);
                }
            }
        }

        // This is set only on paths that did not start a server request, so each load builds the
        // map from a single source.
        if (shouldLoadFromCache)
        {
            LCMapDataInfo mapDataInfo = GetMapDataInfoByCacheFile(mapDataFileName);
            AfterGetMapDataInfoAction(mapDataInfo);
        }
    }

    private void InitPlayers(List<GameMapGeneralInfo.PlayerPositionAndDirection> playerPosList)
    {
        // Only the first start position is used; any further positions are ignored.
        if (playerPosList != null && playerPosList.Count > 0)
        {
            SpawnPlayerDetails spawnPlayerDetails = new SpawnPlayerDetails(playerPosList[0], PlayerId, PlayerCtrlEnum.ControlType.InControl, true);
            SpawnPlayers(new List<SpawnPlayerDetails> { spawnPlayerDetails });
        }
        else
        {
            Debug.LogError("No Player position in map data info. Please check.");
        }
    }

    private void SetEnableARFeature(LCMapDataInfo mapDataInfo)
    {
        bool shouldEnableARFeature;

        // AR can be enabled only in learning center mode; in every other mode it is off whatever
        // the map data says.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            shouldEnableARFeature = mapDataInfo.GetIsArModeOn();
        }

        else
        {
            shouldEnableARFeature = false;
        }

        gameSceneManager.SetEnableARFeature(shouldEnableARFeature);
    }

    private void SetCompassAndBlockCameraDrag(LCMapDataInfo mapDataInfo)
    {
        // Camera drag is blocked whenever the map's AR flag is off, in every game mode, unlike
        // SetEnableARFeature which also checks the mode.
        bool blockCameraDrag = !mapDataInfo.GetIsArModeOn();
        gameSceneManager.SetCompassAndBlockCameraDrag(blockCameraDrag);
    }

    private void InitCommandsAndPlayers(LCMapDataInfo mapDataInfo)
    {
        // Players must be spawned first because the controller lookup and ResetCommandManagers
        // both read inControlPlayerCtrlDict.
        InitPlayers(mapDataInfo.GetPlayerStartPosList());

        if (inControlPlayerCtrlDict.ContainsKey(PlayerId))
        {
            currentInControlPlayerCtrl = inControlPlayerCtrlDict[PlayerId];
        }

        else
        {
            // Returning here leaves currentInUseCommandManager unset and no panel is filled.
            Debug.LogError("No player controller for player id : " + PlayerId + " . Please check.");
            return;
        }

        ResetCommandManagers(inControlPlayerCtrlDict);
        // The first manager in the list is taken as the single player's panel.
        currentInUseCommandManager = (LCCommandManager)currentInUseCommandManagerList[0];
        mainPanelCommandLimit = mapDataInfo.GetCommandsSizeLimit();
        commandsAvailableList = mapDataInfo.GetCommandsAvailableList();
        presetCommandJSONArray = mapDataInfo.GetPresetCommands();
        
        // Runs as a coroutine, so the panel is filled after this method has returned.
        StartCoroutine(ResetCommandManagerAvailableAndPresetCommands(mainPanelCommandLimit, commandsAvailableList, presetCommandJSONArray, true));
    }

    /// <summary>
    /// Stops any run with a position reset and trial save first, then rebuilds the panel from the
    /// stored limit, list and presets. onFinished is handed to the coroutine.
    /// </summary>
    public void ResetCommandsAndPlayers(Action onFinished = null)
    {
        StopRunningCommands(true, true);
        StartCoroutine(ResetCommandManagerAvailableAndPresetCommands(mainPanelCommandLimit, commandsAvailableList, presetCommandJSONArray, true, onFinished));
    }

    public void ForceHideCommandPanelStartButton()
    {
        // Passes true, the same value UpdateByARStatus uses when the game base is lost.
        currentInUseCommandManager.SetStartButton(true);
    }

    /// <summary>
    /// When the game base is shown, the start button gets false. When it is lost and the game is
    /// not finished, a running program is stopped and reset and the button gets true. Devices
    /// without ARKit support also hide all base objects.
    /// </summary>
    public void UpdateByARStatus(bool isGameBaseShown)
    {
        if (isGameBaseShown)
        {
            currentInUseCommandManager.SetStartButton(false);
        }
        else if (!isGameFinished)
        {
            if (isRunningInControlPlayersCommands)
            {
                StopRunningCommands(true, true);
            }
            currentInUseCommandManager.SetStartButton(true);
            if (!GameUtil.IsSupportedARKit())
            {
                ((LCStageMapManager)gameMapManager).SetAllBaseObjectsVisible(false,true);
            }
        }
    }

    /// <summary>
    /// Started only once, from EndPointReached. The wait lets the last move play out before the win
    /// sound, the player's end action and GameFinished.
    /// </summary>
    private IEnumerator CheckGameFinished()
    {
        yield return new WaitForSeconds(GetCheckGameFinishedWaitingTime());
        Singleton<AudioManager>.instance.PlayWinningAnimation();
        currentInControlPlayerCtrl.DoEndGameAction();
        GameFinished();
    }

    protected override object[] GetPlayerAdditionalConfigArray(SpawnPlayerDetails spawnPlayerDetails)
    {
        // The spawn extra config is the player id followed by two false values.
        return new object[] { spawnPlayerDetails.playerId, false, false };
    }

    /// <summary>
    /// Dragging is refused while a program runs; otherwise the scene manager decides.
    /// </summary>
    public override bool CheckIsAbleToDragCommands()
    {
        if (isRunningInControlPlayersCommands)
        {
            return false;
        }

        return gameSceneManager.CheckIsAbleToDragCommands();
    }

    public override void EndPointReached(int playerId)
    {
        if (!isGameFinished)
        {
            // The flag is set before the coroutine starts, so repeated end-point reports cannot
            // start a second finish sequence. It also makes RunNextCommandSuccessively and both
            // button handlers return early.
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

    /// <summary>
    /// Each key is a player id. Ids without a command manager are skipped, and a null dictionary
    /// does nothing.
    /// </summary>
    protected override void RunCommandManagerCommands(Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict)
    {
        if (operationStepDetailsDict == null)
        {
            return;
        }

        foreach (KeyValuePair<int, CommandOperationModel.OperationStepDetails> keyValuePair in operationStepDetailsDict)
        {
            CommandManagerBase commandManager = GetCommandManager(keyValuePair.Key);

            if (commandManager)
            {
                commandManager.RunCommand(keyValuePair.Value);
            }
        }
    }

    /// <summary>
    /// Lets the player's command manager know the run is over, for example when no steps are left,
    /// a step stops, or a reset is needed.
    /// </summary>
    protected override void CommandManagerFinishedRunAllCommands(int playerId)
    {
        CommandManagerBase commandManager = GetCommandManager(playerId);

        if (commandManager)
        {
            commandManager.FinishedRunAllCommands();
        }
    }

    /// <summary>
    /// The scene and UI managers are cached only on the first Init. Every call marks the mode as
    /// single player and loads the map again.
    /// </summary>
    public override void Init()
    {
        base.Init();

        if (gameSceneManager == null)
        {
            gameSceneManager = (SingleModeGameSceneManager)CodingGameSceneManagerBase.Instance;
            uiManager = gameSceneManager.uiManager;
        }

        GameDataCtx.isSinglePlayer = true;

        LoadMapDataInfo();
    }

    protected override void StartRunningCommands(object[] commandInfoArray)
    {
        // The collider is enabled only for the duration of a run; StopRunningCommands disables it
        // again.
        base.StartRunningCommands(commandInfoArray);
        ((LCPlayerController)currentInControlPlayerCtrl).SetColliderActive(true);

        // The first array element must be a WholeOperation. Resetting it makes a rerun start from
        // the first block.
        CommandOperationModel.WholeOperation wholeOperation = (CommandOperationModel.WholeOperation)commandInfoArray[0];
        wholeOperation.ResetAndReadyOperation();

        ResetCommandManagersToReadyToRunCommands();
        RunNextCommandSuccessively(wholeOperation);
    }

    /// <summary>
    /// Does nothing when no program is running, so Pause, the AR handler and
    /// ResetCommandsAndPlayers can all call it unconditionally.
    /// </summary>
    protected override void StopRunningCommands(bool resetPosition, bool isSaveTrial)
    {
        if (!isRunningInControlPlayersCommands)
        {
            print("Currently not running in control players commands. Do not need to stop running commands.");
            return;
        }

        base.StopRunningCommands(resetPosition, isSaveTrial);

        StopAllCommandManagerCommands(isSaveTrial);
        ((LCPlayerController)currentInControlPlayerCtrl).SetColliderActive(false);
        StopAllPlayersAction();

        // A reset puts players back at their start, recreates map objects, restores breakable
        // tiles and clears collected stars, so a retry starts from the stage's initial state.
        if (resetPosition)
        {
            InitAllPlayersPos();
            ((LCStageMapManager)gameMapManager).CreateObjectsInMap();
            ((LCStageMapManager)gameMapManager).ResetBreakableTile();
            gameSceneManager.ResetStarCollected();
        }
    }

    public override void Pause()
    {
        // Captured before the stop below ends the run, because afterwards the running flag no
        // longer shows whether a program was interrupted.
        isJustStoppedByPause = isRunningInControlPlayersCommands;

        base.Pause();
        StopRunningCommands(true, true);
    }

    public override void UnPause()
    {
        base.UnPause();
        isJustStoppedByPause = false;
    }

    public override void LeaveGameBeforeGameFinished(Action onCodingGameActionDone)
    {
        // Commands are saved only if the game was not paused mid-run; the callback is invoked
        // either way.
        if (!isJustStoppedByPause)
        {
            currentInUseCommandManager.SaveCommandToList();
        }
        
        if (onCodingGameActionDone != null)
        {
            onCodingGameActionDone.Invoke();
        }
    }

    protected override void SpawnPlayers(List<SpawnPlayerDetails> spawnPlayerDetailsList)
    {
        base.SpawnPlayers(spawnPlayerDetailsList);
    }

    public void OnRunCommandBtnClick()
    {
        // A finished game or a block still being dragged blocks the run.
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

        // Tutorial hooks fire both here and on stop, before the run starts.
        CheckTutorialOnRunStopCommand();

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "run_commands");
		Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog (MicroBehaviourEnum.InGameActionType.Run);

        // Operations are built from all command managers, and the one whose player id is 0 is
        // picked. If none matches, null is passed on.
        List<CommandOperationModel.WholeOperation> wholeOperationList = GetWholeOperationListByCommandManagers();
        CommandOperationModel.WholeOperation controlPlayerWholeOperation = null;

        foreach (CommandOperationModel.WholeOperation wholeOperation in wholeOperationList)
        {
            if (wholeOperation.GetPlayerCtrl().GetPlayerId() == PlayerId)
            {
                controlPlayerWholeOperation = wholeOperation;
                break;
            }
        }
        StartRunningCommands(new object[] { controlPlayerWholeOperation });
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnStopCommandBtnClick()
    {
        if (isGameFinished)
        {
            print("Game already finished. Cannot stop command.");
            return;
        }

        CheckTutorialOnRunStopCommand();

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "stop_commands");
        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog (MicroBehaviourEnum.InGameActionType.Stop);

        StopRunningCommands(true, true);
        // After stopping, the start button gets false, the same value used when the game base is
        // visible.
        currentInUseCommandManager.SetStartButton(false);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Picks a tutorial step from game mode, program type, level key and chosen stage id. Branches
    /// are tested in order and the first match wins, so the learning-center program checks come
    /// before any level-key check.
    /// </summary>
    private void CheckTutorialOnRunStopCommand()
    {
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
        {
            if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
            {
                LCInGameTutorial.instance.AddTutorialState();
                LCInGameTutorial.instance.Tut_E_01_01();
            }

            else if (Singleton<AccountManager>.Instance.ChosenStageId == 299)
            {
                LCInGameTutorial.instance.Tut_1_07_02();
            }
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
        {
            if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
            {
                LCInGameTutorial.instance.AddTutorialState();
                LCInGameTutorial.instance.Tut_E_01_01();
            }
        }
        else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
        {
            if (Singleton<AccountManager>.instance.ChosenStageId == 50)
            {
                LCInGameTutorial.instance.LevelOneStageOneTutorialStartButtonClick();
            }

            else if (Singleton<AccountManager>.instance.ChosenStageId == 86)
            {
                LCInGameTutorial.instance.LevelOneStageTwoTutorialStartButtonClick();
            }

            else if (Singleton<AccountManager>.Instance.ChosenStageId == 10)
            {
                LCInGameTutorial.instance.Tut_1_07_02();
            }
        }

        else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
        {
            if (Singleton<AccountManager>.instance.ChosenStageId == 155)
            {
                LCInGameTutorial.instance.LevelOneStageOneTutorialStartButtonClick();
            }

            else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
            {
                LCInGameTutorial.instance.LevelOneStageTwoTutorialStartButtonClick();
            }
        }
    }
    
    /// <summary>
    /// Runs exactly one block and then arranges the next call. Loop and if blocks continue after a
    /// short delay, function blocks continue immediately on the same call stack, and other blocks
    /// continue after the map check and the player's animation. After a stop or a finish, calls
    /// return at once, which is how the chain is broken.
    /// </summary>
    private void RunNextCommandSuccessively(CommandOperationModel.WholeOperation wholeOperation)
    {
        Resources.UnloadUnusedAssets();
        
        if (isGameFinished)
        {
            return;
        }

        if (!isRunningInControlPlayersCommands)
        {
            return;
        }

        CommandOperationModel.OperationStepDetails operationStepDetails = wholeOperation.GetNextOperationStepDetails();

        // A null step means the operation has no blocks left.
        if (operationStepDetails == null)
        {
            print("All command has been run.");
            CommandManagerFinishedRunAllCommands(PlayerId);
            return;
        }

        Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict = new Dictionary<int, CommandOperationModel.OperationStepDetails>();
        operationStepDetailsDict.Add(PlayerId, operationStepDetails);
        RunCommandManagerCommands(operationStepDetailsDict);

        CommandDetails.CommandActions commandAction = operationStepDetails.actionBlocksAnswer.GetCommandAction();
        // Defaults to GoNext. The closure below captures this variable and onCheckCommandAction
        // overwrites it before the animation starts, so the callback acts on this step's map
        // result.
        PlayerAnimFinishStatus playerCurrentAnimFinishStatus = PlayerAnimFinishStatus.GoNext;

        Action onCurrentAnimationFinished = new Action(() =>
        {
            switch (playerCurrentAnimFinishStatus)
            {
                case PlayerAnimFinishStatus.GoNext:
                    RunNextCommandSuccessively(wholeOperation);
                    break;
                case PlayerAnimFinishStatus.Stop:
                    print("Somehow player cannot go to next step.");
                    CommandManagerFinishedRunAllCommands(PlayerId);
                    break;
                case PlayerAnimFinishStatus.Reset:
                    // Reports the end of the run first, then stops with a reset so the player and
                    // map return to their start state.
                    print("Somehow need to reset the run command operation.");
                    CommandManagerFinishedRunAllCommands(PlayerId);
                    StopRunningCommands(true, true);
                    break;
            }
        });

        switch (commandAction)
        {
            // 進入RootAction(Loop/if)的時候
            case CommandDetails.CommandActions.Loop:
            case CommandDetails.CommandActions.If:
                StartCoroutine(RunNextCommandAfterSleep(GetTimeToHoldLoopIfRootAction(), wholeOperation)); // 讓小精靈不要動太快
                break;
            // Function entries have no animation of their own, so the next step runs straight
            // away.
            case CommandDetails.CommandActions.FunctionOne:
            case CommandDetails.CommandActions.FunctionTwo:
                RunNextCommandSuccessively(wholeOperation);
                break;
            default:
                // 讓小精靈移動的地方
                Action<GameMapGeneralInfo.PlayerActionDetails> onCheckCommandAction = new Action<GameMapGeneralInfo.PlayerActionDetails>((playerActionDetails) =>
                {
                    GameMapGeneralInfo.PlayerActionSituation playerActionSituation = playerActionDetails.situation;
                    switch (playerActionSituation)
                    {
                        // A bad crystal marks the step as Reset: once its animation ends, the run
                        // stops and the stage is restored.
                        case GameMapGeneralInfo.PlayerActionSituation.CollectBadCrystal:
                            playerCurrentAnimFinishStatus = PlayerAnimFinishStatus.Reset;
                            break;
                        default:
                            playerCurrentAnimFinishStatus = PlayerAnimFinishStatus.GoNext;
                            break;
                    }

                    wholeOperation.GetPlayerCtrl().PlayCommand(playerActionDetails, onCurrentAnimationFinished);
                });

                // The map checks the command against the player's current position and returns the
                // action the player should play.
                GameMapGeneralInfo.PlayerPositionAndDirection playerCurrentPos = wholeOperation.GetPlayerCtrl().GetCurrentPos();
                gameMapManager.CheckCommand(commandAction, playerCurrentPos, onCheckCommandAction);
                break;
        }
    }

    /// <summary>
    /// Delays the next step for loop and if blocks. Stopping during the wait is caught by the
    /// checks at the top of RunNextCommandSuccessively.
    /// </summary>
    private IEnumerator RunNextCommandAfterSleep(float sleepSecond, CommandOperationModel.WholeOperation wholeOperation)
    {
        yield return new WaitForSeconds(sleepSecond);
        RunNextCommandSuccessively(wholeOperation);
    }
}
