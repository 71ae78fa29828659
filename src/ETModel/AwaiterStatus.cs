/*
 * Values reported through IAwaiter.Status: Pending, Succeeded, Faulted and Canceled.
 */
namespace ETModel
{
    public enum AwaiterStatus
    {
        Pending,

        Succeeded,

        Faulted,

        Canceled,
    }
}
