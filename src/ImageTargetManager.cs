/*
 * Turns camera sightings of marker cards into confirmed board cells and facing directions while
 * scanning is on. Tracker handlers report screen positions through UpdateTrackerPosition during
 * Update. LateUpdate then maps each report through a perspective transform built from the four
 * projected board corners, counts matching readings per cell, and after enough steady readings
 * hands the card to the current core game manager. It also spawns an indicator and raises the
 * scanned count. The report list is cleared every LateUpdate, so only the current frame's reports
 * are ever used. Init must run first, since it picks the core manager that supplies corners, grid
 * counts and gap settings.
 */
using UnityEngine;
using Vuforia;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using System.Collections;

public class ImageTargetManager : MonoBehaviour
{
    

    /// <summary>
    /// Chosen in SetCoreGameManagerBase; it supplies board corners, grid counts and gap settings,
    /// and it receives every confirmed card.
    /// </summary>
    private ARBoardCoreGameManagerBase currentCoreGameManagerBase;
    

    /// <summary>
    /// Set by Init; it decides which manager type the start/goal duplicate check casts to.
    /// </summary>
    private ARBoardVariable.BoardMode currentBoardMode;

    /// <summary>
    /// One card sighting for a single frame; a new instance is created per report and dropped when
    /// LateUpdate clears the list.
    /// </summary>
    [Serializable]
    public class Tracker
    {
        public int trackerId;
        public Vector3 screenPos;
        public GameMapGeneralInfo.Direction direction;
        public int gridIndex;
        public ARBoardVariable.TrackerType trackerType;
        /// <summary>
        /// Base constructor; the overloads chain to it and then set gridIndex and/or trackerType,
        /// which otherwise keep their default of zero.
        /// </summary>
        public Tracker(int trackerId, Vector3 screenPos, GameMapGeneralInfo.Direction direction)
        {
            this.trackerId = trackerId;
            this.screenPos = screenPos;
            this.direction = direction;
        }
        public Tracker(int trackerId, Vector3 screenPos, GameMapGeneralInfo.Direction direction, int gridindex)
            : this(trackerId, screenPos, direction)
        {
            this.gridIndex = gridindex;
        }

        public Tracker(int trackerId, Vector3 screenPos, GameMapGeneralInfo.Direction direction, ARBoardVariable.TrackerType trackerType)
            : this(trackerId, screenPos, direction)
        {
            this.trackerType = trackerType;
        }

        public Tracker(int trackerId, Vector3 screenPos, GameMapGeneralInfo.Direction direction, int gridindex, ARBoardVariable.TrackerType trackerType)
            : this(trackerId, screenPos, direction)
        {
            this.gridIndex = gridindex;
            this.trackerType = trackerType;
        }

        public void UpdateTracker(Vector3 screenPos, GameMapGeneralInfo.Direction direction)
        {
            this.screenPos = screenPos;
            this.direction = direction;
        }
    }

    /// <summary>
    /// Static so tracker handlers can set it without a reference; while it is false,
    /// GetTransformMatrix returns the zero matrix and no card is mapped.
    /// </summary>
    public static bool IsBoardTrackerFound = false;
    public static event Action BoardTrackerFoundEvent;
    public static event Action PlacedTrackerFoundEvent;

    /// <summary>
    /// Set in Awake, so other scripts should read it from Start onward, as
    /// ObstacleTrackableEventHandler does.
    /// </summary>
    public static ImageTargetManager instance;

    private void Awake()
    {
        instance = this;
    }

    

    public GridText gridText;
    private bool debugIsScanning;
    /// <summary>
    /// Read by tracker handlers to decide whether to report; it changes only through Scan.
    /// </summary>
    public static bool IsScanning
    {
        get;
        private set;
    }
    private int trackerNoScanned;

    public int[] virtualButtonIndex;

    public Text scanButton;
    public Text scannedNo;

    /// <summary>
    /// Reports gathered during this frame's Update calls; consumed and cleared in LateUpdate.
    /// </summary>
    List<Tracker> trackerListToConvert = new List<Tracker>();

