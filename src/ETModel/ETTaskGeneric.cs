/*
 * A task value with a result: the first constructor holds a value that is ready at once, the
 * second waits on an ETTaskCompletionSource<T>. Like ETTask, it is its own awaiter, and a null
 * source means completed.
 */
using System;
using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// Holds either a result known at once or the completion source that will give it.
    /// </summary>
    [AsyncMethodBuilder(typeof(ETAsyncTaskMethodBuilder<>))]
    public readonly struct ETTask<T> : IAwaiter<T>
    {
        private readonly T result;
        private readonly ETTaskCompletionSource<T> tcs;

        public ETTask(T result)
        {
            this.result = result;
            this.tcs = null;
        }

        public ETTask(ETTaskCompletionSource<T> tcs)
        {
            this.result = default(T);
            this.tcs = tcs;
        }

        public AwaiterStatus Status => this.tcs?.Status ?? AwaiterStatus.Succeeded;

        public bool IsCompleted => this.tcs?.IsCompleted ?? true;

        public ETTask<T> GetAwaiter()
        {
            return this;
        }

        public T GetResult()
        {
            // For example, new ETTask<int>(5).GetResult() returns 5 without a source; with a
            // source, a fault or cancellation is rethrown instead of a value being returned.
            return this.tcs == null ? this.result : this.tcs.GetResult();
        }

        /// <summary>
        /// The explicit IAwaiter form lets callers that expect no result still wait on it,
        /// discarding the value.
        /// </summary>
        void IAwaiter.GetResult()
        {
            this.GetResult();
        }

        public void OnCompleted(Action continuation)
        {
            if (this.tcs == null)
            {
                continuation();
                return;
            }
            this.tcs.OnCompleted(continuation);
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            this.OnCompleted(continuation);
        }
    }
}
