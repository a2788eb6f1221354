/*
 * Switches the game language from a settings button and shows the chosen button as selected. It
 * logs the click, finds the SettingsPanel lazily, and then dims and locks itself.
 */
using Dallatix;
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour
{
    public LanguageManager.LangType langType;
    public Text languageText;
    public Button languageButton;
    private SettingsPanel settingsPanel;

    /// <summary>
    /// White at 0.6 alpha, used to dim the selected button's label.
    /// </summary>
    private Color transparentColor = new Color(1f, 1f, 1f, 0.6f);

    public void OnButtonClick()
    {
        // Microbehaviour
        MicroBehaviourManager.instance.AddClickSettingLanguageLog();
        
        // The scene search runs only on the first click; the result is then reused.
        if (settingsPanel == null)
        {
            GetSettingsPanel();
        }

        // Update all ui
        settingsPanel.ChangeLanguage(langType);

        // Highlight selected button
        SetAsSelected(true);
    }

    private void GetSettingsPanel()
    {
        settingsPanel = FindObjectOfType<SettingsPanel>();
    }

    public void SetAsSelected(bool isHighlight)
    {
        if (isHighlight)
        {
            languageText.color = transparentColor;
            languageButton.interactable = false;
        }
        else
        {
            languageText.color = GameDataConstant.whiteColor;
            languageButton.interactable = true;
        }
    }
}
