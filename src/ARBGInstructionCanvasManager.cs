/*
 * A singleton that shows and hides on-screen hints over a shared background: a scan-the-board
 * hint, a zoom-card hint, a bottom message with a help bubble, and the prepare-board panel. Each
 * timed hint hides the other hint, stops every coroutine on this object, then schedules its own
 * auto-hide after the length of its animator's current state. The stored coroutine handles let a
 * manual hide cancel that timer. Finding a placed tracker closes the zoom hint and the background.
 * The help button is hidden while a hint plays, and it returns on a non-forced hide only in the
 * SelectedGameMode or Scanning state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ARBGInstructionCanvasManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    public static ARBGInstructionCanvasManager instance;
    public ARBoardGamePrepareBoardPanelManager prepareBoardPanel;
    public GameObject instructionBackground;
    public GameObject instructionTakeAwayScanBoard;
    public GameObject instructionZoomCard;
    public GameObject instructionBottomMessage;
    public GameObject instructionHelpButtonBubble;

    /// <summary>
    /// Cached in OnEnable; the show methods and the timers read them to learn how long a hint's
    /// animation lasts.
    /// </summary>
    private Animator takeAwayScanBoardAnimator;
    private Animator zoomCardAnimator;

    /// <summary>
    /// Handles that let HideScanBoard and HideZoomCard cancel a pending auto-hide.
    /// </summary>
    private Coroutine HideScanBoardCoroutineHandle;
    private Coroutine HideZoomCardCoroutineHandle;

    public bool isShowingPrepareBoardPanel;
    /// <summary>
    /// When false, showing the scan hint hides the bottom message and brings it back after the
    /// hint's animation.
    /// </summary>
    public bool isToShowInstruction = true;

    private void Awake()
    {
        instance = this;

    }

    private void OnEnable()
    {
        takeAwayScanBoardAnimator = instructionTakeAwayScanBoard.GetComponent<Animator>();
        zoomCardAnimator = instructionZoomCard.GetComponent<Animator>();
    }

    void Start()
    {
        // The event is static, so the handler is removed in OnDestroy; otherwise a destroyed
        // instance would still be called.
        ImageTargetManager.PlacedTrackerFoundEvent += OnPlacedTrackerFound;
    }

    private void OnDestroy()
    {
        ImageTargetManager.PlacedTrackerFoundEvent -= OnPlacedTrackerFound;
    }

    private void OnPlacedTrackerFound()
    {
        HideZoomCard();
        HideBackground();
    }

    public Animator GetTakeAwayScanBoardAnimator()
    {
        return takeAwayScanBoardAnimator;
    }

    public Animator GetZoomcardAnimator()
    {
        return zoomCardAnimator;
    }

    public void ShowPrepareBoardPanel(ARBoardVariable.BoardMode boardMode, System.Action onScanNowBtnClickAction)
    {
        isShowingPrepareBoardPanel = true;
        ShowBackground();
        prepareBoardPanel.InitAndShowPrepareBoardPanel(boardMode, onScanNowBtnClickAction);
    }

    private void ShowBackground()
    {
        instructionBackground.SetActive(true);
    }

    public void HideBackground()
    {
        instructionBackground.SetActive(false);
    }

    public void ShowScanBoard()
    {
        HideZoomCard();
        instructionTakeAwayScanBoard.SetActive(true);
        ShowBackground();
        // Stopping all coroutines here also cancels the zoom hint's timer and any delayed bottom
        // message before the new timer starts.
        StopAllCoroutines();
        HideScanBoardCoroutineHandle = StartCoroutine(HideScanBoardCoroutine());
        SpaceWalkCoreGameManager.instance.HideHelpButton(takeAwayScanBoardAnimator);

        if (!isToShowInstruction)
        {
            // The animation length is read right away and passed along, so the bottom message
            // returns once the scan hint's animation has played.
            StartCoroutine(HideAndShowBottomMessageCoroutine(takeAwayScanBoardAnimator.GetCurrentAnimatorStateInfo(0).length));
        }
    }

    /// <summary>
    /// isForceHide hides the hint without bringing back the help button; HideZoomCard uses the same
    /// rule.
    /// </summary>
    public void HideScanBoard(bool isForceHide = false)
    {
        instructionTakeAwayScanBoard.SetActive(false);

        if (HideScanBoardCoroutineHandle != null)
        {
            StopCoroutine(HideScanBoardCoroutineHandle);
            HideScanBoardCoroutineHandle = null;
        }

        if (!isForceHide)
        {
            if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode
                || ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Scanning)
            {
                SpaceWalkCoreGameManager.instance.ShowHelpButton();
            }
        }
    }

    IEnumerator HideScanBoardCoroutine()
    {
        // The wait time is read when the coroutine starts, then the hint and the shared background
        // are both closed.
        float length = takeAwayScanBoardAnimator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(length);
        instructionTakeAwayScanBoard.SetActive(false);
        instructionBackground.SetActive(false);
    }

    public void ShowZoomCard()
    {
        HideScanBoard();
        instructionZoomCard.SetActive(true);
        ShowBackground();
        StopAllCoroutines();
        HideZoomCardCoroutineHandle = StartCoroutine(HideZoomCardCoroutine());
        SpaceWalkCoreGameManager.instance.HideHelpButton(zoomCardAnimator);
    }

    public void HideZoomCard(bool isForceHide = false)
    {
        instructionZoomCard.SetActive(false);

        if (HideZoomCardCoroutineHandle != null)
        {
            StopCoroutine(HideZoomCardCoroutineHandle);
            HideZoomCardCoroutineHandle = null;
        }

        if (!isForceHide)
        {
            if (ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.SelectedGameMode
                || ARBoardGameManager.instance.GetCurrentGameState() == ARBoardGameManager.ARBoardGameState.Scanning)
            {
                SpaceWalkCoreGameManager.instance.ShowHelpButton();
            }
        }
    }

    IEnumerator HideZoomCardCoroutine()
    {
        float length = zoomCardAnimator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(length);
        instructionZoomCard.SetActive(false);
        instructionBackground.SetActive(false);
    }

    public void ShowBottomMessage()
    {
        HideScanBoard();
        HideZoomCard();
        HideBackground();
        // Cancels both auto-hide timers and any pending delayed bottom message, so nothing closes
        // or reopens after this.
        StopAllCoroutines();
        instructionBottomMessage.SetActive(true);
        instructionHelpButtonBubble.SetActive(true);
    }

    public void HideBottomMessage()
    {
        instructionBottomMessage.SetActive(false);
        instructionHelpButtonBubble.SetActive(false);
    }

    IEnumerator HideAndShowBottomMessageCoroutine(float hideTime)
    {
        // Hides the message first, waits the given time, then shows it again through
        // ShowBottomMessage.
        HideBottomMessage();
        yield return new WaitForSeconds(hideTime);
        ShowBottomMessage();
    }
}
