/*
 * Localises the run and stop button labels, once on Start and again each time the language
 * changes, unsubscribing on destroy; it also lets the scene manager toggle the in-game canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CSGameSceneUIManager : MonoBehaviour
{
    public GameObject inGameCanvas;
    public GameObject leaveRoomPanel;

    public Text startBtnTxt;
    public Text stopBtnTxt;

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
        // The group dictionary stays empty; only the two single labels are set, by text key.
        Dictionary<Text, string> textDict = new Dictionary<Text, string>();
        Dictionary<Text, string[]> textGroupDict = new Dictionary<Text, string[]>();

        textDict.Add(startBtnTxt, "RUN");
        textDict.Add(stopBtnTxt, "STOP");

        Singleton<LanguageManager>.instance.SetWord(textDict, textGroupDict, false);
    }

    public void SetInGameCanvasActive(bool isActive)
    {
        inGameCanvas.SetActive(isActive);
    }
}
