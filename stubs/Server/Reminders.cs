// Stand-in for the backend's reminder endpoints: each user's reminders, delivered to their
// notifications once due.
namespace WOK.Server
{
    public class Reminder
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string UserId, Label, Note, TimeZone;
        public long NotifyTime;
        public bool Delivered;
    }

    public record ReminderBody(string Label, string Note, long NotifyAt, string TimeZone);

    public partial class Store
    {
        public readonly List<Reminder> Reminders = new List<Reminder>();

        /// <summary>Moves a user's due reminders into their notifications.</summary>
        public void DeliverDueReminders(User user)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            lock (Lock)
            {
                foreach (var r in Reminders.Where(r => r.UserId == user.Id && !r.Delivered && r.NotifyTime <= now))
                {
                    r.Delivered = true;
                    Notify(user, "Reminder: " + r.Label, r.Note);
                }
            }
        }
    }

    public static class ReminderEndpoints
    {
        public static RouteGroupBuilder MapReminders(this RouteGroupBuilder api, Store store)
        {
            static string Invalid(ReminderBody b)
            {
                if ((b.Label?.Trim().Length ?? 0) is < 3 or > 50) return "The label needs 3 to 50 characters";
                if ((b.Note?.Trim().Length ?? 0) is < 3 or > 250) return "The note needs 3 to 250 characters";
                if (b.NotifyAt < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return "The reminder time must not be in the past";
                if (!string.IsNullOrEmpty(b.TimeZone) && !TimeZoneInfo.TryFindSystemTimeZoneById(b.TimeZone, out _)) return "Unknown time zone";
                return null;
            }
            static object Shown(Reminder r) => new { r.Id, r.Label, r.Note, r.NotifyTime, r.TimeZone };

            api.MapGet("reminders", (HttpContext c) => store.Signed(c, u =>
            {
                lock (store.Lock) return Reply.Ok(new { Reminders = store.Reminders.Where(r => r.UserId == u.Id).OrderBy(r => r.NotifyTime).Select(Shown).ToList() });
            }));

            api.MapPost("reminders", (HttpContext c, ReminderBody b) => store.Signed(c, u =>
            {
                if (Invalid(b) is string error) return Reply.Fail(error);
                var r = new Reminder { UserId = u.Id, Label = b.Label.Trim(), Note = b.Note.Trim(), NotifyTime = b.NotifyAt, TimeZone = string.IsNullOrEmpty(b.TimeZone) ? "UTC" : b.TimeZone };
                lock (store.Lock) store.Reminders.Add(r);
                return Reply.Ok(new { Reminder = Shown(r) }, "Reminder added");
            }));

            // Without a time zone the stored one is kept.
            api.MapPut("reminders/{id}", (HttpContext c, string id, ReminderBody b) => store.Signed(c, u =>
            {
                lock (store.Lock)
                {
                    var r = store.Reminders.Find(x => x.Id == id && x.UserId == u.Id);
                    if (r == null) return Reply.Fail("Reminder not found", 404);
                    if (Invalid(b) is string error) return Reply.Fail(error);
                    (r.Label, r.Note, r.NotifyTime, r.TimeZone, r.Delivered) = (b.Label.Trim(), b.Note.Trim(), b.NotifyAt, string.IsNullOrEmpty(b.TimeZone) ? r.TimeZone : b.TimeZone, false);
                    return Reply.Ok(new { Reminder = Shown(r) }, "Reminder updated");
                }
            }));

            api.MapDelete("reminders/{id}", (HttpContext c, string id) => store.Signed(c, u =>
            {
                lock (store.Lock)
                    return store.Reminders.RemoveAll(x => x.Id == id && x.UserId == u.Id) == 0 ? Reply.Fail("Reminder not found", 404) : Reply.Ok(null, "Reminder deleted");
            }));
            return api;
        }
    }
}
