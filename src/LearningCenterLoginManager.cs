/*
 * Runs a separate username-and-password login for the learning center level map using the same
 * sync-then-login chain: local progress goes to the server through TrySyncDataToServer, and
 * AccountManager.Login is called only after that succeeds. A shared hasSynchronizedData flag lets
 * the failure handler tell a sync failure, which gets a network retry popup, from a rejected
 * login, which gets an INCORRECT_LOGIN alert. On success it resets the chosen level and chapter,
 * updates the guest-only buttons, reloads the level list and logs into the game socket.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dallatix.Core;
using Dallatix.UI;
using Dallatix.UI.AlertPopup;

public class LearningCenterLoginManager : MonoBehaviour
{
	public LearningCenterLevelManager learningCenterLevelManager;
    public GameObject topLeftLoginButton;
    public GameObject loginPanel;
    public InputField usernameField;
    public InputField passwordField;
    public GameObject errorMessagePanel;
    public Text errorMessageText;
    public GameObject closeErrorButtonGameObject;
    public GameObject tryAgainButtonGameObject;

    //--------------------------------------------

    string chosenServer = "cmpass";

    //--------------------------------------------

    public void OnClickOpenLoginPanelButton()
    {
		Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "open_login_panel");
		Singleton<MicroBehaviourManager>.instance.AddClickLoginGoBtnLog();
		
        ChangeLoginPanelVisibility(true);
    }

    public void OnClickCloseLoginPanel()
    {
		Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "close_login_panel");
		Singleton<MicroBehaviourManager>.instance.AddClickLoginCrossBtnLog();
		
        ChangeLoginPanelVisibility(false);
    }

    public void OnClickLoginButton()
    {
		Singleton<PLLogManager>.instance.logEvent ("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "login");
		Singleton<MicroBehaviourManager>.instance.AddClickLoginLog();
		
        Login();
    }

    //--------------------------------------------

    void Start()
    {
        // A one-shot request: the flag is cleared right after the panel opens.
        if(GameDataCtx.IsLevelMapDefaultShowLoginPanel)
        {
            ChangeLoginPanelVisibility(true);
            GameDataCtx.IsLevelMapDefaultShowLoginPanel = false;
        }
    }

	public void ShowLoginButton()
	{
		// Only an IsGuestAccount value of 1 shows the login button and the play-with-friends
		// button; any other value hides both.
		if(Singleton<AccountManager>.instance.IsGuestAccount == 1)
		{
			topLeftLoginButton.SetActive(true);
			learningCenterLevelManager.SetPlayWithFriendsButtonActive(true);
		}
		else
		{
			topLeftLoginButton.SetActive(false);
			learningCenterLevelManager.SetPlayWithFriendsButtonActive(false);
		}
	}
	
    private void ChangeLoginPanelVisibility(bool isShowPanel)
    {
        loginPanel.SetActive(isShowPanel);
    }

    public void Login()
    {
        string username = usernameField.text;
        string password = passwordField.text;

        // Blank input returns silently: no message is shown and the loading canvas is never
        // raised.
        if(username == string.Empty || password == string.Empty)
        {
            print("username and password cannot be blank");

            return;
        }

        print("username ::: " + username);

        Singleton<GameUtil>.Instance.ShowLoadingCanvas();

		// False while a failure comes from the sync step, and true once the login request itself
		// has been sent.
		bool hasSynchronizedData = false;

		System.Action<SimpleJSON.JSONNode> onLoginSuccess = delegate(SimpleJSON.JSONNode userDetails)
		{
			Singleton<GameUtil>.Instance.HideLoadingCanvas();
				
			// The general loading screen is shown while the level list reloads.
			GeneralLoadingScreen.instance.ShowLoadingScreen();

			ShowLoginButton();
			ChangeLoginPanelVisibility(false);
			// The chosen level and chapter ids are set to -1 before the level list is reloaded for
			// the newly signed-in account.
			Singleton<AccountManager>.Instance.ChosenLevelId = -1;
			Singleton<AccountManager>.Instance.ChosenChapterId = -1;
			learningCenterLevelManager.GetLevelList_LC();
			
			// The socket login runs last, after the account state above has been updated.
			Singleton<LCGameSocket>.instance.LoginUser();
		};

		System.Action<AccountManager.ErrorType> onFailure = delegate(AccountManager.ErrorType errorType)
		{
			Singleton<GameUtil>.Instance.HideLoadingCanvas();

			switch(errorType)
			{
				case AccountManager.ErrorType.None:
				case AccountManager.ErrorType.TokenExpired:
				case AccountManager.ErrorType.OtherDeviceLoggedIn:
				case AccountManager.ErrorType.TokenInvalid:
					break;

				// The retry calls Login again, which rereads the fields and repeats the sync.
				case AccountManager.ErrorType.NetworkError:
					GameManager.PopupGeneralNetworkErrorPanel(true, true, 
						delegate
						{
							Login();
						}
					);
					break;

				default:

					// Example: a wrong password after a successful sync arrives here with the flag
					// true and shows the INCORRECT_LOGIN alert; the same error raised during the
					// sync offers a retry instead.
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
								Login();
							}
						);
					}
					break;
			}
		};



		System.Action onSynchronizedSuccessCallback = delegate ()
		{
			hasSynchronizedData = true;

			Singleton<AccountManager>.Instance.Login(username, password, onLoginSuccess, onFailure);
		};

		Singleton<AccountManager>.Instance.TrySyncDataToServer(true, onSynchronizedSuccessCallback, onFailure);
    }

	/// <summary>
	/// The same one-button alert as in LCLoginManager, but it uses the INCORRECT_LOGIN text.
	/// </summary>
	void ShowLoginErrorPopup()
	{
		string titleStr = null;

		string[] descriptionStrArray = null;

		string descriptionStrKey = "INCORRECT_LOGIN";


		string[] descriptionReplaceArray = null;

		//Buttons
		List<AlertPopupButtonDetails> buttonDetailsList = new List<AlertPopupButtonDetails>();
		
		AlertPopupButtonDetails closeButton = new AlertPopupButtonDetails("CLOSE", StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, null);
		buttonDetailsList.Add(closeButton);

		AlertPopupDetails popupDetails = new AlertPopupDetails(titleStr, descriptionStrArray, descriptionStrKey, descriptionReplaceArray, buttonDetailsList, null, null);
		AlertPopupViewControllerBase tmpPopupView = GameUtil.CreateAlertPopupInstance(popupDetails);
		tmpPopupView.Show();
	}

    /// <summary>
    /// Switches the error panel to its login-failure form, with the close button shown and the
    /// try-again button hidden.
    /// </summary>
    public void OpenLoginErrorMessage()
    {
        closeErrorButtonGameObject.SetActive(true);
        tryAgainButtonGameObject.SetActive(false);
        errorMessagePanel.SetActive(true);
        errorMessageText.text = Singleton<LanguageManager>.instance.GetWord("INCORRECT_LOGIN");
    }

    /// <summary>
    /// Before hiding the panel, resets it to the connection-failure form, with
    /// SERVER_CONNECTION_FAILED text and the try-again button, so the next time the panel is shown
    /// directly it appears in that form.
    /// </summary>
    public void CloseErrorMessage()
    {
        errorMessageText.text = Singleton<LanguageManager>.instance.GetWord("SERVER_CONNECTION_FAILED");
        closeErrorButtonGameObject.SetActive(false);
        tryAgainButtonGameObject.SetActive(true);
        errorMessagePanel.SetActive(false);
    }

    public void OnClickCloseErrorMessage()
    {
        CloseErrorMessage();
    }
}
