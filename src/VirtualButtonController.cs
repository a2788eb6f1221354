/*
 * Watches the eight start-point virtual buttons while the board is being scanned and turns a
 * steady press into a chosen start point for each side. Start registers this component with every
 * button and splits the list: the first four go to the left side and the rest to the right. Each
 * frame that ImageTargetManager.IsScanning is true, SetVirtualButton counts how long one button
 * per side has been held. After enough frames it locks that button in and sends its board position
 * to the speed-match game manager. A locked side ignores presses until ResetVirtualButton clears
 * it.
 */
using UnityEngine;
using Vuforia;

public class VirtualButtonController : MonoBehaviour, IVirtualButtonEventHandler {
    public static VirtualButtonController instance;
	public GridText gridText;
	ImageTargetManager boardPositionManager;

	[System.Serializable]
	public class StartPosVirtualButton{
		public StartPos startPos;
		public VirtualButtonBehaviour virtualButton;
		public bool enabled;
	}
	/// <summary>
	/// Per-side press counters, counted in frames rather than seconds, paired with the button
	/// currently being counted.
	/// </summary>
	float verifyTimerLeftBtn = 0;
	float verifyTimerRightBtn = 0;
	StartPosVirtualButton verifyStartPosBtnLeft;
	StartPosVirtualButton verifyStartPosBtnRight;

	/// <summary>
	/// Expects eight entries, four per side, because Start copies indexes 4 and up into a four-slot
	/// right array.
	/// </summary>
	public StartPosVirtualButton[] startPosVirtualButtons;

	/// <summary>
	/// Once a side's flag is true, SetVirtualButton stops reading that side's buttons.
	/// </summary>
	private bool isStartingPointEnabled_Left = false; //Check whether a starting point is enabled, there are only one starting point can be enabled in a game without hardware 
	private bool isStartingPointEnabled_Right = false; //Check whether a starting point is enabled, there are only one starting point can be enabled in a game without hardware 

	public StartPosVirtualButton[] startPosVirtualButtons_Left;
	public StartPosVirtualButton[] startPosVirtualButtons_Right;
	public StartPosVirtualButton enabledStartPosVirtualButtons_Left;
	public StartPosVirtualButton enabledStartPosVirtualButtons_Right;


	void Awake(){
        instance = this;
	}

