/*
 * Builds the 3D scene for a loaded grid map and can rebuild its parts on demand. InitMap runs the
 * base map setup, resets the current stage's base crystal, and then creates tiles, crystals, magic
 * boxes, switches with doors and, in creative mode, obstacles. Each creator first destroys the
 * children of its own parent object, so it can be called again to reset just that part.
 * collectableDict and brokenTilesDict hold the spawned objects by grid position. ActiveBase then
 * shows the chosen stage's scenery and hides the loading screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LCStageMapManager : GameMapManagerBase
{
    public enum TilePositionAttribute
    {
        Walkable = 0,
        Water = 1,
        Wall = 2,
        Fall = 3,
        JumpInPlaceAndDie = 4
    }

    public GameObject allBaseObjects;
    public GameObject inGameCanvas;

    public BaseCrystalAndWater baseCrystal1;
    public BaseCrystalAndWater baseCrystal2;

    public Material levelTwoSkyBoxMaterial;

    public GameObject stageOneBase;
    public GameObject stageTwoBase;

    public Text usernameText;
    public Text missionNumberText;
    public Image userGenderImage;
    public Sprite femaleAstronautSprite;
    public Animator topButtons;

    public Camera perspectiveCamera;
    public Vector3[] cameraPosition;
    public Vector3[] cameraRotation;

    public LCStageResult stageResult;

    public GameObject mapTilesParent;
    public GameObject collectableParent;
    public GameObject magicBoxParent;
    public GameObject switchAndDoorParent;
    public GameObject obstacleParent;
    public GameObject fireParent;
    public GameObject endParent;
    /// <summary>
    /// Element 0 is the plain floor prefab and element 1 the breakable floor prefab, so the array
    /// needs at least two entries.
    /// </summary>
    public TileType[] tileTypes;

    public GameObject starPrefab;
    public GameObject badCrystalPrefab;
    public GameObject firePrefab;
    public GameObject endObjectPrefab;
    public GameObject[] switchAndTargetPrefab;
    public GameObject obstaclePrefab;

    Vector3 acgCameraPosition = new Vector3(8.25f, 13.40f, -6.70f);
    Vector3 acgCameraRotation = new Vector3(51.60f, 2.10f, 0.70f);

    [HideInInspector] public bool isItJumpUp = true;

    void Start()
    {
    }

    public override Vector3 ConvertToGameBaseCoor(Position position)
    {
        // Grid height is halved and moved to world Y, while grid Y becomes world Z. For example,
        // grid (3, 4, 2) is placed at world (3, 1, 4), so each height step is half a world unit.
        return new Vector3(position.x, position.z / 2.0f, position.y);
    }

    public override Position ConvertToGridPosition(Vector3 vector3)
    {
        // This reverses ConvertToGameBaseCoor by rounding each axis and doubling world Y. For
        // example, world (3, 0.7, 4) gives height 1.4, which rounds to 1, so small vertical
        // offsets snap to the nearest half-unit step.
        return new Position(Mathf.RoundToInt(vector3.x), Mathf.RoundToInt(vector3.z), Mathf.RoundToInt(vector3.y * 2.0f));
    }

    protected override void CheckCollectableTypeByPlayer(Position position,
        System.Action<GameMapGeneralInfo.CollectableType> onFinished)
    {
        // The callback runs at once with the immediate lookup, so callers get the result before
        // this method returns.
        onFinished.Invoke(CheckCollectableTypeImmediate(position));
    }

    public override void InitMap(LCMapDataInfo mapDataInfo)
    {
        // The visual build after this reads tileDict and mapDataInfo, so this call must stay
        // first.
        base.InitMap(mapDataInfo);
        ResetBase();
        GenerateMapVisual();
    }

    private void GenerateMapVisual()
    {
        // A fresh dictionary drops any references to broken tiles from an earlier map before they
        // are destroyed below.
        brokenTilesDict = new Dictionary<Position, LCBrokenTile>();


        // Unity's Destroy takes effect at the end of the frame, so removing children while
        // enumerating the transform is allowed.
        foreach (Transform child in mapTilesParent.transform)
            Destroy(child.gameObject);

        foreach (Transform child in endParent.transform)
            Destroy(child.gameObject);

        foreach (KeyValuePair<Position, GameMapGeneralInfo.TileTypeV2> tileData in tileDict)
        {
            GameObject tileTypeObject = Instantiate(GetTemplateFromTileTypeV2(tileData.Value),
                ConvertToGameBaseCoor(tileData.Key), Quaternion.identity);
            tileTypeObject.transform.SetParent(mapTilesParent.transform, false);
            if (tileData.Value == GameMapGeneralInfo.TileTypeV2.Broken)
            {
                // The component sits in a child of the spawned tile, and ResetBreakableTile later
                // destroys that child's parent to remove the whole tile.
                brokenTilesDict.Add(tileData.Key, tileTypeObject.GetComponentInChildren<LCBrokenTile>());
            }
            else if (tileData.Value == GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint)
            {
                // The end point is forced to unit scale whatever scale its prefab carries.
                tileTypeObject.transform.localScale = Vector3.one;
            }
        }

        CreateObjectsInMap();
        // This replaces the broken tiles just spawned with new instances and marks their cells
        // walkable again.
        ResetBreakableTile();
        ActiveBase(true);
        Resources.UnloadUnusedAssets();
    }


    private GameObject GetTemplateFromTileTypeV2(GameMapGeneralInfo.TileTypeV2 tileTypeV2)
    {
        switch (tileTypeV2)
        {
            case GameMapGeneralInfo.TileTypeV2.None:
                return null;
            case GameMapGeneralInfo.TileTypeV2.Broken:
                return tileTypes[1].tileVisualPrefab;
            case GameMapGeneralInfo.TileTypeV2.SwitchAndDoor:
                return tileTypes[0].tileVisualPrefab;
            case GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint:
                return endObjectPrefab;
            default:
                return tileTypes[0].tileVisualPrefab;
        }
    }

    public void CreateObjectsInMap()
    {
        // Stars and magic boxes both add to this dictionary, so it is cleared once here and not in
        // each creator. A position that holds both a star and a magic box would make Add throw.
        collectableDict.Clear();
        CreateStarsInMap();
        CreateMagicBoxInMap();
        CreateSwitchesInMap();

        if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.CreativeSpace)
        {
            CreateObstacleInMap();
        }
    }

    public void ActiveBase(bool isActive)
    {
        // Level key 1 selects the first base, and any other key selects the second base and
        // applies its skybox, ambient light and fog.
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            stageOneBase.SetActive(isActive);
            stageTwoBase.SetActive(false);
        }
        else
        {
            stageOneBase.SetActive(false);
            stageTwoBase.SetActive(isActive);
            RenderSettings.skybox = levelTwoSkyBoxMaterial;
            RenderSettings.ambientLight = RenderSettings.ambientSkyColor;
            RenderSettings.ambientIntensity = 0.81f;
            Color colorToChange;
            ColorUtility.TryParseHtmlString("#4800FFFF", out colorToChange);
            RenderSettings.fogColor = colorToChange;
            RenderSettings.fog = true;
            // Regenerates the ambient lighting after the skybox change so the new sky affects
            // scene lighting.
            DynamicGI.UpdateEnvironment();
            print("i updated fog color :::: " + colorToChange);
        }

        // This is the last step of GenerateMapVisual, so the loading screen stays up until the
        // whole map is built.
        GeneralLoadingScreen.instance.HideLoadingScreen();
    }

    private void ResetBase()
    {
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            baseCrystal1.ResetCrystalAnimation();
        }
        else
        {
            baseCrystal2.ResetCrystalAnimation();
        }
    }

    public void ResetBreakableTile()
    {
        // The keys are copied first because the dictionary is cleared and then refilled while
        // those positions are walked.
        List<Position> allBrokenTileList = new List<Position>(brokenTilesDict.Keys);
        foreach (KeyValuePair<Position, LCBrokenTile> brokenTile in brokenTilesDict)
        {
            Destroy(brokenTile.Value.transform.parent.gameObject);
        }

        brokenTilesDict.Clear();

        foreach (Position breakTilePosition in allBrokenTileList)
        {
            // A tile broken during play is marked walkable again before it is rebuilt.
            UpdateTileWalkable(breakTilePosition, true);

            Vector3 tileBasePosition = ConvertToGameBaseCoor(breakTilePosition);
            TileType tileTypeToBuild = tileTypes[1];
            GameObject tileTypeObject = Instantiate(tileTypeToBuild.tileVisualPrefab, tileBasePosition,
                Quaternion.identity);
            tileTypeObject.transform.SetParent(mapTilesParent.transform, false);
            brokenTilesDict.Add(breakTilePosition, tileTypeObject.GetComponentInChildren<LCBrokenTile>());
        }
    }

    public void CreateStarsInMap()
    {
        foreach (Transform child in collectableParent.transform)
        {
            Destroy(child.gameObject);
        }

        // Only visible good crystals are counted here; crystals hidden in magic boxes are passed
        // to stageResult in CreateMagicBoxInMap.
        stageResult.totalStarsInMap = mapDataInfo.GetCollectableCountByType(
            GameMapGeneralInfo.CollectableType.GoodCrystal);

        foreach (var posType in mapDataInfo.GetCollectablePosTypeDict())
        {
            GameObject collectableObj = null;
            // Any other collectable type, such as MagicBox, leaves the prefab null and is skipped
            // here.
            switch (posType.Value)
            {
                case GameMapGeneralInfo.CollectableType.GoodCrystal:
                    collectableObj = starPrefab;
                    break;
                case GameMapGeneralInfo.CollectableType.BadCrystal:
                    collectableObj = badCrystalPrefab;
                    break;
            }

            if (collectableObj)
            {
                GameObject collectable =
                    Instantiate(collectableObj, ConvertToGameBaseCoor(posType.Key), Quaternion.identity);
                var collectableItem = collectable.GetComponent<CollectableItem>();
                // Loose crystals show no box shell, unlike magic boxes.
                collectableItem.crystalBox.SetActive(false);
                collectable.transform.SetParent(collectableParent.transform, false);
                collectableDict.Add(posType.Key, collectableItem);
            }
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

        var magicBoxList = mapDataInfo.GetCollectablePosListByType(GameMapGeneralInfo.CollectableType.MagicBox);
        // This is a Fisher–Yates shuffle. Random.Range with ints excludes its maximum, so each
        // slot i swaps with a random slot from i to the last one, and every order is equally
        // likely.
        for (int i = 0; i < magicBoxList.Count; i++)
        {
            Position temp = magicBoxList[i];
            int randomIndex = Random.Range(i, magicBoxList.Count);
            magicBoxList[i] = magicBoxList[randomIndex];
            magicBoxList[randomIndex] = temp;
        }

        var hiddenGoodCrystalCount = mapDataInfo.GetHiddenGoodCrystalCount();
        print("hidden good crystal count::" + hiddenGoodCrystalCount);

        stageResult.SetTotalNumberOfGoodCrystal(hiddenGoodCrystalCount);

        // Counting starts at 1, so the first hiddenGoodCrystalCount shuffled boxes hold good
        // crystals and the rest hold bad ones. For example, 5 boxes with a count of 2 give good
        // crystals in boxes 1 and 2 and bad crystals in boxes 3 to 5, at random positions.
        int index = 1;
        foreach (Position magicBoxPosition in magicBoxList)
        {
            GameObject collectableObj = null;
            if (index <= hiddenGoodCrystalCount)
                collectableObj = starPrefab;
            else
                collectableObj = badCrystalPrefab;

            GameObject collectable =
                Instantiate(collectableObj, ConvertToGameBaseCoor(magicBoxPosition), Quaternion.identity);
            var magicBox = collectable.GetComponent<CollectableItem>();
            // The box shell is shown and the crystal inside stays hidden until something
            // reactivates it.
            magicBox.crystalBox.SetActive(true);
            magicBox.crystalObject.SetActive(false);
            collectable.transform.SetParent(magicBoxParent.transform, false);
            collectableDict.Add(magicBoxPosition, magicBox);
            index++;
        }
    }

    public void CreateSwitchesInMap()
    {
        foreach (Transform child in switchAndDoorParent.transform)
        {
            Destroy(child.gameObject);
        }

        List<Position> switchesPosList = mapDataInfo.GetSwitchesPosList();
        List<Position> doorsPosList = mapDataInfo.GetDoorsPosList();

        // Switch i is paired with door i and with prefab i, so doorsPosList and
        // switchAndTargetPrefab need at least as many entries as there are switches.
        for (int i = 0; i < switchesPosList.Count; i++)
        {
            // The spawn position is only a start value. Parenting with worldPositionStays false
            // turns it into a local offset, and InitObjectPosition receives the grid positions of
            // the switch and its door.
            GameObject ins = Instantiate(switchAndTargetPrefab[i], new Vector3(0.047f, 0, -0.021f), Quaternion.identity);
            ins.GetComponent<FloorSwitchesAndDoor>().InitObjectPosition(switchesPosList[i], doorsPosList[i]);
            ins.transform.SetParent(switchAndDoorParent.transform, false);
        }
    }

    public void CreateObstacleInMap()
    {
        foreach (Transform child in obstacleParent.transform)
        {
            Destroy(child.gameObject);
        }

        List<Position> obstaclesPosList = mapDataInfo.GetObstaclePosList();


        for (int i = 0; i < obstaclesPosList.Count; i++)
        {
            // Each obstacle is raised one world unit above its cell and pushed 0.2 along Z, and it
            // is parented directly to obstacleParent.
            GameObject ins = Instantiate(obstaclePrefab,
                ConvertToGameBaseCoor(obstaclesPosList[i]) + new Vector3(0, 1, 0.2f),
                Quaternion.identity,
                obstacleParent.transform);
            // The animator is turned off so the obstacle stays still.
            ins.GetComponent<Animator>().enabled = false;
            ins.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
        }
    }


    public void SetAllBaseObjectsVisible(bool isVisiable, bool isExceptPlayerCollider = true)
    {
        print("SetAllBaseObjectsVisiable : isVisiable = " + isVisiable);
        // Passing true includes inactive children, so objects that are switched off are also
        // updated and match when they are enabled again.
        var renderers = allBaseObjects.GetComponentsInChildren<Renderer>(true);
        var colliders = allBaseObjects.GetComponentsInChildren<Collider>(true);
        var canvases = allBaseObjects.GetComponentsInChildren<Canvas>(true);


        foreach (Renderer renderer in renderers)
        {
            // Only components are toggled, not GameObjects, so scripts on the base objects keep
            // running while hidden.
            renderer.enabled = isVisiable;
        }

        foreach (Collider collider in colliders)
        {
            // By default any collider whose name contains "Player" stays as it is, so hiding the
            // base does not turn off the player's collision.
            if (isExceptPlayerCollider && collider.name.Contains("Player"))
                continue;

            collider.enabled = isVisiable;
        }

        foreach (Canvas canvas in canvases)
        {
            canvas.enabled = isVisiable;
        }
    }
}
