/*
 * Pages a horizontal scroll view one screen at a time: screens is the number of pages, and
 * NextPage and PrevPage move the scroll position to the neighbouring page, clamped at both ends.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnap : MonoBehaviour
{
    public int screens = 1;

    private int currentPage;

    public void NextPage()
    {
        GoToPage(currentPage + 1);
    }

    public void PrevPage()
    {
        GoToPage(currentPage - 1);
    }

    private void GoToPage(int page)
    {
        currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, screens - 1));
        GetComponent<ScrollRect>().horizontalNormalizedPosition = screens > 1 ? (float)currentPage / (screens - 1) : 0f;
    }
}
