// The frame loop of the Unity stand-in: Unity's player runs it; here the host (the example, a
// test) drives it. Start, Update, coroutines, Invoke, tweens, web request completions and
// Destroy all run on the thread that calls Frame, as in Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly ConcurrentQueue<Action> s_MainThread = new ConcurrentQueue<Action>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> s_Destroy = new List<(Object, float)>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static int s_Pending;

        /// <summary>Per-frame hooks of other stand-ins (the tween engine), run after Update.</summary>
        internal static event Action OnUpdate;

        class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            while (s_MainThread.TryDequeue(out var action)) Guard(action);

            var starting = s_StartQueue.ToArray();
            s_StartQueue.Clear();
            foreach (var mb in starting)
            {
                if (mb.m_Destroyed || !mb.m_State.enabledCalled) { mb.m_State.startQueued = false; continue; }
                Lifecycle.Start(mb);
            }

            Lifecycle.Update("Update");
            foreach (var mb in Lifecycle.s_Behaviours.ToArray())
                foreach (var co in mb.m_State.coroutines.ToArray()) co.Resume();
            RunInvokes();
            Guard(() => OnUpdate?.Invoke());
            Lifecycle.Update("LateUpdate");
            RunDestroys();
        }

        /// <summary>Runs frames until done() holds or maxSeconds of game time pass; returns done().
        /// While web requests are under way it lets them finish between frames.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float deltaTime = 1f / 60f)
        {
            float end = Time.time + maxSeconds;
            while (!done())
            {
                if (Time.time >= end) return false;
                if (Volatile.Read(ref s_Pending) > 0 && s_MainThread.IsEmpty) Thread.Sleep(1);
                Frame(deltaTime);
            }
            return true;
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.time + seconds;
            RunUntil(() => Time.time >= end - 1e-4f, seconds + 1, deltaTime);
        }

        /// <summary>Work handed over from another thread, run at the start of the next frame.</summary>
        public static void Post(Action action) => s_MainThread.Enqueue(action);

        /// <summary>Background work (a web request) under way; RunUntil waits for it.</summary>
        internal static void BeginPending() => Interlocked.Increment(ref s_Pending);
        internal static void EndPending(Action onMainThread)
        {
            s_MainThread.Enqueue(() => { Interlocked.Decrement(ref s_Pending); onMainThread(); });
        }

        public static bool HasPendingWork => Volatile.Read(ref s_Pending) > 0 || !s_MainThread.IsEmpty;

        /// <summary>Where Application.persistentDataPath points; PlayerPrefs are kept there.</summary>
        public static string PersistentDataPath
        {
            get => Application.s_PersistentDataPath;
            set { Application.s_PersistentDataPath = value; PlayerPrefs.Reload(); }
        }

        internal static void QueueStart(MonoBehaviour mb) => s_StartQueue.Add(mb);

        internal static void ScheduleDestroy(Object obj, float t) => s_Destroy.Add((obj, Time.time + t));

        static void RunDestroys()
        {
            var due = s_Destroy.Where(d => d.at <= Time.time + 1e-4f).ToList();
            foreach (var d in due) { s_Destroy.Remove(d); Guard(() => Object.DestroyNow(d.obj)); }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
            s_Invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            s_Invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.Where(e => e.at <= Time.time + 1e-4f).ToArray())
            {
                if (e.repeat > 0) e.at += e.repeat; else s_Invokes.Remove(e);
                if (e.target.m_Destroyed) { s_Invokes.Remove(e); continue; }
                var m = Lifecycle.FindMethod(e.target.GetType(), e.method, 0);
                if (m == null) Debug.LogError($"Trying to Invoke method: {e.target.GetType().Name}.{e.method} couldn't be called.");
                else Lifecycle.Call(e.target, m);
            }
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Game time moves only by the delta handed to Frame, never by wall-clock time. In Unity it
        /// moves with the real time between frames.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// This AsyncOperation has no completed event and no progress, unlike Unity's. Only isDone
        /// signals the end.
        /// </summary>
        public bool isDone { get; internal set; }
        internal void Complete() { isDone = true; }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Waiting;
        float m_WaitUntil;
        int m_Frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            m_Owner.m_State.coroutines.Remove(this);
        }

        bool Ready()
        {
            switch (m_Waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time + 1e-4f >= m_WaitUntil;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.done;
                case IEnumerator e: return !e.MoveNext();
                default: return true;
            }
        }

        internal void Resume()
        {
            if (done || m_Frame == Time.frameCount || !Ready()) return;
            m_Waiting = null;
            Step();
        }

        internal void Step()
        {
            m_Frame = Time.frameCount;
            while (!done)
            {
                var top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
                m_Waiting = y;
                if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
                if (y is CustomYieldInstruction c && !c.keepWaiting) { m_Waiting = null; }
                return;
            }
        }
    }
}
