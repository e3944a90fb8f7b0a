using System;
using TMPro;
using UnityEngine;
using WOK.Data;

namespace WOK.UI
{
    /// <summary>
    /// A contact suggested while typing a receiver's name: picking it or deleting it raises its id.
    /// </summary>
    public class UIContactDetailsCell : UIListCell
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text emailText;

        public event Action<string> OnContactButtonTapped;
        public event Action<string> OnDeleteButtonTapped;

        ContactData contact;

        public override void Populate(object item)
        {
            contact = (ContactData)item;
            nameText.text = contact.FirstName + " " + contact.LastName;
            emailText.text = contact.Email;
        }

        public void ContactButtonTapped()
        {
            OnContactButtonTapped?.Invoke(contact.Id);
        }

        public void DeleteButtonTapped()
        {
            OnDeleteButtonTapped?.Invoke(contact.Id);
        }
    }
}
