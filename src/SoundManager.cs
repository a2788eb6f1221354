/*
 * Stores the sound and music on/off choices in PlayerPrefs under "useSound" and "useMusic", with 1
 * meaning on and 0 meaning off. StartSoundManager should run first so that each missing key gets
 * its default of 1. The toggle methods then flip the stored value and log it.
 */
using UnityEngine;

public class SoundManager : Singleton<SoundManager> {
	void Awake() {
	}

	public void StartSoundManager() {
		SetDefaultSound ();
		SetDefaultMusic ();
		NeedSound ();
	}

	/// <summary>
	/// Sets the default sound to on if it was not set before.
	/// </summary>
	public void SetDefaultSound () {
		if (!PlayerPrefs.HasKey ("useSound")) {
			PlayerPrefs.SetInt ("useSound", 1);
		}
	}

	public void SetDefaultMusic () {
		if (!PlayerPrefs.HasKey ("useMusic")) {
			PlayerPrefs.SetInt ("useMusic", 1);
		}
	}

	public void NeedSound () {
		if (PlayerPrefs.GetInt ("useSound") == 0) {
		}
		print ("USE SOUND::::" + PlayerPrefs.GetInt ("useSound"));
	}

	public void NeedMusic () {
		if (PlayerPrefs.GetInt ("useMusic") == 0) {
		}
		print ("USE MUSIC::::" + PlayerPrefs.GetInt ("useMusic"));
	}

	/// <summary>
	/// GetInt returns 0 for a missing key, so toggling before the defaults exist writes 1.
	/// </summary>
	public void ToggleSound () {
		if (PlayerPrefs.GetInt ("useSound") == 0) {
			PlayerPrefs.SetInt ("useSound", 1);
		}else{
			PlayerPrefs.SetInt ("useSound", 0);
		}
		print ("CHANGE PLAYER PREF::::" +  PlayerPrefs.GetInt ("useSound"));
	}

	public void ToggleMusic () {
		if (PlayerPrefs.GetInt ("useMusic") == 0) {
			PlayerPrefs.SetInt ("useMusic", 1);
		}else{
			PlayerPrefs.SetInt ("useMusic", 0);
		}
		print ("CHANGE PLAYER PREF::::" + PlayerPrefs.GetInt ("useMusic"));
	}	




}
