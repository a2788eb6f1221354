/*
 * Runs the result panel shown after a coding question. OpenResultPanel logs the view, plays the
 * opening animation and starts a coroutine that reveals the stars, the crystal and step counts,
 * the difficulty slider and the pointer light in timed steps. Callers fill in the shown values
 * through SetStarsCount, SetCrystalAndStepsCount and SetAreaValue, and the learner's difficulty
 * rating is kept in savedDifficultyValue. The restart, next and main menu buttons each log the
 * click and pass a callback to LCStageResult, which sends trial or difficulty data. The callback
 * then hides the panel, raises an event or loads a scene, depending on GameConfig.GameMode and
 * GameDataCtx.CurrentInGameGameMode.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Dallatix.Core;
using Dallatix.UI.AlertPopup;

public class ResultPanel : MonoBehaviour {
    /// <summary>
    /// 게임 재시작 이벤트: 시스템 초기화만 시켜주고 별도의 Load 처리가 필요하지 않음
    /// </summary>
    public event System.Action restartQuestionEvent;
    /// <summary>
    /// 다음 문제 시작 이벤트
    /// </summary>
    public event System.Action startNextQuestionEvent;
    /// <summary>
    /// Raised from the main menu button's callback after the result data has been sent; the
    /// listener decides which scene to load.
    /// </summary>
    public event System.Action exitGameEvent;
    /// <summary>
    /// Ranges from 0 to 3 and is written only by SetSlideText; 0 means the learner has not rated
    /// yet and shows "?".
    /// </summary>
    private int savedDifficultyValue;

    //Assign
    public GameObject resultPanel;
    public GameObject panelButtons;
    public Button nextLevelButton;
    public Animator playResultPanelAnimator;
    public Text areaValue;
    public GameObject crystalsAndSteps;
    public Text crystalText;
    public Text stepsCountText;
    public GameObject starParent;
    public GameObject[] stars;
    public GameObject difficulty;
    public GameObject pointerLight;
    public Text slideText;
    public Scrollbar difficultyScrollbar;
    public Animator difficultyColorAnimator;
    /// <summary>
    /// OnLangChanged reads indexes 0 to 4 directly, so a non-empty array needs at least five
    /// labels; an empty array turns off all localization on this panel.
    /// </summary>
    public Text[] localizedLabels;//0 result ,1 mission completed, 2 crystal, 3 steps, 4 difficulty

    /// <summary>
    /// Cached word for each difficulty level, filled by OnLangChanged and read by SetSlideText;
    /// they stay unset if localizedLabels is empty.
    /// </summary>
    private string difficultyTextEasy;
    private string difficultyTextNormal;
    private string difficultyTextHard;

#region Getter Setter

    public int GetDifficultyValue() {
        return this.savedDifficultyValue;
    }
#endregion

    /// <summary>
    /// The first CheckNextLevelButton runs while currentStageDetail is still null, so outside
    /// Classroom and MERS it returns early and only the call inside InitResultPanel has an effect.
    /// </summary>
    private void Start() {
        this.CheckNextLevelButton();
        this.InitResultPanel();
        // Subscribes only when there are labels; OnDestroy checks the same condition, so every
        // subscription is matched by an unsubscribe.
        if (this.localizedLabels.Length > 0) {
            LanguageManager.onLangChangeEvent += this.OnLangChanged;
            this.OnLangChanged();
        }
    }


    private void OnDestroy() {
        if (this.localizedLabels.Length > 0) {
            LanguageManager.onLangChangeEvent -= this.OnLangChanged;
        }
    }

    /// <summary>
    /// Applies the current font to every label and to areaValue, then refills the texts. Label 3
    /// reads as coding words in ClassroomQuestion mode and as steps otherwise. slideText is not
    /// refreshed here, so it keeps the old language until the slider value changes again.
    /// </summary>
    private void OnLangChanged() {
        var p_font = LanguageManager.instance.GetFont();
        foreach (var m_label in this.localizedLabels) {
            m_label.font = p_font;
        }
        this.areaValue.font = p_font;

        this.localizedLabels[0].text = LanguageManager.instance.GetWord("RESULT");//result
        this.localizedLabels[1].text = LanguageManager.instance.GetWord("MISSION_COMPLETED");
        this.localizedLabels[2].text = LanguageManager.instance.GetWord("CRYSTAL"); //crystal
        if(GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion) {
            this.localizedLabels[3].text = LanguageManager.instance.GetWord("ARBOARDGAME_COMMANDPANEL_TITLE");//coding words
        } else {
            this.localizedLabels[3].text = LanguageManager.instance.GetWord("STEPS");//steps
        }
        
        this.localizedLabels[4].text = LanguageManager.instance.GetWord("COMMENT_ON_DIFFICULTY");//difficulty

        this.difficultyTextEasy = LanguageManager.instance.GetWord("EASY");
        this.difficultyTextNormal = LanguageManager.instance.GetWord("NORMAL");
        this.difficultyTextHard = LanguageManager.instance.GetWord("HARD");
    }

    /// <summary>
    /// For MERS, the next question is worked out before CheckNextLevelButton runs, because that
    /// check reads isLastQuestion_MERS. The stage details come from the chosen level and chapter.
    /// ResetResultPanel runs last, so the panel is always reset.
    /// </summary>
    public void InitResultPanel() {
        if(GameConfig.GameMode == GameConfigEnum.GameMode.MERS) {
            this.SetNextQuestionInfo_MERS();
        }
        this.currentStageDetail = AccountManager.instance.GetLevelManager_LC().GetStageDetails(
            AccountManager.Instance.ChosenLevelId,
            AccountManager.Instance.ChosenChapterId);

        this.CheckNextLevelButton();
        this.ResetResultPanel();
    }

    private void HideResultPanelParent() {
        this.resultPanel.SetActive(false);
    }

    /// <summary>
    /// Hides the three reveal groups so the coroutines can show them again. SetDifficulty(0) goes
    /// through SetSlideText, so every reset also writes a difficulty-click log and sets the text to
    /// "?".
    /// </summary>
    public void ResetResultPanel() {
        this.ResetStarsCount();
        this.SetDifficulty(0);
        this.starParent.SetActive(false);
        this.crystalsAndSteps.SetActive(false);
        this.difficulty.SetActive(false);
        this.pointerLight.SetActive(false);
    }

    /// <summary>
    /// Playing with layer -1 and normalized time 0 restarts the opening animation from its start on
    /// every call. ClassroomQuestion uses the lesson coroutine, which never shows the difficulty
    /// row.
    /// </summary>
    public void OpenResultPanel() {
        MicroBehaviourManager.instance.AddViewResultPanelLog(
                AccountManager.instance.ChosenLevelId,
                AccountManager.instance.ChosenLevelName,
                AccountManager.instance.ChosenChapterId,
                AccountManager.instance.ChosenChapterName,
                AccountManager.instance.ChosenStageId,
                AccountManager.instance.ChosenStageName);
        this.resultPanel.SetActive(true);
        this.playResultPanelAnimator.Play("ResultPanel_On", -1, 0);

        if(GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion) {
            StartCoroutine(this.ContinuePanelAnimationsLesson());
        } else {
            StartCoroutine(this.ContinuePanelAnimations());
        }
    }

    /// <summary>
    /// Starts as an empty instance rather than null; OnClickNextButton uses it only once its order
    /// has been set.
    /// </summary>
    private QuestionInLCStageDetails nextLevelQuestionInStageDetail = new QuestionInLCStageDetails();
    private LCStageDetails currentStageDetail;
    public void SetStageMapDetailPanel(QuestionInLCStageDetails questionInStageDetail) {
        nextLevelQuestionInStageDetail = questionInStageDetail;
        print("nextLevelQuestionInStageDetail :: " + nextLevelQuestionInStageDetail);
    }

    /// <summary>
    /// Classroom always hides the next button, and MERS shows it unless the question is the last
    /// one. Other modes only ever hide it, on the last question, and never show it again.
    /// </summary>
    public void CheckNextLevelButton() {
        if(GameConfig.GameMode == GameConfigEnum.GameMode.Classroom) {
            this.nextLevelButton.gameObject.SetActive(false);
        } else if(GameConfig.GameMode == GameConfigEnum.GameMode.MERS) {
            this.nextLevelButton.gameObject.SetActive(!this.isLastQuestion_MERS);
        } else {
            if(currentStageDetail == null) {
                return;
            }
            bool isLastQuestion = currentStageDetail.GetIsLastQuestion(AccountManager.instance.ChosenStageId);
            if(isLastQuestion) {
                this.nextLevelButton.gameObject.SetActive(false);
            }
        }
    }


    public void SetAreaValue(string areaValueParam) {
        areaValue.text = areaValueParam;
    }

    /// <summary>
    /// Reveal timing: the stars appear after 0.45 s, crystals and steps 1.0 s later, and the
    /// pointer light 0.5 s after that, 1.95 s in total. The difficulty row is skipped.
    /// </summary>
    IEnumerator ContinuePanelAnimationsLesson() {
        // 0.45
        yield return new WaitForSeconds(0.45f);
        this.starParent.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        this.crystalsAndSteps.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        this.pointerLight.SetActive(true);
    }

    /// <summary>
    /// Same timing as the lesson version, with the difficulty row added 0.5 s after crystals and
    /// steps. The pointer light comes 0.25 s later, 2.2 s after the start.
    /// </summary>
    IEnumerator ContinuePanelAnimations() {
        // 0.45
        yield return new WaitForSeconds(0.45f);
        this.starParent.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        this.crystalsAndSteps.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        this.difficulty.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        this.pointerLight.SetActive(true);
    }

    public void SetCrystalAndStepsCount(string crystalCount, string stepsCount) {
        crystalText.text = crystalCount;
        stepsCountText.text = stepsCount;
    }

    /// <summary>
    /// Only turns stars on and never off, so call ResetStarsCount first to show a lower count. Zero
    /// or a negative number shows no stars, and a count larger than stars.Length throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void SetStarsCount(int numberOfStars) {
        for (int i = 0; i < numberOfStars; i++) {
            this.stars[i].SetActive(true);
        }
    }

    public void ResetStarsCount() {
        foreach (var star in this.stars) {
            star.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the scrollbar value to four bands, each driving both the animator's Fill integer and
    /// the label. For example, 0.6 is at least 0.50 but below 0.834, so it gives level 2 (normal),
    /// while anything below 0.18 gives 0 ("?").
    /// </summary>
    public void OnDifficultyScrollValueChanged() {
        float valueScrollbar = this.difficultyScrollbar.value;
        if (valueScrollbar >= 0.834f) {
            this.difficultyColorAnimator.SetInteger("Fill", 3);
            this.SetSlideText(3);
        } else if (valueScrollbar >= 0.50f) {
            this.difficultyColorAnimator.SetInteger("Fill", 2);
            this.SetSlideText(2);
        } else if (valueScrollbar >= 0.18f) {
            this.difficultyColorAnimator.SetInteger("Fill", 1);
            this.SetSlideText(1);
        } else {
            this.difficultyColorAnimator.SetInteger("Fill", 0);
            this.SetSlideText(0);
        }
    }

    /// <summary>
    /// Every call writes a difficulty-click log, including the calls made through SetDifficulty
    /// during a reset. Any value that is not 0, 1 or 2 shows the hard text.
    /// </summary>
    public void SetSlideText(int slideValue) {
        MicroBehaviourManager.instance.AddClickResultPanelDifficultyLog(
                AccountManager.instance.ChosenLevelId,
                AccountManager.instance.ChosenLevelName,
                AccountManager.instance.ChosenChapterId,
                AccountManager.instance.ChosenChapterName,
                AccountManager.instance.ChosenStageId,
                AccountManager.instance.ChosenStageName);
        this.savedDifficultyValue = slideValue;
        this.slideText.font = LanguageManager.instance.GetFont();
        if (slideValue == 0) {
            this.slideText.text = "?";
        } else if (slideValue == 1) {
            this.slideText.text = this.difficultyTextEasy;
        } else if (slideValue == 2) {
            this.slideText.text = this.difficultyTextNormal;
        } else {
            this.slideText.text = this.difficultyTextHard;
        }
    }

    /// <summary>
    /// Each level maps to a scrollbar position inside its own band in
    /// OnDifficultyScrollValueChanged, so the level comes back unchanged. For example, 2 becomes
    /// 0.60, which is at least 0.50 and below 0.834, so it maps back to 2. Values outside 0 to 2
    /// are treated as 3.
    /// </summary>
    public void SetDifficulty(int difficultyValue) {
        if (difficultyValue == 0) {
            this.difficultyScrollbar.value = 0.0f;
        } else if (difficultyValue == 1) {
            this.difficultyScrollbar.value = 0.20f;
        } else if (difficultyValue == 2) {
            this.difficultyScrollbar.value = 0.60f;
        } else {
            this.difficultyScrollbar.value = 0.85f;
        }
        this.OnDifficultyScrollValueChanged();
    }

    public void ShowPanelButtons(bool isShow) {
        this.panelButtons.SetActive(isShow);
    }

    /// <summary>
    /// In Classroom mode, the send call depends on the in-game mode, and any other in-game mode
    /// raises exitGameEvent at once. All other game modes log the click and always send the trials
    /// first. The confirm sound plays right away and does not wait for the send to finish.
    /// </summary>
    public void OnClickMainMenuButton() {

        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom) {
            System.Action onLoadSceneAction = () => {
                if(this.exitGameEvent != null) {
                    this.exitGameEvent();
                }
            };
            if(GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer) {
                LCStageResult.instance.SendClassroomCollabEntireTrialsToServer(onLoadSceneAction);
            } else if(GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion) {
                LCStageResult.instance.SendEntireTrialsToServer(false, onLoadSceneAction);
            } else {
                onLoadSceneAction();
            }
        } else {
            PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "result_main_menu");
            MicroBehaviourManager.instance.AddClickResultPanelMainMenuLog(
                AccountManager.instance.ChosenLevelId,
                AccountManager.instance.ChosenLevelName,
                AccountManager.instance.ChosenChapterId,
                AccountManager.instance.ChosenChapterName,
                AccountManager.instance.ChosenStageId,
                AccountManager.instance.ChosenStageName);

            System.Action onLoadSceneAction = () => {
                if(this.exitGameEvent != null) {
                    this.exitGameEvent();
                }
            };
            LCStageResult.instance.SendEntireTrialsToServer(false, onLoadSceneAction);
        }

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// The callback hides the panel before it raises restartQuestionEvent, whose listener only
    /// resets the game systems. LearningCenter sends the full trials and Classroom follows the same
    /// in-game mode split as the main menu button. Every other game mode sends only the difficulty
    /// rating.
    /// </summary>
    public void OnClickRestartButton() {
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "result_reset");
        MicroBehaviourManager.instance.AddClickResultPanelRestartBtnLog(
                AccountManager.instance.ChosenLevelId,
                AccountManager.instance.ChosenLevelName,
                AccountManager.instance.ChosenChapterId,
                AccountManager.instance.ChosenChapterName,
                AccountManager.instance.ChosenStageId,
                AccountManager.instance.ChosenStageName);
        
        System.Action onLoadSceneAction = () => {
            HideResultPanelParent();

            if(this.restartQuestionEvent != null) {
                this.restartQuestionEvent();
            }
        };

        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
            LCStageResult.instance.SendEntireTrialsToServer(false, onLoadSceneAction);
        } else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom) {
            if(GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer) { // 협력형 게임 

            LCStageResult.instance.SendClassroomCollabEntireTrialsToServer(onLoadSceneAction);
            } else if(GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion) { // Interactive Lesson
                LCStageResult.instance.SendEntireTrialsToServer(false, onLoadSceneAction);
            } else {
                onLoadSceneAction();
            }
            
        } else {
            LCStageResult.instance.SendDifficultyToServer(onLoadSceneAction);
        }

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Set by SetNextQuestionInfo_MERS during InitResultPanel and read by CheckNextLevelButton and
    /// OnClickNextButton.
    /// </summary>
    private int nextQuestionId_MERS;
    private int nextQuestionNum_MERS;
    private bool isLastQuestion_MERS;
    public void OnClickNextButton() {
        MicroBehaviourManager.instance.AddClickResultPanelNextBtnLog(
                AccountManager.instance.ChosenLevelId,
                AccountManager.instance.ChosenLevelName,
                AccountManager.instance.ChosenChapterId,
                AccountManager.instance.ChosenChapterName,
                AccountManager.instance.ChosenStageId,
                AccountManager.instance.ChosenStageName);
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "result_next_level");

        // The callback raises the next-level popup flag and clears the saved game JSON before it
        // hides the panel. When a next-question detail with an order was given, it becomes the
        // chosen stage; int.Parse throws if order is not numeric. LearningCenter then raises
        // startNextQuestionEvent. Other modes load StageMap, first switching the chosen stage to
        // the MERS next question unless isLastQuestion_MERS is set.
        System.Action onLoadSceneAction = () => {

            GameDataCtx.showNextLevelPopUp = true;
            LCGameSocket.instance.ResetSavedGameJson();

            HideResultPanelParent();

            if (this.nextLevelQuestionInStageDetail != null && this.nextLevelQuestionInStageDetail.order != null) {
                AccountManager.Instance.ChosenStageId = this.nextLevelQuestionInStageDetail.id;
                AccountManager.Instance.ChosenStageNum = int.Parse(this.nextLevelQuestionInStageDetail.order);
                GameDataCtx.isSinglePlayer = true;
                GameDataCtx.isShowTutorial = this.nextLevelQuestionInStageDetail.showTutorial;
            }

            if(GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
                if(this.startNextQuestionEvent != null) {
                    this.startNextQuestionEvent();
                }
            } else {
                if(!this.isLastQuestion_MERS) {
                    AccountManager.Instance.ChosenStageId = this.nextQuestionId_MERS;
                    AccountManager.Instance.ChosenStageNum = this.nextQuestionNum_MERS;
                }
                
                SceneManager.LoadScene("StageMap");
            }
        };

        // Classroom runs the callback directly without sending anything, and modes other than
        // LearningCenter send only the difficulty rating.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
            LCStageResult.instance.SendEntireTrialsToServer(false, onLoadSceneAction);
        } else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom) {
            onLoadSceneAction();
        } else {
            LCStageResult.instance.SendDifficultyToServer(onLoadSceneAction);
        }

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Both lists end with a comma, so Split leaves an empty last entry, and that empty entry marks
    /// the final question. For example, "11,12," gives ["11","12",""]. For stage 12, the next entry
    /// is empty, so it is the last question; for stage 11, the next id is 12 and its number comes
    /// from the same index in stageNums. If the current id is not found, IndexOf returns -1 and the
    /// first entry is taken as the next question.
    /// </summary>
    private void SetNextQuestionInfo_MERS() {
        // "stageIds": "7747795,7747798,7747801,7747804,7747807,7747810,7747813,7747817,7747820,7747823,",
        // "stageNums": "1,2,3,4,5,6,7,8,9,10,"

        string[] stageIds = GameDataCtx.stageIds.Split(',');
        string[] stageNums = GameDataCtx.stageNums.Split(',');
        int stageIdIndex = Array.IndexOf(stageIds, $"{AccountManager.instance.ChosenStageId}");
        
        if(stageIds.Length <= stageIdIndex + 1 || stageIds[stageIdIndex + 1] == string.Empty) {
            this.isLastQuestion_MERS = true;
        } else {
            this.isLastQuestion_MERS = false;
            this.nextQuestionId_MERS = int.Parse(stageIds[stageIdIndex + 1]);
            this.nextQuestionNum_MERS = int.Parse(stageNums[stageIdIndex + 1]);
        }
    }
}
