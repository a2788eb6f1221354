/*
 * Abstract base for a board's core game manager. It holds the Vuforia tracker and the board's
 * corner and gap marker transforms, and leaves grid size, borders, text, game flow and tile lookup
 * to subclasses. GetChildRefTransform is what the player controller uses to turn a grid Position
 * into a spawn point.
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

    public abstract int GetNoOfGridInWidth();
    public abstract int GetNoOfGridInHeight();
    public abstract bool GetHaveWidthGap();
    public abstract float GetDetermineHalfWidthBorder();
    public abstract bool GetHaveHeightGap();
    public abstract float GetDetermineHalfHeightBorder();
    public abstract void InitAllText();
    public abstract void InitGameFlow();
    public abstract void StartOverGame();
    public abstract void ResetGame();

    public abstract Transform GetChildRefTransform(Position position);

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

	/// <summary>
	/// trackerId is -1 when the caller gives none.
	/// </summary>
	public abstract void AddTrackerComponent(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection position, int trackerId = -1);
}
