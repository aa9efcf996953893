// Stand-in of the video server (see Program.cs): the listeners (TCP port for the live connections, port+1 for
// archive playback, UDP for LAN discovery), the clock, the settings, and the thread that sends the live frames,
// sound and recorded frames to the sessions that asked for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using packetParser;

namespace VideoServer
{
    public partial class Сервер
    {
        public const int ЧислоКамер = 2;
        public const string Версия = "1.8.0.0";

        public IPAddress Адрес { get; }
        public int Порт { get; private set; }
        public int ПортUdp { get; }
        public int ВерсияПротокола { get; }
        internal string Пользователь { get; }
        internal string Пароль { get; }
        internal Настройки Настройки { get; }
        internal Архив Архив { get; }
        internal СобытияИМакросы СобытияИМакросы { get; } = new СобытияИМакросы();

        readonly List<Сеанс> сеансы = new List<Сеанс>();
        TcpListener живые, архивные;
        Socket udp;
        Thread поток;
        volatile bool работает;
        long смещениеЧасовМс;
        readonly DateTime запуск = DateTime.Now;

        public Сервер(IPAddress адрес, int порт, int портUdp, string пользователь, string пароль, int версияПротокола, bool pro = false)
        {
            PRO = pro;
            Адрес = адрес;
            Порт = порт;
            ПортUdp = портUdp;
            Пользователь = пользователь;
            Пароль = пароль;
            ВерсияПротокола = версияПротокола;
            Настройки = new Настройки(Версия, "000000000001", "Video server", адрес.ToString(), порт, пользователь, pro);
            Архив = new Архив(DateTime.Now);
        }

        /// <summary>The server's clock: local time, moved by "set time=…".</summary>
        public DateTime Сейчас => DateTime.Now.AddMilliseconds(Interlocked.Read(ref смещениеЧасовМс));

        internal int ВремяСейчас => Utils.TimeConverter.time2timeIndex(Сейчас);

        internal void УстановитьВремя(int индексВремени)
        {
            var нужно = Utils.TimeConverter.timeIndex2time(индексВремени);
            Interlocked.Exchange(ref смещениеЧасовМс, (long)(нужно - DateTime.Now).TotalMilliseconds);
        }

        /// <summary>Port 0: the first free pair of neighbouring ports.</summary>
        public void Запустить()
        {
            Протокол.Загрузить();
            int запрошен = Порт;
            while (true)
            {
                живые = new TcpListener(Адрес, Порт);
                живые.Start();
                Порт = ((IPEndPoint)живые.LocalEndpoint).Port;
                try
                {
                    архивные = new TcpListener(Адрес, Порт + 1);
                    архивные.Start();
                    break;
                }
                catch (SocketException)
                {
                    живые.Stop();
                    if (запрошен != 0)
                        throw;
                    Порт = 0;
                }
            }
            Настройки.Задать("server.port", Порт.ToString());
            работает = true;
            ЗапуститьПоток("приём " + Порт, () => Принимать(живые, false));
            ЗапуститьПоток("приём " + (Порт + 1), () => Принимать(архивные, true));
            if (ПортUdp > 0)
            {
                udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                udp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                udp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                // a broadcast reaches only a socket bound to any address
                udp.Bind(new IPEndPoint(IPAddress.Any, ПортUdp));
                ЗапуститьПоток("udp " + ПортUdp, ОтвечатьНаПоиск);
            }
            поток = ЗапуститьПоток("отправка", Отправлять);
        }

        public void Остановить()
        {
            работает = false;
            живые?.Stop();
            архивные?.Stop();
            udp?.Close();
            foreach (var сеанс in Сеансы())
                сеанс.Закрыть();
            поток?.Join(2000);
        }

        static Thread ЗапуститьПоток(string имя, ThreadStart работа)
        {
            var t = new Thread(работа) { IsBackground = true, Name = "VideoServer " + имя };
            t.Start();
            return t;
        }

