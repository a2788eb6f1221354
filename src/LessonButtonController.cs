/*
 * Drives one lesson button in the lesson list. Init fills in its label and icon from a lesson
 * entry, records the colours it started with, and locks or unlocks it. A click tells the canvas
 * controller to show that lesson's chapter list, and the canvas controller then calls
 * ToggleSelectedColor on every button so that only the matching one looks selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LessonButtonController : MonoBehaviour {
    public Button lessonBtn;
    public Text lessonBtnTxt;
    public GameObject lockIcon;
    public GameObject arrowIcon;
    public Image lessonIcon;
    public Color lessonBtnSelectedColor;
    /// <summary>
    /// Read in Init from the button's own Image so that deselecting can restore it.
    /// </summary>
    Color lessonBtnOriginalColor;
    public Color lessonNameSelectedColor;
    Color lessonNameOriginalColor;
    public Sprite[] lessonIconArry;

    TextbookCanvasController textbookCanvasController;
    int lessonId;
    int lessonOrder;
    bool isLocked;


    // Use this for initialization
    public void Init(TextbookDownloadManager.LevelAndChapterListJson.LessonList lessonList, bool isLocked, TextbookCanvasController textbookCanvasController) {
        lessonBtnTxt.font = LanguageManager.Instance.GetFont();
        lessonBtnTxt.text = lessonList.name;
        // Read before ToggleSelectedColor ever runs, so it holds the starting text colour that
        // deselecting returns to.
        lessonNameOriginalColor = lessonBtnTxt.color;

        lessonId = lessonList.id;
        lessonOrder = lessonList.orderInt;
        this.isLocked = isLocked;
        this.textbookCanvasController = textbookCanvasController;
        lessonBtnOriginalColor = GetComponent<Image>().color;

        SetIsLock(this.isLocked);
        SetIcon(lessonOrder);
    }


    public void SetIsLock(bool isLocked) {
        // A locked button is not interactable, so OnLessonBtnClick cannot fire, and it shows the
        // lock icon in place of the arrow.
        lessonBtn.interactable = !isLocked;
        lockIcon.SetActive(isLocked);
        arrowIcon.SetActive(!isLocked);
    }


    void SetIcon(int lessonOrder) {
        // Lesson order counts from 1, so order 1 picks element 0 and order 3 picks element 2.
        int iconArrayIndex = lessonOrder - 1;
        if (lessonIconArry != null && lessonIconArry[iconArrayIndex] != null) {
            lessonIcon.sprite = lessonIconArry[iconArrayIndex];
        }
    }


    public void ToggleSelectedColor(bool isSelect) {
        if (isSelect) {
            lessonBtnTxt.color = lessonNameSelectedColor;
            // The arrow always takes the same colour as the label, in both states.
            arrowIcon.GetComponent<Image>().color = lessonNameSelectedColor;
            GetComponent<Image>().color = lessonBtnSelectedColor;
        } else {
            lessonBtnTxt.color = lessonNameOriginalColor;
            arrowIcon.GetComponent<Image>().color = lessonNameOriginalColor;
            GetComponent<Image>().color = lessonBtnOriginalColor;
        }
    }


    public int GetLessonId() {
        return lessonId;
    }


    public void OnLessonBtnClick() {
        textbookCanvasController.ShowDesireScrollRect(lessonId);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }
}