	// Use this for initialization
	void Start () {
		boardPositionManager = ImageTargetManager.instance;
		for (int i = 0; i < startPosVirtualButtons.Length; ++i) {
			// Registration only reaches the empty callbacks below; the press state is read by
			// polling Pressed instead.
			startPosVirtualButtons [i].virtualButton.RegisterEventHandler (this);
		}
		isStartingPointEnabled_Left = false; 
		isStartingPointEnabled_Right = false;
		startPosVirtualButtons_Left = new StartPosVirtualButton[4];
		startPosVirtualButtons_Right = new StartPosVirtualButton[4];
		for (int i = 0; i < startPosVirtualButtons.Length; ++i) {
			if (i < 4) {
				startPosVirtualButtons_Left[i] = startPosVirtualButtons[i];
			} else {
				startPosVirtualButtons_Right[i - 4] = startPosVirtualButtons[i];
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Buttons are only read during scanning, so presses at any other time never count.
		if (ImageTargetManager.IsScanning) {
			SetVirtualButton ();
		}
	}

	public void OnButtonPressed(VirtualButtonBehaviour virtualButton){
	}

	public void OnButtonReleased(VirtualButtonBehaviour virtualButton){
	}

	/// <summary>
	/// A button must be the same pressed one on consecutive calls to build up its count. Seeing a
	/// different button resets the count to 0, and a call with nothing pressed leaves the count as
	/// it is. For example, left button A is first seen at count 0 and reaches 15 on its sixteenth
	/// pressed frame. Two buttons on the same side pressed together keep resetting each other, so
	/// neither is chosen.
	/// </summary>
	public void SetVirtualButton(){
		if (isStartingPointEnabled_Left == false) {
			foreach (StartPosVirtualButton btn in startPosVirtualButtons_Left) {
				if (btn.virtualButton.Pressed) {
					if (verifyStartPosBtnLeft == btn) {
						verifyTimerLeftBtn++;
					} else {
						verifyTimerLeftBtn = 0;
					}
					verifyStartPosBtnLeft = btn;
					print ("~~~~LEFT BTN VerifyTimer:::: " + verifyTimerLeftBtn + "   NAME::: " + verifyStartPosBtnLeft.virtualButton.name);
				}
			}

			// After the lock the count and candidate are cleared, and the side's flag is now true,
			// so this block stays skipped until a reset.
			if (verifyTimerLeftBtn >= 15f) {
				SetButtonsEnabled (verifyStartPosBtnLeft);
				verifyTimerLeftBtn = 0;
				verifyStartPosBtnLeft = null;
			}

		}

		if (isStartingPointEnabled_Right == false) {
			foreach (StartPosVirtualButton btn in startPosVirtualButtons_Right) {
				if (btn.virtualButton.Pressed) {
					if (verifyStartPosBtnRight == btn) {
						verifyTimerRightBtn++;
					} else {
						verifyTimerRightBtn = 0;
					}
					verifyStartPosBtnRight = btn;
					print ("~~~~RIGHT BTN VerifyTimer:::: " + verifyTimerRightBtn + "   NAME::: " + verifyStartPosBtnRight.virtualButton.name);
				}
			}

			if (verifyTimerRightBtn >= 15f) {
				SetButtonsEnabled (verifyStartPosBtnRight);
				verifyTimerRightBtn = 0;
				verifyStartPosBtnRight = null;
			}

		}

	}

	/// <summary>
	/// Only sides that have a chosen start point are cleared; each button's enabled flag is set
	/// false and the side's flag and chosen button are dropped.
	/// </summary>
	public void ResetVirtualButton () {
		if (isStartingPointEnabled_Left == true) {
			foreach (StartPosVirtualButton btn in startPosVirtualButtons_Left) {
				SetButtonsDisable (btn);
			}
		}

		if (isStartingPointEnabled_Right == true) {
			foreach (StartPosVirtualButton btn in startPosVirtualButtons_Right) {
				SetButtonsDisable (btn);
			}
		}
	}
		
	void SetButtonsEnabled(StartPosVirtualButton startPosVirtualButton){
		startPosVirtualButton.enabled = true;
		SetStartingPointEnabled (startPosVirtualButton);
	}

	void SetButtonsDisable(StartPosVirtualButton startPosVirtualButton){
		startPosVirtualButton.enabled = false;
		SetStartingPointDisable (startPosVirtualButton);
	}

	/// <summary>
	/// Finds the side by reference: the left array is searched first, then the right, and each side
	/// passes its own start position from the lookup table to the game manager.
	/// </summary>
	void SetStartingPointEnabled(StartPosVirtualButton startPosVirtualButton){
		foreach (StartPosVirtualButton btn in startPosVirtualButtons_Left) {
			if (btn == startPosVirtualButton) {
				isStartingPointEnabled_Left = true;
				enabledStartPosVirtualButtons_Left = btn;
				SpeedMatchCoreGameManager.instance.SetLeftCharacterStartPos (ARBoardVariable.SPEEMATCH_STARTPOS_POSITION_DICT [enabledStartPosVirtualButtons_Left.startPos]);
				return;
			}		
		}

		foreach (StartPosVirtualButton btn in startPosVirtualButtons_Right) {
			if (btn == startPosVirtualButton) {
				isStartingPointEnabled_Right = true;
				enabledStartPosVirtualButtons_Right = btn;
				SpeedMatchCoreGameManager.instance.SetRightCharacterStartPos (ARBoardVariable.SPEEMATCH_STARTPOS_POSITION_DICT [enabledStartPosVirtualButtons_Right.startPos], true);
				return;
			}		
		}
    }

    void SetStartingPointDisable(StartPosVirtualButton startPosVirtualButton){
		foreach (StartPosVirtualButton btn in startPosVirtualButtons_Left) {
			if (btn == startPosVirtualButton) {
				isStartingPointEnabled_Left = false;
				enabledStartPosVirtualButtons_Left = null;
				return;
			}
		}

		foreach (StartPosVirtualButton btn in startPosVirtualButtons_Right) {
			if (btn == startPosVirtualButton) {
				isStartingPointEnabled_Right = false;
				enabledStartPosVirtualButtons_Right = null;
				return;
			}
		}
	}

	/// <summary>
	/// Returns the flag of whichever side holds the button, or false for a button on neither side.
	/// </summary>
	bool GetStartingPointEnabled(StartPosVirtualButton startPosVirtualButton){
		foreach (StartPosVirtualButton btn in startPosVirtualButtons_Left) {
			if (btn == startPosVirtualButton) {
				return isStartingPointEnabled_Left;
			}
		}

		foreach (StartPosVirtualButton btn in startPosVirtualButtons_Right) {
			if (btn == startPosVirtualButton) {
				return isStartingPointEnabled_Right;
			}
		}

		return false;
	}
}
