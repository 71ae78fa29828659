/*
 * Handle casts an untyped message to the type argument and passes it to Run; GetMessageType
 * reports that type to callers that hold only an IMHandler.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// Base of the handlers of one message type.
    /// </summary>
    public abstract class AMHandler<Message> : IMHandler where Message : class
    {
        protected abstract void Run(Session session, Message message);

        public void Handle(Session session, object msg)
        {
            // The as-cast yields null both for a null message and for one of another type; either
            // is logged and Run is skipped.
            Message message = msg as Message;
            if (message == null)
            {
                Log.Error($"message type mismatch: {msg?.GetType().Name} to {typeof(Message).Name}");
                return;
            }
            this.Run(session, message);
        }

        public Type GetMessageType()
        {
            return typeof(Message);
        }
    }
}
