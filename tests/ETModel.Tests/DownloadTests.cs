/*
 * Integration tests for the asset-bundle download path. A python3 HTTP server, or a URL where
 * nothing is listening, supplies a Version.txt and bundles built with TestEnv.
 * DownloadAssetBuilderHelper.DownloadBundleAsync is driven by ticking TestEnv until its task
 * completes. The tests then check which files were written to the hotfix resource folder, which
 * manifest was loaded, and which WebRequest lines appear in env.Output, both as substrings and in
 * order. Further tests cover AssetBundleComponent reference counting, building the remote URL
 * without a config, and the matching of connection-reset errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ETModel;
using UnityEngine;
using Xunit;

namespace ETModel.Tests
{
    /// <summary>
    /// Logs a fixed marker when LoadingBegin fires, so the tests can compare its position in
    /// env.Output with the download log lines.
    /// </summary>
    [Event(EventIdType.LoadingBegin)]
    public class DownloadTestsLoadingBegin : AEvent
    {
        public override void Run() => Log.Info("[Event] LoadingBegin");
    }

    /// <summary>
    /// Logs a fixed marker when LoadingFinish fires; the tests expect it after the last download
    /// result, whether that result succeeded or failed.
    /// </summary>
    [Event(EventIdType.LoadingFinish)]
    public class DownloadTestsLoadingFinish : AEvent
    {
        public override void Run() => Log.Info("[Event] LoadingFinish");
    }

    public class DownloadTests
    {
        /// <summary>A python3 server on a free loopback port ("PORT" in the arguments); killed on Dispose.</summary>
        public sealed class PythonServer : IDisposable
        {
            /// <summary>
            /// The python3 child process; Dispose kills it and waits for it to exit.
            /// </summary>
            private Process process;
            /// <summary>
            /// Loopback port chosen in Start; the tests build request URLs from it.
            /// </summary>
            public int Port;

            /// <summary>
            /// Binds a throwaway listener to port 0 to get a port number, then releases it so
            /// python3 can bind that port; every "PORT" argument is replaced with the number. It
            /// returns once a TCP connect succeeds and disposes the server before rethrowing when
            /// startup fails.
            /// </summary>
            public static PythonServer Start(params string[] args)
            {
                // Port 0 makes the operating system assign a free port, which LocalEndpoint then
                // reports.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                // Released so the python3 process can bind the same port.
                probe.Stop();
                ProcessStartInfo info = new ProcessStartInfo("python3", args.Select(a => a == "PORT" ? port.ToString() : a)) { RedirectStandardOutput = true, RedirectStandardError = true };
                PythonServer server = new PythonServer { process = Process.Start(info), Port = port };
                // Reading the redirected output and error asynchronously keeps the child from
                // blocking on a full pipe.
                server.process.BeginOutputReadLine();
                server.process.BeginErrorReadLine();
                // Polls every 50 ms by opening and closing a TCP connection; the first connection
                // that succeeds means the server is listening.
                for (Stopwatch watch = Stopwatch.StartNew(); ; Thread.Sleep(50))
                {
                    try
                    {
                        new TcpClient("127.0.0.1", port).Dispose();
                        return server;
                    }
                    catch (SocketException) when (watch.ElapsedMilliseconds < 10000 && !server.process.HasExited)
                    {
                    }
                    catch
                    {
                        // Reached by any failure other than a refused connection, or by a refused
                        // connection after 10 seconds or after the process has exited; the process
                        // is disposed before the exception propagates.
                        server.Dispose();
                        throw;
                    }
                }
            }

            /// <summary>
            /// Kills the process and waits for it to exit before the Process handle is released.
            /// </summary>
            public void Dispose()
            {
                this.process.Kill();
                this.process.WaitForExit();
                this.process.Dispose();
            }
        }

        /// <summary>
        /// Writes folder/Version.txt by string concatenation, with Version "2" and one FileInfoDict
        /// entry per tuple keyed by file name. Names and MD5 strings are inserted as they are, so
        /// they must not contain quotes. For example, ("a.unity3d","stale",0) gives
        /// "a.unity3d":{"File":"a.unity3d","MD5":"stale","Size":0}.
        /// </summary>
        public static void WriteVersion(string folder, params (string File, string MD5, long Size)[] files)
        {
            File.WriteAllText(Path.Combine(folder, "Version.txt"), "{\"Version\":\"2\",\"FileInfoDict\":{" + string.Join(",", files.Select(f =>
                $"\"{f.File}\":{{\"File\":\"{f.File}\",\"MD5\":\"{f.MD5}\",\"Size\":{f.Size}}}")) + "}}");
        }

        /// <summary>
        /// Builds a Version.txt entry with the file's real MD5 and Size 0. The first test also uses
        /// it with the remote folder when writing the local Version.txt, so that both sides agree
        /// on that file.
        /// </summary>
        private static (string, string, long) Served(string folder, string file)
        {
            return (file, MD5Helper.CalculateFileMD5(Path.Combine(folder, file)), 0);
        }

        /// <summary>
        /// Counts non-overlapping occurrences as the number of split pieces minus one: "x GET y
        /// GET" split on "GET" gives "x ", " y " and "", so the count is 2.
        /// </summary>
        private static int Count(string text, string part)
        {
            return text.Split(part).Length - 1;
        }

        /// <summary>
        /// Fails the test unless the task ran to completion, that is, without fault or
        /// cancellation; TickUntil advances the frame loop that the task depends on.
        /// </summary>
        private static void Download()
        {
            Task task = DownloadAssetBuilderHelper.DownloadBundleAsync();
            TestEnv.TickUntil(() => task.IsCompleted);
            Assert.True(task.IsCompletedSuccessfully);
        }

        [Fact]
        public void DownloadBundleAsyncFetchesChangedBundlesOverHttpAndLoadsTheManifest()
        {
            using (TestEnv env = new TestEnv())
            using (PythonServer server = PythonServer.Start("-m", "http.server", "PORT", "--bind", "127.0.0.1", "--directory", Path.Combine(env.Root, "Server")))
            {
                // The remote manifest makes a.unity3d depend on b.unity3d and the local one gives
                // it no dependency, so the loaded manifest shows which side it came from.
                string remote = env.ServerFolder, local = Application.streamingAssetsPath;
                TestEnv.Bundle(Path.Combine(remote, "StreamingAssets"), ("AssetBundleManifest", TestEnv.Text("{\"a.unity3d\":[\"b.unity3d\"]}")));
                TestEnv.Bundle(Path.Combine(local, "StreamingAssets"), ("AssetBundleManifest", TestEnv.Text("{\"a.unity3d\":[]}")));
                TestEnv.Bundle(Path.Combine(remote, "a.unity3d"), ("a.txt", TestEnv.Text("new a")));
                TestEnv.Bundle(Path.Combine(remote, "b.unity3d"), ("b.txt", TestEnv.Text("b")));
                WriteVersion(remote, Served(remote, "StreamingAssets"), Served(remote, "a.unity3d"), Served(remote, "b.unity3d"));
                // The local Version.txt has a stale MD5 for a.unity3d and the remote MD5 for
                // b.unity3d, so only a.unity3d differs from the remote version.
                WriteVersion(local, ("a.unity3d", "stale", 0), Served(remote, "b.unity3d"));
                env.WriteGlobalProto($"http://127.0.0.1:{server.Port}/");
                Game.Scene.AddComponent<AssetBundleComponent>();
                Game.Scene.AddComponent<GlobalConfigComponent>();

                Download();

                string url = $"http://127.0.0.1:{server.Port}/PC/StreamingAssets/";
                // a.unity3d is expected byte for byte in the hotfix resource folder, b.unity3d is
                // not written, and the a-on-b dependency proves the remote manifest was loaded.
                Assert.Equal(File.ReadAllBytes(Path.Combine(remote, "a.unity3d")), File.ReadAllBytes(PathHelper.AppHotfixResPath + "a.unity3d"));
                Assert.False(File.Exists(PathHelper.AppHotfixResPath + "b.unity3d"));
                Assert.Equal(new[] { "b.unity3d" }, AssetBundleComponent.AssetBundleManifestObject.GetAllDependencies("a.unity3d"));
                Assert.Contains($"[WebRequest] GET url={url}Version.txt timeout=120s attempt=1/3", env.Output);
                Assert.Contains($"[Log] [WebRequest] DONE url={url}a.unity3d success=True responseCode=200", env.Output);
                string output = env.Output;
                // LoadingBegin must be logged before the bundle GET, and LoadingFinish after the
                // bundle's DONE line.
                Assert.True(output.IndexOf("[Event] LoadingBegin") < output.IndexOf($"GET url={url}a.unity3d"));
                Assert.True(output.IndexOf($"DONE url={url}a.unity3d") < output.IndexOf("[Event] LoadingFinish"));
                // The first run makes three GET requests in total.
                Assert.Equal(3, Count(env.Output, "[WebRequest] GET"));

                // A second run with nothing changed adds exactly one GET and logs no failure, so
                // already downloaded bundles are not fetched again.
                Download();
                Assert.Equal(4, Count(env.Output, "[WebRequest] GET"));
                Assert.DoesNotContain("DownloadBundleAsync failed", env.Output);
            }
        }

        [Fact]
        public void DownloadBundleAsyncLogsOneFailureAfterTheLastTryAndGoesOn()
        {
            using (TestEnv env = new TestEnv())
            {
                // No server is started here, so requests to env.ServerUrl cannot connect; the
                // remote version lists a bundle that the local one lacks.
                WriteVersion(env.ServerFolder, ("gone.unity3d", "0123", 0));
                TestEnv.Bundle(Path.Combine(Application.streamingAssetsPath, "StreamingAssets"), ("AssetBundleManifest", TestEnv.Text("{\"a.unity3d\":[\"b.unity3d\"]}")));
                env.WriteGlobalProto(env.ServerUrl);
                Game.Scene.AddComponent<AssetBundleComponent>();
                Game.Scene.AddComponent<GlobalConfigComponent>();

                Download();
                string url = env.ServerUrl + "PC/StreamingAssets/gone.unity3d";
                // The bundle URL gets three GET lines, matching the "attempt=1/3" form, and only
                // one warning, which carries the last error and comes before LoadingFinish.
                Assert.Equal(3, Count(env.Output, $"[WebRequest] GET url={url}"));
                Assert.Contains($"[Warning] [AssetBundle] DownloadBundleAsync failed: System.Exception: [WebRequest] FAILED url={url} responseCode=0 error=Cannot connect to destination host", env.Output);
                Assert.Contains("[Event] LoadingBegin", env.Output);
                Assert.True(env.Output.IndexOf("DownloadBundleAsync failed") < env.Output.IndexOf("[Event] LoadingFinish"));
                // The local manifest stays loaded despite the failure, and no partial file is left
                // behind.
                Assert.Equal(new[] { "b.unity3d" }, AssetBundleComponent.AssetBundleManifestObject.GetAllDependencies("a.unity3d"));
                Assert.False(File.Exists(PathHelper.AppHotfixResPath + "gone.unity3d"));

                // Port 1 on loopback has nothing listening, so Version.txt itself is expected to
                // fail three times, and the failure count rises to 2.
                GlobalConfigComponent.Instance.GlobalProto.AssetBundleServerUrl = "http://127.0.0.1:1/";
                Download();
                Assert.Equal(3, Count(env.Output, "[WebRequest] GET url=http://127.0.0.1:1/PC/StreamingAssets/Version.txt"));
                Assert.Equal(2, Count(env.Output, "DownloadBundleAsync failed"));
            }
        }

        [Fact]
        public void AssetBundleComponentLoadsDependenciesFirstCountsReferencesAndUnloads()
        {
            using (TestEnv env = new TestEnv())
            {
                string local = Application.streamingAssetsPath;
                // ui.unity3d depends on common.unity3d, and broken.unity3d depends on
                // missing.unity3d, which has no file.
                TestEnv.Bundle(Path.Combine(local, "StreamingAssets"), ("AssetBundleManifest",
                    TestEnv.Text("{\"ui.unity3d\":[\"common.unity3d\"],\"broken.unity3d\":[\"missing.unity3d\"]}")));
                TestEnv.Bundle(Path.Combine(local, "ui.unity3d"), ("panel.txt", TestEnv.Text("panel")));
                TestEnv.Bundle(Path.Combine(local, "common.unity3d"), ("font.txt", TestEnv.Text("font")));
                TestEnv.Bundle(Path.Combine(local, "broken.unity3d"), ("x.txt", TestEnv.Text("x")));
                AssetBundleComponent bundles = Game.Scene.AddComponent<AssetBundleComponent>();
                DownloadAssetBuilderHelper.LoadLocalStreamingAssetsManifest();

                // The async load and then the sync load take ui.unity3d twice, so the first
                // UnloadBundle(…, true) keeps ui loaded; the second removes both ui and its
                // dependency common.
                ETTask loading = bundles.LoadBundleAsync("ui.unity3d");
                TestEnv.TickUntil(() => loading.IsCompleted);
                bundles.LoadBundle("ui.unity3d");
                TextAsset font = (TextAsset)bundles.GetAsset("common.unity3d", "font");
                Assert.Equal("font", font.text);
                bundles.UnloadBundle("ui.unity3d", true);
                Assert.Equal("panel", ((TextAsset)bundles.GetAsset("ui.unity3d", "panel")).text);
                bundles.UnloadBundle("ui.unity3d", true);
                Assert.Throws<KeyNotFoundException>(() => bundles.GetAsset("ui.unity3d", "panel"));
                Assert.Throws<KeyNotFoundException>(() => bundles.GetAsset("common.unity3d", "font"));
                // Unity's overloaded == reports destroyed objects as null, so this shows that
                // unloading with true destroyed the asset fetched earlier.
                Assert.True(font == null);

                bundles.LoadBundle("ui.unity3d");
                TextAsset panel = (TextAsset)bundles.GetAsset("ui.unity3d", "panel");
                // Unloading without the second argument removes the bundle from lookup, but the
                // panel asset fetched before that stays alive.
                bundles.UnloadBundle("ui.unity3d");
                Assert.Throws<KeyNotFoundException>(() => bundles.GetAsset("ui.unity3d", "panel"));
                Assert.True(panel != null);

                // A missing dependency makes LoadBundle throw with the dependency's name, and the
                // broken bundle itself is left unregistered.
                FileNotFoundException missing = Assert.Throws<FileNotFoundException>(() => bundles.LoadBundle("broken.unity3d"));
                Assert.Equal("assets bundle not found: missing.unity3d", missing.Message);
                Assert.Throws<KeyNotFoundException>(() => bundles.GetAsset("broken.unity3d", "x"));
            }
        }

        [Fact]
        public void RemoteUrlWithoutConfigIsTheFileNameAndResetErrorsAreRecognised()
        {
            // With no global config instance, the remote URL is just the file name.
            // IsConnectionResetError is expected to match curl error 56, "connection was reset" in
            // any letter case, and "recv failure". It should reject null, the empty string and a
            // plain connect failure.
            GlobalConfigComponent.Instance = null;
            Assert.Equal("Version.txt", DownloadAssetBuilderHelper.BuildRemoteStreamingAssetsUrl("Version.txt"));

            Assert.True(UnityWebRequestHelper.IsConnectionResetError("curl ERROR 56: x"));
            Assert.True(UnityWebRequestHelper.IsConnectionResetError("The Connection Was Reset"));
            Assert.True(UnityWebRequestHelper.IsConnectionResetError("recv failure: peer"));
            Assert.False(UnityWebRequestHelper.IsConnectionResetError(null));
            Assert.False(UnityWebRequestHelper.IsConnectionResetError(""));
            Assert.False(UnityWebRequestHelper.IsConnectionResetError("Cannot connect to destination host"));
        }
    }
}
