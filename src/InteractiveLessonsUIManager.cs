/*
 * Localizes the lesson menu and textbook slide labels once in Start, mapping each Text to its
 * language key and passing the map to LanguageManager.SetWord with no format parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InteractiveLessonsUIManager : MonoBehaviour
{
    [Header("Select Chapter Menu")]
    public Text lessonTitleTxt;
    public Text lessonDescTxt;

    [Header("Text Book Slide")]
    public Text exitBtnTxt;
    public Text playMissionBtnTxt;
    public Text selectAMissionTxt;

    void Start()
    {
        InitText();
    }

    void InitText()
    {
        // Every field must be assigned, because Dictionary.Add throws on a null key.
        Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
        labelToKeyDict.Add(lessonTitleTxt, "IL_LESSON");
        labelToKeyDict.Add(lessonDescTxt, "IL_LESSON_DESC");
        labelToKeyDict.Add(exitBtnTxt, "EXIT");
        labelToKeyDict.Add(playMissionBtnTxt, "IL_PLAY_MISISON");
        labelToKeyDict.Add(selectAMissionTxt, "IL_SELECT_A_MISSION");
        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, null);
    }
}
