// Stand-in for UniTask (Cysharp.Threading.Tasks): the awaitable UniTask with its async method builder, resumed on EngineLoop's frame ticker.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// The state behind a pending UniTask: completes once, then runs the continuations waiting on it
    /// (single-threaded; everything runs on the frame loop).
    /// </summary>
    internal sealed class UniTaskPromise
    {
        private List<Action> _continuations;

        public bool IsCompleted { get; private set; }

        public Exception Exception { get; private set; }

        public bool IsFaulted => Exception != null;

        public void TrySetResult()
        {
            Finish(null);
        }

        public void TrySetException(Exception exception)
        {
            Finish(exception);
        }

        private void Finish(Exception exception)
        {
            if (IsCompleted)
            {
                return;
            }
            IsCompleted = true;
            Exception = exception;
            var continuations = _continuations;
            _continuations = null;
            if (continuations != null)
            {
                foreach (var continuation in continuations)
                {
                    continuation();
                }
            }
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted)
            {
                continuation();
                return;
            }
            if (_continuations == null)
            {
                _continuations = new List<Action>();
            }
            _continuations.Add(continuation);
        }

        public void ThrowIfFaulted()
        {
            if (Exception != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(Exception).Throw();
            }
        }

        // Completes on the first frame tick at which poll returns true (an exception from poll faults it).
        public static UniTaskPromise Polling(Func<bool> poll)
        {
            var promise = new UniTaskPromise();
            EngineLoop.AddTicker(() =>
            {
                bool done;
                try
                {
                    done = poll();
                }
                catch (Exception e)
                {
                    promise.TrySetException(e);
                    return false;
                }
                if (done)
                {
                    promise.TrySetResult();
                }
                return !done;
            });
            return promise;
        }
    }

    /// <summary>An awaitable without a result; default(UniTask) is already completed.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly UniTaskPromise _promise;

        internal UniTask(UniTaskPromise promise)
        {
            _promise = promise;
        }

        internal UniTaskPromise Promise => _promise;

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_promise);
        }

        /// <summary>Completes on the next frame.</summary>
        public static UniTask Yield()
        {
            return new UniTask(UniTaskPromise.Polling(() => true));
        }

        /// <summary>Completes on the frame at which the scaled frame times added since the call reach the delay.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan)
        {
            float seconds = (float)delayTimeSpan.TotalSeconds;
            float elapsed = 0f;
            return new UniTask(UniTaskPromise.Polling(() =>
            {
                elapsed += Time.deltaTime;
                return elapsed >= seconds;
            }));
        }

        /// <summary>Completes on the first frame at which predicate returns true.</summary>
        public static UniTask WaitUntil(Func<bool> predicate)
        {
            return new UniTask(UniTaskPromise.Polling(predicate));
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise _promise;

            internal Awaiter(UniTaskPromise promise)
            {
                _promise = promise;
            }

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public void GetResult()
            {
                _promise?.ThrowIfFaulted();
            }

            // Only called while IsCompleted is false, so there is a promise.
            public void OnCompleted(Action continuation)
            {
                _promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                _promise.OnCompleted(continuation);
            }
        }
    }

    public static class UniTaskExtensions
    {
        /// <summary>Lets the task run on; an exception it ends with is logged.</summary>
        public static void Forget(this UniTask task)
        {
            var promise = task.Promise;
            if (promise == null)
            {
                return;
            }
            promise.OnCompleted(() =>
            {
                if (promise.IsFaulted && !(promise.Exception is OperationCanceledException))
                {
                    Debug.LogException(promise.Exception);
                }
            });
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    // The state machine is boxed once, at its first await that does not complete at once; the promise
    // is made before that so the caller's copy of the builder and the boxed one share it. A method
    // that ends without such an await returns default(UniTask), unless it threw.
    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise _promise;
        private Action _moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(_promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
            if (_moveNext == null)
            {
                _moveNext = stateMachine.MoveNext;
            }
        }

        public void SetException(Exception exception)
        {
            if (_promise == null)
            {
                _promise = new UniTaskPromise();
            }
            _promise.TrySetException(exception);
        }

        public void SetResult()
        {
            _promise?.TrySetResult();
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            PrepareBox(ref stateMachine);
            awaiter.OnCompleted(_moveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            PrepareBox(ref stateMachine);
            awaiter.UnsafeOnCompleted(_moveNext);
        }

        private void PrepareBox<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (_promise == null)
            {
                _promise = new UniTaskPromise();
            }
            if (_moveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                _moveNext = boxed.MoveNext;
                boxed.SetStateMachine(boxed);
            }
        }
    }
}
