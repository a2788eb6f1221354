/*
 * Lays out and drives the command-block editor: it sizes, positions and gives colliders to command
 * blocks by nesting depth, scrolls the main and two function panels, highlights the running step
 * and drives the run/stop buttons, step counters and labels. The base class calls the protected
 * getters for layout numbers, and this class also uses them through private helpers that map a
 * BlockParent depth to a width, x offset, tube-lock width or spacing. While commands run,
 * ResetPanelRunningCommandDisplay must run first: it caches the main panel's top-scrolled
 * geometry. SetPanelRunningCommandDisplay then uses that geometry to auto-scroll toward each step,
 * and SetPanelFinishedRunningCommandDisplay stops this behaviour's coroutines and clears
 * highlights. Dragging swaps a block to bottom-right anchors, narrower widths and short colliders,
 * and dropping into a panel swaps back to top-left anchors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LCCommandUIManager : CommandUIManagerBase
{
    [Space(10)]
    [Header("LCCommandUIManager")]
    [Space(5)]
    public GameObject commandUIObj;
	public Animator commandsReaderAnimator;
    public GameObject firstBarLine;
    public GameObject functionOneBarLine;
    public GameObject functionTwoBarLine;
    [Space(10)]
    public GameObject tempLoopIfContainer;
    public GameObject answerBlockContainer;
    public GameObject answerBlockAnswerContainer;
    public GameObject buttonsContainer;
    [Space(10)]
    [Header("Run Stop Button")]
    public GameObject runButton_Single;
    public Text runButtonText_Single;
    public Image runButtonImage_Single;
    public GameObject runButton_Collaboration;
    public GameObject stopButton;
    [Space(10)]
    public Text commandsLimitText;
    public Text moveCommandsLimitText;
    public Text functionOneLimitText;
    public Text moveFunctionOneLimitText;
    public Text functionTwoLimitText;
    public Text moveFunctionTwoLimitText;
    [Space(10)]
    public ScrollRect mainParentScrollRect;
    public ScrollRect functionOneParentScrollRect;
    public ScrollRect functionTwoParentScrollRect;
    private ColorBlock scrollBarColor;
    [Space(10)]
    public GameObject mainPanel;
    public GameObject functionOne;
    public GameObject functionTwo;
    [Space(5)]
    [Header("Collaboration")]
    public GameObject[] collaborationCanvasObjects;
    [Space(5)]
    [Header("Localization")]
    public Text mainPanelMoveLabelText;
    public Text functionOnePanelMoveLabelText;
    public Text functionTwoPanelMoveLabelText;
    public Text runBtnText;
    public Text stopBtnText;
    public Text mainPanelStartLabelText;
    public Text functionOnePanelTitleText;
    public Text functionTwoPanelTitleText;

    //main scroll
    private float mainPanelTop;
    private float mainPanelHeight;
    private float mainPanelHeightWorld;
    private float mainPanelBottom;
    private float mainPanelMaskHeight;
    private float mainPanelUpperMask;
    private float mainPanelLowerMask;
    private Coroutine mainPanelScrollCoroutine;

    [Header("Customize value")]
    public float layerZeroCmdWidhtInsidePanel = 463f;
    public float collInPanelHeight = 100f;
    public float collDragHeight = 10f;

    public float cmdXPosOffsetInRt = -208f;
    public float cmdBottomSpacingInRoot = 40f;

    /// <summary>
    /// Holds at most one highlighted block per panel, so highlighting a new step in a panel can
    /// turn off the previous one there. UnHighlightAllBlocks empties it when a run finishes.
    /// </summary>
    private Dictionary<CommandManagerDetails.PanelType, LCActionBlocksAnswer> currentHighlightBlockDict = new Dictionary<CommandManagerDetails.PanelType, LCActionBlocksAnswer>();

    /// <summary>
    /// Fraction of the mask height kept as a band at the top and at the bottom of the main panel. A
    /// running block whose position falls inside a band snaps the scroll target to fully top or
    /// fully bottom.
    /// </summary>
    protected override float GetPanelSliderBorderPercentageInPlayMode()
    {
        return 0.25f;
    }


    /// <summary>
    /// Block widths shrink with nesting depth: root uses the inspector value, 463 by default; one
    /// loop/if deep uses 425; two deep uses 398. Dragged blocks subtract the 30 dragging buffer
    /// from these.
    /// </summary>
    protected override float GetLayerZeroCommandWidthInsidePanel()
    {
        return layerZeroCmdWidhtInsidePanel;
    }
    protected override float GetLayerOneCommandWidthInsidePanel()
    {
        return 425f;
    }
    protected override float GetLayerTwoCommandWidthInsidePanel()
    {
        return 398f;
    }
    protected override float GetCommandPosXOffsetInRoot()
    {
        return cmdXPosOffsetInRt;
    }
    protected override float GetCommandYSpacingOffsetInRoot()
    {
        return 12f;
    }
    protected override float GetCommandBottomSpacingInRoot()
    {
        return cmdBottomSpacingInRoot;
    }
    /// <summary>
    /// Nested x offsets differ from the root offset of -208 by default. GetCommandPosXOffset adds
    /// half the dragging buffer, 15, to these nested offsets only while dragging.
    /// </summary>
    protected override float GetLayerOneCommandPosXOffsetInsideLoopIf()
    {
        return -210f;
    }
    protected override float GetLayerTwoCommandPosXOffsetInsideLoopIf()
    {
        return -200f;
    }
    protected override float GetCommandYSpacingOffsetInsideLoopIf()
    {
        return 8f;
    }
    /// <summary>
    /// Extra space below a nested block. GetCommandBottomSpacing returns it for both nested depths.
    /// </summary>
    protected override float GetCommandBottomSpacingInsideLoopIf()
    {
        return 175f;
    }
    /// <summary>
    /// Tube-lock widths grow with depth, 140, 174 and 204, while the block widths shrink.
    /// </summary>
    protected override float GetLayerZeroCommandTubeLockWidth()
    {
        return 140;
    }
    protected override float GetLayerOneCommandTubeLockWidth()
    {
        return 174f;
    }
    protected override float GetLayerTwoCommandTubeLockWidth()
    {
        return 204f;
    }
    protected override float GetCommandBlockColliderInPanelHeight()
    {
        return collInPanelHeight;
    }
    protected override float GetCommandBlockColliderDraggingHeight()
    {
        return collDragHeight;
    }
    /// <summary>
    /// For a loop/if block, the collider is made this much narrower than the block. Its centre is
    /// also moved by the PosY value, -60, from the block's top edge.
    /// </summary>
    protected override float GetLoopIfCommandBlockColliderRightBuffer()
    {
        return 100f;
    }
    protected override float GetLoopIfCommandBlockColliderPosY()
    {
        return -60f;
    }
    protected override float GetCommandDraggingWidthBuffer()
    {
        return 30f;
    }
    /// <summary>
    /// Tolerance for CheckScrollRectValueSimilar. Two scroll values count as equal when they differ
    /// by strictly less than 0.01.
    /// </summary>
    protected override float GetScrollRectValueSimilarRange()
    {
        return 0.01f;
    }

    /// <summary>
    /// Copies the scrollbar's normal colour into its disabled colour. The scrollbar then looks the
    /// same when ShowRunningCommandsBtn turns its interactivity off during a run.
    /// </summary>
    void Start()
    {
        scrollBarColor = mainParentScrollRect.verticalScrollbar.colors;
        scrollBarColor.disabledColor = scrollBarColor.normalColor;
        mainParentScrollRect.verticalScrollbar.colors = scrollBarColor;
    }

    /// <summary>
    /// Shows the single-player or the collaboration run button, chosen by
    /// GameDataCtx.isSinglePlayer. enabled and interactable are set separately, so a button can
    /// look active yet ignore clicks. Every path hides the stop button and unlocks the main
    /// scrollbar.
    /// </summary>
    public override void ShowRunButton(bool isEnableButton = true, bool isInteractable = true)
    {
        if(GameDataCtx.isSinglePlayer)
        {
            runButton_Single.SetActive(true);
            runButton_Single.GetComponent<Button>().enabled = isEnableButton;
            runButton_Single.GetComponent<Button>().interactable = isInteractable;

            // The interactable state sets the label and icon fully opaque; otherwise they use the
            // dimmed alpha. In Classroom mode the fade coroutine also runs, with the dimmed and
            // full values swapped between the two branches. Fades run on this behaviour, so
            // SetPanelFinishedRunningCommandDisplay's StopAllCoroutines also ends them.
            if(isInteractable)
            {
                runButtonText_Single.color = GameDataConstant.whiteColor;
                runButtonImage_Single.color = GameDataConstant.whiteColor;

                if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
                {
                    StartCoroutine(GameManager.FadeInOutCoroutine(0.5294118f, 1f, 0.47058824f, this.runButton_Single, null, null));
                }
            }
            else
            {
                runButtonText_Single.color = new Color(1, 1, 1, 0.5294118f);
                runButtonImage_Single.color = new Color(1, 1, 1, 0.5294118f);
                
                if(GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
                {
                    StartCoroutine(GameManager.FadeInOutCoroutine(1f, 0.5294118f, 0.47058824f, this.runButton_Single, null, null));
                }
            }
        }
        else
        {
            // The collaboration button gets only its active, enabled and interactable flags; no
            // colours or fades are applied here.
            runButton_Collaboration.SetActive(true);
            runButton_Collaboration.GetComponent<Button>().enabled = isEnableButton;
            runButton_Collaboration.GetComponent<Button>().interactable = isInteractable;
        }

        stopButton.SetActive(false);
        mainParentScrollRect.verticalScrollbar.interactable = true;
    }

    /// <summary>
    /// Hides both run buttons and the stop button whatever the mode. It leaves the main scrollbar
    /// usable.
    /// </summary>
    public override void HideRunStopButton()
    {
        runButton_Single.SetActive(false);
        runButton_Collaboration.SetActive(false);
        stopButton.SetActive(false);

        mainParentScrollRect.verticalScrollbar.interactable = true;
    }

    /// <summary>
    /// The stop button replaces the single-player run button only in single-player or Classroom
    /// mode. Other collaboration sessions get no stop button here. The whole buttons container is
    /// hidden and main-panel scrolling is locked in every mode while commands run.
    /// </summary>
    public override void ShowRunningCommandsBtn()
    {
        if(GameDataCtx.isSinglePlayer || GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            stopButton.SetActive(true);
            runButton_Single.SetActive(false);
        }
        buttonsContainer.SetActive(false);
        mainParentScrollRect.verticalScrollbar.interactable = false;
    }
    /// <summary>
    /// Undoes ShowRunningCommandsBtn: the buttons container comes back and the scrollbar unlocks.
    /// The single-player run button hidden there is not reactivated here.
    /// </summary>
    public override void ShowNotRunningCommandsBtn()
    {
        buttonsContainer.SetActive(true);
        stopButton.SetActive(false);
        mainParentScrollRect.verticalScrollbar.interactable = true;
    }

    /// <summary>
    /// Builds a map from label to localization key, plus a suffix map for the two function titles.
    /// Both titles share one key and differ only by the appended " 1" or " 2". Both maps go to
    /// LanguageManager in one SetWord call.
    /// </summary>
    protected override void OnLangChanged()
    {
        Dictionary<Text, string> textWordDict = new Dictionary<Text, string>();
        Dictionary<Text, string[]> textSuffixDict = new Dictionary<Text, string[]>();
        textWordDict.Add(mainPanelMoveLabelText, "MOVE");
        textWordDict.Add(functionOnePanelMoveLabelText, "MOVE");
        textWordDict.Add(functionTwoPanelMoveLabelText, "MOVE");
        textWordDict.Add(runBtnText, "RUN");
        textWordDict.Add(stopBtnText, "STOP");
        textWordDict.Add(mainPanelStartLabelText, "START");
        textWordDict.Add(functionOnePanelTitleText, "FUNCTION_WITH_SUFFIX");
        textWordDict.Add(functionTwoPanelTitleText, "FUNCTION_WITH_SUFFIX");

        textSuffixDict.Add(functionOnePanelTitleText, new[] { " 1" });
        textSuffixDict.Add(functionTwoPanelTitleText, new[] { " 2" });

        Singleton<LanguageManager>.instance.SetWord(textWordDict, textSuffixDict, false);
    }

    public override GameObject GetMainPanelObject()
    {
        return GetPanelObject(CommandManagerDetails.PanelType.MainPanel);
    }

    /// <summary>
    /// Unrecognised panel types return null; callers that dereference the result, such as
    /// SetCommandPanelScrollRectSize, need one of the three known types.
    /// </summary>
    public override GameObject GetPanelObject(CommandManagerDetails.PanelType panelType)
    {
        switch (panelType)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                return mainPanel;
            case CommandManagerDetails.PanelType.FunctionOne:
                return functionOne;
            case CommandManagerDetails.PanelType.FunctionTwo:
                return functionTwo;
        }
        return null;
    }
    /// <summary>
    /// Returns true when the scrollbar handle fills nearly the whole track, so the content fits and
    /// cannot scroll, or when the position is within 0.01 of the top. For example, handle size 0.6
    /// and position 0.995 gives true; handle size 0.6 and position 0.9 gives false.
    /// </summary>
    public override bool CheckIsPanelScrollRectOnTop(CommandManagerDetails.PanelType panelType)
    {
        ScrollRect panelScrollRect = this.GetPanelScrollRect(panelType);
        var scrollBarSize = panelScrollRect.verticalScrollbar.size;
        if (!CheckScrollRectValueSimilar(scrollBarSize, 1f))
        {
            var scrollRectPos = panelScrollRect.verticalNormalizedPosition;
            if(!CheckScrollRectValueSimilar(scrollRectPos, 1f))
            {
                return false;
            }
        }
        
        return true;
    }

    private ScrollRect GetPanelScrollRect(CommandManagerDetails.PanelType panelType)
    {
        switch (panelType)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                return mainParentScrollRect;
            case CommandManagerDetails.PanelType.FunctionOne:
                return functionOneParentScrollRect;
            case CommandManagerDetails.PanelType.FunctionTwo:
                return functionTwoParentScrollRect;
        }
        return null;
    }
    /// <summary>
    /// Compares with a strict less-than, so a difference of exactly 0.01 is not similar.
    /// </summary>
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
    /// Maps the manager's container types to their scene objects; any other type yields null.
    /// </summary>
    public override GameObject GetContainerObject(LCCommandManager.ContainerType containerType)
    {
        switch (containerType)
        {
            case LCCommandManager.ContainerType.TempLoopIf:
                return tempLoopIfContainer;
            case LCCommandManager.ContainerType.ActionBlock:
                return answerBlockContainer;
            case LCCommandManager.ContainerType.ActionBlockAnswer:
                return answerBlockAnswerContainer;
        }
        return null;
    }

    /// <summary>
    /// Restarts the panel's fade-out state from its beginning: layer -1 plays the state on
    /// whichever layer holds it, and normalized time 0 starts the state from its first frame. Any
    /// panel type other than main or function one falls through to the function-two animation.
    /// </summary>
    public override void HidePanel(CommandManagerDetails.PanelType panelToHide)
    {
		if (panelToHide==CommandManagerDetails.PanelType.MainPanel)
		{
			commandsReaderAnimator.Play("CommandsReaderMain_FadeOut", -1, 0.0f);
		}
		else if (panelToHide==CommandManagerDetails.PanelType.FunctionOne)
		{
			commandsReaderAnimator.Play("CommandsReaderFunctionOne_FadeOut", -1, 0.0f);
		}
		else
		{
			commandsReaderAnimator.Play("CommandsReaderFunctionTwo_FadeOut", -1, 0.0f);
		}
    }

    /// <summary>
    /// Mirrors HidePanel with the fade-in states. The parameter, despite its name, picks the panel
    /// to show.
    /// </summary>
    public override void ShowPanel(CommandManagerDetails.PanelType panelToHide)
    {
        if(panelToHide==CommandManagerDetails.PanelType.MainPanel)
        {
            commandsReaderAnimator.Play("CommandsReaderMain_FadeIn", -1, 0.0f);
        }
        else if(panelToHide==CommandManagerDetails.PanelType.FunctionOne)
        {
            commandsReaderAnimator.Play("CommandsReaderFunctionOne_FadeIn", -1, 0.0f);
        }
        else
        {
            commandsReaderAnimator.Play("CommandsReaderFunctionTwo_FadeIn", -1, 0.0f);
        }
    }

    /// <summary>
    /// Main panel and any unlisted type both get firstBarLine.
    /// </summary>
    public override GameObject GetFirstBarLine(CommandManagerDetails.PanelType panel)
    {
        if (panel == CommandManagerDetails.PanelType.FunctionOne)
        {
            return functionOneBarLine;
        }

        if (panel == CommandManagerDetails.PanelType.FunctionTwo)
        {
            return functionTwoBarLine;
        }

        return firstBarLine;
    }

    /// <summary>
    /// A limit of -1 means unlimited: the text shows only the count and the colour never turns red.
    /// Otherwise the text shows "count/limit" and turns red only when the count goes past the
    /// limit. For example 10/10 stays blue (brown for function panels), while 11/10 turns red.
    /// Presentation mode leaves the texts untouched. Only the main panel's move-label text is
    /// null-checked.
    /// </summary>
    public override void SetMainPanelCurrentStepCount(CommandManagerDetails.PanelType type, int currentCount, int limitCount)
    {
        switch (type)
        {
            case CommandManagerDetails.PanelType.MainPanel:
                if(GameConfig.GameMode != GameConfigEnum.GameMode.Presentation)
                {
                    if (limitCount == -1)
                        commandsLimitText.text = "" + currentCount;
                    else
                        commandsLimitText.text = "" + currentCount + "/" + limitCount;

                    if (currentCount > limitCount && limitCount != -1)
                    {
                        commandsLimitText.color = GameDataConstant.redColor;
                        if(moveCommandsLimitText != null)
                            moveCommandsLimitText.color = GameDataConstant.redColor;
                    }
                    else
                    {
                        commandsLimitText.color = GameDataConstant.blueColor;
                        if(moveCommandsLimitText != null)
                            moveCommandsLimitText.color = GameDataConstant.blueColor;
                    }
                }
                break;
            case CommandManagerDetails.PanelType.FunctionOne:
                if (GameConfig.GameMode != GameConfigEnum.GameMode.Presentation)
                {
                    if (limitCount == -1)
                        functionOneLimitText.text = "" + currentCount;
                    else
                        functionOneLimitText.text = "" + currentCount + "/" + limitCount;

                    if (currentCount > limitCount && limitCount != -1)
                    {
                        functionOneLimitText.color = GameDataConstant.redColor;
                        moveFunctionOneLimitText.color = GameDataConstant.redColor;
                    }
                    else
                    {
                        functionOneLimitText.color = GameDataConstant.functionBrownColor;
                        moveFunctionOneLimitText.color = GameDataConstant.functionBrownColor;
                    }
                }
                break;
            case CommandManagerDetails.PanelType.FunctionTwo:
                if (GameConfig.GameMode != GameConfigEnum.GameMode.Presentation)
                {
                    if (limitCount == -1)
                        functionTwoLimitText.text = "" + currentCount;
                    else
                        functionTwoLimitText.text = "" + currentCount + "/" + limitCount;

                    if (currentCount > limitCount && limitCount != -1)
                    {
                        functionTwoLimitText.color = GameDataConstant.redColor;
                        moveFunctionTwoLimitText.color = GameDataConstant.redColor;
                    }
                    else
                    {
                        functionTwoLimitText.color = GameDataConstant.functionBrownColor;
                        moveFunctionTwoLimitText.color = GameDataConstant.functionBrownColor;
                    }
                }
                break;
        }
        
    }

    /// <summary>
    /// Maps nesting depth to tube-lock width; unknown values fall back to the root width.
    /// </summary>
    private float GetCommandTubeLockWidth(CommandManagerDetails.BlockParent blockParent)
    {
        switch (blockParent)
        {
            case CommandManagerDetails.BlockParent.RootParent:
                return GetLayerZeroCommandTubeLockWidth();
            case CommandManagerDetails.BlockParent.OneLoopOrIf:
                return GetLayerOneCommandTubeLockWidth();
            case CommandManagerDetails.BlockParent.TwoLoopOrIf:
                return GetLayerTwoCommandTubeLockWidth();
        }
        return GetLayerZeroCommandTubeLockWidth();
    }
    private float GetCommandWidth(CommandManagerDetails.BlockParent blockParent)
    {
        switch (blockParent)
        {
            case CommandManagerDetails.BlockParent.RootParent:
                return GetLayerZeroCommandWidthInsidePanel();
            case CommandManagerDetails.BlockParent.OneLoopOrIf:
                return GetLayerOneCommandWidthInsidePanel();
            case CommandManagerDetails.BlockParent.TwoLoopOrIf:
                return GetLayerTwoCommandWidthInsidePanel();
        }
        return GetLayerZeroCommandWidthInsidePanel();
    }
    /// <summary>
    /// Picks the x offset for the depth. For nested blocks being dragged it adds half the dragging
    /// buffer. For example, a depth-one block goes from -210 to -210 + 30*0.5 = -195. This
    /// half-buffer recentres the block after its width shrinks by the full buffer. Root blocks
    /// never get the shift.
    /// </summary>
    private float GetCommandPosXOffset(CommandManagerDetails.BlockParent blockParent, bool isDragging)
    {
        float xOffset = 0f;
        float draggingOffset = GetCommandDraggingWidthBuffer() * 0.5f;

        switch (blockParent)
        {
            case CommandManagerDetails.BlockParent.OneLoopOrIf:
                xOffset = GetLayerOneCommandPosXOffsetInsideLoopIf();
                break;
            case CommandManagerDetails.BlockParent.TwoLoopOrIf:
                xOffset = GetLayerTwoCommandPosXOffsetInsideLoopIf();
                break;
            case CommandManagerDetails.BlockParent.RootParent:
            default:
                xOffset = GetCommandPosXOffsetInRoot();
                break;
        }

        if (isDragging && blockParent != CommandManagerDetails.BlockParent.RootParent)
        {
            xOffset += draggingOffset;
        }

        return xOffset;
    }
    /// <summary>
    /// Both nested depths share one spacing, 8; root uses 12 and is also the fallback.
    /// </summary>
    public override float GetCommandYSpacingOffset(CommandManagerDetails.BlockParent blockParent)
    {
        switch (blockParent)
        {
            case CommandManagerDetails.BlockParent.RootParent:
                return GetCommandYSpacingOffsetInRoot();
            case CommandManagerDetails.BlockParent.OneLoopOrIf:
            case CommandManagerDetails.BlockParent.TwoLoopOrIf:
                return GetCommandYSpacingOffsetInsideLoopIf();
        }
        return GetCommandYSpacingOffsetInRoot();
    }
    public override float GetCommandBottomSpacing(CommandManagerDetails.BlockParent blockParent)
    {
        switch (blockParent)
        {
            case CommandManagerDetails.BlockParent.RootParent:
                return GetCommandBottomSpacingInRoot();
            case CommandManagerDetails.BlockParent.OneLoopOrIf:
            case CommandManagerDetails.BlockParent.TwoLoopOrIf:
                return GetCommandBottomSpacingInsideLoopIf();
        }
        return GetCommandBottomSpacingInRoot();
    }
    /// <summary>
    /// Dragging blocks use a much shorter collider, 10 against 100 by default, so a dragged block
    /// touches fewer neighbours.
    /// </summary>
    private float GetCommandColliderHeight(bool isDragging)
    {
        if(isDragging)
        {
            return GetCommandBlockColliderDraggingHeight();
        }
        return GetCommandBlockColliderInPanelHeight();
    }

    /// <summary>
    /// The order matters: the scrolls are set to the top first, then the main panel's geometry is
    /// read. mainPanelTop therefore records the panel's unscrolled top, which the auto-scroll uses
    /// as its reference.
    /// </summary>
    public override void ResetPanelRunningCommandDisplay()
    {
        ResetScrollsVerticalNormPos();
        GetMainPanelScrollValues();
    }

    public override void ResetScrollsVerticalNormPos()
    {
        mainParentScrollRect.verticalNormalizedPosition = 1f;
        functionOneParentScrollRect.verticalNormalizedPosition = 1f;
        functionTwoParentScrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// Only main-panel steps auto-scroll; function-panel steps are highlighted without moving their
    /// scroll. Each call stops the previous scroll coroutine before starting a new one.
    /// </summary>
    public override void SetPanelRunningCommandDisplay(CommandOperationModel.OperationStepDetails operationStepDetails)
    {
        if(operationStepDetails.panel == CommandManagerDetails.PanelType.MainPanel)
        {
            if (mainPanelScrollCoroutine != null)
            {
                StopCoroutine(mainPanelScrollCoroutine);
            }
            mainPanelScrollCoroutine = StartCoroutine(ShowMainPanelRunningCommandDisplayAnim(operationStepDetails.actionBlocksAnswer));
        }

        HighlightBlock(operationStepDetails);
    }

    /// <summary>
    /// StopAllCoroutines ends every coroutine on this behaviour, which includes scroll animations
    /// and any run-button fade, before all arrows are cleared.
    /// </summary>
    public override void SetPanelFinishedRunningCommandDisplay()
    {
        this.StopAllCoroutines();
        UnHighlightAllBlocks();
    }

    /// <summary>
    /// Converts the panel height and its parent mask height to world units with lossyScale.y, so
    /// they can be compared with transform.position.y values. Both edge bands use the same 25% of
    /// the mask height.
    /// </summary>
    private void GetMainPanelScrollValues()
    {
        mainPanelTop = mainPanel.transform.position.y;
        mainPanelHeight = mainPanel.GetComponent<RectTransform>().rect.height;
        mainPanelHeightWorld = mainPanelHeight * mainPanel.transform.lossyScale.y;
        mainPanelBottom = mainPanelTop - mainPanelHeightWorld;

        var parent = mainPanel.transform.parent.gameObject;
        mainPanelMaskHeight = parent.GetComponent<RectTransform>().rect.height * parent.transform.lossyScale.y;
        this.mainPanelUpperMask = mainPanelMaskHeight * GetPanelSliderBorderPercentageInPlayMode();
        this.mainPanelLowerMask = mainPanelMaskHeight * GetPanelSliderBorderPercentageInPlayMode();
    }

    /// <summary>
    /// Removes the current scroll displacement from the block's y to get its position as if the
    /// panel were at the top. It then maps that position to a target normalized scroll. Nothing
    /// happens when the content is no taller than the mask.
    /// </summary>
    private IEnumerator ShowMainPanelRunningCommandDisplayAnim(LCActionBlocksAnswer actionBlocksAnswer)
    {
        float mainPanelTopWhenRunning = mainPanel.transform.position.y;

        float actionBlockY = actionBlocksAnswer.transform.position.y;

        float newYPos = actionBlockY - (mainPanelTopWhenRunning - mainPanelTop);

        float newScrollValue = 0f;

        if (mainPanelHeightWorld > mainPanelMaskHeight)
        {
            if (newYPos >= mainPanelTop - mainPanelUpperMask)
            {
                //top
                newScrollValue = 1;
            }
            else if (newYPos <= mainPanelBottom + mainPanelLowerMask)
            {
                //bottom
                newScrollValue = 0f;
            }
            else
            {
                //middle
                var rawScrollValue = Mathf.Abs(mainPanelTop - mainPanelUpperMask - newYPos);
                // Linear remap between the bottom edge of the upper band and the top edge of the
                // lower band. For example, with top 10, height 8 (bottom 2) and mask 4, each band
                // is 1. A block at y 6 gives raw |9-6| = 3 and span |9-3| = 6, so the target is 1
                // - 3/6 = 0.5.
                var diff = Mathf.Abs(mainPanelTop - mainPanelUpperMask - (mainPanelBottom + mainPanelLowerMask));
                float remapScrollValue = 1 - rawScrollValue / diff;
                newScrollValue = remapScrollValue;
            }

            // Moves 0.02 per frame toward the target and stops only once the position has passed
            // it. The final position can therefore overshoot by up to one step.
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
    /// Ensures the panel has a dictionary entry and switches off that panel's previously
    /// highlighted block, if any. It then highlights the new block and records it. Highlights in
    /// other panels stay lit.
    /// </summary>
    private void HighlightBlock(CommandOperationModel.OperationStepDetails operationStepDetails)
    {
        LCActionBlocksAnswer actionBlock = operationStepDetails.actionBlocksAnswer;
        CommandManagerDetails.PanelType panel = operationStepDetails.panel;
        if (!currentHighlightBlockDict.ContainsKey(panel))
        {
            currentHighlightBlockDict.Add(panel, null);
        }

        LCActionBlocksAnswer currentBlock = currentHighlightBlockDict[panel];
        if (currentBlock != null)
        {
            currentBlock.ShowArrowHighlight(false);
        }

        actionBlock.ShowArrowHighlight(true);
        currentHighlightBlockDict[panel] = actionBlock;
    }

    /// <summary>
    /// Clears every recorded arrow, then empties the map so the next run starts with no remembered
    /// highlights.
    /// </summary>
    private void UnHighlightAllBlocks()
    {
        foreach (KeyValuePair<CommandManagerDetails.PanelType, LCActionBlocksAnswer> pair in currentHighlightBlockDict)
        {
            pair.Value.ShowArrowHighlight(false);
        }
        currentHighlightBlockDict.Clear();
    }

    /// <summary>
    /// This is to set the in-panel-block's size and local y position based on the block's parent
    /// This will also change the tubeLock if it is a loop/if command
    /// The original SetStartDraggingBlockSizeAndAnchors and SefChildrenLocalSize can also work, but it would not look as nice as the normal command and change too much of the original code
    /// </summary>
    /// <param name="blockParent"></param>
    public override float AdjustInPanelBlockRectAndPos(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent, float localPosY)
    {
        // Sets the width and x offset from the depth and takes local y from the caller. It then
        // fits the tube lock. It returns the unchanged rect height, which the caller can add to
        // its running y when stacking blocks.
        RectTransform blockRect = block.GetComponent<RectTransform>();

        //set width
        blockRect.sizeDelta = new Vector2(this.GetCommandWidth(blockParent), blockRect.rect.height);

        //set pos offset 
        block.transform.localPosition = new Vector3(this.GetCommandPosXOffset(blockParent, false), localPosY, 0);

        //set tubelock
        block.AdjustTubeLock(this.GetCommandTubeLockWidth(blockParent));
        return blockRect.rect.height;
    }

    /// <summary>
    /// This is to set the command panel scroll rect and the bottom padding
    /// </summary>
    /// <param name="commandsTotalHeight"></param>
    public override void SetCommandPanelScrollRectSize(float commandsTotalHeight, CommandManagerDetails.PanelType panelType)
    {
        // Saves and restores the normalized scroll position around the resize, so changing content
        // height keeps the same relative scroll. Every panel gets the root bottom spacing: with
        // the default 40, a total of 500 yields a height of 540.
        ScrollRect panelScrollRect = GetPanelScrollRect(panelType);
        float lastTimePosY = panelScrollRect.verticalNormalizedPosition;
        var panelTransform = GetPanelObject(panelType).GetComponent<RectTransform>();
        panelTransform.sizeDelta = new Vector2(panelTransform.rect.width, commandsTotalHeight + GetCommandBottomSpacingInRoot());
        panelScrollRect.verticalNormalizedPosition = lastTimePosY;
    }

    /// <summary>
    /// This is to set the in-pannel-block's size and anchor
    /// This will also change the tubeLock and box collider according to the block's parent
    /// </summary>
    /// <param name="blockParent"></param>
    public override void SetInPanelBlockRectAndCollider(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent)
    {
        // Top-left anchor and pivot make localPosition measure from the panel's top-left corner,
        // which AdjustInPanelBlockRectAndPos relies on. The collider is rebuilt afterwards, so it
        // uses the new width and pivot.
        RectTransform blockRect = block.GetComponent<RectTransform>();

        //set width - applies on all children
        blockRect.sizeDelta = new Vector2(GetCommandWidth(blockParent), blockRect.rect.height);

        //set anchor - top align in panel
        blockRect.anchorMin = new Vector2(0, 1);
        blockRect.anchorMax = new Vector2(0, 1);

        //set pivot
        blockRect.pivot = new Vector2(0, 1);

        //set tubelock
        block.AdjustTubeLock(this.GetCommandTubeLockWidth(blockParent));

        //set box collider
        this.SetBlockCollider(block, false);
    }
    /// <summary>
    /// This is to set the start dragging block size and anchors based on parent
    /// This will also change the tubeLock and localPos according to the block's parent if it is locked (locked: in panel, not locked: in root)
    /// Then set all children sizes and anchor recursively
    /// </summary>
    /// <param name="startDraggingPos"></param>
    /// <param name="isLocked"></param>
    public override void SetStartDraggingBlockSizeAndAnchor(LCActionBlocksAnswer block, Vector3 startDraggingPos, bool isLocked)
    {
        // A dragged block is always sized as a root block, whatever depth it came from. For
        // example, its width is 463 - 30 = 433 with the defaults.
        CommandManagerDetails.BlockParent blockParent = CommandManagerDetails.BlockParent.RootParent;
        RectTransform blockRect = block.GetComponent<RectTransform>();

        //set width - applies on all children
        blockRect.sizeDelta = new Vector2(GetCommandWidth(blockParent) - GetCommandDraggingWidthBuffer(), blockRect.rect.height);

        //set anchor - right bottom align
        blockRect.anchorMin = new Vector2(1, 0);
        blockRect.anchorMax = new Vector2(1, 0);

        Vector2 newPivot = new Vector2(1, 0);
        Vector2 blockSize = blockRect.rect.size;

        // posOffset is the horizontal pivot change times the new width. Coming from the in-panel
        // pivot (0,1), the change is 0 - 1 = -1, so with width 433 the subtraction below moves the
        // block +433 in local x. The vertical pivot change is not compensated.
        Vector2 oldPivot = blockRect.pivot;

        //this is to get the pivot offset, we have to set it back
        Vector3 posOffset = new Vector3((oldPivot - newPivot).x * blockSize.x, 0, 0);

        blockRect.pivot = newPivot;

        // The collider is rebuilt after the pivot change because its centre is computed from the
        // pivot.
        SetBlockCollider(block, true);

        // Both branches place the pivot at the drag position. Only a locked block also gets the
        // pivot compensation and a tube-lock refit.
        if (isLocked)
        {
            block.transform.position = startDraggingPos;
            blockRect.localPosition -= posOffset;
            block.AdjustTubeLock(this.GetCommandTubeLockWidth(blockParent));
        }
        else
        {
            block.transform.position = startDraggingPos;
        }

        SefChildrenLocalSize(block, blockParent, isLocked);
    }

    /// <summary>
    /// This is to iterate all children and apply SetStartDraggingChildBlockSize()
    /// </summary>
    /// <param name="block"></param>
    private void SefChildrenLocalSize(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent selfBlockParent, bool isLocked)
    {
        // Each direct child goes one level deeper, capped at two: root gives one, one gives two,
        // and two stays two. Children are iterated as LCActionBlocksAnswer.
        List<CommandStructureBase> childrenStructure = block.GetCommandStructureChildList();

        CommandManagerDetails.BlockParent childBlockParent = CommandManagerDetails.BlockParent.RootParent;
        switch (selfBlockParent)
        {
            case CommandManagerDetails.BlockParent.RootParent:
                childBlockParent = CommandManagerDetails.BlockParent.OneLoopOrIf;
                break;
            case CommandManagerDetails.BlockParent.OneLoopOrIf:
                childBlockParent = CommandManagerDetails.BlockParent.TwoLoopOrIf;
                break;
            case CommandManagerDetails.BlockParent.TwoLoopOrIf:
                childBlockParent = CommandManagerDetails.BlockParent.TwoLoopOrIf;
                break;
        }

        foreach (LCActionBlocksAnswer childBlock in childrenStructure)
        {
            SetStartDraggingChildBlockSize(childBlock, childBlockParent, isLocked);
        }
    }
    /// <summary>
    /// This is to set child block's size and pos, and the recursion to child's children: SefChildrenLocalSize()
    /// </summary>
    /// <param name="childBlock"></param>
    /// <param name="blockParent"></param>
    private void SetStartDraggingChildBlockSize(LCActionBlocksAnswer childBlock, CommandManagerDetails.BlockParent blockParent, bool isLocked)
    {
        // Child width follows the child's depth minus the dragging buffer. Only local x changes
        // here, so the child keeps its vertical place inside the parent.
        RectTransform childRect = childBlock.GetComponent<RectTransform>();

        //set width - based on the block's parent
        float width = GetCommandWidth(blockParent) - GetCommandDraggingWidthBuffer();

        childRect.sizeDelta = new Vector2(width, childRect.rect.height);

        //local pos offset 
        childBlock.transform.localPosition = new Vector3(GetCommandPosXOffset(blockParent, true), childBlock.transform.localPosition.y, childBlock.transform.localPosition.z);

        //only locked command have lock tube
        if (isLocked)
        {
            childBlock.AdjustTubeLock(GetCommandTubeLockWidth(blockParent));
        }

        //sef as parent for sef children
        SefChildrenLocalSize(childBlock, blockParent, isLocked);
    }

    /// <summary>
    /// This is to set the block collider height based on if the block is in-panel or is dragging
    /// This will also change the collider's size, position according to the block's command type 
    /// </summary>
    /// <param name="isDragging"></param>
    public override void SetBlockCollider(LCActionBlocksAnswer block, bool isDragging)
    {
        // Loop and If blocks get a narrower collider and a separate bottom collider; every other
        // command gets one collider covering the block's width. Both paths read sizeDelta, so a
        // dragged block uses its reduced width.
        RectTransform blockRect = block.GetComponent<RectTransform>();
        BoxCollider boxCollider = block.GetBoxCollider();

        Vector2 blockPivot = blockRect.pivot;

        if(block.GetCommandAction() == CommandDetails.CommandActions.Loop || block.GetCommandAction() == CommandDetails.CommandActions.If)
        {
            //the width of boxCollider is based on the block's width, minus the buffer - so that the NOT CONNECTED loop/if can jump over it
            //the height of boxCollider is based on the dragging or not

            //set size
            boxCollider.size = new Vector3(blockRect.sizeDelta.x - GetLoopIfCommandBlockColliderRightBuffer(), GetCommandColliderHeight(isDragging), boxCollider.size.z);

            //set pos x
            //(blockRect.sizeDelta.x - GetLoopIfCommandBlockColliderRightBuffer()) -> get the correct box collider x
            //(0.5f - blockPivot.x) -> box collider is relative to the block, so we have to put it to the correct position - its relative location is "pivot x" distance to the middle - 0.5
            //pivot x is either 0(left), 0.5(mid), 1(right)
            //if it is mid(will not happen tho), then 0.5-0.5 = 0, add the size x to 0, then it will still be at the original place
            //if it is left, then 0.5-0 = 0.5, add the x size which is 0.5 of the block's width, then it will be at the right
            //if it is right, then 0.5 - 1 = -0.5, add -0.5 of the block's width, then it will be at the left
            boxCollider.center = new Vector3((blockRect.sizeDelta.x - GetLoopIfCommandBlockColliderRightBuffer()) * (0.5f - blockPivot.x), 
                blockRect.sizeDelta.y * (1 - blockPivot.y) + GetLoopIfCommandBlockColliderPosY(), 
                0); 
            //center Y range so that it is between the top of the block with bottom of the block with buffer -> (0 ~ Y length - 60)
            //60 is the buffer, in loop/if block, there is space 

            //set bottom box collider so the "bottom tube" is not reacting with a "not attached cmd" (which is from GetCommandBlockColliderDraggingHeight())
            BoxCollider bottomBoxCollider = block.GetComponent<IWithChildActionBlockAnswer>().GetBottomBoxCollider();
            // The bottom collider is turned off while dragging and re-enabled at full block width
            // once in the panel.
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
            //position is the block pivot offset:
            //same as above, relative to block so -> 0.5 - x, and is times block's width (original width, not dragging width)
            boxCollider.center = new Vector3(blockRect.sizeDelta.x * (0.5f - blockPivot.x), blockRect.sizeDelta.y * (0.5f - blockPivot.y), 0);
            boxCollider.size = new Vector3(blockRect.sizeDelta.x, GetCommandColliderHeight(isDragging), boxCollider.size.z);
        }
    }

    //set objects active for collaboration start and end sgmentation
    public override void CollaborationReadyToStartSimulation()
    {
        // Before a collaboration simulation only the second entry of collaborationCanvasObjects is
        // deactivated; the rest keep their state.
        SetCollaborationObjectsActive(false, false);
    }

    public override void CollaborationTryAgainButton()
    {
        // Try-again reactivates every collaboration object, including any that
        // ReadyToStartSimulation left alone.
        SetCollaborationObjectsActive(true, true);
    }

    private void SetCollaborationObjectsActive(bool isActive, bool isHidePanel = true)
    {
        //if need hide pannel then all objects' active is changed
        //if not, then only the runstop button is set active
        if (isHidePanel)
        {
            foreach (GameObject obj in collaborationCanvasObjects)
            {
                obj.SetActive(isActive);
            }
        }
        else
        {
            // This branch only reads index 1, so the array must hold at least two entries when it
            // is reached.
            collaborationCanvasObjects[1].SetActive(isActive);
        }
    }

    public void SetCommandUIActive(bool isActive)
    {
        commandUIObj.SetActive(isActive);
    }

    /// <summary>
    /// Runs the base initialisation first, then returns the stop button and scrollbar to their
    /// idle, usable state.
    /// </summary>
    public override void Init()
    {
        base.Init();

        stopButton.SetActive(false);
        mainParentScrollRect.verticalScrollbar.interactable = true;
        stopButton.GetComponentInChildren<Button>().interactable = true;
    }
}
