/*
 * Tests UpLoadFiles. StartUp compares the local release Version.txt with the server's and copies
 * changed bundles into UpdateResources, and Start2Oss then uploads that folder. The upload target
 * is an OSS-style HTTP server run from a Python script. Tool builds the folders, version lists and
 * component for one scenario, and Stored maps a file name to where that server keeps it. The tests
 * call StartUp, wait for its log line, and then call Start2Oss.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;
using UnityEngine;
using Xunit;
using PythonServer = ETModel.Tests.DownloadTests.PythonServer;

namespace ETModel.Tests
{
    public class UploadTests
    {
        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time. The search walks up
        /// from the output folder first, then from the source folder, to find stubs/oss-server.py.
        /// </summary>
        private static string OssServer([CallerFilePath] string source = "")
        {
            foreach (string start in new[] { AppContext.BaseDirectory, source })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "stubs", "oss-server.py")))
                    {
                        return Path.Combine(dir.FullName, "stubs", "oss-server.py");
                    }
                }
            }
            throw new FileNotFoundException("stubs/oss-server.py");
        }

        private static PythonServer StartOss(TestEnv env)
        {
            // Uses the PythonServer helper from DownloadTests, with the bucket data kept under
            // env.Root/Oss.
            return PythonServer.Start(OssServer(), "PORT", Path.Combine(env.Root, "Oss"));
        }

        /// <summary>Release/PC/StreamingAssets holds a changed a.unity3d, an unchanged b.unity3d and a new d.unity3d; c.unity3d is only in its Version.txt.</summary>
        private static UpLoadFiles Tool(TestEnv env, int ossPort)
        {
            // dataPath becomes Root/Client/Assets, and GlobalProto goes into its Resources folder.
            // The asserts below show the tool resolving its relative paths against env.Root.
            Application.dataPath = Directory.CreateDirectory(Path.Combine(env.Root, "Client", "Assets", "Resources")).Parent.FullName;
            env.WriteGlobalProto(env.ServerUrl);
            Game.Scene.AddComponent<GlobalConfigComponent>();
            string source = Directory.CreateDirectory(Path.Combine(env.Root, "Release", "PC", "StreamingAssets")).FullName;
            File.WriteAllText(Path.Combine(source, "a.unity3d"), "new a");
            File.WriteAllText(Path.Combine(source, "b.unity3d"), "b");
            File.WriteAllText(Path.Combine(source, "d.unity3d"), "d");
            // Local a has no MD5 matching the server's old one, b's MD5 matches the server, c is
            // listed on both sides, and d exists only locally. The expected copies are therefore a
            // and d.
            DownloadTests.WriteVersion(source, ("a.unity3d", "", 5), ("b.unity3d", "", 1), ("c.unity3d", "c-md5", 1), ("d.unity3d", "", 1));
            DownloadTests.WriteVersion(env.ServerFolder, ("a.unity3d", "old-md5", 2048),
                ("b.unity3d", MD5Helper.CalculateFileMD5(Path.Combine(source, "b.unity3d")), 1), ("c.unity3d", "c-md5", 1));
            // This stale file has to be gone from UpdateResources after the first tick, as the
            // Empty assert checks.
            File.WriteAllText(Directory.CreateDirectory(Path.Combine(env.Root, "Release", "PC", "UpdateResources")).FullName + "/stale.txt", "old");

            UpLoadFiles tool = new GameObject("UpLoadFiles").AddComponent<UpLoadFiles>();
            tool.sourceFilePath = "Release/PC/StreamingAssets/";
            tool.endpoint = "http://127.0.0.1:" + ossPort;
            tool.bucketName = "bucket";
            tool.ossDirectory = "Game/PC";
            // One frame lets the component's startup resolve its paths and clear the destination
            // folder.
            TestEnv.Tick();
            return tool;
        }

        private static string Stored(TestEnv env, string file)
        {
            return Path.Combine(env.Root, "Oss", "bucket", "Game", "PC", file);
        }

        [Fact]
        public void StartUpCopiesChangedBundlesAndStart2OssUploadsThem()
        {
            using (TestEnv env = new TestEnv())
            using (PythonServer oss = StartOss(env))
            {
                UpLoadFiles tool = Tool(env, oss.Port);
                Assert.Equal(Path.Combine(env.Root, "Release/PC/StreamingAssets/"), tool.sourceFilePath);
                Assert.Equal(Path.Combine(env.Root, "Release/PC/UpdateResources/"), tool.destinationFolderPath);
                Assert.Empty(Directory.GetFiles(tool.destinationFolderPath));

                tool.StartUp();
                TestEnv.TickUntil(() => env.Output.Contains("Modified Resources"));
                Assert.Equal(new[] { "a.unity3d", "d.unity3d" }, Directory.GetFiles(tool.destinationFolderPath).Select(Path.GetFileName).OrderBy(f => f));
                // 6B is "new a" (5 bytes) plus "d" (1 byte).
                Assert.Contains("Modified Resources：6B", env.Output);

                tool.Start2Oss();
                Assert.Equal("new a", File.ReadAllText(Stored(env, "a.unity3d")));
                Assert.Contains("[Log] File uploaded successfully: Game/PC/a.unity3d", env.Output);
                Assert.Equal("d", File.ReadAllText(Stored(env, "d.unity3d")));
                Assert.Contains("Resource Upload Completed:6B", env.Output);
                UnityEngine.Object.Destroy(tool.gameObject);
            }
        }

        [Fact]
        public void TextFromBytesSizeUsesBKBMBAndG()
        {
            // Below 1024 the size is plain bytes; above that it takes two decimals, for example
            // 1536 → 1.50KB and 5 << 19 → 2.50MB.
            Assert.Equal("1023B", UpLoadFiles.TextFromBytesSize(1023));
            Assert.Equal("1.00KB", UpLoadFiles.TextFromBytesSize(1024));
            Assert.Equal("1.50KB", UpLoadFiles.TextFromBytesSize(1536));
            Assert.Equal("1.00MB", UpLoadFiles.TextFromBytesSize(1L << 20));
            Assert.Equal("2.50MB", UpLoadFiles.TextFromBytesSize(5L << 19));
            Assert.Equal("1.00G", UpLoadFiles.TextFromBytesSize(1L << 30));
            Assert.Equal("5.00G", UpLoadFiles.TextFromBytesSize(5L << 30));
        }

        [Fact]
        public void AFailedFetchCopiesNothingAndARefusedUploadLetsTheOthersGo()
        {
            using (TestEnv env = new TestEnv())
            using (PythonServer oss = StartOss(env))
            {
                UpLoadFiles tool = Tool(env, oss.Port);
                tool.StartUp();
                TestEnv.TickUntil(() => env.Output.Contains("Modified Resources"));
                FileHelper.CleanDirectory(tool.destinationFolderPath);

                // An unreachable bundle server makes StartUp log an error, copy nothing, and not
                // report modified resources a second time.
                GlobalConfigComponent.Instance.GlobalProto.AssetBundleServerUrl = "http://127.0.0.1:1/";
                tool.StartUp();
                TestEnv.TickUntil(() => env.Output.Contains("[Error] Error: "));
                Assert.Empty(Directory.GetFiles(tool.destinationFolderPath));
                Assert.Equal(1, env.Output.Split("Modified Resources").Length - 1);

                File.WriteAllText(Path.Combine(tool.destinationFolderPath, "a.unity3d"), "a");
                File.WriteAllText(Path.Combine(tool.destinationFolderPath, "b.unity3d"), "bb");
                Directory.CreateDirectory(Path.GetDirectoryName(Stored(env, "b.unity3d")));
                // A symbolic link to a directory at b's storage path makes the server refuse the
                // PUT with 400, while a is still uploaded. The 3B total counts "a" and "bb",
                // including the refused file.
                File.CreateSymbolicLink(Stored(env, "b.unity3d"), env.Root);
                tool.Start2Oss();
                Assert.Equal("a", File.ReadAllText(Stored(env, "a.unity3d")));
                Assert.Contains($"[Error] Failed to upload file. Error: Bad Request - PUT http://127.0.0.1:{oss.Port}/bucket/Game/PC/b.unity3d failed: 400", env.Output);
                Assert.Contains("Resource Upload Completed:3B", env.Output);
                UnityEngine.Object.Destroy(tool.gameObject);
            }
        }
    }
}
