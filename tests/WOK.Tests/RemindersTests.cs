using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;
using Xunit;

namespace WOK.Tests
{
    public class RemindersTests
    {
        readonly ReminderController controller;
        readonly ReminderModel model;

        public RemindersTests()
        {
            TestHost.Start();
            TestHost.SignIn();
            var go = new GameObject("Reminders");
            model = go.AddComponent<ReminderModel>();
            model.APIModel = go.AddComponent<APIModel>();
            model.BricksModel = go.AddComponent<BricksModel>();
            controller = go.AddComponent<ReminderController>();
            controller.ReminderModel = model;
        }

        string Add(string label, long inSeconds)
        {
            controller.InitSetReminder(null);
            controller.SetReminderLabel(label);
            controller.SetReminderNote("Bring flowers");
            controller.SetRemiderTimer(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + inSeconds, "Europe/Paris");
            return Job.Run(controller.AddReminder);
        }

        [Fact]
        public void ListsAndDeletesReminders()
        {
            Assert.Equal("The reminder time must not be in the past", Add("Too late", -60));
            Assert.Null(Add("Mum's birthday", 3600));
            Assert.Null(Job.Run(controller.GetReminders));
            List<ReminderData> shown = null;
            model.OnLoadedReminders += list => shown = list;
            controller.PopulateReminders();
            var reminder = Assert.Single(shown);
            Assert.Equal(("Mum's birthday", "Europe/Paris"), (reminder.Label, reminder.TimeZone));

            Assert.Null(Job.Run((ok, fail) => controller.DeleteReminder(reminder.Id, ok, fail)));
            Assert.Empty(model.Reminders);
        }

        [Fact]
        public void AnEditKeepsTheReminderId()
        {
            Add("Call Sam", 3600);
            Job.Run(controller.GetReminders);
            string id = model.Reminders[0].Id;
            controller.InitSetReminder(null, id);
            controller.SetReminderLabel("Call Sam back");
            Assert.Null(Job.Run(controller.AddReminder));
            Job.Run(controller.GetReminders);
            var reminder = Assert.Single(model.Reminders);
            Assert.Equal((id, "Call Sam back"), (reminder.Id, reminder.Label));
        }
    }
}
