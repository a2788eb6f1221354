/*
 * Localises the general error dialog: it applies the language font and words at Start and after
 * each language change, and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralErrorLanguageManager : MonoBehaviour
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
        // There is no null check here, so every array entry must be assigned. Entry 0 receives
        // only the font.
        foreach (Text t in localizedLabels)
        {
            t.font = useFont;
        }

        localizedLabels[1].text = LanguageManager.instance.GetWord("SERVER_CONNECTION_FAILED");
        localizedLabels[2].text = LanguageManager.instance.GetWord("BACK");
        localizedLabels[3].text = LanguageManager.instance.GetWord("TRY_AGAIN");
        localizedLabels[4].text = LanguageManager.instance.GetWord("CLOSE");
    }
}
