/*
 * Runs the two-step board set-up guide: it tracks which step is showing, lets the arrows move
 * between the steps and asks the UI manager to redraw each time. Scan Now clears the instruction
 * canvas flag, hides the panel and then runs the callback given when it was opened.
 */
using System;
using UnityEngine;

public class ARBoardGamePrepareBoardPanelManager : MonoBehaviour
{
    public ARBoardGamePrepareBoardPanelUIManager uIManager;

    private Action onScanNowBtnClickAction;

    private ARBoardVariable.BoardMode boardMode;

    /// <summary>
    /// Kept between 1 and 2 by the arrow handlers.
    /// </summary>
    private int instructionState = 1;

    public void InitAndShowPrepareBoardPanel(ARBoardVariable.BoardMode boardMode, Action onScanNowBtnClickAction)
    {
        this.instructionState = 1;
        this.boardMode = boardMode;
        this.onScanNowBtnClickAction = onScanNowBtnClickAction;
        uIManager.SetInstructionUIByState(boardMode, this.instructionState);
        this.gameObject.SetActive(true);
    }

    public void OnPrevArrowBtnClick()
    {
        if (this.instructionState == 1)
        { return; }

        uIManager.SetInstructionUIByState(this.boardMode, --this.instructionState);
    }

    public void OnNextArrowBtnClick()
    {
        if (this.instructionState == 2)
        { return; }

        uIManager.SetInstructionUIByState(this.boardMode, ++this.instructionState);
    }

    public void OnScanNowBtnClick()
    {
        ARBGInstructionCanvasManager.instance.isShowingPrepareBoardPanel = false;
        this.gameObject.SetActive(false);
        if (this.onScanNowBtnClickAction != null)
            onScanNowBtnClickAction();
    }
}
