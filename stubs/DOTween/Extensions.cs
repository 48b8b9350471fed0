// Stand-in for DOTween, which cannot be had here: settings, control and shortcut extension methods.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops < 0 ? -1 : Math.Max(1, loops); return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetRelative<T>(this T t) where T : Tween { if (t != null) t.relative = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = Math.Max(delay, 0); return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        /// <summary>Tweens play from creation: nothing to do.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        public static Sequence Append(this Sequence s, Tween t) { if (s != null) { s.lastStart = s.LoopDuration; s.Add(s.lastStart, t, null); } return s; }
        public static Sequence Join(this Sequence s, Tween t) { s?.Add(s.lastStart, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s?.Add(atPosition, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s?.AddInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s?.Add(s.LoopDuration, null, callback); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween at once; with complete, it first goes to its end and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && t.loops > 0 && !t.completed && !t.TargetDead)
            {
                try { t.Begin(); t.GotoElapsed(t.LoopDuration * t.loops); }
                catch (Exception ex) { Debug.LogWarning("DOTween: error completing a tween: " + ex.Message); }
                t.completed = true;
                DOTween.Fire(t.onComplete);
            }
            t.Deactivate();
        }

        /// <summary>
        /// With infinite loops (-1) this stub returns the length of one loop even when includeLoops
        /// is true, unlike DOTween, which returns infinity in that case.
        /// </summary>
        public static float Duration(this Tween t, bool includeLoops = true) =>
            t == null ? 0 : includeLoops && t.loops > 0 ? t.LoopDuration * t.loops : t.LoopDuration;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Vector(() => t.position, v => t.position = v, endValue, duration, t);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            DOTween.Number(() => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, endValue, duration, t);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            DOTween.Number(() => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration, t);
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Vector(() => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, t);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Vector(() => t.localScale, v => t.localScale = v, endValue, duration, t);
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            DOTween.Number(() => t.localScale.y, y => { var s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration, t);

        /// <summary>Blendable moves add only their own change, so several can run at once.</summary>
        public static Tweener DOBlendableMoveBy(this Transform t, Vector3 byValue, float duration)
        {
            Vector3 applied = Vector3.zero;
            return DOTween.Vector(() => Vector3.zero, v => { t.position += v - applied; applied = v; }, byValue, duration, t);
        }
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration)
        {
            Vector3 applied = Vector3.zero;
            return DOTween.Vector(() => Vector3.zero, v => { t.localPosition += v - applied; applied = v; }, byValue, duration, t);
        }

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            DOTween.Colour(() => r.color, c => r.color = c, endValue, duration, r);
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            DOTween.Number(() => r.color.a, a => r.color.a = a, endValue, duration, r);
        public static Tweener DOFade(this Image i, float endValue, float duration) =>
            DOTween.Number(() => i.color.a, a => i.color.a = a, endValue, duration, i);
        public static Tweener DOFade(this Text x, float endValue, float duration) =>
            DOTween.Number(() => x.color.a, a => x.color.a = a, endValue, duration, x);
        public static Tweener DOColor(this Material m, Color endValue, float duration) =>
            DOTween.Colour(() => m.color, c => m.color = c, endValue, duration, m);
    }
}
