/*
 * Holds the level, stage and question details for one course edition at a time, and the progress
 * of every stage and question for each edition. Details come either from a local JSON file read
 * synchronously (constructor and InitOrRefreshDetails) or from an asynchronous API callback
 * (InitOrRefreshDetails_WebGL), and both replace levelDetailsList wholesale. Progress enters
 * through UpdateStatus from a JSON levels array, or through ApplyCachedStatus from strings kept on
 * AccountManager. UpdateStatus and UpdateQuestionStatusAfterCompletedQuestion write their changes
 * back as delimited strings. Status methods take the edition explicitly, so status for all three
 * editions can be held while details of only one are loaded.
 */
using System.Collections.Generic;
using static LCEnum;
using SimpleJSON;
using UnityEngine;
using Dallatix.Core;
using System;
using System.IO;

public class LCLevelManager
{
    /// <summary>
    /// Maps each edition to its details file name inside the LevelDetails folder. For an edition
    /// missing here, the file-name lookups log a warning and yield null, so nothing is loaded for
    /// it.
    /// </summary>
    private static readonly Dictionary<ProgramType, string> LevelDetailsJSONFileNameByProgramTypeDict = new Dictionary<ProgramType, string>
    {
        {ProgramType.FullVersion, "levelstage_full_version.json"},
        {ProgramType.Explorer, "levelstage_explorer.json"},
        {ProgramType.HourOfCode, "levelstage_hour_of_code.json"}
    };

    /// <summary>
    /// Holds details of the loaded edition only. Each successful load clears it and adds the new
    /// levels, so the list instance returned by GetLevelDetailsList stays the same across reloads.
    /// </summary>
    private List<LCLevelDetails> levelDetailsList = new List<LCLevelDetails>();

    [System.Obsolete("Replaced by stageStatusDictByProgramType, which have reference with LC program type.")]
    private Dictionary<int, LCStageStatus> stageStatusDict = new Dictionary<int, LCStageStatus>();
    [System.Obsolete("Replaced by questionStatusDictByProgramType, which have reference with LC program type.")]
    private Dictionary<int, LCQuestionStatus> questionStatusDict = new Dictionary<int, LCQuestionStatus>();

    /// <summary>
    /// Stage status per edition, keyed by stage id. All three editions are present from
    /// construction, so the indexer used by the status methods works for them; any other edition
    /// throws KeyNotFoundException there.
    /// </summary>
    private Dictionary<ProgramType, Dictionary<int, LCStageStatus>> stageStatusDictByProgramType = new Dictionary<ProgramType, Dictionary<int, LCStageStatus>>
    {
        {ProgramType.Explorer, new Dictionary<int, LCStageStatus>()},
        {ProgramType.FullVersion, new Dictionary<int, LCStageStatus>()},
        {ProgramType.HourOfCode, new Dictionary<int, LCStageStatus>()}
    };

    /// <summary>
    /// Same layout as the stage map, for question status keyed by question id.
    /// </summary>
    private Dictionary<ProgramType, Dictionary<int, LCQuestionStatus>> questionStatusDictByProgramType = new Dictionary<ProgramType, Dictionary<int, LCQuestionStatus>>
    {
        {ProgramType.Explorer, new Dictionary<int, LCQuestionStatus>()},
        {ProgramType.FullVersion, new Dictionary<int, LCQuestionStatus>()},
        {ProgramType.HourOfCode, new Dictionary<int, LCQuestionStatus>()}
    };

    /// <summary>
    /// Set to true by a successful load and never set back to false here, so a later failed load
    /// leaves both the flag and the previous details in place.
    /// </summary>
    private bool hasLoadedDetails = false;
    /// <summary>
    /// Edition whose details are in levelDetailsList; the WebGL path compares it against the
    /// requested edition to detect a switch.
    /// </summary>
    private ProgramType loadedProgramType;

    /// <summary>
    /// Separates one record from the next in a saved status string, e.g. "12,1,3|13,0,0".
    /// </summary>
    private const string StatusPlayerPrefDelimiter = "|";
    /// <summary>
    /// Separates the fields within one record.
    /// </summary>
    private const string StatusPlayerPrefSubDelimiter = ",";

