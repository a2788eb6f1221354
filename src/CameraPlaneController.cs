/*
 * Keeps the world-space height and width of an orthographic camera's view. It computes them in
 * Awake and again whenever the screen orientation changes. Awake also places this object at a
 * fixed depth relative to its parent and keeps the device screen from sleeping.
 */
using UnityEngine;

public class CameraPlaneController : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Awake runs, because Awake reads its orthographicSize.
    /// </summary>
    public Camera _targetCam;
    private ScreenOrientation orientation;
    private float height;
    private float width;

    void Start()
    {

    }

    void Awake()
    {
        // orthographicSize is half the view's vertical extent, so size 5 on a 1920 by 1080 screen
        // gives height 10 and width about 17.78.
        float height = _targetCam.orthographicSize * 2;
        float width = height * Screen.width / Screen.height;

        this.height = height;
        this.width = width;

        transform.localPosition = new Vector3(0, 0, 91.6f);

        orientation = Screen.orientation;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {

        }
        else if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            
        }
    }

    void Update()
    {
        // Orientation is polled every frame; storing it at the end makes this block run once per
        // change.
        if (orientation != Screen.orientation)
        {
            int origin_height = Screen.height;
            int origin_width = Screen.width;

            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                // Portrait puts the longer side into height whatever order Screen reports; for
                // example, 1920 by 1080 becomes width 1080 and height 1920, giving width 5.625 for
                // height 10.
                if (origin_height < origin_width)
                {
                    int temp = origin_width;
                    origin_width = origin_height;
                    origin_height = temp;
                }
                float height = _targetCam.orthographicSize * 2;
                float width = height * origin_width / origin_height;
                this.height = height;
                this.width = width;
            }
            else if (Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                // Landscape puts the longer side into width instead.
                if (origin_height > origin_width)
                {
                    int temp = origin_width;
                    origin_width = origin_height;
                    origin_height = temp;
                }
                float height = _targetCam.orthographicSize * 2;
                float width = height * origin_width / origin_height;
                this.height = height;
                this.width = width;
            }
            else if (Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                if (origin_height > origin_width)
                {
                    int temp = origin_width;
                    origin_width = origin_height;
                    origin_height = temp;
                }
                float height = _targetCam.orthographicSize * 2;
                float width = height * origin_width / origin_height;
                this.height = height;
                this.width = width;
            }
            // Other orientations keep the previous sizes but are still recorded.
            orientation = Screen.orientation;
        }
    }
}
