/*
 * Pages through a three-page mission introduction. Enabling the panel returns it to page 1, and
 * the arrow handlers move one page at a time within 1 to MAX_PAGE. Each move redraws the caption,
 * one or two tip lines, the image and the arrows from tables indexed by page. The start button is
 * interactable only on the last page, and it closes the panel.
 */
using Dallatix.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CRCollabMissionDescriptionPanelManager : MonoBehaviour
{
    #region Const & Static Fields

    /// <summary>
    /// Must match the length of the caption key array, the number of tip dictionary entries and the
    /// length of descImgSpriteArr, all of which are indexed by page.
    /// </summary>
    private const int MAX_PAGE = 3;

    /// <summary>
    /// Indexed by page minus one, since pages start at 1.
    /// </summary>
    private static readonly string[] DESC_IMG_STR_KEY_ARR_BY_PAGE = new string[]
    {
        "CS_REACH_THE_GOAL", "CS_COLLAB_WORK_WITH_TEAMMATE", "CS_COLLAB_USE_WAIT"
    };

    private static readonly Dictionary<int, string[]> BOTTOM_TIPS_STR_KEY_DICT_BY_PAGE_BY_LINE = new Dictionary<int, string[]>()
    {
        { 1, new string[] { "CS_COLLAB_INTRO_PLAYMODE_MISSION_DESC_REACH_GOAL", "CS_COLLAB_INTRO_PLAYMODE_MISSION_DESC_SIMPLEST_SOLUTION" } },
        { 2, new string[] { "CS_COLLAB_INTRO_PLAYMODE_MISSION_DESC_HELP_TEAMMATES", string.Empty } },
        { 3, new string[] { "CS_COLLAB_INTRO_PLAYMODE_MISSION_DESC_WAIT_UNTIL", string.Empty } },
    };

    #endregion Const & Static Fields

    #region Stage Components

    public ClassroomGameSceneUIManager gameSceneUIManager;

    public Sprite[] descImgSpriteArr;

    #endregion Stage Components

    #region Unity UI Components

    [Header("UI components")]
    public Image descImg;
    public GameObject leftArrowBtnObj;
    public GameObject rightArrowBtnObj;
    public Button startBtn;
    public GameObject bottomTipsLine2Obj;

    [Header("Localisation")]
    public Text descImgText;
    public Text bottomTipsTextLine1;
    public Text bottomTipsTextLine2;

    #endregion Unity UI Components

    #region Fields

    /// <summary>
    /// The 1-based current page, always between 1 and MAX_PAGE.
    /// </summary>
    private int currentPage = 1;

    #endregion Fields

    #region Unity Functions

    private void OnEnable()
    {
        currentPage = 1;
        UpdatePageContent();
    }

    #endregion Unity Functions

    #region Functions

    private void SetTextByPage(int page)
    {
        string descImgStrKey = DESC_IMG_STR_KEY_ARR_BY_PAGE[page - 1];
        string bottomTipsStrKeyLine1 = BOTTOM_TIPS_STR_KEY_DICT_BY_PAGE_BY_LINE[page][0];
        string bottomTipsStrKeyLine2 = BOTTOM_TIPS_STR_KEY_DICT_BY_PAGE_BY_LINE[page][1];

        var localisationDict = new Dictionary<Text, string>()
        {
            { descImgText, descImgStrKey },
            { bottomTipsTextLine1, bottomTipsStrKeyLine1},
        };

        if (bottomTipsStrKeyLine2 != string.Empty)
        {
            bottomTipsLine2Obj.SetActive(true);
            localisationDict.Add(bottomTipsTextLine2, bottomTipsStrKeyLine2);
        }
        else
        {
            bottomTipsLine2Obj.SetActive(false);
        }

        Singleton<LanguageManager>.Instance.SetWord(localisationDict);
    }

    private void SetDescriptionImageSpriteByPage(int page)
    {
        descImg.sprite = descImgSpriteArr[page - 1];
    }

    private void SetArrowsActive(bool isShowLeft, bool isShowRight)
    {
        leftArrowBtnObj.SetActive(isShowLeft);
        rightArrowBtnObj.SetActive(isShowRight);
    }

    private void UpdatePageContent()
    {
        SetTextByPage(currentPage);
        // The left arrow is hidden on page 1 and the right arrow on the last page; page 2 of 3
        // shows both.
        SetArrowsActive(currentPage != 1, currentPage != MAX_PAGE);
        SetDescriptionImageSpriteByPage(currentPage);
        startBtn.interactable = currentPage == MAX_PAGE;
    }

    private void ShowNeighborPage(bool isGoPrev)
    {
        if (isGoPrev)
        {
            // At either end nothing changes and no redraw happens.
            if (currentPage == 1) { return; }
            currentPage--;
        }
        else
        {
            if (currentPage == MAX_PAGE) { return; }
            currentPage++;
        }

        UpdatePageContent();
    }

    #endregion Functions

    #region Event Functions

    public void OnPreArrowBtnClick()
    {
        ShowNeighborPage(true);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnNextArrowBtnClick()
    {
        ShowNeighborPage(false);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnStartBtnClick()
    {
        // Because the panel is disabled, the next OnEnable starts again at page 1.
        this.gameObject.SetActive(false);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    #endregion Event Functions
}
