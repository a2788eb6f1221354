/*
 * Drives one spacesuit character through the steps the coding game hands it. PlayCommandDetailFlow
 * picks a coroutine for each situation. The coroutine animates position or rotation over a time
 * scaled by the game's animation speed, then calls the caller's onFinished so the next step can
 * start. UpdateCurrentPos is a separate call that stores the map position, and only for successful
 * moves and turns. PlayAnimation is the one place that sets Animator parameters, while
 * StopPlayerAction cancels every coroutine and clears those parameters. Trigger callbacks react to
 * named map objects the character touches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// codingGameManager, currentPos, initialPos, playerId and isPlaySFX come from PlayerCtrlBase;
/// every animation path reads codingGameManager.GetAnimSpeed, so it must be set before any step or
/// PlayAnimation call.
/// </summary>
public class CRCollabPlayerController : PlayerCtrlBase
{
    //============================================
    public enum AnimationType
    {
        Idle = 0,
        Walk = 1,
        Jump = 2,
        Turn = 3,
        Take = 4,
        Win = 5,
        Lose = 6
    }

    /// <summary>
    /// Compared with AccountManager's PlayerNumber so that only the matching character plays the
    /// crystal pickup sound; set from the first entry of the additional config.
    /// </summary>
    public int playerNum;
    /// <summary>
    /// Child that carries the facing rotation; the root transform only carries the map position, so
    /// turns never touch transform.localRotation.
    /// </summary>
    public Transform playerObject;
    private Animator animator;
    public Animator spaceSuitAnimator;
    public Animator characterStartAnimator;
    /// <summary>
    /// Played with isFirstAnim set during InitPlayer, so it is applied even when it is Idle.
    /// </summary>
    public AnimationType defaultAnimationType;

    /// <summary>
    /// Index 0 is shown for Male or Undefined users and index 1 otherwise, so at least two entries
    /// are needed.
    /// </summary>
    public GameObject[] genderSpaceman;
    public SkinnedMeshRenderer spacemanHelmet;
    public SkinnedMeshRenderer spacemanUpper;
    public SkinnedMeshRenderer spacemanLower;
    /// <summary>
    /// Each material array is indexed by playerIndex modulo its length, so players past the end of
    /// an array reuse its colours.
    /// </summary>
    public Material[] spacemanHelmetMaterials;
    public Material[] spacemanUpperMaterials;
    public Material[] spacemanLowerMaterials;
    [Space(10)]
    public AudioSource stepSound;
    /// <summary>
    /// Receives SignFail when a step cannot be done, and SignOff when the display time ends or
    /// actions are stopped.
    /// </summary>
    public Animator popupSignAnimator;


    // For animating purpose during jumping
    private float jumpMagnitude = 1 / (float)Math.Sin(3 * Math.PI / 4);

    // In-game animation logic.
    AnimationType currentAnimType;

    //===============================================
    public override void InitAdditionalConfig(object[] additionalConfigArray)
    {
        // Index 0 must hold an int and index 2 a bool, or the unboxing casts throw; index 1 is not
        // read here.
        playerNum = (int)additionalConfigArray[0];
        SetColliderActive((bool)additionalConfigArray[2]);
    }

    public override void ShowPlayer()
    {
        gameObject.SetActive(true);

        // animation when entering the stage
        if (characterStartAnimator.enabled) spaceSuitAnimator.SetTrigger("Enter");

    }
    public override void HidePlayer()
    {
        gameObject.SetActive(false);
    }

    public override void SetPlayerToInitPos()
    {
        SetPlayerPos(initialPos);

        // isFirstAnim is false, so nothing is sent to the Animator when the last recorded
        // animation was already Idle.
        PlayAnimation(AnimationType.Idle, false);
    }

    public override void StopPlayerAction()
    {
        // Cancels every coroutine on this component, including pending move, jump, collect and
        // sign ones, so their onFinished callbacks and final snaps to the destination never run.
        StopAllCoroutines();
        

        // Each Animator bool is reset and each trigger cleared, so a trigger set before the stop
        // cannot fire once the character is idle again.
        Singleton<Dallatix.Core.GameUtil>.instance.StartSingleAnim(spaceSuitAnimator, "Spaceman_Idle", null);
        spaceSuitAnimator.SetBool("Walk", false);
        spaceSuitAnimator.ResetTrigger("TurnRight");
        spaceSuitAnimator.ResetTrigger("TurnLeft");
        spaceSuitAnimator.SetBool("Fail", false);
        spaceSuitAnimator.ResetTrigger("FailTrigger");
        spaceSuitAnimator.ResetTrigger("Win");
        spaceSuitAnimator.SetBool("ForceIdle", false);


        // SignOff is sent even if no sign is showing, because the sign coroutine that would have
        // sent it was just cancelled.
        popupSignAnimator.SetTrigger("SignOff");
    }

    public override void PlayCommand(CommandDetails.CommandActions commandActions, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        
    }

    // Player action when a command is pressed.
    protected override void PlayCommandDetailFlow(GameMapGeneralInfo.PlayerActionDetails playerActionDetails, Action onFinished)
    {
        // Every handled situation calls onFinished once its coroutine ends, which lets the caller
        // run the next step; the stored position is changed separately through UpdateCurrentPos.
        switch (playerActionDetails.situation)
        {
            case GameMapGeneralInfo.PlayerActionSituation.Forward:
                // Walk is a bool, not a trigger, and PlayAnimation(Idle) does not clear it, so
                // this callback clears it before handing control back.
                StartCoroutine(MoveForward(playerActionDetails.destPos, isPlaySFX, () => {spaceSuitAnimator.SetBool("Walk", false); onFinished?.Invoke();}));
                break;

            case GameMapGeneralInfo.PlayerActionSituation.RotateLeft:
                // destPos.direction is already the facing after the turn; the bool only picks the
                // left or the right turn trigger.
                StartCoroutine(RotatePlayerAnimation(playerActionDetails.destPos.direction, true, onFinished));
                break;

            case GameMapGeneralInfo.PlayerActionSituation.RotateRight:
                StartCoroutine(RotatePlayerAnimation(playerActionDetails.destPos.direction, false, onFinished));
                break;

            case GameMapGeneralInfo.PlayerActionSituation.JumpUp:
            case GameMapGeneralInfo.PlayerActionSituation.JumpDown:
                // Up and down jumps share one coroutine, which compares the two tile heights to
                // choose the arc.
                StartCoroutine(JumpForward(playerActionDetails.destPos, onFinished));
                break;

            case GameMapGeneralInfo.PlayerActionSituation.CollectGoodCrystal:
                CollectCollectable(true, onFinished);
                break;

            case GameMapGeneralInfo.PlayerActionSituation.CollectBadCrystal:
                CollectCollectable(false, onFinished);
                break;

            case GameMapGeneralInfo.PlayerActionSituation.FallToWater:
            case GameMapGeneralInfo.PlayerActionSituation.FallToGround:
            case GameMapGeneralInfo.PlayerActionSituation.HitWall:
            case GameMapGeneralInfo.PlayerActionSituation.JumpToSameLevel:
                // A failed step keeps the character in place: the sign, if assigned, shows for the
                // same 0.8 / speed seconds as the wait, e.g. 0.4 s at speed 2.
                if (popupSignAnimator)
                {
                    StartCoroutine(PlayCannotWalkPopupSignCoroutine(0.8f / codingGameManager.GetAnimSpeed()));
                }
                StartCoroutine(PlayWaitAnim(onFinished));
                break;
            case GameMapGeneralInfo.PlayerActionSituation.Idle:
                StartCoroutine(PlayWaitAnim(onFinished));
                break;
        }
    }

    public override void UpdateCurrentPos(GameMapGeneralInfo.PlayerActionDetails playerActionDetails)
    {
        switch (playerActionDetails.situation)
        {
            // Only moves and turns that succeeded change the stored position and facing;
            // collections and failed steps leave it unchanged.
            case GameMapGeneralInfo.PlayerActionSituation.JumpUp:
            case GameMapGeneralInfo.PlayerActionSituation.JumpDown:
            case GameMapGeneralInfo.PlayerActionSituation.Forward:
            case GameMapGeneralInfo.PlayerActionSituation.RotateLeft:
            case GameMapGeneralInfo.PlayerActionSituation.RotateRight:
                UpdateCurrentPos(playerActionDetails.destPos);
                break;
            default:
                // Actually there's no need to update position if the action didn't succeed.
                break;
        }
    }

    public override void DoEndGameAction()
    {
        // Stopping first cancels any running step and clears Animator parameters before the Win
        // trigger is set.
        StopPlayerAction();
        PlayAnimation(AnimationType.Win);
    }

    public override bool CheckCurrentIfCondition(CommandDetails.IfTypeEnum ifType)
    {
        // The map manager tests the stored current position, so the result reflects only steps
        // stored through UpdateCurrentPos.
        return GameMapManagerBase.Instance.CheckIfCondition(GetCurrentPos(), ifType);
    }

    public override void InitPlayer(CodingGameManagerBase codingGameManager, int playerId, GameMapGeneralInfo.PlayerPositionAndDirection initPos, bool isPlaySFX, int playerIndex = 0)
    {
        base.InitPlayer(codingGameManager, playerId, initPos, isPlaySFX, playerIndex);

        SetGenderAnimators();

        // currentAnimType starts as Idle (value 0), so without isFirstAnim an Idle default would
        // be dropped as a repeat.
        PlayAnimation(defaultAnimationType, true, false);


        // Colour
        if (spacemanHelmetMaterials != null && spacemanHelmetMaterials.Length > 0)
        {
            // Example: with three helmet materials and playerIndex 4 the index is 1; only material
            // slot 1 of the helmet is replaced, and the other slots keep their current materials.
            int index = playerIndex % spacemanHelmetMaterials.Length;
            // Renderer.materials returns a copy, so the slots are filled in a new array that is
            // assigned back as a whole.
            Material[] tempMaterials = new Material[spacemanHelmet.materials.Length];
            for (int i = 0; i < tempMaterials.Length; i++)
            {
                if (i == 1) tempMaterials[i] = spacemanHelmetMaterials[index];
                else tempMaterials[i] = spacemanHelmet.materials[i];
            }
            spacemanHelmet.materials = tempMaterials;
        }

        if (spacemanUpperMaterials != null && spacemanUpperMaterials.Length > 0)
        {
            int index = playerIndex % spacemanUpperMaterials.Length;
            Material[] tempMaterials = new Material[spacemanUpper.materials.Length];
            for (int i = 0; i < tempMaterials.Length; i++)
            {
                // The upper and lower suit parts replace slot 0, not slot 1.
                if (i == 0) tempMaterials[i] = spacemanUpperMaterials[index];
                else tempMaterials[i] = spacemanUpper.materials[i];
            }
            spacemanUpper.materials = tempMaterials;
        }

        if (spacemanLower != null && spacemanLowerMaterials.Length > 0)
        {
            int index = playerIndex % spacemanLowerMaterials.Length;
            Material[] tempMaterials = new Material[spacemanLower.materials.Length];
            for (int i = 0; i < tempMaterials.Length; i++)
            {
                if (i == 0) tempMaterials[i] = spacemanLowerMaterials[index];
                else tempMaterials[i] = spacemanLower.materials[i];
            }
            spacemanLower.materials = tempMaterials;
        }
    }

    public void SetCharacterStartAnimatorEnable(bool isEnable)
    {
        characterStartAnimator.enabled = isEnable;
    }

    public void SetColliderActive(bool isActive)
    {
        // Needs a BoxCollider on this object, or GetComponent returns null and this line throws.
        GetComponent<BoxCollider>().enabled = isActive;
    }

    private void SetGenderAnimators()
    {
        if (Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Male
            || Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Undefined)
        {
            genderSpaceman[0].SetActive(true);
            genderSpaceman[1].SetActive(false);
        }
        else
        {
            genderSpaceman[0].SetActive(false);
            genderSpaceman[1].SetActive(true);
        }
    }

    // Set player position and directions according to initial position.
    private void SetPlayerPos(GameMapGeneralInfo.PlayerPositionAndDirection initPos)
    {
        // Player Position
        transform.localPosition = GameMapManagerBase.Instance.ConvertToGameBaseCoor(initPos.position);

        // Player Direction
        playerObject.transform.localRotation = GameMapGeneralInfo.GetPlayerRotationQuaternion(initPos.direction);

        currentPos = initialPos;
    }

    //=============================
    // Animation
    //=============================
    IEnumerator PlayWaitAnim(Action onFinished = null)
    {
        // 0.8 seconds at animation speed 1; the wait gets shorter as the speed rises.
        float animationTime = 0.8f / codingGameManager.GetAnimSpeed();
        // Usually does nothing, because PlayAnimation drops a repeated Idle.
        PlayAnimation(AnimationType.Idle);
        yield return new WaitForSeconds(animationTime);
        onFinished?.Invoke();
    }

    IEnumerator MoveForward(GameMapGeneralInfo.PlayerPositionAndDirection destPos, bool playWalkingSound, Action onFinished = null)
    {
        // For managing player position transition
        float startWalkingTime = Time.time;
        // Captured before the first yield, so the start tile stays fixed even if currentPos
        // changes while the walk runs.
        Position tempInitPos = currentPos.position;
        Vector3 initialPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(currentPos.position);
        Vector3 destPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(destPos.position);

        // The facing snaps to the destination direction at once instead of turning gradually.
        playerObject.transform.localRotation = GameMapGeneralInfo.GetPlayerRotationQuaternion(destPos.direction);

        // Animation
        float animationTime = 0.8f / codingGameManager.GetAnimSpeed();
        // Sound needs both the isPlaySFX flag passed in and the useSound preference equal to 1.
        if (playWalkingSound && PlayerPrefs.GetInt("useSound") == 1) 
            PlayStepSound();
        PlayAnimation(AnimationType.Walk);
        

        // Event while moving
        GameMapManagerBase.Instance.PostLeavingActionFromTile(tempInitPos);

        // Linear interpolation over animationTime: at speed 2 the step lasts 0.4 s, and after 0.1
        // s the character is a quarter of the way. The last frame can go past 1, which
        // Vector3.Lerp clamps.
        while (Time.time - startWalkingTime <= animationTime)
        {
            transform.localPosition = Vector3.Lerp(initialPosInMap, destPosInMap, (Time.time - startWalkingTime) / animationTime);

            yield return null;
        }

        // Need this because of floating-point accuracy
        transform.localPosition = destPosInMap;

        PlayAnimation(AnimationType.Idle);

        onFinished?.Invoke();
    }

    // onFinished needed since if action fails, it'll start the next action to null object.
    IEnumerator RotatePlayerAnimation(GameMapGeneralInfo.Direction destRotation, bool isTurnLeft, Action onFinished = null)
    {
        // For managing player direction transition
        float startRotationTime = Time.time;
        // Starts from the stored facing, not the transform's current rotation, so the stored
        // facing must still be the one from before this turn.
        Quaternion initialRotationInMap = GameMapGeneralInfo.GetPlayerRotationQuaternion(currentPos.direction);
        Quaternion destRotationInMap = GameMapGeneralInfo.GetPlayerRotationQuaternion(destRotation);

        // Rotation animation
        float rotationAnimationTime = 0.8f / codingGameManager.GetAnimSpeed();
        PlayAnimation(AnimationType.Turn, false, isTurnLeft);
        while (Time.time - startRotationTime <= rotationAnimationTime)
        {
            // Slerp follows the shorter arc between the two facings, with progress elapsed /
            // rotationAnimationTime.
            playerObject.transform.localRotation = Quaternion.Slerp(initialRotationInMap, destRotationInMap, (Time.time - startRotationTime) / rotationAnimationTime);

            yield return null;
        }

        // Need this because of floating-point accuracy
        playerObject.transform.localRotation = destRotationInMap;

        PlayAnimation(AnimationType.Idle);

        onFinished?.Invoke();

        yield return null;
    }

    IEnumerator JumpForward(GameMapGeneralInfo.PlayerPositionAndDirection destPos, Action onFinished = null)
    {
        // For managing player position transition
        Position tempInitPos = currentPos.position;
        Vector3 initialPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(currentPos.position);
        Vector3 destPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(destPos.position);

        // Height difference in map units, positive for both upward and downward jumps.
        float tileDeltaY = Math.Abs(initialPosInMap.y - destPosInMap.y);
        // Dividing by sin(3π/4) ≈ 0.707 makes the arc end exactly at the height difference; for a
        // 1-unit step jumpDeltaY is about 1.414.
        float jumpDeltaY = tileDeltaY / (float)Math.Sin(3 * Math.PI / 4);

        float startJumpingTime = Time.time;
        // Jump animation
        float jumpAnimationTime = 0.65f / codingGameManager.GetAnimSpeed();

        PlayAnimation(AnimationType.Jump);

        // Event while moving
        GameMapManagerBase.Instance.PostLeavingActionFromTile(tempInitPos);

        while (Time.time - startJumpingTime <= jumpAnimationTime)
        {
            

            // Guarantees jumpProgress to start at 0 and increases up to 1
            float journeyProgress = (Time.time - startJumpingTime) / jumpAnimationTime;
            // Used by downward jumps to run the same arc in reverse.
            float journeyProgressDown = 1 - journeyProgress;

            // Update jumping trajectory
            float jumpVectorX, jumpVectorZ;
            // The horizontal offset grows by journeyProgress, so the character travels one local
            // unit along the facing axis over the jump; the default branch covers Right.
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

                default:
                    jumpVectorX = initialPosInMap.x + journeyProgress;
                    jumpVectorZ = initialPosInMap.z;
                    break;

            }

            if (destPosInMap.y > initialPosInMap.y)
            {
                // Upward arc: sin(3π·p/4) rises from 0 to 1 at p = 2/3 and falls to 0.707 at p =
                // 1. With tileDeltaY 1 the character peaks about 1.414 above the start and ends 1
                // above it.
                transform.localPosition = new Vector3(jumpVectorX, initialPosInMap.y + Mathf.Sin(3 * Mathf.PI * journeyProgress / 4) * jumpDeltaY, jumpVectorZ);
            }
            else
            {
                // The downward arc mirrors it with 1 - p. At p = 0 the height equals the start, at
                // p = 1/3 it peaks about 0.414 above the start for a 1-unit drop, and at p = 1 it
                // reaches the lower tile.
                transform.localPosition = new Vector3(jumpVectorX, initialPosInMap.y - tileDeltaY + Mathf.Sin(3 * Mathf.PI * journeyProgressDown / 4) * jumpDeltaY, jumpVectorZ);
            }


            yield return null;
        }

        // Need this because of floating-point accuracy
        transform.localPosition = destPosInMap;

        PlayAnimation(AnimationType.Idle);

        onFinished?.Invoke();

        yield return null;
    }

    private void CollectCollectable(bool isGoodCrystal, Action onFinished = null)
    {
        if(isGoodCrystal)
        {
            // The star count goes up here, when the step starts, not when the crystal is
            // destroyed.
            LCStageResult.instance.AddStarCollect();
            StartCoroutine(CollectCrystalAnimation(onFinished));
        }
        else
        {
            StartCoroutine(CollectBadCrystalAnim(onFinished));

        }

    }

    IEnumerator CollectCrystalAnimation(Action onFinished = null)
    {
        Position collectablePos = currentPos.position;
        // The item is looked up by the stored current position, so that position must already be
        // the crystal's tile when this step runs.
        CollectableItem collectableItem = GameMapManagerBase.Instance.GetCollectableItem(collectablePos);

        if (collectableItem == null)
        {
            // When no item is on the tile, onFinished is still called so the program keeps
            // running.
            Debug.LogError("Should not go to this case. Please check.");
            onFinished?.Invoke();
            yield break;
        }

        PlayAnimation(AnimationType.Take);
        yield return new WaitForSeconds(0.5f);
        collectableItem.CollectCrystal(true);

        // Crystal destroy
        float waitToDestroyTime = 0.5f;
        // Exact comparison: only an animation speed of exactly 2.5 shortens the wait to 0.05 s;
        // every other speed waits 0.5 s.
        if (codingGameManager.GetAnimSpeed() == 2.5f)
        {
            waitToDestroyTime = 0.5f * (1 / 10f);
        }

        yield return new WaitForSeconds(waitToDestroyTime);

        GameMapManagerBase.Instance.DestroyCollectable(collectablePos);
        // The pickup sound plays only for the character whose playerNum matches AccountManager's
        // PlayerNumber.
        if (Singleton<AccountManager>.instance.PlayerNumber == playerNum) Singleton<AudioManager>.instance.PlayGetCrystalSound();

        onFinished?.Invoke();
        // The log event below runs one frame after onFinished has started the next step.
        yield return null;
        
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_good_crystal");
    }

    IEnumerator CollectBadCrystalAnim(Action onFinished = null)
    {
        Position collectablePos = currentPos.position;
        CollectableItem collectableItem = GameMapManagerBase.Instance.GetCollectableItem(collectablePos);

        if (collectableItem == null)
        {
            Debug.LogError("Should not go to this case. Please check.");
            onFinished?.Invoke();
            yield break;
        }

        // Animation
        PlayAnimation(AnimationType.Take);
        yield return new WaitForSeconds(0.25f);
        // The bad crystal is not destroyed; it stays on the map after its reset animation.
        collectableItem.CollectCrystal(isShowEffect: false);

        // Play reset animation of the badCrystal.
        float timeToReset = 0.6f;
        // As with good crystals, only a speed of exactly 2.5 shortens the wait, here to 0.3 s.
        if (codingGameManager.GetAnimSpeed() == 2.5f)
        {
            timeToReset = 0.3f;
        }

        yield return new WaitForSeconds(timeToReset);


        onFinished?.Invoke();
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_bad_crystal");
    }

    IEnumerator PlayCannotWalkPopupSignCoroutine(float displayTime)
    {
        // Shows the sign and hides it after displayTime; if this coroutine is cancelled,
        // StopPlayerAction sends SignOff instead.
        popupSignAnimator.SetTrigger("SignFail");

        yield return new WaitForSeconds(displayTime);

        popupSignAnimator.SetTrigger("SignOff");
    }
    
    private void OnTriggerEnter(Collider other)
    {
        // Map objects are recognised by collider name: endPoint must match exactly and the others
        // match by substring. The components they use live on the collider's parent.
        if (other.name.Equals("endPoint"))
        {
            CodingGameManagerBase.Instance.EndPointReached(playerId);
        }
        if (other.name.Contains("Fire"))
        {
            print("death by fire");
        }
        if (other.name.Contains("Switch"))
        {
            // FloorSwitchesAndDoor must be on the switch collider's parent, or GetComponent
            // returns null and this line throws.
            other.transform.parent.GetComponent<FloorSwitchesAndDoor>().SwitchHit();
        }
        if(other.name.Contains("collectable") || other.name.Contains("badCrystal"))
        {
            CollectableItem collectable = other.transform.parent.GetComponent<CollectableItem>();

           // Layer -1 lets the Animator find the state by name, and time 0 restarts Crystal_Ready
           // from its start on each entry.
           collectable.crystalAnimator.Play("Crystal_Ready", -1, 0f);
        }
        if(other.name.Contains("magicBox"))
        {
            CollectableItem collectable = other.transform.parent.GetComponent<CollectableItem>();

            // Entering a magic box swaps the box model for the crystal inside it.
            collectable.crystalObject.SetActive(true);
            collectable.crystalBox.SetActive(false);
        }

    }
    private void OnTriggerExit(Collider other)
    {
        if (other.name.Equals("endPoint"))
        {
            // Leaving the end point is reported to the stage result, pairing with the
            // EndPointReached call on entry.
            LCStageResult.instance.EndPointLeave();
        }
        if (other.name.Contains("collectable") || other.name.Contains("badCrystal"))
        {
            CollectableItem collectable = other.transform.parent.GetComponent<CollectableItem>();
            collectable.ChangeBallToCrystal();
        }

    }

    private void PlayAnimation(AnimationType type, bool isFirstAnim = false, bool isTurnLeft = false)
    {
        // A repeated Idle request is dropped unless isFirstAnim is set; every other type is always
        // sent, even when it repeats.
        if(!isFirstAnim && type == AnimationType.Idle && this.currentAnimType == type)
        {
            Debug.Log("Already idle. Do not play animation again.");
            return;
        }

        float speed = codingGameManager.GetAnimSpeed();
        // The Animator speed follows the game speed, so clip lengths keep pace with coroutine
        // timings that divide by the same value.
        spaceSuitAnimator.speed = speed;

        switch (type)
        {
            case AnimationType.Idle:
                // Idle only clears ForceIdle; Walk is cleared by the forward step's callback.
                spaceSuitAnimator.SetBool("ForceIdle", false);
                break;
            case AnimationType.Walk:
                // Walk clips play 1.275 times faster than the game speed, e.g. 2.55 at speed 2.
                spaceSuitAnimator.speed *= 1.275f;
                spaceSuitAnimator.SetBool("Walk", true);
                break;
            case AnimationType.Jump:
                spaceSuitAnimator.SetTrigger("Jump");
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
            case AnimationType.Lose:
                spaceSuitAnimator.SetBool("Fail", true);
                // Lose sets both the Fail bool and a trigger; StopPlayerAction resets both.
                spaceSuitAnimator.SetTrigger("FailTrigger");
                break;
        }
        // Recorded after the parameters are set, so the repeated-Idle check compares against the
        // last requested type.
        currentAnimType = type;
    }

    private void PlayStepSound()
    {
        stepSound.Play();
    }
}
