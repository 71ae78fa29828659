namespace ETModel
{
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
