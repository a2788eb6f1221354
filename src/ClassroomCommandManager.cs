/*
 * Manages one player's three command panels, main and two function panels, each backed by a
 * CommandPanelStructure in panelStructureDict and shown through uiManager objects. During a drag,
 * hit-collider changes resolve a target slot and move one line indicator. On drop,
 * StickToContainer turns that slot into a parent and child index for ConfirmAddCommand, whose
 * display callbacks reparent the block, lay out the focused panel again and adjust palette limits.
 * Layout, counting and drop code all act on currentFocusPanel, so the panel in focus at each call
 * matters. Answers come from walking panel transforms, runs are stored as numbered trials, and
 * join and ready flags drive the classroom flow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class ClassroomCommandManager : CommandManagerBase
{
    /// <summary>
    /// uiManager supplies every panel, container and indicator object this class positions;
    /// stageResult is read only when a trial is saved; joinBtn is hidden once the player joins.
    /// </summary>
    [Header("Script references")]
    public CommandUIManagerBase      uiManager;
    public LCStageResult             stageResult;
    public CRCollabJoinButtonBehaviour joinBtn;

    [Header("Collider")]
    public BoxCollider               mainPanelTopCollider;
    public BoxCollider               functionOnePanelTopCollider;
    public BoxCollider               functionTwoPanelTopCollider;

    /// <summary>
    /// Base colliders cover the area under a panel's blocks: a drop on one appends to the end of
    /// the focused panel, while during a drag such a hit is translated by height into a concrete
    /// block, a container bottom or the top slot.
    /// </summary>
    public BoxCollider               mainPanelBaseCollider;
    public BoxCollider               functionOnePanelBaseCollider;
    public BoxCollider               functionTwoPanelBaseCollider;

    /// <summary>
    /// Panel that layout, counting, indicator and drop code act on; set to MainPanel in
    /// InitCommandManager and changed by SwitchCurrentPanel and, for a moment, by
    /// AddPresetCommands.
    /// </summary>
    CommandManagerDetails.PanelType currentFocusPanel;
    /// <summary>
    /// Collider whose line indicator is currently shown, or null when none is; kept so the old
    /// indicator can be switched off before a new one is shown, which keeps at most one visible.
    /// </summary>
    private BoxCollider currentLineIndicatorBelongCollider = null;

    // Joined the classroom mode
    private bool isClassroomModeJoined = false;
    // Classroom mode ready button pressed
    private bool isClassroomModeReady  = false;

    /// <summary>
    /// Trials added by SaveCommandToList since the last InitCommandManager, which clears it;
    /// returned as the whole game result.
    /// </summary>
    CommandManagerDetails.ResultTrialsJSON resultTrials = new CommandManagerDetails.ResultTrialsJSON();

    /// <summary>
    /// Drags are refused while a container with children is open, and function blocks cannot be
    /// dragged while a function panel has focus, so a function block cannot be placed inside a
    /// function panel by hand. Otherwise the game manager decides, and with no game manager
    /// instance dragging is allowed.
    /// </summary>
    public override bool CheckIsAbleToDragCommands(CommandDetails.CommandActions commandActyionToDrag)
    {
        if (isWithChildBlockContainerOpened) return false;

        if (commandActyionToDrag == CommandDetails.CommandActions.FunctionOne || commandActyionToDrag == CommandDetails.CommandActions.FunctionTwo)
        {
            if (currentFocusPanel == CommandManagerDetails.PanelType.FunctionOne || currentFocusPanel == CommandManagerDetails.PanelType.FunctionTwo)
            {
                return false;
            }
        }
        return CodingGameManagerBase.Instance == null || CodingGameManagerBase.Instance.CheckIsAbleToDragCommands();
    }

    /// <summary>
    /// Builds a fresh answer block for the action and passes it to ConfirmAddCommand with the
    /// requested parent and index, so it goes through the same add path as a drop.
    /// </summary>
    public override void CreateUserCommandActionAnswerBlock(CommandDetails.CommandActions commandActions, bool isLocked, CommandStructureBase moveToParent, int moveToIndex)
    {
        var answerBlock = CreateCommandActionAnswerBlock(commandActions, isLocked).GetComponent<LCActionBlocksAnswer>();

        ConfirmAddCommand(answerBlock, moveToParent, moveToIndex, true);
    }

    // Show panel and hide others
    public override void ShowMainPanel()
    {
        // Tutorial hook for one level key and stage id pair: LevelTwoStageFiftyTwo is called only
        // when that tutorial's state equals 7, and it runs before the panel switch below.
        if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 206)
        {
            print("LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() :: " + LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState());
            if (LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 7)
            {
                LCInGameTutorial.instance.LevelTwoStageFiftyTwo();
            }
        }
        // The switch is skipped when the main panel already has focus, so no hide and delayed show
        // cycle restarts, but the function block sprites are refreshed either way.
        if (currentFocusPanel != CommandManagerDetails.PanelType.MainPanel)
            SwitchCurrentPanel(CommandManagerDetails.PanelType.MainPanel);

        UpdateFunctionsBlockSprite();
    }
    
    // Show panel and hide others
    public override void OpenNonMainPanel(CommandManagerDetails.PanelType openPanelType)
    {
        // Requests for the main panel are turned away with a warning; ShowMainPanel is the route
        // back to the main panel.
        if (openPanelType == CommandManagerDetails.PanelType.MainPanel)
        {
            Debug.LogWarning("This method to to switch non main panel and you are trying to switch main panel. Return.");
            return;
        }

        // logging switched panel action
        if (openPanelType == CommandManagerDetails.PanelType.FunctionOne)
            Singleton<MicroBehaviourManager>.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Function1);
        else
            Singleton<MicroBehaviourManager>.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Function2);

        // The switch log is written before the switch; every panel type other than FunctionOne is
        // logged as Function2.
        SwitchCurrentPanel(openPanelType);
        UpdateFunctionsBlockSprite();
    }


    // Close other panel and back to main panel
    public override void CloseNonMainPanel(CommandManagerDetails.PanelType closePanelType)
    {
        if (closePanelType == CommandManagerDetails.PanelType.MainPanel)
        {
            Debug.LogWarning("This method to to close non main panel and you are trying to close main panel. Return.");
            return;
        }

        // Only two labels exist: closing FunctionOne logs close_FunctionOne and any other non-main
        // type logs close_FunctionTwo.
        string logger = string.Empty;
        if (closePanelType == CommandManagerDetails.PanelType.FunctionOne)
        {
            logger = "close_FunctionOne";
        }
        else
        {
            logger = "close_FunctionTwo";
        }
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, logger);

        // The tutorial step runs only when tutorials are shown, FunctionOne is being closed on
        // stage id 206 and the tutorial state equals 5; the state is advanced before the next step
        // is played.
        if (GameDataCtx.isShowTutorial && closePanelType == CommandManagerDetails.PanelType.FunctionOne
            && Singleton<AccountManager>.instance.ChosenStageId == 206 && LCInGameTutorial.instance.GetTutorialState() == 5)
        {
            LCInGameTutorial.instance.AddTutorialState();
            LCInGameTutorial.instance.Tut_3_06_02();
        }

        // A Main switch log is added here, and ShowMainPanel then moves focus back unless the main
        // panel already has it.
        Singleton<MicroBehaviourManager>.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Main);
        ShowMainPanel();
    }

    /// <summary>
    /// Order matters: HidePanel reads currentFocusPanel, so it must run before the new type is
    /// stored, which hides the old panel; the new panel is shown half a second later.
    /// </summary>
    private void SwitchCurrentPanel(CommandManagerDetails.PanelType panelTypeToSwitchTo)
    {
        HidePanel();
        currentFocusPanel = panelTypeToSwitchTo;
        StartCoroutine(ShowPanel(0.5f));
    }

    private void HidePanel()
    {
        uiManager.HidePanel(currentFocusPanel);
    }

    /// <summary>
    /// Shows whatever currentFocusPanel holds when the wait ends, not the value when the coroutine
    /// started; StopAllCoroutines in WinAndStopSimulation cancels a pending show.
    /// </summary>
    private IEnumerator ShowPanel(float waitSecond)
    {
        yield return new WaitForSeconds(waitSecond);
        uiManager.ShowPanel(currentFocusPanel);
    }

    private void UpdateFunctionsBlockSprite()
    {
        // Both function palette blocks follow one rule: dimmed whenever a function panel has
        // focus, normal on the main panel. A missing palette block is skipped, and a present one
        // is cast to FunctionActionBlock.
        bool isFunctionOneDim = currentFocusPanel != CommandManagerDetails.PanelType.MainPanel;
        bool isFunctionTwoDim = isFunctionOneDim;

        var functionOneBlock = GetActionBlockScript(CommandDetails.CommandActions.FunctionOne);
        if (functionOneBlock != null)
        {
            ((FunctionActionBlock)functionOneBlock).SetImageToDim(isFunctionOneDim);
        }

        var functionTwoBlock = GetActionBlockScript(CommandDetails.CommandActions.FunctionTwo);
        if (functionTwoBlock != null)
        {
            ((FunctionActionBlock)functionTwoBlock).SetImageToDim(isFunctionTwoDim);
        }
    }

    /// <summary>
    /// Creates the answer block.
    /// </summary>
    /// <returns>The answer block.</returns>
    /// <param name="commandAction">Command action.</param>
    public override GameObject CreateCommandActionAnswerBlock(CommandDetails.CommandActions commandAction, bool isLocked)
    {
        GameObject answerBlock = null;

        // Instantiate the ActionAnswerBlock that match the command action.
        var actionVessel = GameSceneAssetRef.Instance.GetActionAnswerBlockPrefab(commandAction);
        // The prefab is instantiated under the answer container at this object's local position,
        // then initialised with the action, this manager and the lock flag and activated; where it
        // ends up is decided by the caller.
        answerBlock = (GameObject)Instantiate(actionVessel, transform.localPosition, Quaternion.identity, uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlockAnswer).transform);

        LCActionBlocksAnswer answerAction = answerBlock.GetComponent<LCActionBlocksAnswer>();
        answerAction.InitBlock(commandAction, this, true, isLocked);
        answerBlock.SetActive(true);

        return answerBlock;
    }

    private bool CheckIsPanelTopCollider(BoxCollider checkCollider)
    {
        // True only for one of the three top colliders; the match is by reference, so any block
        // collider or base collider returns false.
        if (checkCollider == mainPanelTopCollider || checkCollider == functionOnePanelTopCollider || checkCollider == functionTwoPanelTopCollider)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool CheckIsPanelBaseCollider(BoxCollider checkCollider)
    {
        if (checkCollider == mainPanelBaseCollider || checkCollider == functionOnePanelBaseCollider || checkCollider == functionTwoPanelBaseCollider)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private BoxCollider GetCurrentFocusPanelTopCollider()
    {
        // Maps the focused panel to its top collider; any panel type not listed falls back to the
        // main panel's.
        switch (currentFocusPanel)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                return mainPanelTopCollider;
            case CommandManagerDetails.PanelType.FunctionOne:
                return functionOnePanelTopCollider;
            case CommandManagerDetails.PanelType.FunctionTwo:
                return functionTwoPanelTopCollider;
            default:
                return mainPanelTopCollider;
        }
    }

    private BoxCollider GetCurrentFocusPanelBasepCollider()
    {
        // Same mapping for base colliders, with the main panel's base collider as the fallback.
        switch (currentFocusPanel)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                return mainPanelBaseCollider;
            case CommandManagerDetails.PanelType.FunctionOne:
                return functionOnePanelBaseCollider;
            case CommandManagerDetails.PanelType.FunctionTwo:
                return functionTwoPanelBaseCollider;
            default:
                return mainPanelBaseCollider;
        }
    }

    //*Refresh LastHitObject and Line Indicator Start*//
    private void RefreshLastHitObjectAndLineIndicator(bool hasRefPosY, float refPosY = -1f)
    {
        // Runs after every hit change. With no hit the indicator is cleared. A base hit is
        // resolved further: if an indicator is already shown its collider is passed on again so
        // the indicator stays put; otherwise, with a reference height the slot is found from block
        // positions in the focused panel, and without one the top slot is used.
        BoxCollider lastHitCollider = GetLastHitCollider();
        // Not hit any collider. Clear line indicator.
        if (lastHitCollider == null)
        {
            HideAllLineIndicator();
            return;
        }

        // hit Panel Base collider
        // last hit object might be a detached block
        if (CheckIsPanelBaseCollider(lastHitCollider))
        {
            if (currentLineIndicatorBelongCollider == null)
            {
                if (hasRefPosY)
                    ReassignLastHitObjectByPos(refPosY, panelStructureDict[currentFocusPanel]);
                else
                    VirtuallyAddLastHitCollider(GetCurrentFocusPanelTopCollider());
            }
            else
            {
                VirtuallyAddLastHitCollider(currentLineIndicatorBelongCollider);
            }
        }

        // Every path except the empty-hit one ends here, so after a base hit has been resolved the
        // shown indicator follows GetLastHitCollider.
        RefreshCurrentLineIndicator();
    }

    private void RefreshCurrentLineIndicator()
    {
        // Turns off the previous indicator, then shows the one for the current last hit collider;
        // a null last hit leaves all indicators off because SetLineIndicatorActive ignores null.
        if (currentLineIndicatorBelongCollider != null)
        {
            SetLineIndicatorActive(currentLineIndicatorBelongCollider, false);
        }

        currentLineIndicatorBelongCollider = GetLastHitCollider();

        SetLineIndicatorActive(currentLineIndicatorBelongCollider, true);
    }

    private void SetLineIndicatorActive(BoxCollider hitCollider, bool isActive)
    {
        if (hitCollider == null)
            return;

        // Three kinds of target: a panel top collider lights the focused panel's first bar line, a
        // collider on an answer block lights that block's own indicator, and a collider whose
        // parent is a container lights the container's bottom indicator. Blocks held by another
        // command manager are left alone, so one player's drag never changes another player's
        // panel; any other collider does nothing.
        if (CheckIsPanelTopCollider(hitCollider))
        {
            //show main panel top line indicator
            uiManager.GetFirstBarLine(currentFocusPanel).SetActive(isActive);
        }
        else
        {
            var lcCommandBlockAnswer = hitCollider.GetComponent<LCActionBlocksAnswer>();
            if (lcCommandBlockAnswer != null)
            {
                if (lcCommandBlockAnswer.GetContainingCommandManager() != this)
                {
                    return;
                }
                lcCommandBlockAnswer.GetLineIndicator().SetActive(isActive);
            }
            else
            {
                // Handles colliders that sit on a child object of a container block, found through
                // the parent's IWithChildActionBlockAnswer.
                var iWithChildCommandBlockAns = hitCollider.transform.parent.GetComponent<IWithChildActionBlockAnswer>();
                if (iWithChildCommandBlockAns != null)
                {
                    if (iWithChildCommandBlockAns.GetActionBlocksAnswerComponent().GetContainingCommandManager() != this)
                    {
                        return;
                    }
                    iWithChildCommandBlockAns.GetBottomLineIndicatorObject().SetActive(isActive);
                }
            }
        }
    }

    public override void HideAllLineIndicator()
    {
        // The tracked collider is reset to null as well, so a later refresh does not try to turn
        // off an indicator that is already hidden.
        if (currentLineIndicatorBelongCollider != null)
        {
            SetLineIndicatorActive(currentLineIndicatorBelongCollider, false);
        }

        currentLineIndicatorBelongCollider = null;
    }

    private void ReassignLastHitObjectByPos(float refWorldPosY, CommandStructureBase commandStructureToCheck)
    {
        // Works on a copy of the child list with the dragged block taken out, so its own position
        // never becomes the target. Children are scanned top to bottom and the last one whose
        // collider centre is at or above refWorldPosY is kept; the scan stops at the first child
        // below it. Example: centres at y 5, 3 and 1 with refWorldPosY 2 pick the block at 3.
        List<CommandStructureBase> childCommands = new List<CommandStructureBase>(commandStructureToCheck.GetCommandStructureChildList());
        if (cachedCommandToMove != null && childCommands.Contains(cachedCommandToMove))
        {
            childCommands.Remove(cachedCommandToMove);
        }

        CommandStructureBase lastUpperCommandStructure = null;

        foreach (CommandStructureBase childCommandStructure in childCommands)
        {
            LCActionBlocksAnswer childCommandBlock = (LCActionBlocksAnswer)childCommandStructure;
            var colliderTopWorldPos = GetColliderTopWorldPos(childCommandBlock.GetBoxCollider());
            if (colliderTopWorldPos.y >= refWorldPosY)
            {
                lastUpperCommandStructure = childCommandStructure;
            }
            else
            {
                break;
            }
        }

        // is null, meaning refPosY is above first child
        if (lastUpperCommandStructure == null)
        {
            // Nothing above the reference: inside a panel the top slot is used, inside a container
            // the container's own collider, which StickToContainer turns into child index 0 of
            // that container.
            if (CheckIsPanelStructure(commandStructureToCheck))
                VirtuallyAddLastHitCollider(GetCurrentFocusPanelTopCollider());
            else
                VirtuallyAddLastHitCollider(((LCActionBlocksAnswer)commandStructureToCheck).GetBoxCollider());
        }
        else
        {
            LCActionBlocksAnswer childCommandBlock = (LCActionBlocksAnswer)lastUpperCommandStructure;

            // Check IsWithChildBlock and reassign pos by refPosY
            if (CheckIsWithChildBlock(childCommandBlock))
            {
                // For a container above the reference its bottom collider decides: if that is also
                // at or above the height, the slot is right after the whole container; otherwise
                // the height falls inside the container and the search repeats among its children,
                // descending through nested containers as needed.
                IWithChildActionBlockAnswer iWithChildCommandBlockAns = lastUpperCommandStructure.GetComponent<IWithChildActionBlockAnswer>();
                // refer to bottom
                if (GetColliderTopWorldPos(iWithChildCommandBlockAns.GetBottomBoxCollider()).y >= refWorldPosY)
                {
                    VirtuallyAddLastHitCollider(iWithChildCommandBlockAns.GetBottomBoxCollider());
                }
                else
                {
                    ReassignLastHitObjectByPos(refWorldPosY, lastUpperCommandStructure);
                }
            }
            else
            {
                VirtuallyAddLastHitCollider(childCommandBlock.GetBoxCollider());
            }
        }
    }

    private Vector3 GetColliderTopWorldPos(BoxCollider boxCollider)
    {
        // Despite the name this returns the world position of the collider's centre, so the
        // comparisons above are made against block centres, not top edges.
        return boxCollider.transform.TransformPoint(boxCollider.center);
    }
    //*Refresh LastHitObject and Line Indicator End*//

    public override void StickToContainer(LCActionBlocksAnswer draggingBlock)
    {
        // Runs when a drag ends over this manager and turns the resolved last hit into a parent
        // and index. Paths that add the block end with a drag log holding its new position and the
        // answers of all three panels; the early returns (left in place, removed, rejected) write
        // no drag log here.
        GameObject currentDraggingObject = draggingBlock.gameObject;
        Transform focusPanelParent       = uiManager.GetPanelObject(currentFocusPanel).transform;
        BoxCollider lastHitCollider      = GetLastHitCollider();

        // Not hit any collider. Command being moved back to command panel.
        if (lastHitCollider == null)
        {
            // No target: if GetIsInsideCommandPanel is true the block stays where it was and
            // nothing changes; otherwise it is discarded through ConfirmRemoveCommand.
            var focusedCommandMangerBase = draggingBlock.GetComponent<LCActionBlocksAnswer>();
            if (focusedCommandMangerBase.GetIsInsideCommandPanel())
            {
                return;
            }
            else
            {
                ConfirmRemoveCommand(draggingBlock);
                return;
            }
        }
        else if (CheckIsPanelTopCollider(lastHitCollider))
        {
            // Top slot of the focused panel: the block becomes its first child.
            ConfirmAddCommand(draggingBlock, panelStructureDict[currentFocusPanel], 0, true);
        }
        else if (CheckIsPanelBaseCollider(lastHitCollider))
        {
            // Last hit was at the base of the panel.
            // Just add to the last sibling
            var focusPanelStructure = panelStructureDict[currentFocusPanel];
            // The index equals the current child count, which appends after the last top-level
            // block of the focused panel.
            ConfirmAddCommand(draggingBlock, focusPanelStructure, focusPanelStructure.GetCommandStructureChildList().Count, true);
        }
        else
        {
            print("last hit commands::::" + lastHitCollider);
            // Command is added in the middle of command panel.
            // Find the command block that user's dragged block touch the block and add drag block below that command block
            int moveToChildIndex = 0;

            CommandStructureBase moveToParent;
            // Collider on the block itself: a container receives the dragged block as its first
            // child, any other block gets it right after itself in the same parent. Collider on a
            // child object: the owning block is taken from the parent and the drop lands right
            // after it. Example: hitting a panel's block at child index 2 inserts at index 3.
            var commandBlock = lastHitCollider.GetComponent<LCActionBlocksAnswer>();
            if (commandBlock == null)
            {
                var lastHitParent = lastHitCollider.transform.parent;
                commandBlock = lastHitParent.GetComponent<LCActionBlocksAnswer>();
                if (commandBlock == null)
                {
                    // Command did not hit any command block in the command panel, it means it's dropped outside. Remove that command.
                    ConfirmRemoveCommand(draggingBlock);
                    return;
                }
                moveToParent     = commandBlock.GetCommandStructureParent();
                moveToChildIndex = commandBlock.GetSelfCommandStructureChildIndex() + 1;
            }
            else if (CheckIsWithChildBlock(commandBlock))
            {
                moveToParent = commandBlock;
                moveToChildIndex = 0;
            }
            else
            {
                moveToParent     = commandBlock.GetCommandStructureParent();
                moveToChildIndex = commandBlock.GetSelfCommandStructureChildIndex() + 1;
            }
            // Depth check: the target parent's level is given to the dragged block, which reports
            // whether nesting it there exceeds the maximum. A rejected block is logged, then
            // restored to its cached place, or removed when that restore fails.
            int moveToLevel = moveToParent.GetSelfInLevel();
            bool mustReject = draggingBlock.CheckIfExceedMaxLevel(moveToLevel);

            // Exceed max command structure level. Reject and remove the command being dragged.
            if (mustReject) {
                print("Exceed Max Command Structure Level");
                MicroBehaviorLogLoopInsideLoop(draggingBlock.gameObject);

                bool isResetSuccess = ResetCommandFromCaching();
                if (!isResetSuccess) {
                    ConfirmRemoveCommand(draggingBlock);
                }
                return;
            } else {
                ConfirmAddCommand(draggingBlock, moveToParent, moveToChildIndex, true);
            }
        }

        // Position is counted in preorder across the main panel, including nested blocks; see
        // GetCurrentPositionInPanel.
        int dropPositionInPanel = GetCurrentPositionInPanel(currentDraggingObject);

        Singleton<MicroBehaviourManager>.instance.AddDragCommandLog(false,
                                                                    draggingBlock.GetCommandAction(),
                                                                    GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                    dropPositionInPanel,
                                                                    GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                    GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                    GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
    }

    public override void CommandDragEnd()
    {
        isAnyCommandDragging = false;
        // Clearing hits triggers a refresh that hides the line indicator. SetStartButton(false)
        // does not force hiding; the run button then follows the main panel's command count.
        ClearHitCollider();

        // Always disable start button after drag ended
        SetStartButton(false);
    }

    #region Add / Remove Commands
    public override void DisplayAddCommand(LCActionBlocksAnswer commandToAdd, CommandStructureBase addToParent, int addToChildIndex, bool isOriginallyFromCommandPanel)
    {
        // Runs after an add is confirmed: reparents and sizes the block, clears the indicator and
        // lays out the focused panel again. One use is taken from the palette limit only for
        // blocks not already in a panel, so moving a placed block leaves limits unchanged.
        SetCommandToPanel(commandToAdd, addToParent, addToChildIndex);
        HideAllLineIndicator();
        RefreshCommandPanel();

        if (!isOriginallyFromCommandPanel)
            FindAndMinusCommandLimit(commandToAdd.GetCommandAction());
    }

    private void SetCommandToPanel(LCActionBlocksAnswer command, CommandStructureBase addToParent, int addToChildIndex = -1)
    {
        Transform parentAssign;
        // Panel structures map to their panel object, containers to the object holding their
        // children. SetParent with false keeps local values rather than the world position. A
        // negative index leaves the block where SetParent put it; a non-negative one sets the
        // sibling order to match the structure index.
        if (CheckIsPanelStructure(addToParent))
        {
            parentAssign = uiManager.GetPanelObject(GetPanelTypeFromPanelStructure((CommandPanelStructure)addToParent)).transform;
        }
        else
        {
            parentAssign = addToParent.GetComponent<IWithChildActionBlockAnswer>().GetChildParent().transform;
        }
        command.transform.SetParent(parentAssign, false);

        if (addToChildIndex > -1)
        {
            command.transform.SetSiblingIndex(addToChildIndex);
        }

        // Placed blocks are moved to layer 9. Nesting levels 1, 2 and 3 select the root, one-deep
        // and two-deep layouts, and any other level keeps the root layout.
        command.gameObject.layer = 9;
        int commandSelfInLevel = command.GetSelfInLevel();
        CommandManagerDetails.BlockParent blockParent = CommandManagerDetails.BlockParent.RootParent;
        switch (commandSelfInLevel)
        {
            case 1: break;
            case 2: blockParent = CommandManagerDetails.BlockParent.OneLoopOrIf; break;
            case 3: blockParent = CommandManagerDetails.BlockParent.TwoLoopOrIf; break;
        }
        uiManager.SetInPanelBlockRectAndCollider(command, blockParent);
    }

    /// <summary>
    /// Display command sticks back to its cached position, using the cached parent command and index
    /// </summary>
    /// <param name="commandToRemove">Command to remove.</param>
    public override void DisplayRemoveCommandWithCaching(LCActionBlocksAnswer commandToRemove)
    {
        // Used while a block is dragged away from its place: only when a cached parent and index
        // exist is the indicator pointed at the slot the block came from. The base collider is
        // added through the base class so this class's refresh does not run, and
        // VirtuallyAddLastHitCollider is then given the collider that marks the cached slot.
        if (cachedCommandParent != null && cachedCommandChildIndex != -1)
        {
            base.AddLastHitCollider(GetCurrentFocusPanelBasepCollider(), Vector3.zero);

            // Example: a cached index of 2 looks at child 1; if that child is a container its
            // bottom collider is used, so the slot reads as after the whole container. A cached
            // index of 0 uses the panel top collider or the parent container's own collider.
            int cachedLastCommandIndex = cachedCommandChildIndex - 1;

            // cachedCommandChildIndex == 0
            if (cachedLastCommandIndex < 0)
            {
                if (CheckIsPanelStructure(cachedCommandParent))
                    VirtuallyAddLastHitCollider(GetCurrentFocusPanelTopCollider());
                else
                    VirtuallyAddLastHitCollider(((LCActionBlocksAnswer)cachedCommandParent).GetBoxCollider());
            }
            else
            {
                CommandStructureBase lastCachedCommand = cachedCommandParent.GetCommandStructureChildList()[cachedLastCommandIndex];

                if (CheckIsWithChildBlock((LCActionBlocksAnswer)lastCachedCommand))
                {
                    VirtuallyAddLastHitCollider(lastCachedCommand.GetComponent<IWithChildActionBlockAnswer>().GetBottomBoxCollider());
                }
                else
                {
                    VirtuallyAddLastHitCollider(((LCActionBlocksAnswer)lastCachedCommand).GetBoxCollider());
                }
            }
        }

        // Also runs when nothing is cached, in which case the indicator follows whatever is
        // currently the last hit.
        RefreshCurrentLineIndicator();

        RefreshCommandPanel();
    }

    public override void DisplayConfirmRemoveCommand(List<LCActionBlocksAnswer> commandToRemove, bool isOriginallyFromCommandPanel)
    {
        // Removes every listed block. Children of a removed container are not destroyed with it:
        // each is moved to the container's parent transform and queued, and after all removals the
        // queued blocks are laid out again with their structure parent and index. A queued child
        // that appears later in the list is taken out of the queue before it is removed. Palette
        // limits are given back only for blocks that came from a panel.
        List<LCActionBlocksAnswer> childCommandsWhoseParentRemoved = new List<LCActionBlocksAnswer>();

        foreach (LCActionBlocksAnswer currentCommand in commandToRemove)
        {
            // exist in child command list
            if (childCommandsWhoseParentRemoved.Contains(currentCommand))
            {
                childCommandsWhoseParentRemoved.Remove(currentCommand);
            }

            if (isOriginallyFromCommandPanel)
            {
                FindAndAddCommandLimit(currentCommand.GetCommandAction());
            }

            if (CheckIsWithChildBlock(currentCommand))
            {
                List<Transform> childTransList = currentCommand.GetComponent<IWithChildActionBlockAnswer>().GetCurrentChildCommandList();

                foreach (var childItem in childTransList)
                {
                    childItem.SetParent(currentCommand.transform.parent);
                    childCommandsWhoseParentRemoved.Add(childItem.GetComponent<LCActionBlocksAnswer>());
                }
            }

            // Detached before Destroy so the panel transform no longer lists it when
            // RefreshCommandPanel runs later in this frame; Destroy itself only takes effect at
            // the end of the frame.
            currentCommand.transform.SetParent(null);
            Destroy(currentCommand.gameObject);
        }

        // loop through all child block, and set parent to the same hierachy, just before loop
        foreach (LCActionBlocksAnswer currentChildCommand in childCommandsWhoseParentRemoved)
        {
            SetCommandToPanel(currentChildCommand, currentChildCommand.GetCommandStructureParent(), currentChildCommand.GetSelfCommandStructureChildIndex());
        }

        RefreshCommandPanel();
    }

    private LCActionBlocks FindActionBlock(CommandDetails.CommandActions commandAction)
    {
        // Returns the first palette block with the given action, or null; every child of the
        // palette container is expected to carry LCActionBlocks.
        foreach (Transform block in uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlock).transform)
        {
            LCActionBlocks currentActionBlock = block.GetComponent<LCActionBlocks>();
            if (currentActionBlock.GetCommandAction() == commandAction)
            {
                return currentActionBlock;
            }
        }
        return null;
    }

    private void FindAndAddCommandLimit(CommandDetails.CommandActions commandAction)
    {
        // Limit changes do nothing when the action has no palette block.
        LCActionBlocks actionBlock = FindActionBlock(commandAction);
        if (actionBlock != null)
        {
            actionBlock.AddCountToLimit();
        }
    }

    private void FindAndMinusCommandLimit(CommandDetails.CommandActions commandAction)
    {
        LCActionBlocks actionBlock = FindActionBlock(commandAction);

        if (actionBlock != null)
        {
            actionBlock.DeductCountToLimit();
        }
    }
    #endregion

    public override void SetStartDraggingBlockSizeAndAnchor(LCActionBlocksAnswer block, Vector3 startDraggingPos, bool isLocked, bool isDisplayOutscreen = false)
    {
        // With isDisplayOutscreen the block starts at this manager's world position instead of the
        // drag position.
        var emitPos = startDraggingPos;
        if (isDisplayOutscreen)
        {
            emitPos = gameObject.transform.position;
        }

        uiManager.SetStartDraggingBlockSizeAndAnchor(block, emitPos, isLocked);
    }

    private void RefreshCommandPanel()
    {
        // Set MainPanel size
        List<CommandStructureBase> childs = panelStructureDict[currentFocusPanel].GetCommandStructureChildList();
        List<LCActionBlocksAnswer> childActionBlocks = new List<LCActionBlocksAnswer>();
        foreach (CommandStructureBase childItem in childs)
        {
            childActionBlocks.Add((LCActionBlocksAnswer)childItem);
        }

        // Only the focused panel is laid out; its measured height sizes that panel's scroll area,
        // and the command count and limit display are refreshed afterwards.
        float actualCommandPanelHeight = RecursiveFixLoopChildPosition(childActionBlocks, CommandManagerDetails.BlockParent.RootParent);
        uiManager.SetCommandPanelScrollRectSize(actualCommandPanelHeight, currentFocusPanel);
        CalculateCommandCountOfCurrentFocusPanel();
    }

    private float RecursiveFixLoopChildPosition(List<LCActionBlocksAnswer> childBlockList, CommandManagerDetails.BlockParent blockParent)
    {
        // Stacks blocks top-down and returns the total height used. The dragged block is dropped
        // from the freshly built list so no gap is kept for it. Each block is placed at minus the
        // running offset; a container's height is replaced by the height of its own children laid
        // out one level deeper, and that height is written to its RectTransform.
        if (cachedCommandToMove != null && childBlockList.Contains(cachedCommandToMove))
        {
            childBlockList.Remove(cachedCommandToMove);
        }

        var currentBlockParentSpacing = uiManager.GetCommandYSpacingOffset(blockParent);
        float commandBottomSpacing    = uiManager.GetCommandBottomSpacing(blockParent);
        float newPosY                 = currentBlockParentSpacing;

        foreach (LCActionBlocksAnswer childBlock in childBlockList)
        {
            // Set Position & Height of each command
            var setWidthHeightPos = 0f;
            setWidthHeightPos = uiManager.AdjustInPanelBlockRectAndPos(childBlock, blockParent, -newPosY);

            if (CheckIsWithChildBlock(childBlock))
            {
                List<CommandStructureBase> commandStructureChildList = childBlock.GetCommandStructureChildList();
                List<LCActionBlocksAnswer> childActionBlocks = new List<LCActionBlocksAnswer>();
                foreach (CommandStructureBase childItem in commandStructureChildList)
                {
                    childActionBlocks.Add((LCActionBlocksAnswer)childItem);
                }
                setWidthHeightPos = RecursiveFixLoopChildPosition(childActionBlocks, CommandManagerDetails.GetNextLevelBlockParent(blockParent));
                childBlock.GetComponent<RectTransform>().sizeDelta = new Vector2(childBlock.GetComponent<RectTransform>().rect.width, setWidthHeightPos);
            }

            // Example: spacing 10, bottom spacing 20, block heights 50 and 30: the first block
            // goes to -10 and the offset becomes 70, the second goes to -70 and the offset becomes
            // 110, and the method returns 130.
            newPosY += setWidthHeightPos + currentBlockParentSpacing;
        }

        return newPosY + commandBottomSpacing;
    }

    //*Command Count Start*//
    private void CalculateCommandCountOfCurrentFocusPanel()
    {
        // The count from GetAllLevelChildCount is both stored for the focused panel and shown
        // against that panel's limit.
        int calculatedCommandCount = panelStructureDict[currentFocusPanel].GetAllLevelChildCount();
        SetCurrentCommandCount(currentFocusPanel, calculatedCommandCount);
        uiManager.SetMainPanelCurrentStepCount(currentFocusPanel, calculatedCommandCount, GetCommandLimit(currentFocusPanel));
    }

    public void ShowCommandUI()
    {
        ((ClassroomCommandUIManager)uiManager).SetCommandUIActive(true);
    }

    public override int GetCurrentPositionInPanel(GameObject commandButton)
    {
        // Position is a preorder index over the main panel's transform tree: TraverseThroughParent
        // counts every block visited up to and including the target, so one is subtracted.
        // Example: for a main panel A, Loop(B, C), D, block B gives 2 and D gives 4. A block not
        // found in the main panel yields the total block count minus one.
        var setWidthHeightPos = TraverseThroughParent(commandButton, uiManager.GetMainPanelObject().transform);

        return setWidthHeightPos.count - 1;
    }

    public override MicroBehaviourEnum.Panel GetCurrentPanelInMicroBehaviorEquivalent()
    {
        return GetPanelInMicroBehaviorEquivalent(currentFocusPanel);
    }

    /// <summary>
    /// Set visibility of run button according to command number on command panel
    /// </summary>
    public override void SetStartButton(bool isForceHideButton = false)
    {
        if (isForceHideButton)
        {
            uiManager.HideRunStopButton();
            return;
        }

        // An empty main panel hides the run control whatever the function panels hold.
        if (GetCurrentMainPanelCommandCount() == 0) 
        {
            uiManager.HideRunStopButton();
            return;
        }

        uiManager.ShowRunButton(true, true);
    }

    public override void WinAndStopSimulation(bool isSaveTrial)
    {
        // The trial is saved before coroutines stop, so its answer reflects the panels as they
        // were at the win; StopAllCoroutines also cancels any pending panel show, join delay or
        // clear-all coroutine on this component.
        if (isSaveTrial)
        {
            SaveCommandToList();
        }
        
        StopAllCoroutines();
        FinishedRunAllCommands();
    }

    public override CommandManagerDetails.ResultTrialsJSON GetEntireGameResult()
    {
        return resultTrials;
    }

    public override CommandManagerDetails.ResultStarConditionJson GetResultStarConditionJson()
    {
        // Built fresh on each call from the main panel; function panel contents are not inspected
        // here, only how often each function block is used.
        return new CommandManagerDetails.ResultStarConditionJson(GetCurrentMainPanelCommandCount(), GetLoopConditionList(), GetIfConditionList(), GetFunctionOneCount(), GetFunctionTwoCount());
    }

    public override void RemoveAllCommandsFromAllPanel(bool isControllStartBtn = true)
    {
        // The coroutine runs up to its yield at once, so blocks are queued for destruction and
        // counts and structures are reset before this call returns; only the layout refresh waits
        // one frame.
        StartCoroutine(RemoveAllCommandsEnumator(isControllStartBtn));
    }
    
    public override void ResetAndReadyToRunCommands()
    {
        // Focus goes back to the main panel before the running display is reset and the running
        // controls are shown.
        if (currentFocusPanel != CommandManagerDetails.PanelType.MainPanel)
            ShowMainPanel();

        uiManager.ResetPanelRunningCommandDisplay();
        uiManager.ShowRunningCommandsBtn();
        uiManager.CollaborationReadyToStartSimulation();
    }

    public override void RunCommand(CommandOperationModel.OperationStepDetails operationStepDetails)
    {
        uiManager.SetPanelRunningCommandDisplay(operationStepDetails);
    }

    public override void FinishedRunAllCommands()
    {
        uiManager.SetPanelFinishedRunningCommandDisplay();
    }

    public override void StopRunningSimulation(bool resetPosition, bool isSaveTrial)
    {
        // resetPosition only controls the run button here; when a trial is requested it is stored
        // before the finished display is set.
        if (isSaveTrial)
        {
            SaveCommandToList();
        }

        FinishedRunAllCommands();

        uiManager.ShowNotRunningCommandsBtn();

        if (resetPosition)
        {
            SetStartButton(false);
        }
    }

    /// <summary>
    /// 當關卡存有預設命令時，此方法可以在關卡載入時，將預設命令加入至指定位置。
    /// </summary>
    /// <param name="presetCommands">Preset commands.</param>
    public override void AddPresetCommands(JSONArray presetCommands)
    {
        // RefreshCommandPanel only lays out the focused panel, so after the presets are built
        // focus is set to each panel in turn to lay out all three, and it is left on the main
        // panel. Focus is assigned directly, so no panel is hidden or shown.
        currentFocusPanel = CommandManagerDetails.PanelType.MainPanel;
        CreatePresetCommandInsideLoop(panelStructureDict[CommandManagerDetails.PanelType.MainPanel], presetCommands);
        RefreshCommandPanel();
        currentFocusPanel = CommandManagerDetails.PanelType.FunctionOne;
        RefreshCommandPanel();
        currentFocusPanel = CommandManagerDetails.PanelType.FunctionTwo;
        RefreshCommandPanel();

        currentFocusPanel = CommandManagerDetails.PanelType.MainPanel;
    }

    /// <summary>
    /// 指定關卡出現的命令積木。
    /// </summary>
    /// <param name="availableCommandList">Available command list.</param>
    public override void ShowCommandsForLevel(List<CommandManagerDetails.CommandsAvailable> availableCommandList)
    {
        InitCommands(availableCommandList);
    }

