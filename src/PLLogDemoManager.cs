/*
 * Test screen with two buttons in the top-left corner. One sets up logging with a batch size of 10
 * and a development URL; the other logs a touch-up event through PLLog.
 */
using UnityEngine;

public class PLLogDemoManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {

        if (GUI.Button(new Rect(0, 0, 100, 100), "initWithUserInfo"))
        {
            PLLogManager.instance.initWithUserInfo("test appID", "test appVer", "test devID", "test userID", 10, "http://pixel-dev.example:14180/pixel");
        }

        if(GUI.Button(new Rect(100, 0, 100, 100), "Pixel Log"))
        {
            Singleton<PLLog>.instance.logEvent("log event", PLLog.TouchEventType.TouchEventTypeTouchUp, "test category", "test label");
        }

    }
}
