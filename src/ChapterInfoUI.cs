/*
 * Fills a chapter row: the localized chapter title, the chapter name, and a numbered button per
 * book that is interactable only when the chapter has that material. It also picks a background by
 * lessonId.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterInfoUI : MonoBehaviour
{
    public Text chapterTxt;
    public Text chapterDescTxt;
    public Button[] bookBtns;
    public Text[] bookBtnTxts;
    public Sprite[] backGroundSprites;

    public void InitInfo(int lessonId, TextbookDownloadManager.LevelAndChapterListJson.Chapter chapterDetails)
    {
        chapterTxt.font = Singleton<LanguageManager>.Instance.GetFont();
        chapterTxt.text = Singleton<LanguageManager>.instance.GetWord("CHAPTER", new string[] { chapterDetails.orderInt.ToString() });

        chapterDescTxt.font = Singleton<LanguageManager>.Instance.GetFont();
        chapterDescTxt.text = chapterDetails.name;

        for (int i = 0; i < bookBtnTxts.Length; i++)
        {
            bookBtnTxts[i].font = Singleton<LanguageManager>.Instance.GetFont();
            // Books are numbered two per chapter: chapter 3 gives buttons 5 and 6.
            bookBtnTxts[i].text = ((chapterDetails.orderInt - 1) * 2 + i + 1).ToString();
            if (chapterDetails.materials.Count > i)
            {
                bookBtns[i].interactable = true;
            }
            else
            {
                bookBtns[i].interactable = false;
            }
        }


        // An out-of-range lessonId or an empty slot keeps the current background sprite.
        if(backGroundSprites != null && backGroundSprites.Length > lessonId)
        {
            if(backGroundSprites[lessonId] != null)
            {
                this.GetComponent<Image>().sprite = backGroundSprites[lessonId];
            }
        }
    }
}
