// Stand-in for the app's backend: the endpoints APIModel calls, doing the work in memory.
// One-time codes are written to this console, as a mail or SMS would deliver them.
using System.Text.Json;

namespace WOK.Server
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>The server on 127.0.0.1 (port from --urls, default 5080).</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.PropertyNameCaseInsensitive = true;
                o.SerializerOptions.NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString;
            });
            var app = builder.Build();
            var store = new Store();
            app.MapGroup("/api/v2").MapAccount(store);
            app.MapSignInReturn();
            app.MapGroup("/api/v2").MapPurchases(store);
            app.MapCheckoutPages(store);
            app.MapGroup("/api/v2").MapReminders(store);
            app.MapGroup("/api/v2").MapNotifications(store);
            app.MapGroup("/api/v2").MapBricks(store);
            return app;
        }
    }

    /// <summary>The answer envelope the client reads: Message, ResponseData, Pagination.</summary>
    public static class Reply
    {
        public static IResult Ok(object data, string message = "Success", object pagination = null) =>
            Results.Json(new { Message = message, ResponseData = data ?? new { }, Pagination = pagination });

        public static IResult Fail(string message, int status = 400) =>
            Results.Json(new { Message = message }, statusCode: status);

        public static object Page(int page, int limit, int total) =>
            new { Page = page, Limit = limit, Total = total, TotalPages = limit <= 0 ? 1 : Math.Max(1, (total + limit - 1) / limit) };
    }
}
