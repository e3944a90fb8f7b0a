// Stand-in for the backend's notification endpoints: each user's list, and push on/off kept on
// the profile as IsNotificationEnabled.
namespace WOK.Server
{
    public record PushBody(int? IsNotificationEnabled);

    public static class NotificationEndpoints
    {
        public static RouteGroupBuilder MapNotifications(this RouteGroupBuilder api, Store store)
        {
            api.MapGet("notifications", (HttpContext c) => store.Signed(c, u =>
            {
                store.DeliverDueReminders(u);
                lock (store.Lock)
                    return Reply.Ok(new { Notifications = store.Notifications.Where(n => n.UserId == u.Id).OrderByDescending(n => n.CreatedAt)
                        .Select(n => new { n.Id, n.Title, n.Message, n.IsRead, n.CreatedAt }).ToList() });
            }));

            api.MapPut("notifications/{id}/read", (HttpContext c, string id) => store.Signed(c, u =>
            {
                lock (store.Lock)
                {
                    var n = store.Notifications.Find(x => x.Id == id && x.UserId == u.Id);
                    if (n == null) return Reply.Fail("Notification not found", 404);
                    n.IsRead = true;
                    return Reply.Ok(null, "Notification read");
                }
            }));

            api.MapDelete("notifications/{id}", (HttpContext c, string id) => store.Signed(c, u =>
            {
                lock (store.Lock)
                    return store.Notifications.RemoveAll(x => x.Id == id && x.UserId == u.Id) == 0 ? Reply.Fail("Notification not found", 404) : Reply.Ok(null, "Notification deleted");
            }));

            api.MapPut("notifications/settings", (HttpContext c, PushBody b) => store.Signed(c, u =>
            {
                if (b.IsNotificationEnabled is not (0 or 1)) return Reply.Fail("IsNotificationEnabled must be 1 or 0");
                lock (store.Lock) u.IsNotificationEnabled = b.IsNotificationEnabled.Value;
                return Reply.Ok(new { u.IsNotificationEnabled }, b.IsNotificationEnabled == 1 ? "Push notifications on" : "Push notifications off");
            }));
            return api;
        }
    }
}
