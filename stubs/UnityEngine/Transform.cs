// Stand-in for Unity's Transform and RectTransform: the object hierarchy and local/world poses.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; SetLossyScale(scale); }
            if (wasActive != gameObject.activeInHierarchy)
                Lifecycle.HierarchyActivationChanged(gameObject, !wasActive);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in current.m_Children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.rotation * Vector3.Scale(m_Parent.lossyScale, localPosition) + m_Parent.position;
            set
            {
                if (m_Parent == null) { localPosition = value; return; }
                var v = Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
                var s = m_Parent.lossyScale;
                localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        void SetLossyScale(Vector3 s)
        {
            var ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
            localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            if (ReferenceEquals(other.gameObject, gameObject))
            {
                m_Parent = other.m_Parent;
                m_Children.AddRange(other.m_Children);
                if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(other)] = this;
                foreach (var c in m_Children) c.m_Parent = this;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>
        /// This stub reads and writes localPosition directly, unlike Unity, where anchoredPosition
        /// is measured from the anchor reference point and differs from localPosition whenever that
        /// point is away from the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>The size: sizeDelta plus the parent's size where the anchors are apart.</summary>
        public Rect rect
        {
            get
            {
                var parentSize = parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        /// <summary>
        /// Corners here are the world position plus the rect's offsets, unlike Unity, which maps
        /// them through the full local-to-world matrix, so this stub ignores rotation and scale.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = position + new Vector3(r.xMin, r.yMin);
            corners[1] = position + new Vector3(r.xMin, r.yMax);
            corners[2] = position + new Vector3(r.xMax, r.yMax);
            corners[3] = position + new Vector3(r.xMax, r.yMin);
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform rt)
            {
                anchorMin = rt.anchorMin; anchorMax = rt.anchorMax; pivot = rt.pivot; sizeDelta = rt.sizeDelta;
            }
        }
    }
}
