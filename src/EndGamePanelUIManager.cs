/*
 * Drives the end-of-mission panel. IniText fills the fixed labels through LanguageManager and
 * caches the translated templates. One of the Show…EndGamePanelUI methods then sets the comment
 * lines, ticks, prize icon and step and command counts, and turns the background on. The counts
 * are read from SpaceWalkCoreGameManager at the moment each Set…Text runs, so those calls belong
 * after the run has ended. ShowDialogBox is a separate path that raises a dialog over a black mask
 * when the character cannot go on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndGamePanelUIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. If more than one panel exists, the last one to wake is the one other code
    /// reaches.
    /// </summary>
    public static EndGamePanelUIManager instance;
    public GameObject backBtn;

    public Text boldTxt;
    public Text panelTxt;
    public GameObject star;

    public Text footstepNoTxt;
    public Text commandNoTxt;

    public GameObject homeBtn;
    public Text homeBtnTxt;
    public Text startOverBtnTxt;
    public Text viewSolutionBtnTxt;
    public GameObject spaceWalkBackground;
    public GameObject blackBackGroundMask;

    public Text missionCompletedTxt;
    public GameObject prizeIcon;
    public Text commentTxt;
    public Text smallCommentTxt;
    public GameObject footstepTick;
    public GameObject commandTick;
    public GameObject viewSolutionBtn;
    public Text usedFootstepTxt;
    public Text suggestedFootstepTxt;
    public Text usedCommandTxt;
    public Text suggestedCommandTxt;

    [Header("DialogBox")]
    public GameObject dialogBox;
    public Text dialogTxt;

    /// <summary>
    /// Translated templates cached by IniText. They stay null until it runs, so IniText must come
    /// before any Show or Set call that reads them. The used-count templates are format strings
    /// whose {0} receives the coloured number.
    /// </summary>
    private string tryAgainString;
    private string missionCompletedString;
    private string youCanDoBetterString;
    private string bestSolutionString;
    private string notBestSolutionString;
    private string congratulationString;
    private string usedFootstepString;
    private string suggestedFootsetpString;
    private string usedCommandString;
    private string suggestedCommandString;
    private string dialogCharStuckString;
    private string dialogCharTrappedString;
    private string dialogCharConfusedString;

    private void Awake()
    {
        instance = this;
    }

    public void IniUI()
    {
        HideBackground();
    }

    public void StartOverUI()
    {
        HideBackground();
    }

    public void IniText()
    {
        // Each Text is a dictionary key, so two of these fields pointing at the same Text object
        // would make Add throw.
        Dictionary<Text, string> words = new Dictionary<Text, string>();

        words.Add(missionCompletedTxt, "ARBOARDGAME_ENDGAMEPANEL_MISSION_COMPLETED");
        words.Add(commentTxt, "ARBOARDGAME_ENDGAMEPANEL_CAN_DO_BETTER");
        words.Add(smallCommentTxt, "ARBOARDGAME_ENDGAMEPANEL_NOT_BEST_SOLUTION");

        words.Add(usedFootstepTxt, "ARBOARDGAME_ENDGAMEPANEL_USED_STEPS");
        words.Add(usedCommandTxt, "ARBOARDGAME_ENDGAMEPANEL_USED_COMMANDS");

        words.Add(dialogTxt, "ARBOARDGAME_ENDGAMEPANEL_CHARACTER_STUCK");

        LanguageManager.instance.SetWord(words);

        // The same keys are read back as plain strings so the Show methods can swap texts later
        // without going through SetWord again.
        missionCompletedString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_MISSION_COMPLETED"); 
        tryAgainString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_TRY_AGAIN");
        youCanDoBetterString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_CAN_DO_BETTER");
        bestSolutionString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_BEST_SOLUTION");
        notBestSolutionString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_NOT_BEST_SOLUTION");
        congratulationString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_CONGRATULATION");
        usedFootstepString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_USED_STEPS");
        usedCommandString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_USED_COMMANDS");

        dialogCharStuckString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_CHARACTER_STUCK");
        dialogCharTrappedString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_CHARACTER_TRAPPED");
        dialogCharConfusedString = LanguageManager.instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_CHARACTER_CONFUSED");
    }

    public void ShowBackground()
    {
        spaceWalkBackground.SetActive(true);
    }

    public void HideBackground()
    {
        spaceWalkBackground.SetActive(false);
    }

    private void ShowViewSolutionBtn()
    {
        viewSolutionBtn.SetActive(true);
    }
    private void HideViewSolutionBtn()
    {
        viewSolutionBtn.SetActive(false);
    }

    public void ShowFootstepTick()
    {
        footstepTick.SetActive(true);
    }
    public void HideFootstepTick()
    {
        footstepTick.SetActive(false);
    }

    public void ShowCommandTick()
    {
        commandTick.SetActive(true);
    }
    public void HideCommandTick()
    {
        commandTick.SetActive(false);
    }

    private void ShowPrizeIcon()
    {
        prizeIcon.SetActive(true);
    }

    private void HidePrizeIcon()
    {
        prizeIcon.SetActive(false);
    }

    public void SetUsedFootstepText()
    {
        // Writes the count without a colour tag.
        usedFootstepTxt.text = string.Format(usedFootstepString, SpaceWalkCoreGameManager.instance.GetTotalFootstepNum());
    }
    /// <summary>
    /// Wraps the count in a Unity rich-text colour tag before formatting. Example: template "Steps:
    /// {0}", colour "green" and 7 footsteps give "Steps: &lt;color=green&gt;7&lt;/color&gt;".
    /// </summary>
    public void SetUsedFootstepText(string color)
    {
        string footstepNumString = "<color=" + color + ">" + SpaceWalkCoreGameManager.instance.GetTotalFootstepNum().ToString() + "</color>";
        usedFootstepTxt.text = string.Format(usedFootstepString, footstepNumString);
    }

    public void SetSuggestedFootstepText()
    {
        suggestedFootstepTxt.text = string.Format(suggestedFootsetpString, SpaceWalkCoreGameManager.instance.GetSuggestedFootstepNum());
    }

    public void SetUsedCommandText()
    {
        usedCommandTxt.text = string.Format(usedCommandString, SpaceWalkCoreGameManager.instance.GetTotalCommandNum());
    }
    public void SetUsedCommandText(string color)
    {
        string commandNumString = "<color=" + color + ">" + SpaceWalkCoreGameManager.instance.GetTotalCommandNum().ToString() + "</color>";
        usedCommandTxt.text = string.Format(usedCommandString, commandNumString);
    }

    public void SetSuggestedCommandText()
    {
        suggestedCommandTxt.text = string.Format(suggestedCommandString, SpaceWalkCoreGameManager.instance.GetSuggestedCommandNum());
    }

    /// <summary>
    /// Sets the prize icon, both ticks and all four count lines, hides the view-solution button,
    /// and calls ShowBackground last, after every text is filled.
    /// </summary>
    public void ShowBestSolutionEndGamePanelUI()
    {
        ShowPrizeIcon();

        commentTxt.text = bestSolutionString;

        smallCommentTxt.text = congratulationString;


        ShowFootstepTick();
        ShowCommandTick();

        HideViewSolutionBtn();
        SetUsedFootstepText();
        SetUsedCommandText();
        SetSuggestedFootstepText();
        SetSuggestedCommandText();

        ShowBackground();
    }

    /// <summary>
    /// Only the suggested counts are refreshed here. The ticks and used-count lines are left
    /// untouched, so whatever an earlier call set stays on screen.
    /// </summary>
    public void ShowNotBestSolutionEndGamePanelUI()
    {
        HidePrizeIcon();

        commentTxt.text = youCanDoBetterString;

        smallCommentTxt.text = notBestSolutionString;

        ShowViewSolutionBtn();
        SetSuggestedFootstepText();
        SetSuggestedCommandText();
        ShowBackground();
    }

    /// <summary>
    /// isTrapped only matters in ThunderGo. In SpaceWalk the confused message is always used. For
    /// any other mode the box and mask still appear, with dialogTxt left at its last text.
    /// </summary>
    public void ShowDialogBox(ARBoardVariable.BoardMode boardMode, bool isTrapped = false)
    {
        dialogBox.SetActive(true);
        blackBackGroundMask.SetActive(true);
        if (boardMode == ARBoardVariable.BoardMode.SpaceWalk)
        {
            dialogTxt.text = dialogCharConfusedString;
        }
        else if (boardMode == ARBoardVariable.BoardMode.ThunderGo)
        {
            if (isTrapped)
            {
                dialogTxt.text = dialogCharTrappedString;
            }
            else
            {
                dialogTxt.text = dialogCharStuckString;
            }
        }
    }
}
