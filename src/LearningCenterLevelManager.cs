/*
 * Drives the level and mission selection screen. Start prepares the UI for the selected program
 * type, then either enters a pending collaboration room or loads the level list. GetLevelList_LC
 * resolves the chosen level, rebuilds the level selector and calls GetStageList_LC. That starts
 * the CreateChapters coroutine, which builds the stage panels, pages back to a remembered stage,
 * picks the planet and sets up the certificate button. Tap handlers log under a category that
 * depends on the program type and guest status, then toggle panels. The chosen level and stage ids
 * live on the shared AccountManager singleton, while the level, stage and question ids and names
 * used in logs live in currentLevelInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene component for the selection screen. Start begins the loading chain, and OnDestroy removes
/// the static language handler if one was added.
/// </summary>
public class LearningCenterLevelManager : MonoBehaviour
{
    #region UI Related Variables
    public LearningCenterLevelUIManager uiManager;
    public GameObject playgroundPanel;
    public GameObject playWithFriendsButton;
    public Transform chapterParent;
    public GameObject levelSelectOverlay;
    public GameObject levelSelectDefaultFrame;
    public GameObject levelSelectDownBtn;
    public GameObject levelSelectUpBtn;
    public Text levelNumber;
    public Text levelName;
    public GameObject levelSelectPrefab;
    public Transform levelSelectParent;
    public Animator planetAnimator;
    public GameObject[] planets;
    public GameObject chapterPanelPrefab;
    public GameObject stageDescriptionPanel;
    public GameObject stageDescriptionPanelSmall;
    public GameObject cannotGetHOCCertPanel;
    public GameObject canGetHOCCertPanel;
    #endregion
    #region Currents
    /// <summary>
    /// Both values are written only by SetCurrentLevelDetails, which assigns them before it
    /// subscribes OnLangChanged, so the handler always has a level to draw.
    /// </summary>
    private LCLevelDetails currentLevelDetails;
    private int currentLevelOrder;
    /// <summary>
    /// Holds the ids and names that the close and play handlers pass to the question logs; stage
    /// and question fields keep earlier values until something overwrites them.
    /// </summary>
    public CurrentLevelInfo currentLevelInfo = new CurrentLevelInfo();
    #endregion
    #region Classes
    #region Enums
    /// <summary>
    /// Selects which content the swipe image panel is built with; None means the panel has not been
    /// built yet.
    /// </summary>
    enum DecreteSwipeImagePanelType
    {
        None,
        GetFullVersion
    }
    #endregion
    /// <summary>
    /// Marked serializable so Unity can show and store the public currentLevelInfo field in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class CurrentLevelInfo
    {
        public int levelId;
        public string levelName;
        public int stageId;
        public string stageName;
        public int questionId;
        public string questionName;
    }
    #endregion

    public DecreteSwipeImagePanelManager decreteSwipeImagePanelManager;
    public Sprite[] orderedGetFullVersionSpriteList;
    /// <summary>
    /// Makes sure OnLangChanged is added to the static event only once, and tells OnDestroy whether
    /// it must be removed.
    /// </summary>
    private bool isAddedLangChangeEvent = false;
    /// <summary>
    /// Remembers which content the swipe panel was last built with, so opening the same type again
    /// only calls Show instead of rebuilding.
    /// </summary>
    private DecreteSwipeImagePanelType currentDecreteSwipeImagePanelType = DecreteSwipeImagePanelType.None;
    /// <summary>
    /// Written in CreateChapters from the stage panels and read by the certificate button handler
    /// to choose between opening the certificate link and showing the locked panel.
    /// </summary>
    private bool isHOCProgramDone = false;

    /// <summary>
    /// Zero ids and null names mean leave unchanged, so callers can update only some fields. For
    /// example, SetCurrentLevelInfo(12, "2") replaces the level fields and keeps the stage and
    /// question fields already stored. As a result, an id of 0 can never be written through this
    /// method.
    /// </summary>
    public void SetCurrentLevelInfo(int levelId = 0, string levelName = null, int stageId = 0, string stageName = null, int questionId = 0, string questionName = null)
    {
        // Recreates the holder if the public field was set to null, so the field writes below
        // cannot throw.
        if (currentLevelInfo == null)
        {
            currentLevelInfo = new CurrentLevelInfo();
        }

        if (levelId != 0)
        {
            currentLevelInfo.levelId = levelId;
        }

        if (levelName != null)
        {
            currentLevelInfo.levelName = levelName;
        }

        if (stageId != 0)
        {
            currentLevelInfo.stageId = stageId;
        }

        if (stageName != null)
        {
            currentLevelInfo.stageName = stageName;
        }

        if (questionId != 0)
        {
            currentLevelInfo.questionId = questionId;
        }

        if (questionName != null)
        {
            currentLevelInfo.questionName = questionName;
        }
    }

    /// <summary>
    /// Taps are ignored until the learning-center tutorial state reaches 1, so nothing is logged
    /// and the panel stays shut.
    /// </summary>
    public void OnClickPlayWithFriendsButton()
    {
        if (Singleton<AccountManager>.instance.LearningCenterTutorialState < 1)
        {
            return;
        }
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "open_play_with_friends");
        Singleton<MicroBehaviourManager>.instance.AddClickPlayWithFriendsLog();
        ChangePlayWithFriendsPanelVisibility(true);
    }

    public void OnClickClosePlayWithFriends()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "close_play_with_friends");
        ChangePlayWithFriendsPanelVisibility(false);
    }

    public void OnClickOpenLevelSelection()
    {
        // No token, or IsGuestAccount equal to 1, counts as a guest for logging; the same test
        // decides the guest category in the Hour of Code handlers below.
        if (!Singleton<AccountManager>.Instance.GetHasToken() || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest", "view_FullVersionGuest_levels");
        }
        else
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version", "view_FullVersion_levels");
        }
        // Both logs are written before the hand-guide check, so the tap is recorded even when the
        // panel does not open.
        Singleton<MicroBehaviourManager>.instance.AddClickLCLevelListLog(Singleton<AccountManager>.Instance.LCSelectedProgramType);
        // Hand holding guide
        if (GameDataCtx.isShowMissionHand) return;
        // While the mission hand guide is showing, the return above keeps the level selection
        // panel closed.
        ChangeLevelSelectionPanelVisibility(true);
    }

    public void OnClickCloseLevelSelection()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "close_choose_level_panel");
        ChangeLevelSelectionPanelVisibility(false);
    }

    /// <summary>
    /// The log category follows the program type; any other type writes no button event but still
    /// writes the cancel log below. The questionId comes from currentLevelInfo, not from the panel.
    /// </summary>
    public void OnClickCloseStageDescription()
    {
        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram_Mission_CloseDesc", currentLevelInfo.questionId);
        } else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version", "tap_FullVersion_UnlockedMission_CloseDesc", currentLevelInfo.questionId);
        } else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
        {
            if (!Singleton<AccountManager>.Instance.GetHasToken() || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
            {
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code Guest", "tap_HourOfCodeGuest_Mission_CloseDesc", currentLevelInfo.questionId);
            }
            else
            {
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code", "tap_HourOfCode_Mission_CloseDesc", currentLevelInfo.questionId);
            }
        }
        // Sends every field of currentLevelInfo, including any stage or question values left over
        // from an earlier selection.
        Singleton<MicroBehaviourManager>.instance.AddCancelSelectQuestionLog(
            currentLevelInfo.levelId,
            currentLevelInfo.levelName,
            currentLevelInfo.stageId,
            currentLevelInfo.stageName,
            currentLevelInfo.questionId,
            currentLevelInfo.questionName);
        // Hand holding guide
        if (GameDataCtx.isShowMissionHand) return;
        // Reached only when the hand guide is off; otherwise the panel stays open after logging.
        CloseStageDescription();
    }

    /// <summary>
    /// Mirrors the large-panel close handler for the small panel; OpenDescriptionPanel decides
    /// which of the two panels is shown.
    /// </summary>
    public void OnClickCloseStageDescriptionSmall()
    {
        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram_Mission_CloseDesc", currentLevelInfo.questionId);
        }
        else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version", "tap_FullVersion_UnlockedMission_CloseDesc", currentLevelInfo.questionId);
        }
        else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
        {
            if (!Singleton<AccountManager>.Instance.GetHasToken() || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
            {
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code Guest", "tap_HourOfCodeGuest_Mission_CloseDesc", currentLevelInfo.questionId);
            }
            else
            {
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code", "tap_HourOfCode_Mission_CloseDesc", currentLevelInfo.questionId);
            }
        }
        Singleton<MicroBehaviourManager>.instance.AddCancelSelectQuestionLog(
            currentLevelInfo.levelId,
            currentLevelInfo.levelName,
            currentLevelInfo.stageId,
            currentLevelInfo.stageName,
            currentLevelInfo.questionId,
            currentLevelInfo.questionName);
        // Hand holding guide
        if (GameDataCtx.isShowMissionHand) return;
        CloseStageDescriptionSmall();
    }

    /// <summary>
    /// Unlike the close handlers, this one is not blocked by the hand guide;
    /// StageDescriptionGoToGame turns the guide off before loading the game.
    /// </summary>
    public void OnClickStageDescriptionPlayButton()
    {
        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram_Mission_StartButton", currentLevelInfo.questionId);
        }
        else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version", "tap_FullVersion_UnlockedMission_StartButton", currentLevelInfo.questionId);
        }
        else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
        {
            if (!Singleton<AccountManager>.Instance.GetHasToken() || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
            {
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code Guest", "tap_HourOfCodeGuest_Mission_StartButton", currentLevelInfo.questionId);
            }
            else
            {
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Hour Of Code", "tap_HourOfCode_Mission_StartButton", currentLevelInfo.questionId);
            }
        }
        Singleton<MicroBehaviourManager>.instance.AddPlayQuestionLog(
            currentLevelInfo.levelId,
            currentLevelInfo.levelName,
            currentLevelInfo.stageId,
            currentLevelInfo.stageName,
            currentLevelInfo.questionId,
            currentLevelInfo.questionName);
        StageDescriptionGoToGame();
    }

    public void OnBackToSelectProgramBtnClick()
    {
        // Declare no program type has been selected (initial state)
        Singleton<AccountManager>.Instance.LCSelectedProgramType = LCEnum.ProgramType.Undefined;
        // Refresh the scene.
        SceneManager.LoadScene("VerifyAppData");
    }

    /// <summary>
    /// Logs the tap to three sinks, then opens the swipe panel with the full-version content,
    /// building it only on first use.
    /// </summary>
    public void OnFullVersionLearnMoreBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest", "tap_FullVersionGuest_GetFullVersion");
        Singleton<MicroBehaviourManager>.Instance.AddClickGetFullVersionBtnLog();
        Singleton<CodingAnalyticsManager>.Instance.AddClickGetFullVersionBtnLog();
        ShowDecreteSwipeImagePanel(DecreteSwipeImagePanelType.GetFullVersion);
    }

    public void OnCloseCollaborationPanelBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram_Collaboration_BackButton");
        uiManager.HideCollaborationPanel();
    }

    public void OnExplorerProgramWelcomeMessageClassMindURLBtnClick()
    {
        GameManager.OpenURL("https://classroom.example", true);
    }

    public void OnExplorerProgramWelcomeMessageStartBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram_GetStarted");
        uiManager.HideExplorerProgramWelcomeMessagePopup();
    }

    /// <summary>
    /// Uses the same handler that the swipe panel's button receives, so both routes open the
    /// full-version page.
    /// </summary>
    public void OnExplorerProgramWelcomeMessageLearnMoreBtnClick()
    {
        GetFullVersionPanelBtnClicked();
    }

    /// <summary>
    /// The category is the guest variant when there is no token or the account is a guest.
    /// isHOCProgramDone, set during the last CreateChapters run, decides between opening the
    /// certificate link and showing the locked panel.
    /// </summary>
    public void OnHOCGetCertBtnClick()
    {
        var hocSideName = "Hour Of Code";
        if (!Singleton<AccountManager>.Instance.GetHasToken() || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
        {
            hocSideName = "Hour Of Code Guest";
        }
        if (isHOCProgramDone)
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, hocSideName, "tap_HourOfCode_GetCert");
            GameManager.OpenURL(GameDataConstant.HOCGetCertURL, true);
        }
        else
        {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, hocSideName, "tap_HourOfCode_GetCertLocked");
            cannotGetHOCCertPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Only hides the locked-certificate panel after logging; no other state changes.
    /// </summary>
    public void OnHOCCannotGetCertPanelCrossBtnClick()
    {
        var hocSideName = "Hour Of Code";
        if (!Singleton<AccountManager>.Instance.GetHasToken() || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
        {
            hocSideName = "Hour Of Code Guest";
        }
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, hocSideName, "tap_HourOfCode_GetCertLocked_CloseDesc");
        cannotGetHOCCertPanel.SetActive(false);
    }

    /// <summary>
    /// Closes the popup that CreateChapters shows once when the program is complete; the shown-once
    /// flag was already set there.
    /// </summary>
    public void OnHOCCanGetCertPanelConfirmBtnClick()
    {
        var hocSideName = "Hour Of Code";
        if (!Singleton<AccountManager>.Instance.GetHasToken() || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
        {
            hocSideName = "Hour Of Code Guest";
        }
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, hocSideName, "tap_HourOfCode_CanGetCert_OK");
        canGetHOCCertPanel.SetActive(false);
    }

    /// <summary>
    /// The loading screen is raised before the scene load so it covers the transition.
    /// </summary>
    public void OnARBoardGameBtnClick()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "AR Board Game", "tap_ARBoardGame");
        GeneralLoadingScreen.instance.ShowLoadingScreen();
        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.ARBoardGame);
    }

    /// <summary>
    /// Stores the current scene name in GameDataCtx before switching to the report scene.
    /// </summary>
    public void OnInAppReportBtnClick()
    {
        GameDataCtx.IAREntrySceneName = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene("InAppReport");
    }

    // Start is called before the first frame update
    void Start()
    {
        // Ads Player
        var isAdsPlayer = !Singleton<AccountManager>.Instance.IsFullVersionAccount;
        // Show In App Report Btn
        var showIARBtn = (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion && 
            (Singleton<AccountManager>.Instance.IsFullVersionAccount && GameDataCtx.isShowInAppReportBtn));
        // Any account that is not full version counts as an ads player. The report button needs
        // the FullVersion program, a full-version account and the GameDataCtx flag all to be true.
        // The UI is set up before any loading starts.
        uiManager.InitUI(Singleton<AccountManager>.Instance.LCSelectedProgramType, isAdsPlayer, showIARBtn);
        // Either jumps straight into a pending room game or starts the level list load; only the
        // second path shows the loading screen here.
        CheckForCollaborationGame();
        // Show Explorer Program welcome message popup if has not
        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer && !Singleton<AccountManager>.Instance.LCHasShownExplorerWelcome)
        {
            // The popup appears only while trial days remain, but the shown flag is set either
            // way, so an expired trial never shows it later.
            var trialDays = Singleton<AccountManager>.Instance.GetExplorerProgramTrialRemainingDays();
            if (trialDays > 0f)
            {
                uiManager.ShowExplorerProgramWelcomePopup(trialDays);
            }
            Singleton<AccountManager>.Instance.LCHasShownExplorerWelcome = true;
        }
    }

    /// <summary>
    /// LanguageManager's event is static, so it keeps a delegate to this object; removing it stops
    /// OnLangChanged from writing to Text components after the scene is gone.
    /// </summary>
    private void OnDestroy()
    {
        if (isAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent -= OnLangChanged;
        }
    }

    void CheckForCollaborationGame()
    {
        // Non-null room details mean a room is waiting; the level and stage lists are then never
        // built on this screen.
        var roomDetails = Singleton<LCGameSocket>.instance.GetRoomDetailsJson();

        if (roomDetails == null)
        {
            GetLevelList_LC();
        }
        else
        {
            // skip all Learning center level/stage selection lists
            Singleton<LCGameSocket>.instance.SaveGameDetailsAndGoIntoGame();
        }
    }

    public void SetPlayWithFriendsButtonActive(bool isActive)
    {
        playWithFriendsButton.SetActive(isActive);
    }

    void ChangePlayWithFriendsPanelVisibility(bool isShowPanel)
    {
        playgroundPanel.SetActive(isShowPanel);
    }

    /// <summary>
    /// The up button shows with the overlay and the down button shows only while it is closed, so
    /// exactly one of the two is active.
    /// </summary>
    void ChangeLevelSelectionPanelVisibility(bool isShowPanel)
    {
        levelSelectOverlay.SetActive(isShowPanel);
        levelSelectUpBtn.SetActive(isShowPanel);
        levelSelectDownBtn.SetActive(!isShowPanel);
    }

    #region New Version Logic
    /// <summary>
    /// Hides the chapter UI and shows the loading screen. The loading screen is hidden later by
    /// CreateChapters, or by onFailure for token errors. onSuccess is shared by the server path,
    /// the cached fallback and the free-version path.
    /// </summary>
    public void GetLevelList_LC()
    {
        uiManager.SetChapterPanelComponentsActive(false);
        chapterParent.gameObject.SetActive(false);
        GeneralLoadingScreen.instance.ShowLoadingScreen();
        Action onSuccess = () =>
        {
            List<LCLevelDetails> list = Singleton<AccountManager>.Instance.GetLevelManager_LC().GetLevelDetailsList();
            print("is guest account:::" + Singleton<AccountManager>.instance.IsGuestAccount);

            // ChosenLevelId of -1 means nothing has been chosen yet. In that case DefaultLevelId
            // is used if set, and otherwise the first level; an earlier choice is reused when
            // present.
            if (list.Count > 0)
            {
                // if this is the first time loading learning center
                if (AccountManager.instance.ChosenLevelId == -1)
                {
                    if (Singleton<AccountManager>.Instance.DefaultLevelId != -1)
                    {
                        SetChosenLevel(false, Singleton<AccountManager>.Instance.DefaultLevelId);
                    }
                    else
                    {
                        SetChosenLevel(true);
                    }
                }
                // if has selected level by programs/levels before
                else
                {
                    SetChosenLevel(false, AccountManager.instance.ChosenLevelId);
                }

            }
            else
            {
                // An empty list is only logged; the code still continues and asks for stages using
                // whatever ChosenLevelId already holds.
                Debug.LogError("no levels available");
            }

            // The level order number, not a display name, is stored as levelName; for example,
            // ChosenLevelKey 2 becomes "2".
            SetCurrentLevelInfo(AccountManager.instance.ChosenLevelId, AccountManager.instance.ChosenLevelKey.ToString());
            SetLevelDetails(list);
            // Passing true lets CreateChapters page back to the stage stored in ChosenChapterId.
            GetStageList_LC(false, currentLevelInfo.levelId, currentLevelInfo.levelName, true);
        };
        // None does nothing, and token errors only hide the loading screen. Every other error
        // first tries cached progress for the current program type, then falls back to a network
        // error popup.
        Action<AccountManager.ErrorType> onFailure = (errorType) =>
        {
            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                    break;
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenInvalid:
                    GeneralLoadingScreen.instance.HideLoadingScreen();
                    break;
                default:
                    // When ApplyCachedStatus reports success, onSuccess runs exactly as if the
                    // server call had returned.
                    if (Singleton<AccountManager>.Instance.GetLevelManager_LC().ApplyCachedStatus(Singleton<AccountManager>.Instance.LCSelectedProgramType))
                    {
                        print("Applied cached status.");
                        onSuccess();
                    }
                    else
                    {
                        // The retry callback is this method, so a retry repeats the whole load,
                        // including the loading screen.
                        GameManager.PopupGeneralNetworkErrorPanel(false, true, GetLevelList_LC);
                    }
                    break;
            }
        };
        // Get Player Level List For FullVersion Players
        // LCLevelManager will be loaded from cache if has any
        if (Singleton<AccountManager>.Instance.IsFullVersionAccount ||
            Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode ||
            (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer && Singleton<AccountManager>.Instance.GetExplorerProgramTrialRemainingDays() > 0f))
        {
            // UpdateUserProgress receives both callbacks and decides which one runs; the Explorer
            // program uses this path only while trial days remain.
            Singleton<AccountManager>.Instance.UpdateUserProgress(onSuccess, onFailure);
        }
        // Get Player Level List For Free Version Players
        // LCLevelManager will be loaded from Resources (default config)
        else
        {
            // Runs synchronously, so the level list is built in the same frame; CreateChapters
            // hides the loading screen after its wait.
            onSuccess();
        }
    }


    //sets chosenLevelId and chosenLevelKey
    //if isFirstLevel true, pick first level 
    //if isFirstLevel false and tryChsoenLevelId is -1, pick first in list
    void SetChosenLevel(bool isFirstLevel, int tryChosenLevelId = -1)
    {
        // -1 marks that no valid order has been found yet.
        int levelOrder = -1;
        if (!isFirstLevel)
        {
            // GetLevelOrderById returns -1 for an unknown id. For example, an id found at order 3
            // gives ChosenLevelId equal to that id and ChosenLevelKey 3.
            int orderTest = AccountManager.instance.GetLevelManager_LC().GetLevelOrderById(tryChosenLevelId);
            if (orderTest != -1)
            {
                levelOrder = orderTest;
            }
        }

        // With no valid order, the first level is used: ChosenLevelKey becomes 1 and the id is
        // looked up by that order, even when an unknown id was requested.
        if (levelOrder == -1)
        {
            levelOrder = 1;
            AccountManager.instance.ChosenLevelId = AccountManager.instance.GetLevelManager_LC().GetLevelIdByOrder(levelOrder);
            AccountManager.instance.ChosenLevelKey = levelOrder;
        }
        else
        {
            AccountManager.instance.ChosenLevelId = tryChosenLevelId;
            AccountManager.instance.ChosenLevelKey = levelOrder;
        }

        print("AccountManager.instance.ChosenLevelId = " + AccountManager.instance.ChosenLevelId);
        print("AccountManager.instance.ChosenLevelKey = " + AccountManager.instance.ChosenLevelKey);
    }


    /// <summary>
    /// Labels are drawn with the real order, but any order above 3 is stored as key 1. For example,
    /// order 5 shows "Lv 5" while SetCorrectPlanet later uses planet index 1. Stages are not
    /// reloaded here.
    /// </summary>
    public void UpdateLevelFrameDetail(int levelOrder, LCLevelDetails levelDetails)
    {
        SetCurrentLevelDetails(levelOrder, levelDetails);

        if (levelOrder > 3)
            levelOrder = 1;

        AccountManager.instance.ChosenLevelKey = levelOrder;

        // Hides the island and chapter UI and closes the selector; nothing here shows them again.
        planetAnimator.Play("Hide3DIsland");

        uiManager.SetChapterPanelComponentsActive(false);
        chapterParent.gameObject.SetActive(false);

        ChangeLevelSelectionPanelVisibility(false);
    }

    /// <summary>
    /// Explorer always uses planet 0 and aura 0 without the show animation. Other programs use
    /// ChosenLevelKey and reset it to 1 when it is out of range, so index 0 is never chosen for
    /// them. For example, key 2 with four planets shows planets[2], while key 7 shows planets[1].
    /// </summary>
    public void SetCorrectPlanet()
    {
        foreach (GameObject go in planets)
            go.SetActive(false);

        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
        {
            planets[0].SetActive(true);
            uiManager.SetBackgroundAuraColor(0);
        } else
        {
            int index = AccountManager.instance.ChosenLevelKey;
            if (index >= planets.Length || index < 1)
                index = 1;

            planets[index].SetActive(true);
            uiManager.SetBackgroundAuraColor(index);
            planetAnimator.Play("Show3DIsland");
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so old entries remain briefly alongside the
    /// new ones. Orders start at 1, and only the last entry is not expandable; for three levels,
    /// orders 1 and 2 expand and 3 does not.
    /// </summary>
    void SetLevelDetails(List<LCLevelDetails> levelDetailsList)
    {
        int order = 1;
        foreach (Transform child in levelSelectParent.transform)
            Destroy(child.gameObject);

        foreach (LCLevelDetails levelDetails in levelDetailsList)
        {
            GameObject newLevelSelect = Instantiate(levelSelectPrefab, levelSelectParent, false);
            newLevelSelect.transform.localScale = Vector3.one;

            bool isExpandable = true;

            if (order == levelDetailsList.Count)
                isExpandable = false;

            newLevelSelect.GetComponent<LevelSelect>().SetLevelDetail(order, isExpandable, levelDetails);

            // Only the entry matching ChosenLevelId updates the header; if none matches, the
            // labels keep their previous text.
            if (AccountManager.instance.ChosenLevelId == levelDetails.id)
            {
                SetCurrentLevelDetails(order, levelDetails);
            }

            order += 1;
        }
    }

    /// <summary>
    /// Adds the language handler on the first call only, then calls it directly so the labels are
    /// drawn at once.
    /// </summary>
    void SetCurrentLevelDetails(int levelOrder, LCLevelDetails levelDetails)
    {
        currentLevelDetails = levelDetails;
        currentLevelOrder = levelOrder;

        if (!isAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent += OnLangChanged;
            isAddedLangChangeEvent = true;
        }
        OnLangChanged();
    }

    /// <summary>
    /// Shows "Lv" plus the order and the part of the level name after the last dash, trimmed. For
    /// example, "Level 2 - Forest" becomes "Forest", and a name with no dash is shown whole. When
    /// the current language is empty, the root language text and font are used.
    /// </summary>
    void OnLangChanged()
    {
        levelNumber.text = "Lv " + currentLevelOrder;

        var levelNameInCurrentLang = currentLevelDetails.levelName.GetCurrentLangValue();

        string[] levelSplittedName;
        if (!string.IsNullOrEmpty(levelNameInCurrentLang))
        {
            levelSplittedName = levelNameInCurrentLang.Split(new string[] { "-" }, StringSplitOptions.None);
            levelName.font = Singleton<LanguageManager>.instance.GetFont();
        } else
        {
            levelSplittedName = currentLevelDetails.levelName.GetValue(GameSetting.GetRootLanguage()).Split(new string[] { "-" }, StringSplitOptions.None);
            levelName.font = Singleton<LanguageManager>.instance.GetFont(GameSetting.GetRootLanguage());
        }

        levelName.text = levelSplittedName[levelSplittedName.Length - 1].Trim();

    }


    /// <summary>
    /// Only the level fields of currentLevelInfo change here, and chosenLevelNumber is stored as
    /// levelName. The selection log is written before the stages are built, and the selector closes
    /// at once while the coroutine runs.
    /// </summary>
    public void GetStageList_LC(bool isManuallyClicked, int chosenLevelId, string chosenLevelNumber, bool isTryMatchStageId)
    {
        SetCurrentLevelInfo(chosenLevelId, chosenLevelNumber);
        Singleton<MicroBehaviourManager>.instance.AddSelectLCLevelLog(isManuallyClicked, Singleton<AccountManager>.Instance.LCSelectedProgramType, currentLevelInfo.levelId, currentLevelInfo.levelName);
        List<LCStageDetails> stageDetailList = AccountManager.instance.GetLevelManager_LC().GetStageDetailsList(chosenLevelId);
        StartCoroutine(CreateChapters(stageDetailList, isTryMatchStageId));
        ChangeLevelSelectionPanelVisibility(false);
    }

    /// <summary>
    /// The parent stays inactive during the rebuild. A ChosenChapterId of -1 turns off stage
    /// matching, so paging starts at 0.
    /// </summary>
    IEnumerator CreateChapters(List<LCStageDetails> stageDetailsList, bool isTryMatchStageId)
    {
        chapterParent.gameObject.SetActive(false);
        foreach (Transform child in chapterParent)
            Destroy(child.gameObject);

        if (AccountManager.instance.ChosenChapterId == -1)
        {
            isTryMatchStageId = false;
        }

        int initIndex = -1;

        if (stageDetailsList != null)
        {
            print("Count of StageDetailsList :: " + stageDetailsList.Count);
            int i = 0;
            foreach (LCStageDetails stageDetails in stageDetailsList)
            {
                GameObject newChapter = Instantiate(chapterPanelPrefab, chapterParent, false);
                newChapter.transform.localScale = Vector3.one;
                newChapter.GetComponent<ChapterPanel>().SetChapterDetails(stageDetails);

                // check if current program is Hour Of Code
                if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
                {
                    // Overwritten on every Hour of Code stage, so it ends up holding the
                    // completion state of the last stage in the list; a null list leaves the
                    // earlier value.
                    isHOCProgramDone = newChapter.GetComponent<ChapterPanel>().GetIsStageCompleted();
                }

                // initIndex is the zero-based position of the remembered stage; a match on the
                // third stage gives 2.
                if (isTryMatchStageId && AccountManager.instance.ChosenChapterId == stageDetails.id)
                {
                    initIndex = i;
                }

                i++;
            }
        }

        // The wait spans at least one frame, so the destroyed old panels are gone before the
        // chapter UI is shown and paged.
        yield return new WaitForSeconds(0.5f);
        GeneralLoadingScreen.instance.HideLoadingScreen();

        uiManager.SetChapterPanelComponentsActive(true);

        if (isTryMatchStageId && initIndex != -1)
        {
            chapterParent.GetComponent<ChapterPanelPaging>().InitPanels(initIndex);
        }
        else
        {
            // With no match, paging starts at 0 and the stored stage id is cleared, so the next
            // rebuild does not try to match it again.
            chapterParent.GetComponent<ChapterPanelPaging>().InitPanels(0);
            Singleton<AccountManager>.Instance.ChosenChapterId = -1;
        }

        // Change planet
        SetCorrectPlanet();

        // is HOC Program
        if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
        {
            // The certificate button appears only for Hour of Code, with its state taken from
            // isHOCProgramDone; the ready popup is shown once per account flag.
            uiManager.SetHOCCertBtnActive(true, isHOCProgramDone);
            if (isHOCProgramDone && !Singleton<AccountManager>.Instance.LCHasShownCanGetHOCCertMessage)
            {
                // Show HOC can get cert message popups
                canGetHOCCertPanel.SetActive(true);
                Singleton<AccountManager>.Instance.LCHasShownCanGetHOCCertMessage = true;
            }
        }
        else
        {
            // HOC Cert Btn Active = false
            uiManager.SetHOCCertBtnActive(false, false);
        }
    }

    void CloseStageDescription()
    {
        stageDescriptionPanel.SetActive(false);
    }

    void CloseStageDescriptionSmall()
    {
        stageDescriptionPanelSmall.SetActive(false);
    }

    /// <summary>
    /// With no entries, or a first entry whose image and text are both empty in the current
    /// language, the large panel shows only the objective and the default image. Text without an
    /// image uses the small panel; any other case uses the large panel. The objective falls back to
    /// the root language when empty.
    /// </summary>
    public void OpenDescriptionPanel(QuestionInStagePopupInfo stageInfo)
    {
        print("stage info ::" + stageInfo.imagesAndText.Count);
        if (stageInfo.imagesAndText.Count == 0)
        {
            string objectiveInCurrentLang = stageInfo.objective.GetCurrentLangValue();
            if (!string.IsNullOrEmpty(objectiveInCurrentLang))
            {
                SetNoImageTextDescriptionPanel(objectiveInCurrentLang);
            }
            else
            {
                // Fallback back to Root language
                SetNoImageTextDescriptionPanel(stageInfo.objective.GetValue(GameSetting.GetRootLanguage()), true);
            }
        }
        else if (stageInfo.imagesAndText.Count > 0)
        {
            if (string.IsNullOrEmpty(stageInfo.imagesAndText[0].image.GetCurrentLangValue()) && string.IsNullOrEmpty(stageInfo.imagesAndText[0].text.GetCurrentLangValue()))
            {
                string objectiveInCurrentLang = stageInfo.objective.GetCurrentLangValue();
                if (!string.IsNullOrEmpty(objectiveInCurrentLang))
                {
                    SetNoImageTextDescriptionPanel(stageInfo.objective.GetCurrentLangValue());
                }
                else
                {
                    // Fallback back to Root language
                    SetNoImageTextDescriptionPanel(stageInfo.objective.GetValue(GameSetting.GetRootLanguage()), true);
                }
            }
            else
            {
                StageDescriptionPanel sdp = null;
                print("stageInfo.imagesAndText [0].image :: " + stageInfo.imagesAndText[0].image.GetCurrentLangValue());
                print("stageInfo.imagesAndText [0].text :: " + stageInfo.imagesAndText[0].text.GetCurrentLangValue());
                if (string.IsNullOrEmpty(stageInfo.imagesAndText[0].image.GetCurrentLangValue()) && !string.IsNullOrEmpty(stageInfo.imagesAndText[0].text.GetCurrentLangValue()))
                {
                    sdp = stageDescriptionPanelSmall.GetComponent<StageDescriptionPanel>();
                    stageDescriptionPanelSmall.SetActive(true);
                }
                else
                {
                    sdp = stageDescriptionPanel.GetComponent<StageDescriptionPanel>();
                    stageDescriptionPanel.SetActive(true);
                }
                string objectiveInCurrentLang = stageInfo.objective.GetCurrentLangValue();
                if (!string.IsNullOrEmpty(objectiveInCurrentLang))
                {
                    sdp.SetObjectiveText(stageInfo.objective.GetCurrentLangValue());
                }
                else
                {
                    sdp.SetObjectiveText(stageInfo.objective.GetValue(GameSetting.GetRootLanguage()));
                }
                // This tests text for null, not empty, so an empty current-language text is still
                // used; the root language is used only when the value is null.
                if (stageInfo.imagesAndText[0].text.GetCurrentLangValue() != null)
                {
                    sdp.SetImageText(stageInfo.imagesAndText[0].text.GetCurrentLangValue(), stageInfo.imagesAndText[0].image.GetCurrentLangValue());
                }
                else
                {
                    // Fallback back to Root language
                    sdp.SetImageText(stageInfo.imagesAndText[0].text.GetValue(GameSetting.GetRootLanguage()), stageInfo.imagesAndText[0].image.GetValue(GameSetting.GetRootLanguage()), true);
                }
            }
        }
    }

    /// <summary>
    /// Always uses the large panel with empty text and the default stage image; isRootLanguage is
    /// passed along to the panel.
    /// </summary>
    void SetNoImageTextDescriptionPanel(string objective, bool isRootLanguage = false)
    {
        print("no image and text ");
        StageDescriptionPanel sdp = stageDescriptionPanel.GetComponent<StageDescriptionPanel>();
        stageDescriptionPanel.SetActive(true);

        sdp.SetObjectiveText(objective);
        sdp.SetImageText("", GameDataConstant.defaultStageImagePopUp, isRootLanguage);
    }

    /// <summary>
    /// Sets the GameDataCtx flags for single-player, non-developer play with the hand guide off
    /// before loading the game scene under the loading screen.
    /// </summary>
    void StageDescriptionGoToGame()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "enter_stage");
        GeneralLoadingScreen.instance.ShowLoadingScreen();

        GameDataCtx.isDeveloperMode = false;
        GameDataCtx.isSinglePlayer = true;
        GameDataCtx.isShowMissionHand = false;
        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
    }
    #endregion

    /// <summary>
    /// Lets the UI manager choose the template from the current program type and the collaboration
    /// flag.
    /// </summary>
    public GameObject GetMissionPanelTemplate(bool isCollaboration)
    {
        return uiManager.GetMissionPanelTemplate(Singleton<AccountManager>.Instance.LCSelectedProgramType, isCollaboration);
    }

    public void ShowCollaborationPanel()
    {
        uiManager.ShowCollaborationPanel();
    }

    /// <summary>
    /// The same type reuses the panel that is already built. A type with no settings, such as None,
    /// leaves the panel hidden and the stored type unchanged.
    /// </summary>
    private void ShowDecreteSwipeImagePanel(DecreteSwipeImagePanelType type)
    {
        if (currentDecreteSwipeImagePanelType == type)
        {
            decreteSwipeImagePanelManager.Show();
        }
        else
        {
            var settings = GetDecreteSwipeImagePanelSettings(type);
            if (settings != null)
            {
                decreteSwipeImagePanelManager.InitAndShow(settings);
                currentDecreteSwipeImagePanelType = type;
            }
        }
    }

    /// <summary>
    /// Sprites are added in inspector order and description keys in numbered order. The title,
    /// button text and callback are passed to the settings with both flags set to true, and any
    /// type other than GetFullVersion returns null.
    /// </summary>
    DecreteSwipeImagePanelManager.Settings GetDecreteSwipeImagePanelSettings(DecreteSwipeImagePanelType type)
    {
        List<Sprite> imgList = new List<Sprite>();
        List<string> descList = new List<string>();

        switch (type)
        {
            case DecreteSwipeImagePanelType.GetFullVersion:
                imgList.AddRange(orderedGetFullVersionSpriteList);
                descList.Add("GET_FULL_VERSION_PANEL_DESCRIPTION_1");
                descList.Add("GET_FULL_VERSION_PANEL_DESCRIPTION_2");
                descList.Add("GET_FULL_VERSION_PANEL_DESCRIPTION_3");
                descList.Add("GET_FULL_VERSION_PANEL_DESCRIPTION_4");
                return new DecreteSwipeImagePanelManager.Settings(
                    imgList, descList,
                    true, true,
                    "GET_FULL_VERSION_PANEL_TITLE",
                    "LEARN_MORE",
                    GetFullVersionPanelBtnClicked);
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// The extra string is passed to OpenURL along with the full-version address.
    /// </summary>
    private void GetFullVersionPanelBtnClicked()
    {
        GameManager.OpenURL(GameDataConstant.LCGetFullVersionURL, true, "click-learn-more-button");
    }
}
