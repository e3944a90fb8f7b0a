/*
 * Serializable subcategory holding an id, a name and an image string.
 */
using System;

namespace WOK.Data
{
    [Serializable]
    public class SubCategory
    {
        public string Id;
        public string Name;
        public string Image;
    }
}
