// Placeholder until the account endpoints land: makes a signed-in user for trying the ping endpoints.
namespace WOK.Server
{
    public record TempUserBody(string Name, string Email);

    public static class TempAccountEndpoints
    {
        public static void MapTempAccount(this RouteGroupBuilder api, Store store)
        {
            api.MapPost("/_temp/users", (TempUserBody body) =>
            {
                var user = new User { Name = body.Name, Email = body.Email, Verified = true };
                lock (store.Lock) store.Users.Add(user);
                return Reply.Ok(new { AccessToken = store.IssueToken(user), user.Id });
            });
        }
    }
}
