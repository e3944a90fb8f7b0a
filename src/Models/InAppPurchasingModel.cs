using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("WOK.Tests")]

namespace WOK.Models
{
    /// <summary>
    /// The in-app store. The desktop player reaches no store, so every purchase answers unpaid;
    /// only a test may queue one other answer.
    /// </summary>
    public class InAppPurchasingModel : MonoBehaviour
    {
        public const string NotPaid = "The purchase was not paid: no store is available on this device.";

        private string queuedReceipt;
        private string queuedDowngrade;

        /// <summary>
        /// Answers with a receipt (upgrade), a product id (downgrade) or an error.
        /// </summary>
        public void BuySubscription(string productId, Action<string> OnReceipt, Action<string> OnDowngrade, Action<string> OnFailed)
        {
            string receipt = queuedReceipt, downgrade = queuedDowngrade;
            Reset();
            if (receipt != null)
            {
                OnReceipt?.Invoke(receipt);
            }
            else if (downgrade != null)
            {
                OnDowngrade?.Invoke(downgrade);
            }
            else
            {
                OnFailed?.Invoke(NotPaid);
            }
        }

        /// <summary>
        /// Tests only: the store's next answer, a receipt or a downgrade to a product.
        /// </summary>
        internal void QueueAnswer(string receipt, string downgradeProductId = null)
        {
            queuedReceipt = receipt;
            queuedDowngrade = downgradeProductId;
        }

        public void Reset()
        {
            queuedReceipt = null;
            queuedDowngrade = null;
        }
    }
}
