// Stand-in for Cysharp's UniTask: an awaitable that completes on the game loop's thread, its async
// method builder, and WaitUntil, which checks its condition once a frame. UniRx: namespace only.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal class UniTaskSource
    {
        Action continuation;
        Exception error;

        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Several awaits of one task are all queued and run here, while UniTask allows a task to
        /// be awaited only once.
        /// </summary>
        public void OnCompleted(Action next)
        {
            if (IsCompleted) { next(); }
            else { continuation += next; }
        }

        public void Complete(Exception e = null)
        {
            error = e;
            IsCompleted = true;
            var next = continuation;
            continuation = null;
            next?.Invoke();
        }

        public void GetResult()
        {
            // This throw replaces the exception's stack trace, while UniTask rethrows with the
            // original trace kept.
            if (error != null) { throw error; }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly UniTaskSource source;

        internal UniTask(UniTaskSource source) { this.source = source; }

        public static UniTask CompletedTask => default;
        public bool IsCompleted => source == null || source.IsCompleted;
        public Awaiter GetAwaiter() => new Awaiter(source);

        static readonly List<(Func<bool>, UniTaskSource)> waiting = new List<(Func<bool>, UniTaskSource)>();

        public static UniTask WaitUntil(Func<bool> predicate)
        {
            if (predicate()) { return CompletedTask; }
            var source = new UniTaskSource();
            if (waiting.Count == 0) { PlayerLoop.Updated += Poll; }
            waiting.Add((predicate, source));
            return new UniTask(source);
        }

        static void Poll()
        {
            foreach (var entry in waiting.ToArray())
            {
                if (entry.Item1())
                {
                    waiting.Remove(entry);
                    entry.Item2.Complete();
                }
            }
            if (waiting.Count == 0) { PlayerLoop.Updated -= Poll; }
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskSource source;

            internal Awaiter(UniTaskSource source) { this.source = source; }

            public bool IsCompleted => source == null || source.IsCompleted;
            public void GetResult() { source?.GetResult(); }
            public void OnCompleted(Action continuation) { source.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) { source.OnCompleted(continuation); }
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskSource source;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { source = new UniTaskSource() };
        public UniTask Task => new UniTask(source);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine { stateMachine.MoveNext(); }
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { source.Complete(); }
        public void SetException(Exception exception) { source.Complete(exception); }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(Resume(stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(Resume(stateMachine));
        }

        static Action Resume<TStateMachine>(TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine boxed = stateMachine;
            return boxed.MoveNext;
        }
    }
}

namespace UniRx
{
    /// <summary>Placeholder: the game imports this namespace and uses nothing from it.</summary>
    public static class UniRxNamespace { }
}
