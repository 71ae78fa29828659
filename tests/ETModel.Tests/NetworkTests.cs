/*
 * Tests the client's network path from raw TCP bytes to dispatched messages. Each test opens a
 * loopback listener that acts as the server and has NetworkComponent connect to it. The listener
 * writes frames built by Packet, and the test ticks the player loop, draining
 * OneThreadSynchronizationContext where needed, until the log or a handler counter shows the
 * result. The second test wraps its handler through IMHandlerAdapter, so dispatch reaches it
 * through the same adaptor that interpreted handlers use.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using ETModel;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;
using UnityEngine;
using Xunit;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ETModel.Tests
{
    /// <summary>
    /// Wrapped in an ILTypeInstance so the adaptor's calls land on Handle and GetMessageType; it
    /// remembers the last session and counts the messages it received.
    /// </summary>
    public class NetworkTestsHotHandler
    {
        public int Count;
        public Session Session;

        public void Handle(Session session, object message)
        {
            Assert.IsType<Login_GetEmailCode_Response_1>(message);
            this.Session = session;
            ++this.Count;
        }

        public Type GetMessageType()
        {
            return typeof(Login_GetEmailCode_Response_1);
        }
    }

    public class NetworkTests
    {
        /// <summary>
        /// Log text expected each time the model side processes a Login_GetEmailCode_Response_1;
        /// the counts of this text are compared with the handler calls.
        /// </summary>
        private const string Handled = "Login_GetEmailCode_Response_1   Model Logic Processing";

        /// <summary>
        /// Frame layout: a 4-byte length that counts the opcode plus the body, then a 2-byte
        /// opcode, then the body, with both numbers in BitConverter's machine byte order. Example:
        /// two body bytes give an 8-byte packet whose length field is 4.
        /// </summary>
        private static byte[] Packet(ushort opcode, params byte[] message)
        {
            byte[] packet = new byte[6 + message.Length];
            BitConverter.GetBytes(2 + message.Length).CopyTo(packet, 0);
            BitConverter.GetBytes(opcode).CopyTo(packet, 4);
            message.CopyTo(packet, 6);
            return packet;
        }

        private static int Count(string text, string part)
        {
            // Escaping makes the part match literally, so the result is the number of
            // non-overlapping occurrences.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void PacketFromTheServerReachesTheLoginHandler()
        {
            using (TestEnv env = new TestEnv())
            {
                // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint when
                // connecting.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                GameObject go = new GameObject("Init");
                go.AddComponent<Init>();
                // Waits for Init to log its startup line before it uses the scene's
                // NetworkComponent.
                TestEnv.TickUntil(() => env.Output.Contains("Init:"));

                Game.Scene.GetComponent<NetworkComponent>().Create("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                // Blocks until the connection opened by Create arrives.
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    // No body, so the frame is 6 bytes with a length field of 2.
                    server.GetStream().Write(Packet(OuterOpcode.Login_GetEmailCode_Response_1));
                    TestEnv.TickUntil(() => env.Output.Contains("[Error] " + Handled));
                }
                UnityEngine.Object.Destroy(go);
                Game.Scene.Dispose();
                listener.Stop();
            }
        }

        [Fact]
        public void SplitAndJoinedPacketsAreEachDispatchedOnceAndUnknownOpcodesAreLogged()
        {
            using (TestEnv env = new TestEnv())
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Game.Scene.AddComponent<OpcodeTypeComponent>();
                NetworkComponent network = Game.Scene.AddComponent<NetworkComponent>();
                MessageDispatherComponent dispatcher = Game.Scene.AddComponent<MessageDispatherComponent>();
                NetworkTestsHotHandler hot = new NetworkTestsHotHandler();
                ILTypeInstance instance = new ILTypeInstance(new ILType(typeof(NetworkTestsHotHandler)), hot);
                IMHandler adaptor = (IMHandler)new IMHandlerAdapter().CreateCLRInstance(new AppDomain(), instance);
                Assert.Equal(typeof(Login_GetEmailCode_Response_1), adaptor.GetMessageType());
                dispatcher.RegisterHandler(OuterOpcode.Login_GetEmailCode_Response_1, adaptor);

                Session session = network.Create("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    server.NoDelay = true;
                    // 8 bytes in total: length 4, the opcode, and the two body bytes.
                    byte[] packet = Packet(OuterOpcode.Login_GetEmailCode_Response_1, 0x08, 0x01);
                    // The first 2 bytes do not complete the length header and the next 5 still
                    // leave the body one byte short. NoDelay and the sleeps make the pieces arrive
                    // as separate reads, so the reader has to buffer a partial frame.
                    server.GetStream().Write(packet, 0, 2);
                    Thread.Sleep(50);
                    server.GetStream().Write(packet, 2, 5);
                    Thread.Sleep(50);
                    OneThreadSynchronizationContext.Instance.Update();
                    Assert.Equal(0, hot.Count);
                    // One write carries the missing last byte of the first frame, a full copy, a
                    // bodiless frame with the Request opcode, and another copy. That makes three
                    // responses and one opcode the reader cannot map to a type.
                    server.GetStream().Write(packet.Skip(7).Concat(packet).Concat(Packet(OuterOpcode.Login_GetEmailCode_Request_1)).Concat(packet).ToArray());
                    TestEnv.TickUntil(() =>
                    {
                        OneThreadSynchronizationContext.Instance.Update();
                        return hot.Count == 3;
                    });
                    // The extra wait and drain check that nothing is dispatched twice: the count
                    // has to stay at exactly 3.
                    Thread.Sleep(50);
                    OneThreadSynchronizationContext.Instance.Update();
                    Assert.Equal(3, hot.Count);
                    Assert.Same(session, hot.Session);
                    Assert.Equal(3, Count(env.Output, Handled));
                    Assert.Equal(1, Count(env.Output, "[Error] no message type for opcode 101"));

                    // Calls the dispatcher directly with an opcode that has no registered handler,
                    // so the dispatcher only logs an error.
                    dispatcher.Handle(session, new MessageInfo(OuterOpcode.Login_keyLogin_Response_25, new Login_GetEmailCode_Response_1()));
                    Assert.Contains("[Error] no message handler for opcode 110", env.Output);

                    // A length field of 1 is smaller than the 2 bytes the opcode needs, so the
                    // reader reports the size as too small.
                    server.GetStream().Write(new byte[] { 1, 0, 0, 0 });
                    TestEnv.TickUntil(() =>
                    {
                        OneThreadSynchronizationContext.Instance.Update();
                        return env.Output.Contains("packet size 1 is below 2");
                    });
                }
                Game.Scene.Dispose();
                listener.Stop();
            }
        }
    }
}
