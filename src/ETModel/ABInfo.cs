/*
 * Holds one loaded AssetBundle under a name, with a reference count that Awake sets to 1. Dispose
 * unloads the bundle using IsUnloadTrue as the unload mode, then sets that flag back to true.
 */
using System;
using UnityEngine;

namespace ETModel
{
    public class ABInfo : Component, IAwake<string, AssetBundle>
    {
        public string Name { get; private set; }

        public int RefCount { get; set; }

        public bool IsUnloadTrue { get; set; }

        //加载AB的结果
        public AssetBundle AssetBundle { get; private set; }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();
            
            if (this.AssetBundle != null)
            {
                // 场景未切换, 就卸载了AB，那AB下的资源都是在使用的，就会出现一片紫色(shader丢失)
                try
                {
                    // IsUnloadTrue is Unity's unloadAllLoadedObjects argument: true also destroys
                    // assets already loaded from the bundle, while false leaves them in memory.
                    this.AssetBundle.Unload(IsUnloadTrue);
                }
                catch (Exception)
                {
                    //android上会抛ab已经加载的异常，因为切换到其他场景引起的，因为重新加载ab一遍
                    //AssetBundleComponent的Update会重新加载一遍
                }
            }

            // After any disposal the flag is true again, so a caller that wants a partial unload
            // must set it to false before each Dispose.
            IsUnloadTrue = true;
        }

        public void Awake(string name, AssetBundle ab)
        {
            this.Name = name;
            this.AssetBundle = ab;
            this.RefCount = 1;
        }
    }
}