#region PlayerPrefs Operation
    /// <summary>
    /// 取得當前指令盤狀態
    /// </summary>
    /// <returns>The current wholeOperation.</returns>
    public override CommandOperationModel.WholeOperation GetCurrentWholeOperation()
    {
        // Snapshot built from the player controller and the live panel structures.
        return new CommandOperationModel.WholeOperation(GetplayerCtrl(), panelStructureDict);
    }
#endregion PlayerPrefs Operation

#region inside operations
    protected override void ResetPanelStructure()
    {
        // The first call creates one CommandPanelStructure component per panel on this GameObject;
        // later calls keep those components, only clear their children and then ask Unity to
        // unload unused assets.
        if (panelStructureDict == null)
        {
            panelStructureDict = new Dictionary<CommandManagerDetails.PanelType, CommandPanelStructure>();
            panelStructureDict.Add(CommandManagerDetails.PanelType.MainPanel, gameObject.AddComponent<CommandPanelStructure>());
            panelStructureDict.Add(CommandManagerDetails.PanelType.FunctionOne, gameObject.AddComponent<CommandPanelStructure>());
            panelStructureDict.Add(CommandManagerDetails.PanelType.FunctionTwo, gameObject.AddComponent<CommandPanelStructure>());
        }
        else
        {
            foreach (var panelStructure in panelStructureDict.Values)
            {
                panelStructure.ClearChildStructure();
            }

            Resources.UnloadUnusedAssets();
        }
    }

    public override CommandManagerDetails.EntireAnswerJSON GetAnswerJson(CommandManagerDetails.PanelType panelToLoop)
    {
        // Reads the panel's transform hierarchy rather than panelStructureDict, so the answer
        // follows the on-screen order of the blocks.
        GameObject entireAnswer             = uiManager.GetPanelObject(panelToLoop);
        CommandManagerDetails.EntireAnswerJSON entireAnswerJson = new CommandManagerDetails.EntireAnswerJSON();

        entireAnswerJson.answer = CreateAnswer(entireAnswer);

        return entireAnswerJson;
    }

    public override string GetAnswerJSONString(CommandManagerDetails.PanelType panelToLoop)
    {
        string answerJSON = JsonUtility.ToJson(GetAnswerJson(panelToLoop));

        return answerJSON;
    }

    private List<CommandManagerDetails.AnswerJSON> CreateAnswer(GameObject panelToLoop)
    {
        // count the block order
        int              blockNumber   = 1;
        List<CommandManagerDetails.AnswerJSON> returnAnswer = new List<CommandManagerDetails.AnswerJSON>();

        // Each child transform becomes one entry whose 1-based order restarts at every nesting
        // level. Loops add their count and children, ifs their condition as an int and children,
        // and a function block embeds the whole content of its function panel as its children,
        // repeated at every use. Every child is expected to carry LCActionBlocksAnswer.
        foreach (Transform currentActionBlock in panelToLoop.transform)
        {
            var currentAnswer = new CommandManagerDetails.AnswerJSON();
            currentAnswer.order = blockNumber;

            // set the block type
            CommandDetails.CommandActions blockAction = currentActionBlock.GetComponent<LCActionBlocksAnswer>().GetCommandAction();
            currentAnswer.SetActionId(blockAction);

            if (blockAction == CommandDetails.CommandActions.Loop)
            {
                currentAnswer.count = currentActionBlock.GetComponent<LCLoopActionBlock>().GetLoopCount();
                currentAnswer.child = CreateAnswer(currentActionBlock.GetComponent<LCLoopActionBlock>().loopChildParent);
            }

            if (blockAction == CommandDetails.CommandActions.If)
            {
                currentAnswer.condition = (int)currentActionBlock.GetComponent<LCIfActionBlock>().GetCurrentIfType();
                currentAnswer.child     = CreateAnswer(currentActionBlock.GetComponent<LCIfActionBlock>().ifChildParent);
            }

            if (blockAction == CommandDetails.CommandActions.FunctionOne)
            {
                currentAnswer.child = CreateAnswer(uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionOne));
            }

            if (blockAction == CommandDetails.CommandActions.FunctionTwo)
            {
                currentAnswer.child = CreateAnswer(uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionTwo));
            }

            returnAnswer.Add(currentAnswer);
            blockNumber++;
        }

        return returnAnswer;
    }
