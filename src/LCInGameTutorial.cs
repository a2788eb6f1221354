/*
 * Runs the step-by-step in-game tutorials. For the chosen stage id, level key, game mode and
 * Learning Center program type it logs progress to MicroBehaviourManager, puts localized hint text
 * into TutorialManager's panel, toggles hand, arrow, swipe and dim overlays, and turns the run,
 * stop and reset buttons on or off. Awake publishes the scene object through the static instance
 * field, InitTutorial must run before anything that reads commandManager, and StartTutorial opens
 * each stage's first hint. Outside callers then advance a stage through its step method
 * (UpdateTutorialState when main-panel command counts change, the Level* and Tut_* methods on
 * other events); each switches on an integer counter that starts at 1. CheckIsBlockedRunButton and
 * CheckIsBlockedActionBlockAnswerDragging read the same counters, so every state change here also
 * changes what the player is allowed to do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only one stage is loaded at a time, so the generic tutorialState counter is shared by all Tut_*
/// methods, while older stages keep their own named counters; ResetTutorialObjects puts all of them
/// back to 1.
/// </summary>
public class LCInGameTutorial : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; it stays null until a scene object has woken, and a later Awake on
	/// another object replaces it.
	/// </summary>
	public static LCInGameTutorial instance = null;

	/// <summary>
	/// Swipe hint used by the camera-slide steps (stages 158 and 161, Level1Stage205, Tut_1_03_01,
	/// Tut_2_01_05, Tut_E_01_02); every step that shows it has a matching later step that hides it.
	/// </summary>
	public GameObject swipeAnimation;

	/// <summary>
	/// Reparented under tutorialOverlay while a swipe hint is shown, then moved back under
	/// inGameCanvas at sibling index 7 by Level1Stage205 and Level2Stage102.
	/// </summary>
	public Transform cameraSlider;

	/// <summary>
	/// Parent that cameraSlider is moved under during swipe steps.
	/// </summary>
	public Transform tutorialOverlay;

	/// <summary>
	/// Normal parent of cameraSlider, restored when a swipe step ends.
	/// </summary>
	public Transform inGameCanvas;

	/// <summary>
	/// Becomes true when tutorials are off or when a stage reaches its last hint, through
	/// SetTutorialFlowCompleted; only the Learning Center branch of StartTutorial sets it back to
	/// false.
	/// </summary>
	private bool isTutorialFlowCompleted;

	/// <summary>
	/// Set only in InitTutorial. Every main-panel command count read and every SetStartButton call
	/// goes to this one manager, so it is null until InitTutorial has run.
	/// </summary>
	private CommandManagerBase commandManager;

	//object to enabled
	public GameObject goodHandObject;

	/// <summary>
	/// Turn-left cue hidden once the first command lands on the main panel in stage 157.
	/// </summary>
	public GameObject level2Stage003TurnLeft;

	/// <summary>
	/// Generic pointing hand; levelOneHandAnimator plays a different clip on it for each step.
	/// </summary>
	public GameObject levelOneTutorialHand;
	/// <summary>
	/// Hand pointing at the run button; every step that turns off runButtonAnimator hides it too.
	/// </summary>
	public GameObject levelOneStartHand;
	/// <summary>
	/// Plays named hand clips; most callers activate levelOneTutorialHand just before Play so the
	/// clip runs on an active object.
	/// </summary>
	public Animator levelOneHandAnimator;

	/// <summary>
	/// Enabling this animator draws attention to the run button; it is turned off again once the
	/// player has pressed run.
	/// </summary>
	public Animator runButtonAnimator;

	/// <summary>
	/// Hand that points at the reset button; hidden by ResetTutorialObjects and by the steps that
	/// handle the reset press.
	/// </summary>
	public GameObject resetButtonHand;

	/// <summary>
	/// First loop hand of stage 102, shown at state 1 of LevelEighteenTutorial.
	/// </summary>
	public GameObject levelEighteenLoopHand;
	/// <summary>
	/// Second loop hand of stage 102, shown at state 3 and hidden at state 4.
	/// </summary>
	public GameObject levelEighteenLoopHand2;

	/// <summary>
	/// Disabled while the stage 102 loop hands point at the main panel, and enabled again at state
	/// 4.
	/// </summary>
	public Scrollbar mainPanelScrollbar;

	/// <summary>
	/// Shared hand host for many drag hints; levelTwentyOneAnimator picks the clip, and most drag
	/// steps hide it once the expected command count is reached.
	/// </summary>
	public GameObject levelTwentyOneObject;
	/// <summary>
	/// Clip driver for levelTwentyOneObject; clip names such as Tutorial_CommandReaderMain_Hand2a
	/// are reused across several stages.
	/// </summary>
	public Animator levelTwentyOneAnimator;

	/// <summary>
	/// Reused as a hand in stages 163, 81 and 184, and by Tut_1_08_03 and Tut_3_04_03.
	/// </summary>
	public GameObject levelTwoStageNineHandObject;
	/// <summary>
	/// Second stage-163 hand, also reused at state 4 of Tut_1_07_02.
	/// </summary>
	public GameObject levelTwoStageNineHandObject2;

	/// <summary>
	/// Loop hand reused at state 2 of Tut_1_07_02 and state 5 of Tut_2_05_02.
	/// </summary>
	public GameObject levelTwoStageTenLoopHand;
	/// <summary>
	/// Second loop hand, shown at state 7 of Tut_2_05_02 and hidden at state 8.
	/// </summary>
	public GameObject levelTwoStageTenLoopHand2;

	/// <summary>
	/// First stage-206 hand, shown at state 3 and hidden at state 4 of LevelTwoStageFiftyTwo
	/// (states 2 and 3 of Tut_3_06_02).
	/// </summary>
	public GameObject levelTwoStageFiftyTwoHand;
	/// <summary>
	/// Second stage-206 hand, shown at state 6 and hidden at state 7 of LevelTwoStageFiftyTwo
	/// (states 5 and 6 of Tut_3_06_02).
	/// </summary>
	public GameObject levelTwoStageFiftyTwoHand2;

	/// <summary>
	/// Reset button object. Some steps hide the whole object and others only disable its Button
	/// component, which leaves it visible but not clickable.
	/// </summary>
	public GameObject resetButton;

	/// <summary>
	/// Only the Button component is toggled, so the stop button stays drawn while its clicks are
	/// ignored.
	/// </summary>
	public Button stopButton;

	/// <summary>
	/// Each direct child is deactivated by ResetTutorialObjects, so every tutorial object placed
	/// here starts hidden.
	/// </summary>
	public Transform allTutorialParentTransform;

	/// <summary>
	/// Children are deactivated on reset, like allTutorialParentTransform.
	/// </summary>
	public Transform tutorialAnimationParent;

	/// <summary>
	/// Children are deactivated on reset, like allTutorialParentTransform.
	/// </summary>
	public Transform tutorialAnimation2Parent;

	/// <summary>
	/// Hand over the x1 speed control, shown in the middle steps of Tut_1_01_04, Tut_2_01_04 and
	/// Tut_E_01_02; ResetTutorialFastForwardSpeed sets speed level 1 for those stages first.
	/// </summary>
	public GameObject fastForwardx1HandGameObject;

	/// <summary>
	/// Run button object; its Button component is switched on and off to hold the player on a step,
	/// and Tut_E_01_01 hides the whole object for a while.
	/// </summary>
	public GameObject runButton;

	//temp loop to indicate
	[HideInInspector]
	public GameObject TempLoopForTutorial;

	//temp gameobject to check
	[HideInInspector]
	public GameObject TempGameObjectToCheck;

	/// <summary>
	/// Per-stage counters for the older named stages. Each starts at 1, only moves forward inside
	/// this class, and is reset to 1 by ResetTutorialObjects.
	/// </summary>
	private int levelOneStageOneTutorialState = 1;

	/// <summary>
	/// Stage 86/156 flow: 1 waits for run, 2 is set by the delayed coroutine, 3 follows the stop
	/// press, 4 is set when the main panel is emptied. The run button is blocked at exactly 3, and
	/// dragging is blocked below 3.
	/// </summary>
	private int levelOneStageTwoTutorialState = 1;

	/// <summary>
	/// Stage 87/157 flow: stays 1 until more than one command is placed, 2 then waits for any
	/// further update, 3 ends the flow. Run and drag stay blocked below 3.
	/// </summary>
	private int levelOneStageThreeTutorialState = 1;

	/// <summary>
	/// Stage 97 counter; this class moves it from 2 to 3, while the 1 to 2 change comes through
	/// SetLevelOneStageThirteenState. Run is blocked and only one block can be dragged while it is
	/// 1.
	/// </summary>
	private int levelOneStageThirteenTutorialState = 1;

	/// <summary>
	/// Stage 102 counter, moved from 1 to 2 through SetLevelOneStageEighteenState and then stepped
	/// to 5 by LevelEighteenTutorial; run stays blocked below 4.
	/// </summary>
	private int levelOneStageEighteenTutorialState = 1;

	/// <summary>
	/// Stages 105 and 11 counter; it becomes 2 once more than one command sits on the main panel,
	/// and from then on LevelTwentyOneTutorial clears the panels instead of showing a hand.
	/// </summary>
	private int levelOneStageTwentyOneTutorialState = 1;

	/// <summary>
	/// Shared by stages 119 and 181; it becomes 2 when the second command is placed, which unblocks
	/// both run and dragging.
	/// </summary>
	private int levelOneStageThirtyFiveTutorialState = 1;

	/// <summary>
	/// Stage 163 counter. LevelTwoStageNineTutorial moves 2 to 3 and 4 to 5, so the 1 to 2 and 3 to
	/// 4 changes come through SetLevelTwoStageNineState.
	/// </summary>
	private int levelTwoStageNineTutorialState = 1;

	/// <summary>
	/// Stage 164 counter, driven by main-panel counts: 2 commands give 2, then 3 commands give 3,
	/// after which UpdateTutorialState returns at once.
	/// </summary>
	private int levelTwoStageTenTutorialState = 1;

	/// <summary>
	/// Stage 182 counter: LevelTwoStageTwentyEight steps 1 to 3, and UpdateTutorialState sets 4
	/// when the count reaches 4, which unblocks run.
	/// </summary>
	private int levelTwoStageTwentyEightTutorialState = 1;

	/// <summary>
	/// Stage 206 counter, running from 1 to 9 across LevelTwoStageFiftyTwo and UpdateTutorialState;
	/// the 3 to 4 change comes through SetLevelTwoStageFiftyTwoState.
	/// </summary>
	private int levelTwoStageFiftyTwoTutorialState = 1;

	/// <summary>
	/// Level1Stage205 counter; that method does not check the stage, so callers must call it only
	/// for that flow. It stops changing at 4.
	/// </summary>
	private int level1Stage205TutorialState = 1;

	/// <summary>
	/// Stage 161 counter; only its first step exists, so it goes from 1 to 2 once.
	/// </summary>
	private int level2Stage102TutorialState = 1;

	/// <summary>
	/// Generic counter shared by every Tut_* method and by the Explorer/HourOfCode checks. Several
	/// steps read it without incrementing, so leaving them depends on AddTutorialState.
	/// </summary>
	private int tutorialState = 1;

	[Header("Tutorial Arrows")]
	public GameObject threeArrows;
	/// <summary>
	/// Single arrow whose anchored position SetTutorialArrowIsActive takes from the stage tables
	/// below.
	/// </summary>
	public GameObject singleArrowObject;

	#region Show Tutorial Arrows

	/// <summary>
	/// Explorer arrow table: stage id to a list of anchored positions for singleArrowObject; a
	/// stage id missing from it means the arrow is hidden.
	/// </summary>
	private static readonly Dictionary<int, List<Vector2>> SINGLE_TUT_ARROW_STAGE_POS_DICT_EXPLORER = new Dictionary<int, List<Vector2>>()
	{
		{289, new List<Vector2>(){new Vector2(-380f, 875f)} },
		{290, new List<Vector2>(){new Vector2(-744.5f, 105.5f)} },
		{291, new List<Vector2>(){new Vector2(-744.5f, -96.5f)} },
		{299, new List<Vector2>(){new Vector2(-413f, 650f)} },
		{302, new List<Vector2>(){new Vector2(-413f, 650f)} },
	};

	/// <summary>
	/// HourOfCode arrow table; it has the first three Explorer stages but not 299 or 302, so calls
	/// for those two stages hide the arrow.
	/// </summary>
	private static readonly Dictionary<int, List<Vector2>> SINGLE_TUT_ARROW_STAGE_POS_DICT_HOC = new Dictionary<int, List<Vector2>>()
	{
		{289, new List<Vector2>(){new Vector2(-380f, 875f)} },
		{290, new List<Vector2>(){new Vector2(-744.5f, 105.5f)} },
		{291, new List<Vector2>(){new Vector2(-744.5f, -96.5f)} },
	};

	/// <summary>
	/// Full-version arrow table. Only 206 has two positions: index 0 is used by StartTutorial and
	/// index 1 by state 8 of Tut_3_06_02.
	/// </summary>
	private static readonly Dictionary<int, List<Vector2>> SINGLE_TUT_ARROW_STAGE_POS_DICT_FULL = new Dictionary<int, List<Vector2>>()
	{
		{50, new List<Vector2>(){new Vector2(-380f, 875f)} },
		{88, new List<Vector2>(){new Vector2(-744.5f, -96.5f)} },
		{51, new List<Vector2>(){new Vector2(-744.5f, -96.5f)} },
		{98, new List<Vector2>(){new Vector2(-731f, 717f)} },
		{10, new List<Vector2>(){new Vector2(-413f, 650f)} },
		{79, new List<Vector2>(){new Vector2(-416f, 394f)} },

		{155, new List<Vector2>(){new Vector2(-380f, 875f)} },
		{8, new List<Vector2>(){new Vector2(-744.5f, -96.5f)} },
		{71, new List<Vector2>(){new Vector2(-731f, 717f)} },
		{105, new List<Vector2>(){new Vector2(-731f, 717f)} },
		{106, new List<Vector2>(){new Vector2(-413f, 650f)} },
		{21, new List<Vector2>(){new Vector2(-400f, 530f)} },
		{182, new List<Vector2>(){new Vector2(-416f, 394f)} },
		{206, new List<Vector2>(){new Vector2(-744.5f, -500.5f), new Vector2(-380f, 875f)} },
	};

	#endregion

	#region Tutorial Command Labels

	/// <summary>
	/// Text fields that OnLangChanged fills with localized command names; each must be assigned and
	/// distinct because they become dictionary keys.
	/// </summary>
	[Header("Tutorial Command Labels")]
	public Text tutCmdLabel_North;
	public Text tutCmdLabel_South;
	public Text tutCmdLabel_Forward;
	public Text tutCmdLabel_TurnRight;
	public Text tutCmdLabel_TurnLeft;
	public Text tutCmdLabel_TurnRightLock;
	public Text tutCmdLabel_Collect;
	public Text tutCmdLabel_Loop;
	public Text tutCmdLabel_LoopToDrag;
	public Text tutCmdLabel_TurnRight2;
	public Text tutCmdLabel_TurnLeft2;
	public Text tutCmdLabel_Function1;
	public Text tutCmdLabel_Forward2;

	#endregion

	/// <summary>
	/// Runs before any Start, so other objects can reach instance in their own Start.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Must be called once the coding game manager has its command managers. It caches the first
	/// one, applies the MERS reset-button exceptions, resets or skips the tutorial, then localizes
	/// the labels.
	/// </summary>
	public void InitTutorial()
	{
		// Takes the first in-use manager; every later count read and SetStartButton call goes to
		// this one.
		commandManager = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0];

		// Learning Center always starts with the reset button visible; ResetTutorialObjects may
		// hide it again for some full-version stages.
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
		{
			resetButton.SetActive(true);
		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
		{
			// MERS shows the reset button, then hides it on level-1 stages whose tutorials guide
			// the player through the reset step or keep it out of reach.
			resetButton.SetActive(true);
			if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 50 || Singleton<AccountManager>.instance.ChosenStageId == 86 || Singleton<AccountManager>.instance.ChosenStageId == 87 || Singleton<AccountManager>.instance.ChosenStageId == 97
					|| Singleton<AccountManager>.instance.ChosenStageId == 102 || Singleton<AccountManager>.instance.ChosenStageId == 105 || Singleton<AccountManager>.instance.ChosenStageId == 119)
				{
					resetButton.SetActive(false);
				}
			}
			else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
			{
				// Level-2 counterpart of the list above, with its own stage ids.
				if (Singleton<AccountManager>.instance.ChosenStageId == 155 || Singleton<AccountManager>.instance.ChosenStageId == 156 || Singleton<AccountManager>.instance.ChosenStageId == 157
					|| Singleton<AccountManager>.instance.ChosenStageId == 161 || Singleton<AccountManager>.instance.ChosenStageId == 163 || Singleton<AccountManager>.instance.ChosenStageId == 164
					|| Singleton<AccountManager>.instance.ChosenStageId == 181 || Singleton<AccountManager>.instance.ChosenStageId == 182 || Singleton<AccountManager>.instance.ChosenStageId == 206)
				{
					resetButton.SetActive(false);
				}
			}
		}

		// With tutorials off, the flow is marked complete at once and the counters and objects are
		// not touched.
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			isTutorialFlowCompleted = true;
		}
		else
		{
			// With tutorials on, every counter goes back to 1 and every tutorial object is hidden
			// before StartTutorial opens the first hint.
			ResetTutorialObjects();
		}

		// Labels are localized on every init, whether or not tutorials are shown.
		OnLangChanged();
	}

	/// <summary>
	/// Fills the command labels from the active language. A Dictionary initializer throws on a null
	/// or repeated key, so every listed Text field must be set and different.
	/// </summary>
	void OnLangChanged()
	{
		Dictionary<Text, string> dict = new Dictionary<Text, string>() {
			{ tutCmdLabel_North, "NORTH" },
			{ tutCmdLabel_South, "SOUTH" },
			{ tutCmdLabel_Forward, "FORWARD" },
			{ tutCmdLabel_TurnRight, "TURN_RIGHT" },
			{ tutCmdLabel_TurnLeft, "TURN_LEFT" },
			{ tutCmdLabel_TurnRightLock, "TURN_RIGHT" },
			{ tutCmdLabel_Collect, "COLLECT" },
			{ tutCmdLabel_Loop, "LOOP" },
			{ tutCmdLabel_LoopToDrag, "LOOP" },
			{ tutCmdLabel_TurnRight2, "TURN_RIGHT" },
			{ tutCmdLabel_TurnLeft2, "TURN_LEFT" },
			{ tutCmdLabel_Forward2, "FORWARD" },
		};

		// Hands the whole label-to-key map to LanguageManager in one call.
		LanguageManager.Instance.SetWord(dict);

		// Function1 is not in the map because its text is the localized word followed by " 1", so
		// it gets the font and text here.
		tutCmdLabel_Function1.font = LanguageManager.Instance.GetFont();
		tutCmdLabel_Function1.text = LanguageManager.Instance.GetWord("FUNCTION") + " 1";
	}

	#region GetState and AddStage

	/// <summary>
	/// Read by the Check* methods and by outside code to decide which Tut_* step comes next.
	/// </summary>
	public int GetTutorialState()
	{
		return tutorialState;
	}

	/// <summary>
	/// The only way to advance tutorialState at the Tut_* steps that show a hand without
	/// incrementing (for example states 1, 2, 4, 6, 8 and 10 of Tut_E_01_01).
	/// </summary>
	public void AddTutorialState()
	{
		tutorialState++;
	}

	public bool GetIsTutorialFlowCompleted()
	{
		return isTutorialFlowCompleted;
	}

	/// <summary>
	/// One-way switch; only the Learning Center branch of StartTutorial clears the flag.
	/// </summary>
	public void SetTutorialFlowCompleted()
	{
		isTutorialFlowCompleted = true;
	}

	public int GetLevel1Stage205State()
	{
		return level1Stage205TutorialState;
	}

	public int GetLevelOneStageOneState()
	{
		return levelOneStageOneTutorialState;
	}

	public int GetLevelOneStageTwoState()
	{
		return levelOneStageTwoTutorialState;
	}

	/// <summary>
	/// Lets outside code move stage 86/156 between states; CheckIsBlockedRunButton and the drag
	/// check read the new value at once.
	/// </summary>
	public void SetLevelOneStageTwoState(int stateNum)
	{
		levelOneStageTwoTutorialState = stateNum;
	}

	public int GetLevelOneStageThreeState()
	{
		return levelOneStageThreeTutorialState;
	}

	public int GetLevelOneStageThirteenState()
	{
		return levelOneStageThirteenTutorialState;
	}

	/// <summary>
	/// Used from outside to move stage 97 from 1 to 2, which the next UpdateTutorialState turns
	/// into the second hint.
	/// </summary>
	public void SetLevelOneStageThirteenState(int stateNum)
	{
		levelOneStageThirteenTutorialState = stateNum;
	}

	public int GetLevelOneStageEighteenState()
	{
		return levelOneStageEighteenTutorialState;
	}

	/// <summary>
	/// Used from outside to move stage 102 from 1 to 2; LevelEighteenTutorial carries on from 2 to
	/// 5.
	/// </summary>
	public void SetLevelOneStageEighteenState(int stateNum)
	{
		levelOneStageEighteenTutorialState = stateNum;
	}

	public int GetLevelOneStageTwentyOneState()
	{
		return levelOneStageTwentyOneTutorialState;
	}

	public int GetLevelOneStageThirtyFiveState()
	{
		return levelOneStageThirtyFiveTutorialState;
	}

	public int GetLevelTwoStageNineState()
	{
		return levelTwoStageNineTutorialState;
	}

	/// <summary>
	/// Used from outside for the stage 163 changes that LevelTwoStageNineTutorial does not make (1
	/// to 2 and 3 to 4).
	/// </summary>
	public void SetLevelTwoStageNineState(int stateNum)
	{
		levelTwoStageNineTutorialState = stateNum;
	}

	public int GetLevelTwoStageTenState()
	{
		return levelTwoStageTenTutorialState;
	}

	public int GetLevelTwoStageTwentyEightState()
	{
		return levelTwoStageTwentyEightTutorialState;
	}

	public int GetLevelTwoStageFiftyTwoState()
	{
		return levelTwoStageFiftyTwoTutorialState;
	}

	/// <summary>
	/// Used from outside to move stage 206 from 3 to 4 after the first hand.
	/// </summary>
	public void SetLevelTwoStageFiftyTwoState(int stateNum)
	{
		levelTwoStageFiftyTwoTutorialState = stateNum;
	}

	#endregion

	#region Tutorial BG

	/// <summary>
	/// Keeps the overlay's RGB and sets alpha to 0.003, so the overlay stays active but nearly
	/// invisible and the scene behind it shows through.
	/// </summary>
	public void RemoveTutorialBackgroundDim()
	{
		Color color;
		var editableImage = TutorialManager.instance.overlay.GetComponent<Image>();
		color = new Color(editableImage.color.r, editableImage.color.g, editableImage.color.b, 0.003f);
		editableImage.color = color;
	}

	/// <summary>
	/// Sets the overlay alpha to 0.823 with the RGB unchanged; ResetTutorialObjects calls this, so
	/// every stage starts dimmed.
	/// </summary>
	public void AddTutorialBackgroundDim()
	{
		Color color;
		var editableImage = TutorialManager.instance.overlay.GetComponent<Image>();
		color = new Color(editableImage.color.r, editableImage.color.g, editableImage.color.b, 0.823f);
		editableImage.color = color;
	}

	#endregion

	/// <summary>
	/// Puts every counter back to 1, dims the overlay, hides all tutorial children and the reset
	/// hand, then decides reset-button visibility. InitTutorial calls it only when tutorials are
	/// shown.
	/// </summary>
	public void ResetTutorialObjects()
	{
		levelOneStageOneTutorialState = 1;
		levelOneStageTwoTutorialState = 1;
		levelOneStageThreeTutorialState = 1;
		levelOneStageThirteenTutorialState = 1;
		levelOneStageEighteenTutorialState = 1;
		levelOneStageTwentyOneTutorialState = 1;
		levelOneStageThirtyFiveTutorialState = 1;
		levelTwoStageNineTutorialState = 1;
		levelTwoStageTenTutorialState = 1;
		levelTwoStageTwentyEightTutorialState = 1;
		levelTwoStageFiftyTwoTutorialState = 1;

		level1Stage205TutorialState = 1;
		level2Stage102TutorialState = 1;

		tutorialState = 1;

		// Dims before hiding objects, so stages whose StartTutorial step does not remove the dim
		// show their first hint over a dimmed scene.
		AddTutorialBackgroundDim();

		//disable all childs
		foreach (Transform child in allTutorialParentTransform)
		{
			child.gameObject.SetActive(false);
		}

		foreach (Transform child in tutorialAnimationParent)
		{
			child.gameObject.SetActive(false);
		}

		foreach (Transform child in tutorialAnimation2Parent)
		{
			child.gameObject.SetActive(false);
		}

		resetButtonHand.SetActive(false);

		// Outside MERS every reset first shows the reset button; MERS keeps the visibility that
		// InitTutorial chose, and only the full-version Learning Center stages below hide it again
		// here.
		if (GameConfig.GameMode != GameConfigEnum.GameMode.MERS)
		{
			resetButton.SetActive(true);
		}
		// Stages 50, 86, 155 and 156 start without a reset button in full-version Learning Center.
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 50)
			{
				resetButton.SetActive(false);
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 86)
			{
				resetButton.SetActive(false);
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 155)
			{
				resetButton.SetActive(false);
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
			{
				resetButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Opens the first hint for the chosen stage. The tree is mode, then program type (Learning
	/// Center) or level key (MERS), then stage id. Each branch logs a start event, may remove the
	/// dim and place the arrow, sets the text and opens the panel. Single-hint stages also mark the
	/// flow complete at once.
	/// </summary>
	public void StartTutorial()
	{
		// Stops before the speed reset, so with tutorials off the animation speed is left as it
		// was.
		if (!GameDataCtx.isShowTutorial) //tutorial is not shown, so no need to start
		{
			return;
		}

		// Runs before any hint, so the stages whose later steps point at the x1 speed control
		// start at speed level 1.
		ResetTutorialFastForwardSpeed();

		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
		{
			// Only Learning Center reopens the flow here; a MERS stage keeps the value
			// InitTutorial set.
			isTutorialFlowCompleted = false;
			// Debug print of the level key.
			print("AccountManager.instance.ChosenLevelKey :: " + Singleton<AccountManager>.instance.ChosenLevelKey);

			// Explorer stage ids share their hint keys with HourOfCode, but log Explorer events
			// and also have stages 299 and 302.
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip1);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_01_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.Instance.ChosenStageId == 290)
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0102_Tip1);
					// The arrow is placed from the Explorer table before the dim is removed; 290
					// has an entry, so the arrow shows.
					SetTutorialArrowIsActive(true);

					RemoveTutorialBackgroundDim();
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_02_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.Instance.ChosenStageId == 291)
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0103_Tip1);
					SetTutorialArrowIsActive(true);
					RemoveTutorialBackgroundDim();
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_03_1"));
					TutorialManager.instance.OpenTutorialPanel();
					// Stage 291 has only this hint, so the flow is complete as soon as it opens.
					SetTutorialFlowCompleted();
				}
				else if (Singleton<AccountManager>.Instance.ChosenStageId == 293)
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0105_Tip1);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_05_1"));
					TutorialManager.instance.OpenTutorialPanel();
					SetTutorialFlowCompleted();
				}

				// Starts a second if-chain, but its stage ids differ from the chain above, so at
				// most one branch runs.
				if (Singleton<AccountManager>.instance.ChosenStageId == 299) //E_02_01
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0201_Tip1);
					RemoveTutorialBackgroundDim();
					SetTutorialArrowIsActive(true);

					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_02_01_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.Instance.ChosenStageId == 302) //E_02_04
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0204_Tip1);

					RemoveTutorialBackgroundDim();
					// Stage 302 shares its arrow position with 299 in the Explorer table.
					SetTutorialArrowIsActive(true);

					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_02_04_1"));
					TutorialManager.instance.OpenTutorialPanel();
					SetTutorialFlowCompleted();
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				// Same stages and hint keys as Explorer, but logs HourOfCode events, and there is
				// no 299/302 step.
				if (Singleton<AccountManager>.Instance.ChosenStageId == 289) //H_E_01_01
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip1);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_01_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.Instance.ChosenStageId == 290) // H_E_01_02
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0102_Tip1);
					SetTutorialArrowIsActive(true);

					RemoveTutorialBackgroundDim();
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_02_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.Instance.ChosenStageId == 291) // H_E_01_03
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0103_Tip1);
					SetTutorialArrowIsActive(true);

					RemoveTutorialBackgroundDim();
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_03_1"));
					TutorialManager.instance.OpenTutorialPanel();
					SetTutorialFlowCompleted();
				}
				else if (Singleton<AccountManager>.Instance.ChosenStageId == 293) // H_E_01_05
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0105_Tip1);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_05_1"));
					TutorialManager.instance.OpenTutorialPanel();
					SetTutorialFlowCompleted();
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				// Full version groups stages by level key; the same stage id may appear under
				// different keys in MERS.
				if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
				{
					if (Singleton<AccountManager>.instance.ChosenStageId == 50)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEONE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 86)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 87)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 88)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10104_Tip01);
						SetTutorialArrowIsActive(true);
						RemoveTutorialBackgroundDim();
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_01_04_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 1) //level one stage three
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10301_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_03_01_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 51)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10401_Tip01);
						SetTutorialArrowIsActive(true);
						RemoveTutorialBackgroundDim();
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_04_01_1"));
						TutorialManager.instance.OpenTutorialPanel();
						// Stage 51 ends with this single hint; Tut_1_04_01 only hides the arrow
						// later.
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 6)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10501_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_05_01_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 98) //level one stage twenty seven
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10504_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYSEVEN_ONE"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 10) //level one stage eighteen
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10702_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_07_02_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 11) //level one stage twenty one
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10703_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_ONE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 79) //level two stage twenty eight
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10801_Tip01);
						SetTutorialArrowIsActive(true);
						RemoveTutorialBackgroundDim();
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_ONE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 81)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10803_Tip01);
						RemoveTutorialBackgroundDim();
						levelTwoStageNineHandObject.SetActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_08_03_1"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 67)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10807_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_08_07_1"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
				{
					if (Singleton<AccountManager>.instance.ChosenStageId == 155)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20101_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEONE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_02_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 157)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_03_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 8)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20104_Tip01);
						SetTutorialArrowIsActive(true);
						RemoveTutorialBackgroundDim();
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_04_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 158)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20105_Tip01);
						RemoveTutorialBackgroundDim();
						swipeAnimation.SetActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_102_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 159)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20106_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_06_1"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 69) //level two stage 02-03-01
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20301_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_03_01_1"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 71) //level two stage 02-03-03
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20303_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_03_03_1"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_05_02_1"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 106)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20503_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYTWO_ONE"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 21)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20702_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_ONE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenLevelKey == 3)
				{
					// Level-3 stages in the full version; Tut_3_04_01, Tut_3_04_03 and Tut_3_06_02
					// carry on from here.
					if (Singleton<AccountManager>.instance.ChosenStageId == 182) //level three stage four
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_ONE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 184)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30403_Tip01);
						RemoveTutorialBackgroundDim();
						levelTwoStageNineHandObject.SetActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_3_04_03_1"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 191)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30410_Tip01);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_3_04_10_1"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 206)
					{
						// Stage 206 takes index 0 of its two arrow positions; index 1 is used
						// later by Tut_3_06_02.
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip01);
						RemoveTutorialBackgroundDim();
						SetTutorialArrowIsActive(true);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_ONE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
				}
			}
		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
		{
			if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 50)
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip01);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 86)
				{
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip01);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 87)
				{
					// Stage 87 in MERS hides the reset button and also disables its Button
					// component.
					Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip01);
					resetButton.SetActive(false);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE"));
					TutorialManager.instance.OpenTutorialPanel();
					resetButton.GetComponent<Button>().enabled = false;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 88)
				{
					// The arrow table is still chosen by LCSelectedProgramType even in MERS; if
					// that type matches none of the three tables, the arrow is hidden with a
					// warning.
					SetTutorialArrowIsActive(true);
					RemoveTutorialBackgroundDim();
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_01_04_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 97)
				{
					// Stage 97 shows text only; UpdateTutorialState and
					// LevelOneStageThirteenTutorial show the drag hand.
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTEEN"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 102) //level one stage 18
				{
					// Stage 102 shows text only; LevelEighteenTutorial runs its loop-hand steps.
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
				{
					RemoveTutorialBackgroundDim();
					SetTutorialArrowIsActive(true);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 106) //level one stage twenty two
				{
					RemoveTutorialBackgroundDim();
					SetTutorialArrowIsActive(true);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYTWO_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 119) //level one stage thirty five
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
			}
			else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
			{
				// MERS level-2 stages; 182, 184, 191 and 206 sit under this level key here, while
				// the full version lists them under level 3.
				if (Singleton<AccountManager>.instance.ChosenStageId == 155)
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEONE"));
					TutorialManager.instance.OpenTutorialPanel();


				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 157)
				{
					resetButton.SetActive(false);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE"));
					TutorialManager.instance.OpenTutorialPanel();
					resetButton.GetComponent<Button>().enabled = false;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 158)
				{
					RemoveTutorialBackgroundDim();
					swipeAnimation.SetActive(true);
					// cameraSlider moves under the overlay while the swipe shows; for stage 161,
					// Level2Stage102 moves it back.
					cameraSlider.SetParent(tutorialOverlay);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_102_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 159)
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_06_1"));
					TutorialManager.instance.OpenTutorialPanel();

				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 161)
				{
					RemoveTutorialBackgroundDim();
					swipeAnimation.SetActive(true);
					cameraSlider.SetParent(tutorialOverlay);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_102_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 163)
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGENINE_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 164)
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETEN_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 107) //level two stage twenty seven
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYSEVEN_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 181)
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 182) //level three stage four
				{					
					RemoveTutorialBackgroundDim();
					SetTutorialArrowIsActive(true);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 184)
				{					
					RemoveTutorialBackgroundDim();
					levelTwoStageNineHandObject.SetActive(true);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_3_04_03_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 191)
				{
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_08_07_1"));
					TutorialManager.instance.OpenTutorialPanel();
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 206)
				{
					// Stage 206 keeps the reset button visible but makes it unclickable.
					resetButton.GetComponent<Button>().enabled = false;
					RemoveTutorialBackgroundDim();
					SetTutorialArrowIsActive(true);
					TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_ONE"));
					TutorialManager.instance.OpenTutorialPanel();
				}

			}
		}
	}

	/// <summary>
	/// Sets animation speed level 1 for stages whose steps point at the x1 speed control (88 and 8
	/// in the full version, 290 in Explorer and HourOfCode) and for 88 and 158 in MERS. The cast
	/// fails if the scene manager is not a SingleModeGameSceneManager.
	/// </summary>
	private void ResetTutorialFastForwardSpeed()
	{
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
		{
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				switch (Singleton<AccountManager>.instance.ChosenStageId)
				{
					case 290:
						((SingleModeGameSceneManager)SingleModeGameSceneManager.Instance).ChangeAnimSpeedLevel(1);
						break;
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				switch (Singleton<AccountManager>.instance.ChosenStageId)
				{
					case 290:
						((SingleModeGameSceneManager)SingleModeGameSceneManager.Instance).ChangeAnimSpeedLevel(1);
						break;
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				switch (Singleton<AccountManager>.instance.ChosenStageId)
				{
					case 88:
					case 8:
						((SingleModeGameSceneManager)SingleModeGameSceneManager.Instance).ChangeAnimSpeedLevel(1);
						break;
				}
			}
		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
		{
			switch (Singleton<AccountManager>.instance.ChosenStageId)
			{
				case 88:
				case 158:
					((SingleModeGameSceneManager)SingleModeGameSceneManager.Instance).ChangeAnimSpeedLevel(1);
					break;
			}
		}
	}

	/// <summary>
	/// Shows the hand for the level-1/level-2 opening stages at the point set by their counters. It
	/// has no mode check, so the level key alone picks the branch.
	/// </summary>
	public void SetTutorialHand()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 50) //level one stage first
			{
				levelOneTutorialHand.SetActive(true);
				levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1");
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 86) //level one stage two
			{
				// While stage two waits for run or stop (states 1 and 2), the run button animator
				// is turned on to point at it.
				if (levelOneStageTwoTutorialState == 1 || levelOneStageTwoTutorialState == 2)
				{
					runButtonAnimator.enabled = true;
				}
				else if (levelOneStageTwoTutorialState == 3)
				{
					// At state 3 it replays the state-3 branch of the click handler, which
					// disables the run Button and starts the throw-away hand.
					LevelOneStageTwoTutorialStartButtonClick();
				}
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 87) //level one stage three
			{
				if (levelOneStageThreeTutorialState == 1)
				{
					levelOneTutorialHand.SetActive(true);
					levelOneHandAnimator.Play("Tutorial_MainHand2_L1S3");
				}
				else if (levelOneStageThreeTutorialState == 2)
				{
					// Stage three at state 2 waits for a reset, so the reset hand is shown.
					resetButtonHand.SetActive(true);
				}
			}
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 155) //level one stage first
			{
				levelOneTutorialHand.SetActive(true);
				levelOneHandAnimator.Play("Tutorial_MainHand_L1S1");
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 156) //level one stage two
			{
				if (levelOneStageTwoTutorialState == 1 || levelOneStageTwoTutorialState == 2)
				{
					runButtonAnimator.enabled = true;
				}
				else if (levelOneStageTwoTutorialState == 3)
				{
					LevelOneStageTwoTutorialStartButtonClick();
				}
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 157) //level one stage three
			{
				if (levelOneStageThreeTutorialState == 1)
				{
					levelOneTutorialHand.SetActive(true);
					levelOneHandAnimator.Play("Tutorial_MainHand_L1S3");
				}
				else if (levelOneStageThreeTutorialState == 2)
				{
					resetButtonHand.SetActive(true);
				}
			}

		}
	}

	/// <summary>
	/// Called when the main panel changes; picks the next hint from the number of commands there
	/// and the stage's counter. Learning Center and MERS have separate trees with mostly the same
	/// stages, but different logs and button handling.
	/// </summary>
	public void UpdateTutorialState()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
		{
			if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) //level one
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 50) //level one stage first
				{
					// Example for stage 50: 0 commands plays Hand1, 1 command plays Hand2, and 2
					// or more shows the praise hint once (state 1 to 2); after that each call logs
					// Tip02 and points at run.
					if (commandManager.GetCurrentMainPanelCommandCount() == 0)
					{
						print("first animation");
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
					{
						print("second animation");
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand2");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
					{
						if (levelOneStageOneTutorialState == 1)
						{
							goodHandObject.SetActive(true);
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEONE_TWO"));
							RemoveTutorialBackgroundDim();
							TutorialManager.instance.OpenTutorialPanel();
							SetTutorialArrowIsActive(true);
							// After this, a count above 1 always takes the else branch;
							// CheckIsBlockedRunButton only blocks stage 50 while the count is 1 or
							// less.
							levelOneStageOneTutorialState++;
						}
						else
						{
							Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip02);

							SetTutorialArrowIsActive(false);
							levelOneTutorialHand.SetActive(false);
							runButtonAnimator.enabled = true;
							// The stop button's clicks are ignored while the player is pointed at
							// run.
							stopButton.enabled = false;
						}

					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 86) //level one stage two
				{

					// An emptied panel while state is 3 or less ends stage 86 at state 4. The two
					// ifs test different counts, so at most one runs per call.
					if (commandManager.GetCurrentMainPanelCommandCount() == 0 && levelOneStageTwoTutorialState <= 3)
					{
						goodHandObject.SetActive(true);
						levelOneStageTwoTutorialState = 4;
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_FOUR"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
						// Both the throw-away and the next hint are logged in this order on the
						// same update.
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Throw);
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip04);
					}
					if (commandManager.GetCurrentMainPanelCommandCount() == 1 && levelOneStageTwoTutorialState <= 3)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_ThrowAway");
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Put);
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 87) //level one stage three
				{
					print("levelOneStageThreeTutorialState :: " + levelOneStageThreeTutorialState);
					// Before state 2 the count drives the hands; once more than one command is
					// present the hint changes and the state becomes 2, which waits for the reset.
					if (levelOneStageThreeTutorialState < 2)
					{
						if (commandManager.GetCurrentMainPanelCommandCount() == 0)
						{
							resetButtonHand.SetActive(false);
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
						{
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand2");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
						{
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_TWO"));
							TutorialManager.instance.OpenTutorialPanel();
							levelOneStageThreeTutorialState++;
							Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip02);
						}
					}
					else if (levelOneStageThreeTutorialState == 2)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip02_RS);
						resetButtonHand.SetActive(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_THREE"));
						TutorialManager.instance.OpenTutorialPanel();
						levelOneStageThreeTutorialState++;
						SetTutorialFlowCompleted();
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip03);
					}
				}

			}
			else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2) //level two
			{
				// Level-2 copy of stage 50's flow with its own clips, keys and logs; the
				// one-command step also turns off the run pointer.
				if (Singleton<AccountManager>.instance.ChosenStageId == 155) //level one stage first
				{
					if (commandManager.GetCurrentMainPanelCommandCount() == 0)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_MainHand_L1S1");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
					{
						runButtonAnimator.enabled = false;
						levelOneStartHand.SetActive(false);
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_MainHand2_L1S1");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
					{
						if (levelOneStageOneTutorialState == 1)
						{
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_01_2"));
							RemoveTutorialBackgroundDim();
							TutorialManager.instance.OpenTutorialPanel();
							SetTutorialArrowIsActive(true);
							levelOneStageOneTutorialState++;
							Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20101_Tip02);
						}
						else
						{
							SetTutorialArrowIsActive(false);
							levelOneTutorialHand.SetActive(false);
							runButtonAnimator.enabled = true;
							stopButton.enabled = false;
						}

					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 156) //level one stage two
				{
					// Level-2 copy of stage 86's throw-away flow with its own hint and logs.
					if (commandManager.GetCurrentMainPanelCommandCount() == 0 && levelOneStageTwoTutorialState <= 3)
					{
						goodHandObject.SetActive(true);
						levelOneStageTwoTutorialState = 4;
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_02_4"));
						TutorialManager.instance.OpenTutorialPanel();
						SetTutorialFlowCompleted();
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_1TR_Throw);
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_Tip04);

					}
					if (commandManager.GetCurrentMainPanelCommandCount() == 1 && levelOneStageTwoTutorialState <= 3)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_ThrowAway2");
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_1TR_Put);
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 157) //level one stage three
				{
					print("levelOneStageThreeTutorialState :: " + levelOneStageThreeTutorialState);
					if (levelOneStageThreeTutorialState < 2)
					{
						if (commandManager.GetCurrentMainPanelCommandCount() == 0)
						{
							resetButtonHand.SetActive(false);
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_MainHand_L1S3");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
						{
							// The turn-left cue is hidden once the first command lands.
							level2Stage003TurnLeft.SetActive(false);
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_MainHand2_L1S1");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
						{
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_03_2"));
							TutorialManager.instance.OpenTutorialPanel();
							levelOneStageThreeTutorialState++;
							Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_Tip02);
						}
					}
					else if (levelOneStageThreeTutorialState == 2)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_Tip02_RS);
						resetButtonHand.SetActive(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_03_3"));
						TutorialManager.instance.OpenTutorialPanel();
						levelOneStageThreeTutorialState++;
						SetTutorialFlowCompleted();
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20103_Tip03);
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 105 && levelOneStageTwentyOneTutorialState == 1)
				{
					if (commandManager.GetCurrentMainPanelCommandCount() == 0)
					{
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
					{
						// The dragged loop copy is hidden when the second hand clip starts, if one
						// was recorded.
						if (TempLoopForTutorial != null)
						{
							TempLoopForTutorial.SetActive(false);
						}
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2b_1");
					}
					else
					{
						levelTwentyOneObject.SetActive(false);
						// State 2 means the drag steps are done; from then on
						// LevelTwentyOneTutorial clears the panels instead of showing a hand.
						levelOneStageTwentyOneTutorialState++;
					}
				}
			}
			else if (Singleton<AccountManager>.instance.ChosenLevelKey == 3) //level three
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 182)
				{
					// Stage 182 shows its hand only at exactly 3 commands; any other count leaves
					// it as it was.
					if (commandManager.GetCurrentMainPanelCommandCount() == 3)
					{
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight");
					}

				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 206)
				{
					print("levelTwoStageFiftyTwoTutorialState :: " + levelTwoStageFiftyTwoTutorialState);
					// Stage 206 reacts only at state 8: 1 command moves on to the last hint (state
					// 9), any other count plays the function hand again.
					if (levelTwoStageFiftyTwoTutorialState == 8)
					{
						if (commandManager.GetCurrentMainPanelCommandCount() == 1) //one loop dropped cleared
						{
							levelTwentyOneObject.SetActive(false);
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_SIX"));
							TutorialManager.instance.OpenTutorialPanel();
							levelTwoStageFiftyTwoTutorialState++;
						}
						else //show loop again
						{
							levelTwentyOneObject.SetActive(true);
							levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2c_function");
						}

					}
				}
			}
		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
		{
			if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) //level one
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 50) //level one stage first
				{
					if (commandManager.GetCurrentMainPanelCommandCount() == 0)
					{
						print("first animation");
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
					{
						print("second animation");
						levelOneTutorialHand.SetActive(true);
						// MERS logs the first placed command here; the Learning Center branch does
						// not.
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_1N_Put);
						levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand2");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
					{
						if (levelOneStageOneTutorialState == 1)
						{
							goodHandObject.SetActive(true);
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEONE_TWO"));
							RemoveTutorialBackgroundDim();
							TutorialManager.instance.OpenTutorialPanel();
							SetTutorialArrowIsActive(true);
							levelOneStageOneTutorialState++;
						}
						else
						{
							Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip02);

							SetTutorialArrowIsActive(false);
							levelOneTutorialHand.SetActive(false);
							runButtonAnimator.enabled = true;
							stopButton.enabled = false;
						}

					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 86) //level one stage two
				{
					if (commandManager.GetCurrentMainPanelCommandCount() == 0 && levelOneStageTwoTutorialState <= 3)
					{
						goodHandObject.SetActive(true);
						levelOneStageTwoTutorialState = 4;
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_FOUR"));
						TutorialManager.instance.OpenTutorialPanel();
						// Unlike the Learning Center branch, MERS does not mark the flow complete
						// here.
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Throw);
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip04);

					}
					if (commandManager.GetCurrentMainPanelCommandCount() == 1 && levelOneStageTwoTutorialState <= 3)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_ThrowAway");
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Put);
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 87) //level one stage three
				{
					print("levelOneStageThreeTutorialState :: " + levelOneStageThreeTutorialState);
					if (levelOneStageThreeTutorialState < 2)
					{
						if (commandManager.GetCurrentMainPanelCommandCount() == 0)
						{
							resetButtonHand.SetActive(false);
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
						{
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand2");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
						{
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_TWO"));
							TutorialManager.instance.OpenTutorialPanel();
							levelOneStageThreeTutorialState++;
							Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip02);
						}
					}
					else if (levelOneStageThreeTutorialState == 2)
					{
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip02_RS);
						resetButtonHand.SetActive(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_THREE"));
						TutorialManager.instance.OpenTutorialPanel();
						levelOneStageThreeTutorialState++;
						SetTutorialFlowCompleted();
						Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip03);
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 97) //level one stage thirteen
				{
					// Stage 97 does not look at the count; the change from 1 to 2 comes through
					// SetLevelOneStageThirteenState, and any update at 2 shows the second hint and
					// ends at 3.
					if (levelOneStageThirteenTutorialState == 1)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_DragLock_L1S13");
					}
					else if (levelOneStageThirteenTutorialState == 2)
					{
						levelOneTutorialHand.SetActive(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTEEN_TWO"));
						TutorialManager.instance.OpenTutorialPanel();
						levelOneStageThirteenTutorialState = 3;
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
				{
					// Same drag flow as the Learning Center stage 105, plus a closing hint when
					// the second command lands.
					if (levelOneStageTwentyOneTutorialState == 1)
					{
						if (commandManager.GetCurrentMainPanelCommandCount() == 0)
						{
							levelTwentyOneObject.SetActive(true);
							levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
						{
							if (TempLoopForTutorial != null)
							{
								TempLoopForTutorial.SetActive(false);
							}
							levelTwentyOneObject.SetActive(true);
							levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2b_1");
						}
						else
						{
							levelTwentyOneObject.SetActive(false);
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_TWO"));
							TutorialManager.instance.OpenTutorialPanel();
							levelOneStageTwentyOneTutorialState++;
						}
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 119)
				{
					// The count is read once so all three checks below see the same value.
					var tempAddedCommandNumOnMainPanel = commandManager.GetCurrentMainPanelCommandCount();
					if (levelOneStageThirtyFiveTutorialState == 1 && tempAddedCommandNumOnMainPanel == 0)
					{
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
					}
					else if (levelOneStageThirtyFiveTutorialState == 1 && tempAddedCommandNumOnMainPanel == 1)
					{
						if (TempLoopForTutorial != null)
						{
							TempLoopForTutorial.SetActive(false);
						}
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_LevelOneStageThirtyFive");
					}
					else if (levelOneStageThirtyFiveTutorialState == 1 && tempAddedCommandNumOnMainPanel == 2)
					{
						// Two commands end the drag part: the hand is hidden, the loop reference
						// is cleared, the state becomes 2 and the start button is switched off
						// through the command manager.
						levelTwentyOneObject.SetActive(false);
						TempLoopForTutorial = null;
						levelOneStageThirtyFiveTutorialState++;
						commandManager.SetStartButton(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_TWO"));
						TutorialManager.instance.OpenTutorialPanel();
					}
				}
			}
			else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2) //level two
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 155) //level one stage first
				{
					if (commandManager.GetCurrentMainPanelCommandCount() == 0)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_MainHand_L1S1");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_MainHand2_L1S1");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
					{
						if (levelOneStageOneTutorialState == 1)
						{
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEONE_TWO"));
							RemoveTutorialBackgroundDim();
							TutorialManager.instance.OpenTutorialPanel();
							SetTutorialArrowIsActive(true);
							levelOneStageOneTutorialState++;
						}
						else
						{
							SetTutorialArrowIsActive(false);
							levelOneTutorialHand.SetActive(false);
							runButtonAnimator.enabled = true;
							// MERS points at the reset button here instead of disabling the stop
							// button.
							resetButtonHand.SetActive(true);
						}

					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 156) //level one stage two
				{
					if (commandManager.GetCurrentMainPanelCommandCount() == 0 && levelOneStageTwoTutorialState <= 3)
					{
						goodHandObject.SetActive(true);
						levelOneStageTwoTutorialState = 4;
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_FOUR"));
						TutorialManager.instance.OpenTutorialPanel();
					}
					if (commandManager.GetCurrentMainPanelCommandCount() == 1 && levelOneStageTwoTutorialState <= 3)
					{
						levelOneTutorialHand.SetActive(true);
						levelOneHandAnimator.Play("Tutorial_ThrowAway2");
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 157) //level two stage three
				{
					print("levelOneStageThreeTutorialState :: " + levelOneStageThreeTutorialState);
					if (levelOneStageThreeTutorialState < 2)
					{
						if (commandManager.GetCurrentMainPanelCommandCount() == 0)
						{
							resetButtonHand.SetActive(false);
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_MainHand_L1S3");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
						{
							level2Stage003TurnLeft.SetActive(false);
							levelOneTutorialHand.SetActive(true);
							levelOneHandAnimator.Play("Tutorial_MainHand2_L1S1");
						}
						else if (commandManager.GetCurrentMainPanelCommandCount() > 1)
						{
							// MERS hides the reset button for the rest of stage 157 instead of
							// pointing at it.
							resetButton.SetActive(false);
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_TWO"));
							TutorialManager.instance.OpenTutorialPanel();
							levelOneStageThreeTutorialState++;
						}
					}
					else if (levelOneStageThreeTutorialState == 2)
					{
						resetButtonHand.SetActive(false);
						resetButton.SetActive(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_03_3"));
						TutorialManager.instance.OpenTutorialPanel();
						levelOneStageThreeTutorialState++;
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 164)
				{
					// From state 3 on, stage 164 ignores all further panel changes.
					if (levelTwoStageTenTutorialState >= 3)
						return;
					if (commandManager.GetCurrentMainPanelCommandCount() == 0)
					{
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 1)
					{
						if (TempLoopForTutorial != null)
						{
							TempLoopForTutorial.SetActive(false);
						}
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTen2");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 2 && levelTwoStageTenTutorialState == 1)
					{
						levelTwoStageTenTutorialState = 2;
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETEN_TWO"));
						TutorialManager.instance.OpenTutorialPanel();

					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 3 && levelTwoStageTenTutorialState == 2)
					{
						levelTwoStageTenTutorialState = 3;
						// The third command turns off the start button and hides the generic hand
						// before the closing hint.
						commandManager.SetStartButton(false);
						levelOneTutorialHand.SetActive(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETEN_THREE"));
						TutorialManager.instance.OpenTutorialPanel();
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 181)
				{
					// Level-2 copy of stage 119's flow; it shares the same counter.
					var tempAddedCommandNumOnMainPanel = commandManager.GetCurrentMainPanelCommandCount();
					if (levelOneStageThirtyFiveTutorialState == 1 && tempAddedCommandNumOnMainPanel == 0)
					{
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
					}
					else if (levelOneStageThirtyFiveTutorialState == 1 && tempAddedCommandNumOnMainPanel == 1)
					{
						if (TempLoopForTutorial != null)
						{
							TempLoopForTutorial.SetActive(false);
						}
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_LevelOneStageThirtyFive");
					}
					else if (levelOneStageThirtyFiveTutorialState == 1 && tempAddedCommandNumOnMainPanel == 2)
					{
						levelTwentyOneObject.SetActive(false);
						TempLoopForTutorial = null;
						levelOneStageThirtyFiveTutorialState++;
						commandManager.SetStartButton(false);
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_TWO"));
						TutorialManager.instance.OpenTutorialPanel();
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 182)
				{
					if (commandManager.GetCurrentMainPanelCommandCount() == 3)
					{
						levelTwentyOneObject.SetActive(true);
						levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight");
					}
					else if (commandManager.GetCurrentMainPanelCommandCount() == 4)
					{
						levelTwentyOneObject.SetActive(false);
						levelTwoStageTwentyEightTutorialState = 4;
						TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_FOUR"));
						TutorialManager.instance.OpenTutorialPanel();
					}

				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 206)
				{
					print("levelTwoStageFiftyTwoTutorialState :: " + levelTwoStageFiftyTwoTutorialState);
					if (levelTwoStageFiftyTwoTutorialState == 8)
					{
						if (commandManager.GetCurrentMainPanelCommandCount() == 1) //one loop dropped cleared
						{
							levelTwentyOneObject.SetActive(false);
							TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_SIX"));
							TutorialManager.instance.OpenTutorialPanel();
							levelTwoStageFiftyTwoTutorialState++;
						}
						else //show loop again
						{
							levelTwentyOneObject.SetActive(true);
							levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2c_function");
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Handles the run press for stages 50 and 155 by hiding the run pointer and logging the run.
	/// </summary>
	public void LevelOneStageOneTutorialStartButtonClick()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		runButtonAnimator.enabled = false;
		levelOneStartHand.SetActive(false);

		if (Singleton<AccountManager>.instance.ChosenStageId == 50)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip02_Run);
		}
		else if (Singleton<AccountManager>.instance.ChosenStageId == 155)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20101_Tip02_Run);
		}
	}

	/// <summary>
	/// Three-step handler for the run/stop presses of stages 86 and 156, chosen by
	/// levelOneStageTwoTutorialState. The state after each press decides whether run or dragging is
	/// blocked next.
	/// </summary>
	public void LevelOneStageTwoTutorialStartButtonClick()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (levelOneStageTwoTutorialState == 1)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 86)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip01_Run);
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_Tip01_Run);
			}
			// Stop stays disabled until the coroutine turns it back on 1.25 seconds later.
			stopButton.enabled = false;
			runButtonAnimator.enabled = false;
			levelOneStartHand.SetActive(false);

			// The state stays 1 during the delay, so another press in that window runs this branch
			// again and starts a second coroutine.
			StartCoroutine(StageTwoStartButtonClickDelay());
		}
		else if (levelOneStageTwoTutorialState == 2)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 86)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip02_Stop);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_THREE"));
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_Tip02_Stop);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_02_3"));
			}
			else
			{
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_THREE"));
			}
			runButtonAnimator.enabled = false;
			levelOneStartHand.SetActive(false);
			TutorialManager.instance.OpenTutorialPanel();

			if (Singleton<AccountManager>.instance.ChosenStageId == 86)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip03);
			}
			else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_Tip03);
			}
			// State 3 blocks the run button and allows dragging, so the next action must be moving
			// a block.
			levelOneStageTwoTutorialState++;
		}
		else if (levelOneStageTwoTutorialState == 3)
		{
			levelOneTutorialHand.SetActive(false);
			runButtonAnimator.enabled = false;
			// The run Button component is disabled while the throw-away hand plays.
			runButton.GetComponent<Button>().enabled = false;
			levelOneHandAnimator.gameObject.SetActive(true);

			if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
			{
				// Level key 1 plays Tutorial_ThrowAway and any other key plays
				// Tutorial_ThrowAway2.
				levelOneHandAnimator.Play("Tutorial_ThrowAway");
			}
			else
			{
				levelOneHandAnimator.Play("Tutorial_ThrowAway2");
			}
		}
	}

	/// <summary>
	/// Waits 1.25 seconds after the first run press, then sets state 2, shows the stop hint and
	/// turns stop back on.
	/// </summary>
	private IEnumerator StageTwoStartButtonClickDelay()
	{
		yield return new WaitForSeconds(1.25f);

		levelOneStageTwoTutorialState = 2;

		if (Singleton<AccountManager>.instance.ChosenStageId == 86)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip02);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_TWO"));
		}
		else if (Singleton<AccountManager>.instance.ChosenStageId == 156)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20102_Tip02);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_02_2"));
		}
		else
		{
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_TWO"));
		}
		TutorialManager.instance.OpenTutorialPanel();
		stopButton.enabled = true;
	}

	/// <summary>
	/// Shows the drag hand for stage 97 only at state 1; other states do nothing.
	/// </summary>
	public void LevelOneStageThirteenTutorial()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (Singleton<AccountManager>.instance.ChosenLevelKey == 1 && Singleton<AccountManager>.instance.ChosenStageId == 97 && levelOneStageThirteenTutorialState == 1) //level one stage thirteen
		{
			levelOneTutorialHand.SetActive(true);
			levelOneHandAnimator.Play("Tutorial_DragLock_L1S13");
		}
	}

	/// <summary>
	/// Stage 102 steps: 1 locks the scrollbar and shows the first loop hand; 2 moves to 3 with a
	/// hint; 3 moves to 4 with the second hand; 4 moves to 5, unlocks the scrollbar and praises.
	/// </summary>
	public void LevelEighteenTutorial()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (Singleton<AccountManager>.instance.ChosenLevelKey == 1 && Singleton<AccountManager>.instance.ChosenStageId == 102)
		{
			if (levelOneStageEighteenTutorialState == 1)
			{
				mainPanelScrollbar.enabled = false;
				levelEighteenLoopHand.SetActive(true);
			}
			else if (levelOneStageEighteenTutorialState == 2)
			{
				levelEighteenLoopHand.SetActive(false);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_TWO"));
				TutorialManager.instance.OpenTutorialPanel();
				levelOneStageEighteenTutorialState++;
			}
			else if (levelOneStageEighteenTutorialState == 3)
			{
				levelEighteenLoopHand2.SetActive(true);
				levelOneStageEighteenTutorialState++;
			}
			else if (levelOneStageEighteenTutorialState == 4)
			{
				levelEighteenLoopHand2.SetActive(false);
				goodHandObject.SetActive(true);
				// The scrollbar is enabled again only here, so stage 102 keeps it locked until
				// state 4 is reached.
				mainPanelScrollbar.enabled = true;
				levelOneStageEighteenTutorialState++;
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_THREE"));
				TutorialManager.instance.OpenTutorialPanel();
			}
		}
	}

	/// <summary>
	/// Shows the loop drag hand for stage 105 at state 1; at any later state it clears every
	/// command on every panel.
	/// </summary>
	public void LevelTwentyOneTutorial()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (Singleton<AccountManager>.instance.ChosenLevelKey == 1 && Singleton<AccountManager>.instance.ChosenStageId == 105)
		{
			if (levelOneStageTwentyOneTutorialState == 1)
			{
				levelTwentyOneObject.SetActive(true);
				levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
			}
			else
			{
				// The argument is passed through to the command manager unchanged.
				commandManager.RemoveAllCommandsFromAllPanel(true);
			}
		}
	}

	/// <summary>
	/// Replays the first drag hand for stage 119 (level 1) or 181 (level 2) while the shared
	/// counter is still 1.
	/// </summary>
	public void LevelOneStageThirtyFiveTutorial()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 119 && levelOneStageThirtyFiveTutorialState == 1) //level one stage thirty five
			{
				levelTwentyOneObject.SetActive(true);
				levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
			}
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 181
				&& levelOneStageThirtyFiveTutorialState == 1) //level two stage thirty five
			{
				levelTwentyOneObject.SetActive(true);
				levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
			}
		}
	}

	/// <summary>
	/// Stage 163 steps: 1 shows the first hand; 2 moves to 3 and swaps hands; 4 moves to 5, hides
	/// the hand and turns off the start button. States 3 and 5 or more do nothing here.
	/// </summary>
	public void LevelTwoStageNineTutorial()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}
		if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 163)
		{
			if (levelTwoStageNineTutorialState == 1)
			{
				levelTwoStageNineHandObject.SetActive(true);
			}
			else if (levelTwoStageNineTutorialState == 2)
			{
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGENINE_TWO"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageNineTutorialState++;
				levelTwoStageNineHandObject.SetActive(false);
				levelTwoStageNineHandObject2.SetActive(true);
			}
			else if (levelTwoStageNineTutorialState == 4)
			{
				levelTwoStageNineHandObject2.SetActive(false);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGENINE_THREE"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageNineTutorialState++;
				commandManager.SetStartButton(false);
			}
		}
	}

	/// <summary>
	/// Re-shows the stage 164 hand for the current state; UpdateTutorialState makes all the state
	/// changes.
	/// </summary>
	public void LevelTwoStageTenTutorial()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}
		if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 164)
		{
			if (levelTwoStageTenTutorialState == 1)
			{
				levelTwentyOneObject.SetActive(true);
				levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
			}
			else if (levelTwoStageTenTutorialState == 2)
			{
				levelTwentyOneObject.SetActive(false);
				levelOneTutorialHand.SetActive(true);
				levelOneHandAnimator.Play("Tutorial_LevelTwoStageTen3");
			}
		}
	}

	/// <summary>
	/// Stage 182 steps: 1 and 2 each show a hint and advance; 3 shows the drag hand and waits for
	/// UpdateTutorialState to set 4; 4 and above turn off the start button.
	/// </summary>
	public void LevelTwoStageTwentyEight()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}
		if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 182)
		{
			if (levelTwoStageTwentyEightTutorialState == 1)
			{
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_TWO"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageTwentyEightTutorialState++;
			}
			else if (levelTwoStageTwentyEightTutorialState == 2)
			{
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_THREE"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageTwentyEightTutorialState++;
			}
			else if (levelTwoStageTwentyEightTutorialState == 3)
			{
				levelTwentyOneObject.SetActive(true);
				levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight");
			}
			else
			{
				commandManager.SetStartButton(false);
			}
		}
	}

	/// <summary>
	/// Stage 206 steps one hint per call: 1 to 2 hint, 2 to 3 closes the panel, 3 shows the first
	/// hand, 4 to 5 and 5 to 6 hints, 6 to 7 second hand, 7 to 8 hint, 8 plays the function hand
	/// until UpdateTutorialState moves it to 9.
	/// </summary>
	public void LevelTwoStageFiftyTwo()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}
		// Debug print of the stage 206 state.
		print("state num::" + levelTwoStageFiftyTwoTutorialState);
		if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 206)
		{
			if (levelTwoStageFiftyTwoTutorialState == 1)
			{
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_TWO"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageFiftyTwoTutorialState++;
			}
			else if (levelTwoStageFiftyTwoTutorialState == 2)
			{
				levelTwoStageFiftyTwoTutorialState++;
				// This step only closes the panel; the first hand waits for the next call at state
				// 3.
				TutorialManager.instance.CloseTutorialPanel();
			}
			else if (levelTwoStageFiftyTwoTutorialState == 3)
			{
				levelTwoStageFiftyTwoHand.SetActive(true);
			}
			else if (levelTwoStageFiftyTwoTutorialState == 4)
			{
				levelTwoStageFiftyTwoHand.SetActive(false);
				RemoveTutorialBackgroundDim();
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_THREE"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageFiftyTwoTutorialState++;
			}
			else if (levelTwoStageFiftyTwoTutorialState == 5)
			{
				RemoveTutorialBackgroundDim();
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FOUR"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageFiftyTwoTutorialState++;
			}
			else if (levelTwoStageFiftyTwoTutorialState == 6)
			{
				levelTwoStageFiftyTwoHand2.SetActive(true);
				levelTwoStageFiftyTwoTutorialState++;
			}
			else if (levelTwoStageFiftyTwoTutorialState == 7)
			{
				levelTwoStageFiftyTwoHand2.SetActive(false);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FIVE"));
				TutorialManager.instance.OpenTutorialPanel();
				levelTwoStageFiftyTwoTutorialState++;
			}
			else if (levelTwoStageFiftyTwoTutorialState == 8)
			{
				levelTwentyOneObject.SetActive(true);
				levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2c_function");
			}
		}
	}

	/// <summary>
	/// Three-step flow without a stage or level check; callers must use it only where it applies.
	/// Step 1 removes the dim and shows three arrows, step 2 swaps them for the swipe, step 3
	/// restores cameraSlider and the dim.
	/// </summary>
	public void Level1Stage205()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}

		if (level1Stage205TutorialState == 1)
		{
			// Same alpha change as RemoveTutorialBackgroundDim, written inline.
			var editableImage = TutorialManager.instance.overlay.GetComponent<Image>();
			Color color;
			color = new Color(editableImage.color.r, editableImage.color.g, editableImage.color.b, 0.003f);
			editableImage.color = color;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_205_2"));
			TutorialManager.instance.OpenTutorialPanel();
			threeArrows.SetActive(true);
			level1Stage205TutorialState++;
		}
		else if (level1Stage205TutorialState == 2)
		{
			swipeAnimation.SetActive(true);
			// cameraSlider moves under the overlay for the swipe step, and step 3 moves it back.
			cameraSlider.SetParent(tutorialOverlay);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_205_3"));
			TutorialManager.instance.OpenTutorialPanel();
			threeArrows.SetActive(false);
			level1Stage205TutorialState++;
		}
		else if (level1Stage205TutorialState == 3)
		{
			swipeAnimation.SetActive(false);
			cameraSlider.SetParent(inGameCanvas);
			// Restores cameraSlider to sibling index 7 under inGameCanvas, since its order among
			// siblings is lost when it is reparented.
			cameraSlider.SetSiblingIndex(7);
			AddTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_205_4"));
			TutorialManager.instance.OpenTutorialPanel();
			level1Stage205TutorialState++;
		}
	}

	/// <summary>
	/// Only step for stage 161: ends the swipe, restores cameraSlider and the dim, shows the second
	/// hint, and leaves the state at 2 so later calls do nothing.
	/// </summary>
	public void Level2Stage102()
	{
		if (!GameDataCtx.isShowTutorial) //if game is not loading data or temporary testing
		{
			return;
		}
		if (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 161)
		{
			if (level2Stage102TutorialState == 1)
			{
				swipeAnimation.SetActive(false);
				cameraSlider.SetParent(inGameCanvas);
				cameraSlider.SetSiblingIndex(7);
				AddTutorialBackgroundDim();
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_102_2"));
				TutorialManager.instance.OpenTutorialPanel();
				level2Stage102TutorialState++;
			}
		}
	}

	/// <summary>
	/// Stage 88 flow on the shared tutorialState. Like all Tut_* methods it does not check
	/// GameDataCtx.isShowTutorial. Step 1 hides the arrow and dims, step 2 shows the speed hand,
	/// step 3 hides it and completes.
	/// </summary>
	public void Tut_1_01_04()
	{
		if (tutorialState == 1)
		{
			SetTutorialArrowIsActive(false);
			tutorialState++;
			AddTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_01_04_2"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10104_Tip02);
		}
		else if (tutorialState == 2)
		{
			fastForwardx1HandGameObject.SetActive(true);
			tutorialState++;
		}
		else if (tutorialState == 3)
		{
			fastForwardx1HandGameObject.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_01_04_3"));
			TutorialManager.instance.OpenTutorialPanel();
			tutorialState++;
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10104_Tip03);
		}
	}

	/// <summary>
	/// Stage 1 flow: step 1 removes the dim and shows three arrows, step 2 swaps them for the
	/// swipe, step 3 hides the swipe and completes.
	/// </summary>
	public void Tut_1_03_01()
	{
		if (tutorialState == 1)
		{
			threeArrows.SetActive(true);
			tutorialState++;
			RemoveTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_03_01_2"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10301_Tip02);
		}
		else if (tutorialState == 2)
		{
			threeArrows.SetActive(false);
			swipeAnimation.SetActive(true);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_03_01_3"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10301_Tip03);
		}
		else if (tutorialState == 3)
		{
			swipeAnimation.SetActive(false);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_03_01_4"));
			TutorialManager.instance.OpenTutorialPanel();
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10301_Tip04);
		}
	}

	/// <summary>
	/// Stage 51 only hides its arrow once; later calls do nothing.
	/// </summary>
	public void Tut_1_04_01()
	{
		if (tutorialState == 1)
		{
			SetTutorialArrowIsActive(false);
			tutorialState++;
		}
	}

	/// <summary>
	/// Stage 6 flow: state 1 plays the drag hand without advancing; state 2 turns the run Button
	/// back on, gives the closing hint and completes.
	/// </summary>
	public void Tut_1_05_01()
	{
		if (tutorialState == 1)
		{
			levelOneHandAnimator.gameObject.SetActive(true);
			levelOneHandAnimator.Play("Tutorial_DragLock_1_05_01");
		}
		else if (tutorialState == 2)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10501_Tip01_C_Put);
			levelOneHandAnimator.gameObject.SetActive(false);
			runButton.GetComponent<Button>().enabled = true;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_05_01_2"));
			TutorialManager.instance.OpenTutorialPanel();
			tutorialState++;
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10501_Tip02);
		}
	}

	/// <summary>
	/// Hides the arrow on every call, with no state check.
	/// </summary>
	public void Tut_1_05_04()
	{
		SetTutorialArrowIsActive(false);
	}

	/// <summary>
	/// Loop flow for stage 10 and Explorer 299. Hints advance at states 1, 3 and 5; states 2 and 4
	/// only show hands and wait; 6 re-enables run and points at it; 7 hides the pointer and
	/// completes. Text and logs depend on the program type.
	/// </summary>
	public void Tut_1_07_02()
	{
		if (tutorialState == 1)
		{
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0201_Tip2);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_02_01_2"));
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10702_Tip02);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_ONE"));
			}
			else
			{
				// Program types other than Explorer and FullVersion get the full-version text but
				// no log entry.
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_ONE"));
			}

			TutorialManager.instance.OpenTutorialPanel();
			tutorialState++;
		}
		else if (tutorialState == 2)
		{
			// The run Button is disabled while the loop hand is shown and only enabled again at
			// state 6.
			runButton.GetComponent<Button>().enabled = false;
			SetTutorialArrowIsActive(false);
			levelTwoStageTenLoopHand.SetActive(true);
		}
		else if (tutorialState == 3)
		{
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0201_Tip2_LP);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_02_01_3"));
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10702_Tip02_LP);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_TWO"));
			}
			else
			{
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_TWO"));
			}

			levelTwoStageTenLoopHand.SetActive(false);
			TutorialManager.instance.OpenTutorialPanel();
			tutorialState++;

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0201_Tip3);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10702_Tip03);
			}
		}
		else if (tutorialState == 4)
		{
			levelTwoStageNineHandObject2.SetActive(true);
		}
		else if (tutorialState == 5)
		{
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0201_Tip3_LP);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_02_01_4"));
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10702_Tip03_LP);
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_THREE"));
			}
			else
			{
				TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_THREE"));
			}

			levelTwoStageNineHandObject2.SetActive(false);
			TutorialManager.instance.OpenTutorialPanel();
			tutorialState++;

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0201_Tip4);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10702_Tip04);
			}
		}
		else if (tutorialState == 6)
		{
			runButton.GetComponent<Button>().enabled = true;
			runButtonAnimator.enabled = true;
			levelOneStartHand.SetActive(true);
			tutorialState++;
		}
		else if (tutorialState == 7)
		{
			runButtonAnimator.enabled = false;
			levelOneStartHand.SetActive(false);
			SetTutorialFlowCompleted();
		}
	}

	/// <summary>
	/// Stage 11 flow: states 1 and 2 play the two drag clips without advancing; state 3 hides the
	/// hand, shows the closing hint and completes.
	/// </summary>
	public void Tut_1_07_03()
	{
		if (tutorialState == 1)
		{
			levelTwentyOneObject.SetActive(true);
			levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
		}
		else if (tutorialState == 2)
		{
			if (TempLoopForTutorial != null)
			{
				TempLoopForTutorial.SetActive(false);
			}
			levelTwentyOneObject.SetActive(true);
			levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTen2");
		}
		else if (tutorialState == 3)
		{
			levelTwentyOneObject.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_TWO"));
			TutorialManager.instance.OpenTutorialPanel();
			tutorialState++;
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10703_Tip02);
		}
	}

	/// <summary>
	/// Stage 79 flow: states 1, 2, 4 and 5 show hints and advance, state 3 plays the drag hand and
	/// waits. The final else runs for any other state, so every later call increments tutorialState
	/// again and re-marks completion.
	/// </summary>
	public void Tut_1_08_01()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_TWO"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10801_Tip02);
		}
		else if (tutorialState == 2)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			AddTutorialBackgroundDim();
			// Run stays disabled from state 2 until the final branch enables it.
			runButton.GetComponent<Button>().enabled = false;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_THREE"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10801_Tip03);
		}
		else if (tutorialState == 3)
		{
			levelTwentyOneObject.SetActive(true);
			levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight");
		}
		else if (tutorialState == 4)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10801_Tip03_TL_Put);
			tutorialState++;
			levelTwentyOneObject.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_08_01_4"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10801_Tip04);
		}
		else if (tutorialState == 5)
		{
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_1_08_01_5"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10801_Tip05);
		}
		else
		{
			runButton.GetComponent<Button>().enabled = true;
			tutorialState++;
			SetTutorialFlowCompleted();
		}

	}

	/// <summary>
	/// Stage 81: at state 1 the run Button is disabled and the hand shown without advancing; at
	/// state 2 both are restored and the state becomes 3. The second if is separate, but state 1
	/// does not change, so both never run in one call.
	/// </summary>
	public void Tut_1_08_03()
	{
		if (tutorialState == 1)
		{
			runButton.GetComponent<Button>().enabled = false;
			levelTwoStageNineHandObject.SetActive(true);
		}
		if (tutorialState == 2)
		{
			runButton.GetComponent<Button>().enabled = true;
			levelTwoStageNineHandObject.SetActive(false);
			tutorialState++;
		}
	}

	/// <summary>
	/// Level-2 copy of Tut_1_01_04 for stage 8, with its own hint keys and logs.
	/// </summary>
	public void Tut_2_01_04()
	{
		if (tutorialState == 1)
		{
			SetTutorialArrowIsActive(false);
			tutorialState++;
			AddTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_04_2"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20104_Tip02);
		}
		else if (tutorialState == 2)
		{
			fastForwardx1HandGameObject.SetActive(true);
			tutorialState++;
		}
		else if (tutorialState == 3)
		{
			fastForwardx1HandGameObject.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_01_04_3"));
			TutorialManager.instance.OpenTutorialPanel();
			tutorialState++;
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20104_Tip03);
		}
	}

	/// <summary>
	/// Single step for stage 158: hides the swipe, dims again, shows the second hint and completes.
	/// </summary>
	public void Tut_2_01_05()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			swipeAnimation.SetActive(false);
			AddTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_102_2"));
			TutorialManager.instance.OpenTutorialPanel();
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20105_Tip02);
		}
	}

	/// <summary>
	/// Stage 71 only hides its arrow and dims once.
	/// </summary>
	public void Tut_2_03_03()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			AddTutorialBackgroundDim();
		}
	}
	/// <summary>
	/// Stage 105 full-version flow: hints at states 1, 4, 6 and 8, hands at 2, 3, 5 and 7 that wait
	/// for AddTutorialState. Run is disabled from state 2 until state 8, and dragging stays blocked
	/// while the state is 8 or less.
	/// </summary>
	public void Tut_2_05_02()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			AddTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_05_02_2"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip02);
		}
		else if (tutorialState == 2)
		{
			runButton.GetComponent<Button>().enabled = false;
			levelTwentyOneObject.SetActive(true);
			levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a");
		}
		else if (tutorialState == 3)
		{
			levelTwentyOneObject.SetActive(true);
			levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2b_1");
		}
		else if (tutorialState == 4)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip02_TR_Put);
			tutorialState++;
			levelTwentyOneObject.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_05_02_3"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip03);
		}
		else if (tutorialState == 5)
		{
			levelTwoStageTenLoopHand.SetActive(true);
		}
		else if (tutorialState == 6)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip03_LP);
			tutorialState++;
			levelTwoStageTenLoopHand.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGENINE_TWO"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip04);
		}
		else if (tutorialState == 7)
		{
			levelTwoStageTenLoopHand2.SetActive(true);
		}
		else if (tutorialState == 8)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip04_LP);
			tutorialState++;
			levelTwoStageTenLoopHand2.SetActive(false);
			runButton.GetComponent<Button>().enabled = true;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_2_05_02_5"));
			TutorialManager.instance.OpenTutorialPanel();
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20502_Tip05);
		}
	}

	/// <summary>
	/// Stage 106 only hides its arrow and dims once.
	/// </summary>
	public void Tut_2_05_03()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			AddTutorialBackgroundDim();
		}
	}

	/// <summary>
	/// Single step for stage 21: hides the arrow, dims, shows the second hint and completes.
	/// </summary>
	public void Tut_2_07_02()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			AddTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_TWO"));
			TutorialManager.instance.OpenTutorialPanel();
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_20702_Tip02);
		}
	}

	/// <summary>
	/// Stage 182 full-version flow: states 1 and 2 give hints, 3 disables run and plays the drag
	/// hand, 4 gives a hint, 5 re-enables run and completes. Dragging is blocked until state 6.
	/// </summary>
	public void Tut_3_04_01()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_3_04_01_2"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip02);
		}
		else if (tutorialState == 2)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			AddTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_3_04_01_3"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip03);
		}
		else if (tutorialState == 3)
		{
			runButton.GetComponent<Button>().enabled = false;
			levelTwentyOneObject.SetActive(true);
			levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight");
		}
		else if (tutorialState == 4)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip03_TL_Put);
			tutorialState++;
			levelTwentyOneObject.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_3_04_01_4"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip04);
		}
		else if (tutorialState == 5)
		{
			tutorialState++;
			runButton.GetComponent<Button>().enabled = true;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_3_04_01_5"));
			TutorialManager.instance.OpenTutorialPanel();
			SetTutorialFlowCompleted();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30401_Tip05);
		}
	}

	/// <summary>
	/// Stage 184: the first call only advances; the second hides the hand that StartTutorial showed
	/// and moves to 3, which ends the drag block (state 2 or less).
	/// </summary>
	public void Tut_3_04_03()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
		}
		else if (tutorialState == 2)
		{
			levelTwoStageNineHandObject.SetActive(false);
			tutorialState++;
		}
	}

	/// <summary>
	/// Stage 206 full-version flow, nine steps on tutorialState. States 5 and 7 show hands and
	/// wait; state 8 moves the arrow to the second stored position for 206; state 9 dims, hides the
	/// arrow and completes. Dragging is blocked until state 10.
	/// </summary>
	public void Tut_3_06_02()
	{
		if (tutorialState == 1)
		{
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_TWO"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip02);
		}
		else if (tutorialState == 2)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			levelTwoStageFiftyTwoHand.SetActive(true);
		}
		else if (tutorialState == 3)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip02_F1);
			tutorialState++;
			levelTwoStageFiftyTwoHand.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_THREE"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip03);
		}
		else if (tutorialState == 4)
		{
			tutorialState++;
			RemoveTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FOUR"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip04);
		}
		else if (tutorialState == 5)
		{
			levelTwoStageFiftyTwoHand2.SetActive(true);
		}
		else if (tutorialState == 6)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip04_X);
			levelTwoStageFiftyTwoHand2.SetActive(false);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FIVE"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip05);
		}
		else if (tutorialState == 7)
		{
			levelTwentyOneObject.SetActive(true);
			levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2c_function");
		}
		else if (tutorialState == 8)
		{
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip05_F1_Put);
			tutorialState++;
			levelTwentyOneObject.SetActive(false);
			// Passes 206 and index 1 explicitly, so the arrow goes to the second stored position
			// for that stage, (-380, 875), whatever ChosenStageId is.
			SetTutorialArrowIsActive(true, 206, 1);
			RemoveTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_SIX"));
			TutorialManager.instance.OpenTutorialPanel();
			Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_30602_Tip06);
		}
		else if (tutorialState == 9)
		{
			tutorialState++;
			SetTutorialArrowIsActive(false);
			AddTutorialBackgroundDim();
			SetTutorialFlowCompleted();
		}
	}

	/// <summary>
	/// Stage 289 flow shared by Explorer and HourOfCode. Only states 3, 5, 7, 9 and 11 advance; the
	/// others show a hand or button and wait for AddTutorialState. Run stays blocked below 11, and
	/// dragging is free only at state 8 (RotateRight) and from 12 on.
	/// </summary>
	public void Tut_E_01_01()
	{
		if (tutorialState == 1)
		{
			levelOneTutorialHand.SetActive(true);
			levelOneHandAnimator.Play("Tutorial_MainHand_L1S1");
		}
		else if (tutorialState == 2)
		{
			levelOneTutorialHand.SetActive(true);
			levelOneHandAnimator.Play("Tutorial_LC_E_01_01_2");
		}
		else if (tutorialState == 3)
		{
			levelOneTutorialHand.SetActive(false);
			tutorialState++;
			goodHandObject.SetActive(true);
			SetTutorialArrowIsActive(true);

			RemoveTutorialBackgroundDim();
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_01_2"));
			TutorialManager.instance.OpenTutorialPanel();

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip2);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip2);
			}
		}
		else if (tutorialState == 4)
		{
			goodHandObject.SetActive(false);
			SetTutorialArrowIsActive(false);

			// State 4 turns the run button on and points at it; the run press is expected to move
			// the state to 5.
			runButton.GetComponent<Button>().enabled = true;
			runButtonAnimator.enabled = true;
		}
		else if (tutorialState == 5)
		{
			runButton.GetComponent<Button>().enabled = false;
			// The run button is hidden entirely from state 5 until state 11 shows it again.
			runButton.SetActive(false);
			runButtonAnimator.enabled = false;
			levelOneStartHand.SetActive(false);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_01_3"));
			TutorialManager.instance.OpenTutorialPanel();

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip3);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip3);
			}
		}
		else if (tutorialState == 6)
		{
			// State 6 lets stop work and points at run, while the run button object stays hidden.
			stopButton.enabled = true;
			runButtonAnimator.enabled = true;
			levelOneStartHand.SetActive(true);
		}
		else if (tutorialState == 7)
		{
			runButtonAnimator.enabled = false;
			levelOneStartHand.SetActive(false);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_01_4"));
			TutorialManager.instance.OpenTutorialPanel();

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip4);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip4);
			}
		}
		else if (tutorialState == 8)
		{
			// State 8 plays the RotateRight drag hand; the drag check allows only that command at
			// this state.
			levelOneTutorialHand.SetActive(true);
			levelOneHandAnimator.Play("Tutorial_LC_E_01_01_7");
		}
		else if (tutorialState == 9)
		{
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip4_TR_Throw);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip4_TR_Throw);
			}

			levelOneTutorialHand.SetActive(false);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_01_5"));
			TutorialManager.instance.OpenTutorialPanel();

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip5);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip5);
			}
		}
		else if (tutorialState == 10)
		{
			// State 10 brings the reset button back and points at it.
			resetButton.SetActive(true);
			resetButtonHand.SetActive(true);
		}
		else if (tutorialState == 11)
		{
			resetButtonHand.SetActive(false);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_01_6"));
			TutorialManager.instance.OpenTutorialPanel();
			runButtonAnimator.enabled = false;

			// Restores everything hidden or disabled since state 5: animator object, run object,
			// its Button and stop, before marking the flow complete.
			runButtonAnimator.gameObject.SetActive(true);
			runButton.SetActive(true);
			runButton.GetComponent<Button>().enabled = true;

			stopButton.enabled = true;

			SetTutorialFlowCompleted();

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0101_Tip6);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0101_Tip6);
			}
		}
	}

	/// <summary>
	/// Stage 290 flow: 1 hides the arrow and shows the swipe, 2 hides the swipe, 3 shows the speed
	/// hand and waits, 4 hides it and completes. Run is blocked below 4.
	/// </summary>
	public void Tut_E_01_02()
	{
		if (tutorialState == 1)
		{
			SetTutorialArrowIsActive(false);
			tutorialState++;
			swipeAnimation.SetActive(true);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_02_2"));
			TutorialManager.instance.OpenTutorialPanel();

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0102_Tip2);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0102_Tip2);
			}
		}
		else if (tutorialState == 2)
		{
			swipeAnimation.SetActive(false);
			tutorialState++;
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_02_3"));
			TutorialManager.instance.OpenTutorialPanel();

			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0102_Tip3);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0102_Tip3);
			}
		}
		else if (tutorialState == 3)
		{
			fastForwardx1HandGameObject.SetActive(true);
		}
		else if (tutorialState == 4)
		{
			tutorialState++;
			fastForwardx1HandGameObject.SetActive(false);
			TutorialManager.instance.SetTutorialTexts(LanguageManager.Instance.GetWord("TUTORIAL_E_01_02_4"));
			TutorialManager.instance.OpenTutorialPanel();
			SetTutorialFlowCompleted();
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_E0102_Tip4);
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				Singleton<MicroBehaviourManager>.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_HOC0102_Tip4);
			}
		}
	}

	/// <summary>
	/// Static check for outside code that returns true when the chosen level key and stage id are
	/// in the fixed lists. It ignores mode and program type, and a level key other than 1 or 2
	/// always gives false.
	/// </summary>
	public static bool GetIsDisableOpeningAnimByTutorial()
	{
		bool result = false;
		if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 50
				|| Singleton<AccountManager>.instance.ChosenStageId == 86
				|| Singleton<AccountManager>.instance.ChosenStageId == 87
				|| Singleton<AccountManager>.instance.ChosenStageId == 97
				|| Singleton<AccountManager>.instance.ChosenStageId == 97
				|| Singleton<AccountManager>.instance.ChosenStageId == 102
				|| Singleton<AccountManager>.instance.ChosenStageId == 105
				|| Singleton<AccountManager>.instance.ChosenStageId == 42
				|| Singleton<AccountManager>.instance.ChosenStageId == 98
				|| Singleton<AccountManager>.instance.ChosenStageId == 119)
			{
				result = true;
			}
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
		{
			if (Singleton<AccountManager>.instance.ChosenStageId == 155
				|| Singleton<AccountManager>.instance.ChosenStageId == 156
				|| Singleton<AccountManager>.instance.ChosenStageId == 157
				|| Singleton<AccountManager>.instance.ChosenStageId == 161
				|| Singleton<AccountManager>.instance.ChosenStageId == 163
				|| Singleton<AccountManager>.instance.ChosenStageId == 164
				|| Singleton<AccountManager>.instance.ChosenStageId == 107
				|| Singleton<AccountManager>.instance.ChosenStageId == 181
				|| Singleton<AccountManager>.instance.ChosenStageId == 182
				|| Singleton<AccountManager>.instance.ChosenStageId == 206)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Places and shows or hides the single arrow from the program type's table. With the default
	/// -1 it uses the chosen stage. A stage missing from the table hides the arrow whatever
	/// isActive is, and an index past the end of the stored list throws. Hiding a known stage still
	/// moves the arrow first.
	/// </summary>
	public void SetTutorialArrowIsActive(bool isActive, int stageId = -1, int indexOfArrowPos = 0)
	{
		if (stageId == -1)
		{
			stageId = Singleton<AccountManager>.Instance.ChosenStageId;
		}

		Dictionary<int, List<Vector2>> dictionary = null;
		if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
		{
			dictionary = SINGLE_TUT_ARROW_STAGE_POS_DICT_EXPLORER;
		}
		else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
		{
			dictionary = SINGLE_TUT_ARROW_STAGE_POS_DICT_HOC;
		}
		else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
		{
			dictionary = SINGLE_TUT_ARROW_STAGE_POS_DICT_FULL;
		}

		// Null covers program types other than the three tables; the warning is logged on every
		// such call.
		if (dictionary == null || !dictionary.ContainsKey(stageId))
		{
			Debug.LogWarning("No pre-assigned pos for tut. arrow in this level. Set to be inactive.");
			singleArrowObject.SetActive(false);
			return;
		}

		singleArrowObject.GetComponent<RectTransform>().anchoredPosition = dictionary[stageId][indexOfArrowPos];
		singleArrowObject.SetActive(isActive);
	}

	/// <summary>
	/// Returns true while the current tutorial step must keep the run button blocked. The
	/// Explorer/HourOfCode checks come first; the rest are one else-if chain with no mode check, so
	/// the first matching stage decides. For example, stage 50 with one command on the main panel
	/// returns true.
	/// </summary>
	public bool CheckIsBlockedRunButton()
	{
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
		{
			if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
			{
				// Stage 289 keeps run blocked until tutorialState reaches 11, where Tut_E_01_01
				// restores the run button.
				if (GetTutorialState() < 11)
					return true;
			}
			else if (Singleton<AccountManager>.Instance.ChosenStageId == 290)
			{
				if (GetTutorialState() < 4)
					return true;
			}
		}
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
		{
			if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
			{
				if (GetTutorialState() < 11)
					return true;
			}
			else if (Singleton<AccountManager>.Instance.ChosenStageId == 290)
			{
				if (GetTutorialState() < 4)
					return true;
			}
		}
		// Stage 105 is checked first for any level key: run stays blocked while tutorialState is 8
		// or less.
		if (Singleton<AccountManager>.instance.ChosenStageId == 105
			&& GetTutorialState() <= 8) return true;
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1
			&& Singleton<AccountManager>.instance.ChosenStageId == 50
			&& commandManager.GetCurrentMainPanelCommandCount() <= 1)
			return true;
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1
			&& Singleton<AccountManager>.instance.ChosenStageId == 86)
		{ //level one stage two
			// Stage two blocks run only at exactly state 3, while the player must throw a block
			// away.
			if (GetLevelOneStageTwoState() == 3) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1
			&& Singleton<AccountManager>.instance.ChosenStageId == 87) //level one stage three
		{
			if (GetLevelOneStageThreeState() < 3) return true;
		}
		else if (Singleton<AccountManager>.Instance.ChosenStageId == 6)
		{
			// Stage 6 is matched for any level key and unblocks once tutorialState reaches 2.
			if (GetTutorialState() < 2)
				return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1
			&& Singleton<AccountManager>.instance.ChosenStageId == 97) //level one stage thirteen
		{
			if (GetLevelOneStageThirteenState() == 1) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1
			&& Singleton<AccountManager>.instance.ChosenStageId == 102) //level one stage eighteen
		{
			if (GetLevelOneStageEighteenState() < 4) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1
			&& Singleton<AccountManager>.instance.ChosenStageId == 105) //level one stage twenty one
		{
			if (GetLevelOneStageTwentyOneState() < 2) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2
			&& Singleton<AccountManager>.instance.ChosenStageId == 155
			&& commandManager.GetCurrentMainPanelCommandCount() <= 1)
			return true;
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2
			&& Singleton<AccountManager>.instance.ChosenStageId == 156)
		{ //level one stage two
			if (GetLevelOneStageTwoState() == 3) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2
			&& Singleton<AccountManager>.instance.ChosenStageId == 157) //level one stage three
		{
			if (GetLevelOneStageThreeState() < 3) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2
			&& Singleton<AccountManager>.instance.ChosenStageId == 163) //level two stage nine
		{
			// Stage 163 unblocks run only from state 5, which LevelTwoStageNineTutorial sets
			// together with turning off the start button.
			if (GetLevelTwoStageNineState() <= 4) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2
			&& Singleton<AccountManager>.instance.ChosenStageId == 164) //level two stage ten
		{
			if (GetLevelTwoStageTenState() < 3) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2
			&& Singleton<AccountManager>.instance.ChosenStageId == 181) //level two stage 35
		{
			if (GetLevelOneStageThirtyFiveState() < 2) return true;
		}
		else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2
			&& Singleton<AccountManager>.instance.ChosenStageId == 182) //level two stage 28
		{
			// Stage 182 unblocks run at state 4, which UpdateTutorialState sets when the fourth
			// command lands.
			if (GetLevelTwoStageTwentyEightState() < 4) return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true when the given block must not be dragged at the current step, choosing by mode,
	/// program type, level key and stage. Some stages allow only one command (RotateRight, Collect)
	/// or one child index. Stages not listed are never blocked.
	/// </summary>
	public bool CheckIsBlockedActionBlockAnswerDragging(LCActionBlocksAnswer actionBlockAnswer)
	{
		var commandAction = actionBlockAnswer.GetCommandAction();

		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
		{
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
				{
					var tempTutorialState = GetTutorialState();
					// Example at stage 289: state 8 with a Forward block returns true here; with
					// RotateRight both tests fail, so the drag is allowed.
					if (tempTutorialState == 8 && commandAction != CommandDetails.CommandActions.RotateRight)
						return true;
					// States below 8 and 9 through 11 block every block; from 12 on nothing is
					// blocked.
					if (tempTutorialState < 8 || (tempTutorialState > 8 && tempTutorialState < 12))
						return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 299)
				{
					// Explorer stage 299 blocks all block dragging, whatever the state.
					return true;
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
				{
					var tempTutorialState = GetTutorialState();
					if (tempTutorialState == 8 && commandAction != CommandDetails.CommandActions.RotateRight)
						return true;
					if (tempTutorialState < 8 || (tempTutorialState > 8 && tempTutorialState < 12))
						return true;
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
				{
					if (Singleton<AccountManager>.instance.ChosenStageId == 50)
					{
						return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 86)
					{ //level one stage two
						if (GetLevelOneStageTwoState() < 3) return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 87) //level one stage three
					{
						if (GetLevelOneStageThreeState() < 3) return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 6)
					{
						// Until tutorialState reaches 3, only Collect blocks may be dragged in
						// stage 6.
						if (GetTutorialState() < 3 && commandAction != CommandDetails.CommandActions.Collect) return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 10)
					{
						return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 79) //level two stage twenty eight
					{
						// Stage 79 blocks dragging until Tut_1_08_01 has moved tutorialState to 7.
						if (GetTutorialState() < 7)
							return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 81)
					{
						if (GetTutorialState() <= 2) return true;
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
				{
					if (Singleton<AccountManager>.instance.ChosenStageId == 156)
					{ //level one stage two
						if (GetLevelOneStageTwoState() < 3) return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 157) //level one stage three
					{
						if (GetLevelOneStageThreeState() < 3) return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
					{
						// Stage 105 stays blocked while its own counter is 1, and after that while
						// tutorialState is 8 or less.
						if (GetLevelOneStageTwentyOneState() == 1) return true;
						else if (GetTutorialState() <= 8) return true;
					}
				}
				else if (Singleton<AccountManager>.instance.ChosenLevelKey == 3)
				{
					if (Singleton<AccountManager>.instance.ChosenStageId == 182)
					{
						if (GetTutorialState() < 6) return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 184)
					{
						if (GetTutorialState() <= 2) return true;
					}
					else if (Singleton<AccountManager>.instance.ChosenStageId == 206)
					{
						// Stage 206 stays blocked until Tut_3_06_02 reaches state 10.
						if (GetTutorialState() < 10) return true;
					}
				}
			}

		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
		{
			if (Singleton<AccountManager>.instance.ChosenLevelKey == 1)
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 50)
				{
					return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 86)
				{ //level one stage two
					if (GetLevelOneStageTwoState() < 3) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 87) //level one stage three
				{
					if (GetLevelOneStageThreeState() < 3) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 97) //level one stage thirteen
				{
					// While stage 97 is at state 1, only the block at child index 1 of its command
					// structure can be dragged.
					if (GetLevelOneStageThirteenState() == 1 && actionBlockAnswer.GetSelfCommandStructureChildIndex() != 1) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 102)
				{
					// Stage 102 in MERS always blocks dragging.
					return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 105)
				{
					if (GetLevelOneStageTwentyOneState() == 1) return true;
					else if (GetTutorialState() <= 8) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 119)
				{
					if (GetLevelOneStageThirtyFiveState() < 2) return true;
				}
			}
			else if (Singleton<AccountManager>.instance.ChosenLevelKey == 2)
			{
				if (Singleton<AccountManager>.instance.ChosenStageId == 156)
				{ //level one stage two
					if (GetLevelOneStageTwoState() < 3) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 157) //level one stage three
				{
					if (GetLevelOneStageThreeState() < 3) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 163) //level two stage nine
				{
					if (GetLevelTwoStageNineState() <= 3) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 164) //level two stage ten
				{
					if (GetLevelTwoStageTenState() <= 2) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 182) //level three stage four
				{
					if (GetTutorialState() < 6) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 184) //level three stage six
				{
					if (GetTutorialState() <= 2) return true;
				}
				else if (Singleton<AccountManager>.instance.ChosenStageId == 206) //level two stage 52
				{
					// MERS stage 206 allows dragging from state 8, when the function-hand step
					// begins.
					if (GetLevelTwoStageFiftyTwoState() <= 7) return true;
				}
			}
		}

		return false;
	}

	//to check if it is selected action block, hide the loop tutorial hand in main panel
	public void CheckAndHideTutorialHandOnPointDownOverActionBlockAnswer(CommandDetails.CommandActions commandAction)
	{
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
		{
			if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
			{
				if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
				{
					// Only the RotateRight block at state 8 hides the hand, matching the one drag
					// the drag check allows there.
					if (commandAction == CommandDetails.CommandActions.RotateRight && GetTutorialState() == 8)
					{
						levelOneTutorialHand.SetActive(false);
					}
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
			{
				if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
				{
					if (commandAction == CommandDetails.CommandActions.RotateRight && GetTutorialState() == 8)
					{
						levelOneTutorialHand.SetActive(false);
					}
				}
			}
			else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
			{
				// Full-version stages 86, 6 (level 1) and 156 (level 2) hide the hand on any block
				// press.
				if ((Singleton<AccountManager>.instance.ChosenLevelKey == 1 && (Singleton<AccountManager>.instance.ChosenStageId == 86 || Singleton<AccountManager>.instance.ChosenStageId == 6))
					|| (Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 156))
				{
					levelOneTutorialHand.SetActive(false);
				}
			}
		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
		{
			if ((Singleton<AccountManager>.instance.ChosenLevelKey == 1 && Singleton<AccountManager>.instance.ChosenStageId == 86) ||
				(Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 156))
			{
				levelOneTutorialHand.SetActive(false);
			}
			else if (Singleton<AccountManager>.instance.ChosenLevelKey == 1 && Singleton<AccountManager>.instance.ChosenStageId == 97 && GetLevelOneStageThirteenState() == 1)
			{
				levelOneTutorialHand.SetActive(false);
			}
		}

	}
}
