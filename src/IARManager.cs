/*
 * Loads the game's progress report and controls which level it shows. Init refreshes the
 * learning-center level details, fetches the report or parses debug JSON, builds one tab per
 * level, picks the starting level and hands it to IARUIManager. ShowAndCreateSingleTabContent
 * fills the screens for a level and CreateGradeBreakdown adds one row per knowledge point. The
 * page number lives here and stays in step with IARUIManager.ShowPage through the prev and next
 * handlers. The play and back handlers write the account selection and leave the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.Linq;
using Dallatix.Core;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IARManager : MonoBehaviour
{
    public IARUIManager uiManager;

    public Transform tabParent;
    public Transform gradeBreakdownParent;
    public IARTabController tabPrefab;
    public IARGradeBreakdownController gradeBreakdownPrefab;

    [Header("Debug Only")]
    public bool isUseDebugJson;

    public string debugJsonString; //for test
    /// <summary>
    /// Set by the success callback, and every tab lookup reads it, so ShowAndCreateSingleTabContent
    /// must not run before the report has arrived.
    /// </summary>
    private InAppReportJson inAppReportJson;
    List<IARTabController> iARTabControllers = new List<IARTabController>();
    List<IARGradeBreakdownController> iARGradeBreakdownControllers = new List<IARGradeBreakdownController>();

    /// <summary>
    /// Must match the number of objects in IARUIManager.pageObjsDrawer, because the page buttons
    /// and the "n / 4" label both read this value.
    /// </summary>
    private const int maxPage = 4;
    /// <summary>
    /// Knowledge-point scores are treated as out of 100, so a score of 85 becomes 0.85.
    /// </summary>
    private const float breakdownGradeTotalScore = 100;
    private int currPage = 1;
    /// <summary>
    /// Level id of the tab on screen; the play button sends the player to this level.
    /// </summary>
    private int showingTabLevelId;

    private InAppReportJson GetDebugInAppReportJson()
    {
        // Expects a JSON array and turns each element, in order, into one level tab.
        JSONArray jSONArray = JSON.Parse(debugJsonString).AsArray;
        InAppReportJson debugInAppReportJson = new InAppReportJson();

        foreach (JSONNode jSONNode in jSONArray)
        {
            InAppReportJson.LevelTab levelTab = GameUtil.GetClassFromJSONString<InAppReportJson.LevelTab>(jSONNode.ToString());
            debugInAppReportJson.AddLevelTab(levelTab);
        }

        return debugInAppReportJson;
    }

    private void Start()
    {
        // Start clears the flag before the first Init, so the report is fetched from the account
        // service.
        isUseDebugJson = false;
        Init();
    }

    private void Init()
    {
        // Refreshes the full-version level details first, because the success callback looks up
        // the level with order 1 in them.
        Singleton<AccountManager>.Instance.GetLevelManager_LC().InitOrRefreshDetails(LCEnum.ProgramType.FullVersion);

        System.Action<InAppReportJson> OnGetIARJsonSuccess = (inAppReportJson) =>
        {
            this.inAppReportJson = inAppReportJson;

            CreateTabs(this.inAppReportJson);

            if (inAppReportJson.levelTabs.Count == 0)
            {
                uiManager.Init();
                uiManager.generalLoadingScreen.SetActive(false);
                return;
            }

            // The empty list returned above, so the first level tab exists here.
            int firstLevelKeyInJson = inAppReportJson.levelTabs[0].levelId;
            int firstSortedLevelKeyFromLC = Singleton<AccountManager>.Instance.GetLevelManager_LC().GetLevelIdByOrder(1);
            // Holds a level id, not a position in the list.
            int showingTabLevelIndex;

            // Example: entering from the full version with ChosenLevelId 7 opens level 7. With
            // ChosenLevelId -1 it opens the level with order 1, or the first JSON tab if that
            // lookup returns a negative value.
            if (GameDataCtx.IAREntrySceneName == "VerifyAppData")
            {
                showingTabLevelIndex = (firstSortedLevelKeyFromLC >= 0) ? firstSortedLevelKeyFromLC : firstLevelKeyInJson; //open the IAR Level 1 

            }else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
            {
                showingTabLevelIndex = (Singleton<AccountManager>.Instance.ChosenLevelId >= 0) ? Singleton<AccountManager>.Instance.ChosenLevelId //if entered from LC level select, show that level directly
                    : ((firstSortedLevelKeyFromLC >= 0) ? firstSortedLevelKeyFromLC : firstLevelKeyInJson); //else open the IAR Level 1 
            }
            else
            {
                showingTabLevelIndex = firstLevelKeyInJson; //just open the first tab
            }
            
            // Fonts and translated labels are applied before any level content is written.
            uiManager.Init();
            ShowAndCreateSingleTabContent(showingTabLevelIndex);

            // The loading screen is hidden only here, so on failure it stays up behind the error
            // popup.
            uiManager.generalLoadingScreen.SetActive(false);

        };

        System.Action<AccountManager.ErrorType> OnGetIARJsonFailed = (errorType) =>
        {
            // One popup action leaves through OnBackBtnClick and the other reruns Init, which
            // shows the loading screen again and refetches.
            GameManager.PopupGeneralNetworkErrorPanel(
                             true,
                             true,
                             "SERVER_CONNECTION_FAILED",
                             () => OnBackBtnClick(),
                             () => Init()
                             );

        };


        uiManager.generalLoadingScreen.SetActive(true);


        if(isUseDebugJson)
        {
            OnGetIARJsonSuccess.Invoke(GetDebugInAppReportJson());
        }
        else
        {
            Singleton<AccountManager>.Instance.GetStudentGameReportList(OnGetIARJsonSuccess, OnGetIARJsonFailed);
        }
    }

    private void CreateTabs(InAppReportJson inAppReportJson)
    {
        // Destroys the earlier tabs first, so a retried Init does not duplicate them.
        foreach(IARTabController iARTabController in iARTabControllers)
        {
            Destroy(iARTabController.gameObject);
        }
        iARTabControllers.Clear();
        Resources.UnloadUnusedAssets();

        for (int i = 0; i < inAppReportJson.levelTabs.Count; i++)
        {
            IARTabController newTab = Instantiate(tabPrefab, tabParent);
            int tabNum = i + 1;
            // The tab whose zero-based position equals ChosenLevelKey starts selected;
            // ShowAndCreateSingleTabContent then resets every tab's selection by level id.
            newTab.Init(this, inAppReportJson.levelTabs[i], tabNum, (i == Singleton<AccountManager>.Instance.ChosenLevelKey));
            iARTabControllers.Add(newTab);
        }
    }

    public void ShowAndCreateSingleTabContent(int levelId)
    {
        // Stored before the lookup, so the play button uses this id even when no tab matches.
        showingTabLevelId = levelId;

        InAppReportJson.LevelTab level = null;

        // Linear search; if ids repeat, the first tab wins.
        for (int i = 0; i < inAppReportJson.levelTabs.Count; i++)
        {
            if (inAppReportJson.levelTabs[i].levelId == levelId)
            {
                level = inAppReportJson.levelTabs[i];
                break;
            }
        }

        if (level == null)
        {
            Debug.LogError("Cannot obtain levelId: " + levelId + " info from json class");
            // Returns with the previous level's content still shown.
            return;
        }

        // Reset to match the ShowPage(1, ...) call that the UI manager makes for the new tab.
        currPage = 1;

        uiManager.ShowSingleTabContent(level);

        CreateGradeBreakdown(level);

        foreach (IARTabController tabCtrl in iARTabControllers)
        {
            tabCtrl.SetIsSelectedUI(tabCtrl.GetLevelTab().levelId == levelId);
        }
    }

    private void CreateGradeBreakdown(InAppReportJson.LevelTab level)
    {
        // The breakdown rows are rebuilt every time a tab is shown, after the previous tab's rows
        // are destroyed.
        foreach (IARGradeBreakdownController iarGradeBreakdownController in iARGradeBreakdownControllers)
        {
            Destroy(iarGradeBreakdownController.gameObject);
        }
        iARGradeBreakdownControllers.Clear();
        Resources.UnloadUnusedAssets();
        
        foreach (InAppReportJson.KnowledgePoints kp in level.report.kps)
        {
            IARGradeBreakdownController newBreakdown = Instantiate(gradeBreakdownPrefab, gradeBreakdownParent);
            float scorePercent = (kp.score / breakdownGradeTotalScore);
            scorePercent = (scorePercent >= 0) ? scorePercent : 0;

            // After the clamp above, GetGradeLevel returns 1 to 3, so rows get 0 to 2. Example: a
            // score of 85 gives 0.85, level 3 and row index 2; a score of 30 gives 0.3, level 1
            // and index 0.
            int gradeLevel = GetGradeLevel(scorePercent) - 1;
            newBreakdown.Init(kp.kpName, kp.grade, gradeLevel);
            iARGradeBreakdownControllers.Add(newBreakdown);
        }
    }

    public int GetMaxPage()
    {
        return maxPage;
    }

    /// <summary>
    /// Three bands: below 0.5 gives 1, 0.5 up to 0.8 gives 2, 0.8 and above gives 3, and a negative
    /// value gives 0; for example 0.65 gives 2. The UI manager uses the result as a spaceman sprite
    /// index, so that drawer needs four entries.
    /// </summary>
    public int GetGradeLevel(float scorePercent)
    {
        int gradeLevel = 0;
        if (scorePercent < 0)
        {
            gradeLevel = 0;
        }
        else if (scorePercent < 0.5)
        {
            gradeLevel = 1;
        }
        else if (scorePercent >= 0.5 && scorePercent < 0.8)
        {
            gradeLevel = 2;
        }
        else if (scorePercent >= 0.8)
        {
            gradeLevel = 3;
        }

        return gradeLevel;
    }

    /// <summary>
    /// Bands one tenth wide from 0.4 upward: negative gives 0, below 0.4 gives 1, and 1.0 or more
    /// gives 8; for example 0.72 gives 5. The UI manager indexes gradeColorDishSteps with the
    /// result, so that array needs nine entries.
    /// </summary>
    public int GetGradeNum(float scorePercent)
    {
        int gradeLevel = 0;
        if (scorePercent < 0)
        {
            gradeLevel = 0;
        }
        else if (scorePercent < 0.4)
        {
            gradeLevel = 1;
        }
        else if (scorePercent >= 0.4 && scorePercent < 0.5)
        {
            gradeLevel = 2;
        }
        else if (scorePercent >= 0.5 && scorePercent < 0.6)
        {
            gradeLevel = 3;
        }
        else if (scorePercent >= 0.6 && scorePercent < 0.7)
        {
            gradeLevel = 4;
        }
        else if (scorePercent >= 0.7 && scorePercent < 0.8)
        {
            gradeLevel = 5;
        }
        else if (scorePercent >= 0.8 && scorePercent < 0.9)
        {
            gradeLevel = 6;
        }
        else if (scorePercent >= 0.9 && scorePercent < 1)
        {
            gradeLevel = 7;
        }
        else if (scorePercent >= 1)
        {
            gradeLevel = 8;
        }

        return gradeLevel;
    }

    public void OnPrevBtnClick()
    {
        // Keeps currPage within 1..maxPage; the UI manager also disables the buttons at either
        // end.
        if (currPage == 1)
        {
            return;
        }

        currPage--;
        uiManager.ShowPage(currPage, true);
    }

    public void OnNextBtnClick()
    {
        if (currPage == maxPage)
        {
            return;
        }
        currPage++;
        uiManager.ShowPage(currPage, true);
    }

    public void OnBackBtnClick()
    {
        // Returns to the scene that opened the report.
        SceneManager.LoadScene(GameDataCtx.IAREntrySceneName);
    }

    public void OnPlayMissionBtnClick()
    {
        // Playing always switches to the full version and refreshes its level details before the
        // order lookup below.
        LCEnum.ProgramType programType = LCEnum.ProgramType.FullVersion;
        Singleton<AccountManager>.Instance.LCSelectedProgramType = programType;

        Singleton<AccountManager>.Instance.GetLevelManager_LC().InitOrRefreshDetails(programType);
        Singleton<AccountManager>.Instance.ChosenLevelId = showingTabLevelId;

        int levelOrder = Singleton<AccountManager>.Instance.GetLevelManager_LC().GetLevelOrderById(showingTabLevelId);
        // An order of 0 or less means the level was not found.
        Singleton<AccountManager>.Instance.ChosenLevelKey = (levelOrder > 0)
            ? levelOrder
            : 1; //Open level 1 if level not found

        SceneManager.LoadScene("LearningCenterLevel");
    }
}
