/*
 * Base for avatar controllers: it holds the ids, the manager reference and the initial and current
 * positions, and defines the flow each subclass plugs into. InitPlayer stores its arguments and
 * then places the avatar; PlayCommand hands an action to the subclass and, when the subclass
 * reports the animation done, commits the new position before calling the caller back.
 */
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine;
using System;


abstract public class PlayerCtrlBase : MonoBehaviour
{
    protected int playerId;
    protected bool isPlaySFX;
    protected int playerIndex;
    protected CodingGameManagerBase codingGameManager;
    /// <summary>
    /// currentPos changes only through UpdateCurrentPos, and initialPos only in InitPlayer.
    /// </summary>
    protected GameMapGeneralInfo.PlayerPositionAndDirection initialPos, currentPos;

    #region abstract functions

    public abstract void InitAdditionalConfig(params object[] additionalConfigArray);

    public abstract void ShowPlayer();
    public abstract void HidePlayer();

    public abstract void SetPlayerToInitPos();
    public abstract void StopPlayerAction();

    public abstract void PlayCommand(CommandDetails.CommandActions commandActions, Action<PlayerCtrlEnum.AnimFinishStatus> onFinished = null);
    protected abstract void PlayCommandDetailFlow(GameMapGeneralInfo.PlayerActionDetails playerActionDetails, Action onFinished);

    public abstract void UpdateCurrentPos(GameMapGeneralInfo.PlayerActionDetails playerActionDetails);

    public abstract void DoEndGameAction();

    public abstract bool CheckCurrentIfCondition(CommandDetails.IfTypeEnum ifType);

    #endregion

    public int GetPlayerId()
    {
        return playerId;
    }

    public GameMapGeneralInfo.PlayerPositionAndDirection GetCurrentPos()
    {
        return currentPos;
    }

    protected void UpdateCurrentPos(GameMapGeneralInfo.PlayerPositionAndDirection newPos)
    {
        currentPos = newPos;
    }

    public void PlayCommand(GameMapGeneralInfo.PlayerActionDetails playerActionDetails, Action onFinished)
    {
        // The position is committed before the caller's callback, so code in onFinished already
        // sees the new GetCurrentPos; if the subclass never calls this wrapper, neither step
        // happens.
        Action onAnimFinishedAction = delegate ()
        {
            UpdateCurrentPos(playerActionDetails);
            if (onFinished != null)
                onFinished();
        };
        PlayCommandDetailFlow(playerActionDetails, onAnimFinishedAction);
    }

    // Init player, and set default action idle
    public virtual void InitPlayer(CodingGameManagerBase codingGameManager, int playerId, GameMapGeneralInfo.PlayerPositionAndDirection initPos, bool isPlaySFX, int playerIndex = 0)
    {
        // Fields are set before SetPlayerToInitPos because a subclass version reads initialPos and
        // may play an animation that asks codingGameManager for the speed.
        this.codingGameManager = codingGameManager;
        this.playerId = playerId;
        this.isPlaySFX = isPlaySFX;
        this.playerIndex = playerIndex;
        initialPos = initPos;
        SetPlayerToInitPos();
    }
}
