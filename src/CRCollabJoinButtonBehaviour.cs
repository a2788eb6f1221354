/*
 * A hold-to-join button. While the pointer is down, Update adds frame time to clickTime, fills an
 * image in proportion, and at one second asks the command manager to join. Releasing before
 * joining resets the fill, and enabling the button or hiding its parent also resets it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CRCollabJoinButtonBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private const float HOLD_TO_JOIN_THRESHOLD = 1.0f;

    private static readonly Color BUTTON_POINTER_DOWN_COLOR = new Color(0.8f, 0.8f, 0.8f);

    private bool isPointerDown = false;
    private float clickTime = 0;

    public ClassroomCommandManager cmdManager;

    public Image buttonImg;
    public Image buttonHandImg;
    public Image clickFillImg;
    public Image glowEffectImg;

    private void OnEnable()
    {
        ResetButton();
    }

    private void Update()
    {
        if (isPointerDown)
        {
            clickTime += Time.deltaTime;

            UpdateClickFillAmount();

            if (clickTime >= HOLD_TO_JOIN_THRESHOLD)
            {
                cmdManager.JoinClassroomCollaborationGame();
            }
        }
    }

    private void ResetButton()
    {
        isPointerDown = false;
        clickTime = 0;
        buttonImg.color = Color.white;
        UpdateClickFillAmount();

        SetButtonUIByClickingStatus(false);
    }

    public void ShowButton()
    {
        this.transform.parent.gameObject.SetActive(true);
    }

    public void HideButton()
    {
        this.transform.parent.gameObject.SetActive(false);
        ResetButton();
    }

    private void UpdateClickFillAmount()
    {
        // After 0.5 seconds held the fill is 0.5; Image clamps values above 1.
        clickFillImg.fillAmount = clickTime / HOLD_TO_JOIN_THRESHOLD;
    }

    private void SetButtonUIByClickingStatus(bool isClicking)
    {
        buttonImg.color = isClicking ? BUTTON_POINTER_DOWN_COLOR : Color.white;
        // The glow shows only while the button is not pressed.
        glowEffectImg.gameObject.SetActive(!isClicking);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;

        // Runs the Button's own click handling at press time rather than on release.
        GetComponent<Button>().OnPointerClick(eventData);

        SetButtonUIByClickingStatus(true);

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;

        GetComponent<Button>().OnDeselect(eventData);

        // Once joined, the pressed look and fill are kept; otherwise an early release resets
        // progress to zero.
        if (!cmdManager.GetIsClassroomModeJoined())
        {
            ResetButton();
        }

        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
}
