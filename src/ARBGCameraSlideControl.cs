/*
 * Turns horizontal drag movement on this element into camera rotation at a quarter per pixel: a
 * 40-pixel drag passes 10 to RotateCamera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ARBGCameraSlideControl : MonoBehaviour, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        ThunderGoCoreGameManager.instance.RotateCamera(eventData.delta.x * 0.25f);
    }
}
