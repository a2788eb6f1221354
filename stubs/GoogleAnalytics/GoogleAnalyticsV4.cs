// Stand-in for the Google Analytics v4 plug-in: an analytics service is not rebuilt. It
// prints each hit it is sent as a line "[GA] ...", and sends nothing.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public enum DebugMode { ERROR = 0, WARNING = 1, INFO = 2, VERBOSE = 3 }

    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;
    public int dispatchPeriod;
    public int sampleFrequency;
    public DebugMode logLevel;
    public bool anonymizeIP;
    public bool UncaughtExceptionReporting;
    public bool sendLaunchEvent;
    public bool dryRun;
    public int sessionTimeout;

    public void StartSession() => Hit("session start");

    public void StopSession() => Hit("session stop");

    public void LogScreen(string title) => Hit("screen " + title);

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Hit("event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);

    void Hit(string hit)
    {
        System.Console.WriteLine("[GA] " + hit);
    }

    public void DispatchHits() { }
}
