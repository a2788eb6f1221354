/*
 * Drives one palette tile. InitBlock binds the tile to a command, a usage limit and a command
 * manager, and the pointer handlers then turn a press into a new answer block that follows the
 * pointer until release. Each press first passes CheckIsDraggable, which combines the remaining
 * count, the manager's own permission and per-stage tutorial rules, and stores a rejection reason
 * that MicroBehaviorLogGetCommand reads when it writes the pick-up record. Ordinary commands are
 * logged and dragged at once. Function tiles wait: a tap that never moves opens the function's
 * panel, while a real drag is handled like any other command. From pointer down until pointer up
 * or focus loss, the spawned block is held in createdObject and the tile's image stops catching
 * raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SimpleJSON;

/// <summary>
/// Implements Unity's pointer down, begin drag, drag and pointer up interfaces. The EventSystem
/// delivers them in that order: pointer down on press, begin drag once the pointer passes the drag
/// threshold, drag on every move, then pointer up. Pointer up goes to the object that received the
/// press, so this tile always sees its own release, wherever the pointer ends.
/// </summary>
public class LCActionBlocks : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Set only by InitBlock. Every pointer handler and CheckIsDraggable use it without a null
    /// check, so InitBlock must run before the tile can receive input.
    /// </summary>
    private CommandManagerBase commandManager;
    /// <summary>
    /// Owns the tile's picture and counter text. InitBlock and SetCountLimit call it directly, so
    /// it must already be assigned when InitBlock runs.
    /// </summary>
    public LCActionBlocksUIManager lcActionBlocksUiManager;
    /// <summary>
    /// The command this tile spawns. SetCountLimit and CheckIfCanAddOrDeductLimit test it to exempt
    /// FunctionOne and FunctionTwo from usage limits, so it has to be set before the first limit
    /// call.
    /// </summary>
    private CommandDetails.CommandActions commandAction;
    /// <summary>
    /// Filled from GameSceneAssetRef at the end of InitBlock; being protected, it is reachable from
    /// derived classes.
    /// </summary>
    protected Camera uiCamera;

    /// <summary>
    /// Remaining uses. -1 means unlimited and hides the counter, 0 means used up and makes
    /// CheckIsDraggable refuse the press, and a positive value is shown on the tile. Function tiles
    /// keep the initial -1 because SetCountLimit returns before storing anything for them.
    /// </summary>
    protected int countLimit = -1;
    /// <summary>
    /// Ceiling for AddCountToLimit, fixed by the first SetCountLimit call on a non-function tile.
    /// That is the initial limit when it is positive and 999 otherwise. For example, an initial
    /// limit of 3 gives a ceiling of 3, and an initial 0 or -1 gives 999.
    /// </summary>
    protected int countLimitMax = -1;

    /// <summary>
    /// Answer block spawned by the current press. It is non-null only between a pointer down that
    /// passed every check and the PointerUp that clears it. OnBeginDrag, OnDrag and PointerUp treat
    /// null as a refused press and do nothing with it.
    /// </summary>
    private GameObject createdObject;

    /// <summary>
    /// True while a press on a function tile may still be a tap. OnBeginDrag clears it once the
    /// pointer starts dragging, and PointerUp uses it to choose between opening the function panel
    /// and releasing a dragged block.
    /// </summary>
    private bool isClickCommand;

    /// <summary>
    /// Returns the command given to InitBlock; before InitBlock it returns the enum's default
    /// value.
    /// </summary>
    public CommandDetails.CommandActions GetCommandAction()
    {
        return commandAction;
    }

    /// <summary>
    /// Outcome of the most recent CheckIsDraggable call, read by MicroBehaviorLogGetCommand to
    /// choose the form of the pick-up record. It is written only inside CheckIsDraggable, and on
    /// paths that make no assignment it keeps whatever value it held before.
    /// </summary>
    MicroBehaviourEnum.RejectedReason rejectedReason;

    /// <summary>
    /// Binds the tile and must be called before any input reaches it. A commandLimit of -1 leaves
    /// the tile unlimited, 0 shows a used-up tile, and a positive number sets both the shown count
    /// and the ceiling that AddCountToLimit respects.
    /// </summary>
    public void InitBlock(CommandDetails.CommandActions commandAction, int commandLimit, CommandManagerBase commandManager)
    {
        // Stored first because SetCountLimit, called next, tests the command to skip function
        // tiles.
        this.commandAction = commandAction;
        this.commandManager = commandManager;

        SetCountLimit(commandLimit);

        // A missing sprite only logs an error and leaves the image unchanged; the rest of the
        // setup still runs, so the tile remains usable.
        Sprite sprite = GameSceneAssetRef.Instance.GetActionBlockSprite(this.commandAction);
        if (sprite != null)
        {
            lcActionBlocksUiManager.SetImageSprite(sprite);
        }
        else
        {
            Debug.LogError("Command sprite missing");
        }

        uiCamera = GameSceneAssetRef.Instance.GetCameraForInteraction();
    }

    // Use this for initialization
    void Start()
    {
        // Clears the held-block reference when the component starts, so the drag and release
        // handlers treat the tile as idle until a pointer down succeeds.
        createdObject = null;
    }

    /// <summary>
    /// Stores and displays a new remaining count, and is the only place countLimitMax is assigned.
    /// Worked example: a first call with 3 sets the ceiling to 3, stores 3 and shows 3. A later
    /// call with 2 leaves the ceiling at 3 and shows 2. A first call with -1 sets the ceiling to
    /// 999, stores -1 and hides the counter.
    /// </summary>
    private void SetCountLimit(int _count)
    {
        if (commandAction == CommandDetails.CommandActions.FunctionOne || commandAction == CommandDetails.CommandActions.FunctionTwo)
        {
            lcActionBlocksUiManager.HideLimitObject();

            // Returning here leaves countLimit at its initial -1, which the other checks treat as
            // unlimited, and leaves countLimitMax at -1.
            return;
        }

        // Only the first call on a non-function tile finds the ceiling negative, so later calls
        // never move it. The ceiling therefore always reflects the limit InitBlock passed in.
        if (countLimitMax < 0)
        {
            if (_count > 0)
            {
                countLimitMax = _count;
            }
            else
            {
                // Starting limits of zero or below get 999 as the ceiling. A tile that starts at 0
                // can therefore be raised by AddCountToLimit, up to 999.
                countLimitMax = 999;
            }
        }

        countLimit = _count;

        // A negative count hides the counter instead of showing a negative number.
        if (countLimit < 0)
        {
            lcActionBlocksUiManager.HideLimitObject();
        }
        else
        {
            // Passes the argument, which equals countLimit at this point.
            lcActionBlocksUiManager.SetCommandLimitText(_count);
        }

    }

    /// <summary>
    /// Tells whether the remaining count may move. It returns false for function tiles and for an
    /// unlimited tile at -1, and true otherwise. That includes a count of 0, so a used-up tile can
    /// be raised again.
    /// </summary>
    private bool CheckIfCanAddOrDeductLimit()
    {
        bool result = true;

        if (commandAction == CommandDetails.CommandActions.FunctionOne || commandAction == CommandDetails.CommandActions.FunctionTwo)
        {
            result = false;
        }

        if (countLimit == -1)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Gives one use back and redisplays the count, stopping at the ceiling. Example with a ceiling
    /// of 3: a count of 2 becomes 3, and a further call at 3 only prints a message and changes
    /// nothing. Function and unlimited tiles are ignored by the guard.
    /// </summary>
    public void AddCountToLimit()
    {
        if (CheckIfCanAddOrDeductLimit())
        {
            // The test uses the value after adding, so countLimit can reach countLimitMax through
            // this method but never pass it.
            if (countLimit + 1 <= countLimitMax)
            {
                SetCountLimit(countLimit + 1);
            }
            else
            {
                print("Try add exceed limit");
            }
        }
    }

    /// <summary>
    /// Takes one use away and redisplays the count. For example, 3 becomes 2, and 1 becomes 0,
    /// after which CheckIsDraggable refuses presses with the UsedUp reason. The guard leaves
    /// function tiles and unlimited tiles untouched.
    /// </summary>
    public void DeductCountToLimit()
    {
        // Prints on every call, including calls the guard below then ignores.
        print("Deducted Countlimit");

        if (CheckIfCanAddOrDeductLimit())
        {
            SetCountLimit(countLimit - 1);
        }
    }

    /// <summary>
    /// Decides whether a press may spawn a block and records the reason for a refusal in
    /// rejectedReason. The checks accumulate: result starts true and every rule after that can only
    /// set it to false, so no branch can re-allow a command that another rule refused. Outside
    /// tutorials only the count and the manager's CheckIsAbleToDragCommands apply. In a tutorial,
    /// rules keyed on game mode, program type, level key, stage ID and a tutorial state decide
    /// which commands may be picked up at each step.
    /// </summary>
    public bool CheckIsDraggable()
    {
        bool result = true;
        rejectedReason = MicroBehaviourEnum.RejectedReason.None;

        // Only a count of exactly 0 is the used-up case; unlimited (-1) and positive counts pass
        // this test.
        if (countLimit == 0)
        {
            rejectedReason = MicroBehaviourEnum.RejectedReason.UsedUp;
            result = false;
        }

        // A refusal from the manager sets no reason here; a reason is added only by the tutorial
        // section below, and only when a tutorial is shown.
        if (commandManager.CheckIsAbleToDragCommands(commandAction) == false)
        {
            result = false;
        }

        // Without a tutorial the method ends here. rejectedReason then holds UsedUp if that was
        // set above, and otherwise None.
        if (GameDataCtx.isShowTutorial == false) return result;

        // Learning Center rules. Explorer and Hour of Code share identical rules for stages 289
        // and 290, while the full version has its own rules grouped by level key.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
            {
                // Stage 289 allows one command per step. At state 1 only Forward passes, at state
                // 2 only RotateRight, at states 3 to 10 every command is refused, and at 0 or from
                // 11 on the tutorial adds no restriction.
                if (AccountManager.instance.ChosenStageId == 289)
                {
                    int state = LCInGameTutorial.instance.GetTutorialState();
                    if (state == 1)
                    {
                        if (commandAction != CommandDetails.CommandActions.Forward) result = false;
                    }
                    else if (state == 2)
                    {
                        if (commandAction != CommandDetails.CommandActions.RotateRight) result = false;
                    }
                    else if (state > 2 && state < 11)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.Instance.ChosenStageId == 290)
                {
                    // At stage 290 every command is refused until the tutorial state reaches 5.
                    if (LCInGameTutorial.instance.GetTutorialState() < 5)
                    {
                        result = false;
                    }
                }
            }
            else if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
            {
                // Same rules as the Explorer branch above, applied to the Hour of Code program
                // type.
                if (AccountManager.instance.ChosenStageId == 289)
                {
                    int state = LCInGameTutorial.instance.GetTutorialState();
                    if (state == 1)
                    {
                        if (commandAction != CommandDetails.CommandActions.Forward) result = false;
                    }
                    else if (state == 2)
                    {
                        if (commandAction != CommandDetails.CommandActions.RotateRight) result = false;
                    }
                    else if (state > 2 && state < 11)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.Instance.ChosenStageId == 290)
                {
                    if (LCInGameTutorial.instance.GetTutorialState() < 5)
                    {
                        result = false;
                    }
                }
            }
            else if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
            {
                // Full-version rules are grouped by level key, then by stage ID. The same stage ID
                // can appear under another level key or in MERS mode with slightly different
                // rules, so an edit here may need a matching edit there.
                if (AccountManager.instance.ChosenLevelKey == 1)
                {
                    if (AccountManager.instance.ChosenStageId == 50)
                    {
                        // Stage 50 allows only Up, and refuses even Up once the main panel holds
                        // exactly two commands. Example: with 0 or 1 commands placed, an Up press
                        // passes; with 2 placed, every press is refused.
                        if (commandAction != CommandDetails.CommandActions.Up)
                        {
                            result = false;
                        }
                        if (commandManager.GetCurrentMainPanelCommandCount() == 2)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 86)
                    {
                        // Stage 86 uses its own state getter and refuses every command while that
                        // state is 3 or lower.
                        if (LCInGameTutorial.instance.GetLevelOneStageTwoState() <= 3)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 87)
                    {
                        // Stage 87: at state 1 only Up passes. At state 2 only Up passes, and only
                        // while the main panel holds at most one command. Any other state adds no
                        // restriction.
                        int state = LCInGameTutorial.instance.GetLevelOneStageThreeState();
                        if (state == 1)
                        {
                            if (commandAction != CommandDetails.CommandActions.Up)
                            {
                                result = false;
                            }
                        }
                        else if (state == 2)
                        {
                            if (commandAction != CommandDetails.CommandActions.Up || commandManager.GetCurrentMainPanelCommandCount() > 1)
                            {
                                result = false;
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 88)
                    {
                        // Stages 88 and 1 refuse every command while the tutorial state is 3 or
                        // lower.
                        if (LCInGameTutorial.instance.GetTutorialState() <= 3)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 1)
                    {
                        if (LCInGameTutorial.instance.GetTutorialState() <= 3)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 11)
                    {
                        // Stage 11: state 1 asks for Loop and state 2 asks for Forward; other
                        // states add no restriction.
                        int state = LCInGameTutorial.instance.GetTutorialState();
                        if (state == 1)
                        {
                            if (commandAction != CommandDetails.CommandActions.Loop)
                            {
                                result = false;
                            }
                        }
                        else if (state == 2)
                        {
                            if (commandAction != CommandDetails.CommandActions.Forward)
                            {
                                result = false;
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 79)
                    {
                        // Stage 79: up to state 3 only RotateLeft passes, states 4 to 6 refuse
                        // everything, and from 7 on the tutorial adds no restriction.
                        int state = LCInGameTutorial.instance.GetTutorialState();
                        if (state <= 3)
                        {
                            if (commandAction != CommandDetails.CommandActions.RotateLeft)
                            {
                                result = false;
                            }
                        }
                        else if (state > 3 && state < 7)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 81)
                    {
                        // Stage 81 refuses every command while the tutorial state is 2 or lower.
                        if (LCInGameTutorial.instance.GetTutorialState() <= 2)
                        {
                            result = false;
                        }
                    }
                }
                else if (AccountManager.instance.ChosenLevelKey == 2)
                {
                    // Stage 155 follows stage 50 with Forward in place of Up. Only Forward passes,
                    // and nothing passes once the main panel holds exactly two commands.
                    if (AccountManager.instance.ChosenStageId == 155)
                    {
                        if (commandAction != CommandDetails.CommandActions.Forward)
                        {
                            result = false;
                        }
                        if (commandManager.GetCurrentMainPanelCommandCount() == 2)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 156)
                    {
                        // Stage 156 reads the same stage-two state getter as stage 86 and uses the
                        // same threshold.
                        int state = LCInGameTutorial.instance.GetLevelOneStageTwoState();
                        if (state <= 3)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 157)
                    {
                        // Stage 157 picks the required command from how many commands are already
                        // placed. Since && binds tighter than ||, the test reads as (count 0 and
                        // not RotateLeft) or (count 1 and not Forward). Example at state 1: an
                        // empty panel accepts only RotateLeft, one placed command accepts only
                        // Forward, and two or more accept anything. Every other state below 3,
                        // including 0 and 2, refuses all commands.
                        int state = LCInGameTutorial.instance.GetLevelOneStageThreeState();
                        if (state == 1)
                        {
                            if (commandManager.GetCurrentMainPanelCommandCount() == 0 && commandAction != CommandDetails.CommandActions.RotateLeft
                            || commandManager.GetCurrentMainPanelCommandCount() == 1 && commandAction != CommandDetails.CommandActions.Forward)
                            {
                                result = false;
                            }
                        }
                        else if (state < 3)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 8)
                    {
                        // Stage 8 refuses every command while the tutorial state is 3 or lower.
                        if (LCInGameTutorial.instance.GetTutorialState() <= 3)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 105)
                    {
                        // Stage 105: states up to 2 accept only Loop, state 3 only RotateRight,
                        // states 4 to 8 nothing, and 9 or above anything. The state getter is
                        // called again for each comparison.
                        if (LCInGameTutorial.instance.GetTutorialState() <= 2)
                        {
                            if (commandAction != CommandDetails.CommandActions.Loop)
                            {
                                result = false;
                            }
                        }
                        else if (LCInGameTutorial.instance.GetTutorialState() == 3)
                        {
                            if (commandAction != CommandDetails.CommandActions.RotateRight)
                            {
                                result = false;
                            }
                        }
                        else if (LCInGameTutorial.instance.GetTutorialState() >= 4 && LCInGameTutorial.instance.GetTutorialState() <= 8)
                        {
                            result = false;
                        }
                    }
                }
                else if (AccountManager.instance.ChosenLevelKey == 3)
                {
                    // Stage 182: tutorial state 3 accepts only RotateLeft. Otherwise, a
                    // GetLevelTwoStageTwentyEightState value of 3 also demands RotateLeft, and
                    // tutorial states 4 and 5 refuse everything.
                    if (AccountManager.instance.ChosenStageId == 182)
                    {
                        int state = LCInGameTutorial.instance.GetTutorialState();
                        if (state == 3 && commandAction != CommandDetails.CommandActions.RotateLeft)
                        {
                            result = false;
                        }
                        else if (LCInGameTutorial.instance.GetLevelTwoStageTwentyEightState() == 3 && commandAction != CommandDetails.CommandActions.RotateLeft)
                        {
                            result = false;
                        }
                        else if (state > 3 && state < 6)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 184)
                    {
                        // Stage 184 refuses every command while the tutorial state is 2 or lower.
                        if (LCInGameTutorial.instance.GetTutorialState() <= 2)
                        {
                            result = false;
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 206)
                    {
                        // Stage 206 is tested in else-if order, so the first matching state wins.
                        // Example: states up to 3 accept only FunctionOne, state 4 is caught by
                        // the last branch and refuses everything, 5 and 6 refuse, 7 accepts only
                        // FunctionOne, 8 and 9 refuse, and from 10 on the tutorial adds no
                        // restriction.
                        if (LCInGameTutorial.instance.GetTutorialState() <= 3)
                        {
                            if (commandAction != CommandDetails.CommandActions.FunctionOne)
                            {
                                result = false;
                            }
                        }
                        else if (LCInGameTutorial.instance.GetTutorialState() == 5)
                        {
                            result = false;
                        }
                        else if (LCInGameTutorial.instance.GetTutorialState() == 7)
                        {
                            if (commandAction != CommandDetails.CommandActions.FunctionOne)
                            {
                                result = false;
                            }
                        }
                        else if (LCInGameTutorial.instance.GetTutorialState() < 10)
                        {
                            result = false;
                        }
                    }
                }
            }
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            // MERS mode repeats most full-version rules by level key and stage ID, with no
            // program-type check, and adds rules for stages 119, 164 and 181.
            if (AccountManager.instance.ChosenLevelKey == 1)
            {
                if (AccountManager.instance.ChosenStageId == 50)
                {
                    if (commandAction != CommandDetails.CommandActions.Up)
                    {
                        result = false;
                    }
                    if (commandManager.GetCurrentMainPanelCommandCount() == 2)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 86)
                {
                    // Same threshold as Learning Center stage 86: refused while the stage-two
                    // state is 3 or lower.
                    int state = LCInGameTutorial.instance.GetLevelOneStageTwoState();
                    if (state <= 3)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 87)
                {
                    int state = LCInGameTutorial.instance.GetLevelOneStageThreeState();
                    if (state == 1)
                    {
                        if (commandAction != CommandDetails.CommandActions.Up)
                        {
                            result = false;
                        }
                    }
                    else if (state == 2)
                    {
                        if (commandAction != CommandDetails.CommandActions.Up || commandManager.GetCurrentMainPanelCommandCount() > 1)
                        {
                            result = false;
                        }
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 88)
                {
                    if (LCInGameTutorial.instance.GetTutorialState() <= 3)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 105)
                {
                    if (LCInGameTutorial.instance.GetTutorialState() <= 2)
                    {
                        if (commandAction != CommandDetails.CommandActions.Loop)
                        {
                            result = false;
                        }
                    }
                    else if (LCInGameTutorial.instance.GetTutorialState() == 3)
                    {
                        if (commandAction != CommandDetails.CommandActions.RotateRight)
                        {
                            result = false;
                        }
                    }
                    else if (LCInGameTutorial.instance.GetTutorialState() >= 4 && LCInGameTutorial.instance.GetTutorialState() <= 8)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 119)
                {
                    // Stage 119: while the GetLevelOneStageThirtyFiveState value is below 2, only
                    // Loop passes. When Loop is pressed with one command already in the main
                    // panel, the check itself activates the tutorial's TempLoopForTutorial object.
                    // That side effect happens inside the permission check, whatever the final
                    // result is.
                    int state = LCInGameTutorial.instance.GetLevelOneStageThirtyFiveState();
                    if (state < 2)
                    {
                        if (commandAction != CommandDetails.CommandActions.Loop)
                        {
                            result = false;
                        }
                        else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                        {
                            LCInGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                        }
                    }
                }
            }
            else if (AccountManager.instance.ChosenLevelKey == 2)
            {
                if (AccountManager.instance.ChosenStageId == 155)
                {
                    if (commandAction != CommandDetails.CommandActions.Forward)
                    {
                        result = false;
                    }
                    if (commandManager.GetCurrentMainPanelCommandCount() == 2)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 156)
                {
                    int state = LCInGameTutorial.instance.GetLevelOneStageTwoState();
                    if (state <= 3)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 157)
                {
                    int state = LCInGameTutorial.instance.GetLevelOneStageThreeState();
                    if (state == 1)
                    {
                        if (commandManager.GetCurrentMainPanelCommandCount() == 0 && commandAction != CommandDetails.CommandActions.RotateLeft
                            || commandManager.GetCurrentMainPanelCommandCount() == 1 && commandAction != CommandDetails.CommandActions.Forward)
                        {
                            result = false;
                        }
                    }
                    else if (state < 3)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 164)
                {
                    // Stage 164 demands a sequence by placed count while its
                    // GetLevelTwoStageTenState value is below 3. With 0 placed it needs Loop; with
                    // 1 placed it needs Forward and then also shows TempLoopForTutorial; with 2
                    // placed it needs Forward; 3 or more is unrestricted.
                    if (LCInGameTutorial.instance.GetLevelTwoStageTenState() < 3)
                    {
                        if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                        {
                            if (commandAction != CommandDetails.CommandActions.Loop)
                            {
                                result = false;
                            }
                        }
                        else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                        {
                            if (commandAction != CommandDetails.CommandActions.Forward)
                            {
                                result = false;
                            }
                            else
                            {
                                LCInGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                            }
                        }
                        else if (commandManager.GetCurrentMainPanelCommandCount() == 2)
                        {
                            if (commandAction != CommandDetails.CommandActions.Forward)
                            {
                                result = false;
                            }
                        }
                    }


                }
                else if (AccountManager.instance.ChosenStageId == 181)
                {
                    // Stage 181 repeats the stage 119 rule, using the same state getter and the
                    // same loop activation.
                    int state = LCInGameTutorial.instance.GetLevelOneStageThirtyFiveState();
                    if (state < 2)
                    {
                        if (commandAction != CommandDetails.CommandActions.Loop)
                        {
                            result = false;
                        }
                        else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                        {
                            LCInGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                        }
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 182)
                {
                    // Same three-part rule as Learning Center stage 182: RotateLeft at state 3 or
                    // at stage-twenty-eight state 3, and nothing at tutorial states 4 and 5.
                    int state = LCInGameTutorial.instance.GetTutorialState();
                    if (state == 3 && commandAction != CommandDetails.CommandActions.RotateLeft)
                    {
                        result = false;
                    }
                    else if (LCInGameTutorial.instance.GetLevelTwoStageTwentyEightState() == 3 && commandAction != CommandDetails.CommandActions.RotateLeft)
                    {
                        result = false;
                    }
                    else if (state > 3 && state < 6)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 184)
                {
                    if (LCInGameTutorial.instance.GetTutorialState() <= 2)
                    {
                        result = false;
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 206)
                {
                    // In MERS, stage 206 first reads GetLevelTwoStageFiftyTwoState. While that
                    // value is 8 or lower only FunctionOne passes, and the tutorial-state branches
                    // below are reached only once it exceeds 8. Unlike the Learning Center
                    // version, no final branch refuses states below 10.
                    if (LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() <= 8)
                    {
                        if (commandAction != CommandDetails.CommandActions.FunctionOne)
                        {
                            result = false;
                        }
                    }
                    else if (LCInGameTutorial.instance.GetTutorialState() <= 3)
                    {
                        if (commandAction != CommandDetails.CommandActions.FunctionOne)
                        {
                            result = false;
                        }
                    }
                    else if (LCInGameTutorial.instance.GetTutorialState() == 5)
                    {
                        result = false;
                    }
                    else if (LCInGameTutorial.instance.GetTutorialState() == 7)
                    {
                        if (commandAction != CommandDetails.CommandActions.FunctionOne)
                        {
                            result = false;
                        }
                    }
                }
            }
        }

        // When a tutorial is shown, the reason is always overwritten here. Any refusal, including
        // the used-up one, becomes Tutorial_Get, and a pass becomes None.
        if (!result)
        {
            rejectedReason = MicroBehaviourEnum.RejectedReason.Tutorial_Get;
        }
        else
        {
            rejectedReason = MicroBehaviourEnum.RejectedReason.None;
        }

        return result;
    }


    /// <summary>
    /// Writes the analytics record for picking a command from the palette, choosing its form from
    /// the reason the latest CheckIsDraggable call stored. Every record passes NotInPanel with
    /// index 0 twice, as a palette pick has no panel position. It also passes three answer
    /// snapshots taken from the manager at that moment: the main program, FunctionOne and
    /// FunctionTwo. An accepted pick also writes a tutorial-step record when the command matches
    /// what the current step asks for.
    /// </summary>
    private void MicroBehaviorLogGetCommand()
    {
        if (rejectedReason == MicroBehaviourEnum.RejectedReason.UsedUp)
        {
            MicroBehaviourManager.instance.AddDragCommandLog(true, commandAction, MicroBehaviourEnum.RejectedReason.UsedUp, MicroBehaviourEnum.Panel.NotInPanel, 0, MicroBehaviourEnum.Panel.NotInPanel, 0, commandManager.GetAnswerJson(), commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne), commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
        }
        else if (rejectedReason == MicroBehaviourEnum.RejectedReason.Tutorial_Get)
        {
            MicroBehaviourManager.instance.AddDragCommandLog(true, commandAction, MicroBehaviourEnum.RejectedReason.Tutorial_Get, MicroBehaviourEnum.Panel.NotInPanel, 0, MicroBehaviourEnum.Panel.NotInPanel, 0, commandManager.GetAnswerJson(), commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne), commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
        }
        else
        {
            // The accepted form uses the overload without a reason argument.
            MicroBehaviourManager.instance.AddDragCommandLog(true, commandAction, MicroBehaviourEnum.Panel.NotInPanel, 0, commandManager.GetAnswerJson(), commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne), commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
            #region Misbehaviour Tutorial Get command
            // Each tutorial record below matches one of the single-command steps in
            // CheckIsDraggable and is written only when the pressed command is the one that step
            // expects. Unlike CheckIsDraggable, the full-version branch here matches on stage ID
            // alone, without checking the level key.
            if (GameDataCtx.isShowTutorial)
            {
                if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
                {
                    if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
                    {
                        if (AccountManager.instance.ChosenStageId == 289)
                        {
                            int state = LCInGameTutorial.instance.GetTutorialState();
                            if (state == 1)
                            {
                                if (commandAction == CommandDetails.CommandActions.Forward)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip1_1F_Get, true);
                                }
                            }
                            else if (state == 2)
                            {
                                if (commandAction == CommandDetails.CommandActions.RotateRight)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip1_2TR_Get, true);
                                }
                            }
                        }
                    }
                    else if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
                    {
                        if (AccountManager.instance.ChosenStageId == 289)
                        {
                            int state = LCInGameTutorial.instance.GetTutorialState();
                            if (state == 1)
                            {
                                if (commandAction == CommandDetails.CommandActions.Forward)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip1_1F_Get, true);
                                }
                            }
                            else if (state == 2)
                            {
                                if (commandAction == CommandDetails.CommandActions.RotateRight)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip1_2TR_Get, true);
                                }
                            }
                        }
                    }
                    else if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
                    {
                        if (AccountManager.instance.ChosenStageId == 50)
                        {
                            if (commandAction == CommandDetails.CommandActions.Up)
                            {
                                // The main-panel count is read during pointer down, before this
                                // press's block is created. So the first Up at this step logs the
                                // 1N record, and any Up pressed once a command is placed logs 2N.
                                if (LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                                {
                                    if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                    {
                                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_1N_Get, true);
                                    }
                                    else
                                    {
                                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_2N_Get, true);
                                    }
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 87)
                        {
                            if (commandAction == CommandDetails.CommandActions.Up)
                            {
                                // Stage 87 uses the same count split as stage 50, with its own
                                // stage-three state and its own records.
                                if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                                {
                                    if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                    {
                                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_1N_Get, true);
                                    }
                                    else
                                    {
                                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_2N_Get, true);
                                    }
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 11)
                        {
                            if (commandAction == CommandDetails.CommandActions.Loop)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 1)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10703_Tip01_1LP_Get, true);
                                }
                            }
                            else if (commandAction == CommandDetails.CommandActions.Forward)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 2)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10703_Tip01_2F_Get, true);
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 79)
                        {
                            if (commandAction == CommandDetails.CommandActions.RotateLeft)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 3)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10801_Tip03_TL_Get, true);
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 155)
                        {
                            if (commandAction == CommandDetails.CommandActions.Forward)
                            {
                                if (LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                                {
                                    // Unlike stage 50, only counts 0 and 1 write a record here; a
                                    // Forward pressed with two or more commands placed writes
                                    // nothing.
                                    if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                    {
                                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20101_1F_Get, true);
                                    }
                                    else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                                    {
                                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20101_2F_Get, true);
                                    }
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 157)
                        {
                            // Stage 157 logs by command rather than by count: RotateLeft and
                            // Forward each have their own record at tutorial state 1.
                            if (LCInGameTutorial.instance.GetTutorialState() == 1)
                            {
                                if (commandAction == CommandDetails.CommandActions.RotateLeft)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_1TL_Get, true);
                                }
                                else if (commandAction == CommandDetails.CommandActions.Forward)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_2F_Get, true);
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 105)
                        {
                            if (commandAction == CommandDetails.CommandActions.Loop)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 2)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_LP_Get, true);
                                }
                            }
                            else if (commandAction == CommandDetails.CommandActions.RotateRight)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 3)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_TR_Get, true);
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 182)
                        {
                            if (commandAction == CommandDetails.CommandActions.RotateLeft)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 3)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip03_TL_Get, true);
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 206)
                        {
                            // The FunctionOne record here covers a pick-up at step 7. For function
                            // tiles this method runs from OnBeginDrag, so a plain tap at that step
                            // is recorded by ClickOpenFunctionPanel instead.
                            if (commandAction == CommandDetails.CommandActions.FunctionOne)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 7)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip05_F1_Get, true);
                                }
                            }
                        }
                    }
                }
                else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
                {
                    // MERS logging repeats the full-version tutorial records for the stages both
                    // modes share, again matching on stage ID alone.
                    if (AccountManager.instance.ChosenStageId == 50)
                    {
                        if (commandAction == CommandDetails.CommandActions.Up)
                        {
                            if (LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_1N_Get, true);
                                }
                                else
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_2N_Get, true);
                                }
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 87)
                    {
                        if (commandAction == CommandDetails.CommandActions.Up)
                        {
                            if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_1N_Get, true);
                                }
                                else
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_2N_Get, true);
                                }
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 105)
                    {
                        if (commandAction == CommandDetails.CommandActions.Loop)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 2)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_LP_Get, true);
                            }
                        }
                        else if (commandAction == CommandDetails.CommandActions.RotateRight)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_TR_Get, true);
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 155)
                    {
                        if (commandAction == CommandDetails.CommandActions.Forward)
                        {
                            if (LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20101_1F_Get, true);
                                }
                                else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                                {
                                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20101_2F_Get, true);
                                }
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 157)
                    {
                        if (LCInGameTutorial.instance.GetTutorialState() == 1)
                        {
                            if (commandAction == CommandDetails.CommandActions.RotateLeft)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_1TL_Get, true);
                            }
                            else if (commandAction == CommandDetails.CommandActions.Forward)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_2F_Get, true);
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 182)
                    {
                        if (commandAction == CommandDetails.CommandActions.RotateLeft)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip03_TL_Get, true);
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 206)
                    {
                        if (commandAction == CommandDetails.CommandActions.FunctionOne)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 7)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip05_F1_Get, true);
                            }
                        }
                    }
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Starts a pick. The press is refused while another command is being dragged or when
    /// CheckIsDraggable fails. Otherwise the method updates the tutorial hints, has the manager
    /// spawn an answer block and hands that block the event so the drag begins from it. A refused
    /// press leaves createdObject null, so the drag and release handlers then do nothing beyond
    /// restoring the tile's raycast flag.
    /// </summary>
    public void OnPointerDown(PointerEventData _EventData)
    {
        // Only one block can be in flight across the palette. This test runs before
        // CheckIsDraggable, so a blocked press neither changes rejectedReason nor logs anything.
        if (commandManager.GetIsAnyCommandDragging())
        {
            return;
        }

        bool isDraggable = CheckIsDraggable();
        if (!isDraggable)
        {
            return;
        }

        // Ordinary commands count as picked up on press and log at once. A press on a function
        // tile may turn out to be a tap that opens the panel, so its pick-up log waits for
        // OnBeginDrag.
        if (commandAction != CommandDetails.CommandActions.FunctionOne && commandAction != CommandDetails.CommandActions.FunctionTwo)
        {
            isClickCommand = false;

            MicroBehaviorLogGetCommand();

        }
        else
        {
            isClickCommand = true;
        }

        // Tutorial hints. The pointing hand or the levelTwentyOneObject held by LCInGameTutorial
        // is hidden when the learner presses a tile at its step. At some steps the
        // TempLoopForTutorial stored by ReleaseDraggingCommand is shown again.
        if (GameDataCtx.isShowTutorial)
        {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
            {
                if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
                {
                    if (AccountManager.Instance.ChosenStageId == 289)
                    {
                        LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                    }
                }
                else if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
                {
                    if (AccountManager.Instance.ChosenStageId == 289)
                    {
                        LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                    }
                }
                else if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
                {
                    if (AccountManager.instance.ChosenLevelKey == 1)
                    {
                        if (AccountManager.instance.ChosenStageId == 50)
                        {
                            LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                        }
                        else if (AccountManager.instance.ChosenStageId == 87)
                        {
                            LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                        }
                        else if (AccountManager.instance.ChosenStageId == 11)
                        {
                            LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                            // At stage 11 state 2, the Loop stored at state 1 is reactivated; the
                            // null test covers the case where no Loop was stored.
                            if (LCInGameTutorial.instance.GetTutorialState() == 2)
                            {
                                if (LCInGameTutorial.instance.TempLoopForTutorial != null)
                                {
                                    LCInGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 79)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenLevelKey == 2)
                    {
                        if (AccountManager.instance.ChosenStageId == 155)
                        {
                            LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                        }
                        else if (AccountManager.instance.ChosenStageId == 157)
                        {
                            LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                        }
                        else if (AccountManager.instance.ChosenStageId == 105)
                        {
                            LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                            // Stage 105 does the same at tutorial state 3, after hiding the
                            // levelTwentyOneObject.
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                if (LCInGameTutorial.instance.TempLoopForTutorial != null)
                                {
                                    LCInGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                                }
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenLevelKey == 3)
                    {
                        if (AccountManager.instance.ChosenStageId == 182)
                        {
                            LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                        }
                        else if (AccountManager.instance.ChosenStageId == 206)
                        {
                            // At stage 206 tutorial state 3 (with the stage-fifty-two state not at
                            // 8), the press opens the FunctionOne panel and advances the tutorial
                            // instead of spawning a block. The return comes before the raycast
                            // flag is turned off and before createdObject is set, so the later
                            // pointer up finds nothing to release.
                            if (LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 8)
                            {
                                LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                            }
                            else
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 3)
                                {
                                    commandManager.OpenNonMainPanel(CommandManagerDetails.PanelType.FunctionOne);
                                    LCInGameTutorial.instance.Tut_3_06_02();
                                    return;
                                }
                                if (LCInGameTutorial.instance.GetTutorialState() == 7)
                                {
                                    LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                                }
                            }

                        }
                    }
                }
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
            {
                // MERS hint handling follows the same pattern, including the stage 206 early
                // return.
                if (AccountManager.instance.ChosenLevelKey == 1)
                {
                    if (AccountManager.instance.ChosenStageId == 50)
                    {
                        LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                    }
                    else if (AccountManager.instance.ChosenStageId == 87)
                    {
                        LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                    }
                    else if (AccountManager.instance.ChosenStageId == 106)
                    {
                        // MERS stage 106 hides the levelTwentyOneObject and, at tutorial state 3,
                        // reactivates the stored loop if there is one.
                        LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                        if (LCInGameTutorial.instance.GetTutorialState() == 3)
                        {
                            if (LCInGameTutorial.instance.TempLoopForTutorial != null)
                            {
                                LCInGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 119)
                    {
                        LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                    }
                }
                else if (AccountManager.instance.ChosenLevelKey == 2)
                {
                    if (AccountManager.instance.ChosenStageId == 155)
                    {
                        LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                    }
                    else if (AccountManager.instance.ChosenStageId == 157)
                    {
                        LCInGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                    }
                    else if (AccountManager.instance.ChosenStageId == 164)
                    {
                        LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                    }
                    else if (AccountManager.instance.ChosenStageId == 181)
                    {
                        LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                    }
                    else if (AccountManager.instance.ChosenStageId == 182)
                    {
                        LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                    }
                    else if (AccountManager.instance.ChosenStageId == 206)
                    {
                        if (LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 8)
                        {
                            LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                        }
                        else
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                commandManager.OpenNonMainPanel(CommandManagerDetails.PanelType.FunctionOne);
                                LCInGameTutorial.instance.Tut_3_06_02();
                                return;
                            }
                            if (LCInGameTutorial.instance.GetTutorialState() == 7)
                            {
                                LCInGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                            }
                        }
                    }


                }
            }
        }

        // With raycastTarget off, the tile's image no longer catches raycasts while its block is
        // held, so raycasts reach whatever lies under the pointer. PointerUp turns it back on.
        gameObject.GetComponent<Image>().raycastTarget = false;

        // The code below reads LCActionBlocksAnswer from every created block, and If and Loop
        // blocks get their own setup before the drag starts.
        createdObject = commandManager.CreateCommandActionAnswerBlock(commandAction, false);

        if (commandAction == CommandDetails.CommandActions.If)
        {
            // A new If block starts with an empty JSON array.
            createdObject.GetComponent<LCIfActionBlock>().InitIf(false, new JSONArray(), commandManager);
        }
        else if (commandAction == CommandDetails.CommandActions.Loop)
        {
            // A new Loop block starts with 1 as its first InitLoop argument.
            createdObject.GetComponent<LCLoopActionBlock>().InitLoop(1, false, commandManager);
        }

        // Function tiles ask StartDrag for the function sound; the click sound plays for every
        // tile just before that.
        bool playFunctionSound = false;
        if (commandAction == CommandDetails.CommandActions.FunctionOne || commandAction == CommandDetails.CommandActions.FunctionTwo)
        {
            playFunctionSound = true;
        }
        AudioManager.instance.PlayClickCommand();
        createdObject.GetComponent<LCActionBlocksAnswer>().StartDrag(_EventData, false, playFunctionSound);
    }

    /// <summary>
    /// Fires once the pointer passes the drag threshold. For function tiles it turns the press from
    /// a possible tap into a drag and writes the pick-up log deferred from OnPointerDown. Ordinary
    /// tiles have logged already, so nothing happens for them.
    /// </summary>
    public void OnBeginDrag(PointerEventData _EventData)
    {
        // A refused press created no block, so there is nothing to log or convert.
        if (createdObject == null)
        {
            return;
        }

        if (commandAction == CommandDetails.CommandActions.FunctionOne || commandAction == CommandDetails.CommandActions.FunctionTwo)
        {
            isClickCommand = false;

            MicroBehaviorLogGetCommand();
        }
    }

    /// <summary>
    /// Passes each move event to the held block's Dragging; a refused press has no block and is
    /// ignored.
    /// </summary>
    public void OnDrag(PointerEventData _EventData)
    {
        if (createdObject == null)
        {
            return;
        }

        createdObject.GetComponent<LCActionBlocksAnswer>().Dragging(_EventData);
    }

    /// <summary>
    /// A release from the EventSystem plays the release sound; focus loss goes through the silent
    /// path instead.
    /// </summary>
    public void OnPointerUp(PointerEventData _EventData)
    {
        PointerUp(true);
    }

    /// <summary>
    /// Ends a press. The raycast flag is restored before the null test, so even a refused press or
    /// a tutorial press that returned early leaves the tile clickable. A function tile that was
    /// never dragged opens its panel and discards its block; any other press releases the block
    /// through ReleaseDraggingCommand. createdObject is cleared at the end either way, so a second
    /// call only resets the raycast flag.
    /// </summary>
    private void PointerUp(bool isPlayReleaseSFX)
    {
        gameObject.GetComponent<Image>().raycastTarget = true;

        if (createdObject == null)
        {
            return;
        }

        // A tap on a function tile. Only FunctionOne or FunctionTwo ever set isClickCommand, so
        // the MainPanel starting value below is always replaced.
        if (isClickCommand)
        {
            CommandManagerDetails.PanelType type = CommandManagerDetails.PanelType.MainPanel;
            if (commandAction == CommandDetails.CommandActions.FunctionOne)
            {
                type = CommandManagerDetails.PanelType.FunctionOne;
            }
            else if (commandAction == CommandDetails.CommandActions.FunctionTwo)
            {
                type = CommandManagerDetails.PanelType.FunctionTwo;
            }
            ClickOpenFunctionPanel(type);

            // The block is told the drag ended and is then destroyed, so a tap leaves no block
            // behind.
            createdObject.GetComponent<LCActionBlocksAnswer>().EndDrag(false, true);

            Destroy(createdObject);

            isClickCommand = false;
        }
        else
        {
            ReleaseDraggingCommand(isPlayReleaseSFX);
        }

        createdObject = null;
    }

    /// <summary>
    /// Opens the FunctionOne or FunctionTwo panel after a tap and logs a button touch; at certain
    /// tutorial steps it also advances the tutorial. Some of those steps return before
    /// OpenNonMainPanel, so no panel is opened here on those paths. Any other panel type logs an
    /// error and opens nothing.
    /// </summary>
    private void ClickOpenFunctionPanel(CommandManagerDetails.PanelType panelType)
    {
        switch (panelType)
        {
            case CommandManagerDetails.PanelType.FunctionOne:
                if (GameDataCtx.isShowTutorial)
                {
                    if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
                    {
                        if (AccountManager.instance.ChosenStageId == 206)
                        {
                            // At Learning Center stage 206 state 7, the tap advances the tutorial,
                            // records the FunctionOne throw step and returns without the button
                            // log or OpenNonMainPanel.
                            if (LCInGameTutorial.instance.GetTutorialState() == 7)
                            {
                                LCInGameTutorial.instance.Tut_3_06_02();

                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip05_F1_Throw, true);
                                return;
                            }
                        }
                    }
                    else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
                    {
                        if (AccountManager.instance.ChosenLevelKey == 2)
                        {
                            if (AccountManager.instance.ChosenStageId == 206)
                            {
                                // MERS stage 206: with a stage-fifty-two state of 3, the state is
                                // set to 4 before LevelTwoStageFiftyTwo runs, and the method then
                                // goes on to log and open the panel. With a state of 8,
                                // LevelTwoStageFiftyTwo runs and the method returns without
                                // opening it.
                                if (LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 3)
                                {
                                    LCInGameTutorial.instance.SetLevelTwoStageFiftyTwoState(4);
                                    LCInGameTutorial.instance.LevelTwoStageFiftyTwo();
                                }
                                else if (LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 8)
                                {
                                    LCInGameTutorial.instance.LevelTwoStageFiftyTwo();
                                    return;
                                }
                            }
                        }
                    }
                }
                // The touch-up log carries the active scene name and a fixed event label for this
                // tile.
                PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "click_FunctionOne");
                break;
            // FunctionTwo has no tutorial steps, so a tap always logs and opens its panel.
            case CommandManagerDetails.PanelType.FunctionTwo:
                PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "click_FunctionTwo");
                break;
            default:
                // Reached only by a panel type other than the two functions; the early return
                // skips OpenNonMainPanel.
                Debug.LogError("Should not go into this way: panelType = " + panelType + " . Please check.");
                return;
        }

        commandManager.OpenNonMainPanel(panelType);
    }

    /// <summary>
    /// Releases a dragged block. It logs a touch-up event named after the command, stores some
    /// tutorial loops, then calls EndDrag on the block. The main-panel count is read before
    /// EndDrag, so a count of 0 means the panel held nothing before this drop.
    /// </summary>
    private void ReleaseDraggingCommand(bool isPlayReleaseSFX)
    {
        // The event name joins drag_ with the enum value's name, for example drag_Forward.
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "drag_" + commandAction);

        if (createdObject != null)
        {
            if (GameDataCtx.isShowTutorial)
            {
                if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
                {
                    if (AccountManager.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
                    {
                        // At stage 11 state 1 and stage 105 state 2, a block dropped while the
                        // main panel is empty is stored as TempLoopForTutorial, which
                        // OnPointerDown later reactivates. The stored reference is the block
                        // itself; PointerUp clears createdObject afterwards but does not destroy
                        // the block.
                        if (AccountManager.instance.ChosenStageId == 11)
                        {
                            if (createdObject != null && commandManager.GetCurrentMainPanelCommandCount() == 0)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 1)
                                {
                                    LCInGameTutorial.instance.TempLoopForTutorial = createdObject;
                                }
                            }
                        }
                        else if (AccountManager.instance.ChosenStageId == 105)
                        {
                            if (createdObject != null && commandManager.GetCurrentMainPanelCommandCount() == 0)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 2)
                                {
                                    LCInGameTutorial.instance.TempLoopForTutorial = createdObject;
                                }
                            }
                        }
                    }
                }
                else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
                {
                    // MERS stores the loop for stage 105 at state 2. For level 2 stage 164, level
                    // 1 stage 119 and level 2 stage 181, it stores the first block dropped into an
                    // empty main panel whatever the tutorial state, and CheckIsDraggable
                    // reactivates it for those stages.
                    if (AccountManager.instance.ChosenStageId == 105)
                    {
                        if (createdObject != null && commandManager.GetCurrentMainPanelCommandCount() == 0)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 2)
                            {
                                LCInGameTutorial.instance.TempLoopForTutorial = createdObject;
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 105 || AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 164)
                    {
                        if (createdObject != null && commandManager.GetCurrentMainPanelCommandCount() == 0)
                        {
                            LCInGameTutorial.instance.TempLoopForTutorial = createdObject;
                        }
                    }
                    else if ((AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 119) || (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 181))
                    {
                        if (createdObject != null && commandManager.GetCurrentMainPanelCommandCount() == 0)
                        {
                            LCInGameTutorial.instance.TempLoopForTutorial = createdObject;
                        }
                    }
                }
            }
            // The release-sound flag is passed on: true after a real pointer up, false after focus
            // loss.
            createdObject.GetComponent<LCActionBlocksAnswer>().EndDrag(isPlayReleaseSFX);
        }
    }

    /// <summary>
    /// When the application loses focus, any press in progress is ended silently through the same
    /// path as a release. With no press in flight, this only turns the tile's raycast back on.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            PointerUp(false);
        }
    }
}
