/*
 * Loads a stage's map data from a local JSON cache or the server, builds the scene objects for it,
 * places the players and answers movement queries against the tile data. Start logs the game start
 * and calls InitGame, which sets the profile text and camera and then calls
 * GetStageMapDataByLevel. That method reaches InitMapDataInfo either directly from a cached file
 * or through the server callback. InitMapDataInfo builds mapDataInfo, and GenerateMapVisual then
 * rebuilds tiles, crystals, magic boxes, ends and switches, spawns players and refills the command
 * panel. Map data keeps x and y as floor coordinates and z as height, while scene positions swap
 * them to (x, z, y). mapTilesData, filled during generation, is the state that CheckTile,
 * PlayerCanEnterTile and UpdateTileWalkable read and change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dallatix.Core;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageMapManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach it from their own Start; a second instance would
    /// overwrite it.
    /// </summary>
    public static StageMapManager instance;

    // for hide visiablity

    public GameObject allBaseObjects;
    public GameObject inGameCanvas;
    //  end of it

    public BaseCrystalAndWater baseCrystal1;
    public BaseCrystalAndWater baseCrystal2;
    public Material levelTwoSkyBoxMaterial;

    public GameObject generalErrorMessage;

    public GameObject stageOneBase;
    public GameObject stageTwoBase;

    public Text usernameText;
    public Text missionNumberText;

    public Image userGenderImage;
    public Sprite femaleAstronautSprite;

    public Animator topButtons;

    public Camera perspectiveCamera;
    public PlayerController[] playerControllers;
    
    /// <summary>
    /// Indexed by spawn slot in shared play (0, 1, ...) and at index 4 for solo play, so both
    /// arrays need at least five entries.
    /// </summary>
    public Vector3[] cameraPosition;
    public Vector3[] cameraRotation;
    
    public StageResult stageResult;

    public ARModeManager arModeManager;
    public MultiplayerManager multiplayerManager;
    
    public GameObject playerList;
    
    public GameObject mapTilesParent;
    public GameObject collectableParent;
    public GameObject magicBoxParent;
    public GameObject switchAndDoorParent;
    public GameObject fireParent;
    public GameObject endParent;

    /// <summary>
    /// One entry per floor tile in map-data coordinates, rebuilt on each GenerateMapVisual. It
    /// includes tiles that were not drawn, so walkability checks still see them.
    /// </summary>
    private List<MapTileInfo> mapTilesData;
    /// <summary>
    /// Indexed by tileTypeId - 1, so id 1 uses element 0 and id 2 uses element 1.
    /// </summary>
    public TileType[] tileTypes;

    public GameObject starPrefab;
    public GameObject badCrystalPrefab;
    public GameObject firePrefab;
    
    /// <summary>
    /// Ends use prefabs in order from index 0 in shared play and from index 4 in solo play; ends
    /// beyond the array's length are not drawn.
    /// </summary>
    public GameObject[] endObjectPrefab;
    public GameObject[] switchAndTargetPrefab;
    
    private MapDataInfo mapDataInfo;
    /// <summary>
    /// Scene objects of tiles with type id 2, kept so ResetBreakableTile can replace them.
    /// </summary>
    private List<GameObject> brokenTilesList;

    [HideInInspector]
    public bool isItJumpUp = true;

    private string questionPreviewJSONStr = string.Empty;

    /// <summary>
    /// Result of CheckTile for a target tile. Water is also returned when no tile exists in that
    /// column or when the tile found is not walkable.
    /// </summary>
    public enum TilePositionAttribute
    {
        Walkable,
        Water,
        Wall,
        Fall,
        JumpInPlaceAndDie
    }

    private void Awake()
    {
        instance = this;
    }

    // Start Recording Stage Log
    void Start()
    {
        // Logs the three command panels' answer JSON before the first load, so the start entry
        // holds the commands as they were when the scene opened.
        Singleton<MicroBehaviourManager>.instance.AddStartEndGameLog(MicroBehaviourEnum.StartEndStatus.StartGame,
            CommandManager.instance.GetAnswerJson(CommandManager.Panel.MainPanel),
            CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionOne),
            CommandManager.instance.GetAnswerJson(CommandManager.Panel.FunctionTwo));
        
        InitGame(false, true);
    }

    /// <summary>
    /// With isGameReset true, it clears commands, results and the crystal animation and shows or
    /// hides the canvas as requested. With false (the first load from Start), it only runs the
    /// opening camera check and ignores openInGameCanvas. Both paths then reload the map, so a
    /// reset rebuilds every object from fresh data.
    /// </summary>
    public void InitGame(bool isGameReset, bool openInGameCanvas)
    {
        if (isGameReset)
        {
            inGameCanvas.SetActive(openInGameCanvas);

            if(SceneManager.GetActiveScene().name.Contains("ARGameMode"))
                InGameTutorial.instance.ResetTutorialObjects();
            
            CommandManager.instance.InitCommandManager();
            CommandManager.instance.StopRunningSimulation(false);
            CommandManager.instance.ResetGameButtons();
            
            stageResult.resultPanel.InitResultPanel();
            stageResult.InitStageResult();
            
            DisablePerspectiveCameraAnimation();
            // Only level key 1 uses baseCrystal1; every other key resets baseCrystal2, matching
            // the base chosen in ActiveBase.
            if (AccountManager.instance.ChosenLevelKey == 1)
            {
                baseCrystal1.ResetCrystalAnimation();
            }
            else
            {
                baseCrystal2.ResetCrystalAnimation();
            }
        }
        else
        {
            CheckIfOpeningAnimationNeeded();
        }

        InitProfile();

        InitCamera();

        GetStageMapDataByLevel();
    }

    private void InitProfile()
    {
        // Only the female case sets a sprite; otherwise the image keeps whatever sprite it already
        // has.
        if (AccountManager.instance.UserGender == AccountManager.Gender.Female)
        {
            userGenderImage.sprite = femaleAstronautSprite;
        }
        
        if (GameDataCtx.isSinglePlayer)
        {
            usernameText.text = AccountManager.instance.DisplayName;
            // Solo missions are padded to three digits, so stage 7 shows as "007"; the shared
            // mission number is not padded.
            missionNumberText.text = LanguageManager.instance.GetWord("MISSION") + " " + AccountManager.instance.ChosenStageNum.ToString("000");
        }
        else
        {
            missionNumberText.text = LanguageManager.instance.GetWord("MISSION") + " " + AccountManager.instance.CollaborationMissionNum.ToString();
        }
            
        missionNumberText.font = LanguageManager.instance.GetFont();
    }

    /// <summary>
    /// Only solo play sets the camera here; in shared play SpawnPlayers moves it to the local
    /// player's slot.
    /// </summary>
    void InitCamera()
    {
        if (GameDataCtx.isSinglePlayer)
        {
            perspectiveCamera.transform.localPosition = cameraPosition[4];
            perspectiveCamera.transform.localEulerAngles = cameraRotation[4];
        }
    }
    
    /// <summary>
    /// Starts the camera's opening animation unless the chosen stage is in the list for its level
    /// key, or the game is shared. Other level keys never match a list.
    /// </summary>
    public void CheckIfOpeningAnimationNeeded()
    {
        bool isFlag = true;
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            if (AccountManager.instance.ChosenStageId == 50 ||
                AccountManager.instance.ChosenStageId == 86 ||
                AccountManager.instance.ChosenStageId == 87 ||
                AccountManager.instance.ChosenStageId == 97 ||
                AccountManager.instance.ChosenStageId == 97 ||
                AccountManager.instance.ChosenStageId == 102 ||
                AccountManager.instance.ChosenStageId == 105 ||
                AccountManager.instance.ChosenStageId == 42 ||
                AccountManager.instance.ChosenStageId == 98 ||
                AccountManager.instance.ChosenStageId == 119)
            {
                isFlag = false;
            }
        }
        else if (AccountManager.instance.ChosenLevelKey == 2)
        {
            if (AccountManager.instance.ChosenStageId == 155 || 
                AccountManager.instance.ChosenStageId == 156 ||
                AccountManager.instance.ChosenStageId == 157 ||
                AccountManager.instance.ChosenStageId == 161 ||
                AccountManager.instance.ChosenStageId == 163 ||
                AccountManager.instance.ChosenStageId == 164 ||
                AccountManager.instance.ChosenStageId == 107 ||
                AccountManager.instance.ChosenStageId == 181 ||
                AccountManager.instance.ChosenStageId == 182 ||
                AccountManager.instance.ChosenStageId == 206)
            {
                isFlag = false;
            }
        }

        if (!GameDataCtx.isSinglePlayer)
        {
            isFlag = false;
        }

        if (isFlag)
        {
            perspectiveCamera.GetComponent<Animator>().enabled = true;
        }

        // Scheduled in every case, so the animator is switched off 1.5 seconds later whether or
        // not it was started.
        Invoke("DisablePerspectiveCameraAnimation", 1.5f);
    }

    void DisablePerspectiveCameraAnimation()
    {
        perspectiveCamera.GetComponent<Animator>().enabled = false;
    }

    /// <summary>
    /// Plays one of two animator states by name; these must exist in the topButtons controller.
    /// </summary>
    public void ShowOrHideCompass(bool isShowCompass)
    {
        if (isShowCompass)
        {
            topButtons.Play("TopButtons_FadeIn1");
        }
        else
        {
            topButtons.Play("TopButtons_FadeIn2");
        }
    }

    /// <summary>
    /// Rebuilds the whole scene map from mapDataInfo. The later steps depend on the earlier ones:
    /// tiles and mapTilesData come first, then the objects placed on them, then players and
    /// commands. ActiveBase runs last and hides the loading screen.
    /// </summary>
    void GenerateMapVisual()
    {
        mapTilesData = new List<MapTileInfo>();
        brokenTilesList = new List<GameObject>();

        List<Vector3> endPositions = mapDataInfo.GetEndPositions();
        // Stays at zero when the map has no end; a zero value disables the tile skip below.
        Vector3 MainPlayerEndPos = new Vector3();

        if (endPositions.Count > 0)
        {
            // Converted to scene order (x, z, y) so it can be compared with tile scene positions.
            MainPlayerEndPos = new Vector3(endPositions[0].x, endPositions[0].z, endPositions[0].y);   
        }

        // Destroy is deferred to the end of the frame, so old tiles still exist while new ones are
        // created this frame.
        foreach (Transform child in mapTilesParent.transform)
        {
            Destroy(child.gameObject);
        }

        List<MapTileInfo> floorTiles = mapDataInfo.GetStageFloor();
        foreach (MapTileInfo mapTileInfo in floorTiles)
        {
            TileType mapTileType = tileTypes[mapTileInfo.tileTypeId - 1];
            // Added before the skip check, so the tile under the main end still counts for
            // walkability even though it is not drawn.
            mapTilesData.Add(mapTileInfo);

            Vector3 tileVisualPos = new Vector3(mapTileInfo.position.x, mapTileInfo.position.z, mapTileInfo.position.y);

                // In solo play, no tile is drawn under the first end position. An end at the
                // origin never causes a skip because zero means "no end".
                if(GameDataCtx.isSinglePlayer && MainPlayerEndPos != Vector3.zero && MainPlayerEndPos == tileVisualPos)
                    continue;

            GameObject tileObject = Instantiate(mapTileType.tileVisualPrefab, tileVisualPos, Quaternion.identity);
            // With worldPositionStays false, the instantiation position becomes the local position
            // under the parent, so the map follows mapTilesParent's transform.
            tileObject.transform.SetParent(mapTilesParent.transform, false);

            if (mapTileInfo.tileTypeId == 2)
            {
                brokenTilesList.Add(tileObject);
            }
        }

        CreateObjectsInMap();

        Scene currentScene = SceneManager.GetActiveScene();
        if (currentScene.name.Contains("ARGameMode"))
        {
            SpawnPlayers();
        }
        else
        {
            // Preview scenes only activate as many controllers as the map has player positions;
            // the AR scene fills slots from the room's user list.
            SpawnPlayersForPreviewMode(mapDataInfo.GetPlayersPosition().Count);
        }

        StartCoroutine(ResetPanelAndAddPresetCommands());
        // MERS mode always hides AR mode; other modes follow the map's flag.
        var isArEnable = GameConfig.GameMode == GameConfigEnum.GameMode.MERS ? false : GetIsAREnable();
        arModeManager.IsShowArMode(isArEnable);

        ActiveBase(true);

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Each step first destroys what its parent holds, so calling this again replaces the objects
    /// instead of adding more.
    /// </summary>
    public void CreateObjectsInMap()
    {
        this.CreateStarsInMap();
        this.CreateMagicBoxInMap();
        this.CreateEndPointInMap();
        this.CreateSwitchesInMap();
    }

    public bool GetIsAREnable()
    {
        var isArModeOn = mapDataInfo.GetIsArModeOn();
        return isArModeOn;
    }
    
    public void ActiveBase(bool isActive)
    {
        // Level key 1 shows stage one's base; any other key shows stage two's base and changes the
        // global render settings.
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            stageOneBase.SetActive(isActive);
        }
        else
        {
            stageTwoBase.SetActive(isActive);
            RenderSettings.skybox = levelTwoSkyBoxMaterial;
            // The ambient light is copied from the sky colour that was current before the skybox
            // changed; UpdateEnvironment below then refreshes the environment lighting from the
            // new skybox.
            RenderSettings.ambientLight = RenderSettings.ambientSkyColor;
            RenderSettings.ambientIntensity = 0.81f;

            Color newSkyBoxColor = new Color();
            // If parsing failed, newSkyBoxColor would stay the default colour.
            ColorUtility.TryParseHtmlString("#4800FFFF", out newSkyBoxColor);
            RenderSettings.fogColor = newSkyBoxColor;
            RenderSettings.fog = true;
            DynamicGI.UpdateEnvironment();
            print("i updated fog color :::: " + newSkyBoxColor);
        }

        // Runs on both branches, so the loading screen closes once the base is shown.
        GeneralLoadingScreen.instance.HideLoadingScreen();
    }
    
    /// <summary>
    /// Waits for the removal coroutine to finish and for the frame to end before adding presets, so
    /// new commands are not mixed into the panel that is still being cleared.
    /// </summary>
    IEnumerator ResetPanelAndAddPresetCommands()
    {
        yield return StartCoroutine(CommandManager.instance.RemoveAllCommandsEnumator());
        yield return new WaitForEndOfFrame();

        ShowAndAddPresetCommands();
        
        yield return new WaitForEndOfFrame();

        // In AR scenes only shared play checks reconnection; in preview scenes the command UI is
        // shown or hidden by player mode.
        if (SceneManager.GetActiveScene().name.Contains("ARGameMode"))
        {
            if (!GameDataCtx.isSinglePlayer)
            {
                multiplayerManager.CheckForReconnectionStatus();
            }
        }
        else
        {
            CommandManager.instance.SetCommandUIVisibleForPreviewMode(GameDataCtx.isSinglePlayer);
        }
    }

    public void ShowAndAddPresetCommands()
    {
        CommandManager.instance.ShowCommandsForLevel(mapDataInfo);
        CommandManager.instance.AddPresetCommands(mapDataInfo);
    }

    /// <summary>
    /// Rebuilds every tracked type-2 tile in place and makes it walkable again. It copies the list
    /// first because the original is cleared and refilled with the new objects.
    /// </summary>
    public void ResetBreakableTile()
    {
        List<GameObject> brokenTiles = new List<GameObject>(brokenTilesList);

        for (int i = 0; i < brokenTilesList.Count; i++)
        {
            Destroy(brokenTilesList[i]);
        }

        brokenTilesList.Clear();

        foreach (GameObject brokenTileObj in brokenTiles)
        {
            // Reading the transform after Destroy works because Unity destroys the object only at
            // the end of the frame.
            Vector3 pos = brokenTileObj.transform.localPosition;
            // The local (scene) position is swapped back to map order (x, z, y) before matching
            // map tiles.
            StageMapManager.instance.UpdateTileWalkable(new Vector3(pos.x, pos.z, pos.y), true);
            // Uses tileTypes[1], the same entry GenerateMapVisual uses for type id 2, and adds the
            // result back to brokenTilesList so a later reset finds it.
            var tileType = tileTypes[1];
            var newNormalTile = Instantiate(tileType.tileVisualPrefab, new Vector3(pos.x, pos.y, pos.z), Quaternion.identity);
            newNormalTile.transform.SetParent(mapTilesParent.transform, false);

            brokenTilesList.Add(newNormalTile);
        }
    }

    /// <summary>
    /// Arguments are in map order. Only an exact position match counts; a position with no tile
    /// returns false.
    /// </summary>
    public bool PlayerCanEnterTile(int x, int y, int z)
    {
        Vector3 tileToCheckPosition = new Vector3(x, y, z);
        foreach (MapTileInfo mapTileInfo in mapTilesData)
        {
            if (tileToCheckPosition == mapTileInfo.position)
            {
                return mapTileInfo.isTileWalkable;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Classifies the target column (posX, posY) against height posZ. The first tile found in that
    /// column decides the result, and an empty column gives Water. A non-walkable tile always gives
    /// Water.
    /// </summary>
    public TilePositionAttribute CheckTile(int posX, int posY, int posZ, CommandManager.Action action)
    {
        switch (action)
        {
            // A walk needs the tile at the same height. For example, at posZ 1, a tile at z 1 is
            // Walkable, at z 2 is Wall and at z 0 is Fall.
            case CommandManager.Action.Walking:
                foreach (MapTileInfo mapTileInfo in mapTilesData)
                {
                    if (mapTileInfo.position.x == posX && mapTileInfo.position.y == posY)
                    {
                        if (mapTileInfo.position.z == posZ)
                        {
                            if (mapTileInfo.isTileWalkable)
                            {
                                return TilePositionAttribute.Walkable;
                            }
                            else
                            {
                                return TilePositionAttribute.Water;
                            }
                        }
                        else
                        {
                            print("mapTileInfo.position.z :: " + mapTileInfo.position.z + "   posz:::" + posZ);
                            if (mapTileInfo.position.z > posZ)
                            {
                                if (mapTileInfo.isTileWalkable)
                                {
                                    return TilePositionAttribute.Wall;
                                }
                                else
                                {
                                    return TilePositionAttribute.Water;
                                }
                            }
                            else
                            {
                                if (mapTileInfo.isTileWalkable)
                                {
                                    return TilePositionAttribute.Fall;
                                }
                                else
                                {
                                    return TilePositionAttribute.Water;
                                }
                            }
                        }
                    }
                }

                return TilePositionAttribute.Water;
            // Every other action is treated as a jump, which needs a tile exactly one step up or
            // down. At posZ 1, tile z 1 is JumpInPlaceAndDie, tile z 2 is Walkable with isItJumpUp
            // true, tile z 0 is Walkable with isItJumpUp false, tile z 3 is Wall and tile z -1 is
            // Fall.
            default:
                foreach (MapTileInfo mapTileInfo in mapTilesData)
                {
                    if (mapTileInfo.position.x == posX && mapTileInfo.position.y == posY)
                    {
                        // The same-height check comes first, so a tile at posZ is never treated as
                        // a jump target, even when it is walkable.
                        if (mapTileInfo.position.z == posZ)
                        {
                            return TilePositionAttribute.JumpInPlaceAndDie;
                        }

                        if (mapTileInfo.position.z == posZ + 1 || mapTileInfo.position.z == posZ - 1)
                        {
                            if (mapTileInfo.position.z == posZ + 1)
                            {
                                isItJumpUp = true;
                            }
                            else
                            {
                                isItJumpUp = false;
                            }

                            if (mapTileInfo.isTileWalkable)
                            {
                                return TilePositionAttribute.Walkable;
                            }
                            else
                            {
                                return TilePositionAttribute.Water;
                            }
                        }
                        else
                        {
                            if (mapTileInfo.position.z > posZ + 1)
                            {
                                if (mapTileInfo.isTileWalkable)
                                {
                                    return TilePositionAttribute.Wall;
                                }
                                else
                                {
                                    return TilePositionAttribute.Water;
                                }
                            }
                            else if (mapTileInfo.position.z < posZ - 1)
                            {
                                if (mapTileInfo.isTileWalkable)
                                {
                                    return TilePositionAttribute.Fall;
                                }
                                else
                                {
                                    return TilePositionAttribute.Water;
                                }
                            }
                        }
                    }
                }

                return TilePositionAttribute.Water;
        }
    }

    /// <summary>
    /// Hides the error panel and repeats the whole lookup, so the retry can take the cache path if
    /// one now applies.
    /// </summary>
    public void TryAgainButton()
    {
        generalErrorMessage.SetActive(false);
        GetStageMapDataByLevel();
    }

    /// <summary>
    /// Chooses where the map JSON comes from. In LearningCenter mode, a named local file is read,
    /// or the server is used without saving. Otherwise the stored checksum row decides. No row
    /// fetches, saves and inserts the checksum. A matching checksum reads the cached file. A
    /// different checksum fetches, saves and updates the checksum.
    /// </summary>
    public void GetStageMapDataByLevel()
    {
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            string jsonFileName = AccountManager.Instance.GetLevelManager_LC()
                .GetQuestionMapDataJSONFileName(
                    AccountManager.Instance.ChosenLevelId,
                    AccountManager.Instance.ChosenChapterId,
                    AccountManager.Instance.ChosenStageId);

            // A null name means this stage has no local file, so the server copy is used.
            if (jsonFileName != null)
            {
                string filePath = System.IO.Path.Combine(FrameworkConstant.LocalJSONFileFolderPath, jsonFileName);
                InitMapByCacheFile(filePath);
                return;
            }

            GetStageJSONFromServer(false, false);
            return;
        }
        
        List<DataRow> resultList =
            APICallHandler.instance.GetChecksumByQuestionId(AccountManager.instance.ChosenStageId);
        print("resultList :: " + resultList.Count);
        print("checksum :: " + GameDataCtx.chosenChecksum);
        if (resultList.Count == 0)
        {
            print("doesnt exist in db");
            GetStageJSONFromServer(true, false);
        }
        else if (resultList.Count > 0)
        {
            string localChecksum = resultList[0]["checksum"].ToString();
            if (GameDataCtx.chosenChecksum == localChecksum)
            {
                // This path must match the one InitMapDataInfo writes to, or the cache would never
                // be read.
                InitMapByCacheFile(Application.persistentDataPath + @"/Questions/question_"+AccountManager.instance.ChosenStageId+".json");
            }
            else
            {
                GetStageJSONFromServer(true, true);
            }
        }
    }
    
    /// <summary>
    /// File.ReadAllText throws if the file is missing, and nothing here catches it.
    /// </summary>
    void InitMapByCacheFile(string cacheFileFullPath)
    {
        string jsonString = System.IO.File.ReadAllText(cacheFileFullPath);
        JSONNode node = JSON.Parse(jsonString);
        InitMapDataInfo(node, false,false);
    }

    void GetStageJSONFromServer(bool saveToFile, bool isChecksumRecordExist)
    {
        // Only the "result" node is passed on, and that node is what gets cached, so cached files
        // and server replies parse the same way.
        Action<JSONNode> onQuestionDetailsReceived = (jsonNode) =>
        {
            JSONNode result = jsonNode["result"];

            InitMapDataInfo(result, saveToFile, isChecksumRecordExist);
        };

        Action<AccountManager.ErrorType> onApiError = (errorType) =>
        {
            // Network errors and unlisted errors show the retry panel. None and session or token
            // errors show nothing here, which leaves the map unloaded.
            switch (errorType)
            {
                case AccountManager.ErrorType.NetworkError:
                    generalErrorMessage.SetActive(true);
                    break;
                case AccountManager.ErrorType.None:
                case AccountManager.ErrorType.OtherDeviceLoggedIn:
                case AccountManager.ErrorType.TokenExpired:
                case AccountManager.ErrorType.TokenInvalid:
                    break;
                default:
                    generalErrorMessage.SetActive(true);
                    break;
            }
        };

        AccountManager.instance.GetQuestionDetails(AccountManager.instance.ChosenStageId, onQuestionDetailsReceived,
            onApiError);
    }

    /// <summary>
    /// Builds mapDataInfo, generates the scene, sets star conditions, records player start
    /// positions and optionally caches the JSON. If saving is asked for, the checksum row is
    /// inserted or updated so the next load takes the cache path.
    /// </summary>
    void InitMapDataInfo(JSONNode mapNode, bool saveToFile, bool isChecksumRecordExist)
    {
        print(mapNode);
        mapDataInfo = new MapDataInfo(mapNode);


        Scene currentScene = SceneManager.GetActiveScene();
        // In the preview scene the mode comes from the map itself, and it must be set before
        // GenerateMapVisual because tile skipping, end prefabs and spawning read it.
        if (currentScene.name.Equals("GameMapPreview"))
        {
            GameDataCtx.isSinglePlayer = mapDataInfo.GetPlayersPosition().Count == 1;
        }

        GenerateMapVisual();
        
        if (StarConditionManager.instance != null)
        {
            StarConditionManager.instance.SetStarCondition(mapDataInfo.GetConditionJson());
        }

        List<Vector4> getPlayersPosition = mapDataInfo.GetPlayersPosition();

        int count = 0;
        foreach (var p in getPlayersPosition)
        {
            // Positions are matched to controllers by index; more positions than controllers would
            // throw IndexOutOfRangeException.
            playerControllers[count].SaveInitPosition(p);
            count++;
        }
        
        if (saveToFile)
        {
            // The folder is created on first save, because File.WriteAllText does not create
            // missing directories.
            string path = Application.persistentDataPath + "/Questions";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            File.WriteAllText(Application.persistentDataPath + @"/Questions/question_"+AccountManager.instance.ChosenStageId+".json",  mapNode.ToString());
            if(isChecksumRecordExist)
            {
                APICallHandler.instance.UpdateChecksumById(AccountManager.instance.ChosenStageId, GameDataCtx.chosenChecksum);
            }
            else
            {
                APICallHandler.instance.InsertChecksum(AccountManager.instance.ChosenStageId,GameDataCtx.chosenChecksum);
            }
        }
    }
    
    /// <summary>
    /// Only shared play activates controllers here. Users take slots in room-list order, observers
    /// take none, and the local user's slot sets PlayerNumber, the head arrow and the camera. More
    /// non-observer users than controllers would throw.
    /// </summary>
    public void SpawnPlayers()
    {
        int spawnCount = 0;
        
        if (!GameDataCtx.isSinglePlayer)
        {
            List<GameSocket.UsersInRoomJson> usersInRoomList = GameSocket.instance.GetUsersInRoomJson();
            foreach (GameSocket.UsersInRoomJson user in usersInRoomList)
            {
                if (user.role.Contains("observer"))
                {
                    if (user.amsID == AccountManager.instance.AmsId)
                    {
                        // The local user as observer only opens the overlay and gets no
                        // controller.
                        multiplayerManager.OpenObserverOverlay(true);
                    }
                }
                else
                {
                    GameObject playerObject = playerControllers[spawnCount].gameObject;
                    playerControllers[spawnCount].SetPlayerValue(spawnCount, user.amsID);
                    playerObject.SetActive(true);

                    if (user.amsID == AccountManager.instance.AmsId)
                    {
                        AccountManager.instance.PlayerNumber = spawnCount;
                        playerControllers[spawnCount].headArrow.SetActive(true);
                        
                        perspectiveCamera.transform.localPosition = cameraPosition[spawnCount];
                        perspectiveCamera.transform.localEulerAngles = cameraRotation[spawnCount];
                    }

                    spawnCount++;
                }
            }
        }
    }

    public void SpawnPlayersForPreviewMode(int playersCount)
    {
        // Activates the first playersCount controllers and hides the rest, so a count of 0 hides
        // all of them.
        for (int i = 0; i < playerControllers.Length; i++)
        {
            playerControllers[i].gameObject.SetActive(i < playersCount);
        }
    }

    /// <summary>
    /// Places the open crystals: good ones from the collectable list and bad ones from their own
    /// list, with box covers hidden. Only the good ones are counted into totalStarsInMap; crystals
    /// hidden in magic boxes are counted by CreateMagicBoxInMap.
    /// </summary>
    public void CreateStarsInMap()
    {
        foreach (Transform child in collectableParent.transform)
        {
            Destroy(child.gameObject);
        }

        List<Vector3> collectablePositionList = mapDataInfo.GetCollectablePosition();
        print("collectablePositionList.Count :: " + collectablePositionList.Count);
        stageResult.totalStarsInMap = collectablePositionList.Count;
        foreach (var pos in collectablePositionList)
        {
            GameObject starGameObject = Instantiate(starPrefab, new Vector3(pos.x, pos.z, pos.y), Quaternion.identity);
            
            GameObject crystalBox = starGameObject.GetComponent<CollectableItem>().crystalBox;
            
            crystalBox.SetActive(false);
            
            starGameObject.transform.SetParent(collectableParent.transform, false);
        }

        List<Vector3> badCrystalPositionList = mapDataInfo.GetBadCrystalPosition();
        foreach (var pos in badCrystalPositionList)
        {
            GameObject badCrystalGameObject =
                Instantiate(badCrystalPrefab, new Vector3(pos.x, pos.z, pos.y), Quaternion.identity);
            
            GameObject crystalBox = badCrystalGameObject.GetComponent<CollectableItem>().crystalBox;
            
            crystalBox.SetActive(false);
            
            badCrystalGameObject.transform.SetParent(collectableParent.transform, false);
        }
    }
    
    public void RemoveMagicBoxBoxes()
    {
        foreach (Transform child in magicBoxParent.transform)
        {
            child.GetComponent<CollectableItem>().crystalBox.SetActive(false);
        }
    }

    public void CreateMagicBoxInMap()
    {
        foreach (Transform child in magicBoxParent.transform)
        {
            Destroy(child.gameObject);
        }

        // The shuffle below changes this list in place, so it needs to be a copy if mapDataInfo
        // keeps its own.
        List<Vector3> magicBoxPositionList = mapDataInfo.GetMagicBoxPosition();

        //shuffle
        for (int i = 0; i < magicBoxPositionList.Count; i++) {
            Vector3 temp = magicBoxPositionList[i];
            int randomIndex = UnityEngine.Random.Range(i, magicBoxPositionList.Count);
            magicBoxPositionList[i] = magicBoxPositionList[randomIndex];
            magicBoxPositionList[randomIndex] = temp;
        }

        int goodCrystalCount = mapDataInfo.GetTotalNumOfGoodCrystal();
        print("good crystal count::" + goodCrystalCount);
        stageResult.SetTotalNumberOfGoodCrystal(goodCrystalCount);

        // After the shuffle, the first goodCrystalCount boxes hold good crystals and the rest hold
        // bad ones. For example, with 3 boxes and 1 good crystal, one random box gets the good
        // crystal. If the good count exceeds the box count, every box is good.
        int itemCount = 1;

        foreach (var pos in magicBoxPositionList)
        {
            GameObject objectItem = null;
            if (itemCount <= goodCrystalCount)
            {
                objectItem = starPrefab;
            }
            else
            {
                objectItem = badCrystalPrefab;    
            }
            
            GameObject starGameObject = Instantiate(objectItem, new Vector3(pos.x, pos.z, pos.y), Quaternion.identity);
            var crystalItem = starGameObject.GetComponent<CollectableItem>();
            // The box cover is shown and the crystal inside is hidden until the box is opened
            // elsewhere.
            crystalItem.crystalBox.SetActive(true);
            crystalItem.crystalObject.SetActive(false);
            starGameObject.transform.SetParent(magicBoxParent.transform, false);
            itemCount++;
        }
    }

    public void CreateFireInMap()
    {
        foreach (Transform child in fireParent.transform)
        {
            Destroy(child.gameObject);
        }

        // Positions are in map order and are swapped to scene order when fire is placed, like the
        // other objects.
        List<Vector3> fireStarterList = mapDataInfo.GetFirePositionList();

        foreach (var pos in fireStarterList)
        {
            GameObject fireGameObject = Instantiate(firePrefab, new Vector3(pos.x, pos.z, pos.y), Quaternion.identity);
            fireGameObject.transform.SetParent(fireParent.transform, false);
        }
    }

    public void CreateEndPointInMap()
    {
        foreach (Transform child in endParent.transform)
        {
            Destroy(child.gameObject);
        }

        // Ends are placed with prefabs in list order. For example, with 5 prefabs, shared play
        // with 3 ends uses prefabs 0, 1 and 2, while solo play draws only the first end with
        // prefab 4.
        List<Vector3> endPositions = mapDataInfo.GetEndPositions();
        int count = 0;
        if (GameDataCtx.isSinglePlayer)
        {
            count = 4;
        }

        foreach (var pos in endPositions)
        {
            if (count >= endObjectPrefab.Length)
            {
                break;
            }
            
            GameObject endObjGameObject = Instantiate(endObjectPrefab[count], new Vector3(pos.x, pos.z, pos.y), Quaternion.identity);
            endObjGameObject.transform.SetParent(endParent.transform, false);
            // The scale is forced to one after parenting, so the prefab's own scale is not used.
            endObjGameObject.transform.localScale = Vector3.one;
            count++;
        }
    }
    
    public void CreateSwitchesInMap()
    {
        foreach (Transform child in switchAndDoorParent.transform)
        {
            Destroy(child.gameObject);
        }

        // Switch i is paired with door i and prefab i, so doorPositions and switchAndTargetPrefab
        // need at least as many entries as there are switches.
        List<Vector3> switchPositions = mapDataInfo.GetSwitchsPosition();
        List<Vector3> doorPositions = mapDataInfo.GetDoorsPosition();

        for (int i = 0; i < switchPositions.Count; i++)
        {
            // The fixed start position becomes a local offset once parented with
            // worldPositionStays false; the switch and door positions are handed to
            // InitObjectPosition.
            var switchGameObject = Instantiate(switchAndTargetPrefab[i], new Vector3(0.047f, 0f, -0.021f), Quaternion.identity);
            switchGameObject.GetComponent<FloorSwitchesAndDoor>().InitObjectPosition(switchPositions[i], doorPositions[i]);
            switchGameObject.transform.SetParent(switchAndDoorParent.transform, false);
        }
    }

    /// <summary>
    /// Expects map-order coordinates and updates every exact match. Because MapTileInfo is changed
    /// through the foreach variable, it is a class, so the change stays in mapTilesData and
    /// CheckTile sees it.
    /// </summary>
    public void UpdateTileWalkable(Vector3 tilePosition, bool flag)
    {
        foreach (MapTileInfo mapTileInfo in mapTilesData)
        {
            if (tilePosition == mapTileInfo.position)
            {
                mapTileInfo.isTileWalkable = flag;
            }
        }
    }

    public void UpdateFlagAndHalo(bool enabled)
    {
    }

    /// <summary>
    /// Toggles renderers, colliders and canvases under allBaseObjects, including inactive ones.
    /// This hides or shows them without deactivating objects, so their scripts keep running.
    /// </summary>
    public void SetAllBaseObjectsVisible(bool isVisiable, bool isExceptPlayerCollider = true)
    {
        print("SetAllBaseObjectsVisiable : isVisiable = " + isVisiable);
        var gameRenderers = allBaseObjects.GetComponentsInChildren<Renderer>(true);
        var gameColliders = allBaseObjects.GetComponentsInChildren<Collider>(true);
        var gameCanvases = allBaseObjects.GetComponentsInChildren<Canvas>(true);

        foreach (Renderer gameRenderer in gameRenderers)
        {
            gameRenderer.enabled = isVisiable;
        }

        foreach (Collider gameCollider in gameColliders)
        {
            // By default, colliders whose object name contains "Player" are left as they are, so
            // players keep their collisions while the scene is hidden.
            if (isExceptPlayerCollider && gameCollider.name.Contains("Player"))
            {
                continue;
            }
            gameCollider.enabled = isVisiable;
        }

        foreach (Canvas gameCanvas in gameCanvases)
        {
            gameCanvas.enabled = isVisiable;
        }
    }
}
