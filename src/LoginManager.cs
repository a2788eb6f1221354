/*
 * Runs the start-up sequence and sign-in flow of the first scene. Start shows the version label
 * and prepares bundled files. Once that succeeds, it starts logging, the version check and the
 * content and log-database copies. A passing version check leads to token verification: a valid
 * saved session goes straight to the level map, otherwise the login form is shown. After a login,
 * a student with no recognised gender gets the gender and nickname form, whose confirmation also
 * ends at the level map. The currentAPIType field records the last of the three server calls so
 * the shared error panel's retry button can repeat it.
 */
using System;
using System.Collections;
using System.IO;
using Dallatix.Core;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginManager : MonoBehaviour
{
    public InputField usernameField;
    public InputField passwordField;
    public InputField nicknameField;
    public GameObject errorObject;
    public Text errorMessage;
    public Text serverText;
    public GameObject errorMessagePanel;
    public GameObject incorrectLoginMessage;

    public GameObject versionCheckPanel;
    public GameObject versionSkipButton;

    public GameObject logoUI;
    public GameObject loginUI;
    public GameObject chooseGenderUI;

    public GameObject maleButton;
    public GameObject femaleButton;

    public GameObject noMersAccessPanel;

    /// <summary>
    /// Full opacity marks the selected gender button. The two dimmed colours fade the other button,
    /// with its image at 0.3 alpha and its label at 0.2.
    /// </summary>
    Color trueShadeColorAlpha = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    Color lowerShadeAlpha = new Color(1.0f, 1.0f, 1.0f, 0.2f);
    Color lowerShadeAlphaForImage = new Color(1.0f, 1.0f, 1.0f, 0.3f);

    /// <summary>
    /// Holds the gender picked on the gender form. It is sent by ConfirmGenderAndNickname. If no
    /// button was pressed it keeps the enum's default value, and the request then sends "male"
    /// unless that default is Female.
    /// </summary>
    private AccountManager.Gender gender;
    /// <summary>
    /// Passed to UserLogin and used to pick the login log label. Nothing in this class reassigns
    /// it, so the label is always "login_merspass".
    /// </summary>
    private string chosenServer = "merspass";

    /// <summary>
    /// Empty until a version check reports that an update is needed. UpdateAppVersion opens nothing
    /// while it stays empty.
    /// </summary>
    private string appUpdateURL = string.Empty;

    /// <summary>
    /// Never assigned before VerifyToken runs, so it holds the enum default VerifyToken. A retry
    /// after a failed version check therefore runs VerifyToken rather than repeating the version
    /// check.
    /// </summary>
    private APIType currentAPIType;
    private enum APIType
    {
        VerifyToken,
        ConfirmGenderAndNickname,
        Login
    }

    /// <summary>
    /// Latches after the first skip tap so repeated taps cannot start several token verifications.
    /// </summary>
    private bool isClickedSkipVersionUpdateBtn;

    void Start()
    {
        serverText.text = "version " + Application.version + ", " + GameConfig.BaseURL;

        // The component runs its work and reports back through AfterHandleStreamingAssets; nothing
        // else in the start-up chain begins until that callback fires.
        HandleStreamingAssetsAction();
    }

    void HandleStreamingAssetsAction()
    {
        StreamingAssetsHandler streamingAssetsHandler = gameObject.AddComponent<StreamingAssetsHandler>();
        streamingAssetsHandler.HandleStreamingAssets(AfterHandleStreamingAssets);
    }

    void AfterHandleStreamingAssets(bool isHandleStreamingAssetsSuccess)
    {
        // On failure nothing further runs, so the logo screen stays up with no retry.
        if (isHandleStreamingAssetsSuccess)
        {
            // init pl log
            PLLogManager.instance.initWithUserInfo(Application.identifier, Application.version, "", "", 10);

            // The static flag keeps the splash view from being logged again when this scene is
            // reloaded in the same session.
            if (!GameDataCtx.HasAddedSplashLog)
            {
                MicroBehaviourManager.instance.AddViewSplashLog();
                GameDataCtx.HasAddedSplashLog = true;
            }

            // These start together in the same frame. The version check's callbacks can therefore
            // arrive before or after the two copy coroutines finish, and neither copy waits on the
            // other.
            CheckVersionUpdate();

            StartCoroutine(UnzipLocalData());
            StartCoroutine(CopyPPlogDB());

            SoundManager.instance.StartSoundManager();
            BackgroundSoundManager.instance.StartBackgroundSoundManager();
        }
    }

    void CheckVersionUpdate()
    {
        Action<ServerResponse> OnVersionCheckSuccess = delegate (ServerResponse serverResponse) {
            if (serverResponse.serverResponseCode != null)
            {
                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonObject = JSON.Parse(serverResponseCode);
                print("check version update json :::: " + serverResponseCode);
                bool isSuccess = jsonObject["success"].AsBool;

                if (isSuccess)
                {
                    JSONNode resultJSONObject = jsonObject["result"];

                    // A first install stores the server-issued uniqueID. The flag is then cleared
                    // on every successful check, so later launches never overwrite the stored id.
                    if (AccountManager.instance.IsFirstInstall == 1)
                    {
                        AccountManager.instance.UniqueId = resultJSONObject["uniqueID"].Value;
                    }
                    AccountManager.instance.IsFirstInstall = 0;

                    bool needUpdate = resultJSONObject["neeedToUpdate"].AsBool;
                    if (needUpdate)
                    {
                        appUpdateURL = resultJSONObject["appUrl"].Value;

                        int isForceUpdate = resultJSONObject["isForce"].AsInt;
                        // An isForce value of 0 makes the update optional by revealing the skip
                        // button. Any other value leaves only the update action, so the flow stops
                        // at the panel.
                        if (isForceUpdate == 0)
                        {
                            versionSkipButton.SetActive(true);
                        }

                        ShowVersionUpdatePanel();
                    }
                    else
                    {
                        // Only the no-update path continues automatically; the update path waits
                        // for a button on the panel.
                        VerifyToken();
                    }
                }
                else
                {
                    print("version check API error");
                    ShowErrorMessage();
                }
            }
            else
            {
                ShowErrorMessage();
            }
        };
        Action<ErrorResponse> OnVersionCheckFail = delegate (ErrorResponse errorResponse) {
            ShowErrorMessage();
        };
        APICallHandler.Instance.VersionCheck(OnVersionCheckSuccess, OnVersionCheckFail);
    }

    void UpdateAppVersion()
    {
        print("appUpdateURL :: " + appUpdateURL);
        // Until a check has reported an update, the URL is still empty and the update button does
        // nothing.
        if (appUpdateURL != string.Empty)
        {
            print("open url");
            GameManager.OpenURL(appUpdateURL, true, string.Empty);
        }
    }

    void SkipVersionUpdate()
    {
        VerifyToken();
    }

    void ShowVersionUpdatePanel()
    {
        versionCheckPanel.SetActive(true);
    }

    IEnumerator UnzipLocalData()
    {
        // Treats the presence of the Resources folder under persistentDataPath as proof the
        // bundled stage images were already unpacked. Any existing folder, even a partial one,
        // skips the copy.
        if (!Directory.Exists(Application.persistentDataPath + "/Resources"))
        {
            print("GameDataContant.streamingAssetsZipPath :: " + GameDataConstant.StreamingAssetsStageImagesZipPath);
            yield return StartCoroutine(DownloadManager.CopyLocalFolder(GameDataConstant.StreamingAssetsStageImagesZipPath, GameDataConstant.LocalStageImagesZipPath, (DownloadManager.DownloadReturnType returnType) =>
            {
                if (returnType == DownloadManager.DownloadReturnType.Success)
                {
                    // The zip is copied out of StreamingAssets first, then extracted into
                    // persistentDataPath. After that the copied archive is deleted so only the
                    // unpacked files remain.
                    ZipUtil.Unzip(GameDataConstant.LocalStageImagesZipPath, Application.persistentDataPath);
                    File.Delete(GameDataConstant.LocalStageImagesZipPath);
                    print("Finished initialize default game content");
                }
                else
                {
                    print("Failed to initialize default game content");
                }
            }));
        }
        else
        {
            print("exist");
        }
    }

    IEnumerator CopyPPlogDB()
    {
        // The logging database is copied only when no local copy exists. The logger is
        // re-initialised after the copy, and a copy failure leaves only the earlier initialisation
        // from AfterHandleStreamingAssets.
        if (!File.Exists(GameDataConstant.LocalPLLogDBPath))
        {
            yield return StartCoroutine(DownloadManager.CopyLocalFolder(GameDataConstant.StreamingAssetsPLLogDBPath, GameDataConstant.LocalPLLogDBPath, (DownloadManager.DownloadReturnType returnType) =>
            {
                if (returnType == DownloadManager.DownloadReturnType.Success)
                {
                    print("PPLOG copied to persistent datapath success");
                    PLLogManager.instance.initWithUserInfo(Application.identifier, Application.version, "", "", 10);
                }
                else
                {
                    print("PPLOG failed to copied to persistent datapath");
                }
            }));
        }
        else
        {
            PLLogManager.instance.initWithUserInfo(Application.identifier, Application.version, "", "", 1);
        }
    }

    void VerifyToken()
    {
        currentAPIType = APIType.VerifyToken;
        Action<ServerResponse> OnGetUserProfileSuccess = delegate (ServerResponse serverResponse) {
            if (serverResponse.serverResponseCode != null)
            {
                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonObject = JSON.Parse(serverResponseCode);
                print("verify token object :::: " + serverResponseCode);

                // The version panel is closed here because this method is also reached from the
                // skip button while that panel is still visible.
                versionCheckPanel.SetActive(false);
                bool isSuccess = jsonObject["success"].AsBool;
                if (isSuccess)
                {
                    // A successful profile response means the saved token is still valid. The user
                    // is marked as a non-guest, its ids are cached and the login form is bypassed.
                    AccountManager.instance.IsGuestAccount = 0;
                    AccountManager.instance.AmsId = jsonObject["result"]["ams_user_id"].AsInt;
                    AccountManager.instance.DisplayName = (string)jsonObject["result"]["displayName"];
                    RedirectToChooseLevel();
                }
                else
                {
                    // An unsuccessful but well-formed response is treated as "not signed in"
                    // rather than an error: the login form is shown instead of the error panel.
                    AccountManager.instance.IsGuestAccount = 1;
                    ShowUI();
                }
            }
            else
            {
                print("Server error1");
                ShowErrorMessage();
            }
        };

        Action<ErrorResponse> OnVerifyTokenError = delegate (ErrorResponse errorResponse) {
            print("Server error2");
            ShowErrorMessage();
        };

        APICallHandler.Instance.GetUserProfile(OnGetUserProfileSuccess, OnVerifyTokenError);
    }

    void ShowErrorMessage()
    {
        // This is shared by every failure path, so it hides the loading overlay and the version
        // panel before showing the error panel with its retry button.
        GameUtil.Instance.HideLoadingCanvas();
        versionCheckPanel.SetActive(false);
        errorMessagePanel.SetActive(true);
    }

    void TryAgainCallAPI()
    {
        errorMessagePanel.SetActive(false);

        // Replays whichever request last set currentAPIType. Each of those three methods sets the
        // field itself, so a retry keeps the same target.
        switch (currentAPIType)
        {
            case APIType.VerifyToken:
                VerifyToken();
                break;
            case APIType.ConfirmGenderAndNickname:
                ConfirmGenderAndNickname();
                break;
            case APIType.Login:
                MersClassmindLogin();
                break;
            default:
                break;
        }
    }

    void ShowUI()
    {
        logoUI.SetActive(false);
        loginUI.SetActive(true);
    }

    void RedirectToChooseLevel()
    {
        GoToLevelMap();
    }

    void MersClassmindLogin()
    {
        currentAPIType = APIType.Login;
        string username = usernameField.text;
        string password = passwordField.text;
        // Blank fields are rejected locally with the same message as a wrong password, and no
        // request is made.
        if (username == string.Empty || username == null)
        {
            print("username cannot be blank");
            ShowLoginFailedMessage();
        }
        else if (password == string.Empty || password == null)
        {
            print("password cannot be blank");
            ShowLoginFailedMessage();
        }
        else
        {
            Action<ServerResponse> onGoUserLoginSuccess = delegate (ServerResponse serverResponse) {
                if (serverResponse.serverResponseCode != null)
                {
                    string serverResponseCode = serverResponse.serverResponseCode;
                    string loginServer = "login_merspass";
                    // The response is parsed and acted on before the button event is logged. The
                    // log entry is written whether the login succeeded or not.
                    LoginCallback(serverResponseCode);
                    if (chosenServer.Equals("cmpass"))
                    {
                        loginServer = "login_cmpass";
                    }
                    PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, loginServer);
                }
                else
                {
                    ShowErrorMessage();
                }
            };
            Action<ErrorResponse> onGoUserLoginFail = delegate (ErrorResponse errorResponse) {
                print("Server error");
                ShowErrorMessage();
            };
            // The previous failure message is cleared and the loading overlay shown before the
            // request. The overlay is hidden again by LoginCallback on most outcomes or by
            // ShowErrorMessage.
            HideLoginFailedMessage();
            GameUtil.Instance.ShowLoadingCanvas();
            APICallHandler.Instance.UserLogin(username, password, chosenServer, onGoUserLoginSuccess, onGoUserLoginFail);
        }
    }

    void LoginCallback(string serverResponse)
    {
        JSONNode jsonObject = JSON.Parse(serverResponse);
        print("login callback");
        bool isSuccess = jsonObject["success"].AsBool;
        if (isSuccess)
        {
            JSONNode resultJSONObject = jsonObject["result"];
            string gender = (string)resultJSONObject["gender"] ?? string.Empty;
            string accessToken = (string)resultJSONObject["userToken"];
            string nickName = (string)resultJSONObject["displayName"];
            int accountId = resultJSONObject["userId"].AsInt;
            int amsUserId = resultJSONObject["ams_user_id"].AsInt;

            print("user token received");

            // All account fields are stored before the gender branch. A user sent to the gender
            // form is therefore already signed in with a token for the follow-up
            // UpdateGenderAndName call.
            AccountManager.instance.Token = accessToken;
            AccountManager.instance.DisplayName = nickName;
            AccountManager.instance.IsGuestAccount = 0;
            AccountManager.instance.UserId = accountId;
            AccountManager.instance.AmsId = amsUserId;

            // "female" must be tested first because it also contains "male". For example, the
            // value "female" would match the male branch if the order were swapped.
            if (gender.Contains("female"))
            {
                AccountManager.instance.UserGender = AccountManager.Gender.Female;
            }
            else if (gender.Contains("male"))
            {
                AccountManager.instance.UserGender = AccountManager.Gender.Male;
            }
            else
            {
                // Any other gender value, including an empty or missing one, opens the gender and
                // nickname form. The method returns early, so the level map is not loaded yet.
                loginUI.SetActive(false);
                chooseGenderUI.SetActive(true);
                GameUtil.Instance.HideLoadingCanvas();
                return;
            }
            GoToLevelMap();
        }
        else
        {
            GameUtil.Instance.HideLoadingCanvas();
            print("success false ::" + (string)jsonObject["errors"]);
            // An error code of 403 opens the separate access panel. Every other failure shows the
            // generic incorrect-login message.
            if (jsonObject["errors"]["code"].AsInt == 403)
            {
                ChangeMersAccessPanelActive(true);
            }
            else
            {
                ShowLoginFailedMessage();
            }
        }
    }

    void ShowLoginFailedMessage()
    {
        incorrectLoginMessage.SetActive(true);
    }
    void HideLoginFailedMessage()
    {
        incorrectLoginMessage.SetActive(false);
    }

    void ChooseMale()
    {
        gender = AccountManager.Gender.Male;
        // Brightens the chosen button and dims the other. Both the button image and its child
        // label are recoloured so the pair reads as one selection.
        maleButton.GetComponent<Image>().color = trueShadeColorAlpha;
        maleButton.GetComponentInChildren<Text>().color = trueShadeColorAlpha;
        femaleButton.GetComponent<Image>().color = lowerShadeAlphaForImage;
        femaleButton.GetComponentInChildren<Text>().color = lowerShadeAlpha;
    }
    void ChooseFemale()
    {
        gender = AccountManager.Gender.Female;
        maleButton.GetComponent<Image>().color = lowerShadeAlphaForImage;
        maleButton.GetComponentInChildren<Text>().color = lowerShadeAlpha;
        femaleButton.GetComponent<Image>().color = trueShadeColorAlpha;
        femaleButton.GetComponentInChildren<Text>().color = trueShadeColorAlpha;
    }

    void ConfirmGenderAndNickname()
    {
        currentAPIType = APIType.ConfirmGenderAndNickname;
        string chosenNickname = nicknameField.text;

        // An empty nickname shows a localised error in place and sends nothing. currentAPIType is
        // still updated, so a later retry targets this call.
        if (chosenNickname == null || chosenNickname == string.Empty)
        {
            errorObject.SetActive(true);
            errorMessage.text = LanguageManager.instance.GetWord("NICKNAME_CANNOT_BE_BLANK");
        }
        else
        {
            PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "choose_gender_nickname");

            Action<ServerResponse> OnSetGenderAndNicknameSuccess = delegate (ServerResponse serverResponse) {
                if (serverResponse.serverResponseCode != null)
                {
                    string serverResponseCode = serverResponse.serverResponseCode;
                    JSONNode jsonObject = JSON.Parse(serverResponseCode);
                    print("json object ::" + serverResponseCode);
                    bool isSuccess = jsonObject["success"].AsBool;
                    if (isSuccess)
                    {
                        // The local account is updated only after the server confirms. It uses the
                        // nickname captured when the request was sent, not the field's current
                        // text.
                        AccountManager.instance.DisplayName = chosenNickname;
                        AccountManager.instance.UserGender = gender;
                        GoToLevelMap();
                    }
                    else
                    {
                        print("success false ::" + (string)jsonObject["errors"]);
                        ShowErrorMessage();
                    }
                }
                else
                {
                    ShowErrorMessage();
                }
            };
            Action<ErrorResponse> OnSetGenderAndNicknameFail = delegate (ErrorResponse errorResponse) {
                print("Server error");
                ShowErrorMessage();
            };
            GameUtil.Instance.ShowLoadingCanvas();
            // The server receives gender as the string "female" or "male"; every value other than
            // Female is sent as "male".
            APICallHandler.Instance.UpdateGenderAndName((gender == AccountManager.Gender.Female ? "female" : "male"), chosenNickname, OnSetGenderAndNicknameSuccess, OnSetGenderAndNicknameFail);
        }
    }
    void GoToLevelMap()
    {
        // When sockets are enabled, the connection and socket login start before the scene change,
        // so they are initiated from this scene.
        if (GameDataConstant.useSocket)
        {
            LCGameSocket.Instance.StartSocketAndLogin();
        }

        SceneManager.LoadScene("LevelMap");
    }

    void ChangeMersAccessPanelActive(bool isActive)
    {
        noMersAccessPanel.SetActive(isActive);
    }

    public void OnLoginBtnClick()
    {
        MersClassmindLogin();
    }
    public void OnRetryBtnClick()
    {
        TryAgainCallAPI();
    }

    public void OnVersionUpdateBtnClick()
    {
        UpdateAppVersion();
    }
    public void OnVersionSkipBtnClick()
    {
        // Later clicks are ignored, so VerifyToken runs at most once from this button during the
        // scene's lifetime.
        if (!isClickedSkipVersionUpdateBtn)
        {
            isClickedSkipVersionUpdateBtn = true;
            SkipVersionUpdate();
        }
    }

    /// <summary>
    /// Closing the access panel leaves the login form as it was, so the student can try another
    /// account.
    /// </summary>
    public void OnCloseMERSAccessOPanelBtnClick()
    {
        ChangeMersAccessPanelActive(false);
    }

    public void OnConfirmGenderAndNicknameBtnClick()
    {
        ConfirmGenderAndNickname();
    }
    public void OnMaleBtnClick()
    {
        ChooseMale();
    }
    public void OnFemaleBtnClick()
    {
        ChooseFemale();
    }
}