    /// <summary>
    /// Cells whose card is already confirmed; further reports on them are skipped until Reset
    /// clears the list.
    /// </summary>
    List<Position> confirmedTrackerPositionList = new List<Position>();

    public Camera vuforiaARCamera;

    private void Start()
    {
        IsScanning = false;
        trackerNoScanned = 0;

        UpdateTrackerScannedText();
        BoardTrackerFoundEvent += OnBoardTrackerFound;
    }

    

    private void Update()
    {
        if (currentCoreGameManagerBase != null && currentCoreGameManagerBase.boardTrackerTransform != null)
        {
            // Zeroes the board transform's local rotation every frame, so it always takes its
            // parent's orientation.
            currentCoreGameManagerBase.boardTrackerTransform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        

        debugIsScanning = IsScanning;
    }

    private void LateUpdate()
    {
        if (IsScanning)
        {
            // LateUpdate runs after every Update, so all of this frame's reports are in the list
            // before mapping starts.
            SetTrackerToGrid();
        }

        // Cleared even when not scanning, so reports never pile up across frames.
        trackerListToConvert.Clear();
    }

    private void OnDestroy()
    {
        BoardTrackerFoundEvent -= OnBoardTrackerFound;
    }

    private void OnApplicationQuit()
    {
        // Leaves the camera object active and its Vuforia component enabled on exit.
        vuforiaARCamera.gameObject.SetActive(true);
        EnableVuforiaARCamera();
    }
    

    public ARBoardCoreGameManagerBase GetCoreGameManagerBase()
    {
        return currentCoreGameManagerBase;
    }

    

    public void Init(ARBoardVariable.BoardMode boardMode)
    {
        // Order matters: the manager must be chosen before its text and flow are set up and before
        // PrepareToCalculateGrid reads its grid size and gap markers. Only SpaceWalk, SpeedMatch
        // and ThunderGo are mapped; any other mode keeps the previous manager.
        currentBoardMode = boardMode;
        trackerListToConvert.Clear();
        SetCoreGameManagerBase(currentBoardMode);
        currentCoreGameManagerBase.InitAllText();
        currentCoreGameManagerBase.InitGameFlow();
        
        PrepareToCalculateGrid();
        

        if (!Vuforia.VuforiaRuntime.Instance.HasInitialized)
        {
            Vuforia.VuforiaRuntime.Instance.InitVuforia();
        }
        
        EnableVuforiaARCamera();
        // The world center is set in a coroutine because it needs Vuforia to be initialized, which
        // may not have happened by the end of this call.
        StartCoroutine(SetWorldCenterCoroutine(boardMode));
    }
    

    IEnumerator SetWorldCenterCoroutine(ARBoardVariable.BoardMode boardMode)
    {
        // Polls once per frame until the runtime reports it is initialized, then waits one more
        // frame before using the AR controller.
        while(!Vuforia.VuforiaRuntime.Instance.HasInitialized)
        {
            print("HasInited: " + Vuforia.VuforiaRuntime.Instance.HasInitialized);
            yield return null;
        }
        yield return null;
        
        
        
        
        // In SPECIFIC_TARGET mode, Vuforia keeps the board trackable fixed as the world origin and
        // moves the camera instead.
        Vuforia.VuforiaARController.Instance.SetWorldCenterMode(Vuforia.VuforiaARController.WorldCenterMode.SPECIFIC_TARGET);
        Vuforia.VuforiaARController.Instance.SetWorldCenter(currentCoreGameManagerBase.boardTrackerTransform.GetComponent<Vuforia.TrackableBehaviour>());
        print("Set " + currentCoreGameManagerBase.boardTrackerTransform.GetComponent<Vuforia.TrackableBehaviour>().TrackableName + " as world center");
    }

    private void SetCoreGameManagerBase(ARBoardVariable.BoardMode boardMode)
    {
        if (boardMode == ARBoardVariable.BoardMode.SpaceWalk)
        {
            currentCoreGameManagerBase = SpaceWalkCoreGameManager.instance;
        }
        else if(boardMode == ARBoardVariable.BoardMode.SpeedMatch)
        {       
            currentCoreGameManagerBase = SpeedMatchCoreGameManager.instance;
        }else if(boardMode == ARBoardVariable.BoardMode.ThunderGo)
        {
            currentCoreGameManagerBase = ThunderGoCoreGameManager.instance;
        }
    }


    /// <summary>
    /// Called by tracker handlers, normally every frame a card is seen; no grid index is set here,
    /// because cells are worked out in LateUpdate.
    /// </summary>
    public void UpdateTrackerPosition(int trackerId, ARBoardVariable.TrackerType trackerType, Vector3 screenPosition, GameMapGeneralInfo.Direction direction)
    {
        Tracker newTracker = new Tracker(trackerId, screenPosition, direction, trackerType);
        trackerListToConvert.Add(newTracker);
    }

    /// <summary>
    /// Removes only the first report with that id. Since the list is cleared every LateUpdate, this
    /// affects only reports from the current frame.
    /// </summary>
    public void RemoveTrackerFromList(int trackerId)
    {
        for (int i = 0; i < trackerListToConvert.Count; i++)
        {
            if (trackerListToConvert[i].trackerId == trackerId)
            {
                trackerListToConvert.RemoveAt(i);
                return;
            }
        }
    }

    public void OnStartButtonClick()
    {
        Scan(!IsScanning);
    }

    public void Scan(bool isScan = true)
    {
        IsScanning = isScan;
        if (IsScanning)
        {
            scanButton.text = "Stop Scanning";
        }
        else
        {
            scanButton.text = "Start Scanning";
        }
    }

    public void OnResetButtonClick()
    {
        Reset();
    }

    /// <summary>
    /// Clears confirmed cells, the grid text, the count and the per-cell reading counters, so every
    /// card must be confirmed again from scratch. Virtual buttons are reset only in SpeedMatch, and
    /// only while scanning is off.
    /// </summary>
    public void Reset()
    {
        ResetBoard();
        if(!IsScanning && ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpeedMatch)
        {
            VirtualButtonController.instance.ResetVirtualButton();
        }
        ResetAccuracyCheck();
    }

    private void ResetBoard()
    {
        Dictionary<int, GridText.GridTextInfo> allGridTrackerIdDict = new Dictionary<int, GridText.GridTextInfo>();

        confirmedTrackerPositionList.Clear();

        // An empty dictionary clears the text of every cell.
        gridText.SetText(allGridTrackerIdDict);
        trackerNoScanned = 0;

        trackerListToConvert.Clear();
        UpdateTrackerScannedText();
    }

    private void SetTrackerToGrid()
    {
        // Builds a fresh screen-to-board matrix once per frame. Each report is then mapped to a
        // cell (skipped if it is off the board or no board is found), skipped if that cell is
        // already confirmed, and counted. A card is committed only once its cell has seen the same
        // direction enough times.
        SetTransformMatrix();

        Dictionary<int, GridText.GridTextInfo> gridTrackerIdDict = new Dictionary<int, GridText.GridTextInfo>();
        foreach (var tracker in trackerListToConvert)
        {
            Position positionOnBoard = GetPositionOnBoard(tracker.screenPos);
            if (positionOnBoard == null)
            {
                continue;
            }
            GameMapGeneralInfo.Direction direction = tracker.direction;

            // Each lookup uses a newly built Position, so a match depends on how Position compares
            // for equality.
            if (confirmedTrackerPositionList.Contains(positionOnBoard))
            {
                continue;
            }

            #region Accuracy
            // Called before the start/goal checks, so a cell's counter keeps growing even when its
            // card is then refused. Once the counter reaches the threshold, every further matching
            // reading returns true.
            bool isDirectionValid = VerifyAccuracy(positionOnBoard, direction);
            if (isDirectionValid)
            {
                if (currentBoardMode == ARBoardVariable.BoardMode.SpaceWalk)
                {
                    // In SpaceWalk and ThunderGo only one starting card and one goal card may be
                    // stored. A refused card is skipped, and the remaining reports in this frame
                    // are still processed.
                    if (tracker.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting && ((SpaceWalkCoreGameManager)currentCoreGameManagerBase).GetIfStoredTrackerByType(ARBoardVariable.TrackerType.SpaceWalk_Starting))
                    {
                        print("already exist starting point");
                        continue;
                    }
                    else if (tracker.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal && ((SpaceWalkCoreGameManager)currentCoreGameManagerBase).GetIfStoredTrackerByType(ARBoardVariable.TrackerType.SpaceWalk_Goal))
                    {
                        print("already exist goal point");
                        continue;
                    }
                }else if(currentBoardMode == ARBoardVariable.BoardMode.ThunderGo)
                {
                    if (tracker.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting && ((ThunderGoCoreGameManager)currentCoreGameManagerBase).GetIfStoredTrackerByType(ARBoardVariable.TrackerType.SpaceWalk_Starting))
                    {
                        print("already exist starting point");
                        continue;
                    }
                    else if (tracker.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal && ((ThunderGoCoreGameManager)currentCoreGameManagerBase).GetIfStoredTrackerByType(ARBoardVariable.TrackerType.SpaceWalk_Goal))
                    {
                        print("already exist goal point");
                        continue;
                    }
                }
                GameMapGeneralInfo.PlayerPositionAndDirection positionAndDirection = new GameMapGeneralInfo.PlayerPositionAndDirection(positionOnBoard, direction);
                ConfirmTrackerComponent(tracker, positionAndDirection);
                // The indicator depends on the mode held by ARBoardGameManager. SpeedMatch looks
                // up the model by tracker id, so its ids must be keys of that dictionary.
                if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpaceWalk)
                {
                    ARBoardGameVFXManager.instance.SpawnIndicator(positionAndDirection, tracker.trackerType, false);
                }else if(ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpeedMatch) {

                    ARBoardGameVFXManager.instance.SpawnIndicator(positionAndDirection, ARBoardVariable.GAME2_VUMARKID_TO_MODELTYPE_DICT[tracker.trackerId]);
                }else if(ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.ThunderGo)
                {
                    ARBoardGameVFXManager.instance.SpawnIndicator(positionAndDirection, tracker.trackerType, false);
                }

                GetComponent<AudioSource>().Play();
                trackerNoScanned++;

                // Fired once per newly confirmed card, after the core manager has stored it.
                if(PlacedTrackerFoundEvent != null)
                {
                    PlacedTrackerFoundEvent();
                }
                UpdateTrackerScannedText();
            }
            #endregion
        }
    }




