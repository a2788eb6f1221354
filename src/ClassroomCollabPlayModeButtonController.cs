/*
 * Drives one play-mode button on the question selection panel. A locked button shows its mask and
 * ignores clicks. An unlocked click is passed to the selection manager, and the selected state set
 * through SetPlayModeBtnIsSelectedStatus decides the button's interactability and text colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClassroomCollabPlayModeButtonController : MonoBehaviour
{
    private bool isSelected;
    public bool isLocked;
    [Header("UI component")]
    public Button selfBtn;
    public GameObject lockMaskObj;
    public Text selfText;
    public ClassroomCollabQuestionSelectionPanelManager.PlayMode playMode;
       
    public ClassroomCollabQuestionSelectionPanelManager questionSelectionManager; 


    void UpdateButtonUI()
    {
        lockMaskObj.SetActive(isLocked);
        // When locked, only the mask changes; interactability and text colour keep whatever values
        // they had before.
        if(isLocked)
        {
            return;
        }
        // A selected button is made non-interactable, so the mode already chosen cannot be clicked
        // again.
        selfBtn.interactable = !isSelected;
        selfText.color = isSelected ? ClassroomCollabQuestionSelectionPanelManager.TEXT_COLOR_SELECTED : ClassroomCollabQuestionSelectionPanelManager.TEXT_COLOR_NOT_SELECTED;
    }
    
    public void SetPlayModeBtnIsSelectedStatus(bool isSelected)
    {
        this.isSelected = isSelected;
        UpdateButtonUI();
    }

    public void OnPlayModeBtnClick()
    {
        if(isLocked)
        {
            return;
        }
        // This button's selected state does not change here; it changes only when
        // SetPlayModeBtnIsSelectedStatus is called.
        questionSelectionManager.SelectPlayMode(playMode);
    }
}
