/*
 * Shows a developer list of levels fetched from the server, optionally filtered by a level and a
 * stage picked in two dropdowns. Every request goes through DeveloperMode, which asks
 * APICallHandler for all questions. On success it hands the JSON "result" array to
 * GenerateLevelList, which clears the button container and creates one LevelDeveloperButton per
 * entry with its id and filename reference. Start clears the global developer-mode flag, and
 * CloseDeveloperMode hides the list panel.
 */
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.UI;

public class LevelDeveloperMode : MonoBehaviour
{
    public GameObject allLevelsList, levelButton, buttonParent;
    public Dropdown levelDropdown, stageDropdown;

    /// <summary>
    /// Indexed by each dropdown's selected value, so the dropdown options must follow this order;
    /// index 0 gives an empty filter, the same value LoadDeveloperMode passes for both.
    /// </summary>
    private string[] levelArray = { "", "1", "2" };
    private string[] stageArray = { "", "0", "1", "2", "3", "4", "5", "6" };

    private void Start()
    {
        GameDataCtx.isDeveloperMode = false;
    }
    public void LoadDeveloperMode()
    {
        DeveloperMode("", "");
    }
    /// <summary>
    /// The panel is shown before the reply arrives, so earlier buttons stay visible until a
    /// successful response rebuilds them; a server error only prints and leaves the list as it was.
    /// </summary>
    public void DeveloperMode(string levelFilter, string stageFilter)
    {
        allLevelsList.SetActive(true);
        GameDataCtx.needAuthorizationHeader = true;
        Action<ServerResponse> successCallback = (serverResponse) =>
        {
            // A response with a null body is ignored and the current buttons remain.
            if (serverResponse.serverResponseCode != null)
            {
                var data = serverResponse.serverResponseCode;
                var jsonArray = JSON.Parse(data);
                print(jsonArray);
                print("result :: " + jsonArray["result"].ToString());
                GenerateLevelList(jsonArray["result"].ToString());
            }
        };

        Action<ErrorResponse> errorCallback = (errorResponse) =>
        {
            print("Server error");
        };

        APICallHandler.Instance.GetAllQuestions(levelFilter, stageFilter, successCallback, errorCallback);
    }

    public void FilterLevelList()
    {
        // Example: level dropdown at 2 and stage dropdown at 0 request level "2" with no stage
        // filter.
        var level = levelArray[levelDropdown.value];
        var stage = stageArray[stageDropdown.value];
        DeveloperMode(level, stage);
    }

    [System.Serializable]
    public class Level
    {
        public int id;
        public string filename_ref;
    }

    public void GenerateLevelList(string jsonList)
    {
        //Destroy Existing Buttons
        foreach (Transform child in buttonParent.transform)
        {
            Destroy(child.gameObject);
        }

        var jsonObject = new JSONObject(jsonList);
        
        for (var i = 0; i < jsonObject.Count; i++)
        {
            // Each array element is mapped onto Level by the field names id and filename_ref;
            // fields missing from the JSON keep their default values.
            var level = JsonUtility.FromJson<Level>(jsonObject[i].ToString());
            //Create Game Button In Scroll View

            var buttonObj = Instantiate(levelButton, buttonParent.transform);
            buttonObj.SetActive(true);
            buttonObj.transform.localScale = Vector3.one;
            buttonObj.GetComponent<LevelDeveloperButton>().SetButtonData(level.id, level.filename_ref);
        }
    }

    public void CloseDeveloperMode()
    {
        allLevelsList.SetActive(false);
    }
}
