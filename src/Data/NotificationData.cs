using System;

namespace WOK.Data
{
    /// <summary>
    /// One entry of the user's notification list.
    /// </summary>
    [Serializable]
    public class NotificationData
    {
        public string Id;
        public string Title;
        public string Message;
        public bool IsRead;
    }
}
