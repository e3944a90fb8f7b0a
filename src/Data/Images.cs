using System;

namespace WOK.Data
{
    /// <summary>
    /// A gallery picture; Image is its URL.
    /// </summary>
    [Serializable]
    public class Images
    {
        public string Id;
        public string Image;
    }
}
