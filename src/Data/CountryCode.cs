using System;

namespace WOK.Data
{
    [Serializable]
    public class CountryCode
    {
        public string Name;
        /// <summary>"+" and the country's calling code, e.g. "+44".</summary>
        public string DialingCode;
    }
}
