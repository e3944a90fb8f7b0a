using System;
using System.Web;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Extensions;
using AppleAuth.Interfaces;
using UnityEngine;

namespace WOK.Models
{
    /// <summary>
    /// Handles Sign in with Apple: native login with a saved-credential shortcut on mobile, and a
    /// web view flow on desktop that yields an authorization code.
    /// </summary>
    public class AppleLoginDispatcher : MonoBehaviour, IModel
    {
        // Apple SignIn
        string AppleRedirectUri = Constant.BaseUrl + "signin-return/";

        public StandaloneWebviewModel StandaloneWebviewModel;
        IAppleAuthManager authManager;
        /// <summary>
        /// Set by InitAppleAuth; both login entry points call it first and then re-enter
        /// themselves, so initialisation runs once per instance.
        /// </summary>
        bool isInitialized=false;

        public string BaseUrl { get { return Constant.BaseUrl + "api/v2/"; } }
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            if (OnInitCompleted != null)
            {
                OnInitCompleted(this);
            }
        }

        private void InitAppleAuth(Action OnSuccess)
        {
            isInitialized = true;
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }

        /// <summary>
        /// Pumps the auth manager every frame so its pending callbacks are delivered; nothing runs
        /// while authManager is null.
        /// </summary>
        private void Update()
        {
            if (authManager != null)
            {
                authManager.Update();
            }
        }


        /// <summary>
        /// Reports the Apple user id, email and full name through OnSuccess. A stored login type of
        /// 2 with a saved social id allows reuse of saved details.
        /// </summary>
        public void AppleLogin(Action<string, string, string> OnSuccess, Action<string> OnFailed)
        {
            if (isInitialized)
            {
                // All three conditions must hold; otherwise a full Apple login is requested.
                if (PlayerPrefs.HasKey (key: Constant.LoginType) && PlayerPrefs.GetInt(key: Constant.LoginType) == 2 && PlayerPrefs.HasKey (key: Constant.SOCIALID))
                {
                    CheckCredentialStatusForUserId(PlayerPrefs.GetString(key: Constant.SOCIALID), (state) => 
                    {
                        // Only an Authorized state reuses saved details; Revoked, NotFound or any
                        // other state falls through to a fresh login.
                        if (state == CredentialState.Authorized)
                        {
                            AttemptQuickLogin(OnSuccess: OnSuccess, OnFailed: OnFailed);
                        }
                        else
                        {
                            AttemptAppleLogin(OnSuccess: OnSuccess, OnFailed: OnFailed);
                        }
                    }, (error) => 
                    {
                        // A failed state check is not reported to the caller; it falls back to a
                        // full login instead.
                        AttemptAppleLogin(OnSuccess: OnSuccess, OnFailed: OnFailed);
                    });
                }
                else
                {
                    AttemptAppleLogin(OnSuccess: OnSuccess, OnFailed: OnFailed);
                }
            }
            else
            {
                // Initialises and then calls itself again, so the saved-credential branch above is
                // taken on this first call too.
                InitAppleAuth(() =>
                {
                    AppleLogin(OnSuccess: OnSuccess, OnFailed: OnFailed);
                });
            }
        }

        /// <summary>
        /// Asks for email and full name. Apple returns these only on some logins, so fullName stays
        /// empty when FullName is null.
        /// </summary>
        private void AttemptAppleLogin(Action<string, string, string> OnSuccess, Action<string> OnFailed)
        {
            // Creates an Apple SignIn request
            var loginArgs = new AppleAuthLoginArgs(LoginOptions.IncludeEmail | LoginOptions.IncludeFullName);

            this.authManager.LoginWithAppleId(
                loginArgs,
                credential =>
                {
                    var appleIdCredential = credential as IAppleIDCredential;
                    // A credential that is not an IAppleIDCredential invokes neither callback, so
                    // the caller gets no reply.
                    if (appleIdCredential != null)
                    {
                        string fullName = "";
                        if (appleIdCredential.FullName != null)
                        {
                            fullName = appleIdCredential.FullName.ToLocalizedString(PersonNameFormatterStyle.Long, false);
                        }
                        OnSuccess?.Invoke(credential.User, appleIdCredential.Email, fullName);
                    }
                },
                error =>
                {
                    // Something went wrong
                    var authorizationErrorCode = error.GetAuthorizationErrorCode();
                    // The error code is read but not passed on; the caller only ever receives this
                    // fixed message.
                    OnFailed?.Invoke("Sign in with Apple failed");
                });
        }

        /// <summary>
        /// Returns the saved id, email and name without contacting Apple. Missing keys come back as
        /// empty strings from PlayerPrefs.
        /// </summary>
        private void AttemptQuickLogin(Action<string, string, string> OnSuccess, Action<string> OnFailed)
        {
            if (OnSuccess != null)
                OnSuccess(PlayerPrefs.GetString(key: Constant.SOCIALID), PlayerPrefs.GetString(key: Constant.Email), PlayerPrefs.GetString(key: Constant.Name));
        }

