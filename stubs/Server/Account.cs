// Stand-in for the backend's account endpoints: sign-up and recovery codes, sign-in with a
// password or a social code exchange, profile, password, deletion, logout, pictures, settings.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace WOK.Server
{
    public partial class Store
    {
        /// <summary>One-time social sign-in codes: code to user id.</summary>
        public readonly ConcurrentDictionary<string, string> SocialCodes = new ConcurrentDictionary<string, string>();
        /// <summary>What the last code sent to an email was for, so that it can be sent again.</summary>
        public readonly ConcurrentDictionary<string, string> CodePurposes = new ConcurrentDictionary<string, string>();
        /// <summary>Emails whose recovery code was verified and may set a new password once.</summary>
        public readonly ConcurrentDictionary<string, bool> ResetAllowed = new ConcurrentDictionary<string, bool>();
        /// <summary>Profile changes waiting for their code, by user id.</summary>
        public readonly ConcurrentDictionary<string, ProfileChange> ProfileChanges = new ConcurrentDictionary<string, ProfileChange>();
        public readonly ConcurrentDictionary<string, byte[]> ProfilePictures = new ConcurrentDictionary<string, byte[]>();

        public void SendAccountCode(string email, string purpose)
        {
            CodePurposes[email.ToLowerInvariant()] = purpose;
            SendCode(email, purpose);
        }
    }

    public class ProfileChange
    {
        public string Name, Email, PhoneNumber, ProfilePicture, Password, To;
    }

    public record AccountBody(string Email, string Password, string FullName, string PhoneNumber, string ProfileUrl,
        string OTP, string Code, string CurrentPassword, string NewPassword);

    public static class AccountEndpoints
    {
        /// <summary>
        /// The lowest app version per device type, from --gate-desktop, --gate-android and
        /// --gate-ios (1.0.0 by default). A host running the server in process may change one.
        /// </summary>
        public static readonly ConcurrentDictionary<string, string> VersionGates = new ConcurrentDictionary<string, string>();

        const string WrongCode = "The code is wrong or has expired";

        public static RouteGroupBuilder MapAccount(this RouteGroupBuilder api, Store store)
        {
            var config = ((IEndpointRouteBuilder)api).ServiceProvider.GetRequiredService<IConfiguration>();
            foreach (var device in new[] { "desktop", "android", "ios" }) VersionGates[device] = config["gate-" + device] ?? "1.0.0";

            api.MapPost("/auth/signup", (AccountBody b) =>
            {
                var error = Invalid(b.FullName ?? "", b.Email ?? "", b.Password ?? "", b.PhoneNumber);
                if (error != null) return Reply.Fail(error);
                lock (store.Lock)
                {
                    var user = store.FindByEmail(b.Email);
                    if (user != null && user.Verified) return Reply.Fail("An account with this email address already exists", 409);
                    if (user == null) store.Users.Add(user = new User());
                    (user.Name, user.Email, user.PhoneNumber, user.Password, user.ProfilePicture) = (b.FullName.Trim(), b.Email.Trim(), b.PhoneNumber, b.Password, b.ProfileUrl);
                }
                store.SendAccountCode(b.Email, "signup");
                return Reply.Ok(null, "A code has been sent to " + b.Email);
            });
            api.MapPost("/auth/verify-signup", (AccountBody b) =>
            {
                var user = store.FindByEmail(b.Email);
                if (user == null || !UseCode(store, b.Email, "signup", b.OTP)) return Reply.Fail(WrongCode);
                user.Verified = true;
                return SignedIn(store, user);
            });
            api.MapPost("/auth/resend-otp", (AccountBody b) =>
            {
                if (string.IsNullOrEmpty(b.Email) || !store.CodePurposes.TryGetValue(b.Email.ToLowerInvariant(), out var purpose))
                    return Reply.Fail("No code is waiting for this email address");
                store.SendAccountCode(b.Email, purpose);
                return Reply.Ok(null, "A new code has been sent to " + b.Email);
            });
            api.MapPost("/auth/forgot-password", (AccountBody b) =>
            {
                var user = store.FindByEmail(b.Email);
                if (user == null || user.Password == null) return Reply.Fail("No account signs in with this email address", 404);
                store.SendAccountCode(user.Email, "reset");
                return Reply.Ok(null, "A code has been sent to " + user.Email);
            });
            api.MapPost("/auth/verify-forgot-password", (AccountBody b) =>
            {
                if (!UseCode(store, b.Email, "reset", b.OTP)) return Reply.Fail(WrongCode);
                store.ResetAllowed[b.Email.ToLowerInvariant()] = true;
                return Reply.Ok(null, "Code verified");
            });
            api.MapPost("/auth/reset-password", (AccountBody b) =>
            {
                var error = Invalid(null, null, b.Password ?? "", null);
                if (error != null) return Reply.Fail(error);
                var user = store.FindByEmail(b.Email);
                if (user == null || !store.ResetAllowed.TryRemove(b.Email.ToLowerInvariant(), out _)) return Reply.Fail("Please verify the code first");
                user.Password = b.Password;
                user.Verified = true;
                store.RevokeTokens(user);
                return Reply.Ok(null, "Your password has been reset");
            });
            api.MapPost("/auth/login", (AccountBody b) =>
            {
                var user = store.FindByEmail(b.Email);
                if (user == null || user.Password == null || user.Password != b.Password) return Reply.Fail("Wrong email or password", 401);
                if (!user.Verified) return Reply.Fail("Please verify your email address first", 403);
                return SignedIn(store, user);
            });
            // The social sign-in service's stand-in: each visit signs in a new social user and
            // goes straight back with a one-time code.
            foreach (var provider in new[] { "Apple", "Google" })
            {
                api.MapGet("/auth/" + provider.ToLowerInvariant(), (HttpRequest request) =>
                {
                    var user = new User { Name = provider + " user", Verified = true };
                    user.Email = provider.ToLowerInvariant() + "." + user.Id.Substring(0, 10) + "@users.example.com";
                    lock (store.Lock) store.Users.Add(user);
                    var code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                    store.SocialCodes[code] = user.Id;
                    return Results.Redirect($"{request.Scheme}://{request.Host}/signin-return/?code={code}");
                });
            }
            api.MapPost("/auth/social-exchange", (AccountBody b) =>
            {
                User user = null;
                if (b.Code != null && store.SocialCodes.TryRemove(b.Code, out var id))
                    lock (store.Lock) user = store.Users.FirstOrDefault(u => u.Id == id);
                return user == null ? Reply.Fail("The sign-in code is unknown or already used", 401) : SignedIn(store, user);
            });
            api.MapPost("/auth/logout", (HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                if (user == null) return failure;
                store.RevokeTokens(user);
                return Reply.Ok(null, "You have been logged out");
            });

            api.MapGet("/user/profile", (HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                return user == null ? failure : Reply.Ok(new { User = Public(user) });
            });
            // A new email, or a new number in place of one, waits for a code sent to it (the
            // email when both change); adding a first number or other changes apply at once.
            api.MapPut("/user/profile", (AccountBody b, HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                if (user == null) return failure;
                bool newPassword = !string.IsNullOrEmpty(b.Password) && b.Password != user.Password;
                var error = Invalid(b.FullName ?? "", b.Email ?? "", newPassword ? b.Password : null, b.PhoneNumber);
                if (error != null) return Reply.Fail(error);
                var other = store.FindByEmail(b.Email);
                if (other != null && other != user) return Reply.Fail("Another account uses this email address", 409);
                var change = new ProfileChange
                {
                    Name = b.FullName.Trim(), Email = b.Email.Trim(), PhoneNumber = b.PhoneNumber,
                    ProfilePicture = b.ProfileUrl ?? user.ProfilePicture, Password = newPassword ? b.Password : user.Password
                };
                bool emailChanged = !string.Equals(change.Email, user.Email, StringComparison.OrdinalIgnoreCase);
                bool phoneChanged = !string.IsNullOrEmpty(user.PhoneNumber) && !string.IsNullOrEmpty(b.PhoneNumber) && b.PhoneNumber != user.PhoneNumber;
                if (!emailChanged && !phoneChanged)
                {
                    Apply(store, user, change);
                    return Reply.Ok(new { Profile = new { OTPSent = false } }, "Your profile has been updated");
                }
                change.To = emailChanged ? change.Email : change.PhoneNumber;
                store.ProfileChanges[user.Id] = change;
                store.SendCode(change.To, "profile");
                return Reply.Ok(new { Profile = new { OTPSent = true } }, "A code has been sent to " + change.To);
            });
            api.MapPost("/user/profile/verify", (AccountBody b, HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                if (user == null) return failure;
                if (!store.ProfileChanges.TryGetValue(user.Id, out var change)) return Reply.Fail("No profile change is waiting for a code");
                if (!store.CheckCode(change.To, "profile", b.OTP)) return Reply.Fail(WrongCode);
                store.ProfileChanges.TryRemove(user.Id, out _);
                var other = store.FindByEmail(change.Email);
                if (other != null && other != user) return Reply.Fail("Another account uses this email address", 409);
                Apply(store, user, change);
                return Reply.Ok(null, "Your profile has been updated");
            });
            api.MapPost("/user/profile/resend-otp", (HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                if (user == null) return failure;
                if (!store.ProfileChanges.TryGetValue(user.Id, out var change)) return Reply.Fail("No profile change is waiting for a code");
                store.SendCode(change.To, "profile");
                return Reply.Ok(null, "A new code has been sent to " + change.To);
            });
            api.MapPost("/user/change-password", (AccountBody b, HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                if (user == null) return failure;
                if (user.Password == null || user.Password != b.CurrentPassword) return Reply.Fail("The current password is wrong");
                var error = Invalid(null, null, b.NewPassword ?? "", null);
                if (error != null) return Reply.Fail(error);
                user.Password = b.NewPassword;
                return Reply.Ok(null, "Your password has been changed");
            });
            api.MapPost("/user/delete/send-otp", (HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                if (user == null) return failure;
                store.SendAccountCode(user.Email, "delete");
                return Reply.Ok(null, "A code has been sent to " + user.Email);
            });
            api.MapPost("/user/delete", (AccountBody b, HttpContext context) =>
            {
                var user = store.Authorize(context, out var failure);
                if (user == null) return failure;
                if (!UseCode(store, user.Email, "delete", b.OTP)) return Reply.Fail(WrongCode);
                lock (store.Lock) store.Users.Remove(user);
                store.RevokeTokens(user);
                return Reply.Ok(null, "Your account has been deleted");
            });

            // Open to all: sign-up sends its picture before the account exists.
            api.MapPost("/upload/profile-picture", async (HttpRequest request) =>
            {
                if (!request.HasFormContentType) return Reply.Fail("Please send the picture as a form");
                var file = (await request.ReadFormAsync()).Files.GetFile("file");
                if (file == null || file.Length < 4) return Reply.Fail("No picture was sent");
                using var stream = new MemoryStream();
                await file.CopyToAsync(stream);
                var bytes = stream.ToArray();
                bool jpg = bytes[0] == 0xFF && bytes[1] == 0xD8, png = bytes[0] == 0x89 && bytes[1] == 0x50;
                if (!jpg && !png) return Reply.Fail("The picture must be a JPG or PNG image", 415);
                var name = Guid.NewGuid().ToString("N") + (jpg ? ".jpg" : ".png");
                store.ProfilePictures[name] = bytes;
                return Reply.Ok(new { Upload = new { Url = $"{request.Scheme}://{request.Host}/api/v2/profile-pictures/{name}" } }, "Picture uploaded");
            });
            api.MapGet("/profile-pictures/{name}", (string name) =>
                store.ProfilePictures.TryGetValue(name, out var bytes) ? Results.File(bytes, name.EndsWith(".png") ? "image/png" : "image/jpeg") : Reply.Fail("No such picture", 404));

            api.MapGet("/settings", (HttpRequest request) =>
            {
                var root = $"{request.Scheme}://{request.Host}/";
                var gates = VersionGates.Select(g => new { DeviceType = g.Key, Version = g.Value });
                return Reply.Ok(new { TermsURL = root + "terms", PrivacyPolicyURL = root + "privacy", VersionGate = gates });
            });
            return api;
        }

        /// <summary>The page the social sign-in returns to: it asks the web view to close.</summary>
        public static void MapSignInReturn(this IEndpointRouteBuilder app)
        {
            app.MapGet("/signin-return/", () => Results.Content(
                "<html><body><p>Signed in. You can go back to the app.</p><script>window.vuplex.postMessage(\"CLOSE\");</script></body></html>", "text/html"));
        }

        static IResult SignedIn(Store store, User user) =>
            Reply.Ok(new { User = Public(user), AccessToken = store.IssueToken(user) }, "Signed in");

        static object Public(User u) => new { u.Id, u.Name, u.Email, u.PhoneNumber, u.ProfilePicture, u.IsNotificationEnabled };

        static bool UseCode(Store store, string email, string purpose, string code)
        {
            if (!store.CheckCode(email, purpose, code)) return false;
            store.CodePurposes.TryRemove(email.ToLowerInvariant(), out _);
            return true;
        }

        static void Apply(Store store, User user, ProfileChange change)
        {
            lock (store.Lock)
                (user.Name, user.Email, user.PhoneNumber, user.ProfilePicture, user.Password) = (change.Name, change.Email, change.PhoneNumber, change.ProfilePicture, change.Password);
        }

        /// <summary>The first rule a field breaks; a null field is not checked.</summary>
        static string Invalid(string name, string email, string password, string phone)
        {
            if (name != null && name.Trim().Length < 2) return "Please enter your full name";
            if (email != null && !Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[A-Za-z]{2,}$")) return "Please enter a valid email address";
            if (password != null && (password.Length < 8 || !password.Any(char.IsLetter) || !password.Any(char.IsDigit)))
                return "The password needs at least 8 characters with a letter and a digit";
            if (!string.IsNullOrEmpty(phone) && !Regex.IsMatch(phone, @"^\+\d{7,18}$")) return "Please enter a valid phone number";
            return null;
        }
    }
}
