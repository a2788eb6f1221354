/*
 * Scrolls the renderer's main texture offset steadily with elapsed game time, by ScrollX and
 * ScrollY units per second.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour
{
    public float ScrollX = 0.1f;
    public float ScrollY = 0.1f;

    void Update()
    {

        float x = Time.time * ScrollX;
        float y = Time.time * ScrollY;
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(x, y);
    }
}