    private void ConfirmTrackerComponent(Tracker tracker, GameMapGeneralInfo.PlayerPositionAndDirection position)
    {
        // The cell is recorded before the card is handed to the core manager, so a second card on
        // the same cell is refused.
        if (confirmedTrackerPositionList.Contains(position.position))
        {
            Debug.LogWarning("Already confirmed tracker component on position (" + position.position.x + ", " + position.position.y + "). Do not add again.");
            return;
        }
        confirmedTrackerPositionList.Add(position.position);
        currentCoreGameManagerBase.AddTrackerComponent(tracker.trackerType, position, tracker.trackerId);
    }

    private void SetTransformMatrix()
    {
        transformMatrix = GetTransformMatrix();
    }

    /// <summary>
    /// Zero means there is no usable board this frame; GetPositionOnBoard treats it as the signal
    /// to return null.
    /// </summary>
    Matrix4x4 transformMatrix = Matrix4x4.zero;

    /// <summary>
    /// Screen point to unit square through the perspective matrix, then to a cell index. Returns
    /// null when the board is not found or, for an axis without a gap, when the point lies outside
    /// the board.
    /// </summary>
    private Position GetPositionOnBoard(Vector3 screenPos)
    {
        if (transformMatrix == Matrix4x4.zero)
        {
            return null;
        }
        Vector2 coordinateInUnitSquare = TransformPointIntoUnitSquare(screenPos, transformMatrix);

        return GetPositionFromUnitSquare(coordinateInUnitSquare);
    }

