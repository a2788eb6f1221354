/*
 * Routes every server request (login, levels, questions, classroom material, results, reports,
 * creative-space maps, analytics) through one converter component chosen by game mode, and keeps
 * local SQLite records for offline sending. Init must run before any forwarding call, because each
 * call dereferences the converter it sets. The record helpers share the game database, fetched
 * lazily by the sqlDB property; only the PL log helpers use the separate database returned by
 * PLLog. Trial logs, ThunderGo questions and PL logs each carry an is_sent_to_server flag that
 * moves from 0 (not sent) to 2 (in progress) to 1 (sent). Rows left at 2 are reset to 0, and rows
 * at 1 are deleted by the matching Clear method.
 */
using System.Collections.Generic;
using Dallatix.Core;
using UnityEngine;
using SimpleJSON;
using System;
using System.Data;
using Dallatix.Database;

/// <summary>
/// Holds a single converter, set once by Init, and a lock object for ThunderGo question ids; the
/// SQL helpers below build their statements by string concatenation or through DBCommonManager
/// builders.
/// </summary>
public class APICallHandler : Singleton<APICallHandler>
{
	/// <summary>
	/// Backing field for the sqlDB property; it stays null until the first database helper runs.
	/// </summary>
	SqliteDatabase SqlDB;

    /// <summary>
    /// Set once by Init and never replaced; every forwarding method below calls through it, so it
    /// must be non-null before any of them run.
    /// </summary>
    APICallRequestConverterBase apiConverter;

    // Asset Checksum

    const string AssetChecksumTableName = "asset_checksum";

    // Entire Trial log

    const string EntireTrialDetailsTableName = "entire_trial_log";

    // ARBG Entire Trial log

    const string ARBGThunderGoQuestionTableName = "thundergo_question";

    /// <summary>
    /// Trial rows here link to thundergo_question through their question_id column, which holds the
    /// question row id rather than a row id of this table.
    /// </summary>
    const string ARBGThunderGoEntireTrialDetailsTableName = "thundergo_entire_trial_log";

    // others
    public const string StageImagesChecksumType = "StageImages";
    /// <summary>
    /// Each of these constants is written to the asset_type column; LevelDetails and
    /// QuestionsByStage also store a second key in additional_info (the program type or the stage
    /// id text).
    /// </summary>
    public const string LevelDetailsChecksumType = "LevelDetails";
    public const string QuestionsByStageChecksumType = "QuestionsByStage";

    #region ARBG Checksum
    /// <summary>
    /// Written as 0 or 1 into thundergo_question.is_question_solved.
    /// </summary>
    public enum GameProgessStatus
    {
        NotYetSolved = 0,
        Solved = 1,
    }

    /// <summary>
    /// Written as 0, 1 or 2 into is_sent_to_server in every log table; the literal 0, 1 and 2 in
    /// the SQL below stand for these same three states.
    /// </summary>
    public enum SendToServerStatus
    {
        NotYetSent = 0,
        SentToServer = 1,
        InProgress = 2, // e.g. sending this log to server.
    }
    #endregion
    /// <summary>
    /// Held while the next ThunderGo question id is read and that row is inserted, so that two
    /// callers in this process cannot read the same max id and insert duplicate ids.
    /// </summary>
    object ARBGQuestionIdLockObj = new object();

    object ARBGSendResultLockObj = new object();

    public APICallHandler() : base() { }

    /// <summary>
    /// Picks the converter from the game mode: LearningCenter, Classroom and MERS share the LC
    /// converter, and JSA gets its own.
    /// </summary>
    public void Init(GameConfigEnum.GameMode gameMode) {
        if (apiConverter != null) {
            // Once a converter exists, later Init calls do nothing, even with a different mode, so
            // the first mode passed in stays in effect.
            return; // Each scene only need to init once...
        }

        // Init Apiconverter if need
        if (gameMode == GameConfigEnum.GameMode.LearningCenter || gameMode == GameConfigEnum.GameMode.Classroom || gameMode == GameConfigEnum.GameMode.MERS) {
            // The converter is attached as a component to this singleton's own GameObject, so it
            // exists exactly as long as that object does.
            apiConverter = gameObject.AddComponent<LCAPICallRequestConverter>();
        } else if (gameMode == GameConfigEnum.GameMode.JSA) {
            apiConverter = gameObject.AddComponent<JSAAPICallRequestConverter>();
        }
    }

    /// <summary>
    /// Fetches the GameDB handle from DBCommonManager on first use and caches it in SqlDB for every
    /// later query.
    /// </summary>
    protected SqliteDatabase sqlDB {
        get {
            if (SqlDB == null) {
                SqlDB = DBCommonManager.GetSqlDB(DBEnum.DBType.GameDB);
            }
            return SqlDB;
        }
    }



    #region LC APIs

    /// <summary>
    /// Like every server method in these regions, this passes its arguments and both callbacks
    /// unchanged to the converter. Results arrive only through onDownloadSuccess or
    /// onDownloadFailure, never as a return value.
    /// </summary>
    public void VersionCheck(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.VersionCheck(onDownloadSuccess, onDownloadFailure);
    }

