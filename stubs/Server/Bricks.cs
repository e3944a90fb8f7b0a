// Stand-in for the backend's ping endpoints: the wall, details, reactions, reports, opening, own
// pings and stats, the ping alert, moderation, sending and contacts.
using System.Text.RegularExpressions;

namespace WOK.Server
{
    /// <summary>A ping: owned (unsent) by OwnerId, then sent, delivered, and opened onto the wall.</summary>
    public class Ping
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string OwnerId, Type = "FREE", Code;
        public bool Sent, Delivered;
        public string SenderId, SenderName, ReceiverId, ReceiverEmail, ReceiverName, ReceiverPhone, Delivery, Link;
        public string OccasionId, AnimationId, Message, Image, Thumbnail, BusinessId, LabelId;
        public int Status;                  // 0 NONE, 1 PICKED, 2 COMPLETED
        public bool IsPrivate;
        public long DeliverAt, OpenedAt;
        public readonly Dictionary<int, HashSet<string>> Reactions = new() { [1] = new(), [2] = new(), [3] = new() };
        public readonly HashSet<string> Reports = new();
    }

    public class Contact
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string OwnerId, FirstName, LastName, Email, PhoneNumber;
    }

    public partial class Store
    {
        /// <summary>Pings every new user starts with, all FREE (email only): only a purchase gives PAID ones.</summary>
        public const int StartPings = 3;
        /// <summary>A ping reported this often leaves the wall.</summary>
        public const int ReportLimit = 3;
        static readonly string[] BlockedWords = { "hate", "idiot", "stupid", "kill", "damn" };

        public readonly List<Ping> Pings = new();
        public readonly List<Contact> Contacts = new();
        readonly HashSet<string> wallets = new();
        public readonly HashSet<string> AlertsOff = new();
        int nextCode = 100000;

        public string NewCode() => (++nextCode).ToString();

        /// <summary>Before each request: the new user's wallet, invited pings claimed by email, due pings delivered.</summary>
        public void Prepare(User user)
        {
            if (wallets.Add(user.Id)) for (int i = 0; i < StartPings; i++) Pings.Add(new Ping { OwnerId = user.Id });
            foreach (var p in Pings.Where(p => p.Sent && p.ReceiverId == null && Same(p.ReceiverEmail, user.Email))) p.ReceiverId = user.Id;
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            foreach (var p in Pings.Where(p => p.Sent && !p.Delivered && p.DeliverAt <= now).ToList()) Deliver(p);
        }

        /// <summary>Hands a ping to its receiver: a notification, and the mail or SMS with its link.</summary>
        public void Deliver(Ping p)
        {
            p.Delivered = true;
            var receiver = Users.FirstOrDefault(u => u.Id == p.ReceiverId);
            if (receiver != null) Notify(receiver, "You've got a Ping", p.SenderName + " sent you a Ping");
            string to = p.Delivery == "1" ? "[sms] to " + p.ReceiverPhone : "[mail] to " + p.ReceiverEmail;
            // The mail or SMS is only written to the console in this stub; nothing is sent.
            Console.WriteLine($"{to}: {p.SenderName} sent you a Ping: {p.Link}");
        }

        public bool IsReceiver(Ping p, User u) => p.ReceiverId == u.Id;
        public bool OnWall(Ping p, User u) =>
            p.Status == 2 && (p.Reports.Count < ReportLimit && !p.IsPrivate || p.SenderId == u.Id || IsReceiver(p, u));
        public bool CanSee(Ping p, User u) => p.Sent && (OnWall(p, u) || p.SenderId == u.Id || p.Delivered && IsReceiver(p, u));

        public IEnumerable<Ping> Wall(User u) => Pings.Where(p => OnWall(p, u)).OrderByDescending(p => p.OpenedAt);
        public IEnumerable<Ping> Gifted(User u) => Pings.Where(p => p.Sent && p.SenderId == u.Id && p.ReceiverId != u.Id).OrderByDescending(p => p.DeliverAt);
        public IEnumerable<Ping> Received(User u) => Pings.Where(p => p.Delivered && IsReceiver(p, u)).OrderByDescending(p => p.DeliverAt);

        /// <summary>The first blocked word in a text, or null.</summary>
        public static string Blocked(string text) =>
            Regex.Split(text ?? "", @"\W+").FirstOrDefault(w => BlockedWords.Contains(w.ToLowerInvariant()));

        public static string Refusal(string word) => $"Your message contains a word that is not allowed: \"{word}\"";
        public static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        public static bool IsEmail(string s) => s != null && Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        public static bool IsImage(byte[] b) => b != null && b.Length > 3 && (b[0] == 0x89 && b[1] == 'P' || b[0] == 0xFF && b[1] == 0xD8);

        /// <summary>Keeps the receiver among the sender's contacts.</summary>
        public void AddContact(User owner, string first, string last, string email, string phone)
        {
            var c = Contacts.FirstOrDefault(c => c.OwnerId == owner.Id && Same(c.Email, email));
            if (c == null) Contacts.Add(c = new Contact { OwnerId = owner.Id, Email = email });
            (c.FirstName, c.LastName) = (first, last);
            if (!string.IsNullOrEmpty(phone)) c.PhoneNumber = phone;
        }

        /// <summary>Sends a ping: its receiver is the user with ReceiverId or the email, or an invited address.</summary>
        public void Send(Ping p, User sender, string receiverId, string email, string first, string last, HttpContext c)
        {
            var receiver = receiverId != null ? Users.FirstOrDefault(u => u.Id == receiverId) : FindByEmail(email);
            p.Sent = true;
            p.Code = NewCode();
            p.SenderId = sender.Id;
            p.SenderName = sender.Name;
            p.ReceiverId = receiver?.Id;
            p.ReceiverEmail = receiver?.Email ?? email;
            p.ReceiverName = receiver?.Id == sender.Id ? sender.Name : (first + " " + last).Trim();
            p.Link = $"{c.Request.Scheme}://{c.Request.Host}/ping?pingcode={p.Code}";
            if (receiver?.Id != sender.Id) AddContact(sender, first, last, p.ReceiverEmail, p.ReceiverPhone);
            if (p.DeliverAt <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) Deliver(p);
        }

        /// <summary>A ping as the details and wall views read it.</summary>
        public object View(Ping p, User u, HttpContext c, bool highlighted = false)
        {
            var occasion = Occasions.FirstOrDefault(o => o.Id == p.OccasionId);
            return new
            {
                p.Id, p.Code, p.Status, p.SenderId, p.SenderName, p.ReceiverId, p.ReceiverName, p.Message, p.IsPrivate,
                Occasion = occasion?.Name, IconUrl = Url(c, occasion?.Icon), Image = Url(c, p.Image), Thumbnail = Url(c, p.Thumbnail),
                Animation = Animations.FirstOrDefault(a => a.Id == p.AnimationId)?.Tag ?? "",
                TotalLikes = p.Reactions[1].Count, TotalLoves = p.Reactions[2].Count, TotalCheers = p.Reactions[3].Count,
                IsOwner = IsReceiver(p, u), IsApproved = p.Status == 2 && p.Reports.Count < ReportLimit, IsHighlighted = highlighted,
            };
        }

        /// <summary>A ping as the user's own lists read it.</summary>
        public object Mine(Ping p, HttpContext c) => new
        {
            p.Id, p.Code, BrickType = p.Type, p.Status, Occasion = Occasions.FirstOrDefault(o => o.Id == p.OccasionId)?.Name,
            p.SenderName, p.ReceiverName, Thumbnail = Url(c, p.Thumbnail), p.LabelId, OrganizationId = p.BusinessId,
        };

        /// <summary>A picture's address on this server.</summary>
        public static string Url(HttpContext c, string file) =>
            string.IsNullOrEmpty(file) ? "" : $"{c.Request.Scheme}://{c.Request.Host}/api/v2/images/{file}";
    }

    public record IdBody(string Id);
    public record ReactionBody(string Id, int Reaction);
    public record PrivacyBody(string Id, bool IsPrivate);
    public record AlertBody(bool IsPingAlertOn);
    public record MessageBody(string Message);
    public record SendPingBody(string Id, string FirstName, string LastName, string Email, string DeliveryMethod, string PhoneNo,
        string Message, long ScheduleDate, string TimeZone, string CategoryId, string AnimationId, byte[] FullImage, byte[] ThumbnailImage, string ReceiverId);

    public static class BrickEndpoints
    {
        public static RouteGroupBuilder MapBricks(this RouteGroupBuilder api, Store store)
        {
            store.SeedMedia();
            store.SeedBusinesses();
            store.SeedWall();
            api.MapGallery(store);
            api.MapOrganizations(store);

            IResult Paged(IEnumerable<object> page, int pageNo, int limit, int total, object extra = null) =>
                Reply.Ok(extra ?? new { Bricks = page }, pagination: Reply.Page(pageNo, limit, total));

            Ping Find(User u, string id) => store.Pings.FirstOrDefault(p => p.Id == id && store.CanSee(p, u));

            api.MapGet("/bricks/wall", (HttpContext c, int Page = 1, int Limit = 50) => store.Signed(c, u =>
            {
                var wall = store.Wall(u).ToList();
                return Paged(wall.Skip((Page - 1) * Limit).Take(Limit).Select(p => store.View(p, u, c)), Page, Limit, wall.Count);
            }));

            api.MapGet("/bricks/search", (HttpContext c, int Type, string Search, int Page = 1, int Limit = 50, string LastBrickCodes = null) => store.Signed(c, u =>
            {
                if (string.IsNullOrWhiteSpace(Search)) return Reply.Fail("Search text is required");
                var wall = store.Wall(u).ToList();
                Ping target = null;
                List<Ping> found;
                bool Has(string s, string part) => s != null && s.Contains(part, StringComparison.OrdinalIgnoreCase);
                switch (Type)
                {
                    case 1: found = wall.Where(p => Has(p.SenderName, Search) || Has(p.ReceiverName, Search)).ToList(); break;
                    case 2: found = wall.Where(p => Has(p.Code, Search)).ToList(); break;
                    case 3:
                        target = wall.FirstOrDefault(p => p.Code == Search);
                        found = target != null
                            ? wall.Where(p => p.OccasionId == target.OccasionId).OrderBy(p => p != target).ToList()
                            : wall.Where(p => Has(store.Occasions.FirstOrDefault(o => o.Id == p.OccasionId)?.Name, Search)).ToList();
                        break;
                    case 4:
                        var parts = Search.Split(' ', 2);
                        if (!store.Businesses.Any(b => b.Id == parts[0])) return Reply.Fail("Organisation not found", 404);
                        string text = parts.Length > 1 ? parts[1] : "";
                        found = wall.Where(p => p.BusinessId == parts[0] && (Has(p.Message, text) || Has(p.SenderName, text) || Has(p.ReceiverName, text))).ToList();
                        break;
                    default: return Reply.Fail("Unknown search type");
                }
                var seen = (LastBrickCodes ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
                var page = found.Where(p => !seen.Contains(p.Code)).Take(Limit).ToList();
                var bricks = page.Select(p => store.View(p, u, c, p == target));
                return Paged(null, Page, Limit, found.Count, new { Bricks = bricks, LastBrickCodes = seen.Concat(page.Select(p => p.Code)) });
            }));

            api.MapGet("/bricks/details", (HttpContext c, string Id) => store.Signed(c, u =>
            {
                var p = Find(u, Id);
                if (p == null) return Reply.Fail("Ping not found", 404);
                if (p.Status == 0 && store.IsReceiver(p, u)) p.Status = 1;
                return Reply.Ok(new { Brick = store.View(p, u, c) });
            }));

            api.MapGet("/bricks/details-v2", (HttpContext c, string Code, string ComeFrom, int Page = 1, int Limit = 5) => store.Signed(c, u =>
            {
                if (string.IsNullOrEmpty(Code)) return Reply.Fail("Code is required");
                var list = (ComeFrom switch
                {
                    "wall" => store.Wall(u),
                    "gifted" => store.Gifted(u),
                    "received" => store.Received(u),
                    _ when store.Businesses.Any(b => b.Id == ComeFrom) => store.Wall(u).Where(p => p.BusinessId == ComeFrom),
                    _ => null,
                })?.ToList();
                if (list == null) return Reply.Fail("Unknown list to page through");
                int i = list.FindIndex(p => p.Code == Code);
                var rest = list.Skip(i + 1).Concat(list.Take(Math.Max(i, 0))).ToList();
                return Paged(rest.Skip((Page - 1) * Limit).Take(Limit).Select(p => store.View(p, u, c)), Page, Limit, rest.Count);
            }));

            api.MapGet("/bricks/code/{code}", (HttpContext c, string code) => store.Signed(c, u =>
            {
                var p = store.Pings.FirstOrDefault(p => p.Code == code && store.CanSee(p, u));
                return p == null ? Reply.Fail("Ping not found", 404) : Reply.Ok(new { Brick = store.View(p, u, c) });
            }));

            api.MapPost("/bricks/reaction", (HttpContext c, ReactionBody body) => store.Signed(c, u =>
            {
                var p = Find(u, body.Id);
                if (p == null) return Reply.Fail("Ping not found", 404);
                if (p.Status != 2) return Reply.Fail("Only a Ping on the wall takes reactions");
                if (!p.Reactions.TryGetValue(body.Reaction, out var users)) return Reply.Fail("Unknown reaction");
                bool added = users.Add(u.Id) || !users.Remove(u.Id);
                return Reply.Ok(new { Brick = store.View(p, u, c) }, added ? "Reaction added" : "Reaction removed");
            }));

            api.MapPost("/bricks/report", (HttpContext c, IdBody body) => store.Signed(c, u =>
            {
                var p = Find(u, body.Id);
                if (p == null || p.Status != 2) return Reply.Fail("Ping not found", 404);
                if (p.SenderId == u.Id || store.IsReceiver(p, u)) return Reply.Fail("You can not report your own Ping");
                if (!p.Reports.Add(u.Id)) return Reply.Fail("You have already reported this Ping");
                return Reply.Ok(null, "Thank you, the Ping has been reported");
            }));

            api.MapPost("/bricks/visibility", (HttpContext c, PrivacyBody body) => store.Signed(c, u =>
            {
                var p = Find(u, body.Id);
                if (p == null) return Reply.Fail("Ping not found", 404);
                if (!store.IsReceiver(p, u)) return Reply.Fail("Only the receiver can change who sees this Ping", 403);
                if (p.Status != 2) return Reply.Fail("The Ping is not on the wall yet");
                p.IsPrivate = body.IsPrivate;
                return Reply.Ok(new { Brick = store.View(p, u, c) }, p.IsPrivate ? "The Ping is now private" : "The Ping is now public");
            }));

            api.MapPost("/bricks/open", (HttpContext c, PrivacyBody body) => store.Signed(c, u =>
            {
                var p = Find(u, body.Id);
                if (p == null) return Reply.Fail("Ping not found", 404);
                if (!store.IsReceiver(p, u) || !p.Delivered) return Reply.Fail("Only the receiver can open this Ping", 403);
                if (p.Status == 2) return Reply.Fail("This Ping is already on the wall");
                (p.Status, p.IsPrivate, p.OpenedAt) = (2, body.IsPrivate, DateTime.UtcNow.Ticks);
                return Reply.Ok(new { Brick = store.View(p, u, c) }, "Your Ping is on the wall");
            }));

            api.MapGet("/bricks/stats", (HttpContext c) => store.Signed(c, u => Reply.Ok(new
            {
                Stats = new
                {
                    OwnedPings = store.Pings.Count(p => p.OwnerId == u.Id && !p.Sent),
                    GiftedPings = store.Gifted(u).Count(),
                    ReceivedPings = store.Received(u).Count(),
                },
                IsUnlimited = false,
            })));

            api.MapGet("/bricks/mine", (HttpContext c) => store.Signed(c, u => Reply.Ok(new
            {
                Owned = store.Pings.Where(p => p.OwnerId == u.Id && !p.Sent).Select(p => store.Mine(p, c)),
                Gifted = store.Gifted(u).Select(p => store.Mine(p, c)),
                Received = store.Received(u).Select(p => store.Mine(p, c)),
            })));

            api.MapGet("/bricks/ping-alert", (HttpContext c) => store.Signed(c, u => Reply.Ok(new
            {
                IsPingAlertOn = !store.AlertsOff.Contains(u.Id),
                PingCode = store.Received(u).FirstOrDefault(p => p.Status == 0)?.Code ?? "",
            })));

            api.MapPost("/bricks/ping-alert", (HttpContext c, AlertBody body) => store.Signed(c, u =>
            {
                if (body.IsPingAlertOn) store.AlertsOff.Remove(u.Id); else store.AlertsOff.Add(u.Id);
                return Reply.Ok(new { body.IsPingAlertOn, PingCode = "" }, "Ping alert updated");
            }));

            api.MapPost("/moderation/check", (HttpContext c, MessageBody body) => store.Signed(c, u =>
            {
                if (string.IsNullOrWhiteSpace(body.Message)) return Reply.Fail("Please enter a message");
                string word = Store.Blocked(body.Message);
                return Reply.Ok(new { IsAllowed = word == null }, word == null ? "Message is allowed" : Store.Refusal(word));
            }));

            api.MapPost("/bricks/send", (HttpContext c, SendPingBody b) => store.Signed(c, u =>
            {
                if (string.IsNullOrWhiteSpace(b.FirstName)) return Reply.Fail("Please enter the first name");
                if (string.IsNullOrWhiteSpace(b.LastName)) return Reply.Fail("Please enter the last name");
                if (!Store.IsEmail(b.Email)) return Reply.Fail("Please enter a valid email address");
                if (string.IsNullOrWhiteSpace(b.Message)) return Reply.Fail("Please enter a message");
                if (b.Message.Length > 200) return Reply.Fail("The message can be at most 200 characters");
                if (Store.Blocked(b.Message) is string word) return Reply.Fail(Store.Refusal(word));
                if (!store.Occasions.Any(o => o.Id == b.CategoryId)) return Reply.Fail("Please choose an occasion");
                if (!string.IsNullOrEmpty(b.AnimationId) && !store.Animations.Any(a => a.Id == b.AnimationId)) return Reply.Fail("Unknown animation");
                if (!Store.IsImage(b.FullImage)) return Reply.Fail("Please choose a picture");
                string delivery = string.IsNullOrEmpty(b.DeliveryMethod) ? "0" : b.DeliveryMethod;
                if (delivery != "0" && delivery != "1") return Reply.Fail("Unknown delivery method");
                if (delivery == "1" && string.IsNullOrWhiteSpace(b.PhoneNo)) return Reply.Fail("Please enter the phone number");
                if (!string.IsNullOrEmpty(b.ReceiverId) && !store.Users.Any(x => x.Id == b.ReceiverId)) return Reply.Fail("Receiver not found", 404);
                long at = b.ScheduleDate > 100_000_000_000 ? b.ScheduleDate / 1000 : b.ScheduleDate;
                if (at > 0 && at < DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60) return Reply.Fail("The scheduled time has passed");

                var owned = store.Pings.Where(p => p.OwnerId == u.Id && !p.Sent);
                var ping = string.IsNullOrEmpty(b.Id) ? owned.FirstOrDefault() : owned.FirstOrDefault(p => p.Id == b.Id);
                if (ping == null && !string.IsNullOrEmpty(b.Id)) return Reply.Fail("This Ping is not yours to send");
                if (ping == null) return Reply.Fail("You have no Pings left");
                if (ping.Type == "FREE" && delivery == "1") return Reply.Fail("A free Ping can only be delivered by email");

                (ping.Message, ping.OccasionId, ping.AnimationId, ping.Delivery, ping.ReceiverPhone, ping.DeliverAt) =
                    (b.Message, b.CategoryId, b.AnimationId, delivery, b.PhoneNo, at > 0 ? at : DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                ping.Image = store.SaveImage(b.FullImage);
                ping.Thumbnail = Store.IsImage(b.ThumbnailImage) ? store.SaveImage(b.ThumbnailImage) : ping.Image;
                store.Send(ping, u, string.IsNullOrEmpty(b.ReceiverId) ? null : b.ReceiverId, b.Email, b.FirstName, b.LastName, c);
                return Reply.Ok(new { sendPingInfo = new { Brick = store.Mine(ping, c) } }, at > 0 ? "Your Ping is scheduled" : "Your Ping has been sent");
            }));

            api.MapGet("/contacts", (HttpContext c, string Search = null) => store.Signed(c, u =>
            {
                bool Has(string s) => string.IsNullOrEmpty(Search) || s != null && s.Contains(Search, StringComparison.OrdinalIgnoreCase);
                var contacts = store.Contacts.Where(x => x.OwnerId == u.Id && (Has(x.FirstName) || Has(x.LastName) || Has(x.Email)));
                return Reply.Ok(new { Contacts = contacts.OrderBy(x => x.FirstName).Select(x => new { x.Id, x.FirstName, x.LastName, x.Email, x.PhoneNumber }) });
            }));

            api.MapDelete("/contacts/{id}", (HttpContext c, string id) => store.Signed(c, u =>
                store.Contacts.RemoveAll(x => x.Id == id && x.OwnerId == u.Id) == 0 ? Reply.Fail("Contact not found", 404) : Reply.Ok(null, "Contact deleted")));

            return api;
        }

        /// <summary>Bricks already on the wall at start-up, from people who are not users here: more
        /// than a page of them; four from businesses.</summary>
        static void SeedWall(this Store store)
        {
            string[] names = { "Ava Stone", "Noah Reed", "Mia Lopez", "Liam Chen", "Zoe Hart", "Omar Khan" };
            string[] messages = { "Thank you for always being there!", "Happy birthday, have a wonderful day!", "Congratulations on the new job!",
                "Get well soon, we miss you.", "Merry Christmas to the whole team!", "Just because you are great." };
            var ticks = DateTime.UtcNow.AddDays(-1).Ticks;
            for (int i = 0; i < 60; i++)
            {
                var business = i >= 8 && i < 12 ? store.Businesses[i % 2] : null;
                var occasion = store.Occasions[i % store.Occasions.Count];
                store.Pings.Add(new Ping
                {
                    Sent = true, Delivered = true, Status = 2, Code = store.NewCode(), OpenedAt = ticks + i * TimeSpan.TicksPerMinute,
                    SenderId = "seed-" + i % 6, SenderName = names[i % 6], ReceiverId = "seed-" + (i + 1) % 6, ReceiverName = names[(i + 1) % 6],
                    OccasionId = occasion.Id, AnimationId = store.Animations[i % store.Animations.Count].Id, Message = messages[i % 6],
                    Image = occasion.Image, Thumbnail = occasion.Image, BusinessId = business?.Id, LabelId = business?.LabelId,
                });
            }
        }
    }
}
