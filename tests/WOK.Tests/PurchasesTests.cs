/*
 * Purchase tests that drive PurchaseController through StartHost.Do command lines and match the
 * text each command prints, such as an OnFailed call or a "= value" readout. Every test signs in
 * and loads both package lists before it runs. The first buys pings and a plan through the
 * standalone web view, then loads the subscription status and tries the plan endpoints. The second
 * shows that a store-side plan change needs a receipt the server accepts, using answers queued on
 * InAppPurchasingModel.
 */
using System.Linq;
using WOK.Example;
using WOK.Models;
using Xunit;

namespace WOK.Tests
{
    /// <summary>Purchases have no view of their own: the player taps PurchaseController from the start.</summary>
    public class PurchasesTests
    {
        public PurchasesTests()
        {
            StartHost.Start();
            StartHost.SignIn();
            // Both package lists are fetched before any Set...Package command names a package by
            // its id.
            Do("tap PurchaseController GetPayAsYouGoPackages", "tap PurchaseController GetSubscriptionPackages");
        }

        /// <summary>
        /// Runs the lines in order and joins what they print, so one Contains can check the output
        /// of any of them.
        /// </summary>
        static string Do(params string[] lines) => string.Concat(lines.Select(StartHost.Do));

        [Fact]
        public void BuysPingsAndAPlanInTheWebViewAndReachesThePlanEndpoints()
        {
            // An invalid code clears the one stored before.
            Do("tap PurchaseController ValidateBusinessCode WOKBIZ");
            Assert.Contains("OnFailed(\"Not Validate Code\")", Do("tap PurchaseController ValidateBusinessCode NOPE"));
            Assert.Contains("= \"\"", Do("tap PurchaseController BusinessCode"));

            Do("tap PurchaseController SetPayAsYouGoPackage wok.pings.20", "tap PurchaseController ValidateBusinessCode KIND10", "tap PurchaseController BuyPayAsYouGo");
            Assert.True(StartHost.Visible("StandaloneWebView"));
            // The web view's page text names the chosen package and its price.
            Assert.Contains("20 Pings: $14.99", Do("tap StandaloneWebviewModel/canvasWebViewPrefab WebView"));
            // After the purchase starts, the code validated before it is no longer stored.
            Assert.Contains("= \"\"", Do("tap PurchaseController BusinessCode"));
            Do("tap StandaloneWebView/closeButton Press");
            Assert.False(StartHost.Visible("StandaloneWebView"));

            Do("tap PurchaseController SetSubscriptionPackage wok.plan.monthly", "tap PurchaseController BuySubscription true");
            Assert.Contains("Monthly plan", Do("tap StandaloneWebviewModel/canvasWebViewPrefab WebView"));
            Do("tap StandaloneWebView/closeButton Press", "tap PurchaseController GetSubscriptionStatus");
            // The loaded status reports provider 2, no active plan and trial eligibility.
            Assert.Contains("\"Provider\":2,\"Status\":\"unsubscribed\",\"IsSubscribed\":false,\"IsTrialEligible\":true", Do("tap PurchaseController GetSubscriptionStatusData"));
            // Provider 2: each call goes to the server, which holds no paid plan for this user.
            Assert.Contains("OnFailed(\"You have no subscription to change\")", Do("tap PurchaseController ChangeSubscription"));
            Assert.Contains("OnFailed(\"You have no trial to activate\")", Do("tap PurchaseController ActiveSubscription"));
            Assert.Contains("OnFailed(\"You have no subscription to cancel\")", Do("tap PurchaseController CancelSubscriptionPlan"));
        }

        [Fact]
        public void StoreChangeNeedsAPaidReceipt()
        {
            // Before the status is loaded the provider is 0, so the change goes through the store.
            var store = (InAppPurchasingModel)Scene.Find("InAppPurchasingModel");
            Do("tap PurchaseController SetSubscriptionPackage wok.plan.yearly");
            // With no store answer queued, the change fails with the model's not-paid text.
            Assert.Contains(InAppPurchasingModel.NotPaid, Do("tap PurchaseController ChangeSubscription"));
            // Each QueueAnswer sets the store's answer for the next ChangeSubscription; this
            // receipt is one the server cannot verify.
            store.QueueAnswer("made-up-receipt");
            Assert.Contains("OnFailed(\"The store receipt could not be verified\")", Do("tap PurchaseController ChangeSubscription"));
            store.QueueAnswer(null, "wok.plan.monthly");
            Assert.Contains("OnFailed(\"You have no subscription to downgrade\")", Do("tap PurchaseController ChangeSubscription"));
        }
    }
}
