/*
 * Fills in and shows the end-of-puzzle results panel, then routes its buttons to callbacks
 * supplied by the caller. InitAndShowResultPanel must run first: it stores the counts and the
 * three actions, registers each label with a localisation key and optional parameters, and passes
 * both dictionaries to the language manager in a single SetWord call. The view-solution button
 * swaps in a second panel whose text is built from the stored best command count. Closing that
 * panel returns here, while its view button hides everything and runs the view action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dallatix.Core;

public class CSResultPanelManager : MonoBehaviour
{
    /// <summary>
    /// Passed as the first parameter of the crystal and command labels; the best-solution code
    /// marks a value that meets the target.
    /// </summary>
    private const string TEXT_COLOR_CODE_BEST_SOLUTION = "FED90C";
    private const string TEXT_COLOR_CODE_NOT_BEST_SOLUTION = "FF848D";

    bool isBestSolution;
    ARBoardVariable.BoardMode boardMode;

    int totalCrystalCnt;
    int bestCmdsCnt;

    System.Action onHomeBtnClickAction;
    System.Action onReplayBtnClickAction;
    System.Action onViewBtnClickAction;

    public CSResultPanelViewPresenter viewPresenter;

    /// <summary>
    /// Both dictionaries live as long as the panel, so labels registered in one showing carry into
    /// the next.
    /// </summary>
    Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
    Dictionary<Text, string[]> labelToParamsDict = new Dictionary<Text, string[]>();

    /// <summary>
    /// Overwrites instead of calling Add alone, which would throw on a second showing because the
    /// same Text objects are registered each time. A null parameter array leaves any earlier
    /// parameters for that label in place.
    /// </summary>
    void AddOrUpdateLabelToKeyDict(Text text, string keyStr, string[] paramStrArr = null)
    {
        if (labelToKeyDict.ContainsKey(text))
        {
            labelToKeyDict[text] = keyStr;
        }
        else
        {
            labelToKeyDict.Add(text, keyStr);
        }

        if (paramStrArr != null)
        {
            if (labelToParamsDict.ContainsKey(text))
            {
                labelToParamsDict[text] = paramStrArr;
            }
            else
            {
                labelToParamsDict.Add(text, paramStrArr);
            }
        }
    }

    public void InitAndShowResultPanel(bool isBestSolution, int collectedCrystalCnt, int usedCmdsCnt, int totalCrystalCnt, int bestCmdsCnt, int usedTime, System.Action onHomeBtnClickAction, System.Action onReplayBtnClickAction, System.Action onViewBtnClickAction)
    {
        this.isBestSolution = isBestSolution;
        this.totalCrystalCnt = totalCrystalCnt;
        this.bestCmdsCnt = bestCmdsCnt;
        this.onHomeBtnClickAction = onHomeBtnClickAction;
        this.onReplayBtnClickAction = onReplayBtnClickAction;
        this.onViewBtnClickAction = onViewBtnClickAction;

        // Clears the texts that are animated in later so values from an earlier showing do not
        // flash, and sets their fonts for the current language.
        viewPresenter.HideAllAnimNoticeObject();
        viewPresenter.solutionTypeText.text = string.Empty;
        viewPresenter.solutionTypeDescriptionText.text = string.Empty;
        viewPresenter.solutionTypeText.font = Singleton<LanguageManager>.Instance.GetFont();
        viewPresenter.solutionTypeDescriptionText.font = Singleton<LanguageManager>.Instance.GetFont();

        viewPresenter.SetGeneralViewByIsBestSolution(isBestSolution);
        viewPresenter.SetUsedTimeByIsBestSolution(isBestSolution, usedTime);
        viewPresenter.SetBottomBtnGroup(isBestSolution);

        AddOrUpdateLabelToKeyDict(viewPresenter.missionCompletedTitleText, "MISSION_COMPLETED");
        AddOrUpdateLabelToKeyDict(viewPresenter.viewSolutionBtnText, "ARBOARDGAME_VIEW_SOLUTION");
        AddOrUpdateLabelToKeyDict(viewPresenter.timeUsedTxt, "CS_TIME_USED");



        string solutionReason = string.Empty;
        // Best solution highlights both values. Otherwise each is checked on its own: 5 of 5
        // crystals with 8 commands against a best of 6 highlights the crystal count and marks the
        // command count with the other code.
        if (isBestSolution)
        {
            solutionReason = Singleton<LanguageManager>.Instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_CONGRATULATION");
            // Singular wording is used only for exactly 1, so 0 crystals reads as plural.
            AddOrUpdateLabelToKeyDict(viewPresenter.collectedCrystalCountText, "CS_COLLECTED_CRYSTAL",
                new string[] { TEXT_COLOR_CODE_BEST_SOLUTION, string.Empty + collectedCrystalCnt, collectedCrystalCnt != 1 ? Singleton<LanguageManager>.Instance.GetWord("CRYSTAL_PLURAL") : Singleton<LanguageManager>.Instance.GetWord("CRYSTAL_SINGULAR") });
            AddOrUpdateLabelToKeyDict(viewPresenter.commandCountText, "CS_USED_COMMAND",
                new string[] { TEXT_COLOR_CODE_BEST_SOLUTION, string.Empty + usedCmdsCnt, usedCmdsCnt != 1 ? Singleton<LanguageManager>.Instance.GetWord("COMMAND_PLURAL") : Singleton<LanguageManager>.Instance.GetWord("COMMAND_SINGULAR") });
        }
        else
        {
            // The reason text quotes the best command count, chosen singular or plural the same
            // way.
            solutionReason = Singleton<LanguageManager>.Instance.GetWord("CS_NOT_BEST_SOLUTION",
                new string[] { string.Empty + bestCmdsCnt, bestCmdsCnt != 1 ? Singleton<LanguageManager>.Instance.GetWord("COMMAND_PLURAL") : Singleton<LanguageManager>.Instance.GetWord("COMMAND_SINGULAR") });
            AddOrUpdateLabelToKeyDict(viewPresenter.collectedCrystalCountText, "CS_COLLECTED_CRYSTAL",
                new string[] { collectedCrystalCnt != totalCrystalCnt ? TEXT_COLOR_CODE_NOT_BEST_SOLUTION : TEXT_COLOR_CODE_BEST_SOLUTION, string.Empty + collectedCrystalCnt, collectedCrystalCnt != 1 ? Singleton<LanguageManager>.Instance.GetWord("CRYSTAL_PLURAL") : Singleton<LanguageManager>.Instance.GetWord("CRYSTAL_SINGULAR") });
            AddOrUpdateLabelToKeyDict(viewPresenter.commandCountText, "CS_USED_COMMAND",
                new string[] { usedCmdsCnt != bestCmdsCnt ? TEXT_COLOR_CODE_NOT_BEST_SOLUTION : TEXT_COLOR_CODE_BEST_SOLUTION, string.Empty + usedCmdsCnt, usedCmdsCnt != 1 ? Singleton<LanguageManager>.Instance.GetWord("COMMAND_PLURAL") : Singleton<LanguageManager>.Instance.GetWord("COMMAND_SINGULAR") });
        }
        // The question id is written directly and is not localised.
        viewPresenter.uniqueIdText.text = "# " + GameDataCtx.SelectedCreativeSpaceQuestionUniqueId;
        // A single call resolves every registered label, including ones registered in earlier
        // showings.
        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, labelToParamsDict);

        viewPresenter.blackBackgroundMaskObj.SetActive(true);
        // The panel must be active before StartCoroutine, since Unity cannot start a coroutine on
        // an inactive object.
        gameObject.SetActive(true);
        
        StartCoroutine(viewPresenter.SetShowAnimatedTextFlow(isBestSolution, solutionReason));

    }

    public void OnViewSolutionBtnClick()
    {
        // Change panel UI - hide result panel UI and show solution panel UI
        var viewSolutionLabelToKeyDict = new Dictionary<Text, string>()
        { { viewPresenter.viewSolutionTitleText, "ARBOARDGAME_VIEW_SOLUTION" },
            { viewPresenter.viewSolutionDescriptionText, "CS_VIEW_SOLN_DESC" },
            { viewPresenter.viewBtnText, "ARBOARDGAME_VIEW_SOLUTION_BUTTON" }
        };

        // Uses bestCmdsCnt stored by InitAndShowResultPanel. The black mask stays on because the
        // solution panel takes this panel's place.
        string word = Singleton<LanguageManager>.Instance.GetWord(bestCmdsCnt != 1 ? "COMMAND_PLURAL" : "COMMAND_SINGULAR");
        string[] commonStrArr = new string[] { string.Empty + bestCmdsCnt, word };

        Singleton<LanguageManager>.Instance.SetWord(viewSolutionLabelToKeyDict,
                new Dictionary<Text, string[]>() { { viewPresenter.viewSolutionDescriptionText, commonStrArr } });

        gameObject.SetActive(false);
        viewPresenter.viewSolutionObj.SetActive(true);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
    public void OnHomeBtnClick()
    {
        // Hides the panel and mask before invoking the caller's action; a null action is skipped.
        gameObject.SetActive(false);
        viewPresenter.blackBackgroundMaskObj.SetActive(false);
        if (onHomeBtnClickAction != null)
        {
            onHomeBtnClickAction();
        }
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnReplayBtnClick()
    {
        gameObject.SetActive(false);
        viewPresenter.blackBackgroundMaskObj.SetActive(false);
        if (onReplayBtnClickAction != null)
        {
            onReplayBtnClickAction();
        }
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnViewSolutionCloseBtnClick()
    {
        viewPresenter.viewSolutionObj.SetActive(false);
        // Returns to the result panel without rebuilding it, so its texts stay as they were.
        gameObject.SetActive(true);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
    public void OnViewSolutionViewBtnClick()
    {
        viewPresenter.viewSolutionObj.SetActive(false);
        gameObject.SetActive(false);
        // Closes both panels and the mask before running the view action.
        viewPresenter.blackBackgroundMaskObj.SetActive(false);
        if (onViewBtnClickAction != null)
        {
            onViewBtnClickAction();
        }
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
}
