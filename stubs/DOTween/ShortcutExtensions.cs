// Stand-in for DOTween (DG.Tweening): the shortcuts the game calls on Transform, RectTransform, Camera, Image, Text, SpriteRenderer
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener V3(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, float, Vector3> at)
        {
            return DOTween.Add(target, duration, () => { Vector3 s = get(); return e => set(at(s, e)); });
        }

        static Tweener Line(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return V3(target, duration, get, set, (s, e) => s + (end - s) * e);
        }

        static Tweener Fade(UnityEngine.Object target, float endValue, float duration, Func<Color> get, Action<Color> set)
        {
            return DOTween.Add(target, duration, () =>
            {
                float s = get().a;
                return e => { Color c = get(); c.a = s + (endValue - s) * e; set(c); };
            });
        }

        static Tweener Wave(Component target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 v, int vibrato, float back, bool shake)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            return V3(target, duration, get, set, (s, p) =>
            {
                float w = MathF.PI * n * p, a = 1 - p, x = MathF.Sin(w);
                if (x < 0) x *= back;
                return s + new Vector3(v.x * x, v.y * (shake ? MathF.Sin(2 * w) : x), v.z * x) * a;
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Line(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(target, duration, () =>
            {
                float s = target.position.y;
                return e => { Vector3 p = target.position; p.y = s + (endValue - s) * e; target.position = p; };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Line(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return V3(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, (s, e) => s + endValue * e);
            }
            return V3(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, (s, e) =>
                s + new Vector3(Turn(s.x, endValue.x), Turn(s.y, endValue.y), Turn(s.z, endValue.z)) * e);
        }

        static float Turn(float from, float to)
        {
            return ((to - from) % 360 + 540) % 360 - 180;
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Wave(target, duration, () => target.localScale, v => target.localScale = v, punch, vibrato, elasticity, false);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Wave(target, duration, () => target.localScale, v => target.localScale = v, new Vector3(strength, strength, strength), vibrato, 1, true);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform t = target.transform;
            return Wave(target, duration, () => t.localPosition, v => t.localPosition = v, new Vector3(strength, strength, 0), vibrato, 1, true);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(target, duration, () =>
            {
                Vector2 s = target.anchoredPosition;
                return e => target.anchoredPosition = s + (endValue - s) * e;
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, endValue, duration, () => target.color, c => target.color = c);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Fade(target, endValue, duration, () => target.color, c => target.color = c);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, endValue, duration, () => target.color, c => target.color = c);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Add(target, duration, () =>
            {
                float s = target.fillAmount;
                return e => target.fillAmount = s + (endValue - s) * e;
            });
        }
    }
}
