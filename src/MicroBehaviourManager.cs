/*
 * Turns user actions in the game into JSON tracker entries and hands each one to the inherited
 * upload queue. Each public Add...Log method calls the private AddLog with a LogType, two flags
 * and a positional argument list. AddLog first drops the event if analytics is disabled, or if it
 * is an in-game type while not in single-player mode. Otherwise it builds a root node, and
 * ConstructContentNodeDetails picks a Construct...NodeDetails builder by LogType. The builders
 * fill the content node through small Add...ToNode helpers. The finished entry may also be
 * mirrored to web analytics, and is then stored as a string by the base class.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The base class takes this type as its own generic argument and provides the root-node helpers,
/// the content-node lookup and the queue-and-send step used in AddLog.
/// </summary>
public class MicroBehaviourManager : PLLogAnalyticsBase<MicroBehaviourManager>
{
    #region LogType
    /// <summary>
    /// Each value selects exactly one case in ConstructContentNodeDetails. That switch has no
    /// default, so a new value without a matching case still produces an entry, but its content
    /// node is left unfilled.
    /// </summary>
    public enum LogType
    {
        ViewSplash,
        ClickLogin,
        ClickLoginGoBtn,
        ClickLoginCrossBtn,
        ViewLoginError,
        ClickPlayWithFriends,
        ClickSetting,
        ClickSettingMusic,
        ClickSettingSound,
        ClickSettingLanguage,
        ClickSettingLogout,
        ClickSettingCrossBtn,
        SelectProgramType,
        ClickLevelList,
        SelectLevel,
        SelectStage,
        SelectQuestion,
        PlayQuestion,
        CancelSelectQuestion,
        AcceptedDragCommand,
        RejectedDragCommand,
        LoopIfSpecialTarget,
        LoopDetails,
        IfDetails,
        SwitchPanel,
        ResetPanel,
        GeneralAction,
        StartEndGame,
        ViewResultPanel,
        ResultPanelDifficulty,
        ResultPanelMainMenuBtn,
        ResultPanelRestartBtn,
        ResultPanelNextBtn,
        /// <summary>
        /// Not in InGameLogTypeList, so tutorial entries are still recorded in multiplayer, unlike
        /// the command and result-panel events.
        /// </summary>
        Tutorial,
        ClickGetFullVersionBtn,
        SelectGetFullVersionUpsellPopup,
    }
    #endregion

    #region In Game LogType Definition
    /// <summary>
    /// Log types that AddLog drops when GameDataCtx.isSinglePlayer is false. Membership is checked
    /// with a linear Contains on every call, which is fine for this short list.
    /// </summary>
    private static readonly List<MicroBehaviourManager.LogType> InGameLogTypeList = new List<MicroBehaviourManager.LogType>()
    {
        MicroBehaviourManager.LogType.AcceptedDragCommand,
        MicroBehaviourManager.LogType.RejectedDragCommand,
        MicroBehaviourManager.LogType.LoopIfSpecialTarget,
        MicroBehaviourManager.LogType.LoopDetails,
        MicroBehaviourManager.LogType.IfDetails,
        MicroBehaviourManager.LogType.SwitchPanel,
        MicroBehaviourManager.LogType.ResetPanel,
        MicroBehaviourManager.LogType.GeneralAction,
        MicroBehaviourManager.LogType.StartEndGame,
        MicroBehaviourManager.LogType.ViewResultPanel,
        MicroBehaviourManager.LogType.ResultPanelDifficulty,
        MicroBehaviourManager.LogType.ResultPanelMainMenuBtn,
        MicroBehaviourManager.LogType.ResultPanelRestartBtn,
        MicroBehaviourManager.LogType.ResultPanelNextBtn,
    };
    #endregion

    #region Base Funciton
    /// <summary>
    /// Override through which this manager reports its entries to the base class as the
    /// MicroBehaviour kind.
    /// </summary>
    protected override PLLogAnalyticsDetails.LogType GetLogType()
    {
        return PLLogAnalyticsDetails.LogType.MicroBehaviour;
    }
    #endregion

    #region Login / CommonScene
    /// <summary>
    /// The second argument (true) also sends this event to web analytics. The third (false) builds
    /// the root node without in-game details.
    /// </summary>
    public void AddViewSplashLog()
    {
        AddLog(MicroBehaviourManager.LogType.ViewSplash, true, false);
    }

    /// <summary>
    /// Click events like this one carry a fixed action_text and no ids, so no extra arguments are
    /// passed.
    /// </summary>
    public void AddClickLoginLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickLogin, false, false);
    }

    /// <summary>
    /// The program type travels as additionalInfo[0] and is turned into the action_text by the
    /// notation helper.
    /// </summary>
    public void AddSelectLCProgramTypeLog(LCEnum.ProgramType programType)
    {
        AddLog(MicroBehaviourManager.LogType.SelectProgramType, false, false, programType);
    }

    /// <summary>
    /// Same shape as the program-type log, but with a different action_text helper.
    /// </summary>
    public void AddClickLCLevelListLog(LCEnum.ProgramType programType)
    {
        AddLog(MicroBehaviourManager.LogType.ClickLevelList, false, false, programType);
    }

    public void AddClickPlayWithFriendsLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickPlayWithFriends, false, false);
    }

    public void AddClickSettingLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickSetting, false, false);
    }

    public void AddClickSettingMusicLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickSettingMusic, false, false);
    }

    public void AddClickSettingSoundLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickSettingSound, false, false);
    }

    public void AddClickSettingLanguageLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickSettingLanguage, false, false);
    }

    public void AddClickSettingLogoutLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickSettingLogout, false, false);
    }

    public void AddClickSettingCrossBtnLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickSettingCrossBtn, false, false);
    }

    public void AddClickLoginGoBtnLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickLoginGoBtn, false, false);
    }

    public void AddClickLoginCrossBtnLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickLoginCrossBtn, false, false);
    }

    /// <summary>
    /// One of the few non-in-game events sent to analytics; its action is Default rather than
    /// Click, so the analytics touch type stays Unknown.
    /// </summary>
    public void AddViewLoginErrorLog()
    {
        AddLog(MicroBehaviourManager.LogType.ViewLoginError, true, false);
    }

    /// <summary>
    /// Argument order here (flag, program type, level id, level name) must match indices 0 to 3
    /// read back in the SelectLevel case of the dispatcher.
    /// </summary>
    public void AddSelectLCLevelLog(
        bool isManuallySelect,
        LCEnum.ProgramType programType,
        int levelId,
        string levelName)
    {
        AddLog(MicroBehaviourManager.LogType.SelectLevel, false, false, isManuallySelect, programType, levelId, levelName);
    }

    /// <summary>
    /// Order is flag, level id, level name, stage id, stage name, which matches indices 0 to 4 in
    /// the SelectStage case.
    /// </summary>
    public void AddSelectStageLog(
        bool isManuallySelect,
        int levelId,
        string levelName,
        int stageId,
        string stageName)
    {
        AddLog(MicroBehaviourManager.LogType.SelectStage, false, false, isManuallySelect, levelId, levelName, stageId, stageName);
    }

    /// <summary>
    /// The six level/stage/question arguments form the shared layout that the question and
    /// result-panel cases all unpack as int, string, int, string, int, string.
    /// </summary>
    public void AddSelectQuestionLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.SelectQuestion, false, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    /// <summary>
    /// Same six-argument layout as SelectQuestion; only the LogType and the action_text helper
    /// differ.
    /// </summary>
    public void AddPlayQuestionLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.PlayQuestion, false, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    /// <summary>
    /// Same six-argument layout; not an in-game type, so it is recorded in multiplayer too.
    /// </summary>
    public void AddCancelSelectQuestionLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.CancelSelectQuestion, false, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    /// <summary>
    /// This event is both in the in-game list and sent to analytics, yet it passes false for
    /// in-game root details; the ids are written into the content node instead.
    /// </summary>
    public void AddViewResultPanelLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.ViewResultPanel, true, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    /// <summary>
    /// Sent to analytics like ViewResultPanel, but its Click action makes the analytics touch type
    /// TouchUp.
    /// </summary>
    public void AddClickResultPanelDifficultyLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.ResultPanelDifficulty, true, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    /// <summary>
    /// The main-menu, restart and next result-panel logs differ only in LogType and action_text
    /// helper, and none of them go to analytics.
    /// </summary>
    public void AddClickResultPanelMainMenuLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.ResultPanelMainMenuBtn, false, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    public void AddClickResultPanelRestartBtnLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.ResultPanelRestartBtn, false, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    public void AddClickResultPanelNextBtnLog(
        int levelId,
        string levelName,
        int stageId,
        string stageName,
        int questionId,
        string questionName)
    {
        AddLog(MicroBehaviourManager.LogType.ResultPanelNextBtn, false, false, levelId, levelName, stageId, stageName, questionId, questionName);
    }

    /// <summary>
    /// Produces a Click entry with a constant action_text and no further fields.
    /// </summary>
    public void AddClickGetFullVersionBtnLog()
    {
        AddLog(MicroBehaviourManager.LogType.ClickGetFullVersionBtn, false, false);
    }

    /// <summary>
    /// isManuallySelect decides between Click and Default in the builder. popupNo only feeds the
    /// action_text helper.
    /// </summary>
    public void AddSelectGetFullVersionUpsellPopupLog(bool isManuallySelect, int popupNo)
    {
        AddLog(MicroBehaviourManager.LogType.SelectGetFullVersionUpsellPopup, false, false, isManuallySelect, popupNo);
    }
    #endregion

    #region In Game
    /// <summary>
    /// Passes false for the root-node details flag, but forwards isNeedInGameDetailsLog as
    /// additionalInfo[0]. There it decides whether AccountManager's chosen ids are copied into the
    /// content node.
    /// </summary>
    public void AddTutorialLog(MicroBehaviourEnum.Tutorial tutorialType, bool isNeedInGameDetailsLog = true)
    {
        AddLog(MicroBehaviourManager.LogType.Tutorial, true, false, isNeedInGameDetailsLog, tutorialType);
    }

    /// <summary>
    /// Accepted drag: seven values go to indices 0 to 6 of the AcceptedDragCommand case. The true
    /// third flag asks for in-game details on the root node.
    /// </summary>
    public void AddDragCommandLog(
        bool isGetCommand,
        CommandManager.CommandActions commandAction,
        MicroBehaviourEnum.Panel acceptedPanel,
        int acceptedCommandOrder,
        CommandManager.EntireAnswerJSON entireAnswer_Main,
        CommandManager.EntireAnswerJSON entireAnswer_F1,
        CommandManager.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.AcceptedDragCommand, false, true, isGetCommand, commandAction, acceptedPanel, acceptedCommandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }

    #region compatible with old interface
    /// <summary>
    /// Overload taking the CommandDetails and CommandManagerDetails types. It forwards the same log
    /// type, flags and argument order as the overload above.
    /// </summary>
    public void AddDragCommandLog(
        bool isGetCommand,
        CommandDetails.CommandActions commandAction,
        MicroBehaviourEnum.Panel acceptedPanel,
        int acceptedCommandOrder,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.AcceptedDragCommand, false, true, isGetCommand, commandAction, acceptedPanel, acceptedCommandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }
    #endregion

    /// <summary>
    /// Rejected drag: told apart from the accepted overload by the extra reason and rejected
    /// panel/order parameters. The ten values map to indices 0 to 9 of the RejectedDragCommand
    /// case.
    /// </summary>
    public void AddDragCommandLog(
        bool isGetCommand,
        CommandManager.CommandActions commandAction,
        MicroBehaviourEnum.RejectedReason rejectedReason,
        MicroBehaviourEnum.Panel acceptedPanel,
        int acceptedCommandOrder,
        MicroBehaviourEnum.Panel rejectedPanel,
        int rejectedCommandOrder,
        CommandManager.EntireAnswerJSON entireAnswer_Main,
        CommandManager.EntireAnswerJSON entireAnswer_F1,
        CommandManager.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.RejectedDragCommand, false, true, isGetCommand, commandAction, rejectedReason, acceptedPanel, acceptedCommandOrder, rejectedPanel, rejectedCommandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }

    #region compatible with old interface
    /// <summary>
    /// Same forwarding as the rejected overload above, using the CommandDetails and
    /// CommandManagerDetails parameter types.
    /// </summary>
    public void AddDragCommandLog(
        bool isGetCommand,
        CommandDetails.CommandActions commandAction,
        MicroBehaviourEnum.RejectedReason rejectedReason,
        MicroBehaviourEnum.Panel acceptedPanel,
        int acceptedCommandOrder,
        MicroBehaviourEnum.Panel rejectedPanel,
        int rejectedCommandOrder,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.RejectedDragCommand, false, true, isGetCommand, commandAction, rejectedReason, acceptedPanel, acceptedCommandOrder, rejectedPanel, rejectedCommandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }
    #endregion

    /// <summary>
    /// The AddLoopIfSpecialLog overloads are chosen by the first parameter's compile-time type.
    /// SpecialTarget gives LoopIfSpecialTarget, a loop type gives LoopDetails, and an if type gives
    /// IfDetails.
    /// </summary>
    public void AddLoopIfSpecialLog(
        MicroBehaviourEnum.SpecialTarget specialTarget,
        MicroBehaviourEnum.Panel panel,
        int commandOrder,
        CommandManager.EntireAnswerJSON entireAnswer_Main,
        CommandManager.EntireAnswerJSON entireAnswer_F1,
        CommandManager.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.LoopIfSpecialTarget, false, true, specialTarget, panel, commandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }

    #region compatible with old interface
    /// <summary>
    /// CommandDetails/CommandManagerDetails form of the SpecialTarget overload, with the same log
    /// type and order.
    /// </summary>
    public void AddLoopIfSpecialLog(
        MicroBehaviourEnum.SpecialTarget specialTarget,
        MicroBehaviourEnum.Panel panel,
        int commandOrder,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.LoopIfSpecialTarget, false, true, specialTarget, panel, commandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }
    #endregion

    /// <summary>
    /// A loop type as the first argument records a LoopDetails event rather than a special-target
    /// one.
    /// </summary>
    public void AddLoopIfSpecialLog(
        CommandManager.LoopTypeEnum setLoopDetails,
        MicroBehaviourEnum.Panel panel,
        int commandOrder,
        CommandManager.EntireAnswerJSON entireAnswer_Main,
        CommandManager.EntireAnswerJSON entireAnswer_F1,
        CommandManager.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.LoopDetails, false, true, setLoopDetails, panel, commandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }

    #region compatible with old interface
    /// <summary>
    /// CommandDetails form of the LoopDetails overload.
    /// </summary>
    public void AddLoopIfSpecialLog(
        CommandDetails.LoopTypeEnum setLoopDetails,
        MicroBehaviourEnum.Panel panel,
        int commandOrder,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.LoopDetails, false, true, setLoopDetails, panel, commandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }
    #endregion

    /// <summary>
    /// An if type as the first argument records an IfDetails event.
    /// </summary>
    public void AddLoopIfSpecialLog(
        CommandManager.IfTypeEnum setIfDetails,
        MicroBehaviourEnum.Panel panel,
        int commandOrder,
        CommandManager.EntireAnswerJSON entireAnswer_Main,
        CommandManager.EntireAnswerJSON entireAnswer_F1,
        CommandManager.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.IfDetails, false, true, setIfDetails, panel, commandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }

    #region compatible with old interface
    /// <summary>
    /// CommandDetails form of the IfDetails overload.
    /// </summary>
    public void AddLoopIfSpecialLog(
        CommandDetails.IfTypeEnum setIfDetails,
        MicroBehaviourEnum.Panel panel,
        int commandOrder,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.IfDetails, false, true, setIfDetails, panel, commandOrder, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }
    #endregion

    /// <summary>
    /// Only the destination panel is logged; no command lists are attached.
    /// </summary>
    public void AddSwitchPanelLog(MicroBehaviourEnum.Panel switchToPanel)
    {
        AddLog(MicroBehaviourManager.LogType.SwitchPanel, false, true, switchToPanel);
    }

    /// <summary>
    /// Records the three panels' command lists as they are passed in at reset time.
    /// </summary>
    public void AddResetPanelLog(
        CommandManager.EntireAnswerJSON entireAnswer_Main,
        CommandManager.EntireAnswerJSON entireAnswer_F1,
        CommandManager.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.ResetPanel, false, true, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }

    #region compatible with old interface
    /// <summary>
    /// CommandDetails/CommandManagerDetails form of the reset overload.
    /// </summary>
    public void AddResetPanelLog(
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.ResetPanel, false, true, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }
    #endregion

    /// <summary>
    /// The caller supplies the in-game action value, which is written as the action unchanged.
    /// </summary>
    public void AddGeneralActionLog(MicroBehaviourEnum.InGameActionType actionType)
    {
        AddLog(MicroBehaviourManager.LogType.GeneralAction, false, true, actionType);
    }

    /// <summary>
    /// The status becomes the action string itself, through the StartEndStatus overload of
    /// AddActionToNode, followed by all three command lists.
    /// </summary>
    public void AddStartEndGameLog(
        MicroBehaviourEnum.StartEndStatus startEndStatus,
        CommandManager.EntireAnswerJSON entireAnswer_Main,
        CommandManager.EntireAnswerJSON entireAnswer_F1,
        CommandManager.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.StartEndGame, false, true, startEndStatus, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }

    #region compatible with old interface
    /// <summary>
    /// CommandManagerDetails form of the start/end overload.
    /// </summary>
    public void AddStartEndGameLog(
        MicroBehaviourEnum.StartEndStatus startEndStatus,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddLog(MicroBehaviourManager.LogType.StartEndGame, false, true, startEndStatus, entireAnswer_Main, entireAnswer_F1, entireAnswer_F2);
    }
    #endregion
    #endregion

    #region Construct Content Node Details
    /// <summary>
    /// Unpacks the params array by fixed position and type for each log type. A caller that passes
    /// fewer values, or values of another type, fails at the index or cast here, before anything is
    /// queued.
    /// </summary>
    private void ConstructContentNodeDetails(JSONNode jsonNode, LogType logType, params object[] additionalInfo)
    {
        switch (logType)
        {
            case LogType.ViewSplash:
                ConstructViewSplashNodeDetails(jsonNode);
                break;

            case LogType.ClickLogin:
                ConstructClickLoginNodeDetails(jsonNode);
                break;

            case LogType.SelectProgramType:
                ConstructSelectProgramTypeNodeDetails(jsonNode, (LCEnum.ProgramType)additionalInfo[0]);
                break;

            case LogType.ClickLevelList:
                ConstructClickLevelListNodeDetails(jsonNode, (LCEnum.ProgramType)additionalInfo[0]);
                break;

            case LogType.ClickPlayWithFriends:
                ConstructClickPlayWithFriendsNodeDetails(jsonNode);
                break;

            case LogType.ClickSetting:
                ConstructClickSettingNodeDetails(jsonNode);
                break;

            case LogType.ClickSettingMusic:
                ConstructClickSettingMusicNodeDetails(jsonNode);
                break;

            case LogType.ClickSettingSound:
                ConstructClickSettingSoundNodeDetails(jsonNode);
                break;

            case LogType.ClickSettingLanguage:
                ConstructClickSettingLanguageNodeDetails(jsonNode);
                break;

            case LogType.ClickSettingLogout:
                ConstructClickSettingLogoutNodeDetails(jsonNode);
                break;

            case LogType.ClickSettingCrossBtn:
                ConstructClickSettingCrossBtnNodeDetails(jsonNode);
                break;

            case LogType.ClickLoginGoBtn:
                ConstructClickLoginGoBtnNodeDetails(jsonNode);
                break;

            case LogType.ClickLoginCrossBtn:
                ConstructClickLoginCrossBtnNodeDetails(jsonNode);
                break;

            case LogType.ViewLoginError:
                ConstructViewLoginErrorNodeDetails(jsonNode);
                break;

            case LogType.SelectLevel:
                // Indices 0 to 3 follow AddSelectLCLevelLog's order: flag, program type, level id,
                // level name.
                ConstructSelectLevelNodeDetails(jsonNode, (bool)additionalInfo[0], (LCEnum.ProgramType)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3]);
                break;

            case LogType.SelectStage:
                ConstructSelectStageNodeDetails(jsonNode, (bool)additionalInfo[0], (int)additionalInfo[1], (string)additionalInfo[2], (int)additionalInfo[3], (string)additionalInfo[4]);
                break;

            case LogType.SelectQuestion:
                ConstructSelectQuestionNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.PlayQuestion:
                ConstructPlayQuestionNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.CancelSelectQuestion:
                ConstructCancelSelectQuestionNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.AcceptedDragCommand:
                // Indices 0 to 6 follow the accepted AddDragCommandLog order. The three answer
                // lists come last as Main, F1, F2.
                ConstructAcceptedDragCommandNodeDetails(jsonNode, (bool)additionalInfo[0], (CommandDetails.CommandActions)additionalInfo[1], (MicroBehaviourEnum.Panel)additionalInfo[2], (int)additionalInfo[3], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[4], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[5], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[6]);
                break;

            case LogType.RejectedDragCommand:
                // Indices 0 to 9 follow the rejected AddDragCommandLog order, with the reason at 2
                // and the rejected panel and order at 5 and 6.
                ConstructRejectedDragCommandNodeDetails(jsonNode, (bool)additionalInfo[0], (CommandDetails.CommandActions)additionalInfo[1], (MicroBehaviourEnum.RejectedReason)additionalInfo[2], (MicroBehaviourEnum.Panel)additionalInfo[3], (int)additionalInfo[4], (MicroBehaviourEnum.Panel)additionalInfo[5], (int)additionalInfo[6], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[7], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[8], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[9]);
                break;

            case LogType.LoopIfSpecialTarget:
                // The loop, if and special-target cases share one layout: detail value at 0, panel
                // at 1, order at 2, answer lists at 3 to 5.
                ConstructLoopIfSpecialTargetNodeDetails(jsonNode, (MicroBehaviourEnum.SpecialTarget)additionalInfo[0], (MicroBehaviourEnum.Panel)additionalInfo[1], (int)additionalInfo[2], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[3], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[4], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[5]);
                break;

            case LogType.LoopDetails:
                ConstructLoopDetailsNodeDetails(jsonNode, (CommandDetails.LoopTypeEnum)additionalInfo[0], (MicroBehaviourEnum.Panel)additionalInfo[1], (int)additionalInfo[2], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[3], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[4], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[5]);
                break;

            case LogType.IfDetails:
                ConstructIfDetailsNodeDetails(jsonNode, (CommandDetails.IfTypeEnum)additionalInfo[0], (MicroBehaviourEnum.Panel)additionalInfo[1], (int)additionalInfo[2], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[3], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[4], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[5]);
                break;

            case LogType.SwitchPanel:
                ConstructSwitchPanelNodeDetails(jsonNode, (MicroBehaviourEnum.Panel)additionalInfo[0]);
                break;

            case LogType.ResetPanel:
                ConstructResetPanelNodeDetails(jsonNode, (CommandManagerDetails.EntireAnswerJSON)additionalInfo[0], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[1], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[2]);
                break;

            case LogType.GeneralAction:
                ConstructGeneralActionNodeDetails(jsonNode, (MicroBehaviourEnum.InGameActionType)additionalInfo[0]);
                break;

            case LogType.StartEndGame:
                // The status is at 0 and the three answer lists at 1 to 3.
                ConstructStartEndGameNodeDetails(jsonNode, (MicroBehaviourEnum.StartEndStatus)additionalInfo[0], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[1], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[2], (CommandManagerDetails.EntireAnswerJSON)additionalInfo[3]);
                break;

            case LogType.ViewResultPanel:
                ConstructViewResultPanelNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.ResultPanelDifficulty:
                ConstructClickResultPanelDifficultyNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.ResultPanelMainMenuBtn:
                ConstructClickResultPanelMainMenuBtnNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.ResultPanelRestartBtn:
                ConstructClickResultPanelRestartBtnNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.ResultPanelNextBtn:
                ConstructClickResultPanelNextBtnNodeDetails(jsonNode, (int)additionalInfo[0], (string)additionalInfo[1], (int)additionalInfo[2], (string)additionalInfo[3], (int)additionalInfo[4], (string)additionalInfo[5]);
                break;

            case LogType.Tutorial:
                // Index 0 is the details flag and index 1 the tutorial value, matching
                // AddTutorialLog's order rather than the builder's parameter names.
                ConstructTutorialNodeDetails(jsonNode, (bool)additionalInfo[0], (MicroBehaviourEnum.Tutorial)additionalInfo[1]);
                break;

            case LogType.ClickGetFullVersionBtn:
                ConstructClickGetFullVersionBtnNodeDetails(jsonNode);
                break;

            case LogType.SelectGetFullVersionUpsellPopup:
                ConstructSelectGetFullVersionUpsellPopupNodeDetails(jsonNode, (bool)additionalInfo[0], (int)additionalInfo[1]);
                break;
        }
    }

    /// <summary>
    /// Splash and login-error views use the Default action; every other fixed-text screen event
    /// below uses Click.
    /// </summary>
    private void ConstructViewSplashNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Default);
        AddActionTextToNode(contentNode, "00_splash");
    }

    private void ConstructClickLoginNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "01_login_view");
    }

    /// <summary>
    /// Unlike the fixed-text builders, the action_text here comes from the notation helper for the
    /// given program type.
    /// </summary>
    private void ConstructSelectProgramTypeNodeDetails(JSONNode contentNode, LCEnum.ProgramType programType)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetSelectProgramTypeActionText(programType));
    }

    private void ConstructClickLevelListNodeDetails(JSONNode contentNode, LCEnum.ProgramType programType)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetClickLevelListActionText(programType));
    }

    private void ConstructClickPlayWithFriendsNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "02_playground");
    }

    private void ConstructClickSettingNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "02_setting");
    }

    private void ConstructClickSettingMusicNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "02_setting_music");
    }

    private void ConstructClickSettingSoundNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "02_setting_sound");
    }

    private void ConstructClickSettingLanguageNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "02_setting_language");
    }

    private void ConstructClickSettingLogoutNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "02_setting_logout");
    }

    private void ConstructClickSettingCrossBtnNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "02_setting_close");
    }

    private void ConstructClickLoginGoBtnNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "01_login_go");
    }

    private void ConstructClickLoginCrossBtnNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "01_login_close");
    }

    private void ConstructViewLoginErrorNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Default);
        AddActionTextToNode(contentNode, "01_login_error");
    }

    /// <summary>
    /// The readable names go only into action_text, while the numeric ids are stored as separate
    /// fields for level, stage and question.
    /// </summary>
    private void ConstructViewResultPanelNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Default);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetViewResultPanelActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    private void ConstructClickResultPanelDifficultyNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetResultPanelDifficultyActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    private void ConstructClickResultPanelMainMenuBtnNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetResultPanelMainMenuBtnActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    private void ConstructClickResultPanelRestartBtnNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetResultPanelRestartBtnActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    private void ConstructClickResultPanelNextBtnNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetResultPanelNextBtnActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    /// <summary>
    /// With the flag on, the level, stage and question id fields are filled from AccountManager's
    /// ChosenLevelId, ChosenChapterId and ChosenStageId respectively, not from arguments.
    /// </summary>
    private void ConstructTutorialNodeDetails(JSONNode contentNode, bool isNeedInGameDetailsLog, MicroBehaviourEnum.Tutorial tutorialEnum)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetTutorialStr(tutorialEnum));

        if (isNeedInGameDetailsLog)
        {
            AddLevelIdToNode(contentNode, AccountManager.instance.ChosenLevelId);
            AddStageIdToNode(contentNode, AccountManager.instance.ChosenChapterId);
            AddQuestionIdToNode(contentNode, AccountManager.instance.ChosenStageId);
        }
    }

    /// <summary>
    /// An automatic selection is written with the Default action and a user tap with Click, so both
    /// kinds share one log type.
    /// </summary>
    private void ConstructSelectLevelNodeDetails(JSONNode contentNode, bool isManuallySelect, LCEnum.ProgramType programType, int levelId, string levelName)
    {
        if (isManuallySelect)
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        }
        else
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Default);
        }

        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetSelectLevelActionText(programType, levelName));
        AddLevelIdToNode(contentNode, levelId);
    }

    /// <summary>
    /// Same Click/Default split as SelectLevel; stage entries carry the level and stage ids but no
    /// question id.
    /// </summary>
    private void ConstructSelectStageNodeDetails(JSONNode contentNode, bool isManuallySelect, int levelId, string levelName, int stageId, string stageName)
    {
        if (isManuallySelect)
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        }
        else
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Default);
        }

        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetSelectStageActionText(levelName, stageName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
    }

    /// <summary>
    /// Always Click, with all three ids. The play, cancel and result-panel builders below repeat
    /// this shape with a different action_text helper.
    /// </summary>
    private void ConstructSelectQuestionNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetSelectQuestionActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    private void ConstructPlayQuestionNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetPlayQuestionActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    private void ConstructCancelSelectQuestionNodeDetails(JSONNode contentNode, int levelId, string levelName, int stageId, string stageName, int questionId, string questionName)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetCancelSelectQuestionActionText(levelName, stageName, questionName));
        AddLevelIdToNode(contentNode, levelId);
        AddStageIdToNode(contentNode, stageId);
        AddQuestionIdToNode(contentNode, questionId);
    }

    /// <summary>
    /// Writes the action (get or put), the command, a rejection reason of None, the accepted panel
    /// and order, then the three panel command lists.
    /// </summary>
    private void ConstructAcceptedDragCommandNodeDetails(
        JSONNode contentNode,
        bool isGetCommand,
        CommandDetails.CommandActions commandAction,
        MicroBehaviourEnum.Panel acceptedPanel,
        int acceptedCommandOrder,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        if (isGetCommand)
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.GetCommand);
        }
        else
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.PutCommand);
        }

        AddCommandToNode(contentNode, commandAction);
        // Accepted entries still carry the rej field, set to None's number, so every drag entry
        // has the same key set.
        AddRejectedReasonToNode(contentNode, MicroBehaviourEnum.RejectedReason.None);
        AddAcceptedLocationToNode(contentNode, acceptedPanel);
        // ac_order is written only for the function panels. An entry for a drop on Main has ac_loc
        // but no ac_order key.
        if (acceptedPanel != MicroBehaviourEnum.Panel.Main)
        {
            AddAcceptedOrderToNode(contentNode, acceptedCommandOrder);
        }
        AddMainPanelCommandListToNode(contentNode, entireAnswer_Main);
        AddFunction1PanelCommandListToNode(contentNode, entireAnswer_F1);
        AddFunction2PanelCommandListToNode(contentNode, entireAnswer_F2);
    }

    /// <summary>
    /// Same layout as the accepted builder, plus rej_loc and rej_order for the panel the command
    /// was rejected from.
    /// </summary>
    private void ConstructRejectedDragCommandNodeDetails(
        JSONNode contentNode,
        bool isGetCommand,
        CommandDetails.CommandActions commandAction,
        MicroBehaviourEnum.RejectedReason rejectedReason,
        MicroBehaviourEnum.Panel acceptedPanel,
        int acceptedCommandOrder,
        MicroBehaviourEnum.Panel rejectedPanel,
        int rejectedCommandOrder,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_Main,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F1,
        CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        if (isGetCommand)
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.GetCommand);
        }
        else
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.PutCommand);
        }

        AddCommandToNode(contentNode, commandAction);
        AddRejectedReasonToNode(contentNode, rejectedReason);
        AddAcceptedLocationToNode(contentNode, acceptedPanel);
        // The order rule is the same as for accepted drags: omitted when the panel is Main.
        if (acceptedPanel != MicroBehaviourEnum.Panel.Main)
        {
            AddAcceptedOrderToNode(contentNode, acceptedCommandOrder);
        }
        AddRejectedLocationToNode(contentNode, rejectedPanel);
        // rej_order follows the same Main exception independently, so an entry may carry one order
        // field, both or neither.
        if (rejectedPanel != MicroBehaviourEnum.Panel.Main)
        {
            AddRejectedOrderToNode(contentNode, rejectedCommandOrder);
        }
        AddMainPanelCommandListToNode(contentNode, entireAnswer_Main);
        AddFunction1PanelCommandListToNode(contentNode, entireAnswer_F1);
        AddFunction2PanelCommandListToNode(contentNode, entireAnswer_F2);
    }

    /// <summary>
    /// Unlike the drag builders, loc and order are always written here, whatever the panel.
    /// </summary>
    private void ConstructLoopIfSpecialTargetNodeDetails(JSONNode contentNode, MicroBehaviourEnum.SpecialTarget specialTarget, MicroBehaviourEnum.Panel panel, int commandOrder, CommandManagerDetails.EntireAnswerJSON entireAnswer_Main, CommandManagerDetails.EntireAnswerJSON entireAnswer_F1, CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        // NotSet and OpenIfList both count as opening the loop/if chooser. Every other target
        // counts as picking an entry.
        if (specialTarget == MicroBehaviourEnum.SpecialTarget.NotSet ||
            specialTarget == MicroBehaviourEnum.SpecialTarget.OpenIfList)
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.OpenLoopIf);
        }
        else
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.SelectLoopIf);
        }

        AddTargetToNode(contentNode, specialTarget);
        AddLocationToNode(contentNode, panel);
        AddOrderToNode(contentNode, commandOrder);
        AddMainPanelCommandListToNode(contentNode, entireAnswer_Main);
        AddFunction1PanelCommandListToNode(contentNode, entireAnswer_F1);
        AddFunction2PanelCommandListToNode(contentNode, entireAnswer_F2);
    }

    /// <summary>
    /// The loop and if detail builders always use SelectLoopIf. They differ only in which
    /// AddTargetToNode overload turns the value into the target string.
    /// </summary>
    private void ConstructLoopDetailsNodeDetails(JSONNode contentNode, CommandDetails.LoopTypeEnum setLoopDetails, MicroBehaviourEnum.Panel panel, int commandOrder, CommandManagerDetails.EntireAnswerJSON entireAnswer_Main, CommandManagerDetails.EntireAnswerJSON entireAnswer_F1, CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.SelectLoopIf);
        AddTargetToNode(contentNode, setLoopDetails);
        AddLocationToNode(contentNode, panel);
        AddOrderToNode(contentNode, commandOrder);
        AddMainPanelCommandListToNode(contentNode, entireAnswer_Main);
        AddFunction1PanelCommandListToNode(contentNode, entireAnswer_F1);
        AddFunction2PanelCommandListToNode(contentNode, entireAnswer_F2);
    }

    private void ConstructIfDetailsNodeDetails(JSONNode contentNode, CommandDetails.IfTypeEnum setIfDetails, MicroBehaviourEnum.Panel panel, int commandOrder, CommandManagerDetails.EntireAnswerJSON entireAnswer_Main, CommandManagerDetails.EntireAnswerJSON entireAnswer_F1, CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.SelectLoopIf);
        AddTargetToNode(contentNode, setIfDetails);
        AddLocationToNode(contentNode, panel);
        AddOrderToNode(contentNode, commandOrder);
        AddMainPanelCommandListToNode(contentNode, entireAnswer_Main);
        AddFunction1PanelCommandListToNode(contentNode, entireAnswer_F1);
        AddFunction2PanelCommandListToNode(contentNode, entireAnswer_F2);
    }

    /// <summary>
    /// Maps the destination panel to a switch action. Only the action field is written.
    /// </summary>
    private void ConstructSwitchPanelNodeDetails(JSONNode contentNode, MicroBehaviourEnum.Panel switchToPanel)
    {
        // Initialised so the variable is definitely assigned; every reachable path either
        // overwrites it or returns.
        MicroBehaviourEnum.InGameActionType actionStr = MicroBehaviourEnum.InGameActionType.SwitchToMain;
        switch (switchToPanel)
        {
            case MicroBehaviourEnum.Panel.Main:
                actionStr = MicroBehaviourEnum.InGameActionType.SwitchToMain;
                break;
            case MicroBehaviourEnum.Panel.Function1:
                actionStr = MicroBehaviourEnum.InGameActionType.SwitchToF1;
                break;
            case MicroBehaviourEnum.Panel.Function2:
                actionStr = MicroBehaviourEnum.InGameActionType.SwitchToF2;
                break;
            // For a panel outside the three handled ones, a warning is logged and the method
            // returns before writing an action. The entry is still queued by AddLog, with no
            // action field.
            default:
                Debug.LogWarning("Should not do to default case. Return.");
                return;
        }

        AddActionToNode(contentNode, actionStr);
    }

    /// <summary>
    /// Reset entries carry the Reset action and the command lists passed in.
    /// </summary>
    private void ConstructResetPanelNodeDetails(JSONNode contentNode, CommandManagerDetails.EntireAnswerJSON entireAnswer_Main, CommandManagerDetails.EntireAnswerJSON entireAnswer_F1, CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.InGameActionType.Reset);
        AddMainPanelCommandListToNode(contentNode, entireAnswer_Main);
        AddFunction1PanelCommandListToNode(contentNode, entireAnswer_F1);
        AddFunction2PanelCommandListToNode(contentNode, entireAnswer_F2);
    }

    /// <summary>
    /// Passes the caller's action through unchanged, with no other fields.
    /// </summary>
    private void ConstructGeneralActionNodeDetails(JSONNode contentNode, MicroBehaviourEnum.InGameActionType actionType)
    {
        AddActionToNode(contentNode, actionType);
    }

    /// <summary>
    /// Here the action field holds the start/end status string instead of a general or in-game
    /// action.
    /// </summary>
    private void ConstructStartEndGameNodeDetails(JSONNode contentNode, MicroBehaviourEnum.StartEndStatus startEndStatus, CommandManagerDetails.EntireAnswerJSON entireAnswer_Main, CommandManagerDetails.EntireAnswerJSON entireAnswer_F1, CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        AddActionToNode(contentNode, startEndStatus);
        AddMainPanelCommandListToNode(contentNode, entireAnswer_Main);
        AddFunction1PanelCommandListToNode(contentNode, entireAnswer_F1);
        AddFunction2PanelCommandListToNode(contentNode, entireAnswer_F2);
    }

    /// <summary>
    /// A fixed action_text with the Click action, and no ids.
    /// </summary>
    private void ConstructClickGetFullVersionBtnNodeDetails(JSONNode contentNode)
    {
        AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        AddActionTextToNode(contentNode, "visit_CGApp_GetFullVersion");
    }

    /// <summary>
    /// Click or Default follows the manual flag; the popup number reaches the entry only through
    /// the action_text helper.
    /// </summary>
    private void ConstructSelectGetFullVersionUpsellPopupNodeDetails(JSONNode contentNode, bool isManuallySelect, int popupNo)
    {
        if (isManuallySelect)
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Click);
        }
        else
        {
            AddActionToNode(contentNode, MicroBehaviourEnum.GeneralActionType.Default);
        }

        AddActionTextToNode(contentNode, MicroBehaviourAPINotation.GetSelectGetFullVersionUpsellPopupActionText(popupNo));
    }
    #endregion

    #region Node Add Details
    /// <summary>
    /// The three AddActionToNode overloads all write the same "action" key. The argument's enum
    /// type decides which notation helper formats it.
    /// </summary>
    private void AddActionToNode(JSONNode jsonNode, MicroBehaviourEnum.GeneralActionType actionType)
    {
        jsonNode["action"] = MicroBehaviourAPINotation.GetGeneralActionTypeStr(actionType);
    }

    private void AddActionToNode(JSONNode jsonNode, MicroBehaviourEnum.InGameActionType actionType)
    {
        jsonNode["action"] = MicroBehaviourAPINotation.GetInGameActionTypeStr(actionType);
    }

    private void AddActionToNode(JSONNode jsonNode, MicroBehaviourEnum.StartEndStatus startEndStatus)
    {
        jsonNode["action"] = MicroBehaviourAPINotation.GetStartEndStatusStr(startEndStatus);
    }

    /// <summary>
    /// Assigns the string as given; AddToAnalytics later reads this key back as the analytics
    /// label.
    /// </summary>
    private void AddActionTextToNode(JSONNode jsonNode, string actionText)
    {
        jsonNode["action_text"] = actionText;
    }

    /// <summary>
    /// cmd holds the single command being dragged; the whole panel contents go in the current_
    /// lists.
    /// </summary>
    private void AddCommandToNode(JSONNode jsonNode, CommandDetails.CommandActions commandAction)
    {
        jsonNode["cmd"] = MicroBehaviourAPINotation.GetCommandActionStr(commandAction);
    }

    /// <summary>
    /// Assigning through AsInt stores the reason as a JSON number rather than a string, and the
    /// same holds for the order fields below.
    /// </summary>
    private void AddRejectedReasonToNode(JSONNode jsonNode, MicroBehaviourEnum.RejectedReason rejectedReason)
    {
        jsonNode["rej"].AsInt = MicroBehaviourAPINotation.GetRejectedReasonInt(rejectedReason);
    }

    private void AddAcceptedLocationToNode(JSONNode jsonNode, MicroBehaviourEnum.Panel panel)
    {
        jsonNode["ac_loc"] = MicroBehaviourAPINotation.GetPanelStr(panel);
    }

    /// <summary>
    /// Only called for non-Main panels, so the key may be absent.
    /// </summary>
    private void AddAcceptedOrderToNode(JSONNode jsonNode, int acceptedOrder)
    {
        jsonNode["ac_order"].AsInt = acceptedOrder;
    }

    private void AddRejectedLocationToNode(JSONNode jsonNode, MicroBehaviourEnum.Panel panel)
    {
        jsonNode["rej_loc"] = MicroBehaviourAPINotation.GetPanelStr(panel);
    }

    private void AddRejectedOrderToNode(JSONNode jsonNode, int rejetcedOrder)
    {
        jsonNode["rej_order"].AsInt = rejetcedOrder;
    }

    /// <summary>
    /// loc and order are the unprefixed location fields used by the loop/if target entries,
    /// separate from the ac_ and rej_ drag fields.
    /// </summary>
    private void AddLocationToNode(JSONNode jsonNode, MicroBehaviourEnum.Panel panel)
    {
        jsonNode["loc"] = MicroBehaviourAPINotation.GetPanelStr(panel);
    }

    private void AddOrderToNode(JSONNode jsonNode, int order)
    {
        jsonNode["order"].AsInt = order;
    }

    /// <summary>
    /// The three current_ fields always appear together. Each holds a comma-joined command string,
    /// which is empty when that panel's answer is null or has no commands.
    /// </summary>
    private void AddMainPanelCommandListToNode(JSONNode jsonNode, CommandManagerDetails.EntireAnswerJSON entireAnswer_Main)
    {
        jsonNode["current_M"] = ConstructCommandListString(entireAnswer_Main);
    }

    private void AddFunction1PanelCommandListToNode(JSONNode jsonNode, CommandManagerDetails.EntireAnswerJSON entireAnswer_F1)
    {
        jsonNode["current_F1"] = ConstructCommandListString(entireAnswer_F1);
    }

    private void AddFunction2PanelCommandListToNode(JSONNode jsonNode, CommandManagerDetails.EntireAnswerJSON entireAnswer_F2)
    {
        jsonNode["current_F2"] = ConstructCommandListString(entireAnswer_F2);
    }

    /// <summary>
    /// The two loop/if target overloads share one notation method, overloaded on the detail enum,
    /// while special targets use their own formatter.
    /// </summary>
    private void AddTargetToNode(JSONNode jsonNode, CommandDetails.LoopTypeEnum loopDetails)
    {
        jsonNode["target"] = MicroBehaviourAPINotation.GetLoopIfDetailsStr(loopDetails);
    }

    private void AddTargetToNode(JSONNode jsonNode, CommandDetails.IfTypeEnum ifDetails)
    {
        jsonNode["target"] = MicroBehaviourAPINotation.GetLoopIfDetailsStr(ifDetails);
    }

    private void AddTargetToNode(JSONNode jsonNode, MicroBehaviourEnum.SpecialTarget specialTarget)
    {
        jsonNode["target"] = MicroBehaviourAPINotation.GetSpecialTargetStr(specialTarget);
    }

    /// <summary>
    /// Flattens one panel's answer into a comma-separated string. Every fragment the helpers
    /// produce ends in a comma, so exactly one trailing comma is cut. Example: commands A, loop L
    /// holding C, then B give "A,Lopen,C,Lclose,B," and finally "A,Lopen,C,Lclose,B".
    /// </summary>
    private string ConstructCommandListString(CommandManagerDetails.EntireAnswerJSON entireAnswer)
    {
        if (entireAnswer == null)
        {
            return string.Empty;
        }

        string commandListString = ConstructCommandListString(entireAnswer.answer);
        // Guards the empty case: an empty answer list yields an empty string, which has no comma
        // to remove.
        if (commandListString.EndsWith(","))
        {
            commandListString = commandListString.Substring(0, commandListString.Length - 1);
        }
        return commandListString;
    }

    /// <summary>
    /// Concatenates each command's fragment in list order; a null or empty list gives an empty
    /// string, so a loop or if with no children still gets its open and close markers.
    /// </summary>
    private string ConstructCommandListString(List<CommandManagerDetails.AnswerJSON> answerJSONList)
    {
        if (answerJSONList == null || answerJSONList.Count == 0)
        {
            return string.Empty;
        }

        string commandListStr = string.Empty;
        foreach (CommandManagerDetails.AnswerJSON answerJSON in answerJSONList)
        {
            commandListStr += ConstructCommandListString(answerJSON);
        }
        return commandListStr;
    }

    /// <summary>
    /// Handles one command. Loop and if commands recurse into their child list, so nested blocks
    /// come out as open marker, children, close marker, each followed by a comma.
    /// </summary>
    private string ConstructCommandListString(CommandManagerDetails.AnswerJSON answerJSON)
    {
        string commandListStr = string.Empty;
        CommandDetails.CommandActions commandActionEnum = answerJSON.GetCommandActions();
        // The first argument to GetLoopIfFullNameStr selects the opening (false) or closing (true)
        // form of the loop name.
        if (commandActionEnum == CommandDetails.CommandActions.Loop)
        {
            CommandDetails.LoopTypeEnum loopDetails = answerJSON.GetLoopTypeEnum();
            commandListStr = MicroBehaviourAPINotation.GetLoopIfFullNameStr(false, loopDetails) + ",";
            commandListStr += ConstructCommandListString(answerJSON.child);
            commandListStr += MicroBehaviourAPINotation.GetLoopIfFullNameStr(true, loopDetails) + ",";
        }
        else if (commandActionEnum == CommandDetails.CommandActions.If)
        {
            CommandDetails.IfTypeEnum ifDetails = answerJSON.GetIfTypeEnum();
            commandListStr = MicroBehaviourAPINotation.GetLoopIfFullNameStr(false, ifDetails) + ",";
            commandListStr += ConstructCommandListString(answerJSON.child);
            commandListStr += MicroBehaviourAPINotation.GetLoopIfFullNameStr(true, ifDetails) + ",";
        }
        else
        {
            // Any command other than a loop or an if is a single name plus a comma, with no
            // recursion.
            commandListStr = MicroBehaviourAPINotation.GetCommandActionStr(commandActionEnum) + ",";
        }
        return commandListStr;
    }
    #endregion

    #region Send Log
    /// <summary>
    /// Shared entry point for every public log method. isLogToAnalytics controls the analytics
    /// mirror, and isNeedInGameDetailsLog is passed to the root-node factory. additionalInfo must
    /// follow the positional layout that ConstructContentNodeDetails expects for logType.
    /// </summary>
    private void AddLog(LogType logType, bool isLogToAnalytics, bool isNeedInGameDetailsLog, params object[] additionalInfo)
    {
        // The older in-game stack logs its own answer and command types; the builders read them as
        // their CommandManagerDetails and CommandDetails equivalents.
        for (int i = 0; i < additionalInfo.Length; i++)
        {
            if (additionalInfo[i] is CommandManager.EntireAnswerJSON olderAnswer)
            {
                additionalInfo[i] = JsonUtility.FromJson<CommandManagerDetails.EntireAnswerJSON>(JsonUtility.ToJson(olderAnswer));
            }
            else if (additionalInfo[i] is CommandManager.CommandActions olderAction)
            {
                additionalInfo[i] = (CommandDetails.CommandActions)(int)olderAction;
            }
        }

        // Checked first, so when analytics is disabled no node is built and no arguments are cast.
        if (GameConfig.AnalyticsType == GameConfigEnum.AnalyticsType.None)
        {
            return;
        }

        // prevent send in-game log for multiple player mode
        if (!GameDataCtx.isSinglePlayer && InGameLogTypeList.Contains(logType))
        {
            return;
        }

        // The content node is taken from this root, so the builders fill it in place and the root
        // returned here is what gets sent on.
        JSONNode trackerJSONNode = CreateTrackerJSONRootNode(isNeedInGameDetailsLog);
        JSONNode contentNode = GetContentNodeFromRootNode(trackerJSONNode);
        ConstructContentNodeDetails(contentNode, logType, additionalInfo);

        // Calls the JSONNode overload, which mirrors to analytics if requested and then queues the
        // serialized root.
        AddLog(trackerJSONNode, logType, isLogToAnalytics);
    }

    /// <summary>
    /// Analytics gets the event before it is queued, and both use the same fully built node.
    /// </summary>
    private void AddLog(JSONNode trackerJSONNode, MicroBehaviourManager.LogType logType, bool isLogToAnalytics)
    {
        if (isLogToAnalytics)
        {
            // Only events whose public method passes true reach here: splash, login error,
            // result-panel view and difficulty, and tutorial.
            AddToAnalytics(trackerJSONNode, logType);
        }

        // Add to log file
        AddLogAndCheckToSendLogsToServer(trackerJSONNode.ToString());
    }

    /// <summary>
    /// Reads action and action_text back from the root's "content" entry. This is how it gets the
    /// touch type and label without more arguments.
    /// </summary>
    private void AddToAnalytics(JSONNode trackerJSONNode, MicroBehaviourManager.LogType logType)
    {
        // Any action other than Click stays TouchEventTypeUnknown, so view and Default events are
        // sent as Unknown touches.
        PLLog.TouchEventType touchEventType = PLLog.TouchEventType.TouchEventTypeUnknown;
        string actionString = trackerJSONNode["content"]["action"];
        // Compares the stored action with the formatted Click string rather than an enum, because
        // only the string survives in the node.
        if (MicroBehaviourAPINotation.GetGeneralActionTypeStr(MicroBehaviourEnum.GeneralActionType.Click) == actionString)
        {
            touchEventType = PLLog.TouchEventType.TouchEventTypeTouchUp;
        }

        // The analytics category comes from the LogType through the notation mapping and is sent
        // as the enum's name.
        MicroBehaviourEnum.GACategory category =  MicroBehaviourAPINotation.GetCategoryMappingStr(logType);
        PLLogManager.instance.LogGoogleAnalytics(touchEventType, category.ToString(), trackerJSONNode["content"]["action_text"]);
    }
    #endregion
}
