/*
 * Drives three sign-in paths (username and password, the web-view token login, and Google), and
 * each one first pushes local progress through AccountManager.TrySyncDataToServer and calls the
 * matching AccountManager login only after that succeeds. Each path declares a local
 * hasSynchronizedData flag that its callbacks share, so a failure can tell a sync error, which
 * gets a network retry popup, from a rejected login, which gets an alert and a log entry. Google
 * sign-in runs as a GoogleSignIn task whose result reaches GoogleLogin through
 * OnAuthenticationFinished. The web-view path stores its token in edmodoAccessToken before
 * EdmodoLogin reads it. Every successful path ends by raising the static LoginSuccessEvent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Dallatix.Core;
using Google;
using SimpleJSON;
using Dallatix.UI;
using Dallatix.UI.AlertPopup;

public class LCLoginManager : MonoBehaviour
{
	/// <summary>
	/// Raised with no arguments after any of the three login paths succeeds; each raise is guarded
	/// by a null check, so having no listener is fine.
	/// </summary>
	public static System.Action LoginSuccessEvent;

	//--------------------------------------------

	public LCLoginUIManager uiManager;
	public UniWebViewController uniWebViewCtrl;
	/// <summary>
	/// Written by the web view's message handler just before EdmodoLogin runs; a network retry
	/// calls EdmodoLogin again and reuses the stored value.
	/// </summary>
	string edmodoAccessToken;

	GoogleSignInConfiguration googleSignInConfig;

    /// <summary>
    /// Supplies the program button to unlock and the welcome panel to show after EdmodoLogin or
    /// GoogleLogin succeeds.
    /// </summary>
    public VerifyAppData verifyAppData;

	void Start ()
	{
		// InitUI runs first so the labels are localized before the panel may be shown below.
		uiManager.InitUI();

        // The flag is a one-shot request: it is cleared right after the panel opens, so one
        // request opens the panel only once.
        if(GameDataCtx.IsLevelMapDefaultShowLoginPanel)
        {
            uiManager.ShowLoginPanel();
            GameDataCtx.IsLevelMapDefaultShowLoginPanel = false;
        }
	}

	//--------------------------------------------

	public void OpenLoginPanel()
	{
		uiManager.ShowLoginPanel();
	}

	void CloseLoginPanel()
	{
		uiManager.HideLoginPanel();
	}

	/// <summary>
	/// Reads both fields fresh on every call, so a retry from the network popup resends whatever
	/// the fields hold at that moment.
	/// </summary>
	void Login()
	{
		string username = uiManager.GetInputUsername();
		string password = uiManager.GetInputPassword();

		// Blank input never reaches the server; ShowLoginFailed hides the loading canvas and shows
		// the inline failure message instead.
		if(username == string.Empty || password == string.Empty)
		{
			print("username and password cannot be blank");

			uiManager.ShowLoginFailed();

			return;
		}

		print("username ::: " + username);

		uiManager.ShowLoginInProgress();

		// All three callbacks below capture this flag: false means a failure came from the sync
		// step, true means it came from the login request itself.
		bool hasSynchronizedData = false;

		System.Action<JSONNode> onLoginSuccess = delegate(JSONNode userDetails)
		{
			uiManager.ShowLoginProgressFinished();

			uiManager.HideLoginPanel();

			if(LoginSuccessEvent != null)
				LoginSuccessEvent();   
		};

		System.Action<AccountManager.ErrorType> onFailure = delegate(AccountManager.ErrorType errorType)
		{
			uiManager.ShowLoginProgressFinished();

			switch(errorType)
			{
				// These error types end silently on this path, with only the loading canvas hidden
				// and no popup.
				case AccountManager.ErrorType.None:
				case AccountManager.ErrorType.TokenExpired:
				case AccountManager.ErrorType.OtherDeviceLoggedIn:
				case AccountManager.ErrorType.TokenInvalid:
					break;

				// The retry re-enters Login from the top, so the sync runs again before the login
				// is resent.
				case AccountManager.ErrorType.NetworkError:
					GameManager.PopupGeneralNetworkErrorPanel(true, true, 
						delegate
						{
							Login();
						}
					);
					break;

				default:
					
					// Example: a wrong password fails after the sync has succeeded, so the flag is
					// true and the inline failure message is shown; the same error type raised
					// during the sync offers a retry instead.
					if(hasSynchronizedData)
					{
						uiManager.ShowLoginFailed();

						Singleton<MicroBehaviourManager>.instance.AddViewLoginErrorLog();
					}
					else
					{
						GameManager.PopupGeneralNetworkErrorPanel(true, true, 
							delegate
							{
								Login();
							}
						);
					}
					break;
			}
		};



		// The login call is made only from here, after the sync succeeds; the same onFailure
		// handles errors from both steps.
		System.Action onSynchronizedSuccessCallback = delegate ()
		{
			hasSynchronizedData = true;

			Singleton<AccountManager>.Instance.Login(username, password, onLoginSuccess, onFailure);
		};

		// Starts the chain: nothing is sent to the login endpoint until this sync reports success.
		Singleton<AccountManager>.Instance.TrySyncDataToServer(true, onSynchronizedSuccessCallback, onFailure);
	}

	/// <summary>
	/// Uses the same sync-then-login chain as Login but sends the stored edmodoAccessToken, and on
	/// success it unlocks the program button instead of hiding the login panel; rejected logins
	/// show ShowLoginErrorPopup rather than the inline message.
	/// </summary>
	void EdmodoLogin()
	{
		uiManager.ShowLoginInProgress();

		bool hasSynchronizedData = false;

		System.Action<JSONNode> onLoginSuccess = delegate(JSONNode userDetails)
		{
			uiManager.ShowLoginProgressFinished();

			verifyAppData.uiManager.programBtn_EP.SetProgramBtnLockStatus(false);


            // The welcome panel appears only for a Teacher whose welcome has not yet been shown.
            if(!Singleton<AccountManager>.Instance.LCHasShownExplorerWelcome && Singleton<AccountManager>.Instance.LoginUserRole == LCEnum.UserRole.Teacher)
            {
                verifyAppData.timeToExplorePanelObj.SetActive(true);
            }

			if(LoginSuccessEvent != null)
				LoginSuccessEvent();   
		};

		System.Action<AccountManager.ErrorType> onFailure = delegate(AccountManager.ErrorType errorType)
		{
			uiManager.ShowLoginProgressFinished();

			switch(errorType)
			{
				case AccountManager.ErrorType.None:
				case AccountManager.ErrorType.TokenExpired:
				case AccountManager.ErrorType.OtherDeviceLoggedIn:
				case AccountManager.ErrorType.TokenInvalid:
				// EdmodoStudentLoginBlocked is also handled silently on this path.
				case AccountManager.ErrorType.EdmodoStudentLoginBlocked:
					break;

				case AccountManager.ErrorType.NetworkError:
					GameManager.PopupGeneralNetworkErrorPanel(true, true, 
						delegate
						{
							// The retry calls EdmodoLogin directly and reuses the stored token
							// instead of reopening the web view.
							EdmodoLogin();
						}
					);
					break;

				default:

					if(hasSynchronizedData)
					{
						ShowLoginErrorPopup();

						Singleton<MicroBehaviourManager>.instance.AddViewLoginErrorLog();
					}
					else
					{
						GameManager.PopupGeneralNetworkErrorPanel(true, true, 
							delegate
							{
								EdmodoLogin();
							}
						);
					}
					break;
			}
		};



		System.Action onSynchronizedSuccessCallback = delegate ()
		{
			hasSynchronizedData = true;

			Singleton<AccountManager>.Instance.EdmodoLogin(edmodoAccessToken, onLoginSuccess, onFailure);
		};

		Singleton<AccountManager>.Instance.TrySyncDataToServer(true, onSynchronizedSuccessCallback, onFailure);
	}

	void EdmodoLoginAborted()
	{
		print("EdmodoLoginAborted");
	}

	/// <summary>
	/// Receives the auth code from OnAuthenticationFinished; OnGoogleLoginBtnClick has already
	/// shown the loading canvas, so this method does not show it again.
	/// </summary>
	void GoogleLogin(string authCode)
	{
		bool hasSynchronizedData = false;

		System.Action<JSONNode> onLoginSuccess = delegate(JSONNode userDetails)
		{
			uiManager.ShowLoginProgressFinished();

            // Unlike EdmodoLogin there is no role check: any user whose welcome has not been shown
            // gets the panel.
            if(!Singleton<AccountManager>.Instance.LCHasShownExplorerWelcome)
            {
                verifyAppData.timeToExplorePanelObj.SetActive(true);
            }

			if(LoginSuccessEvent != null)
				LoginSuccessEvent();   
		};

		System.Action<AccountManager.ErrorType> onFailure = delegate(AccountManager.ErrorType errorType)
		{
            // Any failure signs the Google session out and clears IsGoogleLogin, so the next
            // attempt starts again from a fresh SignIn.
            if(Singleton<AccountManager>.Instance.IsGoogleLogin)
			{
				GoogleSignIn.DefaultInstance.SignOut();
                Singleton<AccountManager>.Instance.IsGoogleLogin = false;
			}
			
			uiManager.ShowLoginProgressFinished();

			switch(errorType)
			{
				case AccountManager.ErrorType.None:
				case AccountManager.ErrorType.TokenExpired:
				case AccountManager.ErrorType.OtherDeviceLoggedIn:
				case AccountManager.ErrorType.TokenInvalid:
					break;

				case AccountManager.ErrorType.NetworkError:
					GameManager.PopupGeneralNetworkErrorPanel(true, true, 
						delegate
						{
							// The retry goes back through OnGoogleLoginBtnClick, because the
							// session was signed out above and a new auth code is needed.
							OnGoogleLoginBtnClick();
						}
					);
					break;

				default:

					if(hasSynchronizedData)
					{
						ShowLoginErrorPopup();

						Singleton<MicroBehaviourManager>.instance.AddViewLoginErrorLog();
					}
					else
					{
						GameManager.PopupGeneralNetworkErrorPanel(true, true, 
							delegate
							{
								OnGoogleLoginBtnClick();
							}
						);
					}
					break;
			}
		};



		System.Action onSynchronizedSuccessCallback = delegate ()
		{
			hasSynchronizedData = true;

            Singleton<AccountManager>.Instance.GoogleLogin(authCode, onLoginSuccess, onFailure);
		};

		Singleton<AccountManager>.Instance.TrySyncDataToServer(true, onSynchronizedSuccessCallback, onFailure);
	}

	/// <summary>
	/// Builds a one-button alert whose text comes from the LOGIN_GENERAL_FAIL key; the title,
	/// description array and replacement array are left null.
	/// </summary>
	void ShowLoginErrorPopup()
	{
		string titleStr = null;

		string[] descriptionStrArray = null;

		string descriptionStrKey = "LOGIN_GENERAL_FAIL";


		string[] descriptionReplaceArray = null;

		//Buttons
		List<AlertPopupButtonDetails> buttonDetailsList = new List<AlertPopupButtonDetails>();

		AlertPopupButtonDetails closeButton = new AlertPopupButtonDetails("CLOSE", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, null);
		buttonDetailsList.Add(closeButton);

		AlertPopupDetails popupDetails = new AlertPopupDetails(titleStr, descriptionStrArray, descriptionStrKey, descriptionReplaceArray, buttonDetailsList, null, null);
		AlertPopupViewControllerBase tmpPopupView = GameUtil.CreateAlertPopupInstance(popupDetails);
		tmpPopupView.Show();
	}

	//--------------------------------------------

	public void GuestLogin(System.Action<JSONNode> onSuccess, System.Action<AccountManager.ErrorType> onFailure)
	{
		// Unlike the other paths, no sync runs first and the caller's callbacks are passed
		// straight through, so hiding the loading canvas is left to them.
		uiManager.ShowLoginInProgress();

		Singleton<AccountManager>.Instance.GuestLogin(onSuccess, onFailure);
	}

	//--------------------------------------------

	public void GoogleLoginSilently(System.Action afterAction = null)
	{
		// afterAction runs after OnSignInSilentlyFinished whether the task faulted, was canceled
		// or succeeded.
		GoogleSignIn.DefaultInstance.SignInSilently().ContinueWith(
			result => 
		   {
			OnSignInSilentlyFinished(result);

                if(afterAction != null)
                {
                    afterAction();
                }

        }, TaskScheduler.FromCurrentSynchronizationContext());
	}

	//--------------------------------------------

	#region UI Events

	public void OnOpenLoginPanelBtnClick()
	{
		// Every click handler logs the event before acting, so the log entry is written even if
		// the action that follows fails.
		Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "open_login_panel");
		Singleton<MicroBehaviourManager>.instance.AddClickLoginGoBtnLog();
		
		OpenLoginPanel();
	}

	public void OnCloseLoginPanelBtnClick()
	{
		Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "close_login_panel");
		Singleton<MicroBehaviourManager>.instance.AddClickLoginCrossBtnLog();
		
		CloseLoginPanel();
	}

	public void OnLoginBtnClick()
	{
		Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "login");
		Singleton<MicroBehaviourManager>.instance.AddClickLoginLog();
		
		Login();
	}

	public void OnForgotPasswordBtnClick()
	{
		GameManager.OpenURL(GameDataConstant.LCLoginForgotPasswordURL);
	}

	public void OnEdmodoLoginBtnClick()
	{
		Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Login", "login_edmodo");

		// A missing login URL ends the flow with only an error log, and no web view is opened.
		string edmodoLoginURL = EdmodoConfig.GetLoginURL();
		if(string.IsNullOrEmpty(edmodoLoginURL))
		{
			Debug.LogError("edmodoLoginURL is null. Cannot do edmodo login.");
			return;
		}

		print(edmodoLoginURL);

		UniWebViewController tmpWebViewCtrl = GameManager.ShowURLWithUniWebView(edmodoLoginURL);
		UniWebView tmpWebView = tmpWebViewCtrl.UniWebViewObj;
		// Stored web cookies are cleared each time this button opens the view.
		UniWebView.ClearCookies();
		// Registering the callback scheme makes navigation to it arrive as OnMessageReceived
		// instead of loading as a page; the handler below reads the token from that message.
		tmpWebView.AddUrlScheme(EdmodoConfig.GetLoginCallbackURLScheme());
		tmpWebView.OnMessageReceived += (view, message) =>
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				view.SetShowToolbar(false);

			// The view closes on any message, so it ends up closed on both the success path and
			// the aborted path.
			tmpWebViewCtrl.CloseWebView();

			string edmodoLoginAccessToken = string.Empty;
			// A message without access_token throws here, and the catch leaves the token empty,
			// which leads to EdmodoLoginAborted.
			try
			{
				edmodoLoginAccessToken = message.Args["access_token"];
			}
			catch
			{
				print("Can not obtain the access_token");
			}

			if(!string.IsNullOrEmpty(edmodoLoginAccessToken))
			{
				edmodoAccessToken = edmodoLoginAccessToken;
				EdmodoLogin();
			}
			else
			{
				EdmodoLoginAborted();
			}
		};
	}

	public void OnGoogleLoginBtnClick()
	{
		Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Login", "login_google");

		// This canvas is hidden by OnAuthenticationFinished on error or cancel, and otherwise by
		// GoogleLogin's callbacks.
		uiManager.ShowLoginInProgress();

        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
	}

	#endregion

	//--------------------------------------------

	void OnAuthenticationFinished(System.Threading.Tasks.Task<GoogleSignInUser> task) 
	{
		// A faulted task logs only its first inner exception and shows the general failure popup;
		// a canceled task only hides the loading canvas, with no popup.
		if (task.IsFaulted) 
		{
			using (IEnumerator<System.Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
			{
				if (enumerator.MoveNext()) 
				{
					GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;
					
					Debug.LogError("Got Error: " + error.Status + " " + error.Message);

					ShowLoginErrorPopup();
					uiManager.ShowLoginProgressFinished();
				} 
				else 
				{
					Debug.LogError("Got Unexpected Exception?!?" + task.Exception);

					ShowLoginErrorPopup();
					uiManager.ShowLoginProgressFinished();
				}
			}
		} 
		else if (task.IsCanceled) 
		{
			Debug.LogError("Canceled");

			uiManager.ShowLoginProgressFinished();
		} 
		else 
		{
			Debug.Log("AuthCode received");

            // IsGoogleLogin is set before GoogleLogin runs so that its failure callback knows to
            // sign the session out.
            Singleton<AccountManager>.Instance.IsGoogleLogin = true;

			GoogleLogin(task.Result.AuthCode);
		}
	}

    /// <summary>
    /// Only updates IsGoogleLogin: a fault signs out and clears it, a cancel leaves it unchanged,
    /// and a success sets it; no server login happens here.
    /// </summary>
    void OnSignInSilentlyFinished(System.Threading.Tasks.Task<GoogleSignInUser> task)
    {
        if (task.IsFaulted)
        {
            Debug.LogError("SignIn silently Faulted");

            GoogleSignIn.DefaultInstance.SignOut();
            Singleton<AccountManager>.Instance.IsGoogleLogin = false;
        }
        else if (task.IsCanceled)
        {
            Debug.LogError("SignIn silently Canceled");
        }
        else
        {
            Debug.Log("SignIn silently successful");
            
            Singleton<AccountManager>.Instance.IsGoogleLogin = true;
        }
    }
}
