/*
 * Holds the framework's shared names, paths, API status codes and PlayerPrefs keys, with no logic
 * beyond building a few strings. The non-const static fields are evaluated once, in declaration
 * order, the first time the class is touched. That means the persistent-data paths must first be
 * read on Unity's main thread, and later fields can build on earlier ones. GameUtil fills the
 * temp-file template, resolves JSON file paths and writes cached questions under the paths defined
 * here.
 */
using UnityEngine;

namespace Dallatix.Core
{
    public static class FrameworkConstant
    {
        /// <summary>
        /// Built once at type initialization from device and app info, giving a string of the form
        /// "Handheld &lt;model&gt; &lt;OS&gt; v&lt;app version&gt;", because the device type enum
        /// prints by its name.
        /// </summary>
        public static string UserAgent = string.Concat(SystemInfo.deviceType, " ", SystemInfo.deviceModel, " ", SystemInfo.operatingSystem, " v", Application.version);

        public const string CPFrameworkVersion = "0.1.0_NotComplete!";

        #region Constant Part
        public enum PermissionType
        {
            Camera = 0,
            Microphone = 1,
        }

        public const string GameConfigSetNameFieldName = "gameConfigSetName";
        public const string GameConfigCustomStringSuffix = "_CustomString";
        public const string GameConfigSetEnumCSName = "GameConfigEnum";
        public const string CPLogFileFolderName = "Log";
        public const string CPLogFileNamePrefix = "log_";
        public const string CPLogFileExtension = ".txt";
        public const string LogFileDateStringFormat = "yyyyMMdd";
        public const string LocalizedTextFileResourcesFolderName = "Localization";
        public const string FontFileResourcesFolderName = "Font";

        public const string BGMResourcesFolderName = "BGM";
        public const string SFXResourcesFolderName = "SFX";
        public const string AudioMixerPath = "AudioMixer/Master";
        public const string BGMMixerGroupName = "BGM";
        public const string BGMExposedParam = "BgmVolume";
        public const string SFXExposedParam = "SfxVolume";
        /// <summary>
        /// Mixer volumes are in decibels. -80 is the floor of an AudioMixer volume parameter, so
        /// writing it to an exposed parameter acts as mute, while 0 leaves the group at unity gain.
        /// </summary>
        public const float audioMixerMuteValue = -80f;
        public const float audioMixerNormalValue = 0f;

        public const string LocalDBUpdateSqlFolderName = "LocalDBUpdateSql";
        public const string PLLogDBName = "PLLog.db";
        #endregion

        #region Local JSON file
        private const string LocalJSONFileFolderName = "JSON";
        /// <summary>
        /// GameUtil.GetLocalJSONFilePersistentPath appends a file name to this folder with a '/'
        /// separator.
        /// </summary>
        public static string LocalJSONFileFolderPath = System.IO.Path.Combine(Application.persistentDataPath, LocalJSONFileFolderName);

        /// <summary>
        /// Must stay above LocalTempFilePath_Template, because static initializers run in textual
        /// order. Moved below it, this would still be null when the template is built, and
        /// Path.Combine would throw during type initialization.
        /// </summary>
        public static string LocalTempFolderPath = System.IO.Path.Combine(Application.persistentDataPath, "Temp");
        /// <summary>
        /// The "{1}" placeholder is filled by GameUtil.CPStringReplace with a millisecond
        /// timestamp, so a timestamp of 123000 gives Temp/file_123000.zip under persistent data.
        /// </summary>
        public static string LocalTempFilePath_Template = System.IO.Path.Combine(LocalTempFolderPath, "file_{1}.zip");
        #endregion

        #region API Error Code
        public const int TokenExpiredStatusCode = 401;
        //這個狀態要求用戶強制登出後重新登入
        public const int APIOtherDeviceLoggedInStatusCode = 101;
        public const int APITokenInvalidStatusCode = 403;
        public const int EdmodoStudentLoginBlockedStatusCode = 406;
        #endregion

        public const string PLLogCurrentSceneKey = "{CurrentScene}";

        #region Vuforia
        public const string VuforiaStreamingAssetFolderName = "Vuforia";
        public const string VuforiaPersistentPathFolderName = "Vuforia";
        public const string VuforiaDataSetExtension = "dat";
        public const string VuforiaDataSetInfoExtension = "xml";
        #endregion

        public const string DefaultDelimitor = "||";

        #region PlayerPrefs Key
        //上一次執行時的版本號碼
        public const string LastTimeAppVersionKey = "CP_LAST_TIME_APP_VERSION";
        //上一次取得Server GameConfig的時間
        public const string GameConfigLastTimeKey = "CP_GAME_CONFIG_LAST_TIME";
        /// <summary>
        /// These strings are the stored PlayerPrefs keys. Renaming one leaves values already saved
        /// on devices under the old key, where nothing reads them again.
        /// </summary>
        public const string BaseURLKey = "CP_BASE_URL";
        public const string PLLogURLKey = "CP_PLLOG_URL";
        public const string AnalyticsTypeKey = "CP_ANALYTICS_TYPE";

        public const string AndroidAppPlatformKey = "CP_ANDROID_APP_PLATFORM";

        public const string IsLangFirstTimeInitializedKey = "CP_IS_LANG_FIRST_TIME_INITIALIZED";
        //當前語言
        public const string CurrentLanguageKey = "CP_CURRENT_LANGUAGE";

        //音樂是否已經第一次開啟的key
        public const string IsAudioFirstTimeInitializedKey = "CP_IS_AUDIO_FIRST_TIME_INITIALIZED";
        public const string BGMOnOffKey = "CP_BGM_ON_OFF";
        public const string SFXOnOffKey = "CP_SFX_ON_OFF";
        public const string CurrentBGMVolumeKey = "CP_BGM_VOLUME";
        public const string CurrentSFXVolumeKey = "CP_SFX_VOLUME";

        //用戶ID
        public const string UserIdKey = "CP_USER_ID";
        //用戶Token
        public const string UserTokenKey = "CP_USER_TOKEN";

        //是否瀏覽模式
        public const string IsGuestLoginKey = "IS_GUEST_LOGIN";
        //用戶TokenExpired
        public const string UserTokenExpiredKey = "CP_USER_TOKEN_EXPIRED";
        #endregion

        public static int AndroidRuntimePermissionMinSDK = 23;
        public static string AndroidPermissionRecordAudio = "android.permission.RECORD_AUDIO";
        public static string AndroidPermissionCamera = "android.permission.CAMERA";

        //遊客模式
        public static string QuestionSavedPath = Application.persistentDataPath + "/Questions";
    }
}