    private void UpdateTrackerScannedText()
    {
        // Pads to two digits; for example, 7 shows as "Scanned Tracker: 07".
        scannedNo.text = string.Format("Scanned Tracker: {0}", trackerNoScanned.ToString("00"));
    }

    private float widthIntervalInUnitSquare;
    private float heightIntervalInUnitSquare;
    private float widthGapRatio;
    private float heightGapRatio;

    private void PrepareToCalculateGrid()
    {
        // Splits the unit square into equal cell widths after the gap is removed. Example: gap
        // markers 0.1 of the board width apart and 8 cells across give widthGapRatio 0.1 and an
        // interval of 0.9 / 8 = 0.1125. heightGapRatio stays 0 here.
        widthGapRatio = 0;
        heightGapRatio = 0;
        if (currentCoreGameManagerBase.GetHaveWidthGap() && currentCoreGameManagerBase.boardGapMarker_Right != null && currentCoreGameManagerBase.boardGapMarker_Left != null)
        {
            // The ratio compares only the x coordinates of the world positions.
            widthGapRatio = Mathf.Abs(currentCoreGameManagerBase.boardGapMarker_Right.position.x - currentCoreGameManagerBase.boardGapMarker_Left.position.x) / Mathf.Abs(currentCoreGameManagerBase.boardCorner_LowerRight.position.x - currentCoreGameManagerBase.boardCorner_LowerLeft.position.x);
        }
        float length = 1 - widthGapRatio;
        float height = 1 - heightGapRatio;

        widthIntervalInUnitSquare = length / currentCoreGameManagerBase.GetNoOfGridInWidth();
        heightIntervalInUnitSquare = height / currentCoreGameManagerBase.GetNoOfGridInHeight();
    }


