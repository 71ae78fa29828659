/*
 * Holds the state behind an ETTask: a status that leaves Pending only once, a captured exception
 * for Faulted and Canceled, and the continuations waiting on it. TryComplete is the single point
 * where the status changes and waiting code resumes.
 */
using System;
using System.Runtime.ExceptionServices;

namespace ETModel
{
    /// <summary>
    /// Completed once, by TrySetResult, TrySetException or TrySetCanceled; the continuation of the
    /// awaiting method runs at that moment, or at once when it is added after completion.
    /// </summary>
    public class ETTaskCompletionSource : IAwaiter
    {
        private Action continuation;
        private ExceptionDispatchInfo exception;

        public AwaiterStatus Status { get; private set; }

        public bool IsCompleted => this.Status != AwaiterStatus.Pending;

        public ETTask Task => new ETTask(this);

        public void GetResult()
        {
            switch (this.Status)
            {
                case AwaiterStatus.Succeeded:
                    return;
                case AwaiterStatus.Pending:
                    // Reading the result before completion is an error rather than a wait.
                    throw new InvalidOperationException("ETTask is not completed");
                default:
                    // Throw rethrows the captured exception with its original stack trace;
                    // TrySetCanceled always supplies one, a new OperationCanceledException when it
                    // is given none.
                    this.exception.Throw();
                    return;
            }
        }

        public bool TrySetResult()
        {
            return this.TryComplete(AwaiterStatus.Succeeded, null);
        }

        public bool TrySetException(Exception e)
        {
            return this.TryComplete(AwaiterStatus.Faulted, e);
        }

        public bool TrySetCanceled(OperationCanceledException e = null)
        {
            return this.TryComplete(AwaiterStatus.Canceled, e ?? new OperationCanceledException());
        }

        protected bool TryComplete(AwaiterStatus status, Exception e)
        {
            if (this.Status != AwaiterStatus.Pending)
            {
                return false;
            }

            this.Status = status;
            this.exception = e == null ? null : ExceptionDispatchInfo.Capture(e);
            // Status is set before the continuation runs, so resumed code calling GetResult sees
            // the final state; the field is cleared first so the delegates are invoked only once.
            Action action = this.continuation;
            this.continuation = null;
            action?.Invoke();
            return true;
        }

        public void OnCompleted(Action action)
        {
            if (this.IsCompleted)
            {
                action();
                return;
            }

            // The += combines delegates, so several awaiters on one source all resume, in the
            // order they were added.
            this.continuation += action;
        }

        public void UnsafeOnCompleted(Action action)
        {
            this.OnCompleted(action);
        }
    }
}
