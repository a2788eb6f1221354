/*
 * Holds the JSON keys and action-text values for coding analytics records. It also turns action
 * types and popup numbers into the strings that the manager writes into each record's content
 * node.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Dallatix.Core;

public class CodingAnalyticsAPINotation
{
	// Keys
	public const string ActionParamKey = "action";
	public const string ActionTextParamKey = "action_text";

	// Action text.
	public const string ClickGetFullVersionBtnActionText = "visit_CGApp_GetFullVersion";
	const string SelectGetFullVersionUpsellPopupActionText = "visit_CGApp_GetFullVersionPopup{1}";

	// Enum to strings
	static Dictionary<CodingAnalyticsEnum.GeneralActionType, string> GeneralActionTypeStrDict = new Dictionary<CodingAnalyticsEnum.GeneralActionType, string> 
	{
		{ CodingAnalyticsEnum.GeneralActionType.Default, "Default" },
		{ CodingAnalyticsEnum.GeneralActionType.Click, "Click" }
	};

	public static string GetSelectGetFullVersionUpsellPopupActionText(int popupNo)
	{
		return GameUtil.CPStringReplace(SelectGetFullVersionUpsellPopupActionText, new string[] { popupNo.ToString() });
	}

	public static string GetGeneralActionTypeStr(CodingAnalyticsEnum.GeneralActionType actionType)
	{
		// A type missing from the table falls back to the enum's own name, so a new
		// GeneralActionType still yields a string without editing the dictionary.
		if (GeneralActionTypeStrDict.ContainsKey(actionType))
		{
			return GeneralActionTypeStrDict[actionType];
		}
		return actionType.ToString();
	}
}
