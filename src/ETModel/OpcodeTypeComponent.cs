/*
 * On Awake, reads every [Message] type from GameSystem's index and fills two dictionaries, opcode
 * to type and type to opcode. GetOpcode and GetType then read them.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Maps opcodes and message types both ways, from the [Message] attributes of the known types.
    /// </summary>
    public class OpcodeTypeComponent : Component, IAwake
    {
        private readonly Dictionary<ushort, Type> types = new Dictionary<ushort, Type>();
        private readonly Dictionary<Type, ushort> opcodes = new Dictionary<Type, ushort>();

        public void Awake()
        {
            foreach (Type type in Game.System.GetTypes(typeof(MessageAttribute)))
            {
                foreach (MessageAttribute attribute in type.GetCustomAttributes(typeof(MessageAttribute), false))
                {
                    // Indexer assignment: if two types share an opcode, the last one seen wins
                    // here, while the earlier type still maps to that opcode in opcodes.
                    this.types[attribute.Opcode] = type;
                    this.opcodes[type] = attribute.Opcode;
                }
            }
        }

        public ushort GetOpcode(Type type)
        {
            // Throws KeyNotFoundException for a type without a [Message] attribute, whereas
            // GetType returns null for an unknown opcode.
            return this.opcodes[type];
        }

        public Type GetType(ushort opcode)
        {
            this.types.TryGetValue(opcode, out Type type);
            return type;
        }
    }
}
