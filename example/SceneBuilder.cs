using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace WOK.Example
{
    /// <summary>
    /// Plays the part of Unity's scene loading: makes objects and sets their serialized fields as
    /// a scene would, before any lifecycle call. Shared objects (models, controllers, views) come
    /// from the scene; anything else a field needs is made fresh as a child; art is a blank
    /// placeholder.
    /// </summary>
    public static class SceneBuilder
    {
        const int ListLength = 8;
        static Sprite placeholder;

        /// <summary>Unity serializes public fields and [SerializeField] private ones.</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
        }

        /// <summary>Sets every empty serialized field of a component; shared(type) answers the scene's
        /// object of a type, or null when a fresh one is to be made.</summary>
        public static void Fill(Component owner, Func<Type, UnityEngine.Object> shared = null)
        {
            foreach (var field in SerializedFields(owner.GetType()))
            {
                object value = field.GetValue(owner);
                bool empty = value == null || value is UnityEngine.Object o && o == null || value is IList l && l.Count == 0;
                if (!empty) continue;
                object made = Make(field.FieldType, field.Name, owner.transform, shared);
                if (made != null) field.SetValue(owner, made);
            }
        }

        public static object Make(Type type, string name, Transform parent, Func<Type, UnityEngine.Object> shared = null)
        {
            var fromScene = shared?.Invoke(type);
            if (fromScene != null) return fromScene;
            if (type == typeof(GameObject)) return Child(name, parent);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var go = Child(name, parent);
                return type == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform;
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var c = Child(name, parent).AddComponent(type);
                if (c is MonoBehaviour && type.Assembly == typeof(Constant).Assembly) Fill(c, shared);
                else CompleteWidget(c, name);
                return c;
            }
            if (type == typeof(Sprite)) return Placeholder();
            if (type == typeof(Texture2D)) return Placeholder().texture;
            if (type == typeof(RenderTexture)) return new RenderTexture(512, 512, 24);
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) &&
                typeof(UnityEngine.Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < ListLength; i++) list.Add(Make(type.GetGenericArguments()[0], name + i, parent, null));
                return list;
            }
            return null;
        }

        /// <summary>The parts a UI widget has in a scene: a button's label, a dropdown's caption,
        /// a scroll view's content and scrollbars.</summary>
        static void CompleteWidget(Component widget, string name)
        {
            if (widget is UnityEngine.UI.Button)
                Child("Text", widget.transform).AddComponent<TMPro.TextMeshProUGUI>().text = name;
            foreach (var p in widget.GetType().GetProperties())
                if (p.CanWrite && p.GetValue(widget) == null &&
                    (p.PropertyType == typeof(UnityEngine.UI.Scrollbar) || p.PropertyType == typeof(TMPro.TMP_Text) || p.PropertyType == typeof(RectTransform)))
                    p.SetValue(widget, Make(p.PropertyType, p.Name, widget.transform, null));
        }

        public static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Missing art: a blank white square.</summary>
        public static Sprite Placeholder()
        {
            if (placeholder != null) return placeholder;
            var texture = new Texture2D(4, 4) { name = "placeholder" };
            texture.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
            return placeholder = Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero);
        }

        /// <summary>A prefab asset: an object under an inactive holder (so no lifecycle runs on it),
        /// with its fields set and the named children its code looks up.</summary>
        public static GameObject Prefab(Type type, string tag, Transform holder, params string[] children)
        {
            var go = Child(type.Name, holder);
            go.tag = tag;
            foreach (var child in children) Child(child, go.transform);
            Fill(go.AddComponent(type));
            return go;
        }
    }
}
