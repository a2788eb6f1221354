/*
 * Localises the login flow's labels: the login form, nickname and gender entry, the version update
 * prompt and the error dialogs. It subscribes at Start, applies once, unsubscribes on destroy and
 * writes words by fixed index.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginLanguageManager : MonoBehaviour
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
        foreach (Text t in localizedLabels)
        {
            // Null entries are tolerated in this font pass, but the indexed writes below need real
            // Text objects.
            if (t != null)
            {
                t.font = useFont;
            }
        }

        // Indices 1 and 5 get only the font. The highest index is 19, so the array needs at least
        // 20 entries.
        localizedLabels[0].text = LanguageManager.instance.GetWord("MERS_PASS");
        localizedLabels[2].text = LanguageManager.instance.GetWord("USERNAME");
        localizedLabels[3].text = LanguageManager.instance.GetWord("PASSWORD");
        localizedLabels[4].text = LanguageManager.instance.GetWord("BTN_LOGIN");

        localizedLabels[6].text = LanguageManager.instance.GetWord("TYPE_NICKNAME");
        localizedLabels[7].text = LanguageManager.instance.GetWord("MALE");
        localizedLabels[8].text = LanguageManager.instance.GetWord("FEMALE");
        localizedLabels[9].text = LanguageManager.instance.GetWord("NEXT");
        localizedLabels[10].text = LanguageManager.instance.GetWord("NICKNAME_CANNOT_BE_BLANK");

        localizedLabels[11].text = LanguageManager.instance.GetWord("NEW_VERSION_AVAILABLE");
        localizedLabels[12].text = LanguageManager.instance.GetWord("UPDATE_VERSION_TEXT");
        localizedLabels[13].text = LanguageManager.instance.GetWord("UPDATE");
        localizedLabels[14].text = LanguageManager.instance.GetWord("SKIP");

        localizedLabels[15].text = LanguageManager.instance.GetWord("ERROR_MESSAGE");
        localizedLabels[16].text = LanguageManager.instance.GetWord("LOGIN_NO_SCHOOL_PERMISSION");
        localizedLabels[17].text = LanguageManager.instance.GetWord("CLOSE");

        localizedLabels[18].text = LanguageManager.instance.GetWord("INCORRECT_LOGIN");
        localizedLabels[19].text = LanguageManager.instance.GetWord("SERVER_CONNECTION_FAILED");
    }
}
