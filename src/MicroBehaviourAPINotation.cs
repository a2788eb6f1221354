/*
 * Turns micro-behaviour enums and names into the strings and numbers that MicroBehaviourManager
 * writes into each record (action, action_text, cmd, target, ac_loc, rej), and maps each log type
 * to its analytics category.
 */
using System.Collections.Generic;
using Dallatix.Core;

/// <summary>
/// Static lookup helpers with no per-call state: the action-text getters fill a format template
/// with program, level, stage and question names, the loop and if getters map command settings to
/// fixed tokens, and the remaining getters fall back to enum member names or numbers. The templates
/// and tables are never changed after initialisation in this class, so every getter depends only on
/// its arguments. Tokens from the tables stay stable across enum renames, while the ToString-based
/// ones change whenever a member is renamed.
/// </summary>
public class MicroBehaviourAPINotation
{
	// Action text.
	const string SelectProgramTypeActionText = "select_program_{1}";
	/// <summary>
	/// Markers are numbered from {1}, and each getter passes exactly as many values as its template
	/// has markers, in marker order, to Replace.
	/// </summary>
	const string ClickLevelListActionText = "click_level_list_{1}";
	const string SelectLevelActionText = "select_level_{1}_{2}";
	const string SelectStageActionText = "select_stage_{1}_{2}";
	const string SelectQuestionActionText = "select_question_{1}_{2}_{3}";
	const string PlayQuestionActionText = "play_question_{1}_{2}_{3}";
	const string CancelSelectQuestionActionText = "cancel_question_{1}_{2}_{3}";
	const string ViewResultPanelActionText = "view_result_{1}_{2}_{3}";
	const string ResultPanelDifficultyActionText = "result_difficulty_{1}_{2}_{3}";
	const string ResultPanelMainMenuBtnActionText = "result_main_menu_{1}_{2}_{3}";
	const string ResultPanelRestartBtnActionText = "result_restart_{1}_{2}_{3}";
	const string ResultPanelNextBtnActionText = "result_next_{1}_{2}_{3}";
	/// <summary>
	/// Unlike the other templates, no underscore separates the popup number from the text before
	/// it.
	/// </summary>
	const string SelectGetFullVersionUpsellPopupActionText = "visit_CGApp_GetFullVersionPopup{1}";
	/// <summary>
	/// Appended by GetLoopIfFullNameStr to a loop or if token to mark where its nested blocks start
	/// or end.
	/// </summary>
	const string LoopIfOpenSuffix = "_start";
	const string LoopIfCloseSuffix = "_end";

	/// <summary>
	/// Program types missing here are not an error: ProgramTypeStr uses the enum member name
	/// instead.
	/// </summary>
	static Dictionary<LCEnum.ProgramType, string> ProgramTypeStrDict = new Dictionary<LCEnum.ProgramType, string>
	{
		{ LCEnum.ProgramType.FullVersion, "full_version" },
		{ LCEnum.ProgramType.Explorer, "explorer" },
		{ LCEnum.ProgramType.HourOfCode, "hour_of_code" }
	};

	/// <summary>
	/// Read with the indexer, so a Panel value without an entry throws KeyNotFoundException in
	/// GetPanelStr.
	/// </summary>
	static Dictionary<MicroBehaviourEnum.Panel, string> PanelStrDict = new Dictionary<MicroBehaviourEnum.Panel, string>
	{
		{ MicroBehaviourEnum.Panel.NotInPanel, "none" },
		{ MicroBehaviourEnum.Panel.Main, "main" },
		{ MicroBehaviourEnum.Panel.Function1, "f1" },
		{ MicroBehaviourEnum.Panel.Function2, "f2" }
	};

	/// <summary>
	/// Used by both the plain and the start/end loop tokens; a LoopTypeEnum value without an entry
	/// throws KeyNotFoundException when looked up.
	/// </summary>
	static Dictionary<CommandDetails.LoopTypeEnum, string> LoopStrDict = new Dictionary<CommandDetails.LoopTypeEnum, string>
	{
		{ CommandDetails.LoopTypeEnum.LoopCountOne, "loop_1" },
		{ CommandDetails.LoopTypeEnum.LoopCountTwo, "loop_2" },
		{ CommandDetails.LoopTypeEnum.LoopCountThree, "loop_3" },
		{ CommandDetails.LoopTypeEnum.LoopCountFour, "loop_4" },
		{ CommandDetails.LoopTypeEnum.LoopCountFive, "loop_5" },
		{ CommandDetails.LoopTypeEnum.LoopCountInfinity, "loop_infinity" }
	};

