using System;
using System.IO;
using UnityEngine;

public class GameDataConstant
{									
	#if UNITY_EDITOR
	public const bool IsShowGameConfigSceneInProduction = false;
	#else
	public const bool IsShowGameConfigSceneInProduction = false;
	#endif

	public const bool IsAssetsEncrypted = false;

	// File name for resources, for Prefabs only
	public const string DefaultAlertPopupResourcesFileName = "Prefabs/LCGeneralPopupCanvas";
	public const string DefaultLoadingCanvasResourcesFileName = "Prefabs/LCGeneralLoadingCanvas";

	public const string DefaultDynamicSpritePath = "";

	// Server
	public static string APIBaseURL { 
		get{
			return GameConfig.BaseURL + "/api/";
		} 
	}

	public static string arTrackerImageUrl { 
		get{
			return GameManager.ConstructCodingGalaxyWebURL("resources/ar_tracker.png", false);
		} 
	}

	public static string AboutUsUrl { 
		get{
			return GameManager.ConstructCodingGalaxyWebURL(string.Empty, true);
		} 
	}

	public static string LCJoinExplorerProgramURL { 
		get{
			return GameManager.ConstructCodingGalaxyWebURL("explorer-program#explorer-signup", true);
		} 
	}

	public static string LCGetFullVersionURL { 
		get{
			return GameManager.ConstructCodingGalaxyWebURL("pricing", true);
		} 
	}

	public const string LCGetFullVersionURLActionString = "click-learn-more-button";

	public static string LCBoxsetPricingURL { 
		get{
			return GameManager.ConstructCodingGalaxyWebURL("boxset-pricing", true);
		} 
	}

	public static string LCLoginForgotPasswordURL { 
		get{
			return GameManager.ConstructCodingGalaxyWebURL(string.Empty, true);
		} 
	}

	public static readonly string CREATIVE_SPACE_QRCODE_URL = GameDataCtx.CreativeSpaceQRCodeBaseURL + "?qid=";
	
	public const string LocalGameDBName = "coding.db"; 

	public static readonly string WebGLAssetsBaseFolderPath = Application.streamingAssetsPath;

	public static readonly string WebGLStageImagesResourcesFolderPath = Path.Combine(WebGLAssetsBaseFolderPath, "Resources/");

	public static readonly string WebGLLevelDetailsJSONFolderPath = Path.Combine(WebGLAssetsBaseFolderPath, "JSON/LevelDetails/");

	// Mostly used on changing GameMode between White label and Edition Launcher
	public const string LCAlertPopupType2ResourcesFileName = "Prefabs/LCGeneralPopupCanvas_Type2";

	public static string	LoginTypeString_LC = "cmpass";
	public static string	LoginTypeString_MERS = "merspass";

	public const int BuildVersion_iOS = 20;

	// For InteractiveLessonDataHandling
	public const string LevelDetailsJSONFolderName = "LevelDetails";
	public const string LevelDetailsJSONFileName_FullVersion = "levelstage_full_version.json";
	public const string LevelDetailsJSONFileName_Explorer = "levelstage_explorer.json";
	public const string LevelDetailsJSONFileName_HourOfCode = "levelstage_hour_of_code.json";
	public const string CacheFolderName = "Cache";

	// For ClassroomDataHandling
	public const string ClassroomFolderName = "Classroom";
	public const string CreativeSpaceFolderName = "CreativeSpace";
	public const string CreatedQuestionFolderName = "CreatedQuestion";

	public const string CREATIVE_SPACE_QRCODE_BASEURL_DEV = "http://html5.dev.vendor.example/creativespace/";
	public const string CREATIVE_SPACE_QRCODE_BASEURL_PROD = "https://creativespace.product.example/";

	public const string CR_DOWNLOAD_EDMODO_URL_DEV = "http://classroom.dev.vendor.example/classroom/download/Edmodo";
	public const string CR_DOWNLOAD_EDMODO_URL_PROD = "https://classroom.vendor.example/classroom/download/Edmodo";
	
	public const string CLASSMIND_LOGIN_PAGE_URL_GLOBAL = "classroom.product.example";

	public const string ClassroomPath = "classroom/";
	public const string CreativeSpace = "creativeSpace/";
	public const string COLLABORATION = "collaboration/";
	public const float CR_COLLAB_PENDING_CMD_LERP_ANIM_LENGTH = 0.2f;
	public const float CR_COLLAB_ANIM_SPEED_SCALE = 1f;

	public enum ManagerType{
		
		Unknown = -1,

		AccountManager = 0,

		Log
	}

