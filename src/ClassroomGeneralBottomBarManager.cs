/*
 * Fills the bottom bar's logo subtitle from the localisation table at start and again on every
 * language change, and removes the handler on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassroomGeneralBottomBarManager : MonoBehaviour
{

    #region Localisation
    [Header("Localisation")]
    public Text logoSubtitleText;
    #endregion
    // Start is called before the first frame update
    void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        // The direct call covers the language already set before the subscription.
        OnLangChanged();
    }

    void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }


    public void OnLangChanged()
    {
        Dictionary<Text, string> key2TextList = new Dictionary<Text, string>()
        {
            {logoSubtitleText, "CS_LOGO_SUBTITLE"},
        };
        LanguageManager.Instance.SetWord(key2TextList);
    }
}
