using System;

namespace WOK.Data
{
    /// <summary>
    /// The user's plan as the server reports it. Provider is where the plan is bought (2: the web
    /// checkout; others: the in-app store); Status is "trial", "active", "expired" or
    /// "unsubscribed". IsTrialEligible is filled in by the client from the trial check.
    /// </summary>
    [Serializable]
    public class SubscriptionStatusData
    {
        public int Provider;
        public string Status;
        public bool IsSubscribed;
        public bool IsTrialEligible;
    }
}
