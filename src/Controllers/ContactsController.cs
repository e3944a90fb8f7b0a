/*
 * Unity component that forwards contact search, detail and delete requests to its assigned
 * ContactsModel. It passes the query or id and both callbacks through unchanged, so results and
 * errors arrive only through those callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class ContactsController : MonoBehaviour
    {
        public ContactsModel ContactsModel;

        public void GetContacts(string query, System.Action<List<ContactData>> OnSuccess, System.Action<string> OnFailed)
        {
            ContactsModel.GetContacts(query, OnSuccess, OnFailed);
        }

        public void DeleteContact(string id, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            ContactsModel.DeleteContact(id, OnSuccess, OnFailed);
        }

        public void GetContactDetails(string id, System.Action<ContactData> OnSuccess, System.Action<string> OnFailed)
        {
            ContactsModel.GetContactDetails(id, OnSuccess, OnFailed);
        }
    }
}
