using System;

namespace WOK.Data
{
    /// <summary>
    /// Someone the user has sent a ping to.
    /// </summary>
    [Serializable]
    public class ContactData
    {
        public string Id;
        public string FirstName;
        public string LastName;
        public string Email;
        public string PhoneNumber;
    }
}
