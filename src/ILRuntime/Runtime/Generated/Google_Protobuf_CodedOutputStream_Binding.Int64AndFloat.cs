// Redirections of CodedOutputStream.WriteInt64, ComputeInt64Size and WriteFloat.
using System;
using System.Collections.Generic;
using Google.Protobuf;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    internal partial class Google_Protobuf_CodedOutputStream_Binding
    {
        /// <summary>
        /// On entry the receiver sits two slots below esp and the long argument one slot below.
        /// WriteInt64 returns nothing, so returning the receiver's slot pops both.
        /// </summary>
        private static unsafe StackObject* WriteInt64_1(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            // The long is read by reinterpreting the address of the slot's Value field as a 64-bit
            // location.
            long value = *(long*)&ptr->Value;

            ptr = ILIntepreter.Minus(__esp, 2);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            // The receiver's managed-stack entry is released once the object has been fetched,
            // before the call.
            __intp.Free(ptr);

            instance.WriteInt64(value);
            return ret;
        }

        private static unsafe StackObject* ComputeInt64Size_3(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            long value = *(long*)&ptr->Value;

            int result = CodedOutputStream.ComputeInt64Size(value);

            // A static call with one argument and one result: the result overwrites the argument's
            // slot, and ptr + 1 leaves exactly one value. Example: WriteInt64 ends at esp minus 2,
            // while this ends at esp.
            ptr->ObjectType = ObjectTypes.Integer;
            ptr->Value = result;
            return ptr + 1;
        }

        private static unsafe StackObject* WriteFloat_7(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            // The float is read the same way, by reinterpreting the slot's Value field.
            float value = *(float*)&ptr->Value;

            ptr = ILIntepreter.Minus(__esp, 2);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            instance.WriteFloat(value);
            return ret;
        }
    }
}
