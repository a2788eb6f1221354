/*
 * Runs the drag-and-drop program editor for one player, with three panels: main, function one and
 * function two. Each panel is backed by a CommandPanelStructure in panelStructureDict, and
 * currentFocusPanel decides which one is shown, where drops land and which one is laid out again.
 * While a block is dragged, the hit colliders reported through AddLastHitCollider and
 * RemoveHitCollider choose an insertion slot and light its line indicator. StickToContainer then
 * turns that slot into a parent and child index for ConfirmAddCommand or ConfirmRemoveCommand. The
 * Display overrides reparent the UI objects, adjust the palette limits and call
 * RefreshCommandPanel to recompute layout and step counts. The main panel's transform tree is
 * walked again to build answer JSON, trial records and star-condition counts, so the UI children
 * must stay in step with the command structure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.SceneManagement;

public class LCCommandManager : CommandManagerBase
{
    /// <summary>
    /// Does all panel, container and block layout work for this manager: every show, hide, resize,
    /// run-button change and container lookup below goes through it.
    /// </summary>
    [Header("Script references")]
    public CommandUIManagerBase uiManager;
    /// <summary>
    /// SaveCommandToList reads stars, collectables and time from cSGameResult in CreativeSpace mode
    /// and from stageResult in every other mode, so only the one for the current mode is read.
    /// </summary>
    public LCStageResult stageResult;
    public CSGameResult cSGameResult;

    /// <summary>
    /// Each panel has a top collider and a base collider. A drop on a top collider inserts at index
    /// 0 of that panel, and a drop on a base collider, the panel's empty area, appends at the end.
    /// All checks below compare hit colliders against these six by reference.
    /// </summary>
    [Header("Collider")]
    public BoxCollider mainPanelTopCollider;
    public BoxCollider functionOnePanelTopCollider;
    public BoxCollider functionTwoPanelTopCollider;
    public BoxCollider mainPanelBaseCollider;
    public BoxCollider functionOnePanelBaseCollider;
    public BoxCollider functionTwoPanelBaseCollider;

    /// <summary>
    /// Selects which panel structure, colliders and UI panel drops, layout, counts and line
    /// indicators act on. It is set to MainPanel in InitCommandManager and changed by
    /// SwitchCurrentPanel and AddPresetCommands.
    /// </summary>
    CommandManagerDetails.PanelType currentFocusPanel;

    /// <summary>
    /// Holds one entry per saved attempt. SaveCommandToList appends to it, and ResetResultTrials
    /// empties it in InitCommandManager.
    /// </summary>
    CommandManagerDetails.ResultTrialsJSON resultTrials = new CommandManagerDetails.ResultTrialsJSON();
    /// <summary>
    /// Collider whose line indicator is currently lit, or null when none is. It is kept so the old
    /// indicator can be switched off before a new one lights. When the pointer is over a panel base
    /// collider, it is reused as the drop anchor so the indicator does not jump.
    /// </summary>
    BoxCollider currentLineIndicatorBelongCollider;

    /// <summary>
    /// Checks run in order and the first deciding one wins. No drag is allowed while a loop or if
    /// child container is open. Function blocks cannot be dragged while a function panel is
    /// focused, so no function call can be placed inside a function panel. After that, a
    /// CodingGameManagerBase instance, when present, has the final say.
    /// </summary>
    public override bool CheckIsAbleToDragCommands(CommandDetails.CommandActions commandActyionToDrag)
    {
        if (isWithChildBlockContainerOpened)
            return false;

        if (commandActyionToDrag == CommandDetails.CommandActions.FunctionOne ||
            commandActyionToDrag == CommandDetails.CommandActions.FunctionTwo)
        {
            if (currentFocusPanel == CommandManagerDetails.PanelType.FunctionOne ||
                currentFocusPanel == CommandManagerDetails.PanelType.FunctionTwo)
            {
                return false;
            }
        }

        if (CodingGameManagerBase.Instance != null)
        {
            return CodingGameManagerBase.Instance.CheckIsAbleToDragCommands();
        }

        // This is the fallback with no coding game manager: dragging is allowed outside the AR
        // board game, or in board modes other than ThunderGo, or when ThunderGoCoreGameManager
        // currently permits it. Short-circuiting means the two board singletons are only read in
        // AR board mode.
        return GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.ARBoardGame ||
                ARBoardGameManager.instance.GetCurrentGameMode() != ARBoardVariable.BoardMode.ThunderGo ||
                ThunderGoCoreGameManager.instance.GetCanDragCmd();
    }

    /// <summary>
    /// Builds a fresh answer block and hands it straight to ConfirmAddCommand at the given parent
    /// and index. The trailing true is the same flag StickToContainer passes for drops made by the
    /// player.
    /// </summary>
    public override void CreateUserCommandActionAnswerBlock(CommandDetails.CommandActions commandActions, bool isLocked, CommandStructureBase moveToParent, int moveToIndex)
    {
        LCActionBlocksAnswer answerToAdd = CreateCommandActionAnswerBlock(commandActions, isLocked).GetComponent<LCActionBlocksAnswer>();

        ConfirmAddCommand(answerToAdd, moveToParent, moveToIndex, true);
    }

    #region Panel

    public override void ShowMainPanel()
    {
        // Tutorial hook for level 2, stage 206: the tutorial step runs only when that stage's
        // tutorial state is 7, before any panel switch.
        if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 206)
        {
            print("LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() :: " + LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState());
            if (LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 7)
            {
                LCInGameTutorial.instance.LevelTwoStageFiftyTwo();
            }
        }

        // The switch only happens when another panel is focused, so a repeated call does not
        // replay the delayed hide and show. Function block dimming is refreshed either way.
        if (currentFocusPanel != CommandManagerDetails.PanelType.MainPanel)
        {
            SwitchCurrentPanel(CommandManagerDetails.PanelType.MainPanel);
        }

        UpdateFunctionsBlockSprite();
    }

    public override void OpenNonMainPanel(CommandManagerDetails.PanelType openPanelType)
    {
        // Only FunctionOne and FunctionTwo are meant here. MainPanel is refused with a warning and
        // nothing changes.
        if (openPanelType == CommandManagerDetails.PanelType.MainPanel)
        {
            Debug.LogWarning("This method to to switch non main panel and you are trying to switch main panel. Return.");
            return;
        }

        // Every value other than FunctionOne is logged as Function2, because MainPanel was already
        // rejected above.
        if (openPanelType == CommandManagerDetails.PanelType.FunctionOne)
        {
            Singleton<MicroBehaviourManager>.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Function1);
        }
        else
        {
            Singleton<MicroBehaviourManager>.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Function2);
        }

        // The panel switch comes before the dimming refresh because UpdateFunctionsBlockSprite
        // reads the new currentFocusPanel.
        SwitchCurrentPanel(openPanelType);

        UpdateFunctionsBlockSprite();
    }

    public override void CloseNonMainPanel(CommandManagerDetails.PanelType closePanelType)
    {
        if (closePanelType == CommandManagerDetails.PanelType.MainPanel)
        {
            Debug.LogWarning("This method to to close non main panel and you are trying to close main panel. Return.");
            return;
        }

        // The button name logged here depends only on which panel is closed. It is recorded as a
        // touch-up button event in the active scene.
        string buttonName = string.Empty;

        if (closePanelType == CommandManagerDetails.PanelType.FunctionOne)
        {
            buttonName = "close_FunctionOne";
        }
        else
        {
            buttonName = "close_FunctionTwo";
        }

        Singleton<PLLogManager>.instance.logEvent(PLLog.GameEventType.Button.ToString(),
                                              PLLog.TouchEventType.TouchEventTypeTouchUp,
                                              SceneManager.GetActiveScene().name,
                                              buttonName);

        // Tutorial hook: closing function one on stage 206 while the tutorial state is 5 advances
        // the state and plays the next tutorial step, before control returns to the main panel.
        if (GameDataCtx.isShowTutorial && closePanelType == CommandManagerDetails.PanelType.FunctionOne && Singleton<AccountManager>.instance.ChosenStageId == 206)
        {
            if (LCInGameTutorial.instance.GetTutorialState() == 5)
            {
                LCInGameTutorial.instance.AddTutorialState();
                LCInGameTutorial.instance.Tut_3_06_02();
            }
        }

        // Logs the return to the main panel first, then switches to it through ShowMainPanel,
        // which also runs its own stage hook and refreshes the dimming.
        Singleton<MicroBehaviourManager>.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Main);

        ShowMainPanel();
    }

    void SwitchCurrentPanel(CommandManagerDetails.PanelType panelTypeToSwitchTo)
    {
        // The hide has to run before currentFocusPanel changes, because HidePanel reads that field
        // to know which panel to hide. The new panel then appears after a 0.5 s coroutine.
        // StopAllCoroutines on this component before then cancels that show.
        HidePanel();

        currentFocusPanel = panelTypeToSwitchTo;
        StartCoroutine(ShowPanel(0.5f));
    }

    void HidePanel()
    {
        uiManager.HidePanel(currentFocusPanel);
    }

    IEnumerator ShowPanel(float waitSecond)
    {
        yield return new WaitForSeconds(waitSecond);
        uiManager.ShowPanel(currentFocusPanel);
    }

    void UpdateFunctionsBlockSprite()
    {
        // Both palette function blocks share one rule: they are dimmed whenever a function panel
        // is focused and shown normally on the main panel.
        bool isPanelNotOpened = currentFocusPanel != CommandManagerDetails.PanelType.MainPanel;
        bool isMainPanelDim = isPanelNotOpened;
        bool isFunctionTwoBlockSpriteDim = isPanelNotOpened;

        // A function block is missing from the palette when the level does not offer it, and then
        // it is skipped. When it is present, its palette object is cast to FunctionActionBlock.
        LCActionBlocks functionOneBlock = GetActionBlockScript(CommandDetails.CommandActions.FunctionOne);
        if (functionOneBlock != null)
        {
            ((FunctionActionBlock)functionOneBlock).SetImageToDim(isMainPanelDim);
        }

        LCActionBlocks functionTwoBlock = GetActionBlockScript(CommandDetails.CommandActions.FunctionTwo);
        if (functionTwoBlock != null)
        {
            ((FunctionActionBlock)functionTwoBlock).SetImageToDim(isFunctionTwoBlockSpriteDim);
        }
    }

    #endregion Panel

    #region Create UI Command
    public override GameObject CreateCommandActionAnswerBlock(CommandDetails.CommandActions commandAction, bool isLocked)
    {
        GameObject actionAnswerBlockGameObject = null;
        // The new answer block is instantiated inside the ActionBlockAnswer container and
        // initialised with this manager and the given lock state. It does not belong to any panel
        // or command structure yet. Callers attach it through ConfirmAddCommand, or through
        // TransferCommandStructure followed by SetCommandToPanel.
        GameObject actionBlockPrefab = GameSceneAssetRef.Instance.GetActionAnswerBlockPrefab(commandAction);

        actionAnswerBlockGameObject = Instantiate(actionBlockPrefab, this.transform.localPosition, Quaternion.identity, uiManager.GetContainerObject(ContainerType.ActionBlockAnswer).transform);

        LCActionBlocksAnswer actionBlockScript = actionAnswerBlockGameObject.GetComponent<LCActionBlocksAnswer>();
        actionBlockScript.InitBlock(commandAction, this, true, isLocked);

        return actionAnswerBlockGameObject;
    }
    #endregion Create UI Command

    #region Drag And Drop
    bool CheckIsPanelTopCollider(BoxCollider checkCollider)
    {
        // Tells a top-collider hit, which means insert at index 0, apart from a block or base hit.
        // The test compares references, so only the three assigned colliders match.
        if (checkCollider == mainPanelTopCollider ||
            checkCollider == functionOnePanelTopCollider ||
            checkCollider == functionTwoPanelTopCollider)
        {
            return true;
        }

        return false;
    }

    bool CheckIsPanelBaseCollider(BoxCollider checkCollider)
    {
        // Tells a base-collider hit, which means the empty panel area, apart from other hits.
        // RefreshLastHitObjectAndLineIndicator resolves it to a real slot, and StickToContainer
        // appends to the end of the panel for it.
        if (checkCollider == mainPanelBaseCollider ||
            checkCollider == functionOnePanelBaseCollider ||
            checkCollider == functionTwoPanelBaseCollider)
        {
            return true;
        }

        return false;
    }

    BoxCollider GetCurrentFocusPanelTopCollider()
    {
        // Any unexpected panel value falls back to the main panel's top collider.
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

    BoxCollider GetCurrentFocusPanelBasepCollider()
    {
        // Base-collider counterpart of the lookup above. It is used by
        // DisplayRemoveCommandWithCaching to seed the hit list while a picked-up block is cached.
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

    //Called every time add new hit collider.
    void RefreshLastHitObjectAndLineIndicator(bool hasRefPosY, float refPosY = -1.0f)
    {
        // Runs after every change to the hit list. refPosY is the world y of the newest hit and is
        // used only when hasRefPosY is true. When no collider is hit, the indicator is cleared.
        BoxCollider lastHitCollider = GetLastHitCollider();

        if (lastHitCollider == null)
        {
            HideAllLineIndicator();
            return;
        }

        //If its panel base collider, find the correct last hit collider position by rect&y relation.
        if (CheckIsPanelBaseCollider(lastHitCollider))
        {
            // A base-collider hit means empty panel space. The slot already lit is kept if there
            // is one. Otherwise, with a position, the slot is found from that y. Without a
            // position, as after a removal or clear, it falls back to the panel top.
            if (currentLineIndicatorBelongCollider == null)
            {
                if (hasRefPosY)
                {
                    ReassignLastHitObjectByPos(refPosY, panelStructureDict[currentFocusPanel]);
                }
                else
                {
                    VirtuallyAddLastHitCollider(GetCurrentFocusPanelTopCollider());
                }
            }
            else
            {
                VirtuallyAddLastHitCollider(currentLineIndicatorBelongCollider);
            }
        }

        // The collider virtually added above becomes the last hit collider, so the indicator
        // lights on the resolved slot rather than on the base collider.
        RefreshCurrentLineIndicator();
    }

    void RefreshCurrentLineIndicator()
    {
        // The old indicator is turned off before the field is overwritten, otherwise it would stay
        // lit. A null last hit turns the indicator off and leaves nothing lit, because
        // SetLineIndicatorActive ignores null.
        if (currentLineIndicatorBelongCollider != null)
        {
            SetLineIndicatorActive(currentLineIndicatorBelongCollider, false);
        }

        currentLineIndicatorBelongCollider = GetLastHitCollider();

        SetLineIndicatorActive(currentLineIndicatorBelongCollider, true);
    }

    void SetLineIndicatorActive(BoxCollider hitCollider, bool isActive)
    {
        if (hitCollider == null)
            return;

        // There are three kinds of collider. A top collider lights the focused panel's first bar
        // line. A block's own collider lights that block's indicator. Any other collider is taken
        // to be the bottom collider of a loop or if block: its parent holds
        // IWithChildActionBlockAnswer, and its bottom line is lit.
        if (CheckIsPanelTopCollider(hitCollider))
        {
            uiManager.GetFirstBarLine(currentFocusPanel).SetActive(isActive);
        }
        else
        {
            LCActionBlocksAnswer comp = hitCollider.GetComponent<LCActionBlocksAnswer>();
            if (comp != null)
            {
                comp.GetLineIndicator().SetActive(isActive);
            }
            else
            {
                IWithChildActionBlockAnswer withChildComp = hitCollider.transform.parent.GetComponent<IWithChildActionBlockAnswer>();

                if (withChildComp != null)
                {
                    withChildComp.GetBottomLineIndicatorObject().SetActive(isActive);
                }
            }
        }
    }

    public override void HideAllLineIndicator()
    {
        // Leaves no indicator lit and clears the field, so the next base-collider hit is resolved
        // again by position or defaults to the top.
        if (currentLineIndicatorBelongCollider != null)
        {
            SetLineIndicatorActive(currentLineIndicatorBelongCollider, false);
        }

        currentLineIndicatorBelongCollider = null;
    }

    void ReassignLastHitObjectByPos(float refWorldPosY, CommandStructureBase commandStructureToCheck)
    {
        // Walks a copy of the children from top to bottom and keeps the last one whose collider
        // centre is at or above refWorldPosY. It stops at the first one below, because children
        // are laid out downward. Example: centres at y 10, 6 and 2 with ref 5 pick the block at 6.
        List<CommandStructureBase> commandStructureChildList = new List<CommandStructureBase>(commandStructureToCheck.GetCommandStructureChildList());

        // The block being moved is still cached in its old place, so it is skipped here and cannot
        // become its own anchor.
        if (cachedCommandToMove != null && commandStructureChildList.Contains(cachedCommandToMove))
        {
            commandStructureChildList.Remove(cachedCommandToMove);
        }

        CommandStructureBase temp = null;

        foreach (CommandStructureBase commandStructure in commandStructureChildList)
        {
            LCActionBlocksAnswer commandComp = (LCActionBlocksAnswer)commandStructure;

            Vector3 colTopWorldPos = GetColliderTopWorldPos(commandComp.GetBoxCollider());

            if (colTopWorldPos.y >= refWorldPosY)
            {
                temp = commandStructure;
            }
            else
            {
                break;
            }
        }

        // The pointer is above every child. In a panel the slot is the panel top, which means
        // index 0. Inside a loop or if it is the block's own collider, which StickToContainer also
        // treats as its index 0.
        if (temp == null)
        {
            if (CheckIsPanelStructure(commandStructureToCheck))
            {
                VirtuallyAddLastHitCollider(GetCurrentFocusPanelTopCollider());
            }
            else
            {
                VirtuallyAddLastHitCollider(((LCActionBlocksAnswer)commandStructureToCheck).GetBoxCollider());
            }
            return;
        }

        LCActionBlocksAnswer tempComp = (LCActionBlocksAnswer)temp;

        // A loop or if block is tested by its bottom collider. If that is still at or above the
        // pointer, the drop goes right after the whole block. Otherwise the pointer is inside its
        // body, so the search recurses into its children.
        if (CheckIsWithChildBlock(tempComp))
        {
            IWithChildActionBlockAnswer withChildComp = temp.GetComponent<IWithChildActionBlockAnswer>();
            Vector3 bottomColTopWorldPos = GetColliderTopWorldPos(withChildComp.GetBottomBoxCollider());

            if (bottomColTopWorldPos.y >= refWorldPosY)
            {
                VirtuallyAddLastHitCollider(withChildComp.GetBottomBoxCollider());
            }
            else
            {
                ReassignLastHitObjectByPos(refWorldPosY, temp);
            }
        }
        else
        {
            VirtuallyAddLastHitCollider(tempComp.GetBoxCollider());
        }
    }

    Vector3 GetColliderTopWorldPos(BoxCollider boxCollider)
    {
        // Despite the method name, this returns the collider's centre moved into world space.
        // Every y comparison for slot finding uses this point.
        return boxCollider.transform.TransformPoint(boxCollider.center);
    }

    /// <summary>
    /// Runs when a dragged block is released. The last hit collider decides whether the block is
    /// removed, put at the panel top, appended, nested or placed after another block.
    /// </summary>
    public override void StickToContainer(LCActionBlocksAnswer draggingBlock)
    {
        GameObject command = draggingBlock.gameObject;

        Transform parent = uiManager.GetPanelObject(currentFocusPanel).transform;

        BoxCollider lastHitCollider = GetLastHitCollider();

        // The full-version tutorial on stage 6 in state 1 only accepts a drop at the position the
        // tutorial expects. A wrong drop is logged, the cached block is restored and the same
        // tutorial step is replayed. The early return skips the normal add entirely.
        if (GameDataCtx.isShowTutorial && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            int selectedStage = Singleton<AccountManager>.Instance.ChosenStageId;
            if (selectedStage == 6 && LCInGameTutorial.instance.GetTutorialState() == 1)
            {
                bool isCorrectPos = CheckIsCommandObjectPlacedAtCorrectPos(lastHitCollider, draggingBlock.GetSelfCommandStructureChildIndex(), 1);

                if (!isCorrectPos)
                {
                    print("wrong pos");
                    Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10501_Tip01_C_Throw, true);
                    ResetCommandFromCaching();
                    LCInGameTutorial.instance.Tut_1_05_01();
                    return;
                }

                print("correct pos");
                LCInGameTutorial.instance.AddTutorialState();
                LCInGameTutorial.instance.Tut_1_05_01();
            }
        }

        // The block was released over nothing. A block that reports it is inside the command panel
        // is left as it is. Any other block is removed through ConfirmRemoveCommand.
        if (lastHitCollider == null)
        {
            if (draggingBlock.GetComponent<LCActionBlocksAnswer>().GetIsInsideCommandPanel())
            {
                return;
            }

            ConfirmRemoveCommand(draggingBlock);
        }
        else
        {
            // A top-collider drop inserts at index 0 of the focused panel. A base-collider drop
            // appends, using the current child count as the index, so a panel with three blocks
            // receives the new one at index 3.
            if (CheckIsPanelTopCollider(lastHitCollider))
            {
                ConfirmAddCommand(draggingBlock, panelStructureDict[currentFocusPanel], 0, true);
            }
            else if (CheckIsPanelBaseCollider(lastHitCollider))
            {
                CommandPanelStructure panelBase = panelStructureDict[currentFocusPanel];
                ConfirmAddCommand(draggingBlock, panelBase, panelBase.GetCommandStructureChildList().Count, true);
            }
            else
            {
                print("last hit commands::::" + lastHitCollider);
                CommandStructureBase addToParentStructure;
                int indexToAdd = 0;
                LCActionBlocksAnswer lastHitCommandsComp = lastHitCollider.GetComponent<LCActionBlocksAnswer>();

                //If the script is missing on the collider, it is on the parent
                if (lastHitCommandsComp == null)
                {
                    lastHitCommandsComp = lastHitCollider.transform.parent.GetComponent<LCActionBlocksAnswer>();
                    addToParentStructure = lastHitCommandsComp.GetCommandStructureParent();
                    indexToAdd = lastHitCommandsComp.GetSelfCommandStructureChildIndex() + 1;
                }
                else
                {
                    //If lending area is loop or if block.
                    if (CheckIsWithChildBlock(lastHitCommandsComp))
                    {
                        addToParentStructure = lastHitCommandsComp;
                        indexToAdd = 0;
                    }
                    else
                    {
                        addToParentStructure = lastHitCommandsComp.GetCommandStructureParent();
                        indexToAdd = lastHitCommandsComp.GetSelfCommandStructureChildIndex() + 1;
                    }
                }

                // The nesting level of the target parent is passed to the dragged block, which
                // decides whether placing itself there would go too deep.
                int lvToCheck = addToParentStructure.GetSelfInLevel();
                bool exceedMaxLevel = draggingBlock.CheckIfExceedMaxLevel(lvToCheck);

                // The rejected drop is logged with its reason. The cached block is restored and
                // the cache is cleared. The block is removed only when that restore did not reopen
                // a child container. The return skips the tutorial hooks and the drag log.
                if (exceedMaxLevel)
                {
                    print("Exceed Max Command Structure Level");

                    MicroBehaviorLogLoopInsideLoop(draggingBlock.gameObject);

                    bool isChildContainerOpened = ResetCommandFromCaching();   //This will clear cache after displaying it.
                    if (!isChildContainerOpened)
                        ConfirmRemoveCommand(draggingBlock);
                    return;
                }

                ConfirmAddCommand(draggingBlock, addToParentStructure, indexToAdd, true);
            }

            // Stage-specific tutorial hooks run only after a drop onto a collider. Each one
            // advances its tutorial state and plays its next step only when the state is one of
            // the listed values, so a step cannot fire twice.
            if (GameDataCtx.isShowTutorial)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 11)
                {
                    int tutorialState = LCInGameTutorial.instance.GetTutorialState();

                    if (tutorialState == 1 || tutorialState == 2)
                    {
                        LCInGameTutorial.instance.AddTutorialState();
                        LCInGameTutorial.instance.Tut_1_07_03();
                    }
                }
                else if (Singleton<AccountManager>.instance.ChosenStageId == 79)
                {
                    if (LCInGameTutorial.instance.GetTutorialState() == 3)
                    {
                        LCInGameTutorial.instance.AddTutorialState();
                        LCInGameTutorial.instance.Tut_1_08_01();
                    }
                }
                else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
                {
                    int tutorialState = LCInGameTutorial.instance.GetTutorialState();
                    // On stage 105 both states 2 and 3 advance the tutorial, but only state 2 also
                    // writes the tutorial log.
                    if (tutorialState == 2 || tutorialState == 3)
                    {
                        if (tutorialState == 2)
                        {
                            Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_LP_Put, true);
                        }

                        LCInGameTutorial.instance.AddTutorialState();
                        LCInGameTutorial.instance.Tut_2_05_02();
                    }
                }
                else if (Singleton<AccountManager>.instance.ChosenStageId == 182)
                {
                    if (LCInGameTutorial.instance.GetTutorialState() == 3)
                    {
                        LCInGameTutorial.instance.AddTutorialState();
                        LCInGameTutorial.instance.Tut_3_04_01();
                    }
                }
                else if (Singleton<AccountManager>.instance.ChosenStageId == 206
                        && LCInGameTutorial.instance.GetTutorialState() == 7)
                {
                    LCInGameTutorial.instance.AddTutorialState();
                    LCInGameTutorial.instance.Tut_3_06_02();
                }

                // For the MERS game mode on level 1, stage 97, in state 1: a block that landed
                // first in its container moves that tutorial's state to 2, and any other landing
                // is forced to sibling index 1 in the hierarchy.
                if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS && Singleton<AccountManager>.instance.ChosenLevelKey == 1 && Singleton<AccountManager>.instance.ChosenStageId == 97)
                {
                    int tutorialState = LCInGameTutorial.instance.GetLevelOneStageThirteenState();

                    if (tutorialState == 1)
                    {
                        int siblingIndex = command.transform.GetSiblingIndex();
                        if (siblingIndex == 0)
                        {
                            LCInGameTutorial.instance.SetLevelOneStageThirteenState(2);
                        }
                        else
                        {
                            command.transform.SetSiblingIndex(1);
                        }
                    }
                }
            }

            // The position counts blocks in the flattened main panel and is zero-based. The log
            // takes all three panel answers after the add, so it records the program as it now is.
            int currentCommandPosition = GetCurrentPositionInPanel(draggingBlock.gameObject);

            Singleton<MicroBehaviourManager>.instance.AddDragCommandLog(false,
                                                                       draggingBlock.GetCommandAction(),
                                                                       GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                       currentCommandPosition,
                                                                       GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                       GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                       GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo)
                                                                       );
        }
    }

    public override void CommandDragEnd()
    {
        // The flag is reset first. Clearing the hit colliders goes through the override below, so
        // the line indicator is hidden too. The run button is then worked out again from the new
        // command count.
        isAnyCommandDragging = false;

        ClearHitCollider();

        SetStartButton(false);
    }
    #endregion Drag And Drop

    #region CommandDisplayRelated

    //Called when player actually confirm to do so.
    //All related data are handled perfectly inside ConfirmAddCommand().
    public override void DisplayAddCommand(LCActionBlocksAnswer commandToAdd, CommandStructureBase addToParent, int addToChildIndex, bool isOriginallyFromCommandPanel)
    {
        // The block is reparented first so that RefreshCommandPanel lays it out together with its
        // new siblings. A block coming from the palette uses up one count of that block's limit. A
        // block only moved within the panels leaves the limit unchanged.
        SetCommandToPanel(commandToAdd, addToParent, addToChildIndex);

        HideAllLineIndicator();

        RefreshCommandPanel();

        if (!isOriginallyFromCommandPanel)
        {
            FindAndMinusCommandLimit(commandToAdd.GetCommandAction());
        }
    }

    //Set the command object to the panel hierarchy, and also size of limit line.
    //AddToChildIndex = -1 if adding to main panel.
    void SetCommandToPanel(LCActionBlocksAnswer command, CommandStructureBase addToParent, int addToChildIndex = -1)
    {
        // A panel structure maps to its UI panel object, and a loop or if parent maps to its child
        // container. SetParent with worldPositionStays false keeps the block's local layout
        // values. The default -1 skips the sibling move, so the block stays last where SetParent
        // put it.
        Transform panelToAddParent;

        if (CheckIsPanelStructure(addToParent))
        {
            panelToAddParent = uiManager.GetPanelObject(GetPanelTypeFromPanelStructure((CommandPanelStructure)addToParent)).transform;
        }
        else
        {
            panelToAddParent = addToParent.GetComponent<IWithChildActionBlockAnswer>().GetChildParent().transform;
        }

        command.transform.SetParent(panelToAddParent, false);

        if (addToChildIndex > -1)
        {
            command.transform.SetSiblingIndex(addToChildIndex);
        }

        command.gameObject.layer = 9;

        // The nesting level chooses the layout rule: level 2 uses OneLoopOrIf, level 3 uses
        // TwoLoopOrIf and any other level uses RootParent. The UI manager sizes the block and its
        // collider from that.
        int level = command.GetSelfInLevel();

        CommandManagerDetails.BlockParent limitButtonParent = CommandManagerDetails.BlockParent.RootParent;

        switch (level)
        {
            case 2:
                limitButtonParent = CommandManagerDetails.BlockParent.OneLoopOrIf;
                break;
            case 3:
                limitButtonParent = CommandManagerDetails.BlockParent.TwoLoopOrIf;
                break;
        }

        uiManager.SetInPanelBlockRectAndCollider(command, limitButtonParent);
    }

    public override void DisplayRemoveCommandWithCaching(LCActionBlocksAnswer commandToRemove)
    {
        // Runs while a picked-up block is cached in its old place, and aims the indicator at the
        // slot it came from. The base collider is added through the base class, so no refresh
        // happens yet. The slot before it is then virtually added on top of it.
        if (cachedCommandParent != null && cachedCommandChildIndex != -1)
        {
            base.AddLastHitCollider(GetCurrentFocusPanelBasepCollider(), Vector3.zero);

            // Example: a block cached at index 3 anchors on the block at index 2, or on that
            // block's bottom collider when it is a loop or if. At index 0 it anchors on the panel
            // top, or on the owning loop or if block's own collider.
            int indexOfPreviousSlot = cachedCommandChildIndex - 1;

            if (indexOfPreviousSlot < 0)
            {
                //Previous is parent panel.
                if (CheckIsPanelStructure(cachedCommandParent))
                {
                    VirtuallyAddLastHitCollider(GetCurrentFocusPanelTopCollider());
                }
                //Previous is the loop or if top.
                else
                {
                    VirtuallyAddLastHitCollider(((LCActionBlocksAnswer)cachedCommandParent).GetBoxCollider());
                }
            }
            else
            {
                CommandStructureBase originalRoomCommand = cachedCommandParent.GetCommandStructureChildList()[indexOfPreviousSlot];

                //Previous is loop: go to lower half slot collider
                if (CheckIsWithChildBlock((LCActionBlocksAnswer)originalRoomCommand))
                {
                    VirtuallyAddLastHitCollider(originalRoomCommand.GetComponent<IWithChildActionBlockAnswer>().GetBottomBoxCollider());
                }
                //Others
                else
                {
                    VirtuallyAddLastHitCollider(((LCActionBlocksAnswer)originalRoomCommand).GetBoxCollider());
                }
            }
        }

        // The layout refresh skips the cached block, so the blocks below it move up while it is
        // dragged.
        RefreshCurrentLineIndicator();

        RefreshCommandPanel();
    }

    //Called when player actually confirm to do so.
    //All related data are handled perfectly inside ConfirmRemoveCommand().
    public override void DisplayConfirmRemoveCommand(List<LCActionBlocksAnswer> commandToRemove, bool isOriginallyFromCommandPanel)
    {
        // Children of a removed loop or if are not destroyed with it. They are moved up to the
        // removed block's parent transform and collected here, so they can be placed again once
        // all removals are done.
        List<LCActionBlocksAnswer> retainCommandList = new List<LCActionBlocksAnswer>();

        foreach (LCActionBlocksAnswer dragCommand in commandToRemove)
        {
            // A block that is itself being removed may already have been collected as a retained
            // child of an earlier removed block. It is taken out of the retain list so it is not
            // placed again after it is destroyed.
            if (retainCommandList.Contains(dragCommand))
            {
                retainCommandList.Remove(dragCommand);
            }

            // Blocks that were in a panel give their count back to the palette limit, which
            // mirrors the deduction in DisplayAddCommand.
            if (isOriginallyFromCommandPanel)
            {
                FindAndAddCommandLimit(dragCommand.GetCommandAction());
            }

            if (CheckIsWithChildBlock(dragCommand))
            {
                List<Transform> commandChildren = dragCommand.GetComponent<IWithChildActionBlockAnswer>().GetCurrentChildCommandList();

                foreach (Transform child in commandChildren)
                {
                    child.SetParent(dragCommand.transform.parent);
                    retainCommandList.Add(child.GetComponent<LCActionBlocksAnswer>());
                }
            }

            // Destroy only takes effect at the end of the frame. Detaching first removes the block
            // from the panel hierarchy at once, so the transform walks below and in the answer
            // code do not see it this frame.
            dragCommand.transform.SetParent(null);
            Destroy(dragCommand.gameObject);
        }

        foreach (LCActionBlocksAnswer retainCommand in retainCommandList)
        {
            // Each retained child is placed again at the parent and index its command structure
            // now reports, which also updates its level-based layout rule.
            SetCommandToPanel(retainCommand, retainCommand.GetCommandStructureParent(), retainCommand.GetSelfCommandStructureChildIndex());
        }

        RefreshCommandPanel();
    }

    LCActionBlocks FindActionBlock(CommandDetails.CommandActions commandAction)
    {
        // Linear search of the palette container by command action. It returns the first match, or
        // null when the level does not show that block.
        foreach (Transform t in uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlock).transform)
        {
            LCActionBlocks tBlock = t.GetComponent<LCActionBlocks>();
            if (tBlock.GetCommandAction() == commandAction)
            {
                return tBlock;
            }
        }

        return null;
    }

    void FindAndAddCommandLimit(CommandDetails.CommandActions commandAction)
    {
        // Gives one count back to the palette block's limit. A block missing from the palette is
        // ignored.
        LCActionBlocks block = FindActionBlock(commandAction);

        if (block != null)
            block.AddCountToLimit();
    }

    void FindAndMinusCommandLimit(CommandDetails.CommandActions commandAction)
    {
        // Uses one count of the palette block's limit. A block missing from the palette is
        // ignored.
        LCActionBlocks block = FindActionBlock(commandAction);

        if (block != null)
            block.DeductCountToLimit();
    }

    public override void SetStartDraggingBlockSizeAndAnchor(LCActionBlocksAnswer block, Vector3 startDraggingPos, bool isLocked, bool isDisplayOutscreen = false)
    {
        Vector3 newStartDraggingPos = startDraggingPos;

        // When the block is displayed off screen, the drag starts from this manager's position
        // instead of the given one.
        if (isDisplayOutscreen)
        {
            newStartDraggingPos = this.gameObject.transform.position;
        }

        uiManager.SetStartDraggingBlockSizeAndAnchor(block, newStartDraggingPos, isLocked);
    }

    void RefreshCommandPanel()
    {
        // Only the focused panel is laid out and counted. Callers that need other panels refreshed
        // have to switch currentFocusPanel first, as AddPresetCommands does.
        List<CommandStructureBase> childListToRef = panelStructureDict[currentFocusPanel].GetCommandStructureChildList();

        List<LCActionBlocksAnswer> childBlockList = new List<LCActionBlocksAnswer>();

        foreach (CommandStructureBase csb in childListToRef)
        {
            childBlockList.Add((LCActionBlocksAnswer)csb);
        }

        // The returned stack height sizes the panel's scroll content, so blocks added at the
        // bottom remain reachable.
        float temp = RecursiveFixLoopChildPosition(childBlockList, CommandManagerDetails.BlockParent.RootParent);

        uiManager.SetCommandPanelScrollRectSize(temp, currentFocusPanel);

        CalculateCommandCountOfCurrentFocusPanel();
    }

    float RecursiveFixLoopChildPosition(List<LCActionBlocksAnswer> childBlockList, CommandManagerDetails.BlockParent blockParent)
    {
        // Lays the blocks out downward, each at -totalOffsetAmount. Example with yOffset 10, block
        // heights 50 and 50 and bottom spacing 20: the blocks sit at -10 and -70, and the method
        // returns 10+60+60+20 = 150. The list passed in loses the cached block, so callers pass a
        // fresh copy.
        if (cachedCommandToMove != null && childBlockList.Contains(cachedCommandToMove))
        {
            childBlockList.Remove(cachedCommandToMove);
        }

        float yOffset = uiManager.GetCommandYSpacingOffset(blockParent);
        float bottomSpacing = uiManager.GetCommandBottomSpacing(blockParent);
        float totalOffsetAmount = yOffset;

        foreach (LCActionBlocksAnswer commandBlock in childBlockList)
        {
            float localHeightToReturn = 0;

            localHeightToReturn = uiManager.AdjustInPanelBlockRectAndPos(commandBlock, blockParent, -totalOffsetAmount);

            // A loop or if block's height becomes the height of its laid-out children, found at
            // the next nesting level, and its rect is resized to match. An empty body still has
            // that level's first offset plus its bottom spacing.
            if (CheckIsWithChildBlock(commandBlock))
            {
                List<CommandStructureBase> l = commandBlock.GetCommandStructureChildList();

                List<LCActionBlocksAnswer> childBlockList2 = new List<LCActionBlocksAnswer>();

                foreach (CommandStructureBase csb in l)
                {
                    childBlockList2.Add((LCActionBlocksAnswer)csb);
                }

                localHeightToReturn = RecursiveFixLoopChildPosition(childBlockList2, CommandManagerDetails.GetNextLevelBlockParent(blockParent));

                commandBlock.GetComponent<RectTransform>().sizeDelta = new Vector2(commandBlock.GetComponent<RectTransform>().rect.width, localHeightToReturn);
            }

            totalOffsetAmount += localHeightToReturn + yOffset;
        }

        return totalOffsetAmount + bottomSpacing;
    }

    void CalculateCommandCountOfCurrentFocusPanel()
    {
        // The count covers blocks at every nesting level of the focused panel. It is stored and
        // shown against that panel's limit.
        int result = panelStructureDict[currentFocusPanel].GetAllLevelChildCount();
        SetCurrentCommandCount(currentFocusPanel, result);

        uiManager.SetMainPanelCurrentStepCount(currentFocusPanel, result, GetCommandLimit(currentFocusPanel));
    }

    public void ShowCommandUI()
    {
        ((LCCommandUIManager)uiManager).SetCommandUIActive(true);
    }

    //FOR MICROBEHAVIOUR 
    public override int GetCurrentPositionInPanel(GameObject commandButton)
    {
        // TraverseThroughParent counts blocks depth first up to and including the target.
        // Subtracting one gives a zero-based position. Example: main panel [A, Loop[B, C], D],
        // target C: A=1, Loop=2, B=3, C=4, so the result is 3. A block outside the main panel is
        // never found, and the result is the full count minus one.
        TraverseReturn result = TraverseThroughParent(commandButton, uiManager.GetMainPanelObject().transform);

        return result.count - 1;
    }

    public override MicroBehaviourEnum.Panel GetCurrentPanelInMicroBehaviorEquivalent()
    {
        return GetPanelInMicroBehaviorEquivalent(currentFocusPanel);
    }

    public override void SetStartButton(bool isForceHideButton = false)
    {
        // The force flag hides the Run/Stop button regardless of the program. Without it, an empty
        // main panel always hides the button.
        if (isForceHideButton)
        {
            uiManager.HideRunStopButton();
            return;
        }

        if (GetCurrentMainPanelCommandCount() == 0)
        {
            uiManager.HideRunStopButton();
        }
        else
        {
            // Only single-player scenes outside the AR board game and Creative Space apply extra
            // rules. In AR mode with no tracker found the button is hidden. Otherwise it is shown,
            // enabled unless a tutorial blocks it, and marked by whether the command limit is
            // exceeded. All other modes show it enabled and under the limit.
            if (GameDataCtx.isSinglePlayer && GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.ARBoardGame && GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.CreativeSpace)
            {
                if (((SingleModeGameSceneManager)CodingGameSceneManagerBase.Instance).arModeManager.GetIsARMode() && !((SingleModeGameSceneManager)CodingGameSceneManagerBase.Instance).arModeManager.GetIsTrackerFound())
                {
                    uiManager.HideRunStopButton();
                }
                else
                {
                    bool isCommandUnderLimit = !CheckIfCurrentlyExceedCommandLimit();

                    if (GameDataCtx.isShowTutorial)
                    {
                        bool enableStartButton = !LCInGameTutorial.instance.CheckIsBlockedRunButton();

                        uiManager.ShowRunButton(enableStartButton, isCommandUnderLimit);
                    }
                    else
                    {
                        uiManager.ShowRunButton(true, isCommandUnderLimit);
                    }
                }
            }
            else
            {
                uiManager.ShowRunButton(true, true);
            }
        }
    }

    public override void WinAndStopSimulation(bool isSaveTrial)
    {
        // The trial is saved before anything stops, so it records the program that won.
        // StopAllCoroutines also cancels a pending delayed panel show or remove-all pass on this
        // component.
        if (isSaveTrial)
        {
            SaveCommandToList();
        }

        StopAllCoroutines();

        FinishedRunAllCommands();
    }

    public override CommandManagerDetails.ResultTrialsJSON GetEntireGameResult()
    {
        // Returns the live trials object rather than a copy, so trials saved later also appear in
        // it.
        return resultTrials;
    }

    public override CommandManagerDetails.ResultStarConditionJson GetResultStarConditionJson()
    {
        // Star conditions are taken from the main panel only: the total block count, loops grouped
        // by count, ifs grouped by condition, and how often each function is called, nested calls
        // included.
        CommandManagerDetails.ResultStarConditionJson result = new CommandManagerDetails.ResultStarConditionJson(GetCurrentMainPanelCommandCount(), GetLoopConditionList(), GetIfConditionList(), GetFunctionOneCount(), GetFunctionTwoCount());
        return result;
    }

    public override void RemoveAllCommandsFromAllPanel(bool isControllStartBtn = true)
    {
        // The coroutine runs up to its first yield straight away: blocks are marked for
        // destruction and the counts and structures are reset during this call. Layout and
        // run-button updates follow one frame later.
        StartCoroutine(RemoveAllCommandsEnumator(isControllStartBtn));
    }

    public override void ResetAndReadyToRunCommands()
    {
        // The main panel is shown first so that the running-command highlight appears where the
        // program is being run.
        if (currentFocusPanel != CommandManagerDetails.PanelType.MainPanel)
        {
            ShowMainPanel();
        }

        uiManager.ResetPanelRunningCommandDisplay();
        uiManager.ShowRunningCommandsBtn();

        // In collaboration, that is not single player, the UI is also put into its ready-to-start
        // state.
        if (!GameDataCtx.isSinglePlayer)
        {
            uiManager.CollaborationReadyToStartSimulation();
        }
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
        // The trial is saved before the display is reset. The run button is worked out again only
        // when positions are reset; otherwise the button state is left as the caller set it.
        if (isSaveTrial)
        {
            SaveCommandToList();
        }

        FinishedRunAllCommands();
        uiManager.ShowNotRunningCommandsBtn();

        //Display run buton
        if (resetPosition)
        {
            SetStartButton();
        }
    }

    public override void AddPresetCommands(JSONArray presetCommands)
    {
        //Add main panel presets
        currentFocusPanel = CommandManagerDetails.PanelType.MainPanel;
        CreatePresetCommandInsideLoop(panelStructureDict[CommandManagerDetails.PanelType.MainPanel], presetCommands);
        RefreshCommandPanel();

        //Refresh Function one panel
        currentFocusPanel = CommandManagerDetails.PanelType.FunctionOne;
        RefreshCommandPanel();

        //Refresh Function two panel
        currentFocusPanel = CommandManagerDetails.PanelType.FunctionTwo;
        RefreshCommandPanel();

        currentFocusPanel = CommandManagerDetails.PanelType.MainPanel;
    }

    public override void ShowCommandsForLevel(List<CommandManagerDetails.CommandsAvailable> availableCommandList)
    {
        InitCommands(availableCommandList);
    }

    public override CommandOperationModel.WholeOperation GetCurrentWholeOperation()
    {
        // The whole operation is built from the player controller and all three panel structures.
        CommandOperationModel.WholeOperation result = new CommandOperationModel.WholeOperation(GetplayerCtrl(), panelStructureDict);

        return result;
    }

    protected override void ResetPanelStructure()
    {
        // The first call adds three CommandPanelStructure components to this GameObject. Later
        // calls clear them in place, so references already held to them stay valid.
        if (panelStructureDict == null)
        {
            panelStructureDict = new Dictionary<CommandManagerDetails.PanelType, CommandPanelStructure>();
            panelStructureDict.Add(CommandManagerDetails.PanelType.MainPanel, this.gameObject.AddComponent<CommandPanelStructure>());
            panelStructureDict.Add(CommandManagerDetails.PanelType.FunctionOne, this.gameObject.AddComponent<CommandPanelStructure>());
            panelStructureDict.Add(CommandManagerDetails.PanelType.FunctionTwo, this.gameObject.AddComponent<CommandPanelStructure>());
        }
        else
        {
            foreach (CommandPanelStructure panel in panelStructureDict.Values)
            {
                panel.ClearChildStructure();
            }

            Resources.UnloadUnusedAssets();
        }
    }
    #endregion CommandDisplayRelated

    #region JSON
    //This method will automatically call CreateAnswer()
    public override CommandManagerDetails.EntireAnswerJSON GetAnswerJson(CommandManagerDetails.PanelType panelToLoop)
    {
        // The answer is built from the UI hierarchy under the panel object, not from the command
        // structure, so both must agree.
        GameObject objectparent = uiManager.GetPanelObject(panelToLoop);

        CommandManagerDetails.EntireAnswerJSON entireAnswerJson = new CommandManagerDetails.EntireAnswerJSON();
        entireAnswerJson.answer = CreateAnswer(objectparent);

        return entireAnswerJson;
    }

    public override string GetAnswerJSONString(CommandManagerDetails.PanelType panelToLoop)
    {
        // The same answer, serialised with Unity's JsonUtility.
        string answer = JsonUtility.ToJson(GetAnswerJson(panelToLoop));

        return answer;
    }

    List<CommandManagerDetails.AnswerJSON> CreateAnswer(GameObject panelToLoop)
    {
        // Walks direct children in sibling order and numbers them from 1 at each level. Each child
        // must carry LCActionBlocksAnswer, a loop must also carry LCLoopActionBlock, and an if
        // must carry LCIfActionBlock.
        int orderCount = 1;
        List<CommandManagerDetails.AnswerJSON> tempList = new List<CommandManagerDetails.AnswerJSON>();

        foreach (Transform t in panelToLoop.transform)
        {
            CommandManagerDetails.AnswerJSON answer = new CommandManagerDetails.AnswerJSON();
            answer.order = orderCount;

            CommandDetails.CommandActions commandAction = t.GetComponent<LCActionBlocksAnswer>().GetCommandAction();
            answer.SetActionId(commandAction);

            // A loop adds its repeat count and its body. An if adds its condition as an int and
            // its body.
            if (commandAction == CommandDetails.CommandActions.Loop)
            {
                answer.count = t.GetComponent<LCLoopActionBlock>().GetLoopCount();
                answer.child = CreateAnswer(t.GetComponent<LCLoopActionBlock>().loopChildParent);
            }

            if (commandAction == CommandDetails.CommandActions.If)
            {
                answer.condition = (int)t.GetComponent<LCIfActionBlock>().GetCurrentIfType();
                answer.child = CreateAnswer(t.GetComponent<LCIfActionBlock>().ifChildParent);
            }

            // Each function call embeds the whole function panel as its child. Example: main
            // [Move, F1, F1] writes F1's panel contents twice.
            if (commandAction == CommandDetails.CommandActions.FunctionOne)
            {
                answer.child = CreateAnswer(uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionOne));
            }

            if (commandAction == CommandDetails.CommandActions.FunctionTwo)
            {
                answer.child = CreateAnswer(uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionTwo));
            }

            tempList.Add(answer);

            orderCount++;
        }

        return tempList;
    }
    #endregion JSON

    public override GameObject GetTempLoopIfContainer()
    {
        return uiManager.GetContainerObject(ContainerType.TempLoopIf);
    }

    public override GameObject GetCommandsAnswerContainer()
    {
        return uiManager.GetContainerObject(ContainerType.ActionBlockAnswer);
    }

    /// <summary>
    /// Keys for uiManager.GetContainerObject: the temporary loop and if container, the palette of
    /// draggable blocks, and the container where new answer blocks are instantiated.
    /// </summary>
    public enum ContainerType
    {
        TempLoopIf = 0,
        ActionBlock,
        ActionBlockAnswer
    }

    public override void InitCommandManager(int playerId, PlayerCtrlBase playerCtrl)
    {
        // The base setup runs first, then the trials, focus, scroll positions and UI are reset, so
        // a restarted stage begins on the main panel with no saved attempts.
        base.InitCommandManager(playerId, playerCtrl);

        ResetResultTrials();

        currentFocusPanel = CommandManagerDetails.PanelType.MainPanel;

        uiManager.ResetScrollsVerticalNormPos();

        uiManager.Init();
    }

    public override void AddLastHitCollider(BoxCollider lastHitCollider, Vector3 justHitLastHitObjectPos)
    {
        // The base class records the hit first. A top-collider hit is then taken back unless the
        // focused panel's scroll is at its top, so inserting at index 0 is only offered while the
        // panel's start is scrolled into view.
        base.AddLastHitCollider(lastHitCollider, justHitLastHitObjectPos);

        //Verify whether Scroll is on top
        if (CheckIsPanelTopCollider(lastHitCollider.GetComponent<BoxCollider>()))
        {
            if (!uiManager.CheckIsPanelScrollRectOnTop(currentFocusPanel))
            {
                base.RemoveHitCollider(lastHitCollider);
            }
        }

        // The new hit's world y is passed on, so that a base-collider hit can be resolved to a
        // slot by position.
        RefreshLastHitObjectAndLineIndicator(true, justHitLastHitObjectPos.y);
    }

    public override void RemoveHitCollider(BoxCollider hitCollider)
    {
        base.RemoveHitCollider(hitCollider);

        // After a removal there is no position, so a base-collider hit keeps the lit slot or falls
        // back to the panel top.
        RefreshLastHitObjectAndLineIndicator(false);
    }

    public override void ClearHitCollider()
    {
        // With the list empty, the refresh finds no last hit and hides the line indicator.
        base.ClearHitCollider();

        RefreshLastHitObjectAndLineIndicator(false);
    }


    #region Result
    private void ResetResultTrials()
    {
        resultTrials.Clear();
    }

    public void CollaborationTryAgainButton()
    {
        // After the collaboration try-again reset, the Run button is shown enabled and under the
        // limit whenever the main panel has commands, without the single-player checks in
        // SetStartButton.
        uiManager.CollaborationTryAgainButton();
        if (GetCurrentMainPanelCommandCount() > 0)
        {
            uiManager.ShowRunButton(true, true);
        }
    }

    IEnumerator RemoveAllCommandsEnumator(bool isControllStartBtn = true)
    {
        // Destroy is deferred, so the panel objects stay in the hierarchy until the end of this
        // frame. Counts and structures are reset immediately.
        foreach (Transform t in uiManager.GetPanelObject(CommandManagerDetails.PanelType.MainPanel).transform)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionOne).transform)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in uiManager.GetPanelObject(CommandManagerDetails.PanelType.FunctionTwo).transform)
        {
            Destroy(t.gameObject);
        }

        ResetCurrentCommandCount();

        ResetPanelStructure();

        // Waiting one frame lets the deferred destroys finish, so the layout and run-button
        // refresh see empty panels.
        yield return null;

        HideAllLineIndicator();
        RefreshCommandPanel();

        if (isControllStartBtn)
        {
            SetStartButton(false);
        }
    }

    void CreatePresetCommandInsideLoop(CommandStructureBase addToParent, JSONArray commandsInsideTheLoop)
    {
        // A null or empty array adds nothing, which ends the recursion for empty loop, if and
        // function bodies.
        if (commandsInsideTheLoop == null || commandsInsideTheLoop.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < commandsInsideTheLoop.Count; i++)
        {
            JSONNode command = commandsInsideTheLoop[i];
            // Each entry is an object with type and isLocked, plus count, isCountLocked,
            // isConditionLocked, condition, commands and inMain depending on its kind. Its block
            // is created first and then attached or discarded.
            CommandDetails.CommandActions commandAction = (CommandDetails.CommandActions)command["type"].AsInt;
            bool commandBlockIsLocked = command["isLocked"].AsBool;

            GameObject commandGameObject = CreateCommandActionAnswerBlock(commandAction, commandBlockIsLocked);
            LCActionBlocksAnswer commandAnswer = commandGameObject.GetComponent<LCActionBlocksAnswer>();

            // Non-function blocks are appended to the structure at -1 and placed last in the
            // matching UI container. Function entries decide their placement below.
            if (commandAction != CommandDetails.CommandActions.FunctionOne &&
                commandAction != CommandDetails.CommandActions.FunctionTwo)
            {
                //FOR COMMRAD PANEL: Update command structure add to parent
                CommandStructureBase.TransferCommandStructure(commandAnswer, addToParent, -1);
                SetCommandToPanel(commandAnswer, addToParent);
            }

            //If is loop,  loop in loop
            if (commandAction == CommandDetails.CommandActions.Loop)
            {
                LCLoopActionBlock commandLoopAnswer = commandGameObject.GetComponent<LCLoopActionBlock>();
                commandLoopAnswer.InitLoop(command["count"].AsInt, command["isCountLocked"].AsBool, this);

                if (command["commands"].Count > 0)
                {
                    CreatePresetCommandInsideLoop(commandAnswer, command["commands"].AsArray);
                }
            }
            //If is if else, if loop
            else if (commandAction == CommandDetails.CommandActions.If)
            {
                LCIfActionBlock commandIfAnswer = commandGameObject.GetComponent<LCIfActionBlock>();
                commandIfAnswer.InitIf(command["isConditionLocked"].AsBool, command["condition"].AsArray, this);

                if (command["commands"].Count > 0)
                {
                    CreatePresetCommandInsideLoop(commandAnswer, command["commands"].AsArray);
                }
            }
            else if (commandAction == CommandDetails.CommandActions.FunctionOne)
            {
                // A function entry's block stays in the main panel only when inMain is true;
                // otherwise it is detached and destroyed. Either way its count sets that function
                // panel's limit and its commands fill that function panel.
                if (command["inMain"].AsBool == false)
                {
                    commandGameObject.transform.SetParent(null);
                    Destroy(commandGameObject);
                }
                else
                {
                    CommandStructureBase.TransferCommandStructure(commandAnswer, addToParent, -1);
                    SetCommandToPanel(commandAnswer, addToParent);
                }

                SetCommandLimit(CommandManagerDetails.PanelType.FunctionOne, command["count"].AsInt);

                CreatePresetCommandInsideLoop(panelStructureDict[CommandManagerDetails.PanelType.FunctionOne], command["commands"].AsArray);
            }
            else if (commandAction == CommandDetails.CommandActions.FunctionTwo)
            {
                if (command["inMain"].AsBool == false)
                {
                    commandGameObject.transform.SetParent(null);
                    Destroy(commandGameObject);
                }
                else
                {
                    CommandStructureBase.TransferCommandStructure(commandAnswer, addToParent, -1);
                    SetCommandToPanel(commandAnswer, addToParent);
                }

                SetCommandLimit(CommandManagerDetails.PanelType.FunctionTwo, command["count"].AsInt);

                CreatePresetCommandInsideLoop(panelStructureDict[CommandManagerDetails.PanelType.FunctionTwo], command["commands"].AsArray);
            }
        }
    }

    //Only called onece when entering the stage.
    void InitCommands(List<CommandManagerDetails.CommandsAvailable> commandsAvailable)
    {
        // Any earlier palette blocks are destroyed before the palette is rebuilt for this level.
        foreach (Transform t in uiManager.GetContainerObject(ContainerType.ActionBlock).transform)
        {
            Destroy(t.gameObject);
        }

        List<CommandManagerDetails.CommandsAvailable> commandListOrderedForDisplay = new List<CommandManagerDetails.CommandsAvailable>();

        // Orders the level's available commands by CommandMapping's display order. An action
        // missing from that order never appears. When an action is listed more than once, only its
        // first entry is used.
        foreach (CommandDetails.CommandActions ca in CommandMapping.CommandActionListInGameSceneDisplayOrder)
        {
            foreach (CommandManagerDetails.CommandsAvailable c in commandsAvailable)
            {
                if (c.commandAction == ca)
                {
                    commandListOrderedForDisplay.Add(c);
                    break; // no need to browse all command available when we found a match
                }
            }
        }


        foreach (CommandManagerDetails.CommandsAvailable t in commandListOrderedForDisplay)
        {
            CommandDetails.CommandActions localCommandAction = t.commandAction;
            GameObject actionBlockPrefab = GameSceneAssetRef.Instance.GetActionBlockPrefab(localCommandAction);
            GameObject actionBlockGameObject = Instantiate(actionBlockPrefab, Vector3.zero, Quaternion.identity, uiManager.GetContainerObject(ContainerType.ActionBlock).transform);

            LCActionBlocks actionBlockScript = actionBlockGameObject.GetComponent<LCActionBlocks>();
            // Function blocks also receive their normal and dim sprites, which
            // UpdateFunctionsBlockSprite switches between. Every block receives its limit from the
            // level data.
            if (localCommandAction == CommandDetails.CommandActions.FunctionOne)
            {
                ((FunctionActionBlock)actionBlockScript).InitBlock(localCommandAction, t.limit, this, uiManager.functionOneBlockSprite, uiManager.functionOneBlockDimSprite);
            }
            else if (localCommandAction == CommandDetails.CommandActions.FunctionTwo)
            {
                ((FunctionActionBlock)actionBlockScript).InitBlock(localCommandAction, t.limit, this, uiManager.functionTwoBlockSprite, uiManager.functionTwoBlockDimSprite);
            }
            else
            {
                actionBlockScript.InitBlock(localCommandAction, t.limit, this);
            }

            actionBlockGameObject.transform.localPosition = Vector3.zero;
        }
    }

    //For drag command that fails because exceed max layer, log additional log for microbehavior
    void MicroBehaviorLogLoopInsideLoop(GameObject currentDraggingObject)
    {
        // Logs a drop rejected for too much nesting. The position is taken from the block whose
        // collider was hit, plus one, and the drag is logged as not in a panel, with the focused
        // panel as the target.
        LCActionBlocksAnswer blockAnswer = currentDraggingObject.GetComponent<LCActionBlocksAnswer>();

        //Get lastHit pos
        int currentCommandPosition = 0;
        GameObject lastHitCommandButton = GetLastHitCollider().gameObject;
        if (lastHitCommandButton != null)
        {
            GameObject actualParentGameObject = lastHitCommandButton.GetComponentInParent<LCActionBlocksAnswer>().gameObject;

            if (actualParentGameObject != null)
            {
                currentCommandPosition = GetCurrentPositionInPanel(actualParentGameObject) + 1; //because it show the gameobject currently in the space is 1 less than the actual position
            }
        }

        Singleton<MicroBehaviourManager>.instance.AddDragCommandLog(false,
                                                                    blockAnswer.GetCommandAction(),
                                                                    MicroBehaviourEnum.RejectedReason.TooMuchLayers,
                                                                    MicroBehaviourEnum.Panel.NotInPanel,
                                                                    0,
                                                                    GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                    currentCommandPosition,
                                                                    GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                    GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                    GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo)
                                                                    );
    }

    public void SaveCommandToList()
    {
        // Only the main panel is saved as the attempt's answer. The order is 1-based and follows
        // the list, so the third save gets order 3.
        CommandManagerDetails.ResultTrialJSON resultTrial = new CommandManagerDetails.ResultTrialJSON();
        resultTrial.answer = CreateAnswer(uiManager.GetMainPanelObject());
        resultTrial.order = resultTrials.trialsList.Count + 1;

        // Stars, collectables and time come from the result component of the current mode.
        if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.CreativeSpace)
        {
            resultTrial.starCollected = cSGameResult.GetResultStarCount();
            resultTrial.collectablesCollected = cSGameResult.GetTotalStars();
            resultTrial.timeSpend = cSGameResult.GetTimeSpent();
        }
        else
        {
            resultTrial.starCollected = stageResult.GetResultStarCount();
            resultTrial.collectablesCollected = stageResult.GetTotalStars();
            resultTrial.timeSpend = stageResult.GetTimeSpent();
        }

        resultTrials.trialsList.Add(resultTrial);
    }

    Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> GetLoopConditionList()
    {
        // All six loop buckets are pre-filled, so buckets with no loops are still reported, with a
        // count of zero.
        Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> result = new Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson>();

        result.Add(CommandDetails.LoopTypeEnum.LoopCountOne, new LCStarConditionManager.LoopConditionJson(1));
        result.Add(CommandDetails.LoopTypeEnum.LoopCountTwo, new LCStarConditionManager.LoopConditionJson(2));
        result.Add(CommandDetails.LoopTypeEnum.LoopCountThree, new LCStarConditionManager.LoopConditionJson(3));
        result.Add(CommandDetails.LoopTypeEnum.LoopCountFour, new LCStarConditionManager.LoopConditionJson(4));
        result.Add(CommandDetails.LoopTypeEnum.LoopCountFive, new LCStarConditionManager.LoopConditionJson(5));
        result.Add(CommandDetails.LoopTypeEnum.LoopCountInfinity, new LCStarConditionManager.LoopConditionJson(999));

        // Only the main panel tree is walked, through loops and ifs; loops inside function panels
        // are not counted.
        GetLoopCount(uiManager.GetMainPanelObject().transform, result);

        return result;
    }

    void GetLoopCount(Transform parentBlock, Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> currentLoopConditionDict)
    {
        foreach (Transform t in parentBlock)
        {
            CommandDetails.CommandActions localCommandAction = t.GetComponent<LCActionBlocksAnswer>().GetCommandAction();

            if (localCommandAction == CommandDetails.CommandActions.Loop)
            {
                int count = t.GetComponent<LCLoopActionBlock>().GetLoopCount();
                // The loop's repeat count is cast straight to LoopTypeEnum, so every count a loop
                // can hold must equal one of the six keys above. Any other value makes the indexer
                // throw KeyNotFoundException.
                currentLoopConditionDict[(CommandDetails.LoopTypeEnum)count].loopCommandCount++;

                GetLoopCount(t.GetComponent<LCLoopActionBlock>().loopChildParent.transform, currentLoopConditionDict);
            }

            if (localCommandAction == CommandDetails.CommandActions.If)
            {
                GetLoopCount(t.GetComponent<LCIfActionBlock>().ifChildParent.transform, currentLoopConditionDict);
            }
        }
    }

    Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> GetIfConditionList()
    {
        // All four if buckets are pre-filled, so every condition is reported, at zero when it is
        // unused.
        Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> result = new Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson>();

        result.Add(CommandDetails.IfTypeEnum.GoodCrystal, new LCStarConditionManager.IfConditionJson(1));
        result.Add(CommandDetails.IfTypeEnum.CanGoLeft, new LCStarConditionManager.IfConditionJson(2));
        result.Add(CommandDetails.IfTypeEnum.CanGoRight, new LCStarConditionManager.IfConditionJson(3));
        result.Add(CommandDetails.IfTypeEnum.CantGoForward, new LCStarConditionManager.IfConditionJson(4));

        GetIfCount(uiManager.GetMainPanelObject().transform, result);

        return result;
    }

    void GetIfCount(Transform parentBlock, Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> currentIfConditionDict)
    {
        foreach (Transform t in parentBlock)
        {
            CommandDetails.CommandActions localCommandAction = t.GetComponent<LCActionBlocksAnswer>().GetCommandAction();
            if (localCommandAction == CommandDetails.CommandActions.Loop)
            {
                GetIfCount(t.GetComponent<LCLoopActionBlock>().loopChildParent.transform, currentIfConditionDict);
            }

            if (localCommandAction == CommandDetails.CommandActions.If)
            {
                CommandDetails.IfTypeEnum type = t.GetComponent<LCIfActionBlock>().GetCurrentIfType();
                // The if's current condition indexes the dictionary directly, so every condition
                // an if block can report must be one of the four keys above.
                currentIfConditionDict[type].ifCommandCount++;

                GetIfCount(t.GetComponent<LCIfActionBlock>().ifChildParent.transform, currentIfConditionDict);
            }
        }
    }

    int GetFunctionOneCount()
    {
        return GetFunctionCount(uiManager.GetMainPanelObject(), CommandDetails.CommandActions.FunctionOne);
    }

    int GetFunctionTwoCount()
    {
        return GetFunctionCount(uiManager.GetMainPanelObject(), CommandDetails.CommandActions.FunctionTwo);
    }

    int GetFunctionCount(GameObject panelParent, CommandDetails.CommandActions actionToMatch)
    {
        // Counts matching function calls in this container and inside every loop and if body below
        // it. Example: main [F1, Loop[F1, If[F1]]] gives 3 for FunctionOne.
        int functionCount = 0;
        foreach (Transform t in panelParent.transform)
        {
            CommandDetails.CommandActions localCommandAction = t.GetComponent<LCActionBlocksAnswer>().GetCommandAction();

            if (localCommandAction == actionToMatch)
            {
                functionCount++;
            }

            if (localCommandAction == CommandDetails.CommandActions.Loop)
            {
                functionCount += GetFunctionCount(t.GetComponent<LCLoopActionBlock>().loopChildParent, actionToMatch);
            }

            if (localCommandAction == CommandDetails.CommandActions.If)
            {
                functionCount += GetFunctionCount(t.GetComponent<LCIfActionBlock>().ifChildParent, actionToMatch);
            }
        }

        return functionCount;
    }

    LCActionBlocks GetActionBlockScript(CommandDetails.CommandActions commandAction)
    {
        // Linear search of the palette for the block with this action, or null when the level does
        // not offer it.
        foreach (Transform t in uiManager.GetContainerObject(LCCommandManager.ContainerType.ActionBlock).transform)
        {
            LCActionBlocks tBlock = t.GetComponent<LCActionBlocks>();
            if (tBlock.GetCommandAction() == commandAction)
            {
                return tBlock;
            }
        }

        return null;
    }

    TraverseReturn TraverseThroughParent(GameObject commandButton, Transform panelParent)
    {
        TraverseReturn result = new TraverseReturn();
        int localCount = 0;

        // Counts every block visited in depth-first order, including all of a loop or if body
        // searched without success. The found flag stops the walk at the target, so count is the
        // target's 1-based flattened position.
        foreach (Transform t in panelParent)
        {
            localCount++;

            if (t.gameObject == commandButton)
            {
                result.isFound = true;
            }
            else
            {
                //get command button
                Transform lendingAreaToCheck = null;

                if (t.GetComponent<LCActionBlocksAnswer>().GetCommandAction() == CommandDetails.CommandActions.Loop)
                {
                    lendingAreaToCheck = t.GetComponent<LCLoopActionBlock>().loopChildParent.transform;
                }
                else if (t.gameObject.GetComponent<LCActionBlocksAnswer>().GetCommandAction() == CommandDetails.CommandActions.If)
                {
                    lendingAreaToCheck = t.GetComponent<LCIfActionBlock>().ifChildParent.transform;
                }

                if (lendingAreaToCheck != null)
                {
                    TraverseReturn tempResult = new TraverseReturn();
                    tempResult = TraverseThroughParent(commandButton, lendingAreaToCheck);
                    localCount += tempResult.count;
                    // The nested result replaces the flag, so a find inside a body stops this
                    // level's loop right after that body's blocks are added to the count.
                    result.isFound = tempResult.isFound;
                }
            }

            if (result.isFound)
            {
                break;
            }
        }

        result.count = localCount;

        return result;
    }

    /// <summary>
    /// Carries the running depth-first count and whether the target was reached, between the levels
    /// of the recursive walk.
    /// </summary>
    private class TraverseReturn
    {
        public int count;
        public bool isFound;
    }
    #endregion Result

    #region Button Control
    /// <summary>
    /// Button callback that closes the panel the same way as CloseNonMainPanel, with its logging
    /// and tutorial hook.
    /// </summary>
    public void OnCloseFunctionOnePanelBtnClick()
    {
        CloseNonMainPanel(CommandManagerDetails.PanelType.FunctionOne);
    }

    public void OnCloseFunctionTwoPanelBtnClick()
    {
        CloseNonMainPanel(CommandManagerDetails.PanelType.FunctionTwo);
    }

    public void OnTempLoopIfContainerBtnClick()
    {
        //User should not able to click when temploop is inside loop, because its already being interacted
        if (containerOpenedWithChildBlock != null)
        {
            containerOpenedWithChildBlock.CloseContainerPanel(true);
        }
    }
    #endregion Button Control
}
