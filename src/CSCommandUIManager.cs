/*
 * Drives the command panel UI for the block coding game. It returns fixed layout sizes to the base
 * class, switches the run and stop buttons and the scrollbar on or off, and during a run scrolls
 * the main panel toward the executing block while moving an arrow highlight onto it.
 * ResetPanelRunningCommandDisplay must run before the steps, because it scrolls to the top and
 * caches the panel and mask bounds in world space, which the scroll animation reads. Each step
 * then calls SetPanelRunningCommandDisplay, and SetPanelFinishedRunningCommandDisplay stops
 * scrolling and clears highlights. The drag-and-drop helpers resize blocks, switch their anchors
 * and pivots, and size their box colliders for the in-panel or dragging state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

public class CSCommandUIManager : CommandUIManagerBase
{
    [Header("CSCommandUIManager")]
    public GameObject runButton;
    public GameObject stopButton;

    [Space(10)]
    public GameObject mainPanel;

    public ScrollRect mainParentScrollRect;
    /// <summary>
    /// Working copy of the scrollbar's colours, used only in Start.
    /// </summary>
    ColorBlock scrollBarColor;

    [Space(10)]
    public GameObject answerBlockContainer;
    public GameObject answerBlockAnswerContainer;
    public GameObject buttonsContainer;

    [Space(10)]
    public Animator commandsReaderAnimator;
    public GameObject firstBarLine;

    [Space(10)]
    public UnityEngine.UI.Text commandsCountTxt;


    /// <summary>
    /// World-space bounds filled by GetMainPanelScrollValues while the panel is scrolled to the
    /// top; the running scroll animation measures block positions against them.
    /// </summary>
    float mainPanelTop;
    float mainPanelHeight;
    float mainPanelHeightWorld;
    float mainPanelBottom;
    float mainPanelMaskHeight;
    float mainPanelUpperMask;
    float mainPanelLowerMask;
    Coroutine mainPanelScrollCoroutine;

    [Header("debug Var")]
    public float cmdWidhtInsidePanel = 360;
    public float collInPanelHeight = 70;
    public float collDragHeight = 5;
    public float cmdYSpacingOffsetInRt = 12;
    public float cmdXPosOffsetInRt = 190;
    public float cmdDragWitchBuffer = 30;

    #region running panel
    /// <summary>
    /// Remembers the block whose arrow is lit in each panel, so the next step can switch that arrow
    /// off before lighting the new one.
    /// </summary>
    Dictionary<CommandManagerDetails.PanelType, LCActionBlocksAnswer> currentHighlightBlockDict = new Dictionary<CommandManagerDetails.PanelType, LCActionBlocksAnswer>();
    #endregion


    private void Start()
    {
        // ColorBlock is a struct, so it is copied, changed and assigned back. Making the disabled
        // colour equal the normal colour keeps the scrollbar looking the same while a run makes it
        // non-interactable.
        scrollBarColor = mainParentScrollRect.verticalScrollbar.colors;
        scrollBarColor.disabledColor = scrollBarColor.normalColor;
        mainParentScrollRect.verticalScrollbar.colors = scrollBarColor;
    }

    #region Self defined ratios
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
        // Returns the negated field, so the default 190 places root blocks at local x -190.
        return -cmdXPosOffsetInRt;
    }

    protected override float GetLayerZeroCommandTubeLockWidth()
    {
        return 140;
    }
    /// <summary>
    /// A value of 0.25 makes the top and bottom quarter of the mask height act as border bands when
    /// the running scroll target is worked out.
    /// </summary>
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
        return 30f;
    }
    protected override float GetLayerOneCommandPosXOffsetInsideLoopIf()
    {
        return -210;
    }

    protected override float GetLayerTwoCommandPosXOffsetInsideLoopIf()
    {
        return -200;
    }

    protected override  float GetCommandYSpacingOffsetInsideLoopIf()
    {
        return 8f;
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
        return -60f;
    }

    /// <summary>
    /// Tolerance for CheckScrollRectValueSimilar: two values closer than 0.01 count as equal.
    /// </summary>
    protected override float GetScrollRectValueSimilarRange()
    {
        return 0.01f;
    }
    #endregion

    public override void ShowRunButton(bool isEnableButton = true, bool isInteractable = true)
    {
        runButton.SetActive(true);
        runButton.GetComponent<Button>().enabled = isEnableButton;
        runButton.GetComponent<Button>().interactable = isInteractable;
        stopButton.SetActive(false);

        // Gives scroll control back to the player after ShowRunningCommandsBtn locked the
        // scrollbar.
        mainParentScrollRect.verticalScrollbar.interactable = true;
    }

    public override void HideRunStopButton()
    {
        runButton.SetActive(false);
        stopButton.SetActive(false);

        mainParentScrollRect.verticalScrollbar.interactable = true;
    }

    public override void ShowRunningCommandsBtn()
    {
        stopButton.SetActive(true);
        runButton.SetActive(false);

        buttonsContainer.SetActive(false);

        // While commands run, only ShowMainPanelRunningCommandDisplayAnim moves the scroll
        // position.
        mainParentScrollRect.verticalScrollbar.interactable = false;
    }

    public override void ShowNotRunningCommandsBtn()
    {
        // While a solution is being shown, the button container stays hidden after a run.
        if (!CSGameResult.Instance.GetIsShowingSolution())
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
    /// Every panel type resolves to the main panel, since the switch has only a default case.
    /// </summary>
    public override GameObject GetPanelObject(CommandManagerDetails.PanelType panelType)
    {
        switch (panelType)
        {
            default:
                break;
        }
        return mainPanel;
    }

    /// <summary>
    /// Returns true when the scrollbar size is about 1 (the content fits, so nothing scrolls) or
    /// the normalized position is about 1 (the view is at the top). For example, size 0.6 with
    /// position 0.995 gives a difference of 0.005, which is under 0.01, so the result is true.
    /// </summary>
    public override bool CheckIsPanelScrollRectOnTop(CommandManagerDetails.PanelType panelType)
    {
        float verticalSize = mainParentScrollRect.verticalScrollbar.size;
        if (!CheckScrollRectValueSimilar(verticalSize, 1))
        {
            float verticalPos = mainParentScrollRect.verticalNormalizedPosition;
            if (!CheckScrollRectValueSimilar(verticalPos, 1))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Uses a strict less-than, so a difference of exactly 0.01 does not count as similar.
    /// </summary>
    bool CheckScrollRectValueSimilar(float a, float b)
    {
        float diff = Mathf.Abs(a - b);
        if (diff < GetScrollRectValueSimilarRange())
        {
            return true;
        }
        return false;
    }

    public override GameObject GetContainerObject(LCCommandManager.ContainerType containerType)
    {
        switch (containerType)
        {
            case LCCommandManager.ContainerType.ActionBlock:
                return answerBlockContainer;
            case LCCommandManager.ContainerType.ActionBlockAnswer:
                return answerBlockAnswerContainer;
            default:
                return null;
        }
    }

    public override void HidePanel(CommandManagerDetails.PanelType panelToHide)
    {
        switch (panelToHide)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                // Layer -1 with normalized time 0 restarts the fade from its first frame, even if
                // it is already playing. Other panel types are ignored.
                commandsReaderAnimator.Play("CommandsReaderMain_FadeOut", -1, 0.0f);
                break;
        }
    }
    public override void ShowPanel(CommandManagerDetails.PanelType panelToHide)
    {
        switch (panelToHide)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                commandsReaderAnimator.Play("CommandsReaderMain_FadeIn", -1, 0.0f);
                break;
        }
    }

    public override GameObject GetFirstBarLine(CommandManagerDetails.PanelType panel)
    {
        if (panel == CommandManagerDetails.PanelType.MainPanel)
        {
            return firstBarLine;
        }
        return null;
    }

    /// <summary>
    /// Only the main panel's text is updated, and it shows the current count alone.
    /// </summary>
    public override void SetMainPanelCurrentStepCount(CommandManagerDetails.PanelType type, int currentCount, int limitCount)
    {
        if (type == CommandManagerDetails.PanelType.MainPanel)
        {
            commandsCountTxt.text = currentCount.ToString();
        }
    }

    /// <summary>
    /// Every block parent gets the root spacing, whatever blockParent is passed.
    /// </summary>
    public override float GetCommandYSpacingOffset(CommandManagerDetails.BlockParent blockParent)
    {
        return GetCommandYSpacingOffsetInRoot();
    }
    public override float GetCommandBottomSpacing(CommandManagerDetails.BlockParent blockParent)
    {
        return GetCommandBottomSpacingInRoot();
    }

    /// <summary>
    /// The order matters: scrolling to the top first means the cached mainPanelTop is the panel's
    /// position at scroll value 1, which the running animation uses as its reference.
    /// </summary>
    public override void ResetPanelRunningCommandDisplay()
    {
        ResetScrollsVerticalNormPos();
        GetMainPanelScrollValues();
    }

    public override void ResetScrollsVerticalNormPos()
    {
        mainParentScrollRect.verticalNormalizedPosition = 1;
    }


    void GetMainPanelScrollValues()
    {
        // The panel's transform position is taken as its top edge. Rect heights are multiplied by
        // lossyScale.y so that every bound is in world units.
        mainPanelTop = mainPanel.transform.position.y;
        mainPanelHeight = mainPanel.GetComponent<RectTransform>().rect.height;
        mainPanelHeightWorld = mainPanelHeight * mainPanel.transform.lossyScale.y;
        mainPanelBottom = mainPanelTop - mainPanelHeightWorld;
        GameObject maskContainerGo = mainPanel.transform.parent.gameObject;
        // The mask is the panel's parent. Its world height sets both border bands, so a mask 4
        // units tall gives bands of 1 unit each.
        mainPanelMaskHeight = maskContainerGo.GetComponent<RectTransform>().rect.height * maskContainerGo.transform.lossyScale.y;
        mainPanelUpperMask = mainPanelMaskHeight * GetPanelSliderBorderPercentageInPlayMode();
        mainPanelLowerMask = mainPanelMaskHeight * GetPanelSliderBorderPercentageInPlayMode();
    }

    public override void SetPanelRunningCommandDisplay(CommandOperationModel.OperationStepDetails operationStepDetails)
    {
        if (operationStepDetails.panel == CommandManagerDetails.PanelType.MainPanel)
        {
            // Only main-panel steps scroll, but every step moves the highlight.
            if (mainPanelScrollCoroutine != null)
            {
                StopCoroutine(mainPanelScrollCoroutine);
            }
            mainPanelScrollCoroutine = StartCoroutine(ShowMainPanelRunningCommandDisplayAnim(operationStepDetails.actionBlocksAnswer));
        }
        HighlightBlock(operationStepDetails);
    }

    public override void SetPanelFinishedRunningCommandDisplay()
    {
        // Stops any scroll animation still moving from the last step before the highlights are
        // cleared.
        StopAllCoroutines();
        UnHighlightAllBlocks();
    }

    IEnumerator ShowMainPanelRunningCommandDisplayAnim(LCActionBlocksAnswer actionBlocksAnswer)
    {
        var mainPanelTopWhenRunning = mainPanel.transform.position.y;
        float actionBlockY = actionBlocksAnswer.transform.position.y;
        // Shifts the block's current world y back to where it would sit with the panel at the top,
        // by subtracting how far the panel has moved since the values were cached. Example: cached
        // top 5, current top 7, block at 3 gives newYPos 1.
        float newYPos = actionBlockY - (mainPanelTopWhenRunning - this.mainPanelTop);
        float newScrollValue = 0;

        // When the content fits inside the mask, no scrolling happens.
        if (mainPanelHeightWorld > mainPanelMaskHeight)
        {
            // A block inside the upper border band scrolls fully to the top (1), and one inside
            // the lower band scrolls fully to the bottom (0).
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
                // Between the bands, the position maps linearly from 1 to 0. Example: top 5 with
                // band 1 gives an upper edge of 4, and bottom -5 with band 1 gives a lower edge of
                // -4, so newYPos 0 gives 1 - 4/8 = 0.5.
                var substractPercent = 1 - (Mathf.Abs(mainPanelTop - mainPanelUpperMask - newYPos) / Mathf.Abs(mainPanelTop - mainPanelUpperMask - (mainPanelBottom + mainPanelLowerMask)));
                newScrollValue = substractPercent;
            }

            print("scrollPosition :: " + newScrollValue + ",     main scroll rect :: " + mainParentScrollRect.verticalNormalizedPosition);
            // Moves 0.02 per frame toward the target and exits once the position has passed it, so
            // it can end up to one step beyond the target.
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

    /// <summary>
    /// Creates an empty entry the first time a panel is seen, then switches off the previous arrow
    /// before lighting the new one. If the same block arrives twice, it ends up highlighted.
    /// </summary>
    private void HighlightBlock(CommandOperationModel.OperationStepDetails operationStepDetails)
    {
        LCActionBlocksAnswer blockToHighlight = operationStepDetails.actionBlocksAnswer;
        var panel = operationStepDetails.panel;

        if (!currentHighlightBlockDict.ContainsKey(panel))
        {
            currentHighlightBlockDict.Add(panel, null);
        }

        LCActionBlocksAnswer lastBlockHighlight = currentHighlightBlockDict[panel];
        if (lastBlockHighlight != null)
        {
            lastBlockHighlight.ShowArrowHighlight(false);
        }

        blockToHighlight.ShowArrowHighlight(true);

        currentHighlightBlockDict[panel] = blockToHighlight;
    }

    /// <summary>
    /// Switches off every stored arrow and empties the map, so the next run starts with no previous
    /// highlight.
    /// </summary>
    private void UnHighlightAllBlocks()
    {
        foreach (var panelBlock in currentHighlightBlockDict)
        {
            panelBlock.Value.ShowArrowHighlight(false);
        }
        currentHighlightBlockDict.Clear();
    }

    #region drag n drop functions

    /// <summary>
    /// Sets the layer-zero width and the root x offset at the given y, then returns the block's
    /// height so the caller can stack the next block below it. With the defaults, a block becomes
    /// 360 wide at x -190.
    /// </summary>
    public override float AdjustInPanelBlockRectAndPos(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent, float localPosY)
    {
        var blockRect = block.GetComponent<RectTransform>();

        blockRect.sizeDelta = new Vector2(GetLayerZeroCommandWidthInsidePanel(), blockRect.rect.height);
        block.transform.localPosition = new Vector3(GetCommandPosXOffsetInRoot(), localPosY, 0);
        block.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());

        return blockRect.rect.height;
    }

    /// <summary>
    /// Sets the panel height to the commands' total height plus 30. The normalized position is
    /// saved and restored so the view keeps the same scroll fraction after the resize.
    /// </summary>
    public override void SetCommandPanelScrollRectSize(float commandsTotalHeight, CommandManagerDetails.PanelType panelType)
    {
        var temp = mainParentScrollRect.verticalNormalizedPosition;
        var rect = mainPanel.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(rect.rect.width, commandsTotalHeight + GetCommandBottomSpacingInRoot());
        mainParentScrollRect.verticalNormalizedPosition = temp;
    }

    /// <summary>
    /// A top-left anchor and pivot make localPosition refer to the block's top-left corner, which
    /// AdjustInPanelBlockRectAndPos relies on. The collider is then sized for the in-panel state.
    /// </summary>
    public override void SetInPanelBlockRectAndCollider(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent)
    {
        var blockRect = block.GetComponent<RectTransform>();

        blockRect.sizeDelta = new Vector2(GetLayerZeroCommandWidthInsidePanel(), blockRect.rect.height);
        blockRect.anchorMin = new Vector2(0, 1);
        blockRect.anchorMax = new Vector2(0, 1);
        blockRect.pivot = new Vector2(0, 1);

        block.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());

        SetBlockCollider(block, false);
    }

    /// <summary>
    /// dragging a block from panel onto root parent
    /// </summary>
    /// <param name="block"></param>
    /// <param name="startDraggingPos"></param>
    /// <param name="isLocked"></param>
    public override void SetStartDraggingBlockSizeAndAnchor(LCActionBlocksAnswer block, Vector3 startDraggingPos, bool isLocked)
    {
        // A dragged block is always laid out as a root block.
        CommandManagerDetails.BlockParent blockParent = CommandManagerDetails.BlockParent.RootParent;
        var blockRect = block.GetComponent<RectTransform>();

        // A dragged block is narrower than in the panel: 360 - 30 = 330 with the defaults.
        blockRect.sizeDelta = new Vector2(GetLayerZeroCommandWidthInsidePanel() - GetCommandDraggingWidthBuffer(), blockRect.rect.height);
        blockRect.anchorMin = new Vector2(1, 0);
        blockRect.anchorMax = new Vector2(1, 0);
        var pivotChanged = new Vector2(1, 0);
        Vector2 baseSize = blockRect.rect.size;
        // Changing the pivot in code moves the drawn rect, because the position stays at the
        // pivot. The offset (old pivot x - 1) × width is subtracted to compensate: from pivot x 0
        // at width 330 it is -330, so the block shifts right by 330 and covers the same horizontal
        // span. Only x is compensated.
        Vector3 calibration = new Vector3((blockRect.pivot.x - pivotChanged.x) * baseSize.x, 0, 0);
        blockRect.pivot = pivotChanged;

        SetBlockCollider(block, true);

        if (isLocked)
        {
            block.transform.position = startDraggingPos;
            blockRect.localPosition -= calibration;
            block.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());
        }
        else
        {
            block.transform.position = startDraggingPos;
        }

        // Resizes the whole child tree to the dragging width as well.
        SefChildrenLocalSize(block, blockParent, isLocked);
    }

    /// <summary>
    /// Walks the block's child list and resizes each child, which in turn recurses into its own
    /// children.
    /// </summary>
    private void SefChildrenLocalSize(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent selfBlockParent, bool isLocked)
    {
        List<CommandStructureBase> childList = block.GetCommandStructureChildList();
        foreach (LCActionBlocksAnswer childBlock in childList)
        {
            SetStartDraggingChildBlockSize(childBlock, CommandManagerDetails.BlockParent.RootParent, isLocked);
        }
    }

    private void SetStartDraggingChildBlockSize(LCActionBlocksAnswer childBlock, CommandManagerDetails.BlockParent blockParent, bool isLocked)
    {
        var scaleRect = childBlock.GetComponent<RectTransform>();

        var newWidth = GetLayerZeroCommandWidthInsidePanel() - GetCommandDraggingWidthBuffer();
        scaleRect.sizeDelta = new Vector2(newWidth, scaleRect.rect.height);

        // Keeps the child's y and z and resets only x to the root offset.
        childBlock.transform.localPosition = new Vector3(GetCommandPosXOffsetInRoot(), childBlock.transform.localPosition.y, childBlock.transform.localPosition.z);

        if (isLocked)
        {
            childBlock.AdjustTubeLock(GetLayerZeroCommandTubeLockWidth());
        }
        SefChildrenLocalSize(childBlock, blockParent, isLocked);
    }

    /// <summary>
    /// Collider centres are measured from the pivot, so a centre x of width × (0.5 - pivot.x) keeps
    /// the box centred on the rect for any pivot. With pivot (0,1) and width 360, the centre is at
    /// x 180 and y -height/2.
    /// </summary>
    public override void SetBlockCollider(LCActionBlocksAnswer block, bool isDragging)
    {
        var blockRect = block.GetComponent<RectTransform>();
        BoxCollider boxCol = block.GetBoxCollider();

        var pivot = blockRect.pivot;
        switch (block.GetCommandAction())
        {
            case CommandDetails.CommandActions.Loop:
            case CommandDetails.CommandActions.If:

                // Adjust top collider
                boxCol.size = new Vector3(blockRect.sizeDelta.x - GetLoopIfCommandBlockColliderRightBuffer(), GetCommandColliderHeight(isDragging), boxCol.size.z);
                // For Loop and If blocks, the box is 100 narrower than the rect and sits 60 below
                // the top edge: y = -60 with pivot (0,1), or height - 60 with pivot (1,0).
                boxCol.center = new Vector3((blockRect.sizeDelta.x - GetLoopIfCommandBlockColliderRightBuffer()) * (0.5f - pivot.x), blockRect.sizeDelta.y * (1 - pivot.y) + GetLoopIfCommandBlockColliderPosY(), 0);

                // Adjust bottom collider
                BoxCollider bottomBoxCol = block.GetComponent<IWithChildActionBlockAnswer>().GetBottomBoxCollider();
                // The bottom collider is off while dragging, and in the panel it is as wide as the
                // rect.
                if (isDragging)
                {
                    bottomBoxCol.enabled = false;
                }
                else
                {
                    bottomBoxCol.size = new Vector3(blockRect.sizeDelta.x, bottomBoxCol.size.y, bottomBoxCol.size.z);
                    bottomBoxCol.enabled = true;
                }
                break;

            default:
                boxCol.center = new Vector3(blockRect.sizeDelta.x * (0.5f - pivot.x), blockRect.sizeDelta.y * (0.5f - pivot.y), 0);
                boxCol.size = new Vector3(blockRect.sizeDelta.x, GetCommandColliderHeight(isDragging), boxCol.size.z);
                break;
        }
    }

    /// <summary>
    /// With the defaults, the collider is 5 tall while dragging and 70 tall inside the panel.
    /// </summary>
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
    #endregion

    /// <summary>
    /// The base initialisation runs first, and then the stop button is hidden and the scrollbar
    /// unlocked.
    /// </summary>
    public override void Init()
    {
        base.Init();
        stopButton.SetActive(false);
        mainParentScrollRect.verticalScrollbar.interactable = true;
    }

    public override void CollaborationReadyToStartSimulation()
    {

    }

    public override void CollaborationTryAgainButton()
    {

    }
}
