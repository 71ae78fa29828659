// Stand-in for ILRuntime's type system: hot-update types (ILType) and engine types (CLRType) are both reflected types.
using System;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.CLR.TypeSystem
{
    public interface IType
    {
        Type TypeForCLR { get; }

        /// <summary>The first method of that name and parameter count (any visibility, static or not); null when absent.</summary>
        IMethod GetMethod(string name, int paramCount);
    }

    /// <summary>A type of the hot-update assembly.</summary>
    public class ILType : IType
    {
        private ILTypeInstance staticInstance;

        public ILType(Type type)
        {
            TypeForCLR = type;
        }

        public Type TypeForCLR { get; }
        public ILTypeInstance StaticInstance => staticInstance ??= new ILTypeInstance(this, null);
        public IMethod GetMethod(string name, int paramCount) => CLRMethod.Find(TypeForCLR, name, paramCount);
    }

    /// <summary>An engine-side type.</summary>
    public class CLRType : IType
    {
        public CLRType(Type type)
        {
            TypeForCLR = type;
        }

        public Type TypeForCLR { get; }
        public IMethod GetMethod(string name, int paramCount) => CLRMethod.Find(TypeForCLR, name, paramCount);
        public void SetFieldValue(int index, ref object target, object value) => Field(TypeForCLR, false, index).SetValue(target, value);
        public void SetStaticFieldValue(int index, object value) => Field(TypeForCLR, true, index).SetValue(null, value);

        internal static FieldInfo Field(Type t, bool isStatic, int index)
        {
            return t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static : BindingFlags.Instance))[index];
        }
    }
}
