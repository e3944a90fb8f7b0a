using System;
using UnityEngine;

namespace WOK.Data
{
    /// <summary>
    /// An occasion (also a gallery category); Icon and Image are URLs whose textures are set later.
    /// </summary>
    [Serializable]
    public class Occasion
    {
        public string Id;
        public string Name;
        public string Icon;
        public string Image;
        [NonSerialized] public Sprite IconImage;
        [NonSerialized] public Sprite DefaultImage;

        public void SetIconImage(Texture2D image)
        {
            IconImage = ToSprite(image);
        }

        public void SetDefaultImage(Texture2D image)
        {
            DefaultImage = ToSprite(image);
        }

        static Sprite ToSprite(Texture2D image)
        {
            return image == null ? null : Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
        }
    }
}
