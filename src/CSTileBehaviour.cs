/*
 * Manages one map tile that can hold a single placed object. When a non-crystal object is placed,
 * the tile moves its brick to an alternate position. Placement reparents the object under the tile
 * and tells the object which tile owns it.
 */
using UnityEngine;

public class CSTileBehaviour : MonoBehaviour
{
    private CSAdditionalObjectBehaviour addtionalObj;

    private Vector3 originalBrickScale;
    private Vector3 originalBrickPos;
    public Transform additionalPlacingTrans;
    public Transform brickTransform;
    public Vector3 placedObjBrickDeltaPos;
    private Vector3 placedObjBrickPos;

    /// <summary>
    /// Positions are cached here, so the brick shift is based on the brick's layout at Start. For
    /// example, a brick at (0,0.5,0) with a delta of (0,0.2,0) moves to (0,0.3,0) while an object
    /// is placed.
    /// </summary>
    private void Start()
    {
        originalBrickScale = brickTransform.localScale;
        originalBrickPos = brickTransform.localPosition;
        placedObjBrickPos = brickTransform.localPosition - placedObjBrickDeltaPos;
    }

    /* Un pressed tile function
     */
    public bool TryPlaceAdditionalObject(CSAdditionalObjectBehaviour tryPlacingObj)
    {
        // A tile holds at most one object, so a second placement is refused and the caller gets
        // false.
        if (addtionalObj)
        {
            Debug.LogWarning("Already object placed at destinated position");
            return false;
        }

        // The object's local transform is reset so it sits exactly on the tile's placing anchor.
        tryPlacingObj.transform.SetParent(additionalPlacingTrans);
        tryPlacingObj.transform.localScale = Vector3.one;
        tryPlacingObj.transform.localPosition = Vector3.zero;
        tryPlacingObj.transform.localRotation = Quaternion.identity;
        tryPlacingObj.gameObject.SetActive(true);
        tryPlacingObj.SetParentTile(this);

        addtionalObj = tryPlacingObj;
        // Crystals leave the brick where it is, while every other type shifts it.
        if (tryPlacingObj.objType != CreativeSpaceMapCreationManager.Type.Crystal)
        {
            ChangeBrickForPlaceAdditionalObj(true);
        }
        return true;
    }

    /// <summary>
    /// The tile only forgets the object; it does not unparent or destroy it. The brick is restored
    /// every time, even for a crystal that never moved it.
    /// </summary>
    public void RemoveAdditionalObject()
    {
        addtionalObj = null;
        ChangeBrickForPlaceAdditionalObj(false);
    }

    public CreativeSpaceMapCreationManager.Type GetPlacedAdditionalType()
    {
        if (addtionalObj)
        {
            return addtionalObj.objType;
        }
        return CreativeSpaceMapCreationManager.Type.None;
    }

    public CSAdditionalObjectBehaviour GetPlacedAdditionalObject()
    {
        return addtionalObj;
    }

    public void ChangeBrickForPlaceAdditionalObj(bool isPlacingObj)
    {
        if (isPlacingObj)
        {
            brickTransform.localPosition = placedObjBrickPos;
        }
        else
        {
            brickTransform.localPosition = originalBrickPos;
        }
    }
}
