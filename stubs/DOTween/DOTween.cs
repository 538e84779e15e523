// Stand-in for DOTween (DG.Tweening, Demigiant): tweens, sequences and the DOxxx shortcuts this project calls, driven by EngineLoop's frame ticker.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutBack,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public enum PathType
    {
        CatmullRom,
    }

    public enum RotateMode
    {
        // Straight from the current euler angles to the given ones, so -720 spins twice.
        FastBeyond360,
    }

    /// <summary>
    /// Base of every tween. Runs on its own EngineLoop ticker from the frame after it is created
    /// (unless it has been put into a Sequence, which then drives it). Nothing pauses a tween.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal Sequence sequenceParent;

        internal bool active = true;
        internal bool startedUp;
        internal bool isComplete;

        private float _elapsed;

        protected Tween()
        {
            EngineLoop.AddTicker(Tick);
        }

        internal int LoopCount => loops == 0 ? 1 : loops;

        internal bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        private bool Tick()
        {
            if (!active || sequenceParent != null)
            {
                return false;
            }
            if (TargetGone())
            {
                KillQuietly();
                return false;
            }

            _elapsed += isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            try
            {
                Render(_elapsed);
            }
            catch
            {
                // The loop logs the exception once; a tween whose target or callback failed does not go on.
                KillQuietly();
                throw;
            }
            if (isComplete)
            {
                KillQuietly();
            }
            return active;
        }

        // Captures the start values (first render).
        internal virtual void Startup() { }

        // Puts the target where it is at "local" seconds into loop "loop".
        internal abstract void ApplyAt(int loop, float local);

        // Moves to t seconds after the start, firing the completion once the last loop ends.
        internal void Render(float t)
        {
            if (!startedUp)
            {
                startedUp = true;
                Startup();
            }

            int loop;
            float local;
            bool end = false;
            if (loops >= 0 && t >= duration * LoopCount)
            {
                loop = LoopCount - 1;
                local = duration;
                end = true;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                local = 0f;
            }
            else
            {
                loop = (int)(t / duration);
                local = t - loop * duration;
            }

            ApplyAt(loop, local);

            if (end && !isComplete)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void KillQuietly()
        {
            active = false;
        }

        /// <summary>Stops the tween where it is, without OnComplete (a tween inside a Sequence goes on with it).</summary>
        public void Kill()
        {
            if (sequenceParent == null)
            {
                KillQuietly();
            }
        }

        /// <summary>Puts the target back to the tween's start values (nothing pauses a tween here).</summary>
        public void Rewind()
        {
            // Unlike DOTween, whose Rewind also pauses the tween, this only reapplies the start
            // values and keeps the elapsed time, so a tween that is still running jumps back to
            // its old point on its next frame.
            if (startedUp)
            {
                ApplyAt(0, 0f);
            }
        }

        // Tweens play from the frame after they are made, so there is nothing to start.
        public void Play() { }
    }

    /// <summary>A tween of one target value; only Tweeners take an ease and loops.</summary>
    public abstract class Tweener : Tween
    {
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;

        // Eased fraction of the loop; odd Yoyo loops run backwards.
        internal float EasedFraction(int loop, float local)
        {
            float f = duration > 0f ? local / duration : 1f;
            if (f > 1f)
            {
                f = 1f;
            }
            if (loopType == LoopType.Yoyo && (loop & 1) == 1)
            {
                f = 1f - f;
            }
            return EaseEvaluator.Evaluate(easeType, f);
        }
    }

    /// <summary>Tweens one value of type T from its value at startup to an end value through a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly T _end;
        private T _start;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
            this.duration = duration;
        }

        internal override void Startup()
        {
            _start = _getter();
        }

        internal override void ApplyAt(int loop, float local)
        {
            if (TargetGone())
            {
                return;
            }
            _setter(_lerp(_start, _end, EasedFraction(loop, local)));
        }
    }

    /// <summary>
    /// Moves a Transform from its world position at startup along a Catmull-Rom curve through the
    /// waypoints, at constant speed.
    /// </summary>
    internal sealed class PathTweener : Tweener
    {
        private const int SamplesPerSegment = 16;
        private readonly Transform _transform;
        private readonly Vector3[] _waypoints;
        private List<Vector3> _samples;
        private List<float> _distances;

        public PathTweener(Transform transform, Vector3[] waypoints, float duration)
        {
            _transform = transform;
            _waypoints = waypoints;
            target = transform;
            this.duration = duration;
        }

        internal override void Startup()
        {
            // The current position opens the path; repeated points are dropped so that no segment has zero length.
            var points = new List<Vector3> { _transform.position };
            foreach (var p in _waypoints)
            {
                if (Dist(points[points.Count - 1], p) > 1e-5f)
                {
                    points.Add(p);
                }
            }

            _samples = new List<Vector3> { points[0] };
            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 p0 = points[i > 0 ? i - 1 : i];
                Vector3 p1 = points[i];
                Vector3 p2 = points[i + 1];
                Vector3 p3 = points[i + 2 < points.Count ? i + 2 : i + 1];
                for (int s = 1; s <= SamplesPerSegment; s++)
                {
                    _samples.Add(CatmullRom(p0, p1, p2, p3, (float)s / SamplesPerSegment));
                }
            }

            _distances = new List<float> { 0f };
            for (int i = 1; i < _samples.Count; i++)
            {
                _distances.Add(_distances[i - 1] + Dist(_samples[i - 1], _samples[i]));
            }
        }

        internal override void ApplyAt(int loop, float local)
        {
            if (TargetGone())
            {
                return;
            }
            _transform.position = PointAt(EasedFraction(loop, local));
        }

        private Vector3 PointAt(float f)
        {
            int last = _samples.Count - 1;
            float total = _distances[last];
            if (last == 0 || f <= 0f)
            {
                return _samples[0];
            }
            if (f >= 1f)
            {
                return _samples[last];
            }
            float d = f * total;
            int i = 1;
            while (i < last && _distances[i] < d)
            {
                i++;
            }
            float segment = _distances[i] - _distances[i - 1];
            float t = segment > 0f ? (d - _distances[i - 1]) / segment : 1f;
            return Lerps.V3(_samples[i - 1], _samples[i], t);
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            return new Vector3(
                CatmullRom(p0.x, p1.x, p2.x, p3.x, t),
                CatmullRom(p0.y, p1.y, p2.y, p3.y, t),
                CatmullRom(p0.z, p1.z, p2.z, p3.z, t));
        }

        private static float CatmullRom(float p0, float p1, float p2, float p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 +
                           (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        private static float Dist(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    /// <summary>
    /// Tweens played one after another as one tween. A Sequence neither loops nor eases
    /// (SetLoops and SetEase take Tweeners), so its time only goes forward.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
        }

        private readonly List<Item> _items = new List<Item>();

        internal Sequence() { }

        public Sequence Append(Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null)
            {
                return this;
            }
            t.sequenceParent = this;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            _items.Add(new Item { start = duration, tween = t });
            duration += t.duration * t.LoopCount;
            return this;
        }

        internal override void ApplyAt(int loop, float local)
        {
            foreach (var item in _items.ToArray())
            {
                if (!item.tween.isComplete && item.start <= local)
                {
                    item.tween.Render(local - item.start);
                }
            }
        }

        internal override void KillQuietly()
        {
            base.KillQuietly();
            foreach (var item in _items)
            {
                item.tween.KillQuietly();
            }
        }
    }

    internal static class EaseEvaluator
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.OutBack:
                {
                    // Overshoots the end by about 10% before settling on it.
                    const float s = 1.70158f;
                    float u = t - 1f;
                    return u * u * ((s + 1f) * u + s) + 1f;
                }
                default:
                    return t;
            }
        }
    }

    // Unclamped interpolation (OutBack takes t past 1).
    internal static class Lerps
    {
        public static float F(float a, float b, float t) => a + (b - a) * t;

        public static int I(int a, int b, float t) => (int)Math.Round(a + (double)(b - a) * t);

        public static long L(long a, long b, float t) => (long)Math.Round(a + (double)(b - a) * t);

        public static Vector3 V3(Vector3 a, Vector3 b, float t) =>
            new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

        public static Color C(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new ValueTweener<int>(getter, setter, endValue, duration, Lerps.I);
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return new ValueTweener<long>(getter, setter, endValue, duration, Lerps.L);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.easeType = ease;
            return t;
        }

        /// <summary>loops = -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tweener
        {
            if (!t.startedUp)
            {
                t.loops = loops;
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>true: runs on unscaled time, ignoring Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Setup(Tweener t, object target)
        {
            t.target = target;
            return t;
        }

        // Transform position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Setup(new ValueTweener<Vector3>(() => target.position, v => target.position = v,
                endValue, duration, Lerps.V3), target);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Setup(new ValueTweener<float>(() => target.position.x, x =>
            {
                var p = target.position;
                p.x = x;
                target.position = p;
            }, endValue, duration, Lerps.F), target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Setup(new ValueTweener<float>(() => target.position.y, y =>
            {
                var p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration, Lerps.F), target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Setup(new ValueTweener<float>(() => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, Lerps.F), target);
        }

        // Transform scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Setup(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v,
                endValue, duration, Lerps.V3), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Setup(new ValueTweener<float>(() => target.localScale.x, x =>
            {
                var s = target.localScale;
                s.x = x;
                target.localScale = s;
            }, endValue, duration, Lerps.F), target);
        }

        // Transform rotation (world euler angles)

        // FastBeyond360 is the only mode: straight from the current angles to the given ones.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return Setup(new ValueTweener<Vector3>(() => target.eulerAngles, v => target.eulerAngles = v,
                endValue, duration, Lerps.V3), target);
        }

        // Path

        // CatmullRom is the only path type.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType)
        {
            return new PathTweener(target, path, duration);
        }

        // Colors

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Setup(new ValueTweener<float>(() => target.color.a, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Lerps.F), target);
        }

        public static Tweener DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration)
        {
            return Setup(new ValueTweener<Color>(() => target.color, c => target.color = c,
                endValue, duration, Lerps.C), target);
        }
    }
}
