/*
 * Mission panel for a two-player collaboration mission. It always reports itself as collaborative,
 * never counts as completed, and opens the collaboration panel when tapped, locked or not. SetUI
 * runs from the base class after the details load; it picks the finished or locked sprite and
 * fills two localized labels with parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectQuestionPanel_Collaboration : SelectQuestionPanelBase
{
    public Image panelImage;
    public Sprite panelFinishedSprite, panelLockedSprite;
    public GameObject tickImageObject;

    public Text upperText, lowertext;

    protected override bool GetIsCollaborationQuestion()
    {
        return true;
    }

    protected override void SetUI()
    {
        // The locked check runs after this, so the locked sprite replaces the finished one while
        // the tick stays shown.
        if (noOfStarsCollected > 0)
        {
            panelImage.sprite = panelFinishedSprite;
            tickImageObject.SetActive(true);
        }

        if (!Singleton<AccountManager>.Instance.IsFullVersionAccount)
        {
            // Locked when the account is not full and either the Explorer trial has dropped below
            // zero days or the mode is FullVersion.
            if ((Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer && !Singleton<AccountManager>.Instance.IsFullVersionAccount &&
                Singleton<AccountManager>.Instance.GetExplorerProgramTrialRemainingDays() < 0) ||
                (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion))
                panelImage.sprite = panelLockedSprite;
        }

        Dictionary<Text, string> normalTextsList = new Dictionary<Text, string>();
        normalTextsList.Add(upperText, "EXPLORER_PROGRAM_COLLABORATION_PLAYER_TITLE");
        normalTextsList.Add(lowertext, "EXPLORER_PROGRAM_COLLABORATION_MISSION_NAME");

        Dictionary<Text, string[]> paramTextsList = new Dictionary<Text, string[]>();
        paramTextsList.Add(upperText, new string[] { "2" });
        // The mission number comes from the panel's position among its siblings, so the third
        // child shows "3".
        paramTextsList.Add(lowertext, new string[] { "" + (transform.GetSiblingIndex() + 1) });

        Singleton<LanguageManager>.Instance.SetWord(normalTextsList, paramTextsList);
    }

    protected override void Selected(bool isQuestionUnlocked)
    {
        learningCenterLevelManager.ShowCollaborationPanel();
    }

    protected override bool CheckIsCompleted()
    {
        return false;
    }

    protected override bool CheckIsPerfectlyCompleted()
    {
        return false;
    }
}
