using System;
using UnityEngine;

namespace WOK.Data
{
    /// <summary>
    /// A ping as shown on the wall and in the details views.
    /// </summary>
    [Serializable]
    public class BrickData
    {
        /// <summary>NONE: sent, not looked at yet; PICKED: the receiver has seen it; COMPLETED: on the wall.</summary>
        public enum BrickStatus { NONE, PICKED, COMPLETED }

        public string Id;
        public string Code;
        public int Status;
        public string SenderId;
        public string SenderName;
        public string ReceiverId;
        public string ReceiverName;
        public string Occasion;
        public string IconUrl;
        public string Message;
        public string Image;
        public string Thumbnail;
        /// <summary>The gift animation's tag; empty for none.</summary>
        public string Animation;
        public int TotalLikes;
        public int TotalCheers;
        public int TotalLoves;
        public bool IsPrivate;
        public bool IsOwner;
        public bool IsApproved;
        public bool IsHighlighted;
        /// <summary>Set on the client for the brick that flies onto the wall.</summary>
        public bool BrickAnimation;
        [NonSerialized] public Sprite OccasionImage;
    }
}
