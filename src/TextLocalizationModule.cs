/*
 * Collects pairs of a UI Text and a language key, set in the Inspector or added at run time, and
 * hands them out as a dictionary from Text to key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizationModule : MonoBehaviour
{
    // Input
    public List<TextLocalization> textLocalizations = new List<TextLocalization>();

    /// <summary>
    /// Adds the text to set with the localized value.
    /// </summary>
    public void AddTextTextLocalization(TextLocalization textLocalization) {
        textLocalizations.Add(textLocalization);
    }

    /// <summary>
    /// Gets the text lang key dict.
    /// </summary>
    /// <returns>The text lang key dict.</returns>
    public Dictionary<Text, string> GetTextLangKeyDict() {
        Dictionary<Text, string> result = new Dictionary<Text, string>();
        foreach (TextLocalization tl in textLocalizations) {
            // Dictionary.Add throws ArgumentException if the same Text appears in two entries, so
            // each Text should be listed once.
            result.Add(tl.targetTxt, tl.langKey);
        }
        return result;
    }
}

[System.Serializable]
public class TextLocalization {
    public Text targetTxt;
    public string langKey;
    public TextLocalization() {}
    public TextLocalization(Text targetText, string langkey) {
        this.targetTxt = targetText;
        this.langKey = langkey;
    }
}
