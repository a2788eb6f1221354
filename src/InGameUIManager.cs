/*
 * Shows, hides and enables in-game controls. In single-player outside ACG mode, ResetGameButtons
 * shows pause and x1 and makes them clickable, and SetAnimationSpeed swaps which speed button is
 * visible. The collaboration methods show the ready-go canvas with its sound, hide it, then show
 * and hide the retry button.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameUIManager : MonoBehaviour {

	public GameObject fastForwardButton_x1, fastForwardButton_x2, pauseButton, tryAgainButton;

	// Collaboration
	[Header("Collaboration")]
	[Space(5)]
	public GameObject readyGoCanvas;


	public void ResetGameButtons()
	{
		if (GameDataCtx.isSinglePlayer && GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.ACG) {
			pauseButton.SetActive (true);
			fastForwardButton_x1.SetActive (true);
			fastForwardButton_x2.SetActive (false);

			UpdateGameEndButtonStatus (true);
		}
	}

	/// <summary>
	/// Changes only interactability, not visibility, so the x2 button hidden above also becomes
	/// clickable for when it is shown.
	/// </summary>
	private void UpdateGameEndButtonStatus(bool isEnabled)
	{
		pauseButton.GetComponent<Button> ().interactable = isEnabled;
		fastForwardButton_x1.GetComponent<Button> ().interactable = isEnabled;
		fastForwardButton_x2.GetComponent<Button> ().interactable = isEnabled;
	}

	public void SetAnimationSpeed(int animSpeed)
	{
		if (GameDataCtx.isSinglePlayer && GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.ACG) {
			// Exactly one speed button stays visible. Any value other than 2, such as 0 or 3,
			// gives the same x1 state as 1.
			switch (animSpeed) {
			case 1:
				fastForwardButton_x1.SetActive (true);
				fastForwardButton_x2.SetActive (false);
				break;
			case 2:
				fastForwardButton_x1.SetActive (false);
				fastForwardButton_x2.SetActive (true);
				break;
			default:
				fastForwardButton_x1.SetActive (true);
				fastForwardButton_x2.SetActive (false);
				break;
			}
		}
	}

	public void CollaborationReadyToStartSimulation()
	{
		readyGoCanvas.SetActive (true);
		AudioManager.instance.PlayReadyGo ();
	}

	public void CollaborationStartSimulation()
	{
		readyGoCanvas.SetActive (false);
	}

	public void CollaborationAnimationEnd()
	{
		tryAgainButton.SetActive (true);
	}

	public void CollaborationTryAgainButton ()
	{
		tryAgainButton.SetActive (false);
	}
}
