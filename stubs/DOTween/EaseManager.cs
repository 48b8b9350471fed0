// Stand-in for DOTween, which cannot be had here: the ease functions.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float Overshoot = 1.70158f;

        /// <summary>The eased fraction (0 to 1, Back eases overshoot) at time out of duration.</summary>
        public static float Evaluate(Ease ease, float time, float duration)
        {
            float t = duration > 0 ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.OutBack: { float u = t - 1, s = Overshoot; return u * u * ((s + 1) * u + s) + 1; }
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f, u = t * 2;
                    if (u < 1) return 0.5f * (u * u * ((s + 1) * u - s));
                    u -= 2;
                    return 0.5f * (u * u * ((s + 1) * u + s) + 2);
                }
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                // Any ease not listed, such as InCubic or OutElastic, falls back to OutQuad in
                // this stub, whereas DOTween gives each ease its own curve.
                default: return t * (2 - t); // OutQuad, and Unset
            }
        }
    }
}