	/// <summary>
	/// Same role for if conditions; GetLoopIfDetailsStr and GetLoopIfFullNameStr throw for any
	/// IfTypeEnum value not listed.
	/// </summary>
	static Dictionary<CommandDetails.IfTypeEnum, string> IfStrDict = new Dictionary<CommandDetails.IfTypeEnum, string>
	{
		{ CommandDetails.IfTypeEnum.GoodCrystal, "if_good_crystal" },
		{ CommandDetails.IfTypeEnum.CanGoLeft, "if_can_go_left" },
		{ CommandDetails.IfTypeEnum.CanGoRight, "if_can_go_right" },
		{ CommandDetails.IfTypeEnum.CantGoForward, "if_cant_go_forward" }
	};

	/// <summary>
	/// Only the login, settings, result panel, tutorial and purchase log types are listed; every
	/// other LogType is filed under InGame by GetCategoryMappingStr.
	/// </summary>
	static Dictionary<MicroBehaviourManager.LogType, MicroBehaviourEnum.GACategory> CategoryDict = new Dictionary<MicroBehaviourManager.LogType, MicroBehaviourEnum.GACategory>
	{
		{ MicroBehaviourManager.LogType.ViewSplash, MicroBehaviourEnum.GACategory.Login },
		{ MicroBehaviourManager.LogType.ClickLogin, MicroBehaviourEnum.GACategory.Login },
		{ MicroBehaviourManager.LogType.ClickLoginGoBtn, MicroBehaviourEnum.GACategory.Login },
		{ MicroBehaviourManager.LogType.ClickLoginCrossBtn, MicroBehaviourEnum.GACategory.Login },
		{ MicroBehaviourManager.LogType.ViewLoginError, MicroBehaviourEnum.GACategory.Login },
		{ MicroBehaviourManager.LogType.ClickSetting, MicroBehaviourEnum.GACategory.Setting },
		{ MicroBehaviourManager.LogType.ClickSettingMusic, MicroBehaviourEnum.GACategory.Setting },
		{ MicroBehaviourManager.LogType.ClickSettingSound, MicroBehaviourEnum.GACategory.Setting },
		{ MicroBehaviourManager.LogType.ClickSettingLanguage, MicroBehaviourEnum.GACategory.Setting },
		{ MicroBehaviourManager.LogType.ClickSettingLogout, MicroBehaviourEnum.GACategory.Setting },
		{ MicroBehaviourManager.LogType.ClickSettingCrossBtn, MicroBehaviourEnum.GACategory.Setting },
		{ MicroBehaviourManager.LogType.ViewResultPanel, MicroBehaviourEnum.GACategory.ResultPanel },
		{ MicroBehaviourManager.LogType.ResultPanelDifficulty, MicroBehaviourEnum.GACategory.ResultPanel },
		{ MicroBehaviourManager.LogType.ResultPanelMainMenuBtn, MicroBehaviourEnum.GACategory.ResultPanel },
		{ MicroBehaviourManager.LogType.ResultPanelRestartBtn, MicroBehaviourEnum.GACategory.ResultPanel },
		{ MicroBehaviourManager.LogType.ResultPanelNextBtn, MicroBehaviourEnum.GACategory.ResultPanel },
		{ MicroBehaviourManager.LogType.Tutorial, MicroBehaviourEnum.GACategory.Tutorial },
		{ MicroBehaviourManager.LogType.ClickGetFullVersionBtn, MicroBehaviourEnum.GACategory.Purchase },
		{ MicroBehaviourManager.LogType.SelectGetFullVersionUpsellPopup, MicroBehaviourEnum.GACategory.Purchase }
	};

	/// <summary>
	/// Single place where templates are filled, so every action text goes through
	/// GameUtil.CPStringReplace with its values in marker order.
	/// </summary>
	static string Replace(string format, params string[] values)
	{
		return GameUtil.CPStringReplace(format, values);
	}

	static string ProgramTypeStr(LCEnum.ProgramType programType)
	{
		// Example: FullVersion gives "full_version"; a type with no table entry gives its member
		// name as written in LCEnum.
		return ProgramTypeStrDict.ContainsKey(programType) ? ProgramTypeStrDict[programType] : programType.ToString();
	}

	public static string GetSelectProgramTypeActionText(LCEnum.ProgramType programType)
	{
		return Replace(SelectProgramTypeActionText, ProgramTypeStr(programType));
	}

	public static string GetClickLevelListActionText(LCEnum.ProgramType programType)
	{
		return Replace(ClickLevelListActionText, ProgramTypeStr(programType));
	}

	/// <summary>
	/// {1} takes the program token and {2} the level name, which is used as given without any table
	/// lookup.
	/// </summary>
	public static string GetSelectLevelActionText(LCEnum.ProgramType programType, string levelName)
	{
		return Replace(SelectLevelActionText, ProgramTypeStr(programType), levelName);
	}

	/// <summary>
	/// Stage and question texts take raw names only; unlike the program-level texts, no program
	/// token is part of them.
	/// </summary>
	public static string GetSelectStageActionText(string levelName, string stageName)
	{
		return Replace(SelectStageActionText, levelName, stageName);
	}

	public static string GetSelectQuestionActionText(string levelName, string stageName, string questionName)
	{
		return Replace(SelectQuestionActionText, levelName, stageName, questionName);
	}

