/*
 * Turns a horizontal ScrollRect into a snapping carousel of game-mode items: after a drag or arrow
 * press it predicts where the scroll's momentum will stop, picks the item nearest that point and
 * eases the scroll onto it. Start reads the reference positions and deceleration rate, collects
 * the items and lays them out with InitSwiper so any item can sit centred. Drag end starts a
 * coroutine that waits until the scroll is near the chosen item, a second coroutine steps it the
 * rest of the way, and StopSwiping snaps it exactly and refreshes the arrows. Item i sits at
 * normalized value i / (count − 1).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using Dallatix.Core;

public class ARBoardGameModeObjectSwiper : MonoBehaviour,
    IBeginDragHandler, IEndDragHandler
{
    #region Inspector Settings
    public Transform stageObjectContainerTransform;

    #endregion

    #region Member Variables
    private List<ARBoardGameModeObjectManager> stageObjectManagerList =
        new List<ARBoardGameModeObjectManager>();

    private ScrollRect stageObjectScrollRect;
    public HorizontalLayoutGroup stageObjectLayoutGroup;

    /// <summary>
    /// Both are filled by SetScrollRectDetails on the first prediction and then reused, so later
    /// layout changes are not read again.
    /// </summary>
    private float totalContentWidth = -1;
    private float totalScrollViewCountWidth = -1;
    private const float LayoutGroupSpacingAdditionalFactor = 0.9f;

    /// <summary>
    /// Normalized distance between neighbouring items, cached on first use; -1 means not yet
    /// computed. With 5 items it is 1 / 4 = 0.25.
    /// </summary>
    private float normalizedScrollValueInterval = -1;

    private int targetFocusStageObjectIndex;

    private const float StartAdjustSpeedRangeFactor = 0.7f;
    private const float FineAdjustSpeed = 0.05f;

    public Transform focusRefPos;
    public Transform smallestScaleRefPosLeft;
    public Transform smallestScaleRefPosRight;

    [Header("Arrow Buttons")]
    public GameObject leftArrowBtnObj;
    public GameObject rightArrowBtnObj;

    /// <summary>
    /// World x positions captured once in Start; GetStageObjecInterpolation measures item positions
    /// against them.
    /// </summary>
    float leftRefPosX, centerRefPosX, rightRefPosX;
    float decelaretionRate;
    float totalViewportWidth;

    /// <summary>
    /// Half an item step: used for the centring padding and as the tolerance for deciding which
    /// item a scroll value belongs to.
    /// </summary>
    private const float ScrollObjectTolarateFactor = 0.5f;

    private bool isSetScrollRectDetails;

    #endregion

    #region UI Constants
    private const float ARROW_BTN_MOVING_DURATION = 0.15f;
    #endregion

    #region Unities Methods
    private void Start()
    {
        stageObjectScrollRect = gameObject.GetComponent<ScrollRect>();
        decelaretionRate = stageObjectScrollRect.decelerationRate;
        totalViewportWidth = stageObjectScrollRect.viewport.GetComponent<RectTransform>().sizeDelta.x;

        leftRefPosX = smallestScaleRefPosLeft.position.x;
        centerRefPosX = focusRefPos.position.x;
        rightRefPosX = smallestScaleRefPosRight.position.x;

        stageObjectManagerList = stageObjectContainerTransform
            .GetComponentsInChildren<ARBoardGameModeObjectManager>().ToList();

        // Stage key 1 maps to index 0, so the carousel opens on its first item.
        InitSwiper(1);
        CheckAndShowArrowBtns();
    }
    #endregion

    #region Public Methods
    public void InitSwiper(int stageKey)
    {
        if (stageObjectManagerList == null || stageObjectManagerList.Count == 0)
        {
            Debug.LogWarning("Invalid input to init stage object swiper. Do not do anything.");
            return;
        }

        // When the screen is no wider than the canvas reference aspect ratio, the reference width
        // is used; when wider, the width grows in proportion. Example: reference 1920×1080 (ratio
        // 1.78) on a 2400×1080 screen (ratio 2.22) gives 1920 / 1.78 × 2.22 = 2400.
        var currentAspectRatio = (float)Screen.width / Screen.height;
        var cutoffAspectRatio = gameObject.transform.root.GetComponent<CanvasScaler>().referenceResolution.x /
            gameObject.transform.root.GetComponent<CanvasScaler>().referenceResolution.y;
        float totalScreenWidth;
        if (currentAspectRatio <= cutoffAspectRatio)
        {
            totalScreenWidth = gameObject.transform.root.GetComponent<CanvasScaler>().referenceResolution.x;
        }
        else
        {
            totalScreenWidth = (gameObject.transform.root.GetComponent<CanvasScaler>().referenceResolution.x /
                cutoffAspectRatio * currentAspectRatio);
        }

        // Only the first item's width is read, so items are expected to share it. With a 2400
        // width and 600-wide items, padding is (2400 − 600) × 0.5 = 900 per side, letting the end
        // items reach the centre, and spacing is max(2400 × 0.5 × 0.9 − 600, 0) = 480.
        var objectWidth = stageObjectManagerList[0].GetComponent<RectTransform>().sizeDelta.x;
        int paddingX = (int)((totalScreenWidth - objectWidth) * ScrollObjectTolarateFactor);
        float spacing = Mathf.Max((totalScreenWidth * ScrollObjectTolarateFactor * LayoutGroupSpacingAdditionalFactor - objectWidth), 0.0f);
        stageObjectLayoutGroup.padding.left = paddingX;
        stageObjectLayoutGroup.padding.right = paddingX;
        stageObjectLayoutGroup.spacing = spacing;

        stageObjectManagerList = stageObjectManagerList;
        GameUtil.InsertChildrenListToParentTransform(stageObjectContainerTransform, stageObjectManagerList, true, -1, true);

        InitStageObjectPosition(ConvertStageKeyToIndex(stageKey));
    }

    /// <summary>
    /// Returns 1 at the centre reference, falling linearly to 0 at either side reference and
    /// staying 0 beyond them. Example with left 0, centre 100, right 200: x = 50 gives (50 − 0) /
    /// (100 − 0) = 0.5, and x = 150 gives (150 − 200) / (100 − 200) = 0.5.
    /// </summary>
    public float GetStageObjecInterpolation(float currentPosX)
    {
        if (currentPosX <= leftRefPosX)
        { return 0; }

        if (currentPosX >= rightRefPosX)
        { return 0; }

        float startPosX;
        if (currentPosX <= centerRefPosX)
        {
            startPosX = leftRefPosX;
        }
        else
        {
            startPosX = rightRefPosX;
        }
        float interpolation = (currentPosX - startPosX) / (centerRefPosX - startPosX);
        return interpolation;
    }
    #endregion

    #region Private Methods
    private void InitStageObjectPosition(int initFocusIndex)
    {
        // Jumps straight to the item with no animation, then marks only that item focused (1.0),
        // the rest unfocused (0.0), and activates every item.
        var normalizedScrollValue = GetStageObjectNormalizedScrollValue(initFocusIndex);
        stageObjectScrollRect.horizontalNormalizedPosition = normalizedScrollValue;

        for (int i = 0; i < stageObjectManagerList.Count; i++)
        {
            if (i == initFocusIndex)
            {
                stageObjectManagerList[i].UpdateDisplay(true, 1.0f);
            }
            else
            {
                stageObjectManagerList[i].UpdateDisplay(false, 0.0f);
            }
            stageObjectManagerList[i].gameObject.SetActive(true);
        }
    }

    private float GetStageObjectNormalizedScrollValue(int index)
    {
        if (normalizedScrollValueInterval < 0.0f)
        {
            // Computed from the item count at the first call, so the item list must be filled
            // before any scroll value is requested.
            normalizedScrollValueInterval = (1.0f) / (stageObjectManagerList.Count - 1);
        }

        return normalizedScrollValueInterval * index;
    }

    private IEnumerator CheckScrollNearlyStopCoroutine()
    {
        // Prediction uses the velocity at release; the loop then waits each physics step until the
        // scroll is within 0.7 of a step of that item. Example: step 0.25 and target 2 give a
        // window of 0.325 to 0.675.
        int destIndex = CalculateDestFocusObjectIndex(stageObjectScrollRect.horizontalNormalizedPosition, stageObjectScrollRect.velocity.x);
        float targetLowerBound = normalizedScrollValueInterval * (destIndex - StartAdjustSpeedRangeFactor);
        float targetUpperBound = normalizedScrollValueInterval * (destIndex + StartAdjustSpeedRangeFactor);

        while (stageObjectScrollRect.horizontalNormalizedPosition < targetLowerBound
            || stageObjectScrollRect.horizontalNormalizedPosition > targetUpperBound)
        {
            yield return new WaitForFixedUpdate();
        }

        FineAdjustScrollRect(destIndex);
    }

    private void FineAdjustScrollRect(int destIndex)
    {
        targetFocusStageObjectIndex = destIndex;
        StartCoroutine(FineAdjustScrollRectCoroutine());
    }

    private IEnumerator FineAdjustScrollRectCoroutine()
    {
        var startingScrollValue = stageObjectScrollRect.horizontalNormalizedPosition;
        var finalScrollValue = GetStageObjectNormalizedScrollValue(targetFocusStageObjectIndex);

        var currentScrollValue = startingScrollValue;

        // Moves 0.05 per physics step toward the target and stops once within 0.05, leaving
        // StopSwiping to snap the rest. Example: from 0.38 toward 0.5 it sets 0.43, then 0.48,
        // then stops because 0.02 < 0.05.
        while (Mathf.Abs(finalScrollValue - currentScrollValue) >= FineAdjustSpeed)
        {
            float newScrollValue;
            if (finalScrollValue > currentScrollValue)
            {
                newScrollValue = currentScrollValue + FineAdjustSpeed;
            }
            else
            {
                newScrollValue = currentScrollValue - FineAdjustSpeed;

            }
            stageObjectScrollRect.horizontalNormalizedPosition = newScrollValue;

            currentScrollValue = newScrollValue;
            yield return new WaitForFixedUpdate();
        }

        StopSwiping(targetFocusStageObjectIndex);
    }

    private void StopSwiping(int index)
    {
        stageObjectScrollRect.horizontalNormalizedPosition = GetStageObjectNormalizedScrollValue(index);

        for (int i = 0; i < stageObjectManagerList.Count; i++)
        {
            if (i == index)
            {
                stageObjectManagerList[i].StopSwiping(true, 1.0f);
            }
            else
            {
                stageObjectManagerList[i].StopSwiping(false, 0.0f);
            }
        }

        CheckAndShowArrowBtns();
    }

    private int ConvertStageKeyToIndex(int stageKey)
    {
        // Stage keys are 1-based while list indices are 0-based.
        return stageKey - 1;
    }

    private int CalculateDestFocusObjectIndex(float initialNormalizedScrollValue, float initialVelocity)
    {
        float totalDisplacement = CalculateTotalDisplacement(initialVelocity);

        if (!isSetScrollRectDetails)
            SetScrollRectDetails();

        // Pixel displacement becomes a normalized one by dividing by the content width minus one
        // viewport width.
        float normalizedDisplacement = totalDisplacement / totalScrollViewCountWidth;

        float estimatedFinalScrollValue = initialNormalizedScrollValue + normalizedDisplacement;

        // A prediction at or past either end goes straight to the first or last item.
        if (estimatedFinalScrollValue <= 0.0f)
        { return 0; }

        if (estimatedFinalScrollValue >= 1.0f)
        { return stageObjectManagerList.Count - 1; }

        // Takes the first item within half a step of the release position; if none is that close,
        // index 0 is kept.
        int closestScrollIdx = 0;
        for (int i = 0; i < stageObjectManagerList.Count; i++)
        {
            if (Mathf.Abs(GetStageObjectNormalizedScrollValue(i) - initialNormalizedScrollValue) <= (ScrollObjectTolarateFactor * normalizedScrollValueInterval))
            {
                closestScrollIdx = i;
                break;
            }
        }

        int destScrollIdx = closestScrollIdx;

        // Walks outward while the prediction is past the halfway point to the next item. Example:
        // step 0.25, release 0.3 (closest item 1), prediction 0.7: item 2 needs more than 0.375
        // and item 3 more than 0.625, both pass; item 4 needs more than 0.875, so the result is 3.
        if (estimatedFinalScrollValue >= initialNormalizedScrollValue)
        {
            for (int i = (closestScrollIdx + 1); i < stageObjectManagerList.Count; i++)
            {
                if (estimatedFinalScrollValue > Mathf.Abs(GetStageObjectNormalizedScrollValue(i) - (ScrollObjectTolarateFactor * normalizedScrollValueInterval)))
                {
                    destScrollIdx = i;
                }
                else
                { break; }
            }
        }
        else
        {
            // Mirror of the forward walk: moves to lower items while the prediction is below each
            // item's value plus half a step.
            for (int i = (closestScrollIdx - 1); i > -1; i--)
            {
                if (estimatedFinalScrollValue < Mathf.Abs(GetStageObjectNormalizedScrollValue(i) + (ScrollObjectTolarateFactor * normalizedScrollValueInterval)))
                {
                    destScrollIdx = i;
                }
                else
                { break; }
            }
        }

        return destScrollIdx;
    }

    private float CalculateTotalDisplacement(float initialVelocity)
    {
        // The velocity's sign is flipped so that positive displacement means a rising normalized
        // scroll value.
        initialVelocity *= (-1);
        return CalculateDisplacementWithDecelaretionRate(initialVelocity);
    }

    /// <summary>
    /// Sums the per-step decay v·r + v·r² + … = v·r / (1 − r). Example: v = 100 and r = 0.5 give 50
    /// / 0.5 = 100.
    /// </summary>
    private float CalculateDisplacementWithDecelaretionRate(float initialVelocity)
    {
        initialVelocity *= decelaretionRate;
        return initialVelocity / (1.0f - decelaretionRate);
    }

    private void SetScrollRectDetails()
    {
        totalContentWidth = stageObjectScrollRect.content.GetComponent<RectTransform>().sizeDelta.x;
        totalScrollViewCountWidth = totalContentWidth - totalViewportWidth;

        isSetScrollRectDetails = true;
    }
    #endregion

    #region Interface Implementations
    public void OnBeginDrag(PointerEventData data)
    {
        BeginDragActions();

    }

    public void OnEndDrag(PointerEventData data)
    {
        EndDragActions();
    }

    private void BeginDragActions()
    {
        HideArrowBtns();
        // Cancels any pending settle, fine-step or arrow animation so none of them keeps writing
        // the scroll position during the new drag.
        StopAllCoroutines();

        foreach (var stageObject in stageObjectManagerList)
        {
            stageObject.StartSwiping();
        }
    }

    private void EndDragActions()
    {
        StartCoroutine(CheckScrollNearlyStopCoroutine());
    }
    #endregion

    #region UI Methods
    /// <summary>
    /// Arrow presses reuse the drag path: the begin-drag clean-up, a 0.15 s animated move by one
    /// step, then the same settle logic as a released drag.
    /// </summary>
    public void OnLeftArrowBtnClick()
    {
        BeginDragActions();
        StartCoroutine(MoveScrollRectCoroutine(
            stageObjectScrollRect.horizontalNormalizedPosition,
            stageObjectScrollRect.horizontalNormalizedPosition
                - (1.0f / (stageObjectManagerList.Count - 1))));

    }

    public void OnRightArrowBtnClick()
    {
        BeginDragActions();
        StartCoroutine(MoveScrollRectCoroutine(
            stageObjectScrollRect.horizontalNormalizedPosition,
            stageObjectScrollRect.horizontalNormalizedPosition
                + (1.0f / (stageObjectManagerList.Count - 1))));
    }

    private void HideArrowBtns()
    {
        leftArrowBtnObj.SetActive(false);
        rightArrowBtnObj.SetActive(false);
    }

    private void CheckAndShowArrowBtns()
    {
        // Each arrow shows unless the item at its end reports being focused.
        leftArrowBtnObj.SetActive(!stageObjectManagerList[0].GetIsFocusing());
        rightArrowBtnObj.SetActive(!stageObjectManagerList[stageObjectManagerList.Count - 1].GetIsFocusing());
    }

    // For Animation
    private IEnumerator MoveScrollRectCoroutine(float startingNormPosX, float targetNormPosX)
    {
        // Time advances before the lerp and Mathf.Lerp clamps its factor to 1, so the last frame
        // lands exactly on the target even when frame time overshoots 0.15 s.
        var movingTime = 0.0f;

        while (movingTime < ARROW_BTN_MOVING_DURATION)
        {
            yield return null;
            movingTime += Time.deltaTime;

            stageObjectScrollRect.horizontalNormalizedPosition = Mathf.Lerp(startingNormPosX, targetNormPosX, (movingTime / ARROW_BTN_MOVING_DURATION));
        }

        EndDragActions();
    }

    #endregion
}
