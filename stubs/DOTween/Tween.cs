// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence, DOTween, Ease, RotateMode, TweenCallback, settings (tweens run on game time)
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eight ease types exist here, while DOTween's Ease has many more, such as Sine,
    /// Cubic and Elastic in In, Out and InOut forms.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        OutExpo,
        InOutExpo,
        OutBack,
        InOutBack,
        OutBounce
    }

    /// <summary>
    /// Only two rotate modes exist here; DOTween also has FastBeyond360 and WorldAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float delay;
        internal float delayElapsed;
        internal float position;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool isPlaying = true;
        internal bool isStarted;
        internal bool isComplete;
        internal bool isKilled;
        internal bool autoKill = true;
        //开始运行或放进序列以后，设置不再改变
        internal bool isLocked;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;

        /// <summary>
        /// 已经被杀掉，或者目标物体已经销毁
        /// </summary>
        internal bool IsGone
        {
            get { return isKilled || (object)target != null && target == null; }
        }

        internal virtual void Startup()
        {
        }

        internal abstract void Apply(float time);

        internal void Run(float deltaTime)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay)
                {
                    return;
                }
                deltaTime = delayElapsed - delay;
            }
            Goto(position + deltaTime);
        }

        internal void Goto(float time)
        {
            if (IsGone)
            {
                isKilled = true;
                return;
            }
            if (!isStarted)
            {
                isStarted = true;
                isLocked = true;
                Startup();
            }
            float fullDuration = duration <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : duration * loops;
            position = Math.Min(time, fullDuration);
            bool isEnd = position >= fullDuration;
            int loopIndex = isEnd ? Math.Max(loops, 1) - 1 : (int)(position / duration);
            float loopTime = isEnd ? duration : position - loopIndex * duration;
            Apply(loopTime);
            Call(onUpdate);
            if (isEnd)
            {
                isComplete = true;
                Call(onComplete);
                if (autoKill)
                {
                    isKilled = true;
                }
            }
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Debug.LogError("DOTween callback: " + exception);
            }
        }
    }

    public class Tweener : Tween
    {
        /// <summary>
        /// 第一次运行时读取起始值，返回按缓动后的进度（0到1）设置数值的方法
        /// </summary>
        internal Func<Action<float>> createSetter;
        private Action<float> setter;

        internal override void Startup()
        {
            setter = createSetter();
        }

        internal override void Apply(float time)
        {
            setter(duration > 0 ? Evaluate(ease, time / duration) : 1);
        }

        /// <summary>
        /// includeDelay is ignored, so the delay always runs again, while DOTween skips it when the
        /// argument is false. Restart also exists only on Tweener here, whereas DOTween can restart
        /// any tween, sequences included.
        /// </summary>
        public void Restart(bool includeDelay = true)
        {
            if (isKilled)
            {
                return;
            }
            if (isStarted)
            {
                Apply(0);
            }
            position = 0;
            isComplete = false;
            isPlaying = true;
            delayElapsed = 0;
        }

        private static float Evaluate(Ease easeType, float time)
        {
            const float overshoot = 1.70158f;
            const float inOutOvershoot = overshoot * 1.525f;
            switch (easeType)
            {
                case Ease.Linear:
                    return time;
                case Ease.InOutQuad:
                    return time < .5f ? 2 * time * time : -2 * time * time + 4 * time - 1;
                case Ease.OutExpo:
                    return time >= 1 ? 1 : 1 - MathF.Pow(2, -10 * time);
                case Ease.InOutExpo:
                    if (time <= 0)
                    {
                        return 0;
                    }
                    if (time >= 1)
                    {
                        return 1;
                    }
                    if (time < .5f)
                    {
                        return MathF.Pow(2, 20 * time - 10) / 2;
                    }
                    return (2 - MathF.Pow(2, 10 - 20 * time)) / 2;
                case Ease.OutBack:
                    time -= 1;
                    return time * time * ((overshoot + 1) * time + overshoot) + 1;
                case Ease.InOutBack:
                    time *= 2;
                    if (time < 1)
                    {
                        return time * time * ((inOutOvershoot + 1) * time - inOutOvershoot) / 2;
                    }
                    time -= 2;
                    return (time * time * ((inOutOvershoot + 1) * time + inOutOvershoot) + 2) / 2;
                case Ease.OutBounce:
                    if (time < 1 / 2.75f)
                    {
                        return 7.5625f * time * time;
                    }
                    if (time < 2 / 2.75f)
                    {
                        time -= 1.5f / 2.75f;
                        return 7.5625f * time * time + .75f;
                    }
                    if (time < 2.5f / 2.75f)
                    {
                        time -= 2.25f / 2.75f;
                        return 7.5625f * time * time + .9375f;
                    }
                    time -= 2.625f / 2.75f;
                    return 7.5625f * time * time + .984375f;
                default:
                    //OutQuad，DOTween 的默认缓动
                    return -time * (time - 2);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        /// <summary>
        /// 序列里的一项：从某个时刻开始的动画，或在某个时刻调用的回调
        /// </summary>
        private class SequenceItem
        {
            public float startTime;
            public Tween tween;
            public TweenCallback callback;
            public bool isCalled;
        }

        private List<SequenceItem> items = new List<SequenceItem>();
        private float lastStartTime;

        internal override void Startup()
        {
            items = items.OrderBy(item => item.startTime).ToList();
        }

        /// <summary>
        /// A Sequence here never reads its ease, so child tweens get the sequence time unchanged,
        /// whereas DOTween eases a sequence's whole timeline.
        /// </summary>
        internal override void Apply(float time)
        {
            foreach (SequenceItem item in items)
            {
                if (time < item.startTime)
                {
                    break;
                }
                if (item.callback != null)
                {
                    if (!item.isCalled)
                    {
                        item.isCalled = true;
                        Call(item.callback);
                    }
                }
                else if (!item.tween.isComplete && !item.tween.isKilled)
                {
                    item.tween.Goto(time - item.startTime);
                }
            }
        }

        private Sequence Add(float startTime, Tween tween, TweenCallback callback)
        {
            if (isLocked)
            {
                return this;
            }
            if (tween != null)
            {
                DOTween.tweens.Remove(tween);
                startTime += tween.delay;
                tween.delay = 0;
                tween.autoKill = false;
                tween.isLocked = true;
                if (tween.loops < 0)
                {
                    tween.loops = 1;
                }
                duration = Math.Max(duration, startTime + tween.duration * tween.loops);
            }
            lastStartTime = startTime;
            items.Add(new SequenceItem { startTime = startTime, tween = tween, callback = callback });
            return this;
        }

        public Sequence Append(Tween tween)
        {
            return Add(duration, tween, null);
        }

        public Sequence Join(Tween tween)
        {
            return Add(lastStartTime, tween, null);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            return Add(atPosition, tween, null);
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return Add(duration, null, callback);
        }

        public Sequence AppendInterval(float interval)
        {
            if (!isLocked)
            {
                duration += interval;
            }
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            if (isLocked)
            {
                return this;
            }
            foreach (SequenceItem item in items)
            {
                item.startTime += interval;
            }
            duration += interval;
            return this;
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent component;

        static DOTween()
        {
            Engine.Resetting += () =>
            {
                tweens.Clear();
                component = null;
            };
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (component == null)
            {
                component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// 新的动画：第一次运行时用 readStart 读取起始值，之后每帧用起始值和进度调用 apply
        /// </summary>
        internal static Tweener Add<TStart>(UnityEngine.Object target, float duration, Func<TStart> readStart, Action<TStart, float> apply)
        {
            Func<Action<float>> createSetter = () =>
            {
                TStart startValue = readStart();
                return progress => apply(startValue, progress);
            };
            return Add(new Tweener { target = target, duration = duration, createSetter = createSetter });
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.IsGone)
                {
                    tween.isKilled = true;
                }
                else if (tween.isPlaying && !tween.isComplete)
                {
                    tween.Run(deltaTime);
                }
            }
            tweens.RemoveAll(tween => tween.isKilled);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>
        /// Only float, Vector2 and Vector3 overloads of To exist here; DOTween also has To for
        /// types such as int, Color and Quaternion.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(null, duration, () => getter(), (float startValue, float progress) => setter(startValue + (endValue - startValue) * progress));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(null, duration, () => getter(), (Vector2 startValue, float progress) => setter(startValue + (endValue - startValue) * progress));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(null, duration, () => getter(), (Vector3 startValue, float progress) => setter(startValue + (endValue - startValue) * progress));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            if (!tween.isLocked)
            {
                tween.delay = delay;
            }
            return tween;
        }

        /// <summary>
        /// Every loop here replays from the start value. There is no LoopType argument, so
        /// DOTween's Yoyo and Incremental looping cannot be requested.
        /// </summary>
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            if (!tween.isLocked)
            {
                tween.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            }
            return tween;
        }

        public static T SetAutoKill<T>(this T tween, bool autoKillOnCompletion = true) where T : Tween
        {
            if (!tween.isLocked)
            {
                tween.autoKill = autoKillOnCompletion;
            }
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T OnUpdate<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onUpdate = action;
            return tween;
        }

        public static T Play<T>(this T tween) where T : Tween
        {
            tween.isPlaying = true;
            return tween;
        }

        public static T Pause<T>(this T tween) where T : Tween
        {
            tween.isPlaying = false;
            return tween;
        }
    }
}
