/*
 * Builds the request body for each backend call and passes it to the inherited networkManager. A
 * body is either a string dictionary of parameters or a serialized JSONClass string. Most calls
 * read the session token from Singleton<AccountManager> and a language code from
 * Singleton<LanguageManager>, so both singletons must be ready before a request is built. Result,
 * sync, logout and progress calls all send EntireTrial records through
 * ConstructEntireTrialJSONNode, which copies each record's trials_json keys into the top level of
 * its body. Classroom calls wrap the caller's callbacks so that null callbacks are allowed, and
 * the collaboration call adds a retry popup when it fails.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Dallatix.Core;
using Dallatix.UI;
using Dallatix.UI.AlertPopup;
using UnityEngine.Networking;

/// <summary>
/// Supplies the endpoint paths and body layouts for the virtual calls declared on
/// APICallRequestConverterBase, and sends every request through that base's networkManager.
/// </summary>
public class LCAPICallRequestConverter : APICallRequestConverterBase {

    public LCAPICallRequestConverter () : base()
    {
        
    }

    /// <summary>
    /// Posts device and app details to the "version" endpoint. It reads no session token, so it
    /// does not depend on a login having happened.
    /// </summary>
    public override void VersionCheck (Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {

        string lang = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI ();
        string platform = "android-google-play";

        // IsFirstInstall is an int flag. Only the value 1 is sent as "true"; 0 or any other value
        // is sent as "false".
        string isFirstTime = Singleton<AccountManager>.instance.IsFirstInstall == 1 ? "true" : "false";

        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add ("os_ver", SystemInfo.operatingSystem);
        parameters.Add ("appVersion", Application.version);
        parameters.Add ("platform", platform);
        parameters.Add ("lang", lang);
        parameters.Add ("appBundleID", "com.valvomex.coding");
        parameters.Add ("isFirstTime", isFirstTime);

        MonoBehaviour.print (GameDataConstant.APIBaseURL + "version");

        networkManager.PostRequest (GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "version", parameters, onDownloadSuccess, onDownloadFailure);

    }

    public override void GetLevelFromServerDevelopment (string level, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        // The level string is joined straight onto GetLevelURL with no encoding, so it must
        // already be usable inside a URL.
        string getLevelUrl = GameDataConstant.GetLevelURL + level;

        MonoBehaviour.print ("level::" + level);
        MonoBehaviour.print ("url::" + getLevelUrl);

        networkManager.GetRequest (GameDataConstant.ManagerType.Unknown, getLevelUrl, null, onDownloadSuccess, onDownloadFailure);

    }

    public override void GetAllLevels (Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {

        // A plain GET to GetAllLevelURL that sends neither parameters nor a token.
        networkManager.GetRequest (GameDataConstant.ManagerType.Unknown, GameDataConstant.GetAllLevelURL, null, onDownloadSuccess, onDownloadFailure);

    }

    /// <summary>
    /// Sends the credentials together with the current AccountManager token as guestToken and the
    /// device UniqueId. userType is always "student" for this call.
    /// </summary>
    public override void UserLogin(string username, string password, string loginType, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        Dictionary<string, string> parameters = new Dictionary<string, string> ();
		parameters.Add ("username", username);
		parameters.Add ("password", password);
        parameters.Add("loginType", loginType);
		parameters.Add ("userType", "student");
		parameters.Add ("guestToken", Singleton<AccountManager>.instance.Token);
        parameters.Add ("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        MonoBehaviour.print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login", parameters, onDownloadSuccess, onDownloadFailure);

	}

    /// <summary>
    /// Passes the given access token under "token". It also sends the same guestToken and uniqueID
    /// pair that the other login calls send.
    /// </summary>
    public override void EdmodoUserLogin(string accessToken, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add("token", accessToken);
        parameters.Add("guestToken", Singleton<AccountManager>.instance.Token);
        parameters.Add ("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        MonoBehaviour.print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login/edmodo", parameters, onSuccess, onFailure);

    }

    /// <summary>
    /// Sends the auth code under "auth_code", with the same guestToken and uniqueID fields as the
    /// other login calls.
    /// </summary>
    public override void GoogleLogin(string authCode, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("auth_code", authCode);
        parameters.Add("guestToken", Singleton<AccountManager>.instance.Token);
        parameters.Add("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        MonoBehaviour.print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login/google", parameters, onSuccess, onFailure);

    }

    /// <summary>
    /// Logs out with a JSON string body, so any trials that have not been synced go to the server
    /// in the same request.
    /// </summary>
    public override void UserLogout(List<EntireTrial> entireTrialList, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        JSONNode jsonBody = new JSONClass ();

        jsonBody ["token"] = Singleton<AccountManager>.instance.Token;

        // The resultList key is left out when the list is null or empty, so the body is then only
        // {"token": ...}.
        if (entireTrialList != null && entireTrialList.Count > 0) {
            jsonBody ["resultList"] = ConstructSyncDataJSONArray(entireTrialList, true);
        }

        string logoutStringBody = jsonBody.ToString();

        // This PostRequest overload takes the prebuilt JSON string in place of a parameter
        // dictionary; the null between the body and the callbacks is passed as it is.
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/logout", logoutStringBody, null, onDownloadSuccess, onDownloadFailure);

	}

    public override void GuestLogin(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

		// Only the device UniqueId is sent. No token is read, so this call does not depend on an
		// existing session.
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add("uniqueID", Singleton<AccountManager>.instance.UniqueId);
        MonoBehaviour.print("uniqueID:::" + Singleton<AccountManager>.instance.UniqueId);
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/login/guest", parameters, onDownloadSuccess, onDownloadFailure);

    }

    public override void GetUserProfile(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add ("token", Singleton<AccountManager>.instance.Token);
        MonoBehaviour.print("url:::" + GameDataConstant.APIBaseURL + "user/profile");
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/profile", parameters, onDownloadSuccess, onDownloadFailure);

	}

    /// <summary>
    /// Uses PUT on the same "user/profile" path that GetUserProfile reaches with POST; the two
    /// calls differ in HTTP method and body.
    /// </summary>
    public override void UpdateGenderAndName (string gender, string nickname, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        JSONNode jsonBody = new JSONClass ();

        jsonBody ["token"] = Singleton<AccountManager>.instance.Token;
		jsonBody ["displayName"] = nickname;
		jsonBody["gender"] = gender;

        string GnNStringBody = jsonBody.ToString();
        networkManager.PutRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/profile", GnNStringBody, onDownloadSuccess, onDownloadFailure);
    }

	// Old level and stage list API
    public override void GetLevelAndStageList (Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        // Sends the token, the API language code and the runtime game-mode string (as product) to
        // "global/main".
        string lang = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI();

        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add ("token", Singleton<AccountManager>.instance.Token);
		parameters.Add ("lang", lang);
		parameters.Add ("product", GameConfig.GetRuntimeGameModeStringForAPI());

		networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "global/main", parameters, onDownloadSuccess, onDownloadFailure);

	}

	/// <summary>
	/// The body has the same shape as the logout and sync bodies, plus a product field. resultList
	/// is left out when there are no trials.
	/// </summary>
	public override void PostUserProgress(List<EntireTrial> entireTrialList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {


		JSONNode jsonBody = new JSONClass ();

		jsonBody ["token"] = Singleton<AccountManager>.instance.Token;

		jsonBody["product"] = GameConfig.GetRuntimeGameModeStringForAPI();

		if (entireTrialList != null && entireTrialList.Count > 0) {
			jsonBody ["resultList"] = ConstructSyncDataJSONArray (entireTrialList, true);
		}

		string bodyString = jsonBody.ToString ();

		networkManager.PostRequest (GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "global/userProgress", bodyString, null, onSuccess, onFailure);
	
	}

    // New level and stage list API
    public override void GetLevelList (Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        // Uses the same token, lang and product triple as GetLevelAndStageList, but posts it to
        // "question/level/list".
        string lang = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI();

        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add ("token", Singleton<AccountManager>.instance.Token);
        parameters.Add("lang", lang);
        parameters.Add("product", GameConfig.GetRuntimeGameModeStringForAPI());

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "question/level/list", parameters, onDownloadSuccess, onDownloadFailure);

    }

    public override void GetStageList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {

        string lang = Singleton<LanguageManager>.instance.GetCurrentLangCodeForAPI();

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // ChosenLevelId must be set on AccountManager before this call. It becomes text by
        // concatenation with string.Empty, so 4 is sent as "4".
        MonoBehaviour.print("levelid :: " + Singleton<AccountManager>.instance.ChosenLevelId);
        parameters.Add("token", Singleton<AccountManager>.instance.Token);
        parameters.Add("levelId", Singleton<AccountManager>.instance.ChosenLevelId + string.Empty);
        parameters.Add("lang", lang);
        parameters.Add("product", GameConfig.GetRuntimeGameModeStringForAPI());

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "question/stage/list", parameters, onDownloadSuccess, onDownloadFailure);

    }

    /// <summary>
    /// questionId is sent as text, so 17 becomes "17".
    /// </summary>
    public override void GetQuestionDetail (int questionId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add ("token", Singleton<AccountManager>.instance.Token);
		parameters.Add ("questionId", questionId + string.Empty);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "question/detail", parameters, onDownloadSuccess, onDownloadFailure);

	}

	/// <summary>
	/// Builds the fixed fields as JSON text, then joins trialsJson onto that text as a string
	/// instead of parsing it.
	/// </summary>
	public override void SendResultToServer(int questionId, string status, string trialsJson, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

        string langCode = string.Empty;

        // SimplifiedChinese maps to "sc", TraditionalChinese to "tc", and every other language to
        // "en".
        if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.SimplifiedChinese) {

            langCode = "sc";

        } else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.TraditionalChinese) {

            langCode = "tc";

        } else {

            langCode = "en";

        }

        JSONNode jsonBody = new JSONClass ();

        jsonBody ["token"] = Singleton<AccountManager>.instance.Token;

        jsonBody ["questionId"] = questionId + string.Empty;

        jsonBody ["status"] = status + string.Empty;

        jsonBody ["lang"] = langCode;

        // The difficulty key is written only when a non-empty value is given.
        if (!string.IsNullOrEmpty(difficulty)) {
            jsonBody ["difficulty"] = difficulty;
        }

        string bodyString = jsonBody.ToString();

        // Trim the trialsJson into "key": [,,,,]
        trialsJson = trialsJson.Substring(1);

        // Example: the body {"token":"t","status":"pass"} loses its closing brace and trialsJson
        // {"trials":[1,2]} loses its opening brace, giving
        // {"token":"t","status":"pass","trials":[1,2]}. trialsJson must therefore be object text
        // that starts with "{". An empty "{}" leaves a trailing comma, and a null value throws at
        // Substring.
        bodyString = bodyString.Remove(bodyString.Length - 1) + "," + trialsJson;

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/entireRoundAnswer", bodyString, null, onSuccess, onFailure);

    }

	public override void SendResultToServer(EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

        // Built with isSavedData false, so the body carries the current token and lang in place of
        // the stored userId and createdAt.
        JSONNode jsonBody = ConstructEntireTrialJSONNode(entireTrial, false);
        string entireTrialsBodyString = jsonBody.ToString();

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/entireRoundAnswer", entireTrialsBodyString, null, onSuccess, onFailure);
	}

    /// <summary>
    /// Not an override. It posts a collaboration round whose trials the caller has already gathered
    /// into one JSON node, to the same classroom endpoint as SendClassroomResultToServer.
    /// </summary>
    public void SendClassroomCollabResultToServer(string questionId, bool isCompleted, JSONNode arrayOfEntireTrialsJsonNode, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

        JSONNode jsonBody = ConstructClassroomCollabEntireTrialJSONNode(questionId, isCompleted, arrayOfEntireTrialsJsonNode);
        string arrayOfEntireTrialsBodyString = jsonBody.ToString();

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/result/entireRoundAnswer", arrayOfEntireTrialsBodyString, null, onSuccess, onFailure);
    }

    public override void SendClassroomResultToServer(EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

        // The classroom builder sends no token at all, only lang, questionId, status and the trial
        // keys.
        JSONNode jsonBody = ConstructClassroomEntireTrialJSONNode(entireTrial);
        string entireTrialsBodyString = jsonBody.ToString();

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/result/entireRoundAnswer", entireTrialsBodyString, null, onSuccess, onFailure);
    }

    public override void SyncDataToServer(List<EntireTrial> entireTrialList , Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {

        // Uploads stored offline trials. Each trial is built with isSavedData true, so it keeps
        // its own userId and createdAt and gets no lang.
        JSONNode jsonBody = new JSONClass();

        jsonBody["token"] = Singleton<AccountManager>.instance.Token;

        if (entireTrialList != null && entireTrialList.Count > 0) {

            jsonBody ["resultList"] = ConstructSyncDataJSONArray(entireTrialList,true);

        }


        string syncDataBodyString = jsonBody.ToString();

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/offlineData", syncDataBodyString, null, onSuccess, onFailure);
    }
   
	public override void UpdateResultDifficulty (int resultId, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

		Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add ("token", Singleton<AccountManager>.instance.Token);
		parameters.Add ("resultId", resultId + string.Empty);
		// difficulty + string.Empty turns a null difficulty into an empty string instead of a null
		// parameter value.
		parameters.Add ("difficulty", difficulty + string.Empty);

		networkManager.PostRequest (GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "result/updateDifficulty", parameters, onSuccess, onFailure);

	}

    public override void GetAllQuestions(string levelFilter, string stageFilter, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {

        // Sets the shared needAuthorizationHeader flag on GameDataCtx before posting. Nothing here
        // sets it back, and no token goes into the parameters.
        GameDataCtx.needAuthorizationHeader = true;

        string getAllQuestionsURL = GameDataConstant.APIBaseURL + "privateUse/getAllQuestions";

        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("levelId", levelFilter);
        parameters.Add("stageId", stageFilter);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, getAllQuestionsURL, parameters, onDownloadSuccess, onDownloadFailure);

    }

    public override void GetTeacherAssignedQuestions(string groupUniqueId,Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("token", Singleton<AccountManager>.instance.Token);
        // groupUniqueId is passed through as given, together with the session token.
        parameters.Add("groupUniqueId", groupUniqueId);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "collaboration/getGroupDetails", parameters, onDownloadSuccess, onDownloadFailure);

    }

    /// <summary>
    /// Declared with new, so it hides the base method instead of overriding it. It only forwards
    /// the same arguments to the base version, so a call through either type reaches the same code.
    /// </summary>
    public new void PostPLLog(PLLogAnalyticsDetails.LogType plLogType, string bodyString, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

        base.PostPLLog(plLogType, bodyString, onSuccess, onFailure);
    }

    public override void SendARBGResultToServer(List<ThunderGoQuestion> thunderGoQuestions, List<EntireTrial> entireTrials, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {

        // The body is the token plus a "questions" array in which each question carries the trials
        // that answered it.
        JSONNode jsonBody = new JSONClass();

        jsonBody["token"] = Singleton<AccountManager>.instance.Token;
        jsonBody["questions"] = ConstructARBGQuestionAndEntireTrialJSONArray(thunderGoQuestions, entireTrials);

        string questionsBodyString = jsonBody.ToString();

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/question", questionsBodyString, null, onSuccess, onFailure);



        return;
    }



    // Classroom

    public override void GetClassroomLevelAndChapterJson(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        // The wrapper delegates only guard against null. This lets callers pass null for either
        // callback without a null delegate being invoked.
        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        // No body is sent, so the lesson list is requested without a token or a language.
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/lesson/list", null, onDownloadSuccessAction, onDownloadFailureAction);

        return;
    }


    public override void GetClassroomMaterialListJson(int lessonId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        JSONNode jsonBody = new JSONClass();

        // lessonId is written as text, so 12 becomes "12". It is sent with the API language code.
        jsonBody["lessonId"] = lessonId.ToString();
        jsonBody["lang"] = Singleton<LanguageManager>.Instance.GetCurrentLangCodeForAPI();

        string bodyString = jsonBody.ToString();

        MonoBehaviour.print("~~~~body: " + bodyString);

        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/material/list", bodyString, null, onDownloadSuccessAction, onDownloadFailureAction);

    }

    public override void GetClassroomMaterialDetailJson(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        JSONNode jsonBody = new JSONClass();

        // The uuid is the only field in the body; no token or language is sent.
        jsonBody["uuid"] = uuid;

        string materialDetailBodyString = jsonBody.ToString();

        MonoBehaviour.print(materialDetailBodyString);

        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/material/detail", materialDetailBodyString, null, onDownloadSuccessAction, onDownloadFailureAction);

    }

    public override void SendUserCreatedMapToServer(int trapCount, int goodCrystalCount, JSONNode mapJson, JSONNode answerJson, string creatorName, string creatorEmail, Action<ServerResponse> onSuccess = null, Action<ErrorResponse> onFailure = null) {

        JSONNode jsonBody = new JSONClass();

        // The two counts are written as strings. mapJson and answerJson are assigned as JSON
        // nodes, so content and suggestedAnswer are sent as nested structures rather than as
        // quoted text.
        jsonBody["traps"] = trapCount.ToString();
        jsonBody["crystals"] = goodCrystalCount.ToString();
        jsonBody["content"] = mapJson;
        jsonBody["suggestedAnswer"] = answerJson;
        jsonBody["name"] = creatorName;
        jsonBody["email"] = creatorEmail;

        string bodyString = jsonBody.ToString();

        MonoBehaviour.print("~~~~body: " + bodyString);

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/creativeSpace/submitGeneratedMission", bodyString, null, onSuccess, onFailure);
    }

    public override void CallQRCodeAPI(string scannedString, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {



        JSONNode jsonBody = new JSONClass();
        jsonBody["content"] = scannedString;
        // The scanned text is sent unchanged under content, together with the session token.
        jsonBody["token"] = Singleton<AccountManager>.Instance.Token;

        string bodyString = jsonBody.ToString();

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/auth/scanCode", bodyString, null, onSuccess, onFailure);
    }


    public override void GetCreativeSpaceQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure, string pageUrl = "") {
        //  Get the URL for this request (this URL is given by the onDownloadSuccess of the last get level request, if it is empty or null then we use the default level list URL)
        string getQuestionListURL;

        // A non-empty pageUrl is used as the full request URL with no base prefix. Null or empty
        // falls back to the missionList endpoint under APIBaseURL.
        if (!string.IsNullOrEmpty(pageUrl)) {

            getQuestionListURL = pageUrl;

        } else {

            getQuestionListURL = GameDataConstant.APIBaseURL + "classroom/creativeSpace/missionList";

        }

        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        networkManager.GetRequest(GameDataConstant.ManagerType.Unknown, getQuestionListURL, null, onDownloadSuccessAction, onDownloadFailureAction);
    }

    public override void GetCreativeSpacePopularQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        // Fixed GET to popularMissionList, with no parameters and no token.
        string getQuestionListURL = GameDataConstant.APIBaseURL + "classroom/creativeSpace/popularMissionList";

        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        networkManager.GetRequest(GameDataConstant.ManagerType.Unknown, getQuestionListURL, null, onDownloadSuccessAction, onDownloadFailureAction);
    }

    public override void GetCreativeSpaceQuestionDetail(string uniqueId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        JSONNode jsonBody = new JSONClass();

        // The uniqueId is the only field in the body.
        jsonBody["uniqueId"] = uniqueId;

        string questionDetailBodyString = jsonBody.ToString();

        MonoBehaviour.print("~~~~body: " + questionDetailBodyString);

        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/creativeSpace/questionDetail", questionDetailBodyString, null, onDownloadSuccessAction, onDownloadFailureAction);
    }

    public override void SendCreativeSpaceQuestionResultToServer(string playerName, EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure) {
        //  Get the entire trial JSON ready
        JSONNode jsonBody = ConstructEntireTrialJSONNode(entireTrial, false, true, playerName);
        string entireTrialBodyString = jsonBody.ToString();

        MonoBehaviour.print("~~~~body: " + entireTrialBodyString);

        //  Ping the server
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/creativeSpace/submitMissionAnswer", entireTrialBodyString, null, onSuccess, onFailure);
    }

    public override void GetClassroomCollaborationQuestionDetail(int players, string difficulty, Action<LCMapDataInfo> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {


		// Unlike the other classroom calls, this one parses the response itself and gives the
		// caller an LCMapDataInfo instead of the raw ServerResponse.
		Dictionary<string,string> parameters = new Dictionary<string, string>();
		// players is sent as text, so 4 becomes "4".
		parameters.Add("players", string.Empty + players);
		parameters.Add("difficulty", difficulty);

		// Retry runs this same method again with the original arguments and callbacks, so each
		// failed attempt can raise a new popup.
		Action onRetryBtnClick = delegate {

			GetClassroomCollaborationQuestionDetail(players, difficulty, onDownloadSuccess, onDownloadFailure);
		};

		// On a transport failure the caller's failure callback runs first. The retry popup is then
		// shown whether or not a callback was given.
		Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

			if (onDownloadFailure != null) {

				onDownloadFailure(errorResp);
			}

			OnClassroomAPIGeneralNetworkErrorResponse(onRetryBtnClick);
		};


		Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

			// A response with success false reaches neither caller callback; only the retry popup
			// appears.
			if (serverResp.success) {

				// The serverResponseCode text is parsed as JSON, and the question data is read
				// from result.collaobrationQuestionDetail.
				JSONNode jsonNode = JSON.Parse(serverResp.serverResponseCode);



				LCMapDataInfo lcMapDataInfo = new LCMapDataInfo(jsonNode["result"]["collaobrationQuestionDetail"]);

				// When onDownloadSuccess is null the parsed data is dropped and no popup is shown.
				if (onDownloadSuccess != null) {

					if (lcMapDataInfo != null)
					{
						if (jsonNode["result"]["collaobrationQuestionDetail"]["questionUuid"] != null)
						{
							// The uuid is stored in GameDataCtx.CRCollabQuestionUuid before the
							// callback runs, so the callback can already read it. It is written
							// only when the lookup is not null.
							GameDataCtx.CRCollabQuestionUuid = jsonNode["result"]["collaobrationQuestionDetail"]["questionUuid"].Value;
						}
						onDownloadSuccess(lcMapDataInfo);
					}
					else
					{
						OnClassroomAPIGeneralNetworkErrorResponse(onRetryBtnClick);
					}
				}

			}
			else {

				OnClassroomAPIGeneralNetworkErrorResponse(onRetryBtnClick);

			}

		};

		networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/collaboration/questionDetail", parameters, onDownloadSuccessAction, onDownloadFailureAction);
    }


	/// <summary>
	/// Shows one alert built from the keys ERROR_MESSAGE and SERVER_CONNECTION_FAILED, with empty
	/// replacement arrays and a single RETRY button that runs the given action. With no action the
	/// button carries null.
	/// </summary>
	private void OnClassroomAPIGeneralNetworkErrorResponse(Action onConfirmBtnClickAction = null) {

		string desc = "ERROR_MESSAGE";
		string[] descReplacements = { };

		string btnLabel = "SERVER_CONNECTION_FAILED";
		string[] btnLabelReplacements = { };

		AlertPopupDetails details =  new AlertPopupDetails(desc, descReplacements, btnLabel, btnLabelReplacements, new List<AlertPopupButtonDetails> { new AlertPopupButtonDetails("RETRY", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, onConfirmBtnClickAction)}, null, null);

		GameUtil.CreateAlertPopupInstance(details);
	}

	public override void GetClassroomQuestionList(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

		JSONNode jsonBody = new JSONClass();

		// Sends only the material uuid, to "classroom/material/question".
		jsonBody["uuid"] = uuid;

		string bodyString = jsonBody.ToString();

		MonoBehaviour.print("~~~~body: " + bodyString);

		Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

			if (onDownloadSuccess != null) {

				onDownloadSuccess(serverResp);

			}
		};

		Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

			if (onDownloadFailure != null) {

				onDownloadFailure(errorResp);

			}
		};

		networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/material/question", bodyString, null, onDownloadSuccessAction, onDownloadFailureAction);
	}

    public override void GetClassroomQuestionDetail(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        JSONNode jsonBody = new JSONClass();
        // Same body shape as the material question list, posted to questionDetail.
        jsonBody["uuid"] = uuid;

        string bodyString = jsonBody.ToString();

        MonoBehaviour.print("~~~~body: " + bodyString);

        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "classroom/material/questionDetail", bodyString, null, onDownloadSuccessAction, onDownloadFailureAction);
    }

    public override void GetStudentGameReportList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {

        JSONNode jsonBody = new JSONClass();
        // The report list is asked for with the session token and the API language code.
        jsonBody["token"] = Singleton<AccountManager>.Instance.Token;
        jsonBody["lang"] = Singleton<LanguageManager>.Instance.GetCurrentLangCodeForAPI();

        string bodyString = jsonBody.ToString();

        Action<ServerResponse> onDownloadSuccessAction = delegate (ServerResponse serverResp) {

            if (onDownloadSuccess != null) {

                onDownloadSuccess(serverResp);

            }
        };

        Action<ErrorResponse> onDownloadFailureAction = delegate (ErrorResponse errorResp) {

            if (onDownloadFailure != null) {

                onDownloadFailure(errorResp);

            }
        };

        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, GameDataConstant.APIBaseURL + "user/report", bodyString, null, onDownloadSuccessAction, onDownloadFailureAction);
    }



        // ============== Server Connection (Standardized) Utility ==============

    private JSONArray ConstructSyncDataJSONArray(List<EntireTrial> entireTrialList, bool isSavedData) {
		// Returns null for a null or empty list. Every caller shown checks the count first, so
		// resultList is never set to null through this path.
		if (entireTrialList == null || entireTrialList.Count == 0)
			return null;

		List<string> entireTrialStringList = new List<string>();

		// Each trial is built and serialized, then the strings are joined and parsed back. For
		// example, two trials giving {"status":"a"} and {"status":"b"} become
		// [{"status":"a"},{"status":"b"}] and parse into a two-element JSONArray.
		foreach (EntireTrial et in entireTrialList)
		{
			JSONNode entireTrialBodyJSONNode = ConstructEntireTrialJSONNode(et, isSavedData);

			entireTrialStringList.Add(entireTrialBodyJSONNode.ToString());

		}

		string entireTrialsStringArrayOBJ = string.Join(",", entireTrialStringList.ToArray());

		entireTrialsStringArrayOBJ = "[" + entireTrialsStringArrayOBJ + "]";

		JSONArray jsonArray = JSONNode.Parse(entireTrialsStringArrayOBJ).AsArray;

		return jsonArray;
	}

    /// <summary>
    /// There are three layouts. Saved data carries userId and createdAt. Live data outside creative
    /// space carries token and lang. Creative-space data carries neither, only questionUniqueId and
    /// name. All three then get status, an optional difficulty and the trials_json keys.
    /// </summary>
    private JSONNode ConstructEntireTrialJSONNode(EntireTrial entireTrial, bool isSavedData, bool isCreativeSpace = false, string userName = "") {

        JSONNode jsonBody = new JSONClass();

        if (!isSavedData) {

            if (!isCreativeSpace) {

                jsonBody["token"] = Singleton<AccountManager>.instance.Token;
                string langCode = string.Empty;

                // Uses the same mapping as the classroom builders: "sc", "tc", "kr", and "en" for
                // any other language.
                if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.SimplifiedChinese) {

                    langCode = "sc";

                } else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.TraditionalChinese) {

                    langCode = "tc";

                } else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.Korean) {

                    langCode = "kr";

                } else {

                    langCode = "en";

                }

                jsonBody["lang"] = langCode;
            }

        } else {

            // user_id and timestamp come from the stored trial, so an offline record keeps its own
            // user and time rather than the current session's.
            jsonBody["userId"] = entireTrial.user_id.ToString();
            jsonBody["createdAt"] = entireTrial.timestamp.ToString();
        }

        //  If it is creative space, make additional adjustments
        if (!isCreativeSpace) {

            jsonBody["questionId"] = entireTrial.question_id;

        } else {
            jsonBody["questionUniqueId"] = entireTrial.question_id;
            jsonBody["name"] = userName;
        }

        jsonBody["status"] = entireTrial.status;

        if (!string.IsNullOrEmpty(entireTrial.difficulty)) {
            jsonBody["difficulty"] = entireTrial.difficulty;
        }

        // trials_json must parse as an object. Its keys are added to jsonBody at the top level
        // after status and difficulty, so {"trials":[...],"time":"30"} places "trials" and "time"
        // beside "status".
        JSONNode trialJSONBody = JSONNode.Parse(entireTrial.trials_json);

        foreach (KeyValuePair<string, JSONNode> kvp in trialJSONBody.AsObject) {

            jsonBody.Add(kvp.Key, kvp.Value);

        }

        return jsonBody;
    }

	
	private JSONNode ConstructClassroomCollabEntireTrialJSONNode(string questionId, bool isCompleted, JSONNode arrayOfEntireTrialsJsonNode) {

		JSONNode jsonBody = new JSONClass();
		string langCode = string.Empty;

		if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.SimplifiedChinese) {

			langCode = "sc";

		}
		else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.TraditionalChinese) {

			langCode = "tc";

		}
		else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.Korean) {

			langCode = "kr";

		}
		else {

			langCode = "en";

		}

		// The body carries lang but no token; the question id and trials come only from the
		// arguments.
		jsonBody["lang"] = langCode;
        jsonBody["questionId"] = questionId;
		// true gives "complete" and false gives "incomplete". trialsList is inserted unchanged.
		jsonBody["status"] = isCompleted?"complete":"incomplete";
		jsonBody["trialsList"] = arrayOfEntireTrialsJsonNode;

		return jsonBody;
	}

	private JSONNode ConstructClassroomEntireTrialJSONNode(EntireTrial entireTrial) {

		JSONNode jsonBody = new JSONClass();
		string langCode = string.Empty;

		if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.SimplifiedChinese)
		{

			langCode = "sc";

		}
		else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.TraditionalChinese)
		{

			langCode = "tc";

		}
		else if (Singleton<LanguageManager>.instance.Lang == LanguageManager.LangType.Korean)
		{

			langCode = "kr";

		}
		else
		{

			langCode = "en";

		}

		jsonBody["lang"] = langCode;
		// questionId comes from GameDataCtx.SelectedClassroomQuestionDetails.uuid, not from
		// entireTrial.question_id, so the selected classroom question must be set before this
		// call.
		jsonBody["questionId"] = GameDataCtx.SelectedClassroomQuestionDetails.uuid;
		jsonBody["status"] = entireTrial.status;

        // No difficulty is written here. Only the keys of the trials_json object follow status.
        JSONNode trialJSONBody = JSONNode.Parse(entireTrial.trials_json);

		foreach (KeyValuePair<string, JSONNode> kvp in trialJSONBody.AsObject)
		{

			jsonBody.Add(kvp.Key, kvp.Value);

		}

		return jsonBody;
	}

    private JSONArray ConstructARBGQuestionAndEntireTrialJSONArray(List<ThunderGoQuestion> thunderGoQuestions, List<EntireTrial> entireTrials) {

        // Returns null when there are no questions.
        if (thunderGoQuestions == null || thunderGoQuestions.Count <= 0 )
            return null;

        List<string> thunderGoQuestionStringList = new List<string>();

        foreach (ThunderGoQuestion thunderGoQuestion in thunderGoQuestions) {

            JSONNode questionJsonWithAnswerBody = new JSONClass();

            JSONNode questionJsonBody = new JSONClass();
            // question_Json is stored as serialized text under content, not as a nested object.
            // The timestamp goes in as text under create_at.
            questionJsonBody["content"] = thunderGoQuestion.question_Json.ToString();
            questionJsonBody["create_at"] = thunderGoQuestion.timestamp.ToString();

            questionJsonWithAnswerBody["question"] = questionJsonBody;

            //  Create answer JSON Array here
            List<string> entireTrialStringList = new List<string>();

            // Trials are matched to questions by parsing question_id as an int, so a non-numeric
            // id throws. For example, question ids 3 and 5 with trials for "3", "3" and "5" give
            // the first question two answer_trials and the second one; a question with no match
            // gets [].
            foreach (EntireTrial entireTrial in entireTrials) {

                if (int.Parse(entireTrial.question_id) == thunderGoQuestion.id) {
                    entireTrialStringList.Add(entireTrial.trials_json);
                }

            }

            // The raw trials_json strings are joined by commas, so each one must be valid JSON for
            // the parse that follows.
            string entireTrialsStringArrayOBJ = string.Join(",", entireTrialStringList.ToArray());

            entireTrialsStringArrayOBJ = "[" + entireTrialsStringArrayOBJ + "]";

            questionJsonWithAnswerBody["answer_trials"] = JSONNode.Parse(entireTrialsStringArrayOBJ).AsArray;

            thunderGoQuestionStringList.Add(questionJsonWithAnswerBody.ToString());

        }

        string thunderGoQuestionWithAnswerStringArrayOBJ = string.Join(",", thunderGoQuestionStringList.ToArray());

        print("~~~~  " + thunderGoQuestionWithAnswerStringArrayOBJ);

        thunderGoQuestionWithAnswerStringArrayOBJ = "[" + thunderGoQuestionWithAnswerStringArrayOBJ + "]";

        // Uses the same join-and-parse step as the trial arrays: each per-question object is
        // serialized, the strings are bracketed and the result is parsed back into one JSONArray.
        JSONArray jsonArray = JSONNode.Parse(thunderGoQuestionWithAnswerStringArrayOBJ).AsArray;

        return jsonArray;

    }


}
