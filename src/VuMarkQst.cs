/*
 * Tracks one speed-match marker. In speed-match mode, Update works out which way the marker faces
 * on the board each frame and turns its number label toward the camera. UpdateVuMarkNumText shows
 * the marker ID on that label. It also reports the marker's screen position and its last computed
 * facing to ImageTargetManager, but only while scanning or when debugBool is set. The tracking
 * callbacks only record whether the marker is currently tracked.
 */
using UnityEngine;
using Vuforia;

public class VuMarkQst : DefaultTrackableEventHandler {
    public ARBoardVariable.TrackerType trackerType;
    public TextMesh vuMarkNumText;
    float directionAngle;
    GameMapGeneralInfo.Direction facingDirection;
    bool isTracked;

    //For Location Check
    public bool debugBool;

    public GameMapGeneralInfo.Direction FacingDirection {
        get {
            return facingDirection;
        }
    }

    protected override void OnTrackingFound () {
        isTracked = true;
    }

    protected override void OnTrackingLost () {
        isTracked = false;
    }

    public void UpdateVuMarkNumText(string vumarkId) {
		if (ARBoardGameManager.instance.GetCurrentGameMode() == ARBoardVariable.BoardMode.SpeedMatch) {
            vuMarkNumText.text = vumarkId;
            // debugBool lets the position report run even when no scan is in progress.
            if (ImageTargetManager.IsScanning || debugBool) {
                Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
                // The ID must be a numeric string, since int.Parse throws otherwise; the facing
                // sent here is the value from the most recent Update.
                ImageTargetManager.instance.UpdateTrackerPosition(int.Parse(vumarkId), ARBoardVariable.TrackerType.SpeedMatchVuMark, screenPos, facingDirection);
            }
		}
	}

    private void OnEnable () {
    }

    // Update is called once per frame
	void Update () {
        if (ARBoardGameManager.instance.GetCurrentGameMode() != ARBoardVariable.BoardMode.SpeedMatch) {
            return;
        }
        
        facingDirection = ImageTargetManager.instance.GetFacingDirectionFromBoard(transform.forward);

        // Aims the label along the camera's own forward and up, so the text stays upright and
        // readable from the camera.
        vuMarkNumText.transform.LookAt(vuMarkNumText.transform.position + Camera.main.transform.rotation * Vector3.forward,
            Camera.main.transform.rotation * Vector3.up);
	}

    public Vector3 GetNormalizedRotation () {
        // Unit vector of the marker's forward axis in world space.
        return Vector3.Normalize(transform.rotation * Vector3.forward);
    }
}
