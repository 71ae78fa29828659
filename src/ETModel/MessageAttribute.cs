using System;

namespace ETModel
{
    /// <summary>
    /// Gives a message class its opcode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageAttribute : BaseAttribute
    {
        public ushort Opcode { get; }

        public MessageAttribute(ushort opcode)
        {
            this.Opcode = opcode;
        }
    }
}
