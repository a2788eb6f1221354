/*
 * Steps through a four-tip first-run tutorial for the learning center. Start launches the first
 * tip only for the full-version program, on a full-version account whose saved tutorial state is
 * 0. Each later call to LearningCenterTutorial shows the tip for the current step through
 * TutorialManager, logs it and advances the step. The call after the fourth tip marks the account
 * tutorial as finished instead of showing anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class LearningCenterTutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the latest instance to wake replaces any earlier one.
    /// </summary>
    public static LearningCenterTutorialManager instance;

    /// <summary>
    /// Next step to show, starting at 1. The constants below number the tips 1 to 4, and 5 marks
    /// the end.
    /// </summary>
    private int tutorialState = LearningCenterState_FirstInit;
    private const int LearningCenterState_FirstInit = 1;
    private const int LearningCenterState_ClickLogin = 2;
    private const int LearningCenterState_ClickQuickLogin = 3;
    private const int LearningCenterState_ClickSelectChapter = 4;
    private const int LearningCenterState_TotalAmount = 5;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Returns the step the next call will show; e.g. 2 right after the first tip has opened.
    /// </summary>
    public int GetTutorialState()
    {
        return tutorialState;
    }

    void Start()
    {
        if (AccountManager.instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion && AccountManager.instance.IsFullVersionAccount && AccountManager.instance.LearningCenterTutorialState == 0)
        {
            LearningCenterTutorial();
        }
    }

    public void LearningCenterTutorial()
    {
        // Once the account state is non-zero, the method does nothing, so extra calls after
        // completion are ignored.
        if (AccountManager.instance.LearningCenterTutorialState == 0)
        {
            if (tutorialState < LearningCenterState_TotalAmount)
            {
                if (tutorialState == LearningCenterState_FirstInit)
                {
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.StartUpTip01, false);
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("LEARNING_CENTER_TUTORIAL1"));
                }
                else if (tutorialState == LearningCenterState_ClickLogin)
                {
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.StartUpTip02, false);
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("LEARNING_CENTER_TUTORIAL2"));
                }
                else if (tutorialState == LearningCenterState_ClickQuickLogin)
                {
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.StartUpTip03, false);
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("LEARNING_CENTER_TUTORIAL3"));
                }
                else if (tutorialState == LearningCenterState_ClickSelectChapter)
                {
                    MicroBehaviourManager.instance.AddTutorialLog(MicroBehaviourEnum.Tutorial.StartUpTip04, false);
                    TutorialManager.instance.SetTutorialTexts(LanguageManager.instance.GetWord("LEARNING_CENTER_TUTORIAL4"));
                }
                TutorialManager.instance.OpenTutorialPanel();
            }
            else
            {
                // On the fifth call no panel opens. Setting the account state to 1 stops both
                // Start and this method from running the tutorial again.
                AccountManager.instance.LearningCenterTutorialState = 1;
            }
            tutorialState++;
        }
    }
}
