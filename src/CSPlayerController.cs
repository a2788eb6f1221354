/*
 * Drives one astronaut in the creative space by turning each action detail into a timed coroutine
 * that walks, turns, collects or simply waits, then invokes the supplied callback so the flow can
 * continue. Every duration is divided by the manager's animation speed, and PlayAnimation sets the
 * animator's speed to the same value so body animation and tweens stay in step. UpdateCurrentPos
 * stores the destination tile separately, while MoveForward, RotatePlayerAnimation and the collect
 * coroutines read currentPos when they start, so it must still hold the tile they begin from.
 * Trigger callbacks on the moving collider react to crystals, switches and boxes the character
 * passes. StopPlayerAction cancels every coroutine and clears the animator back to idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dallatix.Core;

/// <summary>
/// To handle whole meerkat character presented in the creative space
/// </summary>
public class CSPlayerController : PlayerCtrlBase
{
    // For identify this meerkat is presenting
    // which player (which idea / which program flow)
    public int playerNum;

    // The main object handling the whole character object movement / rotation
    public Transform playerObject;

    // Handle the movement collider / screen recording body gen
    public GameObject spacemanMovingObj;

    // Animation comtroller
    public Animator spaceSuitAnimator;

    // Animation type enum initial setting
    public AnimationType defaultAnimationType;

    /// <summary>
    /// Renderers whose material slots InitPlayer replaces per player: slot 1 of the helmet and slot
    /// 0 of the upper body.
    /// </summary>
    public SkinnedMeshRenderer spacemanHelmet;
    public SkinnedMeshRenderer spacemanUpper;

    /// <summary>
    /// Palettes indexed by playerIndex modulo their length, so indices wrap: with 3 materials,
    /// player index 4 takes material 1. An unassigned or empty array leaves that renderer as it is.
    /// </summary>
    public Material[] spacemanHelmetMaterials;
    public Material[] spacemanUpperMaterials;

    // Animation type enum
    public enum AnimationType
    {
        /// <summary>
        /// PlayAnimation maps each value to animator parameters; Jump and Lose set the same Fail
        /// bool and FailTrigger.
        /// </summary>
        Idle = 0,
        Walk = 1,
        Jump = 2,
        Turn = 3,
        Take = 4,
        Win = 5,
        Lose = 6,
    }
    /// <summary>
    /// Last type passed to PlayAnimation, read only to skip a repeated Idle request.
    /// </summary>
    private AnimationType currentAnimType;

    /// <summary>
    /// Equals 1 / sin(3π/4), about 1.414, the same factor JumpForward uses to scale its arc height.
    /// </summary>
    private float jumpMagnitude = 1f / Mathf.Sin(3 * Mathf.PI / 4);

    [Header("SFX")]
    public AudioSource audioSource;
    /// <summary>
    /// sfxes[0] is played as the step clip and sfxes[1] as the electrocution clip, so the array
    /// needs at least two entries.
    /// </summary>
    public AudioClip[] sfxes;

    /// <summary>
    /// Slot 0 must hold an int player number and slot 2 a bool for the collider; slot 1 is not read
    /// here, and a shorter array or other types make the casts throw.
    /// </summary>
    public override void InitAdditionalConfig(object[] additionalConfigArray)
    {
        playerNum = (int)additionalConfigArray[0];
        SetColliderActive((bool)additionalConfigArray[2]);
    }

    public override void ShowPlayer()
    {
        gameObject.SetActive(true);
    }

    public override void HidePlayer()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// SetPlayerPos also resets currentPos, so the stored tile matches the restored transform.
    /// </summary>
    public override void SetPlayerToInitPos()
    {
        SetPlayerPos(initialPos);
    }

    public override void StopPlayerAction()
    {
        // Stopping every coroutine also drops their pending onFinished callbacks, so an
        // interrupted command never reports completion.
        StopAllCoroutines();

        Singleton<GameUtil>.instance.StartSingleAnim(spaceSuitAnimator, "Spaceman_Idle", null);

        // Clears every bool and trigger PlayAnimation can set, so a trigger queued before the stop
        // cannot fire afterwards.
        spaceSuitAnimator.SetBool("Walk", false);
        spaceSuitAnimator.ResetTrigger("TurnRight");
        spaceSuitAnimator.ResetTrigger("TurnLeft");
        spaceSuitAnimator.SetBool("Fail", false);
        spaceSuitAnimator.ResetTrigger("FailTrigger");
        spaceSuitAnimator.ResetTrigger("Win");

        spaceSuitAnimator.SetBool("ForceIdle", false);

    }

    public override void PlayCommand(CommandDetails.CommandActions commandActions, System.Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
    }

    /// <summary>
    /// Each branch invokes onFinished once its coroutine ends, except the obstacle branch, which
    /// hands control to ResetPlayerBySteppingIntoTrap instead.
    /// </summary>
    protected override void PlayCommandDetailFlow(GameMapGeneralInfo.PlayerActionDetails playerActionDetails, System.Action onFinished)
    {
        switch (playerActionDetails.situation)
        {

            case GameMapGeneralInfo.PlayerActionSituation.Forward:
                // The destination is checked before moving: the character still walks onto the
                // obstacle tile, then is shocked for a fixed 3 seconds before the manager resets
                // it.
                if (((CSGameMapManager)GameMapManagerBase.Instance).GetIsObstaclePosition(playerActionDetails.destPos.position))
                {
                    ((CSCodingGameManager)CodingGameManagerBase.Instance).ReachObstacle();
                    StartCoroutine(MoveForward(playerActionDetails.destPos, isPlaySFX, () =>
                    {
                        StartCoroutine(ElectrocuteCharacterCoroutine((PlayerCtrlEnum.AnimFinishStatus status) =>
                        {
                            ((CSCodingGameManager)CodingGameManagerBase.Instance).ResetPlayerBySteppingIntoTrap();
                        }));
                    }));
                }
                else
                {
                    StartCoroutine(MoveForward(playerActionDetails.destPos, isPlaySFX, () =>
                    {
                        // Walk stays true throughout MoveForward; the caller clears it once the
                        // move ends.
                        spaceSuitAnimator.SetBool("Walk", false);

                        if (onFinished != null)
                        {
                            onFinished();
                        }
                    }));
                }
                break;
            case GameMapGeneralInfo.PlayerActionSituation.RotateLeft:
                StartCoroutine(RotatePlayerAnimation(playerActionDetails.destPos.direction, true, onFinished));
                break;
            case GameMapGeneralInfo.PlayerActionSituation.RotateRight:
                StartCoroutine(RotatePlayerAnimation(playerActionDetails.destPos.direction, false, onFinished));
                break;
            // Only good crystals reach CollectCollectable; CollectBadCrystal is grouped with the
            // wait cases below and just pauses.
            case GameMapGeneralInfo.PlayerActionSituation.CollectGoodCrystal:
                CollectCollectable(true, onFinished);
                break;
            // These situations move nothing: the character keeps its place for the same 0.8 /
            // speed pause used by a step.
            case GameMapGeneralInfo.PlayerActionSituation.FallToWater:
            case GameMapGeneralInfo.PlayerActionSituation.FallToGround:
            case GameMapGeneralInfo.PlayerActionSituation.HitWall:
            case GameMapGeneralInfo.PlayerActionSituation.JumpUp:
            case GameMapGeneralInfo.PlayerActionSituation.JumpDown:
            case GameMapGeneralInfo.PlayerActionSituation.JumpToSameLevel:
            case GameMapGeneralInfo.PlayerActionSituation.CollectBadCrystal:
            case GameMapGeneralInfo.PlayerActionSituation.Idle:
                StartCoroutine(PlayWaitAnim(onFinished));
                break;
        }
    }

    public override void UpdateCurrentPos(GameMapGeneralInfo.PlayerActionDetails playerActionDetails)
    {
        switch (playerActionDetails.situation)
        {
            // Only moves, rotations and jumps change the stored tile; collecting, falling, hitting
            // walls and idling leave currentPos as it was.
            case GameMapGeneralInfo.PlayerActionSituation.RotateLeft:
            case GameMapGeneralInfo.PlayerActionSituation.RotateRight:
            case GameMapGeneralInfo.PlayerActionSituation.JumpUp:
            case GameMapGeneralInfo.PlayerActionSituation.JumpDown:
            case GameMapGeneralInfo.PlayerActionSituation.Forward:
                UpdateCurrentPos(playerActionDetails.destPos);
                break;
        }
    }

    public override void DoEndGameAction()
    {
        // Stopping first keeps leftover coroutines and triggers from overriding the Win trigger.
        StopPlayerAction();
        PlayAnimation(AnimationType.Win);
    }

    public override bool CheckCurrentIfCondition(CommandDetails.IfTypeEnum ifType)
    {
        // Evaluates the if-condition against the tile and direction the player currently occupies.
        return GameMapManagerBase.Instance.CheckIfCondition(base.GetCurrentPos(), ifType);
    }

    public override void InitPlayer(CodingGameManagerBase codingGameManager, int playerId, GameMapGeneralInfo.PlayerPositionAndDirection initPos, bool isPlaySFX, int playerIndex = 0)
    {
        // The base initialiser receives the manager that PlayAnimation reads the speed from.
        // Passing true makes the default animation play even when it is Idle.
        base.InitPlayer(codingGameManager, playerId, initPos, isPlaySFX, playerIndex);
        PlayAnimation(defaultAnimationType, true);

        if (null != spacemanHelmetMaterials && spacemanHelmetMaterials.Length > 0)
        {
            int newMaterialIndex = playerIndex % spacemanHelmetMaterials.Length;

            // Renderer.materials returns a copy of the array, so the whole array is rebuilt and
            // assigned back. A helmet with a single slot never reaches index 1 and keeps its look.
            Material[] copyHelmetMaterials = new Material[spacemanHelmet.materials.Length];
            for (int i = 0; i < copyHelmetMaterials.Length; i++)
                if (i == 1)
                {
                    copyHelmetMaterials[i] = spacemanHelmetMaterials[newMaterialIndex];
                }
                else
                {
                    copyHelmetMaterials[i] = spacemanHelmet.materials[i];
                }

            spacemanHelmet.materials = copyHelmetMaterials;
        }

        if (null != spacemanUpperMaterials && spacemanUpperMaterials.Length > 0)
        {
            int newMaterialIndex = playerIndex % spacemanUpperMaterials.Length;

            // Same rebuild for the upper body, replacing slot 0 instead of slot 1.
            Material[] copyHelmetMaterials = new Material[spacemanUpper.materials.Length];
            for (int i = 0; i < copyHelmetMaterials.Length; i++)
                if (i == 0)
                {
                    copyHelmetMaterials[i] = spacemanUpperMaterials[newMaterialIndex];
                }
                else
                {
                    copyHelmetMaterials[i] = spacemanUpper.materials[i];
                }

            spacemanUpper.materials = copyHelmetMaterials;
        }
    }

    public void SetColliderActive(bool isActive)
    {
        // Expects a CapsuleCollider on spacemanMovingObj; that collider fires the trigger
        // callbacks below, so disabling it stops crystal, switch and box reactions.
        spacemanMovingObj.GetComponent<CapsuleCollider>().enabled = isActive;
    }

    private void SetPlayerPos(GameMapGeneralInfo.PlayerPositionAndDirection initPos)
    {
        // The transform comes from the argument, while currentPos comes from initialPos;
        // SetPlayerToInitPos passes initialPos, so both match there.
        transform.localPosition = GameMapManagerBase.Instance.ConvertToGameBaseCoor(initPos.position);
        playerObject.transform.localRotation = GameMapGeneralInfo.GetPlayerRotationQuaternion(initPos.direction);
        currentPos = initialPos;
    }

    IEnumerator PlayWaitAnim(System.Action onFinished = null)
    {
        // Pause of 0.8 s scaled by speed: at speed 2 it lasts 0.4 s.
        float animationTime = 0.8f / codingGameManager.GetAnimSpeed();

        yield return new WaitForSeconds(animationTime);

        if (onFinished != null)
        {
            onFinished();
        }
    }

    IEnumerator MoveForward(GameMapGeneralInfo.PlayerPositionAndDirection destPos, bool playWalkingSound, System.Action onFinished = null)
    {
        float startWalkingTime = Time.time;
        var tempInitPos = currentPos.position;
        Vector3 initialPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(currentPos.position);
        Vector3 destPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(destPos.position);

        // Faces the destination direction at once, then tweens position linearly over 0.8 / speed
        // seconds.
        playerObject.transform.localRotation = GameMapGeneralInfo.GetPlayerRotationQuaternion(destPos.direction);
        float animationTime = 0.8f / codingGameManager.GetAnimSpeed();

        // The step sound needs both the caller's flag and a saved useSound of 1; a missing
        // preference reads as 0, so sound is off by default.
        if (playWalkingSound && PlayerPrefs.GetInt("useSound") == 1)
        {
            PlayStepSound();
        }
        PlayAnimation(AnimationType.Walk);
        // Reports leaving the starting tile, captured before the tween so it names the tile being
        // left.
        GameMapManagerBase.Instance.PostLeavingActionFromTile(tempInitPos);

        while ((Time.time - startWalkingTime) <= animationTime)
        {
            transform.localPosition = Vector3.Lerp(initialPosInMap, destPosInMap, (Time.time - startWalkingTime) / animationTime);
            yield return null;
        }

        // Snaps to the exact destination, since the last frame inside the loop usually stops short
        // of fraction 1.
        transform.localPosition = destPosInMap;
        if (onFinished != null)
        {
            onFinished();
        }
    }
    IEnumerator RotatePlayerAnimation(GameMapGeneralInfo.Direction destRotation, bool isRotateLeft, System.Action onFinished = null)
    {
        float startRotationTime = Time.time;
        // Starts from the stored direction and slerps to the target over 1 / speed seconds. Slerp
        // takes the shorter arc, so isRotateLeft only picks the animator trigger, not the path.
        Quaternion initialRotationInMap = GameMapGeneralInfo.GetPlayerRotationQuaternion(currentPos.direction);
        Quaternion destRotationInMap = GameMapGeneralInfo.GetPlayerRotationQuaternion(destRotation);

        float rotationAnimationTime = 1 / codingGameManager.GetAnimSpeed();

        PlayAnimation(AnimationType.Turn, false, isRotateLeft);

        while ((Time.time - startRotationTime) <= rotationAnimationTime)
        {
            playerObject.transform.localRotation = Quaternion.Slerp(initialRotationInMap, destRotationInMap, (Time.time - startRotationTime) / rotationAnimationTime);
            yield return null;
        }

        playerObject.transform.localRotation = destRotationInMap;

        if (onFinished != null)
        {
            onFinished();
        }
        yield return null;
    }


    /// <summary>
    /// Horizontal offset equals progress, so a jump covers exactly one local unit along the facing
    /// axis while y follows a sine arc. Any direction other than Up, Down or Left is treated as
    /// Right.
    /// </summary>
    IEnumerator JumpForward(GameMapGeneralInfo.PlayerPositionAndDirection destPos, System.Action onFinished = null)
    {
        var tempInitPos = currentPos.position;

        Vector3 initialPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(currentPos.position);
        Vector3 destPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(destPos.position);

        float tileDeltaY = System.Math.Abs(initialPosInMap.y - destPosInMap.y);
        // sin(3π/4) ≈ 0.707, so at full progress sin(3π/4) · jumpDeltaY equals tileDeltaY exactly
        // and the arc lands on the tile height. A same-level jump gives 0 and stays flat.
        float jumpDeltaY = tileDeltaY / Mathf.Sin(3 * Mathf.PI / 4);

        float startJumpingTime = Time.time;
        float jumpAnimationTime = 0.65f / codingGameManager.GetAnimSpeed();

        PlayAnimation(AnimationType.Jump);
        GameMapManagerBase.Instance.PostLeavingActionFromTile(tempInitPos);
        while ((Time.time - startJumpingTime) <= jumpAnimationTime)
        {
            float journeyProgress = (Time.time - startJumpingTime) / jumpAnimationTime;
            float journeyProgressDown = 1 - journeyProgress;

            float jumpVectorX, jumpVectorZ;
            switch (destPos.direction)
            {
                case GameMapGeneralInfo.Direction.Up:
                    jumpVectorX = initialPosInMap.x;
                    jumpVectorZ = initialPosInMap.z + journeyProgress;
                    break;
                case GameMapGeneralInfo.Direction.Down:
                    jumpVectorX = initialPosInMap.x;
                    jumpVectorZ = initialPosInMap.z - journeyProgress;
                    break;
                case GameMapGeneralInfo.Direction.Left:
                    jumpVectorX = initialPosInMap.x - journeyProgress;
                    jumpVectorZ = initialPosInMap.z;
                    break;
                default: // Right
                    jumpVectorX = initialPosInMap.x + journeyProgress;
                    jumpVectorZ = initialPosInMap.z;
                    break;
            }

            // Example with a 1-unit rise: jumpDeltaY ≈ 1.414, y peaks at start + 1.414 when
            // progress is 2/3 and ends at start + 1. Going down uses 1 − progress, so y begins at
            // start and ends at start − 1.
            if (destPosInMap.y > initialPosInMap.y)
            {
                // Going up
                transform.localPosition = new Vector3(jumpVectorX, initialPosInMap.y + Mathf.Sin(3 * Mathf.PI * journeyProgress / 4) * jumpDeltaY, jumpVectorZ);
            }
            else
            {
                // Going down
                transform.localPosition = new Vector3(jumpVectorX, initialPosInMap.y - tileDeltaY + Mathf.Sin(3 * Mathf.PI * journeyProgressDown / 4) * jumpDeltaY, jumpVectorZ);
            }
            yield return null;
        }

        transform.localPosition = destPosInMap;
        if (onFinished != null)
        {
            onFinished();
        }
        yield return null;
    }

    private void CollectCollectable(bool isGoodCrystal, System.Action onFinished = null)
    {
        if (isGoodCrystal)
        {
            // The crystal is counted before the animation starts, so the count rises even if the
            // coroutine is stopped midway.
            CSGameResult.Instance.AddStarCollect();
            StartCoroutine(CollectCrystalAnimation(onFinished));
        }
        else
            StartCoroutine(CollectBadCrystalAnim(onFinished));
    }

    IEnumerator CollectCrystalAnimation(System.Action onFinished = null)
    {
        var collectablePos = currentPos.position;
        // Looks up the item on the current tile, so currentPos must already be the crystal's tile.
        // If none is found, onFinished still runs so the flow does not stall.
        CollectableItem collectableItem = GameMapManagerBase.Instance.GetCollectableItem(collectablePos);

        if (collectableItem == null)
        {
            Debug.LogError("Should not go to this case. Please check.");
            if (onFinished != null)
            {
                onFinished();
            }
            yield break;
        }

        PlayAnimation(AnimationType.Take);

        // Waits 0.917 / speed seconds for the pick-up animation before the crystal reacts.
        yield return new WaitForSeconds(0.917f / codingGameManager.GetAnimSpeed());

        collectableItem.CollectCrystal(true);

        // The destroy delay is a fixed 0.5 s, not scaled by speed, except at exactly speed 2.5,
        // where it drops to 0.05 s.
        float waitToDestroyTime = 0.5f;
        
        if(codingGameManager.GetAnimSpeed() == 2.5f)
        {
            waitToDestroyTime = 0.05f;
        }
        
        yield return new WaitForSeconds(waitToDestroyTime);

        GameMapManagerBase.Instance.DestroyCollectable(collectablePos);

        // Only the instance whose playerNum matches the account's player number plays the crystal
        // sound.
        if (Singleton<AccountManager>.instance.PlayerNumber == playerNum)
        {
            Singleton<AudioManager>.instance.PlayGetCrystalSound();
        }
        
        if (onFinished != null)
        {
            onFinished();
        }

        // The log event is sent one frame after onFinished, so the next step may already have
        // begun.
        yield return null;
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_good_crystal");


    }

    IEnumerator CollectBadCrystalAnim(System.Action onFinished = null)
    {
        var collectablePos = currentPos.position;
        // Same lookup and fallback as the good-crystal path, but nothing is counted or destroyed.
        // The delays are a fixed 0.25 s, then 0.6 s, or 0.3 s at exactly speed 2.5.
        CollectableItem collectableItem = GameMapManagerBase.Instance.GetCollectableItem(collectablePos);

        if (collectableItem == null)
        {
            Debug.LogError("Should not go to this case. Please check.");
            if (onFinished != null)
            {
                onFinished();
            }
            yield break;
        }

        PlayAnimation(AnimationType.Take);

        yield return new WaitForSeconds(0.25f);

        collectableItem.CollectCrystal(false);

        float timeToReset = 0.6f;
        
        if (codingGameManager.GetAnimSpeed() == 2.5f)
        {
            timeToReset = 0.3f;
        }
        

        yield return new WaitForSeconds(timeToReset);

        if (onFinished != null)
        {
            onFinished();
        }

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_bad_crystal");
    }


    IEnumerator ElectrocuteCharacterCoroutine(System.Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        PlayElectrocuteSound();
        spaceSuitAnimator.SetBool("Walk", false);
        spaceSuitAnimator.SetTrigger("Die");
        GetComponent<AudioSource>().Play();
        // Waits a fixed 3 s, unscaled by speed, then reports Reset.
        yield return new WaitForSeconds(3.0f);
        if (onFinished != null)
        {
            onFinished(PlayerCtrlEnum.AnimFinishStatus.Reset);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Reactions depend on names containing these substrings, and each match reads a component
        // from the collider's parent. The checks are not exclusive, so one collider can match
        // several.
        if (other.name.Contains("Fire"))
        {
            print("death by fire");
        }

        if (other.name.Contains("Switch"))
        {
            // The switch script sits on the parent, so the switch collider must be a direct child
            // of a FloorSwitchesAndDoor object.
            other.transform.parent.GetComponent<FloorSwitchesAndDoor>().SwitchHit();
        }

        //If the player has gotten into contact with a collectable or bad crystal,
        //the crystalAnimator changes to the collectable ready animation.
        if (other.name.Contains("collectable") || other.name.Contains("badCrystal")) {
            CollectableItem crystalAnimator = other.transform.parent.GetComponent<CollectableItem>();
             crystalAnimator.crystalAnimator.Play("Crystal_Ready", -1, 0f);
        }

        if(other.name.Contains("magicBox"))
        {
            CollectableItem magicBox = other.transform.parent.GetComponent<CollectableItem>();
            // Touching a magic box reveals its crystal and hides the box; OnTriggerExit does not
            // undo this.
            magicBox.crystalObject.SetActive(true);
            magicBox.crystalBox.SetActive(false);
        }
    }

    //Called when the player moves away from a collectable or bad crystal,
    //the crystal changes back to normal
    private void OnTriggerExit(Collider other)
    {
        // Leaving a crystal's trigger calls ChangeBallToCrystal on the same parent component whose
        // ready animation OnTriggerEnter started.
        if (other.name.Contains("collectable") || other.name.Contains("badCrystal")) {
            CollectableItem crystalAnimator = other.transform.parent.GetComponent<CollectableItem>();
            crystalAnimator.ChangeBallToCrystal();}
    }

    private void PlayAnimation(AnimationType type, bool isFirstAnim = false, bool isTurnLeft = false)
    {
        // A repeated Idle is skipped unless isFirstAnim forces it; other types always replay.
        if (isFirstAnim == false && type == AnimationType.Idle && currentAnimType == type)
        {
            Debug.Log("Already idle. Do not play animation again.");
            return;
        }
        
        // Matches the animator to the same speed factor that divides the coroutine timings.
        spaceSuitAnimator.speed = codingGameManager.GetAnimSpeed();

        switch (type)
        {
            case AnimationType.Idle:
                // Idle only clears ForceIdle; Walk and pending triggers are cleared by
                // StopPlayerAction, not here.
                spaceSuitAnimator.SetBool("ForceIdle", false);
                break;
            case AnimationType.Walk:
                spaceSuitAnimator.SetBool("Walk", true);
                break;
            case AnimationType.Turn:
                if (isTurnLeft)
                {
                    spaceSuitAnimator.SetTrigger("TurnLeft");
                }
                    
                else
                {
                    spaceSuitAnimator.SetTrigger("TurnRight");
                }
                break;
            case AnimationType.Take:
                spaceSuitAnimator.SetTrigger("Collect");
                break;
            case AnimationType.Win:
                spaceSuitAnimator.SetTrigger("Win");
                break;
            case AnimationType.Jump:
            case AnimationType.Lose:
                spaceSuitAnimator.SetBool("Fail", true);
                spaceSuitAnimator.SetTrigger("FailTrigger");
                break;
        }

        currentAnimType = type;
    }

    private void PlayStepSound()
    {
        // Stopping before swapping clips makes the new clip start from the beginning even if the
        // other was playing.
        audioSource.Stop();
        audioSource.clip = sfxes[0];
        audioSource.Play();
    }

    private void PlayElectrocuteSound()
    {
        audioSource.Stop();
        audioSource.clip = sfxes[1];
        audioSource.Play();
    }
}
