/*
 * Tests for loading and calling hotfix code. ETHotfix.dll is read from the test output folder and
 * either packed into a code.unity3d bundle or loaded directly into an ILRuntime AppDomain. The
 * tests check that start and per-frame update reach the hotfix code, that ILHelper registers
 * adaptors, delegates, a convertor and redirections, and that failures in ILStaticMethod become
 * warnings. MonoStaticMethod is tested by reflection against HotfixTestsStatics, whose methods
 * append to the shared Calls string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ETModel;
using ILRuntime.Runtime.Intepreter;
using UnityEngine;
using Xunit;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ETModel.Tests
{
    public static class HotfixTestsStatics
    {
        /// <summary>
        /// Each method appends its arguments and a semicolon. Three adds its ints before
        /// concatenating, so (1,2,3) gives "6;", while Two("x",2) gives "x2;".
        /// </summary>
        public static string Calls = "";

        public static void None() => Calls += "0;";
        public static void One(int a) => Calls += a + ";";
        public static void Two(string a, int b) => Calls += a + b + ";";
        public static void Three(int a, int b, int c) => Calls += a + b + c + ";";
        public static void Throw() => throw new InvalidOperationException("mono failure");
    }

    public class HotfixTests
    {
        /// <summary>
        /// Read again on each access from the test's base directory.
        /// </summary>
        private static byte[] HotfixDll => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ETHotfix.dll"));

        [Fact]
        public void LoadHotfixAssemblyRunsInitStartAndInitFramesReachHotfixCode()
        {
            using (TestEnv env = new TestEnv())
            {
                // The DLL is stored as the asset Hotfix.dll.bytes inside code.unity3d in streaming
                // assets.
                TestEnv.Bundle(Path.Combine(Application.streamingAssetsPath, "code.unity3d"), ("Hotfix.dll.bytes", HotfixDll));
                int starts = 0, updates = 0;
                Game.EventManager.AddListener("Hotfix.Start", () => ++starts);
                Game.EventManager.AddListener("Hotfix.Update", () => ++updates);
                Game.Scene.AddComponent<AssetBundleComponent>();

                // Loading is expected to run the hotfix start once; an Update on Init then reaches
                // Hotfix.Update once.
                Game.Hotfix.LoadHotfixAssembly();
                Assert.Equal(1, starts);
                GameObject go = new GameObject("Init");
                go.AddComponent<Init>();
                go.SendMessage("Update", null);
                Assert.Equal(1, updates);
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void InitILRuntimeRegistersDelegatesConvertorsAdaptorsAndBindings()
        {
            AppDomain domain = new AppDomain();
            ILHelper.InitILRuntime(domain);

            Assert.True(new HashSet<Type> { typeof(IMHandler), typeof(IDisposable), typeof(Google.Protobuf.IMessage) }.SetEquals(domain.CrossBindingAdaptors.Keys));
            Assert.Contains(typeof(Action<List<AstarNode>>), domain.DelegateManager.MethodDelegates);
            Assert.Contains(typeof(Func<ILTypeInstance, bool>), domain.DelegateManager.FunctionDelegates);
            // The convertor registered for AstarFindCallback wraps an Action<List<AstarNode>>.
            // Invoking the converted delegate must call this lambda, which sets found.
            List<AstarNode> found = null;
            Action<List<AstarNode>> callback = nodes => found = nodes;
            ((AstarFindCallback)domain.DelegateManager.DelegateConvertors[typeof(AstarFindCallback)](callback))(new List<AstarNode>());
            Assert.NotNull(found);
            Assert.NotEmpty(domain.RedirectMap);
        }

        [Fact]
        public void ILStaticMethodLogsAHotfixThrowOrAMissingMethodAsAWarning()
        {
            using (TestEnv env = new TestEnv())
            {
                AppDomain domain = new AppDomain();
                domain.LoadAssembly(new MemoryStream(HotfixDll));

                // Fail throws inside the interpreted code and Missing does not exist. Both are
                // expected to be logged as warnings rather than thrown, the missing method as an
                // ArgumentNullException.
                new ILStaticMethod(domain, "ETHotfix.Init", "Fail", 0).Run();
                new ILStaticMethod(domain, "ETHotfix.Init", "Missing", 0).Run();

                Assert.Contains("[Warning] [Context] AppDomain.Invoke(Run)\n[Method] ETHotfix.Init.Fail\n" +
                    "ILRuntime.Runtime.Intepreter.ILRuntimeException: Exception in ETHotfix.Init.Fail: hotfix failure", env.Output);
                Assert.Contains("[Method] ETHotfix.Init\nSystem.ArgumentNullException", env.Output);
                // Format writes the context line and then the inner ILRuntimeException's text, not
                // the outer exception's.
                ILRuntimeException inner = new ILRuntimeException("inside", null);
                Assert.Equal("[Context] c\n" + inner + "\n", ILRuntimeExceptionLogHelper.Format(new Exception("outer", inner), "c"));
            }
        }

        [Fact]
        public void MonoStaticMethodRunsAStaticMethodByNameWithZeroToThreeArguments()
        {
            HotfixTestsStatics.Calls = "";
            new MonoStaticMethod(typeof(HotfixTestsStatics), "None").Run();
            new MonoStaticMethod(typeof(HotfixTestsStatics), "One").Run(1);
            new MonoStaticMethod(typeof(HotfixTestsStatics), "Two").Run("x", 2);
            new MonoStaticMethod(typeof(HotfixTestsStatics), "Three").Run(1, 2, 3);
            Assert.Equal("0;1;x2;6;", HotfixTestsStatics.Calls);

            // Reflection wraps the thrown exception in a TargetInvocationException. An unknown
            // method name fails in the constructor with a NullReferenceException.
            TargetInvocationException thrown = Assert.Throws<TargetInvocationException>(() => new MonoStaticMethod(typeof(HotfixTestsStatics), "Throw").Run());
            Assert.Equal("mono failure", thrown.InnerException.Message);
            Assert.Throws<NullReferenceException>(() => new MonoStaticMethod(typeof(HotfixTestsStatics), "Nope"));
        }
    }
}
