/*
 * Builds the chapter list for one lesson. Init stores the lesson id and the canvas controller,
 * then GetContent creates one chapter prefab per chapter under chapterParent and initializes each
 * with the lesson id, the chapter and the controller. The canvas controller compares GetLessonId
 * with the selected lesson to decide whether this list's scroll rect is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectChapterScrollManager : MonoBehaviour {
    public ScrollRect chapterScrollRect;
    public GameObject chapterPrefab;
    public Transform chapterParent;

    TextbookCanvasController textbookCanvasController;
    int lessonId;
    List<ChapterInfo> chapterInfoList = new List<ChapterInfo>();
    public float refreshScrollYPos = 1.005f;
    public float loadNextScrollYPos = 0.001f;


    public void Init(TextbookCanvasController textbookCanvasController, TextbookDownloadManager.LevelAndChapterListJson.LessonList lessonList) {
        this.textbookCanvasController = textbookCanvasController;
        lessonId = lessonList.id;
        // Set textbook content
        GetContent(lessonList.chapters);
    }


    public void GetContent(List<TextbookDownloadManager.LevelAndChapterListJson.Chapter> chapterList) {
        // Items are appended to the existing children and list; earlier ones are never removed
        // here.
        foreach (TextbookDownloadManager.LevelAndChapterListJson.Chapter chapter in chapterList) {
            ChapterInfo chapterInfo = Instantiate(chapterPrefab, chapterParent).GetComponent<ChapterInfo>();
            chapterInfo.Init(
                lessonId, 
                chapter,
                textbookCanvasController
            );
            chapterInfoList.Add(chapterInfo);
        }
    }


    public int GetLessonId() {
        return lessonId;
    }
}
