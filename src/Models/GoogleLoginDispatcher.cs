using System;
using System.Web;
using UnityEngine;

namespace WOK.Models
{
    /// <summary>
    /// Sign in with Google on desktop: the backend's Google page opens in the web view and the
    /// "code" query parameter of the last URL is handed back for the code exchange.
    /// </summary>
    public class GoogleLoginDispatcher : MonoBehaviour, IModel
    {
        public StandaloneWebviewModel StandaloneWebviewModel;

        public string BaseUrl { get { return Constant.BaseUrl + "api/v2/"; } }

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void GoogleLoginOnDesktop(Action<string> OnSuccess, Action<string> OnFailed)
        {
            StandaloneWebviewModel.OpenWebView(BaseUrl + "auth/google", (lastUrl) =>
            {
                Debug.Log("Last URL " + lastUrl);
                string code = string.IsNullOrEmpty(lastUrl) ? null : HttpUtility.ParseQueryString(new Uri(lastUrl).Query)["code"];
                if (!string.IsNullOrEmpty(code))
                {
                    OnSuccess?.Invoke(code);
                }
                else
                {
                    OnFailed?.Invoke("Authorization code is null");
                }
            });
        }

        /// <summary>
        /// The desktop flow keeps no Google session of its own (the server's token is revoked by
        /// the logout call), so there is nothing more to end here.
        /// </summary>
        public void Logout()
        {
            Debug.Log("Signed out of Google");
        }
    }
}
