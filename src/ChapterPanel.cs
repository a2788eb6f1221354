/*
 * Fills one chapter panel from an LCStageDetails. The background sprite and star progress depend
 * on the selected program type, one mission panel is created per question, and completion flags
 * are gathered from those panels. SetChapterDetails must run before the panel is used, because
 * ShowOverlay and the language handler read the stored stageDetails. Text is set through
 * LanguageManager keys, and the handler is subscribed once to the static language-change event and
 * removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterPanel : MonoBehaviour
{
    bool isUnlock;
    public Text chapterNoText;
    public Text chapterName;
    public Transform missionParent;
    public GameObject missionMask;

    public GameObject getFullVersionMessage;
    public Text getFullVersionMessageText;
    public GameObject collaborationMessage;
    public Text collaborationMessageText;
    public GameObject overallStarStatusObject;
    public GameObject greenBar;
    public Text totalNumberOfStars;
    bool isShowTrialExpiredMessage;

    LCStageDetails stageDetails;

    public GameObject greyOverlay;

    LearningCenterLevelManager learningCenterLevelManager;

    bool isAddedLangChangeEvent = false;

    public Sprite backgroundPanelSprite_FullVersion;
    public Sprite backgroundPanelSprite_Explorer;

    bool isStageCompleted;
    bool isStagePerfectlyCompleted;

    public void SetChapterDetails(LCStageDetails stageDetails)
    {
        SetBackgroundImage();

        isShowTrialExpiredMessage = false;
        if (Singleton<AccountManager>.Instance.IsFullVersionAccount == false) // Show only when no full version account.
        {
            // The message shows for a non-full account when the Explorer trial days have gone
            // below zero, or when the full-version program is selected; zero remaining days does
            // not trigger it.
            if ((Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer && Singleton<AccountManager>.Instance.IsFullVersionAccount == false && Singleton<AccountManager>.Instance.GetExplorerProgramTrialRemainingDays() < 0) || (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion))
            {
                isShowTrialExpiredMessage = true;
            }
        }

        this.stageDetails = stageDetails;
        if (isShowTrialExpiredMessage)
        {
            overallStarStatusObject.SetActive(false);
        }
        LCStageStatus stageStatus = Singleton<AccountManager>.Instance.GetLevelManager_LC().GetStageStatus(stageDetails.id, Singleton<AccountManager>.Instance.LCSelectedProgramType);
        isUnlock = stageStatus.isUnlocked;

        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            overallStarStatusObject.SetActive(true);
            // Bar fill is collected over total stars, e.g. 6 of 12 gives 0.5; the float casts keep
            // the division from truncating to 0.
            float fillAmount = (float)stageStatus.collectedStars / (float)stageDetails.totalStars;
            greenBar.GetComponent<Image>().fillAmount = fillAmount;
            totalNumberOfStars.text = stageStatus.collectedStars + "/" + stageDetails.totalStars;
        }
        else
        {
            overallStarStatusObject.SetActive(false);
        }

        if (learningCenterLevelManager == null)
        {
            learningCenterLevelManager = FindObjectOfType<LearningCenterLevelManager>();
        }

        // These locals shadow the fields and start true, so a stage with no questions counts as
        // completed and perfectly completed.
        bool isStageCompleted = true;
        bool isStagePerfectlyCompleted = true;
        foreach (QuestionInLCStageDetails question in stageDetails.questions)
        {
            // The template depends on whether the question type is "collaborate".
            GameObject selectedQuestionPanelTemplate = learningCenterLevelManager.GetMissionPanelTemplate(question.type == "collaborate");
            if (selectedQuestionPanelTemplate == null)
            {
                Debug.LogError("No mission panel template. Cannot SetChapterDetails.");
                // Returning here leaves any panels already made in place, skips storing the
                // completion flags and skips the language setup below.
                return;
            }
            GameObject missionPanel = Instantiate(selectedQuestionPanelTemplate, missionParent, false);
            missionPanel.transform.localScale = Vector3.one;

            SelectQuestionPanelBase selectQuestionPanelBase = missionPanel.GetComponent<SelectQuestionPanelBase>();
            selectQuestionPanelBase.SetDetails(question, isUnlock);

            // Once a flag turns false it stays false, and the short-circuit stops querying panels
            // for it.
            if (isStageCompleted && selectQuestionPanelBase.GetIsQuestionCompleted() == false)
            {
                isStageCompleted = false;
            }
            if (isStagePerfectlyCompleted && selectQuestionPanelBase.GetIsQuestionPerfectlyCompleted() == false)
            {
                isStagePerfectlyCompleted = false;
            }
        }
        this.isStageCompleted = isStageCompleted;
        this.isStagePerfectlyCompleted = isStagePerfectlyCompleted;

        // With no questions, the mission area is hidden and the collaboration message is shown
        // instead.
        if (stageDetails.questions.Count == 0)
        {
            missionMask.SetActive(false);
            collaborationMessage.SetActive(true);
        }
        
        if (isShowTrialExpiredMessage)
        {
            getFullVersionMessage.SetActive(true);
        }

        // The flag keeps repeated calls from adding the handler to the static event more than
        // once.
        if (isAddedLangChangeEvent == false)
        {
            LanguageManager.onLangChangeEvent += OnLangChanged;
            isAddedLangChangeEvent = true;
        }

        // Called directly so the texts are filled now, not only on the next language change.
        OnLangChanged();
    }

    public bool GetIsStageCompleted()
    {
        return isStageCompleted;
    }

    public bool GetIsStagePerfectlyCompleted()
    {
        return isStagePerfectlyCompleted;
    }

    void SetBackgroundImage()
    {
        Image backgroundPanelImage = gameObject.GetComponent<Image>();

        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            backgroundPanelImage.sprite = backgroundPanelSprite_FullVersion;
        }
        else
        {
            backgroundPanelImage.sprite = backgroundPanelSprite_Explorer;
        }

        backgroundPanelImage.SetNativeSize();
    }

    /// <summary>
    /// Hiding the overlay marks this stage as the current one and logs the selection; showing it
    /// only turns the overlay on.
    /// </summary>
    public void ShowOverlay(bool isShow, bool isManuallySelect)
    {
        greyOverlay.SetActive(isShow);
        if (isShow == false)
        {
            if (learningCenterLevelManager == null)
            {
                learningCenterLevelManager = FindObjectOfType<LearningCenterLevelManager>();
            }
            // Before SetChapterDetails has run there is no stage to select.
            if (stageDetails == null)
            {
                return;
            }

            learningCenterLevelManager.SetCurrentLevelInfo(0, null, stageDetails.id, stageDetails.name, 0, null);
            // The selection is logged only when the level manager reports a nonzero levelId after
            // the update.
            if (learningCenterLevelManager.currentLevelInfo.levelId != 0)
            {
                Singleton<MicroBehaviourManager>.instance.AddSelectStageLog(isManuallySelect, learningCenterLevelManager.currentLevelInfo.levelId, learningCenterLevelManager.currentLevelInfo.levelName, learningCenterLevelManager.currentLevelInfo.stageId, learningCenterLevelManager.currentLevelInfo.stageName);
            }
        }
    }

    /// <summary>
    /// Removing the handler stops the static event from calling into a destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        if (isAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent -= OnLangChanged;
        }
    }

    void OnLangChanged()
    {
        Dictionary<Text, string> keyValuePairs = new Dictionary<Text, string>();
        Dictionary<Text, string[]> texts = new Dictionary<Text, string[]>();

        // Hour of Code panels use fixed keys. Other programs label the number as "LESSON" for
        // Explorer or "CHAPTER" otherwise, with the stage name supplied in texts for that label.
        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
        {
            keyValuePairs.Add(chapterNoText, "HOC_STAGE_TITLE");
            keyValuePairs.Add(chapterName, "HOUR_OF_CODE");
        }
        else
        {
            keyValuePairs.Add(chapterNoText, Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer ? "LESSON" : "CHAPTER");
            texts.Add(chapterNoText, new string[] { stageDetails.name });

            string stageTitle = stageDetails.learningObjective.GetCurrentLangValue();
            // When no value exists for the current language, the root language's text and font are
            // used.
            if (stageTitle != null) {
                chapterName.font = Singleton<LanguageManager>.instance.GetFont();
                chapterName.text = stageTitle;
            } else {
                chapterName.font = Singleton<LanguageManager>.Instance.GetFont(GameSetting.GetRootLanguage());
                chapterName.text = stageDetails.learningObjective.GetValue(GameSetting.GetRootLanguage());
            }
        }

        keyValuePairs.Add(collaborationMessageText, "COLLABORATION_MESSAGE");
        keyValuePairs.Add(getFullVersionMessageText, "GET_FULL_VERSION_PANEL_TITLE");
        Singleton<LanguageManager>.Instance.SetWord(keyValuePairs, texts, false);
    }
}