        void Принимать(TcpListener слушатель, bool архив)
        {
            while (работает)
            {
                TcpClient клиент;
                try
                {
                    клиент = слушатель.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var сеанс = new Сеанс(this, клиент, архив);
                lock (сеансы)
                    сеансы.Add(сеанс);
                ЗапуститьПоток("сеанс " + клиент.Client.RemoteEndPoint, сеанс.Работать);
            }
        }

        internal void Убрать(Сеанс сеанс)
        {
            lock (сеансы)
                сеансы.Remove(сеанс);
        }

        /// <summary>The clients logged in now, one description after another (the client list packet).</summary>
        internal byte[] СписокКлиентов()
        {
            return Сеансы().Where(s => s.Вошёл).SelectMany(s => s.ОписаниеКлиента()).ToArray();
        }

        internal Сеанс[] Сеансы()
        {
            lock (сеансы)
                return сеансы.ToArray();
        }

        /// <summary>A changed setting: its new value to every session that reads settings, and an entry for the
        /// server's journal (ptLog: address, command, user, "name=value").</summary>
        internal void СообщитьОбИзменении(string имя, string значение, string кто, byte команда, IPAddress откуда)
        {
            var событие = Протокол.Текст(EPacketType.ptEvent, значение == null ? "signal removed=" + имя : "value " + имя + "=" + значение);
            var логин = Протокол.Кодировка.GetBytes(кто);
            var текст = Протокол.Кодировка.GetBytes(значение == null ? имя : имя + "=" + значение);
            var запись = new byte[6 + логин.Length + текст.Length];
            откуда.GetAddressBytes().CopyTo(запись, 0);
            запись[4] = команда;
            запись[5] = (byte)логин.Length;
            логин.CopyTo(запись, 6);
            текст.CopyTo(запись, 6 + логин.Length);
            var журнал = Протокол.Кадр(EPacketType.ptLog, 0, 0, ВремяСейчас, 0, запись);
            foreach (var сеанс in Сеансы().Where(s => s.ЧитаетНастройки))
            {
                сеанс.Послать(событие);
                сеанс.Послать(журнал);
            }
        }

        readonly Dictionary<int, byte[]> маскиДетектора = new Dictionary<int, byte[]>();

        /// <summary>The detector mask of a camera in a time zone (the client's 0x1B0 bytes; all zero at first).</summary>
        internal byte[] МаскаДетектора(byte камера, byte зона)
        {
            lock (маскиДетектора)
            {
                if (!маскиДетектора.TryGetValue(камера * 256 + зона, out var маска))
                    маскиДетектора[камера * 256 + зона] = маска = new byte[Clients.TControlClient.РАЗМЕР_МАСКИ_ДЕТЕКТОРА];
                return маска;
            }
        }

        /// <summary>A camera's detector fired in those zones (bit a zone; the motion pre-detector or the alarm detector):
        /// "signal preddetector=N=zones" or "signal detector=N=zones" to every session that reads settings.</summary>
        public void Детектор(int камера, uint зоны, bool движение)
        {
            var событие = Протокол.Текст(EPacketType.ptEvent,
                string.Format("signal {0}={1}={2}", движение ? "preddetector" : "detector", камера, зоны));
            foreach (var сеанс in Сеансы().Where(s => s.ЧитаетНастройки))
                сеанс.Послать(событие);
        }

        byte контакты;

        /// <summary>The board's contacts ("hw.contacts", bit a contact, set: closed) as a ptHW packet of one byte.</summary>
        internal byte[] ПакетКонтактов() => Протокол.Кадр(EPacketType.ptHW, 0, 0, ВремяСейчас, 0, new[] { контакты });

        /// <summary>The board's contacts change (bit a contact, set: closed): their state to every session that reads settings.</summary>
        public void Контакты(byte состояние)
        {
            контакты = состояние;
            Всем(ПакетКонтактов());
        }

        // IP camera slots (after the board inputs): camera number -> its relay outputs' states (bit a output, set: closed)
        readonly Dictionary<int, int> выходыIPКамер = new Dictionary<int, int>();

        /// <summary>An IP camera slot after the board inputs and the slots before it ("video.ipcams", "video.inputs"), with
        /// relay outputs ("gpio.numoutpins"), all open; a client switches them with "signal camIO=…". Its number.</summary>
        public int ДобавитьIPКамеру(int выходов)
        {
            int номер;
            lock (выходыIPКамер)
            {
                номер = ЧислоКамер + выходыIPКамер.Count;
                выходыIPКамер[номер] = 0;
                Настройки.Задать("video.ipcams", выходыIPКамер.Count.ToString());
            }
            Настройки.Задать("video.inputs", (номер + 1).ToString());
            string камера = "video.input.[" + номер + "].";
            Настройки.Задать(камера + "enabled", "1");
            Настройки.Задать(камера + "caption.text", "\"IP camera " + (номер + 1) + "\"");
            Настройки.Задать(камера + "ip", "\"127.0.0.1\"");
            foreach (var права in new[] { "read", "write", "play", "ptz" })
                Настройки.Задать(камера + "access." + права, "10");
            Настройки.Задать(камера + "gpio.numinpins", "0");
            Настройки.Задать(камера + "gpio.numoutpins", выходов.ToString());
            return номер;
        }

        /// <summary>"signal camIO=camera inputsState inputsMask outputsState outputsMask" from a client: the outputs in the
        /// mask take their bits of the state; the camera's new output states go to every session that reads settings as the
        /// same signal, with the switched outputs in its mask. A camera with no such outputs: nothing.</summary>
        internal void КонтактыIPКамеры(string значение)
        {
            var числа = значение.Split(' ');
            int камера, состояние, маска, было;
            if (числа.Length < 5 || !int.TryParse(числа[0], out камера) || !int.TryParse(числа[3], out состояние) || !int.TryParse(числа[4], out маска))
                return;
            int выходов;
            if (!int.TryParse(Настройки["video.input.[" + камера + "].gpio.numoutpins"], out выходов))
                return;
            маска &= (int)((1L << Math.Min(выходов, 31)) - 1);
            lock (выходыIPКамер)
            {
                if (маска == 0 || !выходыIPКамер.TryGetValue(камера, out было))
                    return;
                выходыIPКамер[камера] = состояние = (было & ~маска) | (состояние & маска);
            }
            var событие = Протокол.Текст(EPacketType.ptEvent, string.Format("signal camIO={0} 0 0 {1} {2}", камера, состояние, маска));
            Всем(событие);
        }

        /// <summary>The user events clients ran ("signal user=N", as the client's hot key or a source's menu sends it): their
        /// numbers, in order; each is printed.</summary>
        public List<string> ЗапущенныеСобытия { get; } = new List<string>();

        internal void ЗапуститьСобытие(string номер)
        {
            lock (ЗапущенныеСобытия)
                ЗапущенныеСобытия.Add(номер);
            Console.WriteLine("VideoServer: user event " + номер + " run");
        }

        /// <summary>A setting the server changes by itself (its version after an update, its buffer size …): kept, and its
        /// new value sent to every session that reads settings.</summary>
        public void Задать(string имя, string значение)
        {
            Настройки.Задать(имя, значение);
            Всем(Протокол.Текст(EPacketType.ptEvent, "value " + имя + "=" + значение));
        }

        /// <summary>The server's clock is put to another time (by hand on the server, a flat BIOS battery): its new time
        /// to every session that reads settings.</summary>
        public void ПеревестиЧасы(DateTime время)
        {
            УстановитьВремя(Utils.TimeConverter.time2timeIndex(время));
            Всем(Протокол.Текст(EPacketType.ptEvent, "value time=" + ВремяСейчас));
        }

        void Всем(byte[] событие)
        {
            foreach (var сеанс in Сеансы().Where(s => s.ЧитаетНастройки))
                сеанс.Послать(событие);
        }

        /// <summary>One frame of the camera of this packet type and data size (blank) to the sessions that show its video,
        /// as a camera sends a large key frame.</summary>
        public void Кадр(int камера, EPacketType тип, int размер)
        {
            var кадр = Протокол.Кадр(тип, камера, 0, ВремяСейчас, 0, new byte[размер]);
            foreach (var сеанс in Сеансы().Where(s => s.ПоказываетКамеру(камера)))
                сеанс.Послать(кадр);
        }

        void Отправлять()
        {
            while (работает)
            {
                var сейчас = DateTime.Now;
                foreach (var сеанс in Сеансы())
                {
                    try
                    {
                        сеанс.ОтправитьПоложенное(сейчас);
                    }
                    catch (Exception x)
                    {
                        Console.Error.WriteLine("VideoServer: " + x.Message);
                        сеанс.Закрыть();
                    }
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>The live frame number: one step a 100 ms since the server started.</summary>
        internal uint НомерЖивогоКадра(DateTime сейчас) => (uint)((сейчас - запуск).TotalMilliseconds / 100);

        internal byte[] ЖивойКадр(int камера, DateTime сейчас)
        {
            uint номер = НомерЖивогоКадра(сейчас);
            var время = Сейчас;
            return Протокол.Кадр(EPacketType.ptMSJpeg, камера, номер, Utils.TimeConverter.time2timeIndex(время), время.Millisecond,
                Картинка.Кадр(камера, номер, время, false));
        }

        /// <summary>The answer to "get image N" (a single frame, as the client's snapshot asks for it): the camera's
        /// current frame as a plain JPEG in a pkTIMG (ptJpeg) packet.</summary>
        internal byte[] Снимок(int камера, DateTime сейчас)
        {
            uint номер = НомерЖивогоКадра(сейчас);
            var время = Сейчас;
            return Протокол.Кадр(EPacketType.pkTIMG, камера, номер, Utils.TimeConverter.time2timeIndex(время), время.Millisecond,
                Картинка.Кадр(камера, номер, время, false));
        }

        /// <summary>Test look: the interval in ms between the camera's live frames on each connection that shows it, as
        /// its subscription asked (protocol 1: 100 with the delta frames, 1000 for key frames only).</summary>
        public int[] ИнтервалыКамеры(int камера) => Сеансы().Where(с => с.ПоказываетКамеру(камера)).Select(с => с.ИнтервалВидео(камера)).ToArray();

        /// <summary>Test switch: the camera's stream stops on the connections open now (a frozen camera); a connection
        /// made later (the client's resubscription) gets it again.</summary>
        public void ЗаморозитьКамеру(int камера)
        {
            foreach (var сеанс in Сеансы())
                сеанс.Заморозить(камера);
        }

        /// <summary>LAN discovery: to "servers" (a command packet, sent to the broadcast address) the answer
        /// host="…" inn="…" port=… title="…" (as TUDPClient.DoRead reads it), sent to the broadcast address of the asking
        /// client's network at its port, where the client listens (its socket shares the port with others: see Широковещательный).</summary>
        void ОтвечатьНаПоиск()
        {
            var буфер = new byte[2048];
            while (работает)
            {
                EndPoint откуда = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = udp.ReceiveFrom(буфер, ref откуда);
                }
                catch (Exception)
                {
                    if (!работает)
                        return;
                    continue;
                }
                EPacketType тип;
                byte[] данные;
                if (!Протокол.Разобрать(буфер, n, out тип, out данные) || тип != EPacketType.ptCommand)
                    continue;
                // the group time sync (TUDPClient.TimeCfg): "login" "password" "time"; under the server's account the clock
                // is set and its new time told to the connections, as "set time=" on a connection does
                if (данные.Length > 0 && данные[0] == commandConsts.COMMAND_TIMECFG)
                {
                    var части = Протокол.ТекстКоманды(данные).Split('"');
                    if (части.Length > 5 && части[1] == Пользователь && части[3] == Пароль && int.TryParse(части[5], out var время))
                        ПеревестиЧасы(Utils.TimeConverter.timeIndex2time(время));
                    continue;
                }
                if (!Протокол.ТекстКоманды(данные).StartsWith("servers"))
                    continue;
                var ответ = Протокол.Текст(EPacketType.ptReply, string.Format("host=\"{0}\" inn={1} port={2} title={3}",
                    Адрес, Настройки["server.inn"], Порт, Настройки["server.caption.text"]));
                try
                {
                    udp.SendTo(ответ, new IPEndPoint(Широковещательный(((IPEndPoint)откуда).Address), ((IPEndPoint)откуда).Port));
                }
                catch (SocketException x)
                {
                    Console.Error.WriteLine("VideoServer: discovery answer: " + x.Message);
                }
            }
        }

        /// <summary>The broadcast address of this machine's network that holds the asking client (on loopback 127.255.255.255).
        /// Not the client's own address: every client on a machine binds the discovery port with address reuse, and a datagram
        /// sent to one address of it reaches only one of those sockets; a broadcast reaches them all, as the client's own answer
        /// (TUDPClient.HereIam) goes.</summary>
        static IPAddress Широковещательный(IPAddress клиент)
        {
            uint кто = BitConverter.ToUInt32(клиент.GetAddressBytes(), 0);
            foreach (var адрес in NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses))
            {
                if (адрес.Address.AddressFamily != AddressFamily.InterNetwork || адрес.IPv4Mask == null)
                    continue;
                uint маска = BitConverter.ToUInt32(адрес.IPv4Mask.GetAddressBytes(), 0);
                uint сеть = BitConverter.ToUInt32(адрес.Address.GetAddressBytes(), 0) & маска;
                if ((кто & маска) == сеть)
                    return new IPAddress(BitConverter.GetBytes(сеть | ~маска));
            }
            return IPAddress.Broadcast;
        }
    }
}
