using System;

namespace WOK.Data
{
    /// <summary>
    /// The server's answer to a sent ping.
    /// </summary>
    [Serializable]
    public class SendPingInfo
    {
        public Brick Brick;
    }
}
