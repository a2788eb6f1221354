/*
 * Keeps the tutorial labels in the current language. On start, and again on every language-change
 * event, it puts the shared font on all labels and sets each label's word by its position.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameTutorialLanguageManager : MonoBehaviour
{
	/// <summary>
	/// Set in the Inspector. It needs at least nine entries, because OnLangChanged writes indexes 0
	/// to 8 by position.
	/// </summary>
	public Text[] localizedLabels;
	private void Start()
	{
		// Subscribing and then calling once fills the labels at startup. The unsubscribe in
		// OnDestroy stops the static event from calling into a destroyed object.
		LanguageManager.onLangChangeEvent += OnLangChanged;
		OnLangChanged();
	}
	private void OnDestroy()
	{
		LanguageManager.onLangChangeEvent -= OnLangChanged;
	}
	private void OnLangChanged()
	{
		Font font = LanguageManager.instance.GetFont();
		foreach(Text text in localizedLabels)
			text.font = font;
		localizedLabels[0].text = LanguageManager.instance.GetWord("NORTH",null,false);
		localizedLabels[1].text = LanguageManager.instance.GetWord("SOUTH",null,false);
		localizedLabels[2].text = LanguageManager.instance.GetWord("FORWARD",null,false);
		localizedLabels[3].text = LanguageManager.instance.GetWord("TURN_RIGHT",null,false);
		localizedLabels[4].text = LanguageManager.instance.GetWord("TURN_RIGHT",null,false);
		localizedLabels[5].text = LanguageManager.instance.GetWord("FORWARD",null,false);
		localizedLabels[6].text = LanguageManager.instance.GetWord("TURN_LEFT",null,false);
		localizedLabels[7].text = LanguageManager.instance.GetWord("TURN_LEFT",null,false);
		localizedLabels[8].text = LanguageManager.instance.GetWord("TURN_RIGHT",null,false);
	}
}
