/*
 * Shows and hides the models, animators and particle effects for the SpaceWalk, SpeedMatch and
 * ThunderGo boards, and places marker objects on grid cells. SpawnIndicator turns a tracker type
 * into a marker type, instantiates each matching prefab from indicatorList, records it in
 * placedIndicatorDict by cell, and parents it under the current mode's holder at that cell's
 * reference transform. The intro coroutines restart the block and scene animations, wait six
 * seconds, switch on the goal light stored by the last goal spawn, then invoke a callback. Start
 * subscribes to SpaceWalkCoreGameManager's end-of-path event, so that manager's instance must
 * already be set by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This script handles the models and the related VFX of the AR Board 
/// </summary>
public class ARBoardGameVFXManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if the scene holds more than one manager, the last one to wake wins.
    /// </summary>
    public static ARBoardGameVFXManager instance;
    [Header("Space Walk")]
    // Space walk
    public GameObject spaceWalkBoardModel;

    public GameObject spaceWalkBlocksHolder;
    public GameObject spaceWalkCharacterModel;
    public GameObject spaceWalkSceneModel;
    /// <summary>
    /// Turned off and then on again when the goal is reached, so the effect replays each time.
    /// </summary>
    public GameObject spaceWalkWinParticle;

    //Space Walk Character
    public Animator spaceWalkSpacemanAnimator;
    public GameObject spaceWalkSpacemanPostion;

    //Space Walk Spacecraft
    public Animator spacceWalkCharacterSpawnAnimator;


    //Space Walk Base blocks and Model
    public Animator spaceWalkBlockHolderAnimator;
    public Animator spaceWalkSceneAnimator;

    public GameObject spaceWalkBricksHolder;



    //Space Walk Goal Point VFX
    private GameObject goalVFX;
    /// <summary>
    /// Kept so that starting the intro again stops the running one first, instead of running two
    /// copies side by side.
    /// </summary>
    Coroutine showSpaceWalkPlayCoreGameVFXCoroutineHandle;

    [Header("Speed Walk")]
    //SpeedMatch
    public GameObject speedMatchBoardModel;

    public GameObject speedMatchBlocksHolder;
    public GameObject speedMatchSceneModel;
    public GameObject speedMatchWinParticle;

    //SpeedMatch Character Left
    public GameObject speedMatchCharacterLeftModel;
    public Animator speedMatchSpacemanLeftAnimator;
    public GameObject speedMatchSpacemanLeftPostion;
    public Animator speedMatchCharacterLeftSpawnAnimator;


    //SpeedMatch Character Right
    public GameObject speedMatchCharacterRightModel;
    public Animator speedMatchSpacemanRightAnimator;
    public GameObject speedMatchSpacemanRightPostion;
    public Animator speedMatchCharacterRightSpawnAnimator;

    //SpeedMatch Base blocks and Model
    public Animator speedMatchBlockHolderAnimator;
    public Animator speedMatchSceneAnimator;

    [Header("Thunder Go")]
    //ThunderGo
    public GameObject thunderGoBoardModel;
    public GameObject thunderGoIndicatorHolder;

    /// <summary>
    /// Pairs marker types with prefabs in the inspector; SpawnIndicator instantiates one copy for
    /// every entry that matches, so a duplicated type spawns two objects and only the last is
    /// tracked.
    /// </summary>
    public List<GameObjectByTrackerModelTypePair> indicatorList = new List<GameObjectByTrackerModelTypePair>();

    /// <summary>
    /// Holds at most one marker per grid cell. A second spawn on the same cell replaces the entry
    /// without destroying the earlier object, which is why SwapFootstepIndicator destroys the old
    /// marker first.
    /// </summary>
    Dictionary<Position, GameObject> placedIndicatorDict = new Dictionary<Position, GameObject>();

    [Header("Character")]
    //ThunderGo
    public GameObject thunderGoCharacterModel;
    public Animator thunderGoSpacemanAnimatoer;
    public GameObject thunderGoSpacemanPosition;
    public Animator thunderGoCharacterSpawnAnimator;
    public ParticleSystem thunderGoCharSpawnParticle;
    public GameObject thunderGoCharThunderParticle;
    public GameObject thunderGoCharSmokeParticle;

    [Header("Scene")]
    //ThunderGo Root
    public Animator thunderGoBlockHolderAnimator;

    public GameObject thunderGoBricksHolder;
    public Animator thunderGoSceneAnimator;

    public GameObject thunderGoWinParticle;

    /// <summary>
    /// Local scale given to ThunderGo start and goal markers; thunderGoObstacleSize below is used
    /// for obstacle markers.
    /// </summary>
    public Vector3 thunderGoStartEndPointSize;
    public Vector3 thunderGoObstacleSize;

    public GameObject thunderGoBackground;

    Coroutine showThunderGoPlayCoreGameVFXCoroutineHandle;

    void Awake()
    {
        instance = this;
    }
    void OnEnable()
    {

    }
    // Start is called before the first frame update
    void Start()
    {
        // Needs SpaceWalkCoreGameManager.instance to be set already; the matching unsubscribe is
        // in OnDestroy.
        SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent += OnPlayerReachedEndOfPath;
    }

    void OnDestroy()
    {
        // Removes the handler so the event no longer calls into this destroyed component.
        SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent -= OnPlayerReachedEndOfPath;

    }


    /// <summary>
    /// Puts the board back in its pre-intro state: grid cells shown, markers removed, scene and
    /// bricks hidden, character and win particle off.
    /// </summary>
    public void IniGame()
    {
        IniSceneModel();

        HideSpaceWalkCharacter();
        HideSpaceWalkWinParticle();
    }

    public void StartOverGame()
    {
        // Stops the intro and character coroutines before resetting, so none of their delayed
        // steps or callbacks run against the freshly reset board.
        StopAllCoroutines();

        IniGame();
    }
    #region ViewSuggestedSolution

    public void ViewSuggestedSolution()
    {
        // Turns every grid cell back on, including those that SpawnIndicator hid under start, goal
        // or obstacle markers, before the markers are removed.
        for (int i = 0; i < SpaceWalkCoreGameManager.instance.baseBlocks.childCount; i++)
        {
            SpaceWalkCoreGameManager.instance.baseBlocks.GetChild(i).gameObject.SetActive(true);
        }

        DestroyPlacedIndicator();
    }

    #endregion
    #region SpaceWalk VFX
    private void IniSceneModel()
    {
        for (int i = 0; i < SpaceWalkCoreGameManager.instance.baseBlocks.childCount; i++)
        {
            SpaceWalkCoreGameManager.instance.baseBlocks.GetChild(i).gameObject.SetActive(true);
        }
        DestroyPlacedIndicator();

        HideSpaceWalkScene();

        spaceWalkBricksHolder.SetActive(false);
    }


    /// <summary>
    /// Destroy only takes effect at the end of the frame; clearing the dictionary right away lets
    /// new spawns start from an empty map. The loop variable hides the component's gameObject
    /// property.
    /// </summary>
    public void DestroyPlacedIndicator()
    {
        //Destroy ingame objects
        foreach (GameObject gameObject in placedIndicatorDict.Values)
        {
            Destroy(gameObject);
        }
        placedIndicatorDict.Clear();
    }
    /// <summary>
    /// A false reachGoal does nothing. On true, hiding and then showing the particle object
    /// restarts it even if it is already visible.
    /// </summary>
    private void OnPlayerReachedEndOfPath(bool reachGoal)
    {
        if (reachGoal)
        {
            HideSpaceWalkWinParticle();
            ShowSpaceWalkWinParticle();
        }

    }

    /// <summary>
    /// Default shares the footstep branch, so any tracker type not listed becomes a footstep.
    /// Example: SpaceWalk_Footstep with isSpawnAnimFootStep false gives SpaceWalk_Footstep_Stepped,
    /// and with true gives SpaceWalk_Footstep_NotStepped.
    /// </summary>
    public void SpawnIndicator(GameMapGeneralInfo.PlayerPositionAndDirection position, ARBoardVariable.TrackerType trackerType, bool isSpawnAnimFootStep = false)
    {
        TrackerModelType trackerModelType = TrackerModelType.SpaceWalk_Starting;
        switch (trackerType)
        {
            case ARBoardVariable.TrackerType.SpaceWalk_Starting:
                trackerModelType = TrackerModelType.SpaceWalk_Starting;
                break;
            case ARBoardVariable.TrackerType.SpaceWalk_Goal:
                trackerModelType = TrackerModelType.SpaceWalk_Goal;
                break;
            case ARBoardVariable.TrackerType.SpaceWalk_Footstep:
            default:
                if (isSpawnAnimFootStep)
                {
                    trackerModelType = TrackerModelType.SpaceWalk_Footstep_NotStepped;
                }
                else
                {
                    trackerModelType = TrackerModelType.SpaceWalk_Footstep_Stepped;
                }
                break;
            case ARBoardVariable.TrackerType.ThunderGo_Goal:
                trackerModelType = TrackerModelType.ThunderGo_Goal;
                break;
            case ARBoardVariable.TrackerType.ThunderGo_Starting:
                trackerModelType = TrackerModelType.ThunderGo_Starting;
                break;
            case ARBoardVariable.TrackerType.ThunderGo_Obstacle:
                trackerModelType = TrackerModelType.ThunderGo_Obstacle;
                break;
        }

        //Spawn indicator
        SpawnIndicator(position, trackerModelType);
    }

    /// <summary>
    /// Outside ThunderGo only an exact type match spawns. In ThunderGo, either start type uses the
    /// ThunderGo_Starting prefab, either goal type uses ThunderGo_Goal, and everything else,
    /// footsteps included, uses ThunderGo_Obstacle. Example: SpaceWalk_Footstep_Stepped in
    /// ThunderGo mode spawns the obstacle prefab.
    /// </summary>
    public void SpawnIndicator(GameMapGeneralInfo.PlayerPositionAndDirection position, TrackerModelType trackerModelType)
    {
        foreach (GameObjectByTrackerModelTypePair gameObjectByTrackerModelTypePair in indicatorList)
        {
            // Check if game mode is ThunderGo if thunder go then change the indicator model and transform
            bool isThunderGo = ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.ThunderGo;
            if (!isThunderGo)
            {
                if (gameObjectByTrackerModelTypePair.trackerModelType != trackerModelType) continue;
            }
            else
            {
                if (trackerModelType == TrackerModelType.SpaceWalk_Starting || trackerModelType == TrackerModelType.ThunderGo_Starting)
                {
                    if (gameObjectByTrackerModelTypePair.trackerModelType != TrackerModelType.ThunderGo_Starting) continue;
                }
                else if (trackerModelType == TrackerModelType.SpaceWalk_Goal || trackerModelType == TrackerModelType.ThunderGo_Goal)
                {
                    if (gameObjectByTrackerModelTypePair.trackerModelType != TrackerModelType.ThunderGo_Goal) continue;
                }
                else
                {
                    if (gameObjectByTrackerModelTypePair.trackerModelType != TrackerModelType.ThunderGo_Obstacle) continue;
                }
            }

            GameObject placedIndicator = Instantiate(gameObjectByTrackerModelTypePair.pairedObject);
            // Keyed by cell only; the direction is not part of the key.
            placedIndicatorDict[position.position] = placedIndicator;

            // Space Walk Block
            if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpaceWalk)
            {
                placedIndicator.transform.SetParent(spaceWalkBlocksHolder.transform);

                // Copies the local position of the core game manager's reference child for this
                // cell, which assumes both share the same local space under their parents.
                placedIndicator.transform.localPosition = ImageTargetManager.instance.GetCoreGameManagerBase().GetChildRefTransform(position.position).localPosition;
                placedIndicator.transform.localRotation = Quaternion.identity;
                if (trackerModelType == TrackerModelType.SpaceWalk_Footstep_Stepped || trackerModelType == TrackerModelType.SpaceWalk_Footstep_NotStepped || trackerModelType == TrackerModelType.SpaceWalk_Footstep_NotChained)
                {
                    // Footstep markers face the move direction; start and goal markers keep the
                    // identity rotation set above.
                    Vector3 directionVector = ImageTargetManager.instance.GetDirectionVector(position.direction);
                    placedIndicator.transform.forward = directionVector;
                }
                else
                {
                    // Start and goal hide the grid cell beneath them; IniGame and
                    // ViewSuggestedSolution turn it back on.
                    ImageTargetManager.instance.GetCoreGameManagerBase().GetChildRefTransform(position.position).gameObject.SetActive(false);

                    // if tracker is goal then get the Particle Endpoint Light and hide it until the goal animation plays
                    if (trackerModelType == TrackerModelType.SpaceWalk_Goal)
                    {
                        // Transform.Find returns null when the prefab has no child with this name,
                        // and .gameObject would then throw.
                        goalVFX = placedIndicator.transform.Find("ParticleEndPointLight").gameObject;
                        goalVFX.SetActive(false);
                    }
                }
                #region Speed match
            }
            else if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpeedMatch)
            {
                placedIndicator.transform.SetParent(speedMatchBlocksHolder.transform);
                // SpeedMatch copies the world position and leaves rotation and scale as
                // instantiated.
                placedIndicator.transform.position = ImageTargetManager.instance.GetCoreGameManagerBase().GetChildRefTransform(position.position).position;
                #endregion
                // Thunder GO models
            }
            else if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.ThunderGo)
            {
                placedIndicator.transform.SetParent(thunderGoIndicatorHolder.transform);
                placedIndicator.transform.localPosition = ImageTargetManager.instance.GetCoreGameManagerBase().GetChildRefTransform(position.position).localPosition;


                // In ThunderGo every marker type hides its cell, obstacles included.
                ImageTargetManager.instance.GetCoreGameManagerBase().GetChildRefTransform(position.position).gameObject.SetActive(false);
                if (trackerModelType == TrackerModelType.SpaceWalk_Starting || trackerModelType == TrackerModelType.ThunderGo_Starting || trackerModelType == TrackerModelType.SpaceWalk_Goal || trackerModelType == TrackerModelType.ThunderGo_Goal)
                {
                    placedIndicator.transform.localScale = thunderGoStartEndPointSize;

                    // Only the last goal spawned is remembered, because each one overwrites
                    // goalVFX.
                    if (trackerModelType == TrackerModelType.SpaceWalk_Goal || trackerModelType == TrackerModelType.ThunderGo_Goal)
                    {
                        goalVFX = placedIndicator.transform.Find("ParticleEndPointLight").gameObject;
                        goalVFX.SetActive(false);
                    }
                }
                else if (trackerModelType == TrackerModelType.ThunderGo_Obstacle)
                {
                    placedIndicator.transform.localScale = thunderGoObstacleSize;
                }
            }
        }
    }

    /// <summary>
    /// Acts only for SpaceWalk footsteps: it destroys any marker on the cell and spawns the given
    /// model there, so a footstep can switch between stepped and not-stepped models.
    /// </summary>
    public void SwapFootstepIndicator(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection position, TrackerModelType trackerModelType)
    {
        if (trackerType == ARBoardVariable.TrackerType.SpaceWalk_Footstep)
        {
            if (placedIndicatorDict.ContainsKey(position.position))
            {
                Destroy(placedIndicatorDict[position.position]);
                placedIndicatorDict.Remove(position.position);
            }
            SpawnIndicator(position, trackerModelType);
        }
    }
    public void SetSpacemanStartPos(Position startingPos, GameMapGeneralInfo.Direction direction)
    {
        int childIndex = ARBoardVariable.GetGridChildIndex(startingPos);
        // Takes x and z from the grid cell and keeps the spaceman's current height, so the
        // character sits over the cell without changing level.
        spaceWalkSpacemanPostion.transform.localPosition = new Vector3(SpaceWalkCoreGameManager.instance.baseBlocks.GetChild(childIndex).localPosition.x, spaceWalkSpacemanPostion.transform.localPosition.y, SpaceWalkCoreGameManager.instance.baseBlocks.GetChild(childIndex).localPosition.z);
        spaceWalkSpacemanPostion.transform.forward = ImageTargetManager.instance.GetDirectionVector(direction);

    }

    public void AnimateGoalVFX()
    {
        if (goalVFX != null)
        {
            goalVFX.SetActive(true);
        }

    }

    private void ShowSpaceWalkBoardModel()
    {
        spaceWalkBoardModel.SetActive(true);
    }
    private void HideBoardModel()
    {
        spaceWalkBoardModel.SetActive(false);
    }
    private void ShowSpaceWalkScene()
    {
        spaceWalkSceneModel.SetActive(true);
    }
    private void HideSpaceWalkScene()
    {
        spaceWalkSceneModel.SetActive(false);
    }
    /// <summary>
    /// Layer -1 and normalized time 0 restart BlockStart from its first frame. The animator is
    /// re-enabled because HideSpaceWalkBoardVFX turns it off.
    /// </summary>
    private void ShowSpaceWalkBlockHolderWithAnim()
    {
        spaceWalkBlocksHolder.SetActive(true);
        spaceWalkBlockHolderAnimator.enabled = true;
        spaceWalkBlockHolderAnimator.Play("BlockStart", -1, 0f);
    }

    private void HideSpaceWalkBlockHolder()
    {
        spaceWalkBlocksHolder.SetActive(false);
    }

    /// <summary>
    /// Puts the holder back at local zero and disables its animator, so the animator cannot move
    /// the holder away again.
    /// </summary>
    public void HideSpaceWalkBoardVFX()
    {
        spaceWalkBlockHolderAnimator.transform.localPosition = Vector3.zero;
        spaceWalkBlockHolderAnimator.enabled = false;
    }

    /// <summary>
    /// Hiding and then showing the holder restarts the BlockStart animation from the beginning.
    /// </summary>
    public void RefreshSpaceWalkBlockAnim()
    {
        //Restart The animations
        HideSpaceWalkBlockHolder();
        ShowSpaceWalkBlockHolderWithAnim();
    }
    public void RefreshSpaceWalkSceneAnim()
    {
        // Turning the scene object off and on resets its Animator before the start clip is played.
        HideSpaceWalkScene();
        ShowSpaceWalkScene();
    }

    private void ShowSpaceWalkWinParticle()
    {
        spaceWalkWinParticle.SetActive(true);
    }
    public void HideSpaceWalkWinParticle()
    {
        spaceWalkWinParticle.SetActive(false);
    }

    public void ShowSpaceWalkCharacter()
    {
        spaceWalkCharacterModel.SetActive(true);

        StartCoroutine(ShowSpaceWalkCharacterCoroutine());
    }

    private IEnumerator ShowSpaceWalkCharacterCoroutine()
    {
        // Uses the length of whatever state is on layer 0 when the coroutine begins, so the wait
        // matches the spawn clip only if it is already playing. The extra frame below lets that
        // animation finish before the run button appears.
        float animLength = spacceWalkCharacterSpawnAnimator.GetCurrentAnimatorStateInfo(0).length; ;

        yield return new WaitForSeconds(animLength);

        yield return null;

        SpaceWalkCoreGameManager.instance.ShowCoreGameRunBtn();
        ARBoardGameUIManager.instance.PlayCoreGameRunBtnAnim();
        SpaceWalkCoreGameManager.instance.ShowCommandPanelObject();
    }
    public void HideSpaceWalkCharacter()
    {
        spaceWalkCharacterModel.SetActive(false);
    }

    /// <summary>
    /// Shows the board model, then restarts the intro from the beginning if it is already running.
    /// </summary>
    public void ShowSpaceWalkPlayCoreGameVFX(System.Action onFinished = null)
    {
        ShowSpaceWalkBoardModel();

        if (showSpaceWalkPlayCoreGameVFXCoroutineHandle != null)
        {
            StopCoroutine(showSpaceWalkPlayCoreGameVFXCoroutineHandle);
            showSpaceWalkPlayCoreGameVFXCoroutineHandle = null;
        }
        showSpaceWalkPlayCoreGameVFXCoroutineHandle = StartCoroutine(ShowSpaceWalkSceneMapVFXCoroutine(onFinished));
    }
    IEnumerator ShowSpaceWalkSceneMapVFXCoroutine(System.Action onFinished = null)
    {
        ShowSpaceWalkBlockHolderWithAnim();
        spaceWalkBricksHolder.SetActive(true);

        // WaitForSeconds(0) still yields, so the scene restarts one frame after the blocks.
        yield return new WaitForSeconds(0.0f);
        RefreshSpaceWalkSceneAnim();
        spaceWalkSceneAnimator.Play("ArGame01_SceneStart", -1, 0f);
        // The goal light and the callback come after a fixed six seconds, not after the actual
        // length of the clips.
        yield return new WaitForSeconds(6f);
        AnimateGoalVFX();
        //Executed After Anim
        if (onFinished != null && spaceWalkSceneModel.activeInHierarchy)
        {
            onFinished.Invoke();
        }

    }

    #endregion
    #region ThunderGo VFX

    /// <summary>
    /// Unlike the SpaceWalk version, this does not switch on a board model first.
    /// </summary>
    public void ShowThunderGoPlayCoreGameVFX(System.Action onFinished = null)
    {
        if (showThunderGoPlayCoreGameVFXCoroutineHandle != null)
        {
            StopCoroutine(showThunderGoPlayCoreGameVFXCoroutineHandle);
            showThunderGoPlayCoreGameVFXCoroutineHandle = null;
        }
        showThunderGoPlayCoreGameVFXCoroutineHandle = StartCoroutine(ShowThunderGoSceneMapVFXCoroutine(onFinished));
    }
    IEnumerator ShowThunderGoSceneMapVFXCoroutine(System.Action onFinished = null)
    {
        thunderGoBricksHolder.SetActive(true);

        thunderGoBlockHolderAnimator.enabled = true;
        thunderGoBlockHolderAnimator.Play("BlockStart", -1, 0f);
        yield return new WaitForSeconds(0.0f);
        thunderGoSceneAnimator.gameObject.SetActive(true);
        thunderGoSceneAnimator.Play("ArGame01_SceneStart", -1, 0f);
        yield return new WaitForSeconds(6f);
        AnimateGoalVFX();
        //Executed After Anim
        if (onFinished != null)
        {
            onFinished.Invoke();
        }
    }



    /// <summary>
    /// Stops the intro first so its pending goal light and callback never fire, then disables the
    /// block animator and puts it back at local zero.
    /// </summary>
    public void HideThunderGoVFX()
    {
        if (showThunderGoPlayCoreGameVFXCoroutineHandle != null)
        {
            StopCoroutine(showThunderGoPlayCoreGameVFXCoroutineHandle);
            showThunderGoPlayCoreGameVFXCoroutineHandle = null;
        }
        thunderGoBricksHolder.SetActive(false);

        thunderGoBlockHolderAnimator.enabled = false;
        thunderGoBlockHolderAnimator.transform.localPosition = Vector3.zero;


        thunderGoSceneAnimator.gameObject.SetActive(false);

        thunderGoWinParticle.SetActive(false);
    }
    public void ResetThunderGoBricks()
    {
        // Turns every brick back on, whatever hid them.
        foreach (Transform child in thunderGoBricksHolder.transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    public void ThunderGoForceCharacterSpawnAnim(System.Action onFinished = null)
    {
        // No handle is kept, so HideThunderGoVFX cannot stop this; only StopAllCoroutines ends it
        // early.
        StartCoroutine(ThunderGoForceCharacterSpawnAnimCoroutine(onFinished));
    }
    IEnumerator ThunderGoForceCharacterSpawnAnimCoroutine(System.Action onFinished = null)
    {
        thunderGoCharacterSpawnAnimator.Play("Character_Start", -1, 0f);
        thunderGoSpacemanAnimatoer.Play("Spaceman_Landing", -1, 0f);

        // Switching the particle object off and on replays it if the system plays on awake.
        thunderGoCharSpawnParticle.gameObject.SetActive(false);
        thunderGoCharSpawnParticle.gameObject.SetActive(true);
        // A fixed 1.5 second wait, not taken from either animator's clip length.
        yield return new WaitForSeconds(1.5f);

        if (onFinished != null)
        {
            onFinished.Invoke();
        }
    }
    #endregion

    public Dictionary<Position, GameObject> GetPlacedIndicatorDict()
    {
        // Returns the live dictionary, not a copy, so callers see later spawns and any changes
        // they make affect this manager's tracking.
        return placedIndicatorDict;
    }


    /// <summary>
    /// Serializable so that indicatorList can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class GameObjectByTrackerModelTypePair
    {
        public TrackerModelType trackerModelType;
        public GameObject pairedObject;
    }
    /// <summary>
    /// Unity stores serialized enum fields as integers, so inserting or reordering members changes
    /// which type existing inspector entries refer to.
    /// </summary>
    public enum TrackerModelType
    {
        SpaceWalk_Starting,
        SpaceWalk_Goal,
        SpaceWalk_Footstep_NotStepped,
        SpaceWalk_Footstep_Stepped,
        SpaceWalk_Footstep_NotChained,
        SpeedMatch_Answer_Blue_Kettle,
        SpeedMatch_Answer_Blue_Charger,
        SpeedMatch_Answer_Blue_Bandage,
        SpeedMatch_Answer_Blue_WaterLung,
        SpeedMatch_Answer_Red_Fuel,
        SpeedMatch_Answer_Red_Mask,
        SpeedMatch_Answer_Red_Pan,
        SpeedMatch_Answer_Red_Key,
        SpeedMatch_Question_Blue_Flower,
        SpeedMatch_Question_Blue_Phone,
        SpeedMatch_Question_Blue_Wound,
        SpeedMatch_Question_Blue_Drown,
        SpeedMatch_Question_Red_Rocket,
        SpeedMatch_Question_Red_Sneeze,
        SpeedMatch_Question_Red_Steak,
        SpeedMatch_Question_Red_Door,
        ThunderGo_Obstacle,

        ThunderGo_Starting,
        ThunderGo_Goal,
    }

}
