using System;

namespace WOK.Data
{
    /// <summary>
    /// The lowest app version the server accepts on a device type ("desktop", "android", "ios").
    /// </summary>
    [Serializable]
    public class VersionGate
    {
        public string DeviceType;
        public string Version;
    }
}
