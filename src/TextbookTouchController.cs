/*
 * Routes EventSystem drag and pointer events on the book view to one of two ScrollRects. The
 * horizontal book-view ScrollRect changes pages; the focused page's own ScrollRect pans a zoomed
 * page. The choice is made again on every drag event: the book view scrolls while the page is
 * unzoomed or pinned at an edge, and the page scrolls otherwise. Because control can switch
 * mid-drag, begin, drag and end calls are forwarded by hand so that each ScrollRect sees a
 * matching begin and end. A pointer counter keeps multi-finger gestures from ending drags early,
 * and a quick press without dragging toggles the UI layout.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextbookTouchController : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public TextbookEditModeController textbookEditModeController;
    public ScrollRect bookViewScrollRect;
    /// <summary>
    /// Set in Update when the focused page reports reaching an edge. It is cleared in OnEndDrag
    /// once the page leaves the edge, or in CheckIfZoomAndScrollBack. While true, even a zoomed
    /// page hands drags to the book view.
    /// </summary>
    private bool isPageReachedEdge = false;
    private int pageBeforeDrag;
    private bool isDragLeft = false;

    /// <summary>
    /// Counts pointers currently down through OnPointerDown and OnPointerUp, separately from
    /// Input.touchCount.
    /// </summary>
    private int touchCount = 0;
    public float swipeThreshold = 10f;

    /// <summary>
    /// Record whether each ScrollRect has received OnBeginDrag for the current drag. This lets
    /// OnDrag send a begin or an end when control of the drag moves between them.
    /// </summary>
    private bool isLastDragUsingBookView = false;
    private bool isLastDragUsingPage = false;

    /// <summary>
    /// Set on pointer down and cleared by a drag start or by the timer in Update. A press released
    /// within clickDetermineTimeThreshold seconds without dragging therefore counts as a tap.
    /// </summary>
    private bool isClickPerformed = false;
    public float clickDetermineTimeThreshold = 0.35f;
    private float clickDetermineTimer;

    private void Update()
    {
        if (!textbookEditModeController.isBookOpenned)
        {
            return;
        }

        // Latches only; this check never clears the flag, so a page that leaves the edge stays
        // marked until a drag ends or scrolls back.
        if (textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).CheckIsReachedEdge() && !isPageReachedEdge)
        {
            isPageReachedEdge = true;
        }

        if (isClickPerformed)
        {
            clickDetermineTimer += Time.deltaTime;
            if (clickDetermineTimer >= clickDetermineTimeThreshold)
            {
                isClickPerformed = false;
                clickDetermineTimer = 0;
            }
        }
    }

    /// <summary>
    /// Ignores multi-touch so that a pinch does not start a scroll.
    /// </summary>
    public void OnBeginDrag(PointerEventData data)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        isLastDragUsingBookView = false;
        isLastDragUsingPage = false;
        pageBeforeDrag = textbookEditModeController.GetFocusPageNum();
        // The axes are recomputed before forwarding, so only the ScrollRect that currently owns
        // the drag receives OnBeginDrag.
        CheckAndSetIfUsingBookViewScrollRect();
        CheckAndSetIfUsingPageScrollRect();

        if (bookViewScrollRect.horizontal)
        {
            bookViewScrollRect.OnBeginDrag(data);
            isLastDragUsingBookView = true;
        }

        if (textbookEditModeController.GetFocusPageScrollRect().horizontal || textbookEditModeController.GetFocusPageScrollRect().vertical)
        {
            textbookEditModeController.GetFocusPageScrollRect().OnBeginDrag(data);
            isLastDragUsingPage = true;
        }

        textbookEditModeController.OnStartDrag();
        // Any drag cancels a pending tap, so OnPointerUp will not toggle the UI.
        isClickPerformed = false;
    }

    public void OnEndDrag(PointerEventData data)
    {
        // Clears the edge latch once the focused page has moved off its edge.
        if (!textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).CheckIsReachedEdge() && isPageReachedEdge)
        {
            isPageReachedEdge = false;
        }

        // If other pointers are still down, the drag is not finished and nothing is forwarded.
        if (touchCount != 0)
        {
            return;
        }

        // The controller's OnEndDrag reports whether it has already forced a swipe. When it has,
        // the manual page switch below is skipped.
        bool isForceSwipe = textbookEditModeController.OnEndDrag();
        CheckAndSetIfUsingBookViewScrollRect();
        CheckAndSetIfUsingPageScrollRect();
        CheckIfZoomAndScrollBack();

        if (bookViewScrollRect.horizontal)
        {
            bookViewScrollRect.OnEndDrag(data);
        }

        if (textbookEditModeController.GetFocusPageScrollRect().horizontal || textbookEditModeController.GetFocusPageScrollRect().vertical)
        {
            textbookEditModeController.GetFocusPageScrollRect().OnEndDrag(data);
        }

        if (!isForceSwipe)
        {
            //let page be switched when user swipes while not zooming, or while zooming and the page boundary is reached.
            if (Mathf.Abs(data.delta.x) >= swipeThreshold)
            {
                if (data.delta.x > 0)
                {
                    if ((textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).GetIsZoomMode() && textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).CheckIsReachedLeftEdge()) || (!textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).GetIsZoomMode()))
                    {
                        textbookEditModeController.ShowNeigborPage(true);
                    }
                }
                else
                {
                    if ((textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).GetIsZoomMode() && textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).CheckIsReachedRightEdge()) || (!textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).GetIsZoomMode()))
                    {
                        textbookEditModeController.ShowNeigborPage(false);
                    }
                }
            }
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        // The direction of this frame's movement decides which edge CheckIfZoomAndScrollBack
        // tests.
        isDragLeft = data.delta.x < 0 ? true : false;
        CheckAndSetIfUsingBookViewScrollRect();
        CheckAndSetIfUsingPageScrollRect();
        CheckIfZoomAndScrollBack();

        // Restarts the controller's drag state if it is not already dragging, for example after a
        // pinch ended mid-gesture.
        if (!textbookEditModeController.GetIsBookViewDragging())
        {
            textbookEditModeController.OnStartDrag();
        }

        // If the book view took over mid-drag, it gets OnBeginDrag before any OnDrag. If it lost
        // control, it gets OnEndDrag so it does not stay in a half-finished drag.
        if (bookViewScrollRect.horizontal)
        {
            if (isLastDragUsingBookView)
            {
                bookViewScrollRect.OnDrag(data);
            }
            else
            {
                bookViewScrollRect.OnBeginDrag(data);
                isLastDragUsingBookView = true;
            }
            
        }
        else
        {
            if (isLastDragUsingBookView)
            {
                bookViewScrollRect.OnEndDrag(data);
                isLastDragUsingBookView = false;
            }
        }

        // Only the horizontal flag is tested here; the Check methods always set vertical to the
        // same value.
        if (textbookEditModeController.GetFocusPageScrollRect().horizontal)
        {
            if (isLastDragUsingPage)
            {
                textbookEditModeController.GetFocusPageScrollRect().OnDrag(data);
            }
            else
            {
                textbookEditModeController.GetFocusPageScrollRect().OnBeginDrag(data);
                isLastDragUsingPage = true;
            }
        }
        else
        {
            if (isLastDragUsingPage)
            {
                textbookEditModeController.GetFocusPageScrollRect().OnEndDrag(data);
                isLastDragUsingPage = false;
            }
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        touchCount++;

        // When a second finger lands, the focused page fixes its zoom pivot for the pinch.
        if (Input.touchCount == 2)
        {
            textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).SetZoomPivot();
        }

        // Taps only count while the thumbnail panel is hidden.
        if (!textbookEditModeController.thumbnailPanel.activeSelf)
        {
            isClickPerformed = true;
            clickDetermineTimer = 0;
        }
        textbookEditModeController.OnPointerDown(data);
    }

    public void OnPointerUp(PointerEventData data)
    {
        touchCount--;

        // While one of two fingers is lifting, Input.touchCount still includes it, so this clears
        // the pivot for the next pinch.
        if (Input.touchCount == 2)
        {
            textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).isPivotSet = false;
        }

        // The UI toggles only after the last pointer is lifted.
        if (touchCount != 0)
        {
            return;
        }

        if (isClickPerformed)
        {
            textbookEditModeController.ToggleUILayout();
        }
    }

    /// <summary>
    /// Together with CheckAndSetIfUsingPageScrollRect, this enables exactly one of the two
    /// ScrollRects: the book view when the page is unzoomed or pinned at an edge, and the page
    /// otherwise.
    /// </summary>
    private bool CheckAndSetIfUsingBookViewScrollRect()
    {
        bool isUsingBookViewScrollRect = !textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).GetIsZoomMode() || isPageReachedEdge;
        bookViewScrollRect.horizontal = isUsingBookViewScrollRect;    
        return isUsingBookViewScrollRect;
    }

    private bool CheckAndSetIfUsingPageScrollRect()
    {
        bool isUsingPageScrollRect = textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).GetIsZoomMode() && !isPageReachedEdge;
        textbookEditModeController.GetFocusPageScrollRect().horizontal = isUsingPageScrollRect;
        textbookEditModeController.GetFocusPageScrollRect().vertical = isUsingPageScrollRect;
        return isUsingPageScrollRect;
    }

    /// <summary>
    /// Acts only when the drag heads toward the edge the page has already reached (rightward with
    /// the right edge, leftward with the left) and the focused page is centred in the book view. It
    /// then drops the edge latch and gives scrolling back according to zoom state. It returns false
    /// whenever those conditions fail.
    /// </summary>
    private bool CheckIfZoomAndScrollBack()
    {
        bool isZooming = false;

        if ((!isDragLeft && textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).CheckIsReachedRightEdge()) || (isDragLeft && textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).CheckIsReachedLeftEdge()))
        {
            if (textbookEditModeController.CheckIfFocusedPageCentered())
            {
                isPageReachedEdge = false;   
                isZooming = textbookEditModeController.GetLoadedScrollPageInfo(textbookEditModeController.GetFocusPageNum()).GetIsZoomMode();
                bookViewScrollRect.horizontal = !isZooming;
                textbookEditModeController.GetFocusPageScrollRect().horizontal = isZooming;
                textbookEditModeController.GetFocusPageScrollRect().vertical = isZooming;
            }
        }
        return isZooming;
    }
}
