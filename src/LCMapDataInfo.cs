/*
 * Turns a level description into map data the game can query, and turns such data back into JSON.
 * The JSON constructor walks the stageMap, players, additional and limitation arrays in turn. It
 * builds one tile dictionary that also holds player end points and switch and door cells, plus
 * separate collections for obstacles, switches, doors, collectables and allowed commands, and it
 * falls back to defaults when optional keys are missing. The second constructor builds the same
 * state from ready-made objects. GetJSONFromMapDataInfo writes players, tiles and collectables
 * back out, and the getters return the stored collections themselves, so a caller that changes
 * them changes this instance.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

[System.Serializable()]
public class LCMapDataInfo
{
    /// <summary>
    /// Star rules kept as serialized JSON text, either copied from the level's starCondition node
    /// or generated in the JSON constructor from the crystal total and the suggested answer length.
    /// </summary>
    private string starConditionJson = string.Empty;
    private string difficulty = string.Empty;
    /// <summary>
    /// Every occupied cell and its tile type: stageMap entries first, then player end points, then
    /// switch and door cells, which overwrite any tile already at that cell.
    /// </summary>
    private Dictionary<Position, GameMapGeneralInfo.TileTypeV2> tileDict;

    private const string KEY_STARTPOS_X = "startPosX";
    private const string KEY_STARTPOS_Y = "startPosY";
    private const string KEY_STARTPOS_Z = "startPosZ";
    private const string KEY_STARTROT = "startRotation";
    private const string KEY_TEAM = "team";

    private const string KEY_ENDPOS_X = "endPosX";
    private const string KEY_ENDPOS_Y = "endPosY";
    private const string KEY_ENDPOS_Z = "endPosZ";

    private const string KEY_STAGEMAPPOS_X = "posX";
    private const string KEY_STAGEMAPPOS_Y = "posY";
    private const string KEY_STAGEMAPPOS_Z = "posZ";
    private const string KEY_TYPE_ID = "typeId";

    /// <summary>
    /// Start position and facing for each player, in the order of the players array or of the
    /// mapInfoPlayers list.
    /// </summary>
    private List<GameMapGeneralInfo.PlayerPositionAndDirection> playerStartPosList;
    /// <summary>
    /// Both constructors set this; GetJSONFromMapDataInfo reads players and end points
    /// from it.
    /// </summary>
    private List<MapInfoPlayer> mapInfoPlayers;

    /// <summary>
    /// Floor switches and doors are parallel lists: the switch at index i was read from the same
    /// additional entry as the door at index i.
    /// </summary>
    private List<Position> floorSwitchPosList;
    private List<Position> doorSwitchPosList;

    private List<Position> obstaclePosList;
    /// <summary>
    /// One collectable per cell; the JSON constructor uses Dictionary.Add, so a second collectable
    /// at a position already present throws.
    /// </summary>
    public Dictionary<Position, GameMapGeneralInfo.CollectableType> collectablesDict;

    private List<CommandManagerDetails.CommandsAvailable> commandsAvailableList;
    /// <summary>
    /// Overall command count limit, taken from the limitation entry with type id 13. It stays 0 if
    /// the limitation array has no such entry, and it is -1 when the level has no limitation key.
    /// </summary>
    private int entireCommandsSizeList = 0;

    /// <summary>
    /// Stays null when the level has no presetCommand key.
    /// </summary>
    private SimpleJSON.JSONArray presetCommands = null;
    private bool isArModeOn = false;

    /// <summary>
    /// Value of totalNoOfCrystal, the crystal total the level expects, which can include crystals
    /// that are not placed as GoodCrystal collectables; see GetHiddenGoodCrystalCount.
    /// </summary>
    private int goodCrystalCount = 0;

    private const string KEY_PLAYERS = "players";
    private const string KEY_STAGEMAP = "stageMap";
    private const string KEY_SUGGESTEDSOLUTION = "suggestedSolution";
    private const string KEY_SUGGESTEDANSWER = "suggestedAnswer";
    /// <summary>
    /// The answer array under suggestedAnswer; it is left null when that key is absent and when the
    /// second constructor is used.
    /// </summary>
    private SimpleJSON.JSONArray suggestedAnswerJsonArry;

    #region additional
    private const string KEY_ADDITIONAL = "additonal";
    private const string KEY_ADDITIONAL_POS_X_1 = "pos1X";
    private const string KEY_ADDITIONAL_POS_Y_1 = "pos1Y";
    private const string KEY_ADDITIONAL_POS_Z_1 = "pos1Z";
    private const string KEY_ADDITIONAL_POS_X_2 = "pos2X";
    private const string KEY_ADDITIONAL_POS_Y_2 = "pos2Y";
    private const string KEY_ADDITIONAL_POS_Z_2 = "pos2Z";
    #endregion
    #region commands
    private const string KEY_LIMITATION = "limitation";
    private const string KEY_LIMITCOUNT = "limitCount";
    #endregion
    #region star condition
    private const string KEY_STAR_CONDITION_1 = "star_1";
    private const string KEY_STAR_CONDITION_2 = "star_2";
    private const string KEY_STAR_CONDITION_3 = "star_3";
    private const string KEY_TOTALCRYSTAL = "totalNoOfCrystal";
    #endregion

    /// <summary>
    /// Reads a level node. Tiles and end points go in through Dictionary.Add, so two stageMap
    /// entries at equal positions, or a player end point on a position already in stageMap, throw
    /// ArgumentException.
    /// </summary>
    public LCMapDataInfo(SimpleJSON.JSONNode jsonString)
    {
        var playersJsonArray = jsonString[KEY_PLAYERS].AsArray;
        var stageMapJsonArray = jsonString[KEY_STAGEMAP].AsArray;

        //tile map
        tileDict = new Dictionary<Position, GameMapGeneralInfo.TileTypeV2>();
        obstaclePosList = new List<Position>();
        // Each entry gives a cell and a type id that is cast straight to TileTypeV2, with no range
        // check.
        for (int i = 0; i < stageMapJsonArray.Count; i++) {
            var qstBlock = stageMapJsonArray[i];
            Position tilePos = new Position(qstBlock[KEY_STAGEMAPPOS_X].AsInt, qstBlock[KEY_STAGEMAPPOS_Y].AsInt, qstBlock[KEY_STAGEMAPPOS_Z].AsInt);
            int tileTypeId = qstBlock[KEY_TYPE_ID].AsInt;
            tileDict.Add(tilePos, (GameMapGeneralInfo.TileTypeV2)tileTypeId);
            // Tiles with type id 3 are also recorded in obstaclePosList, so obstacle lookups need
            // not scan the dictionary.
            if (tileTypeId == 3)
            {
                obstaclePosList.Add(tilePos);
            }
        }

        //player related stuff
        playerStartPosList = new List<GameMapGeneralInfo.PlayerPositionAndDirection>();
        mapInfoPlayers = new List<MapInfoPlayer>();
        for (int i = 0; i < playersJsonArray.Count; i++) {
            var playerJson = playersJsonArray[i];
            GameMapGeneralInfo.PlayerPositionAndDirection startPosDir = new GameMapGeneralInfo.PlayerPositionAndDirection();
            startPosDir.position = new Position(playerJson[KEY_STARTPOS_X].AsInt, playerJson[KEY_STARTPOS_Y].AsInt, playerJson[KEY_STARTPOS_Z].AsInt);
            startPosDir.direction = GameMapGeneralInfo.ConvertDirectionFromQuestionJSON(playerJson[KEY_STARTROT].AsInt);
            playerStartPosList.Add(startPosDir);
            // The end point is stored as a tile, not in a list of its own; GetJSONFromMapDataInfo
            // removes these cells from stageMap again when writing.
            Position endPos = new Position(playerJson[KEY_ENDPOS_X].AsInt, playerJson[KEY_ENDPOS_Y].AsInt, playerJson[KEY_ENDPOS_Z].AsInt);
            tileDict.Add(endPos,
                    GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint);
            mapInfoPlayers.Add(new MapInfoPlayer(startPosDir, endPos, playerJson[KEY_TEAM] != null ? playerJson[KEY_TEAM].AsInt : 1));
        }
        

        // star condition
        if (jsonString["starCondition"] != null)
        {
            // A starCondition given by the level wins; the generated rules below are used only
            // when that key is missing.
            starConditionJson = jsonString["starCondition"].ToString();
        } else {
            SimpleJSON.JSONNode starCondition = new SimpleJSON.JSONClass();
            // Star one is always empty. Without a suggested answer, stars two and three only
            // require the crystal total. With one, they also cap the command count at the answer
            // length, so an answer of 7 commands and totalNoOfCrystal 3 gives
            // no_of_cmds<=7&&no_of_cst>=3 for both.
            if (jsonString[KEY_SUGGESTEDANSWER] == null) {
                starCondition.Add(KEY_STAR_CONDITION_1, string.Empty);
                starCondition.Add(KEY_STAR_CONDITION_2, "no_of_cst>=" + jsonString[KEY_TOTALCRYSTAL]);
                starCondition.Add(KEY_STAR_CONDITION_3, "no_of_cst>=" + jsonString[KEY_TOTALCRYSTAL]);
            } else {
                starCondition.Add(KEY_STAR_CONDITION_1, string.Empty);
                starCondition.Add(KEY_STAR_CONDITION_2, "no_of_cmds<=" + jsonString[KEY_SUGGESTEDANSWER]["answer"].AsArray.Count + 
                    "&&no_of_cst>=" + jsonString[KEY_TOTALCRYSTAL]);
                starCondition.Add(KEY_STAR_CONDITION_3, "no_of_cmds<=" + jsonString[KEY_SUGGESTEDANSWER]["answer"].AsArray.Count + 
                    "&&no_of_cst>=" + jsonString[KEY_TOTALCRYSTAL]);
            }
            
            starConditionJson = starCondition.ToString();
        }

        // preset command
        if (jsonString["presetCommand"] != null) {
            presetCommands = jsonString["presetCommand"].AsArray;
        }

        // isArModeon
        if (jsonString["isArModeOn"] != null) {
            // Only the integer 1 turns AR mode on; any other value, or a missing key, leaves it
            // off.
            isArModeOn = jsonString["isArModeOn"].AsInt == 1;
        }
        
        // goodCrystalCount
        if (jsonString[KEY_TOTALCRYSTAL] != null) {
            goodCrystalCount = jsonString[KEY_TOTALCRYSTAL].AsInt;
        }

        //additional stuff
        floorSwitchPosList = new List<Position>();
        doorSwitchPosList = new List<Position>();
        collectablesDict = new Dictionary<Position, GameMapGeneralInfo.CollectableType>();
        // Without an additional array, the switch, door and collectable collections stay empty
        // rather than null.
        if (jsonString[KEY_ADDITIONAL] != null)
        {
            var additionalJsonArray = jsonString[KEY_ADDITIONAL].AsArray;
            for (int i = 0; i < additionalJsonArray.Count; i++)
            {
                var additionalJson = additionalJsonArray[i];
                // An entry with type id 2 describes a linked pair, where pos1 is the floor switch
                // and pos2 is its door. Any other type id is a collectable at pos1: its id is cast
                // to CollectableType and its pos2 values are ignored.
                if (additionalJson[KEY_TYPE_ID].AsInt == 2)
                {
                    floorSwitchPosList.Add(new Position(additionalJson[KEY_ADDITIONAL_POS_X_1].AsInt, additionalJson[KEY_ADDITIONAL_POS_Y_1].AsInt, additionalJson[KEY_ADDITIONAL_POS_Z_1].AsInt));
                    doorSwitchPosList.Add(new Position(additionalJson[KEY_ADDITIONAL_POS_X_2].AsInt, additionalJson[KEY_ADDITIONAL_POS_Y_2].AsInt, additionalJson[KEY_ADDITIONAL_POS_Z_2].AsInt));
                }
                else
                {
                    collectablesDict.Add(new Position(additionalJson[KEY_ADDITIONAL_POS_X_1].AsInt, additionalJson[KEY_ADDITIONAL_POS_Y_1].AsInt, additionalJson[KEY_ADDITIONAL_POS_Z_1].AsInt),
                        (GameMapGeneralInfo.CollectableType)additionalJson[KEY_TYPE_ID].AsInt);
                }
            }

            //convert map to original types
            foreach (var floorSwitchPos in floorSwitchPosList)
            {
                // Both switch and door cells get the SwitchAndDoor tile type, replacing the
                // stageMap tile at that cell or adding a new entry when the cell was empty.
                if (tileDict.ContainsKey(floorSwitchPos)) {
                    tileDict[floorSwitchPos] = GameMapGeneralInfo.TileTypeV2.SwitchAndDoor;
                } else {
                    tileDict.Add(floorSwitchPos, GameMapGeneralInfo.TileTypeV2.SwitchAndDoor);
                }
            }
            foreach (var floorDoorPos in doorSwitchPosList)
            {
                if (tileDict.ContainsKey(floorDoorPos)) {
                    tileDict[floorDoorPos] = GameMapGeneralInfo.TileTypeV2.SwitchAndDoor;
                } else {
                    tileDict.Add(floorDoorPos, GameMapGeneralInfo.TileTypeV2.SwitchAndDoor);
                }
            }
        }

        //available commands
        commandsAvailableList = new List<CommandManagerDetails.CommandsAvailable>();
        // Limitation entries come in two kinds. The entry with type id 13 sets the overall command
        // count, and every other entry becomes an allowed command with its own limit, its type id
        // cast to CommandActions. If type id 13 appears more than once, the last one wins.
        if (jsonString[KEY_LIMITATION] != null)
        {
            var limitationJsonArray = jsonString[KEY_LIMITATION].AsArray;
            for (int i = 0; i < limitationJsonArray.Count; i++)
            {
                var limitationJson = limitationJsonArray[i];
                if (limitationJson[KEY_TYPE_ID].AsInt == 13)
                {
                    entireCommandsSizeList = limitationJson[KEY_LIMITCOUNT].AsInt;
                }
                else
                {
                    var commandsAvailable = new CommandManagerDetails.CommandsAvailable();
                    commandsAvailable.commandAction = (CommandDetails.CommandActions)limitationJson[KEY_TYPE_ID].AsInt;
                    commandsAvailable.limit = limitationJson[KEY_LIMITCOUNT].AsInt;
                    commandsAvailableList.Add(commandsAvailable);
                }
            }
        }
        else //assume all commands are present
        {
            // With no limitation key, four basic commands are allowed, each with limit -1. The
            // overall limit is also -1, the same default the second constructor takes.
            entireCommandsSizeList = -1;
            commandsAvailableList.Add(new CommandManagerDetails.CommandsAvailable(CommandDetails.CommandActions.Forward, -1));
            commandsAvailableList.Add(new CommandManagerDetails.CommandsAvailable(CommandDetails.CommandActions.RotateLeft, -1));
            commandsAvailableList.Add(new CommandManagerDetails.CommandsAvailable(CommandDetails.CommandActions.RotateRight, -1));
            commandsAvailableList.Add(new CommandManagerDetails.CommandsAvailable(CommandDetails.CommandActions.Collect, -1));
        }

        // Suggested Answer
        if (jsonString[KEY_SUGGESTEDANSWER] != null)
        {
            // Only the answer array is kept; GetSuggestedSolutionCmdList reads actionId from each
            // of its elements.
            suggestedAnswerJsonArry = jsonString[KEY_SUGGESTEDANSWER]["answer"].AsArray;
        }

        // difficulty
        if (jsonString["difficulty"] != null)
        {
            // Stored as the raw string value; it stays empty when the key is missing.
            difficulty = jsonString["difficulty"].Value;
        }
    }

    /// <summary>
    /// Builds the same state from objects. The tile dictionary passed in must not already hold any
    /// player end point, because end points are added here with Dictionary.Add. Switches, doors,
    /// collectables and the command list are stored by reference and shared with the caller.
    /// Difficulty stays empty and no suggested answer is set.
    /// </summary>
    public LCMapDataInfo(Dictionary<Position, GameMapGeneralInfo.TileTypeV2> tileDictWithoutEndPoint,
                        List<MapInfoPlayer> mapInfoPlayers,
                        List<Position> floorSwitchPosList,
                        List<Position> doorSwitchPosList,
                        Dictionary<Position, GameMapGeneralInfo.CollectableType> collectablesDict,
                        List<CommandManagerDetails.CommandsAvailable> commandsAvailableList,
                        int entireCommandsSizeList = -1,
                        SimpleJSON.JSONArray presetCommands = null,
                        bool isArModeOn = false,
                        int goodCrystalCount = 0,
                        string starConditionJson = "")
    {
        this.mapInfoPlayers = mapInfoPlayers;
        // Copied so that adding end points does not change the caller's dictionary.
        tileDict = new Dictionary<Position, GameMapGeneralInfo.TileTypeV2>(tileDictWithoutEndPoint);
        
        playerStartPosList = new List<GameMapGeneralInfo.PlayerPositionAndDirection>();
        foreach (var mapInfoPlayer in mapInfoPlayers)
        {
            tileDict.Add(mapInfoPlayer.endPos, GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint);
            playerStartPosList.Add(mapInfoPlayer.startPosDir);
        }

        // Obstacles are recomputed from the tile types after the end points are added, rather than
        // passed in.
        obstaclePosList = new List<Position>();
        foreach (var mapElement in tileDict)
        {
            if (mapElement.Value == GameMapGeneralInfo.TileTypeV2.Obstacle)
            {
                obstaclePosList.Add(mapElement.Key);
            }
        }

        this.floorSwitchPosList = floorSwitchPosList;
        this.doorSwitchPosList = doorSwitchPosList;

        this.collectablesDict = collectablesDict;

        this.commandsAvailableList = commandsAvailableList;
        this.entireCommandsSizeList = entireCommandsSizeList;

        this.presetCommands = presetCommands;
        this.isArModeOn = isArModeOn;
        this.goodCrystalCount = goodCrystalCount;
        this.starConditionJson = starConditionJson;
    }

    #region JSON Stuff

    /// <summary>
    /// Returns null for a null input. Only players, stageMap, additional, totalNoOfCrystal and,
    /// when commands are given, suggestedSolution are written; star rules, limits, preset commands,
    /// AR mode and difficulty are not. Numbers are written as strings, which SimpleJSON's AsInt
    /// parses back on load.
    /// </summary>
    public static SimpleJSON.JSONNode GetJSONFromMapDataInfo(LCMapDataInfo mapDataInfo, List<CommandDetails.CommandActions> suggestedSolutionCommands = null)
    {
        if (mapDataInfo == null)
        {
            return null;
        }

        SimpleJSON.JSONNode rootJsonNode = new SimpleJSON.JSONClass();
        //player data
        var playersJsonArray = new JSONArray();
        foreach (var mapPlayer in mapDataInfo.mapInfoPlayers)
        {
            var playerJson = new SimpleJSON.JSONClass();
            playerJson.Add(KEY_STARTPOS_X, mapPlayer.startPosDir.position.x.ToString());
            playerJson.Add(KEY_STARTPOS_Y, mapPlayer.startPosDir.position.y.ToString());
            playerJson.Add(KEY_STARTPOS_Z, mapPlayer.startPosDir.position.z.ToString());
            // Converts the direction back to the integer rotation that the JSON constructor reads
            // with ConvertDirectionFromQuestionJSON.
            playerJson.Add(KEY_STARTROT, GameMapGeneralInfo.ConvertJSONRotationFromDirection(mapPlayer.startPosDir.direction).ToString());
            playerJson.Add(KEY_TEAM, mapPlayer.team.ToString());
            playerJson.Add(KEY_ENDPOS_X, mapPlayer.endPos.x.ToString());
            playerJson.Add(KEY_ENDPOS_Y, mapPlayer.endPos.y.ToString());
            playerJson.Add(KEY_ENDPOS_Z, mapPlayer.endPos.z.ToString());
            playersJsonArray.Add(playerJson);
        }
        rootJsonNode.Add(KEY_PLAYERS, playersJsonArray);


        //tile map data
        var stageMapJsonArray = new JSONArray();
        // End points were merged into tileDict, so each tile is compared with every player's end
        // position and skipped on a match; otherwise reading the output would add the end point
        // twice and throw. Switch and door cells are written as ordinary tiles of type
        // SwitchAndDoor.
        foreach (var tile in mapDataInfo.tileDict)
        {
            bool isEndPos = false;
            foreach (var mapPlayer in mapDataInfo.mapInfoPlayers)
            {
                if (tile.Key == mapPlayer.endPos)
                {
                    isEndPos = true;
                }
            }
            if (!isEndPos)
            {
                var tileMapJson = new SimpleJSON.JSONClass();
                tileMapJson.Add(KEY_STAGEMAPPOS_X, tile.Key.x.ToString());
                tileMapJson.Add(KEY_STAGEMAPPOS_Y, tile.Key.y.ToString());
                tileMapJson.Add(KEY_STAGEMAPPOS_Z, tile.Key.z.ToString());
                tileMapJson.Add(KEY_TYPE_ID, ((int)(tile.Value)).ToString());
                stageMapJsonArray.Add(tileMapJson);
            }
        }
        rootJsonNode.Add(KEY_STAGEMAP, stageMapJsonArray);

        //additional stuffs
        var additionalJsonArray = new JSONArray();
        // Only collectables are written to additional, each with pos2 set to 0; floor switch and
        // door pairs are not written as type-2 entries.
        foreach (var collectable in mapDataInfo.collectablesDict)
        {
            var collectableJson = new SimpleJSON.JSONClass();
            collectableJson.Add(KEY_ADDITIONAL_POS_X_1, collectable.Key.x.ToString());
            collectableJson.Add(KEY_ADDITIONAL_POS_Y_1, collectable.Key.y.ToString());
            collectableJson.Add(KEY_ADDITIONAL_POS_Z_1, collectable.Key.z.ToString());
            collectableJson.Add(KEY_ADDITIONAL_POS_X_2, 0.ToString());
            collectableJson.Add(KEY_ADDITIONAL_POS_Y_2, 0.ToString());
            collectableJson.Add(KEY_ADDITIONAL_POS_Z_2, 0.ToString());
            collectableJson.Add(KEY_TYPE_ID, ((int)(collectable.Value)).ToString());
            additionalJsonArray.Add(collectableJson);
        }
        rootJsonNode.Add(KEY_ADDITIONAL, additionalJsonArray);
        rootJsonNode.Add(KEY_TOTALCRYSTAL, mapDataInfo.goodCrystalCount.ToString());

        // A null or empty list leaves suggestedSolution out.
        if (suggestedSolutionCommands != null && suggestedSolutionCommands.Count > 0)
        {
            var suggestedSolutionJsonNode = GetJsonFromCommandActionList(suggestedSolutionCommands);
            rootJsonNode.Add(KEY_SUGGESTEDSOLUTION, suggestedSolutionJsonNode);
        }

        return rootJsonNode;
    }

    /// <summary>
    /// Goes through text: Unity's JsonUtility serializes the EntireAnswerJSON built from the
    /// actions, and SimpleJSON parses that text into a node. The node therefore holds whatever
    /// JsonUtility emits for that type's serializable fields.
    /// </summary>
    public static SimpleJSON.JSONNode GetJsonFromCommandActionList(List<CommandDetails.CommandActions> commandActions)
    {
        var entireAnswerJSON = new CommandManagerDetails.EntireAnswerJSON(commandActions);
        var newAnswerJsonNode = SimpleJSON.JSONNode.Parse(JsonUtility.ToJson(entireAnswerJSON));
        return newAnswerJsonNode;
    }

    #endregion

    #region Getters

    /// <summary>
    /// Either the level's starCondition text or the generated rules; with the second constructor it
    /// is whatever was passed, an empty string by default.
    /// </summary>
    public string GetConditionJson()
    {
        return starConditionJson;
    }

    public int GetCommandsSizeLimit()
    {
        return entireCommandsSizeList;
    }

    public List<CommandManagerDetails.CommandsAvailable> GetCommandsAvailableList()
    {
        return commandsAvailableList;
    }

    public SimpleJSON.JSONArray GetPresetCommands()
    {
        return presetCommands;
    }

    public bool GetIsArModeOn()
    {
        return isArModeOn;
    }

    public string GetDifficulty()
    {
        return difficulty;
    }

    /// <summary>
    /// The live dictionary, including end point and switch and door cells alongside the stageMap
    /// tiles.
    /// </summary>
    public Dictionary<Position, GameMapGeneralInfo.TileTypeV2> GetTileDict()
    {
        return tileDict;
    }

    public Dictionary<Position, GameMapGeneralInfo.CollectableType> GetCollectablePosTypeDict()
    {
        return collectablesDict;
    }

    /// <summary>
    /// Scans every collectable and returns a new list of matching cells, which is empty when none
    /// match.
    /// </summary>
    public List<Position> GetCollectablePosListByType(GameMapGeneralInfo.CollectableType type)
    {
        List<Position> posList = new List<Position>();
        foreach (var collectable in collectablesDict)
        {
            if (collectable.Value == type)
            {
                posList.Add(collectable.Key);
            }
        }
        return posList;
    }

    public int GetCollectableCountByType(GameMapGeneralInfo.CollectableType type)
    {
        // Scans all collectable values on each call.
        return collectablesDict.Values.ToList().Where(u => u == type).Count();
    }

    public List<GameMapGeneralInfo.PlayerPositionAndDirection> GetPlayerStartPosList()
    {
        return playerStartPosList;
    }

    public List<Position> GetSwitchesPosList()
    {
        return floorSwitchPosList;
    }

    public List<Position> GetDoorsPosList()
    {
        return doorSwitchPosList;
    }

    public List<Position> GetObstaclePosList()
    {
        return obstaclePosList;
    }

    public int GetHiddenGoodCrystalCount() {
        // Crystals count as hidden only when at least one MagicBox is on the map; without one the
        // result is 0 whatever the total.
        if (GetCollectableCountByType(GameMapGeneralInfo.CollectableType.MagicBox) == 0)
        {
            return 0;
        }
        // Total crystals minus the GoodCrystal collectables on the map. For totalNoOfCrystal 5,
        // with 3 GoodCrystal cells and one MagicBox, this returns 2. The result is negative when
        // more GoodCrystal cells are placed than the total allows.
        return goodCrystalCount - GetCollectableCountByType(GameMapGeneralInfo.CollectableType.GoodCrystal);
    }
    public List<CommandDetails.CommandActions> GetSuggestedSolutionCmdList()
    {
        var cmdActionList = new List<CommandDetails.CommandActions>();
        if (suggestedAnswerJsonArry == null)
        {
            return cmdActionList;
        }
        // Each element's actionId integer is cast to CommandActions with no range check, keeping
        // the order of the answer.
        foreach(SimpleJSON.JSONNode node in suggestedAnswerJsonArry) {
            cmdActionList.Add((CommandDetails.CommandActions) (node["actionId"].AsInt));
        } 

        return cmdActionList;
    }

    #endregion

    /// <summary>
    /// True only when suggestedAnswer exists and its answer array has at least one element. It is
    /// static, so it checks raw JSON without building an instance.
    /// </summary>
    public static bool CheckIfCreativeSpaceQuesitonHasSuggestedAnswer(SimpleJSON.JSONNode qstJson)
    {
        if (qstJson[KEY_SUGGESTEDANSWER] == null)
        {
            return false;
        }
        if (qstJson[KEY_SUGGESTEDANSWER]["answer"].AsArray.Count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Player description that the second constructor consumes: where the player starts and faces,
    /// where it must end, and its team, which is written out under the team key.
    /// </summary>
    public class MapInfoPlayer
    {
        public GameMapGeneralInfo.PlayerPositionAndDirection startPosDir;
        public Position endPos;
        public int team;

        /// <summary>
        /// Team defaults to 1 when not given.
        /// </summary>
        public MapInfoPlayer(GameMapGeneralInfo.PlayerPositionAndDirection startPosDir, Position endPos, int team = 1)
        {
            this.startPosDir = startPosDir;
            this.endPos = endPos;
            this.team = team;
        }
    }
}
