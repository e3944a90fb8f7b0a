// Stand-in for the UI Extensions' Scroller: a scroll position in items (0 to count - 1), moved by
// jumps and mirrored on its scrollbar (0 to 1) both ways, so the scrollbar's onValueChanged
// reports 1 when the last item is reached.
using System;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(RectTransform))]
    public class Scroller : MonoBehaviour
    {
        [SerializeField] Scrollbar scrollbar;
        int totalCount;
        float position;
        bool mirroring;

        public Scrollbar Scrollbar
        {
            get => scrollbar;
            set { Unlink(); scrollbar = value; if (isActiveAndEnabled) Link(); }
        }

        public float Position => position;

        public void SetTotalCount(int count)
        {
            totalCount = Mathf.Max(count, 0);
            UpdatePosition(position);
        }

        public void JumpTo(float target) => UpdatePosition(target);

        void UpdatePosition(float value) => UpdatePosition(value, false);

        void UpdatePosition(float value, bool fromScrollbar)
        {
            value = Mathf.Clamp(value, 0f, Mathf.Max(totalCount - 1, 0));
            position = value;
            if (scrollbar != null && !fromScrollbar)
            {
                mirroring = true;
                try { scrollbar.value = position / Mathf.Max(totalCount - 1, 1); }
                finally { mirroring = false; }
            }
        }

        void OnScrollbarChanged(float value)
        {
            if (mirroring) return;
            UpdatePosition(value * Mathf.Max(totalCount - 1, 0), true);
        }

        void OnEnable() => Link();
        void OnDisable() => Unlink();

        void Link()
        {
            Unlink();
            if (scrollbar != null) scrollbar.onValueChanged.AddListener(OnScrollbarChanged);
        }

        void Unlink()
        {
            if (scrollbar != null) scrollbar.onValueChanged.RemoveListener(OnScrollbarChanged);
        }
    }

    /// <summary>A timed move of a position (ease out cubic), stepped on the frame loop until it
    /// arrives or its owner is destroyed. Returns the way to stop it.</summary>
    internal static class ScrollAnimation
    {
        public static Action Run(Object owner, float from, float to, float duration, Action<float> apply)
        {
            float elapsed = 0f;
            Action step = null;
            step = () =>
            {
                if (owner == null) { FrameLoop.OnUpdate -= step; return; }
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                if (t >= 1f) FrameLoop.OnUpdate -= step;
                apply(t >= 1f ? to : from + (to - from) * (1f - Mathf.Pow(1f - t, 3f)));
            };
            FrameLoop.OnUpdate += step;
            return () => FrameLoop.OnUpdate -= step;
        }
    }
}
