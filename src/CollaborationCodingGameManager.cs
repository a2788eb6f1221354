/*
 * Runs a shared coding round: loads map data from the server, spawns one character per
 * non-observer user in the room and prepares the single command manager in use. When the socket
 * reports a start, it parses every player's answers into a per-player command list, shows a
 * countdown, then plays all players one step at a time. A step ends only after every player has
 * reported back for it. End-point arrivals are counted, and CheckGameFinished compares that count
 * with the in-game player number to choose between the win sequence and a retry. Ready and
 * connection indicators are rebuilt in full from socket lists on every update.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

public class CollaborationCodingGameManager : CodingGameManagerBase
{
	private CollaborationGameSceneManager gameSceneManager;
	private CollaborationGameSceneUIManager uiManager;
	public LCStageResult stageResult;
	/// <summary>
	/// Used both as the countdown canvas duration and as the delay before the first step, so
	/// movement begins as the countdown ends.
	/// </summary>
	private const float StartCollaborationSimulationWaitingTime = 3.2f;
	/// <summary>
	/// Ids of players that reached the end point during the current step; cleared after each step
	/// once their remaining commands are dropped.
	/// </summary>
	private List<int> thisTurnReachedEndPointPlayerIds = new List<int>();

	/// <summary>
	/// Number of entries in the command dictionary, which is how many callbacks a step must
	/// collect, including players with no command at that step.
	/// </summary>
	private int collaborationRunCommandPlayerNo;
	/// <summary>
	/// Reset to 0 at the start of each step and raised by AddCountAndCheckIfAllPlayerAnimFinished.
	/// </summary>
	private int collaborationRunCommandCounter;
	/// <summary>
	/// Reset in StartRunningCommands and raised on every EndPointReached call made before the game
	/// finishes.
	/// </summary>
	private int gameEndCounter;

	private LCCommandManager currentInUseCommandManager;

	/// <summary>
	/// Scales inversely with animSpeed: at animSpeed 2 the wait is 0.25 s, and at 0.5 it is 1 s.
	/// </summary>
	private float GetCheckGameFinishedWaitingTime()
	{
		return 0.5f / animSpeed;
	}

	/// <summary>
	/// Runs after map data arrives. It builds the map, spawns players and resets the command
	/// managers, then a coroutine applies the size limit, available commands and presets before
	/// calling callbackReadyAction.
	/// </summary>
	private void AfterGetMapDataInfoAction(LCMapDataInfo mapDataInfo)
	{
		gameMapManager.InitMap (mapDataInfo);

		InitPlayers(mapDataInfo.GetPlayerStartPosList());

		ResetCommandManagers(inControlPlayerCtrlDict);

		// Collaboration  should only have 1 commandmanager
		if(currentInUseCommandManagerList.Count > 0)
			currentInUseCommandManager = (LCCommandManager)currentInUseCommandManagerList[0];
		else
			currentInUseCommandManager = null;

		int commandsSizeLimit = mapDataInfo.GetCommandsSizeLimit();
		List<CommandManagerDetails.CommandsAvailable> commandsAvailableList = mapDataInfo.GetCommandsAvailableList();
		JSONArray presetCommands = mapDataInfo.GetPresetCommands();

		// If the server still lists the local user as ready, that state is cancelled first, so the
		// rebuilt panel never starts out marked ready. Indicators are then redrawn and the game is
		// flagged ready.
		Action callbackReadyAction = () => {
			LCGameSocket.UserReadyList userReadyList = Singleton<LCGameSocket>.instance.GetUserReadyList();
			if (userReadyList != null && userReadyList.playerList != null)
			foreach (int userId in userReadyList.playerList) {
				if (userId == Singleton<AccountManager>.instance.AmsId) {
					CollaborationCancel ();
					print("User Ready status cancelled due to reconnection");
				}
			}

			#region Set Player Ready Status
			SetPlayerReadyStatus();
			#endregion

			#region Set Socket
			GameReady();
			#endregion
		};

		StartCoroutine(
			ResetCommandManagerAvailableAndPresetCommands(commandsSizeLimit, commandsAvailableList, presetCommands, true, callbackReadyAction, isControllStartBtn: false)
		);
	}
		
	private void LoadMapDataInfo()
	{

		// LoadMapDataInfo is passed as the retry action, so a retry repeats the whole fetch.
		Action<AccountManager.ErrorType> apiFailedAction = (errorType) => {
			gameSceneManager.APICallFailedAction(errorType, LoadMapDataInfo);
			return;
		};

		GetMapDataInfoFromServer (false, string.Empty, false, AfterGetMapDataInfoAction, apiFailedAction);

	}

	#region InitPlayer
	/// <summary>
	/// Start positions are picked by the user's index in the room list, not by a separate count of
	/// players. With users [A, observer, B], A gets position 0, B gets position 2, and position 1
	/// stays unused.
	/// </summary>
	private void InitPlayers(List<GameMapGeneralInfo.PlayerPositionAndDirection> playerPosList)
	{
		if (playerPosList != null && playerPosList.Count > 0) {
			print ("No of player ::: " + playerPosList.Count);
			List<SpawnPlayerDetails> spawnPlayerDetailsList = new List<SpawnPlayerDetails> ();

			// Add online user ID fetched from group room list
			List<LCGameSocket.UsersInRoomJson> usersInRoomList = Singleton<LCGameSocket>.instance.GetUsersInRoomJson ();

			for (int i = 0; i < usersInRoomList.Count; i++) {
				LCGameSocket.UsersInRoomJson usersInRoom = usersInRoomList [i];

				if (usersInRoom.role.Contains ("observer")) {
					if (usersInRoom.amsID == Singleton<AccountManager>.instance.AmsId) {
						gameSceneManager.SetIsObserver (true);
					}
					continue;
				}

				// Only the local user is SELF, and only SELF shows a name.
				PlayerCtrlEnum.ControlType controlType = usersInRoom.amsID == Singleton<AccountManager>.instance.AmsId ? PlayerCtrlEnum.ControlType.InControl : PlayerCtrlEnum.ControlType.Robot;
				bool showName = controlType == PlayerCtrlEnum.ControlType.InControl;
				SpawnPlayerDetails spawnPlayerDetails = new SpawnPlayerDetails (playerPosList [i], usersInRoom.amsID, controlType, showName);
				spawnPlayerDetailsList.Add (spawnPlayerDetails);
			}
			SpawnPlayers (spawnPlayerDetailsList);
		} else {
			Debug.LogError ("No Player position in map data info. Please check.");
		}
	}
	#endregion

	/// <summary>
	/// After the delay, fewer arrivals than currentInGamePlayerNo means failure: for example, 2
	/// arrivals with 3 players shows the retry button and reports the failed simulation. Otherwise
	/// every player runs its end action and the game finishes.
	/// </summary>
	private System.Collections.IEnumerator CheckGameFinished()
	{
		yield return new WaitForSeconds(GetCheckGameFinishedWaitingTime());
		if(gameEndCounter < currentInGamePlayerNo)
		{
			uiManager.SetTryAgainButtonActive(true);
			Singleton<LCGameSocket>.instance.CompleteSimulationFail ();
		}
		else
		{
			Singleton<AudioManager>.instance.PlayWinningAnimation();
			
			foreach(PlayerCtrlBase playerCtrl in currentAllPlayerCtrlList)
			{
				playerCtrl.DoEndGameAction ();
			}

			GameFinished ();
		}


	}

	/// <summary>
	/// Returns the first key found in the dictionary, or -1 when the dictionary is null or empty.
	/// </summary>
	private int GetInControlPlayerId()
	{
		if (inControlPlayerCtrlDict != null && inControlPlayerCtrlDict.Count > 0) {
			foreach (int playerId in inControlPlayerCtrlDict.Keys) {
				return playerId;
			}
		}
		return -1;
	}
		
	/// <summary>
	/// Config entries are the player id, whether that id is the local user, and a constant true.
	/// </summary>
	protected override object[] GetPlayerAdditionalConfigArray (SpawnPlayerDetails spawnPlayerDetails)
	{
		bool isInControl = false;
		if (spawnPlayerDetails.playerId == Singleton<AccountManager>.instance.AmsId) {
			isInControl = true;
		}
		return new object[]{ spawnPlayerDetails.playerId, isInControl, true};
	}

	/// <summary>
	/// Dragging is refused while commands are playing; otherwise the scene manager decides.
	/// </summary>
	public override bool CheckIsAbleToDragCommands()
	{
		if (isRunningInControlPlayersCommands)
			return false;
		return gameSceneManager.CheckIsAbleToDragCommands ();
	}

	/// <summary>
	/// Arrivals after the game has finished are ignored. The id is stored once per step so the step
	/// loop can drop that player's remaining commands.
	/// </summary>
	public override void EndPointReached(int playerId)
	{

		if (!isGameFinished) {
			// When player reached endpoint, it will get to this method.
			gameEndCounter++;
			if (!thisTurnReachedEndPointPlayerIds.Contains (playerId)) {
				thisTurnReachedEndPointPlayerIds.Add (playerId);
			}
			print ("EndPointReached:: playerId:: " + playerId);
		}
	}

	/// <summary>
	/// Each manager is marked finished and then reset, so a new run starts from the ready state.
	/// </summary>
	protected override void ResetCommandManagersToReadyToRunCommands ()
	{
		foreach (CommandManagerBase cmdManager in currentInUseCommandManagerList) {
			cmdManager.FinishedRunAllCommands ();
			cmdManager.ResetAndReadyToRunCommands ();
		}
	}

	/// <summary>
	/// Only the local user's entry is used, so the dictionary must hold the AmsId key or the lookup
	/// throws KeyNotFoundException.
	/// </summary>
	protected override void RunCommandManagerCommands (Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict)
	{
		if (operationStepDetailsDict == null)
			return;

		currentInUseCommandManager.RunCommand (operationStepDetailsDict [Singleton<AccountManager>.instance.AmsId]);
	}

	/// <summary>
	/// A missing manager is skipped by Unity's object truth test.
	/// </summary>
	protected override void CommandManagerFinishedRunAllCommands(int playerId)
	{
		CommandManagerBase commandManager = GetCommandManager (playerId);

		if (commandManager) {
			commandManager.FinishedRunAllCommands ();
		}
	}



	/// <summary>
	/// The scene and UI managers are fetched only on the first Init and reused after that. The
	/// try-again reset acts on whatever manager is current when that line runs, and is skipped
	/// while none is set.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		if (gameSceneManager == null) {
			gameSceneManager = (CollaborationGameSceneManager)CodingGameSceneManagerBase.Instance;
			uiManager = gameSceneManager.uiManager;
		}
			
		uiManager.ResetGameButtons ();
		LoadMapDataInfo ();
		if((currentInUseCommandManager != null))
			currentInUseCommandManager.CollaborationTryAgainButton ();

	}
		
	#region StartSimulation
	/// <summary>
	/// commandInfoArray[0] must be a JSONObject. It is re-serialized to a string and read with
	/// JsonUtility into one command list per amsID. A repeated amsID would make Dictionary.Add
	/// throw.
	/// </summary>
	protected override void StartRunningCommands(object[] commandInfoArray)
	{
		base.StartRunningCommands (commandInfoArray);

		gameEndCounter = 0;

		int inControlPlayerId = GetInControlPlayerId ();
		//# Backend responded with simulate button pressed by someone
		CommandManagerDetails.CollaborationAnswerJson collaborationAnswerJson = JsonUtility.FromJson<CommandManagerDetails.CollaborationAnswerJson>(
			((JSONObject)commandInfoArray [0]).ToString());
		Dictionary<int, List<CommandDetails.CommandActions>> commandActionsListDict = new Dictionary<int, List<CommandDetails.CommandActions>> ();
		foreach (CommandManagerDetails.CollaborationPlayerCommands playerCommands in collaborationAnswerJson.playerCommands) {
			List<CommandDetails.CommandActions> commandActionsList = GetCommandActionsListFromJson (playerCommands.answers);
			commandActionsListDict.Add (playerCommands.amsID, commandActionsList);
		}
			
		// Managers are reset before the countdown so playback starts from the ready state.
		ResetCommandManagersToReadyToRunCommands ();

		uiManager.ShowReadyGoCanvas(StartCollaborationSimulationWaitingTime);
		Singleton<AudioManager> .instance.PlayReadyGo();
		SetCommandToPanel (commandActionsListDict);

		// Counts every player in the payload, including those whose list is empty, because they
		// still report once per step.
		collaborationRunCommandPlayerNo = commandActionsListDict.Count;
		StartCoroutine(
			RunNextCommandAfterSleep(StartCollaborationSimulationWaitingTime, inControlPlayerId, commandActionsListDict, 0)
		);

	}

	/// <summary>
	/// Returns early when nothing is playing, so repeated stop or retry calls do nothing further
	/// here.
	/// </summary>
	protected override void StopRunningCommands(bool resetPosition, bool isSaveTrial)
	{
		if (!isRunningInControlPlayersCommands) {
			print ("Currently not running in control players commands. Do not need to stop running commands.");
			return;
		}
		base.StopRunningCommands (resetPosition, isSaveTrial);

		StopAllCommandManagerCommands (isSaveTrial);

		StopAllPlayersAction ();

		// Restores start positions, map objects, breakable tiles, collected stars and the start
		// button.
		if (resetPosition) {
			// Move all player back to starting point
			InitAllPlayersPos ();

			// Reset break tile
			((LCStageMapManager)gameMapManager).CreateObjectsInMap();
			((LCStageMapManager)gameMapManager).ResetBreakableTile ();
			gameSceneManager.ResetStarCollected ();
			if(currentInUseCommandManager!=null)
				currentInUseCommandManager.SetStartButton (false);
		}
	}
	#endregion

	/// <summary>
	/// After the base spawn, finds the local user in the spawn list. Outside ACG mode, it stores
	/// that player id as PlayerNumber and points the camera using the spawn-list index, which can
	/// differ from the room-list index when observers are present.
	/// </summary>
	protected override void SpawnPlayers (List<SpawnPlayerDetails> spawnPlayerDetailsList)
	{
		base.SpawnPlayers (spawnPlayerDetailsList);
		if (spawnPlayerDetailsList != null) {
			int spawnPlayerDetailsIndex = spawnPlayerDetailsList.FindIndex (detail => {
				return detail.playerId == Singleton<AccountManager>.Instance.AmsId;
			});

			if (spawnPlayerDetailsIndex > -1) {
				SpawnPlayerDetails spawnPlayerDetails = spawnPlayerDetailsList [spawnPlayerDetailsIndex];
				if (GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.ACG) {
					Singleton<AccountManager>.instance.PlayerNumber = spawnPlayerDetails.playerId;
					((CollaborationGameSceneManager)CodingGameSceneManagerBase.Instance).InitCamera (spawnPlayerDetailsIndex);
				}
			}
		}
	}

	/// <summary>
	/// Socket entry point; wraps the payload as the single element StartRunningCommands expects.
	/// </summary>
	public void StartCollaborationSimulation (JSONObject simulateJsonObject)
	{
		StartRunningCommands (new object[]{ simulateJsonObject });
	}

	/// <summary>
	/// Notifies the socket with ArrangeMoves, stops playback and resets positions without saving a
	/// trial, then restores the panel's try-again state and hides the retry button.
	/// </summary>
	private void CollaborationTryAgain ()
	{
		Singleton<LCGameSocket> .instance.ArrangeMoves ();
		StopRunningCommands (true, false);

		if((currentInUseCommandManager != null))
			currentInUseCommandManager.CollaborationTryAgainButton ();
		uiManager.SetTryAgainButtonActive (false);
	}

	/// <summary>
	/// Shared by the cancel button and the reconnect path in AfterGetMapDataInfoAction.
	/// </summary>
	public void CollaborationCancel ()
	{
		uiManager.SetReadyUI (false);
		Singleton<LCGameSocket>.instance.ArrangeMoves ();
	}
		
	#region LCSocketCallback
	/// <summary>
	/// Everyone is cleared first, then each listed id is marked ready. A null list leaves all
	/// players shown as not ready.
	/// </summary>
	public void SetPlayerReadyStatus ()
	{
		uiManager.SetAllPlayersNotReady ();
		LCGameSocket.UserReadyList userReadyList = Singleton<LCGameSocket>.instance.GetUserReadyList ();
		if (userReadyList != null && userReadyList.playerList != null) {
			foreach (int playerId in userReadyList.playerList) {
				if (Singleton<AccountManager>.instance.AmsId == playerId) {
					uiManager.SetSelfReady ();
				} else {
					uiManager.SetOtherPlayerReady (playerId);
				}
			}
		}
	}

	/// <summary>
	/// Everyone else is marked disconnected first, then each online id is marked connected and the
	/// same list is passed to the scene manager.
	/// </summary>
	public void SetPlayerConnectionStatus ()
	{
		uiManager.SetAllOtherPlayersDisconnected ();
		LCGameSocket.OnlinePlayerList onlinePlayerList = Singleton<LCGameSocket>.instance.GetUserOnlineList ();

		foreach (int playerId in onlinePlayerList.playerList) {
			uiManager.SetOtherPlayerConnected (playerId);
		}
		gameSceneManager.UpdateUsersOnlineStatus (onlinePlayerList.playerList);
	}
	#endregion

	#region Button Call back
	/// <summary>
	/// Serializes the main panel as answer JSON and sends it to the server while the UI switches to
	/// the ready state.
	/// </summary>
	public void OnReadyBtnClick ()
	{
		uiManager.SetReadyUI (true);
		string answerJson = currentInUseCommandManager.GetAnswerJSONString (CommandManagerDetails.PanelType.MainPanel);
		print ("answerjson:::" + answerJson);
		LCStageResult.instance.SendCommandsToServer (answerJson);

		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX ();
	}

	public void OnCancelReadyBtnClick ()
	{
		CollaborationCancel ();
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX ();
	}

	public void OnTryAgainBtnClick ()
	{
		CollaborationTryAgain ();
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX ();
	}
	#endregion

	/// <summary>
	/// With 3 players, the third callback makes the counter 3, and 3 &gt;= 3 returns true. Any
	/// further call also returns true.
	/// </summary>
	private bool AddCountAndCheckIfAllPlayerAnimFinished()
	{
		collaborationRunCommandCounter++;
		if (collaborationRunCommandCounter >= collaborationRunCommandPlayerNo) {
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// Plays one step index for all players and recurses for the next. It stops once the game is
	/// finished. If no player has a command at this index, it schedules the finish check and
	/// finalizes the local manager. Otherwise it resets the counter and dispatches each player's
	/// command. When the last callback arrives, it advances the index, empties the lists of players
	/// that reached the end point and recurses.
	/// </summary>
	private void RunNextCommandSuccessively(int inControlPlayerId, Dictionary<int, List<CommandDetails.CommandActions>> commandActionsListDict, int currentStepIndex)
	{
		Resources.UnloadUnusedAssets ();

		//Special Case if game has finished in another's simulation
		if (isGameFinished) {
			return;
		}

		bool hasCommandNeedToRun = false;
		// The scan stops at the first player that still has a command at this index.
		foreach(KeyValuePair<int, List<CommandDetails.CommandActions>> kv in commandActionsListDict) {
			hasCommandNeedToRun = kv.Value.Count > currentStepIndex;
			if (hasCommandNeedToRun) {
				break;
			}
		}

		if (!hasCommandNeedToRun) {
			print ("All command has been run.");
			StartCoroutine (CheckGameFinished ());
			CommandManagerFinishedRunAllCommands (inControlPlayerId);
			return;
		}


		// Allow self operating, if response not back (and not really reach the game over page), counter will not back to 0
		collaborationRunCommandCounter = 0;
		// One callback shared by all players in this step; only the call that completes the count
		// advances.
		Action onCurrentAnimationFinished = () => {
			bool allPlayerAnimFinished = AddCountAndCheckIfAllPlayerAnimFinished ();

			if (allPlayerAnimFinished) {
				currentStepIndex++;

				// Started to reset
				foreach(int playerId in thisTurnReachedEndPointPlayerIds) {
					// Emptying the list makes Count 0, so this player has no commands in later
					// steps. For the local player, its manager is also finalized now.
					if(commandActionsListDict.ContainsKey(playerId)) {
						commandActionsListDict[playerId].Clear();
						if(playerId == inControlPlayerId) {
							CommandManagerFinishedRunAllCommands (inControlPlayerId);
						}
					}
				}
				// Cleared before the next step so arrivals are attributed to the step they
				// happened in.
				thisTurnReachedEndPointPlayerIds.Clear ();

				RunNextCommandSuccessively (inControlPlayerId, commandActionsListDict, currentStepIndex);
			}
		};

		foreach(KeyValuePair<int, List<CommandDetails.CommandActions>> kv in commandActionsListDict) {
			if (kv.Value.Count > currentStepIndex) {
				PlayerCtrlBase forCommandsPlayerCtrl = GetPlayerCtrl (kv.Key);
				Action<GameMapGeneralInfo.PlayerActionDetails> ProcessorAfterMapManagerCheckCommand =
					playerActionDetails => {forCommandsPlayerCtrl.PlayCommand (playerActionDetails, onCurrentAnimationFinished);};

				// For the local player, the block at the same index in the main panel is also run,
				// so the panel follows the animation. The panel must have at least as many blocks
				// as steps.
				if (kv.Key == inControlPlayerId) {
					CommandPanelStructure mainPanelStructure = currentInUseCommandManager.GetCommandPanelStructureFromPanelType (CommandManagerDetails.PanelType.MainPanel);
					CommandOperationModel.OperationStepDetails operationStepDetails = new CommandOperationModel.OperationStepDetails (currentStepIndex, mainPanelStructure.GetCommandStructureChildList () [currentStepIndex].GetComponent<LCActionBlocksAnswer>(), CommandManagerDetails.PanelType.MainPanel);
					Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict = new Dictionary<int, CommandOperationModel.OperationStepDetails> ();
					operationStepDetailsDict.Add (inControlPlayerId, operationStepDetails);
					RunCommandManagerCommands (operationStepDetailsDict);

				}


				CommandDetails.CommandActions commandSteps = kv.Value [currentStepIndex];
				GameMapGeneralInfo.PlayerPositionAndDirection playerCurrentPos = forCommandsPlayerCtrl.GetCurrentPos ();

				// The map manager checks the command against the current position and hands the
				// result to the callback, which plays the animation and reports completion.
				gameMapManager.CheckCommand(commandSteps, playerCurrentPos, ProcessorAfterMapManagerCheckCommand);

			} else {
				// A player with no command at this index still counts once, so the step can
				// complete.
				onCurrentAnimationFinished.Invoke ();
			}
		}
	}
		
	/// <summary>
	/// Keeps answer order; a null list gives an empty result.
	/// </summary>
	private List<CommandDetails.CommandActions> GetCommandActionsListFromJson(List<CommandManagerDetails.AnswerJSON> answerJson)
	{
		List<CommandDetails.CommandActions> commandActionsList = new List<CommandDetails.CommandActions>();
		if (answerJson != null) {
			for (int i = 0; i < answerJson.Count; i++) {
				commandActionsList.Add (answerJson [i].GetCommandActions ());
			}
		}
		return commandActionsList;
	}

	private System.Collections.IEnumerator RunNextCommandAfterSleep(float sleepSecond, int inControlPlayerId, Dictionary<int, List<CommandDetails.CommandActions>> commandActionsListDict, int currentStepIndex)
	{
		yield return new WaitForSeconds (sleepSecond);

		RunNextCommandSuccessively (inControlPlayerId, commandActionsListDict, currentStepIndex);
	}

	/// <summary>
	/// Fills the main panel with the local user's answers only when it is empty, so blocks already
	/// on the panel stay. The dictionary must contain the local AmsId.
	/// </summary>
	private void SetCommandToPanel(Dictionary<int, List<CommandDetails.CommandActions>> commandActionsListDict)
	{
		if (commandActionsListDict == null) {
			return;
		}

		CommandPanelStructure mainPanelStructure = currentInUseCommandManager.GetCommandPanelStructureFromPanelType (CommandManagerDetails.PanelType.MainPanel);
		if (mainPanelStructure.GetAllLevelChildCount () > 0) {
			return;
		}

		List<CommandDetails.CommandActions> commandActionsList = commandActionsListDict [Singleton<AccountManager>.instance.AmsId];
		foreach (CommandDetails.CommandActions commandActions in commandActionsList) {
			// Inserting at the current child count appends each block after the previous one,
			// keeping answer order.
			currentInUseCommandManager.CreateUserCommandActionAnswerBlock (commandActions, false, mainPanelStructure, mainPanelStructure.GetAllLevelChildCount ());
		}
	}

	private System.Collections.IEnumerator HideRunBtnCoroutine()
	{
		yield return null; //This prevent error caused from summary panel OnOpen()
		currentInUseCommandManager.SetStartButton(true);
	}
}
