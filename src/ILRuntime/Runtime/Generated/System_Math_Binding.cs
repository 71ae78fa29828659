/*
 * Registers call redirections for Math.Sqrt(double) and Math.Abs(float), looking each one up by
 * its exact parameter types.
 */
using System;
using System.Reflection;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    internal unsafe partial class System_Math_Binding
    {
        public static void Register(AppDomain app)
        {
            // DeclaredOnly limits the search to members declared on Math itself; the exact
            // parameter array then picks the one overload, for example Abs(float) rather than
            // Abs(double).
            BindingFlags flag = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            MethodBase method;
            Type[] args;
            Type type = typeof(Math);

            args = new Type[] { typeof(double) };
            method = type.GetMethod("Sqrt", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, Sqrt_0);

            args = new Type[] { typeof(float) };
            method = type.GetMethod("Abs", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, Abs_1);
        }
    }
}
