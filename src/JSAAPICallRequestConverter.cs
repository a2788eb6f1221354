/*
 * Turns game actions into backend HTTP requests. Each method reads the current token, unique id,
 * language and chosen level from the AccountManager and LanguageManager singletons, and the
 * product string from GameConfig. It packs them into a form dictionary or a JSON string and passes
 * that to the inherited networkManager together with the caller's callbacks. Finished rounds
 * (EntireTrial) go through ConstructEntireTrialJSONNode, either one at a time or batched by
 * ConstructSyncDataJSONArray, for result, sync, progress and logout requests. The image and
 * level-detail loaders wrap the callbacks so they can convert the response or retry. Calls that
 * send the token use whatever AccountManager holds at the moment of the call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Dallatix.Core;


/// <summary>
/// Implements the request methods of APICallRequestConverterBase; networkManager is not declared
/// here and comes from the base class.
/// </summary>
public class JSAAPICallRequestConverter : APICallRequestConverterBase
{
    #region Constructor
    public JSAAPICallRequestConverter() : base()
    {
            
    }
    #endregion

    #region Methods/Functions : Common API
    /// <summary>
    /// Form POST to the version endpoint that reports the OS, app version, bundle id, language and
    /// whether this is a first install.
    /// </summary>
    public override void VersionCheck(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        string languageCode = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI();
        string platform = "android-google-play";
        // Only an IsFirstInstall value of exactly 1 gives "true"; 0, 2 or any other value sends
        // "false".
        string isFirstTime = Singleton<AccountManager>.instance.IsFirstInstall != 1 ? "false" : "true";

        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("os_ver", SystemInfo.operatingSystem);
        parameterDict.Add("appVersion", Application.version);
        parameterDict.Add("platform", platform);
        parameterDict.Add("lang", languageCode);
        parameterDict.Add("appBundleID", Application.identifier);
        parameterDict.Add("isFirstTime", isFirstTime);

        print(GameDataConstant.APIBaseURL + "version");
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "version", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// GET with the level string appended directly to GetLevelURL and no query parameters, so level
    /// "3" requests GetLevelURL + "3"; the level is not encoded here.
    /// </summary>
    public override void GetLevelFromServerDevelopment(string level, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        string url = GameDataConstant.GetLevelURL + level;
        print("level::" + level);
        print("url::" + url);

        networkManager.GetRequest(GameDataConstant.ManagerType.Unknown, url, null, onDownloadSuccess, onDownloadFailure);
    }

    public override void GetAllLevels(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        networkManager.GetRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.GetAllLevelURL, null, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Form POST whose userType is always "student". Like the other login calls, it also sends the
    /// guest token and unique id that AccountManager holds at call time.
    /// </summary>
    public override void UserLogin(string username, string password, string loginType, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("username", username);
        parameterDict.Add("password", password);
        parameterDict.Add("loginType", loginType);
        parameterDict.Add("userType", "student");
        parameterDict.Add("guestToken", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Token-based login that sends the access token with the current guest token and unique id to
    /// the edmodo login path.
    /// </summary>
    public override void EdmodoUserLogin(string accessToken, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("token", accessToken);
        parameterDict.Add("guestToken", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login/edmodo", parameterDict, onSuccess, onFailure);
    }

    /// <summary>
    /// Sends an authorization code in auth_code instead of a username and password, along with the
    /// same guest token and unique id.
    /// </summary>
    public override void GoogleLogin(string authCode, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("auth_code", authCode);
        parameterDict.Add("guestToken", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login/google", parameterDict, onSuccess, onFailure);
    }

    /// <summary>
    /// Posts a JSON body rather than a form. Unsent rounds are attached as resultList in the
    /// saved-data format (userId and createdAt per entry), so logging out also uploads them.
    /// </summary>
    public override void UserLogout(List<EntireTrial> entireTrialList, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        JSONNode requestJson = new JSONClass (); // {}
        requestJson["token"] = Singleton<AccountManager>.instance.Token;

        // With a null or empty list, resultList is left out entirely and the body is just
        // {"token":...}.
        if (entireTrialList != null && entireTrialList.Count > 0)
        {
            requestJson["resultList"] = ConstructSyncDataJSONArray(entireTrialList, true);
        }

        string requestJsonString = requestJson.ToString();
        // This overload takes the serialized JSON string; the null argument sits between the body
        // and the callbacks.
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/logout", requestJsonString, null, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// The only login that sends no token; the unique id alone identifies the caller.
    /// </summary>
    public override void GuestLogin(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login/guest", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Reads the profile with a form POST to user/profile. UpdateGenderAndName writes to the same
    /// path with PUT and a JSON body.
    /// </summary>
    public override void GetUserProfile(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("token", Singleton<AccountManager>.instance.Token);
        // MaskToken logs "***" or an empty string, so the log shows only whether a token is
        // present.
        print("token:::" + MaskToken(Singleton<AccountManager>.instance.Token));
        print("url:::" + GameDataConstant.APIBaseURL + "user/profile");

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/profile", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    public override void UpdateGenderAndName(string gender, string nickname, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        JSONNode requestJson = new JSONClass(); // {}
        requestJson["token"] = Singleton<AccountManager>.instance.Token;
        requestJson["displayName"] = nickname;
        requestJson["gender"] = gender;
        string requestJsonString = requestJson.ToString();

        // Same path as GetUserProfile, but PUT with a JSON body, and displayName comes from the
        // nickname argument.
        networkManager.PutRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/profile", requestJsonString, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Requests the combined level and stage data for the current language and product edition.
    /// </summary>
    public override void GetLevelAndStageList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        string languageCode = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI();
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        print("token::" + MaskToken(Singleton<AccountManager>.instance.Token));
        parameterDict.Add("token", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("lang", languageCode);
        parameterDict.Add("product", GameConfig.GetRuntimeGameModeStringForAPI());

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "global/main", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Same shape as UserLogout, plus the product string, so uploaded progress is tagged with the
    /// edition being played.
    /// </summary>
    public override void PostUserProgress(List<EntireTrial> entireTrialList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        JSONNode requestJson = new JSONClass(); // {}
        requestJson["token"] = Singleton<AccountManager>.instance.Token;
        requestJson["product"] = GameConfig.GetRuntimeGameModeStringForAPI();

        if (entireTrialList != null && entireTrialList.Count > 0)
        {
            requestJson["resultList"] = ConstructSyncDataJSONArray(entireTrialList, true);
        }

        string requestJsonString = requestJson.ToString();
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "global/userProgress", requestJsonString, null, onSuccess, onFailure);
    }

    /// <summary>
    /// The body matches GetLevelAndStageList; only the endpoint differs.
    /// </summary>
    public override void GetLevelList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        string languageCode = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI();
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        print("token::" + MaskToken(Singleton<AccountManager>.instance.Token));
        parameterDict.Add("token", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("lang", languageCode);
        parameterDict.Add("product", GameConfig.GetRuntimeGameModeStringForAPI());

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "question/level/list", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Reads ChosenLevelId from AccountManager instead of taking it as an argument, so a level must
    /// be chosen before this call.
    /// </summary>
    public override void GetStageList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        string languageCode = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI();
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        print("levelid :: " + Singleton<AccountManager>.instance.ChosenLevelId);
        parameterDict.Add("token", Singleton<AccountManager>.instance.Token);
        // Appending "" turns the id into its decimal string, for example 12 becomes "12".
        parameterDict.Add("levelId", Singleton<AccountManager>.instance.ChosenLevelId + "");
        parameterDict.Add("lang", languageCode);
        parameterDict.Add("product", GameConfig.GetRuntimeGameModeStringForAPI());

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "question/stage/list", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    public override void GetQuestionDetail(int questionId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        print("token::" + MaskToken(Singleton<AccountManager>.instance.Token));
        parameterDict.Add("token", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("questionId", questionId + "");

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "question/detail", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Builds the result JSON, then splices the caller's trials JSON object into it as a string, so
    /// the trials keys end up as top-level keys of one object.
    /// </summary>
    public override void SendResultToServer(int questionId, string status, string trialsJson, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        string lang = string.Empty;
        // Only the two Chinese variants get their own code; every other language, Spanish, Thai
        // and Korean included, is sent as "en".
        if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.SimplifiedChinese)
        {
            lang = "sc";
        }
        else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.TraditionalChinese)
        {
            lang = "tc";
        }
        else
        {
            lang = "en";
        }

        JSONNode resultJson = new JSONClass (); // {}
        resultJson["token"] = Singleton<AccountManager>.instance.Token;
        resultJson["questionId"] = questionId + "";
        resultJson["status"] = status + "";
        resultJson["lang"] = lang;

        // The difficulty key is left out when difficulty is null or empty, not sent as an empty
        // value.
        if (!string.IsNullOrEmpty(difficulty))
        {
            resultJson["difficulty"] = difficulty;
        }

        string resultJsonString = resultJson.ToString();
        // trialsJson must be non-null and start with '{'; Substring(1) drops that brace, and a
        // null string throws here before any request is sent.
        trialsJson = trialsJson.Substring(1); // Remove first '{'
        // Drops the closing '}' of the result and joins with a comma. Example:
        // {"token":"t","lang":"en"} and {"trials":[1]} become
        // {"token":"t","lang":"en","trials":[1]}.
        resultJsonString = resultJsonString.Remove(resultJsonString.Length - 1) + "," + trialsJson;

        print(resultJsonString);
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/entireRoundAnswer", resultJsonString, null, onSuccess, onFailure);
    }

    /// <summary>
    /// Same endpoint as the string overload, but the body is built from the EntireTrial object.
    /// </summary>
    public override void SendResultToServer(EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        // false selects the live format: token and current lang instead of userId and createdAt.
        JSONNode resultJson = ConstructEntireTrialJSONNode(entireTrial, false);
        string resultJsonString = resultJson.ToString();
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/entireRoundAnswer", resultJsonString, null, onSuccess, onFailure);
    }

    /// <summary>
    /// Uploads stored rounds in the saved-data format. An empty list still posts a body with only
    /// the token.
    /// </summary>
    public override void SyncDataToServer(List<EntireTrial> entireTrialList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        JSONNode requestJson = new JSONClass(); // {}
        requestJson["token"] = Singleton<AccountManager>.instance.Token;

        if (entireTrialList != null && entireTrialList.Count > 0)
        {
            requestJson["resultList"] = ConstructSyncDataJSONArray(entireTrialList, true);
        }

        string requestJsonString = requestJson.ToString();
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/offlineData", requestJsonString, null, onSuccess, onFailure);
    }

    /// <summary>
    /// Form POST that changes the difficulty of a stored result by its resultId; both values are
    /// sent as strings.
    /// </summary>
    public override void UpdateResultDifficulty(int resultId, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        print("token::" + MaskToken(Singleton<AccountManager>.instance.Token));
        parameterDict.Add("token", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("resultId", resultId + "");
        parameterDict.Add("difficulty", difficulty + "");

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/updateDifficulty", parameterDict, onSuccess, onFailure);
    }

    /// <summary>
    /// Unlike the other calls, it sends no user token and takes the level and stage filters as
    /// given.
    /// </summary>
    public override void GetAllQuestions(string levelFilter, string stageFilter, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        // Sets a shared flag on GameDataCtx before posting; this method never resets it, so it
        // stays set for later requests.
        GameDataCtx.needAuthorizationHeader = true;
        string url = GameDataConstant.APIBaseURL + "privateUse/getAllQuestions";

        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("levelId", levelFilter);
        parameterDict.Add("stageId", stageFilter);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, url, parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Form POST of the token and a group id to collaboration/getGroupDetails.
    /// </summary>
    public override void GetTeacherAssignedQuestions(string groupUniqueId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        parameterDict.Add("token", Singleton<AccountManager>.instance.Token);
        parameterDict.Add("groupUniqueId", groupUniqueId);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "collaboration/getGroupDetails", parameterDict, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Downloads a stage image for one language and hands a Sprite to onFinished. On failure it
    /// falls back to the root language and then to the default image.
    /// </summary>
    public override void GetStageImageByRelativePath(
        string imageRelativePath, LanguageManager.LangType langType, System.Action<Sprite> onFinished
    )
    {
        string langCDNForm = string.Empty;

        switch (langType)
        {
            case LanguageManager.LangType.English: langCDNForm = "en"; break;
            case LanguageManager.LangType.SimplifiedChinese: langCDNForm = "sc"; break;
            case LanguageManager.LangType.TraditionalChinese: langCDNForm = "tc"; break;
            case LanguageManager.LangType.Spanish: langCDNForm = "es"; break;
            case LanguageManager.LangType.Thai: langCDNForm = "th"; break;
            case LanguageManager.LangType.Korean: langCDNForm = "kr"; break;
            // Any language without its own folder code loads from the "en" folder.
            default: langCDNForm = "en"; break;
        }

        // The parts are joined with no separator. For example, SimplifiedChinese with path p
        // requests WebGLStageImagesResourcesFolderPath + "sc" + p, so any slash must come from the
        // folder path or the relative path.
        string url = GameDataConstant.WebGLStageImagesResourcesFolderPath + langCDNForm + imageRelativePath;

        System.Action<Texture> onDownloadSuccess = new System.Action<Texture>(
            (Texture texture) => {
                // Casts the texture to Texture2D and wraps all of it, from (0,0) to width by
                // height, with the pivot at the centre (0.5, 0.5).
                Sprite resultSprite = Sprite.Create(
                    (Texture2D)texture,
                    new Rect(0, 0, texture.width, texture.height),
                    Vector2.one * 0.5f
                    );

                if (onFinished != null) { onFinished(resultSprite); }
            }
        );

        System.Action<ErrorResponse> onDownloadFailure = new System.Action<ErrorResponse>(
            (ErrorResponse errorResponse) => {

                // Fallback trace for Thai and path X: th/X fails, root/X is tried; if that fails,
                // the root-language default image is tried; if that fails too, only a log follows.
                // Each step moves closer to the root language and default image, so the chain
                // ends.
                if (langType != GameSetting.GetRootLanguage())
                {
                    Debug.LogError("Stage image " + imageRelativePath + " not found for language " + langType + ". Now try with root language.");
                    GetStageImageByRelativePath(imageRelativePath, GameSetting.GetRootLanguage(), onFinished);
                }
                else if (imageRelativePath != GameDataConstant.defaultStageImagePopUp)
                {
                    // Reached only when the root language itself failed, so the default image is
                    // requested in the root language.
                    Debug.LogError("Stage image " + imageRelativePath + " not found. Now try with general image.");
                    GetStageImageByRelativePath(GameDataConstant.defaultStageImagePopUp, langType, onFinished);
                }
                else
                {
                    // At this point onFinished is never called, so callers get no sprite and no
                    // failure callback.
                    Debug.LogError("General stage image also not found.");
                }
            }
        );

        networkManager.DownloadImage(url, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Fetches the level and stage JSON file for one program edition and passes the deserialized
    /// collection to onFinished.
    /// </summary>
    public override void GetLevelDetailsJSONByProgramType(LCEnum.ProgramType programType, System.Action<LCLevelDetailsCollection> onFinished)
    {
        string fileUrl = GameDataConstant.WebGLLevelDetailsJSONFolderPath;

        // A program type not listed here leaves fileUrl as the bare folder path, and that path is
        // what gets requested.
        switch (programType)
        {
            case LCEnum.ProgramType.Explorer: fileUrl += "levelstage_explorer.json"; break;
            case LCEnum.ProgramType.FullVersion: fileUrl += "levelstage_full_version.json"; break;
            case LCEnum.ProgramType.HourOfCode: fileUrl += "levelstage_hour_of_code.json"; break;
        }

        System.Action<ServerResponse> getLevelDetailsJSONSuccess = new System.Action<ServerResponse>(
            (ServerResponse serverResponse) => {
                LCLevelDetailsCollection resultClass = null;
                // An empty body or a failed conversion is logged and returns early, so onFinished
                // is called only with a successfully parsed object.
                if (!string.IsNullOrEmpty(serverResponse.serverResponseCode))
                {
                    try
                    { resultClass = GameUtil.GetClassFromJSONString<LCLevelDetailsCollection>(serverResponse.serverResponseCode); }
                    catch (System.Exception e)
                    {
                        Debug.LogError("GetLevelDetailsJSONByProgramType JSON convert error :: " + e.Message);
                        return;
                    }
                }
                else
                {
                    Debug.LogError("GetClassFromWebGLStreamingJSONFile :: NULL OR EMPTY from " + fileUrl);
                    return;
                }

                if (onFinished != null) { onFinished(resultClass); }
            }
        );

        System.Action<ErrorResponse> getLevelDetailsJSONFailure = new System.Action<ErrorResponse>(
            (ErrorResponse errorResponse) => {
                // After logging, it requests the same file once more; if that also fails, the
                // failure is only logged.
                Debug.LogError("GetClassFromWebGLStreamingJSONFile failure :: " + errorResponse.message);

                // Try again once
                networkManager.GetRequest(GameDataConstant.ManagerType.Unknown, fileUrl, null, getLevelDetailsJSONSuccess,
                    (ErrorResponse retryErrorResponse) => { Debug.LogError("GetClassFromWebGLStreamingJSONFile failure :: " + retryErrorResponse.message); });
                return;
            }
        );

        networkManager.GetRequest(GameDataConstant.ManagerType.Unknown, fileUrl, null, getLevelDetailsJSONSuccess, getLevelDetailsJSONFailure);

    }

    public override void SendARBGResultToServer(List<ThunderGoQuestion> thunderGoQuestions, List<EntireTrial> entireTrials, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
    }

    #endregion

    #region Methods/Functions : Classroom API
    public override void GetClassroomLevelAndChapterJson(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
    }

    public override void GetClassroomMaterialListJson(int lessonId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
    }

    public override void GetClassroomMaterialDetailJson(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
    }
    #endregion

    #region Methods/Functions : Creative Space API
    public override void SendUserCreatedMapToServer(int trapCount, int goodCrystalCount, JSONNode mapJson, JSONNode answerJson, string creatorName, string creatorEmail, Action<ServerResponse> onSuccess = null, Action<ErrorResponse> onFailure = null)
    {
    }

    public override void GetCreativeSpaceQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure, string pageUrl = "")
    {
    }

    public override void GetCreativeSpacePopularQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
    }

    public override void GetCreativeSpaceQuestionDetail(string uniqueId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {

    }

    public override void CallQRCodeAPI(string scannedString, System.Action<ServerResponse> onSuccess, System.Action<ErrorResponse> onFailure)
    {

    }

    public override void SendCreativeSpaceQuestionResultToServer(string playerName, EntireTrial entireTrial, System.Action<ServerResponse> onSuccess, System.Action<ErrorResponse> onFailure)
    {
    }

    public override void GetClassroomQuestionList(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
    }

    public override void GetClassroomQuestionDetail(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
    }

    public override void SendClassroomResultToServer(EntireTrial entireTrial, System.Action<ServerResponse> onSuccess, System.Action<ErrorResponse> onFailure)
    {
    }
    #endregion

    #region Methods/Functions : Game Report API
    public override void GetStudentGameReportList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {

    }
    #endregion

    #region Methods/Functions : PostPLLog
    /// <summary>
    /// Forwards the log type, body and callbacks unchanged to the base implementation.
    /// </summary>
    public void PostPLLog(PLLogAnalyticsDetails.LogType plLogType, string bodyString, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        base.PostPLLog(plLogType, bodyString, onSuccess, onFailure);
    }
    #endregion

    #region Helper Functions

    /// <summary>
    /// Returns "***" for any non-empty token and an empty string for null or empty, so log lines
    /// never contain the token.
    /// </summary>
    private static string MaskToken(string token)
    {
        return string.IsNullOrEmpty(token) ? string.Empty : "***";
    }

    /// <summary>
    /// Builds each trial node, serializes it, joins the results and parses them back into one
    /// SimpleJSON array.
    /// </summary>
    private JSONArray ConstructSyncDataJSONArray(List<EntireTrial> entireTrialList, bool isSavedData)
    {
        // Returns null for a null or empty list; the callers check the list first, so they never
        // assign this null.
        if (entireTrialList == null || entireTrialList.Count == 0) { return null; }

        List<string> jsonStringPartList = new List<string>();
        foreach (EntireTrial entireTrial in entireTrialList)
        {
            JSONNode entireTrialJsonNode = ConstructEntireTrialJSONNode(entireTrial, isSavedData);
            jsonStringPartList.Add(entireTrialJsonNode.ToString());
        }

        // Two trials give "{...},{...}", which is then wrapped as "[{...},{...}]" so it parses as
        // a JSON array.
        string jsonString = string.Join(",", jsonStringPartList.ToArray());
        jsonString = "[" + jsonString + "]";
        return SimpleJSON.JSONNode.Parse(jsonString).AsArray;
    }

    /// <summary>
    /// Builds one result object. Live results get the token and lang, saved results get userId and
    /// createdAt; both get questionId, status, the optional difficulty and the keys from
    /// trials_json.
    /// </summary>
    private JSONNode ConstructEntireTrialJSONNode(EntireTrial entireTrial, bool isSavedData)
    {
        JSONNode subResultJson = new JSONClass (); // {}

        // Live format: the language is mapped the same way as in SendResultToServer, with only sc
        // and tc distinct and everything else "en".
        if (!isSavedData)
        {
            subResultJson["token"] = Singleton<AccountManager>.instance.Token;

            string lang = string.Empty;
            if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.SimplifiedChinese)
            {
                lang = "sc";
            }
            else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.TraditionalChinese)
            {
                lang = "tc";
            }
            else
            {
                lang = "en";
            }

            subResultJson["lang"] = lang;
        }
        else
        {
            // Saved format: the stored user id and timestamp are sent as strings taken from the
            // record, not from the current session.
            subResultJson["userId"] = entireTrial.user_id.ToString();
            subResultJson["createdAt"] = entireTrial.timestamp.ToString();
        }

        // question_id and status are written as read from the record, with no "" conversion as in
        // the string overload.
        subResultJson["questionId"] = entireTrial.question_id;
        subResultJson["status"] = entireTrial.status;
        if (!string.IsNullOrEmpty(entireTrial.difficulty))
        {
            subResultJson["difficulty"] = entireTrial.difficulty;
        }

        // trials_json is expected to hold a JSON object; each of its top-level keys is copied into
        // this node next to the fields above.
        JSONNode trialsJson = SimpleJSON.JSONNode.Parse(entireTrial.trials_json);
        foreach (KeyValuePair<string, JSONNode> kvp in trialsJson.AsObject)
        {
            subResultJson.Add(kvp.Key, kvp.Value);
        }

        return subResultJson;
    }
    #endregion

}
