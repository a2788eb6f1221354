/*
 * Sends Vuforia found and lost events for one board image target to ImageTargetManager, tagged
 * with the inspector-set board mode, and ignores both while the prepare-board panel is showing.
 */
using UnityEngine;
using Vuforia;

public class ARBoardTrackableEventHandler : DefaultTrackableEventHandler
{

    public ARBoardVariable.BoardMode boardMode;




    protected override void OnTrackingFound()
    {
        if (!ARBGInstructionCanvasManager.instance.isShowingPrepareBoardPanel)
        {
            ImageTargetManager.SetBoardTrackerFound(boardMode, true);
        }


    }

    protected override void OnTrackingLost()
    {
        if (!ARBGInstructionCanvasManager.instance.isShowingPrepareBoardPanel)
        {
            ImageTargetManager.SetBoardTrackerFound(boardMode, false);
        }
    }

}
