/*
 * End-to-end tests that drive the app through StartHost text commands such as tap, type, pick,
 * toggle and push, then check scene state through Program.Resolve, Scene.Find and StartHost.Texts.
 * xUnit creates a new instance for each test, so the constructor gives every test a freshly
 * started app and a signed-in player. Do joins the output of each command, so a test can search it
 * for callback results such as OnFailed messages. Time-dependent behaviour is advanced with
 * FrameLoop.Run. A real Thread.Sleep is used where a reminder has to actually come due.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using WOK.Example;
using WOK.Models;
using Xunit;

namespace WOK.Tests
{
    /// <summary>Reminders, notifications, the AR wall and the keyboard-aware panel, played from the start.</summary>
    public class StartOtherTests
    {
        public StartOtherTests()
        {
            // Start comes before SignIn so that signing in acts on the freshly started app rather
            // than on a previous test's scene.
            StartHost.Start();
            StartHost.SignIn();
        }

        /// <summary>
        /// Runs the commands in the given order and concatenates their outputs; with no commands
        /// the result is an empty string.
        /// </summary>
        static string Do(params string[] lines) => string.Concat(lines.Select(StartHost.Do));

        /// <summary>
        /// Opens the picker from the add-reminder form, enters the given date at a fixed 09:30 in
        /// Europe/Paris, confirms, and then presses SetReminder. Every call therefore both sets the
        /// time and tries to save.
        /// </summary>
        static string PickDate(string date) => Do("tap AddReminderView/scheduleDateTimeButton Press", "type DateTimePickerPopupView/dateInputField " + date,
            "type DateTimePickerPopupView/timeInputField 09:30", "pick DateTimePickerPopupView/timeZoneDropdown Europe/Paris",
            "tap DateTimePickerPopupView/confirmButton Press", "tap AddReminderView/SetReminderButton Press");

        [Fact]
        public void AddsEditsAndDeletesAReminder()
        {
            // Reaches the reminder list through the side menu and starts a new reminder:
            // InitSetReminder has no id here, unlike the edit below. It then opens the add form
            // and fills in the title and note.
            Do("tap MainView/menuButton Press", "tap SliderView/eventReminderButton Press", "tap ReminderController InitSetReminder",
                "tap EventReminderView/segueToAddReminderView Perform", "type AddReminderView/titleInputField \"Call Sam\"",
                "type AddReminderView/noteInputField \"About the trip\"");
            // A 2020 date lies before the test run, so saving is refused and the form shows the
            // past-time error instead.
            PickDate("2020-05-04");
            Assert.Equal("*The reminder time must not be in the past", StartHost.Texts("AddReminderView/errorIndicatorText"));
            // Retrying on the same form with a future date saves the reminder; the title typed
            // before the failed attempt is still used, as the label check below shows.
            PickDate("2031-05-04");
            // Leaves the confirmation popup and reloads the reminders into ReminderModel, which
            // the following asserts read.
            Do("tap ReminderAddedPopupView/segueToEventReminderView Perform", "tap ReminderController GetReminders");
            var model = (ReminderModel)Scene.Find("ReminderModel");
            // Assert.Single also proves that the rejected past-date attempt saved nothing.
            var added = Assert.Single(model.Reminders);
            // 09:30 in Paris (summer time) is 07:30 UTC.
            Assert.Equal(("Call Sam", "Europe/Paris", new DateTimeOffset(2031, 5, 4, 7, 30, 0, TimeSpan.Zero).ToUnixTimeSeconds()),
                (added.Label, added.TimeZone, added.NotifyTime));

            // Passing the saved id to InitSetReminder puts the form into edit mode, which the
            // title text then confirms.
            Do("tap ReminderController InitSetReminder " + added.Id, "tap EventReminderView/segueToAddReminderView Perform");
            Assert.Equal("Edit Reminder", StartHost.Texts("AddReminderView/titleText"));
            Do("type AddReminderView/titleInputField \"Call Sam back\"", "tap AddReminderView/SetReminderButton Press",
                "tap ReminderAddedPopupView/segueToEventReminderView Perform", "tap ReminderController GetReminders");
            // The same id and still exactly one reminder (Single throws otherwise) show that the
            // save updated the reminder rather than adding a second one.
            Assert.Equal((added.Id, "Call Sam back"), (model.Reminders.Single().Id, model.Reminders.Single().Label));
            // The model is empty straight after the delete, with no GetReminders call in between.
            Do("tap ReminderController DeleteReminder " + added.Id);
            Assert.Empty(model.Reminders);
        }

        [Fact]
        public void ListsReadsAndDeletesNotificationsSwitchesPushAndShowsAPushMessage()
        {
            // A reminder that comes due shows up in the list.
            Do("tap ReminderController InitSetReminder", "tap ReminderController SetReminderLabel \"Water the plants\"",
                "tap ReminderController SetReminderNote \"All of them\"",
                $"tap ReminderController SetRemiderTimer {DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 2} Europe/Paris", "tap ReminderController AddReminder");
            // The reminder was timed two seconds ahead, so waiting 2.1 s of real time makes it due
            // before notifications are fetched.
            Thread.Sleep(2100);
            Do("tap MainView/menuButton Press", "tap SliderView/notificationButton Press", "tap NotificationController GetNotifications");
            var model = (NotificationModel)Scene.Find("NotificationModel");
            var notification = Assert.Single(model.Notifications);
            Assert.Equal("Reminder: Water the plants", notification.Title);
            // An unknown id is reported through the OnFailed callback with a message.
            Assert.Contains("ReadNotification.OnFailed(\"Notification not found\")", Do("tap NotificationController ReadNotification nope"));
            Do("tap NotificationController ReadNotification " + notification.Id);
            // IsRead changes on the object already held by the model, so no reload is needed to
            // see it.
            Assert.True(notification.IsRead);
            // After the delete, a fresh fetch is needed to show that the list is empty.
            Do("tap NotificationController DeleteNotification " + notification.Id, "tap NotificationController GetNotifications");
            Assert.Empty(model.Notifications);

            // Switching push off in the manage view makes PlayerController.NotificationState print
            // 0.
            Do("tap SliderView/manageNotificationButton Press", "toggle ManagePushNotificationsView/notificationToggle off");
            Assert.Contains("= 0", Do("tap PlayerController NotificationState"));

            // Simulates an incoming push. The popup's texts read title, message and close button,
            // one per line.
            Do("push \"title=You've got a Ping\" \"message=Sam sent you a Ping\"");
            Assert.Equal("You've got a Ping\nSam sent you a Ping\ncloseButton", StartHost.Texts("NotifiactionPopupView"));
            // The popup hides itself without input; 5.5 s of frames is enough for that to happen.
            FrameLoop.Run(5.5f);
            Assert.False(StartHost.Visible("NotifiactionPopupView"));

            // A pushed token is stored and can be read back through FirebaseToken.
            Do("push token fcm-token-1");
            Assert.Contains("= \"fcm-token-1\"", Do("tap PushNotificationModel FirebaseToken"));
            // Topic subscription reports UnavailableOther through OnFailed in this environment.
            Assert.Contains("SubscribeTopic.OnFailed(\"UnavailableOther\")", Do("tap PushNotificationModel SubscribeTopic news"));
        }

        [Fact]
        public void OpensAPingOnTheARWallAndLeavesIt()
        {
            // Opens the AR wall and taps the first cloned grid cell; while the ping details show,
            // both the app root and the AR list are inactive.
            Do("tap MainView/arButton Press", "tap ARView/gridView/cellPrototype(Clone)/button Press");
            Assert.False(Program.Resolve("App").activeSelf);
            Assert.False(Program.Resolve("ARView").activeSelf);
            Assert.StartsWith("<b><size=36>Message :</size></b> ", StartHost.Texts("ARPingDetailsView/messageText"));
            int likes = int.Parse(StartHost.Texts("ARPingDetailsView/likeCountText"));
            // One like raises the shown count by exactly one from the value parsed before.
            Do("tap ARPingDetailsView/likeEmojiButton Press");
            Assert.Equal((likes + 1).ToString(), StartHost.Texts("ARPingDetailsView/likeCountText"));
            // Back leaves one level per press: first to the AR list, then a second press leaves AR
            // and reactivates the app.
            Do("tap ARSceneView/backButton Press");
            Assert.True(Program.Resolve("ARView").activeSelf);
            Assert.False(Program.Resolve("ARPingDetailsView").activeSelf);
            Do("tap ARSceneView/backButton Press");
            Assert.True(Program.Resolve("App").activeSelf);
            Assert.False(Program.Resolve("AR").activeSelf);
        }

        [Fact]
        public void TheKeyboardLiftsThePanelAndTheWallRendersWhileShown()
        {
            // While the wall is shown, its render camera draws into a texture sized to the current
            // screen.
            var camera = Program.Resolve("WallRendererController/renderCamera").GetComponent<Camera>();
            Assert.Equal((Screen.width, Screen.height), (camera.targetTexture.width, camera.targetTexture.height));

            // Focuses the phone field of the additional-profile view, then reports a keyboard of
            // height 900.
            Do("tap LoginView/segueToAdditionalProfileView Perform", "tap AdditionalProfileView/phoneNumberInputField/inputField ActivateInputField",
                "tap MobileInputModel KeyboardShown 900");
            // The panel moves over several frames, so a second of frames lets it settle above the
            // keyboard height.
            FrameLoop.Run(1f);
            var panel = (RectTransform)Program.Resolve("AdditionalProfileView").transform;
            Assert.True(panel.anchoredPosition.y > 900f);
            // Unfocusing the field and hiding the keyboard must bring the panel back to exactly 0.
            Do("tap AdditionalProfileView/phoneNumberInputField/inputField DeactivateInputField", "tap MobileInputModel KeyboardHidden");
            FrameLoop.Run(1f);
            Assert.Equal(0f, panel.anchoredPosition.y);
            // A keyboard with no field of the panel focused leaves the panel where it is.
            Assert.DoesNotContain("Exception", Do("tap MobileInputModel KeyboardShown 900"));
            Assert.Equal(0f, panel.anchoredPosition.y);

            // Leaving the wall for the profile view releases the render texture, so targetTexture
            // becomes null.
            Do("tap MainView/menuButton Press", "tap SliderView/myProfileButton Press");
            Assert.Null(camera.targetTexture);
        }
    }
}
