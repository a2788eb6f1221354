/*
 * Runs the startup screen's load sequence and then handles its program buttons. Start clears temp
 * files and prepares streaming assets. On success it checks the app version once per run, which
 * also applies server configuration and content updates, then verifies any saved login token (with
 * a silent Google sign-in first when that login was used) and shows the main panel. currentAPIType
 * records the last step begun, so the network error popup's retry repeats that step. Button
 * handlers log analytics, then enter the chosen program, log in as a guest, show the Explorer join
 * panel, or check camera permission for the AR board game.
 */
using System.Collections.Generic;
using SimpleJSON;
using Google;

using UnityEngine;

using UnityEngine.UI;
using Dallatix.Core;
using Dallatix.UI.AlertPopup;
using UnityEngine.SceneManagement;
public class VerifyAppData : MonoBehaviour
{
    public VerifyAppDataUIManager uiManager;
    public DecreteSwipeImagePanelManager decreteSwipeImagePanelManager;

    public Sprite[] orderedExplorerProgramSpriteList;
    public GameObject timeToExplorePanelObj;

    /// <summary>
    /// Identifies the step that RetryAPICall repeats; UpdateNeedUpdateItems restarts from the
    /// version check, like the default case.
    /// </summary>
    public enum APIType
    {
        CheckVersionUpdate = 0,
        VerifyTokenAndUpdateUserProgress = 1,
        PlayAsGuest = 2,
        UpdateNeedUpdateItems = 3
    }



    
    public LCLoginManager loginManager;
    /// <summary>
    /// Set at the start of CheckVersionUpdate, VerifyToken and PlayAsGuest, so a failure popup's
    /// retry reruns whichever of them was started last.
    /// </summary>
    APIType currentAPIType;

    void Awake()
    {
        // Subscribed here and removed in OnDestroy; the event is static, so without the removal it
        // would keep a reference to this component after the scene unloads.
        LCLoginManager.LoginSuccessEvent += OnLoginSuccess;
    }

    void Start()
    {
        // InitUI shows the loading panel first, so the screen stays on loading until a later step
        // switches to the main panel or an error popup.
        uiManager.InitUI();
        uiManager.SetInAppReportBtnActive(GameDataCtx.isShowInAppReportBtn);
        Singleton<SoundManager>.instance.StartSoundManager();
        Singleton<BackgroundSoundManager>.instance.StartBackgroundSoundManager();
        HandleStreamingAssetsAction();
    }

    void OnDestroy()
    {
        LCLoginManager.LoginSuccessEvent -= OnLoginSuccess;
    }

    private void HandleStreamingAssetsAction()
    {
        // Empties the local temp folder before streaming assets are handled, so each visit to this
        // screen starts with no leftover temp files.
        GameUtil.DeleteAllFilesInFolder(FrameworkConstant.LocalTempFolderPath);
        // The handler is added as a component on this object and reports back through
        // AfterHandleStreamingAssets with a success flag.
        StreamingAssetsHandler sah = this.gameObject.AddComponent<StreamingAssetsHandler>();
        sah.HandleStreamingAssets(AfterHandleStreamingAssets);
    }

    private void AfterHandleStreamingAssets(bool isHandleStreamingAssetsSuccess)
    {
        // The log manager is initialised before any log is added or sent below.
        Singleton<PLLogManager>.instance.initWithUserInfo(Application.identifier, Application.version, string.Empty, string.Empty, 10);
        // HasAddedSplashLog is a static GameDataCtx flag, so the splash log is added only on the
        // first pass through this screen in a run, not on every reload of the scene.
        if (!GameDataCtx.HasAddedSplashLog)
        {
            Singleton<MicroBehaviourManager>.instance.AddViewSplashLog();
            GameDataCtx.HasAddedSplashLog = true;
        }
        // When streaming assets fail, no further step is started here.
        if (isHandleStreamingAssetsSuccess)
        {
            SendPLLogAnalyticsToServer();

            // Once the version check has completed, returning to this screen skips it and goes
            // straight to token verification.
            if (!GameDataCtx.HasCompletedVersionCheck)
            {
                CheckVersionUpdate();
            }
            else
            {
                VerifyToken();
            }
        }
    }

