/*
 * Shared base for mission panels. SetDetails loads a mission's status for the current mode,
 * decides whether it is unlocked, stores its id, order text, tutorial flag and stars, then calls
 * the subclass's SetUI and works out the completion flags. OnSelectBtnClick logs the tap under a
 * label for the mode and lock state and records the selection. For unlocked missions it writes the
 * chosen mission into AccountManager and GameDataCtx, then hands off to the subclass's Selected.
 * SetDetails must run first, because learningCenterLevelManager is assigned only there.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SelectQuestionPanelBase : MonoBehaviour
{
    protected int questionId;
    protected string questionOrderString;
    protected bool isShowTutorial;
    protected bool isLastMissionOfChapter;
    protected bool isUnlocked;
    protected int noOfStarsCollected;
    protected bool isQuestionCompleted, isQuestionPerfectlyCompleted;
    protected QuestionInStagePopupInfo questionStageInfo;

    protected LearningCenterLevelManager learningCenterLevelManager;

    public void SetDetails(QuestionInLCStageDetails questionInStageDetails, bool isStageUnlocked)
    {
        LCQuestionStatus questionStatus = Singleton<AccountManager>.Instance.GetLevelManager_LC().GetQuestionStatus(questionInStageDetails.id, Singleton<AccountManager>.Instance.LCSelectedProgramType);

        // A mission is unlocked only when its stage is unlocked and the mission is either already
        // completed or the next active level.
        if (!isStageUnlocked)
            isUnlocked = false;
        else if (!questionStatus.isCompleted && !questionStatus.isNextActiveLevel)
            isUnlocked = false;
        else
            isUnlocked = true;


        questionId = questionInStageDetails.id;
        questionOrderString = questionInStageDetails.order;
        isShowTutorial = questionInStageDetails.showTutorial;

        // Each call appends this mission's id and order, each followed by a comma, to the shared
        // GameDataCtx strings; ids 12 and then 13 add "12,13,".
        GameDataCtx.stageIds = GameDataCtx.stageIds + questionId + ",";
        GameDataCtx.stageNums = GameDataCtx.stageNums + questionOrderString + ",";


        questionStageInfo = questionInStageDetails.info;

        noOfStarsCollected = questionStatus.collectedStars;

        if(learningCenterLevelManager == null)
            learningCenterLevelManager = FindObjectOfType<LearningCenterLevelManager>();

        // SetUI runs after every field it reads is set, and before the completion flags are worked
        // out.
        SetUI();

        SetCompletedStatus();
    }

    private void SetCompletedStatus()
    {
        // A perfect result implies completion, so the subclass's completion check runs only when
        // the perfect check fails.
        isQuestionPerfectlyCompleted = CheckIsPerfectlyCompleted();
        if(isQuestionPerfectlyCompleted)
            isQuestionCompleted = true;
        else
            isQuestionCompleted = CheckIsCompleted();
    }

    public bool GetIsQuestionCompleted()
    {
        return isQuestionCompleted;
    }

    public bool GetIsQuestionPerfectlyCompleted()
    {
        return isQuestionPerfectlyCompleted;
    }

    public void OnSelectBtnClick()
    {
        // In Explorer mode a tap on a locked single mission logs nothing, while collaboration taps
        // are logged whether locked or not.
        if(Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
        {
            if(GetIsCollaborationQuestion())
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, 
                    "Explorer Program", "tap_ExplorerProgram_Collaboration");

            else if(isUnlocked)
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, 
                    "Explorer Program", "tap_ExplorerProgram_Mission", questionId);
            
        }
        else if(Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
        {
            if(isUnlocked)
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, 
                    "Full Version", "tap_FullVersion_UnlockedMission", questionId);
            
            else
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, 
                    "Full Version", "tap_FullVersion_LockedMission", questionId);
        }
        else if(Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
        {
            // Logged as a guest when there is no token or IsGuestAccount equals 1.
            if(Singleton<AccountManager>.Instance.GetHasToken() == false || Singleton<AccountManager>.Instance.IsGuestAccount == 1)
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, 
                    "Hour Of Code Guest", "tap_HourOfCodeGuest_Mission", questionId);
            else
                Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, 
                    "Hour Of Code", "tap_HourOfCode_Mission", questionId);
            
        }


        // The select log reads the level and stage back from currentLevelInfo, so it records
        // whatever SetCurrentLevelInfo stores for these zero and null arguments.
        learningCenterLevelManager.SetCurrentLevelInfo(0, null, 0, null, questionId, questionOrderString);
        Singleton<MicroBehaviourManager>.instance.AddSelectQuestionLog(
            learningCenterLevelManager.currentLevelInfo.levelId,
            learningCenterLevelManager.currentLevelInfo.levelName,
            learningCenterLevelManager.currentLevelInfo.stageId,
            learningCenterLevelManager.currentLevelInfo.stageName,
            questionId,
            questionOrderString);

        // The chosen-mission state changes only for unlocked missions; a locked tap is logged but
        // keeps the previous choice.
        if (isUnlocked)
        {
            Singleton<AccountManager>.instance.ChosenLevelName = learningCenterLevelManager.currentLevelInfo.levelName;
            Singleton<AccountManager>.instance.ChosenChapterName = learningCenterLevelManager.currentLevelInfo.stageName;
            Singleton<AccountManager>.instance.ChosenStageName = questionOrderString;

            Singleton<AccountManager>.instance.ChosenStageId = questionId;
            Singleton<AccountManager>.instance.ChosenChapterId = learningCenterLevelManager.currentLevelInfo.stageId;
            // int.Parse throws unless the order text is a plain integer such as "4", so mission
            // order strings must be numeric.
            Singleton<AccountManager>.instance.ChosenStageNum = int.Parse(questionOrderString);

            Singleton<AccountManager>.instance.PlayerNumber = 0;
            Singleton<AccountManager>.instance.RoomId = "null";

            // Only single-player missions set isSinglePlayer; collaboration missions leave it as
            // it was.
            if(GetIsCollaborationQuestion() == false)
                GameDataCtx.isSinglePlayer = true;

            GameDataCtx.isShowTutorial = isShowTutorial;
        }
        
        // Called for locked missions too; each subclass decides what a locked tap does.
        Selected(isUnlocked);
    }

    /// <summary>
    /// Subclass hooks: the collaboration flag steers logging and isSinglePlayer, SetUI draws the
    /// panel, Selected handles a tap, and the two checks feed SetCompletedStatus.
    /// </summary>
    protected abstract bool GetIsCollaborationQuestion();
    protected abstract void SetUI();

    protected abstract void Selected(bool isQuestionUnlocked);
    protected abstract bool CheckIsCompleted();
    protected abstract bool CheckIsPerfectlyCompleted();
}
