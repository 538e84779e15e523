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
        Incremental,
    }

    public enum PathType
    {
        Linear,
        CatmullRom,
    }

    public enum RotateMode
    {
        // Shortest way per axis, never beyond 360 degrees.
        Fast,
        // Straight from the current euler angles to the given ones, so -720 spins twice.
        FastBeyond360,
    }

    /// <summary>
    /// Base of every tween. Runs on its own EngineLoop ticker from the frame after it is created
    /// (unless it has been put into a Sequence, which then drives it).
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal float delay;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal Sequence sequenceParent;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool startedUp;
        internal bool isComplete;
        internal int renderedLoop;

        private float _delayElapsed;
        private float _elapsed;

        protected Tween(Ease defaultEase)
        {
            easeType = defaultEase;
            EngineLoop.AddTicker(Tick);
        }

        internal int LoopCount => loops == 0 ? 1 : loops;

        // Time from the start of the delay to the end of the last loop (infinite loops count once).
        internal float Span => delay + duration * (loops < 0 ? 1 : LoopCount);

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
            if (!isPlaying)
            {
                return true;
            }

            float dt = isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            if (_delayElapsed < delay)
            {
                _delayElapsed += dt;
                if (_delayElapsed < delay)
                {
                    return true;
                }
                dt = _delayElapsed - delay;
                _delayElapsed = delay;
            }

            _elapsed += dt;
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
            if (isComplete && active)
            {
                KillQuietly();
            }
            return active;
        }

        // Captures the start values (first render after the delay).
        internal virtual void Startup() { }

        // Puts the target where it is at "local" seconds into loop "loop".
        internal abstract void ApplyAt(int loop, float local);

        // Called when loop "loop" (> 0) begins.
        internal virtual void BeginLoop(int loop) { }

        // Moves to t seconds after the delay, firing the completion once the last loop ends.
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

            while (renderedLoop < loop)
            {
                ApplyAt(renderedLoop, duration);
                renderedLoop++;
                BeginLoop(renderedLoop);
            }
            ApplyAt(loop, local);

            if (end && !isComplete)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
        }

        // Puts the tween at t seconds after its delay without firing anything (used when a Sequence goes backwards).
        internal void Seek(float t)
        {
            if (!startedUp)
            {
                return;
            }
            if (t < 0f)
            {
                t = 0f;
            }
            int loop;
            float local;
            if (loops >= 0 && t >= duration * LoopCount)
            {
                loop = LoopCount - 1;
                local = duration;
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
            renderedLoop = loop;
            isComplete = false;
            ApplyAt(loop, local);
        }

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

        internal virtual void KillQuietly()
        {
            active = false;
        }

        /// <summary>Stops the tween; with complete = true it first jumps to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            if (complete && loops >= 0)
            {
                Render(duration * LoopCount);
            }
            KillQuietly();
        }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public abstract class Tweener : Tween
    {
        protected Tweener() : base(Ease.OutQuad) { }
    }

    /// <summary>Tweens one value of type T from its value at startup to an end value through a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _adjustEnd;
        private T _start;
        private T _end;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> adjustEnd = null)
        {
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
            _adjustEnd = adjustEnd;
            this.duration = duration;
        }

        internal override void Startup()
        {
            _start = _getter();
            if (_adjustEnd != null)
            {
                _end = _adjustEnd(_start, _end);
            }
        }

        internal override void ApplyAt(int loop, float local)
        {
            if (TargetGone())
            {
                return;
            }
            float f = EasedFraction(loop, local);
            if (loopType == LoopType.Incremental)
            {
                f += loop;
            }
            _setter(_lerp(_start, _end, f));
        }
    }

    /// <summary>Moves a Transform from its position at startup through the waypoints at constant speed.</summary>
    internal sealed class PathTweener : Tweener
    {
        private const int SamplesPerSegment = 16;
        private readonly Transform _transform;
        private readonly Vector3[] _waypoints;
        private readonly PathType _pathType;
        private readonly bool _local;
        private List<Vector3> _samples;
        private List<float> _distances;

        public PathTweener(Transform transform, Vector3[] waypoints, float duration, PathType pathType, bool local)
        {
            _transform = transform;
            _waypoints = waypoints;
            _pathType = pathType;
            _local = local;
            target = transform;
            this.duration = duration;
        }

        internal override void Startup()
        {
            // The current position opens the path; repeated points are dropped so that no segment has zero length.
            var points = new List<Vector3> { _local ? _transform.localPosition : _transform.position };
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
                if (_pathType == PathType.CatmullRom)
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
                else
                {
                    _samples.Add(points[i + 1]);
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
            float f = EasedFraction(loop, local);
            Vector3 pos = PointAt(f);
            if (_local)
            {
                _transform.localPosition = pos;
            }
            else
            {
                _transform.position = pos;
            }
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

    /// <summary>A timeline of tweens played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public bool done;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastStart;
        private float _lastPos;

        internal Sequence() : base(Ease.Linear) { }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(_lastStart, t);
        }

        public Sequence Insert(float atPosition, Tween t)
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
            _items.Add(new Item { start = atPosition, tween = t });
            _lastStart = atPosition;
            duration = Math.Max(duration, atPosition + t.Span);
            return this;
        }

        internal override void ApplyAt(int loop, float local)
        {
            float pos = EasedFraction(loop, local) * duration;
            if (pos >= _lastPos)
            {
                foreach (var item in _items.ToArray())
                {
                    if (item.done || item.start > pos)
                    {
                        continue;
                    }
                    float ct = pos - item.start - item.tween.delay;
                    if (ct < 0f)
                    {
                        continue;
                    }
                    item.tween.Render(ct);
                    item.done = item.tween.isComplete;
                }
            }
            else
            {
                for (int i = _items.Count - 1; i >= 0; i--)
                {
                    var item = _items[i];
                    if (item.tween != null)
                    {
                        item.tween.Seek(pos - item.start - item.tween.delay);
                        item.done = false;
                    }
                }
            }
            _lastPos = pos;
        }

        internal override void BeginLoop(int loop)
        {
            if (loopType == LoopType.Yoyo)
            {
                return;
            }
            // Restart: everything goes back to its start and plays again.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                var item = _items[i];
                if (item.tween != null && item.tween.startedUp)
                {
                    item.tween.Seek(0f);
                }
                item.done = false;
            }
            _lastPos = 0f;
        }

        internal override void KillQuietly()
        {
            base.KillQuietly();
            foreach (var item in _items)
            {
                if (item.tween != null)
                {
                    item.tween.KillQuietly();
                }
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

    // Unclamped interpolation (t may pass 1 for incremental loops).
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
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(getter, setter, endValue, duration, Lerps.F);
        }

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
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        /// <summary>loops = -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.startedUp)
            {
                t.loops = loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.startedUp)
            {
                t.delay = delay;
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

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            Func<Vector3, Vector3, Vector3> adjust = null;
            if (mode == RotateMode.Fast)
            {
                adjust = (start, end) => new Vector3(start.x + DeltaAngle(start.x, end.x),
                    start.y + DeltaAngle(start.y, end.y), start.z + DeltaAngle(start.z, end.z));
            }
            return Setup(new ValueTweener<Vector3>(() => target.eulerAngles, v => target.eulerAngles = v,
                endValue, duration, Lerps.V3, adjust), target);
        }

        private static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }

        // Path

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear)
        {
            return new PathTweener(target, path, duration, pathType, false);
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
