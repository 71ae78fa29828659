using UnityEngine;

namespace ETModel
{
    public static class AssetBundleHelper
    {
        public static string ToABExtension(string name)
        {
            return name.ToLower() + ".unity3d";
        }

        /// <summary>
        /// Lets async methods await an engine operation; they resume when it is done.
        /// </summary>
        public static ETTaskCompletionSource GetAwaiter(this AsyncOperation operation)
        {
            ETTaskCompletionSource tcs = new ETTaskCompletionSource();
            operation.completed += _ => tcs.TrySetResult();
            return tcs;
        }
    }
}
