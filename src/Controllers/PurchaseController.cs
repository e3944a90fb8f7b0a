/*
 * Connects scene objects to purchasing by forwarding pay-as-you-go and subscription package
 * loading, buying, switching, cancelling, status checks and business code handling to the assigned
 * PurchaseModel. SetPayAsYouGoPackage and SetSubscriptionPackage pass a product id to the model,
 * while the Buy and Change calls take none of their own, so the chosen product is held in the
 * model. The three properties read through to the model on each access.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class PurchaseController : MonoBehaviour
    {
        public PurchaseModel PurchaseModel;

        public string BusinessCode => PurchaseModel.BusinessCode;
        /// <summary>
        /// A property despite the Get prefix; it reads the model's current value each time.
        /// </summary>
        public SubscriptionStatusData GetSubscriptionStatusData => PurchaseModel.GetSubscriptionStatusData;
        public PayAsYouGoPackageData LastPurchasePackage => PurchaseModel.LastPurchasePackage;

        public void GetPayAsYouGoPackages(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.GetPayAsYouGoPackages(OnSuccess, OnFailed);
        }

        public void GetSubscriptionPackages(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.GetSubscriptionPackages(OnSuccess, OnFailed);
        }

        public void BuyPayAsYouGo(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.BuyPayAsYouGo(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Two success paths, OnSuccess or OnDowngradeSuccess, with the model deciding which;
        /// isTrial passes through unchanged.
        /// </summary>
        public void BuySubscription(bool isTrial, Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            PurchaseModel.BuySubscription(isTrial, OnSuccess, OnDowngradeSuccess, OnFailed);
        }

        public void ActiveSubscription(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.ActiveSubscription(OnSuccess, OnFailed);
        }

        public void ChangeSubscription(Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            PurchaseModel.ChangeSubscription(OnSuccess, OnDowngradeSuccess, OnFailed);
        }

        public void CancelSubscriptionPlan(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.CancelSubscriptionPlan(OnSuccess,OnFailed);
        }

        public void GetSubscriptionStatus(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.GetSubscriptionStatus(OnSuccess, OnFailed);
        }

        public void SetPayAsYouGoPackage(string productId)
        {
            PurchaseModel.SetPayAsYouGoPackage(productId);
        }

        public void SetSubscriptionPackage(string productId)
        {
            PurchaseModel.SetSubscriptionPackage(productId);
        }

        public void ValidateBusinessCode(string code, Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.ValidateBusinessCode(code,OnSuccess, OnFailed);
        }

        public void DeleteBusinessCode()
        {
            PurchaseModel.DeleteBusinessCode();
        }

        /// <summary>
        /// A public parameterless Reset on a MonoBehaviour is also the method Unity calls when the
        /// component is reset in the Editor, so it can run then as well as when called.
        /// </summary>
        public void Reset()
        {
            PurchaseModel.Reset();
        }
    }
}
