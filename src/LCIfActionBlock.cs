/*
 * Drives one condition block: it shows the chosen condition image, holds the child command blocks
 * nested under it, and runs the pop-up panel the player picks a condition from. InitIf must run
 * first, because it stores the command manager that every panel, position and log call goes
 * through, applies the lock and selects the first condition the stage allows. Opening the panel
 * moves the button container under the manager's shared temporary container and registers this
 * block as open. Picking a condition or closing reverses that. Each player action is logged with
 * the block's position and the answer JSON of the main panel and both function panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Manages the If Action Block (Block with corresponding child action blocks inside a condition)
/// </summary>

public class LCIfActionBlock : MonoBehaviour, IWithChildActionBlockAnswer, IWithContainerActionBlockAnswer
{
    #region If Action Block Properties
    /// <summary>
    /// Set only in InitIf, and every open, close and log path dereferences it, so InitIf has to run
    /// before any of them.
    /// </summary>
    private CommandManagerBase commandManager;
    
    public GameObject   ifItems;
    public GameObject   ifChildParent; // holder for the If Action Block child action blocks
    public Image        ifImage;        // Condition to be placed inside the if
    public GameObject   ifButtonsContainer;
    public GameObject   ifButtonsContainerParent;
    /// <summary>
    /// Indexed by condition number minus one, in the order GetConditionByTypeEnum uses:
    /// GoodCrystal, CanGoLeft, CanGoRight, CantGoForward.
    /// </summary>
    public Sprite[]     ifConditionImages; 
    public GameObject   bottomLine;
    public GameObject   ifConditionLock;
    /// <summary>
    /// SetIsLocked keeps this in step with the lock icon. While it is true, OpenConditionPanel
    /// returns before doing anything.
    /// </summary>
    public bool         isIfConditionLock;
    /// <summary>
    /// Set when OpenConditionPanel lifted the buttons through grid padding, so CloseContainerPanel
    /// knows to put the top padding back to 105.
    /// </summary>
    private bool        needToAdjustContainer;
    /// <summary>
    /// One button object per condition, matched by index to the entries of the conditions array
    /// passed to ShowCondition.
    /// </summary>
    public GameObject[] conditionsObject;

    [Space(5)][Header("Condition Texts")]
    public Text collectText;
    public Text leftOpenText;
    public Text rightOpenText;
    public Text cantForwardText;

    /// <summary>
    /// Starts as GoodCrystal, the same value GetConditionByTypeEnum falls back to, until
    /// SetCondition replaces it.
    /// </summary>
    CommandDetails.IfTypeEnum ifConditionEnum = CommandDetails.IfTypeEnum.GoodCrystal; 

    /// 
    /// Used to identity if the current inputted action 2 block in answers json is to be placed in this command block
    /// For JSON parsing
    /// 

    private bool isFirstConditionSet;
    #endregion


    #region Child Container - If Children Specific Functions
    public GameObject GetChildParent() {
        return ifChildParent;
    }

    /* GetCurrentChildCommandList -- Gets the current list of children in this If Action Block child action block
     * 
     * Returns: List<Transform> - List of transforms of children found in the child action block parent
     * 
     * Post: List containing all transforms of children found in child action block parent are returned
     */
    public List<Transform> GetCurrentChildCommandList() { 
        // The foreach over a Transform visits only its direct children, in sibling order, so
        // blocks nested inside a child block are not included.
        List<Transform> childList = new List<Transform>();
        foreach (Transform childTransform in ifChildParent.transform) {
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
        ifButtonsContainer.SetActive(false);
        // Drops this block's open-container registration with the command manager, the reverse of
        // the call in OpenConditionPanel.
        commandManager.SetWithChildBlockContainerOpen(false, this);

        // Undoes the upward shift from OpenConditionPanel and clears the flag, so the next open
        // starts from the normal padding of 105.
        if (needToAdjustContainer) {
            ifButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = 105;
            needToAdjustContainer = false;
        }

        // Reparenting keeps the world position; zeroing localPosition afterwards puts the buttons
        // back at their home parent's origin.
        ifButtonsContainer.transform.SetParent(ifButtonsContainerParent.transform, true);
        ifButtonsContainer.transform.localPosition = Vector3.zero;
        commandManager.GetTempLoopIfContainer().SetActive(false);

        // Only player-driven closes are logged. The preset path from InitIf passes false, so an
        // initial selection leaves no entry.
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
    public GameObject GetBottomLineIndicatorObject() {
        return bottomLine;
    }

    public BoxCollider bottomCollider;
    public BoxCollider GetBottomBoxCollider() {
        return bottomCollider;
    }
    #endregion


    #region Child Action Blocks Specific Functions
    public LCActionBlocksAnswer GetActionBlocksAnswerComponent() { // For JSON saving loading
        return GetComponent<LCActionBlocksAnswer>();
    }
    #endregion
    
    public CommandDetails.IfTypeEnum GetCurrentIfType() {
        return ifConditionEnum;
    }

    /// <summary>
    /// Maps the 1-based button number to a condition: 1 is GoodCrystal, 2 CanGoLeft, 3 CanGoRight
    /// and 4 CantGoForward. Any other number falls back to GoodCrystal.
    /// </summary>
    private CommandDetails.IfTypeEnum GetConditionByTypeEnum(int conditionNum) {
        switch (conditionNum) {
            case 1:
                return CommandDetails.IfTypeEnum.GoodCrystal;
            case 2:
                return CommandDetails.IfTypeEnum.CanGoLeft;
            case 3:
                return CommandDetails.IfTypeEnum.CanGoRight;
            case 4:
                return CommandDetails.IfTypeEnum.CantGoForward;
            default:
                return CommandDetails.IfTypeEnum.GoodCrystal;
        }
    }

    #region If Functions
    /// <summary>
    /// The manager is stored before PresetCondition because selecting the first visible condition
    /// closes the panel through it. Passing false keeps that initial selection out of the behaviour
    /// log.
    /// </summary>
    public void InitIf(bool isIfConditionLock, JSONArray conditionsArray, CommandManagerBase commandManager) {
        this.commandManager = commandManager;

        SetIsLocked(isIfConditionLock);
        PresetCondition(conditionsArray, false);
        SetConditionTexts();
    }

    private void SetConditionTexts()
    {
        // Pairs each condition label with its language key and hands the whole set to the language
        // manager in one call.
        Dictionary<Text, string> conditionTextInfoList = new Dictionary<Text, string>();

        conditionTextInfoList.Add(collectText, "GOOD_CRYSTAL");
        conditionTextInfoList.Add(leftOpenText, "CAN_GO_LEFT");
        conditionTextInfoList.Add(rightOpenText, "CAN_GO_RIGHT");
        conditionTextInfoList.Add(cantForwardText, "CANT_GO_FORWARD");

        Singleton<LanguageManager>.instance.SetWord(conditionTextInfoList, null, false);
    }


    /// <summary>
    /// Entry point for the condition buttons. The number is 1-based, so 3 selects CanGoRight and
    /// the sprite at ifConditionImages[2].
    /// </summary>
    public void SetCondition(int chosenConditionEnum) {
        SetCondition(chosenConditionEnum, true);
    }

    /// <summary>
    /// Stores the condition and sprite, then closes the panel. A click therefore writes two log
    /// entries in order: the unselect from CloseContainerPanel, then the chosen condition with the
    /// block's position.
    /// </summary>
    private void SetCondition(int chosenConditionEnum, bool isCalledByClick) {
        ifConditionEnum = GetConditionByTypeEnum(chosenConditionEnum);
        ifImage.sprite = ifConditionImages[chosenConditionEnum - 1];

        CloseContainerPanel(isCalledByClick);

        if (isCalledByClick) {
            int commandPosition = commandManager.GetCurrentPositionInPanel(gameObject);
            Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(GetConditionByTypeEnum(chosenConditionEnum),
                                                                        commandManager.GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                        commandPosition,
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                        commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
        }
    }

    /// <summary>
    /// Thin wrapper over ShowCondition; InitIf calls it with isCalledByClick false.
    /// </summary>
    public void PresetCondition(JSONArray conditionsArray, bool isCalledByClick) {
        ShowCondition(conditionsArray, isCalledByClick);
    }

    /// <summary>
    /// Shows or hides each condition button from its isShow flag. Only the first visible one
    /// becomes the block's condition, and only once per block, because isFirstConditionSet stays
    /// true afterwards and later calls just change visibility. Example: flags false, true, true
    /// select condition 2, CanGoLeft. The array may not have more entries than conditionsObject.
    /// </summary>
    public void ShowCondition(JSONArray conditionsArray, bool isCalledByClick = true) {
        for (int i = 0; i < conditionsArray.Count; i++) {
            JSONNode values = conditionsArray[i];
            conditionsObject[i].SetActive(values["isShow"].AsBool);

            if (values["isShow"].AsBool && !isFirstConditionSet) {
                SetCondition(i + 1, isCalledByClick);
                isFirstConditionSet = true;
            }
        }
    }

    /* OpenConditionPanel -- Opens panel to select a condition for this block
     * 
     * Post: - the panel for picking a condition is opened and all adjustments to the panel positioning is changed
     *       - Indicator in comman manager is set for this loop if condition block
     */
    public void OpenConditionPanel() {
        print("clicked ::: isifconditionlock :::" + isIfConditionLock);

        // Locked blocks, and blocks whose program is currently running, never open the panel.
        if (isIfConditionLock || CodingGameManagerBase.Instance.GetIsRunningInControlPlayersCommands())
            return;

        // The tutorial hooks below only advance or show tutorial steps; none of them stops the
        // panel from opening.
        if (GameDataCtx.isShowTutorial) {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
                // Stage 81 reacts only at tutorial state 1: AddTutorialState runs first, then
                // Tut_1_08_03.
                if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) { // Stage 08-03
                    if (Singleton<AccountManager>.instance.ChosenStageId == 81 &&
                        LCInGameTutorial.instance.GetTutorialState() == 1) {
                            LCInGameTutorial.instance.AddTutorialState();
                            LCInGameTutorial.instance.Tut_1_08_03();
                    }

                }
                else if (Singleton<AccountManager>.instance.ChosenLevelKey == 3 && 
                    Singleton<AccountManager>.instance.ChosenStageId == 184 &&
                    LCInGameTutorial.instance.GetTutorialState() == 2) {
                        // Stage 184 at tutorial state 2 shows its step and logs the tip. The state
                        // is not changed here, so every open at state 2 repeats both.
                        LCInGameTutorial.instance.Tut_3_04_03();
                        Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30403_Tip01_IF, true);
                } 
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.BRIBETRA) {
                // In BRIBETRA the same stage is matched under level key 2 instead of 3, and no
                // tutorial log is written.
                if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && 
                    Singleton<AccountManager>.instance.ChosenStageId == 184 &&
                    LCInGameTutorial.instance.GetTutorialState() == 2) {
                        LCInGameTutorial.instance.Tut_3_04_03();
                } 
            }
        }

        ifButtonsContainer.SetActive(true);

        commandManager.SetWithChildBlockContainerOpen(true, this);
        // Reparenting with world position kept leaves the buttons where they were on screen, but
        // they now belong to the shared temporary container.
        ifButtonsContainer.transform.SetParent(commandManager.GetTempLoopIfContainer().transform, true);

        // localPosition is now relative to the temporary container. A block placed low, for
        // example at y = -400, meets the -375 limit, so the top padding becomes -365 to move the
        // grid up, and the flag marks it for restoring on close.
        if (ifButtonsContainer.transform.localPosition.y <= -375) {
            ifButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = -365;
            needToAdjustContainer = true;
        }
        
        // The temporary container is switched on only after positioning; CloseContainerPanel
        // switches it off again.
        commandManager.GetTempLoopIfContainer().SetActive(true);

        int commandPosition = commandManager.GetCurrentPositionInPanel(gameObject);
        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(MicroBehaviourEnum.SpecialTarget.OpenIfList,
                                                                    commandManager.GetCurrentPanelInMicroBehaviorEquivalent(),
                                                                    commandPosition,
                                                                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.MainPanel),
                                                                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionOne),
                                                                    commandManager.GetAnswerJson(CommandManagerDetails.PanelType.FunctionTwo));
    }

    /// <summary>
    /// The lock icon is active exactly when the lock is on, and isIfConditionLock is updated to
    /// match.
    /// </summary>
    public void SetIsLocked(bool _isIfConditionLock) {
        if (_isIfConditionLock) {
            ifConditionLock.SetActive(true);
        }
        else {
            ifConditionLock.SetActive(false);
        }

        isIfConditionLock = _isIfConditionLock;
    }
    #endregion
    
}
