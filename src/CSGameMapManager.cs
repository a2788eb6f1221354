/*
 * Builds a level's 3D tile map from map data. InitMap stores the suggested solution, start point
 * and good-crystal count, then GenerateMapVisual clears old tiles and spawns one for each map
 * cell. The end point, obstacles, collectables and start tile are each placed by their own method.
 * ConvertToGameBaseCoor and ConvertToGridPosition translate between grid positions and world
 * coordinates, and tile prefabs alternate in a checkerboard. ResetObjectsInMap respawns only the
 * collectables, leaving the tiles and obstacles in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSGameMapManager : GameMapManagerBase
{
    public GameObject stageOneBase;
    public Camera perspectiveCamera;
    public CSGameResult gameResult;

    public GameObject mapTilesParent;
    public GameObject collectableParent;
    public GameObject obstacleParent;
    public GameObject endParent;

    public TileType[] tileTypes;

    public GameObject starPrefab;

    int totalGoodCrystalCount;
    public GameObject badCrystalPrefab;
    public GameObject endObjectPrefab;
    public GameObject obstaclePrefab;
    /// <summary>
    /// World units per grid step on the two horizontal axes.
    /// </summary>
    public float posToVectorTranslateScale = 1.13f;

    Position mapStartPoint;
    /// <summary>
    /// For single mode only
    /// </summary>
    Position mapEndPoint;

    /// <summary>
    /// for C3 only
    /// </summary>
    List<CommandDetails.CommandActions> suggestedSolutionCmdList;

    List<Position> obstaclePosList;

    public enum TilePositionAttribute
    {
        Walkable,
        Water,
        Wall,
        Fall,
        JumpInPlaceAndDie,
    }

    #region Abstract functions
    /// <summary>
    /// Grid (x, y, z) becomes world (x × scale, z / 2, y × scale), so grid y runs along world z.
    /// Example: (2, 3, 1) becomes (2.26, 0.5, 3.39).
    /// </summary>
    public override Vector3 ConvertToGameBaseCoor(Position position)
    {
        return new Vector3(position.x * posToVectorTranslateScale, position.z / 2f, position.y * posToVectorTranslateScale);
    }

    /// <summary>
    /// The inverse conversion, rounded to whole cells, so world (2.3, 0.5, 3.4) gives grid (2, 3,
    /// 1).
    /// </summary>
    public override Position ConvertToGridPosition(Vector3 vector3)
    {
        return new Position(Mathf.RoundToInt(vector3.x / posToVectorTranslateScale), Mathf.RoundToInt(vector3.z / posToVectorTranslateScale), Mathf.RoundToInt(vector3.y * 2));
    }

    /// <summary>
    /// Answers right away by calling the callback before returning.
    /// </summary>
    protected override void CheckCollectableTypeByPlayer(Position position, System.Action<GameMapGeneralInfo.CollectableType> onFinished)
    {
        onFinished(CheckCollectableTypeImmediate(position));
    }
    #endregion


    public override void InitMap(LCMapDataInfo mapDataInfo)
    {
        base.InitMap(mapDataInfo);

        suggestedSolutionCmdList = mapDataInfo.GetSuggestedSolutionCmdList();

        ResetBase();
        // Only the first start position is used, so the list must not be empty.
        mapStartPoint = mapDataInfo.GetPlayerStartPosList()[0].position;
        totalGoodCrystalCount = InitTotalGoodCrystalCountOnMap(mapDataInfo);

        GenerateMapVisual(mapStartPoint);
    }

    void GenerateMapVisual(Position startPos)
    {
        // The broken-tile dictionary is rebuilt empty on every map generation.
        brokenTilesDict = new Dictionary<Position, LCBrokenTile>();

        // Clear previous tiles
        foreach (Transform child in mapTilesParent.transform)
        {
            // Destroy takes effect at the end of the frame, so the old children still exist during
            // this call.
            Destroy(child.gameObject);
        }
        foreach (Transform child in endParent.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var currPositionTile in tileDict)
        {
            // Broken and obstacle cells get no tile. The start cell is skipped because
            // CreateStartPointInMap places its own tile there.
            if (currPositionTile.Value == GameMapGeneralInfo.TileTypeV2.Broken || currPositionTile.Value == GameMapGeneralInfo.TileTypeV2.Obstacle)
            {
                continue;
            }
            if (currPositionTile.Key == startPos)
            {
                continue;
            }
            GameObject tile = Instantiate(GetTemplateFromTileTypeV2(currPositionTile.Value, currPositionTile.Key), ConvertToGameBaseCoor(currPositionTile.Key), Quaternion.identity);
            tile.transform.SetParent(mapTilesParent.transform, false);
            tile.SetActive(true);

            if (tile.GetComponent<Animator>())
            {
                tile.GetComponent<Animator>().enabled = false;
            }

            // Records the end point. If several end tiles exist, the last one enumerated is kept.
            if (currPositionTile.Value == GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint)
            {
                mapEndPoint = currPositionTile.Key;
                tile.transform.localScale = new Vector3(0.577f, 0.577f, 0.577f);
            }
        }

        CreateObjectsInMap(startPos);
        ActiveBase(true);
        // Frees assets no longer referenced once the old tiles are gone.
        Resources.UnloadUnusedAssets();
    }

    GameObject GetTemplateFromTileTypeV2(GameMapGeneralInfo.TileTypeV2 tileTypeV2, Position tilePos = null)
    {
        switch (tileTypeV2)
        {
            case GameMapGeneralInfo.TileTypeV2.None:
            case GameMapGeneralInfo.TileTypeV2.Broken:
            case GameMapGeneralInfo.TileTypeV2.Obstacle:
                return null;
            case GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint:
                return endObjectPrefab;
            default:
                return GetTilePrefabFromPosition(tilePos);
        }
    }

    /// <summary>
    /// Chooses the prefab by checkerboard parity, using enum values as indices into tileTypes. For
    /// example, (1, 1) takes the Walkable slot and (1, 2) takes the Water slot.
    /// </summary>
    GameObject GetTilePrefabFromPosition(Position tilePos)
    {
        if (GetIsLightColorTileBrick(tilePos))
        {
            return tileTypes[(int)TilePositionAttribute.Walkable].tileVisualPrefab;
        }
        else
        {
            return tileTypes[(int)TilePositionAttribute.Water].tileVisualPrefab;
        }
    }

    /// <summary>
    /// Clears and respawns only the collectables.
    /// </summary>
    public void ResetObjectsInMap()
    {
        collectableDict.Clear();
        CreateStarsInMap();
    }

    void CreateObjectsInMap(Position startPos)
    {
        collectableDict.Clear();
        CreateStarsInMap();
        CreateObstacleInMap();
        CreateStartPointInMap(startPos);
    }

    public void ActiveBase(bool isActive)
    {
        stageOneBase.SetActive(isActive);
        GeneralLoadingScreen.instance.HideLoadingScreen();
    }

    void ResetBase()
    {
    }

    public void CreateStarsInMap()
    {
        foreach (Transform child in collectableParent.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var item in mapDataInfo.GetCollectablePosTypeDict())
        {
            GameObject itemPrefab = null;
            switch (item.Value)
            {
                case GameMapGeneralInfo.CollectableType.GoodCrystal:
                    itemPrefab = starPrefab;
                    break;
                default:
                    break;
            }
            // Only GoodCrystal entries get an object and an entry in collectableDict; other
            // collectable types are skipped.
            if (itemPrefab)
            {
                GameObject star = Instantiate(itemPrefab);
                star.SetActive(true);
                CollectableItem itemGathered = star.GetComponent<CollectableItem>();
                itemGathered.crystalBox.SetActive(false);

                star.transform.SetParent(collectableParent.transform, false);
                // Crystals sit 0.1 units above their tile's base position.
                star.transform.localPosition = ConvertToGameBaseCoor(item.Key) + new Vector3(0, 0.1f, 0);
                star.transform.rotation = Quaternion.identity;

                collectableDict.Add(item.Key, itemGathered);
            }
        }
    }

    void CreateObstacleInMap()
    {
        foreach (Transform child in obstacleParent.transform)
        {
            Destroy(child.gameObject);
        }

        obstaclePosList = mapDataInfo.GetObstaclePosList();
        for (int i = 0; i < obstaclePosList.Count; i++)
        {
            GameObject obs = Instantiate(obstaclePrefab, obstacleParent.transform);
            // Obstacles sit 1 unit above their tile's base position.
            obs.transform.localPosition = ConvertToGameBaseCoor(obstaclePosList[i]) + new Vector3(0, 1f, 0);
            obs.transform.rotation = Quaternion.identity;
            obs.GetComponent<Animator>().enabled = false;
            obs.transform.localScale = new Vector3(0.577f, 0.577f, 0.577f);
        }
    }

    void CreateStartPointInMap(Position startPos)
    {
        // Uses the third tileTypes entry, the slot that TilePositionAttribute.Wall indexes.
        GameObject startPoint = Instantiate(tileTypes[2].tileVisualPrefab, mapTilesParent.transform);

        startPoint.transform.localPosition = ConvertToGameBaseCoor(startPos);
        startPoint.transform.rotation = Quaternion.identity;

        startPoint.GetComponent<Animator>().enabled = false;
        startPoint.transform.localScale = new Vector3(0.577f, 0.577f, 0.577f);
    }

    public Position GetEndPointPosition()
    {
        return mapEndPoint;
    }

    public bool GetIsObstaclePosition(Position tilePos)
    {
        return obstaclePosList.Contains(tilePos);
    }

    #region C3Mode

    /// <summary>
    /// For C3 only
    /// </summary>
    /// <returns></returns>
    public List<CommandDetails.CommandActions> GetSuggestedSolutionCmdList()
    {
        return suggestedSolutionCmdList;
    }

    /// <summary>
    /// Counts only GoodCrystal values in collectablesDict, the number GetTotalGoodCrystalCountOnMap
    /// returns.
    /// </summary>
    int InitTotalGoodCrystalCountOnMap(LCMapDataInfo mapDataInfo)
    {
        int totalGoodCrystal = 0;

        foreach (var collecctalbeData in mapDataInfo.collectablesDict)
        {
            if (collecctalbeData.Value == GameMapGeneralInfo.CollectableType.GoodCrystal)
            {
                totalGoodCrystal++;
            }
        }

        return totalGoodCrystal;
    }

    public int GetTotalGoodCrystalCountOnMap()
    {
        return totalGoodCrystalCount;
    }

    /// <summary>
    /// Even x + y counts as light. In C#, % keeps the sign for negative values, so (-1, 0) gives -1
    /// (not light) and (-1, -1) gives 0 (light), which keeps the checkerboard consistent across
    /// zero.
    /// </summary>
    public static bool GetIsLightColorTileBrick(Position position)
    {
        if ((position.x + position.y) % 2 == 0)
        {
            return true;
        }
        return false;
    }

    #endregion
}
