/*
 * Drives one spaceman on the tile grid. It turns queued commands into timed walk, turn and jump
 * tweens, keeps its tile coordinates in step, and reacts to trigger contacts with end points,
 * switches, broken floors, boxes and crystals. Tile X and Y map to local x and z, tile Z to local
 * height, and the facing is read from the yaw of playerObject. PlayCommands runs one command per
 * fixed-length round from a shared start time and passes that time into each motion so every
 * player's character stays in step. If a motion overruns its round, PlayCommands snaps the
 * character to the tile it was heading for. SaveInitPosition must run first so that
 * InitPlayerPosition has a real start to reset to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;


public class PlayerController : MonoBehaviour {
    public TextMesh playerName;
    public GameObject headArrow;

    /// <summary>
    /// Compared with the account's PlayerNumber to tell whether this character belongs to the local
    /// player, which gates the head arrow, the step sound and the crystal sound.
    /// </summary>
    public int playerNum;
    public int playerId;
    /// <summary>
    /// Current tile: X and Y are the floor grid and Z the height level, placed in the scene as (X,
    /// Z, Y).
    /// </summary>
    public int tileX;
    public int tileY;
    public int tileZ;
    /// <summary>
    /// Scratch target tile shared by the direction helpers; every check or motion overwrites it,
    /// and SavePositionAndJump commits whatever was left here last.
    /// </summary>
    private int tempCoordinateX;
    private int tempCoordinateY;
    private int tempCoordinateZ;

    /// <summary>
    /// Start tile and yaw in degrees, written by SaveInitPosition and restored by
    /// InitPlayerPosition.
    /// </summary>
    private int initTileX;
    private int initTileY;
    private int initTileZ;
    private int initRotation;

    public Transform playerObject;
    private Animator animator;
    public Animator spaceSuitAnimator;
    public AnimationType defaultAnimationType;
    /// <summary>
    /// Index 0 holds the boy look, also used for an undefined gender, and index 1 the girl look;
    /// the three arrays must line up.
    /// </summary>
    public GameObject[] genderSpaceman;
    public Animator[] genderAnimator;
    public RuntimeAnimatorController[] genderRuntimeAnimators;

	/// <summary>
	/// 1 / sin(3π/4) ≈ 1.414, so sin(3π·p/4) scaled by it is exactly 1 at p = 1 and a jump lands
	/// one level away; the arc peaks at about 1.414 when p = 2/3.
	/// </summary>
	float jumpMagnitude = 1.0f / (Mathf.Sin((Mathf.PI * 3) / 4));

    /// <summary>
    /// Start and end poses of the tween in progress; finalRotation is also what PlayCommands snaps
    /// to when a round overruns.
    /// </summary>
    Vector3 initialPosition;
    Quaternion initialRotation;
    Quaternion finalRotation;

    /// <summary>
    /// Set only by GetTemporaryCoorData and read by JumpForward to pick the horizontal axis of the
    /// arc.
    /// </summary>
    string movementDirection;

    /// <summary>
    /// Crystal trigger the player is standing in, set on enter and cleared on exit; null means
    /// there is nothing to collect.
    /// </summary>
    private GameObject saveCollectableHit;

    /// <summary>
    /// PlayAnimationByIdx casts plain ints to this enum, so these numbers must stay as they are.
    /// </summary>
    public enum AnimationType {
        Idle = 0,
        Walk = 1,
        Jump = 2,
        Turn = 3,
        Take = 4,
        Win = 5,
        Lose = 6,
    }

    /// <summary>
    /// True while inside the endPoint trigger; PlayCommands stops running further commands once it
    /// is set.
    /// </summary>
    private bool isAboveEndPoint = false;

    /// <summary>
    /// The arrow is switched on only in multiplayer, and only on the character whose playerNum
    /// matches the local account's number; nothing here switches it off again.
    /// </summary>
    public void EnableArrowForCollaborationMode()
    {
        if (GameDataCtx.isSinglePlayer == false)
        {
            int playerNo = Singleton<AccountManager>.instance.PlayerNumber;
            if (playerNo == playerNum)
            {
                headArrow.SetActive(true);
            }
        }
    }

    public void SetPlayerValue(int playerNum, int playerId) {
        this.playerNum = playerNum;
        this.playerId = playerId;
    }

    // Use this for initialization
    void Start () {
        // The gender look is chosen before the first animation, so the suit animator already has
        // the matching controller.
        SetGenderAnimators();

        PlayAnimation(defaultAnimationType);
	}

    void Update() {
        // Vertical offset from the player to the camera, with x and z zeroed.
        Vector3 tempPosition = StageMapManager.instance.arModeManager.perspectiveCamera.transform.position - transform.position;
        tempPosition.x = 0;
        tempPosition.z = 0;

        // Subtracting that offset gives a point at the camera's x and z but at the player's
        // height, which the next line raises by 20, so the label turns toward the camera without
        // tilting steeply.
        Vector3 vectorTowardsMaya = (StageMapManager.instance.arModeManager.perspectiveCamera.transform.position - tempPosition);
        vectorTowardsMaya = new Vector3(vectorTowardsMaya.x, (vectorTowardsMaya.y + 20), vectorTowardsMaya.z);
        playerName.transform.LookAt(vectorTowardsMaya);
        // LookAt aims the label's forward axis at that point; the half turn puts the readable
        // front of the text toward the viewer.
        playerName.transform.Rotate(0.0f, 180.0f, 0.0f);
    }

    /// <summary>
    /// Picks the active model, body animator and suit controller from the account gender; Boy and
    /// Undefined both use index 0.
    /// </summary>
    public void SetGenderAnimators() {

        if (Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Male || Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Undefined) {
           
            genderSpaceman [0].SetActive (true);
            genderSpaceman [1].SetActive (false);
            animator = genderAnimator [0];
            spaceSuitAnimator.runtimeAnimatorController = genderRuntimeAnimators [0];
        } else {
            genderSpaceman [0].SetActive (false);
            genderSpaceman [1].SetActive (true);
            animator = genderAnimator [1];
            spaceSuitAnimator.runtimeAnimatorController = genderRuntimeAnimators [1];
        }
    }

    public void SaveInitPosition(Vector4 playerPos) {
        initTileX = (int)playerPos.x;
        initTileY = (int)playerPos.y;
        initTileZ = (int)playerPos.z;
        // w carries a facing code: 1 gives 0° (tile Y + 1), 2 gives 180° (Y - 1), 3 gives 270° (X
        // - 1), 4 gives 90° (X + 1), and any other value gives 0°. For example, (2, 3, 0, 4)
        // starts at tile (2, 3) on level 0 facing X + 1.
        int rotation = (int)playerPos.w;
        int angle = 0;
        if (rotation == 1) {
            angle = 0;
        } else if (rotation == 2) {
            angle = 180;
        } else if (rotation == 3) {
            angle = 270;
        } else if (rotation == 4) {
            angle = 90;
        } else {
            angle = 0;
        }
        initRotation = angle;
        initialRotation = Quaternion.AngleAxis(initRotation, Vector3.up);
        // Both tween ends are set to the start facing, so an overrun in the first round snaps to
        // it.
        finalRotation = initialRotation;
        InitPlayerPosition();
    }

	/// <summary>
	/// Without an earlier SaveInitPosition call, every start value here is 0.
	/// </summary>
	public void InitPlayerPosition() {
        isAboveEndPoint = false;
        tileX = initTileX;
        tileY = initTileY;
        tileZ = initTileZ;
        SetPlayerPosition(tileX, tileY, tileZ, Quaternion.AngleAxis(initRotation, Vector3.up));
        PlayAnimationByIdx (0);

    }

    void SetPlayerPosition(int referenceTileX, int referenceTileY, int referenceTileZ, Quaternion rotation)
    {
        // Tile Z is the height, so it goes into the local y slot.
        transform.localPosition = new Vector3(referenceTileX, referenceTileZ, referenceTileY);
        playerObject.localRotation = rotation;
    }

    /// <summary>
    /// Stops every coroutine on this component, including a PlayCommands run and any crystal
    /// animations, so their onFinished callbacks never fire.
    /// </summary>
    public void StopLastRoutineActions() {
        StopAllCoroutines();
    }

    private void GetTemporaryCoorData() {
        // eulerAngles.y lies in [0, 360) and is cut to whole degrees; for example, 90 takes the
        // right branch and targets tile X + 1.
        int playerDirection = (int)playerObject.localRotation.eulerAngles.y;

        tempCoordinateX = tileX;
        tempCoordinateY = tileY;
        tempCoordinateZ = tileZ;

        if (playerDirection >= -45 && playerDirection < 45) {
            tempCoordinateY = tileY + 1;
            movementDirection = "up";
        } else if (playerDirection >= 45 && playerDirection < 135) {
            tempCoordinateX = tileX + 1;
            movementDirection = "right";
        } else if ((playerDirection >= 135 && playerDirection < 225) || (playerDirection >= -135 && playerDirection < -45)) {
            tempCoordinateY = tileY - 1;
            movementDirection = "down";

        } else {
            tempCoordinateX = tileX - 1;
            movementDirection = "left";
        }

    }

    /// <summary>
    /// Turns at once to the requested direction ("up" 0°, "down" 180°, "left" 270°, anything else
    /// 90°) and then steps forward; ForwardMotionAction works out the target tile again from the
    /// new facing.
    /// </summary>
    public void DirectionalMovement(string movement, Action onFinished = null)
    {
        tempCoordinateX = tileX;
        tempCoordinateY = tileY;
        tempCoordinateZ = tileZ;

        if (movement.Equals("up"))
        {
            tempCoordinateY++;
            playerObject.transform.localRotation = Quaternion.Euler(playerObject.localRotation.eulerAngles.x, 0, playerObject.localRotation.eulerAngles.z);
        }
        else if (movement.Equals("down"))
        {
            tempCoordinateY--;
            playerObject.transform.localRotation = Quaternion.Euler(playerObject.localRotation.eulerAngles.x, 180.0f, playerObject.localRotation.eulerAngles.z);
        }
        else if (movement.Equals("left"))
        {
            tempCoordinateX--;
            playerObject.transform.localRotation = Quaternion.Euler(playerObject.localRotation.eulerAngles.x,270.0f, playerObject.localRotation.eulerAngles.z);
        }
        else
        {
            tempCoordinateX++;
            playerObject.transform.localRotation = Quaternion.Euler(playerObject.localRotation.eulerAngles.x, 90.0f, playerObject.localRotation.eulerAngles.z);
        }

        this.ForwardMotionAction(true, onFinished);
    }

    /// <summary>
    /// Tests the tile on the player's left, relative to the current facing; facing 0° (Y + 1) that
    /// tile is X - 1. Like the other checks, it overwrites the shared temp coordinates.
    /// </summary>
    public bool CheckIsLeftOpen()
    {
        bool isOpen = false;
        int playerDirection = (int)playerObject.localRotation.eulerAngles.y;

        tempCoordinateX = tileX;
        tempCoordinateY = tileY;
        tempCoordinateZ = tileZ;

        if (Mathf.Approximately(playerDirection, 0f))
        {
            tempCoordinateX = tileX - 1;
        }
        else if (Mathf.Approximately(playerDirection, 90f))
        {
            tempCoordinateY = tileY + 1;
        }
        else if (Mathf.Approximately(playerDirection, 180f) || Mathf.Approximately(playerDirection, -90f))
        {
            tempCoordinateX = tileX + 1;
        }
        else
        {
            tempCoordinateY = tileY - 1;
        }
        isOpen = StageMapManager.instance.PlayerCanEnterTile(tempCoordinateX, tempCoordinateY, tempCoordinateZ);
        return isOpen;
    }

    /// <summary>
    /// Mirror of CheckIsLeftOpen: facing 0° the right tile is X + 1, and facing 90° it is Y - 1.
    /// </summary>
    public bool CheckIsRightOpen()
    {
        bool isOpen = false;
        int playerDirection = (int)playerObject.localRotation.eulerAngles.y;

        tempCoordinateX = tileX;
        tempCoordinateY = tileY;
        tempCoordinateZ = tileZ;

        if (Mathf.Approximately(playerDirection, 0f))
        {
            tempCoordinateX = tileX + 1;
        }
        else if (Mathf.Approximately(playerDirection, 90f))
        {
            tempCoordinateY = tileY - 1;
        }
        else if (Mathf.Approximately(playerDirection, 180f) || Mathf.Approximately(playerDirection, -90f))
        {
            tempCoordinateX = tileX - 1;
        }
        else
        {
            tempCoordinateY = tileY + 1;
        }
        isOpen = StageMapManager.instance.PlayerCanEnterTile(tempCoordinateX, tempCoordinateY, tempCoordinateZ);
        return isOpen;
    }

    /// <summary>
    /// Returns true when the tile straight ahead can't be entered, using the same facing-to-tile
    /// mapping as GetTemporaryCoorData.
    /// </summary>
    public bool CheckIfCannotGoForward()
    {
        bool isOpen = false;
        int playerDirection = (int)playerObject.localRotation.eulerAngles.y;

        tempCoordinateX = tileX;
        tempCoordinateY = tileY;
        tempCoordinateZ = tileZ;


        if (Mathf.Approximately(playerDirection, 0f))
        {
            tempCoordinateY = tileY + 1;
        }
        else if (Mathf.Approximately(playerDirection, 90f))
        {
            tempCoordinateX = tileX + 1;
        }
        else if (Mathf.Approximately(playerDirection, 180f) || Mathf.Approximately(playerDirection, -90f))
        {
            tempCoordinateY = tileY - 1;
        }
        else
        {
            tempCoordinateX = tileX - 1;
        }

        isOpen = StageMapManager.instance.PlayerCanEnterTile(tempCoordinateX, tempCoordinateY, tempCoordinateZ);

        return (!isOpen);
    }

    public Coroutine ForwardMotionAction(bool playWalkingSound, Action onFinished = null, float syncStartAnimTime = -1)
    {
        // Also sets movementDirection.
        GetTemporaryCoorData();
        StageMapManager.TilePositionAttribute tileAttribute = StageMapManager.instance.CheckTile(tempCoordinateX, tempCoordinateY, tempCoordinateZ, CommandManager.Action.Walking);

        Coroutine moveForwardRoutine = null;

        // Only ground tiles are entered; tileZ stays as it is because a walk keeps to one level.
        if (tileAttribute == StageMapManager.TilePositionAttribute.Walkable)
        {
            // Tile fields change before the tween starts, so checks made during the walk already
            // see the target tile.
            tileX = tempCoordinateX;
            tileY = tempCoordinateY;
            initialPosition = transform.localPosition;
            moveForwardRoutine = StartCoroutine(MoveForward(onFinished, syncStartAnimTime));
            if (playWalkingSound && PlayerPrefs.GetInt("useSound") == 1)
            {
                CommandManager.instance.stepSound.Play();
            }
            PlayAnimationByIdx(1);
        }
        else
        {
            if (tileAttribute == StageMapManager.TilePositionAttribute.Water)
            {
                print("fall on water");
            }
            else if (tileAttribute == StageMapManager.TilePositionAttribute.Wall)
            {
                print("hit the wall");
            }
            else
            {
                print("fall to the ground");
            }

            // A refused step still reports completion at once, so a round waiting on this callback
            // goes on; the returned coroutine is null in that case.
            if (onFinished != null)
            {
                onFinished();
            }
        }

        return moveForwardRoutine;
    }

    IEnumerator MoveForward(Action onFinished = null, float syncStartAnimTime = -1)
    {
        Vector3 coordinatesPosition = new Vector3(tileX, tileZ, tileY);
        float startWalkingTime = Time.time;
        // With a shared start time the tween can begin partly done; if that time is more than
        // animationTime in the past, the loop is skipped and the player snaps onto the tile.
        if (syncStartAnimTime >= 0)
        {
            startWalkingTime = syncStartAnimTime;
        }
        // 0.8 seconds at speed 1, and 0.4 seconds at speed 2.
        float animationTime = 0.8f / CommandManager.instance.GetAnimationSpeed();

        while (Time.time - startWalkingTime <= animationTime)
        {
            transform.localPosition = Vector3.Lerp(initialPosition, coordinatesPosition, (Time.time - startWalkingTime) / animationTime);
            yield return null;
        }
        // Snaps to the exact tile, since the last lerp step stays below 1.
        transform.localPosition = coordinatesPosition;
        PlayAnimationByIdx(0);

        if (onFinished != null)
        {
            onFinished();
        }

        yield return null;
    }

    public Coroutine JumpMotionAction(Action onFinished = null, float syncStartAnimTime = -1)
    {
        Coroutine jumpMotionRoutine = null;
        GetTemporaryCoorData();
        StageMapManager.TilePositionAttribute tileAttribute = StageMapManager.instance.CheckTile(tempCoordinateX, tempCoordinateY, tempCoordinateZ, CommandManager.Action.Jumping);
        if (tileAttribute == StageMapManager.TilePositionAttribute.Walkable)
        {
            // On ground, the map's isItJumpUp decides whether the target is one level up or one
            // level down.
            if (StageMapManager.instance.isItJumpUp)
            {
                tempCoordinateZ = tileZ + 1;
            }
            else
            {
                tempCoordinateZ = tileZ - 1;
            }

            jumpMotionRoutine = SavePositionAndJump(onFinished, syncStartAnimTime);
        }
        else
        {
            if (tileAttribute == StageMapManager.TilePositionAttribute.Water)
            {
                print("fall on water");
            }
            else if (tileAttribute == StageMapManager.TilePositionAttribute.Wall)
            {
                print("hit the wall");
            }
            else if (tileAttribute == StageMapManager.TilePositionAttribute.Fall)
            {
                print("fall to the ground");
            }
            else
            {
                print("jump in place and die");
            }

            if (onFinished != null)
            {
                onFinished();
            }
        }

        return jumpMotionRoutine;
    }

    /// <summary>
    /// Commits the temp target tile, so the caller must have filled it as JumpMotionAction does;
    /// JumpForward also relies on movementDirection from GetTemporaryCoorData.
    /// </summary>
    public Coroutine SavePositionAndJump(Action onFinished = null, float syncStartAnimTime = -1)
    {
        tileX = tempCoordinateX;
        tileY = tempCoordinateY;
        tileZ = tempCoordinateZ;
        initialPosition = transform.localPosition;
        var jumpForwardRoutine = StartCoroutine(JumpForward(onFinished, syncStartAnimTime));
        PlayAnimationByIdx(2);

        return jumpForwardRoutine;
    }

    IEnumerator JumpForward(Action onFinished = null, float syncStartAnimTime = -1)
    {
        Vector3 coordinatesPosition = new Vector3(tileX, tileZ, tileY);
        float startJumpingTime = Time.time;
        if (syncStartAnimTime >= 0)
        {
            startJumpingTime = syncStartAnimTime;
        }

        // 0.65 seconds at speed 1.
        float jumpAnimationTime = 0.65f / CommandManager.instance.GetAnimationSpeed();
        while (Time.time - startJumpingTime <= jumpAnimationTime)
        {

			// Progress p runs from 0 to 1 and moves the player one tile along the facing axis.
			float journeyProgress = (Time.time - startJumpingTime) / jumpAnimationTime;
			float journeyProgressDown = 1.0f - journeyProgress;
            float jumpVectorX;
            float jumpVectorZ;

            if (movementDirection.Equals("up"))
            {
                jumpVectorX = initialPosition.x;
                jumpVectorZ = initialPosition.z + journeyProgress;
            }
            else if (movementDirection.Equals("down"))
            {
                jumpVectorX = initialPosition.x;
                jumpVectorZ = initialPosition.z - journeyProgress;
            }
            else if (movementDirection.Equals("left"))
            {
                jumpVectorX = initialPosition.x - journeyProgress;
                jumpVectorZ = initialPosition.z;
            }
            else
            {
                jumpVectorX = initialPosition.x + journeyProgress;
                jumpVectorZ = initialPosition.z;
            }

            // Going up, height = start + sin(3πp/4)·1.414: 0 at p = 0, peak 1.414 at p = 2/3,
            // exactly 1 at p = 1. Going down, the same arc runs backwards from one level lower, so
            // it starts at the start height and ends 1 below it.
            if (coordinatesPosition.y > initialPosition.y)
            {
				transform.localPosition = new Vector3(jumpVectorX, initialPosition.y + (Mathf.Sin(((Mathf.PI * 3) * journeyProgress) / 4) * jumpMagnitude), jumpVectorZ);
            }
            else
            {
				transform.localPosition = new Vector3(jumpVectorX, (initialPosition.y - 1) + (Mathf.Sin(((Mathf.PI * 3) * journeyProgressDown) / 4) * jumpMagnitude), jumpVectorZ);
            }

            yield return null;
        }

        transform.localPosition = coordinatesPosition;

        PlayAnimationByIdx(0);

        if (onFinished != null)
        {
            onFinished();
        }

        yield return null;
    }

    public Coroutine RotatePlayer(CommandManager.CommandActions direction, Action onFinished = null, float syncStartAnimTime = -1)
    {
        Coroutine rotatePlayerRoutine = null;
        float saveAngle;
        // Yaw lies in [0, 360): a left turn first lifts exactly 0 to 360, so 0 becomes 270, and a
        // right turn wraps 360 back to 0, so 270 becomes 0.
        saveAngle = playerObject.localRotation.eulerAngles.y;

        if (direction == CommandManager.CommandActions.RotateLeft)
        {
            if (saveAngle <= 0)
            {
                saveAngle += 360f;
            }
            saveAngle -= 90.0f;
        }
        else
        {
            saveAngle += 90.0f;
            if (saveAngle >= 360)
            {
                saveAngle -= 360f;
            }
        }

        initialRotation = playerObject.transform.localRotation;
        // The target yaw is kept in finalRotation, which PlayCommands also snaps to if the turn
        // overruns its round.
        finalRotation = Quaternion.Euler(playerObject.transform.localPosition.x, saveAngle, playerObject.transform.localPosition.z);

        rotatePlayerRoutine = StartCoroutine(RotatePlayerAnimation(onFinished, syncStartAnimTime));
        PlayAnimationByIdx(3);
        
        return rotatePlayerRoutine;
    }

    IEnumerator RotatePlayerAnimation(Action onFinished = null, float syncStartAnimTime = -1)
    {
        float startRotationTime = Time.time;
        if (syncStartAnimTime >= 0)
        {
            startRotationTime = syncStartAnimTime;
        } 
        // 0.8 seconds at speed 1, the same length as a walk.
        float rotationAnimationTime = 0.8f / CommandManager.instance.GetAnimationSpeed();
        
        while (Time.time - startRotationTime <= rotationAnimationTime)
        {
            playerObject.transform.localRotation = Quaternion.Slerp(initialRotation, finalRotation, (Time.time - startRotationTime) / rotationAnimationTime);

            yield return null;
        }

        playerObject.transform.localRotation = finalRotation;
        PlayAnimationByIdx(0);

        if (onFinished != null)
        {
            onFinished();
        }

        yield return null;
    }

    /// <summary>
    /// Acts on the crystal stored by OnTriggerEnter. A name containing "collectable" is a good
    /// crystal and adds a star at once; anything else stored there is handled as bad. With nothing
    /// stored, it only reports completion.
    /// </summary>
    public void CollectCollectable(Action onFinished = null) {
        if (saveCollectableHit != null) {
            if (saveCollectableHit.name.Contains("collectable"))
            {
                StageResult.instance.AddStarCollect();
                StartCoroutine(CollectCrystalAnimation(saveCollectableHit, onFinished));
            }
            else
            {
                print("collected bad crystal");
                StartCoroutine(CollectBadCrystalAnim(saveCollectableHit, onFinished));
            }
        } else {
            if (onFinished != null)
            {
                onFinished();
            }
        }
        
    }

    /// <summary>
    /// Waits 0.5 s into the take animation, marks the crystal collected, then destroys it after
    /// another 0.5 s, or 0.05 s at speed 2; only the local player's character plays the sound.
    /// </summary>
    public IEnumerator CollectCrystalAnimation(GameObject crystal, Action onFinished = null) {
        PlayAnimationByIdx (4);
        yield return new WaitForSeconds(0.5f);
        crystal.transform.parent.GetComponent<CollectableItem>().CollectCrystal(true);
        float waitToDestroyAnimTime = 0.5f;
        if(CommandManager.instance.GetAnimationSpeed() == 2){
            waitToDestroyAnimTime = 0.05f;
        }
        yield return new WaitForSeconds(waitToDestroyAnimTime);
        Destroy(crystal);

        if(Singleton<AccountManager>.instance.PlayerNumber == playerNum){
            Singleton<AudioManager>.instance.PlayGetCrystalSound();
        }

        if (onFinished != null)
        {
            onFinished();
        }

        yield return null;
        // The log entry is written one frame after onFinished has run.
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_good_crystal");
    }

    /// <summary>
    /// A bad crystal ends the run: after 0.25 s and then 0.6 s more (0.3 s at speed 2), the
    /// simulation is stopped before onFinished is called.
    /// </summary>
    public IEnumerator CollectBadCrystalAnim(GameObject crystal, Action onFinished = null) {
        PlayAnimationByIdx(4);
        yield return new WaitForSeconds(0.25f);
        crystal.transform.parent.GetComponent<CollectableItem>().CollectCrystal(false);
        float timeToResetAnimation = 0.6f;
        if (CommandManager.instance.GetAnimationSpeed() == 2){
            timeToResetAnimation = 0.3f;
        }
        yield return new WaitForSeconds(timeToResetAnimation);

        CommandManager.instance.StopRunningSimulation(true);

        if (onFinished != null)
        {
            onFinished();
        }

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_bad_crystal");
    }

    /// <summary>
    /// Returns false when no crystal is stored or the stored one is bad.
    /// </summary>
    public bool CheckIfGoodCrystal(){
        bool isGoodCrystal = false;
        if (saveCollectableHit != null)
        {
            if(saveCollectableHit.name.Contains("collectable")){
                isGoodCrystal = true;
            }
        }
        return isGoodCrystal;
    }

    /// <summary>
    /// Names are matched as text: endPoint must match exactly and the others by substring, so one
    /// collider can hit several branches.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.name.Equals("endPoint"))
        {
            isAboveEndPoint = true;
			StageResult.instance.EndPointReached ();
        }
        if (other.name.Contains("Fire"))
        {
            print("death by fire");
        }
        if (other.name.Contains("Switch"))
        {
            other.transform.parent.GetComponent<FloorSwitchesAndDoor>().SwitchHit();
        }
        if (other.name.Contains("collectable") || other.name.Contains("badCrystal")) {
            // Kept for CollectCollectable; entering a second crystal trigger replaces the first.
            saveCollectableHit = other.gameObject;
            CollectableItem crystal = other.transform.parent.GetComponent<CollectableItem>();
            crystal.crystalAnimator.Play("Crystal_Ready",-1,0f);
        }
        // A magic box shows its crystal object and hides the box itself.
        if(other.name.Contains("magicBox")) {
            CollectableItem box = other.transform.parent.GetComponent<CollectableItem> ();
            box.crystalObject.SetActive(true);
            box.crystalBox.SetActive(false);
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.name.Equals("endPoint"))
        {
            isAboveEndPoint = false;
			StageResult.instance.EndPointLeave ();
        }
        // Broken floors break when the player leaves them, not on arrival.
        if (other.name.Contains("BrokenFloor"))
        {
            other.gameObject.GetComponent<BrokenTile>().BreakFloor();
        }
        if (other.name.Contains("collectable") || other.name.Contains("badCrystal")) {
            // Works on the stored crystal rather than other, then clears it so CollectCollectable
            // no longer sees it.
            saveCollectableHit.transform.parent.GetComponent<CollectableItem>().ChangeBallToCrystal();
            saveCollectableHit = null;
        }
    }

    /// <summary>
    /// Values 0 to 6 map to idle, walk, jump, turn, take, win and lose; any other value sets the
    /// speeds and plays nothing.
    /// </summary>
    public void PlayAnimationByIdx(int type)
    {
        PlayAnimation((AnimationType)type);
    }

    public void PlayAnimation(AnimationType type)
    {
        // Both animators follow the command speed and start the same named state from normalized
        // time 0, so body and suit move together.
        spaceSuitAnimator.speed = CommandManager.instance.GetAnimationSpeed();
        // The gender is read again here, so the animator always matches the account's current look
        // even if SetGenderAnimators has not run.
        if (Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Male || Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Undefined)
        {
            animator = genderAnimator[0];
            animator.speed = CommandManager.instance.GetAnimationSpeed();
            switch (type)
            {
                case AnimationType.Idle:
                    animator.Play("boy_idle", -1, 0.0f);
                    spaceSuitAnimator.Play("boy_idle", -1, 0.0f);
                    break;
                case AnimationType.Walk:
                    // Walk clips run 1.275 times faster, so at speed 2 both animators run at 2.55.
                    animator.speed = 1.275f * CommandManager.instance.GetAnimationSpeed();
                    spaceSuitAnimator.speed = 1.275f * CommandManager.instance.GetAnimationSpeed();
                    animator.Play("boy_walk", -1, 0.0f);
                    spaceSuitAnimator.Play("boy_walk", -1, 0.0f);
                    break;
                case AnimationType.Jump:
                    animator.Play("boy_jump", -1, 0.0f);
                    spaceSuitAnimator.Play("boy_jump", -1, 0.0f);
                    break;
                case AnimationType.Turn:
                    animator.Play("boy_turn", -1, 0.0f);
                    spaceSuitAnimator.Play("boy_turn", -1, 0.0f);
                    break;
                case AnimationType.Take:
                    animator.Play("boy_take", -1, 0.0f);
                    spaceSuitAnimator.Play("boy_take", -1, 0.0f);
                    break;
                case AnimationType.Win:
                    animator.Play("boy_win", -1, 0.0f);
                    spaceSuitAnimator.Play("boy_win", -1, 0.0f);
                    break;
                case AnimationType.Lose:
                    animator.Play("boy_lose", -1, 0.0f);
                    spaceSuitAnimator.Play("boy_lose", -1, 0.0f);
                    break;
                default:
                    break;
            }
        }
        else
        {
            animator = genderAnimator[1];
            animator.speed = CommandManager.instance.GetAnimationSpeed();
            switch (type)
            {
                case AnimationType.Idle:
                    animator.Play("girl_idle", -1, 0.0f);
                    spaceSuitAnimator.Play("girl_idle", -1, 0.0f);
                    break;
                case AnimationType.Walk:
                    spaceSuitAnimator.speed = 1.275f * CommandManager.instance.GetAnimationSpeed();
                    animator.speed = 1.275f * CommandManager.instance.GetAnimationSpeed();
                    animator.Play("girl_walk", -1, 0.0f);
                    spaceSuitAnimator.Play("girl_walk", -1, 0.0f);
                    break;
                case AnimationType.Jump:
                    animator.Play("girl_jump", -1, 0.0f);
                    spaceSuitAnimator.Play("girl_jump", -1, 0.0f);
                    break;
                case AnimationType.Turn:
                    animator.Play("girl_turn", -1, 0.0f);
                    spaceSuitAnimator.Play("girl_turn", -1, 0.0f);
                    break;
                case AnimationType.Take:
                    animator.Play("girl_take", -1, 0.0f);
                    spaceSuitAnimator.Play("girl_take", -1, 0.0f);
                    break;
                case AnimationType.Win:
                    animator.Play("girl_win", -1, 0.0f);
                    spaceSuitAnimator.Play("girl_win", -1, 0.0f);
                    break;
                case AnimationType.Lose:
                    animator.Play("girl_lose", -1, 0.0f);
                    spaceSuitAnimator.Play("girl_lose", -1, 0.0f);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Runs one command per round, with round i starting at startingTime + eachRoundTime·i; for
    /// example, startingTime 10 and eachRoundTime 1 make round 2 run from 12 to 13. Each motion
    /// gets its round start as the sync time, so a late start skips ahead instead of drifting.
    /// </summary>
    public IEnumerator PlayCommands(List<CommandManager.CommandActions> commandActionsList, float startingTime, float eachRoundTime, Action onFinished = null)
    {
        // Adds one frame of delay before the first command.
        yield return null;
        if (commandActionsList != null)
        {
            int totalRoundCount = commandActionsList.Count;
            bool isAnimFinished = false;
            // Shared callback that every motion calls on completion, refused steps and jumps
            // included.
            Action onAnimFinished = () =>
            {
                isAnimFinished = true;
            };

            int currentCountIndex = 0;
            while (currentCountIndex < totalRoundCount)
            {
                // Reaching the end point skips all remaining commands.
                if (isAboveEndPoint) break;

                isAnimFinished = false;
                CommandManager.CommandActions currentCommandAction = commandActionsList[currentCountIndex];
                Coroutine coroutineToStop = null;

                float thisRoundStartTime = startingTime + (eachRoundTime * currentCountIndex);
                float nextRoundStartTime = thisRoundStartTime + eachRoundTime;

				if (currentCommandAction == CommandManager.CommandActions.Stop)
				{
					PlayAnimationByIdx (0);
					onAnimFinished ();
				}else if (currentCommandAction == CommandManager.CommandActions.Forward)
                {
					bool playWalkingSound = false;
					// Only the local player's character plays the step sound.
					if (playerNum == Singleton<AccountManager>.instance.PlayerNumber) {
						playWalkingSound = true;
					}
					coroutineToStop = ForwardMotionAction(playWalkingSound, onAnimFinished, thisRoundStartTime);
                }
                else if (currentCommandAction == CommandManager.CommandActions.RotateLeft ||
                    currentCommandAction == CommandManager.CommandActions.RotateRight)
                {
					coroutineToStop = RotatePlayer(currentCommandAction, onAnimFinished, thisRoundStartTime);
                }
                else if (currentCommandAction == CommandManager.CommandActions.Jump)
                {
					coroutineToStop = JumpMotionAction(onAnimFinished, thisRoundStartTime);
                }
                else
                {
                    // Commands other than Stop, Forward, the turns and Jump count as done at once.
                    onAnimFinished();
                }

                // Waits out the rest of the round even if the motion finished early.
                while (Time.time < nextRoundStartTime)
                {
                    yield return null;
                }

                // An unfinished motion is cut off and the player is snapped to its already
                // committed tile and finalRotation, so the next round starts from a settled pose.
                if (isAnimFinished == false)
                {
                    if (coroutineToStop != null)
                    {
                        StopCoroutine(coroutineToStop);
                    }
                    SetPlayerPosition(tileX, tileY, tileZ, finalRotation);
                    yield return null;
                }

                currentCountIndex++;
            }
        }

        // Also reached with a null list, which plays idle and finishes at once.
        PlayAnimationByIdx(0);
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
