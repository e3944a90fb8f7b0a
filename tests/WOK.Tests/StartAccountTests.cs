/*
 * End-to-end UI scripts run through StartHost commands: tap presses a button or calls a member,
 * type fills an input field, pick chooses a dropdown entry and file queues a file for the next
 * picker. Tests check where the player ends up with Visible and read values back from the text
 * that commands print. They cover a profile edit confirmed by a code followed by logout and
 * account deletion, adding a phone number after social sign-in, and menu moves that end on the
 * purchase view once no pings are left.
 */
using System.IO;
using TMPro;
using UnityEngine;
using WOK.Example;
using Xunit;
using static WOK.Tests.StartHost;

namespace WOK.Tests
{
    public class StartAccountTests
    {
        /// <summary>
        /// Runs the lines in order and joins their printed output, so one Contains can check any
        /// step.
        /// </summary>
        static string DoAll(params string[] lines)
        {
            string output = "";
            foreach (var line in lines) output += Do(line);
            return output;
        }

        [Fact]
        public void ProfileEditWithTheCodeStepThenLogoutAndDeletion()
        {
            Start();
            SignIn();
            // A fresh address: the code for the email change goes to it, which is why
            // LastCode(email) finds it below.
            string email = TestHost.UniqueEmail(), picture = Path.Combine(Application.persistentDataPath, "me.png");
            File.WriteAllBytes(picture, new Texture2D(6, 6).EncodeToPNG());
            // The file line queues the picture for the profile picture button, and saving with a
            // new email opens the code view.
            DoAll("tap BottomMenuController/myProfileButton Press", "file " + picture, "tap MyProfileView/profilePicButton Press",
                "type MyProfileView/fullNameInputField \"Ann Lee\"", "type MyProfileView/phoneNumberInputField 7700900123",
                "pick MyProfileView/countryCodesDropdown \"United Kingdom (+44)\"", "type MyProfileView/emailInputField " + email,
                "type MyProfileView/passwordInputField newpass123", "tap MyProfileView/saveButton Press");
            Assert.True(Visible("UpdateProfileOtpView"));
            // 000000 is refused; after the resend, the last mailed code is accepted.
            Assert.Contains("OnFailed(\"The code is wrong or has expired\")", DoAll("tap PlayerController SetOTP 000000", "tap PlayerController UpdateProfileSendOTP"));
            Do("tap PlayerController UpdateProfileResendOTP");
            Assert.Contains("UpdateProfileSendOTP.OnSuccess", DoAll("tap PlayerController SetOTP " + TestHost.LastCode(email), "tap PlayerController UpdateProfileSendOTP"));
            Do("tap UpdateProfileOtpView/segueToMyProfileView Perform");
            Assert.Equal(email, Program.Resolve("MyProfileView/emailInputField").GetComponentInChildren<TMP_InputField>().text);
            // The picked +44 prefix joins the typed 7700900123 to give +447700900123 in the saved
            // data.
            Assert.Contains($"\"Name\":\"Ann Lee\",\"Email\":\"{email}\",\"PhoneNumber\":\"+447700900123\",\"Password\":\"newpass123\"", Do("tap PlayerController GetUserData"));
            // A width of 6 shows the saved picture is the 6×6 file queued above.
            Assert.Contains("\"width\":6", Do("tap PlayerController GetUserData"));

            // YES confirms the logout and Ok closes the dialog that follows, leaving the login
            // view.
            DoAll("tap MyProfileView/logoutButton Press", "tap ModalView/YES Press", "tap ModalView/Ok Press");
            Assert.True(Visible("LoginView"));
            // Logging in with newpass123 shows the password change from the profile edit was
            // saved.
            Assert.Contains("LoginUser.OnSuccess", DoAll("tap PlayerController SetUserEmail " + email, "tap PlayerController SetUserPassword newpass123", "tap PlayerController LoginUser"));
            // The deletion code is sent to the account's email, then entered before DeleteAccount.
            DoAll("tap LoginView/segueToMainView Perform", "tap MainView/menuButton Press", "tap SliderView/myProfileButton Press",
                "tap MyProfileView/deleteAccountButton Press", "tap PlayerController DeleteAccountSendOTP");
            Do("tap PlayerController SetOTP " + TestHost.LastCode(email));
            Assert.Contains("DeleteAccount.OnSuccess", Do("tap PlayerController DeleteAccount"));
            Do("tap DeleteAccountView/segueToLoginView Perform");
            Assert.True(Visible("LoginView"));
        }

