/*
 * Turns in-game events into queued logs of one log type, stored locally, and uploads them in
 * batches. A subclass builds a log with CreateTrackerJSONRootNode and the Add…ToNode helpers, then
 * passes its string to AddLogAndCheckToSendLogsToServer. CheckAndSendLogsToServer takes a batch of
 * NotYetSent rows, marks them InProgress and posts them through SendLogsToServer. Success marks
 * the rows SentToServer and clears them; any failure sets them back to NotYetSent so a later call
 * retries them. The isSendingLogsToServer flag lets only one upload per instance run at a time.
 */
using System;
using System.Collections.Generic;
using Dallatix;
using Dallatix.Core;
using SimpleJSON;
using UnityEngine;

public abstract class PLLogAnalyticsBase<T> : Singleton<T> where T : LogableMonoBahaviour
{
    /// <summary>
    /// Set at the start of a send and cleared on every exit path and in both callbacks. If it were
    /// left true, every later send would stop at the guard.
    /// </summary>
    protected bool isSendingLogsToServer = false;

    /// <summary>
    /// Guards the read-select-mark sequence on the local store and the reset in Awake.
    /// </summary>
    protected object lockObj = new object();

    #region Constant

    // Pravate const string.
    private const string ContantListParamKey = "contentList";

    private const string UserIdParamKey = "userId";
    private const string ContentParamKey = "content";
    private const string TimestampParamKey = "timestamp";
    private const string LevelIdParamKey = "level_id";
    private const string StageIdParamKey = "stage_id";
    private const string QuestionIdParamKey = "question_id";

    #endregion Constant

    #region Override Function/Properties

    // Abstract function mark for define the subclass.
    protected abstract PLLogAnalyticsDetails.LogType GetLogType();

    #endregion Override Function/Properties

    #region Unity Function

    private void Awake()
    {
        lock (lockObj)
        {
            // Runs at load, before this instance starts any send. It calls ResetInProgressPLLogs
            // for this log type; sending later picks only rows returned by
            // GetNotYetSentPLLogIdList.
            print($"Reset Log : PLLogType = {GetLogType().ToString()}");
            APICallHandler.Instance.ResetInProgressPLLogs(GetLogType());
        }
    }

    #endregion Unity Function

    #region Launch Log And Send To Server

    /// <summary>
    /// Save the PLLog to local DB. 
    /// </summary>
    /// <param name="logString">String of log.</param>
    protected void AddLogAndCheckToSendLogsToServer(string logString)
    {
        // The new row starts as NotYetSent, so the send below can count it toward the batch size.
        APICallHandler.Instance.AddPLLog(GetLogType(), logString, APICallHandler.SendToServerStatus.NotYetSent);

        CheckAndSendLogsToServer();
    }

