/*
 * Fills the set-up guide panel for a board mode and step: it sets localised texts, picks the
 * step's picture from that mode's sprite array and shows only the controls belonging to the step.
 * Step 1 shows the next arrow and tips; step 2 shows the back arrow and the Scan Now group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ARBoardGamePrepareBoardPanelUIManager : MonoBehaviour
{
    [Header("Game 1 - Space Walk")]
    public Sprite[] instructionSpriteArr_Game1;

    [Header("Game 3 - Thunder Go")]
    public Sprite[] instructionSpriteArr_Game3;

    [Header("Common Instruction UI")]
    public Text instructionTitleText;
    public Image instructionImage;
    public Text instructionStepText1;
    public Text instructionStepText2;
    public Text instructionTipsText;
    public Text scanNowBtnText;
    public Text instructionBottomMessageUpperText;
    public Text instructionBottomMessageLowerText;
    public Text instructionHelpButtonBubbleText;
    public GameObject instructionTipsObj;
    public GameObject scanNowBtnGroupObj;
    public GameObject leftArrowBtnObj;
    public GameObject rightArrowBtnObj;

    public void SetInstructionUIByState(ARBoardVariable.BoardMode boardMode, int instructionState)
    {
        IniTextByInstructionState(boardMode, instructionState);

        // Sprites are read at step minus one, so each array needs at least two entries; a mode
        // other than these two keeps whatever picture was shown before.
        if (boardMode == ARBoardVariable.BoardMode.SpaceWalk)
        { instructionImage.sprite = instructionSpriteArr_Game1[instructionState - 1]; }
        else if (boardMode == ARBoardVariable.BoardMode.ThunderGo)
        { instructionImage.sprite = instructionSpriteArr_Game3[instructionState - 1]; }

        // Each control belongs to exactly one step, so only steps 1 and 2 give a full layout; any
        // other step value hides all four.
        rightArrowBtnObj.SetActive(instructionState == 1);
        instructionTipsObj.SetActive(instructionState == 1);
        leftArrowBtnObj.SetActive(instructionState == 2);
        scanNowBtnGroupObj.SetActive(instructionState == 2);
    }

    /// <summary>
    /// Both modes use the same keys and only the step picks the set: step 1 sets the tips text,
    /// while step 2 sets the Scan Now label in its place.
    /// </summary>
    private void IniTextByInstructionState(ARBoardVariable.BoardMode boardMode, int instructionState)
    {
        Dictionary<Text, string> wordListToShow;

        if (boardMode == ARBoardVariable.BoardMode.SpaceWalk)
        {
            if (instructionState == 1)
            {
                wordListToShow = new Dictionary<Text, string>()
                {
                    {instructionTitleText, "THUNDERGO_SETUP_TITLE_1"},
                    {instructionStepText1, "THUNDERGO_SETUP_INSTRUCTUON_1_1"},
                    {instructionStepText2, "THUNDERGO_SETUP_INSTRUCTUON_1_2"},
                    {instructionTipsText, "THUNDERGO_SETUP_TIPS_1"}
                };
                Singleton<LanguageManager>.Instance.SetWord(wordListToShow, null, false);
            }
            else if (instructionState == 2)
            {
                wordListToShow = new Dictionary<Text, string>()
                {
                    {instructionTitleText, "THUNDERGO_SETUP_TITLE_2"},
                    {instructionStepText1, "THUNDERGO_SETUP_INSTRUCTUON_2_1"},
                    {instructionStepText2, "THUNDERGO_SETUP_INSTRUCTUON_2_2"},
                    {scanNowBtnText, "THUNDERGO_SCAN_NOW_BUTTON"}
                };
                Singleton<LanguageManager>.Instance.SetWord(wordListToShow, null, false);
            }
        }
        else if (boardMode == ARBoardVariable.BoardMode.ThunderGo)
        {
            if (instructionState == 1)
            {
                wordListToShow = new Dictionary<Text, string>()
                {
                    {instructionTitleText, "THUNDERGO_SETUP_TITLE_1"},
                    {instructionStepText1, "THUNDERGO_SETUP_INSTRUCTUON_1_1"},
                    {instructionStepText2, "THUNDERGO_SETUP_INSTRUCTUON_1_2"},
                    {instructionTipsText, "THUNDERGO_SETUP_TIPS_1"}
                };
                Singleton<LanguageManager>.Instance.SetWord(wordListToShow, null, false);
            }
            else if (instructionState == 2)
            {
                wordListToShow = new Dictionary<Text, string>()
                {
                    {instructionTitleText, "THUNDERGO_SETUP_TITLE_2"},
                    {instructionStepText1, "THUNDERGO_SETUP_INSTRUCTUON_2_1"},
                    {instructionStepText2, "THUNDERGO_SETUP_INSTRUCTUON_2_2"},
                    {scanNowBtnText, "THUNDERGO_SCAN_NOW_BUTTON"}
                };
                Singleton<LanguageManager>.Instance.SetWord(wordListToShow, null, false);
            }
        }

        // The bottom help texts are set on every call whatever the mode or step, and for any other
        // mode they are the only texts set.
        wordListToShow = new Dictionary<Text, string>()
                {
                    {instructionBottomMessageUpperText, "ARBOARDGAME_INSTRUCTION_UNABLE_DETECT_UPPER"},
                    {instructionBottomMessageLowerText, "ARBOARDGAME_INSTRUCTION_UNABLE_DETECT_LOWER"},
                    {instructionHelpButtonBubbleText, "ARBOARDGAME_INSTRUCTION_HELP_BUTTON_BUBBLE"}
                };
        Singleton<LanguageManager>.Instance.SetWord(wordListToShow, null, false);
    }
}
