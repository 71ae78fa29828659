/*
 * Acts as the async method builder for methods returning ETTask<T>. Start runs the state machine
 * at once. If the method returns a value without suspending, SetResult stores it in the result
 * field and Task wraps that value directly without a completion source. Otherwise the first await
 * creates a completion source and a reusable continuation, and the value or exception is delivered
 * through that source.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ETModel
{
    public struct ETAsyncTaskMethodBuilder<T>
    {
        /// <summary>
        /// Used only when the method completes synchronously. For example, an async method that
        /// returns 5 with no await stores 5 here, and Task returns new ETTask&lt;T&gt;(5).
        /// </summary>
        private T result;

        private ETTaskCompletionSource<T> tcs;
        private Action moveNext;

        [DebuggerHidden]
        public static ETAsyncTaskMethodBuilder<T> Create()
        {
            return new ETAsyncTaskMethodBuilder<T>();
        }

        [DebuggerHidden]
        public ETTask<T> Task
        {
            get
            {
                // A source exists when the method suspended or threw, so the task is wrapped
                // around it.
                if (this.tcs != null)
                {
                    return new ETTask<T>(this.tcs);
                }
                // No suspension and no exception, so the value held in result is returned
                // directly.
                if (this.moveNext == null)
                {
                    return new ETTask<T>(this.result);
                }
                // Created only if Task is read after a suspension but before any source exists. It
                // is kept so that repeated reads share one source.
                this.tcs = new ETTaskCompletionSource<T>();
                return this.tcs.Task;
            }
        }

        [DebuggerHidden]
        public void SetException(Exception exception)
        {
            if (this.tcs == null)
            {
                this.tcs = new ETTaskCompletionSource<T>();
            }
            // Cancellation exceptions mark the task cancelled, and any other exception faults it.
            // A synchronous throw creates the source here, so Task will wrap it.
            OperationCanceledException ex = exception as OperationCanceledException;
            if (ex != null)
            {
                this.tcs.TrySetCanceled(ex);
                return;
            }
            this.tcs.TrySetException(exception);
        }

        [DebuggerHidden]
        public void SetResult(T ret)
        {
            // Synchronous completion: the value is only stored, and Task builds the result from it
            // without any completion source.
            if (this.moveNext == null)
            {
                this.result = ret;
                return;
            }
            if (this.tcs == null)
            {
                this.tcs = new ETTaskCompletionSource<T>();
            }
            this.tcs.TrySetResult(ret);
        }

        [DebuggerHidden]
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
		where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            // Only the first await creates the runner and its continuation. Later awaits hand the
            // same moveNext to their awaiters.
            if (this.moveNext == null)
            {
                if (this.tcs == null)
                {
                    this.tcs = new ETTaskCompletionSource<T>();
                }
                MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
                this.moveNext = new Action(moveNextRunner.Run);
                moveNextRunner.StateMachine = stateMachine;
            }
            awaiter.OnCompleted(this.moveNext);
        }

        [DebuggerHidden]
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
		where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            if (this.moveNext == null)
            {
                if (this.tcs == null)
                {
                    this.tcs = new ETTaskCompletionSource<T>();
                }
                MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
                this.moveNext = new Action(moveNextRunner.Run);
                moveNextRunner.StateMachine = stateMachine;
            }
            // Same as AwaitOnCompleted, but for awaiters that use the unsafe continuation hook.
            awaiter.UnsafeOnCompleted(this.moveNext);
        }

        [DebuggerHidden]
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            // Runs synchronously until the first incomplete await, or to the end if there is none.
            stateMachine.MoveNext();
        }

        [DebuggerHidden]
        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }
}
