/*
 * Runs one round of the board-scanning route game on a 7×7 board. Trackers reported for the board
 * are stored, and once a start, a goal and at least one obstacle are present the confirm button
 * appears. Confirming builds a coordinate-shifted map, asks the solver for the shortest command
 * list, uploads the map as a question and keeps the returned row id for later trial logs. After a
 * fade from the AR camera to a fixed camera, the player's blocks are read from the main panel and
 * run one at a time, each animation callback starting the next step until the list ends, the
 * character faces off the board edge, hits an obstacle or reaches the goal. Each attempt is
 * appended to resultTrials and written out when the player leaves, rescans or retries from the
 * result panel, while isShowingSolution, canDragCmd and isForceSpawnAnim steer how the shared
 * command lists are reset between runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ThunderGoCoreGameManager : ARBoardCoreGameManagerBase
{
    /// <summary>
    /// Static handle set to this manager in Awake.
    /// </summary>
    public static ThunderGoCoreGameManager instance;

    [Header("Thunder Go")]
    public CommandManagerBase commandManager;
    public ARBoardGameResultPanelManager resultPanelManager;
    public Transform tilePosHolder;
    public ARBGCommandUIManager commandUIManager;

    /// <summary>
    /// Trackers reported by AddTrackerComponent, in unshifted board coordinates from 0 to 6 on each
    /// axis; the movement checks compare the character's logical position against these same
    /// coordinates, while GenerateMapDataInfo shifts them for the solver.
    /// </summary>
    List<TrackerComponent> storedTrackerComponentList = new List<TrackerComponent>();
    /// <summary>
    /// Map JSON built in ShowMap from the map data and the solver's command list; it is what gets
    /// uploaded as the question.
    /// </summary>
    SimpleJSON.JSONNode storedMapJson;
    /// <summary>
    /// Row id returned when the question JSON is uploaded; the trial logs and the solved-status
    /// update both refer to it.
    /// </summary>
    int dBRowId;
    /// <summary>
    /// Solver result for the current map; null until ShowMap finds a route, and set back to null by
    /// InitGameFlow and StartOverGame.
    /// </summary>
    SolutionSet suggestedSolution = null;

    /// <summary>
    /// Gains one entry per attempt through SaveCommandToList; it is serialized whole by
    /// SaveEntireTrialsToDb and cleared after each save.
    /// </summary>
    CommandManagerDetails.ResultTrialsJSON resultTrials = new CommandManagerDetails.ResultTrialsJSON();

    /// <summary>
    /// Fixed camera used after SwitchOffArMode; its starting pose is captured in Awake so ResetGame
    /// can undo any RotateCamera calls.
    /// </summary>
    public GameObject cameraGO;
    /// <summary>
    /// Gates OnBoardTrackerFound, which ignores tracker events while the fixed camera is in use.
    /// </summary>
    bool isArModeOn = true;
    Vector3 cameraPos;
    Vector3 cameraEuler;

    public GameObject startDirBtns;
    public Button startDirLeftBtn;
    public Button startDirRightBtn;
    /// <summary>
    /// Added to the character's world position when the start-direction buttons are placed beside
    /// it.
    /// </summary>
    public Vector3 startDirBtnsOffset;

    /// <summary>
    /// Commands read from the main panel by SetUserInputCommands; a trial records this list and the
    /// result panel compares its length.
    /// </summary>
    List<CommandDetails.CommandActions> inputCommands = new List<CommandDetails.CommandActions>();
    /// <summary>
    /// The list actually being run; it is always a copy of inputCommands or of the solution, so
    /// clearing it to stop a run leaves the source lists intact.
    /// </summary>
    List<CommandDetails.CommandActions> toExecuteCommands = new List<CommandDetails.CommandActions>();
    /// <summary>
    /// Shortest command list from the solver; its Count is the target length shown on the result
    /// panel.
    /// </summary>
    List<CommandDetails.CommandActions> suggestedSolutionCommandList = new List<CommandDetails.CommandActions>();
    /// <summary>
    /// Read through GetCanDragCmd; it turns false when a run or the solution starts and true again
    /// on ResetGame, or on ResetBoardToInput outside solution mode.
    /// </summary>
    bool canDragCmd = true;
    /// <summary>
    /// True once the player chooses to view the solution; while set, no attempt is recorded and
    /// ResetBoardToInput keeps toExecuteCommands so the solution can be replayed.
    /// </summary>
    bool isShowingSolution = false;
    /// <summary>
    /// Set when the character is electrocuted so that the next RetryCoreGame plays the respawn
    /// animation once.
    /// </summary>
    bool isForceSpawnAnim = false;
    bool isBlockBtns = false;

    /// <summary>
    /// Maps the completion flag to the status string sent with a trial log: result-panel buttons
    /// pass true, the option-panel buttons pass false.
    /// </summary>
    readonly Dictionary<bool, string> sendEntireTrialsStatusDict = new Dictionary<bool, string>()
    {
        {true,  "complete"},
        {false, "incomplete" }
    };


    [Header("MapGeneration")]
    public int mapShiftX = 5;
    public int mapShiftY = 5;

    /// <summary>
    /// Start facing, start cell and goal cell in board coordinates; ResetGame restores Up, (0,0)
    /// and (0,1).
    /// </summary>
    GameMapGeneralInfo.Direction playerStartDir = GameMapGeneralInfo.Direction.Up;
    Position playerStartPos;
    Position playerEndPos;

    /// <summary>
    /// Assigned by SetCharacterStartPos; methods that animate or query the character rely on a
    /// start tracker having been placed first so this is set.
    /// </summary>
    ARBGPlayerController characterController;

    void Awake()
    {
        instance = this;
        // Captured before any rotation so ResetGame can put the fixed camera back in this pose.
        cameraPos = cameraGO.transform.position;
        cameraEuler = cameraGO.transform.eulerAngles;
    }

    void Start()
    {
        // Paired with the unsubscribe in OnDestroy so the static event stops calling this manager
        // once it is destroyed.
        ImageTargetManager.BoardTrackerFoundEvent += OnBoardTrackerFound;
		ThunderGoCoreGameUIManager.instance.InitText();

    }

    private void OnDestroy()
    {
        ImageTargetManager.BoardTrackerFoundEvent -= OnBoardTrackerFound;
    }

    /// <summary>
    /// The board is a 7×7 grid with no gaps; these sizes also bound the edge checks in
    /// CheckIfPlayerFacingDeadEnd, the loops in GenerateMapDataInfo and the tile index in
    /// GetChildRefTransform.
    /// </summary>
    public override int GetNoOfGridInWidth()
    {
        return 7;
    }

    public override int GetNoOfGridInHeight()
    {
        return 7;
    }

    public override bool GetHaveWidthGap()
    {
        return false;
    }

    public override float GetDetermineHalfWidthBorder()
    {
        return 0.5f;
    }

    public override bool GetHaveHeightGap()
    {
        return false;
    }

    public override float GetDetermineHalfHeightBorder()
    {
        return 0.5f;
    }
    public override void InitAllText()
    {
        // Maps each UI text to a localization word id so LanguageManager can fill it in.
        Dictionary<Text, string> textByWordIDDict = new Dictionary<Text, string>
        {
            {ThunderGoCoreGameUIManager.instance.invalidSetupTitleText, "THUNDERGO_INVALID_SETUP_TITLE"},
            {ThunderGoCoreGameUIManager.instance.invalidSetupContentText, "THUNDERGO_INVALID_SETUP_CONTENT"},
            {ThunderGoCoreGameUIManager.instance.validatingSetupText, "THUNDERGO_VALIDATING_SETUP"},
        };

        Singleton<LanguageManager>.Instance.SetWord(textByWordIDDict, null, false);
    }

    /// <summary>
    /// Puts the game back at mode selection: scanning restarts, UI and VFX are reinitialised, the
    /// character and direction buttons are hidden and the AR camera comes back on; the solver
    /// result is dropped so a new board must be solved again.
    /// </summary>
    public override void InitGameFlow()
    {
        ImageTargetManager.instance.Scan();
        ImageTargetManager.instance.Reset();

        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectingGameMode);

        EndGamePanelManager.instance.IniUI();
        ARBoardGameVFXManager.instance.IniGame();
        ARBoardGameUIManager.instance.IniUI();
        ThunderGoCoreGameUIManager.instance.InitUI();

        ARBoardGameVFXManager.instance.thunderGoCharacterModel.SetActive(false);
        startDirBtns.SetActive(false);

        SwitchOnArMode();

        suggestedSolutionCommandList.Clear();
        suggestedSolution = null;
    }

    /// <summary>
    /// Returns to scanning in the same mode. If the board tracker is already in view, scanning
    /// restarts with Scan(true) and the state goes straight to Scanning with the zoom-card hint;
    /// otherwise the scan-board hint shows and OnBoardTrackerFound moves the state to Scanning
    /// later.
    /// </summary>
    public override void StartOverGame()
    {
        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectedGameMode);
        ImageTargetManager.instance.Scan();
        ImageTargetManager.instance.Reset();

        ARBoardGameUIManager.instance.StartOverUI();
        ARBGInstructionCanvasManager.instance.isToShowInstruction = true;
        ThunderGoCoreGameUIManager.instance.StartOverUI();
        SwitchOnArMode();

        suggestedSolutionCommandList.Clear();
        suggestedSolution = null;

        if (ImageTargetManager.IsBoardTrackerFound)
        {
            ImageTargetManager.instance.Scan(true);
            ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Scanning);
            ARBGInstructionCanvasManager.instance.ShowZoomCard();
        }
        else
        {
            ARBGInstructionCanvasManager.instance.ShowScanBoard();
        }

        ResetGame();
        ARBoardGameVFXManager.instance.StartOverGame();
        ARBoardGameVFXManager.instance.thunderGoCharacterModel.SetActive(false);
        ARBoardGameVFXManager.instance.HideThunderGoVFX();
    }

    /// <summary>
    /// Clears all per-board state: stored trackers, both command lists and the interaction flags,
    /// with start and goal back to their defaults and the fixed camera back to the pose saved in
    /// Awake.
    /// </summary>
    public override void ResetGame()
    {
        storedTrackerComponentList.Clear();
        inputCommands.Clear();
        toExecuteCommands.Clear();
        canDragCmd = true;
        isBlockBtns = false;
        isShowingSolution = false;
        ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(false);

        playerStartDir = GameMapGeneralInfo.Direction.Up;
        playerStartPos = new Position(0, 0);
        playerEndPos = new Position(0, 1);

        startDirBtns.SetActive(false);

        // characterController is only assigned once a start tracker has been placed, so it can
        // still be null here.
        if (characterController != null)
        {
            characterController.ForcePlayerDefaultIdelAnim(true);
        }
        ARBoardGameVFXManager.instance.ResetThunderGoBricks();
        ARBoardGameVFXManager.instance.thunderGoBackground.SetActive(false);

		cameraGO.transform.position = cameraPos;
        cameraGO.transform.eulerAngles = cameraEuler;
        commandUIManager.ShowNotRunningCommandsBtn();
    }

    /// <summary>
    /// Stops any run and puts the character back on its start tile facing playerStartDir. Outside
    /// solution mode it also empties toExecuteCommands and re-enables dragging; in solution mode
    /// the list is kept so the Run button can replay it.
    /// </summary>
    void ResetBoardToInput()
    {
        commandManager.SetStartButton(false);
        commandManager.StopRunningSimulation(false);
        if (!isShowingSolution)
        {
            toExecuteCommands.Clear();
            canDragCmd = true;
            isBlockBtns = false;
            ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(false);
        }

        characterController.StopCharacterAllAnim();
        SetCharacterStartPos();

        // Both the visual facing and the controller's logical position and direction are reset;
        // the movement checks read only the logical one.
        ARBoardGameVFXManager.instance.thunderGoSpacemanPosition.transform.forward = ImageTargetManager.instance.GetDirectionVector(playerStartDir);
        characterController.SetCurrPosDir(new GameMapGeneralInfo.PlayerPositionAndDirection(playerStartPos, playerStartDir));

    }

    /// <summary>
    /// Used by the Stop button, the Replay button on the result panel and solution reruns.
    /// </summary>
    public void RetryCoreGame()
    {
        ResetBoardToInput();

        // Only after an electrocution: the buttons stay blocked until the respawn animation
        // reports that it has finished.
        if (isForceSpawnAnim)
        {
            isForceSpawnAnim = false;
            isBlockBtns = true;
            ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(true);
            Action onCharSpawnFinished = () =>
            {
                isBlockBtns = false;
                ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(false);
            };
            ARBoardGameVFXManager.instance.ThunderGoForceCharacterSpawnAnim(onCharSpawnFinished);
        }
    }

    public override Transform GetChildRefTransform(Position position)
    {
        // Tiles are children of tilePosHolder in row-major order, so cell (3,2) maps to child 3 +
        // 2×7 = 17; positions must lie in 0 to 6 on both axes or GetChild is given an index
        // outside its children.
        int middleBarChildIndex = position.x + position.y * GetNoOfGridInWidth();
        Transform returnTransform = tilePosHolder.GetChild(middleBarChildIndex);
        return returnTransform;
    }

    public override void AddTrackerComponent(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection position, int trackerId = -1)
    {
        TrackerComponent trackerComponent = new TrackerComponent(trackerType, position);
        // Entries that Contains matches are ignored; only a new entry re-evaluates the confirm
        // button and, for a start card, re-places the character.
        if (!storedTrackerComponentList.Contains(trackerComponent))
        {
            storedTrackerComponentList.Add(trackerComponent);
            CheckAndShowConfirmButton();

            // A start card moves the character onto that tile and shows its arrow and the rotate
            // buttons beside it, so the starting facing can be chosen before confirming.
            if (trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting || trackerType == ARBoardVariable.TrackerType.ThunderGo_Starting)
            {
                playerStartPos = position.position;

                SetCharacterStartPos();

                characterController.arrowSign.SetActive(true);
                startDirBtns.transform.position = ARBoardGameVFXManager.instance.thunderGoSpacemanPosition.transform.position + startDirBtnsOffset;
                startDirBtns.SetActive(true);
                ThunderGoCoreGameUIManager.instance.preGameUIHolder.SetActive(true);
            }
            else if (trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal || trackerType == ARBoardVariable.TrackerType.ThunderGo_Goal)
            {
                playerEndPos = position.position;
            }
        }
    }

    public void OnBackBtnClick()
    {
        HomeBtnClick();
    }

    public void OnOptionBtnClick()
    {
        ThunderGoCoreGameUIManager.instance.ToggleOptionPanel();
    }

    /// <summary>
    /// Leaving mid-game records the current attempt, logs all trials as incomplete, reports to the
    /// server and clears the trials; nothing is recorded while the solution is showing.
    /// </summary>
    public void OnOptionPanelRescanBtnClick()
    {
        if (!isShowingSolution)
        {
            SaveCommandToList();
            SaveEntireTrialsToDb(false);
            SendQuestionAndEntireTrialToServer();
            resultTrials.Clear();
        }
        StartOverGame();
        ThunderGoCoreGameUIManager.instance.optionPanel.SetActive(false);
    }

    /// <summary>
    /// Same recording as the rescan option, then a return to mode selection.
    /// </summary>
    public void OnOptionPanelHomeBtnClick()
    {
        if (!isShowingSolution)
        {
            SaveCommandToList();
            SaveEntireTrialsToDb(false);
            SendQuestionAndEntireTrialToServer();
            resultTrials.Clear();
        }
        HomeBtnClick();
        ThunderGoCoreGameUIManager.instance.optionPanel.SetActive(false);
    }

    /// <summary>
    /// Dismisses the no-route dialog and restarts scanning so the board can be rearranged.
    /// </summary>
    public void OnInvalidSetupScanBtnClick()
    {
        ThunderGoCoreGameUIManager.instance.SetInvalidSetupDialogueActive(false);
        ARBoardGameUIManager.instance.ShowConfirmButton();

        StartOverGame();
    }

    public void OnPreGameErrorPanelRestartBtnClick()
    {
        ThunderGoCoreGameUIManager.instance.preGameErrorPanel.SetActive(false);
    }

    /// <summary>
    /// Before carrying player to core game, obeserve the game first.
    /// </summary>
    public void OnPreGameObserveConfirmBtnClick()
    {
        // After the mission description closes, the view fades to the fixed camera; only when the
        // fade ends are the command panels reset and the pre-game UI swapped for the in-game UI.
        ARBoardGameManager.instance.SetAndShowMissionDescriptionPanel(() =>
        {
            Action onFadeFinished = () =>
            {
                StartCoroutine(ResetCommandManagerAvailableAndPresetCommands(true, null, true));

                ThunderGoCoreGameUIManager.instance.preGameUIHolder.SetActive(false);
                ThunderGoCoreGameUIManager.instance.inGameUIHolder.SetActive(true);
                ThunderGoCoreGameUIManager.instance.inGameCmdUIHolder.SetActive(true);
            };
            SwitchOffArMode(onFadeFinished);
        });
    }

    public void OnCharacterRotateLeftBtnClick()
    {
        // playerStartDir changes at once, before the turn animation plays.
        playerStartDir = GameMapGeneralInfo.GetRotatedDirection(playerStartDir, true);
        print("~~playerStartDir: " + playerStartDir);
        PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions.RotateLeft);
    }

    public void OnCharacterRotateRightBtnClick()
    {
        playerStartDir = GameMapGeneralInfo.GetRotatedDirection(playerStartDir, false);
        print("~~playerStartDir: " + playerStartDir);
        PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions.RotateRight);
    }

    /// <summary>
    /// In solution mode the board is reset and the stored solution replayed; otherwise the blocks
    /// now in the main panel are read and run.
    /// </summary>
    public void OnCoreGameRunBtnClick()
    {
        if (isShowingSolution)
        {
            RetryCoreGame();
            StartShowSuggestedSolution();
        }
        else
        {
            SetUserInputCommands();
            StartRunPlayerCommand();
        }
    }

    /// <summary>
    /// The attempt is recorded before the reset, so a stopped run still counts as a trial.
    /// </summary>
    public void OnCoreGameStopBtnClick()
    {
        if (!isShowingSolution)
        {
            SaveCommandToList();
        }

        RetryCoreGame();
    }

    public void OnPostGameShowSolutionBtnClick()
    {
        StartShowSuggestedSolution();
    }

    /// <summary>
    /// Reacts only in this game mode and only while the mode is chosen or scanning with the AR
    /// camera on. It reads IsBoardTrackerFound, so a call while the board is not found hides the
    /// board and the confirm button.
    /// </summary>
    void OnBoardTrackerFound()
    {
        if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.ThunderGo)
        {
            if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode
                || ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Scanning)
            {
                if (isArModeOn)
                {
                    if (ImageTargetManager.IsBoardTrackerFound)
                    {
                        // CheckAndShowConfirmButton decides from the trackers stored so far
                        // whether confirming can be offered.
                        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Scanning);
                        boardTrackerTransform.gameObject.SetActive(true);
                        CheckAndShowConfirmButton();
                    }
                    else
                    {
                        boardTrackerTransform.gameObject.SetActive(false);
                        ARBoardGameUIManager.instance.HideConfirmButton();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Full return to mode selection: InitGameFlow and ResetGame reset the game and UI and turn the
    /// AR camera on, and the calls after them then hide the board model and the VFX and switch the
    /// Vuforia camera off again.
    /// </summary>
    void HomeBtnClick()
    {
        InitGameFlow();
        ResetGame();
        ARBoardGameManager.instance.IniGame();
        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectingGameMode);
        ARBoardGameUIManager.instance.HideConfirmButton();
        ARBGInstructionCanvasManager.instance.HideBottomMessage();
        ARBoardGameVFXManager.instance.thunderGoBoardModel.SetActive(false);
        ImageTargetManager.instance.DisableVuforiaARCamera();
        ARBoardGameVFXManager.instance.HideThunderGoVFX();
        ThunderGoCoreGameUIManager.instance.backBtn.SetActive(false);
    }

    /// <summary>
    /// When all necessary trackers are detected on the game board and the player confirms it.
    /// </summary>
    public void ConfirmBtnClick()
    {
        ARBoardGameUIManager.instance.HideConfirmButton();
        ImageTargetManager.instance.Scan();

        boardTrackerTransform.gameObject.SetActive(true);
        // The coroutine only starts here; ShowMap runs 1.5 seconds later, after the rest of this
        // method has finished.
        StartCoroutine(ShowValidatingAnimationAndShowMapCoroutine());
        // Playing lies outside the states OnBoardTrackerFound handles, so later tracker events no
        // longer touch the board or the confirm button.
        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Playing);
        ARBoardGameUIManager.instance.HideHelpButton();

        ThunderGoCoreGameUIManager.instance.optionBtn.SetActive(true);

        ARBGInstructionCanvasManager.instance.HideScanBoard(false);
        ARBGInstructionCanvasManager.instance.HideZoomCard(false);
        ARBGInstructionCanvasManager.instance.HideBackground();

        characterController.ForcePlayerDefaultIdelAnim(false);
    }

    /// <summary>
    /// Both rotate buttons stay disabled until the turn animation calls back, so a second tap
    /// cannot start another turn mid-animation; the status passed back is ignored.
    /// </summary>
    void PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions command)
    {
        Action<PlayerCtrlEnum.AnimFinishStatus> onCharTurnAnimFinished = (PlayerCtrlEnum.AnimFinishStatus status) =>
        {
            startDirLeftBtn.interactable = true;
            startDirRightBtn.interactable = true;
        };
        startDirLeftBtn.interactable = false;
        startDirRightBtn.interactable = false;


        characterController.ControlCharacterByCommand(command, onCharTurnAnimFinished, 3f, false);
    }

    /// <summary>
    /// Shows the validating panel for a fixed 1.5 seconds and then builds the map.
    /// </summary>
    IEnumerator ShowValidatingAnimationAndShowMapCoroutine()
    {
        ThunderGoCoreGameUIManager.instance.SetValidatingSetupPanelActive(true);
        yield return new WaitForSeconds(1.5f);
        ThunderGoCoreGameUIManager.instance.SetValidatingSetupPanelActive(false);

        ShowMap();
    }

    /// <summary>
    /// Builds the solver map from the stored trackers and the chosen facing. With no route the
    /// invalid-setup dialog opens and nothing else changes, so no question is uploaded. Otherwise
    /// the solution and map JSON are stored, the upload returns dBRowId, the character's current
    /// and initial position and facing are fixed, and the reveal animation ends by pulsing the
    /// observe button.
    /// </summary>
    void ShowMap()
    {
        LCMapDataInfo lcMapDataInfo = GenerateMapDataInfo(storedTrackerComponentList, playerStartDir);
        suggestedSolution = SolutionSet.FindBestSolutionForGame3(lcMapDataInfo);
        if (suggestedSolution == null)
        {
            ThunderGoCoreGameUIManager.instance.SetInvalidSetupDialogueActive(true);
            return;
        }
        suggestedSolutionCommandList = suggestedSolution.GetSolutionCmdList();
        storedMapJson = LCMapDataInfo.GetJSONFromMapDataInfo(lcMapDataInfo, suggestedSolutionCommandList);
        print(storedMapJson.ToString());
        dBRowId = APICallHandler.instance.AddARBGThunderGoQuestionJson(storedMapJson);
        characterController.SetCurrPosDir(new GameMapGeneralInfo.PlayerPositionAndDirection(playerStartPos, playerStartDir));
        characterController.SetInitPosDir(new GameMapGeneralInfo.PlayerPositionAndDirection(playerStartPos, playerStartDir));

        characterController.arrowSign.SetActive(false);
        startDirBtns.SetActive(false);
        ARBoardGameUIManager.instance.HideConfirmButton();

        Action onMapShowFinished = () =>
        {
            ThunderGoCoreGameUIManager.instance.preGameObserveConfirmBtn.SetActive(true);
            ThunderGoCoreGameUIManager.instance.preGameObserveConfirmBtn.GetComponent<Animator>().Play("ButtonScaling");
        };
        ARBoardGameVFXManager.instance.ShowThunderGoPlayCoreGameVFX(onMapShowFinished);
    }

    /// <summary>
    /// Converts board-space trackers into the solver's map with every coordinate shifted by
    /// mapShiftX and mapShiftY. Obstacle cells become Obstacle tiles, the start and the remaining
    /// cells become Normal tiles, and the goal cell is the only board cell given no tile entry; the
    /// one player starts at the shifted start facing playerStartDir and aims at the shifted goal.
    /// </summary>
    LCMapDataInfo GenerateMapDataInfo(List<TrackerComponent> storedTrackerList, GameMapGeneralInfo.Direction playerStartDir = GameMapGeneralInfo.Direction.Up)
    {
        // Fallbacks used only if no start or goal tracker is stored; they are not shifted.
        Position startPos = new Position(0, 0);
        Position endPos = new Position(0, 1);
        List<Position> obstaclePosList = new List<Position>();
        // If several start or goal trackers are stored, the last one in the list wins.
        foreach (TrackerComponent trackerComponent in storedTrackerList)
        {
            if (trackerComponent.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting || trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Starting)
            {
                startPos = new Position(trackerComponent.position.position.x + mapShiftX, trackerComponent.position.position.y + mapShiftY);
            }
            else if (trackerComponent.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal || trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Goal)
            {
                endPos = new Position(trackerComponent.position.position.x + mapShiftX, trackerComponent.position.position.y + mapShiftY);
            }
            else if (trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Obstacle)
            {
                obstaclePosList.Add(new Position(trackerComponent.position.position.x + mapShiftX, trackerComponent.position.position.y + mapShiftY));
            }
        }

        #region For Board
        // Dictionary.Add throws on a repeated key, so obstacle positions must be distinct and none
        // may share the start cell.
        Dictionary<Position, GameMapGeneralInfo.TileTypeV2> dictMap = new Dictionary<Position, GameMapGeneralInfo.TileTypeV2>();

        foreach (Position position in obstaclePosList)
        {
            dictMap.Add(position, GameMapGeneralInfo.TileTypeV2.Obstacle);
        }

        dictMap.Add(startPos, GameMapGeneralInfo.TileTypeV2.Normal);
        // Fills the rest of the shifted 7×7 area; with the default shift, i and j from 0 to 6 give
        // keys from (5,5) to (11,11). Cells already set are skipped and the goal cell is never
        // added.
        for (int i = 0; i < GetNoOfGridInWidth(); i++)
        {
            for (int j = 0; j < GetNoOfGridInHeight(); j++)
            {
                Position positionToAdd = new Position(i + mapShiftX, j + mapShiftY);

                if (!dictMap.ContainsKey(positionToAdd))
                {
                    if (positionToAdd != endPos)
                        dictMap.Add(positionToAdd, GameMapGeneralInfo.TileTypeV2.Normal);
                }
            }
        }
        #endregion
        List<LCMapDataInfo.MapInfoPlayer> mapInfoPlayers = new List<LCMapDataInfo.MapInfoPlayer>();
        mapInfoPlayers.Add(new LCMapDataInfo.MapInfoPlayer(new GameMapGeneralInfo.PlayerPositionAndDirection(startPos, playerStartDir), endPos));

        // Only the tile map and the player list are supplied; the board has no collectables, and
        // the other three inputs are null.
        LCMapDataInfo mapDataInfo = new LCMapDataInfo(dictMap,
                                                        mapInfoPlayers,
                                                        null,
                                                        null,
                                                        new Dictionary<Position, GameMapGeneralInfo.CollectableType>(),
                                                        null);
        return mapDataInfo;
    }

    /// <summary>
    /// The confirm button appears only when a start, a goal and at least one obstacle tracker are
    /// all stored; a start and a goal alone keep it hidden.
    /// </summary>
    public void CheckAndShowConfirmButton()
    {
        bool hasStartingTracker = false;
        bool hasFinishingTracker = false;
        bool hasObstacleTracker = false;

        foreach (TrackerComponent trackerComponent in storedTrackerComponentList)
        {
            if (trackerComponent.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting
                || trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Starting)
            {
                hasStartingTracker = true;
            }
            else if (trackerComponent.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal
                || trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Goal)
            {
                hasFinishingTracker = true;
            }
            else if (trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Obstacle)
            {
                hasObstacleTracker = true;
            }
        }

        if (hasStartingTracker && hasFinishingTracker && hasObstacleTracker)
        {
            ARBoardGameUIManager.instance.ShowConfirmButton();
            ARBoardGameUIManager.instance.PlayConfirmBtnScalingAnim();
        }
        else
        {
            ARBoardGameUIManager.instance.HideConfirmButton();
        }
    }

    public void SwitchOffArMode(Action onFadeFinished = null)
    {
        StartCoroutine(SwitchOffArModeCoroutine(onFadeFinished));
    }

    /// <summary>
    /// A 1.5-second fade: the mask covers the switch and the AR camera goes off at once, after 1.1
    /// seconds AR mode is marked off and the background and fixed camera come on, and after another
    /// 0.4 seconds the mask lifts and onFadeFinished runs.
    /// </summary>
    IEnumerator SwitchOffArModeCoroutine(Action onFadeFinished = null)
    {
        ThunderGoCoreGameUIManager.instance.fadeInOutMask.SetActive(true);
        ImageTargetManager.instance.DisableVuforiaARCamera();
        ImageTargetManager.instance.vuforiaARCamera.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.1f);

        isArModeOn = false;
        ARBoardGameVFXManager.instance.thunderGoBackground.SetActive(true);

        cameraGO.SetActive(true);
        yield return new WaitForSeconds(0.4f);

        ThunderGoCoreGameUIManager.instance.fadeInOutMask.SetActive(false);
        if (onFadeFinished != null)
        {
            onFadeFinished.Invoke();
        }
    }

    /// <summary>
    /// The reverse switch, done instantly with no fade; it also re-enables the boardTracker of the
    /// manager that ImageTargetManager returns.
    /// </summary>
    void SwitchOnArMode()
    {
        isArModeOn = true;
        cameraGO.SetActive(false);

        ImageTargetManager.instance.vuforiaARCamera.gameObject.SetActive(true);
        ImageTargetManager.instance.EnableVuforiaARCamera();
        ImageTargetManager.instance.GetCoreGameManagerBase().boardTracker.enabled = true;
    }

    /// <summary>
    /// Orbits the fixed camera around the board tracker's position about the world up axis;
    /// ResetGame undoes the accumulated rotation.
    /// </summary>
    public void RotateCamera(float angle)
    {
        cameraGO.transform.RotateAround(boardTracker.transform.position, Vector3.up, angle);

    }
    #region Execute Commands
    /// <summary>
    /// Runs one command and reports back through onFinished. A Forward while facing the board edge
    /// makes the character fail; otherwise the controller's logical position is updated first so
    /// CheckIfPlayerWillStepTrap sees the destination, and an obstacle there electrocutes the
    /// character. Both failures clear commandList, which ends the run on the next RunCommandList
    /// call. Every path highlights the main-panel block at commandRunIndex, so the panel's block
    /// order must match commandList.
    /// </summary>
    void ExecuteGameByCommand(List<CommandDetails.CommandActions> commandList, int commandRunIndex, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        // The failure path still calls onFinished with GoNext, so RunCommandList's callback checks
        // for the goal and then finds the cleared list empty.
        Action<PlayerCtrlEnum.AnimFinishStatus> onCharAnimFinished = (PlayerCtrlEnum.AnimFinishStatus status) =>
        {
            isBlockBtns = false;
            ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(false);
            EndGamePanelManager.instance.ShowDialogBox(ARBoardGameManager.instance.GetCurrentGameMode());
            if (onFinished != null)
            {
                onFinished(PlayerCtrlEnum.AnimFinishStatus.GoNext);
            }
        };
        if (commandList[commandRunIndex] == CommandDetails.CommandActions.Forward && CheckIfPlayerFacingDeadEnd())
        {
            characterController.PlayerFail(onCharAnimFinished);
            isBlockBtns = true;
            ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(true);
            print("~~~Character get confused");
            CommandPanelStructure mainPanel = commandManager.GetCommandPanelStructureFromPanelType(CommandManagerDetails.PanelType.MainPanel);
            CommandOperationModel.OperationStepDetails operationStepDetail = new CommandOperationModel.OperationStepDetails(commandRunIndex, mainPanel.GetCommandStructureChildList()[commandRunIndex].GetComponent<LCActionBlocksAnswer>(), CommandManagerDetails.PanelType.MainPanel);
            RunCommandManagerCommandsUi(operationStepDetail);

            commandList.Clear();
        }
        else
        {
            characterController.SetNewPosDirFromCmd(commandList[commandRunIndex]);
            if (CheckIfPlayerWillStepTrap())
            {
                Action<PlayerCtrlEnum.AnimFinishStatus> onCharStepTrapAnimFinished = (PlayerCtrlEnum.AnimFinishStatus status) =>
                {
                    isBlockBtns = false;
                    ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(false);
                    EndGamePanelManager.instance.ShowDialogBox(ARBoardGameManager.instance.GetCurrentGameMode(), true);
                    if (onFinished != null)
                    {
                        onFinished(PlayerCtrlEnum.AnimFinishStatus.GoNext);
                    }
                };
                // Makes the next RetryCoreGame play the respawn animation.
                isForceSpawnAnim = true;
                characterController.ElectrocuteCharacter(onCharStepTrapAnimFinished);
                isBlockBtns = true;
                ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(true);
                commandList.Clear();
            }
            else
            {
                // Normal step: only the animation runs here, and onFinished continues the chain.
                characterController.ControlCharacterByCommand(commandList[commandRunIndex], onFinished);
            }

            CommandPanelStructure mainPanel = commandManager.GetCommandPanelStructureFromPanelType(CommandManagerDetails.PanelType.MainPanel);
            CommandOperationModel.OperationStepDetails operationStepDetail = new CommandOperationModel.OperationStepDetails(commandRunIndex, mainPanel.GetCommandStructureChildList()[commandRunIndex].GetComponent<LCActionBlocksAnswer>(), CommandManagerDetails.PanelType.MainPanel);
            RunCommandManagerCommandsUi(operationStepDetail);

        }
    }

    /// <summary>
    /// Drives a run recursively: each call executes the command at commandRunIndex and passes
    /// onCharAnimFinished, which checks for the goal and otherwise calls RunCommandList again. The
    /// lambdas capture commandRunIndex itself, so the increment after ExecuteGameByCommand is what
    /// that later call sees; the call with index 0 runs command 0, bumps the captured index to 1,
    /// and the animation callback then runs command 1. When the index reaches Count, or the list
    /// has been cleared, the command manager is told the run is over.
    /// </summary>
    void RunCommandList(List<CommandDetails.CommandActions> commandList, int commandRunIndex)
    {

        // Result-panel handlers. Home and rescan record the attempt, log all trials as complete,
        // report to the server and clear the trials; replay records and logs but does not report.
        Action homeBtnAction = () =>
        {
            if (!isShowingSolution)
            {
                SaveCommandToList();
                SaveEntireTrialsToDb();
                SendQuestionAndEntireTrialToServer();
                resultTrials.Clear();
            }

            HomeBtnClick();
        };
        Action rePlayBtnAction = () =>
        {
            if (!isShowingSolution)
            {
                SaveCommandToList();
                SaveEntireTrialsToDb();
                resultTrials.Clear();
            }
            RetryCoreGame();
        };
        Action rescanBtnAction = () =>
        {
            if (!isShowingSolution)
            {
                SaveCommandToList();
                SaveEntireTrialsToDb();
                SendQuestionAndEntireTrialToServer();
                resultTrials.Clear();
            }
            StartOverGame();
        };
        // ResetBoardToInput runs while isShowingSolution is still false, so it clears the old run
        // list; the solution is then copied into toExecuteCommands and laid out as blocks before
        // the flag is set.
        Action viewSolutionBtnAction = () =>
        {
            ResetBoardToInput();

            commandManager.RemoveAllCommandsFromAllPanel();

            PrepareToShowSuggestedSolution();

            isShowingSolution = true;
            commandManager.SetStartButton(false);
        };
        Action<PlayerCtrlEnum.AnimFinishStatus> onCharWinAnimFinished = (PlayerCtrlEnum.AnimFinishStatus status) =>
        {
            if (isShowingSolution)
            {
                commandManager.FinishedRunAllCommands();
                print("~~~Solution Finished");
            }
            else
            {
                commandManager.SetStartButton(true);
                // Perfect means no longer than the solver's route: 7 commands against a 7-command
                // solution is perfect, 8 is not.
                bool isUserSolutionIsPerfect = inputCommands.Count <= suggestedSolutionCommandList.Count;

                resultPanelManager.InitAndShowResultPanal_Game3(isUserSolutionIsPerfect, inputCommands.Count, suggestedSolutionCommandList.Count,
                    homeBtnAction, rePlayBtnAction, rescanBtnAction, viewSolutionBtnAction);

                // Clearing and recursing sends the run to the end-of-list branch, which tells the
                // command manager the run has finished.
                commandList.Clear();
                RunCommandList(commandList, commandRunIndex);
            }

            isBlockBtns = false;
            ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(false);
        };
        Action<PlayerCtrlEnum.AnimFinishStatus> onCharAnimFinished = (PlayerCtrlEnum.AnimFinishStatus status) =>
        {
            // The goal is checked after every step, so reaching it ends the run even when commands
            // remain.
            if (CheckIfPlayerReachedGoal())
            {
                characterController.PlayerWin(onCharWinAnimFinished);
                Singleton<AudioManager>.Instance.PlayWinningAnimation();
                // Turned off and then on so the particle effect restarts even if it was already
                // active.
                ARBoardGameVFXManager.instance.thunderGoWinParticle.SetActive(false);
                ARBoardGameVFXManager.instance.thunderGoWinParticle.SetActive(true);

                if (!isShowingSolution)
                {
                    isBlockBtns = true;
                    ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(true);
                }
                else 
                {
                    commandUIManager.HideRunStopButton();
                    commandUIManager.ShowRunButton(true, true);
                }

            }
            else
            {
                RunCommandList(commandList, commandRunIndex);
            }
        };

        if (commandRunIndex < commandList.Count)
        {

            ExecuteGameByCommand(commandList, commandRunIndex, onCharAnimFinished);
            commandRunIndex++;
        }
        else
        {
            commandManager.FinishedRunAllCommands();
            print("~~~Character finished running all commands");
        }
    }

    /// <summary>
    /// The player's attempt runs on a copy of inputCommands, so failure handling that clears the
    /// run list leaves the recorded attempt untouched.
    /// </summary>
    void StartRunPlayerCommand()
    {
        canDragCmd = false;

        commandManager.ResetAndReadyToRunCommands();

        toExecuteCommands = new List<CommandDetails.CommandActions>(inputCommands);

        RunCommandList(toExecuteCommands, 0);
    }

    /// <summary>
    /// Loads the solution into the run list and the main panel without starting it;
    /// StartShowSuggestedSolution plays it when Run is pressed.
    /// </summary>
    void PrepareToShowSuggestedSolution()
    {
        canDragCmd = false;

        commandManager.ResetAndReadyToRunCommands();

        toExecuteCommands = new List<CommandDetails.CommandActions>(suggestedSolutionCommandList);

        SetCommandToPanel(toExecuteCommands);
    }

    /// <summary>
    /// Replays whatever toExecuteCommands holds, which in solution mode is the solution copied by
    /// PrepareToShowSuggestedSolution and kept by ResetBoardToInput.
    /// </summary>
    void StartShowSuggestedSolution()
    {
        canDragCmd = false;

        commandManager.ResetAndReadyToRunCommands();

        RunCommandList(toExecuteCommands, 0);
    }

    /// <summary>
    /// Fills the main panel only when it is empty, appending each block at the current child count
    /// so the blocks keep the list's order; a panel that already holds blocks is left as it is.
    /// </summary>
    void SetCommandToPanel(List<CommandDetails.CommandActions> commandActions)
    {
        if (commandActions == null)
        {
            return;
        }
        CommandPanelStructure mainPanel = commandManager.GetCommandPanelStructureFromPanelType(CommandManagerDetails.PanelType.MainPanel);
        if (mainPanel.GetAllLevelChildCount() > 0)
        {
            return;
        }
        foreach (CommandDetails.CommandActions actions in commandActions)
        {
            commandManager.CreateUserCommandActionAnswerBlock(actions, false, mainPanel, mainPanel.GetAllLevelChildCount());
        }
    }

    void BehaviourAfterPlayerAction()
    {

    }

    /// <summary>
    /// Looks at the first stored tracker on the character's current logical cell: an obstacle there
    /// means a trap and also blocks the in-game buttons, while any other tracker, or none, gives
    /// false.
    /// </summary>
    bool CheckIfPlayerWillStepTrap()
    {
        foreach (TrackerComponent trackerComponent in storedTrackerComponentList)
        {
            if (trackerComponent.position.position == characterController.GetCurrentPos().position)
            {
                if (trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Obstacle)
                {
                    isBlockBtns = true;
                    ThunderGoCoreGameUIManager.instance.inGameBlockButtonMask.SetActive(true);
                    print("~~~Character get electrocuted");
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Same first-match lookup, true only when the tracker on the character's cell is a goal card.
    /// </summary>
    bool CheckIfPlayerReachedGoal()
    {
        foreach (TrackerComponent trackerComponent in storedTrackerComponentList)
        {
            if (trackerComponent.position.position == characterController.GetCurrentPos().position)
            {
                if (trackerComponent.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal
                    || trackerComponent.trackerType == ARBoardVariable.TrackerType.ThunderGo_Goal)
                {
                    print("~~~Character reached Goal");
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the next Forward would leave the 7×7 board: facing Up on row 6, Right on column 6,
    /// Down on row 0 or Left on column 0; for example at (6,3) facing Right.
    /// </summary>
    bool CheckIfPlayerFacingDeadEnd()
    {

        bool isPlayerFaceTheDeadEnd = false;
        GameMapGeneralInfo.PlayerPositionAndDirection playerPosDir = characterController.GetCurrentPos();

        switch (playerPosDir.direction)
        {
            case GameMapGeneralInfo.Direction.Up:
                GameMapGeneralInfo.PlayerPositionAndDirection posDirUp = characterController.GetCurrentPos();
                if (posDirUp.position.y == GetNoOfGridInHeight() - 1)
                {
                    isPlayerFaceTheDeadEnd = true;
                }
                break;
            case GameMapGeneralInfo.Direction.Right:
                GameMapGeneralInfo.PlayerPositionAndDirection posDirRight = characterController.GetCurrentPos();
                if (posDirRight.position.x == GetNoOfGridInWidth() - 1)
                {
                    isPlayerFaceTheDeadEnd = true;
                }
                break;
            case GameMapGeneralInfo.Direction.Down:
                GameMapGeneralInfo.PlayerPositionAndDirection posDirDown = characterController.GetCurrentPos();
                if (posDirDown.position.y == 0)
                {
                    isPlayerFaceTheDeadEnd = true;
                }
                break;
            case GameMapGeneralInfo.Direction.Left:
                if (characterController.GetCurrentPos().position.x == 0)
                {
                    isPlayerFaceTheDeadEnd = true;
                }
                break;
        }
        return isPlayerFaceTheDeadEnd;
    }
    
    /// <summary>
    /// Shows the character model, aligns it with the board, clears the mover's local rotation and
    /// places it over the start tile at its current height. The controller is fetched last, and
    /// callers such as AddTrackerComponent use characterController only after this has run.
    /// </summary>
    void SetCharacterStartPos()
    {
        ARBoardGameVFXManager.instance.thunderGoCharacterModel.SetActive(true);
        ARBoardGameVFXManager.instance.thunderGoCharacterModel.transform.forward = boardTrackerTransform.forward;
        ARBoardGameVFXManager.instance.thunderGoSpacemanPosition.transform.localEulerAngles = Vector3.zero;
        ARBoardGameVFXManager.instance.thunderGoSpacemanPosition.transform.position = new Vector3(GetChildRefTransform(playerStartPos).position.x, ARBoardGameVFXManager.instance.thunderGoSpacemanPosition.transform.position.y, GetChildRefTransform(playerStartPos).position.z);

        characterController = ARBoardGameVFXManager.instance.thunderGoCharacterModel.GetComponent<ARBGPlayerController>();
    }
    #endregion

    /// <summary>
    /// Clears all panels and optionally shows the main panel, then after one frame sets the main
    /// panel's command limit and offers only Forward, RotateLeft and RotateRight; the Start button
    /// is left disabled.
    /// </summary>
    protected IEnumerator ResetCommandManagerAvailableAndPresetCommands(bool isShowMainPanel = true, Action onFinished = null, bool isControllStartBtn = true)
    {
        commandManager.RemoveAllCommandsFromAllPanel(isControllStartBtn);
        if (isShowMainPanel)
            commandManager.ShowMainPanel();
        yield return null;

        commandManager.SetCommandLimit(CommandManagerDetails.PanelType.MainPanel);

        List<CommandManagerDetails.CommandsAvailable> availableCommandList = new List<CommandManagerDetails.CommandsAvailable>()
        {
            new CommandManagerDetails.CommandsAvailable(CommandDetails.CommandActions.Forward),
            new CommandManagerDetails.CommandsAvailable(CommandDetails.CommandActions.RotateLeft),
            new CommandManagerDetails.CommandsAvailable(CommandDetails.CommandActions.RotateRight),
        };
        commandManager.ShowCommandsForLevel(availableCommandList);

        commandManager.SetStartButton(false);
        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Appends the current inputCommands as one trial, numbering blocks from 1 and giving the trial
    /// the next order number; with two trials stored the new one has order 3. The star, collectable
    /// and time fields are always 0.
    /// </summary>
    private void SaveCommandToList()
    {
        if (isShowingSolution) { return; }
        CommandManagerDetails.ResultTrialJSON result = new CommandManagerDetails.ResultTrialJSON();
        List<CommandManagerDetails.AnswerJSON> ans = new List<CommandManagerDetails.AnswerJSON>();
        for (int i = 0; i < inputCommands.Count; i++)
        {
            // Each answer holds 0, the block's 1-based position and the command's enum value as an
            // int.
            ans.Add(new CommandManagerDetails.AnswerJSON(0, i + 1, (int)inputCommands[i]));
        }

        result.answer = ans;
        result.starCollected = 0;
        result.collectablesCollected = 0;
        result.timeSpend = 0;
        result.order = resultTrials.trialsList.Count + 1;
        resultTrials.trialsList.Add(result);


    }

    /// <summary>
    /// Skips when nothing was recorded. Otherwise the whole trial list is serialized with
    /// JsonUtility and logged against dBRowId with the status string and the current time as a
    /// timestamp.
    /// </summary>
    private void SaveEntireTrialsToDb(bool isGameCompleted = true)
    {
        if(resultTrials.trialsList == null || resultTrials.trialsList.Count <=0) { return; }
        var trialsJson = JsonUtility.ToJson(resultTrials);
        EntireTrial data = new EntireTrial(AccountManager.instance.UserId, dBRowId.ToString(),
            sendEntireTrialsStatusDict[isGameCompleted], trialsJson.ToString(), string.Empty, Dallatix.Core.GameUtil.ConvertDateTimeToTimestampLong(DateTime.Now));

        APICallHandler.Instance.AddARBGEntireTrialLog(data);
    }

    /// <summary>
    /// Marks the question row solved first, then asks the account manager to send the results;
    /// onFinished runs whether the send succeeds or fails.
    /// </summary>
    private void SendQuestionAndEntireTrialToServer(Action onFinished = null)
    {
        List<int> rowIdList = new List<int>();
        rowIdList.Add(dBRowId);
        APICallHandler.Instance.UpdateARBGQuestionIsSolved(rowIdList, APICallHandler.GameProgessStatus.Solved);

        Action onSuccessed = () =>
        {
            if (onFinished != null)
                onFinished();
        };

        Action<AccountManager.ErrorType> onFailed = (AccountManager.ErrorType errorType) =>
        { print("~~~~~~Send ARBG data to server fail");
            if (onFinished != null)
                onFinished();
        };
        AccountManager.Instance.SendARBGResultToServer(onSuccessed, onFailed);
    }

    /// <summary>
    /// Rebuilds inputCommands from the main panel's blocks in panel order; each block must carry an
    /// LCActionBlocksAnswer.
    /// </summary>
    private void SetUserInputCommands()
    {
        CommandPanelStructure mainPanel = commandManager.GetCommandPanelStructureFromPanelType(CommandManagerDetails.PanelType.MainPanel);
        List<CommandStructureBase> commandStructBaseList = mainPanel.GetCommandStructureChildList();
        List<CommandDetails.CommandActions> commandActionsList = new List<CommandDetails.CommandActions>();
        foreach (CommandStructureBase commandBase in commandStructBaseList)
        {
            commandActionsList.Add(commandBase.gameObject.GetComponent<LCActionBlocksAnswer>().GetCommandAction());
        }
        inputCommands = commandActionsList;
    }

    private void RunCommandManagerCommandsUi(CommandOperationModel.OperationStepDetails operationStepDetail)
    {
        if (operationStepDetail == null) { return; }
        commandManager.RunCommand(operationStepDetail);
    }

    public bool GetCanDragCmd()
    {
        return canDragCmd;
    }

    public bool GetIsShowSolution()
    {
        return isShowingSolution;
    }

    /// <summary>
    /// True if any stored tracker has the given type.
    /// </summary>
    public bool GetIfStoredTrackerByType(ARBoardVariable.TrackerType trackerType) 
    {
        return storedTrackerComponentList.Find(item => item.trackerType == trackerType) != null;
    }
}
