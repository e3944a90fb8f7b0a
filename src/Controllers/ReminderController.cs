/*
 * Drives reminder editing for scene objects by forwarding to the assigned ReminderModel.
 * InitSetReminder, the Set methods and EndSetReminder move edit state into the model, and
 * AddReminder and UpdateReminder take only callbacks, so what they send comes from that state.
 * Listing works in two steps, GetReminders with callbacks and PopulateReminders without.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class ReminderController : MonoBehaviour
    {
        public ReminderModel ReminderModel;

        public void GetReminders(Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.GetReminders(OnSuccess, OnFailed);
        }

        public void PopulateReminders()
        {
            ReminderModel.PopulateReminders();
        }

        public void AddReminder(Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.AddReminder(OnSuccess, OnFailed);
        }

        public void UpdateReminder(Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.UpdateReminder(OnSuccess, OnFailed);
        }

        public void DeleteReminder(string id, Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.DeleteReminder(id, OnSuccess, OnFailed);
        }

        /// <summary>
        /// id is optional; whatever the caller gives, or the default, goes to the model unchanged.
        /// </summary>
        public void InitSetReminder(Action OnSuccess, string id = "")
        {
            ReminderModel.InitSetReminder(OnSuccess, id);
        }

        public void GetReminder(Action<ReminderData> OnSuccess)
        {
            ReminderModel.GetReminder(OnSuccess);
        }

        public void SetReminderLabel(string label)
        {
            ReminderModel.SetReminderLabel(label);
        }

        public void SetReminderNote(string note)
        {
            ReminderModel.SetReminderNote(note);
        }

        /// <summary>
        /// dateTime is a long paired with a separate timezone string; both go to the model
        /// unconverted.
        /// </summary>
        public void SetRemiderTimer(long dateTime, string timezone)
        {
            ReminderModel.SetRemiderTimer(dateTime, timezone);
        }

        public void EndSetReminder()
        {
            ReminderModel.EndSetReminder();
        }
    }
}
