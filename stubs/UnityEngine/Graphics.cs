// Stand-in for Unity's graphics, audio and animation components. Texture2D holds real pixels
// (decoded and encoded with StbImageSharp / StbImageWriteSharp); nothing is drawn: cameras,
// renderers, particles, animators and audio sources keep their state only.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }
        public bool isReadable => true;

        /// <summary>Decodes PNG or JPG bytes; rows are kept bottom-up, as Unity keeps them.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            ImageResult img;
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

        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) => m_Pixels[y * width + x] = color;
        public Color[] GetPixels() => GetPixels(0, 0, width, height);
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
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors) => m_Pixels = (Color32[])colors.Clone();
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        public bool Reinitialize(int w, int h) { width = w; height = h; m_Pixels = new Color32[w * h]; return true; }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();
        public int depth { get; set; }
        public bool IsCreated() => true;
        public bool Create() => true;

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

        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; }
        public static Camera main => FindFirstObjectByType<Camera>();
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Keeps the parameters its controller would read; no clips play.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        public void SetTrigger(string name) => m_Parameters[name] = true;
        public void ResetTrigger(string name) => m_Parameters[name] = false;
        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        public void SetInteger(string name, int value) => m_Parameters[name] = value;
        public void Play(string stateName) { }
        public float speed { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }
        public void Clear(bool withChildren = true) { particleCount = 0; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>There is no audio device: playing only records what would be heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip clip) { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
}