	// For multiplayer
	public static bool useSocket = true;

	// Controlling the number of avatars according to number of players.
	public static int[] numberOfPlayers =  new int[16]{2,2,2,2,2,
		2,2,2,2,2,2,2,
		2,2,2,2};

	// Collaboration status for showing button and invite popup.
	public enum CollaborationStatus
	{
		NotConnected =0,
		Invited =1,
		InGame =2
	}

	public static int AndroidRuntimePermissionMinSDK = 23;
	public static string AndroidPermissionCamera = "android.permission.CAMERA";

	public static string APIPixelLogBaseURL_DEV = "http://sis.dev.vendor.example:14180/";
	public static string APIPixelLog_DEV = APIPixelLogBaseURL_DEV + "pixel";
	
	public static string APIPixelLogBaseURL_Prod = "http://sis.dev.vendor.example:14180/";
	public static string APIPixelLog_Prod = APIPixelLogBaseURL_Prod + "pixel";

	//For PL Log DB
	public static string PLLogDBName = "PLLog.db";

	public static string StreamingAssetsPLLogDBPath = Application.streamingAssetsPath + "/" + PLLogDBName;

	public static string LocalPLLogDBPath = Application.persistentDataPath + "/" + PLLogDBName;
	
	public static string GetAllLevelURL = "http://stg.vendor.example/arcoding/editor/GetAllLevels.php";

	public static string GetLevelURL = "http://stg.vendor.example/arcoding/editor/GetLevel.php?level=";

	public static string HOCGetCertURL = "https://code.org/api/hour/finish";
	
	// Input field setting
	public static float typeWriterDelay = 0.03f;
	
	//For StageImages
	public static string StreamingAssetsStageImagesZipPath = Application.streamingAssetsPath + "/stage_images.zip";
	
	public static string StreamingAssetsStageImagesChecksumFilePath = Application.streamingAssetsPath + "/stage_images_checksum";

	public static string LocalStageImagesZipPath = Application.persistentDataPath + "/stage_images_temp.zip";

	//this is the unzip extract folder.
	public static string LocalStageImagesAfterUnZipFolderPath = Application.persistentDataPath;

	//for level details
	public static string StreamingAssetsLevelDetailsJSONsZipPath = Application.streamingAssetsPath + "/level_details.zip";

	public static string StreamingAssetsLevelDetailsChecksumFilePath = Application.streamingAssetsPath + "/level_details_leveldetails_checksum";

	public static string StreamingAssetsQuestionsByStageChecksumFilePath = Application.streamingAssetsPath + "/level_details_questionsbystage_checksum";

	// URL call log params:
	public static string ExternalURLCallLogRedirectFormatSuffix = "url?source={1}&link={2}&action={3}&user_id={4}";

	// From ClassRoom / CodingGalaxy Prod Server Default "popup.png"
	public static string defaultStageImagePopUp = "/images/General_1.png";

	// Color Values, made public so that we can easily change the colors as a whole if needed
	public static Color redColor = new Color(215f / 255f, 14f / 255f, 14f / 255f, 1f);
	public static Color blueColor = new Color(33f / 255f, 107f / 255f, 200f / 255f, 1f);
	public static Color whiteColor = new Color(1f, 1f, 1f, 1f);
	public static Color functionBrownColor = new Color(64f / 255f, 27f / 255f, 10f / 255f, 1f);
	public static Color onlineGreenColor = new Color(42f / 255f, 236f / 255f, 70f / 255f, 1f);
	public static Color offlineRedColor = new Color(226f / 255f, 41f / 255f, 47f / 255f, 1f);

	public const int MaxCommandStructureLevel = 3;

	public const float ifAnimationTime = 0.5f;
	public const float stopAnimationTime = 0.8f;
	public const float walkingAnimationTime = 0.8f;
	public const float rotateAnimationTime = 0.8f;

	public const float directionalMovementTime = 0.8f;
	public const float jumpingAnimationTime = 0.65f;
	public const float jumpingNextMovementTime = 0.75f;
	public const float walkingNormalAnimationSpeed = 1.275f;
	public const float normalAnimationSpeedScale = 1.5f;
	public const float fastForwardAnimationSpeedScale = 2.5f;

	public const int LC_EP_EXPIRY_MSG_REMAIN_DAYS_CEILING = 3 * 365;

	// Reference from LCSingletonLoadingCanvas.cs
	public const int BottomContainerLayer = 8;
	public const int BottomInContainerLayer = 9;

