// Stand-in for UniTask (Cysharp.Threading.Tasks): awaitable UniTask/UniTask<T>/UniTaskVoid with async method builders, resumed on EngineLoop's frame ticker.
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
    internal class UniTaskPromise
    {
        private List<Action> _continuations;
        private Exception _exception;

        public bool IsCompleted { get; private set; }

        public bool IsFaulted => _exception != null;

        public Exception Exception => _exception;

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
            _exception = exception;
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
            if (_exception != null)
            {
                ExceptionDispatchInfoThrow(_exception);
            }
        }

        private static void ExceptionDispatchInfoThrow(Exception exception)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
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

    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        public T Result;

        public void TrySetResult(T result)
        {
            if (!IsCompleted)
            {
                Result = result;
                TrySetResult();
            }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly UniTaskPromise _promise;

        internal UniTask(UniTaskPromise promise)
        {
            _promise = promise;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_promise);
        }

        /// <summary>Completes on the next frame.</summary>
        public static UniTask Yield()
        {
            return new UniTask(UniTaskPromise.Polling(() => true));
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale);
        }

        /// <summary>Completes on the frame at which the frame times added since the call reach the delay (scaled time unless ignoreTimeScale).</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false)
        {
            float seconds = (float)delayTimeSpan.TotalSeconds;
            float elapsed = 0f;
            return new UniTask(UniTaskPromise.Polling(() =>
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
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

            public void OnCompleted(Action continuation)
            {
                if (_promise == null)
                {
                    continuation();
                }
                else
                {
                    _promise.OnCompleted(continuation);
                }
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }

        internal UniTaskPromise Promise => _promise;
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly UniTaskPromise<T> _promise;
        private readonly T _result;

        internal UniTask(UniTaskPromise<T> promise)
        {
            _promise = promise;
            _result = default;
        }

        internal UniTask(T result)
        {
            _promise = null;
            _result = result;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_promise, _result);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise<T> _promise;
            private readonly T _result;

            internal Awaiter(UniTaskPromise<T> promise, T result)
            {
                _promise = promise;
                _result = result;
            }

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public T GetResult()
            {
                if (_promise == null)
                {
                    return _result;
                }
                _promise.ThrowIfFaulted();
                return _promise.Result;
            }

            public void OnCompleted(Action continuation)
            {
                if (_promise == null)
                {
                    continuation();
                }
                else
                {
                    _promise.OnCompleted(continuation);
                }
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }

        internal UniTaskPromise Promise => _promise;
    }

    /// <summary>Return type of fire-and-forget async methods; their exceptions are logged.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public static class UniTaskExtensions
    {
        /// <summary>Lets the task run on; an exception it ends with is logged.</summary>
        public static void Forget(this UniTask task)
        {
            LogWhenFaulted(task.Promise);
        }

        public static void Forget<T>(this UniTask<T> task)
        {
            LogWhenFaulted(task.Promise);
        }

        private static void LogWhenFaulted(UniTaskPromise promise)
        {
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
    // is made before that so the caller's copy of the builder and the boxed one share it.
    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise _promise;
        private Action _moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => _promise == null ? default : new UniTask(_promise);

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

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private UniTaskPromise<T> _promise;
        private Action _moveNext;
        private T _result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => _promise == null ? new UniTask<T>(_result) : new UniTask<T>(_promise);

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
                _promise = new UniTaskPromise<T>();
            }
            _promise.TrySetException(exception);
        }

        public void SetResult(T result)
        {
            if (_promise == null)
            {
                _result = result;
            }
            else
            {
                _promise.TrySetResult(result);
            }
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
                _promise = new UniTaskPromise<T>();
            }
            if (_moveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                _moveNext = boxed.MoveNext;
                boxed.SetStateMachine(boxed);
            }
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        private Action _moveNext;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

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
            if (!(exception is OperationCanceledException))
            {
                Debug.LogException(exception);
            }
        }

        public void SetResult() { }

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
            if (_moveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                _moveNext = boxed.MoveNext;
                boxed.SetStateMachine(boxed);
            }
        }
    }
}
