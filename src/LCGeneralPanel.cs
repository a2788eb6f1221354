/*
 * Shows and hides a plain learning-centre panel by toggling its GameObject. The ready-to-destroy
 * flag is cleared on Show, and on Hide it is set before AfterHidePanelAction runs.
 */
using UnityEngine;

using UnityEngine.UI;
using Dallatix.UI.StandardUI;

public class LCGeneralPanel : StandardPanelBase {
    public override void SetAdditionalInfo(object[] additionalInfo)
    {
    }

    protected override void SetTitleActive(bool isShowTitle)
    {
        titleText.gameObject.SetActive(isShowTitle);
    }

    public override void Show()
    {
        isReadyToDestroy = false;
        gameObject.SetActive(true);
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
        isReadyToDestroy = true;
        AfterHidePanelAction();
    }
}
