// Stand-in for Unity's MonoBehaviour: the lifecycle messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, private ones too), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal LifecycleState m_State = new LifecycleState();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_State.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines()
        {
            foreach (var co in m_State.coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time) => FrameLoop.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => FrameLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => FrameLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => FrameLoop.CancelInvoke(this, methodName);
    }

    internal class LifecycleState
    {
        public bool registered, awoken, enabledCalled, started, startQueued;
        public readonly List<Coroutine> coroutines = new List<Coroutine>();
    }

    /// <summary>Calls the lifecycle messages the way Unity calls them.</summary>
    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived method of that name, any visibility; parameters: -1 any of 0 or 1.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (s_Methods.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethod &&
                        (parameters < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == parameters));
            return s_Methods[key] = found;
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            try
            {
                var result = m.Invoke(mb, args);
                // Any message method that returns IEnumerator is run as a coroutine here, Update
                // and LateUpdate included, whereas Unity reports an error when Update is written
                // as a coroutine.
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static void Message(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m != null) Call(mb, m);
        }

        internal static void Register(MonoBehaviour mb)
        {
            if (mb.m_State.registered) return;
            mb.m_State.registered = true;
            s_Behaviours.Add(mb);
        }

        internal static void Added(MonoBehaviour mb)
        {
            Register(mb);
            if (mb.gameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            var s = mb.m_State;
            if (!s.awoken)
            {
                s.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && !s.enabledCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                s.enabledCalled = true;
                Message(mb, "OnEnable");
                if (!s.started && !s.startQueued) { s.startQueued = true; FrameLoop.QueueStart(mb); }
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_State.enabledCalled) return;
            mb.m_State.enabledCalled = false;
            Message(mb, "OnDisable");
            // Deactivate also runs when only enabled is set to false, so in this stub disabling a
            // behaviour stops its coroutines; Unity stops them when the GameObject is deactivated
            // or the behaviour destroyed, but not when the behaviour is merely disabled.
            mb.StopAllCoroutines();
        }

        internal static void HierarchyActivationChanged(GameObject root, bool active)
        {
            foreach (var go in GameObject.Descendants(root).ToArray())
            {
                if (go.m_Destroyed || go.activeInHierarchy != active) continue;
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.m_Destroyed) continue;
                    if (active) { if (go.activeInHierarchy) Activate(mb); }
                    else Deactivate(mb);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (!mb.m_State.registered || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
            if (enabled) Activate(mb); else Deactivate(mb);
        }

        internal static void Destroying(MonoBehaviour mb, bool wasActive)
        {
            if (mb.m_Destroyed) return;
            Deactivate(mb);
            if (mb.m_State.awoken) Message(mb, "OnDestroy");
            FrameLoop.CancelInvoke(mb, null);
            s_Behaviours.Remove(mb);
        }

        internal static void Start(MonoBehaviour mb)
        {
            mb.m_State.startQueued = false;
            if (mb.m_State.started || mb.m_Destroyed) return;
            mb.m_State.started = true;
            Message(mb, "Start");
        }

        internal static void Update(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_State.started || !mb.m_State.enabledCalled) continue;
                var m = FindMethod(mb.GetType(), message, 0);
                if (m != null) Call(mb, m);
            }
        }
    }
}
