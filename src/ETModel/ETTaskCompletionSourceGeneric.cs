namespace ETModel
{
    /// <summary>
    /// The generic form keeps the value given to TrySetResult for the awaiting method.
    /// </summary>
    public class ETTaskCompletionSource<T> : ETTaskCompletionSource, IAwaiter<T>
    {
        private T value;

        public new ETTask<T> Task => new ETTask<T>(this);

        public bool TrySetResult(T result)
        {
            if (this.IsCompleted)
            {
                return false;
            }

            this.value = result;
            return this.TryComplete(AwaiterStatus.Succeeded, null);
        }

        public new T GetResult()
        {
            base.GetResult();
            return this.value;
        }
    }
}
