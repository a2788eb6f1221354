/*
 * Drives one astronaut avatar through the moves a coding puzzle resolves, turning each
 * PlayerActionDetails into a timed coroutine that walks, turns, jumps or collects and then calls
 * back. The base class PlayCommand wraps that callback so currentPos is committed only after the
 * animation ends, and the walk, turn and jump coroutines read currentPos as their starting point,
 * so moves must run one after another. PlayAnimation drives two animators together, the
 * gender-specific body animator and the suit animator, both scaled by the manager's animation
 * speed. Trigger callbacks react, by object name, to map objects the avatar touches while moving.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class LCPlayerController : PlayerCtrlBase
{
    public GameObject headArrow;
    /// <summary>
    /// Set from InitAdditionalConfig and compared with AccountManager's PlayerNumber to decide
    /// whether the crystal sound plays for this avatar.
    /// </summary>
    public int playerNum;
    public Transform playerObject;

    /// <summary>
    /// Reassigned by SetGenderAnimators and again by every PlayAnimation call, always to the entry
    /// of genderAnimator that matches the user's gender.
    /// </summary>
    private Animator animator;
    /// <summary>
    /// Its controller is swapped per gender in SetGenderAnimators, and it is played with the same
    /// state names as the body animator.
    /// </summary>
    public Animator spaceSuitAnimator;
    public AnimationType defaultAnimationType;

    /// <summary>
    /// These three arrays use index 0 for Male or Undefined and index 1 for any other gender, so
    /// each needs at least two entries.
    /// </summary>
    public GameObject[] genderSpaceman;
    public Animator[] genderAnimator;
    public RuntimeAnimatorController[] genderRuntimeAnimators;

    public SkinnedMeshRenderer spacemanHelmet;
    public SkinnedMeshRenderer spacemanUpper;

    /// <summary>
    /// Palettes picked by playerIndex modulo their length; a null or empty array leaves that part
    /// of the suit unchanged.
    /// </summary>
    public Material[] spacemanHelmetMaterials;
    public Material[] spacemanUpperMaterials;

    /// <summary>
    /// Last type passed to PlayAnimation, read only to skip a repeated Idle.
    /// </summary>
    AnimationType currentAnimType;

    public Animator popupSignAnimator;

    [Space(10)]
    public AudioSource stepSound;

    public enum AnimationType
    {
        Idle,
        Walk,
        Jump,
        Turn,
        Take,
        Win,
        Lose
    }

    private float jumpMagnitude = 1 / Mathf.Sin(Mathf.Deg2Rad * 135);

    #region Inherited functions

    /// <summary>
    /// Expects [0] an int player number, [1] a bool for arrow visibility and [2] a bool for the
    /// collider; a shorter array or other value types throw on the index or the cast.
    /// </summary>
    public override void InitAdditionalConfig(params object[] additionalConfigArray)
    {
        playerNum = (int)additionalConfigArray[0];
        headArrow.SetActive((bool)additionalConfigArray[1]);
        SetColliderActive((bool)additionalConfigArray[2]); 
    }

    public override void ShowPlayer()
    {
        this.gameObject.SetActive(true);
    }

    public override void HidePlayer()
    {
        this.gameObject.SetActive(false);
    }

    public override void SetPlayerToInitPos()
    {
        SetPlayerPos(initialPos);
        PlayAnimation(AnimationType.Idle);
    }

    /// <summary>
    /// Stops every coroutine this component started, so onFinished of an interrupted move never
    /// runs and a popup sign coroutine stops where it is.
    /// </summary>
    public override void StopPlayerAction()
    {
        StopAllCoroutines();
    }

    public override void PlayCommand(CommandDetails.CommandActions commandActions, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        
    }

    /// <summary>
    /// Starts one coroutine per situation, and each calls onFinished when its timing ends; a
    /// situation not listed here never calls onFinished.
    /// </summary>
    protected override void PlayCommandDetailFlow(GameMapGeneralInfo.PlayerActionDetails playerActionDetails, Action onFinished)
    {
        switch (playerActionDetails.situation)
        {
            case GameMapGeneralInfo.PlayerActionSituation.Idle:
                StartCoroutine(PlayWaitAnim(onFinished));
                break;
            case GameMapGeneralInfo.PlayerActionSituation.Forward:
                StartCoroutine(MoveForward(playerActionDetails.destPos, isPlaySFX, onFinished));
                break;
            case GameMapGeneralInfo.PlayerActionSituation.RotateLeft:
            case GameMapGeneralInfo.PlayerActionSituation.RotateRight:
                StartCoroutine(RotatePlayerAnimation(playerActionDetails.destPos.direction, onFinished));
                break;
            case GameMapGeneralInfo.PlayerActionSituation.JumpUp:
            case GameMapGeneralInfo.PlayerActionSituation.JumpDown:
                StartCoroutine(JumpForward(playerActionDetails.destPos, onFinished));
                break;
            // Failed moves leave the avatar in place but still run the idle wait, so the sequence
            // advances after the usual delay; the popup sign, if assigned, runs alongside and does
            // not hold up onFinished.
            case GameMapGeneralInfo.PlayerActionSituation.FallToWater:
            case GameMapGeneralInfo.PlayerActionSituation.FallToGround:
            case GameMapGeneralInfo.PlayerActionSituation.HitWall:
            case GameMapGeneralInfo.PlayerActionSituation.JumpToSameLevel:
                if (popupSignAnimator)
                {
                    StartCoroutine(PlayCannotWalkPopupSignCoroutine());
                }
                StartCoroutine(PlayWaitAnim(onFinished));
                break;
            case GameMapGeneralInfo.PlayerActionSituation.CollectGoodCrystal:
                CollectCollectable(true, onFinished);
                break;
            case GameMapGeneralInfo.PlayerActionSituation.CollectBadCrystal:
                CollectCollectable(false, onFinished);
                break;
        }
    }

    /// <summary>
    /// Called by the base PlayCommand wrapper after the animation finishes; only the listed
    /// situations copy destPos into currentPos, all others leave it as it was here.
    /// </summary>
    public override void UpdateCurrentPos(GameMapGeneralInfo.PlayerActionDetails playerActionDetails)
    {
        switch (playerActionDetails.situation)
        {
            case GameMapGeneralInfo.PlayerActionSituation.Idle:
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
        // Running moves are stopped first so a walk or jump coroutine finishing later cannot
        // replace the Win animation with Idle.
        StopPlayerAction();

        PlayAnimation(AnimationType.Win);
    }

    public override bool CheckCurrentIfCondition(CommandDetails.IfTypeEnum ifType)
    {
        // Evaluated at currentPos, which holds the position committed after the last finished
        // animation.
        return GameMapManagerBase.Instance.CheckIfCondition(GetCurrentPos(), ifType);
    }

    public override void InitPlayer(CodingGameManagerBase codingGameManager, int playerId, GameMapGeneralInfo.PlayerPositionAndDirection initPos, bool isPlaySFX, int playerIndex = 0)
    {
        // The base call already runs SetPlayerToInitPos, which plays Idle before the gender model
        // and suit controller are set below; the later call with isFirstAnim true passes the
        // repeated-Idle check so the default animation starts on the configured animators.
        base.InitPlayer(codingGameManager,playerId, initPos, isPlaySFX, playerIndex);

        SetGenderAnimators();

        PlayAnimation(defaultAnimationType, true);

        // Set helmet color
        if (spacemanHelmetMaterials != null && spacemanHelmetMaterials.Length > 0)
        {
            // Example: playerIndex 5 with 4 helmet materials gives matId 1, so players wrap round
            // the palette.
            int matId = playerIndex % spacemanHelmetMaterials.Length;
            // A new array is built and assigned back as a whole; only slot 1 takes the palette
            // material, and a helmet with a single slot is left unchanged.
            Material[] spacemanHelmetMat = new Material[spacemanHelmet.materials.Length];
            for (int i = 0; i < spacemanHelmetMat.Length; i++)
            {
                if (i == 1)
                {
                    spacemanHelmetMat[i] = spacemanHelmetMaterials[matId];
                }
                else
                {
                    spacemanHelmetMat[i] = spacemanHelmet.materials[i];
                }
            }
            spacemanHelmet.materials = spacemanHelmetMat;
        }
        
        // Set upper color
        if (spacemanUpperMaterials != null && spacemanUpperMaterials.Length > 0)
        {
            // Same wrap-around as the helmet, but the upper body replaces slot 0 instead.
            int matId = playerIndex % spacemanUpperMaterials.Length;
            Material[] spacemanUpperMat = new Material[spacemanUpper.materials.Length];
            for (int i = 0; i < spacemanUpperMat.Length; i++)
            {
                if(i == 0)
                {
                    spacemanUpperMat[i] = spacemanUpperMaterials[matId];
                }
                else
                {
                    spacemanUpperMat[i] = spacemanUpper.materials[i];
                }
            }
            spacemanUpper.materials = spacemanUpperMat;
        }
    }


    #endregion
    public void SetColliderActive(bool isActive)
    {
        // GetComponent returns null when no BoxCollider is attached, so this call needs one on the
        // same object.
        GetComponent<BoxCollider>().enabled = isActive;
    }

    private void SetGenderAnimators()
    {
        // Male and Undefined both use index 0, every other gender index 1; PlayAnimation repeats
        // this test and must keep the same mapping.
        if (AccountManager.instance.UserGender == AccountManager.Gender.Male || AccountManager.instance.UserGender == AccountManager.Gender.Undefined)
        {
            genderSpaceman[0].SetActive(true);
            genderSpaceman[1].SetActive(false);

            animator = genderAnimator[0];
            spaceSuitAnimator.runtimeAnimatorController = genderRuntimeAnimators[0];
        }
        else
        {
            genderSpaceman[0].SetActive(false);
            genderSpaceman[1].SetActive(true);

            animator = genderAnimator[1];
            spaceSuitAnimator.runtimeAnimatorController = genderRuntimeAnimators[1];
        }   
    }

    private void SetPlayerPos(GameMapGeneralInfo.PlayerPositionAndDirection initPos)
    {
        // Position goes through the map's coordinate conversion, while the facing is set on
        // playerObject, so turning never moves the root transform.
        transform.localPosition = GameMapManagerBase.Instance.ConvertToGameBaseCoor(initPos.position);
        playerObject.transform.localRotation = GameMapGeneralInfo.GetPlayerRotationQuaternion(initPos.direction);
        currentPos = initialPos;
    }

    private IEnumerator PlayWaitAnim(Action onFinished = null)
    {
        // At speed 1 the wait is 0.8 s, at speed 2 it is 0.4 s.
        float animationTime = 0.8f / codingGameManager.GetAnimSpeed();
        PlayAnimation(AnimationType.Idle);
        yield return new WaitForSeconds(animationTime);
        if (onFinished != null)
            onFinished();
    }

    private IEnumerator MoveForward(GameMapGeneralInfo.PlayerPositionAndDirection destPos, bool playWalkingSound, Action onFinished = null)
    {
        // Timing uses Time.time, so the walk lasts the same time whatever the frame rate.
        float startWalkingTime = Time.time;
        // The starting tile is kept so PostLeavingActionFromTile is told which tile the avatar
        // left.
        var tempInitPos = currentPos.position;
        Vector3 initialPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(currentPos.position);
        Vector3 destPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(destPos.position);
        // Facing snaps to destPos.direction at the start instead of turning during the walk.
        playerObject.transform.localRotation = GameMapGeneralInfo.GetPlayerRotationQuaternion(destPos.direction);

        float animationTime = 0.8f / codingGameManager.GetAnimSpeed();
        // The step sound needs both the isPlaySFX flag and the stored "useSound" preference equal
        // to 1.
        if (playWalkingSound && PlayerPrefs.GetInt("useSound") == 1)
        {
            PlayStepSound();
        }
        PlayAnimation(AnimationType.Walk);

        // call post leaving action after start moving
        GameMapManagerBase.Instance.PostLeavingActionFromTile(tempInitPos);

        // Progress t = elapsed / animationTime runs from 0 to about 1; 0.4 s into a 0.8 s walk the
        // avatar is halfway between tiles, and because the last frame can stop short of 1 the
        // position is snapped to destPosInMap afterwards.
        while ((Time.time - startWalkingTime) <= animationTime)
        {
            transform.localPosition = Vector3.Lerp(initialPosInMap, destPosInMap, (Time.time - startWalkingTime) / animationTime);
            yield return null;
        }
        transform.localPosition = destPosInMap;
        PlayAnimation(AnimationType.Idle);

        if (onFinished != null)
            onFinished();
    }

    private IEnumerator RotatePlayerAnimation(GameMapGeneralInfo.Direction destRotation, Action onFinished = null)
    {
        float startRotationTime = Time.time;
        // The turn starts from currentPos.direction, not from the current transform, so it relies
        // on currentPos being committed by the previous move.
        Quaternion initialRotationInMap = GameMapGeneralInfo.GetPlayerRotationQuaternion(currentPos.direction);
        Quaternion destRotationInMap = GameMapGeneralInfo.GetPlayerRotationQuaternion(destRotation);

        float rotationAnimationTime = 0.8f / codingGameManager.GetAnimSpeed();
        PlayAnimation(AnimationType.Turn);
        while ((Time.time - startRotationTime) <= rotationAnimationTime)
        {
            // Slerp takes the shorter arc between the two facings, and the rotation is snapped to
            // the target once time runs out.
            playerObject.transform.localRotation = Quaternion.Slerp(initialRotationInMap, destRotationInMap, (Time.time - startRotationTime) / rotationAnimationTime);
            yield return null;
        }
        playerObject.transform.localRotation = destRotationInMap;

        PlayAnimation(AnimationType.Idle);

        if (onFinished != null)
            onFinished();
        yield return null;
        
    }

    private IEnumerator JumpForward(GameMapGeneralInfo.PlayerPositionAndDirection destPos, Action onFinished = null)
    {
        // The start tile is kept for PostLeavingActionFromTile, as in MoveForward.
        var tempInitPos = currentPos.position;
        Vector3 initialPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(currentPos.position);
        Vector3 destPosInMap = GameMapManagerBase.Instance.ConvertToGameBaseCoor(destPos.position);

        // Height difference between the two tiles, always positive; the branch below picks the
        // direction.
        float tileDeltaY = Math.Abs(initialPosInMap.y - destPosInMap.y);
        // Dividing by sin 135° (about 0.7071) makes sin(3π/4) · jumpDeltaY equal tileDeltaY
        // exactly; for a 1 unit step jumpDeltaY is about 1.414, reached at progress 2/3 where the
        // sine is 1.
        float jumpDeltaY = tileDeltaY / Mathf.Sin(Mathf.Deg2Rad * 135);

        float startJumpingTime = Time.time;
        // A jump is shorter than a walk: 0.65 s at speed 1, 0.325 s at speed 2.
        float jumpAnimationTime = 0.65f / codingGameManager.GetAnimSpeed();

        PlayAnimation(AnimationType.Jump);

        // call post leaving action after start jumping
        GameMapManagerBase.Instance.PostLeavingActionFromTile(tempInitPos);

        while ((Time.time - startJumpingTime) <= jumpAnimationTime)
        {
            var journeyProgress = (Time.time - startJumpingTime) / jumpAnimationTime;
            var journeyProgressDown = 1 - journeyProgress;

            float jumpVectorX, jumpVectorZ;
            // The axis follows destPos.direction and the offset is journeyProgress itself, so the
            // horizontal travel is one map unit in total before the final snap to destPosInMap.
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
                default: //. Direction.Right
                    jumpVectorX = initialPosInMap.x + journeyProgress;
                    jumpVectorZ = initialPosInMap.z;
                    break;
            }

            // Upward: y = initY + sin(3π·p/4) · jumpDeltaY, which is initY at p = 0 and initY +
            // tileDeltaY at p = 1, rising above the target in between.
            if (destPosInMap.y > initialPosInMap.y)
            {
                transform.localPosition = new Vector3(jumpVectorX, initialPosInMap.y + Mathf.Sin(3 * Mathf.PI * journeyProgress / 4) * jumpDeltaY, jumpVectorZ);
            }
            else
            {
                // Downward, or level when tileDeltaY is 0: the same arc run backwards, so at p = 0
                // the sine term equals tileDeltaY and y is initY, and at p = 1 y is initY −
                // tileDeltaY, the lower tile.
                transform.localPosition = new Vector3(jumpVectorX, initialPosInMap.y - tileDeltaY + Mathf.Sin(3 * Mathf.PI * journeyProgressDown / 4) * jumpDeltaY, jumpVectorZ);
            }
            


            yield return null;
        }

        

        transform.localPosition = destPosInMap;
        PlayAnimation(AnimationType.Idle);
        if (onFinished != null)
            onFinished();
        yield return null;
    }

    private void CollectCollectable(bool isGoodCrystal, Action onFinished = null)
    {
        // A good crystal is counted at once, before its animation; a bad crystal adds nothing to
        // the stage result.
        if (isGoodCrystal)
        {
            LCStageResult.instance.AddStarCollect();
            StartCoroutine(CollectCrystalAnimation(onFinished));
        }
        else
        {
            StartCoroutine(CollectBadCrystalAnim(onFinished));
        }
    }

    private IEnumerator CollectCrystalAnimation(Action onFinished = null)
    {
        // The crystal is looked up on the tile recorded in currentPos.
        Position collectablePos = currentPos.position;
        CollectableItem collectableItem = GameMapManagerBase.Instance.GetCollectableItem(collectablePos);
        // A missing item still calls onFinished so the command sequence does not stall.
        if (collectableItem == null)
        {
            Debug.LogError("Should not go to this case. Please check.");
            if (onFinished != null)
                onFinished();
            yield break;
        }

        PlayAnimation(AnimationType.Take);

        // Play litte wait time (to let player play animation)
        yield return new WaitForSeconds(0.5f);

        collectableItem.CollectCrystal(true);
        float waitToDestroyTime = 0.5f;
        // Only a speed of exactly 2.5 shortens the wait to 0.05 s; every other speed keeps 0.5 s,
        // and the 0.5 s take wait above is never scaled.
        if (codingGameManager.GetAnimSpeed() == 2.5f)
        {
            waitToDestroyTime = 0.05f;
        }
        yield return new WaitForSeconds(waitToDestroyTime);
        GameMapManagerBase.Instance.DestroyCollectable(collectablePos);

        // The sound plays only for the avatar whose playerNum matches AccountManager's
        // PlayerNumber.
        if (AccountManager.instance.PlayerNumber == playerNum)
        {
            AudioManager.instance.PlayGetCrystalSound();
        }

        if (onFinished != null)
            onFinished();
        yield return null;
        // Sent one frame after onFinished, so a StopPlayerAction in that frame skips it.
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_good_crystal");
    }

    private IEnumerator CollectBadCrystalAnim(Action onFinished = null)
    {
        Position collectablePos = currentPos.position;
        // Same lookup and fallback as the good crystal, with a shorter take wait, and the item is
        // not passed to DestroyCollectable here.
        CollectableItem collectableItem = GameMapManagerBase.Instance.GetCollectableItem(collectablePos);
        if (collectableItem == null)
        {
            Debug.LogError("Should not go to this case. Please check.");
            if (onFinished != null)
                onFinished();
            yield break;
        }

        PlayAnimation(AnimationType.Take);

        // Play litte wait time (to let player play animation)
        yield return new WaitForSeconds(0.25f);

        collectableItem.CollectCrystal(false);
        float timeToReset = 0.6f;
        // The reset wait is 0.6 s, or 0.3 s only at a speed of exactly 2.5.
        if (codingGameManager.GetAnimSpeed() == 2.5f)
        {
            timeToReset = 0.3f;
        }
        yield return new WaitForSeconds(timeToReset);

        if (onFinished != null)
            onFinished();
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, SceneManager.GetActiveScene().name, "collect_bad_crystal");
    }

    private IEnumerator PlayCannotWalkPopupSignCoroutine()
    {
        // The trigger names must exist on the popup animator; the sign stays for 2.1 s regardless
        // of animation speed.
        popupSignAnimator.SetTrigger("SignFail");
        yield return new WaitForSeconds(2.1f);
        popupSignAnimator.SetTrigger("SignOff");
    }

    #region MonoBehavior triggers

    private void OnTriggerEnter(Collider other)
    {
        // "endPoint" must match the collider name exactly, the other tests match substrings, and
        // since each test is a separate if one collider can meet several of them.
        if (other.name.Equals("endPoint"))
        {
            CodingGameManagerBase.Instance.EndPointReached(playerId);
        }
        if (other.name.Contains("Fire"))
        {
            print("death by fire");
        }

        // Hit switch
        if (other.name.Contains("Switch"))
        {
            // Switch, crystal and box colliders must sit on a child whose parent carries the
            // component, or GetComponent returns null and the call throws.
            other.transform.parent.GetComponent<FloorSwitchesAndDoor>().SwitchHit();
        }

        // Bounce crystal
        if (other.name.Contains("collectable") || other.name.Contains("badCrystal"))
        {
            CollectableItem collect = other.transform.parent.GetComponent<CollectableItem>();
            // Entering a crystal's trigger restarts its Crystal_Ready state from the beginning.
            collect.crystalAnimator.Play("Crystal_Ready", -1, 0f);
        }

        // Magic box open
        if (other.name.Contains("magicBox"))
        {
            // Entering a magic box shows its crystal and hides the box.
            CollectableItem collect = other.transform.parent.GetComponent<CollectableItem>();
            collect.crystalObject.SetActive(true);
            collect.crystalBox.SetActive(false);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.name.Equals("endPoint"))
        {
            // Leaving the end point is reported to LCStageResult, while reaching it goes to
            // CodingGameManagerBase.
            LCStageResult.instance.EndPointLeave();
        }
        if (other.name.Contains("collectable") || other.name.Contains("badCrystal"))
        {
            CollectableItem collect = other.transform.parent.GetComponent<CollectableItem>();

            // Leaving a crystal's trigger hands it back to ChangeBallToCrystal on its
            // CollectableItem.
            collect.ChangeBallToCrystal();
        }

    }

    #endregion

    #region Animation play
    /// <summary>
    /// Each call restarts the chosen state at time 0 on both animators; a repeated Idle is skipped
    /// unless isFirstAnim, so back-to-back idle waits do not restart the idle loop.
    /// </summary>
    private void PlayAnimation(AnimationType type, bool isFirstAnim = false)
    {
        if (!isFirstAnim && type == AnimationType.Idle && currentAnimType == type)
        {
            print("Already idle. Do not play animation again.");
            return;
        }

        // Speeds are set before playing; Walk raises both to 1.275 × speed, e.g. 2.55 at speed 2,
        // while other types keep the plain speed.
        float animSpeed = codingGameManager.GetAnimSpeed();
        spaceSuitAnimator.speed = animSpeed;
        // Same gender test as SetGenderAnimators; the animator field is reassigned here, so it is
        // set even when SetGenderAnimators has not run yet.
        if (AccountManager.instance.UserGender == AccountManager.Gender.Male || AccountManager.instance.UserGender == AccountManager.Gender.Undefined)
        {
            animator = genderAnimator[0];
            animator.speed = animSpeed;
            switch (type)
            {
                case AnimationType.Idle:
                    animator.Play("boy_idle", -1, 0);
                    spaceSuitAnimator.Play("boy_idle", -1, 0);
                    break;
                case AnimationType.Walk:
                    animator.speed = 1.275f * animSpeed;
                    spaceSuitAnimator.speed = 1.275f * animSpeed;
                    animator.Play("boy_walk", -1, 0);
                    spaceSuitAnimator.Play("boy_walk", -1, 0);
                    break;
                case AnimationType.Jump:
                    animator.Play("boy_jump", -1, 0);
                    spaceSuitAnimator.Play("boy_jump", -1, 0);
                    break;
                case AnimationType.Turn:
                    animator.Play("boy_turn", -1, 0);
                    spaceSuitAnimator.Play("boy_turn", -1, 0);
                    break;
                case AnimationType.Take:
                    animator.Play("boy_take", -1, 0);
                    spaceSuitAnimator.Play("boy_take", -1, 0);
                    break;
                case AnimationType.Win:
                    animator.Play("boy_win", -1, 0);
                    spaceSuitAnimator.Play("boy_win", -1, 0);
                    break;
                case AnimationType.Lose:
                    animator.Play("boy_lose", -1, 0);
                    spaceSuitAnimator.Play("boy_lose", -1, 0);
                    break;
                default:
                    break;

            }
        }
        else
        {
            animator = genderAnimator[1];
            animator.speed = animSpeed;
            switch (type)
            {
                case AnimationType.Idle:
                    animator.Play("girl_idle", -1, 0);
                    spaceSuitAnimator.Play("girl_idle", -1, 0);
                    break;
                case AnimationType.Walk:
                    spaceSuitAnimator.speed = 1.275f * animSpeed;
                    animator.speed = 1.275f * animSpeed;
                    animator.Play("girl_walk", -1, 0);
                    spaceSuitAnimator.Play("girl_walk", -1, 0);
                    break;
                case AnimationType.Jump:
                    animator.Play("girl_jump", -1, 0);
                    spaceSuitAnimator.Play("girl_jump", -1, 0);
                    break;
                case AnimationType.Turn:
                    animator.Play("girl_turn", -1, 0);
                    spaceSuitAnimator.Play("girl_turn", -1, 0);
                    break;
                case AnimationType.Take:
                    animator.Play("girl_take", -1, 0);
                    spaceSuitAnimator.Play("girl_take", -1, 0);
                    break;
                case AnimationType.Win:
                    animator.Play("girl_win", -1, 0);
                    spaceSuitAnimator.Play("girl_win", -1, 0);
                    break;
                case AnimationType.Lose:
                    animator.Play("girl_lose", -1, 0);
                    spaceSuitAnimator.Play("girl_lose", -1, 0);
                    break;
                default:
                    break;

            }
        }

        // Recorded for every type, including ones the switch does not match.
        currentAnimType = type;
    }

    #endregion

    #region Sound play

    private void PlayStepSound()
    {
        stepSound.Play();
    }

    #endregion
}