    private void SendPLLogAnalyticsToServer()
    {
        Singleton<MicroBehaviourManager>.Instance.CheckAndSendLogsToServer(false);
        Singleton<CodingAnalyticsManager>.Instance.CheckAndSendLogsToServer(false);
    }

    private void CheckVersionUpdate()
    {
        currentAPIType = APIType.CheckVersionUpdate;

        System.Action<ServerResponse> onSuccess = delegate (ServerResponse serverResponse)
        {
            // A response with no body counts as a failure and offers a retry through
            // OnAPITryAgainBtnClick, the same as success being false or a network error.
            if (serverResponse.serverResponseCode != null)
            {
                string serverResponseData = serverResponse.serverResponseCode;
                JSONNode json = JSON.Parse(serverResponseData);
                print("check version update json :::: " + serverResponseData);
                bool isSuccess = json["success"].AsBool;
                if (isSuccess)
                {
                    JSONNode result = json["result"];
                    // The server's uniqueID is stored only while IsFirstInstall is 1; the flag is
                    // then set to 0 on every successful check, so later checks keep the first ID.
                    if (Singleton<AccountManager>.instance.IsFirstInstall == 1)
                    {
                        Singleton<AccountManager>.instance.UniqueId = result["uniqueID"].Value;
                    }
                    Singleton<AccountManager>.instance.IsFirstInstall = 0;

                    JSONNode json_configuration = result["configuration"];

                    // learningCentre.showInAppReportButton is copied to the static flag and
                    // applied to the button at once; Start and OnLoginSuccess reapply it from that
                    // flag.
                    if (json_configuration != null)
                    {
                        // get web learning center
                        JSONNode json_webLearningCenter = json_configuration["learningCentre"];

                        // script to show & hide In-App Report button
                        if (json_webLearningCenter != null)
                        {
                            GameDataCtx.isShowInAppReportBtn = json_webLearningCenter["showInAppReportButton"].AsBool;
                            uiManager.SetInAppReportBtnActive(GameDataCtx.isShowInAppReportBtn);
                        }
                    }

                    JSONNode json_externalLogin = result["externalLogin"];
                    JSONNode json_edmodo = json_externalLogin["edmodo"];

                    // Edmodo login settings are passed to EdmodoConfig only when the response
                    // contains an edmodo entry.
                    if (json_edmodo != null)
                    {
                        string clientID = (string)json_edmodo["clientID"];
                        string redirectUrl = (string)json_edmodo["redirectUrl"];
                        string responseType = (string)json_edmodo["responseType"];
                        string scope = (string)json_edmodo["scope"];
                        EdmodoConfig.SetConfig(clientID, redirectUrl, responseType, scope);
                    }

                    // HasCompletedVersionCheck is set only after the content and app update
                    // succeeds. On failure the popup retries CheckVersionUpdate directly instead
                    // of through OnAPITryAgainBtnClick, so the loading panel is not switched back
                    // on first.
                    System.Action<bool> onContentAndAppUpdateSucess = delegate (bool isUpdateSuccess)
                    {
                        if (isUpdateSuccess)
                        {
                            GameDataCtx.HasCompletedVersionCheck = true;
                            VerifyToken();
                        }
                        else
                        {
                            uiManager.HideLoadingAndPopupNetworkErrorMessage(CheckVersionUpdate);
                        }
                    };
                    Singleton<AccountManager>.Instance.UpdateContentAndApp(result, onContentAndAppUpdateSucess);
                }
                else
                {
                    print("version check API error");
                    uiManager.HideLoadingAndPopupNetworkErrorMessage(OnAPITryAgainBtnClick);
                }
            }
            else
            {
                Debug.LogWarning("UpdateUserProgress Failed. serverResponse.serverResponseCode = null");
                uiManager.HideLoadingAndPopupNetworkErrorMessage(OnAPITryAgainBtnClick);
            }
        };

        System.Action<ErrorResponse> onFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Network Error");
            uiManager.HideLoadingAndPopupNetworkErrorMessage(OnAPITryAgainBtnClick);
        };

