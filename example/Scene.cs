using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Animation;

namespace WOK.Example
{
    /// <summary>
    /// The app's scene, built in code: one object per model, controller and view class (views under
    /// "App", the AR walls apart and hidden), every serialized field set as the scene sets it, the
    /// segues pointing at the views of their names (a plain UIView where a view has no class), the
    /// gift animation prefabs; then activated, so the bootstrap starts the app.
    /// </summary>
    public static class Scene
    {
        public static GameObject Root { get; private set; }
        static readonly Dictionary<Type, Component> objects = new Dictionary<Type, Component>();
        static readonly List<Component> menuScreens = new List<Component>();
        static Transform app;

        /// <summary>A handler named for its control: saveButton's SaveButtonTappaed, OnLikeButtonClick,
        /// sendToMySelfToggle's SendToMySelfToggleTapped.</summary>
        static readonly Regex Handler = new Regex("^(On)?(?<control>\\w+(Button|Toggle))(Tapped|Tappaed|Click)$");

        /// <summary>The controls whose names differ from their handlers' (by "View.Handler" or
        /// "Handler"); null for a handler that no control calls.</summary>
        static readonly Dictionary<string, string> Controls = new Dictionary<string, string>
        {
            ["OnLikeButtonClick"] = "likeEmojiButton",
            ["OnCheerButtonClick"] = "cheerEmojiButton",
            ["OnLoveButtonClick"] = "loveEmojiButton",
            ["OnSetBrickVisibilityStatus"] = "isApprovedToggle",
            ["ProfileButtonTapped"] = "profilePicButton",
            ["OpenDateAndTimePicker"] = "scheduleDateTimeButton",
            ["SkipGiftAnimation"] = "buttonSkip",
            ["SendPingView.SendPingButtonTapped"] = "sendButton",
            ["SendPingView.SendToOtherToggleTapped"] = "giftToSomeOneToggle",
            // The form calls it itself, once the player confirms a ping with no animation.
            ["SendPingView.SendButtonTapped"] = null,
        };

        public static GameObject Build()
        {
            if (Root != null) UnityEngine.Object.DestroyImmediate(Root);
            objects.Clear();
            menuScreens.Clear();
            Root = new GameObject("Scene");
            Root.SetActive(false);
            app = SceneBuilder.Child("App", Root.transform).transform;
            var walls = new[] { SceneBuilder.Child("AR", Root.transform), SceneBuilder.Child("BusinessAR", Root.transform) };
            var prefabs = SceneBuilder.Child("Prefabs", Root.transform);
            foreach (var go in walls.Append(prefabs)) go.SetActive(false);

            foreach (var type in SceneTypes())
            {
                var parent = type.Name.StartsWith("BusinessAR") ? walls[1].transform : type.Name.StartsWith("AR") ? walls[0].transform
                    : typeof(UIView).IsAssignableFrom(type) ? app : Root.transform;
                objects[type] = SceneBuilder.Child(type.Name, parent).AddComponent(type);
            }

            // The screens with no class of their own and no menu entry are plain BaseViews: a menu move leaves them.
            foreach (var name in new[] { "PurchaseView", "OrganizationMainView" })
                menuScreens.Add(SceneBuilder.Child(name, app).AddComponent<WOK.UI.BaseView>());

            Set<AppBootstrap>("segueToFirstView", Segue(Root.transform, "LoginView"));
            foreach (var owner in objects.Values.Concat(menuScreens).ToList())
            {
                foreach (var field in SceneBuilder.SerializedFields(owner.GetType()).Where(f => f.FieldType == typeof(UISegue) && f.Name.StartsWith("segueTo") && f.GetValue(owner) == null))
                {
                    var segue = SceneBuilder.Child(field.Name, owner.transform).AddComponent<UISegue>();
                    segue.targetView = View(field.Name.Substring("segueTo".Length));
                    field.SetValue(owner, segue);
                }
            }
            Segue(View("LoginView").transform, "MainView");
            Segue(View("LoginView").transform, "AdditionalProfileView");
            // The search screen sets the wall's filter and goes back to the wall.
            Segue(View("FindBrickView").transform, "MainView");
            // The reminders list opens the add view; the "added" popup leads back to the list.
            Segue(View("EventReminderView").transform, "AddReminderView");
            Segue(View("ReminderAddedPopupView").transform, "EventReminderView");

            var renderTexture = new RenderTexture(512, 512, 24);
            Set<Models.GiftAnimationsModel>("AnimationPrefabs", typeof(GiftAnimations).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(GiftAnimations)))
                .Select(t => SceneBuilder.Prefab(t, t.Name.Replace("Animation", "").ToLowerInvariant(), prefabs.transform, "Background_Mesh"))
                .ToList());
            Set<Models.GiftAnimationsModel>("renderTexture", renderTexture);
            Set<Models.ManageARModel>("appCanvas", app.gameObject);
            Set<Models.ManageARModel>("arWalls", walls.ToList());
            if (Find("ARPingDetailsView") is Component arDetails)
            {
                Set(Find("ARView"), "ARPingDetailsObject", arDetails.gameObject);
                // Active under the hidden wall: its Start subscribes to the details, then hides it.
                Set(arDetails, "ARViewObject", Find("ARView").gameObject);
            }

