/*
 * Collects the Text labels of the option panel and in-game buttons and, once InitText runs, hands
 * each label with its translation key to LanguageManager in one batch; Awake publishes the
 * component through the static instance field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SpaceWalkCoreGameUIManager : MonoBehaviour {
    public static SpaceWalkCoreGameUIManager instance;



    [Header("Localisation Labels")]
    public Text optionRetryText;
    public Text optionQuitText;

    public Text inGameRunText;
    public Text inGameStopText;
    public Text inGameRetryText;


    private void Awake()
    {
        instance = this;
    }
    public void InitText()
    {
        // Dictionary.Add throws if two fields reference the same Text or if any field is
        // unassigned, so every label must be a distinct, assigned object.
        var list = new Dictionary<Text, string>();
        list.Add(optionRetryText, "ARBOARDGAME_OPTIONPANEL_RETRY");
        list.Add(optionQuitText, "QUIT");
        list.Add(inGameRunText, "RUN");
        list.Add(inGameStopText, "STOP");
        list.Add(inGameRetryText, "ARBOARDGAME_OPTIONPANEL_RETRY");
        Singleton<LanguageManager>.Instance.SetWord(list, null, false);
    }
}
