/*
 * Opens the mission detail panel, builds a 256 by 256 QR code from the play link and hands the
 * details to the UI manager, keeping them for the play button. Pressing play locks the buttons and
 * shows the loading screen while the mission is fetched. A fetched mission without a suggested
 * answer shows a not-available popup and unlocks the panel. A valid one is written to a
 * per-mission cache file and stored as the selected mission in the game context, and then the game
 * scene is loaded. A failed fetch shows the network error popup and unlocks the panel.
 */
using Dallatix.UI;
using AlertPopup = Dallatix.UI.AlertPopup;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreativeSpaceQuestionDetailPanelManager : MonoBehaviour
{
    public CreativeSpaceQuestionDetailPanelUIManager uiManager;
    public GeneralLoadingScreen generalLoadingScreen;

    /// <summary>
    /// Both Show methods set this, and it is read when the fetch completes, so the id used for
    /// caching and scene selection is the one showing at that moment.
    /// </summary>
    private CSQuestionDetails showingQuestionDetails;

    public void ShowSelectToPlayUI(CSQuestionDetails details, string playLink, string[] createInfos)
    {
        this.gameObject.SetActive(true);
        uiManager.startBtn.interactable = true;
        uiManager.quitBtn.interactable = true;

        showingQuestionDetails = details;
        var qrCode = GameManager.GetQRCodeTexture(playLink, 256, 256);
        uiManager.ShowSelectToPlayUI(details, qrCode, playLink, createInfos);
    }

    public void ShowAfterCreatePlayUI(CSQuestionDetails details, string playLink)
    {
        this.gameObject.SetActive(true);
        uiManager.startBtn.interactable = true;
        uiManager.quitBtn.interactable = true;

        showingQuestionDetails = details;
        var qrCode = GameManager.GetQRCodeTexture(playLink, 256, 256);
        uiManager.ShowAfterCreatePlayUI(details, qrCode, playLink);
    }

    public void OnPlayBtnClick()
    {
        // Locks start and quit and shows the loading screen; every outcome except loading the game
        // scene unlocks them again.
        SetLoadingScreenAndUIInteractability(false);

        Action<JSONNode> successCB = (qstJson) =>
        {
            print("Question Json: " + qstJson.ToString());

            var isQstValid = LCMapDataInfo.CheckIfCreativeSpaceQuesitonHasSuggestedAnswer(qstJson);
            if (!isQstValid)
            {
                List<AlertPopup.AlertPopupButtonDetails> buttons = new List<AlertPopup.AlertPopupButtonDetails>();
                AlertPopup.AlertPopupButtonDetails buttonDetails = new AlertPopup.AlertPopupButtonDetails("QUIT", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, null);
                buttons.Add(buttonDetails);
                AlertPopup.AlertPopupDetails popupDetails = new AlertPopup.AlertPopupDetails("CS_QUESTION_NOT_AVAILABLE", null, "CS_QUESTION_NOT_AVAILABLE_CONTENT", null, buttons, null);

                var popupInstance = Dallatix.Core.GameUtil.CreateAlertPopupInstance(popupDetails, "Prefabs/LCGeneralPopupCanvas_Type2");
                popupInstance.Show();

                SetLoadingScreenAndUIInteractability(true);
                return;
            }

            // Written before the scene load, so the mission exists on disk at
            // GetCreativeSpaceQuestionJsonPath for this unique id when the game scene starts.
            SaveQuestionJsonToCache(showingQuestionDetails.uniqueId, qstJson);

            GameDataCtx.SelectedCreativeSpaceQuestionUniqueId = showingQuestionDetails.uniqueId;
            GameDataCtx.CurrentInGameGameMode = GameDataCtx.InGameGameMode.CreativeSpace;
            GameManager.LoadGameScene(GameDataCtx.InGameGameMode.CreativeSpace);
        };

        Action<AccountManager.ErrorType> errorCB = (errorResponse) =>
        {

            print("Download question failed");

            GameManager.PopupGeneralNetworkErrorPanel();
            SetLoadingScreenAndUIInteractability(true);
        };

        AccountManager.Instance.GetCreativeSpaceQuestionDetail(showingQuestionDetails.uniqueId, successCB, errorCB);

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    private void SetLoadingScreenAndUIInteractability(bool isInteractable)
    {
        uiManager.startBtn.interactable = isInteractable;
        uiManager.quitBtn.interactable = isInteractable;
        generalLoadingScreen.gameObject.SetActive(!isInteractable);
    }

    public void OnCloseBtnClick()
    {
        this.gameObject.SetActive(false);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnQuitBtnClick()
    {
        // All three buttons are disabled before the scene change so no further click runs while
        // ClassroomSelectLevel loads.
        uiManager.startBtn.interactable = false;
        uiManager.quitBtn.interactable = false;
        uiManager.closeBtn.interactable = false;

        SceneManager.LoadScene("ClassroomSelectLevel");

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    #region Cache Quesiton Json

    /// <summary>
    /// Save the downloaded creative space question json to a local folder.
    /// </summary>
    private void SaveQuestionJsonToCache(string uniqueId, JSONNode downloadedJson)
    {
        //store file to cache

        string jsonFilePath = GetCreativeSpaceQuestionJsonPath(uniqueId);
        string folderPath = Path.GetDirectoryName(jsonFilePath);

        // file not exist, create new json
        if (!File.Exists(jsonFilePath))
        {
            //create folder if the path is not exist.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // A file already present for this id is kept as it is; a fresh download never
            // overwrites it.
            File.WriteAllText(jsonFilePath, downloadedJson.ToString());
        }
    }

    /// <summary>
    /// Get the target question json cache path depending on UniqueId
    /// </summary>
    public static string GetCreativeSpaceQuestionJsonPath(string uniqueId)
    {
        // Example: id "A1" gives persistentDataPath/Cache/CreativeSpace/CreatedQuestion/A1.json,
        // with separators chosen by Path.Combine for the platform.
        var jsonFileName = Path.Combine("CreatedQuestion", uniqueId + ".json");
        var csFolder = Path.Combine("CreativeSpace", jsonFileName);
        var cacheFolder = Path.Combine("Cache", csFolder);
        var fullPath = Path.Combine(Application.persistentDataPath, cacheFolder);
        return fullPath;
    }

    #endregion Cache Quesiton Json
}
