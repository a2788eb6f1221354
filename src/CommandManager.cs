/*
 * Runs the command-block editor and its playback. Players drop blocks from a palette into the main
 * panel or one of two function panels, and this component parents, sizes and stacks them, counts
 * them against per-panel limits and redoes the layout after every change. Running walks the main
 * panel's block tree in a coroutine, recursing into loops, ifs and function panels, driving the
 * local PlayerController and waiting for each animation callback. Multiplayer and AR playback
 * instead replay answer lists from the server for several players at once. The same tree is
 * serialized into AnswerJSON lists for logs, trial results and star-condition counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class CommandManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in Awake; other scripts reach the manager through it, and if
    /// more than one instance exists the last one to wake wins.
    /// </summary>
    public static CommandManager instance;

    /// <summary>
    /// Plays the fade-out and fade-in clips that HidePanel and ShowPanel use when switching between
    /// the main and function panels.
    /// </summary>
    public Animator commandsReaderAnimator;

    /// <summary>
    /// All three scroll views are returned to their top (normalized 1.0) by
    /// FixScrollsVerticalNormPos; the main one is also scrolled automatically while commands run.
    /// </summary>
    public ScrollRect mainParentScrollRect;
    public ScrollRect functionOneParentScrollRect;
    public ScrollRect functionTwoParentScrollRect;

    public GameObject tempLoopContainer;

    /// <summary>
    /// Insertion-line indicators at the top of each panel, shown by ShowFirstBarLine when a drop
    /// would go before the first block.
    /// </summary>
    public GameObject firstBarLine;
    public GameObject functionOneBarLine;
    public GameObject functionTwoBarLine;

    /// <summary>
    /// Palette of draggable command buttons; its children are matched to available command ids in
    /// ShowCommandsRemoveGrid and to command actions when usage limits are added or deducted.
    /// </summary>
    public GameObject buttonsContainer;
    /// <summary>
    /// Template blocks searched by commandAction when preset commands are built, so every preset
    /// type needs a template here.
    /// </summary>
    public GameObject commandsAnswerContainer;
    
    public GameObject mainPanel;
    public GameObject mainPanelScrollBar;
    public GameObject entireMainPanelUI;

    public GameObject functionOne;
    public GameObject functionOneScrollBar;
    public GameObject entirefunctionOnePanelUI;

    public GameObject functionTwo;
    public GameObject functionTwoScrollBar;
    public GameObject entireFunctionTwoPanelUI;

    /// <summary>
    /// Two images per function tab; ShowMainPanel, FunctionOneCommand and FunctionTwoCommand swap
    /// their sprites from functionImages, which therefore needs at least six entries (indices 0 to
    /// 5).
    /// </summary>
    public Image[] functionOneImages;
    public Image[] functionTwoImages;
    public Sprite[] functionImages;

    public GameObject actionBlock;
    public GameObject againButton;
    public GameObject pauseButton;
    public GameObject fastForwardButton_x1;
    public GameObject fastForwardButton_x2;
    public Button readyButton;
    public GameObject readyGoCanvas;

    //Command Limits Count
    public Text commandsLimitText;
    /// <summary>
    /// The "move" texts mirror the panel limit texts and are only recolored here, in
    /// SetCommandsCountTextColor, never given text.
    /// </summary>
    public Text moveCommandsLimitText;
    public Text functionOneLimitText;
    public Text moveFunctionOneLimitText;
    public Text functionTwoLimitText;
    public Text moveFunctionTwoLimitText;
    public GameObject fastForwardx1Button;
    public GameObject fastForwardx2Button;

    public GameObject waitingPanel;
    public GameObject playerList;

    /// <summary>
    /// Objects hidden while synchronized multiplayer playback runs and shown again by
    /// ShowCanvasObjects.
    /// </summary>
    public GameObject[] canvasObject;

    public GameObject tryAgainButton;

    //command enum
    public enum CommandActions
    {
        /// <summary>
        /// The numeric values are shared with preset JSON "type" and AR "commandId": Loop is 10, If
        /// 11, FunctionOne 14 and FunctionTwo 15, and CreatePresetCommandInsideLoop tests those raw
        /// numbers.
        /// </summary>
        Up = 1,
        Down,
        Left,
        Right,
        RotateLeft,
        RotateRight,
        Forward,
        Collect,
        Jump,
        Loop, //start from here for block commands
        If,

        Stop,
        TotalCommands,
        FunctionOne,
        FunctionTwo
    }

    /// <summary>
    /// Selects which panel GetAnswerJSON and GetAnswerJson serialize.
    /// </summary>
    public enum Panel
    {
        MainPanel,
        FunctionOne,
        FunctionTwo
    }

    /// <summary>
    /// Values 1 to 4 match IfActionBlock.ifConditionEnum and AnswerJSON.condition, which are stored
    /// as plain ints and cast to this enum.
    /// </summary>
    public enum IfTypeEnum
    {
        GoodCrystal = 1,
        CanGoLeft,
        CanGoRight,
        CantGoForward
    }

    /// <summary>
    /// Each value equals the loop's repeat count, so a LoopActionBlock.loopCount can be cast
    /// straight to the enum as GetLoopConditionList does; playback repeats a 999 loop that many
    /// times.
    /// </summary>
    public enum LoopTypeEnum
    {
        LoopCountOne = 1,
        LoopCountTwo = 2,
        LoopCountThree = 3,
        LoopCountFour = 4,
        LoopCountFive = 5,
        LoopCountInfinity = 999
    }

    public enum Action //For Edit Mode
    {
        Walking,
        Jumping
    }

    /// <summary>
    /// Nesting depth of a block, passed to AdjustTubeLock; the matching widths set across this
    /// class are 463 at root, 430 inside one Loop/If and 410 inside two.
    /// </summary>
    public enum BlockParent
    {
        RootParent,
        OneLoopOrIf,
        TwoLoopOrIf
    }

    /// <summary>
    /// Set when the next drop should land as first child (dropping onto a container or at the top
    /// bar line); stickToContainer applies it and HideFirstBarLine clears it.
    /// </summary>
    private bool setAsFirstSibling = false;
    private bool isItTheFirstCommand = false;
    /// <summary>
    /// Number of finished player playbacks in multiplayer; zeroed in ReadyToRunCommands and
    /// compared with the room size in CheckIfCommandAnimationDone.
    /// </summary>
    private int animationCount = 0;
    [System.Serializable]
    public class CommandClass
    {
        public int playerId;
        public CommandActions commandAction;
        public int commandId;
    }

    /// <summary>
    /// One palette entry for a stage: the command id (a CommandActions value) and the usage limit
    /// handed to ActionBlocks.SetCountLimit.
    /// </summary>
    public class CommandsAvailable{
        public int commandId;
        public int limit;
    }

    /// <summary>
    /// Indexed by player number: single-player playback always uses
    /// AccountManager.instance.PlayerNumber, while multiplayer matches playerId against server ids.
    /// </summary>
    public PlayerController[] playerControllers;

    /// <summary>
    /// True means idle and ready to run: RunCommands starts playback when it is true and stops it
    /// when false, and every stop path sets it back to true.
    /// </summary>
    public bool areCommandsRunning = true;

    public StageMapManager stageMapManager;
    public StageResult stageResult;

    public MultiplayerManager multiplayerManager;

    public ARModeManager arModeManager;

    /// <summary>
    /// Palette button whose count is refunded when a Loop or If drop is rejected for nesting too
    /// deep.
    /// </summary>
    public ActionBlocks loopActionBlock;

    public AudioSource stepSound;

    [HideInInspector]
    private GameObject currentMainPanel;

    [HideInInspector]
    public GameObject[] Panels;

    [HideInInspector]
    public bool isAnyCommandDragging = false;

    /// <summary>
    /// Collider the dragged block currently hovers over: a block (insert after it), a Loop/If block
    /// (insert as its first child) or a container's "BottomCollider"/"BottomCollider2" (insert
    /// after that container). Null means append to the current panel.
    /// </summary>
    [HideInInspector]
    public GameObject lastHitCommands;

    [HideInInspector]
    public bool loopContainerOpen = false;

    [HideInInspector]
    public bool ifContainerOpen = false;

    /// <summary>
    /// These counts include nested blocks, as computed in FixCommandsPosition, and are compared
    /// with GameDataCtx limits where -1 means no limit.
    /// </summary>
    [HideInInspector]
    public int entireListCommandCount = 0;

    [HideInInspector]
    public int functionOneCommandCount = 0;

    [HideInInspector]
    public int functionTwoCommandCount = 0;

    /// <summary>
    /// Record which function panel is open so FixCommandsPosition and ShowFirstBarLine pick the
    /// matching scroll view and bar line; both false means the main panel.
    /// </summary>
    [HideInInspector]
    public bool isFunctionOneOpen = false;
    [HideInInspector]
    public bool isFunctionTwoOpen = false;

    /// <summary>
    /// Container whose count or condition picker is open; TempLoopContainerButton closes that
    /// picker.
    /// </summary>
    [HideInInspector]
    public GameObject TempLoopIfBlock = null;

    [HideInInspector]
    public bool isCameraPermissionOpen = false;

    private Color redTextColor, blueTextColor, brownTextColor;

    private float mainPanelTop,//Y coordinate of the top edge of the main command panel
                  mainPanelHeight,//Height of the main command panel in screen pixels
                  mainPanelHeightWorld,//Height of the main command panel in World space

                  mainPanelBottom,//Y coordinate of the bottom edge of the main command panel
                  mainPanelMaskHeight,//Height of the main command panel's mask in screen pixels
                  mainPanelUpperMask,//Y Coordinate of the top of the mask
                  mainPanelLowerMask;//Y Coordinate of the bottom of the mask

    /// <summary>
    /// Rebuilt from scratch on every call to GetLoopConditionList or GetIfConditionList, so a
    /// dictionary returned earlier is overwritten by the next call.
    /// </summary>
    private Dictionary<LoopTypeEnum, StarConditionManager.LoopConditionJson> loopConditionDict = new Dictionary<LoopTypeEnum, StarConditionManager.LoopConditionJson>();
    private Dictionary<IfTypeEnum, StarConditionManager.IfConditionJson> ifConditionDict = new Dictionary<IfTypeEnum, StarConditionManager.IfConditionJson>();

    /// <summary>
    /// Accumulators filled by GetFunctionCount; the public getters zero them before each count.
    /// </summary>
    private int functionOneCount;
    private int functionTwoCount;

    /// <summary>
    /// Cleared before each action in RunCommandsAnimationPlayer and set by the player's completion
    /// callback, so the runner waits for the animation itself and not only the fixed delay.
    /// </summary>
    private bool hasFinishedCurrentAnimation = false;

    /// <summary>
    /// Divisor for each playback delay: at 2, a 0.8 s step waits 0.4 s. Only the single-player
    /// runner and RunCommandsFromJson(List, int) divide by it.
    /// </summary>
    private int animationSpeed = 1;

    /// <summary>
    /// Attempts recorded by SaveCommandToList each time a run is stopped; cleared in
    /// InitCommandManager.
    /// </summary>
    private ResultTrialsJSON resultTrials = new ResultTrialsJSON();

    /// <summary>
    /// Starts true because the panel is visible at load; lets SetCommandUIVisibleForPreviewMode
    /// skip replaying a fade that is already in effect.
    /// </summary>
    private bool isPreviewPanelShowing = true;

    #region EditMode
    /// <summary>
    /// Result of TraverseThroughParent: blocks visited so far in pre-order, and whether the target
    /// was among them.
    /// </summary>
    public class TraverseReturn
    {
        public int count;
        public bool isFound;
    }
    #endregion

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        InitCommandManager();
    }
    
    /// <summary>
    /// Called from Start and callable again to reset: clears recorded trials, hides every palette
    /// button until ShowCommandsForLevel enables the stage's commands, and selects the main panel.
    /// In multiplayer every player's collider is enabled.
    /// </summary>
    public void InitCommandManager()
    {
        ResetResultTrials();
        ResetButtonsContainers();

        currentMainPanel = mainPanel;
        if (GameDataCtx.isSinglePlayer)
        {
            if (readyButton != null)
                readyButton.gameObject.SetActive(false);
        }
        else
        {
            OpenAllPlayerCollider();
        }

        FixScrollsVerticalNormPos();
    }
    private void ResetResultTrials()
    {
        resultTrials.Clear();
    }
    private void ResetButtonsContainers()
    {
        foreach (Transform child in buttonsContainer.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Restores the playback buttons for a new run: "again" hidden, x1 speed shown, all
    /// interactable, and speed back to 1.
    /// </summary>
    public void ResetGameButtons()
    {
        againButton.SetActive(false);
        // Pause is shown only when the active scene name contains "ARGameMode".
        pauseButton.SetActive(SceneManager.GetActiveScene().name.Contains("ARGameMode"));
        fastForwardButton_x1.SetActive(true);
        fastForwardButton_x2.SetActive(false);

        UpdateGameEndButtonStatus(true);

        SetAnimationSpeed(1);
    }

    //Disable "Again", "Play/Pause" and "Fast Forward" Button
    //When stage is over (game won or game over)
    private void UpdateGameEndButtonStatus(bool isEnabled)
    {
        againButton.GetComponentInChildren<Button>().interactable = isEnabled;
        pauseButton.GetComponent<Button>().interactable = isEnabled;
        fastForwardButton_x1.GetComponent<Button>().interactable = isEnabled;
        fastForwardButton_x2.GetComponent<Button>().interactable = isEnabled;
    }

    public int GetAnimationSpeed()
    {
        return animationSpeed;
    }

    /// <summary>
    /// Any speed other than 1 shows the x2 state. The stage-id checks advance the matching in-game
    /// tutorial when it sits at state 3.
    /// </summary>
    public void OnAnimationSpeedBtnClick(int speed)
	{
        if (speed == 1)
        {
            fastForwardx1Button.SetActive(true);
            fastForwardx2Button.SetActive(false);
        }
        else
        {
            fastForwardx1Button.SetActive(false);
            fastForwardx2Button.SetActive(true);
        }

        SetAnimationSpeed(speed);
        
        MicroBehaviourManager.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.FastForward);

        if (AccountManager.instance.ChosenStageId == 88 && InGameTutorial.instance.GetTutorialState() == 3)
        {
            InGameTutorial.instance.Tut_1_01_04();
        }
        if (AccountManager.instance.ChosenStageId == 8 && InGameTutorial.instance.GetTutorialState() == 3)
        {
            InGameTutorial.instance.Tut_2_01_04();
        }
    }
    
    private void SetAnimationSpeed(int speed) { animationSpeed = speed; }

    public void OpenAllPlayerCollider()
    {
        foreach (PlayerController controller in playerControllers)
        {
            controller.GetComponent<BoxCollider> ().enabled = true;
        }
    }

    /// <summary>
    /// A normalized position of 1.0 puts each scroll view at its top.
    /// </summary>
    public void FixScrollsVerticalNormPos()
    {
        mainParentScrollRect.verticalNormalizedPosition = 1.0f;
        functionOneParentScrollRect.verticalNormalizedPosition = 1.0f;
        functionTwoParentScrollRect.verticalNormalizedPosition = 1.0f;
    }

    #region Methods for Battle
    
    public Transform GetCurrentPanel()
    {
        return currentMainPanel.transform;
    }

    /// <summary>
    /// Also hides the collaboration run button, which is not part of canvasObject.
    /// </summary>
    public void HideCanvasObjects()
    {
        foreach (GameObject obj in canvasObject)
        {
            obj.SetActive (false);
        }
        multiplayerManager.runButtonCollab.SetActive (false);
    }

    /// <summary>
    /// Called when synchronized playback ends: rearranges moves through GameSocket, restores the
    /// hidden UI, hides try-again and resets the board through StopRunningSimulation.
    /// </summary>
    public void ShowCanvasObjects()
    {
        GameSocket.instance.ArrangeMoves();

        foreach (GameObject obj in canvasObject)
        {
            obj.SetActive(true);
        }
        tryAgainButton.SetActive(false);
        StopRunningSimulation(true);
    }
    #endregion
    
    #region Methods for Answers
    public void RemoveAllCommandsFromMain()
    {
        StartCoroutine (RemoveAllCommandsEnumator ());
    }

    public IEnumerator RemoveAllCommandsEnumator()
    {
        foreach (Transform child in mainPanel.transform) {
            Destroy (child.gameObject);
        }

        foreach (Transform child in functionOne.transform) {
            Destroy (child.gameObject);
        }

        foreach (Transform child in functionTwo.transform)
        {
            Destroy(child.gameObject);
        }

        entireListCommandCount = 0;
        functionOneCommandCount = 0;
        functionTwoCommandCount = 0;

        // Destroy only completes at the end of the frame, so this wait lets the removed children
        // disappear before the layout and counts are redone; the counters above are zeroed
        // directly because the relayout only recounts the current panel.
        yield return null;

        HideFirstBarLine ();
        FixLoopCommand ();
        FixCommandsPosition ();
        multiplayerManager.SetCorrectStartButton ();
    }

    /// <summary>
    /// Builds the stage's preset blocks into the current panel, or the main panel if none is set
    /// yet, from the map JSON and then lays them out.
    /// </summary>
    public void AddPresetCommands(MapDataInfo mapDataInfo)
    {
        JSONArray jsonArray = mapDataInfo.GetPresetCommands();
        if (currentMainPanel == null)
        {
            currentMainPanel = mainPanel;
        }

        CreatePresetCommandInsideLoop(currentMainPanel, jsonArray);
        FixLoopCommand();
        FixCommandsPosition();
    }

    /// <summary>
    /// Recursively instantiates blocks from a JSON array into commandToLoop: each entry's "type"
    /// selects a template in commandsAnswerContainer and "isLocked" pins it, while Loop (10), If
    /// (11) and function (14, 15) entries carry nested "commands". Every type must have a template,
    /// otherwise actionObject stays null and Instantiate fails.
    /// </summary>
    public void CreatePresetCommandInsideLoop(GameObject commandToLoop, JSONArray commandsInsideTheLoop)
    {
        for (int i = 0; i < commandsInsideTheLoop.Count; i++)
        {
            JSONNode command = commandsInsideTheLoop[i];
            GameObject actionObject = null;

            foreach (Transform actionBlock in commandsAnswerContainer.transform)
            {
                if ((int)actionBlock.GetComponent<ActionBlocksAnswer>().commandAction == command["type"].AsInt)
                {
                    actionObject = actionBlock.gameObject;
                    break;
                }
            }

            GameObject obj = Instantiate(actionObject, Vector3.zero, Quaternion.identity, commandToLoop.transform);
            obj.layer = 9;

            // Going up from the new block: its child parent (1), container (2), the outer child
            // parent (3) and the outer container (4); a Loop/If name four levels up means the
            // block sits two containers deep and gets the narrow 410 width, and one level up means
            // one container deep.
            if (obj.transform.parent.parent.parent.parent.name.Contains("Loop") || obj.transform.parent.parent.parent.parent.name.Contains("If"))
            {
                RectTransform rt = obj.transform.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(410, rt.rect.height);

                obj.GetComponent<ActionBlocksAnswer>().AdjustTubeLock(CommandManager.BlockParent.TwoLoopOrIf);
            }
            else if (obj.transform.parent.name.Contains("Loop") || obj.transform.parent.name.Contains("If"))
            {
                RectTransform rt = obj.transform.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(430, rt.rect.height);

                obj.GetComponent<ActionBlocksAnswer>().AdjustTubeLock(CommandManager.BlockParent.OneLoopOrIf);
            }

            ActionBlocksAnswer actionBlocksAnswer = obj.GetComponent<ActionBlocksAnswer>();
            actionBlocksAnswer.UpdateIsLocked(command["isLocked"].AsBool);

            // Type 10 is Loop: the repeat count and whether it can be edited come from "count" and
            // "isCountLocked".
            if (command["type"].AsInt == 10)
            {
                LoopActionBlock loopActionBlock = obj.GetComponent<LoopActionBlock>();
                loopActionBlock.PresetLoopCount(command["count"].AsInt);
                loopActionBlock.SetIsLocked(command["isCountLocked"].AsBool);

                if (command["commands"].Count > 0)
                {
                    CreatePresetCommandInsideLoop(loopActionBlock.loopChildParent, command["commands"].AsArray);
                }
            }

            // Type 11 is If; the lock comes from "isConditionLocked" and "condition" is passed as
            // an array to PresetCondition.
            if (command["type"].AsInt == 11)
            {
                IfActionBlock ifActionBlock = obj.GetComponent<IfActionBlock>();
                ifActionBlock.SetIsLocked(command["isConditionLocked"].AsBool);
                ifActionBlock.PresetCondition(command["condition"].AsArray);

                if (command["commands"].Count > 0)
                {
                    CreatePresetCommandInsideLoop(ifActionBlock.ifChildParent, command["commands"].AsArray);
                }
            }

            // Types 14 and 15 are the function calls: "count" becomes that function panel's
            // command limit, the call block itself is removed unless "inMain" is set, and
            // "commands" fill the function panel. The two relayout calls only touch
            // currentMainPanel.
            if (command["type"].AsInt == 14)
            {
                GameDataCtx.functionOneLimit = command["count"].AsInt;
                if (!command["inMain"].AsBool)
                {
                    // Detached first so it leaves the panel at once, since Destroy only completes
                    // at frame end.
                    obj.transform.SetParent(null);
                    Destroy(obj);
                }

                CreatePresetCommandInsideLoop(functionOne, command["commands"].AsArray);

                FixLoopCommand();
                FixCommandsPosition();
            }

            if (command["type"].AsInt == 15)
            {
                GameDataCtx.functionTwoLimit = command["count"].AsInt;
                if (!command["inMain"].AsBool)
                {
                    obj.transform.SetParent(null);
                    Destroy(obj);
                }

                CreatePresetCommandInsideLoop(functionTwo, command["commands"].AsArray);

                FixLoopCommand();
                FixCommandsPosition();
            }
        }
    }
    #endregion

    #region Methods for Button Checks

    /// <summary>
    /// Handler for the run/stop toggle. The tutorial hooks fire before the drag check, so they run
    /// even while a block is being dragged; everything after is ignored during a drag.
    /// </summary>
    public void RunCommands()
    {
        if (stageResult.GetIsGameEnd()) // If game is ended, don't run or stop 
        {
            return;
        }

        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            if (AccountManager.instance.ChosenStageId == 50)
            {
                InGameTutorial.instance.LevelOneStageOneTutorialStartButtonClick();
            }
            else if (AccountManager.instance.ChosenStageId == 86)
            {
                InGameTutorial.instance.LevelOneStageTwoTutorialStartButtonClick();
            }
        }

        if (AccountManager.instance.ChosenLevelKey == 2)
        {
            if (AccountManager.instance.ChosenStageId == 155)
            {
                InGameTutorial.instance.LevelOneStageOneTutorialStartButtonClick();
            }
            if (AccountManager.instance.ChosenStageId == 156)
            {
                InGameTutorial.instance.LevelOneStageTwoTutorialStartButtonClick();
            }
        }

        if (isAnyCommandDragging)
        {
            return;
        }
        
        // Start branch: locks the AR UI, shows "again" in single player, returns to the main panel
        // if a function panel is open, scrolls to the top and records panel geometry for
        // auto-scrolling, then runs the main panel once.
        if (areCommandsRunning) {

            //Statistic Log
            PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "run_commands");
            arModeManager.SetARModeUIComponentInteractable(false);
            areCommandsRunning = false;
            if (GameDataCtx.isSinglePlayer)
            {
                againButton.SetActive(true);
            }
            if (currentMainPanel != mainPanel)
            {
                ShowMainPanel();
            }

            mainParentScrollRect.verticalNormalizedPosition = 1.0f;

            if (GameDataCtx.isSinglePlayer)
                playerControllers[0].GetComponent<BoxCollider>().enabled = true;

            // Must follow the scroll reset above, because the mainPanelTop captured here serves as
            // the position of the unscrolled panel during the run.
            GetMainPanelScrollValues();
            StartCoroutine(RunCommandsAnimationPlayer(mainPanel, 1));
            buttonsContainer.SetActive(false);
            MicroBehaviourManager.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Run);
        } else {

            // Stop branch: the attempt is saved before StopCommandPauseButton resets the board,
            // because SaveCommandToList reads stars and time from stageResult, which that reset
            // restarts.
            PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "stop_commands");

            SaveCommandToList();
            StopCommandPauseButton();
            arModeManager.SetARModeUIComponentInteractable(true);
            MicroBehaviourManager.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Stop);
        }
    }

    /// <summary>
    /// In single player the player's collider is disabled again once playback stops.
    /// </summary>
    public void StopCommandPauseButton()
	{
        if (GameDataCtx.isSinglePlayer)
            playerControllers[0].GetComponent<BoxCollider>().enabled = false;
        
        StopRunningSimulation(true);
        buttonsContainer.SetActive(true);
    }

    /// <summary>
    /// StopAllCoroutines halts every coroutine on this component, including the runner, nested loop
    /// runs, pending layout coroutines and multiplayer playback. With resetPosition, players return
    /// to their start and map objects, energy, stars and breakable tiles are rebuilt.
    /// </summary>
    public void StopRunningSimulation(bool resetPosition)
    {
        StopAllCoroutines();
        buttonsContainer.SetActive(true);
        againButton.SetActive(false);

        foreach (PlayerController controller in playerControllers) {
            controller.StopLastRoutineActions ();

            if (resetPosition)
            {
                controller.InitPlayerPosition();
            }
        }

        //Initialize stars to reinstantiate them back to the board from Pop Animation
        if (resetPosition)
        {
            stageMapManager.CreateObjectsInMap();
            stageResult.StopEnergyFill();
            stageResult.RestartStarCollect();
            stageMapManager.ResetBreakableTile();
            multiplayerManager.SetCorrectStartButton();

            // In AR mode without ARKit support, when the tracker is not currently found, the board
            // objects just rebuilt are hidden again.
            if (!Dallatix.Core.GameUtil.IsSupportedARKit() && arModeManager.GetIsARMode() && !arModeManager.GetIsTrackerFound())
            {
                StageMapManager.instance.SetAllBaseObjectsVisible(false, true);
            }
        }

        areCommandsRunning = true;
        RemoveButtonsHighlight();
    }

    /// <summary>
    /// Same halt as StopRunningSimulation, but players, map and button visibility are left as they
    /// are, so the winning state stays on screen.
    /// </summary>
    public void WinAndStopSimulation()
    {
        StopAllCoroutines();

        foreach (PlayerController controller in playerControllers)
        {
            controller.StopLastRoutineActions();
        }

        areCommandsRunning = true;
        RemoveButtonsHighlight();
    }

    /// <summary>
    /// Each child is detached before Destroy so it leaves the hierarchy immediately.
    /// </summary>
    public void ClearAllCommands()
    {
        for (int i = currentMainPanel.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = currentMainPanel.transform.GetChild(i);
            child.SetParent(null);
            Destroy(child.gameObject);
        }

        areCommandsRunning = true;
    }

    /// <summary>
    /// Walks only the current panel, recursing into Loop and If children through
    /// RemoveArrowFromLoop and RemoveArrowFromIf, and hides every highlighted arrow; isLightUp
    /// itself is not cleared here.
    /// </summary>
    public void RemoveButtonsHighlight()
    {
        foreach (Transform commandBlock in currentMainPanel.transform)
        {
            ActionBlocksAnswer actionBlockAnswer = commandBlock.GetComponent<ActionBlocksAnswer>();

            if (commandBlock.name.Contains("Loop"))
            {
                RemoveArrowFromLoop(commandBlock.gameObject);
            }
            if (commandBlock.name.Contains("If"))
            {
                RemoveArrowFromIf(commandBlock.gameObject);
            }
            if (actionBlockAnswer.isLightUp)
            {
                actionBlockAnswer.arrowHighlight.SetActive(false);
            }
        }
    }

    /// <summary>
    /// RemoveArrowFromLoop and RemoveArrowFromIf call each other, so any mix of Loop and If nesting
    /// is covered.
    /// </summary>
    public void RemoveArrowFromLoop(GameObject loopBlock) {
        foreach (Transform commandChild in loopBlock.GetComponent<LoopActionBlock>().loopChildParent.transform) {
            //Reset Button

            if (commandChild.name.Contains("Loop"))
            {
                RemoveArrowFromLoop(commandChild.gameObject);
            }
            if (commandChild.name.Contains("If"))
            {
                RemoveArrowFromIf(commandChild.gameObject);
            }

            if(commandChild.GetComponent<ActionBlocksAnswer>().isLightUp)
            commandChild.GetComponent<ActionBlocksAnswer>().arrowHighlight.SetActive(false);
        }
    }
    public void RemoveArrowFromIf(GameObject ifBlock)
    {
        foreach (Transform commandChild in ifBlock.GetComponent<IfActionBlock>().ifChildParent.transform)
        {
            //Reset Button

            if (commandChild.name.Contains("If"))
            {
                RemoveArrowFromIf(commandChild.gameObject);
            }
            if (commandChild.name.Contains("Loop"))
            {
                RemoveArrowFromLoop(commandChild.gameObject);
            }

            if (commandChild.GetComponent<ActionBlocksAnswer>().isLightUp)
                commandChild.GetComponent<ActionBlocksAnswer>().arrowHighlight.SetActive(false);
        }
    }
    #endregion

    #region Methods for Multiplayer
    /// <summary>
    /// Entry point for synchronized multiplayer playback: resets the board, hides the editor UI,
    /// shows the ready-go overlay and zeroes animationCount before the server answers are played.
    /// </summary>
    public void ReadyToRunCommands(JSONObject commandsJson)
    {
        StopRunningSimulation(true);
        HideCanvasObjects();
        multiplayerManager.PutPlayerCases(false);
        readyGoCanvas.SetActive (true);
        AudioManager.instance.PlayReadyGo();
        animationCount = 0;
        StartCoroutine (EvaluteJsonFromServer(commandsJson));
    }

    public IEnumerator EvaluteJsonFromServer(JSONObject commandsJson)
    {
        // Waits 3.2 s so the ready-go overlay finishes before anyone moves.
        yield return new WaitForSeconds (3.2f);
        readyGoCanvas.SetActive (false);

        CollaborationAnswerJson collaborationAnswerJson = JsonUtility.FromJson<CollaborationAnswerJson>(commandsJson.ToString());
        // Server entries whose amsID matches no PlayerController.playerId are skipped; two entries
        // with the same amsID would make Dictionary.Add throw.
        Dictionary<PlayerController, List<CommandActions>> playerToCommandDict = new Dictionary<PlayerController, List<CommandActions>>();
        foreach (CollaborationPlayerCommands playerCommand in collaborationAnswerJson.playerCommands)
        {
            PlayerController playerController = null;
            foreach (PlayerController player in playerControllers)
            {
                if (playerCommand.amsID == player.playerId)
                {
                    playerController = player;
                    break;
                }
            }

            if (playerController != null)
            {
                List<CommandActions> commandActionList = GetCommandActionsListFromJson(playerCommand.answers);
                playerToCommandDict.Add(playerController, commandActionList);
            }
        }

        // Called by each player's PlayCommands when it finishes; CheckIfCommandAnimationDone only
        // acts once every player in the room has reported.
        System.Action onAnimFinished = () =>{
            Resources.UnloadUnusedAssets();
            //allow movements
            animationCount++;
            StartCoroutine(CheckIfCommandAnimationDone());
        };

        // All players share the same start time and round length so their steps advance together;
        // Mathf.Max of these values is 0.8 s.
        float startingTime = Time.time;
        float eachRoundTime = Mathf.Max(0.8f, 0.8f, 0.8f, 0.65f);
        foreach (KeyValuePair<PlayerController, List<CommandActions>> kv in playerToCommandDict)
        {
            StartCoroutine(kv.Key.PlayCommands(kv.Value, startingTime, eachRoundTime, onAnimFinished));
        }
    }

    /// <summary>
    /// Keeps only each answer's action; counts, conditions and children are dropped. A null list
    /// gives an empty list.
    /// </summary>
    private List<CommandActions> GetCommandActionsListFromJson(List<AnswerJSON> answerJson)
    {
        List<CommandActions> commandActionList = new List<CommandActions>();

        if (answerJson != null)
        {
            for (int i = 0; i < answerJson.Count; i++)
            {
                commandActionList.Add(answerJson[i].GetCommandActions());
            }
        }

        return commandActionList;
    }

    /// <summary>
    /// Plays one player's server answer list. Each action starts the move and sets the delay before
    /// the next: 0.8 s for most, 0.75 s for Jump and 0.5 s for If, divided by animationSpeed. Loop,
    /// FunctionOne and FunctionTwo play their child list once without reading count, and an If
    /// plays its child only when its condition holds. Every call, nested ones included, increments
    /// animationCount and runs CheckIfCommandAnimationDone when it ends.
    /// </summary>
    public IEnumerator RunCommandsFromJson(List<AnswerJSON> answerJson, int playerNo)
    {
        for (int ctr = 0; ctr < answerJson.Count; ctr++) {
            float nextMovementTime = 0;
            CommandActions commandAction = answerJson[ctr].GetCommandActions ();

            if (commandAction == CommandActions.Stop) {
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.Forward) {
                // false = Vertical, true = horizontal
                bool horizontality = false;

                // Check if movement should be horizontal
                if (playerNo == AccountManager.instance.PlayerNumber)
                {
                    horizontality = true;
                }

                playerControllers[playerNo].ForwardMotionAction(horizontality);
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.RotateLeft) {
                playerControllers[playerNo].RotatePlayer (CommandActions.RotateLeft);
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.RotateRight) {
                playerControllers[playerNo].RotatePlayer (CommandActions.RotateRight);
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.Jump) {
                playerControllers[playerNo].JumpMotionAction ();
                nextMovementTime = 0.75f;
            } else if (commandAction == CommandActions.Up) {
                playerControllers[playerNo].DirectionalMovement ("up");
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.Down) {
                playerControllers[playerNo].DirectionalMovement ("down");
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.Left) {
                playerControllers[playerNo].DirectionalMovement ("left");
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.Right) {
                playerControllers[playerNo].DirectionalMovement ("right");
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.Collect) {
                playerControllers[playerNo].CollectCollectable (null);
                nextMovementTime = 0.8f;
            } else if (commandAction == CommandActions.Loop) {
                yield return StartCoroutine (RunCommandsFromJson (answerJson[ctr].child, playerNo));
            } else if (commandAction == CommandActions.FunctionOne) {
                yield return StartCoroutine (RunCommandsFromJson (answerJson[ctr].child, playerNo));
            } else if (commandAction == CommandActions.FunctionTwo) {
                yield return StartCoroutine (RunCommandsFromJson(answerJson[ctr].child, playerNo));
            } else if (commandAction == CommandActions.If) {
                bool isConditionMet = false;
                IfTypeEnum ifType = answerJson [ctr].GetIfTypeEnum ();

                if (ifType == IfTypeEnum.GoodCrystal) {
                    isConditionMet = playerControllers[playerNo].CheckIfGoodCrystal ();
                } else if (ifType == IfTypeEnum.CanGoLeft) {
                    isConditionMet = playerControllers[playerNo].CheckIsLeftOpen();
                } else if (ifType == IfTypeEnum.CanGoRight) {
                    isConditionMet = playerControllers[playerNo].CheckIsRightOpen();
                } else {
                    // GetIfTypeEnum maps unknown condition values to CanGoLeft, so this branch is
                    // reached only by CantGoForward.
                    isConditionMet = playerControllers[playerNo].CheckIfCannotGoForward();
                }

                nextMovementTime = 0.5f;

                if (isConditionMet) {
                    yield return StartCoroutine (RunCommandsFromJson(answerJson[ctr].child, playerNo));
                }
                else
                {
                    yield return null;
                }
            }

            nextMovementTime /= animationSpeed;
            yield return new WaitForSeconds(nextMovementTime);


        }

        Resources.UnloadUnusedAssets();
        yield return null;
        
        animationCount++;
        StartCoroutine(CheckIfCommandAnimationDone());
    }

    /// <summary>
    /// Compares finished playbacks with GameSocket's room user count; below it nothing happens.
    /// Once it is reached, waits 0.75 s and, if stageResult has not ended the game, shows try-again
    /// and reports a failed simulation.
    /// </summary>
    public IEnumerator CheckIfCommandAnimationDone()
    {
        int playersInGame = GameSocket.instance.GetUserInRoomCount();
        if (animationCount >= playersInGame)
        {
			yield return new WaitForSeconds (0.75f);

            if (!stageResult.GetIsGameEnd()) //Game is not won yet //When time is out
            {
                tryAgainButton.SetActive (true);
                GameSocket.instance.CompleteSimulationFail();
            }
        }
    }
    #endregion

    #region AR Mode Methods
    /// <summary>
    /// AR overload, chosen by argument order: reads a raw "commandId" per entry and performs only
    /// the primitive moves. Any other id, including Collect, Loop, If and the function calls,
    /// leaves the delay at 0 and is passed over. These delays are not divided by animationSpeed.
    /// When the list ends, GameSocket is told the simulation ended.
    /// </summary>
    public IEnumerator RunCommandsFromJson(int playerNo, JSONArray commandsArray)
    {
        waitingPanel.SetActive(false);

        for (int i = 0; i < commandsArray.Count; i++)
        {
            JSONNode command = commandsArray[i];
            int commandNumber = command["commandId"].AsInt;
            float nextMovementTime = 0;
            if (commandNumber == (int)CommandActions.Stop)
            {
                nextMovementTime = 0.8f;
            }
            else if (commandNumber == (int)CommandActions.Forward)
            {
                // false = Vertical, true = horizontal
                bool horizontality = false;

                // Check if movement should be horizontal
                if (playerNo == AccountManager.instance.PlayerNumber)
                {
                    horizontality = true;
                }

                playerControllers[playerNo].ForwardMotionAction(horizontality);
                nextMovementTime = 0.8f;
            }
            else if (commandNumber == (int)CommandActions.RotateLeft)
            {
                playerControllers[playerNo].RotatePlayer(CommandManager.CommandActions.RotateLeft);
                nextMovementTime = 0.8f;
            }
            else if (commandNumber == (int)CommandActions.RotateRight)
            {
                playerControllers[playerNo].RotatePlayer(CommandManager.CommandActions.RotateRight);
                nextMovementTime = 0.8f;
            }
            else if (commandNumber == (int)CommandActions.Jump)
            {
                playerControllers[playerNo].JumpMotionAction();
                nextMovementTime = 0.75f;
            }
            else if (commandNumber == (int)CommandActions.Up)
            {
                playerControllers[playerNo].DirectionalMovement("up");
                nextMovementTime = 0.8f;
            }
            else if (commandNumber == (int)CommandActions.Down)
            {
                playerControllers[playerNo].DirectionalMovement("down");
                nextMovementTime = 0.8f;
            }
            else if (commandNumber == (int)CommandActions.Left)
            {
                playerControllers[playerNo].DirectionalMovement("left");
                nextMovementTime = 0.8f;
            }
            else if (commandNumber == (int)CommandActions.Right)
            {
                playerControllers[playerNo].DirectionalMovement("right");
                nextMovementTime = 0.8f;
            }

            yield return new WaitForSeconds(nextMovementTime);
        }

        GameSocket.instance.SimulationEnd();

        yield return null;
    }
    #endregion

    #region Loop Parent Scroll Bar Values

    /// <summary>
    /// Captures the main panel's geometry in world units at run start for the auto-scroll in
    /// RunCommandsAnimationPlayer.
    /// </summary>
    private void GetMainPanelScrollValues()
    {
        mainPanelTop = mainPanel.transform.position.y;
        mainPanelHeight = mainPanel.GetComponent<RectTransform>().rect.height;
        mainPanelHeightWorld = mainPanelHeight * mainPanel.transform.lossyScale.y;

        mainPanelBottom = mainPanelTop - mainPanelHeightWorld;
        GameObject mainPanelMask = mainPanel.transform.parent.gameObject;
        mainPanelMaskHeight = mainPanelMask.GetComponent<RectTransform>().rect.height * mainPanelMask.transform.lossyScale.y;

        // Each band is a quarter of the mask height: a block above the top minus the upper band
        // scrolls fully up, one below the bottom plus the lower band scrolls fully down. A
        // 400-unit mask gives 100-unit bands.
        mainPanelUpperMask = mainPanelMaskHeight * 0.25f;
        mainPanelLowerMask = mainPanelMaskHeight * 0.25f;
    }
    #endregion

    #region Asynchronous Method Calls

    public void OnCurrentAnimationFinished()
    {
        hasFinishedCurrentAnimation = true;
    }

    /// <summary>
    /// Single-player runner: plays every child block of panelName loopCounter times, recursing into
    /// Loops with their count, into function panels once and into met Ifs once. For each block it
    /// highlights, starts the player action with OnCurrentAnimationFinished as callback, waits the
    /// scaled delay and then waits for the callback. Every call ends by setting the flag, so a
    /// nested run returns with it already set.
    /// </summary>
    public IEnumerator RunCommandsAnimationPlayer(GameObject panelName, int loopCounter)
    {
        Transform panelParent = null;
        panelParent = panelName.transform;
        for (int ctr = 0; ctr < loopCounter; ctr++) {
            foreach (Transform actionBlock in panelParent.transform) {
                // Auto-scroll applies only to top-level blocks, and only when the panel is taller
                // than its mask.
                if (panelParent.transform == mainPanel.transform) {
                    float mainPanelTopWhenRunning = mainPanel.transform.position.y;
                    float actionBlockY = actionBlock.transform.position.y;
                    // Subtracts how far the panel has moved since the run started, giving the
                    // block's height as if the panel were still scrolled to the top.
                    float newYPos = actionBlockY - (mainPanelTopWhenRunning - mainPanelTop);

                    float newScrollValue = 0;

                    if (mainPanelHeightWorld > mainPanelMaskHeight) { 
                        if (newYPos >= mainPanelTop - mainPanelUpperMask) {
                            newScrollValue = 1.0f;
                        }
                        else if (newYPos <= mainPanelBottom + mainPanelLowerMask) {
                            newScrollValue = 0;
                        }
                        else {
                            // Linear map from the upper band edge (1.0) to the lower band edge
                            // (0). Example: top 1000, bottom -200 and 100-unit bands give edges at
                            // 900 and -100, so a block at 500 scrolls to 1 - 400/1000 = 0.6.
                            float yRemapped = 1.0f - (Mathf.Abs(mainPanelTop - mainPanelUpperMask - newYPos) / Mathf.Abs(mainPanelTop - mainPanelUpperMask - (mainPanelBottom + mainPanelLowerMask)));
                            newScrollValue = yRemapped;
                        }

                        // Moves 0.02 per frame toward the target and stops just past it; going
                        // from 1.0 to 0.6 takes about 20 frames.
                        if(mainParentScrollRect.verticalNormalizedPosition <= newScrollValue)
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

                CommandActions currentAction = actionBlock.GetComponent<ActionBlocksAnswer>().commandAction;
                float nextMovementTime = 0;

                // Loop blocks are never highlighted; an If is highlighted but switched off before
                // its children run.
                if (!actionBlock.name.Contains("Loop")) //temporary fixed condition #669
                {
                    //Running - Button Highlight
                    actionBlock.GetComponent<ActionBlocksAnswer>().isLightUp = true;
                    actionBlock.GetComponent<ActionBlocksAnswer>().arrowHighlight.SetActive(true);
                }

                // Cleared before dispatch; Stop and unmet Ifs set it at once, while moves set it
                // through their callback.
                hasFinishedCurrentAnimation = false;

                if (currentAction == CommandActions.Stop)
                {
                    nextMovementTime = 0.8f;
                    OnCurrentAnimationFinished();
                }
                else if (currentAction == CommandActions.Forward)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].ForwardMotionAction(true, OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.RotateLeft)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].RotatePlayer(CommandActions.RotateLeft, OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.RotateRight)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].RotatePlayer(CommandActions.RotateRight, OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.Jump)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].JumpMotionAction(OnCurrentAnimationFinished);
                    nextMovementTime = 0.75f;
                }
                else if (currentAction == CommandActions.Up)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].DirectionalMovement("up", OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.Down)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].DirectionalMovement("down", OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.Left)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].DirectionalMovement("left", OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.Right)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].DirectionalMovement("right", OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.Collect)
                {
                    playerControllers[AccountManager.instance.PlayerNumber].CollectCollectable(OnCurrentAnimationFinished);
                    nextMovementTime = 0.8f;
                }
                else if (currentAction == CommandActions.Loop)
                {
                    // The Loop runs its child panel loopCount times; nextMovementTime stays 0, so
                    // only the nested run's own waits apply.
                    int commandLoopCount = actionBlock.GetComponent<LoopActionBlock>().loopCount;
                    yield return StartCoroutine(RunCommandsAnimationPlayer(actionBlock.GetComponent<LoopActionBlock>().loopChildParent.gameObject, commandLoopCount));
                }
                else if (currentAction == CommandActions.FunctionOne)
                {
                    yield return StartCoroutine(RunCommandsAnimationPlayer(functionOne, 1));
                }
                else if (currentAction == CommandActions.FunctionTwo)
                {
                    yield return StartCoroutine(RunCommandsAnimationPlayer(functionTwo, 1));
                }
                else if (currentAction == CommandActions.If)
                {
                    bool isConditionMet = false;
                    IfActionBlock ifActionBlock = actionBlock.GetComponent<IfActionBlock>();
                    if (ifActionBlock.ifConditionEnum == (int)IfTypeEnum.GoodCrystal)
                    {
                        isConditionMet = playerControllers[AccountManager.instance.PlayerNumber].CheckIfGoodCrystal();
                    }
                    else if (ifActionBlock.ifConditionEnum == (int)IfTypeEnum.CanGoLeft)
                    {
                        isConditionMet = playerControllers[AccountManager.instance.PlayerNumber].CheckIsLeftOpen();
                    }
                    else if (ifActionBlock.ifConditionEnum == (int)IfTypeEnum.CanGoRight)
                    {
                        isConditionMet = playerControllers[AccountManager.instance.PlayerNumber].CheckIsRightOpen();
                    }
                    else
                    {
                        isConditionMet = playerControllers[AccountManager.instance.PlayerNumber].CheckIfCannotGoForward();
                    }
                    nextMovementTime = 0.5f;

                    // When the condition holds, the If's own highlight is removed first so that
                    // only its inner blocks light up.
                    if (isConditionMet)
                    {
                        actionBlock.GetComponent<ActionBlocksAnswer>().isLightUp = false;
                        actionBlock.GetComponent<ActionBlocksAnswer>().arrowHighlight.SetActive(false);
                        yield return StartCoroutine(RunCommandsAnimationPlayer(ifActionBlock.ifChildParent.gameObject, 1));
                    }
                    else
                    {
                        OnCurrentAnimationFinished();
                        yield return null;
                    }
                }

                nextMovementTime /= animationSpeed;
                yield return new WaitForSeconds(nextMovementTime);


                // Keeps the next block from starting while the current animation is still playing,
                // even after the delay above has passed.
                while (!hasFinishedCurrentAnimation)
                {
                    yield return null;
                }

                if (!actionBlock.name.Contains("Loop"))
                {
                    actionBlock.GetComponent<ActionBlocksAnswer>().isLightUp = false;
                    actionBlock.GetComponent<ActionBlocksAnswer>().arrowHighlight.SetActive(false);
                }
            }
            // Runs after each full pass over the panel, which is once per loop iteration.
            Resources.UnloadUnusedAssets();
            yield return null;
        }

        OnCurrentAnimationFinished();
    }
    #endregion

    #region Methods for showing commands & Move Button
    /// <summary>
    /// Enables only the palette buttons the stage lists, each with its usage limit.
    /// </summary>
    public void ShowCommandsForLevel(MapDataInfo mapDataInfo)
    {
        List<CommandsAvailable> commandsAvailableList = mapDataInfo.GetCommandsAvailableList();

        StartCoroutine(ShowCommandsRemoveGrid(commandsAvailableList));
    }

    /// <summary>
    /// Activate Commands from main panel, function panel 1, function panel 2
    /// </summary>
    /// <param name="commandsAvailableList"></param>
    private IEnumerator ShowCommandsRemoveGrid(List<CommandsAvailable> commandsAvailableList) {
        // Taken before the frame wait; true when AR is not enabled, and it is passed both to the
        // camera block and to the compass.
        bool blockCameraDrag = !stageMapManager.GetIsAREnable();
        foreach (CommandsAvailable commandsAvailable in commandsAvailableList)
        {
            foreach (Transform commandBlock in buttonsContainer.transform)
            {
                ActionBlocks actionBlocks = commandBlock.GetComponent<ActionBlocks>();
                if ((int)actionBlocks.commandAction == commandsAvailable.commandId)
                {
                    commandBlock.gameObject.SetActive(true);

                    actionBlocks.SetCountLimit(commandsAvailable.limit);
                }
            }
        }

        // Lets the newly enabled buttons spend a frame active before the grid arranges them.
        yield return null;

        arModeManager.UpdateCameraBlock(blockCameraDrag);
        stageMapManager.ShowOrHideCompass(blockCameraDrag);
        FixButtonCommandsLayoutGroup();
        multiplayerManager.SetCorrectStartButton();
    }

	public void FixButtonCommandsLayoutGroup(){
		StartCoroutine (FixButtonCommandsLayoutGroupIEnum ());
	}

	/// <summary>
	/// Enables the grid for one frame so it arranges the active buttons, then disables it so their
	/// positions stay as they are afterwards.
	/// </summary>
	private IEnumerator FixButtonCommandsLayoutGroupIEnum()
	{
		yield return new WaitForEndOfFrame ();
		GridLayoutGroup buttonsContainerGridLayout = buttonsContainer.GetComponent <GridLayoutGroup> ();
		buttonsContainerGridLayout.enabled = true;
		yield return new WaitForEndOfFrame ();
		buttonsContainerGridLayout.enabled = false;
		buttonsContainerGridLayout.SetLayoutVertical();
	}
    #endregion

    #region Methods for Call Backs
    /// <summary>
    /// Hides any insertion line of the previous target before recording the new one; no line is
    /// shown for the new target.
    /// </summary>
    public void UpdateLastHitCommands(GameObject _lastHitCommand)
    {
        RemoveInsertLine ();
        lastHitCommands = _lastHitCommand;
    }

    /// <summary>
    /// Shows the insertion line for the hovered target: a Loop's bottom line for "BottomCollider",
    /// an If's for "BottomCollider2", otherwise the block's own line. RemoveInsertLine runs first
    /// so only one line is visible at a time.
    /// </summary>
    public void InsertObjectInTheMiddle(GameObject commandAnswerInContact){
        RemoveInsertLine ();

        if (commandAnswerInContact.name.Equals("BottomCollider"))
        {
            commandAnswerInContact.transform.parent.GetComponent<LoopActionBlock>().bottomLine.SetActive(true);  
        }
        else if (commandAnswerInContact.name.Equals("BottomCollider2"))
        {
            commandAnswerInContact.transform.parent.GetComponent<IfActionBlock>().bottomLine.SetActive(true);
        }
        else
        {
            commandAnswerInContact.GetComponent<ActionBlocksAnswer>().line.SetActive(true);
        }
        lastHitCommands = commandAnswerInContact;
    }

    public void RemoveInsertLine(){
        if (lastHitCommands != null) {
            if (lastHitCommands.name.Equals ("BottomCollider")) {
                lastHitCommands.transform.parent.GetComponent<LoopActionBlock> ().bottomLine.SetActive (false);
            } else if (lastHitCommands.name.Equals ("BottomCollider2")) {
                lastHitCommands.transform.parent.GetComponent<IfActionBlock>().bottomLine.SetActive(false);
            } else {
                lastHitCommands.GetComponent<ActionBlocksAnswer> ().line.SetActive (false);
            }
        }

        // Every call also re-lays out the current panel.
        FixLoopCommand ();
        FixCommandsPosition ();
    }

    /// <summary>
    /// Logs a rejected drop. The position is one after the nearest ActionBlocksAnswer at or above
    /// lastHitCommands, that is, the slot the block would have taken, counted as in
    /// GetCurrentPositionInPanel.
    /// </summary>
    private void MicroBehaviorLogLoopInsideLoop(GameObject currentDraggingObject) {
        ActionBlocksAnswer actionBlocks = currentDraggingObject.GetComponent<ActionBlocksAnswer>();
        int currentPosInPanel = 0;
        if (lastHitCommands != null) {
            GameObject topMostParent = lastHitCommands.GetComponentInParent<ActionBlocksAnswer>().gameObject;
            if (topMostParent != null) {
                currentPosInPanel = instance.GetCurrentPositionInPanel(topMostParent) + 1;
            }
        }

        MicroBehaviourManager.instance.AddDragCommandLog(false, actionBlocks.commandAction, MicroBehaviourEnum.RejectedReason.TooMuchLayers,
                                                          MicroBehaviourEnum.Panel.NotInPanel, 0,
                                                          GetCurrentPanelInMicroBehaviorEquivalent(), currentPosInPanel,
                                                          GetAnswerJson( CommandManager.Panel.MainPanel ),
                                                          GetAnswerJson( CommandManager.Panel.FunctionOne ),
                                                          GetAnswerJson( CommandManager.Panel.FunctionTwo ));
    }

    /// <summary>
    /// Places a dropped block. The target in lastHitCommands decides the new parent, width and tube
    /// lock; then anchors, pivot and collider are set, the sibling index is chosen, tutorial hooks
    /// run, the drop is logged and the panel is re-laid out. With no target the block goes to the
    /// current panel, at lastIndex when didComeFromContainer is set.
    /// </summary>
    public void stickToContainer(GameObject draggingObject, bool didComeFromContainer = false, int lastIndex = -1)
    {
        ActionBlocksAnswer actionBlock = draggingObject.GetComponent<ActionBlocksAnswer> ();

        if (lastHitCommands != null) {
            isItTheFirstCommand = false;

            // Nesting is capped at two Loop/If levels. Dropping a Loop or If onto a container that
            // is itself nested, or next to a block already two containers deep, is rejected: the
            // block is destroyed, one palette count is refunded and the rejection is logged.
            if (draggingObject.name.Contains("Loop") || draggingObject.name.Contains("If"))
            {
                if (lastHitCommands.name.Contains("Loop") || lastHitCommands.name.Contains("If"))
                {
                    if (lastHitCommands.transform.parent.name.Contains("Loop") || lastHitCommands.transform.parent.name.Contains("If"))
                    {
                        print("only 2 loops allowed 1");
                        // Destroy completes at frame end, so the logging call below can still read
                        // the dragged object.
                        Destroy(draggingObject);
                        loopActionBlock.AddCountToLimit();
                        MicroBehaviorLogLoopInsideLoop(draggingObject);
                        return;
                    }

                }
                else if (lastHitCommands.transform.parent.parent.parent.parent.name.Contains("Loop") || lastHitCommands.transform.parent.parent.parent.parent.name.Contains("If"))
                {
                    print("only 2 loops allowed 2 ");
                    Destroy(draggingObject);
                    loopActionBlock.AddCountToLimit();
                    MicroBehaviorLogLoopInsideLoop(draggingObject);
                    return;
                }
            }

            // Dropping onto a Loop or If puts the block inside it as first child; inside a nested
            // container it gets width 410, inside a top-level one 430.
            if (lastHitCommands.name.Contains ("Loop") || lastHitCommands.name.Contains("If")) {
                if (lastHitCommands.name.Contains("Loop"))
                {
                    draggingObject.transform.SetParent(lastHitCommands.GetComponent<LoopActionBlock>().loopChildParent.transform, false);
                }
                else if (lastHitCommands.name.Contains("If"))
                {
                    draggingObject.transform.SetParent(lastHitCommands.GetComponent<IfActionBlock>().ifChildParent.transform, false);
                }

                setAsFirstSibling = true;

                if (lastHitCommands.transform.parent.name.Contains ("Loop") || lastHitCommands.transform.parent.name.Contains("If")) {
                    if (!lastHitCommands.name.Contains ("BottomCollider")) {
                        RectTransform rt = draggingObject.transform.GetComponent<RectTransform> ();
                        rt.sizeDelta = new Vector2 (410, rt.rect.height);

                        actionBlock.AdjustTubeLock(CommandManager.BlockParent.TwoLoopOrIf);
                    }
                }
                else if (!lastHitCommands.name.Contains ("BottomCollider")) {
                    RectTransform rt = draggingObject.transform.GetComponent<RectTransform> ();
                    rt.sizeDelta = new Vector2 (430, rt.rect.height);

                    actionBlock.AdjustTubeLock(CommandManager.BlockParent.OneLoopOrIf);
                }
            }
            else if (lastHitCommands.transform.parent.name.Contains("Loop") || lastHitCommands.transform.parent.name.Contains("If")) {
                // The target is a block inside a container. "BottomCollider"/"BottomCollider2"
                // belong to the container itself, so the block goes next to that container in its
                // parent; any other target puts it among the same container's children.
                if (lastHitCommands.transform.parent.name.Contains ("Loop")) {
                    if (lastHitCommands.name.Equals ("BottomCollider")) {
                        draggingObject.transform.SetParent (lastHitCommands.transform.parent.parent, false);
                    } else {
                        draggingObject.transform.SetParent (lastHitCommands.transform.parent.parent.GetComponent <LoopActionBlock> ().loopChildParent.transform, false);
                    }
                }
                else if (lastHitCommands.transform.parent.name.Contains("If"))
                {
                    if (lastHitCommands.name.Equals("BottomCollider2"))
                    {
                        draggingObject.transform.SetParent(lastHitCommands.transform.parent.parent, false);
                    }
                    else
                    {
                        draggingObject.transform.SetParent(lastHitCommands.transform.parent.parent.GetComponent<IfActionBlock>().ifChildParent.transform, false);
                    }
                }

                // Three levels above the target is the outer container's child parent when the
                // target sits two containers deep, so the new block gets the narrow width.
                if (lastHitCommands.transform.parent.parent.parent.name.Contains ("Loop") || lastHitCommands.transform.parent.parent.parent.name.Contains("If")) {
                    if (!lastHitCommands.name.Contains ("BottomCollider")) {
                        RectTransform rt = draggingObject.transform.GetComponent<RectTransform> ();
                        rt.sizeDelta = new Vector2 (410, rt.rect.height);

                        actionBlock.AdjustTubeLock(CommandManager.BlockParent.TwoLoopOrIf);
                    }
                }
                else if (!lastHitCommands.name.Contains ("BottomCollider")) {
                    RectTransform rt = draggingObject.transform.GetComponent<RectTransform> ();
                    rt.sizeDelta = new Vector2 (430, rt.rect.height);

                    actionBlock.AdjustTubeLock(CommandManager.BlockParent.OneLoopOrIf);
                }
            } else {
                draggingObject.transform.SetParent (currentMainPanel.transform, false);

                actionBlock.AdjustTubeLock(CommandManager.BlockParent.RootParent);
            }

            // A drop on a container's bottom takes that container's own width: 430 means it sits
            // inside one container, 463 means it sits at the root.
            if (lastHitCommands.name.Contains("BottomCollider"))
            {
                RectTransform loopParent = lastHitCommands.transform.parent.GetComponent<RectTransform>();
                RectTransform currentDragging = draggingObject.GetComponent<RectTransform>();

                if (loopParent.rect.width == 430)
                {
                    actionBlock.AdjustTubeLock(CommandManager.BlockParent.OneLoopOrIf);
                }
                else if (loopParent.rect.width == 463)
                {
                    actionBlock.AdjustTubeLock(CommandManager.BlockParent.RootParent);
                }

                currentDragging.sizeDelta = new Vector2(loopParent.rect.width, currentDragging.rect.height);
            }
        } else {
            draggingObject.transform.SetParent (currentMainPanel.transform, false);

            actionBlock.AdjustTubeLock(CommandManager.BlockParent.RootParent);

            if (didComeFromContainer) {
                draggingObject.transform.SetSiblingIndex (lastIndex);
            }
        }

        draggingObject.layer = 9;
        RectTransform draggingObjRT = draggingObject.GetComponent<RectTransform> ();
        // Top-left anchor and pivot make the localPosition values from FixCommandsPosition and
        // FixLoopCommand the block's top-left corner.
        draggingObjRT.anchorMin = new Vector2 (0, 1);
        draggingObjRT.anchorMax = new Vector2 (0, 1);
        draggingObjRT.pivot = new Vector2 (0, 1); 

        // Containers get a collider centered further left than plain blocks; the collider size is
        // the same for both.
        if (draggingObject.name.Contains("Loop") || draggingObject.name.Contains("If"))
        {
            draggingObject.GetComponent<BoxCollider>().center = new Vector3(150, -50, 0);
        }
        else {
            draggingObject.GetComponent<BoxCollider>().center = new Vector3(230, -50, 0);
        }
        draggingObject.GetComponent<BoxCollider>().size = new Vector3(400, 100, 250);

        // Order matters: the block first goes right after the target, a bottom-collider drop then
        // moves it right after its container, and a first-sibling drop overrides both.
        if (lastHitCommands != null) {            
            int siblingIndex = lastHitCommands.transform.GetSiblingIndex ();
            if (siblingIndex >= 0) {
                draggingObject.transform.SetSiblingIndex (siblingIndex + 1);
            }

            if (lastHitCommands.name.Contains("BottomCollider"))
            {
                draggingObject.transform.SetSiblingIndex(lastHitCommands.transform.parent.GetSiblingIndex() + 1);
            }
        }

        if (setAsFirstSibling) {
            draggingObject.transform.SetAsFirstSibling();
        }

        if (isItTheFirstCommand)
        {
            draggingObject.transform.SetAsLastSibling();
            isItTheFirstCommand = false;
        }

		// Tutorial hooks keyed by stage id and tutorial state; some also force the block to a set
		// sibling index when the tutorial expects it there.
		if (GameDataCtx.isShowTutorial) {
            if (AccountManager.instance.ChosenStageId == 6 && InGameTutorial.instance.GetTutorialState() == 1)
            {
                int siblingIndex = draggingObject.transform.GetSiblingIndex();
                if (siblingIndex == 1) {
                    InGameTutorial.instance.AddTutorialState();
                }
                else {
                    draggingObject.transform.SetSiblingIndex(2);
                }
                InGameTutorial.instance.Tut_1_05_01();
            }
            if (AccountManager.instance.ChosenStageId == 11) {
                if (InGameTutorial.instance.GetTutorialState() == 1 || InGameTutorial.instance.GetTutorialState() == 2) {
                    InGameTutorial.instance.AddTutorialState();
                    InGameTutorial.instance.Tut_1_07_03();
                }
            }
            if (AccountManager.instance.ChosenStageId == 79 && InGameTutorial.instance.GetTutorialState() == 3)
            {
                InGameTutorial.instance.AddTutorialState();
                InGameTutorial.instance.Tut_1_08_01();
            }
            if (AccountManager.instance.ChosenStageId == 105) {
                if (InGameTutorial.instance.GetTutorialState() == 2 || InGameTutorial.instance.GetTutorialState() == 3) {
                    InGameTutorial.instance.AddTutorialState();
                    InGameTutorial.instance.Tut_2_05_02();
                }
            }
            if (AccountManager.instance.ChosenStageId == 182 && InGameTutorial.instance.GetTutorialState() == 3) {
                InGameTutorial.instance.AddTutorialState();
                InGameTutorial.instance.Tut_3_04_01();
            }
            if (AccountManager.instance.ChosenStageId == 206 && InGameTutorial.instance.GetTutorialState() == 7) {
                InGameTutorial.instance.AddTutorialState();
                InGameTutorial.instance.Tut_3_06_02();
            }
        }

        // A drop at index 0 advances this tutorial state; any other drop is moved to index 1.
        if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 97)
        {
            int stageThirteenState = InGameTutorial.instance.GetLevelOneStageThirteenState();
            if (stageThirteenState == 1)
            {
                int siblingIndex = draggingObject.transform.GetSiblingIndex();
                if (siblingIndex == 0)
                {
                    InGameTutorial.instance.SetLevelOneStageThirteenState(2);
                }
                else
                {
                    draggingObject.transform.SetSiblingIndex(1);
                }
            }
        }

        //microbheavior drag command logging. we consider two panel: normal or function panel.
        int posInPanel = GetCurrentPositionInPanel(draggingObject);
        // Logs the accepted drop with the block's position and snapshots of all three panels.
        MicroBehaviourManager.instance.AddDragCommandLog(false, actionBlock.commandAction, GetCurrentPanelInMicroBehaviorEquivalent(), posInPanel,
                                                         GetAnswerJson(CommandManager.Panel.MainPanel), 
                                                         GetAnswerJson(CommandManager.Panel.FunctionOne), 
                                                         GetAnswerJson(CommandManager.Panel.FunctionTwo));
        HideFirstBarLine();
        FixLoopCommand();
        FixCommandsPosition();
    }

    /// <summary>
    /// Any panel other than main or function one is reported as Function2.
    /// </summary>
    public MicroBehaviourEnum.Panel GetCurrentPanelInMicroBehaviorEquivalent()
    {
        MicroBehaviourEnum.Panel result;
        if( currentMainPanel == mainPanel )
        {
            result = MicroBehaviourEnum.Panel.Main;
        }
        else if( currentMainPanel == functionOne )
        {
            result = MicroBehaviourEnum.Panel.Function1;
        }
        else
        {
            result = MicroBehaviourEnum.Panel.Function2;
        }

        return result;
    }

    /// <summary>
    /// Uses up one count on every palette button with this action; unlike FindAndAddCommandLimit,
    /// "Clone" buttons are not skipped.
    /// </summary>
    public void FindAndDeductCommandLimit(CommandManager.CommandActions _commandAction)
    {
        foreach(Transform button in buttonsContainer.transform)
        {
            ActionBlocks actionButton = button.GetComponent<ActionBlocks>();
            if (actionButton.commandAction == _commandAction)
            {
                actionButton.DeductCountToLimit();
            }
        }
    }

    /// <summary>
    /// Returns one use to each matching palette button; names containing "Clone" are skipped so
    /// only the original buttons are credited.
    /// </summary>
    public void FindAndAddCommandLimit(CommandManager.CommandActions _commandAction)
    {
        foreach(Transform button in buttonsContainer.transform)
        {
            if (button.name.Contains("Clone")) //checking for dynamically instantiated buttons
            {
                continue;
            }
            ActionBlocks actionBlocks = button.GetComponent<ActionBlocks>();
            if (actionBlocks.commandAction == _commandAction)
            {
                actionBlocks.AddCountToLimit();
            }
        }
    }

    /// <summary>
    /// Restores a block's layout after a move: width follows its depth (410 two containers deep,
    /// 430 one deep, a root block keeps its width), then the plain-block collider is set and the
    /// panel re-laid out.
    /// </summary>
    public void ResetCommandToOldPosition(GameObject commandBlock)
    {
        commandBlock.layer = 9;
        RectTransform draggingObjRT = commandBlock.GetComponent<RectTransform>();
        draggingObjRT.anchorMin = new Vector2(0, 1);
        draggingObjRT.anchorMax = new Vector2(0, 1);
        draggingObjRT.pivot = new Vector2(0, 1);

        // lp is the block's container and lpp the container above that one.
        Transform lp = commandBlock.transform.parent.parent;
        Transform lpp = lp.transform.parent.parent;

        RectTransform rt = commandBlock.GetComponent<RectTransform>();
        if (lpp.name.Contains("Loop") || lpp.name.Contains("If"))
        {
            rt.sizeDelta = new Vector2(410, rt.rect.height);

            commandBlock.GetComponent<ActionBlocksAnswer>().AdjustTubeLock(CommandManager.BlockParent.TwoLoopOrIf);
        }
        else if (lp.name.Contains("Loop") || lp.name.Contains("If"))
        {
            rt.sizeDelta = new Vector2(430, rt.rect.height);

            commandBlock.GetComponent<ActionBlocksAnswer>().AdjustTubeLock(CommandManager.BlockParent.OneLoopOrIf);
        }

        commandBlock.GetComponent<BoxCollider>().center = new Vector3(230, -50, 0);
        commandBlock.GetComponent<BoxCollider>().size = new Vector3(400, 100, 250);

        HideFirstBarLine();
        FixLoopCommand();
        FixCommandsPosition();
    }

    /// <summary>
    /// Lays out the children of each top-level Loop/If in the current panel at x -212.5, stacked
    /// downward with 8-unit gaps, and sets the container height to their total plus 175. Example:
    /// two 100-high children sit at 0 and -108, total 216, container height 391. Nested containers
    /// are resized first so their new height is used in the stacking.
    /// </summary>
    public void FixLoopCommand()
    {
        foreach (Transform child in currentMainPanel.transform)
        {
            float posYChild = 0;
            float loopHeight = 0;
            if (child.name.Contains("Loop"))
            {
                Transform childPanelInLoop = child.GetComponent<LoopActionBlock>().loopChildParent.transform;
                foreach (Transform child2 in childPanelInLoop.transform)
                {
                    if (child2.name.Contains("Loop") || child2.name.Contains("If"))
                    {
                        RecursiveFixLoopChildPosition(child2.gameObject);
                    }
                    child2.localPosition = new Vector3(-212.5f, posYChild, 0);
                    posYChild = posYChild - child2.GetComponent<RectTransform>().rect.height - 8;
                    loopHeight = loopHeight + child2.GetComponent<RectTransform>().rect.height + 8;
                }
                child.GetComponent<RectTransform>().sizeDelta = new Vector2(child.GetComponent<RectTransform>().rect.width, loopHeight + 175);
            }
            else if (child.name.Contains("If"))
            {
                Transform childPanelInLoop = child.GetComponent<IfActionBlock>().ifChildParent.transform;
                foreach (Transform child2 in childPanelInLoop.transform)
                {
                    if (child2.name.Contains("If") || child2.name.Contains("Loop"))
                    {
                        RecursiveFixLoopChildPosition(child2.gameObject);
                    }
                    child2.localPosition = new Vector3(-212.5f, posYChild, 0);
                    posYChild = posYChild - child2.GetComponent<RectTransform>().rect.height - 8;
                    loopHeight = loopHeight + child2.GetComponent<RectTransform>().rect.height + 8;
                }
                child.GetComponent<RectTransform>().sizeDelta = new Vector2(child.GetComponent<RectTransform>().rect.width, loopHeight + 175);
            }
        }
    }

    /// <summary>
    /// Same stacking for a nested container, recursing into deeper ones; here each child is placed
    /// before its own contents are re-laid out.
    /// </summary>
    public void RecursiveFixLoopChildPosition(GameObject parentObject)
    {
        float posYChild = 0;
        float loopHeight = 0;
        if (parentObject.name.Contains("Loop"))
        {
            foreach (Transform child2 in parentObject.GetComponent<LoopActionBlock>().loopChildParent.transform)
            {
                child2.localPosition = new Vector3(-212.5f, posYChild, 0);
                posYChild = posYChild - child2.GetComponent<RectTransform>().rect.height - 8;
                loopHeight = loopHeight + child2.GetComponent<RectTransform>().rect.height + 8;
                if (child2.name.Contains("Loop") || child2.name.Contains("If"))
                {
                    RecursiveFixLoopChildPosition(child2.gameObject);
                }
            }
            parentObject.GetComponent<RectTransform>().sizeDelta = new Vector2(parentObject.GetComponent<RectTransform>().rect.width, loopHeight + 175);
        }
        else if (parentObject.name.Contains("If"))
        {
            foreach (Transform child2 in parentObject.GetComponent<IfActionBlock>().ifChildParent.transform)
            {
                child2.localPosition = new Vector3(-212.5f, posYChild, 0);
                posYChild = posYChild - child2.GetComponent<RectTransform>().rect.height - 8;
                loopHeight = loopHeight + child2.GetComponent<RectTransform>().rect.height + 8;
                if (child2.name.Contains("Loop") || child2.name.Contains("If"))
                {
                    RecursiveFixLoopChildPosition(child2.gameObject);
                }
            }
            parentObject.GetComponent<RectTransform>().sizeDelta = new Vector2(parentObject.GetComponent<RectTransform>().rect.width, loopHeight + 175);
        }
    }

    /// <summary>
    /// Empties a Loop/If before removal: nested containers are handled first, locked children move
    /// to the end of the current panel at the root width 463, and unlocked ones refund their
    /// palette count. The children are copied to a list first because reparenting while enumerating
    /// the transform would change the collection. Only a call with doDestroyObject set destroys the
    /// block.
    /// </summary>
    public void CheckForLockedBlock(GameObject loopBlock, bool doDestroyObject)
    {
        List<Transform> loopObjects = new List<Transform>();

        if (loopBlock.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.Loop)
        {
            foreach (Transform child in loopBlock.GetComponent<LoopActionBlock>().loopChildParent.transform)
            {
                loopObjects.Add(child);
            }
        }
        else if (loopBlock.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.If)
        {
            foreach (Transform child in loopBlock.GetComponent<IfActionBlock>().ifChildParent.transform)
            {
                loopObjects.Add(child);
            }
        }

        foreach (Transform child in loopObjects)
        {
            if (child.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.Loop || child.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.If)
            {
                CheckForLockedBlock(child.gameObject, false);
            }

            if (child.GetComponent<ActionBlocksAnswer>().GetIsLockedValue())
            {
                //Moving locked command blocks back to main
                child.SetParent(currentMainPanel.transform);
                child.SetAsLastSibling();

                // Runs after the move to the current panel; the lines below then give the block
                // the root width and tube lock.
                ResetCommandToOldPosition(child.gameObject);

                RectTransform rt = child.transform.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(463, rt.rect.height);

                child.GetComponent<ActionBlocksAnswer>().AdjustTubeLock(CommandManager.BlockParent.RootParent);
            }
            else
            {
                FindAndAddCommandLimit(child.GetComponent<ActionBlocksAnswer>().commandAction);
            }
        }

        if (doDestroyObject)
        {
            loopBlock.transform.SetParent(null);
            Destroy(loopBlock.gameObject);
        }
    }
    
    /// <summary>
    /// Stacks the current panel's children from the top at x -208 with 12-unit gaps and sizes the
    /// panel to the total plus 125. Example: two 100-high blocks sit at 0 and -112, posY ends at
    /// 224 and the panel height is 349.
    /// </summary>
    public void FixCommandsPosition() {
        float posY = 0;
        foreach (Transform child in currentMainPanel.transform) {
            child.transform.localPosition = new Vector3 (-208, -posY, 0);

            posY += child.GetComponent<RectTransform> ().rect.height + 12;
        }

        // Counts blocks down to the second nesting level, the deepest stickToContainer allows: a
        // Loop holding one block and an If holding two blocks count 1 + 1 + 1 + 2 = 5.
        int count = 0;
        foreach (Transform child in currentMainPanel.transform) {
            if (child.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.Loop || child.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.If) {
                Transform panelToCheck = null;
                if (child.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.Loop)
                {
                    panelToCheck = child.GetComponent<LoopActionBlock>().loopChildParent.transform;
                }
                else if (child.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.If)
                {
                    panelToCheck = child.GetComponent<IfActionBlock>().ifChildParent.transform;
                }
                count++;

                foreach (Transform loopChild in panelToCheck) {
                    if (loopChild.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.Loop || loopChild.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.If)
                    {
                        Transform panelToCheck2 = null;
                        if (loopChild.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.Loop)
                        {
                            panelToCheck2 = loopChild.GetComponent<LoopActionBlock>().loopChildParent.transform;
                        }
                        else if (loopChild.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.If)
                        {
                            panelToCheck2 = loopChild.GetComponent<IfActionBlock>().ifChildParent.transform;
                        }
                        foreach (Transform loopChild2 in panelToCheck2)
                        {
                            count++;
                        }
                        count++;
                    }
                    else
                    {
                        count++;
                    }
                }
            }
            else {
                count++;
            }
        }

        // Only the current panel's count is refreshed; the other two keep their last value but
        // still take part in the over-limit check. A limit of -1 shows the bare count.
        if (currentMainPanel == mainPanel) {
            entireListCommandCount = count;
            commandsLimitText.text = entireListCommandCount + "/" + GameDataCtx.commandsAvailable;
            if (GameDataCtx.commandsAvailable == -1)
            {
                commandsLimitText.text = entireListCommandCount + "";
            }
        }
        if (currentMainPanel == functionOne) {
            functionOneCommandCount = count;
            functionOneLimitText.text = count + "/" + GameDataCtx.functionOneLimit;
            if (GameDataCtx.functionOneLimit == -1)
            {
                functionOneLimitText.text = functionOneCommandCount + "";
            }
        }
        if (currentMainPanel == functionTwo)
        {
            functionTwoCommandCount = count;
            functionTwoLimitText.text = count + "/" + GameDataCtx.functionTwoLimit;
            if (GameDataCtx.functionTwoLimit == -1)
            {
                functionTwoLimitText.text = functionTwoCommandCount + "";
            }
        }
        bool isCommandAvailable = true;
        // Any panel over a set limit makes ChangeSingleButton receive false.
        if (entireListCommandCount > GameDataCtx.commandsAvailable && GameDataCtx.commandsAvailable != -1 ||
            functionOneCommandCount > GameDataCtx.functionOneLimit && GameDataCtx.functionOneLimit != -1 ||
            functionTwoCommandCount > GameDataCtx.functionTwoLimit && GameDataCtx.functionTwoLimit != -1)
        {
            isCommandAvailable = false;
        }

        SetCommandsCountTextColor();
        multiplayerManager.ChangeSingleButton(isCommandAvailable);

        ScrollRect scrollRect = mainParentScrollRect;

        if (isFunctionOneOpen)
        {
            scrollRect = functionOneParentScrollRect;
        }
        else if (isFunctionTwoOpen)
        {
            scrollRect = functionTwoParentScrollRect;
        }

        // Resizing the content shifts the scroll position, so the value is read before and
        // restored after.
        float scrollRectVerticalNormalizedPos = scrollRect.verticalNormalizedPosition;

        RectTransform rt = currentMainPanel.GetComponent<RectTransform> ();
        rt.sizeDelta = new Vector2 (rt.rect.width, posY + 125);

        scrollRect.verticalNormalizedPosition = scrollRectVerticalNormalizedPos;
    }

    /// <summary>
    /// Red when a panel exceeds its limit (ignoring -1), otherwise blue for main and brown for the
    /// functions; each panel's text and its move-text counterpart change together.
    /// </summary>
    public void SetCommandsCountTextColor()
    {
        redTextColor = GameDataConstant.redColor;
        blueTextColor = GameDataConstant.blueColor;
        brownTextColor = GameDataConstant.functionBrownColor;

        if (entireListCommandCount > GameDataCtx.commandsAvailable && GameDataCtx.commandsAvailable != -1)
        {
            commandsLimitText.color = redTextColor;
            moveCommandsLimitText.color = redTextColor;
        }
        else
        {
            commandsLimitText.color = blueTextColor;
            moveCommandsLimitText.color = blueTextColor;
        }

        if (functionOneCommandCount > GameDataCtx.functionOneLimit && GameDataCtx.functionOneLimit != -1)
        {
            functionOneLimitText.color = redTextColor;
            moveFunctionOneLimitText.color = redTextColor;
        }
        else
        {
            functionOneLimitText.color = brownTextColor;
            moveFunctionOneLimitText.color = brownTextColor;
        }

        if (functionTwoCommandCount > GameDataCtx.functionTwoLimit && GameDataCtx.functionTwoLimit != -1)
        {
            functionTwoLimitText.color = redTextColor;
            moveFunctionTwoLimitText.color = redTextColor;
        }
        else
        {
            functionTwoLimitText.color = brownTextColor;
            moveFunctionTwoLimitText.color = brownTextColor;
        }
    }

    /// <summary>
    /// Shows the top insertion line of the open panel and makes the next drop land first.
    /// </summary>
    public void ShowFirstBarLine()
    {
        setAsFirstSibling = true;
        if (isFunctionOneOpen)
        {
            functionOneBarLine.SetActive(true);
        }
        else if (isFunctionTwoOpen)
        {
            functionTwoBarLine.SetActive(true);
        }
        else
        {
            firstBarLine.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the first-drop flag and all three top lines; stickToContainer calls it after each
    /// drop.
    /// </summary>
    public void HideFirstBarLine()
    {
        setAsFirstSibling = false;
        functionOneBarLine.SetActive(false);
        functionTwoBarLine.SetActive(false);
        firstBarLine.SetActive(false);
    }

    /// <summary>
    /// A picker block whose name lacks "Loop" is treated as an If.
    /// </summary>
    public void TempLoopContainerButton() {
        if (TempLoopIfBlock != null) {
            if (TempLoopIfBlock.name.Contains("Loop")){
                TempLoopIfBlock.GetComponent<LoopActionBlock>().CloseLoopCounterPanel();
            }
            else {
                TempLoopIfBlock.GetComponent<IfActionBlock>().CloseLoopCounterPanel();
            }
        }
    }
    #endregion

    #region Methods for Main, Function One, Function Two
    public void CloseFunctionOnePanel()
    {
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "close_FunctionOne");

        if (GameDataCtx.isShowTutorial && AccountManager.instance.ChosenStageId == 206)
        {
            if (InGameTutorial.instance.GetTutorialState() == 5)
            {
                InGameTutorial.instance.AddTutorialState();
                InGameTutorial.instance.Tut_3_06_02();
            }
        }
        MicroBehaviourManager.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Main);
        ShowMainPanel();
    }

    public void CloseFunctionTwoPanel()
    {
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "close_FunctionTwo");

        MicroBehaviourManager.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Main);
        ShowMainPanel();
    }

    /// <summary>
    /// Switches only if another panel is showing, but always resets both tab sprites and the open
    /// flags. The stage check advances a tutorial step at state 7.
    /// </summary>
    public void ShowMainPanel() {
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 206)
        {
            print("InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() :: " + InGameTutorial.instance.GetLevelTwoStageFiftyTwoState());
            if (InGameTutorial.instance.GetLevelTwoStageFiftyTwoState() == 7)
            {
                InGameTutorial.instance.LevelTwoStageFiftyTwo();
            }
        }
        if (currentMainPanel != mainPanel) {
            SwitchCurrentPanel (mainPanel);
        }

        functionOneImages[0].sprite = functionImages[0];
        functionOneImages[1].sprite = functionImages[4];
        functionTwoImages[0].sprite = functionImages[2];
        functionTwoImages[1].sprite = functionImages[4];

        isFunctionOneOpen = false;
        isFunctionTwoOpen = false;
    }

    /// <summary>
    /// Switches to function one and swaps both tabs to their alternate sprites; the open flags are
    /// set last.
    /// </summary>
    public void FunctionOneCommand() {
        MicroBehaviourManager.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Function1);
        SwitchCurrentPanel (functionOne);

        functionOneImages[0].sprite = functionImages[1];
        functionOneImages[1].sprite = functionImages[5];
        functionTwoImages[0].sprite = functionImages[3];
        functionTwoImages[1].sprite = functionImages[5];

        isFunctionOneOpen = true;
        isFunctionTwoOpen = false;
    }

    public void FunctionTwoCommand()
    {
        MicroBehaviourManager.instance.AddSwitchPanelLog(MicroBehaviourEnum.Panel.Function2);
        SwitchCurrentPanel(functionTwo);

        functionOneImages[0].sprite = functionImages[1];
        functionOneImages[1].sprite = functionImages[5];
        functionTwoImages[0].sprite = functionImages[3];
        functionTwoImages[1].sprite = functionImages[5];

        isFunctionOneOpen = false;
        isFunctionTwoOpen = true;
    }

    /// <summary>
    /// Fades out the old panel, switches currentMainPanel at once, and 0.5 s later ShowPanel plays
    /// the fade-in and re-lays out. Invoke finds ShowPanel by its name, so the string must match
    /// the method name.
    /// </summary>
    private void SwitchCurrentPanel(GameObject panelToSwitchTo) {
        HidePanel ();
        currentMainPanel = panelToSwitchTo;
        Invoke ("ShowPanel", 0.5f);
    }

    /// <summary>
    /// Plays the fade-out for whichever panel is current, so it must run before currentMainPanel
    /// changes.
    /// </summary>
    private void HidePanel() {
        if (currentMainPanel == mainPanel) {
            commandsReaderAnimator.Play ("CommandsReaderMain_FadeOut", -1, 0);
        } else if (currentMainPanel == functionOne) {
            commandsReaderAnimator.Play ("CommandsReaderFunctionOne_FadeOut", -1, 0);
        } else {
            commandsReaderAnimator.Play ("CommandsReaderFunctionTwo_FadeOut", -1, 0);
        }
    }

    private void ShowPanel() {
        if (currentMainPanel == mainPanel) {
            commandsReaderAnimator.Play ("CommandsReaderMain_FadeIn", -1, 0);
        } else if (currentMainPanel == functionOne) {
            commandsReaderAnimator.Play ("CommandsReaderFunctionOne_FadeIn", -1, 0);
        } else {
            commandsReaderAnimator.Play ("CommandsReaderFunctionTwo_FadeIn", -1, 0);
        }

        FixCommandsPosition ();
    }
    #endregion

    public void SetStartButton()
    {
        multiplayerManager.SetCorrectStartButton();
    }

    /// <summary>
    /// Serializes a panel's block tree: order is the 1-based position among siblings, Loops add
    /// count and children, Ifs add condition and children, and function-call blocks embed the whole
    /// function panel as child, so each call repeats its contents. id keeps its default value.
    /// </summary>
    public List<AnswerJSON> CreateAnswer(GameObject panelToLoop) {
        int order = 1;
        List<AnswerJSON> answerList = new List<AnswerJSON> ();
        foreach (Transform actionBlock in panelToLoop.transform) {
            AnswerJSON answerJson = new AnswerJSON ();
            answerJson.order = order;

            CommandActions commandAction = actionBlock.GetComponent<ActionBlocksAnswer>().commandAction;

            answerJson.SetActionId(commandAction);

            if (commandAction == CommandActions.Loop) {
                answerJson.count = actionBlock.GetComponent<LoopActionBlock> ().loopCount;
                answerJson.child = CreateAnswer (actionBlock.GetComponent<LoopActionBlock> ().loopChildParent);
            }
            if (commandAction == CommandActions.If)
            {
                answerJson.condition = actionBlock.GetComponent<IfActionBlock>().ifConditionEnum;
                answerJson.child = CreateAnswer(actionBlock.GetComponent<IfActionBlock>().ifChildParent);
            }
            if (commandAction == CommandActions.FunctionOne) {
                answerJson.child = CreateAnswer(functionOne);
            }
            if (commandAction == CommandActions.FunctionTwo)
            {
                answerJson.child = CreateAnswer(functionTwo);
            }

            answerList.Add (answerJson);

            order++;
        }

        return answerList;
    }

    /// <summary>
    /// String form of GetAnswerJson, produced with JsonUtility; any value other than the two
    /// function panels selects main.
    /// </summary>
    public string GetAnswerJSON(Panel panelToLoop) {
        GameObject currentPanel = mainPanel;

        if (panelToLoop == Panel.FunctionOne) {
            currentPanel = functionOne;
        } else if (panelToLoop == Panel.FunctionTwo) {
            currentPanel = functionTwo;
        }

        EntireAnswerJSON entireAnswerJson = new EntireAnswerJSON ();
        entireAnswerJson.answer = CreateAnswer (currentPanel);

        string output = JsonUtility.ToJson (entireAnswerJson);
        return output;
    }

    public EntireAnswerJSON GetAnswerJson(Panel panelToLoop)
    {
        GameObject currentPanel = mainPanel;

        if (panelToLoop == Panel.FunctionOne)
        {
            currentPanel = functionOne;
        }
        else if (panelToLoop == Panel.FunctionTwo)
        {
            currentPanel = functionTwo;
        }

        EntireAnswerJSON entireAnswerJson = new EntireAnswerJSON();
        entireAnswerJson.answer = CreateAnswer(currentPanel);
        return entireAnswerJson;
    }

    /// <summary>
    /// Records one attempt from the main panel's answer and the current stars, collectables and
    /// time; order is 1-based.
    /// </summary>
    public void SaveCommandToList()
    {
        ResultTrialJSON result = new ResultTrialJSON();
        result.answer = CreateAnswer(mainPanel);
        result.starCollected = stageResult.GetResultStarCount();
        result.collectablesCollected = stageResult.GetTotalStars();
        result.timeSpend = stageResult.GetTimeSpent();
        result.order = resultTrials.trialsList.Count + 1;

        resultTrials.trialsList.Add(result);
    }

    public ResultTrialsJSON GetEntireGameResult()
    {
        return resultTrials;
    }

    #region Methods for Star Achievement

    /// <summary>
    /// Counts loops by repeat count across the main panel tree, recursing through Loop and If
    /// children; function panels are not scanned. Every loopCount must be one of the six enum
    /// values, since the dictionary only holds those keys. Example: a Loop(3) inside another
    /// Loop(3) gives LoopCountThree a count of 2.
    /// </summary>
    public Dictionary<LoopTypeEnum, StarConditionManager.LoopConditionJson> GetLoopConditionList()
    {
        loopConditionDict.Clear();

        loopConditionDict.Add(LoopTypeEnum.LoopCountOne, new StarConditionManager.LoopConditionJson(1));
        loopConditionDict.Add(LoopTypeEnum.LoopCountTwo, new StarConditionManager.LoopConditionJson(2));
        loopConditionDict.Add(LoopTypeEnum.LoopCountThree, new StarConditionManager.LoopConditionJson(3));
        loopConditionDict.Add(LoopTypeEnum.LoopCountFour, new StarConditionManager.LoopConditionJson(4));
        loopConditionDict.Add(LoopTypeEnum.LoopCountFive, new StarConditionManager.LoopConditionJson(5));
        loopConditionDict.Add(LoopTypeEnum.LoopCountInfinity, new StarConditionManager.LoopConditionJson(999));

        foreach (Transform actionBlock in mainPanel.transform)
        {
            CommandActions commandAction = actionBlock.GetComponent<ActionBlocksAnswer>().commandAction;
            if (commandAction == CommandActions.Loop)
            {
                int loopCount = actionBlock.GetComponent<LoopActionBlock>().loopCount;
                // The cast works because LoopTypeEnum values equal the repeat counts.
                loopConditionDict[(LoopTypeEnum)loopCount].loopCommandCount++;
                GetLoopCount(actionBlock.GetComponent<LoopActionBlock>().loopChildParent.transform);
            }
            if (commandAction == CommandActions.If)
            {
                GetLoopCount(actionBlock.GetComponent<IfActionBlock>().ifChildParent.transform);
            }
        }

        return loopConditionDict;
    }

    private void GetLoopCount(Transform parentBlock)
    {

        foreach (Transform actionBlock in parentBlock)
        {
            CommandActions commandAction = actionBlock.GetComponent<ActionBlocksAnswer>().commandAction;
            if (commandAction == CommandActions.Loop)
            {
                int loopCount = actionBlock.GetComponent<LoopActionBlock>().loopCount;
                loopConditionDict[(LoopTypeEnum)loopCount].loopCommandCount++;
                GetLoopCount(actionBlock.GetComponent<LoopActionBlock>().loopChildParent.transform);
            }
            if (commandAction == CommandActions.If)
            {
                GetLoopCount(actionBlock.GetComponent<IfActionBlock>().ifChildParent.transform);
            }
        }
    }

    /// <summary>
    /// Same walk for If blocks, counted by condition; every ifConditionEnum must be 1 to 4 to find
    /// its key.
    /// </summary>
    public Dictionary<IfTypeEnum, StarConditionManager.IfConditionJson> GetIfConditionList()
    {
        ifConditionDict.Clear();

        ifConditionDict.Add(IfTypeEnum.GoodCrystal, new StarConditionManager.IfConditionJson(1));
        ifConditionDict.Add(IfTypeEnum.CanGoLeft, new StarConditionManager.IfConditionJson(2));
        ifConditionDict.Add(IfTypeEnum.CanGoRight, new StarConditionManager.IfConditionJson(3));
        ifConditionDict.Add(IfTypeEnum.CantGoForward, new StarConditionManager.IfConditionJson(4));

        foreach (Transform actionBlock in mainPanel.transform)
        {
            CommandActions commandAction = actionBlock.GetComponent<ActionBlocksAnswer>().commandAction;
            if (commandAction == CommandActions.Loop)
            {
                GetIfCount(actionBlock.GetComponent<LoopActionBlock>().loopChildParent.transform);
            }
            if (commandAction == CommandActions.If)
            {
                int ifConditionEnum = actionBlock.GetComponent<IfActionBlock>().ifConditionEnum;
                ifConditionDict[(IfTypeEnum)ifConditionEnum].ifCommandCount++;
                GetIfCount(actionBlock.GetComponent<IfActionBlock>().ifChildParent.transform);
            }
        }

        return ifConditionDict;
    }

    private void GetIfCount(Transform parentBlock)
    {
        foreach (Transform actionBlock in parentBlock)
        {
            CommandActions commandAction = actionBlock.GetComponent<ActionBlocksAnswer>().commandAction;
            if (commandAction == CommandActions.Loop)
            {
                GetIfCount(actionBlock.GetComponent<LoopActionBlock>().loopChildParent.transform);
            }
            if (commandAction == CommandActions.If)
            {
                int ifConditionEnum = actionBlock.GetComponent<IfActionBlock>().ifConditionEnum;
                ifConditionDict[(IfTypeEnum)ifConditionEnum].ifCommandCount++;
                GetIfCount(actionBlock.GetComponent<IfActionBlock>().ifChildParent.transform);
            }
        }
    }
    #endregion

    #region Methods for Game Result
    public int GetFunctionOneCount()
    {
        functionOneCount = 0;
        GetFunctionCount(mainPanel, CommandActions.FunctionOne);
        return functionOneCount;
    }

    public int GetFunctionTwoCount()
    {
        functionTwoCount = 0;
        GetFunctionCount(mainPanel, CommandActions.FunctionTwo);
        return functionTwoCount;
    }
    
    /// <summary>
    /// Counts FunctionOne or FunctionTwo call blocks under panelParent, including inside Loops and
    /// Ifs, into the shared fields; called directly, it adds to the previous total.
    /// </summary>
    public void GetFunctionCount(GameObject panelParent, CommandActions actionToMatch)
    {
        foreach (Transform actionBlock in panelParent.transform)
        {
            CommandActions commandAction = actionBlock.GetComponent<ActionBlocksAnswer>().commandAction;
            if (commandAction == actionToMatch)
            {
                switch (actionToMatch)
                {
                    case CommandActions.FunctionOne: functionOneCount++; break;
                    case CommandActions.FunctionTwo: functionTwoCount++; break;
                }
            }
            if (commandAction == CommandActions.Loop)
            {
                GetFunctionCount(actionBlock.GetComponent<LoopActionBlock>().loopChildParent, actionToMatch);
            }
            if (commandAction == CommandActions.If)
            {
                GetFunctionCount(actionBlock.GetComponent<IfActionBlock>().ifChildParent, actionToMatch);
            }
        }
    }

    /// <summary>
    /// Zero-based pre-order index of a block in the main panel tree, nested blocks included.
    /// Example: main holds Move, Loop[Jump, Collect], Right; Collect gives 3. A block outside the
    /// main panel tree is never found, so the result is that tree's block count minus one.
    /// </summary>
    public int GetCurrentPositionInPanel(GameObject commandButton)
    {
        TraverseReturn t = TraverseThroughParent(commandButton, mainPanel.transform);

        return t.count - 1;
    }

    /// <summary>
    /// ctr counts each block at this level plus, for a container, every block inside it; on a match
    /// the walk stops, so count ends at the target's 1-based position. Example above: Move 1, Loop
    /// 2, then Jump and Collect add 2, giving 4.
    /// </summary>
    public TraverseReturn TraverseThroughParent(GameObject commandButton, Transform panelParent)
    {
        TraverseReturn traverseReturn = new TraverseReturn();

        int ctr = 0;
        
        foreach (Transform actionBlock in panelParent)
        {
            ctr++;

            if (actionBlock.gameObject == commandButton)
            {
                traverseReturn.isFound = true;
            }
            else
            {
                Transform loopParent = null;
                if (actionBlock.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.Loop)
                {
                    loopParent = actionBlock.GetComponent<LoopActionBlock>().loopChildParent.transform;
                }
                else if (actionBlock.gameObject.GetComponent<ActionBlocksAnswer>().commandAction == CommandActions.If)
                {
                    loopParent = actionBlock.GetComponent<IfActionBlock>().ifChildParent.transform;
                } 

                if (loopParent != null) {
                    TraverseReturn t = new TraverseReturn();
                    t = TraverseThroughParent(commandButton, loopParent);
                    ctr += t.count;
                    traverseReturn.isFound = t.isFound;
                }
            }

            if (traverseReturn.isFound)
                break;// stop whatever your doing

        }
        traverseReturn.count = ctr;

        return traverseReturn;
    }
    #endregion

    #region Methods for Preview
    /// <summary>
    /// The fade plays only when visibility really changes; the palette is shown or hidden on every
    /// call.
    /// </summary>
    public void SetCommandUIVisibleForPreviewMode(bool isVisible)
    {
        if(isVisible && !isPreviewPanelShowing)
        {
            ShowPanel();
            isPreviewPanelShowing = true;
        }
        else if(!isVisible && isPreviewPanelShowing)
        {
            HidePanel();
            isPreviewPanelShowing = false;
        }

        buttonsContainer.SetActive(isVisible);
    }
    #endregion

    #region Answer Data
    /// <summary>
    /// Wrapper holding a single answer list, since JsonUtility serializes objects rather than bare
    /// lists.
    /// </summary>
    public class EntireAnswerJSON
    {
        public List<AnswerJSON> answer;
    }

    /// <summary>
    /// One block in a serialized answer: actionId is the CommandActions value, count and condition
    /// are set only for Loop and If, and child holds nested blocks or a function's contents.
    /// </summary>
    [System.Serializable]
    public class AnswerJSON
    {
        public int id;
        public int order;
        public int actionId;
        public int count;
        public int condition;
        public List<AnswerJSON> child;

        public CommandActions GetCommandActions()
        {
            return (CommandActions)actionId;
        }

        public void SetActionId(CommandActions commandAction)
        {
            actionId = (int)commandAction;
        }

        /// <summary>
        /// Unknown counts fall back to LoopCountOne; count 7, for example, returns LoopCountOne.
        /// </summary>
        public LoopTypeEnum GetLoopTypeEnum()
        {
            switch (count)
            {
                case 1: return LoopTypeEnum.LoopCountOne;
                case 2: return LoopTypeEnum.LoopCountTwo;
                case 3: return LoopTypeEnum.LoopCountThree;
                case 4: return LoopTypeEnum.LoopCountFour;
                case 5: return LoopTypeEnum.LoopCountFive;
                case 999: return LoopTypeEnum.LoopCountInfinity;
                default: return LoopTypeEnum.LoopCountOne;
            }
        }

        /// <summary>
        /// Unknown conditions fall back to CanGoLeft.
        /// </summary>
        public IfTypeEnum GetIfTypeEnum()
        {
            switch (condition)
            {
                case 1: return IfTypeEnum.GoodCrystal;
                case 2: return IfTypeEnum.CanGoLeft;
                case 3: return IfTypeEnum.CanGoRight;
                case 4: return IfTypeEnum.CantGoForward;
                default: return IfTypeEnum.CanGoLeft;
            }
        }
    }

    [System.Serializable]
    public class ResultTrialsJSON
    {
        public List<ResultTrialJSON> trialsList;

        public ResultTrialsJSON()
        {
            trialsList = new List<ResultTrialJSON>();
        }

        public void Clear()
        {
            trialsList.Clear();
        }

        /// <summary>
        /// Returns 0 for an empty list.
        /// </summary>
        public int GetMaxStarCollected()
        {
            int maxStarCount = 0;

            foreach(ResultTrialJSON resultTrial in trialsList)
            {
                if(resultTrial.starCollected > maxStarCount)
                {
                    maxStarCount = resultTrial.starCollected;
                }
            }
            return maxStarCount;
        }
    }

    [System.Serializable]
    public class ResultTrialJSON
    {
        public List<AnswerJSON> answer;
        public int starCollected;
        public int collectablesCollected;
        public int timeSpend;
        public int order;
    }

    /// <summary>
    /// Server payload for synchronized playback: one entry per player, holding its id and answer
    /// list.
    /// </summary>
    [System.Serializable]
    public class CollaborationAnswerJson
    {
        public List<CollaborationPlayerCommands> playerCommands;
    }

    [System.Serializable]
    public class CollaborationPlayerCommands
    {
        public int amsID;
        public List<AnswerJSON> answers;
    }
    #endregion
}
