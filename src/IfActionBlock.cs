/*
 * Controls the If block's condition picker. It shows only the conditions a stage allows, stores
 * the chosen condition as a 1-based number, and opens and closes the picker list by moving it
 * under the command manager's temporary container. Stage-specific tutorial steps run when the list
 * opens. Every open, close and selection is logged to MicroBehaviourManager together with the
 * answer JSON of all three panels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using static MicroBehaviourEnum;

public class IfActionBlock : MonoBehaviour
{
    public GameObject ifItems;
    public GameObject ifChildParent;
    public Image ifImage;
    public GameObject ifButtonsContainer;
    public GameObject ifButtonsContainerParent;
    public Sprite[] ifConditionImages;
    public GameObject bottomLine;

    public Image ifConditionImage;
    public Sprite[] ifConditionContainerSprite;
    public GameObject ifConditionLock;
    public bool isIfConditionLock;
    private bool needToAdjustContainer;
    public bool[] conditionShow = new bool[] { true, true, true, true };
    public GameObject[] conditionsObject;

    private bool isFirstConditionSet = false;

    [HideInInspector]
    public int ifConditionEnum = 1;

    /// <summary>
    /// 1 to 4 map to the four conditions. Any other number, including 0, falls back to GoodCrystal,
    /// for example in the log.
    /// </summary>
    public CommandManager.IfTypeEnum GetConditionByTypeEnum(int conditionNum)
    {
        switch (conditionNum)
        {
            case 1:
                return CommandManager.IfTypeEnum.GoodCrystal;
            case 2:
                return CommandManager.IfTypeEnum.CanGoLeft;
            case 3:
                return CommandManager.IfTypeEnum.CanGoRight;
            case 4:
                return CommandManager.IfTypeEnum.CantGoForward;
            default:
                return CommandManager.IfTypeEnum.GoodCrystal;
        }
    }

    /// <summary>
    /// Valid values run from 1 to the length of ifConditionImages, since the sprite is read at
    /// chosenConditionEnum - 1. Closing the list first logs UnselectLoopIfList, then the chosen
    /// condition is logged, so each selection writes two entries in that order.
    /// </summary>
    public void SetCondition(int chosenConditionEnum)
    {
        ifConditionEnum = chosenConditionEnum;
        ifImage.sprite = ifConditionImages[chosenConditionEnum - 1];

        // Record
        CloseLoopCounterPanel();

        int position = CommandManager.instance.GetCurrentPositionInPanel(this.gameObject);

        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(this.GetConditionByTypeEnum(chosenConditionEnum), CommandManager.instance.GetCurrentPanelInMicroBehaviorEquivalent(), position,
                                                                      CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
    }

    public void PresetCondition(JSONArray conditionsArray)
    {
        ShowCondition(conditionsArray);
    }

    /// <summary>
    /// Entries are matched to conditionsObject by index, and each entry's isShow flag toggles the
    /// matching option. The first shown entry becomes the selected condition, but only once per
    /// block. For example, isShow values false, true, true, false hide options 1 and 4 and select
    /// condition 2, CanGoLeft.
    /// </summary>
    public void ShowCondition(JSONArray conditionsArray)
    {
        for (int i = 0; i < conditionsArray.Count; i++)
        {
            JSONNode conditionObject = conditionsArray[i];

            this.conditionsObject[i].SetActive(conditionObject["isShow"].AsBool);

            if (conditionObject["isShow"].AsBool && !isFirstConditionSet)
            {
                SetCondition(i + 1);
                isFirstConditionSet = true;
            } 
        }
    }

    public void OpenConditionPanel()
    {
        // The list stays shut while the condition is locked or while
        // CommandManager.instance.areCommandsRunning is false.
        if (isIfConditionLock || CommandManager.instance.areCommandsRunning == false)
            return;

        // Tutorial Player Operation Start
        if (GameDataCtx.isShowTutorial)
        {
            // On stage 81 at tutorial state 1, the state is advanced and the next prompt is shown.
            // On stage 184 at state 2, the prompt is shown without advancing the state.
            if (Singleton<AccountManager>.instance.ChosenStageId == 81)
            {
                if (InGameTutorial.instance.GetTutorialState() == 1)
                {
                    InGameTutorial.instance.AddTutorialState();
                    InGameTutorial.instance.Tut_1_08_03();
                }
            }
            if (Singleton<AccountManager>.instance.ChosenStageId == 184)
            {
                if (InGameTutorial.instance.GetTutorialState() == 2)
                {
                    InGameTutorial.instance.Tut_3_04_03();
                }
            }
        }
        // Tutorial Player Operation End
        
        ifButtonsContainer.SetActive(true);

        CommandManager.instance.ifContainerOpen = true;

        // Reparenting with worldPositionStays true keeps the list where it appears on screen while
        // it moves under the shared temporary container.
        ifButtonsContainer.transform.SetParent(CommandManager.instance.tempLoopContainer.transform, true);

        // A list opened at or below y = -375 in the container gets a top padding of -365. The flag
        // makes CloseLoopCounterPanel put the padding back to 105.
        if (ifButtonsContainer.transform.localPosition.y <= -375f)
        {
            ifButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = -365;
            needToAdjustContainer = true;
        }
        
        CommandManager.instance.tempLoopContainer.SetActive(true);

        // Records this block as the owner of the open list on the command manager.
        CommandManager.instance.TempLoopIfBlock = this.gameObject;

        // Record
        int position = CommandManager.instance.GetCurrentPositionInPanel(this.gameObject);

        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(SpecialTarget.OpenIfList, CommandManager.instance.GetCurrentPanelInMicroBehaviorEquivalent(), position,
                                                                      CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
    }

    /// <summary>
    /// Reverses OpenConditionPanel: it restores the padding if it was shifted, returns the list to
    /// its own parent at zero local offset and hides the shared container.
    /// </summary>
    public void CloseLoopCounterPanel()
    {
        ifButtonsContainer.SetActive(false);
        CommandManager.instance.ifContainerOpen = false;

        if (needToAdjustContainer)
        {
            ifButtonsContainer.GetComponent<GridLayoutGroup>().padding.top = 105;
            needToAdjustContainer = false;
        }
        
        ifButtonsContainer.transform.SetParent(ifButtonsContainerParent.transform, true);
        ifButtonsContainer.transform.localPosition = Vector3.zero;

        CommandManager.instance.tempLoopContainer.SetActive(false);

        // Record
        int position = CommandManager.instance.GetCurrentPositionInPanel(this.gameObject);

        Singleton<MicroBehaviourManager>.instance.AddLoopIfSpecialLog(SpecialTarget.UnselectLoopIfList, CommandManager.instance.GetCurrentPanelInMicroBehaviorEquivalent(), position,
                                                                      CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
    }

    /// <summary>
    /// The lock overlay and the isIfConditionLock flag always match, and the flag is what blocks
    /// OpenConditionPanel.
    /// </summary>
    public void SetIsLocked(bool _isIfConditionLock)
    {
        if(_isIfConditionLock == true)
        {
            ifConditionLock.SetActive(true);
        }
        else
        {
            ifConditionLock.SetActive(false);
        }
        isIfConditionLock = _isIfConditionLock;
    }
}
