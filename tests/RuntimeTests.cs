using System;
using System.Collections.Generic;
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
    /// The rules the runtime library's jobs rest on, through its own classes: packet framing and
    /// the XOR of the exchange key, the digest login, settings parsing, the records map, a PTZ
    /// protocol's bytes, audio decoding.
    /// </summary>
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

        private static readonly Assembly Runtime = typeof(TPacket).Assembly;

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
            Assert.Equal(16, packetConsts.PHEADERSIZE);
            Assert.Equal(12, packetConsts.PIMAGEHEADERSIZE);
            Assert.Equal(0x80000, packetConsts.MAXPACKETSIZE);

            var data = Encoding.ASCII.GetBytes("timegap=40");
            const uint key = 0x0123405;
            var packet = new TPacket(data, key, EPacketType.ptCommand, commandConsts.COMMAND_SET);

            Assert.Equal(16 + 1 + data.Length, packet.dataSize);
            byte keyByte = Block[key % 8];
            Assert.Equal((byte)(0x11 ^ keyByte), packet.buffer[0]);
            Assert.Equal((byte)(commandConsts.COMMAND_SET ^ keyByte), packet.buffer[16]);

            // the receiver undoes the XOR and reads the header
            var received = (byte[])packet.buffer.Clone();
            TPacket.xorData(received, key);
            SPacketHeader header;
            Assert.True(TPacket.ParsePacketHeader(received, out header));
            Assert.Equal(EPacketType.ptCommand, header.PacketType);
            Assert.Equal(data.Length + 1, header.size);
            Assert.Equal("timegap=40", Encoding.ASCII.GetString(received, 17, data.Length));

            // an inner connection (key 0) sends in the clear
            var plain = new TPacket(data, 0, EPacketType.ptCommand, 1);
            Assert.Equal(Block.Take(8), plain.buffer.Take(8));
        }

        [Fact]
        public void HeaderWithoutTheMagicIsRefused()
        {
            packetConsts.Deserialize(Block);
            var header = new byte[16];
            Array.Copy(Block, header, 8);
            BitConverter.GetBytes((int)EPacketType.ptJpeg).CopyTo(header, 8);
            BitConverter.GetBytes(100).CopyTo(header, 12);
            header[3] ^= 0xFF;

            SPacketHeader parsed;
            Assert.False(TPacket.ParsePacketHeader(header, out parsed));
            Assert.Equal(EPacketType.ptNone, parsed.PacketType);
            Assert.Equal(0, parsed.size);
        }

        [Fact]
        public void NonceLoginSendsTheMd5DigestOfLoginNoncePassword()
        {
            var sent = new List<Tuple<byte, string>>();
            Action<byte, string> send = (command, text) => sent.Add(Tuple.Create(command, text));
            var type = Runtime.GetType("vi.LoginLogic", true);
            var logic = Activator.CreateInstance(type, 1, "admin", "secret", send);

            invokeInternal("vi.LoginLogic", "Login", logic, false);
            invokeInternal("vi.LoginLogic", "OnNonceLogin", logic, new StringTokenizer("5f3a9c"));

            string digest;
            using (var md5 = MD5.Create())
                digest = string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes("admin:5f3a9c:secret")).Select(b => b.ToString("x2")));
            Assert.Equal(Tuple.Create((byte)7, "\"admin\""), sent[0]);
            Assert.Equal(Tuple.Create((byte)36, "\"admin\"=\"" + digest + "\""), sent[1]);

            // protocol 0 sends the password itself
            sent.Clear();
            invokeInternal("vi.LoginLogic", "Login", Activator.CreateInstance(type, 0, "admin", "secret", send), true);
            Assert.Equal(Tuple.Create((byte)7, "\"admin\"=\"secret\" 1"), sent[0]);
        }

        [Fact]
        public void ServerSettingsTextBecomesKeyValuePairs()
        {
            const string text = "<server.inn=\"77012\"/>\r\n<timegap=40/>\r\n<video.input>\r\n<[1]>\r\n" +
                                "<caption.text=\"Вход & <двор>\"/>\r\n</[1]>\r\n</video.input>\r\n<xml.bad=1/>";
            var pairs = (KeyValuePair<string, string>[])invokeInternal("vi.SettingsParser", "ParseSettings", null, text);
            var settings = pairs.ToDictionary(p => p.Key, p => p.Value);

            Assert.Equal("77012", settings["server.inn"]);
            Assert.Equal("40", settings["timegap"]);
            Assert.Equal("Вход & <двор>", settings["video.input.[1].caption.text"]);
            Assert.False(settings.ContainsKey("xml.bad"));
        }

        [Fact]
        public void RecordsMapSlicesOverlappingPiecesByHighestPriority()
        {
            var map = new RecordsMap();
            map.Add(new RecordPiece { Start = 0, Duration = 100, Priority = 0 });
            map.Add(new RecordPiece { Start = 50, Duration = 100, Priority = RecordingPriority.Alarm });
            map.Add(new RecordPiece { Start = 120, Duration = 10, Priority = RecordingPriority.Signal });

            var pieces = map.Select(p => Tuple.Create(p.Start, p.End, p.Priority)).ToArray();
            Assert.Equal(new[]
            {
                Tuple.Create(0, 50, 0u),
                Tuple.Create(50, 150, RecordingPriority.Alarm),
            }, pieces);
            Assert.Equal(0, map.First.Start);
            Assert.Equal(150, map.Last.End);
        }

        [Fact]
        public void PelcoDFramesCarryAddressCommandSpeedAndChecksum()
        {
            var pelco = new PelcoD(1);
            Assert.Equal("ff010002080813", pelco.command_pantilt(Directions.RIGHT, 4));
            Assert.Equal("ff01000c3f3f8b", pelco.command_pantilt(Directions.LEFT_UP, 14));
            Assert.Equal("ff010020000021", pelco.command_zoom(Directions.TELE, 1));
            Assert.Equal("ff010000000001", pelco.command_pantilt(Directions.UP, 0));
        }

        [Fact]
        public void CameraSoundIsDecodedToLittleEndianPcm()
        {
            var output = new MemoryStream();
            new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._64kbps, null)
                .decode(new MemoryStream(new byte[] { 0xFF, 0x00, 0x80 }), output);
            Assert.Equal(new byte[] { 0x00, 0x00, 0x84, 0x82, 0x7C, 0x7D }, output.ToArray());

            output = new MemoryStream();
            new G711_G72x_Decoder(G711_G72x_Decoder.BitStream.ALaw, null)
                .decode(new MemoryStream(new byte[] { 0xD5 }), output);
            Assert.Equal(new byte[] { 0x08, 0x00 }, output.ToArray());

            // G.726 at 32 kbit/s: two codes a byte, silence stays near zero
            output = new MemoryStream();
            new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._32kbps, null)
                .decode(new MemoryStream(new byte[] { 0x00, 0x00 }), output);
            Assert.Equal(8, output.Length);
        }

        [Fact]
        public void ProjectFileKeepsServersViewsCellsAndUserSettings()
        {
            string file = Path.Combine(Path.GetTempPath(), "rt-project-" + Guid.NewGuid() + ".xml");
            try
            {
                var host = Domination.Net.Host.TryParse("127.0.0.1:7000");
                var project = new XMLProject(file, new Version(1, 0), new XMLProject.Defaults { Timegap = 80 });
                project.Load("оператор");
                project.SetServer(new ServerAttributes(host, true, Domination.Net.PathString.Empty, false));
                project.SetView(new ВидType(Domination.VideoOutput.GridType.Grid_15, "Двор", true, 1, 1));
                project.SetCell("Двор", new CellType(2, host, 3, 40, true));
                project.Settings.LastActiveView = "Двор";
                project.Save();

                var loaded = new XMLProject(file, new Version(1, 0), new XMLProject.Defaults { Timegap = 80 });
                loaded.Load("оператор");
                var servers = new List<Domination.Net.Host>();
                Assert.Equal(1, loaded.GetServerList(ref servers));
                Assert.Equal(host, servers[0]);
                var view = loaded.GetViewList(false).Single();
                Assert.Equal("Двор", (string)view.имя);
                Assert.Equal(Domination.VideoOutput.GridType.Grid_15, view.Panels[0].Type);
                CellType cell;
                Assert.True(loaded.GetCellAttributes("Двор", 2, out cell));
                Assert.Equal(3, cell.source);
                Assert.Equal(40, cell.timegap);
                Assert.False(loaded.GetCellAttributes("Двор", 1, out cell));
                Assert.Equal("Двор", loaded.Settings.LastActiveView);

                loaded.RemoveServer(host);
                Assert.Equal(0, loaded.GetServerList(ref servers));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
