/*
 * Declares the request and response shapes for package lists, subscription status, trial
 * eligibility, checkout links, subscription changes and business code validation, and wraps each
 * endpoint in a one-line call. Reads go through Get with only a path. Writes go through Send with
 * POST, the path and a request object, or null where the endpoint takes no body. Each caller gets
 * a typed response through OnSuccess or an error string through OnFailed. The wrappers keep no
 * state of their own, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using WOK.Data;

/// <summary>
/// Packages, checkout links, business codes and subscriptions.
/// </summary>
public partial class APIModel
{
    /// <summary>
    /// Each nested Data class is the payload type handed to Response, so a caller reaches the list
    /// through the response's data, as NotificationModel does with its own list.
    /// </summary>
    public class PayAsYouGoPackagesResponse : Response<PayAsYouGoPackagesResponse.Data>
    {
        public class Data { public List<PayAsYouGoPackageData> PayAsYouGoPackageData; }
    }

    public class SubscriptionPackagesResponse : Response<SubscriptionPackagesResponse.Data>
    {
        public class Data { public List<SubscriptionPackageData> SubscriptionPackageData; }
    }

    public class SubscriptionStatusResponse : Response<SubscriptionStatusResponse.Data>
    {
        public class Data { public SubscriptionStatusData SubscriptionStatusData; }
    }

    public class TrialStatusResponse : Response<TrialStatusResponse.Data>
    {
        /// <summary>
        /// The flag sits one level deeper than in the other responses: Data.info.IsEligible, with
        /// info in lower case.
        /// </summary>
        public class Data { public Info info; }
        public class Info { public bool IsEligible; }
    }

    public class PaymentURLResponse : Response<PaymentURLResponse.Data>
    {
        public class Data { public string CheckOutURL; }
    }

    public class ValidateCodeResponse : Response<ValidateCodeResponse.Data>
    {
        /// <summary>
        /// A caller reads the outcome as Data.Validation.IsValid.
        /// </summary>
        public class Data { public Result Validation; }
        public class Result { public bool IsValid; }
    }

    /// <summary>
    /// Matches GenerateSubscriptionPaymentURLRequest field for field, plus OrganizationCode.
    /// </summary>
    public class GeneratePaymentURLRequest
    {
        public int BricksQty;
        public string ProductId;
        public string Platform;
        public string OrganizationCode;
    }

    public class GenerateSubscriptionPaymentURLRequest
    {
        public int BricksQty;
        public string ProductId;
        public string Platform;
    }

    /// <summary>
    /// Has no fields, so ActiveSubscription posts an empty request object, whereas
    /// DeactivateStripeTrialSubscription and CancelSubscribtion pass null.
    /// </summary>
    public class ActiveSubscriptionRequest { }

    public class ChangeStripeSubscriptionRequest
    {
        public string ProductId;
        public string Platform;
        public int Quantity;
    }

    /// <summary>
    /// Unlike the Stripe change, this carries a platform and a receipt string rather than a product
    /// id and quantity.
    /// </summary>
    public class ChangeSubscriptionRequest
    {
        public string Platform;
        public string Receipt;
    }

    public class DowngradeSubscriptionRequest
    {
        public string ProductId;
    }

    public class ValidateCodeRequest
    {
        public string Code;
    }

    public void GetPayAsYouGoPackages(Action<PayAsYouGoPackagesResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("packages/pay-as-you-go", OnSuccess, OnFailed);
    }

    public void GetSubscriptionPackages(Action<SubscriptionPackagesResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("packages/subscriptions", OnSuccess, OnFailed);
    }

    public void GetSubscriptionStatus(Action<SubscriptionStatusResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("subscriptions/status", OnSuccess, OnFailed);
    }

    public void CheckTrialStatus(Action<TrialStatusResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("subscriptions/trial", OnSuccess, OnFailed);
    }

    public void GeneratePaymentURL(GeneratePaymentURLRequest request, Action<PaymentURLResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "payments/checkout", request, OnSuccess, OnFailed);
    }

    public void GenerateSubscriptionPaymentURL(GenerateSubscriptionPaymentURLRequest request, Action<PaymentURLResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "subscriptions/checkout", request, OnSuccess, OnFailed);
    }

    /// <summary>
    /// Response&lt;object&gt; types no payload, so these callbacks only tell success from failure.
    /// </summary>
    public void ActiveSubscription(ActiveSubscriptionRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "subscriptions/activate", request, OnSuccess, OnFailed);
    }

    /// <summary>Ends the web checkout plan's trial so the paid plan starts.</summary>
    public void DeactivateStripeTrialSubscription(Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "subscriptions/stripe/end-trial", null, OnSuccess, OnFailed);
    }

    public void ChangeStripeSubscription(ChangeStripeSubscriptionRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "subscriptions/stripe/change", request, OnSuccess, OnFailed);
    }

    public void ChangeSubscription(ChangeSubscriptionRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "subscriptions/change", request, OnSuccess, OnFailed);
    }

    public void DowngradeSubscription(DowngradeSubscriptionRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "subscriptions/downgrade", request, OnSuccess, OnFailed);
    }

    /// <summary>
    /// Posts to the stripe cancel path with no body.
    /// </summary>
    public void CancelSubscribtion(Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "subscriptions/stripe/cancel", null, OnSuccess, OnFailed);
    }

    public void ValidateCode(ValidateCodeRequest request, Action<ValidateCodeResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "business-codes/validate", request, OnSuccess, OnFailed);
    }
}