    /// <summary>
    /// Loads the edition's details synchronously from the local JSON file. When no collection is
    /// obtained, the manager starts with an empty detail list and hasLoadedDetails false.
    /// </summary>
    public LCLevelManager(ProgramType programType)
    {
        InitOrRefreshDetails(programType);

        if (GameManager.GetIsExplicitInitLevelDetails())
        {
        }
    }

    public bool GetHasLoadedDetails()
    {
        return hasLoadedDetails;
    }

    public ProgramType GetLoadedProgramType()
    {
        return loadedProgramType;
    }

    /// <summary>
    /// Requests the edition's details through APICallHandler and applies them only when the
    /// callback delivers a non-null collection. With null, nothing changes and
    /// actionAfterInitOrRefresh is not called. Unlike the local path, this one clears stored
    /// progress when the edition changes.
    /// </summary>
    public void InitOrRefreshDetails_WebGL(ProgramType programType, System.Action actionAfterInitOrRefresh = null)
    {
        if (!LevelDetailsJSONFileNameByProgramTypeDict.ContainsKey(programType))
        {
            Debug.LogWarning("The JSON file name of ProgramType = " + programType + " is not yet set. Return null.");
            return;
        }

        // Runs when the API answers and captures programType and actionAfterInitOrRefresh of this
        // call.
        System.Action<LCLevelDetailsCollection> onGetLevelDetailsJSON = (LCLevelDetailsCollection levelDetailsCollection) =>
        {
            if (levelDetailsCollection != null)
            {
                levelDetailsList.Clear();
                levelDetailsList.AddRange(levelDetailsCollection.levels);

                // When details of another edition were loaded before, the status of the edition
                // now being loaded is emptied, in memory and in the AccountManager strings, before
                // it becomes current.
                if (loadedProgramType != ProgramType.Undefined && programType != loadedProgramType)
                {
                    // Clear data if necessary.
                    ClearAllStatus(true, programType);
                }

                loadedProgramType = programType;
                hasLoadedDetails = true;

                // Runs only after loadedProgramType and hasLoadedDetails are updated, so the
                // callback sees the new edition as current.
                if (actionAfterInitOrRefresh != null)
                {
                    actionAfterInitOrRefresh.Invoke();
                }
            }
            return;
        };

        // The request is asynchronous, so this method returns before the details change.
        Singleton<APICallHandler>.Instance.GetLevelDetailsJSONByProgramType(programType, onGetLevelDetailsJSON);
    }

    /// <summary>
    /// Only raises hasLoadedDetails. A failed load keeps the flag and the previous details, and no
    /// stored status is cleared on an edition change.
    /// </summary>
    public void InitOrRefreshDetails(ProgramType programType)
    {
        bool loadedValidValue = LoadDetailsByJSONFile(programType);
        if (loadedValidValue && !hasLoadedDetails)
        {
            hasLoadedDetails = true;
        }
    }

