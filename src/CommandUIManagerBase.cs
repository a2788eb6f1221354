/*
 * Base of the command editor's views (LC, creative space, AR board game, classroom): the panels
 * and containers the command managers fill, block sizes and spacing per nesting level, and the
 * run and stop buttons. Init also hooks the view's texts to language changes and sets them now.
 */
using UnityEngine;

/// <summary>
/// Abstract view contract that the command managers drive without knowing which view is on screen:
/// each subclass returns its own layout numbers through the protected getters and does the actual
/// panel, block, scroll and button work in the public overrides. The only logic kept here is the
/// language hookup, so Init has to run before the view's texts are relied on, and a subclass that
/// overrides Init or OnDestroy must call the base version to keep the subscription and its removal
/// paired.
/// </summary>
public abstract class CommandUIManagerBase : MonoBehaviour
{
    /// <summary>
    /// Normal and dimmed sprite pairs for the FunctionOne and FunctionTwo call blocks, assigned in
    /// the inspector.
    /// </summary>
    public Sprite functionOneBlockSprite;
    public Sprite functionOneBlockDimSprite;
    public Sprite functionTwoBlockSprite;
    public Sprite functionTwoBlockDimSprite;

    /// <summary>
    /// Layout numbers each subclass fixes for its own canvas; they stay protected, so only the
    /// subclass's own code reads them.
    /// </summary>
    protected abstract float GetCommandBlockColliderDraggingHeight();
    protected abstract float GetCommandBlockColliderInPanelHeight();
    protected abstract float GetCommandBottomSpacingInRoot();
    protected abstract float GetCommandBottomSpacingInsideLoopIf();
    protected abstract float GetCommandDraggingWidthBuffer();
    protected abstract float GetCommandPosXOffsetInRoot();
    protected abstract float GetCommandYSpacingOffsetInRoot();
    protected abstract float GetCommandYSpacingOffsetInsideLoopIf();
    protected abstract float GetLayerOneCommandPosXOffsetInsideLoopIf();
    protected abstract float GetLayerOneCommandTubeLockWidth();
    protected abstract float GetLayerOneCommandWidthInsidePanel();
    protected abstract float GetLayerTwoCommandPosXOffsetInsideLoopIf();
    protected abstract float GetLayerTwoCommandTubeLockWidth();
    protected abstract float GetLayerTwoCommandWidthInsidePanel();
    protected abstract float GetLayerZeroCommandTubeLockWidth();
    protected abstract float GetLayerZeroCommandWidthInsidePanel();
    protected abstract float GetLoopIfCommandBlockColliderPosY();
    protected abstract float GetLoopIfCommandBlockColliderRightBuffer();
    protected abstract float GetPanelSliderBorderPercentageInPlayMode();
    protected abstract float GetScrollRectValueSimilarRange();
    public abstract GameObject GetContainerObject(LCCommandManager.ContainerType containerType);
    public abstract GameObject GetFirstBarLine(CommandManagerDetails.PanelType panel);
    public abstract GameObject GetMainPanelObject();
    public abstract GameObject GetPanelObject(CommandManagerDetails.PanelType panelType);
    public abstract bool CheckIsPanelScrollRectOnTop(CommandManagerDetails.PanelType panelType);
    public abstract float AdjustInPanelBlockRectAndPos(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent, float localPosY);
    public abstract float GetCommandBottomSpacing(CommandManagerDetails.BlockParent blockParent);
    public abstract float GetCommandYSpacingOffset(CommandManagerDetails.BlockParent blockParent);
    public abstract void CollaborationReadyToStartSimulation();
    public abstract void CollaborationTryAgainButton();
    public abstract void HidePanel(CommandManagerDetails.PanelType panelToHide);
    public abstract void HideRunStopButton();
    public abstract void ResetPanelRunningCommandDisplay();
    public abstract void ResetScrollsVerticalNormPos();
    public abstract void SetBlockCollider(LCActionBlocksAnswer block, bool isDragging);
    public abstract void SetCommandPanelScrollRectSize(float commandsTotalHeight, CommandManagerDetails.PanelType panelType);
    public abstract void SetInPanelBlockRectAndCollider(LCActionBlocksAnswer block, CommandManagerDetails.BlockParent blockParent);
    public abstract void SetMainPanelCurrentStepCount(CommandManagerDetails.PanelType type, int currentCount, int limitCount);
    public abstract void SetPanelFinishedRunningCommandDisplay();
    public abstract void SetPanelRunningCommandDisplay(CommandOperationModel.OperationStepDetails operationStepDetails);
    public abstract void SetStartDraggingBlockSizeAndAnchor(LCActionBlocksAnswer block, Vector3 startDraggingPos, bool isLocked);
    public abstract void ShowNotRunningCommandsBtn();
    public abstract void ShowPanel(CommandManagerDetails.PanelType panelToHide);
    public abstract void ShowRunButton(bool isEnableButton = true, bool isInteractable = true);
    public abstract void ShowRunningCommandsBtn();

    public virtual void Init()
    {
        // Removing first keeps a second Init call from subscribing twice, which would run
        // OnLangChanged twice per change; removing a handler that is not attached does nothing.
        LanguageManager.onLangChangeEvent -= OnLangChanged;
        LanguageManager.onLangChangeEvent += OnLangChanged;
        // Applies the current language at once instead of waiting for the next change event.
        OnLangChanged();
    }

    /// <summary>
    /// Sets every language-dependent text of the view; called from Init and on each language
    /// change.
    /// </summary>
    protected abstract void OnLangChanged();

    protected virtual void OnDestroy()
    {
        // The event is reached through the type, so it outlives this object; without this removal
        // a later language change would call into a destroyed view.
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }
}
