/*
 * Serializable gallery entry holding an id and an image string.
 */
using System;

namespace WOK.Data
{
    [Serializable]
    public class BusinessGalleryData
    {
        public string Id;
        public string Image;
    }
}
