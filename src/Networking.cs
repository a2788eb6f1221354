/*
 * The HTTP coroutines behind NetworkManager. A request with a body sends it as JSON; otherwise the
 * parameters go as a form (or as the query of a GET). A status below 400 reaches onSuccess with
 * the parsed envelope, anything else (or no answer) reaches onFailure. Redirects are not followed
 * here: NetworkManager decides from the status code and the redirection header. Once a caller
 * sets GameDataCtx.needAuthorizationHeader, requests carry the session's token as a bearer
 * Authorization header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Each request runs as an iterator that does nothing until a caller steps it, typically as a
/// coroutine, and it ends by calling one of its two callbacks. NetworkRequest picks the request
/// shape, adds the token header when the shared flag is on, then reads the response headers once so
/// both outcomes carry them; the two download helpers use the engine's texture and audio handlers
/// and build their failures through ToError. EncodeForm and ReadHeaders are the shared helpers for
/// outgoing parameters and incoming headers.
/// </summary>
public static class Networking
{
    public static IEnumerator NetworkRequest(string method, string url, Dictionary<string, string> wwwParams, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        // Passing a null body sends the parameters as a form, or as the query string for GET.
        return NetworkRequest(method, url, wwwParams, null, onSuccess, onFailure);
    }

    public static IEnumerator NetworkRequest(string method, string url, Dictionary<string, string> wwwParams, string body, Action<ServerResponse> onSuccess, Action<ErrorResponse> onFailure)
    {
        UnityWebRequest request;
        // Any non-null body takes this path, and wwwParams is then ignored.
        if (body != null)
        {
            request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)));
            request.SetRequestHeader("Content-Type", "application/json");
        }
        else if (method == UnityWebRequest.kHttpVerbGET)
        {
            string query = EncodeForm(wwwParams);
            // Example: url "/a?x=1" with query "y=2" becomes "/a?x=1&y=2", while "/a" becomes
            // "/a?y=2"; no parameters leave the url unchanged.
            string target = string.IsNullOrEmpty(query) ? url : url + (url.Contains("?") ? "&" : "?") + query;
            request = new UnityWebRequest(target, method, new DownloadHandlerBuffer(), null);
        }
        else
        {
            // With null wwwParams the form body is empty, but the request is still sent with the
            // form content type.
            request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(EncodeForm(wwwParams))));
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        }
        // With no redirects followed, a 3xx status stays below the 400 cut and is handed to
        // onSuccess together with its headers.
        request.redirectLimit = 0;
        if (GameDataCtx.needAuthorizationHeader)
        {
            // The token is read when the request is built, so a token changed while this request
            // is in flight does not reach it.
            request.SetRequestHeader("Authorization", "Bearer " + AccountManager.instance.Token);
        }

        yield return request.SendWebRequest();

        Dictionary<string, List<string>> headers = ReadHeaders(request);
        // The 400 cut is applied to the status itself; on a network error there is no HTTP answer,
        // so message takes the engine's error text instead of the body.
        if (request.isNetworkError || request.responseCode >= 400)
        {
            ErrorResponse errorResponse = new ErrorResponse();
            errorResponse.result = false;
            errorResponse.statusCode = (int)request.responseCode;
            errorResponse.headers = headers;
            errorResponse.message = request.isNetworkError ? request.error : request.downloadHandler.text;
            errorResponse.type = request.isNetworkError ? "network" : "http";
            onFailure(errorResponse);
            yield break;
        }

        ServerResponse serverResponse = new ServerResponse();
        serverResponse.statusCode = (int)request.responseCode;
        serverResponse.headers = headers;
        serverResponse.setServerResponse(request.downloadHandler.text);
        onSuccess(serverResponse);
    }

    public static IEnumerator DownloadImage(string url, Action<Texture> onSuccess, Action<ErrorResponse> onFailure)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();
        // These downloads keep the engine's default redirect handling and use its own HTTP-error
        // flag rather than the 400 cut.
        if (request.isNetworkError || request.isHttpError)
        {
            onFailure(ToError(request));
            yield break;
        }
        onSuccess(DownloadHandlerTexture.GetContent(request));
    }

    public static IEnumerator DownloadAudio(string url, Action<AudioClip> onSuccess, Action<ErrorResponse> onFailure)
    {
        UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            onFailure(ToError(request));
            yield break;
        }
        onSuccess(DownloadHandlerAudioClip.GetContent(request));
    }

    private static ErrorResponse ToError(UnityWebRequest request)
    {
        ErrorResponse errorResponse = new ErrorResponse();
        errorResponse.statusCode = (int)request.responseCode;
        errorResponse.message = request.error;
        errorResponse.headers = ReadHeaders(request);
        return errorResponse;
    }

    private static string EncodeForm(Dictionary<string, string> wwwParams)
    {
        if (wwwParams == null)
        {
            return string.Empty;
        }
        // Keys and values are percent-escaped and a null value becomes empty; example: {"a b":
        // null} gives "a%20b=".
        return string.Join("&", wwwParams.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? string.Empty)));
    }

    private static Dictionary<string, List<string>> ReadHeaders(UnityWebRequest request)
    {
        Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();
        Dictionary<string, string> responseHeaders = request.GetResponseHeaders();
        if (responseHeaders != null)
        {
            foreach (KeyValuePair<string, string> kv in responseHeaders)
            {
                // Keys are lower-cased, so callers look headers up in lower case, and each list
                // holds the single value the engine reported for that name.
                headers[kv.Key.ToLowerInvariant()] = new List<string> { kv.Value };
            }
        }
        return headers;
    }
}
