/*
 * Handles the last step of making a mission: it checks the creator's name and optional e-mail,
 * then uploads the map. InitAndShow must be called first, because it supplies the tile dictionary
 * and solution set that OnCreateBtnClick turns into JSON. On a valid submit the panel closes, a
 * loading canvas appears, and the map, counts, creator details and solution go to the server. The
 * success callback builds mission details from the reply and, after the scene manager's timed
 * success overlay, opens the detail panel with the mission's QR link.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


// this is the logic part of Creative Space: Map Creation Mode
// see also CreativeSpaceMapCreationManager
public class CSMapCreatorInfoInputPanelManager : MonoBehaviour
{
	/// <summary>
	/// Set only by InitAndShow; null until it has been called.
	/// </summary>
	private Dictionary<Position, CSTileBehaviour> posTileBehaviourDict;
	private SolutionSet solutionSet;

	public CSMapCreatorInfoInputPanelUIManager uiManager;
	public CreativeSpaceSceneManager scnManager;


	// userName char limit
	const int userNameCharLimit = 12;

	public void InitAndShow(Dictionary<Position, CSTileBehaviour> posTileBehaviourDict, SolutionSet solutionSet)
	{
		this.posTileBehaviourDict = posTileBehaviourDict;
		this.solutionSet = solutionSet;
		gameObject.SetActive(true);
	}


	// check regex when edit name and also check regex

	// UTILITIES

	private bool CheckIfNameInputValid()
	{
		// An empty name fails at once. Otherwise the length is checked against userNameCharLimit,
		// so 12 characters pass and 13 fail; the typing filter below does not limit length.
		if (uiManager.nameInputField.text == string.Empty)
			return false;

		// CHARACTER CHECK
		if (uiManager.nameInputField.text.Length > userNameCharLimit)
			return false;

		// validate alphabet and number only https://stackoverflow.com/a/3617058
		if (!Regex.IsMatch(uiManager.nameInputField.text, "^[a-zA-Z0-9 ]+$", RegexOptions.IgnoreCase))
			return false;

		return true;
	}


	private bool CheckIfEmailInputValid()
	{
		// An empty e-mail counts as valid because the address is optional, and it is then sent as
		// an empty string.
		if (uiManager.emailInputField.text == string.Empty)
			return true;

		// Anchored at both ends and case-insensitive, so the whole text must be one address,
		// either local@domain or local@ followed by a bracketed IPv4 address.
		return Regex.IsMatch(uiManager.emailInputField.text, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
		RegexOptions.IgnoreCase);
	}



	// wait for 3 second and set panel False
	IEnumerator ShowMissionCreateSuccessCoroutine(System.Action onOverlayFadeOut = null)
	{
		scnManager.uiManager.SetMissionCreateSuccessOverlayActive(true);
		yield return new WaitForSeconds(3);
		scnManager.uiManager.SetMissionCreateSuccessOverlayActive(false);
		if (onOverlayFadeOut != null)
			onOverlayFadeOut();
	}



	// BUTTON & INPUTFIELD ROUTINES

	public void OnCreatorNameInpufieldValueChange(string inputName)
	{
		// Filters while the player types. Only the last character is checked, so a disallowed
		// character typed at the end is removed.
		if (inputName.Length == 0)
			return;

		// Example: typing ab! checks !, which fails, so the field is set back to ab. Setting the
		// text fires this handler again with the shorter value, which then passes.
		string lastChar = inputName.Substring(inputName.Length - 1, 1);
		if (!Regex.IsMatch(lastChar, "[a-zA-Z0-9 ]", RegexOptions.IgnoreCase)) {
			inputName = inputName.Substring(0, inputName.Length - 1);
			uiManager.nameInputField.text = inputName;
		}
	}


	public void OnCreateBtnClick()
	{
		// Clears any earlier warning so only the current failure is shown.
		uiManager.HideWarningText();

		// 1. Check if name input is valid.
		if (!CheckIfNameInputValid())
		{
			uiManager.SetAndShowWarningTextByType(CSMapCreatorInfoInputPanelUIManager.InputErrorType.InvalidFirstName);
			return;
		}


		// 2. Check if email input is valid (can empty)
		if (!CheckIfEmailInputValid())
		{
			uiManager.SetAndShowWarningTextByType(CSMapCreatorInfoInputPanelUIManager.InputErrorType.InvalidEmail);
			return;
		}



		// OK
		// close panel open loading canvas.
		gameObject.SetActive(false);
		// Deactivating the panel before the request means its create button cannot be pressed
		// again while the upload runs.
		Singleton<Dallatix.Core.GameUtil>.Instance.ShowLoadingCanvas(null);


		// 3. Send following information to server
		// - userName & email
		// - mapDataInfo
		// - solution (optionally)
		// i. get map data
		int numOfTraps, numOfCrystals;	// output from GenerateMapDataInfo
		// GenerateMapDataInfo also counts traps and crystals, and those counts are sent to the
		// server alongside the map JSON.
		var mapDataInfo = CreativeSpaceMapCreationManager.GenerateMapDataInfo(posTileBehaviourDict, out numOfTraps, out numOfCrystals);
		
		// ii. make json from map data and solution 
		JSONNode mapDataJson = LCMapDataInfo.GetJSONFromMapDataInfo(mapDataInfo);
		JSONNode solutionJson = LCMapDataInfo.GetJsonFromCommandActionList(solutionSet.GetSolutionCmdList());

		// *TEST*
		print(mapDataJson);

		// iii. setup callback
		System.Action<JSONNode> OnMapAddSuccess = delegate (JSONNode resultNode) {
			
			// i. Test Map Mode: show QR code image
			CSQuestionDetails resultQuestionDetails = new CSQuestionDetails(resultNode["uniqueId"].Value, resultNode["traps"].AsInt,
			resultNode["crystals"].AsInt, resultNode["createdBy"].Value, resultNode["createdAtTS"].AsInt);

			// wait for animator to finish
			scnManager.ShowMissionCreateSuccessPanel(() => {
					scnManager.questionDetailPanel.ShowAfterCreatePlayUI(resultQuestionDetails, GameDataConstant.CREATIVE_SPACE_QRCODE_URL + resultQuestionDetails.uniqueId);
				});
		};

		// iv. send request
		AccountManager.Instance.SendUserCreatedMapToServer
		(numOfTraps, numOfCrystals, uiManager.nameInputField.text, uiManager.emailInputField.text,
		mapDataJson, solutionJson, OnMapAddSuccess);

		// The confirm sound plays right after the request is sent, not when it succeeds.
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}
}
