/*
 * Keeps a local copy of the notification list in step with the server. GetNotifications replaces
 * the copy, while ReadNotification and DeleteNotification change it only after their calls
 * succeed. PopulateNotifications pushes the current copy to the OnLoadedNotifications subscribers.
 * Fetching does not raise that event itself, so callers run GetNotifications and then
 * PopulateNotifications to show fresh data. On a failure the error string goes to OnFailed and the
 * list stays as it was.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    /// <summary>
    /// Caches the notification list; the notifications screen fills itself from
    /// OnLoadedNotifications.
    /// </summary>
    public class NotificationModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;

        public List<NotificationData> Notifications = new List<NotificationData>();
        public Action<List<NotificationData>> OnLoadedNotifications;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            // Nothing needs loading, so Init reports completion at once and never calls
            // OnInitFailed.
            OnInitCompleted?.Invoke(this);
        }

        public void GetNotifications(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetNotifications(response =>
            {
                // A missing list becomes an empty one, so the later Find and RemoveAll calls never
                // meet null.
                Notifications = response.ResponseData.Notifications ?? new List<NotificationData>();
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void PopulateNotifications()
        {
            OnLoadedNotifications?.Invoke(Notifications);
        }

        public void ReadNotification(string id, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.ReadNotification(id, response =>
            {
                // If the id is not in the cached list, for example after a delete, nothing changes
                // locally and the call still counts as success.
                var notification = Notifications.Find(x => x.Id == id);
                if (notification != null)
                {
                    notification.IsRead = true;
                }
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void DeleteNotification(string id, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.DeleteNotification(id, response =>
            {
                // Removes every entry with this id, duplicates included. If no entry matches, the
                // list is left unchanged.
                Notifications.RemoveAll(x => x.Id == id);
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Push on or off, kept on the profile as IsNotificationEnabled 1 or 0.
        /// </summary>
        public void ManageNotification(bool isActive, Action OnSuccess, Action<string> OnFailed)
        {
            var request = new APIModel.ManageNotificationRequest()
            {
                IsNotificationEnabled = isActive ? 1 : 0
            };

            // This setting is not cached here, so the callbacks are the only report of the result.
            APIModel.ManageNotification(request, response =>
            {
                OnSuccess?.Invoke();
            }, error =>
            {
                OnFailed?.Invoke(error);
            });
        }
    }
}
