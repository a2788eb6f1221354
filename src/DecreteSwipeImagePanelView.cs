/*
 * Owns the guide's visuals. InitUI decides whether the title, bottom button and browser icon
 * appear, links the visible labels to localization keys and applies the current language. It then
 * builds a new cyclic swipe model over the sprites and descriptions, starting at index 0. The
 * language-change handler is subscribed once and removed when the object is destroyed. The other
 * methods either forward to the model or toggle the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DecreteSwipeImagePanelView : MonoBehaviour
{
    public GameObject panel;
    private DiscreteSwipeModel swipeModel;
    public SimpleDiscreteSwipeSpriteView swipeView;
    public GameObject titleTextObject;
    public GameObject descriptionTextObject;
    public GameObject bottomButtonObject;
    public GameObject browserIconObject;

    [Header("Localization")]
    public Text titleText;
    public Text bottomButtonText;
    private Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
    private bool hasAddedLangChangeEvent = false;

    public void InitUI(List<Sprite> orderedSwipeSpriteList, List<string> orderedDescriptionTextList, bool isShowBottomButton, bool isShowBrowserIconObject = false, string titleTextKey = null, string bottomButtonTextKey = null)
    {
        bool isShowTitle = !String.IsNullOrEmpty(titleTextKey);
        if (!isShowBottomButton)
        {
            // A hidden bottom button loses its key, so SetText does not register it for
            // localization.
            bottomButtonTextKey = null;
        }
        ShowComponent(isShowTitle, isShowBottomButton, isShowBrowserIconObject);
        SetText(titleTextKey, bottomButtonTextKey);

        // Guarded so repeated InitUI calls do not stack duplicate handlers on the static event.
        if (!hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent += OnLangChanged;
            hasAddedLangChangeEvent = true;
        }
        // Applies the current language right away instead of waiting for the next language change.
        OnLangChanged();

        // Each call replaces the previous model; the sprite list comes first and the description
        // list second in the object array.
        swipeModel = new DiscreteSwipeModel(swipeView, DiscreteSwipeModel.SwipeStyle.LeftToRightCyclic, 0, new object[] { orderedSwipeSpriteList, orderedDescriptionTextList });
    }

    private void OnDestroy()
    {
        if (hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent -= OnLangChanged;
        }
    }

    public void ResetUI()
    {
        swipeModel.ResetSwipe();
    }

    public void ShowPanel()
    {
        panel.SetActive(true);
    }

    public void HidePanel()
    {
        panel.SetActive(false);
    }

    public bool TrySwipe(DiscreteSwipeModel.SwipeDirection direction)
    {
        return swipeModel.TrySwipe(direction);
    }

    public int GetCurrentSwipeIndex()
    {
        return swipeModel.GetCurrentSwipeIndex();
    }

    private void ShowComponent(bool isShowTitle, bool isShowBottomButton, bool isShowBrowserIconObject)
    {
        titleTextObject.SetActive(isShowTitle);
        bottomButtonObject.SetActive(isShowBottomButton);
        browserIconObject.SetActive(isShowBrowserIconObject);
    }

    private void SetText(string titleTextKey = null, string bottomButtonTextKey = null)
    {
        // Cleared first so keys from an earlier InitUI are not applied again.
        labelToKeyDict.Clear();
        if (!String.IsNullOrEmpty(titleTextKey))
        {
            labelToKeyDict.Add(titleText, titleTextKey);
        }
        if (!String.IsNullOrEmpty(bottomButtonTextKey))
        {
            labelToKeyDict.Add(bottomButtonText, bottomButtonTextKey);
        }
    }

    private void OnLangChanged()
    {
        Singleton<LanguageManager>.instance.SetWord(labelToKeyDict, null, false);
    }
}
