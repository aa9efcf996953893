// Stand-in of the video server that the client suite connects to (the server itself is not in the repo). It speaks
// the protocol as the client's code (Clients, Connections, packetParser, vi/LoginLogic.cs; ВидеоКлиент Imp/Connect.cs)
// sends and reads it, and nothing more: on TCP port P (default 7000) the control and live connections (session key,
// plain or digest login of one user, get/set/unset/subscribe/unsubscribe, the settings tree of two cameras, one
// audio input and the I/O contacts (their state with the settings and on each change), live JPEG frames of a generated picture with a moving frame counter, G.711
// sound, events when a setting changes, the server version), on P+1 archive playback (day list, player filter,
// recorded frames of one recorded hour), on UDP 7002 the answer to the LAN discovery. It listens on 127.0.0.1.
//
//   mono bin/VideoServer.exe --password PASSWORD [--user admin] [--address 127.0.0.1] [--port 7000] [--udp 7002]
//                            [--protocol 1]        (protocol 1: digest login; 0: the older plain login)
//                            [--onvif 127.255.255.255]  (where the ONVIF search's probes go, port 3702)
//                            [--pro 0]             (1: a PRO server, its cameras' frames H.264: see PRO.cs)
using System;
using System.Net;
using System.Threading;

namespace VideoServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            var адрес = IPAddress.Loopback;
            int порт = 7000, портUdp = 7002, протокол = 1, pro = 0;
            string пользователь = "admin", пароль = null;
            IPAddress поискOnvif = null;
            try
            {
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    string v = args[i + 1];
                    switch (args[i])
                    {
                        case "--address": адрес = IPAddress.Parse(v); break;
                        case "--port": порт = int.Parse(v); break;
                        case "--udp": портUdp = int.Parse(v); break;
                        case "--user": пользователь = v; break;
                        case "--password": пароль = v; break;
                        case "--protocol": протокол = int.Parse(v); break;
                        case "--onvif": поискOnvif = IPAddress.Parse(v); break;
                        case "--pro": pro = int.Parse(v); break;
                        default: throw new ArgumentException(args[i]);
                    }
                }
                if (пароль == null || args.Length % 2 != 0 || (протокол != 0 && протокол != 1) || (pro != 0 && pro != 1))
                    throw new ArgumentException("--password");
            }
            catch (Exception)
            {
                Console.Error.WriteLine("usage: VideoServer.exe --password PASSWORD [--user admin] [--address 127.0.0.1] [--port 7000] [--udp 7002 (0: none)] [--protocol 1|0] [--onvif 127.255.255.255] [--pro 0|1]");
                return 2;
            }

            var сервер = new Сервер(адрес, порт, портUdp, пользователь, пароль, протокол, pro == 1);
            if (поискOnvif != null)
                сервер.ПоискOnvif = new IPEndPoint(поискOnvif, 3702);
            сервер.Запустить();
            Console.WriteLine("VideoServer: {0}:{1} (archive {2}, discovery udp {3}), user \"{4}\", protocol {5}, archive {6:yyyy-MM-dd HH:mm}-{7:HH:mm}{8}",
                адрес, сервер.Порт, сервер.Порт + 1, портUdp, пользователь, протокол, сервер.Архив.Начало, сервер.Архив.Конец, сервер.PRO ? ", PRO (H.264)" : "");
            var стоп = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; стоп.Set(); };
            стоп.WaitOne();
            сервер.Остановить();
            return 0;
        }
    }
}
