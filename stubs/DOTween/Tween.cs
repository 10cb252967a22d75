// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence, DOTween, Ease, RotateMode, TweenCallback, settings (tweens run on game time)
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InOutQuad, OutExpo, InOutExpo, OutBack, InOutBack, OutBounce }

    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float dur, delay, elapsed, pos;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool playing = true, started, complete, killed, autoKill = true, locked;
        internal TweenCallback onComplete, onUpdate;

        internal bool Gone { get { return killed || (object)target != null && target == null; } }

        internal virtual void Startup() { }

        internal abstract void Apply(float t);

        internal void Run(float dt)
        {
            if (elapsed < delay)
            {
                elapsed += dt;
                if (elapsed < delay) return;
                dt = elapsed - delay;
            }
            Goto(pos + dt);
        }

        internal void Goto(float p)
        {
            if (Gone) { killed = true; return; }
            if (!started) { started = locked = true; Startup(); }
            float full = dur <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : dur * loops;
            pos = Math.Min(p, full);
            bool end = pos >= full;
            int n = end ? Math.Max(loops, 1) - 1 : (int)(pos / dur);
            float t = end ? dur : pos - n * dur;
            Apply(t);
            Call(onUpdate);
            if (end)
            {
                complete = true;
                Call(onComplete);
                if (autoKill) killed = true;
            }
        }

        internal static void Call(TweenCallback c)
        {
            if (c == null) return;
            try { c(); }
            catch (Exception e) { Debug.LogError("DOTween callback: " + e); }
        }

        public void Restart(bool includeDelay = true)
        {
            if (killed) return;
            if (started && this is Tweener) Apply(0);
            pos = 0;
            complete = false;
            playing = true;
            elapsed = 0;
        }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        Action<float> set;

        internal override void Startup() { set = setup(); }

        internal override void Apply(float t) { set(dur > 0 ? Eval(ease, t / dur) : 1); }

        static float Eval(Ease e, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < .5f ? 2 * t * t : -2 * t * t + 4 * t - 1;
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.InOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < .5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, 10 - 20 * t)) / 2;
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    t *= 2;
                    if (t < 1) return t * t * ((s2 + 1) * t - s2) / 2;
                    t -= 2;
                    return (t * t * ((s2 + 1) * t + s2) + 2) / 2;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + .75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + .9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + .984375f;
                default: return -t * (t - 2);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween t; public TweenCallback cb; public bool fired; }

        List<Item> items = new List<Item>();
        float last;

        internal override void Startup() { items = items.OrderBy(i => i.at).ToList(); }

        internal override void Apply(float p)
        {
            foreach (Item i in items)
            {
                if (p < i.at) break;
                if (i.cb != null)
                {
                    if (!i.fired) { i.fired = true; Call(i.cb); }
                }
                else if (!i.t.complete && !i.t.killed) i.t.Goto(p - i.at);
            }
        }

        Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (locked) return this;
            if (t != null)
            {
                DOTween.tweens.Remove(t);
                at += t.delay;
                t.delay = 0;
                t.autoKill = false;
                t.locked = true;
                if (t.loops < 0) t.loops = 1;
                dur = Math.Max(dur, at + t.dur * t.loops);
            }
            last = at;
            items.Add(new Item { at = at, t = t, cb = cb });
            return this;
        }

        public Sequence Append(Tween t) { return Add(dur, t, null); }

        public Sequence Join(Tween t) { return Add(last, t, null); }

        public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t, null); }

        public Sequence AppendCallback(TweenCallback callback) { return Add(dur, null, callback); }

        public Sequence AppendInterval(float interval)
        {
            if (!locked) dur += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            if (locked) return this;
            foreach (Item i in items) i.at += interval;
            dur += interval;
            return this;
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();
        static DOTweenComponent comp;

        static DOTween()
        {
            Engine.Resetting += () => { tweens.Clear(); comp = null; };
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (comp == null) comp = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            tweens.Add(t);
            return t;
        }

        internal static Tweener Add(UnityEngine.Object target, float duration, Func<Action<float>> setup)
        {
            return Add(new Tweener { target = target, dur = duration, setup = setup });
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.Gone) t.killed = true;
                else if (t.playing && !t.complete) t.Run(dt);
            }
            tweens.RemoveAll(t => t.killed);
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(null, duration, () => { float s = getter(); return e => setter(s + (endValue - s) * e); });
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(null, duration, () => { Vector2 s = getter(); return e => setter(s + (endValue - s) * e); });
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(null, duration, () => { Vector3 s = getter(); return e => setter(s + (endValue - s) * e); });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.locked) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t.locked) t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (!t.locked) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }

        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }
}
