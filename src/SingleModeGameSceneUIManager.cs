/*
 * Holds the single-stage HUD: the profile, mission label, speed and pause buttons, the animated
 * top buttons and the pause panel. It localises its panel and AR texts on Start and again whenever
 * LanguageManager raises a language change. The scene manager calls the public methods to show
 * state; nothing here changes game logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Dallatix.Core;

public class SingleModeGameSceneUIManager : MonoBehaviour
{
    // [ Scene Objects ]
    public GameObject inGameCanvas;

    public Image userGenderImage;
    public Text usernameText;
    public Text missionNumberText;
    public Sprite maleAstronautSprite;
    public Sprite femaleAstronautSprite;

    public GameObject fastForwardButton_x1;
    public GameObject fastForwardButton_x2;
    public GameObject pauseButton;
    public GameObject resetCommandsButton;

    public Animator topButtonsAnimator;

    public GameObject leaveRoomPanel;

    // [ Variables ]
    private static string TopButtonShowCompassAnimStateName = "TopButtons_FadeIn1";
    /// <summary>
    /// Animator state names that ShowCompassWithAnim chooses between.
    /// </summary>
    private static string TopButtonNotShowCompassAnimStateName = "TopButtons_FadeIn2";

    [Header("Localization")]
    public Text leaveRoomPanelTitleText;
    public Text leaveRoomPanelResumeBtnText;
    public Text leaveRoomPanelLeaveBtnText;

    public Text ARInstructionText;

    // [ Functions ] 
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
    /// Builds new dictionaries on each call; no parameterised words are used here, so the second
    /// one stays empty.
    /// </summary>
    private void OnLangChanged()
    {
        var textList = new Dictionary<Text, string>();
        var textWordWithParamsList = new Dictionary<Text, string[]>();

        textList.Add(leaveRoomPanelTitleText, "LEAVE_THE_GAME_SINGLE");
        textList.Add(leaveRoomPanelResumeBtnText, "RESUME");
        textList.Add(leaveRoomPanelLeaveBtnText, "LEAVE");

        textList.Add(ARInstructionText, "AR_REMIND_ARKIT");

        Singleton<LanguageManager>.instance.SetWord(textList, textWordWithParamsList, false);
    }

    public void SetInGameCanvasActive(bool isActive)
    {
        inGameCanvas.SetActive(isActive);
    }

    public void SetUserProfile(string displayName, AccountManager.Gender gender, int questionId)
    {
        if (gender == AccountManager.Gender.Female)
        {
            userGenderImage.sprite = femaleAstronautSprite;
        }
        else
        {
            userGenderImage.sprite = maleAstronautSprite;
        }

        usernameText.text = displayName;
        missionNumberText.font = Singleton<LanguageManager>.instance.GetFont();
        // The mission number is zero-padded to three digits, so stage 7 shows as the localised
        // word followed by 007.
        missionNumberText.text = Singleton<LanguageManager>.instance.GetWord("MISSION", (string[])null, false) + " " + questionId.ToString("000");
    }

    /// <summary>
    /// Shows the button for the speed that the next click will select; case 1 and unknown values
    /// both show x2 and hide x1.
    /// </summary>
    public void UpdateAnimSpeedBtn(int speedOfNextBtnClick)
    {
        switch (speedOfNextBtnClick)
        {
            case 1:
                fastForwardButton_x1.SetActive(false);
                fastForwardButton_x2.SetActive(true);
                break;

            case 2:
                fastForwardButton_x1.SetActive(true);
                fastForwardButton_x2.SetActive(false);
                break;

            default:
                fastForwardButton_x1.SetActive(false);
                fastForwardButton_x2.SetActive(true);
                break;
        }
    }

    public void ShowCompassWithAnim(bool isShowCompass)
    {
        // The Animator is enabled only for this animation and turned off again in the finish
        // callback.
        topButtonsAnimator.enabled = true;

        Action animFinishedCallback = delegate {
            // Turn off to avoid the anim override the positions after AR switch mode.
            topButtonsAnimator.enabled = false;
        };

        string topButtonAnimName = TopButtonNotShowCompassAnimStateName;

        if (isShowCompass)
        {
            topButtonAnimName = TopButtonShowCompassAnimStateName;
        }

        Singleton<GameUtil>.Instance.StartSingleAnim(topButtonsAnimator, topButtonAnimName, animFinishedCallback);
    }

    public void SetPausePanelActive(bool isActive)
    {
        // The pause panel is the leaveRoomPanel object.
        leaveRoomPanel.SetActive(isActive);
    }
}
