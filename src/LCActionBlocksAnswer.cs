/*
 * Lets a pupil press, drag and release one command block, then decides whether the block joins a
 * program panel, goes back to where it was, or is removed. InitBlock sets the block's action,
 * icon, label, manager and lock state, and must run before anything else. OnPointerDown checks
 * drag permission, logs the pickup and calls StartDrag, which takes the block out of the panel.
 * OnDrag moves it under the pointer. OnPointerUp calls EndDrag, whose release handler reads the
 * inside-panel flags that the trigger callbacks set during the drag. Tutorial stages can veto or
 * redirect a drop, and the manager's shared dragging flag allows only one drag at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

/// <summary>
/// The three pointer interfaces make Unity's EventSystem send press, drag and release to this
/// object, while the trigger callbacks track which panel colliders it overlaps. The class also
/// calls structure helpers on itself, such as GetSelfInLevel, GetSelfCommandStructureChildIndex,
/// SetStructureRemovable and SetWithChildStructure.
/// </summary>
public class LCActionBlocksAnswer : CommandStructureBase, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    #region Variables

    /// <summary>
    /// Manager of the panels this block belongs to. It is set only in InitBlock, so every drag,
    /// trigger and release method needs InitBlock to have run first. Panel membership, hit
    /// colliders, caching, removal and the shared dragging flag all go through it.
    /// </summary>
    CommandManagerBase commandManager;
    /// <summary>
    /// Chooses the icon rotation, the label word, the draggability check and which tutorial branch
    /// applies on pickup and release.
    /// </summary>
    CommandDetails.CommandActions commandAction;

    /// <summary>
    /// Exposed through GetLineIndicator for other code; this class never shows or hides it
    /// directly.
    /// </summary>
    public GameObject line;
    /// <summary>
    /// Toggled only through ShowArrowHighlight.
    /// </summary>
    public GameObject arrowHighlight;

    public Image actionImage;
    public Text actionText;
    /// <summary>
    /// Its parent object is shown only while the block is locked, and AdjustTubeLock changes only
    /// this object's width.
    /// </summary>
    public GameObject tubeLock;

    /// <summary>
    /// A locked block cannot be removed, moves only vertically while dragged, and is put back from
    /// the cache when dropped outside a panel.
    /// </summary>
    bool isLocked;
    /// <summary>
    /// X position captured right after the manager sizes and anchors the block at drag start.
    /// Dragging then pins the block's X to this value while it is locked.
    /// </summary>
    float lockedWorldPosXInMainPanel;

    /// <summary>
    /// Fetched in InitBlock and used to turn the pointer's screen position into a ray, both at drag
    /// start and on every drag event.
    /// </summary>
    Camera uiCamera;
    /// <summary>
    /// True only between StartDrag and EndDrag. The trigger callbacks, Dragging, EndDrag and the
    /// focus-loss handler all do nothing while it is false.
    /// </summary>
    bool isStartedDrag;
    /// <summary>
    /// Set when a collider named with "CommandsParent" is entered during a drag. StartDrag also
    /// presets it for blocks lifted from a panel.
    /// </summary>
    bool enterContainer;
    /// <summary>
    /// Set when a collider named with "1stChildCollider" is entered during a drag, and cleared by
    /// StartDrag.
    /// </summary>
    bool firstChildContainer;

    bool isInitialized;
    /// <summary>
    /// Remembered from StartDrag. A refused drop of a panel block is restored from the cache, while
    /// a refused new block is deleted. Tutorial "throw" logs also run only for blocks that did not
    /// come from a panel.
    /// </summary>
    bool isDragFromPanel;
    /// <summary>
    /// When false, the block is display-only: every pointer and trigger handler returns at once.
    /// </summary>
    bool isInteractionActive;

    #endregion

    #region Getters and Setters

    /// <summary>
    /// Public so that other code can start or stop the drag state. The guard at the top of EndDrag
    /// depends on this flag, so clearing it from outside also stops EndDrag from doing anything.
    /// </summary>
    public void SetDraggingBool(bool isDragging)
    {
        isStartedDrag = isDragging;
    }

    /// <summary>
    /// Either flag is enough. For example, a block that has left the "CommandsParent" collider but
    /// still overlaps the "1stChildCollider" one still counts as inside.
    /// </summary>
    public bool GetIsInsideCommandPanel()
    {
        return enterContainer || firstChildContainer;
    }

    public GameObject GetLineIndicator()
    {
        return line;        
    }

    /// <summary>
    /// Looked up on every call. The trigger code uses it as the position source when it records a
    /// hit collider.
    /// </summary>
    public BoxCollider GetBoxCollider()
    {
        return gameObject.GetComponent<BoxCollider>();
    }

    public CommandDetails.CommandActions GetCommandAction()
    {
        return commandAction;
    }

    public CommandManagerBase GetContainingCommandManager()
    {
        return commandManager;
    }

    #endregion

    #region Action Methodss

    /// <summary>
    /// Sets up a fresh block. Interaction defaults to on and the lock defaults to off. The camera,
    /// manager and action are stored before any visuals are built, and the lock and with-child
    /// flags are applied last.
    /// </summary>
    public void InitBlock(
        CommandDetails.CommandActions commandAction, 
        CommandManagerBase commandManager,
        bool isInteractionActive = true,
        bool isLocked = false
        )
    {
        this.commandAction = commandAction;
        // The camera is cached here so that StartDrag and Dragging can cast rays from pointer
        // positions.
        this.uiCamera = GameSceneAssetRef.Instance.GetCameraForInteraction();
        this.commandManager = commandManager;
        this.isInteractionActive = isInteractionActive;

        // The icon is chosen by action. A null result falls through to the error check below
        // instead of clearing the current sprite.
        Sprite actionBlockImage = GameSceneAssetRef.Instance.GetActionAnswerBlockIconSprite(commandAction);

        if (actionBlockImage != null)
        {
            this.actionImage.sprite = actionBlockImage;
            // Rotates the image around Z by 180 for Down, 90 for Left and 270 for Right, and turns
            // RotateLeft 180 around Y, which mirrors it. Every other action keeps the sprite as it
            // is drawn.
            switch (commandAction)
            {
                case CommandDetails.CommandActions.Down:
                    this.actionImage.transform.eulerAngles = new Vector3(0, 0, 180);
                    break;
                case CommandDetails.CommandActions.Left:
                    this.actionImage.transform.eulerAngles = new Vector3(0, 0, 90);
                    break;
                case CommandDetails.CommandActions.Right:
                    this.actionImage.transform.eulerAngles = new Vector3(0, 0, 270);
                    break;
                case CommandDetails.CommandActions.RotateLeft:
                    this.actionImage.transform.eulerAngles = new Vector3(0, 180, 0);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Stop, Loop, If, FunctionOne and FunctionTwo may have no icon without an error. Any
            // other action that has no icon logs an error, but initialization carries on.
            if (
                commandAction != CommandDetails.CommandActions.Stop &&
                commandAction != CommandDetails.CommandActions.Loop &&
                commandAction != CommandDetails.CommandActions.If &&
                commandAction != CommandDetails.CommandActions.FunctionOne &&
                commandAction != CommandDetails.CommandActions.FunctionTwo
               )
            {
                Debug.LogError("Cannot find icon");
            }
        }

        // The label is optional. Blocks without a Text skip the font and word lookup entirely.
        if (actionText != null)
        {
            // The font and the word both come from LanguageManager, so the label follows the
            // current language. The word is found by indexing CommandActionLangKeyDict with the
            // action.
            this.actionText.font = Singleton<LanguageManager>.Instance.GetFont();
            string v = Singleton<LanguageManager>.instance.GetWord(
                CommandMapping.CommandActionLangKeyDict[commandAction]
            );

            // The two function actions get " 1" or " 2" added to the looked-up word, so that their
            // labels differ.
            if (commandAction == CommandDetails.CommandActions.FunctionOne)
            {
                v += " 1";
            }
            else if (commandAction == CommandDetails.CommandActions.FunctionTwo)
            {
                v += " 2";
            }

            this.actionText.text = v;
        }

        // Also sets removability, so a block created locked is non-removable from the start.
        UpdateIsLocked(isLocked);
        // Whether the block can hold child commands depends on whether its action is listed in
        // WithChildCommandActionList.
        SetWithChildStructure(CommandMapping.WithChildCommandActionList.Contains(this.commandAction));



        isInitialized = true;
    }

    public void ShowArrowHighlight(bool isShow)
    {
        arrowHighlight.SetActive(isShow);
    }

    /// <summary>
    /// Keeps three things in step: the stored flag, the visibility of the tube lock's parent, and
    /// removability, which is always the opposite of the lock.
    /// </summary>
    private void UpdateIsLocked(bool isLockedValue)
    {
        this.isLocked = isLockedValue;

        tubeLock.transform.parent.gameObject.SetActive(this.isLocked);

        SetStructureRemovable(!this.isLocked);
    }

    /// <summary>
    /// The manager decides per action whether dragging is allowed. During a tutorial, the tutorial
    /// can also block this particular block, and both checks must pass.
    /// </summary>
    private bool CheckIsDraggable()
    {
        bool isDraggable = commandManager.CheckIsAbleToDragCommands(this.commandAction);

        if (GameDataCtx.isShowTutorial)
        {
            return isDraggable && !LCInGameTutorial.instance.CheckIsBlockedActionBlockAnswerDragging(this);
        }
        else
        {
            return isDraggable;
        }
    }

    /// <summary>
    /// Logs tutorial "Get" events when a block is picked up. It only logs and never changes the
    /// drag. It runs only in a tutorial in LearningCenter mode, and each case is picked by program
    /// type, level key, stage id, action and a tutorial state counter.
    /// </summary>
    private void AddMicroBehaviorOnMouseDown()
    {
        if (GameDataCtx.isShowTutorial)
        {
            // Common tutorial
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
            {
                // The Explorer and HourOfCode program types check the same stage id, action and
                // state. They differ only in which log key they write.
                if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
                {
                    // Explorer 1 stage 1
                    if (Singleton<AccountManager>.Instance.ChosenStageId == 289 &&
                        this.commandAction == CommandDetails.CommandActions.RotateRight &&
                        LCInGameTutorial.instance.GetTutorialState() == 8)
                    {
                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip4_TR_Get);
                    }
                }
                else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
                {
                    // Hour of code 1 stage 1
                    if (Singleton<AccountManager>.Instance.ChosenStageId == 289 &&
                        this.commandAction == CommandDetails.CommandActions.RotateRight &&
                        LCInGameTutorial.instance.GetTutorialState() == 8)
                    {
                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip4_TR_Get);
                    }
                }
                else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
                {
                    // In the full version the level key is checked before the stage id, so the
                    // same stage id under another level key logs nothing.
                    if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
                    {
                        if (Singleton<AccountManager>.instance.ChosenStageId == 86)
                        {
                            // Uses the LevelOneStageTwo counter. The pickup is logged while that
                            // counter is 3 or lower.
                            if (this.commandAction == CommandDetails.CommandActions.Down &&
                                LCInGameTutorial.instance.GetLevelOneStageTwoState() <= 3)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Get);
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 6)
                        {
                            if (this.commandAction == CommandDetails.CommandActions.Collect &&
                                LCInGameTutorial.instance.GetTutorialState() == 1)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10501_Tip01_C_Get);
                            }
                        }
                    }
                    else if (
                        Singleton<AccountManager>.instance.ChosenLevelKey == 2 &&
                        Singleton<AccountManager>.instance.ChosenStageId == 156
                        )
                    {
                        // The level 2 branch reads the same LevelOneStageTwo counter as level 1,
                        // with the same limit of 3 or lower.
                        if (this.commandAction == CommandDetails.CommandActions.RotateRight &&
                            LCInGameTutorial.instance.GetLevelOneStageTwoState() <= 3)
                        {
                            Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_1TR_Get);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless the block is locked. It changes only the width and keeps the current
    /// height; for example, a width of 300 gives sizeDelta (300, previous y).
    /// </summary>
    public void AdjustTubeLock(float tubeLockWidth)
    {
        if (!isLocked)
            return;

        RectTransform tubeLockTransform = tubeLock.GetComponent<RectTransform>();
        tubeLockTransform.sizeDelta = new Vector2(tubeLockWidth, tubeLockTransform.sizeDelta.y);
    }

    #endregion

    #region Unity Event Methods

    /// <summary>
    /// Counts only while the block is being dragged, and only colliders on layers 8 or 9. The hit
    /// is handed to the manager, and the release logic later reads it as the last hit collider.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!isInteractionActive)
            return;

        if (!isStartedDrag)
            return;

        if (other.gameObject.layer == 8 || other.gameObject.layer == 9)
        {
            // The collider is recorded before the classroom filter below. A student-panel collider
            // that the filter rejects is still stored as a hit, even though it does not set the
            // inside flag.
            commandManager.AddLastHitCollider((BoxCollider)other, GetBoxCollider().transform.position);
            // Colliders are matched by a substring of their object name, so renaming them in the
            // scene changes what counts as a panel.
            if (other.name.Contains("CommandsParent"))
            {
                if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom &&
                    GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer &&
                     other.GetComponent<BoxCollider>() != ((ClassroomCommandManager)commandManager).mainPanelBaseCollider)
                {
                    // If it's mers classroom multiple mode,
                    // We need to check if it's the enter collider is the belongs to the max panelbasecollider
                    // because the size of the students' panels are different
                    return;
                }
                enterContainer = true;
            }
            else if (other.name.Contains("1stChildCollider"))
            {
                if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom &&
                    GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer &&
                     other.GetComponent<BoxCollider>() != ((ClassroomCommandManager)commandManager).mainPanelTopCollider)
                {
                    // If it's mers classroom multiple mode,
                    // We need to check if it's the enter collider is the belongs to the max panel1stchildcollider
                    // because the size of the students' panels are different
                    return;
                }

                firstChildContainer = true;
            }
        }    
    }

    /// <summary>
    /// The reverse of OnTriggerEnter, with the same guards: the collider is removed from the
    /// manager's hit list and the matching inside flag is cleared.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (!isInteractionActive)
            return;

        if (!isStartedDrag)
            return;

        if (other.gameObject.layer == 8 || other.gameObject.layer == 9)
        {
            commandManager.RemoveHitCollider((BoxCollider)other);
            if (other.name.Contains("CommandsParent"))
            {
                enterContainer = false;
            }
            else if (other.name.Contains("1stChildCollider"))
            {
                firstChildContainer = false;
            }
        }
    }

    /// <summary>
    /// Checks run in order: the block must be interactive, no other block may already be dragging,
    /// and this block must be draggable. Only then are the pickup logs written and the drag
    /// started, so a refused press leaves no log.
    /// </summary>
    public void OnPointerDown(PointerEventData _EventData)
    {
        if (!isInteractionActive)
            return;

        if (commandManager.GetIsAnyCommandDragging())
            return;

        bool isDraggable = CheckIsDraggable();

        if (!isDraggable)
            return;

        // The position and answer JSON are read before StartDrag removes the block from its panel,
        // so the log records where the block was picked up from.
        int currentPosition = commandManager.GetCurrentPositionInPanel(this.gameObject);
        Singleton<MicroBehaviourManager>.instance.AddDragCommandLog(
            true,
            this.commandAction,
            commandManager.GetCurrentPanelInMicroBehaviorEquivalent(), 
            currentPosition,
            commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
            commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
            commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo)
            );
        AddMicroBehaviorOnMouseDown();

        if (GameDataCtx.isShowTutorial)
        {
            // Hides the tutorial's pointing hand for this action before the drag begins.
            LCInGameTutorial.instance.CheckAndHideTutorialHandOnPointDownOverActionBlockAnswer(this.commandAction);
        }
        
        // A block that receives this press is treated as already placed in a panel. This path
        // always passes true, so only other callers of StartDrag can start a drag that is not from
        // a panel.
        StartDrag(_EventData, true);

        Singleton<AudioManager>.instance.PlayClickCommand();
    }

    public void OnDrag(PointerEventData _EventData)
    {
        if (!isInteractionActive)
            return;

        Dragging(_EventData);
    }

    /// <summary>
    /// If the press was refused, EndDrag's guard returns at once, because isStartedDrag was never
    /// set.
    /// </summary>
    public void OnPointerUp(PointerEventData _EventData)
    {
        if (!isInteractionActive)
            return;

        EndDrag(true);
    }

    
    #endregion

    #region Drag and Drop Methods

    /// <summary>
    /// Starts a drag for a block lifted from a panel, or for a block placed by other code when the
    /// second argument is false. The inside flags, the hit list and panel membership are reset
    /// first, then the block is positioned, and the manager's dragging flag is set last.
    /// </summary>
    public void StartDrag(PointerEventData _EventData, bool isInitiallyFromCommandPanel, bool isDisplayOutscreen = false)
    {
        // A block lifted from a panel starts out counted as inside. It only becomes outside when a
        // trigger exit clears the flag, so releasing it without moving keeps it in the panel.
        enterContainer = isInitiallyFromCommandPanel;

        this.isDragFromPanel = isInitiallyFromCommandPanel;
        firstChildContainer = false;

        SetDraggingBool(true);
        // Clears the manager's hit list so that colliders left over from an earlier drag cannot
        // decide this drop.
        commandManager.ClearHitCollider();

        if (isInitiallyFromCommandPanel)
        {
            // Removing with caching lets a refused or locked drop put the block back later through
            // ResetCommandFromCaching.
            commandManager.RemoveCommandWithCaching(this);
        }

        Ray ray = uiCamera.ScreenPointToRay(_EventData.position);
        // The target point lies 9.5 units along the ray from the camera through the pointer.
        // Dragging uses the same depth, so the block stays at a constant distance along the ray.
        Vector3 worldPos = ray.origin + ray.direction * 9.5f;

        // A locked block keeps the X position of its top-level structure. The loop climbs
        // GetSelfInLevel minus one parents; for example, level 3 runs for i equal to 3 and 2,
        // which climbs two parents to the level 1 ancestor. At level 1 or below the block uses
        // itself.
        if (isLocked)
        {
            int levelInStructure = GetSelfInLevel();
            CommandStructureBase parentStructure = this;
            int i;
            for (i = levelInStructure; i > 1; i--)
            {
                parentStructure = parentStructure.GetCommandStructureParent();
            }

            float posX = parentStructure.transform.position.x;

            worldPos = new Vector3(posX, worldPos.y, worldPos.z);
        }

        commandManager.SetStartDraggingBlockSizeAndAnchor(this, worldPos, isLocked, isDisplayOutscreen);
        // The locked X is read only after the manager has sized and anchored the block, because
        // that call may move it.
        if (isLocked)
        {
            lockedWorldPosXInMainPanel = this.transform.position.x;
        }

        // Reparenting with worldPositionStays set to true moves the block into the answer
        // container without a visible jump.
        if (isInitiallyFromCommandPanel)
            this.transform.SetParent(commandManager.GetCommandsAnswerContainer().transform, true);

        // Set last. Every other block's OnPointerDown checks this flag, so a second drag cannot
        // start until EndDrag clears it.
        commandManager.SetIsAnyCommandDragging(true);
    }

    /// <summary>
    /// Follows the pointer on every drag event. A locked block changes only Y and Z and keeps the X
    /// captured at drag start.
    /// </summary>
    public void Dragging(PointerEventData _EventData)
    {
        //If not dragging, then return
        if (!isStartedDrag)
            return;

        Ray ray = uiCamera.ScreenPointToRay(_EventData.position);
        // Debug.DrawRay only draws in the editor's Scene view and has no effect on gameplay.
        Debug.DrawRay(ray.origin, ray.direction * 10000, Color.green);
        Vector3 worldPos = ray.origin + ray.direction * 9.5f;

        if (isLocked)
            this.transform.position = new Vector3(lockedWorldPosXInMainPanel, worldPos.y, worldPos.z);
        else
            this.transform.position = worldPos;
    }

    /// <summary>
    /// The guard stops a second release, for example a pointer-up that arrives after the focus-loss
    /// handler has already ended the drag. Both dragging flags are cleared before any drop
    /// handling.
    /// </summary>
    public void EndDrag(bool isPlayReleaseSFX, bool isDummyFunctionClick = false)
    {
        if (!isStartedDrag)
            return;
        SetDraggingBool(false);
        commandManager.SetIsAnyCommandDragging(false);

        // A dummy function click deletes the block outright. It skips the release sound, the drop
        // handling, CommandDragEnd and the tutorial state update.
        if (isDummyFunctionClick)
        {
            commandManager.ConfirmRemoveCommand(this);
        }
        else
        {
            if (isPlayReleaseSFX)
                Singleton<AudioManager>.instance.PlayReleaseCommand();
            ReleaseCommandObjAction();
        }
    }

    /// <summary>
    /// Decides what happens to the block on release. Inside a panel the drop is accepted unless a
    /// tutorial rule refuses it. Outside a panel an unlocked block is deleted and a locked one is
    /// restored from the cache. Every path ends with CommandDragEnd and, during tutorials, a
    /// tutorial state refresh.
    /// </summary>
    private void ReleaseCommandObjAction()
    {
        bool isSuccessMoveCommand = true;
        bool isInsideCommandPanel = GetIsInsideCommandPanel();

        if (isInsideCommandPanel)
        {
            // Despite its name, true means the drop is accepted and the block sticks to the panel,
            // while false means it is refused. Outside tutorials it stays true, so every drop
            // inside a panel is accepted.
            bool showRejectedMask = true;
            if (GameDataCtx.isShowTutorial)
            {
                #region Game check flow
                // Common tutorial
                if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
                {
                    // Explorer 1 stage 1
                    if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer &&
                        Singleton<AccountManager>.Instance.ChosenStageId == 289)
                    {
                        if (commandAction == CommandDetails.CommandActions.Forward)
                        {
                            // A Forward drop at state 1 into an empty main panel is logged, moves
                            // the tutorial to its next state and redraws the guidance. Any other
                            // count or state leaves the tutorial unchanged.
                            if (LCInGameTutorial.instance.GetTutorialState() == 1 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 0
                                )
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_E0101_Tip1_1F_Put
                                    );
                                LCInGameTutorial.instance.AddTutorialState();
                                LCInGameTutorial.instance.Tut_E_01_01();
                            }
                        }
                        else if (commandAction == CommandDetails.CommandActions.RotateRight)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 2 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 1)
                            {
                                // The manager checks the last hit collider and this block's child
                                // index against position 1. The result decides whether the drop is
                                // accepted; for example, with one block already placed, the
                                // RotateRight block must land after it.
                                showRejectedMask = commandManager.CheckIsCommandObjectPlacedAtCorrectPos(
                                    commandManager.GetLastHitCollider(),
                                    GetSelfCommandStructureChildIndex(), 1);

                                if (showRejectedMask)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_E0101_Tip1_2TR_Put
                                        );
                                    LCInGameTutorial.instance.AddTutorialState();
                                }
                                // The guidance is redrawn whether the placement was right or
                                // wrong. The state moves forward only when the placement is
                                // accepted.
                                LCInGameTutorial.instance.Tut_E_01_01();
                            }
                            else if (LCInGameTutorial.instance.GetTutorialState() == 8)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_E0101_Tip4_TR_Put
                                    );
                                showRejectedMask = false;
                                LCInGameTutorial.instance.Tut_E_01_01();
                            }
                        }
                    }
                    // Hour of Code for HOC0100 with same scenario as E0101
                    else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode &&
                            Singleton<AccountManager>.Instance.ChosenStageId == 289)
                    {
                        // Same flow as the Explorer branch above, with the HourOfCode log keys.
                        if (commandAction == CommandDetails.CommandActions.Forward)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 1 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 0
                                )
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip1_1F_Put
                                    );
                                LCInGameTutorial.instance.AddTutorialState();
                                LCInGameTutorial.instance.Tut_E_01_01();
                            }
                        }
                        else if (commandAction == CommandDetails.CommandActions.RotateRight)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 2 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 1)
                            {
                                showRejectedMask = commandManager.CheckIsCommandObjectPlacedAtCorrectPos(
                                    commandManager.GetLastHitCollider(),
                                    GetSelfCommandStructureChildIndex(), 1);

                                if (showRejectedMask)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip1_2TR_Put
                                        );
                                    LCInGameTutorial.instance.AddTutorialState();
                                }
                                LCInGameTutorial.instance.Tut_E_01_01();
                            }
                            else if (LCInGameTutorial.instance.GetTutorialState() == 8)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip4_TR_Put
                                    );
                                showRejectedMask = false;
                                LCInGameTutorial.instance.Tut_E_01_01();
                            }
                        }
                    }
                    else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
                    {
                        // Full-version stage rules. An Up drop into an empty main panel is only
                        // logged. With one block already in the panel, the drop is accepted only
                        // at the correct position. Other counts are accepted without a check.
                        if (Singleton<AccountManager>.instance.ChosenStageId == 50)
                        {
                            if (commandAction == CommandDetails.CommandActions.Up &&
                                LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10101_1N_Put
                                        );
                                }
                                else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                                {
                                    showRejectedMask = commandManager.CheckIsCommandObjectPlacedAtCorrectPos(
                                        commandManager.GetLastHitCollider(),
                                        GetSelfCommandStructureChildIndex(), 1);

                                    if (showRejectedMask)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_10101_2N_Put
                                            );
                                    }
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 87)
                        {
                            if (commandAction == CommandDetails.CommandActions.Up &&
                                LCInGameTutorial.instance.GetLevelOneStageThreeState() < 2)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10103_1N_Put
                                        );
                                }
                                else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                                {
                                    showRejectedMask = commandManager.CheckIsCommandObjectPlacedAtCorrectPos(
                                        commandManager.GetLastHitCollider(),
                                        GetSelfCommandStructureChildIndex(), 1);

                                    if (showRejectedMask)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_10103_2N_Put
                                            );
                                    }
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 11)
                        {
                            // In this stage, a Loop drop at state 1 and a Forward drop at state 2
                            // are logged. At state 2, any block is checked against the Loop
                            // container.
                            int gameTutorialState = LCInGameTutorial.instance.GetTutorialState();
                            if (commandAction == CommandDetails.CommandActions.Loop && gameTutorialState == 1)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_10703_Tip01_1LP_Put
                                    );
                            }
                            else if (commandAction == CommandDetails.CommandActions.Forward && gameTutorialState == 2)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_10703_Tip01_2F_Put
                                    );
                            }

                            if (gameTutorialState == 2)
                            {
                                // Accepted only if the last hit collider belongs to a Loop block.
                                // When refused, the line indicators and the tutorial's temporary
                                // loop object are hidden and the stage's tutorial step runs again.
                                showRejectedMask = this.CheckIsStickIntoTargetContainer(CommandDetails.CommandActions.Loop);
                                if (!showRejectedMask)
                                {
                                    commandManager.HideAllLineIndicator();
                                    GameObject tempLoopGO = LCInGameTutorial.instance.TempLoopForTutorial;
                                    if (tempLoopGO != null)
                                    {
                                        tempLoopGO.SetActive(false);
                                    }
                                    LCInGameTutorial.instance.Tut_1_07_03();
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 79)
                        {
                            // At state 3 the drop must land on an If block; otherwise the
                            // indicators are hidden and the tutorial step runs again.
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                showRejectedMask = this.CheckIsStickIntoTargetContainer(CommandDetails.CommandActions.If);
                                if (!showRejectedMask)
                                {
                                    commandManager.HideAllLineIndicator();
                                    LCInGameTutorial.instance.Tut_1_08_01();
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 155)
                        {
                            // Same pattern as stage 50, but for Forward drops.
                            if (commandAction == CommandDetails.CommandActions.Forward &&
                                LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20101_1F_Put
                                        );
                                }
                                else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                                {
                                    showRejectedMask = commandManager.CheckIsCommandObjectPlacedAtCorrectPos(
                                        commandManager.GetLastHitCollider(),
                                        GetSelfCommandStructureChildIndex(), 1);

                                    if (showRejectedMask)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_20101_2F_Put
                                            );
                                    }
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 157)
                        {
                            // While the LevelOneStageThree counter is 1, RotateLeft drops are
                            // logged at any position. A Forward drop with one block already placed
                            // is position-checked.
                            if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                            {
                                if (commandAction == CommandDetails.CommandActions.RotateLeft)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20103_1TL_Put
                                        );
                                }
                                else if (commandAction == CommandDetails.CommandActions.Forward && 
                                    commandManager.GetCurrentMainPanelCommandCount() == 1)
                                {
                                    showRejectedMask = commandManager.CheckIsCommandObjectPlacedAtCorrectPos(
                                        commandManager.GetLastHitCollider(),
                                        GetSelfCommandStructureChildIndex(), 1);
                                    if (showRejectedMask)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_20103_2F_Put
                                            );
                                    }
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
                        {
                            // Same container rule as stage 11, but checked against Loop at state 3
                            // and followed by Tut_2_05_02.
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                showRejectedMask = this.CheckIsStickIntoTargetContainer(CommandDetails.CommandActions.Loop);
                                if (!showRejectedMask)
                                {
                                    commandManager.HideAllLineIndicator();
                                    GameObject tempLoopGO = LCInGameTutorial.instance.TempLoopForTutorial;
                                    if (tempLoopGO != null)
                                    {
                                        tempLoopGO.SetActive(false);
                                    }
                                    LCInGameTutorial.instance.Tut_2_05_02();
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 182)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                showRejectedMask = this.CheckIsStickIntoTargetContainer(CommandDetails.CommandActions.If);
                                if (!showRejectedMask)
                                {
                                    commandManager.HideAllLineIndicator();
                                    LCInGameTutorial.instance.Tut_3_04_01();
                                }
                            }
                        }
                    }
                }
                else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
                {
                    // MERS mode repeats several stage rules, but mostly only logs. Only stages 105
                    // and 182 refuse a drop here, through the container check. Stages 50, 87, 155
                    // and 157 never check the position.
                    if (Singleton<AccountManager>.instance.ChosenStageId == 50)
                    {
                        if (commandAction == CommandDetails.CommandActions.Up &&
                            LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                        {
                            if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_10101_1N_Put
                                    );
                            }
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenStageId == 87)
                    {
                        if (commandAction == CommandDetails.CommandActions.Up &&
                            LCInGameTutorial.instance.GetLevelOneStageThreeState() < 2)
                        {
                            if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_10103_1N_Put
                                    );
                            }
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
                    {
                        if (LCInGameTutorial.instance.GetTutorialState() == 3)
                        {
                            showRejectedMask = this.CheckIsStickIntoTargetContainer(CommandDetails.CommandActions.Loop);
                            if (!showRejectedMask)
                            {
                                commandManager.HideAllLineIndicator();
                                GameObject tempLoopGO = LCInGameTutorial.instance.TempLoopForTutorial;
                                if (tempLoopGO != null)
                                {
                                    tempLoopGO.SetActive(false);
                                }
                                LCInGameTutorial.instance.Tut_2_05_02();
                            }
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenStageId == 155)
                    {
                        if (commandAction == CommandDetails.CommandActions.Forward &&
                            LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                        {
                            if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_20101_1F_Put
                                    );
                            }
                            else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_20101_2F_Put
                                    );
                            }
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenStageId == 157)
                    {
                        if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                        {
                            if (commandAction == CommandDetails.CommandActions.RotateLeft)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_20103_1TL_Put
                                    );
                            }
                            else if (commandAction == CommandDetails.CommandActions.Forward)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_20103_2F_Put
                                    );
                            }
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenStageId == 182)
                    {
                        if (LCInGameTutorial.instance.GetTutorialState() == 3)
                        {
                            showRejectedMask = this.CheckIsStickIntoTargetContainer(CommandDetails.CommandActions.If);
                            if (!showRejectedMask)
                            {
                                commandManager.HideAllLineIndicator();
                                LCInGameTutorial.instance.Tut_3_04_01();
                            }
                        }
                    }

                    // An extra MERS rule for the listed combinations of level key, stage id, main
                    // panel block count and tutorial counter. For example, level 2, stage 164, two
                    // blocks in the main panel and a LevelTwoStageTen counter of 2 turns this rule
                    // on.
                    if (
                                (Singleton<AccountManager>.instance.ChosenLevelKey == 1 &&
                                Singleton<AccountManager>.instance.ChosenStageId == 105 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 1 &&
                                LCInGameTutorial.instance.GetLevelOneStageTwentyOneState() == 1) ||
                                (Singleton<AccountManager>.instance.ChosenLevelKey == 2 &&
                                Singleton<AccountManager>.instance.ChosenStageId == 164 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 1 &&
                                LCInGameTutorial.instance.GetLevelTwoStageTenState() == 1) ||
                                (Singleton<AccountManager>.instance.ChosenLevelKey == 2 &&
                                Singleton<AccountManager>.instance.ChosenStageId == 164 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 2 &&
                                LCInGameTutorial.instance.GetLevelTwoStageTenState() == 2) ||
                                (Singleton<AccountManager>.instance.ChosenLevelKey == 1 &&
                                Singleton<AccountManager>.instance.ChosenStageId == 119 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 1 &&
                                LCInGameTutorial.instance.GetLevelOneStageThirtyFiveState() == 1) ||
                                (Singleton<AccountManager>.instance.ChosenLevelKey == 2 &&
                                Singleton<AccountManager>.instance.ChosenStageId == 181 &&
                                commandManager.GetCurrentMainPanelCommandCount() == 1 &&
                                LCInGameTutorial.instance.GetLevelOneStageThirtyFiveState() == 1)
                                )
                    {
                        // The drop is refused when the hit object is a non-Loop block whose parent
                        // name lacks "Loop", or whose own name contains "BottomCollider". A hit
                        // that is a Loop block or has no block component does not change the
                        // decision.
                        GameObject go = commandManager.GetLastHitCollider().gameObject;
                        if (go != null)
                        {
                            if (go.GetComponent<LCActionBlocksAnswer>() != null)
                            {
                                LCActionBlocksAnswer answer = go.GetComponent<LCActionBlocksAnswer>();
                                if (answer.GetCommandAction() != CommandDetails.CommandActions.Loop)
                                {
                                    string parentName = answer.transform.parent.name;
                                    string answerName = answer.name;

                                    if (!parentName.Contains("Loop") ||
                                        answerName.Contains("BottomCollider"))
                                    {
                                        showRejectedMask = false;
                                        commandManager.HideAllLineIndicator();
                                    }
                                }
                            }

                        }
                        else
                        {
                            showRejectedMask = false;
                            commandManager.HideAllLineIndicator();
                        }
                    }
                }

                #endregion
            }

            if (showRejectedMask)
            {
                // The manager places the block into the container that it hit.
                commandManager.StickToContainer(this);
            }
            else
            {
                if (this.isDragFromPanel)
                {
                    // A panel block that was refused goes back to its cached place, and no
                    // rejection is logged.
                    commandManager.ResetCommandFromCaching();
                }
                else
                {
                    // A new block that was refused is logged with the Tutorial_Put reason and then
                    // deleted. The logged position is one past the hit object's position; for
                    // example, a hit at position 2 is logged as 3. The panel is reported as Main
                    // whenever a hit object exists.
                    int currentPosition = 0;
                    MicroBehaviourEnum.Panel currentPanelType = MicroBehaviourEnum.Panel.NotInPanel;

                    GameObject goFrom = commandManager.GetLastHitCollider().gameObject;
                    if (goFrom != null)
                    {

                        GameObject goFromParent = goFrom;
                        if (goFromParent != null)
                        {
                            currentPosition = commandManager.GetCurrentPositionInPanel(goFromParent) + 1;
                        }

                        currentPanelType = MicroBehaviourEnum.Panel.Main;
                    }
                    else
                    {
                        currentPanelType = MicroBehaviourEnum.Panel.NotInPanel;
                    }


                    Singleton<MicroBehaviourManager>.instance.AddDragCommandLog(
                        false,
                        this.commandAction,
                        MicroBehaviourEnum.RejectedReason.Tutorial_Put,
                        currentPanelType,
                        0,
                        MicroBehaviourEnum.Panel.NotInPanel, currentPosition,
                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo)
                        );
                    commandManager.ConfirmRemoveCommand(this);
                }
            }

            isSuccessMoveCommand = showRejectedMask;
        }
        else
        {
            // Common tutorial
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
            {
                if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
                {
                    // Explorer 1 stage 1
                    if (Singleton<AccountManager>.Instance.ChosenStageId == 289 &&
                        commandAction == CommandDetails.CommandActions.RotateRight && 
                        LCInGameTutorial.instance.GetTutorialState() == 8
                        )
                    {
                        LCInGameTutorial.instance.AddTutorialState();
                        LCInGameTutorial.instance.Tut_E_01_01();
                    }
                }
                else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
                {
                    // Hour of Code 1 stage 1
                    if (Singleton<AccountManager>.Instance.ChosenStageId == 289 &&
                        commandAction == CommandDetails.CommandActions.RotateRight && 
                        LCInGameTutorial.instance.GetTutorialState() == 8
                        )
                    {
                        LCInGameTutorial.instance.AddTutorialState();
                        LCInGameTutorial.instance.Tut_E_01_01();
                    }
                }

            }

            // An unlocked block dropped outside is deleted first and then logged. The answer JSON
            // in the log therefore already excludes it, and the tutorial checks below see the
            // reduced block count.
            if (!isLocked)
            {
                commandManager.ConfirmRemoveCommand(this);
                Singleton<MicroBehaviourManager>.instance.AddDragCommandLog(false, this.commandAction, MicroBehaviourEnum.Panel.NotInPanel, 0, 
                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo)
                    );

                // Throw logs and tutorial replays run only for new blocks that never sat in a
                // panel, and only during a tutorial.
                if (!isDragFromPanel && GameDataCtx.isShowTutorial)
                {
                    #region Game flow check

                    // Common tutorial
                    if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
                    {
                        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
                        {
                            // Explorer 1 Stage 1
                            if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
                            {
                                int currentTutorialState = LCInGameTutorial.instance.GetTutorialState();
                                if (currentTutorialState == 1 && commandAction == CommandDetails.CommandActions.Forward)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_E0101_Tip1_1F_Throw
                                        );
                                    LCInGameTutorial.instance.Tut_E_01_01();
                                }
                                else if (currentTutorialState == 2 && commandAction == CommandDetails.CommandActions.RotateRight)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_E0101_Tip1_2TR_Throw
                                        );
                                    LCInGameTutorial.instance.Tut_E_01_01();
                                }

                            }
                        }
                        else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
                        {
                            // HOC1 Stage 1
                            if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
                            {
                                int currentTutorialState = LCInGameTutorial.instance.GetTutorialState();
                                if (currentTutorialState == 1 && commandAction == CommandDetails.CommandActions.Forward)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip1_1F_Throw
                                        );
                                    LCInGameTutorial.instance.Tut_E_01_01();
                                }
                                else if (currentTutorialState == 2 && commandAction == CommandDetails.CommandActions.RotateRight)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip1_2TR_Throw
                                        );
                                    LCInGameTutorial.instance.Tut_E_01_01();
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
                        {
                            // Because the block has already been removed, the count here is the
                            // number of blocks left. Zero selects the first-step log, and any
                            // other count selects the second-step log.
                            if (Singleton<AccountManager>.instance.ChosenStageId == 50)
                            {
                                if (commandAction == CommandDetails.CommandActions.Up && LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                                {
                                    if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_10101_1N_Throw
                                            );
                                    }
                                    else
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_10101_2N_Throw
                                            );
                                    }
                                }
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 87)
                            {
                                if (commandAction == CommandDetails.CommandActions.Up && LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                                {
                                    if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_10103_1N_Throw
                                            );
                                    }
                                    else
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_10103_2N_Throw
                                            );
                                    }
                                }
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 11)
                            {
                                int gameTutorialState = LCInGameTutorial.instance.GetTutorialState();
                                if (commandAction == CommandDetails.CommandActions.Loop && gameTutorialState == 1)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10703_Tip01_1LP_Throw
                                        );
                                }
                                else if (commandAction == CommandDetails.CommandActions.Forward && gameTutorialState == 2)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10703_Tip01_2F_Throw
                                        );
                                }
                                // At state 1 or 2, the stage's tutorial step is replayed after any
                                // throw, whether or not a log was written.
                                if (gameTutorialState <= 2)
                                    LCInGameTutorial.instance.Tut_1_07_03();
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 79)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 3)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10801_Tip03_TL_Throw
                                        );
                                    LCInGameTutorial.instance.Tut_1_08_01();
                                }
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 155)
                            {
                                if (commandAction == CommandDetails.CommandActions.Forward && 
                                    LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                                {
                                    if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_20101_1F_Throw
                                            );
                                    }
                                    else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_20101_2F_Throw
                                            );
                                    }
                                }
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 157)
                            {
                                if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                                {
                                    if (commandAction == CommandDetails.CommandActions.RotateLeft)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_20103_1TL_Throw
                                            );
                                    }
                                    else if (commandAction == CommandDetails.CommandActions.Forward)
                                    {
                                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                            MicroBehaviourEnum.Tutorial.InGame_20103_2F_Throw
                                            );
                                    }
                                }
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
                            {
                                // A throw at state 2 or 3 replays the step, then logs a key that
                                // depends on the state.
                                int gameTutorialState = LCInGameTutorial.instance.GetTutorialState();
                                if (gameTutorialState == 2)
                                {
                                    LCInGameTutorial.instance.Tut_2_05_02();
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_LP_Throw
                                        );
                                }
                                else if (gameTutorialState == 3)
                                {
                                    LCInGameTutorial.instance.Tut_2_05_02();
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_TR_Throw
                                        );
                                }
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 182)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 3)
                                {
                                    LCInGameTutorial.instance.Tut_3_04_01();
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_30401_Tip03_TL_Throw
                                        );
                                }
                            }
                            else if (Singleton<AccountManager>.instance.ChosenStageId == 206)
                            {
                                if (LCInGameTutorial.instance.GetTutorialState() == 7)
                                {
                                    LCInGameTutorial.instance.Tut_3_06_02();
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_30602_Tip05_F1_Throw
                                        );
                                }
                            }
                        }
                    }
                    else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
                    {
                        // MERS mirrors the full-version throw rules, except for stages 11 and 79.
                        if (Singleton<AccountManager>.instance.ChosenStageId == 50)
                        {
                            if (commandAction == CommandDetails.CommandActions.Up && LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10101_1N_Throw
                                        );
                                }
                                else
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10101_2N_Throw
                                        );
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 87)
                        {
                            if (commandAction == CommandDetails.CommandActions.Up && LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10103_1N_Throw
                                        );
                                }
                                else
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_10103_2N_Throw
                                        );
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
                        {
                            int gameTutorialState = LCInGameTutorial.instance.GetTutorialState();
                            if (gameTutorialState == 2)
                            {
                                LCInGameTutorial.instance.Tut_2_05_02();
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_LP_Throw
                                    );
                            }
                            else if (gameTutorialState == 3)
                            {
                                LCInGameTutorial.instance.Tut_2_05_02();
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_TR_Throw
                                    );
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 155)
                        {
                            if (commandAction == CommandDetails.CommandActions.Forward &&
                                    LCInGameTutorial.instance.GetLevelOneStageOneState() == 1)
                            {
                                if (commandManager.GetCurrentMainPanelCommandCount() == 0)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20101_1F_Throw
                                        );
                                }
                                else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20101_2F_Throw
                                        );
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 157)
                        {
                            if (LCInGameTutorial.instance.GetLevelOneStageThreeState() == 1)
                            {
                                if (commandAction == CommandDetails.CommandActions.RotateLeft)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20103_1TL_Throw
                                        );
                                }
                                else if (commandAction == CommandDetails.CommandActions.Forward)
                                {
                                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                        MicroBehaviourEnum.Tutorial.InGame_20103_2F_Throw
                                        );
                                }
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 182)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 3)
                            {
                                LCInGameTutorial.instance.Tut_3_04_01();
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_30401_Tip03_TL_Throw
                                    );
                            }
                        }
                        else if (Singleton<AccountManager>.instance.ChosenStageId == 206)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 7)
                            {
                                LCInGameTutorial.instance.Tut_3_06_02();
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(
                                    MicroBehaviourEnum.Tutorial.InGame_30602_Tip05_F1_Throw
                                    );
                            }
                        }
                    }
                    #endregion
                }
            }
            else
            {
                // A locked block dropped outside goes back to its cached place instead of being
                // deleted. For stage 6 this branch checks only the program type, not the game
                // mode, before logging and replaying that stage's step.
                commandManager.ResetCommandFromCaching();
                if (GameDataCtx.isShowTutorial)
                {
                    if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
                    {
                        if (Singleton<AccountManager>.Instance.ChosenStageId == 6)
                        {
                            if (LCInGameTutorial.instance.GetTutorialState() == 1)
                            {
                                Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10501_Tip01_C_Throw);
                                LCInGameTutorial.instance.Tut_1_05_01();
                            }
                        }
                    }
                }
            }
        }

        // Runs after every release that reaches this method, whether it was accepted, refused,
        // restored or deleted.
        commandManager.CommandDragEnd();

        if (GameDataCtx.isShowTutorial)
        {
            // Refreshed last, so the tutorial sees the panel after this drop has been handled.
            LCInGameTutorial.instance.UpdateTutorialState();
        }
    }

    /// <summary>
    /// Returns true only when the last hit collider's object carries a block whose action matches
    /// the target. For example, landing on a Loop block with the target Loop returns true, and
    /// landing on a panel collider returns false.
    /// </summary>
    bool CheckIsStickIntoTargetContainer(CommandDetails.CommandActions targetCommandAction)
    {
        GameObject lastHitGo = commandManager.GetLastHitCollider().gameObject;
        if (lastHitGo != null)
        {
            LCActionBlocksAnswer answer = lastHitGo.GetComponent<LCActionBlocksAnswer>();
            if (answer != null &&
                answer.GetCommandAction() == targetCommandAction)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// When the app loses focus during a drag that began in a panel, the drag is ended through the
    /// normal release path so the block does not stay floating. Drags of blocks that did not come
    /// from a panel are not ended here.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            if (this.isStartedDrag &&
                this.isDragFromPanel)
            {
                EndDrag(false);
            }
        }
    }

    #endregion
}
