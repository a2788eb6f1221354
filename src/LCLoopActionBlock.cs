/*
 * Drives one loop block: it shows the repeat count, holds the child command blocks nested inside
 * it, and runs the pop-up panel of count buttons. InitLoop must run first, because it stores the
 * command manager used by every panel, position and log call, then sets the starting count and the
 * lock. Opening moves the button container under the manager's shared temporary container and
 * registers this block as open, and choosing a count stores it and closes the panel. During
 * certain tutorial stages, choosing and closing are both gated, so the player can leave the panel
 * only by picking the count the tutorial expects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Manages the Loop Action Block (Looping blocks with corresponding child action blocks within)
/// </summary>

public class LCLoopActionBlock : MonoBehaviour, IWithChildActionBlockAnswer, IWithContainerActionBlockAnswer
{
    #region Loop Action Block Properties
    /// <summary>
    /// Set only in InitLoop, before SetLoopCount, because that call closes the panel through the
    /// manager and may call SetStartButton on it.
    /// </summary>
    private CommandManagerBase commandManager;

    public GameObject loopChildParent; // holder for the Loop Action Block child action blocks
    public Text loopNumber; // The loop count must show the number of loops only (e.g. 3, 4, etc.)
    public GameObject loopButtonsContainer; // The container for all buttons (1 - ∞)
    public GameObject loopButtonsContainerParent;

    public GameObject bottomLine;

    public Image loopNumberImage; // Image for the container
    public GameObject loopNumberLock;
    /// <summary>
    /// SetIsLocked keeps this in step with the lock icon. While it is true, OpenLoopCounterPanel
    /// returns immediately.
    /// </summary>
    private bool isLoopNumberLock;
    /// <summary>
    /// Starts at 1. A count of 999 maps to LoopCountInfinity and shows as ∞. Counts outside 1 to 5
    /// and 999 are still stored as given, but map to LoopCountOne.
    /// </summary>
    private int loopCount = 1;
    public BoxCollider bottomCollider;
    /// <summary>
    /// Gate for BRIBETRA level 1 stage 102. While it is true, CloseContainerPanel refuses to close.
    /// Choosing 4 clears it, and opening at stage state 1 or below sets it again.
    /// </summary>
    bool levelOneStageEighteenLock = true;
    /// <summary>
    /// Gate for BRIBETRA level 2 stage 163. While it is true and the stage state is below 4, closing
    /// is refused. Choosing 3 clears it, and no code here sets it back to true.
    /// </summary>
    bool levelTwoStageNineLock = true;

    /// <summary>
    /// Records that OpenLoopCounterPanel shifted the buttons through padding, so close can restore
    /// the top padding of 105.
    /// </summary>
    private bool needToAdjustContainer;
    #endregion

    #region Child Container - Loop Children Specific Functions
    public GameObject GetChildParent() {
        return loopChildParent;
    }

    /* GetCurrentChildCommandList -- Gets the current list of children in this Loop Action Block child action block
     * 
     * Returns: List<Transform> - List of transforms of children found in the child action block parent
     * 
     * Post: List containing all transforms of children found in child action block parent are returned
     */
    public List<Transform> GetCurrentChildCommandList() {
        List<Transform> childList = new List<Transform>();
        // Only direct children are visited, in sibling order; blocks nested deeper are not
        // included.
        foreach (Transform childTransform in loopChildParent.transform) {
            childList.Add(childTransform);
        }
        return childList;
    }

    /* CloseContainerPanel -- Close container buttons
     * 
     * Pre: Container must be open
     * Post: All variables regarding container are disabled
     */
    public void CloseContainerPanel(bool isClosedByClick = true)
    {
        // Each tutorial return leaves the panel open, so a step that wants a specific count cannot
        // be skipped by closing. These checks also apply to the close made by SetLoopCount, which
        // changes the tutorial state or clears the lock first so a correct pick gets through.
        if (GameDataCtx.isShowTutorial) {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
                if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer) {
                    // Explorer stage 299 at state 4: SetLoopCount reaches its close only with a
                    // count of 4, and only after AddTutorialState.
                    if (Singleton<AccountManager>.instance.ChosenStageId == 299 &&
                        LCInGameTutorial.instance.GetTutorialState() == 4) {
                            return;
                    }

                }
                else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion) {
                    if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) { // Stage 07-02
                        // FullVersion level 1 stage 10 at state 4 follows the same rule as stage
                        // 299: only a count of 4 leads on to the close.
                        if (Singleton<AccountManager>.instance.ChosenStageId == 10 &&
                            LCInGameTutorial.instance.GetTutorialState() == 4) {
                                return;
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && 
                        Singleton<AccountManager>.instance.ChosenStageId == 105 &&
                        LCInGameTutorial.instance.GetTutorialState() == 7) {
                            return;
                    } 
                }
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.BRIBETRA) {
                if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) {
                    if (Singleton<AccountManager>.instance.ChosenStageId == 102) {
                        // This stage ignores the tutorial state; the flag alone decides, and
                        // choosing 4 in SetLoopCount clears it before closing.
                        if (levelOneStageEighteenLock == true) { 
                            return;
                        }
                    }

                    else if (Singleton<AccountManager>.instance.ChosenStageId == 105 && // Spring Tutorial Stage 2B
                            LCInGameTutorial.instance.GetTutorialState() == 7) {
                        return;
                    }
                }

                else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 &&
                        Singleton<AccountManager>.instance.ChosenStageId == 163 &&
                        levelTwoStageNineLock == true &&
                        LCInGameTutorial.instance.GetLevelTwoStageNineState() < 4) {
                    return;
                } 
            }
        }

        loopButtonsContainer.SetActive(false);
        // Drops this block's open-container registration with the command manager, the reverse of
        // the call in OpenLoopCounterPanel.
        commandManager.SetWithChildBlockContainerOpen(false, this);

        // Undoes the upward shift from OpenLoopCounterPanel and clears the flag.
        if (needToAdjustContainer) {
            loopButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = 105;
            needToAdjustContainer = false;
        }

        loopButtonsContainer.transform.SetParent(loopButtonsContainerParent.transform, true);
        
        // Switches off the shared temporary container that OpenLoopCounterPanel switched on.
        commandManager.GetTempLoopIfContainer().SetActive(false);

        // Only player-driven closes are logged; the call from InitLoop passes false.
        if (isClosedByClick) {
            int commandPosition = commandManager.GetCurrentPositionInPanel(gameObject);
            Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(MicroBehaviourEnum.SpecialTarget.UnselectLoopIfList,
                                                                        commandManager.GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                        commandPosition,
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
        }
    }
    #endregion

    #region Bottom Line Indicator
    public GameObject GetBottomLineIndicatorObject() { // For Bottom Line drag and drop of command strips
        return bottomLine;
    }

    public BoxCollider GetBottomBoxCollider() { // For Bottom Line drag and drop of command strips
        return bottomCollider;
    }
    #endregion

    #region Child Action Blocks Specific Functions
    public LCActionBlocksAnswer GetActionBlocksAnswerComponent() { // For JSON saving loading
        return GetComponent<LCActionBlocksAnswer>();
    }

    public int GetLoopCount() {
        return loopCount;
    }

    /// <summary>
    /// True only for a count of 999, the one value mapped to LoopCountInfinity.
    /// </summary>
    public bool GetIsCurrentlyLoopInfinitely() {
        if (GetLoopCountByTypeEnum(GetLoopCount()) == CommandDetails.LoopTypeEnum.LoopCountInfinity)
            return true;

        return false;
    }

    /// <summary>
    /// Counts 1 to 5 map directly and 999 maps to infinity. Anything else, such as 0 or 6, falls
    /// back to LoopCountOne.
    /// </summary>
    public CommandDetails.LoopTypeEnum GetLoopCountByTypeEnum(int loopCount) {
        switch (loopCount) {
            case 1:
                return CommandDetails.LoopTypeEnum.LoopCountOne;
            case 2:
                return CommandDetails.LoopTypeEnum.LoopCountTwo;
            case 3:
                return CommandDetails.LoopTypeEnum.LoopCountThree;
            case 4:
                return CommandDetails.LoopTypeEnum.LoopCountFour;
            case 5:
                return CommandDetails.LoopTypeEnum.LoopCountFive;
            case 999: 
                return CommandDetails.LoopTypeEnum.LoopCountInfinity;
            default:
                return CommandDetails.LoopTypeEnum.LoopCountOne;
        }
    }

    /// <summary>
    /// SetLoopCount runs with isCalledByClick false, so the starting count is not logged. Its
    /// tutorial checks still apply to this call, so a starting count they reject leaves loopCount
    /// and the text as they were.
    /// </summary>
    public void InitLoop(int chosenLoopCount, bool setIsLocked, CommandManagerBase commandManager) {
        this.commandManager = commandManager;
        SetLoopCount(chosenLoopCount, false);
        SetIsLocked(setIsLocked);
    }
    #endregion

    #region Loop Functions
    /// <summary>
    /// Entry point for the count buttons. The value is the count itself, with 999 meaning forever.
    /// </summary>
    public void SetLoopCount(int chosenLoopCount) {
        SetLoopCount(chosenLoopCount, true);
    }

    private void SetLoopCount(int chosenLoopCount, bool isCalledByClick) {
        // At the listed stages and states, a count other than the expected one returns before
        // anything changes, leaving loopCount, the text and the open panel as they were. A
        // matching count runs its tutorial calls and then falls through to store the count.
        if (GameDataCtx.isShowTutorial) {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
                if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer) {
                    // Explorer stage 299 at state 4 accepts only 4; a match calls
                    // AddTutorialState, then Tut_1_07_02.
                    if (Singleton<AccountManager>.instance.ChosenStageId == 299) { // Stage 07-02
                        if (LCInGameTutorial.instance.GetTutorialState() == 4) {
                            if (chosenLoopCount != 4)
                                return;
                            
                            LCInGameTutorial.instance.AddTutorialState();
                            LCInGameTutorial.instance.Tut_1_07_02();
                        }
                    }

                }
                else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion) {
                     if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) { // Stage 07-02
                        if (Singleton<AccountManager>.instance.ChosenStageId == 10 &&
                            LCInGameTutorial.instance.GetTutorialState() == 4) {
                                if (chosenLoopCount != 4) 
                                    return;
                                
                                LCInGameTutorial.instance.AddTutorialState();
                                LCInGameTutorial.instance.Tut_1_07_02();
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && 
                        Singleton<AccountManager>.instance.ChosenStageId == 105 &&
                        LCInGameTutorial.instance.GetTutorialState() == 7) {
                            // Example: picking 2 here returns at once. Picking 3 runs
                            // AddTutorialState and Tut_2_05_02, then the text becomes "3" and the
                            // panel closes.
                            if (chosenLoopCount != 3)
                                return;

                            LCInGameTutorial.instance.AddTutorialState();
                            LCInGameTutorial.instance.Tut_2_05_02(); 
                    }  
                }
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.BRIBETRA) {
                if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) {
                    // Accepts only 4, whatever the tutorial state. A match shows the tutorial
                    // step, calls SetStartButton(false) on the manager and clears
                    // levelOneStageEighteenLock so the close below is allowed.
                    if (Singleton<AccountManager>.instance.ChosenStageId == 102) { // Level 1 Stage 18
                        if (chosenLoopCount != 4)
                            return;

                        LCInGameTutorial.instance.LevelEighteenTutorial();
                        commandManager.SetStartButton(false);
                        levelOneStageEighteenLock = false;
                    }

                    else if (Singleton<AccountManager>.instance.ChosenStageId == 105 && // Spring Tutorial Stage 2B
                            LCInGameTutorial.instance.GetTutorialState() == 7) {
                        if (chosenLoopCount != 3)
                            return;

                        LCInGameTutorial.instance.AddTutorialState();
                        LCInGameTutorial.instance.Tut_2_05_02();
                    }
                }

                else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2) {
                    if (Singleton<AccountManager>.instance.ChosenStageId == 163 ) { // Level 2 Stage 9
                        int levelTwoStageNineState = LCInGameTutorial.instance.GetLevelTwoStageNineState();
                        
                        // At stage state 3 or below, only 3 is accepted. A match sets the state to
                        // 4 and clears levelTwoStageNineLock, the two values CloseContainerPanel
                        // checks, so the close below goes through.
                        if (levelTwoStageNineState <= 3) {
                            if (chosenLoopCount != 3)
                                return;

                            LCInGameTutorial.instance.SetLevelTwoStageNineState(4);
                            LCInGameTutorial.instance.LevelTwoStageNineTutorial();
                            levelTwoStageNineLock = false;
                        }
                    }
                }
            }
        }

        // The digits are written first; 999 is then replaced by ∞.
        loopNumber.text = chosenLoopCount + "";

        if (chosenLoopCount == 999) {
            loopNumber.text = "∞";
        }

        // Stored before the click log, which reads it through GetLoopCountByTypeEnum.
        loopCount = chosenLoopCount;

        CloseContainerPanel(isCalledByClick);

        // A click writes two entries in order: the unselect from CloseContainerPanel, then the
        // chosen count's type with the block's position.
        if (isCalledByClick) {
            int commandPosition = commandManager.GetCurrentPositionInPanel(gameObject);
            Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(GetLoopCountByTypeEnum(loopCount),
                                                                        commandManager.GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                        commandPosition,
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
        }
    }

    /* OpenLoopCounterPanel -- Opens panel that provides 4 loop options and 1 forever option
     * 
     * Post: - the panel for picking a loop amount is opened and all adjustments to the panel positioning is changed
     *       - Indicator in comman manager is set for this loop if condition block
     * 
     */
    public void OpenLoopCounterPanel() {
        // Locked blocks, and blocks whose program is running, never open the panel.
        if (isLoopNumberLock || CodingGameManagerBase.Instance.GetIsRunningInControlPlayersCommands())
            return;

        // Some tutorial checks advance a step and let the panel open. Others return, so the panel
        // stays shut until the tutorial reaches the right state.
        if (GameDataCtx.isShowTutorial) {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
                if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer) {
                    // At state 2 the tutorial advances and the panel opens. Any other state opens
                    // the panel only once the tutorial flow is completed.
                    if (Singleton<AccountManager>.instance.ChosenStageId == 299) { // Stage 07-02
                        if (LCInGameTutorial.instance.GetTutorialState() == 2) {
                            LCInGameTutorial.instance.AddTutorialState();
                            LCInGameTutorial.instance.Tut_1_07_02();
                        }
                        else if (!LCInGameTutorial.instance.GetIsTutorialFlowCompleted()) {
                            return;
                        }
                    }
                }
                else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion) {
                    if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) {
                        // Same rule as Explorer stage 299: state 2 advances and opens, and other
                        // states wait for the completed flow.
                        if (Singleton<AccountManager>.instance.ChosenStageId == 10) { // Stage 07-02
                            if (LCInGameTutorial.instance.GetTutorialState() == 2) {
                                LCInGameTutorial.instance.AddTutorialState();
                                LCInGameTutorial.instance.Tut_1_07_02();
                            }
                            else if (!LCInGameTutorial.instance.GetIsTutorialFlowCompleted()) {
                                return;
                            }
                        }
                    }
                    else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && 
                        Singleton<AccountManager>.instance.ChosenStageId == 105) { // Spring Tutorial Stage 2B
                            // State 5 advances and opens, states below 5 keep the panel shut, and
                            // later states open with no tutorial calls.
                            if (LCInGameTutorial.instance.GetTutorialState() == 5) {
                                LCInGameTutorial.instance.AddTutorialState();
                                LCInGameTutorial.instance.Tut_2_05_02();
                            }
                            else if (LCInGameTutorial.instance.GetTutorialState() < 5) {
                                return;
                            }
                    }
                }
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.BRIBETRA) {
                if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) {
                    if (Singleton<AccountManager>.instance.ChosenStageId == 102) { // Level 1 Stage 18
                        // This stage never blocks the open. At stage state 1 or below it sets
                        // levelOneStageEighteenLock again, moves the state to 2 and shows the
                        // step, so the next close is refused until 4 is chosen.
                        if (LCInGameTutorial.instance.GetLevelOneStageEighteenState() <= 1) {
                            levelOneStageEighteenLock = true;
                            LCInGameTutorial.instance.SetLevelOneStageEighteenState(2);
                            LCInGameTutorial.instance.LevelEighteenTutorial();
                        }
                    }

                    else if (Singleton<AccountManager>.instance.ChosenStageId == 105) { // Spring Tutorial Stage 2B
                        if (LCInGameTutorial.instance.GetTutorialState() == 5) {
                            LCInGameTutorial.instance.AddTutorialState();
                            LCInGameTutorial.instance.Tut_2_05_02();
                        }
                        else if (LCInGameTutorial.instance.GetTutorialState() < 5) {
                            return;
                        }
                    }
                }
                else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2) {
                    if (Singleton<AccountManager>.instance.ChosenStageId == 163 ) { // Level 2 Stage 9
                        int levelTwoStageNineState = LCInGameTutorial.instance.GetLevelTwoStageNineState();
                        
                        // Before state 5, only the block at sibling index 1 may open, and opening
                        // sets the state to 2. Example: a loop block at index 0 returns here and
                        // its panel stays shut.
                        if (levelTwoStageNineState < 5) {
                            int siblingIdx = transform.GetSiblingIndex();
                            if (siblingIdx != 1) {
                                print("dont open, force close for tutorial");
                                return;
                            }

                            LCInGameTutorial.instance.SetLevelTwoStageNineState(2);
                            LCInGameTutorial.instance.LevelTwoStageNineTutorial();
                        }
                    }
                }
            }
        }
        
        loopButtonsContainer.SetActive(true);

        commandManager.SetWithChildBlockContainerOpen(true, this);
        // Reparenting with world position kept leaves the buttons where they were on screen, now
        // under the shared temporary container.
        loopButtonsContainer.transform.SetParent(commandManager.GetTempLoopIfContainer().transform, true);

        Vector3 containerLocalPos = loopButtonsContainer.transform.localPosition;
        print("containerLocalPos :: " + containerLocalPos);
        // localPosition is now relative to the temporary container. At y = -400, for example, the
        // -375 limit is met, so the top padding becomes -540 to lift the grid, and the flag asks
        // close to restore it.
        if (containerLocalPos.y <= -375) {
            loopButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = -540;
            needToAdjustContainer = true;
        }
        
        commandManager.GetTempLoopIfContainer().SetActive(true);

        // Every successful open is logged, while close logs only on clicks.
        int commandPosition = commandManager.GetCurrentPositionInPanel(gameObject);
        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(MicroBehaviourEnum.SpecialTarget.OpenLoopList,
                                                                    commandManager.GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                    commandPosition,
                                                                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
    }
    
    /// <summary>
    /// The lock icon's active state and isLoopNumberLock always change together.
    /// </summary>
    public void SetIsLocked(bool _isLocked) {
        loopNumberLock.SetActive(_isLocked);
        isLoopNumberLock = _isLocked;
    }
    #endregion
}