    /// <summary>
    /// 2x2 determinant of rows (a11, a12) and (a21, a22), used to solve for the perspective terms
    /// by Cramer's rule.
    /// </summary>
    private float Determinant(float a11, float a12, float a21, float a22)
    {
        return (a11 * a22) - (a12 * a21);
    }

    /// <summary>
    /// Builds the projective map that takes the unit square onto the board as seen on screen: (0,0)
    /// goes to the lower-left corner, (1,0) to lower-right, (1,1) to upper-right and (0,1) to
    /// upper-left. It returns the inverse, so screen points map back into the square.
    /// </summary>
    private Matrix4x4 GetTransformMatrix()
    {
        if (!IsBoardTrackerFound)
        {
            return Matrix4x4.zero;
        }

        // Corners are projected with Camera.main, so that must be the camera viewing the board.
        Vector2 orientedLowerLeftDot = Camera.main.WorldToScreenPoint(currentCoreGameManagerBase.boardCorner_LowerLeft.position);
        Vector2 orientedLowerRightDot = Camera.main.WorldToScreenPoint(currentCoreGameManagerBase.boardCorner_LowerRight.position);
        Vector2 orientedUpperRightDot = Camera.main.WorldToScreenPoint(currentCoreGameManagerBase.boardCorner_UpperRight.position);
        Vector2 orientedUpperLeftDot = Camera.main.WorldToScreenPoint(currentCoreGameManagerBase.boardCorner_UpperLeft.position);
        float lowerLeftDotX = orientedLowerLeftDot.x;
        float lowerLeftDotY = orientedLowerLeftDot.y;
        float lowerRightDotX = orientedLowerRightDot.x;
        float lowerRightDotY = orientedLowerRightDot.y;
        float upperRightDotX = orientedUpperRightDot.x;
        float upperRightDotY = orientedUpperRightDot.y;
        float upperLeftDotX = orientedUpperLeftDot.x;
        float upperLeftDotY = orientedUpperLeftDot.y;

        // dx3, dx4 and their y forms are edges measured from the upper-right corner. dx5 and dy5
        // measure how far the projected board is from a parallelogram.
        float dx3 = lowerRightDotX - upperRightDotX;
        float dx4 = upperLeftDotX - upperRightDotX;
        float dx5 = lowerLeftDotX - lowerRightDotX + upperRightDotX - upperLeftDotX;

        float dy3 = lowerRightDotY - upperRightDotY;
        float dy4 = upperLeftDotY - upperRightDotY;
        float dy5 = lowerLeftDotY - lowerRightDotY + upperRightDotY - upperLeftDotY;

        float a03;
        float a04;
        float a05;
        float a13;
        float a14;
        float a15;
        float a23;
        float a24;
        float a25;
        float temp = 1;



        // check if unit square
        if (Mathf.Approximately(dx5, 0) && Mathf.Approximately(dy5, 0))
        {
            // Parallelogram case: there are no perspective terms, so the map is affine.
            a03 = a04 = 0;
        }
        else
        {
            // Solves the two perspective terms a03 and a04 by Cramer's rule; det is zero when
            // those two edges are parallel on screen.
            float det = Determinant(dx3, dx4, dy3, dy4);

            a03 = Determinant(dx5, dx4, dy5, dy4) / det;
            a04 = Determinant(dx3, dx5, dy3, dy5) / det;
        }

        // The remaining terms follow from sending (1,0) to the lower-right corner and (0,1) to the
        // upper-left corner; a15 and a25 place (0,0) at the lower-left.
        a13 = lowerRightDotX - lowerLeftDotX + a03 * lowerRightDotX;
        a14 = upperLeftDotX - lowerLeftDotX + a04 * upperLeftDotX;
        a15 = lowerLeftDotX;

        a23 = lowerRightDotY - lowerLeftDotY + a03 * lowerRightDotY;
        a24 = upperLeftDotY - lowerLeftDotY + a04 * upperLeftDotY;
        a25 = lowerLeftDotY;

        // Unity's Matrix4x4 constructor takes columns, so row 0 is (a13, a14, a15), row 1 is (a23,
        // a24, a25) and row 2 is (a03, a04, 1). The 3x3 homography sits in the upper-left block,
        // with an identity fourth row and column, so the 4x4 inverse holds the 3x3 inverse in that
        // same block.
        Vector4 m1 = new Vector4(a13, a23, a03, 0);
        Vector4 m2 = new Vector4(a14, a24, a04, 0);
        Vector4 m3 = new Vector4(a15, a25, temp, 0);
        Vector4 m5 = new Vector4(0, 0, 0, 1);

        Matrix4x4 tr2sq = new Matrix4x4(m1, m2, m3, m5);

        return tr2sq.inverse;
    }
    private Vector2 TransformPointIntoUnitSquare(Vector2 point, Matrix4x4 transformMatrix)
    {
        Vector3 v3_pt = new Vector3(point.x, point.y, 1);

        // Applies the upper 3x3 block to (x, y, 1) and divides by the homogeneous term; for an
        // affine board, zh stays 1.
        float xh = transformMatrix.m00 * point.x + transformMatrix.m01 * point.y + transformMatrix.m02;
        float yh = transformMatrix.m10 * point.x + transformMatrix.m11 * point.y + transformMatrix.m12;
        float zh = transformMatrix.m20 * point.x + transformMatrix.m21 * point.y + transformMatrix.m22;
        xh = xh / zh;
        yh = yh / zh;

        return new Vector2(xh, yh);
    }
    /// <summary>
    /// Converts unit-square coordinates to cell indices by dividing by the cell interval and
    /// flooring the result.
    /// </summary>
    private Position GetPositionFromUnitSquare(Vector2 coordinatesInUnitSquare)
    {
        float y;
        float x;

        // With a width gap, the half-width border decides the side. Left values are clamped into
        // the left half; right values are shifted past the gap and clamped into the right half, so
        // points in the gap or off the board snap to a cell of that half. Example with 8 cells,
        // gap 0.1 and interval 0.1125: x 0.2 gives 1.78 and cell 1, and x 0.7 gives (0.7 - 0.1) /
        // 0.1125 = 5.33 and cell 5.
        if (currentCoreGameManagerBase.GetHaveWidthGap())
        {
            if (coordinatesInUnitSquare.x < currentCoreGameManagerBase.GetDetermineHalfWidthBorder())
            {
                x = coordinatesInUnitSquare.x / widthIntervalInUnitSquare;

                x = Mathf.Clamp(x, 0, currentCoreGameManagerBase.GetNoOfGridInWidth() / 2 - 1);
            }
            else
            {
                x = (coordinatesInUnitSquare.x - widthGapRatio) / widthIntervalInUnitSquare;
                x = Mathf.Clamp(x, currentCoreGameManagerBase.GetNoOfGridInWidth() / 2, currentCoreGameManagerBase.GetNoOfGridInWidth() - 1);
            }
        }
        else
        {
            // Without a gap, values outside [0, count] return null, while exactly count (the far
            // edge) clamps into the last cell. Example with 8 cells and interval 0.125: x 0.3
            // gives 2.4 and cell 2, x 1.0 gives 8 and cell 7, and x 1.01 gives null.
            x = coordinatesInUnitSquare.x / widthIntervalInUnitSquare;
            if(x <0 || x > currentCoreGameManagerBase.GetNoOfGridInWidth())
            {
                return null;
            }
            else
            {
                x = Mathf.Clamp(x, 0, currentCoreGameManagerBase.GetNoOfGridInWidth()-1);
            }
        }

        // Rows follow the same rules. heightGapRatio is 0, as set in PrepareToCalculateGrid, so
        // the upper half is not shifted.
        if (currentCoreGameManagerBase.GetHaveHeightGap())
        {
            if (coordinatesInUnitSquare.y < currentCoreGameManagerBase.GetDetermineHalfHeightBorder())
            {
                y = coordinatesInUnitSquare.y / heightIntervalInUnitSquare;
                y = Mathf.Clamp(y, 0, currentCoreGameManagerBase.GetNoOfGridInHeight() / 2 - 1);
            }
            else
            {
                y = (coordinatesInUnitSquare.y - heightGapRatio) / heightIntervalInUnitSquare;
                y = Mathf.Clamp(y, currentCoreGameManagerBase.GetNoOfGridInHeight() / 2, currentCoreGameManagerBase.GetNoOfGridInHeight() - 1);
            }
        }
        else
        {
            y = coordinatesInUnitSquare.y / heightIntervalInUnitSquare;
            if (y < 0 || y > currentCoreGameManagerBase.GetNoOfGridInHeight())
            {
                return null;
            }
            else
            {
                y = Mathf.Clamp(y, 0, currentCoreGameManagerBase.GetNoOfGridInHeight() -1);
            }
        }

        return new Position(Mathf.FloorToInt(x),Mathf.FloorToInt(y));
    }