            if (Find("BusinessARPingDetailsView") is Component businessDetails) Set(businessDetails, "ARViewObject", walls[1]);

            foreach (var owner in objects.Values.Concat(menuScreens).ToList()) SceneBuilder.Fill(owner, Shared);

            // List cell prototypes carry the cell class their list's owner reads.
            foreach (var (view, lists, cell) in new[] {
                ("MyPingDetailsView", new[] { "ownedPingList", "giftedPingList", "receivedPingList" }, typeof(WOK.UI.UIPingCell)),
                ("NearbyBusinessesView", new[] { "businessList" }, typeof(WOK.UI.UIBusinessDetailsCell)),
                ("SendPingView", new[] { "contactsList" }, typeof(WOK.UI.UIContactDetailsCell)) })
                foreach (var list in lists)
                    SceneBuilder.Fill(((GameObject)Get((Component)Get(Find(view), list), "cellPrototype")).AddComponent(cell));
            // The pings lists sit in the scroll views their dropdown switches between, in its order.
            var myPings = Find("MyPingDetailsView");
            var pingViews = (List<ScrollRect>)Get(myPings, "pingsScrollViews");
            foreach (var extra in pingViews.Skip(3)) UnityEngine.Object.DestroyImmediate(extra.gameObject);
            pingViews.RemoveRange(3, pingViews.Count - 3);
            foreach (var (list, i) in new[] { "ownedPingList", "giftedPingList", "receivedPingList" }.Select((l, i) => (l, i)))
                ((Component)Get(myPings, list)).transform.SetParent(pingViews[i].transform, false);
            // The brick details grid's cell prefab, its visibility toggle wired to the cell.
            foreach (var grid in Root.GetComponentsInChildren<WOK.UI.UIBrickDetailsGrid>(true))
            {
                var cellPrefab = SceneBuilder.Prefab(typeof(WOK.UI.UIBrickDetailsCell), "Untagged", prefabs.transform);
                Field(typeof(UnityEngine.UI.Extensions.FancyGridView<WOK.Data.BrickData, WOK.Data.BrickDetailsContext>), "cellPrefab").SetValue(grid, cellPrefab);
            }
            // The profile's edit buttons make their field editable; its eye button shows the password field.
            var profile = Find("MyProfileView");
            foreach (var name in new[] { "fullName", "email", "phoneNumber" })
                ((Button)Get(profile, name + "EditButton")).onClick.AddPersistentListener((Component)Get((Component)Get(profile, name + "InputField"), "inputField"), "set_interactable", true);
            var eye = (Component)Get(profile, "PasswordVisibilityToggle");
            UnityEngine.Object.DestroyImmediate(((Component)Get(eye, "passwordInputField")).gameObject);
            Set(eye, "passwordInputField", Get((Component)Get(profile, "passwordInputField"), "inputField"));
            // The profile's code and delete popups lead back to the profile, a deleted account to the login;
            // the purchase screen (no class) back to the wall.
            Segue(View("UpdateProfileOtpView").transform, "MyProfileView");
            Segue(View("DeleteAccountView").transform, "MyProfileView");
            Segue(View("DeleteAccountView").transform, "LoginView");
            Segue(View("PurchaseView").transform, "MainView");
            // Each keyboard-aware view holds its own panel controller: the view's panel and its input fields.
            foreach (var view in new[] { Find("MyProfileView"), Find("AdditionalProfileView") })
            {
                var panel = SceneBuilder.Child("screenHeightController", view.transform).AddComponent<Controllers.ScreenHeightController>();
                Set(panel, "parent", view.gameObject.AddComponent<RectTransform>());
                Set(panel, "inputFields", view.GetComponentsInChildren<TMPro.TMP_InputField>(true).ToList());
                SceneBuilder.Fill(panel, Shared);
                Set(view, "screenHeightController", panel);
            }
            // The alert's "don't show again" toggle sits in a row of its own, which the alert hides.
            var dontShow = (Toggle)Get(Find("ModalView"), "dontShowToggle");
            dontShow.transform.SetParent(SceneBuilder.Child("dontShowRow", dontShow.transform.parent).transform, false);
            // The contact suggestions scroll inside their own view, which the send form hides; the
            // sent-ping popup's button ends the send session and goes back to the wall.
            var send = Find("SendPingView");
            // No picture is chosen until the player picks one, as the form's Reset leaves it.
            ((Component)Get(send, "pingImage")).gameObject.SetActive(false);
            ((Component)Get(send, "contactsList")).transform.SetParent(((GameObject)Get(send, "contactScrollView")).transform, false);
            var popup = View("GiftSendConfirmationPopupView").transform;
            var ok = SceneBuilder.Child("OK", popup).AddComponent<Button>();
            ok.onClick.AddPersistentListener(objects[typeof(WOK.Controllers.SendBrickController)], "EndSendPing");
            ok.onClick.AddPersistentListener(Segue(popup, "MainView"), "Perform");
            // The scan gateway leads on to the nearby businesses.
            Segue(View("ScanGatewayView").transform, "NearbyBusinessesView");

