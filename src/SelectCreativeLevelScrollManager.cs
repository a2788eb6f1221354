/*
 * Fills a scroll list with level rows fetched from the server: either the newest levels page by
 * page, or the most played in one request. A single isDownloading flag blocks overlapping
 * requests. It is set before a request, cleared one frame after rows are built, and after a
 * failure cleared only by the retry button. Responses go through a coroutine that optionally
 * destroys old rows, waits a frame, then creates one row per level. Ending a drag past the top
 * refreshes, and reaching the bottom of the newest list appends the next page.
 */
using Dallatix.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectCreativeLevelScrollManager : MonoBehaviour
{
    #region Used for Json Serialisation

    /// <summary>
    /// Page metadata and level list as returned by the server; this class reads only levelDatas and
    /// nextPageUrl.
    /// </summary>
    [System.Serializable]
    public class CreativeLevelContent
    {
        public int totalPageNum;

        public int perPageNum;

        public int currentPage;

        public int lastPage;

        public int currPageStart;

        public int currPageEnd;

        public string previousPageUrl;

        public string nextPageUrl;

        public List<CSQuestionDetails> levelDatas;
    }

    #endregion Used for Json Serialisation

    #region View Related

    public SelectCreativeLevelScrollUIManager uIManager;

    [Space(10)]
    public GameObject selectLevelBtnPrefab;
    public Transform selectLevelParent;

    #endregion View Related

    #region Data Related

    private ClassroomSelectLevelManager classroomSelectLevelManager;
    private ContentType contentType;

    private List<SelectCreativeLevelInfo> selectCreativeLevelInfoList = new List<SelectCreativeLevelInfo>();
    private CreativeLevelContent currentLevelContent;

    private bool isDownloading;

    /// <summary>
    /// Normalised scroll y above which ending a drag triggers a refresh; values above 1 mean the
    /// content was pulled past its top.
    /// </summary>
    public float refreshScrollYPos = 1.005f;
    /// <summary>
    /// Normalised y at or below which the next page is requested, meaning the view is at the
    /// bottom.
    /// </summary>
    public float loadNextScrollYPos = 0.001f;

    public enum ContentType
    {
        LatestMission, PopularMission
    }

    #endregion Data Related

    #region Unity Functions

    private void Start()
    {
    }

    private void Update()
    {
    }

    #endregion Unity Functions

    public void Init(ClassroomSelectLevelManager classroomSelectLevelManager, ContentType type)
    {
        this.classroomSelectLevelManager = classroomSelectLevelManager;
        this.contentType = type;

        // The first load runs without the loading canvas.
        GetNewContentByContentType(contentType, false);
    }

    /// <summary>
    /// needToDestroy true replaces all rows and false appends the page; pageUrl selects the page
    /// and defaults to empty.
    /// </summary>
    public void GetCreativeSpaceQuestionList(bool needToDestroy, string pageUrl = "", bool isShowLoadingScreen = true)
    {
        // Drops the call while a request is in flight, which also absorbs the repeated page
        // requests fired while the scroll sits at the bottom.
        if (isDownloading)
        {
            print("return");
            return;
        }

        // Retry clears the flag first, since it is still set after a failure, then repeats the
        // call with the same arguments.
        System.Action onPopUpRetryBtnClick = () =>
        {
            isDownloading = false;
            GetCreativeSpaceQuestionList(needToDestroy, pageUrl, isShowLoadingScreen);
        };

        // Stores the response before the coroutine runs, so both the row building and later
        // next-page requests read this content.
        System.Action<CreativeLevelContent> callBack = (content) =>
        {
            currentLevelContent = content;
            StartCoroutine(DestroyAndAddContentCoroutine(needToDestroy, currentLevelContent));
        };

        System.Action<AccountManager.ErrorType> errorCallBack = (errorType) =>
        {
            GameUtil.Instance.HideLoadingCanvas();
            GameManager.PopupGeneralNetworkErrorPanel(false, true, "SERVER_CONNECTION_FAILED", retryAction: () => onPopUpRetryBtnClick.Invoke());
        };

        isDownloading = true;

        if (isShowLoadingScreen)
        {   // for show loading screen when scroll
            GameUtil.Instance.ShowLoadingCanvas();
        }

        Singleton<AccountManager>.Instance.GetCreativeSpaceQuestionList(callBack, errorCallBack, pageUrl);
    }

    private void GetCreativeSpacePopularQuestionList(bool isShowLoadingScreen = true)
    {
        if (isDownloading)
        {
            print("return");
            return;
        }

        System.Action onPopUpRetryBtnClick = () =>
        {
            isDownloading = false;
            GetCreativeSpacePopularQuestionList(isShowLoadingScreen);
        };

        System.Action<CreativeLevelContent> callBack = (content) =>
        {
            currentLevelContent = content;
            // The popular list arrives as one response, so its rows always replace the old ones.
            StartCoroutine(DestroyAndAddContentCoroutine(true, currentLevelContent));
        };

        System.Action<AccountManager.ErrorType> errorCallBack = (errortype) =>
        {
            GameUtil.Instance.HideLoadingCanvas();
            GameManager.PopupGeneralNetworkErrorPanel(false, true, "SERVER_CONNECTION_FAILED", retryAction: () => onPopUpRetryBtnClick.Invoke());
        };

        isDownloading = true;

        if (isShowLoadingScreen)
        {   // for show loading screen when scroll
            GameUtil.Instance.ShowLoadingCanvas();
        }

        Singleton<AccountManager>.Instance.GetCreativeSpacePopularQuestionList(callBack, errorCallBack);
    }

    private IEnumerator DestroyAndAddContentCoroutine(bool needToDestroy, CreativeLevelContent newContent)
    {
        if (needToDestroy)
        {
            foreach (SelectCreativeLevelInfo selectCreativeLevelInfo in selectCreativeLevelInfoList)
            {
                Destroy(selectCreativeLevelInfo.gameObject);
            }

            selectCreativeLevelInfoList.Clear();
        }

        // Waits a frame so the destroyed rows are gone before new ones are added under the same
        // parent.
        yield return null;

        for (int i = 0; i < newContent.levelDatas.Count; i++)
        {
            SelectCreativeLevelInfo selectCreativeLevelInfo = Instantiate(selectLevelBtnPrefab, selectLevelParent).GetComponent<SelectCreativeLevelInfo>();
            // The loop index becomes the row's sibling index, which only the popular layout uses,
            // as its rank.
            selectCreativeLevelInfo.Init(currentLevelContent.levelDatas[i], classroomSelectLevelManager, this, contentType, i);

            selectCreativeLevelInfoList.Add(selectCreativeLevelInfo);
            selectCreativeLevelInfo.gameObject.SetActive(true);
        }

        StartCoroutine(ResetIsDownload());
    }

    /// <summary>
    /// Clears the flag only a frame after the rows are built, so scroll events caused by the new
    /// content in that frame cannot start another request.
    /// </summary>
    private IEnumerator ResetIsDownload()
    {
        yield return null;

        isDownloading = false;
        GameUtil.Instance.HideLoadingCanvas();
        classroomSelectLevelManager.uIManager.SetGeneralLoadingScreen(false);
    }

    private void GetNeighborCreativeSpaceQuestionList(string pageUrl = "")
    {
        // Both an empty url and the literal text null mean there is no further page.
        if (string.IsNullOrEmpty(pageUrl) || pageUrl == "null")
        {
            print("No more neighbor page");
            return;
        }

        print("getNeighbor");
        GetCreativeSpaceQuestionList(false, pageUrl);
    }

    private void RefreshQuestionList()
    {
        if (isDownloading)
            return;

        print("refresh");
        GetNewContentByContentType(contentType);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    private void GetNewContentByContentType(ContentType contentType, bool isShowLoadingScreen = true)
    {
        if(contentType == ContentType.LatestMission)
        {
            GetCreativeSpaceQuestionList(true, isShowLoadingScreen: isShowLoadingScreen);
        }
        else if(contentType == ContentType.PopularMission)
        {
            GetCreativeSpacePopularQuestionList(isShowLoadingScreen);
        }
    }

    public void OnScrollRectEndDrag(BaseEventData data)
    {
        // Checked only when a drag ends, so pulling down and releasing past the threshold
        // refreshes once.
        if (uIManager.quesitonScrollRect.normalizedPosition.y > refreshScrollYPos)
        {
            this.RefreshQuestionList();
        }
    }

    public ContentType GetContentType()
    {
        return this.contentType;
    }

    public void OnQuestionListScrollRectValueChanged(Vector2 pos)
    {
        // Ignores scroll events while the list has no rows, so no next-page request is made before
        // any content exists.
        if (selectLevelParent.childCount == 0)
            return;

        // Only the newest list is paged; reaching the bottom follows nextPageUrl and appends
        // without destroying.
        if (pos.y <= loadNextScrollYPos && contentType == ContentType.LatestMission)
        {
            GetNeighborCreativeSpaceQuestionList(currentLevelContent.nextPageUrl);
        }
    }
}
