// Stand-in for DOTween, which cannot be had here: tweens, tweeners and sequences. A tween's time
// starts after its delay; each loop renders a position within one loop (Yoyo mirrors odd loops).
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float delay, delayElapsed, elapsed;
        internal int loops = 1; // -1: forever
        internal LoopType loopType;
        internal Ease ease;
        internal bool autoKill = true, relative, active = true, started, completed;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal Sequence owner;

        internal Tween() { DOTween.Register(this); }

        internal abstract float LoopDuration { get; }
        internal virtual Ease DefaultEase => Ease.OutQuad;
        internal Ease EffectiveEase => ease == Ease.Unset ? DefaultEase : ease;
        internal bool TargetDead => !(target is null) && target == null;
        internal bool LoopsDone => loops > 0 && elapsed >= LoopDuration * loops;

        /// <summary>Reads the start values.</summary>
        internal virtual void Startup() { }
        /// <summary>Renders a position within one loop (0 to LoopDuration), in loop number loop.</summary>
        internal abstract void Apply(float pos, int loop);
        /// <summary>Moves straight to a loop's start or end (a Restart), firing nothing.</summary>
        internal virtual void Jump(float pos, int loop) => Apply(pos, loop);

        internal void Begin()
        {
            if (started) return;
            started = true;
            Startup();
        }

        /// <summary>Moves to elapsed time e (after the delay), loop by loop, in either direction.</summary>
        internal void GotoElapsed(float e)
        {
            float d = LoopDuration;
            if (loops > 0) e = Math.Min(e, d * loops);
            e = Math.Max(e, 0);
            if (d <= 0) { elapsed = e; Apply(0, 0); return; }
            int from = LoopOf(elapsed, d), to = LoopOf(e, d);
            int dir = Math.Sign(to - from);
            for (int k = from; k != to; k += dir)
            {
                Render(k, dir > 0 ? d : 0, d);
                if (loopType != LoopType.Yoyo) Jump(dir > 0 ? 0 : d, k + dir);
            }
            Render(to, e - to * d, d);
            elapsed = e;
        }
        int LoopOf(float e, float d) => loops > 0 ? Math.Min((int)(e / d), loops - 1) : (int)(e / d);
        void Render(int loop, float local, float d) => Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? d - local : local, loop);

        /// <summary>One frame for a tween on its own.</summary>
        internal void Tick(float dt)
        {
            if (TargetDead) { Deactivate(); return; }
            try
            {
                if (!started)
                {
                    delayElapsed += dt;
                    if (delayElapsed < delay) return;
                    dt = delayElapsed - delay;
                    Begin();
                }
                GotoElapsed(elapsed + dt);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("DOTween: a tween was killed by an error in its update: " + ex.Message);
                Deactivate();
                return;
            }
            if (active && LoopsDone) Complete();
        }

        /// <summary>A sequence moves its child to a local time (delay included).</summary>
        internal void SeqGoto(float local)
        {
            if (!active) return;
            if (TargetDead) { active = false; return; }
            float e = local - delay;
            if (!started) { if (e < 0) return; Begin(); }
            GotoElapsed(e);
            if (LoopsDone && !completed) { completed = true; DOTween.Fire(onComplete); }
        }

        internal void Complete()
        {
            completed = true;
            DOTween.Fire(onComplete);
            if (autoKill) Deactivate();
        }

        internal virtual void Deactivate()
        {
            active = false;
            DOTween.tweens.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    /// <summary>A tweener of one value of type T, read by a getter and written by a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly float duration;
        T start, end;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, UnityEngine.Object target)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration;
            this.lerp = lerp; this.add = add; this.target = target;
        }

        internal override float LoopDuration => duration;

        internal override void Startup()
        {
            start = getter();
            if (relative) end = add(start, end);
        }

        internal override void Apply(float pos, int loop)
        {
            float f = EaseManager.Evaluate(EffectiveEase, pos, duration);
            if (loopType == LoopType.Incremental) f += loop;
            setter(lerp(start, end, f));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at, last = -1;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float length, prevPos = -1;
        internal float lastStart; // where Join places: the last Append or Join

        internal Sequence() { }

        internal override float LoopDuration => length;
        internal override Ease DefaultEase => Ease.Linear;

        internal void Add(float at, Tween t, TweenCallback callback)
        {
            at = Math.Max(at, 0);
            var item = new Item { at = at, callback = callback };
            if (t != null)
            {
                // An inactive tween, a tween already in a sequence, or the sequence itself is
                // dropped here without any log. DOTween also refuses to add these, but it logs an
                // error.
                if (!t.active || t.owner != null || t == this) return;
                DOTween.tweens.Remove(t);
                t.owner = this;
                if (t.loops < 0) t.loops = 1;
                item.tween = t;
                length = Math.Max(length, at + t.delay + t.LoopDuration * t.loops);
            }
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, item);
        }
        internal void AddInterval(float interval) => length += Math.Max(interval, 0);

        internal override void Apply(float pos, int loop) => Move(EaseManager.Evaluate(EffectiveEase, pos, length) * length, true);

        internal override void Jump(float pos, int loop)
        {
            Move(pos, false);
            prevPos = pos <= 0 ? -1 : float.MaxValue;
        }

        /// <summary>Moves the timeline to p: children get their local times, passed callbacks fire.</summary>
        void Move(float p, bool fire)
        {
            bool forward = p >= prevPos;
            var list = items.ToArray();
            for (int n = 0; n < list.Length && active; n++)
            {
                var it = list[forward ? n : list.Length - 1 - n];
                if (it.tween == null)
                {
                    bool passed = forward ? prevPos < it.at && it.at <= p : prevPos > it.at && it.at >= p;
                    if (fire && passed) DOTween.Fire(it.callback);
                    continue;
                }
                var t = it.tween;
                float local = Math.Clamp(p - it.at, 0, t.delay + t.LoopDuration * t.loops);
                if (t.started && local == it.last) continue;
                try { t.SeqGoto(local); }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogWarning("DOTween: a tween in a sequence was killed by an error in its update: " + ex.Message);
                    t.active = false;
                }
                if (t.started) it.last = local;
            }
            prevPos = p;
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var it in items) if (it.tween != null) it.tween.Deactivate();
        }
    }
}
