using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// Result of a fire-and-forget async method; its builder logs what the method throws.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncETVoidMethodBuilder))]
    public struct ETVoid
    {
        /// <summary>
        /// Marks a call that is deliberately not awaited; there is nothing to wait for.
        /// </summary>
        public void Coroutine()
        {
        }
    }
}
