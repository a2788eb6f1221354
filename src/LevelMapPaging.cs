/*
 * Tracks which stage page of a horizontally scrolling map is in view and keeps the arrows and
 * stage labels in step. Start picks the scroll view and anchor table for the chosen level: six
 * pages for Level1, seven otherwise. UpdatePaging turns the scroll position into a page number.
 * ArrowClicked and JumpToPage snap the scroll to a page's anchor and then run UpdatePaging again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMapPaging : MonoBehaviour
{
    ScrollRect currentScrollRect;
    public ScrollRect gameStageOneScrollRect;
    public ScrollRect gameStageTwoScrollRect;
    public Text stageNumText;
    public Text stageNameText;
    public GameObject leftArrow;
    public GameObject rightArrow;

    public LevelMapManager levelMapManager;

    private int currentPageNum;
    /// <summary>
    /// Normalized scroll positions that centre each page, indexed by page number. The number of
    /// pages equals the array length.
    /// </summary>
    private float[] levelOneNormPosition = { 0, 0.21f, 0.405f, 0.625f, 0.810f, 1.0f};
    private float[] levelTwoNormPosition = { 0, 0.176f, 0.34f, 0.507f, 0.668f, 0.832f, 1.0f };
    private float[] normPosition;
    void Start()
    {
        if (AccountManager.instance.ChosenLevelKey == (int)LCEnum.ChapterType.Level1)
        {
            currentScrollRect = gameStageOneScrollRect;
            normPosition = levelOneNormPosition;
        } else
        {
            currentScrollRect = gameStageTwoScrollRect;
            normPosition = levelTwoNormPosition;
        }
    }

    public void UpdatePaging()
    {
        // 0 is the left end of the content and 1 is the right end.
        float xPosn = currentScrollRect.horizontalNormalizedPosition;
        leftArrow.SetActive(true);
        rightArrow.SetActive(true);

        if(AccountManager.instance.ChosenLevelKey == (int)LCEnum.ChapterType.Level1)
        {
            // Thresholds lie between neighbouring anchors, so a free scroll picks the nearest
            // page; e.g. 0.3 is under 0.45 and gives page 2.
            if(xPosn < 0.085f)
            {
                leftArrow.SetActive(false);
                currentPageNum = 0;
            }
            else if (xPosn < 0.25f)
            {
                currentPageNum = 1;
            }
            else if(xPosn < 0.45f)
            {
                currentPageNum = 2;
            }
            else if (xPosn < 0.65f)
            {
                currentPageNum = 3;
            }
            else if (xPosn < 0.85f)
            {
                currentPageNum = 4;
            }
            else
            {
                currentPageNum = 5;
                rightArrow.SetActive(false);
            }
        } else {
            // Same mapping for the seven-page map; e.g. 0.6 is past 0.56 but under 0.73, so page
            // 4.
            if (xPosn < 0.075f)
            {
                leftArrow.SetActive(false);
                currentPageNum = 0;
            }
            else if (xPosn < 0.23f)
            {
                currentPageNum = 1;
            }
            else if (xPosn < 0.39f)
            {
                currentPageNum = 2;
            }
            else if (xPosn < 0.56f)
            {
                currentPageNum = 3;
            }
            else if (xPosn < 0.73f)
            {
                currentPageNum = 4;
            }
            else if (xPosn < 0.89f)
            {
                currentPageNum = 5;
            } else
            {
                currentPageNum = 6;
                rightArrow.SetActive(false);
            }
        }
        UpdateTexts();
    }

    public void UpdateTexts()
    {
        // Both arrays are indexed by page number, so each needs an entry for every page of the
        // map.
        string[] stageNumTexts = levelMapManager.GetStageNumTexts();
        stageNumText.text = stageNumTexts[currentPageNum];
        string[] stageNameTexts = levelMapManager.GetStageNameTexts();
        stageNameText.text = stageNameTexts[currentPageNum];
    }

    /// <summary>
    /// Relies on the arrows being hidden at the ends to keep currentPageNum inside normPosition.
    /// </summary>
    public void ArrowClicked(bool isLeft)
    {
        if(isLeft)
        {
            currentPageNum--;
        } else
        {
            currentPageNum++;
        }
        currentScrollRect.horizontalNormalizedPosition = normPosition[currentPageNum];
        UpdatePaging();
    }

    /// <summary>
    /// pageNum is used as an index without a bounds check, so it must be a valid page for the
    /// current map.
    /// </summary>
    public void JumpToPage(int pageNum)
    {
        Debug.Log("page num::" + pageNum);
        currentPageNum = pageNum;
        currentScrollRect.horizontalNormalizedPosition = normPosition[currentPageNum];
        UpdatePaging();
    }
}
