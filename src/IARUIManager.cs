/*
 * Fills and animates the report screen for one level. Init sets the language font on every Text,
 * including inactive ones, and sets the localized labels. ShowSingleTabContent writes every page's
 * values from the level's report, chooses the spaceman sprite and color-disk step from the score,
 * and opens page 1. ShowPage switches the visible page, slides and fades it in, and on page 3
 * starts the knowledge-point bar when the slide ends. Each animation keeps its coroutine handle,
 * so starting it again first stops the one already running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IARUIManager : MonoBehaviour
{
    [System.Serializable]
    public class ContentsByLevelId
    {
        [System.Serializable]
        public class Content
        {
            public int levelId = -1;
            public Sprite levelIconSprite;
        }

        public List<Content> contents;

        /// <summary>
        /// Linear search that falls back to the first entry, or to an empty Content with level id
        /// -1 and no sprite when the list is empty.
        /// </summary>
        public Content GetContentByLevelId(int levelId)
        {
            foreach (Content content in contents)
            {
                if (content.levelId == levelId)
                {
                    return content;
                }
            }

            return ((contents.Count > 0) ? contents[0] : new Content());
        }
    }

    public IARManager iARManager;

    [Header("Layout")]
    public GameObject noDataLayout;
    public Text noDataTitleTxt;
    public Text noDataContentTxt;
    public Text playMissionBtnTxt;
    public ContentsByLevelId pageContentsByLevelId;

    [Space(5)]
    public GameObject lockedLayout;
    public Text lockedContentTxt;

    [Space(5)]
    public GameObject generalLoadingScreen;

    [Header("Left Objects")]
    public Text gradeTextTxt;
    public Text gradeTxt;
    public Text userNameTxt;
    public Text overallScoreTxt;
    public Text scoreNumeratorTxt;
    public Text scoreDenominatorTxt;
    public Text lastUpdatedAtTxt;

    [Space(5)]
    public Image spacemanImg;
    /// <summary>
    /// Overall scores are out of 100, so a score of 72 becomes 0.72.
    /// </summary>
    private const float overallScoreTotal = 100;
    public Sprite[] spacemanSpriteDrawer;

    public Image gradeColorMask;
    /// <summary>
    /// Fill targets for the color disk, indexed by GetGradeNum from 0 to 8, so the array needs nine
    /// entries.
    /// </summary>
    public float[] gradeColorDishSteps;
    /// <summary>
    /// Added to the lerp factor once per frame, for both the disk and the knowledge-point bar; at
    /// 0.1 the target is reached after about ten frames.
    /// </summary>
    public float gradeColorDishAnimSpeed = 0.1f;

    [Header("Page Controller")]
    public Vector2[] pageSlideAnchoredPoses;
    public float pageSlideStep = 10;
    public float fadeInStep = 0.1f;

    [Space(5)]
    public GameObject pageController;

    /// <summary>
    /// Index 0 is the previous button and index 1 the next button; the arrows use the same order.
    /// </summary>
    public Button[] pageButtons;
    public Image[] PageButtonArrows;
    /// <summary>
    /// Index 0 colors an active arrow and index 1 an arrow at the first or last page.
    /// </summary>
    public Color[] pageButtonArrowColorsDrawer;
    public Text pageNumTxt;
    public GameObject[] pageObjsDrawer;

    [Header("Page 1")]
    public Image levelIconImg;

    [Space(5)]
    public Text timeSpentTxt;
    public Text timeSpentHrTxt;
    public Text timeSpentHrUnitTxt;
    public Text timeSpentMinTxt;
    public Text timeSpentMinUnitTxt;

    public Text missionPlayedTxt;
    public Text missionPlayedDataTxt;
    public Text missionPlayedTotalTxt;

    public Text starCollectedTxt;
    public Text starCollectedDataTxt;
    public Text starCollectedTotalTxt;

    [Space(5)]
    public Text recommendationTxt;
    public Text recommandationContentTxt;

    [Header("Page 2")]
    public Text missionCompletenessTxt;

    [Space(5)]
    public Text completedTxt;
    public Text completedNumTxt;
    public Text completedPerTxt;

    [Space(5)]
    public Text attemptedTxt;
    public Text attemptedNumTxt;
    public Text attemptedPerTxt;
    public Text orLessTxt;

    [Space(5)]
    public Text notPlayedTxt;
    public Text notPlayedNumTxt;
    public Text notPlayedPerTxt;

    [Header("Page 3")]
    public Text knowledgePointTxt;
    public Text knowledgePointScoreTxt;
    public Text knowledgePointTotalTxt;
    public Image knoledgePointProgressBarMask;
    /// <summary>
    /// Target for the bar, kept until page 3 is shown.
    /// </summary>
    private float knowledgePointBarFillAmount;

    [Space(5)]
    public Text gradeBreakdownTxt;

    [Header("Page 4")]
    public Text tryImproveTxt;
    public Text tryImproveNameTxt;
    public Text tryImproveContentTxt;


    [Header("Others")]
    public List<GameObject> fadeInExceptionObjs;
    private Coroutine slideInPageCoroutineHandle;
    private Coroutine fadeInPageCoroutineHandle;
    private Coroutine fadeInGradeCoroutineHandle;
    private Coroutine knowledgePointBarCoroutineHandle;
    private Coroutine colorDiskAnimCoroutineHandle;
    private Coroutine refreshPage4ContentCoroutine;

    public void Init()
    {

        //Translate
        {
            Font levelFont = Singleton<LanguageManager>.Instance.GetFont();
            foreach (Text text in GetComponentsInChildren<Text>(true))
            {
                text.font = levelFont;
            }

            // The collection initializer calls Add, so each listed Text must be a distinct,
            // non-null object or this line throws.
            Dictionary<Text, string> words = new Dictionary<Text, string>
            {
                { gradeTextTxt, "IAR_GRADE" },
                { overallScoreTxt, "IAR_OVERALL_SCORE" },
                { timeSpentTxt, "IAR_TIME_SPENT" },
                { timeSpentHrUnitTxt, "IAR_HOUR" },
                { timeSpentMinUnitTxt, "IAR_MIN" },
                { missionPlayedTxt, "IAR_MISSION_PLAYED" },
                { starCollectedTxt, "IAR_COLLECTED" },
                { recommendationTxt, "IAR_RECOMMENDATION" },
                { missionCompletenessTxt, "IAR_MISSION_COMPLETENESS" },
                { knowledgePointTxt, "IAR_KNOWLEDGE_POINT_GAIN" },
                { gradeBreakdownTxt, "IAR_GRADE_BREAKDOWN" },
                { tryImproveTxt, "IAR_TRY_TO_IMPROVE" },
                { noDataTitleTxt, "IAR_NO_DATA" },
                { noDataContentTxt, "IAR_NO_DATA_CONTENT" },
                { playMissionBtnTxt, "IAR_PLAY_MISSION" },
                { lockedContentTxt, "IAR_GET_FULL_VERSION" },
                { orLessTxt, "IAR_OR_LESS" },
                { completedTxt, "IAR_THREE_STARS" },
                { attemptedTxt, "IAR_TWO_STARS" },
                { notPlayedTxt, "IAR_NOT_YET_PLAYED" }
            };
            Singleton<LanguageManager>.Instance.SetWord(words);

            // The denominator is fixed; only the numerator changes from level to level.
            scoreDenominatorTxt.text = " / " + overallScoreTotal.ToString();
            userNameTxt.text = Singleton<AccountManager>.Instance.DisplayName;
        }
        
    }

    public void ShowSingleTabContent(InAppReportJson.LevelTab level)
    {
        // Unity runs the coroutine body up to its first yield inside this call, so every field is
        // filled before the call returns.
        StartCoroutine(ShowSingleTabContentCoroutine(level));
    }

    private IEnumerator ShowSingleTabContentCoroutine(InAppReportJson.LevelTab level)
    {
        lockedLayout.SetActive(level.locked);
        // A locked level shows the locked layout; an unlocked level that has never been played
        // shows the no-data layout.
        noDataLayout.SetActive(!level.locked && !level.played);

        // When disabled, the page controller is hidden and the grade and page 1 appear without
        // animation.
        bool isDisable = level.locked || (!level.played);

        InAppReportJson.Report report = level.report;

        // The score is not clamped here; a negative score gets 0 from both grade helpers, which
        // selects sprite 0 and disk step 0.
        float scorePercent = report.score / overallScoreTotal;
        int gradeLevel = iARManager.GetGradeLevel(scorePercent);
        int gradeNum = iARManager.GetGradeNum(scorePercent);

        UpdateSpacemanSprite(gradeLevel);
        UpdateColorDisk(gradeNum);
        UpdateGrade(report.grade, !isDisable);

        // Negative scores are displayed as 0.
        scoreNumeratorTxt.text = (report.score < 0) ? "0" : report.score.ToString();

        lastUpdatedAtTxt.text = GetLastUpdateFormatedString(report.lastUpdateAt);
        
        SetPageControllerActive(!isDisable);

        levelIconImg.sprite = pageContentsByLevelId.GetContentByLevelId(level.levelId).levelIconSprite;
        string[] timeArry = GetTimeFormatedString(report.timeSpent);
        timeSpentHrTxt.text = timeArry[0];
        timeSpentMinTxt.text = timeArry[1];
        missionPlayedDataTxt.text = report.missionPlayed.ToString();
        starCollectedDataTxt.text = report.starCollected.ToString();
        missionPlayedTotalTxt.text = " / " + report.missionTotal;
        starCollectedTotalTxt.text = " / " + report.starTotal;
        recommandationContentTxt.text = report.recommendation;

        completedNumTxt.text = report.completeness.complete.numOfMission.ToString();
        completedPerTxt.text = report.completeness.complete.percentage + "%";
        attemptedNumTxt.text = report.completeness.attempted.numOfMission.ToString();
        attemptedPerTxt.text = report.completeness.attempted.percentage + "%";
        notPlayedNumTxt.text = report.completeness.notPlayedYet.numOfMission.ToString();
        notPlayedPerTxt.text = report.completeness.notPlayedYet.percentage + "%";


        knowledgePointScoreTxt.text = report.kpGained.ToString();
        knowledgePointTotalTxt.text = " / " + report.kpTotal.ToString(); ;
        // Only stored here; ShowPage starts the bar toward this value when page 3 slides in.
        knowledgePointBarFillAmount = ((float)report.kpGained / (float)report.kpTotal);
        knoledgePointProgressBarMask.fillAmount = 0;

        tryImproveNameTxt.text = report.tryToImprove.name;
        tryImproveContentTxt.text = report.tryToImprove.description;

        ShowPage(1, !isDisable);

        yield return new WaitForEndOfFrame();
        
    }

    private void UpdateSpacemanSprite(int spriteIndex)
    {
        spacemanImg.sprite = spacemanSpriteDrawer[spriteIndex];
    }

    private void UpdateColorDisk(int step)
    {
        if(colorDiskAnimCoroutineHandle != null)
        {
            StopCoroutine(colorDiskAnimCoroutineHandle);
        }
        
        colorDiskAnimCoroutineHandle = StartCoroutine(UpdateColorDiskCoroutine(step));
    }

    private IEnumerator UpdateColorDiskCoroutine(int step)
    {
        float targetStep = gradeColorDishSteps[step];
        float accuStep = 0;

        // Mathf.Lerp clamps its factor to 0..1, so once accuStep reaches 1 the fill equals
        // targetStep and the loop ends. The do-while always waits at least one frame, even when
        // the target is 0.
        do
        {
            gradeColorMask.fillAmount = Mathf.Lerp(0, targetStep, accuStep);
            yield return null;
            accuStep += gradeColorDishAnimSpeed;
        } while (gradeColorMask.fillAmount < targetStep);
    }

    private IEnumerator KnowledgePointBarCoroutine(float targetFill)
    {
        float accuStep = 0;

        // Grows the bar from zero to targetFill at the same speed as the disk.
        do
        {
            knoledgePointProgressBarMask.fillAmount = Mathf.Lerp(0, targetFill, accuStep);
            yield return null;
            accuStep += gradeColorDishAnimSpeed;
        } while (knoledgePointProgressBarMask.fillAmount < targetFill);
    }

    private void UpdateGrade(string grade, bool isFadeIn)
    {
        gradeTxt.text = grade;

        if (fadeInGradeCoroutineHandle != null)
        {
            StopCoroutine(fadeInGradeCoroutineHandle);
        }

        // Passes a step of 1 when there is no fade and fadeInStep otherwise, the same way as the
        // page fade.
        float target = !isFadeIn ? 1f : fadeInStep;
        fadeInGradeCoroutineHandle = StartCoroutine(GameManager.FadeInOutCoroutine(0, 1, target, gradeTxt.gameObject));
    }

    private void UpdatePageControllerUI(int currPage)
    {
        // Example: page 2 of 4 shows "2 / 4" with both buttons active; page 4 disables the next
        // button and gives its arrow color 1.
        pageNumTxt.text = currPage + " / " + iARManager.GetMaxPage();
        pageButtons[0].interactable = (currPage != 1);
        pageButtons[1].interactable = (currPage != iARManager.GetMaxPage());

        PageButtonArrows[0].color = pageButtonArrowColorsDrawer[(currPage == 1) ? 1 : 0];
        PageButtonArrows[1].color = pageButtonArrowColorsDrawer[(currPage == iARManager.GetMaxPage()) ? 1 : 0];
    }

    public void ShowPage(int pageNum, bool isShowAnim)
    {
        // Cleared on every page change, so the page 3 bar grows again on each visit.
        knoledgePointProgressBarMask.fillAmount = 0;
        int index = pageNum - 1;

        for (int i = 0; i < pageObjsDrawer.Length; i++)
        {
            bool isMatchIndex = i == index;
            pageObjsDrawer[i].SetActive(isMatchIndex);

            // This callback is only passed to the slide animation, so without animation the page 3
            // bar is not started.
            System.Action onComplete = () =>
            {
                if (pageNum == 3)
                {
                    if (knowledgePointBarCoroutineHandle != null)
                    {
                        StopCoroutine(knowledgePointBarCoroutineHandle);
                    }
                    knowledgePointBarCoroutineHandle = StartCoroutine(KnowledgePointBarCoroutine(knowledgePointBarFillAmount));
                }
            };

            // Only the matching page is positioned and faded; the other pages are only
            // deactivated.
            if (isMatchIndex)
            {
                if (slideInPageCoroutineHandle != null)
                {
                    StopCoroutine(slideInPageCoroutineHandle);
                }
                if (isShowAnim)
                {
                    slideInPageCoroutineHandle = StartCoroutine(GameManager.SlideInOutCoroutine(pageSlideAnchoredPoses[0], pageSlideAnchoredPoses[1], pageSlideStep, pageObjsDrawer[i], onComplete));
                }
                else
                {
                    // Without animation, the page is placed directly at its end position.
                    pageObjsDrawer[i].GetComponent<RectTransform>().anchoredPosition = pageSlideAnchoredPoses[1];
                }

                if (fadeInPageCoroutineHandle != null)
                {
                    StopCoroutine(fadeInPageCoroutineHandle);
                }
                float target = !isShowAnim ? 1f : fadeInStep;
                fadeInPageCoroutineHandle = StartCoroutine(GameManager.FadeInOutCoroutine(0, 1, target, pageObjsDrawer[i], exceptionalObjs: fadeInExceptionObjs));
            }

            UpdatePageControllerUI(pageNum);
        }
    }

    private void SetPageControllerActive(bool isActive)
    {
        pageController.SetActive(isActive);
    }

    private string[] GetTimeFormatedString(int timeSpentMilliSec)
    {
        // Returns whole hours and the minutes past the hour. Example: 3,725,000 ms is 3725 s and
        // 62 min, which gives "1" and "02"; 30,000 ms gives "0" and "01"; 0 gives "0" and "00".
        string[] strArry = new string[2];

        int temp = timeSpentMilliSec / 1000;

        int sec = temp;
        int min = sec / 60;
        int hour = min / 60;
        int num = min % 60;
        // Positive time under one minute shows one minute; zero or negative time shows "00".
        num = (timeSpentMilliSec <= 0) ? 0 : ((min < 1) ? 1 : num);
    
        strArry[0] = hour.ToString();
        strArry[1] = num.ToString("00");

        return strArry;
    }

    private string GetLastUpdateFormatedString(long lastUpdatedTimeStamp)
    {
        string lastUpdatedStr = Singleton<LanguageManager>.Instance.GetWord("IAR_LAST_UPDATED") + " " +
            GameManager.GetTimeFormatedStringFromTimeStamp(lastUpdatedTimeStamp, "IAR_TIME_AGO", string.Empty);

        return lastUpdatedStr;
    }
}
