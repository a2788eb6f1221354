/*
 * Drives the swipeable image guide. InitAndShow passes the settings to the view and shows it,
 * while Show resets the guide to its first image and shows it again. Arrow taps and horizontal
 * drags become page changes through SwitchImage, each logged under event names chosen by the
 * active scene, either "VerifyAppData" or "LearningCenterLevel". In "LearningCenterLevel", opening
 * the guide and each successful page change also add a full-version upsell log, with a 1-based
 * image number, to both analytics managers. Closing the guide there asks for the collected logs to
 * be sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DecreteSwipeImagePanelManager : MonoBehaviour, IEndDragHandler
{
    /// <summary>
    /// Fixed bundle of what the guide shows. By default there is no bottom button, no browser icon,
    /// no title and no bottom-button callback.
    /// </summary>
    public class Settings
    {
        public Settings(List<Sprite> orderedSwipeSpriteList, List<string> orderedDescriptionTextList, bool isShowBottomButton = false, bool isShowBrowserIconObject = false, string titleTextKey = null, string bottomButtonTextKey = null, Action bottomButtonClicked = null) 
        {
            this.orderedSwipeSpriteList = orderedSwipeSpriteList;
            this.orderedDescriptionTextList = orderedDescriptionTextList;
            this.isShowBottomButton = isShowBottomButton;
            this.isShowBrowserIconObject = isShowBrowserIconObject;
            this.titleTextKey = titleTextKey;
            this.bottomButtonTextKey = bottomButtonTextKey;
            this.bottomButtonClicked = bottomButtonClicked;
        }

        public List<Sprite> orderedSwipeSpriteList { get; private set; }
        public List<string> orderedDescriptionTextList { get; private set; }
        public bool isShowBottomButton { get; private set; }
        public bool isShowBrowserIconObject { get; private set; }
        public string titleTextKey { get; private set; }
        public string bottomButtonTextKey { get; private set; }
        public Action bottomButtonClicked { get; private set; }
    }

    /// <summary>
    /// Horizontal drag distance in screen pixels. Dragging from x=500 to x=750 (+250) goes to the
    /// previous page, x=500 to x=250 (-250) goes to the next page, and x=500 to x=400 (-100) does
    /// nothing.
    /// </summary>
    private const float SWITCH_PAGE_TRIGGER_DRAG_DIST = 200f;

    public DecreteSwipeImagePanelView view;
    private Action bottomButtonClicked;

    public void InitAndShow(Settings settings)
    {
        view.InitUI(settings.orderedSwipeSpriteList, settings.orderedDescriptionTextList, settings.isShowBottomButton, settings.isShowBrowserIconObject, settings.titleTextKey, settings.bottomButtonTextKey);
        view.ShowPanel();
        this.bottomButtonClicked = settings.bottomButtonClicked;
        if (SceneManager.GetActiveScene().name == "LearningCenterLevel")
        {
            // Opening logs with false and the image shown on opening; page changes log with true.
            Singleton<MicroBehaviourManager>.Instance.AddSelectGetFullVersionUpsellPopupLog(false, GetSwipeImageNo());
            Singleton<CodingAnalyticsManager>.Instance.AddSelectGetFullVersionUpsellPopupLog(false, GetSwipeImageNo());
        }
    }

    public void Show()
    {
        // Needs InitAndShow to have run first, because the view creates its swipe model there;
        // Show reuses that content and only rewinds it.
        view.ResetUI();
        view.ShowPanel();
        if (SceneManager.GetActiveScene().name == "LearningCenterLevel")
        {
            Singleton<MicroBehaviourManager>.Instance.AddSelectGetFullVersionUpsellPopupLog(false, GetSwipeImageNo());
            Singleton<CodingAnalyticsManager>.Instance.AddSelectGetFullVersionUpsellPopupLog(false, GetSwipeImageNo());
        }
    }

    private void Hide()
    {
        view.HidePanel();
    }

    private int GetSwipeImageNo()
    {
        // Converts the model's 0-based index to the number logged, so index 0 is logged as image
        // 1.
        return view.GetCurrentSwipeIndex() + 1;
    }

    private void SwitchImage(DiscreteSwipeModel.SwipeDirection direction, bool isGetFullVersionPanel)
    {
        // Nothing is logged when the view reports that no move happened.
        bool isSwitchSuccess = view.TrySwipe(direction);
        if (isSwitchSuccess)
        {
            if (isGetFullVersionPanel)
            {
                Singleton<MicroBehaviourManager>.Instance.AddSelectGetFullVersionUpsellPopupLog(true, GetSwipeImageNo());
                Singleton<CodingAnalyticsManager>.Instance.AddSelectGetFullVersionUpsellPopupLog(true, GetSwipeImageNo());
            }
        }
    }

    /// <summary>
    /// A finger moving left means next screen and uses SwipeDirection.Right, the same as the right
    /// arrow. Scenes other than the two named ones still switch pages but log nothing.
    /// </summary>
    private void OnSwipeLeft()
    {
        bool isGetFullVersionPanel = false;
        Scene currentScene = SceneManager.GetActiveScene();
        if (currentScene.name == "VerifyAppData") {
            Singleton<PLLogManager>.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Explorer Program Guest", "swipe_ExploreProgramGuest_NextScreen");  
        } else if (SceneManager.GetActiveScene().name == "LearningCenterLevel") {
            Singleton<PLLogManager>.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Full Version Guest", "swipe_FullVersionGuest_NextScreen");
            isGetFullVersionPanel = true;
        }
        SwitchImage(DiscreteSwipeModel.SwipeDirection.Right, isGetFullVersionPanel);
    }

    /// <summary>
    /// A finger moving right means previous screen and uses SwipeDirection.Left, matching the left
    /// arrow.
    /// </summary>
    private void OnSwipeRight()
    {
        bool isGetFullVersionPanel = false;
        Scene currentScene = SceneManager.GetActiveScene();
        if (currentScene.name == "VerifyAppData") {
            Singleton<PLLogManager>.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Explorer Program Guest", "swipe_ExploreProgramGuest_PreviousScreen");
        } else if (SceneManager.GetActiveScene().name == "LearningCenterLevel") {
            Singleton<PLLogManager>.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Full Version Guest", "swipe_FullVersionGuest_PreviousScreen");
            isGetFullVersionPanel = true;
        }
        SwitchImage(DiscreteSwipeModel.SwipeDirection.Left, isGetFullVersionPanel);
    }

    


	public void OnLeftBtnClick()
	{
        bool isGetFullVersionPanel = false;
		Scene currentScene = SceneManager.GetActiveScene();
		if (currentScene.name == "VerifyAppData") {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program Guest", "tap_ExploreProgramGuest_PreviousScreen");
		} else if (SceneManager.GetActiveScene().name == "LearningCenterLevel") {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest", "tap_FullVersionGuest_PreviousScreen");
            isGetFullVersionPanel = true;
        }
        SwitchImage(DiscreteSwipeModel.SwipeDirection.Left, isGetFullVersionPanel);
    }

    public void OnRightBtnClick()
    {
        bool isGetFullVersionPanel = false;
        Scene currentScene = SceneManager.GetActiveScene();
        if (currentScene.name == "VerifyAppData") {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program Guest", "tap_ExploreProgramGuest_NextScreen");
        } else if (SceneManager.GetActiveScene().name == "LearningCenterLevel") {
            Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest", "tap_FullVersionGuest_NextScreen");
            isGetFullVersionPanel = true;
        }
        SwitchImage(DiscreteSwipeModel.SwipeDirection.Right, isGetFullVersionPanel);
    }

    /// <summary>
    /// The callback is optional, so with none supplied the bottom button does nothing.
    /// </summary>
    public void OnBottomBtnClick()
    {
        if (bottomButtonClicked != null)
        {
            bottomButtonClicked();
        }
    }

	public void OnCloseBtnClick()
	{
        Scene currentScene = SceneManager.GetActiveScene();
		if (currentScene.name == "VerifyAppData") {
			Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program Guest", "tap_ExploreProgramGuest_CancelButton");
		} else if (SceneManager.GetActiveScene().name == "LearningCenterLevel") {
			Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest", "tap_FullVersionGuest_CancelButton");
            // Only in the learning-centre scene are the analytics logs flushed on close, and this
            // happens before the panel is hidden.
            Singleton<CodingAnalyticsManager>.Instance.CheckAndSendLogsToServer(false);
		}
		Hide();
	}

    public void OnEndDrag(PointerEventData eventData)
    {
        // Only the horizontal distance from press to release counts, so vertical movement is
        // ignored and exactly ±200 does not switch.
        if (eventData.position.x - eventData.pressPosition.x > SWITCH_PAGE_TRIGGER_DRAG_DIST)
        {
            OnSwipeRight();
        }
        else if (eventData.position.x - eventData.pressPosition.x < -SWITCH_PAGE_TRIGGER_DRAG_DIST)
        {
            OnSwipeLeft();
        }
    }
}
