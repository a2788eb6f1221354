/*
 * Drives a self-contained settings panel for the active scene. Start caches whichever level
 * manager that scene holds and hides unsupported language buttons. Every enable refreshes the
 * avatar, name, music and sound toggles, language label and logout button from AccountManager,
 * PlayerPrefs and LanguageManager. Sub-panels (help, logout, open-URL, language list) are swapped
 * by playing Animator states and toggling GameObjects. A language change is stored in
 * LanguageManager, and the cached manager is asked to reload its levels, so ChangeLanguage relies
 * on Start having run in that scene. Logout goes through AccountManager callbacks, offers a forced
 * logout on errors other than the token-style ones, and ends by loading a scene chosen by
 * GameConfig.GameMode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dallatix.Core;
using Dallatix.UI;
using Dallatix.UI.AlertPopup;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SettingsPanel : MonoBehaviour
{
    public GameObject settingsMainPanel;
    public GameObject settingsHelpPanel;
    public GameObject settingslogoutPanel;
    public GameObject settingsOpenURLPanel;
    public GameObject languageListPanel;

    public Animator settingsPanelAnimator;

    public Transform languagePanelParentTransform;

    [Space]
    public Image avatarImage;
    public Sprite avatarSprite_Boy;
    public Sprite avatarSprite_Girl;
    public Text usernameText;
    
    [Space]
    public GameObject musicOnButton;
    public GameObject musicOffButton;
    public GameObject soundOnButton;
    public GameObject soundOffButton;
    public GameObject logoutButton;
    public Text languageText;
    public Text serverText;

    /// <summary>
    /// Only SetSupportedLanguageButtons reads this list; the highlight and deselect loops walk the
    /// children of languagePanelParentTransform instead, and each of those children must carry a
    /// LanguageButton or GetComponent returns null.
    /// </summary>
    public List<LanguageButton> languageButtonList;

    /// <summary>
    /// Start looks up only the manager that matches the active scene and leaves the others null;
    /// ChangeLanguage dereferences just the one for the current scene.
    /// </summary>
    private LevelMapManager levelMapManager;
    private ChooseLevelManager chooseLevelManager;
    private LearningCenterLevelManager learningCenterLevelManager;

    /// <summary>
    /// Prepended to the display name of guest accounts, e.g. display name "Kid01" is shown as
    /// "Guest_Kid01".
    /// </summary>
    const string GuestDisplayNamePrefix = "Guest_";

    // Use this for initialization
    void Start() 
    {
        serverText.text = "v" + GameUtil.GetVersionNumberString(true) + " " + GameConfig.BaseURL;

        // Scene names are compared exactly; in any other scene no manager is cached, and
        // ChangeLanguage then only updates the language label.
        if (SceneManager.GetActiveScene().name.Equals("StageMap"))
        {
            levelMapManager = FindObjectOfType<LevelMapManager>();
        }
        else if (SceneManager.GetActiveScene().name.Equals("LevelMap"))
        {
            chooseLevelManager = FindObjectOfType<ChooseLevelManager>();
        }
        else if (SceneManager.GetActiveScene().name.Equals("LearningCenterLevel"))
        {
            learningCenterLevelManager = FindObjectOfType<LearningCenterLevelManager>();
        }

        // Runs once per scene load, so which language buttons are visible is not rechecked when
        // the panel is reopened.
        SetSupportedLanguageButtons();
    }

    /// <summary>
    /// Unity calls OnEnable each time OpenSettingsPanel activates the object, and on first
    /// activation before Start, so the display is rebuilt from current account, prefs and language
    /// every time it is shown.
    /// </summary>
    void OnEnable()
    {
        InitDisplay();
    }

    private void InitDisplay()
    {
        SetAvatarImage();

        SetUsername();

        SetCurrentMusicAndSound();

        SetCurrentLanguage();

        SetLanguageButtonHighlight();

        CheckIfShowLogoutButton();
    }

    private void SetAvatarImage()
    {
        if (avatarImage != null)
        {
            // Undefined gender falls back to the boy sprite; every other gender value gets the
            // girl sprite.
            if (Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Male ||
                Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Undefined)
            {
                avatarImage.sprite = avatarSprite_Boy;
            }
            else
            {
                avatarImage.sprite = avatarSprite_Girl;
            }
        }
    }

    private void SetUsername()
    {
        if (usernameText != null)
        {
            string username = Singleton<AccountManager>.instance.DisplayName;
            // IsGuestAccount is an int flag here; only the value 1 adds the guest prefix.
            if (Singleton<AccountManager>.Instance.IsGuestAccount == 1)
            {
                username = GuestDisplayNamePrefix + username;
            }

            usernameText.gameObject.SetActive(true);
            usernameText.text = Singleton<LanguageManager>.instance.AddLineBreakFromString(username);
        }
    }

    private void CheckIfShowLogoutButton()
    {
        // Guests never see the logout button; any flag value other than 1 shows it.
        if (Singleton<AccountManager>.instance.IsGuestAccount == 1)
        {
            logoutButton.SetActive(false);
        }
        else
        {
            logoutButton.SetActive(true);
        }
    }

    /// <summary>
    /// Called by the settings button on all visible panels
    /// </summary>
    public void OpenSettingsPanel()
    {
        // Logging happens first; activating the object afterwards fires OnEnable, which rebuilds
        // the whole display.
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "open_settings_panel");

        Singleton<MicroBehaviourManager>.instance.AddClickSettingLog();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Called by the close button on the settings panel
    /// </summary>
    public void CloseSettingsPanel()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingCrossBtnLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "close_settings_panel");
        gameObject.SetActive(false);

        // The language list and sub-panels are reset while the panel is inactive, so the next open
        // starts on the main view; SwitchToMainPanel also logs a close_help_panel event here.
        languageListPanel.SetActive(false);

        SwitchToMainPanel();
    }

    /// <summary>
    /// Hides the main panel and shows the help panel
    /// </summary>
    public void SwitchToHelpPanel()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "help_button");

        // Play with layer -1 and normalized time 0 restarts the named state from its first frame
        // on whichever layer holds it, so repeated taps replay the hide animation.
        settingsPanelAnimator.Play("SettingsPanelHideMain", -1, 0f);
        settingsHelpPanel.SetActive(true);
    }

    public void SwitchToMainPanel()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "close_help_panel");

        // Used both by its own button and by CloseSettingsPanel; it hides all three sub-panels
        // whichever one is open.
        settingsPanelAnimator.Play("SettingsPanelShowMain", -1, 0f);
        settingsHelpPanel.SetActive(false);
        settingslogoutPanel.SetActive(false);
        settingsOpenURLPanel.SetActive(false);
    }

    public void SwitchToLogoutPanel()
    {
        settingsPanelAnimator.Play("SettingsPanelHideMain", -1, 0f);
        settingslogoutPanel.SetActive(true);
    }

    public void SwitchToOpenURLPanel()
    {
        settingsPanelAnimator.Play("SettingsPanelHideMain", -1, 0f);
        settingsOpenURLPanel.SetActive(true);
    }

    public void SetCurrentMusicAndSound()
    {
        print("use music? ::: " + PlayerPrefs.GetInt("useMusic"));
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install shows music and sound
        // as off; any nonzero value counts as on here, whereas SettingsPanelModel requires exactly
        // 1.
        if (PlayerPrefs.GetInt("useMusic") == 0)
        {
            musicOffButton.SetActive(true);
            musicOnButton.SetActive(false);
        }
        else
        {
            musicOffButton.SetActive(false);
            musicOnButton.SetActive(true);
        }

        print("use sound? ::: " + PlayerPrefs.GetInt("useSound"));
        if (PlayerPrefs.GetInt("useSound") == 0)
        {
            soundOnButton.SetActive(false);
            soundOffButton.SetActive(true);
        }
        else
        {
            soundOnButton.SetActive(true);
            soundOffButton.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the current selected language based on the Language Manager, and manages the display
    /// </summary>
    public void SetCurrentLanguage()
    {
        string languageLock = string.Empty;

        print("LanguageManager.instance.Lang :: " + Singleton<LanguageManager>.instance.Lang);
        // Each LangType maps to its name written in that language; any type not listed, English
        // included, falls through to "English".
        if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.SimplifiedChinese)
        {
            languageLock = "简体中文";
        }
        else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.TraditionalChinese)
        {
            languageLock = "繁體中文";
        }
        else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.Spanish)
        {
            languageLock = "Español";
        }
        else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.Thai)
        {
            languageLock = "ภาษาไทย";
        }
        else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.Korean)
        {
            languageLock = "한국어";
        }
        else
        {
            languageLock = "English";
        }
        languageText.text = languageLock;
        // The label font is taken from LanguageManager for the now-current language, so it changes
        // whenever the text does.
        languageText.font = Singleton<LanguageManager>.instance.GetFont();

        // This event is logged on every call, including the refresh from InitDisplay on each
        // enable, not only on an actual language change.
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "change_language");
    }

    //Highlights the current language in the language list
    public void SetLanguageButtonHighlight()
    {
        // Marks the matching button as selected without clearing the others; ChangeLanguage
        // deselects every button before it stores a new language.
        foreach (Transform languageButton in languagePanelParentTransform)
        {
            LanguageButton tempButton = languageButton.GetComponent<LanguageButton>();

            if (Singleton<LanguageManager>.instance.Lang == tempButton.langType)
            {
                tempButton.SetAsSelected(true);
            }
        }
    }

    public void TurnMusicOn()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingMusicLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "music_on");

        musicOffButton.SetActive(false);
        musicOnButton.SetActive(true);
        // ToggleMusic takes no argument, so the result depends on the state SoundManager already
        // holds; background music is then started explicitly, and TurnMusicOff mirrors this with
        // StopMusic.
        Singleton<SoundManager>.instance.ToggleMusic();
        Singleton<BackgroundSoundManager>.instance.PlayBackgroundMusic();
    }

    public void TurnMusicOff()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingMusicLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "music_off");

        musicOffButton.SetActive(true);
        musicOnButton.SetActive(false);
        Singleton<SoundManager>.instance.ToggleMusic();
        Singleton<BackgroundSoundManager>.instance.StopMusic();
    }

    public void TurnSoundOn()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingSoundLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "sound_on");

        soundOnButton.SetActive(true);
        soundOffButton.SetActive(false);
        // Unlike music, no separate player is started or stopped; only SoundManager.ToggleSound is
        // called.
        Singleton<SoundManager>.instance.ToggleSound();
    }

    public void TurnSoundOff()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingSoundLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "sound_off");

        soundOnButton.SetActive(false);
        soundOffButton.SetActive(true);
        Singleton<SoundManager>.instance.ToggleSound();
    }

    /// <summary>
    /// Hides the settings main panel OR settings help panel and shows the language panel
    /// </summary>
    public void ChangeLanguagePanelVisibility(bool isActive)
    {
        // The bool is cleared first so that closing leaves it false; opening sets it true and then
        // restarts PopOut from its first frame.
        settingsPanelAnimator.SetBool("OpenLanguagePanel", false);
        if (isActive)
        {
            settingsPanelAnimator.SetBool("OpenLanguagePanel", true);
            settingsPanelAnimator.Play("PopOut", -1, 0f);
        }
        else
        {
            settingsPanelAnimator.Play("LanguagePanelPopOut", -1, 0f);
        }
    }

    /// <summary>
    /// Changes the language of the game based on LangType, and updates the language on the StageMap and LevelMap
    /// </summary>
    public void ChangeLanguage(LanguageManager.LangType langTypeToChange)
    {
        // Every child is deselected before the new language is stored; SetLanguageButtonHighlight,
        // run from InitDisplay on each enable, marks the matching one again.
        foreach (Transform languageButton in languagePanelParentTransform)
        {
            LanguageButton tempButton = languageButton.GetComponent<LanguageButton>();
            tempButton.SetAsSelected(false);
        }

        Singleton<LanguageManager>.instance.Lang = langTypeToChange;
        // Must run after Lang is assigned, so the label text and font come from the new language.
        SetCurrentLanguage();
        
        // udpate the languages after shift
        if (SceneManager.GetActiveScene().name.Equals("StageMap"))
        {
            // The flag is set before GetStageLevels is called; both need levelMapManager, which
            // Start looks up only in StageMap.
            levelMapManager.updateStageLanguage = true;
            levelMapManager.GetStageLevels();
        }
        else if (SceneManager.GetActiveScene().name.Equals("LevelMap"))
        {
            // chooseLevelManager is set in Start only when the scene is LevelMap, the same check
            // used here.
            chooseLevelManager.GetAllLevels();
        }
        else if (SceneManager.GetActiveScene().name.Equals("LearningCenterLevel"))
        {
        }
    }
    
    /// <summary>
    /// Builds an alert with no title, the info message "ASK_FOR_FORCE_LOGOUT", and two buttons in
    /// order, BACK then COMFIRM_FORCE_LOGOUT; only the second gets a callback, ForceLogout.
    /// </summary>
    private void ShowForceLogoutPopup()
    {
        string title = null;
        string[] titleMessagesArg = null;

        string infoMessage = "ASK_FOR_FORCE_LOGOUT";
        string[] infoMessageArgs = null;

        List<AlertPopupButtonDetails> buttonsDetails = new List<AlertPopupButtonDetails>();
        AlertPopupButtonDetails buttonDetailBack =
            new AlertPopupButtonDetails("BACK", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, false, true);
        AlertPopupButtonDetails buttonDetailForceLogout = new AlertPopupButtonDetails("COMFIRM_FORCE_LOGOUT",
            StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, false, ForceLogout);
        buttonsDetails.Add(buttonDetailBack);
        buttonsDetails.Add(buttonDetailForceLogout);


        AlertPopupDetails popupDetails = new AlertPopupDetails(title, titleMessagesArg, infoMessage,
            infoMessageArgs, buttonsDetails);

        AlertPopupViewControllerBase alertPopupInstance = GameUtil.CreateAlertPopupInstance(popupDetails);
        alertPopupInstance.Show();
    }

    private void ForceLogout()
    {
        // Unlike the normal logout, no callback is awaited: once AccountManager.ForceLogout
        // returns, ActionAfterLogout loads the next scene straight away.
        Singleton<GameUtil>.Instance.ShowLoadingCanvas();
        Singleton<AccountManager>.Instance.ForceLogout();
        ActionAfterLogout();
    }
    
    private void ActionAfterLogout()
    {
        // MERS returns to the Login scene; LearningCenter clears IsLevelMapDefaultShowLoginPanel
        // before loading VerifyAppData; for any other GameMode no scene is loaded.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            SceneManager.LoadScene("Login");
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            GameDataCtx.IsLevelMapDefaultShowLoginPanel = false;
            SceneManager.LoadScene("VerifyAppData");
        }
    }

    /// <summary>
    /// Logs the user out and moves the game to the login scene of the current game mode
    /// </summary>
    public void LogoutButton()
    {
        // The loading canvas goes up before the request; only the error callback hides it, while
        // success moves on to another scene.
        Singleton<GameUtil>.Instance.ShowLoadingCanvas();
        Singleton<MicroBehaviourManager>.instance.AddClickSettingLogoutLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "logout");

        Action successCallback = () =>
        {
            ActionAfterLogout();
        };
                    
        Action<AccountManager.ErrorType> errorCallback = errorType =>
        {
            Singleton<GameUtil>.Instance.HideLoadingCanvas();
            // None and the token-related errors only dismiss the loading canvas and leave the
            // panel as it is; NetworkError and any unlisted error offer the forced-logout popup.
            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenInvalid:
                    break;
                case AccountManager.ErrorType.NetworkError:
                    ShowForceLogoutPopup();
                    break;
                default:
                    ShowForceLogoutPopup();
                    break;
            }
        };

        Singleton<AccountManager>.Instance.Logout(successCallback, errorCallback);
    }

    #region NewUI

    public void OnAboutUsConfirmBtnClick()
    {
        GameManager.OpenURL(GameDataConstant.AboutUsUrl);
    }

    /// <summary>
    /// Hides language buttons if the language is not supported
    /// </summary>
    private void SetSupportedLanguageButtons()
    {
        // A button is shown exactly when its langType is in the list from LanguageManager; an
        // empty list hides all of them.
        List <LanguageManager.LangType> supportedLangType  = Singleton<LanguageManager>.Instance.GetSupportedLangType();

        foreach (LanguageButton languageButton in languageButtonList)
        {
            if (supportedLangType.Contains(languageButton.langType))
            {
                languageButton.gameObject.SetActive(true);
            }
            else
            {
                languageButton.gameObject.SetActive(false);
            }
        }
    }

    public void OnClickOpenLanguageButton()
    {
        ChangeLanguagePanelVisibility(true);
    }

    public void OnClickCloseLanguageButton()
    {
        ChangeLanguagePanelVisibility(false);
    }

    #endregion
}
