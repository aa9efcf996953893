// Stand-in of the video server (see Program.cs): one client connection. It sends the 4-byte session key (its last
// byte: the protocol version), takes the login (plain "login"="password", or "login" then the LOGIN2 digest
// MD5(login:nonce:password) for protocol 1), then the text commands (get, set, unset, subscribe, unsubscribe,
// get image) and the binary ones (the real-time stream filter, the list of connected clients; on the archive port the
// player's day lists, filter, rewind and play).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using packetParser;

namespace VideoServer
{
    class Сеанс
    {
        const int УровеньДоступа = 101;
        const int ПодпискаЗвука = 300;

        readonly Сервер сервер;
        readonly TcpClient клиент;
        readonly NetworkStream поток;
        readonly object отправка = new object();
        readonly object состояние = new object();
        readonly uint ключ;
        readonly IPAddress адресКлиента;
        static readonly Random случай = new Random();

        public bool Архивный { get; }
        public bool Вошёл { get; private set; }
        /// <summary>The session asked for settings ("get"): it is the client's control connection, which gets the events.</summary>
        public bool ЧитаетНастройки { get; private set; }
        string логин = string.Empty;
        string nonce;
        volatile bool закрыт;

        // protocol 0: subscription codes (N: video N, N | 32: its substream, 300 + N: audio N) and the interval asked for
        readonly HashSet<int> подписки = new HashSet<int>();
        int интервалМс = 1000;
        // protocol 1: the real-time filter, one mode a channel
        readonly RealtimeFilterChannelMode[] режимы = new RealtimeFilterChannelMode[128];
        readonly DateTime[] следующийКадр = new DateTime[Сервер.ЧислоКамер];
        readonly bool[] заморожены = new bool[Сервер.ЧислоКамер];
        DateTime следующийЗвук;
        long отсчётЗвука;

        internal readonly Воспроизведение Плеер = new Воспроизведение();
        /// <summary>The PRO mode: the cameras' H.264 streams of this connection (live or recorded).</summary>
        internal readonly ПотокиPRO PRO;

        public Сеанс(Сервер сервер, TcpClient клиент, bool архивный)
        {
            this.сервер = сервер;
            this.клиент = клиент;
            Архивный = архивный;
            if (сервер.PRO)
                PRO = new ПотокиPRO(архивный ? Архив.КадровВСекунду : 10);
            клиент.NoDelay = true;
            клиент.SendTimeout = 5000;
            поток = клиент.GetStream();
            адресКлиента = ((IPEndPoint)клиент.Client.RemoteEndPoint).Address;
            var k = new byte[4];
            lock (случай)
                случай.NextBytes(k);
            k[0] |= 1;
            k[3] = (byte)сервер.ВерсияПротокола;
            ключ = BitConverter.ToUInt32(k, 0);
        }

        public void Работать()
        {
            try
            {
                Послать(BitConverter.GetBytes(ключ));
                EPacketType тип;
                byte[] данные;
                while (!закрыт && Протокол.Прочитать(поток, ключ, out тип, out данные))
                {
                    if (данные.Length == 0)
                        continue;
                    if (тип == EPacketType.ptCommand)
                        Команда(данные[0], Протокол.ТекстКоманды(данные));
                    else if (тип == EPacketType.ptPlayerCommand && Вошёл)
                        КомандаПлеера(данные[0], данные);
                }
            }
            catch (Exception x)
            {
                if (!закрыт)
                    Console.Error.WriteLine("VideoServer: " + x.Message);
            }
            Закрыть();
        }

        public void Закрыть()
        {
            закрыт = true;
            PRO?.Dispose();
            сервер.Убрать(this);
            клиент.Close();
        }

        /// <summary>A client that does not read for 5 s, or has gone, is dropped.</summary>
        public void Послать(byte[] пакет)
        {
            if (закрыт || пакет == null)
                return;
            try
            {
                lock (отправка)
                    поток.Write(пакет, 0, пакет.Length);
            }
            catch (Exception)
            {
                Закрыть();
            }
        }