#endregion inside operations
    public override GameObject GetTempLoopIfContainer()
    {
        return uiManager.GetContainerObject(LCCommandManager.ContainerType.TempLoopIf);
    }

    public override GameObject GetCommandsAnswerContainer()
    {
        return uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlockAnswer);
    }

    public override void InitCommandManager(int playerId, PlayerCtrlBase playerCtrl)
    {
        // Base initialisation runs first; then the trial list is cleared, focus is set to the main
        // panel with no hide or show, scroll views return to their start position and the UI
        // manager is initialised.
        base.InitCommandManager(playerId, playerCtrl);

        ResetResultTrials();
        currentFocusPanel = CommandManagerDetails.PanelType.MainPanel;

        uiManager.ResetScrollsVerticalNormPos();
        uiManager.Init();
    }

    public override void AddLastHitCollider(BoxCollider lastHitCollider, Vector3 justHitLastHitObjectPos)
    {
        // After the base records the hit, a top-collider hit is withdrawn again unless the focused
        // panel's scroll view is at its top, so inserting at index 0 needs the list scrolled up.
        // The base removal is used so this class's refresh runs only once, and that refresh gets
        // the hit height for resolving base hits.
        base.AddLastHitCollider(lastHitCollider, justHitLastHitObjectPos);

        if (CheckIsPanelTopCollider(lastHitCollider.GetComponent<BoxCollider>()))
        {
            if (!uiManager.CheckIsPanelScrollRectOnTop(currentFocusPanel))
            {
                base.RemoveHitCollider(lastHitCollider);
            }
        }

        RefreshLastHitObjectAndLineIndicator(true, justHitLastHitObjectPos.y);
    }

    public override void RemoveHitCollider(BoxCollider hitCollider)
    {
        base.RemoveHitCollider(hitCollider);
        // Without a reference height, a remaining base hit resolves to the current indicator's
        // collider or to the top slot.
        RefreshLastHitObjectAndLineIndicator(false);
    }

    public override void ClearHitCollider()
    {
        base.ClearHitCollider();
        RefreshLastHitObjectAndLineIndicator(false);
    }

