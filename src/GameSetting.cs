/*
 * Stores language, sound-effect and music preferences in PlayerPrefs as ints. Reading the language
 * for the first time picks one from the device language and the game mode, then saves it, so later
 * reads return the stored value.
 */
using Dallatix;
using UnityEngine;

public class GameSetting : LogableClass
{
    public static LanguageManager.LangType GetRootLanguage()
    {
        // Right now MERS only have zh
        if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            // Used as the fallback whenever the device language has no mode-specific match.
            return LanguageManager.LangType.TraditionalChinese;
        }

        // Others default language is en
        return LanguageManager.LangType.English;
    }

    public static LanguageManager.LangType Language
    {
        //save a new language setting to PlayerPrefs
        set { PlayerPrefs.SetInt("SETTING_LANG", (int) value); }
        //fetch current language setting from PlayerPrefs
        get
        {
            // Get the cached language setting
            if (PlayerPrefs.HasKey("SETTING_LANG"))
            {
                // The stored int is cast straight back to the enum.
                return (LanguageManager.LangType) PlayerPrefs.GetInt("SETTING_LANG");
            }
            else
            {
                return GetInitLanguage();
            }
        }
    }

    private static LanguageManager.LangType GetInitLanguage()
    {
        // English and both Chinese device languages win in every mode. Example: a Thai device gets
        // Thai in LearningCenter, but English in JumpStart. A Spanish device in MERS mode falls
        // back to TraditionalChinese.
        var initLang = GetRootLanguage();

        // Check system language the game should provide
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
                initLang = LanguageManager.LangType.SimplifiedChinese;
                break;
            case SystemLanguage.ChineseTraditional:
                initLang = LanguageManager.LangType.TraditionalChinese;
                break;
            case SystemLanguage.English:
                initLang = LanguageManager.LangType.English;
                break;
            default:
                // Handle other langauge depending on the game mode
                // Other game mode always use root language
                var gameMode = GameConfig.GameMode;
                switch (gameMode)
                {
                    case GameConfigEnum.GameMode.JumpStart:
                        switch (Application.systemLanguage)
                        {
                            // JumpStart also supports pt and es
                            case SystemLanguage.Portuguese:
                                initLang = LanguageManager.LangType.Portuguese;
                                break;
                            case SystemLanguage.Spanish:
                                initLang = LanguageManager.LangType.Spanish;
                                break;
                        }

                        break;
                    case GameConfigEnum.GameMode.LearningCenter:
                        switch (Application.systemLanguage)
                        {
                            // Learning Center also supports es, th and Korean
                            case SystemLanguage.Spanish:
                                initLang = LanguageManager.LangType.Spanish;
                                break;
                            case SystemLanguage.Thai:
                                initLang = LanguageManager.LangType.Thai;
                                break;
                            case SystemLanguage.Korean:
                                initLang = LanguageManager.LangType.Korean;
                                break;
                        }

                        break;
                }


                break;
        }

        // Saving here means this branch runs only until the key exists.
        PlayerPrefs.SetInt("SETTING_LANG", (int) initLang);
        return initLang;
    }

    public static bool SFX
    {
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("SETTING_SFX", 1);
            }
            else
            {
                PlayerPrefs.SetInt("SETTING_SFX", 0);
            }
        }
        get
        {
            // With no saved value this returns true, so sound effects start on. A saved value
            // other than 1 reads as off.
            return PlayerPrefs.HasKey("SETTING_SFX") != true || PlayerPrefs.GetInt("SETTING_SFX") == 1;
        }
    }

    public static bool BGM
    {
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("SETTING_BGM", 1);
            }
            else
            {
                PlayerPrefs.SetInt("SETTING_BGM", 0);
            }
        }
        get
        {
            // Same rule as SFX: on by default, and only a stored 1 counts as on.
            return PlayerPrefs.HasKey("SETTING_BGM") != true || PlayerPrefs.GetInt("SETTING_BGM") == 1;
        }
    }
}
