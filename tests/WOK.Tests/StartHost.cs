using System.Linq;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using WOK.Example;
using Xunit;

namespace WOK.Tests
{
    /// <summary>
    /// The start as the tests drive it: the example's scene against the server stand-in, and the
    /// player's typed lines run through the example's own command loop, on game time.
    /// </summary>
    public static class StartHost
    {
        /// <summary>Loads the scene afresh (what earlier tests left is unloaded) and starts it; the
        /// bootstrap shows the first view.</summary>
        public static void Start(string deepLink = null)
        {
            TestHost.Start();
            foreach (var root in Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).ToList())
            {
                Object.DestroyImmediate(root.gameObject);
            }
            PlayerPrefs.DeleteAll();
            Application.absoluteURL = deepLink ?? "";
            Scene.Build();
            Settle();
        }

        /// <summary>One typed line, then frames until the app is quiet; answers what it logged.</summary>
        public static string Do(string line)
        {
            int mark = TestHost.Output.Length;
            Assert.True(Program.Run(line));
            Settle();
            return TestHost.Output.Substring(mark);
        }

        /// <summary>Runs frames until no request is under way for a few frames.</summary>
        public static void Settle(float maxSeconds = 20f)
        {
            int quiet = 0;
            FrameLoop.RunUntil(() => (quiet = FrameLoop.HasPendingWork ? 0 : quiet + 1) > 10, maxSeconds);
        }

        /// <summary>A new account (or the one given) signed in through the app, its pings loaded, on the wall.</summary>
        public static string SignIn(string email = null)
        {
            email ??= TestHost.SignIn();
            PlayerPrefs.DeleteKey(Constant.AccessToken);
            Do("tap PlayerController SetUserEmail " + email);
            Do("tap PlayerController SetUserPassword secret123");
            Assert.Contains("LoginUser.OnSuccess", Do("tap PlayerController LoginUser"));
            Do("tap BricksController LoadAllBricksData");
            Do("tap LoginView/segueToMainView Perform");
            return email;
        }

        public static bool Visible(string view) => Program.Resolve(view).GetComponent<UIView>().IsVisible;

        /// <summary>The texts an object shows, joined.</summary>
        public static string Texts(string path) =>
            string.Join("\n", Program.Resolve(path).GetComponentsInChildren<TMP_Text>().Select(t => t.text));
    }
}