#region Multiplayer
    private void ResetResultTrials()
    {
        resultTrials.Clear();
    }

    public void ClassroomMultiplayerTryAgainButton()
    {
        // The run button comes back only when the main panel has commands.
        uiManager.CollaborationTryAgainButton();

        if (GetCurrentMainPanelCommandCount() > 0)
        {
            uiManager.ShowRunButton(true, true);
        }
    }
#endregion Multiplayer

    private IEnumerator RemoveAllCommandsEnumator(bool isControllStartBtn = true)
    {
        // Destroy is deferred until the end of the frame, so the children stay in each transform
        // while it is being iterated. Counts and structures are reset before the yield, so the
        // later layout pass sees empty panels.
        foreach (Transform command in uiManager.GetPanelObject(CommandManagerDetails.PanelType.MainPanel).transform)
        {
            Destroy(command.gameObject);
        }

        foreach (Transform command in uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionOne).transform)
        {
            Destroy(command.gameObject);
        }

        foreach (Transform command in uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionTwo).transform)
        {
            Destroy(command.gameObject);
        }

        ResetCurrentCommandCount();
        ResetPanelStructure();

        yield return null; // Wait a frame. Might need to wait for object being destroy and re calculate size.
        HideAllLineIndicator();
        RefreshCommandPanel();

        // With isControllStartBtn false the run button is left as it is.
        if (isControllStartBtn)
        {
            SetStartButton(false);
        }
    }

    private void CreatePresetCommandInsideLoop(CommandStructureBase addToParent, JSONArray commandsInsideTheLoop)
    {
        // Builds blocks from a JSON array and attaches them in order to addToParent, recursing
        // into the commands of loops and ifs when that array is not empty. Each entry needs a
        // type, cast to the action enum, and isLocked; loops also read count and isCountLocked,
        // ifs read isConditionLocked and condition.
        for (int i = 0; i < commandsInsideTheLoop.Count; i++)
        {
            JSONNode currentCommand       = commandsInsideTheLoop[i];
            CommandDetails.CommandActions commandAction = (CommandDetails.CommandActions)currentCommand["type"].AsInt;
            bool                          isLocked      = currentCommand["isLocked"].AsBool;

            GameObject commandObj      = CreateCommandActionAnswerBlock(commandAction, isLocked);
            LCActionBlocksAnswer actionBlock = commandObj.GetComponent<LCActionBlocksAnswer>();

            // Function entries are handled further down, because they may or may not appear in the
            // panel they are listed under.
            if (commandAction != CommandDetails.CommandActions.FunctionOne && commandAction != CommandDetails.CommandActions.FunctionTwo)
            {
                // Both calls use -1, so the block is added to the structure and to the transform
                // without a set index.
                CommandStructureBase.TransferCommandStructure(actionBlock, addToParent, -1);
                SetCommandToPanel(actionBlock, addToParent);
            }

            if (commandAction == CommandDetails.CommandActions.Loop)
            {
                LCLoopActionBlock loopCommandBlock = commandObj.GetComponent<LCLoopActionBlock>();

                loopCommandBlock.InitLoop(currentCommand["count"].AsInt, currentCommand["isCountLocked"].AsBool, this);

                if (currentCommand["commands"].Count > 0)
                {
                    CreatePresetCommandInsideLoop(actionBlock, currentCommand["commands"].AsArray);
                }
            }
            else if (commandAction == CommandDetails.CommandActions.If)
            {
                LCIfActionBlock ifCommandBlock = commandObj.GetComponent<LCIfActionBlock>();

                ifCommandBlock.InitIf(currentCommand["isConditionLocked"].AsBool, currentCommand["condition"].AsArray, this);

                if (currentCommand["commands"].Count > 0)
                {
                    CreatePresetCommandInsideLoop(actionBlock, currentCommand["commands"].AsArray);
                }
            }
            else if (commandAction == CommandDetails.CommandActions.FunctionOne)
            {
                // With inMain false the block only carries the definition: it is detached and
                // destroyed, yet the function's limit still comes from count and its panel is
                // filled from commands. For a function, count is the function panel's limit, not a
                // repeat count as for loops.
                if (currentCommand["inMain"].AsBool == false)
                {
                    commandObj.transform.SetParent(null);
                    Destroy(commandObj);
                }
                else
                {
                    CommandStructureBase.TransferCommandStructure(actionBlock, addToParent, -1);
                    SetCommandToPanel(actionBlock, addToParent);
                }

                SetCommandLimit(CommandManagerDetails.PanelType.FunctionOne, currentCommand["count"].AsInt);
                CreatePresetCommandInsideLoop(panelStructureDict[CommandManagerDetails.PanelType.FunctionOne], currentCommand["commands"].AsArray);
            }
            else if (commandAction == CommandDetails.CommandActions.FunctionTwo)
            {
                if (currentCommand["inMain"].AsBool == false)
                {
                    commandObj.transform.SetParent(null);
                    Destroy(commandObj);
                }
                else
                {
                    CommandStructureBase.TransferCommandStructure(actionBlock, addToParent, -1);
                    SetCommandToPanel(actionBlock, addToParent, -1);
                }

                SetCommandLimit(CommandManagerDetails.PanelType.FunctionTwo, currentCommand["count"].AsInt);
                CreatePresetCommandInsideLoop(panelStructureDict[CommandManagerDetails.PanelType.FunctionTwo], currentCommand["commands"].AsArray);
            }
        }
    }

    private void InitCommands(List<CommandManagerDetails.CommandsAvailable> commandsAvailable)
    {
        // First destroy all previously instantiated ActionBlock (in the case that level command is changed)
        foreach (Transform currentBlock in uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlock).transform)
        {
            // Destroy is deferred, so the old blocks are still children of this container while
            // the new ones are instantiated below, and lookups on it in the same frame can see
            // both.
            Destroy(currentBlock.gameObject);
        }

        // Available commands are reordered to the fixed display order; for each display action
        // only the first matching entry is taken, and entries whose action is not in that order
        // are left out. Example: if the display order lists action A before B, an available list
        // given as B, A is built as A, B.
        List<CommandManagerDetails.CommandsAvailable> orderedCommandList = new List<CommandManagerDetails.CommandsAvailable>();

        foreach (var inGameDisplayCommand in CommandMapping.CommandActionListInGameSceneDisplayOrder)
        {
            foreach (var aCommand in commandsAvailable)
            {
                if (aCommand.commandAction == inGameDisplayCommand)
                {
                    orderedCommandList.Add(aCommand);
                    break;
                }
            }
        }

        foreach (CommandManagerDetails.CommandsAvailable com in orderedCommandList)
        {
            CommandDetails.CommandActions commandAction = com.commandAction;
            var                           actionBlock   = GameSceneAssetRef.Instance.GetActionBlockPrefab(commandAction);
            GameObject                    block         = (GameObject)Instantiate(actionBlock, Vector3.zero, Quaternion.identity, uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlock).transform);
            LCActionBlocks                lcAB          = block.GetComponent<LCActionBlocks>();

            // Function blocks also get their normal and dim sprites from the UI manager, which
            // UpdateFunctionsBlockSprite later switches between.
            if (commandAction == CommandDetails.CommandActions.FunctionOne)
            {
                ((FunctionActionBlock)lcAB).InitBlock(commandAction, com.limit, this, uiManager.functionOneBlockSprite, uiManager.functionOneBlockDimSprite);
            }
            else if (commandAction == CommandDetails.CommandActions.FunctionTwo)
            {
                ((FunctionActionBlock)lcAB).InitBlock(commandAction, com.limit, this, uiManager.functionTwoBlockSprite, uiManager.functionTwoBlockDimSprite);
            }
            else
            {
                lcAB.InitBlock(commandAction, com.limit, this);
            }

            block.transform.localPosition = Vector3.zero;

            block.SetActive(true);
        }
    }

    private void MicroBehaviorLogLoopInsideLoop(GameObject currentDraggingObject)
    {
        // Logs a drag rejected for too many nesting layers, with the dragged action, the focused
        // panel, a 1-based position just after the command that was hit in the main panel, and the
        // answers of all three panels.
        LCActionBlocksAnswer currentDraggingCommand = currentDraggingObject.GetComponent<LCActionBlocksAnswer>();

        int collidedPosition = 0;
        var lastHitCollidedObject = GetLastHitCollider().gameObject;
        if (lastHitCollidedObject != null)
        {
            var lastHitCollidedCommand = lastHitCollidedObject.GetComponentInParent<LCActionBlocksAnswer>().gameObject;
            if (lastHitCollidedCommand != null)
                collidedPosition = GetCurrentPositionInPanel(lastHitCollidedCommand) + 1;
        }
        Singleton<MicroBehaviourManager>.instance.AddDragCommandLog(false, currentDraggingCommand.GetCommandAction(), MicroBehaviourEnum.RejectedReason.TooMuchLayers, MicroBehaviourEnum.Panel.NotInPanel, 0, GetCurrentPanelInMicroBehaviorEquivalent(), collidedPosition, GetAnswerJson(CommandManagerDetails.PanelType.MainPanel), GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne), GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
    }

    /// <summary>
    /// Result of TraverseThroughParent: blocks counted so far and whether the target was reached.
    /// </summary>
    private class TraverseReturn
    {
        public int  count = 0;
        public bool isFound = false;
    }

    public void SaveCommandToList()
    {
        // Stores one trial from the main panel's answer, in which function blocks carry their
        // function panel contents, plus star, collectable and time values from stageResult. order
        // is 1-based: with two trials stored the new one gets 3.
        CommandManagerDetails.ResultTrialJSON trialSingle = new CommandManagerDetails.ResultTrialJSON();

        trialSingle.answer  = CreateAnswer(uiManager.GetMainPanelObject());

        trialSingle.starCollected = stageResult.GetResultStarCount();
        trialSingle.collectablesCollected = stageResult.GetTotalStars();
        trialSingle.timeSpend = stageResult.GetTimeSpent();

        trialSingle.order = resultTrials.trialsList.Count + 1;
        resultTrials.trialsList.Add(trialSingle);
    }

    private Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> GetLoopConditionList()
    {
        // All six loop types are added first so every type is present in the result even when it
        // is not used.
        Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> currentLoopConditionDict = new Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson>();

        // Initialize star condition for each loop condition type
        currentLoopConditionDict.Add(CommandDetails.LoopTypeEnum.LoopCountOne,      new LCStarConditionManager.LoopConditionJson(1));
        currentLoopConditionDict.Add(CommandDetails.LoopTypeEnum.LoopCountTwo,      new LCStarConditionManager.LoopConditionJson(2));
        currentLoopConditionDict.Add(CommandDetails.LoopTypeEnum.LoopCountThree,    new LCStarConditionManager.LoopConditionJson(3));
        currentLoopConditionDict.Add(CommandDetails.LoopTypeEnum.LoopCountFour,     new LCStarConditionManager.LoopConditionJson(4));
        currentLoopConditionDict.Add(CommandDetails.LoopTypeEnum.LoopCountFive,     new LCStarConditionManager.LoopConditionJson(5));
        currentLoopConditionDict.Add(CommandDetails.LoopTypeEnum.LoopCountInfinity, new LCStarConditionManager.LoopConditionJson(999));

        GetLoopCount(uiManager.GetMainPanelObject().transform, currentLoopConditionDict);

        return currentLoopConditionDict;
    }

    private void GetLoopCount(Transform parentBlock, Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> currentLoopConditionDict)
    {
        // Walks loops and ifs recursively in the main panel; function blocks are not expanded. The
        // loop count is cast to LoopTypeEnum and used as a key, so it must equal one of the six
        // keys added above.
        foreach (Transform block in parentBlock)
        {
            CommandDetails.CommandActions blockType = block.GetComponent<LCActionBlocksAnswer>().GetCommandAction();

            if (blockType == CommandDetails.CommandActions.Loop)
            {
                int loopCount = block.GetComponent<LCLoopActionBlock>().GetLoopCount();

                currentLoopConditionDict[(CommandDetails.LoopTypeEnum)loopCount].loopCommandCount++;

                GetLoopCount(block.GetComponent<LCLoopActionBlock>().loopChildParent.transform, currentLoopConditionDict);
            }

            if (blockType == CommandDetails.CommandActions.If)
            {
                GetLoopCount(block.GetComponent<LCIfActionBlock>().ifChildParent.transform, currentLoopConditionDict);
            }
        }
    }

    private Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> GetIfConditionList()
    {
        Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> currentIfConditionDict = new Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson>();

        // Initialize star condition for each if condition type
        currentIfConditionDict.Add(CommandDetails.IfTypeEnum.GoodCrystal,   new LCStarConditionManager.IfConditionJson(1));
        currentIfConditionDict.Add(CommandDetails.IfTypeEnum.CanGoLeft,     new LCStarConditionManager.IfConditionJson(2));
        currentIfConditionDict.Add(CommandDetails.IfTypeEnum.CanGoRight,    new LCStarConditionManager.IfConditionJson(3));
        currentIfConditionDict.Add(CommandDetails.IfTypeEnum.CantGoForward, new LCStarConditionManager.IfConditionJson(4));


        GetIfCount(uiManager.GetMainPanelObject().transform, currentIfConditionDict);

        return currentIfConditionDict;
    }

    private void GetIfCount(Transform parentBlock, Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> currentIfConditionDict)
    {
        // Same walk as GetLoopCount, counting if blocks by their current condition type, which
        // must be one of the four keys added above.
        foreach (Transform block in parentBlock)
        {
            CommandDetails.CommandActions blockType = block.GetComponent<LCActionBlocksAnswer>().GetCommandAction();

            if (blockType == CommandDetails.CommandActions.Loop)
            {
                GetIfCount(block.GetComponent<LCLoopActionBlock>().loopChildParent.transform, currentIfConditionDict);
            }

            if (blockType == CommandDetails.CommandActions.If)
            {
                CommandDetails.IfTypeEnum ifType = block.GetComponent<LCIfActionBlock>().GetCurrentIfType();
                currentIfConditionDict[ifType].ifCommandCount++;
                GetIfCount(block.GetComponent<LCIfActionBlock>().ifChildParent.transform, currentIfConditionDict);
            }
        }
    }

    private int GetFunctionOneCount()
    {
        return GetFunctionCount(uiManager.GetMainPanelObject(), CommandDetails.CommandActions.FunctionOne);
    }

    private int GetFunctionTwoCount()
    {
        return GetFunctionCount(uiManager.GetMainPanelObject(), CommandDetails.CommandActions.FunctionTwo);
    }

    private int GetFunctionCount(GameObject panelParent, CommandDetails.CommandActions actionToMatch)
    {
        // Counts matching function blocks in the panel and inside loops and ifs at any depth;
        // function panel contents are not searched. Example: a main panel of F1, Loop(F1, If(F1))
        // gives 3.
        int functionCount = 0;

        foreach (Transform block in panelParent.transform)
        {
            CommandDetails.CommandActions blockType = block.GetComponent<LCActionBlocksAnswer>().GetCommandAction();

            if (blockType == actionToMatch)
            {
                functionCount++;
            }

            if (blockType == CommandDetails.CommandActions.Loop)
            {
                functionCount += GetFunctionCount(block.GetComponent<LCLoopActionBlock>().loopChildParent, actionToMatch);
            }

            if (blockType == CommandDetails.CommandActions.If)
            {
                functionCount += GetFunctionCount(block.GetComponent<LCIfActionBlock>().ifChildParent, actionToMatch);
            }
        }
        
        return functionCount;
    }

    private LCActionBlocks GetActionBlockScript(CommandDetails.CommandActions commandAction)
    {
        // Same lookup as FindActionBlock: first palette block with the action, or null.
        foreach (Transform block in uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlock).transform)
        {
            LCActionBlocks currentActionBlock = block.GetComponent<LCActionBlocks>();
            if (currentActionBlock.GetCommandAction() == commandAction)
            {
                return currentActionBlock;
            }
        }
        return null;
    }

    private TraverseReturn TraverseThroughParent(GameObject commandButton, Transform panelParent)
    {
        // Counts blocks in preorder and stops as soon as the target is found at this level or in a
        // nested container, so count holds the target's 1-based position under panelParent, or the
        // total number of blocks when it is absent.
        TraverseReturn result = new TraverseReturn();
        int countChild = 0;

        foreach (Transform child in panelParent)
        {
            countChild++;
            if (child.gameObject == commandButton)
            {
                result.isFound = true;
            }
            else
            {
                Transform childParent = null;
                if (child.GetComponent<LCActionBlocksAnswer>().GetCommandAction() == CommandDetails.CommandActions.Loop)
                {
                    childParent = child.GetComponent<LCLoopActionBlock>().loopChildParent.transform;
                }
                else if (child.gameObject.GetComponent<LCActionBlocksAnswer>().GetCommandAction() == CommandDetails.CommandActions.If)
                {
                    childParent = child.GetComponent<LCIfActionBlock>().ifChildParent.transform;
                }

                if (childParent != null)
                {
                    TraverseReturn currentReturn = new TraverseReturn();

                    currentReturn = TraverseThroughParent(commandButton, childParent);

                    countChild += currentReturn.count;
                    // The nested result decides whether the outer loop stops; the nested count is
                    // added either way.
                    result.isFound = currentReturn.isFound;
                }
            }

            if (result.isFound)
                break;
        }

        result.count = countChild;

        return result;
    }

    /// <summary>
    /// Gets whether the classroom mode ready button has been pressed.
    /// </summary>
    public bool GetIsClassroomModeReady()
    {
        return isClassroomModeReady;
    }

    public bool GetIsClassroomModeJoined()
    {
        return isClassroomModeJoined;
    }

    public void JoinClassroomCollaborationGame()
    {
        // Joining hides the join button and shows the standby UI at once; the joined flag is only
        // set after the delay below.
        joinBtn.HideButton();

        ((ClassroomCommandUIManager)uiManager).ShowStandByUI();

        StartCoroutine(DelayedTryShowCommandPanels());
    }

    private IEnumerator DelayedTryShowCommandPanels()
    {
        ((CRCollabPlayerController)playerCtrl).SetCharacterStartAnimatorEnable(true);
        // The start animation is enabled and the player shown first; after a two-second wait the
        // joined flag is set before the game manager is asked to show the panels, so
        // GetIsClassroomModeJoined already returns true during that call.
        playerCtrl.ShowPlayer();
        yield return new WaitForSeconds(2f); // 開始Simulation前，撥放動畫需要一點時間再啟動介面

        isClassroomModeJoined = true;
        ((ClassroomCodingGameManager)CodingGameManagerBase.Instance).TryShowCommandPanels();
    }

    public void SetPendingCommandList(int maxCommandCount)
    {
        ((ClassroomCommandUIManager)uiManager).pendingCmdListCtrl.ResetPendingCommandList();

        // Only top-level main panel blocks are listed, in structure order; blocks inside loops or
        // ifs are not included. The foreach casts each child to LCActionBlocksAnswer.
        List<CommandDetails.CommandActions> teacherCommandActionList = new List<CommandDetails.CommandActions>();

        foreach (LCActionBlocksAnswer commandBlockAnswer in panelStructureDict[CommandManagerDetails.PanelType.MainPanel].GetCommandStructureChildList())
        {
            teacherCommandActionList.Add(commandBlockAnswer.GetCommandAction());
        }
        ((ClassroomCommandUIManager)uiManager).pendingCmdListCtrl.SetPendingCommandList(maxCommandCount, teacherCommandActionList);
    }

    /// <summary>
    /// Student Classroom mode ready button pressed.
    /// </summary>
    public void OnClassroomModeReadyBtnClick()
    {
        // Set before the game manager is asked to start, so GetIsClassroomModeReady already
        // returns true while TryStartRunningCommandSimulation runs.
        isClassroomModeReady = true;

        uiManager.ShowRunningCommandsBtn();

        ((ClassroomGameSceneManager)CodingGameSceneManagerBase.Instance).tagManager.PopUpPlayerIsReadyTag(playerId);

        ((ClassroomCodingGameManager)CodingGameManagerBase.Instance).TryStartRunningCommandSimulation();
        
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Student Classroom mode stop button pressed.
    /// </summary>
    public void OnClassroomModeStopBtnClick()
    {
        // Clearing the flag puts this player back into planning: the planning tag is shown and the
        // run controls return to their not-running state.
        isClassroomModeReady = false;

        ((ClassroomGameSceneManager)CodingGameSceneManagerBase.Instance).tagManager.PopUpPlanningCommandTag();

        uiManager.ShowNotRunningCommandsBtn();

        SetStartButton(false);
        
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnCloseFunctionOnePanelBtnClick()
    {
        // Closing goes through CloseNonMainPanel, which logs the close and moves focus back to the
        // main panel.
        CloseNonMainPanel(CommandManagerDetails.PanelType.FunctionOne);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnCloseFunctionTwoPanelBtnClick()
    {
        CloseNonMainPanel(CommandManagerDetails.PanelType.FunctionTwo);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnTempLoopIfContainerBtnClick()
    {
        // Only an opened container is closed; the confirm sound plays even when none is open.
        if (containerOpenedWithChildBlock != null)
        {
            containerOpenedWithChildBlock.CloseContainerPanel(true);
        }

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
}