	public static string GetPlayQuestionActionText(string levelName, string stageName, string questionName)
	{
		return Replace(PlayQuestionActionText, levelName, stageName, questionName);
	}

	public static string GetCancelSelectQuestionActionText(string levelName, string stageName, string questionName)
	{
		return Replace(CancelSelectQuestionActionText, levelName, stageName, questionName);
	}

	public static string GetViewResultPanelActionText(string levelName, string stageName, string questionName)
	{
		return Replace(ViewResultPanelActionText, levelName, stageName, questionName);
	}

	public static string GetResultPanelDifficultyActionText(string levelName, string stageName, string questionName)
	{
		return Replace(ResultPanelDifficultyActionText, levelName, stageName, questionName);
	}

	public static string GetResultPanelMainMenuBtnActionText(string levelName, string stageName, string questionName)
	{
		return Replace(ResultPanelMainMenuBtnActionText, levelName, stageName, questionName);
	}

	public static string GetResultPanelRestartBtnActionText(string levelName, string stageName, string questionName)
	{
		return Replace(ResultPanelRestartBtnActionText, levelName, stageName, questionName);
	}

	public static string GetResultPanelNextBtnActionText(string levelName, string stageName, string questionName)
	{
		return Replace(ResultPanelNextBtnActionText, levelName, stageName, questionName);
	}

	public static string GetSelectGetFullVersionUpsellPopupActionText(int popupNo)
	{
		// The number is turned into its decimal text before it fills {1}.
		return Replace(SelectGetFullVersionUpsellPopupActionText, popupNo.ToString());
	}

	/// <summary>
	/// Returns the enum member name unchanged, so renaming a member in MicroBehaviourEnum changes
	/// the logged text; the next four getters and GetSpecialTargetStr work the same way.
	/// </summary>
	public static string GetTutorialStr(MicroBehaviourEnum.Tutorial tutorial)
	{
		return tutorial.ToString();
	}

	public static string GetGeneralActionTypeStr(MicroBehaviourEnum.GeneralActionType actionType)
	{
		return actionType.ToString();
	}

	public static string GetInGameActionTypeStr(MicroBehaviourEnum.InGameActionType actionType)
	{
		return actionType.ToString();
	}

	public static string GetStartEndStatusStr(MicroBehaviourEnum.StartEndStatus startEndStatus)
	{
		return startEndStatus.ToString();
	}

	public static string GetCommandActionStr(CommandDetails.CommandActions commandAction)
	{
		return commandAction.ToString();
	}

	/// <summary>
	/// The reason's number in the enum, None being 0.
	/// </summary>
	public static int GetRejectedReasonInt(MicroBehaviourEnum.RejectedReason rejectedReason)
	{
		return (int)rejectedReason;
	}

	public static string GetPanelStr(MicroBehaviourEnum.Panel panel)
	{
		return PanelStrDict[panel];
	}

	/// <summary>
	/// Example: LoopCountThree gives "loop_3" and LoopCountInfinity gives "loop_infinity".
	/// </summary>
	public static string GetLoopIfDetailsStr(CommandDetails.LoopTypeEnum loopDetails)
	{
		return LoopStrDict[loopDetails];
	}

	public static string GetLoopIfDetailsStr(CommandDetails.IfTypeEnum ifDetails)
	{
		return IfStrDict[ifDetails];
	}

	public static string GetSpecialTargetStr(MicroBehaviourEnum.SpecialTarget specialTarget)
	{
		return specialTarget.ToString();
	}

	/// <summary>
	/// isClose selects the closing marker that follows a loop's children.
	/// </summary>
	public static string GetLoopIfFullNameStr(bool isClose, CommandDetails.LoopTypeEnum loopDetails)
	{
		// Example: isClose true with LoopCountThree gives "loop_3" plus "_end", that is
		// "loop_3_end"; with isClose false it is "loop_3_start".
		return LoopStrDict[loopDetails] + (isClose ? LoopIfCloseSuffix : LoopIfOpenSuffix);
	}

	public static string GetLoopIfFullNameStr(bool isClose, CommandDetails.IfTypeEnum ifDetails)
	{
		// Example: isClose false with CanGoRight gives "if_can_go_right_start".
		return IfStrDict[ifDetails] + (isClose ? LoopIfCloseSuffix : LoopIfOpenSuffix);
	}

	/// <summary>
	/// Log types without an entry are in-game actions.
	/// </summary>
	public static MicroBehaviourEnum.GACategory GetCategoryMappingStr(MicroBehaviourManager.LogType logType)
	{
		// Checking ContainsKey before the indexer avoids the exception an absent key would raise,
		// so any new LogType is valid here and lands in InGame until it is added to the table.
		return CategoryDict.ContainsKey(logType) ? CategoryDict[logType] : MicroBehaviourEnum.GACategory.InGame;
	}
}
