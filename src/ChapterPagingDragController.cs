/*
 * Turns a finished horizontal drag into a page swipe: more than 200 pixels right calls Swipe(0,
 * false), more than 200 left calls Swipe(1, false), and shorter drags do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChapterPagingDragController : MonoBehaviour,
     IEndDragHandler
{
    const float switchPageTriggerDragDistance = 200f;

    public ChapterPanelPaging chapterPanelPagingObj;

    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (eventData.position.x - eventData.pressPosition.x > switchPageTriggerDragDistance)
        {
            chapterPanelPagingObj.Swipe(0, false);
        }
        else if (eventData.position.x - eventData.pressPosition.x < -switchPageTriggerDragDistance)
        {
            chapterPanelPagingObj.Swipe(1, false);
        }
    }
}
