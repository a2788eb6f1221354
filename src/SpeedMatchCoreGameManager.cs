/*
 * Runs the two-player speed-match round. Scanned marker cards are sorted into question and answer
 * lists per board half, and on confirm the layout is validated and a best solution computed. Then
 * both characters advance one command per turn until every question is cleared. The board is 10
 * columns by 5 rows split into two 5-wide halves: global coordinates (right half x 5..9) serve
 * scene objects and indicator lookups, while sided coordinates (each half 0..4) hold the players'
 * logical state and feed the solver. UI callbacks reach ExecuteGameByCommand, which moves the
 * logical players before BehaviourAfterPlayerAction settles pickups, buttons and the end check;
 * solution replay reuses that path and records each step so it can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static PlayerCtrlEnum;
using UnityEngine;
using UnityEngine.UI;

public class SpeedMatchCoreGameManager : ARBoardCoreGameManagerBase
{
    /// <summary>
    /// Singleton set in Awake; the SpeedMatchVuMark constructor reads it, so markers can only be
    /// built after this manager has woken.
    /// </summary>
    public static SpeedMatchCoreGameManager instance;

    /// <summary>
    /// Raised once the last question is cleared outside solution replay, with true when the turn
    /// count is within the suggested count.
    /// </summary>
    public event Action<bool> AllQuestionClearedEvent;
    /// <summary>
    /// Raised when both players end a turn on unanswered questions, so neither has a command button
    /// left.
    /// </summary>
    public event Action BothPlayerOnQuestionEvent;

    /// <summary>
    /// Accepted markers, at most one per VuMark ID, holding global board positions; board reset and
    /// rollback walk this list to reach card indicators.
    /// </summary>
    [Header("Speed Match")]
    private List<SpeedMatchVuMark> storedTrackerComponentList = new List<SpeedMatchVuMark>();

    /// <summary>
    /// Question and answer cards per half with global positions (right half x 5..9);
    /// ResetBoardToInput rebuilds the remaining-question list from the two question lists.
    /// </summary>
    private List<QuestionAndAnswer> storedQuestionLeftSide = new List<QuestionAndAnswer>();
    private List<QuestionAndAnswer> storedQuestionRightSide = new List<QuestionAndAnswer>();
    private List<QuestionAndAnswer> storedAnswerLeftSide = new List<QuestionAndAnswer>();
    private List<QuestionAndAnswer> storedAnswerRightSide = new List<QuestionAndAnswer>();

    /// <summary>
    /// The same cards converted to sided positions in ConfirmBtnClick, matching the players'
    /// logical positions; GetPlacedQuestionAndAnswer searches only these.
    /// </summary>
    private List<QuestionAndAnswer> storedQuestionLeftSideSidedPos = new List<QuestionAndAnswer>();
    private List<QuestionAndAnswer> storedQuestionRightSideSidedPos = new List<QuestionAndAnswer>();
    private List<QuestionAndAnswer> storedAnswerLeftSideSidedPos = new List<QuestionAndAnswer>();
    private List<QuestionAndAnswer> storedAnswerRightSideSidedPos = new List<QuestionAndAnswer>();

    /// <summary>
    /// Answer IDs collected by either player. The list is shared, so an answer picked up on one
    /// half can clear a question on the other.
    /// </summary>
    private List<int> pickedAnswersId = new List<int>();

    /// <summary>
    /// Question IDs not yet cleared; the round ends when this becomes empty.
    /// </summary>
    private List<int> remainingQuestionId = new List<int>();

    /// <summary>
    /// Question IDs whose clear animation has already run, so standing on a cleared question again
    /// doesn't replay it.
    /// </summary>
    private List<int> showedPair = new List<int>();

    /// <summary>
    /// Squares on which incoming markers are refused instead of stored.
    /// </summary>
    public Position[] virtualButtonPositions;

    /// <summary>
    /// Parents of the per-square transforms for each half, read row by row with oneSideWidth
    /// children per row (see GetChildRefTransform).
    /// </summary>
    public Transform baseBlocksLeft;
    public Transform baseBlocksRight;

    /// <summary>
    /// When true, replay moves on by itself after each step's animation; when false it waits for
    /// the Next button.
    /// </summary>
    public bool isKeepShowSolution = true;

    /// <summary>
    /// Result of the last layout validation in ConfirmBtnClick.
    /// </summary>
    public ARBoardVariable.SpeedMatchError errorType;
    private Board inputBoard;
    /// <summary>
    /// Columns per half, (int)(10 * 0.5f) = 5 after Awake; the offset between global and sided x.
    /// </summary>
    private int oneSideWidth;

    /// <summary>
    /// Turns played since the last reset; compared with suggestedTurnNum at the end of the round.
    /// </summary>
    private int turnNum;
    /// <summary>
    /// Solver command lists, index 0 for the left player and 1 for the right, one command per turn.
    /// </summary>
    private List<CommandDetails.CommandActions>[] suggestedSolutionListArry;

    /// <summary>
    /// Player position and direction recorded before each replayed step, keyed by step index, which
    /// RollBackSolutionOneStep reads back.
    /// </summary>
    private Dictionary<int, GameMapGeneralInfo.PlayerPositionAndDirection> leftCharSolutionSteps = new Dictionary<int, GameMapGeneralInfo.PlayerPositionAndDirection>();
    private Dictionary<int, GameMapGeneralInfo.PlayerPositionAndDirection> rightCharSolutionSteps = new Dictionary<int, GameMapGeneralInfo.PlayerPositionAndDirection>();
    /// <summary>
    /// Length of the longer solution list, the turn count to beat.
    /// </summary>
    private int suggestedTurnNum;
    /// <summary>
    /// Index of the next solution step to replay; 0 means no step has run since the last reset.
    /// </summary>
    private int showSolutionIndex;
    private bool isShowingSolution;
    /// <summary>
    /// The running clear-pair animation, kept so resets and rollbacks can stop it.
    /// </summary>
    Coroutine ShowClearQAPairCoroutineHandle;
    /// <summary>
    /// The clear-pair animation started for the right player, kept for the same reason.
    /// </summary>
    Coroutine rightShowClearQAPairCoroutineHandle;


    /// <summary>
    /// Global start squares, (-1,-1) until a character is placed.
    /// </summary>
    private Position leftStartPos = new Position(-1, -1);
    private Position rightStartPos = new Position(-1, -1);

    /// <summary>
    /// The same start squares in sided coordinates: equal for the left half, x smaller by
    /// oneSideWidth for the right half.
    /// </summary>
    private Position leftSidedStartPos = new Position(-1, -1);
    private Position rightSidedStartPos = new Position(-1, -1);

    /// <summary>
    /// Logical players whose runtime position and direction follow the commands, in sided
    /// coordinates.
    /// </summary>
    private SolutionSet.Player leftCharPlayer;
    private SolutionSet.Player rightCharPlayer;

    private GameMapGeneralInfo.Direction leftCharStarDir;
    private GameMapGeneralInfo.Direction rightCharStarDir;

    private ARBGPlayerController leftCharacterController;
    private ARBGPlayerController rightCharacterController;

    private CommandDetails.CommandActions leftCharInputCommand;
    private CommandDetails.CommandActions rightCharInputCommand;

    /// <summary>
    /// Card under each player after the last turn, or null on an empty square.
    /// </summary>
    private QuestionAndAnswer leftCharHoldingQuestionAnswer;
    private QuestionAndAnswer rightCharHoldingQuestionAnswer;

    /// <summary>
    /// None shows all three command buttons, HideForward hides only Forward because the player
    /// faces an edge, HideAll hides every button because the player stands on an unanswered
    /// question.
    /// </summary>
    enum HideButtonCase { None, HideForward, HideAll}
    private HideButtonCase leftPlayerHideBtnCase = HideButtonCase.None;
    private HideButtonCase rightPlayerHideBtnCase = HideButtonCase.None;

    /// <summary>
    /// Set when a player has chosen this turn's command; cleared when the turn runs or the board
    /// resets.
    /// </summary>
    private bool leftCommandSelected;
    private bool rightCommandSelected;

    private void Awake()
    {
        instance = this;

        // Awake calls the overrides below, giving (int)(10 * 0.5f) = 5; this must be set before
        // any marker is built or child transform looked up.
        oneSideWidth = (int)(GetNoOfGridInWidth() * GetDetermineHalfWidthBorder());
    }

    // Start is called before the first frame update
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so a destroyed manager receives no board
        // tracker callbacks.
        ImageTargetManager.BoardTrackerFoundEvent += OnBoardTrackerFound;
    }

    private void OnDestroy()
    {
        ImageTargetManager.BoardTrackerFoundEvent -= OnBoardTrackerFound;
    }

    /// <summary>
    /// Both halves together, five columns per player.
    /// </summary>
    public override int GetNoOfGridInWidth()
    {
        // 2 sides
        return 10;
    }

    /// <summary>
    /// Rows shared by both halves; y runs 0..4.
    /// </summary>
    public override int GetNoOfGridInHeight()
    {
        // 1 side
        return 5;
    }

    public override bool GetHaveWidthGap()
    {
        return true;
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

    /// <summary>
    /// Maps a global square to its scene transform. Left (2,3) gives child 2 + 3*5 = 17 of
    /// baseBlocksLeft; right (7,3) gives 7 - 5 + 3*5 = 17 of baseBlocksRight. A sided right-half
    /// position must first be shifted by oneSideWidth, or it resolves to a left-half square.
    /// </summary>
    public override Transform GetChildRefTransform(Position position)
    {
        int index;
        if (CheckIsOnLeftSide(position))
        {
            index = position.x + position.y * oneSideWidth;
            return baseBlocksLeft.GetChild(index);
        }
        else
        {
            index = position.x - oneSideWidth + position.y * oneSideWidth;
            return baseBlocksRight.GetChild(index);
        }
    }

    public override void InitAllText()
    {
    }

    /// <summary>
    /// Returns to game-mode selection: scanning stops, the shared managers and this mode's panels
    /// go to their pre-game state, and turn and replay counters are zeroed with any clear-pair
    /// animation stopped.
    /// </summary>
    public override void InitGameFlow()
    {
        ImageTargetManager.instance.Scan(false);
        ImageTargetManager.instance.Reset();

        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectingGameMode);
        EndGamePanelManager.instance.IniUI();
        ARBoardGameVFXManager.instance.IniGame();
        ARBoardGameUIManager.instance.IniUI();

        SpeedMatchCoreGameUIManager.instance.preGameUIHolder.SetActive(true);
        SpeedMatchCoreGameUIManager.instance.inGameUIHolder.SetActive(false);
        SpeedMatchCoreGameUIManager.instance.postGameUIHolder.SetActive(false);

        turnNum = 0;
        SpeedMatchCoreGameUIManager.instance.turnNumBtnTxt.text = string.Format(SpeedMatchCoreGameUIManager.instance.turnNumBtnString, turnNum);

        suggestedTurnNum = 0;

        showSolutionIndex = 0;
        isShowingSolution = false;
        leftCharSolutionSteps.Clear();
        rightCharSolutionSteps.Clear();

        StopShowClearQAPairCoroutines();
    }

    /// <summary>
    /// Restarts from board scanning inside speed-match mode, then clears all stored cards and
    /// positions through ResetGame.
    /// </summary>
    public override void StartOverGame()
    {
        ImageTargetManager.instance.Scan(false);
        ImageTargetManager.instance.Reset();
        ARBoardGameUIManager.instance.StartOverUI();

        ARBGInstructionCanvasManager.instance.isToShowInstruction = true;
        // The scan instruction shows only when leaving the scanning or mode-selected state; the
        // state is then forced to SelectedGameMode.
        if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Scanning || ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode)
        {
            ARBGInstructionCanvasManager.instance.ShowScanBoard();
        }
        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectedGameMode);

        // If the board is already in view, scanning resumes at once and the state moves on to
        // Scanning.
        if (ImageTargetManager.IsBoardTrackerFound)
        {
            ImageTargetManager.instance.Scan(true);
            ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Scanning);
        }
        
        ResetGame();
        ARBoardGameVFXManager.instance.StartOverGame();
        SpeedMatchCoreGameUIManager.instance.RestartGameUI();
    }

    /// <summary>
    /// Drops every stored card, pick and start position and hides both characters, so the next scan
    /// starts empty; start positions return to (-1,-1).
    /// </summary>
    public override void ResetGame()
    {
        storedTrackerComponentList.Clear();
        storedQuestionLeftSide.Clear();
        storedQuestionRightSide.Clear();
        storedAnswerLeftSide.Clear();
        storedAnswerRightSide.Clear();
        
        storedQuestionLeftSideSidedPos.Clear();
        storedQuestionRightSideSidedPos.Clear();
        storedAnswerLeftSideSidedPos.Clear();
        storedAnswerRightSideSidedPos.Clear();

        remainingQuestionId.Clear();
        pickedAnswersId.Clear();
        showedPair.Clear();

        ARBoardGameVFXManager.instance.speedMatchCharacterLeftModel.SetActive(false);
        ARBoardGameVFXManager.instance.speedMatchCharacterRightModel.SetActive(false);

        leftStartPos = new Position(-1, -1);
        rightStartPos = new Position(-1, -1);

        leftSidedStartPos = new Position(-1, -1);
        rightSidedStartPos = new Position(-1, -1);

        leftCharStarDir = default(GameMapGeneralInfo.Direction);
        rightCharStarDir = default(GameMapGeneralInfo.Direction);

        leftCharInputCommand = default(CommandDetails.CommandActions);
        rightCharInputCommand = default(CommandDetails.CommandActions);

        leftCharHoldingQuestionAnswer = null;
        rightCharHoldingQuestionAnswer = null;

        turnNum = 0;
        SpeedMatchCoreGameUIManager.instance.turnNumBtnTxt.text = string.Format(SpeedMatchCoreGameUIManager.instance.turnNumBtnString, turnNum);

        suggestedTurnNum = 0;

        showSolutionIndex = 0;
        isShowingSolution = false;
        leftCharSolutionSteps.Clear();
        rightCharSolutionSteps.Clear();

        StopShowClearQAPairCoroutines();
    }

    /// <summary>
    /// Stores one scanned marker. A marker on a virtualButtonPositions square is refused, a
    /// repeated VuMark ID keeps the first copy, and the rest are sorted by half and by whether the
    /// ID is a question key or an answer value of GAME2_QUESTIONID_TO_ANSID_DICT. An ID that is
    /// neither joins storedTrackerComponentList but no question or answer list.
    /// </summary>
    public override void AddTrackerComponent(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection posDir, int trackerId)
    {
        bool isStoringTracker = true;
        foreach(Position vPos in virtualButtonPositions)
        {
            if(posDir.position == vPos)
            {
                isStoringTracker = false;
                break;
            }
        }

        if (isStoringTracker)
        {
            foreach (SpeedMatchVuMark storedComp in storedTrackerComponentList)
            {
                if (storedComp.vuMarkId == trackerId)
                {
                    isStoringTracker = false;
                    break;
                }
            }
        }
        else
        {
            // Returning here means such markers never reach the duplicate check or any list.
            print("ERROR :: this Vumark ID: " + trackerId + " has been placed on a Starting Point");
            return;
        }

        if (isStoringTracker)
        {
            SpeedMatchVuMark storedComp = new SpeedMatchVuMark(trackerType, posDir, trackerId);
            storedTrackerComponentList.Add(storedComp);

            QuestionAndAnswer qaComp;

            if (CheckIsOnLeftSide(posDir.position))
            {
                if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsKey(storedComp.vuMarkId))
                {
                    qaComp = new QuestionAndAnswer(storedComp.position.position, true, storedComp.vuMarkId);

                    storedQuestionLeftSide.Add(qaComp);
                    // Each stored question starts as remaining; answers get no such tracking.
                    remainingQuestionId.Add(qaComp.id);
                }
                else if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsValue(storedComp.vuMarkId))
                {
                    qaComp = new QuestionAndAnswer(storedComp.position.position, false, storedComp.vuMarkId);

                    storedAnswerLeftSide.Add(qaComp);
                }
            }
            else
            {
                if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsKey(storedComp.vuMarkId))
                {
                    qaComp = new QuestionAndAnswer(storedComp.position.position, true, storedComp.vuMarkId);

                    storedQuestionRightSide.Add(qaComp);
                    remainingQuestionId.Add(qaComp.id);
                }
                else if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsValue(storedComp.vuMarkId))
                {
                    qaComp = new QuestionAndAnswer(storedComp.position.position, false, storedComp.vuMarkId);

                    storedAnswerRightSide.Add(qaComp);
                }
            }
        }
        else
        {
            print("ERROR :: this Vumark ID: " + trackerId + " has already been stored");
        }
    }

    #region Button CallBacks
    public void OnBackBtnClick()
    {
        HomeBtnClick();
    }

    public void OnOptionBtnClick()
    {
    }

    public void OnOptioPanelRetrytBtnClick()
    {
    }

    public void OnOptionPanelQuitBtnClick()
    {
    }

    public void OnHelpBtnClick()
    {
    }

    /// <summary>
    /// Runs the turn with the stored commands. A player with no selection sends the enum's default
    /// value, which happens when the run button appeared because the other player is stuck (see
    /// EnableCoreGameRunBtn).
    /// </summary>
    public void OnCoreGameRunBtnClick()
    {
        SpeedMatchCoreGameUIManager.instance.runBtn.SetActive(false);
        SpeedMatchCoreGameUIManager.instance.ActivateLeftCharPlayerCommandBtns();
        SpeedMatchCoreGameUIManager.instance.ActivateRightCharPlayerCommandBtns();
        
        leftCommandSelected = false;
        rightCommandSelected = false;

        ExecuteGameByCommand(leftCharInputCommand, rightCharInputCommand);
    }

    public void OnCoreGameStopBtnClick()
    {
    }

    /// <summary>
    /// Resets the board to the start layout for another try; hide cases are cleared first and
    /// ResetBoardToInput then recomputes them from the start facings.
    /// </summary>
    public void OnCoreGameRetryBtnClick()
    {
        SpeedMatchCoreGameUIManager.instance.playerStuckIcon.SetActive(false);
        SpeedMatchCoreGameUIManager.instance.runBtn.SetActive(false);

        leftPlayerHideBtnCase = HideButtonCase.None;
        rightPlayerHideBtnCase = HideButtonCase.None;
        HidePlayerPlayGameCommandBtn();

        RetryCoreGame();
    }

    /// <summary>
    /// Pre-game rotations only turn the model; ConfirmBtnClick later reads the facing back from the
    /// model's forward vector.
    /// </summary>
    public void OnLeftCharacterRotateLeftBtnClick()
    {
        PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions.RotateLeft, true);
    }

    public void OnLeftCharacterRotateRightBtnClick()
    {
        PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions.RotateRight, true);
    }

    public void OnRightCharacterRotateLeftBtnClick()
    {
        PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions.RotateLeft, false);
    }

    public void OnRightCharacterRotateRightBtnClick()
    {
        PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions.RotateRight, false);
    }

    /// <summary>
    /// Stores the choice without moving, shows the run button once the turn is ready, and leaves
    /// the chosen button non-interactable after the player's buttons are reactivated, marking the
    /// selection; a later press overwrites it.
    /// </summary>
    public void OnLeftCharacterPlayGameRotateLeftBtnClick()
    {
        leftCharInputCommand = CommandDetails.CommandActions.RotateLeft;
        leftCommandSelected = true;

        EnableCoreGameRunBtn();

        SpeedMatchCoreGameUIManager.instance.ActivateLeftCharPlayerCommandBtns();
        SpeedMatchCoreGameUIManager.instance.leftCharRotLeftBtnButton.interactable = false;
    }

    public void OnLeftCharacterPlayGameRotateRightBtnClick()
    {
        leftCharInputCommand = CommandDetails.CommandActions.RotateRight;
        leftCommandSelected = true;

        EnableCoreGameRunBtn();

        SpeedMatchCoreGameUIManager.instance.ActivateLeftCharPlayerCommandBtns();
        SpeedMatchCoreGameUIManager.instance.leftCharRotRightBtnButton.interactable = false;
    }

    public void OnLeftCharacterPlayGameForwardBtnClick()
    {
        leftCharInputCommand = CommandDetails.CommandActions.Forward;
        leftCommandSelected = true;

        EnableCoreGameRunBtn();

        SpeedMatchCoreGameUIManager.instance.ActivateLeftCharPlayerCommandBtns();
        SpeedMatchCoreGameUIManager.instance.leftCharForwardBtnButton.interactable = false;
    }

    public void OnRightCharacterPlayGameRotateLeftBtnClick()
    {
        rightCharInputCommand = CommandDetails.CommandActions.RotateLeft;
        rightCommandSelected = true;

        EnableCoreGameRunBtn();

        SpeedMatchCoreGameUIManager.instance.ActivateRightCharPlayerCommandBtns();
        SpeedMatchCoreGameUIManager.instance.rightCharRotLeftBtnButton.interactable = false;
    }

    public void OnRightCharacterPlayGameRotateRightBtnClick()
    {
        rightCharInputCommand = CommandDetails.CommandActions.RotateRight;
        rightCommandSelected = true;

        EnableCoreGameRunBtn();

        SpeedMatchCoreGameUIManager.instance.ActivateRightCharPlayerCommandBtns();
        SpeedMatchCoreGameUIManager.instance.rightCharRotRightBtnButton.interactable = false;
    }

    public void OnRightCharacterPlayGameForwardBtnClick()
    {
        rightCharInputCommand = CommandDetails.CommandActions.Forward;
        rightCommandSelected = true;

        EnableCoreGameRunBtn();

        SpeedMatchCoreGameUIManager.instance.ActivateRightCharPlayerCommandBtns();
        SpeedMatchCoreGameUIManager.instance.rightCharForwardBtnButton.interactable = false;
    }

    public void OnInGameUISuggestedTurnPanelReadyBtnClick()
    {
        SpeedMatchCoreGameUIManager.instance.suggestedTurnPanelBG.SetActive(false);
    }

    public void OnInGameUITurnNumBtnClick()
    {
        SpeedMatchCoreGameUIManager.instance.turnNumPanelBG.SetActive(true);
    }

    public void OnInGameUITurnNumPanelCloseBtnClick()
    {
        SpeedMatchCoreGameUIManager.instance.turnNumPanelBG.SetActive(false);
    }

    public void OnInGameUITurnNumPanelHomeBtnClick()
    {
        HomeBtnClick();
    }

    /// <summary>
    /// Same reset as OnCoreGameRetryBtnClick, plus closing the turn panel.
    /// </summary>
    public void OnInGameUITurnNumPanelRestartBtnClick()
    {
        SpeedMatchCoreGameUIManager.instance.playerStuckIcon.SetActive(false);
        SpeedMatchCoreGameUIManager.instance.runBtn.SetActive(false);
        SpeedMatchCoreGameUIManager.instance.turnNumPanelBG.SetActive(false);

        leftPlayerHideBtnCase = HideButtonCase.None;
        rightPlayerHideBtnCase = HideButtonCase.None;
        HidePlayerPlayGameCommandBtn();

        RetryCoreGame();
    }

    /// <summary>
    /// Closes the end panel and starts an automatic replay from the first step.
    /// </summary>
    public void OnEndGamePanelSolutionBtnClick()
    {
        SpeedMatchEndGameUIManager.instance.endGamePanelBG.SetActive(false);
        ShowSolution();
    }

    public void OnEndGamePanelHomeBtnClick()
    {
        HomeBtnClick();
    }

    public void OnEndGamePanelRestartBtnClick()
    {
        StartOverGame();
    }

    public void OnEndGameReShowSolutionBtnClick()
    {
        ReShowSolution();
    }

    /// <summary>
    /// Replay buttons stay locked until the current step's right-character animation ends. While
    /// auto-playing, the first press only stops auto-play and lets the running step finish; once
    /// stopped, each press replays one step.
    /// </summary>
    public void OnEndGameSolutionNextBtnClick()
    {
        if (showSolutionIndex >= suggestedTurnNum)
        {
            return;
        }

        SpeedMatchCoreGameUIManager.instance.solutionNextBtn.interactable = false;
        SpeedMatchCoreGameUIManager.instance.solutionPreviousBtn.interactable = false;
        SpeedMatchCoreGameUIManager.instance.solutionToggleBtn.GetComponent<Button>().interactable = false;

        if (isKeepShowSolution)
        {
            isKeepShowSolution = false;
        }
        else
        {
            ExecuteSolutionByCommand();
        }
    }

    /// <summary>
    /// Stops auto-play and undoes one step; the finished marker is hidden either way.
    /// </summary>
    public void OnEndGameSolutionPreviousBtnClick()
    {
        isKeepShowSolution = false;
        RollBackSolutionOneStep();
        SpeedMatchCoreGameUIManager.instance.solutionFinished.SetActive(false);
    }

    /// <summary>
    /// Index 0 means no step has run, so replay starts from the beginning; otherwise the button
    /// pauses auto-play or resumes it, and resuming replays the next step at once.
    /// </summary>
    public void OnEndGameToggleSolutionBtnClick()
    {
        if(showSolutionIndex <= 0)
        {
            ShowSolution();
        }
        else if (isKeepShowSolution)
        {
            isKeepShowSolution = false;
        }
        else if (!isKeepShowSolution)
        {
            isKeepShowSolution = true;
            ExecuteSolutionByCommand();
        }
    }


    public void OnSolutionBtnClick()
    {
        ShowSolution();
    }

    #endregion

    /// <summary>
    /// Acts only in speed-match mode before confirmation. It reads IsBoardTrackerFound instead of
    /// assuming the board was found: it shows the confirm button and board model when tracked and
    /// hides them otherwise.
    /// </summary>
    private void OnBoardTrackerFound()
    {
        if(ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpeedMatch && ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode)
        {
            if (ImageTargetManager.IsBoardTrackerFound)
            {
                ARBoardGameUIManager.instance.ShowConfirmButton();
                ARBoardGameUIManager.instance.PlayConfirmBtnScalingAnim();

                ARBoardGameVFXManager.instance.speedMatchBoardModel.SetActive(true);
            }
            else
            {
                ARBoardGameUIManager.instance.HideConfirmButton();

                ARBoardGameVFXManager.instance.speedMatchBoardModel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Auto-replay from the start: the board is reset in replay mode, then step 0 runs and later
    /// steps chain through the animation callback.
    /// </summary>
    private void ShowSolution()
    {
        isKeepShowSolution = true;
        ReShowSolution();

        ExecuteSolutionByCommand();
    }

    /// <summary>
    /// One turn. It counts the turn, starts both animations, and updates the logical positions
    /// immediately rather than after the animations. Only the right character's animation gets
    /// onFinished, so replay chaining waits on that one. The stored commands are cleared before
    /// pickups and the end check run.
    /// </summary>
    private void ExecuteGameByCommand(CommandDetails.CommandActions leftPlayerCommand, CommandDetails.CommandActions rightPlayerCommand, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        turnNum++;
        SetUICurrentTurnNum(turnNum);

        leftCharacterController.ControlCharacterByCommand(leftPlayerCommand, null, 1f, true);
        rightCharacterController.ControlCharacterByCommand(rightPlayerCommand, onFinished, 1f, true);

        UpdatePlayerPosDir(leftCharPlayer, leftPlayerCommand);
        UpdatePlayerPosDir(rightCharPlayer, rightPlayerCommand);

        leftCharInputCommand = default(CommandDetails.CommandActions);
        rightCharInputCommand = default(CommandDetails.CommandActions);

        BehaviourAfterPlayerAction();
    }

    private void ExecuteSolutionByCommand(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        // Runs when the right character's step animation ends: it unlocks the replay buttons and,
        // while replay is active and auto-play is on, replays the next step; the index check below
        // ends the chain after the last step.
        Action<PlayerCtrlEnum.AnimFinishStatus> onRightCharacterFinish = (AnimFinishStatus status) => 
        {
            SpeedMatchCoreGameUIManager.instance.solutionNextBtn.interactable = true;
            SpeedMatchCoreGameUIManager.instance.solutionPreviousBtn.interactable = true;
            SpeedMatchCoreGameUIManager.instance.solutionToggleBtn.GetComponent<Button>().interactable = true;

            if (isShowingSolution && showSolutionIndex <= suggestedTurnNum && isKeepShowSolution)
            {
                ExecuteSolutionByCommand();
            }
        };

        // Each index is recorded only once, so replaying a step again after a rollback keeps the
        // first record.
        if (showSolutionIndex < suggestedTurnNum)
        {
            if (!leftCharSolutionSteps.ContainsKey(showSolutionIndex))
            {
                leftCharSolutionSteps.Add(showSolutionIndex, leftCharPlayer.playerRuntimePosAndDir);
            }
            if (!rightCharSolutionSteps.ContainsKey(showSolutionIndex))
            {
                rightCharSolutionSteps.Add(showSolutionIndex, rightCharPlayer.playerRuntimePosAndDir);
            }

            // With suggestedTurnNum 3, steps 0, 1 and 2 run; after step 2 the index reaches 3,
            // replay mode ends and the finished marker shows.
            ExecuteGameByCommand(showSolutionIndex < suggestedSolutionListArry[0].Count ? suggestedSolutionListArry[0][showSolutionIndex] : CommandDetails.CommandActions.Stop, showSolutionIndex < suggestedSolutionListArry[1].Count ? suggestedSolutionListArry[1][showSolutionIndex] : CommandDetails.CommandActions.Stop, onRightCharacterFinish);

            showSolutionIndex++;
            if (showSolutionIndex >= suggestedTurnNum)
            {
                print("Solution finished!!");
                isShowingSolution = false;
                SpeedMatchCoreGameUIManager.instance.solutionFinished.SetActive(true);
            }
        }

        // onFinished is called at once with GoNext, not after the animation.
        onFinished?.Invoke(AnimFinishStatus.GoNext);
    }

    /// <summary>
    /// Leaves replay mode and resets the board to the start layout for normal play.
    /// </summary>
    private void RetryCoreGame()
    {
        SpeedMatchCoreGameUIManager.instance.RetryGameUI();

        isShowingSolution = false;
        ResetBoardToInput();
    }

    /// <summary>
    /// Resets the board with replay mode on, without running a step.
    /// </summary>
    private void ReShowSolution()
    {
        SpeedMatchCoreGameUIManager.instance.ShowSolutionUI();
        SpeedMatchEndGameUIManager.instance.endGamePanelBG.SetActive(false);

        isShowingSolution = true;
        ResetBoardToInput();
    }
    /// <summary>
    /// Restores the confirmed start. Logical players go back to their sided start squares and
    /// facings, and the models go to the matching global squares. Every card indicator is shown
    /// again with its question off, picks and cleared pairs are emptied, and all stored questions
    /// are remaining again. Turn count, replay index and step records return to zero.
    /// </summary>
    private void ResetBoardToInput()
    {
        turnNum = 0;
        showSolutionIndex = 0;

        leftCommandSelected = false;
        rightCommandSelected = false;

        leftCharSolutionSteps.Clear();
        rightCharSolutionSteps.Clear();

        StopShowClearQAPairCoroutines();

        leftCharacterController.StopCharacterAllAnim();
        rightCharacterController.StopCharacterAllAnim();

        leftCharPlayer.playerRuntimePosAndDir.position = leftSidedStartPos;
        rightCharPlayer.playerRuntimePosAndDir.position = rightSidedStartPos;

        leftCharPlayer.playerRuntimePosAndDir.direction = leftCharStarDir;
        rightCharPlayer.playerRuntimePosAndDir.direction = rightCharStarDir;

        ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.position = new Vector3(GetChildRefTransform(leftStartPos).position.x, ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.position.y, GetChildRefTransform(leftStartPos).position.z);
        ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.position = new Vector3(GetChildRefTransform(rightStartPos).position.x, ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.position.y, GetChildRefTransform(rightStartPos).position.z);

        ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.forward = ImageTargetManager.instance.GetDirectionVector(leftCharStarDir);
        ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.forward = ImageTargetManager.instance.GetDirectionVector(rightCharStarDir);

        foreach (SpeedMatchVuMark item in storedTrackerComponentList)
        {
            ResetPlacedIndicator(item.position.position);
        }

        pickedAnswersId.Clear();
        showedPair.Clear();
        foreach (Transform item in SpeedMatchCoreGameUIManager.instance.collectedAnswerPanel.transform)
        {
            item.gameObject.SetActive(false);
        }

        remainingQuestionId.Clear();
        remainingQuestionId.AddRange(new List<int>(storedQuestionLeftSide.Select(u => u.id).ToList()));
        remainingQuestionId.AddRange(new List<int>(storedQuestionRightSide.Select(u => u.id).ToList()));

        // check whether the player will step on a dead end or not
        SetPlayerFacingDeadEndHideBtnCase();

        HidePlayerPlayGameCommandBtn();
    }

    /// <summary>
    /// Undoes the last replayed step using the state recorded before it; does nothing at index 0.
    /// </summary>
    private void RollBackSolutionOneStep()
    {
        if (showSolutionIndex <= 0)
        {
            return;
        }

        // Positions before the undo; the right one is also made global, because tracker positions
        // and indicator keys are global.
        Position oldLeftPos = leftCharPlayer.playerRuntimePosAndDir.position;
        Position oldLeftSideLeftPos = leftCharPlayer.playerRuntimePosAndDir.position;

        Position oldRightPos = rightCharPlayer.playerRuntimePosAndDir.position;
        Position oldRightSideRightPos = new Position(oldRightPos.x + oneSideWidth, oldRightPos.y);

        turnNum--;
        showSolutionIndex--;
        isShowingSolution = true;
        SetUICurrentTurnNum(turnNum);

        StopShowClearQAPairCoroutines();

        leftCharacterController.StopCharacterAllAnim();
        rightCharacterController.StopCharacterAllAnim();

        // The record for the step being undone, that is, where both players stood before it.
        GameMapGeneralInfo.PlayerPositionAndDirection backLeftStep = leftCharSolutionSteps[showSolutionIndex];
        GameMapGeneralInfo.PlayerPositionAndDirection backRightStep = rightCharSolutionSteps[showSolutionIndex];
        Position backRightSideRightPos = new Position(backRightStep.position.x + oneSideWidth, backRightStep.position.y);

        leftCharPlayer.playerRuntimePosAndDir.position = backLeftStep.position;
        rightCharPlayer.playerRuntimePosAndDir.position = backRightStep.position;

        leftCharPlayer.playerRuntimePosAndDir.direction = backLeftStep.direction;
        rightCharPlayer.playerRuntimePosAndDir.direction = backRightStep.direction;

        // Models are placed by global square, so the right player's sided x is shifted by
        // oneSideWidth, e.g. sided (2,1) becomes (7,1).
        ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.position = new Vector3(GetChildRefTransform(backLeftStep.position).position.x, ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.position.y, GetChildRefTransform(backLeftStep.position).position.z);
        ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.position = new Vector3(GetChildRefTransform(backRightSideRightPos).position.x, ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.position.y, GetChildRefTransform(backRightSideRightPos).position.z);

        ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.forward = ImageTargetManager.instance.GetDirectionVector(backLeftStep.direction);
        ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.forward = ImageTargetManager.instance.GetDirectionVector(backRightStep.direction);

        // If the undone step moved the left player, the square it had entered is restored: its
        // indicator returns, an answer there is un-picked, and a question there becomes remaining
        // again.
        if(leftCharPlayer.playerRuntimePosAndDir.position != oldLeftPos)
        {
            if(ARBoardGameVFXManager.instance.GetPlacedIndicatorDict().ContainsKey(oldLeftSideLeftPos))
                ResetPlacedIndicator(oldLeftSideLeftPos);

            foreach(SpeedMatchVuMark track in storedTrackerComponentList)
            {
                if(track.position.position == oldLeftSideLeftPos)
                {
                    if (pickedAnswersId.Contains(track.vuMarkId) && !IsPositionReachedBeforeStep(leftCharSolutionSteps, oldLeftSideLeftPos, showSolutionIndex))
                    {
                        pickedAnswersId.Remove(track.vuMarkId);
                        SpeedMatchCoreGameUIManager.instance.collectedAnswerPanel.transform.GetChild(track.vuMarkId).gameObject.SetActive(false);
                    }

                    if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsKey(track.vuMarkId))
                    {
                        //reactive the vuMark if left char pick it up
                        if (!remainingQuestionId.Contains(track.vuMarkId))
                        {
                            remainingQuestionId.Add(track.vuMarkId);
                        }
                    }
                }
            }
        }
        // Same handling for the right player, comparing tracker positions with the global form of
        // its sided position.
        if (rightCharPlayer.playerRuntimePosAndDir.position != oldRightPos)
        {
            if (ARBoardGameVFXManager.instance.GetPlacedIndicatorDict().ContainsKey(oldRightSideRightPos))
                ResetPlacedIndicator(oldRightSideRightPos);

            foreach (SpeedMatchVuMark track in storedTrackerComponentList)
            {
                if (track.position.position == oldRightSideRightPos)
                {
                    if (pickedAnswersId.Contains(track.vuMarkId) && !IsPositionReachedBeforeStep(rightCharSolutionSteps, oldRightPos, showSolutionIndex))
                    {
                        pickedAnswersId.Remove(track.vuMarkId);
                        SpeedMatchCoreGameUIManager.instance.collectedAnswerPanel.transform.GetChild(track.vuMarkId).gameObject.SetActive(false);
                    }

                    if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsKey(track.vuMarkId))
                    {
                        if (!remainingQuestionId.Contains(track.vuMarkId))
                        {
                            remainingQuestionId.Add(track.vuMarkId);
                        }
                    }
                }
            }
        }
        else
        {
            foreach (SpeedMatchVuMark track in storedTrackerComponentList)
            {
                if (track.position.position == new Position(rightCharPlayer.playerRuntimePosAndDir.position.x + oneSideWidth, rightCharPlayer.playerRuntimePosAndDir.position.y))
                {
                    if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsKey(track.vuMarkId) && !pickedAnswersId.Contains(ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[track.vuMarkId]))
                    {
                        remainingQuestionId.Add(track.vuMarkId);
                        ResetPlacedIndicator(track.position.position);
                        ActivatePlacedQuestion(track.position.position);
                    }
                }
            }
        }

        // The left player's stationary check runs after the right player's un-pick, so an answer
        // collected by the right player in the undone step no longer counts.
        if (leftCharPlayer.playerRuntimePosAndDir.position == oldLeftPos)
        {
            //reactive if there is a question in current left char pos
            foreach (SpeedMatchVuMark track in storedTrackerComponentList)
            {
                // The player did not move, so it may still stand on a question whose answer is not
                // picked; that question is added to the remaining list and shown as active.
                if(track.position.position == leftCharPlayer.playerRuntimePosAndDir.position)
                {
                    if (ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT.ContainsKey(track.vuMarkId) && !pickedAnswersId.Contains(ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[track.vuMarkId]))
                    {
                        remainingQuestionId.Add(track.vuMarkId);
                        ResetPlacedIndicator(track.position.position);
                        ActivatePlacedQuestion(track.position.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the rotation at speed 3 and hides that player's rotate buttons until the animation
    /// callback shows them again, so no press lands mid-rotation.
    /// </summary>
    private void PreGameCharDirSetUpBtnClick(CommandDetails.CommandActions command, bool isLeftPlayer)
    {
        Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = (PlayerCtrlEnum.AnimFinishStatus status) => {
            if (isLeftPlayer)
            {
                SpeedMatchCoreGameUIManager.instance.ShowPreGameLeftCharRotateBtns();
            }
            else
            {
                SpeedMatchCoreGameUIManager.instance.ShowPreGameRightCharRotateBtns();
            }
        };

        if (isLeftPlayer)
        {
            SpeedMatchCoreGameUIManager.instance.HidePreGameLeftCharRotateBtns();
            leftCharacterController.ControlCharacterByCommand(command, onFinished, 3f, true);   
        }
        else
        {
            SpeedMatchCoreGameUIManager.instance.HidePreGameRightCharRotateBtns();
            rightCharacterController.ControlCharacterByCommand(command, onFinished, 3f, true);
        }
    }

    /// <summary>
    /// Full exit to mode selection: flow and stored cards are reset, board and confirm UI are
    /// hidden, and the AR camera is turned off.
    /// </summary>
    private void HomeBtnClick()
    {
        InitGameFlow();
        SpeedMatchCoreGameUIManager.instance.QuitGameUI();
        ResetGame();
        ARBoardGameManager.instance.IniGame();

        ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.SelectingGameMode);
        ARBoardGameUIManager.instance.HideConfirmButton();
        ARBGInstructionCanvasManager.instance.HideBottomMessage();
        ARBoardGameVFXManager.instance.speedMatchBoardModel.SetActive(false);
        ImageTargetManager.instance.DisableVuforiaARCamera();
    }

    /// <summary>
    /// Turns the scanned layout into a playable round. Card lists become sided, start facings are
    /// read from the models, and SolutionSet validates board and players. On an error the dialog
    /// shows and the state stays as it was, so the layout can be fixed and confirmed again.
    /// </summary>
    public void ConfirmBtnClick()
    {
        storedQuestionLeftSideSidedPos = GetSidedPositionQuestionAnswerList(storedQuestionLeftSide);
        storedQuestionRightSideSidedPos = GetSidedPositionQuestionAnswerList(storedQuestionRightSide);
        storedAnswerLeftSideSidedPos = GetSidedPositionQuestionAnswerList(storedAnswerLeftSide);
        storedAnswerRightSideSidedPos = GetSidedPositionQuestionAnswerList(storedAnswerRightSide);

        // Board and solver get new lists holding the same items, so adding or removing items there
        // leaves this manager's lists unchanged.
        List<QuestionAndAnswer>[] questionArry = new List<QuestionAndAnswer>[] { new List<QuestionAndAnswer>(storedQuestionLeftSideSidedPos), new List<QuestionAndAnswer>(storedQuestionRightSideSidedPos) };
        List<QuestionAndAnswer>[] answerArry = new List<QuestionAndAnswer>[] { new List<QuestionAndAnswer>(storedAnswerLeftSideSidedPos), new List<QuestionAndAnswer>(storedAnswerRightSideSidedPos)};
        inputBoard = new Board(questionArry, answerArry);

        leftCharStarDir = ImageTargetManager.instance.GetFacingDirectionFromBoard(ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.forward);
        rightCharStarDir = ImageTargetManager.instance.GetFacingDirectionFromBoard(ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.forward);

        leftCharPlayer = new SolutionSet.Player(leftSidedStartPos, leftCharStarDir);
        rightCharPlayer = new SolutionSet.Player(rightSidedStartPos, rightCharStarDir);

        SolutionSet.Player[] players = new SolutionSet.Player[] { leftCharPlayer, rightCharPlayer };

        errorType = SolutionSet.ValidateLocations(inputBoard, players);

        ShowErrorMessage(errorType);

        if (errorType == ARBoardVariable.SpeedMatchError.None)
        {
            ImageTargetManager.instance.Scan(false);
            ARBoardGameManager.instance.SetCurrentGameState(ARBoardGameManager.ARBoardGameState.Playing);

            ARBoardGameUIManager.instance.HideHelpButton();

            GameMapGeneralInfo.PlayerPositionAndDirection leftStartPosAndDir = new GameMapGeneralInfo.PlayerPositionAndDirection(leftSidedStartPos, leftCharStarDir);
            GameMapGeneralInfo.PlayerPositionAndDirection rightStartPosAndDir = new GameMapGeneralInfo.PlayerPositionAndDirection(rightSidedStartPos, rightCharStarDir);

            GameMapGeneralInfo.PlayerPositionAndDirection[] playersStartPosAndDir = new GameMapGeneralInfo.PlayerPositionAndDirection[] { leftStartPosAndDir, rightStartPosAndDir };

            suggestedSolutionListArry = SolutionSet.FindBestSolutionForGame2(questionArry, answerArry, playersStartPosAndDir);
            // The turn count to beat is the longer list: lists of 7 and 9 commands give 9.
            int highestTurn = -1;
            foreach(List<CommandDetails.CommandActions> eachList in suggestedSolutionListArry)
            {
                if (eachList.Count > highestTurn)
                   highestTurn = eachList.Count;
            }
            suggestedTurnNum = highestTurn;
            SetUISuggesetedTurns(suggestedTurnNum);

            print("Generated suggested solution, [0].Count = : " + suggestedSolutionListArry[0].Count + " [1].Count = : " + suggestedSolutionListArry[1].Count);

            ARBoardGameUIManager.instance.HideConfirmButton();

            SpeedMatchCoreGameUIManager.instance.preGameUIHolder.SetActive(false);
            SpeedMatchCoreGameUIManager.instance.inGameUIHolder.SetActive(true);

            SpeedMatchCoreGameUIManager.instance.suggestedTurnPanelBG.SetActive(true);
            SpeedMatchCoreGameUIManager.instance.runBtn.SetActive(false);

            SpeedMatchCoreGameUIManager.instance.preGameErrorDialog.SetActive(false);

            // A start facing may already point at an edge, so button states are set before the
            // first turn.
            SetPlayerFacingDeadEndHideBtnCase();
            HidePlayerPlayGameCommandBtn();

            ARBGInstructionCanvasManager.instance.HideBackground();
            ARBGInstructionCanvasManager.instance.HideScanBoard(false);
            ARBGInstructionCanvasManager.instance.HideZoomCard(false);
        }
    }

    /// <summary>
    /// For the left half, global and sided positions are the same. The model is shown facing along
    /// the board, its controller is cached, and the pre-game rotate buttons appear.
    /// </summary>
    public void SetLeftCharacterStartPos(Position position)
    {
        leftStartPos = position;

        leftSidedStartPos = position;

        ARBoardGameVFXManager.instance.speedMatchCharacterLeftModel.SetActive(true);
        ARBoardGameVFXManager.instance.speedMatchCharacterLeftModel.transform.forward = boardTrackerTransform.forward;
        ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.localEulerAngles = Vector3.zero;
        ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.position = new Vector3(GetChildRefTransform(leftStartPos).position.x, ARBoardGameVFXManager.instance.speedMatchSpacemanLeftPostion.transform.position.y, GetChildRefTransform(leftStartPos).position.z);

        leftCharacterController = ARBoardGameVFXManager.instance.speedMatchCharacterLeftModel.GetComponent<ARBGPlayerController>();

        SpeedMatchCoreGameUIManager.instance.ShowPreGameLeftCharRotateBtns();
    }

    /// <summary>
    /// isSidePos marks a sided input: sided (2,0) gives global (7,0); otherwise global (7,0) gives
    /// sided (2,0).
    /// </summary>
    public void SetRightCharacterStartPos(Position position, bool isSidePos = false)
    {
        if (isSidePos)
        {
            rightStartPos = new Position(position.x + oneSideWidth, position.y);

            rightSidedStartPos = position;
        }
        else
        {
            rightStartPos = position;

            rightSidedStartPos = new Position(position.x - oneSideWidth, position.y);
        }

        ARBoardGameVFXManager.instance.speedMatchCharacterRightModel.SetActive(true);
        ARBoardGameVFXManager.instance.speedMatchCharacterRightModel.transform.forward = boardTrackerTransform.forward;
        ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.localEulerAngles = Vector3.zero;
        ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.position = new Vector3(GetChildRefTransform(rightStartPos).position.x, ARBoardGameVFXManager.instance.speedMatchSpacemanRightPostion.transform.position.y, GetChildRefTransform(rightStartPos).position.z);

        rightCharacterController = ARBoardGameVFXManager.instance.speedMatchCharacterRightModel.GetComponent<ARBGPlayerController>();

        SpeedMatchCoreGameUIManager.instance.ShowPreGameRightCharRotateBtns();
    }

    public int GetOneSideWidht()
    {
        return oneSideWidth;
    }

    #region private Methods

    private void StopShowClearQAPairCoroutines()
    {
        if (ShowClearQAPairCoroutineHandle != null)
        {
            StopCoroutine(ShowClearQAPairCoroutineHandle);
            ShowClearQAPairCoroutineHandle = null;
        }
        if (rightShowClearQAPairCoroutineHandle != null)
        {
            StopCoroutine(rightShowClearQAPairCoroutineHandle);
            rightShowClearQAPairCoroutineHandle = null;
        }
    }

    /// <summary>
    /// True when the player stood on the sided position after any replayed step before stepIndex.
    /// </summary>
    private bool IsPositionReachedBeforeStep(Dictionary<int, GameMapGeneralInfo.PlayerPositionAndDirection> steps, Position sidedPos, int stepIndex)
    {
        for (int i = 1; i <= stepIndex; i++)
        {
            if (steps.ContainsKey(i) && steps[i].position == sidedPos)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies one command to a logical player. Rotations change only the direction; Forward moves
    /// one square (Up y+1, Down y-1, Right x+1, Left x-1). Edges are not checked here; HideForward
    /// removes the Forward button when a player faces one.
    /// </summary>
    private void UpdatePlayerPosDir(SolutionSet.Player player, CommandDetails.CommandActions command)
    {
        if(command == CommandDetails.CommandActions.RotateLeft)
        {
            GameMapGeneralInfo.Direction newDir = GameMapGeneralInfo.GetRotatedDirection(player.playerRuntimePosAndDir.direction, true);
            player.UpdatePlayerRuntimeDirection(newDir);
        }
        else if(command == CommandDetails.CommandActions.RotateRight)
        {
            GameMapGeneralInfo.Direction newDir = GameMapGeneralInfo.GetRotatedDirection(player.playerRuntimePosAndDir.direction, false);
            player.UpdatePlayerRuntimeDirection(newDir);
        }
        else if (command == CommandDetails.CommandActions.Forward)
        {
            switch (player.playerRuntimePosAndDir.direction)
            {
                case GameMapGeneralInfo.Direction.Up:
                    player.UpdatePlayerRuntimePosition(0, 1);
                    break;
                case GameMapGeneralInfo.Direction.Left:
                    player.UpdatePlayerRuntimePosition(-1, 0);
                    break;
                case GameMapGeneralInfo.Direction.Right:
                    player.UpdatePlayerRuntimePosition(1, 0);
                    break;
                case GameMapGeneralInfo.Direction.Down:
                    player.UpdatePlayerRuntimePosition(0, -1);
                    break;
            }
        }
    }

    /// <summary>
    /// Settles a turn. Edge facing is checked first. Both answers are picked up before either
    /// question is checked, so an answer one player collects this turn already counts for a
    /// question the other reaches this turn. A player on an unanswered question gets HideAll,
    /// overriding HideForward. Stuck and end checks follow, and the end check is skipped during
    /// replay.
    /// </summary>
    private void BehaviourAfterPlayerAction()
    {
        SetPlayerFacingDeadEndHideBtnCase();

        // Player positions are sided, so each half is searched with its own sided lists.
        leftCharHoldingQuestionAnswer = GetPlacedQuestionAndAnswer(leftCharPlayer.playerRuntimePosAndDir.position, true);
        rightCharHoldingQuestionAnswer = GetPlacedQuestionAndAnswer(rightCharPlayer.playerRuntimePosAndDir.position, false);

        PickUpAnswer(leftCharHoldingQuestionAnswer, true);
        PickUpAnswer(rightCharHoldingQuestionAnswer, false);

        PickUpQuestion(leftCharHoldingQuestionAnswer, true);
        PickUpQuestion(rightCharHoldingQuestionAnswer, false);

        HidePlayerPlayGameCommandBtn();

        // HideAll on both sides leaves no button to press, so the stuck icon shows and the event
        // fires.
        if (leftPlayerHideBtnCase == HideButtonCase.HideAll && rightPlayerHideBtnCase == HideButtonCase.HideAll)
        {
            print("Players stuck!!!!");
            SpeedMatchCoreGameUIManager.instance.playerStuckIcon.SetActive(true);

            BothPlayerOnQuestionEvent?.Invoke();
        }

        if (isShowingSolution == false && remainingQuestionId.Count == 0)
        {

            print("ALL Question Clear:: isBest Soluiton?:: " + (turnNum <= suggestedTurnNum) + " TurnNum: " + turnNum);

            SpeedMatchCoreGameUIManager.instance.inGameUIHolder.SetActive(false);
            SpeedMatchCoreGameUIManager.instance.postGameUIHolder.SetActive(true);

            // True when the round used no more turns than the solution, e.g. 9 turns against 9
            // suggested.
            AllQuestionClearedEvent?.Invoke(turnNum <= suggestedTurnNum);
            
        }
    }

    /// <summary>
    /// Treats each half as its own 5x5 area. Facing Right at column 4 or 9, or Left at column 0 or
    /// 5, counts as an edge, as do Up at row 4 and Down at row 0.
    /// </summary>
    private bool CheckIfPlayerFacingDeadEnd(SolutionSet.Player player)
    {
        bool isFacingDeadEnd = false;
        switch (player.playerRuntimePosAndDir.direction)
        {
            case GameMapGeneralInfo.Direction.Up:
                if(player.playerRuntimePosAndDir.position.y == GetNoOfGridInHeight() - 1)
                {
                    isFacingDeadEnd = true;
                }
                break;
            case GameMapGeneralInfo.Direction.Right:
                if(player.playerRuntimePosAndDir.position.x == oneSideWidth - 1 || player.playerRuntimePosAndDir.position.x == GetNoOfGridInWidth() - 1)
                {
                    isFacingDeadEnd = true;
                }
                break;
            case GameMapGeneralInfo.Direction.Down:
                if(player.playerRuntimePosAndDir.position.y == 0)
                {
                    isFacingDeadEnd = true;
                }
                break;
            case GameMapGeneralInfo.Direction.Left:
                if(player.playerRuntimePosAndDir.position.x == 0 || player.playerRuntimePosAndDir.position.x == oneSideWidth)
                {
                    isFacingDeadEnd = true;
                }
                break;
        }


        return isFacingDeadEnd;
    }

    /// <summary>
    /// Starts from None, so an earlier HideAll is dropped here and comes back only through
    /// PickUpQuestion.
    /// </summary>
    private void SetPlayerFacingDeadEndHideBtnCase()
    {
        leftPlayerHideBtnCase = HideButtonCase.None;
        rightPlayerHideBtnCase = HideButtonCase.None;

        if (CheckIfPlayerFacingDeadEnd(leftCharPlayer))
        {
            leftPlayerHideBtnCase = HideButtonCase.HideForward;
        }

        if (CheckIfPlayerFacingDeadEnd(rightCharPlayer))
        {
            rightPlayerHideBtnCase = HideButtonCase.HideForward;
        }
    }

    /// <summary>
    /// Finds the card at a sided position in that player's half, checking questions before answers;
    /// null when the square is empty.
    /// </summary>
    private QuestionAndAnswer GetPlacedQuestionAndAnswer(Position position, bool isLeftPlayer)
    {
        if (isLeftPlayer)
        {
            foreach (QuestionAndAnswer item in storedQuestionLeftSideSidedPos)
            {
                if (position == item.position)
                {
                    return item;
                }
            }

            foreach (QuestionAndAnswer item in storedAnswerLeftSideSidedPos)
            {
                if (position == item.position)
                {
                    return item;
                }
            }
        }
        else
        {
            foreach (QuestionAndAnswer item in storedQuestionRightSideSidedPos)
            {
                if (position == item.position)
                {
                    return item;
                }
            }

            foreach (QuestionAndAnswer item in storedAnswerRightSideSidedPos)
            {
                if (position == item.position)
                {
                    return item;
                }
            }
        }


        return null;
    }

    /// <summary>
    /// Collects an answer once. Its ID joins the shared pick list, its icon in the collected panel
    /// (child index = answer ID) shows, and its board indicator turns off. Right-half indicators
    /// are keyed by global position, so x is shifted by oneSideWidth.
    /// </summary>
    private void PickUpAnswer(QuestionAndAnswer item, bool isLeftPlayer)
    {
        if (item != null)
        {
            if (isLeftPlayer)
            {
                if (!item.isQuestion && !pickedAnswersId.Contains(item.id))
                {
                    pickedAnswersId.Add(item.id);

                    SpeedMatchCoreGameUIManager.instance.collectedAnswerPanel.transform.GetChild(item.id).gameObject.SetActive(true);

                    DisablePlacedInciator(item.position);
                }
            }
            else
            {
                if (!item.isQuestion && !pickedAnswersId.Contains(item.id))
                {
                    pickedAnswersId.Add(item.id);

                    SpeedMatchCoreGameUIManager.instance.collectedAnswerPanel.transform.GetChild(item.id).gameObject.SetActive(true);

                    DisablePlacedInciator(new Position(item.position.x + oneSideWidth, item.position.y));
                }
            }
        }
    }

    /// <summary>
    /// On a question whose paired answer is not picked yet, the player is blocked with HideAll and
    /// the question shown as active. If the answer is picked, the question leaves the remaining
    /// list, its indicator turns off, and the clear animation runs once per question.
    /// </summary>
    private void PickUpQuestion(QuestionAndAnswer item, bool isLeftPlayer)
    {
        if (item != null)
        {
            if (isLeftPlayer)
            { 
                if (item.isQuestion)
                {
                    // GAME2_QUESTIONID_TO_ANSID_DICT maps this question ID to its answer ID, which
                    // is looked up in the shared pick list.
                    if (!pickedAnswersId.Contains(ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[item.id]))
                    {
                        leftPlayerHideBtnCase = HideButtonCase.HideAll;

                        ActivatePlacedQuestion(item.position);

                        SpeedMatchCoreGameUIManager.instance.EnableLeftOnQuestionImg(item.id);
                    }
                    else
                    {
                        // answered the question, clear the question space and show the "all clear" string

                        remainingQuestionId.Remove(item.id);
                        DisablePlacedInciator(item.position);

                        SpeedMatchCoreGameUIManager.instance.leftPlayerOnQuestionImg.SetActive(false);

                        if (!showedPair.Contains(item.id))
                        {
                            ShowClearQAPairCoroutineHandle = StartCoroutine(SpeedMatchCoreGameUIManager.instance.ShowClearQAPairCoroutine(item.id));
                            showedPair.Add(item.id);
                        }
                    }
                }
            }
            else
            {
                if (item.isQuestion)
                {
                    if (!pickedAnswersId.Contains(ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[item.id]))
                    {
                        rightPlayerHideBtnCase = HideButtonCase.HideAll;

                        ActivatePlacedQuestion(new Position(item.position.x + oneSideWidth, item.position.y));

                        SpeedMatchCoreGameUIManager.instance.EnableRightOnQuestionImg(item.id);
                    }
                    else
                    {
                        // answered the question, clear the question space and show the "all clear" string

                        remainingQuestionId.Remove(item.id);
                        DisablePlacedInciator(new Position(item.position.x + oneSideWidth, item.position.y));

                        SpeedMatchCoreGameUIManager.instance.rightPlayerOnQuestionImg.SetActive(false);

                        if (!showedPair.Contains(item.id))
                        {
                            rightShowClearQAPairCoroutineHandle = StartCoroutine(SpeedMatchCoreGameUIManager.instance.ShowClearQAPairCoroutine(item.id));
                            showedPair.Add(item.id);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies each player's hide case to its three command buttons.
    /// </summary>
    private void HidePlayerPlayGameCommandBtn()
    {
        switch (leftPlayerHideBtnCase)
        {
            case HideButtonCase.HideForward:
                SpeedMatchCoreGameUIManager.instance.leftCharForwardBtn.SetActive(false);
                SpeedMatchCoreGameUIManager.instance.leftCharRotLeftBtn.SetActive(true);
                SpeedMatchCoreGameUIManager.instance.leftCharRotRightBtn.SetActive(true);
                break;
            case HideButtonCase.HideAll:
                SpeedMatchCoreGameUIManager.instance.leftCharForwardBtn.SetActive(false);
                SpeedMatchCoreGameUIManager.instance.leftCharRotLeftBtn.SetActive(false);
                SpeedMatchCoreGameUIManager.instance.leftCharRotRightBtn.SetActive(false);
                break;
            default:
                SpeedMatchCoreGameUIManager.instance.leftCharForwardBtn.SetActive(true);
                SpeedMatchCoreGameUIManager.instance.leftCharRotLeftBtn.SetActive(true);
                SpeedMatchCoreGameUIManager.instance.leftCharRotRightBtn.SetActive(true);
                break;
        }

        switch (rightPlayerHideBtnCase)
        {
            case HideButtonCase.HideForward:
                SpeedMatchCoreGameUIManager.instance.rightCharForwardBtn.SetActive(false);
                SpeedMatchCoreGameUIManager.instance.rightCharRotLeftBtn.SetActive(true);
                SpeedMatchCoreGameUIManager.instance.rightCharRotRightBtn.SetActive(true);
                break;
            case HideButtonCase.HideAll:
                SpeedMatchCoreGameUIManager.instance.rightCharForwardBtn.SetActive(false);
                SpeedMatchCoreGameUIManager.instance.rightCharRotLeftBtn.SetActive(false);
                SpeedMatchCoreGameUIManager.instance.rightCharRotRightBtn.SetActive(false);
                break;
            default:
                SpeedMatchCoreGameUIManager.instance.rightCharForwardBtn.SetActive(true);
                SpeedMatchCoreGameUIManager.instance.rightCharRotLeftBtn.SetActive(true);
                SpeedMatchCoreGameUIManager.instance.rightCharRotRightBtn.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Callers pass global positions, the keys of the placed indicator dictionary.
    /// </summary>
    private void DisablePlacedInciator(Position position)
    {
        ARBoardGameVFXManager.instance.GetPlacedIndicatorDict()[position].SetActive(false);
    }

    /// <summary>
    /// Switches the indicator's QuestionOn child on and QuestionOff off, marking a question a
    /// player is stuck on.
    /// </summary>
    private void ActivatePlacedQuestion(Position globalPos)
    {
        ARBoardGameVFXManager.instance.GetPlacedIndicatorDict()[globalPos].transform.Find("QuestionOn").gameObject.SetActive(true);
        ARBoardGameVFXManager.instance.GetPlacedIndicatorDict()[globalPos].transform.Find("QuestionOff").gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the indicator again with its question off; each child is null-checked because Find
    /// returns null when an indicator lacks it.
    /// </summary>
    private void ResetPlacedIndicator(Position position)
    {
        ARBoardGameVFXManager.instance.GetPlacedIndicatorDict()[position].SetActive(true);
        Transform questionOnTrans = ARBoardGameVFXManager.instance.GetPlacedIndicatorDict()[position].transform.Find("QuestionOn");
        Transform questionOffTrans = ARBoardGameVFXManager.instance.GetPlacedIndicatorDict()[position].transform.Find("QuestionOff");

        if (questionOnTrans != null)
        {
            questionOnTrans.gameObject.SetActive(false);
        }

        if (questionOffTrans != null)
        {
            questionOffTrans.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the sided form of a card list: left-half items are reused, right-half items are
    /// copied with x reduced by oneSideWidth, e.g. (8,2) becomes (3,2).
    /// </summary>
    private List<QuestionAndAnswer> GetSidedPositionQuestionAnswerList(List<QuestionAndAnswer> questionAndAnswersList)
    {
        List<QuestionAndAnswer> returnList = new List<QuestionAndAnswer>();

        foreach (QuestionAndAnswer qaa in questionAndAnswersList)
        {
            if (CheckIsOnLeftSide(qaa.position))
            {
                returnList.Add(qaa);
            }
            else
            {
                returnList.Add(new QuestionAndAnswer(new Position(qaa.position.x - oneSideWidth, qaa.position.y), qaa.isQuestion, qaa.id));
            }
        }

        return returnList;
    }

    /// <summary>
    /// Writes the suggested count into the pre-game panel, the turn panel and the end panel.
    /// </summary>
    private void SetUISuggesetedTurns(int turns)
    {
        SpeedMatchCoreGameUIManager.instance.suggestedTurnPanelTurnsTxt.text = string.Format(SpeedMatchCoreGameUIManager.instance.suggestedTurnPanelTurnsString, (turns));
        SpeedMatchCoreGameUIManager.instance.turnNumTryMatchTxt.text = string.Format(SpeedMatchCoreGameUIManager.instance.turnNumTryMatchString, (turns));

        SpeedMatchEndGameUIManager.instance.canWithinTxt.text = string.Format(SpeedMatchEndGameUIManager.instance.canWithinString, turns);
    }

    /// <summary>
    /// Keeps the in-game and replay turn labels in step.
    /// </summary>
    private void SetUICurrentTurnNum(int turns)
    {
        SpeedMatchCoreGameUIManager.instance.turnNumBtnTxt.text = string.Format(SpeedMatchCoreGameUIManager.instance.turnNumBtnString, turns);
        SpeedMatchCoreGameUIManager.instance.solutionTurnNumTxt.text = string.Format(SpeedMatchCoreGameUIManager.instance.turnNumBtnString, turns);
    }

    /// <summary>
    /// A turn may run once both players have chosen, or once one has chosen while the other is
    /// stuck on a question with every button hidden.
    /// </summary>
    private void EnableCoreGameRunBtn()
    {
        if ((leftCommandSelected && rightCommandSelected)
       || (leftCommandSelected && rightPlayerHideBtnCase == HideButtonCase.HideAll)
       || (rightCommandSelected && leftPlayerHideBtnCase == HideButtonCase.HideAll))
        {
            SpeedMatchCoreGameUIManager.instance.runBtn.SetActive(true);
        }
    }

    /// <summary>
    /// NONE returns without opening the dialog; other errors show their matching message, and an
    /// error not listed shows empty text.
    /// </summary>
    private void ShowErrorMessage(ARBoardVariable.SpeedMatchError errorType)
    {
        print("ERROR TYPE ::: " + errorType);

        if(errorType == ARBoardVariable.SpeedMatchError.None)
        {
            return;
        }

        SpeedMatchCoreGameUIManager.instance.preGameErrorDialog.SetActive(true);

        string errorMessage = string.Empty;

        switch (errorType)
        {           
            case ARBoardVariable.SpeedMatchError.PlayerNotAtCorners:
                errorMessage = SpeedMatchCoreGameUIManager.instance.preGameErrorPlayerNotAtCornersString;
                break;
            case ARBoardVariable.SpeedMatchError.QuestionAndAnswerNumError:
                errorMessage = SpeedMatchCoreGameUIManager.instance.preGameErrorQuestionAndAnswerNumErrorString;
                break;
            case ARBoardVariable.SpeedMatchError.QuestionOnWrongSide:
                errorMessage = SpeedMatchCoreGameUIManager.instance.preGameErrorQuestionOnWrongSideString;
                break;
            case ARBoardVariable.SpeedMatchError.AnswerOnWrongSide:
                errorMessage = SpeedMatchCoreGameUIManager.instance.preGameErrorAnswerOnWrongSideString;
                break;
            case ARBoardVariable.SpeedMatchError.QuestionOnWrongPos:
                errorMessage = SpeedMatchCoreGameUIManager.instance.preGameErrorQuestionOnWrongPosString;
                break;
            case ARBoardVariable.SpeedMatchError.AnswerOnWrongPos:
                errorMessage = SpeedMatchCoreGameUIManager.instance.preGameErrorAnswerOnWrongPosString;
                break;
            case ARBoardVariable.SpeedMatchError.QuestionAndAnswerMatchFail:
                errorMessage = SpeedMatchCoreGameUIManager.instance.preGameErrorQuestionAndAnswerMatchFailString;
                break;

        }

        SpeedMatchCoreGameUIManager.instance.preGameErrorDialogTxt.text = errorMessage;
    }

    /// <summary>
    /// With oneSideWidth 5, global x 0..4 is the left half and 5 or more the right. Sided
    /// right-half positions also fall in 0..4, so only global positions give the true half.
    /// </summary>
    private bool CheckIsOnLeftSide(Position position)
    {
        if(position.x <= oneSideWidth - 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion

    #region SubClasses
    /// <summary>
    /// A stored marker with its ID, half and sided position, e.g. global (6,1) gives sided (1,1).
    /// The constructor reads the singleton's oneSideWidth, so the manager must already be awake.
    /// </summary>
    [System.Serializable]
    public class SpeedMatchVuMark : TrackerComponent
    {
        public int vuMarkId;
        public bool isLeftSide;
        public Position sidedPosition;

        public SpeedMatchVuMark(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection posDir, int vuMarkId) : base(trackerType, posDir)
        {
            this.vuMarkId = vuMarkId;
            this.isLeftSide = SpeedMatchCoreGameManager.instance.CheckIsOnLeftSide(posDir.position);

            if (isLeftSide)
            {
                this.sidedPosition = posDir.position;
            }
            else
            {
                this.sidedPosition = new Position(posDir.position.x - SpeedMatchCoreGameManager.instance.oneSideWidth, posDir.position.y);
            }
        }
    }
    #endregion
}
