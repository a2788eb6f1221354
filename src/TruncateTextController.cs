/*
 * Shortens UI labels that pass a per-label character limit by cutting them at the limit and
 * appending a tail string. Each TruncateSet ties one Text to its limit and its tail. The static
 * TruncateText finds every active controller under a transform and applies all of its sets at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// This script is mainly for add "..." to the end of the Text UI if it reaches a maximum character length

public class TruncateTextController : MonoBehaviour
{
    public List<TruncateSet> truncateSets;

    [System.Serializable]
    public class TruncateSet {
        public Text targetText;
        public int maxCharNum = 35; // Unit: characters (Chinese and English count the same)
        public string tailString = "...";

        public TruncateSet(){}
        public TruncateSet(Text targeText, int maxCharNum, string tailString) {
            this.targetText = targeText;
            this.maxCharNum = maxCharNum;
            this.tailString = tailString;
        }
    }

    public void CheckAndReplaceTailString() {
        foreach (var truncateSet in truncateSets)
        {
            string text = truncateSet.targetText.text;

            if (text.Length > truncateSet.maxCharNum)
            {
                // Example: with a limit of 35, a 40-character label keeps characters 0 to 34 and
                // gains the tail, giving 38 characters with "..."; a label of exactly 35
                // characters stays unchanged.
                text = text.Substring(0, truncateSet.maxCharNum) + truncateSet.tailString;
            }

            truncateSet.targetText.text = text;
        }
    }

    public TruncateSet GetTruncateSetByText(Text text) {
        foreach (var truncateSet in truncateSets)
        {
            if (truncateSet.targetText == text) return truncateSet;
        }
        return null;
    }

    public static void TruncateText(Transform rootParent) {
        var allTruncateTextSettings = rootParent.GetComponentsInChildren<TruncateTextController>();
        foreach (var truncateSetting in allTruncateTextSettings)
        {
            truncateSetting.CheckAndReplaceTailString();
        }
    }
}
