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
        public void ModerationRefusalReachesOnFailedWithTheServersMessage()
        {
            SignIn();
            send.InitSendPing();
            send.SetPersonalMessage("You are an idiot");
            Assert.Equal("Your message contains a word that is not allowed: \"idiot\"", Run((ok, fail) => send.CheckModerateContent(ok, fail)));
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

        [Fact]
        public void ContactsAreThePeopleSentToAndCanBeDeleted()
        {
            SignIn();
            string email = TestHost.UniqueEmail();
            Compose("", email, "0", "Happy birthday!");
            Assert.NotEmpty(Get<SendPingInfo>((ok, fail) => send.SendBrick(ok, fail)).Brick.Code);

            var found = Assert.Single(Get<List<ContactData>>((ok, fail) => contacts.GetContacts("bob", ok, fail)));
            Assert.Equal(email, found.Email);
            Assert.Equal("Ray", Get<ContactData>((ok, fail) => contacts.GetContactDetails(found.Id, ok, fail)).LastName);
            Assert.Null(Run((ok, fail) => contacts.DeleteContact(found.Id, ok, fail)));
            Assert.Empty(Get<List<ContactData>>((ok, fail) => contacts.GetContacts("bob", ok, fail)));
            Assert.Equal("Contact not found", Run((ok, fail) => contacts.DeleteContact(found.Id, ok, fail)));
        }

        [Fact]
        public void APictureFromTheGalleryBecomesThePingImage()
        {
            SignIn();
            send.InitSendPing();
            Sprite picked = null;
            send.ChoosePingImage("Gallery", x => picked = x);
            var category = Get<List<Occasion>>((ok, fail) => bricksController.PopulateGalleryImages(ok))[0];
            Assert.Equal("Category not found", Run((ok, fail) => gallery.SelectCategory("none", ok, fail)));
            Assert.Null(Run((ok, fail) => gallery.SelectCategory(category.Id, ok, fail)));
            List<SubCategory> subCategories = null;
            gallery.PopulateImages((subs, images) => subCategories = subs, null);
            Assert.Null(Run((ok, fail) => gallery.SelectSubCategory(subCategories[0].Id, ok, fail)));
            List<Images> pictures = null;
            gallery.PopulateSubCategoryImages((subs, images) => pictures = images, null);

            gallery.PickGalleryImage(Download(pictures[1].Image));
            Assert.Equal(256, picked.texture.width);
        }

        [Fact]
        public void AnOrganisationPingGoesToEachReceiverOfItsQRLabel()
        {
            var (receiver, receiverToken) = SignIn();
            SignIn();
            Assert.Equal("QR is not valid", Run((ok, fail) => organizations.VerifyQRCode("WOK-QR-0", x => ok(), fail)));
            var label = Get<QRLabelData>((ok, fail) => organizations.VerifyQRCode("WOK-QR-1001", ok, fail));
            Assert.Null(Run((ok, fail) => organizations.GetOccasionsType(label.LabelId, ok, fail)));
            var occasion = Get<List<Occasion>>((ok, fail) => organizations.PopulateOccasions(ok))[0];

            organizationSend.InitSendPing(label.LabelId, null);
            organizationSend.SetOccasion(occasion.Name);
            organizationSend.SetAnimation("Stars");
            organizationSend.SetPersonalMessage("Thanks for visiting!");
            bool opened = false;
            galleryModel.OnGalleryOpened += () => opened = true;
            organizationSend.ChoosePingImage("Gallery", null);
            TestHost.Wait(() => opened);
            var pictures = Get<List<BusinessGalleryData>>((ok, fail) => gallery.PopulateImages(ok, null));
            gallery.PickGalleryImage(Download(pictures[0].Image));
            string AddReceiver(string email)
            {
                organizationSend.SetFirstName("Cara");
                organizationSend.SetLastName("Moss");
                organizationSend.SetEmailAddress(email);
                return Run((ok, fail) => organizationSend.AddToReceiverList(ok, fail));
            }
            Assert.Null(AddReceiver(receiver));
            Assert.Null(AddReceiver(TestHost.UniqueEmail()));
            Assert.Equal("You can not use same email address", AddReceiver(receiver));
            organizationSend.SetReceiverId(null);
            Assert.Null(Run((ok, fail) => organizationSend.SendBrick(ok, fail)));

            PlayerPrefs.SetString(Constant.AccessToken, receiverToken);
            Assert.Null(Run((ok, fail) => bricksController.UpdateBricksData(ok, fail)));
            Assert.Equal(label.LabelId, Assert.Single(mine["received"]).LabelId);
        }
    }
}
