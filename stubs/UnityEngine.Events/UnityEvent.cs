// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners and the
// persistent listeners a scene wires (kept, and re-pointed inside the clone, by Instantiate).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method, object argument)> m_Persistent = new List<(Object, string, object)>();

        /// <summary>A listener as a scene wires it: a method of a target object, with an optional
        /// fixed argument (an object of the scene, a string, a number).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            m_Persistent.Add((target, methodName, argument));

        protected void InvokePersistent(object dynamicArgument, bool hasDynamic)
        {
            foreach (var (target, method, argument) in m_Persistent.ToArray())
            {
                if (!target) continue;
                var args = argument != null ? new[] { argument } : hasDynamic ? new[] { dynamicArgument } : new object[0];
                var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null,
                    argument != null ? new[] { argument.GetType() } : hasDynamic && dynamicArgument != null ? new[] { dynamicArgument.GetType() } : Type.EmptyTypes, null)
                    ?? target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (m == null) { Debug.LogError($"{target.GetType().Name} has no method {method}"); continue; }
                m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (var l in m_Listeners.ToArray()) l();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (var l in m_Listeners.ToArray()) l(arg0);
        }
    }
}
