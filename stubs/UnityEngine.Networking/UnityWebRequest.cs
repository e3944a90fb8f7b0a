// Stand-in for UnityEngine.Networking: UnityWebRequest and its handlers, doing real HTTP with
// HttpClient (and file:// reads). The request runs in the background and completes on the
// frame loop, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// The 60-second limit applies to every request here, and one that runs longer ends as a
        /// ConnectionError with "Request timeout". Unity's UnityWebRequest.timeout defaults to 0,
        /// which means no limit.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            FrameLoop.BeginPending();
            Task.Run(Run).ContinueWith(t => FrameLoop.EndPending(() =>
            {
                var (body, err, res) = t.Result;
                error = err;
                downloadHandler?.Receive(body ?? Array.Empty<byte>());
                result = res;
                isDone = true;
                op.Complete();
            }));
            return op;
        }

        async Task<(byte[], string, Result)> Run()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    var path = uri.LocalPath;
                    if (!File.Exists(path)) return (null, "Cannot connect to destination host", Result.ConnectionError);
                    return (await File.ReadAllBytesAsync(path), null, Result.Success);
                }
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler != null)
                    message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                foreach (var h in m_Headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                        message.Content.Headers.Remove("Content-Type");
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                    }
                    else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var response = await s_Client.SendAsync(message);
                var body = await response.Content.ReadAsByteArrayAsync();
                int code = (int)response.StatusCode;
                if (code >= 400)
                    return (body, $"HTTP/1.1 {code} {response.ReasonPhrase}", Result.ProtocolError);
                return (body, null, Result.Success);
            }
            catch (TaskCanceledException) { return (null, "Request timeout", Result.ConnectionError); }
            catch (Exception) { return (null, "Cannot connect to destination host", Result.ConnectionError); }
        }

        /// <summary>
        /// Dispose does nothing here. Unity's Dispose releases the request and, by default, its
        /// upload and download handlers.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes) { data = bytes; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            var t = new Texture2D(2, 2);
            texture = bytes.Length > 0 && t.LoadImage(bytes) ? t : null;
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }
}
