/*
 * Spins the object about its local Y axis at rotateSpeed degrees per second.
 */
using UnityEngine;

public class RingRotate : MonoBehaviour
{
    public float rotateSpeed = -15.0f;
    // Update is called once per frame
    void Update()
    {
        transform.Rotate(new Vector3(0f, rotateSpeed * Time.deltaTime, 0f));
    }
}
