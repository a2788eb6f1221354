/*
 * Defines the abstract view that SettingsPanelModel drives. The model passes only plain values
 * (flags, language, version, URL) and panel targets, and each concrete view decides how to render
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SettingsPanelViewBase : MonoBehaviour
{
    /*
     * !!Remarks!!
     * Avoid overriding Unity main functions (e.g. Awake(), Start(), Update()). Should add below
     */

    public abstract void InitUI(string versionString , string baseURLString, List<LanguageManager.LangType> supportedLangTypeList);

    public abstract void ShowMainPanel(bool isBGMOn, bool isSFXOn, LanguageManager.LangType currentLang, bool isShowLogout, params object[] additionalInfo);

    /// <summary>
    /// isWithAnim defaults to true, and the model never passes it.
    /// </summary>
    public abstract void SwitchPanel(SettingsPanelModel.PanelType targetPanel, bool isWithAnim = true);

    public abstract void HideAll();

    public abstract void SetBGMDisplay(bool isCurrentOn);

    public abstract void SetSFXDisplay(bool isCurrentOn);

    public abstract void SetLanguageDisplay(LanguageManager.LangType selectedLangType);

    public abstract void SetUserDetailsDisplay(string username, string userId);
}
