// Redirection of Enumerable.First over longs.
using System.Collections.Generic;
using System.Linq;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    internal unsafe partial class System_Linq_Enumerable_Binding
    {
        /// <summary>
        /// One argument in, one long out: the sequence's slot at esp minus 1 is both read and
        /// overwritten with the result, so returning ret + 1 leaves the stack height unchanged.
        /// </summary>
        static StackObject* First_11(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            AppDomain domain = intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(esp, 1);

            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            var source = (IEnumerable<long>)typeof(IEnumerable<long>).CheckCLRTypes(StackObject.ToObject(ptr, domain, mStack));
            // The sequence's managed-stack entry is released before the result is written into the
            // same slot.
            intp.Free(ptr);

            // Enumerable.First throws InvalidOperationException for an empty sequence, and nothing
            // here catches it.
            long result = Enumerable.First(source);
            ret->ObjectType = ObjectTypes.Long;
            *(long*)&ret->Value = result;
            return ret + 1;
        }
    }
}
