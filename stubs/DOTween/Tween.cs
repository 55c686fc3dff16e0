// Stands in for DOTween's tween types (DG.Tweening.Tween, Tweener, Sequence): what the game calls of them.
// A tween captures its start value on its first update, interpolates over the engine's scaled time with its
// ease, loops (Restart) and runs its callbacks in time order. A Sequence places nested tweens and callbacks
// on one timeline (Append, Join, Insert, InsertCallback, AppendCallback, AppendInterval) and drives them.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases the game uses; OutQuad is DOTween's default for tweeners, Linear for sequences.</summary>
    public enum Ease { Linear, OutQuad }

    public abstract class Tween
    {
        public object id;
        internal float duration;
        internal int loops = 1;            // -1 = forever
        internal Ease easeType = Ease.OutQuad;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal bool isSequenced;         // driven by a Sequence, not by the updater
        internal bool active = true;       // false once killed or completed
        internal bool started;
        float _elapsed;
        int _completedLoops;

        internal virtual bool TargetGone { get { return false; } }
        internal virtual void Startup() { }
        /// <summary>Sets the state at a time inside one loop (0..duration).</summary>
        internal abstract void ApplyAt(float time);
        internal virtual void Rewind() { }
        internal virtual void GotoEnd() { ApplyAt(duration); }

        internal void EnsureStarted()
        {
            if (started) return;
            started = true;
            Startup();
        }

        internal float Eased(float time)
        {
            float t = duration > 0f ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            return easeType == Ease.OutQuad ? t * (2f - t) : t;
        }

        internal void Advance(float deltaTime)
        {
            if (!active) return;
            if (TargetGone) { Kill(); return; }
            EnsureStarted();
            if (duration <= 0f) { ApplyAt(0f); if (active) Finish(); return; }
            _elapsed += deltaTime;
            int loopsDone = (int)(_elapsed / duration);
            bool done = loops >= 0 && loopsDone >= loops;
            int target = done ? loops : loopsDone;
            while (_completedLoops < target)
            {
                ApplyAt(duration);
                if (!active) return;
                _completedLoops++;
                if (!done || _completedLoops < loops) Rewind();
            }
            if (done) Finish();
            else ApplyAt(_elapsed - loopsDone * duration);
        }

        // Only ever reached while active and not sequenced, so Kill always stops it.
        void Finish()
        {
            Kill();
            if (onComplete != null) onComplete();
        }

        /// <summary>Stops the tween where it is (nested tweens are left to their sequence).</summary>
        public void Kill()
        {
            if (isSequenced || !active) return;
            active = false;
            DOTween.Unregister(this);
        }

        /// <summary>Jumps to the end and fires OnComplete; no effect on infinite loops.</summary>
        public void Complete()
        {
            if (isSequenced || !active || loops < 0) return;
            if (TargetGone) { Kill(); return; }
            EnsureStarted();
            GotoEnd();
            if (active) Finish();
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tweener over one value reached through a getter and a setter.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        readonly UnityEngine.Object _target;
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly T _endValue;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, T> _add;
        T _from, _to;

        internal TweenerCore(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            _target = target; _getter = getter; _setter = setter; _endValue = endValue;
            _lerp = lerp; _add = add;
            this.duration = duration;
        }

        internal override bool TargetGone { get { return _target == null; } }

        internal override void Startup()
        {
            if (TargetGone) return;
            _from = _getter();
            _to = isRelative ? _add(_from, _endValue) : _endValue;
        }

        internal override void ApplyAt(float time)
        {
            if (TargetGone) return;
            _setter(_lerp(_from, _to, Eased(time)));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public float last = -1f;       // the nested tween's last applied time
        }

        readonly List<Item> _items = new List<Item>();
        float _lastInsert;                 // where Join places a tween
        float _lastPos = -1f;              // callbacks after this position are still due in this loop
        bool _mute;

        internal Sequence() { easeType = Ease.Linear; }

        public Sequence Append(Tween t) { return Add(duration, t); }
        public Sequence Join(Tween t) { return Add(_lastInsert, t); }
        public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t); }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { return InsertCallback(duration, callback); }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            _items.Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        Sequence Add(float at, Tween t)
        {
            t.isSequenced = true;
            DOTween.Unregister(t);
            _items.Add(new Item { at = at, tween = t });
            _lastInsert = at;
            duration = Math.Max(duration, at + t.duration);
            return this;
        }

        internal override void ApplyAt(float time)
        {
            float pos = duration > 0f ? Eased(time) * duration : 0f;
            // Tweens now ahead of the position go back to their start, latest first.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                var it = _items[i];
                if (it.tween != null && it.last > 0f && pos < it.at) { it.tween.ApplyAt(0f); it.last = 0f; }
            }
            foreach (var it in _items.ToArray())
            {
                if (it.callback != null)
                {
                    if (!_mute && it.at > _lastPos && it.at <= pos) it.callback();
                }
                else if (pos >= it.at)
                {
                    var t = it.tween;
                    float c = Math.Min(pos - it.at, t.duration);
                    if (c == it.last) continue;
                    t.EnsureStarted();
                    t.ApplyAt(c);
                    bool reached = c >= t.duration && it.last < t.duration;
                    it.last = c;
                    if (reached && !_mute && t.onComplete != null) t.onComplete();
                }
                if (!active && !isSequenced) return;
            }
            _lastPos = pos;
        }

        internal override void Rewind() { _lastPos = -1f; }

        internal override void GotoEnd()
        {
            _mute = true;
            try { ApplyAt(duration); } finally { _mute = false; }
        }
    }
}
