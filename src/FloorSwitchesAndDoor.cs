/*
 * Places a floor switch and its door from grid positions, marking the door's tile as blocked.
 * SwitchHit opens the door and makes that tile walkable again.
 */
using UnityEngine;

public class FloorSwitchesAndDoor : MonoBehaviour
{
    public GameObject switchGameObject;
    public GameObject TargetGameObject; 

    public Animator doorAnimator;

    [System.Obsolete("This method is obsolete.", false)]
    public void InitObjectPosition(Vector3 switchPos, Vector3 targetPos)
    {
        
    }

    public void InitObjectPosition(Position switchPos, Position targetPos)
    {
        Vector3 switchGameBasePos = GameMapManagerBase.Instance.ConvertToGameBaseCoor(switchPos);
        Vector3 targetGameBasePos = GameMapManagerBase.Instance.ConvertToGameBaseCoor(targetPos);
        switchGameObject.transform.localPosition = switchGameBasePos;
        TargetGameObject.transform.localPosition = targetGameBasePos;

        // The door tile stays blocked until SwitchHit runs.
        GameMapManagerBase.Instance.UpdateTileWalkable(targetPos, false);
    }

    public void SwitchHit()
    {
        doorAnimator.enabled = true;
        // Layer -1 and normalized time 0 start the opening animation from its first frame.
        doorAnimator.Play("Door_open", -1, 0f);

        Transform tempTrans = TargetGameObject.transform;
        // The door's grid tile is read back from its current local position instead of being
        // stored, so a door moved after placement is unblocked at its new tile.
        var targetGridPos = GameMapManagerBase.Instance.ConvertToGridPosition(new Vector3(tempTrans.localPosition.x, tempTrans.localPosition.y, tempTrans.localPosition.z));
        GameMapManagerBase.Instance.UpdateTileWalkable(targetGridPos, true);
    }
}
