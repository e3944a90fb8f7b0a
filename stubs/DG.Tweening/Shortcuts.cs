// Stand-in for DOTween's shortcut extensions (DG.Tweening): DO... tweens on Transform, RectTransform, SpriteRenderer.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener To(UnityEngine.Object target, float duration, Func<float> get, float end, Action<float> set) =>
            new Tweener(target, duration, () => { float from = get(); return k => set(from + (end - from) * k); });

        internal static Tweener To(UnityEngine.Object target, float duration, Func<Vector3> get, Vector3 end, Action<Vector3> set) =>
            new Tweener(target, duration, () => { var from = get(); return k => set(Vector3.LerpUnclamped(from, end, k)); });

        /// <summary>
        /// Unlike DOTween, these move and anchor shortcuts take no snapping argument, so values are
        /// never rounded to whole numbers.
        /// </summary>
        public static Tweener DOMoveZ(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.position.z, endValue, v => { var p = target.position; p.z = v; target.position = p; });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localPosition, endValue, v => target.localPosition = v);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.localPosition.x, endValue, v => { var p = target.localPosition; p.x = v; target.localPosition = p; });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.localPosition.y, endValue, v => { var p = target.localPosition; p.y = v; target.localPosition = p; });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localScale, endValue, v => target.localScale = v);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, Vector3.one * endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, endValue, duration, mode, false);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, endValue, duration, mode, true);

        /// <summary>Fast: shortest way per axis; FastBeyond360: straight from the start angles to
        /// the end ones; LocalAxisAdd: endValue added around the object's own axes.</summary>
        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local) =>
            new Tweener(target, duration, () =>
            {
                var start = local ? target.localRotation : target.rotation;
                Vector3 from = start.eulerAngles, change = endValue;
                if (mode != RotateMode.LocalAxisAdd) change = endValue - from;
                if (mode == RotateMode.Fast) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
                return k =>
                {
                    var q = mode == RotateMode.LocalAxisAdd ? start * Quaternion.Euler(change * k) : Quaternion.Euler(from + change * k);
                    if (local) target.localRotation = q; else target.rotation = q;
                };
            });

        static float Shortest(float a)
        {
            a %= 360;
            return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, duration, () => target.anchoredPosition, endValue, v => target.anchoredPosition = v);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            To(target, duration, () => target.anchoredPosition.y, endValue, v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            To(target, duration, () => target.color.a, endValue, a => { var c = target.color; c.a = a; target.color = c; });
    }
}
