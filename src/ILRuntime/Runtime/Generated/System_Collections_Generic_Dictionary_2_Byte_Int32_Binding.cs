/*
 * Redirects four members of Dictionary<byte, int>: ContainsKey, the indexer getter, Add and the
 * parameterless constructor. Register finds each one by reflection using its exact parameter
 * types. Each handler reads its arguments from the top of the interpreter stack, with the last
 * argument at __esp - 1 and this below them. It calls the dictionary directly and writes any
 * result into the lowest consumed slot. Byte keys and int values are read from and written to a
 * slot's Value field, and only the dictionary itself is fetched through the managed object list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.Utils;

namespace ILRuntime.Runtime.Generated
{
    unsafe class System_Collections_Generic_Dictionary_2_Byte_Int32_Binding
    {
        public static void Register(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
            BindingFlags flag = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly;
            MethodBase method;
            Type[] args;
            Type type = typeof(System.Collections.Generic.Dictionary<System.Byte, System.Int32>);
            // Parameter types must match exactly for GetMethod to pick the overload.
            args = new Type[]{typeof(System.Byte)};
            method = type.GetMethod("ContainsKey", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, ContainsKey_0);
            args = new Type[]{typeof(System.Byte)};
            method = type.GetMethod("get_Item", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, get_Item_1);
            args = new Type[]{typeof(System.Byte), typeof(System.Int32)};
            method = type.GetMethod("Add", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, Add_2);
            args = new Type[]{};
            // The parameterless constructor is redirected like a method, and its handler takes no
            // stack arguments.
            method = type.GetConstructor(flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, Ctor_0);
        }


        static unsafe ILRuntime.Runtime.Stack.StackObject* ContainsKey_0(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            // Two slots are consumed, this and key; __ret points at this, which is reused for the
            // bool result.
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            // A byte argument sits in the int Value field and is narrowed back here.
            System.Byte @key = (byte)ptr_of_this_method->Value;

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);
            System.Collections.Generic.Dictionary<System.Byte, System.Int32> instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, System.Int32>)typeof(System.Collections.Generic.Dictionary<System.Byte, System.Int32>).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // Only the dictionary's slot is freed, since the key slot holds a plain value.
            __intp.Free(ptr_of_this_method);

            var result_of_this_method = instance_of_this_method.ContainsKey(@key);

            __ret->ObjectType = ILRuntime.Runtime.Stack.ObjectTypes.Integer;
            // true becomes 1 and false becomes 0.
            __ret->Value = result_of_this_method ? 1 : 0;
            return __ret + 1;
        }

        static unsafe ILRuntime.Runtime.Stack.StackObject* get_Item_1(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            // Same layout as ContainsKey: the int result replaces the this slot.
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            System.Byte @key = (byte)ptr_of_this_method->Value;

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);
            System.Collections.Generic.Dictionary<System.Byte, System.Int32> instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, System.Int32>)typeof(System.Collections.Generic.Dictionary<System.Byte, System.Int32>).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);

            // A missing key makes the indexer throw KeyNotFoundException, leaving before any
            // result is written.
            var result_of_this_method = instance_of_this_method[@key];

            __ret->ObjectType = ILRuntime.Runtime.Stack.ObjectTypes.Integer;
            // The int is stored inline in an Integer slot without boxing.
            __ret->Value = result_of_this_method;
            return __ret + 1;
        }

        static unsafe ILRuntime.Runtime.Stack.StackObject* Add_2(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            // Three slots are consumed: this, key and value. Add returns void, so __ret itself is
            // returned and the stack drops by three; for example, __esp at 12 gives a result of
            // slot 9.
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 3);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            // The value comes from the top slot, since arguments are read last-first.
            System.Int32 @value = ptr_of_this_method->Value;

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);
            System.Byte @key = (byte)ptr_of_this_method->Value;

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 3);
            System.Collections.Generic.Dictionary<System.Byte, System.Int32> instance_of_this_method = (System.Collections.Generic.Dictionary<System.Byte, System.Int32>)typeof(System.Collections.Generic.Dictionary<System.Byte, System.Int32>).CheckCLRTypes(ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);

            // Add throws ArgumentException when the key already exists.
            instance_of_this_method.Add(@key, @value);

            return __ret;
        }

        static unsafe ILRuntime.Runtime.Stack.StackObject* Ctor_0(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, IList<object> __mStack, CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            // There are no arguments, so __ret equals __esp and the new dictionary goes on top.
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 0);

            var result_of_this_method = new System.Collections.Generic.Dictionary<System.Byte, System.Int32>();

            // The new dictionary is pushed as an object, and the slot after it is returned as the
            // new top.
            return ILRuntime.Runtime.Intepreter.ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }



    }
}
