/*
 * Serializable receiver record: first name, last name and email address.
 */
using System;

namespace WOK.Data
{
    [Serializable]
    public class ReceiverData
    {
        public string FirstName;
        public string LastName;
        public string EmailAddress;
    }
}
