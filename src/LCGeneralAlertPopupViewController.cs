/*
 * Builds the learning-centre alert pop-up by picking a button prefab for each requested style; any
 * other style falls back to the yellow prefab. When cleared after the blur, the pop-up waits for
 * its panel to report ready before it destroys itself and unloads assets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Dallatix.UI.AlertPopup;

public class LCGeneralAlertPopupViewController : AlertPopupViewControllerBase
{

    public GameObject generalYellowButtonTemplate;
    public GameObject generalWhiteButtonTemplate;

    protected override GameObject CreateButtonInstance(AlertPopupButtonDetails buttonDetails)
    {
        switch (buttonDetails.buttonStyle) {
            case StandardUIEnum.StandardButtonStyle.GeneralYellow_LC:
                return Instantiate(generalYellowButtonTemplate);
            case StandardUIEnum.StandardButtonStyle.GeneralWhite_LC:
                return Instantiate(generalWhiteButtonTemplate);
            default:
                return Instantiate(generalYellowButtonTemplate);
        }
    }

    /// <summary>
    /// The general alert reads no extra info, so whatever is passed in is ignored.
    /// </summary>
    protected override void InitAdditionalInfo (object[] additionalInfo) {
    }

    private void ActionAfterBlurToClear()
    {
        StartCoroutine(ActionAfterBlurToClearCoroutine());
    }

    IEnumerator ActionAfterBlurToClearCoroutine()
    {
        // Checked once per frame; destruction and the asset unload happen only after the panel
        // says it may be destroyed.
        yield return new WaitUntil(()=>standardPanelInstance.GetIsReadyToDestroy());
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }
}
