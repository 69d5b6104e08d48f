// Stand-in for DG.Tweening.Core.Easing.EaseManager (DOTween): the easing curves, as functions of elapsed time over duration.
using System;

namespace DG.Tweening.Core.Easing
{
    /// <summary>
    /// Turns elapsed time into eased progress (0 at the start, 1 at the end; Back and Elastic overshoot).
    /// </summary>
    public static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI / 2);
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>Eased progress after time of duration; overshootOrAmplitude drives Back (default 1.70158) and Elastic, period Elastic.</summary>
        public static float Evaluate(Ease easeType, float time, float duration, float overshootOrAmplitude = 1.70158f, float period = 0f)
        {
            if (duration <= 0f) return 1f;
            float t = Math.Clamp(time / duration, 0f, 1f);
            float s = overshootOrAmplitude;
            switch (easeType)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * PiOver2);
                case Ease.OutSine: return MathF.Sin(t * PiOver2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t == 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t == 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t == 0f || t == 1f) return t;
                    return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f
                                    : (MathF.Sqrt(1f - (-2f * t + 2f) * (-2f * t + 2f)) + 1f) / 2f;
                case Ease.InElastic: return 1f - OutElastic(1f - t, period);
                case Ease.OutElastic: return OutElastic(t, period);
                case Ease.InOutElastic:
                    return t < 0.5f ? (1f - OutElastic(1f - 2f * t, period)) / 2f : (1f + OutElastic(2f * t - 1f, period)) / 2f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
                case Ease.InOutBack:
                {
                    float k = s * 1.525f;
                    return t < 0.5f ? (2f * t) * (2f * t) * ((k + 1f) * 2f * t - k) / 2f
                                    : ((2f * t - 2f) * (2f * t - 2f) * ((k + 1f) * (2f * t - 2f) + k) + 2f) / 2f;
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return Out(t, 2);
            }
        }

        static float In(float t, int p) => MathF.Pow(t, p);
        static float Out(float t, int p) => 1f - MathF.Pow(1f - t, p);
        static float InOut(float t, int p) => t < 0.5f ? MathF.Pow(2f, p - 1) * MathF.Pow(t, p) : 1f - MathF.Pow(-2f * t + 2f, p) / 2f;

        /// <summary>
        /// Elastic curves here take no amplitude: overshootOrAmplitude never reaches this function,
        /// so the swing is always that of amplitude 1, unlike DOTween, which scales the Elastic
        /// swing by overshootOrAmplitude when it is 1 or more.
        /// </summary>
        static float OutElastic(float t, float period)
        {
            if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
            float p = period > 0f ? period : 0.3f;
            return MathF.Pow(2f, -10f * t) * MathF.Sin((t - p / 4f) * TwoPi / p) + 1f;
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
