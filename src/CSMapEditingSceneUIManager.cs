/*
 * Owns the map-editing screen's overlays, panels and localised texts, and gives simple show and
 * hide calls for them. It also fades the verify button in and builds the invalid-setup message
 * from the checks that failed. It fills the object intro panel from per-type tables and closes
 * that panel after its fade-out animation. All text goes through LanguageManager by key, so
 * OnLangChanged must run again after a language switch, which the scene manager does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CSMapEditingSceneUIManager : MonoBehaviour
{
	/// <summary>
	/// Title keys per object type, read by SetAdditionalObjIntroByType; a type missing here throws
	/// on lookup.
	/// </summary>
	static readonly Dictionary<CreativeSpaceMapCreationManager.Type, string> ADD_OBJ_TYPE_INTRO_TITLE_KEY_DICT
	= new Dictionary<CreativeSpaceMapCreationManager.Type, string>
	{
		{CreativeSpaceMapCreationManager.Type.StartPoint, "CS_INFO_STARTPOINT_TITLE"},
		{CreativeSpaceMapCreationManager.Type.EndPoint, "CS_INFO_ENDPOINT_TITLE"},
		{CreativeSpaceMapCreationManager.Type.Crystal, "CS_INFO_CRYSTAL_TITLE"},
		{CreativeSpaceMapCreationManager.Type.Obstacle, "CS_INFO_OBSTACLE_TITLE"},
	};

	static readonly Dictionary<CreativeSpaceMapCreationManager.Type, string> ADD_OBJ_TYPE_INTRO_DESC_KEY_DICT
	= new Dictionary<CreativeSpaceMapCreationManager.Type, string>
	{
		{CreativeSpaceMapCreationManager.Type.StartPoint, "CS_INFO_STARTPOINT_DESC"},
		{CreativeSpaceMapCreationManager.Type.EndPoint, "CS_INFO_ENDPOINT_DESC"},
		{CreativeSpaceMapCreationManager.Type.Crystal, "CS_INFO_CRYSTAL_DESC"},
		{CreativeSpaceMapCreationManager.Type.Obstacle, "CS_INFO_OBSTACLE_DESC"},
	};

	/// <summary>
	/// The intro panel is deactivated once this time has passed after its FadeOut trigger, so an
	/// animation longer than 0.333 s is cut short.
	/// </summary>
	const float ADDITIONAL_OBJ_TYPE_INTRO_PANEL_FADE_OUT_TIME = 0.333f;

	public GameObject topTextBoxObj;
	public GameObject verifyQuestionBtnObj;
	public GameObject validatingSetupOverlayObj;
	public GameObject relocatingModeGridObj;
	public GameObject missionCreateSuccessOverlayObj;
	public GameObject buildYourMissionOverlayObj;

	[Header("Invalid setup dialogue")]
	public GameObject invalidSetupOverlayObj;
	public Text invalidSetupTitleText;
	public Text invalidSetupDescText;
	public Text invalidSetupConfirmBtnText;

	[Header("Additional object intro panel")]
	public GameObject additionalObjTypeIntroPanelObj;
	public Image additionalObjIntroImg;
	public Text additionalObjTypeTitleText;
	public Text additionalObjTypeDescText;
	/// <summary>
	/// Indexed by the type's value minus one, so entry 0 belongs to the type whose value is 1.
	/// StartPoint never reads this list.
	/// </summary>
	public List<Sprite> ADD_OBJ_TYPE_INTRO_SPRITE_REFERENCE_LIST = new List<Sprite>();

	[Header("Localisation")]
	public Text topTextBoxTitleText;
	public Text topTextBoxDescText;
	

    [Space(10)]
	public Text buildYourMissionTitleText;
    public Text buildYourMissionDescText;
    public Text buildYourMissionStartBtnText;

    [Space(10)]
	public Text validatingSetupText;

	[Space(10)]
	public Text createSuccessTitleText;
	public Text createSuccessContentText;
	
	[Header("UI Animation")]
	public float UIFadeInStep = 0.1f;
	Coroutine FadeInCoroutine = null;
	Coroutine introPanelCloseCoroutine = null;



	// ###### LOCALISATION dialogue
	public void OnLangChanged()
	{
        // invalidSetupDescText is left out here because its text depends on which checks failed;
        // SetInvalidSetupMessageByErrorExistence sets it.
        var dictToReplace = new Dictionary<Text, string>() {
                {topTextBoxTitleText, "CS_MAP_EDIT_TOP_TEXT_TITLE"},
                {topTextBoxDescText, "CS_MAP_EDIT_TOP_TEXT_DESC"},

                {buildYourMissionTitleText, "CS_BUILD_YOUR_MISSION_TITLE"},
                {buildYourMissionDescText, "CS_BUILD_YOUR_MISSION_DESC"},
                {buildYourMissionStartBtnText, "START"},

                {validatingSetupText, "THUNDERGO_VALIDATING_SETUP"},

                {invalidSetupTitleText, "CS_INVALID_SETUP_TITLE"},
                {invalidSetupConfirmBtnText, "CLOSE"},

                {createSuccessTitleText, "CS_CREATE_SUCCESS_TITLE"},
                {createSuccessContentText, "CS_CREATE_SUCCESS_CONTENT"},
		};

		Singleton<LanguageManager>.Instance.SetWord(dictToReplace);
	}

	// ##### UI SET ACTIVE

	public void SetTopTextBoxObjActive(bool isActive)
	{
		topTextBoxObj.SetActive(isActive);
	}

    ///////// FADE IN CAN ONLY PLAY WHEN THIS OBJECT IS NOT ACTIVE YET ///////////
    public void SetVerifyQuestionBtnObjActive(bool isActive)
	{
        // A running fade is stopped first so two fades never run on the button. Turning it on
        // restarts the fade from 0, while turning it off only hides it.
        if (FadeInCoroutine != null)
            StopCoroutine(FadeInCoroutine);
		if (isActive) {
			verifyQuestionBtnObj.SetActive(true);
			FadeInCoroutine = StartCoroutine(GameManager.FadeInOutCoroutine(0f, 1f,
			UIFadeInStep, verifyQuestionBtnObj));
		}
		else {
			verifyQuestionBtnObj.SetActive(false);
		}
	}

	public void SetValidateSetupOverlayActive(bool isActive)
	{
		validatingSetupOverlayObj.SetActive(isActive);
	}


	public void SetRelocatingModeGridObjActive(bool isActive)
	{
		relocatingModeGridObj.SetActive(isActive);
	}


	public void SetMissionCreateSuccessOverlayActive(bool isActive)
	{
		missionCreateSuccessOverlayObj.SetActive(isActive);
	}


	public void SetInvalidSetupMessageByErrorExistence(bool isAllCrystalReachable, bool isEndPointReachable)
	{
		// Holds the two arguments of CS_INVALID_SETUP_CONTENT_BODY; unused slots stay empty. The
		// numbers passed to GetWord number the items in that list.
		string[] nextLine = {string.Empty, string.Empty};

		// Example: if both checks fail, the crystal line is numbered 1 and ends with ;, and the
		// goal line is numbered 2. If only the goal fails, the goal line is numbered 1 and the
		// second slot is empty. If both pass, both slots are empty.
		if (!isAllCrystalReachable) {
			// crystal yes endpoint yes / crystal yes, endpoint no / endpoint yes.
			nextLine[0] = Singleton<LanguageManager>.Instance.GetWord(
				"CS_INVALID_SETUP_CRYSTAL",
				new string[]{1 + "", (isEndPointReachable ? string.Empty : ";")}
				);


			if (!isEndPointReachable) {
				nextLine[1] = Singleton<LanguageManager>.Instance.GetWord(
					"CS_INVALID_SETUP_GOAL",
					new string[]{2 + "" }
					);
			}

		} else {
			// crystal yes endpoint yes / crystal yes, endpoint no / endpoint yes.			
			if (!isEndPointReachable) {
				nextLine[0] = Singleton<LanguageManager>.Instance.GetWord(
					"CS_INVALID_SETUP_GOAL",
					new string[]{1 + "" }
					);
			}
		}

		
		var dictToReplace = new Dictionary<Text, string>() {
                {invalidSetupDescText, "CS_INVALID_SETUP_CONTENT_BODY"},
		};

		var dictWithArgs = new Dictionary<Text, string[]>() {
				{invalidSetupDescText, nextLine},
		};

		// The body key and its two arguments are passed together so LanguageManager fills the
		// lines into the body text.
		Singleton<LanguageManager>.Instance.SetWord(dictToReplace, dictWithArgs);

	}


	public void SetInvalidSetupOverlayActive(bool isActive)
	{
		invalidSetupOverlayObj.SetActive(isActive);
	}

	public void SetAdditionalObjIntroByType(CreativeSpaceMapCreationManager.Type objType)
	{
		// The start point has no intro entry, so the panel keeps whatever it showed last.
		if (objType == CreativeSpaceMapCreationManager.Type.StartPoint)
			return;
			
		additionalObjIntroImg.sprite = ADD_OBJ_TYPE_INTRO_SPRITE_REFERENCE_LIST[(int)objType - 1];

        var dictToReplace = new Dictionary<Text, string>() {
                {additionalObjTypeTitleText, ADD_OBJ_TYPE_INTRO_TITLE_KEY_DICT[objType]},
                {additionalObjTypeDescText, ADD_OBJ_TYPE_INTRO_DESC_KEY_DICT[objType]},
        };

		Singleton<LanguageManager>.Instance.SetWord(dictToReplace);
	}

	public void SetAdditionalObjIntroPanelActive(bool isActive)
	{
		// open
		if (isActive) {
			if (introPanelCloseCoroutine != null)
				StopCoroutine(introPanelCloseCoroutine);
			additionalObjTypeIntroPanelObj.SetActive(true);
		} else { // close with animation
			// Opening is immediate; closing plays the fade-out first and deactivates afterwards.
			introPanelCloseCoroutine = StartCoroutine(SetAdditionalObjIntroPanelInactiveCoroutine());
		}
	}

	IEnumerator SetAdditionalObjIntroPanelInactiveCoroutine()
	{
		// The panel needs an Animator with a FadeOut trigger.
		additionalObjTypeIntroPanelObj.GetComponent<Animator>().SetTrigger("FadeOut");
		yield return new WaitForSeconds(ADDITIONAL_OBJ_TYPE_INTRO_PANEL_FADE_OUT_TIME);
		additionalObjTypeIntroPanelObj.SetActive(false);
	}
}
