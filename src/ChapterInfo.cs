/*
 * Binds one lesson chapter to its row UI and opens one of its two textbooks. OpenBook compares the
 * requested book with the one stored in GameDataCtx. A first or different book, or a set
 * isILNeedToCallApi flag, fetches the material details before opening. Otherwise the book opens
 * straight away with its current state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChapterInfo : MonoBehaviour
{
    private TextbookCanvasController textbookCanvasController;
    public ChapterInfoUI uiManager;

    TextbookDownloadManager.LevelAndChapterListJson.Chapter chapterDetails;

    public void Init(int lessonId, TextbookDownloadManager.LevelAndChapterListJson.Chapter chapterDetails, TextbookCanvasController textbookCanvasController)
    {
        this.chapterDetails = chapterDetails;
        this.textbookCanvasController = textbookCanvasController;

        uiManager.InitInfo(lessonId, chapterDetails);
    }

    public static void OpenBook(string uuid)
    {
        // When there is no current book, the request counts as a new book and as not returning
        // from a game.
        bool isOpenNewBook = GameDataCtx.InteractiveLessonReadingBook == null ? true : uuid != GameDataCtx.InteractiveLessonReadingBook.uuid;
        bool isBackFromGame = GameDataCtx.InteractiveLessonReadingBook == null ? false : GameDataCtx.InteractiveLessonReadingBook.isBackFromGame;

        System.Action onDownloadSuccess = delegate ()
        {
            print("onDownloadSuccess");

            if (isOpenNewBook)
            {
                // A new book starts on page 1, with its page count read after the details
                // download.
                GameDataCtx.InteractiveLessonReadingBook = new ILReadingBook(uuid, "bookName", TextbookDownloadManager.Instance.GetBookMaxPageNum(uuid), 1);
            }
            
            TextbookCanvasController.Instance.InitAndOpenBook(isBackFromGame, isOpenNewBook);
        };
        
        if(isOpenNewBook || isBackFromGame || GameDataCtx.isILNeedToCallApi)
        {
            TextbookCanvasController.Instance.loadingScreen.gameObject.SetActive(true);
        }
        if (GameDataCtx.isILNeedToCallApi || isOpenNewBook)
        {
            print("call api: isOpenNew: "+isOpenNewBook+ " isILNeedToCallApi: " + GameDataCtx.isILNeedToCallApi);

            TextbookDownloadManager.Instance.GetMaterialDetailJson(uuid, onDownloadSuccess);
        }
        else if (!isOpenNewBook || isBackFromGame)
        {
            print("not api: isOpenNew: " + isOpenNewBook + " isBackFromGame: " + isBackFromGame);

            onDownloadSuccess.Invoke();
        }
    }

    public void OnLeftBookBtnClick()
    {
        // ChapterInfoUI makes book button i non-interactable when materials has no index i, so
        // these handlers read index 0 or 1 of materials.
        if(chapterDetails.materials[0] == null)
        {
            Debug.LogError("Material is empty!");
            return;
        }
        string uuid = chapterDetails.materials[0].uuid;

        OpenBook(uuid);

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnRightBookBtnClick()
    {
        if (chapterDetails.materials[1] == null)
        {
            Debug.LogError("Material is empty!");
            return;
        }
        string uuid = chapterDetails.materials[1].uuid;

        OpenBook(uuid);

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }
}
