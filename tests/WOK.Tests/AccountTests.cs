/*
 * Tests of account flows against the in-process host. The constructor starts the host and fetches
 * the scene objects by name. Each callback-style controller or API method becomes a blocking call
 * through Call, which waits until the success or failure callback fires and gives null or the
 * error text. Register builds a verified account through sign-up and the emailed code, and tests
 * read codes back with TestHost.LastCode. One test changes the shared
 * AccountEndpoints.VersionGates table and puts the entry back in a finally block.
 */
using System;
using System.IO;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using WOK.Example;
using WOK.Models;
using WOK.Server;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// The error text the server gives for a one-time code that does not match, checked in both
        /// the sign-up and the forgot-password flows.
        /// </summary>
        const string WrongCode = "The code is wrong or has expired";
        readonly APIModel api;
        readonly PlayerModel playerModel;
        readonly StandaloneWebviewModel webview;
        readonly PlayerController player;
        readonly GameRegistrationController registration;

        /// <summary>
        /// xUnit builds a new instance for every test, so the host is started again before each
        /// one; a cast throws if the named scene object has another type.
        /// </summary>
        public AccountTests()
        {
            StartHost.Start();
            api = (APIModel)Scene.Find("APIModel");
            webview = (StandaloneWebviewModel)Scene.Find("StandaloneWebviewModel");
            playerModel = (PlayerModel)Scene.Find("PlayerModel");
            player = (PlayerController)Scene.Find("PlayerController");
            registration = (GameRegistrationController)Scene.Find("GameRegistrationController");
        }

        /// <summary>
        /// A sprite over a blank square texture; tests tell pictures apart by their width later (6
        /// for sign-up, 5 and 3 for thumbnails).
        /// </summary>
        static Sprite Picture(int size) => Sprite.Create(new Texture2D(size, size), new Rect(0, 0, size, size), Vector2.zero);

        /// <summary>Runs a call until it answers; null on success, else the error.</summary>
        static string Call(Action<Action, Action<string>> call)
        {
            bool done = false;
            string error = null;
            // The success callback leaves error null, so a null result means success; the failure
            // callback stores the text before setting done, so the wait sees both.
            call(() => done = true, e => { error = e; done = true; });
            TestHost.Wait(() => done);
            return error;
        }

        /// <summary>
        /// Gives null on success, else the server's error text; the phone-number flag passed to the
        /// success callback is dropped here.
        /// </summary>
        string Login(string email, string password)
        {
            player.SetUserEmail(email);
            player.SetUserPassword(password);
            return Call((ok, fail) => player.LoginUser(_ => ok(), fail));
        }

        /// <summary>A verified account named "Ann Lee" with a phone number; answers its email.</summary>
        string Register(string password)
        {
            var email = TestHost.UniqueEmail();
            registration.RegistrationInit();
            registration.SetUserName("Ann Lee");
            registration.SetPhoneNumber("+447700900123");
            registration.SetUserEmail(email);
            registration.SetUserPassword(password);
            // Asserting here makes a failed sign-up stop the test at this step and not at a later
            // login.
            Assert.Null(Call((ok, fail) => registration.SignUpUser(ok, fail)));
            registration.SetOTP(TestHost.LastCode(email));
            Assert.Null(Call((ok, fail) => registration.VarifySignUpOTP((e, p) => ok(), fail)));
            return email;
        }

        [Fact]
        public void SignUpWithAnEmailedCodeAndResendIt()
        {
            // A fresh address keeps LastCode from returning a code mailed to an account from
            // another test.
            var email = TestHost.UniqueEmail();
            registration.RegistrationInit();
            registration.SetUserName("Ann Lee");
            registration.SetUserEmail(email);
            registration.SetUserPassword("secret123");
            var file = Path.Combine(Application.persistentDataPath, "signup.png");
            File.WriteAllBytes(file, Picture(6).texture.EncodeToPNG());
            // The queued file is what ChooseProfileImage picks, and the wait holds until its
            // callback reports the choice.
            HostInput.QueueFile(file);
            bool chosen = false;
            registration.ChooseProfileImage(false, _ => chosen = true);
            TestHost.Wait(() => chosen);
            Assert.Null(Call((ok, fail) => registration.SignUpUser(ok, fail)));
            string first = TestHost.LastCode(email);
            // Before the code is entered, logging in with the right password is refused.
            Assert.Equal("Please verify your email address first", Login(email, "secret123"));

            Assert.Null(Call((ok, fail) => registration.ResendOTP(_ => ok(), fail)));
            string second = TestHost.LastCode(email);
            // A resend may or may not issue a new code: if the two differ, the first one must now
            // be refused; if they are equal, "wrong" is used so the refusal is still tested.
            registration.SetOTP(first != second ? first : "wrong");
            Assert.Equal(WrongCode, Call((ok, fail) => registration.VarifySignUpOTP((e, p) => ok(), fail)));
            registration.SetOTP(second);
            string[] answer = null;
            // The success callback hands back the email and password, captured here to compare
            // with what was registered.
            Assert.Null(Call((ok, fail) => registration.VarifySignUpOTP((e, p) => { answer = new[] { e, p }; ok(); }, fail)));
            Assert.Equal(new[] { email, "secret123" }, answer);

            // The verification signed in: the profile loads with the uploaded picture.
            Assert.Null(Call((ok, fail) => player.GetProfile(ok, fail)));
            Assert.Equal("Ann Lee", player.Name);
            // The picture loads after the profile answers, so the test waits for it; a width of 6
            // shows it is the 6×6 upload.
            TestHost.Wait(() => playerModel.User.ProfileImage != null);
            Assert.Equal(6, playerModel.User.ProfileImage.texture.width);
        }

        [Fact]
        public void ForgotPasswordVerifyTheCodeAndReset()
        {
            var email = Register("secret123");
            // The new password is set before ForgotPassword, and ResetPassword uses it only after
            // VarifyForgotPasswordOTP has accepted the code.
            registration.RegistrationInit();
            registration.SetUserEmail(email);
            registration.SetUserPassword("newpass123");
            Assert.Null(Call((ok, fail) => registration.ForgotPassword(ok, fail)));
            Assert.Equal("Please verify the code first", Call((ok, fail) => registration.ResetPassword(ok, fail)));
            registration.SetOTP("x");
            Assert.Equal(WrongCode, Call((ok, fail) => registration.VarifyForgotPasswordOTP(ok, fail)));
            registration.SetOTP(TestHost.LastCode(email));
            Assert.Null(Call((ok, fail) => registration.VarifyForgotPasswordOTP(ok, fail)));
            Assert.Null(Call((ok, fail) => registration.ResetPassword(ok, fail)));

            // The old password is refused and the new one accepted, which shows the reset was
            // saved.
            Assert.Equal("Wrong email or password", Login(email, "secret123"));
            Assert.Null(Login(email, "newpass123"));
        }

        [Fact]
        public void SignInWithEmailAndPassword()
        {
            var email = Register("secret123");
            // A wrong password must not leave an access token behind.
            Assert.Equal("Wrong email or password", Login(email, "secret124"));
            Assert.False(PlayerPrefs.HasKey(Constant.AccessToken));

            bool hasPhoneNumber = false;
            player.SetUserEmail(email);
            player.SetUserPassword("secret123");
            // The flag passed to success says whether the account has a phone number; Register
            // gave it one, so it must be true.
            Assert.Null(Call((ok, fail) => player.LoginUser(p => { hasPhoneNumber = p; ok(); }, fail)));
            Assert.True(hasPhoneNumber);
            // The -1 default makes a missing key fail; 0 is the login type stored for email
            // sign-in, and the password itself is never stored.
            Assert.Equal(0, PlayerPrefs.GetInt(Constant.LoginType, -1));
            Assert.Equal(email, PlayerPrefs.GetString(Constant.Email));
            Assert.False(PlayerPrefs.HasKey(Constant.Password));
            Assert.Equal("Ann Lee", PlayerPrefs.GetString(Constant.Name));
            Assert.True(PlayerPrefs.HasKey(Constant.AccessToken));
        }

        [Fact]
        public void SignInWithAppleAndGoogleOnDesktop()
        {
            // Social sign-in opens in the web view, so the test waits until that view exists.
            TestHost.Wait(() => webview.canvasWebViewPrefab.WebView != null);
            // Apple stores login type 2 and Google 1; both keys are cleared on each round so the
            // asserts see only that round's sign-in.
            foreach (var (provider, loginType) in new[] { ("Apple", 2), ("Google", 1) })
            {
                PlayerPrefs.DeleteKey(Constant.LoginType);
                PlayerPrefs.DeleteKey(Constant.AccessToken);
                Action<Action<bool>, Action<string>> login = provider == "Apple" ? player.AppleLogin : player.GoogleLogin;
                // It starts true so the assert below proves the callback set it to false.
                bool hasPhoneNumber = true;
                Assert.Null(Call((ok, fail) =>
                {
                    login(p => { hasPhoneNumber = p; ok(); }, fail);
                    // This runs right after the login starts, while the sign-in page is still open
                    // and before it answers.
                    Assert.True(StandaloneWebView.Instance.IsVisible);
                }));
                Assert.False(hasPhoneNumber);
                Assert.Equal(provider + " user", player.Name);
                Assert.Equal(loginType, PlayerPrefs.GetInt(Constant.LoginType));
                Assert.True(PlayerPrefs.HasKey(Constant.AccessToken));
                // The web view is hidden again once the sign-in answers.
                Assert.False(StandaloneWebView.Instance.IsVisible);
            }

            // The user closes the sign-in page before it answers: no one is signed in.
            PlayerPrefs.DeleteKey(Constant.LoginType);
            PlayerPrefs.DeleteKey(Constant.AccessToken);
            Assert.Equal("Authorization code is null", Call((ok, fail) =>
            {
                player.GoogleLogin(_ => ok(), fail);
                // The close button is pressed before the page answers, so the login fails with the
                // text checked above.
                WOK.Example.Program.Resolve("StandaloneWebView/closeButton").GetComponent<UnityEngine.UI.Button>().Press();
            }));
            // One more frame lets the close finish before the view and token are checked.
            FrameLoop.Run(1);
            Assert.False(StandaloneWebView.Instance.IsVisible || PlayerPrefs.HasKey(Constant.AccessToken));
        }

        [Fact]
        public void ChangePasswordNeedsTheCurrentOne()
        {
            var email = Register("secret123");
            Assert.Null(Login(email, "secret123"));
            // SetUserPassword gives the current password that ChangePassword checks; the new one
            // travels in UserData.
            player.SetUserPassword("notmine123");
            Assert.Equal("The current password is wrong", Call((ok, fail) => player.ChangePassword(new UserData { Password = "newpass123" }, ok, fail)));
            player.SetUserPassword("secret123");
            Assert.Null(Call((ok, fail) => player.ChangePassword(new UserData { Password = "newpass123" }, ok, fail)));
            Assert.Null(Login(email, "newpass123"));
        }

        [Fact]
        public void SettingsAndTheForcedUpdateGate()
        {
            var settings = (SettingsController)Scene.Find("SettingsController");
            // gate starts non-null so the first assert proves the callback passed null while the
            // desktop entry holds 1.0.0, the value put back below.
            VersionGate gate = new VersionGate();
            Assert.Null(Call((ok, fail) => settings.GetSettings(g => { gate = g; ok(); }, fail)));
            Assert.Null(gate);

            AccountEndpoints.VersionGates["desktop"] = "1.0.1";
            try
            {
                Assert.Null(Call((ok, fail) => settings.GetSettings(g => { gate = g; ok(); }, fail)));
                // With the desktop entry at 1.0.1 the callback gets a gate carrying that version.
                Assert.Equal("1.0.1", gate?.Version);
            }
            finally
            {
                AccountEndpoints.VersionGates["desktop"] = "1.0.0";
            }
        }

        [Fact]
        public void ThumbnailsFromRemoteMemoryAndFile()
        {
            string url = null;
            // The upload answers with the URL of the stored picture, used as the thumbnail key
            // below.
            Assert.Null(Call((ok, fail) => api.UploadProfilePic(Picture(5).texture.EncodeToJPG(), r => { url = r.ResponseData.Upload.Url; ok(); }, fail)));
            var thumbnails = (ThumbnailsController)Scene.Find("ThumbnailsController");
            Texture2D remote = null, memory = null, local = null;
            // The first request goes to the server and also writes the file, named after the URL's
            // last segment, into persistentDataPath.
            thumbnails.GetThumbnailImage(url, t => remote = t);
            TestHost.Wait(() => remote != null);
            Assert.Equal(5, remote.width);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, Path.GetFileName(url))));
            thumbnails.GetThumbnailImage(url, t => memory = t);
            // No wait comes before this, so the second request must answer at once from memory and
            // return the very same texture object.
            Assert.Same(remote, memory);

            // A file already kept is read without asking the server, which has no such picture.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "kept.png"), Picture(3).texture.EncodeToPNG());
            thumbnails.GetThumbnailImage(Constant.BaseUrl + "api/v2/profile-pictures/kept.png", t => local = t);
            // No wait comes before this assert, so a callback that has not run yet leaves local
            // null and the assert fails.
            Assert.Equal(3, local?.width);
        }
    }
}
