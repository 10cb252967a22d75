// Stand-in for DOTween (DG.Tweening): the shortcuts the game calls on Transform, RectTransform, Camera, Image, Text, SpriteRenderer
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener ToVector3(UnityEngine.Object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, float, Vector3> valueAt)
        {
            return DOTween.Add(target, duration, getter, (Vector3 startValue, float progress) => setter(valueAt(startValue, progress)));
        }

        private static Tweener ToEndValue(Transform target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue)
        {
            return ToVector3(target, duration, getter, setter, (startValue, progress) => startValue + (endValue - startValue) * progress);
        }

        private static Tweener FadeTo(UnityEngine.Object target, float endValue, float duration, Func<Color> getter, Action<Color> setter)
        {
            return DOTween.Add(target, duration, () => getter().a, (float startAlpha, float progress) =>
            {
                Color color = getter();
                color.a = startAlpha + (endValue - startAlpha) * progress;
                setter(color);
            });
        }

        /// <summary>
        /// 来回晃动再回到原处：isShake 时 y 方向用两倍频率，和 x 方向错开
        /// </summary>
        private static Tweener Wave(Component target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 strength, int vibrato, float elasticity, bool isShake)
        {
            int halfWaves = Math.Max(2, (int)(vibrato * duration));
            return ToVector3(target, duration, getter, setter, (startValue, progress) =>
            {
                float angle = MathF.PI * halfWaves * progress;
                float fade = 1 - progress;
                float wave = MathF.Sin(angle);
                if (wave < 0)
                {
                    wave *= elasticity;
                }
                return startValue + new Vector3(strength.x * wave, strength.y * (isShake ? MathF.Sin(2 * angle) : wave), strength.z * wave) * fade;
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return ToEndValue(target, duration, () => target.position, value => target.position = value, endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(target, duration, () => target.position.y, (float startY, float progress) =>
            {
                Vector3 position = target.position;
                position.y = startY + (endValue - startY) * progress;
                target.position = position;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return ToEndValue(target, duration, () => target.localScale, value => target.localScale = value, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Only Fast and LocalAxisAdd are told apart here; every other mode takes the shortest turn
        /// on world angles. In DOTween, FastBeyond360 can turn past 360 degrees.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return ToVector3(target, duration, () => target.localEulerAngles, value => target.localEulerAngles = value, (startValue, progress) => startValue + endValue * progress);
            }
            return ToVector3(target, duration, () => target.eulerAngles, value => target.eulerAngles = value, (startValue, progress) =>
                startValue + new Vector3(ShortestTurn(startValue.x, endValue.x), ShortestTurn(startValue.y, endValue.y), ShortestTurn(startValue.z, endValue.z)) * progress);
        }

        /// <summary>
        /// 从 from 转到 to 最近的角度差（-180 到 180）
        /// </summary>
        private static float ShortestTurn(float from, float to)
        {
            return ((to - from) % 360 + 540) % 360 - 180;
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Wave(target, duration, () => target.localScale, value => target.localScale = value, punch, vibrato, elasticity, false);
        }

        /// <summary>
        /// randomness and fadeOut are ignored here. The shake is a fixed sine wave that always
        /// fades, whereas DOTween shakes in random directions and does not fade when fadeOut is
        /// false.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Wave(target, duration, () => target.localScale, value => target.localScale = value, new Vector3(strength, strength, strength), vibrato, 1, true);
        }

        /// <summary>
        /// Same as DOShakeScale: randomness and fadeOut are ignored, and the motion is a fixed,
        /// fading wave, unlike DOTween's random shake.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform cameraTransform = target.transform;
            return Wave(target, duration, () => cameraTransform.localPosition, value => cameraTransform.localPosition = value, new Vector3(strength, strength, 0), vibrato, 1, true);
        }

        /// <summary>
        /// snapping is ignored here. DOTween rounds the position to whole values when it is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(target, duration, () => target.anchoredPosition, (Vector2 startValue, float progress) => target.anchoredPosition = startValue + (endValue - startValue) * progress);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return FadeTo(target, endValue, duration, () => target.color, color => target.color = color);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return FadeTo(target, endValue, duration, () => target.color, color => target.color = color);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return FadeTo(target, endValue, duration, () => target.color, color => target.color = color);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Add(target, duration, () => target.fillAmount, (float startValue, float progress) => target.fillAmount = startValue + (endValue - startValue) * progress);
        }
    }
}
