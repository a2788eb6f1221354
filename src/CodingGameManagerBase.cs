/*
 * An abstract Unity component that subclasses extend to run one round of the block-coding puzzle.
 * Awake stores the live instance in a static field. SpawnPlayers reuses pooled character objects
 * by list index and files each one as in-control or robot. ResetCommandManagers then binds one
 * command manager to each in-control character, and the coroutine refills their panels for the
 * level. Map data comes either from a server call, which can also write a cache file and record a
 * checksum, or from reading that cache file back. The start, stop, ready and finished transitions
 * set state flags before raising events for listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dallatix.Core;
using SimpleJSON;
using UnityEngine;

public abstract class CodingGameManagerBase : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened subclass instance is the one other code
    /// reaches.
    /// </summary>
    public static CodingGameManagerBase Instance;

    /// <summary>
    /// All four events are checked for null before they are raised, so having no subscribers is
    /// fine.
    /// </summary>
    public event Action gameReadyEvent;
    public event Action gameFinishedEvent;
    public event Action startRunningInControlPlayersCommandsEvent;
    public event Action stopRunningInControlPlayersCommandsEvent;

    public GameMapManagerBase gameMapManager;

    /// <summary>
    /// Within this class Init only clears this flag, and GetIsGameFinished reports it; setting it
    /// to true is left to subclasses.
    /// </summary>
    protected bool isGameFinished = false;
    protected bool isRunningInControlPlayersCommands = false;
    /// <summary>
    /// Toggled only by Pause and UnPause; Init does not reset it.
    /// </summary>
    protected bool isOnPause = false;

    //animSpeed
    protected float animSpeed = 1f;

    //player
    public PlayerCtrlBase playerCtrlTemplate;
    public Transform playerCtrlContainer;
    /// <summary>
    /// Both counts are zeroed at the start of every SpawnPlayers. CommandManagersGameEnd treats an
    /// in-game count of exactly 1 as single-player.
    /// </summary>
    protected int currentInGamePlayerNo = 0;
    protected int currentInControlPlayerNo = 0;
    /// <summary>
    /// Keyed by playerId. Dictionary.Add throws if one spawn list holds the same id twice with the
    /// same control type.
    /// </summary>
    protected Dictionary<int, PlayerCtrlBase> inControlPlayerCtrlDict = new Dictionary<int, PlayerCtrlBase>();
    protected Dictionary<int, PlayerCtrlBase> robotPlayerCtrlDict = new Dictionary<int, PlayerCtrlBase>();
    /// <summary>
    /// The pool grows and never shrinks. Spawn entry i always reuses pool slot i, so surplus pooled
    /// characters stay hidden after a smaller spawn.
    /// </summary>
    private List<PlayerCtrlBase> playerCtrlPool = new List<PlayerCtrlBase>();
    protected List<PlayerCtrlBase> currentAllPlayerCtrlList = new List<PlayerCtrlBase>();
    //player -- setup
    protected class SpawnPlayerDetails
    {
        public GameMapGeneralInfo.PlayerPositionAndDirection initPos;
        public int playerId;
        public PlayerCtrlEnum.ControlType controlType;
        public bool isPlaySFX;
        public SpawnPlayerDetails(GameMapGeneralInfo.PlayerPositionAndDirection initPos, int playerId, PlayerCtrlEnum.ControlType controlType, bool isPlaySFX)
        {
            this.initPos = initPos;
            this.playerId = playerId;
            this.controlType = controlType;
            this.isPlaySFX = isPlaySFX;
        }
    }
    /// <summary>
    /// Called once per spawned character, after InitPlayer; the returned array is passed unchanged
    /// to InitAdditionalConfig.
    /// </summary>
    protected abstract object[] GetPlayerAdditionalConfigArray(SpawnPlayerDetails spawnPlayerDetails);

    //command
    public List<CommandManagerBase> allCommandManagerList = new List<CommandManagerBase>();
    /// <summary>
    /// The subset of allCommandManagerList bound to players this round, rebuilt by
    /// ResetCommandManagers.
    /// </summary>
    protected List<CommandManagerBase> currentInUseCommandManagerList = new List<CommandManagerBase>();

    private void Awake()
    {
        Instance = this;
    }

    public float GetAnimSpeed()
    {
        return animSpeed;
    }

    /// <summary>
    /// Level 2 gives 2.5. Any other value gives 1 in classroom multiplayer and 1.5 otherwise, so a
    /// level of 1 in single-player yields 1.5.
    /// </summary>
    public void SetAnimSpeed(int speedLevel)
    {
        switch (speedLevel)
        {
            case 2:
                animSpeed = 2.5f;
                break;
            default:
                if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom && GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer)
                {
                    animSpeed = 1f;
                }
                else
                {
                    animSpeed = 1.5f;
                }
                break;
        }
    }

    public bool GetIsGameFinished()
    {
        return isGameFinished;
    }

    public bool GetIsRunningInControlPlayersCommands()
    {
        return isRunningInControlPlayersCommands;
    }

    /// <summary>
    /// Clears only the finished and running flags; pause state, players and command managers are
    /// untouched.
    /// </summary>
    public virtual void Init()
    {
        isGameFinished = false;
        isRunningInControlPlayersCommands = false;
    }

    public abstract bool CheckIsAbleToDragCommands();

    public abstract void EndPointReached(int playerId);

    /// <summary>
    /// The flag is set before the event fires, so a listener that calls
    /// GetIsRunningInControlPlayersCommands already sees true. The base class ignores the
    /// arguments.
    /// </summary>
    protected virtual void StartRunningCommands(params object[] commandInfoArray)
    {
        isRunningInControlPlayersCommands = true;

        if (startRunningInControlPlayersCommandsEvent != null)
        {
            startRunningInControlPlayersCommandsEvent();
        }
    }

    /// <summary>
    /// The base class ignores both arguments; overrides decide whether to reset positions or save a
    /// trial.
    /// </summary>
    protected virtual void StopRunningCommands(bool resetPosition, bool isSaveTrial)
    {
        isRunningInControlPlayersCommands = false;

        if (stopRunningInControlPlayersCommandsEvent != null)
        {
            stopRunningInControlPlayersCommandsEvent();
        }
    }

    public virtual void Pause()
    {
        isOnPause = true;
    }

    public virtual void UnPause()
    {
        isOnPause = false;
    }
    
    /// <summary>
    /// The base version runs the callback at once; overrides can do their teardown before calling
    /// it.
    /// </summary>
    public virtual void LeaveGameBeforeGameFinished(Action onCodingGameActionDone)
    {
        if (onCodingGameActionDone != null)
        {
            onCodingGameActionDone();
        }
    }

    /// <summary>
    /// Clears all per-round player state and hides every pooled character before spawning, so
    /// players from the last round never linger. A null list leaves nobody shown.
    /// </summary>
    protected virtual void SpawnPlayers(List<SpawnPlayerDetails> spawnPlayerDetailsList)
    {
        //reset
        inControlPlayerCtrlDict.Clear();
        robotPlayerCtrlDict.Clear();
        currentAllPlayerCtrlList.Clear();
        currentInGamePlayerNo = 0;
        currentInControlPlayerNo = 0;
        
        //hide all
        foreach (PlayerCtrlBase playerCtrl in playerCtrlPool)
        {
            playerCtrl.StopPlayerAction();//stop existing action before hide
            playerCtrl.HidePlayer();
        }
        
        //spawn player
        if (spawnPlayerDetailsList != null)
        {
            // With 2 pooled characters and 3 entries, entries 0 and 1 reuse the pool and entry 2
            // instantiates a new one, leaving a pool of 3.
            for (int i = 0; i < spawnPlayerDetailsList.Count; i++)
            {
                SpawnPlayerDetails itemSpawnPlayerDetails = spawnPlayerDetailsList[i];
                
                PlayerCtrlBase itemPlayerCtrlBase = null;

                if (i < playerCtrlPool.Count)//use existing in pool
                {
                    itemPlayerCtrlBase = playerCtrlPool[i];
                }
                else//new
                {
                    itemPlayerCtrlBase = Instantiate(playerCtrlTemplate);
                    playerCtrlPool.Add(itemPlayerCtrlBase);
                    GameUtil.InsertChildrenListToParentTransform(playerCtrlContainer, new List<PlayerCtrlBase> { itemPlayerCtrlBase }, false, -1);
                }
                
                // The last argument is the entry's index in the spawn list.
                itemPlayerCtrlBase.InitPlayer(this, itemSpawnPlayerDetails.playerId, itemSpawnPlayerDetails.initPos, itemSpawnPlayerDetails.isPlaySFX, i);

                itemPlayerCtrlBase.InitAdditionalConfig(GetPlayerAdditionalConfigArray(itemSpawnPlayerDetails));
                itemPlayerCtrlBase.ShowPlayer();
                currentInGamePlayerNo += 1;
                // A control type other than InControl or Robot still counts in
                // currentInGamePlayerNo and currentAllPlayerCtrlList but goes into neither
                // dictionary.
                switch (itemSpawnPlayerDetails.controlType)
                {
                    case PlayerCtrlEnum.ControlType.InControl:
                        inControlPlayerCtrlDict.Add(itemSpawnPlayerDetails.playerId, itemPlayerCtrlBase);                       
                        currentInControlPlayerNo += 1;
                        break;
                    case PlayerCtrlEnum.ControlType.Robot:
                        robotPlayerCtrlDict.Add(itemSpawnPlayerDetails.playerId, itemPlayerCtrlBase);
                        break;
                }
                
                //all 
                currentAllPlayerCtrlList.Add(itemPlayerCtrlBase);
            }
        }
    }

    //CommandManagers
    protected abstract void ResetCommandManagersToReadyToRunCommands();

    protected abstract void RunCommandManagerCommands(Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict);

    //After Game Ready
    protected void GameReady()
    {
        if (gameReadyEvent != null)
        {
            gameReadyEvent();
        }
    }

    protected void GameFinished()
    {
        if (gameFinishedEvent != null)
        {
            gameFinishedEvent();
        }
    }

    //map
    protected void GetMapDataInfoFromServer(bool saveToFile, string saveFileFullPath, bool isChecksumRecordExist, Action<LCMapDataInfo> onSuccess, Action<AccountManager.ErrorType> onFailure)
    { 
        // Takes the "result" node of the response, lets InitMapDataInfo optionally cache it, then
        // passes the built map info to onSuccess.
        Action<JSONNode> loadQuestionDetailsCallBack = delegate (JSONNode jsonNode)
        {
            JSONNode mapNode = jsonNode["result"];
            LCMapDataInfo lcMapDataInfo = InitMapDataInfo(mapNode, saveToFile, saveFileFullPath, isChecksumRecordExist);
            if (onSuccess != null)
            {
                onSuccess(lcMapDataInfo);
            }
        };
        
        // The request targets the currently chosen stage id; onFailure is passed through
        // unchanged, so failures never reach the callback above.
        Singleton<AccountManager>.Instance.GetQuestionDetails(Singleton<AccountManager>.instance.ChosenStageId, loadQuestionDetailsCallBack, onFailure);
    }

    protected LCMapDataInfo GetMapDataInfoByCacheFile(string cacheFileFullPath)
    {
        UnityEngine.MonoBehaviour.print("cacheFileFullPath ::::::::: " + cacheFileFullPath);
        // Exceptions from a missing or unreadable file reach the caller, because nothing here
        // catches them.
        string result = System.IO.File.ReadAllText(cacheFileFullPath);
        JSONNode mapNode = SimpleJSON.JSON.Parse(result);
        return new LCMapDataInfo(mapNode);
    }

    private LCMapDataInfo InitMapDataInfo(JSONNode mapNode, bool saveToFile, string saveFileFullPath, bool isChecksumRecordExist)
    {
        MonoBehaviour.print(mapNode);
        //save file
        if (saveToFile)
        {
            // Creates the cache folder on first save so that WriteAllText has somewhere to write.
            string saveDir = System.IO.Path.GetDirectoryName(saveFileFullPath);
            if (!System.IO.Directory.Exists(saveDir))
            {
                System.IO.Directory.CreateDirectory(saveDir);
            }
            // Writes the node's JSON text, which GetMapDataInfoByCacheFile later parses back into
            // the same kind of object.
            System.IO.File.WriteAllText(saveFileFullPath, mapNode.ToString());

            // The checksum is recorded only when the file was saved. An existing record for the
            // stage is updated, otherwise a new one is inserted.
            if (isChecksumRecordExist)
            {
                Singleton<APICallHandler>.instance.UpdateChecksumById(Singleton<AccountManager>.instance.ChosenStageId, GameDataCtx.chosenChecksum);
            }
            else
            {
                Singleton<APICallHandler>.instance.InsertChecksum(Singleton<AccountManager>.instance.ChosenStageId, GameDataCtx.chosenChecksum);
            }
        }

        return new LCMapDataInfo(mapNode);
    }

    //相関動作
    protected void StopAllPlayersAction()
    {
        foreach (PlayerCtrlBase itemPlayerCtrl in currentAllPlayerCtrlList)
        {
            itemPlayerCtrl.StopPlayerAction();
        }
    }

    protected void InitAllPlayersPos()
    {
        foreach (PlayerCtrlBase itemPlayerCtrl in currentAllPlayerCtrlList)
        {
            itemPlayerCtrl.SetPlayerToInitPos();
        }
    }

    /// <summary>
    /// Linear search over this round's characters; returns the first id match, or null for an id
    /// not spawned this round.
    /// </summary>
    protected PlayerCtrlBase GetPlayerCtrl(int playerId)
    {
        foreach (PlayerCtrlBase itemPlayerCtrl in currentAllPlayerCtrlList)
        {
            if (itemPlayerCtrl.GetPlayerId() == playerId)
            {
                return itemPlayerCtrl;
            }
        }
        return null;
    }

    /// <summary>
    /// Binds managers by the dictionary's enumeration order: with ids 5 and 7,
    /// allCommandManagerList[0] gets 5 and [1] gets 7. allCommandManagerList needs at least as many
    /// entries as the dictionary. A null dictionary is logged and leaves no manager in use.
    /// Finally, every bound manager is stopped without saving a trial.
    /// </summary>
    protected void ResetCommandManagers(Dictionary<int, PlayerCtrlBase> playerCtrlDict)
    {
        //reset
        currentInUseCommandManagerList.Clear();
        if (playerCtrlDict == null)
        {
            Debug.LogError("playerCtrlDict == null");
            return;
        }
        int order = 0;
        foreach (KeyValuePair<int, PlayerCtrlBase> playpair in playerCtrlDict)
        {
            allCommandManagerList[order].InitCommandManager(playpair.Key, playpair.Value);
            currentInUseCommandManagerList.Add(allCommandManagerList[order]);
            order++;
        }
        StopAllCommandManagerCommands(false);
    }

    /// <summary>
    /// A coroutine that must be started with StartCoroutine. It clears every in-use panel, waits
    /// one frame, then applies the same limit, available commands and preset commands to each
    /// manager and turns its start button off before calling onFinished.
    /// </summary>
    protected IEnumerator ResetCommandManagerAvailableAndPresetCommands(int mainPanelCommandLimit, List<CommandManagerDetails.CommandsAvailable> availableCommandList, JSONArray presetCommandJSONArray, bool isShowMainPanel = true, Action onFinished=null, bool isControllStartBtn=true)
    {
        foreach (CommandManagerBase itemManagerBase in currentInUseCommandManagerList)
        {
            itemManagerBase.RemoveAllCommandsFromAllPanel(isControllStartBtn);
            if (isShowMainPanel == true)
            {
                itemManagerBase.ShowMainPanel();
            }
        }
        // Puts the refill on the next frame, after the clearing pass has run.
        yield return null;
        foreach (CommandManagerBase itemManagerBase in currentInUseCommandManagerList)
        {
            itemManagerBase.SetCommandLimit(CommandManagerDetails.PanelType.MainPanel, mainPanelCommandLimit);
            itemManagerBase.ShowCommandsForLevel(availableCommandList);
            itemManagerBase.AddPresetCommands(presetCommandJSONArray);
            itemManagerBase.SetStartButton(false);
        }

        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Acts only on managers in use this round.
    /// </summary>
    protected void StopAllCommandManagerCommands(bool isSaveTrial)
    {
        foreach (CommandManagerBase itemManagerBase in currentInUseCommandManagerList)
        {
            itemManagerBase.StopRunningSimulation(false, isSaveTrial);
        }
    }

    /// <summary>
    /// Returns the field itself, so callers share the same list that ResetCommandManagers clears
    /// and refills.
    /// </summary>
    public List<CommandManagerBase> GetAllInUseCommandManagers()
    {
        return currentInUseCommandManagerList;
    }

    protected abstract void CommandManagerFinishedRunAllCommands(int playerId);

    /// <summary>
    /// Searches every manager, not just those in use, and returns the first whose player id
    /// matches, or null.
    /// </summary>
    public CommandManagerBase GetCommandManager(int playerId)
    {
        foreach (CommandManagerBase itemManagerBase in allCommandManagerList)
        {
            if (itemManagerBase.GetPlayerId() == playerId)
            {
                return itemManagerBase;
            }
        }
        return null;
    }

    /// <summary>
    /// One entry per in-use manager, in the order the managers were bound.
    /// </summary>
    protected List<CommandOperationModel.WholeOperation> GetWholeOperationListByCommandManagers()
    {
        List<CommandOperationModel.WholeOperation> result = new List<CommandOperationModel.WholeOperation>();
        foreach (CommandManagerBase itemManagerBase in currentInUseCommandManagerList)
        {
            CommandOperationModel.WholeOperation target = itemManagerBase.GetCurrentWholeOperation();
            result.Add(target);
        }
        return result;
    }

    //player would be robot after game finished. therefore, also stop command manager
    public void CommandManagersGameEnd()
    {
        // Single-player calls WinAndStopSimulation(true) on the first in-use manager; classroom
        // multiplayer stops every in-use manager and saves a trial; every other case stops them
        // without saving.
        if (currentInGamePlayerNo == 1)
        {
            currentInUseCommandManagerList[0].WinAndStopSimulation(true);
        }
        else if(GameConfig.GameMode == GameConfigEnum.GameMode.Classroom && GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ClassroomMultiplayer)
        {
            StopAllCommandManagerCommands(true);
        }
        else
        {
            StopAllCommandManagerCommands(false);
        }
    }
}
