/*
 * Acts as the async method builder for methods that return ETTask, so the C# compiler drives it
 * through Create, Start, the Await calls, SetResult or SetException, and Task. Start runs the
 * state machine at once. If the method finishes without suspending, moveNext stays null and Task
 * gives back the shared completed task without creating a completion source. The first real await
 * creates the completion source and a single continuation, and that continuation is reused for
 * every later await. The completion source then carries the outcome to awaiters.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ETModel
{
    public struct AsyncETTaskMethodBuilder
    {
        private ETTaskCompletionSource tcs;

        [DebuggerHidden]
        public static AsyncETTaskMethodBuilder Create()
        {
            return new AsyncETTaskMethodBuilder();
        }

        [DebuggerHidden]
        public ETTask Task
        {
            get
            {
                // Once a completion source exists, it is the single source of the task, whether it
                // was created by an await or by an exception.
                if (this.tcs != null)
                {
                    return this.tcs.Task;
                }
                // No await ever suspended and nothing failed, so the method finished synchronously
                // and needs no allocation.
                if (this.moveNext == null)
                {
                    return ETTask.CompletedTask;
                }
                // An await has set moveNext but no source exists yet, so one is created here and
                // kept so that later reads return the same task.
                this.tcs = new ETTaskCompletionSource();
                return this.tcs.Task;
            }
        }

        [DebuggerHidden]
        public void SetException(Exception exception)
        {
            if (this.tcs == null)
            {
                this.tcs = new ETTaskCompletionSource();
            }
            // A cancellation exception makes the task cancelled instead of faulted. A source is
            // created even on the synchronous path, so a synchronous failure still reaches callers
            // through Task.
            OperationCanceledException ex = exception as OperationCanceledException;
            if (ex != null)
            {
                this.tcs.TrySetCanceled(ex);
                return;
            }
            this.tcs.TrySetException(exception);
        }

        [DebuggerHidden]
        public void SetResult()
        {
            // With no suspension the result is implied by the completed-task path in Task, so
            // nothing needs recording.
            if (this.moveNext != null)
            {
                if (this.tcs == null)
                {
                    this.tcs = new ETTaskCompletionSource();
                }
                this.tcs.TrySetResult();
            }
        }

        [DebuggerHidden]
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
		where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            // Only the first suspension builds the runner. The same moveNext action is then handed
            // to every later awaiter, so the state machine resumes through one object.
            if (this.moveNext == null)
            {
                if (this.tcs == null)
                {
                    this.tcs = new ETTaskCompletionSource();
                }
                MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
                this.moveNext = new Action(moveNextRunner.Run);
                moveNextRunner.StateMachine = stateMachine;
            }
            // The awaiter calls moveNext when it completes, which runs the state machine up to the
            // next await or to the end.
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
                    this.tcs = new ETTaskCompletionSource();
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
            // Runs synchronously up to the first incomplete await, or to the end if there is none.
            stateMachine.MoveNext();
        }

        [DebuggerHidden]
        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        /// <summary>
        /// Null until the method first suspends. Task and SetResult use this to tell synchronous
        /// completion from asynchronous completion.
        /// </summary>
        private Action moveNext;
    }
}
