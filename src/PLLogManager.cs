/*
 * Front end for analytics. It sends screen views and events to Google Analytics when GameConfig
 * selects it, and forwards setup, version and forced-upload calls to the PLLog singleton. Awake
 * builds the analytics component on a child object and configures it before that object is
 * activated. Scene loads are reported as screens while this component is enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class PLLogManager : Singleton<PLLogManager>
{
    public GoogleAnalyticsV4 googleAnalytics;

    protected PLLogManager() { }

    void OnEnable()
    {
        //Tell our 'OnLevelFinishedLoading' function to start listening for a scene change as soon as this script is enabled.
        //Mostly for Reporting
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        //Tell our 'OnLevelFinishedLoading' function to stop listening for a scene change as soon as this script is disabled.
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        //Analytics for Google Screen
        if (GameConfig.AnalyticsType == GameConfigEnum.AnalyticsType.GoogleAnalytics)
        {
            // The screen name sent is the loaded scene's name; additive loads are reported too,
            // because the mode is not checked.
            googleAnalytics.LogScreen(scene.name);
        }
    }

    private void Awake()
    {
        //Start a session:
        GameObject obj = new GameObject();
        obj.transform.parent = transform;
        // The child is kept inactive while the component is added and configured. Unity defers a
        // new component's Awake and OnEnable on an inactive object, so the values from
        // SetGASetting are in place when it first runs.
        obj.SetActive(false);

        // Analytics v4 Integration
        obj.AddComponent<GoogleAnalyticsV4>();
        googleAnalytics = obj.GetComponent<GoogleAnalyticsV4>();
        SetGASetting();
        obj.SetActive(true);
        // The component is always created and configured; StartSession runs only when Google
        // Analytics is the configured type.
        if (GameConfig.AnalyticsType == GameConfigEnum.AnalyticsType.GoogleAnalytics)
        {
            googleAnalytics.StartSession();
        }
    }

    public string GetPLLogVersionNumber()
    {
        //Google Analytics will not have version number
        return Singleton<PLLog>.instance.GetPLLogVersionNumber();
    }

    public void ForceUploadAllRecord()
    {
        Singleton<PLLog>.instance.ForceUploadAllRecord();
    }

    public void logEvent(string Event, PLLog.TouchEventType touchEvent, string category, string label)
    {
        //log event on GA
        if (GameConfig.AnalyticsType == GameConfigEnum.AnalyticsType.GoogleAnalytics)
        {
            // The touch type is sent as the action by indexing TouchEventTypeString, so
            // TouchEventTypeDragEnd, value 3, sends the string TouchEventTypeDragEnd. When no
            // value is given, -1 is passed.
            googleAnalytics.LogEvent(category, PLLog.TouchEventTypeString[(int)touchEvent], label, -1);
        }
    }

    public void LogGoogleAnalytics(PLLog.TouchEventType touchEvent, string category, string label)
    {
        //log event on GA
        if (GameConfig.AnalyticsType == GameConfigEnum.AnalyticsType.GoogleAnalytics)
        {
            googleAnalytics.LogEvent(category, PLLog.TouchEventTypeString[(int)touchEvent], label, -1);
        }
    }

    public void logEvent(string Event, PLLog.TouchEventType touchEvent, string category, string label, long value)
    {
        //log event on GA with value
        if (GameConfig.AnalyticsType == GameConfigEnum.AnalyticsType.GoogleAnalytics)
        {
            googleAnalytics.LogEvent(category, PLLog.TouchEventTypeString[(int)touchEvent], label, value);
        }
    }

    public void initWithUserInfo(string appID, string AppVer, string devID, string userID, int frequency)
    {
        // Without an explicit url, batches go to this fixed staging logging server.
        string url = "http://pixel-stg.example/pixel/";

        Singleton<PLLog>.instance.initWithUserInfo(appID, AppVer, devID, userID, frequency, url);
    }

    public void initWithUserInfo(string appID, string AppVer, string devID, string userID, int frequency, string url)
    {
        Singleton<PLLog>.instance.initWithUserInfo(appID, AppVer, devID, userID, frequency, url);
    }

    public void SetGASetting()
    {
        string trackingCode = GASetting.GetTrackerCode();
        // One tracking code from GASetting is used for Android, iOS and all other platforms.
        googleAnalytics.androidTrackingCode = trackingCode;
        googleAnalytics.IOSTrackingCode = trackingCode;
        googleAnalytics.otherTrackingCode = trackingCode;

        googleAnalytics.productName = GASetting.GAProductName;
        googleAnalytics.bundleIdentifier = GASetting.GABundleId;
        googleAnalytics.bundleVersion = GASetting.GABundleVersion;

        googleAnalytics.dispatchPeriod = GASetting.GADispatchPeriod;
        googleAnalytics.sampleFrequency = GASetting.GASampleFrequency;
        googleAnalytics.logLevel = GASetting.GALogLevel;
        googleAnalytics.anonymizeIP = GASetting.GAAnonymizeIP;
        googleAnalytics.UncaughtExceptionReporting = GASetting.GAUncaughtExceptionReporting;

        googleAnalytics.sendLaunchEvent = GASetting.GASendLaunchEvent;
        googleAnalytics.dryRun = GASetting.GADryRun;
        googleAnalytics.sessionTimeout = GASetting.GASessionTimeout;
    }
}
