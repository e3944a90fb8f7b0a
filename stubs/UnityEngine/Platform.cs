// Stand-in for Unity's platform services: Application (the standalone player), Screen,
// SystemInfo, PlayerPrefs (kept in a file under persistentDataPath), Debug (to the console),
// Resources (no assets ship), JsonUtility (handed on to Newtonsoft.Json), GUIUtility and the
// inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        internal static string s_PersistentDataPath =
            Environment.GetEnvironmentVariable("WOK_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "WOK");

        public static bool isEditor => false;
        /// <summary>The link the player was opened with; the host sets it (empty when none).</summary>
        public static string absoluteURL { get; set; } = "";
        public static string persistentDataPath { get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; } }

        /// <summary>The player hands URLs to the system; here they are logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and give the real display size; here they
        /// can be set and start at a fixed 1080 by 1920 portrait.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(
            SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant();
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                    : new Dictionary<string, object>();
                return s_Values;
            }
        }

        internal static void Reload() => s_Values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>
        /// Every set and delete writes the whole file at once here, where Unity keeps changes in
        /// memory until Save is called or the player quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            lock (s_Lock) Console.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    /// <summary>No asset bundles ship with the scripts: every load finds nothing, as Unity does
    /// for a missing path.</summary>
    public static class Resources
    {
        public static Object Load(string path) => null;
        public static T Load<T>(string path) where T : Object => null;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json also writes public properties and dictionaries, which Unity's
        /// JsonUtility skips because it takes only serializable fields.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard; the player has no system clipboard here, so the text is kept and logged.</summary>
        public static string systemCopyBuffer
        {
            get => s_Copy;
            set { s_Copy = value; Debug.Log("Copied to clipboard: " + value); }
        }
        static string s_Copy = "";
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } }
}
