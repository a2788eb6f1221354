/*
 * Hides this cube a tenth of a second after anything collides with it.
 */
using UnityEngine;

public class BreakFloorCube : MonoBehaviour
{
    private void OnCollisionEnter(Collision other)
    {
        Invoke("HideCube", 0.1f);
    }

    public void HideCube()
    {
        
        gameObject.SetActive(false);
    }
}
