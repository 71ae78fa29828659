/*
 * Finds and fetches the bundles that differ from the local copies. StartAsync must run first: it
 * reads the remote Version.txt and fills the bundles queue with each file whose recorded MD5
 * differs from what GetBundleMD5 gives for it. DownloadAsync then drains that queue, writing each
 * file into the hotfix folder that AssetBundleComponent checks before StreamingAssets. Both fetch
 * through GetAsync.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;

namespace ETModel
{
    /// <summary>
    /// Compares the remote Version.txt with the local bundles and downloads the changed ones into
    /// PathHelper.AppHotfixResPath.
    /// </summary>
    public class BundleDownloaderComponent : Component
    {
        private readonly Queue<string> bundles = new Queue<string>();

        public async ETTask StartAsync()
        {
            string remoteUrl = DownloadAssetBuilderHelper.BuildRemoteStreamingAssetsUrl("Version.txt");
            VersionConfig remoteVersionConfig = JsonHelper.FromJson<VersionConfig>(System.Text.Encoding.UTF8.GetString(await GetAsync(remoteUrl)));

            // The packaged Version.txt may be missing; the config then stays null, and
            // GetBundleMD5 compares against the hotfix folder only, or else an empty string.
            VersionConfig streamingVersionConfig = null;
            string localPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, "Version.txt");
            if (File.Exists(localPath))
            {
                streamingVersionConfig = JsonHelper.FromJson<VersionConfig>(File.ReadAllText(localPath));
            }

            foreach (FileVersionInfo fileVersionInfo in remoteVersionConfig.FileInfoDict.Values)
            {
                if (fileVersionInfo.MD5 == DownloadAssetBuilderHelper.GetBundleMD5(streamingVersionConfig, fileVersionInfo.File))
                {
                    continue;
                }
                this.bundles.Enqueue(fileVersionInfo.File);
            }
        }

        public async ETTask DownloadAsync()
        {
            Directory.CreateDirectory(PathHelper.AppHotfixResPath);
            while (this.bundles.Count > 0)
            {
                // A file is dequeued before it is fetched, so when GetAsync throws, that file has
                // already left the queue and the exception ends the loop.
                string fileName = this.bundles.Dequeue();
                byte[] data = await GetAsync(DownloadAssetBuilderHelper.BuildRemoteStreamingAssetsUrl(fileName));
                File.WriteAllBytes(Path.Combine(PathHelper.AppHotfixResPath, fileName), data);
            }
        }

        /// <summary>
        /// Tries a GET up to DefaultMaxRetries times and throws after the last failure.
        /// </summary>
        private static async ETTask<byte[]> GetAsync(string url)
        {
            int timeout = UnityWebRequestHelper.DefaultTimeoutSeconds;
            int maxAttempts = UnityWebRequestHelper.DefaultMaxRetries;
            // The loop has no exit condition; it ends by returning the data or by throwing. With
            // DefaultMaxRetries 3, attempts 1 and 2 fail and retry and attempt 3 throws; a value
            // of 1 or less gives a single attempt.
            for (int attempt = 1; ; ++attempt)
            {
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    request.timeout = timeout;
                    UnityWebRequestHelper.LogRequestStart("GET", url, timeout, attempt, maxAttempts);
                    await request.SendWebRequest();
                    bool success = !request.isNetworkError && !request.isHttpError;
                    UnityWebRequestHelper.LogRequestResult(request, url, success);
                    if (success)
                    {
                        return request.downloadHandler.data;
                    }
                    if (attempt >= maxAttempts)
                    {
                        // The exception is built inside the using block, while the request and its
                        // error details have not yet been disposed.
                        throw UnityWebRequestHelper.BuildFailureException(request, url);
                    }
                }
            }
        }
    }
}
