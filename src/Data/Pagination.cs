using System;

namespace WOK.Data
{
    /// <summary>
    /// Paging state sent with list requests and returned by the server; a fresh instance asks for
    /// the first page.
    /// </summary>
    [Serializable]
    public class Pagination
    {
        public const int DefaultLimit = 50;

        public int Page = 1;
        public int Limit = DefaultLimit;
        public int TotalPages = 1;
        public int Total;

        public void Reset()
        {
            Page = 1;
            Limit = DefaultLimit;
            TotalPages = 1;
            Total = 0;
        }
    }
}
