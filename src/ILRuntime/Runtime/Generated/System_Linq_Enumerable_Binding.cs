/*
 * Lets interpreted code call a fixed set of closed generic LINQ methods (ToList, ToArray,
 * ElementAt, Where, Contains and First) as direct calls into compiled Enumerable code. Register
 * first groups Enumerable's generic method definitions by name. For each wanted element type, it
 * picks the matching overload, closes it over that type and maps it to a static handler. Each
 * handler reads its arguments from the interpreter's evaluation stack, where the last argument
 * sits at esp minus one. It converts and frees them, calls Enumerable, and writes the result into
 * the slot the first argument used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;
using IDisposableAdaptor = ETModel.IDisposableClassInheritanceAdaptor.IDisposableAdaptor;

namespace ILRuntime.Runtime.Generated
{
    internal unsafe partial class System_Linq_Enumerable_Binding
    {
        /// <summary>
        /// Each block below follows the same steps: set the type arguments, look up the overloads
        /// by name, and register the first overload that matches. If a name is not found, or no
        /// overload matches, that block silently registers nothing.
        /// </summary>
        public static void Register(AppDomain app)
        {
            Type type = typeof(Enumerable);
            MethodBase method;
            Type[] args;
            // Only open generic definitions are collected, keyed by name, so every block searches
            // a short overload list instead of scanning all of Enumerable's methods again.
            Dictionary<string, List<MethodInfo>> genericMethods = new Dictionary<string, List<MethodInfo>>();
            List<MethodInfo> lst = null;
            foreach (MethodInfo m in type.GetMethods())
            {
                // Non-generic members are skipped because each lookup below closes a definition
                // with MakeGenericMethod, which needs a generic method definition.
                if (m.IsGenericMethodDefinition)
                {
                    // The first method seen under a name creates the list, and later overloads
                    // with that name are appended to it, so a list such as the one for "ToList" or
                    // "First" can hold several overloads.
                    if (!genericMethods.TryGetValue(m.Name, out lst))
                    {
                        lst = new List<MethodInfo>();
                        genericMethods[m.Name] = lst;
                    }
                    lst.Add(m);
                }
            }

            // The single type argument substituted for the method's generic parameter; this block
            // yields ToList over IDisposableAdaptor elements.
            args = new Type[] { typeof(IDisposableAdaptor) };
            if (genericMethods.TryGetValue("ToList", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    // The second argument is the expected return type and the remaining ones are
                    // the expected parameter types after substitution, so for ToList the result is
                    // List<IDisposableAdaptor> from one IEnumerable<IDisposableAdaptor> parameter.
                    if (m.MatchGenericParameters(args, typeof(List<IDisposableAdaptor>), typeof(IEnumerable<IDisposableAdaptor>)))
                    {
                        // The closed method is the key the redirection is stored under, so it has
                        // to be built from the same definition and type argument that interpreted
                        // calls resolve to.
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ToList_0);
                        // Stopping at the first match means at most one handler is bound to each
                        // closed signature.
                        break;
                    }
                }
            }

            // The type argument is the pair type itself, so the closed method is
            // ElementAt<KeyValuePair<long, IDisposableAdaptor>>(source, int); the trailing int in
            // the match is the index parameter.
            args = new Type[] { typeof(KeyValuePair<long, IDisposableAdaptor>) };
            if (genericMethods.TryGetValue("ElementAt", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(KeyValuePair<long, IDisposableAdaptor>), typeof(IEnumerable<KeyValuePair<long, IDisposableAdaptor>>), typeof(int)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ElementAt_1);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(string) };
            if (genericMethods.TryGetValue("Where", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    // The match on Func<string, bool> picks the predicate overload that takes only
                    // the element, not the one whose predicate also takes an int index.
                    if (m.MatchGenericParameters(args, typeof(IEnumerable<string>), typeof(IEnumerable<string>), typeof(Func<string, bool>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, Where_2);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(string) };
            if (genericMethods.TryGetValue("ToArray", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(string[]), typeof(IEnumerable<string>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ToArray_3);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(string) };
            if (genericMethods.TryGetValue("Contains", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(bool), typeof(IEnumerable<string>), typeof(string)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, Contains_4);
                        break;
                    }
                }
            }

            // ToList is closed separately for each element type, so this IMessage adaptor type
            // gets its own handler, ToList_5, distinct from the IDisposableAdaptor, long and
            // ILTypeInstance versions.
            args = new Type[] { typeof(Google.Protobuf.Adapt_IMessage.Adaptor) };
            if (genericMethods.TryGetValue("ToList", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(List<Google.Protobuf.Adapt_IMessage.Adaptor>), typeof(IEnumerable<Google.Protobuf.Adapt_IMessage.Adaptor>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ToList_5);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(long) };
            if (genericMethods.TryGetValue("ToList", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(List<long>), typeof(IEnumerable<long>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ToList_6);
                        break;
                    }
                }
            }

            // ILTypeInstance is the element type used for sequences whose items are objects of
            // interpreted types.
            args = new Type[] { typeof(ILTypeInstance) };
            if (genericMethods.TryGetValue("ToList", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(List<ILTypeInstance>), typeof(IEnumerable<ILTypeInstance>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ToList_7);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(ILTypeInstance) };
            if (genericMethods.TryGetValue("ToArray", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(ILTypeInstance[]), typeof(IEnumerable<ILTypeInstance>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ToArray_8);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(KeyValuePair<string, IDisposableAdaptor>) };
            if (genericMethods.TryGetValue("ElementAt", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(KeyValuePair<string, IDisposableAdaptor>), typeof(IEnumerable<KeyValuePair<string, IDisposableAdaptor>>), typeof(int)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, ElementAt_9);
                        break;
                    }
                }
            }

            // First is matched with a single IEnumerable parameter, so the overload that also
            // takes a predicate is not selected.
            args = new Type[] { typeof(KeyValuePair<long, List<int>>) };
            if (genericMethods.TryGetValue("First", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(KeyValuePair<long, List<int>>), typeof(IEnumerable<KeyValuePair<long, List<int>>>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, First_10);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(long) };
            if (genericMethods.TryGetValue("First", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(long), typeof(IEnumerable<long>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, First_11);
                        break;
                    }
                }
            }

            args = new Type[] { typeof(ILTypeInstance) };
            if (genericMethods.TryGetValue("First", out lst))
            {
                foreach (MethodInfo m in lst)
                {
                    if (m.MatchGenericParameters(args, typeof(ILTypeInstance), typeof(IEnumerable<ILTypeInstance>)))
                    {
                        method = m.MakeGenericMethod(args);
                        app.RegisterCLRMethodRedirection(method, First_12);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Single-argument pattern: the only argument and the result share the slot at esp minus
        /// one, so the call consumes one stack entry and produces one.
        /// </summary>
        static StackObject* ToList_0(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            // The result is written over the first argument's slot. With one argument that is esp
            // minus one, the same slot as ptr, so the source is read and freed before the result
            // is pushed into it.
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            // The stack entry is turned into a managed object through mStack and passed through
            // CheckCLRTypes for the target interface before the cast. An object that does not
            // implement it makes the cast throw.
            var source = (IEnumerable<IDisposableAdaptor>)typeof(IEnumerable<IDisposableAdaptor>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            // ToList copies the sequence into a new list, so later changes to the source are not
            // reflected in the result.
            List<IDisposableAdaptor> result = Enumerable.ToList(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        /// <summary>
        /// Two arguments, so ret is esp minus two. For a call ElementAt(dict, 3), dict sits at esp
        /// minus two and 3 at esp minus one, and the pair at position 3 replaces dict's slot.
        /// </summary>
        static StackObject* ElementAt_1(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 2);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            // The int index is read straight from the slot's Value field and is not freed, unlike
            // the object arguments, which live in mStack.
            int index = ptr->Value;

            ptr = ILIntepreter.Minus(esp, 2);
            var source = (IEnumerable<KeyValuePair<long, IDisposableAdaptor>>)typeof(IEnumerable<KeyValuePair<long, IDisposableAdaptor>>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            // ElementAt throws if the index is negative or not less than the number of elements;
            // the pair is boxed when it is pushed as an object.
            KeyValuePair<long, IDisposableAdaptor> result = Enumerable.ElementAt(source, index);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        /// <summary>
        /// Arguments are taken from the top down: the predicate at esp minus one, then the source
        /// at esp minus two, and each is freed once it has been read.
        /// </summary>
        static StackObject* Where_2(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 2);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var predicate = (Func<string, bool>)typeof(Func<string, bool>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            ptr = ILIntepreter.Minus(esp, 2);
            var source = (IEnumerable<string>)typeof(IEnumerable<string>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            // Where is deferred, so nothing is filtered here. The predicate runs only when the
            // returned sequence is enumerated, possibly after this handler has returned.
            IEnumerable<string> result = Enumerable.Where(source, predicate);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        static StackObject* ToArray_3(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<string>)typeof(IEnumerable<string>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            // ToArray copies all elements at once; an empty source gives a zero-length array.
            string[] result = Enumerable.ToArray(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        /// <summary>
        /// Same two-slot layout as Where_2, with the string to look for on top and the sequence
        /// below it; a null value is allowed and matches null elements.
        /// </summary>
        static StackObject* Contains_4(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 2);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var value = (string)typeof(string).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            ptr = ILIntepreter.Minus(esp, 2);
            var source = (IEnumerable<string>)typeof(IEnumerable<string>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            // Contains uses the default equality comparer for string, so the match is by string
            // contents, not by reference.
            bool result = Enumerable.Contains(source, value);
            // A bool result is not pushed as an object. It is stored inline as an Integer with
            // value 1 or 0, the same form the interpreter uses for other primitive results.
            ret->ObjectType = ObjectTypes.Integer;
            ret->Value = result ? 1 : 0;
            // Returning one slot past ret leaves the bool as the new top of the stack after the
            // two arguments have been consumed.
            return ret + 1;
        }

        static StackObject* ToList_5(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<Google.Protobuf.Adapt_IMessage.Adaptor>)typeof(IEnumerable<Google.Protobuf.Adapt_IMessage.Adaptor>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            List<Google.Protobuf.Adapt_IMessage.Adaptor> result = Enumerable.ToList(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        static StackObject* ToList_6(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<long>)typeof(IEnumerable<long>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            List<long> result = Enumerable.ToList(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        static StackObject* ToList_7(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<ILTypeInstance>)typeof(IEnumerable<ILTypeInstance>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            List<ILTypeInstance> result = Enumerable.ToList(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        /// <summary>
        /// Same layout as ToList_7, but the elements are copied into a fixed-size array instead of
        /// a List.
        /// </summary>
        static StackObject* ToArray_8(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<ILTypeInstance>)typeof(IEnumerable<ILTypeInstance>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            ILTypeInstance[] result = Enumerable.ToArray(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        /// <summary>
        /// Identical to ElementAt_1 apart from the pair's key type, string here instead of long.
        /// </summary>
        static StackObject* ElementAt_9(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 2);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            int index = ptr->Value;

            ptr = ILIntepreter.Minus(esp, 2);
            var source = (IEnumerable<KeyValuePair<string, IDisposableAdaptor>>)typeof(IEnumerable<KeyValuePair<string, IDisposableAdaptor>>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            KeyValuePair<string, IDisposableAdaptor> result = Enumerable.ElementAt(source, index);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        /// <summary>
        /// First with no predicate throws InvalidOperationException on an empty sequence rather
        /// than returning a default value.
        /// </summary>
        static StackObject* First_10(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<KeyValuePair<long, List<int>>>)typeof(IEnumerable<KeyValuePair<long, List<int>>>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            // The returned pair is a struct; pushing it as an object boxes it, so the interpreted
            // caller receives a copy.
            KeyValuePair<long, List<int>> result = Enumerable.First(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }

        /// <summary>
        /// Returns the first interpreted-type instance in the sequence; an empty source throws
        /// before anything is pushed.
        /// </summary>
        static StackObject* First_12(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<ILTypeInstance>)typeof(IEnumerable<ILTypeInstance>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            intp.Free(ptr);

            ILTypeInstance result = Enumerable.First(source);
            return ILIntepreter.PushObject(ret, mStack, result, false);
        }
    }
}