	// Tutorial question ids
	public const int TUT_LC_1_01_01 = 50;
	public const int TUT_LC_1_01_02 = 86;
	public const int TUT_LC_1_01_03 = 87;
	public const int TUT_LC_1_01_04 = 88;
	public const int TUT_LC_1_03_01 = 1;
	public const int TUT_LC_1_04_01 = 51;
	public const int TUT_LC_1_05_01 = 6;
	public const int TUT_LC_1_05_04 = 98;
	public const int TUT_LC_1_07_02 = 10;
	public const int TUT_LC_1_07_03 = 11;
	public const int TUT_LC_1_08_01 = 79;
	public const int TUT_LC_1_08_03 = 81;
	public const int TUT_LC_1_08_07 = 67;
	public const int TUT_LC_2_01_01 = 155;
	public const int TUT_LC_2_01_02 = 156;
	public const int TUT_LC_2_01_03 = 157;
	public const int TUT_LC_2_01_04 = 8;
	public const int TUT_LC_2_01_05 = 158;
	public const int TUT_LC_2_01_06 = 159;
	public const int TUT_LC_2_03_01 = 69;
	public const int TUT_LC_2_03_03 = 71;
	public const int TUT_LC_2_05_02 = 105;
	public const int TUT_LC_2_05_03 = 106;
	public const int TUT_LC_2_07_02 = 21;
	public const int TUT_LC_3_04_01 = 182;
	public const int TUT_LC_3_04_03 = 184;
	public const int TUT_LC_3_04_05 = 186;
	public const int TUT_LC_3_04_10 = 191;
	public const int TUT_LC_3_06_02 = 206;
	public const int TUT_LC_E_01_01 = 289;
	public const int TUT_LC_E_01_02 = 290;
	public const int TUT_LC_E_01_03 = 291;
	public const int TUT_LC_E_01_05 = 293;
	public const int TUT_LC_E_02_01 = 299;
	public const int TUT_LC_E_02_04 = 302;
	public const int TUT_LC_HOC_01_01 = 289;
	public const int TUT_LC_HOC_01_02 = 290;
	public const int TUT_LC_HOC_01_03 = 291;
	public const int TUT_LC_HOC_01_05 = 293;
	public const int TUT_MERS_1_01 = 50;
	public const int TUT_MERS_1_02 = 86;
	public const int TUT_MERS_1_03 = 87;
	public const int TUT_MERS_1_04 = 88;
	public const int TUT_MERS_1_10 = 94;
	public const int TUT_MERS_1_13 = 97;
	public const int TUT_MERS_1_18 = 102;
	public const int TUT_MERS_1_21 = 105;
	public const int TUT_MERS_1_22 = 106;
	public const int TUT_MERS_1_27 = 111;
	public const int TUT_MERS_1_34 = 118;
	public const int TUT_MERS_1_35 = 119;
	public const int TUT_MERS_2_01 = 155;
	public const int TUT_MERS_2_02 = 156;
	public const int TUT_MERS_2_03 = 157;
	public const int TUT_MERS_2_04 = 158;
	public const int TUT_MERS_2_05 = 159;
	public const int TUT_MERS_2_06 = 160;
	public const int TUT_MERS_2_07 = 161;
	public const int TUT_MERS_2_09 = 163;
	public const int TUT_MERS_2_10 = 164;
	public const int TUT_MERS_2_15 = 169;
	public const int TUT_MERS_2_26 = 180;
	public const int TUT_MERS_2_27 = 181;
	public const int TUT_MERS_2_28 = 182;
	public const int TUT_MERS_2_30 = 184;
	public const int TUT_MERS_2_37 = 191;
	public const int TUT_MERS_2_52 = 206;

	// Google sign-in
	public const string GOOGLE_WEB_CLIENT_ID = "YOUR_GOOGLE_WEB_CLIENT_ID.apps.googleusercontent.com";

	// Movie Constants
	public static string AcgJSONFileName = "acg.json";

