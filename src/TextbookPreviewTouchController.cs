/*
 * Handles touch input on a preview page. A single-finger swipe longer than a threshold re-enables
 * the page ScrollRect, and a pinch routine rescales this transform within fixed limits. Update
 * sends every frame without exactly two touches to the swipe logic. ZoomInOut reads two touches
 * and so must only run while two fingers are down. Swipe state sits in fields: the press position
 * is stored at touch begin and read again at touch end.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextbookPreviewTouchController : MonoBehaviour
{
    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector3 currentSwipe;
    public ScrollRect pageScrollRect;
    public float zoomMagnitude = 0.005f;
    public float minPhotoScale = 0.48f;
    public float maxPhotoScale = 2.0f;
    public float minSwipeLength = 250.0f;

    void Update()
    {
        // With exactly two touches the frame is left to pinch handling. With zero, one or three or
        // more touches, DragPhoto runs and tracks the first touch.
        if (Input.touchCount == 2)
        {
            return;
        }
        else
        {
            DragPhoto();
        }
    }

    /// <summary>
    /// Pinch zoom compares the finger gap this frame with the gap one frame earlier. For example,
    /// if the fingers were 300 px apart and are now 400 px apart, difference is -100 and the scale
    /// grows by 100 × 0.005 = 0.5. The result is then clamped to [minPhotoScale, maxPhotoScale].
    /// Input.GetTouch(1) needs at least two active touches.
    /// </summary>
    public void ZoomInOut()
    {
        Touch firstTouch = Input.GetTouch(0);
        Touch secondTouch = Input.GetTouch(1);

        Vector2 firstTouchPrevPos = firstTouch.position - firstTouch.deltaPosition;
        Vector2 secondTouchPrevPos = secondTouch.position - secondTouch.deltaPosition;

        float prevMagnitude = (firstTouchPrevPos - secondTouchPrevPos).magnitude;
        float currentMagnitude = (firstTouch.position - secondTouch.position).magnitude;

        float difference = prevMagnitude - currentMagnitude;
        float scale = transform.localScale.x - difference * zoomMagnitude;
        if (scale < minPhotoScale)
        {
            scale = minPhotoScale;
        }
        else if (scale > maxPhotoScale)
        {
            scale = maxPhotoScale;
        }
        // The same value goes on all three axes, so the page keeps its proportions.
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void DragPhoto()
    {
        if (Input.touches.Length > 0)
        {
            // Only the first touch is tracked, so a second finger never starts or ends a swipe.
            Touch t = Input.GetTouch(0);

            if (t.phase == TouchPhase.Began)
            {
                firstPressPos = new Vector2(t.position.x, t.position.y);
            }
            if (t.phase == TouchPhase.Moved)
            {
                secondPressPos = new Vector2(t.position.x, t.position.y);
                currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
                currentSwipe.Normalize();
            }

            if (t.phase == TouchPhase.Ended)
            {
                // The swipe is measured in screen pixels from the Began position before it is
                // normalized. A 200 px drag with the default minSwipeLength of 250 therefore does
                // nothing.
                secondPressPos = new Vector2(t.position.x, t.position.y);
                currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                //if current swipe is not over min length, ignore such swipe.
                if (currentSwipe.magnitude < minSwipeLength)
                {
                    return;
                }
                currentSwipe.Normalize();

                // A swipe counts as mostly vertical or mostly horizontal when its other normalized
                // component lies within ±0.5. Each of the four directions enables the ScrollRect.
                // A diagonal such as (0.707, 0.707) matches no branch and leaves the ScrollRect as
                // it was.
                if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                {
                    pageScrollRect.enabled = true;
                }
                else if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                {
                    pageScrollRect.enabled = true;
                }
                else if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                {
                    pageScrollRect.enabled = true;
                }
                else if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                {
                    pageScrollRect.enabled = true;
                }
            }

        }

    }
}
