/*
 * Shared fixture for the test classes. TestEnv gives each test its own temp root with Assets,
 * Persistent, StreamingAssets and Resources folders and a GlobalProto.txt. It captures console
 * output, disposes the previous scene, clears the hotfix hooks and registers the model and test
 * types. Static helpers drive the player loop in fixed 1/30 s frames and build zip bundles, UTF-8
 * text and silent WAV bytes. Dispose restores the console and echoes what was captured.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using ETModel;
using UnityEngine;
using Xunit;

// The tests share the engine's static state (Game, the player loop, Time, Application paths).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ETModel.Tests
{
    /// <summary>
    /// A fresh client for one test: its own data folders, a new scene with the model and test types
    /// registered, and what is written to the console captured.
    /// </summary>
    public sealed class TestEnv : IDisposable
    {
        /// <summary>
        /// A new Guid per environment keeps each test's folders apart.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "etmodel-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter consoleOut = Console.Out;

        public TestEnv()
        {
            Application.dataPath = Directory.CreateDirectory(Path.Combine(this.Root, "Assets")).FullName;
            Application.persistentDataPath = Path.Combine(this.Root, "Persistent");
            // Created only after dataPath is set, because the path is read back from Application.
            Directory.CreateDirectory(Application.streamingAssetsPath);
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources"));
            // Port 1 makes bundle downloads fail unless ServeHotfix points the config at the
            // server folder.
            this.WriteGlobalProto("http://127.0.0.1:1/");

            // Synchronized so that writes from more than one thread do not interleave inside the
            // writer.
            Console.SetOut(TextWriter.Synchronized(this.output));
            Tick();
            // Disposes the previous test's scene and clears the hotfix hooks, so no earlier
            // callback runs in this test.
            Game.Scene.Dispose();
            Game.Hotfix.Update = Game.Hotfix.FixedUpdate = Game.Hotfix.LateUpdate = null;
            Game.Hotfix.OnApplicationBackground = Game.Hotfix.OnApplicationForeground = Game.Hotfix.OnApplicationQuit = null;
            AssetBundleComponent.AssetBundleManifestObject = null;
            // Model types come from Init's assembly; Hotfix types come from this test assembly,
            // which makes CountingComponent visible to Game.System.
            Game.System.AddTypes(DLLType.Model, typeof(Init).Assembly);
            Game.System.AddTypes(DLLType.Hotfix, typeof(TestEnv).Assembly);
        }

        /// <summary>The folder the bundle server serves as PC/StreamingAssets/.</summary>
        public string ServerFolder => Directory.CreateDirectory(Path.Combine(this.Root, "Server", "PC", "StreamingAssets")).FullName;

        /// <summary>
        /// The file URI ends in a slash, so relative names such as PC/StreamingAssets/ resolve
        /// under Server.
        /// </summary>
        public string ServerUrl => new Uri(Path.Combine(this.Root, "Server") + "/").AbsoluteUri;

        public void WriteGlobalProto(string bundleServerUrl)
        {
            // The address written here is the one the startup test asserts.
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "GlobalProto.txt"),
                "{\"AssetBundleServerUrl\":\"" + bundleServerUrl + "\",\"Address\":\"127.0.0.1:10002\"}");
        }

        /// <summary>Packs tests/ETHotfix into code.unity3d and lists it in the server's Version.txt; ships an empty manifest.</summary>
        public void ServeHotfix()
        {
            // A manifest bundle named StreamingAssets holding "{}".
            TestEnv.Bundle(Path.Combine(Application.streamingAssetsPath, "StreamingAssets"), ("AssetBundleManifest", TestEnv.Text("{}")));
            string bundle = TestEnv.Bundle(Path.Combine(this.ServerFolder, "code.unity3d"),
                ("Hotfix.dll.bytes", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ETHotfix.dll"))));
            // Lists code.unity3d with the MD5 and size of the bundle just written, then points the
            // config at the server.
            File.WriteAllText(Path.Combine(this.ServerFolder, "Version.txt"),
                "{\"Version\":\"2\",\"FileInfoDict\":{\"code.unity3d\":{\"File\":\"code.unity3d\",\"MD5\":\"" +
                MD5Helper.CalculateFileMD5(bundle) + "\",\"Size\":" + new FileInfo(bundle).Length + "}}}");
            this.WriteGlobalProto(this.ServerUrl);
        }

        public string Output => this.output.ToString();

        public void Dispose()
        {
            Console.SetOut(this.consoleOut);
            // Echoes the captured text to the real console once the test finishes.
            Console.Write(this.Output);
        }

        public static void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; ++i)
            {
                Player.Tick(1f / 30);
            }
        }

        /// <summary>Ticks until the condition holds; fails after ten seconds.</summary>
        public static void TickUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition has 10 s to become true.
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Tick();
                // The short sleep lets background socket and download work progress between
                // frames.
                Thread.Sleep(2);
            }
        }

        /// <summary>Writes a bundle: a zip archive of the named entries.</summary>
        public static string Bundle(string path, params (string Name, byte[] Data)[] entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach ((string name, byte[] data) in entries)
                {
                    using (Stream stream = zip.CreateEntry(name).Open())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
            return path;
        }

        public static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>A silent 8 kHz mono 16-bit WAV file of the given length.</summary>
        public static byte[] Wav(float seconds)
        {
            // 8000 samples per second at 2 bytes each; 0.1 s gives 800 samples, which is 1600
            // bytes.
            int dataSize = (int)(8000 * seconds) * 2;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts the 36 header bytes after this field plus the data.
            writer.Write(36 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // The fmt chunk is 16 bytes: PCM format 1, one channel, 8000 Hz, 16000 bytes per
            // second (8000 × 2), block align 2, 16 bits.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(8000);
            writer.Write(16000);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            writer.Write(new byte[dataSize]);
            return stream.ToArray();
        }
    }
}
