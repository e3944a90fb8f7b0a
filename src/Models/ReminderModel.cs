/*
 * Keeps the user's reminder list from the server and a single draft reminder that the UI edits. A
 * draft is opened with InitSetReminder, filled with the Set methods, and dropped with
 * EndSetReminder. It is saved with AddReminder, which creates a new reminder or updates an
 * existing one depending on where the draft came from. The three On... callbacks let the UI follow
 * these stages. Deleting a reminder reloads the list before reporting success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class ReminderModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public BricksModel BricksModel;

        public List<ReminderData> Reminders = new List<ReminderData>();
        public Action<List<ReminderData>> OnLoadedReminders;

        public Action OnSetReminderInitialized { get; set; }
        public Action OnSetReminderUpdated { get; set; }
        public Action OnSetReminderCompleted { get; set; }

        /// <summary>
        /// The draft; null before InitSetReminder and after EndSetReminder, and the Set and save
        /// methods read it without a null check.
        /// </summary>
        private ReminderData reminder;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void GetReminders(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetReminders(response =>
            {
                // A null list in the response keeps the previously cached reminders instead of
                // clearing them.
                if (response.ResponseData.Reminders != null)
                {
                    Reminders = response.ResponseData.Reminders;
                }
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Pushes the cached list to OnLoadedReminders without any request, so GetReminders must
        /// run first for fresh data.
        /// </summary>
        public void PopulateReminders()
        {
            OnLoadedReminders?.Invoke(Reminders);
        }

        public void AddReminder(Action OnSuccess, Action<string> OnFailed)
        {
            // IsEdited is set only by InitSetReminder for an existing id, so such a draft is sent
            // as an update to that id and any other draft is created as new.
            if (reminder.IsEdited)
            {
                var updateRequest = new APIModel.AddReminderRequest()
                {
                    Label = reminder.Label,
                    Note = reminder.Note,
                    NotifyAt = reminder.NotifyTime,
                    TimeZone = reminder.TimeZone
                };

                APIModel.UpdateReminder(reminder.Id, updateRequest, response =>
                {
                    OnSuccess?.Invoke();
                }, error =>
                {
                    OnFailed?.Invoke(error);
                });
                return;
            }

            var request = new APIModel.AddReminderRequest()
            {
                Label = reminder.Label,
                Note = reminder.Note,
                NotifyAt = reminder.NotifyTime,
                TimeZone = reminder?.TimeZone
            };

            APIModel.AddReminder(request, response =>
            {
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Unlike the edit branch of AddReminder, this request carries no TimeZone.
        /// </summary>
        public void UpdateReminder(Action OnSuccess, Action<string> OnFailed)
        {
            var request = new APIModel.AddReminderRequest()
            {
                Label = reminder.Label,
                Note = reminder.Note,
                NotifyAt = reminder.NotifyTime
            };

            APIModel.UpdateReminder(reminder.Id, request, response =>
            {
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void DeleteReminder(string id, Action OnSuccess, Action<string> OnFailed)
        {
            var request = new APIModel.DeleteReminderRequest()
            {
                Id = id
            };

            APIModel.DeleteReminder(request, response =>
            {
                // The caller's callbacks go to the reload, so OnSuccess fires only after the cache
                // has been refreshed from the server.
                GetReminders(OnSuccess, OnFailed);
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Each call replaces the OnSetReminderInitialized callback with OnSuccess, then starts a
        /// fresh draft that stays empty unless an id is given.
        /// </summary>
        public void InitSetReminder(Action OnSuccess, string id = "")
        {
            OnSetReminderInitialized = OnSuccess;
            reminder = new ReminderData();
            if (!string.IsNullOrEmpty(id))
            {
                // Editing works on a copy of the cached reminder, so changes stay out of Reminders
                // until they are saved. An id that is not in the cache throws here.
                ReminderData cached = Reminders.Find(x => x.Id == id);
                reminder = new ReminderData { Id = cached.Id, Label = cached.Label, Note = cached.Note, NotifyTime = cached.NotifyTime, TimeZone = cached.TimeZone };
                reminder.IsEdited = true;
            }
            OnSetReminderInitialized?.Invoke();
        }

        public void GetReminder(Action<ReminderData> OnSuccess)
        {
            OnSuccess?.Invoke(reminder);
        }
        public void SetReminderLabel(string label)
        {
            reminder.Label = label;
            OnSetReminderUpdated?.Invoke();
        }

        public void SetReminderNote(string note)
        {
            reminder.Note = note;
            OnSetReminderUpdated?.Invoke();
        }

        public void SetRemiderTimer(long dateTime, string timezone)
        {
            reminder.NotifyTime = dateTime;
            // The raw timezone string is converted through BricksModel.GetTimeZoneName before it
            // is stored on the draft.
            reminder.TimeZone = BricksModel.GetTimeZoneName(timezone);
            OnSetReminderUpdated?.Invoke();
        }

        /// <summary>
        /// Drops the draft without saving it.
        /// </summary>
        public void EndSetReminder()
        {
            reminder = null;
            OnSetReminderCompleted?.Invoke();
        }
    }
}
