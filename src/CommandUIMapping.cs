/*
 * Serializable pairing of an action with its button sprite and icon.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CommandUIMapping
{
    public CommandDetails.CommandActions commandAction;
    public Sprite actionBlockButtonSprite;
    public Sprite iconSprite;
}
