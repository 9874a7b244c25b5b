// Stand-in for the game engine's web access (UnityEngine.WWW, WWWForm, UnityEngine.Networking.UnityWebRequest):
// real reads of file:// and http(s):// (HttpClient, which honours the http_proxy setting). A request starts at
// once on a worker; reading its result waits for it (at most `timeoutSeconds`).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.ConvertAll(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    static class Web
    {
        internal static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = true }) { Timeout = TimeSpan.FromSeconds(20) };
        public static float timeoutSeconds = 30f;

        // bytes, error, status code
        internal static Task<(byte[], string, long)> Fetch(string url, HttpMethod method, byte[] body)
        {
            return Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || (!url.Contains("://") && url.StartsWith("/")))
                    {
                        string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                        if (!File.Exists(path)) return (new byte[0], "Couldn't open file " + path, 404L);
                        return (await File.ReadAllBytesAsync(path), (string)null, 200L);
                    }
                    var req = new HttpRequestMessage(method, url);
                    if (body != null) req.Content = new ByteArrayContent(body) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
                    using (HttpResponseMessage resp = await client.SendAsync(req))
                    {
                        byte[] b = await resp.Content.ReadAsByteArrayAsync();
                        long code = (long)resp.StatusCode;
                        return (b, resp.IsSuccessStatusCode ? null : code + " " + resp.ReasonPhrase, code);
                    }
                }
                catch (Exception e) { return (new byte[0], e.InnerException?.Message ?? e.Message, 0L); }
            });
        }

        internal static bool Wait(Task t) { try { return t.Wait(TimeSpan.FromSeconds(timeoutSeconds)); } catch { return true; } }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<(byte[] bytes, string error, long code)> task;
        public string url { get; }
        public WWW(string url) { this.url = url; task = Web.Fetch(url, HttpMethod.Get, null); }
        public WWW(string url, WWWForm form) { this.url = url; task = Web.Fetch(url, HttpMethod.Post, form.data); }
        public WWW(string url, byte[] postData) { this.url = url; task = Web.Fetch(url, postData == null ? HttpMethod.Get : HttpMethod.Post, postData); }
        /// <summary>
        /// The version is ignored and nothing is cached here, unlike Unity, which keeps the
        /// downloaded asset bundle in a cache keyed by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        /// <summary>
        /// Reading isDone blocks the caller until the request ends or timeoutSeconds pass, whereas
        /// Unity's returns at once; every property below that reads it blocks the same way.
        /// </summary>
        public bool isDone => Web.Wait(task);
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Progress here is only 0 or 1, unlike Unity, which reports the fraction received so far.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? (task.IsCompleted ? task.Result.error : "timed out") : null;
        public byte[] bytes => isDone && task.IsCompleted ? task.Result.bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public int bytesDownloaded => bytes.Length;
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public Texture2D textureNonReadable => texture;
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public AudioClip GetAudioClip() => AudioClip.FromWav(bytes, Path.GetFileNameWithoutExtension(url));
        public AudioClip GetAudioClip(bool threeD) => GetAudioClip();
        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip();
        /// <summary>
        /// The threeD, stream and type arguments are ignored here, unlike Unity, which uses them
        /// when building the clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType type) => GetAudioClip();
        /// An asset bundle can't be read by the stand-in: there is none.
        public AssetBundle assetBundle => null;
        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");
    }
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] buffer = new byte[0];
        public byte[] data => buffer;
        public string text => Encoding.UTF8.GetString(buffer);
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

    public class UnityWebRequest : IDisposable
    {
        Task<(byte[] bytes, string error, long code)> task;
        readonly string method;
        readonly byte[] body;
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        /// <summary>
        /// Nothing reads this field, unlike Unity, which aborts a request running longer than this
        /// many seconds.
        /// </summary>
        public int timeout;
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        UnityWebRequest(string url, string method, byte[] body) : this(url, method) { this.body = body; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST", form.data);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Web.Fetch(url, new HttpMethod(method), body);
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.doneCheck = () => isDone;
            return op;
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public bool isDone
        {
            get
            {
                if (task == null || !Web.Wait(task)) return false;
                downloadHandler.buffer = task.Result.bytes;
                return true;
            }
        }
        public string error => isDone ? task.Result.error : null;
        public bool isNetworkError => isDone && task.Result.code == 0;
        public bool isHttpError => isDone && task.Result.code >= 400;
        public long responseCode => isDone ? task.Result.code : 0;
        public ulong downloadedBytes => (ulong)(isDone ? task.Result.bytes.Length : 0);
        public float downloadProgress => isDone ? 1f : 0f;
        /// <summary>
        /// The header is dropped in this stub, unlike Unity, which sends it with the request.
        /// </summary>
        public void SetRequestHeader(string name, string value) { }
        /// <summary>
        /// Does nothing here; in Unity it stops the request in flight.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }
}
