/*
 * Resets the local rotation to zero every frame, so the object keeps its parent's orientation.
 */
using UnityEngine;

public class ARBGImageTargetRoationStable : MonoBehaviour
{
    void Update()
    {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
