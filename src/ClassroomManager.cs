/*
 * Runs the classroom home scene. On start it picks the creative-space QR base address for the
 * build environment, starts the sound managers, forces English, empties the local temp folder and
 * handles streaming assets. When that finishes it hides the loading screen and shows the demo
 * login panel unless that login was already passed. Its buttons either load another scene or
 * enable one of the panels it references. The demo login state lives in a static member of
 * GameDataCtx, so it survives reloading this scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClassroomManager : MonoBehaviour
{
    public ClassroomSceneUIManager uiManager;
    public ClassroomCollabQuestionSelectionPanelManager collabQuestionSelectPanel;
    public CRAssignmentPanelManager cRAssignmentPanelManager;
    public GeneralLoadingScreen loadingScreen;

    #region BETT Login Panel
    [Header("BETT Login Panel")]
    const string BETT_LOGIN_USERNAME = "BETT2019";
    const string BETT_LOGIN_PASSWORD = "YOUR_BETT_LOGIN_PASSWORD";
    public GameObject bettLoginPanelObj;
    public InputField bettLoginUsernameInputField;
    public InputField bettLoginPasswordInputField;
    public GameObject bettLoginWarnTextObj;
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // Dev and Staging share one address; any other environment value leaves the base address
        // unchanged.
        switch (GameConfig.ConfigEnvironment)
        {
            case GameConfigEnum.GameConfigSetEnvironment.Dev:
            case GameConfigEnum.GameConfigSetEnvironment.Staging:
                GameDataCtx.CreativeSpaceQRCodeBaseURL = "http://html5-dev.example/creativespace/";
                break;
            case GameConfigEnum.GameConfigSetEnvironment.Prod:
                GameDataCtx.CreativeSpaceQRCodeBaseURL = "https://creativespace.example/";
                break;
        }
        
        Singleton<SoundManager>.instance.StartSoundManager();
        Singleton<BackgroundSoundManager>.instance.StartBackgroundSoundManager();

        LanguageManager.onLangChangeEvent += OnLangChanged;
        LanguageManager.instance.Lang = LanguageManager.LangType.English;
        // The direct call applies the texts even if setting Lang raises no change event.
        OnLangChanged();
        HandleStreamingAssetsAction((bool isSuccess) =>
        {
            loadingScreen.HideLoadingScreen();

            // Shown only while the demo login flag is false.
            bettLoginPanelObj.SetActive(!GameDataCtx.CRIsBettLogin);
        });
    }

    void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    void OnLangChanged()
    {
        uiManager.OnLangChanged();
    }

    private void HandleStreamingAssetsAction(System.Action<bool> onFinished)
    {
        // The temp folder is emptied before the streaming-assets handler is added and run.
        Dallatix.Core.GameUtil.DeleteAllFilesInFolder(Dallatix.Core.FrameworkConstant.LocalTempFolderPath);
        StreamingAssetsHandler sah = gameObject.AddComponent<StreamingAssetsHandler>();
        sah.HandleStreamingAssets(onFinished);
    }

    public void OnInteractiveClassroomBtnClick()
	{
        loadingScreen.ShowLoadingScreen();
        SceneManager.LoadScene("InteractiveLessons");
        // LoadScene completes at the next frame, so setting the flag after the call still happens
        // before the new scene starts.
        GameDataCtx.isILNeedToCallApi = true;
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void OnCreativeSpaceBtnClick()
    {
        loadingScreen.ShowLoadingScreen();
        SceneManager.LoadScene("ClassroomSelectLevel");
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void OnCollaborationLessonsBtnClick()
	{
        collabQuestionSelectPanel.gameObject.SetActive(true);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnAssignmentBtnClick()
	{
        cRAssignmentPanelManager.gameObject.SetActive(true);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnBETTLoginBtnClick()
	{
        bettLoginWarnTextObj.SetActive(false);
        // Both fields must match exactly, including case. A mismatch only shows the warning and
        // keeps the entered text.
        if (bettLoginUsernameInputField.text != BETT_LOGIN_USERNAME || bettLoginPasswordInputField.text != BETT_LOGIN_PASSWORD)
            bettLoginWarnTextObj.SetActive(true);
        else
        {
            GameDataCtx.CRIsBettLogin = true;
            bettLoginPanelObj.SetActive(false);
            // The fields are cleared on success so the panel is empty when a logout shows it
            // again.
            bettLoginUsernameInputField.text = string.Empty;
            bettLoginPasswordInputField.text = string.Empty;
        }
    }

    public void OnBETTLogoutBtnClick()
	{
        GameDataCtx.CRIsBettLogin = false;
        bettLoginPanelObj.SetActive(true);
    }
}
