/*
 * Turns a raw board layout into the JSON map format: a root object holding a players array and a
 * stageMap array. Each player entry carries the start position, a start rotation converted from
 * the direction, the team and the end position. Each tile entry carries its position and its
 * integer tile type. Every value is written as a string, and tiles lying on a player's end
 * position are left out of stageMap.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class GenerateMapJSONHelper
{
    public class RawPlayer
    {
        public GameMapGeneralInfo.PlayerPositionAndDirection startPosDir;
        public Position endPos;
        public int team;

        public RawPlayer(GameMapGeneralInfo.PlayerPositionAndDirection startPosDir, Position endPos, int team=1)
        {
            this.startPosDir = startPosDir;
            this.endPos = endPos;
            this.team = team;
        }
    }

    public class RawTile
    {
        public Position tilePos;
        public GameMapGeneralInfo.TileTypeV2 tileType;

        public RawTile(Position tilePos,GameMapGeneralInfo.TileTypeV2 tileType = GameMapGeneralInfo.TileTypeV2.Normal)
        {
            this.tilePos = tilePos;
            this.tileType = tileType;
        }
    }

    public class RawMapInfo
    {
        public List<RawPlayer> players;
        public List<RawTile> stageMap;

        public RawMapInfo(List<RawPlayer> players, List<RawTile> stageMap)
        {
            this.players = players;
            this.stageMap = stageMap;
        }
    }

    public static JSONNode GenerateJSONFromMap(RawMapInfo rawMapInfo)
    {
        JSONNode returnResult;

        // A null map yields null rather than an empty object, so callers must check before
        // serialising.
        if (rawMapInfo == null){
            return null;
        }

        JSONArray playerJsonArray = new JSONArray();
        foreach (RawPlayer player in rawMapInfo.players){
            JSONNode playerData = new JSONClass();

            playerData.Add("startPosX", player.startPosDir.position.x.ToString());
            playerData.Add("startPosY", player.startPosDir.position.y.ToString());
            playerData.Add("startPosZ", player.startPosDir.position.z.ToString());
            playerData.Add("startRotation", GameMapGeneralInfo.ConvertJSONRotationFromDirection(player.startPosDir.direction).ToString());

            playerData.Add("team", player.team.ToString());

            playerData.Add("endPosX", player.endPos.x.ToString());
            playerData.Add("endPosY", player.endPos.y.ToString());
            playerData.Add("endPosZ", player.endPos.z.ToString());

            playerJsonArray.Add(playerData);
        }

        JSONArray mapJsonArray = new JSONArray();
        foreach (RawTile tile in rawMapInfo.stageMap){
            // Example: if a player ends at (2,0,3) and a tile sits at (2,0,3), that tile is
            // skipped, so the end spot appears only in the player entry. Matching uses Position's
            // == operator and scans every player for each tile. Two tiles at the same position
            // that is not an end position are both kept.
            bool IsDuplicateTile = false;
            foreach(RawPlayer player in rawMapInfo.players){
                if(tile.tilePos == player.endPos){
                    IsDuplicateTile = true;
                    break;
                }
            }
            if(IsDuplicateTile == true){
                continue;
            }

            JSONNode tileData = new JSONClass();

            tileData.Add("posX", tile.tilePos.x.ToString());
            tileData.Add("posY", tile.tilePos.y.ToString());
            tileData.Add("posZ", tile.tilePos.z.ToString());
            // The enum's numeric value is written, so renumbering TileTypeV2 changes the meaning
            // of every exported map.
            tileData.Add("typeId", ((int)(tile.tileType)).ToString());

            mapJsonArray.Add(tileData);
        }

        JSONNode mapData = new JSONClass();

        mapData.Add("players", playerJsonArray);
        mapData.Add("stageMap", mapJsonArray);

        returnResult = mapData;
        return returnResult;
    }
}
