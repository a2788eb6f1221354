/*
 * Drifts a cloud left by a random 1 to 6 local units per frame, not per second, until it passes
 * the map's left end, then destroys it. The end lies at -23000, or at -27000 on the Level2 map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageMapClouds : MonoBehaviour
{
    private bool continueMoving = true; 
    public float speed;

    private float endPoint = -23000;
	// Use this for initialization
	void Start ()
    {
        if (AccountManager.instance.ChosenLevelKey == (int) LCEnum.ChapterType.Level2)
        {
            endPoint = -27000;
        }
        speed = Random.Range(1f, 6f);
        StartCoroutine(MoveLeft());
    }

    private IEnumerator MoveLeft()
    {
        while (continueMoving)
        {
            Vector3 thisPosition = transform.localPosition;
            // The cloud still takes one more step after crossing endPoint. The loop ends at the
            // next check and the object is destroyed.
            if (thisPosition.x < endPoint)
            {
                continueMoving = false;
            }
            Vector3 littleMoveToTheLeftVector3 = new Vector3(thisPosition.x - speed, thisPosition.y, thisPosition.z);
            transform.localPosition = littleMoveToTheLeftVector3;
            yield return null;
        }
        Destroy(gameObject);
    }
}
