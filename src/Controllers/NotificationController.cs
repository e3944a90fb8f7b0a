/*
 * Passes notification requests from scene objects to the assigned NotificationModel: fetching,
 * populating, marking read, deleting and switching notifications on or off, each with its
 * callbacks handed over unchanged.
 */
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    public class NotificationController : MonoBehaviour
    {
        public NotificationModel NotificationModel;

        public void GetNotifications(Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.GetNotifications(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Takes no callbacks, so it reports nothing back; GetNotifications is the step with
        /// success and failure results.
        /// </summary>
        public void PopulateNotifications()
        {
            NotificationModel.PopulateNotifications();
        }

        public void ReadNotification(string id, Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.ReadNotification(id, OnSuccess, OnFailed);
        }

        public void DeleteNotification(string id, Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.DeleteNotification(id, OnSuccess, OnFailed);
        }

        public void ManageNotification(bool isActive, Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.ManageNotification(isActive, OnSuccess, OnFailed);
        }
    }
}
