/*
 * Lets the teacher pick a player count and a difficulty for a collaborative question, then
 * requests a matching map and loads the multiplayer game scene. Each button click updates one of
 * two private selection fields and reruns a single check that gates the Next button.
 * OnNextBtnClick repeats that check and copies both choices to the account singleton. It then
 * passes them to the request, whose success callback stores the map data before loading the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClassroomCollabQuestionSelectionPanelManager : MonoBehaviour
{
    /// <summary>
    /// None is -1, so any negative value means nothing is chosen. The two- and four-player values
    /// equal the player count sent with the request.
    /// </summary>
    public enum PlayMode { None = -1, TwoPlayers = 2, FourPlayers = 4 }
    /// <summary>
    /// The enum name, e.g. "intermediate", is the string sent with the request. The values double
    /// as button indexes, with random at index 3.
    /// </summary>
    public enum Difficulty { easy = 0, intermediate = 1, hard = 2, random = 3}
    /// <summary>
    /// Channels are given on a 0–255 scale and divided by 255 because Unity colors take 0–1 floats.
    /// </summary>
    public static readonly Color TEXT_COLOR_SELECTED = new Color(13.0f/255.0f, 82.0f/255.0f, 169.0f/255.0f);
    public static readonly Color TEXT_COLOR_NOT_SELECTED = new Color(122.0f / 255.0f, 180.0f/255.0f, 227.0f/255.0f);

    private int selectedPlayMode;
    private int selectedDifficulty;

    public ClassroomManager scnManager;
    public List<ClassroomCollabPlayModeButtonController> playModeBtnList = new List<ClassroomCollabPlayModeButtonController>();
    public Button nextBtn;
    [Header("Difficulty buttons")]
    public List<Button> difficultyBtnList = new List<Button>();
    public List<Text> difficultyBtnTextList = new List<Text>();
    public Image difficultyBtnRandomImg;

    #region Localisation
    [Header("Localisation")]
    public Text titleText;
    public Text subtitleText;
    public Text playModeBtnText_2P;
    public Text playModeBtnText_4P;
    public Text difficultyBtnText_easy;
    public Text difficultyBtnText_inter;
    public Text difficultyBtnText_hard;
    public Text nextBtnText;
	#endregion


	// Use this for initialization
	void Start () {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }
    private void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    private void OnEnable()
    {
        // Resetting here instead of in Start gives fresh defaults each time the panel opens.
        SelectPlayMode(PlayMode.TwoPlayers);
        OnDifficultyBtnClick(0);
        CheckAndUpdateNextBtnInteractable();
    }

    void OnLangChanged()
    {
        Dictionary<Text, string> key2TextList = new Dictionary<Text, string>()
        {
            {titleText, "CS_COLLAB_QUESTION_TITLE"},
            {subtitleText, "CS_COLLAB_QUESTION_SUBTITLE"},
            {playModeBtnText_2P, "CS_COLLAB_QUESTION_BUTTON_2P"},
            {playModeBtnText_4P, "CS_COLLAB_QUESTION_BUTTON_4P"},
            {difficultyBtnText_easy, "EASY"},
            {difficultyBtnText_inter, "INTERMEDIATE"},
            {difficultyBtnText_hard, "HARD"},
            {nextBtnText, "NEXT" }
        };
        LanguageManager.Instance.SetWord(key2TextList);
    }

    void CheckAndUpdateNextBtnInteractable()
    {
        // selectedPlayMode < 0 means nothing has been selected.
        if (selectedPlayMode < 0)
		{
            nextBtn.interactable = false;
            return;
        }
        // The upper bound is the button count, so with four buttons indexes 0–3 pass.
        if (selectedDifficulty < 0 || selectedDifficulty >= difficultyBtnList.Count)
		{
            nextBtn.interactable = false;
            return;
        }
        nextBtn.interactable = true;
    }

    public void SelectPlayMode(PlayMode playMode)
	{
        selectedPlayMode = (int)playMode;
        // Disable all buttons and enable the clicked one only.
        foreach (ClassroomCollabPlayModeButtonController buttonCtrl in playModeBtnList)
		{
            // Only the button whose playMode equals the chosen mode is shown as selected; with
            // None, no button is.
            buttonCtrl.SetPlayModeBtnIsSelectedStatus(playMode == buttonCtrl.playMode);
        }
        CheckAndUpdateNextBtnInteractable();
    }

    public void OnCloseBtnClick()
    {
        gameObject.SetActive(false);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnDifficultyBtnClick(int difficulty)
    {
        selectedDifficulty = difficulty;
        // The chosen button is made non-interactable to mark it. The text list may be shorter than
        // the button list, and a button past its end uses the shared random image, which is
        // highlighted only for difficulty 3. Example: with four buttons, three texts and
        // difficulty 1, text 1 is selected, texts 0 and 2 and the image are unselected, and
        // buttons 0, 2 and 3 stay clickable.
        for (int i = 0; i < difficultyBtnList.Count; i++)
        {
            difficultyBtnList[i].interactable = (i == difficulty) ? false : true;
            if (i < difficultyBtnTextList.Count)
				difficultyBtnTextList[i].color = (i != difficulty) ? TEXT_COLOR_NOT_SELECTED : TEXT_COLOR_SELECTED;
			else
				difficultyBtnRandomImg.color = (difficulty != 3) ? TEXT_COLOR_NOT_SELECTED : TEXT_COLOR_SELECTED;
        }
        CheckAndUpdateNextBtnInteractable();
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnNextBtnClick()
    {
        // Same conditions as the Next-button check, so a call that arrives while the button is
        // disabled still does nothing.
        if (selectedPlayMode < 0 || selectedDifficulty < 0 || selectedDifficulty >= difficultyBtnList.Count)
            return;
        GameDataCtx.isSinglePlayer = false;
        Singleton<AccountManager>.Instance.ClassroomCollabChosenPlayMode = (PlayMode)selectedPlayMode;
        Singleton<AccountManager>.Instance.ClassroomCollabChosenDifficulty = (Difficulty)selectedDifficulty;
        scnManager.loadingScreen.ShowLoadingScreen();
        // The cast yields the player count, 2 or 4. On failure only the message is logged.
        Singleton<APICallHandler>.Instance.GetClassroomCollaborationQuestionDetail((int)Singleton<AccountManager>.Instance.ClassroomCollabChosenPlayMode, 
            Singleton<AccountManager>.Instance.ClassroomCollabChosenDifficulty.ToString(),
            (LCMapDataInfo mapDataInfo) => {
                Singleton<AccountManager>.Instance.classroomCollabMapDataInfo = mapDataInfo;
                GameDataCtx.CurrentInGameGameMode = GameDataCtx.InGameGameMode.ClassroomMultiplayer;
                GameManager.LoadGameScene(GameDataCtx.InGameGameMode.ClassroomMultiplayer);
            },
            (ErrorResponse errResp) => {
                Debug.LogError("error resp :: " + errResp.message);
            }
        );
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

}