            if (Find("AnimationView") is Component animationView)
                ((UnityEngine.UI.RawImage)Get(animationView, "giftRawImage")).texture = renderTexture;
            foreach (var name in new[] { "ModalView", "OpenPingModalView", "AnimationTestView" })
                if (Find(name) is Component modal && Get(modal, "buttonPrototype") is UnityEngine.UI.Button prototype)
                    prototype.onClick.AddPersistentListener(modal, "ButtonTapped", prototype);

            // My pings' three counts open their lists.
            var myPingsView = Find("MyPingsView");
            foreach (var (name, index) in new[] { "ownPingsButton", "giftedPingsButton", "receivedPingsButton" }.Select((n, i) => (n, i)))
                ((Button)SceneBuilder.Make(typeof(Button), name, myPingsView.transform)).onClick.AddPersistentListener(myPingsView, "PingsButtonTapped", index);
            // The bottom bars' taps come through BottomMenuController's buttons; Home, which it does not relay, is each bar's own.
            foreach (var ui in Root.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Namespace == "WOK.UI" && !(c is WOK.UI.UIBottomMenu)).ToList())
                WireControls(ui);
            foreach (var bar in Root.GetComponentsInChildren<WOK.UI.UIBottomMenu>(true))
                ((Button)SceneBuilder.Make(typeof(Button), "homeButton", bar.transform)).onClick.AddPersistentListener(bar, "HomeButtonTapped");

            Root.SetActive(true);
            return Root;
        }

        /// <summary>Wires each button and toggle of a UI object to the handler it is named for (On
        /// Click, On Value Changed), as the scene does; a control the object holds no field for is
        /// a button of that name under it.</summary>
        static void WireControls(Component owner)
        {
            foreach (var method in owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.GetParameters().Length == 0))
            {
                var match = Handler.Match(method.Name);
                if (!Controls.TryGetValue(owner.GetType().Name + "." + method.Name, out var control) && !Controls.TryGetValue(method.Name, out control))
                    control = match.Success ? Regex.Replace(match.Groups["control"].Value, "^[A-Z]+(?=[A-Z][a-z])|^[A-Z]", m => m.Value.ToLowerInvariant()) : null;
                if (control == null) continue;
                var field = owner.GetType().GetField(control, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                var value = field?.GetValue(owner);
                if (value is GameObject go) value = go.GetComponent<Button>() ?? go.AddComponent<Button>();
                if (value is Toggle toggle) toggle.onValueChanged.AddPersistentListener(owner, method.Name);
                else ((Button)(value ?? SceneBuilder.Make(typeof(Button), control, owner.transform))).onClick.AddPersistentListener(owner, method.Name);
            }
        }

        /// <summary>The classes the scene holds an object of: APIModel, the bootstrap, the models and
        /// controllers, and the views (classes of WOK.UI named ...View or ...Controller).</summary>
        static IEnumerable<Type> SceneTypes() =>
            typeof(Constant).Assembly.GetTypes().Where(t =>
                t.IsSubclassOf(typeof(MonoBehaviour)) && !t.IsAbstract && !t.IsGenericType &&
                (t == typeof(APIModel) || t == typeof(AppBootstrap) || t.Namespace == "WOK.Models" || t.Namespace == "WOK.Controllers" ||
                 t.Namespace == "WOK.UI" && (t.Name.EndsWith("View") || t.Name.EndsWith("Controller"))));

        static UnityEngine.Object Shared(Type type) => objects.TryGetValue(type, out var c) ? c : null;

        public static Component Find(string typeName) => objects.Values.FirstOrDefault(c => c.GetType().Name == typeName);

        /// <summary>The view of that name; a plain UIView where the view has no class of its own.</summary>
        static UIView View(string name)
        {
            if (name == "ManageNotificationsView") name = "ManagePushNotificationsView"; // the menu's name for it
            if (Find(name) is UIView view) return view;
            var plain = app.Find(name);
            return plain != null ? plain.GetComponent<UIView>() : SceneBuilder.Child(name, app).AddComponent<UIView>();
        }

        static UISegue Segue(Transform owner, string target)
        {
            var segue = SceneBuilder.Child("segueTo" + target, owner).AddComponent<UISegue>();
            segue.targetView = View(target);
            return segue;
        }

        static FieldInfo Field(Type type, string name) =>
            type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        static object Get(Component owner, string field) => Field(owner.GetType(), field)?.GetValue(owner);
        static void Set(Component owner, string field, object value) => Field(owner.GetType(), field).SetValue(owner, value);
        static void Set<T>(string field, object value) where T : Component => Set(objects[typeof(T)], field, value);
    }
}
