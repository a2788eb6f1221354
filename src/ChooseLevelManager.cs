/*
 * Asks the server for the level list and shows one button per level under levelsParent. On the
 * first successful reply it creates the buttons, and on any later reply it only refreshes their
 * texts, matching buttons to results by index. A failed request, or a reply with no body, shows
 * the error panel, and its Try Again button repeats the request.
 */
using Dallatix.Core;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class ChooseLevelManager : MonoBehaviour {
    // Question Objects
    public Transform levelsParent;      // level buttons go here

    public GameObject levelPrefab;

    public GameObject generalErrorMessage;
    public GameObject chooseLevelCanvas;

    void Start() {
        GameDataCtx.stagePageScrollValue = 0;
        GetAllLevels();
    }

    public void TryAgainButton()
    {
        generalErrorMessage.SetActive(false);
        GetAllLevels();
    }

    public void GetAllLevels() {
        Action<ServerResponse> requestSuccess = delegate (ServerResponse serverResponse) {
            if (serverResponse.serverResponseCode != null)
            {
                string jsonString = serverResponse.serverResponseCode;
                JSONNode res = JSON.Parse(jsonString);
                print(res);
                bool result = res["success"].AsBool;
                if (result)
                {
                    JSONArray resultArray = res["result"].AsArray;
                    // Existing buttons mean the list was built before, so only the language texts
                    // are updated.
                    int numOfAssignments = levelsParent.childCount;
                    if (numOfAssignments == 0)
                    {
                        CreateAllLevels(resultArray);
                    }
                    else
                    {
                        UpdateLevelLanguage(resultArray);
                    }
                }
                else
                {
                    string errString = res["errors"].ToString();

                    print("error message:: " + errString);

                    // An error mentioning "Token" opens the token-expired popup; other errors are
                    // only printed.
                    if (errString.Contains("Token"))
                    {
                        AccountManager.instance.ShowTokenExpiredAlertPopup();
                    }
                }
            }
            else {
                generalErrorMessage.SetActive(true);
            }
        };

        Action<ErrorResponse> requestFail = delegate (ErrorResponse errorResponse) {
            print("Server error");

            generalErrorMessage.SetActive(true);
        };

        APICallHandler.instance.GetLevelList(requestSuccess, requestFail);
    }

    public void CreateAllLevels(JSONArray resultArray) {
        print(resultArray);
        for (int i = 0; i < resultArray.Count; i++) {
            GameObject obj = Instantiate(levelPrefab, levelsParent);
            JSONNode resultObject = resultArray[i];

            // The image path from the server is relative to persistentDataPath, which is where
            // downloaded images are looked for.
            string filePath = Application.persistentDataPath + (string)resultObject["imagePath"];

            print("filepath::" + filePath);

            Sprite actualImage = null;
            // A missing file starts a download and leaves the button with a null image for now.
            if (!System.IO.File.Exists(filePath)) {
                print("need to download");
                DownloadManager.instance.DownloadImage((string)resultObject["imagePath"]);
            } else {
                actualImage = DownloadManager.instance.GetImageByPath(filePath);
            }
            
            // The level number shown is 1-based and follows the order of the server's list, not
            // the level id.
            int count = i + 1;
            obj.GetComponent<LevelObject>().SetLevelObjectValues(
                _levelKey: count,
                _levelId: resultObject["id"].AsInt,
                _levelNumber: (string)resultObject["levelName"],
                _levelName: (string)resultObject["levelNickname"],
                _numberOfStars: (string)resultObject["collectedStars"] + "/" + (string)resultObject["totalStars"],
                _imagePath: (string)resultObject["imagePath"],
                _levelImage: actualImage
            );
        }

        GeneralLoadingScreen.instance.HideLoadingScreen();
        chooseLevelCanvas.SetActive(true);

        // Tutorial state 0 opens the tutorial with a greeting in which "{1}" is replaced by the
        // player's display name.
        if (AccountManager.instance.TutorialState == 0) {
            TutorialManager.instance.OpenTutorialPanel();
            string greeting = LanguageManager.instance.GetWord("WELCOME_ABOARD", null);
            greeting = greeting.Replace("{1}", AccountManager.instance.DisplayName);
            TutorialManager.instance.SetTutorialTexts(greeting);
        }
    }

    /// <summary>
    /// Assumes the server returns the levels in the same order and count as when the buttons were
    /// created, since child i is updated from result i.
    /// </summary>
    public void UpdateLevelLanguage(JSONArray resultArray) {
        for (int i = 0; i < resultArray.Count; i++) {
            JSONNode resultObject = resultArray[i];
            GameObject obj = levelsParent.GetChild(i).gameObject;
            obj.GetComponent<LevelObject>().UpdateTextValues(
                _levelNumber: (string)resultObject["levelName"],
                _levelName: (string)resultObject["levelNickname"]
            );
        }
    }
}
