/*
 * Static helpers shared across scenes: they pick the first scene and the in-game scene from the
 * edition and play mode, build web URLs, and wrap them in a logging redirect before opening them.
 * They also raise the network-error and version-update alert popups, render text as a QR code
 * texture, and turn a timestamp into a localized relative-time string. The fade and slide helpers
 * return IEnumerator coroutines that advance one step per frame, so a MonoBehaviour must run them
 * with StartCoroutine. Nothing here keeps its own state; every call reads GameConfig, the active
 * scene or other singleton managers at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BestHTTP.Forms;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using Dallatix.Core;
using Dallatix.UI.AlertPopup;
using System;

/// <summary>
///   <para>This is a manager which as a bridge between scene-persistence data and global objects</para>
/// </summary>
public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Maps the configured edition to the scene loaded first; any mode not listed, like JumpStart,
    /// falls back to the VerifyAppData_SOD scene.
    /// </summary>
    public static string GetFirstSceneName()
    {
        switch (GameConfig.GameMode)
        {
            case GameConfigEnum.GameMode.JumpStart:
                return "VerifyAppData_SOD";
            case GameConfigEnum.GameMode.LearningCenter:
                return "VerifyAppData";
            case GameConfigEnum.GameMode.MERS:
                return "login";
            case GameConfigEnum.GameMode.Classroom:
                return "Classroom";
            default:
                return "VerifyAppData_SOD";
        }
    }

    /// <summary>
    /// Returns false only while the active scene is named GameConfig; every other scene gets true.
    /// </summary>
    public static bool GetIsExplicitInitLevelDetails()
    {
        if (SceneManager.GetActiveScene().name == "GameConfig")
        {
            return false;
        }

        return true;
    }

    public static string GetBundleIdByCurrentGameMode()
    {
        string retBundleId = string.Empty;

        // In this function we do not append bundle id according to OS platform, we only separate by game mode
        if (!Debug.isDebugBuild)
        {
            retBundleId = Application.identifier;
            return retBundleId;
        }

        // Classroom and any other unlisted mode have no case here, so a debug build in those modes
        // returns an empty string.
        switch (GameConfig.GameMode)
        {
            case GameConfigEnum.GameMode.JumpStart:
                retBundleId = "com.LanvaNo.SoDCodingGalaxy";
                break;
            case GameConfigEnum.GameMode.LearningCenter:
                retBundleId = "com.valvomex.coding";
                break;
            case GameConfigEnum.GameMode.MERS:
                retBundleId = "com.valvomex.coding.mers";
                break;
        }

        return retBundleId;
    }

    public static string GetOSAndVersionString()
    {
        // The prefix never changes, so the result is always "OtherOS_" followed by
        // Application.version.
        var retStr = "OtherOS";
        return retStr + "_" + Application.version;
    }

    /// <summary>
    /// Convenience overload: it passes an empty content key, which selects the default message, and
    /// no close callback.
    /// </summary>
    public static void PopupGeneralNetworkErrorPanel(bool canClose = true, bool canRetry = true, System.Action retryAction = null)
    {
        PopupGeneralNetworkErrorPanel(canClose, canRetry, string.Empty, null, retryAction);
    }

    public static void PopupGeneralNetworkErrorPanel(bool canClose, bool canRetry, string contentStrKey,
        System.Action closeAction = null, System.Action retryAction = null)
    {
        var popupSubtitleStr = (string) null;
        var popupContentStrArr = (string[]) null;
        var popupContentImageFilenameArr = (string[]) null;
        var popupButtonDetailsList = new List<AlertPopupButtonDetails>();
        // With both flags false, a close button is still added, so the popup always has at least
        // one button and can be dismissed.
        if (!canClose && !canRetry)
        {
            var closeButtonDetails = new AlertPopupButtonDetails("CLOSE",
                StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, false, true, closeAction);
            popupButtonDetailsList.Add(closeButtonDetails);
        }
        else
        {
            if (canClose)
            {
                var closeButtonDetails = new AlertPopupButtonDetails("CLOSE",
                    StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, false, true, closeAction);
                popupButtonDetailsList.Add(closeButtonDetails);
            }

            if (canRetry)
            {
                var retryButtonDetails = new AlertPopupButtonDetails("TRY_AGAIN",
                    StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, retryAction);
                popupButtonDetailsList.Add(retryButtonDetails);
            }
        }

        // A null or empty key falls back to SERVER_CONNECTION_FAILED; the button labels and this
        // text are passed as keys, not display text.
        var popupContentStr = string.IsNullOrEmpty(contentStrKey) ? "SERVER_CONNECTION_FAILED" : contentStrKey;

        var alertPopupDetails = new AlertPopupDetails(popupSubtitleStr,
            popupContentStrArr,
            popupContentStr,
            popupContentImageFilenameArr,
            popupButtonDetailsList, null, null);


        AlertPopupViewControllerBase popup = GameUtil.CreateAlertPopupInstance(alertPopupDetails);
        popup.Show();
    }

    public static void PopupVersionUpdatePanel(bool isShowSkipButton, System.Action onUpdateBtnClick = null,
        System.Action onSkipBtnClick = null)
    {
        var popupSubtitleStr = "NEW_VERSION_AVAILABLE";
        var popupContentStrArr = (string[]) null;
        var popupContentStr = "UPDATE_VERSION_TEXT";
        var popupContentImageFilenameArr = (string[]) null;
        var popupButtonDetailsList = new List<AlertPopupButtonDetails>();
        // The optional skip button is added first, so the update button always comes last in the
        // button list.
        if (isShowSkipButton)
        {
            var skipButtonDetails = new AlertPopupButtonDetails("SKIP",
                StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, false, true, onSkipBtnClick);
            popupButtonDetailsList.Add(skipButtonDetails);
        }

        var updateButtonDetails = new AlertPopupButtonDetails("UPDATE",
            StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, false, onUpdateBtnClick);
        popupButtonDetailsList.Add(updateButtonDetails);

        var alertPopupDetails = new AlertPopupDetails(popupSubtitleStr,
            popupContentStrArr,
            popupContentStr,
            popupContentImageFilenameArr,
            popupButtonDetailsList, null, null);


        AlertPopupViewControllerBase popup = GameUtil.CreateAlertPopupInstance(alertPopupDetails);
        popup.Show();
    }

    /// <summary>
    /// Single play splits by device: the ARKit scene when GameUtil reports ARKit support, otherwise
    /// the Vuforia scene.
    /// </summary>
    public static string GetGameSceneName(GameDataCtx.InGameGameMode inGameGameMode)
    {
        switch (inGameGameMode)
        {
            case GameDataCtx.InGameGameMode.Single:
                if (GameUtil.IsSupportedARKit())
                {
                    return "ARGameMode_Single_ARKit";
                }
                else
                {
                    return "ARGameMode_Single_Vuforia";
                }

            case GameDataCtx.InGameGameMode.Collaboration:
                return "ARGameMode_Collaboration";
            case GameDataCtx.InGameGameMode.ACG:
                return "ARGameMode_ACG";
            case GameDataCtx.InGameGameMode.ARBoardGame:
                return "ARBoardGame_Game1Only";

            //For ClassroomCollaboration
            case GameDataCtx.InGameGameMode.ClassroomMultiplayer:
                return "ARGameMode_ClassroomCollab";
            case GameDataCtx.InGameGameMode.CreativeSpace:
                return "ARGameMode_CreativeSpace";
            case GameDataCtx.InGameGameMode.ClassroomQuestion:
                return "ARGameMode_Single_InteractiveLesson";
        }

        // An unmapped mode logs a warning and returns an empty string, and LoadGameScene hands
        // that string to SceneManager.LoadScene as it is.
        Debug.LogWarning("In Game Game Mode not yet set game scene name");
        return string.Empty;
    }

    public static void LoadGameScene(GameDataCtx.InGameGameMode inGameGameMode)
    {
        var gameSceneName = GetGameSceneName(inGameGameMode);
        SceneManager.LoadScene(gameSceneName);
    }

    public static bool CheckIsCurrentSceneGameScene()
    {
        // Matches by substring, so it holds only for scenes whose names contain ARGameMode;
        // ARBoardGame_Game1Only, returned above, does not match.
        return SceneManager.GetActiveScene().name.Contains("ARGameMode");
    }

    /// <summary>
    /// Joins the base URL, then the locale code for the web (unless isNeedToAddLocale is false),
    /// then the suffix, using Path.Combine; an empty suffix returns the base or locale part alone.
    /// </summary>
    public static string ConstructCodingGalaxyWebURL(string urlSuffix, bool isNeedToAddLocale = true)
    {
        string resultURL = GameConfig.CodingGalaxyWebBaseURL;
        if (isNeedToAddLocale)
        {
            resultURL = Path.Combine(resultURL, Singleton<LanguageManager>.Instance.GetCurrentLangCodeForWeb());
        }

        if (string.IsNullOrEmpty(urlSuffix))
        {
            return resultURL;
        }

        return Path.Combine(resultURL, urlSuffix);
    }

    /// <summary>
    ///   Wraps the target url in the external url call log redirect url, so the call is logged before redirecting.
    /// </summary>
    private static string GetLogAndRedirectExternalURL(string targetUrl, string actionString = "")
    {
        // If the base URL or the source tag is empty, the target is returned unchanged and no
        // redirect is built.
        if (GameConfig.CodingGalaxyWebBaseURL == string.Empty
            || GameConfig.GetRuntimeSourceTagForExternalURLCallLog() == string.Empty)
        {
            return targetUrl;
        }

        string externalURLCallLogRedirectFormatSuffix = Path.Combine(GameConfig.CodingGalaxyWebBaseURL,
            GameDataConstant.ExternalURLCallLogRedirectFormatSuffix);
        // Fills the redirect format with four values in this order: source tag, URL-escaped
        // target, action string, account UuId. The escaping keeps the target's own query
        // characters from mixing into the redirect's query.
        string resultURL = GameUtil.CPStringReplace(externalURLCallLogRedirectFormatSuffix,
            new string[]
            {
                GameConfig.GetRuntimeSourceTagForExternalURLCallLog(), HTTPUrlEncodedForm.EscapeString(targetUrl),
                !string.IsNullOrEmpty(actionString) ? actionString : string.Empty,
                Singleton<AccountManager>.Instance.UuId != string.Empty ? Singleton<AccountManager>.Instance.UuId : string.Empty
            });
        return resultURL;
    }

    public static void OpenURL(string targetURL, bool needTracking = true, string trackingActionString = "")
    {
        string resultURL = targetURL;
        // With tracking on, the link goes through the logging redirect; otherwise the target URL
        // is opened as given.
        if (needTracking)
        {
            resultURL = GetLogAndRedirectExternalURL(targetURL, trackingActionString);
        }

        GameUtil.OpenURL(resultURL);
    }


    public static UniWebViewController ShowURLWithUniWebView(string targetURL, bool needTracking = true,
        string trackingActionString = "")
    {
        string resultURL = targetURL;
        if (needTracking)
        {
            resultURL = GetLogAndRedirectExternalURL(targetURL, trackingActionString);
        }

        // Needs a UniWebViewController already in the loaded scene, because it is found by search
        // and not created here.
        var webViewController = GameObject.FindObjectOfType<UniWebViewController>();
        webViewController.ShowWebViewWithURL(resultURL);

        return webViewController;
    }

    public static Texture2D GetQRCodeTexture(string text, int width, int height)
    {
        var barcodeWriter = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new EncodingOptions
            {
                Height = height,
                Width = width
            }
        };

        // SetPixels32 below needs the encoded Color32 array to hold exactly width × height pixels,
        // so the texture uses the same size as the encoding options.
        Texture2D encoded = new Texture2D(width, height, TextureFormat.RGBA32, false);
        var color32 = barcodeWriter.Write(text);
        encoded.SetPixels32(color32);
        // Point filtering keeps the edges of the QR modules sharp when the texture is scaled.
        encoded.filterMode = FilterMode.Point;
        // Apply uploads the pixel changes to the GPU; without it the texture would still show its
        // first contents.
        encoded.Apply();

        return encoded;
    }


    /// <summary>
    /// Changes only the alpha of every Image and Text under fadeObject, skipping the GameObjects in
    /// exceptionalObjs, by a fixed step per frame until the target is reached. onFinished runs
    /// after the last step.
    /// </summary>
    public static IEnumerator FadeInOutCoroutine(float startAlpha, float targetAlpah, float step, GameObject fadeObject,
        System.Action onFinished = null, List<GameObject> exceptionalObjs = null)
    {
        // Equal start and target alphas end the coroutine at once, and onFinished is not called in
        // that case.
        if (startAlpha == targetAlpah)
        {
            yield break;
        }

        // The direction comes from comparing the two alphas, so step should be positive; for a
        // fade-out it is negated here.
        var isFadeIn = startAlpha < targetAlpah;
        var signedStep = isFadeIn ? step : -step;
        var images = new List<Image>();
        foreach (var child in fadeObject.GetComponentsInChildren<Image>())
        {
            if (exceptionalObjs != null && exceptionalObjs.Count > 0 && exceptionalObjs.Contains(child.gameObject))
            {
                continue;
            }

            images.Add(child);
        }

        var texts = new List<Text>();
        foreach (var child in fadeObject.GetComponentsInChildren<Text>())
        {
            if (exceptionalObjs != null && exceptionalObjs.Count > 0 && exceptionalObjs.Contains(child.gameObject))
            {
                continue;
            }

            texts.Add(child);
        }


        // Every graphic first jumps to startAlpha, so they all move together from the same value
        // whatever alpha they had before.
        foreach (var child in images)
        {
            child.color = new Color(child.color.r, child.color.g, child.color.b, startAlpha);
        }

        foreach (var child in texts)
        {
            child.color = new Color(child.color.r, child.color.g, child.color.b, startAlpha);
        }


        // Only the last image is checked, or the last text when there are no images, because every
        // element starts at the same alpha. Example: 0 to 1 with step 0.25 gives alphas 0.25, 0.5,
        // 0.75, 1.0, then the loop stops after four frames.
        bool isFinshed;
        do
        {
            foreach (var child in images)
            {
                child.color = new Color(child.color.r, child.color.g, child.color.b, child.color.a + signedStep);
            }

            foreach (var child in texts)
            {
                child.color = new Color(child.color.r, child.color.g, child.color.b, child.color.a + signedStep);
            }

            if (images.Count > 0)
            {
                isFinshed = isFadeIn
                    ? images[images.Count - 1].color.a < targetAlpah
                    : images[images.Count - 1].color.a > targetAlpah;
            }
            else
            {
                isFinshed = isFadeIn
                    ? texts[texts.Count - 1].color.a < targetAlpah
                    : texts[texts.Count - 1].color.a > targetAlpah;
            }

            // Yields once per step, so the fade lasts about |target − start| / step frames,
            // whatever the frame rate.
            yield return null;
        } while (isFinshed);

        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Moves the RectTransform's anchored position from start to end in equal fractions of the
    /// distance per frame, then calls onFinished.
    /// </summary>
    public static IEnumerator SlideInOutCoroutine(Vector2 startAnchoredPos, Vector2 endAnchoredPos, float step,
        GameObject slideObject, System.Action onFinished = null)
    {
        var dist = Vector2.Distance(startAnchoredPos, endAnchoredPos);
        // Converts the pixel step into a fraction of the path. Example: a distance of 100 and a
        // step of 25 give 0.25, so t is 0, 0.25, 0.5, 0.75, 1 over five frames.
        var eachStep = step / dist;
        var objRT = slideObject.GetComponent<RectTransform>();
        var steppedPos = startAnchoredPos;
        float accuStep = 0;
        do
        {
            // Vector2.Lerp clamps t to 1, so once accuStep reaches 1 the position equals the end
            // exactly and the loop condition ends it.
            objRT.anchoredPosition = Vector2.Lerp(startAnchoredPos, endAnchoredPos, accuStep);
            accuStep += eachStep;
            yield return null;
        } while (objRT.anchoredPosition != endAnchoredPos);

        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Picks the largest unit that keeps the gap under its limit: minutes under 60, hours under 24,
    /// days under 7; after that it shows the date itself.
    /// </summary>
    public static string GetTimeFormatedStringFromTimeStamp(long timeStamp, string langKeyTimeAgo,
        string langKeyOnADate, bool isSinglarlUnitOnly = false)
    {
        DateTime dateTime = GameUtil.ConvertTimestampLongToDateTime(timeStamp);
        TimeSpan timeDiff = DateTime.Now - dateTime;
        var totalMinutesDiff = timeDiff.TotalMinutes;
        string resultStr = string.Empty;
        int timeVal = -1;
        string timeUnit = string.Empty;
        var isOnADay = false;
        // Each value is floored, so a 90-minute gap becomes 1 HOUR and 59 minutes stays 59 MINS.
        if (totalMinutesDiff < 60)
        {
            timeVal = System.Convert.ToInt32(Math.Floor(totalMinutesDiff));
            // A plural unit key is used only when the value is above 1 and isSinglarlUnitOnly is
            // false.
            timeUnit = timeVal > 1 && !isSinglarlUnitOnly ? "MINS" : "MIN";
        }
        else
        {
            var totalHoursDiff = timeDiff.TotalHours;
            if (totalHoursDiff < 24)
            {
                timeVal = System.Convert.ToInt32(Math.Floor(totalHoursDiff));
                timeUnit = timeVal > 1 && !isSinglarlUnitOnly ? "HOURS" : "HOUR";
            }
            else
            {
                var totalDaysdiff = timeDiff.TotalDays;
                if (totalDaysdiff < 7)
                {
                    timeVal = System.Convert.ToInt32(Math.Floor(totalDaysdiff));
                    timeUnit = timeVal > 1 && !isSinglarlUnitOnly ? "DAYS" : "DAY";
                }
                else
                {
                    // Seven days or more shows the date as yyyy-MM-dd, inserted into the
                    // langKeyOnADate template when one is given.
                    isOnADay = true;
                    if (string.IsNullOrEmpty(langKeyOnADate))
                    {
                        resultStr = dateTime.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        resultStr = Singleton<LanguageManager>.Instance.GetWord(langKeyOnADate,
                            new string[] {dateTime.ToString("yyyy-MM-dd")}, false);
                    }
                }
            }
        }

        if (!isOnADay)
        {
            var wordUnitStr = Singleton<LanguageManager>.Instance.GetWord(timeUnit, null, false);
            if (string.IsNullOrEmpty(langKeyTimeAgo))
            {
                // A gap under one minute floors to 0, and a count of 0 is shown as 1; the timeVal
                // test in the template branch below does the same.
                resultStr = (timeVal != 0 ? timeVal.ToString() : "1") + " " + wordUnitStr;
            }
            else
            {
                resultStr = Singleton<LanguageManager>.Instance.GetWord(langKeyTimeAgo,
                    new string[] {timeVal != 0 ? timeVal.ToString() : "1", wordUnitStr}, false);
            }
        }

        return resultStr;
    }
}
