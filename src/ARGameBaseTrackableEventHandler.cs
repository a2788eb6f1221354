/*
 * Trackable handler on the image targets of the Learning Center AR mode. The AR mode manager also
 * calls OnTrackableStateChanged itself to show or hide a target's content when it switches views.
 */
using Vuforia;

public class ARGameBaseTrackableEventHandler : DefaultTrackableEventHandler
{
    protected override void OnTrackingFound()
    {
        SetContentActive(true);
    }

    protected override void OnTrackingLost()
    {
        SetContentActive(false);
    }

    /// <summary>
    /// The target's children are its AR content.
    /// </summary>
    private void SetContentActive(bool isActive)
    {
        foreach (UnityEngine.Transform child in transform)
        {
            child.gameObject.SetActive(isActive);
        }
    }
}