    public static void SetBoardTrackerFound(ARBoardVariable.BoardMode boardMode,bool isFound)
    {
        // Acts only on a change of state and only for the active game mode, so a board target of
        // another mode cannot flip the flag. The event fires on both found and lost.
        if (IsBoardTrackerFound != isFound && ARBoardGameManager.instance.GetCurrentGameMode() == boardMode)
        {
            print("Trigger BoardTrackerFoundEvent :: boardMode: " + boardMode);
            IsBoardTrackerFound = isFound;


            if (BoardTrackerFoundEvent != null)
            {
                BoardTrackerFoundEvent();
            }

            
        }
    }

    private void OnBoardTrackerFound()
    {
        
    }


    public GameMapGeneralInfo.Direction GetFacingDirectionFromBoard(Vector3 worldDirectionVector)
    {
        // Projects the direction onto the board plane, measures its signed angle from the
        // lower-left corner's forward axis around world up, and sorts it into quarters. Example:
        // 100 degrees (turned toward the right) gives Right and -170 gives Down; exactly 45 falls
        // into Right and exactly -45 into Up.
        Vector3 projectedWorldDirection = Vector3.ProjectOnPlane(worldDirectionVector, currentCoreGameManagerBase.boardCorner_LowerLeft.up);
        float result = Vector3.SignedAngle(currentCoreGameManagerBase.boardCorner_LowerLeft.forward, projectedWorldDirection, Vector3.up);

        GameMapGeneralInfo.Direction direction = GameMapGeneralInfo.Direction.Up;

        if (result >= -45 && result < 0 || result >= 0 && result < 45)
        {
            direction = GameMapGeneralInfo.Direction.Up;
        }
        else if (result >= 45 && result < 135)
        {
            direction = GameMapGeneralInfo.Direction.Right;
        }
        else if (result >= 135 && result <= 180 || result >= -180 && result < -135)
        {
            direction = GameMapGeneralInfo.Direction.Down;
        }
        else if (result >= -135 && result < -45)
        {
            direction = GameMapGeneralInfo.Direction.Left;
        }

        return direction;
    }


