/*
 * Shows a mission's order number on its button, e.g. order 3 shows "3". When clicked, it hands the
 * stored question details to the edit-mode controller to prepare that question, then plays the
 * confirm sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionButtonController : MonoBehaviour {
    public Button missionBtn;
    public Text missionNumTxt;

    TextbookEditModeController textbookEditModeController;
    CRMaterialQuestionDetails details;


    public void Init(CRMaterialQuestionDetails details, TextbookEditModeController textbookEditModeController) {
        this.details = details;
        this.textbookEditModeController = textbookEditModeController;

        Font font = LanguageManager.Instance.GetFont();
        missionNumTxt.font = font;
        missionNumTxt.text = details.order.ToString();
    }


    public void OnMissionBtnClick() {
        textbookEditModeController.PrepareToPlayQuestion(details);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }
}
