/*
 * Moves and animates one character on the tracked board. Commands arrive through PlayCommand or
 * ControlCharacterByCommand and become a turn or a one-cell step. Each runs as a coroutine that
 * tweens the transform, fires Animator triggers on the character and the optional sign, then calls
 * the onFinished callback. The tweens read their start and end pose from shared fields that the
 * starter method writes just before launching the coroutine, so a second call before the first
 * ends overwrites them. The logical grid position lives in currentPos and changes only through
 * SetNewPosDirFromCmd, SetCurrPosDir or UpdateCurrentPos, never through the animations. Win and
 * fail scenes are driven by the core game manager's end-of-path event, subscribed in Start and
 * removed in OnDestroy.
 */
using Dallatix.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ARBGPlayerController : PlayerCtrlBase
{
    public Transform characterTransform;
    /// <summary>
    /// Local position of the spawn tile, read once in InitPlayer and reused by SetPlayerToInitPos
    /// to reset the character without asking the board again.
    /// </summary>
    private Vector3 startPosition;
    public Animator characterAnimator;
    public Animator signAnimatoer;
    public GameObject arrowSign;
    int startingIndex;
    GameMapGeneralInfo.Direction startingDir;
    Quaternion initialRotation;
    /// <summary>
    /// initialRotation and finalRotation are written by RotatePlayer and read by
    /// RotatePlayerCoroutine; animInitialPosition and animFinalPosition play the same role for
    /// ForwardPlayer and ForwardPlayerCoroutine.
    /// </summary>
    Quaternion finalRotation;
    Vector3 animInitialPosition;
    Vector3 animFinalPosition;
    Coroutine characterAnimCoroutineHandle;
    Coroutine characterSpawnAnimCoroutineHandle;
    Coroutine characterCommandStopCoroutineHandle;

    /// <summary>
    /// Runs every time the object is enabled, so re-enabling the character replays the Enter
    /// animation.
    /// </summary>
    void OnEnable()
    {
        characterAnimator.SetTrigger("Enter");
    }

    // Start is called before the first frame update
    void Start()
    {
        // The handler stays attached until OnDestroy, including while the object is disabled, so
        // end-of-path events still reach a hidden character.
        SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent += OnPlayerReachedGoal;
    }

    void OnDestroy()
    {
        SpaceWalkCoreGameManager.instance.PlayerReachedEndOfPathEvent -= OnPlayerReachedGoal;
    }

    #region Init Method

    /// <summary>
    /// Base initialisation runs first; then the spawn tile's local position is read from the
    /// board's reference transform for initPos.position, and the character is placed there at once.
    /// </summary>
    public override void InitPlayer(CodingGameManagerBase codingGameManager, int playerId, GameMapGeneralInfo.PlayerPositionAndDirection initPos, bool isPlaySFX, int playerIndex = 0)
    {
        base.InitPlayer(codingGameManager, playerId, initPos, isPlaySFX, playerIndex);
        this.startingDir = initPos.direction;
        this.startPosition = ImageTargetManager.instance.GetCoreGameManagerBase().GetChildRefTransform(initPos.position).localPosition;
        SetPlayerToInitPos();
    }

    /// <summary>
    /// Facing comes from initialPos.direction, turned into a vector by the image target manager;
    /// the position uses the cached startPosition, so calling this after moves resets the pose.
    /// </summary>
    public override void SetPlayerToInitPos()
    {
        //spawn player at child index
        this.characterTransform.localPosition = this.startPosition;
        //change rotation to directed position
        this.characterTransform.forward = ImageTargetManager.instance.GetDirectionVector(this.initialPos.direction);
    }

    public override void ShowPlayer()
    {
        ARBoardGameVFXManager.instance.ShowSpaceWalkCharacter();
    }
    #endregion

    #region Player Animation Control
    /// <summary>
    /// Commands played this way always show the sign and pause between sign and motion (hasInterval
    /// true) at normal speed; actions other than Forward and the two rotations do nothing and never
    /// call onFinished.
    /// </summary>
    public override void PlayCommand(CommandDetails.CommandActions commandActions, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        switch (commandActions)
        {
            case CommandDetails.CommandActions.Forward:
                ForwardPlayer(1f, onFinished, 1f, true, 1f);
                break;
            case CommandDetails.CommandActions.RotateLeft:
            case CommandDetails.CommandActions.RotateRight:
                RotatePlayer(commandActions, 1f, onFinished, 1f, true, true);
                break;
        }
    }

    /// <summary>
    /// Only forward and rotate situations move the logical position to destPos; every other
    /// situation leaves currentPos as it is.
    /// </summary>
    public override void UpdateCurrentPos(GameMapGeneralInfo.PlayerActionDetails playerActionDetails)
    {
        switch (playerActionDetails.situation)
        {
            case GameMapGeneralInfo.PlayerActionSituation.Forward:
            case GameMapGeneralInfo.PlayerActionSituation.RotateLeft:
            case GameMapGeneralInfo.PlayerActionSituation.RotateRight:
                this.UpdateCurrentPos(playerActionDetails.destPos);
                break;
        }
    }

    /// <summary>
    /// Updates only the logical currentPos, one cell or a quarter turn per call, with no bounds
    /// check and no animation; Stop and other actions leave it unchanged.
    /// </summary>
    public void SetNewPosDirFromCmd(CommandDetails.CommandActions commandActions)
    {
        switch (commandActions)
        {
            case CommandDetails.CommandActions.RotateLeft:
                this.currentPos.direction = GameMapGeneralInfo.GetRotatedDirection(this.currentPos.direction, true);
                break;
            case CommandDetails.CommandActions.RotateRight:
                this.currentPos.direction = GameMapGeneralInfo.GetRotatedDirection(this.currentPos.direction, false);
                break;
            case CommandDetails.CommandActions.Forward:
                // Up adds one to y and Right adds one to x, so from (2,2) facing Left a Forward
                // gives (1,2).
                switch (this.currentPos.direction)
                {
                    case GameMapGeneralInfo.Direction.Up:
                        this.currentPos.position = new Position(this.currentPos.position.x, this.currentPos.position.y + 1);
                        break;
                    case GameMapGeneralInfo.Direction.Right:
                        this.currentPos.position = new Position(this.currentPos.position.x + 1, this.currentPos.position.y);
                        break;
                    case GameMapGeneralInfo.Direction.Down:
                        this.currentPos.position = new Position(this.currentPos.position.x, this.currentPos.position.y - 1);
                        break;
                    case GameMapGeneralInfo.Direction.Left:
                        this.currentPos.position = new Position(this.currentPos.position.x - 1, this.currentPos.position.y);
                        break;
                }
                break;
        }
    }

    public void SetCurrPosDir(GameMapGeneralInfo.PlayerPositionAndDirection posDir)
    {
        currentPos = posDir;
    }

    public void SetInitPosDir(GameMapGeneralInfo.PlayerPositionAndDirection posDir)
    {
        initialPos = posDir;
    }

    void RotatePlayer(CommandDetails.CommandActions turnCommand, float animationLength, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null, float animSpeed = 1f, bool isShowSign = true, bool hasInterval = false)
    {
        // The Animator speed set here is put back to 1 by RotatePlayerCoroutine when the turn
        // ends.
        this.characterAnimator.speed = animSpeed;

        float rotationY;
        rotationY = characterTransform.localRotation.eulerAngles.y;
        // Target yaw is the current yaw minus or plus 90, kept in 0 to 360: from 0 a left turn
        // goes to 360 and then 270, and from 270 a right turn gives 360, wrapped to 0.
        if (turnCommand == CommandDetails.CommandActions.RotateLeft)
        {
            if (rotationY <= 0)
            {
                rotationY += 360;
            }

            rotationY -= 90f;
        }
        else
        {
            rotationY += 90f;
            if (rotationY >= 360f)
            {
                rotationY -= 360;
            }
        }

        this.initialRotation = characterTransform.localRotation;
        finalRotation = Quaternion.Euler(characterTransform.localRotation.eulerAngles.x, rotationY, characterTransform.localRotation.eulerAngles.z);

        // The coroutine is not stored, so StopCharacterAllAnim is the way to cancel a turn in
        // progress.
        StartCoroutine(RotatePlayerCoroutine(turnCommand, animationLength, onFinished, animSpeed, isShowSign, hasInterval));
    }

    private IEnumerator RotatePlayerCoroutine(CommandDetails.CommandActions turnCommand, float animationLength, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null, float animSpeed = 1f, bool isShowSign = true, bool hasInterval = false)
    {
        if (this.signAnimatoer != null)
        {
            if (isShowSign)
            {
                this.signAnimatoer.speed = animSpeed;
                if (turnCommand == CommandDetails.CommandActions.RotateLeft)
                {
                    this.signAnimatoer.SetTrigger("SignLeft");
                    // With hasInterval the sign shows for half a second and is switched off before
                    // the character starts turning, so the turn begins 0.5 s after the call.
                    if (hasInterval)
                    {
                        yield return new WaitForSeconds(0.5f);
                        this.signAnimatoer.SetTrigger("SignOff");
                    }
                }
                else
                {
                    this.signAnimatoer.SetTrigger("SignRight");
                    if (hasInterval)
                    {
                        yield return new WaitForSeconds(0.5f);
                        this.signAnimatoer.SetTrigger("SignOff");
                    }
                }
            }
        }

        if (turnCommand == CommandDetails.CommandActions.RotateLeft)
        {
            this.characterAnimator.SetTrigger("TurnLeft");
        }
        else
        {
            this.characterAnimator.SetTrigger("TurnRight");
        }

        float startRotationTime = Time.time;
        // The turn lasts animationLength / animSpeed seconds, so length 1 at speed 2 takes 0.5 s;
        // the Slerp fraction is elapsed time over that duration.
        while (Time.time - startRotationTime <= animationLength / animSpeed)
        {
            characterTransform.localRotation = Quaternion.Slerp(initialRotation, finalRotation, (Time.time - startRotationTime) / (animationLength / animSpeed));
            yield return null;
        }

        // Snaps to the exact target because the last loop frame usually stops short of fraction 1.
        characterTransform.localRotation = finalRotation;
        this.characterAnimator.speed = 1f;
        if (this.signAnimatoer != null)
        {
            if (isShowSign)
            {
                this.signAnimatoer.speed = 1f;
            }
        }

        // onFinished fires before the trailing wait, so that one-second pause does not delay the
        // caller's next step.
        onFinished?.Invoke(PlayerCtrlEnum.AnimFinishStatus.GoNext);
        if (hasInterval)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// animFinishRatio shortens the duration in every mode but the distance only in ThunderGo;
    /// ElectrocuteCharacter passes 0.7, so in ThunderGo the character covers 0.7 × 1.13667 ≈ 0.796
    /// units in 0.7 s.
    /// </summary>
    void ForwardPlayer(float animationLength, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null, float animSpeed = 1f, bool hasInterval = false, float animFinishRatio = 1f)
    {
        animInitialPosition = characterTransform.localPosition;
        if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpaceWalk)
        {
            // The step follows characterTransform.forward as read when the move starts, so a turn
            // must have finished first for the step to follow the new facing.
            animFinalPosition = animInitialPosition + characterTransform.forward * 2;
        }
        else if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpeedMatch)
        {
            animFinalPosition = animInitialPosition + characterTransform.forward * 2;
        }
        else if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.ThunderGo)
        {
            // distance as measured from the center of tiles 0_0 to 1_0
            animFinalPosition = animInitialPosition + characterTransform.forward * 1.13667f * animFinishRatio;
        }

        StartCoroutine(ForwardPlayerCoroutine(animationLength * animFinishRatio, onFinished, animSpeed, hasInterval));
    }

    IEnumerator ForwardPlayerCoroutine(float animationLength, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null, float animSpeed = 1f, bool hasInterval = false)
    {
        // The forward sign is shown whenever a sign animator exists; unlike turns, there is no
        // flag to hide it.
        if (this.signAnimatoer != null)
        {
            this.signAnimatoer.SetTrigger("SignForward");
            if (hasInterval)
            {
                yield return new WaitForSeconds(0.5f);
                this.signAnimatoer.SetTrigger("SignOff");
            }
        }

        // Walk stays true for the whole tween and is cleared only after the final snap.
        characterAnimator.SetBool("Walk", true);

        float startingForwardTime = Time.time;
        // animationLength here has already been scaled by animFinishRatio in ForwardPlayer.
        while (Time.time - startingForwardTime <= animationLength)
        {
            characterTransform.localPosition = Vector3.Lerp(animInitialPosition, animFinalPosition, (Time.time - startingForwardTime) / animationLength);
            yield return null;
        }

        characterTransform.localPosition = animFinalPosition;
        characterAnimator.SetBool("Walk", false);
        onFinished?.Invoke(PlayerCtrlEnum.AnimFinishStatus.GoNext);
        if (hasInterval)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return null;
        }
    }
    #endregion


    #region Command Control
    /// <summary>
    /// Direct-control variant: no pause between sign and motion, and every Forward walks the full
    /// step with ratio 1.
    /// </summary>
    public void ControlCharacterByCommand(CommandDetails.CommandActions commandAction, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null, float animSpeed = 1f, bool isShowSign = true)
    {
        switch (commandAction)
        {
            case CommandDetails.CommandActions.RotateLeft:
            case CommandDetails.CommandActions.RotateRight:
                RotatePlayer(commandAction, 1f, onFinished, animSpeed, isShowSign);
                break;
            case CommandDetails.CommandActions.Forward:
                ForwardPlayer(1f, onFinished, animSpeed);
                break;
            case CommandDetails.CommandActions.Stop:
                // Stop neither moves nor animates; it only waits one second before reporting
                // GoNext.
                StartCoroutine(CommandStopCoroutine(onFinished));
                break;
        }
    }

    IEnumerator CommandStopCoroutine(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        yield return new WaitForSeconds(1f);
        onFinished?.Invoke(PlayerCtrlEnum.AnimFinishStatus.GoNext);
    }

    #endregion

    #region Player Win / Fail Case

    /// <summary>
    /// true plays the win scene; false plays the fail scene and opens the end dialog with 2.1 as
    /// its last argument, the same time PlayerFailCoroutine waits.
    /// </summary>
    private void OnPlayerReachedGoal(bool reachGoal)
    {
        if (reachGoal)
        {
            PlayerWin();
        }
        else
        {
            PlayerFail();
            EndGamePanelManager.instance.ShowDialogBox(ARBoardGameManager.instance.GetCurrentGameMode(), false, 2.1f);
        }
    }

    public void PlayerWin(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        StartCoroutine(PlayerWinCoroutine(onFinished));
    }

    private IEnumerator PlayerWinCoroutine(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        characterAnimator.SetTrigger("Win");
        yield return new WaitForSeconds(2.5f);
        onFinished?.Invoke(PlayerCtrlEnum.AnimFinishStatus.GoNext);
    }

    public void PlayerFail(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        StartCoroutine(PlayerFailCoroutine(onFinished));
    }

    private IEnumerator PlayerFailCoroutine(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        // Fail is a bool, so the fail pose holds until StopCharacterAllAnim clears it.
        characterAnimator.SetBool("Fail", true);
        characterAnimator.SetTrigger("FailTrigger");
        if (this.signAnimatoer != null)
        {
            this.signAnimatoer.SetTrigger("SignFail");
        }

        yield return new WaitForSeconds(2.1f);
        onFinished?.Invoke(PlayerCtrlEnum.AnimFinishStatus.GoNext);
    }

    public void ElectrocuteCharacter(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null, float animSpeed = 1f)
    {
        // The shock scene starts only after the shortened walk ends; the walk's status is ignored,
        // and onFinished is handed on to the second coroutine.
        Action<PlayerCtrlEnum.AnimFinishStatus> onForwardFinished = status =>
        {
            StartCoroutine(ElectrocuteCharacterCoroutine(onFinished));
        };
        ForwardPlayer(1f, onForwardFinished, animSpeed, false, 0.7f);
        print("~~~Character Skeleton Animation");
    }

    private IEnumerator ElectrocuteCharacterCoroutine(Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null)
    {
        characterAnimator.SetTrigger("Die");
        if (this.signAnimatoer != null)
        {
            this.signAnimatoer.SetTrigger("SignDie");
        }

        // Needs an AudioSource on the same GameObject; without one this line throws and onFinished
        // is never called.
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(3f);
        onFinished?.Invoke(PlayerCtrlEnum.AnimFinishStatus.GoNext);
    }

    public void ForcePlayerDefaultIdelAnim(bool isForce)
    {
        characterAnimator.SetBool("ForceIdle", isForce);
    }

    public void StopCharacterAllAnim()
    {
        // Halts any running turn, step or scene midway, leaving the transform where it stopped and
        // never calling those coroutines' onFinished callbacks; the Animator is then reset to
        // idle.
        StopAllCoroutines();
        characterAnimator.speed = 1f;
        Singleton<GameUtil>.instance.StartSingleAnim(characterAnimator, "Spaceman_Idle");
        characterAnimator.SetBool("Walk", false);
        characterAnimator.ResetTrigger("TurnRight");
        characterAnimator.ResetTrigger("TurnLeft");
        characterAnimator.SetBool("Fail", false);
        characterAnimator.ResetTrigger("FailTrigger");
        characterAnimator.ResetTrigger("Win");
        // ForceIdle is left true; ForcePlayerDefaultIdelAnim(false) is the call that clears it.
        characterAnimator.SetBool("ForceIdle", true);
        if (this.signAnimatoer != null)
        {
            signAnimatoer.speed = 1f;
            Singleton<GameUtil>.instance.StartSingleAnim(signAnimatoer, "Signoff");
        }
    }
    #endregion

    #region Obsolete?
    protected override void PlayCommandDetailFlow(GameMapGeneralInfo.PlayerActionDetails playerActionDetails, Action onFinished)
    {
    }

    public override void StopPlayerAction()
    {

    }

    public override void DoEndGameAction()
    {

    }

    public override void HidePlayer()
    {

    }

    /// <summary>
    /// Every if condition reports true, whatever ifType is.
    /// </summary>
    public override bool CheckCurrentIfCondition(CommandDetails.IfTypeEnum ifType)
    {
        return true;
    }

    public override void InitAdditionalConfig(object[] additionalConfigArray)
    {
  
    }

    #endregion
}
