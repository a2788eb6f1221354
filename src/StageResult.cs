/*
 * Tracks one stage attempt from start to result. Update runs the play clock while the app has
 * focus, AddStarCollect counts crystals and animates the energy bar, and EndPointReached ends the
 * game when one player (single mode) or every player in the room reaches the end. GameEnd then
 * stops the simulation and, in single mode, may upload the trial before StartEndGameAnimation
 * plays the win sequence and opens the result panel. Trial and difficulty uploads keep their
 * continuation in a field, so a retry popup can re-run the sender until it succeeds. The isGameEnd
 * flag gates most entry points and picks the upload status and difficulty.
 */
using System.Collections;
using System.Collections.Generic;
using Dallatix.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageResult : MonoBehaviour
{

    /// <summary>
    /// Last main-panel answer built by SendCommandsToServer, which also sends it over the socket.
    /// </summary>
    [HideInInspector]
    public string answerJson;

    /// <summary>
    /// Assigned in Awake so other scripts can reach this component; a later Awake replaces it.
    /// </summary>
    public static StageResult instance = null;

    /// <summary>
    /// True while the leave-room panel is up: set by OpenLeaveRoomPanel and UserDisconnected,
    /// cleared by CloseLeaveRoomPanel.
    /// </summary>
    [HideInInspector]
    public bool leaveRoomOpen;

    [SerializeField] public Animator bigCrystalOneAnimator;
    [SerializeField] public Animator bigCrystalTwoAnimator;

    [SerializeField] public Animator winAnimationLevelOneEffect;
    [SerializeField] public Animator winAnimationLevelTwoEffect;

    [SerializeField] public Animator perspectiveCameraAnimator;

    [SerializeField] public GameObject UICanvas;

    [SerializeField] public GameObject energyBarBase;
    [SerializeField] public Image energyBar;
    [SerializeField] public Text energyBarPercentageText;


    /// <summary>
    /// Denominator for the energy bar and every "collected/total" text. SetTotalNumberOfGoodCrystal
    /// adds to it rather than replacing it, and InitStageResult does not reset it.
    /// </summary>
    [HideInInspector]
    public int totalStarsInMap;
    /// <summary>
    /// Crystals collected in the current attempt; cleared by InitStageResult and
    /// RestartStarCollect.
    /// </summary>
    private int totalStars;

    /// <summary>
    /// Players currently on the end point; in multiplayer the game ends when it equals the room's
    /// user count.
    /// </summary>
    private int playerReachEndPoint;
    /// <summary>
    /// Set once by EndPointReached. It blocks repeat end handling, leave and restart, and decides
    /// between "complete" and "incomplete" and between a real or "unknown" difficulty in uploads.
    /// </summary>
    private bool isGameEnd;

    [SerializeField] public StageMapManager stageMapManager;
    [SerializeField] public MultiplayerManager multiplayerManager;
    [SerializeField] public ARModeManager arModeManager;

    [SerializeField] public PlayerController[] playerControllers;


    [SerializeField] public ResultPanel resultPanel;
    [SerializeField] public GameObject resultPanelParent;
    [SerializeField] public GameObject[] resultPanels;

    [SerializeField] public GameObject collaborationEndButton;

    [SerializeField] public GameObject[] starsInResultPanel;

    [SerializeField] public GameObject leaveRoomPanel;
    [SerializeField] public Text leaveRoomText;

    [SerializeField] public Text stageNumber;

    [SerializeField] public GameObject resumeButton;
    [SerializeField] public GameObject stopButton;

    [SerializeField] public GameObject rocketUsingAnimation;

    /// <summary>
    /// Seconds of play accumulated in Update, reported in milliseconds.
    /// </summary>
    private float timeSpent;
    /// <summary>
    /// isPaused mirrors lost application focus; continueRunningTime is cleared in GameEnd, which
    /// freezes the clock for the rest of the attempt.
    /// </summary>
    private bool isPaused = false, continueRunningTime = true;

    [SerializeField] public Button nextLevelButton;

    /// <summary>
    /// Holds only the latest count passed to SetTotalNumberOfGoodCrystal; totalStarsInMap keeps the
    /// running sum.
    /// </summary>
    private int totalNumberOfGoodCrystal;

    [HideInInspector]
    public int goodCrystalInBox;

    #region Teacher Assign Question
    /// <summary>
    /// Wrapper for JsonUtility. The server reply must be an object with a "result" array, because
    /// JsonUtility cannot parse a bare top-level array.
    /// </summary>
    [System.Serializable]
    public class TeacherQuestionResult
    {
        public List<TeacherQuestionsJSON> result;
    }
    /// <summary>
    /// One assigned question. Field names must match the JSON keys exactly for JsonUtility to fill
    /// them. is_overed == 1 marks a question to skip, and is_auto_start == 1 starts the game at
    /// once.
    /// </summary>
    [System.Serializable]
    public class TeacherQuestionsJSON
    {
        public int group_id;
        public string group_unique_id;
        public string status;
        public int is_auto_start;
        public int question_id;
        public int order;
        public string filename_ref;
        public int is_overed;
    }
    #endregion

    #region Send Entire Trial
    /// <summary>
    /// Seconds to wait before the loading canvas appears during a delayed trial upload; an answer
    /// that arrives sooner never shows it. Also the delay before the multiplayer end animation.
    /// </summary>
    private const float SendEntireTrialsToleratePeriod = 0.75f;
    /// <summary>
    /// Maps isGameEnd to the status string sent with each trial.
    /// </summary>
    private readonly Dictionary<bool, string> sendEntireTrialsStatusDict = new Dictionary<bool, string>
    {
        { true, "complete" },
        { false, "incomplete" }
    };
    #endregion

    #region Send Difficulty
    /// <summary>
    /// Difficulty values sent to the server. "unknown" covers unfinished games and any panel index
    /// other than 1 to 3.
    /// </summary>
    private const string DifficultyString_Unknown = "unknown";
    private const string DifficultyString_Easy = "easy";
    private const string DifficultyString_Normal = "normal";
    private const string DifficultyString_Hard = "hard";

    /// <summary>
    /// Chooses whether SendEntireTrialsToServerRecursive delays the loading canvas. It is set on
    /// each call and cleared after a failed send, so retries show the canvas immediately.
    /// </summary>
    private bool isDelayLoadingCanvas;
    /// <summary>
    /// Continuations are kept in fields because the retry popup calls the recursive senders with no
    /// arguments, and they must still finish with the caller's action.
    /// </summary>
    private System.Action sendEntireTrialsFinishedAction;
    private System.Action sendDifficultyFinishedAction;

    #endregion

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Losing focus pauses the play clock and regaining focus resumes it.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        isPaused = !hasFocus;
    }

    /// <summary>
    /// Adds frame time only while focused and before GameEnd; for example, 90 frames of about
    /// 0.0167 s add about 1.5 s.
    /// </summary>
    void Update()
    {
        if (isPaused == false && continueRunningTime)
            timeSpent += Time.deltaTime;
    }

    // Use this for initialization
    void Start()
    {
        InitStageResult();
    }

    /// <summary>
    /// Resets the per-attempt counters, the clock and the energy bar, labels the result panel with
    /// the mission number, and hides the end panel that does not fit the player mode.
    /// </summary>
    public void InitStageResult()
    {

        isGameEnd = false;

        timeSpent = 0;

        continueRunningTime = true;

        playerReachEndPoint = 0;

        goodCrystalInBox = 0;

        totalStars = 0;

        energyBar.fillAmount = 0.0f;

        energyBarPercentageText.text = "0/" + totalStarsInMap;

        resultPanel.SetAreaValue(LanguageManager.instance.GetWord("MISSION") + " " + AccountManager.instance.ChosenStageNum);

        SetCorrectEndPanel();
    }


    public bool GetIsGameEnd()
    {
        return isGameEnd;
    }

    public int GetTotalStars()
    {
        return totalStars;
    }

    /// <summary>
    /// Converts seconds to whole milliseconds by truncation; 12.3456 s gives 12345.
    /// </summary>
    public int GetTimeSpent()
    {
        return (int)(timeSpent * 1000);
    }

    /// <summary>
    /// Returns 0 until the game has ended. After that, StarConditionManager rates the run from the
    /// step count, crystals collected, loop and if usage, and the function-one and function-two
    /// counts.
    /// </summary>
    public int GetResultStarCount()
    {
        int result = 0;

        //for testing
        print("isGameEnd :: " + isGameEnd);

        if (!isGameEnd)
        {
            return result = 0;
        }
        else
        {

            Dictionary<CommandManager.LoopTypeEnum, StarConditionManager.LoopConditionJson> dictGetLoopCondcount = CommandManager.instance.GetLoopConditionList();
            Dictionary<CommandManager.IfTypeEnum, StarConditionManager.IfConditionJson> dictGetIfCondcount = CommandManager.instance.GetIfConditionList();
            int countFunc_01 = CommandManager.instance.GetFunctionOneCount();
            int countFunc_02 = CommandManager.instance.GetFunctionTwoCount();
            result = StarConditionManager.instance.CheckResultStarCondition(
                CommandManager.instance.entireListCommandCount,
                this.totalStars,
                dictGetLoopCondcount,
                dictGetIfCondcount,
                countFunc_01,
                countFunc_02
                );

            return result;
        }
    }

    /// <summary>
    /// Index 0 is the single-player panel and index 1 the multiplayer one. Single mode only hides
    /// panel 1 and leaves panel 0 as it is.
    /// </summary>
    public void SetCorrectEndPanel()
    {

        if (GameDataCtx.isSinglePlayer)
        {
            resultPanels[1].SetActive(false);
        }
        else
        {
            resultPanels[0].SetActive(false);
            resultPanels[1].SetActive(true);
        }

    }

    /// <summary>
    /// Fills the single-player panel with "collected/total" crystals, the step count and the star
    /// rating; before isGameEnd is set the rating shows 0.
    /// </summary>
    public void SetSinglePlayerPanel()
    {

        string layerStars = totalStars + "/" + totalStarsInMap;
        string steps = CommandManager.instance.entireListCommandCount + "";

        resultPanel.SetCrystalAndStepsCount(layerStars, steps);
        resultPanel.SetStarsCount(GetResultStarCount());

    }

    /// <summary>
    /// Adds the count to the running total; for example, calls with 3 and then 2 give 5. A total of
    /// zero hides the energy bar, and any other total resets its text to "0/total".
    /// </summary>
    public void SetTotalNumberOfGoodCrystal(int goodCrystalCount)
    {
        totalNumberOfGoodCrystal = goodCrystalCount;
        totalStarsInMap += totalNumberOfGoodCrystal;

        if (totalStarsInMap == 0)
        {
            energyBarBase.SetActive(false);
        }
        else
        {
            energyBarPercentageText.text = "0/" + totalStarsInMap;
        }
    }

    /// <summary>
    /// Does nothing after the game ends; otherwise it pauses running commands, shows the panel and
    /// logs a Pause action.
    /// </summary>
    public void OpenLeaveRoomPanel()
    {
        if (GetIsGameEnd())
            return;


        CommandManager.instance.StopCommandPauseButton();

        leaveRoomOpen = true;
        leaveRoomPanel.SetActive(true);

        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Pause);
    }

    /// <summary>
    /// Logs the resume touch, hides the panel and re-enables the AR-mode UI controls.
    /// </summary>
    public void CloseLeaveRoomPanel()
    {
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "resume_game");

        leaveRoomOpen = false;
        leaveRoomPanel.SetActive(false);
        arModeManager.SetARModeUIComponentInteractable(true);

        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.Resume);
    }

    /// <summary>
    /// Multiplayer only, and only before the game ends. It forces the leave panel open with a
    /// disconnect message and hides the resume, try-again and waiting UI.
    /// </summary>
    public void UserDisconnected()
    {
        if (GameDataCtx.isSinglePlayer)
            return;

        if (!isGameEnd)
        {
            leaveRoomOpen = true;

            CommandManager.instance.tryAgainButton.SetActive(false);
            CommandManager.instance.waitingPanel.SetActive(false);
            leaveRoomPanel.SetActive(true);

            leaveRoomText.text = "A user disconnected..";
            resumeButton.SetActive(false);
        }
    }

    /// <summary>
    /// Called each time a player steps onto the end point.
    /// </summary>
    public void EndPointReached()
    {

        // Arrivals after the end are ignored, so GameEnd is scheduled only once.
        if (isGameEnd)
            return;

        playerReachEndPoint++;

        print("reach end point::" + playerReachEndPoint);

        // In single mode the first arrival ends the game, and the current commands are saved to
        // the trial list first.
        if (GameDataCtx.isSinglePlayer == true)
        {
            isGameEnd = true;

            Singleton<AudioManager>.instance.PlayWinningAnimation();

            CommandManager.instance.SaveCommandToList();

            // GameEnd is invoked by name half a second after the winning audio starts, so its name
            // must not change.
            Invoke("GameEnd", 0.5f);
        }
        else
        {
            int playerCount = Singleton<GameSocket>.instance.GetUserInRoomCount();

            // Ends only when every user in the room is on the end point; with 3 users, the third
            // arrival triggers GameEnd. Players who left through EndPointLeave are no longer
            // counted.
            if (playerReachEndPoint == playerCount)
            {
                Singleton<AudioManager>.instance.PlayWinningAnimation();

                isGameEnd = true;

                Invoke("GameEnd", 0.5f);
            }
        }
    }

    /// <summary>
    /// Undoes one arrival. The count is clamped at zero, so extra leaves cannot hold the count
    /// below a later full room.
    /// </summary>
    public void EndPointLeave()
    {
        playerReachEndPoint--;

        print("leave end point::" + playerReachEndPoint);

        if (playerReachEndPoint < 0)
            playerReachEndPoint = 0;
    }

    /// <summary>
    /// Counts one crystal and starts a coroutine that animates the bar to the new ratio.
    /// </summary>
    public void AddStarCollect()
    {
        totalStars++;

        StartCoroutine(addEnergyBarValue());
    }

    /// <summary>
    /// Raises the fill by 0.05 per frame from its current value up to totalStars/totalStarsInMap;
    /// going from 1 to 2 of 5 crystals moves it from 0.2 toward 0.4 in about four frames. The text
    /// updates only after the loop finishes.
    /// </summary>
    IEnumerator addEnergyBarValue()
    {
        float oldAmount = energyBar.fillAmount;

        float energyBarAmount = totalStars / (float)totalStarsInMap;

        print("totalStars :: " + totalStars + "   totalStarsInMap :: " + totalStarsInMap);

        while (oldAmount < energyBarAmount)
        {
            oldAmount += 0.05f;
            yield return null;
            energyBar.fillAmount = oldAmount;
        }

        energyBarPercentageText.text = totalStars + "/" + totalStarsInMap;
    }

    /// <summary>
    /// Stops every coroutine on this component, not just the bar fill, including a pending delayed
    /// loading canvas.
    /// </summary>
    public void StopEnergyFill()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Clears collected crystals and end-point arrivals for a new run, without touching the clock
    /// or isGameEnd.
    /// </summary>
    public void RestartStarCollect()
    {
        totalStars = 0;
        playerReachEndPoint = 0;

        energyBar.fillAmount = 0.0f;

        energyBarPercentageText.text = "0/" + totalStarsInMap;
    }

    /// <summary>
    /// Logs the win and stops the clock, then stops the simulation with a winning stop in single
    /// mode or a plain stop in multiplayer, and makes the players rejoice.
    /// </summary>
    public void GameEnd()
    {
        MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus.WinGame);

        continueRunningTime = false;

        if (GameDataCtx.isSinglePlayer)
        {
            CommandManager.instance.WinAndStopSimulation();
        }
        else
        {
            CommandManager.instance.StopRunningSimulation(false);
        }

        PlayerRejoice();

        // In single mode, Learning Center goes straight to GetNextStageInfo. Other modes first
        // upload the trial with a delayed canvas and reach GetNextStageInfo only after success.
        if (GameDataCtx.isSinglePlayer)
        {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
            {
                GetNextStageInfo();
            }
            else
            {
                SendEntireTrialsToServer(true, GetNextStageInfo);
            }
        }
        else
        {
            // Multiplayer sends no trial here and starts the end animation after the tolerate
            // period.
            Invoke("StartEndGameAnimation", SendEntireTrialsToleratePeriod);
        }
    }


    /// <summary>
    /// Fetches the room's assigned questions and walks them in order. Only the first unfinished one
    /// is sent to the web portal, and it either loads a single game (is_auto_start 1) or waits.
    /// Errors are ignored.
    /// </summary>
    public void GetTeacherAssignedQuestions()
    {

        System.Action<string> SuccessResponse = delegate (string serverResponseCode)
        {
            TeacherQuestionResult jsonResult = JsonUtility.FromJson<TeacherQuestionResult>(serverResponseCode);

            // 2 means no unfinished question was found, 1 means one was auto-started, and 0 means
            // it waits for the teacher.
            int isChooseOne = 2;
            string groupUniqueId = string.Empty;

            foreach (TeacherQuestionsJSON question in jsonResult.result)
            {
                print("question id:: " + question.group_unique_id);
                print("question filename_ref:: " + question.filename_ref);
                print("question is_overed:: " + question.is_overed);

                // Overwritten for every question visited, finished ones included, so when all are
                // finished it holds the last question's id.
                AccountManager.instance.ChosenStageId = question.question_id;
                groupUniqueId = question.group_unique_id;

                if (question.is_overed == 1)
                    continue;

                Singleton<GameSocket>.instance.UpdateWebPortalQuestion(question.group_unique_id);


                if (question.is_auto_start == 1)
                {
                    isChooseOne = 1;
                    GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
                }
                else
                {
                    isChooseOne = 0;
                    print("wait for teacher to start, pop new panel");
                }

                // Stops at the first unfinished question.
                break;

            }

            // When every question is finished, the last group id seen is reported and the end
            // controls are shown.
            if (isChooseOne == 2)
            {
                Singleton<GameSocket>.instance.UpdateWebPortalQuestion(groupUniqueId);
                collaborationEndButton.SetActive(true);
                resultPanel.ShowPanelButtons(true);
            }
        };

        System.Action<AccountManager.ErrorType> ErrorResponse = delegate (AccountManager.ErrorType errorType)
        {
        };


        Singleton<AccountManager>.Instance.GetTeacherAssignedQuestions(Singleton<AccountManager>.instance.RoomId,
            SuccessResponse, ErrorResponse
            );

    }

    /// <summary>
    /// Stores the canvas mode and continuation for the retry path. After a completed Learning
    /// Center game, it first records the trial's maximum star count for the chosen question, then
    /// starts the upload.
    /// </summary>
    public void SendEntireTrialsToServer(bool isDelayLoadingCanvas, System.Action onFinished = null)
    {
        this.isDelayLoadingCanvas = isDelayLoadingCanvas;
        this.sendEntireTrialsFinishedAction = onFinished;

        if (isGameEnd && GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            int stars = CommandManager.instance.GetEntireGameResult().GetMaxStarCollected();
            AccountManager.Instance.GetLevelManager_LC().UpdateQuestionStatusAfterCompletedQuestion(AccountManager.Instance.ChosenLevelId, AccountManager.Instance.ChosenChapterId, AccountManager.Instance.ChosenStageId, stars, AccountManager.Instance.LCSelectedProgramType);
        }

        SendEntireTrialsToServerRecursive();
    }

    /// <summary>
    /// Builds and sends one trial from the current game result. The retry popup calls it again, so
    /// each attempt rebuilds the trial with a fresh timestamp.
    /// </summary>
    private void SendEntireTrialsToServerRecursive()
    {
        CommandManager.ResultTrialsJSON entireGameResult = CommandManager.instance.GetEntireGameResult();
        string logResult = JsonUtility.ToJson(entireGameResult);
        // A local variable, so each attempt's callbacks cancel only their own delayed canvas.
        Coroutine delayLoadingCanvasCoroutine = null;
        // Shows the canvas at once when not delaying; otherwise it appears only if the server has
        // not answered within SendEntireTrialsToleratePeriod.
        if (!isDelayLoadingCanvas)
        {
            GameUtil.Instance.ShowLoadingCanvas();
        }
        else
        {
            delayLoadingCanvasCoroutine = StartCoroutine(ShowDelayLoadingCanvasForSendEntireTrials());
        }
        // An unfinished game sends "incomplete" with "unknown" difficulty.
        string selectedDifficultyString = GetSelectedDifficultyString(isGameEnd);
        string status = sendEntireTrialsStatusDict[isGameEnd];
        EntireTrial entireTrial = new EntireTrial(
                AccountManager.Instance.UserId,
                AccountManager.instance.ChosenStageId.ToString(),
                status,
                logResult,
                selectedDifficultyString,
                GameUtil.ConvertDateTimeToTimestampLong(System.DateTime.Now)
            );

        // On success, cancels the pending canvas, hides it and runs the caller's continuation.
        System.Action SuccessResponse = delegate ()
        {
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }
            GameUtil.Instance.HideLoadingCanvas();
            if (sendEntireTrialsFinishedAction != null)
            {
                sendEntireTrialsFinishedAction();
            }
        };


        System.Action<AccountManager.ErrorType> ErrorResponse = delegate (AccountManager.ErrorType errorType)
        {
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }
            GameUtil.Instance.HideLoadingCanvas();
            // The None and OtherDeviceLoggedIn errors stop here with no retry and no continuation.
            if (errorType != AccountManager.ErrorType.None && errorType != AccountManager.ErrorType.OtherDeviceLoggedIn)
            {
                //Error when send entire trial to server
                isDelayLoadingCanvas = false;

                // Learning Center queues the trial with APICallHandler and continues. Other modes
                // wait on a retry popup that re-runs this method, now with the canvas shown at
                // once.
                if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
                {
                    APICallHandler.Instance.AddEntireTrialLog(entireTrial);
                    if (sendEntireTrialsFinishedAction != null)
                    {
                        sendEntireTrialsFinishedAction();
                    }
                }
                else
                {
                    ShowNetworkErrorPopup(SendEntireTrialsToServerRecursive);
                }
            }
        };

        AccountManager.Instance.SendResultToServer(
                    entireTrial,
                    SuccessResponse,
                    ErrorResponse
                );
    }

    /// <summary>
    /// In Learning Center mode, passes the chapter's question after the current one, if there is
    /// one, to the result panel. Every mode then hides the loading UI and starts the end animation.
    /// </summary>
    private void GetNextStageInfo()
    {
        System.Action InvokeAction = delegate ()
        {
            // Cancels any Invoke of ShowLoadingScreen pending on this component before hiding the
            // loading canvas.
            CancelInvoke("ShowLoadingScreen");
            GameUtil.instance.HideLoadingCanvas();
            print("finish getting next stage info");
            StartEndGameAnimation();
        };

        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            LCStageDetails currentChapterStageDetail = AccountManager.instance.GetLevelManager_LC().GetStageDetails(AccountManager.Instance.ChosenLevelId, AccountManager.Instance.ChosenChapterId);
            if (currentChapterStageDetail != null)
            {
                QuestionInLCStageDetails nextStageDetails = currentChapterStageDetail.GetNextQuestionByCurrentId(AccountManager.instance.ChosenStageId);
                if (nextStageDetails != null)
                {
                    resultPanel.SetStageMapDetailPanel(nextStageDetails);
                }
            }
            InvokeAction();
        }
        else
        {
            InvokeAction();
        }
    }

    /// <summary>
    /// Started by the delayed-canvas path and stopped by the upload callbacks when the answer
    /// arrives first.
    /// </summary>
    private System.Collections.IEnumerator ShowDelayLoadingCanvasForSendEntireTrials()
    {
        yield return new WaitForSeconds(SendEntireTrialsToleratePeriod);
        GameUtil.Instance.ShowLoadingCanvas();
    }

    /// <summary>
    /// Serializes the main panel into answerJson and sends it with the stage id and the elapsed
    /// milliseconds, converted as in GetTimeSpent.
    /// </summary>
    public void SendCommandsToServer()
    {
        answerJson = CommandManager.instance.GetAnswerJSON(CommandManager.Panel.MainPanel);

        print("answerjson:::" + answerJson);

        //send to web portal
        Singleton<GameSocket>.instance.SendCommandToServer(AccountManager.instance.ChosenStageId, (int)(timeSpent * 1000), answerJson);
    }



    /// <summary>
    /// Hides the game UI. In single mode it plays the win camera plus the planet and big-crystal
    /// animations of level key 1, or of the second set for any other key. The rocket effect shows
    /// in both modes.
    /// </summary>
    public void StartEndGameAnimation()
    {
        HideUICanvas();

        if (GameDataCtx.isSinglePlayer)
        {
            
            perspectiveCameraAnimator.enabled = true;
            perspectiveCameraAnimator.Play("Win_Camera_1", -1, 0f);
            
            if (AccountManager.instance.ChosenLevelKey == 1)
            {
                winAnimationLevelOneEffect.Play("ClearPlanet_1", -1, 0f);
                bigCrystalOneAnimator.Play("BigCrystal_WInGame", -1, 0f);
            }
            else
            {
                winAnimationLevelTwoEffect.Play("ClearPlanet_1", -1, 0f);
                bigCrystalTwoAnimator.Play("BigCrystal_WInGame2", -1, 0f);
            }
        }

        rocketUsingAnimation.SetActive(true);

        // Result panel buttons are hidden whenever RoomId is not the literal text "null"; in the
        // code shown, only GetTeacherAssignedQuestions shows them again.
        if (!AccountManager.instance.RoomId.Equals("null"))
            resultPanel.ShowPanelButtons(false);

        // ShowResultPanelInvoke is called by name, after 5 s in single mode or 1 s in multiplayer,
        // so its name must not change.
        if (GameDataCtx.isSinglePlayer)
        {
            Invoke("ShowResultPanelInvoke", 5f);
        }
        else
        {
            Invoke("ShowResultPanelInvoke", 1f);

        }

    }

    public void PlayerRejoice()
    {
        foreach (PlayerController player in playerControllers)
        {
            player.PlayAnimationByIdx(5);
        }
    }

    public void HideUICanvas()
    {
        UICanvas.SetActive(false);
    }

    /// <summary>
    /// Parameterless wrapper so Invoke can call ShowResultPanel with a success flag of true.
    /// </summary>
    void ShowResultPanelInvoke()
    {
        ShowResultPanel(true);
    }

    /// <summary>
    /// Multiplayer shows the shared result parent and, on success, reports the completed simulation
    /// to the socket. Single mode fills and opens the single-player panel, whose star rating needs
    /// isGameEnd.
    /// </summary>
    public void ShowResultPanel(bool isSendSimulationSuccess)
    {
        print("AccountManager.instance.RoomId ::" + AccountManager.instance.RoomId);

        if (GameDataCtx.isSinglePlayer == false)
        {
            resultPanelParent.SetActive(true);

            if (isSendSimulationSuccess)
            {
                Singleton<GameSocket>.instance.CompleteSimulationSuccess();
            }


        }
        else
        {
            SetSinglePlayerPanel();

            resultPanel.OpenResultPanel();

        }
    }

    /// <summary>
    /// After 1.25 s, reveals stars half a second apart. The first always shows; a map with no
    /// crystals shows all three; the second needs any crystal, the third all of them. For example,
    /// 3 of 5 shows two stars and 5 of 5 shows three.
    /// </summary>
    IEnumerator ShowStarInPanel()
    {


        yield return new WaitForSeconds(1.25f);

        starsInResultPanel[0].SetActive(true);

        if (totalStarsInMap == 0)
        {
            yield return new WaitForSeconds(0.5f);

            starsInResultPanel[1].SetActive(true);

            yield return new WaitForSeconds(0.5f);

            starsInResultPanel[2].SetActive(true);
        }


        if (totalStars > 0)
        {
            yield return new WaitForSeconds(0.5f);

            starsInResultPanel[1].SetActive(true);
        }

        if (totalStars > 0 && totalStars == totalStarsInMap)
        {
            yield return new WaitForSeconds(0.5f);

            starsInResultPanel[2].SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing after the game ends. It stops and clears the simulation, restores the UI and
    /// map, re-adds the preset commands, returns players to idle and hides the result stars.
    /// </summary>
    public void RestartButton()
    {
        if (GetIsGameEnd())
            return;

        CommandManager.instance.StopRunningSimulation(true);
        CommandManager.instance.RemoveAllCommandsFromMain();

        CommandManager.instance.ShowMainPanel();

        resultPanelParent.SetActive(false);

        UICanvas.SetActive(true);

        rocketUsingAnimation.SetActive(false);

        stageMapManager.mapTilesParent.SetActive(true);

        stageMapManager.ShowAndAddPresetCommands();

        stopButton.SetActive(false);

        // Single mode resets only the first controller; multiplayer resets them all.
        if (GameDataCtx.isSinglePlayer == true)
        {
            playerControllers[0].gameObject.SetActive(true);

            playerControllers[0].PlayAnimationByIdx(0);
        }
        else
        {
            foreach (PlayerController player in playerControllers)
            {
                player.gameObject.SetActive(true);

                player.PlayAnimationByIdx(0);
            }
        }

        starsInResultPanel[0].SetActive(false);
        starsInResultPanel[1].SetActive(false);
        starsInResultPanel[2].SetActive(false);

        // On two specific tutorial stages, a reset while the tutorial reports state 2 calls
        // UpdateTutorialState.
        if (GameDataCtx.isShowTutorial)
        {

            if (AccountManager.instance.ChosenLevelKey == 1 && AccountManager.instance.ChosenStageId == 87)
            {
                int tutorialState = InGameTutorial.instance.GetLevelOneStageThreeState();

                print("tutorialState :: " + tutorialState);
                if (tutorialState == 2)
                {
                    InGameTutorial.instance.UpdateTutorialState();
                }
            }


            if (AccountManager.instance.ChosenLevelKey == 2 && AccountManager.instance.ChosenStageId == 157)
            {
                int tutorialState = InGameTutorial.instance.GetLevelOneStageThreeState();

                if (tutorialState == 2)
                {
                    InGameTutorial.instance.UpdateTutorialState();
                }
            }
        }

        arModeManager.SetARModeUIComponentInteractable(true);

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "reset_button");
        Singleton<MicroBehaviourManager>.instance.AddResetPanelLog(
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
                CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo)
            );

    }

    /// <summary>
    /// Logs the leave, saves the commands and uploads the trial with an immediate canvas.
    /// BackToMainMenu runs only after success or, in Learning Center, after the trial is queued.
    /// </summary>
    public void LeaveGameButton()
    {
        MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus.LeaveGame);

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "leave_game");
        CommandManager.instance.SaveCommandToList();

        SendEntireTrialsToServer(
                    false,
                    BackToMainMenu
                );
    }

    /// <summary>
    /// Tears down the result UI and map base, shows the loading screen, and turns off the Vuforia
    /// camera in AR mode without ARKit support. It then clears the saved game and loads the scene
    /// for the mode; multiplayer MERS leaves the room first.
    /// </summary>
    public void BackToMainMenu()
    {
        resultPanelParent.SetActive(false);
        rocketUsingAnimation.SetActive(false);

        Singleton<AccountManager>.instance.DisconnectedStatus = 0;

        stageMapManager.ActiveBase(false);

        GeneralLoadingScreen.instance.ShowLoadingScreen();

        if (!GameUtil.IsSupportedARKit() && arModeManager.GetIsARMode())
            arModeManager.vuforiaCam.gameObject.SetActive(false);

        Singleton<GameSocket>.instance.ResetSavedGameJson();

        if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            if (!GameDataCtx.isSinglePlayer)
            {
                Singleton<GameSocket>.instance.LeaveRoom();
                SceneManager.LoadScene("LevelMap");
            }
            else
            {
                SceneManager.LoadScene("StageMap");
            }
        }
        else
        {
            SceneManager.LoadScene("LearningCenterLevel");
        }
    }

    /// <summary>
    /// Returns "unknown" for an unfinished game. Otherwise it maps panel index 1, 2 and 3 to easy,
    /// normal and hard, and any other value, 0 included, to "unknown".
    /// </summary>
    private string GetSelectedDifficultyString(bool isGameCompleted)
    {
        if (!isGameCompleted)
        {
            return DifficultyString_Unknown;
        }
        int difficultyIndex = resultPanel.GetDifficultyValue();
        string difficultyString;
        switch (difficultyIndex)
        {
            case 1:
                {
                    difficultyString = DifficultyString_Easy;
                    break;
                }
            case 2:
                {
                    difficultyString = DifficultyString_Normal;
                    break;
                }
            case 3:
                {
                    difficultyString = DifficultyString_Hard;
                    break;
                }
            case 0:
                {
                    difficultyString = DifficultyString_Unknown;
                    break;
                }
            default:
                {
                    difficultyString = DifficultyString_Unknown;
                    break;
                }
        }
        return difficultyString;
    }

    /// <summary>
    /// Stores the continuation and sends. Unlike the trial upload, the loading canvas always shows
    /// at once.
    /// </summary>
    public void SendDifficultyToServer(System.Action onFinished = null)
    {
        sendDifficultyFinishedAction = onFinished;
        SendDifficultyToServerRecursive();
    }

    /// <summary>
    /// Sends the difficulty for ResultId on every attempt. Success hides the canvas and runs the
    /// continuation, None and OtherDeviceLoggedIn stop silently, and any other error shows the
    /// retry popup.
    /// </summary>
    private void SendDifficultyToServerRecursive()
    {
        string difficultyString = GetSelectedDifficultyString(isGameEnd);
        GameUtil.Instance.ShowLoadingCanvas();

        System.Action SuccessResponse = delegate ()
        {
            GameUtil.Instance.HideLoadingCanvas();
            if (sendDifficultyFinishedAction != null)
            {
                sendDifficultyFinishedAction();
            }
        };

        //Logic if Fail
        System.Action<AccountManager.ErrorType> ErrorResponse = delegate (AccountManager.ErrorType errorType)
        {
            GameUtil.Instance.HideLoadingCanvas();
            if (errorType != AccountManager.ErrorType.None && errorType != AccountManager.ErrorType.OtherDeviceLoggedIn)
            {
                ShowNetworkErrorPopup(SendDifficultyToServerRecursive);
            }
        };


        Singleton<AccountManager>.Instance.SendDifficultyToServer(
                AccountManager.instance.ResultId,
                difficultyString,
                SuccessResponse,
                ErrorResponse
            );
    }


    /// <summary>
    /// Builds a one-button alert with the keys TRY_AGAIN and SERVER_CONNECTION_FAILED. The button
    /// runs retryAction, which re-enters a recursive sender, so the loop repeats until success or
    /// an ignored error type.
    /// </summary>
    private void ShowNetworkErrorPopup(System.Action retryAction)
    {
        List<Dallatix.UI.AlertPopup.AlertPopupButtonDetails> popupButtons = new List<Dallatix.UI.AlertPopup.AlertPopupButtonDetails>();
        var button = new Dallatix.UI.AlertPopup.AlertPopupButtonDetails(
            "TRY_AGAIN",
            StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true,
            retryAction
        );
        popupButtons.Add(button);

        var popupDetails = new Dallatix.UI.AlertPopup.AlertPopupDetails(
            null,
            null,
            "SERVER_CONNECTION_FAILED",
            null,
            popupButtons,
            null,
            null
        );

        var popup = GameUtil.CreateAlertPopupInstance(popupDetails);
        popup.Show();
    }

    /// <summary>
    /// Records the start or end status together with the current JSON of the main, function-one and
    /// function-two panels.
    /// </summary>
    public void MicroBehaviorLogEndStatus(MicroBehaviourEnum.StartEndStatus startEndStatus)
    {
        Singleton<MicroBehaviourManager>.instance.AddStartEndGameLog(
                    startEndStatus,
                    CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
                    CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
                    CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo)
                );
    }
}