    public void GetLevelFromServerDevelopment(string level, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetLevelFromServerDevelopment(level, onDownloadSuccess, onDownloadFailure);
    }

    public void GetAllLevels(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetAllLevels(onDownloadSuccess, onDownloadFailure);
    }

    public void UserLogin(string username, string password, string loginType, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.UserLogin(username, password, loginType, onDownloadSuccess, onDownloadFailure);
    }
    public void EdmodoUserLogin(string accessToken, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.EdmodoUserLogin(accessToken, onSuccess, onFailure);
    }

    public void GoogleLogin(string authCode, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.GoogleLogin(authCode, onSuccess, onFailure);
    }

    /// <summary>
    /// The trial list goes with the logout request, so results not yet sent can go to the server in
    /// the same call.
    /// </summary>
    public void UserLogout(List<EntireTrial> entireTrialList, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.UserLogout(entireTrialList, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Guest Login
    /// </summary>
    public void GuestLogin(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GuestLogin(onDownloadSuccess, onDownloadFailure);
    }

    public void GetUserProfile(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetUserProfile(onDownloadSuccess, onDownloadFailure);
    }

    public void UpdateGenderAndName(string gender, string nickname, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.UpdateGenderAndName(gender, nickname, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Get All Stage Json with gold target info
    ///
    /// Use it to update StageMap.json and DB level_info, stage_info
    ///
    /// if in development mode
    /// use LocalStageMap.json and don't call this
    /// if offline, don't call this, use local stage list
    /// </summary>
    public void GetLevelAndStageList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetLevelAndStageList(onDownloadSuccess, onDownloadFailure);
    }

    public void PostUserProgress(List<EntireTrial> entireTrialList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.PostUserProgress(entireTrialList, onSuccess, onFailure);
    }

    public void GetLevelList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetLevelList(onDownloadSuccess, onDownloadFailure);
    }

    public void GetStageList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetStageList(onDownloadSuccess, onDownloadFailure);
    }

    public void GetQuestionDetail(int questionId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetQuestionDetail(questionId, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// This overload takes the result fields one by one; the overload below takes them bundled in
    /// an EntireTrial.
    /// </summary>
    public void SendResultToServer(int questionId, string status, string trialsJson, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.SendResultToServer(questionId, status, trialsJson, difficulty, onSuccess, onFailure);
    }

    public void SendResultToServer(EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.SendResultToServer(entireTrial, onSuccess, onFailure);
    }

    public void SendClassroomResultToServer(EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.SendClassroomResultToServer(entireTrial, onSuccess, onFailure);
    }

    /// <summary>
    /// Casts to the LC converter, so this needs Init to have run with LearningCenter or Classroom
    /// mode; with the JSA converter the cast throws InvalidCastException.
    /// </summary>
    public void SendClassroomCollabResultToServer(string questionId, bool isCompleted, JSONNode arrayOfEntireTrialsJsonNode, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        ((LCAPICallRequestConverter)apiConverter).SendClassroomCollabResultToServer(questionId, isCompleted, arrayOfEntireTrialsJsonNode, onSuccess, onFailure);
    }

    /// <summary>
    /// The same id list selects two things: thundergo_question rows by their id, and
    /// thundergo_entire_trial_log rows by question_id. So each question goes out together with its
    /// own trials; for example, ids [4, 5] send question rows 4 and 5 and every trial whose
    /// question_id is 4 or 5.
    /// </summary>
    public void SendARBGResultToServer(List<int> toSendIdList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.SendARBGResultToServer(GetARBGNotYetSendThunderGoQuestions(toSendIdList), GetARBGNotYetSendEntireTrials(toSendIdList), onSuccess, onFailure);
    }

    public void SyncDataToServer(List<EntireTrial> entireTrialList, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.SyncDataToServer(entireTrialList, onSuccess, onFailure);
    }

    public void UpdateResultDifficulty(int resultId, string difficulty, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.UpdateResultDifficulty(resultId, difficulty, onSuccess, onFailure);
    }

    public void GetAllQuestions(string levelFilter, string stageFilter, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetAllQuestions(levelFilter, stageFilter, onDownloadSuccess, onDownloadFailure);
    }

    public void GetTeacherAssignedQuestions(string groupUniqueId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetTeacherAssignedQuestions(groupUniqueId, onDownloadSuccess, onDownloadFailure);
    }

    public void CallQRCodeAPI(string scannedString, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.CallQRCodeAPI(scannedString, onSuccess, onFailure);
    }

    /// <summary>
    /// Returns every stagemap row whose question_id equals the stageId argument. An empty Rows
    /// collection means no checksum is stored yet.
    /// </summary>
    public List<DataRow> GetChecksumByQuestionId(int stageId)
    {
        print("AccountManager.instance.ChosenStageId :: " + stageId);
        string query = "SELECT id, question_id, checksum from stagemap where question_id = '" + stageId + "'";
        DataTable dt = sqlDB.ExecuteQuery(query);
        return dt.Rows;
    }

    public void UpdateBookDownloaded(int id, bool downloadBool)
    {
        // The bool is turned into text by concatenation, so the column receives the text 'True' or
        // 'False', not 1 or 0.
        string query = "Update books SET is_downloaded = '" + downloadBool + "' where id = '" + id + "'";
        sqlDB.ExecuteQuery(query);
    }

    public void InsertChecksum(int question_id, string checksum)
    {
        // A null checksum is stored as an empty string, and each single quote is doubled so the
        // value stays inside one SQL string literal; for example, ab'c is written as 'ab''c'.
        string query = "INSERT INTO stagemap (question_id, checksum) VALUES ('" + question_id + "', '" + (checksum ?? "").Replace("'", "''") + "')";
        sqlDB.ExecuteQuery(query);
    }

    public void UpdateChecksumById(int question_id, string checksum)
    {
        // Changes the checksum on every stagemap row with this question_id; if no such row exists,
        // nothing is changed and no row is created.
        string query = "Update stagemap Set checksum = '" + (checksum ?? "").Replace("'", "''") + "' where question_id = '" + question_id + "'";
        sqlDB.ExecuteQuery(query);
    }

    /// <summary>
    /// GetStageImageByRelativePath;
    /// </summary>
    public void GetStageImageByRelativePath(string imageRelativePath, LanguageManager.LangType langType, System.Action<Sprite> onFinished)
    {
        apiConverter.GetStageImageByRelativePath(imageRelativePath, langType, onFinished);
    }

    /// <summary>
    /// GetLevelDetailsJSONByProgramType;
    /// </summary>
    public void GetLevelDetailsJSONByProgramType(LCEnum.ProgramType programType, System.Action<LCLevelDetailsCollection> onFinished)
    {
        apiConverter.GetLevelDetailsJSONByProgramType(programType, onFinished);
    }
    #endregion



    #region Classroom

    public void GetClassroomLevelAndChapterJson(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetClassroomLevelAndChapterJson(onDownloadSuccess, onDownloadFailure);
    }

    public void GetClassroomMaterialListJson(int lessonId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetClassroomMaterialListJson(lessonId, onDownloadSuccess, onDownloadFailure);
    }

    public void GetClassroomMaterialDetailJson(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetClassroomMaterialDetailJson(uuid, onDownloadSuccess, onDownloadFailure);
    }

    #endregion

    #region FlyMan Creative Space

    public void SendUserCreatedMapToServer(int trapCount, int goodCrystalCount, JSONNode mapJson, JSONNode answerJson, string creatorName, string creatorEmail, Action<ServerResponse> onSuccess = null, Action<ErrorResponse> onFailure = null)
    {
        apiConverter.SendUserCreatedMapToServer(trapCount, goodCrystalCount, mapJson, answerJson, creatorName, creatorEmail, onSuccess, onFailure);
    }

    public void GetCreativeSpaceQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure, string pagUrl = "")
    {
        apiConverter.GetCreativeSpaceQuestionList(onDownloadSuccess, onDownloadFailure, pagUrl);
    }

    public void GetCreativeSpacePopularQuestionList(Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetCreativeSpacePopularQuestionList(onDownloadSuccess, onDownloadFailure);
    }

    public void GetCreativeSpaceQuestionDetail(string uniqueId, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetCreativeSpaceQuestionDetail(uniqueId, onDownloadSuccess, onDownloadFailure);
    }

    public void SendCreativeSpaceQuestionResultToServer(string playerName, EntireTrial entireTrial, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.SendCreativeSpaceQuestionResultToServer(playerName, entireTrial, onSuccess, onFailure);
    }

    public void GetClassroomCollaborationQuestionDetail(int players, string difficulty, System.Action<LCMapDataInfo> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetClassroomCollaborationQuestionDetail(players, difficulty, onDownloadSuccess, onDownloadFailure);
    }

    public void GetClassroomQuestionList(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetClassroomQuestionList(uuid, onDownloadSuccess, onDownloadFailure);
    }

    public void GetClassroomQuestionDetail(string uuid, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        apiConverter.GetClassroomQuestionDetail(uuid, onDownloadSuccess, onDownloadFailure);
    }
    #endregion

    #region Student Report

    /// <summary>
    /// Casts to the LC converter like SendClassroomCollabResultToServer, so it needs Init to have
    /// run with an LC mode.
    /// </summary>
    public void GetStudentGameReportList(Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        ((LCAPICallRequestConverter)apiConverter).GetStudentGameReportList(onSuccess, onFailure);
    }
    #endregion

    #region PL Log

    /// <summary>
    /// Maps a log type to its table through PLLogDBTableNameDict; a type missing from that
    /// dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    private string GetPLLogDBTableName(PLLogAnalyticsDetails.LogType plLogType)
    {
        return PLLogAnalyticsDetails.PLLogDBTableNameDict[plLogType];
    }

    public void AddPLLog(PLLogAnalyticsDetails.LogType plLogType, string content, SendToServerStatus status)
    {
        string tableName = GetPLLogDBTableName(plLogType);
        // Content is quoted with doubled single quotes, and a null content becomes an empty
        // string; the status enum is written as its number 0, 1 or 2.
        string sql = "INSERT INTO " + tableName + " (content_json, is_sent_to_server) VALUES ('" + (content ?? "").Replace("'", "''") + "', " + (int)status + ");";

        SqliteDatabase plLogDB = PLLog.Instance.GetPLLogDB();
        plLogDB.ExecuteNonQuery(sql);
    }

    /// <summary>
    /// Update Is sent to server to provided <c>updateToStatus</c>
    /// </summary>
    public void UpdatePLLogsStatus(PLLogAnalyticsDetails.LogType plLogType, List<int> idList, SendToServerStatus updateToStatus)
    {
        // Returns early on an empty list, because building the IN clause from zero ids would give
        // "()", which SQLite rejects.
        if (idList == null || idList.Count == 0)
        {
            print("No logs need to be updated status. Return.");
            return;
        }

        // Builds an IN list from the ids; for example, [3, 7, 9] gives "(3,7," after the loop,
        // then "(3,7,9" after the trailing comma is cut, then "(3,7,9)".
        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        // After the empty-list guard above, at least one id was added, so the string always ends
        // with a comma here.
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        string tableName = GetPLLogDBTableName(plLogType);
        string sql = "UPDATE " + tableName + " SET is_sent_to_server = " + (int)updateToStatus + " WHERE id in " + whereClause + ";";

        SqliteDatabase plLogDB = PLLog.Instance.GetPLLogDB();
        plLogDB.ExecuteNonQuery(sql);
    }

    public List<int> GetNotYetSentPLLogIdList(PLLogAnalyticsDetails.LogType plLogType)
    {
        string tableName = GetPLLogDBTableName(plLogType);
        // Selects only rows at 0 (NotYetSent); rows at 2 stay hidden until ResetInProgressPLLogs
        // moves them back to 0.
        string sql = "SELECT id FROM " + tableName + " WHERE is_sent_to_server = " + 0 + ";";

        SqliteDatabase plLogDB = PLLog.Instance.GetPLLogDB();
        DataTable notYetSentPLLogDT = plLogDB.ExecuteQuery(sql);

        List<int> idList = new List<int>();
        if (notYetSentPLLogDT != null && notYetSentPLLogDT.Rows != null && notYetSentPLLogDT.Rows.Count != 0)
        {
            foreach (DataRow row in notYetSentPLLogDT.Rows)
            {
                // Each id is read as text and parsed, so it does not depend on which numeric type
                // the driver returns for the column.
                idList.Add(int.Parse(row["id"].ToString()));
            }
        }

        print("No of not yet sent "+ tableName +" log : " + idList.Count);

        return idList;
    }

    /// <summary>
    /// Returns content_json strings in the order the query yields them, which need not match the
    /// order of idList. Ids with no matching row are skipped without any error.
    /// </summary>
    public List<string> GetPLLogContentJSONStrList(PLLogAnalyticsDetails.LogType plLogType, List<int> idList)
    {
        List<string> contentJSONStrList = new List<string>();
        if (idList == null || idList.Count == 0)
        {
            print("No id is provided for where clause.");
            return contentJSONStrList;
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        string tableName = GetPLLogDBTableName(plLogType);
        string sql = "SELECT content_json FROM " + tableName + " WHERE id in " + whereClause + ";";

        SqliteDatabase plLogDB = PLLog.Instance.GetPLLogDB();
        DataTable notYetSentPLLogDT = plLogDB.ExecuteQuery(sql);

        // A null table, null rows or no match all give an empty list rather than null.
        if (notYetSentPLLogDT == null || notYetSentPLLogDT.Rows == null || notYetSentPLLogDT.Rows.Count == 0)
        {
            return contentJSONStrList;
        }
        else
        {
            foreach (DataRow row in notYetSentPLLogDT.Rows)
            {
                contentJSONStrList.Add(row["content_json"].ToString());
            }
        }
        return contentJSONStrList;
    }

    public void ClearSentPLLogs(PLLogAnalyticsDetails.LogType plLogType)
    {
        string tableName = GetPLLogDBTableName(plLogType);
        // Deletes only rows at 1 (SentToServer); rows still at 0 or 2 are kept.
        string sql = "DELETE FROM " + tableName + " WHERE is_sent_to_server = " + 1 + ";";

        SqliteDatabase plLogDB = PLLog.Instance.GetPLLogDB();
        plLogDB.ExecuteNonQuery(sql);
    }

    public void ResetInProgressPLLogs(PLLogAnalyticsDetails.LogType plLogType)
    {
        string tableName = GetPLLogDBTableName(plLogType);
        // Moves rows stuck at 2 (InProgress) back to 0, so the next GetNotYetSentPLLogIdList picks
        // them up again.
        string sql = "UPDATE " + tableName + " SET is_sent_to_server = " + 0 + " WHERE is_sent_to_server = " + 2 + ";";

        SqliteDatabase plLogDB = PLLog.Instance.GetPLLogDB();
        plLogDB.ExecuteNonQuery(sql);
    }

    public void PostPLLog(PLLogAnalyticsDetails.LogType plLogType, string bodyString, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        apiConverter.PostPLLog(plLogType, bodyString, onSuccess, onFailure);
    }
    #endregion

    #region Asset Checksum

    /// <summary>
    /// Works as an upsert: a lookup by the same key decides between insert and update. For example,
    /// LevelDetails with additionalInfo "X" updates the (LevelDetails, X) row if it exists and
    /// inserts one otherwise.
    /// </summary>
    public void AddOrUpdateAssetChecksum(string assetType, string checksum, string additionalInfo = null)
    {
        string foundChecksum = GetAssetChecksum(assetType, additionalInfo);
        if (foundChecksum == null)
        {
            AddAssetChecksum(assetType, checksum, additionalInfo);
        }
        else
        {
            UpdateAssetChecksum(assetType, checksum, additionalInfo);
        }

        print("Updated asset checksum : assetType = " + assetType + ", additionalInfo = " + additionalInfo + ", checksum = " + checksum);
    }

    /// <summary>
    /// If Not found, return null;
    /// </summary>
    public string GetAssetChecksum(string assetType, string additionalInfo = null)
    {
        Dictionary<string, string> wheresDict = new Dictionary<string, string>();
        wheresDict.Add("asset_type", assetType);
        // With a null additionalInfo, the filter is only on asset_type, so any row of that type
        // matches, whatever its additional_info holds.
        if (additionalInfo != null)
        {
            wheresDict.Add("additional_info", additionalInfo);
        }
        string sql = DBCommonManager.ConstructSimpleSelectAllStatement(AssetChecksumTableName, wheresDict);
        DataTable dt = sqlDB.ExecuteQuery(sql);

        // When several rows match, only the first row's checksum is returned.
        if (dt.Rows.Count == 0)
        {
            return null; // NOT Found
        }
        else
        {
            return dt.Rows[0]["checksum"].ToString();
        }
    }

    /// <summary>
    /// When additionalInfo is null, the additional_info column is not written by this insert.
    /// </summary>
    private void AddAssetChecksum(string assetType, string checksum, string additionalInfo = null)
    {
        Dictionary<string, string> insertsDict = new Dictionary<string, string>();
        insertsDict.Add("asset_type", assetType);
        insertsDict.Add("checksum", checksum);
        if (additionalInfo != null)
        {
            insertsDict.Add("additional_info", additionalInfo);
        }

        string sql = DBCommonManager.ConstructSimpleInsertStatement(AssetChecksumTableName, insertsDict);
        sqlDB.ExecuteNonQuery(sql);
    }

    private void UpdateAssetChecksum(string assetType, string checksum, string additionalInfo = null)
    {
        Dictionary<string, string> updatesDict = new Dictionary<string, string>();
        Dictionary<string, string> wheresDict = new Dictionary<string, string>();
        updatesDict.Add("checksum", checksum);
        wheresDict.Add("asset_type", assetType);
        // Matches on the same keys as GetAssetChecksum, so the update hits the row that the lookup
        // found; with a null additionalInfo, every row of that asset type is updated.
        if (additionalInfo != null)
        {
            wheresDict.Add("additional_info", additionalInfo);
        }

        string sql = DBCommonManager.ConstructSimpleUpdateStatement(AssetChecksumTableName, updatesDict, stringWhereClauseDict: wheresDict);
        sqlDB.ExecuteNonQuery(sql);
    }

    public string GetStageImagesChecksum()
    {
        return GetAssetChecksum(StageImagesChecksumType);
    }

    public void AddOrUpdateStageImagesChecksum(string checksum)
    {
        AddOrUpdateAssetChecksum(StageImagesChecksumType, checksum);
    }

    /// <summary>
    /// The program type becomes the additional_info key, so each program type keeps its own
    /// LevelDetails checksum.
    /// </summary>
    public void AddOrUpdateLevelDetailsChecksum(string programType, string checksum)
    {
        AddOrUpdateAssetChecksum(LevelDetailsChecksumType, checksum, programType);
    }

    /// <summary>
    /// The stage id text becomes the additional_info key, giving one QuestionsByStage checksum per
    /// stage.
    /// </summary>
    public void AddOrUpdateQuestionsByStageChecksum(string stageIdString, string checksum)
    {
        AddOrUpdateAssetChecksum(QuestionsByStageChecksumType, checksum, stageIdString);
    }

    #endregion

    #region Normal Send To Server

    /// <summary>
    /// String and integer columns are collected in separate dictionaries, so the builder can quote
    /// the strings and leave the numbers bare.
    /// </summary>
    public void AddEntireTrialLog(EntireTrial entireTrial)
    {
        Dictionary<string, string> insertsDict = new Dictionary<string, string>();
        Dictionary<string, int> insertsDictNum = new Dictionary<string, int>();

        insertsDictNum.Add("user_id", entireTrial.user_id);
        int questionId;
        // A question_id that parses as an int is stored as a number and any other id as text; for
        // example, "42" becomes 42 and "abc" becomes 'abc'.
        bool isParsable = int.TryParse(entireTrial.question_id, out questionId);
        if (isParsable)
        {
            insertsDictNum.Add("question_id", questionId);
        }
        else
        {
            insertsDict.Add("question_id", entireTrial.question_id);
        }
        insertsDict.Add("status", entireTrial.status);
        insertsDict.Add("trials_json", entireTrial.trials_json);
        insertsDict.Add("difficulty", entireTrial.difficulty);
        // The timestamp is stored as the text of its ToString value, not as a number column.
        insertsDict.Add("timestamp", entireTrial.timestamp.ToString());
        // The entry's own send status is written as it stands, so callers decide whether a new row
        // starts at 0 or at 1.
        insertsDictNum.Add("is_sent_to_server", entireTrial.is_sent_to_server);

        string sql = DBCommonManager.ConstructSimpleInsertStatement(EntireTrialDetailsTableName, insertsDict, insertsDictNum);

        sqlDB.ExecuteNonQuery(sql);
    }

    /// <summary>
    /// Sets the send status on entire_trial_log rows by id; for example, [3, 7, 9] with InProgress
    /// gives "... SET is_sent_to_server = 2 WHERE id in (3,7,9);".
    /// </summary>
    public void UpdateEntireTrialLogsStatus(List<int> idList, SendToServerStatus updateToStatus)
    {
        if (idList == null || idList.Count == 0)
        {
            print("No logs need to be updated status. Return.");
            return;
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        string sql = "UPDATE entire_trial_log SET is_sent_to_server = " + (int)updateToStatus + " WHERE id in " + whereClause + ";";

        sqlDB.ExecuteNonQuery(sql);
    }

    /// <summary>
    /// Lists ids of rows at 0 (NotYetSent) only; rows at 2 are left out until
    /// ResetInProgressEntireTrialLogs moves them back to 0.
    /// </summary>
    public List<int> GetNotYetSentEntireTrialLogIdList()
    {
        string sql = "SELECT id FROM entire_trial_log WHERE is_sent_to_server = " + 0 + ";";
        DataTable notYetSentEntireTrialLogDT = sqlDB.ExecuteQuery(sql);

        List<int> idList = new List<int>();
        if (notYetSentEntireTrialLogDT != null && notYetSentEntireTrialLogDT.Rows != null && notYetSentEntireTrialLogDT.Rows.Count != 0)
        {
            foreach (DataRow row in notYetSentEntireTrialLogDT.Rows)
            {
                idList.Add(int.Parse(row["id"].ToString()));
            }
        }

        print("No of not yet sent entire trial log : " + idList.Count);

        return idList;
    }

    /// <summary>
    /// Loads full rows for the given ids and maps their columns onto EntireTrial fields through
    /// GameUtil.ConvertToClass. An empty id list or no matching row returns an empty list, never
    /// null.
    /// </summary>
    public List<EntireTrial> GetEntireTrialLogList(List<int> idList)
    {
        if (idList == null || idList.Count == 0)
        {
            print("No id is provided for where clause.");
            return new List<EntireTrial>();
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        string sql = "SELECT * FROM entire_trial_log WHERE id in " + whereClause + ";";

        DataTable entireTrialLogDT = sqlDB.ExecuteQuery(sql);

        if (entireTrialLogDT == null || entireTrialLogDT.Rows == null || entireTrialLogDT.Rows.Count == 0)
        {
            return new List<EntireTrial>();
        }
        return GameUtil.ConvertToClass<EntireTrial>(entireTrialLogDT.Rows);
    }

    public void ClearSentEntireTrialLogs()
    {
        // Deletes only rows at 1 (SentToServer).
        string sql = "DELETE FROM entire_trial_log WHERE is_sent_to_server = " + 1 + ";";

        sqlDB.ExecuteNonQuery(sql);
    }

    public void ClearAllEntireTrialLogs()
    {
        // Deletes every row, whatever its send status, including rows still at 0 that were never
        // sent.
        string sql = "DELETE FROM entire_trial_log;";

        sqlDB.ExecuteNonQuery(sql);
    }

    public void ResetInProgressEntireTrialLogs()
    {
        // Moves rows stuck at 2 back to 0, so they are listed as not yet sent again.
        string sql = "UPDATE entire_trial_log SET is_sent_to_server = " + 0 + " WHERE is_sent_to_server = " + 2 + ";";

        sqlDB.ExecuteNonQuery(sql);
    }

    #endregion

    #region ARBG Entire Trial

    /// <summary>
    /// Picks its own id as the current max id plus one, inserts the row as not sent and not solved,
    /// and returns that id so the caller can link later trials or status updates to it.
    /// </summary>
    public int AddARBGThunderGoQuestionJson(JSONNode questionJson)
    {
        Dictionary<string, string> insertsDictStr = new Dictionary<string, string>();
        Dictionary<string, int> insertsDictNum = new Dictionary<string, int>();
        lock (ARBGQuestionIdLockObj)
        {
            // Get the Id
            DataTable lastInsertRowDT = sqlDB.ExecuteQuery("SELECT coalesce(max(id), 0) from " + ARBGThunderGoQuestionTableName);
            // The value is read back by its column name, which is the text of the select
            // expression, so the key string must match the query text exactly. An empty table
            // gives coalesce 0, so the first id is 1; if the max id is 4, the new id is 5.
            int lastInsertRow = int.Parse(lastInsertRowDT.Rows[0]["coalesce(max(id), 0)"].ToString()) + 1;
            print("Last insert Row Id: " + lastInsertRow);
            insertsDictNum.Add("id", lastInsertRow);
            insertsDictNum.Add("user_id", AccountManager.Instance.UserId);
            insertsDictStr.Add("question_json", questionJson.ToString());
            // Stored as the numeric timestamp of the current local time, written as text.
            insertsDictStr.Add("timestamp", GameUtil.ConvertDateTimeToTimestampLong(DateTime.Now).ToString());
            insertsDictNum.Add("is_sent_to_server", 0);
            insertsDictNum.Add("is_question_solved", 0);
            string sql = DBCommonManager.ConstructSimpleInsertStatement(ARBGThunderGoQuestionTableName, insertsDictStr, insertsDictNum);

            sqlDB.ExecuteNonQuery(sql);
            return lastInsertRow;
        }
    }

    /// <summary>
    /// Sets is_sent_to_server on the question rows given by id; an empty or null list changes
    /// nothing.
    /// </summary>
    public void UpdateARBGQuestionIsSentToServer(List<int> idList, SendToServerStatus status)
    {
        if (idList == null || idList.Count <= 0)
        {
            print("No id is provided for where clause.");
            return;
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        string sql = "UPDATE thundergo_question SET is_sent_to_server = " + (int)status + " WHERE id in " + whereClause + ";";
        sqlDB.ExecuteNonQuery(sql);
    }

    /// <summary>
    /// Sets is_question_solved on the question rows given by id, with the same IN-list construction
    /// as above.
    /// </summary>
    public void UpdateARBGQuestionIsSolved(List<int> idList, GameProgessStatus status)
    {
        if (idList == null || idList.Count <= 0)
        {
            print("No id is provided for where clause.");
            return;
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        string sql = "UPDATE thundergo_question SET is_question_solved = " + (int)status + " WHERE id in " + whereClause + ";";

        sqlDB.ExecuteNonQuery(sql);
    }

    public void ForceSetAllARBGQuestionIsSolved()
    {
        // Has no WHERE clause, so every question row is marked solved, sent or not.
        string sql = "UPDATE thundergo_question SET is_question_solved = " + (int)GameProgessStatus.Solved + ";";

        sqlDB.ExecuteNonQuery(sql);
    }

    /// <summary>
    /// Despite the name, the query filters only by id, not by send status, so it returns the given
    /// rows whatever their flags hold.
    /// </summary>
    public List<ThunderGoQuestion> GetARBGNotYetSendThunderGoQuestions(List<int> idList)
    {
        if (idList == null || idList.Count == 0)
        {
            print("No id is provided for where clause.");
            return new List<ThunderGoQuestion>();
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        string sql = "SELECT * FROM " + ARBGThunderGoQuestionTableName + " WHERE id in " + whereClause + ";";

        DataTable notYetSentQuestion = sqlDB.ExecuteQuery(sql);

        if (notYetSentQuestion == null || notYetSentQuestion.Rows == null || notYetSentQuestion.Rows.Count == 0)
        {
            return new List<ThunderGoQuestion>();
        }
        return GameUtil.ConvertToClass<ThunderGoQuestion>(notYetSentQuestion.Rows);
    }

    /// <summary>
    /// Reads the unsent rows and keeps only the ids whose is_question_solved is 1. The result is
    /// the id list that SendARBGResultToServer expects.
    /// </summary>
    public List<int> GetARBGNotYetSendButSolvedThunderGoQuestionIdList()
    {
        string sql = "SELECT * FROM " + ARBGThunderGoQuestionTableName + " WHERE is_sent_to_server = " + 0 + ";";
        DataTable notYetSentQuestion = sqlDB.ExecuteQuery(sql);

        List<int> idList = new List<int>();
        if (notYetSentQuestion != null && notYetSentQuestion.Rows != null && notYetSentQuestion.Rows.Count != 0)
        {
            foreach (DataRow row in notYetSentQuestion.Rows)
            {
                // Unsolved rows are skipped here, so they stay unsent until they are marked
                // solved.
                if (int.Parse(row["is_question_solved"].ToString()) == 1) // if question is solved
                {
                    idList.Add(int.Parse(row["id"].ToString()));
                }
            }
        }


        print("No of not yet sent ARBG thunder go question: " + idList.Count);

        return idList;
    }

    public void ClearSentARBGThunderGoQuestions()
    {
        // Deletes only question rows at 1 (SentToServer).
        string sql = "DELETE FROM thundergo_question WHERE is_sent_to_server = " + 1 + ";";

        sqlDB.ExecuteNonQuery(sql);
    }

    public void ClearARBGThunderGoQuestionsById(List<int> idList)
    {
        if (idList == null || idList.Count <= 0)
        {
            print("No id is provided for where clause.");
            return;
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        // Deletes the question rows by id; their trials in thundergo_entire_trial_log are left
        // alone and need ClearSentARBGEntireTrialLogsById with the same ids.
        string sql = "DELETE FROM " + ARBGThunderGoQuestionTableName + " WHERE id in " + whereClause + ";";
        sqlDB.ExecuteNonQuery(sql);
    }

    public void ClearAllARBGThunderGoQuestions()
    {
        // Deletes every question row, whatever its send or solved status.
        string sql = "DELETE FROM thundergo_question;";

        sqlDB.ExecuteNonQuery(sql);
    }

    public void ResetInProgressARBGThunderGoQuestions()
    {
        string sql = "UPDATE thundergo_question SET is_sent_to_server = " + 0 + " WHERE is_sent_to_server = " + 2 + ";";
        // The second statement runs after the first, so rows just reset from 2 to 0 are also
        // marked solved, along with any row that was already unsent.
        sql += "UPDATE thundergo_question SET is_question_solved = " + 1 + " WHERE is_sent_to_server = " + 0 + ";";

        // Both UPDATE statements are joined into one string and run together through
        // ExecuteScript.
        sqlDB.ExecuteScript(sql);
    }

    /// <summary>
    /// Mirrors AddEntireTrialLog for the ThunderGo trial table, but writes no difficulty and no
    /// is_sent_to_server value. Here question_id should hold the id returned by
    /// AddARBGThunderGoQuestionJson, because sending and clearing match trials on it.
    /// </summary>
    public void AddARBGEntireTrialLog(EntireTrial entireTrial)
    {
        Dictionary<string, string> insertsDict = new Dictionary<string, string>();
        Dictionary<string, int> insertsDictNum = new Dictionary<string, int>();

        insertsDictNum.Add("user_id", entireTrial.user_id);
        int questionId;
        bool isParsable = int.TryParse(entireTrial.question_id, out questionId);
        if (isParsable)
        {
            insertsDictNum.Add("question_id", questionId);
        }
        else
        {
            insertsDict.Add("question_id", entireTrial.question_id);
        }
        insertsDict.Add("status", entireTrial.status);
        insertsDict.Add("trials_json", entireTrial.trials_json);
        insertsDict.Add("timestamp", entireTrial.timestamp.ToString());

        string sql = DBCommonManager.ConstructSimpleInsertStatement(ARBGThunderGoEntireTrialDetailsTableName, insertsDict, insertsDictNum);

        sqlDB.ExecuteNonQuery(sql);
    }

    public void UpdateARBGEntireTrialIsSentToServer(SendToServerStatus status)
    {
        // Has no WHERE clause, so the status applies to every row in the trial table at once.
        string sql = "UPDATE thundergo_entire_trial_log SET is_sent_to_server = " + (int)status + ";";
        sqlDB.ExecuteNonQuery(sql);
    }

    public List<EntireTrial> GetARBGNotYetSendEntireTrials(List<int> idList)
    {
        if (idList == null || idList.Count == 0)
        {
            print("No id is provided for where clause.");
            return new List<EntireTrial>();
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        // Matches on question_id, not on the row id, so one question id can return several trial
        // rows; for example, [5] returns all trials logged for question row 5.
        string sql = "SELECT * FROM thundergo_entire_trial_log WHERE question_id in " + whereClause + ";";

        DataTable notYetSentQuestion = sqlDB.ExecuteQuery(sql);

        if (notYetSentQuestion == null || notYetSentQuestion.Rows == null || notYetSentQuestion.Rows.Count == 0)
        {
            return new List<EntireTrial>();
        }
        return GameUtil.ConvertToClass<EntireTrial>(notYetSentQuestion.Rows);
    }

    public void ClearSentARBGEntireTrialLogsById(List<int> idList)
    {
        if (idList == null || idList.Count <= 0)
        {
            print("No id is provided for where clause.");
            return;
        }

        string whereClause = "(";
        foreach (int id in idList)
        {
            whereClause += id + ",";
        }
        if (whereClause.EndsWith(","))
        {
            whereClause = whereClause.Substring(0, whereClause.Length - 1); // remove the last ","
        }
        whereClause += ")";

        // Deletes by question_id, so every trial of each listed question is removed together.
        string sql = "DELETE FROM thundergo_entire_trial_log WHERE question_id in " + whereClause + ";";
        sqlDB.ExecuteNonQuery(sql);
    }

    public void ClearAllARBGEntireTrialLogs()
    {
        // Deletes every ThunderGo trial row, whatever its status.
        string sql = "DELETE FROM thundergo_entire_trial_log;";

        sqlDB.ExecuteNonQuery(sql);
    }

    public void ResetInProgressARBGEntireTrialLogs()
    {
        // Moves trial rows stuck at 2 back to 0.
        string sql = "UPDATE thundergo_entire_trial_log SET is_sent_to_server = " + 0 + " WHERE is_sent_to_server = " + 2 + ";";

        sqlDB.ExecuteNonQuery(sql);
    }
    #endregion
}
