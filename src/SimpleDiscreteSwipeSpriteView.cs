/*
 * Shows one sprite at a time with a localized caption and a row of indicator dots, where the dot
 * for the current index uses the "on" sprite. Init must run first: it copies the sprites and
 * caption keys from additionalInfos, builds one dot per sprite, and subscribes once to language
 * changes, which re-translate the captions and swap the font. Reset and Swipe then only refresh
 * the image, caption and dots for an index. OnDestroy removes the subscription.
 */
using System.Collections.Generic;
using Dallatix;
using Dallatix.Core;
using UnityEngine;
using UnityEngine.UI;

public class SimpleDiscreteSwipeSpriteView : DiscreteSwipeViewBase
{
    [SerializeField]
    public Image targetImage;
    
    [SerializeField]
    public Text descriptionText;
    
    [SerializeField]
    public Transform indicatorContainer;
    
    [SerializeField]
    public GameObject indicatorTemplate;
    
    [SerializeField]
    public Sprite indicatorOnSprite;
    
    [SerializeField]
    public Sprite indicatorOffSprite;

    private List<Sprite> orderedSwipeSpriteList = new List<Sprite>();

    /// <summary>
    /// The keys are kept so that OnLangChanged can rebuild the translated captions whenever the
    /// language changes.
    /// </summary>
    private List<string> orderedDescriptionTextLocliaztionKeyList = new List<string>();
    private List<string> orderedDescriptionTextList = new List<string>();
    
    private List<Image> orderedIndicatorImageList = new List<Image>();

    /// <summary>
    /// This flag keeps repeated Init calls from subscribing twice, and it lets OnDestroy
    /// unsubscribe only when a subscription exists.
    /// </summary>
    private bool hasAddedLangChangeEvent = false;

    private int currentSwipeIndex = -1;

    public override int GetNoOfSwipeObject()
    {
        return orderedSwipeSpriteList.Count;
    }

    public override void Init(int initialSwipeIndex, object[] additionalInfos)
    {
        // additionalInfos[0] must be a List<Sprite> and additionalInfos[1] a List<string>, or the
        // casts throw. Every index used with the sprites also reads the caption list, so that list
        // needs at least as many entries.
        InitComponents(
            (List<Sprite>) additionalInfos[0], 
            (List<string>) additionalInfos[1]);
        
        SetComponents(initialSwipeIndex);
    }

    void OnDestroy()
    {
        if (hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent -= OnLangChanged;
        }
    }

    public override void Reset(int initialSwipeIndex)
    {
        SetComponents(initialSwipeIndex);
    }

    public override void Swipe(DiscreteSwipeModel.SwipeDirection direction, int fromSwipeIndex, int toSwipeIndex)
    {
        SetComponents(toSwipeIndex);
    }

    private void InitComponents(List<Sprite> orderedSpriteList, List<string> descriptionTextKeyList)
    {
        InitImageSprites(orderedSpriteList);
        InitDescriptions(descriptionTextKeyList);
        InitSwipeIndicators(orderedSpriteList.Count);
    }

    private void SetComponents(int swipeIndex)
    {
        currentSwipeIndex = swipeIndex;
        SetImage(swipeIndex);
        SetDescriptionText(swipeIndex);
        SetSwipeIndicator(swipeIndex);
    }

    private void InitImageSprites(List<Sprite> orderedSpriteList)
    {
        orderedSwipeSpriteList.Clear();
        orderedSwipeSpriteList.AddRange(orderedSpriteList);
        // Sprites dropped from this list by the Clear, and referenced nowhere else, can then be
        // unloaded.
        Resources.UnloadUnusedAssets();
    }

    private void InitDescriptions(List<string> descriptionTextKeyList)
    {
        orderedDescriptionTextLocliaztionKeyList.Clear();
        
        foreach (string descriptionTextKey in descriptionTextKeyList)
        {
            orderedDescriptionTextLocliaztionKeyList.Add(descriptionTextKey);
        }

        if (!hasAddedLangChangeEvent)
        {
            LanguageManager.onLangChangeEvent += OnLangChanged;
            hasAddedLangChangeEvent = true;
        }
        
        // Translating immediately fills orderedDescriptionTextList, so that the SetComponents call
        // right after Init can index it.
        OnLangChanged();
    }

    private void OnLangChanged()
    {
        orderedDescriptionTextList.Clear();
        descriptionText.font = Singleton<LanguageManager>.Instance.GetFont();
        foreach (string descriptionTextKey in orderedDescriptionTextLocliaztionKeyList)
        {
            orderedDescriptionTextList.Add(
                Singleton<LanguageManager>.Instance.GetWord(descriptionTextKey, null, false));
        }

        if (currentSwipeIndex >= 0 && currentSwipeIndex < orderedDescriptionTextList.Count)
        {
            SetDescriptionText(currentSwipeIndex);
        }
    }

    private void InitSwipeIndicators(int noOfSwipeObject)
    {
        orderedIndicatorImageList.Clear();

        // The old dots are removed first, so repeated Init calls don't pile up extra dots.
        GameUtil.DestroyChildren(indicatorContainer, null);

        List<GameObject> spriteObjectList = new List<GameObject>();
            
        for(int t=0; t<noOfSwipeObject; t++)
        {
            var imgObj = Instantiate(indicatorTemplate) as GameObject;
            imgObj.SetActive(true);
            
            spriteObjectList.Add(imgObj);
        }
        
        GameUtil.InsertChildrenListToParentTransform(indicatorContainer, spriteObjectList, false, -1, false);
            
        // The Image components are collected in creation order, so dot t matches sprite t. The
        // template must carry an Image for this to work.
        foreach (GameObject spriteObject in spriteObjectList)
        {
            orderedIndicatorImageList.Add(spriteObject.GetComponent<Image>());
        }
    }

    private void SetImage(int swipeIndex)
    {
        targetImage.sprite = orderedSwipeSpriteList[swipeIndex];
    }

    private void SetDescriptionText(int swipeIndex)
    {
        descriptionText.text = orderedDescriptionTextList[swipeIndex];
    }

    private void SetSwipeIndicator(int swipeIndex)
    {
        // With 3 dots and index 1, the dots come out off, on, off. An index outside the range
        // leaves every dot off.
        for (int t=0; t<orderedIndicatorImageList.Count; t++)
        {
            if (t == swipeIndex)
            {
                orderedIndicatorImageList[t].sprite = indicatorOnSprite;
            }
            else
            {
                orderedIndicatorImageList[t].sprite = indicatorOffSprite;
            }
        }
    }
}
