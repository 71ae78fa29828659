/*
 * Lets interpreted classes derive from the host IMHandler type. The ILAdapter mark makes ILHelper
 * register this adaptor, ILRuntime calls CreateCLRInstance to wrap an interpreted instance, and
 * the nested Adaptor forwards IMHandler calls into that interpreted object.
 */
using System;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ETModel
{
    [ILAdapter]
    public class IMHandlerAdapter : CrossBindingAdaptor
    {
        public override Type BaseCLRType { get { return typeof(IMHandler); } }
        public override Type AdaptorType { get { return typeof(Adaptor); } }

        public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
        {
            return new Adaptor(appdomain, instance);
        }

        public class Adaptor : IMHandler, CrossBindingAdaptorType
        {
            private ILTypeInstance instance;
            private AppDomain appdomain;
            public Adaptor() { }

            /// <summary>
            /// Method handles are looked up by name and argument count on first use and cached per
            /// adaptor, so later calls skip the lookup.
            /// </summary>
            IMethod mHandle;
            IMethod mGetMessageType;
            public Adaptor(AppDomain appdomain, ILTypeInstance instance)
            {
                this.appdomain = appdomain;
                this.instance = instance;
            }

            public ILTypeInstance ILInstance { get { return instance; } }

            public void Handle(Session session, object message)
            {
                if (mHandle == null)
                {
                    mHandle = instance.Type.GetMethod("Handle", 2);
                }
                appdomain.Invoke(mHandle, instance, session, message);
            }

            public Type GetMessageType()
            {
                if (mGetMessageType == null)
                {
                    mGetMessageType = instance.Type.GetMethod("GetMessageType", 0);
                }
                // The interpreted method's return value is cast to Type, so a non-Type result
                // throws InvalidCastException.
                return (Type)appdomain.Invoke(mGetMessageType, instance);
            }
        }
    }
}