    public Vector3 GetDirectionVector(GameMapGeneralInfo.Direction direction)
    {
        Vector3 facingDirection;

        // Reverses the quarters above as local axes; unlisted values fall back to forward.
        switch (direction)
        {
            default:
            case GameMapGeneralInfo.Direction.Up:
                facingDirection = Vector3.forward;
                break;
            case GameMapGeneralInfo.Direction.Right:
                facingDirection = Vector3.right;
                break;
            case GameMapGeneralInfo.Direction.Down:
                facingDirection = Vector3.back;
                break;
            case GameMapGeneralInfo.Direction.Left:
                facingDirection = Vector3.left;
                break;
        }

        return facingDirection;
    }

    

    /// <summary>
    /// Placeholder with id -1, the same id that obstacle cards report.
    /// </summary>
    public Tracker defaultTracker = new Tracker(-1, Vector3.zero, GameMapGeneralInfo.Direction.Up);


    public void EnableVuforiaARCamera()
    {
        vuforiaARCamera.GetComponent<VuforiaBehaviour>().enabled = true;
    }

    public void DisableVuforiaARCamera()
    {
        // Also disables the current manager's board tracker, so that manager must already be set.
        vuforiaARCamera.GetComponent<VuforiaBehaviour>().enabled = false;
        currentCoreGameManagerBase.boardTracker.enabled = false;
    }

