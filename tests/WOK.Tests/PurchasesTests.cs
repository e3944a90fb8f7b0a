using System;
using UnityEngine;
using WOK.Controllers;
using WOK.Models;
using Xunit;

namespace WOK.Tests
{
    /// <summary>Runs a call with OnSuccess/OnFailed on the frame loop; null when it succeeded, else the error.</summary>
    static class Job
    {
        public static string Run(Action<Action, Action<string>> call)
        {
            bool done = false;
            string error = null;
            call(() => done = true, e => { error = e; done = true; });
            TestHost.Wait(() => done);
            return error;
        }
    }

    public class PurchasesTests
    {
        readonly PurchaseController controller;
        readonly PurchaseModel model;
        readonly InAppPurchasingModel store;

        public PurchasesTests()
        {
            TestHost.Start();
            TestHost.SignIn();
            var go = new GameObject("Purchases");
            model = go.AddComponent<PurchaseModel>();
            model.APIModel = go.AddComponent<APIModel>();
            model.InAppPurchasingModel = store = go.AddComponent<InAppPurchasingModel>();
            model.BricksModel = go.AddComponent<BricksModel>();
            controller = go.AddComponent<PurchaseController>();
            controller.PurchaseModel = model;
            Assert.Null(Job.Run(controller.GetPayAsYouGoPackages));
            Assert.Null(Job.Run(controller.GetSubscriptionPackages));
        }

        [Fact]
        public void BuysPingsWithACodeAndReachesThePlanEndpointsThroughTheServer()
        {
            string opened = null;
            Application.LogCallback log = (text, trace, type) => { if (text.StartsWith("OpenURL: ")) opened = text.Substring(9); };
            Application.logMessageReceived += log;
            controller.SetPayAsYouGoPackage(model.PayAsYouGoPackageData[1].ProductId);
            Assert.Null(Job.Run((ok, fail) => controller.ValidateBusinessCode("KIND10", ok, fail)));
            Assert.Equal("KIND10", controller.BusinessCode);
            Assert.Null(Job.Run(controller.BuyPayAsYouGo));
            Application.logMessageReceived -= log;
            Assert.StartsWith(Constant.BaseUrl + "checkout/", opened);
            Assert.Equal("", controller.BusinessCode);

            controller.SetSubscriptionPackage(model.SubscriptionPackageData[0].ProductId);
            Assert.Null(Job.Run((ok, fail) => controller.BuySubscription(true, ok, ok, fail)));
            Assert.Null(Job.Run(controller.GetSubscriptionStatus));
            var status = controller.GetSubscriptionStatusData;
            Assert.Equal((2, "unsubscribed", true), (status.Provider, status.Status, status.IsTrialEligible));
            // Provider 2: each call goes to the server, which holds no paid plan for this user.
            Assert.Equal("You have no subscription to change", Job.Run((ok, fail) => controller.ChangeSubscription(ok, ok, fail)));
            Assert.Equal("You have no trial to activate", Job.Run(controller.ActiveSubscription));
            Assert.Equal("You have no subscription to cancel", Job.Run(controller.CancelSubscriptionPlan));
        }

        [Fact]
        public void StoreChangeNeedsAPaidReceipt()
        {
            // Before the status is loaded the provider is 0, so the change goes through the store.
            controller.SetSubscriptionPackage("wok.plan.yearly");
            Assert.Equal(InAppPurchasingModel.NotPaid, Job.Run((ok, fail) => controller.ChangeSubscription(ok, ok, fail)));
            store.QueueAnswer("made-up-receipt");
            Assert.Equal("The store receipt could not be verified", Job.Run((ok, fail) => controller.ChangeSubscription(ok, ok, fail)));
            store.QueueAnswer(null, "wok.plan.monthly");
            Assert.Equal("You have no subscription to downgrade", Job.Run((ok, fail) => controller.ChangeSubscription(ok, ok, fail)));
        }

        [Fact]
        public void AnInvalidBusinessCodeClearsTheStoredOne()
        {
            Assert.Null(Job.Run((ok, fail) => controller.ValidateBusinessCode("WOKBIZ", ok, fail)));
            Assert.Equal("Not Validate Code", Job.Run((ok, fail) => controller.ValidateBusinessCode("NOPE", ok, fail)));
            Assert.Equal("", controller.BusinessCode);
        }
    }
}
