/*
 * Lays out the chapter cards side by side, pages between them with arrows or swipes, and animates
 * each move. InitPanels collects the children of chapterParent, spaces them panelOffset apart and
 * jumps straight to the start page. Swipe logs the gesture for analytics and hands a clamped index
 * to MoveToPage, which sets the target scroll offset, the overlays, the draw order and which
 * arrows show. Update then eases screenPosition toward that target each frame, repositions every
 * card from it, and scales the focused card to full size and the others to 0.8.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterPanelPaging : MonoBehaviour {
    /// <summary>
    /// Filled by InitPanels in child order. Index i always refers to the same card, even after the
    /// sibling order changes.
    /// </summary>
    List<RectTransform> chapterPanels;
    public Transform chapterParent;

    /// <summary>
    /// Horizontal distance between neighbouring cards in anchored units. It is also the scroll step
    /// for one page.
    /// </summary>
    public int panelOffset = 400;
    public GameObject leftArrow;
    public GameObject rightArrow;

    public int panelIndex;
    public float speed = 0.5f;
    public float scaleSpeed = 5;

    /// <summary>
    /// Current scroll offset added to every card's base x. Page n is centred when this equals
    /// -panelOffset * n.
    /// </summary>
    float screenPosition = 0;
    Vector3 normalSizeVector3 = new Vector3(1, 1, 1);
    Vector3 smallSizeVector3 = new Vector3(0.8f, 0.8f, 0.8f);

    /// <summary>
    /// Start value of the current easing step. It is overwritten every frame while animating, so
    /// the ease always covers the remaining distance.
    /// </summary>
    float lastScreenPosition = 0;
    /// <summary>
    /// Animation clock. MoveToPage resets it to 0 and Update advances it by deltaTime * speed.
    /// </summary>
    float lerpTimer = 0;
    /// <summary>
    /// Target scroll offset for panelIndex; e.g. panelOffset 400 and page 2 give -800.
    /// </summary>
    float lerpPage = 0;
    
    /// <summary>
    /// Resets paging so the next InitPanels starts from page 0. chapterPanels is created in
    /// InitPanels, so this expects InitPanels to have run.
    /// </summary>
    void OnDisable() {
        chapterPanels.Clear();
        panelIndex = 0;
        screenPosition = 0;
        leftArrow.SetActive(false);
    }
    /// <summary>
    /// Activates the screen and rebuilds the card list from chapterParent. initIndex is not clamped
    /// here.
    /// </summary>
    public void InitPanels(int initIndex = 0) {
        gameObject.SetActive(true);
        chapterPanels = new List<RectTransform>();
        foreach (Transform child in chapterParent) {
            chapterPanels.Add(child.GetComponent<RectTransform>());
        }

        for (int i = 0; i < chapterPanels.Count; i++) {
            chapterPanels[i].anchoredPosition = new Vector2(panelOffset * i, 0);
        }

        // Walking from the last card down to the first and moving each one to the end of the
        // sibling list leaves card 0 last, so it draws on top. MoveToPage then reorders the cards
        // around the focus.
        int currentIndex = chapterPanels.Count - 1;
        for (int i = currentIndex; i >= 0; i--) {
            chapterPanels[i].transform.SetAsLastSibling();
        }

        // The start page is snapped to at once, with no animation and not flagged as a manual
        // click.
        MoveToPage(initIndex, false, false);
    }

    /// <summary>
    /// Entry point for the arrow buttons. Direction 0 means previous; any other value means next.
    /// </summary>
    public void OnClickArrowSwipe(int direction)
    {
        Swipe(direction, true);
    }

    /// <summary>
    /// Logs the gesture, then moves one page. The analytics names depend on the selected program.
    /// Full Version splits into guest (no token, or IsGuestAccount 1) and signed-in; Explorer has
    /// its own names; other program types log nothing. isCalledByBtnClick chooses a Button tap
    /// event over a Swipe event.
    /// </summary>
    public void Swipe(int direction, bool isCalledByBtnClick) {
        if (direction == 0)
        {
            if (AccountManager.instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
            {
                if (!AccountManager.instance.GetHasToken() || AccountManager.Instance.IsGuestAccount == 1)
                {
                    if (isCalledByBtnClick)
                    {
                        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest",
"tap_FullVersionGuest_PreviousChapter");
                    }
                    else
                    {
                        PLLogManager.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Full Version Guest",
"swipe_FullVersionGuest_PreviousChapter");
                    }
                }
                else
                {
                    if (isCalledByBtnClick)
                    {
                        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version",
"tap_FullVersion_PreviousChapter");
                    }
                    else
                    {
                        PLLogManager.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Full Version",
"swipe_FullVersion_PreviousChapter");
                    }
                }
            }
            else if (AccountManager.instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
            {
                if (isCalledByBtnClick)
                {
                    PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram_PreviousChapter");
                }
                else
                {
                    PLLogManager.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Explorer Program", "Swipe_ExplorerProgram_PreviousChapter");
                }
            }
            // Clamped at the first page, so going back on page 0 still logs and calls MoveToPage
            // with 0 without moving.
            int newIndex = panelIndex - 1;
            if (newIndex < 0)
                newIndex = 0;
            MoveToPage(newIndex, isCalledByBtnClick, true);
        }
        else
        {
            if (AccountManager.instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion)
            {
                if (!AccountManager.instance.GetHasToken() ||  AccountManager.Instance.IsGuestAccount == 1)
                {
                    if (isCalledByBtnClick)
                    {
                        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version Guest",
"tap_FullVersionGuest_NextChapter");
                    }
                    else
                    {
                        PLLogManager.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Full Version Guest",
"swipe_FullVersionGuest_NextChapter");
                    }
                }
                else
                {
                    if (isCalledByBtnClick)
                    {
                        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Full Version",
    "tap_FullVersion_NextChapter");
                    }
                    else
                    {
                        PLLogManager.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Full Version",
"swipe_FullVersion_NextChapter");
                    }
                } 
            }
            else if (AccountManager.instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
            {
                if (isCalledByBtnClick)
                {
                    PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, "Explorer Program", "tap_ExplorerProgram_NextChapter");
                }
                else
                {
                    PLLogManager.instance.logEvent("Swipe", PLLog.TouchEventType.TouchEventTypeUnknown, "Explorer Program", "Swipe_ExplorerProgram_NextChapter");
                }
            }
            // Clamped at the last card; e.g. with 5 cards, Next on index 4 stays at 4.
            int newIndex = panelIndex + 1;
            if (newIndex >= chapterPanels.Count)
                newIndex = chapterPanels.Count - 1;
            MoveToPage(newIndex, isCalledByBtnClick, true);
        }
    }

	/// <summary>
	/// Sets the new page as the animation target. While GameDataCtx.isShowMissionHand is true,
	/// nothing changes at all, not even panelIndex, so paging is ignored.
	/// </summary>
	public void MoveToPage(int index, bool isManuallyClicked, bool hasAnim) {
        if (GameDataCtx.isShowMissionHand == true)
            return;

        leftArrow.SetActive(true);
        rightArrow.SetActive(true);
        panelIndex = index;
        // Restarting the clock lets Update animate again, since it only eases while lerpTimer is
        // under 0.3.
        lerpTimer = 0;
        lerpPage = panelOffset * panelIndex * -1;
        if (hasAnim)
        {
            // Animates from wherever the cards are now, which may be partway through a previous
            // move.
            lastScreenPosition = screenPosition;
        }
        else
        {
            // Without animation, the offset jumps to the target and the cards are placed now
            // rather than on the next Update.
            screenPosition = lerpPage;
            lastScreenPosition = lerpPage;
            UpdateChapterPanelsPos();
        }

		// Every card except the focused one gets its overlay. isManuallyClicked is passed through
		// to ChapterPanel.
		for (int i = 0; i < chapterPanels.Count; i++) {
			if (i != panelIndex) {
				chapterPanels[i].GetComponent<ChapterPanel>().ShowOverlay(true, isManuallyClicked);
			} else {
				chapterPanels[i].GetComponent<ChapterPanel>().ShowOverlay(false, isManuallyClicked);
			}
		}

        SetOverlay(panelIndex);

        // Arrow visibility follows the ends. Page 0 hides the left arrow and shows the right one
        // only if a second card exists; the last page hides the right arrow. With a single card,
        // index 0 takes the first branch, so both arrows are hidden.
        if(panelIndex == 0)
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(panelIndex < chapterPanels.Count - 1);
        }
        else if(panelIndex == chapterPanels.Count - 1)
        {
            leftArrow.SetActive(true);
            rightArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
            rightArrow.SetActive(true);
        }
	}

    /// <summary>
    /// Moves the left neighbour, then the right neighbour, then the focus to the end of the sibling
    /// list. Later siblings draw on top in Unity UI, so the focused card covers both neighbours and
    /// the right neighbour covers the left.
    /// </summary>
    void SetOverlay(int focusIndex) {
        if (focusIndex < 0 || focusIndex >= chapterPanels.Count)
            return;

        int leftIndex = focusIndex - 1;
        int rightIndex = focusIndex + 1;

        if (leftIndex >= 0) {
            chapterPanels[leftIndex].transform.SetAsLastSibling();
        }
        if (rightIndex < chapterPanels.Count) {
            chapterPanels[rightIndex].transform.SetAsLastSibling();
        }
        chapterPanels[focusIndex].transform.SetAsLastSibling();
    }

	void HideUnusedPanels() {
		for (int i = 0; i < chapterPanels.Count; i++) {
			if (i >= (panelIndex - 1) && i <= (panelIndex + 1)) {
                chapterPanels[i].gameObject.SetActive(true);
			} else {
                chapterPanels[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The Count check skips every frame after OnDisable has cleared the list.
	/// </summary>
	void Update() {
        if (chapterPanels.Count == 0)
        {
            return;
        }

        // With speed 0.5 at 60 fps, lerpTimer grows by about 0.008 per frame, so easing runs for
        // about 36 frames (0.6 s).
        lerpTimer += Time.deltaTime * speed;
        if (lerpTimer < 0.3f) {
            // lerpTimer * 3 climbs from 0 to just under 0.9. Each frame covers that growing
            // fraction of the distance left since the previous frame.
            screenPosition = Mathf.Lerp(lastScreenPosition, lerpPage, lerpTimer * 3);
            lastScreenPosition = screenPosition;
        }

        // Cards are repositioned every frame, even when no animation is running.
        UpdateChapterPanelsPos();

		for(int i=0; i<chapterPanels.Count; i++)
		{
			if (i == panelIndex) {
				// Closes a fixed fraction of the remaining gap each frame. scaleSpeed 5 at 60 fps
				// covers about 8% of the way to the target size per frame.
				chapterPanels[i].transform.localScale = Vector3.Lerp(chapterPanels[i].transform.localScale, normalSizeVector3, Time.deltaTime * scaleSpeed);
			} else {
                chapterPanels[i].transform.localScale = Vector3.Lerp(chapterPanels[i].transform.localScale, smallSizeVector3, Time.deltaTime * scaleSpeed);
			}
		}
	}

    /// <summary>
    /// Card i sits at screenPosition + panelOffset * i; e.g. screenPosition -800 and offset 400 put
    /// card 2 at 0 and card 3 at 400.
    /// </summary>
    void UpdateChapterPanelsPos() {
		for(int i=0; i<chapterPanels.Count; i++)
		{
            chapterPanels[i].anchoredPosition = new Vector2(screenPosition + (panelOffset*i), 0);
		}
    }
}
