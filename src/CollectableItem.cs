/*
 * Handles a collectible crystal on the map. It can turn the ball form into a full-size crystal,
 * plays the collect effect, and shows a pickup message turned toward the perspective camera.
 * CollectCrystal detaches the message from the item and aims it before making it visible.
 */
using UnityEngine;

public class CollectableItem : MonoBehaviour
{
    [SerializeField] public GameMapGeneralInfo.CollectableType collectableType;
    [SerializeField] public GameObject crystal, crystalBox;
    [SerializeField] public Animator crystalAnimator;
    [SerializeField] public GameObject collectEffect;
    [SerializeField] public GameObject ballEffect;
    [SerializeField] public GameObject crystalObject;
    [SerializeField] public Animator getMessageAnimator;
    [SerializeField] public GameObject getMessageObject;

    public void ChangeBallToCrystal()
    {
        crystalAnimator.Play("Crystal_Normal", -1, 0f);
        ballEffect.SetActive(false);
        crystalObject.transform.localScale = new Vector3(3, 3, 3);
        crystalAnimator.enabled = true;
        crystalAnimator.Play("Crystal_Normal", -1, 0f);
    }

    public void CollectCrystal(bool isShowEffect)
    {
        if (isShowEffect)
        {
            collectEffect.SetActive(true);
        }

        // worldPositionStays true keeps the message where it is while moving it under the item's
        // parent, so it stops following this item's transform.
        getMessageAnimator.transform.SetParent(gameObject.transform.parent, true);

        getMessageAnimator.enabled = true;

        RotateWordToLookAtCamera();

        getMessageObject.SetActive(true);
    }

    /// <summary>
    /// The camera offset keeps only its y part, so the camera position minus it is the camera's x
    /// and z at the message's height; the target sits 20 units above that. For example, camera (0,
    /// 50, -30) and message (0, 0, 0) give (0, 20, -30). The 180° yaw then turns the message's
    /// forward axis away from the target.
    /// </summary>
    public void RotateWordToLookAtCamera()
    {
        Vector3 perspectiveCamRelativeDirection;
        Vector3 perspectiveCamPosition;
        // GameMapManagerBase.Instance must be a CSGameMapManager in CreativeSpace and an
        // LCStageMapManager otherwise, or the cast throws.
        if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.CreativeSpace)
        {
            perspectiveCamRelativeDirection = (((CSGameMapManager)GameMapManagerBase.Instance).perspectiveCamera.transform.position - getMessageObject.transform.position);
            perspectiveCamRelativeDirection.x = 0.0f;
            perspectiveCamRelativeDirection.z = 0.0f;
            perspectiveCamPosition = ((CSGameMapManager)GameMapManagerBase.Instance).perspectiveCamera.transform.position - perspectiveCamRelativeDirection;
        }
        else
        {
            perspectiveCamRelativeDirection = (((LCStageMapManager)GameMapManagerBase.Instance).perspectiveCamera.transform.position - getMessageObject.transform.position);
            perspectiveCamRelativeDirection.x = 0.0f;
            perspectiveCamRelativeDirection.z = 0.0f;
            perspectiveCamPosition = ((LCStageMapManager)GameMapManagerBase.Instance).perspectiveCamera.transform.position - perspectiveCamRelativeDirection;
        }
        perspectiveCamPosition = new Vector3(perspectiveCamPosition.x, perspectiveCamPosition.y + 20, perspectiveCamPosition.z);
        getMessageObject.transform.LookAt(perspectiveCamPosition);

        getMessageObject.transform.Rotate(0.0f, 180.0f, 0.0f);
    }
}
