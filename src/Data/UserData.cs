using System;
using UnityEngine;

namespace WOK.Data
{
    /// <summary>
    /// The player's account as the server sends it, plus what the app keeps beside it: the
    /// password typed at login, the one-time code being entered and the loaded picture.
    /// </summary>
    [Serializable]
    public class UserData
    {
        public string Id;
        public string Name;
        public string Email;
        public string PhoneNumber;
        public string Password;
        public string OTP;
        /// <summary>The picture's URL on the server.</summary>
        public string ProfilePicture;
        public int IsNotificationEnabled;
        public Sprite ProfileImage;
    }
}
