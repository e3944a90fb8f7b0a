// The user's answer to the device pickers (camera, photo library, file dialog), which Unity's
// player gets from the device and the host gives here.
using System.Collections.Concurrent;

namespace UnityEngine
{
    public static class HostInput
    {
        static readonly ConcurrentQueue<string> s_Files = new ConcurrentQueue<string>();

        /// <summary>The host's way to answer the next picker: it hands out this path (one path per
        /// picker call, in order). A picker with nothing queued answers as if cancelled.</summary>
        public static void QueueFile(string path) => s_Files.Enqueue(path);

        internal static string NextFile() => s_Files.TryDequeue(out var path) ? path : null;
    }
}
