using System;
using UnityEngine;

namespace WOK.Data
{
    /// <summary>
    /// A cached thumbnail: the file name without extension and its texture.
    /// </summary>
    [Serializable]
    public class ThumbnailData
    {
        public string Name;
        public Texture2D Image;
    }
}
