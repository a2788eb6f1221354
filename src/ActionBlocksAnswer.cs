/*
 * Moves a command block with the pointer while it is dragged, and decides on each pointer event
 * whether dragging is allowed at all. The checks use CommandManager, StageResult, the multiplayer
 * panels and the tutorial stage. OnMouseDown records where the block came from, reparents it to
 * the shared buttons container and sets the flags. OnMouseDrag then enables FixedUpdate's follow
 * logic. Trigger callbacks track which panel or slot the block is over. OnMouseUp either hands the
 * block to CommandManager to stick into a panel, returns a locked block to its old slot, or
 * destroys it and gives its use back to the command limit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class ActionBlocksAnswer : MonoBehaviour
{
    public CommandManager.CommandActions commandAction;
    public bool isLightUp;
    public GameObject line, arrowHighlight, lockImage;
    public Sprite[] buttonSprite;
    public Sprite actionSprite;
    public Image actionImage;
    public Text actionText;
    public GameObject chainLockImage;
    public GameObject tubeLock;
    /// <summary>
    /// Locked blocks may only slide vertically; the parent of tubeLock is shown while this is true.
    /// </summary>
    private bool isLocked = false;
    private RaycastHit2D hit;
    /// <summary>
    /// Slot and parent from before the drag, so a locked block can be put back exactly where it
    /// was.
    /// </summary>
    private int lastChildIndex;
    private Transform lastParent;
    private Vector3 lastPosition;

    [HideInInspector] public bool dragging = false;
    [HideInInspector] public bool enterContainer = false;
    [HideInInspector] public bool firstChildContainer = false;

    private bool blockClick = false;
    /// <summary>
    /// Sibling index captured at every press, before the draggability check; the stage-97 tutorial
    /// rule and stickToContainer both read it.
    /// </summary>
    private int lastindex;

    /// <summary>
    /// World X that a locked block is pinned to while it follows the pointer; it keeps its previous
    /// value if OnMouseDown matches none of its parent cases.
    /// </summary>
    public float originalXPosInMainPanel = 0;
    public Camera uiCamera;
    /// <summary>
    /// Following happens only when OnMouseDown passed its check (blockClick) and OnMouseDrag
    /// confirmed dragging, so a refused press never moves the block.
    /// </summary>
    private void FixedUpdate()
    {
        if (dragging && blockClick)
        {          
            Ray mousePos = uiCamera.ScreenPointToRay(Input.mousePosition);
            Debug.DrawRay(mousePos.origin, mousePos.direction * 10000, Color.green);
            // Places the block 9.5 units along the UI camera ray through the pointer, giving a
            // world point on the canvas plane.
            Vector3 vecPos = mousePos.origin + mousePos.direction * 9.5f;      

            if (isLocked)
            {
                transform.position = new Vector3(originalXPosInMainPanel, vecPos.y, vecPos.z);
            }
            else
            {
                transform.position = vecPos;
            }
        }
    }

    public void UpdateIsLocked(bool isLockedValue)
    {
        isLocked = isLockedValue;
        tubeLock.transform.parent.gameObject.SetActive(isLocked);
    }

    public bool GetIsLockedValue()
    {
        return isLocked;
    }

    /// <summary>
    /// Starts from true and lets any matching rule clear it; rules never set it back to true. The
    /// block cannot be dragged if areCommandsRunning is false or if a loop or if container or the
    /// leave-room panel is open. In AR scenes, reconnect, camera-permission, pause, observer and
    /// tutorial overlays also block it. For example, on stage 81 with tutorial state 2 it returns
    /// false, and with state 3 it returns true.
    /// </summary>
    public bool CheckIsDraggable()
    {
        bool isDraggable = true;

        if (!CommandManager.instance.areCommandsRunning 
        || CommandManager.instance.loopContainerOpen 
        || CommandManager.instance.ifContainerOpen
        || StageResult.instance.leaveRoomOpen)
        {
            isDraggable = false;
        }

        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            if (CommandManager.instance.multiplayerManager.reconnectingPanel.activeSelf
            || CommandManager.instance.isCameraPermissionOpen
            || CommandManager.instance.multiplayerManager.GetIsPauseOverlayOpen()
            || CommandManager.instance.multiplayerManager.GetIsObserverOpen()
            || TutorialManager.instance.overlay.activeSelf)
            {
                isDraggable = false; 
            }
        }

		// Without the tutorial, only the general UI checks above apply.
		if (!GameDataCtx.isShowTutorial)
		{
			return isDraggable;
		}

		// Stage rules that ignore the level key run first; the level-key blocks below can add
		// further refusals, so on level key 1, stage 105 is refused when either rule matches.
		if (AccountManager.instance.ChosenStageId == 6)
		{
            if (InGameTutorial.instance.GetTutorialState() <= 3 && commandAction != CommandManager.CommandActions.Collect)
            {
                isDraggable = false;
            }
        }
        if (AccountManager.instance.ChosenStageId == 10)
        {
            isDraggable = false;
        }
        if (AccountManager.instance.ChosenStageId == 79)
        {
            isDraggable = false;
        }
        if (AccountManager.instance.ChosenStageId == 81)
        {
            if (InGameTutorial.instance.GetTutorialState() <= 2)
            {
                isDraggable = false;
            }
        }
        if (AccountManager.instance.ChosenStageId == 105)
        {
            if (InGameTutorial.instance.GetTutorialState() <= 8)
            {
                isDraggable = false;
            }
        }
        if (AccountManager.instance.ChosenStageId == 182)
        {
            if (InGameTutorial.instance.GetTutorialState() <= 5)
            {
                isDraggable = false;
            }
        }
        if (AccountManager.instance.ChosenStageId == 184)
        {
            if (InGameTutorial.instance.GetTutorialState() <= 2)
            {
                isDraggable = false;
            }
        }
        if (AccountManager.instance.ChosenStageId == 206)
        {
            if (InGameTutorial.instance.GetTutorialState() <= 8)
            {
                isDraggable = false;
            }
        }
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            if (AccountManager.instance.ChosenStageId == 50)
            {
                isDraggable = false;
            }
            if (AccountManager.instance.ChosenStageId == 86)
            {
                int state = InGameTutorial.instance.GetLevelOneStageTwoState();
                if (state < 3)
                {
                    isDraggable = false;
                }
            }
            if (AccountManager.instance.ChosenStageId == 87)
            {
                int state = InGameTutorial.instance.GetLevelOneStageThreeState();
                if (state < 3)
                {
                    isDraggable = false;
                }
            }
            if (AccountManager.instance.ChosenStageId == 97)
            {
                int state = InGameTutorial.instance.GetLevelOneStageThirteenState();
                // In this tutorial step only the block that sat at sibling index 1 may move; it is
                // also registered with the tutorial so the step can check it.
                if (state == 1)
                {
                    if (lastindex == 1)
                    {
                        InGameTutorial.instance.TempGameObjectToCheck = gameObject;
                    }
                    else
                    {
                        isDraggable = false;
                    }
                }
            }
            if (AccountManager.instance.ChosenStageId == 102)
            {
                isDraggable = false;
            }
            if (AccountManager.instance.ChosenStageId == 105)
            {
                if (InGameTutorial.instance.GetLevelOneStageTwentyOneState() == 1)
                {
                    isDraggable = false;
                }
            }
            if (AccountManager.instance.ChosenStageId == 119)
            {
                int state = InGameTutorial.instance.GetLevelOneStageThirtyFiveState();
                if (state < 2)
                {
                    isDraggable = false;
                }
            }
        }

        if (AccountManager.instance.ChosenLevelKey == 2)
        {
            if (AccountManager.instance.ChosenStageId == 157)
            {
                int state = InGameTutorial.instance.GetLevelOneStageThreeState();
                if (state < 3)
                {
                    isDraggable = false;
                }
            }
            if (AccountManager.instance.ChosenStageId == 156)
            {
                int state = InGameTutorial.instance.GetLevelOneStageTwoState();
                if (state < 3)
                {
                    isDraggable = false;
                }
            }
            if (AccountManager.instance.ChosenStageId == 163)
            {
                int state = InGameTutorial.instance.GetLevelTwoStageNineState();
                if (state <= 3)
                {
                    isDraggable = false;
                }
            }
            if (AccountManager.instance.ChosenStageId == 164)
            {
                int state = InGameTutorial.instance.GetLevelTwoStageTenState();
                if (state <= 2)
                {
                    isDraggable = false;
                }
            }
            if (AccountManager.instance.ChosenStageId == 182)
            {
                isDraggable = false;
            }
            if (AccountManager.instance.ChosenStageId == 206)
            {
                int state = InGameTutorial.instance.GetLevelTwoStageFiftyTwoState();
                if (state <= 7)
                {
                    isDraggable = false;
                }
            }
        }


        return isDraggable;
    }

    private void AddMicroBehaviorOnMouseDown()
    {
        // Specific Tutorial
        if (GameDataCtx.isShowTutorial)
        {
            if (AccountManager.instance.ChosenStageId == 86)
            {
                if (commandAction == CommandManager.CommandActions.Down)
                {
                    if (InGameTutorial.instance.GetLevelOneStageTwoState() <= 3)
                    {
                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Get, true);
                    }
                }
            }
        }
    }

    private void OnMouseDown()
    {
        #region MicroBehaviour
        // Recorded before the check so the drag log and the stage-97 rule see this press's slot.
        lastindex = transform.GetSiblingIndex();

        int positionInPanel = CommandManager.instance.GetCurrentPositionInPanel(this.gameObject);
        MicroBehaviourManager.instance.AddDragCommandLog(true, this.commandAction, CommandManager.instance.GetCurrentPanelInMicroBehaviorEquivalent(), positionInPanel, CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
        AddMicroBehaviorOnMouseDown();
        #endregion

        // A refused press is still logged above but leaves the block where it is and sets no drag
        // flags.
        bool isDraggable = CheckIsDraggable();
        if (!isDraggable)
        {
            return;
        }

        // Specific Tutorial Hand
        if (GameDataCtx.isShowTutorial)
        {
            if (AccountManager.instance.ChosenStageId == 6)
            {
                InGameTutorial.instance.levelOneTutorialHand.SetActive(false);
            }
            if ((AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 86)
                || (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 156))
            {
                InGameTutorial.instance.levelOneTutorialHand.SetActive(false);
            }
            if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 97)
            {
                int state = InGameTutorial.instance.GetLevelOneStageThirteenState();
                if (state == 1)
                {
                    InGameTutorial.instance.levelOneTutorialHand.SetActive(false);
                }
            }
        }

        // Assumes the block starts over its panel; only leaving the CommandsParent trigger clears
        // this, so releasing without leaving the panel sticks the block back in.
        enterContainer = true;
        firstChildContainer = false;

        blockClick = true;

        // Moves anchors and pivot to the bottom-right corner without moving the block on screen.
        // For example, pivot (0.5,0.5) with size 463×130 gives deltaPivot (-0.5,0.5) and
        // deltaPosition (-231.5,65). Subtracting it shifts localPosition by +231.5 in x and -65 in
        // y, exactly where the old bottom-right corner was.
        RectTransform rt_tranform = transform.GetComponent<RectTransform>();
        rt_tranform.anchorMin = new Vector2(1, 0);
        rt_tranform.anchorMax = new Vector2(1, 0);
        Vector2 newPivot = new Vector2(1, 0);

        Vector2 size;
        size = rt_tranform.rect.size;

        Vector2 deltaPivot = rt_tranform.pivot - newPivot;
        Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
        rt_tranform.pivot = newPivot;
        rt_tranform.localPosition -= deltaPosition;

        // Gives every dragged block the same width and collider, so trigger overlap with panels
        // does not depend on where it came from.
        transform.GetComponent<RectTransform>().sizeDelta = new Vector2(463, transform.GetComponent<RectTransform>().rect.height);
        transform.GetComponent<BoxCollider>().center = new Vector3(-230, 65, 0);
        transform.GetComponent<BoxCollider>().size = new Vector3(425, 10, 250);

        lastChildIndex = transform.GetSiblingIndex();
        lastParent = transform.parent;

        // Read before the branches, so the block's original parent must have at least three
        // ancestors above it.
        var grandParent = lastParent.parent.parent.parent;

        CommandManager.instance.lastHitCommands = null;

        // Clean the location updating when start draging
        transform.SetParent(CommandManager.instance.buttonsContainer.transform, false);

        //get original position
        //if selected from main panel
        if (lastParent.transform == CommandManager.instance.mainPanel.transform || lastParent.transform == CommandManager.instance.functionOne.transform || lastParent.transform == CommandManager.instance.functionTwo.transform)
        {
            originalXPosInMainPanel = transform.position.x + 0.15f;
        }
        //if slected from function array 
        else if (grandParent.name.Contains("Loop") || grandParent.name.Contains("If"))
        {
            originalXPosInMainPanel = transform.position.x + 0.62f;
        }
        //if selected from loop array
        else if (lastParent.name.Contains("Loop") || lastParent.name.Contains("If"))
        {
            originalXPosInMainPanel = transform.position.x + 0.5f;
        }

        Ray mousePos = uiCamera.ScreenPointToRay(Input.mousePosition);
        Vector3 vecPos = mousePos.origin + mousePos.direction * 9.5f;

        if (isLocked)
        {
            transform.position = new Vector3(originalXPosInMainPanel, vecPos.y, vecPos.z);
            // A locked block picked up is treated as top-level, so its tube lock takes the root
            // width.
            AdjustTubeLock(CommandManager.BlockParent.RootParent);
        }
        else
        {
            transform.position = vecPos;
        }

        AudioManager.instance.PlayClickCommand();
    }

    /// <summary>
    /// Width of the lock tube by nesting depth: 140 at root, 173 inside one loop or if, 190 inside
    /// two; any other value keeps 140.
    /// </summary>
    public void AdjustTubeLock(CommandManager.BlockParent blockParent)
    {
        float width = 140;
        if (blockParent == CommandManager.BlockParent.OneLoopOrIf)
        {
            width = 173;
        }
        else if (blockParent == CommandManager.BlockParent.TwoLoopOrIf)
        {
            width = 190;
        }

        RectTransform rt = tubeLock.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
    }

    private void OnMouseDrag()
    {
        // Rechecked on every drag frame, so a tutorial or overlay change mid-drag stops
        // FixedUpdate from being re-enabled here.
        bool isDraggable = CheckIsDraggable();
        if (!isDraggable)
        {
            return;
        }
        dragging = true;

        CommandManager.instance.isAnyCommandDragging = true;
    }

    /// <summary>
    /// Only reacts while dragging, so colliders touched during a press that was refused are
    /// ignored.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!dragging)
        {
            return;
        }

        //button collider
        if (other.gameObject.layer == 8 || other.gameObject.layer == 9)
        {
            if (other.name.Contains("CommandsParent"))
            {
                enterContainer = true;
            }
            else if (other.name.Contains("1stChildCollider"))
            {
                firstChildContainer = true;

                float currentVerticalScrollPos = CommandManager.instance.mainParentScrollRect.verticalNormalizedPosition;
                // Function one's scroll rect takes precedence over function two's; the main
                // panel's is used when neither is open.
                if (CommandManager.instance.isFunctionOneOpen)
                {
                    currentVerticalScrollPos = CommandManager.instance.functionOneParentScrollRect.verticalNormalizedPosition;
                }
                else if (CommandManager.instance.isFunctionTwoOpen)
                {
                    currentVerticalScrollPos = CommandManager.instance.functionTwoParentScrollRect.verticalNormalizedPosition;
                }
                // The first-slot bar is only shown when the panel is scrolled fully to the top or
                // bottom (normalized position 1 or 0).
                if (Mathf.Approximately(currentVerticalScrollPos, 1) || Mathf.Approximately(currentVerticalScrollPos, 0))
                {
                    CommandManager.instance.ShowFirstBarLine();
                }


                CommandManager.instance.RemoveInsertLine();
            }
            else if (other.transform.parent.name.Contains("CommandsParent")
            || other.transform.parent.name.Contains("Loop")
            || other.transform.parent.name.Contains("If"))
            {
                // Any other collider under a panel, loop or if marks the slot where the block
                // would be inserted.
                CommandManager.instance.InsertObjectInTheMiddle(other.gameObject);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!dragging)
        {
            return;
        }

        //button collider
        if (other.gameObject.layer == 8 || other.gameObject.layer == 9)
        {
            if (other.name.Contains("CommandsParent"))
            {
                enterContainer = false;

                // Leaving the panel clears the remembered insert target so a later release outside
                // does not insert there.
                CommandManager.instance.UpdateLastHitCommands(null);
            }
            else if (other.name.Contains("1stChildCollider"))
            {
                firstChildContainer = false;

                CommandManager.instance.HideFirstBarLine();
            }
        }
    }

    private void OnMouseUp()
    {
        // Drag state is cleared before the draggability check, so even a refused release ends the
        // drag.
        bool wasPickedUp = blockClick;
        dragging = false;
        blockClick = false;

        CommandManager.instance.isAnyCommandDragging = false;

        bool isDraggable = CheckIsDraggable();
        if (!isDraggable && !wasPickedUp)
        {
            return;
        }

        if (enterContainer || firstChildContainer)
        {
            // Inside a panel or its first slot, CommandManager places the block, using the
            // press-time sibling index.
            CommandManager.instance.stickToContainer(this.gameObject, true, lastindex);
        }
        else {
            //not within commands container
            if (!isLocked)
            {
                if (commandAction == CommandManager.CommandActions.Loop || commandAction == CommandManager.CommandActions.If)
                {
                    // Loop and If blocks go through CheckForLockedBlock instead of being destroyed
                    // here. Both branches return one use of this command to the command limit.
                    CommandManager.instance.CheckForLockedBlock(this.gameObject, true);
                    CommandManager.instance.FindAndAddCommandLimit(commandAction);
                }
                else
                {
                    transform.SetParent(null);

                    CommandManager.instance.FindAndAddCommandLimit(commandAction);

                    Destroy(this.gameObject);
                    // Destroy takes effect at the end of the frame, so commandAction is still
                    // readable for this log.
                    MicroBehaviourManager.instance.AddDragCommandLog(false, this.commandAction, MicroBehaviourEnum.Panel.NotInPanel, 0, CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne), CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
                }
            }
            else
            {
                // A locked block released outside a panel goes back to its original parent and
                // slot.
                transform.SetParent(lastParent, false);
                transform.SetSiblingIndex(lastChildIndex);

                CommandManager.instance.ResetCommandToOldPosition(this.gameObject);
            }
        }

        // Runs for every accepted release, clearing insert previews and the hit target and
        // refreshing the start button.
        CommandManager.instance.RemoveInsertLine();
        CommandManager.instance.HideFirstBarLine();
        CommandManager.instance.lastHitCommands = null;
        CommandManager.instance.SetStartButton();

        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            InGameTutorial gameController = InGameTutorial.instance;
            gameController.UpdateTutorialState();
        }

        AudioManager.instance.PlayReleaseCommand();
    }
}
