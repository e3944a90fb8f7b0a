using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;
using Xunit;

namespace WOK.Tests
{
    public class NotificationsTests
    {
        readonly NotificationController controller;
        readonly NotificationModel model;

        public NotificationsTests()
        {
            TestHost.Start();
            TestHost.SignIn();
            var go = new GameObject("Notifications");
            model = go.AddComponent<NotificationModel>();
            model.APIModel = go.AddComponent<APIModel>();
            controller = go.AddComponent<NotificationController>();
            controller.NotificationModel = model;
        }

        [Fact]
        public void ListsReadsAndDeletesNotifications()
        {
            // A reminder that comes due shows up in the list.
            var reminder = new APIModel.AddReminderRequest { Label = "Water the plants", Note = "All of them", NotifyAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1 };
            Assert.Null(Job.Run((ok, fail) => model.APIModel.AddReminder(reminder, r => ok(), fail)));
            Thread.Sleep(1100);
            Assert.Null(Job.Run(controller.GetNotifications));
            List<NotificationData> shown = null;
            model.OnLoadedNotifications += list => shown = list;
            controller.PopulateNotifications();
            var notification = Assert.Single(shown);
            Assert.Equal("Reminder: Water the plants", notification.Title);

            Assert.Null(Job.Run((ok, fail) => controller.ReadNotification(notification.Id, ok, fail)));
            Assert.True(notification.IsRead);
            Assert.Null(Job.Run((ok, fail) => controller.DeleteNotification(notification.Id, ok, fail)));
            Assert.Empty(model.Notifications);
            Job.Run(controller.GetNotifications);
            Assert.Empty(model.Notifications);

            Assert.Null(Job.Run((ok, fail) => controller.ManageNotification(false, ok, fail)));
        }
    }
}
