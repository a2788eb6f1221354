/*
 * Drives one row of the level picker. SetLevelDetail stores the level and its order, and OnEnable
 * shows the number and the localized name. A tap on ChooseLevel logs it. If that level is already
 * chosen, the picker closes; otherwise the level is recorded on AccountManager and
 * LearningCenterLevelManager is asked to load its stages and update the level frame.
 */
using System;
using Dallatix.Core;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour {

    private int levelOrder;

    public Text levelNumber;
    public Text levelName;
    public GameObject separator;

    LCLevelDetails levelDetails;
    LearningCenterLevelManager learningCenterLevelManager;
    /// <summary>
    /// Keeps OnEnable from subscribing again each time the row is re-enabled. The handler stays
    /// subscribed until OnDestroy, so the name also updates while the row is disabled.
    /// </summary>
    bool isAddedLangChangeEvent;

    private const string ChooseLevelTrackerString_User = "choose_FullVersion_level{1}";
    private const string ChooseLevelTrackerString_Guest = "choose_FullVersionGuest_level{1}";
    private const string ChooseLevelTrackerCategoryString_User = "Full Version";
    private const string ChooseLevelTrackerCategoryString_Guest = "Full Version Guest";

    /// <summary>
    /// Must be called before the row is enabled, because OnEnable reads levelDetails straight away.
    /// </summary>
    public void SetLevelDetail(int levelOrder, bool isShowSeparator, LCLevelDetails levelDetails)
    {
        this.levelDetails = levelDetails;
        this.levelOrder = levelOrder;
        separator.SetActive(isShowSeparator);
    }

    private void OnEnable()
    {
        if (isAddedLangChangeEvent == false)
        {
            LanguageManager.onLangChangeEvent += OnLangChanged;
            isAddedLangChangeEvent = true;
        }
        OnLangChanged();
    }

    public void ChooseLevel()
    {
        string trackerString = string.Empty;
        string categoryString = string.Empty;

        // Only the full-version program is tracked. For other programs trackerString stays empty
        // and no event is logged.
        if (AccountManager.instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            if (!AccountManager.Instance.GetHasToken() || AccountManager.Instance.IsGuestAccount == 1)
            {
                trackerString = GameUtil.CPStringReplace(ChooseLevelTrackerString_Guest, new string[] { levelOrder.ToString() });
                categoryString = ChooseLevelTrackerCategoryString_Guest;
            }
            else
            {
                trackerString = GameUtil.CPStringReplace(ChooseLevelTrackerString_User, new string[] { levelOrder.ToString() });
                categoryString = ChooseLevelTrackerCategoryString_User;
            }
        }

        if (!string.IsNullOrEmpty(trackerString))
        {
            PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, categoryString, trackerString);
        }

        if (learningCenterLevelManager == null)
        {
            // Looked up on the first tap and cached for later taps.
            learningCenterLevelManager = FindObjectOfType<LearningCenterLevelManager>();
        }

        // Tapping the level that is already chosen only closes the selection and skips reloading
        // its stages.
        if (AccountManager.instance.ChosenLevelId == levelDetails.id)
        {
            learningCenterLevelManager.OnClickCloseLevelSelection();
            return;
        }
        AccountManager.instance.ChosenLevelId = levelDetails.id;

        learningCenterLevelManager.GetStageList_LC(true, levelDetails.id, levelOrder.ToString(), false);
        learningCenterLevelManager.UpdateLevelFrameDetail(levelOrder, levelDetails);
    }

    private void OnDestroy()
    {
        if (isAddedLangChangeEvent == true)
        {
            LanguageManager.onLangChangeEvent -= OnLangChanged;
        }
    }

    void OnLangChanged()
    {
        levelNumber.text = "Lv " + levelOrder;

        // A null translation means the current language has no entry, so both the font and the
        // text fall back to the root language.
        string translatedContent = levelDetails.levelName.GetCurrentLangValue();

        string[] text;
        if (translatedContent != null)
        {
            levelName.font = LanguageManager.instance.GetFont();
            text = translatedContent.Split('-');
        } else
        {
            levelName.font = LanguageManager.instance.GetFont(GameSetting.GetRootLanguage());
            translatedContent = levelDetails.levelName.GetValue(GameSetting.GetRootLanguage());
            text = translatedContent.Split('-');
        }
        // Only the text after the last hyphen is shown, trimmed; e.g. 'Level 2 - Space' shows as
        // 'Space'. A name with no hyphen is shown whole.
        levelName.text = text[text.Length - 1].Trim();
    }
}
