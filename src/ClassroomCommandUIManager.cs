/*
 * Command editor view of one student in the classroom collaboration mode. Besides the editor it
 * has a stand-by view, shown after the student joins, and the pending-command list that the
 * shared screen scrolls through while everyone's programs run.
 */
using UnityEngine;

public class ClassroomCommandUIManager : LCCommandUIManager
{
    public CRCollabPendingCommandListController pendingCmdListCtrl;
    public GameObject standByUIObj;

    public void ShowStandByUI()
    {
        standByUIObj.SetActive(true);
        pendingCmdListCtrl.gameObject.SetActive(false);
    }

    public void ShowRunningCommandsUI()
    {
        standByUIObj.SetActive(false);
        SetCommandUIActive(false);
        pendingCmdListCtrl.gameObject.SetActive(true);
    }
}