        void Ответ(string текст)
        {
            Послать(Протокол.Текст(EPacketType.ptReply, текст));
        }

        void Команда(byte команда, string текст)
        {
            switch (команда)
            {
                case commandConsts.COMMAND_LOGIN:
                    Вход(текст);
                    return;
                case commandConsts.COMMAND_LOGIN2:
                    ВходПоДайджесту(текст);
                    return;
            }
            if (!Вошёл)
                return;
            switch (команда)
            {
                case commandConsts.COMMAND_GET:
                    ЧитаетНастройки = true;
                    Получить(текст);
                    break;
                case commandConsts.COMMAND_SET:
                case commandConsts.COMMAND_TEMPSET:
                    Установить(команда, текст);
                    break;
                case commandConsts.COMMAND_UNSET:
                    сервер.Настройки.Найти(текст).ForEach(p => сервер.СообщитьОбИзменении(p.Key, null, логин, команда, адресКлиента));
                    сервер.Настройки.Стереть(текст);
                    break;
                case commandConsts.COMMAND_SUBSCRIBE:
                case commandConsts.COMMAND_UNSUBSCRIBE:
                    int код;
                    if (int.TryParse(текст.Trim(), out код))
                        lock (состояние)
                            if (команда == commandConsts.COMMAND_SUBSCRIBE)
                                подписки.Add(код);
                            else
                                подписки.Remove(код);
                    break;
                case commandConsts.COMMAND_GETIMAGE:
                    int камера;
                    if (int.TryParse(текст.Split(' ')[0], out камера) && (камера & 31) < Сервер.ЧислоКамер)
                        Послать(сервер.Снимок(камера & 31, DateTime.Now));
                    break;
                case commandConsts.COMMAND_PTZ:
                case commandConsts.COMMAND_IPPTZ:
                    сервер.КомандаPTZ(текст);
                    break;
            }
        }

        /// <summary>"login"="password" [1], or (protocol 1) "login" alone: then the nonce for the digest.</summary>
        void Вход(string текст)
        {
            int равно = текст.IndexOf('=');
            логин = (равно < 0 ? текст : текст.Substring(0, равно)).Trim().Trim('"');
            if (равно < 0)
            {
                if (сервер.ВерсияПротокола == 0)
                {
                    Ответ("signal password");
                    return;
                }
                lock (случай)
                    nonce = string.Concat(Enumerable.Range(0, 16).Select(i => случай.Next(16).ToString("x")));
                Ответ("signal nonce=" + nonce);
                return;
            }
            var остаток = текст.Substring(равно + 1).Trim();
            string пароль = остаток.StartsWith("\"") ? остаток.Substring(1, Math.Max(0, остаток.IndexOf('"', 1) - 1)) : остаток.Split(' ')[0];
            Войти(логин == сервер.Пользователь && пароль == сервер.Пароль);
        }

