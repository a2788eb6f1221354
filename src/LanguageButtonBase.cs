/*
 * Shared click handling for language buttons. A click logs a micro-behaviour event and a PLLog
 * event, asks SettingsPanelModel to change the language, and lets the subclass draw the selected
 * state through SetSelected.
 */
using Dallatix;
using UnityEngine;
using UnityEngine.UI;

public abstract class LanguageButtonBase : MonoBehaviour
{
    public LanguageManager.LangType langType;
    private SettingsPanelModel SettingsPanel;

    protected SettingsPanelModel settingsPanel
    {
        get
        {
            if (SettingsPanel == null)
            {
                // Searches the scene only while no panel is cached.
                SettingsPanel = FindObjectOfType<SettingsPanelModel>();
            }

            return SettingsPanel;
        }
    }

    public void OnButtonClick()
    {
        MicroBehaviourManager.instance.AddClickSettingLanguageLog();
        // LOG
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Settings", $"change_language_{GetPLLogLanguageLabel(langType)}");

        // Update all ui
        settingsPanel.ChangeLanguage(langType);

        // Highlight selected button
        SetSelected(true);
    }

    private static string GetPLLogLanguageLabel(LanguageManager.LangType lang) {
        switch (lang) {
            case LanguageManager.LangType.English:
                return "English";
            case LanguageManager.LangType.TraditionalChinese:
                return "TradChinese";
            case LanguageManager.LangType.SimplifiedChinese:
                return "SimChinese";
            case LanguageManager.LangType.Spanish:
                return "Spanish";
            case LanguageManager.LangType.Thai:
                return "Thai";
            case LanguageManager.LangType.Korean:
                return "Korean";
            // Portuguese and any other unlisted language map to an empty label.
            default:
                return string.Empty;
        }
    }

    public abstract void SetSelected(bool isSelected);
}
