/*
 * Keeps the active environment's settings in Unity PlayerPrefs so they survive app restarts.
 * SetRuntimeCPGameConfig copies a GameConfigSet's server, logging, analytics and store fields.
 * SetRuntimeGameConfig copies its game mode, web base address, socket address and transport, so
 * both must be called for one set to be fully applied. Every persisted property has a private
 * setter, so those two methods are the only writers. Until they run, readers get the defaults: an
 * empty string or enum value 0. The two helpers at the end derive API and log tags from the saved
 * GameMode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameConfig
{
    /// <summary>
    /// This is a plain static field and is not persisted, so it is back to None on every launch
    /// even while the PlayerPrefs values below still hold the last run's settings.
    /// </summary>
    public static GameConfigEnum.GameConfigSetEnvironment ConfigEnvironment = GameConfigEnum.GameConfigSetEnvironment.None;

    /// <summary>
    /// Backs both platform-string lookups. The dictionary indexer throws KeyNotFoundException for
    /// any AndroidAppPlatform value without an entry here, so each new member of that enum needs a
    /// row.
    /// </summary>
    private static Dictionary<GameConfigEnum.AndroidAppPlatform, string> AndroidAppPlatformStringDict = new Dictionary<GameConfigEnum.AndroidAppPlatform, string>()
    {
        {GameConfigEnum.AndroidAppPlatform.GooglePlay, "aos_google" },
        {GameConfigEnum.AndroidAppPlatform.SJ_QQ, "aos_baidu" },
        {GameConfigEnum.AndroidAppPlatform.Amazon, "aos_amazon" }
    };

    public static void SetRuntimeCPGameConfig(GameConfigSet gameConfigSet)
    {
        //base
        ConfigEnvironment = gameConfigSet.gameConfigSetEnvironment;
        BaseURL = gameConfigSet.baseURL;
        PLLogURL = gameConfigSet.plLogURL;
        AnalyticsType = gameConfigSet.analyticsType;
        AndroidAppPlatform = gameConfigSet.androidAppPlatform;
    }

    public static string BaseURL
    {
        get
        {
            return PlayerPrefs.GetString("CP_BASE_URL", String.Empty);
        }
        private set
        {
            PlayerPrefs.SetString("CP_BASE_URL", value);
        }
    }

    public static string PLLogURL
    {
        get
        {
            return PlayerPrefs.GetString("CP_PLLOG_URL", String.Empty);
        }
        private set
        {
            PlayerPrefs.SetString("CP_PLLOG_URL", value);
        }
    }

    public static GameConfigEnum.AnalyticsType AnalyticsType
    {
        get
        {
            // The enum is stored as its integer value. Reordering or renumbering
            // GameConfigEnum.AnalyticsType members therefore changes what previously saved values
            // mean, and the same holds for the other int-backed properties.
            int analyticsTypeOrder = PlayerPrefs.GetInt("CP_ANALYTICS_TYPE", 0);
            return (GameConfigEnum.AnalyticsType) analyticsTypeOrder;
        }
        private set
        {
            int analyticsTypeOrder = (int) value;
            PlayerPrefs.SetInt("CP_ANALYTICS_TYPE", analyticsTypeOrder);
        }
    }

    public static GameConfigEnum.AndroidAppPlatform AndroidAppPlatform{
        get
        {
            int androidAppPlatformOrder = PlayerPrefs.GetInt("CP_ANDROID_APP_PLATFORM", 0);
            return (GameConfigEnum.AndroidAppPlatform) androidAppPlatformOrder;
        }
        private set
        {
            int androidAppPlatformOrder = (int) value;
            PlayerPrefs.SetInt("CP_ANDROID_APP_PLATFORM", androidAppPlatformOrder);
        }
    }

    public static string GetAndroidAppPlatformString(GameConfigEnum.AndroidAppPlatform androidAppPlatform)
    {
        return AndroidAppPlatformStringDict[androidAppPlatform];
    }

    public static string GetCurrentAndroidAppPlatformString()
    {
        // If nothing has been saved yet the stored int is 0, and this lookup succeeds only when
        // the AndroidAppPlatform member with value 0 is one of the three keys.
        return AndroidAppPlatformStringDict[AndroidAppPlatform];
    }

    public static GameConfigEnum.GameMode GameMode
    {
        get
        {
            int gameModeOrder = PlayerPrefs.GetInt("GAME_CONFIG_GAME_MODE", 0);
            return (GameConfigEnum.GameMode) gameModeOrder;
        }
        private set
        {
            int gameModeOrder = (int) value;
            PlayerPrefs.SetInt("GAME_CONFIG_GAME_MODE", gameModeOrder);
        }
    }

    public static string CodingGalaxyWebBaseURL
    {
        get
        {
            return PlayerPrefs.GetString("CODING_GALAXY_WEB_BASE_URL", String.Empty);
        }
        private set
        {
            PlayerPrefs.SetString("CODING_GALAXY_WEB_BASE_URL", value);
        }
    }

    public static string SocketURL
    {
        get
        {
            return PlayerPrefs.GetString("SOCKET_URL", String.Empty);
        }
        private set
        {
            PlayerPrefs.SetString("SOCKET_URL", value);
        }
    }

    public static GameConfigEnum.SocketTransportType SocketTransportType
    {
        get
        {
            int socketTransportTypeOrder = PlayerPrefs.GetInt("SOCKET_TRANSPORT_TYPE", 0);
            return (GameConfigEnum.SocketTransportType) socketTransportTypeOrder;
        }
        private set
        {
            int socketTransportTypeOrder = (int) value;
            PlayerPrefs.SetInt("SOCKET_TRANSPORT_TYPE", socketTransportTypeOrder);
        }
    }

    public static void SetRuntimeGameConfig(GameConfigSet gameConfigSet)
    {
        //base
        GameMode = gameConfigSet.gameMode;
        CodingGalaxyWebBaseURL = gameConfigSet.codingGalaxyWebBaseURL;
        SocketURL = gameConfigSet.socketURL;
        SocketTransportType = gameConfigSet.socketTransportType;
    }

    public static string GetRuntimeGameModeStringForAPI()
    {
        // For example, with GameMode LearningCenter and the account's LCSelectedProgramType set to
        // HourOfCode, this returns "lc-hour-of-code". JumpStart and every unlisted mode, such as
        // JSA and Classroom, give an empty string.
        switch (GameMode)
        {
            case GameConfigEnum.GameMode.JumpStart:
                {
                    return String.Empty;
                }
            case GameConfigEnum.GameMode.LearningCenter:
                {
                    // The selection is read from the AccountManager singleton at call time, so the
                    // result follows whatever program type the account has chosen at that moment.
                    if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
                    {
                        return "lc-explorer-program";
                    }
                    else if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
                    {
                        return "lc-hour-of-code";
                    }
                    else
                    {
                        return "lc";
                    }
                }
            case GameConfigEnum.GameMode.MERS:
                {
                    return "mers";
                }
            default:
                return String.Empty;
        }
    }

    public static string GetRuntimeSourceTagForExternalURLCallLog()
    {
        // Only LearningCenter gets a source tag; every other mode returns an empty string.
        switch (GameMode)
        {
            case GameConfigEnum.GameMode.LearningCenter:
                {
                    return "coding-galaxy-app";
                }
            default:
                return String.Empty;
        }
    }
}
