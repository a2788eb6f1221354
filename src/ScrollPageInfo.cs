/*
 * Shows one textbook page image inside its own scroll rect and lets the user pinch-zoom it. Init
 * records the page number and shows a loading icon until SetImage supplies the texture and the
 * matching aspect ratio. Each frame, Update acts only while this page is the edit-mode
 * controller's focus page: two touches enter zoom mode and scale the image, and one touch ends
 * zoom and resets the image once the scale is back at 1. The edge checks read the page scroll
 * position so callers can tell whether a zoomed page has reached a side.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollPageInfo : MonoBehaviour {
    public int page;

    TextbookEditModeController textbookEditModeController;

    public RawImage slideImage;
    public GameObject loadingIcon;

    ScrollRect bookViewScrollRect;
    public bool isEnableBookViewScroll;
    public ScrollRect pageScrollRect;
    public AspectRatioFitter pageAspectRatioFilter;
    float pageAspectRatio;

    [Header("Zoom")]
    public float zoomMagnitude = 0.005f;
    public float minPhotoScale = 1f;
    public float maxPhotoScale = 2.5f;
    /// <summary>
    /// Changes in pinch distance smaller than this, in pixels, leave the scale alone.
    /// </summary>
    public float startZoomDelta = 0.1f;
    bool isZoomMode;
    public bool isPivotSet;


    void Update() {
        // Every page carries this component, so only the focused page reacts to touches.
        if (textbookEditModeController.GetFocusPageNum() != page) {
            return;
        }

        if (Input.touchCount == 2) {
            if (!isZoomMode) {
                StartZoom();
            }

            if (isZoomMode) {
                // While the book view is being dragged, the pinch does not scale the image, but
                // zoom mode stays on.
                if (textbookEditModeController.GetIsBookViewDragging()) {
                    return;
                }

                ZoomInOut();
            }

        } else if (Input.touchCount == 1) {
            // Lifting to one finger ends zoom only when the scale is back at 1; a page that is
            // still enlarged stays in zoom mode.
            if (isZoomMode) {
                CheckIfZoomOutAndEndZoom();
            }
        }
    }


    public void Init(TextbookEditModeController textbookEditModeController, int page) {
        this.page = page;
        this.textbookEditModeController = textbookEditModeController;
        this.bookViewScrollRect = textbookEditModeController.bookViewScrollRect;
        loadingIcon.SetActive(true);
    }


    public void SetImage(Texture2D texture) {
        slideImage.texture = texture;
        loadingIcon.SetActive(false);

        // Width over height, e.g. a 1600x1200 texture gives about 1.333.
        pageAspectRatio = (float) texture.width / texture.height;
        pageAspectRatioFilter.aspectRatio = pageAspectRatio;
    }


    void StartZoom() {
        isZoomMode = true;
    }


    void EndZoom() {
        isZoomMode = false;
        isPivotSet = false;
    }


    void ResetZoom() {
        slideImage.rectTransform.localScale = Vector3.one;
        slideImage.rectTransform.anchoredPosition = Vector2.zero;
        slideImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
    }


    public void EndAndResetZoom() {
        EndZoom();
        ResetZoom();
    }


    void ZoomInOut() {
        // store both touches.  
        Touch touchZero = Input.GetTouch(0);
        Touch touchOne = Input.GetTouch(1);

        // find the position in the previous frame of each touch.  
        Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
        Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

        // find the magnitude of the vector (the distance) between the touches in each frame.  
        float prevTouchMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
        float touchMagnitude = (touchZero.position - touchOne.position).magnitude;

        // find the difference in the distances between each frame.  
        float magnitudeDelta = prevTouchMagnitude - touchMagnitude;

        if (Mathf.Abs(magnitudeDelta) < startZoomDelta) {
            return;
        }

        // change the image scale based on the change in distance between the touches.
        float zoomScale = slideImage.rectTransform.localScale.x - (magnitudeDelta * zoomMagnitude);

        // With the defaults the scale stays within 1 to 2.5, so it never drops below the size that
        // ResetZoom restores.
        if (zoomScale < minPhotoScale) {
            zoomScale = minPhotoScale;
        } else if (zoomScale > maxPhotoScale) {
            zoomScale = maxPhotoScale;
        }

        slideImage.rectTransform.localScale = new Vector3(zoomScale, zoomScale, zoomScale);

        // Scaling can push the scroll position out of range, so it is pulled back after every
        // scale change.
        ForceClampImagePosition();
    }


    Vector2 GetZoomPivotInRect(Vector2 touchPosA, Vector2 touchPosB) {
        Vector2 touchCenter = new Vector2((touchPosA.x + touchPosB.x) * .5f, (touchPosA.y + touchPosB.y) * .5f);
        Vector2 touchInRect;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(slideImage.rectTransform, touchCenter, Camera.main, out touchInRect);
        // The local point is measured from the current pivot, so dividing by the rect size turns
        // it into a pivot offset; a point 50 units right of the pivot in a 200-wide rect moves
        // pivot x by 0.25.
        Vector2 pivotInRect = slideImage.rectTransform.pivot + new Vector2(touchInRect.x / slideImage.rectTransform.rect.width, touchInRect.y / slideImage.rectTransform.rect.height);
        return pivotInRect;
    }


    public void SetZoomPivot() {
        if (isPivotSet) {
            return;
        }

        isPivotSet = true;
        Touch touchA = Input.GetTouch(0);
        Touch touchB = Input.GetTouch(1);

        Vector2 pivot = GetZoomPivotInRect(touchA.position, touchB.position);
        Vector2 size = slideImage.rectTransform.rect.size * slideImage.rectTransform.localScale.x;
        // Changing the pivot alone would make the image jump, so the position is shifted back by
        // the pivot change times the scaled size.
        Vector2 pivotDiff = slideImage.rectTransform.pivot - pivot;
        Vector3 posDiff = new Vector3(pivotDiff.x * size.x, pivotDiff.y * size.y);

        slideImage.rectTransform.pivot = pivot;
        slideImage.rectTransform.localPosition -= posDiff;
    }


    void ForceClampImagePosition() {
        // Each axis is clamped to the 0..1 range separately.
        if (pageScrollRect.normalizedPosition.x > 1f) {
            pageScrollRect.normalizedPosition = new Vector2(1f, pageScrollRect.normalizedPosition.y);
        } else if (pageScrollRect.normalizedPosition.x < 0f) {
            pageScrollRect.normalizedPosition = new Vector2(0f, pageScrollRect.normalizedPosition.y);
        }

        if (pageScrollRect.normalizedPosition.y > 1f) {
            pageScrollRect.normalizedPosition = new Vector2(pageScrollRect.normalizedPosition.x, 1f);
        } else if (pageScrollRect.normalizedPosition.y < 0f) {
            pageScrollRect.normalizedPosition = new Vector2(pageScrollRect.normalizedPosition.x, 0f);
        }
    }


    void CheckIfZoomOutAndEndZoom() {
        bool isPageScaleNotOne = CheckIsPageScaleNotOne();
        if (!isPageScaleNotOne) {
            EndAndResetZoom();
        }
    }


    public bool CheckIsPageScaleNotOne() {
        // Any scale above 1 counts as zoomed, so CheckIfZoomOutAndEndZoom resets only once the
        // image is fully zoomed out.
        return slideImage.rectTransform.localScale.x > 1f;
    }


    public bool GetIsZoomMode() {
        return isZoomMode;
    }


    public bool CheckIsReachedEdge() {
        // Normalized x of 0 is the left edge and 1 is the right edge of the page scroll content.
        return pageScrollRect.normalizedPosition.x >= 1f || pageScrollRect.normalizedPosition.x <= 0f;
    }


    public bool CheckIsReachedRightEdge() {
        return pageScrollRect.normalizedPosition.x >= 1f;
    }


    public bool CheckIsReachedLeftEdge() {
        return pageScrollRect.normalizedPosition.x <= 0f;
    }
}
