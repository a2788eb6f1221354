/*
 * Drives the QR-code pairing panel. Enabling it clears the old code, shows a loading indicator,
 * and after a successful version check starts the socket login. The code arrives through
 * ShowQRCodeImageByBase64Data, which swaps the indicator for the image. A login-success event
 * stores the token and name and closes the panel the same way the back button does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassroomLoginPanelController : MonoBehaviour
{
    public ClassroomModeCommonUIObjectManager commonUIManager;

    [Header("UI components")]
    public RawImage qrCodeRawImage;
    public GameObject loadingIndicatorObj;
    public Animator loadingIndicatorAnimator;

    #region Localisation
    [Header("Localisation")]
    public Text titleText;
    public Text descText;
    public Text functionText1;
    public Text functionText2;
    public Text functionText3;
    public Text joinEdmodoGroupBtnText;
    #endregion

    private void OnLangChanged()
    {
        Dictionary<Text, string> key2TextList = new Dictionary<Text, string>()
        {
            {titleText, "CS_LOGIN_TITLE"},
            {descText, "CS_LOGIN_DESC"},
            {functionText1, "CS_LOGIN_FUNCTION1" },
            {functionText2, "CS_LOGIN_FUNCTION2"},
            {functionText3, "CS_LOGIN_FUNCTION3"},
            {joinEdmodoGroupBtnText, "CS_JOIN_OUR_EDMODO_GROUP" },
        };
        LanguageManager.Instance.SetWord(key2TextList);
    }

    void OnEnable()
	{
        // The texture is cleared on both enable and disable, so a code from an earlier opening is
        // never shown while a new one is pending.
        qrCodeRawImage.texture = null;
        OnLangChanged();
        loadingIndicatorObj.SetActive(true);
        loadingIndicatorAnimator.enabled = true;
        Singleton<APICallHandler>.Instance.VersionCheck((ServerResponse resp) => {
            Singleton<LCGameSocket>.Instance.StartSocketAndLogin();
        }, (ErrorResponse err) => {
            loadingIndicatorObj.SetActive(false);
            loadingIndicatorAnimator.enabled = false;
            commonUIManager.SetLoginQRCodePanelActive(false);
        });
    }

    void OnDisable() => qrCodeRawImage.texture = null;

    public void OnLoginPanelBackBtnClick()
    {
        // Closing the panel also disconnects the socket room.
        commonUIManager.SetLoginQRCodePanelActive(false);
        Singleton<LCGameSocket>.Instance.DisconnectRoom();
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnJoinEdmodoGroupBtnClick()
	{
        commonUIManager.SetLoginQRCodePanelActive(false);
        commonUIManager.SetJoinEdmodoGroupDialogueActive(true);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void ShowQRCodeImageByBase64Data(string dataStr)
    {
        // The string becomes a 256 by 256 QR texture. Hiding the indicator and stopping its
        // animator ends the waiting state.
        qrCodeRawImage.texture = GameManager.GetQRCodeTexture(dataStr, 256, 256);
        loadingIndicatorObj.SetActive(false);
        loadingIndicatorAnimator.enabled = false;
    }

    public void OnLoginSuccessEventReceived(string token, string displayName)
    {
        // Token and name must be stored first, because SetButtonTextByLoginStatus(true) reads the
        // display name back from the account singleton.
        Singleton<AccountManager>.Instance.Token = token;
        Singleton<AccountManager>.Instance.DisplayName = displayName;
        commonUIManager.SetButtonTextByLoginStatus(true);
        // Reuses the back-button path to close the panel, hide the overlay, disconnect and play
        // the sound.
        OnLoginPanelBackBtnClick();
    }

    IEnumerator LoginSuccessCoroutine()
    {
        Singleton<LCGameSocket>.Instance.DisconnectRoom();
        commonUIManager.SetLoginQRCodePanelActive(false);
        yield return new WaitForSeconds(5f);
    }
}
