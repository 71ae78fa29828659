// Stand-in for ILRuntime's method handles: each wraps a reflected method.
using System;
using System.Linq;
using System.Reflection;

namespace ILRuntime.CLR.Method
{
    public interface IMethod
    {
        string Name { get; }
        int ParameterCount { get; }
        MethodInfo MethodInfo { get; }
    }

    public class CLRMethod : IMethod
    {
        public CLRMethod(MethodInfo methodInfo)
        {
            MethodInfo = methodInfo;
        }

        public string Name => MethodInfo.Name;
        public int ParameterCount => MethodInfo.GetParameters().Length;
        public MethodInfo MethodInfo { get; }

        internal static CLRMethod Find(Type t, string name, int paramCount)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            MethodInfo m = t.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount);
            return m == null ? null : new CLRMethod(m);
        }
    }
}
