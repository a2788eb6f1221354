// Stand-in for the UniWebView plug-in: no browser window. Load fetches the page over HTTP and
// raises the page events; a navigation to a registered URL scheme (the start's typed command
// `web <url>`, or Load) is delivered as OnMessageReceived, as the plug-in does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public enum UniWebViewTransitionEdge { None = 0, Top = 1, Left = 2, Bottom = 3, Right = 4 }

public class UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage)
    {
        RawMessage = rawMessage;
        int colon = rawMessage.IndexOf("://", StringComparison.Ordinal);
        Scheme = colon > 0 ? rawMessage.Substring(0, colon) : "";
        string rest = colon > 0 ? rawMessage.Substring(colon + 3) : rawMessage;
        int q = rest.IndexOfAny(new[] { '?', '#' });
        Path = q >= 0 ? rest.Substring(0, q) : rest;
        Args = new Dictionary<string, string>();
        if (q >= 0)
            foreach (string pair in rest.Substring(q + 1).Split('&', '#'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
                Args[k] = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1)) : "";
            }
    }

    public string RawMessage { get; }
    public string Scheme { get; }
    public string Path { get; }
    public Dictionary<string, string> Args { get; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageStartedDelegate OnPageStarted;
    public event PageFinishedDelegate OnPageFinished;
    public event PageErrorReceivedDelegate OnPageErrorReceived;
    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    readonly List<string> schemes = new List<string> { "uniwebview" };
    readonly List<string> history = new List<string>();
    int current = -1;

    public RectTransform ReferenceRectTransform { get; set; }
    public Rect Frame { get; set; }
    public bool Visible { get; private set; }
    public string Url => current >= 0 ? history[current] : "";
    public bool CanGoBack => current > 0;
    public bool CanGoForward => current >= 0 && current < history.Count - 1;

    /// <summary>
    /// ClearCookies does nothing in this stub, whereas the plug-in clears the cookies its web views
    /// keep.
    /// </summary>
    public static void ClearCookies() { }
    public static void SetWebContentsDebuggingEnabled(bool enabled) { }

    public void AddUrlScheme(string scheme) { if (!schemes.Contains(scheme)) schemes.Add(scheme); }
    public void RemoveUrlScheme(string scheme) => schemes.Remove(scheme);
    public void SetBackButtonEnabled(bool enabled) { }
    public void SetZoomEnabled(bool enabled) { }
    public void SetLoadWithOverviewMode(bool flag) { }
    public void SetShowSpinnerWhileLoading(bool flag) { }
    public void SetSpinnerText(string text) { }
    public void SetShowToolbar(bool show, bool animated = false, bool onTop = true, bool adjustInset = false) { }
    public void CleanCache() { }
    public void UpdateFrame() { }
    /// <summary>
    /// Show and Hide set Visible and call the completion handler at once, ignoring fade, edge and
    /// duration; the plug-in calls the handler only after its transition animation ends.
    /// </summary>
    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null) { Visible = true; completionHandler?.Invoke(); return true; }
    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null) { Visible = false; completionHandler?.Invoke(); return true; }

    public void Load(string url, bool skipEncoding = false)
    {
        if (Navigate(url)) return;
        history.RemoveRange(current + 1, history.Count - current - 1);
        history.Add(url);
        current = history.Count - 1;
        Fetch(url);
    }

    public void Reload() { if (current >= 0) Fetch(history[current]); }
    public void GoBack() { if (CanGoBack) Fetch(history[--current]); }
    public void GoForward() { if (CanGoForward) Fetch(history[++current]); }
    /// <summary>
    /// Stop does nothing here, so a fetch already started still finishes and raises its events; in
    /// the plug-in, Stop cancels the page load in progress.
    /// </summary>
    public void Stop() { }

    /// <summary>What a tap on a link does: a registered scheme becomes a message, anything else loads.</summary>
    public bool Navigate(string url)
    {
        int colon = url.IndexOf("://", StringComparison.Ordinal);
        string scheme = colon > 0 ? url.Substring(0, colon) : "";
        if (!schemes.Contains(scheme)) return false;
        OnMessageReceived?.Invoke(this, new UniWebViewMessage(url));
        return true;
    }

    void Fetch(string url)
    {
        OnPageStarted?.Invoke(this, url);
        if (isActiveAndEnabled) StartCoroutine(FetchRoutine(url));
        else OnPageErrorReceived?.Invoke(this, -1, "web view inactive");
    }

    System.Collections.IEnumerator FetchRoutine(string url)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.Log("[UniWebView] " + url + ": " + request.error);
            OnPageErrorReceived?.Invoke(this, -1, request.error);
            yield break;
        }
        Debug.Log("[UniWebView] loaded " + url + " (" + request.responseCode + ")");
        OnPageFinished?.Invoke(this, (int)request.responseCode, url);
    }
}
