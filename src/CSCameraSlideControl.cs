/*
 * Turns a horizontal drag on this UI element into camera rotation, scaled to a quarter (40 px
 * gives 10).
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CSCameraSlideControl : MonoBehaviour, IDragHandler
{
    public CSGameSceneManager gameSceneManager;

    public void OnDrag(PointerEventData eventData)
    {
        gameSceneManager.RotateCamera(eventData.delta.x * 0.25f); // the movment of finger movement
    }
}
