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
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public float downloadProgress => isDone ? 1 : 0;
        public float uploadProgress => isDone ? 1 : 0;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Put(string uri, string bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData)));
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = contentType });
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            request.uploadHandler.contentType = formData.headers["Content-Type"];
            return request;
        }

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;
        public string GetResponseHeader(string name) => m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            FrameLoop.BeginPending();
            Task.Run(Run).ContinueWith(t => FrameLoop.EndPending(() =>
            {
                var (code, body, headers, err, res) = t.Result;
                responseCode = code;
                m_ResponseHeaders = headers;
                error = err;
                downloadHandler?.Receive(body ?? Array.Empty<byte>());
                result = res;
                isDone = true;
                op.Complete();
            }));
            return op;
        }

        async Task<(long, byte[], Dictionary<string, string>, string, Result)> Run()
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    var path = uri.LocalPath;
                    if (!File.Exists(path)) return (0, null, headers, "Cannot connect to destination host", Result.ConnectionError);
                    return (200, await File.ReadAllBytesAsync(path), headers, null, Result.Success);
                }
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                    if (!string.IsNullOrEmpty(uploadHandler.contentType))
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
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
                using var cts = timeout > 0 ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new System.Threading.CancellationTokenSource();
                using var response = await s_Client.SendAsync(message, cts.Token);
                foreach (var h in response.Headers) headers[h.Key] = string.Join(",", h.Value);
                foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(",", h.Value);
                var body = await response.Content.ReadAsByteArrayAsync();
                int code = (int)response.StatusCode;
                if (code >= 400)
                    return (code, body, headers, $"HTTP/1.1 {code} {response.ReasonPhrase}", Result.ProtocolError);
                return (code, body, headers, null, Result.Success);
            }
            catch (TaskCanceledException) { return (0, null, headers, "Request timeout", Result.ConnectionError); }
            catch (Exception) { return (0, null, headers, "Cannot connect to destination host", Result.ConnectionError); }
        }

        public void Abort() { }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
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
        public bool isDone { get; private set; }
        internal virtual void Receive(byte[] bytes) { data = bytes; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }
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
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }
}
