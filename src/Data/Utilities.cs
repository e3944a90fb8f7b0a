using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WOK.Data
{
    /// <summary>
    /// The form checks (each rule as its message in Constant states it) and Unix time stamps in
    /// seconds, read and shown in the device's local time.
    /// </summary>
    public static class Utilities
    {
        static readonly Regex EmailFormat = new Regex(@"^[^@\s]+@[^@\s]+\.[A-Za-z]{2,}$");
        static readonly Regex NameFormat = new Regex(@"^\p{L}[\p{L} .'-]*$");

        public static bool IsValidEmail(string email)
        {
            return email != null && EmailFormat.IsMatch(email.Trim());
        }

        /// <summary>At least 8 characters with a letter and a digit.</summary>
        public static bool IsValidPassword(string password)
        {
            return password != null && password.Length >= 8 && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }

        /// <summary>The local number typed after the dialing code: 10 to 15 digits.</summary>
        public static bool IsValidPhoneNumber(string phoneNumber)
        {
            return phoneNumber != null && Regex.IsMatch(phoneNumber, @"^\d{10,15}$");
        }

        /// <summary>A full name: 2 to 50 letters, spaces, dots, apostrophes or hyphens.</summary>
        public static bool IsValidUserName(string name)
        {
            return IsName(name, 2, 50);
        }

        public static bool IsValidFirstName(string name)
        {
            return IsName(name, 2, 30);
        }

        public static bool IsValidLastName(string name)
        {
            return IsName(name, 2, 30);
        }

        public static bool IsValidLable(string label)
        {
            return HasLength(label, 3, 50);
        }

        public static bool IsValidNote(string note)
        {
            return HasLength(note, 3, 250);
        }

        /// <summary>A local date and time (or a UTC one) as seconds since 1970.</summary>
        public static long ConvertIntoTimeStamp(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }

        public static DateTime ConvertIntoDateTime(int timeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
        }

        static bool HasLength(string text, int min, int max)
        {
            int length = text == null ? 0 : text.Trim().Length;
            return length >= min && length <= max;
        }

        static bool IsName(string text, int min, int max)
        {
            return HasLength(text, min, max) && NameFormat.IsMatch(text.Trim());
        }
    }
}
