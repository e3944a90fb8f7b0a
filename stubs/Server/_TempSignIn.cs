// Placeholder for the account endpoints until they join: makes a signed-in user; delete then.
namespace WOK.Server
{
    public record TempSignInBody(string Email);

    public static class TempSignInEndpoints
    {
        public static RouteGroupBuilder MapTempSignIn(this RouteGroupBuilder api, Store store)
        {
            api.MapPost("_temp/sign-in", (TempSignInBody b) =>
            {
                var user = new User { Email = b.Email, Name = b.Email, Verified = true };
                lock (store.Lock) store.Users.Add(user);
                return Reply.Ok(new { AccessToken = store.IssueToken(user) });
            });
            return api;
        }
    }
}
