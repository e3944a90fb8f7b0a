// Stand-in for the standalone file dialog plug-in: the file chosen is the next file the host
// queued (HostInput.QueueFile).
using System.IO;
using UnityEngine;

namespace SFB
{
    public struct ExtensionFilter
    {
        public ExtensionFilter(string filterName, params string[] filterExtensions) { }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>The queued path made absolute, or an empty array when none is queued.</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            string path = HostInput.NextFile();
            return path == null ? new string[0] : new[] { Path.GetFullPath(path) };
        }
    }
}
