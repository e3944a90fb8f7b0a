// Stand-in for Unity's graphics, audio and animation components. Texture2D holds real pixels
// (decoded and encoded with StbImageSharp / StbImageWriteSharp); nothing is drawn: cameras and
// renderers keep their state only; particles, animators and audio sources do nothing.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color32[width * height];
        }

        /// <summary>Decodes PNG or JPG bytes; rows are kept bottom-up, as Unity keeps them.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            ImageResult img;
            // markNonReadable is ignored, so the pixels stay readable; in Unity, later GetPixels
            // and encode calls would fail. StbImageSharp also decodes formats such as BMP, TGA and
            // GIF, which Unity's LoadImage does not take.
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = img.Width;
            height = img.Height;
            m_Pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    m_Pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return true;
        }

        byte[] TopDownRgba()
        {
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = m_Pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = c.a;
                }
            return bytes;
        }

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(TopDownRgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownRgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * width + x + i];
            return result;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        /// <summary>
        /// makeNoLongerReadable is ignored here. Unity frees the texture's CPU copy when it is
        /// true.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();
        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }

        public static RenderTexture GetTemporary(int width, int height, int depth = 0)
        {
            var rt = s_Pool.Find(r => r.width == width && r.height == height && r.depth == depth);
            if (rt != null) { s_Pool.Remove(rt); return rt; }
            return new RenderTexture(width, height, depth);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_Pool.Contains(temp)) s_Pool.Add(temp);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// rect, pivot and pixelsPerUnit are dropped, and the sprite keeps only the texture.
        /// Unity's Sprite keeps them as its rect, pivot and pixelsPerUnit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, name = texture?.name };
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public static void ForceUpdateCanvases() { }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
    }

    public class ParticleSystem : Component
    {
        public void Play(bool withChildren = true) { }
        public void Stop(bool withChildren = true) { }
        public void Clear(bool withChildren = true) { }
    }

    public class AudioClip : Object { }

    /// <summary>There is no audio device: nothing is played.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { }
    }
}
