/*
 * Runs the puzzle editor grid. Start builds the tiles once into posTileBehaviourDict, and every
 * later query, placement and validation reads that dictionary. Update has two modes. While
 * selectedAdditionalObj is set, mouse input drags that object and drops it on a tile; otherwise
 * mouse input pans the camera. TryAssignSelectedAdditionalObjectInstance enters the drag mode and
 * LeaveAdditionalObjectRelocationMode leaves it. The finish button queues a reachability check on
 * the thread pool, and Update picks up its result by polling isValidatingMap and
 * isFinishedMapValidation on the main thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CreativeSpaceMapCreationManager : MonoBehaviour
{
    /// <summary>
    /// Kinds of object a tile can hold; None is what an empty tile reports through
    /// GetPlacedAdditionalType.
    /// </summary>
    public enum Type
    {
        None, StartPoint, EndPoint, Obstacle, Crystal
    }

    /// <summary>
    /// Links each placeable type to its create button, so that button status can be refreshed or
    /// toggled for all of them in one loop.
    /// </summary>
    [System.Serializable]
    public class TypeButtonPair
    {
        public Type type;
        public CSAdditionalButton button;
    }

    /// <summary>
    /// Inspector pairing used by GetTemplateInGameObjectByType; the first entry with a matching
    /// type wins.
    /// </summary>
    [System.Serializable]
    public class TypeTemplatePair
    {
        public Type type;
        public GameObject template;
    }

    /// <summary>
    /// Limits on mapCamMovementParent.localPosition used by MoveCamera. A bound is checked before a
    /// step is taken, so one step can end past it; after that, further steps in that direction are
    /// refused.
    /// </summary>
    private const float CAM_MOVEMENT_MIN_X          = -3f;
    private const float CAM_MOVEMENT_MAX_X          = 3f;
    private const float CAM_MOVEMENT_MIN_Z          = 0.5f;
    private const float CAM_MOVEMENT_MAX_Z          = 5.3f;

    /// <summary>
    /// Single-bit masks passed to Physics.Raycast; 4194304 is 1 &lt;&lt; 22 and 8388608 is 1
    /// &lt;&lt; 23.
    /// </summary>
    private const int RAYCAST_LAYERMASK_TILE                    = 4194304;  // Layer 22
    private const int RAYCAST_LAYERMASK_RELOC_BTN_UI_LAYER      = 8388608;  // Layer 23

    /// <summary>
    /// Values written to gameObject.layer: children of the selected object move to 24 and go back
    /// to 21 on leaving relocation, while children already on 23 are never changed.
    /// </summary>
    private const int RENDERING_LAYER_NUM_PLACED_OBJ = 21;
    private const int RENDERING_LAYER_NUM_UI_OBJ     = 23;
    private const int RENDERING_LAYER_NUM_SELECTED_OBJ = 24;

    /// <summary>
    /// Maximum count of each type on one map: one start, one end, ten obstacles and ten crystals,
    /// with None capped at zero.
    /// </summary>
    public static readonly Dictionary<Type, int> OBJTYPE_LIMIT_DICT = new Dictionary<Type, int>()
    {
        { Type.None,        0   },
        { Type.StartPoint,  1   },
        { Type.EndPoint,    1   },
        { Type.Obstacle,    10  },
        { Type.Crystal,     10  },
    };

    
    public Camera mapCamera;
    public Transform mapCamMovementParent;
    public List<TypeTemplatePair> typeInGameTemplatePairList = new List<TypeTemplatePair>();
    public GameObject[] tileTemplateArray;
    public Transform tileParent;
    public Transform additionalObjParent;
    public CSRelocationControlButtonManager relocationBtnManager;

    [Header("Common reference")]
    public CreativeSpaceSceneManager scnManager;
    public CSMapEditingSceneUIManager uiManager;

    [Space(10f)]
    public static Position tileGenerateStartPos = new Position(5, 5);
    /// <summary>
    /// Start builds tiles from tileGenerateStartPos up to but excluding this end position.
    /// GenerateMapDataInfo also uses both positions as fallback start and end, which is why they
    /// are static.
    /// </summary>
    public static Position tileGenerateEndPos = new Position(12, 12);

    [Header("UI components")]
    public List<TypeButtonPair> typeAdditionalBtnPairList = new List<TypeButtonPair>();

    public GameObject placeItemIndicatorObj;
    public Image placeItemIndicatorImg;

    /// <summary>
    /// Grid keyed by logical tile position; filled only in Start and never shrunk, so every lookup
    /// of a position outside the generated range fails.
    /// </summary>
    private Dictionary<Position, CSTileBehaviour> posTileBehaviourDict = new Dictionary<Position, CSTileBehaviour>();
    /// <summary>
    /// World-space x/z box the dragged object is clamped to, with element 0 as the minimum corner
    /// and element 1 as the maximum; y is ignored.
    /// </summary>
    private Vector3[] cornerPos = new Vector3[]
    {
        new Vector3(-3.547932f, 0f, 2.660737f),
        new Vector3(2.452068f, 0f, 8.660736f),
    };

    [Header("Create item")]
    private CSAdditionalObjectBehaviour selectedAdditionalObj;
    private CSTileBehaviour lastHitTile;
    /// <summary>
    /// Starting viewport thresholds for GetNextAvailableVisibleTilePos, which lowers them step by
    /// step from here.
    /// </summary>
    public Vector2 tileToViewportLeftBotPos = new Vector2(0.1f, 0.2f);

    /// <summary>
    /// Element 0 tints the placement indicator for a free target tile, element 1 for a tile already
    /// holding a different object.
    /// </summary>
    public Color[] placeItemIndicatorColors = new Color[] { new Color32(121, 255, 250, 255), new Color32(224, 48, 62, 255) };
    /// <summary>
    /// Set when an object is created or selected so that the mouse-up of that same click does not
    /// drop it; LateUpdate clears it at the end of every frame.
    /// </summary>
    private bool isFreezeItemThisFrame;

    // Start is called before the first frame update
    void Start()
    {
        // Rows run from the start y up to but excluding the end y; with the defaults (5,5) and
        // (12,12) this gives rows 5 to 11.
        for (int i = tileGenerateStartPos.y; i < tileGenerateEndPos.y; i++)
        {
            // The column bound is read from tileGenerateEndPos.y, so with the defaults the columns
            // are 5 to 11, giving 49 tiles.
            for (int j = tileGenerateStartPos.x; j < tileGenerateEndPos.y; j++)
            {
                GenerateTile(new Position(j, i));
            }
        }
    }

    /// <summary>
    /// A position that already has a tile is skipped with a warning, so a tile is never
    /// instantiated twice for one key.
    /// </summary>
    private void GenerateTile(Position tilePos)
    {
        if (posTileBehaviourDict.ContainsKey(tilePos))
        {
            Debug.LogWarning("tile already created");
            return;
        }
        Vector3 tilePosVec = GetPositionVectorFromPosition(tilePos);
        // Template 0 or 1 is chosen by CSGameMapManager.GetIsLightColorTileBrick, which alternates
        // the two brick colours across the grid.
        GameObject newTile = Instantiate(tileTemplateArray[CSGameMapManager.GetIsLightColorTileBrick(tilePos) ? 0 : 1],
            tilePosVec, Quaternion.identity);
        // Passing false keeps the local values, so the vector computed from the grid position
        // becomes the tile's offset inside tileParent.
        newTile.transform.SetParent(tileParent, false);
        newTile.SetActive(true);

        // Each entry stores whatever CSTileBehaviour the new instance carries.
        posTileBehaviourDict.Add(tilePos, newTile.GetComponent<CSTileBehaviour>());
    }

    /// <summary>
    /// Last mouse position in screen pixels; reset on mouse down and after each pan step, so each
    /// step moves only by the change since the previous frame.
    /// </summary>
    private Vector3 dragOrigin;
    private const float CAM_DRAG_SPEED = 4f;

    public void OnCreateFinishBtnClick()
    {
        uiManager.SetTopTextBoxObjActive(false);
        StartCoroutine(DelayValidateSetupCoroutine());

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    private bool isValidatingMap;
    private volatile bool isFinishedMapValidation;
    private SolutionSet validationSolnSet;

    /// <summary>
    /// Clears any earlier result and shows the validating overlay before waiting two seconds. While
    /// the overlay is shown, GetIsAnyOverlayActive makes Update skip all editing input.
    /// </summary>
    private IEnumerator DelayValidateSetupCoroutine()
    {
        validationSolnSet = null;
        uiManager.SetValidateSetupOverlayActive(true);

        yield return new WaitForSeconds(2f);
        isValidatingMap = true;

        // The live tile dictionary itself is handed to the worker;
        // GetCreativeSpaceMapSuggestedSolution casts it back from object.
        System.Threading.ThreadPool.QueueUserWorkItem(GetCreativeSpaceMapSuggestedSolution, posTileBehaviourDict);
    }

    void Update()
    {
        // Runs once per validation because both flags are cleared at once. A failure passes the
        // two reachability results to the error message; a success passes the grid and solution on
        // to the creator info panel.
        if (isValidatingMap && isFinishedMapValidation)
        {
            isValidatingMap = false;
            isFinishedMapValidation = false;
            if ((!validationSolnSet.GetIsAllCrystalReachable() || !validationSolnSet.GetIsEndPointReachable()))
            {
                uiManager.SetInvalidSetupMessageByErrorExistence(validationSolnSet.GetIsAllCrystalReachable(),
                    validationSolnSet.GetIsEndPointReachable());
                uiManager.SetInvalidSetupOverlayActive(true);
            }
            else
            {
                scnManager.creatorInfoInputPanel.InitAndShow(posTileBehaviourDict, validationSolnSet);
            }
            uiManager.SetValidateSetupOverlayActive(false);
        }

        // Any open overlay, panel or alert popup blocks both dragging and camera panning.
        if (GetIsAnyOverlayActive())
        {
            return;
        }

        // With an object selected, the mouse drags and drops that object; without one, the same
        // input pans the camera.
        if (selectedAdditionalObj)
        {
            if (Input.GetMouseButton(0))
            {
                // Presses that start over the create buttons are ignored.
                if (scnManager.GetIsClickingOverAdditionalObjBtn())
                {
                    return;
                }


                Ray ray = mapCamera.ScreenPointToRay(Input.mousePosition);
                // The relocation-button layer is tested first so that pressing those buttons never
                // drags the object underneath them.
                if (Physics.Raycast(ray, out RaycastHit rayResult, Mathf.Infinity, RAYCAST_LAYERMASK_RELOC_BTN_UI_LAYER))
                {
                    print("UI touched");
                    // Skip moving additional object's position up.
                }
                else if (Physics.Raycast(ray, out rayResult, Mathf.Infinity, RAYCAST_LAYERMASK_TILE))
                {
                    relocationBtnManager.SetBtnActive(false, true);

                    if (Input.GetMouseButtonDown(0))
                    {
                        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
                    }
                    // Detaches the dragged object from whichever tile holds it, so that tile reads
                    // as empty during the drag; mouse-up places it again.
                    foreach (CSTileBehaviour tileBehaviour in posTileBehaviourDict.Values)
                    {
                        if (tileBehaviour.GetPlacedAdditionalObject() == selectedAdditionalObj)
                        {
                            tileBehaviour.RemoveAdditionalObject();
                        }
                    }
                    // Only tiles update lastHitTile and the indicator; the indicator takes the
                    // brick's x and z but keeps its own height.
                    CSTileBehaviour hitTile = rayResult.transform.GetComponent<CSTileBehaviour>();
                    if (hitTile != null)
                    {
                        lastHitTile = hitTile;
                        placeItemIndicatorObj.transform.position = GetPositionVectorXZOnly(lastHitTile.brickTransform.position,
                            placeItemIndicatorObj.transform.position);
                        placeItemIndicatorImg.color = placeItemIndicatorColors[0];
                        if (lastHitTile.GetPlacedAdditionalObject() != null && lastHitTile.GetPlacedAdditionalObject() != selectedAdditionalObj)
                        {
                            placeItemIndicatorImg.color = placeItemIndicatorColors[1];
                        }
                    }
                    // The object follows the hit point with local y forced to 0, then each world
                    // axis is clamped to cornerPos. For example, a hit at x = -5 becomes x =
                    // -3.547932.
                    selectedAdditionalObj.transform.position = rayResult.point;
                    selectedAdditionalObj.transform.localPosition = new Vector3(selectedAdditionalObj.transform.localPosition.x,
                        0f, selectedAdditionalObj.transform.localPosition.z);
                    if (selectedAdditionalObj.transform.position.x <= cornerPos[0].x)
                    {
                        selectedAdditionalObj.transform.position = new Vector3(cornerPos[0].x, selectedAdditionalObj.transform.position.y,
                            selectedAdditionalObj.transform.position.z);
                    }
                    else if (selectedAdditionalObj.transform.position.x >= cornerPos[1].x)
                    {
                        selectedAdditionalObj.transform.position = new Vector3(cornerPos[1].x, selectedAdditionalObj.transform.position.y,
                            selectedAdditionalObj.transform.position.z);
                    }
                    if (selectedAdditionalObj.transform.position.z <= cornerPos[0].z)
                    {
                        selectedAdditionalObj.transform.position = new Vector3(selectedAdditionalObj.transform.position.x, selectedAdditionalObj.transform.position.y,
                            cornerPos[0].z);
                    }
                    else if (selectedAdditionalObj.transform.position.z >= cornerPos[1].z)
                    {
                        selectedAdditionalObj.transform.position = new Vector3(selectedAdditionalObj.transform.position.x, selectedAdditionalObj.transform.position.y,
                            cornerPos[1].z);
                    }
                }
            }

            // Drops the object on release unless it was created or selected in this same frame.
            if (!isFreezeItemThisFrame && Input.GetMouseButtonUp(0))
            {
                Ray ray = mapCamera.ScreenPointToRay(Input.mousePosition);
                bool isPlacementSuccess = false;
                bool isTouchingOverUI = false;
                // A release over the relocation buttons makes no placement attempt.
                if (Physics.Raycast(ray, out RaycastHit rayResult, Mathf.Infinity, RAYCAST_LAYERMASK_RELOC_BTN_UI_LAYER))
                {
                    print("UI touched");
                    isTouchingOverUI = true;
                }
                else if (lastHitTile)
                {
                    // Whether this succeeds decides if the object is put back on its parent tile
                    // below.
                    isPlacementSuccess = lastHitTile.TryPlaceAdditionalObject(selectedAdditionalObj);
                }

                // A release that misses every tile is treated like a release over UI, even if the
                // placement above succeeded.
                if (!Physics.Raycast(ray, out rayResult, Mathf.Infinity, RAYCAST_LAYERMASK_TILE))
                {
                    isTouchingOverUI = true;
                }

                // On failure, the object and the indicator return to the tile given by
                // GetParentTile.
                if (!isPlacementSuccess)
                {
                    placeItemIndicatorObj.transform.position = GetPositionVectorXZOnly(selectedAdditionalObj.GetParentTile().brickTransform.position,
                        placeItemIndicatorObj.transform.position);
                    selectedAdditionalObj.GetParentTile().TryPlaceAdditionalObject(selectedAdditionalObj);
                }

                placeItemIndicatorImg.color = placeItemIndicatorColors[0];

                // The relocation buttons are shown either way. Only a release over a tile plays
                // the release sound and passes true as the second argument.
                if (!isTouchingOverUI)
                {
                    Singleton<AudioManager>.Instance.PlayGeneralReleaseDragSFX();
                    relocationBtnManager.SetBtnActive(true, true);
                }
                else
                {
                    relocationBtnManager.SetBtnActive(true, false);
                }
                // Placing or moving an object can change whether start and end exist and how many
                // of each type remain, so both button groups are refreshed.
                CheckAndSetConfirmBtnDisplayStatus();
                CheckAndUpdateAdditionalBtnStatus();
            }

            // Returning here keeps the camera from panning while an object is selected.
            return;
        }
        else
        {
            // A press only records the drag origin; panning starts on the following frames.
            if (Input.GetMouseButtonDown(0))
            {
                dragOrigin = Input.mousePosition;
                return;
            }
            else if (Input.GetMouseButton(0))
            {
                if (scnManager.GetIsClickingOverAdditionalObjBtn())
                {
                    return;
                }

                MoveCamera(Input.mousePosition);
            }
        }

        
    }

    void LateUpdate()
    {
        isFreezeItemThisFrame = false;
    }

    private void MoveCamera(Vector3 inputPos)
    {
        // The pixel change is turned into a viewport fraction. With a full-screen camera 1000 px
        // wide, a 100 px drag to the right gives x = 0.1.
        Vector3 pos = mapCamera.ScreenToViewportPoint(inputPos - dragOrigin);
        float moveX = 0f;
        if (-1f * pos.x < 0 && mapCamMovementParent.transform.localPosition.x > CAM_MOVEMENT_MIN_X
            || -1f * pos.x > 0 && mapCamMovementParent.transform.localPosition.x < CAM_MOVEMENT_MAX_X)
        {
            // The sign is flipped so the view follows the pointer: that 0.1 becomes a move of
            // -0.4, allowed only while localPosition.x is above -3.
            moveX = -1 * pos.x * CAM_DRAG_SPEED;
        }
        float moveZ = 0f;
        if (-1f * pos.y < 0 && mapCamMovementParent.transform.localPosition.z > CAM_MOVEMENT_MIN_Z
            || -1f * pos.y > 0 && mapCamMovementParent.transform.localPosition.z < CAM_MOVEMENT_MAX_Z)
        {
            moveZ = -1 * pos.y * CAM_DRAG_SPEED;
        }
        Vector3 move = new Vector3(moveX, 0, moveZ);
        // The step is applied along the transform's own axes, while the bounds above are read from
        // localPosition.
        mapCamMovementParent.Translate(move, Space.Self);
        dragOrigin = inputPos;
    }    

    /// <summary>
    /// Refuses positions outside the grid and occupied tiles. Otherwise it spawns the template,
    /// places it, freezes drops for this frame and selects the new object. Setting lastHitTile
    /// means a release without dragging places the object back on the same tile.
    /// </summary>
    public void CreateAndPlaceAdditionalObject(Position tilePos, Type objType)
    {
        if (!posTileBehaviourDict.ContainsKey(tilePos))
        {
            Debug.LogWarning("tile not exist at position");
            return;
        }
        if (posTileBehaviourDict[tilePos].GetPlacedAdditionalType() != Type.None)
        {
            Debug.LogWarning("already something placed at the destinated tile");
            return;
        }

        GameObject objInstanceGO = Instantiate(GetTemplateInGameObjectByType(objType));
        CSAdditionalObjectBehaviour additionalObj = objInstanceGO.GetComponent<CSAdditionalObjectBehaviour>();
        posTileBehaviourDict[tilePos].TryPlaceAdditionalObject(additionalObj);
        SetIsFreezeItemThisFrame();
        additionalObj.SelectObject();
        CheckAndSetConfirmBtnDisplayStatus();
        CheckAndUpdateAdditionalBtnStatus();

        placeItemIndicatorObj.SetActive(true);
        placeItemIndicatorObj.transform.position = GetPositionVectorXZOnly(posTileBehaviourDict[tilePos].brickTransform.position, placeItemIndicatorObj.transform.position);
        lastHitTile = posTileBehaviourDict[tilePos];
    }

    /// <summary>
    /// Detaches the selected object from any tile holding it and refreshes the buttons.
    /// selectedAdditionalObj is left as it is.
    /// </summary>
    public void RemoveSelectedAdditionalObject()
    {
        foreach (CSTileBehaviour tileBehaviour in posTileBehaviourDict.Values)
        {
            if (tileBehaviour.GetPlacedAdditionalObject() == selectedAdditionalObj)
            {
                tileBehaviour.RemoveAdditionalObject();
            }
        }
        CheckAndSetConfirmBtnDisplayStatus();
        CheckAndUpdateAdditionalBtnStatus();
    }

    public void SetIsFreezeItemThisFrame()
    {
        isFreezeItemThisFrame = true;
    }

    /// <summary>
    /// Returns false and changes nothing if an object is already selected, so only one object is
    /// relocated at a time. The object must already sit on a parent tile, because the indicator is
    /// moved to that tile's brick.
    /// </summary>
    public bool TryAssignSelectedAdditionalObjectInstance(CSAdditionalObjectBehaviour objInstance)
    {
        if (selectedAdditionalObj)
        {
            return false;
        }
        relocationBtnManager.SetBtnActive(false, true);
        selectedAdditionalObj = objInstance;
        uiManager.SetRelocatingModeGridObjActive(true);
        uiManager.SetAdditionalObjIntroByType(selectedAdditionalObj.objType);
        uiManager.SetAdditionalObjIntroPanelActive(true);
        CheckAndSetConfirmBtnDisplayStatus();
        DimAndUndimAdditionalObjBySelection(true, selectedAdditionalObj);

        SetIsFreezeItemThisFrame();
        placeItemIndicatorObj.SetActive(true);
        placeItemIndicatorObj.transform.position = GetPositionVectorXZOnly(selectedAdditionalObj.GetParentTile().brickTransform.position, placeItemIndicatorObj.transform.position);
        foreach (var item in selectedAdditionalObj.GetComponentsInChildren<Transform>())
        {
            if (item.gameObject.layer == RENDERING_LAYER_NUM_UI_OBJ)
            {
                continue;
            }
            item.gameObject.layer = RENDERING_LAYER_NUM_SELECTED_OBJ;
        }
        return true;
    }
    
    /// <summary>
    /// Must only be called while an object is selected, since its children are walked before the
    /// selection is cleared. It reverses the selection's layers, UI and dimming, and puts the
    /// relocation button manager back under additionalObjParent.
    /// </summary>
    public void LeaveAdditionalObjectRelocationMode()
    {
        foreach (var item in selectedAdditionalObj.GetComponentsInChildren<Transform>())
        {
            if (item.gameObject.layer == RENDERING_LAYER_NUM_UI_OBJ)
            {
                continue;
            }
            item.gameObject.layer = RENDERING_LAYER_NUM_PLACED_OBJ;
        }
        selectedAdditionalObj = null;
        uiManager.SetRelocatingModeGridObjActive(false);
        relocationBtnManager.SetBtnActive(false, true);
        relocationBtnManager.transform.SetParent(additionalObjParent);
        relocationBtnManager.Reset();
        CheckAndSetConfirmBtnDisplayStatus();
        SetAllCreateAdditionalObjBtnsActive(true);
        DimAndUndimAdditionalObjBySelection(false, null);
        placeItemIndicatorObj.SetActive(false);
    }
    
    /// <summary>
    /// When dimming, every placed object except notDimObj gets its unselected material colour. When
    /// undimming, every placed object gets the selected colour back.
    /// </summary>
    private void DimAndUndimAdditionalObjBySelection(bool isDim, CSAdditionalObjectBehaviour notDimObj = null)
    {
        foreach (CSTileBehaviour tileBehaviour in posTileBehaviourDict.Values)
        {
            if (isDim)
            {
                if (notDimObj != null && tileBehaviour.GetPlacedAdditionalObject() == notDimObj)
                {
                    continue;
                }
                if (tileBehaviour.GetPlacedAdditionalObject() != null)
                {
                    tileBehaviour.GetPlacedAdditionalObject().SetObjMaterialColorByIsSelected(false);
                }
            }
            else
            {
                if (tileBehaviour.GetPlacedAdditionalObject() != null)
                {
                    tileBehaviour.GetPlacedAdditionalObject().SetObjMaterialColorByIsSelected(true);
                }
            }
        }
    }

    public void OnAdditionalObjectIntroPanelCloseBtnClick()
    {
        uiManager.SetAdditionalObjIntroPanelActive(false);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Copies x and z from the target but keeps the original height; used to slide the indicator
    /// between tiles.
    /// </summary>
    private Vector3 GetPositionVectorXZOnly(Vector3 targetPosition, Vector3 originalPosition)
    {
        Vector3 newPosition = new Vector3(targetPosition.x, originalPosition.y, targetPosition.z);
        return newPosition;
    }

    /// <summary>
    /// An unknown position returns None, the same value an empty tile reports.
    /// </summary>
    public Type GetAdditionalTypeOnTilePos(Position tilePos)
    {
        if (!posTileBehaviourDict.ContainsKey(tilePos))
        {
            Debug.LogWarning("tile not exist at position");
            return Type.None;
        }
        return posTileBehaviourDict[tilePos].GetPlacedAdditionalType();
    }

    /// <summary>
    /// Returns null when the list has no entry for the type.
    /// </summary>
    private GameObject GetTemplateInGameObjectByType(Type objType)
    {
        foreach (TypeTemplatePair pair in typeInGameTemplatePairList)
        {
            if (pair.type == objType)
            {
                return pair.template;
            }
        }
        return null;
    }

    /// <summary>
    /// Grid y maps to world z on the ground plane, so (5,7) becomes (5,0,7).
    /// </summary>
    private Vector3 GetPositionVectorFromPosition(Position position)
    {
        Vector3 posVec = new Vector3(position.x, 0, position.y);
        return posVec;
    }

    public bool GetIsStartPointAdded()
    {
        foreach (CSTileBehaviour tileBehaviour in posTileBehaviourDict.Values)
        {
            if (tileBehaviour.GetPlacedAdditionalType() == Type.StartPoint)
            {
                return true;
            }
        }
        return false;
    }
    public bool GetIsEndPointAdded()
    {
        foreach (CSTileBehaviour tileBehaviour in posTileBehaviourDict.Values)
        {
            if (tileBehaviour.GetPlacedAdditionalType() == Type.EndPoint)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts by scanning all tiles, so the result is always current after any placement or
    /// removal.
    /// </summary>
    public int GetAdditionalObjCountByType(Type objType)
    {
        int count = 0;
        foreach (CSTileBehaviour tileBehaviour in posTileBehaviourDict.Values)
        {
            if (tileBehaviour.GetPlacedAdditionalType() == objType)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Lowers the x threshold from the start value while it stays above -0.145, and for each x
    /// lowers y while it stays above -0.829, both in 0.05 steps. The first empty tile whose
    /// viewport point is at or beyond both thresholds is returned. With the defaults, the first
    /// pass accepts an empty tile at viewport x &gt;= 0.1 and y &gt;= 0.2. If no tile ever
    /// qualifies, the result is (-1,-1).
    /// </summary>
    public Position GetNextAvailableVisibleTilePos()
    {
        for (float x = tileToViewportLeftBotPos.x; x > -0.145; x -= 0.05f)
        {
            for (float y = tileToViewportLeftBotPos.y; y > -0.829; y -= 0.05f)
            {
                foreach (KeyValuePair<Position, CSTileBehaviour> pair in posTileBehaviourDict)
                {
                    // Among tiles meeting the same thresholds, the dictionary's enumeration order
                    // decides which one is returned.
                    Vector3 tileViewPortPoint = mapCamera.WorldToViewportPoint(pair.Value.transform.position);
                    print("tileViewPortPoint: " + tileViewPortPoint.x + ", " + tileViewPortPoint.y);
                    if (tileViewPortPoint.x >= x && tileViewPortPoint.y >= y
                        && pair.Value.GetPlacedAdditionalType() == Type.None)
                    {
                        return pair.Key;
                    }
                }
            }
        }
        return new Position(-1, -1);
    }

    public bool GetIsAdditionalObjectSelected()
    {
        return selectedAdditionalObj != null;
    }

    /// <summary>
    /// Turns the grid into map data. Only the first start and end found are used; missing ones fall
    /// back to the static generation bounds, with the start facing Up. Crystal tiles get a Normal
    /// tile type plus a GoodCrystal collectable, and both counts are returned through the out
    /// parameters.
    /// </summary>
    public static LCMapDataInfo GenerateMapDataInfo(Dictionary<Position, CSTileBehaviour> tileTypeDict, out int obstacleCount, out int goodCrystalCount)
    {
        Position startPos = tileGenerateStartPos;
        Position endPos = tileGenerateEndPos;
        GameMapGeneralInfo.Direction startDirection = GameMapGeneralInfo.Direction.Up;
        bool isStartDataSet = false;
        bool isEndDataSet = false;
        obstacleCount = 0;
        goodCrystalCount = 0;
        Dictionary<Position, GameMapGeneralInfo.TileTypeV2> tileTypes = new Dictionary<Position, GameMapGeneralInfo.TileTypeV2>();
        Dictionary<Position, GameMapGeneralInfo.CollectableType> collectables = new Dictionary<Position, GameMapGeneralInfo.CollectableType>();
        foreach (KeyValuePair<Position, CSTileBehaviour> pair in tileTypeDict)
        {
            if (pair.Value.GetPlacedAdditionalType() == Type.StartPoint)
            {
                if (!isStartDataSet)
                {
                    startPos = new Position(pair.Key.x, pair.Key.y);
                    // The start tile is recorded as Normal, while the end tile is only stored as
                    // endPos and gets no tile type entry.
                    tileTypes.Add(startPos, GameMapGeneralInfo.TileTypeV2.Normal);
                    // The cast requires the start object to be a CSStartPointBehaviour, otherwise
                    // it throws InvalidCastException.
                    startDirection = ((CSStartPointBehaviour)pair.Value.GetPlacedAdditionalObject()).GetDirection();
                    isStartDataSet = true;
                }
            }
            else if (pair.Value.GetPlacedAdditionalType() == Type.EndPoint)
            {
                if (!isEndDataSet)
                {
                    endPos = new Position(pair.Key.x, pair.Key.y);
                    isEndDataSet = true;
                }
            }
            else if (pair.Value.GetPlacedAdditionalType() == Type.Obstacle)
            {
                tileTypes.Add(new Position(pair.Key.x, pair.Key.y), GameMapGeneralInfo.TileTypeV2.Obstacle);
                obstacleCount++;
            }
            else if (pair.Value.GetPlacedAdditionalType() == Type.None)
            {
                tileTypes.Add(new Position(pair.Key.x, pair.Key.y), GameMapGeneralInfo.TileTypeV2.Normal);
            }
            else if (pair.Value.GetPlacedAdditionalType() == Type.Crystal)
            {
                collectables.Add(new Position(pair.Key.x, pair.Key.y), GameMapGeneralInfo.CollectableType.GoodCrystal);
                goodCrystalCount++;
                tileTypes.Add(new Position(pair.Key.x, pair.Key.y), GameMapGeneralInfo.TileTypeV2.Normal);
            }
        }

        List<LCMapDataInfo.MapInfoPlayer> mapInfoPlayers = new List<LCMapDataInfo.MapInfoPlayer>();
        // One player entry combines the start position, its direction and the end position.
        mapInfoPlayers.Add(new LCMapDataInfo.MapInfoPlayer(
            new GameMapGeneralInfo.PlayerPositionAndDirection(startPos, startDirection), endPos, 1));

        return new LCMapDataInfo(tileTypes, mapInfoPlayers,
            null, null, collectables, null, -1, null, false, goodCrystalCount, string.Empty);
    }

    /// <summary>
    /// The verify button appears only when nothing is being relocated and both a start and an end
    /// exist.
    /// </summary>
    private void CheckAndSetConfirmBtnDisplayStatus()
    {
        uiManager.SetVerifyQuestionBtnObjActive(selectedAdditionalObj == null
            && GetIsEndPointAdded() && GetIsStartPointAdded());
    }

    private void CheckAndUpdateAdditionalBtnStatus()
    {
        foreach(TypeButtonPair typeButtonPair in typeAdditionalBtnPairList)
        {
            typeButtonPair.button.CheckRemainingCountAndUpdateStatus();
        }
    }

    /// <summary>
    /// Also searches the scene for an alert popup on every call, which happens once per Update.
    /// </summary>
    private bool GetIsAnyOverlayActive()
    {
        return uiManager.validatingSetupOverlayObj.activeSelf || uiManager.buildYourMissionOverlayObj.activeSelf
            || uiManager.invalidSetupOverlayObj.activeSelf || scnManager.creatorInfoInputPanel.gameObject.activeSelf
            || uiManager.missionCreateSuccessOverlayObj.activeSelf || scnManager.questionDetailPanel.gameObject.activeSelf
            || FindObjectOfType<LCGeneralAlertPopupViewController>() != null;
    }

    /// <summary>
    /// Switches every create button in typeAdditionalBtnPairList on or off together.
    /// </summary>
    public void SetAllCreateAdditionalObjBtnsActive(bool isActive)
    {
        foreach (TypeButtonPair typeButtonPair in typeAdditionalBtnPairList)
        {
            typeButtonPair.button.SetBtnActive(isActive);
        }
    }

    public void OnResetCamPosBtnClick()
    {
        // Zero x lies inside the pan limits, but zero z is below the 0.5 minimum, so from here a
        // pan only accepts moves that raise z.
        mapCamMovementParent.localPosition = Vector3.zero;
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    /// <summary>
    /// Runs on a thread-pool thread. It reads start with direction, end, crystals and obstacles
    /// from the grid; if several starts or ends exist, the last one enumerated wins. With no end,
    /// (-1,-1) is passed, and with no start, the default PlayerPositionAndDirection.
    /// </summary>
    private void GetCreativeSpaceMapSuggestedSolution(object tileBehaviourDictObj)
    {
        Dictionary<Position, CSTileBehaviour> tileBehaviourDict = (Dictionary<Position, CSTileBehaviour>)tileBehaviourDictObj;
        GameMapGeneralInfo.PlayerPositionAndDirection startPos = new GameMapGeneralInfo.PlayerPositionAndDirection();
        Position endPos = new Position(-1, -1);
        List<Position> crystalPositions = new List<Position>();
        List<Position> obstaclePositions = new List<Position>();
        foreach (var item in tileBehaviourDict)
        {
            switch (item.Value.GetPlacedAdditionalType())
            {
                case Type.StartPoint:
                    CSStartPointBehaviour sPointBehaviour = (CSStartPointBehaviour)item.Value.GetPlacedAdditionalObject();
                    startPos = new GameMapGeneralInfo.PlayerPositionAndDirection(item.Key, sPointBehaviour.GetDirection());
                    break;

                case Type.EndPoint:
                    endPos = item.Key;
                    break;

                case Type.Crystal:
                    crystalPositions.Add(item.Key);
                    break;

                case Type.Obstacle:
                    obstaclePositions.Add(item.Key);
                    break;

                default:
                    break;
            }
        }

        // Every generated tile position goes in as walkable ground, with obstacles and crystals
        // passed as separate lists.
        validationSolnSet = SolutionSet.FindSuggestedSolnForCreativeSpace(tileBehaviourDict.Keys.ToList(), startPos.position,  
            endPos, startPos.direction, obstaclePositions, crystalPositions);
        // Set only after validationSolnSet is assigned, because Update reads the result as soon as
        // it sees this flag.
        isFinishedMapValidation = true;
    }
}
