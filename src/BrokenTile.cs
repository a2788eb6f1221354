/*
 * Breakable floor tile. Outside command execution, it activates a cube placed above itself and
 * marks its map cell unwalkable.
 */
using UnityEngine;

public class BrokenTile : MonoBehaviour
{
    [SerializeField] public GameObject cubeToDestroyFloor;

    // Use this for initialization
    void Start()
    {
        cubeToDestroyFloor.transform.localPosition = new Vector3(0, transform.localPosition.y + 1.5f, 0);
    }

    public void BreakFloor()
    {
        Debug.Log("CommandManager.instance.areCommandsRunning :: " + CommandManager.instance.areCommandsRunning);

        if (CommandManager.instance.areCommandsRunning)
            return;

        cubeToDestroyFloor.SetActive(true);


        Vector3 currentPosition = transform.localPosition;
        // The y and z of the local position are swapped, so a tile at local (2, 0, 5) updates cell
        // (2, 5, 0).
        StageMapManager.instance.UpdateTileWalkable(new Vector3(currentPosition.x, currentPosition.z, currentPosition.y), false);
    }


}
