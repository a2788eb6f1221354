/*
 * Runs the stage-selection screen. Start picks the stage container for the chosen level, restores
 * the saved scroll position, fills the profile and requests the stage list. The server callback
 * fills the prebuilt stage objects and records each stage's name and objective for the paging
 * strip. It then hides the loading screen, starts the tutorial once and may jump to the stage
 * chosen earlier. InitStageContainer must run before any response arrives, because CreateStages
 * and ShowNextLevelPopUp read stageParent. The scroll position survives scene loads in
 * GameDataCtx.stagePageScrollValue, which GoToGame writes through SaveScrollValue and
 * InitStageContainer reads back.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelMapManager : MonoBehaviour
{
    public GameObject stageDescriptionPanel;
    public GameObject stageDescriptionPanelSmall;

    public ScrollRectSnap scrollRectSnap;

    public Image userGenderImage;
    public Sprite femaleAstronautSprite;
    public Text usernameText;

    public Transform stageParent;
    public GameObject levelOneStageContainer;
    public GameObject levelTwoStageContainer;
    public ScrollRect[] levelScrollRect;

    public GameObject generalErrorMessage;
    public GameObject loadingImage;
    public LevelMapPaging levelMapPaging;

    public GameObject lockedDialog;
    public Text[] localizedLabels;

    /// <summary>
    /// The stage whose rocket ship was last shown; UpdateLastStageButton hides that rocket before
    /// replacing this reference.
    /// </summary>
    private LevelStageObject lastStageObject;

    private int selectedStageNumber;

    [HideInInspector]
    public bool updateStageLanguage = false;
    /// <summary>
    /// Keeps the tutorial to the first successful stage build, so later builds (retry or language
    /// refresh) do not restart it.
    /// </summary>
    private bool isTutorialStarted = false;

    /// <summary>
    /// Slot i holds the stageName of the i-th stage in the response, and the paging strip reads it
    /// through GetStageNumTexts; there are seven slots, matching the seven entries of
    /// stageNameTexts.
    /// </summary>
    private string[] stageNumTexts = new string[7];
    private string[] stageNameTexts = new string[7];

    // Start is called before the first frame update
    void Start()
    {
        // Must come first: it sets stageParent, which CreateStages uses when the server response
        // arrives.
        InitStageContainer();

        GameDataCtx.stageIds = string.Empty;
        GameDataCtx.stageNums = string.Empty;

        InitProfile();
        GetStageLevels();

        // The handler is subscribed and then called once, so the labels take the current language
        // at once; OnDestroy unsubscribes it so a destroyed manager is not called back.
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }
    private void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }
    private void OnLangChanged()
    {
        var font = LanguageManager.instance.GetFont();
        foreach (Text text in localizedLabels)
        {
            text.font = font;
        }
        // The first localized label is the locked dialog's text; OpenLockedDialog later overwrites
        // it with its own message.
        localizedLabels[0].text = LanguageManager.instance.GetWord("LOCKED_DIALOG_TEXT", null, false);
    }
    public void InitProfile()
    {
        // Only a female gender swaps the sprite; any other value keeps the image set in the
        // inspector.
        if (AccountManager.instance.UserGender == AccountManager.Gender.Female)
        {
            userGenderImage.sprite = femaleAstronautSprite;
        }
        usernameText.text = AccountManager.instance.DisplayName;
    }

    public void InitStageContainer()
    {
        // Level key 1 uses the first container and scroll rect; any other key falls through to the
        // second.
        if (AccountManager.Instance.ChosenLevelKey == 1)
        {
            stageParent = levelOneStageContainer.transform;
            levelScrollRect[0].GetComponent<ScrollRect>().gameObject.SetActive(true);
        }
        else
        {
            stageParent = levelTwoStageContainer.transform;
            levelScrollRect[1].GetComponent<ScrollRect>().gameObject.SetActive(true);
        }


        // Both scroll rects get the same normalized horizontal position (0 is the left end, 1 the
        // right end), so the page the player left on is restored.
        levelScrollRect[0].horizontalNormalizedPosition = GameDataCtx.stagePageScrollValue;
        levelScrollRect[1].horizontalNormalizedPosition = GameDataCtx.stagePageScrollValue;

    }

    public void SaveScrollValue()
    {
        if (AccountManager.Instance.ChosenLevelKey == 1)
        {
            GameDataCtx.stagePageScrollValue = levelScrollRect[0].horizontalNormalizedPosition;
        }
        else
        {
            GameDataCtx.stagePageScrollValue = levelScrollRect[1].horizontalNormalizedPosition;
        }
    }

    public void TryAgainButton()
    {
        generalErrorMessage.SetActive(false);
        GetStageLevels();
    }

    public void GetStageLevels()
    {
        // A non-null body with success true builds the stages. With success false the errors are
        // logged, and the token-expired popup is shown when their text contains "Token". A null
        // body shows the general error panel, whose retry goes through TryAgainButton.
        System.Action<ServerResponse> resultCallback = (ServerResponse serverResponse) =>
        {
            if (serverResponse.serverResponseCode != null)
            {
                // parse for JSON
                string s = serverResponse.serverResponseCode;
                JSONNode node = JSON.Parse(s);

                bool success = node["success"].AsBool;
                if (success)
                {
                    JSONArray resultArray = node["result"].AsArray;
                    // Both branches build the stages; only a normal load removes the loading
                    // image, while a language refresh just clears its flag.
                    if (updateStageLanguage)
                    {
                        CreateStages(resultArray);
                        updateStageLanguage = false;
                    }
                    else
                    {
                        CreateStages(resultArray);
                        // After the first Destroy, Unity's equality check treats the image as
                        // null, so later loads skip this.
                        if (loadingImage != null) Destroy(loadingImage);
                    }
                }
                else
                {
                    string errorobj = node["errors"].ToString();
                    print("error message:: " + errorobj);
                    // if user session expired, show the token expired alert
                    if (errorobj.Contains("Token"))
                    {
                        AccountManager.Instance.ShowTokenExpiredAlertPopup();

                    }
                    else
                    {
                        generalErrorMessage.SetActive(true);
                    }
                    return;
                }
            }
            else
            {
                generalErrorMessage.SetActive(true);
            }
        };

        System.Action<ErrorResponse> errorCallback = (ErrorResponse errorResponse) =>
        {
            print("Server error");
            generalErrorMessage.SetActive(true);
        };

        APICallHandler.Instance.GetStageList(resultCallback, errorCallback);
    }
    public void OpenLockedDialog(string message)
    {
        localizedLabels[0].text = message;
        lockedDialog.SetActive(true);
    }

    public void CloseLockedDialog()
    {
        lockedDialog.SetActive(false);
    }
    /// <summary>
    /// Reuses the existing children of stageParent rather than instantiating: entry i fills child
    /// i, so the container needs at least as many children as the response has entries. Each stage
    /// also receives its index and the total count.
    /// </summary>
    public void CreateStages(JSONArray resultArray)
    {
        // initialise stage
        for (int i = 0; i < resultArray.Count; i++)
        {
            GameObject stageObject = stageParent.GetChild(i).gameObject;

            JSONNode node = resultArray[i];

            stageObject.GetComponent<EntireStageObject>().SetStageDetail(
                node["stageId"].AsInt,
                i,
                resultArray.Count,
                node["stageName"],
                node["learningObjective"],
                node["unlocked"].AsBool,
                node["stages"].AsArray);

            stageNumTexts[i] = (string)node["stageName"];
            stageNameTexts[i] = (string)node["learningObjective"];

        }

        // Snapping gets one screen per stage returned; for example, five stages give five snap
        // positions.
        scrollRectSnap.screens = resultArray.Count;

        // update paging block texts
        levelMapPaging.UpdateTexts();

        GeneralLoadingScreen.instance.HideLoadingScreen();

        if (!isTutorialStarted)
        {
            StageMapTutorial.instance.StartTutorial();
            isTutorialStarted = true;
        }

        // Runs after every build, but does nothing unless GameDataCtx.showNextLevelPopUp is set.
        ShowNextLevelPopUp();
    }

    /// <summary>
    /// Searches each page's stage objects for AccountManager's ChosenStageId. On the first match it
    /// calls SetStageLevel, jumps paging to that page index k and clears the flag, so the popup
    /// fires once. For example, a match under child 2 gives JumpToPage(2). The inner break and
    /// foundStage end both loops.
    /// </summary>
    public void ShowNextLevelPopUp()
    {
        bool foundStage = false;
        if (GameDataCtx.showNextLevelPopUp)
        {
            for (int k=0; k< stageParent.childCount; k++)
            {
                GameObject stageObject = stageParent.GetChild(k).gameObject;

                Transform stageObjectParent = stageObject.GetComponent<EntireStageObject>().stageObjectsParent;

                foreach (Transform child in stageObjectParent)
                {
                    LevelStageObject currStage = child.GetComponent<LevelStageObject>();

                    if (currStage.stageId == AccountManager.instance.ChosenStageId)
                    {
                        currStage.SetStageLevel();
                        levelMapPaging.JumpToPage(k);
                        GameDataCtx.showNextLevelPopUp = false;

                        foundStage = true;

                        break;
                    }
                }

                if (foundStage) break;
            }
        }
    }

    /// <summary>
    /// Returns the field itself, so later updates by CreateStages or UpdateStageName are visible to
    /// the caller.
    /// </summary>
    public string[] GetStageNumTexts()
    {
        return stageNumTexts;
    }

    public string[] GetStageNameTexts()
    {
        return stageNameTexts;
    }

    /// <summary>
    /// Refreshes only the paging texts from a response, leaving the stage objects as they are.
    /// </summary>
    public void UpdateStageName(JSONArray resultArray)
    {
        for (int i = 0; i < resultArray.Count; i++)
        {
            JSONNode node = resultArray[i];

            stageNumTexts[i] = (string)node["stageName"];
            stageNameTexts[i] = (string)node["learningObjective"];
        }
        levelMapPaging.UpdateTexts();
    }



    public void PreviousStageButton()
    {
    }

    public void NextStageButton()
    {
    }

    public void BackButton()
    {
        PLLogManager.instance.logEvent(
            "Button",
            PLLog.TouchEventType.TouchEventTypeTouchUp,
            SceneManager.GetActiveScene().name,
            "back_to_planet"
        );
        GeneralLoadingScreen.instance.ShowLoadingScreen();
        SceneManager.LoadScene("LevelMap");
    }

    /// <summary>
    /// Keeps at most one rocket visible by hiding the previous stage's rocket; it only remembers
    /// the new stage and does not show its rocket.
    /// </summary>
    public void UpdateLastStageButton(GameObject _lastStageObject)
    {
        if (lastStageObject != null)
        {
            lastStageObject.rocketShip.SetActive(false);
        }

        lastStageObject = _lastStageObject.GetComponent<LevelStageObject>();
    }

    /// <summary>
    /// Disables every page's start button, then enables only the one on the EntireStageObject four
    /// parents above the clicked button; the call depends on that hierarchy depth.
    /// </summary>
    public void ActivateStartButton(GameObject clickedStageButton)
    {
        foreach (Transform child in stageParent)
        {
            child.GetComponent<EntireStageObject>().startButton.interactable = false;
        }
        clickedStageButton.transform.parent.parent.parent.parent.GetComponent<EntireStageObject>().startButton.interactable = true;
    }


    /// <summary>
    /// Description data for OpenDescriptionPanel: an objective plus image and text pairs, of which
    /// only the first pair is displayed.
    /// </summary>
    [System.Serializable]
    public class StageInfo
    {
        public string objective;
        public List<ImagesAndText> imagesAndText;
    }

    [System.Serializable]
    public class ImagesAndText
    {
        public string image;
        public string text;
    }

    public void OpenDescriptionPanel(StageInfo stageInfo)
    {
        // With no pairs, the large panel shows the objective with empty text and the default stage
        // image.
        if (stageInfo.imagesAndText.Count == 0)
        {
            print("no image and text ");
            StageDescriptionPanel descriptionPanelinfo = stageDescriptionPanel.GetComponent<StageDescriptionPanel>();

            stageDescriptionPanel.SetActive(true);

            descriptionPanelinfo.SetObjectiveText(stageInfo.objective);
            descriptionPanelinfo.SetImageText(string.Empty, GameDataConstant.defaultStageImagePopUp, false);

        }

        else if (stageInfo.imagesAndText.Count > 0)
        {
            StageDescriptionPanel descriptionPanelinfo = null;

            print("stageInfo.imagesAndText [0].image :: " + stageInfo.imagesAndText[0].image);
            print("stageInfo.imagesAndText [0].text :: " + stageInfo.imagesAndText[0].text);

            // A first pair with text but no image uses the small panel; every other combination,
            // including a null text, uses the large panel.
            if(stageInfo.imagesAndText[0].image == null && stageInfo.imagesAndText[0].text != null)
            {
                descriptionPanelinfo = stageDescriptionPanelSmall.GetComponent<StageDescriptionPanel>();

                stageDescriptionPanelSmall.SetActive(true);
            }
            else
            {
                descriptionPanelinfo = stageDescriptionPanel.GetComponent<StageDescriptionPanel>();

                stageDescriptionPanel.SetActive(true);
            }

            descriptionPanelinfo.SetObjectiveText(stageInfo.objective);
            descriptionPanelinfo.SetImageText(stageInfo.imagesAndText[0].text, stageInfo.imagesAndText[0].image, false);           
        }
    }
    public void CloseDescriptionPanel()
    {
        PLLogManager.instance.logEvent(
            "Button",
            PLLog.TouchEventType.TouchEventTypeTouchUp,
            SceneManager.GetActiveScene().name,
            "close_pop_up"
        );
        stageDescriptionPanel.SetActive(false);
        stageDescriptionPanelSmall.SetActive(false);

        // While the tutorial is in state 1, closing the panel brings the tutorial arrow back;
        // GoToGame moves the state to 2, which stops this.
        if(AccountManager.instance.TutorialState == 1)
        {
            StageMapTutorial.instance.SetTutorialArrowActive(true);
        }
    }

    public void GoToGame()
    {
        PLLogManager.instance.logEvent(
            "Button",
            PLLog.TouchEventType.TouchEventTypeTouchUp,
            SceneManager.GetActiveScene().name,
            "enter_stage"
        );

        GeneralLoadingScreen.instance.ShowLoadingScreen();

        // Saving before the scene change lets InitStageContainer restore this page when the map is
        // loaded again.
        SaveScrollValue();

        GameDataCtx.isDeveloperMode = false;
        AccountManager.instance.TutorialState = 2;

        // temporary set
        GameDataCtx.isSinglePlayer = true;

        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
    }
}
