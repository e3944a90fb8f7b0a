// Stand-in for the backend's purchase endpoints: packages, checkout pages that take no payment,
// business codes and subscriptions. Nothing is ever paid here, so no user ever holds a plan and
// every call that needs one is refused.
using System.Net;

namespace WOK.Server
{
    public record Package(string ProductId, string Name, int BrickQty, decimal Price);
    public record Checkout(string UserId, Package Package);
    public record PaymentBody(int BricksQty, string ProductId, string Platform, string OrganizationCode);
    public record PlanBody(int BricksQty, int Quantity, string ProductId, string Platform, string Receipt);
    public record CodeBody(string Code);

    public partial class Store
    {
        public readonly List<Package> PayAsYouGoPackages = new List<Package>();
        public readonly List<Package> SubscriptionPackages = new List<Package>();
        public readonly HashSet<string> BusinessCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Checkout> Checkouts = new Dictionary<string, Checkout>();
        /// <summary>Where each user buys a plan, by user id: 2 once a web checkout was opened.</summary>
        public readonly Dictionary<string, int> Providers = new Dictionary<string, int>();
    }

    public static class PurchaseEndpoints
    {
        public static RouteGroupBuilder MapPurchases(this RouteGroupBuilder api, Store store)
        {
            store.PayAsYouGoPackages.AddRange(new[]
            {
                new Package("wok.pings.5", "5 Pings", 5, 4.99m),
                new Package("wok.pings.20", "20 Pings", 20, 14.99m),
                new Package("wok.pings.50", "50 Pings", 50, 29.99m),
            });
            store.SubscriptionPackages.AddRange(new[]
            {
                new Package("wok.plan.monthly", "Monthly plan: 10 Pings a month", 10, 9.99m),
                new Package("wok.plan.yearly", "Yearly plan: 150 Pings a year", 150, 99.99m),
            });
            store.BusinessCodes.UnionWith(new[] { "KIND10", "WOKBIZ" });

            Package Plan(string id) => store.SubscriptionPackages.Find(p => p.ProductId == id);
            string Open(HttpContext c, Checkout checkout)
            {
                var id = Guid.NewGuid().ToString("N");
                lock (store.Lock) store.Checkouts[id] = checkout;
                return $"{c.Request.Scheme}://{c.Request.Host}/checkout/{id}";
            }

            api.MapGet("packages/pay-as-you-go", (HttpContext c) => store.Signed(c, u => Reply.Ok(new { PayAsYouGoPackageData = store.PayAsYouGoPackages })));
            api.MapGet("packages/subscriptions", (HttpContext c) => store.Signed(c, u => Reply.Ok(new { SubscriptionPackageData = store.SubscriptionPackages })));

            api.MapPost("payments/checkout", (HttpContext c, PaymentBody b) => store.Signed(c, u =>
            {
                var package = store.PayAsYouGoPackages.Find(p => p.ProductId == b.ProductId);
                if (package == null) return Reply.Fail("Unknown package");
                if (b.BricksQty != package.BrickQty) return Reply.Fail("The quantity does not match the package");
                if (string.IsNullOrEmpty(b.Platform)) return Reply.Fail("Platform is required");
                if (!string.IsNullOrEmpty(b.OrganizationCode) && !store.BusinessCodes.Contains(b.OrganizationCode)) return Reply.Fail("The business code is not valid");
                return Reply.Ok(new { CheckOutURL = Open(c, new Checkout(u.Id, package)) });
            }));

            api.MapPost("subscriptions/checkout", (HttpContext c, PlanBody b) => store.Signed(c, u =>
            {
                var plan = Plan(b.ProductId);
                if (plan == null) return Reply.Fail("Unknown plan");
                if (b.BricksQty != 1) return Reply.Fail("A plan is bought one at a time");
                if (string.IsNullOrEmpty(b.Platform)) return Reply.Fail("Platform is required");
                lock (store.Lock) store.Providers[u.Id] = 2;
                return Reply.Ok(new { CheckOutURL = Open(c, new Checkout(u.Id, plan)) });
            }));

            // A user who never held a plan may start a trial; here nobody ever holds one.
            api.MapGet("subscriptions/status", (HttpContext c) => store.Signed(c, u =>
            {
                int provider;
                lock (store.Lock) provider = store.Providers.GetValueOrDefault(u.Id);
                return Reply.Ok(new { SubscriptionStatusData = new { Provider = provider, Status = "unsubscribed", IsSubscribed = false } });
            }));
            api.MapGet("subscriptions/trial", (HttpContext c) => store.Signed(c, u => Reply.Ok(new { Info = new { IsEligible = true } })));

            api.MapPost("subscriptions/activate", (HttpContext c) => store.Signed(c, u => Reply.Fail("You have no trial to activate")));
            api.MapPost("subscriptions/stripe/end-trial", (HttpContext c) => store.Signed(c, u => Reply.Fail("You have no trial to activate")));
            api.MapPost("subscriptions/stripe/cancel", (HttpContext c) => store.Signed(c, u => Reply.Fail("You have no subscription to cancel")));
            api.MapPost("subscriptions/stripe/change", (HttpContext c, PlanBody b) => store.Signed(c, u =>
                Plan(b.ProductId) == null ? Reply.Fail("Unknown plan") : Reply.Fail("You have no subscription to change")));
            api.MapPost("subscriptions/downgrade", (HttpContext c, PlanBody b) => store.Signed(c, u =>
                Plan(b.ProductId) == null ? Reply.Fail("Unknown plan") : Reply.Fail("You have no subscription to downgrade")));
            // Only a receipt the store issued could change a plan, and no store issues one here.
            api.MapPost("subscriptions/change", (HttpContext c, PlanBody b) => store.Signed(c, u =>
                Reply.Fail(string.IsNullOrEmpty(b.Receipt) ? "A store receipt is required" : "The store receipt could not be verified")));

            api.MapPost("business-codes/validate", (HttpContext c, CodeBody b) => store.Signed(c, u =>
                string.IsNullOrWhiteSpace(b.Code) ? Reply.Fail("A code is required")
                    : Reply.Ok(new { Validation = new { IsValid = store.BusinessCodes.Contains(b.Code.Trim()) } })));
            return api;
        }

        /// <summary>The checkout pages the links point at: they show the item and take no payment.</summary>
        public static IEndpointRouteBuilder MapCheckoutPages(this IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/checkout/{id}", (string id) =>
            {
                Checkout checkout;
                lock (store.Lock) store.Checkouts.TryGetValue(id, out checkout);
                if (checkout == null) return Results.Content("<html><body><h1>Checkout not found</h1></body></html>", "text/html", null, 404);
                var item = WebUtility.HtmlEncode($"{checkout.Package.Name}: ${checkout.Package.Price}");
                return Results.Content($"<html><head><title>Checkout</title></head><body><h1>Checkout</h1><p>{item}</p>" +
                    "<p>No payment can be taken here: nothing has been paid.</p></body></html>", "text/html");
            });
            return app;
        }
    }
}
