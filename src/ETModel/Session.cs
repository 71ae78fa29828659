/*
 * The constructor starts a thread-pool task that connects and reads, appending bytes to a buffer
 * that a two-state parser cuts into length-prefixed packets. Each complete packet is posted to
 * OneThreadSynchronizationContext. When that context's Update runs, Dispatch finds the message
 * type for the packet's opcode, builds the protobuf message and passes it to
 * MessageDispatherComponent. Connection and read errors are logged on the main thread unless the
 * session is already disposed.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Google.Protobuf;

namespace ETModel
{
    /// <summary>
    /// One TCP connection. Packets are read and cut off the main thread; each is then parsed and
    /// dispatched on the main thread through OneThreadSynchronizationContext.
    /// </summary>
    public sealed class Session : Component
    {
        private readonly TcpClient client = new TcpClient();
        /// <summary>
        /// Holds bytes across reads until a whole size field or body is present; only the receive
        /// task touches it.
        /// </summary>
        private readonly List<byte> received = new List<byte>();
        /// <summary>
        /// Persists between reads, so a size field or body split across reads is resumed rather
        /// than reread.
        /// </summary>
        private ParserState state = ParserState.PacketSize;
        private int packetSize;

        public Session(string host, int port)
        {
            // Returns before the connection exists.
            Task.Run(() => this.ReceiveAsync(host, port));
        }

        private async Task ReceiveAsync(string host, int port)
        {
            try
            {
                await this.client.ConnectAsync(host, port);
                NetworkStream stream = this.client.GetStream();
                byte[] buffer = new byte[8192];
                int count;
                // ReadAsync returns zero when the peer closes, ending the loop without a log. An
                // exception thrown by Parse also ends it, through the catch below.
                while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    this.Parse(buffer, count);
                }
            }
            catch (Exception e)
            {
                if (!this.IsDisposed)
                {
                    // Posted so that the log call runs on the main thread.
                    OneThreadSynchronizationContext.Instance.Post(_ => Log.Error(e), null);
                }
            }
        }

        private void Parse(byte[] buffer, int count)
        {
            this.received.AddRange(new ArraySegment<byte>(buffer, 0, count));
            while (true)
            {
                switch (this.state)
                {
                    case ParserState.PacketSize:
                        // Example: if a read brings the size field plus half a body, the size is
                        // taken, the state becomes PacketBody and the method returns. The next
                        // read completes the body.
                        if (this.received.Count < Packet.PacketSizeLength4)
                        {
                            return;
                        }
                        // The prefix is removed before the body is read, so packetSize counts only
                        // the bytes after it.
                        this.packetSize = BinaryPrimitives.ReadInt32LittleEndian(this.Take(Packet.PacketSizeLength4));
                        if (this.packetSize < Packet.MinPacketSize)
                        {
                            // Stops reading: the exception reaches the catch in ReceiveAsync,
                            // which logs it, and no further packets are parsed.
                            throw new Exception($"packet size {this.packetSize} is below {Packet.MinPacketSize}");
                        }
                        this.state = ParserState.PacketBody;
                        break;
                    case ParserState.PacketBody:
                        if (this.received.Count < this.packetSize)
                        {
                            return;
                        }
                        byte[] packet = this.Take(this.packetSize);
                        // Each packet is a new array, so every posted closure keeps its own bytes.
                        OneThreadSynchronizationContext.Instance.Post(_ => this.Dispatch(packet), null);
                        this.state = ParserState.PacketSize;
                        break;
                }
            }
        }

        private byte[] Take(int count)
        {
            // Copies the front of the buffer and then removes it, so the remaining bytes shift to
            // index zero.
            byte[] bytes = this.received.GetRange(0, count).ToArray();
            this.received.RemoveRange(0, count);
            return bytes;
        }

        private void Dispatch(byte[] packet)
        {
            // A packet posted before Dispose may run afterwards; it is dropped.
            if (this.IsDisposed)
            {
                return;
            }

            // The opcode is read little-endian at Packet.OpcodeIndex, and the message occupies
            // everything from Packet.MessageIndex to the end.
            ushort opcode = BinaryPrimitives.ReadUInt16LittleEndian(packet.AsSpan(Packet.OpcodeIndex));
            Type type = Game.Scene.GetComponent<OpcodeTypeComponent>().GetType(opcode);
            if (type == null)
            {
                Log.Error($"no message type for opcode {opcode}");
                return;
            }

            IMessage message = (IMessage)Activator.CreateInstance(type);
            message.MergeFrom(packet, Packet.MessageIndex, packet.Length - Packet.MessageIndex);
            Game.Scene.GetComponent<MessageDispatherComponent>().Handle(this, new MessageInfo(opcode, message));
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            // base.Dispose runs before the client closes, so when the closed client makes the
            // pending read throw, ReceiveAsync sees the session as disposed and logs nothing.
            base.Dispose();
            this.client.Dispose();
        }
    }
}
