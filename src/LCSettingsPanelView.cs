/*
 * Draws the settings screen for SettingsPanelModel: main, language and logout panels, music and
 * sound toggles, language buttons and user details. InitUI must run first, because it shows only
 * the supported language buttons and subscribes once to language changes. ShowMainPanel then fills
 * the current state and opens the main panel. Each language change re-applies localized words to
 * every listed Text.
 */
using System.Collections.Generic;
using System;
using Dallatix;
using UnityEngine;
using UnityEngine.UI;
using Dallatix.Core;

public class LCSettingsPanelView : SettingsPanelViewBase
{
    public GameObject settingsMainPanel;
    public GameObject settingsLanguagePanel;
    public GameObject settingsLogoutPanel;
    
    public Text serverText;
    /// <summary>
    /// Used twice: InitUI hides unsupported languages, and SetLanguageDisplay marks exactly one of
    /// them selected.
    /// </summary>
    public List<LanguageButtonBase> languageButtonList;
    public GameObject bgmOnButton;
    public GameObject bgmOffButton;
    public GameObject sfxOnButton;
    public GameObject sfxOffButton;
    public GameObject logoutButtonObject;
    
    [Header("User Details")]
    public GameObject userDetailsObject;
    public Text usernameText;
    public Text userIdText;
    
    #region Localization
    [Header("Localization")]
    // Settings Main Panel
    public Text mainPanelTitleText;
    public Text usernameTitleText;
    public Text userIdTitleText;
    public Text bgmTitleText;
    public Text sfxTitleText;
    public Text languageTitleText;
    public Text languageBtnText;
    public Text aboutUsTitleText;
    public Text aboutUsBtnText;
    // Language Panel
    public Text languagePanelTitleText;
    // Logout Panel
    public Text logoutPanelTitleText;
    public Text logoutPanelContentText;
    public Text logoutPanelComfirmBtnText;
    public Text logoutPanelCancelBtnText;
    #endregion Localization
    
    /// <summary>
    /// Keeps repeated InitUI calls from adding OnLangChanged to the event more than once, and tells
    /// OnDestroy whether to remove it.
    /// </summary>
    private bool hasAddedLangChangeEvent;

    private const string VersionAndBaseURLDisplayFormat = "v{1} {2}";
    private const string SettingsPanelShowMainPanelAnimString = "SettingsPanelShowMain";
    private const string SettingsPanelHideMainPanelAnimString = "SettingsPanelHideMain";

    #region override

    public override void InitUI(string versionString, string baseURLString, List<LanguageManager.LangType> supportedLangTypeList)
    {
        // The format is filled with the version, and the second argument is an empty string.
        serverText.text = GameUtil.CPStringReplace(VersionAndBaseURLDisplayFormat, versionString, string.Empty);
        foreach (var lanBtn in languageButtonList)
        {
            if (supportedLangTypeList.Contains(lanBtn.langType))
            {
                lanBtn.gameObject.SetActive(true);
            }
            else
            {
                lanBtn.gameObject.SetActive(false);
            }
        }
        
        if (!hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent += OnLangChanged;
            hasAddedLangChangeEvent = true;
        }

        // Applies the texts right away instead of waiting for the next language change.
        OnLangChanged();
    }

    public override void ShowMainPanel(bool isBGMOn, bool isSFXOn, LanguageManager.LangType currentLang, bool isShowLogout, params object[] additionalInfo)
    {
        SetBGMDisplay(isBGMOn);
        SetSFXDisplay(isSFXOn);
        SetLanguageDisplay(currentLang);
        
        // User details appear only for a logged-in account with a token whose IsGuestAccount is 0;
        // guests and logged-out players see the block hidden.
        if (AccountManager.Instance.GetHasToken() && AccountManager.Instance.IsGuestAccount == 0)
        {
            SetUserDetailsDisplay(AccountManager.Instance.DisplayName, AccountManager.Instance.UserId + "");
            userDetailsObject.SetActive(true);
        }
        else
        {
            userDetailsObject.SetActive(false);
        }

        logoutButtonObject.SetActive(isShowLogout);
        
        // Always opens on the main panel. Each opening resets any language or logout view left
        // from before.
        SwitchPanel(SettingsPanelModel.PanelType.Main, false);
        gameObject.SetActive(true);
    }

    public override void SwitchPanel(SettingsPanelModel.PanelType targetPanel, bool isWithAnim = true)
    {
        switch (targetPanel)
        {
            case SettingsPanelModel.PanelType.Main:
                settingsMainPanel.SetActive(true);
                settingsLanguagePanel.SetActive(false);
                settingsLogoutPanel.SetActive(false);
                
                break;
            // Language and Logout turn only the main panel off and their own panel on; the other
            // side panel keeps whatever state it had.
            case SettingsPanelModel.PanelType.Language:
                settingsMainPanel.SetActive(false);
                settingsLanguagePanel.SetActive(true);
                break;
            case SettingsPanelModel.PanelType.Logout:
                settingsMainPanel.SetActive(false);
                settingsLogoutPanel.SetActive(true);
                break;
        }
    }

    public override void HideAll()
    {
        gameObject.SetActive(false);
    }

    public override void SetBGMDisplay(bool isCurrentOn)
    {
        bgmOnButton.SetActive(isCurrentOn);
        bgmOffButton.SetActive(!isCurrentOn);
    }

    public override void SetSFXDisplay(bool isCurrentOn)
    {
        sfxOnButton.SetActive(isCurrentOn);
        sfxOffButton.SetActive(!isCurrentOn);
    }

    public override void SetLanguageDisplay(LanguageManager.LangType selectedLangType)
    {
        foreach (var langBtn in languageButtonList)
        {
            if (langBtn.langType == selectedLangType)
            {
                langBtn.SetSelected(true);
            }
            else
            {
                langBtn.SetSelected(false);
            }
        }
    }

    public override void SetUserDetailsDisplay(string username, string userId)
    {
        usernameText.text = username;
        userIdText.text = userId;
    }
    

    #endregion override

    private void OnDestroy()
    {
        if (hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent -= OnLangChanged;
        }
    }

    private void OnLangChanged()
    {

        // Each Text is paired with a localization key and handed to LanguageManager in one SetWord
        // call. Every field must be assigned and distinct, because a null or repeated Text key
        // makes the dictionary initializer throw.
        var uiTexts = new Dictionary<Text, string>
        {
            { mainPanelTitleText, "SETTINGS" },
            { usernameTitleText, "USERNAME" },
            { userIdTitleText, "USER_ID" },
            { bgmTitleText, "MUSIC" },
            { sfxTitleText, "SOUND" },
            { languageTitleText, "LANGUAGE" },
            { languageBtnText, "LANG_TITLE" },
            { aboutUsTitleText, "ABOUT_US" },
            { aboutUsBtnText, "OPEN_WEBSITE" },
            { languagePanelTitleText, "LANGUAGE" },
            { logoutPanelTitleText, "SETTINGS" },
            { logoutPanelContentText, "ARE_YOU_SURE_LOGOUT" },
            { logoutPanelComfirmBtnText, "LOGOUT" },
            { logoutPanelCancelBtnText, "CANCEL" }
        };

        Singleton<LanguageManager>.instance.SetWord(uiTexts);
    }
}