        private void CheckRevokeCredential()
        {
            // Clears the saved login type, id and email when Apple reports revocation, so the next
            // AppleLogin takes the full login path. The saved name is kept.
            authManager.SetCredentialsRevokedCallback(result =>
            {
                Debug.Log("Received revoked callback " + result);
                PlayerPrefs.DeleteKey(key: Constant.LoginType);
                PlayerPrefs.DeleteKey(key: Constant.SOCIALID);
                PlayerPrefs.DeleteKey(key: Constant.Email);
            });
        }

        /// <summary>
        /// The Credential Provider API provides methods that inform your app about State changes
        /// for user credentials. To learn more, read our guide on Handling User Credentials.
        /// Because a user might update their credentials at any time, even when your app is not running,
        /// you should check credential state when your app launches. Call this method to request a users credential state.
        /// We'll call your defined callback with a credential state: Authorized, Revoked, or NotFound if no user account was found for the provided ID.
        /// </summary>
        /// <param name="appleUserId">Apple user identifier.</param>
        /// <param name="OnSuccess">The appropriate credential state for the given user id will be returned if no error has ocurred.</param>
        /// <param name="OnFailed">If there was an error while requesting the credential state, a message describing it will be returned.</param>
        /// <remarks><see cref="CredentialState"/> list of possible options.</remarks>
        private void CheckCredentialStatusForUserId(string appleUserId, Action<CredentialState> OnSuccess, Action<string> OnFailed)
        {
            // If there is an apple ID available, we should check the credential state
            authManager.GetCredentialState(
                appleUserId,
                state =>
                {
                    // Revoked and NotFound both clear the saved login keys before the state is
                    // passed on, so no later call can take the quick path with them.
                    if (state == CredentialState.Revoked || state == CredentialState.NotFound)
                    {
                        PlayerPrefs.DeleteKey(key: Constant.LoginType);
                        PlayerPrefs.DeleteKey(key: Constant.SOCIALID);
                        PlayerPrefs.DeleteKey(key: Constant.Email);
                    }
                    OnSuccess?.Invoke(state);
                },
                error =>
                {
                    var authorizationErrorCode = error.GetAuthorizationErrorCode();
                    Debug.LogWarning("Error while trying to get credential state " + authorizationErrorCode.ToString() + " " + error.ToString());
                    OnFailed?.Invoke("Error while trying to get credential state " + authorizationErrorCode.ToString() + " " + error.ToString());
                });
        }

        /// <summary>
        /// Desktop flow: opens the backend's Apple auth page and hands back the "code" query
        /// parameter from the final URL. It fails when the stored login type is already 2.
        /// </summary>
        public void AppleLoginOnDesktop(Action<string> OnSuccess, Action<string> OnFailed)
        {
            if (isInitialized)
            {
                Debug.Log ("Apple Login : " + PlayerPrefs.HasKey(key: Constant.LoginType) + " --- " + PlayerPrefs.GetInt(key: Constant.LoginType));
                // The second HasKey check repeats the first clause; this reduces to "no login type
                // saved, or it is not 2".
                if (!PlayerPrefs.HasKey(key: Constant.LoginType) || (PlayerPrefs.HasKey(key: Constant.LoginType) && PlayerPrefs.GetInt(key: Constant.LoginType) != 2))
                {
                    string url = BaseUrl + "auth/apple";

                    if (!string.IsNullOrEmpty(url))
                    {
                        // open the browser
                        if(StandaloneWebviewModel != null)
                        {
                            StandaloneWebviewModel.OpenWebView(url, (lastUrl) =>
                            {
                                // Parse the "code" parameter from the URL
                                Debug.Log("Last URL " + lastUrl);
                                // new Uri throws on a relative or malformed lastUrl, and the
                                // exception is not caught here.
                                var uri = new Uri(lastUrl);
                                var query = HttpUtility.ParseQueryString(uri.Query);
                                var code = query["code"];
                                if (!string.IsNullOrEmpty(code))
                                {
                                    // login successful and gives us the authorization code
                                    OnSuccess?.Invoke(code);
                                }
                                else
                                {
                                    // login unsuccessful
                                    Debug.LogError("Authorization code is null");
                                    OnFailed?.Invoke("Authorization code is null");
                                }
                            });

                        }
                        else
                        {
                            // Without a web view the system browser opens instead, and no code
                            // comes back on this path.
                            Application.OpenURL(url);
                            OnFailed?.Invoke("Apple login opened in the browser");
                        }
                        
                    }
                }
                else
                {
                    OnFailed?.Invoke("Apple login is already active");
                }
            }
            else
            {
                InitAppleAuth(OnSuccess: () =>
                {
                    AppleLoginOnDesktop(OnSuccess, OnFailed);
                });
            }
        }
    }
}
