/*
 * Redirects the interpreter's calls on three native types to direct native calls: the enumerator
 * of Dictionary<byte, ILTypeInstance>, its ValueCollection, and the ValueCollection's enumerator.
 * Each Register method looks up the native members by name and parameter list, then ties each one
 * to a static handler with the interpreter's call shape. A handler reads the this slot just below
 * __esp and converts it to a native object. It then calls the real member, frees the consumed slot
 * and writes the result in that same slot. Both enumerators are structs and the handlers work on
 * an unboxed copy, so the MoveNext and get_Current handlers copy the changed struct back through
 * WriteBackInstance; this is what lets the script's enumerator actually advance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.Utils;

namespace ILRuntime.Runtime.Generated
{
    /// <summary>
    /// Handlers for the dictionary's own enumerator, whose Current yields KeyValuePair&lt;byte,
    /// ILTypeInstance&gt; entries.
    /// </summary>
    unsafe class System_Collections_Generic_Dictionary_2_Byte_ILTypeInstance_Binding_Enumerator_Binding
    {
        /// <summary>
        /// Binds get_Current and MoveNext, each matched with an empty parameter list. It also
        /// registers a factory so the interpreter can obtain a default value of this struct type
        /// without a constructor call.
        /// </summary>
        public static void Register(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
            // DeclaredOnly limits the search to members declared on the enumerator type itself;
            // Static is included in the flags, but both members bound here are instance members.
            BindingFlags flag = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly;
            MethodBase method;
            Type[] args;
            Type type = typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator);
            args = new Type[]{};
            method = type.GetMethod("get_Current", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, get_Current_0);
            args = new Type[]{};
            method = type.GetMethod("MoveNext", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, MoveNext_1);

            // The factory returns the struct's default value, which is not attached to any
            // dictionary.
            app.RegisterCLRCreateDefaultInstance(type, () => new System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator());
        }


        /// <summary>
        /// Stores the updated enumerator copy back into the location that the this slot refers to.
        /// ToObject hands the handlers an unboxed copy, so a state change made by MoveNext exists
        /// only in instance_of_this_method until this runs. Without it the script's enumerator
        /// would stay at its old position, and MoveNext on a non-empty dictionary would keep
        /// returning true.
        /// </summary>
        static unsafe void WriteBackInstance(ILRuntime.Runtime.Enviorment.AppDomain __domain, ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method, IList<object> __mStack, ref System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator instance_of_this_method)
        {
            // The slot may only refer to another location, so it is resolved first; the resolved
            // slot's ObjectType says where the struct really lives.
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.GetObjectAndResolveReference(ptr_of_this_method);
            // No default case exists, so for any ObjectType other than the four below nothing is
            // written back.
            switch(ptr_of_this_method->ObjectType)
            {
                case ILRuntime.Runtime.Stack.ObjectTypes.Object:
                    {
                        // Value indexes the managed object list, and replacing that entry swaps in
                        // a freshly boxed copy of the advanced enumerator.
                        __mStack[ptr_of_this_method->Value] = instance_of_this_method;
                    }
                    break;
                case ILRuntime.Runtime.Stack.ObjectTypes.FieldReference:
                    {
                        // For a field reference, Value indexes the owning object in the managed
                        // list and ValueLow is the field index within that owner.
                        var ___obj = __mStack[ptr_of_this_method->Value];
                        // Fields of script-defined objects are set by index directly on the
                        // ILTypeInstance.
                        if(___obj is ILRuntime.Runtime.Intepreter.ILTypeInstance)
                        {
                            ((ILRuntime.Runtime.Intepreter.ILTypeInstance)___obj)[ptr_of_this_method->ValueLow] = instance_of_this_method;
                        }
                        else
                        {
                            // Native owners are looked up by their runtime type and written
                            // through the CLRType field setter, using the same field index.
                            var t = __domain.GetType(___obj.GetType()) as ILRuntime.CLR.TypeSystem.CLRType;
                            t.SetFieldValue(ptr_of_this_method->ValueLow, ref ___obj, instance_of_this_method);
                        }
                    }
                    break;
                case ILRuntime.Runtime.Stack.ObjectTypes.StaticFieldReference:
                    {
                        // Here Value is a type id passed to GetType, not a managed-list index, and
                        // ValueLow is the static field index.
                        var t = __domain.GetType(ptr_of_this_method->Value);
                        // Script types keep their statics in StaticInstance, while native types
                        // use the CLRType static setter.
                        if(t is ILRuntime.CLR.TypeSystem.ILType)
                        {
                            ((ILRuntime.CLR.TypeSystem.ILType)t).StaticInstance[ptr_of_this_method->ValueLow] = instance_of_this_method;
                        }
                        else
                        {
                            ((ILRuntime.CLR.TypeSystem.CLRType)t).SetStaticFieldValue(ptr_of_this_method->ValueLow, instance_of_this_method);
                        }
                    }
                    break;
                 case ILRuntime.Runtime.Stack.ObjectTypes.ArrayReference:
                    {
                        // Value indexes the array in the managed list and ValueLow is the element
                        // index that receives the copy.
                        var instance_of_arrayReference = __mStack[ptr_of_this_method->Value] as System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator[];
                        instance_of_arrayReference[ptr_of_this_method->ValueLow] = instance_of_this_method;
                    }
                    break;
            }
        }



        /// <summary>
        /// Handler for Current: it consumes the single this slot and reuses it for the result, so
        /// the stack height is unchanged.
        /// </summary>
        static unsafe ILRuntime.Runtime.Stack.StackObject* get_Current_0(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            // __ret is the this slot at __esp - 1, and the returned pair overwrites it.
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);


            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            // The this of a struct instance method arrives as a reference to the variable, so it
            // is resolved before being read.
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.GetObjectAndResolveReference(ptr_of_this_method);
            // ToObject yields the boxed enumerator, and the cast unboxes it into a local copy,
            // which is why the write-back below is needed.
            System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator)typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // Current is a KeyValuePair<byte, ILTypeInstance>; it is read before the write-back
            // and boxed when pushed.
            var result_of_this_method = instance_of_this_method.Current;

            // The pointer is recomputed because the variable was overwritten by the resolved
            // target; WriteBackInstance resolves from the original slot on its own.
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            WriteBackInstance(__domain, ptr_of_this_method, __mStack, ref instance_of_this_method);
            // The this slot is released before the result is written into the same position.
            __intp.Free(ptr_of_this_method);

            // The pair is pushed at __ret, and the returned pointer becomes the new stack top.
            return ILRuntime.Runtime.Intepreter.ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }

        /// <summary>
        /// Handler for MoveNext: it advances the copy, writes it back, and returns the bool as an
        /// integer in the old this slot.
        /// </summary>
        static unsafe ILRuntime.Runtime.Stack.StackObject* MoveNext_1(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);


            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.GetObjectAndResolveReference(ptr_of_this_method);
            System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator)typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.Enumerator).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // At this point MoveNext has moved only the local copy; the script's stored enumerator
            // is unchanged until the write-back.
            var result_of_this_method = instance_of_this_method.MoveNext();

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            // Publishes the new position; the write-back runs before the slot is freed because it
            // still needs that slot's reference data.
            WriteBackInstance(__domain, ptr_of_this_method, __mStack, ref instance_of_this_method);
            __intp.Free(ptr_of_this_method);

            // Booleans travel as Integer slots, with true as 1 and false as 0. Example: with __esp
            // at slot 10, __ret is slot 9 and the returned pointer is slot 10, so one argument in
            // and one result out leaves the height unchanged.
            __ret->ObjectType = ILRuntime.Runtime.Stack.ObjectTypes.Integer;
            __ret->Value = result_of_this_method ? 1 : 0;
            return __ret + 1;
        }




    }
    /// <summary>
    /// Handler for the dictionary's ValueCollection; only GetEnumerator is bound.
    /// </summary>
    unsafe class System_Collections_Generic_Dictionary_2_Byte_ILTypeInstance_Binding_ValueCollection_Binding
    {
        public static void Register(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
            BindingFlags flag = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly;
            MethodBase method;
            Type[] args;
            // The nested ValueCollection type is closed over the same byte and ILTypeInstance
            // arguments as the dictionary.
            Type type = typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection);
            args = new Type[]{};
            method = type.GetMethod("GetEnumerator", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, GetEnumerator_0);
        }



        /// <summary>
        /// Consumes the collection slot and replaces it with the new enumerator.
        /// </summary>
        static unsafe ILRuntime.Runtime.Stack.StackObject* GetEnumerator_0(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);

            // ValueCollection is a class, so the slot holds an object reference directly and needs
            // neither resolving nor a write-back.
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection)typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // The slot can be freed before the call because the native collection is already held
            // in a local.
            __intp.Free(ptr_of_this_method);

            // The struct enumerator is boxed when pushed; the script's later Current and MoveNext
            // calls on it are the ones redirected by the binding below.
            var result_of_this_method = instance_of_this_method.GetEnumerator();

            return ILRuntime.Runtime.Intepreter.ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }




    }
    /// <summary>
    /// Same pattern as the dictionary enumerator handlers, except that Current yields only the
    /// ILTypeInstance values, not key/value pairs.
    /// </summary>
    unsafe class System_Collections_Generic_Dictionary_2_Byte_ILTypeInstance_Binding_ValueCollection_Binding_Enumerator_Binding
    {
        /// <summary>
        /// Binds the same two members and a default-value factory for the value enumerator struct.
        /// </summary>
        public static void Register(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
            BindingFlags flag = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly;
            MethodBase method;
            Type[] args;
            Type type = typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator);
            args = new Type[]{};
            method = type.GetMethod("get_Current", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, get_Current_0);
            args = new Type[]{};
            method = type.GetMethod("MoveNext", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, MoveNext_1);

            // The factory's default value is not attached to any collection.
            app.RegisterCLRCreateDefaultInstance(type, () => new System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator());
        }


        /// <summary>
        /// Copy-back for the value enumerator. It handles the same four location kinds as the
        /// dictionary enumerator's write-back, but the array case expects an array of
        /// ValueCollection.Enumerator.
        /// </summary>
        static unsafe void WriteBackInstance(ILRuntime.Runtime.Enviorment.AppDomain __domain, ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method, IList<object> __mStack, ref System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator instance_of_this_method)
        {
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.GetObjectAndResolveReference(ptr_of_this_method);
            // Locations other than the four cases below are left untouched.
            switch(ptr_of_this_method->ObjectType)
            {
                case ILRuntime.Runtime.Stack.ObjectTypes.Object:
                    {
                        __mStack[ptr_of_this_method->Value] = instance_of_this_method;
                    }
                    break;
                case ILRuntime.Runtime.Stack.ObjectTypes.FieldReference:
                    {
                        var ___obj = __mStack[ptr_of_this_method->Value];
                        if(___obj is ILRuntime.Runtime.Intepreter.ILTypeInstance)
                        {
                            ((ILRuntime.Runtime.Intepreter.ILTypeInstance)___obj)[ptr_of_this_method->ValueLow] = instance_of_this_method;
                        }
                        else
                        {
                            var t = __domain.GetType(___obj.GetType()) as ILRuntime.CLR.TypeSystem.CLRType;
                            t.SetFieldValue(ptr_of_this_method->ValueLow, ref ___obj, instance_of_this_method);
                        }
                    }
                    break;
                case ILRuntime.Runtime.Stack.ObjectTypes.StaticFieldReference:
                    {
                        // Value is a type id and ValueLow is the static field index.
                        var t = __domain.GetType(ptr_of_this_method->Value);
                        if(t is ILRuntime.CLR.TypeSystem.ILType)
                        {
                            ((ILRuntime.CLR.TypeSystem.ILType)t).StaticInstance[ptr_of_this_method->ValueLow] = instance_of_this_method;
                        }
                        else
                        {
                            ((ILRuntime.CLR.TypeSystem.CLRType)t).SetStaticFieldValue(ptr_of_this_method->ValueLow, instance_of_this_method);
                        }
                    }
                    break;
                 case ILRuntime.Runtime.Stack.ObjectTypes.ArrayReference:
                    {
                        // The element at ValueLow in the array held at Value receives the updated
                        // copy.
                        var instance_of_arrayReference = __mStack[ptr_of_this_method->Value] as System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator[];
                        instance_of_arrayReference[ptr_of_this_method->ValueLow] = instance_of_this_method;
                    }
                    break;
            }
        }



        /// <summary>
        /// Reads Current from a copy and returns it in the old this slot.
        /// </summary>
        static unsafe ILRuntime.Runtime.Stack.StackObject* get_Current_0(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);


            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.GetObjectAndResolveReference(ptr_of_this_method);
            // The cast unboxes a local copy of the enumerator.
            System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator)typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // Current here is an ILTypeInstance reference, pushed as an object.
            var result_of_this_method = instance_of_this_method.Current;

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            // The copy is written back even though reading Current does not move the enumerator.
            WriteBackInstance(__domain, ptr_of_this_method, __mStack, ref instance_of_this_method);
            __intp.Free(ptr_of_this_method);

            return ILRuntime.Runtime.Intepreter.ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }

        /// <summary>
        /// Advances the value enumerator and returns the bool as an integer.
        /// </summary>
        static unsafe ILRuntime.Runtime.Stack.StackObject* MoveNext_1(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);


            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.GetObjectAndResolveReference(ptr_of_this_method);
            System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator)typeof(System.Collections.Generic.Dictionary<System.Byte, ILRuntime.Runtime.Intepreter.ILTypeInstance>.ValueCollection.Enumerator).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // Only the local copy moves here; the write-back below makes the new position visible
            // to the script.
            var result_of_this_method = instance_of_this_method.MoveNext();

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            WriteBackInstance(__domain, ptr_of_this_method, __mStack, ref instance_of_this_method);
            __intp.Free(ptr_of_this_method);

            // true becomes 1 and false becomes 0, placed in the old this slot; returning __ret + 1
            // keeps the stack height unchanged.
            __ret->ObjectType = ILRuntime.Runtime.Stack.ObjectTypes.Integer;
            __ret->Value = result_of_this_method ? 1 : 0;
            return __ret + 1;
        }




    }
}
