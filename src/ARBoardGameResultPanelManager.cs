/*
 * Fills and shows the end-of-round results panel, then routes the panel's buttons to callbacks
 * supplied by the caller. A mode-specific public entry point forwards to InitAndShowResultPanel.
 * That method stores the mode, best counts and callbacks in fields, resets and lays out the view
 * through the presenter, registers translation keys with colour and count parameters, and starts
 * the presenter's typing animation. The button handlers read those stored fields later, so an
 * entry point must run before any button is pressed. Every handler that leaves the panel hides
 * both the panel and the shared black mask before it calls its callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ARBoardGameResultPanelManager : MonoBehaviour
{
    /// <summary>
    /// Maps each playable mode to the language key of its title. Indexing with a mode not listed
    /// here, such as Scan, would throw, which is why the title is looked up only outside Scan mode.
    /// </summary>
    private static readonly Dictionary<ARBoardVariable.BoardMode, string> BOARD_MODE_TO_NAME_STR_KEY_DICT = new Dictionary<ARBoardVariable.BoardMode, string> {
        { ARBoardVariable.BoardMode.SpaceWalk, "SPACEWALK" },
        { ARBoardVariable.BoardMode.SpeedMatch, "SPEEDMATCH" },
        { ARBoardVariable.BoardMode.ThunderGo, "THUNDERGO" }
    };

    /// <summary>
    /// Passed as the first format parameter of a used-count label when that count equals the best
    /// count; the other code is passed when it differs.
    /// </summary>
    private const string TEXT_COLOR_CODE_BEST_SOLUTION = "FED90C";
    private const string TEXT_COLOR_CODE_NOT_BEST_SOLUTION = "FF848D";

    //Per Game dependent Object
    private bool isBestSolution = false;
    /// <summary>
    /// Kept from the last InitAndShowResultPanel call so OnViewSolutionBtnClick can pick the
    /// description key and its parameters.
    /// </summary>
    private ARBoardVariable.BoardMode boardMode;
    private int bestStepsCnt;
    private int bestCmdsCnt;

    //Button Action
    private Action onHomeBtnClickAction;
    private Action onScanBtnClickAction;
    private Action onReplayBtnClickAction;
    private Action onViewBtnClickAction;

    //For Language Pack
    private Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
    private Dictionary<Text, string[]> labelToParamsDict = new Dictionary<Text, string[]>();

    public ARBoardGameResultPanelViewPresenter viewPresenter;

    /// <summary>
    /// Overwrites an existing entry instead of calling Add, so showing the panel again with the
    /// same labels does not throw on a duplicate key. A null parameter array leaves any earlier
    /// parameters for that label in place.
    /// </summary>
    private void AddOrUpdateLabelToKeyDict(Text text, string keyStr, string[] paramStrArr = null)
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

    #region Public API

    /// <summary>
    /// Order matters here. Fields are stored first, then the view is reset and laid out and the
    /// labels are translated. Only after that is the panel activated and the typing coroutine
    /// started on this component, since Unity cannot start a coroutine on an inactive object.
    /// </summary>
    private void InitAndShowResultPanel(
        ARBoardVariable.BoardMode boardMode,
        bool isBestSolution,
        int usedStepsCnt,
        int usedCmdsCnt,
        int bestStepsCnt,
        int bestCmdsCnt,
        Action onHomeBtnClickAction,
        Action onReplayBtnClickAction,
        Action onScanBtnClickAction,
        Action onViewBtnClickAction
        )
    {
        this.boardMode = boardMode;
        this.isBestSolution = isBestSolution;
        this.bestStepsCnt = bestStepsCnt;
        this.bestCmdsCnt = bestCmdsCnt;
        this.onHomeBtnClickAction = onHomeBtnClickAction;
        this.onReplayBtnClickAction = onReplayBtnClickAction;
        this.onScanBtnClickAction = onScanBtnClickAction;
        this.onViewBtnClickAction = onViewBtnClickAction;

        //Reset
        viewPresenter.HideAllAnimNoticeObject();
        // Cleared here because the typing animation later fills these two labels starting from
        // empty.
        viewPresenter.solutionTypeText.text = string.Empty;
        viewPresenter.solutionTypeDescriptionText.text = string.Empty;
        viewPresenter.solutionTypeText.font = Singleton<LanguageManager>.Instance.GetFont();
        viewPresenter.solutionTypeDescriptionText.font = Singleton<LanguageManager>.Instance.GetFont();
        viewPresenter.SetGeneralViewByIsBestSolution(isBestSolution);
        viewPresenter.SetTextLabelVisibilityByBoardMode(boardMode);
        viewPresenter.SetBottomBtnGroup(isBestSolution, boardMode);

        //Keys to be translated
        AddOrUpdateLabelToKeyDict(viewPresenter.missionCompletedTitleText, "MISSION_COMPLETED");
        AddOrUpdateLabelToKeyDict(viewPresenter.viewSolutionBtnText, "ARBOARDGAME_VIEW_SOLUTION");
        if (boardMode != ARBoardVariable.BoardMode.Scan)
        {
            AddOrUpdateLabelToKeyDict(viewPresenter.gameNameText, BOARD_MODE_TO_NAME_STR_KEY_DICT[boardMode]);
        }

        // Despite its name this holds already-translated text, which becomes the description typed
        // under the solution type. It stays empty when the run is not best and the mode is neither
        // SpaceWalk nor ThunderGo.
        string solutionTextKey = string.Empty;
        if (isBestSolution)
        {
            solutionTextKey = Singleton<LanguageManager>.Instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_CONGRATULATION");
            // Parameters are the colour code and then the count as text; a best run with 6 steps
            // gives { TEXT_COLOR_CODE_BEST_SOLUTION, "6" }.
            AddOrUpdateLabelToKeyDict(viewPresenter.stepCountText, "ARBOARDGAME_ENDGAMEPANEL_USED_STEPS", new string[] { TEXT_COLOR_CODE_BEST_SOLUTION, string.Empty + usedStepsCnt });
            AddOrUpdateLabelToKeyDict(viewPresenter.commandCountText, "ARBOARDGAME_ENDGAMEPANEL_USED_COMMANDS", new string[] { TEXT_COLOR_CODE_BEST_SOLUTION, string.Empty + usedCmdsCnt });
        }
        else if (boardMode == ARBoardVariable.BoardMode.SpaceWalk)
        {
            solutionTextKey = Singleton<LanguageManager>.Instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_GAME1_NOT_BEST_SOLUTION",
                new string[] { string.Empty + bestStepsCnt, string.Empty + bestCmdsCnt });
            // Each count is coloured on its own. With 7 steps against a best of 7 and 5 commands
            // against a best of 4, steps get the best colour code and commands the other one, and
            // the description is formatted with "7" and "4".
            AddOrUpdateLabelToKeyDict(viewPresenter.stepCountText, "ARBOARDGAME_ENDGAMEPANEL_USED_STEPS",
                new string[] { usedStepsCnt == bestStepsCnt ? TEXT_COLOR_CODE_BEST_SOLUTION : TEXT_COLOR_CODE_NOT_BEST_SOLUTION, string.Empty + usedStepsCnt });
            AddOrUpdateLabelToKeyDict(viewPresenter.commandCountText, "ARBOARDGAME_ENDGAMEPANEL_USED_COMMANDS",
                new string[] { usedCmdsCnt == bestCmdsCnt ? TEXT_COLOR_CODE_BEST_SOLUTION : TEXT_COLOR_CODE_NOT_BEST_SOLUTION, string.Empty + usedCmdsCnt });
        }
        else if (boardMode == ARBoardVariable.BoardMode.ThunderGo)
        {
            // ThunderGo has no step count, so only the command label is registered and the
            // description takes the best command count alone.
            solutionTextKey = Singleton<LanguageManager>.Instance.GetWord("ARBOARDGAME_ENDGAMEPANEL_GAME3_NOT_BEST_SOLUTION", new string[] { string.Empty + bestCmdsCnt });
            AddOrUpdateLabelToKeyDict(viewPresenter.commandCountText, "ARBOARDGAME_ENDGAMEPANEL_USED_COMMANDS",
                new string[] { usedCmdsCnt == bestCmdsCnt ? TEXT_COLOR_CODE_BEST_SOLUTION : TEXT_COLOR_CODE_NOT_BEST_SOLUTION, string.Empty + usedCmdsCnt });
        }

        //Display
        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, labelToParamsDict);
        viewPresenter.blackBackgroundMaskObj.SetActive(true);
        gameObject.SetActive(true);

        StartCoroutine(viewPresenter.SetShowAnimatedTextFlow(isBestSolution, solutionTextKey));
    }

    public void InitAndShowResultPanal_Game1(
        bool isBestSolution,
        int usedStepsCnt,
        int usedCmdCnt,
        int bestStepsCnt,
        int bestCmdCnt,
        Action onHomeBtnClickAction,
        Action onReplayBtnClickAction,
        Action onScanBtnClickAction,
        Action onViewBtnClickAction
        )
    {
        InitAndShowResultPanel(ARBoardVariable.BoardMode.SpaceWalk, isBestSolution, usedStepsCnt, usedCmdCnt, bestStepsCnt, bestCmdCnt,
            onHomeBtnClickAction, onReplayBtnClickAction, onScanBtnClickAction, onViewBtnClickAction);
    }

    public void InitAndShowResultPanal_Game3(
        bool isBestSolution,
        int usedCmdCnt,
        int bestCmdCnt,
        Action onHomeBtnClickAction,
        Action onReplayBtnClickAction,
        Action onScanBtnClickAction,
        Action onViewBtnClickAction
        )
    {
        // Step counts are passed as 0; the step label stays hidden because
        // SetTextLabelVisibilityByBoardMode shows it only for SpaceWalk.
        InitAndShowResultPanel(ARBoardVariable.BoardMode.ThunderGo, isBestSolution, 0, usedCmdCnt, 0, bestCmdCnt,
            onHomeBtnClickAction, onReplayBtnClickAction, onScanBtnClickAction, onViewBtnClickAction);
    }

    #endregion

    #region Button Delegate

    /// <summary>
    /// Fills the solution dialog using the mode stored when the panel was shown. ThunderGo gets its
    /// own description with one parameter, the best command count. Every other mode gets the GAME1
    /// description with best steps, then best commands. The results panel is hidden, but the black
    /// mask stays on behind the dialog.
    /// </summary>
    public void OnViewSolutionBtnClick()
    {
        Dictionary<Text, string> viewSolutionTextToStringKeyDict = new Dictionary<Text, string> {
            { viewPresenter.viewSolutionTitleText, "ARBOARDGAME_VIEW_SOLUTION" },
            { viewPresenter.viewSolutionDescriptionText, boardMode != ARBoardVariable.BoardMode.ThunderGo ? "ARBOARDGAME_VIEW_SOLUTION_DESC_GAME1" : "ARBOARDGAME_VIEW_SOLUTION_DESC_GAME3" },
            { viewPresenter.viewBtnText, "ARBOARDGAME_VIEW_SOLUTION_BUTTON" }
        };

        string[] descParams;
        if (boardMode == ARBoardVariable.BoardMode.ThunderGo)
        {
            descParams = new string[] { string.Empty + bestCmdsCnt };
        }
        else
        {
            descParams = new string[] { string.Empty + bestStepsCnt, string.Empty + bestCmdsCnt };
        }

        Singleton<LanguageManager>.Instance.SetWord(viewSolutionTextToStringKeyDict, new Dictionary<Text, string[]> {
            { viewPresenter.viewSolutionDescriptionText, descParams }
        });

        gameObject.SetActive(false);
        viewPresenter.viewSolutionObj.SetActive(true);
    }

    public void OnHomeBtnClick()
    {
        gameObject.SetActive(false);
        viewPresenter.blackBackgroundMaskObj.SetActive(false);

        // Callbacks may be null; the panel and mask still close without one.
        if (onHomeBtnClickAction != null)
        {
            onHomeBtnClickAction();
        }
    }

    public void OnReplayBtnClick()
    {
        gameObject.SetActive(false);
        viewPresenter.blackBackgroundMaskObj.SetActive(false);

        if (onReplayBtnClickAction != null)
        {
            onReplayBtnClickAction();
        }
    }

    public void OnScanBtnClick()
    {
        gameObject.SetActive(false);
        viewPresenter.blackBackgroundMaskObj.SetActive(false);

        if (onScanBtnClickAction != null)
        {
            onScanBtnClickAction();
        }
    }

    /// <summary>
    /// Returns from the dialog to the results panel; the mask was left on, so only the two objects
    /// swap.
    /// </summary>
    public void OnViewSolutionCloseBtnClick()
    {
        viewPresenter.viewSolutionObj.SetActive(false);
        gameObject.SetActive(true);

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_ViewSolution_Back");
    }

    /// <summary>
    /// Closes the dialog, the panel and the mask, then runs the view callback stored by the entry
    /// point.
    /// </summary>
    public void OnViewSolutionViewBtnClick()
    {
        viewPresenter.viewSolutionObj.SetActive(false);
        gameObject.SetActive(false);
        viewPresenter.blackBackgroundMaskObj.SetActive(false);

        if (onViewBtnClickAction != null)
        {
            onViewBtnClickAction();
        }

        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Space Walk", "tap_SpaceWalk_ViewSolution_Confirm");
    }

    #endregion Button Delegate
}
