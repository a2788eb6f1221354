/*
 * Localises the settings panel and the dialogs opened from it. It uses the same lifecycle as the
 * other language managers: subscribe and apply at Start, reapply on each language change,
 * unsubscribe on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelLanguageManager : MonoBehaviour
{
    public Text[] localizedLabels;

    void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

    void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    private void OnLangChanged()
    {
        Font useFont = LanguageManager.instance.GetFont();
        // There is no null check, so every array entry must be assigned.
        foreach (Text t in localizedLabels)
        {
            t.font = useFont;
        }

        localizedLabels[0].text = LanguageManager.instance.GetWord("SETTINGS");
        localizedLabels[1].text = LanguageManager.instance.GetWord("MUSIC");
        localizedLabels[2].text = LanguageManager.instance.GetWord("SOUND");
        localizedLabels[3].text = LanguageManager.instance.GetWord("LANGUAGE");
        localizedLabels[4].text = LanguageManager.instance.GetWord("LOGOUT");

        // Labels 5 to 8 receive words only in MERS mode. In other modes they keep their scene text
        // but still get the font.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            localizedLabels[5].text = LanguageManager.instance.GetWord("SETTINGS");
            localizedLabels[6].text = LanguageManager.instance.GetWord("HELP_TITLE");
            localizedLabels[7].text = LanguageManager.instance.GetWord("HELP_DESCRIPTION1");
            localizedLabels[8].text = LanguageManager.instance.GetWord("HELP_DESCRIPTION2");
        }

        // Logout confirmation uses 9 to 12, about uses 13 to 14 and browser confirmation uses 15
        // to 18. The array needs at least 19 entries.
        localizedLabels[9].text = LanguageManager.instance.GetWord("SETTINGS");
        localizedLabels[10].text = LanguageManager.instance.GetWord("ARE_YOU_SURE_LOGOUT");
        localizedLabels[11].text = LanguageManager.instance.GetWord("CONFIRM");
        localizedLabels[12].text = LanguageManager.instance.GetWord("CANCEL");

        localizedLabels[13].text = LanguageManager.instance.GetWord("ABOUT_US");
        localizedLabels[14].text = LanguageManager.instance.GetWord("OPEN_WEBSITE");

        localizedLabels[15].text = LanguageManager.instance.GetWord("SETTINGS");
        localizedLabels[16].text = LanguageManager.instance.GetWord("BROWSER_CONFIRM");
        localizedLabels[17].text = LanguageManager.instance.GetWord("CONFIRM");
        localizedLabels[18].text = LanguageManager.instance.GetWord("CANCEL");
    }
}
