/*
 * Base for panels that host content and a title that can follow the current language. Only the
 * first call to either Init method takes effect. That call sets either a localized title, which is
 * re-applied on every language change, or a plain title. It also passes extra data to the subclass
 * and stores a callback that AfterHidePanelAction raises. Subclasses decide how showing, hiding
 * and title visibility look.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Dallatix.UI.StandardUI
{
    public abstract class StandardPanelBase : MonoBehaviour {
        public Transform contentContainerTransform;

        [Header("Optional")]
        public Text titleText;

        protected Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
        protected Dictionary<Text, string[]> labelToParamsDict = new Dictionary<Text, string[]>();

        /// <summary>
        /// True once OnLangChanged is subscribed to the static LanguageManager event. OnDestroy
        /// checks it to unsubscribe, so the static event stops calling this panel after it is
        /// destroyed.
        /// </summary>
        protected bool isAddedLangChangedEvent = false;
        private event Action AfterHidePanelEvent;
        protected bool isTitleShown = false;
        protected bool isReadyToDestroy = false;
        private bool isInitialized = false;

        void OnDestroy() {
            if (isAddedLangChangedEvent) {
                LanguageManager.onLangChangeEvent -= OnLangChanged;
            }
        }

        public Transform GetContentContainerTransform() {
            return contentContainerTransform;
        }

        //-----------------------------------------------
        public void InitPanel_LocalizedTitle(string titleStrKey, string[] titleStrParams = null, object[] additionalInfo = null, Action onPanelRequestToHide = null) {
            // Later calls to either Init method do nothing, so the hide callback is registered at
            // most once.
            if (isInitialized) return;
            isInitialized = true;

            SetLocalizedTitle(titleStrKey, titleStrParams);
            SetAdditionalInfo(additionalInfo);

            if (onPanelRequestToHide != null) AfterHidePanelEvent += onPanelRequestToHide;
        }

        public void InitPanel(string titleStr, object[] additionalInfo = null, Action onPanelRequestToHide = null) {
            if (isInitialized) return;
            isInitialized = true;

            SetTitle(titleStr);
            SetAdditionalInfo(additionalInfo);

            if (onPanelRequestToHide != null) AfterHidePanelEvent += onPanelRequestToHide;
        }

        public abstract void SetAdditionalInfo(object[] additionalInfo);

        /// <summary>
        /// Plain text is set once with the current language's font and is not registered for
        /// language changes.
        /// </summary>
        public void SetTitle(string titleStr) {
            if (titleText == null) return;

            if (titleStr == null || titleStr == string.Empty) {
                HideTitle();
            } else {
                titleText.font = LanguageManager.Instance.GetFont();
                titleText.text = titleStr;
                ShowTitle();
            }
        }

        public void SetLocalizedTitle(string titleStrKey, string[] titleStrParams = null) {
            if (titleText == null) return;
            // Removing the old key first lets this method be called again to change or hide the
            // title without Dictionary.Add throwing.
            if (labelToKeyDict.ContainsKey(titleText)) { labelToKeyDict.Remove(titleText); }
            if (labelToParamsDict.ContainsKey(titleText)) { labelToParamsDict.Remove(titleText); }

            if (titleStrKey == null || titleStrKey == string.Empty) {
                HideTitle();
                return;
            }

            ShowTitle();
            labelToKeyDict.Add(titleText, titleStrKey);
            if (titleStrParams != null) {
                labelToParamsDict.Add(titleText, titleStrParams);
            }

            if (!isAddedLangChangedEvent) {
                LanguageManager.onLangChangeEvent += OnLangChanged;
                isAddedLangChangedEvent = true;
            }
            // Applies the text immediately; later language changes re-apply it through the event.
            OnLangChanged();
        }

        protected void OnLangChanged() {
            LanguageManager.Instance.SetWord(labelToKeyDict, labelToParamsDict);
        }

        /// <summary>
        /// Protected so subclasses can raise the stored hide callbacks, such as the one the alert
        /// popup controller registers.
        /// </summary>
        protected void AfterHidePanelAction() {
            if (AfterHidePanelEvent != null) {
                AfterHidePanelEvent();
            }
        }

        private void ShowTitle() {
            isTitleShown = true;
            SetTitleActive(isTitleShown);
        }

        private void HideTitle() {
            isTitleShown = false;
            SetTitleActive(isTitleShown);
        }
        //---------------------------------------

        protected abstract void SetTitleActive(bool isShowTitle);

        //--------------------------

        public abstract void Show();

        public abstract void Hide();

        /// <summary>
        /// isReadyToDestroy is never set in this class; its value comes from subclasses.
        /// </summary>
        public bool GetIsReadyToDestroy() {
            return isReadyToDestroy;
        }
    }
}
