using System;
using System.IO;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Loads the hot-update assembly from the code bundle and starts it; the hot-update code sets
    /// the frame and application hooks that Init calls.
    /// </summary>
    public sealed class Hotfix
    {
        private ILRuntime.Runtime.Enviorment.AppDomain appDomain;

        private IStaticMethod start;

        public Action Update;
        public Action FixedUpdate;
        public Action LateUpdate;
        public Action OnApplicationBackground;
        public Action OnApplicationForeground;
        public Action OnApplicationQuit;

        public void LoadHotfixAssembly()
        {
            AssetBundleComponent.Instance.LoadBundle("code.unity3d");
            TextAsset code = (TextAsset)AssetBundleComponent.Instance.GetAsset("code.unity3d", "Hotfix.dll");

            this.appDomain = new ILRuntime.Runtime.Enviorment.AppDomain();
            this.appDomain.LoadAssembly(new MemoryStream(code.bytes));
            ILHelper.InitILRuntime(this.appDomain);

            this.start = new ILStaticMethod(this.appDomain, "ETHotfix.Init", "Start", 0);
            this.start.Run();
        }
    }
}
