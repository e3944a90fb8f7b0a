/*
 * Tests of the sending flows; each test starts the app itself and signs in where it needs a
 * player, then issues StartHost commands. Run joins the outputs of several commands so that
 * assertions can search them for callback results. Picture writes a blank PNG to the temp folder,
 * and the tests issue file with that path before choosing Photos, so the picker has an image to
 * return. The flows cover the ping form with its message word check and contact suggestions, gift
 * animations that finish or are skipped, and business bricks sent to a list of receivers.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using WOK.Example;
using Xunit;

namespace WOK.Tests
{
    /// <summary>Sending pings, gift animations and organisations, as the player drives them from the start.</summary>
    public class StartSendTests
    {
        static string Run(params string[] lines) => string.Concat(lines.Select(StartHost.Do));

        /// <summary>
        /// Encodes a new 300x200 texture as PNG at a fixed temp path, overwriting any earlier file,
        /// and returns that path.
        /// </summary>
        static string Picture()
        {
            string file = Path.Combine(Path.GetTempPath(), "start-ping.png");
            File.WriteAllBytes(file, new Texture2D(300, 200).EncodeToPNG());
            return file;
        }

        [Fact]
        public void PingsAreSentFromTheForm()
        {
            StartHost.Start();
            StartHost.SignIn();
            // Fills every field except the picture. The message holds a word that the form rejects
            // later, at preview.
            Run("tap BottomMenuController/sendGiftButton Press", "type SendPingView/firstNameInputField Bob", "type SendPingView/lastNameInputField Ray",
                "type SendPingView/emailInputField bob.ray@example.com", "type SendPingView/phoneNumberInputField 5551234567",
                "type SendPingView/personalMessageInputField \"You are an idiot\"", "toggle SendPingView/SendPingConfirmationToggle on",
                "pick SendPingView/animationDropdown Hearts");
            // Everything but the picture: the form does not preview yet.
            Assert.False(Program.Resolve("SendPingView/previewButton").GetComponent<UnityEngine.UI.Button>().interactable);
            // Supplying the picture through Photos makes preview available, and preview runs the
            // message word check before anything is sent.
            Run("file " + Picture(), "tap SendPingView/choosePingImageButton Press", "tap ModalView/Photos Press", "tap SendPingView/previewButton Press");
            Assert.Contains("not allowed: \"idiot\"", StartHost.Texts("ModalView"));
            // After the error is dismissed and the message replaced, preview succeeds. The
            // confirmation modal can take frames to appear, hence RunUntil with a 30 s cap.
            Run("tap ModalView/OK Press", "type SendPingView/personalMessageInputField \"Happy birthday!\"", "tap SendPingView/previewButton Press");
            Assert.True(FrameLoop.RunUntil(() => StartHost.Visible("ModalView"), 30f));
            // YES confirms the send, and its output carries the sent message checked here.
            Assert.Contains("Your Ping has been sent", Run("tap ModalView/YES Press"));
            Run("tap GiftSendConfirmationPopupView/OK Press");
            Assert.True(StartHost.Visible("MainView"));

            // The receiver is suggested as a contact; picked, it fills the form for a scheduled ping
            // with a gallery picture and no animation.
            Run("tap BottomMenuController/sendGiftButton Press", "type SendPingView/firstNameInputField Bo");
            // Typing a prefix of the earlier receiver's first name brings that receiver up as a
            // suggested contact.
            Assert.Contains("Bob Ray", StartHost.Texts("SendPingView/contactScrollView"));
            // Picking the suggestion fills the email field and empties the suggestion list.
            Run("tap SendPingView/contactsList/cellPrototype(Clone)/contactButton Press");
            Assert.Equal("bob.ray@example.com", Program.Resolve("SendPingView/emailInputField").GetComponentInChildren<TMP_InputField>().text);
            Assert.Equal("", StartHost.Texts("SendPingView/contactScrollView"));
            Run("type SendPingView/personalMessageInputField \"See you soon\"", "toggle SendPingView/SendPingConfirmationToggle on",
                "tap SendPingView/choosePingImageButton Press", "tap ModalView/Gallery Press", "tap GalleryController SelectCategory o1");
            // PopulateImages prints an Images line; the regex takes the first Image value so that
            // the gallery pick names an image that actually exists.
            string picture = Regex.Match(StartHost.Do("tap GalleryController PopulateImages"), "Images {\"Id\":\"\\w+\",\"Image\":\"([^\"]+)\"").Groups[1].Value;
            // With scheduling on and a 2040 date confirmed, the ping is scheduled instead of sent
            // at once, which changes the confirmation text.
            Run("tap GalleryController PickGalleryImage " + picture, "toggle SendPingView/scheduleToggle on",
                "tap SendPingView/scheduleDateTimeButton Press", "type DateTimePickerPopupView/dateInputField 2040-01-15", "tap DateTimePickerPopupView/confirmButton Press",
                "tap SendPingView/previewButton Press");
            Assert.Contains("Your Ping is scheduled", Run("tap ModalView/YES Press", "tap GiftSendConfirmationPopupView/OK Press"));

            // A contact deleted is no longer suggested.
            Run("tap BottomMenuController/sendGiftButton Press", "type SendPingView/firstNameInputField B",
                "tap SendPingView/contactsList/cellPrototype(Clone)/deleteButton Press", "type SendPingView/firstNameInputField Bo");
            Assert.Equal("", StartHost.Texts("SendPingView/contactScrollView"));

            // Sent to myself, the ping opens on the wall.
            Run("toggle SendPingView/sendToMySelfToggle on", "type SendPingView/personalMessageInputField \"Note to self\"",
                "toggle SendPingView/SendPingConfirmationToggle on", "file " + Picture(), "tap SendPingView/choosePingImageButton Press", "tap ModalView/Photos Press",
                "tap SendPingView/sendButton Press");
            Assert.Contains("Note to self", StartHost.Texts("MainViewPingDetailsView"));
        }

        [Fact]
        public void GiftAnimationsPlayToTheirEndOrAreSkippedWithTheSoundOff()
        {
            // No sign-in here: the animation test view plays from the start alone.
            StartHost.Start();
            // The animation test view plays one at the start; its text goes when its button is tapped.
            Assert.True(FrameLoop.RunUntil(() => Program.Resolve("AnimationTestView/buttonPrototype").activeSelf, 30f));
            StartHost.Do("tap AnimationTestView/buttonPrototype Press");
            // Five seconds of frames after the tap give the view time to hide its text.
            FrameLoop.Run(5f);
            Assert.False(Program.Resolve("AnimationTestView/animationTxtObject").activeSelf);

            StartHost.Do("tap AnimationView ShowAnimation balloon");
            Assert.True(StartHost.Visible("AnimationView"));
            // The current output length is kept as a mark so that only completions written after
            // it count; an earlier completeAnimationDelegate would otherwise end the wait at once.
            int mark = TestHost.Output.Length;
            Assert.True(FrameLoop.RunUntil(() => TestHost.Output.IndexOf("completeAnimationDelegate", mark) > 0, 30f));
            // Starts a second animation and turns sound off; the audio source of that animation's
            // clone is then muted.
            Run("tap AnimationView ShowAnimation teddybear", "toggle AnimationView/soundToggle off");
            Assert.True(Program.Resolve("GiftAnimationsModel/TeddybearAnimation(Clone)/animationAudioSource").GetComponent<AudioSource>().mute);
            // Skipping calls the completion delegate straight away instead of waiting for the end.
            Assert.Contains("completeAnimationDelegate", StartHost.Do("tap AnimationView/buttonSkip Press"));
            // "no_animation" has nothing to play: it hands over at once.
            string none = StartHost.Do("tap AnimationView ShowAnimation no_animation");
            Assert.Contains("completeAnimationDelegate", none);
            Assert.DoesNotContain("Error", none);
            // Hide makes the animation view invisible again.
            StartHost.Do("tap AnimationView Hide");
            Assert.False(StartHost.Visible("AnimationView"));
        }

        [Fact]
        public void NearbyBusinessesLeadToTheirWallAndOnePingGoesToAListOfReceivers()
        {
            StartHost.Start();
            // The player's own email is kept so that it can be added as a receiver twice below.
            string me = StartHost.SignIn();
            // Reaches the nearby businesses list from the side menu through the scan gateway.
            Run("tap MainView/menuButton Press", "tap SliderView/scanButton Press", "tap ScanGatewayView/segueToNearbyBusinessesView Perform");
            Assert.Contains("Sunrise Cafe", StartHost.Texts("NearbyBusinessesView/businessList"));
            Run("tap NearbyBusinessesView/businessList/cellPrototype(Clone)/businessButton Press");
            Assert.True(StartHost.Visible("OrganizationMainView"));
            Assert.Contains("Birthday", StartHost.Do("tap OrganizationBricksController PopulateOccasions"));
            // One code is rejected as invalid; the other answers with LabelId l1, which starts the
            // brick send below.
            Assert.Contains("QR is not valid", StartHost.Do("tap OrganizationBricksController VerifyQRCode WOK-QR-0"));
            Assert.Contains("\"LabelId\":\"l1\"", StartHost.Do("tap OrganizationBricksController VerifyQRCode WOK-QR-1001"));

            Run("tap SendOrganizationBrickController InitSendPing l1", "tap SendOrganizationBrickController SetOccasion Birthday",
                "tap SendOrganizationBrickController SetPersonalMessage \"Thanks for visiting!\"", "file " + Picture());
            // Both image sources are chosen in turn, and their joined output must mention
            // OnChoosePingImage; the gallery pick that follows decides the picture.
            Assert.Contains("OnChoosePingImage", Run("tap SendOrganizationBrickController ChoosePingImage Photos", "tap SendOrganizationBrickController ChoosePingImage Gallery"));
            string picture = Regex.Match(StartHost.Do("tap GalleryController PopulateImages#1"), "\"Image\":\"([^\"]+)\"").Groups[1].Value;
            StartHost.Do("tap GalleryController PickGalleryImage " + picture);
            // Adds the same name three times with the player's address, a fresh one, and the
            // player's address again; one of these repeats has to produce the same-address error.
            string added = string.Concat(new[] { me, TestHost.UniqueEmail(), me }.Select(email => Run("tap SendOrganizationBrickController SetFirstName Cara",
                "tap SendOrganizationBrickController SetLastName Moss", "tap SendOrganizationBrickController SetEmailAddress " + email,
                "tap SendOrganizationBrickController AddToReceiverList")));
            Assert.Contains("You can not use same email address", added);
            // SetReceiverId runs before SendBrick, and the send reports success through OnSuccess.
            Assert.Contains("SendBrick.OnSuccess", Run("tap SendOrganizationBrickController SetReceiverId", "tap SendOrganizationBrickController SendBrick"));

            // Received, it opens with the business's wall to page through; on the business AR wall
            // a brick of it shows on the details panel, takes a reaction and a report.
            Run("tap BricksController LoadAllBricksData", "tap SliderView/myPingsButton Press", "tap MyPingsView/receivedPingsButton Press",
                "tap MyPingDetailsView/receivedPingList/cellPrototype(Clone)/viewButton Press");
            Assert.True(StartHost.Visible("OrganizationPingDetailsView"));
            string pages = StartHost.Do("tap OrganizationBricksController PopulatePingDetails");
            Assert.Contains("Thanks for visiting!", pages);
            // Takes the last Id and Code pair in the page output: group 1 is the brick id and
            // group 2 its code, both passed to InitSelectBrick.
            var wallBrick = Regex.Matches(pages, "{\"Id\":\"(\\w+)\",\"Code\":\"(\\d+)\"").Last().Groups;
            string select = $"tap OrganizationBricksController InitSelectBrick {wallBrick[1]} {wallBrick[2]}";
            // With BusinessAR enabled, selecting the brick fills the details panel and the like is
            // sent against it.
            Run("tap ManageARModel EnableAR BusinessAR", select, "tap BusinessARPingDetailsView/likeEmojiButton Press");
            Assert.Contains("#" + wallBrick[2], StartHost.Texts("BusinessARPingDetailsView"));
            // Two reports in a row: the second produces the already-reported message.
            Assert.Contains("You have already reported", Run("tap OrganizationBricksController ReportBrick", "tap OrganizationBricksController ReportBrick"));
            // Selecting the brick again reloads the panel from stored data, so the count of 1
            // shows that the earlier like was kept.
            StartHost.Do(select);
            Assert.Equal("1", Program.Resolve("BusinessARPingDetailsView/likeCountText").GetComponent<TMP_Text>().text);
            // Back, then DisableAR, leaves the business details panel inactive.
            Run("tap BusinessARPingDetailsView/backButton Press", "tap ManageARModel DisableAR");
            Assert.False(Program.Resolve("BusinessARPingDetailsView").activeSelf);
        }
    }
}
