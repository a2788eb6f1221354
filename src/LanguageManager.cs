/*
 * Loads localized strings from XML text assets under Resources/Localization into one dictionary
 * per language. It then serves them by key for the current language, falling back to the language
 * GameSetting.GetRootLanguage returns when a language or key is missing. The Lang property keeps
 * the current language in step with GameSetting.Language and raises onLangChangeEvent on a real
 * change. Fonts are chosen per language from Resources/Font, and SetWord combines GetFont and
 * GetWord to fill a batch of UI Text labels.
 */
using Dallatix;
using Dallatix.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : Singleton<LanguageManager>
{
    public enum LangType
    {
        English = 0,
        TraditionalChinese = 1,
        SimplifiedChinese = 2,
        Spanish = 3,
        Portuguese = 4,
        Thai = 5,
        Korean = 6
    }

    /// <summary>
    /// Maps each language to its key-to-text map; a language whose file failed to load has no entry
    /// here.
    /// </summary>
    private Dictionary<LangType, Dictionary<string, string>> languagesSelection = new Dictionary<LangType, Dictionary<string, string>>();

    private LangType curLang;
    /// <summary>
    /// Overwritten by each LoadLanguageFile call that finds its asset, so after Awake it holds the
    /// last such file's text, which is Korean when present.
    /// </summary>
    private string txtAssetContent = string.Empty;

    private void Awake()
    {
        curLang = GameSetting.Language;
        // Portuguese has no load call below, so its lookups always go through the fallback in
        // GetWord.
        if (!this.LoadLanguageFile("Localization/LangString_en", LangType.English))
        {
            LogableMonoBahaviour.CPLOG_Important(" Fail to load language = " + LangType.English, Log.Category.General);
        }
        if (!this.LoadLanguageFile("Localization/LangString_tc", LangType.TraditionalChinese))
        {
            LogableMonoBahaviour.CPLOG_Important(" Fail to load language = " + LangType.TraditionalChinese, Log.Category.General);
        }
        if (!this.LoadLanguageFile("Localization/LangString_sc", LangType.SimplifiedChinese))
        {
            LogableMonoBahaviour.CPLOG_Important(" Fail to load language = " + LangType.SimplifiedChinese, Log.Category.General);
        }
        if (!this.LoadLanguageFile("Localization/LangString_es", LangType.Spanish))
        {
            LogableMonoBahaviour.CPLOG_Important(" Fail to load language = " + LangType.Spanish, Log.Category.General);
        }
        if (!this.LoadLanguageFile("Localization/LangString_th", LangType.Thai))
        {
            LogableMonoBahaviour.CPLOG_Important(" Fail to load language = " + LangType.Thai, Log.Category.General);
        }
        if (!this.LoadLanguageFile("Localization/LangString_kr", LangType.Korean))
        {
            LogableMonoBahaviour.CPLOG_Important(" Fail to load language = " + LangType.Korean, Log.Category.General);
        }
    }

    //Event
    public static event Action onLangChangeEvent;
    public LangType Lang
    {
        get
        {
            return curLang;
        }
        set
        {
            // onLangChangeEvent fires only when the value differs, and it fires before
            // GameSetting.Language is updated, so a listener sees the new Lang but the old
            // GameSetting value; the setting is written even when unchanged.
            bool isChange = false;
            if (curLang != value)
            {
                isChange = true;
            }
            curLang = value ;

            if (isChange && onLangChangeEvent != null)
            {
                onLangChangeEvent();
            }

            GameSetting.Language = curLang;
        }
    }

    private bool LoadLanguageFile(string filename, LangType langType)
    {
        TextAsset txtAsset = Resources.Load(filename) as TextAsset;
        if (txtAsset == null)
        {
            LogableMonoBahaviour.CPLOG_Normal("Fail to load the text Asset. Asset name = " + filename, Log.Category.General);
            return false;
        }
        this.txtAssetContent = txtAsset.ToString();

        XmlReader xmlReader = XmlReader.Create(new StringReader(txtAsset.text));
        if (xmlReader == null)
        {
            LogableMonoBahaviour.CPLOG_Normal("Fail to create XmlReader. Asset name = " + filename, Log.Category.General);
            return false;
        }
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(xmlReader);

        // Each language may load only once, since Add throws on a repeated key; the same holds for
        // a repeated Key attribute within one file.
        this.languagesSelection.Add(langType, new Dictionary<string, string>());

        // Expects a root Data element whose D children carry Key and String attributes; e.g. a D
        // element with Key ok and String OK maps ok to OK.
        XmlNodeList strNodeList = xmlDoc["Data"].GetElementsByTagName("D");
        for (int i = 0; i < strNodeList.Count; i++)
        {
            this.languagesSelection[langType].Add(strNodeList[i].Attributes["Key"].Value, strNodeList[i].Attributes["String"].Value);
        }

        return true;
    }

	/// <summary>
	/// En-us:<strong>English</strong>
	//	zh-hk:<strong>繁體中文</strong>
	//	zh-cn:<strong>简体中文</strong>
	//	es-mx:<strong>Español de México</strong>
	/// </summary>
	/// <returns></returns>
    public String GetCurrentLangCodeForAPI()
    {
        string langCode = "en-US";


        // Portuguese has no case and keeps the en-US default.
        switch (this.Lang)
        {
            case LangType.English:
                langCode = "en-US";
                break;
            case LangType.TraditionalChinese:
                langCode = "zh-HK";
                break;
            case LangType.SimplifiedChinese:
                langCode = "zh-CN";
                break;
            case LangType.Spanish:
                langCode = "es-MX";
                break;
            case LangType.Thai:
                langCode = "th-TH";
                break;
            case LangType.Korean:
                langCode = "ko-KR";
                break;
        }
        return langCode;
    }

    /// <summary>
    /// en-us	English
    //	cn	简体中文
    //	zh-hk	繁體中文M
    //	es-mx	Español de México
    /// </summary>
    /// <returns></returns>
    public String GetCurrentLangCodeForWeb()
    {
        string langCode = "en-us";


        // These codes differ from the API codes in letter case, and Simplified Chinese uses cn
        // instead of zh-CN; Portuguese keeps the en-us default.
        switch (this.Lang)
        {
            case LangType.English:
                langCode = "en-us";
                break;
            case LangType.TraditionalChinese:
                langCode = "zh-hk";
                break;
            case LangType.SimplifiedChinese:
                langCode = "cn";
                break;
            case LangType.Spanish:
                langCode = "es-mx";
                break;
            case LangType.Thai:
                langCode = "th-th";
                break;
            case LangType.Korean:
                langCode = "ko-kr";
                break;
        }
        return langCode;
    }

    public Font GetFont()
    {
        return this.GetFont(this.Lang);
    }

    public Font GetFont(LangType langType)
    {
        string fontName = "Nunito-SemiBold";

        // Korean shares chinese_font with Traditional Chinese, and Portuguese keeps the
        // Nunito-SemiBold default.
        switch (langType)
        {
            case LangType.English:
                fontName = "Nunito-SemiBold";
                break;
            case LangType.TraditionalChinese:
                fontName = "chinese_font";
                break;
            case LangType.SimplifiedChinese:
                fontName = "Tensentype-JiaLiZhongYuanJ";
                break;
            case LangType.Thai:
                fontName = "NotoSansThai-Regular";
                break;
            case LangType.Spanish:
                fontName = "NotoSans-Regular";
                break;
            case LangType.Korean:
                fontName = "chinese_font";
                break;
        }

        Font fontObj = Resources.Load("Font/" + fontName) as Font;
        // Asks the font to prepare glyphs for txtAssetContent, whichever language file that came
        // from, not for langType.
        fontObj.RequestCharactersInTexture(this.txtAssetContent);
        LogableMonoBahaviour.CPLOG_Trace("fontName = " + fontName + " requestFont = " + fontObj, Log.Category.General);
        return fontObj;
    }

    /// <summary>
    /// Get the text value of the assigned langKey
    /// </summary>
    public string GetWord(string key, string[] replacingStrArr = null, bool isParamsDictStrKey = false)
    {
        LangType curLangType = Lang;
        return this.GetWord(curLangType, key, replacingStrArr, isParamsDictStrKey);
    }

    /// <summary>
    /// Get the text value of the assigned langKey
    /// </summary>
    public string GetWord(LangType langType, string key, string[] replacingStrArr = null, bool isParamsDictStrKey = false)
    {
        // Example: Thai requested with a key missing from the Thai file logs a warning and retries
        // with the root language. If that lookup fails too, the root-language call returns an
        // empty string, so the recursion stops after at most one retry.
        bool isLangKeyInvalid = false;
        if (!this.languagesSelection.ContainsKey(langType))
        {
            Debug.LogError("The localization xml file does not exist. LangType : " + langType);
            isLangKeyInvalid = true;
        }
        else if (!this.languagesSelection[langType].ContainsKey(key))
        {
            Debug.LogWarning("The localization xml file does not contain required LangKey. LangType : " + langType + " ; LangKey : " + key);
            isLangKeyInvalid = true;
        }

        //LAW case handling
        if (isLangKeyInvalid)
        {
            LangType enLangType = GameSetting.GetRootLanguage();
            if (langType == enLangType)
            {
                Debug.LogError("Error when getting LangKey. LangType : " + langType + " ; LangKey : " + key + " Return empty string.");
                return string.Empty;
            }
            else
            {
                return this.GetWord(enLangType, key, replacingStrArr, isParamsDictStrKey);
            }
        }

        if (replacingStrArr != null)
        {
            if (isParamsDictStrKey)
            {
                // Each parameter is itself treated as a key, translated in the current Lang rather
                // than langType, and written back into the caller's array, so the array is changed
                // after the call.
                for (int c = 0; c < replacingStrArr.Length; c++)
                {
                    replacingStrArr[c] = GetWord(replacingStrArr[c]);
                }
            }

            // Parameters are substituted after the ~ line breaks are applied.
            return GameUtil.CPStringReplace(AddLineBreakFromKey(string.Empty + this.languagesSelection[langType][key]), replacingStrArr);
        }
        else
        {
            return AddLineBreakFromKey(string.Empty + this.languagesSelection[langType][key]);
        }
    }

    private string AddLineBreakFromKey(string key)
    {
        // Every ~ becomes a newline, e.g. Line one~Line two turns into two lines.
        if (key.Contains("~"))
        {
            key = key.Replace('~', '\n');
        }
        return key;
    }

    public String AddLineBreakFromString(String stringValue)
    {
        if (stringValue.Contains("~"))
        {
            stringValue = stringValue.Replace('~', '\n');
        }
        return stringValue;
    }

    /// <summary>
    /// Set the UI text font according to the curLang
    /// </summary>
    /// <param name="labelToKeyDict"></param>
    public void SetWord
        (Dictionary<Text, string> labelToKeyDict, Dictionary<Text, string[]> labelToParamsDict = null,
                           bool isParamsDictStrKey = false)
    {
        // One font for the current language is fetched once and set on every label before its
        // text.
        Font fontObj = this.GetFont();

		foreach (KeyValuePair<Text, string> pair in labelToKeyDict) {
			pair.Key.font = fontObj;

			// A label's parameters are used only when labelToParamsDict has an entry for that same
			// Text; otherwise its text is looked up without substitution.
			string pairValueStr = GetWord(pair.Value, (labelToParamsDict != null && labelToParamsDict.ContainsKey(pair.Key)) ? labelToParamsDict [pair.Key] : null, isParamsDictStrKey);
				
			pair.Key.text = pairValueStr;
		}
    }

    public List<LangType> GetSupportedLangType()
    {
        List<LangType> tmp = new List<LangType>();
        tmp.Add(LangType.English);
        tmp.Add(LangType.TraditionalChinese);
        tmp.Add(LangType.SimplifiedChinese);
        // English and both Chinese variants are always listed; Spanish, Thai and Korean are listed
        // only in the LearningCenter game mode, and Portuguese never.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            //Experience center not provide these 3 langs
            tmp.Add(LangType.Spanish);
            tmp.Add(LangType.Thai);
            tmp.Add(LangType.Korean);
        }
        return tmp;
    }
}
