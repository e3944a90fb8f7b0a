using System;

namespace WOK.Data
{
    /// <summary>
    /// A ping in the user's own lists: owned (unsent, BrickType "FREE" or "PAID"), gifted or received.
    /// </summary>
    [Serializable]
    public class Brick
    {
        public string Id;
        public string Code;
        public string BrickType;
        public int Status;
        public string Occasion;
        public string SenderName;
        public string ReceiverName;
        public string Thumbnail;
        public string LabelId;
        public string OrganizationId;
    }
}
