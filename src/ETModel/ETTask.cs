/*
 * A task value without a result: a null awaiter means it has already succeeded, otherwise every
 * member forwards to the IAwaiter, such as an ETTaskCompletionSource. GetAwaiter returns the
 * struct itself, so it serves as both task and awaiter.
 */
using System;
using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// Awaitable result of an async ETTask method; without a completion source it is already done.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncETTaskMethodBuilder))]
    public readonly struct ETTask : IAwaiter
    {
        /// <summary>
        /// default(ETTask) has no awaiter, so it is done and GetResult does nothing.
        /// </summary>
        public static ETTask CompletedTask => default(ETTask);

        private readonly IAwaiter awaiter;

        public ETTask(IAwaiter awaiter)
        {
            this.awaiter = awaiter;
        }

        public AwaiterStatus Status => this.awaiter?.Status ?? AwaiterStatus.Succeeded;

        public bool IsCompleted => this.awaiter?.IsCompleted ?? true;

        public ETTask GetAwaiter()
        {
            return this;
        }

        public void GetResult()
        {
            this.awaiter?.GetResult();
        }

        public void OnCompleted(Action continuation)
        {
            if (this.awaiter == null)
            {
                // With no awaiter the continuation runs at once, on the caller's stack.
                continuation();
                return;
            }
            this.awaiter.OnCompleted(continuation);
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            this.OnCompleted(continuation);
        }
    }
}
