/*
 * Awaiter contract that adds a status and result retrieval to the completion interfaces; the
 * generic form hides GetResult with a typed return value.
 */
using System.Runtime.CompilerServices;

namespace ETModel
{
    public interface IAwaiter: ICriticalNotifyCompletion, INotifyCompletion
    {
        AwaiterStatus Status { get; }
        
        bool IsCompleted { get; }

        void GetResult();
    }

    public interface IAwaiter<out T>: IAwaiter, ICriticalNotifyCompletion, INotifyCompletion
    {
        new T GetResult();
    }
}
