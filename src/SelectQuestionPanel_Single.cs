/*
 * Mission panel for a single-player mission. SetUI shows its order number and either its collected
 * stars or a lock sprite, and a tap opens the mission's description panel through the level
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectQuestionPanel_Single : SelectQuestionPanelBase
{
    public Text questionNoText;
    public GameObject[] stars;
    public Image panelImage;
    public Sprite panelLockSprite;
    public Button selectButton;

    protected override bool GetIsCollaborationQuestion()
    {
        return false;    
    }

    protected override void SetUI()
    {
        questionNoText.text = questionOrderString;

        questionNoText.gameObject.SetActive(isUnlocked);
        selectButton.interactable = isUnlocked;

        // Turns on the first noOfStarsCollected star objects, so the stars array must hold at
        // least that many; stars are only switched on here, never off.
        if(isUnlocked) {
            for(int i=0;i<noOfStarsCollected;i++) {
                stars[i].SetActive(true);
            }
        }
        else
            panelImage.sprite = panelLockSprite;
    }

    protected override void Selected(bool isQuestionUnlocked)
    {
        if(isQuestionUnlocked)
            learningCenterLevelManager.OpenDescriptionPanel(questionStageInfo);
        else
            Debug.LogWarning("Question is locked. Should not be able to go to this flow");
    }
    
    /// <summary>
    /// Counts as completed with one or more stars and as perfect only at exactly three; 2 stars is
    /// completed but not perfect.
    /// </summary>
    protected override bool CheckIsCompleted()
    {
        if(noOfStarsCollected > 0)
            return true;
        else
            return false;
    }

    protected override bool CheckIsPerfectlyCompleted()
    {
        if(noOfStarsCollected == 3)
            return true;
        else
            return false;
    }
}
