/*
 * On Awake, instantiates each [MessageHandler] class and files it under the opcode that
 * OpcodeTypeComponent gives for the handler's message type. Handle looks up a received message's
 * opcode and passes the message to every handler in registration order. Awake needs
 * OpcodeTypeComponent already on the scene and awoken, and GameSystem's type index already filled.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Passes each received message to the handlers registered for its opcode.
    /// </summary>
    public class MessageDispatherComponent : Component, IAwake
    {
        private readonly Dictionary<ushort, List<IMHandler>> handlers = new Dictionary<ushort, List<IMHandler>>();

        public void Awake()
        {
            OpcodeTypeComponent opcodeTypeComponent = Game.Scene.GetComponent<OpcodeTypeComponent>();
            foreach (Type type in Game.System.GetTypes(typeof(MessageHandlerAttribute)))
            {
                if (!(Activator.CreateInstance(type) is IMHandler handler))
                {
                    Log.Error($"message handler {type.Name} does not implement IMHandler");
                    continue;
                }
                // GetOpcode indexes a dictionary, so a handler whose message type has no [Message]
                // attribute throws KeyNotFoundException and aborts the rest of Awake.
                this.RegisterHandler(opcodeTypeComponent.GetOpcode(handler.GetMessageType()), handler);
            }
        }

        /// <summary>
        /// Several handlers may share an opcode; each one receives the message.
        /// </summary>
        public void RegisterHandler(ushort opcode, IMHandler handler)
        {
            if (!this.handlers.TryGetValue(opcode, out List<IMHandler> list))
            {
                list = new List<IMHandler>();
                this.handlers.Add(opcode, list);
            }
            list.Add(handler);
        }

        public void Handle(Session session, MessageInfo messageInfo)
        {
            if (!this.handlers.TryGetValue(messageInfo.Opcode, out List<IMHandler> list))
            {
                // An unknown opcode is logged and the message dropped.
                Log.Error($"no message handler for opcode {messageInfo.Opcode}");
                return;
            }

            foreach (IMHandler handler in list)
            {
                // Each handler runs in its own try, so one that throws is logged and the rest
                // still run.
                try
                {
                    handler.Handle(session, messageInfo.Message);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }
    }
}
