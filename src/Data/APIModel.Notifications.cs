/*
 * Declares the notification list and the per-notification calls. Read and delete put the escaped
 * id in the path and send no body, and ManageNotification PUTs the on/off setting as an int.
 */
using System;
using System.Collections.Generic;
using WOK.Data;

/// <summary>
/// The user's notification list and the push on/off setting.
/// </summary>
public partial class APIModel
{
    public class NotificationsResponse : Response<NotificationsResponse.Data>
    {
        public class Data { public List<NotificationData> Notifications; }
    }

    public class ManageNotificationRequest
    {
        /// <summary>1 on, 0 off.</summary>
        public int IsNotificationEnabled;
    }

    public void GetNotifications(Action<NotificationsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("notifications", OnSuccess, OnFailed);
    }

    public void ReadNotification(string id, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        // A PUT with no body; the path alone marks the notification read.
        Send("PUT", "notifications/" + Uri.EscapeDataString(id ?? "") + "/read", null, OnSuccess, OnFailed);
    }

    public void DeleteNotification(string id, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("DELETE", "notifications/" + Uri.EscapeDataString(id ?? ""), null, OnSuccess, OnFailed);
    }

    public void ManageNotification(ManageNotificationRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("PUT", "notifications/settings", request, OnSuccess, OnFailed);
    }
}
