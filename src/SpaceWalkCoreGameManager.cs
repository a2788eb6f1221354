/*
 * Drives one round of the board game, from scanning the board to playing the character along the
 * path. The scanner reports each card through AddTrackerComponent into storedTrackerComponentList,
 * and the confirm button appears once a start, a goal and a usable step are present.
 * ConfirmBtnClick runs StartCoreGame, which first fills four candidate paths from the start card
 * (SetStartPath and TryAddPath) and then picks one and turns it into commands
 * (SetCommandActionsList). RunTrackerList then plays those commands one per animation callback,
 * and PlayerReachedEndOfPathEvent reports the result. PrepareSuggestedSolution and
 * SetStoreTrackerCommponentToBoard switch the shared command list, counters and indices between
 * the suggested path and the scanned one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Other scripts reach this manager through the static instance, and many of its methods read the
/// shared ARBoardGameManager state to decide between the Playing and SuggestedSolution behaviour.
/// </summary>
public class SpaceWalkCoreGameManager : ARBoardCoreGameManagerBase {
    [Header("Space Walk")]
    public bool debugCodeEnable;

	//event
	public event Action<bool> PlayerReachedEndOfPathEvent;

    //board
    public GameObject blocksHolder;
    public Transform baseBlocks;

    /// <summary>
    /// Set in Awake, so it can only be used from other objects once this component has awakened.
    /// </summary>
    public static SpaceWalkCoreGameManager instance;

    /// <summary>
    /// Taken from the VFX manager in Start; playerController is read from this object when the
    /// board is confirmed.
    /// </summary>
    private GameObject Character;
    private ARBGPlayerController playerController;
    /// <summary>
    /// Index of the chosen path among the four start directions for the scanned board. It is kept
    /// so SetStoreTrackerCommponentToBoard can restore goingPath after the suggested solution has
    /// overwritten it.
    /// </summary>
    private int inputPathIndex = 0;

    /// <summary>
    /// Position of the next command that RunTrackerList will play. It is reset to 0 before every
    /// run and by RetryCoreGame.
    /// </summary>
    private int commandListIndex;
    /// <summary>
    /// Position in the tracker list of the card the character stands on. It advances only on
    /// Forward commands, because turns do not leave the card.
    /// </summary>
    private int goingTrackerListIndex;

    private int totalCommandNum;

    /// <summary>
    /// Footstep count of the chosen path, without the start and goal cards.
    /// </summary>
    private int longestFootstepNo;

    /// <summary>
    /// Index of the path currently in use, from 0 to 3. GetStartFacingDirection maps it to the
    /// character's starting facing.
    /// </summary>
    private int goingPath;
    private int totalFootstepNum;

    /// <summary>
    /// Footstep and command counts of the suggested solution, filled by SetSuggestedSolution.
    /// </summary>
    private int suggestedFootstepNo;
    private int suggestedCommandNo;
    /// <summary>
    /// True when the chosen path ends on the goal card. RunTrackerList reports this value when the
    /// commands run out.
    /// </summary>
    private bool hasGoal;

    /// <summary>
    /// Read by the move callback in RunTrackerList: while true, each finished animation starts the
    /// next command, and once false the callback resets the player instead.
    /// </summary>
    private bool isContinueCoreGame;
    public bool isShowingSuggestedSolution;

    /// <summary>
    /// Used instead of scanned cards when debugCodeEnable is set, as StartCoreGame shows.
    /// </summary>
    public List<TrackerComponent> debugTrackerComponent;

    /// <summary>
    /// Four candidate paths, one per direction leaving the start card. Each list begins with the
    /// start card and follows the chained cards in order.
    /// </summary>
    private List<TrackerComponent>[] allPathListArray;

    private List<TrackerComponent> suggestedSolutionTrackerOrderedList;
    private SolutionSet suggestedSolution;


    /// <summary>
    /// Every card reported by the scanner, in the order it was reported. Duplicates are not
    /// filtered.
    /// </summary>
    private List<TrackerComponent> storedTrackerComponentList = new List<TrackerComponent>();

    /// <summary>
    /// Commands currently played by RunTrackerList. It is either the same list object as
    /// inputCommandList or the suggested solution's list, so clearing it in ResetAll also clears
    /// the list it points to.
    /// </summary>
    private List<CommandDetails.CommandActions> toRunCommandList = new List<CommandDetails.CommandActions>();

    //these two list should be the same
    private List<TrackerComponent> inputToRunTrackerList = new List<TrackerComponent>();
    /// <summary>
    /// Commands built from inputToRunTrackerList, one Forward per card step plus any turns that
    /// SpaceWalkHelper inserts.
    /// </summary>
    private List<CommandDetails.CommandActions> inputCommandList = new List<CommandDetails.CommandActions>();


    /// <summary>
    /// Publishes the singleton before any Start runs, because Start of other objects may read it.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    void Start() {
        // One list per start direction. Their index i matches the direction value i + 1 used in
        // SetStartPath.
        allPathListArray = new List<TrackerComponent>[4];
        for (int i = 0; i < allPathListArray.Length; i++) {
            allPathListArray[i] = new List<TrackerComponent>();
        }
		Character = ARBoardGameVFXManager.instance.spaceWalkCharacterModel;
        SpaceWalkCoreGameUIManager.instance.InitText();
        // Subscribes to a static event, so the matching unsubscribe in OnDestroy is needed to stop
        // a destroyed manager from still being called.
        ImageTargetManager.BoardTrackerFoundEvent += OnBoardTrackerFound;

    }


    void OnDestroy()
    {
        ImageTargetManager.BoardTrackerFoundEvent -= OnBoardTrackerFound;
    }


    /// <summary>
    /// The board is a 4 by 4 grid with no gaps. GetChildRefTransform relies on this width.
    /// </summary>
    public override int GetNoOfGridInWidth() {
        return 4;
    }
    public override int GetNoOfGridInHeight() {
        return 4;
    }

    public override bool GetHaveWidthGap() {
        return false;
    }
    public override float GetDetermineHalfWidthBorder() {
        return 0.5f;
    }

    public override bool GetHaveHeightGap() {
        return false;
    }
    public override float GetDetermineHalfHeightBorder() {
        return 0.5f;
    }


    public override void InitAllText()
    {
    }


    /// <summary>
    /// Puts the game back to mode selection: scanning stops, the tracker state is reset, and the
    /// instruction, end panel and command block UI are cleared.
    /// </summary>
    public override void InitGameFlow()
    {
        ImageTargetManager.instance.Scan(false);
        ImageTargetManager.instance.Reset();

        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectingGameMode);

        EndGamePanelManager.instance.IniUI();
        ARBoardGameVFXManager.instance.IniGame();
        ARBGInstructionCanvasManager.instance.HideScanBoard(false);
		ARBGInstructionCanvasManager.instance.HideZoomCard(false);
		ARBGInstructionCanvasManager.instance.HideBackground();
		ARBoardGameUIManager.instance.IniUI();
        ARBGCommandManager.instance.ClearCommandActionAnswerBlock();
    }


    /// <summary>
    /// Restarts scanning for a new board. The state becomes SelectedGameMode first and is moved on
    /// to Scanning only when the board target is already visible; otherwise OnBoardTrackerFound
    /// does that later.
    /// </summary>
    public override void StartOverGame()
    {
        ImageTargetManager.instance.Scan(false);
        ImageTargetManager.instance.Reset();

        ARBoardGameUIManager.instance.StartOverUI();

		ARBGInstructionCanvasManager.instance.isToShowInstruction = true;

		if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Scanning ||
			ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode)
		{
			ARBGInstructionCanvasManager.instance.ShowScanBoard();
		}

		// set this to SelectedGameMode for now, set it to Scanning after finish the scanning input
		ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectedGameMode);

        // With the board already in view no new found event may arrive, so scanning is started
        // here directly.
        if (ImageTargetManager.IsBoardTrackerFound) {
            ImageTargetManager.instance.Scan(true);
            ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Scanning);
        }

        ResetAll();
        ARBoardGameVFXManager.instance.StartOverGame();

        ARBoardGameVFXManager.instance.HideSpaceWalkBoardVFX();
        ARBGCommandManager.instance.ClearCommandActionAnswerBlock();
    }


    public override Transform GetChildRefTransform(Position position) {
        // Row-major lookup into the base block children. For example, position (2,1) gives index 2
        // + 1 * 4 = 6.
        int index = position.x + (position.y * GetNoOfGridInWidth());
        return baseBlocks.GetChild(index);
    }


    public override void ResetGame()
    {
        ResetAll();
    }

    #region ============ Button Settings ============

    /// <summary>
    /// In the suggested solution view, back returns to the end panel; anywhere else it goes home.
    /// </summary>
    public void OnBackBtnClick()
    {
        if(ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution){
            EndGamePanelManager.instance.ReshowEndGamePanel();
        }else{
            HomeBtnClick();
        }
        // The state is read after HomeBtnClick has run ARBoardGameManager.IniGame, so this log
        // depends on the state that call leaves behind.
        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Playing)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Scan_Quit");
        }
        
    }

    public void OnOptionBtnClick()
    {
        ARBoardGameUIManager.instance.ToggleOptionPanel();
    }

    /// <summary>
    /// The state used for the log is read after StartOverGame has reset it.
    /// </summary>
    public void OnOptioPanelRetrytBtnClick()
    {
        StartOverGame();

        ARBoardGameUIManager.instance.HideOptionPanel();

        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Playing)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_InGame_Rescan");
        }
        else if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_ViewSolution_Rescan");
        } 
    }

    public void OnOptionPanelQuitBtnClick()
    {
        // Show home when pressed quit button on optio panel
        ImageTargetManager.instance.Scan(false);
        ImageTargetManager.instance.DisableVuforiaARCamera();

        ARBoardGameManager.instance.IniGame();
		ARBGInstructionCanvasManager.instance.HideBottomMessage();
        ARBoardGameUIManager.instance.backButton.SetActive(false);

        ResetGame();

        ARBoardGameVFXManager.instance.spaceWalkBoardModel.SetActive(false);

        ARBoardGameVFXManager.instance.HideSpaceWalkBoardVFX();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_InGame_Quit");
    }


    public void OnHelpBtnClick()
    {
        if (!ImageTargetManager.IsBoardTrackerFound)
        {
            ARBGInstructionCanvasManager.instance.ShowScanBoard();
        }
        else
        {
			ARBGInstructionCanvasManager.instance.ShowZoomCard();
        }


        if(ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpaceWalk)
        {
			Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Scan_Help");
        }
         
    }

    public void OnConfirmBtnClick()
    {
        ConfirmBtnClick();
    }

    /// <summary>
    /// Plays either the scanned path or the suggested path, depending on the current game state,
    /// and then swaps Run for Stop and shows the command panel.
    /// </summary>
    public void OnCoreGameRunBtnClick() {

        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Playing) {
            RunTrackerList(inputToRunTrackerList, toRunCommandList);

            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_InGame_Run");

        } else if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution) {
			// Stopping first resets the character, the footstep models and both indices, so the
			// suggested path replays from its start. toRunCommandList here holds the commands set
			// by PrepareSuggestedSolution.
			OnCoreGameStopBtnClick();
            RunTrackerList(GetSuggestedSolutionTrackerOrderedList(), toRunCommandList);
           
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_ViewSolution_Run");
        }

        ARBoardGameUIManager.instance.HideCoreGameRunBtn();
        ARBoardGameUIManager.instance.ShowCoreGameStopBtn();
		ARBoardGameUIManager.instance.FadeInCommandPanel();
    }

    /// <summary>
    /// Cancels a run in progress, clears the shown command blocks and resets the counter to 0, then
    /// makes the command panel visible again.
    /// </summary>
    public void OnCoreGameStopBtnClick(){

        ARBoardGameUIManager.instance.HideCoreGameStopBtn();
        ARBoardGameUIManager.instance.ShowCoreGameRunBtn();

        ARBoardGameUIManager.instance.SetCommandPanelCounterText(0); // restore the counter
        // Sets isContinueCoreGame to false, so the animation callback still pending from
        // RunTrackerList returns the player to the start instead of playing the next command.
        RetryCoreGame();
        ARBGCommandManager.instance.ClearCommandActionAnswerBlock();
		if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Playing ||
			ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution)
        {
			ARBoardGameUIManager.instance.ShowCommandPanelObject();
        }

        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Playing)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_InGame_Stop");
        } else if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_ViewSolution_Stop");
        }
    }


    public void OnCoreGameRetryBtnClick() {
        StartOverGame();
        ARBoardGameUIManager.instance.HideOptionPanel();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_InGame_Rescan");
    }

	public void OnShowCommandPanelBtnClick()
    {
		ARBoardGameUIManager.instance.ToggleCommandPanel();
    }

    public void OnDialogNextBtnClick() {
        DialogBtnLogic();
    }



    public void HomeBtnClick()
    {
        ImageTargetManager.instance.Scan(false);
        ImageTargetManager.instance.DisableVuforiaARCamera();

        ARBoardGameManager.instance.IniGame();

        ResetGame();

        ARBoardGameVFXManager.instance.spaceWalkBoardModel.SetActive(false);

        ARBoardGameVFXManager.instance.HideSpaceWalkBoardVFX();

		ARBoardGameUIManager.instance.backButton.SetActive(false);

        ARBGInstructionCanvasManager.instance.HideBottomMessage();

        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution) {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_ViewSolution_Quit");
        }
    }

    #endregion




    #region Core game logic


    /// <summary>
    /// Handles the board target event. In SelectedGameMode it starts scanning; while Scanning it
    /// shows or hides the board and the confirm button to match whether the board is currently
    /// tracked.
    /// </summary>
    void OnBoardTrackerFound()
    {

        if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpaceWalk)
        {
            // SelectedGameMode is what StartOverGame leaves when the board was not yet visible, so
            // this is where the state is moved on to Scanning.
            if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode)
            {
                ImageTargetManager.instance.Scan(true);
                // need this since at this state, it will be the one after hide back ground
                ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Scanning);

            }
            else if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Scanning)
            {
                // The event is also raised when tracking is lost, so the flag is checked again
                // here.
                if (ImageTargetManager.IsBoardTrackerFound )
                {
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

        print("IsBoardFound: " + ImageTargetManager.IsBoardTrackerFound);
    }


    /// <summary>
    /// Locks in the scanned board and starts play. Scanning stops first, so no more cards are added
    /// while paths are built.
    /// </summary>
    public void ConfirmBtnClick() {
        

        ImageTargetManager.instance.Scan(false);
        boardTrackerTransform.gameObject.SetActive(true);
        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Playing);

        ARBoardGameUIManager.instance.ShowPlayCoreGameUI();

        // Must run before the footstep swaps and InitPlayer, because it fills
        // inputToRunTrackerList and goingPath, which they read.
        StartCoreGame();

        // Cards outside the chosen path get the not-chained model, and cards on it get the
        // not-stepped model.
        SwapNotGoingToUseFootstep();
        SwapToAnimatedFootstep();
        Action onDelayPlayerCallBack;
        // The callback reads the playerController field when it runs; the field is assigned a few
        // lines below.
        onDelayPlayerCallBack = delegate () {
            Character.SetActive(true);
            playerController.ShowPlayer();
        };
        ARBoardGameVFXManager.instance.ShowSpaceWalkPlayCoreGameVFX(onDelayPlayerCallBack);
        playerController = Character.GetComponent<ARBGPlayerController>();

		// The character starts on the start card, facing the direction of the chosen path.
		GameMapGeneralInfo.PlayerPositionAndDirection startPlayerPositionAndDirection = new GameMapGeneralInfo.PlayerPositionAndDirection(GetStartingTrackerPosition(), GetStartFacingDirection());
        playerController.InitPlayer(null, 0, startPlayerPositionAndDirection, true, 0);

		ARBGInstructionCanvasManager.instance.HideScanBoard(false);
		ARBGInstructionCanvasManager.instance.HideZoomCard(false);
		ARBGInstructionCanvasManager.instance.HideBackground();

        // Counter sign change here
        ARBoardGameUIManager.instance.SetCoreGameRunBtnText(totalFootstepNum);


        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Scan_Next");
    }


    public void DialogBtnLogic()
    {
        ARBoardGameUIManager.instance.ShowCoreGameStopBtn();
    }

    /// <summary>
    /// Builds the playable state from the stored cards. The order matters: paths first, then the
    /// chosen path's commands, then the counts from those commands and cards, and the suggested
    /// solution last.
    /// </summary>
    public void StartCoreGame() {
        if (debugCodeEnable) {
            // This assigns the same list object, so later scanner additions also change
            // debugTrackerComponent.
            storedTrackerComponentList = debugTrackerComponent;

            foreach (TrackerComponent trackerComponent in storedTrackerComponentList) {
                ARBoardGameVFXManager.instance.SpawnIndicator(trackerComponent.position, trackerComponent.trackerType, false);
            }
        }


        hasGoal = false;
        isContinueCoreGame = true;
        isShowingSuggestedSolution = false;

        // Requires a start card; without one, the path lists stay empty.
        SetStartPath();
        SetCommandActionsList();
        CalculateTotalCommandNum();
        CalculateTotalFootstepNum();
        SetSuggestedSolution();

        commandListIndex = 0;
        goingTrackerListIndex = 0;
    }

    /// <summary>
    /// Returns the character to its start and restores the footstep models of whichever path was
    /// being played, so the next run begins clean.
    /// </summary>
    public void RetryCoreGame() {

        // Set before the animations are stopped, so any callback they fire takes the reset branch.
        isContinueCoreGame = false;
        playerController.StopCharacterAllAnim();
        playerController.SetPlayerToInitPos();

        ARBoardGameVFXManager.instance.HideSpaceWalkWinParticle();

        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution) {
            ResetGoingPathFootstepModel(suggestedSolutionTrackerOrderedList);
        } else {
            ResetGoingPathFootstepModel(inputToRunTrackerList);
        }
        commandListIndex = 0;
        goingTrackerListIndex = 0;
    }


    /// <summary>
    /// Rebuilds the play UI for the suggested view and places the character at the start, facing
    /// the direction of goingPath.
    /// </summary>
    public void ViewSuggestedSolution() {
        ARBoardGameUIManager.instance.StartOverUI();
        ARBGCommandManager.instance.ClearCommandActionAnswerBlock();
        ARBoardGameUIManager.instance.ShowPlayCoreGameUI();
        // add the thing again here
        GameMapGeneralInfo.PlayerPositionAndDirection startPlayerPositionAndDirection = new GameMapGeneralInfo.PlayerPositionAndDirection(GetStartingTrackerPosition(), GetStartFacingDirection());
        playerController.InitPlayer(null, 0, startPlayerPositionAndDirection, true, 0);
        ARBoardGameUIManager.instance.SetCoreGameRunBtnText(totalFootstepNum);
    }


    /// <summary>
    /// Records every card the scanner reports and rechecks the confirm button after each one.
    /// trackerId is not kept.
    /// </summary>
    public override void AddTrackerComponent(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection position, int trackerId) {
        storedTrackerComponentList.Add(new TrackerComponent(trackerType, position));

        CheckAndShowConfirmButton();
    }


    /// <summary>
    /// Shows the confirm button only when a start, a goal and at least one footstep card are
    /// stored. A start directly beside the goal also counts, since that path needs no footstep.
    /// </summary>
    public void CheckAndShowConfirmButton()
    {
        bool startingPointDetected = false;
        bool goalDetected = false;
        bool movableTrackerDetected = false;

        Position startingTrackerPos = null;
        Position goalTrackerPos = null;

        foreach (TrackerComponent component in storedTrackerComponentList)
        {
            switch (component.trackerType)
            {
                case ARBoardVariable.TrackerType.SpaceWalk_Starting:
                    startingPointDetected = true;
                    startingTrackerPos = component.position.position;
                    break;
                case ARBoardVariable.TrackerType.SpaceWalk_Goal:
                    goalDetected = true;
                    goalTrackerPos = component.position.position;
                    break;
                case ARBoardVariable.TrackerType.SpaceWalk_Footstep:
                    movableTrackerDetected = true;
                    break;
            }
        }

        // The positions are checked for null so the adjacency test cannot dereference a missing
        // position.
        if (startingPointDetected) {
            if (goalDetected && startingTrackerPos != null && goalTrackerPos != null) {
                // Adjacent means same column with rows one apart, or same row with columns one
                // apart. For example, start (1,2) and goal (1,3) pass, while (1,2) and (2,3) do
                // not.
                if ((startingTrackerPos.x == goalTrackerPos.x && Mathf.Abs(startingTrackerPos.y - goalTrackerPos.y) == 1) ||
                    (startingTrackerPos.y == goalTrackerPos.y && Mathf.Abs(startingTrackerPos.x - goalTrackerPos.x) == 1))
                {
                    movableTrackerDetected = true;
                }
            }
        }

        // Any missing card hides the button again, so removing a card withdraws the confirm
        // option.
        if (startingPointDetected && goalDetected && movableTrackerDetected)
        {
            ARBoardGameUIManager.instance.ShowConfirmButton();
            ARBoardGameUIManager.instance.PlayConfirmBtnScalingAnim();
        }
        else
        {
            ARBoardGameUIManager.instance.HideConfirmButton();
        }
    }

    /// <summary>
    /// set the path command list, toRunCommandList = to this list. By default (0,0) will be the path Up.
    /// </summary>
    void SetCommandActionsList() {
        // find whether there are path which has goal. Calculate the input path index
        bool hasGoal = false;
        // This local hasGoal shadows the field until it is copied across below.
        // suggestedFootstepNum tracks the best path that has no goal.
        int suggestedFootstepNum = 0;
        longestFootstepNo = 0;
        // Each path list must hold at least the start card; SetStartPath guarantees this unless no
        // start card was found.
        for (int i = 0; i < allPathListArray.Length; i++) {
            // TryAddPath stops after adding the goal, so a goal can only be the last item of a
            // path.
            if (allPathListArray[i][allPathListArray[i].Count - 1].trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal) { // if goal is the last on that path, it means goal exist
                // This compares footstep counts, count minus 2, and the first goal path is always
                // taken. For example, path 0 with [start, f, f, f, goal] gives 3 at index 0, then
                // path 1 with [start, f, f, goal] gives 2, which is not more than 3, so path 0
                // stays.
                if (!hasGoal || allPathListArray[i].Count - 2 > longestFootstepNo) { // the first path with goal which calculate the longest command num will be run
                    hasGoal = true;
                    longestFootstepNo = allPathListArray[i].Count - 2; // minus starting and goal tracker
                    inputPathIndex = i;
                    goingPath = inputPathIndex;
                }
            } else if (!hasGoal && allPathListArray[i].Count > suggestedFootstepNum) { //no goal, count footstep to see which will show the biggest footstep
                suggestedFootstepNum = allPathListArray[i].Count - 1; 
                inputPathIndex = i;
                goingPath = inputPathIndex;
            }
        }

        //make sure longestFootstepNo is correct no matter hasGoal is true or not
        if (!hasGoal) {
            // Without a goal path, the footstep count falls back to the longest path's value. For
            // example, [start, f] gives 1.
            longestFootstepNo = suggestedFootstepNum;
        }

        // The field is written only here during path building, and RunTrackerList and
        // GetIfPathHasGoal read it.
        this.hasGoal = hasGoal;

        // A copy of the chosen path list, so clearing allPathListArray in ResetAll does not empty
        // it.
        inputToRunTrackerList = new List<TrackerComponent>(allPathListArray[goingPath]);
        inputCommandList = SpaceWalkHelper.GetCommandActionsList(inputToRunTrackerList);
        // The same list object is shared, so the run plays the player's own commands until
        // PrepareSuggestedSolution replaces it.
        toRunCommandList = inputCommandList;
    }


    /// <summary>
    /// Sets the start paths. Add the starting tracker component. Then try to add all paths
    /// </summary>
    private void SetStartPath() {
        // Four passes, one per start direction. Each list gets the start card, then whatever chain
        // leaves the start in direction value i + 1.
        for (int i = 0; i < 4; i++) {
            TrackerComponent startComponent = GetStartingTrackerComponent();

            // Logging and returning here leaves the remaining path lists empty.
            if (startComponent == null) {
                Debug.LogError("startingTracker should not be null. Please check.");
				return;
            }

            // The start card is looked up again here; this returns the same first start card as
            // startComponent, because nothing changed in between.
            allPathListArray[i].Add(GetStartingTrackerComponent());

            // The cast turns index 0 to 3 into direction values 1 to 4. GetStartFacingDirection
            // maps an index back the same way.
            TryAddPath(startComponent.position.position, (GameMapGeneralInfo.Direction)(i + 1), allPathListArray[i]);
        }
    }


    /// <summary>
    /// Checks the starting tracker component's neighbor, if it has tracker, add it to collToStore(coll to store path).
    /// If it is goal tacker, add it and stop (means no more path)
    /// If it is movable, continue search other path in that movable tracker in that direction
    /// </summary>
    /// <param name="position">Position of starting tracker</param>
    /// <param name="direction">direction to go, having 4 possible value</param>
    /// <param name="collToStore">Collecton to store </param>
    private void TryAddPath(Position position, GameMapGeneralInfo.Direction direction, List<TrackerComponent> collToStore) {
        // A null neighbour means the step would leave the board, which ends the chain.
        Position posToCheck = SpaceWalkHelper.GetNeighborPosition(position, direction);

        // A missing card at the neighbour also ends the chain, so a gap stops the path.
        if (posToCheck != null) {
            TrackerComponent trackerToAdd = GetStoredTrackerComponent(posToCheck);

            if (trackerToAdd != null) {
                // Stops cycles: a card already in this path, including the start, is never added
                // twice.
                if (collToStore.Contains(trackerToAdd)) { // handle there may be a path chain back to itself
                    return;
                }

                //add the target after checking path chain back to itself
                if (collToStore.Contains(GetGoalTrackerComponent())) { //prevent the goal to be the point to other direction , since goal dun have direction
                    return;
                }

                // The next card's own direction decides the following step, so the path turns
                // wherever a footstep card is rotated.
                collToStore.Add(trackerToAdd);

                // deal with movable
                SetPathChain(trackerToAdd.position.position, trackerToAdd.position.direction, collToStore);

            }
        }


    }


    /// <summary>
    /// Keep finding path chain
    /// </summary>
    private void SetPathChain(Position position, GameMapGeneralInfo.Direction direction, List<TrackerComponent> collToStore) {
        // The recursion depth is bounded by the number of stored cards, since each step adds a new
        // card or returns.
        TryAddPath(position, direction, collToStore);

    }


    public List<TrackerComponent> GetGoingPathTrackerList() {
        return inputToRunTrackerList;
    }

    /// <summary>
    /// Puts every card of the given path back to the not-stepped model, undoing the stepped marks
    /// that RunTrackerList made.
    /// </summary>
    public void ResetGoingPathFootstepModel(List<TrackerComponent> pathTrackerList) {
        foreach (TrackerComponent trackerComponent in pathTrackerList) {
            ARBoardGameVFXManager.instance.SwapFootstepIndicator(trackerComponent.trackerType, trackerComponent.position, ARBoardGameVFXManager.TrackerModelType.SpaceWalk_Footstep_NotStepped);
        }
    }


	public void ShowHelpButton()
	{
        ARBoardGameUIManager.instance.ShowHelpButton();
	}

	public void HideHelpButton(Animator animator)
	{
		ARBoardGameUIManager.instance.HideHelpButton(animator);
	}

    public void ShowCoreGameRunBtn()
    {
        ARBoardGameUIManager.instance.ShowCoreGameRunBtn();
		ARBoardGameUIManager.instance.PlayCoreGameRunBtnAnim();
    }

    public void ShowCommandPanelObject()
    {
		ARBoardGameUIManager.instance.ShowCommandPanelObject();
    }

    public bool GetIfPathHasGoal() {
        return hasGoal;
    }


    /// <summary>
    /// Runs the tracker list. start fro the start pos, run to end
    /// </summary>
    /// <param name="trackerList">Tracker list.</param>
    public void RunTrackerList(List<TrackerComponent> trackerList, List<CommandDetails.CommandActions> toRunCmds) {

        // Passed to the player controller, which calls it when the command's animation finishes.
        // This makes RunTrackerList run one command per call, chained by callbacks.
        Action<PlayerCtrlEnum.AnimFinishStatus> moveOnCallback = delegate (PlayerCtrlEnum.AnimFinishStatus animFinishStatus) {
            // The status argument is ignored; only isContinueCoreGame decides between continuing
            // and resetting.
            if (isContinueCoreGame) {
                RunTrackerList(trackerList, toRunCmds);
            } else {
                playerController.SetPlayerToInitPos();
            }
        };

        // Every call sets this back to true, so a stop only takes effect through a callback that
        // arrives before the next run starts.
        isContinueCoreGame = true;

        // One command per call. For example, with [Forward, Right, Forward] the calls play indices
        // 0, 1 and 2, and the fourth call reaches the end branch.
        if (commandListIndex < toRunCmds.Count) {
            ARBGCommandManager.instance.CreateCommandActionAnswerBlock(toRunCmds[commandListIndex]);
            ARBoardGameUIManager.instance.SetCommandPanelCounterText(commandListIndex + 1);

            // The block for the previous command is dimmed, so only the current one stays
            // highlighted.
            if (commandListIndex >= 1) {
                ARBGCommandManager.instance.DimCommandBlock(commandListIndex - 1);
            }
            playerController.PlayCommand(toRunCmds[commandListIndex], moveOnCallback);
            StartCoroutine(ARBoardGameUIManager.instance.SetCommandScrollRectToBottomCoroutine());


            // goingTrackerListIndex points at the card the character is leaving. Turns keep it in
            // place, so the tracker list must hold one more card than there are Forward commands.
            TrackerComponent trackerComponent = trackerList[goingTrackerListIndex];

            // Only a Forward leaves a card, so only then is the card marked as stepped and the
            // index moved on.
            if(toRunCmds[commandListIndex] == CommandDetails.CommandActions.Forward) {
                ARBoardGameVFXManager.instance.SwapFootstepIndicator(trackerComponent.trackerType, trackerComponent.position, ARBoardGameVFXManager.TrackerModelType.SpaceWalk_Footstep_Stepped);
                goingTrackerListIndex ++;
            }

            // The index is advanced after PlayCommand has started, so the callback's next call
            // reads the following command.
            commandListIndex++;
        } else {
            // Both outcomes are reported through the event; the win sound plays only when the path
            // ends on the goal.
            if (hasGoal) {
				// use Sound from Audio Manager
				Singleton<AudioManager>.Instance.PlayWinningAnimation ();
            } else if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Playing) {
                //fail
            }
            // Subscribers get hasGoal, so a path that ends short of the goal is reported as false.
            if(PlayerReachedEndOfPathEvent != null){
                PlayerReachedEndOfPathEvent(hasGoal);
            }
        }

    }

    /// <summary>
    /// Based on the path selected, e.g pathListIndex , get the direction of the path. 
    /// </summary>
    /// <returns>The path direction.</returns>
    public GameMapGeneralInfo.Direction GetStartFacingDirection() {
        // This is the inverse of the (i + 1) direction cast in SetStartPath. For example,
        // goingPath 1 gives Right, and any value outside 0 to 3 falls back to Up.
        switch (goingPath) {
            case 0:
                return GameMapGeneralInfo.Direction.Up;
            case 1:
                return GameMapGeneralInfo.Direction.Right;
            case 2:
                return GameMapGeneralInfo.Direction.Down;
            case 3:
                return GameMapGeneralInfo.Direction.Left;
            default:
                return GameMapGeneralInfo.Direction.Up;
        }
    }


    void CalculateTotalCommandNum() {
        totalCommandNum = toRunCommandList.Count;
    }

    public int GetTotalCommandNum() {
        return totalCommandNum;
    }


    /// <summary>
    /// Counts every stored card that is not the start or the goal, whether or not it lies on the
    /// chosen path, so duplicate reports are counted again.
    /// </summary>
    void CalculateTotalFootstepNum() {
        totalFootstepNum = 0;
        foreach (TrackerComponent component in storedTrackerComponentList) {
            if (component.trackerType != ARBoardVariable.TrackerType.SpaceWalk_Starting &&
                component.trackerType != ARBoardVariable.TrackerType.SpaceWalk_Goal) {
                totalFootstepNum++;
            }
        }
    }



    /// <summary>
    /// Cards are compared by reference with Contains, so this works because inputToRunTrackerList
    /// holds the same objects that are stored.
    /// </summary>
    public void SwapNotGoingToUseFootstep() {
        foreach (TrackerComponent component in storedTrackerComponentList) {
            if (!inputToRunTrackerList.Contains(component)) {
                ARBoardGameVFXManager.instance.SwapFootstepIndicator(component.trackerType, component.position, ARBoardGameVFXManager.TrackerModelType.SpaceWalk_Footstep_NotChained);

            }
        }
    }

    /// <summary>
    /// Cards that are on the chosen path, including the start and goal, are given the not-stepped
    /// footstep model.
    /// </summary>
    public void SwapToAnimatedFootstep() {
        foreach (TrackerComponent component in storedTrackerComponentList) {
            if (inputToRunTrackerList.Contains(component)) {
                ARBoardGameVFXManager.instance.SwapFootstepIndicator(component.trackerType, component.position, ARBoardGameVFXManager.TrackerModelType.SpaceWalk_Footstep_NotStepped);

            }
        }
    }



    public List<TrackerComponent> GetSuggestedSolutionTrackerOrderedList() {
        return suggestedSolutionTrackerOrderedList;
    }

    public int GetTotalFootstepNum() {
        return totalFootstepNum;
    }

    public int GetSuggestedFootstepNum() {
        return suggestedFootstepNo;
    }

    public int GetSuggestedCommandNum() {
        return suggestedCommandNo;
    }


    /// <summary>
    /// clear ALL
    /// </summary>
    public void ResetAll() {
        // Clearing this list also clears whichever list it shares, either inputCommandList or the
        // suggested command list.
        if (toRunCommandList != null) {
            toRunCommandList.Clear();
        }
        ResetNums();
        inputPathIndex = 0;
        // The path lists must be emptied before the next StartCoreGame, because SetStartPath only
        // appends.
        foreach (List<TrackerComponent> component in allPathListArray) {
            component.Clear();
        }
        storedTrackerComponentList.Clear();

        inputToRunTrackerList.Clear();
    }


    void ResetNums() {
        totalCommandNum = 0;
        longestFootstepNo = 0;
        goingPath = 0;
        totalFootstepNum = 0;
    }



    public void PrepareSuggestedSolution() {
        // A path needs at least the start card and one more card to give a first direction.
        if (suggestedSolutionTrackerOrderedList == null || suggestedSolutionTrackerOrderedList.Count < 2) {
            return;
        }

        // The counters are reset before the suggested values replace them, so an early return
        // below leaves them at zero.
        ResetNums();

        //to find out the direction per its command, it will be Forward eventually
        goingPath = (int)SpaceWalkHelper.GetNeighborDirection(suggestedSolutionTrackerOrderedList[0].position.position, suggestedSolutionTrackerOrderedList[1].position.position) - 1;

        // The direction value minus 1 gives a path index, so a direction value of 0 gives a
        // negative index and stops here. For example, a value of 2 gives goingPath 1, which
        // GetStartFacingDirection maps to Right.
        if (goingPath < 0) {
            return;
        }

        // The placed indicators are rebuilt from the suggested path only, so scanned cards off
        // that path disappear from view.
        ARBoardGameVFXManager.instance.DestroyPlacedIndicator();
        foreach (TrackerComponent component in suggestedSolutionTrackerOrderedList) {
            ARBoardGameVFXManager.instance.SpawnIndicator(component.position, component.trackerType, true);
        }
        ARBoardGameVFXManager.instance.AnimateGoalVFX();

        // This replaces only the reference; inputCommandList keeps the player's commands for
        // SetStoreTrackerCommponentToBoard to restore.
        toRunCommandList = SpaceWalkHelper.GetCommandActionsList(suggestedSolutionTrackerOrderedList);

        // a hack to set it here, because when run the suggested solution, this number get reset here, not in the set suggstedSolution
        longestFootstepNo = suggestedSolutionTrackerOrderedList.Count - 2; // -2 to remove starting and goal tracker
        // For example, a suggested list of [start, f, f, goal] gives 4 - 2 = 2 footsteps, and
        // totalFootstepNum is given the same value.
        totalFootstepNum = longestFootstepNo;

        totalCommandNum = toRunCommandList.Count;

        commandListIndex = 0;
        goingTrackerListIndex = 0;
    }


    void SetSuggestedSolution() {

        // Requires both a start and a goal card, because their positions are read directly.
        suggestedSolution = SolutionSet.FindBestSolutionForGame1(GetStartingTrackerComponent().position.position, GetGoalTrackerComponent().position.position);
        suggestedSolutionTrackerOrderedList = suggestedSolution.GetSolutionTrackerList();
        suggestedFootstepNo = suggestedSolutionTrackerOrderedList.Count - 2; // -2 to remove starting and goal tracker
        suggestedCommandNo = suggestedSolution.GetSolutionCmdList().Count;
    }



    /// <summary>
    /// return the starting tracker component. Means the starting tracker component should exist before or the command will never be generated.
    /// </summary>
    /// <returns>The starting tracker component.</returns>
    public TrackerComponent GetStartingTrackerComponent() {
        // In the suggested view the search uses the suggested list, so the character starts where
        // that solution starts.
        List<TrackerComponent> target = storedTrackerComponentList;
        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution) {
            target = suggestedSolutionTrackerOrderedList;
        }

        foreach (TrackerComponent component in target) {
            if (component.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting) {
                return component;
            }
        }

        return null;
    }

    /// <summary>
    /// return starting pos
    /// </summary>
    public Position GetStartingTrackerPosition() {
        TrackerComponent component = GetStartingTrackerComponent();
        if (component != null) {
            return component.position.position;
        }
        return null;
    }


    public TrackerComponent GetGoalTrackerComponent() {
        List<TrackerComponent> target = storedTrackerComponentList;
        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SuggestedSolution) {
            target = suggestedSolutionTrackerOrderedList;
        }

        foreach (TrackerComponent component in target) {
            if (component.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal) {
                return component;
            }
        }
        return null;
    }

    public TrackerComponent GetStoredTrackerComponent(Position positionToCheck) {
        foreach (TrackerComponent component in storedTrackerComponentList) {
            // Returns the first stored card whose position compares equal with ==. With duplicate
            // reports, later entries for the same square are never found.
            if (component.position.position == positionToCheck) {
                return component;
            }
        }

        return null;
    }

    /// <summary>
    /// True when at least one stored card has the given type.
    /// </summary>
    public bool GetIfStoredTrackerByType(ARBoardVariable.TrackerType trackerType) {

        return storedTrackerComponentList.Find(item => item.trackerType == trackerType) != null;
    }


    /// <summary>
    /// Switches the board back from the suggested solution to the player's scanned cards, and
    /// restores their commands, path index, player start and counters.
    /// </summary>
    public void SetStoreTrackerCommponentToBoard() {
        ResetNums();
        ARBoardGameVFXManager.instance.DestroyPlacedIndicator();
        foreach (TrackerComponent component in storedTrackerComponentList) {
            if (inputToRunTrackerList.Contains(component)) {
                ARBoardGameVFXManager.instance.SpawnIndicator(component.position, component.trackerType, true);
            } else {
                ARBoardGameVFXManager.instance.SwapFootstepIndicator(component.trackerType, component.position, ARBoardGameVFXManager.TrackerModelType.SpaceWalk_Footstep_NotChained);
            }
        }
        ARBoardGameVFXManager.instance.AnimateGoalVFX();

        // This restores the shared reference, so running again plays the player's own commands.
        toRunCommandList = inputCommandList;
        goingPath = inputPathIndex;

        GameMapGeneralInfo.PlayerPositionAndDirection startPlayerPositionAndDirection = new GameMapGeneralInfo.PlayerPositionAndDirection(GetStartingTrackerPosition(), GetStartFacingDirection());
        playerController.InitPlayer(null, 0, startPlayerPositionAndDirection, true, 0);

        // For example, a chosen path of [start, f, goal] gives 1 footstep.
        longestFootstepNo = inputToRunTrackerList.Count -2;
        // This counts every stored card minus two, for one start and one goal, so it includes
        // cards that are not on the chosen path.
        totalFootstepNum = storedTrackerComponentList.Count - 2;
        totalCommandNum = toRunCommandList.Count;

        commandListIndex = 0;
        goingTrackerListIndex = 0;
    }



    #endregion





}
