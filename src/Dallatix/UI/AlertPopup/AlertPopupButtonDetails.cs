/*
 * Describes one alert popup button: the localization key for its label, its style, which sound it
 * plays, whether a click hides the popup, and an optional click action. The public constructor
 * wraps a plain Action in a UnityAction so AlertPopupViewControllerBase.SetButton can add it
 * directly to Button.onClick. When no action is given, ButtonClick stays null and no listener is
 * added for it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Dallatix.UI.StandardUI;


namespace Dallatix.UI.AlertPopup
{
    public class AlertPopupButtonDetails {
        public UnityAction ButtonClick;
        public string textKey;
        public StandardUIEnum.StandardButtonStyle buttonStyle;
        public bool isConfirmSFX;
        public bool isHideOnClick;

        public AlertPopupButtonDetails(string textKey, StandardUIEnum.StandardButtonStyle buttonStyle, bool isConfirmSFX = true, bool isHideOnClick = true, Action onButtonClick = null) {
            UnityAction buttonClick = null;
            if (onButtonClick != null) {
                buttonClick = new UnityAction(onButtonClick);
            }
            Init(textKey, buttonStyle, isConfirmSFX, isHideOnClick, buttonClick);
        }

        private void Init(string textKey, StandardUIEnum.StandardButtonStyle buttonStyle, bool isConfirmSFX = true, bool isHideOnClick = true, UnityAction onButtonClick = null) {
            this.textKey = textKey;
            this.buttonStyle = buttonStyle;
            this.isHideOnClick = isHideOnClick;
            this.isConfirmSFX = isConfirmSFX;

            if (onButtonClick != null) {
                ButtonClick += onButtonClick;
            }
        }
    }
}
