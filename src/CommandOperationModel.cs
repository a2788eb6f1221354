/*
 * Turns the blocks in the main panel and the two function panels into a run of numbered steps, one
 * per call. WholeOperation keeps a stack of blocks being entered and a matching stack of panels,
 * so nested Loop and If bodies and function calls are walked into and climbed out of. Each
 * GetNextOperationStepDetails call first moves past the block it returned last time, then reports
 * the new top of the stack. Loop counters and both stacks persist between calls, so
 * ResetAndReadyOperation must run before replaying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommandOperationModel
{
    /// <summary>
    /// Holds the traversal state for one run. The constructor resets it, so a new instance can hand
    /// out its first step at once.
    /// </summary>
    public class WholeOperation
    {
        private PlayerCtrlBase playerCtrl;

        /// <summary>
        /// Iterations already granted to each finite loop block. An entry is added the first time a
        /// loop is checked and set back to 0 when the loop ends, so a loop entered again inside an
        /// outer loop counts from the start.
        /// </summary>
        private Dictionary<LCLoopActionBlock, int> loopCounterDict = new Dictionary<LCLoopActionBlock, int>();

        private Dictionary<CommandManagerDetails.PanelType, CommandPanelStructure> panelStructureDict;

        /// <summary>
        /// Set once the step stack drains. Until ResetAndReadyOperation clears it, it makes later
        /// calls return null and tells the end of a run apart from the empty stack at its start.
        /// </summary>
        private bool hasDoneAllOperation;

        private int stepOrderCounter;

        /// <summary>
        /// The top is the block returned most recently. Beneath it lie the enclosing Loop, If and
        /// function blocks that are still in progress.
        /// </summary>
        private Stack currentStepStack;

        /// <summary>
        /// Pushed only when a panel is entered and popped when the calling function block is left.
        /// Its top is therefore the panel of the current step.
        /// </summary>
        private Stack currentPanelStack;


        public WholeOperation(PlayerCtrlBase playerCtrl, Dictionary<CommandManagerDetails.PanelType, CommandPanelStructure> panelStructureDict)
        {
            this.playerCtrl = playerCtrl;
            this.panelStructureDict = panelStructureDict;
            ResetAndReadyOperation();
        }

        public int GetCommandCount(CommandManagerDetails.PanelType panel)
        {
            if (!panelStructureDict.ContainsKey(panel) || panelStructureDict[panel] == null)
            {
                return 0;
            }
            return panelStructureDict[panel].GetAllLevelChildCount();
        }

        #region ControlStep

        public PlayerCtrlBase GetPlayerCtrl()
        {
            return playerCtrl;
        }

        private void ResetStepOrderCounter()
        {
            stepOrderCounter = 0;
        }

        private void ResetAllLoopCounter()
        {
            loopCounterDict.Clear();
        }

        private void ResetLoopCounter(LCLoopActionBlock loopActionBlock)
        {
            if (loopCounterDict.ContainsKey(loopActionBlock))
            {
                loopCounterDict[loopActionBlock] = 0;
            }
        }

        public void ResetAndReadyOperation()
        {
            ResetStepOrderCounter();
            currentStepStack = new Stack();
            currentPanelStack = new Stack();
            ResetAllLoopCounter();
            hasDoneAllOperation = false;
        }

        /// <summary>
        /// The first call enters the main panel, and later calls treat the current top as executed.
        /// Loop, If and function blocks are themselves returned as steps before their children, and
        /// a Loop comes back again after each pass of its body, so stepOrder counts them too.
        /// </summary>
        public OperationStepDetails GetNextOperationStepDetails()
        {
            if (hasDoneAllOperation)
            {
                return null;
            }

            if (currentStepStack.Count == 0)
            {
                CheckToSwitchPanelAndPushStepStack(CommandManagerDetails.PanelType.MainPanel);
            }
            else
            {
                //now current step operation has done, therefore need to check next step and return it to outside
                CheckAndPopPushStepStack(false);
            }

            if (currentStepStack.Count == 0)
            {
                return null;
            }
            // The panel is taken from the panel stack, so a function block placed in the main
            // panel reports MainPanel, while the blocks inside the function report that function's
            // panel.
            OperationStepDetails operationStepDetails = new OperationStepDetails(stepOrderCounter, (LCActionBlocksAnswer)currentStepStack.Peek(), (CommandManagerDetails.PanelType)currentPanelStack.Peek());

            stepOrderCounter++;

            return operationStepDetails;
        }
        #endregion

        #region About StepStack

        /// <param name="isBackwardTracking">when current block track is done and condition like if fail, need to backward tracking</param>
        private void CheckAndPopPushStepStack(bool isBackwardTracking)
        {
            if (currentStepStack.Count == 0)
            {
                Debug.Log("All command operation has been done.");

                hasDoneAllOperation = true;
                // since current step stack is empty, TryDoNextStep will get null from GetNextOperationStepDetails(), then check false.
                return;
            }
            LCActionBlocksAnswer peeKowAssCallLCABA = (LCActionBlocksAnswer)currentStepStack.Peek();

            CommandDetails.CommandActions peeKowAssCallLCABACmd = peeKowAssCallLCABA.GetCommandAction();

            // Backward tracking means the block that was on top has finished or was skipped. A
            // Loop stays on top so the next call re-checks its counter. A function block is popped
            // together with its panel entry. Any other block, including an If, is replaced by its
            // next sibling.
            if (isBackwardTracking)
            {
                switch (peeKowAssCallLCABACmd)
                {
                    case CommandDetails.CommandActions.Loop:
                        return;

                    case CommandDetails.CommandActions.FunctionOne:
                    case CommandDetails.CommandActions.FunctionTwo:
                        CheckPushNextElementToStepStack(peeKowAssCallLCABA, true);
                        return;

                    default:
                        CheckPushNextElementToStepStack(peeKowAssCallLCABA, false);
                        return;
                }
            }

            switch (peeKowAssCallLCABACmd)
            {
                case CommandDetails.CommandActions.Loop:
                    if (CheckStillLoop(peeKowAssCallLCABA.GetComponent<LCLoopActionBlock>()))
                    {
                        CheckPushFirstChildToStepStack(peeKowAssCallLCABA);
                    }
                    else
                    {
                        CheckPushNextElementToStepStack(peeKowAssCallLCABA);
                    }
                    return;

                case CommandDetails.CommandActions.If:
                    if (CheckIfConditionTrue(peeKowAssCallLCABA.GetComponent<LCIfActionBlock>()))
                    {
                        CheckPushFirstChildToStepStack(peeKowAssCallLCABA);
                    }
                    else
                    {
                        // A false condition skips the body: backward tracking finds the If on top,
                        // pops it and moves on to its next sibling.
                        CheckAndPopPushStepStack(true);
                    }

                    return;
                case CommandDetails.CommandActions.FunctionOne:
   
                    // The function block stays on the stack under the first block of its panel.
                    // When that panel's blocks run out, backward tracking lands on this block,
                    // which then pops both stacks.
                    CheckToSwitchPanelAndPushStepStack(CommandManagerDetails.PanelType.FunctionOne);

                    return;

                case CommandDetails.CommandActions.FunctionTwo:
                    CheckToSwitchPanelAndPushStepStack(CommandManagerDetails.PanelType.FunctionTwo);

                    return;

                default:
                    CheckPushNextElementToStepStack(peeKowAssCallLCABA);
                    return;
            }
        }

        /// <summary>
        /// An empty Loop or If body triggers backward tracking at once. An If then moves on to its
        /// next sibling, and a Loop stays on top to be re-checked.
        /// </summary>
        private void CheckPushFirstChildToStepStack(LCActionBlocksAnswer currentElement)
        {
            LCActionBlocksAnswer nextElement = (LCActionBlocksAnswer)currentElement.GetFirstCommandStructureChild();
            if (nextElement == null)
            {
                //which means this CommandStructure has no child, so just pop it and check next one, which means this if and loop should works like nothing
                CheckAndPopPushStepStack(true);
            }
            else
            {
                currentStepStack.Push(nextElement);
            }
        }

        /// <summary>
        /// pop current and push next element
        /// </summary>
        private void CheckPushNextElementToStepStack(LCActionBlocksAnswer currentElement, bool isNeedToPopPanelStack = false)
        {
            currentStepStack.Pop();

            if (isNeedToPopPanelStack)
            {
                currentPanelStack.Pop();
            }

            CommandStructureBase parentElement = currentElement.GetCommandStructureParent();
            LCActionBlocksAnswer nextElement = (LCActionBlocksAnswer)parentElement.GetNextCommandStructureChild(currentElement);
            // Having no sibling means the parent's body is done, so control climbs to the new top:
            // a Loop is re-checked, an If or function block is stepped past, and an empty stack
            // ends the run.
            if (nextElement == null)
            {
                CheckAndPopPushStepStack(true);
            }
            else
            {
                currentStepStack.Push(nextElement);
            }
        }

        #endregion

        #region MoreDetailAboutOperation

        private bool CheckIfConditionTrue(LCIfActionBlock ifActionBlock)
        {
            return playerCtrl.CheckCurrentIfCondition(ifActionBlock.GetCurrentIfType());
        }

        /// <summary>
        /// Infinite loops always continue. With a count of 3, successive calls move the counter 0
        /// to 1, 1 to 2 and 2 to 3, each returning true. The fourth call finds 3 &gt; 3 false,
        /// resets the counter to 0 and returns false, so the body runs exactly three times.
        /// </summary>
        private bool CheckStillLoop(LCLoopActionBlock loopActionBlock)
        {
            if (loopActionBlock.GetIsCurrentlyLoopInfinitely())
            {
                return true;
            }

            //each time when step in to the loop completely, we can just check and it could be the initial
            if (!loopCounterDict.ContainsKey(loopActionBlock))
            {
                loopCounterDict.Add(loopActionBlock, 0);
            }

            if (loopActionBlock.GetLoopCount() > loopCounterDict[loopActionBlock])
            {
                loopCounterDict[loopActionBlock]++;
                return true;
            }

            ResetLoopCounter(loopActionBlock);

            return false;
        }

        private void CheckToSwitchPanelAndPushStepStack(CommandManagerDetails.PanelType switchToPanel)
        {
            CommandPanelStructure willSwitchToPanelStructure;

            if (switchToPanel == CommandManagerDetails.PanelType.MainPanel)
            {
                willSwitchToPanelStructure = panelStructureDict[CommandManagerDetails.PanelType.MainPanel];
            }
            else
            {
                // The missing panel's type is still pushed, so the backward tracking that follows
                // pops it together with the calling function block and the two stacks stay
                // matched.
                if (!panelStructureDict.ContainsKey(switchToPanel))
                {
                    Debug.LogError("otherPanelElementDict do not contain the panel (" + switchToPanel.ToString() + ") which it have been called. Please check.");
                    //why need to check here is because, 
                    //if backward tracking to the fuction element, then we can check if it will pop this element, but if not backword we do not know what will happened yet after this fail function while
                    //so even if debug.error, it will still back it to the original function and do backward tracking nextelement
                    currentPanelStack.Push(switchToPanel);
                    CheckAndPopPushStepStack(true);
                    return;
                }
                willSwitchToPanelStructure = panelStructureDict[switchToPanel];
            }

            LCActionBlocksAnswer firstChildOfNextPanel = null;
            if (willSwitchToPanelStructure != null)
            {
                firstChildOfNextPanel = (LCActionBlocksAnswer)willSwitchToPanelStructure.GetFirstCommandStructureChild();
            }
            
            // An empty or null panel is handled like a missing one. For the main panel, the
            // backward step finds an empty stack and ends the run.
            if (firstChildOfNextPanel == null)
            {
                Debug.Log("No element for this panel : " + switchToPanel.ToString());
                currentPanelStack.Push(switchToPanel);
                CheckAndPopPushStepStack(true);
                return;
            }

            currentStepStack.Push(firstChildOfNextPanel);
            currentPanelStack.Push(switchToPanel);
        }

        #endregion
    }

    /// <summary>
    /// sequence will by
    /// first time start by wholeStepCounter at 0
    /// then GetOperationStepDetails will return
    /// after execute it succeed, it will wholeStepCounterAdd=1
    /// so at next time the operationStepDetails.stepOrder will be 1, which means whatever count from 0, it will be exactly the same with what are done already by WholeOperation
    /// </summary>
    public class OperationStepDetails
    {
        public int stepOrder;

        public LCActionBlocksAnswer actionBlocksAnswer;

        public CommandManagerDetails.PanelType panel;

        public OperationStepDetails(int stepOrder, LCActionBlocksAnswer actionBlocksAnswer, CommandManagerDetails.PanelType panel)
        {
            this.stepOrder = stepOrder;
            this.actionBlocksAnswer = actionBlocksAnswer;
            this.panel = panel;
        }
    }
}
