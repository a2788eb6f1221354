/*
 * Runs the stage-specific tutorial steps in the in-game scene. The chosen level key and stage id
 * (from AccountManager) pick which hints, hand animations, arrows and overlay alpha to show. Start
 * hides the reset button for some stages, and StartTutorial shows each stage's first hint. The
 * public step methods then read and advance integer counters that decide the next step: one
 * counter per stage, plus one shared counter for the Tut_* handlers. Every method except the Tut_*
 * handlers returns at once when GameDataCtx.isShowTutorial is false. ResetTutorialObjects puts
 * every counter back to 1 and hides the tutorial objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A single scene component reached through the static instance. Other scripts call its public
/// methods after the player acts. Each method compares the current stage id with fixed ids before
/// it changes anything, so a call made on a stage it does not handle leaves everything as it was.
/// </summary>
public class InGameTutorial : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and never cleared in this class. Because Awake runs before any Start,
    /// other scripts can use it from their own Start methods.
    /// </summary>
    public static InGameTutorial instance;
    public GameObject threeArrows;
    public GameObject swipeAnimation;
    /// <summary>
    /// Moved under tutorialOverlay while a swipe hint is shown (stages 158, 161 and Level1Stage205
    /// step 2). It is moved back under inGameCanvas at sibling index 7 when that hint ends.
    /// </summary>
    public Transform cameraSlider;
    /// <summary>
    /// A Transform used only as the temporary parent for cameraSlider. The dim methods declare a
    /// local Image with the same name, which hides this field only inside those methods.
    /// </summary>
    public Transform tutorialOverlay;
    public Transform inGameCanvas;
    public GameObject goodHandObject;
    public GameObject level2Stage003TurnLeft;
    /// <summary>
    /// levelOneTutorialHand is the object shown or hidden around the clips that
    /// levelOneHandAnimator plays. Several level-2 stages reuse it. Tut_1_05_01 and the stage-two
    /// throw-away step toggle the animator's own GameObject instead.
    /// </summary>
    public GameObject levelOneTutorialHand, levelOneStartHand, levelOneArrow;
    public Animator levelOneHandAnimator;
    /// <summary>
    /// runButtonAnimator is a GameObject whose Animator component is switched on to draw attention
    /// to the run button and switched off when the button is pressed. resetButtonHand is hidden
    /// again in every reset.
    /// </summary>
    public GameObject runButtonAnimator, resetButtonHand;
    public GameObject levelEighteenLoopHand, levelEighteenLoopHand2;
    /// <summary>
    /// Disabled at the first step of stage 102 and enabled again at its fourth step, so the panel
    /// cannot be scrolled while the loop hands point at fixed spots.
    /// </summary>
    public Scrollbar mainPanelScrollbar;
    /// <summary>
    /// Shared animated hand used by stages 105, 119, 164, 181, 182 and 206 and by several Tut_*
    /// handlers. Each one restarts a different clip on levelTwentyOneAnimator, so whichever call
    /// ran last decides what it shows.
    /// </summary>
    public GameObject levelTwentyOneObject;
    public Animator levelTwentyOneAnimator;
    /// <summary>
    /// Hand objects named after one stage but reused elsewhere. For example,
    /// levelTwoStageNineHandObject is shown by StartTutorial for stage 184 and by Tut_1_08_03, and
    /// hidden by Tut_3_04_03.
    /// </summary>
    public GameObject levelTwoStageNineHandObject, levelTwoStageNineHandObject2, levelTwoStageTenLoopHand, levelTwoStageTenLoopHand2,levelTwoStageFiftyTwoHand,levelTwoStageFiftyTwoHand2;
    /// <summary>
    /// resetButton is hidden both with SetActive and by disabling its Button component. Making it
    /// active again does not make it clickable; stages 87 and 157 re-enable the Button only at
    /// counter value 2.
    /// </summary>
    public GameObject resetButton, pauseButton;
    /// <summary>
    /// Only the direct children of these parents are deactivated in ResetTutorialObjects.
    /// Deactivating a child also hides its descendants.
    /// </summary>
    public Transform allTutorialParentTransform;
    public Transform tutorialAnimationParent, tutorialAnimation2Parent;
    /// <summary>
    /// Each arrow is switched on in StartTutorial for particular stage ids and switched off by the
    /// matching Tut_* handler. For example, tut_1_08_01_arrow is shown for stages 79 and 182 and
    /// hidden by Tut_1_08_01 or Tut_3_04_01 at step 2.
    /// </summary>
    public GameObject tut_1_01_04_arrow, fastForwardx1HandGameObject,firstCommandArrow, runButton, tut_1_08_01_arrow,tut_2_05_03_arrow,tut_2_07_02_arrow,tut_3_06_02_arrow;
    /// <summary>
    /// Public but hidden in the Inspector. This class only reads TempLoopForTutorial, hides it at
    /// the one-command step, and sets it to null when stage 119 or 181 finishes.
    /// </summary>
    [HideInInspector]
    public GameObject TempLoopForTutorial, TempGameObjectToCheck;
    /// <summary>
    /// Per-stage step counters, all starting at 1. A name does not always match the stage id it
    /// serves. levelOneStageTwoTutorialState drives stages 86 and 156,
    /// levelOneStageThirtyFiveTutorialState drives 119 and 181, and level2Stage102TutorialState
    /// drives 161. Values that no branch tests make the related methods do nothing.
    /// </summary>
    int levelOneStageOneTutorialState = 1, levelOneStageTwoTutorialState = 1, levelOneStageThreeTutorialState = 1, levelOneStageThirteenTutorialState = 1, levelOneStageEighteenTutorialState = 1,
        levelOneStageTwentyOneTutorialState = 1, levelOneStageThirtyFiveTutorialState = 1, levelTwoStageNineTutorialState = 1, levelTwoStageTenTutorialState = 1, levelTwoStageTwentyEightTutorialState = 1, levelTwoStageFiftyTwoTutorialState = 1, level1Stage205TutorialState = 1, level2Stage102TutorialState = 1;
    /// <summary>
    /// Shared counter for all Tut_* handlers and for GetTutorialState/AddTutorialState. Many Tut_*
    /// steps show a hand without advancing it, so the sequence only continues after some caller
    /// uses AddTutorialState.
    /// </summary>
    int tutorialState = 1;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Runs once, after every Awake. For the listed stage ids it deactivates the reset button
    /// before any tutorial text appears. Stage 87 (level key 1) is hidden here and made active
    /// again by SetTutorialHand.
    /// </summary>
    void Start()
    {
        if (GameDataCtx.isShowTutorial)
        {
            if (AccountManager.instance.ChosenLevelKey == 1)
            {
                // The level-key-1 ids here are the same stages that get a level-specific hint in
                // StartTutorial.
                if (AccountManager.instance.ChosenStageId == 50 || AccountManager.instance.ChosenStageId == 86 || AccountManager.instance.ChosenStageId == 87 || AccountManager.instance.ChosenStageId == 97 || AccountManager.instance.ChosenStageId == 97 || AccountManager.instance.ChosenStageId == 102 || AccountManager.instance.ChosenStageId == 105 || AccountManager.instance.ChosenStageId == 98 || AccountManager.instance.ChosenStageId == 119)
                {
                    resetButton.SetActive(false);
                }
            }
            else if (AccountManager.instance.ChosenLevelKey == 2)
            {
                // Level-key-2 counterpart. Stage 206 is included, which also gets an arrow from
                // the stage-id-only section of StartTutorial.
                if (AccountManager.instance.ChosenStageId == 155 || AccountManager.instance.ChosenStageId == 156 || AccountManager.instance.ChosenStageId == 157 || AccountManager.instance.ChosenStageId == 161 || AccountManager.instance.ChosenStageId == 163 || AccountManager.instance.ChosenStageId == 164 || AccountManager.instance.ChosenStageId == 181 || AccountManager.instance.ChosenStageId == 182 ||
                    AccountManager.instance.ChosenStageId == 206)
                {
                    resetButton.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Lets other scripts read the shared Tut_* counter so they can wait for a given step.
    /// </summary>
    public int GetTutorialState()
    {
        return tutorialState;
    }

    /// <summary>
    /// The only way from outside to advance the shared counter without calling a Tut_* handler.
    /// Handlers test exact values, so a missed call leaves the sequence at the same step.
    /// </summary>
    public void AddTutorialState()
    {
        tutorialState++;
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
    /// No range check. A value that no branch tests, such as 5, makes
    /// LevelOneStageTwoTutorialStartButtonClick and the stage-86/156 branches of
    /// UpdateTutorialState do nothing.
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
    /// Setting 2 makes the next UpdateTutorialState call on stage 97 hide the hand and show the
    /// second text. That call then sets the counter to 3, after which nothing more happens for this
    /// stage.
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
    /// Stage 102 steps 2 and 4 are only reached through this setter. LevelEighteenTutorial advances
    /// by itself only from 2 to 3, from 3 to 4 and from 4 to 5.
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
    //level 2 start-----------------
    public int GetLevelTwoStageNineState()
    {
        return levelTwoStageNineTutorialState;
    }
    /// <summary>
    /// Stage 163 needs this setter to move 1→2 and 3→4. LevelTwoStageNineTutorial itself only
    /// advances from 2 to 3 and from 4 to 5.
    /// </summary>
    public void SetLevelTwoStageNineState(int stateNum)
    {
        levelTwoStageNineTutorialState = stateNum;
    }
    public int GetLevelTwoStageTenState()
    {
        return levelTwoStageTenTutorialState;
    }
    /// <summary>
    /// UpdateTutorialState also moves this counter to 2 or 3 from the command count. Once it is 3
    /// or more, that method returns early on stage 164.
    /// </summary>
    public void SetLevelTwoStageTenState(int stateNum)
    {
        levelTwoStageTenTutorialState = stateNum;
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
    /// Stage 206 waits at value 3 until this setter gives it 4. UpdateTutorialState only acts when
    /// the value is 8.
    /// </summary>
    public void SetLevelTwoStageFiftyTwoState(int stateNum)
    {
        levelTwoStageFiftyTwoTutorialState = stateNum;
    }
    //level 2--end

    public void RemoveTutorialBackgroundDim()
    {
        // Image.color returns a copy of a struct, so a whole new Color is built, keeping red,
        // green and blue and setting alpha to 0.003. That leaves the overlay almost transparent,
        // so arrows and hands point at visible UI.
        Image tutorialOverlay = TutorialManager.instance.overlay.GetComponent<Image>();
        tutorialOverlay.color = new Color(tutorialOverlay.color.r, tutorialOverlay.color.g, tutorialOverlay.color.b, 0.003f);
    }

    public void AddTutorialBackgroundDim()
    {
        Image tutorialOverlay = TutorialManager.instance.overlay.GetComponent<Image>();
        // Restores a dark dim (alpha 0.823) with the same colour channels. These two alpha values
        // are the only ones this class uses for the overlay.
        tutorialOverlay.color = new Color(tutorialOverlay.color.r, tutorialOverlay.color.g, tutorialOverlay.color.b, 0.823f);
    }

    /// <summary>
    /// Puts every step counter, including the shared one, back to 1 and restores the dim. The
    /// objects are then hidden, so a stage restarted afterwards begins its tutorial from the first
    /// step.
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
        levelTwoStageFiftyTwoTutorialState = 1;//level2
        level1Stage205TutorialState = 1;
        level2Stage102TutorialState = 1;
        tutorialState = 1;
        AddTutorialBackgroundDim();
        // Iterating a Transform visits only its direct children. Objects nested deeper follow
        // their parent's active state.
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
        // resetButtonHand is hidden on its own line, as none of the three loops above switches it
        // off.
        resetButtonHand.SetActive(false);
    }

    /// <summary>
    /// Shows each stage's opening hint and pointer. The checks are separate ifs, not else-ifs: a
    /// stage id found both in this first id-only section and in the level-key section runs both
    /// blocks. For example, stage 105 under level key 1 first shows firstCommandArrow with
    /// TUTORIAL_1_07_02_1, then sets TUTORIAL_LEVELONE_STAGETWENTYONE_ONE and opens the panel
    /// again.
    /// </summary>
    public void StartTutorial()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        // The blocks before the level-key check test only the stage id, so they run under any
        // level key.
        if (AccountManager.instance.ChosenStageId == 88)
        {
            // Pattern used for pointer steps: show the arrow, lift the dim so the target stays
            // visible, then set the text and open the panel. The matching Tut_* handler later
            // hides the arrow and dims again.
            tut_1_01_04_arrow.SetActive(true);
            RemoveTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_01_04_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        if (AccountManager.instance.ChosenStageId == 1)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_03_01_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        if (AccountManager.instance.ChosenStageId == 51)
        {
            tut_1_01_04_arrow.SetActive(true);
            RemoveTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_04_01_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        if (AccountManager.instance.ChosenStageId == 6)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_05_01_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 10)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_07_02_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 11)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 79)
        {
            tut_1_08_01_arrow.SetActive(true);
            RemoveTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 81)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_08_03_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 67)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_08_07_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 8)
        {
            tut_1_01_04_arrow.SetActive(true);
            RemoveTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_04_01_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        // Reparenting cameraSlider under tutorialOverlay draws it after the overlay's own Image,
        // so it shows above the dim while the swipe animation plays.
        if (AccountManager.instance.ChosenStageId == 158)
        {
            RemoveTutorialBackgroundDim();
            swipeAnimation.SetActive(true);
            cameraSlider.SetParent(tutorialOverlay);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_102_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 159)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_08_07_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 69)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_2_03_01_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        // Stage 71 and stage 98 (level key 1) show the same arrow and text key. Tut_1_05_04,
        // Tut_2_03_03 or Tut_2_05_02 hide firstCommandArrow again.
        if (AccountManager.instance.ChosenStageId == 71)
        {
            RemoveTutorialBackgroundDim();
            firstCommandArrow.SetActive(true);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYSEVEN_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        if (AccountManager.instance.ChosenStageId == 105)
        {
            RemoveTutorialBackgroundDim();
            firstCommandArrow.SetActive(true);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_07_02_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        if (AccountManager.instance.ChosenStageId == 106)
        {
            RemoveTutorialBackgroundDim();
            tut_2_05_03_arrow.SetActive(true);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYTWO_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        if (AccountManager.instance.ChosenStageId == 21)
        {
            RemoveTutorialBackgroundDim();
            tut_2_07_02_arrow.SetActive(true);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        if (AccountManager.instance.ChosenStageId == 182)
        {
            RemoveTutorialBackgroundDim();
            tut_1_08_01_arrow.SetActive(true);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_3_04_01_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        // Starts the hand that Tut_3_04_03 hides once the shared counter reaches 2.
        if (AccountManager.instance.ChosenStageId == 184)
        {
            RemoveTutorialBackgroundDim();
            levelTwoStageNineHandObject.SetActive(true);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_3_04_03_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }

        if (AccountManager.instance.ChosenStageId == 191)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_08_07_1"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        // Stage 206 also matches the level-key-2 section below. That section sets the same text
        // key and opens the panel a second time.
        if (AccountManager.instance.ChosenStageId == 206)
        {
            RemoveTutorialBackgroundDim();
            tut_3_06_02_arrow.SetActive(true);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        // Level-specific hints. Under key 1 they cover stage ids 42 to 119. Under key 2 they cover
        // 155 to 206, plus 107.
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            if (AccountManager.instance.ChosenStageId == 50)
            {
                // Each level-1 hint is logged through MicroBehaviourManager before the text is
                // set, so the log records that the tip was reached even if the panel text later
                // changes.
                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip01);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 86)
            {
                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip01);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWO"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 87)
            {
                MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip01);
                // Here the reset button is hidden and its Button also disabled. SetTutorialHand
                // makes it active again at step 1, but it can only be clicked once that method
                // reaches step 2.
                resetButton.SetActive(false);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE"));
                TutorialManager.instance.OpenTutorialPanel();
                resetButton.GetComponent<Button>().enabled = false;
            }
            // Stage 97 matches two consecutive blocks. Both set a text and open the panel, the
            // TUTORIAL_LEVELONE_STAGETHIRTEEN key coming second.
            if (AccountManager.instance.ChosenStageId == 97)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_205_1"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 97)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTEEN"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 102)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 105)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 42)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYTWO_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 98)
            {
                RemoveTutorialBackgroundDim();
                firstCommandArrow.SetActive(true);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYSEVEN_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 119)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
        }
        else if (AccountManager.instance.ChosenLevelKey == 2)
        {
            if (AccountManager.instance.ChosenStageId == 155)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 156)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWO"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 157)
            {
                resetButton.SetActive(false);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE"));
                TutorialManager.instance.OpenTutorialPanel();
                resetButton.GetComponent<Button>().enabled = false;
            }
            // Level-2 counterpart of stage 158: the same swipe setup and text key. Level2Stage102
            // undoes the reparenting.
            if (AccountManager.instance.ChosenStageId == 161)
            {
                RemoveTutorialBackgroundDim();
                swipeAnimation.SetActive(true);
                cameraSlider.SetParent(tutorialOverlay);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_102_1"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 163)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGENINE_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 164)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETEN_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 107)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYSEVEN_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 181)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 182)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
            if (AccountManager.instance.ChosenStageId == 206)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_ONE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
        }
    }

    /// <summary>
    /// Shows the first hand for stages that teach placing commands: ids 50, 86 and 87 under level
    /// key 1, and their level-2 counterparts 155, 156 and 157. For the stage-two counterparts it
    /// reads levelOneStageTwoTutorialState to pick between pulsing the run button and the
    /// throw-away hand.
    /// </summary>
    public void SetTutorialHand()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            if (AccountManager.instance.ChosenStageId == 50)
            {
                levelOneTutorialHand.SetActive(true);
                // Passing -1 and 0 restarts the named state from its beginning, even if the
                // animator is already in it.
                levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1", -1, 0f);
            }

            if (AccountManager.instance.ChosenStageId == 86)
            {
                // States 1 and 2 mean the player still has to press run. State 3 reuses the
                // run-button handler, which plays the throw-away hand. Higher values fall through
                // and show nothing.
                if (levelOneStageTwoTutorialState == 1 || levelOneStageTwoTutorialState == 2)
                {
                    runButtonAnimator.GetComponent<Animator>().enabled = true;
                }
                else if (levelOneStageTwoTutorialState == 3)
                {
                    LevelOneStageTwoTutorialStartButtonClick();
                }
            }
            if (AccountManager.instance.ChosenStageId == 87)
            {
                // The button is made active here on every call, but its Button component stays
                // disabled (from StartTutorial) until the branch for state 2 enables it.
                resetButton.SetActive(true);
                if (levelOneStageThreeTutorialState == 1)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_MainHand2_L1S3", -1, 0f);
                }
                else if (levelOneStageThreeTutorialState == 2)
                {
                    // At step 2 the hand points at the reset button and the button becomes
                    // clickable. UpdateTutorialState then finishes the stage when more than one
                    // command is present at step 2.
                    resetButtonHand.SetActive(true);
                    resetButton.GetComponent<Button>().enabled = true;
                }
            }
        }
        else if (AccountManager.instance.ChosenLevelKey == 2)
        {
            //level 2
            if (AccountManager.instance.ChosenStageId == 155)
            {
                levelOneTutorialHand.SetActive(true);
                levelOneHandAnimator.Play("Tutorial_MainHand_L1S1");
            }

            if (AccountManager.instance.ChosenStageId == 156)
            {
                if (levelOneStageTwoTutorialState == 1 || levelOneStageTwoTutorialState == 2)
                {
                    runButtonAnimator.GetComponent<Animator>().enabled = true;
                }
                else if (levelOneStageTwoTutorialState == 3)
                {
                    LevelOneStageTwoTutorialStartButtonClick();
                }
            }
            if (AccountManager.instance.ChosenStageId == 157)
            {
                resetButton.SetActive(true);
                if (levelOneStageThreeTutorialState == 1)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_MainHand_L1S3", -1, 0f);
                }
                else if (levelOneStageThreeTutorialState == 2)
                {
                    resetButtonHand.SetActive(true);
                    resetButton.GetComponent<Button>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Picks the next step from CommandManager.instance.entireListCommandCount together with the
    /// stage's counter. On stage 50, for example: 0 commands replays the first hand clip; 1 command
    /// logs the put and plays the second clip; 2 or more the first time shows praise, an arrow and
    /// text and sets the counter to 2; later calls hide the pointers, pulse the run button and
    /// disable againButton.
    /// </summary>
    public void UpdateTutorialState()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            if (AccountManager.instance.ChosenStageId == 50)
            {
                if (CommandManager.instance.entireListCommandCount == 0)
                {
                    print("first animation");
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 1)
                {
                    print("second animation");
                    levelOneTutorialHand.SetActive(true);
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_1N_Put);
                    levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand2", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount > 1)
                {
                    // The counter makes the praise panel appear only once. Every later call with
                    // more than one command takes the else branch.
                    if (levelOneStageOneTutorialState == 1)
                    {
                        goodHandObject.SetActive(true);
                        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEONE_TWO"));
                        RemoveTutorialBackgroundDim();
                        TutorialManager.instance.OpenTutorialPanel();
                        levelOneArrow.SetActive(true);
                        levelOneStageOneTutorialState++;
                    }
                    else
                    {
                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip02);
                        levelOneArrow.SetActive(false);
                        levelOneTutorialHand.SetActive(false);
                        runButtonAnimator.GetComponent<Animator>().enabled = true;
                        CommandManager.instance.againButton.GetComponent<Button>().enabled = false;
                    }
                }
            }

            if (AccountManager.instance.ChosenStageId == 86)
            {
                // The two ifs are independent. Clearing all commands while the counter is 3 or
                // less jumps it to 4, which then fails both conditions. Example: counter 3 with
                // one command shows the throw-away hand; reaching zero commands logs Throw and
                // Tip04 and ends this stage's reactions.
                if (CommandManager.instance.entireListCommandCount == 0 && levelOneStageTwoTutorialState <= 3)
                {
                    goodHandObject.SetActive(true);
                    levelOneStageTwoTutorialState = 4;
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_FOUR"));
                    TutorialManager.instance.OpenTutorialPanel();
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Throw);
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip04);
                }

                if (CommandManager.instance.entireListCommandCount == 1 && levelOneStageTwoTutorialState <= 3)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_ThrowAway", -1, 0f);
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_1S_Put);
                }
            }

            if (AccountManager.instance.ChosenStageId == 87)
            {
                print("levelOneStageThreeTutorialState :: " + levelOneStageThreeTutorialState);
                // Hand hints for 0 or 1 commands are shown only while the counter is below 3. With
                // more than one command, each of states 1 and 2 shows its panel once and advances,
                // so at most two panels appear here.
                if (CommandManager.instance.entireListCommandCount == 0 && levelOneStageThreeTutorialState < 3)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand1", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 1 && levelOneStageThreeTutorialState < 3)
                {
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_1N_Put);
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_CommandReaderMain_Hand2", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount > 1)
                {
                    if (levelOneStageThreeTutorialState == 1)
                    {
                        // The reset button is hidden again before the next panel. SetTutorialHand
                        // shows it once more at state 2 together with the reset hand.
                        resetButton.SetActive(false);
                        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_TWO"));
                        TutorialManager.instance.OpenTutorialPanel();
                        levelOneStageThreeTutorialState++;
                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip02);
                    }
                    else if (levelOneStageThreeTutorialState == 2)
                    {
                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip02_RS);
                        resetButtonHand.SetActive(false);
                        resetButton.SetActive(false);
                        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_THREE"));
                        TutorialManager.instance.OpenTutorialPanel();
                        levelOneStageThreeTutorialState++;
                        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10103_Tip03);
                    }
                }
            }

            // Stage 97 ignores the command count. Step 1 replays the drag hint, and step 2, set
            // from outside, shows the second text once and moves to 3.
            if (AccountManager.instance.ChosenStageId == 97)
            {
                if (levelOneStageThirteenTutorialState == 1)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_DragLock_L1S13", -1, 0f);
                }
                else if (levelOneStageThirteenTutorialState == 2)
                {
                    levelOneTutorialHand.SetActive(false);
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTEEN_TWO"));
                    TutorialManager.instance.OpenTutorialPanel();
                    levelOneStageThirteenTutorialState = 3;
                }
            }

            // The counter is tested in the outer condition, so once the else branch raises it to 2
            // this block never runs again. LevelTwentyOneTutorial then clears the main commands
            // instead of showing the hand.
            if (AccountManager.instance.ChosenStageId == 105 && levelOneStageTwentyOneTutorialState == 1)
            {
                if (CommandManager.instance.entireListCommandCount == 0)
                {
                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 1)
                {
                    // TempLoopForTutorial may be null. When another script has set it, it is
                    // hidden here as soon as one command is in place.
                    if (TempLoopForTutorial != null)
                    {
                        TempLoopForTutorial.SetActive(false);
                    }

                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2b_1", -1, 0f);
                }
                else
                {
                    levelTwentyOneObject.SetActive(false);
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_TWO"));
                    TutorialManager.instance.OpenTutorialPanel();
                    levelOneStageTwentyOneTutorialState++;
                }
            }

            if (AccountManager.instance.ChosenStageId == 119)
            {
                // Stages 119 and 181 share levelOneStageThirtyFiveTutorialState and the same
                // steps. 0 and 1 commands play hand clips. Exactly 2 commands ends the hint,
                // clears TempLoopForTutorial and calls SetCorrectStartButton. Any other count, or
                // a counter above 1, does nothing.
                int childCount = CommandManager.instance.entireListCommandCount;
                if (levelOneStageThirtyFiveTutorialState == 1 && childCount == 0)
                {
                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
                }
                else if (levelOneStageThirtyFiveTutorialState == 1 && childCount == 1)
                {
                    if (TempLoopForTutorial != null)
                    {
                        TempLoopForTutorial.SetActive(false);
                    }

                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_LevelOneStageThirtyFive", -1, 0f);
                }
                else if (levelOneStageThirtyFiveTutorialState == 1 && childCount == 2)
                {
                    levelTwentyOneObject.SetActive(false);
                    TempLoopForTutorial = null;
                    levelOneStageThirtyFiveTutorialState++;
                    CommandManager.instance.multiplayerManager.SetCorrectStartButton();
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_TWO"));
                    TutorialManager.instance.OpenTutorialPanel();
                }
            }

        }
        else if (AccountManager.instance.ChosenLevelKey == 2)
        {
            //level 1 start
            if (AccountManager.instance.ChosenStageId == 155)
            {
                // Level-2 version of stage 50 using other clip names. Its else branch also shows
                // resetButtonHand, and it neither logs nor touches againButton.
                if (CommandManager.instance.entireListCommandCount == 0)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_MainHand_L1S1", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 1)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_MainHand2_L1S1", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount > 1)
                {
                    if (levelOneStageOneTutorialState == 1)
                    {
                        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEONE_TWO"));
                        RemoveTutorialBackgroundDim();
                        TutorialManager.instance.OpenTutorialPanel();
                        levelOneArrow.SetActive(true);
                        levelOneStageOneTutorialState++;
                    }
                    else
                    {
                        levelOneArrow.SetActive(false);
                        levelOneTutorialHand.SetActive(false);
                        runButtonAnimator.GetComponent<Animator>().enabled = true;
                        resetButtonHand.SetActive(true);
                    }
                }
            }
            // Same flow as stage 86, with the level-2 throw-away clip and without the log calls.
            if (AccountManager.instance.ChosenStageId == 156)
            {
                if (CommandManager.instance.entireListCommandCount == 0 && levelOneStageTwoTutorialState <= 3)
                {
                    goodHandObject.SetActive(true);
                    levelOneStageTwoTutorialState = 4;
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_FOUR"));
                    TutorialManager.instance.OpenTutorialPanel();
                }

                if (CommandManager.instance.entireListCommandCount == 1 && levelOneStageTwoTutorialState <= 3)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_ThrowAway2", -1, 0f);
                }
            }
            if (AccountManager.instance.ChosenStageId == 157)
            {
                print("levelOneStageThreeTutorialState :: " + levelOneStageThreeTutorialState);
                if (CommandManager.instance.entireListCommandCount == 0 && levelOneStageThreeTutorialState < 3)
                {
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_MainHand_L1S3", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 1 && levelOneStageThreeTutorialState < 3)
                {
                    // Hides level2Stage003TurnLeft once the first command is placed, so only the
                    // second-step hand is visible.
                    level2Stage003TurnLeft.SetActive(false);
                    levelOneTutorialHand.SetActive(true);
                    levelOneHandAnimator.Play("Tutorial_MainHand2_L1S1", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount > 1)
                {
                    if (levelOneStageThreeTutorialState == 1)
                    {
                        resetButton.SetActive(false);
                        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_TWO"));
                        TutorialManager.instance.OpenTutorialPanel();
                        levelOneStageThreeTutorialState++;
                    }
                    else if (levelOneStageThreeTutorialState == 2)
                    {
                        resetButtonHand.SetActive(false);
                        resetButton.SetActive(false);
                        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHREE_THREE"));
                        TutorialManager.instance.OpenTutorialPanel();
                        levelOneStageThreeTutorialState++;
                    }
                }
            }
            //level 1 end
            if (AccountManager.instance.ChosenStageId == 164)
            {
                // Returns from the whole method once stage 164 reaches step 3. The later level-2
                // checks test other stage ids and could not match anyway.
                if (levelTwoStageTenTutorialState >= 3)
                {
                    return;
                }
                // Hand clips for 0 and 1 commands play at any step below 3. Two commands only
                // advance from 1 to 2, and three only from 2 to 3. Example: adding commands one by
                // one gives hand, hand, text TWO (state 2), then text THREE, start button and
                // state 3.
                if (CommandManager.instance.entireListCommandCount == 0)
                {
                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 1)
                {
                    if (TempLoopForTutorial != null)
                    {
                        TempLoopForTutorial.SetActive(false);
                    }

                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTen2", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 2 && levelTwoStageTenTutorialState == 1)
                {
                    levelTwoStageTenTutorialState = 2;
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETEN_TWO"));
                    TutorialManager.instance.OpenTutorialPanel();
                }
                else if (CommandManager.instance.entireListCommandCount == 3 && levelTwoStageTenTutorialState == 2)
                {
                    levelTwoStageTenTutorialState = 3;
                    CommandManager.instance.multiplayerManager.SetCorrectStartButton();
                    levelOneTutorialHand.SetActive(false);
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETEN_THREE"));
                    TutorialManager.instance.OpenTutorialPanel();
                }
            }
            if (AccountManager.instance.ChosenStageId == 181)
            {
                int childCount = CommandManager.instance.entireListCommandCount;
                if (levelOneStageThirtyFiveTutorialState == 1 && childCount == 0)
                {
                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
                }
                else if (levelOneStageThirtyFiveTutorialState == 1 && childCount == 1)
                {
                    if (TempLoopForTutorial != null)
                    {
                        TempLoopForTutorial.SetActive(false);
                    }

                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_LevelOneStageThirtyFive", -1, 0f);
                }
                else if (levelOneStageThirtyFiveTutorialState == 1 && childCount == 2)
                {
                    levelTwentyOneObject.SetActive(false);
                    TempLoopForTutorial = null;
                    levelOneStageThirtyFiveTutorialState++;
                    CommandManager.instance.multiplayerManager.SetCorrectStartButton();
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_TWO"));
                    TutorialManager.instance.OpenTutorialPanel();
                }
            }
            if (AccountManager.instance.ChosenStageId == 182)
            {
                // The counter is not checked here. Three commands replay the hand, and four set
                // the counter to 4, which makes the next LevelTwoStageTwentyEight call take its
                // else branch and call SetStartButton.
                if (CommandManager.instance.entireListCommandCount == 3)
                {
                    levelTwentyOneObject.SetActive(true);
                    levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight", -1, 0f);
                }
                else if (CommandManager.instance.entireListCommandCount == 4)
                {
                    levelTwentyOneObject.SetActive(false);
                    levelTwoStageTwentyEightTutorialState = 4;
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_FOUR"));
                    TutorialManager.instance.OpenTutorialPanel();
                }
            }


            if (AccountManager.instance.ChosenStageId == 206)
            {
                print("levelTwoStageFiftyTwoTutorialState :: " + levelTwoStageFiftyTwoTutorialState);
                // Acts only at step 8, which LevelTwoStageFiftyTwo reaches through its earlier
                // steps. Exactly one command shows the sixth text and moves to 9. Any other count
                // replays the function hand.
                if (levelTwoStageFiftyTwoTutorialState == 8)
                {
                    if (CommandManager.instance.entireListCommandCount == 1)
                    {
                        levelTwentyOneObject.SetActive(false);
                        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_SIX"));
                        TutorialManager.instance.OpenTutorialPanel();
                        levelTwoStageFiftyTwoTutorialState++;
                    }
                    else
                    {
                        levelTwentyOneObject.SetActive(true);
                        levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2c_function", -1, 0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops the run-button pulse and hides the start hand when run is pressed on the first stage,
    /// then logs the run. It does not look at the stage id or any counter.
    /// </summary>
    public void LevelOneStageOneTutorialStartButtonClick()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        runButtonAnimator.GetComponent<Animator>().enabled = false;
        levelOneStartHand.SetActive(false);
        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10101_Tip02_Run);
    }

    /// <summary>
    /// Three-step run-button flow for stages 86 and 156. At step 1, againButton is disabled and the
    /// coroutine moves to step 2 after a delay. Step 2 shows the third text and advances to 3. Step
    /// 3 replays the throw-away hand, picking its clip by level key. Step 4 and above do nothing.
    /// </summary>
    public void LevelOneStageTwoTutorialStartButtonClick()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (levelOneStageTwoTutorialState == 1)
        {
            MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip01_Run);
            CommandManager.instance.againButton.GetComponent<Button>().enabled = false;
            runButtonAnimator.GetComponent<Animator>().enabled = false;
            levelOneStartHand.SetActive(false);
            // The counter stays at 1 until the coroutine finishes.
            StartCoroutine(StageTwoStartButtonClickDelay());
        }
        else if (levelOneStageTwoTutorialState == 2)
        {
            MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip02_Stop);
            runButtonAnimator.GetComponent<Animator>().enabled = false;
            levelOneStartHand.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_THREE"));
            TutorialManager.instance.OpenTutorialPanel();
            MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip03);
            levelOneStageTwoTutorialState++;
        }
        else if (levelOneStageTwoTutorialState == 3)
        {
            levelOneTutorialHand.SetActive(false);
            runButtonAnimator.GetComponent<Animator>().enabled = false;
            levelOneHandAnimator.gameObject.SetActive(true);
            // Level key 1 uses the original throw-away clip. Every other key uses the second one,
            // matching what UpdateTutorialState plays for stage 156.
            if (AccountManager.instance.ChosenLevelKey == 1)
            {
                levelOneHandAnimator.Play("Tutorial_ThrowAway", -1, 0f);
            }
            else
            {
                levelOneHandAnimator.Play("Tutorial_ThrowAway2", -1, 0f);
            }
        }
    }
    /// <summary>
    /// Waits 1.25 seconds of scaled game time, then sets step 2, logs, shows the second text and
    /// makes againButton clickable again. It is started only from step 1 of the run-button handler.
    /// </summary>
    IEnumerator StageTwoStartButtonClickDelay()
    {
        yield return new WaitForSeconds(1.25f);
        levelOneStageTwoTutorialState = 2;
        MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.InGame_10102_Tip02);
        TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWO_TWO"));
        TutorialManager.instance.OpenTutorialPanel();
        CommandManager.instance.againButton.GetComponent<Button>().enabled = true;
    }

    /// <summary>
    /// Replays the drag hint for stage 97 while at step 1. Any other level, stage or step is
    /// ignored.
    /// </summary>
    public void LevelOneStageThirteenTutorial()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 97 && levelOneStageThirteenTutorialState == 1)
        {
            levelOneTutorialHand.SetActive(true);
            levelOneHandAnimator.Play("Tutorial_DragLock_L1S13", -1, 0f);
        }
    }

    /// <summary>
    /// Stage 102 sequence. Step 1 locks the scrollbar and shows the first loop hand. Step 2 (set
    /// from outside) shows text and moves to 3. The next call shows the second hand and moves to 4.
    /// The call after that hides it, restores scrolling, shows praise and text, and moves to 5,
    /// where nothing more happens.
    /// </summary>
    public void LevelEighteenTutorial()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 102)
        {
            if (levelOneStageEighteenTutorialState == 1)
            {
                mainPanelScrollbar.enabled = false;
                levelEighteenLoopHand.SetActive(true);
            }
            else if (levelOneStageEighteenTutorialState == 2)
            {
                levelEighteenLoopHand.SetActive(false);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_TWO"));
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
                mainPanelScrollbar.enabled = true;
                levelOneStageEighteenTutorialState++;
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_THREE"));
                TutorialManager.instance.OpenTutorialPanel();
            }
        }
    }

    public void LevelTwentyOneTutorial()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        // At step 1 the hand hint is replayed. From step 2 on, each call asks CommandManager to
        // remove every command from the main list instead.
        if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 105)
        {
            if (levelOneStageTwentyOneTutorialState == 1)
            {
                levelTwentyOneObject.SetActive(true);
                levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
            }
            else
            {
                CommandManager.instance.RemoveAllCommandsFromMain();
            }
        }
    }

    /// <summary>
    /// Replays the opening hand for stage 119 (key 1) or 181 (key 2) while their shared counter is
    /// still 1. After UpdateTutorialState raises it, calls are ignored.
    /// </summary>
    public void LevelOneStageThirtyFiveTutorial()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 119 && levelOneStageThirtyFiveTutorialState == 1)
        {
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
        }
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 181 && levelOneStageThirtyFiveTutorialState == 1)
        {
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
        }
    }
    public void LevelTwoStageNineTutorial()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        // Stage 163 sequence. Step 1 shows the first hand. Step 2 swaps to the second hand and
        // shows text, moving to 3. Step 3 does nothing, waiting for SetLevelTwoStageNineState(4).
        // Step 4 hides the hand, shows the last text, moves to 5 and sets the correct start
        // button.
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 163)
        {
            if (levelTwoStageNineTutorialState == 1)
            {
                levelTwoStageNineHandObject.SetActive(true);
            }
            else if (levelTwoStageNineTutorialState == 2)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGENINE_TWO"));
                TutorialManager.instance.OpenTutorialPanel();
                levelTwoStageNineTutorialState++;
                levelTwoStageNineHandObject.SetActive(false);
                levelTwoStageNineHandObject2.SetActive(true);
            }
            else if (levelTwoStageNineTutorialState == 4)
            {
                levelTwoStageNineHandObject2.SetActive(false);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGENINE_THREE"));
                TutorialManager.instance.OpenTutorialPanel();
                levelTwoStageNineTutorialState++;
                CommandManager.instance.multiplayerManager.SetCorrectStartButton();
            }
        }
    }

    public void LevelTwoStageTenTutorial()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        // Stage 164 replays a hint that fits its step. Step 1 is the command hand. Step 2 switches
        // to levelOneTutorialHand with the third clip, which UpdateTutorialState hides when it
        // reaches step 3.
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 164)
        {
            if (levelTwoStageTenTutorialState == 1)
            {
                levelTwentyOneObject.SetActive(true);
                levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
            }
            else if (levelTwoStageTenTutorialState == 2)
            {
                levelTwentyOneObject.SetActive(false);
                levelOneTutorialHand.SetActive(true);
                levelOneHandAnimator.Play("Tutorial_LevelTwoStageTen3", -1, 0f);
            }
        }
    }

    public void LevelTwoStageTwentyEight()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        // Steps 1 and 2 each show a text and advance. Step 3 replays the hand until
        // UpdateTutorialState sees four commands and sets 4. Every other value, including 4 and
        // above, goes to SetStartButton.
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 182)
        {
            if (levelTwoStageTwentyEightTutorialState == 1)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_TWO"));
                TutorialManager.instance.OpenTutorialPanel();
                levelTwoStageTwentyEightTutorialState++;
            }
            else if (levelTwoStageTwentyEightTutorialState == 2)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_THREE"));
                TutorialManager.instance.OpenTutorialPanel();
                levelTwoStageTwentyEightTutorialState++;
            }
            else if (levelTwoStageTwentyEightTutorialState == 3)
            {
                levelTwentyOneObject.SetActive(true);
                levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight", -1, 0f);
            }
            else
            {
                CommandManager.instance.SetStartButton();
            }
        }
        
    }

    /// <summary>
    /// Stage 206 sequence of eight steps. Steps 1, 2, 4, 5, 6 and 7 advance by themselves: they
    /// show or close text and show or hide hands. Step 3 keeps showing the first hand until
    /// SetLevelTwoStageFiftyTwoState(4) is called. Step 8 replays the function hand, and
    /// UpdateTutorialState moves it to 9 when exactly one command is present.
    /// </summary>
    public void LevelTwoStageFiftyTwo()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        print("state num::" + levelTwoStageFiftyTwoTutorialState);
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 206)
        {
            if (levelTwoStageFiftyTwoTutorialState == 1)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_TWO"));
                TutorialManager.instance.OpenTutorialPanel();
                levelTwoStageFiftyTwoTutorialState++;
            }
            else if (levelTwoStageFiftyTwoTutorialState == 2)
            {
                levelTwoStageFiftyTwoTutorialState++;
                // Step 2 only closes the panel and advances, so the next call shows the hand of
                // step 3 on a clear screen.
                TutorialManager.instance.CloseTutorialPanel();
            }
            else if (levelTwoStageFiftyTwoTutorialState == 3)
            {
                levelTwoStageFiftyTwoHand.SetActive(true);
            }
            else if (levelTwoStageFiftyTwoTutorialState == 4)
            {
                levelTwoStageFiftyTwoHand.SetActive(false);
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_THREE"));
                TutorialManager.instance.OpenTutorialPanel();
                levelTwoStageFiftyTwoTutorialState++;
            }
            else if (levelTwoStageFiftyTwoTutorialState == 5)
            {
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FOUR"));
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
                TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FIVE"));
                TutorialManager.instance.OpenTutorialPanel();
                levelTwoStageFiftyTwoTutorialState++;
            }
            else if (levelTwoStageFiftyTwoTutorialState == 8)
            {
                levelTwentyOneObject.SetActive(true);
                levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2c_function", -1, 0f);
            }
        }
        
    }

    /// <summary>
    /// Three-step sequence with no level or stage check, so it works wherever it is called. It sets
    /// the overlay alpha inline to the same value as RemoveTutorialBackgroundDim, then moves
    /// through arrows, swipe and redim. After step 3 the counter is 4 and calls are ignored.
    /// </summary>
    public void Level1Stage205()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (level1Stage205TutorialState == 1)
        {
            // This local Image hides the Transform field of the same name only inside this block.
            // The next branch's SetParent call therefore still uses the Transform field.
            Image tutorialOverlay = TutorialManager.instance.overlay.GetComponent<Image>();
            tutorialOverlay.color = new Color(tutorialOverlay.color.r, tutorialOverlay.color.g, tutorialOverlay.color.b, 0.003f);
            
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_205_2"));
            TutorialManager.instance.OpenTutorialPanel();
            threeArrows.SetActive(true);
            level1Stage205TutorialState++;
        }
        else if (level1Stage205TutorialState == 2)
        {
            swipeAnimation.SetActive(true);
            // Draws cameraSlider above the dim while the swipe animation plays. Step 3 puts it
            // back.
            cameraSlider.SetParent(tutorialOverlay);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_205_3"));
            TutorialManager.instance.OpenTutorialPanel();
            threeArrows.SetActive(false);
            level1Stage205TutorialState++;
        }
        else if (level1Stage205TutorialState == 3)
        {
            swipeAnimation.SetActive(false);
            cameraSlider.SetParent(inGameCanvas);
            // Sets its position in inGameCanvas's child list to 7. That position decides which
            // sibling UI elements draw over it once it leaves the overlay.
            cameraSlider.SetSiblingIndex(7);
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_205_4"));
            TutorialManager.instance.OpenTutorialPanel();
            level1Stage205TutorialState++;
        }
    }

    /// <summary>
    /// One-shot end of the stage-161 swipe hint. It reverses the reparenting done in StartTutorial,
    /// restores the dim, shows the second text and raises the counter to 2, so later calls are
    /// ignored.
    /// </summary>
    public void Level2Stage102()
    {
        if (!GameDataCtx.isShowTutorial)
        {
            return;
        }
        if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 161 && level2Stage102TutorialState == 1)
        {
            swipeAnimation.SetActive(false);
            cameraSlider.SetParent(inGameCanvas);
            cameraSlider.SetSiblingIndex(7);
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_102_2"));
            TutorialManager.instance.OpenTutorialPanel();
            level2Stage102TutorialState++;
        }
    }

    /// <summary>
    /// Tut_* handlers skip the isShowTutorial check and all share tutorialState. Here: step 1 hides
    /// the arrow, dims and shows text. Step 2 shows the fast-forward hand. Step 3 hides it and
    /// shows the last text. Each step advances the counter, so three calls run the whole sequence,
    /// ending at 4.
    /// </summary>
    public void Tut_1_01_04()
    {
        if (tutorialState == 1)
        {
            tut_1_01_04_arrow.SetActive(false);
            tutorialState++;
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_01_04_2"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 2)
        {
            fastForwardx1HandGameObject.SetActive(true);
            tutorialState++;
        }
        else if (tutorialState == 3)
        {
            fastForwardx1HandGameObject.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_01_04_3"));
            TutorialManager.instance.OpenTutorialPanel();
            tutorialState++;
        }
    }

    /// <summary>
    /// Three self-advancing steps: show three arrows with the dim lifted, swap them for the swipe
    /// animation, then hide it. Each step also shows the next text. The dim stays lifted after step
    /// 1, as nothing here restores it.
    /// </summary>
    public void Tut_1_03_01()
    {
        if (tutorialState == 1)
        {
            threeArrows.SetActive(true);
            tutorialState++;
            RemoveTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_03_01_2"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 2)
        {
            threeArrows.SetActive(false);
            swipeAnimation.SetActive(true);
            tutorialState++;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_03_01_3"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 3)
        {
            swipeAnimation.SetActive(false);
            tutorialState++;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_03_01_4"));
            TutorialManager.instance.OpenTutorialPanel();
        }
    }

    /// <summary>
    /// Only hides the stage's arrow once and advances to 2. Later calls do nothing.
    /// </summary>
    public void Tut_1_04_01()
    {
        if (tutorialState == 1)
        {
            tut_1_01_04_arrow.SetActive(false);
            tutorialState++;
        }
    }

    /// <summary>
    /// Step 1 replays the drag hint without advancing, so it repeats until a caller uses
    /// AddTutorialState. Step 2 then hides the hand, shows text and moves to 3.
    /// </summary>
    public void Tut_1_05_01()
    {
        if (tutorialState == 1)
        {
            levelOneHandAnimator.gameObject.SetActive(true);
            levelOneHandAnimator.Play("Tutorial_DragLock_1_05_01", -1, 0f);
        }
        else if (tutorialState == 2)
        {
            levelOneHandAnimator.gameObject.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_05_01_2"));
            TutorialManager.instance.OpenTutorialPanel();
            tutorialState++;
        }
    }

    /// <summary>
    /// Hides the first-command arrow on every call, whatever the counter.
    /// </summary>
    public void Tut_1_05_04()
    {
        firstCommandArrow.SetActive(false);
    }
    /// <summary>
    /// Steps 2 and 4 only show a hand and wait for AddTutorialState. The run button is disabled at
    /// step 2 and enabled again at step 5. Example: 1→2 text; step 2 shows loop hand; outside
    /// raises to 3; hide, text, 4; step 4 shows second hand; outside raises to 5; run enabled,
    /// text, 6.
    /// </summary>
    public void Tut_1_07_02()
    {
        if (tutorialState == 1)
        {
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
            tutorialState++;
        }
        else if (tutorialState == 2)
        {
            runButton.GetComponent<Button>().enabled = false;
            levelTwoStageTenLoopHand.SetActive(true);
        }
        else if (tutorialState == 3)
        {
            levelTwoStageTenLoopHand.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_TWO"));
            TutorialManager.instance.OpenTutorialPanel();
            tutorialState++;
        }
        else if (tutorialState == 4)
        {
            levelTwoStageNineHandObject2.SetActive(true);
        }
        else if (tutorialState == 5)
        {
            levelTwoStageNineHandObject2.SetActive(false);
            runButton.GetComponent<Button>().enabled = true;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_THREE"));
            TutorialManager.instance.OpenTutorialPanel();
            tutorialState++;
        }
    }

    /// <summary>
    /// Only step 3 advances. Steps 1 and 2 replay hand clips until a caller raises the shared
    /// counter. Step 2 also hides TempLoopForTutorial when it is set.
    /// </summary>
    public void Tut_1_07_03()
    {
        
        if (tutorialState == 1)
        {
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
        }
        else if (tutorialState == 2)
        {
            if (TempLoopForTutorial != null)
            {
                TempLoopForTutorial.SetActive(false);
            }

            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTen2", -1, 0f);
        }
        else if (tutorialState == 3)
        {
            levelTwentyOneObject.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_TWO"));
            TutorialManager.instance.OpenTutorialPanel();
            tutorialState++; 
        }
    }

    /// <summary>
    /// Steps 1, 2 and 4 advance with a text. Step 3 replays the hand and waits for
    /// AddTutorialState. The run button is disabled at step 2 and enabled, without text, at step 5.
    /// </summary>
    public void Tut_1_08_01()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_TWO"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 2)
        {
            tutorialState++;
            tut_1_08_01_arrow.SetActive(false);
            AddTutorialBackgroundDim();
            runButton.GetComponent<Button>().enabled = false;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_THREE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 3)
        {
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight", -1, 0f);
        }
        else if (tutorialState == 4)
        {
            tutorialState++;
            levelTwentyOneObject.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETWENTYEIGHT_FOUR"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 5)
        {
            runButton.GetComponent<Button>().enabled = true;
            tutorialState++;
        }
    }

    public void Tut_1_08_03()
    {
        // These are two separate ifs. Step 1 does not change the counter, so a single call never
        // runs both. Step 1 disables run and shows the hand. Step 2, after an outside increment,
        // enables run, hides the hand and moves to 3.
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
    /// Same three steps and text keys as Tut_1_01_04.
    /// </summary>
    public void Tut_2_01_04()
    {
        if (tutorialState == 1)
        {
            tut_1_01_04_arrow.SetActive(false);
            tutorialState++;
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_01_04_2"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 2)
        {
            fastForwardx1HandGameObject.SetActive(true);
            tutorialState++;
        }
        else if (tutorialState == 3)
        {
            fastForwardx1HandGameObject.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_1_01_04_3"));
            TutorialManager.instance.OpenTutorialPanel();
            tutorialState++;
        }
    }

    /// <summary>
    /// Same undo of the swipe reparenting as Level2Stage102, but driven by the shared counter and
    /// without a level or stage check.
    /// </summary>
    public void Tut_2_01_05()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            swipeAnimation.SetActive(false);
            cameraSlider.SetParent(inGameCanvas);
            cameraSlider.SetSiblingIndex(7);
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_102_2"));
            TutorialManager.instance.OpenTutorialPanel();
        }
    }

    /// <summary>
    /// One-shot: hides the first-command arrow and restores the dim, moving the counter to 2.
    /// </summary>
    public void Tut_2_03_03()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            firstCommandArrow.SetActive(false);
            AddTutorialBackgroundDim();
            
        }
    }
    /// <summary>
    /// Eight-step sequence. Steps 1, 4, 6 and 8 advance with a text. Steps 2, 3, 5 and 7 replay
    /// hands and wait for AddTutorialState. The run button stays disabled from step 2 until step 8
    /// enables it.
    /// </summary>
    public void Tut_2_05_02()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            firstCommandArrow.SetActive(false);
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGETEN_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
            
        }
        else if (tutorialState == 2)
        {
            runButton.GetComponent<Button>().enabled = false;
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2a", -1, 0f);
        }
        else if (tutorialState == 3)
        {
            if (TempLoopForTutorial != null)
            {
                TempLoopForTutorial.SetActive(false);
            }
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2b_1", -1, 0f);
        }
        else if (tutorialState == 4)
        {
            tutorialState++;
            levelTwentyOneObject.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_ONE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 5)
        {
            levelTwoStageTenLoopHand.SetActive(true);
        }
        else if (tutorialState == 6)
        {
            tutorialState++;
            levelTwoStageTenLoopHand.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGEEIGHTEEN_TWO"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 7)
        {
            levelTwoStageTenLoopHand2.SetActive(true);
        }
        else if (tutorialState == 8)
        {
            tutorialState++;
            levelTwoStageTenLoopHand2.SetActive(false);
            runButton.GetComponent<Button>().enabled = true;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETWENTYONE_TWO"));
            TutorialManager.instance.OpenTutorialPanel();
        }
    }
    /// <summary>
    /// One-shot: hides the stage's arrow and redims, moving to 2.
    /// </summary>
    public void Tut_2_05_03()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            tut_2_05_03_arrow.SetActive(false);
            AddTutorialBackgroundDim();
        }
    }
    /// <summary>
    /// One-shot: hides the arrow, redims and shows the second text, moving to 2.
    /// </summary>
    public void Tut_2_07_02()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            tut_2_07_02_arrow.SetActive(false);
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELONE_STAGETHIRTYFIVE_TWO"));
            TutorialManager.instance.OpenTutorialPanel();

        }
    }
    /// <summary>
    /// Steps 1, 2, 4 and 5 advance with a text. Step 3 replays the hand and waits for
    /// AddTutorialState. Run is disabled at step 3 and enabled at step 5. Step 2 also hides the
    /// arrow that StartTutorial showed for stage 182 and restores the dim.
    /// </summary>
    public void Tut_3_04_01()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_3_04_01_2"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 2)
        {
            tutorialState++;
            tut_1_08_01_arrow.SetActive(false);
            AddTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_3_04_01_3"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 3)
        {
            runButton.GetComponent<Button>().enabled = false;
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_LevelTwoStageTwentyEight", -1, 0f);
        }
        else if (tutorialState == 4)
        {
            tutorialState++;
            levelTwentyOneObject.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_3_04_01_4"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 5)
        {
            tutorialState++;
            runButton.GetComponent<Button>().enabled = true;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_3_04_01_5"));
            TutorialManager.instance.OpenTutorialPanel();
        }
    }
    /// <summary>
    /// Step 1 only advances. Step 2 hides the hand that StartTutorial showed for stage 184 and
    /// moves to 3.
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
    /// Nine-step version of the stage-206 flow on the shared counter. Steps 5 and 7 only show hands
    /// and wait for AddTutorialState. Every other step advances by itself. Step 8 lifts the dim and
    /// shows levelOneArrow with the sixth text. Step 9 hides the arrow and redims, leaving the
    /// counter at 10, where nothing more happens.
    /// </summary>
    public void Tut_3_06_02()
    {
        if (tutorialState == 1)
        {
            tutorialState++;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_TWO"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 2)
        {
            tutorialState++;
            tut_3_06_02_arrow.SetActive(false);
            levelTwoStageFiftyTwoHand.SetActive(true);
        }
        else if (tutorialState == 3)
        {
            tutorialState++;
            AddTutorialBackgroundDim();
            levelTwoStageFiftyTwoHand.SetActive(false);
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_THREE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 4)
        {
            tutorialState++;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FOUR"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 5)
        {
            levelTwoStageFiftyTwoHand2.SetActive(true);
        }
        else if (tutorialState == 6)
        {
            levelTwoStageFiftyTwoHand2.SetActive(false);
            tutorialState++;
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_FIVE"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 7)
        {
            levelTwentyOneObject.SetActive(true);
            levelTwentyOneAnimator.Play("Tutorial_CommandReaderMain_Hand2c_function", -1, 0f);
        }
        else if (tutorialState == 8)
        {
            tutorialState++;
            levelTwentyOneObject.SetActive(false);
            levelOneArrow.SetActive(true);
            RemoveTutorialBackgroundDim();
            TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("TUTORIAL_LEVELTWO_STAGEFIFTYTWO_SIX"));
            TutorialManager.instance.OpenTutorialPanel();
        }
        else if (tutorialState == 9)
        {
            tutorialState++;
            levelOneArrow.SetActive(false);
            AddTutorialBackgroundDim();
        }
    }
}
