/*
 * Turns pointer drags into camera rotation, passing a quarter of each drag's horizontal movement.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraSlideController : MonoBehaviour, IDragHandler
{
    public void OnDrag(PointerEventData eventData){    
        CodingGameSceneManagerBase.Instance.RotateCamera(eventData.delta.x * 0.25f);
    }
}
