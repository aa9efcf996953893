/*
 * Unit tests of the runtime library's building blocks, driven through its own public types and,
 * for internal ones, by reflection through invokeInternal. Packet framing, settings parsing,
 * records maps, PTZ command bytes, audio decoding, project files, the camera catalogue and
 * day-list records are each checked on their own. Two tests set up a loopback TcpListener as the
 * video server and talk to a real TServer through readCommand, receive and sendEvent. Tests that
 * use packetConsts or ProtectedConsts load test values first, and the ProtectedConsts tests
 * restore the saved values in finally. PacketConstsCollection keeps the collection's tests from
 * running in parallel, because those constants are static.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Decoders;
using Domination.Utils;
using packetParser;
using PTZ;
using vi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The wire constants (packetConsts) are static: the tests that set them run apart from the
    /// others.
    /// </summary>
    [CollectionDefinition("packetConsts", DisableParallelization = true)]
    public class PacketConstsCollection
    {
    }

    /// <summary>
    /// The rules the runtime library's jobs rest on, through its own classes: packet framing and
    /// the XOR of the exchange key, the digest login, settings parsing, the records map, a PTZ
    /// protocol's bytes, audio decoding.
    /// </summary>
    [Collection("packetConsts")]
    public class RuntimeTests
    {
        /// <summary>
        /// A constant block as the program hands it to packetConsts.Deserialize (test values).
        /// </summary>
        private static readonly byte[] Block =
        {
            0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88,
            16, 0, 0, 0, 12, 0, 0, 0, 0, 0, 8, 0,
        };

        /// <summary>
        /// Assembly of the runtime library, found through one of its public types, so that its
        /// internal types can be reached by name.
        /// </summary>
        private static readonly Assembly Runtime = typeof(TPacket).Assembly;

        /// <summary>
        /// Calls a method of a type in the runtime assembly by name, whatever its visibility;
        /// target is null for a static method. GetType throws if the type is missing; a missing
        /// method leaves GetMethod returning null, and the Invoke then fails.
        /// </summary>
        private static object invokeInternal(string typeName, string method, object target, params object[] args)
        {
            var type = Runtime.GetType(typeName, true);
            return type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Invoke(target, args);
        }

        [Fact]
        public void OutgoingPacketIsFramedAndXoredWithTheKeyByte()
        {
            packetConsts.Deserialize(Block);
            // Deserialize sets the sizes the framing below relies on: a 16-byte packet header and
            // a 12-byte image header.
            Assert.Equal(16, packetConsts.PHEADERSIZE);
            Assert.Equal(12, packetConsts.PIMAGEHEADERSIZE);
            Assert.Equal(0x80000, packetConsts.MAXPACKETSIZE);

            var data = Encoding.ASCII.GetBytes("timegap=40");
            const uint key = 0x0123405;
            // A command packet carries the command byte first, then the text.
            var packet = new TPacket(data, key, EPacketType.ptCommand, commandConsts.COMMAND_SET);

            // dataSize is the 16-byte header, plus the command byte, plus the 10 bytes of text:
            // 27.
            Assert.Equal(16 + 1 + data.Length, packet.dataSize);
            // The XOR uses one byte of Block chosen by key % 8: 0x0123405 ends in binary 101, so
            // it is byte 5.
            byte keyByte = Block[key % 8];
            // Every byte is XORed with that one byte, so both the first header byte and the
            // command byte at offset 16 show it.
            Assert.Equal((byte)(0x11 ^ keyByte), packet.buffer[0]);
            Assert.Equal((byte)(commandConsts.COMMAND_SET ^ keyByte), packet.buffer[16]);

            // the receiver undoes the XOR and reads the header
            var received = (byte[])packet.buffer.Clone();
            // xorData applies the same XOR, which undoes itself; after it the header can be
            // parsed.
            TPacket.xorData(received, key);
            SPacketHeader header;
            Assert.True(TPacket.ParsePacketHeader(received, out header));
            Assert.Equal(EPacketType.ptCommand, header.PacketType);
            // size counts what follows the header, the command byte plus the text: 11.
            Assert.Equal(data.Length + 1, header.size);
            // The text starts at offset 17, after the header and the command byte.
            Assert.Equal("timegap=40", Encoding.ASCII.GetString(received, 17, data.Length));

            // an inner connection (key 0) sends in the clear
            var plain = new TPacket(data, 0, EPacketType.ptCommand, 1);
            // With key 0, the first eight bytes go out equal to the first eight bytes of Block.
            Assert.Equal(Block.Take(8), plain.buffer.Take(8));
        }

        [Fact]
        public void HeaderWithoutTheMagicIsRefused()
        {
            packetConsts.Deserialize(Block);
            // This header has Block's first eight bytes, a JPEG type and size 100; flipping every
            // bit of byte 3 leaves only the magic wrong.
            var header = new byte[16];
            Array.Copy(Block, header, 8);
            BitConverter.GetBytes((int)EPacketType.ptJpeg).CopyTo(header, 8);
            BitConverter.GetBytes(100).CopyTo(header, 12);
            header[3] ^= 0xFF;

            SPacketHeader parsed;
            // A refused parse leaves a default header: ptNone and size 0.
            Assert.False(TPacket.ParsePacketHeader(header, out parsed));
            Assert.Equal(EPacketType.ptNone, parsed.PacketType);
            Assert.Equal(0, parsed.size);
        }

        [Fact]
        public void ProtocolZeroLoginSendsThePasswordAndThePlayerFlag()
        {
            var sent = new List<Tuple<byte, string>>();
            Action<byte, string> send = (command, text) => sent.Add(Tuple.Create(command, text));
            // LoginLogic is internal: it is built by Activator with protocol 0, the user, the
            // password and the send callback, and Login(true) is then called by reflection.
            var type = Runtime.GetType("vi.LoginLogic", true);
            invokeInternal("vi.LoginLogic", "Login", Activator.CreateInstance(type, 0, "admin", "secret", send), true);
            // Protocol 0 sends a single command, 7, with the quoted user and password joined by
            // "=", followed by " 1" for the flag true.
            Assert.Equal(Tuple.Create((byte)7, "\"admin\"=\"secret\" 1"), sent.Single());
        }

        [Fact]
        public void ServerSettingsTextBecomesKeyValuePairs()
        {
            // Lines in angle brackets: a quoted value, an unquoted value, a nested element
            // video.input > [1] holding caption.text, and an entry named xml.bad.
            const string text = "<server.inn=\"77012\"/>\r\n<timegap=40/>\r\n<video.input>\r\n<[1]>\r\n" +
                                "<caption.text=\"Вход & <двор>\"/>\r\n</[1]>\r\n</video.input>\r\n<xml.bad=1/>";
            // ParseSettings is static, hence the null target.
            var pairs = (KeyValuePair<string, string>[])invokeInternal("vi.SettingsParser", "ParseSettings", null, text);
            var settings = pairs.ToDictionary(p => p.Key, p => p.Value);

            Assert.Equal("77012", settings["server.inn"]);
            Assert.Equal("40", settings["timegap"]);
            // Nested names are joined with dots, and a quoted value keeps its & and angle brackets
            // as written.
            Assert.Equal("Вход & <двор>", settings["video.input.[1].caption.text"]);
            Assert.False(settings.ContainsKey("xml.bad"));
        }

        [Fact]
        public void RecordsMapSlicesOverlappingPiecesByHighestPriority()
        {
            // Three pieces: 0..100 at priority 0, 50..150 at Alarm, and 120..130 at Signal, which
            // lies inside the Alarm piece.
            var map = new RecordsMap();
            map.Add(new RecordPiece { Start = 0, Duration = 100, Priority = 0 });
            map.Add(new RecordPiece { Start = 50, Duration = 100, Priority = RecordingPriority.Alarm });
            map.Add(new RecordPiece { Start = 120, Duration = 10, Priority = RecordingPriority.Signal });

            var pieces = map.Select(p => Tuple.Create(p.Start, p.End, p.Priority)).ToArray();
            // Where pieces overlap, the higher priority keeps the time: the first piece is cut at
            // 50, and the Signal piece leaves no slice of its own inside 50..150.
            Assert.Equal(new[]
            {
                Tuple.Create(0, 50, 0u),
                Tuple.Create(50, 150, RecordingPriority.Alarm),
            }, pieces);
            // First and Last give the earliest start and the latest end.
            Assert.Equal(0, map.First.Start);
            Assert.Equal(150, map.Last.End);
        }

        [Fact]
        public void UnquotedSettingsStayApartAndADigitNameIsDropped()
        {
            const string text = "<server.mode=auto/>\r\n<server.codec=mjpeg/>\r\n<1wire.enabled=1/>\r\n<timegap=40/>";
            var pairs = (KeyValuePair<string, string>[])invokeInternal("vi.SettingsParser", "ParseSettings", null, text);
            var settings = pairs.ToDictionary(p => p.Key, p => p.Value);

            // Each unquoted value ends at its own line: a key gets only its own text.
            Assert.Equal("auto", settings["server.mode"]);
            Assert.Equal("mjpeg", settings["server.codec"]);
            Assert.Equal("40", settings["timegap"]);
            // A name that starts with a digit is dropped.
            Assert.False(settings.ContainsKey("1wire.enabled"));
        }

        [Fact]
        public void RecordsMapSplitsAPieceAroundARemovedRangeAndCutsEveryPieceARecordCovers()
        {
            var map = new RecordsMap();
            map.Add(new RecordPiece { Start = 0, Duration = 100, Priority = 0 });
            // Removing 40..60 from the middle of 0..100 splits the piece in two: 0..40 and
            // 60..100.
            map.Remove(40, 20);
            Assert.Equal(new[] { Tuple.Create(0, 40, 0u), Tuple.Create(60, 100, 0u) },
                map.Select(p => Tuple.Create(p.Start, p.End, p.Priority)).ToArray());

            map = new RecordsMap();
            map.Add(new RecordPiece { Start = 10, Duration = 40, Priority = 0 });
            map.Add(new RecordPiece { Start = 60, Duration = 40, Priority = 0 });
            // An Alarm piece over 0..110 covers both earlier pieces, 10..50 and 60..100, so it
            // alone remains.
            map.Add(new RecordPiece { Start = 0, Duration = 110, Priority = RecordingPriority.Alarm });
            Assert.Equal(new[] { Tuple.Create(0, 110, RecordingPriority.Alarm) },
                map.Select(p => Tuple.Create(p.Start, p.End, p.Priority)).ToArray());
        }

        [Fact]
        public void UplinkWithAPlainDottedHostConnectsToThatAddress()
        {
            // The collection is given the server's own address and port.
            var tunnels = new TunnelsCollection(Domination.Net.IPAddress.TryParse("127.0.0.1:7000"));
            // The uplink text names host, port and inn; a host written as plain dotted digits is
            // used as the address just as it stands.
            var tunnel = tunnels.OnConnect("host=192.168.0.5 port=7010 inn=77012");
            Assert.Equal(Domination.Net.IPAddress.TryParse("192.168.0.5:7010"), tunnel.ConnectedAddress);
            Assert.Equal("77012", tunnel.Inn);
        }

        [Fact]
        public void PelcoDFramesCarryAddressCommandSpeedAndChecksum()
        {
            // Pelco-D frames are 7 bytes: sync 0xFF, address, two command bytes, pan speed, tilt
            // speed, and a checksum equal to the sum of bytes 2..6 modulo 256.
            var pelco = new PelcoD(1);
            // Right at speed 4: the second command byte is 02 and both speed bytes are 08, so the
            // checksum is 01+02+08+08 = 0x13.
            Assert.Equal("ff010002080813", pelco.command_pantilt(Directions.RIGHT, 4));
            // Left and up together give 0x0C; at speed 14 both speed bytes are 0x3F, and
            // 01+0C+3F+3F = 0x8B.
            Assert.Equal("ff01000c3f3f8b", pelco.command_pantilt(Directions.LEFT_UP, 14));
            Assert.Equal("ff010020000021", pelco.command_zoom(Directions.TELE, 1));
            // Speed 0 sends all-zero commands, so the checksum is just the address.
            Assert.Equal("ff010000000001", pelco.command_pantilt(Directions.UP, 0));
        }

        [Fact]
        public void PelcoDAutopanOffSendsTheScanBitWithoutTheSense()
        {
            // 0x90 in the first command byte is the sense bit together with the scan bit; off
            // sends 0x10, the scan bit alone. The checksums are 01+90 = 91 and 01+10 = 11.
            Assert.Equal("ff019000000091", new PelcoD(1).command_autopan(true));
            Assert.Equal("ff011000000011", new PelcoD(1).command_autopan(false));
            // The class in the ptz namespace must build the same frame.
            Assert.Equal("ff011000000011", new ptz.PelcoD(1).command_autopan(false));
        }

        [Fact]
        public void ThePresetsAPtzProtocolAdvertisesAreEachRecalledByTheirOwnCommand()
        {
            // For each protocol, the top preset it reports must give a command different from the
            // preset just below it.
            foreach (IPTZ protocol in new IPTZ[] { new Panas850(1), new LILIN(1) })
            {
                protocol.get_preset_range(out int max, out int min);
                Assert.NotEqual(protocol.command_preset(max - 1, false), protocol.command_preset(max, false));
            }
        }

        [Fact]
        public void SlavePtzTurnsToANegativePanAsTheSameAngleBelowFullCircle()
        {
            // Fastrax: pan in units of 3/320 degree, high byte first; -90 is 270 degrees (28800)
            byte[] fastrax = ((IPTZ)new Fastrax(1)).SetPTZ(-90, 0, 1)[0].Cmd;
            // 28800 is 0x7080: 270 degrees × 320 / 3.
            Assert.Equal(new byte[] { 0x70, 0x80 }, new[] { fastrax[3], fastrax[4] });
            fastrax = ((IPTZ)new Fastrax(1)).SetPTZ(10.5, 0, 1)[0].Cmd;
            // 10.5 × 320 / 3 = 1120, which is 0x0460.
            Assert.Equal(new byte[] { 0x04, 0x60 }, new[] { fastrax[3], fastrax[4] });
            // The Fastrax of the ptz namespace gives the same bytes.
            fastrax = ((ptz.IPTZ)new ptz.Fastrax(1)).SetPTZ(-90, 0, 1)[0].Cmd;
            Assert.Equal(new byte[] { 0x70, 0x80 }, new[] { fastrax[3], fastrax[4] });

            // Panasonic: pan in tenths of a degree as four digits of its absolute pan move
            foreach (var panasonic in new[] { ((IPTZ)new Panas850(1)).SetPTZ(-90, 0), ((ptz.IPTZ)new ptz.Panas850(1)).SetPTZ(-90, 0) })
            {
                // Picks from the list the single command whose text at 6..16 marks the absolute
                // pan move.
                string pan = panasonic.Select(c => Encoding.ASCII.GetString(c.Cmd)).Single(c => c.Substring(6, 11) == "GCN:20214C0");
                // The four digits are read from two pairs of positions; -90 gives 270.0 degrees,
                // which is 2700 tenths.
                Assert.Equal("2700", "" + pan[22] + pan[23] + pan[30] + pan[31]);
            }
        }

        [Fact]
        public void CameraSoundIsDecodedToLittleEndianPcm()
        {
            var output = new MemoryStream();
            // G.711 μ-law: 0xFF is 0, 0x00 is -32124 (0x8284) and 0x80 is 32124 (0x7D7C), each
            // written low byte first.
            new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._64kbps, null)
                .decode(new MemoryStream(new byte[] { 0xFF, 0x00, 0x80 }), output);
            Assert.Equal(new byte[] { 0x00, 0x00, 0x84, 0x82, 0x7C, 0x7D }, output.ToArray());

            output = new MemoryStream();
            // A-law 0xD5 decodes to 8, written as 08 00.
            new G711_G72x_Decoder(G711_G72x_Decoder.BitStream.ALaw, null)
                .decode(new MemoryStream(new byte[] { 0xD5 }), output);
            Assert.Equal(new byte[] { 0x08, 0x00 }, output.ToArray());

            // G.726 at 32 kbit/s: two codes a byte, silence stays near zero
            output = new MemoryStream();
            new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._32kbps, null)
                .decode(new MemoryStream(new byte[] { 0x00, 0x00 }), output);
            // Two bytes hold four 4-bit codes, which give four 16-bit samples: 8 bytes.
            Assert.Equal(8, output.Length);
        }

        [Fact]
        public void ProjectFileKeepsServersViewsCellsAndUserSettings()
        {
            // A fresh file name in the temp folder; the file is deleted in finally.
            string file = Path.Combine(Path.GetTempPath(), "rt-project-" + Guid.NewGuid() + ".xml");
            try
            {
                var host = Domination.Net.Host.TryParse("127.0.0.1:7000");
                // The project is created and loaded for the user оператор, with a default Timegap
                // of 80.
                var project = new XMLProject(file, new Version(1, 0), new XMLProject.Defaults { Timegap = 80 });
                project.Load("оператор");
                project.SetServer(new ServerAttributes(host, true, Domination.Net.PathString.Empty, false));
                project.SetView(new ВидType(Domination.VideoOutput.GridType.Grid_15, "Двор", true, 1, 1));
                // Cell 2 of the view Двор gets source 3 of the host and timegap 40.
                project.SetCell("Двор", new CellType(2, host, 3, 40, true));
                project.Settings.LastActiveView = "Двор";
                project.Save();

                // A second instance reads the saved file, so every check below goes through the
                // disk.
                var loaded = new XMLProject(file, new Version(1, 0), new XMLProject.Defaults { Timegap = 80 });
                loaded.Load("оператор");
                var servers = new List<Domination.Net.Host>();
                // GetServerList fills the list and returns the count.
                Assert.Equal(1, loaded.GetServerList(ref servers));
                Assert.Equal(host, servers[0]);
                var view = loaded.GetViewList(false).Single();
                Assert.Equal("Двор", (string)view.имя);
                Assert.Equal(Domination.VideoOutput.GridType.Grid_15, view.Panels[0].Type);
                CellType cell;
                Assert.True(loaded.GetCellAttributes("Двор", 2, out cell));
                Assert.Equal(3, cell.source);
                Assert.Equal(40, cell.timegap);
                // A cell that was never set is reported as missing.
                Assert.False(loaded.GetCellAttributes("Двор", 1, out cell));
                Assert.Equal("Двор", loaded.Settings.LastActiveView);

                // After the host is removed, the count drops to 0.
                loaded.RemoveServer(host);
                Assert.Equal(0, loaded.GetServerList(ref servers));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A decode list working asynchronously is cleared (as on a mode switch) while a decoded frame
        /// still waits for delivery; the client's next frames are decoded again.
        /// </summary>
        [Fact]
        public void AsyncDecodeListDecodesAgainAfterClear()
        {
            var list = new TestDecodeList(new NullLog(), new MemoryWatcher());
            try
            {
                int delivered = 0;
                // Counts deliveries with Interlocked, because the callback can run on a thread
                // other than the test's.
                list.OnPacketDecodeCallback += (decoder, decodedClient, args) => System.Threading.Interlocked.Increment(ref delivered);
                list.Syncronize = false;
                System.Threading.Thread.Sleep(1500); // the worker leaves its synchronous pass
                var client = new DecodedClient();
                // Three rounds of capture, add, wait and clear: a frame still pending when Clear
                // runs must not stop the next round's frame from being decoded.
                for (int round = 0; round < 3; round++)
                {
                    System.Threading.Volatile.Write(ref delivered, 0);
                    client.OutBuffer.Capture("test");
                    Assert.True(list.AddClient(client));
                    // Polls up to 100 × 20 ms, about 2 s, and stops as soon as a frame has been
                    // delivered.
                    for (int i = 0; i < 100 && System.Threading.Volatile.Read(ref delivered) == 0; i++)
                        System.Threading.Thread.Sleep(20);
                    Assert.True(System.Threading.Volatile.Read(ref delivered) > 0, "frame " + round + " was not decoded");
                    list.Clear();
                }
            }
            finally
            {
                list.Dispose();
            }
        }

        /// <summary>
        /// A PRO camera's decoder gets a picture while the client's output buffer is held by another writer; the slow
        /// consumer's wait times out, the picture is dropped and the other writer keeps the buffer.
        /// </summary>
        [Fact]
        public void AnMPEG4DecoderThatGivesUpWaitingLeavesTheBufferToItsHolder()
        {
            var decoder = new MPEG4AsyncVideoDecoder(500, new StopedDecodersControllerStub(), new NullLog(), new MemoryWatcher());
            try
            {
                var client = new DecodedClient();
                client.OutBuffer.PacketType = EPacketType.ptPROIFrame;
                client.OutBuffer.Capture("test");
                // The test thread takes the decoded buffer's lock first, as the other writer.
                Assert.True(client.OutDecodedBuffer.TryLock()); // the other writer, before the decoder's own thread may take it
                Assert.True(decoder.AddClient(client));
                // OnDataDecoded is private to MPEG4AsyncDecoder and takes its frame info by ref,
                // so it is found by its exact signature; it is run on the test thread with no
                // picture data and a frame rate of 25.
                typeof(MPEG4AsyncDecoder).GetMethod("OnDataDecoded", BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new[] { typeof(IntPtr), typeof(int), typeof(ProPlay4Lib.FRAME_INFO).MakeByRefType() }, null)
                    .Invoke(decoder, new object[] { IntPtr.Zero, 0, new ProPlay4Lib.FRAME_INFO { nFrameRate = 25 } });
                // TryLock failing shows that the lock is still held after the decoder gave up.
                Assert.False(client.OutDecodedBuffer.TryLock(), "the decoder released the lock of the buffer's holder");
            }
            finally
            {
                decoder.Dispose();
            }
        }

        /// <summary>
        /// Client with its own decode buffers, so a decoder can work on it without any connection.
        /// </summary>
        private class DecodedClient : Connections.TClient
        {
            private readonly DecodeStatistic statistic = new DecodeStatisticRT();

            public DecodedClient() : base(null)
            {
                // A JPEG output buffer that reports 16 bytes of data.
                OutBuffer = new Buffers.TBuffer("decode test") { PacketType = EPacketType.ptJpeg };
                OutBuffer.DataSize = 16;
                decodeContext = new DecodeContext("decode test");
                // Separate input and output decoded buffers, numbered 1 and 2.
                InDecodedBuffer = new Buffers.TDecodedBuffer(this, 1);
                OutDecodedBuffer = new Buffers.TDecodedBuffer(this, 2);
            }

            /// <summary>
            /// The decode buffers belong to this client alone.
            /// </summary>
            public override bool IsDecodeBuffersSharedBetweenChanels { get { return false; } }

            /// <summary>
            /// One statistic serves every camera index.
            /// </summary>
            public override DecodeStatistic GetDecodeStatistic(int camIndex) { return statistic; }
        }

        /// <summary>
        /// Log that drops everything it is given.
        /// </summary>
        private class NullLog : ILogSystem
        {
            public void log_добавитьСобытие(Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        /// <summary>
        /// A server socket that reads the client's commands (XORed with the session key) and
        /// answers with plain events.
        /// </summary>
        private static string readCommand(System.Net.Sockets.Socket socket, byte keyByte)
        {
            // The whole 16-byte header is XORed with the single key byte, in the same way TPacket
            // XORs a packet.
            var header = new byte[16];
            receive(socket, header);
            for (int i = 0; i < header.Length; i++)
                header[i] ^= keyByte;
            Assert.Equal(EPacketType.ptCommand, (EPacketType)BitConverter.ToInt32(header, 8));
            // Offset 12 of the header gives the size of the data.
            var data = new byte[BitConverter.ToInt32(header, 12)];
            receive(socket, data);
            for (int i = 0; i < data.Length; i++)
                data[i] ^= keyByte;
            // The first data byte is the command; the text follows it, and length - 2 leaves out
            // the command byte and the last byte.
            return data[0] + " " + Encoding.ASCII.GetString(data, 1, data.Length - 2);
        }

        /// <summary>
        /// Socket.Receive can return fewer bytes than asked for, so reads repeat until the array is
        /// full; a return of 0 means the peer closed.
        /// </summary>
        private static void receive(System.Net.Sockets.Socket socket, byte[] data)
        {
            int read = 0;
            while (read < data.Length)
            {
                int n = socket.Receive(data, read, data.Length - read, System.Net.Sockets.SocketFlags.None);
                Assert.True(n > 0, "the client closed the connection");
                read += n;
            }
        }

        private static void sendEvent(System.Net.Sockets.Socket socket, string text)
        {
            // Events are sent with key 0, unencrypted, and a trailing NUL ends the text.
            var packet = new TPacket(Encoding.ASCII.GetBytes(text + "\0"), 0, EPacketType.ptEvent);
            socket.Send(packet.buffer, packet.dataSize, System.Net.Sockets.SocketFlags.None);
        }

        [Fact]
        public void ServerConnectionLogsInWithTheNonceDigestThenAsksForSettings()
        {
            packetConsts.Deserialize(Block);
            // Port 0 lets the system pick a free port, which is read back for the server's
            // address.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            var log = new NullLog();
            var connections = new Connections.TTCPClientList(log, false);
            var servers = new Clients.TServerList(log);
            try
            {
                var server = new Clients.TServer(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, port), null,
                    connections, log, new MemoryWatcher(), null, "admin", "secret", false);
                // Once added to the list, the server connects; AcceptSocket waits for that
                // connection.
                servers.AddServer(server);
                using (var socket = listener.AcceptSocket())
                {
                    // Reads fail after 5 s instead of hanging.
                    socket.ReceiveTimeout = 5000;
                    // session key 5, protocol version 1 in the fourth byte
                    socket.Send(new byte[] { 5, 0, 0, 1 });
                    // Key 5 % 8 = 5, so byte 5 of Block is used for the XOR.
                    byte keyByte = Block[5];
                    // With protocol 1, the first login command, 7, carries the user name only.
                    Assert.Equal("7 \"admin\"", readCommand(socket, keyByte));
                    // The server answers with a nonce, and the client must reply with the
                    // lowercase hex MD5 of user:nonce:password.
                    sendEvent(socket, "signal nonce=5f3a9c");
                    string digest;
                    using (var md5 = MD5.Create())
                        digest = string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes("admin:5f3a9c:secret")).Select(b => b.ToString("x2")));
                    // Command 36 carries the user name and that digest.
                    Assert.Equal("36 \"admin\"=\"" + digest + "\"", readCommand(socket, keyByte));
                    // The server doesn't count as logged in until the server side confirms.
                    Assert.False(server.LoggedIn);
                    sendEvent(socket, "signal login=100");
                    // After login=100, the client asks for all settings with command 0.
                    Assert.Equal("0 all", readCommand(socket, keyByte));
                    Assert.True(server.LoggedIn);
                    server.Enabled = false;
                }
            }
            finally
            {
                // Stopped in order: servers first, then connections, then the listener.
                servers.Abort();
                connections.Abort();
                listener.Stop();
            }
        }

        [Fact]
        public void CameraCatalogueGivesModelsAfterTheBuiltInOnesAndTranslatesOldNumbers()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rt-ipcams-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                // A types section with one template, h264, and a brand whose model A1 names that
                // template through Autonym; also a cam with no Номер, and a translation of old
                // number 12 to A1.
                File.WriteAllText(Path.Combine(dir, "ipcams.desc"),
                    "<ipcams ver=\"5\"><types><cam Номер=\"0\" Название=\"h264\" MediaType=\"RTSP_H264\" PortRTSP=\"554\" URL=\"/live\"/></types>" +
                    "<models><brand Название=\"Acme\"><cam Номер=\"3\" Название=\"A1\" Autonym=\"h264\" Звук=\"1\"/>" +
                    "<cam Название=\"no number\"/></brand></models>" +
                    "<OldModels><Translation OldIndex=\"12\" Brand=\"Acme\" Model=\"A1\"/></OldModels></ipcams>");
                var errors = new List<string>();
                var list = new IPCamDescriptionList(dir, new CollectingLog(errors)).ToList();

                // Only A1 is listed: the cam with no number is left out, and one error is logged
                // for it.
                var a1 = list.Single();
                // Index is the model's number plus IPCamIndexOffset, which places catalogue models
                // after the built-in ones.
                Assert.Equal(3 + IPCamDescriptionList.IPCamIndexOffset, a1.Index);
                Assert.Equal("Acme", a1.Brand);
                // MediaType, URL and PortRTSP come from the template the model names.
                Assert.Equal(IPCamMediaType.RTSP_H264, a1.MediaType);
                Assert.Equal("/live", a1.URL);
                Assert.Equal(554, a1.PortRTSP);
                Assert.Single(errors);
                // An old number translates to the index of the model it points to.
                Assert.Equal(a1.Index, new IPCamDescriptionList(dir, new CollectingLog(errors)).Translate(12));

                // A file of version 4 gives no models.
                File.WriteAllText(Path.Combine(dir, "ipcams.desc"), "<ipcams ver=\"4\"><models/></ipcams>");
                Assert.Empty(new IPCamDescriptionList(dir, new CollectingLog(errors)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LiveJpegFrameOfACameraIsDecoded()
        {
            packetConsts.Deserialize(Block);
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            var log = new NullLog();
            var connections = new Connections.TTCPClientList(log, false);
            var servers = new Clients.TServerList(log);
            var decoders = new DecodersManager(new DecodersFactory(log, new MemoryWatcher(), new Таймер()), log, () => false);
            var decoded = new System.Collections.Concurrent.ConcurrentQueue<Size>();
            // the handler takes the picture as a cell does, and lets the decoder go on
            decoders.ImageDecoded += (decoder, client, buffer) =>
            {
                decoded.Enqueue(new Size(buffer.BmpBuf.Width, buffer.BmpBuf.Height));
                buffer.setReaded("test");
            };
            try
            {
                var server = new Clients.TServer(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, port), decoders,
                    connections, log, new MemoryWatcher(), null, "admin", "secret", false);
                servers.AddServer(server);
                using (var socket = listener.AcceptSocket())
                {
                    socket.ReceiveTimeout = 5000;
                    // Protocol 0 in the fourth byte: a single login command, confirmed straight
                    // away by login=100 with no nonce.
                    socket.Send(new byte[] { 5, 0, 0, 0 });
                    // The login command's text is not checked here.
                    readCommand(socket, Block[5]);
                    sendEvent(socket, "signal login=100");
                    server.AddVideoClient(0, 40, 40, true, false, false, false, false, false, false, false);

                    byte[] jpeg;
                    // A 64x48 red bitmap saved as JPEG becomes the payload.
                    using (var bitmap = new Bitmap(64, 48))
                    using (var stream = new MemoryStream())
                    {
                        using (var graphics = Graphics.FromImage(bitmap))
                            graphics.Clear(Color.Red);
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                        jpeg = stream.ToArray();
                    }
                    // image header: detector mask, source 0, detector, speed, camera info, time
                    var frame = new byte[packetConsts.PIMAGEHEADERSIZE + jpeg.Length];
                    // Time 1000 goes at offset 8 of the image header; the rest of the header stays
                    // zero, so the source is 0.
                    BitConverter.GetBytes(1000u).CopyTo(frame, 8);
                    jpeg.CopyTo(frame, packetConsts.PIMAGEHEADERSIZE);
                    // Sent with key 0, as the server sends its packets.
                    var packet = new TPacket(frame, 0, EPacketType.ptJpeg);
                    // The same packet is resent every 100 ms, up to 30 times (3 s), until a 64x48
                    // picture has been decoded.
                    for (int i = 0; i < 30 && !decoded.Contains(new Size(64, 48)); i++)
                    {
                        socket.Send(packet.buffer, packet.dataSize, System.Net.Sockets.SocketFlags.None);
                        System.Threading.Thread.Sleep(100);
                    }
                    server.Enabled = false;
                }
                // The queue is checked after the socket is closed; one decoded 64x48 picture is
                // enough.
                Assert.Contains(new Size(64, 48), decoded);
            }
            finally
            {
                servers.Abort();
                connections.Abort();
                listener.Stop();
            }
        }

        [Fact]
        public void WithoutADongleTheLicenceRunsTheDemoWithOnlyThePseudoServer()
        {
            // Tick runs the licence check with a handler that ignores its reports; without a
            // dongle it leaves demo mode on.
            HaspProtection.Tick((e, what) => { });
            Assert.True(HaspProtection.DemoMode);
            Assert.False(HaspProtection.NVRBuffersFeaturesEnabled);
            // Features are answered in the order asked: the NVR feature is refused and the
            // pseudoserver allowed.
            Assert.Equal(new[] { false, true },
                HaspProtection.CheckFeaturesAccessible(HaspProtection.NVRFeatures.NVRFeature, HaspProtection.NVRFeatures.ПсевдосерверFeature));
            // The single-feature check throws for a feature that is not available.
            Assert.Throws<Exception>(() => HaspProtection.CheckFeatureIsAccessible(HaspProtection.NVRFeatures.NVRBuffersAndStoragesFeature));
        }

        [Fact]
        public void DayListRecordsAreReadByTheSizesTheProtectedConstantsGive()
        {
            // ProtectedConsts are static; the saved bytes are put back in finally.
            byte[] saved = ProtectedConsts.Serialize();
            try
            {
                // record sizes of the 16-camera day list, versions 1 to 3 (test values)
                ProtectedConsts.Deserialize(new byte[] { 0, 0, 0, 0, 0, 0, 0, 8, 11, 13, 0, 0 });
                // A 13-byte record: int 1000 at 0, ushorts 3, 1 and 0xFF at offsets 4, 6 and 8,
                // byte 1 at 10, and ushort 2 at 11.
                var data = new byte[13];
                BitConverter.GetBytes(1000).CopyTo(data, 0);
                BitConverter.GetBytes((ushort)0x0003).CopyTo(data, 4);
                BitConverter.GetBytes((ushort)0x0001).CopyTo(data, 6);
                BitConverter.GetBytes((ushort)0x00FF).CopyTo(data, 8);
                data[10] = 0x01;
                BitConverter.GetBytes((ushort)0x0002).CopyTo(data, 11);

                // Read at the version 3 size, all 13 bytes are used.
                var full = StorageItemRecord.FromBytes16Cams(data, 0, ProtectedConsts.DayListRecordSizeV3);
                Assert.Equal(new StorageItemRecord(1000, 300, 3, 1, 0xFF, 1, 2), full);
                // LastIndex is start plus duration: 1000 + 300.
                Assert.Equal(1300, full.LastIndex);

                // a version 1 record has no record mask: all 16 cameras are taken as recording
                var old = StorageItemRecord.FromBytes16Cams(data, 0, ProtectedConsts.DayListRecordSizeV1);
                // Read at the version 1 size, the same bytes give mask 0xFFFF and different values
                // in the last two fields.
                Assert.Equal(new StorageItemRecord(1000, 300, 3, 1, 0xFFFF, 3, 0), old);

                // 32 cameras: a segment record carries its end, a days record does not
                var segment = new StorageItemRecord(3600, 300, 5, 0, 7, 1, 2);
                // A segment record written and read at the segment size comes back equal.
                Assert.Equal(segment, StorageItemRecord.FromBytes32Cams(
                    segment.ToBytes32Cams(ProtectedConsts.Cams32DaySegmentRecordSize), 0, ProtectedConsts.Cams32DaySegmentRecordSize));
                // At the days-list size the duration is not kept, and it reads back as 0.
                Assert.Equal(0, StorageItemRecord.FromBytes32Cams(
                    segment.ToBytes32Cams(ProtectedConsts.Cams32DaysListRecordSize), 0, ProtectedConsts.Cams32DaysListRecordSize).Duration);
            }
            finally
            {
                ProtectedConsts.Deserialize(saved);
            }
        }

        [Fact]
        public void DayListRecordOfVersionTwoEndsBeforeAnAudioMask()
        {
            byte[] saved = ProtectedConsts.Serialize();
            try
            {
                // record sizes of the 16-camera day list, versions 1 to 3 (test values)
                ProtectedConsts.Deserialize(new byte[] { 0, 0, 0, 0, 0, 0, 0, 8, 11, 13, 0, 0 });
                // Two records, the first with 2 in its last field, each serialised in full.
                var record = new StorageItemRecord(1000, 300, 3, 1, 0xFF, 1, 2).ToBytes16Cams();
                var next = new StorageItemRecord(1300, 300, 5, 0, 0xFF, 1, 0).ToBytes16Cams();
                // two version 2 records (11 bytes each): no audio mask
                var list = record.Take(11).Concat(next.Take(11)).ToArray();
                // Read at 11 bytes, the first record's last field is 0 and is not taken from the
                // next record's bytes.
                Assert.Equal(new StorageItemRecord(1000, 300, 3, 1, 0xFF, 1, 0), StorageItemRecord.FromBytes16Cams(list, 0, 11));
                // The second record starts at offset 11.
                Assert.Equal(new StorageItemRecord(1300, 300, 5, 0, 0xFF, 1, 0), StorageItemRecord.FromBytes16Cams(list, 11, 11));
            }
            finally
            {
                ProtectedConsts.Deserialize(saved);
            }
        }

        /// <summary>
        /// Log that keeps event descriptions and, for an exception, only the action's description;
        /// unlike Журнал, it takes no lock.
        /// </summary>
        private class CollectingLog : ILogSystem
        {
            private readonly List<string> messages;
            public CollectingLog(List<string> messages) { this.messages = messages; }
            public void log_добавитьСобытие(Событие событие) { messages.Add(событие.Описание); }
            public void logException(Exception e, string actionDescription) { messages.Add(actionDescription); }
        }
    }
}
