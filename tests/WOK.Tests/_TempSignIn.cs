// Placeholder for signing in through the account flow until it joins; delete then.
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace WOK.Tests
{
    static class TempSignIn
    {
        public static void Run()
        {
            using var http = new HttpClient();
            var body = new StringContent("{\"Email\":\"" + TestHost.UniqueEmail() + "\"}", Encoding.UTF8, "application/json");
            var text = http.PostAsync(Constant.BaseUrl + "api/v2/_temp/sign-in", body).Result.Content.ReadAsStringAsync().Result;
            PlayerPrefs.SetString(Constant.AccessToken, (string)JObject.Parse(text)["ResponseData"]["AccessToken"]);
        }
    }
}
