using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;
using Xunit;

namespace WOK.Tests
{
    public class BricksTests
    {
        readonly GameObject scene = new GameObject("scene");
        readonly BricksModel bricks;
        readonly BricksController bricksController;
        readonly SendBrickController send;
        Dictionary<string, List<Brick>> mine;

        public BricksTests()
        {
            TestHost.Start();
            var api = Add<APIModel>();
            bricks = Add<BricksModel>();
            (bricks.APIModel, bricks.BrickDispatcher, bricks.BrickDetailsDispatcher) = (api, Add<BrickDispatcher>(), Add<BrickDetailsDispatcher>());
            bricks.OnLoadedBricks += x => mine = x;
            bricksController = Add<BricksController>();
            bricksController.BricksModel = bricks;
            var sendModel = Add<SendBrickModel>();
            (sendModel.APIModel, sendModel.BricksModel) = (api, bricks);
            send = Add<SendBrickController>();
            (send.SendBrickModel, send.BricksModel) = (sendModel, bricks);
            ThumbnailsController.Instance = Add<ThumbnailsController>();
            ThumbnailsController.Instance.ThumbnailsCacheModel = Add<ThumbnailsModel>();
            Assert.Null(Run((ok, fail) => bricks.Init(m => ok(), (m, e) => fail(e))));
        }

        T Add<T>() where T : Component => scene.AddComponent<T>();

        /// <summary>Runs a call to its end; the error it failed with, or null.</summary>
        static string Run(Action<Action, Action<string>> call)
        {
            bool done = false;
            string error = null;
            call(() => done = true, e => { error = e; done = true; });
            TestHost.Wait(() => done);
            return error;
        }

        /// <summary>A new signed-in user with their pings loaded.</summary>
        void SignIn()
        {
            TestHost.SignIn();
            Assert.Null(Run((ok, fail) => bricksController.UpdateBricksData(ok, fail)));
        }

        /// <summary>Fills in the ping form for a receiver, with a picture from a file.</summary>
        void Compose(string brickId, string email, string delivery, string message)
        {
            send.InitSendPing(null, brickId);
            send.SetFirstName("Bob");
            send.SetLastName("Ray");
            send.SetEmailAddress(email);
            send.SetPhoneNumber("+15551234567");
            send.SetDeliveryBy(delivery);
            send.SetOccasion("Birthday");
            send.SetAnimation("Hearts");
            send.SetSchedule(0, string.Empty);
            send.SetPersonalMessage(message);
            string file = Path.Combine(Path.GetTempPath(), "ping-picture.png");
            File.WriteAllBytes(file, new Texture2D(64, 32).EncodeToPNG());
            HostInput.QueueFile(file);
            Sprite picture = null;
            send.ChoosePingImage("Photos", x => picture = x);
            TestHost.Wait(() => picture != null);
        }

        [Fact]
        public void WallPagingStopsPastTheLastPageAndASearchStartsThePagesAgain()
        {
            SignIn();
            List<BrickData> shown = null;
            int shownType = -1;
            bricks.OnLoadedWallBricks += (list, type, search, reset, total, hide) => (shown, shownType) = (list, type);
            Assert.Null(Run((ok, fail) => bricksController.GetWallBricks(true, ok, fail)));
            Assert.Equal(50, shown.Count);
            Assert.Null(Run((ok, fail) => bricksController.GetWallBricks(false, ok, fail)));
            Assert.Equal("Page is completed", Run((ok, fail) => bricksController.GetWallBricks(false, ok, fail)));

            bricksController.SetFilter((int)BricksModel.FilterType.NAME, "Ava Stone", null);
            Assert.Null(Run((ok, fail) => bricksController.GetWallBricks(false, ok, fail)));
            Assert.Equal((int)BricksModel.FilterType.NAME, shownType);
            Assert.NotEmpty(shown);
            Assert.All(shown, b => Assert.Contains("Ava Stone", new[] { b.SenderName, b.ReceiverName }));
        }

        [Fact]
        public void OnlyABrickOfTypeFreeIsAFreePingAndItGoesByEmailOnly()
        {
            SignIn();
            send.InitSendPing(null, mine["owned"].Find(b => b.BrickType == "PAID").Id);
            Assert.False(send.IsFreePing());
            send.EndSendPing();
            Compose(mine["owned"].Find(b => b.BrickType == "FREE").Id, TestHost.UniqueEmail(), "1", "Happy birthday!");
            Assert.True(send.IsFreePing());
            Assert.Equal("A free Ping can only be delivered by email", Run((ok, fail) => send.SendBrick(x => ok(), fail)));
        }
    }
}
