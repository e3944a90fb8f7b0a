using System;
using UnityEngine;

namespace WOK.Data
{
    /// <summary>
    /// The ping being composed; Id is the owned brick (or the organisation label) it is sent with.
    /// </summary>
    [Serializable]
    public class SendBrick
    {
        public string Id;
        public string FirstName;
        public string LastName;
        public string Email;
        public string DeliveryMethod;
        public string PhoneNo;
        public string Message;
        public long ScheduleDate;
        public string TimeZone;
        public string CategoryId;
        public string AnimationId;
        public string ReceiverId;
        [NonSerialized] public Sprite PingImage;

        public SendBrick(string id)
        {
            Id = id;
        }
    }
}
