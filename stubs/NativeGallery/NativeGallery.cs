// Stand-in for the native photo library plug-in: the image picked is the next file the host
// queued (HostInput.QueueFile).
using System;
using UnityEngine;

public static class NativeGallery
{
    /// <summary>Answers on the next frame with the queued path, or null when none is queued.</summary>
    public static void GetImageFromGallery(Action<string> callback)
    {
        string path = HostInput.NextFile();
        FrameLoop.Post(() => callback?.Invoke(path));
    }
}
