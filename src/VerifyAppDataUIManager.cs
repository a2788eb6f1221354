/*
 * Drives what the startup screen shows: the loading screen, the version update popup, or the main
 * panel with program buttons and user details. The public switch methods all go through
 * SwitchToPanel. It packs their arguments into an object array, unpacks them by position, and then
 * calls the loading, version update and main panel setters every time, so each switch also hides
 * the parts of the other states. Program button lock and visibility come from AccountManager
 * flags, and the fixed label texts are relocalised whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerifyAppDataUIManager : MonoBehaviour
{
    public GameObject mainPanel;
    public GameObject loginPanelBtnObject;
    public GameObject flyingAvatarObject;

    public GameObject userDetailsPanel;

    public Image userRoleImage;
    public Image userGenderImage;
    public Text userDisplayNameText;
    public Text userIdText;

    public RollingTextController userDisplayNameRollingText;

    public Camera spacemenCam;

    public GameObject qrScannerButton;

    public GameObject inAppReportButton;

    [Header("Program Buttons")]
    public GameObject programBtnCanvasObj;
    public ProgramButtonController programBtn_HOC;
    public ProgramButtonController programBtn_EP;
    public ProgramButtonController programBtn_full;

    [Header("User Details Sprites")]
    public Sprite teacherTypeSprite;
    public Sprite studentTypeSprite;
    public Sprite maleSprite;
    public Sprite femaleSprite;

    [Header("Localization")]
    public Text loginBtnText;
    public Text selectProgramTitleText;
    public Text edmodoLoginBtnText;
    public Text googleLoginBtnText;
    public Text orText;
    public Text timeToExploreTitleText;
    public Text timeToExploreDescriptionText;
    public Text timeToExploreProgramNameText;
    private const string UserIdDisplayFormat = "ID: {1}";

    /// <summary>
    /// Guards against subscribing twice if InitUI runs again, and tells OnDestroy whether there is
    /// a handler to remove.
    /// </summary>
    private bool hasAddedLangChangeEvent = false;

    private string fullVersionProgramBtnLocalisationKey = "GET_FULL_VERSION";

    enum ShowPanel
    {
        Loading,
        VersionUpdate,
        Main
    }

    public void InitUI()
    {
        if (!hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent += OnLangChanged;
            hasAddedLangChangeEvent = true;
        }
        // Called once directly so the labels are set before any language change event fires.
        OnLangChanged();

        SwitchToLoadingPanel();
        // Sets the viewport x offset to 0.5 * (1280/960 divided by the screen aspect, minus 1),
        // keeping full width. For 1920x1080: 1.3333 / 1.7778 = 0.75, minus 1 gives -0.25, times
        // 0.5 gives -0.125. On a 4:3 screen the offset is 0.
        spacemenCam.rect = new Rect(0.5f * (1280f / 960f / ((float)Screen.width / (float)Screen.height) - 1f), 0, 1, 1);
    }

    void OnDestroy()
    {
        if (hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent -= OnLangChanged;
        }
    }

    public void SwitchToMainPanel(bool isShowLoginPanelBtn, bool isShowUserDetails, LCEnum.UserRole userRole = LCEnum.UserRole.Undefined, AccountManager.Gender gender = AccountManager.Gender.Undefined,
        string displayName = "", string userIdString = "")
    {
        SwitchToPanel(ShowPanel.Main, isShowLoginPanelBtn, isShowUserDetails, userRole, gender, displayName,
            userIdString);
        // The Explorer button is locked whenever the account has no Explorer program.
        programBtn_EP.SetProgramBtnLockStatus(!Singleton<AccountManager>.Instance.HasExplorerProgram);
    }

    public void SwitchToVersionUpdatePanel(bool isShowSkipButton, System.Action onUpdateBtnClick = null, System.Action onSkipBtnClick = null)
    {
        SwitchToPanel(ShowPanel.VersionUpdate, isShowSkipButton, onUpdateBtnClick, onSkipBtnClick);
    }

    public void HideLoadingAndPopupNetworkErrorMessage(System.Action onRetry)
    {
        // Hides both the general loading screen and GameUtil's loading canvas before the network
        // error panel opens with the retry action.
        SetLoadingScreenActive(false);
        Singleton<Dallatix.Core.GameUtil>.Instance.HideLoadingCanvas(null);
        GameManager.PopupGeneralNetworkErrorPanel(false, true, onRetry);
    }

    public void SwitchToLoadingPanel()
    {
        SwitchToPanel(ShowPanel.Loading);
    }

    public void SetIsFullVersionUI(bool isFullVersion)
    {
        // A full version account hides the Explorer button and unlocks the Full Version button;
        // otherwise Explorer shows and Full Version stays locked.
        programBtn_EP.SetProgramBtnActive(!isFullVersion);
        programBtn_full.SetProgramBtnLockStatus(!isFullVersion);
    }

    private void OnLangChanged()
    {
        // Each label is paired with its localisation key, and LanguageManager sets all of them in
        // one call.
        var localizationDict = new System.Collections.Generic.Dictionary<Text, string>()
        {
            { loginBtnText, "BTN_LOGIN"  },
            { selectProgramTitleText, "CODING_GALAXY_CLASSROOM"  },
            { edmodoLoginBtnText, "BTN_LOGIN_EDOMODO"  },
            { googleLoginBtnText, "BTN_LOGIN_GOOGLE"  },
            { orText, "OR"  },
            { timeToExploreTitleText, "TIME_TO_EXPLORE_TITLE"  },
            { timeToExploreDescriptionText, "TIME_TO_EXPLORE_DESCRIPTION"  },
            { timeToExploreProgramNameText, "EXPLORER_PROGRAM"  },
        };

        Singleton<LanguageManager>.instance.SetWord(localizationDict);
    }

    /// <summary>
    /// additionalInfo is read by position. For VersionUpdate callers pass the skip flag, update
    /// action and skip action; for Main they pass the login button flag, user details flag, role,
    /// gender, display name and ID string, in that order. A wrong type throws InvalidCastException
    /// at the cast.
    /// </summary>
    void SwitchToPanel(ShowPanel panel, params object[] additionalInfo)
    {
        bool showLoadingScreen = false;
        // Only Main sets this, to 0; every state other than Loading hides the loading screen.
        var loadingScreenDelayFrame = 0;

        bool showVersionUpdatePanel = false;
        bool isShowSkipButton = false;
        System.Action onVersionUpdateBtnClick = null;
        System.Action onSkipBtnClick = null;

        bool showMainPanel = false;
        bool isShowLoginPanelBtn = false;
        bool isShowUserDetails = false;
        LCEnum.UserRole userRole = LCEnum.UserRole.Undefined;
        AccountManager.Gender gender = AccountManager.Gender.Undefined;
        string displayName = string.Empty;
        string userIdString = string.Empty;

        switch (panel)
        {
            case ShowPanel.Loading:
                {
                    showLoadingScreen = true;
                    break;
                }
            case ShowPanel.VersionUpdate:
                {
                    showVersionUpdatePanel = true;
                    if (additionalInfo != null)
                    {
                        isShowSkipButton = (bool)additionalInfo[0];
                        onVersionUpdateBtnClick = (System.Action)additionalInfo[1];
                        onSkipBtnClick = (System.Action)additionalInfo[2];
                    }
                    break;
                }
            case ShowPanel.Main:
                {
                    showMainPanel = true;
                    loadingScreenDelayFrame = 0;
                    if (additionalInfo != null)
                    {
                        isShowLoginPanelBtn = (bool)additionalInfo[0];
                        isShowUserDetails = (bool)additionalInfo[1];
                        userRole = (LCEnum.UserRole)additionalInfo[2];
                        gender = (AccountManager.Gender)additionalInfo[3];
                        displayName = (string)additionalInfo[4];
                        userIdString = (string)additionalInfo[5];
                    }
                    break;
                }
        }

        // All three setters run on every switch, so Loading also hides the login button, user
        // details and main panel because their flags stay false.
        SetLoadingScreenActive(showLoadingScreen, loadingScreenDelayFrame);
        SetVersionUpdatePanelActive(showVersionUpdatePanel, isShowSkipButton, onVersionUpdateBtnClick, onSkipBtnClick);
        SetMainPanelActive(showMainPanel, isShowLoginPanelBtn, isShowUserDetails, userRole, gender, displayName,
            userIdString);
    }

    private void SetLoadingScreenActive(bool isActive, int delayFrame = 0)
    {
        if (isActive)
        {
            GeneralLoadingScreen.instance.ShowLoadingScreen();
        }
        else
        {
            // Hiding goes through a coroutine that waits delayFrame end-of-frame yields; with 0
            // the loop never runs, and StartCoroutine hides the screen before it returns.
            StartCoroutine(HideLoadingScreenCoroutine(delayFrame));
        }
    }

    private System.Collections.IEnumerator HideLoadingScreenCoroutine(int delayFrame)
    {
        for (int frame = 0; frame < delayFrame; frame++)
        {
            yield return new WaitForEndOfFrame();
        }
        GeneralLoadingScreen.instance.HideLoadingScreen();
    }

    private void SetVersionUpdatePanelActive(bool isActive, bool isShowSkipButton,
        System.Action onUpdateBtnClick = null, System.Action onSkipBtnClick = null)
    {
        // Passing false only skips opening the popup; a version update popup that is already open
        // is not closed here.
        if (!isActive)
        {
            return;
        }

        GameManager.PopupVersionUpdatePanel(isShowSkipButton, onUpdateBtnClick, onSkipBtnClick);
    }

    private void SetMainPanelActive(bool isActive, bool isShowLoginPanelBtn, bool isShowUserDetails,
        LCEnum.UserRole userRole = LCEnum.UserRole.Undefined, AccountManager.Gender gender = AccountManager.Gender.Undefined,
        string displayName = "", string userIdString = "")
    {
        // The login button and user details are set even when the main panel itself is being
        // hidden.
        loginPanelBtnObject.SetActive(isShowLoginPanelBtn);
        SetUserDetailsActive(isShowUserDetails, userRole, gender, displayName, userIdString);

        mainPanel.SetActive(isActive);
        programBtnCanvasObj.SetActive(isActive);
        flyingAvatarObject.SetActive(isActive);
    }

    private void SetUserDetailsActive(bool isActive, LCEnum.UserRole userRole = LCEnum.UserRole.Undefined, AccountManager.Gender gender = AccountManager.Gender.Undefined,
        string displayName = "", string userIdString = "")
    {
        // Role, gender, name and ID are written only when details are shown; when hidden, the
        // previous values stay on the hidden panel.
        if (isActive)
        {

            SetUserRole(userRole);
            SetUserGender(gender);

            userDisplayNameText.text = displayName;
            userIdText.text = Dallatix.Core.GameUtil.CPStringReplace(UserIdDisplayFormat, userIdString);
        }

        userDetailsPanel.SetActive(isActive);
        // On every call the QR scanner button is hidden and the name's rolling effect is reset,
        // whether or not details show.
        qrScannerButton.SetActive(false);
        userDisplayNameRollingText.ResetRollingEffect();
    }

    public void SetInAppReportBtnActive(bool isActive)
    {
        inAppReportButton.SetActive(isActive);
    }

    private void SetUserRole(LCEnum.UserRole userRole)
    {
        Sprite userRoleSprite;
        switch (userRole)
        {
            case LCEnum.UserRole.Teacher:
                {
                    userRoleSprite = teacherTypeSprite;
                    break;
                }
            case LCEnum.UserRole.Student:
                {
                    userRoleSprite = studentTypeSprite;
                    break;
                }
            default:
                // Undefined or any other role falls back to the student sprite.
                userRoleSprite = studentTypeSprite;
                break;
        }

        userRoleImage.sprite = userRoleSprite;
    }

    private void SetUserGender(AccountManager.Gender gender)
    {
        Sprite userGenderSprite;
        switch (gender)
        {
            case AccountManager.Gender.Male:
                {
                    userGenderSprite = maleSprite;
                    break;
                }
            case AccountManager.Gender.Female:
                {
                    userGenderSprite = femaleSprite;
                    break;
                }
            default:
                // Undefined or any other gender falls back to the male sprite.
                userGenderSprite = maleSprite;
                break;
        }

        userGenderImage.sprite = userGenderSprite;
    }
}
