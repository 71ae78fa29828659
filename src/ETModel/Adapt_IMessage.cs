/*
 * Wraps a message object that lives in the ILRuntime interpreter so that Google.Protobuf can treat
 * it as an IMessage. Adapt_IMessage tells ILRuntime which CLR interface it adapts and creates one
 * Adaptor per script instance. Each Adaptor member looks up the script method of the same name
 * once, caches it, and forwards the call through the AppDomain.
 */
using System;
using Google.Protobuf.Reflection;
using ETModel;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace Google.Protobuf
{
    [ILAdapter]
    public class Adapt_IMessage : CrossBindingAdaptor
    {
        public override Type BaseCLRType { get { return typeof(IMessage); } }
        public override Type AdaptorType { get { return typeof(Adaptor); } }

        public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
        {
            return new Adaptor(appdomain, instance);
        }

        /// <summary>
        /// Lets a message class written in hot-update code be read and written by Google.Protobuf;
        /// each call runs in the interpreter.
        /// </summary>
        public class Adaptor : IMessage, CrossBindingAdaptorType
        {
            private ILTypeInstance instance;
            private AppDomain appdomain;
            public Adaptor() { }

            /// <summary>
            /// Each cached method starts null and is resolved on first use, by name and parameter
            /// count, from the script type of the wrapped instance.
            /// </summary>
            IMethod mMergeFrom;
            IMethod mWriteTo;
            IMethod mCalculateSize;
            IMethod mGetDescriptor;
            public Adaptor(AppDomain appdomain, ILTypeInstance instance)
            {
                this.appdomain = appdomain;
                this.instance = instance;
            }

            /// <summary>
            /// Required by CrossBindingAdaptorType; returns the wrapped script object.
            /// </summary>
            public ILTypeInstance ILInstance { get { return instance; } }

            public void MergeFrom(CodedInputStream input)
            {
                if (mMergeFrom == null)
                {
                    mMergeFrom = instance.Type.GetMethod("MergeFrom", 1);
                }
                appdomain.Invoke(mMergeFrom, instance, input);
            }

            public void WriteTo(CodedOutputStream output)
            {
                if (mWriteTo == null)
                {
                    mWriteTo = instance.Type.GetMethod("WriteTo", 1);
                }
                appdomain.Invoke(mWriteTo, instance, output);
            }

            public int CalculateSize()
            {
                if (mCalculateSize == null)
                {
                    mCalculateSize = instance.Type.GetMethod("CalculateSize", 0);
                }
                // The interpreter returns the result boxed as object, so it is unboxed to int
                // here.
                return (int)appdomain.Invoke(mCalculateSize, instance);
            }

            public MessageDescriptor Descriptor
            {
                get
                {
                    if (mGetDescriptor == null)
                    {
                        // get_Descriptor is the getter method that the Descriptor property of the
                        // script class compiles to.
                        mGetDescriptor = instance.Type.GetMethod("get_Descriptor", 0);
                    }
                    return (MessageDescriptor)appdomain.Invoke(mGetDescriptor, instance);
                }
            }
        }
    }
}
