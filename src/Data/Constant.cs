using System;
using UnityEngine;

namespace WOK
{
    /// <summary>
    /// Keys, addresses and messages shared by the models and views; in the WOK namespace so that
    /// every part of the app sees it.
    /// </summary>
    public static class Constant
    {
        /// <summary>The backend's address, read from the WOK_BASE_URL setting.</summary>
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("WOK_BASE_URL") ?? "http://127.0.0.1:5080/";
        public static readonly string DeepLinkURL = BaseUrl + "ping";
        public static string TermsAndConditionsURL = BaseUrl + "terms";
        public static string PrivacyPolicyURL = BaseUrl + "privacy";

        public const string CurrentVersion = "1.0.0";
#if UNITY_ANDROID
        public const string Platform = "android";
#elif UNITY_IOS
        public const string Platform = "ios";
#else
        public const string Platform = "desktop";
#endif

        // PlayerPrefs keys
        public const string LoginType = "LoginType";
        public const string Email = "Email";
        public const string Password = "Password";
        public const string Name = "Name";
        public const string SOCIALID = "SocialId";
        public const string AccessToken = "AccessToken";
        public const string PurchaseView = "PurchaseView";

        /// <summary>The panel the my-ping details view opens on.</summary>
        public static int MY_PING_INDEX = 0;

        public static readonly Color SelectedToggleTextColor = new Color(0.792f, 0.220f, 0.490f);
        public static readonly Color UnselectedToggleTextColor = new Color(0.443f, 0.443f, 0.443f);

        public const string BLANK = "";
        public const string CHECK_EMPTY_FIELD_FULLNAME = "Please enter your full name";
        public const string CHECK_EMPTY_FIELD_FIRSTNAME = "Please enter the first name";
        public const string CHECK_EMPTY_FIELD_LASTNAME = "Please enter the last name";
        public const string CHECK_EMPTY_FIELD_EMAIL = "Please enter the email address";
        public const string CHECK_EMPTY_FIELD_PASSWORD = "Please enter the password";
        public const string CHECK_EMPTY_FIELD_PHONENUMBER = "Please enter the phone number";
        public const string CHECK_EMPTY_FIELD_SEND_MESSAGE = "Please enter a message";
        public const string CHECK_EMPTY_FIELD_PING_IMAGE = "Please choose a picture";
        public const string CHECK_EMPTY_FIELD_LABEL = "Please enter a label";
        public const string CHECK_EMPTY_FIELD_NOTE = "Please enter a note";
        public const string CHECK_INVALID_EMAIL_FORMAT = "Please enter a valid email address";
        public const string CHECK_INVALID_PASSWORD_FORMAT = "The password needs at least 8 characters with a letter and a digit";
        public const string CHECK_INVALID_PHONENUMBER_FORMAT = "Please enter a valid phone number of 10 to 15 digits";
        public const string CHECK_USEREMAIL_AS_SENDEREMAIL_FORMAT = "You can not send a ping to your own email address";
        public const string CHECK_FIRSTNAME_MIN_MAX_LENGTH = "The first name needs 2 to 30 characters";
        public const string CHECK_LASTNAME_MIN_MAX_LENGTH = "The last name needs 2 to 30 characters";
        public const string CHECK_LABEL_MIN_MAX_LENGTH = "The label needs 3 to 50 characters";
        public const string CHECK_NOTE_MIN_MAX_LENGTH = "The note needs 3 to 250 characters";
        public const string CHECK_SEND_PING_DESCRIPTION = "Please complete the ping before sending it";
        public const string CHECK_PROFILE_PIC = "Please choose a profile picture";
    }
}
