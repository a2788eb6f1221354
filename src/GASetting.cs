/*
 * Static Google Analytics settings: a tracker ID chosen by game mode and build type, plus product
 * identity, dispatch, sampling, logging, IP masking, crash reporting and session values.
 */
using UnityEngine;


public class GASetting{

	// Google Analytics account id, You can retrieve from Google Analytics Dashboard 
	// Sample : UA-12345678-1
	public static string GetTrackerCode(){
		// MERS mode is checked first and Debug.isDebugBuild second, giving four possible IDs: MERS
		// debug, MERS release, other debug and other release.
		if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS) 
		{
			if (Debug.isDebugBuild) {
				return "YOUR_GA_TRACKING_ID_MERS_DEBUG";
			} else {
				return "YOUR_GA_TRACKING_ID_MERS_RELEASE";
			}
		}
		else
		{
			if (Debug.isDebugBuild) {
				return "YOUR_GA_TRACKING_ID_DEBUG";
			} else {
				return "YOUR_GA_TRACKING_ID_RELEASE";
			}
		}
	}

	// Product name that use as CID (Client ID) when send hit to Google Analytics service
	public static string GAProductName = Application.productName ;

	// Bundle id of your product
	public static string GABundleId = Application.identifier ;

	// Period of time (in second) that you want set to dispach hit each time
	// This mean if you set 5, library will dispach Pageview 1, Pageview 2 at 5s and Pageview 3, Pageview 4 at 10s 
	public static int GADispatchPeriod = 5 ;

	// Sampling frequency in % that you want to filter and dispatch. 
	public static int GASampleFrequency = 100 ;

	// Set log Level that you want to show on XCode console. Set debug before release it to product
	public static GoogleAnalyticsV4.DebugMode GALogLevel = GoogleAnalyticsV4.DebugMode.VERBOSE;

	/// <summary>
	/// Like GAProductName and GABundleId, this is read from Application when the class's static
	/// fields are initialised.
	/// </summary>
	public static string GABundleVersion = Application.version;

	// This will mask 1 byte of users IP to send to Google Analytics, and IP of end user will mask before submit to Google
	// We recommend to set to true always. Without allow user consent first.
	public static bool GAAnonymizeIP = false ;

	// Should GA handle uncaught expceptions and report them as crashes? default: false
	public static bool GAUncaughtExceptionReporting = false ;


	/// <summary>
	/// Launch event sending and dry run are both off, so hits are actually sent.
	/// </summary>
	public static bool GASendLaunchEvent = false ;
	public static bool GADryRun = false ;
	/// <summary>
	/// 30 * 60 = 1800, which is thirty minutes if counted in seconds like GADispatchPeriod.
	/// </summary>
	public static int GASessionTimeout = 30 * 60 ;
}
