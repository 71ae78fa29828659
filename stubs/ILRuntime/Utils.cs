// Stand-in for ILRuntime's CLR helpers used by the generated bindings.
using System;
using System.Linq;
using System.Reflection;

namespace ILRuntime.CLR.Utils
{
    public static class Extensions
    {
        /// <summary>Values here are already CLR objects, so nothing needs converting.</summary>
        public static object CheckCLRTypes(this Type type, object obj) => obj;

        /// <summary>True when the generic method, made with these arguments, has this return type and these parameter types.</summary>
        public static bool MatchGenericParameters(this MethodInfo m, Type[] genericArguments, Type returnType, params Type[] parameters)
        {
            if (m.GetGenericArguments().Length != genericArguments.Length || m.GetParameters().Length != parameters.Length)
            {
                return false;
            }
            MethodInfo made;
            try
            {
                made = m.MakeGenericMethod(genericArguments);
            }
            catch (ArgumentException)
            {
                return false;
            }
            return made.ReturnType == returnType && made.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameters);
        }
    }
}
