/*
 * Shared base for the coding-game scene managers, published through a static Instance that each
 * Awake overwrites. Subclasses supply the orbit pivot, the profile setup and the compass and drag
 * rules. RotateCamera and UpdateCameraBlock share the isBlockCameraDrag flag, and API failures
 * lead to a network-error popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Dallatix.Core;
using System;

public abstract class CodingGameSceneManagerBase : MonoBehaviour
{
    public static CodingGameSceneManagerBase Instance;

    public Camera perspectiveCamera;

    public ResultPanel resultPanel;

    public LCStageResult stageResult;

    /// <summary>
    /// Starts true, so RotateCamera does nothing until UpdateCameraBlock clears the flag.
    /// </summary>
    protected bool isBlockCameraDrag = true;

    protected Vector3 middlePosition;  // middle position to calculate rotate

    #region abstract {{{
    protected abstract void SetCameraRotatePoint();

    protected abstract void InitUserProfile();

    public abstract void SetCompassAndBlockCameraDrag(bool isShowCompass);

    public abstract bool CheckIsAbleToDragCommands();

    #endregion abstract }}}

    void Awake()
    {
        Instance = this;
    }

    public void RotateCamera(float angle)
    {
        if (isBlockCameraDrag) {
            return;
        }

        print("middle position:::" + middlePosition);
        // Orbits the camera around middlePosition about the world up axis by angle degrees.
        perspectiveCamera.transform.RotateAround(middlePosition, Vector3.up, angle);
    }

    protected void UpdateCameraBlock(bool isBlockCameraDrag)
    {
        // Acts only while dragging is blocked: once the flag is false, every later call returns
        // here, so dragging stays unblocked.
        if (!this.isBlockCameraDrag) {
            return;
        }
        this.isBlockCameraDrag = isBlockCameraDrag;
    }

    public void ResetStarCollected()
    {
        stageResult.StopEnergyFill();
        stageResult.RestartStarCollect();
    }

    public void APICallFailedAction(AccountManager.ErrorType errorType, Action retryAction)
    {
        switch (errorType)
        {
            // None and the session errors do nothing here; NetworkError and any error not listed
            // show the popup with retryAction.
            case AccountManager.ErrorType.None:
            case AccountManager.ErrorType.TokenExpired:
            case AccountManager.ErrorType.OtherDeviceLoggedIn:
            case AccountManager.ErrorType.TokenInvalid: break;
            case AccountManager.ErrorType.NetworkError: //network failed
            default:
                GameManager.PopupGeneralNetworkErrorPanel(retryAction: retryAction);
                break;
        }
    }
    
}
