/*
 * Lists, adds, updates and deletes the user's reminders through the shared Get and Send helpers,
 * and AddReminderRequest doubles as the update body. Update and delete put the reminder id in the
 * path, escaped with Uri.EscapeDataString, so an id containing a slash or a space stays one path
 * segment. A null id becomes an empty segment, leaving the path as reminders/.
 */
using System;
using System.Collections.Generic;
using WOK.Data;

/// <summary>
/// The user's reminders.
/// </summary>
public partial class APIModel
{
    public class RemindersResponse : Response<RemindersResponse.Data>
    {
        public class Data { public List<ReminderData> Reminders; }
    }

    /// <summary>Also the body of an update; a null TimeZone keeps the stored one.</summary>
    public class AddReminderRequest
    {
        public string Label;
        public string Note;
        public long NotifyAt;
        public string TimeZone;
    }

    public class DeleteReminderRequest
    {
        public string Id;
    }

    public void GetReminders(Action<RemindersResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("reminders", OnSuccess, OnFailed);
    }

    public void AddReminder(AddReminderRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "reminders", request, OnSuccess, OnFailed);
    }

    public void UpdateReminder(string id, AddReminderRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        Send("PUT", "reminders/" + Uri.EscapeDataString(id ?? ""), request, OnSuccess, OnFailed);
    }

    public void DeleteReminder(DeleteReminderRequest request, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        // Only Id is read from the request and no body is sent. A null request throws before
        // anything is sent.
        Send("DELETE", "reminders/" + Uri.EscapeDataString(request.Id ?? ""), null, OnSuccess, OnFailed);
    }
}
