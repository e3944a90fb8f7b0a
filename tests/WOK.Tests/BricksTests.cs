using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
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
        readonly GalleryModel galleryModel;
        readonly BricksModel bricks;
        readonly BricksController bricksController;
        readonly SendBrickController send;
        readonly GalleryController gallery;
        readonly ContactsController contacts;
        readonly OrganizationBricksController organizations;
        readonly SendOrganizationBrickController organizationSend;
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
            galleryModel = Add<GalleryModel>();
            galleryModel.APIModel = api;
            gallery = Add<GalleryController>();
            gallery.GalleryModel = galleryModel;
            var sendModel = Add<SendBrickModel>();
            (sendModel.APIModel, sendModel.BricksModel, sendModel.GalleryModel) = (api, bricks, galleryModel);
            send = Add<SendBrickController>();
            (send.SendBrickModel, send.BricksModel) = (sendModel, bricks);
            contacts = Add<ContactsController>();
            contacts.ContactsModel = Add<ContactsModel>();
            contacts.ContactsModel.APIModel = api;
            var organizationModel = Add<OrganizationBricksModel>();
            (organizationModel.APIModel, organizationModel.OrganizationBrickDispatcher, organizationModel.OrganizationBrickDetailsDispatcher) =
                (api, Add<OrganizationBrickDispatcher>(), Add<OrganizationBrickDetailsDispatcher>());
            organizations = Add<OrganizationBricksController>();
            organizations.OrganizationBricksModel = organizationModel;
            var organizationSendModel = Add<SendOrganizationBrickModel>();
            (organizationSendModel.APIModel, organizationSendModel.OrganizationBricksModel, organizationSendModel.BricksModel, organizationSendModel.GalleryModel) =
                (api, organizationModel, bricks, galleryModel);
            organizationSend = Add<SendOrganizationBrickController>();
            organizationSend.SendOrganizationBrickModel = organizationSendModel;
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

        static T Get<T>(Action<Action<T>, Action<string>> call)
        {
            T result = default;
            Assert.Null(Run((ok, fail) => call(x => { result = x; ok(); }, fail)));
            return result;
        }

        /// <summary>A new signed-in user with their pings loaded: the email and the token.</summary>
        (string, string) SignIn()
        {
            string email = TestHost.SignIn(), token = PlayerPrefs.GetString(Constant.AccessToken);
            Assert.Null(Run((ok, fail) => bricksController.UpdateBricksData(ok, fail)));
            return (email, token);
        }

        static Texture2D Download(string url)
        {
            var www = new WWW(url);
            TestHost.Wait(() => www.isDone);
            return www.texture;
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
