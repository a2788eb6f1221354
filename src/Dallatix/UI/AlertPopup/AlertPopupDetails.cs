/*
 * Bundles everything AlertPopupViewControllerBase.Init needs: title and content localization keys
 * with their parameter arrays, the button list, and two free-form object arrays.
 * panelAdditionalInfo goes to the panel's SetAdditionalInfo. otherAdditionalInfo goes to the
 * controller's InitAdditionalInfo, but only when it is non-empty. buttonDetailsList must not be
 * null, because SetButtons iterates it with foreach.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Dallatix.UI.AlertPopup
{
    public class AlertPopupDetails {
        public string titleStrKey;
        public string[] titleStrParams;

        public string contentStrKey;
        public string[] contentStrParams;

        public List<AlertPopupButtonDetails> buttonDetailsList;

        public object[] panelAdditionalInfo;
        public object[] otherAdditionalInfo;

        public AlertPopupDetails(string titleStrKey, string[] titleStrParams, string contentStrKey, string[] contentStrParams, List<AlertPopupButtonDetails> buttonDetailsList, object[] panelAdditionalInfo = null, object[] otherAdditionalInfo = null) {
            this.titleStrKey = titleStrKey;
            this.titleStrParams = titleStrParams;
            this.contentStrKey = contentStrKey;
            this.contentStrParams = contentStrParams;
            this.buttonDetailsList = buttonDetailsList;
            this.panelAdditionalInfo = panelAdditionalInfo;
            this.otherAdditionalInfo = otherAdditionalInfo;
        }
    }
}
