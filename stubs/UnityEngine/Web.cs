// Stand-in for the engine's web requests: local files and in-process servers answer; every other host is unreachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebCall call;

        public WWW(string url) => call = WebHost.Begin("GET", url, null);

        /// <summary>
        /// The headers are ignored here, unlike Unity, which sends them with the POST.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) =>
            call = WebHost.Begin("POST", url, postData);

        public bool isDone => call.done;
        public string error => call.error;
        byte[] bytes => call.response?.Body ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !call.done;

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                return tex.LoadImage(bytes) ? tex : null;
            }
        }

        /// <summary>
        /// Only the clip's name is set here, from the request path, and the downloaded bytes are
        /// not decoded into audio as Unity does.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) =>
            new AudioClip { name = Path.GetFileNameWithoutExtension(call.request.Path) };

        // Releases the answer.
        public void Dispose() => call.response = null;
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal WebCall call;
        public override bool isDone => call.done;
    }

    public class UnityWebRequest : IDisposable
    {
        WebCall call;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        /// <summary>
        /// The timeout is never read here and SetRequestHeader below drops its header, while Unity
        /// aborts a request that runs past a non-zero timeout and sends the headers.
        /// </summary>
        public int timeout;

        public string error => call?.error;

        public void SetRequestHeader(string name, string value) { }

        public UnityWebRequestAsyncOperation Send()
        {
            call = WebHost.Begin(method, url, uploadHandler?.data);
            call.finished = () =>
            {
                if (downloadHandler != null) downloadHandler.data = call.response?.Body;
            };
            return new UnityWebRequestAsyncOperation { call = call };
        }

        // Releases the download handler's data, as the engine disposes the handlers with the request.
        public void Dispose()
        {
            if (downloadHandler != null) downloadHandler.data = null;
        }
    }
}

namespace StandIn
{
    public class WebRequest
    {
        public string Method;
        public string Url;
        public string Path;
        public byte[] Body;
    }

    public class WebResponse
    {
        public int StatusCode;
        public byte[] Body;

        public WebResponse(int statusCode, byte[] body)
        {
            StatusCode = statusCode;
            Body = body;
        }
    }

    internal class WebCall
    {
        internal WebRequest request;
        internal WebResponse response;
        internal bool local;
        internal string error;
        internal bool done;
        internal Action finished;
    }

    // In-process servers by host name; requests are answered on the next frame.
    public static class WebHost
    {
        static readonly Dictionary<string, Func<WebRequest, WebResponse>> servers =
            new Dictionary<string, Func<WebRequest, WebResponse>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<WebCall> pending = new List<WebCall>();

        public static void Register(string host, Func<WebRequest, WebResponse> handler) => servers[host] = handler;

        internal static void Reset()
        {
            servers.Clear();
            pending.Clear();
        }

        internal static WebCall Begin(string method, string url, byte[] body)
        {
            bool local = !url.Contains("://") || url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
            var call = new WebCall
            {
                local = local,
                request = new WebRequest
                {
                    Method = method,
                    Url = url,
                    Path = local ? (url.Contains("://") ? new Uri(url).LocalPath : url) : new Uri(url).AbsolutePath,
                    Body = body
                }
            };
            pending.Add(call);
            return call;
        }

        internal static void Step()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var call in due)
            {
                Answer(call);
                call.done = true;
                call.finished?.Invoke();
            }
        }

        static void Answer(WebCall call)
        {
            var req = call.request;
            if (call.local)
            {
                if (File.Exists(req.Path)) call.response = new WebResponse(200, File.ReadAllBytes(req.Path));
                else call.error = "Cannot open file " + req.Path;
                return;
            }
            if (!servers.TryGetValue(new Uri(req.Url).Host, out var server))
            {
                call.error = "Cannot resolve destination host";
                return;
            }
            call.response = server(req);
            if (call.response.StatusCode >= 400) call.error = "HTTP/1.1 " + call.response.StatusCode;
        }
    }
}
