/*
 * Controls one game-mode card in a swipeable carousel, forwarding focus, lock state and a 0-to-1
 * focus interpolation to its view. Between StartSwiping and StopSwiping, Update asks the swiper
 * every frame for an interpolation based on the card's horizontal position and applies it to the
 * view. Outside a swipe, the list caller sets the display directly.
 */
using UnityEngine;
using System;
using Dallatix.Core;

public class ARBoardGameModeObjectManager : MonoBehaviour
{ 
	public ARBoardGameModeObjectView view;

	public ARBoardGameModeObjectSwiper swiper;

	public bool isLocked;

	private bool isSwiping = false;

	private bool isFocusing = false;

	#region Unity Common Methods
	// Update is called once per frame
	void Update()
	{
		if (isSwiping)
		{
			float interpolation = swiper.GetStageObjecInterpolation(gameObject.transform.position.x);
			view.UpdateWithInterpolation(interpolation, isLocked);
		}
	}
	#endregion //Unity Common Methods

	#region Public interface with Level object list display manager
	public void UpdateDisplay(bool isFocus, float interpolation)
	{
		isFocusing = isFocus;
		view.UpdateDisplay(isFocus, isLocked, interpolation);
	}

	public void StartSwiping()
	{
		// Hides the focus-only UI without passing an interpolation, so scale and dimming are left
		// to Update during the swipe.
		view.UpdateDisplay(false, isLocked);
		isSwiping = true;
	}

	public void StopSwiping(bool isFocus, float interpolation)
	{
		isFocusing = isFocus;
		view.UpdateDisplay(isFocus, isLocked, interpolation);
		isSwiping = false;
	}

	public bool GetIsFocusing()
	{
		return isFocusing;
	}
	#endregion //Public interface with Level object list display manager

	#region Button delegate
	public void OnEnterBtnClick()
	{
		// Drops the focus-only UI while keeping full focus scale and brightness.
		view.UpdateDisplay(false, isLocked, 1f);
		Action hideLoadingBarCallBack = () =>
		{
			GameUtil.Instance.HideLoadingCanvas();
		};

		if(Singleton<AccountManager>.Instance.ChosenLevelId == 56)
        {
			hideLoadingBarCallBack();
		}
	}

	public void OnIslandImageClick()
	{
	}
	#endregion //Button delegate
}
