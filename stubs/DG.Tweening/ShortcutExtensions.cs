// Stand-in for DG.Tweening.ShortcutExtensions (DOTween): DO* shortcuts on Transform, RectTransform, CanvasGroup, Graphic, Light, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 V3(Vector3 a, Vector3 b, float e) => Vector3.LerpUnclamped(a, b, e);
        static Vector2 V2(Vector2 a, Vector2 b, float e) => Vector2.LerpUnclamped(a, b, e);
        static Color C(Color a, Color b, float e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, V3);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
            => Tweener.Make(target, () => target.position.y, v => { var p = target.position; p.y = v; target.position = p; },
                endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, V3);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Turns to the euler angles endValue in world space, each axis the shorter way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Tweener.Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, ShortestEuler);

        /// <summary>Turns to the local euler angles endValue, each axis the shorter way round.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Tweener.Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, ShortestEuler);

        static Vector3 ShortestEuler(Vector3 a, Vector3 b, float e)
            => new Vector3(a.x + Turn(a.x, b.x) * e, a.y + Turn(a.y, b.y) * e, a.z + Turn(a.z, b.z) * e);

        /// <summary>The signed turn from angle a to angle b, in [-180, 180].</summary>
        static float Turn(float a, float b)
        {
            float d = (b - a) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        /// <summary>Moves to endValue along numJumps arcs of height jumpPower; returns a Sequence holding the jump.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = Math.Max(1, numJumps);
            Vector3 start = default;
            var jump = new Tweener(target, duration);
            jump.startup = () => start = target.position;
            jump.apply = e =>
            {
                float f = e * jumps % 1f;
                if (e >= 1f) f = 0f;
                target.position = V3(start, endValue, e) + Vector3.up * (jumpPower * 4f * f * (1f - f));
            };
            jump.easeType = Ease.Linear;
            return DOTween.Sequence().Append(jump).SetTarget(target);
        }

        /// <summary>Swings the scale by punch and back, vibrato times, fading out to the start scale; elasticity scales the back swing.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default;
            var tw = new Tweener(target, duration);
            tw.startup = () => start = target.localScale;
            tw.apply = e =>
            {
                float swing = Mathf.Sin(e * vibrato * Mathf.PI);
                if (swing < 0f) swing *= elasticity;
                target.localScale = e >= 1f ? start : start + punch * (swing * (1f - e));
            };
            return tw;
        }

        /// <summary>Shakes the local position by up to strength on x and y, vibrato times a second-ish, ending at the start position.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            var tw = new Tweener(target, duration);
            tw.startup = () => start = target.localPosition;
            tw.apply = e =>
            {
                float k = strength * (fadeOut ? 1f - e : 1f);
                float phase = e * vibrato * 2f * Mathf.PI;
                var p = e >= 1f ? start : start + new Vector3(Mathf.Sin(phase), Mathf.Sin(phase + randomness * Mathf.Deg2Rad), 0f) * k;
                target.localPosition = snapping ? new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z)) : p;
            };
            tw.easeType = Ease.Linear;
            return tw;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => Tweener.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, V2);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Mathf.LerpUnclamped);

        /// <summary>Tints an Image, a TMP text or any other Graphic.</summary>
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Tweener.Make(target, () => target.color, v => target.color = v, endValue, duration, C);

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
            => Tweener.Make(target, () => target.intensity, v => target.intensity = v, endValue, duration, Mathf.LerpUnclamped);

        /// <summary>Kills the tweens started on this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
