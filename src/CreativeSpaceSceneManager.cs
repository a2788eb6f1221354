/*
 * Runs the map-editing screen at scene level. It passes language changes on to this screen's UI
 * managers, builds the quit confirmation popup and hides the intro panel when the player starts.
 * It also shows a success overlay for a fixed time and then hands control to a callback. Other
 * components reach the creator info panel and the question detail panel through the references it
 * holds. The language handler is subscribed in Start and removed in OnDestroy, so it never
 * outlives this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dallatix.UI.AlertPopup;
using Dallatix.UI;


// manage UI in CreativeSpaceMapEditingScene
// also inlude some routines for handling user response
public class CreativeSpaceSceneManager : MonoBehaviour
{
	public CSMapEditingSceneUIManager uiManager;
	public EventSystem uiEventSys;
	public CreativeSpaceMapCreationManager mapCreationManager;

	[Header("Panel reference")]
	public CreativeSpaceQuestionDetailPanelManager questionDetailPanel;
	public CSMapCreatorInfoInputPanelManager creatorInfoInputPanel;
	public GameObject buildYourMissionPanel;

	private void Start()
	{
        // subscribe event
		LanguageManager.onLangChangeEvent += OnLangChanged;
		// Called once directly so that every text matches the current language from the start,
		// instead of waiting for the next change event.
		OnLangChanged();
	}

	private void OnDestroy()
	{
        // unsubscribe event
        LanguageManager.onLangChangeEvent -= OnLangChanged;
	}

    // ##### UI ROUTINES
    private void OnLangChanged()
    {
	    uiManager.OnLangChanged();
	    // The creator panel's UI manager is refreshed from here because it has no subscription of
	    // its own to the language event.
	    creatorInfoInputPanel.uiManager.OnLangChanged();
    }

    // ##### UI/BUTTON ROUTINES


    // call by buttons
    public void OnQuitBtnClick()
	{
		List<AlertPopupButtonDetails> popupBtnList = new List<AlertPopupButtonDetails>();

		// cancel btn
		{
			// Both popup buttons call SetIsFreezeItemThisFrame on the map creation manager after
			// they act. A button added to this list should do the same.
			var btn = new AlertPopupButtonDetails("CANCEL", StandardUIEnum.StandardButtonStyle.GeneralWhite_LC,
			true, true, () => {
				Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
				mapCreationManager.SetIsFreezeItemThisFrame();
			});
			popupBtnList.Add(btn);
		}

		{
			var btn = new AlertPopupButtonDetails("QUIT", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC,
			true, true, () => {
				OnConfirmLeaveBtnClick();
				mapCreationManager.SetIsFreezeItemThisFrame();
			});
			popupBtnList.Add(btn);
		}

		// Keys such as SURE_TO_QUIT are passed instead of display text, the same key style this
		// screen uses with LanguageManager.
		var details = new AlertPopupDetails("SURE_TO_QUIT", null,
		"CS_MAP_PROGRESS_WILL_NOT_SAVE", null,
		popupBtnList);
		var popup = Dallatix.Core.GameUtil.CreateAlertPopupInstance(details,
		"Prefabs/LCGeneralPopupCanvas_Type2");
		popup.Show();
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

	public void OnConfirmLeaveBtnClick()
	{
		// Leaving replaces the scene without saving, so the map in progress is lost, as the
		// popup's message says.
		SceneManager.LoadScene("ClassroomSelectLevel");
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

	public void OnBuildYourMissionStaetBtnClick()
	{
		// Hides the intro panel and shows the top instruction box in its place.
		buildYourMissionPanel.SetActive(false);
		uiManager.SetTopTextBoxObjActive(true);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}
	// EOF call by buttons

	public void SetCreatorInfoInputPanelActive(bool isActive)
	{
        creatorInfoInputPanel.gameObject.SetActive(isActive);
	}

    
    /// <summary>
    /// onOverlayFadeOut runs only after the overlay has been up for 3 seconds. The coroutine runs
    /// on this component, so destroying or deactivating it earlier also cancels the callback.
    /// </summary>
    public void ShowMissionCreateSuccessPanel(System.Action onOverlayFadeOut = null)
    {
        StartCoroutine(ShowMissionCreateSuccessCoroutine(onOverlayFadeOut));
    }


    // INFO
    public bool GetIsClickingOverAdditionalObjBtn()
    {
        // True only when the event system has a selected object whose name contains Button_Create.
        // The first check keeps the name lookup from running when nothing is selected.
        return  uiEventSys.currentSelectedGameObject &&
                uiEventSys.currentSelectedGameObject.name.Contains("Button_Create");
    }

    // wait for 3 second and set panel False
    IEnumerator ShowMissionCreateSuccessCoroutine(System.Action onOverlayFadeOut)
    {
        // WaitForSeconds follows Time.timeScale, so the 3 seconds are scaled game time.
        uiManager.SetMissionCreateSuccessOverlayActive(true);
        yield return new WaitForSeconds(3);
        uiManager.SetMissionCreateSuccessOverlayActive(false);
        if (onOverlayFadeOut != null)
            onOverlayFadeOut();
    }
}
