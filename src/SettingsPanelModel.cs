/*
 * Acts as the controller for a view derived from SettingsPanelViewBase. It reads music and sound
 * prefs, the account's token and guest type, and the current language, then pushes plain values to
 * the view and asks it to switch among the Main, Language and Logout panels. Start must run first:
 * it hands the view the version text, base URL and supported languages, and it caches the scene's
 * level manager that ChangeLanguage later reloads. Button handlers log analytics and change sound
 * or language state. Logout mirrors SettingsPanel: AccountManager callbacks, a forced-logout popup
 * on other errors, then a scene chosen by game mode.
 */
using System;
using System.Collections.Generic;
using Dallatix.Core;
using Dallatix.UI.AlertPopup;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsPanelModel : MonoBehaviour
{
    private LevelMapManager levelMapManager;
    private ChooseLevelManager chooseLevelManager;
    
    public SettingsPanelViewBase view;
    
    /// <summary>
    /// Values passed to view.SwitchPanel; the concrete view decides what each one shows.
    /// </summary>
    public enum PanelType
    {
        Main,
        Language,
        Logout,
    }

    // Use this for initialization
    void Start()
    {
        // Only the StageMap and LevelMap managers are cached; in other scenes both stay null, and
        // ChangeLanguage only updates the view.
        if (SceneManager.GetActiveScene().name.Equals("StageMap"))
        {
            levelMapManager = FindObjectOfType<LevelMapManager>();
        }
        else if (SceneManager.GetActiveScene().name.Equals("LevelMap"))
        {
            chooseLevelManager = FindObjectOfType<ChooseLevelManager>();
        }
        
        string appVersionString = GameUtil.GetVersionNumberString(true);
        view.InitUI(appVersionString, GameConfig.BaseURL, Singleton<LanguageManager>.Instance.GetSupportedLangType());
    }

    private void ShowMainPanel()
    {
        // Only a stored value of exactly 1 counts as on; a missing key reads as 0 from PlayerPrefs
        // and shows as off.
        bool isBGMOn = PlayerPrefs.GetInt("useMusic") == 1;
        bool isSFXOn = PlayerPrefs.GetInt("useSound") == 1;
        // Logout is offered only when the account holds a token and its guest flag equals
        // GuestType.Normal cast to int.
        bool isShowLogout = Singleton<AccountManager>.Instance.GetHasToken() && Singleton<AccountManager>.Instance.IsGuestAccount == (int)AccountManager.GuestType.Normal;
        print("Is BGM on = " + isBGMOn);
        print("Is SFX on = " + isSFXOn);
        print("Current Language = " + Singleton<LanguageManager>.instance.Lang);
        print("Is show logout = " + isShowLogout);
        view.ShowMainPanel(isBGMOn, isSFXOn, Singleton<LanguageManager>.instance.Lang, isShowLogout);
    }

    private void HideAll()
    {
        view.HideAll();
    }
    
    public void ChangeLanguage(LanguageManager.LangType langTypeToChange)
    {
        // The new language is stored and shown, and the view returns to Main before the scene's
        // level list is reloaded.
        Singleton<LanguageManager>.instance.Lang = langTypeToChange;
        view.SetLanguageDisplay(Singleton<LanguageManager>.instance.Lang);
        view.SwitchPanel(PanelType.Main);
         
        // udpate the languages after shift
        if (SceneManager.GetActiveScene().name.Equals("StageMap"))
        {
            // levelMapManager is set in Start only for StageMap, which matches this check.
            levelMapManager.updateStageLanguage = true;
            levelMapManager.GetStageLevels();
        }
        else if (SceneManager.GetActiveScene().name.Equals("LevelMap"))
        {
            chooseLevelManager.GetAllLevels();
        }
    }
    
    public void Logout()
    {
        print("Normal Logout");
        // As in SettingsPanel, the loading canvas is hidden only on the error path; the success
        // path loads another scene.
        Singleton<GameUtil>.Instance.ShowLoadingCanvas();

        Action successCallback = () =>
        {
            ActionAfterLogout();
        };
                    
        Action<AccountManager.ErrorType> errorCallback = errorType =>
        {
            Singleton<GameUtil>.Instance.HideLoadingCanvas();
            // None and the token errors just drop the loading canvas; NetworkError and any other
            // value open the force-logout popup.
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
        Singleton<GameUtil>.Instance.ShowLoadingCanvas();
        Singleton<AccountManager>.Instance.ForceLogout();
        // Runs right after ForceLogout, without waiting on any callback.
        ActionAfterLogout();
    }
    
    private void ActionAfterLogout()
    {
        // Any GameMode other than MERS or LearningCenter loads no scene.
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

    #region UI Event
    
    public void OnSettingsBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "open_settings_panel");

        Singleton<MicroBehaviourManager>.instance.AddClickSettingLog();
        
        ShowMainPanel();
    }
    
    public void OnCloseSettingsBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingCrossBtnLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "close_settings_panel");
        
        // Only the view is hidden; no pref, language or account state changes on close.
        HideAll();
    }
    
    public void OnLanguageBtnClick()
    {
        // Some events pass the fixed screen name "Settings" rather than the active scene name.
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Settings", "tap_Settings_language");
        view.SwitchPanel(PanelType.Language);
    }
    
    public void OnCloseLanguagePanelBtnClick()
    {
        view.SwitchPanel(PanelType.Main);
    }
    
    public void OnAboutUsBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Settings", "tap_SettingsGuest_AboutUs");
        GameManager.OpenURL(GameDataConstant.AboutUsUrl);
    }
    
    public void OnTurnBGMOnBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingMusicLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "music_on");
        
        // ToggleMusic is called without an argument, then music is started and the view is set to
        // on; the off handler mirrors this with StopMusic.
        Singleton<SoundManager>.instance.ToggleMusic();
        Singleton<BackgroundSoundManager>.instance.PlayBackgroundMusic();
        view.SetBGMDisplay(true);
    }
    
    public void OnTurnBGMOffBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingMusicLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "music_off");
        
        Singleton<SoundManager>.instance.ToggleMusic();
        Singleton<BackgroundSoundManager>.instance.StopMusic();
        view.SetBGMDisplay(false);
    }
    
    public void OnTurnSFXOnBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingSoundLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "sound_on");
        
        Singleton<SoundManager>.instance.ToggleSound();
        view.SetSFXDisplay(true);
    }
    
    public void OnTurnSFXOffBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingSoundLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "sound_off");
        
        Singleton<SoundManager>.instance.ToggleSound();
        view.SetSFXDisplay(false);
    }
    
    public void OnLogoutBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Settings", "tap_Settings_LogoutButton");
        // Logout takes two steps: this shows the Logout panel, and OnLogoutConfirmBtnClick
        // performs the logout.
        view.SwitchPanel(PanelType.Logout);
    }
    
    public void OnLogoutConfirmBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddClickSettingLogoutLog();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "logout");
        Logout();
    }
    
    public void OnLogoutCancelBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Settings", "tap_cancel_logout");
        view.SwitchPanel(PanelType.Main);
    }
    
    #endregion
}
