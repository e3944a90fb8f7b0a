/*
 * Wall tests that start the app, sign in and drive it with StartHost commands. Do and At are short
 * forms of StartHost.Do and Program.Resolve. Shown counts the active cells of the main wall grid,
 * the measure used for paging and filtering. SendPing drives SendBrickController to send a ping
 * with a small PNG and returns the code parsed from the SendBrick output. Later tests use that
 * code to find the ping in lists, share links and deep links.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;
using WOK.Example;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    /// <summary>The wall, brick details, opening a received ping, my pings and deep links, as the player drives them.</summary>
    public class StartWallTests
    {
        static string Do(string line) => StartHost.Do(line);
        static GameObject At(string path) => Program.Resolve(path);
        /// <summary>
        /// Only active cells are counted; inactive entries in Cells are ignored, and an empty grid
        /// gives 0.
        /// </summary>
        static int Shown() => At("MainView/gridView").GetComponent<UIGrid>().Cells.Count(c => c.gameObject.activeSelf);

        /// <summary>The signed-in player sends a ping to an address; answers its code.</summary>
        static string SendPing(string email)
        {
            // Writes an 8x8 PNG to a fixed temp path, replacing any earlier file, for the Photos
            // choice below.
            string picture = Path.Combine(Path.GetTempPath(), "wall-ping.png");
            File.WriteAllBytes(picture, new Texture2D(8, 8).EncodeToPNG());
            // Each setter is sent as its own command, all before the image is chosen and the brick
            // sent.
            foreach (var call in new[] { "InitSendPing", "SetFirstName Amy", "SetLastName Ray", "SetEmailAddress " + email,
                "SetOccasion Birthday", "SetAnimation Hearts", "SetPersonalMessage \"Well done\"" })
                Do("tap SendBrickController " + call);
            Do("file " + picture);
            Do("tap SendBrickController ChoosePingImage Photos");
            // If the output has no Code field, Groups[1].Value is empty, so the caller receives an
            // empty string.
            return Regex.Match(Do("tap SendBrickController SendBrick"), "\"Code\":\"(\\d+)\"").Groups[1].Value;
        }

        [Fact]
        public void WallPagesOnAndASearchNarrowsItUntilRemoved()
        {
            StartHost.Start();
            StartHost.SignIn();
            // A fresh wall shows exactly one page of DefaultLimit cells; jumping to index 49 makes
            // it load more than one page.
            Assert.Equal(Pagination.DefaultLimit, Shown());
            Do("tap MainView/scrollRect JumpTo 49");
            Assert.True(Shown() > Pagination.DefaultLimit);

            Do("tap BottomMenuController/findBrickButton Press");
            // Sets a filter, fetches the wall with it, and returns to the main view, where the
            // filter panel then shows.
            Do("tap BricksController SetFilter 1 \"Ava Stone\"");
            Do("tap BricksController GetWallBricks true");
            Do("tap FindBrickView/segueToMainView Perform");
            Assert.True(At("MainView/filterPanel/panel").activeSelf);
            // The filtered wall holds at least one and fewer than 50 cells.
            Assert.InRange(Shown(), 1, 49);
            Do("tap MainView/filterPanel/cancelButton Press");
            Assert.False(At("MainView/filterPanel/panel").activeSelf);
            // Cancelling the filter hides its panel and returns the wall to a single page.
            Assert.Equal(Pagination.DefaultLimit, Shown());
        }

        [Fact]
        public void BrickDetailsPageOnTakeAReactionAndAReportOnce()
        {
            StartHost.Start();
            StartHost.SignIn();
            Do("tap MainView/gridView/cellPrototype(Clone)#1/button Press");
            var likes = At("PingDetailsView/likeCountText").GetComponent<TMPro.TMP_Text>();
            int before = int.Parse(likes.text);
            Do("tap PingDetailsView/likeEmojiButton Press");
            // One like raises the shown count by exactly one from the value parsed before.
            Assert.Equal((before + 1).ToString(), likes.text);

            for (int i = 0; i < 6; i++) Do("tap PingDetailsView/nextButton Press");
            // Six next presses leave 11 detail cells; passing true also counts the inactive ones.
            Assert.Equal(11, At("PingDetailsView").GetComponentsInChildren<UIBrickDetailsCell>(true).Length);
            // The first report shows the reported message; a second report of the same cell shows
            // the already-reported message.
            Do("tap PingDetailsView/reportButton#6 Press");
            Assert.Contains("has been reported", StartHost.Texts("ModalView"));
            Do("tap ModalView/OK Press");
            Do("tap PingDetailsView/reportButton#6 Press");
            Assert.Contains("You have already reported this Ping", StartHost.Texts("ModalView"));
            Do("tap ModalView/OK Press");
            // View on wall returns to the main view without playing the animation.
            Do("tap PingDetailsView/viewOnWallButton#6 Press");
            Assert.True(StartHost.Visible("MainView") && !StartHost.Visible("AnimationView"));
            // An unknown id reports Ping not found through OnFailed.
            Assert.Contains("InitSelectBrick.OnFailed(\"Ping not found\")", Do("tap BricksController InitSelectBrick nope 1 wall"));
        }

        [Fact]
        public void AReceivedPingOpensOntoTheWallPrivately()
        {
            StartHost.Start();
            // The ping goes to the player's own address, so it turns up among the received pings.
            string code = SendPing(StartHost.SignIn());
            Do("tap BottomMenuController/myBricksButton Press");
            Do("tap MyPingsView/receivedPingsButton Press");
            Do("tap MyPingDetailsView/receivedPingList/cellPrototype(Clone)/openButton Press");
            Assert.True(StartHost.Visible("AnimationView"));
            // The session runs out while the ping loads: the wall takes input again and says why;
            // the ping can be opened again.
            string token = PlayerPrefs.GetString(Constant.AccessToken);
            PlayerPrefs.SetString(Constant.AccessToken, "expired");
            Do("tap AnimationView/buttonSkip Press");
            FrameLoop.Run(1f);
            // A re-enabled wallRaycaster shows that the wall accepts input again after the
            // failure.
            Assert.True(At("MainView").GetComponent<MainView>().wallRaycaster.enabled && !StartHost.Visible("AnimationView"));
            Assert.Contains("Access token is invalid", StartHost.Texts("ModalView"));
            // The token is restored before the modal is dismissed so that the second open
            // succeeds.
            PlayerPrefs.SetString(Constant.AccessToken, token);
            Do("tap ModalView/OK Press");
            Do("tap BottomMenuController/myBricksButton Press");
            Do("tap MyPingsView/receivedPingsButton Press");
            Do("tap MyPingDetailsView/receivedPingList/cellPrototype(Clone)/openButton Press");
            Do("tap AnimationView/buttonSkip Press");
            FrameLoop.Run(1f);
            Assert.Contains("Well done", StartHost.Texts("MainViewPingDetailsView"));
            Do("tap MainViewPingDetailsView/nextButton Press");
            // Marks the ping private before placing it on the wall.
            Do("toggle OpenPingModalView/privateToggle on");
            Do("tap \"OpenPingModalView/Ping to Wall\" Press");
            FrameLoop.Run(2f);
            Assert.True(At("MainView").GetComponent<MainView>().wallRaycaster.enabled);

            Do("tap BottomMenuController/myBricksButton Press");
            Do("tap MyPingsView/receivedPingsButton Press");
            // Once the ping has been opened, its received cell no longer offers the open button.
            Assert.False(At("MyPingDetailsView/receivedPingList/cellPrototype(Clone)/openButton").activeSelf);
            Do("tap MyPingDetailsView/receivedPingList/cellPrototype(Clone)/viewButton Press");
            Assert.True(At("PingDetailsView/isApprovedToggle").GetComponent<Toggle>().isOn);
            // The share output carries a link with this ping's code.
            Assert.Contains("ping?pingcode=" + code, Do("tap PingDetailsView/shareButton Press"));
        }

        [Fact]
        public void MyPingsCountAndListThePings()
        {
            StartHost.Start();
            StartHost.SignIn();
            string code = SendPing(TestHost.UniqueEmail());
            Do("tap BottomMenuController/myBricksButton Press");
            // After one ping sent to a fresh address, the counts read 2 own, 1 gifted and 0
            // received.
            Assert.Equal(new[] { "2 Pings", "1 Pings", "0 Pings" },
                new[] { "own", "gifted", "received" }.Select(x => StartHost.Texts($"MyPingsView/{x}PingsCountText")));

            Do("tap MyPingsView/giftedPingsButton Press");
            Assert.Contains("#" + code, StartHost.Texts("MyPingDetailsView/giftedPingList"));
            Do("pick MyPingDetailsView/pingsDropdown 0");
            // Dropdown index 0 shows only the owned list; index 1 then brings back the gifted list
            // used next.
            Assert.Equal(new[] { true, false, false }, new[] { "owned", "gifted", "received" }.Select(x => At($"MyPingDetailsView/{x}PingList").activeInHierarchy));
            Do("pick MyPingDetailsView/pingsDropdown 1");
            Do("tap MyPingDetailsView/giftedPingList/cellPrototype(Clone)/viewButton Press");
            Assert.Contains("#" + code, StartHost.Texts("PingDetailsView/brickIdText"));
        }

        [Fact]
        public void ALinkToANewPingAlertsUntilToldNotToThenOpensIt()
        {
            StartHost.Start();
            // Builds a deep link from the code of a ping sent to the player's own address.
            string me = StartHost.SignIn(), link = Constant.DeepLinkURL + "?pingcode=" + SendPing(me);
            // Restarts the app with the link and signs in the same player, which raises the
            // new-ping alert.
            StartHost.Start(link);
            StartHost.SignIn(me);
            Assert.Contains("You've got a Ping", StartHost.Texts("ModalView"));
            Do("toggle ModalView/dontShowToggle on");
            Do("tap \"ModalView/Tap to view!\" Press");
            Assert.True(StartHost.Visible("MyPingDetailsView"));

            // With don't-show set, a second start with the same link skips the alert and plays the
            // animation directly.
            StartHost.Start(link);
            StartHost.SignIn(me);
            Assert.False(StartHost.Visible("ModalView"));
            Assert.True(StartHost.Visible("AnimationView"));
            Do("tap AnimationView/buttonSkip Press");
            FrameLoop.Run(2f);
            Assert.True(StartHost.Visible("MainViewPingDetailsView"));
        }
    }
}
