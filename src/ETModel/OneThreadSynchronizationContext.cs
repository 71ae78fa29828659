using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ETModel
{
    /// <summary>
    /// Continuations posted from any thread wait in a queue that Update runs on the main thread.
    /// </summary>
    public class OneThreadSynchronizationContext : SynchronizationContext
    {
        public static OneThreadSynchronizationContext Instance { get; } = new OneThreadSynchronizationContext();

        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public void Update()
        {
            while (this.queue.TryDequeue(out Action action))
            {
                action();
            }
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            this.queue.Enqueue(() => callback(state));
        }
    }
}
