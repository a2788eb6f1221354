/*
 * Base of the per-player command editors (LCCommandManager, ClassroomCommandManager). It keeps the
 * program's command structure per panel, the drop slots reported while a block is dragged, the
 * block being moved with the slot it came from, the command limits and counts of each panel, and
 * the option container that is open. Adding a block moves it into the structure at the given parent
 * and index; removing one takes it out and splices its children into its place; a block picked up
 * from a panel stays cached in its slot until it is dropped, so it can be put back. What is shown
 * on screen is left to the subclasses' Display methods.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public abstract class CommandManagerBase : MonoBehaviour
{
    protected Dictionary<CommandManagerDetails.PanelType, CommandPanelStructure> panelStructureDict;

    /// <summary>
    /// The block picked up from a panel, and the parent and index it was taken from; index -1 and
    /// nulls when nothing is cached.
    /// </summary>
    protected LCActionBlocksAnswer cachedCommandToMove;
    protected CommandStructureBase cachedCommandParent;
    protected int cachedCommandChildIndex = -1;

    protected IWithContainerActionBlockAnswer containerOpenedWithChildBlock;
    protected bool isWithChildBlockContainerOpened;
    protected bool isAnyCommandDragging;

    protected PlayerCtrlBase playerCtrl;
    protected int playerId;

    /// <summary>
    /// Colliders the dragged block touches, newest last. A slot resolved from them (for example
    /// from the panel's empty area) is kept aside until the touched colliders change.
    /// </summary>
    private List<BoxCollider> hitColliderList = new List<BoxCollider>();
    private BoxCollider virtualLastHitCollider;

    private Dictionary<CommandManagerDetails.PanelType, int> commandLimitDict = new Dictionary<CommandManagerDetails.PanelType, int>();
    private Dictionary<CommandManagerDetails.PanelType, int> currentCommandCountDict = new Dictionary<CommandManagerDetails.PanelType, int>();

    protected abstract void ResetPanelStructure();
    public abstract CommandManagerDetails.EntireAnswerJSON GetAnswerJson(CommandManagerDetails.PanelType panelToLoop = CommandManagerDetails.PanelType.MainPanel);
    public abstract CommandManagerDetails.ResultStarConditionJson GetResultStarConditionJson();
    public abstract CommandManagerDetails.ResultTrialsJSON GetEntireGameResult();
    public abstract CommandOperationModel.WholeOperation GetCurrentWholeOperation();
    public abstract GameObject CreateCommandActionAnswerBlock(CommandDetails.CommandActions commandAction, bool isLocked);
    public abstract GameObject GetCommandsAnswerContainer();
    public abstract GameObject GetTempLoopIfContainer();
    public abstract MicroBehaviourEnum.Panel GetCurrentPanelInMicroBehaviorEquivalent();
    public abstract bool CheckIsAbleToDragCommands(CommandDetails.CommandActions commandActyionToDrag);
    public abstract int GetCurrentPositionInPanel(GameObject commandButton);
    public abstract string GetAnswerJSONString(CommandManagerDetails.PanelType panelToLoop);
    public abstract void AddPresetCommands(JSONArray presetCommands);
    public abstract void CloseNonMainPanel(CommandManagerDetails.PanelType closePanelType);
    public abstract void CommandDragEnd();
    public abstract void CreateUserCommandActionAnswerBlock(CommandDetails.CommandActions commandActions, bool isLocked, CommandStructureBase moveToParent, int moveToIndex);
    public abstract void DisplayAddCommand(LCActionBlocksAnswer commandToAdd, CommandStructureBase addToParent, int addToChildIndex, bool isOriginallyFromCommandPanel);
    public abstract void DisplayConfirmRemoveCommand(List<LCActionBlocksAnswer> commandToRemove, bool isOriginallyFromCommandPanel);
    public abstract void DisplayRemoveCommandWithCaching(LCActionBlocksAnswer commandToRemove);
    public abstract void FinishedRunAllCommands();
    public abstract void HideAllLineIndicator();
    public abstract void OpenNonMainPanel(CommandManagerDetails.PanelType openPanelType);
    public abstract void RemoveAllCommandsFromAllPanel(bool isControllStartBtn = true);
    public abstract void ResetAndReadyToRunCommands();
    public abstract void RunCommand(CommandOperationModel.OperationStepDetails operationStepDetails);
    public abstract void SetStartButton(bool isForceHideButton = false);
    public abstract void SetStartDraggingBlockSizeAndAnchor(LCActionBlocksAnswer block, Vector3 startDraggingPos, bool isLocked, bool isDisplayOutscreen = false);
    public abstract void ShowCommandsForLevel(List<CommandManagerDetails.CommandsAvailable> availableCommandList);
    public abstract void ShowMainPanel();
    public abstract void StickToContainer(LCActionBlocksAnswer draggingBlock);
    public abstract void StopRunningSimulation(bool resetPosition, bool isSaveTrial = false);
    public abstract void WinAndStopSimulation(bool isSaveTrial);

    public virtual void InitCommandManager(int playerId, PlayerCtrlBase playerCtrl)
    {
        this.playerId = playerId;
        this.playerCtrl = playerCtrl;

        ResetPanelStructure();
        ResetCurrentCommandCount();
        ClearCommandCaching();
        hitColliderList.Clear();
        virtualLastHitCollider = null;
        isAnyCommandDragging = false;
        isWithChildBlockContainerOpened = false;
        containerOpenedWithChildBlock = null;
    }

    public int GetPlayerId()
    {
        return playerId;
    }

    public PlayerCtrlBase GetplayerCtrl()
    {
        return playerCtrl;
    }

    #region Hit colliders
    public virtual void AddLastHitCollider(BoxCollider lastHitCollider, Vector3 justHitLastHitObjectPos)
    {
        hitColliderList.Remove(lastHitCollider);
        hitColliderList.Add(lastHitCollider);
        virtualLastHitCollider = null;
    }

    public virtual void RemoveHitCollider(BoxCollider hitCollider)
    {
        hitColliderList.Remove(hitCollider);
        virtualLastHitCollider = null;
    }

    public virtual void ClearHitCollider()
    {
        hitColliderList.Clear();
        virtualLastHitCollider = null;
    }

    /// <summary>
    /// Makes the collider the drop slot while the touched colliders stay as they are.
    /// </summary>
    protected void VirtuallyAddLastHitCollider(BoxCollider hitCollider)
    {
        virtualLastHitCollider = hitCollider;
    }

    /// <summary>
    /// Null when the dragged block touches nothing.
    /// </summary>
    public BoxCollider GetLastHitCollider()
    {
        hitColliderList.RemoveAll(c => c == null);
        if (hitColliderList.Count == 0)
        {
            return null;
        }
        return virtualLastHitCollider != null ? virtualLastHitCollider : hitColliderList[hitColliderList.Count - 1];
    }

    /// <summary>
    /// Whether a drop on the collider lands at expectedIndex of its parent: after a block (or a
    /// loop or if's bottom), or at index 0 for a panel's top and for the inside of a loop or if.
    /// </summary>
    public bool CheckIsCommandObjectPlacedAtCorrectPos(BoxCollider lastHitCollider, int selfChildIndex, int expectedIndex)
    {
        if (lastHitCollider == null)
        {
            return false;
        }

        int dropIndex = 0;
        LCActionBlocksAnswer hitBlock = lastHitCollider.GetComponent<LCActionBlocksAnswer>();
        if (hitBlock == null && lastHitCollider.transform.parent != null)
        {
            LCActionBlocksAnswer bottomOwner = lastHitCollider.transform.parent.GetComponent<LCActionBlocksAnswer>();
            if (bottomOwner != null)
            {
                dropIndex = bottomOwner.GetSelfCommandStructureChildIndex() + 1;
            }
        }
        else if (hitBlock != null && !CheckIsWithChildBlock(hitBlock))
        {
            dropIndex = hitBlock.GetSelfCommandStructureChildIndex() + 1;
        }

        // A block moved down within the same parent leaves a gap above the slot.
        if (selfChildIndex >= 0 && selfChildIndex < dropIndex)
        {
            dropIndex--;
        }
        return dropIndex == expectedIndex;
    }
    #endregion Hit colliders

    #region Structure
    public bool CheckIsPanelStructure(CommandStructureBase commandStructure)
    {
        return commandStructure is CommandPanelStructure;
    }

    public bool CheckIsWithChildBlock(LCActionBlocksAnswer block)
    {
        return block != null && block.GetComponent<IWithChildActionBlockAnswer>() != null;
    }

    public CommandPanelStructure GetCommandPanelStructureFromPanelType(CommandManagerDetails.PanelType panelType)
    {
        return panelStructureDict[panelType];
    }

    protected CommandManagerDetails.PanelType GetPanelTypeFromPanelStructure(CommandPanelStructure panelStructure)
    {
        foreach (KeyValuePair<CommandManagerDetails.PanelType, CommandPanelStructure> pair in panelStructureDict)
        {
            if (pair.Value == panelStructure)
            {
                return pair.Key;
            }
        }
        return CommandManagerDetails.PanelType.MainPanel;
    }

    protected MicroBehaviourEnum.Panel GetPanelInMicroBehaviorEquivalent(CommandManagerDetails.PanelType panelType)
    {
        switch (panelType)
        {
            case CommandManagerDetails.PanelType.FunctionOne:
                return MicroBehaviourEnum.Panel.Function1;
            case CommandManagerDetails.PanelType.FunctionTwo:
                return MicroBehaviourEnum.Panel.Function2;
            default:
                return MicroBehaviourEnum.Panel.Main;
        }
    }

    /// <summary>
    /// Moves the block into the structure at the parent and index, then shows it there. A block
    /// that was picked up from a panel counts as moved; any other one is new to the panels.
    /// </summary>
    public void ConfirmAddCommand(LCActionBlocksAnswer commandToAdd, CommandStructureBase addToParent, int addToChildIndex, bool isDisplay)
    {
        bool isOriginallyFromCommandPanel = cachedCommandToMove == commandToAdd || commandToAdd.GetCommandStructureParent() != null;
        int addedIndex = CommandStructureBase.TransferCommandStructure(commandToAdd, addToParent, addToChildIndex);
        ClearCommandCaching();

        if (isDisplay && addedIndex >= 0)
        {
            DisplayAddCommand(commandToAdd, addToParent, addedIndex, isOriginallyFromCommandPanel);
        }
    }

    /// <summary>
    /// Takes the block out of the structure and removes it from the screen, with the blocks that go
    /// with it.
    /// </summary>
    public void ConfirmRemoveCommand(LCActionBlocksAnswer commandToRemove)
    {
        bool isOriginallyFromCommandPanel = commandToRemove.GetCommandStructureParent() != null;
        List<LCActionBlocksAnswer> removedList = new List<LCActionBlocksAnswer>();

        if (isOriginallyFromCommandPanel)
        {
            foreach (CommandStructureBase removed in CommandStructureBase.RemoveCommandStructure(commandToRemove))
            {
                removedList.Add((LCActionBlocksAnswer)removed);
            }
        }

        if (!removedList.Contains(commandToRemove))
        {
            removedList.Insert(0, commandToRemove);
        }

        ClearCommandCaching();
        DisplayConfirmRemoveCommand(removedList, isOriginallyFromCommandPanel);
    }

    /// <summary>
    /// The block is picked up from its panel: it keeps its place in the structure until it is
    /// dropped, and the slot it came from is remembered.
    /// </summary>
    public void RemoveCommandWithCaching(LCActionBlocksAnswer commandToRemove)
    {
        cachedCommandToMove = commandToRemove;
        cachedCommandParent = commandToRemove.GetCommandStructureParent();
        cachedCommandChildIndex = commandToRemove.GetSelfCommandStructureChildIndex();

        DisplayRemoveCommandWithCaching(commandToRemove);
    }

    /// <summary>
    /// Puts the picked-up block back where it came from. Returns false when no block was cached.
    /// </summary>
    public bool ResetCommandFromCaching()
    {
        if (cachedCommandToMove == null || cachedCommandParent == null || cachedCommandChildIndex == -1)
        {
            ClearCommandCaching();
            return false;
        }

        ConfirmAddCommand(cachedCommandToMove, cachedCommandParent, cachedCommandChildIndex, true);
        return true;
    }

    private void ClearCommandCaching()
    {
        cachedCommandToMove = null;
        cachedCommandParent = null;
        cachedCommandChildIndex = -1;
    }

    public void SetWithChildBlockContainerOpen(bool isOpened, IWithContainerActionBlockAnswer container)
    {
        isWithChildBlockContainerOpened = isOpened;
        containerOpenedWithChildBlock = isOpened ? container : null;
    }

    public bool GetIsAnyCommandDragging()
    {
        return isAnyCommandDragging;
    }

    public void SetIsAnyCommandDragging(bool isDragging)
    {
        isAnyCommandDragging = isDragging;
    }
    #endregion Structure

    #region Limits and counts
    /// <summary>
    /// A limit of -1 means the panel takes any number of commands.
    /// </summary>
    public void SetCommandLimit(CommandManagerDetails.PanelType panelType, int limit = -1)
    {
        commandLimitDict[panelType] = limit;
    }

    protected int GetCommandLimit(CommandManagerDetails.PanelType panelType)
    {
        int limit;
        return commandLimitDict.TryGetValue(panelType, out limit) ? limit : -1;
    }

    protected void SetCurrentCommandCount(CommandManagerDetails.PanelType panelType, int count)
    {
        currentCommandCountDict[panelType] = count;
    }

    protected void ResetCurrentCommandCount()
    {
        currentCommandCountDict.Clear();
    }

    public int GetCurrentMainPanelCommandCount()
    {
        int count;
        return currentCommandCountDict.TryGetValue(CommandManagerDetails.PanelType.MainPanel, out count) ? count : 0;
    }

    /// <summary>
    /// True when the main panel holds more commands than its limit.
    /// </summary>
    protected bool CheckIfCurrentlyExceedCommandLimit()
    {
        int limit = GetCommandLimit(CommandManagerDetails.PanelType.MainPanel);
        return limit != -1 && GetCurrentMainPanelCommandCount() > limit;
    }
    #endregion Limits and counts
}
