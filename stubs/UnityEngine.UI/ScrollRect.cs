// Stand-in for Unity UI's ScrollRect: the normalized scroll position as plain state, kept in step
// with its vertical scrollbar both ways while enabled; onValueChanged fires when the position
// changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        Vector2 m_Position = new Vector2(0f, 1f);

        /// <summary>
        /// Setting content moves nothing and never changes normalizedPosition here. In Unity the
        /// position follows where the content sits in its viewport.
        /// </summary>
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { Unlink(); m_VerticalScrollbar = value; if (isActiveAndEnabled) Link(); }
        }

        /// <summary>(0, 1) is the top left.</summary>
        public Vector2 normalizedPosition
        {
            get => m_Position;
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float verticalNormalizedPosition { get => m_Position.y; set => SetNormalizedPosition(value, 1); }

        void SetVertical(float value) => SetNormalizedPosition(value, 1);

        void SetNormalizedPosition(float value, int axis)
        {
            value = Mathf.Clamp01(value);
            if ((axis == 0 ? m_Position.x : m_Position.y) == value) return;
            if (axis == 0) m_Position.x = value; else m_Position.y = value;
            if (axis == 1 && m_VerticalScrollbar != null) m_VerticalScrollbar.value = value;
            onValueChanged.Invoke(m_Position);
        }

        void OnEnable() => Link();
        void OnDisable() => Unlink();

        void Link()
        {
            Unlink();
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.SetValueWithoutNotify(m_Position.y);
                m_VerticalScrollbar.onValueChanged.AddListener(SetVertical);
            }
        }

        void Unlink()
        {
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVertical);
        }
    }
}
