/*
 * One second after Start and then every two seconds, LitFire flips isFireOn and sets this object's
 * active state to match; the first call turns it off.
 */
using UnityEngine;

public class FireTile : MonoBehaviour
{
    private bool isFireOn = true;

    void Start()
    {
        InvokeRepeating("LitFire", 1, 2);
    }


    public void LitFire()
    {
        isFireOn = !isFireOn;
        gameObject.SetActive(isFireOn);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
