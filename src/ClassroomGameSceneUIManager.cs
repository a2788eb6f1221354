/*
 * Localizes the classroom game scene's fixed labels and shows its mission number, the compass fade
 * of the top buttons, the ready-go countdown, the retry button and the pause panel. Start
 * subscribes OnLangChanged to the language event and runs it once, so every label is refreshed on
 * each language switch until OnDestroy unsubscribes. OnLangChanged also turns a random difficulty
 * into a concrete one from the map data before it builds the play-mode title. The other public
 * methods are single show or hide switches for other code to call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dallatix.Core;

public class ClassroomGameSceneUIManager : MonoBehaviour
{
    /// <summary>
    /// Animator state names for ShowCompassWithAnim: the first plays when the compass is shown, the
    /// second when it is hidden.
    /// </summary>
    private static string TopButtonShowCompassAnimStateName = "TopButtons_FadeIn1";
    private static string TopButtonNotShowCompassAnimStateName = "TopButtons_FadeIn2";

    public GameObject inGameCanvas;
    public Text missionNumberText;

    public Animator topButtonsAnimator;
    public GameObject tryAgainButton;
    public GameObject readyGoCanvas;

    public GameObject leaveBtnObj;
    public GameObject leaveRoomPanel;


    [Header("Localization")]
    public Text tryAgainBtnText;

    public Text pauseTitleText;
    public Text resultTitleText;
    public Text missionSuccessText;

    public Text selfReadyText;
    public Text playerTwoReadyText;
    public Text playerThreeReadyText;
    public Text playeFourReadyText;

    public Text leaveRoomPanelTitleText;
    public Text leaveRoomPanelResumeBtnText;
    public Text leaveRoomPanelLeaveBtnText;

    [Space(10)]
    public Text playModeDescMissionTitleText;

    public Text playModeDescPlayModeTitleText;
    public Text playModeDescStartBtnText;

    private List<string> playModeDescMissionStrings = new List<string>();
    private List<string> playModeDescStrings = new List<string>();

    /// <summary>
    /// Maps a page number to indexes into a description-string list: page 1 uses entries 0 and 1,
    /// and pages 2 and 3 use one entry each.
    /// </summary>
    private readonly Dictionary<int, int[]> pageToDescStringsIndexDict = new Dictionary<int, int[]>()
    {
        { 1, new int[] { 0, 1} },
        { 2, new int[] { 2 } },
        { 3, new int[] { 3 } },
    };

    // Use this for initialization
    private void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

    private void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    /// <summary>
    /// Builds a map from each Text to its localization key, plus a second map for texts that also
    /// take arguments, and hands both to LanguageManager in a single SetWord call.
    /// </summary>
    private void OnLangChanged()
    {
        var word = new Dictionary<Text, string>();
        var dicWord = new Dictionary<Text, string[]>();

        word.Add(tryAgainBtnText, "TRY_AGAIN");

        word.Add(pauseTitleText, "PAUSED");
        word.Add(resultTitleText, "RESULT");
        word.Add(missionSuccessText, "MISSION_SUCCESS");

        word.Add(selfReadyText, "READY");
        word.Add(playerTwoReadyText, "READY");
        word.Add(playerThreeReadyText, "READY");
        word.Add(playeFourReadyText, "READY");

        word.Add(leaveRoomPanelTitleText, "LEAVE_THE_GAME_SINGLE");
        word.Add(leaveRoomPanelResumeBtnText, "RESUME");
        word.Add(leaveRoomPanelLeaveBtnText, "LEAVE");

        word.Add(playModeDescMissionTitleText, "MISSION");
        word.Add(playModeDescPlayModeTitleText, "CS_COLLAB_INTRO_PLAYMODE_TITLE");
        word.Add(playModeDescStartBtnText, "START");

        // The chosen play mode's enum value as a string; for example, a mode whose value is 2
        // gives "2".
        var playModeIndex = "" + (int)Singleton<AccountManager>.Instance.ClassroomCollabChosenPlayMode;

        var diff = string.Empty;

        // With random difficulty, the map data's difficulty is read. If it matches easy,
        // intermediate or hard, ignoring case, it is written back as the chosen difficulty. If it
        // matches none, the choice stays random, but diff still holds the map's text.
        if (Singleton<AccountManager>.Instance.ClassroomCollabChosenDifficulty == ClassroomCollabQuestionSelectionPanelManager.Difficulty.random)
        {
            diff = Singleton<AccountManager>.Instance.classroomCollabMapDataInfo.GetDifficulty();
            if (string.Equals(diff, ClassroomCollabQuestionSelectionPanelManager.Difficulty.easy.ToString(), System.StringComparison.OrdinalIgnoreCase))
            {
                Singleton<AccountManager>.Instance.ClassroomCollabChosenDifficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.easy;
            }
            else if (string.Equals(diff, ClassroomCollabQuestionSelectionPanelManager.Difficulty.intermediate.ToString(), System.StringComparison.OrdinalIgnoreCase))
            {
                Singleton<AccountManager>.Instance.ClassroomCollabChosenDifficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.intermediate;
            }
            else if (string.Equals(diff, ClassroomCollabQuestionSelectionPanelManager.Difficulty.hard.ToString(), System.StringComparison.OrdinalIgnoreCase))
            {
                Singleton<AccountManager>.Instance.ClassroomCollabChosenDifficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.hard;
            }
        }
        else
        {
            diff = Singleton<AccountManager>.Instance.ClassroomCollabChosenDifficulty.ToString();
        }
        // Capitalizes only the first character, so "intermediate" becomes "Intermediate"; First()
        // needs diff to be non-empty.
        var cap = diff.First();
        diff = cap.ToString().ToUpper() + diff.Substring(1);

        // The play-mode title is the only text here that takes arguments: the mode number and the
        // capitalized difficulty.
        dicWord.Add(playModeDescPlayModeTitleText, new[] { playModeIndex, diff });

        Singleton<LanguageManager>.instance.SetWord(word, dicWord);
    }

    public void SetInGameCanvasActive(bool isActive)
    {
        inGameCanvas.SetActive(isActive);
    }

    public void ResetGameButtons()
    {
    }

    public void SetUserProfile(int missionNo)
    {
        // The font is set together with the text so the label matches the current language;
        // mission 3 gives the localized MISSION word, a space, then 3.
        missionNumberText.font = Singleton<LanguageManager>.instance.GetFont();
        missionNumberText.text = Singleton<LanguageManager>.instance.GetWord("MISSION") + " " + missionNo.ToString();
    }

    #region ShowCompass

    public void ShowCompassWithAnim(bool isShowCompass)
    {
        // The animator is on only while the fade plays; the callback passed to StartSingleAnim
        // switches it off again.
        topButtonsAnimator.enabled = true;
        System.Action action = () => { topButtonsAnimator.enabled = false; };
        string showCompassAnimName = TopButtonNotShowCompassAnimStateName;
        if (isShowCompass) {
            showCompassAnimName = TopButtonShowCompassAnimStateName;
        }
        GameUtil.Instance.StartSingleAnim(topButtonsAnimator, showCompassAnimName, action);
    }

    #endregion ShowCompass

    #region CodingGameInputUI

    public void ShowReadyGoCanvas(float lastingTime)
    {
        // The leave button is hidden during the countdown and comes back when the coroutine ends
        // after lastingTime seconds; each call starts its own coroutine.
        leaveBtnObj.SetActive(false);
        readyGoCanvas.SetActive(true);
        StartCoroutine(SetReadyGoCanvasInactive(lastingTime));
    }

    IEnumerator SetReadyGoCanvasInactive(float waitingTime)
    {
        yield return new WaitForSeconds(waitingTime);
        readyGoCanvas.SetActive(false);
        leaveBtnObj.SetActive(true);
    }

    public void SetTryAgainButtonActive(bool isActive)
    {
        tryAgainButton.SetActive(isActive);
    }

    public void SetPausePanelActive(bool isActive)
    {
        leaveRoomPanel.SetActive(isActive);
    }

    #endregion CodingGameInputUI
}
