/*
 * Keeps the signed-in session and game settings in PlayerPrefs, runs every server call for
 * sign-in, results, progress and content, and turns server error codes into popups and caller
 * callbacks. Each public API method wraps a call on the APICallHandler singleton in two delegates.
 * The success delegate runs CheckError and then parses the JSON; the failure delegate reports
 * NetworkError. Trial-log uploads from logout, progress posts and the periodic five-minute sync
 * share the isSynchronizingDataToServer and isAPIWaitingToSyncDataToServer flags, so only one
 * upload holds the pending logs at a time. Version checks reset the asset list on a lazily added
 * DownloadAssetManager, may offer an app update, then download content.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Dallatix.Core;
using Dallatix.UI;
using Dallatix.UI.AlertPopup;

using static StandardUIEnum;

using SimpleJSON;

using Dallatix;

using UnityEngine.SceneManagement;

using Google;

using static TextbookDownloadManager;


/// <summary>
/// Singleton component: other code reaches it through Singleton&lt;AccountManager&gt;, and the
/// internal calls to Singleton&lt;AccountManager&gt;.instance resolve to this same object, so those
/// writes land in the same PlayerPrefs keys as the plain property writes.
/// </summary>
public class AccountManager : Singleton <AccountManager> {

	/// <summary>
	/// Selects the title, text and confirm handler in ShowGeneralAlertPopup; GeneralErrorAction
	/// maps each session-level ErrorType onto one of these.
	/// </summary>
	private enum AlertPopupType {
		OtherDeviceLoggedIn,
		TokenExpired,
        TokenInvalid,
        EdmodoStudentLoginBlocked,
	};

	private DownloadAssetManager downloadAssetManagerInstance;

	/// <summary>
	/// Adds the component to this GameObject on first access and caches it, so no
	/// DownloadAssetManager exists until an update or download-progress method is first called.
	/// </summary>
	private DownloadAssetManager downloadAssetManager
	{
		get {
			if (downloadAssetManagerInstance == null) {
				downloadAssetManagerInstance = gameObject.AddComponent<DownloadAssetManager> ();
			}
			return downloadAssetManagerInstance;
		}
	}

	public enum GuestType {
		Normal = 0, Guest = 1
	}

	/// <summary>
	/// Stored in PlayerPrefs as its int value, so Undefined is saved as -1; that is also the read
	/// default when no gender has been saved.
	/// </summary>
	public enum Gender {
		Undefined = -1,

		Male = 0,

		Female = 1,
	}

	/// <summary>
	/// Result of CheckForQuestionUpdate; the two CallAPI values tell GetQuestionAndCache whether to
	/// insert a new checksum row or update the existing one after it fetches the question.
	/// </summary>
	public enum UpdateQuestionReturnType {
		DontNeedUpdate,

		CallAPIAndInsertChecksum,

		CallAPIAndUpdateChecksum,
	}

	/// <summary>
	/// Public in-memory state for the classroom collaboration flow; nothing in this class reads or
	/// writes these three fields, and they are not kept in PlayerPrefs.
	/// </summary>
	public ClassroomCollabQuestionSelectionPanelManager.PlayMode ClassroomCollabChosenPlayMode;

	public ClassroomCollabQuestionSelectionPanelManager.Difficulty ClassroomCollabChosenDifficulty;

	public LCMapDataInfo classroomCollabMapDataInfo;

    /// <summary>
    /// Built once in Awake from the program type saved at that moment; login and progress responses
    /// write level status through it, and InitAfterLogout clears it for every program type.
    /// </summary>
    private LCLevelManager levelManager_LC;

	/// <summary>
	/// Gate held by whichever coroutine currently owns the unsent trial logs: set before logs are
	/// marked InProgress and cleared in every callback path, success or failure, so a failed
	/// request cannot leave it stuck.
	/// </summary>
	private bool isSynchronizingDataToServer;
	/// <summary>
	/// Set by logout and progress posts while they wait for the gate, so a sync started with
	/// isQueueToCallAPI false returns at once instead of taking the gate ahead of them.
	/// </summary>
	private bool isAPIWaitingToSyncDataToServer;
	/// <summary>
	/// Seconds between background sync attempts, so 300 means one TrySyncDataToServer call every
	/// five minutes after Awake in Learning Center mode.
	/// </summary>
	private const float SyncDataToServerRepeatTime = 300f;

    /// <summary>
    /// Guards the read of unsent ARBG question ids together with marking them InProgress, so two
    /// callers cannot both read the same ids before either has marked them.
    /// </summary>
    private object ARBGSendResultLockObj = new object();




	// ------------------------------------- PlayerPrefs : START ------------------------------------- //

	#region PlayerPrefs

	//to avoid direct instantiate this class
	protected AccountManager () {}

	/// <summary>
	/// CheckError maps server codes onto these values (401, 403, 101 and 406, with everything else
	/// as GeneralError). NetworkError is only produced by the transport-failure delegates. None
	/// means success and is never passed to GeneralErrorAction by CheckError itself.
	/// </summary>
	public enum ErrorType {
		None = -1,

		NetworkError = 0,

		TokenExpired,

		OtherDeviceLoggedIn,

        TokenInvalid,

        EdmodoStudentLoginBlocked,

		GeneralError = 999,
	}

	/// <summary>
	/// Zero when nothing has been saved and after InitAfterLogout; it is overwritten from the
	/// userId field on every successful login or profile refresh.
	/// </summary>
	public int UserId {
		get {
			return PlayerPrefs.GetInt ("USER_ID");
		}

		set {
			PlayerPrefs.SetInt ("USER_ID", value);
		}
	}

	public int AmsId {
		get {
			return PlayerPrefs.GetInt ("AMS_ID");
		}

		set {
			PlayerPrefs.SetInt ("AMS_ID", value);
		}
	}

	/// <summary>
	/// Stored as 1 or 0 and reads 1 when the key is absent, so a fresh install counts as a guest.
	/// The password and third-party logins use this to decide whether to wipe guest data before
	/// storing the new account.
	/// </summary>
	public int IsGuestAccount {
		get {
			return PlayerPrefs.GetInt ("IS_GUEST_ACCOUNT", 1);
		}

		set {
			PlayerPrefs.SetInt ("IS_GUEST_ACCOUNT", value);
		}
	}

    /// <summary>
    /// Set to true only after a successful EdmodoLogin and cleared in InitAfterLogout; saved as 1
    /// or 0.
    /// </summary>
    public bool IsEdmodoLogin {
        get {
            return PlayerPrefs.GetInt("IS_EDMODO_LOGIN", 0) == 1;
        }

        set {
            PlayerPrefs.SetInt("IS_EDMODO_LOGIN", (value) ? 1 : 0);
        }
    }

    /// <summary>
    /// GoogleLogin sets this after its guest wipe; it is read to decide whether to call GoogleSignIn
    /// SignOut, and cleared after a failed GoogleLogin or in InitAfterLogout.
    /// </summary>
    public bool IsGoogleLogin {
        get {
            return PlayerPrefs.GetInt("IS_GOOGLE_LOGIN", 0) == 1;
        }

        set {
            PlayerPrefs.SetInt("IS_GOOGLE_LOGIN", (value) ? 1 : 0);
        }
    }

	/// <summary>
	/// Holds 1 or 0 as the inline note says, reading 1 until something writes it; InitAfterLogout
	/// leaves it alone, so it survives logouts.
	/// </summary>
	public int IsFirstInstall {
		get 
		{
			return PlayerPrefs.GetInt ("IS_FIRST_INSTALL", 1);
		}

		set 
		{
			PlayerPrefs.SetInt ("IS_FIRST_INSTALL", value);//0 false, 1 true
		}
	}

	/// <summary>
	/// An empty string means no signed-in session: GetHasToken tests this, and the sync coroutines
	/// skip uploading when it is empty.
	/// </summary>
	public string Token {
		get {
			return PlayerPrefs.GetString ("USER_TOKEN", string.Empty);
		}

		set {
			PlayerPrefs.SetString ("USER_TOKEN", value);
		}
	}

	public string DeviceToken {
		get {
			return PlayerPrefs.GetString ("DEVICE_TOKEN");
		}

		set {
			PlayerPrefs.SetString ("DEVICE_TOKEN", value);
		}
	}

	public string UserName {
		get {
			return PlayerPrefs.GetString ("USER_NAME");
		}

		set {
			PlayerPrefs.SetString ("USER_NAME", value);
		}
	}

	public string DisplayName {
		get {
			return PlayerPrefs.GetString ("DISPLAY_NAME");
		}

		set {
			PlayerPrefs.SetString ("DISPLAY_NAME", value);
		}
	}

	/// <summary>
	/// Any stored int is cast straight to Gender, so a value other than -1, 0 or 1 comes back as an
	/// unnamed enum value.
	/// </summary>
	public Gender UserGender {
		get {
			return (Gender)PlayerPrefs.GetInt ("USER_GENDER", (int)Gender.Undefined);
		}

		set {
			PlayerPrefs.SetInt ("USER_GENDER", (int)value);
		}
    }

    /// <summary>
    /// Reads 0 cast to UserRole when unset; UpdateLoggedInUserInfo only writes it for the role
    /// strings teacher and student, and InitAfterLogout sets Undefined.
    /// </summary>
    public LCEnum.UserRole LoginUserRole
    {
        get
        {
            return (LCEnum.UserRole)PlayerPrefs.GetInt("LOGIN_USER_ROLE", 0);
        }

        set
        {
            PlayerPrefs.SetInt("LOGIN_USER_ROLE", (int)value);
        }
    }

	/// <summary>
	/// -1 means no preferred level; filled from the server's preferredLevel field on login and
	/// reset to -1 on logout.
	/// </summary>
	public int DefaultLevelId {
		get {
			return PlayerPrefs.GetInt ("DEFAULT_USER_LEVEL_ID", -1);
		}

		set {
			PlayerPrefs.SetInt ("DEFAULT_USER_LEVEL_ID", value);
		}
	}

	/// <summary>
	/// ChosenLevelId, ChosenLevelKey and ChosenChapterId all read -1 when unset and are put back to
	/// -1 by InitAfterLogout; the name and key-count properties beside them are not reset.
	/// </summary>
	public int ChosenLevelId {
		get {
			return PlayerPrefs.GetInt ("USER_LEVEL_ID", -1);
		}

		set {
			PlayerPrefs.SetInt ("USER_LEVEL_ID", value);
		}
	}

	public string ChosenLevelName {
		get {
			return PlayerPrefs.GetString ("LEVEL_NAME");
		}

		set {
			PlayerPrefs.SetString ("LEVEL_NAME", value);
		}
	}

	public int ChosenLevelKey {
		get {
			return PlayerPrefs.GetInt ("USER_LEVEL", -1);
		}

		set {
			PlayerPrefs.SetInt ("USER_LEVEL", value);
		}
	}

	public int ChosenChapterId {
		get {
			return PlayerPrefs.GetInt ("USER_CHAPTER_ID", -1);
		}

		set {
			PlayerPrefs.SetInt ("USER_CHAPTER_ID", value);
		}
	}

	public string ChosenChapterName {
		get {
			return PlayerPrefs.GetString ("CHAPTER_NAME");
		}

		set {
			PlayerPrefs.SetString ("CHAPTER_NAME", value);
		}
	}

	/// <summary>
	/// Reads 1 when the key is absent, but InitAfterLogout writes 0, so after a logout this returns
	/// 0 rather than the read default.
	/// </summary>
	public int ChosenStageId {
		get {
			return PlayerPrefs.GetInt ("USER_STAGE", 1);
		}

		set {
			PlayerPrefs.SetInt ("USER_STAGE", value);
		}
	}

	public string ChosenStageName {
		get {
			return PlayerPrefs.GetString ("STAGE_NAME");
		}

		set {
			PlayerPrefs.SetString ("STAGE_NAME", value);
		}
	}

	public int CollaborationMissionNum {
		get {
			return PlayerPrefs.GetInt ("COLLABORATION_MISSION_NUM", 0);
		}

		set {
			PlayerPrefs.SetInt ("COLLABORATION_MISSION_NUM", value);
		}
	}

	/// <summary>
	/// Despite the name and key, UpdateLoggedInUserInfo fills this from the server's preferredStage
	/// field; -1 means none.
	/// </summary>
	public int DefaultChapterId {
		get {
			return PlayerPrefs.GetInt ("USER_CHAPTER_KEY", -1);
		}

		set {
			PlayerPrefs.SetInt ("USER_CHAPTER_KEY", value);
		}
	}

	/// <summary>
	/// Holds the id from the last result upload (SendResultToServer, SendClassroomResultToServer or
	/// SendClassroomCollabResultToServer). SendDifficultyToServer sets it back to 0 after its
	/// request succeeds, and 0 is also the default.
	/// </summary>
	public int ResultId {
		get {
			return PlayerPrefs.GetInt ("RESULT_ID", 0);
		}

		set {
			PlayerPrefs.SetInt ("RESULT_ID", value);
		}
	}

	public int ChosenStageNum {
		get {
			return PlayerPrefs.GetInt ("USER_STAGENUM", 1);
		}

		set {
			PlayerPrefs.SetInt ("USER_STAGENUM", value);
		}
	}

	/// <summary>
	/// The default is the four-character text null, not a null reference, so callers comparing
	/// against null will never match an unset room.
	/// </summary>
	public string RoomId {
		get {
			return PlayerPrefs.GetString ("ROOM_ID", "null");
		}

		set {
			PlayerPrefs.SetString ("ROOM_ID", value);
		}
	}

	/* 0 = newGuest, 1 = Login, 2 = logout*/
	public int DisconnectedStatus {
		get {
			return PlayerPrefs.GetInt ("DC_KEY", 0);
		}

		set {
			PlayerPrefs.SetInt("DC_KEY", value);
		}
	}

	public int TotalStageNumber {
		get {
			return PlayerPrefs.GetInt ("TOTAL_STAGENUM", 0);
		}

		set {
			PlayerPrefs.SetInt ("TOTAL_STAGENUM", value);
		}
	}

	public string ChosenPlanetName {
		get {
			return PlayerPrefs.GetString ("USER_LEVELNAME", "null");
		}

		set {
			PlayerPrefs.SetString ("USER_LEVELNAME", value);
		}
	}

	//indicating that how many player is in the game now.
	public int PlayerNumber {
		get {
			return PlayerPrefs.GetInt ("PLAYER_NUMBER", 0);
		}
		set {
			PlayerPrefs.SetInt ("PLAYER_NUMBER", value);
		}
	}

	public int TutorialState {
		get {
			return PlayerPrefs.GetInt ("TUTORIAL_STATE", 0);
		}

		set {
			PlayerPrefs.SetInt ("TUTORIAL_STATE", value);
		}
	}

    public int LearningCenterTutorialState {
        get {
            return PlayerPrefs.GetInt("LC_TUTORIAL_STATE", 0);
        }

        set {
            PlayerPrefs.SetInt("LC_TUTORIAL_STATE", value);
        }
    }

	/// <summary>
	/// These two legacy keys stay readable, but nothing in this class writes them; the per-program
	/// keys below hold the current status strings.
	/// </summary>
	[Obsolete("Deprecated. Replaced by StagesStatus_[FullVersion / EP / HOC]")]
	public string StagesStatus {
		get {
			return PlayerPrefs.GetString ("USER_STAGES_STATUS_KEY", null);
		}

		set {
			PlayerPrefs.SetString ("USER_STAGES_STATUS_KEY", value);
		}
	}

	[Obsolete("Deprecated. Replaced by QuestionsStatus_[FullVersion / EP / HOC]")]
	public string QuestionsStatus {
		get {
			return PlayerPrefs.GetString ("USER_QUESTIONS_STATUS_KEY", null);
		}

		set {
			PlayerPrefs.SetString ("USER_QUESTIONS_STATUS_KEY", value);
		}
	}

    /// <summary>
    /// Each status string defaults to null when its key is absent, so callers must handle null
    /// separately from an empty string.
    /// </summary>
    public string StagesStatus_FullVersion {
        get {
            return PlayerPrefs.GetString("USER_STAGES_STATUS_KEY_FULL_VERSION", null);
        }

        set {
            PlayerPrefs.SetString("USER_STAGES_STATUS_KEY_FULL_VERSION", value);
        }
    }

    public string QuestionsStatus_FullVersion {
        get {
            return PlayerPrefs.GetString("USER_QUESTIONS_STATUS_KEY_FULL_VERSION", null);
        }

        set {
            PlayerPrefs.SetString("USER_QUESTIONS_STATUS_KEY_FULL_VERSION", value);
        }
    }

    public string StagesStatus_EP {
        get {
            return PlayerPrefs.GetString("USER_STAGES_STATUS_KEY_EP", null);
        }

        set {
            PlayerPrefs.SetString("USER_STAGES_STATUS_KEY_EP", value);
        }
    }

    public string QuestionsStatus_EP {
        get {
            return PlayerPrefs.GetString("USER_QUESTIONS_STATUS_KEY_EP", null);
        }

        set {
            PlayerPrefs.SetString("USER_QUESTIONS_STATUS_KEY_EP", value);
        }
    }

    public string StagesStatus_HOC {
        get {
            return PlayerPrefs.GetString("USER_STAGES_STATUS_KEY_HOC", null);
        }

        set {
            PlayerPrefs.SetString("USER_STAGES_STATUS_KEY_HOC", value);
        }
    }

    public string QuestionsStatus_HOC {
        get {
            return PlayerPrefs.GetString("USER_QUESTIONS_STATUS_KEY_HOC", null);
        }

        set {
            PlayerPrefs.SetString("USER_QUESTIONS_STATUS_KEY_HOC", value);
        }
    }

    /// <summary>
    /// Saved as the enum's int code, so an unset key gives the ProgramType whose value is 0. Awake
    /// reads it once to build the level manager, and UpdateLoggedInUserLevelStatus reads it on
    /// every call.
    /// </summary>
    public LCEnum.ProgramType LCSelectedProgramType
    {
        get
        {
            int enumCode = PlayerPrefs.GetInt("LC_SELECTED_PROGRAM_TYPE", 0);
            LCEnum.ProgramType programType = (LCEnum.ProgramType)enumCode;
            return programType;
        }

        set
        {
            int enumCode = (int)value;
            PlayerPrefs.SetInt("LC_SELECTED_PROGRAM_TYPE", enumCode);
        }
    }

    public bool LCHasShownCanGetHOCCertMessage
    {
        get
        {
            return PlayerPrefs.GetInt("LC_HAS_SHOWN_CAN_GET_HOC_CERT_MESSAGE", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("LC_HAS_SHOWN_CAN_GET_HOC_CERT_MESSAGE", (value) ? 1 : 0);
        }
    }

    public bool LCHasShownExplorerWelcome
    {
        get
        {
            return PlayerPrefs.GetInt("LC_HAS_SHOWN_EXPLORER_WELCOME", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("LC_HAS_SHOWN_EXPLORER_WELCOME", (value) ? 1 : 0);
        }
    }

    /// <summary>
    /// Holds DateTime ticks of the trial's end time. It is saved as decimal text because
    /// PlayerPrefs has no 64-bit integer setter; the default "0" parses to 0 ticks.
    /// </summary>
    public long LCExplorerTrialExpiryTimestamp
    {
        get
        {
            // Int64.Parse throws if the stored text is not a plain integer.
            return System.Int64.Parse(PlayerPrefs.GetString("LC_EXPLORER_TRIAL_EXPIRY_TIMESTAMP", "0"));
        }

        set
        {
            // Concatenating with an empty string turns the long into its decimal text, so
            // 638000000000000000 is stored as that exact digit string.
            PlayerPrefs.SetString("LC_EXPLORER_TRIAL_EXPIRY_TIMESTAMP", "" + value);
        }
    }

    /// <summary>
    /// Reset to false on every login or profile refresh and set again only when the program list
    /// holds a learning-centre entry, so a stored true never outlives a refresh whose response
    /// lacks one.
    /// </summary>
    public bool IsFullVersionAccount
    {
        get
        {
            return PlayerPrefs.GetInt("LC_IS_FULL_VERSION", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("LC_IS_FULL_VERSION", (value) ? 1 : 0);
        }
    }

    public bool HasExplorerProgram
    {
        get
        {
            return PlayerPrefs.GetInt("LC_HAS_EXPLORER_PROGRAM", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("LC_HAS_EXPLORER_PROGRAM", (value) ? 1 : 0);
        }
    }

    public string UniqueId {
        get {
            return PlayerPrefs.GetString("UNIQUE_ID", null);
        }

        set {
            PlayerPrefs.SetString("UNIQUE_ID", value);
        }
    }

    public int FastForwardSpeedLevel
    {
        get
        {
            return PlayerPrefs.GetInt("FAST_FORWARD_SPEED_LEVEL", 1);
        }
        set
        {
            PlayerPrefs.SetInt("FAST_FORWARD_SPEED_LEVEL", value);
        }
    }

    /*Holds what school the player created and entered UUId*/
    public string UuId {
        get {
            return PlayerPrefs.GetString("UUID", string.Empty);
        }

        set {
            PlayerPrefs.SetString("UUID", value);
        }
    }

    public bool LCHasShownBoxsetWelcome
    {
        get
        {
            return PlayerPrefs.GetInt("LC_HAS_SHOWN_BOXSET_WELCOME", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("LC_HAS_SHOWN_BOXSET_WELCOME", (value) ? 1 : 0);
        }
    }

    #endregion
    // ------------------------------------- PlayerPrefs : END ------------------------------------- //

    // ------------------------------------- API Functions : START ------------------------------------- //

    private void Awake()
    {
        // Built only if still null; after that, a later change to LCSelectedProgramType does not
        // rebuild it.
        if (levelManager_LC == null)
        {
            levelManager_LC = new LCLevelManager(LCSelectedProgramType);
        }

        // Only Learning Center mode resets the in-progress rows and starts background syncing;
        // other modes never start the periodic loop.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
		{
			Debug.Log ("ResetInProgressEntireTrialLogs");
            // Runs before any sync starts. InProgress marks are cleared only by the callbacks of
            // the request that set them, so marks left by an earlier run would otherwise never be
            // picked up again.
            Singleton <APICallHandler>.Instance.ResetInProgressEntireTrialLogs ();
            Singleton <APICallHandler>.Instance.ResetInProgressARBGThunderGoQuestions ();
            // The loop waits first, so the first background sync happens one full period (300 s)
            // after Awake, not at startup.
            StartCoroutine (SyncDataToServerInfiniteLoop (SyncDataToServerRepeatTime));
            Debug.Log ("Started to sync data to server in background. Sync period = " + SyncDataToServerRepeatTime + "s");
        }
    }

    #region Access LevelManager

    public LCLevelManager GetLevelManager_LC()
    {
        return levelManager_LC;
    }

    #endregion

    /// <summary>
    /// True for any non-empty stored token; whether the server still accepts it is checked only by
    /// VerifyToken.
    /// </summary>
    public bool GetHasToken () {
		return !string.IsNullOrEmpty (Token);
	}


    /// <summary>
    /// Turns the stored ticks back into a DateTime and subtracts the current local time. Example:
    /// if remainingSecond was 172800 at login, a day later this returns about 1.0; after expiry it
    /// goes negative. With the default of 0 ticks it is a large negative number.
    /// </summary>
    public float GetExplorerProgramTrialRemainingDays()
    {
        DateTime previousDateTime = new DateTime(LCExplorerTrialExpiryTimestamp);
        return (float)(previousDateTime - DateTime.Now).TotalDays;
    }


    /// <summary>
    /// Decides success from the JSON body, not from HTTP status. Example:
    /// {"success":false,"errors":{"code":401}} gives TokenExpired. A body with no success field
    /// reads as false, then its missing code reads as 0 and gives GeneralError. A null response
    /// object also gives GeneralError.
    /// </summary>
    private AccountManager.ErrorType CheckError (ServerResponse serverResponse) {
		if (serverResponse == null) {
			return ErrorType.GeneralError;
		} else {
			string serverResponseCode = serverResponse.serverResponseCode;
			JSONNode jsonNode = JSON.Parse (serverResponseCode);
			// SimpleJSON's AsBool yields false for a missing node, so any response without an
			// explicit true success counts as failure.
			bool isSuccess = jsonNode ["success"].AsBool;
			if (isSuccess) {
				return ErrorType.None;
			} else {
				// The code is read from the nested errors object; any code not listed, including 0
				// from a missing node, falls through to GeneralError.
				int errorCode = jsonNode ["errors"] ["code"].AsInt;
				switch (errorCode) {
					case 401:
						return ErrorType.TokenExpired;
					case 403:
						return ErrorType.TokenInvalid;
                    case 101:
                        return ErrorType.OtherDeviceLoggedIn;
                    case 406:
                        return ErrorType.EdmodoStudentLoginBlocked;
					default:
						return ErrorType.GeneralError;
				}
			}
		}
	}

	/// <summary>
	/// Shows the popup for session errors (other device, expired or invalid token, blocked student
	/// login), whose confirm buttons force a local logout, then always calls onFailure.
	/// NetworkError and GeneralError only log and call back, leaving the user message to the
	/// caller.
	/// </summary>
	private void GeneralErrorAction (AccountManager.ErrorType errorType, Action <AccountManager.ErrorType> onFailure) {
		Debug.LogWarning ("Account Manager Error : " + errorType);
		switch (errorType) {
			case ErrorType.OtherDeviceLoggedIn:
				ShowGeneralAlertPopup (AlertPopupType.OtherDeviceLoggedIn);
				break;
			case ErrorType.TokenExpired:
				ShowGeneralAlertPopup (AlertPopupType.TokenExpired);
				break;
            case ErrorType.TokenInvalid:
                ShowGeneralAlertPopup(AlertPopupType.TokenInvalid);
                break;
            case ErrorType.EdmodoStudentLoginBlocked:
                ShowGeneralAlertPopup(AlertPopupType.EdmodoStudentLoginBlocked);
                break;
		}

		// The caller's callback runs right after the popup is created, not after the user
		// dismisses it.
		if (onFailure != null) {
			onFailure.Invoke (errorType);
		}
	}

	/// <summary>
	/// Checks the stored token by requesting the user profile; a valid reply also refreshes the
	/// stored user fields and starts the socket login.
	/// </summary>
	public void VerifyToken (Action onSuccess, Action <ErrorType> onFailure) {
		Action <ServerResponse> onVerifyTokenSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("VerifyToken Finished. Token is valid.");

				string serverResponseCode = serverResponse.serverResponseCode;
				JSONNode jsonNode = JSON.Parse (serverResponseCode);

				JSONNode loginResult = jsonNode ["result"];
				// Passing true starts the socket login, as the password and third-party logins do;
				// GuestLogin and UpdateUserProgress pass false.
				UpdateLoggedInUserInfo (loginResult, true);

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.Log ("VerifyToken Finished but the token is invalid.");

				GeneralErrorAction (errorType, onFailure);
                GeneralLoadingScreen.instance.HideLoadingScreen();

                // The Google sign-in session is ended here, but IsGoogleLogin stays true until the
                // token popup's confirm button runs InitAfterLogout.
                if (IsGoogleLogin)
                {
                    GoogleSignIn.DefaultInstance.SignOut();
                }


			}
		};

		Action <ErrorResponse> onVerifyTokenFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
            GeneralLoadingScreen.instance.HideLoadingScreen();
        };

		// The profile endpoint doubles as the token check: its reply comes back through CheckError
		// like every other call.
		Singleton <APICallHandler>.Instance.GetUserProfile (onVerifyTokenSuccess, onVerifyTokenFailure);
	}

	#region Account API calls

	/// <summary>
	/// Asks the server for a guest session and stores the returned token and user fields without
	/// starting the socket login.
	/// </summary>
	public void GuestLogin (Action<JSONNode> onSuccess = null, Action<AccountManager.ErrorType> onFailure = null) {
		// Written before the request, so the flag reads 1 even when the guest login then fails.
		IsGuestAccount = 1;

		Action <ServerResponse> onGuestLoginSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("GuestLogin Success.");
					
				string serverResponseCode = serverResponse.serverResponseCode;
				JSONNode jsonNode = JSON.Parse (serverResponseCode);

				JSONNode loginResult = jsonNode ["result"];
				// False skips the socket login, and the level-status update that other logins do
				// is not applied for guests.
				UpdateLoggedInUserInfo (loginResult, false);

				if (onSuccess != null) {
					onSuccess.Invoke (loginResult);
				}
			} else {
				Debug.LogWarning ("GuestLogin Failed");
				GeneralErrorAction (errorType, onFailure);
			}
		};

		Action <ErrorResponse> onGuestLoginFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.GuestLogin (onGuestLoginSuccess, onGuestLoginFailure);
	}

	/// <summary>
	/// Signs in with username and password, sending a login-type string chosen by the current game
	/// mode, and replaces any guest session with the returned account.
	/// </summary>
	public void Login (string username, string password, Action <JSONNode> onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {

		
		string loginType;

		// Only MERS mode sends the MERS login type; every other mode, including Learning Center,
		// sends the LC type.
		if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS) {
			loginType = GameDataConstant.LoginTypeString_MERS;
		} else {
			loginType = GameDataConstant.LoginTypeString_LC;
		}

		Action <ServerResponse> onLoginSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("Login Success.");

				// A guest's local progress and trial logs are wiped before the new account is
				// stored, so guest play is not carried into the real account.
				if (IsGuestAccount == 1) {
					InitAfterLogout ();
				}

				// Must come after InitAfterLogout, which sets the flag back to 1 and empties the
				// token; the user fields are written only after that wipe so the new token
				// survives.
				IsGuestAccount = 0;

				string serverResponseCode = serverResponse.serverResponseCode;
				JSONNode jsonNode = JSON.Parse (serverResponseCode);

				JSONNode loginResult = jsonNode ["result"];
				// User info goes first, then the per-level status from the levels array, which is
				// written under the currently selected program type.
				UpdateLoggedInUserInfo (loginResult, true);
				UpdateLoggedInUserLevelStatus (loginResult);

				if (onSuccess != null) {
					onSuccess.Invoke (loginResult);
				}
			} else {
				Debug.LogWarning ("Login Failed");
				GeneralErrorAction (errorType, onFailure);
			}
		};

		Action <ErrorResponse> onLoginFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.UserLogin (username, password, loginType, onLoginSuccess, onLoginFailure);
	}

    /// <summary>
    /// Same flow as Login, but the server call takes an access token from the third-party sign-in
    /// instead of a username and password.
    /// </summary>
    public void EdmodoLogin(string accessToken, Action<JSONNode> onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {
        Action<ServerResponse> onLoginSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log ("Login Success.");

                if (IsGuestAccount == 1) {
                    InitAfterLogout ();
                }

                IsGuestAccount = 0;

                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse (serverResponseCode);

                JSONNode loginResult = jsonNode ["result"];
                UpdateLoggedInUserInfo (loginResult, true);
                UpdateLoggedInUserLevelStatus (loginResult);

                // Set only after the stored data has been replaced; InitAfterLogout, run just
                // above for guests, would otherwise clear it.
                IsEdmodoLogin = true;

                if (onSuccess != null) {
                    onSuccess.Invoke (loginResult);
                }
            } else {
                Debug.LogWarning ("Login Failed");
                GeneralErrorAction (errorType, onFailure);
            }
        };

        Action<ErrorResponse> onLoginFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning ("Server error");

            GeneralErrorAction (ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.EdmodoUserLogin (accessToken, onLoginSuccess, onLoginFailure);
    }

    /// <summary>
    /// Exchanges a Google auth code for a server session using the same guest-wipe and store order
    /// as Login, then sets IsGoogleLogin, as the Edmodo login sets its flag after the wipe.
    /// </summary>
    public void GoogleLogin(string authCode, Action<JSONNode> onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {
        Action<ServerResponse> onLoginSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log ("Google login Success.");
                Debug.Log ("Google login resp received.");

                if (IsGuestAccount == 1) {
                    InitAfterLogout ();
                }

                IsGuestAccount = 0;

                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse (serverResponseCode);

                JSONNode loginResult = jsonNode ["result"];
                UpdateLoggedInUserInfo (loginResult, true);
                UpdateLoggedInUserLevelStatus (loginResult);
                IsGoogleLogin = true;

                if (onSuccess != null) {
                    onSuccess.Invoke (loginResult);
                }
            } else {
                Debug.LogWarning ("Login Failed");
                // Both failure paths end the Google sign-in and clear the flag before reporting,
                // so a rejected code does not leave a half-signed-in Google session.
                if (IsGoogleLogin)
                {
                    GoogleSignIn.DefaultInstance.SignOut();
                    IsGoogleLogin = false;
                }
                GeneralErrorAction (errorType, onFailure);
            }
        };

        Action<ErrorResponse> onLoginFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning ("Server error");

            if (IsGoogleLogin) {
                GoogleSignIn.DefaultInstance.SignOut ();
                IsGoogleLogin = false;
            }

            GeneralErrorAction (ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.GoogleLogin(authCode, onLoginSuccess, onLoginFailure);
    }


    /// <summary>
    /// Copies the login or profile result into PlayerPrefs: token, names, ids, preferences, program
    /// entitlements, gender and role. It then optionally starts the socket login. Missing numeric
    /// fields read as 0 through SimpleJSON, so a reply without userId stores 0.
    /// </summary>
    private void UpdateLoggedInUserInfo (JSONNode jsonNode, bool isNeedToLoginSocket) {
		print ("UpdateLoggedInUserInfo::: " + jsonNode.ToString ());

		string genderStr = (string)jsonNode ["gender"];
		string roleStr = (string)jsonNode ["role"];
		string userTokenStr = (string)jsonNode ["userToken"];
		string displayNameStr = (string)jsonNode ["displayName"];

		// userId and ams_user_id are stored separately in UserId and AmsId; both become 0 if the
		// field is absent.
		int userId = jsonNode ["userId"].AsInt;
		int amsUserId = jsonNode ["ams_user_id"].AsInt;
        JSONArray program_lists = jsonNode["programList"].AsArray;
        string uuidStr = string.Empty;
        // UuId is written even when the field is missing, as an empty string, so a previous user's
        // value does not linger.
        if (jsonNode["uuid"] != null)
        {
            uuidStr = (string)jsonNode["uuid"];
        }
		print ("user token received:::" + !string.IsNullOrEmpty (userTokenStr));
		// preferredLevel goes to DefaultLevelId and preferredStage to DefaultChapterId; an absent
		// field stores 0, not the -1 that means none.
		int defaultLevelId = jsonNode ["preferredLevel"].AsInt;
		int defaultStageId = jsonNode ["preferredStage"].AsInt;
		print ("preferredLevel :: " + defaultLevelId);
		print ("preferredStage :: " + defaultStageId);

		//player pref setting
		Singleton<AccountManager>.instance.Token = userTokenStr;
		Singleton<AccountManager>.instance.DisplayName = displayNameStr;
		Singleton<AccountManager>.instance.UserId = userId;
		Singleton<AccountManager>.instance.AmsId = amsUserId;
		Singleton<AccountManager>.instance.DefaultLevelId = defaultLevelId;
		Singleton<AccountManager>.instance.DefaultChapterId = defaultStageId;
        Singleton<AccountManager>.instance.UuId = uuidStr;


        // Both entitlement flags are cleared before the loop so they reflect only this response's
        // program list.
        Singleton<AccountManager>.instance.IsFullVersionAccount = false;
        Singleton<AccountManager>.Instance.HasExplorerProgram = false;
        if (program_lists != null)
        {
            for (int i = 0; i < program_lists.Count; i++)
            {
                // A learning-centre entry sets full version and stops the loop, so an
                // explorer-program entry listed after it is never read and its expiry is not
                // updated; one listed before it is still recorded.
                if (program_lists[i]["type"].Value == "learning-centre")
                {
                    print("Full version program found!");
                    Singleton<AccountManager>.instance.IsFullVersionAccount = true;
                    break;
                }
                else if (program_lists[i]["type"].Value == "explorer-program")
                {
                    // remainingSecond is seconds left from now. Example: 86400 gives an expiry one
                    // day after the current local time, saved as ticks. The parse throws if the
                    // value is empty or not numeric.
                    double remainingTimestamp = double.Parse(program_lists[i]["remainingSecond"].Value);
                    print("retrieved timestamp long :: " + remainingTimestamp);
                    DateTime previesDateTime = DateTime.Now.AddSeconds(remainingTimestamp);
                    Singleton<AccountManager>.Instance.LCExplorerTrialExpiryTimestamp = previesDateTime.Ticks;
                    Singleton<AccountManager>.Instance.HasExplorerProgram = true;
                }
            }
        }
			
        // Gender and role are written only when the field is non-empty and matches; otherwise the
        // previously stored value stays, since nothing here resets them.
        if (!string.IsNullOrEmpty (genderStr)) {
			if (genderStr.Contains ("female")) {
				Singleton<AccountManager>.instance.UserGender = Gender.Female;
			} else if (genderStr.Contains ("male")) {
				Singleton<AccountManager>.instance.UserGender = Gender.Male;
			}
		}

        // Only the exact strings teacher and student are recognised; any other role leaves
        // LoginUserRole unchanged.
        if (!string.IsNullOrEmpty(roleStr))
        {
            if (roleStr == "teacher")
            {
                Singleton<AccountManager>.instance.LoginUserRole = LCEnum.UserRole.Teacher;
            }
            else if (roleStr == "student")
            {
                Singleton<AccountManager>.instance.LoginUserRole = LCEnum.UserRole.Student;
            }
        }


        // Only the full logins and VerifyToken ask for this; guest login and progress refresh
        // update the stored data without touching the socket.
        if (isNeedToLoginSocket) {
			Singleton<LCGameSocket> .Instance.StartSocketAndLogin ();
		}
	}

	/// <summary>
	/// Applies the levels array to the level manager under the currently selected program type;
	/// replies without levels leave stored status untouched.
	/// </summary>
	private void UpdateLoggedInUserLevelStatus (JSONNode jsonNode) {
		print ("UpdateLoggedInUserLevelStatus::: " + jsonNode.ToString ());

		if (jsonNode ["levels"] != null) {
			GetLevelManager_LC ().UpdateStatus (jsonNode ["levels"].AsArray, LCSelectedProgramType);
		}
	}

	/// <summary>
	/// Runs as a coroutine because in Learning Center mode it may have to wait for a sync that is
	/// already running before it sends the logout.
	/// </summary>
	public void Logout (Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {
		StartCoroutine (LogoutCoroutine (onSuccess, onFailure));
	}

	/// <summary>
	/// In Learning Center mode it takes the sync gate, attaches every unsent trial log to the
	/// logout request, and clears local state only when the server accepts it. On failure the logs
	/// return to NotYetSent and the user stays signed in.
	/// </summary>
	private IEnumerator LogoutCoroutine (Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {

        List<EntireTrial> entireTrialList = null;
		List<int> notYetSentEntireTrialLogIdList = null;

		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
			// The waiting flag makes periodic syncs return at once instead of grabbing the gate in
			// the frame it is released.
			if (isSynchronizingDataToServer) {
				print ("Synchronizing Data. Wait until sync finished in order to do the logout function.");

				isAPIWaitingToSyncDataToServer = true;

				yield return new WaitUntil (() => !isSynchronizingDataToServer);
			}

			// Taking the gate before reading the unsent ids keeps a sync from marking the same
			// logs InProgress at the same time.
			isSynchronizingDataToServer = true;
			isAPIWaitingToSyncDataToServer = false;

			// Outside Learning Center mode these lists stay null, and the logout request is sent
			// with a null trial list.
			notYetSentEntireTrialLogIdList = Singleton <APICallHandler>.Instance.GetNotYetSentEntireTrialLogIdList ();

			if (notYetSentEntireTrialLogIdList == null || notYetSentEntireTrialLogIdList.Count == 0) {
				print ("No entire trial log is needed to sync to server.");
			} else {
				// Logs are marked InProgress only when there are some; with an empty list the
				// later status updates get an empty or null id list.
				entireTrialList = Singleton <APICallHandler>.Instance.GetEntireTrialLogList (notYetSentEntireTrialLogIdList);

				Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.InProgress);
			}
		}

		// The success path marks the attached logs sent and deletes them, frees the gate, logs the
		// socket out, then clears all stored session data before the caller is told.
		Action <ServerResponse> onLogoutSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("Logout Success.");

				if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
					// Logs are marked SentToServer before ClearSentEntireTrialLogs runs, so that
					// call deletes exactly the batch this request carried.
					Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.SentToServer);
					Singleton <APICallHandler>.Instance.ClearSentEntireTrialLogs ();

					isSynchronizingDataToServer = false;
				}

				// The socket logout runs before InitAfterLogout, while the stored user data is
				// still in place.
				Singleton<LCGameSocket> .instance.LogoutUser ();
				InitAfterLogout ();

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.LogWarning ("Logout Failed. ErrorType = " + errorType);

				// On a server-side failure the batch goes back to NotYetSent so a later sync or
				// logout sends it again, and the gate is released.
				if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
					Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.NotYetSent);

					isSynchronizingDataToServer = false;
				}
				GeneralErrorAction (errorType, onFailure);
			}
		};

		// Transport failures undo the batch the same way as server errors and are reported as
		// NetworkError.
		Action <ErrorResponse> onLogoutFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
				Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.NotYetSent);

				isSynchronizingDataToServer = false;
			}

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		// The trial list rides in the logout request itself, so logs played just before logout
		// reach the server without a separate sync.
		Singleton <APICallHandler>.Instance.UserLogout (entireTrialList, onLogoutSuccess, onLogoutFailure);
	}

	/// <summary>
	/// Clears the session locally without any server request; in Learning Center mode
	/// InitAfterLogout also deletes every trial log, including ones never sent.
	/// </summary>
	public void ForceLogout () {
		Debug.Log ("Force Logout");

		Singleton<LCGameSocket> .instance.LogoutUser ();
		InitAfterLogout ();
	}


    // GetStudentGameReportList
    public void GetStudentGameReportList(Action<InAppReportJson> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {
        // Errors here go straight to onFailure without GeneralErrorAction, so token errors show no
        // popup and the caller must handle them.
        Action<ServerResponse> onSuccess2 = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("GetStudentGameReportList Success.");

                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse(serverResponseCode);

                JSONArray resultArray = jsonNode["result"].AsArray;

                print(resultArray);

                InAppReportJson recordTable = new InAppReportJson();
                // Each array element is serialised back to text and deserialised into a LevelTab,
                // then added in server order to one InAppReportJson.
                foreach (JSONNode eachNode in resultArray)
                {
                    InAppReportJson.LevelTab eachTab = GameUtil.GetClassFromJSONString<InAppReportJson.LevelTab>(eachNode.ToString());
                    recordTable.AddLevelTab(eachTab);
                }

                if (onSuccess != null)
                {
                    onSuccess.Invoke(recordTable);
                }
            }
            else
            {
                Debug.LogWarning("GetStudentGameReportList Failed");
                // Both callbacks are optional here; with a null onFailure the error is only
                // logged.
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onFailure2 = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");
            
            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };

        Singleton<APICallHandler>.Instance.GetStudentGameReportList(onSuccess2, onFailure2);
    }


    // GetQuestionDetails
    public void GetQuestionDetails(int questionId, Action<JSONNode> onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {
        // The whole parsed response, not just its result node, is passed to onSuccess, and parsing
        // is skipped when no success callback was given.
        Action<ServerResponse> onGetQuestionDetailsSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("GetQuestionDetails Success.");

                if (onSuccess != null)
                {
                    string serverResponseCode = serverResponse.serverResponseCode;
                    JSONNode jsonNode = JSON.Parse(serverResponseCode);

                    onSuccess.Invoke(jsonNode);
                }
            }
            else
            {
                Debug.LogWarning("GetQuestionDetails Failed");
                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onGetQuestionDetailsFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            GeneralErrorAction(ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.GetQuestionDetail(questionId, onGetQuestionDetailsSuccess, onGetQuestionDetailsFailure);
    }


    // GetTeacherAssignedQuestions
    public void GetTeacherAssignedQuestions(string roomId, Action<string> onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {
        Action<ServerResponse> onGetTeacherAssignedQuestionsSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("GetTeacherAssignedQuestions Success.");

                if (onSuccess != null)
                {
                    // The caller gets the raw response text unparsed and must extract the result
                    // itself.
                    onSuccess.Invoke(serverResponse.serverResponseCode);
                }
            }
            else
            {
                Debug.LogWarning("GetTeacherAssignedQuestions Failed");
                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onGetTeacherAssignedQuestionsFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            GeneralErrorAction(ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.GetTeacherAssignedQuestions(roomId, onGetTeacherAssignedQuestionsSuccess, onGetTeacherAssignedQuestionsFailure);
    }


    // GetQuestionAndCache
    public UpdateQuestionReturnType CheckForQuestionUpdate(int stageId, string currentChecksum) {

        // Compares the checksum held in the local table with the one the caller has, to choose
        // between skipping the download, fetching and inserting, or fetching and updating.
        UpdateQuestionReturnType returnType = UpdateQuestionReturnType.DontNeedUpdate;

        List<DataRow> dataList = Singleton<APICallHandler>.Instance.GetChecksumByQuestionId(stageId);
        // No row means this id has never been cached: fetch it and insert a checksum. Example: an
        // empty result gives CallAPIAndInsertChecksum.
        if (dataList.Count == 0)
        {
            returnType = UpdateQuestionReturnType.CallAPIAndInsertChecksum;
        }
        else
        {
            // Only the first matching row is compared. Example: stored "a1" with current "a1"
            // gives DontNeedUpdate; stored "a1" with current "b2" gives CallAPIAndUpdateChecksum.
            string checksumStr = dataList[0]["checksum"].ToString();
            if (currentChecksum == checksumStr)
            {
                returnType = UpdateQuestionReturnType.DontNeedUpdate;
            }
            else
            {
                returnType = UpdateQuestionReturnType.CallAPIAndUpdateChecksum;
            }
        }

        return returnType;
    }

    /// <summary>
    /// Fetches a question, caches its whole JSON response locally, then records the checksum.
    /// isInsert should be true for CallAPIAndInsertChecksum and false for CallAPIAndUpdateChecksum.
    /// Both callbacks are invoked without null checks, so callers must pass non-null delegates.
    /// </summary>
    public void GetQuestionAndCache(int questionId, bool isInsert, string checksum, Action onSuccess, Action <AccountManager.ErrorType> onFailure)
    {

        Action<ServerResponse> onGetQuestionDetailsSuccess = delegate (ServerResponse serverResponse)
        {
            // Skips CheckError and reads success directly; if the response text is null, neither
            // callback runs.
            if (serverResponse.serverResponseCode != null)
            {
                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse(serverResponseCode);
                print(jsonNode);

                bool isSuccess = jsonNode["success"].AsBool;
                if (isSuccess)
                {
                    JSONNode loginResult = jsonNode;
                    // The checksum is written only after the cache write, so a failed fetch leaves
                    // the old checksum in place and the next CheckForQuestionUpdate asks for the
                    // question again.
                    Singleton<GameUtil>.instance.CacheQuestionToLocal(questionId, loginResult.ToString());
                    if (isInsert)
                    {
                        Singleton<APICallHandler>.instance.InsertChecksum(questionId, checksum);
                    }
                    else
                    {
                        Singleton<APICallHandler>.instance.UpdateChecksumById(questionId, checksum);
                    }
                    onSuccess();
                }
                else
                {
                    string errorStr = jsonNode["errors"].ToString();
                    print("error message:: " + errorStr);
                    // Token errors are recognised by the substring Token anywhere in the errors
                    // text, not by code; no popup is shown on this path.
                    if (errorStr.Contains("Token"))
                    {
                        print("token invalid");
                        onFailure(ErrorType.TokenExpired);
                    }
                    else
                    {
                        onFailure(ErrorType.GeneralError);
                    }
                }
            }
        };

        Action<ErrorResponse> onGetQuestionDetailsFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogError ("GetQuestionAndCache error: " + errorResponse.statusCode);

            onFailure (ErrorType.NetworkError);
        };

        Singleton<APICallHandler>.Instance.GetQuestionDetail(questionId, onGetQuestionDetailsSuccess, onGetQuestionDetailsFailure);
    }

    // SendResultToServer
    public void SendResultToServer (int questionId, string status, string trialsJson, string difficulty, Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {
		
        // Stores the server's resultId so a later SendDifficultyToServer can attach a difficulty
        // rating to this result.
        Action <ServerResponse> onSendResultToServerSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("SendResultToServer Success.");

				string serverResponseCode = serverResponse.serverResponseCode;
				JSONNode jsonNode = JSON.Parse (serverResponseCode);
				// A missing result or resultId reads as 0 through SimpleJSON, which is also the
				// value SendDifficultyToServer resets to.
				ResultId = jsonNode ["result"] ["resultId"].AsInt;

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.LogWarning ("SendResultToServer Failed");
				GeneralErrorAction (errorType, onFailure);
			}
		};

		Action <ErrorResponse> onSendResultToServerFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.SendResultToServer (questionId, status, trialsJson, difficulty,
			onSendResultToServerSuccess, onSendResultToServerFailure);
	}

    /// <summary>
    /// Same flow as the overload above, but the whole EntireTrial object is sent instead of
    /// separate fields.
    /// </summary>
    public void SendResultToServer(EntireTrial entireTrial, Action onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {

        Action<ServerResponse> onSendResultToServerSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("SendResultToServer Success.");

                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse(serverResponseCode);
                ResultId = jsonNode["result"]["resultId"].AsInt;

                if (onSuccess != null)
                {
                    onSuccess.Invoke();
                }
            }
            else
            {
                Debug.LogWarning("SendResultToServer Failed");
                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onSendResultToServerFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            GeneralErrorAction(ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.SendResultToServer(entireTrial,
            onSendResultToServerSuccess, onSendResultToServerFailure);
    }

    /// <summary>
    /// Unlike the other result uploads, this one does not read a resultId, so ResultId keeps its
    /// previous value.
    /// </summary>
    public void SendCreativeSpaceQuestionResultToServer(string playerName, EntireTrial entireTrial, Action onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {

        Action<ServerResponse> onSendResultToServerSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("SendCreativeSpaceQuestionResultToServer Success.");
               
                string serverResponseCode = serverResponse.serverResponseCode;

                if (onSuccess != null)
                {
                    onSuccess.Invoke();
                }
            }
            else
            {
                Debug.LogWarning("SendCreativeSpaceQuestionResultToServer Failed");
                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onSendResultToServerFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            GeneralErrorAction(ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.SendCreativeSpaceQuestionResultToServer(playerName, entireTrial, 
            onSendResultToServerSuccess, onSendResultToServerFailure);
	}

	/// <summary>
	/// Classroom variant; a success overwrites ResultId just like the regular result upload.
	/// </summary>
	public void SendClassroomResultToServer (EntireTrial entireTrial, Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {

        Action <ServerResponse> onSendResultToServerSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("SendResultToServer Success.");

				string serverResponseCode = serverResponse.serverResponseCode;
				JSONNode jsonNode = JSON.Parse (serverResponseCode);
				ResultId = jsonNode ["result"] ["resultId"].AsInt;

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.LogWarning ("SendResultToServer Failed");
				GeneralErrorAction (errorType, onFailure);
			}
		};

		Action <ErrorResponse> onSendResultToServerFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.SendClassroomResultToServer (entireTrial,
			onSendResultToServerSuccess, onSendResultToServerFailure);
	}

	/// <summary>
	/// Sends a batch of trials for one collaboration question as a JSON array; the returned
	/// resultId also replaces ResultId.
	/// </summary>
	public void SendClassroomCollabResultToServer (string questionId, bool isCompleted, JSONNode arrayOfEntireTrialsJsonNode,
		Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {

        Action <ServerResponse> onSendResultToServerSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("SendResultToServer Success.");

				string serverResponseCode = serverResponse.serverResponseCode;
				JSONNode jsonNode = JSON.Parse (serverResponseCode);
				ResultId = jsonNode ["result"] ["resultId"].AsInt;

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.LogWarning ("SendResultToServer Failed");
				GeneralErrorAction (errorType, onFailure);
			}
		};

		Action <ErrorResponse> onSendResultToServerFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.SendClassroomCollabResultToServer (questionId, isCompleted, arrayOfEntireTrialsJsonNode,
			onSendResultToServerSuccess, onSendResultToServerFailure);
	}


    /// <summary>
    /// Sends every solved but unsent ARBG question in one request. On success it deletes their
    /// trial logs and question rows; on any failure it puts them back to NotYetSent so a later call
    /// resends them.
    /// </summary>
    public void SendARBGResultToServer(Action onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {
        List<int> toSendIdList = new List<int>();

        // Reading the ids and marking them InProgress happen inside one lock, so no other caller
        // can read the same ids in between.
        lock (ARBGSendResultLockObj)
        {
            toSendIdList = Singleton<APICallHandler>.Instance.GetARBGNotYetSendButSolvedThunderGoQuestionIdList();

            Singleton<APICallHandler>.Instance.UpdateARBGQuestionIsSentToServer(toSendIdList, APICallHandler.SendToServerStatus.InProgress);
        }
        
        Action<ServerResponse> onSendResultToServerSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("SendARBGResultToServer Success.");

                // Both the ARBG trial logs and the question rows are deleted by the same id list,
                // so only the batch this request carried is removed.
                Singleton<APICallHandler>.Instance.ClearSentARBGEntireTrialLogsById(toSendIdList);
                Singleton<APICallHandler>.Instance.ClearARBGThunderGoQuestionsById(toSendIdList);

                if (onSuccess != null)
                {
                    onSuccess.Invoke();
                }
            }
            else
            {
                Debug.LogWarning("SendResultToServer Failed");
                // Marking the ids NotYetSent again makes them eligible for the next ARBG send.
                Singleton<APICallHandler>.Instance.UpdateARBGQuestionIsSentToServer(toSendIdList, APICallHandler.SendToServerStatus.NotYetSent);
                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onSendResultToServerFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            Singleton<APICallHandler>.Instance.UpdateARBGQuestionIsSentToServer(toSendIdList, APICallHandler.SendToServerStatus.NotYetSent);
            GeneralErrorAction(ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.SendARBGResultToServer(toSendIdList,
            onSendResultToServerSuccess, onSendResultToServerFailure);
    }


    /// <summary>
    /// Attaches a difficulty to an earlier uploaded result, by the resultId the caller passes.
    /// </summary>
    public void SendDifficultyToServer (int resultId, string difficulty,
		Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {
		Action <ServerResponse> onSendResultDifficultyToServer = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("SendDifficultyToServer Success.");

				// Resetting to 0 after success means a second difficulty for the same result has
				// no stored id to use.
				ResultId = 0;

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.LogWarning ("SendDifficultyToServer Failed");
				GeneralErrorAction (errorType, onFailure);
			}
		};

		Action <ErrorResponse> onSendResultDifficultyToServerFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.UpdateResultDifficulty (resultId, difficulty, 
			onSendResultDifficultyToServer, onSendResultDifficultyToServerFailure);
	}

    // PostUserProgress
	public void UpdateUserProgress (Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {
		// Runs as a coroutine because in Learning Center mode it must wait for any running sync
		// before taking the unsent trial logs.
		StartCoroutine (UpdateUserProgressCoroutine (onSuccess, onFailure));
	}

	/// <summary>
	/// Same gate and batch handling as LogoutCoroutine, but posts progress and, on success,
	/// refreshes user info (without socket login) and level status from the reply instead of
	/// clearing the session.
	/// </summary>
	private IEnumerator UpdateUserProgressCoroutine (Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {

        List<EntireTrial> entireTrialList = null;
		List<int> notYetSentEntireTrialLogIdList = null;

		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
			// Sets the waiting flag while blocked so the periodic sync backs off; the flag is
			// cleared once this coroutine holds the gate.
			if (isSynchronizingDataToServer) {
				print ("Synchronizing Data. Wait until sync finished in order to do the logout function.");

				isAPIWaitingToSyncDataToServer = true;

				yield return new WaitUntil (() => !isSynchronizingDataToServer);
			}

			isSynchronizingDataToServer = true;
			isAPIWaitingToSyncDataToServer = false;

			notYetSentEntireTrialLogIdList = Singleton <APICallHandler>.Instance.GetNotYetSentEntireTrialLogIdList ();

			if (notYetSentEntireTrialLogIdList == null || notYetSentEntireTrialLogIdList.Count == 0) {
				print ("No entire trial log is needed to sync to server.");
			} else {
				entireTrialList = Singleton <APICallHandler>.Instance.GetEntireTrialLogList (notYetSentEntireTrialLogIdList);

				// The logs stay InProgress until a callback marks them sent or NotYetSent.
				Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.InProgress);
			}
		}

        Action<ServerResponse> onPostUserProgressSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("UpdateUserProgress Success.");

				if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
					Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.SentToServer);
					Singleton <APICallHandler>.Instance.ClearSentEntireTrialLogs ();

					isSynchronizingDataToServer = false;
				}

				// The progress reply carries the same result shape as login, so the stored user
				// and level data are refreshed from it.
				string serverResponseCode = serverResponse.serverResponseCode;
				JSONNode jsonNode = JSON.Parse (serverResponseCode);

				JSONNode loginResult = jsonNode ["result"];
				UpdateLoggedInUserInfo (loginResult, false);
                UpdateLoggedInUserLevelStatus(loginResult);

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.LogWarning ("UpdateUserProgress Failed");

				if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
					// Failed posts return the batch to NotYetSent and free the gate before
					// reporting.
					Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.NotYetSent);

					isSynchronizingDataToServer = false;
				}

				GeneralErrorAction (errorType, onFailure);
			}
		};

        Action<ErrorResponse> onPostUserProgressFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
				Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.NotYetSent);

				isSynchronizingDataToServer = false;
			}

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.PostUserProgress (entireTrialList, onPostUserProgressSuccess, onPostUserProgressFailure);
	}

    // SyncDataToServer
	public void TrySyncDataToServer (bool isQueueToCallAPI, Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {
		// isQueueToCallAPI true waits for a running sync to finish and then syncs; false returns
		// success at once if any sync is running or queued.
		StartCoroutine (TrySyncDataToServerCoroutine (isQueueToCallAPI, onSuccess, onFailure));
	}

	/// <summary>
	/// Uploads every unsent trial log in one request under the sync gate. A missing token or an
	/// empty backlog counts as success without a request.
	/// </summary>
	private IEnumerator TrySyncDataToServerCoroutine (bool isQueueToCallAPI, Action onSuccess = null, Action <AccountManager.ErrorType> onFailure = null) {
		print ("TrySyncDataToServer");

		// Example: the periodic loop calls with false while a logout is waiting; the waiting flag
		// is set, so this reports success and does nothing.
		if (isSynchronizingDataToServer || isAPIWaitingToSyncDataToServer) {
			if (!isQueueToCallAPI) {
				print ("Already synchronizing data to server. Do not queue and return onSuccess.");

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}

				yield break;
			}

			// A queued call waits until no sync is running and nobody else is waiting, then takes
			// the gate below.
			yield return new WaitUntil (() => !(isSynchronizingDataToServer || isAPIWaitingToSyncDataToServer));
		}

		isSynchronizingDataToServer = true;

		// Without a token there is no session to upload to, so the gate is released and success
		// reported; the logs stay NotYetSent for a later session.
		if (!GetHasToken ()) {
			print ("No token. Do not sync data and return onSuccess.");

			isSynchronizingDataToServer = false;

			if (onSuccess != null) {
				onSuccess.Invoke ();
			}

			yield break;
		}

        // An empty or null list also ends with success and a released gate, so no empty request is
        // sent.
        List <int> notYetSentEntireTrialLogIdList = Singleton <APICallHandler>.Instance.GetNotYetSentEntireTrialLogIdList ();

		if (notYetSentEntireTrialLogIdList == null || notYetSentEntireTrialLogIdList.Count == 0) {
			print ("No entire trial log is needed to sync to server.");

			isSynchronizingDataToServer = false;

			if (onSuccess != null) {
				onSuccess.Invoke ();
			}

			yield break;
		}

        List<EntireTrial> entireTrialList = Singleton <APICallHandler>.Instance.GetEntireTrialLogList (notYetSentEntireTrialLogIdList);

		// Marking InProgress before the request lets the callbacks flip exactly this batch to sent
		// or back to NotYetSent.
		Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.InProgress);



        Action<ServerResponse> onSyncDataSuccess = delegate (ServerResponse serverResponse) {
			ErrorType errorType = CheckError (serverResponse);

			if (errorType == ErrorType.None) {
				Debug.Log ("SyncDataToServer Success.");

				// Sent logs are deleted only after being marked, so logs added during the request,
				// still NotYetSent, survive for the next sync.
				Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.SentToServer);
				Singleton <APICallHandler>.Instance.ClearSentEntireTrialLogs ();

				isSynchronizingDataToServer = false;

				if (onSuccess != null) {
					onSuccess.Invoke ();
				}
			} else {
				Debug.LogWarning ("SyncDataToServer Failed");

				// On failure the batch returns to NotYetSent and the gate is released, so the next
				// five-minute tick retries it.
				Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.NotYetSent);

				isSynchronizingDataToServer = false;

				GeneralErrorAction (errorType, onFailure);
			}
		};

        Action<ErrorResponse> onSyncDataFailure = delegate (ErrorResponse errorResponse) {
			Debug.LogWarning ("Server error");

			Singleton <APICallHandler>.Instance.UpdateEntireTrialLogsStatus (notYetSentEntireTrialLogIdList, APICallHandler.SendToServerStatus.NotYetSent);

			isSynchronizingDataToServer = false;

			GeneralErrorAction (ErrorType.NetworkError, onFailure);
		};

		Singleton <APICallHandler>.Instance.SyncDataToServer (entireTrialList, onSyncDataSuccess, onSyncDataFailure);
	}

    /// <summary>
    /// ARBG counterpart of TrySyncDataToServerCoroutine: the same gate and token checks, then the
    /// locked id selection used by SendARBGResultToServer.
    /// </summary>
    private IEnumerator TrySyncARBGDataToServerCoroutine(bool isQueueToCallAPI, Action onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {


        print("TrySyncARBGDataToServer");

        if (isSynchronizingDataToServer || isAPIWaitingToSyncDataToServer)
        {
            if (!isQueueToCallAPI)
            {
                print("Already synchronizing data to server. Do not queue and return onSuccess.");

                if (onSuccess != null)
                {
                    onSuccess.Invoke();
                }

                yield break;
            }

            yield return new WaitUntil(() => !(isSynchronizingDataToServer || isAPIWaitingToSyncDataToServer));
        }

        isSynchronizingDataToServer = true;

        if (!GetHasToken())
		{
            print("No token. Do not sync data and return onSuccess.");

            isSynchronizingDataToServer = false;

            if (onSuccess != null)
            {
                onSuccess.Invoke();
            }

            yield break;
        }


        List<int> toSendIdList = new List<int>();

        // Unlike the trial-log sync, there is no empty-list check, so the request is sent even
        // with no ids.
        lock (ARBGSendResultLockObj)
        {
            toSendIdList = Singleton<APICallHandler>.Instance.GetARBGNotYetSendButSolvedThunderGoQuestionIdList();

            Singleton<APICallHandler>.Instance.UpdateARBGQuestionIsSentToServer(toSendIdList, APICallHandler.SendToServerStatus.InProgress);
        }





        Action<ServerResponse> onSyncDataSuccess = delegate (ServerResponse serverResponse) {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("SyncDataToServer Success.");

                // Success deletes both ARBG tables for the sent ids and frees the gate before
                // calling onSuccess.
                Singleton<APICallHandler>.Instance.ClearSentARBGEntireTrialLogsById(toSendIdList);
                Singleton<APICallHandler>.Instance.ClearARBGThunderGoQuestionsById(toSendIdList);

                isSynchronizingDataToServer = false;

                if (onSuccess != null)
                {
                    onSuccess.Invoke();
                }
            }
            else
            {
                Debug.LogWarning("SyncDataToServer Failed");

                Singleton<APICallHandler>.Instance.UpdateARBGQuestionIsSentToServer(toSendIdList, APICallHandler.SendToServerStatus.NotYetSent);

                isSynchronizingDataToServer = false;

                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onSyncDataFailure = delegate (ErrorResponse errorResponse) {
            Debug.LogWarning("Server error");

            Singleton<APICallHandler>.Instance.UpdateARBGQuestionIsSentToServer(toSendIdList, APICallHandler.SendToServerStatus.NotYetSent);

            isSynchronizingDataToServer = false;

            GeneralErrorAction(ErrorType.NetworkError, onFailure);
        };

        Singleton<APICallHandler>.Instance.SendARBGResultToServer(toSendIdList, onSyncDataSuccess, onSyncDataFailure);
    }

    /// <summary>
    /// Never exits on its own; it ends only when this component or its GameObject is destroyed or
    /// the coroutine is stopped.
    /// </summary>
    private IEnumerator SyncDataToServerInfiniteLoop (float repeatTime) {
		while (true) {
			// Waiting before each attempt, including the first, spaces calls at least repeatTime
			// seconds apart.
			yield return new WaitForSeconds (repeatTime);
			TrySyncDataToServer (false);
		}
	}

    // SendUserCreatedMapToServer
    public void SendUserCreatedMapToServer(int trapCount, int goodCrystalCount, string creatorName, string creatorEmail, JSONNode mapJson, JSONNode answerJson, Action<JSONNode> onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {
        // Uploads a user-made map and its answer. The loading canvas is hidden on every path, and
        // the caller receives only the result node.
        Action<ServerResponse> onSendResultToServerSuccess = delegate (ServerResponse serverResponse)
        {
            string serverResponseCode = serverResponse.serverResponseCode;
            print(serverResponseCode);
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("SendUserCreatedMapToServer Success.");


                JSONNode jsonNode = JSON.Parse(serverResponseCode);

                Singleton<GameUtil>.Instance.HideLoadingCanvas(null);

               
                if (onSuccess != null)
                {
                    onSuccess.Invoke(jsonNode["result"]);
                }
            }
            else
            {
                Debug.LogWarning("SendUserCreatedMapToServer Failed");

                Singleton<GameUtil>.Instance.HideLoadingCanvas(null);
                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onSendResultToServerFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            Singleton<GameUtil>.Instance.HideLoadingCanvas(null);
            GeneralErrorAction(ErrorType.NetworkError, onFailure);
        };

        // APICallHandler takes the map and answer JSON before the creator fields, an order
        // different from this method's parameters.
        Singleton<APICallHandler>.Instance.SendUserCreatedMapToServer(trapCount, goodCrystalCount,
            mapJson, answerJson, creatorName, creatorEmail,
            onSendResultToServerSuccess, onSendResultToServerFailure);
    }

    // CallQRCodeAPI
    public void CallQRCodeAPI(string scannedString, Action onSuccess = null, Action<AccountManager.ErrorType> onFailure = null)
    {
        // Success only logs the response; the caller gets no data back from the scan.
        Action<ServerResponse> onGetQRCodeApiSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("SyncDataToServer Success.");

                string serverResponseCode = serverResponse.serverResponseCode.ToString();
                print(serverResponseCode);


                if (onSuccess != null)
                {
                    onSuccess.Invoke();
                }
            }
            else
            {
                Debug.LogWarning("SyncDataToServer Failed");
                GeneralErrorAction(errorType, onFailure);
            }
        };

        Action<ErrorResponse> onGetQRCodeApiFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            GeneralErrorAction(ErrorType.NetworkError, onFailure);
            print(errorResponse.result.ToString());
        };
        Singleton<APICallHandler>.Instance.CallQRCodeAPI(scannedString, onGetQRCodeApiSuccess, onGetQRCodeApiFailure);
    }

    /// <summary>
    /// Fetches one page of creative-space questions; an empty pageUrl is forwarded unchanged to
    /// APICallHandler. The page data is turned into a CreativeLevelContent for the scroll list.
    /// </summary>
    public void GetCreativeSpaceQuestionList(Action<SelectCreativeLevelScrollManager.CreativeLevelContent> onSuccess, Action<AccountManager.ErrorType> onFailure, string pageUrl = "")
    {
        Action<ServerResponse> onGetCreativeSpaceMapSuccess = delegate (ServerResponse serverResponse)
        {
            string serverResponseCode = serverResponse.serverResponseCode;
            ErrorType errorType = CheckError(serverResponse);
            if (errorType == ErrorType.None)
            {
                Debug.Log("GetCreativeSpaceMap Success.");

                JSONNode jsonNode = JSON.Parse(serverResponseCode);

                JSONNode rawDataNode = jsonNode["result"];
                // Each item under result.data is re-serialised and deserialised into a
                // CSQuestionDetails; the new object made just before is replaced by that result.
                JSONArray resultArray = rawDataNode["data"].AsArray;

                // create and set list
                List<CSQuestionDetails> csQuestionDetails = new List<CSQuestionDetails>();
                foreach (JSONNode eachData in resultArray)
                {
                    CSQuestionDetails csDetail = new CSQuestionDetails();
                    csDetail = GameUtil.GetClassFromJSONString<CSQuestionDetails>(eachData.ToString());
                    csQuestionDetails.Add(csDetail);
                }

                SelectCreativeLevelScrollManager.CreativeLevelContent levelContent = new SelectCreativeLevelScrollManager.CreativeLevelContent();

                // Paging fields map from the paginated reply: total, per_total, current_page,
                // last_page, and the from and to item positions.
                levelContent.totalPageNum = (rawDataNode["total"].AsInt);
                levelContent.perPageNum = (rawDataNode["per_total"].AsInt);
                levelContent.currentPage = (rawDataNode["current_page"].AsInt);
                levelContent.lastPage = (rawDataNode["last_page"].AsInt);
                levelContent.currPageStart = (rawDataNode["from"].AsInt);
                levelContent.currPageEnd = (rawDataNode["to"].AsInt);
                levelContent.levelDatas = csQuestionDetails;
                // Value on a string node gives the text without quotes; a null or absent link
                // becomes an empty string. Example: "\"page2\"" becomes page2.
                levelContent.previousPageUrl = (rawDataNode["prev_page_url"] == null) ? string.Empty : rawDataNode["prev_page_url"].Value;
                levelContent.nextPageUrl = (rawDataNode["next_page_url"] == null) ? string.Empty : rawDataNode["next_page_url"].Value;


                // invoke success
                if (onSuccess != null)
                {
                    onSuccess.Invoke(levelContent);
                }

            }
            else
            {
                Debug.LogWarning("GetCreativeSpaceMap Failed");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetCreativeSpaceMapFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };

        Singleton<APICallHandler>.Instance.GetCreativeSpaceQuestionList(onGetCreativeSpaceMapSuccess, onGetCreativeSpaceMapFailure, pageUrl);
    }

    /// <summary>
    /// Popular list: items come from result.missionList, and only levelDatas is filled, so the
    /// paging fields keep their defaults.
    /// </summary>
    public void GetCreativeSpacePopularQuestionList(Action<SelectCreativeLevelScrollManager.CreativeLevelContent> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {
        Action<ServerResponse> onGetCreativeSpacePopularQuestionListSuccess = delegate (ServerResponse serverResponse)
        {
            string serverResponseCode = serverResponse.serverResponseCode;
            ErrorType errorType = CheckError(serverResponse);
            if (errorType == ErrorType.None)
            {
                Debug.Log("GetCreativeSpacePopularQuestionList Success.");

                JSONNode jsonNode = JSON.Parse(serverResponseCode);

                JSONNode rawDataNode = jsonNode["result"];
                JSONArray resultArray = rawDataNode["missionList"].AsArray;

                // create and set list
                List<CSQuestionDetails> csQuestionDetails = new List<CSQuestionDetails>();
                foreach (JSONNode eachData in resultArray)
                {
                    CSQuestionDetails csDetail = new CSQuestionDetails();
                    csDetail = GameUtil.GetClassFromJSONString<CSQuestionDetails>(eachData.ToString());
                    csQuestionDetails.Add(csDetail);
                }

                SelectCreativeLevelScrollManager.CreativeLevelContent levelContent = new SelectCreativeLevelScrollManager.CreativeLevelContent();
                levelContent.levelDatas = csQuestionDetails;

                // invoke success
                if (onSuccess != null)
                {
                    onSuccess.Invoke(levelContent);
                }

            }
            else
            {
                Debug.LogWarning("GetCreativeSpacePopularQuestionList Failed");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetCreativeSpaceMapFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };

        Singleton<APICallHandler>.Instance.GetCreativeSpacePopularQuestionList(onGetCreativeSpacePopularQuestionListSuccess, onGetCreativeSpaceMapFailure);
    }

    /// <summary>
    /// Returns the result node of one creative-space question, looked up by its unique id; errors
    /// go to onFailure with no popup.
    /// </summary>
    public void GetCreativeSpaceQuestionDetail(string uniqueId, Action<JSONNode> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {

        Action<ServerResponse> onGetCreativeSpaceQuestionDetailSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("GetCreactiveSpaceQuestionDetail Success.");

                if (onSuccess != null)
                {
                    string serverResponseCode = serverResponse.serverResponseCode;
                    JSONNode jsonNode = JSON.Parse(serverResponseCode);

                    JSONNode eachDataNode = jsonNode["result"];

                    onSuccess.Invoke(eachDataNode);
                }
            }
            else
            {
                Debug.LogWarning("GetCreactiveSpaceQuestionDetail Failed");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetCreativeSpaceQuestionDetailFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };

        Singleton<APICallHandler>.Instance.GetCreativeSpaceQuestionDetail(uniqueId,
            onGetCreativeSpaceQuestionDetailSuccess,
            onGetCreativeSpaceQuestionDetailFailure);

    }


    /// <summary>
    /// Material list for a chapter: passes the result node through unchanged and reports errors
    /// without popups.
    /// </summary>
    public void GetClassroomMaterialListJson(int chapterId, Action<JSONNode> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {

        Action<ServerResponse> onGetClassroomMaterialListSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("GetClassroomMaterialListJson Success.");

                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse(serverResponseCode);
                JSONNode resultNode = jsonNode["result"];
                print(resultNode.ToString());

                if (onSuccess != null)
                {
                    onSuccess.Invoke(resultNode);
                }
            }
            else
            {
                Debug.LogWarning("GetClassroomMaterialListJson Failed");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetClassroomMaterialListFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };

        Singleton<APICallHandler>.Instance.GetClassroomMaterialListJson(chapterId,
            onGetClassroomMaterialListSuccess,
            onGetClassroomMaterialListFailure);
    }



    /// <summary>
    /// Returns one material's result node, looked up by uuid, in the same way as the list call.
    /// </summary>
    public void GetClassroomMaterialDetailJson(string uuid, Action<JSONNode> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {

        Action<ServerResponse> onGetClassroomMaterialDetailSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("GetClassroomMaterialDetailJson Success.");

                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse(serverResponseCode);
                JSONNode resultNode = jsonNode["result"];
                print(resultNode.ToString());

                if (onSuccess != null)
                {
                    onSuccess.Invoke(resultNode);
                }
            }
            else
            {
                Debug.LogWarning("GetClassroomMaterialDetailJson Failed");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetClassroomMaterialDetailFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };

        Singleton<APICallHandler>.Instance.GetClassroomMaterialDetailJson(uuid,
            onGetClassroomMaterialDetailSuccess,
            onGetClassroomMaterialDetailFailure);
    }


    public void GetClassroomLevelAndChapterJson(Action<LevelAndChapterListJson> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {

        Action<ServerResponse> onGetLevelAndChapterSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {

                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse(serverResponseCode);
                JSONNode resultNode = jsonNode["result"];

                string resultString = resultNode.ToString();
                print(resultString);


                // The result node is serialised to text and deserialised into
                // LevelAndChapterListJson before it is handed to the caller.
                LevelAndChapterListJson levelAndChapterListJson = GameUtil.GetClassFromJSONString<LevelAndChapterListJson>(resultString);



                print("GetLevelAndChapterJson Success");

                if (onSuccess != null)
                {
                    onSuccess.Invoke(levelAndChapterListJson);
                }
            }
            else
            {
                print("GetLevelAndChapterJson Fail");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetLevelAndChapterFailure = delegate (ErrorResponse errorResponse)
        {
            print("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };

        Singleton<APICallHandler>.Instance.GetClassroomLevelAndChapterJson(
                onGetLevelAndChapterSuccess,
                onGetLevelAndChapterFailure);
    }

    public void GetClassroomQuestionList(string uuid, Action<List<CRMaterialQuestionDetails>> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {

        Action<ServerResponse> onGetClassroomQuestionListSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                string serverResponseCode = serverResponse.serverResponseCode;
                JSONNode jsonNode = JSON.Parse(serverResponseCode);
                // Items come from result.materialQuestionLists, each deserialised into a
                // CRMaterialQuestionDetails in server order.
                JSONArray resultArray = jsonNode["result"]["materialQuestionLists"].AsArray;

                List<CRMaterialQuestionDetails> crmQuestionDetails = new List<CRMaterialQuestionDetails>();
                foreach (var eachData in resultArray)
                {
                    CRMaterialQuestionDetails crDetail = GameUtil.GetClassFromJSONString<CRMaterialQuestionDetails>(eachData.ToString());
                    crmQuestionDetails.Add(crDetail);
                }


                print("GetClassroomQuestionList Success");

                if (onSuccess != null)
                {
                    onSuccess.Invoke(crmQuestionDetails);
                }
            }
            else
            {
                print("GetClassroomQuestionList Fail");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetClassroomQuestionListFailure = delegate (ErrorResponse errorResponse)
        {
            print("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };


        Singleton<APICallHandler>.Instance.GetClassroomQuestionList(uuid, 
            onGetClassroomQuestionListSuccess, 
            onGetClassroomQuestionListFailure);
    }

    public void GetClassroomQuestionDetail(string uuid, Action<JSONNode> onSuccess, Action<AccountManager.ErrorType> onFailure)
    {

        Action<ServerResponse> onGetClassroomQuestionDetailSuccess = delegate (ServerResponse serverResponse)
        {
            ErrorType errorType = CheckError(serverResponse);

            if (errorType == ErrorType.None)
            {
                Debug.Log("GetClassroomQuestionDetail Success.");

                if (onSuccess != null)
                {
                    string serverResponseCode = serverResponse.serverResponseCode;
                    JSONNode jsonNode = JSON.Parse(serverResponseCode);

                    // The caller receives result.materialQuestionDetail, not the whole result
                    // node.
                    JSONNode eachDataNode = jsonNode["result"]["materialQuestionDetail"];

                    onSuccess.Invoke(eachDataNode);
                }
            }
            else
            {
                Debug.LogWarning("GetClassroomQuestionDetail Failed");
                if (onFailure != null)
                {
                    onFailure.Invoke(errorType);
                }
            }
        };

        Action<ErrorResponse> onGetClassroomQuestionDetailFailure = delegate (ErrorResponse errorResponse)
        {
            Debug.LogWarning("Server error");

            if (onFailure != null)
            {
                onFailure.Invoke(ErrorType.NetworkError);
            }
        };


        Singleton<APICallHandler>.Instance.GetClassroomQuestionDetail(uuid,
            onGetClassroomQuestionDetailSuccess,
            onGetClassroomQuestionDetailFailure);
    }



    #endregion
    // ------------------------------------- API Functions : END ------------------------------------- //


    // ------------------------------------- Utilities Functions : START ------------------------------------- //

    public void InitAfterLogout()
    {
        // Resets every stored session field to its signed-out value; settings such as tutorial
        // state, fast-forward speed and IsFirstInstall are not touched.
        Singleton<AccountManager>.Instance.Token = string.Empty;
        Singleton<AccountManager>.Instance.UserId = 0;
        Singleton<AccountManager>.Instance.UserGender = Gender.Undefined;
        Singleton<AccountManager>.Instance.LoginUserRole = LCEnum.UserRole.Undefined;
        Singleton<AccountManager>.Instance.DisplayName = string.Empty;
        Singleton<AccountManager>.Instance.DefaultLevelId = -1;
        Singleton<AccountManager>.Instance.DefaultChapterId = -1;

        // Chosen level, key and chapter go back to -1, but the stage id goes to 0.
        Singleton<AccountManager>.Instance.ChosenLevelId = -1;
        Singleton<AccountManager>.Instance.ChosenLevelKey = -1;
        Singleton<AccountManager>.Instance.ChosenChapterId = -1;
        Singleton<AccountManager>.Instance.ChosenStageId = 0;

        // Sets the guest flag again, which is why the login flows write 0 only after calling this
        // method.
        Singleton<AccountManager>.Instance.IsGuestAccount = 1;

        Singleton<AccountManager>.Instance.IsEdmodoLogin = false;

        // The Google session is ended only if this app recorded one, and the flag is cleared
        // either way.
        if (IsGoogleLogin) {
            GoogleSignIn.DefaultInstance.SignOut ();
        }
        IsGoogleLogin = false;
        IsFullVersionAccount = false;
        HasExplorerProgram = false;

        UuId = string.Empty;


		// Learning Center data is wiped for every ProgramType value, not just the selected one;
		// the trial and ARBG tables are emptied whether sent or not.
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
            foreach(LCEnum.ProgramType programType in (LCEnum.ProgramType[])System.Enum.GetValues(typeof(LCEnum.ProgramType)))
            {
                GetLevelManager_LC().ClearAllStatus(true, programType);
            }

            Singleton<APICallHandler>.Instance.ClearAllEntireTrialLogs();
            Singleton<APICallHandler>.Instance.ClearAllARBGEntireTrialLogs();
            Singleton<APICallHandler>.Instance.ClearAllARBGThunderGoQuestions();

            LCHasShownCanGetHOCCertMessage = false;
            LCHasShownExplorerWelcome = false;
            LCHasShownBoxsetWelcome = false;
        }
    }


	/// <summary>
	/// Handles the version-check reply: it first loads the content list into the download manager,
	/// then either offers an app update or goes straight to content updates.
	/// </summary>
	public void UpdateContentAndApp (JSONNode resultData, Action <bool> actionAfterUpdateItems) {
		Debug.Log ("UpdateContentAndApp");

		// The key is read exactly as neeedToUpdate; a missing key reads as false and leads
		// straight to content updates.
		bool isNeedToUpdateApp = resultData ["neeedToUpdate"].AsBool;

		// The asset list is set before the branch, so skipping the app update can still download
		// content.
		ResetNeedUpdateItemList (resultData ["content"]);

		//Firstly : determine app version
		if (isNeedToUpdateApp) {
			//Set forces force app update alert.

			string googlePlayURL = (string)resultData ["appUrl"];
			// Any non-zero isForce makes the update mandatory, and the popup then offers no skip.
			int isForce = resultData ["isForce"].AsInt;
			ShowUpdateAlertPopup (isForce != 0, googlePlayURL, actionAfterUpdateItems);
		} else {
			//Secondly : update needed update assets

			StartUpdateNeedUpdateItems (actionAfterUpdateItems);
		}
	}

	/// <summary>
	/// When nothing needs downloading, the version check is marked complete and true is reported at
	/// once; otherwise the flag is set only if the download manager reports success.
	/// </summary>
	private void StartUpdateNeedUpdateItems (Action <bool> actionAfterUpdateItems) {
		if (GetNeedUpdateItemsCount () == 0) {
			
			GameDataCtx.HasCompletedVersionCheck = true;

			if (actionAfterUpdateItems != null) {
				actionAfterUpdateItems.Invoke (true);
			}

			return;
		}

		// A failed download leaves HasCompletedVersionCheck unchanged but still reports false to
		// the caller.
		Action<bool> actionAfterUpdateNeedUpdateItems = delegate (bool isUpdateSuccess) {
			if (isUpdateSuccess) {
				GameDataCtx.HasCompletedVersionCheck = true;
			}

			if (actionAfterUpdateItems != null) {
				actionAfterUpdateItems.Invoke (isUpdateSuccess);
			}
		};

		UpdateNeedUpdateItems (actionAfterUpdateNeedUpdateItems);
	}


	/// <summary>
	/// Builds the update popup. Go opens the store URL; skip logs the tap and continues with the
	/// content downloads.
	/// </summary>
	public void ShowUpdateAlertPopup (bool isForceAppUpdate, string appUpdateURL, Action <bool> actionAfterUpdateItems) {
		if (!string.IsNullOrEmpty (appUpdateURL)) {
			Action onClickGoUpdate = delegate () {
				PLLogManager.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "App Update", (!isForceAppUpdate) ? "tap_soft_app_update" : "tap_force_app_update");

				GameManager.OpenURL (appUpdateURL, true, string.Empty);
			};

			Action onClickSkipUpdate = delegate () {
				PLLogManager.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "App Update", "tap_skip_app_update");

				StartUpdateNeedUpdateItems (actionAfterUpdateItems);
			};

			// The first argument is the inverse of isForceAppUpdate, so a forced update is shown
			// without the skip path.
			GameManager.PopupVersionUpdatePanel (!isForceAppUpdate, onClickGoUpdate, onClickSkipUpdate);
		} else {
			Debug.LogWarning ("ShowUpdateAlertPopup :: app update URL is null or empty.");
		}
	}

	/// <summary>
	/// Public entry used from outside to show the same expired-token popup that GeneralErrorAction
	/// shows.
	/// </summary>
	public void ShowTokenExpiredAlertPopup () {
		ShowGeneralAlertPopup (AlertPopupType.TokenExpired);
	}

	/// <summary>
	/// Picks the title, text and confirm handler for the popup type, then creates and shows it.
	/// Every confirm handler ends in a local logout, except the blocked-student case, which has
	/// none.
	/// </summary>
	private void ShowGeneralAlertPopup (AlertPopupType type) {
		string titleStrKey = null;
        string[] titleParams = null;
		string contentStrKey = null;
        string[] contentParams = null;
		List <AlertPopupButtonDetails> alertPopupButtonsDetailsList = new List <AlertPopupButtonDetails> ();

		switch (type) {
			case AlertPopupType.OtherDeviceLoggedIn:
				titleStrKey = "OTHER_DEVICE_LOGGED_IN_TITLE";
				contentStrKey = "OTHER_DEVICE_LOGGED_IN";
				AlertPopupButtonDetails alertPopupButtonDetails1 = new AlertPopupButtonDetails ("CONFIRM", StandardButtonStyle.GeneralYellow_LC, true, false, OnConfirmOtherDeviceLoggedInBtnClick);
				alertPopupButtonsDetailsList.Add (alertPopupButtonDetails1);
				break;
			case AlertPopupType.TokenExpired:
				titleStrKey = "TOKEN_INVALID";
				contentStrKey = "PLEASE_LOGIN_AGAIN";
				AlertPopupButtonDetails alertPopupButtonDetails2 = new AlertPopupButtonDetails ("CONFIRM", StandardButtonStyle.GeneralYellow_LC, true, false, OnConfirmTokenExpiredBtnClick);
				alertPopupButtonsDetailsList.Add (alertPopupButtonDetails2);
				break;
            case AlertPopupType.TokenInvalid:
                titleStrKey = "TOKEN_INVALID";
                contentStrKey = "PLEASE_LOGIN_AGAIN";
                AlertPopupButtonDetails alertPopupButtonDetails3 = new AlertPopupButtonDetails ("CONFIRM", StandardButtonStyle.GeneralYellow_LC, true, false, OnConfirmTokenInvalidBtnClick);
                alertPopupButtonsDetailsList.Add (alertPopupButtonDetails3);
                break;
            case AlertPopupType.EdmodoStudentLoginBlocked:
                titleStrKey = "OTHER_DEVICE_LOGGED_IN_TITLE";
                contentStrKey = "EDMODO_LOGIN_REJECT_STUDENT";
                // This button has no click handler, so confirming it leaves the session as it is.
                AlertPopupButtonDetails alertPopupButtonDetails4 = new AlertPopupButtonDetails ("CONFIRM", StandardButtonStyle.GeneralYellow_LC, true, true, null);
                alertPopupButtonsDetailsList.Add (alertPopupButtonDetails4);
                break;
		}

		// A type with no case leaves the content key null, so no popup is shown.
		if (contentStrKey == null) {
			Debug.LogError ("contentStrKey = null. Do not show popup.");
			return;
		}

		AlertPopupDetails alertPopupDetails = new AlertPopupDetails (titleStrKey, titleParams, contentStrKey, contentParams, alertPopupButtonsDetailsList, null, null);
		AlertPopupViewControllerBase alertPopupViewController = GameUtil.CreateAlertPopupInstance (alertPopupDetails);
		alertPopupViewController.Show ();
	}

	/// <summary>
	/// Builds the same popup as the OtherDeviceLoggedIn case of ShowGeneralAlertPopup.
	/// </summary>
	private void ShowOtherDeviceLoggedInPopup () {
		string titleStrKey = "OTHER_DEVICE_LOGGED_IN_TITLE";
        string[] titleParams = null;
		string contentStrKey = "OTHER_DEVICE_LOGGED_IN";
        string[] contentParams = null;

        List <AlertPopupButtonDetails> alertPopupButtonsDetailsList = new List <AlertPopupButtonDetails> ();
		AlertPopupButtonDetails alertPopupButtonDetails = new AlertPopupButtonDetails ("CONFIRM", StandardButtonStyle.GeneralYellow_LC, true, false, OnConfirmOtherDeviceLoggedInBtnClick);
		alertPopupButtonsDetailsList.Add (alertPopupButtonDetails);

		AlertPopupDetails alertPopupDetails = new AlertPopupDetails (titleStrKey, titleParams, contentStrKey, contentParams, alertPopupButtonsDetailsList, null, null);
		AlertPopupViewControllerBase alertPopupViewController = GameUtil.CreateAlertPopupInstance (alertPopupDetails);
		alertPopupViewController.Show ();
	}


	/// <summary>
	/// All three confirm handlers end in the same local logout.
	/// </summary>
	private void OnConfirmOtherDeviceLoggedInBtnClick () {
		LogoutBySystemWithoutValidToken ();
	}

	private void OnConfirmTokenExpiredBtnClick () {
		LogoutBySystemWithoutValidToken ();
	}

    private void OnConfirmTokenInvalidBtnClick()
    {
        LogoutBySystemWithoutValidToken();
    }

    /// <summary>
    /// Clears the session locally without a server call, since the token is no longer accepted,
    /// then loads the scene for the current mode.
    /// </summary>
    private void LogoutBySystemWithoutValidToken () {
		print ("OtherDeviceLoggedInAction");

		InitAfterLogout ();

		if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS) {
			SceneManager.LoadScene ("Login");
		} else if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
            // Learning Center mode sets this flag before the scene load so that the level map
            // opens on the login panel after app data is verified.
            GameDataCtx.IsLevelMapDefaultShowLoginPanel = true;
            SceneManager.LoadScene("VerifyAppData");
		}
	}
    // ------------------------------------- Utilities Functions : END ------------------------------------- //

    public void ResetNeedUpdateItemList (JSONNode assetsNode) {
		// These wrappers go through the lazy property, so the first call of any of them adds the
		// DownloadAssetManager component.
		downloadAssetManager.ResetNeedUpdateItemList (assetsNode);
	}

	public void UpdateNeedUpdateItems (Action <bool> onFinished) {
		downloadAssetManager.UpdateNeedUpdateItems (onFinished);
	}

	public float GetCurrentDownloadProgress () {
		return downloadAssetManager.GetCurrentDownloadProgress ();
	}

	public int GetCurrentUpdatingItemIndex () {
		return downloadAssetManager.GetCurrentUpdatingItemIndex ();
	}

	/// <summary>
	/// StartUpdateNeedUpdateItems reads this count to decide whether any download is needed.
	/// </summary>
	public int GetNeedUpdateItemsCount () {
		return downloadAssetManager.GetNeedUpdateItemsCount ();
	}

	public int GetTotalUpdateItemSize () {
		return downloadAssetManager.GetTotalUpdateItemSize ();
	}
}
