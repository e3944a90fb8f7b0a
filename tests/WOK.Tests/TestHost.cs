using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using UnityEngine;

namespace WOK.Tests
{
    /// <summary>
    /// What every test shares: the server stand-in on a loopback port (started once, before the
    /// client reads its base URL), a fresh data folder, the console (where the server delivers
    /// one-time codes) and frame loop helpers.
    /// </summary>
    public static class TestHost
    {
        static readonly StringWriter console = new StringWriter();
        static WebApplication server;

        public static void Start()
        {
            if (server != null) return;
            int port = 5200 + Environment.ProcessId % 700;
            Environment.SetEnvironmentVariable("WOK_BASE_URL", $"http://127.0.0.1:{port}/");
            server = WOK.Server.Program.Build(new[] { "--urls", $"http://127.0.0.1:{port}" });
            server.StartAsync().Wait();
            Console.SetOut(new Tee(Console.Out, console));
            FrameLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "wok-tests-" + Environment.ProcessId);
        }

        /// <summary>All the console has shown so far (the app's log, the server's codes).</summary>
        public static string Output => console.ToString();

        /// <summary>The last code the server delivered to an address for a purpose.</summary>
        public static string LastCode(string to)
        {
            var m = Regex.Matches(console.ToString(), @"code for " + Regex.Escape(to) + @": (\d{6})");
            return m.Count == 0 ? null : m[m.Count - 1].Groups[1].Value;
        }

        /// <summary>Signs up a new user over the server's API (code read from the console) and
        /// keeps its token as the client does; answers the email.</summary>
        public static string SignIn(string password = "secret123")
        {
            string email = UniqueEmail();
            Post("auth/signup", new { FullName = "Test User", Email = email, Password = password });
            var answer = Post("auth/verify-signup", new { Email = email, OTP = LastCode(email) });
            PlayerPrefs.SetString(Constant.AccessToken, (string)answer["ResponseData"]["AccessToken"]);
            return email;
        }

        static JObject Post(string path, object body)
        {
            using var http = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return JObject.Parse(http.PostAsync(Constant.BaseUrl + "api/v2/" + path, content).Result.Content.ReadAsStringAsync().Result);
        }

        public static string UniqueEmail() => "user" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";

        /// <summary>Runs frames until the flag is set; fails the test when it never is.</summary>
        public static void Wait(Func<bool> done, float seconds = 20f)
        {
            if (!FrameLoop.RunUntil(done, seconds)) throw new TimeoutException("Nothing answered in time");
        }

        class Tee : TextWriter
        {
            readonly TextWriter a, b;
            public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override Encoding Encoding => a.Encoding;
            public override void Write(char value) { lock (b) { a.Write(value); b.Write(value); } }
            public override void Write(string value) { lock (b) { a.Write(value); b.Write(value); } }
            public override void WriteLine(string value) { lock (b) { a.WriteLine(value); b.WriteLine(value); } }
        }
    }
}
