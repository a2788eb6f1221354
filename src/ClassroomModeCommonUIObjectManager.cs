/*
 * Manages the overlays shared by the classroom screens: the pair-account button, the profile
 * popup, the login QR panel and the join-group dialogue. The button shows either a pairing label
 * with a red dot or the stored display name, depending on whether the account singleton holds a
 * token. Clicking it opens the profile when logged in and the QR panel otherwise. The QR panel and
 * the group dialogue each toggle the single overlay object along with themselves, while the
 * profile popup leaves it alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassroomModeCommonUIObjectManager : MonoBehaviour
{
    public ClassroomLoginPanelController loginPanelCtrl;

    [Header("Profile popup")]
    public GameObject profilePopupObj;
    public Text profileUserDisplayNameText;
    public Text profileLogoutBtnText;
    public Text profileJoinEdmodoGroupBtnText;

    [Header("Join Edmodo Group dialogue")]
    public GameObject joinEdmodoGroupDialogueObj;
    public Text joinEdmodoGroupCodeText;
    public Text joinEdmodoGroupTitleText;
    public Text joinEdmodoGroupDescText;
    public Text joinEdmodoGroupDontHaveAppText;
    public Text joinEdmodoGroupScanQRDownloadText;
    public RawImage downloadEdmodoQRCodeRawImg;

    [Header("Pair Account button")]
    public Text buttonText;
    public Text buttonDisplayNameText;
    public GameObject buttonDisplayNameMaskObj;
    public GameObject redDotObj;

    [Header("UI component")]
    public GameObject overlayObj;

    // Start is called before the first frame update
    void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        SetButtonTextByLoginStatus(Singleton<AccountManager>.Instance.GetHasToken());
        OnLangChanged();
        // The download QR code is built once at start, and every non-production environment uses
        // the development address.
        downloadEdmodoQRCodeRawImg.texture = GameManager.GetQRCodeTexture(
            GameConfig.ConfigEnvironment != GameConfigEnum.GameConfigSetEnvironment.Prod ? 
            "http://classroom-dev.example/classroom/download/Edmodo" : 
            "https://classroom.example/classroom/download/Edmodo",
            256,256);
    }
    void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }
    void OnLangChanged()
    {
        Dictionary<Text, string> key2TextList = new Dictionary<Text, string>()
        {
            {profileLogoutBtnText, "LOGOUT"},
            {joinEdmodoGroupTitleText, "CS_JOIN_EDMODO_GROUP_TITLE"},
            {joinEdmodoGroupDescText, "CS_JOIN_EDMODO_GROUP_DESC"},
            {joinEdmodoGroupDontHaveAppText, "CS_JOIN_EDMODO_GROUP_DONT_HAVE_APP"},
            {joinEdmodoGroupScanQRDownloadText, "CS_JOIN_EDMODO_GROUP_SCAN_QR_DOWNLOAD"},
            {buttonText, "CS_PAIR_ACCOUNT"},
        };
        LanguageManager.Instance.SetWord(key2TextList);
    }

    /// <summary>
    /// When logged in, the label and red dot are hidden and the name mask is shown, filled from the
    /// account's display name. When logged out it is the reverse, and the old name text stays
    /// behind the hidden mask.
    /// </summary>
    public void SetButtonTextByLoginStatus(bool isLogin)
	{
        buttonText.gameObject.SetActive(!isLogin);
        buttonDisplayNameMaskObj.SetActive(isLogin);
        if (isLogin)
		{
            SetProfileDisplayName(Singleton<AccountManager>.Instance.DisplayName);
        }
        redDotObj.SetActive(!isLogin);
    }

    public void SetLoginQRCodePanelActive(bool isActive)
	{
        // The overlay is shared with the group dialogue, so closing either one hides it for both.
        SetOverlayActive(isActive);
        loginPanelCtrl.gameObject.SetActive(isActive);
    }

    void SetOverlayActive(bool isActive)
    {
        overlayObj.SetActive(isActive);
    }

    public void OnPairAccountBtnClick()
    {
        if (Singleton<AccountManager>.Instance.GetHasToken())
            profilePopupObj.SetActive(true);
        else
            SetLoginQRCodePanelActive(true);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void OnProfileCloseBtnClick()
	{
        profilePopupObj.SetActive(false);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void SetProfilePopupActive(bool isActive)
	{
        profilePopupObj.SetActive(isActive);
    }

    public void SetProfileDisplayName(string displayName)
	{
        buttonDisplayNameText.text = displayName;
        profileUserDisplayNameText.text = displayName;
    }

    public void OnLogoutBtnClick()
    {
        SetProfilePopupActive(false);
        // Logging out only empties the token and resets the button; the display name in the
        // account singleton is left as is.
        Singleton<AccountManager>.Instance.Token = string.Empty;
        SetButtonTextByLoginStatus(false);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void OnProfileJoinEdmodoGroupBtnClick()
    {
		// The profile popup is closed first, so the dialogue and overlay open alone.
		SetProfilePopupActive(false);
		SetJoinEdmodoGroupDialogueActive(true);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

	public void SetJoinEdmodoGroupDialogueActive(bool isActive)
	{
		SetOverlayActive(isActive);
		joinEdmodoGroupDialogueObj.SetActive(isActive);
	}

	public void OnJoinEdmodoGroupCloseBtnClick()
	{
        // Same effect as closing the dialogue through its setter, plus the sound.
        joinEdmodoGroupDialogueObj.SetActive(false);
        SetOverlayActive(false);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}
}
