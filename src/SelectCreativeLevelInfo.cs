/*
 * Draws one row in the level list. Init stores the level and its owning managers, builds the
 * creation-time and author strings once, and asks the row's UI to draw either the latest or the
 * popular layout. A click then opens the detail panel with the same strings and a link built from
 * the level's id.
 */
using UnityEngine;
using UnityEngine.UI;
using Dallatix.Core;

public class SelectCreativeLevelInfo : MonoBehaviour 
{
    private ClassroomSelectLevelManager classroomSelectLevelManager;
    private SelectCreativeLevelScrollManager selectCreativeLevelScrollManager;

    public SelectCreativeLevelInfoUI uiManager;

    private CSQuestionDetails questionDetails;
    private SelectCreativeLevelScrollManager.ContentType contentType;
    private string[] createInfos;

    public void Init(CSQuestionDetails questionInfos, ClassroomSelectLevelManager classroomSelectLevelManager, SelectCreativeLevelScrollManager selectCreativeLevelScrollManager, SelectCreativeLevelScrollManager.ContentType contentType, int siblingIndex = -1)
    {
        this.questionDetails = questionInfos;
        this.classroomSelectLevelManager = classroomSelectLevelManager;
        this.selectCreativeLevelScrollManager = selectCreativeLevelScrollManager;
        this.contentType = contentType;

        // Kept in a field so the detail panel receives exactly the strings the row showed.
        this.createInfos = new string[] { questionInfos.GetCreatedTimeFormatedString(), questionInfos.createdBy};

        if (this.contentType == SelectCreativeLevelScrollManager.ContentType.LatestMission)
        {
            uiManager.ShowLatestInfo(questionDetails, createInfos);
        }
        else if(this.contentType == SelectCreativeLevelScrollManager.ContentType.PopularMission)
        {
            uiManager.ShowPopularInfo(questionDetails, siblingIndex);
        }
    }

    public void OnSelectLevelBtnClick()
    {
        // Appends the level id to a fixed base address to form the link passed to the detail
        // panel.
        string pkQuestionSpaceUrl = GameDataConstant.CREATIVE_SPACE_QRCODE_URL + questionDetails.uniqueId;

        classroomSelectLevelManager.quesitonDetailPanelManager.ShowSelectToPlayUI(questionDetails, pkQuestionSpaceUrl, createInfos);

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
}
