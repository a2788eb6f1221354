/*
 * Fills the stage mission panel. It sets localized headings and fonts on Start and on each
 * language change, and the mission number each time the panel is shown. SetImageText supplies a
 * stage image and caption, and SetObjectiveText makes the objective type itself out. The objective
 * is cleared on disable, so a reopened panel starts blank until it is set again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StageDescriptionPanel : MonoBehaviour {
    public Text stageNumText;
    public Text stageObjectiveText;
    public Text stageImageText;

    public Image panelImage;

    public GameObject loadingAnimationObj;

    public Text[] localizedLabels;
    /// <summary>
    /// Pause in seconds before the first character of the objective appears.
    /// </summary>
    float firstTimeShowDelay = 0.2f;

    void Start () {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

    void OnDestroy ()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    void OnLangChanged ()
    {
        Font currentFont = LanguageManager.instance.GetFont();

        foreach (Text textObj in localizedLabels) {
            textObj.font = currentFont;
        }
        stageNumText.font = currentFont;

        // localizedLabels needs at least five entries; a sixth, if present, gets the tips heading.
        localizedLabels [0].text = "- " + LanguageManager.instance.GetWord ("OBJECTIVE") + " -";
        localizedLabels [1].text = LanguageManager.instance.GetWord ("MISSION");

        localizedLabels [2].text = LanguageManager.instance.GetWord ("COLLECT_THREE_CRYSTAL");
        localizedLabels [3].text = LanguageManager.instance.GetWord ("REACH_FINISH_POINT");
        localizedLabels [4].text = LanguageManager.instance.GetWord ("JOIN_NOW");

        if (localizedLabels.Length > 5) {
            localizedLabels [5].text = LanguageManager.instance.GetWord ("TIPS");
        }
    }

    void OnEnable()
    {
        // Rebuilt on every enable, so the number follows AccountManager.ChosenStageNum when the
        // panel is reused.
        stageNumText.text = LanguageManager.instance.GetWord("MISSION") + " " + AccountManager.instance.ChosenStageNum;
    }

    void OnDisable()
    {
        stageObjectiveText.text = string.Empty;
    }

    /// <summary>
    /// isRootLanguage selects the root language instead of the current one, for both the image
    /// folder and the fonts.
    /// </summary>
    public void SetImageText(string _stageText, string _stageImagePath, bool isRootLanguage = false)
    {
        LanguageManager.LangType languageType = isRootLanguage == true ? GameSetting.GetRootLanguage() : LanguageManager.Instance.Lang;
        string langString = string.Empty;
        // Maps the language to a folder code. Any language not listed, English included, uses en.
        switch (languageType)
        {
            case LanguageManager.LangType.SimplifiedChinese:
                langString = "sc";
                break;
            case LanguageManager.LangType.TraditionalChinese:
                langString = "tc";
                break;
            case LanguageManager.LangType.Spanish:
                langString = "es";
                break;
            case LanguageManager.LangType.Thai:
                langString = "th";
                break;
            case LanguageManager.LangType.Korean:
                langString = "kr";
                break;
            default:
                langString = "en";
                break;
        }

        Font currentFont = LanguageManager.Instance.GetFont(languageType);
        stageObjectiveText.font = currentFont;
        stageImageText.font = currentFont;

        if (_stageImagePath != null && _stageImagePath != string.Empty)
        {
            Debug.Log("_stageImagePath :: " + _stageImagePath);
            // The language code is joined directly to _stageImagePath; e.g. th and /a.png give
            // .../Resources/th/a.png. The path must therefore begin with its own separator.
            string filePath = Application.persistentDataPath + "/Resources/" + langString + _stageImagePath;
            Debug.Log("image from path::" + filePath);
            Sprite stageTipImage = DownloadManager.instance.GetImageByPath(filePath);
            // Fallback order: the stage image in the chosen language, the same image in en, the
            // default stage image in the chosen language, then the default in en. The last step
            // assigns its result even if it is null.
            if (panelImage != null)
            {
                if (stageTipImage != null)
                {
                    panelImage.sprite = stageTipImage;
                }
                else
                {
                    stageTipImage = DownloadManager.instance.GetImageByPath(Application.persistentDataPath + "/Resources/en" + _stageImagePath);
                    if (stageTipImage != null)
                    {
                        panelImage.sprite = stageTipImage;
                        Debug.LogError("Stage image of root lang used. Image " + _stageImagePath + " not found in language " + langString);
                    }
                    else
                    {
                        Sprite defaultImage = DownloadManager.instance.GetImageByPath(Application.persistentDataPath + "/Resources/" + langString + GameDataConstant.defaultStageImagePopUp);
                        if (defaultImage != null)
                        {
                            panelImage.sprite = defaultImage;
                            Debug.LogError("General image used. Image not found from path: " + filePath);
                        }
                        else
                        {
                            panelImage.sprite = DownloadManager.instance.GetImageByPath(Application.persistentDataPath + "/Resources/en" + GameDataConstant.defaultStageImagePopUp);
                            Debug.LogError("Root lang General image used. Image not found from path: " + filePath);
                        }
                    }
                }
            }
        }


        if (_stageText == null || _stageText == string.Empty)
        {
            // An empty caption hides the caption's parent object. The other branch sets the text
            // and re-activates that parent.
            stageImageText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            stageImageText.transform.parent.gameObject.SetActive(true);
            stageImageText.text = _stageText;
        }

    }

    public void SetObjectiveText(string text)
    {        
        StartCoroutine(ShowTypingText(text));
    }

    /// <summary>
    /// Reveals the text one character at a time. After firstTimeShowDelay it shows the first i
    /// characters for i from 0 to the full length, waiting GameDataConstant.typeWriterDelay between
    /// steps; e.g. 'Go!' shows '', 'G', 'Go', 'Go!'.
    /// </summary>
    IEnumerator ShowTypingText(string fullText)
    {
        // Null or empty text clears the label at once, with no delay.
        if (string.IsNullOrEmpty(fullText))
        {
            stageObjectiveText.text = string.Empty;
            yield break;
        }

        yield return new WaitForSeconds(firstTimeShowDelay);

        string currentText = string.Empty;

        for (int i = 0; i <= fullText.Length; i++)
        {
            currentText = fullText.Substring(0, i);
            stageObjectiveText.text = currentText;
            yield return new WaitForSeconds(GameDataConstant.typeWriterDelay);
        }
    }
}
