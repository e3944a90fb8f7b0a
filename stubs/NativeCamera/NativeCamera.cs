// Stand-in for the native camera plug-in: the picture taken is the next file the host queued
// (HostInput.QueueFile); LoadImageAtPath decodes the file for real.
using System;
using System.IO;
using UnityEngine;

namespace NativeCameraNamespace
{
    // The callers import this namespace; nothing in it is called.
    internal static class Placeholder { }
}

public static class NativeCamera
{
    public enum PreferredCamera { Front }

    /// <summary>Answers on the next frame with the queued path, or null when none is queued.</summary>
    public static void TakePicture(Action<string> callback, int maxSize, bool saveAsJPEG, PreferredCamera preferredCamera)
    {
        string path = HostInput.NextFile();
        FrameLoop.Post(() => callback?.Invoke(path));
    }

    /// <summary>Decodes a PNG or JPG file at full size; null when it cannot be read.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize, bool markTextureNonReadable, bool generateMipmaps, bool linearColorSpace = false)
    {
        var texture = new Texture2D(2, 2);
        return File.Exists(imagePath) && texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}
