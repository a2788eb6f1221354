/*
 * Action kinds a coding analytics record can report, with Default numbered zero.
 */
using UnityEngine;

public class CodingAnalyticsEnum 
{
	public enum GeneralActionType
	{
		Default = 0,
		Click
	}
}
