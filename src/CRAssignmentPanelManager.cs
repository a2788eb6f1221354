/*
 * Listens for language changes from Start until destruction and also refreshes the texts once at
 * start; the close button hides the panel and plays a confirm sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRAssignmentPanelManager : MonoBehaviour
{
    public CRAssignmentPanelUIManager uIManager;
    private void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChange;
        OnLangChange();
    }

    private void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChange;
    }


    private void OnLangChange()
    {
        uIManager.OnLangChanged();
    }
    // Closes Assignment Panel
    public void OnCloseBtnClick()
    {
        gameObject.SetActive(false);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
}
