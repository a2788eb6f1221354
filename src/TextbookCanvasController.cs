/*
 * Builds the lesson selection screen. Init takes the lesson data from the server, or from the copy
 * kept in GameDataCtx, then creates one lesson button and one chapter scroll list per lesson and
 * shows the list for the starting lesson. A failed request opens a network error panel: retry runs
 * Init again, and quit hands over to the interactive lessons manager. ShowDesireScrollRect keeps
 * the visible chapter list and the highlighted lesson button in step. Awake publishes this
 * instance through the static Instance field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextbookCanvasController : MonoBehaviour {
    public static TextbookCanvasController Instance;
    public GeneralLoadingScreen loadingScreen;

    [Header("SelectBook")]
    public Transform bookCoversHolder;
    public GameObject bookCoverPrefab;
    public GameObject lessonScrollRectPrefab;
    public Transform lessonScrollParent;
    public GameObject lessonButtonPrefab;
    public Transform lessonButtonParent;
    List<LessonButtonController> lessonButtonControllers = new List<LessonButtonController>();
    List<SelectChapterScrollManager> chaptersScrollManagerList = new List<SelectChapterScrollManager>();

    [Header("Textbook")]
    public TextbookEditModeController editModeController;
    public Dictionary<string, TextbookInfo> textbookCoverDict = new Dictionary<string, TextbookInfo>();


    void Awake() {
        Instance = this;
    }


    // Use this for initialization
    void Start () {
        Init();
    }


    public void InitAndOpenBook(bool isBackFromGame, bool isOpenNewBook) {
        editModeController.InitAndOpenBook(isBackFromGame, isOpenNewBook);
    }


    void Init() {
        System.Action<TextbookDownloadManager.LevelAndChapterListJson> responseCallback = levelAndChapter => {
            int levelAndChapterId = 68; // 教室版
            // Only lessons whose id is in this list are unlocked; every other lesson button is
            // created locked.
            List<int> notClosedLessonIdList = new List<int>() { 68 };
            GameDataCtx.ILLevelAndChapter = levelAndChapter;

            for (int i = 0; i < GameDataCtx.ILLevelAndChapter.lessonLists.Count; i++) {
                LessonButtonController lessonButtonController = Instantiate(lessonButtonPrefab, lessonButtonParent).GetComponent<LessonButtonController>();
                // Buttons and chapter lists are created in pairs, in the order the lessons arrive,
                // and both are keyed by lesson id.
                bool isLocked = !notClosedLessonIdList.Contains(GameDataCtx.ILLevelAndChapter.lessonLists[i].id);
                lessonButtonController.Init(GameDataCtx.ILLevelAndChapter.lessonLists[i], isLocked, this);
                lessonButtonControllers.Add(lessonButtonController);

                SelectChapterScrollManager selectChapterScrollManager = Instantiate(lessonScrollRectPrefab, lessonScrollParent).GetComponent<SelectChapterScrollManager>();
                selectChapterScrollManager.Init(this, GameDataCtx.ILLevelAndChapter.lessonLists[i]);
                chaptersScrollManagerList.Add(selectChapterScrollManager);
            }

            // The lesson with id levelAndChapterId starts out selected, with its chapters shown
            // and its button highlighted.
            ShowDesireScrollRect(levelAndChapterId);

            if (GameDataCtx.InteractiveLessonReadingBook == null || !GameDataCtx.InteractiveLessonReadingBook.isBackFromGame) {
                loadingScreen.gameObject.SetActive(false);
            }
        };

        System.Action<AccountManager.ErrorType> errorCallback = errorType => {
            GameManager.PopupGeneralNetworkErrorPanel(false, true, "SERVER_CONNECTION_FAILED", InteractiveLessonsManager.Instance.OnQuitBtnClick, () => {
                // Retry runs the whole load again, including the loading screen choice and the
                // request.
                Init();
            });
        };

        if (GameDataCtx.InteractiveLessonReadingBook != null) {
            // 為了判斷是否為由打完的遊戲跳回來 textbook, 所以記游玩中的書本資訊. 並在這裡使用
            if (GameDataCtx.InteractiveLessonReadingBook.isBackFromGame) {
                // 打完的遊戲跳回來 textbook
                ChapterInfo.OpenBook(GameDataCtx.InteractiveLessonReadingBook.uuid);
                editModeController.ShowHideMissionPanel(true);
            } else {
                loadingScreen.gameObject.SetActive(true);
            }
        } else {
            loadingScreen.gameObject.SetActive(true);
        }

        // The server is asked when a refresh is flagged or no data is stored; otherwise the stored
        // data goes through the same callback right away.
        if (GameDataCtx.isILNeedToCallApi || GameDataCtx.ILLevelAndChapter == null) {
            TextbookDownloadManager.Instance.GetLevelAndChapterJson(responseCallback, errorCallback);
        } else {
            responseCallback(GameDataCtx.ILLevelAndChapter);
        }
    }


    public void ShowDesireScrollRect(int lessonId) {
        foreach (SelectChapterScrollManager manager in chaptersScrollManagerList) {
            // Only lists whose lesson id matches are shown; an id that matches no lesson hides
            // them all.
            manager.chapterScrollRect.gameObject.SetActive(manager.GetLessonId() == lessonId);
        }

        foreach (LessonButtonController lessonButtonController in lessonButtonControllers) {
            // The button highlight follows the same id match, so the selected button and the
            // visible list always agree.
            lessonButtonController.ToggleSelectedColor(lessonButtonController.GetLessonId() == lessonId);
        }
    }
}
