/*
 * Shows the selected state by turning the indicator object on or off.
 */
using Dallatix;
using UnityEngine;
using UnityEngine.UI;

public class LCLanguageButton : LanguageButtonBase
{
    public GameObject indicator;

    public override void SetSelected(bool isSelected)
    {
        indicator.SetActive(isSelected);
    }
}
