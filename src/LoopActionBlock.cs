/*
 * Controls the Loop block's repeat-count picker. The chosen count is shown as a number, or as ∞
 * for 999, stored in loopCount and logged. The picker list opens by moving under the command
 * manager's temporary container and closes by moving back. On several stages, tutorial checks
 * control both steps: the list may refuse to open, a selection other than the expected count is
 * ignored, and closing is blocked until the expected count is chosen. The two stage lock fields
 * link SetLoopCount and CloseLoopCounterPanel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static MicroBehaviourEnum;

public class LoopActionBlock : MonoBehaviour
{
    public GameObject loopItems;
    public GameObject loopChildParent;
    public Text loopNumber;

    public GameObject loopButtonsContainer;
    public GameObject loopButtonsContainerParent;
    public GameObject bottomLine;

    public Image loopNumberImage;
    public Sprite[] loopNumberContainerSprite;
    public GameObject loopNumberLock;
    public bool isLoopNumberLock;
    private bool needToAdjustContainer;

    /// <summary>
    /// Repeat count shown on the block. 999 stands for infinite, as GetLoopCountByTypeEnum and the
    /// ∞ label show.
    /// </summary>
    public int loopCount = 1;

    /// <summary>
    /// Both start true, which stops CloseLoopCounterPanel on stages 102 and 163 until SetLoopCount
    /// clears them. Opening the list on stage 102 at an early state sets the first one back to
    /// true.
    /// </summary>
    private bool levelOneStageEighteenLock = true;
    private bool levelTwoStageNineLock = true;

    /// <summary>
    /// 1 to 5 and 999 have their own types. Any other count, for example 7, is logged as
    /// LoopCountOne.
    /// </summary>
    public CommandManager.LoopTypeEnum GetLoopCountByTypeEnum(int loopCount)
    {
        switch (loopCount)
        {
            case 1:
                return CommandManager.LoopTypeEnum.LoopCountOne;
            case 2:
                return CommandManager.LoopTypeEnum.LoopCountTwo;
            case 3:
                return CommandManager.LoopTypeEnum.LoopCountThree;
            case 4:
                return CommandManager.LoopTypeEnum.LoopCountFour;
            case 5:
                return CommandManager.LoopTypeEnum.LoopCountFive;
            case 999:
                return CommandManager.LoopTypeEnum.LoopCountInfinity;
            default:
                return CommandManager.LoopTypeEnum.LoopCountOne;
        }
    }

    public void PresetLoopCount(int chosenLoopCount)
    {
        SetLoopCount(chosenLoopCount);
    }

    public void SetLoopCount(int chosenLoopCount)
    {
        // Tutorial Player Operation Start
        if (GameDataCtx.isShowTutorial)
        {
            // Level 007
            if (Singleton<AccountManager>.instance.ChosenStageId == 10)
            {
                // At tutorial state 4 on stage 10, only a count of 4 is accepted. Any other choice
                // returns before the label, count or list change. The state is advanced before the
                // close call below, which returns early while the state is 4.
                if (InGameTutorial.instance.GetTutorialState() == 4)
                {
                    if (chosenLoopCount != 4)
                    {
                        return;
                    }

                    // Tutorial Done
                    InGameTutorial.instance.AddTutorialState();
                    InGameTutorial.instance.Tut_1_07_02();
                }
            }

            // Level 017
            if (Singleton<AccountManager>.instance.ChosenStageId == 105)
            {
                // Same rule on stage 105: at state 7 only a count of 3 goes through.
                if (InGameTutorial.instance.GetTutorialState() == 7)
                {
                    if (chosenLoopCount != 3)
                    {
                        return;
                    }

                    // Tutorial Done
                    InGameTutorial.instance.AddTutorialState();
                    InGameTutorial.instance.Tut_2_05_02();
                }
            }

            if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
            {
                // On stage 102, only 4 is accepted at every tutorial state. Clearing
                // levelOneStageEighteenLock before the close call below is what lets the list
                // actually close.
                if (Singleton<AccountManager>.instance.ChosenStageId == 102)
                {
                    if (chosenLoopCount != 4)
                    {
                        return;
                    }

                    // Tutorial Done
                    InGameTutorial.instance.LevelEighteenTutorial();
                    CommandManager.instance.SetStartButton();
                    levelOneStageEighteenLock = false;
                }
            }

            if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 163)
                {
                    // On stage 163, up to state 3 only a count of 3 is accepted. Setting the state
                    // to 4 and clearing levelTwoStageNineLock both lift the close block in
                    // CloseLoopCounterPanel.
                    int stageState = InGameTutorial.instance.GetLevelTwoStageNineState();

                    if (stageState <= 3)
                    {
                        if (chosenLoopCount != 3)
                        {
                            return;
                        }
                        else
                        {
                            InGameTutorial.instance.SetLevelTwoStageNineState(4);
                            InGameTutorial.instance.LevelTwoStageNineTutorial();
                            levelTwoStageNineLock = false;
                        }
                    }
                }
            }
        }
        // Tutorial Player Operation End
        
        loopNumber.text = chosenLoopCount + "";

        if(chosenLoopCount == 999)
        {
            loopNumber.text = "∞";
        }
        loopCount = chosenLoopCount;

        // Closing comes before logging, so UnselectLoopIfList is recorded ahead of the chosen
        // count.
        CloseLoopCounterPanel();

        int tempPosition;
        tempPosition = CommandManager.instance.GetCurrentPositionInPanel(this.gameObject);

        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(this.GetLoopCountByTypeEnum(loopCount), CommandManager.instance.GetCurrentPanelInMicroBehaviorEquivalent(), tempPosition,
                                                                      CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
    }

    public void OpenLoopCounterPanel()
    {
        // Same gate as the If block: the list won't open while the count is locked or while
        // areCommandsRunning is false.
        if (isLoopNumberLock || CommandManager.instance.areCommandsRunning == false)
            return;

        int stageState;
        int loopIndex;
        
        // Tutorial Player Operation Start
        if (GameDataCtx.isShowTutorial)
        {
            // Level 007
            if (Singleton<AccountManager>.instance.ChosenStageId == 10)
            {
                if (InGameTutorial.instance.GetTutorialState() == 2)
                {
                    InGameTutorial.instance.AddTutorialState();
                    InGameTutorial.instance.Tut_1_07_02();
                }
            }
            // Level 017
            if (Singleton<AccountManager>.instance.ChosenStageId == 105)
            {
                // On stage 105 the list opens only from state 5 onward. At exactly 5, the state is
                // advanced before opening.
                if (InGameTutorial.instance.GetTutorialState() == 5)
                {
                    // Tutorial Done
                    InGameTutorial.instance.AddTutorialState();
                    InGameTutorial.instance.Tut_2_05_02();
                }
                else if (InGameTutorial.instance.GetTutorialState() < 5)
                {
                    return;
                }
            }

            if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 102)
                {
                    // Opening at state 1 or lower locks closing again and moves the stage-102
                    // tutorial to state 2. It stays locked until a count of 4 is chosen.
                    stageState = InGameTutorial.instance.GetLevelOneStageEighteenState();
                    
                    if (stageState <= 1)
                    {
                        levelOneStageEighteenLock = true;
                        
                        InGameTutorial.instance.SetLevelOneStageEighteenState(2);
                        InGameTutorial.instance.LevelEighteenTutorial();
                    }
                }
            }

            if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 163)
                {
                    stageState = InGameTutorial.instance.GetLevelTwoStageNineState();
                    
                    if (stageState < 5)
                    {
                        // Before state 5 on stage 163, only the loop block at sibling index 1 (the
                        // second child of its parent) may open its list.
                        loopIndex = this.transform.GetSiblingIndex();

                        if (loopIndex != 1)
                        {
                            print("dont open, force close for tutorial");
                            return;
                        }
                        
                        InGameTutorial.instance.SetLevelTwoStageNineState(2);
                        InGameTutorial.instance.LevelTwoStageNineTutorial();
                    }
                }
            }
        }
        // Tutorial Player Operation End
        
        loopButtonsContainer.SetActive(true);

        CommandManager.instance.loopContainerOpen = true;

        

        // Reparented with world position kept, so the list stays in place on screen while it sits
        // under the shared container.
        loopButtonsContainer.transform.SetParent(CommandManager.instance.tempLoopContainer.transform, true);

        Vector3 containerLocalPos = loopButtonsContainer.transform.localPosition;

        print("containerLocalPos :: " + containerLocalPos);

        // A list at or below y = -375 gets a top padding of -540. The flag lets
        // CloseLoopCounterPanel restore 105.
        if (containerLocalPos.y <= -375f)
        {
            loopButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = -540;
            needToAdjustContainer = true;
        }
        
        CommandManager.instance.tempLoopContainer.SetActive(true);

        // Records this block as the owner of the open list on the command manager.
        CommandManager.instance.TempLoopIfBlock = this.gameObject;

        int tempPosition;
        tempPosition = CommandManager.instance.GetCurrentPositionInPanel(this.gameObject);

        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(SpecialTarget.OpenLoopList, CommandManager.instance.GetCurrentPanelInMicroBehaviorEquivalent(), tempPosition,
                                                                      CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
    }

    public void CloseLoopCounterPanel()
    {
        // Tutorial Player Operation Start
        if (GameDataCtx.isShowTutorial)
        {
            // Level 007
            if (Singleton<AccountManager>.instance.ChosenStageId == 10)
            {
                if (InGameTutorial.instance.GetTutorialState() == 4)
                {
                    return;
                }
            }

            // Level 017
            if (Singleton<AccountManager>.instance.ChosenStageId == 105)
            {
                if (InGameTutorial.instance.GetTutorialState() == 7)
                {
                    return;
                }
            }

            if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 102)
                {
                    if (levelOneStageEighteenLock == true) 
                    {
                        return;    
                    }
                }
            }

            if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
            {
                if (Singleton<AccountManager>.instance.ChosenStageId == 163)
                {
                    int stageState = InGameTutorial.instance.GetLevelTwoStageNineState();

                    if (levelTwoStageNineLock == true && stageState < 4)
                    {
                        return;
                    }
                }
            }
        }
        // Tutorial Player Operation End
        
        loopButtonsContainer.SetActive(false);

        CommandManager.instance.loopContainerOpen = false;

        if (needToAdjustContainer)
        {
            loopButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = 105;
            needToAdjustContainer = false;
        }
        
        // Returns the list to its own parent with world position kept, then hides the shared
        // container.
        loopButtonsContainer.transform.SetParent(loopButtonsContainerParent.transform, true);
        CommandManager.instance.tempLoopContainer.SetActive(false);

        int tempPosition;
        tempPosition = CommandManager.instance.GetCurrentPositionInPanel(this.gameObject);

        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(SpecialTarget.UnselectLoopIfList, CommandManager.instance.GetCurrentPanelInMicroBehaviorEquivalent(), tempPosition,
                                                                      CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
    }

    /// <summary>
    /// The lock overlay and the isLoopNumberLock flag always match, and the flag is what blocks
    /// OpenLoopCounterPanel.
    /// </summary>
    public void SetIsLocked(bool _isLocked)
    {
        if (_isLocked == true)
        {
            loopNumberLock.SetActive(true);
        }
        else
        {
            loopNumberLock.SetActive(false);
        }
        isLoopNumberLock = _isLocked;
    }
}
