/*
 * Tracks one attempt at a level and reports it: Update adds frame time while the app has focus and
 * the clock runs, and AddStarCollect counts crystals. When the coding game finishes, GameEnd stops
 * the clock and sends the whole attempt record to the server, retrying through network error
 * popups. Only after that send finishes, or the player cancels it, does a coroutine show the
 * result panel. The panel's buttons either raise events that the scene manager handles, or reset
 * the commands and load the suggested solution, which sets isShowingSolution so the next GameEnd
 * skips the upload.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Dallatix.Core;

public class CSGameResult : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if more than one instance exists, the last one to wake wins.
    /// </summary>
    public static CSGameResult Instance;
    public GameObject inGameUi;

    private int collectedCrys;
    private int playerReachEndPoint;

    public CSGameMapManager gameMapManager;
    public CSResultPanelManager resultPanelManager;


    public Action ReplayQuestionEvent;
    public Action QuitQuestionAfterFinishedEvent;

    private float timeSpent;
    private bool isPaused;
    private bool continueRunningTime = true;

    /// <summary>
    /// Seconds a send may take before the loading canvas appears, when the delayed canvas is asked
    /// for.
    /// </summary>
    private const float SendEntireTrialsToleratePeriod = 0.75f;
    /// <summary>
    /// Maps whether the game finished to the status text sent in the attempt record.
    /// </summary>
    Dictionary<bool, string> sendEntireTrialsStatusDict = new Dictionary<bool, string>()
    {
        {true, "complete" },
        {false, "incomplete" },
    };
    bool isDelayLoadingCanvas;
    Action sendEntireTrialsFinishedAction;

    private bool isShowingSolution;


    string creativeSpaceQuestionUniqueId;
    string creativeSpacePlayerName;
    /// <summary>
    /// Counts error popups that offered only a retry; once it reaches
    /// creativeSpaceSendToServerErrorTrial, the popup also offers cancel.
    /// </summary>
    int creativeSpaceSendToServerErrorCounter;
    const int creativeSpaceSendToServerErrorTrial = 3;

    bool isBestSolution;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Losing focus pauses the timer in Update, so time spent in the background is not counted.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        isPaused = !hasFocus;
    }

    void Update()
    {
        if (!isPaused && continueRunningTime)
        {
            timeSpent += Time.deltaTime;
        }
    }

    public int GetPlayerReachEndPointCount()
    {
        return playerReachEndPoint;
    }

    void Start()
    {
        InitGameResult();
    }

    /// <summary>
    /// Called from Start and again by the scene manager on restart, so a replay starts from zero
    /// time, crystals and best flag.
    /// </summary>
    public void InitGameResult()
    {
        timeSpent = 0;
        continueRunningTime = true;
        isBestSolution = false;
        playerReachEndPoint = 0;
        collectedCrys = 0;
    }

    public int GetTotalStars()
    {
        return collectedCrys;
    }

    /// <summary>
    /// Converts seconds to whole milliseconds, truncating; for example, 12.3456 s gives 12345.
    /// </summary>
    public int GetTimeSpent()
    {
        return (int)(timeSpent * 1000);
    }

    /// <summary>
    /// Also sets isBestSolution as a side effect; it is true only when the game finished and the
    /// first in-use command manager's star conditions give exactly 3.
    /// </summary>
    public int GetResultStarCount()
    {
        int starCount = 0;

        // If game is not over  
        if (!CodingGameManagerBase.Instance.GetIsGameFinished())
        {
            isBestSolution = false;
            return starCount = 0;
        }

        var commandManager = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0];
        starCount = LCStarConditionManager.instance.CheckResultStarCondition(commandManager.GetResultStarConditionJson(), collectedCrys);
        isBestSolution = starCount == 3;
        return starCount;
    }

    public void SetCreativeSpacePlayerPanel(bool isShowBestPanel, int collectedCrystalCount, int cmdCount, int totalCrysCount, int suggestedCmdCount)
    {
        resultPanelManager.InitAndShowResultPanel(isShowBestPanel, collectedCrystalCount, cmdCount, totalCrysCount, suggestedCmdCount, GetTimeSpent(), ResultPanelHomeBtnClick, ResultPanelReplayBtnClick, ResultPanelViewSolutionBtnClick);
    }

    public void ForceReopenResultPanel()
    {
        resultPanelManager.gameObject.SetActive(true);
        resultPanelManager.viewPresenter.blackBackgroundMaskObj.SetActive(true);
    }

    public bool GetIsShowingSolution()
    {
        return isShowingSolution;
    }

    void ResultPanelHomeBtnClick()
    {
        if (QuitQuestionAfterFinishedEvent != null)
            QuitQuestionAfterFinishedEvent();
    }

    /// <summary>
    /// Hides the panel, clears players and all commands, and shows the in-game UI, then raises
    /// ReplayQuestionEvent, which the scene manager turns into a reset StartNewGame.
    /// </summary>
    void ResultPanelReplayBtnClick()
    {
        isShowingSolution = false;
        var commandManager = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0];
        resultPanelManager.gameObject.SetActive(false);
        ((CSCodingGameManager)CodingGameManagerBase.Instance).ResetCommandsAndPlayers(null);
        commandManager.RemoveAllCommandsFromAllPanel(true);
        inGameUi.SetActive(true);

        if (ReplayQuestionEvent != null)
            ReplayQuestionEvent();
    }

    void ResultPanelViewSolutionBtnClick()
    {
        // Set first, so command dragging is blocked and the next GameEnd skips the upload and
        // reopens the panel instead.
        isShowingSolution = true;
        var commandManager = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0];
        ((CSCodingGameManager)CodingGameManagerBase.Instance).ResetCommandsAndPlayers(null);
        commandManager.RemoveAllCommandsFromAllPanel(true);
        ((CSCodingGameManager)CodingGameManagerBase.Instance).PrepareToShowSuggestedSolution(gameMapManager.GetSuggestedSolutionCmdList());
        commandManager.SetStartButton(false);
        inGameUi.SetActive(true);
    }

    public void AddStarCollect()
    {
        collectedCrys++;
    }

    public void RestartStarCollect()
    {
        collectedCrys = 0;
        playerReachEndPoint = 0;
    }

    // When the game ends
    public void GameEnd()
    {
        // Stops the timer before anything else, so the shown time ends at the finish and not after
        // the upload.
        continueRunningTime = false;
        CodingGameManagerBase.Instance.CommandManagersGameEnd();
        var commandManager = CodingGameManagerBase.Instance.GetAllInUseCommandManagers()[0];
        // Counts are taken now, before the send, and captured by the callback; collectedCrys and
        // isBestSolution are fields, so they are read when the callback runs.
        int cmdCount = commandManager.GetCurrentMainPanelCommandCount();
        int suggestedCmdCount = gameMapManager.GetSuggestedSolutionCmdList().Count;
        int totalCrysCount = gameMapManager.GetTotalGoodCrystalCountOnMap();


        Action onFinished = () =>
        {
            StartCoroutine(ShowEndGameAnimationCoroutine(isShowingSolution, isBestSolution, collectedCrys, cmdCount, totalCrysCount, suggestedCmdCount));
        };


        // A solution replay is not an attempt, so it goes straight to the end animation without
        // sending anything.
        if (isShowingSolution)
        {
            onFinished();
        }
        else
        {
            // Falls back to the classroom guest name when the account has no display name.
            var nickname = String.IsNullOrEmpty(Singleton<AccountManager>.Instance.DisplayName) ? GameDataCtx.ClassroomGuestUserName : Singleton<AccountManager>.Instance.DisplayName;
            SendCreativeSpaceEntireTrialsToServer(GameDataCtx.SelectedCreativeSpaceQuestionUniqueId, nickname, true, onFinished);
        }
    }


    /// <summary>
    /// Stores the request details in fields so that the retry popups can call the parameterless
    /// recursive method again with the same name and callback.
    /// </summary>
    public void SendCreativeSpaceEntireTrialsToServer(string uniqueId, string playerName, bool isDelayLoadingCanvas, Action onFinished = null)
    {
        this.isDelayLoadingCanvas = isDelayLoadingCanvas;
        this.sendEntireTrialsFinishedAction = onFinished;
        creativeSpaceQuestionUniqueId = uniqueId;
        creativeSpacePlayerName = playerName;

        SendCreativeSpaceEntireTrialsToServerRecursive();
    }


    /// <summary>
    /// Builds a fresh attempt record on each try, from the first command manager's entire game
    /// result as JSON, the completion status and the current timestamp.
    /// </summary>
    void SendCreativeSpaceEntireTrialsToServerRecursive()
    {
        var commandManagers = CodingGameManagerBase.Instance.GetAllInUseCommandManagers();
        var result = commandManagers[0].GetEntireGameResult();
        var jsonStr = JsonUtility.ToJson(result);

        Coroutine delayLoadingCanvasCoroutine = null;

        // With delay off, the loading canvas shows at once; with delay on, it shows only if the
        // send outlasts SendEntireTrialsToleratePeriod.
        if (!isDelayLoadingCanvas)
        {
            Singleton<GameUtil>.Instance.ShowLoadingCanvas(null);
        }
        else
        {
            delayLoadingCanvasCoroutine = StartCoroutine(ShowDelayLoadingCanvasForSendEntireTrials());
        }

        var isCompleted = CodingGameManagerBase.Instance.GetIsGameFinished();

        var status = sendEntireTrialsStatusDict[isCompleted];
        var entireTrial = new EntireTrial(
                GameDataCtx.SelectedCreativeSpaceQuestionUniqueId,
                status,
                jsonStr,
                GameUtil.ConvertDateTimeToTimestampLong(DateTime.Now)
            );
        Action onComplete = () =>
        {
            // Stops the pending delayed canvas so it cannot appear after a quick reply; the hide
            // call runs in either case.
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }

            Singleton<GameUtil>.Instance.HideLoadingCanvas(null);
            if (sendEntireTrialsFinishedAction != null)
                sendEntireTrialsFinishedAction();
        };
        Action<AccountManager.ErrorType> onError = (AccountManager.ErrorType errorType) =>
        {
            if (delayLoadingCanvasCoroutine != null)
            {
                StopCoroutine(delayLoadingCanvasCoroutine);
                delayLoadingCanvasCoroutine = null;
            }

            Singleton<GameUtil>.Instance.HideLoadingCanvas(null);

            switch (errorType)
            {
                // These error types close the loading canvas and do nothing more here, so the
                // finished callback is not invoked.
                case AccountManager.ErrorType.None:
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenInvalid:
                    break;
                case AccountManager.ErrorType.NetworkError:
                default:
                    // show dialog
                    isDelayLoadingCanvas = false;
                    // For example, the first three network errors raise retry-only popups and move
                    // the counter from 0 to 3; the fourth and later ones add a cancel action.
                    if (creativeSpaceSendToServerErrorCounter < creativeSpaceSendToServerErrorTrial)
                    {
                        GameManager.PopupGeneralNetworkErrorPanel(false, true, SendCreativeSpaceEntireTrialsToServerRecursive);
                        ++creativeSpaceSendToServerErrorCounter;
                    }
                    else
                    {
                        Action onCancelFunc = () =>
                        {
                            // Cancelling resets the counter and still runs the finished callback,
                            // so the caller can go on to the result panel or exit.
                            creativeSpaceSendToServerErrorCounter = 0;
                            if (sendEntireTrialsFinishedAction != null)
                                sendEntireTrialsFinishedAction();
                        };
                        GameManager.PopupGeneralNetworkErrorPanel(true, true, string.Empty, onCancelFunc, SendCreativeSpaceEntireTrialsToServerRecursive);
                    }

                    break;
            }
        };

        Singleton<AccountManager>.Instance.SendCreativeSpaceQuestionResultToServer(creativeSpacePlayerName, entireTrial, onComplete, onError);
    }

    /// <summary>
    /// Run as a coroutine and stopped by the send callbacks when the reply comes within the
    /// tolerated period.
    /// </summary>
    IEnumerator ShowDelayLoadingCanvasForSendEntireTrials()
    {
        yield return new WaitForSeconds(SendEntireTrialsToleratePeriod);
        Singleton<GameUtil>.Instance.ShowLoadingCanvas(null);
    }

    /// <summary>
    /// Waits one second after the finish, hides the in-game UI, then yields a frame before opening
    /// a panel.
    /// </summary>
    IEnumerator ShowEndGameAnimationCoroutine(bool isShowingSolution, bool isShowBestPanel,
        int collectedCrystalCount, int cmdCount, int totalCrysCount, int suggestedCmdCount)
    {
        yield return new WaitForSeconds(1f);

        HideInGameUI();

        yield return new WaitForSeconds(0);

        // Reads the field rather than the parameter, so the current solution state decides between
        // reopening the existing panel and building a new one.
        if (this.isShowingSolution)
        {
            ForceReopenResultPanel();
        }
        else
        {

            SetCreativeSpacePlayerPanel(isShowBestPanel, collectedCrystalCount, cmdCount, totalCrysCount, suggestedCmdCount);
        }
    }

    public void HideInGameUI()
    {
        inGameUi.SetActive(false);
    }




    /// <summary>
    /// Resets the disconnected status, hides the base, shows the loading screen and clears the
    /// saved game JSON before loading the level selection scene.
    /// </summary>
    public void BackToMainMenu()
    {
        Singleton<AccountManager>.instance.DisconnectedStatus = 0;
        gameMapManager.ActiveBase(false);
        GeneralLoadingScreen.instance.ShowLoadingScreen();

        Singleton<LCGameSocket>.instance.ResetSavedGameJson();

        UnityEngine.SceneManagement.SceneManager.LoadScene("ClassroomSelectLevel");
    }
}
