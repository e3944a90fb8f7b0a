// Stand-in for the backend's database and auth: accounts, bearer tokens and one-time codes, in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace WOK.Server
{
    public class User
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string Name, Email, PhoneNumber, Password, ProfilePicture;
        public bool Verified;
        public int IsNotificationEnabled = 1;
    }

    public class Notification
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string UserId, Title, Message;
        public bool IsRead;
        public long CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public partial class Store
    {
        public readonly object Lock = new object();
        public readonly List<User> Users = new List<User>();
        readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<string, string> codes = new ConcurrentDictionary<string, string>();

        public string IssueToken(User user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            tokens[token] = user.Id;
            return token;
        }

        public void RevokeTokens(User user)
        {
            foreach (var t in tokens.Where(t => t.Value == user.Id).ToList()) tokens.TryRemove(t.Key, out _);
        }

        /// <summary>The signed-in user of a request, or the failure to answer with.</summary>
        public User Authorize(HttpContext context, out IResult failure)
        {
            failure = null;
            var header = context.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ")) { failure = Reply.Fail("Access token is missing", 401); return null; }
            if (!tokens.TryGetValue(header.Substring(7), out var userId)) { failure = Reply.Fail("Access token is invalid", 401); return null; }
            lock (Lock)
            {
                var user = Users.FirstOrDefault(u => u.Id == userId);
                if (user == null) failure = Reply.Fail("Access token is invalid", 401);
                return user;
            }
        }

        /// <summary>Runs a handler for the signed-in user under the lock.</summary>
        public IResult Signed(HttpContext c, Func<User, IResult> handler)
        {
            var user = Authorize(c, out var failure);
            if (user == null) return failure;
            lock (Lock)
            {
                Prepare(user);
                return handler(user);
            }
        }

        /// <summary>Makes a six-digit code for a purpose and delivers it to this console.</summary>
        public string SendCode(string to, string purpose)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            codes[purpose + ":" + to.ToLowerInvariant()] = code;
            Console.WriteLine($"[code] {purpose} code for {to}: {code}");
            return code;
        }

        /// <summary>True once for the right code; the code is used up.</summary>
        public bool CheckCode(string to, string purpose, string code) =>
            !string.IsNullOrEmpty(to) && codes.TryGetValue(purpose + ":" + to.ToLowerInvariant(), out var c) && c == code &&
            codes.TryRemove(purpose + ":" + to.ToLowerInvariant(), out _);

        public readonly List<Notification> Notifications = new List<Notification>();

        /// <summary>Adds a notification to a user's list (what a push would carry).</summary>
        public void Notify(User user, string title, string message)
        {
            lock (Lock) Notifications.Add(new Notification { UserId = user.Id, Title = title, Message = message });
        }

        public User FindByEmail(string email)
        {
            lock (Lock) return Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }
    }
}