        // The callbacks above run only when APICallHandler answers; this method returns straight
        // away.
        Singleton<APICallHandler>.Instance.VersionCheck(onSuccess, onFailure);
    }

    void ShowMainPanel()
    {
        // IsGuestAccount is stored as an int, with 1 meaning guest. A guest sees the login button
        // and no user details; any other account sees its role, gender, display name and ID, with
        // the login button hidden.
        bool isGuestAccount = Singleton<AccountManager>.Instance.IsGuestAccount == 1;
        if (isGuestAccount)
        {
            uiManager.SwitchToMainPanel(isGuestAccount, !isGuestAccount);
        }
        else
        {
            LCEnum.UserRole userRole = Singleton<AccountManager>.Instance.LoginUserRole;
            AccountManager.Gender gender = Singleton<AccountManager>.Instance.UserGender;
            string displayName = Singleton<AccountManager>.Instance.DisplayName;
            string userIdString = Singleton<AccountManager>.Instance.UserId.ToString();
            uiManager.SwitchToMainPanel(isGuestAccount, !isGuestAccount, userRole, gender, displayName,
                userIdString);
        }
    }

    private void ShowNoPermissionAlertPopup(System.Action onConfirmBtnClick, System.Action onCancelBtnClick)
    {
        // Wrapping the callbacks lets either one be null, as OnARBoardGameProgramBtnClick passes
        // for Cancel.
        System.Action localOnCancelBtnClick = delegate ()
        {
            if (onCancelBtnClick != null)
            {
                onCancelBtnClick();
            }
        };

        System.Action localOnConfirmBtnClick = delegate ()
        {
            if (onConfirmBtnClick != null)
            {
                onConfirmBtnClick();
            }
        };

        string titleKey = "NO_CAMERA_PERMISSION_TITLE";
        string[] titleKeyAdditionalFormatStrings = null;
        string contextKey = "PLEASE_ENABLE_CAMERA_SETTINGS";
        
        // The localised app name fills the format slot of the camera settings message.
        string appName = Singleton<LanguageManager>.Instance.GetWord("APP_NAME_LC");
        string[] contextKeyAdditionalFormatStrings = new string[]{ appName };

        // Cancel is added before Confirm, which is the order the buttons are handed to the popup.
        List<AlertPopupButtonDetails> customButtonDetailsList = new List<AlertPopupButtonDetails>();

        string cancelBtnLocalisationKey = "CANCEL";
        AlertPopupButtonDetails cancelBtnDetails = new AlertPopupButtonDetails(cancelBtnLocalisationKey, StandardUIEnum.StandardButtonStyle.GeneralWhite_LC, false,
            true, localOnCancelBtnClick);
        customButtonDetailsList.Add(cancelBtnDetails);

        string confirmBtnLocalisationKey = "CONFIRM";
        AlertPopupButtonDetails okBtnDetails = new AlertPopupButtonDetails(confirmBtnLocalisationKey, StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true,
            true, localOnConfirmBtnClick);
        customButtonDetailsList.Add(okBtnDetails);

        AlertPopupDetails alertPopupDetails = new AlertPopupDetails(titleKey, titleKeyAdditionalFormatStrings, contextKey, contextKeyAdditionalFormatStrings, customButtonDetailsList);
        AlertPopupViewControllerBase alertPopup = GameUtil.CreateAlertPopupInstance(alertPopupDetails);
        alertPopup.Show();
    }

    private void VerifyToken()
    {
        currentAPIType = APIType.VerifyTokenAndUpdateUserProgress;

        // Without a saved token there is nothing to verify, so the main panel is shown at once
        // with no network call.
        if (!Singleton<AccountManager>.Instance.GetHasToken())
        {
            ShowMainPanel();
            return;
        }

        // On success the Full Version UI is applied too, which the no-token path above skips.
        System.Action onSuccess = delegate ()
        {
            ShowMainPanel();
            uiManager.SetIsFullVersionUI(Singleton<AccountManager>.Instance.IsFullVersionAccount);
        };

        // None, TokenExpired, OtherDeviceLoggedIn and TokenInvalid take no action in this handler;
        // only NetworkError and unlisted values are acted on.
        System.Action<AccountManager.ErrorType> onFailure = delegate (AccountManager.ErrorType errorType)
        {
            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                    break;
                case AccountManager.ErrorType.TokenExpired:
                    break;
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                    break;
                // On a network error Google is signed out. A token still held then counts as
                // success, so the user continues; with no token the retry popup is shown.
                case AccountManager.ErrorType.NetworkError:
                    {
                        if (Singleton<AccountManager>.Instance.IsGoogleLogin)
                        {
                            GoogleSignIn.DefaultInstance.SignOut();
                        }
                        if (Singleton<AccountManager>.Instance.GetHasToken())
                        {
                            print("has Token - move on");
                            onSuccess();
                        }
                        else
                        {
                            uiManager.HideLoadingAndPopupNetworkErrorMessage(this.OnAPITryAgainBtnClick);
                        }
                        break;
                    }
                case AccountManager.ErrorType.TokenInvalid:
                    break;
                // Any other error signs out of Google and shows the main panel without the Full
                // Version UI update.
                default:
                    {
                        if (Singleton<AccountManager>.Instance.IsGoogleLogin)
                        {
                            GoogleSignIn.DefaultInstance.SignOut();
                        }
                        ShowMainPanel();
                        break;
                    }
            }
        };

        // For Google logins the silent sign-in runs first. Its callback takes no result, so token
        // verification starts as soon as it is called.
        if (Singleton<AccountManager>.Instance.IsGoogleLogin)
        {
            loginManager.GoogleLoginSilently(() =>
            {
                Singleton<AccountManager>.Instance.VerifyToken(onSuccess, onFailure);
            });
        }
        else
        {
            Singleton<AccountManager>.Instance.VerifyToken(onSuccess, onFailure);
        }
    }

    void PlayAsGuest()
    {
        print("Play as guest");
        currentAPIType = APIType.PlayAsGuest;
        // The returned user details are not read; success only enters the selected program, so
        // selectedProgramType must be set before PlayAsGuest is called.
        System.Action<JSONNode> onSuccess = delegate (JSONNode userDetails)
        {
            GoIntoGame();
        };

        System.Action<AccountManager.ErrorType> onFailure = delegate (AccountManager.ErrorType errorType)
        {
            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                    break;
                case AccountManager.ErrorType.TokenExpired:
                    break;
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                    break;
                // Network errors and unlisted values show the retry popup; the other listed errors
                // take no action here.
                case AccountManager.ErrorType.NetworkError:
                default:
                    {
                        uiManager.HideLoadingAndPopupNetworkErrorMessage(this.OnAPITryAgainBtnClick);
                        break;
                    }
                case AccountManager.ErrorType.TokenInvalid:
                    break;
            }
        };
        loginManager.GuestLogin(onSuccess, onFailure);
    }
    /// <summary>
    /// Set by each program button before GoIntoGame or PlayAsGuest runs, and read later by
    /// GoIntoGame.
    /// </summary>
    LCEnum.ProgramType selectedProgramType;

    void GoIntoGame()
    {
        // The selection is stored in AccountManager and the level manager is prepared for it
        // before the LearningCenterLevel scene is loaded.
        Singleton<AccountManager>.Instance.LCSelectedProgramType = selectedProgramType;
        Singleton<AccountManager>.Instance.GetLevelManager_LC().InitOrRefreshDetails(selectedProgramType);
        SceneManager.LoadScene("LearningCenterLevel");
    }

    void GoIntoARBoardGame()
    {
        // The loading panel is shown before the scene load begins.
        uiManager.SwitchToLoadingPanel();
        SceneManager.LoadScene(GameManager.GetGameSceneName(GameDataCtx.InGameGameMode.ARBoardGame));
    }

    #region RetryAPICall
    public void RetryAPICall()
    {
        switch (currentAPIType)
        {
            case APIType.CheckVersionUpdate:
                {
                    CheckVersionUpdate();
                    break;
                }
            case APIType.VerifyTokenAndUpdateUserProgress:
                {
                    VerifyToken();
                    break;
                }
            case APIType.PlayAsGuest:
                {
                    PlayAsGuest();
                    break;
                }
            case APIType.UpdateNeedUpdateItems:
                {
                    CheckVersionUpdate();
                    break;
                }
            default:
                {
                    CheckVersionUpdate();
                    break;
                }
        }
    }
    #endregion

    #region Events

    void OnLoginSuccess()
    {
        // Gives the same result as a successful token check, and also reapplies the In-App Report
        // button from the value the version check stored.
        ShowMainPanel();
        uiManager.SetIsFullVersionUI(Singleton<AccountManager>.Instance.IsFullVersionAccount);
        uiManager.SetInAppReportBtnActive(GameDataCtx.isShowInAppReportBtn);
    }

    private void OnAPITryAgainBtnClick()
    {
        // The loading panel is brought back before retrying, because the error popup path hid it.
        uiManager.SwitchToLoadingPanel();
        RetryAPICall();
    }

    public void OnFullVersionBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddSelectLCProgramTypeLog(LCEnum.ProgramType.FullVersion);
        // Only the analytics label differs between guests (no token, or IsGuestAccount 1) and
        // signed-in users; both enter the Full Version program.
        if (!Singleton<AccountManager>.Instance.GetHasToken() ||
            Singleton<AccountManager>.Instance.IsGuestAccount == 1)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest", "tap_FullVersionGuest");
        }
        else
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version", "tap_FullVersion");
        }
        selectedProgramType = LCEnum.ProgramType.FullVersion;
        GoIntoGame();
    }

    public void OnExplorerProgramBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddSelectLCProgramTypeLog(LCEnum.ProgramType.Explorer);
        // Without the Explorer program, the join panel is shown instead of entering the game.
        if (!Singleton<AccountManager>.Instance.HasExplorerProgram)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program Guest", "tap_ExplorerProgramGuest");
            ShowDecreteSwipeImagePanel(DecreteSwipeImagePanelType.JoinExplorerProgram);
        }
        else
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram");
            selectedProgramType = LCEnum.ProgramType.Explorer;
            GoIntoGame();
        }
    }

    public void OnHourOfCodeProgramBtnClick()
    {
        Singleton<MicroBehaviourManager>.instance.AddSelectLCProgramTypeLog(LCEnum.ProgramType.HourOfCode);
        if (!Singleton<AccountManager>.Instance.GetHasToken() ||
            Singleton<AccountManager>.Instance.IsGuestAccount == 1)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code Guest", "tap_HourOfCodeGuest");
        }
        else
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code", "tap_HourOfCode");
        }
        selectedProgramType = LCEnum.ProgramType.HourOfCode;
        // With a token the program opens directly. Without one a guest login runs first, and
        // GoIntoGame is called from its success callback using the selectedProgramType set just
        // above.
        if (Singleton<AccountManager>.Instance.GetHasToken())
        {
            GoIntoGame();
        }
        else
        {
            PlayAsGuest();
        }
    }

    public void OnARBoardGameProgramBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Board Game", "tap_BoardGame");
        // The permission result arrives through this callback. A denial shows the popup whose
        // Confirm runs IosOpenSettingsApp and whose Cancel does nothing.
        System.Action<bool> onCheckPermissionSucceed = delegate (bool isPermissionGranted)
        {
            if (isPermissionGranted)
            {
                GoIntoARBoardGame();
            }
            else
            {
                ShowNoPermissionAlertPopup(Singleton<GameUtil>.instance.IosOpenSettingsApp, null);
            }
        };
        Singleton<GameUtil>.Instance.CheckPermissionGranted(FrameworkConstant.PermissionType.Camera, onCheckPermissionSucceed);
        // The AR action log is added right after the check starts, whether or not permission is
        // granted later.
        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.AR);
    }

    public void OnTimeToExploreCloseBtnClick()
    {
        timeToExplorePanelObj.SetActive(false);
    }

    public void OnInAppReportBtnClick()
    {
        // The current scene name is saved in GameDataCtx before InAppReport is loaded.
        GameDataCtx.IAREntrySceneName = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene("InAppReport");
    }
    #endregion

    #region Program Button Interaction

    private enum DecreteSwipeImagePanelType
    {
        None,
        JoinExplorerProgram
    }

    /// <summary>
    /// Remembers which type the swipe panel was last built with; it starts as None, the enum's
    /// default value.
    /// </summary>
    DecreteSwipeImagePanelType currentDecreteSwipeImagePanelType;

    void ShowDecreteSwipeImagePanel(DecreteSwipeImagePanelType type)
    {
        // Asking again for the type already built just reshows the panel. A new type builds its
        // settings and records the type only if settings exist, so None never replaces the
        // recorded type.
        if (currentDecreteSwipeImagePanelType == type)
        {
            decreteSwipeImagePanelManager.Show();
        }
        else
        {
            DecreteSwipeImagePanelManager.Settings panelSettings = GetDecreteSwipeImagePanelSettings(type);
            if (panelSettings != null)
            {
                decreteSwipeImagePanelManager.InitAndShow(panelSettings);
                currentDecreteSwipeImagePanelType = type;
            }
        }
    }

    DecreteSwipeImagePanelManager.Settings GetDecreteSwipeImagePanelSettings(DecreteSwipeImagePanelType type)
    {
        List<Sprite> sprites = new List<Sprite>();
        List<string> descriptionLocalisationKeyList = new List<string>();

        // None yields null, which ShowDecreteSwipeImagePanel treats as nothing to show.
        switch (type)
        {
            case DecreteSwipeImagePanelType.None:
                {
                    break;
                }
            case DecreteSwipeImagePanelType.JoinExplorerProgram:
                {
                    // Sprites are taken in the inspector order of
                    // orderedExplorerProgramSpriteList, and four description keys are added in
                    // order; the panel's button calls JoinExplorerProgramPanelBtnClicked.
                    sprites.AddRange(orderedExplorerProgramSpriteList);
                    descriptionLocalisationKeyList.Add("EXPLORER_PROGRAM_PANEL_DESCRIPTION_1");
                    descriptionLocalisationKeyList.Add("EXPLORER_PROGRAM_PANEL_DESCRIPTION_2");
                    descriptionLocalisationKeyList.Add("EXPLORER_PROGRAM_PANEL_DESCRIPTION_3");
                    descriptionLocalisationKeyList.Add("EXPLORER_PROGRAM_PANEL_DESCRIPTION_4");

                    return new DecreteSwipeImagePanelManager.Settings(sprites, descriptionLocalisationKeyList, true, false,
                        "EXPLORER_PROGRAM_PANEL_TITLE", "JOIN_PROGRAM", JoinExplorerProgramPanelBtnClicked);
                }
        }
        return null;
    }

    void JoinExplorerProgramPanelBtnClicked()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program Guest", "tap_ExploreProgramGuest_JoinProgram");
        // Logs the tap, then opens the join URL through UniWebView.
        GameManager.ShowURLWithUniWebView(GameDataConstant.LCJoinExplorerProgramURL, true);
    }

    #endregion
}
