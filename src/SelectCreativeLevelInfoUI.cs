/*
 * Draws one level row in one of two layouts. The latest layout shows the id, a logo and a
 * localised creation line. The popular layout shows a rank, either as a fire sprite for the first
 * positions that have one or as a 1-based number, plus a play-count line chosen by count. Popular
 * text is staged in two dictionaries that are filled, handed to the language manager and cleared
 * on each call, and truncation then runs over the row.
 */
using Dallatix.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectCreativeLevelInfoUI : MonoBehaviour
{
    public Text uniqueIdTxt;
    public Text createInfoTxt;
    public Image fireImg;
    public Sprite[] fireSprites;
    public Image gLogoImg;
    public Text orderNumTxt;
    public Text playBtnTxt;

    /// <summary>
    /// Per-call staging of label to translation key and to format arguments; both are emptied after
    /// each SetWord so entries never carry over between calls.
    /// </summary>
    private Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
    private Dictionary<Text, string[]> labelToParamsDict = new Dictionary<Text, string[]>();

    private void Start()
    {
        Font font = Singleton<LanguageManager>.Instance.GetFont();
        playBtnTxt.text = Singleton<LanguageManager>.Instance.GetWord("PLAY");

        uniqueIdTxt.font = font;
        createInfoTxt.font = font;
        orderNumTxt.font = font;
        playBtnTxt.font = font;
    }

    private void AddOrUpdateLabelToKeyDict(Text text, string keyStr, string[] paramStrArr = null)
    {
        if (labelToKeyDict.ContainsKey(text))
        {
            labelToKeyDict[text] = keyStr;
        }
        else
        {
            labelToKeyDict.Add(text, keyStr);
        }

        // With no parameters, any earlier parameter entry for this label stays, which is why
        // ShowPopularInfo clears both dictionaries after use.
        if (paramStrArr != null)
        {
            if (labelToParamsDict.ContainsKey(text))
            {
                labelToParamsDict[text] = paramStrArr;
            }
            else
            {
                labelToParamsDict.Add(text, paramStrArr);
            }
        }
    }

    public void ShowLatestInfo(CSQuestionDetails questionInfos, string[] createInfos)
    {
        uniqueIdTxt.text = "# " + questionInfos.uniqueId;

        gLogoImg.gameObject.SetActive(true);
        fireImg.gameObject.SetActive(false);
        orderNumTxt.gameObject.SetActive(false);

        createInfoTxt.text = Singleton<LanguageManager>.Instance.GetWord("CS_LATEST_CREATE_INFO", createInfos);

        TruncateTextController.TruncateText(this.transform);
    }

    public void ShowPopularInfo(CSQuestionDetails questionInfos, int siblingIndex = -1)
    {
        uniqueIdTxt.text = "# " + questionInfos.uniqueId;

        gLogoImg.gameObject.SetActive(false);

        // A negative index, the default, leaves the rank image and number as they were.
        if (siblingIndex >= 0)
        {
            // Example: with three fire sprites, indexes 0 to 2 show a sprite and index 3 shows the
            // text 4.
            if(siblingIndex < fireSprites.Length && fireSprites[siblingIndex] != null)
            {
                fireImg.gameObject.SetActive(true);
                fireImg.sprite = fireSprites[siblingIndex];
                orderNumTxt.gameObject.SetActive(false);
            }
            else
            {
                fireImg.gameObject.SetActive(false);
                orderNumTxt.gameObject.SetActive(true);
                orderNumTxt.text = (siblingIndex + 1).ToString();
            }
        }

        // A count of 0 or below picks the not-played key, exactly 1 the singular key and more the
        // plural key; the last two get the count and author as parameters.
        if (questionInfos.compltedCount <= 0)
        {
            AddOrUpdateLabelToKeyDict(createInfoTxt, "CS_NOT_PLAYED_YET");
        }
        else if (questionInfos.compltedCount == 1)
        {
            AddOrUpdateLabelToKeyDict(createInfoTxt, "CS_POPULAR_CREATE_INFO_SINGULAR", 
                new string[] { questionInfos.compltedCount.ToString(), questionInfos.createdBy });
        }
        else
        {
            AddOrUpdateLabelToKeyDict(createInfoTxt, "CS_POPULAR_CREATE_INFO_PLURAL",
                new string[] { questionInfos.compltedCount.ToString(), questionInfos.createdBy});
        }

        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, labelToParamsDict);
        labelToKeyDict.Clear();
        labelToParamsDict.Clear();

        // Raises the character limit of the creation line's truncation entry to 40 in the first
        // controller that has one, before truncating.
        foreach (var truncateCtr in transform.GetComponentsInChildren<TruncateTextController>())
        {
             TruncateTextController.TruncateSet truncateSet = truncateCtr.GetTruncateSetByText(createInfoTxt);

            if (truncateSet != null)
            {
                truncateSet.maxCharNum = 40;
                break;
            }
        }

        TruncateTextController.TruncateText(this.transform);
    }
}
