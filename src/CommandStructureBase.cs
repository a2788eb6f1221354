/*
 * Keeps an ordered tree of command nodes, where each node stores its parent and an ordered list of
 * children. The static TransferCommandStructure and RemoveCommandStructure change the links and
 * keep both sides in step, so a moved or removed node leaves its old parent's list as its parent
 * pointer changes. Removing a node splices its children into its place instead of dropping them.
 * Depth helpers measure how deep a node sits and how deep its subtree goes, and
 * CheckIfExceedMaxLevel compares their sum against a limit of three.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public abstract class CommandStructureBase : MonoBehaviour
{
    /// <summary>
    /// Null for the root or for a node that was never attached.
    /// </summary>
    protected CommandStructureBase parent;
    protected List<CommandStructureBase> orderedChildList = new List<CommandStructureBase>();

    /// <summary>
    /// When false, removal leaves this node in place, though its children are still checked and
    /// removed.
    /// </summary>
    private bool isStructureRemovable = true;
    /// <summary>
    /// Decides whether a node with no children still counts as one level in GetSelfContainLevel.
    /// </summary>
    private bool isWithChildStructure = true;

    protected CommandStructureBase()
    {

    }

    protected void SetStructureRemovable(bool isRemovable)
    {
        isStructureRemovable = isRemovable;
    }

    protected void SetWithChildStructure(bool isWithChildStructure)
    {
        this.isWithChildStructure = isWithChildStructure;
    }

    /// <summary>
    /// List.Insert throws unless childOrderIndex is between 0 and Count.
    /// </summary>
    private void AddCommandStructureChild(CommandStructureBase child, int childOrderIndex)
    {
        orderedChildList.Insert(childOrderIndex, child);
    }

    private void RemoveCommandStructureChild(CommandStructureBase childToRemove)
    {
        if (orderedChildList.Contains(childToRemove))
        {
            orderedChildList.Remove(childToRemove);
        }
    }

    /// <summary>
    /// Empties this list only; the former children keep their parent pointer to this node.
    /// </summary>
    public void ClearChildStructure()
    {
        orderedChildList.Clear();
    }

    private void SetCommandStructureParent(CommandStructureBase parent)
    {
        this.parent = parent;
    }





    /// <summary>
    /// Transfer comandStructure to designated parent
    /// </summary>
    public static int TransferCommandStructure(CommandStructureBase commandToMove, CommandStructureBase moveToParent, int moveToChildIndexBaseOnNoTransferStatus = -1)
    {

        // Returns -1 on null input and otherwise the index at which the node was inserted.
        if (commandToMove == null)
        {
            Debug.LogError("commandToMove must not be null. Return.");
            return -1;
        }

        if (moveToParent == null)
        {
            Debug.LogError("moveToParent must not be null. Return.");
            return -1;
        }

        // The requested index refers to the list before the node is removed. For example, with
        // children [A,B,C], moving A to index 2 (meaning before C) becomes 1 after A leaves, so
        // the result is [B,A,C].
        int moveToChildIndex = moveToChildIndexBaseOnNoTransferStatus;
        CommandStructureBase orignalParent = commandToMove.GetCommandStructureParent();

        //in cases when user re-ordered this object without data transfered, we need to modify the desired transfered index if its parent is orginally moveToParent
        if (orignalParent != null)
        {
            if (orignalParent == moveToParent)
            {
                int currentObjectIndex = commandToMove.GetSelfCommandStructureChildIndex();

                //only need to modify index if originalIndex is before moveToChildIndexBaseOnNoTransferStatus
                if (currentObjectIndex < moveToChildIndexBaseOnNoTransferStatus)
                {
                    moveToChildIndex = moveToChildIndexBaseOnNoTransferStatus - 1;
                }
            }

            // Removing first means a move within the same parent never duplicates the node.
            orignalParent.RemoveCommandStructureChild(commandToMove);

        }

        //The original transferd index should be set as the end of child index when moveToChildIndexBaseOnNoTransferStatus is -1
        if (moveToChildIndexBaseOnNoTransferStatus == -1)
        {
            // The count is taken after removal, so appending within the same parent lands at the
            // true end.
            moveToChildIndex = moveToParent.GetCommandStructureChildList().Count;
        }

        // Any index other than -1 must fit the list as it is after removal, or Insert throws.
        moveToParent.AddCommandStructureChild(commandToMove, moveToChildIndex);
        commandToMove.SetCommandStructureParent(moveToParent);

        return moveToChildIndex;
    }

    /// <summary>
    /// remove commandStructure reference from its original parent
    /// </summary>
    public static List<CommandStructureBase> RemoveCommandStructure(CommandStructureBase commandToRemove)
    {

        // Returns null only for null input; otherwise it returns the nodes removed, which may be
        // an empty list.
        if (commandToRemove == null)
        {
            Debug.LogError("commandToRemove must not be null. Return.");
            return null;
        }

        List<CommandStructureBase> removedCommandStructureList = new List<CommandStructureBase>();

        RemoveCommandAndChildrenIfRemovable(commandToRemove, removedCommandStructureList);

        return removedCommandStructureList;
    }

    /// <summary>
    /// Recursive. For P[X[Y,Z]], removing X puts Y and Z at X's old index, giving P[Y,Z], and then
    /// recurses into Y and Z. The whole removable subtree is removed, and nodes that are not
    /// removable are lifted to the nearest surviving ancestor.
    /// </summary>
    private static void RemoveCommandAndChildrenIfRemovable(CommandStructureBase commandToRemove, List<CommandStructureBase> accumulateRemovedList)
    {

        CommandStructureBase parent = commandToRemove.GetCommandStructureParent();
        // A detached node or the root stops here, and its children are not visited.
        if (parent == null)
        {
            Debug.LogError("No parent to remove from. Return.");
            return;
        }

        // Copied because ClearChildStructure and the reparenting below change the live list.
        List<CommandStructureBase> childList = new List<CommandStructureBase>(commandToRemove.orderedChildList);
        int childIndex = commandToRemove.GetSelfCommandStructureChildIndex();

        if (commandToRemove.isStructureRemovable)
        {
            //remove commandToRemove from its parent
            parent.RemoveCommandStructureChild(commandToRemove);
            commandToRemove.ClearChildStructure();

            //transfer children to its original parent
            foreach (CommandStructureBase child in childList)
            {
                parent.AddCommandStructureChild(child, childIndex);
                child.SetCommandStructureParent(parent);
                childIndex++;
            }

            //Recording removed commandStructure
            accumulateRemovedList.Add(commandToRemove);

        }

        //check if child structure need to be removed
        foreach (CommandStructureBase commandStructure in childList)
        {
            RemoveCommandAndChildrenIfRemovable(commandStructure, accumulateRemovedList);
        }
    }

    public int GetSelfInLevel()
    {
        int currentLevel = 0;
        // Counts ancestors: the root is 0 and its direct children are 1.
        return TraceParentLevel(currentLevel);
    }



    /// <summary>
    /// Get the total containing level (it means how many children (counting children) are contained in this command body.
    /// e.g if this command body contians a condition command while the condition command does not contain any child command, then 
    /// it will return 2 (1 for the command body and 1 for the condition command)
    /// </summary>
    public int GetSelfContainLevel()
    {
        // A node with children counts 1 plus its deepest child. A leaf counts 1 if
        // isWithChildStructure is set and 0 otherwise. A body holding one such leaf gives 1 + 1 =
        // 2.
        int ownLevel = 0;
        int greatestChildLevel = 0;

        // plus 1 level if containing children
        if (orderedChildList != null && orderedChildList.Count > 0)
        {
            ownLevel += 1;

            foreach (var child in orderedChildList)
            {
                if (child.GetSelfContainLevel() > greatestChildLevel)
                {
                    greatestChildLevel = child.GetSelfContainLevel();
                }
            }
        }
        //if not containing child element, then we count 1 level to show that this command is a single child level element
        else if (isWithChildStructure)
        {
            ownLevel += 1;
        }

        return ownLevel + greatestChildLevel;
    }



    private int TraceParentLevel(int currentLevel)
    {
        // Walks up one parent per call, adding 1 each time until the root.
        if (parent != null)
        {
            currentLevel = currentLevel + 1;
            return parent.TraceParentLevel(currentLevel);
        }
        return currentLevel;
    }


    /// <summary>
    /// Check if the current command exceed the max command body level when it get transfered into its parent.
    /// </summary>
    /// <param name="targetParentInLevel"></param>
    public bool CheckIfExceedMaxLevel(int targetParentInLevel)
    {

        int currentCommandLevel = GetSelfContainLevel();

        // Example: a parent at level 1 and a node with contain level 2 give 1 + 1 + 2 = 4, which
        // exceeds 3. The same node under a level-0 parent gives 3 and is allowed.
        int totalResultingLevel = targetParentInLevel + 1;  //+1 because the body own 1 level;

        totalResultingLevel += currentCommandLevel;

        if (totalResultingLevel > 3)
        {
            return true;
        }
        return false;
    }

    public CommandStructureBase GetCommandStructureParent()
    {
        return parent;
    }

    public List<CommandStructureBase> GetCommandStructureChildList()
    {
        return orderedChildList;
    }

    /// <summary>
    /// Counts all descendants but not the node itself, so A[B[C]] gives 2.
    /// </summary>
    public int GetAllLevelChildCount()
    {
        if (orderedChildList == null)
        {
            return 0;
        }

        int childCount = orderedChildList.Count;
        foreach (CommandStructureBase child in orderedChildList)
        {
            childCount += child.GetAllLevelChildCount();
        }

        return childCount;
    }

    /// <summary>
    /// Returns -1 when there is no parent, or when the parent's list does not contain this node.
    /// </summary>
    public int GetSelfCommandStructureChildIndex()
    {
        if (parent == null)
        {
            return -1;
        }

        int childIndex = parent.orderedChildList.IndexOf(this);
        return childIndex;
    }

    public CommandStructureBase GetFirstCommandStructureChild()
    {
        if (orderedChildList == null || orderedChildList.Count == 0)
        {
            return null;
        }

        return orderedChildList[0];
    }

    /// <summary>
    /// Returns null both when currentChild is not in the list and when it is the last child; only
    /// the log tells the two apart.
    /// </summary>
    public CommandStructureBase GetNextCommandStructureChild(CommandStructureBase currentChild)
    {

        int currentIndex = orderedChildList.IndexOf(currentChild);

        if (currentIndex == -1)
        {
            Debug.LogError("Cannot find index by this CommandStructure. Please check.");
            return null;
        }

        if (currentIndex + 1 >= orderedChildList.Count)
        {
            Debug.Log("Currently is already the last child. Return null.");
            return null;
        }

        return orderedChildList[currentIndex + 1];
    }
}
