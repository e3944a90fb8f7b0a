using UnityEngine;

namespace WOK.Data
{
    // Placeholder until the purchases work lands.
    public class SubscriptionStatusData
    {
    }
}

namespace WOK.Models
{
    // Placeholder until the purchases work lands.
    public class PurchaseModel : MonoBehaviour
    {
        public WOK.Data.SubscriptionStatusData GetSubscriptionStatusData => null;
    }
}
