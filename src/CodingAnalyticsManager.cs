/*
 * Builds and queues coding analytics records for full-version button taps and upsell popup
 * selections. A public Add method passes a LogType and any extra values to AddLog. AddLog returns
 * early when analytics are off; otherwise it gets a tracker root node and its content node from
 * the base class. It then fills the content node with the action and action text and hands the
 * serialized root to the base class to store and possibly send.
 */
using UnityEngine;
using SimpleJSON;

public class CodingAnalyticsManager : PLLogAnalyticsBase<CodingAnalyticsManager>
{
	public enum LogType
	{
		ClickGetFullVersionBtn = 0,
		SelectGetFullVersionUpsellPopup
	}

	#region implemented abstract methods


	protected override PLLogAnalyticsDetails.LogType GetLogType()
	{
		return PLLogAnalyticsDetails.LogType.CodingAnalytics;
	}

	#endregion

	#region Methods

	public void AddClickGetFullVersionBtnLog()
	{
		AddLog(LogType.ClickGetFullVersionBtn);
	}

	public void AddSelectGetFullVersionUpsellPopupLog(bool isManuallySelect, int popupNo)
	{
		AddLog(LogType.SelectGetFullVersionUpsellPopup, isManuallySelect, popupNo);
	}

	#endregion

	#region Private Methods

	void ConstructContentNodeDetails(JSONNode jsonNode, LogType logType, params object[] additionalInfo)
	{
		switch (logType)
		{
			case LogType.ClickGetFullVersionBtn:
			{
				ConstructClickGetFullVersionBtnNodeDetails(jsonNode);	
				break;
			}
			case LogType.SelectGetFullVersionUpsellPopup:
			{
				// The extra values must arrive as a bool then an int, in the order
				// AddSelectGetFullVersionUpsellPopupLog passes them; other types or fewer values
				// make the casts or indexing throw.
				ConstructSelectGetFullVersionUpsellPopupNodeDetails(jsonNode, (bool)additionalInfo[0], (int)additionalInfo[1]);
				break;
			}
		}
	}

	void ConstructClickGetFullVersionBtnNodeDetails(JSONNode contentNode)
	{
		AddActionToNode(contentNode, CodingAnalyticsEnum.GeneralActionType.Click);
		AddActionTextToNode(contentNode, CodingAnalyticsAPINotation.ClickGetFullVersionBtnActionText);
	}

	void ConstructSelectGetFullVersionUpsellPopupNodeDetails(JSONNode contentNode, bool isManuallySelect, int popupNo)
	{
		// A manual selection is logged as Click, an automatic one as Default.
		if(isManuallySelect)
		{
			AddActionToNode(contentNode, CodingAnalyticsEnum.GeneralActionType.Click);
		}
		else
		{
			AddActionToNode(contentNode, CodingAnalyticsEnum.GeneralActionType.Default);
		}
		AddActionTextToNode(contentNode, CodingAnalyticsAPINotation.GetSelectGetFullVersionUpsellPopupActionText(popupNo));
	}

	// Core
	void AddActionToNode(JSONNode jsonNode, CodingAnalyticsEnum.GeneralActionType actionType)
	{
		jsonNode[CodingAnalyticsAPINotation.ActionParamKey] = CodingAnalyticsAPINotation.GetGeneralActionTypeStr(actionType);
	}

	void AddActionTextToNode(JSONNode jsonNode, string actionText)
	{
		jsonNode[CodingAnalyticsAPINotation.ActionTextParamKey] = actionText;
	}

	void AddLog(LogType logType, params object[] additionalInfo)
	{
		// Nothing is built or queued when analytics are disabled in the game config.
		if(GameConfig.AnalyticsType == GameConfigEnum.AnalyticsType.None)
		{
			return;
		}
		
		// Create a json node
		JSONNode rootTrackNode = CreateTrackerJSONRootNode(false);
		JSONNode contentNode = GetContentNodeFromRootNode(rootTrackNode);

		ConstructContentNodeDetails(contentNode, logType, additionalInfo);

		// Add to the list and try to send to server.
		AddLogAndCheckToSendLogsToServer(rootTrackNode.ToString());
	}



	#endregion
}
