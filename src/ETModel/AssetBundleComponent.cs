/*
 * Keeps one ABInfo per loaded bundle name in a dictionary, with a reference count that loads raise
 * and unloads lower. Dependencies come from the manifest in AssetBundleManifestObject; until it is
 * set, every bundle is treated as having none, which is how the manifest bundle itself can be
 * loaded through LoadOneBundle. Awake publishes the component as Instance for static callers such
 * as AstarComponent.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Loads bundles (their manifest dependencies first) and counts their references; a downloaded
    /// copy in PathHelper.AppHotfixResPath wins over the one in StreamingAssets.
    /// </summary>
    public class AssetBundleComponent : Component, IAwake
    {
        public static AssetBundleComponent Instance { get; private set; }

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        private readonly Dictionary<string, ABInfo> bundles = new Dictionary<string, ABInfo>();

        public void Awake()
        {
            Instance = this;
        }

        private static string[] GetDependencies(string assetBundleName)
        {
            return AssetBundleManifestObject?.GetAllDependencies(assetBundleName) ?? new string[0];
        }

        private static string GetBundlePath(string assetBundleName)
        {
            string path = Path.Combine(PathHelper.AppHotfixResPath, assetBundleName);
            return File.Exists(path) ? path : Path.Combine(Application.streamingAssetsPath, assetBundleName);
        }

        public void LoadBundle(string assetBundleName)
        {
            foreach (string dependency in GetDependencies(assetBundleName))
            {
                this.LoadOneBundle(dependency);
            }
            this.LoadOneBundle(assetBundleName);
        }

        public void LoadOneBundle(string assetBundleName)
        {
            // A bundle already in the dictionary is not read from disk again; only its count goes
            // up.
            if (this.AddReference(assetBundleName))
            {
                return;
            }
            this.AddBundle(assetBundleName, AssetBundle.LoadFromFile(GetBundlePath(assetBundleName)));
        }

        public async ETTask LoadBundleAsync(string assetBundleName)
        {
            foreach (string dependency in GetDependencies(assetBundleName))
            {
                await this.LoadOneBundleAsync(dependency);
            }
            await this.LoadOneBundleAsync(assetBundleName);
        }

        private async ETTask LoadOneBundleAsync(string assetBundleName)
        {
            if (this.AddReference(assetBundleName))
            {
                return;
            }
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(GetBundlePath(assetBundleName));
            // While this awaits, another call for the same name can pass the first check and start
            // its own load, so the dictionary is checked again once the request is done.
            await request;
            if (this.AddReference(assetBundleName))
            {
                // Another load of the same bundle finished first.
                request.assetBundle?.Unload(false);
                return;
            }
            // If the file could not be loaded, request.assetBundle is null and AddBundle throws
            // FileNotFoundException out of the awaited task.
            this.AddBundle(assetBundleName, request.assetBundle);
        }

        private bool AddReference(string assetBundleName)
        {
            if (!this.bundles.TryGetValue(assetBundleName, out ABInfo abInfo))
            {
                return false;
            }
            ++abInfo.RefCount;
            return true;
        }

        private void AddBundle(string assetBundleName, AssetBundle assetBundle)
        {
            if (assetBundle == null)
            {
                throw new FileNotFoundException($"assets bundle not found: {assetBundleName}");
            }
            // ABInfo instances are fetched from Game.ObjectPool and keep the name and the bundle
            // together.
            ABInfo abInfo = Game.ObjectPool.Fetch<ABInfo>();
            abInfo.Awake(assetBundleName, assetBundle);
            this.bundles.Add(assetBundleName, abInfo);
        }

        public Object GetAsset(string bundleName, string prefab)
        {
            if (!this.bundles.TryGetValue(bundleName, out ABInfo abInfo))
            {
                throw new KeyNotFoundException($"not found bundle: {bundleName}");
            }
            return abInfo.AssetBundle.LoadAsset(prefab);
        }

        /// <summary>
        /// Drops one reference of the bundle and of its dependencies; at zero the bundle is
        /// unloaded, with its loaded assets when unloadAll is set.
        /// </summary>
        public void UnloadBundle(string assetBundleName, bool unloadAll = false)
        {
            // The bundle is released first and its dependencies after, the reverse of the order
            // LoadBundle takes them in.
            this.UnloadOneBundle(assetBundleName, unloadAll);
            foreach (string dependency in GetDependencies(assetBundleName))
            {
                this.UnloadOneBundle(dependency, unloadAll);
            }
        }

        private void UnloadOneBundle(string assetBundleName, bool unloadAll)
        {
            // A name not in the dictionary is ignored, so unloading an unknown or already released
            // bundle does nothing.
            if (!this.bundles.TryGetValue(assetBundleName, out ABInfo abInfo))
            {
                return;
            }
            if (--abInfo.RefCount > 0)
            {
                return;
            }
            this.bundles.Remove(assetBundleName);
            // IsUnloadTrue is set just before Dispose, which carries the unloadAll choice into the
            // release.
            abInfo.IsUnloadTrue = unloadAll;
            abInfo.Dispose();
        }

        public override void Dispose()
        {
            // The IsDisposed check comes before base.Dispose, which sets it, so a second Dispose
            // cannot dispose the remaining ABInfo objects twice.
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();

            // Every remaining bundle is disposed whatever its count.
            foreach (ABInfo abInfo in this.bundles.Values)
            {
                abInfo.Dispose();
            }
            this.bundles.Clear();
        }
    }
}