	// PlayerPref Keys ==============================================================================
	// initial launcher will login and store the login response data 
	public const string GameConfigGameModeKey = "GAME_CONFIG_GAME_MODE";
	public const string CodingGalaxyWebBaseURLKey = "CODING_GALAXY_WEB_BASE_URL";
	public const string SocketURLKey = "SOCKET_URL";
	public const string SocketTransportTypeKey = "SOCKET_TRANSPORT_TYPE";
	public const string UserIdKey = "USER_ID";
	public const string AmsIdKey = "AMS_ID";
	public const string IsGuestAccount = "IS_GUEST_ACCOUNT";
	public const string IsEdmodoLogin = "IS_EDMODO_LOGIN";
	public const string IsGoogleLogin = "IS_GOOGLE_LOGIN";
	public const string IsFirstInstall = "IS_FIRST_INSTALL";
	public const string UserTokenKey = "USER_TOKEN";
	public const string DeviceTokenKey = "DEVICE_TOKEN";
	public const string DisplayNameKey = "DISPLAY_NAME";
	public const string UsernameKey = "USER_NAME";
	public const string UserGenderKey = "USER_GENDER";
	public const string LoginUserRoleKey = "LOGIN_USER_ROLE";
	public const string DefaultUserLevelIdKey = "DEFAULT_USER_LEVEL_ID";
	public const string UserLevelIdKey = "USER_LEVEL_ID";
	public const string LevelNameKey = "LEVEL_NAME";
	public const string UserLevelKey = "USER_LEVEL";
	public const string UserChapterIdKey = "USER_CHAPTER_ID";
	public const string ChapterNameKey = "CHAPTER_NAME";
	public const string UserStageKey = "USER_STAGE";
	public const string StageNameKey = "STAGE_NAME";
	public const string CollaborationMissionNumKey = "COLLABORATION_MISSION_NUM";
	
	public const string UserChapterKey = "USER_CHAPTER_KEY";
	public const string ResultId = "RESULT_ID";
	public const string UserStageNumKey = "USER_STAGENUM";
	public const string TotalStageNumKey = "TOTAL_STAGENUM";
	public const string UserLevelNameKey = "USER_LEVELNAME";
	public const string RoomIdKey = "ROOM_ID";
	// For disconnected status in multi mode
	public const string DisconnectedStatusKey = "DC_KEY";
	public const string PlayerNumber = "PLAYER_NUMBER";
	public const string TutorialKey = "TUTORIAL_STATE";
	public const string LearningCenterTutorialKey = "LC_TUTORIAL_STATE";
	[Obsolete("Deprecated. Replaced by UserStagesStatusKey_[FullVersion / EP / HOC]")]
	public const string UserStagesStatusKey = "USER_STAGES_STATUS_KEY";
	[Obsolete("Deprecated. Replaced by UserQuestionsStatusKey_[FullVersion / EP / HOC]")]
	public const string UserQuestionsStatusKey = "USER_QUESTIONS_STATUS_KEY";
	public const string UserStagesStatusKey_FullVersion = "USER_STAGES_STATUS_KEY_FULL_VERSION";
	public const string UserQuestionsStatusKey_FullVersion = "USER_QUESTIONS_STATUS_KEY_FULL_VERSION";
	public const string UserStagesStatusKey_EP = "USER_STAGES_STATUS_KEY_EP";
	public const string UserQuestionsStatusKey_EP = "USER_QUESTIONS_STATUS_KEY_EP";
	public const string UserStagesStatusKey_HOC = "USER_STAGES_STATUS_KEY_HOC";
	public const string UserQuestionsStatusKey_HOC = "USER_QUESTIONS_STATUS_KEY_HOC";

	// Can be used to record whether the program type should display "FULL VERSION" or "EXPLORER"
	public const string LCSelectedProgramTypeKey = "LC_SELECTED_PROGRAM_TYPE";
	public const string LCHasShownCanGetHOCCertMessageKey = "LC_HAS_SHOWN_CAN_GET_HOC_CERT_MESSAGE";
	// Records whether explorer welcome message has been shown, to prevent the message from re-appearing
	public const string LCHasShownExplorerWelcomeKey = "LC_HAS_SHOWN_EXPLORER_WELCOME";
	// Converted timestamp String
	public const string LCExplorerTrialExpiryTimestampKey = "LC_EXPLORER_TRIAL_EXPIRY_TIMESTAMP";
	// bool value
	public const string LCIsFullVersionKey = "LC_IS_FULL_VERSION";
	// bool value, identify whether user has explorer program or not
	public const string LCHasExplorerProgramKey = "LC_HAS_EXPLORER_PROGRAM";

	// uuid
	public const string UniqueIdKey = "UNIQUE_ID";
	
	//SpeedSlider Value
	public const string FastForwardSpeedLevelKey = "FAST_FORWARD_SPEED_LEVEL";

	public const string UuIdKey = "UUID";
	// Records whether boxset welcome message has been shown, to prevent the message from re-appearing
	public const string LCHasShownBoxsetWelcomeKey = "LC_HAS_SHOWN_BOXSET_WELCOME";
	public const string SettingBGM = "SETTING_BGM";
	public const string SettingSFX = "SETTING_SFX";
	public const string SettingLanguage = "SETTING_LANG";
}
