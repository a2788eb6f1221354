/*
 * Maps each panel text to its localisation key and passes the whole map to LanguageManager.SetWord
 * in one call. objectiveTxts needs at least three entries, and a null or repeated Text makes the
 * initializer throw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CRAssignmentPanelUIManager : MonoBehaviour
{
    [Header("Localisation")]
    public Text titleTxt;
    public Text comingSoonTxt;
    public Text[] objectiveTxts;

    public void OnLangChanged()
    {
        Dictionary<Text, string> txts = new Dictionary<Text, string>
        {
            { titleTxt, "CR_ASSIGNMENT_TITLE" },
            { comingSoonTxt, "COMING_SOON" },
            { objectiveTxts[0], "CR_ASSIGNMENT_SELF_LEARNING" },
            { objectiveTxts[1], "CR_ASSIGNMENT_CREATIVE_ASSIGNMENT" },
            { objectiveTxts[2], "CR_ASSIGNMENT_SHOWCASE" },
        }; Singleton<LanguageManager>.Instance.SetWord(txts);
    }
}
