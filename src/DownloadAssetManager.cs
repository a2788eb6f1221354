/*
 * Supplies the lesson-data rules to the base download manager: which API node and node type hold
 * each asset, which extra keys describe it, where it unpacks and that it is unzipped. It also sets
 * what happens once the update is in place. The base class calls these overrides by asset type,
 * and both current types are zipped JSON arrays unpacked into the level JSON folder. After a
 * LevelDetails update, the level manager is refreshed for the selected program first. The unpacked
 * levelstage.json is then renamed to a file named for the product type, so each product keeps its
 * own copy.
 */
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using BestHTTP.Forms;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class DownloadAssetManager : Dallatix.Networking.DownloadAssetManagerBase
{
    /// <summary>
    /// Unlisted asset types get an empty string; the same default-to-empty pattern runs through the
    /// mapping overrides below.
    /// </summary>
    protected override string GetAssetTypeNameString(DownloadEnum.DownloadAssetType assetType)
    {
        var returnString = string.Empty;
        switch (assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
                returnString = "LevelDetails";
                break;
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                returnString = "QuestionsByStage";
                break;
        }

        return returnString;
    }

    protected override Dallatix.Networking.DownloadAssetManagerBase.NodeTypeOnAPI GetNodeTypeOnAPI(
        DownloadEnum.DownloadAssetType assetType)
    {
        // JSONObject is the default; both known asset types are read from the API as JSON arrays.
        var returnString = Dallatix.Networking.DownloadAssetManagerBase.NodeTypeOnAPI.JSONObject;
        switch (assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                returnString = Dallatix.Networking.DownloadAssetManagerBase.NodeTypeOnAPI.JSONArray;
                break;
        }

        return returnString;
    }

    protected override string GetNodeNameOnAPI(DownloadEnum.DownloadAssetType assetType)
    {
        var returnString = string.Empty;
        switch (assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
                returnString = "level";
                break;
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                returnString = "question";
                break;
        }

        return returnString;
    }

    /// <summary>
    /// Returns null for asset types with no extra keys, so callers of this list must handle null.
    /// </summary>
    protected override List<string> GetAdditionalInfoKeyList(DownloadEnum.DownloadAssetType assetType)
    {
        List<string> returnList = null;
        switch (assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
                returnList = new List<string>();
                returnList.Add("productType");
                break;
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                returnList = new List<string>();
                returnList.Add("stageId");
                break;
        }

        return returnList;
    }

    protected override string ConvertAdditionalInfoToString(DownloadEnum.DownloadAssetType assetType,
        Dictionary<string, object> additionalInfoDict)
    {
        string returnString = null;
        switch (assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                // If more than one key matched, the last match would win; each current type has
                // exactly one key, so the result is that value with every double-quote character
                // removed.
                foreach (string additionalInfoKey in GetAdditionalInfoKeyList(assetType))
                {
                    if (additionalInfoDict.ContainsKey(additionalInfoKey))
                    {
                        returnString = additionalInfoDict[additionalInfoKey].ToString().Replace("\"", string.Empty);
                    }
                }

                break;
        }

        return returnString;
    }

    protected override string GetItemDestPath(Dallatix.Networking.DownloadAssetManagerBase.UpdateItem item)
    {
        string returnString = string.Empty;
        switch (item.assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                returnString = LCLevelManager.GetJSONBaseFolderPath();
                break;
        }

        return returnString;
    }

    protected override bool GetIsNeedUnzip(Dallatix.Networking.DownloadAssetManagerBase.UpdateItem item)
    {
        var returnBool = false;
        switch (item.assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                returnBool = true;
                break;
        }

        return returnBool;
    }

    protected override bool PostUpdateAction(Dallatix.Networking.DownloadAssetManagerBase.UpdateItem item)
    {
        switch (item.assetType)
        {
            case DownloadEnum.DownloadAssetType.LevelDetails:
                // The level manager is refreshed only after a program type has been chosen; with
                // DEFAULT_VALUE that step is skipped, but the rename still runs.
                if (Singleton<AccountManager>.Instance.LCSelectedProgramType !=
                    LCEnum.ProgramType.Undefined)
                {
                    Singleton<AccountManager>.Instance.GetLevelManager_LC()
                        .InitOrRefreshDetails(Singleton<AccountManager>.Instance.LCSelectedProgramType);
                }

                this.PostUnzipAction(item);
                break;
            case DownloadEnum.DownloadAssetType.QuestionsByStage:
                break;
        }


        // Always reports success, and QuestionsByStage needs no extra step after unpacking.
        return true;
    }

    private void PostUnzipAction(Dallatix.Networking.DownloadAssetManagerBase.UpdateItem item)
    {
        // Reads productType from the item's extra info, such as learning_centre_full, which maps
        // to levelstage_full_version.json below.
        string productType =
            this.ConvertAdditionalInfoToString(DownloadEnum.DownloadAssetType.LevelDetails, item.additionalInfoDict);
        //Get the destination of the originally extracted JSON before rename by getting the folder path and append levelstage.json
        var pathEndFileName = GetPostUnzipJSONFileName(productType);
        // An unknown product type logs an error and leaves the extracted levelstage.json in place
        // under its original name.
        if (string.IsNullOrEmpty(pathEndFileName))
        {
            Debug.LogError("PostUnzipJSONFileName not found for productType = " + productType + "");
            return;
        }

        var originalFileName = "levelstage.json";
        var movedFullPath = Path.Combine(LCLevelManager.GetJSONBaseFolderPath(), pathEndFileName);
        //If so, delete it
        print("PostUnzipAction :: " + movedFullPath);
        // The old renamed copy is deleted first because File.Move throws when the destination file
        // already exists.
        if (File.Exists(movedFullPath))
        {
            print("Original copy of " + pathEndFileName + " found. Now delete.");
            File.Delete(movedFullPath);
        }

        File.Move(Path.Combine(LCLevelManager.GetJSONBaseFolderPath(), originalFileName),
            movedFullPath);
    }

    /// <summary>
    /// Filled once in the static constructor and only read afterwards, mapping each product type to
    /// the name its levelstage JSON is renamed to.
    /// </summary>
    private static readonly Dictionary<string, string> ProductTypeToLevelStageJsonFileName;

    private static string GetPostUnzipJSONFileName(string productType)
    {
        if (ProductTypeToLevelStageJsonFileName.ContainsKey(productType))
        {
            return ProductTypeToLevelStageJsonFileName[productType];
        }

        return string.Empty;
    }

    /// <summary>
    /// Runs before the first use of the class, so the product-type table is always filled before
    /// any lookup.
    /// </summary>
    static DownloadAssetManager()
    {
        ProductTypeToLevelStageJsonFileName = new Dictionary<string, string>();
        ProductTypeToLevelStageJsonFileName.Add("learning_centre_full", "levelstage_full_version.json");
        ProductTypeToLevelStageJsonFileName.Add("explorer_program", "levelstage_explorer.json");
        ProductTypeToLevelStageJsonFileName.Add("hour_of_code", "levelstage_hour_of_code.json");
    }
}
