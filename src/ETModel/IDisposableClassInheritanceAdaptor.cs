/*
 * Lets an interpreted class that implements IDisposable be handed to native code as a real
 * IDisposable. BaseCLRType names the interface, and CreateCLRInstance wraps each ILTypeInstance in
 * an IDisposableAdaptor whose Dispose calls into the interpreter.
 */
using System;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ETModel
{
    [ILAdapter]
    public class IDisposableClassInheritanceAdaptor : CrossBindingAdaptor
    {
        public override Type BaseCLRType { get { return typeof(IDisposable); } }
        public override Type AdaptorType { get { return typeof(IDisposableAdaptor); } }

        public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
        {
            return new IDisposableAdaptor(appdomain, instance);
        }

        /// <summary>
        /// Lets a hot-update class be used as an IDisposable; Dispose runs in the interpreter.
        /// </summary>
        public class IDisposableAdaptor : IDisposable, CrossBindingAdaptorType
        {
            private ILTypeInstance instance;
            private AppDomain appdomain;
            public IDisposableAdaptor() { }

            /// <summary>
            /// Resolved on the first Dispose call by name with zero parameters, then cached for
            /// every later call on this wrapper.
            /// </summary>
            IMethod mDispose;
            public IDisposableAdaptor(AppDomain appdomain, ILTypeInstance instance)
            {
                this.appdomain = appdomain;
                this.instance = instance;
            }

            public ILTypeInstance ILInstance { get { return instance; } }

            public void Dispose()
            {
                if (mDispose == null)
                {
                    mDispose = instance.Type.GetMethod("Dispose", 0);
                }
                appdomain.Invoke(mDispose, instance);
            }
        }
    }
}
