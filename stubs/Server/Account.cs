// Stand-in for the backend's account endpoints.
namespace WOK.Server
{
    public static class AccountEndpoints
    {
        public static RouteGroupBuilder MapAccount(this RouteGroupBuilder api, Store store)
        {
            return api;
        }
    }
}
