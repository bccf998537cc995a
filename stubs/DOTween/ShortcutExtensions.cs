// Stand-in for DOTween's shortcut extensions (Demigiant tweening library, not available here): DO* methods tweening Transform, Material and UI Graphic values.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween's DOMove, DOLocalMove, DOLocalMoveX and DOPunchPosition, these stub
        /// shortcuts take no optional snapping argument.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration);
        }

        // Shakes localPosition towards punch and back, vibrato half-swings that fade out, overshooting behind the start by elasticity; ends at the start.
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var tween = new Tweener<Vector3>(target, () => target.localPosition, x => target.localPosition = x, (s, t) =>
            {
                float wave = Mathf.Sin(t * vibrato * Mathf.PI);
                return s + punch * ((wave < 0f ? wave * elasticity : wave) * (1f - t));
            }, duration);
            return DOTween.Add(tween).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        static Tweener Float(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(target, getter, setter, (s, t) => s + (endValue - s) * t, duration));
        }

        static Tweener Vector(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener<Vector3>(target, getter, setter, (s, t) => s + (endValue - s) * t, duration));
        }
    }
}