        [Fact]
        public void PhoneNumberAddedAfterSocialSignIn()
        {
            Start();
            // False: the social account has no phone number yet.
            Assert.Contains("GoogleLogin.OnSuccess(False)", Do("tap PlayerController GoogleLogin"));
            Do("tap LoginView/segueToAdditionalProfileView Perform");
            // A social account may go on with no number.
            Assert.True(Program.Resolve("AdditionalProfileView/saveButton").GetComponent<UnityEngine.UI.Button>().interactable);
            // Two digits are not a valid number, so save is disabled and the view stays open.
            DoAll("type AdditionalProfileView/phoneNumberInputField 12", "tap AdditionalProfileView/saveButton Press");
            // Save stays disabled until the number is valid.
            Assert.False(Program.Resolve("AdditionalProfileView/saveButton").GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.True(Visible("AdditionalProfileView"));
            // With a country code and a valid number the save goes through and leads on to the
            // purchase view.
            DoAll("pick AdditionalProfileView/countryCodesDropdown \"United Kingdom (+44)\"", "type AdditionalProfileView/phoneNumberInputField 7700900123",
                "tap AdditionalProfileView/saveButton Press");
            Assert.True(Visible("PurchaseView"));
            Assert.Contains("\"PhoneNumber\":\"+447700900123\"", Do("tap PlayerController GetUserData"));
        }

        [Fact]
        public void MenusNavigateAndNoPingsLeadsToPurchase()
        {
            Start();
            SignIn();
            Do("tap BottomMenuController/myProfileButton Press");
            Assert.True(Visible("MyProfileView"));
            DoAll("tap MyProfileView/menuButton Press", "tap SliderView/manageNotificationButton Press");
            Assert.True(Visible("ManagePushNotificationsView"));
            DoAll("tap ManagePushNotificationsView/menuButton Press", "tap SliderView/homeButton Press");
            Assert.True(Visible("MainView"));
            // Home leads back to the wall from the side menu and from the bottom bar.
            DoAll("tap MainView/notificationButton Press", "tap NotificationsView/menuButton Press", "tap SliderView/homeButton Press");
            Assert.True(Visible("MainView") && !Visible("NotificationsView"));
            DoAll("tap MainView/notificationButton Press", "tap NotificationsView/menuButton Press", "tap SliderView/myPingsButton Press");
            Assert.True(Visible("MyPingsView") && !Visible("NotificationsView"));
            Do("tap MyPingsView/uiBottomMenu/homeButton Press");
            Assert.True(Visible("MainView") && !Visible("MyPingsView"));

            // A menu move ends the ping being composed: Send on another owned ping takes that one.
            var field = typeof(WOK.Models.SendBrickModel).GetField("SendBrickData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            string Draft() => ((WOK.Data.Brick)field.GetValue(Scene.Find("SendBrickModel"))).Id;
            Do("tap BottomMenuController/sendGiftButton Press");
            string first = Draft();
            DoAll("tap SendPingView/menuButton Press", "tap SliderView/myPingsButton Press", "tap MyPingsView/ownPingsButton Press",
                "tap MyPingDetailsView/ownedPingList/cellPrototype(Clone)#1/sendButton Press");
            Assert.True(Visible("SendPingView"));
            // A different Id shows the draft from the send-gift button was dropped.
            Assert.NotEqual(first, Draft());
            Do("tap SendPingView/backButton Press");

            // The wallet's pings spent elsewhere, the player asks to send one.
            var api = (APIModel)Scene.Find("APIModel");
            // Spends every starting ping through the API directly, waiting for each send to
            // succeed; no failure callback is given.
            for (int i = 0; i < WOK.Server.Store.StartPings; i++)
            {
                var request = new APIModel.SendPingRequest { FirstName = "Jo", LastName = "Ng", Email = "jo@example.com", Message = "Hi", CategoryId = "o1", FullImage = new Texture2D(2, 2).EncodeToPNG() };
                bool sent = false;
                api.SendPing(request, _ => sent = true, null);
                TestHost.Wait(() => sent);
            }
            // Reloading the bricks lets the wallet see that none are left, so the send-gift button
            // opens the No Pings dialog.
            DoAll("tap BricksController LoadAllBricksData", "tap BottomMenuController/sendGiftButton Press");
            Assert.Contains("No Pings", Texts("ModalView"));
            Do("tap ModalView/YES Press");
            Assert.True(Visible("PurchaseView"));
        }
    }
}
