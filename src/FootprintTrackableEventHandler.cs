/*
 * Feeds one footprint marker into ImageTargetManager. Vuforia's found and lost callbacks flip a
 * flag. While that flag is set and scanning is on, each frame projects the marker's world position
 * to screen space, turns its forward vector into a board direction, and reports both.
 */
using UnityEngine;

public class FootprintTrackableEventHandler : DefaultTrackableEventHandler
{
    public ARBoardVariable.TrackerType trackerType;

    private ImageTargetManager imageTargetManager;

    private bool isTracked = false;

    protected override void Start()
    {
        base.Start();
        imageTargetManager = ImageTargetManager.instance;
    }

    protected override void OnTrackingFound()
    {
        isTracked = true;
    }

    protected override void OnTrackingLost()
    {
        isTracked = false;
    }

    void Update()
    {
        if (isTracked && ImageTargetManager.IsScanning)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
            GameMapGeneralInfo.Direction faceDirection = imageTargetManager.GetFacingDirectionFromBoard(this.transform.forward);
            imageTargetManager.UpdateTrackerPosition(-1, trackerType, screenPos, faceDirection);
        }
    }
}
