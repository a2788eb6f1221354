/*
 * Breaks a floor tile once. The first BreakFloor call latches isBroken, and only when running the
 * controlling players' commands does it mark the parent's grid cell unwalkable and start
 * BreakAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LCBrokenTile : MonoBehaviour
{
    public GameObject[] dangerFloors;

    private bool isBroken;

    public void BreakFloor()
    {
        if (isBroken)
        {
            return;
        }

        // Latched before the owner check, so a call from a non-owner also blocks any later break
        // of this tile.
        isBroken = true;
        print("break floor");

        // shift floor is only for the device owner
        if (!CodingGameManagerBase.Instance.GetIsRunningInControlPlayersCommands())
        {
            return;
        }

        // The grid cell comes from the parent object's position, not this component's own.
        GameMapManagerBase.Instance.UpdateTileWalkable(
            GameMapManagerBase.Instance.GetGameObjectGridPosition(transform.parent.gameObject), false
        );

        StartCoroutine(BreakAnimation());
    }

    /// <summary>
    /// Releases the pieces to physics from last to first, 0.02 s apart, then destroys them all 3 s
    /// later. For example, five pieces are all falling after about 0.1 s and gone after about 3.1
    /// s.
    /// </summary>
    IEnumerator BreakAnimation()
    {
        int count = dangerFloors.Length;
        for (int i = count - 1; i > -1; i--)
        {
            dangerFloors[i].GetComponent<Rigidbody>().isKinematic = false;
            yield return new WaitForSeconds(0.02f);
        }
        yield return new WaitForSeconds(3f);
        foreach (GameObject obj in dangerFloors)
        {
            Destroy(obj);
        }
    }
}
