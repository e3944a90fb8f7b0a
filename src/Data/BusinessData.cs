/*
 * Serializable business record that UIBusinessDetailsCell shows by name, address and distance.
 */
using System;

namespace WOK.Data
{
    [Serializable]
    public class BusinessData
    {
        public string Id;
        public string LabelId;
        public string Name;
        public string Address;
        public string Logo;
        /// <summary>Kilometres from the point asked about.</summary>
        public double Distance;
    }
}
