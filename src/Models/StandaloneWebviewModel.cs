/*
 * Drives a single Vuplex canvas web view used as an in-app browser. Init hooks the prefab's
 * Initialized event, which records readiness and attaches handlers for URL changes, page messages
 * and close requests. OpenWebView loads a URL and shows the StandaloneWebView panel, retrying
 * until the view is ready. CloseWebView hands the last URL seen to the caller's callback, blanks
 * the page and hides the panel.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Vuplex.WebView;
using WOK.UI;


namespace WOK.Models
{

    public class StandaloneWebviewModel : MonoBehaviour, IModel
    {
        public CanvasWebViewPrefab canvasWebViewPrefab;

        /// <summary>
        /// Last URL reported by UrlChanged; it is handed to OnSuccess on close so the caller can
        /// read where the page ended up.
        /// </summary>
        private string redirectedUrl;
        private bool isInitialized;
        /// <summary>
        /// Callback of the latest OpenWebView call that found the view ready.
        /// </summary>
        System.Action<string> OnSuccess;
        public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
        {
            InitStandaloneWebView();
            if (OnInitCompleted != null)
            {
                OnInitCompleted(this);
            }
        }

        private void InitStandaloneWebView()
        {
            Web.SetUserAgent(false);
            // WebView is usable only after Initialized fires, so the other handlers are attached
            // inside this callback and isInitialized is set here.
            canvasWebViewPrefab.Initialized += (sender, e) =>
            {
                Debug.Log("Canvas WebView Initailized");
                isInitialized = true;
                // Add URL changed listener
                canvasWebViewPrefab.WebView.UrlChanged += (object webView, UrlChangedEventArgs eventArgs) =>
                {
                    Debug.Log("[CanvasWebViewDemo] URL changed: " + eventArgs.Url);
                    redirectedUrl = eventArgs.Url;
                };

                // Subscribe to custom messages that may be emitted from the JavaScript `window.vuplex.postMessage()` function.
                canvasWebViewPrefab.WebView.MessageEmitted += Controls_MessageEmitted;

                // Close the web view when the web page calls `close()` on the window.
                canvasWebViewPrefab.WebView.CloseRequested += (object webView, EventArgs eventArgs) => {
                    Debug.Log("Destroying the WebViewPrefab because window.close() was called.");
                    CloseWebView();
                };
            };
        }
        public void OpenWebView(string url, System.Action<string> OnSuccess = null)
        {
            Debug.Log("Open Web View " + url);
            if (canvasWebViewPrefab != null && isInitialized)
            {
                this.OnSuccess = OnSuccess;
                Debug.Log("Open Web View 1");
                canvasWebViewPrefab.WebView.LoadUrl(url);
                Debug.Log("Open Web View 2");
                StandaloneWebView.Instance.ShowWebView();
                Debug.Log("Open Web View 3");
            }
            else
            {
                // Until the view is ready, the call is retried every 2 seconds through a DOTween
                // sequence with the same url and callback, with no limit on the number of
                // attempts.
                var seq = DOTween.Sequence();
                seq.AppendInterval(2);
                seq.AppendCallback(() =>
                {
                    OpenWebView(url, OnSuccess);
                });
            }
        }
        private void Controls_MessageEmitted(object sender, Vuplex.WebView.EventArgs<string> eventArgs)
        {
            // A page closes the view by posting the exact string CLOSE; any other message is
            // ignored.
            if (eventArgs.Value == "CLOSE")
            {
                CloseWebView();
            }
        }
        public void CloseWebView()
        {
            // The callback runs before the page is blanked, so it receives the last URL the user
            // navigated to.
            OnSuccess?.Invoke(redirectedUrl);
            canvasWebViewPrefab.WebView.LoadUrl("about:blank");
            StandaloneWebView.Instance.CloseWebView();
        }
    }
}
