/*
 * Switches the device camera to continuous autofocus once Vuforia has started, and again each time
 * the app resumes from pause.
 */
using UnityEngine;
using Vuforia;

public class CustomVuforiaManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		VuforiaARController.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);
		VuforiaARController.Instance.RegisterOnPauseCallback(OnPaused);
	}

	void OnDestroy () {
		VuforiaARController.Instance.UnregisterVuforiaStartedCallback(OnVuforiaStarted);
		VuforiaARController.Instance.UnregisterOnPauseCallback(OnPaused);
	}
	
	private void OnVuforiaStarted()
	{
		CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
	}
	
	private void OnPaused(bool paused)
	{
		if (!paused) // resumed
		{
			CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
		}
	}
}
