/*
 * Decides at start-up whether asset bundles come from a remote server or from local
 * StreamingAssets, and downloads them through a temporary BundleDownloaderComponent when allowed.
 * Every branch of DownloadBundleAsync, including the error path, ends by loading the
 * "StreamingAssets" manifest bundle into AssetBundleComponent. GetBundleMD5 reports a bundle's
 * hash, preferring a file already in the hotfix resource folder over the value recorded in a
 * version config.
 */
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace ETModel
{
    public static class DownloadAssetBuilderHelper
    {
        public static string BuildRemoteStreamingAssetsUrl(string fileName)
        {
            // Without a loaded global config the bare file name is returned, not a URL; with one,
            // "a.unity3d" becomes GetUrl() + "StreamingAssets/a.unity3d".
            if (GlobalConfigComponent.Instance?.GlobalProto == null)
            {
                return fileName;
            }

            return GlobalConfigComponent.Instance.GlobalProto.GetUrl() + "StreamingAssets/" + fileName;
        }

        public static async Task DownloadBundleAsync()
        {
            // An editor run with a local manifest is checked before IsAsync, so it skips the
            // download even when async loading is on.
            if (ShouldUseLocalStreamingAssets())
            {
                Log.Warning($"[AssetBundle] Using local StreamingAssets (Editor={Define.IsEditor}, IsAsync={Define.IsAsync}). Skip remote download.");
                LoadLocalStreamingAssetsManifest();
                return;
            }

            // With async loading off, no download happens and only the bundles shipped in
            // StreamingAssets are used.
            if (!Define.IsAsync)
            {
                LoadLocalStreamingAssetsManifest();
                return;
            }

            // A failure below is logged; LoadingFinish and the manifest load still run, so start-up
            // goes on with the bundles already here.
            try
            {
                // The using block disposes the downloader before LoadingFinish runs and the
                // manifest is loaded.
                using (BundleDownloaderComponent bundleDownloaderComponent = Game.Scene.AddComponent<BundleDownloaderComponent>())
                {
                    await bundleDownloaderComponent.StartAsync();

                    Log.Warning("[AssetBundle] Start downloading remote resources");
                    Log.Warning("[AssetBundle] Remote base URL: " + GlobalConfigComponent.Instance.GlobalProto.GetUrl() + "StreamingAssets/");
                    Game.System.Run("LoadingBegin");
                    await bundleDownloaderComponent.DownloadAsync();
                }
                Game.System.Run("LoadingFinish");

                LoadLocalStreamingAssetsManifest();
            }
            catch (System.Exception e)
            {
                Log.Warning($"[AssetBundle] DownloadBundleAsync failed: {e}");
                Debug.LogWarning("Download Error：" + e);
                Game.System.Run("LoadingFinish");
                LoadLocalStreamingAssetsManifest();
            }
        }

        public static bool ShouldUseLocalStreamingAssets()
        {
            // Outside the editor this is false, so device builds never take this shortcut.
            return Define.IsEditor && HasLocalStreamingAssetsManifest();
        }

        public static bool HasLocalStreamingAssetsManifest()
        {
            string streamingAssetsPath = Application.streamingAssetsPath;
            // Version.txt counts first; otherwise the manifest bundle file is accepted in either
            // casing, which matters on case-sensitive file systems.
            if (File.Exists(Path.Combine(streamingAssetsPath, "Version.txt")))
            {
                return true;
            }

            return File.Exists(Path.Combine(streamingAssetsPath, "StreamingAssets"))
                || File.Exists(Path.Combine(streamingAssetsPath, "streamingassets"));
        }

        public static void LoadLocalStreamingAssetsManifest()
        {
            // The bundle must be loaded before GetAsset can read the manifest from it; the result
            // goes into the static AssetBundleManifestObject.
            AssetBundleComponent.Instance.LoadOneBundle("StreamingAssets");
            AssetBundleComponent.AssetBundleManifestObject = (AssetBundleManifest)AssetBundleComponent.Instance.GetAsset("StreamingAssets", "AssetBundleManifest");
        }

        public static string GetBundleMD5(VersionConfig streamingVersionConfig, string bundleName)
        {
            // The hotfix resource folder wins over the version config; if neither has the bundle,
            // an empty string is returned.
            string filePath = Path.Combine(PathHelper.AppHotfixResPath, bundleName);
            if (File.Exists(filePath))
            {
                return MD5Helper.CalculateFileMD5(filePath);
            }

            if (streamingVersionConfig != null && streamingVersionConfig.FileInfoDict.ContainsKey(bundleName))
            {
                return streamingVersionConfig.FileInfoDict[bundleName].MD5;
            }

            return "";
        }
    }
}
