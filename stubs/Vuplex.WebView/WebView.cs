// Stand-in for the Vuplex canvas web view: nothing is drawn; LoadUrl fetches the page with real
// HTTP, follows redirects one hop at a time, and runs only the page's vuplex.postMessage("...")
// and window.close() calls, as found in its HTML.
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public static class Web
    {
        internal static bool s_Mobile;

        public static void SetUserAgent(bool mobile) { s_Mobile = mobile; }
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; }
    }

    public class UrlChangedEventArgs : EventArgs
    {
        public UrlChangedEventArgs(string url) { Url = url; }
        public string Url { get; }
    }

    public interface IWebView
    {
        event EventHandler<UrlChangedEventArgs> UrlChanged;
        event EventHandler<EventArgs<string>> MessageEmitted;
        event EventHandler CloseRequested;
        /// <summary>The HTML of the last page loaded, for the host to show.</summary>
        string PageText { get; }
        void LoadUrl(string url);
    }

    public class CanvasWebViewPrefab : MonoBehaviour
    {
        EventHandler m_Initialized;

        /// <summary>Raised on the first frame after Start. A handler added after that is called on
        /// the next frame, so a late subscriber still learns that the view is ready.</summary>
        public event EventHandler Initialized
        {
            add
            {
                m_Initialized += value;
                if (WebView != null) FrameLoop.Post(() => value(this, EventArgs.Empty));
            }
            remove { m_Initialized -= value; }
        }

        /// <summary>Null until initialised.</summary>
        public IWebView WebView { get; private set; }

        void Start()
        {
            FrameLoop.Post(() =>
            {
                WebView = new HttpWebView();
                m_Initialized?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    class HttpWebView : IWebView
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(60) };
        static readonly Regex s_Script = new Regex(@"window\.vuplex\.postMessage\(\s*(['""])(.*?)\1\s*\)|window\.close\(\s*\)");

        int m_Load;

        public event EventHandler<UrlChangedEventArgs> UrlChanged;
        public event EventHandler<EventArgs<string>> MessageEmitted;
        public event EventHandler CloseRequested;
        public string PageText { get; private set; } = "";

        /// <summary>A newer load drops what an older one has not raised yet.</summary>
        public void LoadUrl(string url)
        {
            int load = ++m_Load;
            PageText = "";
            if (url == "about:blank")
            {
                FrameLoop.Post(() => { if (load == m_Load) UrlChanged?.Invoke(this, new UrlChangedEventArgs(url)); });
                return;
            }
            FrameLoop.BeginPending();
            Task.Run(() => Fetch(url, load));
        }

        async Task Fetch(string url, int load)
        {
            string html = "";
            Exception error = null;
            try
            {
                var uri = new Uri(url);
                for (int hop = 0; ; hop++)
                {
                    var landed = uri.AbsoluteUri;
                    FrameLoop.Post(() => { if (load == m_Load) UrlChanged?.Invoke(this, new UrlChangedEventArgs(landed)); });
                    if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) break;

                    var request = new HttpRequestMessage(HttpMethod.Get, uri);
                    request.Headers.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (X11; Linux x86_64)" + (Web.s_Mobile ? " Mobile" : ""));
                    using var response = await s_Client.SendAsync(request);
                    int code = (int)response.StatusCode;
                    if (code >= 300 && code < 400 && response.Headers.Location != null && hop < 20)
                    {
                        uri = new Uri(uri, response.Headers.Location);
                        continue;
                    }
                    html = await response.Content.ReadAsStringAsync();
                    break;
                }
            }
            catch (Exception e) { error = e; }

            FrameLoop.EndPending(() =>
            {
                if (load != m_Load) return;
                if (error != null) { Debug.LogError("Web view could not load " + url + ": " + error.Message); return; }
                PageText = html;
                foreach (Match m in s_Script.Matches(html))
                {
                    if (load != m_Load) return;
                    if (m.Groups[1].Success) MessageEmitted?.Invoke(this, new EventArgs<string>(m.Groups[2].Value));
                    else CloseRequested?.Invoke(this, EventArgs.Empty);
                }
            });
        }
    }
}
