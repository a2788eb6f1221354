/// <summary>
/// Manages the UI of an action block (command image and command limit)
/// </summary>

using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class LCActionBlocksUIManager : MonoBehaviour
{
    /// <summary>
    /// Shown by default; HideLimitObject switches off the whole limit object rather than emptying
    /// the text.
    /// </summary>
    public GameObject   commandLimitObject;
    public Image        commandImage;
    public Text         commandLimit;

    public void HideLimitObject() {
        commandLimitObject.SetActive(false);
    }

    public void SetCommandLimitText(int limit) {
        // Joining with an empty string gives the count's decimal text, so 3 shows as "3".
        commandLimit.text = "" + limit;
    }

    public void SetImageSprite(Sprite commandSprite) {
        commandImage.sprite = commandSprite;
    }
}
