/*
 * Checks the framework's packet socket over a real loopback TCP pair. TextPacket writes and reads
 * one string, TestSocket builds it from the stream and records the type of every packet handed to
 * ProcessRead, and Connected joins two such sockets. One test sends a ping ahead of a large text
 * packet and checks both the framing and the ping's answer. The other checks that a read waits for
 * a packet written later from another thread.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Alrelin.AppFramework.Net;
using Xunit;

namespace Tests
{
    public class AlrelinAppFrameworkTests
    {
        /// <summary>
        /// The BinaryReader constructor leaves Text empty for ReadData to fill; ReadData reads back
        /// the length-prefixed string that WriteData wrote, and GetMaxTypeVal returns type 3 so the
        /// base accepts it.
        /// </summary>
        class TextPacket : NetPacketDisposable
        {
            public const uint TypeText = 3;
            public string Text;
            public TextPacket(string text) : base(TypeText) { Text = text; }
            public TextPacket(BinaryReader br) : base(br) { }
            protected override uint GetMaxTypeVal() { return TypeText; }
            protected override void WriteData(BinaryWriter bw, int options) { bw.Write(Text); }
            protected override void ReadData(BinaryReader br) { Text = br.ReadString(); }
        }

        class TestSocket : NetSocket
        {
            /// <summary>
            /// Starts at uint.MaxValue so an assert can tell whether any packet reached
            /// ProcessRead; each call overwrites it with the type just seen.
            /// </summary>
            public uint LastType = uint.MaxValue;
            public TestSocket(Socket s) : base(s, "test", true) { }
            protected override NetPacketDisposable ProcessRead(BinaryReader reader, uint type)
            {
                LastType = type;
                // Only text packets are built; any other type yields null, so the ping's answer in
                // the first test shows up only as LastType.
                return type == TextPacket.TypeText ? new TextPacket(reader) : null;
            }
        }

        /// <summary>Two sockets connected to each other over the loopback.</summary>
        static void Connected(out TestSocket a, out TestSocket b)
        {
            // Port 0 lets the system pick a free port. Connect succeeds before AcceptSocket
            // because the started listener queues the pending connection, and stopping the
            // listener afterwards leaves the accepted socket open.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            a = new TestSocket(client);
            b = new TestSocket(listener.AcceptSocket());
            listener.Stop();
        }

        [Fact]
        public void PacketsAreFramedByTheirLengthAndPingIsAnsweredOnTheWay()
        {
            TestSocket a, b;
            Connected(out a, out b);
            try
            {
                string received = null;
                long size = 0;
                b.PacketParsed += (s, p) => { received = ((TextPacket)p).Text; size = p.BytesCount; };

                // A bare packet of the check-answer type with no data, written first so the reader
                // meets it before the text.
                var ping = new NetPacketDisposable(NetPacketBase.TypeCheckAnswer);
                a.WritePacket(ping);
                ping.Release();
                string text = new string('ж', 3000);
                var packet = new TextPacket(text);
                a.WritePacket(packet);
                packet.Release();

                // the ping is answered and skipped; the text packet, far bigger than the first buffer, comes whole
                b.ReadPacket(TextPacket.TypeText, 2);
                Assert.Equal(text, received);
                Assert.Equal(packet.BytesCount, size);
                // 6000 bytes of text (3000 'ж', two UTF-8 bytes each), 2 bytes for the 7-bit
                // encoded length BinaryWriter puts before a string (6000 is above 127 and below
                // 16384), and 12 more counted by the base packet.
                Assert.Equal(12 + 2 + 6000, size);

                // This reads the ack that b sent back for the ping; ProcessRead returns null for
                // it, so only LastType shows it arrived.
                a.ReadPacket(NetSocket.ALL_PACKETS_NEED_READ, 2);
                Assert.Equal(NetPacketBase.TypeCheckAck, a.LastType);
            }
            finally
            {
                a.Close();
                b.Close();
            }
        }

        [Fact]
        public void AnAnswerThatComesWithinTheWaitIsRead()
        {
            TestSocket a, b;
            Connected(out a, out b);
            try
            {
                string received = null;
                b.PacketParsed += (s, p) => { received = ((TextPacket)p).Text; };
                // the answer comes half a second later, well within the two seconds waited for it
                var writer = new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    var packet = new TextPacket("ответ");
                    a.WritePacket(packet);
                    packet.Release();
                });
                writer.Start();
                // ReadPacket blocks on b until the delayed packet arrives; the Join after it makes
                // sure the writer thread has finished before the assert.
                b.ReadPacket(TextPacket.TypeText, 2);
                writer.Join();
                Assert.Equal("ответ", received);
            }
            finally
            {
                a.Close();
                b.Close();
            }
        }
    }
}