    /// <summary>
    /// 1. Check if there is logs in DB.
    /// 2. Check the count of the logs for the threshold that for launching the API.
    /// 3. Create JSON string for posting.
    /// 4. Post to server.
    /// 5. Mark the outcome to local DB.
    ///
    /// If there is problem in the step 2 to 5:
    ///     Do not delete the logs from local DB.
    ///
    /// </summary>
    public void CheckAndSendLogsToServer(bool isNeedToCheckMinBatch = true)
    {
        // Make sure not more than one Api calling at a time.
        if (isSendingLogsToServer)
        {
            print("Already sending logs to server. Wait for next time.");
            return;
        }

        // Example for MicroBehaviour with 45 pending rows: 45 ≥ 10 passes the minimum, 45 > 30
        // trims the batch to the first 30 and sets the follow-up flag. After success, the
        // recursive call finds 15 rows, which passes the minimum of 10, so they are sent too. If
        // only 8 remained, the minimum check would stop there.
        var logType = GetLogType();

        isSendingLogsToServer = true;

        List<int> idList = new List<int>();
        List<string> logJsonStrList = new List<string>();
        bool isNeedToSendNextBatch = false;

        lock (lockObj)
        {
            // <--- Lock start
            idList = APICallHandler.Instance.GetNotYetSentPLLogIdList(logType);
            // Every early return clears the flag first, or no later send could start.
            if (idList == null || idList.Count == 0)
            {
                isSendingLogsToServer = false;
                return;
            }
            else if (isNeedToCheckMinBatch && idList.Count < PLLogAnalyticsDetails.APIMinBatchSizeDict[logType])
            {
                isSendingLogsToServer = false;
                return;
            }
            else if (idList.Count > PLLogAnalyticsDetails.APIMaxBatchSizeDict[logType])
            {
                idList = idList.GetRange(0, PLLogAnalyticsDetails.APIMaxBatchSizeDict[logType]);
                isNeedToSendNextBatch = true;
            }

            // Fetch the log JSON strings by IDs.
            logJsonStrList = APICallHandler.Instance.GetPLLogContentJSONStrList(logType, idList);

            // Mark the server status is "in progress"
            APICallHandler.Instance.UpdatePLLogsStatus(logType, idList, APICallHandler.SendToServerStatus.InProgress);

            // Lock end ---!
        }

        // The rows are already InProgress at this point. This return leaves them in that state and
        // only releases the flag.
        if (logJsonStrList == null || logJsonStrList.Count == 0)
        {
            Debug.LogWarning("No matched contents are found.");
            isSendingLogsToServer = false;
            return;
        }

        List<JSONNode> trackerJSONNodeList = new List<JSONNode>();

        foreach (var trackerJsonStr in logJsonStrList)
        {
            // Each stored string is parsed back into a node so it can be placed into the
            // contentList array.
            trackerJSONNodeList.Add(JSON.Parse(trackerJsonStr));
        }

        #region SendLogsToServer

        Action onSuccess = () =>
        {
            print($"Succes to sent {logType.ToString()} to server.");
            APICallHandler.Instance.UpdatePLLogsStatus(logType, idList, APICallHandler.SendToServerStatus.SentToServer);

            APICallHandler.Instance.ClearSentPLLogs(logType);
            print($"Succes to clear sent {logType.ToString()} logs.");

            // The flag is cleared before the follow-up call; otherwise that call would stop at the
            // guard. After a failure no follow-up batch is attempted.
            isSendingLogsToServer = false;

            if (isNeedToSendNextBatch)
            {
                CheckAndSendLogsToServer(isNeedToCheckMinBatch);
            }
        };

        Action onFailure = () =>
        {
            Debug.LogWarning($"Fail to sent  {logType.ToString()} log to server.");
            // Rolling the rows back to NotYetSent keeps them in the local store for the next call.
            APICallHandler.Instance.UpdatePLLogsStatus(logType, idList, APICallHandler.SendToServerStatus.NotYetSent);
            Debug.LogWarning($"Rolled back the {logType.ToString()} logs to \"NotYetSent\"");
            isSendingLogsToServer = false;
        };

        SendLogsToServer(trackerJSONNodeList, onSuccess, onFailure);

        #endregion SendLogsToServer
    }

    private void SendLogsToServer(List<JSONNode> trackerJSONNodeList, Action onSuccess, Action onFailure)
    {
        var body = ConstructAPIBody(trackerJSONNodeList);

        // An empty body goes through onFailure, so the rows are rolled back rather than left
        // InProgress.
        if (body == null || body == string.Empty)
        {
            Debug.LogWarning($"Empty body string. Return fail.");
            onFailure?.Invoke();
            return;
        }

        Action<ServerResponse> onSuccessAPIResponse = serverResponse =>
        {
            // A response counts as success only when its code text is present and parses to JSON
            // whose "success" is true. A missing code, a false value or the error callback all
            // lead to onFailure.
            if (serverResponse.serverResponseCode != null)
            {
                var serverCodeRaw = serverResponse.serverResponseCode;
                var serverCodeNode = JSON.Parse(serverCodeRaw);

                var isSuccess = serverCodeNode["success"].AsBool;

                if (isSuccess)
                {
                    print("API success.");
                    onSuccess?.Invoke();
                }
                else
                {
                    print("API failed. serverResponse.serverResponseCode = " + serverResponse.serverResponseCode);
                    onFailure?.Invoke();
                }
            }
            else
            {
                print("API failed. serverResponse.serverResponseCode == null");
                onFailure?.Invoke();
            }
        };

        Action<ErrorResponse> onErrorAPIResponse = errorResponse =>
        {
            print($"Server error : {errorResponse.message}");
            onFailure?.Invoke();
        };

        print(body);

        APICallHandler.Instance.PostPLLog(GetLogType(), body, onSuccessAPIResponse, onErrorAPIResponse);
    }

