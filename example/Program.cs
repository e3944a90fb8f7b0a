/*
 * Drives the app from a console instead of a device. Main sets an optional deep link, builds the
 * scene, then runs frames on the main thread while a background thread feeds typed lines into a
 * queue. Run splits each line into words and dispatches it; Resolve finds objects by path, and Tap
 * reaches public methods, fields and properties by reflection, turning callback parameters into
 * logging delegates. After every command, Settle keeps running frames until FrameLoop reports no
 * pending work for 0.3 seconds, so a command's requests and callbacks finish before the next line
 * is read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.Example
{
    /// <summary>
    /// The start: plays Unity's part. Builds the scene, runs the frame loop and reads typed lines
    /// as the player's input. Usage: Example [--link deep-link-url]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed for any unknown first word, "help" included.
        /// </summary>
        const string Help = @"Commands:
  tap <object> <method> [args...]   call a public method of a named object (callbacks are logged;
                                    method#n: its n-th overload)
  tap <object> <member> [value]     read (or set) a public field or property, e.g. a scrollbar's value
  type <object> <text>              type text into a named input field
  pick <object> <entry>             pick a dropdown entry (its text or index)
  toggle <object> [on|off]          set or flip a toggle
  file <path>                       queue a file for the next picker
  push token <token> | push <key>=<value>...   the cloud service hands out a token or a data message
  wait [seconds]                    let the app run (default 1)
  show                              the visible views and their texts
  quit
Objects are named by path: MainView, ModalView/YES (a button by its label), MyProfileView/fullNameInputField,
MyPingDetailsView/ownedPingList/cellPrototype(Clone)#1 (the second of that name).";

        /// <summary>
        /// The single time source for frame deltas, settling and waits. It starts when the class is
        /// first used.
        /// </summary>
        static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Seconds on clock at the previous Frame call. It starts at 0, so the first delta gets
        /// clamped.
        /// </summary>
        static double lastFrame;

        public static void Main(string[] args)
        {
            // Only the first "--link" counts, and a trailing "--link" with no value after it is
            // ignored.
            int link = Array.IndexOf(args, "--link");
            // Set before the scene is built, so the link is already in place when the scene's code
            // starts.
            if (link >= 0 && link + 1 < args.Length) Application.absoluteURL = args[link + 1];
            Scene.Build();
            Console.WriteLine("WOK started. Type 'help' for the commands.");
            // Carries lines from the reader thread to the main thread. All frames and commands run
            // on the main thread.
            var input = new BlockingCollection<string>();
            // Console.ReadLine blocks, so it runs on its own background thread, which does not
            // keep the process alive.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) input.Add(line);
                // When input ends (ReadLine returns null, as when piped input runs out), a "quit"
                // is queued so the main loop returns.
                input.Add("quit");
            }) { IsBackground = true }.Start();

            // Lets start-up work finish before the first command is taken.
            Settle(10);
            while (true)
            {
                // Waits at most 15 ms for a line, so frames keep running at about that pace while
                // nobody types.
                if (input.TryTake(out var line, 15))
                {
                    Console.WriteLine("> " + line);
                    try
                    {
                        // Run returns false only for "quit", which ends Main.
                        if (!Run(line.Trim())) return;
                    }
                    catch (Exception e)
                    {
                        // Methods invoked by reflection throw TargetInvocationException, and the
                        // inner exception holds the useful message. A failed command is printed
                        // and the loop goes on.
                        Console.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e).Message);
                    }
                    // Settles after every command, whether it failed or not.
                    Settle(10);
                }
                Frame();
            }
        }

        /// <summary>One frame of the real time passed since the last.</summary>
        static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // The delta is clamped to between 0.001 and 0.1 s. After a 2 s blocking call, the
            // frame still advances only 0.1 s.
            FrameLoop.Frame((float)Math.Min(0.1, Math.Max(0.001, now - lastFrame)));
            lastFrame = now;
        }

        /// <summary>Runs frames until the app is quiet (no request under way for a moment).</summary>
        static void Settle(double maxSeconds)
        {
            // Returns after 0.3 s with no pending work, or when maxSeconds run out even if work is
            // still pending. quietSince starts at the call, so even an idle app runs about 0.3 s
            // of frames.
            double end = clock.Elapsed.TotalSeconds + maxSeconds, quietSince = clock.Elapsed.TotalSeconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                Thread.Sleep(15);
                Frame();
                // Any pending work restarts the quiet timer.
                if (FrameLoop.HasPendingWork) quietSince = clock.Elapsed.TotalSeconds;
                else if (clock.Elapsed.TotalSeconds - quietSince > 0.3) return;
            }
        }

        public static bool Run(string line)
        {
            // Splits on whitespace but keeps a double-quoted run as one word without its quotes.
            // For example, type X "hi there" gives [type, X, hi there].
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            if (words.Count == 0) return true;
            // Words from the third on, joined by single spaces. Repeated spaces in unquoted text
            // collapse to one. A missing second word makes words[1] throw, and Main prints the
            // error.
            string rest = words.Count > 2 ? string.Join(" ", words.Skip(2)) : "";
            switch (words[0])
            {
                case "tap": Tap(Resolve(words[1]), words[2], words.Skip(3).ToList()); break;
                case "type":
                    // Inactive children are searched too. The text is set between activating and
                    // deactivating the field, as when a user focuses it, types and leaves.
                    var field = Resolve(words[1]).GetComponentInChildren<TMP_InputField>(true);
                    field.ActivateInputField();
                    field.text = rest;
                    field.DeactivateInputField();
                    break;
                case "pick":
                    var dropdown = Resolve(words[1]).GetComponentInChildren<TMP_Dropdown>(true);
                    // An entry whose text matches, ignoring case, wins. Otherwise rest must be an
                    // index, or int.Parse throws. "pick X 2" picks an entry whose text is "2"
                    // before index 2.
                    int index = dropdown.options.FindIndex(o => string.Equals(o.text, rest, StringComparison.OrdinalIgnoreCase));
                    dropdown.value = index >= 0 ? index : int.Parse(rest);
                    break;
                case "toggle":
                    var toggle = Resolve(words[1]).GetComponentInChildren<Toggle>(true);
                    // With no argument the toggle flips. Any argument other than "on" turns it
                    // off.
                    toggle.isOn = rest == "" ? !toggle.isOn : rest == "on";
                    break;
                case "file": HostInput.QueueFile(words[1]); break;
                case "push":
                    // "push token t" raises a token. Otherwise each word after "push" is split at
                    // its first '=', and a word without '=' gets an empty value. A repeated key
                    // makes ToDictionary throw. Each message gets a fresh MessageId.
                    if (words[1] == "token") Firebase.Messaging.FirebaseMessaging.RaiseTokenReceived(words[2]);
                    else Firebase.Messaging.FirebaseMessaging.RaiseMessageReceived(new Firebase.Messaging.FirebaseMessage
                        { MessageId = Guid.NewGuid().ToString("N"), Data = words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "") });
                    break;
                case "wait":
                    // Unlike Settle, this runs frames for the whole time and ignores pending work.
                    double until = clock.Elapsed.TotalSeconds + (words.Count > 1 ? double.Parse(words[1]) : 1);
                    while (clock.Elapsed.TotalSeconds < until) { Thread.Sleep(15); Frame(); }
                    break;
                case "show": Show(); break;
                case "quit": return false;
                default: Console.WriteLine(Help); break;
            }
            return true;
        }

        /// <summary>An object by path: the first segment anywhere in the scene, the next ones
        /// among its descendants by name, or a button by its label.</summary>
        public static GameObject Resolve(string path)
        {
            // The first segment is searched from Scene.Root, and each later one within the object
            // the previous segment found.
            GameObject current = null;
            foreach (var part in path.Split('/'))
            {
                var within = current == null ? Scene.Root : current;
                var name = part.Split('#');
                // "name#n" skips n matches, counted from zero. A non-numeric n makes int.Parse
                // throw.
                int nth = name.Length > 1 ? int.Parse(name[1]) : 0;
                // Name matches, active or not, come first in breadth-first order. Only if none is
                // found are active buttons tried, whose first TMP_Text (inactive ones included)
                // equals the segment. If neither matches, it throws.
                current = Descendants(within).Where(g => g.name == name[0]).Skip(nth).FirstOrDefault()
                    ?? Descendants(within).Where(g => g.GetComponent<Button>() != null && g.activeInHierarchy &&
                        g.GetComponentInChildren<TMP_Text>(true)?.text == name[0]).Skip(nth).FirstOrDefault()
                    ?? throw new ArgumentException("No object " + path);
            }
            return current;
        }

        /// <summary>
        /// Breadth-first over every descendant, active or not, excluding root itself. Shallower
        /// objects come first, so "#n" counts in that order.
        /// </summary>
        static IEnumerable<GameObject> Descendants(GameObject root)
        {
            var queue = new Queue<Transform>(new[] { root.transform });
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t != root.transform) yield return t.gameObject;
                foreach (Transform child in t) queue.Enqueue(child);
            }
        }

        /// <summary>Calls a public method of a component of the object; its callback parameters
        /// become delegates that log what they are called with.</summary>
        static void Tap(GameObject target, string method, List<string> args)
        {
            // Components are taken in GetComponents order. "method#n" skips the first n public
            // overloads of that name on each component. The first remaining one whose argument
            // count fits is invoked, and the search ends there.
            foreach (var component in target.GetComponents<Component>())
                foreach (var m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method.Split('#')[0])
                    .Skip(method.Contains('#') ? int.Parse(method.Split('#')[1]) : 0))
                {
                    var ps = m.GetParameters();
                    var values = ps.Where(p => !typeof(Delegate).IsAssignableFrom(p.ParameterType)).ToList();
                    // An overload fits when the argument count lies between its required value
                    // parameters and all its value parameters. Delegate parameters never take an
                    // argument.
                    if (args.Count > values.Count || args.Count < values.Count(p => !p.HasDefaultValue)) continue;
                    int next = 0;
                    // Delegate parameters get logging delegates labelled "method.parameter". Value
                    // parameters take the arguments in order, and optional ones left over get
                    // their default.
                    var call = ps.Select(p => typeof(Delegate).IsAssignableFrom(p.ParameterType) ? Logger(p.ParameterType, method + "." + p.Name)
                        : next < args.Count ? Parse(args[next++], p.ParameterType) : p.DefaultValue).ToArray();
                    var result = m.Invoke(component, call);
                    // A void method prints only what its callbacks log.
                    if (m.ReturnType != typeof(void)) Console.WriteLine("= " + Describe(result));
                    return;
                }
            // No such method: a public field or property of that name (of a component or the object)
            // is set to the value given (as a drag sets a scrollbar), then read out.
            foreach (var owner in target.GetComponents<Component>().Cast<object>().Append(target))
                if (args.Count <= 1 && owner.GetType().GetMember(method).FirstOrDefault(m => m is FieldInfo || m is PropertyInfo) is MemberInfo member)
                {
                    // At most one value is accepted. The member is the first field or property
                    // with exactly that name.
                    var (field, property) = (member as FieldInfo, member as PropertyInfo);
                    // The value is parsed to the member's type. The read-out afterwards shows what
                    // the member holds once it is set.
                    if (args.Count == 1 && field != null) field.SetValue(owner, Parse(args[0], field.FieldType));
                    if (args.Count == 1 && property != null) property.SetValue(owner, Parse(args[0], property.PropertyType));
                    Console.WriteLine("= " + Describe(field != null ? field.GetValue(owner) : property.GetValue(owner)));
                    return;
                }
            // Reached when no overload fits and no matching member takes the given number of
            // values.
            throw new ArgumentException($"{target.name} has no method {method} taking {args.Count} value(s)");
        }

        /// <summary>
        /// Strings pass through unchanged. Enums parse by name ignoring case, or by number.
        /// Texture2D is downloaded from a URL. Any other type goes through Convert.ChangeType.
        /// </summary>
        static object Parse(string text, Type type) =>
            type == typeof(string) ? text : type.IsEnum ? Enum.Parse(type, text, true) : type == typeof(Texture2D) ? Picture(text) : Convert.ChangeType(text, type);

        /// <summary>A picture argument: the image at a URL, as a list of pictures shows it.</summary>
        static Texture2D Picture(string url)
        {
            // Starts as a 2x2 texture, and LoadImage resizes it to the downloaded image. The
            // download blocks the main thread until it is done.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(new System.Net.Http.HttpClient().GetByteArrayAsync(url).Result);
            return texture;
        }

        static Delegate Logger(Type delegateType, string label)
        {
            // Builds a delegate of the exact callback type from an expression tree. Each parameter
            // is boxed into an object array and passed with the label to Log. An Action<bool,
            // string> called with (true, "x") prints: -> m.p(True, "x").
            var ps = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var values = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
            // Log is private static, hence NonPublic.
            var log = typeof(Program).GetMethod(nameof(Log), BindingFlags.Static | BindingFlags.NonPublic);
            return Expression.Lambda(delegateType, Expression.Call(log, Expression.Constant(label), values), ps).Compile();
        }

        static void Log(string label, object[] values) =>
            Console.WriteLine($"-> {label}({string.Join(", ", values.Select(Describe))})");

        /// <summary>
        /// The order of cases matters. A string is matched before IEnumerable so it is not printed
        /// char by char, and lists recurse through Describe.
        /// </summary>
        static string Describe(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return "\"" + s + "\"";
                case System.Collections.IEnumerable list: return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
                case UnityEngine.Object o: return o.ToString();
            }
            var type = value.GetType();
            // Primitives, enums and UnityEngine values use ToString. Anything else prints as its
            // type name plus JSON, with reference loops skipped and serializer errors swallowed so
            // partial output still prints.
            if (type.IsPrimitive || type.IsEnum || type.Namespace == "UnityEngine") return value.ToString();
            return type.Name + " " + Newtonsoft.Json.JsonConvert.SerializeObject(value,
                new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore, Error = (s, e) => e.ErrorContext.Handled = true });
        }

        /// <summary>The visible views and the texts shown on them.</summary>
        static void Show()
        {
            // Only active views whose IsVisible is true are listed, and inactive texts are
            // skipped.
            foreach (var view in Scene.Root.GetComponentsInChildren<UIView>().Where(v => v.IsVisible))
            {
                Console.WriteLine("[" + view.name + "]");
                // A text counts only when its nearest view is this one, so nested views list their
                // own texts. Texts under a Button show as "button", others as parent/name. Input
                // fields show their text in brackets, named by their parent.
                var lines = view.GetComponentsInChildren<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<UIView>() == view)
                    .Select(t => $"  {(t.GetComponentInParent<Button>() != null ? "button" : t.transform.parent.name + "/" + t.name)}: {t.text}")
                    .Concat(view.GetComponentsInChildren<TMP_InputField>().Where(f => f.GetComponentInParent<UIView>() == view)
                    .Select(f => $"  {f.transform.parent.name}: [{f.text}]"));
                // Identical lines print once with a count. Three equal cells give one line ending
                // "(x3)".
                foreach (var group in lines.GroupBy(l => l))
                    Console.WriteLine(group.Key + (group.Count() > 1 ? $" (x{group.Count()})" : ""));
            }
        }
    }
}