    #region Accuracy Check

    /// <summary>
    /// Per-cell reading counters; they are kept until Reset, including for cells that are already
    /// confirmed.
    /// </summary>
    Dictionary<Position, AccuracyCheckInfo> accuracyCheckDict = new Dictionary<Position, AccuracyCheckInfo>();

    /// <summary>
    /// Counts readings of one direction on a single cell.
    /// </summary>
    private class AccuracyCheckInfo
    {
        public GameMapGeneralInfo.PlayerPositionAndDirection posiiton;
        public GameMapGeneralInfo.Direction direction;
        public int currentCounter;

        public AccuracyCheckInfo(GameMapGeneralInfo.Direction direction)
        {
            ResetAllInfo(direction);
        }

        public bool VerifyAccuracy(GameMapGeneralInfo.Direction newDirection)
        {
            // The same direction raises the counter and returns true from 15 on; a different
            // direction restarts at 1 with the new direction. The reading that creates the entry
            // counts as 1, so a card needs 15 same-direction readings with no change of direction,
            // at most one per scanning frame.
            if (direction == newDirection)
            {
                currentCounter++;
                if (currentCounter >= 15)
                {
                    return true;
                }
            }
            else
            {
                ResetAllInfo(newDirection);
            }
            return false;
        }

        private void ResetAllInfo(GameMapGeneralInfo.Direction resetDirection)
        {
            direction = resetDirection;
            ResetCurrentCounter();
        }

        private void ResetCurrentCounter()
        {
            currentCounter = 1;
        }
    }



    private void ResetAccuracyCheck()
    {
        accuracyCheckDict.Clear();
    }

    private bool VerifyAccuracy(Position position, GameMapGeneralInfo.Direction direction)
    {
        // The first reading on a cell only creates the entry and never confirms.
        if (accuracyCheckDict.ContainsKey(position))
        {
            return accuracyCheckDict[position].VerifyAccuracy(direction);
        }
        else
        {
            AccuracyCheckInfo newInfo = new AccuracyCheckInfo(direction);
            accuracyCheckDict.Add(position, newInfo);
            return false;
        }
    }

    #endregion
}
