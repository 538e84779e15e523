// Stand-in for Unity coroutines (Coroutine, YieldInstruction, WaitForSeconds, ...): run by EngineLoop each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;

        // What the coroutine waits for.
        internal WaitKind wait;
        internal int yieldFrame;
        internal double resumeAt;
        internal Coroutine waitingOn;
    }

    internal enum WaitKind
    {
        NextFrame,
        Seconds,
        EndOfFrame,
        OtherCoroutine,
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield that keeps the coroutine waiting, checked once a frame, while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    /// <summary>Waits in unscaled time (the loop's frames, not the wall clock), so timeScale does not stop it.</summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double end = -1;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (end < 0)
                {
                    end = EngineLoop.unscaledTime + waitTime;
                }
                if (EngineLoop.unscaledTime + 1e-9 >= end)
                {
                    end = -1;
                    return false;
                }
                return true;
            }
        }

        public override void Reset()
        {
            end = -1;
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (owner.destroyed || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine();
            co.owner = owner;
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && ReferenceEquals(co.owner, owner))
            {
                Finish(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.done = true;
            }
            running.Clear();
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            running.Remove(co);
        }

        // After Update: everything not waiting for the end of the frame.
        internal static void RunFrame()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || co.wait == WaitKind.EndOfFrame)
                {
                    continue;
                }
                bool ready;
                switch (co.wait)
                {
                    case WaitKind.Seconds:
                        ready = EngineLoop.frameCount > co.yieldFrame && EngineLoop.time + 1e-9 >= co.resumeAt;
                        break;
                    case WaitKind.OtherCoroutine:
                        ready = co.waitingOn.done;
                        break;
                    default:
                        ready = EngineLoop.frameCount > co.yieldFrame;
                        break;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        // After LateUpdate: the coroutines that yielded WaitForEndOfFrame.
        internal static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            try
            {
                foreach (Coroutine co in running.ToArray())
                {
                    if (!co.done && co.wait == WaitKind.EndOfFrame && EngineLoop.frameCount >= co.yieldFrame)
                    {
                        Advance(co);
                    }
                }
            }
            finally
            {
                inEndOfFrame = false;
            }
        }

        // A coroutine that yielded this one (yield return StartCoroutine(...)) goes on in the same frame.
        private static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.done && co.wait == WaitKind.OtherCoroutine && ReferenceEquals(co.waitingOn, finished))
                {
                    Advance(co);
                }
            }
        }

        // Runs the coroutine up to its next wait (nested enumerators run inside the same coroutine).
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    ResumeWaiters(co);
                    return;
                }
                if (co.owner.destroyed)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return; // stopped from inside
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                co.yieldFrame = EngineLoop.frameCount;
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    var custom = nested as CustomYieldInstruction;
                    if (custom != null)
                    {
                        if (!custom.keepWaiting)
                        {
                            continue;
                        }
                        co.stack.Push(custom);
                        co.wait = WaitKind.NextFrame;
                        return;
                    }
                    co.stack.Push(nested);
                    continue;
                }
                var seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    co.wait = WaitKind.Seconds;
                    co.resumeAt = EngineLoop.time + seconds.seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.wait = WaitKind.EndOfFrame;
                    if (inEndOfFrame)
                    {
                        co.yieldFrame = EngineLoop.frameCount + 1;
                    }
                    return;
                }
                var other = y as Coroutine;
                if (other != null && !other.done)
                {
                    co.wait = WaitKind.OtherCoroutine;
                    co.waitingOn = other;
                    return;
                }
                if (other != null)
                {
                    continue;
                }
                // Every other yielded value, null included, waits one frame here; Unity makes
                // some, such as AsyncOperation and WaitForFixedUpdate, wait for their own event.
                co.wait = WaitKind.NextFrame;
                return;
            }
        }
    }
}
