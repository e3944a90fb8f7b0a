using System;

namespace WOK.Data
{
    /// <summary>
    /// A reminder; NotifyTime is a Unix time in seconds. IsEdited marks a draft opened from an
    /// existing reminder.
    /// </summary>
    [Serializable]
    public class ReminderData
    {
        public string Id;
        public string Label;
        public string Note;
        public long NotifyTime;
        public string TimeZone;
        public bool IsEdited;
    }
}
