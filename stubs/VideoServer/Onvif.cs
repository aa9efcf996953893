// Stand-in of the video server (see Program.cs): its relay of ONVIF requests (player command 18 with a 033
// packetParser.OnvifCommandsPacket, as ВидеоКлиент Imp/Connect.cs SendOnvifCommandPacket sends it). The request's bytes go to
// the camera at the packet's address by TCP; a probe to the broadcast address goes by UDP to the discovery address
// (ПоискOnvif: this machine's by default). Each answer comes back to the session as a ptOnvif packet under the request's sequence number.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using packetParser;

namespace VideoServer
{
    public partial class Сервер
    {
        internal const byte КомандаOnvif = 18;

        /// <summary>Where the ONVIF search's probes go (WS-Discovery port 3702): this machine's loopback broadcast, where every
        /// camera stand-in listens; --onvif names another address (a real network's broadcast address).</summary>
        public IPEndPoint ПоискOnvif { get; set; } = new IPEndPoint(IPAddress.Parse("127.255.255.255"), 3702);

        /// <summary>The server's software version as it reports it ("server.video.version"; Версия by default).</summary>
        public void ЗадатьВерсию(string версия)
        {
            Настройки.Задать("server.video.version", "\"" + версия + "\"");
        }

        internal void Onvif(Сеанс сеанс, byte[] данные)
        {
            var запрос = OnvifCommandsPacket.Deserialize(данные.Skip(1).ToArray());
            var адрес = IPAddress.Parse(Encoding.ASCII.GetString(запрос.ip).TrimEnd('\0'));
            var ждать = TimeSpan.FromSeconds(запрос.timeout > 0 ? запрос.timeout : 10);
            Task.Run(() =>
            {
                try
                {
                    if (адрес.Equals(IPAddress.Broadcast))
                        using (var udp = new UdpClient(new IPEndPoint(Адрес, 0)) { EnableBroadcast = true })
                        {
                            udp.Send(запрос.data, запрос.data.Length, ПоискOnvif);
                            var конец = DateTime.UtcNow + ждать;
                            for (TimeSpan осталось; (осталось = конец - DateTime.UtcNow) > TimeSpan.Zero;)
                            {
                                udp.Client.ReceiveTimeout = Math.Max(1, (int)осталось.TotalMilliseconds);
                                IPEndPoint откуда = null;
                                byte[] ответ;
                                try { ответ = udp.Receive(ref откуда); }
                                catch (SocketException) { break; }
                                ОтветOnvif(сеанс, запрос, ответ);
                            }
                        }
                    else
                        using (var tcp = new TcpClient())
                        {
                            tcp.Connect(адрес, запрос.port);
                            tcp.ReceiveTimeout = (int)ждать.TotalMilliseconds;
                            var поток = tcp.GetStream();
                            поток.Write(запрос.data, 0, запрос.data.Length);
                            var ответ = new MemoryStream();
                            поток.CopyTo(ответ);
                            ОтветOnvif(сеанс, запрос, ответ.ToArray());
                        }
                }
                catch (Exception x)
                {
                    Console.Error.WriteLine("VideoServer: ONVIF " + адрес + ":" + запрос.port + ": " + x.Message);
                }
            });
        }

        static void ОтветOnvif(Сеанс сеанс, OnvifCommandsPacket запрос, byte[] ответ)
        {
            запрос.data = ответ;
            запрос.datasize = ответ.Length;
            сеанс.Послать(Протокол.Пакет(EPacketType.ptOnvif, запрос.Serialize(запрос.version)));
        }
    }
}
