/*
 * Keeps the running state of a puzzle stage and drives what happens when it ends. Update adds play
 * time while the app has focus, until GameEnd freezes it. AddStarCollect raises totalStars and
 * animates the energy bar against totalStarsInMap, which SetTotalNumberOfGoodCrystal should
 * enlarge before collecting starts. GameEnd chooses, by game mode and player count, between
 * fetching next-stage info, sending trials, or going straight to StartEndGameAnimation, which
 * hides the UI, plays the win animations and opens a result panel later through Invoke. Each
 * public send method stores its completion callback and loading-canvas choice in fields, so the
 * parameterless retry methods that error popups call back can resend without arguments.
 */
using Dallatix.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach this component through the static instance field, which Awake assigns.
/// </summary>
public class LCStageResult : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so the most recently awakened LCStageResult is the one callers
    /// see.
    /// </summary>
    public static LCStageResult instance;

    [HideInInspector]
    public int totalStarsInMap;

    [HideInInspector]
    public string answerJson;

    [HideInInspector]
    public int goodCrystalInBox;

    public Animator bigCrystalOneAnimator;
    public Animator bigCrystalTwoAnimator;
    public Animator winAnimationLevelOneEffect;
    public Animator winAnimationLevelTwoEffect;
    public Animator perspectiveCameraAnimator;

    public GameObject UICanvas;

    public GameObject energyBarBase;
    public Image energyBar;
    public Text energyBarPercentageText;
    /// <summary>
    /// Crystals collected in the current run. InitStageResult and RestartStarCollect set it to
    /// zero, and AddStarCollect raises it by one.
    /// </summary>
    int totalStars;

    /// <summary>
    /// Read through GetPlayerReachEndPointCount. EndPointLeave lowers it but never below zero, and
    /// init and restart set it to zero.
    /// </summary>
    int playerReachEndPoint;
    public LCStageMapManager stageMapManager;

    public ResultPanel resultPanel;

    public GameObject resultPanelParent;
    public GameObject collaborationEndButton;
    public ClassroomCollaborationResultPanelBehaviour crCollabResultPanel;

    /// <summary>
    /// Seconds of play, summed from Time.deltaTime in Update. It is sent to the server as whole
    /// milliseconds.
    /// </summary>
    float timeSpent;
    /// <summary>
    /// Mirrors application focus, so time spent in the background is not counted.
    /// </summary>
    bool isPaused;
    /// <summary>
    /// GameEnd clears this to freeze the timer at the final value, and InitStageResult sets it
    /// again.
    /// </summary>
    bool continueRunningTime = true;

    int totalNumberOfGoodCrystal;

    #region MODEL_RESULT_CONTROLLER

    #region TEACHER_QUESTION

    /// <summary>
    /// JsonUtility fills this by matching field names to the JSON keys, so the field names must
    /// match the server response exactly.
    /// </summary>
    [Serializable]
    public class TeacherQuestionResult
    {
        public List<TeacherQuestionsJSON> result;
    }

    /// <summary>
    /// In the response handler, is_overed equal to 1 marks a finished question and is_auto_start
    /// equal to 1 loads the game at once. Any other value is treated as not finished or not
    /// auto-started.
    /// </summary>
    [Serializable]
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

    // for receive entire trials timing
    const float SendEntireTrialsToleratePeriod = 0.75f;

    /// <summary>
    /// Turns the completion flag into the status text sent with trials. Both keys exist, so the
    /// lookup never throws.
    /// </summary>
    Dictionary<bool, string> sendEntireTrialsStatusDict = new Dictionary<bool, string>()
    {
        {true, "complete"},
        {false, "incomplete"},
    };

    // for difficulty selection result
    const string DifficultyString_Unknown = "unknown";
    /// <summary>
    /// These map the result panel's difficulty values 1, 2 and 3. Value 0, any other value and
    /// unfinished games use the unknown string.
    /// </summary>
    const string DifficultyString_Easy = "easy";
    const string DifficultyString_Normal = "normal";
    const string DifficultyString_Hard = "hard";

    /// <summary>
    /// Set by the public send methods and read on every resend. A network error clears it, so each
    /// retry shows the loading canvas at once instead of after the delay.
    /// </summary>
    bool isDelayLoadingCanvas = false;

    /// <summary>
    /// Callback shared by the stage and creative-space send paths. It runs on success, after a
    /// network error in stage mode, or when the user gives up after the retry limit. A newer call
    /// overwrites the stored callback.
    /// </summary>
    Action sendEntireTrialsFinishedAction;

    /// <summary>
    /// Stored by SendDifficultyToServer so the parameterless retry method can still finish with the
    /// caller's callback.
    /// </summary>
    Action sendDifficultyFinishedAction;

    #endregion

    #region CREATIVE_SPACE

    string creativeSpaceQuestionUniqueId;
    /// <summary>
    /// Kept in a field so every resend from an error popup uses the same player name.
    /// </summary>
    string creativeSpacePlayerName;

    // for send creative space question result to server error retry 
    int creativeSpaceSendToServerErrorCounter = 0;
    /// <summary>
    /// Allowed plain retries. With the counter starting at 0, the first three failures show a
    /// retry-only popup and raise the counter to 3. The fourth failure shows the popup that also
    /// offers the give-up callback, which resets the counter.
    /// </summary>
    const int creativeSpaceSendToServerErrorTrial = 3;

    #endregion

    #region CLASSROOM_INTERACTIVE_QUESTION_COLLABORATION

    /// <summary>
    /// Works the same way as the creative-space counter: three plain retry popups, then a popup
    /// that can also finish and reset the counter to zero.
    /// </summary>
    int crSendToServerErrorCounter = 0;
    const int crSendToServerErrorTrial = 3;

    #endregion

    /// <summary>
    /// Handle of the latest fill coroutine, so StopEnergyFill can cancel it. Each AddStarCollect
    /// overwrites it.
    /// </summary>
    Coroutine addEnergyCoroutine;

    private void Awake()
    {
        // Assigned in Awake so that other scripts' Start methods already find the instance.
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Resets counters and texts once the scene starts, after totalStarsInMap may already have
        // been set by other scripts.
        InitStageResult();
    }
    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus pauses the timer, and regaining focus resumes it.
        isPaused = !hasFocus;
    }
    // Update is called once per frame
    void Update()
    {
        // Time counts only while the app is focused and GameEnd has not stopped the timer.
        if (!isPaused)
        {
            if (continueRunningTime)
            {
                timeSpent += Time.deltaTime;
            }
        }
    }

    #region GET_SET_STAGE/RESULT
    public int GetPlayerReachEndPointCount()
    {
        return playerReachEndPoint;
    }
    /// <summary>
    /// Resets the timer, counters and energy bar to a fresh stage. It leaves totalStarsInMap as it
    /// is, so the text shows the current total, and it labels the result panel as the word
    /// "MISSION" followed by the chosen stage number.
    /// </summary>
    public void InitStageResult()
    {
        timeSpent = 0;
        continueRunningTime = true;

        playerReachEndPoint = 0;
        goodCrystalInBox = 0;
        totalStars = 0;
        energyBar.fillAmount = 0;


        energyBarPercentageText.text = "0/" + totalStarsInMap;
        resultPanel.SetAreaValue(LanguageManager.instance.GetWord("MISSION") + " " + 
                                 AccountManager.instance.ChosenStageNum);
    }


    public int GetTotalStars()
    {
        return totalStars;
    }
    public int GetTimeSpent()
    {
        // The cast truncates. For example, 12.3456 seconds becomes 12345 milliseconds.
        return (int)(timeSpent * 1000); // convert to millisec
    }
    /// <summary>
    /// Returns zero until the game is finished. After that, the first in-use command manager's
    /// star-condition JSON and totalStars decide the rating, so at least one command manager must
    /// be in use.
    /// </summary>
    public int GetResultStarCount()
    {
        int starCount = 0;

        if (!CodingGameManagerBase.Instance.GetIsGameFinished())
        {
            starCount = 0;
            return starCount;
        }
        var cmdManager = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0];
        starCount = LCStarConditionManager.instance.CheckResultStarCondition(cmdManager.GetResultStarConditionJson(), totalStars);

        return starCount;
    }

    public void SetSinglePlayerPanel()
    {
        // For example, 3 crystals in a 5-crystal map gives "3/5". The step count is the number of
        // commands in the first manager's main panel.
        var complete = GetTotalStars() + "/" + totalStarsInMap;
        var stepCount = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0].GetCurrentMainPanelCommandCount();

        resultPanel.SetCrystalAndStepsCount(complete, $"{stepCount}");
        resultPanel.SetStarsCount(GetResultStarCount());
    }

    public void SetTotalNumberOfGoodCrystal(int goodCrystalCount)
    {
        totalNumberOfGoodCrystal = goodCrystalCount;
        // Adds to the total instead of replacing it. For example, a total of 4 followed by a call
        // with 2 gives 6.
        totalStarsInMap += totalNumberOfGoodCrystal;

        // A map with nothing to collect hides the energy bar entirely instead of showing "0/0".
        if(totalStarsInMap == 0)
        {
            energyBarBase.SetActive(false);
        }
        else
        {
            energyBarPercentageText.text = "0/" + totalStarsInMap;
            energyBarBase.SetActive(true);
        }
    }

    public void EndPointLeave()
    {
        playerReachEndPoint--;
        print("leave end point::" + playerReachEndPoint);
        if (playerReachEndPoint < 0)
        {
            playerReachEndPoint = 0;
        }
    }

    public void AddStarCollect()
    {
        // The count rises at once, while the bar catches up over the next frames. A second
        // collection before the first fill ends starts another coroutine that moves from the bar's
        // current fill.
        totalStars++;
        addEnergyCoroutine = StartCoroutine(AddEnergyBarValue());
    }

    /// <summary>
    /// Raises the fill by 0.05 per frame from its current value until it reaches totalStars divided
    /// by totalStarsInMap. For example, going from 1/5 to 2/5 moves from 0.2 to about 0.4 in
    /// roughly four frames. The last step is not clamped, so the fill can end up to 0.05 above the
    /// exact ratio.
    /// </summary>
    IEnumerator AddEnergyBarValue()
    {
        float oldAmount = energyBar.fillAmount;
        float energyBarAmount = (float)totalStars / (float)totalStarsInMap;
        print("totalStars :: " + totalStars + "   totalStarsInMap :: " + totalStarsInMap);
        while (oldAmount < energyBarAmount)
        {
            oldAmount += 0.05f;
            yield return null;
            // The fill is assigned after the yield, so each increment becomes visible on the
            // following frame.
            energyBar.fillAmount = oldAmount;
        }
        // The text changes only after the fill reaches its target, so a stopped fill leaves the
        // old text.
        energyBarPercentageText.text = totalStars + "/" + totalStarsInMap;
        addEnergyCoroutine = null;
    }

    /// <summary>
    /// Stopping leaves the bar and text at whatever partial state they had reached.
    /// </summary>
    public void StopEnergyFill()
    {
        if (addEnergyCoroutine != null)
        {
            StopCoroutine(addEnergyCoroutine);
        }
    }

    /// <summary>
    /// Resets the collection progress for a new attempt but keeps the timer running and keeps
    /// totalStarsInMap.
    /// </summary>
    public void RestartStarCollect()
    {
        totalStars = 0;
        playerReachEndPoint = 0;
        energyBar.fillAmount = 0;
        energyBarPercentageText.text = "0/" + totalStarsInMap;
    }

    #endregion
    /// <summary>
    /// Stops the timer and tells the command managers the game ended, then branches. A single
    /// player in learning-center mode goes straight to GetNextStageInfo. A single player in
    /// classroom mode, and every multiplayer game, start the win animation after
    /// SendEntireTrialsToleratePeriod seconds. Any other single-player mode first sends trials with
    /// a delayed loading canvas and continues to GetNextStageInfo when that finishes.
    /// </summary>
    public void GameEnd()
    {
        continueRunningTime = false;
        CodingGameManagerBase.Instance.CommandManagersGameEnd();

        if (GameDataCtx.isSinglePlayer)
        {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
            {
                GetNextStageInfo();
            }
            else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
            {
                // Invoke looks the method up by name, and nameof keeps that name correct if the
                // method is renamed.
                Invoke(nameof(StartEndGameAnimation), SendEntireTrialsToleratePeriod);
            }
            else
            {
                SendEntireTrialsToServer(true, GetNextStageInfo);
            }
        }
        else
        {
            Invoke(nameof(StartEndGameAnimation), SendEntireTrialsToleratePeriod);
        }
    }

    #region 6_12_2020

    /// <summary>
    /// Asks for the questions assigned to the current room. The success handler walks them in
    /// order, records each one's stage id, and stops at the first unfinished question, which either
    /// loads the game at once or waits for the teacher.
    /// </summary>
    public void GetTeacherAssignedQuestions()
    {
        Action<string> success = (serverResponseCode) =>
        {
            var json = JsonUtility.FromJson<TeacherQuestionResult>(serverResponseCode);
            int stamp = 2;                // 0 for show new question,1 for auto start,2 for show old result panel
            var questionId = "";
            foreach (var q in json.result)
            {
                print("question id:: " + q.group_unique_id);
                print("question filename_ref:: " + q.filename_ref);
                print("question is_overed:: " + q.is_overed);
                // This is overwritten on every pass, so when every question is finished the last
                // question's id and group id are the ones that remain.
                AccountManager.instance.ChosenStageId = q.question_id;
                questionId = q.group_unique_id;

                if (q.is_overed != 1)
                {
                    LCGameSocket.instance.UpdateWebPortalQuestion(q.group_unique_id);
                    if (q.is_auto_start == 1)
                    {
                        stamp = 1;
                        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
                    }
                    else
                    {
                        stamp = 0;
                        print("wait for teacher to start, pop new panel");
                    }
                    break;
                }
            }
            //if no new question available , show old result panel
            if(stamp == 2)
            {
                LCGameSocket.instance.UpdateWebPortalQuestion(questionId);
                collaborationEndButton.SetActive(true);
                resultPanel.ShowPanelButtons(true);
            }
        };
        Action<AccountManager.ErrorType> networkError = (errorType) =>
        {
            // None of the cases does anything, so every error type ends this handler without
            // action.
            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenInvalid:
                    return;
            }
        };

        AccountManager.Instance.GetTeacherAssignedQuestions(
            AccountManager.instance.RoomId,
            success,
            networkError
        );
    }

    #endregion

    #region Classroom Collaboration - Interactive Lesson

    /// <summary>
    /// This function only called when game has ended
    /// </summary>
    public void SendClassroomCollabEntireTrialsToServer(Action onFinished = null)
    {
        // Only a classroom multiplayer game sends collaboration trials. Any other mode returns
        // without calling onFinished.
        if (GameConfig.GameMode != GameConfigEnum.GameMode.Classroom ||
            GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.ClassroomMultiplayer)
        {
            return;
        }

        var cmdManagers = CodingGameManagerBase.Instance.GetAllInUseCommandManagers();
        var resultArray = new SimpleJSON.JSONArray();

        // Builds an array of arrays with one inner array per command manager. For example,
        // managers with 3 and 1 trials give [[t,t,t],[t]].
        foreach (var cmd in cmdManagers)
        {
            var trialsArray = new SimpleJSON.JSONArray();

            foreach (var trial in cmd.GetEntireGameResult().trialsList)
            {
                // Each trial is serialized with JsonUtility and parsed back into a SimpleJSON
                // node, so it nests as an object rather than as a quoted string.
                trialsArray.Add(SimpleJSON.JSON.Parse(JsonUtility.ToJson(trial)));
            }

            resultArray.Add(trialsArray);
        }

        // Stored before sending so that the success and error handlers can read it.
        sendEntireTrialsFinishedAction = onFinished;

        // send to server
        SendEntireTrialsToServerRecursive(resultArray.ToString());
    }

    #endregion

    /// <summary>
    /// This function only called when game has ended
    /// </summary>
    /// <param name="isDelayLoadingCanvas"></param>
    public void SendEntireTrialsToServer(bool isDelayLoadingCanvas, Action onFinished = null)
    {
        // Both fields are stored for the parameterless resend that error popups call, so a retry
        // keeps the same callback and canvas behaviour.
        this.isDelayLoadingCanvas = isDelayLoadingCanvas;
        sendEntireTrialsFinishedAction = onFinished;
        // In learning-center mode, a finished game updates the local level progress before
        // sending. The best star count comes from the only command manager, or stays 0 when
        // several managers are in use, in multiplayer, or when there are no trials.
        if (CodingGameManagerBase.Instance.GetIsGameFinished() && GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            int maxStarCollected = 0;
            if (GameDataCtx.isSinglePlayer)
            {
                var cmdManagers = CodingGameManagerBase.Instance.GetAllInUseCommandManagers();

                if (cmdManagers.Count == 1)
                {
                    var trials = cmdManagers[0].GetEntireGameResult();
                    if (trials != null)
                    {
                        maxStarCollected = trials.GetMaxStarCollected();
                    }
                }
            }

            AccountManager.Instance.GetLevelManager_LC().UpdateQuestionStatusAfterCompletedQuestion(
                AccountManager.Instance.ChosenLevelId,
                AccountManager.Instance.ChosenChapterId,
                AccountManager.Instance.ChosenStageId,
                maxStarCollected,
                AccountManager.Instance.LCSelectedProgramType
            );
        }

        // Sends the first command manager's whole game result.
        SendEntireTrialsToServerRecursive();
    }

    /// <summary>
    /// Parameterless overload used as the retry target of the error popups. It serializes the first
    /// command manager's result again on every attempt.
    /// </summary>
    void SendEntireTrialsToServerRecursive()
    {
        var cmdManagers = CodingGameManagerBase.Instance.GetAllInUseCommandManagers();
        var trials = cmdManagers[0].GetEntireGameResult();

        SendEntireTrialsToServerRecursive(JsonUtility.ToJson(trials));
    }

    /// <summary>
    /// Shows the loading canvas right away, or after SendEntireTrialsToleratePeriod seconds when
    /// delay was requested, so a reply within that period never shows it. It then builds the
    /// payload and routes it to the endpoint for the current mode.
    /// </summary>
    void SendEntireTrialsToServerRecursive(string trialsJsonString)
    {
        Coroutine delayLoadingCanvasCoroutine = null;
        if (!isDelayLoadingCanvas)
        {
            Dallatix.Core.GameUtil.Instance.ShowLoadingCanvas();
        }
        else
        {
            delayLoadingCanvasCoroutine = StartCoroutine(ShowDelayLoadingCanvasForSendEntireTrials());
        }

        // Completion decides both the status text and whether a difficulty is read from the panel.
        var isCompleted = CodingGameManagerBase.Instance.GetIsGameFinished();

        var difficultyString = GetSelectedDifficultyString(isCompleted);

        var status = sendEntireTrialsStatusDict[isCompleted];

        // The default object is replaced in every case except classroom multiplayer, where
        // cmdArray carries the payload instead.
        var trialsObj = new EntireTrial();

        var cmdArray = new SimpleJSON.JSONNode();

        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom &&
            GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer)
        {
            cmdArray = SimpleJSON.JSON.Parse(trialsJsonString);
        }
        else
        {
            // The record holds the user id, the stage id as text, the status, the raw trials JSON,
            // the difficulty and the current time as a timestamp.
            trialsObj = new EntireTrial(AccountManager.Instance.UserId, AccountManager.instance.ChosenStageId.ToString(), status, trialsJsonString, difficultyString, GameUtil.ConvertDateTimeToTimestampLong(DateTime.Now));
        }

        Action success = () =>
        {
            // The pending delay coroutine is stopped first, so the canvas cannot appear after it
            // has been hidden.
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }
            Dallatix.Core.GameUtil.Instance.HideLoadingCanvas();

            if (sendEntireTrialsFinishedAction != null)
            {
                sendEntireTrialsFinishedAction();
            }
        };
        Action<AccountManager.ErrorType> networkError = (errorType) =>
        {
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }
            Dallatix.Core.GameUtil.Instance.HideLoadingCanvas();

            // Session errors return without calling the finished action. Network and unlisted
            // errors fall through to the mode-specific handling below.
            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenInvalid:
                    return;
                case AccountManager.ErrorType.NetworkError:
                default:
                    // Later resends show the loading canvas immediately.
                    isDelayLoadingCanvas = false;
                    if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
                    {
                        // In learning-center mode, the trial is handed to AddEntireTrialLog and
                        // the flow continues as if the send had succeeded, with no popup.
                        APICallHandler.Instance.AddEntireTrialLog(trialsObj);
                        if (sendEntireTrialsFinishedAction != null)
                        {
                            sendEntireTrialsFinishedAction();
                        }
                    }
                    else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
                    {
                        if (crSendToServerErrorCounter < crSendToServerErrorTrial)
                        {
                            // The popup's retry calls the parameterless overload, which rebuilds
                            // the payload from the current game result.
                            GameManager.PopupGeneralNetworkErrorPanel(false, true, SendEntireTrialsToServerRecursive);
                            crSendToServerErrorCounter++;
                        }
                        else
                        {
                            // Offered only after the retry limit is reached. Choosing it resets
                            // the counter for the next send and continues the caller's flow.
                            Action callback = () =>
                            {
                                crSendToServerErrorCounter = 0;
                                if (sendEntireTrialsFinishedAction != null)
                                {
                                    sendEntireTrialsFinishedAction();
                                }
                            };

                            GameManager.PopupGeneralNetworkErrorPanel(
                                true, true, string.Empty, callback, SendEntireTrialsToServerRecursive
                            );
                        }
                    }
                    else
                    {
                        // Modes other than learning center and classroom have no counter, so every
                        // failure shows another retry popup.
                        GameManager.PopupGeneralNetworkErrorPanel(false, true, SendEntireTrialsToServerRecursive);
                    }
                    return;
            }
        };

        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter || GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            AccountManager.Instance.SendResultToServer(
                trialsObj,
                success, networkError
            );
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer)
            {
                var classCollabQuestionUuid = string.Empty;

                // When returning from the interactive lesson book, the uuid of the selected
                // classroom question is used. Otherwise the stored collaboration question uuid is
                // used.
                if (GameDataCtx.InteractiveLessonReadingBook != null &&
                    GameDataCtx.InteractiveLessonReadingBook.isBackFromGame)
                {
                    classCollabQuestionUuid = GameDataCtx.SelectedClassroomQuestionDetails.uuid;
                }
                else
                {
                    classCollabQuestionUuid = GameDataCtx.CRCollabQuestionUuid;
                }

                AccountManager.Instance.SendClassroomCollabResultToServer(
                    classCollabQuestionUuid, isCompleted, cmdArray, success, networkError
                );
            }
            else
            {
                // Classroom modes other than multiplayer send the EntireTrial record, like
                // learning-center mode does.
                AccountManager.Instance.SendClassroomResultToServer(trialsObj, success, networkError);
            }
        }
    }

    #region CREATIVE_SPACE

    // public for code lesson
    public void SendCreativeSpaceEntireTrialsToServer(string uniqueId, string playerName,
        bool isDelayLoadingCanvas, Action onFinished = null)
    {
        // Stored in fields so that retries from the error popup reuse the same player name, canvas
        // behaviour and callback.
        this.isDelayLoadingCanvas = isDelayLoadingCanvas;
        sendEntireTrialsFinishedAction = onFinished;
        creativeSpaceQuestionUniqueId = uniqueId;
        creativeSpacePlayerName = playerName;

        if (CodingGameManagerBase.Instance.GetIsGameFinished() && GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            int maxStarCollected = 0;
            if (GameDataCtx.isSinglePlayer)
            {
                var cmdManagers = CodingGameManagerBase.Instance.GetAllInUseCommandManagers();

                if (cmdManagers.Count == 1)
                {
                    var trials = cmdManagers[0].GetEntireGameResult();
                    if (trials != null)
                    {
                        maxStarCollected = trials.GetMaxStarCollected();
                    }
                }
            }
        }

        SendCreativeSpaceEntireTrialsToServerRecursive();
    }

    /// <summary>
    /// Serializes the first command manager's result again on every attempt. It sends the same
    /// status as the stage path, but this record carries no user id or difficulty, and the question
    /// id comes from GameDataCtx.
    /// </summary>
    void SendCreativeSpaceEntireTrialsToServerRecursive()
    {
        var cmdManagers = CodingGameManagerBase.Instance.GetAllInUseCommandManagers();
        var trials = cmdManagers[0].GetEntireGameResult();

        var trialsJsonString = JsonUtility.ToJson(trials);

        Coroutine delayLoadingCanvasCoroutine = null;
        if (!isDelayLoadingCanvas)
        {
            Dallatix.Core.GameUtil.Instance.ShowLoadingCanvas();
        }
        else
        {
            delayLoadingCanvasCoroutine = StartCoroutine(ShowDelayLoadingCanvasForSendEntireTrials());
        }

        var isCompleted = CodingGameManagerBase.Instance.GetIsGameFinished();

        var difficultyString = GetSelectedDifficultyString(isCompleted);

        var status = sendEntireTrialsStatusDict[isCompleted];

        // The record holds the selected creative-space question's unique id, the status, the
        // trials JSON and the current time as a timestamp.
        var trialsObj = new EntireTrial(GameDataCtx.SelectedCreativeSpaceQuestionUniqueId, status, trialsJsonString, GameUtil.ConvertDateTimeToTimestampLong(DateTime.Now));

        Action success = () =>
        {
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }
            Dallatix.Core.GameUtil.Instance.HideLoadingCanvas();

            if (sendEntireTrialsFinishedAction != null)
            {
                sendEntireTrialsFinishedAction();
            }
        };
        Action<AccountManager.ErrorType> networkError = (errorType) =>
        {
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }
            Dallatix.Core.GameUtil.Instance.HideLoadingCanvas();

            // Session errors end silently. Any other error follows the capped retry scheme of the
            // creative-space counter fields.
            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenInvalid:
                    return;
                case AccountManager.ErrorType.NetworkError:
                default:
                    isDelayLoadingCanvas = false;

                    if (creativeSpaceSendToServerErrorCounter < creativeSpaceSendToServerErrorTrial)
                    {
                        GameManager.PopupGeneralNetworkErrorPanel(false, true, SendCreativeSpaceEntireTrialsToServerRecursive);

                        creativeSpaceSendToServerErrorCounter++;
                    }
                    else
                    {
                        Action callback = () =>
                        {
                            creativeSpaceSendToServerErrorCounter = 0;
                            if (sendEntireTrialsFinishedAction != null)
                            {
                                sendEntireTrialsFinishedAction();
                            }
                        };

                        GameManager.PopupGeneralNetworkErrorPanel(true, true, string.Empty, callback, SendCreativeSpaceEntireTrialsToServerRecursive);
                    }
                    return;
            }
        };

        AccountManager.Instance.SendCreativeSpaceQuestionResultToServer(
            creativeSpacePlayerName, trialsObj, success, networkError
        );
    }

    #endregion

    /// <summary>
    /// In learning-center mode, fills the result panel with the next question of the chosen chapter
    /// when there is one. Both branches then run the callback synchronously, which hides the
    /// loading canvas and starts the win animation.
    /// </summary>
    void GetNextStageInfo()
    {
        Action callback = () =>
        {
            // Cancels any pending Invoke of a method called ShowLoadingScreen on this component,
            // so a queued loading screen cannot appear over the win animation.
            CancelInvoke("ShowLoadingScreen");
            Dallatix.Core.GameUtil.instance.HideLoadingCanvas();
            print("finish getting next stage info");
            StartEndGameAnimation();
        };

        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            var stageDetails = AccountManager.instance.GetLevelManager_LC().
                GetStageDetails(AccountManager.Instance.ChosenLevelId, AccountManager.Instance.ChosenChapterId);

            if (stageDetails != null)
            {
                var questionDetails = stageDetails.GetNextQuestionByCurrentId(AccountManager.instance.ChosenStageId);

                if (questionDetails != null)
                {
                    resultPanel.SetStageMapDetailPanel(questionDetails);
                }
            }

            callback();
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Started by the send methods and stopped by their success and error handlers. It shows the
    /// canvas only if no reply arrived within SendEntireTrialsToleratePeriod seconds.
    /// </summary>
    IEnumerator ShowDelayLoadingCanvasForSendEntireTrials()
    {
        yield return new WaitForSeconds(SendEntireTrialsToleratePeriod);
        Dallatix.Core.GameUtil.Instance.ShowLoadingCanvas();
    }

    /// <summary>
    /// Reports the answer JSON with the chosen stage id and the elapsed milliseconds, converted the
    /// same way as in GetTimeSpent.
    /// </summary>
    public void SendCommandsToServer(string answerJSONString)
    {
        LCGameSocket.instance.SendCommandToServer(AccountManager.instance.ChosenStageId,
        (int)(timeSpent * 1000), answerJSONString);
    }

    /// <summary>
    /// Hides the gameplay UI. A single player also gets the camera move plus the planet and crystal
    /// effects for level key 1, or the second set for any other key; each Play call starts from
    /// normalized time 0 with layer -1. The result panel then opens through Invoke after 2 seconds
    /// in classroom multiplayer, 5 seconds for a single player and 1 second otherwise.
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

        if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer)
        {
            crCollabResultPanel.Init(AccountManager.Instance.ClassroomCollabChosenPlayMode,
                                     AccountManager.Instance.ClassroomCollabChosenDifficulty,
                                     timeSpent);
            Invoke(nameof(ShowResultPanelInvoke), 2f);
        }
        else
        {
            // RoomId is compared with the literal text "null". When a room is set, the panel
            // buttons stay hidden until GetTeacherAssignedQuestions finds no new question.
            if (!AccountManager.instance.RoomId.Equals("null"))
            {
                resultPanel.ShowPanelButtons(false);
            }

            if (GameDataCtx.isSinglePlayer)
            {
                Invoke(nameof(ShowResultPanelInvoke), 5f);
            }
            else
            {
                Invoke(nameof(ShowResultPanelInvoke), 1f);
            }
        }
    }
    public void HideUICanvas()
    {
        UICanvas.SetActive(false);
    }

    /// <summary>
    /// Invoke cannot pass arguments, so this wrapper supplies true.
    /// </summary>
    void ShowResultPanelInvoke()
    {
        ShowResultPanel(true);
    }

    /// <summary>
    /// In multiplayer, classroom mode opens the collaboration panel. Other modes open the shared
    /// result panel and, when isSendSimulationSuccess is true, report completion through the
    /// socket. A single player gets the filled-in single-player panel.
    /// </summary>
    public void ShowResultPanel(bool isSendSimulationSuccess)
    {
        print("AccountManager.instance.RoomId ::" + AccountManager.instance.RoomId);
        if (!GameDataCtx.isSinglePlayer)
        {
            if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
            {
                crCollabResultPanel.gameObject.SetActive(true);
            }
            else
            {
                resultPanelParent.SetActive(true);

                if (isSendSimulationSuccess)
                {
                    LCGameSocket.instance.CompleteSimulationSuccess();
                }
            }
        }
        else
        {
            SetSinglePlayerPanel();
            resultPanel.OpenResultPanel();
        }
    }

    /// <summary>
    /// Clears the disconnect status, hides the stage map base, shows the loading screen and clears
    /// the saved game JSON before picking a scene by mode. Multiplayer in MERS mode leaves the
    /// socket room first. Classroom mode loads a scene only for the creative-space and
    /// classroom-question modes.
    /// </summary>
    public void BackToMainMenu()
    {
        if (!GameDataCtx.isSinglePlayer)
        {
            resultPanelParent.SetActive(false);
        }

        AccountManager.instance.DisconnectedStatus = 0;
        stageMapManager.ActiveBase(false);
        GeneralLoadingScreen.instance.ShowLoadingScreen();
        LCGameSocket.instance.ResetSavedGameJson();

        if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            if (!GameDataCtx.isSinglePlayer)
            {
                LCGameSocket.instance.LeaveRoom();
                SceneManager.LoadScene("LevelMap");
            }
            else
            {
                SceneManager.LoadScene("StageMap");
            }
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.CreativeSpace)
            {
                SceneManager.LoadScene("ClassroomSelectLevel");
            }
            else if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomQuestion)
            {
                SceneManager.LoadScene("InteractiveLessons");
            }
        }
        else
        {
            SceneManager.LoadScene("LearningCenterLevel");
        }
    }

    #region DIFFICULTY
    /// <summary>
    /// An unfinished game always reports unknown, whatever the panel shows. Otherwise the panel
    /// value picks the string; for example, 2 gives "normal", and values outside 0 to 3 give
    /// unknown.
    /// </summary>
    string GetSelectedDifficultyString(bool isGameCompleted)
    {
        if (!isGameCompleted)
        {
            return DifficultyString_Unknown;
        }

        var difficulty = resultPanel.GetDifficultyValue();

        switch (difficulty)
        {
            case 0:
                return DifficultyString_Unknown;
            case 1:
                return DifficultyString_Easy;
            case 2:
                return DifficultyString_Normal;
            case 3:
                return DifficultyString_Hard;
        }

        return DifficultyString_Unknown;
    }

    public void SendDifficultyToServer(Action onFinished = null)
    {
        // Stored so that the parameterless retry method called by the error popup finishes with
        // the same callback.
        sendDifficultyFinishedAction = onFinished;

        SendDifficultyToServerRecursive();
    }

    /// <summary>
    /// Reads the difficulty again on every attempt and sends it with the account's ResultId.
    /// Network failures re-offer the send without limit, and session errors end without calling the
    /// callback.
    /// </summary>
    void SendDifficultyToServerRecursive()
    {
        var difficultyString = GetSelectedDifficultyString(CodingGameManagerBase.Instance.GetIsGameFinished());

        // Unlike the trial sends, this canvas appears at once, with no tolerance delay.
        Dallatix.Core.GameUtil.Instance.ShowLoadingCanvas();

        Action success = () =>
        {
            Dallatix.Core.GameUtil.Instance.HideLoadingCanvas();
            if (sendDifficultyFinishedAction != null)
            {
                sendDifficultyFinishedAction();
            }
        };

        Action<AccountManager.ErrorType> networkError = (errorType) =>
        {
            Dallatix.Core.GameUtil.Instance.HideLoadingCanvas();

            switch (errorType)
            {
                case AccountManager.ErrorType.None:
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenInvalid:
                    return;
                case AccountManager.ErrorType.NetworkError:
                default:
                    GameManager.PopupGeneralNetworkErrorPanel(false, true, SendDifficultyToServerRecursive);
                    return;
            }
        };

        AccountManager.Instance.SendDifficultyToServer(
            AccountManager.instance.ResultId,
            difficultyString,
            success,
            networkError
        );
    }
    #endregion
}
