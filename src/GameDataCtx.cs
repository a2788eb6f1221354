/*
 * Holds the game's live session state as mutable static fields, shared by every scene and read and
 * written directly with no locking or reset, so each value lasts until the process ends or another
 * caller overwrites it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameDataCtx : Dallatix.LogableClass
{
	/// <summary>
	/// Starts at 1, agreeing with isSinglePlayer's default of true; nothing here keeps the two in
	/// step, and it is a single count, unlike GameDataConstant's per-slot numberOfPlayers array.
	/// </summary>
	public static int numberOfPlayers = 1;//default

	// Command numbers come from api request/response during login
	// Deprecated
	[Obsolete]
	public static int commandsAvailable = 20;
	[Obsolete]
	public static int functionOneLimit = 20;
	[Obsolete]
	public static int functionTwoLimit = 20;
	
	public static bool isSinglePlayer = true;

	public static string stageIds = String.Empty;
	public static string stageNums = String.Empty;
	
	// Single Player score
	public static float stagePageScrollValue = 0f;
	
	// User Token use in API Header
	public static bool needAuthorizationHeader = false;
	
	// Developer Mode
	public static bool isDeveloperMode = false;
	
	// All game mode
	public enum InGameGameMode
	{
		/// <summary>
		/// NotSet is the first member, value 0, so CurrentInGameGameMode and any unassigned field
		/// of this type read as NotSet.
		/// </summary>
		NotSet,
		Single,
		Collaboration,
		ESportsSingle,
		ESportsMultiPlayer,
		ESportsObserver,
		ACG,
		ARBoardGame,
		ClassroomMultiplayer,
		CreativeSpace,
		ClassroomQuestion
	}
	
	
	// Stage
	public static bool showNextLevelPopUp = false;
	
	
	// Recalled question by Students
	public static string chosenChecksum = String.Empty;
	
	// Tutorial
	public static bool isShowTutorial = false;
	//in Level Case, check if complete for show tutorial
	public static bool isLastMissionOfChapter = false; 
	public static bool isShowMissionHand = false;
	public static bool IsLevelMapDefaultShowLoginPanel = false;


	// Session Log
	public static bool HasAddedSplashLog = false;

	//Version check
	public static bool HasCompletedVersionCheck = false;
	
	// Check what game mode is current now
	public static GameDataCtx.InGameGameMode CurrentInGameGameMode = GameDataCtx.InGameGameMode.NotSet;

	public static bool TextCounter = false;//support FixForiOS10

	public static string ClassroomGuestUserName = "Guest";

	/// <summary>
	/// GameDataConstant.CREATIVE_SPACE_QRCODE_URL copies this value once, when its static fields
	/// initialize; later assignments here don't reach that URL.
	/// </summary>
	public static string CreativeSpaceQRCodeBaseURL = string.Empty;
	public static Dictionary<string, TextbookDownloadManager.MaterialDetailsJson> ILUuidToMaterialDetailsDict = new Dictionary<string, TextbookDownloadManager.MaterialDetailsJson>();

	public static List<CRMaterialQuestionDetails> CRMaterialQuestionDetaiList = new List<CRMaterialQuestionDetails>();
	/// <summary>
	/// Null until a caller assigns it, like the other object fields below without initializers.
	/// </summary>
	public static CRMaterialQuestionDetails SelectedClassroomQuestionDetails;
	public static bool isILNeedToCallApi = true;
	public static string CRCollabQuestionUuid = string.Empty;
	public static bool CRIsBettLogin = false;
	public static string IAREntrySceneName = "VerifyAppData";
	public static bool isShowInAppReportBtn = false;
	public static ILReadingBook InteractiveLessonReadingBook;
	public static TextbookDownloadManager.LevelAndChapterListJson ILLevelAndChapter;
	public static string SelectedCreativeSpaceQuestionUniqueId;
}
