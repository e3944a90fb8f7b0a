using System;

namespace WOK.Data
{
    /// <summary>
    /// A subscription plan sold for a product id.
    /// </summary>
    [Serializable]
    public class SubscriptionPackageData
    {
        public string ProductId;
    }
}
