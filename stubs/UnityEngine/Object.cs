// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour):
// names, activation, components, messages, Instantiate (clone with references remapped) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string m_Name;
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed, bNull = b is null || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);

        /// <summary>Destroyed at the end of the frame (or after t seconds), as in Unity.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null) return;
            FrameLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go: go.DestroyGameObject(); break;
                // Destroying a Transform here destroys its whole GameObject; Unity refuses to
                // destroy a Transform component and logs an error instead.
                case Transform tr: DestroyNow(tr.gameObject); break;
                case Component c: c.gameObject.RemoveComponent(c); break;
                default: obj.m_Destroyed = true; break;
            }
        }

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object =>
            FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.m_Components)
                    if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        bool m_ActiveSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = components.Any(typeof(RectTransform).IsAssignableFrom) ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            s_All.Add(this);
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (m_Transform.parent is null || m_Transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (before != activeInHierarchy) Lifecycle.HierarchyActivationChanged(this, !before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) UpgradeToRectTransform();
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) Lifecycle.Added(mb);
            return c;
        }

        void UpgradeToRectTransform()
        {
            var old = m_Transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyFrom(old);
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb) Lifecycle.Destroying(mb, activeInHierarchy);
            m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        internal void DestroyGameObject()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Lifecycle.HierarchyActivationChanged(this, false);
            DestroyTree();
            m_Transform.SetParent(null, false);
        }

        void DestroyTree()
        {
            foreach (var child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) Lifecycle.Destroying(mb, false);
                c.m_Destroyed = true;
            }
            m_Destroyed = true;
            s_All.Remove(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_Components.OfType<T>());
            foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var go in Descendants(this).ToArray()) received |= Messages.Send(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"BroadcastMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        internal static IEnumerable<GameObject> Descendants(GameObject go)
        {
            yield return go;
            foreach (var child in go.m_Transform.m_Children.ToArray())
                foreach (var d in Descendants(child.gameObject)) yield return d;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Lifecycle.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    static class Messages
    {
        internal static bool Send(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                var m = Lifecycle.FindMethod(mb.GetType(), methodName, value == null ? -1 : 1);
                if (m == null) continue;
                received = true;
                Lifecycle.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            return received;
        }
    }

    /// <summary>Instantiate: clones a GameObject tree (or a component's tree) and remaps references
    /// inside it to the clones, as Unity does with serialized fields.</summary>
    static class Cloner
    {
        static readonly HashSet<string> EngineFields = new HashSet<string>
        { "m_GameObject", "m_Destroyed", "m_Enabled", "m_State" };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = (original as GameObject) ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)CloneMemberwise(original);
                if (original.name != null) copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var root = CreateTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            root.transform.CopyFrom(source.transform);
            root.transform.SetParent(parent, worldPositionStays);
            if (root.activeInHierarchy) Lifecycle.HierarchyActivationChanged(root, true);
            return map[original];
        }

        static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
        {
            var types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var copy = new GameObject(source.name, types);
            copy.tag = source.tag;
            copy.layer = source.layer;
            typeof(GameObject).GetField("m_ActiveSelf", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyFrom(source.transform);
            foreach (var c in source.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = copy;
                copy.m_Components.Add(nc);
                if (nc is MonoBehaviour mb) Lifecycle.Register(mb);
                map[c] = nc;
            }
            foreach (var child in source.transform.m_Children)
            {
                var cc = CreateTree(child.gameObject, map);
                cc.transform.SetParent(copy.transform, false);
                cc.transform.CopyFrom(child);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (var t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (EngineFields.Contains(f.Name)) continue;
                    if (t == typeof(MonoBehaviour) || t == typeof(Behaviour)) continue;
                    if (f.GetValue(from) is Events.UnityEventBase e && f.GetValue(to) is Events.UnityEventBase fresh)
                    {
                        foreach (var (target, method, argument) in e.m_Persistent)
                            fresh.AddPersistentListener((Object)CopyValue(target, null, map), method, CopyValue(argument, null, map));
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || IsRuntimeOnly(f.FieldType)) continue;
                    // Every instance field is copied, private and non-serialized ones too, while
                    // Unity's Instantiate copies only serialized fields (public or marked
                    // SerializeField) and leaves the others at the values the constructor gives.
                    f.SetValue(to, CopyValue(f.GetValue(from), f.GetValue(to), map));
                }
        }

        static bool IsRuntimeOnly(Type t) =>
            typeof(Events.UnityEventBase).IsAssignableFrom(t) || typeof(Coroutine).IsAssignableFrom(t) || t.Namespace == "DG.Tweening";

        static object CopyValue(object value, object fresh, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), null, map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) nl.Add(CopyValue(item, null, map));
                    return nl;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            // For generic types other than List, such as a Dictionary, the clone keeps the value
            // its own field initializer created, so the original's contents are not carried over.
            if (type.IsGenericType) return fresh;
            // A plain class instance that is neither an Object, array nor List is shared between
            // the original and the clone; Unity deep-copies fields of serializable classes, so the
            // clone gets its own instance there.
            return value;
        }

        static object CloneMemberwise(object o) =>
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
    }
}
