/*
 * Unity entry point that starts the framework. Start sets player options and launches InitStart.
 * InitStart installs the single-thread synchronization context, registers the model types, adds
 * the core scene components, awaits the bundle download, then adds AstarComponent and loads the
 * hotfix assembly. Unity's update, pause and quit callbacks then forward first to the hotfix
 * delegates and then to Game.System.
 */
using System.Threading;
using DG.Tweening;
using UnityEngine;

namespace ETModel
{
    public class Init : MonoBehaviour
    {
        [HeaderAttribute("SDK")]
        public E_SDK e_SDK;
        
        /// <summary>
        /// Assigned in Start, so it is null until this component's Start has run.
        /// </summary>
        public static  Init instance;
        public bool IsAsync;
        
        public void Start()
        {
            instance = this;
            
            //关闭垂直同步
            QualitySettings.vSyncCount = 0;
			
            //屏幕常亮
            Screen.sleepTimeout = -1;
            Application.runInBackground = true;
            this.InitStart().Coroutine();
        }

        public async ETVoid InitStart()
        {
            // The object outlives scene loads, so the forwarding callbacks below keep running
            // after a scene change.
            DontDestroyOnLoad(gameObject);

            try
            {
                // Installed before the first await, so work posted to it runs when Update pumps
                // OneThreadSynchronizationContext each frame.
                SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);

                Game.System.AddTypes(DLLType.Model, typeof(Init).Assembly);
                
                Game.Scene.AddComponent<GlobalComponent, MonoBehaviour>(this);
                
                Game.Scene.AddComponent<TimerComponent>();
                Game.Scene.AddComponent<OpcodeTypeComponent>();
				Game.Scene.AddComponent<NetworkComponent>();
				Game.Scene.AddComponent<MessageDispatherComponent>();
                
                Game.Scene.AddComponent<AssetBundleComponent>();
                
                Game.Scene.AddComponent<ResourcesComponent>();

                Game.Scene.AddComponent<GlobalConfigComponent>();

                Game.Scene.AddComponent<AudioComponent>();
                Game.Scene.AddComponent<MobileFastShadowComponent>();
                Log.DebugBrown("Loading Hot Update");
                
                // The A* component and the hotfix load follow the download. An exception anywhere
                // in the try skips the remaining steps and is only logged as a warning.
                await DownloadAssetBuilderHelper.DownloadBundleAsync();

                Game.Scene.AddComponent<AstarComponent>();
                
                Game.Hotfix.LoadHotfixAssembly();
             
                Debug.Log("Hot Update Completed");
            }
            catch (System.Exception e)
            {
                Log.Warning(string.Format("Init:{0}", e.ToString()));
            }
        }

        /// <summary>
        /// Runs one callback and logs any exception under the context label, so a failing stage
        /// does not stop the later stages in the same Unity callback. A null action is skipped.
        /// </summary>
        private static void SafeInvoke(string context, System.Action action)
        {
            if (action == null)
            {
                return;
            }

            try
            {
                action.Invoke();
            }
            catch (System.Exception exception)
            {
                ILRuntimeExceptionLogHelper.LogWarning(exception, context);
            }
        }

        private void Update()
        {
            // The synchronization context is pumped first, so continuations queued from async work
            // run before this frame's hotfix and system updates.
            SafeInvoke("Init.OneThreadSynchronizationContext.Update", () => OneThreadSynchronizationContext.Instance.Update());
            SafeInvoke("Init.Hotfix.Update", () => Game.Hotfix.Update?.Invoke());
            SafeInvoke("Init.GameSystem.Update", () => Game.System?.Update());
        }

        private void FixedUpdate()
        {
            SafeInvoke("Init.Hotfix.FixedUpdate", () => Game.Hotfix.FixedUpdate?.Invoke());
            SafeInvoke("Init.GameSystem.FixedUpdate", () => Game.System?.FixedUpdate());
        }

        private void LateUpdate()
        {
            SafeInvoke("Init.Hotfix.LateUpdate", () => Game.Hotfix.LateUpdate?.Invoke());
            SafeInvoke("Init.GameSystem.LateUpdate", () => Game.System?.LateUpdate());
        }

        private void OnApplicationPause(bool pause)
        {
            // pause true is reported as going to the background and false as returning to the
            // foreground. Hotfix runs before Game.System in both cases.
            if (pause)
            {
                Game.Hotfix.OnApplicationBackground?.Invoke();
                Game.System?.OnApplicationBackground();
            }
            else
            {
                Game.Hotfix.OnApplicationForeground?.Invoke();
                Game.System?.OnApplicationForeground();
            }
        }

        private void OnApplicationQuit()
        {
            Game.Hotfix.OnApplicationQuit?.Invoke();
            Game.System?.OnApplicationQuit();
            // The object pool is cleared before the scene is disposed. Both happen after the
            // hotfix and system have been told about the quit.
            Game.ObjectPool.Clear();
            Game.Scene?.Dispose();
        }
    }
}