        void ВходПоДайджесту(string текст)
        {
            int равно = текст.IndexOf('=');
            if (равно < 0 || nonce == null)
            {
                Войти(false);
                return;
            }
            логин = текст.Substring(0, равно).Trim().Trim('"');
            var дайджест = текст.Substring(равно + 1).Trim().Trim('"');
            string ожидается;
            using (var md5 = MD5.Create())
                ожидается = string.Concat(md5.ComputeHash(Протокол.Кодировка.GetBytes(сервер.Пользователь + ":" + nonce + ":" + сервер.Пароль)).Select(b => b.ToString("x2")));
            Войти(логин == сервер.Пользователь && string.Equals(дайджест, ожидается, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A refused login is answered with level 0, which the control client takes as "login denied".</summary>
        void Войти(bool можно)
        {
            Вошёл = можно;
            Ответ("signal login=" + (можно ? УровеньДоступа : 0));
        }

        void Получить(string имя)
        {
            if (имя == "time")
                Ответ("value time=" + сервер.ВремяСейчас);
            else if (имя == "all")
            {
                Послать(Протокол.Текст(EPacketType.AllSettings, сервер.Настройки.ВсеНастройки()));
                Послать(сервер.ПакетКонтактов());
            }
            else
                foreach (var p in сервер.Настройки.Найти(имя))
                    Ответ("value " + p.Key + "=" + p.Value);
        }

        void Установить(byte команда, string текст)
        {
            int равно = текст.IndexOf('=');
            if (равно <= 0)
                return;
            string имя = текст.Substring(0, равно).Trim(), значение = текст.Substring(равно + 1).Trim();
            if (имя == "signal camIO")
            {
                сервер.КонтактыIPКамеры(значение);
                return;
            }
            if (имя == "signal user")
            {
                сервер.ЗапуститьСобытие(значение);
                return;
            }
            int число;
            if (имя == "timegap")
            {
                if (int.TryParse(значение, out число))
                    lock (состояние)
                        интервалМс = число;
                return;
            }
            if (имя == "time")
            {
                if (!int.TryParse(значение, out число))
                    return;
                сервер.УстановитьВремя(число);
                значение = сервер.ВремяСейчас.ToString();
            }
            else
                сервер.Настройки.Задать(имя, значение);
            сервер.СообщитьОбИзменении(имя, значение, логин, команда, адресКлиента);
        }

        void КомандаПлеера(byte команда, byte[] данные)
        {
            if (команда == commandConsts.COMMAND_GET_CLIENTLIST)
            {
                Послать(Протокол.Пакет(EPacketType.ptClientList, сервер.СписокКлиентов()));
                return;
            }
            if (команда == commandConsts.COMMAND_GET_DISKINFO)
            {
                Послать(Протокол.Пакет(EPacketType.ptDiskInfo, Диски.Описание(сервер.Настройки)));
                return;
            }
            if (команда == commandConsts.COMMAND_RT_FILTER && данные.Length >= 5)
            {
                int каналов = Math.Min(BitConverter.ToUInt16(данные, 3), Math.Min(режимы.Length, данные.Length - 5));
                lock (состояние)
                    for (int i = 0; i < каналов; i++)
                        режимы[i] = (RealtimeFilterChannelMode)данные[5 + i];
                return;
            }
            if (команда == Сервер.КомандаOnvif)
            {
                сервер.Onvif(this, данные);
                return;
            }
            if (команда == commandConsts.COMMAND_PTZ3)
            {
                var ответ = сервер.ПакетPTZ(данные.Skip(1).ToArray());
                if (ответ != null)
                    Послать(Протокол.Пакет(EPacketType.ptPTZ3, ответ));
                return;
            }
            if (!Архивный && сервер.СобытияИМакросы.Команда(this, команда, данные))
                return;
            if (!Архивный && (команда == commandConsts.COMMAND_GET_DETECTOR || команда == commandConsts.COMMAND_SET_DETECTOR) && данные.Length >= 3)
            {
                // a camera's detector mask in a time zone: set, or sent back as ptDetector (camera, zone, mask)
                var маска = сервер.МаскаДетектора(данные[1], данные[2]);
                lock (маска)
                    if (команда == commandConsts.COMMAND_SET_DETECTOR)
                        Array.Copy(данные, 3, маска, 0, Math.Min(маска.Length, данные.Length - 3));
                    else
                        Послать(Протокол.Пакет(EPacketType.ptDetector, new[] { данные[1], данные[2] }.Concat(маска).ToArray()));
                return;
            }
            if (Архивный)
                сервер.Архив.Команда(this, команда, данные);
        }

        /// <summary>
        /// This client in the server's client list: size, user number (0: the server's user), port,
        /// IPv4 address; from protocol 1 also the network interface, "is a player", "takes notifications".
        /// </summary>
        internal byte[] ОписаниеКлиента()
        {
            int размер = сервер.ВерсияПротокола == 0 ? 16 : 19;
            var описание = new byte[размер];
            BitConverter.GetBytes(размер).CopyTo(описание, 0);
            BitConverter.GetBytes(логин == сервер.Пользователь ? 0 : -1).CopyTo(описание, 4);
            BitConverter.GetBytes(((IPEndPoint)клиент.Client.RemoteEndPoint).Port).CopyTo(описание, 8);
            var адрес = (адресКлиента.IsIPv4MappedToIPv6 ? адресКлиента.MapToIPv4() : адресКлиента).GetAddressBytes();
            if (адрес.Length == 4)
                адрес.CopyTo(описание, 12);
            if (размер > 16)
            {
                описание[17] = (byte)(Архивный ? 1 : 0);
                описание[18] = (byte)(ЧитаетНастройки ? 1 : 0);
            }
            return описание;
        }

        /// <summary>What is due now: live frames and sound for the subscribed channels, recorded frames when playing.</summary>
        public void ОтправитьПоложенное(DateTime сейчас)
        {
            if (!Вошёл || закрыт)
                return;
            if (Архивный)
            {
                сервер.Архив.Шаг(this);
                return;
            }
            for (int камера = 0; камера < Сервер.ЧислоКамер; камера++)
            {
                int интервал = ИнтервалВидео(камера);
                if (интервал <= 0 || сейчас < следующийКадр[камера] || заморожены[камера])
                    continue;
                следующийКадр[камера] = сейчас.AddMilliseconds(интервал);
                Послать(PRO != null ? PRO.Кадр(камера, сервер.НомерЖивогоКадра(сейчас), сервер.Сейчас, false, true) : сервер.ЖивойКадр(камера, сейчас));
            }
            int канал = КаналЗвука();
            if (канал >= 0 && сейчас >= следующийЗвук)
            {
                const int отсчётов = Картинка.ЧастотаЗвука / 5;
                следующийЗвук = (следующийЗвук == default(DateTime) ? сейчас : следующийЗвук).AddMilliseconds(200);
                var время = сервер.Сейчас;
                Послать(Протокол.Кадр(PRO != null ? EPacketType.ptPROAudioFrame : EPacketType.ptAxisAudio, канал, (uint)(отсчётЗвука / отсчётов), Utils.TimeConverter.time2timeIndex(время),
                    время.Millisecond, Картинка.Звук(отсчётЗвука, отсчётов)));
                отсчётЗвука += отсчётов;
            }
        }

        internal void Заморозить(int камера) => заморожены[камера] = true;

        /// <summary>0: no video of this camera; else the interval between its frames, in ms.</summary>
        internal int ИнтервалВидео(int камера)
        {
            lock (состояние)
            {
                if (сервер.ВерсияПротокола == 0)
                    return подписки.Contains(камера) || подписки.Contains(камера | 32) ? Math.Max(интервалМс, 100) : 0;
                var режим = режимы[камера];
                if ((режим & (RealtimeFilterChannelMode.MainVideoDeltaFrames | RealtimeFilterChannelMode.SubVideoDeltaFrames)) != 0)
                    return 100;
                return (режим & (RealtimeFilterChannelMode.MainVideoKeyFrames | RealtimeFilterChannelMode.SubVideoKeyFrames)) != 0 ? 1000 : 0;
            }
        }

        internal bool ПоказываетКамеру(int камера) => Вошёл && !Архивный && ИнтервалВидео(камера) > 0;

        /// <summary>The audio input whose sound this connection asked for: input 0 (PRO: any of the board's inputs); -1 none.</summary>
        int КаналЗвука()
        {
            lock (состояние)
                for (int канал = 0; канал < (PRO != null ? Сервер.ЗвуковPRO : 1); канал++)
                    if (сервер.ВерсияПротокола == 0 ? подписки.Contains(ПодпискаЗвука + канал) : (режимы[канал] & RealtimeFilterChannelMode.Audio) != 0)
                        return канал;
            return -1;
        }
    }
}
