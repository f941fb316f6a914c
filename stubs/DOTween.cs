// Stand-in for DOTween (DG.Tweening): linear tweens and sequences with delays, loops (Restart, Yoyo),
// Kill, Rewind and Complete, run by the engine's frame loop. A tween reads its start value when it starts;
// a tween nested in a sequence plays once; a tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool killed;
        internal UnityEngine.Object target;

        internal abstract float Duration { get; }

        internal bool TargetDestroyed => !(target is null) && target == null;

        // Sets the state at time t (0 to Duration) of one loop.
        internal abstract void Goto(float t);

        internal void Tick(float dt)
        {
            elapsed += dt;
            float t = elapsed - delay;
            if (t < 0f)
            {
                return;
            }
            float d = Duration;
            int loop = d <= 0f ? 0 : (int)(t / d);
            if (loops >= 0 && loop >= loops)
            {
                Complete();
                return;
            }
            float local = d <= 0f ? 0f : t - loop * d;
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? d - local : local);
        }

        public void Kill()
        {
            killed = true;
        }

        /// <summary>
        /// Unlike DOTween, whose Rewind also pauses the tween, this only applies the start state.
        /// Elapsed time is kept, so a playing tween carries on from where it was at the next tick.
        /// </summary>
        public void Rewind()
        {
            Goto(0f);
        }

        public void Complete()
        {
            Goto(Duration);
            killed = true;
        }
    }

    public class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Func<Action<float>> _start;
        private Action<float> _apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> start)
        {
            this.target = target;
            _duration = duration;
            _start = start;
        }

        internal override float Duration => _duration;

        internal override void Goto(float t)
        {
            if (_apply == null)
            {
                _apply = _start();
            }
            _apply(_duration <= 0f ? 1f : Math.Clamp(t / _duration, 0f, 1f));
        }
    }

    public class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastAt;

        internal override float Duration => _items.Count == 0 ? 0f : _items.Max(i => i.at + i.tween.delay + i.tween.Duration);

        public Sequence Append(Tween t)
        {
            return Insert(_lastAt = Duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(_lastAt, t);
        }

        private Sequence Insert(float at, Tween t)
        {
            _items.Add((at, t));
            return this;
        }

        internal override void Goto(float t)
        {
            foreach (var (at, tween) in _items)
            {
                float local = t - at - tween.delay;
                if (local >= 0f && !tween.TargetDestroyed)
                {
                    tween.Goto(Mathf.Min(local, tween.Duration));
                }
            }
        }
    }

    public static class DOTween
    {
        private static List<Tween> _tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Play(Tween t)
        {
            _tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (var t in _tweens.ToList())
            {
                if (!t.killed && t.TargetDestroyed)
                {
                    t.killed = true;
                }
                if (!t.killed)
                {
                    t.Tick(dt);
                }
            }
            _tweens.RemoveAll(t => t.killed);
        }

        internal static void KillAll()
        {
            _tweens = new List<Tween>();
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            DOTween.Play(t);
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>
        /// A tween made here runs only after Play is called, whereas DOTween plays a new tween on
        /// its own by default.
        /// </summary>
        private static Tweener To<TV>(UnityEngine.Object target, Func<TV> get, Action<TV> set, TV end, float duration, Func<TV, TV, float, TV> lerp)
        {
            var t = new Tweener(target, duration, () =>
            {
                var start = get();
                return p => set(lerp(start, end, p));
            });
            return t;
        }

        public static Tweener DOColor(this Graphic g, Color end, float duration) => To(g, () => g.color, c => g.color = c, end, duration, Color.Lerp);
        public static Tweener DOColor(this SpriteRenderer r, Color end, float duration) => To(r, () => r.color, c => r.color = c, end, duration, Color.Lerp);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration) =>
            To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration, (a, b, p) => a + (b - a) * p);

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, () => t.position, v => t.position = v, end, duration, Vector3.Lerp);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            To(t, () => t.localScale, v => t.localScale = v, end, duration, Vector3.Lerp);

        /// <summary>
        /// Euler angles are lerped one by one, so 350 to 10 degrees turns back through 180.
        /// DOTween's DORotate takes the shortest way by default.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration) =>
            To(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration, Vector3.Lerp);
    }
}
