/*
 * Packet layout constants, the message handler contract, the parser's two states, and a struct
 * that pairs a received opcode with its message object.
 */
using System;

namespace ETModel
{
    #region 消息

    public static class Packet
    {
        public const int PacketSizeLength2 = 2;
        public const int PacketSizeLength4 = 4;
        public const int MinPacketSize = 2;
        /// <summary>
        /// The opcode is a two-byte ushort at bytes 0 and 1, so the message body starts at index 2.
        /// </summary>
        public const int OpcodeIndex = 0;
        public const int MessageIndex = 2;
    }

    #endregion 消息

    public interface IMHandler
	{
		void Handle(Session session, object message);
		
		Type GetMessageType();
	}

    public enum ParserState
    {
        PacketSize,
        PacketBody
    }

    /// <summary>
    /// A received message with the opcode it came with.
    /// </summary>
    public struct MessageInfo
    {
        public ushort Opcode { get; }

        public object Message { get; set; }

        public MessageInfo(ushort opcode, object message)
        {
            this.Opcode = opcode;
            this.Message = message;
        }
    }
}
