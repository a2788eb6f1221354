/*
 * Drives the main game's screen panels from one scene-wide instance: other code reaches it through
 * the static instance set in Awake and calls its methods to switch panel groups on and off as play
 * moves through its phases. InitUI, StartOverUI and RetryGameUI each hide the option button and
 * every pre-game, in-game and post-game group, and ConfirmGameUI then brings back only the option
 * button. InitText hands a label-to-key table to the language manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class ThunderGoCoreGameUIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it can only be used once this component has woken; a second copy in
    /// the scene would overwrite it.
    /// </summary>
    public static ThunderGoCoreGameUIManager instance;

    [Header("Pre Game UI")] public GameObject preGameUIHolder;
    public GameObject preGameValidate;
    public GameObject preGameErrorPanel;
    public Text preGameErrorTxt;
    public GameObject preGameCharRotateLeftBtn;
    public GameObject preGameCharRotateRightBtn;
    public GameObject preGameObserveConfirmBtn;

    [Header("In Game UI")] public GameObject inGameUIHolder;
    public GameObject inGameCmdUIHolder;
    public GameObject inGameRunBtn;
    public GameObject inGameStopBtn;
    public GameObject inGameRetryBtn;
    public GameObject inGameBlockButtonMask;

    [Header("Post Game UI")] public GameObject postGameUIHolder;

    [Header("Invalid Setup UI")]
    public GameObject invalidSetupDialogueObj;
    public Text invalidSetupTitleText;
    public Text invalidSetupContentText;
    
    [Header("Validating Setup UI")]
    public GameObject validatingSetupPanelObj;
    public Text validatingSetupText;
    
    [Header("General UI")] public GameObject optionBtn;
    public GameObject optionPanel;
    public GameObject fadeInOutMask;
    public GameObject backBtn;

    [Header("Localisation Labels")]
    public Text optionRetryText;
    public Text optionQuitText;
    public Text inGameRunBtnText;
    public Text inGameStopBtnText;
    public Text inGameRetryBtnText;
    public Text commandPanelCommandText;
    public Text commandPanelStartText;

    private void Awake()
    {
        instance = this;
    }

    public void InitUI()
    {
        optionBtn.SetActive(false);
        preGameUIHolder.SetActive(false);
        preGameObserveConfirmBtn.SetActive(false);
        inGameUIHolder.SetActive(false);
        inGameCmdUIHolder.SetActive(false);
        postGameUIHolder.SetActive(false);
    }

    /// <summary>
    /// Performs exactly the same hiding as InitUI, so starting over leaves the screen in the same
    /// state as the first set-up.
    /// </summary>
    public void StartOverUI()
    {
        optionBtn.SetActive(false);
        preGameUIHolder.SetActive(false);
        preGameObserveConfirmBtn.SetActive(false);
        inGameUIHolder.SetActive(false);
        inGameCmdUIHolder.SetActive(false);
        postGameUIHolder.SetActive(false);
    }

    //UI When trigger retry
    public void RetryGameUI()
    {
        optionBtn.SetActive(false);
        preGameUIHolder.SetActive(false);
        preGameObserveConfirmBtn.SetActive(false);
        inGameUIHolder.SetActive(false);
        inGameCmdUIHolder.SetActive(false);
        postGameUIHolder.SetActive(false);
    }

    public void ConfirmGameUI()
    {
        optionBtn.SetActive(true);
    }

    public void SetInvalidSetupDialogueActive(bool isActive)
    {
        invalidSetupDialogueObj.SetActive(isActive);
    }

    public void SetValidatingSetupPanelActive(bool isActive)
    {
        validatingSetupPanelObj.SetActive(isActive);
    }

    /// <summary>
    /// Reads activeSelf, the panel's own flag rather than its state in the hierarchy, so it flips
    /// the panel even while a parent holder is hidden.
    /// </summary>
    public void ToggleOptionPanel()
    {
        if (optionPanel.activeSelf)
        {
            optionPanel.SetActive(false);
        }
        else
        {
            optionPanel.SetActive(true);
        }
    }

    public void InitText()
    {
        // Each Text label is paired with a language key, and the whole table is sent to the
        // language manager in one call, so a new label needs a new pair here.
        Dictionary<Text, string> wordListToShow = new Dictionary<Text, string>()
        {
            {optionRetryText, "ARBOARDGAME_OPTIONPANEL_RETRY"},
            {optionQuitText, "QUIT"},

            {inGameRunBtnText, "RUN"},
            {inGameStopBtnText, "STOP"},
            {inGameRetryBtnText, "ARBOARDGAME_OPTIONPANEL_RETRY"},
            {commandPanelCommandText, "ARBOARDGAME_COMMANDPANEL_TITLE"},
            {commandPanelStartText, "GO"}
        };
        Singleton<LanguageManager>.Instance.SetWord(wordListToShow, null, false);
    }
}
