// Stand-in for DOTween's core (DG.Tweening): tweens, sequences, eases, loops, run on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Holds only seven of DOTween's eases; any other DOTween ease name does not exist in this
    /// stub.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutQuad, OutCubic, InOutSine, OutBack, OutBounce }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// This stub's RotateMode lacks DOTween's WorldAxisAdd value.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        public static Sequence Sequence() => new DG.Tweening.Sequence();

        public static int TotalPlayingTweens() => s_Tweens.FindAll(t => t.m_Active && t.m_Owner == null).Count;

        internal static void Add(Tween t)
        {
            if (!s_Hooked) { s_Hooked = true; FrameLoop.OnUpdate += Update; }
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t) => s_Tweens.Remove(t);

        static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.m_Active || t.m_Owner != null) continue;
                // A tween whose target was destroyed is dropped.
                if (!(t.m_Target is null) && t.m_Target == null) { t.Stop(); continue; }
                t.m_Elapsed += Time.deltaTime;
                FrameLoop.Guard(() => t.Goto(t.m_Elapsed, true));
                if (t.m_Completed) t.Stop();
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.OutBack: t -= 1; return 1 + (s + 1) * t * t * t + s * t * t;
                default:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            }
        }
    }

    /// <summary>Plays on its own from the next frame unless added to a Sequence, which then drives it.</summary>
    public abstract class Tween
    {
        internal const float Eps = 1e-4f;
        internal UnityEngine.Object m_Target;
        internal float m_Duration, m_Delay, m_Elapsed;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease;
        internal TweenCallback m_OnComplete;
        internal bool m_Active = true, m_Started, m_Completed;
        internal Sequence m_Owner;

        internal Tween() { DOTween.Add(this); }

        /// <summary>Delay plus all loops; infinite for endless loops.</summary>
        internal float Full => m_Delay + (m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops);

        /// <summary>Moves to the given time since the tween began (its delay included).</summary>
        internal void Goto(float time, bool callbacks)
        {
            if (!m_Active || time < m_Delay) return;
            if (!m_Started) { m_Started = true; Startup(); }
            float local = time - m_Delay;
            bool end = m_Duration <= 0 || (m_Loops >= 0 && local >= m_Duration * m_Loops - Eps);
            int loop = end ? Math.Max(m_Loops, 1) - 1 : (int)(local / m_Duration);
            float pos = end ? m_Duration : local - loop * m_Duration;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) pos = m_Duration - pos;
            float e = m_Duration > 0 ? DOTween.Evaluate(m_Ease, pos / m_Duration) : 1;
            Apply(m_LoopType == LoopType.Incremental ? loop + e : e, callbacks);
            if (end && m_Active && !m_Completed)
            {
                m_Completed = true;
                if (m_OnComplete != null) FrameLoop.Guard(() => m_OnComplete());
            }
        }

        internal virtual void Startup() { }

        /// <summary>Sets the values at progress k (eased; past 1 for incremental loops).</summary>
        internal abstract void Apply(float k, bool callbacks);

        internal virtual void Stop()
        {
            m_Active = false;
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> m_Setup;
        Action<float> m_Set;

        /// <summary>setup reads the start value when the tween starts and returns the setter for progress k.</summary>
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup)
        {
            m_Target = target;
            m_Duration = duration;
            m_Ease = Ease.OutQuad;
            m_Setup = setup;
        }

        internal override void Startup() => m_Set = m_Setup();

        internal override void Apply(float k, bool callbacks)
        {
            if (m_Target != null) m_Set(k);
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastAt;

        internal Sequence() { m_Ease = Ease.Linear; }

        public Sequence Append(Tween t) => Add(m_Duration, t);

        /// <summary>Runs alongside the last tween, callback or interval added.</summary>
        public Sequence Join(Tween t) => Add(m_LastAt, t);

        public Sequence AppendInterval(float interval)
        {
            if (CanAdd()) { m_LastAt = m_Duration; m_Duration += interval; }
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (CanAdd()) { m_LastAt = m_Duration; m_Items.Add(new Item { at = m_Duration, callback = callback }); }
            return this;
        }

        Sequence Add(float at, Tween t)
        {
            if (!CanAdd() || t == null || !t.m_Active || t.m_Owner != null) return this;
            DOTween.Remove(t);
            t.m_Owner = this;
            m_Items.Add(new Item { at = at, tween = t });
            m_LastAt = at;
            m_Duration = Math.Max(m_Duration, at + t.Full);
            return this;
        }

        bool CanAdd()
        {
            if (m_Active && !m_Started) return true;
            Debug.LogWarning("Sequence: elements can only be added before it starts playing");
            return false;
        }

        internal override void Apply(float k, bool callbacks)
        {
            float cur = k * m_Duration;
            foreach (var it in m_Items)
            {
                if (!m_Active) return;
                if (it.at > cur + Eps) continue;
                if (it.tween == null)
                {
                    if (it.fired) continue;
                    it.fired = true;
                    if (callbacks && it.callback != null) FrameLoop.Guard(() => it.callback());
                }
                else if (!it.tween.m_Completed || cur - it.at < it.tween.Full)
                    it.tween.Goto(Math.Max(0, cur - it.at), callbacks);
            }
        }

        internal override void Stop()
        {
            base.Stop();
            foreach (var it in m_Items) it.tween?.Stop();
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete, it first jumps to its end (OnComplete fires, a
        /// sequence's own callbacks don't).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.m_Active) return;
            if (complete && t.m_Loops >= 0) t.Goto(t.Full, false);
            t.Stop();
        }

        public static bool IsActive(this Tween t) => t != null && t.m_Active;

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }

        /// <summary>loops -1: endless.</summary>
        public static Tweener SetLoops(this Tweener t, int loops, LoopType loopType = LoopType.Restart)
        {
            t.m_Loops = loops == 0 ? 1 : loops;
            t.m_LoopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }
    }
}
