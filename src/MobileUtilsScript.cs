/*
 * Shows a rounded frames-per-second figure near the top-right corner. An endless coroutine counts
 * the frames rendered during each 0.3-second wait and divides by the real time that passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MobileUtilsScript : MonoBehaviour
{
    int FramesPerSec;
    string fps;
    float frequency =0.3f;

    void Start()
    {
        StartCoroutine(FPS());
    }

    private IEnumerator FPS()
    {
        for (; ; )
        {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Real time is measured across the wait, so the rate does not depend on time scale.
            // For example, 18 frames over 0.3 s rounds to 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            fps = string.Format("FPS: {0}",
                           Mathf.RoundToInt(frameCount / timeSpan));
        }
    }
    void OnGUI()
    {
        GUI.Label(new Rect(Screen.width - 100, 10, 150, 20), fps);
    }
}
