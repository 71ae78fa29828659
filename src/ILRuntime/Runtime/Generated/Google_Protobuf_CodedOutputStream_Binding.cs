/*
 * Routes calls that interpreted ILRuntime code makes to Google.Protobuf's CodedOutputStream into
 * handlers that read arguments directly from the interpreter's StackObject stack, call the real
 * CLR method, and leave the stack as the interpreter expects after the call. Register must run
 * against an AppDomain before scripts make these calls, since it is what ties each overload to its
 * handler. The Write handlers pop the stream instance and its arguments and push nothing. The
 * static Compute...Size handlers replace their single argument slot with an int result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Google.Protobuf;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    internal partial class Google_Protobuf_CodedOutputStream_Binding
    {
        /// <summary>
        /// Each overload is found by its exact parameter-type array, then mapped to a handler
        /// through RegisterCLRMethodRedirection, so the interpreter calls the handler instead of
        /// invoking the method by reflection.
        /// </summary>
        public static unsafe void Register(AppDomain app)
        {
            // DeclaredOnly limits the lookup to members declared on CodedOutputStream itself.
            // Instance and Static are both set because the table mixes instance Write methods with
            // static Compute methods.
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            MethodBase method;
            Type[] args;
            Type type = typeof(CodedOutputStream);

            // The one-byte and two-byte WriteRawTag overloads share a name and are told apart only
            // by these argument arrays, so each array must match its overload's signature exactly.
            args = new Type[] { typeof(byte) };
            method = type.GetMethod("WriteRawTag", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteRawTag_0));

            args = new Type[] { typeof(long) };
            method = type.GetMethod("WriteInt64", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteInt64_1));

            args = new Type[] { typeof(int) };
            method = type.GetMethod("WriteInt32", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteInt32_2));

            args = new Type[] { typeof(long) };
            method = type.GetMethod("ComputeInt64Size", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(ComputeInt64Size_3));

            args = new Type[] { typeof(int) };
            method = type.GetMethod("ComputeInt32Size", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(ComputeInt32Size_4));

            args = new Type[] { typeof(ByteString) };
            method = type.GetMethod("WriteBytes", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteBytes_5));

            args = new Type[] { typeof(ByteString) };
            method = type.GetMethod("ComputeBytesSize", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(ComputeBytesSize_6));

            args = new Type[] { typeof(float) };
            method = type.GetMethod("WriteFloat", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteFloat_7));

            args = new Type[] { typeof(string) };
            method = type.GetMethod("WriteString", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteString_8));

            args = new Type[] { typeof(string) };
            method = type.GetMethod("ComputeStringSize", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(ComputeStringSize_9));

            args = new Type[] { typeof(IMessage) };
            method = type.GetMethod("WriteMessage", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteMessage_10));

            args = new Type[] { typeof(IMessage) };
            method = type.GetMethod("ComputeMessageSize", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(ComputeMessageSize_11));

            args = new Type[] { typeof(bool) };
            method = type.GetMethod("WriteBool", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteBool_12));

            args = new Type[] { typeof(byte), typeof(byte) };
            method = type.GetMethod("WriteRawTag", flags, null, args, null);
            app.RegisterCLRMethodRedirection(method, new CLRRedirectionDelegate(WriteRawTag_13));
        }

        /// <summary>
        /// Arguments are pushed in call order, so the instance sits lowest and the last argument
        /// sits at __esp - 1. For this call the stream is at __esp - 2 and the byte is at __esp -
        /// 1.
        /// </summary>
        private static unsafe StackObject* WriteRawTag_0(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            // Returning the slot two below __esp pops both the instance and the argument. Because
            // the method returns void, nothing is written there.
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            // Small integer types are held widened in the slot's int Value, so the cast recovers
            // the byte.
            byte value = (byte)ptr->Value;

            ptr = ILIntepreter.Minus(__esp, 2);
            // Object references are not stored inline. ToObject resolves the slot through the
            // managed stack __mStack, and CheckCLRTypes adapts the result to the CLR type before
            // the cast.
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            // The slot is freed once its object has been read, which releases the __mStack entry
            // before the stack top is moved below it.
            __intp.Free(ptr);

            instance.WriteRawTag(value);
            return ret;
        }

        private static unsafe StackObject* WriteInt32_2(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            int value = ptr->Value;

            ptr = ILIntepreter.Minus(__esp, 2);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            instance.WriteInt32(value);
            return ret;
        }

        /// <summary>
        /// The int argument is stored inline in the slot, so there is no managed object to resolve
        /// or free and the AppDomain is never fetched.
        /// </summary>
        private static unsafe StackObject* ComputeInt32Size_4(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            int value = ptr->Value;

            int result = CodedOutputStream.ComputeInt32Size(value);

            // The result overwrites the argument's own slot. Returning ptr + 1 leaves exactly one
            // int on the stack, so a one-argument call nets to one value, the result.
            ptr->ObjectType = ObjectTypes.Integer;
            ptr->Value = result;
            return ptr + 1;
        }

        private static unsafe StackObject* WriteBytes_5(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            // The argument at __esp - 1 is read and freed before the instance below it, working
            // down from the top of the stack.
            ByteString value = (ByteString)typeof(ByteString).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            ptr = ILIntepreter.Minus(__esp, 2);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            instance.WriteBytes(value);
            return ret;
        }

        private static unsafe StackObject* ComputeBytesSize_6(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            // For a static one-argument call the return slot and the argument slot are the same.
            // The argument is read and freed first, then the slot is reused for the result.
            StackObject* ret = ILIntepreter.Minus(__esp, 1);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            ByteString value = (ByteString)typeof(ByteString).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            int result = CodedOutputStream.ComputeBytesSize(value);

            // Tagging the slot as Integer matters because it held an object reference until the
            // Free above. Without the new tag, the interpreter would treat the int result as an
            // object.
            ret->ObjectType = ObjectTypes.Integer;
            ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* WriteString_8(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            // A string goes through the same object path as any reference, via __mStack and
            // CheckCLRTypes.
            string value = (string)typeof(string).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            ptr = ILIntepreter.Minus(__esp, 2);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            instance.WriteString(value);
            return ret;
        }

        private static unsafe StackObject* ComputeStringSize_9(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            string value = (string)typeof(string).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            int result = CodedOutputStream.ComputeStringSize(value);

            ret->ObjectType = ObjectTypes.Integer;
            ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* WriteMessage_10(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            // The message arrives as whatever object the slot resolves to and is cast to the
            // IMessage interface, so a script value that does not implement IMessage fails at this
            // cast.
            IMessage value = (IMessage)typeof(IMessage).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            ptr = ILIntepreter.Minus(__esp, 2);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            instance.WriteMessage(value);
            return ret;
        }

        private static unsafe StackObject* ComputeMessageSize_11(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            IMessage value = (IMessage)typeof(IMessage).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            // The size comes back as an int and is stored inline like any other integer result.
            int result = CodedOutputStream.ComputeMessageSize(value);

            ret->ObjectType = ObjectTypes.Integer;
            ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* WriteBool_12(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            // Booleans are held as an int in Value, and only exactly 1 counts as true. Any other
            // stored number, including 0, becomes false.
            bool value = ptr->Value == 1;

            ptr = ILIntepreter.Minus(__esp, 2);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);

            instance.WriteBool(value);
            return ret;
        }

        private static unsafe StackObject* WriteRawTag_13(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            // With two byte arguments the call occupies three slots, instance plus two bytes.
            // Returning __esp - 3 pops all three.
            StackObject* ret = ILIntepreter.Minus(__esp, 3);

            // The last-pushed argument is the second byte, so it is read first from __esp - 1.
            StackObject* ptr = ILIntepreter.Minus(__esp, 1);
            byte second = (byte)ptr->Value;

            ptr = ILIntepreter.Minus(__esp, 2);
            // The first byte lies one slot lower at __esp - 2. Reading the two slots in the wrong
            // order would swap the bytes handed to WriteRawTag.
            byte first = (byte)ptr->Value;

            ptr = ILIntepreter.Minus(__esp, 3);
            CodedOutputStream instance = (CodedOutputStream)typeof(CodedOutputStream).CheckCLRTypes(StackObject.ToObject(ptr, domain, __mStack));
            // Only the instance slot needs Free. The two byte slots hold inline values with no
            // __mStack entry.
            __intp.Free(ptr);

            // The bytes are passed in their original call order, first then second, even though
            // they were read from the stack in reverse.
            instance.WriteRawTag(first, second);
            return ret;
        }
    }
}
