/*
 * Shows and hides a shared loading-screen canvas through the static instance that Awake sets. On
 * Start it subscribes to language changes and fills in the localized loading text, font and
 * version; in Classroom mode it also hides the logo. OnDestroy unsubscribes that handler, and
 * other scripts call ShowLoadingScreen or HideLoadingScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Dallatix.Core;


public class GeneralLoadingScreen : MonoBehaviour 
{
	public static GeneralLoadingScreen instance;
	void Awake()
	{
		instance = this;
	}

	public Animator logoFadeIn;
	public GameObject[] loadingStars;
	public GameObject canvas;
	public GameObject dallatixLogo;
	public Text loadingText;
	public Text textBookEditionText;
	public Text versionNumText;

	void Start()
	{
		LanguageManager.onLangChangeEvent += OnLangChanged;
		OnLangChanged();

		if(GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
		{
			dallatixLogo.SetActive(false);
		}
	}

	void OnDestroy()
	{
		LanguageManager.onLangChangeEvent -= OnLangChanged;
	}

	void OnLangChanged()
	{
		var font = Singleton<LanguageManager>.instance.GetFont();
		loadingText.text = Singleton<LanguageManager>.instance.GetWord("LOADING", null, false);

		// The edition text is written only in MERS mode. In other modes it keeps whatever the
		// scene gave it.
		if(GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
		{
			textBookEditionText.text = Singleton<LanguageManager>.instance.GetWord("TEXTBOOK_EDITION", null, false);
		}

		// The version does not depend on language, but it is rewritten on every language change
		// along with the rest.
		versionNumText.text = "v" + GameUtil.GetVersionNumberString(true);

		loadingText.font = font;
	}

	public void ShowLoadingScreen()
	{
		if(canvas != null)
		{
			canvas.SetActive(true);
		}
	}

	public void HideLoadingScreen()
	{
		if(canvas != null)
		{
			canvas.SetActive(false);
		}
	}
}
