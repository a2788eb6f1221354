/*
 * Turns one stage's JSON description into lists of tile, player, item and command-limit data that
 * the game reads through getters. The constructor does all the work in a single pass over the
 * "players", "stageMap", "additonal" and "limitation" arrays, and after that the object is only
 * read. Each tile becomes a MapTileInfo, which decides from its type id whether the tile can be
 * walked on. Item positions are sorted into separate lists by type id. Limitation entries either
 * set one overall command cap or add a per-command limit.
 */
using System.Collections.Generic;
using Dallatix.Core;
using static CommandManager;
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class MapDataInfo : MonoBehaviour
{
    /// <summary>
    /// Holds the stageMap tiles plus one extra walkable tile for each player's end point, appended
    /// after them.
    /// </summary>
    public List<MapTileInfo> stageFloor;
    public Vector4 playerPosition;

    /// <summary>
    /// Each entry is one player's start tile in x, y, z, with the start rotation in w.
    /// </summary>
    List<Vector4> playerPositionList;

    /// <summary>
    /// Entries share their index with playerPositionList, so index i is the goal of player i.
    /// </summary>
    List<Vector3> playerEndPointsList;
    /// <summary>
    /// Entries pair by index with doorSwitchList, because both come from the same typeId 2 entry.
    /// </summary>
    List<Vector3> floorSwitchList;
    List<Vector3> collectablePositionList;
    List<Vector3> magicBoxPositionList;
    List<Vector3> badCrystalPositionList;
    List<Vector3> firePositionList;
    List<Vector3> doorSwitchList;

    /// <summary>
    /// Holds one entry per limitation that is not the overall cap (typeId 13).
    /// </summary>
    List<CommandsAvailable> commandsAvailableList = null;
    /// <summary>
    /// Stays 0 when no typeId 13 limitation is present.
    /// </summary>
    int entireCommandsSizeList = 0;

    JSONArray presetCommands = null;
    bool isArModeOn = false;
    int goodCrystalCount;
    string starConditionJson;
    /// <summary>
    /// Every array that is missing from the JSON reads as empty under SimpleJSON, so that section
    /// simply adds nothing.
    /// </summary>
    public MapDataInfo(JSONNode jsonString)
    {
        JSONArray playersArray = jsonString["players"].AsArray;
        JSONArray mapArray = jsonString["stageMap"].AsArray;
        JSONArray additionalArray = jsonString["additonal"].AsArray;
        JSONArray limitationArray = jsonString["limitation"].AsArray;
        // Keeps the star condition as raw JSON text, for GetConditionJson to return unparsed.
        string conditionJson = jsonString["starCondition"].ToString();
        starConditionJson = conditionJson;

        presetCommands = jsonString["presetCommand"].AsArray;

        // Only the exact value 1 turns AR mode on; any other value or a missing key leaves it off.
        int isOn = jsonString["isArModeOn"].AsInt;
        if (isOn == 1) {
            isArModeOn = true;
        }
        goodCrystalCount = jsonString["totalNoOfCrystal"].AsInt;

        //create the map from the received stageMap
        stageFloor = new List<MapTileInfo>();
        for (int i = 0; i < mapArray.Count; i++)
        {
            JSONNode mapObj = mapArray[i];
            MapTileInfo mapTileInfo = new MapTileInfo(mapObj["posX"].AsInt, mapObj["posY"].AsInt, mapObj["posZ"].AsInt, mapObj["typeId"].AsInt);
            this.stageFloor.Add(mapTileInfo);
        }


        playerPositionList = new List<Vector4>();
        playerEndPointsList = new List<Vector3>();
        for (int i = 0; i < playersArray.Count; i++)
        {
            JSONNode playerObj = playersArray[i];
            // The start rotation travels in the w component, so callers must read all four parts
            // of the vector.
            Vector4 playerPosition = new Vector4(playerObj["startPosX"].AsInt, playerObj["startPosY"].AsInt, playerObj["startPosZ"].AsInt, playerObj["startRotation"].AsInt);
            this.playerPositionList.Add(playerPosition);

            Vector3 endPoint = new Vector3(playerObj["endPosX"].AsInt, playerObj["endPosY"].AsInt, playerObj["endPosZ"].AsInt);
            this.playerEndPointsList.Add(endPoint);
            //create the map from the received stageMap
            MapTileInfo mapTileInfo = new MapTileInfo((int)endPoint.x, (int)endPoint.y, (int)endPoint.z, 1);
            this.stageFloor.Add(mapTileInfo);
        }
        //initialize different lists 
        floorSwitchList = new List<Vector3>();
        collectablePositionList = new List<Vector3>();
        magicBoxPositionList = new List<Vector3>();
        badCrystalPositionList = new List<Vector3>();
        firePositionList = new List<Vector3>();
        doorSwitchList = new List<Vector3>();
        //assign the positions extracted from additional block into its position lists
        for (int i = 0; i < additionalArray.Count; i++)
        {
            JSONNode addObj = additionalArray[i];
            //check for collectables
            if (addObj["typeId"].AsInt == 1) {
                Vector3 collectablePosition1 = new Vector3(addObj["pos1X"].AsFloat, addObj["pos1Y"].AsFloat, addObj["pos1Z"].AsFloat);
                this.collectablePositionList.Add(collectablePosition1);
            }
            //check for floorSwitch
            if (addObj["typeId"].AsInt == 2) {
                Vector3 floorSwitchPosition1 = new Vector3(addObj["pos1X"].AsFloat, addObj["pos1Y"].AsFloat, addObj["pos1Z"].AsFloat);
                this.floorSwitchList.Add(floorSwitchPosition1);
                // A floor switch entry also carries a second position, which goes into
                // doorSwitchList at the same index as the switch.
                Vector3 doorSwitchPosition2 = new Vector3(addObj["pos2X"].AsFloat, addObj["pos2Y"].AsFloat, addObj["pos2Z"].AsFloat);
                this.doorSwitchList.Add(doorSwitchPosition2);
            }
            //check for fire
            if (addObj["typeId"].AsInt == 3) {
                Vector3 firePosition = new Vector3(addObj["pos1X"].AsFloat, addObj["pos1Y"].AsFloat, addObj["pos1Z"].AsFloat);
                this.firePositionList.Add(firePosition);
            }
            //check for magicbox
            if (addObj["typeId"].AsInt == 4) {
                Vector3 magicBox = new Vector3(addObj["pos1X"].AsFloat, addObj["pos1Y"].AsFloat, addObj["pos1Z"].AsFloat);
                this.magicBoxPositionList.Add(magicBox);
            }
            //check for badcrystal
            if (addObj["typeId"].AsInt == 5) {
                Vector3 badCrystal = new Vector3(addObj["pos1X"].AsFloat, addObj["pos1Y"].AsFloat, addObj["pos1Z"].AsFloat);
                this.badCrystalPositionList.Add(badCrystal);
            }
        }
       
        commandsAvailableList = new List<CommandsAvailable>();
        for(int i = 0; i<limitationArray.Count; i++){
            JSONNode limitObj = limitationArray[i];
            // If several typeId 13 entries appear, the last one wins, both here and in
            // GameDataCtx.commandsAvailable.
            if (limitObj["typeId"].AsInt == 13) {//13 is a limitation on maximum commands size can be used.
                entireCommandsSizeList = limitObj["limitCount"].AsInt;
                GameDataCtx.commandsAvailable = entireCommandsSizeList;
            } else {
                CommandsAvailable commandAvailable = new CommandsAvailable();
                commandAvailable.commandId = limitObj["typeId"].AsInt;
                commandAvailable.limit = limitObj["limitCount"].AsInt;
                this.commandsAvailableList.Add(commandAvailable);
            }
        }
        
    }

    /// <summary>
    /// The getters below hand back the lists themselves, not copies, so a caller's changes show up
    /// in this object.
    /// </summary>
    public string GetConditionJson() {
        return this.starConditionJson;
    }

    public int GetCommandsSizeLimit() {
        return entireCommandsSizeList;
    }

    public List<CommandsAvailable> GetCommandsAvailableList() {
        return commandsAvailableList;
    }


    public List<MapTileInfo> GetStageFloor() {
        return stageFloor;
    }

    public List<Vector3> GetCollectablePosition() {
        return collectablePositionList;
    }


    public List<Vector3> GetMagicBoxPosition() {
        return magicBoxPositionList;
    }

    public List<Vector3> GetBadCrystalPosition() {
        return badCrystalPositionList;
    }


    public List<Vector3> GetFirePositionList() {
        return firePositionList;
    }

    public List<Vector4> GetPlayersPosition() {
        return playerPositionList;
    }

    public List<Vector3> GetEndPositions() {
        return this.playerEndPointsList;
    }

    public List<Vector3> GetSwitchsPosition() {
        return this.floorSwitchList;
    }

    public List<Vector3> GetDoorsPosition() {
        return this.doorSwitchList;
    }

    public JSONArray GetPresetCommands() {
        return this.presetCommands;
    }

    /// <summary>
    /// Reports the crystal total only when the stage has at least one magic box; a stage with no
    /// magic boxes reports 0 whatever totalNoOfCrystal says.
    /// </summary>
    public int GetTotalNumOfGoodCrystal() {
        if (this.magicBoxPositionList.Count == 0) {
            return 0;
        } else {
            return goodCrystalCount;
        }
        
    }
    
    public bool GetIsArModeOn() {
        return this.isArModeOn;
    }
}

[System.Serializable]
public class MapTileInfo {
    public Vector3 position;
    public int tileTypeId;
    public bool isTileWalkable;

    /// <summary>
    /// Only tile type ids 1 and 2 count as walkable.
    /// </summary>
    private List<int> walkableTilesArray = new List<int>() { 1, 2 };

    public MapTileInfo(int positionX, int positionY, int positionZ, int tileId) {
        this.position = new Vector3(positionX, positionY, positionZ);
        this.tileTypeId = tileId;

        if (this.walkableTilesArray.Contains(tileId)) {
            this.isTileWalkable = true;
        } else {
            this.isTileWalkable = false;
        }
    }
}
