// Stand-in for Unity's UnityWebRequest, DownloadHandler(s), UploadHandlerRaw, WWW and WWWForm:
// real HTTP through HttpClient; a coroutine that yields the request waits for its answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";
        public const string kHttpVerbHEAD = "HEAD";

        internal static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        bool done;
        public bool isDone => Poll();
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public Result result { get; private set; }
        /// <summary>
        /// Only 0 before the answer is taken in and 1 after, unlike Unity, which reports partial
        /// progress while data moves.
        /// </summary>
        public float downloadProgress => done ? 1f : 0f;
        public float uploadProgress => done ? 1f : 0f;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out string v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWTranscoder.URLEncode(postData))));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            r.uploadHandler.contentType = formData.headers["Content-Type"];
            return r;
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            WWWForm form = new WWWForm();
            foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static string EscapeURL(string s) => WWWTranscoder.URLEncode(s);

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Engine.PendingIO++;
            Task<(long, string, byte[], Dictionary<string, string>)> task = Run();
            Completion = task;
            return operation;
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        internal Task Completion;

        /// <summary>The server stand-in's address, which the start sets.</summary>
        public static string LocalServer;

        /// <summary>A request to a host of the setting GAME_REDIRECT_HOSTS (host[:port], comma-separated) goes to the server stand-in instead.</summary>
        static string Local(string address)
        {
            string hosts = Environment.GetEnvironmentVariable("GAME_REDIRECT_HOSTS") ?? "";
            // With LocalServer unset or an address that is not an absolute URI, the address passes
            // through unchanged. A URL on its scheme's default port matches an entry naming just
            // the host, and one on another port matches only an entry with host:port, ignoring
            // case. A match keeps only the path and query and appends them to LocalServer with its
            // trailing slashes trimmed.
            if (LocalServer == null || !Uri.TryCreate(address, UriKind.Absolute, out Uri u)) return address;
            foreach (string host in hosts.Split(',', StringSplitOptions.RemoveEmptyEntries))
                if (string.Equals(host.Trim(), u.IsDefaultPort ? u.Host : u.Authority, StringComparison.OrdinalIgnoreCase))
                    return LocalServer.TrimEnd('/') + u.PathAndQuery;
            return address;
        }

        async Task<(long, string, byte[], Dictionary<string, string>)> Run()
        {
            try
            {
                string target = Local(url);
                for (int hop = 0; ; hop++)
                {
                    using HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), target);
                    if (uploadHandler != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                        string ct = requestHeaders.TryGetValue("Content-Type", out string h) ? h : uploadHandler.contentType;
                        if (!string.IsNullOrEmpty(ct)) msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                    }
                    foreach (var kv in requestHeaders)
                        if (!string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    // A timeout of 0 or less means 30 seconds here, whereas in Unity 0 means no
                    // timeout; the shared client's own 30-second limit applies either way.
                    using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30));
                    using HttpResponseMessage resp = await Client.SendAsync(msg, cts.Token);
                    byte[] body = await resp.Content.ReadAsByteArrayAsync();
                    var headers = resp.Headers.Concat(resp.Content.Headers).ToDictionary(x => x.Key, x => string.Join(", ", x.Value));
                    int code = (int)resp.StatusCode;
                    if (code >= 300 && code < 400 && resp.Headers.Location != null && hop < redirectLimit)
                    {
                        target = new Uri(new Uri(target), resp.Headers.Location).ToString();
                        continue;
                    }
                    return (code, null, body, headers);
                }
            }
            catch (Exception e)
            {
                return (0, "Cannot connect to destination host (" + e.GetType().Name + ")", null, new Dictionary<string, string>());
            }
            finally
            {
                MainThread.Post(() => { });
            }
        }

        /// <summary>Called by the engine each frame through the async operation's isDone check.</summary>
        internal bool Poll()
        {
            // Results are copied into the request only when isDone or this method is read. Until
            // then responseCode, result, error and the download handler stay unset, while Unity
            // fills them without polling. The first read after completion also lowers
            // Engine.PendingIO, and done keeps later reads from doing it again.
            if (done) return true;
            if (Completion == null || !Completion.IsCompleted) return false;
            var (code, err, body, headers) = ((Task<(long, string, byte[], Dictionary<string, string>)>)Completion).Result;
            responseCode = code;
            responseHeaders = headers;
            if (err != null) { error = err; result = Result.ConnectionError; }
            else if (code >= 400) { error = "HTTP/1.1 " + code; result = Result.ProtocolError; }
            else result = Result.Success;
            if (body != null) { downloadHandler?.Receive(body); downloadedBytes = (ulong)body.Length; }
            done = true;
            Engine.PendingIO--;
            operation?.Finish();
            return true;
        }

        public void Abort()
        {
            if (done) return;
            done = true; error = "Request aborted"; result = Result.ConnectionError;
            if (Completion != null) Engine.PendingIO--;
            operation?.Finish();
        }

        /// <summary>
        /// Does nothing, so the dispose flags are ignored and the handlers are not disposed, unlike
        /// Unity, which releases them.
        /// </summary>
        public void Dispose() { }
    }

    static class MainThread
    {
        internal static void Post(Action a) { }
    }

    public abstract class DownloadHandler : IDisposable
    {
        protected byte[] received = new byte[0];
        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();
        public string error => null;
        protected virtual byte[] GetData() => received;
        protected virtual string GetText() => Encoding.UTF8.GetString(received ?? new byte[0]);
        internal virtual void Receive(byte[] body) { received = body; isDone = true; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        public bool removeFileOnAbort { get; set; }
        internal override void Receive(byte[] body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, body);
            base.Receive(body);
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored; the texture is decoded from the received bytes on first
        /// read.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(received); } return tex; } }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        /// <summary>
        /// Always a new empty clip; the downloaded bytes, url and audio type go unused, whereas
        /// Unity decodes the audio.
        /// </summary>
        public AudioClip audioClip => new AudioClip();
        public static AudioClip GetContent(UnityWebRequest www) => new AudioClip();
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class WWWTranscoder
    {
        /// <summary>
        /// Returns the string unchanged, where Unity escapes it, so EscapeURL and the string form
        /// of Post pass text through unescaped.
        /// </summary>
        public static string URLEncode(string s) => s;
    }
}

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----form" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => fields.Add((fieldName, contents, fileName, mimeType));

        bool Multipart => fields.Any(f => f.fileName != null);

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
                MemoryStream ms = new MemoryStream();
                void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    if (f.fileName != null) W("; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime);
                    W("\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>The older request class: a yield instruction that waits for its request.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://") || File.Exists(url))
            {
                string path = url.StartsWith("file://") ? url.Substring(7) : url;
                fileBytes = File.Exists(path) ? File.ReadAllBytes(path) : null;
                fileError = fileBytes == null ? "Couldn't open file " + path : null;
                return;
            }
            request = postData == null
                ? new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null)
                : new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(postData));
            if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }

        readonly byte[] fileBytes;
        readonly string fileError;

        public string url { get; }
        public bool isDone => request == null || request.Poll();
        public override bool keepWaiting => !isDone;
        public string error => request == null ? fileError : isDone ? request.error : null;
        public byte[] bytes => request == null ? fileBytes ?? new byte[0] : isDone ? request.downloadHandler.data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public float progress => isDone ? 1f : 0f;
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public Dictionary<string, string> responseHeaders => request?.GetResponseHeaders() ?? new Dictionary<string, string>();
        public ThreadPriority threadPriority { get; set; }
        public AudioClip GetAudioClip() => new AudioClip();
        public AudioClip GetAudioClip(bool threeD) => new AudioClip();
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
        public void Dispose() { }
    }
}
