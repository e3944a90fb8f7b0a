using System;

namespace WOK.Data
{
    /// <summary>
    /// The wall search: a BricksModel.FilterType and its text.
    /// </summary>
    [Serializable]
    public class Filter
    {
        public int Type;
        public string Search;
    }
}
