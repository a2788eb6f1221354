/*
 * Shows the end-of-game panel when the core game manager raises its all-questions-cleared event,
 * and picks one of two layouts from the event's flag. True shows the congratulation and found-best
 * texts with both buttons hidden; false shows the fewer-steps texts with the solution and restart
 * buttons. The handler is subscribed in Start, after every Awake in the scene has run, and removed
 * in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpeedMatchEndGameUIManager : MonoBehaviour
{
    public static SpeedMatchEndGameUIManager instance;
    public GameObject endGamePanelBG;
    public Text congratTxt;
    public Text foundBestTxt;
    public Text canDoFewerTxt;
    public Text canWithinTxt;
    public string canWithinString = "Do you know you can do within {0} steps? Tap SOLUTION to see how.";
    public GameObject solutionBtn;
    public GameObject restartBtn;

    public void IniText()
    {
        Dictionary<Text, string> lanDict = new Dictionary<Text, string>() {
        };

        Singleton<LanguageManager>.instance.SetWord(lanDict, null, false);
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SpeedMatchCoreGameManager.instance.AllQuestionClearedEvent += OnAllQuestionCleared;
    }

    void OnDestroy()
    {
        // Removing the handler keeps the event from calling into this destroyed component.
        SpeedMatchCoreGameManager.instance.AllQuestionClearedEvent -= OnAllQuestionCleared;
    }

    private void OnAllQuestionCleared(bool isBestSolution)
    {
        if (isBestSolution)
        {
            ShowBestSetup();
        }
        else
        {
            ShowNotBestSetup();
        }
    }

    private void ShowBestSetup()
    {
        endGamePanelBG.SetActive(true);
        congratTxt.gameObject.SetActive(true);
        foundBestTxt.gameObject.SetActive(true);
        canDoFewerTxt.gameObject.SetActive(false);
        canWithinTxt.gameObject.SetActive(false);

        solutionBtn.SetActive(false);
        restartBtn.SetActive(false);
    }

    private void ShowNotBestSetup()
    {
        endGamePanelBG.SetActive(true);
        congratTxt.gameObject.SetActive(false);
        foundBestTxt.gameObject.SetActive(false);
        canDoFewerTxt.gameObject.SetActive(true);
        canWithinTxt.gameObject.SetActive(true);

        solutionBtn.SetActive(true);
        restartBtn.SetActive(true);

    }
}
