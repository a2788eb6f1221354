/*
 * Hosts a UniWebView browser inside a Unity UI panel with back, forward, refresh and close
 * buttons. OpenUniWebView creates the web view on this GameObject only when none exists and sizes
 * it to webViewPanel. The view is destroyed again when the panel is closed or the object is
 * disabled, so each opening after that starts with a new component. ShowWebViewWithURL activates
 * the panel and plays its raise animation, and only after half a second loads and shows the page.
 * Update keeps the navigation buttons in step with the page history every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using Dallatix.Core;

public class UniWebViewController : MonoBehaviour 
{
	/// <summary>
	/// Null whenever no web view exists, so the public getter can also return null.
	/// </summary>
	UniWebView uniWebViewObj;
	public UniWebView UniWebViewObj
	{
		get { return uniWebViewObj; }
	}

	[Header("Custom UI")]
	public GameObject wholePanel;
	public RectTransform webViewPanel;
	public UnityEngine.UI.Button prevPageBtn;
	public UnityEngine.UI.Button nextPageBtn;
	public UnityEngine.UI.Image prevPageBtnImg;
	public UnityEngine.UI.Image nextPageBtnImg;
	public Animator animator;

	void OnEnable()
	{
		OpenUniWebView();
	}

	void OnDisable()
	{
		try
		{
			// Unity's bool conversion treats a destroyed component as false, so this also catches
			// a view that was already destroyed.
			if (uniWebViewObj)
			{
				uniWebViewObj.OnShouldClose -= ClosePanel;
				Destroy(uniWebViewObj);
				uniWebViewObj = null;
			}
		}
		catch
		{}
	}

	void OpenUniWebView()
	{
		// Because an existing view is reused, handlers are never subscribed twice. CleanCache runs
		// in both cases.
		if (uniWebViewObj == false)
		{
			uniWebViewObj = gameObject.AddComponent<UniWebView>();
			uniWebViewObj.ReferenceRectTransform = webViewPanel;
			uniWebViewObj.SetBackButtonEnabled(true);
			uniWebViewObj.SetZoomEnabled(true);
			uniWebViewObj.SetLoadWithOverviewMode(true);
			uniWebViewObj.SetShowSpinnerWhileLoading(true);
			uniWebViewObj.SetSpinnerText(Singleton<LanguageManager>.Instance.GetWord("LOADING_SCENE_LOADING", null, false));
			uniWebViewObj.OnShouldClose += ClosePanel;
		}
		uniWebViewObj.CleanCache();
	}

	void Update()
	{
		if (gameObject.activeInHierarchy && uniWebViewObj != null && uniWebViewObj.enabled)
		{
			prevPageBtn.interactable = uniWebViewObj.CanGoBack;
			// The separate image copies the button's normal or disabled colour, so its tint
			// matches the interactable state just set.
			prevPageBtnImg.color = prevPageBtn.interactable ? prevPageBtn.colors.normalColor : prevPageBtn.colors.disabledColor;
			nextPageBtn.interactable = uniWebViewObj.CanGoForward;
			nextPageBtnImg.color = nextPageBtn.interactable ? nextPageBtn.colors.normalColor : nextPageBtn.colors.disabledColor;
		}
	}

	/// <summary>
	/// The parameter hides the field of the same name. Returning true from the OnShouldClose
	/// handler lets the close go ahead.
	/// </summary>
	bool ClosePanel(UniWebView uniWebViewObj)
	{
		uniWebViewObj.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
		wholePanel.SetActive(false);
		return true;
	}

	#region Public
	public void ShowWebViewWithURL(string targetUrl)
	{
		OpenUniWebView();
		StartCoroutine(ShowWebViewWithURLIEnum(targetUrl));
	}

	IEnumerator ShowWebViewWithURLIEnum(string targetUrl)
	{
		wholePanel.SetActive(true);
		animator.enabled = true;
		animator.Play("WebViewRaise");

		// This delay lets the raise animation play first. UpdateFrame then reads the panel's final
		// rect before the page loads and is shown.
		yield return new WaitForSeconds(0.5f);

		if (uniWebViewObj == false)
			yield break;

		uniWebViewObj.enabled = true;
		uniWebViewObj.UpdateFrame();
		uniWebViewObj.SetShowSpinnerWhileLoading(true);
		uniWebViewObj.Load(targetUrl, false);
		uniWebViewObj.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
	}

	public void CloseWebView()
	{
		// ClosePanel hides the view and deactivates the panel first. After that the component is
		// unsubscribed and destroyed, so the next ShowWebViewWithURL builds a new one.
		ClosePanel(uniWebViewObj);

		if (uniWebViewObj)
		{
			uniWebViewObj.OnShouldClose -= ClosePanel;
			Destroy(uniWebViewObj);
			uniWebViewObj = null;
		}
	}
	#endregion

	#region Button Events
	public void OnCloseBtnClick()
	{
		CloseWebView();
	}

	public void OnPrevPageBtnClick()
	{
		uniWebViewObj.GoBack();
	}

	public void OnNextPageBtnClick()
	{
		uniWebViewObj.GoForward();
	}

	public void OnRefreshBtnClick()
	{
		uniWebViewObj.Reload();
	}
	#endregion
}
