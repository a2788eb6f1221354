/*
 * Displays a paged textbook, lists its questions and launches quiz games from them.
 * InitAndOpenBook clears old objects and starts PrepareToOpenBookCoroutine, which in order builds
 * the thumbnails and downloads them one at a time, downloads every page image for a new book,
 * builds the question buttons, then calls OpenBook. Only the focus page and its neighbours exist
 * as page objects; buttons, thumbnail jumps and drag release all go through
 * LoadAndUnLoadNeigborPages and BehaviourAfterChangePage, while Update eases the content toward
 * focusPage and hides idle controls. The focus page and return flags are kept in GameDataCtx so
 * reopening after a game restores the same place.
 */
using Dallatix.Core;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TextbookEditModeController : MonoBehaviour
{
    public GameObject textBookPanel;
    public GameObject backgroundOverlay;
    public CanvasScaler textBookCanvasScaler;

    [Header("Textbook")]
    public ScrollRect bookViewScrollRect;
    /// <summary>
    /// Set true by OpenBook and false by CloseBook.
    /// </summary>
    public bool isBookOpenned = false;
    public Text downLoadProgressTxt;

    [Header("BookView")]
    public Transform bookViewScrollContent;
    public RectTransform bookViewScrollContentRect;
    public GameObject bookPagePrefab;
    public RectTransform bookViewCenter;

    private Vector3 bookViewPosToLerp;
    /// <summary>
    /// Overwritten every frame by LerpToPage from the start and end speeds, so a value set in the
    /// inspector does not persist.
    /// </summary>
    public float snapSpeed;
    private bool isBookViewDragging = false;

    /// <summary>
    /// 1-based number of the centred page; it keys pageThumbnailDict, picks the snap target in
    /// Update and is saved to GameDataCtx on close or game start.
    /// </summary>
    private int focusPage;

    [Header("Thumbnail")]
    public GameObject thumbnailPanel;
    public Transform thumbnailContent;
    public GameObject thumbnailPrefab;

    [Header("Page Controller")]
    public Button prevBtn;
    public Image prevArrowImg;
    /// <summary>
    /// Mirrors prevBtn.interactable as set by SetPageController; the click handler checks this flag
    /// rather than the button.
    /// </summary>
    private bool isPrevBtnInteractable;
    public Button nextBtn;
    public Image nextArrowImg;
    private bool isNextBtnInteractable;
    [Space(10)]
    public RawImage pageControllerThumbnail;
    public Text pageControllerSlideNumTxt;
    public AspectRatioFitter pageControllerThumbnailAspectFitter;
    /// <summary>
    /// Localised label filled by InitTextAndString and placed before the "n / total" counter.
    /// </summary>
    private string slideString;

    //thumbnail things
    //<pageNum, TextBookthumbnail>
    private Dictionary<int, TextbookThumbnail> pageThumbnailDict = new Dictionary<int, TextbookThumbnail>();
    /// <summary>
    /// Index 0 colours an enabled arrow and index 1 a disabled one.
    /// </summary>
    public Color[] arrowColors = new Color[2];

    [Header("MissionQuestion")]
    public GameObject missionListPanel;
    public Transform missionParent;
    public GameObject missionPrefab;

    /// <summary>
    /// One entry per question button; InitAndOpenBook destroys and clears them all before the list
    /// is rebuilt.
    /// </summary>
    private List<MissionButtonController> missionButtonControllers = new List<MissionButtonController>();

    public StageDescriptionPanel stageDescriptionPanel;
    /// <summary>
    /// Set by PrepareToPlayQuestion and read when the description panel's start button is pressed.
    /// </summary>
    private CRMaterialQuestionDetails toPlayQuestionDetails;

    [Header("UILayoutControl")]
    public GameObject rightTopBtns;
    public GameObject pageController;

    /// <summary>
    /// FadeInOutCoroutine waits this many seconds before it deactivates the controls and clears its
    /// handle.
    /// </summary>
    public float toggleLayoutAnimLength = 0.5f;
    public float uiLayoutAutoFadeOutTime = 3.0f;
    /// <summary>
    /// Counts down in Update; any pointer down, page button, thumbnail toggle or fade-in resets it
    /// to uiLayoutAutoFadeOutTime.
    /// </summary>
    private float uiFadeOutTimer;

    /// <summary>
    /// Non-null while a fade coroutine runs; Update will not start an auto-hide while it is set.
    /// </summary>
    private Coroutine uiFadeCoroutineHdle;

    /// <summary>
    /// Cursor for the sequential thumbnail downloads; InitAndOpenBook resets it to 1 before the
    /// chain starts.
    /// </summary>
    private int downloadThumbnailPage;

    public float bookViewDragScaler = 1;
    /// <summary>
    /// Space between pages; one page step is referenceResolution.x plus this gap.
    /// </summary>
    public float bookPageGapSpace=50;
    public float bookViewSnapSpeedStart = 5;
    public float bookViewSnapSpeedEnd = 7;
    /// <summary>
    /// Once the content is within this many units of the target, Update sets the position exactly
    /// instead of easing.
    /// </summary>
    public float bookViewForceSnapThreshold = 1;

    void Start()
    {
        thumbnailPanel.SetActive(false);
    }

     void Update()
    {
        // Snapping pauses during a drag so the ScrollRect can follow the finger; OnEndDrag clears
        // the flag and snapping resumes toward the new focus page.
        if (!isBookViewDragging)
        {
            LerpToPage(focusPage, bookViewForceSnapThreshold);
        }

        //UImode behaviour
        if (uiFadeOutTimer > 0)
        {
            uiFadeOutTimer -= Time.deltaTime;
        }
        else
        {
            // Auto-hide fires only when the timer has run out, no fade is in progress, the
            // controls are visible and the thumbnail panel is closed; the started fade sets the
            // handle, which stops a repeat on the next frames.
            if (uiFadeCoroutineHdle == null && rightTopBtns.activeSelf && !thumbnailPanel.activeSelf)
            {
                FadeInOutLayout(false);
            }
        }
    }

    public void InitAndOpenBook(bool isBackFromGame, bool isOpenNewBook)
    {
        // Shown at once when returning from a game or reopening the same book without a refresh;
        // otherwise the panel stays hidden until OpenBook runs after loading.
        if (isBackFromGame || (!isOpenNewBook && !GameDataCtx.isILNeedToCallApi))
        {
            textBookPanel.gameObject.SetActive(true);
        }
        InitTextAndString();


        // Every open that rebuilds thumbnails and pages drops all old ones first; Destroy takes
        // effect at frame end, which is why the preparation coroutine waits a frame.
        if (isBackFromGame || isOpenNewBook || GameDataCtx.isILNeedToCallApi)
        {
            //clear exist page cache

            foreach (KeyValuePair<int, TextbookThumbnail> kvp in pageThumbnailDict)
            {
                Destroy(kvp.Value);
            }
            pageThumbnailDict.Clear();

            foreach (Transform child in thumbnailContent) Destroy(child.gameObject);
            foreach (Transform child in bookViewScrollContent) Destroy(child.gameObject);
        }

        // Question buttons are rebuilt on every open, whatever the flags.
        foreach (MissionButtonController mission in missionButtonControllers)
        {
            Destroy(mission.gameObject);
        }
        missionButtonControllers.Clear();
        Resources.UnloadUnusedAssets();

        // Restores the page saved by CloseBook or LoadAndPlayQuestion.
        focusPage = GameDataCtx.InteractiveLessonReadingBook.currentFocusPage;
        // DownloadAllThumbnailImageRecursive reads and advances this cursor, so it must start at 1
        // for each open.
        downloadThumbnailPage = 1;

        // OpenBook runs only after every preparation step has reported completion.
        Action onInitFinished = new Action(() => OpenBook(isBackFromGame, isOpenNewBook));
        StartCoroutine(PrepareToOpenBookCoroutine(isBackFromGame, isOpenNewBook, onInitFinished));
    }

    void OpenBook(bool isBackFromGame, bool isOpenNewBook)
    {
        textBookPanel.gameObject.SetActive(true);
        isBookOpenned = true;

        // Pages are rebuilt only in these cases; otherwise the page objects left from the last
        // open are reused.
        if (isBackFromGame || isOpenNewBook || GameDataCtx.isILNeedToCallApi)
        {
            //load Pages
            ShowAndLoadPageSet(focusPage);
        }
        TextbookCanvasController.Instance.loadingScreen.gameObject.SetActive(false);

        // Both flags are cleared so a later plain reopen skips the reload path.
        GameDataCtx.InteractiveLessonReadingBook.isBackFromGame = false;
        GameDataCtx.isILNeedToCallApi = false;

        FadeInOutLayout(true);
    }

    void InitTextAndString()
    {
        slideString = LanguageManager.Instance.GetWord("IL_SLIDE");
    }

    IEnumerator PrepareToOpenBookCoroutine(bool isBackFromGame, bool isOpenNewBook, Action onFinished)
    {
        // Lets the Destroy calls from InitAndOpenBook finish, so that
        // thumbnailContent.GetChild(page - 1) indexes only the new thumbnails.
        yield return null;

        if (isBackFromGame || isOpenNewBook || GameDataCtx.isILNeedToCallApi)
        {
            //load thumbnail
            bool isThumbnailInitFinished = false;
            // Each wait loop polls a flag that only the matching callback sets, so the steps run
            // strictly one after another.
            Action onThumbnailInitFinished = new Action(() => isThumbnailInitFinished = true);
            DownloadAndCreateThumbnails(focusPage, GameDataCtx.InteractiveLessonReadingBook.totalPageNum, onThumbnailInitFinished);
            while (!isThumbnailInitFinished) yield return null;
        }

        if (isOpenNewBook)
        {
            bool isBookPageInitFinished = false;
            Action onBookPageInitFinished = new Action(() => isBookPageInitFinished = true);
            DownloadAllBookPage(onBookPageInitFinished);
            while (!isBookPageInitFinished) yield return null;

        }

        //Init Question List
        bool isMissionListInitFinished = false;
        Action onMissionInitFinished = new Action(() => isMissionListInitFinished = true);
        // After a game the list saved in GameDataCtx by DownloadAndInitMissionList is reused
        // instead of requesting it again.
        if (isBackFromGame)
        {
            InitStoredMissionList(GameDataCtx.CRMaterialQuestionDetaiList, onMissionInitFinished);
        }
        else
        {
            DownloadAndInitMissionList(GameDataCtx.InteractiveLessonReadingBook.uuid, onMissionInitFinished);
        }
        while (!isMissionListInitFinished) yield return null;


        // Must run after the thumbnails exist, since the page controller copies the focus page's
        // thumbnail texture.
        SetPageController(focusPage);

        if (onFinished != null) onFinished();
    }

    void CloseBook()
    {
        isBookOpenned = false;
        // Saved so the next InitAndOpenBook reopens at this page.
        GameDataCtx.InteractiveLessonReadingBook.currentFocusPage = focusPage;
        textBookPanel.gameObject.SetActive(false);
        // Stops any fade in progress and hides the controls at once, leaving no coroutine to
        // reactivate them.
        if (uiFadeCoroutineHdle != null)
        {
            StopCoroutine(uiFadeCoroutineHdle);
            uiFadeCoroutineHdle = null;
        }
        rightTopBtns.SetActive(false);
        pageController.SetActive(false);
    }

    void SetDownloadProgress()
    {

    }

    #region  Download Book Detail Image

    private void DownloadAllBookPage(Action onFinished)
    {
        StartCoroutine(DownloadAllBookPageCoroutine(onFinished));
    }

    /// <summary>
    /// Requests pages 1 to totalPageNum one at a time, starting the next only after the previous
    /// callback; the result type is ignored, so any outcome counts as done.
    /// </summary>
    IEnumerator DownloadAllBookPageCoroutine(Action onAllFinished)
    {
        for (int page = 1; page <= GameDataCtx.InteractiveLessonReadingBook.totalPageNum; page++)
        {
            bool isEachSuccess = false;
            Action<DownloadEnum.DownloadResultType> onEachSuccess = new Action<DownloadEnum.DownloadResultType>((resultType) =>
            {
                isEachSuccess = true;
            });

            string destPath;
            TextbookDownloadManager.Instance.TryDownLoadAndGetPathBookDetail(GameDataCtx.InteractiveLessonReadingBook.uuid, page,
            TextbookDownloadManager.MaterialDetailPart.Image, onEachSuccess, out destPath);

            while (!isEachSuccess) yield return null;

        }
        if (onAllFinished != null) onAllFinished();
    }

    #endregion

    #region Snap functions 

    /// <summary>
    /// Eases the content's anchored x toward the page's position. Example with a 1920 reference
    /// width and gap 50 (step 1970): at x = -3000 heading to page 3 (x = -3940) the gap is 940,
    /// distRatio = |1 - 940/1970| ≈ 0.52, so snapSpeed ≈ 6.05 between start 5 and end 7; speed
    /// rises as the content nears the target.
    /// </summary>
    void LerpToPage(int page, float forceSnapThreshold = 0)
    {
        var newX = bookViewScrollContentRect.anchoredPosition.x;
        var xPosOfPage = GetXPosOfPage(page);
        var distRatio = Mathf.Abs(1 - Mathf.Abs(newX - xPosOfPage) / (textBookCanvasScaler.referenceResolution.x + bookPageGapSpace));

        snapSpeed = Mathf.Lerp(bookViewSnapSpeedStart, bookViewSnapSpeedEnd, distRatio);

        // Mathf.Lerp clamps its factor to 1, so a long frame lands on the target instead of
        // overshooting.
        newX = Mathf.Abs(newX - xPosOfPage) > forceSnapThreshold ? Mathf.Lerp(newX, xPosOfPage, Time.deltaTime * snapSpeed) :
            xPosOfPage;

        bookViewScrollContentRect.anchoredPosition = new Vector2(newX, bookViewScrollContentRect.anchoredPosition.y);
    }

    private float GetXPosOfPage(int page)
    {
        // Page 1 maps to 0 and each later page one step further left, e.g. page 3 is -2 × (width +
        // gap); pages are placed at the matching positive x, so this offset centres them.
        var xPosOfPage = -((page - 1) * (textBookCanvasScaler.referenceResolution.x + bookPageGapSpace));
        return xPosOfPage;
    }

    #region load and unload page

    /// <summary>
    /// Creates one page object at its fixed x slot and fills its image when the download callback
    /// fires.
    /// </summary>
    private void ShowAndLoadPage(string bookUuid, int orderNum, bool isPlaceAtFirst)
    {
        // Out-of-range numbers are ignored, so callers may ask for page 0 or totalPageNum + 1 near
        // the ends.
        if (orderNum > GameDataCtx.InteractiveLessonReadingBook.totalPageNum || orderNum < 1)
        {
            return;
        }

        GameObject bookPage = Instantiate(bookPagePrefab, bookViewScrollContent);
        bookPage.GetComponent<ScrollPageInfo>().Init(this, orderNum);

        RectTransform thisRectTransform = bookPage.GetComponent<RectTransform>();

        thisRectTransform.sizeDelta = textBookCanvasScaler.referenceResolution;
        thisRectTransform.anchoredPosition = new Vector2((orderNum - 1) * (textBookCanvasScaler.referenceResolution.x + bookPageGapSpace), 0);
        if (isPlaceAtFirst)
        {
            // Puts a page that precedes the loaded ones first in sibling order.
            bookPage.transform.SetAsFirstSibling();
        }
        //Get Image Texture
        string texturePath = string.Empty;

        // The lambda captures texturePath itself, so it reads whatever
        // TryDownLoadAndGetPathBookDetail has written through the out parameter by the time the
        // callback runs.
        Action<DownloadEnum.DownloadResultType> onDownloadBookDetailSuccess = new Action<DownloadEnum.DownloadResultType>((result) =>
       {
           Texture2D texture = GameUtil.Instance.GetTexture2DByPath(texturePath);
           bookPage.GetComponent<ScrollPageInfo>().SetImage(texture);
       });
        TextbookDownloadManager.Instance.TryDownLoadAndGetPathBookDetail(bookUuid, orderNum,
            TextbookDownloadManager.MaterialDetailPart.Image, onDownloadBookDetailSuccess, out texturePath);
    }

    /// <summary>
    /// Destroys every loaded page more than one away from the given page; with focus 5, pages 4, 5
    /// and 6 stay. The parameter hides the field of the same name.
    /// </summary>
    void UnloadNotFocusPage(int focusPage)
    {
        foreach (Transform child in bookViewScrollContent)
        {
            if (Mathf.Abs(child.GetComponent<ScrollPageInfo>().page - focusPage) > 1)
            {
                Destroy(child.gameObject);
            }
        }
        Resources.UnloadUnusedAssets();
    }
    #endregion
    #region Changing Page

    /// <summary>
    /// show the previous or next page
    /// </summary>
    public void ShowNeigborPage(bool isPrevivous)
    {
        int targetPage;
        if (isPrevivous)
        {
            if (focusPage == 1)
            {
                return;
            }
            targetPage = focusPage - 1;
        }
        else
        {
            if (focusPage == GameDataCtx.InteractiveLessonReadingBook.totalPageNum)
            {
                return;
            }

            targetPage = focusPage + 1;
        }

        // Halts ScrollRect inertia so it does not fight the snap, and resets zoom on the page
        // being left.
        bookViewScrollRect.StopMovement();
        GetLoadedScrollPageInfo(focusPage).EndAndResetZoom();

        LoadAndUnLoadNeigborPages(targetPage, focusPage);

        BehaviourAfterChangePage(targetPage);
    }

    /// <summary>
    /// Adjacent targets go through ShowNeigborPage so loaded pages are reused; farther jumps
    /// destroy all pages and build a fresh set placed directly at the target, without easing.
    /// </summary>
    public void JumpToPage(int page)
    {
        if (page < 1 || page > GameDataCtx.InteractiveLessonReadingBook.totalPageNum)
        {
            return;
        }

        if (page == focusPage)
        {
            return;
        }

        if (page - focusPage == -1)
        {
            ShowNeigborPage(true);
            return;
        }
        else if (page - focusPage == 1)
        {
            ShowNeigborPage(false);
            return;
        }

        foreach (Transform child in bookViewScrollContent)
        {
            Destroy(child.gameObject);
        }
        Resources.UnloadUnusedAssets();

        ShowAndLoadPageSet(page);
        BehaviourAfterChangePage(page);
    }

    /// <summary>
    /// show the confected 3 pages
    /// </summary>
    private void ShowAndLoadPageSet(int page)
    {
        if (page == 1)
        {
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page, false);
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page + 1, false);
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page + 2, false);
            bookViewScrollContentRect.anchoredPosition = new Vector2(GetXPosOfPage(page), 0);
        }
        else if (page == GameDataCtx.InteractiveLessonReadingBook.totalPageNum)
        {
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page - 2, false);
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page - 1, false);
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page, false);
            bookViewScrollContentRect.anchoredPosition = new Vector2(GetXPosOfPage(page), 0);
        }
        else
        {
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page - 1, false);
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page, false);
            ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, page + 1, false);
            bookViewScrollContentRect.anchoredPosition = new Vector2(GetXPosOfPage(page), 0);
        }
    }
    /// <summary>
    /// Updates highlight, focusPage and controller in that order; prevPage must be read before
    /// focusPage is overwritten so the old thumbnail is unhighlighted.
    /// </summary>
    private void BehaviourAfterChangePage(int nextPage)
    {
        //reset behaviours
        int prevPage = focusPage;

        //thumbnail
        UnhighlightFocusedThumbnail(prevPage);
        focusPage = nextPage;
        HighlightFocusedThumbnail(nextPage);

        //page controller
        SetPageController(nextPage);
    }
    #endregion

    #region PageController
    /// <summary>
    /// Copies the focus page's thumbnail and aspect ratio, writes e.g. "Slide 3 / 10", and sets the
    /// arrows. The parameter hides the field; the page must have a thumbnail entry with a texture.
    /// </summary>
    private void SetPageController(int focusPage)
    {
        var texture = pageThumbnailDict[focusPage].thumbNailImage.texture;
        pageControllerThumbnail.texture = texture;
        pageControllerThumbnailAspectFitter.aspectRatio = (float)texture.width / texture.height;
        pageControllerSlideNumTxt.text = slideString + " " + focusPage.ToString() + " / " + GameDataCtx.InteractiveLessonReadingBook.totalPageNum.ToString();

        // With a one-page book this first branch applies, and ShowNeigborPage's own bounds check
        // stops any move past the end.
        if (focusPage == 1)
        {
            prevBtn.interactable = false;
            nextBtn.interactable = true;
            isPrevBtnInteractable = false;
            isNextBtnInteractable = true;
        }
        else if (focusPage == GameDataCtx.InteractiveLessonReadingBook.totalPageNum)
        {
            prevBtn.interactable = true;
            nextBtn.interactable = false;
            isPrevBtnInteractable = true;
            isNextBtnInteractable = false;
        }
        else
        {
            prevBtn.interactable = true;
            nextBtn.interactable = true;
            isPrevBtnInteractable = true;
            isNextBtnInteractable = true;
        }

        // Arrow colour follows the button state: arrowColors[0] when enabled, [1] when not.
        if (prevBtn.interactable)
        {
            prevArrowImg.color = arrowColors[0];
        }
        else
        {
            prevArrowImg.color = arrowColors[1];
        }

        if (nextBtn.interactable)
        {
            nextArrowImg.color = arrowColors[0];
        }
        else
        {
            nextArrowImg.color = arrowColors[1];
        }
    }


    /// <summary>
    /// Set when a drag begins so Update stops snapping and the page buttons ignore clicks.
    /// </summary>
    public void OnStartDrag()
    {
        isBookViewDragging = true;
    }

    /// <summary>
    /// on Pointer Up of Book view scrollrect
    /// </summary>
    /// <returns>if is finished swiping one page</returns>
    public bool OnEndDrag()
    {
        // A release without a recorded drag start changes nothing and reports false.
        if (!isBookViewDragging)
        {
            return false;
        }
        isBookViewDragging = false;

        //check the focus page 
        bookViewScrollRect.StopMovement();
        var newFocusPage = focusPage;
        float minDist = float.MaxValue;

        // Picks the loaded page whose world x is closest to the centre marker; with <=, a tie goes
        // to the later child.
        foreach (Transform child in bookViewScrollContent)
        {
            float dist = Mathf.Abs(child.GetComponent<RectTransform>().position.x - bookViewCenter.position.x);
            if (dist <= minDist)
            {
                minDist = dist;
                newFocusPage = child.GetComponent<ScrollPageInfo>().page;
            }
        }

        //change focus page
        var isSwipePage = false;
        if (newFocusPage != focusPage)
        {
            isSwipePage = true;
            // The page being left has its zoom reset and its inner scrolling turned off on both
            // axes before the neighbours are reloaded.
            GetLoadedScrollPageInfo(focusPage).EndAndResetZoom();
            GetLoadedScrollPageInfo(focusPage).pageScrollRect.horizontal = false;
            GetLoadedScrollPageInfo(focusPage).pageScrollRect.vertical = false;

            LoadAndUnLoadNeigborPages(newFocusPage, focusPage);

            BehaviourAfterChangePage(newFocusPage);
        }
        return isSwipePage;
    }

    #endregion

    #region UI Layout

    /// <summary>
    /// Any press closes the thumbnail panel and restarts the auto-hide countdown.
    /// </summary>
    public void OnPointerDown(UnityEngine.EventSystems.BaseEventData data)
    {
        //not change page
        thumbnailPanel.SetActive(false);
        uiFadeOutTimer = uiLayoutAutoFadeOutTime;
    }

    public bool GetIsBookViewDragging()
    {
        return isBookViewDragging;
    }

    #endregion

    #region Load and unload
    /// <summary>
    /// unload the page two far away from the new focus page, and load the one next to the new focus page
    /// </summary>
    /// <param name="focusPage">targeted page number</param>
    /// <param name="prevPage">previous page number</param>
    private void LoadAndUnLoadNeigborPages(int focusPage, int prevPage)
    {
        if (focusPage == prevPage)
        {
            return;
        }
        if (focusPage - prevPage < 0)
        {
            if (focusPage > 1 && focusPage < GameDataCtx.InteractiveLessonReadingBook.totalPageNum - 1)
            {
                ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, focusPage - 1, true);
                UnloadNotFocusPage(focusPage);

            }
        }
        else if (focusPage - prevPage > 0)
        {
            if (focusPage < GameDataCtx.InteractiveLessonReadingBook.totalPageNum && focusPage > 2)
            {
                ShowAndLoadPage(GameDataCtx.InteractiveLessonReadingBook.uuid, focusPage + 1, false);
                UnloadNotFocusPage(focusPage);
            }
        }
    }

    #endregion

    #region Getter

    public int GetFocusPageNum()
    {
        return focusPage;
    }

    /// <summary>
    /// Linear search of the loaded pages; returns null when the page is not loaded, and callers
    /// that dereference the result need the focus page to be loaded.
    /// </summary>
    public ScrollPageInfo GetLoadedScrollPageInfo(int loadedPage)
    {
        ScrollPageInfo ret = null;
        foreach (Transform child in bookViewScrollContent)
        {
            if (child.GetComponent<ScrollPageInfo>().page == loadedPage)
            {
                ret = child.GetComponent<ScrollPageInfo>();
                break;
            }
        }
        return ret;
    }

    public ScrollRect GetFocusPageScrollRect()
    {
        return GetLoadedScrollPageInfo(focusPage).pageScrollRect;
    }

    /// <summary>
    /// At the inner page's right edge it counts as centred once content x is at or right of the
    /// page's slot; at the left edge, at or left of it. Returns false when neither edge is reached.
    /// </summary>
    public bool CheckIfFocusedPageCentered()
    {
        var isCentered = false;
        if (GetLoadedScrollPageInfo(focusPage).CheckIsReachedRightEdge() && !isCentered)
        {
            isCentered = bookViewScrollContentRect.anchoredPosition.x >= GetXPosOfPage(focusPage);
        }
        if (GetLoadedScrollPageInfo(focusPage).CheckIsReachedLeftEdge() && !isCentered)
        {
            isCentered = bookViewScrollContentRect.anchoredPosition.x <= GetXPosOfPage(focusPage);
        }

        return isCentered;
    }

    #endregion

    #endregion

    #region Thumbnail

    /// <summary>
    /// initialize thumbnails
    /// </summary>
    private void DownloadAndCreateThumbnails(int focusPage, int totalThumbnailNum, Action onFinished)
    {
        // Placeholders come first so highlighting and child-index lookups work before any image
        // arrives.
        CreateAllThumbnailEmpty(totalThumbnailNum);
        HighlightFocusedThumbnail(focusPage);
        DownloadAllThumbnailImageRecursive(totalThumbnailNum, onFinished);
    }

    private void DownloadEachThumbnailImage(string bookUuid, int page, Action onFinished = null)
    {
        // Child index page - 1 holds only because CreateAllThumbnailEmpty adds thumbnails in page
        // order to an emptied container.
        GameObject thumbnail = thumbnailContent.GetChild(page - 1).gameObject;

        string texturePath = string.Empty;
        Action<DownloadEnum.DownloadResultType> onDownloadBookDetailSuccess = new Action<DownloadEnum.DownloadResultType>((result) =>
        {
            Texture2D texture = GameUtil.Instance.GetTexture2DByPath(texturePath);
            thumbnail.GetComponent<TextbookThumbnail>().SetImage(texture);
            if (onFinished != null) onFinished();
        });
        TextbookDownloadManager.Instance.TryDownLoadAndGetPathBookDetail(bookUuid, page, TextbookDownloadManager.MaterialDetailPart.Thumbnail, onDownloadBookDetailSuccess, out texturePath);
    }

    /// <summary>
    /// Dictionary.Add throws for a page that already has an entry, so this expects an emptied
    /// dictionary and container.
    /// </summary>
    private void CreateAllThumbnailEmpty(int thumbNailCount)
    {
        for (int page = 1; page <= thumbNailCount; page++)
        {
            GameObject thisThumb = Instantiate(thumbnailPrefab, thumbnailContent);
            thisThumb.GetComponent<RectTransform>().sizeDelta = new Vector2(288, 162);
            thisThumb.GetComponent<TextbookThumbnail>().Init(this, page);
            pageThumbnailDict.Add(page, thisThumb.GetComponent<TextbookThumbnail>());

        }
    }

    /// <summary>
    /// download thumbnail, (recursive to not overload the server)
    /// </summary>
    private void DownloadAllThumbnailImageRecursive(int thumbNailCount, Action onAllFinished)
    {
        // Each completion advances the cursor and starts the next download, so only one thumbnail
        // request is active at a time. With 3 thumbnails: 1, then 2, then 3, then the cursor
        // reaches 4 and onAllFinished runs.
        Action onEachFinished = new Action(() =>
        {
            downloadThumbnailPage++;
            if (downloadThumbnailPage <= thumbNailCount)
            {
                DownloadAllThumbnailImageRecursive(thumbNailCount, onAllFinished);
            }
            else
            {
                print("Finished download all Thumbnails");
                if (onAllFinished != null) onAllFinished();
            }
        });

        if (downloadThumbnailPage <= thumbNailCount)
        {
            DownloadEachThumbnailImage(GameDataCtx.InteractiveLessonReadingBook.uuid, downloadThumbnailPage, onEachFinished);
        }
    }

    /// <summary>
    /// Both lookups throw KeyNotFoundException if the page has no thumbnail entry.
    /// </summary>
    private void HighlightFocusedThumbnail(int focusPage)
    {
        pageThumbnailDict[focusPage].HighlightThumbnail();
    }

    private void UnhighlightFocusedThumbnail(int notFocusPage)
    {
        pageThumbnailDict[notFocusPage].UnhighlightThumbnail();
    }

    #endregion

    #region Init Mission List

    /// <summary>
    /// Keeps a copy of the downloaded list in GameDataCtx so a return from a game can rebuild the
    /// buttons without a request; a failed request reports completion with no buttons built.
    /// </summary>
    private void DownloadAndInitMissionList(string uuid, Action onFinished)
    {
        Action<List<CRMaterialQuestionDetails>> onDownloadListSuccess = new Action<List<CRMaterialQuestionDetails>>((detailList) =>
        {
            GameDataCtx.CRMaterialQuestionDetaiList = new List<CRMaterialQuestionDetails>(detailList);
            InitStoredMissionList(GameDataCtx.CRMaterialQuestionDetaiList, onFinished);
        });

        Action<AccountManager.ErrorType> onDownloadListFail = new Action<AccountManager.ErrorType>((errortype) =>
        {
            if (onFinished != null) onFinished();
        });

        AccountManager.Instance.GetClassroomQuestionList(uuid, onDownloadListSuccess, onDownloadListFail);
    }

    /// <summary>
    /// Creates one button per question in list order, then reports completion synchronously.
    /// </summary>
    private void InitStoredMissionList(List<CRMaterialQuestionDetails> questionDetails, Action onFinished)
    {
        foreach (CRMaterialQuestionDetails q in questionDetails)
        {
            MissionButtonController qb = Instantiate(missionPrefab, missionParent).GetComponent<MissionButtonController>();
            qb.Init(q, this);
            missionButtonControllers.Add(qb);
        }

        if (onFinished != null)
        {
            onFinished();
        }
    }

    #endregion

    #region Mission Behaviour

    //panel to play
    public void PrepareToPlayQuestion(CRMaterialQuestionDetails details)
    {
        toPlayQuestionDetails = details;
        // Records the question's order as the chosen stage before the description panel opens.
        AccountManager.Instance.ChosenStageNum = details.order;
        OpenDescriptionPanel(details.info);
    }

    /// <summary>
    /// Shows the objective alone when there is no image-and-text entry or the first entry has
    /// neither image nor text; otherwise shows the objective with the first entry. An empty
    /// current-language objective falls back to the root language.
    /// </summary>
    private void OpenDescriptionPanel(QuestionInStagePopupInfo qstInfo)
    {
        print("question info ::" + qstInfo.imagesAndText.Count);

        if (qstInfo.imagesAndText.Count == 0)
        {
            // if there's no image text
            var up = qstInfo.objective.GetCurrentLangValue();
            if(!string.IsNullOrEmpty(up))
                SetNoImageTextDescriptionPanel(up);
            else
                SetNoImageTextDescriptionPanel(qstInfo.objective.GetValue(GameSetting.GetRootLanguage()), true);
        }

        // if there's still no image and text
        else if (qstInfo.imagesAndText.Count > 0)

        {
            if (string.IsNullOrEmpty(qstInfo.imagesAndText[0].image.GetCurrentLangValue()) &&
                    string.IsNullOrEmpty(qstInfo.imagesAndText[0].text.GetCurrentLangValue()))
            {
                // if there's no image and text
                var up = qstInfo.objective.GetCurrentLangValue();
                if (!string.IsNullOrEmpty(up))
                    SetNoImageTextDescriptionPanel(qstInfo.objective.GetCurrentLangValue());
                else
                    SetNoImageTextDescriptionPanel(qstInfo.objective.GetValue(GameSetting.GetRootLanguage()), true);
            }
            else // stage with image and text
            {
                print("stageInfo.imagesAndText [0].image :: " + qstInfo.imagesAndText[0].image.GetCurrentLangValue());
                print("stageInfo.imagesAndText [0].text :: " + qstInfo.imagesAndText[0].text.GetCurrentLangValue());

                if (string.IsNullOrEmpty(qstInfo.imagesAndText[0].image.GetCurrentLangValue()) &&
                    !string.IsNullOrEmpty(qstInfo.imagesAndText[0].text.GetCurrentLangValue()))
                {
                    stageDescriptionPanel.gameObject.SetActive(true);
                }
                else
                {
                    stageDescriptionPanel.gameObject.SetActive(true);
                }

                var up = qstInfo.objective.GetCurrentLangValue();
                if (!string.IsNullOrEmpty(up))
                    stageDescriptionPanel.SetObjectiveText(qstInfo.objective.GetCurrentLangValue());
                else
                    stageDescriptionPanel.SetObjectiveText(qstInfo.objective.GetValue(GameSetting.GetRootLanguage()));

                // Only a null current-language text falls back to the root language for text and
                // image; an empty string is passed through as is.
                if (qstInfo.imagesAndText[0].text.GetCurrentLangValue() != null)
                {
                    stageDescriptionPanel.SetImageText(qstInfo.imagesAndText[0].text.GetCurrentLangValue(),
                        qstInfo.imagesAndText[0].image.GetCurrentLangValue());
                }
                else // else use the root language
                {
                    stageDescriptionPanel.SetImageText(qstInfo.imagesAndText[0].text.GetValue(GameSetting.GetRootLanguage()),
                        qstInfo.imagesAndText[0].image.GetValue(GameSetting.GetRootLanguage()), true);
                }
            }
        }
    }

    /// <summary>
    /// Fills the panel with the objective, empty text and the default stage image; isRootLanguage
    /// is forwarded.
    /// </summary>
    private void SetNoImageTextDescriptionPanel(string objective, bool isRootLanguage = false)
    {
        print("no image and text ");
        stageDescriptionPanel.gameObject.SetActive(true);
        stageDescriptionPanel.SetObjectiveText(objective);
        stageDescriptionPanel.SetImageText("", GameDataConstant.defaultStageImagePopUp, isRootLanguage);
    }

    /// <summary>
    /// The background overlay is shown and hidden together with the question list.
    /// </summary>
    public void ShowHideMissionPanel(bool isShow)
    {
        missionListPanel.SetActive(isShow);
        backgroundOverlay.SetActive(isShow);
    }

    private void LoadAndPlayQuestion(CRMaterialQuestionDetails toPlayQuestion)
    {
        // These values let the next InitAndOpenBook restore the page and rebuild the question list
        // from GameDataCtx instead of downloading it.
        GameDataCtx.InteractiveLessonReadingBook.currentFocusPage = focusPage;
        GameDataCtx.InteractiveLessonReadingBook.isBackFromGame = true;

        GameDataCtx.SelectedClassroomQuestionDetails = toPlayQuestion;
        print("playerNum: " + toPlayQuestion.noOfPlayers);

        if (toPlayQuestion.noOfPlayers == 1)
        {
            GameDataCtx.CurrentInGameGameMode = GameDataCtx.InGameGameMode.ClassroomQuestion;
            GameDataCtx.isSinglePlayer = true;
            GameManager.LoadGameScene(GameDataCtx.InGameGameMode.ClassroomQuestion);
        }
        else
        {
            GameDataCtx.CurrentInGameGameMode = GameDataCtx.InGameGameMode.ClassroomMultiplayer;
            GameDataCtx.isSinglePlayer = false;
            // Exactly two players gives play mode 2; any other count above one, e.g. 3, gives 4.
            AccountManager.Instance.ClassroomCollabChosenPlayMode =
            (ClassroomCollabQuestionSelectionPanelManager.PlayMode)(toPlayQuestion.noOfPlayers == 2 ? 2 : 4);

            ClassroomCollabQuestionSelectionPanelManager.Difficulty difficulty;
            // Unrecognised difficulty strings fall back to random.
            switch (toPlayQuestion.difficulty)
            {
                case "random":
                    difficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.random;
                    break;
                case "easy":
                    difficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.easy;
                    break;
                case "intermediate":
                    difficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.intermediate;
                    break;
                case "hard":
                    difficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.hard;
                    break;
                default:
                    difficulty = ClassroomCollabQuestionSelectionPanelManager.Difficulty.random;
                    break;
            }
            AccountManager.Instance.ClassroomCollabChosenDifficulty = difficulty;
            GameManager.LoadGameScene(GameDataCtx.InGameGameMode.ClassroomMultiplayer);

        }
    }

    #endregion

    #region TextbookUIController

    //called by whole screen click button
    public void ToggleUILayout()
    {
        // The visibility of the top-right buttons stands for the whole layout's current state.
        FadeInOutLayout(!rightTopBtns.activeSelf);
    }

    /// <summary>
    /// A fade-in also restarts the auto-hide timer; a running fade is stopped first so only one
    /// coroutine drives the controls.
    /// </summary>
    private void FadeInOutLayout(bool isFadeIn)
    {
        if (isFadeIn)
        {
            uiFadeOutTimer = uiLayoutAutoFadeOutTime;
        }

        if (uiFadeCoroutineHdle != null)
            StopCoroutine(uiFadeCoroutineHdle);

        uiFadeCoroutineHdle = StartCoroutine(FadeInOutCoroutine(isFadeIn));
    }

    IEnumerator FadeInOutCoroutine(bool isFadeIn)
    {
        if (isFadeIn)
        {
            // Objects are activated before their animators play, since an inactive object's
            // Animator does not play.
            rightTopBtns.SetActive(true);
            pageController.SetActive(true);
            rightTopBtns.GetComponent<Animator>().Play("RightTopBtnsFadeIn");
            pageController.GetComponent<Animator>().Play("PageControllerFadeIn");
        }
        else
        {
            rightTopBtns.GetComponent<Animator>().Play("RightTopBtnsFadeOut");
            pageController.GetComponent<Animator>().Play("PageControllerFadeOut");
        }
        yield return new WaitForSeconds(toggleLayoutAnimLength);

        // Deactivation waits until the fade-out animation has had its time to play.
        if (!isFadeIn)
        {
            rightTopBtns.SetActive(false);
            pageController.SetActive(false);
        }
        uiFadeCoroutineHdle = null;
    }
    #endregion

    #region Button Behaviours

    public void OnPrevPageBtnClick()
    {
        // Clicks during a drag are ignored; otherwise the idle timer resets even when the arrow is
        // disabled.
        if (isBookViewDragging)
            return;
        uiFadeOutTimer = uiLayoutAutoFadeOutTime;
        if (!isPrevBtnInteractable) return;
        ShowNeigborPage(true);
        thumbnailPanel.SetActive(false);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnNextPageBtnClick()
    {
        if (isBookViewDragging)
            return;

        uiFadeOutTimer = uiLayoutAutoFadeOutTime;
        if (!isNextBtnInteractable) return;
        ShowNeigborPage(false);
        thumbnailPanel.SetActive(false);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnToggleThumbnailPanelBtnClick()
    {
        uiFadeOutTimer = uiLayoutAutoFadeOutTime;
        thumbnailPanel.SetActive(!thumbnailPanel.activeSelf);
        // When the panel opens during a fade, a fade-in is restarted so the controls stay up with
        // it; Update will not auto-hide while the panel is open.
        if (thumbnailPanel.activeSelf && uiFadeCoroutineHdle != null)
        {
            FadeInOutLayout(true);
        }
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnMissionBtnClick()
    {
        ShowHideMissionPanel(true);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnMissionPanelCloseBtnClick()
    {
        ShowHideMissionPanel(false);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnStageDescPanelStartBtnClick()
    {
        Action<JSONNode> onDownloadJsonSuccess = new Action<JSONNode>((qstDetailJson) =>
        {
            print("Question Detail Json: " + qstDetailJson.ToString());
            TextbookDownloadManager.SaveQuestionJsonToCache(toPlayQuestionDetails, qstDetailJson);
            LoadAndPlayQuestion(toPlayQuestionDetails);
        });

        // The loading screen stays up through the scene load; only the failure path hides it
        // again.
        TextbookCanvasController.Instance.loadingScreen.gameObject.SetActive(true);
        Action<AccountManager.ErrorType> onFail = new Action<AccountManager.ErrorType>((errortype) =>
        {
            TextbookCanvasController.Instance.loadingScreen.gameObject.SetActive(false);
            // Retry reruns this handler for the same remembered question.
            GameManager.PopupGeneralNetworkErrorPanel(canClose: false, canRetry: true, contentStrKey: "SERVER_CONNECTION_FAILED",
                closeAction: null, retryAction: new Action(() =>
                {
                    OnStageDescPanelStartBtnClick();
                }));
        });

        // A cached question file skips the request and starts the game at once; otherwise the
        // downloaded detail is cached before playing.
        if (File.Exists(TextbookDownloadManager.GetJsonFilResourcerPath(toPlayQuestionDetails.uuid, toPlayQuestionDetails.uuid + ".json")))
        {
            LoadAndPlayQuestion(toPlayQuestionDetails);
            print("Load Question form cache: uuid: " + toPlayQuestionDetails.uuid);

        }
        else
        {
            AccountManager.Instance.GetClassroomQuestionDetail(toPlayQuestionDetails.uuid, onDownloadJsonSuccess, onFail);
        }

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnStageDescPanelCloseBtnClick()
    {
        stageDescriptionPanel.gameObject.SetActive(false);
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    public void OnExitBtnClick()
    {
        //*store current page
        CloseBook();
        AudioManager.Instance.PlayGeneralConfirmSFX();
    }

    #endregion
}
