/*
 * Prepares an ILRuntime AppDomain so interpreted code can pass delegates to host APIs and subclass
 * host types. InitILRuntime first registers LitJson's redirections. It then declares the Action
 * and Func signatures the interpreter may use, and adds convertors that wrap those into concrete
 * delegate types such as UnityAction, TweenCallback or Comparison. Next it scans the assembly
 * containing Init for classes marked with ILAdapterAttribute and registers an instance of each as
 * a cross-binding adaptor. The generated CLR bindings are initialized last, and every registration
 * lands in the domain passed in, with no state kept here.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using ILRuntime.Runtime.Enviorment;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;
using DG.Tweening;
using Aliyun.OSS;
using ILRuntime.Runtime.Intepreter;
using System.Reflection;

namespace ETModel
{
    public static class ILHelper
    {
        public static void InitILRuntime(AppDomain appdomain)
        {
            // Gives LitJson's JsonMapper its redirections in this domain before any delegate or
            // adaptor registration.
            LitJson.JsonMapper.RegisterILRuntimeCLRRedirection(appdomain);
            
            // Each RegisterMethodDelegate declares an Action signature and each
            // RegisterFunctionDelegate a Func signature that interpreted code may turn into a host
            // delegate; only the signatures listed in this method are declared.
            appdomain.DelegateManager.RegisterMethodDelegate<List<object>>();
            appdomain.DelegateManager.RegisterMethodDelegate<byte[], int, int>();
            appdomain.DelegateManager.RegisterMethodDelegate<ILTypeInstance>();
            appdomain.DelegateManager.RegisterFunctionDelegate<Google.Protobuf.Adapt_IMessage.Adaptor>();
            appdomain.DelegateManager.RegisterMethodDelegate<Google.Protobuf.Adapt_IMessage.Adaptor>();
            appdomain.DelegateManager.RegisterMethodDelegate<Transform>();
            appdomain.DelegateManager.RegisterMethodDelegate<List<AstarNode>>();
            // A convertor turns the interpreter's generic Action/Func into the specific delegate
            // type. It relies on a matching Action/Func signature being registered as well, as at
            // the line above for List<AstarNode>.
            appdomain.DelegateManager.RegisterDelegateConvertor<AstarFindCallback>(act => new AstarFindCallback(nodes => { ((Action<List<AstarNode>>)act)(nodes); }));
            appdomain.DelegateManager.RegisterMethodDelegate<AstarNode>();
            // The Action<bool> and Action<string> these two convertors cast to are declared
            // further down, under System.Boolean and System.String.
            appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction<bool>>(act => new UnityAction<bool>(arg => { ((Action<bool>) act)(arg); }));
            appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction<string>>(act => new UnityAction<string>(arg => { ((Action<string>) act)(arg); }));
            appdomain.DelegateManager.RegisterFunctionDelegate<ILTypeInstance, bool>();
            // Wraps the Func<ILTypeInstance, bool> declared just above, so an interpreted lambda
            // can be passed where a Predicate over interpreted objects is expected, such as
            // List.Find.
            appdomain.DelegateManager.RegisterDelegateConvertor<System.Predicate<ILTypeInstance>>(act => new System.Predicate<ILTypeInstance>((obj) => ((Func<ILTypeInstance, bool>)act)(obj)));
            
            // Casts to Action<float>, which is declared further down under System.Single.
            appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction<float>>((act) => new UnityAction<float>((arg0) => { ((Action<float>)act)(arg0); }));

            // TweenCallback, UnityAction, ThreadStart and the two AnimationEvent convertors all
            // wrap a parameterless Action.
            appdomain.DelegateManager.RegisterDelegateConvertor<TweenCallback>((act) => new TweenCallback(() => { ((Action)act)(); }));
            appdomain.DelegateManager.RegisterMethodDelegate<Session, object>();
            appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction>((act) => new UnityAction(() => { ((Action)act)(); }));
            appdomain.DelegateManager.RegisterMethodDelegate<BaseEventData>();
            appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction<BaseEventData>>((act) => new UnityAction<BaseEventData>((arg0) => { ((Action<BaseEventData>)act)(arg0); }));
            appdomain.DelegateManager.RegisterFunctionDelegate<System.String, System.String, System.Int32>();
            // Wraps the Func<string, string, int> above, so an interpreted comparer can be handed
            // to List<string>.Sort; its int result is returned unchanged.
            appdomain.DelegateManager.RegisterDelegateConvertor<System.Comparison<System.String>>((act) => new System.Comparison<System.String>((x, y) => { return ((Func<System.String, System.String, System.Int32>)act)(x, y); }));
            appdomain.DelegateManager.RegisterMethodDelegate<System.Object, System.UnhandledExceptionEventArgs>();
            // Wraps the Action<object, UnhandledExceptionEventArgs> declared on the line above,
            // passing sender and event args straight through.
            appdomain.DelegateManager.RegisterDelegateConvertor<System.UnhandledExceptionEventHandler>((act) => new System.UnhandledExceptionEventHandler((sender, e) => { ((Action<System.Object, System.UnhandledExceptionEventArgs>)act)(sender, e); }));
            appdomain.DelegateManager.RegisterFunctionDelegate<System.Int32, System.Int32, System.Int32>();
            appdomain.DelegateManager.RegisterMethodDelegate<Session, ushort, System.IO.MemoryStream>();
            appdomain.DelegateManager.RegisterMethodDelegate<System.String, System.Int64>();
            appdomain.DelegateManager.RegisterMethodDelegate<Session>();
            appdomain.DelegateManager.RegisterMethodDelegate<System.Single>();
            appdomain.DelegateManager.RegisterMethodDelegate<System.Int64>();
            appdomain.DelegateManager.RegisterMethodDelegate<Vector3>();
            appdomain.DelegateManager.RegisterMethodDelegate<System.String>();
            appdomain.DelegateManager.RegisterMethodDelegate<System.Int32>();
            appdomain.DelegateManager.RegisterMethodDelegate<IDisposableClassInheritanceAdaptor.IDisposableAdaptor>();
            appdomain.DelegateManager.RegisterMethodDelegate<Vector2>();
            appdomain.DelegateManager.RegisterDelegateConvertor<AnimationEvent_Effect>((act) => new AnimationEvent_Effect(() => { ((Action)act)(); }));
            appdomain.DelegateManager.RegisterDelegateConvertor<AnimationEvent_Sound>((act) => new AnimationEvent_Sound(() => { ((Action)act)(); }));
            appdomain.DelegateManager.RegisterDelegateConvertor<System.Threading.ThreadStart>((act) => new System.Threading.ThreadStart(() => { ((Action)act)(); }));
            appdomain.DelegateManager.RegisterMethodDelegate<System.Boolean>();
            appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction<int>>((act) => new UnityAction<int>((arg0) => { ((Action<int>)act)(arg0); }));
            // Relies on the Func<int, int, int> declared earlier with the other Func signatures,
            // not on a line next to it.
            appdomain.DelegateManager.RegisterDelegateConvertor<System.Comparison<System.Int32>>((act) => new System.Comparison<System.Int32>((x, y) => { return ((Func<System.Int32, System.Int32, System.Int32>)act)(x, y); }));

            // Only the assembly that defines Init is scanned, so adaptors in any other assembly
            // are not picked up.
            foreach (var type in typeof(Init).Assembly.GetTypes())
            {
                // Passing false counts only types that carry the attribute directly; a subclass of
                // a marked class is skipped.
                if (type.GetCustomAttributes(typeof(ILAdapterAttribute), false).Length == 0)
                {
                    continue;
                }
               
                // Activator.CreateInstance needs a public parameterless constructor and throws for
                // abstract types; a marked type that is not a CrossBindingAdaptor becomes null
                // through the as cast and is skipped.
                CrossBindingAdaptor adaptor = Activator.CreateInstance(type) as CrossBindingAdaptor;
                if (adaptor != null)
                {
                    appdomain.RegisterCrossBindingAdaptor(adaptor);         
                }
            }
            // Runs after all delegates and adaptors above are registered.
            ILRuntime.Runtime.Generated.CLRBindings.Initialize(appdomain);
        }
    }
}
