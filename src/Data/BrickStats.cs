/*
 * Serializable counts of pings owned, gifted and received.
 */
using System;

namespace WOK.Data
{
    [Serializable]
    public class BrickStats
    {
        public int OwnedPings;
        public int GiftedPings;
        public int ReceivedPings;
    }
}
