/*
 * Base of the per-backend request builders that APICallHandler forwards to: one method per server
 * call, each subclass building its own requests. Requests go through networkManager, which is
 * added to this object the first time it is used. PostPLLog sends a batch of analytics records to
 * the URL of its log type. Stage images and level details are read from local files unless a
 * subclass fetches them another way; the classroom collaboration question is only served by the
 * Learning Center backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleJSON;
using Dallatix.Core;

/// <summary>
/// Declares the contract every backend converter fulfils. Each abstract call takes its arguments
/// plus a success and a failure callback and answers only through those callbacks, so callers never
/// get a return value. The concrete members share one thing, the NetworkManager resolved lazily
/// from the same GameObject. Because the class is a MonoBehaviour, a converter has to be attached
/// as a component rather than created with new. The three virtual members call their callback
/// before they return, and a subclass may override them to fetch asynchronously instead.
/// </summary>
public abstract class APICallRequestConverterBase : MonoBehaviour
{
    /// <summary>
    /// Filled on the first access of networkManager. Unity's overloaded null check also treats a
    /// destroyed component as null, so a destroyed manager is looked up or added again on the next
    /// access.
    /// </summary>
    private NetworkManager cachedNetworkManager;

    /// <summary>
    /// Resolves the manager on demand, so a subclass can use networkManager from any method without
    /// setting it up first.
    /// </summary>
    protected NetworkManager networkManager
    {
        get
        {
            if (cachedNetworkManager == null)
            {
                // An existing NetworkManager on this GameObject is reused, so converters on the
                // same object share one instance.
                cachedNetworkManager = gameObject.GetComponent<NetworkManager>();
                if (cachedNetworkManager == null)
                {
                    // Added only when GetComponent found none, so this getter never stacks a
                    // second NetworkManager on the object.
                    cachedNetworkManager = gameObject.AddComponent<NetworkManager>();
                }
            }
            return cachedNetworkManager;
        }
    }

    public APICallRequestConverterBase() { }

    public abstract void VersionCheck(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetLevelFromServerDevelopment(string level, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetAllLevels(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void UserLogin(string username, string password, string loginType, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void EdmodoUserLogin(string accessToken, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void GoogleLogin(string authCode, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void UserLogout(List<EntireTrial> entireTrialList, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GuestLogin(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetUserProfile(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void UpdateGenderAndName(string gender, string nickname, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetLevelAndStageList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void PostUserProgress(List<EntireTrial> entireTrialList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void GetLevelList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetStageList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetQuestionDetail(int questionId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void SendResultToServer(int questionId, string status, string trialsJson, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    /// <summary>
    /// This overload takes a whole EntireTrial. The form above takes the question id, status,
    /// trials JSON and difficulty as separate arguments.
    /// </summary>
    public abstract void SendResultToServer(EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void SendClassroomResultToServer(EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void SyncDataToServer(List<EntireTrial> entireTrialList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void UpdateResultDifficulty(int resultId, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void GetAllQuestions(string levelFilter, string stageFilter, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetTeacherAssignedQuestions(string groupUniqueId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void SendARBGResultToServer(List<ThunderGoQuestion> thunderGoQuestions, List<EntireTrial> entireTrials, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void GetClassroomLevelAndChapterJson(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetClassroomMaterialListJson(int lessonId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetClassroomMaterialDetailJson(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    /// <summary>
    /// Both callbacks default to null, so an implementation has to cope with a caller that passes
    /// neither.
    /// </summary>
    public abstract void SendUserCreatedMapToServer(int trapCount, int goodCrystalCount, JSONNode mapJson, JSONNode answerJson, string creatorName, string creatorEmail, Action<ServerResponse> onSuccess = null, Action<ErrorResponse> onFailure = null);
    /// <summary>
    /// pageUrl comes after the callbacks because C# requires optional parameters to follow the
    /// required ones.
    /// </summary>
    public abstract void GetCreativeSpaceQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure, string pageUrl = "");
    public abstract void GetCreativeSpacePopularQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetCreativeSpaceQuestionDetail(string uniqueId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void SendCreativeSpaceQuestionResultToServer(string playerName, EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void CallQRCodeAPI(string scannedString, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure);
    public abstract void GetClassroomQuestionList(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetClassroomQuestionDetail(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);
    public abstract void GetStudentGameReportList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure);

    /// <summary>
    /// Posts the batch as a JSON body to the URL that PLLogAnalyticsDetails gives for the log type.
    /// </summary>
    public void PostPLLog(PLLogAnalyticsDetails.LogType plLogType, string bodyString, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        // Goes through the lazily resolved networkManager, so the first log posted can be what
        // adds the NetworkManager component. The bodyString is handed over as it is and is not
        // serialized here.
        networkManager.PostRequest(GameDataConstant.ManagerType.Unknown, PLLogAnalyticsDetails.GetAPIPostURL(plLogType), bodyString, null, onSuccess, onFailure);
    }

    /// <summary>
    /// Reads the image from the unzipped stage images of that language, then from English, then
    /// falls back to the default stage image.
    /// </summary>
    public virtual void GetStageImageByRelativePath(string imageRelativePath, LanguageManager.LangType langType, Action<Sprite> onFinished)
    {
        // Traditional Chinese maps to tc and Simplified Chinese to sc. Every other language,
        // English included, maps to en.
        string langFolder = langType == LanguageManager.LangType.TraditionalChinese ? "tc" : langType == LanguageManager.LangType.SimplifiedChinese ? "sc" : "en";
        // Paths are joined by plain concatenation, so imageRelativePath and defaultStageImagePopUp
        // need their own leading separator.
        string resourcesFolder = Application.persistentDataPath + "/Resources/";
        // Candidates are tried in order. For SimplifiedChinese with only the English copy on disk,
        // the first path under Resources/sc is missing, so Resources/en plus imageRelativePath is
        // used. For English the first two paths are the same file. The default image is looked up
        // in the requested language's folder, not in en.
        foreach (string path in new string[] { resourcesFolder + langFolder + imageRelativePath, resourcesFolder + "en" + imageRelativePath, resourcesFolder + langFolder + GameDataConstant.defaultStageImagePopUp })
        {
            if (File.Exists(path))
            {
                // The first file that exists ends the search. Whatever GetImageByPath returns for
                // it is passed on, and later paths are not tried.
                onFinished(GameUtil.Instance.GetImageByPath(path));
                return;
            }
        }
        // Null tells the caller that none of the three candidate files exists.
        onFinished(null);
    }

    /// <summary>
    /// Reads the program's level details from the local JSON folder; null when the file is missing.
    /// </summary>
    public virtual void GetLevelDetailsJSONByProgramType(LCEnum.ProgramType programType, Action<LCLevelDetailsCollection> onFinished)
    {
        // Explorer and HourOfCode each have their own file. Any other program type reads the
        // full-version file.
        string fileName = programType == LCEnum.ProgramType.Explorer ? GameDataConstant.LevelDetailsJSONFileName_Explorer
            : programType == LCEnum.ProgramType.HourOfCode ? GameDataConstant.LevelDetailsJSONFileName_HourOfCode
            : GameDataConstant.LevelDetailsJSONFileName_FullVersion;
        // Path.Combine joins the folder and file name with the platform separator. The callback
        // runs before this method returns.
        onFinished(GameUtil.GetClassFromLocalJSONFile<LCLevelDetailsCollection>(Path.Combine(GameDataConstant.LevelDetailsJSONFolderName, fileName)));
    }

    /// <summary>
    /// Only the Learning Center backend serves collaboration questions; elsewhere the request fails
    /// at once with status 404.
    /// </summary>
    public virtual void GetClassroomCollaborationQuestionDetail(int players, string difficulty, Action<LCMapDataInfo> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        // Reports the failure before returning, so onDownloadSuccess is never called here, and
        // players and difficulty are ignored. A null onDownloadFailure would throw a
        // NullReferenceException.
        ErrorResponse errorResponse = new ErrorResponse();
        errorResponse.statusCode = 404;
        errorResponse.message = "Not supported by this backend";
        onDownloadFailure(errorResponse);
    }
}
