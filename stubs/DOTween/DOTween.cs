// Stand-in for DOTween, which cannot be had here: the static entry point, the list of live tweens
// and the "[DOTween]" object whose Update advances them by Time.deltaTime each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        /// <summary>Makes sure the "[DOTween]" object exists; the settings are not used.</summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => EnsureComponent();

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => Vector(getter, setter, endValue, duration, null);
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Number(getter, setter, endValue, duration, null);

        internal static Tweener Vector(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d, UnityEngine.Object target) =>
            new ValueTweener<Vector3>(g, s, end, d, Vector3.LerpUnclamped, (a, b) => a + b, target);
        internal static Tweener Number(DOGetter<float> g, DOSetter<float> s, float end, float d, UnityEngine.Object target) =>
            new ValueTweener<float>(g, s, end, d, (a, b, t) => a + (b - a) * t, (a, b) => a + b, target);
        internal static Tweener Colour(DOGetter<Color> g, DOSetter<Color> s, Color end, float d, UnityEngine.Object target) =>
            new ValueTweener<Color>(g, s, end, d,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => a + b, target);

        /// <summary>A new tween plays at once, so the "[DOTween]" object must be there.</summary>
        internal static void Register(Tween t)
        {
            EnsureComponent();
            tweens.Add(t);
        }

        /// <summary>(Re)creates "[DOTween]" when it is missing: the old world's tweens go with it.</summary>
        static void EnsureComponent()
        {
            if (component != null) return;
            if (!(component is null))
            {
                foreach (var t in tweens) t.active = false;
                tweens.Clear();
            }
            component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
        }

        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
                if (t.active && t.owner == null && !t.completed) t.Tick(dt);
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>Callbacks are the game's code: an error is logged and the tween goes on.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception ex) { Debug.LogWarning("DOTween: error in a tween callback: " + ex); }
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Tick(Time.deltaTime);
    }
}