    /// <summary>
    /// Create api body string.
    /// Back to root to add "contentList" array and combine the objects.
    ///
    /// JSON Root -> contentList
    ///                 |- JSONNode
    ///                 |- JSONNode
    ///                 |- JSONNode
    ///                 |- JSONNode
    /// </summary>
    /// <param name="trackerJSONNodeList">List of content nodes for "contentList".</param>
    /// <returns>Created body string.</returns>
    private string ConstructAPIBody(List<JSONNode> trackerJSONNodeList)
    {
        // Example: two nodes give {"contentList":[node0,node1]}; an empty list gives an empty
        // string, which the caller treats as failure.
        if (trackerJSONNodeList == null || trackerJSONNodeList.Count == 0)
        {
            return string.Empty;
        }

        var trackerRootNode = new JSONClass();

        for (var i = 0; i < trackerJSONNodeList.Count; i++)
        {
            // Assigning by index under a key that does not exist yet makes SimpleJSON create the
            // contentList array on the first assignment.
            trackerRootNode[ContantListParamKey][i] = trackerJSONNodeList[i];
        }

        return trackerRootNode.ToString();
    }

    #endregion Log And Send To Server

    #region UtilityForSendLogToServer

    // Top node is the root JSONClass. It is "{ ... }"
    // We call this node as JSON Root.
    // Call this after init the root.
    protected JSONNode CreateTrackerJSONRootNode(bool isNeedInGameDetailsLog)
    {
        // Gives the shape {"userId":…, "content":{"timestamp":…}}. Subclasses reach the inner
        // object through GetContentNodeFromRootNode to add their own fields.
        var trackerRootNode = new JSONClass();

        trackerRootNode[UserIdParamKey].AsInt = AccountManager.Instance.UserId;

        var contentRootNode = new JSONClass();
        AddCurrentTimestampToNode(contentRootNode);

        if (isNeedInGameDetailsLog)
        {
            // As coded, level_id comes from ChosenLevelId, stage_id from ChosenChapterId and
            // question_id from ChosenStageId.
            AddLevelIdToNode(contentRootNode, AccountManager.Instance.ChosenLevelId);
            AddStageIdToNode(contentRootNode, AccountManager.Instance.ChosenChapterId);
            AddQuestionIdToNode(contentRootNode, AccountManager.Instance.ChosenStageId);
        }

        trackerRootNode.Add(ContentParamKey, contentRootNode);

        return trackerRootNode;
    }

    protected void AddCurrentTimestampToNode(JSONNode jsonNode)
    {
        // Local DateTime.Now is converted by GameUtil and stored as a string, not as a number.
        jsonNode[TimestampParamKey] = GameUtil.ConvertDateTimeToTimestampMillisecondLong(DateTime.Now).ToString();
    }

    protected void AddLevelIdToNode(JSONNode jsonNode, int levelId)
    {
        jsonNode[LevelIdParamKey].AsInt = levelId;
    }

    protected void AddStageIdToNode(JSONNode jsonNode, int stageId)
    {
        jsonNode[StageIdParamKey].AsInt = stageId;
    }

    protected void AddQuestionIdToNode(JSONNode jsonNode, int questionId)
    {
        jsonNode[QuestionIdParamKey].AsInt = questionId;
    }

    protected JSONNode GetContentNodeFromRootNode(JSONNode rootNode)
    {
        return rootNode[ContentParamKey];
    }

    #endregion UtilityForSendLogToServer
}
