// Redirections of Math.Sqrt(double) and Math.Abs(float).
using System;
using System.Collections.Generic;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;

namespace ILRuntime.Runtime.Generated
{
    internal unsafe partial class System_Math_Binding
    {
        /// <summary>
        /// Reads the one double argument from the slot below esp, takes its square root and writes
        /// it back into that slot, so the result replaces the argument.
        /// </summary>
        static StackObject* Sqrt_0(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            double value = *(double*)&ptr->Value;

            double result = Math.Sqrt(value);

            ptr->ObjectType = ObjectTypes.Double;
            *(double*)&ptr->Value = result;
            // The slot after the result becomes the new top of the stack.
            return ptr + 1;
        }

        static StackObject* Abs_1(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
        {
            StackObject* ptr = ILIntepreter.Minus(esp, 1);
            // A float uses only the first 4 bytes, those of Value.
            float value = *(float*)&ptr->Value;

            float result = Math.Abs(value);

            ptr->ObjectType = ObjectTypes.Float;
            *(float*)&ptr->Value = result;
            return ptr + 1;
        }
    }
}
