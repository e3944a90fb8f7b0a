using System;

namespace WOK.Data
{
    /// <summary>
    /// A one-off pack of pings sold for a product id.
    /// </summary>
    [Serializable]
    public class PayAsYouGoPackageData
    {
        public string ProductId;
        public int BrickQty;
    }
}
