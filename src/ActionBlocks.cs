/*
 * Turns a palette block into a source of draggable copies, and sends each press, drag and release
 * through a permission check, an analytics log and a drop decision. On press, CheckIsDraggable and
 * MicroBehaviorLogGetCommand run, then a clone of dragBlockPrefab is spawned. OnMouseDrag raises
 * the dragging flag, after which FixedUpdate keeps the clone under the pointer and times the hold
 * to tell a tap on a function block from a drag. On release the clone is placed into a container
 * through CommandManager and one use is deducted, or it is destroyed, or a tap opens a function
 * panel, and then a shared reset clears the gesture state. State is shared through the static
 * instances of CommandManager (lastHitCommands, isAnyCommandDragging) and InGameTutorial, whose
 * step counters decide per stage which blocks and drop targets are allowed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity sends OnMouseDown, OnMouseDrag and OnMouseUp to this component only when the pointer ray
/// hits a collider on its GameObject, so the palette block itself needs one. Each accepted press
/// creates at most one clone, which is held in createdObject until release.
/// </summary>
public class ActionBlocks : MonoBehaviour
{
    /// <summary>
    /// The command this palette block spawns. FunctionOne and FunctionTwo are handled differently
    /// throughout: a quick tap on them opens a function panel instead of dragging, and they never
    /// show or change a use limit.
    /// </summary>
    public CommandManager.CommandActions commandAction;
    public bool isLightUp;
    /// <summary>
    /// Cloned on each accepted press. The code uses the clone's ActionBlocksAnswer, RectTransform
    /// and BoxCollider without null checks, so the prefab must carry all three.
    /// </summary>
    public GameObject dragBlockPrefab;
    /// <summary>
    /// Badge that holds the remaining-uses text. SetCountLimit hides it when the limit is the
    /// unlimited value 999.
    /// </summary>
    public GameObject commandLimitObjet;
    public Text commandLimit;
    /// <summary>
    /// Turns the pointer position into a world point, both when the clone is created and on every
    /// fixed step while it is dragged.
    /// </summary>
    public Camera uiCamera;

    private RaycastHit2D hit;
    /// <summary>
    /// Set by OnMouseDrag once a drag passes CheckIsDraggable and read by FixedUpdate to move the
    /// clone. It is cleared only in the shared reset at the end of OnMouseUp.
    /// </summary>
    private bool dragging = false;
    /// <summary>
    /// The drag copy made from dragBlockPrefab on press. It is null before the first press, after
    /// each completed release, and when the stage 206 tutorial withholds the clone; in that last
    /// case OnMouseUp takes its no-clone branch.
    /// </summary>
    private GameObject createdObject;
    /// <summary>
    /// Seconds of fixed steps counted while dragging. It is compared against 0.2 to tell a tap on a
    /// function block from a drag, and it is reset to zero on release.
    /// </summary>
    private float timeClicked = 0;
    /// <summary>
    /// Remaining uses of this block. 999 stands for no limit, and SetCountLimit maps an incoming -1
    /// to it. At 0 the block cannot be picked up.
    /// </summary>
    private int countLimit = 999;
    /// <summary>
    /// True while a function block has been held for 0.2 seconds or less. OnMouseUp reads it to
    /// open a function panel instead of placing the clone.
    /// </summary>
    private bool isCreateByClick = false;
    /// <summary>
    /// World point under the pointer at press time. FixedUpdate leaves the clone where it was
    /// spawned until the pointer's point differs from this one.
    /// </summary>
    private Vector3 mouseDownPos;
    /// <summary>
    /// Why the last pick-up was refused. CheckIsDraggable writes it and MicroBehaviorLogGetCommand
    /// reads it. Outside the tutorial, it is set to UsedUp at a zero limit and to None otherwise.
    /// </summary>
    private MicroBehaviourEnum.RejectedReason rejectedReason;

    private void Start()
    {
        // Starting with no clone keeps OnMouseUp's clone branch closed until OnMouseDown has made
        // one.
        createdObject = null;
    }

    /// <summary>
    /// Runs on the physics step. Inside FixedUpdate, Time.deltaTime reports the fixed step length,
    /// so timeClicked grows by one step per call and the 0.2 second threshold is reached after a
    /// fixed number of steps, not frames.
    /// </summary>
    private void FixedUpdate()
    {
        if (dragging)
        {
            timeClicked += Time.deltaTime;
            // && binds tighter than ||, so this reads: held longer than 0.2 s, or the block is not
            // a function block. Non-function blocks therefore follow the pointer from the first
            // step. A function block held for 0.15 s takes the else branch and counts as a tap,
            // while at 0.25 s it starts following the pointer.
            if (timeClicked > 0.2f || commandAction != CommandManager.CommandActions.FunctionOne && commandAction != CommandManager.CommandActions.FunctionTwo)
            {
                // No clone exists when OnMouseDown withheld it on stage 206, so in that case only
                // the tap flag is updated.
                if (createdObject != null)
                {
                    Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
                    Debug.DrawRay(ray.origin, ray.direction * 10000, Color.green);

                    // The clone is placed 9.5 world units along the camera ray through the
                    // pointer. OnMouseDown uses the same depth for mouseDownPos, so the two points
                    // can be compared directly.
                    Vector3 newPosition = ray.origin + ray.direction * 9.5f;

                    // While the pointer has not moved since the press, the computed point equals
                    // mouseDownPos and the clone keeps its spawn position over the palette block.
                    // Any movement snaps it under the pointer.
                    if (mouseDownPos != newPosition)
                    {
                        createdObject.transform.position = newPosition;
                    }
                }
                // Past the tap window a function block is being dragged, so OnMouseUp must not
                // treat the release as a click.
                isCreateByClick = false;
            }
            else
            {
                // Within the window the press still counts as a tap. OnMouseUp uses this flag, not
                // a distance check, to decide whether to open a function panel.
                isCreateByClick = true;
            }

            
        }
    }

    /// <summary>
    /// Sets the remaining-use count and its badge text. For example, SetCountLimit(-1) stores 999,
    /// writes "999" and hides the badge, while SetCountLimit(3) writes "3" and leaves the badge's
    /// active state as it is. Function blocks are skipped entirely, so their badge text is never
    /// written.
    /// </summary>
    public void SetCountLimit(int _count)
    {
        if (commandAction == CommandManager.CommandActions.FunctionOne || commandAction == CommandManager.CommandActions.FunctionTwo)
            return;

        if (_count == -1)
            _count = 999;

        countLimit = _count;
        commandLimit.text = $"{countLimit}";

        // Only the unlimited value changes visibility here. No branch in this method activates the
        // badge, so a limited count is shown only if the badge is already active.
        if (countLimit == 999)
            commandLimitObjet.SetActive(false);
    }

    /// <summary>
    /// Gives one use back to the block through SetCountLimit; for example, 2 becomes 3 and the
    /// badge text follows.
    /// </summary>
    public void AddCountToLimit()
    {
        if (commandAction == CommandManager.CommandActions.FunctionOne || commandAction == CommandManager.CommandActions.FunctionTwo)
            return;

        SetCountLimit(countLimit + 1);
    }

    /// <summary>
    /// Called in OnMouseUp after a drop is placed, taking one use: 1 becomes 0, after which
    /// CheckIsDraggable refuses the block with UsedUp. For function blocks, SetCountLimit itself
    /// returns before changing anything.
    /// </summary>
    public void DeductCountToLimit()
    {
        if (commandAction == CommandManager.CommandActions.FunctionOne || commandAction == CommandManager.CommandActions.FunctionOne)
            return;

        SetCountLimit(countLimit - 1);
    }

    /// <summary>
    /// Decides whether the block may be picked up now and records why not in rejectedReason. It is
    /// called on press, on every OnMouseDrag frame and on release, so its answer can change within
    /// one gesture. Each rule below can only turn isDraggable from true to false: any single rule
    /// is enough to refuse, and no later rule can allow the block again.
    /// </summary>
    public bool CheckIsDraggable()
    {
        bool isDraggable = true;

        // Recorded before the general checks. When the tutorial is on, the final block of this
        // method overwrites it with Tutorial_Get or None.
        if (countLimit == 0)
        {
            rejectedReason = MicroBehaviourEnum.RejectedReason.UsedUp;
        }
        else
        {
            rejectedReason = MicroBehaviourEnum.RejectedReason.None;
        }

        // Global gates. The block is refused unless CommandManager reports areCommandsRunning as
        // true. It is also refused while a loop or if container, the leave-room dialog or the
        // camera-permission prompt is open, or when no uses remain.
        if (!CommandManager.instance.areCommandsRunning || CommandManager.instance.loopContainerOpen || CommandManager.instance.ifContainerOpen ||
            countLimit == 0 || StageResult.instance.leaveRoomOpen || CommandManager.instance.isCameraPermissionOpen)
        {
            isDraggable = false;
        }

        // In scenes whose name contains ARGameMode, the multiplayer reconnect panel, the pause
        // overlay, the observer view or the tutorial overlay also blocks pick-up.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            if (CommandManager.instance.multiplayerManager.reconnectingPanel.activeSelf || CommandManager.instance.isCameraPermissionOpen ||
                CommandManager.instance.multiplayerManager.GetIsPauseOverlayOpen() || CommandManager.instance.multiplayerManager.GetIsObserverOpen()
                || TutorialManager.instance.overlay.activeSelf)
            {
                isDraggable = false;
            }
        }
    
        // While either function panel is open, the function blocks cannot be dragged or tapped,
        // because OnMouseUp also returns on refusal. So no function panel can be opened from the
        // palette while one is open, but ordinary commands stay available.
        if (CommandManager.instance.isFunctionOneOpen || CommandManager.instance.isFunctionTwoOpen)
        {
            if (commandAction == CommandManager.CommandActions.FunctionOne || commandAction == CommandManager.CommandActions.FunctionTwo)
            {
                isDraggable = false;
            }
        }

        // Tutorial rules. Checks keyed by ChosenStageId alone use the shared GetTutorialState
        // counter; those inside the ChosenLevelKey blocks use per-stage state getters. Some stage
        // ids, such as 105, 182 and 206, match both kinds, and then both sets of rules apply
        // together.
        if (GameDataCtx.isShowTutorial)
        {
            // Stages 88 and 8 lock the whole palette until the tutorial state passes 3.
            if (AccountManager.instance.ChosenStageId == 88 || AccountManager.instance.ChosenStageId == 8)
            {
                if (InGameTutorial.instance.GetTutorialState() <= 3)
                {
                    isDraggable = false;
                }
            }

            // Stage 1 follows the same rule: nothing can be picked up through state 3.
            if (AccountManager.instance.ChosenStageId == 1)
            {
                if (InGameTutorial.instance.GetTutorialState() <= 3)
                {
                    isDraggable = false;
                }
            }

            // Stage 11 allows one block type at a time: only Loop at state 1, only Forward at
            // state 2. Any other state adds no restriction here.
            if (AccountManager.instance.ChosenStageId == 11)
            {
                if (InGameTutorial.instance.GetTutorialState() == 1)
                {
                    if (commandAction != CommandManager.CommandActions.Loop)
                    {
                        isDraggable = false;
                    }
                }
                else if (InGameTutorial.instance.GetTutorialState() == 2)
                {
                    if (commandAction != CommandManager.CommandActions.Forward)
                    {
                        isDraggable = false;
                    }
                }
            }

            // Stage 79 allows only RotateLeft through state 3, and nothing at all from state 4 on;
            // on most other stages, later states lift the restriction instead.
            if (AccountManager.instance.ChosenStageId == 79)
            {
                if (InGameTutorial.instance.GetTutorialState() <= 3)
                {
                    if (commandAction != CommandManager.CommandActions.RotateLeft)
                    {
                        isDraggable = false;
                    }
                }
                else
                {
                    isDraggable = false;
                }
            }

            // Stage 81 locks the palette through state 2.
            if (AccountManager.instance.ChosenStageId == 81)
            {
                if (InGameTutorial.instance.GetTutorialState() <= 2)
                {
                    isDraggable = false;
                }
            }

            // Stage 105 allows only Loop through state 2, only RotateRight at state 3, nothing at
            // states 4 to 8, and has no restriction from state 9.
            if (AccountManager.instance.ChosenStageId == 105)
            {
                if (InGameTutorial.instance.GetTutorialState() <= 2)
                {
                    if (commandAction != CommandManager.CommandActions.Loop)
                    {
                        isDraggable = false;
                    }
                    
                }
                else if (InGameTutorial.instance.GetTutorialState() == 3)
                {
                    if (commandAction != CommandManager.CommandActions.RotateRight)
                    {
                        isDraggable = false;
                    }
                }
                else if (InGameTutorial.instance.GetTutorialState() >= 4 && InGameTutorial.instance.GetTutorialState() <= 8)
                {
                    isDraggable = false;
                }
            }

            // Stage 182 restricts only state 3, to RotateLeft, while stage 184 below locks the
            // palette through state 2.
            if (AccountManager.instance.ChosenStageId == 182 && InGameTutorial.instance.GetTutorialState() == 3)
            {
                if (commandAction != CommandManager.CommandActions.RotateLeft)
                {
                    isDraggable = false;
                }
            }

            if (AccountManager.instance.ChosenStageId == 184 && InGameTutorial.instance.GetTutorialState() <= 2)
            {
                isDraggable = false;
            }

            // Stage 206 teaches function one: through state 3 and again at state 7 only the
            // FunctionOne block may be used, and at state 5 nothing may. States 4, 6 and above 7
            // add no restriction here.
            if (AccountManager.instance.ChosenStageId == 206)
            {
                if (InGameTutorial.instance.GetTutorialState() <= 3)
                {
                    if (commandAction != CommandManager.CommandActions.FunctionOne)
                    {
                        isDraggable = false;
                    }
                }
                else if (InGameTutorial.instance.GetTutorialState() == 5)
                {
                    isDraggable = false;
                }
                else if (InGameTutorial.instance.GetTutorialState() == 7)
                {
                    if (commandAction != CommandManager.CommandActions.FunctionOne)
                    {
                        isDraggable = false;
                    }
                }
            }

            // Level 1 tutorials, keyed by stage id together with ChosenLevelKey.
            if (AccountManager.instance.ChosenLevelKey == 1)
            {
                // Stage 50 allows only Up, and it refuses every pick-up while
                // entireListCommandCount equals 2.
                if (AccountManager.instance.ChosenStageId == 50)
                {
                    if (commandAction != CommandManager.CommandActions.Up)
                    {
                        isDraggable = false;
                    }

                    if (CommandManager.instance.entireListCommandCount == 2)
                    {
                        isDraggable = false;
                    }
                }

                // Stage 86 locks the palette while its step, read through
                // GetLevelOneStageTwoState, is 3 or lower.
                if (AccountManager.instance.ChosenStageId == 86)
                {
                    int levelOneStageTwTn = InGameTutorial.instance.GetLevelOneStageTwoState();

                    if (levelOneStageTwTn <= 3)
                    {
                        isDraggable = false;
                    }
                }

                // Stage 87 allows only Up at step 1 and nothing at step 2. Other steps add no
                // restriction.
                if (AccountManager.instance.ChosenStageId == 87)
                {
                    int levelOneStageThree = InGameTutorial.instance.GetLevelOneStageThreeState();

                    if (levelOneStageThree == 1)
                    {
                        if (commandAction != CommandManager.CommandActions.Up)
                        {
                            isDraggable = false;
                        }
                    }
                    
                    if (levelOneStageThree == 2)
                    {
                        isDraggable = false;
                    }
                }

                // At step 1, level 1 stage 105 scripts the lesson by program length: with no
                // commands only Loop may be taken, and with one command only RotateRight. Allowing
                // RotateRight also activates TempLoopForTutorial, so this check has a visible
                // effect every time it runs, including on every drag frame.
                if (AccountManager.instance.ChosenStageId == 105)
                {
                    if (InGameTutorial.instance.GetLevelOneStageTwentyOneState() == 1)
                    {
                        if (CommandManager.instance.entireListCommandCount == 0)
                        {
                            if (commandAction != CommandManager.CommandActions.Loop)
                            {
                                isDraggable = false;
                            } 
                        }
                        else if (CommandManager.instance.entireListCommandCount == 1)
                        {
                            if (commandAction != CommandManager.CommandActions.RotateRight)
                            {
                                isDraggable = false;
                            }
                            else
                            {
                                InGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                            }
                        }
                    }
                }

                // Stage 119 allows only Loop below step 2. When the program already holds one
                // command, a permitted Loop pick-up also activates TempLoopForTutorial.
                if (AccountManager.instance.ChosenStageId == 119)
                {
                    int levelOneStageThirtyFive = InGameTutorial.instance.GetLevelOneStageThirtyFiveState();

                    if (levelOneStageThirtyFive < 2)
                    {
                        if (commandAction != CommandManager.CommandActions.Loop)
                        {
                            isDraggable = false;
                        }
                        else if (CommandManager.instance.entireListCommandCount == 1)
                        {
                            InGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                        }
                    }

                }
            }

            // Level 2 tutorials apply the same kinds of rules to other stage ids, and several of
            // them read the level 1 state getters.
            if (AccountManager.instance.ChosenLevelKey == 2)
            {
                // Stage 155 allows only Forward, and it refuses everything while
                // entireListCommandCount equals 2.
                if (AccountManager.instance.ChosenStageId == 155)
                {
                    if (commandAction != CommandManager.CommandActions.Forward)
                    {
                        isDraggable = false;
                    }
                    
                    if (CommandManager.instance.entireListCommandCount == 2)
                    {
                        isDraggable = false;
                    }
                }

                // Stage 156 locks the palette while GetLevelOneStageTwoState is 3 or lower, the
                // same getter that stage 86 reads.
                if (AccountManager.instance.ChosenStageId == 156)
                {
                    int levelTwoStageTwo = InGameTutorial.instance.GetLevelOneStageTwoState();

                    if (levelTwoStageTwo <= 3)
                    {
                        isDraggable = false;
                    }
                }

                // At step 1 of stage 157, the first block must be RotateLeft and every later one
                // Forward. Step 2 locks the palette.
                if (AccountManager.instance.ChosenStageId == 157)
                {
                    int levelTwoStageThree = InGameTutorial.instance.GetLevelOneStageThreeState();

                    if (levelTwoStageThree == 1)
                    {
                        if (CommandManager.instance.entireListCommandCount == 0)
                        {
                            if (commandAction != CommandManager.CommandActions.RotateLeft)
                            {
                                isDraggable = false;
                            }
                        }
                        else
                        {
                            if (commandAction != CommandManager.CommandActions.Forward)
                            {
                                isDraggable = false;
                            }
                        }
                    }

                    if (levelTwoStageThree == 2)
                    {
                        isDraggable = false;
                    }
                }

                // Before step 3, stage 164 scripts the first three blocks by program length: Loop,
                // then Forward (which also activates TempLoopForTutorial), then Forward again.
                // From three commands on, no block is restricted here.
                if (AccountManager.instance.ChosenStageId == 164)
                {
                    int levelOneStageTen = InGameTutorial.instance.GetLevelTwoStageTenState();

                    if (levelOneStageTen < 3)
                    {
                        if (CommandManager.instance.entireListCommandCount == 0)
                        {
                            if (commandAction != CommandManager.CommandActions.Loop)
                            {
                                isDraggable = false;
                            }
                        }
                        else if (CommandManager.instance.entireListCommandCount == 1)
                        {
                            if (commandAction != CommandManager.CommandActions.Forward)
                            {
                                isDraggable = false;
                            }
                            else
                            {
                                InGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                            }
                        }
                        else if (CommandManager.instance.entireListCommandCount == 2)
                        {
                            if (commandAction != CommandManager.CommandActions.Forward)
                            {
                                isDraggable = false;
                            }
                        }
                    }
                }

                // Stage 181 applies the stage 119 rule and reads the same
                // GetLevelOneStageThirtyFiveState step.
                if (AccountManager.instance.ChosenStageId == 181)
                {
                    int levelOneStageThirtyFive = InGameTutorial.instance.GetLevelOneStageThirtyFiveState();

                    if (levelOneStageThirtyFive < 2)
                    {
                        if (commandAction != CommandManager.CommandActions.Loop)
                        {
                            isDraggable = false;
                        }
                        else if (CommandManager.instance.entireListCommandCount == 1)
                        {
                            InGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                        }
                    }

                }

                // Level 2 stage 182 allows only RotateLeft, and only while its step is 3; every
                // other step locks the palette. The state is printed on every call, which during a
                // drag means once per frame.
                if (AccountManager.instance.ChosenStageId == 182)
                {
                    print("InGameTutorial.instance.GetLevelTwoStageTwentyEightState () :: " + InGameTutorial.instance.GetLevelTwoStageTwentyEightState());
                    if (InGameTutorial.instance.GetLevelTwoStageTwentyEightState() == 3)
                    {
                        if (commandAction != CommandManager.CommandActions.RotateLeft)
                        {
                            isDraggable = false;
                        }
                    }
                    else
                    {
                        isDraggable = false;
                    }
                }

                // Level 2 stage 206 allows only FunctionOne while its step is 8 or lower.
                if (AccountManager.instance.ChosenStageId == 206)
                {
                    if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() <= 8)
                    {
                        if (commandAction != CommandManager.CommandActions.FunctionOne)
                        {
                            isDraggable = false;
                        }
                    }

                }
            }

            // The reason is rewritten on every tutorial call. Tutorial_Get here replaces a UsedUp
            // recorded above, and None clears a reason left over from an earlier refusal.
            if (!isDraggable)
            {
                rejectedReason = MicroBehaviourEnum.RejectedReason.Tutorial_Get;
            }
            else
            {
                rejectedReason = MicroBehaviourEnum.RejectedReason.None;
            }
        }

        return isDraggable;
    }

    /// <summary>
    /// Logs a pick-up attempt: the leading true marks a get, while OnMouseUp passes false for a
    /// put. Each log carries the current programs of the main panel and both function panels. A
    /// refused attempt is logged with its reason and NotInPanel placeholders; an accepted one uses
    /// the shorter overload. Only OnMouseDown calls this, and it does so before returning on
    /// refusal, so refusals are logged too.
    /// </summary>
    private void MicroBehaviorLogGetCommand()
    {
        if (rejectedReason == MicroBehaviourEnum.RejectedReason.UsedUp)
        {
            MicroBehaviourManager.instance.AddDragCommandLog(true, commandAction,
                MicroBehaviourEnum.RejectedReason.UsedUp, MicroBehaviourEnum.Panel.NotInPanel, 0, MicroBehaviourEnum.Panel.NotInPanel, 0,
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
            
        }
        else if (rejectedReason == MicroBehaviourEnum.RejectedReason.Tutorial_Get)
        {
            MicroBehaviourManager.instance.AddDragCommandLog(true, commandAction,
                MicroBehaviourEnum.RejectedReason.Tutorial_Get, MicroBehaviourEnum.Panel.NotInPanel, 0, MicroBehaviourEnum.Panel.NotInPanel, 0,
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
        }
        else
        {
            MicroBehaviourManager.instance.AddDragCommandLog(true, commandAction,
                MicroBehaviourEnum.Panel.NotInPanel, 0, CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));


            // Tutorial progress logs. For the Up block at step 1 of stages 50 and 87, an empty
            // program logs the first-block event and any other count logs the second-block event.
            if (GameDataCtx.isShowTutorial)
            {
                if (AccountManager.instance.ChosenStageId == 50)
                {
                    if (commandAction == CommandManager.CommandActions.Up && InGameTutorial.instance.GetLevelOneStageOneState() == 1)
                    {
                        if (CommandManager.instance.entireListCommandCount == 0)
                        {
                            MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_1N_Get, true);
                        }
                        else
                        {
                            MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_2N_Get, true);
                        }
                    }
                }
                else if (AccountManager.instance.ChosenStageId == 87)
                {
                    if (commandAction == CommandManager.CommandActions.Up && InGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                    {
                        if (CommandManager.instance.entireListCommandCount == 0)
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

        }
    }

    /// <summary>
    /// Starts a gesture: checks and logs the pick-up, hides the tutorial hint that pointed at this
    /// block, then spawns the drag clone. The check result is not kept; OnMouseDrag and OnMouseUp
    /// each run the check again.
    /// </summary>
    private void OnMouseDown()
    {
        bool isStart = CheckIsDraggable();

        // Logging comes before the refusal return so that refused attempts are recorded with the
        // reason CheckIsDraggable just set.
        MicroBehaviorLogGetCommand();

        if (!isStart)
            return;      

        // Hides the tutorial hand and hint objects once the player picks up the block they pointed
        // at. Where TempLoopForTutorial is turned on (stage 11 state 2, stage 105 state 3), it is
        // null-checked first.
        if (GameDataCtx.isShowTutorial)
        {
            if (AccountManager.instance.ChosenStageId == 11)
            {
                InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                if (InGameTutorial.instance.GetTutorialState() == 2)
                {
                    if (InGameTutorial.instance.TempLoopForTutorial != null)
                    {
                        InGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                    }
                }
            }
            if (AccountManager.instance.ChosenStageId == 79)
            {
                if (InGameTutorial.instance.GetTutorialState() == 3)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }
            }
            if (AccountManager.instance.ChosenStageId == 105)
            {
                InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                if (InGameTutorial.instance.GetTutorialState() == 3)
                {
                    if (InGameTutorial.instance.TempLoopForTutorial != null)
                    {
                        InGameTutorial.instance.TempLoopForTutorial.SetActive(true);
                    }
                }

            }
            if (AccountManager.instance.ChosenStageId == 182)
            {
                if (InGameTutorial.instance.GetTutorialState() == 3)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }
            }

            // At stage 206 state 3 the press opens function one at once and advances the tutorial
            // through Tut_3_06_02. It returns before a clone is made for this press, so the
            // release takes OnMouseUp's no-clone path.
            if (AccountManager.instance.ChosenStageId == 206)
            {
                if (InGameTutorial.instance.GetTutorialState() == 3)
                {
                    CommandManager.instance.FunctionOneCommand();
                    InGameTutorial.instance.Tut_3_06_02();

                    return;
                }
                else if (InGameTutorial.instance.GetTutorialState() == 7)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }
            }

            if (AccountManager.instance.ChosenLevelKey == 1)
            {
                if (AccountManager.instance.ChosenStageId == 50)
                {
                    InGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                }

                if (AccountManager.instance.ChosenStageId == 87)
                {
                    InGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                }

                if(AccountManager.instance.ChosenStageId == 105)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }

                if (AccountManager.instance.ChosenStageId == 42)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }

                if (AccountManager.instance.ChosenStageId == 119)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }
            }

            if (AccountManager.instance.ChosenLevelKey == 2)
            {
                if (AccountManager.instance.ChosenStageId == 155)
                {
                    InGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                }

                if (AccountManager.instance.ChosenStageId == 157)
                {
                    InGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                }

                if (AccountManager.instance.ChosenStageId == 164)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }

                if (AccountManager.instance.ChosenStageId == 181)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }

                if (AccountManager.instance.ChosenStageId == 182)
                {
                    InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                }

                // On level 2 stage 206 the hint is hidden only at step 8, the step where a
                // FunctionOne tap is handled by the tutorial.
                if (AccountManager.instance.ChosenStageId == 206)
                {
                    if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 8)
                    {
                        InGameTutorial.instance.levelTwentyOneObject.SetActive(false);
                    }
                }
            }

        }

        // The pointer's world point at press, 9.5 units along the camera ray, is stored so
        // FixedUpdate can tell whether the pointer has moved.
        Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
        Vector3 newPosition = ray.origin + ray.direction * 9.5f;

        mouseDownPos = newPosition;

        // On level 2 stage 206, no clone is made while the tutorial is at step 3 or below, so
        // those presses can only act as taps. With the tutorial off, or from step 4, a clone is
        // made as on every other stage.
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 206)
        {
            if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() > 3 || !GameDataCtx.isShowTutorial)
            {
                // The clone starts at the palette block's local position under the same parent and
                // has its dragging flag set. It also gets a bottom-right anchor and pivot plus a
                // fixed collider centre and size.
                createdObject = Instantiate(dragBlockPrefab, transform.localPosition, Quaternion.identity, transform.parent);
                createdObject.GetComponent<ActionBlocksAnswer>().dragging = true;

                RectTransform rt = createdObject.GetComponent<RectTransform>();
                rt.anchorMin = new Vector2(1, 0);
                rt.anchorMax = new Vector2(1, 0);
                rt.pivot = new Vector2(1, 0);
                createdObject.GetComponent<BoxCollider>().center = new Vector3(-230, 65, 0);
                createdObject.GetComponent<BoxCollider>().size = new Vector3(425, 10, 250);
            }
        }
        else
        {
            // Same clone setup as above, for every other stage.
            createdObject = Instantiate(dragBlockPrefab, transform.localPosition, Quaternion.identity, transform.parent);
            createdObject.GetComponent<ActionBlocksAnswer>().dragging = true;

            RectTransform rt = createdObject.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(1, 0);
            rt.anchorMax = new Vector2(1, 0);
            rt.pivot = new Vector2(1, 0);
            createdObject.GetComponent<BoxCollider>().center = new Vector3(-230, 65, 0);
            createdObject.GetComponent<BoxCollider>().size = new Vector3(425, 10, 250);
        }

            
        AudioManager.instance.PlayClickCommand();

        // Clears the drop target so that OnMouseUp cannot read a target left over from an earlier
        // gesture.
        CommandManager.instance.lastHitCommands = null;
    }

    /// <summary>
    /// Unity calls this every frame while a press that started on this block is held. A passing
    /// check turns on both drag flags; a failing one only skips this frame and leaves flags set on
    /// earlier frames untouched.
    /// </summary>
    private void OnMouseDrag()
    {
        bool isStart = CheckIsDraggable();

        if (!isStart)
            return;

        dragging = true;
        // Tells CommandManager a drag is under way; the shared reset in OnMouseUp clears it.
        CommandManager.instance.isAnyCommandDragging = true;
    }

    /// <summary>
    /// Ends the gesture. With a clone there are three outcomes: it touched a container and is
    /// placed, subject to the tutorial gates; it was a short tap on a function block and opens that
    /// panel; or it was dropped elsewhere and is destroyed. Without a clone, only the tap path
    /// applies. A shared reset follows, except where a tutorial branch returns early.
    /// </summary>
    private void OnMouseUp()
    {
        bool isStart = CheckIsDraggable();

        // A refusal at release returns before the shared reset at the end of this method.
        if (!isStart)
            return;

        bool isStickNotInsideContainer = false;

        // Set when a tutorial gate rejects the drop; it triggers the Tutorial_Put log further
        // down.
        bool isFail = false;

        if (createdObject != null)
        {
            // Every release of a clone is logged as a drag_ event with the command name, whatever
            // its outcome.
            PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp,
                UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "drag_" + commandAction);


            // Registers the clone as TempLoopForTutorial when it is the first block of a guided
            // program: stage 11 at state 1, stage 105 at state 2, and level 1 stages 105 and 119
            // or level 2 stages 164 and 181 whenever the program is still empty. CheckIsDraggable
            // and OnMouseDown later activate this object, and the drop gates below deactivate it.
            if (GameDataCtx.isShowTutorial)
            {
                if (AccountManager.instance.ChosenStageId == 11)
                {
                    if (createdObject != null && CommandManager.instance.entireListCommandCount == 0)
                    {
                        if (InGameTutorial.instance.GetTutorialState() == 1)
                        {
                            InGameTutorial.instance.TempLoopForTutorial = createdObject;
                        }
                    }
                }

                if (AccountManager.instance.ChosenStageId == 105)
                {
                    if (createdObject != null && CommandManager.instance.entireListCommandCount == 0)
                    {
                        if (InGameTutorial.instance.GetTutorialState() == 2)
                        {
                            InGameTutorial.instance.TempLoopForTutorial = createdObject;
                        }
                    }
                }

                if ((AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 105) || 
                    (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 164))
                {
                    if (createdObject != null && CommandManager.instance.entireListCommandCount == 0)
                    {
                        InGameTutorial.instance.TempLoopForTutorial = createdObject;
                    }
                }

                if ((AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 119) ||
                    (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 181))
                {
                    if (createdObject != null && CommandManager.instance.entireListCommandCount == 0)
                    {
                        InGameTutorial.instance.TempLoopForTutorial = createdObject;
                    }
                }
            }

            // Turns off the clone's own drag flag before its container flags are read.
            createdObject.GetComponent<ActionBlocksAnswer>().dragging = false;

            // Either container flag on the clone's ActionBlocksAnswer sends the release into the
            // placement branch below.
            isStickNotInsideContainer = createdObject.GetComponent<ActionBlocksAnswer>().enterContainer || createdObject.GetComponent<ActionBlocksAnswer>().firstChildContainer;

            if (isStickNotInsideContainer)
            {
                // At stage 11 state 2 the drop is accepted only onto a Loop block reported in
                // lastHitCommands. Any other target, or none, destroys the clone, hides both guide
                // lines and TempLoopForTutorial, and replays the step through Tut_1_07_03. The
                // return then skips the shared reset at the end of this method.
                if (AccountManager.instance.ChosenStageId == 11)
                {
                    if (InGameTutorial.instance.GetTutorialState() == 2)
                    {
                        bool destroy = false;
                        if(CommandManager.instance.lastHitCommands != null)
                        {
                            ActionBlocksAnswer commandScript = CommandManager.instance.lastHitCommands.GetComponent<ActionBlocksAnswer>();
                            if (commandScript != null && commandScript.commandAction == CommandManager.CommandActions.Loop)
                            {
                                PutCreatedObjectInContainer();
                                DeductCountToLimit();
                            }
                            else
                            {
                                Destroy(createdObject.gameObject);
                                destroy = true;
                            }
                        }
                        else
                        {
                            Destroy(createdObject.gameObject);
                            destroy = true;
                        }

                        if(destroy)
                        {
                            CommandManager.instance.HideFirstBarLine();
                            CommandManager.instance.RemoveInsertLine();
                            GameObject tempLoopForTutorial = InGameTutorial.instance.TempLoopForTutorial;

                            if(tempLoopForTutorial != null)
                            {
                                tempLoopForTutorial.SetActive(false);
                            }
                            InGameTutorial.instance.Tut_1_07_03();
                            return;
                        }
                    }
                }

                // Stage 79 state 3 uses the same pattern, but requires an If block and replays
                // through Tut_1_08_01.
                if (AccountManager.instance.ChosenStageId == 79)
                {
                    if (InGameTutorial.instance.GetTutorialState() == 3)
                    {
                        bool destroy = false;
                        if (CommandManager.instance.lastHitCommands != null)
                        {
                            ActionBlocksAnswer commandScript = CommandManager.instance.lastHitCommands.GetComponent<ActionBlocksAnswer>();
                            if (commandScript != null && commandScript.commandAction == CommandManager.CommandActions.If)
                            {
                                PutCreatedObjectInContainer();
                                DeductCountToLimit();
                            }
                            else
                            {
                                Destroy(createdObject.gameObject);
                                destroy = true;
                            }
                        }
                        else
                        {
                            Destroy(createdObject.gameObject);
                            destroy = true;
                        }

                        if (destroy)
                        {
                            CommandManager.instance.HideFirstBarLine();
                            CommandManager.instance.RemoveInsertLine();

                            InGameTutorial.instance.Tut_1_08_01();
                            return;
                        }
                    }
                }

                // Stage 105 state 3 requires a Loop block and replays through Tut_2_05_02.
                if (AccountManager.instance.ChosenStageId == 105)
                {
                    if (InGameTutorial.instance.GetTutorialState() == 3)
                    {
                        bool destroy = false;
                        if (CommandManager.instance.lastHitCommands != null)
                        {
                            ActionBlocksAnswer commandScript = CommandManager.instance.lastHitCommands.GetComponent<ActionBlocksAnswer>();
                            if (commandScript != null && commandScript.commandAction == CommandManager.CommandActions.Loop)
                            {
                                PutCreatedObjectInContainer();
                                DeductCountToLimit();
                            }
                            else
                            {
                                Destroy(createdObject.gameObject);
                                destroy = true;
                            }
                        }
                        else
                        {
                            Destroy(createdObject.gameObject);
                            destroy = true;
                        }

                        if (destroy)
                        {
                            CommandManager.instance.HideFirstBarLine();
                            CommandManager.instance.RemoveInsertLine();
                            GameObject tempLoopForTutorial = InGameTutorial.instance.TempLoopForTutorial;
                            if (tempLoopForTutorial)
                            {
                                tempLoopForTutorial.SetActive(false);
                            }
                            InGameTutorial.instance.Tut_2_05_02();
                            return;
                        }
                    }
                }

                // Stage 182 state 3 requires an If block and replays through Tut_3_04_01.
                if (AccountManager.instance.ChosenStageId == 182)
                {
                    if (InGameTutorial.instance.GetTutorialState() == 3)
                    {
                        bool destroy = false;
                        if (CommandManager.instance.lastHitCommands != null)
                        {
                            ActionBlocksAnswer commandScript = CommandManager.instance.lastHitCommands.GetComponent<ActionBlocksAnswer>();
                            if (commandScript != null && commandScript.commandAction == CommandManager.CommandActions.If)
                            {
                                PutCreatedObjectInContainer();
                                DeductCountToLimit();
                            }
                            else
                            {
                                Destroy(createdObject.gameObject);
                                destroy = true;
                            }
                        }
                        else
                        {
                            Destroy(createdObject.gameObject);
                            destroy = true;
                        }

                        if (destroy)
                        {
                            CommandManager.instance.HideFirstBarLine();
                            CommandManager.instance.RemoveInsertLine();

                            InGameTutorial.instance.Tut_3_04_01();
                            return;
                        }
                    }
                }

                // Guided loop stages, each at its own step and program length. A target counts as
                // inside the loop when its name contains Loop, or when its parent's name contains
                // Loop and its own name lacks BottomCollider. Matching is by object name, so
                // renaming loop prefabs or their children changes which drops are accepted. Any
                // other target, or none, fails the drop.
                if (((AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 105 && CommandManager.instance.entireListCommandCount == 1 && InGameTutorial.instance.GetLevelOneStageTwentyOneState() == 1) ||
                (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 164 && CommandManager.instance.entireListCommandCount == 1 && InGameTutorial.instance.GetLevelTwoStageTenState() == 1) ||
                (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 164 && CommandManager.instance.entireListCommandCount == 2 && InGameTutorial.instance.GetLevelTwoStageTenState() == 2) ||
                (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 119 && CommandManager.instance.entireListCommandCount == 1 && InGameTutorial.instance.GetLevelOneStageThirtyFiveState() == 1) ||
                (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 181 && CommandManager.instance.entireListCommandCount == 1 && InGameTutorial.instance.GetLevelOneStageThirtyFiveState() == 1))
                && GameDataCtx.isShowTutorial)
                {
                    if (CommandManager.instance.lastHitCommands != null)
                    {
                        if (!CommandManager.instance.lastHitCommands.name.Contains("Loop"))
                        {
                            string parentName = CommandManager.instance.lastHitCommands.transform.parent.name;
                            string selfName = CommandManager.instance.lastHitCommands.name;
                            if (parentName.Contains("Loop") && !selfName.Contains("BottomCollider"))
                            {
                                PutCreatedObjectInContainer();
                                DeductCountToLimit();
                            }
                            else
                            {
                                isFail = true;
                                Destroy(createdObject);
                                CommandManager.instance.RemoveInsertLine();
                                CommandManager.instance.HideFirstBarLine();
                            }
                        }
                        else
                        {
                            PutCreatedObjectInContainer();
                            DeductCountToLimit();
                        }
                    }
                    else
                    {
                        isFail = true;
                        Destroy(createdObject);
                        CommandManager.instance.RemoveInsertLine();
                        CommandManager.instance.HideFirstBarLine();
                    }
                }
                else if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 182 && CommandManager.instance.entireListCommandCount == 3 && GameDataCtx.isShowTutorial)
                {
                    if (CommandManager.instance.lastHitCommands != null)
                    {
                        if (!CommandManager.instance.lastHitCommands.name.Contains("If"))
                        {
                            isFail = true;
                            Destroy(createdObject);
                            CommandManager.instance.RemoveInsertLine();
                            CommandManager.instance.HideFirstBarLine();
                        }
                        else
                        {
                            PutCreatedObjectInContainer();
                            DeductCountToLimit();
                        }
                    }
                    else
                    {
                        isFail = true;
                        Destroy(createdObject);
                        CommandManager.instance.RemoveInsertLine();
                        CommandManager.instance.HideFirstBarLine();
                    }
                }
                else
                {
                    // Outside these tutorial cases, every container drop is accepted and uses up
                    // one of the block's uses.
                    PutCreatedObjectInContainer();
                    DeductCountToLimit();
                }

                // A rejected tutorial drop is logged as a put with Tutorial_Put. The position is
                // one past the index of the block that encloses the hit target: if that block is
                // at index 2, the log records 3. Without a target the drop is logged as NotInPanel
                // at position 0.
                if (isFail)
                {
                    int insertPosition = 0;
                    MicroBehaviourEnum.Panel insertPanel = MicroBehaviourEnum.Panel.NotInPanel;

                    if (CommandManager.instance.lastHitCommands != null)
                    {
                        // GetComponentInParent also checks the hit object itself, so a hit on a
                        // block yields that block, and a hit on a child collider yields the block
                        // that owns it.
                        GameObject parentObject = CommandManager.instance.lastHitCommands.GetComponentInParent<ActionBlocksAnswer>().gameObject;
                        if (parentObject != null)
                        {
                            insertPosition = CommandManager.instance.GetCurrentPositionInPanel(parentObject) + 1;
                        }
                        insertPanel = MicroBehaviourEnum.Panel.Main;
                    }
                    else
                    {
                        insertPanel = MicroBehaviourEnum.Panel.NotInPanel;
                    }

                    MicroBehaviourManager.instance.AddDragCommandLog(false, commandAction, MicroBehaviourEnum.RejectedReason.Tutorial_Put,
                        insertPanel, 0, MicroBehaviourEnum.Panel.NotInPanel, insertPosition,
                        CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
                        CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
                        CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
                }


            }
            else if (isCreateByClick)
            {
                if (commandAction == CommandManager.CommandActions.FunctionOne)
                {
                    if(GameDataCtx.isShowTutorial)
                    {
                        // On level 2 stage 206, a tap at step 3 moves the tutorial to step 4 and
                        // still opens function one below. At step 8 the tutorial takes the tap
                        // instead: it re-runs LevelTwoStageFiftyTwo and does not open the panel.
                        if(AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 206)
                        {
                            if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 3)
                            {
                                InGameTutorial.instance.SetLevelTwoStageFiftyTwoState(4);
                                InGameTutorial.instance.LevelTwoStageFiftyTwo();
                            }
                            else if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 8)
                            {
                                Destroy(createdObject);
                                isCreateByClick = false;
                                InGameTutorial.instance.LevelTwoStageFiftyTwo();
                                return;
                            }
                        }

                        // At shared state 7 of stage 206 the tap is dropped without opening the
                        // panel. Both early returns in this branch skip the shared reset at the
                        // end.
                        if (AccountManager.instance.ChosenStageId == 206)
                        {
                            if (InGameTutorial.instance.GetTutorialState() == 7)
                            {
                                Destroy(createdObject);
                                isCreateByClick = false;
                                return;
                            }
                        }
                    }

                    PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp,
                        UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "click_FunctionOne");

                    CommandManager.instance.FunctionOneCommand();
                }
                else if (commandAction == CommandManager.CommandActions.FunctionTwo)
                {
                    PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp,
                        UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "click_FunctionTwo");

                    CommandManager.instance.FunctionTwoCommand();
                }

                // For FunctionTwo, and for FunctionOne outside the tutorial exits above, the clone
                // is destroyed after the panel is opened.
                Destroy(createdObject);
                isCreateByClick = false;
            }
            else
            {
                MicroBehaviourManager.instance.AddDragCommandLog(false, commandAction,
                    MicroBehaviourEnum.Panel.NotInPanel, 0, CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
                    CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
                    CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));

                Destroy(createdObject);
                CommandManager.instance.RemoveInsertLine();
                CommandManager.instance.HideFirstBarLine();

                // On tutorial stages, a missed drop replays the current hint step. Stages 50 and
                // 87 also log whether the thrown Up block would have been the first or a later
                // one.
                if (GameDataCtx.isShowTutorial)
                {
                    if (AccountManager.instance.ChosenStageId == 11)
                    {
                        if(InGameTutorial.instance.GetTutorialState() <= 2)
                        {
                            InGameTutorial.instance.Tut_1_07_03();
                        }
                    }
                    if (AccountManager.instance.ChosenStageId == 79)
                    {
                        if (InGameTutorial.instance.GetTutorialState() == 3)
                        {
                            InGameTutorial.instance.Tut_1_08_01();
                        }
                    }

                    if (AccountManager.instance.ChosenStageId == 105)
                    {
                        if (InGameTutorial.instance.GetTutorialState() == 2 || InGameTutorial.instance.GetTutorialState() == 3)
                        {
                            InGameTutorial.instance.Tut_2_05_02();
                        }
                    }

                    if (AccountManager.instance.ChosenStageId == 182)
                    {
                        if (InGameTutorial.instance.GetTutorialState() == 3)
                        {
                            InGameTutorial.instance.Tut_3_04_01();
                        }
                    }

                    if (AccountManager.instance.ChosenStageId == 206)
                    {
                        if (InGameTutorial.instance.GetTutorialState() == 7)
                        {
                            InGameTutorial.instance.Tut_3_06_02();
                        }
                    }

                    if (AccountManager.instance.ChosenStageId == 50)
                    {
                        if (commandAction == CommandManager.CommandActions.Up && InGameTutorial.instance.GetLevelOneStageOneState() == 1)
                        {
                            if (CommandManager.instance.entireListCommandCount == 0)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_1N_Throw, true);
                            }
                            else
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_2N_Throw, true);
                            }
                        }
                    }
                    else if (AccountManager.instance.ChosenStageId == 87)
                    {
                        if (commandAction == CommandManager.CommandActions.Up && InGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                        {
                            if (CommandManager.instance.entireListCommandCount == 0)
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_1N_Throw, true);
                            }
                            else
                            {
                                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_2N_Throw, true);
                            }
                        }
                    }

                }
            }

            // Drops the reference, so a later release with no fresh clone takes the no-clone path.
            createdObject = null;
        }
        else if (isCreateByClick)
        {
            if (commandAction == CommandManager.CommandActions.FunctionOne)
            {
                if (GameDataCtx.isShowTutorial)
                {
                    if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 206)
                    {
                        if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 3)
                        {
                            InGameTutorial.instance.SetLevelTwoStageFiftyTwoState(4);
                            InGameTutorial.instance.LevelTwoStageFiftyTwo();
                        }
                        else if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 8)
                        {
                            return;
                        }
                    }
                }

                PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp,
                    UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "click_FunctionOne");

                CommandManager.instance.FunctionOneCommand();
            }
            else if (commandAction == CommandManager.CommandActions.FunctionTwo)
            {
                PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp,
                    UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "click_FunctionTwo");

                CommandManager.instance.FunctionTwoCommand();
            }

            isCreateByClick = false;

        }

        // Shared reset: clears the drag flag and tap timer so the next press starts from zero.
        dragging = false;
        timeClicked = 0;

        // The CommandManager drag state is cleared last, so the guide line, drag flag and drop
        // target do not carry into the next gesture. The start button is then refreshed for the
        // new program.
        CommandManager.instance.RemoveInsertLine();
        CommandManager.instance.isAnyCommandDragging = false;
        CommandManager.instance.lastHitCommands = null;
        CommandManager.instance.SetStartButton();
        // In AR scenes the tutorial re-reads its state after each completed release.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            InGameTutorial.instance.UpdateTutorialState();
        }

        AudioManager.instance.PlayReleaseCommand();
    }

    /// <summary>
    /// Hands the clone to CommandManager.stickToContainer and removes the insert guide. It works on
    /// whatever createdObject holds, so it only has a clone to place between OnMouseDown and the
    /// end of OnMouseUp.
    /// </summary>
    public void PutCreatedObjectInContainer()
    {
        CommandManager.instance.stickToContainer(createdObject);
        CommandManager.instance.RemoveInsertLine();
    }
}
