/*
 * Wraps HTTP calls for the app's managers. Every verb method funnels into the eight-argument
 * Request, which appends the app version as a query parameter, logs the call and starts a
 * Networking.NetworkRequest coroutine on this component. Both response paths first go through
 * needErrorCodeHandler. For a 301, 303 or 307 it may start a new GET, and that request then owns
 * the caller's callbacks. DownloadAudio and DownloadImage start their coroutines directly, and
 * NetworkStatus probes a URL and records the result. Coroutines run on this MonoBehaviour, so its
 * GameObject must stay active until responses arrive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkManager : Dallatix.LogableMonoBahaviour {

    /// <summary>
    /// Set only by NetworkStatus: true after a probe whose status code is below 400, false
    /// otherwise.
    /// </summary>
    private bool isNetworkStable;

    /// <summary>
    /// The token is kept in PlayerPrefs under USER_TOKEN, so it survives app restarts; getToken
    /// reads the same key back.
    /// </summary>
    public void setToken(string token) {
        PlayerPrefs.SetString("USER_TOKEN", token);
    }

    public string getToken()
    {
        return PlayerPrefs.GetString("USER_TOKEN");
    }

    // POST HTTP METHOD
    public void PostRequest(GameDataConstant.ManagerType managerTye, string url, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Request(managerTye, "POST", url, wwwParams, onDownloadSuccess, onDownloadFailure);
    }

    /// <summary>
    /// Overloads with a body pass it through to Networking.NetworkRequest next to the optional
    /// parameters; the overloads without one pass a null body.
    /// </summary>
    public void PostRequest(GameDataConstant.ManagerType managerTye, string url, string body, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Request(managerTye, "POST", url, wwwParams, body, onDownloadSuccess, onDownloadFailure);
    }

     // GET HTTP METHOD
    public void GetRequest(GameDataConstant.ManagerType managerTye, string url, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) 
    {
        Request(managerTye, "GET", url, wwwParams, onDownloadSuccess, onDownloadFailure);
    }
    public void GetRequest(GameDataConstant.ManagerType managerTye, string url, string body, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Request(managerTye, "GET", url, wwwParams, body, onDownloadSuccess, onDownloadFailure);
    }

    // PUT HTTP METHOD
    public void PutRequest(GameDataConstant.ManagerType managerTye, string url, string body, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        // This PUT overload sends no parameters; Request replaces the null with an empty
        // dictionary.
        Request(managerTye, "PUT", url, null, body, onDownloadSuccess, onDownloadFailure);
    }
    public void PutRequest(GameDataConstant.ManagerType managerTye, string url, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Request(managerTye, "PUT", url, wwwParams, onDownloadSuccess, onDownloadFailure);
    }

    // DELETE HTTP METHOD
    public void DeleteRequest(GameDataConstant.ManagerType managerTye, string url, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Request(managerTye, "DELETE", url, wwwParams, onDownloadSuccess, onDownloadFailure);
    }

    //redirect GET
    public void RedirectGetRequest(GameDataConstant.ManagerType managerTye, string url, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        // Behaves exactly like GetRequest; redirects for every method are followed by
        // needErrorCodeHandler, not by anything specific to this method.
        Request(managerTye, "GET", url, wwwParams, onDownloadSuccess, onDownloadFailure);
    }

    public void Request(GameDataConstant.ManagerType managerTye, string method, string url, Dictionary<string, string> wwwParams, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        Request(false, managerTye, method, url, wwwParams, null, onDownloadSuccess, onDownloadFailure);
    }

    public void Request(GameDataConstant.ManagerType managerTye, string method, string url, Dictionary<string, string> wwwParams, string body, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        Request(false, managerTye, method, url, wwwParams, body, onDownloadSuccess, onDownloadFailure);
    }

    // HTTP REQUEST
    public void Request(bool callFromDB, GameDataConstant.ManagerType managerTye, string method, string url, Dictionary<string, string> wwwParams, string body, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        // The app version is added to every request, using & or ? depending on whether a query
        // string already exists. With version 1.0, api/items becomes api/items?v=1.0, and
        // api/items?page=2 becomes api/items?page=2&v=1.0.
        if (url.Contains("?")) {
            // Append app ver
            url = url + "&v=" + Application.version;
        }
        else {
            // Append app ver
            url = url + "?v=" + Application.version;
        }

        // The log line lists each parameter key, joined by commas, followed by the body length.
        String logString = "[Request] Url = " + url;
        //if needed
        if (wwwParams != null) {
            logString += " ; wwwParams : ";
            List<string> stringList = new List<string>();
            //pass in the params
            foreach (KeyValuePair<string, string> element in wwwParams) {
                stringList.Add(element.Key);
            }
            {
                string paramDic = string.Join(" , ", stringList.ToArray());
                logString += paramDic;
            }
        }
        else {
            logString += " ; wwwParams : <null> ";
            // A null parameter set is replaced by an empty dictionary, so this method always hands
            // Networking.NetworkRequest a non-null collection.
            wwwParams = new Dictionary<string, string>();
        }
        logString = logString + " ; body length = " + (body == null ? "<null>" : body.Length.ToString());
        Debug.Log(logString);

        try
        {
            // Each callback gives needErrorCodeHandler the first chance. The caller's own success
            // or failure callback runs only when that returns false. When a redirect was started,
            // the callbacks go to the follow-up request instead of firing now.
            StartCoroutine(Networking.NetworkRequest(method, url, wwwParams, body, serverResponse =>
            {
                if (serverResponse.serverResponseCode != null)
                {
                    Debug.Log("[Response] Success, status code = " + serverResponse.statusCode + ", server response code = " + serverResponse.serverResponseCode);
                }
                else
                {
                    Debug.Log("[Response] Success, status code = " + serverResponse.statusCode + ", server response code is null");
                }
                if (!needErrorCodeHandler(serverResponse.statusCode, serverResponse.headers, onDownloadSuccess, onDownloadFailure))
                {
                    onDownloadSuccess(serverResponse);
                }
            }, errorResponse =>
            {
                Debug.Log("[Response] Fail, status code = " + errorResponse.statusCode);
                // A redirect status can also arrive on the failure path, so the same check runs
                // before an error is reported.
                if (!needErrorCodeHandler(errorResponse.statusCode, errorResponse.headers, onDownloadSuccess, onDownloadFailure))
                {
                    onDownloadFailure(errorResponse);
                }
            }));
        }
        catch (NullReferenceException)
        {

        }
    }

    public void DownloadAudio(string url, Action<AudioClip> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        StartCoroutine(Networking.DownloadAudio(url, onDownloadSuccess, onDownloadFailure));
    }

    public void DownloadImage(string url, Action<Texture> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure)
    {
        StartCoroutine(Networking.DownloadImage(url, onDownloadSuccess, onDownloadFailure));
    }

    /// <summary>
    /// Probes url with the given method and no parameters. Any status below 400, including 3xx,
    /// counts as reachable; 400 or above, or the failure callback, reports false. Redirects are not
    /// followed here.
    /// </summary>
    public void NetworkStatus(string method, string url, Action<bool> networkStatus) {
        StartCoroutine(Networking.NetworkRequest(method, url, null, success =>
        {
            if (success.statusCode < 400)
            {
                isNetworkStable = true;
                networkStatus(true);
            }
            else
            {
                isNetworkStable = false;
                networkStatus(false);
            }
        }, failure =>
        {
            isNetworkStable = false;
            networkStatus(false);
        }));
    }


    /// <summary>
    /// Returns true only when it has taken over the callbacks by starting a redirect GET. Every
    /// other status, including 302, returns false, and so does a redirect without a redirection
    /// header; the caller then reports the response itself.
    /// </summary>
    private bool needErrorCodeHandler(int statusCode, Dictionary<string, List<string>> headers, Action<ServerResponse> onDownloadSuccess, Action<ErrorResponse> onDownloadFailure) {
        switch (statusCode) {
            //redirection
            case 301:
            case 303:
            case 307:
                Debug.Log("Handling status Code " + statusCode);
                string url = string.Empty;
                List<string> values;
                // Only the first value of the redirection header is used as the target URL.
                if (headers.TryGetValue("redirection", out values))
                {
                    url = values[0];
                    Debug.Log("[Request] Handling redirection Code " + url);

                    try
                    {
                        // The follow-up is always a GET without the original parameters, body or
                        // version suffix, whatever the original method was. Its responses re-enter
                        // this method, so chains of redirects are followed with the same
                        // callbacks.
                        StartCoroutine(Networking.NetworkRequest("GET", url, null, serverResponse =>
                        {
                            if (serverResponse.serverResponseCode != null)
                            {
                                Debug.Log("[Response] Success, status code = " + serverResponse.statusCode + ", server response code = " + serverResponse.serverResponseCode);
                            }
                            else
                            {
                                Debug.Log("[Response] Success, status code = " + serverResponse.statusCode + ", server response code is null");
                            }
                            if (!needErrorCodeHandler(serverResponse.statusCode, serverResponse.headers, onDownloadSuccess, onDownloadFailure))
                            {
                                onDownloadSuccess(serverResponse);
                            }
                        }, errorResponse =>
                        {
                            Debug.Log("[Response] Fail, status code = " + errorResponse.statusCode);
                            if (!needErrorCodeHandler(errorResponse.statusCode, errorResponse.headers, onDownloadSuccess, onDownloadFailure))
                            {
                                onDownloadFailure(errorResponse);
                            }
                        }));
                        // Returning true keeps the original callbacks from firing now; the
                        // follow-up request calls one of them later.
                        return true;
                    }
                    catch (NullReferenceException)
                    {

                    }
                }
                break;
        }
        return false;
    }
}
