/*
 * Sets up the shared mission-screen UI. InitUI shows or hides the level, trial-title and
 * get-full-version panels for the given mode, subscribes once to language changes and fills every
 * localized label. OnLangChanged maps each Text to a word key, hands the map to LanguageManager,
 * then refreshes the trial countdown. The countdown and the welcome popup both take a number and a
 * unit word from GetTrialRemainingTimeDisplayStringArray as localization parameters. The remaining
 * public methods let mission panels and the level manager toggle the certificate button, chapter
 * arrows, collaboration panel and background tint.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LearningCenterLevelUIManager : MonoBehaviour
{
    public GameObject levelSelectionPanel;
    public GameObject explorerProgramTitlePanel;
    public GameObject missionPanelPrefab_Single, missionPanelPrefab_Collaboration;
    public GameObject collaborationPanel;
    public GameObject chapterArrows;

    public GameObject fullVersionLearnMorePanel;

    public GameObject hocCertBtnObject;
    public GameObject hocCertBtnObjectLight;
    public GameObject hocCertBtnTextObject;
    public Image hocCertBtnImage;
    public Sprite hocCertBtnSprite_Locked;
    public Sprite hocCertBtnSprite_Unlocked;

    public GameObject InAppReportButton;

    public Image backgroundAuraImg;
    public Color[] backgroundAuraColorsDrawer;


    [Header("Localization")]

    public Text explorerProgramTitleText;
    public Text explorerProgramRemainingTimeText;
    public Text startCollaborationTitleText, startCollaborationDescriptionText;
    public Text fullVersionLearnMoreBtnText;
    public Text hocGetCertBtnText;
    public Text cannotGetHoCCertPanelTitleText;
    public Text cannotGetHoCCertPanelContentText;
    public Text canGetHoCCertPanelTitleText;
    public Text canGetHoCCertPanelContentText;
    public Text canGetHoCCertPanelBtnText;

    [Header("Explorer Program welcome message")]
    public GameObject explorerProgramWelcomeMessageObject;
    public Text explorerProgramWelcomeTitleText;
    public Text explorerProgramWelcomeMessageText;
    public Text explorerProgramWelcomeStartBtnText;
    public Text explorerProgramWelcomeLearnMoreBtnText;
    public Text explorerProgramWelcomeClassMindURLText;


    bool hasAddedLangChangeEvent = false;

    private LCEnum.ProgramType programType;

    /// <summary>
    /// Must run before the screen is used: it stores programType, sets panel visibility for the
    /// mode, wires the language handler and fills the texts. An unknown mode only logs a warning
    /// and leaves the three panels as they were.
    /// </summary>
    public void InitUI(LCEnum.ProgramType programType, bool isShowGetFullVersionPanel, bool isShowInAppReportBtn)
    {
        this.programType = programType;

        switch (programType) {
            case LCEnum.ProgramType.FullVersion:
                levelSelectionPanel.SetActive(true);
                explorerProgramTitlePanel.SetActive(false);
                fullVersionLearnMorePanel.SetActive(isShowGetFullVersionPanel);
                break;

            case LCEnum.ProgramType.Explorer:
                levelSelectionPanel.SetActive(false);
                // The trial title shows only while at most 1095 days remain, the same cutoff
                // SetTrialRemainingTime uses, so the panel is visible exactly when its countdown
                // text gets filled.
                explorerProgramTitlePanel.SetActive(Singleton<AccountManager>.Instance.GetExplorerProgramTrialRemainingDays() <= 1095f);
                fullVersionLearnMorePanel.SetActive(isShowGetFullVersionPanel);
                break;

            case LCEnum.ProgramType.HourOfCode:
                levelSelectionPanel.SetActive(false);
                explorerProgramTitlePanel.SetActive(false);
                fullVersionLearnMorePanel.SetActive(false);
                break;

            default:
                UnityEngine.Debug.LogWarning("program type UI initialization has not been defined. ProgramType : " + programType.ToString());
                break;
        }

		// The flag stops repeated InitUI calls from subscribing OnLangChanged more than once, and
		// OnDestroy checks it before removing the handler from the static event.
		if (!hasAddedLangChangeEvent)
			LanguageManager.onLangChangeEvent += OnLangChanged;
        hasAddedLangChangeEvent = true;

        // Called directly so the labels show the current language now instead of waiting for the
        // next language change.
        OnLangChanged();


        InAppReportButton.SetActive(isShowInAppReportBtn);
    }

    private void OnDestroy()
    {
        if (hasAddedLangChangeEvent)
            LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    /// <summary>
    /// colorIndex must be within backgroundAuraColorsDrawer, or the array access throws.
    /// </summary>
    public void SetBackgroundAuraColor(int colorIndex)
    {
        backgroundAuraImg.color = backgroundAuraColorsDrawer[colorIndex];
    }

    /// <summary>
    /// When isActive is false only the root object is hidden; the light, text and sprite keep their
    /// last state until the button is shown again.
    /// </summary>
    public void SetHOCCertBtnActive(bool isActive, bool canGetCert = false)
    {
        if (isActive)
        {
            hocCertBtnObjectLight.SetActive(canGetCert);
            hocCertBtnTextObject.SetActive(canGetCert);

            if (canGetCert)
                hocCertBtnImage.sprite = hocCertBtnSprite_Unlocked;
            else
                hocCertBtnImage.sprite = hocCertBtnSprite_Locked;
        }

        hocCertBtnObject.SetActive(isActive);
    }

    public void SetChapterPanelComponentsActive(bool isActive) {
        chapterArrows.SetActive(isActive);
    }

    /// <summary>
    /// Non-collaboration requests always get the single-mission prefab, whatever the mode. For
    /// collaboration, FullVersion returns null with no warning, Explorer returns the collaboration
    /// prefab, and any other mode falls out of the switch to the warning and null, so callers must
    /// handle a null template.
    /// </summary>
    public GameObject GetMissionPanelTemplate(LCEnum.ProgramType programType, bool isCollaboration)
    {
        if (isCollaboration)
        {
            switch (programType)
            {
                case LCEnum.ProgramType.FullVersion:
                    return null;

                case LCEnum.ProgramType.Explorer:
                    return missionPanelPrefab_Collaboration;
            }
        }
        else
            return missionPanelPrefab_Single;



        UnityEngine.Debug.LogWarning("Mission panel template has not been defined. ProgramType : " + programType.ToString() + " , isCollaboration : " + isCollaboration.ToString());
        return null;
            
    }

    public void ShowCollaborationPanel()
    {
        collaborationPanel.SetActive(true);
    }

    public void HideCollaborationPanel()
    {
        collaborationPanel.SetActive(false);
    }

    private void OnLangChanged()
    {
        // Dictionary.Add throws on a null or repeated key, so every Text listed here must be
        // assigned and distinct.
        Dictionary<Text, string> normalTextsList = new Dictionary<Text, string>();
        normalTextsList.Add(fullVersionLearnMoreBtnText, "GET_FULL_VERSION");

        // Reads the mode from AccountManager rather than the programType stored by InitUI, and
        // adds the Explorer-only labels only in that mode.
        var selectedProgramType = Singleton<AccountManager>.Instance.LCSelectedProgramType;

        switch (selectedProgramType)
        {
            case LCEnum.ProgramType.Explorer:
                normalTextsList.Add(explorerProgramTitleText, "EXPLORER_PROGRAM");
                normalTextsList.Add(startCollaborationTitleText, "START_COLLABORATION_PANEL_TITLE");
                normalTextsList.Add(startCollaborationDescriptionText, "START_COLLABORATION_PANEL_DESCRIPTION");
                break;
        }

        normalTextsList.Add(hocGetCertBtnText, "HOC_GET_CERT");
        normalTextsList.Add(cannotGetHoCCertPanelTitleText, "HOC_CANNOT_GET_CERT_PANEL_TITLE");
        normalTextsList.Add(cannotGetHoCCertPanelContentText, "HOC_CANNOT_GET_CERT_PANEL_CONTENT");
        normalTextsList.Add(canGetHoCCertPanelTitleText, "HOC_CAN_GET_CERT_PANEL_TITLE");
        normalTextsList.Add(canGetHoCCertPanelContentText, "HOC_CAN_GET_CERT_PANEL_CONTENT");
        normalTextsList.Add(canGetHoCCertPanelBtnText, "OK");


        Singleton<LanguageManager>.instance.SetWord(normalTextsList);

        SetTrialRemainingTime(Singleton<AccountManager>.Instance.GetExplorerProgramTrialRemainingDays());
    }

    public void SetTrialRemainingTime(float remainingDay)
    {
        // Outside Explorer mode, or with more than 1095 days left, it returns and leaves the label
        // as it was.
        if (Singleton<AccountManager>.Instance.LCSelectedProgramType != LCEnum.ProgramType.Explorer)
            return;

        if (remainingDay > 1095) // 1095 days(3 years)
            return;

        string wordId;

        // Any positive remainder, even under an hour, picks the end-time wording. Zero or less
        // picks the expired wording, and its parameter array is null because the formatter returns
        // null there.
        if (remainingDay > 0)
            wordId = "EXPLORER_PROGRAM_END_TIME";
        else
            wordId = "EXPLORER_PROGRAM_EXPIRED";

        LanguageManager langManager = Singleton<LanguageManager>.Instance;

        Dictionary<Text, string> normalTextsList = new Dictionary<Text, string>();
        normalTextsList.Add(explorerProgramRemainingTimeText, wordId);

        Dictionary<Text, string[]> paramTextsList = new Dictionary<Text, string[]>();
        paramTextsList.Add(explorerProgramRemainingTimeText, GetTrialRemainingTimeDisplayStringArray(remainingDay));

        langManager.SetWord(normalTextsList, paramTextsList);
    }

    /// <summary>
    /// The welcome description takes the same number-and-unit parameters as the countdown, so those
    /// parameters are non-null only when remainingDay is positive.
    /// </summary>
    public void ShowExplorerProgramWelcomePopup(float remainingDay)
    {
        LanguageManager langManager = Singleton<LanguageManager>.Instance;

        //Set texts
        Dictionary<Text, string> normalTextsList = new Dictionary<Text, string>();

        normalTextsList.Add(explorerProgramWelcomeTitleText, "EXPLORER_PROGRAM_WELCOME_TITLE");

        if (Singleton<AccountManager>.Instance.IsEdmodoLogin == false)
            normalTextsList.Add(explorerProgramWelcomeMessageText, "EXPLORER_PROGRAM_WELCOME_DESCRIPTION");

        else
            normalTextsList.Add(explorerProgramWelcomeMessageText, "EDMODO_EXPLORER_PROGRAM_WELCOME_DESCRIPTION");

        normalTextsList.Add(explorerProgramWelcomeStartBtnText, "GET_STARTED");
        normalTextsList.Add(explorerProgramWelcomeLearnMoreBtnText, "LEARN_MORE");


        Dictionary<Text, string[]> paramTextsList = new Dictionary<Text, string[]>();
        paramTextsList.Add(explorerProgramWelcomeMessageText, GetTrialRemainingTimeDisplayStringArray(remainingDay));

        langManager.SetWord(normalTextsList, paramTextsList);

        // Assigned directly, so this label does not follow language changes.
        explorerProgramWelcomeClassMindURLText.text = "classroom.example";

        explorerProgramWelcomeMessageObject.SetActive(true);
    }
    public void HideExplorerProgramWelcomeMessagePopup()
    {
        explorerProgramWelcomeMessageObject.SetActive(false);
    }

    /// <summary>
    /// Builds {count, unit} for localized strings. From one day up the count is in whole days: 5.7
    /// gives "5" and the DAY word, with "s" added in English because 5 &gt; 1. Between zero and one
    /// it counts hours: 0.3 days is 7.2 hours, floored to "7". Any other value returns null.
    /// </summary>
    private string[] GetTrialRemainingTimeDisplayStringArray(float remainingDay)
    {
        string timeString;
        string timeTypeString;

        if (remainingDay >= 1)
        {
            timeString = Mathf.FloorToInt(remainingDay).ToString();

            timeTypeString = Singleton<LanguageManager>.Instance.GetWord("DAY");
            if (Singleton<LanguageManager>.Instance.Lang == LanguageManager.LangType.English)
            {
                if (Mathf.FloorToInt(remainingDay) > 1)
                    timeTypeString += "s";
            }
        }
        else if (remainingDay > 0 && remainingDay < 1)
        {
            // Mathf.Max stops short remainders from showing zero: 0.02 days is 0.48 hours, which
            // floors to 0 and is shown as 1. The plural check below uses the unclamped value, so
            // this case stays singular.
            timeString = Mathf.Max(1, Mathf.FloorToInt(remainingDay * 24)).ToString();

            timeTypeString = Singleton<LanguageManager>.Instance.GetWord("HOUR");

            if (Singleton<LanguageManager>.Instance.Lang == LanguageManager.LangType.English)
            {
                if (Mathf.FloorToInt(remainingDay * 24) > 1)
                    timeTypeString += "s";
            }
        }
        else
        {
            return null;
        }

        return new string[] { "" + timeString, timeTypeString };
    }
}
