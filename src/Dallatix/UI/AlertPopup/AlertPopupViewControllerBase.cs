/*
 * Builds an alert popup inside a standard panel and tears it down once the panel reports it has
 * hidden. Init instantiates the panel from a template, parents it under panelBaseTransform and
 * moves wholeContentObject into the panel's content area. It then registers the title, content and
 * button labels with their localization keys and applies all the text in one LanguageManager call.
 * Subclasses supply the button objects, the handling of extra info and the sound effects. Clicking
 * a hiding button asks the panel to hide; the panel's after-hide callback then destroys this
 * popup's GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dallatix.UI.StandardUI;
using Dallatix.Core;
using System.Runtime.CompilerServices;

namespace Dallatix.UI.AlertPopup
{
    public abstract class AlertPopupViewControllerBase : MonoBehaviour {
        public Transform panelBaseTransform;
        public StandardPanelBase standardPanelTemplate;
        public GameObject wholeContentObject;

        [Header("Optional")]
        public Text titleText;
        [Space(10)]
        public Text contentText;

        public Transform buttonsContainerTransform;

        /// <summary>
        /// Label-to-key maps filled during Init and passed together to LanguageManager.SetWord.
        /// Only labels that have parameters get an entry in the params map.
        /// </summary>
        protected Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
        protected Dictionary<Text, string[]> labelToParamsDict = new Dictionary<Text, string[]>();

        protected List<AlertPopupButtonDetails> buttonDetailsList;

        protected StandardPanelBase standardPanelInstance;
        protected Transform standardPanelContentAreaTransform;

        private Vector3 buttonLocalScale;

        //-------------------------------------------------
        public void Init(AlertPopupDetails details, bool isBlockAndroidBackBtn) {
            CreatePanelInstance(details.titleStrKey, details.titleStrParams, details.panelAdditionalInfo);

            GameUtil.InsertChildrenListToParentTransform(panelBaseTransform, new List<Transform>() { standardPanelInstance.transform });
            standardPanelContentAreaTransform = standardPanelInstance.GetContentContainerTransform();
            GameUtil.InsertChildrenListToParentTransform(standardPanelContentAreaTransform, new List<GameObject>() { wholeContentObject });

            wholeContentObject.SetActive(true);

            SetTitleAndContent(details.titleStrKey, details.contentStrKey, details.titleStrParams, details.contentStrParams);
            SetButtons(details.buttonDetailsList);

            if (details.otherAdditionalInfo != null && details.otherAdditionalInfo.Length != 0) {
                InitAdditionalInfo(details.otherAdditionalInfo);
            }

            SetLocalizationText();
        }

        private void SetLocalizationText() {
            LanguageManager.Instance.SetWord(labelToKeyDict, labelToParamsDict);
        }

        private void CreatePanelInstance(string titleStrKey, string[] titleStrParams = null, object[] panelAdditionalInfo = null) {
            standardPanelInstance = Instantiate(standardPanelTemplate);
            // Registers AfterHidePanelAction as the panel's after-hide handler; that handler is
            // what eventually destroys this popup.
            standardPanelInstance.InitPanel_LocalizedTitle(titleStrKey, titleStrParams, panelAdditionalInfo, AfterHidePanelAction);
            standardPanelInstance.Show();
        }
        //--------------------------------------------
        private void SetTitleAndContent(string titleStrKey, string contentStrKey, string[] titleStrParams = null, string[] contentStrParams = null) {
            if (titleText != null) {
                // The popup's own titleText is optional and separate from the panel title set in
                // CreatePanelInstance. A null or empty key hides it.
                if (titleStrKey == null || titleStrKey == string.Empty) {
                    HideTitle();
                } else {
                    labelToKeyDict.Add(titleText, titleStrKey);

                    if (titleStrParams != null) {
                        labelToParamsDict.Add(titleText, titleStrParams);
                    }
                }
            }

            if (contentStrKey == null || contentStrKey == string.Empty) {
                HideContent();
            } else {
                labelToKeyDict.Add( contentText, contentStrKey);

                if (contentStrParams != null) {
                    labelToParamsDict.Add(contentText, contentStrParams);
                }
            }
        }

        private void HideTitle() {
            if (titleText != null) titleText.gameObject.SetActive(false);
        }

        private void HideContent() {
            contentText.gameObject.SetActive(false);
        }
        //-------------------------------------------------
        private void SetButtons(List<AlertPopupButtonDetails> buttonDetailsList) {
            this.buttonDetailsList = buttonDetailsList;

            List<GameObject> buttonInstanceList = new List<GameObject>();
            // Each button is configured and activated first, then all of them are parented in one
            // call in list order.
            foreach (AlertPopupButtonDetails buttonDetails in this.buttonDetailsList) {
                GameObject buttonInstance = CreateButtonInstance(buttonDetails);
                buttonInstanceList.Add(buttonInstance);

                SetButton(buttonInstance, buttonDetails);

                buttonInstance.SetActive(true);
            }

            GameUtil.InsertChildrenListToParentTransform(buttonsContainerTransform, buttonInstanceList);
        }

        public virtual void Show() {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs when the panel signals that it has finished hiding. It destroys the popup and asks
        /// Unity to unload assets that are no longer referenced.
        /// </summary>
        protected virtual void AfterHidePanelAction() {
            gameObject.SetActive(false);
            Destroy(this.gameObject);

            Resources.UnloadUnusedAssets();
        }

        protected virtual void HidePanel() {
            standardPanelInstance.Hide();
        }

        protected virtual void PlayConfirmSFX() {}

        protected virtual void PlayCancelSFX() {}

        /// <summary>
        /// Listeners fire in the order they are added: the sound, then the caller's action, then
        /// the hide request, so the action runs before the panel starts hiding. The button and
        /// label are the first ones found among the instance's children. With no text key, the
        /// label keeps its prefab text.
        /// </summary>
        protected virtual void SetButton(GameObject buttonInstance, AlertPopupButtonDetails buttonDetails) {
            Button button = buttonInstance.GetComponentInChildren<Button>();
            Text buttonText = buttonInstance.GetComponentInChildren<Text>();

            if (buttonDetails.textKey != null && buttonDetails.textKey != string.Empty) {
                labelToKeyDict.Add(buttonText, buttonDetails.textKey);
            }

            if (buttonDetails.isConfirmSFX) {
                button.onClick.AddListener(PlayConfirmSFX);
            } else {
                button.onClick.AddListener(PlayCancelSFX);
            }

            if (buttonDetails.ButtonClick != null) {
                button.onClick.AddListener(buttonDetails.ButtonClick);
            }

            if (buttonDetails.isHideOnClick) {
                button.onClick.AddListener(HidePanel);
            }
        }


        /// <summary>
        /// Returns a new button GameObject for the given details. SetButton expects it to contain a
        /// Button and a Text among its children.
        /// </summary>
        protected abstract GameObject CreateButtonInstance(AlertPopupButtonDetails buttonDetails);

        protected abstract void InitAdditionalInfo(object[] additionalInfo);
    }
}
