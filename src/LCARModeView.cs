/*
 * Holds the AR toggle button, its icon objects and the board-scale slider that LCARModeManager
 * reads; ChangeArModeInteractable enables or disables the button and slider together.
 */
using UnityEngine;
using UnityEngine.UI;

public class LCARModeView : MonoBehaviour
{
    public Button arButton;
    public GameObject[] toggleIcon;
    public Slider baseSlider;

    // ===== FUNCTION: START =====
    #region Show Click Function
    public void ShowArModeButton(bool isShow)
    {
        arButton.gameObject.SetActive(isShow);
    }

    public void ChangeArModeInteractable(bool isInteractable)
    {
        arButton.interactable = isInteractable;
        baseSlider.interactable = isInteractable;
    }

    public void SwitchArButtonOn(bool switchOn)
    {
    }
    #endregion Show Click Function
    // ===== FUNCTION: END =====
}
