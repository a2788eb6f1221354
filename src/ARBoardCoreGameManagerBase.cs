/*
 * Abstract base for a board's core game manager. It holds the Vuforia tracker and the board's
 * corner and gap marker transforms, and leaves grid size, borders, text, game flow and tile lookup
 * to subclasses. GetChildRefTransform is what the player controller uses to turn a grid Position
 * into a spawn point.
 * Defines the default behaviour for a board-game mode manager. Grid size comes from the shared
 * board position constants, there are no gaps or borders, no child transform is found, and the
 * lifecycle hooks do nothing. A derived manager overrides only what its mode needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

public abstract class ARBoardCoreGameManagerBase : MonoBehaviour
{
    public TrackableBehaviour boardTracker;
    public Transform boardTrackerTransform;
    public GameObject coreGameCanvas;
    public Transform boardCorner_LowerLeft;
    public Transform boardCorner_LowerRight;
    public Transform boardCorner_UpperLeft;
    public Transform boardCorner_UpperRight;
    public Transform boardGapMarker_Left;
    public Transform boardGapMarker_Right;

    /// <summary>
    /// Both coroutines wait one frame before changing the tracker, so the change lands on the next
    /// frame.
    /// </summary>
    virtual public IEnumerator HideboardTrackerCoroutine()
    {
        yield return null;
        this.boardTrackerTransform.gameObject.SetActive(false);
    }

    virtual public IEnumerator SetBoardTrackerComponentEnableCoroutine(bool isEnable)
    {
        yield return null;
        this.boardTracker.enabled = isEnable;
    }

    public virtual void InitAllText()
    {

    }

    public virtual void InitGameFlow()
    {

    }

    public virtual int GetNoOfGridInWidth()
    {
        return AR_Block_BoardPositionManager.AR_Block_BoardPositionVariable.AR_BLOCK_BOARD_WIDTH_NUM;       
    }

    public virtual int GetNoOfGridInHeight()
    {
        return AR_Block_BoardPositionManager.AR_Block_BoardPositionVariable.AR_BLOCK_BOARD_HEIGHT_NUM;        
    }

    public virtual bool GetHaveWidthGap()
    {
        return false;
    }

    public virtual float GetDetermineHalfWidthBorder()
    {
        return 0;
    }

    public virtual bool GetHaveHeightGap()
    {
        return false;
    }

    public virtual float GetDetermineHalfHeightBorder()
    {
        return 0;
    }

    public virtual void StartOverGame()
    {

    }

    public virtual void ResetGame()
    {

    }

    public virtual void ClearStoredInfo()
    {

    }

    /// <summary>
    /// Empty by default, so a manager that does not override this drops every tracker reported to
    /// it.
    /// </summary>
    public virtual void AddTrackerComponent(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection posDir, int trackerId = -1)
    {

    }

    public virtual Transform GetChildRefTransform(Position position)
    {
        return null;
    }

    /// <summary>
    /// Serializable so Unity can save it and show it in the inspector; it pairs a tracker type with
    /// a grid position and facing.
    /// </summary>
    [Serializable]
    public class TrackerComponent
    {
		public ARBoardVariable.TrackerType trackerType;
		public GameMapGeneralInfo.PlayerPositionAndDirection position;

		public TrackerComponent(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection position)
		{
			this.trackerType = trackerType;
			this.position = position;
		}
	}
}
