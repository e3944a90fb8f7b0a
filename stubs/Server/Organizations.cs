// Stand-in for the backend's organisation endpoints: businesses near a point, QR labels, a label's
// occasions and pictures, and one ping sent to a list of receivers.
using System.Text.Json;

namespace WOK.Server
{
    /// <summary>A business with one QR label; the label offers some occasions and its own pictures.</summary>
    public record Business(string Id, string LabelId, string LabelName, string QRCode, string Name, string Address, string Category,
        double Latitude, double Longitude, string Logo, string[] OccasionIds, string[] Pictures);

    public record Receiver(string FirstName, string LastName, string EmailAddress);
    public record QRBody(string QRCodeValue);
    public record OrganizationPingBody(string LableId, string Recipients, string Message, string CategoryId, string AnimationId, byte[] FullImage);

    public partial class Store
    {
        /// <summary>Businesses farther than this many kilometres are not near.</summary>
        public const double NearbyKm = 25;
        public readonly List<Business> Businesses = new();
    }

    public static class OrganizationEndpoints
    {
        public static void SeedBusinesses(this Store store)
        {
            (string name, string address, string category, double lat, double lon)[] seed =
            {
                ("Sunrise Cafe", "12 Lake Road", "cafe", 22.9951, 72.4990),
                ("Green Leaf Bakery", "4 Market Street", "bakery", 23.0102, 72.5120),
                ("City Library", "1 Civic Square", "library", 22.9800, 72.4800),
                ("Harbour Books", "9 Dock Lane", "library", 19.0760, 72.8777),
            };
            for (int i = 0; i < seed.Length; i++)
            {
                var s = seed[i];
                var occasions = store.Occasions.Skip(i % 3).Take(3).Select(o => o.Id).ToArray();
                var pictures = Enumerable.Range(0, 3).Select(_ => store.MakePng(256, 128)).ToArray();
                store.Businesses.Add(new Business("b" + (i + 1), "l" + (i + 1), s.name + " Thanks", "WOK-QR-" + (1001 + i), s.name, s.address,
                    s.category, s.lat, s.lon, store.MakePng(64, 64), occasions, pictures));
            }
        }

        static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLon = (lon2 - lon1) * r;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        public static void MapOrganizations(this RouteGroupBuilder api, Store store)
        {
            Business Label(string id) => store.Businesses.FirstOrDefault(b => b.LabelId == id);

            api.MapGet("/organizations/nearby", (HttpContext c, double Latitude, double Longitude, string Filter = "all") => store.Signed(c, u =>
            {
                if (Math.Abs(Latitude) > 90 || Math.Abs(Longitude) > 180) return Reply.Fail("The location is not valid");
                if (Filter != "all" && !store.Businesses.Any(b => b.Category == Filter)) return Reply.Fail("Unknown filter");
                var near = store.Businesses.Where(b => Filter == "all" || b.Category == Filter)
                    .Select(b => (b, km: Math.Round(Km(Latitude, Longitude, b.Latitude, b.Longitude), 2))).Where(x => x.km <= Store.NearbyKm)
                    .OrderBy(x => x.km).Select(x => new { x.b.Id, x.b.LabelId, x.b.Name, x.b.Address, Logo = Store.Url(c, x.b.Logo), Distance = x.km });
                return Reply.Ok(new { Businesses = near });
            }));

            api.MapPost("/organizations/qr/verify", (HttpContext c, QRBody body) => store.Signed(c, u =>
            {
                if (string.IsNullOrWhiteSpace(body.QRCodeValue)) return Reply.Fail("QR code is required");
                var b = store.Businesses.FirstOrDefault(b => b.QRCode == body.QRCodeValue.Trim());
                return b == null ? Reply.Ok(new { IsValid = false }, "QR is not valid")
                    : Reply.Ok(new { IsValid = true, QRLabelData = new { b.LabelId, b.LabelName, BusinessId = b.Id, BusinessName = b.Name } });
            }));

            api.MapGet("/organizations/labels/{id}/occasions", (HttpContext c, string id) => store.Signed(c, u =>
                Label(id) is Business b
                    ? Reply.Ok(new { Occasions = store.Occasions.Where(o => b.OccasionIds.Contains(o.Id)).Select(o => store.OccasionView(o, c)) })
                    : Reply.Fail("Label not found", 404)));

            api.MapGet("/organizations/labels/{id}/gallery", (HttpContext c, string id) => store.Signed(c, u =>
                Label(id) is Business b
                    ? Reply.Ok(new { Images = b.Pictures.Select(p => new { Id = Path.GetFileNameWithoutExtension(p), Image = Store.Url(c, p) }) })
                    : Reply.Fail("Label not found", 404)));

            api.MapPost("/organizations/send", (HttpContext c, OrganizationPingBody body) => store.Signed(c, u =>
            {
                var b = Label(body.LableId);
                if (b == null) return Reply.Fail("Label not found", 404);
                if (string.IsNullOrWhiteSpace(body.Recipients)) return Reply.Fail("Please add at least one receiver");
                List<Receiver> receivers;
                try
                {
                    receivers = JsonSerializer.Deserialize<List<Receiver>>(body.Recipients);
                }
                catch (JsonException)
                {
                    return Reply.Fail("The receivers are not a valid list");
                }
                if (receivers == null || receivers.Count == 0) return Reply.Fail("Please add at least one receiver");
                for (int i = 0; i < receivers.Count; i++)
                {
                    var r = receivers[i];
                    if (string.IsNullOrWhiteSpace(r.FirstName) || string.IsNullOrWhiteSpace(r.LastName)) return Reply.Fail($"Receiver {i + 1}: please enter the name");
                    if (!Store.IsEmail(r.EmailAddress)) return Reply.Fail($"Receiver {i + 1}: please enter a valid email address");
                    if (receivers.Take(i).Any(x => Store.Same(x.EmailAddress, r.EmailAddress))) return Reply.Fail("You can not use same email address");
                }
                if (string.IsNullOrWhiteSpace(body.Message)) return Reply.Fail("Please enter a message");
                if (body.Message.Length > 200) return Reply.Fail("The message can be at most 200 characters");
                if (Store.Blocked(body.Message) is string word) return Reply.Fail(Store.Refusal(word));
                if (!b.OccasionIds.Contains(body.CategoryId)) return Reply.Fail("Please choose an occasion of this organisation");
                if (!string.IsNullOrEmpty(body.AnimationId) && !store.Animations.Any(a => a.Id == body.AnimationId)) return Reply.Fail("Unknown animation");
                if (!Store.IsImage(body.FullImage)) return Reply.Fail("Please choose a picture");

                string image = store.SaveImage(body.FullImage);
                var sent = receivers.Select(r =>
                {
                    var ping = new Ping
                    {
                        OwnerId = u.Id, Type = "ORGANIZATION", Message = body.Message, OccasionId = body.CategoryId, AnimationId = body.AnimationId,
                        Image = image, Thumbnail = image, BusinessId = b.Id, LabelId = b.LabelId, Delivery = "0",
                        DeliverAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    };
                    store.Pings.Add(ping);
                    store.Send(ping, u, null, r.EmailAddress, r.FirstName, r.LastName, c);
                    return store.Mine(ping, c);
                }).ToList();
                return Reply.Ok(new { Bricks = sent }, $"Your Ping has been sent to {sent.Count} receivers");
            }));
        }
    }
}
