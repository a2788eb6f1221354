/*
 * Scrolls a Text that is wider than its mask so the hidden end comes into view, in a loop: wait,
 * slide left, wait, snap back. Start makes sure the text has a horizontal preferred-size fitter
 * and the mask image has a Mask that hides its own graphic. ResetRollingEffect, which also runs on
 * every enable, puts the text back at the origin and measures widths at the end of the frame to
 * decide whether rolling is needed. Update drives the loop from three timers that share the
 * stationaryTime pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RollingTextController : MonoBehaviour
{
    #region Variables
    [Header("UI element")]
    public Text rollingText;
    public Image rollingTextMaskImage;
    private ContentSizeFitter rollingTextContentSizeFitter;
    private Mask rollingTextMask;

    [Header("Config")]
    public float animLength = 4f;
    public float stationaryTime = 2f;

    private bool isEnableAutoRoll;
    private float endingPosX;
    private float startingPosX;
    private bool isMovingLeft;
    private float movingSecs;
    private float beginWaitSecs;
    private float afterWaitSecs;
    #endregion

    #region Unity functions
    private void Start()
    {
        rollingTextContentSizeFitter = rollingText.GetComponent<ContentSizeFitter>();
        rollingTextMask = rollingTextMaskImage.GetComponent<Mask>();
        if (rollingTextContentSizeFitter == null) {
            rollingTextContentSizeFitter = rollingText.gameObject.AddComponent<ContentSizeFitter>();
        }
        rollingTextContentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        if (rollingTextMask == null) {
            rollingTextMask = rollingTextMaskImage.gameObject.AddComponent<Mask>();
        }
        rollingTextMask.showMaskGraphic = false;
        ResetRollingEffect();
    }

    private void OnEnable()
    {
        ResetRollingEffect();
    }
    #endregion

    #region Animation
    public void ResetRollingEffect()
    {
        isEnableAutoRoll = false;
        beginWaitSecs = 0;
        afterWaitSecs = 0;
        rollingText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        if (gameObject.activeInHierarchy)
        {
            // Coroutines cannot start on an inactive object; OnEnable calls this method again once
            // the object becomes active.
            StartCoroutine(InitRollingTextEffectCoroutine());
        }
    }

    private IEnumerator InitRollingTextEffectCoroutine()
    {
        // Waiting lets the layout pass apply the fitter, so the text rect holds its preferred
        // width before it is measured.
        yield return new WaitForEndOfFrame();
        var textRectWidth = rollingText.GetComponent<RectTransform>().rect;
        if (textRectWidth.width > rollingTextMaskImage.GetComponent<RectTransform>().rect.width)
        {
            var dist = rollingText.GetComponent<RectTransform>().rect.width - rollingTextMaskImage.GetComponent<RectTransform>().rect.width;
            startingPosX = 0;
            // Example: text 500 wide in a mask 300 wide gives dist 200, so the text slides from x
            // 0 to x -200 and its right edge lines up with the mask's.
            endingPosX = -1 * dist;
            movingSecs = 0;
            isMovingLeft = true;
            isEnableAutoRoll = true;
        }
    }

    void Update()
    {
        if (isEnableAutoRoll)
        {
            if (beginWaitSecs < stationaryTime)
            {
                beginWaitSecs += Time.deltaTime;
            }
            else if (movingSecs < animLength)
            {
                movingSecs += Time.deltaTime;
                rollingText.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(new Vector2(startingPosX, 0f), new Vector3(endingPosX, 0), movingSecs / animLength);
            }
            else if (afterWaitSecs < stationaryTime)
            {
                afterWaitSecs += Time.deltaTime;
                if (afterWaitSecs >= stationaryTime)
                {
                    rollingText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                    beginWaitSecs = 0;
                    movingSecs = 0;
                    afterWaitSecs = 0;
                }
            }
        }
    }
    #endregion
}
