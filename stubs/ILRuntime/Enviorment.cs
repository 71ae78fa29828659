// Stand-in for the ILRuntime interpreter: no interpreter; hot-update code runs through reflection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;

namespace ILRuntime.Runtime.Enviorment
{
    public unsafe delegate StackObject* CLRRedirectionDelegate(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj);

    /// <summary>The hot-update domain: the assembly is loaded as an ordinary assembly and called by reflection.</summary>
    public class AppDomain
    {
        private readonly Dictionary<Type, IType> types = new Dictionary<Type, IType>();
        private readonly List<IType> typeList = new List<IType>();
        private readonly Dictionary<MethodBase, CLRRedirectionDelegate> redirections = new Dictionary<MethodBase, CLRRedirectionDelegate>();
        private readonly Dictionary<Type, CrossBindingAdaptor> adaptors = new Dictionary<Type, CrossBindingAdaptor>();
        private readonly Dictionary<Type, Func<object>> defaultInstances = new Dictionary<Type, Func<object>>();

        public DelegateManager DelegateManager { get; } = new DelegateManager();
        public Assembly HotfixAssembly { get; private set; }
        public IReadOnlyDictionary<MethodBase, CLRRedirectionDelegate> RedirectMap => redirections;
        public IReadOnlyDictionary<Type, CrossBindingAdaptor> CrossBindingAdaptors => adaptors;
        public IReadOnlyDictionary<Type, Func<object>> CreateDefaultInstances => defaultInstances;

        public void LoadAssembly(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            HotfixAssembly = Assembly.Load(ms.ToArray());
        }

        /// <summary>A type of the hot-update assembly by full name; null when absent.</summary>
        public IType GetType(string fullName)
        {
            // Only the hot-update assembly is searched, so a name such as System.String gives
            // null; ILRuntime's AppDomain also resolves engine and system type names to CLR types.
            Type t = HotfixAssembly?.GetType(fullName);
            return t == null ? null : GetType(t);
        }

        public IType GetType(Type t)
        {
            if (!types.TryGetValue(t, out IType it))
            {
                it = t.Assembly == HotfixAssembly ? new ILType(t) : new CLRType(t);
                types[t] = it;
                typeList.Add(it);
            }
            return it;
        }

        /// <summary>A type by the order in which this domain first resolved it.</summary>
        public IType GetType(int index)
        {
            return index >= 0 && index < typeList.Count ? typeList[index] : null;
        }

        /// <summary>Calls the method by reflection; what it throws comes back as an ILRuntimeException.</summary>
        public object Invoke(IMethod m, object instance, params object[] p)
        {
            if (m == null)
            {
                throw new ArgumentNullException(nameof(m));
            }
            try
            {
                return m.MethodInfo.Invoke(instance is ILTypeInstance il ? il.Instance : instance, p);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new ILRuntimeException($"Exception in {m.MethodInfo.DeclaringType?.FullName}.{m.Name}: {e.InnerException.Message}", e.InnerException);
            }
        }

        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor)
        {
            adaptors[adaptor.BaseCLRType] = adaptor;
        }

        public void RegisterCLRMethodRedirection(MethodBase mi, CLRRedirectionDelegate func)
        {
            if (mi != null)
            {
                // The redirection is only stored in the map; ILRuntime's interpreter calls it in
                // place of the method, while calls made through Invoke here go straight to the
                // reflected method.
                redirections[mi] = func;
            }
        }

        public void RegisterCLRCreateDefaultInstance(Type t, Func<object> create)
        {
            defaultInstances[t] = create;
        }
    }

    /// <summary>Records the delegate signatures and convertors it is given.</summary>
    public class DelegateManager
    {
        private readonly List<Type> methodDelegates = new List<Type>();
        private readonly List<Type> functionDelegates = new List<Type>();
        private readonly Dictionary<Type, Func<Delegate, Delegate>> convertors = new Dictionary<Type, Func<Delegate, Delegate>>();

        public IReadOnlyList<Type> MethodDelegates => methodDelegates;
        public IReadOnlyList<Type> FunctionDelegates => functionDelegates;
        public IReadOnlyDictionary<Type, Func<Delegate, Delegate>> DelegateConvertors => convertors;

        /// <summary>
        /// Registering only records the delegate type; in ILRuntime it sets up the adapter that
        /// lets an interpreted method be passed as a delegate of that signature.
        /// </summary>
        public void RegisterMethodDelegate<T1>() => methodDelegates.Add(typeof(Action<T1>));
        public void RegisterMethodDelegate<T1, T2>() => methodDelegates.Add(typeof(Action<T1, T2>));
        public void RegisterMethodDelegate<T1, T2, T3>() => methodDelegates.Add(typeof(Action<T1, T2, T3>));
        public void RegisterFunctionDelegate<TResult>() => functionDelegates.Add(typeof(Func<TResult>));
        public void RegisterFunctionDelegate<T1, TResult>() => functionDelegates.Add(typeof(Func<T1, TResult>));
        public void RegisterFunctionDelegate<T1, T2, TResult>() => functionDelegates.Add(typeof(Func<T1, T2, TResult>));
        public void RegisterDelegateConvertor<T>(Func<Delegate, Delegate> action) => convertors[typeof(T)] = action;
    }

    /// <summary>Lets a hot-update class derive from or implement an engine-side type.</summary>
    public abstract class CrossBindingAdaptor
    {
        public abstract Type BaseCLRType { get; }
        public abstract Type AdaptorType { get; }
        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }

    public interface CrossBindingAdaptorType
    {
        ILTypeInstance ILInstance { get; }
    }
}
