/*
 * Fills the classroom scene's logo subtitle and coming-soon label from the localisation table. It
 * has no lifecycle hook of its own, because ClassroomManager calls OnLangChanged at start and on
 * each language change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassroomSceneUIManager : MonoBehaviour
{
    #region Localisation
    [Header("Localisation")]
    public Text logoSubtitleText;
	#endregion
	#region Unimplemented function related
	public Text comingSoonText;
	#endregion

	public void OnLangChanged()
	{
		Dictionary<Text, string> key2TextList = new Dictionary<Text, string>()
		{
			{logoSubtitleText, "CS_LOGO_SUBTITLE"},
			{comingSoonText, "COMING_SOON"},
		};
		LanguageManager.Instance.SetWord(key2TextList);
	}
}
