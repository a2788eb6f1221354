/*
 * Runs the end of a game round and the result-panel buttons. Awake publishes a static instance,
 * and Start subscribes to SpaceWalk's end-of-path event. When the goal is reached during play, the
 * panel waits for the win animation, compares used and suggested footsteps and commands, and fills
 * the result panel with this class's button handlers. Each button dispatches on the current board
 * mode to the SpaceWalk or ThunderGo manager and logs SpaceWalk taps. Tick, text, dialog and
 * background work is delegated to EndGamePanelUIManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndGamePanelManager : MonoBehaviour {

	public static EndGamePanelManager instance;

	public ARBoardGameResultPanelManager resultPanel;


	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// Requires SpaceWalkCoreGameManager.instance to exist by this Start; OnDestroy removes the
		// handler so the event stops calling a destroyed panel.
		SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent += OnPlayerReachedEndOfPath;
	}

	void OnDestroy () {
		SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent -= OnPlayerReachedEndOfPath;
	}

	public void IniUI () {
		EndGamePanelUIManager.instance.IniUI ();
	}

	public void IniText () {
		EndGamePanelUIManager.instance.IniText ();
	}

	public void ShowBestSolutionEndGamePanelUI () {
        EndGamePanelUIManager.instance.ShowBestSolutionEndGamePanelUI ();
	}

	/// <summary>
	/// A result of 1 ticks footsteps and shows commands in red, 2 does the reverse, and any other
	/// value shows both in red. Ticks and texts are set before the panel is shown.
	/// </summary>
	public void ShowNotBestSolutionEndGamePanelUI (int result) {
		// GameMissionResult switch here
        switch (result) {
            case 1:
                EndGamePanelUIManager.instance.ShowFootstepTick ();
                EndGamePanelUIManager.instance.SetUsedFootstepText ();
                
                EndGamePanelUIManager.instance.HideCommandTick ();
                EndGamePanelUIManager.instance.SetUsedCommandText (ARBoardVariable.NotBestAnswerFontRedColorCode);
                break;

            case 2:
                EndGamePanelUIManager.instance.HideFootstepTick ();
                EndGamePanelUIManager.instance.SetUsedFootstepText (ARBoardVariable.NotBestAnswerFontRedColorCode);

                EndGamePanelUIManager.instance.ShowCommandTick ();
                EndGamePanelUIManager.instance.SetUsedCommandText ();
                break;

            default:
                EndGamePanelUIManager.instance.HideFootstepTick ();
                EndGamePanelUIManager.instance.SetUsedFootstepText (ARBoardVariable.NotBestAnswerFontRedColorCode);

                EndGamePanelUIManager.instance.HideCommandTick ();
                EndGamePanelUIManager.instance.SetUsedCommandText (ARBoardVariable.NotBestAnswerFontRedColorCode);
                break;
        }

		EndGamePanelUIManager.instance.ShowNotBestSolutionEndGamePanelUI ();
	}


	/// <summary>
	/// Only a goal reached while the state is Playing opens the result panel; a path that stops
	/// short, or an event in another state, is ignored here.
	/// </summary>
	private void OnPlayerReachedEndOfPath(bool reachGoal) {
        if (ARBoardGameManager.instance.GetCurrentGameState () == ARBoardGameManager.ARBoardGameState.Playing) {
            if (reachGoal) {
                StartCoroutine (ShowResultPanelCoroutine (ARBoardVariable.CharacterWinAnimationLength));
            }
        }
	}

	/// <summary>
	/// Waits the given delay so the win animation can finish, then reads the four counts. The round
	/// counts as best only when both pairs match: 6 steps against 6 suggested but 5 commands
	/// against 4 is not best. The four button handlers are handed to the panel to call.
	/// </summary>
	public IEnumerator ShowResultPanelCoroutine (float delay) {
		yield return new WaitForSeconds (delay);
		int totalFootSteps = SpaceWalkCoreGameManager.instance.GetTotalFootstepNum ();
		int suggestedFootSteps = SpaceWalkCoreGameManager.instance.GetSuggestedFootstepNum ();
		int totalCommands = SpaceWalkCoreGameManager.instance.GetTotalCommandNum ();
		int suggestedCommands = SpaceWalkCoreGameManager.instance.GetSuggestedCommandNum ();

        print ("TotalFootstepNum: " + totalFootSteps + "  SuggestedFootstepNum: " + suggestedFootSteps + "  TotalCommandNum: " + totalCommands + "  SuggestedCommandNum: " + suggestedCommands);

		resultPanel.InitAndShowResultPanal_Game1 (totalFootSteps == suggestedFootSteps && totalCommands == suggestedCommands, totalFootSteps, totalCommands, suggestedFootSteps, suggestedCommands,
            OnHomeBtnClick, OnReplayBtnClick, OnStartOverBtnClick, OnViewSolutionBtnClick);
    }

    /// <summary>
    /// Lets callers that are not coroutines show the dialog after a delay.
    /// </summary>
    public void ShowDialogBox (ARBoardVariable.BoardMode boardMode, bool isTrapped = false, float delay = 0f) {
        StartCoroutine (ShowDialogBoxCoroutine (boardMode, isTrapped, delay));
    }

    private IEnumerator ShowDialogBoxCoroutine (ARBoardVariable.BoardMode boardMode, bool isTrapped = false, float delay = 0f) {
        yield return new WaitForSeconds (delay);
        EndGamePanelUIManager.instance.ShowDialogBox (boardMode, isTrapped);
    }

    /// <summary>
    /// Shows the already-filled panel and the black mask again, without recomputing the counts.
    /// </summary>
    public void ReshowEndGamePanel () {
        resultPanel.gameObject.SetActive (true);
        EndGamePanelUIManager.instance.blackBackGroundMask.gameObject.SetActive (true);
    }

	public void OnBackBtnClick () {
        EndGamePanelUIManager.instance.HideBackground ();
    }

    public void OnConfirmBtnClick() {
        EndGamePanelUIManager.instance.HideBackground();
    }

    #region ResultPanel - Button Logic

    /// <summary>
    /// Hides the panel, then restarts the game of the current mode; StartOverUI runs for every
    /// mode, including modes with no case here.
    /// </summary>
    public void OnStartOverBtnClick () {
        resultPanel.gameObject.SetActive (false);

        switch (ARBoardGameManager.instance.GetCurrentGameMode ()) {
            case ARBoardVariable.BoardMode.SpaceWalk:
                SpaceWalkCoreGameManager.instance.StartOverGame ();
                Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Result_Rescan");
                break;
            case ARBoardVariable.BoardMode.ThunderGo:
                ThunderGoCoreGameManager.instance.StartOverGame ();
                break;
        }

        EndGamePanelUIManager.instance.StartOverUI ();
    }


    /// <summary>
    /// The panel is hidden first. For SpaceWalk, the state returns to Playing and the stored
    /// tracker components are put back on the board before the stop handler runs; ThunderGo only
    /// gets its stop handler.
    /// </summary>
    public void OnReplayBtnClick () {
        resultPanel.gameObject.SetActive (false);

        switch (ARBoardGameManager.instance.GetCurrentGameMode ()) {
            case ARBoardVariable.BoardMode.SpaceWalk:
                ARBoardGameManager.instance.SetCurrentGameState (ARBoardGameManager.ARBoardGameState.Playing);
                SpaceWalkCoreGameManager.instance.SetStoreTrackerCommponentToBoard ();
                SpaceWalkCoreGameManager.instance.OnCoreGameStopBtnClick ();
                Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Result_Replay");
                break;
            case ARBoardVariable.BoardMode.ThunderGo:
                ThunderGoCoreGameManager.instance.OnCoreGameStopBtnClick ();
                break;
        }
    }

    /// <summary>
    /// Runs the SpaceWalk flow whatever the mode. It enters the SuggestedSolution state, clears the
    /// player's command blocks and placed indicators, and resets the run. It then prepares and
    /// shows the suggested path and the goal effect, and leaves the HUD with the run button and
    /// command panel but no options.
    /// </summary>
    public void OnViewSolutionBtnClick () {
		ARBoardGameManager.instance.SetCurrentGameState (ARBoardGameManager.ARBoardGameState.SuggestedSolution);
		SpaceWalkCoreGameManager.instance.isShowingSuggestedSolution = true;
		ARBGCommandManager.instance.ClearCommandActionAnswerBlock ();
		ARBoardGameVFXManager.instance.DestroyPlacedIndicator ();

		SpaceWalkCoreGameManager.instance.RetryCoreGame ();

		SpaceWalkCoreGameManager.instance.PrepareSuggestedSolution ();
		SpaceWalkCoreGameManager.instance.ViewSuggestedSolution ();

		ARBoardGameVFXManager.instance.AnimateGoalVFX ();

		ARBoardGameUIManager.instance.ShowCoreGameRunBtn ();
		ARBoardGameUIManager.instance.PlayCoreGameRunBtnAnim ();
		ARBoardGameUIManager.instance.ShowCommandPanelObject ();
		ARBoardGameUIManager.instance.HideOptionPanel ();
		ARBoardGameUIManager.instance.HideOptionButton ();

        EndGamePanelUIManager.instance.HideBackground ();
        Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Result_ViewSolution");
    }

	/// <summary>
	/// Hides the panel and returns home through the manager of the current mode.
	/// </summary>
	public void OnHomeBtnClick () {
        resultPanel.gameObject.SetActive (false);

        switch (ARBoardGameManager.instance.GetCurrentGameMode ()) {
            case ARBoardVariable.BoardMode.SpaceWalk:
                SpaceWalkCoreGameManager.instance.HomeBtnClick ();
                Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_Result_Home");
                break;
            case ARBoardVariable.BoardMode.ThunderGo:
                ThunderGoCoreGameManager.instance.OnBackBtnClick ();
                break;
        }
    }

    #endregion

    #region Dialog Box

    /// <summary>
    /// Closes the mask and the dialog; SpaceWalk then runs its dialog follow-up, while ThunderGo
    /// retries the run.
    /// </summary>
    public void OnDialogFullScreenBtnClick () {
        EndGamePanelUIManager.instance.blackBackGroundMask.SetActive (false);
        EndGamePanelUIManager.instance.dialogBox.SetActive (false);

        switch (ARBoardGameManager.instance.GetCurrentGameMode ()) {
            case ARBoardVariable.BoardMode.SpaceWalk:
                SpaceWalkCoreGameManager.instance.DialogBtnLogic ();
                break;
            case ARBoardVariable.BoardMode.ThunderGo:
                ThunderGoCoreGameManager.instance.RetryCoreGame ();
                break;
        }

        Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_InGame_ConfirmStuck");
    }

    #endregion

}
