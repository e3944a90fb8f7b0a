using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    /// <summary>
    /// The people the user has sent pings to, suggested while typing a receiver's name.
    /// </summary>
    public class ContactsModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;

        List<ContactData> Contacts = new List<ContactData>();

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        /// <summary>
        /// Contacts whose name or email contains the query; all of them for an empty query.
        /// </summary>
        public void GetContacts(string query, Action<List<ContactData>> OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetContacts(new APIModel.GetContactsRequest { Search = query }, response =>
            {
                Contacts = response.ResponseData.Contacts;
                OnSuccess?.Invoke(Contacts);
            }, OnFailed);
        }

        public void DeleteContact(string id, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.DeleteContact(id, response =>
            {
                Contacts.RemoveAll(x => x.Id == id);
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        /// <summary>
        /// A contact from the last suggestions.
        /// </summary>
        public void GetContactDetails(string id, Action<ContactData> OnSuccess, Action<string> OnFailed)
        {
            var contact = Contacts.Find(x => x.Id == id);
            if (contact == null)
            {
                OnFailed?.Invoke("Contact not found");
            }
            else
            {
                OnSuccess?.Invoke(contact);
            }
        }
    }
}
