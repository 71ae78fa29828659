// Stand-in for the ILRuntime interpreter: no interpreter; these are the members the generated bindings call.
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Stack;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Intepreter
{
    public unsafe class ILIntepreter
    {
        public ILIntepreter(AppDomain domain)
        {
            AppDomain = domain;
        }

        public AppDomain AppDomain { get; }

        public static StackObject* Minus(StackObject* a, int b) => a - b;

        public static StackObject* GetObjectAndResolveReference(StackObject* esp) => esp;

        public static StackObject* PushObject(StackObject* esp, IList<object> mStack, object obj, bool isBox = false)
        {
            esp->ObjectType = obj == null ? ObjectTypes.Null : ObjectTypes.Object;
            esp->Value = mStack.Count;
            mStack.Add(obj);
            return esp + 1;
        }

        public void Free(StackObject* esp)
        {
            esp->ObjectType = ObjectTypes.Null;
        }
    }

    /// <summary>An instance of a hot-update type: here it holds an ordinary reflected object.</summary>
    public class ILTypeInstance
    {
        public ILTypeInstance(ILType type, object instance)
        {
            Type = type;
            Instance = instance;
        }

        public ILType Type { get; }

        /// <summary>The object itself; null for a type's static fields.</summary>
        public object Instance { get; }

        /// <summary>The field at an index of the type's field list.</summary>
        public object this[int index]
        {
            get { return Field(index).GetValue(Instance); }
            set { Field(index).SetValue(Instance, value); }
        }

        private FieldInfo Field(int index) => CLRType.Field(Type.TypeForCLR, Instance == null, index);
    }

    public class ILRuntimeException : Exception
    {
        public ILRuntimeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