    /// <summary>
    /// Returns true only when a collection was read, and loadedProgramType changes only then.
    /// </summary>
    private bool LoadDetailsByJSONFile(ProgramType programType)
    {
        string fileName = GetLevelDetailsJSONFileName(programType);
        if (fileName == null)
        {
            return false;
        }

        LCLevelDetailsCollection levelDetailsCollection = GameUtil.GetClassFromLocalJSONFile<LCLevelDetailsCollection>(fileName);
        if (levelDetailsCollection != null)
        {
            levelDetailsList.Clear();

            levelDetailsList.AddRange(levelDetailsCollection.levels);

            loadedProgramType = programType;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Empties the in-memory status of one edition. With clearPlayerPrefs, the stored strings are
    /// also set to null, which ApplyCachedStatus later treats as never saved.
    /// </summary>
    public void ClearAllStatus(bool clearPlayerPrefs, ProgramType programType)
    {
        if (stageStatusDictByProgramType.ContainsKey(programType))
        {
            stageStatusDictByProgramType[programType].Clear();
        }

        if (questionStatusDictByProgramType.ContainsKey(programType))
        {
            questionStatusDictByProgramType[programType].Clear();
        }

        if (clearPlayerPrefs)
        {
            ClearCurrentStatusPlayerPrefs(programType);
        }
    }

    /// <summary>
    /// Merges progress from a levels array into memory, then saves. The save runs even when
    /// levelsNode is null or empty, rewriting whatever status is in memory. Before a program is
    /// chosen (Undefined) there is no status to update.
    /// </summary>
    public void UpdateStatus(JSONArray levelsNode, ProgramType programType)
    {
        if (!stageStatusDictByProgramType.ContainsKey(programType))
        {
            Debug.LogWarning("UpdateStatus :: " + programType + " invalid. No status to update.");
            return;
        }

        if (levelsNode != null && levelsNode.Count > 0)
        {
            UpdateLevelsStatus(levelsNode, programType);
        }

        SaveCurrentStatusToPlayerPrefs(programType);
    }

    /// <summary>
    /// Return false to prevent copying progress.
    /// </summary>
    /// <returns></returns>
    public static bool CheckIsNeedToCopyStreamingAssets()
    {
        // Checks only the full version file: returns true when that file is absent from the
        // persistent path, whatever the state of the other editions' files.
        return !System.IO.File.Exists(GameUtil.GetLocalJSONFilePersistentPath(GetLevelDetailsJSONFileName(ProgramType.FullVersion)));
    }

    /// <summary>
    /// Empties the LevelDetails folder first, so files not in the bundled zip do not survive, then
    /// hands the copy to GameUtil, which reports through onFinished.
    /// </summary>
    public static void CopyFilesFromStreamingAssets(System.Action<bool> onFinished)
    {
        string copyToFullDirectoryPath = System.IO.Path.Combine(FrameworkConstant.LocalJSONFileFolderPath, GetJSONBaseFolderName());
        GameUtil.DeleteAllFilesInFolder(copyToFullDirectoryPath);

        Singleton<GameUtil>.Instance.CopyLocalFile(GameDataConstant.StreamingAssetsLevelDetailsJSONsZipPath, copyToFullDirectoryPath, true, onFinished);
    }

    private static string GetJSONBaseFolderName()
    {
        return "LevelDetails";
    }

    public static string GetJSONBaseFolderPath()
    {
        return System.IO.Path.Combine(FrameworkConstant.LocalJSONFileFolderPath, GetJSONBaseFolderName());
    }

    /// <summary>
    /// Returns a path relative to the local JSON folder; for example, FullVersion gives
    /// LevelDetails joined to levelstage_full_version.json with the platform's separator.
    /// </summary>
    private static string GetLevelDetailsJSONFileName(ProgramType programType)
    {
        if (!LevelDetailsJSONFileNameByProgramTypeDict.ContainsKey(programType))
        {
            Debug.LogWarning("The JSON file name of ProgramType = " + programType + " is not yet set. Return null.");
            return null;
        }
        return System.IO.Path.Combine(GetJSONBaseFolderName(), LevelDetailsJSONFileNameByProgramTypeDict[programType]);
    }

    /// <summary>
    /// Question map files live in the same LevelDetails folder. Returns null when the level, stage
    /// or question is not in the loaded details.
    /// </summary>
    public string GetQuestionMapDataJSONFileName(int levelId, int stageId, int questionId)
    {
        QuestionInLCStageDetails questionDetails = GetQuestionDetails(levelId, stageId, questionId);
        if (questionDetails == null)
        {
            return null;
        }

        return System.IO.Path.Combine(GetJSONBaseFolderName(), questionDetails.fileName);
    }

    public List<LCLevelDetails> GetLevelDetailsList()
    {
        return levelDetailsList;
    }

    /// <summary>
    /// Linear search in which the first level with a matching id wins; returns null when there is
    /// none.
    /// </summary>
    public LCLevelDetails GetLevelDetails(int levelId)
    {
        if (levelDetailsList == null)
        {
            return null;
        }

        foreach (LCLevelDetails levelDetails in levelDetailsList)
        {
            if (levelDetails.id == levelId)
            {
                return levelDetails;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns -1 when no level has that order; if several share an order, the first in list order
    /// wins.
    /// </summary>
    public int GetLevelIdByOrder(int order)
    {
        foreach (LCLevelDetails levelDetails in GetLevelDetailsList())
        {
            if (levelDetails.order == order)
            {
                return levelDetails.id;
            }
        }

        return -1;
    }

    public int GetLevelOrderById(int levelId)
    {
        LCLevelDetails levelDetails = GetLevelDetails(levelId);
        if (levelDetails == null)
        {
            return -1;
        }

        return levelDetails.order;
    }

    /// <summary>
    /// Expects each level node to carry a stages array; null level entries are skipped.
    /// </summary>
    private void UpdateLevelsStatus(JSONArray levelsNode, ProgramType programType)
    {
        foreach (JSONNode levelNode in levelsNode)
        {
            if (levelNode != null)
            {
                JSONArray stagesNode = levelNode["stages"].AsArray;
                UpdateStagesStatus(stagesNode, programType);
            }
        }
    }

    /// <summary>
    /// Each stage node supplies id, unlocked and collectedStars through SimpleJSON's AsInt and
    /// AsBool. Its nested questions array is handled right after the stage itself.
    /// </summary>
    private void UpdateStagesStatus(JSONArray stagesNode, ProgramType programType)
    {
        foreach (JSONNode stageNode in stagesNode)
        {
            if (stageNode != null)
            {
                SetStageStatus(stageNode["id"].AsInt, stageNode["unlocked"].AsBool, stageNode["collectedStars"].AsInt, programType);

                JSONArray questionsNode = stageNode["questions"].AsArray;
                UpdateQuestionsStatus(questionsNode, programType);
            }
        }
    }

    /// <summary>
    /// Returns the level's own stages list rather than a copy, so changes to it affect the loaded
    /// details.
    /// </summary>
    public List<LCStageDetails> GetStageDetailsList(int levelId)
    {
        if (levelDetailsList == null)
        {
            return null;
        }

        foreach (LCLevelDetails levelDetails in levelDetailsList)
        {
            if (levelDetails.id == levelId)
            {
                return levelDetails.stages;
            }
        }

        return null;
    }

    public LCStageDetails GetStageDetails(int levelId, int stageId)
    {
        LCLevelDetails levelDetails = GetLevelDetails(levelId);
        if (levelDetails == null)
        {
            return null;
        }

        return levelDetails.GetStageDetails(stageId);
    }

    /// <summary>
    /// For an unknown stage, creates, stores and returns a locked, zero-star entry. Merely reading
    /// status therefore adds entries that the next save will persist.
    /// </summary>
    public LCStageStatus GetStageStatus(int stageId, ProgramType programType)
    {
        if (!stageStatusDictByProgramType[programType].ContainsKey(stageId))
        {
            Debug.Log("Stage status with stageId = " + stageId + " is not yet added to stageStatusDict. Add default StageStatus.");
            LCStageStatus defaultStageStatus = new LCStageStatus(stageId);
            stageStatusDictByProgramType[programType].Add(stageId, defaultStageStatus);

            return defaultStageStatus;
        }

        return stageStatusDictByProgramType[programType][stageId];
    }

    /// <summary>
    /// Updates existing entries in place rather than replacing them, so LCStageStatus objects
    /// already handed out by GetStageStatus see the new values.
    /// </summary>
    private void SetStageStatus(int stageId, bool isUnlocked, int collectedStars, ProgramType programType)
    {
        if (!stageStatusDictByProgramType[programType].ContainsKey(stageId))
        {
            LCStageStatus stageStatus = new LCStageStatus(stageId, isUnlocked, collectedStars);
            stageStatusDictByProgramType[programType].Add(stageId, stageStatus);
        }
        else
        {
            stageStatusDictByProgramType[programType][stageId].UpdateIsUnlocked(isUnlocked);
            stageStatusDictByProgramType[programType][stageId].UpdateCollectedStars(collectedStars);
        }
    }

    /// <summary>
    /// Question nodes supply the next-active flag, completion and stars through the keys
    /// nextActiveLevel, completed and userStarsCollected.
    /// </summary>
    private void UpdateQuestionsStatus(JSONArray questionsNode, ProgramType programType)
    {
        foreach (JSONNode questionNode in questionsNode)
        {
            if (questionNode != null)
            {
                SetQuestionStatus(questionNode["id"].AsInt, questionNode["nextActiveLevel"].AsBool, questionNode["completed"].AsBool, questionNode["userStarsCollected"].AsInt, programType);
            }
        }
    }

    /// <summary>
    /// Works like GetStageStatus: an unknown id gets a stored default entry that is not next
    /// active, not completed and has zero stars.
    /// </summary>
    public LCQuestionStatus GetQuestionStatus(int questionId, ProgramType programType)
    {
        if (!questionStatusDictByProgramType[programType].ContainsKey(questionId))
        {
            Debug.Log("Question status with questionId = " + questionId + " is not yet added to questionStatusDict. Add default QuestionStatus.");
            LCQuestionStatus defaultQuestionStatus = new LCQuestionStatus(questionId);
            questionStatusDictByProgramType[programType].Add(questionId, defaultQuestionStatus);

            return defaultQuestionStatus;
        }

        return questionStatusDictByProgramType[programType][questionId];
    }

    /// <summary>
    /// Updates in place for the same reason as SetStageStatus.
    /// </summary>
    private void SetQuestionStatus(int questionId, bool isNextActiveLevel, bool isCompleted, int collectedStars, ProgramType programType)
    {
        if (!questionStatusDictByProgramType[programType].ContainsKey(questionId))
        {
            LCQuestionStatus questionStatus = new LCQuestionStatus(questionId, isNextActiveLevel, isCompleted, collectedStars);
            questionStatusDictByProgramType[programType].Add(questionId, questionStatus);
        }
        else
        {
            questionStatusDictByProgramType[programType][questionId].UpdateIsNextActiveLevel(isNextActiveLevel);
            questionStatusDictByProgramType[programType][questionId].UpdateIsCompleted(isCompleted);
            questionStatusDictByProgramType[programType][questionId].UpdateCollectedStars(collectedStars);
        }
    }

    /// <summary>
    /// Marks a question completed and keeps its best star count. When this question held the
    /// next-active flag, passes the flag to the following question of the stage, then saves.
    /// </summary>
    public void UpdateQuestionStatusAfterCompletedQuestion(int levelId, int stageId, int questionId, int collectedStars, ProgramType programType)
    {
        LCQuestionStatus questionStatus;

        if (!questionStatusDictByProgramType[programType].ContainsKey(questionId))
        {
            Debug.Log("Question status with questionId = " + questionId + " is not yet added to questionStatusDict. Add QuestionStatus.");
            // A question seen for the first time is stored as already next active, so the block
            // below hands the flag on to the next question.
            questionStatus = new LCQuestionStatus(questionId, true, true, collectedStars);
            questionStatusDictByProgramType[programType].Add(questionId, questionStatus);
        }
        else
        {
            questionStatus = questionStatusDictByProgramType[programType][questionId];
            // Stars never decrease: a previous 3 with a new 1 keeps 3, while a previous 1 with a
            // new 2 stores 2.
            int maxCollectedStars = Mathf.Max(questionStatus.collectedStars, collectedStars);
            questionStatus.UpdateCollectedStars(maxCollectedStars);
            questionStatus.UpdateIsCompleted(true);
        }

        if (questionStatus.isNextActiveLevel)
        {
            // The next question comes from the stage's own details; when the stage is not in the
            // loaded details, the flag stays on this question.
            LCStageDetails stageDetails = GetStageDetails(levelId, stageId);
            QuestionInLCStageDetails nextQuestionDetails = null;
            if (stageDetails != null)
            {
                questionStatus.UpdateIsNextActiveLevel(false);
                nextQuestionDetails = stageDetails.GetNextQuestionByCurrentId(questionId);
            }

            // When no next question is returned, the flag is cleared without being passed on.
            if (nextQuestionDetails != null)
            {
                // GetQuestionStatus creates the next question's entry if needed, so the flag is
                // kept even for a question never seen before.
                LCQuestionStatus nextQuestionStatus = GetQuestionStatus(nextQuestionDetails.id, programType);
                nextQuestionStatus.UpdateIsNextActiveLevel(true);
            }
        }

        SaveCurrentStatusToPlayerPrefs(programType);
    }

    public QuestionInLCStageDetails GetQuestionDetails(int levelId, int stageId, int questionId)
    {
        LCStageDetails stageDetails = GetStageDetails(levelId, stageId);
        if (stageDetails == null)
        {
            return null;
        }

        return stageDetails.GetQuestionById(questionId);
    }

    /// <summary>
    /// Turns each map of the edition into one string of records joined by "|" and stores it on the
    /// AccountManager property for that edition; for example, stages 12 (unlocked, 3 stars) and 13
    /// (locked) give "12,1,3|13,0,0". Record order follows dictionary enumeration. An empty map
    /// writes nothing, leaving the earlier stored string unchanged.
    /// </summary>
    private void SaveCurrentStatusToPlayerPrefs(ProgramType programType)
    {
        List<string> statusList = new List<string>();

        if (stageStatusDictByProgramType[programType] != null && stageStatusDictByProgramType[programType].Count > 0)
        {
            foreach (LCStageStatus stageStatus in stageStatusDictByProgramType[programType].Values)
            {
                statusList.Add(LCStageStatus.ToPlayerPrefString(stageStatus, StatusPlayerPrefSubDelimiter));
            }
            string concatString = string.Join(StatusPlayerPrefDelimiter, statusList.ToArray());

            switch (programType)
            {
                case ProgramType.Explorer:
                    Singleton<AccountManager>.Instance.StagesStatus_EP = concatString;
                    break;
                case ProgramType.FullVersion:
                    Singleton<AccountManager>.Instance.StagesStatus_FullVersion = concatString;
                    break;
                case ProgramType.HourOfCode:
                    Singleton<AccountManager>.Instance.StagesStatus_HOC = concatString;
                    break;
                default:
                    Debug.LogWarning("SaveCurrentStatusToPlayerPrefs :: " + programType +" invalid. Nothing to save in StagesStatus.");
                    break;
            }
        }

        // Reuses the same list for the question records.
        statusList.Clear();

        if (questionStatusDictByProgramType[programType] != null && questionStatusDictByProgramType[programType].Count > 0)
        {
            foreach (LCQuestionStatus stageStatus in questionStatusDictByProgramType[programType].Values)
            {
                statusList.Add(LCQuestionStatus.ToPlayerPrefString(stageStatus, StatusPlayerPrefSubDelimiter));
            }
            string concatString = string.Join(StatusPlayerPrefDelimiter, statusList.ToArray());

            switch (programType)
            {
                case ProgramType.Explorer:
                    Singleton<AccountManager>.Instance.QuestionsStatus_EP = concatString;
                    break;
                case ProgramType.FullVersion:
                    Singleton<AccountManager>.Instance.QuestionsStatus_FullVersion = concatString;
                    break;
                case ProgramType.HourOfCode:
                    Singleton<AccountManager>.Instance.QuestionsStatus_HOC = concatString;
                    break;
                default:
                    Debug.LogWarning("SaveCurrentStatusToPlayerPrefs :: " + programType + " invalid. Nothing to save in QuestionsStatus.");
                    break;
            }
        }
    }

    /// <summary>
    /// Reads the edition's stored stage string and merges each record into memory, overwriting
    /// entries with the same id and keeping the rest. If an id repeats in the string, its last
    /// record wins. Stops at the first record that fails to parse and returns false, keeping the
    /// records applied before it.
    /// </summary>
    private bool ConvertPlayerPrefsToStagesStatus(ProgramType programType)
    {
        string savedStatusString = string.Empty;
        switch (programType)
        {
            case ProgramType.Explorer:
                savedStatusString = Singleton<AccountManager>.Instance.StagesStatus_EP;
                break;
            case ProgramType.FullVersion:
                savedStatusString = Singleton<AccountManager>.Instance.StagesStatus_FullVersion;
                break;
            case ProgramType.HourOfCode:
                savedStatusString = Singleton<AccountManager>.Instance.StagesStatus_HOC;
                break;
            default:
                Debug.LogWarning("ConvertPlayerPrefsToStagesStatus :: " + programType + " invalid. Nothing to convert.");
                return false;
        }

        string[] stageStatusList = savedStatusString.Split(new string[] { StatusPlayerPrefDelimiter }, System.StringSplitOptions.None);
        foreach (string stageStatusString in stageStatusList)
        {
            LCStageStatus stageStatus = LCStageStatus.GenerateFromPlayerPrefString(stageStatusString, StatusPlayerPrefSubDelimiter);

            if (stageStatus != null)
            {
                if (!stageStatusDictByProgramType[programType].ContainsKey(stageStatus.stageId))
                {
                    stageStatusDictByProgramType[programType].Add(stageStatus.stageId, stageStatus);
                }
                else
                {
                    stageStatusDictByProgramType[programType][stageStatus.stageId] = stageStatus;
                }
            }
            else
            {
                Debug.LogWarning("Having error when converting player prefs to stages status. Return false.");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Same process as for stages, for question records of four fields.
    /// </summary>
    private bool ConvertPlayerPrefsToQuestionsStatus(ProgramType programType)
    {
        string savedStatusString = string.Empty;
        switch (programType)
        {
            case ProgramType.Explorer:
                savedStatusString = Singleton<AccountManager>.Instance.QuestionsStatus_EP;
                break;
            case ProgramType.FullVersion:
                savedStatusString = Singleton<AccountManager>.Instance.QuestionsStatus_FullVersion;
                break;
            case ProgramType.HourOfCode:
                savedStatusString = Singleton<AccountManager>.Instance.QuestionsStatus_HOC;
                break;
            default:
                Debug.LogWarning("ConvertPlayerPrefsToQuestionsStatus :: " + programType + " invalid. Nothing to convert.");
                return false;
        }

        string[] questionStatusList = savedStatusString.Split(new string[] { StatusPlayerPrefDelimiter }, System.StringSplitOptions.None);
        foreach (string questionStatusString in questionStatusList)
        {
            LCQuestionStatus questionStatus = LCQuestionStatus.GenerateFromPlayerPrefString(questionStatusString, StatusPlayerPrefSubDelimiter);

            if (questionStatus != null)
            {
                if (!questionStatusDictByProgramType[programType].ContainsKey(questionStatus.questionId))
                {
                    questionStatusDictByProgramType[programType].Add(questionStatus.questionId, questionStatus);
                }
                else
                {
                    questionStatusDictByProgramType[programType][questionStatus.questionId] = questionStatus;
                }
            }
            else
            {
                Debug.LogWarning("Having error when converting player prefs to question status. Return false.");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Sets null rather than empty, because null is what ApplyCachedStatus checks for.
    /// </summary>
    private void ClearCurrentStatusPlayerPrefs(ProgramType programType)
    {
        switch (programType)
        {
            case ProgramType.Explorer:
                Singleton<AccountManager>.Instance.StagesStatus_EP = null;
                Singleton<AccountManager>.Instance.QuestionsStatus_EP = null;
                break;
            case ProgramType.FullVersion:
                Singleton<AccountManager>.Instance.StagesStatus_FullVersion = null;
                Singleton<AccountManager>.Instance.QuestionsStatus_FullVersion = null;
                break;
            case ProgramType.HourOfCode:
                Singleton<AccountManager>.Instance.StagesStatus_HOC = null;
                Singleton<AccountManager>.Instance.QuestionsStatus_HOC = null;
                break;
            default:
                Debug.LogWarning("ClearCurrentStatusPlayerPrefs :: " + programType + " invalid. Nothing to clear in PlayerPrefs.");
                break;
        }
    }

    /// <summary>
    /// Restores the saved progress of an edition. Both stored strings must be non-null, and
    /// questions are converted only after all stages succeed. Any failure clears the edition's
    /// in-memory status and its stored strings, then returns false.
    /// </summary>
    public bool ApplyCachedStatus(ProgramType programType)
    {
        switch (programType)
        {
            case ProgramType.Explorer:
                if (Singleton<AccountManager>.Instance.StagesStatus_EP == null || Singleton<AccountManager>.Instance.QuestionsStatus_EP == null)
                {
                    Debug.Log("Haven't saved status for " + programType + "before. Return false.");
                    return false;
                }
                break;
            case ProgramType.FullVersion:
                if (Singleton<AccountManager>.Instance.StagesStatus_FullVersion == null || Singleton<AccountManager>.Instance.QuestionsStatus_FullVersion == null)
                {
                    Debug.Log("Haven't saved status for " + programType + "before. Return false.");
                    return false;
                }
                break;
            case ProgramType.HourOfCode:
                if (Singleton<AccountManager>.Instance.StagesStatus_HOC == null || Singleton<AccountManager>.Instance.QuestionsStatus_HOC == null)
                {
                    Debug.Log("Haven't saved status for " + programType + "before. Return false.");
                    return false;
                }
                break;
            default:
                Debug.LogWarning("ApplyCachedStatus :: " + programType + " invalid. No cached value to apply.");
                return false;
        }

        bool hasSuccessConvertingStageStatus = ConvertPlayerPrefsToStagesStatus(programType);
        if (hasSuccessConvertingStageStatus)
        {
            bool hasSuccessConvertingQuestionStatus = ConvertPlayerPrefsToQuestionsStatus(programType);
            if (hasSuccessConvertingQuestionStatus)
            {
                return true;
            }
        }

        Debug.LogWarning("Having error when converting player prefs to status. Clear status and player prefs.");
        ClearAllStatus(true, programType);
        return false;
    }
}
