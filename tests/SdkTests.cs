/*
 * Tests that an outside program can drive the client over the SDK TCP port. Послать frames an SDK
 * command packet, Прочесть reads an exact byte count, and Ответ reads whole packets, skipping them
 * until one of the wanted type arrives. The test runs login and then a time request on a worker
 * task. It then checks the login signal and that the returned time is within a minute of the test
 * server's clock.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using commonUtils;
using packetParser;
using Xunit;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// Remote control of the client over the SDK TCP port (StartupSettings.SDKPort): an outside program logs in as
    /// the client's user and sends commands as ptSDKCommand packets (byte 0 the command, then the text arguments).
    /// </summary>
    [Collection("packetConsts")]
    public class SdkTests
    {
        static void Послать(Stream поток, Clients.Command команда, string аргументы)
        {
            // The arguments become the packet's data and the command goes in as a byte; only
            // dataSize bytes of the buffer are sent.
            var пакет = new TPacket(DominationEncoding.EncodeString(аргументы, 0), 0, EPacketType.ptSDKCommand, (byte)команда);
            поток.Write(пакет.buffer, 0, пакет.dataSize);
        }

        static byte[] Прочесть(Stream поток, int сколько)
        {
            var байты = new byte[сколько];
            // Stream.Read may return fewer bytes than asked, so the loop continues until the count
            // is filled; a return of 0 means the link closed.
            for (int n = 0, r; n < сколько; n += r)
                if ((r = поток.Read(байты, n, сколько - n)) <= 0)
                    throw new EndOfStreamException();
            return байты;
        }

        /// <summary>The text of the next packet of the given type (the header: type at 8, data size at 12).</summary>
        static string Ответ(Stream поток, EPacketType тип)
        {
            // Packets of other types are read whole and dropped, keeping the stream aligned on
            // headers; a stalled link ends through the stream's read timeout.
            while (true)
            {
                var заголовок = Прочесть(поток, packetConsts.PHEADERSIZE);
                var данные = Прочесть(поток, BitConverter.ToInt32(заголовок, 12));
                if (BitConverter.ToInt32(заголовок, 8) == (int)тип)
                    return DominationEncoding.GetString(данные, 0, данные.Length);
            }
        }

        [Fact]
        public void AnOutsideProgramLogsInOverTheSdkPortAndGetsTheServersTime()
        {
            // Listening on port 0 lets the system pick a free port; the listener is stopped so the
            // client can bind that port itself.
            var слушатель = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            слушатель.Start();
            int порт = ((System.Net.IPEndPoint)слушатель.LocalEndpoint).Port;
            слушатель.Stop();
            StartupSettings.Instance.SDKPort = порт;
            try
            {
                ClientStartTests.СКлиентом("secret", (форма, адрес) =>
                {
                    var сервер = ClientStartTests.Готовый(форма, адрес);
                    using (var связь = new TcpClient())
                    {
                        string этап = "connect";
                        // The exchange runs on a task so the test thread can wait with its own 20
                        // s limit; этап names the last stage reached for the failure message.
                        var ответы = Task.Run(() =>
                        {
                            связь.Connect(System.Net.IPAddress.Loopback, порт);
                            var поток = связь.GetStream();
                            поток.ReadTimeout = 15000;
                            Прочесть(поток, 4); // the accepted link's key first (the SDK link then works with key 0)
                            этап = "login";
                            Послать(поток, Clients.Command.Login, "admin=secret");
                            var вход = Ответ(поток, EPacketType.ptEvent);
                            этап = "gettime " + вход;
                            Послать(поток, Clients.Command.GetTime, адрес.ToString());
                            return Tuple.Create(вход, Ответ(поток, EPacketType.ptReply));
                        });
                        Assert.True(ClientStartTests.ЖдатьПока(() => ответы.IsCompleted, 20000), "no answer on the SDK port: " + этап);
                        Assert.Equal("signal login=1", ответы.Result.Item1);
                        Assert.StartsWith("sdk command=" + (byte)Clients.Command.GetTime + " status=0 value=\"", ответы.Result.Item2);
                        // The time is the text between the first pair of quotes, parsed with the
                        // invariant culture.
                        var время = DateTime.Parse(ответы.Result.Item2.Split('"')[1], System.Globalization.CultureInfo.InvariantCulture);
                        Assert.True(Math.Abs((время - сервер.Now).TotalMinutes) < 1, "not the server's time: " + ответы.Result.Item2);
                    }
                });
            }
            finally
            {
                // Put back to 0 so later tests in the collection start without the SDK port.
                StartupSettings.Instance.SDKPort = 0;
            }
        }
    }
}
