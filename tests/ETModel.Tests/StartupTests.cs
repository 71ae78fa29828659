/*
 * Tests client startup and the frame loop, ETTask async behaviour, and the log filter. The startup
 * tests add Init to a GameObject and tick until startup ends or fails. They then check the scene's
 * components, that frame callbacks reach components and hotfix events, and that pause and quit
 * reach the hotfix listeners. The ETTask tests use small async helpers that finish at once, after
 * a completion source is set, with an exception, or cancelled. CountingComponent records how often
 * Game.System calls each lifecycle interface.
 */
using System;
using System.IO;
using ETModel;
using ILRuntime.Runtime.Intepreter;
using UnityEngine;
using Xunit;

namespace ETModel.Tests
{
    /// <summary>
    /// Found by TestEnv's Hotfix type registration, so Game.System drives its callbacks.
    /// </summary>
    public class CountingComponent : Component, IStart, IUpdate, IFixedUpdate, ILateUpdate
    {
        public int Starts, Updates, FixedUpdates, LateUpdates;

        public void Start() => ++this.Starts;
        public void Update() => ++this.Updates;
        public void FixedUpdate() => ++this.FixedUpdates;
        public void LateUpdate() => ++this.LateUpdates;
    }

    public class StartupTests
    {
        [Fact]
        public void InitStartsTheClientDrivesFramesPausesAndQuits()
        {
            using (TestEnv env = new TestEnv())
            {
                // Gives Init a code bundle and version list to download from a file URL.
                env.ServeHotfix();
                int hotfixUpdates = 0, backgrounds = 0, quits = 0;
                // These counters show that the loaded hotfix code raises its per-frame, background
                // and quit events; the test waits for the first Hotfix.Update.
                Game.EventManager.AddListener("Hotfix.Update", () => ++hotfixUpdates);
                Game.EventManager.AddListener("Hotfix.Background", () => ++backgrounds);
                Game.EventManager.AddListener("Hotfix.Quit", () => ++quits);

                GameObject go = new GameObject("Init");
                go.AddComponent<Init>();
                TestEnv.TickUntil(() => hotfixUpdates > 0);

                Assert.Same(Init.instance, go.GetComponent<Init>());
                Assert.Equal(-1, Screen.sleepTimeout);
                Assert.Same(go.GetComponent<Init>(), Game.Scene.GetComponent<GlobalComponent>().Init);
                Assert.NotNull(Game.Scene.GetComponent<NetworkComponent>());
                Assert.NotNull(Game.Scene.GetComponent<MessageDispatherComponent>());
                Assert.NotNull(Game.Scene.GetComponent<MobileFastShadowComponent>());
                Assert.Same(AstarComponent.Instance, Game.Scene.GetComponent<AstarComponent>());
                // The address comes from the GlobalProto.txt that TestEnv writes.
                Assert.Equal("127.0.0.1:10002", GlobalConfigComponent.Instance.GlobalProto.Address);
                Assert.True(File.Exists(Path.Combine(PathHelper.AppHotfixResPath, "code.unity3d")));
                Assert.Contains("Hot Update Completed", env.Output);
                Assert.NotNull(AssetBundleComponent.AssetBundleManifestObject);

                CountingComponent counting = Game.Scene.AddComponent<CountingComponent>();
                TimerComponent timers = Game.Scene.GetComponent<TimerComponent>();
                // Two frames: Start runs once, and each per-frame callback runs twice.
                TestEnv.Tick(2);
                Assert.Equal((1, 2, 2, 2), (counting.Starts, counting.Updates, counting.FixedUpdates, counting.LateUpdates));

                // A pause followed by a resume raises the background event once.
                Player.Pause(true);
                Player.Pause(false);
                Assert.Equal(1, backgrounds);

                // Quit raises the quit event and disposes the scene's components, which removes
                // the TimerComponent.
                Player.Quit();
                Assert.Equal(1, quits);
                Assert.True(counting.IsDisposed && timers.IsDisposed);
                Assert.Null(Game.Scene.GetComponent<TimerComponent>());
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void InitLogsAFailedStepAndKeepsTheFramesGoing()
        {
            using (TestEnv env = new TestEnv())
            {
                // Without ServeHotfix there is no manifest bundle and the bundle URL points at
                // port 1. Init logs the failed step as a warning, and the frame loop still updates
                // components.
                GameObject go = new GameObject("Init");
                go.AddComponent<Init>();
                TestEnv.TickUntil(() => env.Output.Contains("Init:"));

                Assert.Contains("DownloadBundleAsync failed", env.Output);
                Assert.Contains("[Warning] Init:System.IO.FileNotFoundException: assets bundle not found: StreamingAssets", env.Output);
                CountingComponent counting = Game.Scene.AddComponent<CountingComponent>();
                TestEnv.Tick();
                Assert.Equal(1, counting.Updates);
                UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>
        /// Has no await, so the returned task is already complete.
        /// </summary>
        private static async ETTask<int> Now(int value)
        {
            return value;
        }

        private static async ETTask<int> AfterAwait(ETTaskCompletionSource<int> tcs)
        {
            // Completes only once tcs is set, and adds 1 to its result.
            return await tcs.Task + 1;
        }

        private static async ETTask ThrowAfterAwait(ETTaskCompletionSource tcs)
        {
            // The exception thrown after this await ends up in the returned task instead of
            // escaping to the caller.
            await tcs.Task;
            throw new InvalidOperationException("thrown after await");
        }

        /// <summary>
        /// Turns a task's outcome into "none" or the name of the exception type it raised.
        /// </summary>
        private static async ETTask<string> Catch(ETTask task)
        {
            try
            {
                await task;
                return "none";
            }
            catch (Exception e)
            {
                return e.GetType().Name;
            }
        }

        private static async ETVoid ThrowVoid()
        {
            // CompletedTask continues at once, so the throw happens inside the Coroutine call and
            // is logged before that call returns.
            await ETTask.CompletedTask;
            throw new InvalidOperationException("lost in ETVoid");
        }

        [Fact]
        public void ETTaskCompletesAtOnceAfterAnAwaitWithAnExceptionOrCancelled()
        {
            ETTask<int> now = Now(5);
            Assert.True(now.IsCompleted);
            Assert.Equal(5, now.GetResult());

            ETTaskCompletionSource<int> source = new ETTaskCompletionSource<int>();
            ETTask<int> later = AfterAwait(source);
            Assert.False(later.IsCompleted);
            source.TrySetResult(1);
            // Gives 2 with no ticks in between: the continuation runs inside TrySetResult.
            Assert.Equal(2, later.GetResult());

            ETTaskCompletionSource failing = new ETTaskCompletionSource();
            ETTask<string> caught = Catch(ThrowAfterAwait(failing));
            failing.TrySetResult();
            Assert.Equal(nameof(InvalidOperationException), caught.GetResult());

            ETTaskCompletionSource cancelled = new ETTaskCompletionSource();
            ETTask<string> caughtCancel = Catch(cancelled.Task);
            // Cancellation reaches the awaiter as OperationCanceledException, and a finished
            // source refuses a later TrySetResult.
            cancelled.TrySetCanceled();
            Assert.Equal(AwaiterStatus.Canceled, cancelled.Status);
            Assert.Equal(nameof(OperationCanceledException), caughtCancel.GetResult());
            Assert.False(cancelled.TrySetResult());
        }

        [Fact]
        public void ETVoidExceptionIsLogged()
        {
            using (TestEnv env = new TestEnv())
            {
                ThrowVoid().Coroutine();
                Assert.Contains("lost in ETVoid", env.Output);
                Assert.Contains("[Error]", env.Output);
            }
        }

        [Fact]
        public void ErrorFilterDropsFailedToRemoveEventAndTagsInterpreterExceptions()
        {
            using (TestEnv env = new TestEnv())
            {
                // The filter must already be installed on Unity's logger when the environment is
                // set up.
                Assert.IsType<FilteredLogHandler>(Debug.unityLogger.logHandler);
                // Both LogError and a direct error-level LogFormat with this text are dropped; the
                // warning with the same text still passes.
                Debug.LogError("Failed to remove event");
                Debug.unityLogger.logHandler.LogFormat(LogType.Error, null, "Failed to remove event");
                Debug.LogWarning("Failed to remove event");
                Debug.LogError("another error");
                // The inner ILRuntimeException is logged with an [ILRuntime] tag, and the outer
                // exception's message does not appear.
                Debug.LogException(new Exception("outer", new ILRuntimeException("inside the interpreter", null)));
                Debug.LogException(new InvalidOperationException("plain"));

                string[] lines = env.Output.Split('\n');
                Assert.DoesNotContain("[Error] Failed to remove event", lines);
                Assert.Contains("[Warning] Failed to remove event", env.Output);
                Assert.Contains("[Error] another error", env.Output);
                Assert.Contains("[Error] [ILRuntime]\nILRuntime.Runtime.Intepreter.ILRuntimeException: inside the interpreter", env.Output);
                Assert.DoesNotContain("outer", env.Output);
                Assert.Contains("[Context] Unity LogException", env.Output);
            }
        }
    }
}
