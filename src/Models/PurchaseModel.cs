/*
 * Drives purchasing against the server. It loads the pay-as-you-go and subscription package lists,
 * and keeps the package the user picked plus an optional validated business code. It then turns
 * these into payment or plan-change requests. Callers pick a package with SetPayAsYouGoPackage or
 * SetSubscriptionPackage after the matching list has loaded, then call a Buy or Change method,
 * which reads that selection. A checkout URL from the server opens in StandaloneWebviewModel when
 * one is assigned, otherwise in the system browser. Subscription operations branch on the Provider
 * in the cached status, and several of them refresh brick data through BricksModel before the
 * caller's success callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class PurchaseModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public InAppPurchasingModel InAppPurchasingModel;
        public BricksModel BricksModel;
        public StandaloneWebviewModel StandaloneWebviewModel;

        public SubscriptionStatusData GetSubscriptionStatusData { get { return SubscriptionStatusData; } }
        public PayAsYouGoPackageData LastPurchasePackage { get { return lastPurchasePayAsYouGoPackage; } }
        public string BusinessCode { get { return businessCode; } }

        /// <summary>
        /// Listeners receive each freshly loaded list right after it replaces the cached one,
        /// before the caller's OnSuccess runs.
        /// </summary>
        public Action<List<PayAsYouGoPackageData>> OnLoadedPayAsYouGoPackages;
        public Action<List<SubscriptionPackageData>> OnLoadedSubscriptionPackages;

        public List<PayAsYouGoPackageData> PayAsYouGoPackageData;
        public List<SubscriptionPackageData> SubscriptionPackageData;

        /// <summary>
        /// Set only by SetPayAsYouGoPackage and SetSubscriptionPackage and cleared by Reset; the
        /// Buy and Change methods read these without a null check, so a package must be selected
        /// first.
        /// </summary>
        private PayAsYouGoPackageData selectedPayAsYouGoPackage;
        private SubscriptionPackageData selectedSubscriptionPackage;
        /// <summary>
        /// Starts as an empty object so the Provider checks in ActiveSubscription,
        /// ChangeSubscription and CancelSubscriptionPlan can run before any status has been
        /// fetched.
        /// </summary>
        private SubscriptionStatusData SubscriptionStatusData = new SubscriptionStatusData();

        private PayAsYouGoPackageData lastPurchasePayAsYouGoPackage;
        /// <summary>
        /// Empty after DeleteBusinessCode; sent as OrganizationCode only with a pay-as-you-go
        /// payment request.
        /// </summary>
        private string businessCode;

        /// <summary>
        /// Raised with the current code whenever it is accepted or cleared, so it also fires with
        /// an empty string after a failed validation or a payment-URL response.
        /// </summary>
        public Action<string> OnApplyBusinessCode;

        /// <summary>
        /// Needs no setup, so it reports completion at once and never calls OnInitFailed.
        /// </summary>
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        /// <summary>
        /// Replaces the cached PayAsYouGoPackageData with the server list; on error the message is
        /// logged and passed on, and the old list stays in place.
        /// </summary>
        public void GetPayAsYouGoPackages(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetPayAsYouGoPackages(response =>
            {
                PayAsYouGoPackageData = response.ResponseData.PayAsYouGoPackageData;
                OnLoadedPayAsYouGoPackages?.Invoke(PayAsYouGoPackageData);
                OnSuccess?.Invoke();
            }, error =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Same flow as GetPayAsYouGoPackages, applied to the subscription package list and its
        /// listener.
        /// </summary>
        public void GetSubscriptionPackages(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetSubscriptionPackages(response =>
            {
                SubscriptionPackageData = response.ResponseData.SubscriptionPackageData;
                OnLoadedSubscriptionPackages?.Invoke(SubscriptionPackageData);
                OnSuccess?.Invoke();
            }, error =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Runs two requests in sequence, trial eligibility first and then status. The eligibility
        /// is copied onto the newly received status object because that response replaces the
        /// cached status wholesale. If the trial check fails, the status request is not sent.
        /// </summary>
        public void GetSubscriptionStatus(Action OnSuccess, Action<string> OnFailed)
        {
            CheckTrialStatus(IsEligible =>
            {
                APIModel.GetSubscriptionStatus(response =>
                {
                    Debug.Log(response.ResponseData.SubscriptionStatusData.IsSubscribed);
                    SubscriptionStatusData = response.ResponseData.SubscriptionStatusData;
                    SubscriptionStatusData.IsTrialEligible = IsEligible;
                    OnSuccess?.Invoke();
                }, error =>
                {
                    Debug.LogError(error);
                });
            }, error =>
            {
            });
        }

        public void BuyPayAsYouGo(Action OnSuccess, Action<string> OnFailed)
        {
            // Uses the selected package's brick quantity and product id plus any validated
            // business code; with no package selected, reading its fields throws.
            var request = new APIModel.GeneratePaymentURLRequest()
            {
                BricksQty = selectedPayAsYouGoPackage.BrickQty,
                ProductId = selectedPayAsYouGoPackage.ProductId,
                Platform = Constant.Platform,
                OrganizationCode = businessCode,
            };

            APIModel.GeneratePaymentURL(request, response =>
            {
                // The business code is cleared as soon as a payment URL response arrives, so each
                // validated code goes into a single payment request and listeners then see an
                // empty code.
                DeleteBusinessCode();
                // An empty CheckOutURL opens nothing, but the call still counts as a success.
                if (!string.IsNullOrEmpty(response.ResponseData.CheckOutURL))
                {
                    if (StandaloneWebviewModel != null)
                    {
                        StandaloneWebviewModel.OpenWebView(response.ResponseData.CheckOutURL, null);
                    }
                    else
                    {
                        Application.OpenURL(response.ResponseData.CheckOutURL);
                    }
                }
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void BuySubscription(bool isTrial, Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            // The quantity is fixed at 1 and no business code is sent, unlike the pay-as-you-go
            // request.
            var request = new APIModel.GenerateSubscriptionPaymentURLRequest()
            {
                BricksQty = 1,
                ProductId = selectedSubscriptionPackage.ProductId,
                Platform = Constant.Platform
            };

            APIModel.GenerateSubscriptionPaymentURL(request, response =>
            {
                if (!string.IsNullOrEmpty(response.ResponseData.CheckOutURL))
                {
                    if (StandaloneWebviewModel != null)
                    {
                        StandaloneWebviewModel.OpenWebView(response.ResponseData.CheckOutURL, null);
                    }
                    else
                    {
                        Application.OpenURL(response.ResponseData.CheckOutURL);
                    }
                }
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void ActiveSubscription(Action OnSuccess, Action<string> OnFailed)
        {
            // Provider 2 uses a dedicated deactivation call; any other value goes to the generic
            // activation request.
            if (SubscriptionStatusData.Provider == 2)
            {
                APIModel.DeactivateStripeTrialSubscription(response =>
                {
                    // The caller's callbacks are handed to the brick refresh, so OnSuccess fires
                    // only after brick data is updated, and a refresh error reaches OnFailed.
                    BricksModel.UpdateBricksData(OnSuccess, OnFailed);
                }, error =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
                return;
            }

            var request = new APIModel.ActiveSubscriptionRequest();
            APIModel.ActiveSubscription(request, response =>
            {
                BricksModel.UpdateBricksData(OnSuccess, OnFailed);
            }, error =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void ChangeSubscription(Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            // With Provider 2 the plan change is a single server request; otherwise the store
            // purchase runs first and its receipt is then sent to the server.
            if (SubscriptionStatusData.Provider == 2)
            {
                var request = new APIModel.ChangeStripeSubscriptionRequest()
                {
                    ProductId = selectedSubscriptionPackage.ProductId,
                    Platform = Constant.Platform,
                    Quantity = 1
                };

                APIModel.ChangeStripeSubscription(request, response =>
                {
                    BricksModel.UpdateBricksData(OnSuccess, OnFailed);
                }, error =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
                return;
            }

            // The store reports one of three outcomes: a receipt for an upgrade, a product id for
            // a downgrade, or an error. Each handler clears InAppPurchasingModel state with Reset.
            InAppPurchasingModel.BuySubscription(selectedSubscriptionPackage.ProductId, receipt =>
            {
                var request = new APIModel.ChangeSubscriptionRequest()
                {
                    Platform = Constant.Platform,
                    Receipt = receipt
                };

                APIModel.ChangeSubscription(request, response =>
                {
                    BricksModel.UpdateBricksData(OnSuccess, OnFailed);
                }, error =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });

                // Reset runs right after the server request is started, without waiting for its
                // reply.
                InAppPurchasingModel.Reset();
            }, productId =>
            {
                // A downgrade is reported to the server through DowngradeSubscription and ends in
                // OnDowngradeSuccess, with no brick refresh.
                DowngradeSubscription(productId, () =>
                {
                    OnDowngradeSuccess?.Invoke();
                }, error =>
                {
                    OnFailed?.Invoke(error);
                });

                InAppPurchasingModel.Reset();
            }, error =>
            {
                InAppPurchasingModel.Reset();
                OnFailed?.Invoke(error);
            });
        }

        public void DowngradeSubscription(string productId, Action OnSuccess, Action<string> OnFailed)
        {
            var request = new APIModel.DowngradeSubscriptionRequest()
            {
                ProductId = productId
            };

            APIModel.DowngradeSubscription(request, response =>
            {
                OnSuccess?.Invoke();
            }, error =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void CancelSubscriptionPlan(Action OnSuccess, Action<string> OnFailed)
        {
            // Only Provider 2 can cancel from here; for any other provider the method logs a
            // message and calls neither callback.
            if (SubscriptionStatusData.Provider == 2)
            {
                APIModel.CancelSubscribtion(response =>
                {
                    OnSuccess?.Invoke();
                }, error =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
                return;
            }
            Debug.Log("Subscription settings not supported on this platform.");
        }

        public void CheckTrialStatus(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            APIModel.CheckTrialStatus(response =>
            {
                // Passes only the eligibility flag from the response's info block to the caller.
                OnSuccess?.Invoke(response.ResponseData.info.IsEligible);
            }, error =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Clears the selection first, so an empty or unknown product id leaves nothing selected;
        /// the package list must already be loaded, since Find is called on it directly.
        /// </summary>
        public void SetPayAsYouGoPackage(string productId)
        {
            selectedPayAsYouGoPackage = null;
            if (!string.IsNullOrEmpty(productId))
            {
                PayAsYouGoPackageData packageData = PayAsYouGoPackageData.Find(x => x.ProductId == productId);
                if (packageData != null)
                {
                    selectedPayAsYouGoPackage = packageData;
                }
            }
        }

        /// <summary>
        /// Same rules as SetPayAsYouGoPackage, applied to the subscription list.
        /// </summary>
        public void SetSubscriptionPackage(string productId)
        {
            selectedSubscriptionPackage = null;
            if (!string.IsNullOrEmpty(productId))
            {
                SubscriptionPackageData packageData = SubscriptionPackageData.Find(x => x.ProductId == productId);
                if (packageData != null)
                {
                    selectedSubscriptionPackage = packageData;
                }
            }
        }

        /// <summary>
        /// A valid code is stored, then OnSuccess runs, then the code is announced. An invalid code
        /// or a request error clears any stored code and announces the empty value. OnFailed then
        /// runs with either the fixed text or the server error.
        /// </summary>
        public void ValidateBusinessCode(string code, Action OnSuccess, Action<string> OnFailed)
        {
            var request = new APIModel.ValidateCodeRequest()
            {
                Code = code
            };

            APIModel.ValidateCode(request, response =>
            {
                if (response.ResponseData.Validation.IsValid)
                {
                    businessCode = code;
                    OnSuccess?.Invoke();
                    OnApplyBusinessCode?.Invoke(businessCode);
                }
                else
                {
                    DeleteBusinessCode();
                    OnFailed?.Invoke("Not Validate Code");
                }

            }, error =>
            {
                DeleteBusinessCode();
                OnFailed?.Invoke(error);
            });
        }
        public void DeleteBusinessCode()
        {
            businessCode = string.Empty;
            OnApplyBusinessCode?.Invoke(businessCode);
        }

        /// <summary>
        /// Clears both package selections but keeps the business code, the cached lists and the
        /// subscription status.
        /// </summary>
        public void Reset()
        {
            selectedPayAsYouGoPackage = null;
            selectedSubscriptionPackage = null;
        }
    }
}
