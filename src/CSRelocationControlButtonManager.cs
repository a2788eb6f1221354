/*
 * Shows the floating confirm, remove and optional rotate buttons for an object being relocated in
 * the creative-space map editor. The selected object hands its handlers to Init, the buttons call
 * them, and Reset hides the rotate buttons and drops every handler. Confirm and remove also close
 * the object intro panel on the map creation manager.
 */
using UnityEngine;

public class CSRelocationControlButtonManager : MonoBehaviour
{
    public CreativeSpaceMapCreationManager mapCreationManager;
    public GameObject leftRotateBtnObj, rightRotateBtnObj;

    /// <summary>
    /// Handlers are replaced on each Init. Once Reset clears them, a click still closes the panel
    /// and plays the sound but runs no object handler.
    /// </summary>
    private event System.Action onLeftRotateBtnClick, onRightRotateBtnClick, onConfirmBtnClick, onRemoveBtnClick;
    private Coroutine FadeInCoroutine;

    public void Init(bool isShowRotationBtns, System.Action onConfirmBtnClick, System.Action onRemoveBtnClick, System.Action onLeftRotateBtnClick = null, System.Action onRightRotateBtnClick = null)
    {
        leftRotateBtnObj.SetActive(isShowRotationBtns);
        rightRotateBtnObj.SetActive(isShowRotationBtns);

        this.onConfirmBtnClick = onConfirmBtnClick;
        this.onRemoveBtnClick = onRemoveBtnClick;
        this.onLeftRotateBtnClick = onLeftRotateBtnClick;
        this.onRightRotateBtnClick = onRightRotateBtnClick;
    }

    public void Reset()
    {
        leftRotateBtnObj.SetActive(false);
        rightRotateBtnObj.SetActive(false);

        onLeftRotateBtnClick = null;
        onRightRotateBtnClick = null;
        onConfirmBtnClick = null;
        onRemoveBtnClick = null;
    }

    /// <summary>
    /// Hiding deactivates the whole button group. Showing with isFadeIn runs a fade tracked by
    /// SetFadeIn. Without isFadeIn, the fade gets a fixed step of 1.0 and is not stored, so
    /// SetFadeIn cannot stop it.
    /// </summary>
    public void SetBtnActive(bool isActive, bool isFadeIn = true)
    {
        if (isActive == false)
        {
            this.gameObject.SetActive(false);
            return;
        }

        // Is active 
        this.gameObject.SetActive(true);
        if (isFadeIn == true)
        {
            SetFadeIn();
        }
        else
        {
            StartCoroutine(GameManager.FadeInOutCoroutine(0.0f, 1.0f, 1.0f, this.gameObject));
        }
    }

    private void SetFadeIn()
    {
        // Stopping the previous fade first keeps two fades from writing to the same object at
        // once.
        if (FadeInCoroutine != null)
        {
            StopCoroutine(FadeInCoroutine);
        }
        FadeInCoroutine = StartCoroutine(GameManager.FadeInOutCoroutine(0.0f, 1.0f, mapCreationManager.uiManager.UIFadeInStep, this.gameObject));
    }

    public void OnLeftRotateBtnClick()
    {
        onLeftRotateBtnClick?.Invoke();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnRightRotateBtnClick()
    {
        onRightRotateBtnClick?.Invoke();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnConfirmBtnClick()
    {
        // The object's handler runs before the intro panel is closed.
        onConfirmBtnClick?.Invoke();
        mapCreationManager.OnAdditionalObjectIntroPanelCloseBtnClick();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnRemoveBtnClick()
    {
        onRemoveBtnClick?.Invoke();
        mapCreationManager.OnAdditionalObjectIntroPanelCloseBtnClick();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
}
