/*
 * Holds the creator info panel's input fields and warning text, and maps each input error type to
 * a localisation key shown through LanguageManager. The panel's logic reads the fields and calls
 * SetAndShowWarningTextByType or HideWarningText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CSMapCreatorInfoInputPanelUIManager : MonoBehaviour
{
	public enum InputErrorType
	{
		InvalidFirstName, InvalidEmail
	}
	
	/// <summary>
	/// Every InputErrorType needs an entry here, or the lookup in SetAndShowWarningTextByType
	/// throws.
	/// </summary>
	static readonly Dictionary<InputErrorType, string> INPUT_ERROR_MSG_TYPE_KEY_DICT = new Dictionary<InputErrorType, string>
	{
		{InputErrorType.InvalidFirstName, "CS_MAP_CREATOR_WARNING_INVALID_NAME"},
		{InputErrorType.InvalidEmail, "CS_MAP_CREATOR_WARNING_INVALID_EMAIL"},
	};

	public Text warningText;
	public InputField nameInputField;
	public InputField emailInputField;

	[Header("Localisation")]
	public Text nearlyDoneText;
	public Text leaveEmailText;
	public Text firstNameFieldPlaceholder;
	public Text emailFieldPlaceholder;
	public Text createBtnText;

	public void OnLangChanged()
	{
		var dictToReplace = new Dictionary<Text, string>() {
				{nearlyDoneText, "CS_MAP_CREATOR_NEARLY_DONE"},
				{leaveEmailText, "CS_MAP_CREATOR_LEAVE_EMAIL_DESC_MESSAGE"},
				{firstNameFieldPlaceholder, "CS_MAP_CREATOR_FIRST_NAME_PLACEHOLDER"},
				{emailFieldPlaceholder, "CS_MAP_CREATOR_EMAIL_PLACEHOLDER"},
				{createBtnText, "CS_MAP_CREATOR_CREATE_BUTTON"},
		};
		Singleton<LanguageManager>.Instance.SetWord(dictToReplace);
	}


	private void OnEnable() {
		// Hides any warning left from an earlier attempt each time the panel opens.
		HideWarningText();
	}


	public void SetAndShowWarningTextByType(InputErrorType errorType)
	{
		var langManager = Singleton<LanguageManager>.Instance;

		var dictToReplace = new Dictionary<Text, string>();
        // The warning text is replaced with the string for this key in the current language.
        dictToReplace.Add(warningText, INPUT_ERROR_MSG_TYPE_KEY_DICT[errorType]);
		langManager.SetWord(dictToReplace);

        warningText.gameObject.SetActive(true);
	}

	public void HideWarningText()
	{
		warningText.gameObject.SetActive(false);
	}	
}
