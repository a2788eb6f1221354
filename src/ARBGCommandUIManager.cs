/*
 * Lays out command blocks inside one scrollable main panel, sets their colliders, and drives the
 * run/stop buttons and the display of the step that is running. The Get overrides supply
 * CommandUIManagerBase with layout numbers, and only the layer-zero (root) values are used for
 * placement here. Before a run, ResetPanelRunningCommandDisplay must snap the scroll to the top
 * and cache the panel's world-space size. Each SetPanelRunningCommandDisplay call then uses that
 * cache to pick a scroll target, animates toward it, and moves the arrow highlight to the running
 * block. SetPanelFinishedRunningCommandDisplay stops the animation and clears every highlight, and
 * dragging re-sizes and re-anchors a block together with all of its descendants.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ARBGCommandUIManager : CommandUIManagerBase
{
    [Header("ARBGCommandUIManager")]
    public GameObject runButton;
    public GameObject stopButton;
    public Animator runBtnAnimator;

    [Space(10)]
    public GameObject mainPanel;
    public ScrollRect mainParentScrollRect;

    [Space(10)]
    public GameObject answerBlockContainer;
    public GameObject answerBlockAnswerContainer;
    public GameObject buttonsContainer;


    [Space(10)]
    public Animator commandsReaderAnimator;
    public GameObject firstBarLine;

    [Space(10)]
    public Text commandsCountTxt;

    /// <summary>
    /// World-space panel and mask measurements, filled only by GetMainPanelScrollValues and read by
    /// the scroll animation, so they hold stale values until ResetPanelRunningCommandDisplay runs.
    /// </summary>
    private float mainPanelTop;
    private float mainPanelHeight;
    private float mainPanelHeightWorld;
    private float mainPanelBottom;
    private float mainPanelMaskHeight;
    /// <summary>
    /// Heights of the border bands at the top and bottom of the visible mask; a running block
    /// inside a band pushes the scroll fully to that end.
    /// </summary>
    private float mainPanelUpperMask;
    private float mainPanelLowerMask;

    [Header("debug Var")]
    public float cmdWidhtInsidePanel = 400;
    public float collInPanelHeight = 70;
    public float collDragHeight = 5;
    public float cmdYSpacingOffsetInRt = 12;
    public float cmdXPosOffsetInRt = 190;
    public float cmdDragWitchBuffer = 30;

    /// <summary>
    /// Tracks the one block per panel that currently shows the arrow highlight; a key is added on
    /// the first highlight and all keys are removed when the run finishes.
    /// </summary>
    private Dictionary<CommandManagerDetails.PanelType, LCActionBlocksAnswer> currentHighlightBlockDict = new Dictionary<CommandManagerDetails.PanelType, LCActionBlocksAnswer>();

    private Coroutine mainPanelScrollAnim;


    void Start()
    {
    }

    protected override float GetLayerZeroCommandWidthInsidePanel()
    {
        return cmdWidhtInsidePanel;
    }

    protected override float GetCommandBlockColliderInPanelHeight()
    {
        return collInPanelHeight;

    }

    protected override float GetCommandBlockColliderDraggingHeight()
    {
        return collDragHeight;
    }

    protected override float GetCommandYSpacingOffsetInRoot()
    {
        return cmdYSpacingOffsetInRt;
    }

    protected override float GetCommandDraggingWidthBuffer()
    {
        return cmdDragWitchBuffer;
    }

    protected override float GetCommandPosXOffsetInRoot()
    {
        // Negated, so the inspector value 190 places root blocks at local x = -190.
        return -cmdXPosOffsetInRt;
    }

    protected override float GetLayerZeroCommandTubeLockWidth()
    {
        return 140;
    }

    protected override float GetPanelSliderBorderPercentageInPlayMode()
    {
        return 0.25f;
    }

    protected override float GetLayerOneCommandWidthInsidePanel()
    {
        return 425;
    }

    protected override float GetLayerTwoCommandWidthInsidePanel()
    {
        return 398;
    }

    protected override float GetCommandBottomSpacingInRoot()
    {
        return 125;
    }

    protected override float GetLayerOneCommandPosXOffsetInsideLoopIf()
    {
        return -210;
    }

    protected override float GetLayerTwoCommandPosXOffsetInsideLoopIf()
    {
        return -200;
    }

    protected override float GetCommandYSpacingOffsetInsideLoopIf()
    {
        return 8;
    }

    protected override float GetCommandBottomSpacingInsideLoopIf()
    {
        return 175;
    }

    protected override float GetLayerOneCommandTubeLockWidth()
    {
        return 174;
    }

    protected override float GetLayerTwoCommandTubeLockWidth()
    {
        return 204;
    }

    protected override float GetLoopIfCommandBlockColliderRightBuffer()
    {
        return 100;
    }

    protected override float GetLoopIfCommandBlockColliderPosY()
    {
        return -60;
    }

    protected override float GetScrollRectValueSimilarRange()
    {
        // Tolerance for CheckScrollRectValueSimilar; for example, 0.995 against 1 differs by 0.005
        // < 0.01 and counts as equal.
        return 0.01f;
    }

    /// <summary>
    /// Shows the run button and restarts its scaling animation, and the stop button is always
    /// hidden; enabled and interactable are set separately, so the button can be visible yet inert.
    /// </summary>
    public override void ShowRunButton(bool isEnableButton = true, bool isInteractable = true)
    {
        runButton.SetActive(true);
        runBtnAnimator.SetTrigger("startScaling");
        runButton.GetComponent<Button>().enabled = isEnableButton;
        runButton.GetComponent<Button>().interactable = isInteractable;

        stopButton.SetActive(false);
    }

    public override void HideRunStopButton()
    {
        runButton.SetActive(false);
        stopButton.SetActive(false);
    }

    /// <summary>
    /// While commands run, stop replaces run and the whole buttons container is hidden.
    /// </summary>
    public override void ShowRunningCommandsBtn()
    {
        stopButton.SetActive(true);
        runButton.SetActive(false);

        buttonsContainer.SetActive(false);
    }

    public override void ShowNotRunningCommandsBtn()
    {
        // Brings the buttons container back only when ThunderGoCoreGameManager reports that no
        // solution is being shown; otherwise it stays hidden.
        if (!ThunderGoCoreGameManager.instance.GetIsShowSolution())
        {
            buttonsContainer.SetActive(true);
        }        
    }



    protected override void OnLangChanged()
    {
    }

    public override GameObject GetMainPanelObject()
    {
        return mainPanel;
    }

    /// <summary>
    /// Every panel type resolves to mainPanel, including types with no case.
    /// </summary>
    public override GameObject GetPanelObject(CommandManagerDetails.PanelType panelType)
    {
        switch (panelType)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                return mainPanel;
        };

        return mainPanel;
    }

    /// <summary>
    /// Returns true when the content fits in the view (scrollbar size ≈ 1, nothing to scroll) or
    /// when the view already sits at the top (normalized position ≈ 1), both within 0.01.
    /// </summary>
    public override bool CheckIsPanelScrollRectOnTop(CommandManagerDetails.PanelType panelType)
    {
        float scrollRectVerticalScrollbarSize = mainParentScrollRect.verticalScrollbar.size;
        if (!CheckScrollRectValueSimilar(scrollRectVerticalScrollbarSize, 1f))
        {
            float verticalNormalizedPosition = mainParentScrollRect.verticalNormalizedPosition;
            if (!CheckScrollRectValueSimilar(verticalNormalizedPosition, 1f))
            {
                return false;
            }
        }
        return true;
    }

    private bool CheckScrollRectValueSimilar(float a, float b)
    {
        float diff = Mathf.Abs(a - b);
        if (diff < GetScrollRectValueSimilarRange())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any container type other than the two mapped here gives null, so callers must handle that.
    /// </summary>
    public override GameObject GetContainerObject(LCCommandManager.ContainerType containerType)
    {
        switch (containerType)
        {
            case LCCommandManager.ContainerType.ActionBlock:
                return answerBlockContainer;
            case LCCommandManager.ContainerType.ActionBlockAnswer:
                return answerBlockAnswerContainer;
        };

        return null;
    }

    public override void HidePanel(CommandManagerDetails.PanelType panelToHide)
    {
        switch (panelToHide)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                // Layer -1 with time 0 restarts the fade from its first frame even if the state is
                // already playing; ShowPanel below does the same for the fade-in.
                commandsReaderAnimator.Play("CommandsReaderMain_FadeOut", -1, 0f);
                break;
        }
    }

    public override void ShowPanel(CommandManagerDetails.PanelType panelToHide)
    {
        switch (panelToHide)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                commandsReaderAnimator.Play("CommandsReaderMain_FadeIn", -1, 0f);
                break;
        }
    }

    public override GameObject GetFirstBarLine(CommandManagerDetails.PanelType panel)
    {
        switch (panel)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                return firstBarLine;

        };
        return null;
    }

    public override void SetMainPanelCurrentStepCount(CommandManagerDetails.PanelType type, int currentCount, int limitCount)
    {
        switch (type)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                // Only the current count is written; the limit does not appear in the text.
                commandsCountTxt.text = currentCount.ToString();
                break;
        }
    }

    /// <summary>
    /// The parent is ignored, so every block uses root spacing; GetCommandBottomSpacing below does
    /// the same.
    /// </summary>
    public override float GetCommandYSpacingOffset(CommandManagerDetails.BlockParent blockParent)
    {
        return GetCommandYSpacingOffsetInRoot();
    }

    public override float GetCommandBottomSpacing(CommandManagerDetails.BlockParent blockParent)
    {
        return GetCommandBottomSpacingInRoot();
    }


    public override void ResetPanelRunningCommandDisplay()
    {
        // Order matters: the scroll goes back to the top first, so the cached geometry describes
        // the panel at its top scroll position, which the animation later uses as its reference.
        ResetScrollsVerticalNormPos();
        GetMainPanelScrollValues();
    }

    public override void ResetScrollsVerticalNormPos()
    {
        mainParentScrollRect.verticalNormalizedPosition = 1;
    }

    private void GetMainPanelScrollValues()
    {
        // The top is taken from the panel's pivot and the bottom lies one world height below it;
        // for example, a top at 1000 with height 2000 gives a bottom at -1000.
        mainPanelTop = mainPanel.transform.position.y;
        mainPanelHeight = mainPanel.GetComponent<RectTransform>().rect.height;
        mainPanelHeightWorld = mainPanelHeight * mainPanel.transform.lossyScale.y;
        mainPanelBottom = mainPanelTop - mainPanelHeightWorld;

        // The visible window is the panel's parent; with a world height of 800 and a border of
        // 0.25, each border band is 200.
        var mainPanelMaskObj = mainPanel.transform.parent.gameObject;
        mainPanelMaskHeight = mainPanelMaskObj.GetComponent<RectTransform>().rect.height * mainPanelMaskObj.transform.lossyScale.y;
        mainPanelUpperMask = mainPanelMaskHeight * GetPanelSliderBorderPercentageInPlayMode();
        mainPanelLowerMask = mainPanelMaskHeight * GetPanelSliderBorderPercentageInPlayMode();
    }


    public override void SetPanelRunningCommandDisplay(CommandOperationModel.OperationStepDetails operationStepDetails)
    {
        switch (operationStepDetails.panel)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                // Only main-panel steps start a scroll animation, but every step moves the
                // highlight.
                if (mainPanelScrollAnim != null)
                {
                    StopCoroutine(mainPanelScrollAnim);
                }
                mainPanelScrollAnim = StartCoroutine(ShowMainPanelRunningCommandDisplayAnim(operationStepDetails.actionBlocksAnswer));
                break;
        }
        HighlightBlock(operationStepDetails);
    }

    public override void SetPanelFinishedRunningCommandDisplay()
    {
        // Halting coroutines ends any scroll still in progress before the highlights are cleared.
        StopAllCoroutines();
        UnHighlightAllBlocks();
    }

    IEnumerator ShowMainPanelRunningCommandDisplayAnim(LCActionBlocksAnswer actionBlocksAnswer)
    {
        float mainPanelTopWhenRunning = mainPanel.transform.position.y;
        var actionBlockY = actionBlocksAnswer.transform.position.y;
        // Subtracts how far the panel has moved since the cache was taken, giving the block's
        // height at top scroll; for example, a cached top of 1000, a current top of 1300 and a
        // block at 300 give newYPos = 0.
        var newYPos = actionBlockY - (mainPanelTopWhenRunning - mainPanelTop);

        var newScrollValue = 0f;
        // Scrolls only when the content is taller than the visible mask; otherwise nothing moves.
        if (mainPanelHeightWorld > mainPanelMaskHeight)
        {
            if (newYPos >= mainPanelTop - mainPanelUpperMask)
            {
                newScrollValue = 1;
            }
            else if (newYPos <= mainPanelBottom + mainPanelLowerMask)
            {
                newScrollValue = 0;
            }
            else
            {
                // Maps the space between the band edges linearly onto 1..0; with the numbers above
                // (edges at 800 and -800), newYPos 0 gives 1 - 800/1600 = 0.5.
                var scrollPercentage = 1 - ((Mathf.Abs(mainPanelTop - mainPanelUpperMask - newYPos)) / (Mathf.Abs(mainPanelTop - mainPanelUpperMask - (mainPanelBottom + mainPanelLowerMask))));
                newScrollValue = scrollPercentage;
            }

            print("scrollPosition :: " + newScrollValue + ",     main scroll rect :: " + mainParentScrollRect.verticalNormalizedPosition);
            // Steps the scroll 0.02 per frame toward the target, upward or downward depending on
            // which side it starts from.
            if (mainParentScrollRect.verticalNormalizedPosition <= newScrollValue)
            {
                while (mainParentScrollRect.verticalNormalizedPosition <= newScrollValue)
                {
                    mainParentScrollRect.verticalNormalizedPosition += 0.02f;
                    yield return null;
                }
            }
            else
            {
                while (mainParentScrollRect.verticalNormalizedPosition >= newScrollValue)
                {
                    mainParentScrollRect.verticalNormalizedPosition -= 0.02f;
                    yield return null;
                }
            }

        }
    }

    void HighlightBlock(CommandOperationModel.OperationStepDetails operationStepDetails) 
    {
        var block = operationStepDetails.actionBlocksAnswer;
        var panel = operationStepDetails.panel;

        // Adds the panel's key with null on first use, so the lookup below cannot throw.
        if (!currentHighlightBlockDict.ContainsKey(panel))
        {
            currentHighlightBlockDict.Add(panel, null);
        }

        // Turns off the previous arrow before lighting the new one, so each panel shows at most
        // one highlighted block.
        var currentBlock = currentHighlightBlockDict[panel];
        if (currentBlock != null)
        {
            currentBlock.ShowArrowHighlight(false);
        }
        block.ShowArrowHighlight(true);
        currentHighlightBlockDict[panel] = block;
    }

    void UnHighlightAllBlocks() 
    {
        foreach (var block in currentHighlightBlockDict)
        {
            block.Value.ShowArrowHighlight(false);
        }
        // Clearing lets the next run start with no remembered blocks.
        currentHighlightBlockDict.Clear();
    }

    //on add blocks...
    public override float AdjustInPanelBlockRectAndPos(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent, float localPosY)
    {
        // Sets the root width (400) and places the block at x = -190 and the given y; the returned
        // height lets the caller stack the next block below it.
        var blockRect = block.GetComponent<RectTransform>();

        blockRect.sizeDelta = new Vector2(GetLayerZeroCommandWidthInsidePanel(), blockRect.rect.height);
        block.transform.localPosition = new Vector3(GetCommandPosXOffsetInRoot(), localPosY, 0);
        block.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());

        return blockRect.rect.height;
    }

    public override void SetCommandPanelScrollRectSize(float commandsTotalHeight, CommandManagerDetails.PanelType panelType)
    {
        // Saves and restores the normalized scroll around the resize so the view does not jump;
        // the new height is the commands' total plus 125, for example 600 + 125 = 725.
        var mainPanelScroll = mainParentScrollRect.verticalNormalizedPosition;
        RectTransform mainPanelRect = mainPanel.GetComponent<RectTransform>();
        mainPanelRect.sizeDelta = new Vector2(mainPanelRect.rect.width, commandsTotalHeight + GetCommandBottomSpacingInRoot());
        mainParentScrollRect.verticalNormalizedPosition = mainPanelScroll;
    }

    public override void SetInPanelBlockRectAndCollider(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent)
    {
        var blockRect = block.GetComponent<RectTransform>();

        blockRect.sizeDelta = new Vector2(GetLayerZeroCommandWidthInsidePanel(), blockRect.rect.height);
        // Top-left anchors and a (0,1) pivot make localPosition refer to the block's top-left
        // corner, which matches the downward stacking; the collider is then set to its in-panel
        // size.
        blockRect.anchorMin = new Vector2(0, 1);
        blockRect.anchorMax = new Vector2(0, 1);
        blockRect.pivot = new Vector2(0, 1);
        block.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());

        SetBlockCollider(block, false);
    }

    //start dragging...
    public override void SetStartDraggingBlockSizeAndAnchor(
        LCActionBlocksAnswer block,
        Vector3 startDraggingPos,
        bool isLocked)
    {
        // Dragged blocks are always treated as root-level, whatever their parent was.
        CommandManagerDetails.BlockParent blockParent = CommandManagerDetails.BlockParent.RootParent;
        var blockRect = block.GetComponent<RectTransform>();

        // The block narrows by the drag buffer while it is held, 400 - 30 = 370; anchors at one
        // point make rect.size equal this sizeDelta.
        blockRect.sizeDelta = new Vector2(GetLayerZeroCommandWidthInsidePanel() - GetCommandDraggingWidthBuffer(), blockRect.rect.height);
        blockRect.anchorMin = new Vector2(1, 0);
        blockRect.anchorMax = new Vector2(1, 0);

        Vector2 newPivot = new Vector2(1, 0);
        Vector2 objSize = blockRect.rect.size;
        // Horizontal shift caused by the pivot change; from pivot (0,1) to (1,0) at width 370,
        // deltaPivot.x = -1, so deltaPosition.x = -370.
        Vector2 deltaPivot = blockRect.pivot - newPivot;
        Vector3 deltaPosition = new Vector3(deltaPivot.x * objSize.x, 0, 0);
        blockRect.pivot = newPivot;


        SetBlockCollider(block, true);

        if (isLocked)
        {
            block.transform.position = startDraggingPos;
            // Subtracting -370 moves the block 370 to the right, so its left edge, not its
            // bottom-right pivot, lands on startDraggingPos's x; an unlocked block instead puts
            // the pivot directly on that point.
            blockRect.localPosition -= deltaPosition;

            block.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());
        }
        else
        {
            block.transform.position = startDraggingPos;
        }

        // Re-sizes all descendants so the whole structure moves as one narrowed stack.
        SefChildrenLocalSize(block, blockParent, isLocked);
    }

    private void SefChildrenLocalSize(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent selfBlockParent, bool isLocked)
    {
        // This method and SetStartDraggingChildBlockSize recurse into each other over the whole
        // descendant tree, stopping at blocks whose child list is empty.
        var list = block.GetCommandStructureChildList();
        foreach (LCActionBlocksAnswer childBlock in list)
        {
            SetStartDraggingChildBlockSize(childBlock, CommandManagerDetails.BlockParent.RootParent, isLocked);
        }
    }


    private void SetStartDraggingChildBlockSize(LCActionBlocksAnswer childBlock, CommandManagerDetails.BlockParent blockParent, bool isLocked)
    {
        var childBlockRect = childBlock.GetComponent<RectTransform>();

        var adjustedWidth = GetLayerZeroCommandWidthInsidePanel() - GetCommandDraggingWidthBuffer();
        childBlockRect.sizeDelta = new Vector2(adjustedWidth, childBlockRect.rect.height);
        // Only x is reset to the root offset; the child keeps its y and z relative to the dragged
        // block.
        childBlock.transform.localPosition = new Vector3(GetCommandPosXOffsetInRoot(), childBlock.transform.localPosition.y, childBlock.transform.localPosition.z);
        if (isLocked)
        {
            childBlock.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());
        }

        SefChildrenLocalSize(childBlock, blockParent, isLocked);
    }

    public override void SetBlockCollider(LCActionBlocksAnswer block, bool isDragging)
    {
        var blockRect = block.GetComponent<RectTransform>();
        var blockCollider = block.GetBoxCollider();
        var pivot = blockRect.pivot;

        // Loop and If colliders are 100 narrower and sit 60 below the top edge; in the panel
        // (pivot 0,1, width 400) that gives size x 300, center (150, -60); while dragging (pivot
        // 1,0, width 370) it gives size x 270, center (-135, height - 60).
        if (block.GetCommandAction() == CommandDetails.CommandActions.Loop
            ||
            block.GetCommandAction() == CommandDetails.CommandActions.If)
        {
            // bounding and collider size    
            blockCollider.size = new Vector3(blockRect.sizeDelta.x - GetLoopIfCommandBlockColliderRightBuffer(), GetCommandColliderHeight(isDragging), blockCollider.size.z);


            // bounding and collider position
            blockCollider.center = new Vector3
                (
                      (blockRect.sizeDelta.x - GetLoopIfCommandBlockColliderRightBuffer()) * (0.5f - pivot.x),
                       blockRect.sizeDelta.y * (1 - pivot.y) + GetLoopIfCommandBlockColliderPosY(),
                    0);


            var bottomBoxCollider = block.GetComponent<IWithChildActionBlockAnswer>().GetBottomBoxCollider();

            // The bottom collider is turned off during a drag and otherwise spans the full block
            // width.
            if (isDragging)
            {
                bottomBoxCollider.enabled = false;
            }
            else
            {
                bottomBoxCollider.size = new Vector3(blockRect.sizeDelta.x, bottomBoxCollider.size.y, bottomBoxCollider.size.z);
                bottomBoxCollider.enabled = true;

            }
        }
        else
        {
            // Plain blocks get a collider centered on the rect; in the panel (pivot 0,1, width
            // 400) the center is (200, -height/2), with height 70 in the panel or 5 while
            // dragging.
            blockCollider.center = new Vector3(blockRect.sizeDelta.x * (0.5f - pivot.x), blockRect.sizeDelta.y * (0.5f - pivot.y), 0);
            blockCollider.size = new Vector3(blockRect.sizeDelta.x, GetCommandColliderHeight(isDragging), blockCollider.size.z);
        }
    }

    private float GetCommandColliderHeight(bool isDragging)
    {
        if (isDragging)
        {
            return GetCommandBlockColliderDraggingHeight();
        }
        else
        {
            return GetCommandBlockColliderInPanelHeight();
        }
    }

    /// <summary>
    /// The base setup runs first, then the stop button is hidden so only run can appear at the
    /// start.
    /// </summary>
    public override void Init()
    {
        base.Init();
        stopButton.SetActive(false);
    }

    public override void CollaborationReadyToStartSimulation()
    {
    }

    public override void CollaborationTryAgainButton()
    {
    }

}
