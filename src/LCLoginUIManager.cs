/*
 * Owns the login panel's widgets: it shows and hides the panel, hands the typed username and
 * password to its caller, toggles the loading canvas and the inline failure message, and keeps the
 * labels localized. InitUI should run before the panel is used, because it subscribes to language
 * changes and fills the labels straight away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dallatix.Core;

public class LCLoginUIManager : MonoBehaviour 
{
	public GameObject loginPanel;
	public GameObject loginFailedMessageObject;

	public InputField usernameField;
	public InputField passwordField;

	[Header("Localization")]
	public Text usernamePlaceholder;
	public Text passwordPlaceholder;
	public Text loginBtnText;
    public Text forgotPasswordText;
	public Text loginFailedText;

	/// <summary>
	/// Prevents subscribing twice if InitUI runs more than once, and tells OnDestroy whether there
	/// is anything to unsubscribe.
	/// </summary>
	bool hasAddedLangChangeEvent;

	//--------------------------------------------

	public void InitUI()
	{
		if(!hasAddedLangChangeEvent)
		{
			LanguageManager.onLangChangeEvent += OnLangChanged;
			hasAddedLangChangeEvent = true;
		}

        OnLangChanged();
	}

	void OnDestroy()
	{
		if(hasAddedLangChangeEvent)
		{
			LanguageManager.onLangChangeEvent -= OnLangChanged;
		}
	}

	//--------------------------------------------

	public void ShowLoginPanel()
	{
		SetLoginPanelActive(true);
	}

	public void HideLoginPanel()
	{
		SetLoginPanelActive(false);
	}

	public string GetInputUsername()
	{
		return usernameField.text;
	}

	public string GetInputPassword()
	{
		return passwordField.text;
	}

	/// <summary>
	/// Starting a new attempt also hides any failure message left over from the previous attempt.
	/// </summary>
	public void ShowLoginInProgress()
	{
		Singleton<GameUtil>.Instance.ShowLoadingCanvas();

		SetLoginFailedMessageActive(false);
	}

	public void ShowLoginProgressFinished()
	{
		Singleton<GameUtil>.Instance.HideLoadingCanvas();
	}

	public void ShowLoginFailed()
	{
		Singleton<GameUtil>.Instance.HideLoadingCanvas();

		SetLoginFailedMessageActive(true);
	}

	//--------------------------------------------

	void SetLoginPanelActive(bool isActive)
	{
		loginPanel.SetActive(isActive);

		// Opening always clears both fields and the failure message, so a reopened panel never
		// shows old input; hiding leaves them as they are.
		if(isActive)
		{
			usernameField.text = string.Empty;
			passwordField.text = string.Empty;

			SetLoginFailedMessageActive(false);
		}
	}

	void SetLoginFailedMessageActive(bool isActive)
	{
		loginFailedMessageObject.SetActive(isActive);
	}

	//--------------------------------------------

	void OnLangChanged()
	{
		// Maps each Text to its localization key and sets them all in one SetWord call; a new
		// label needs an entry here to follow language changes.
		Dictionary<Text, string> table = new Dictionary<Text, string>()
		{
			{usernamePlaceholder, "USERNAME"},
			{passwordPlaceholder, "PASSWORD"},
			{loginBtnText, "BTN_LOGIN"},
            {forgotPasswordText, "FORGOT_PASSWORD"},
			{loginFailedText, "INCORRECT_LOGIN"}
		};
		Singleton<LanguageManager>.instance.SetWord(table);
	}
}
