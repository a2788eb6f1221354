/*
 * Reports an obstacle card's screen position to the shared ImageTargetManager every frame it is
 * tracked while scanning is on. It uses id -1 and a fixed Up direction, so only its cell matters.
 */
using UnityEngine;
using Vuforia;

public class ObstacleTrackableEventHandler : DefaultTrackableEventHandler
{
    public ARBoardVariable.TrackerType trackerType;
    ImageTargetManager imageTargetManager;
    bool isTracked = false;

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

    private void Update()
    {
        if(isTracked && ImageTargetManager.IsScanning)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            imageTargetManager.UpdateTrackerPosition(-1, trackerType, screenPos, GameMapGeneralInfo.Direction.Up);
        }
    }
}
