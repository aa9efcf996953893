// Stand-in of the video server (see Program.cs): its archive — one recorded hour (the hour before the server
// started) of both cameras, 5 frames a second, and the player's commands on the archive port: the list of days
// with records, the records of one day, the filter (which cameras and sound, the seconds of a step), rewind (the player
// holds at the new position, its frames there sent, until it is told to play) and play: direction 3 forward, -3 back
// (the frames of each moment of the record, or with the filter's seconds set one moment that many seconds on), ±2 one
// step of the filter's seconds (1 when none), ±1 one frame, each step sent once and held, 0 stop. Play sends as far as
// the client's acknowledgements (COMMAND_PLAYER_ACK: a count of packets, the first at its login) let it: the client
// paces the play itself. Forward play before the record goes on to its start; at the end of the
// record the position 0 tells the player to stop. Сервер.Записать: the server records on, a new segment after the
// recorded time, announced as "signal addfile".
using System;
using System.Collections.Generic;
using System.Linq;
using packetParser;

namespace VideoServer
{
    partial class Воспроизведение
    {
        public readonly object SyncRoot = new object();
        public uint Камеры;
        public uint Звуки;
        public int Секунд; // the filter's skipsec
        public long ПозицияМс; // of the frames sent last (or of the rewind)
        public sbyte Направление;
        public int Разрешено; // the packets the client's acknowledgements let the server send
    }

    public partial class Сервер
    {
        /// <summary>The cameras the clients' archive players ask for now (the camera masks of their filters together).</summary>
        public uint КамерыАрхива()
        {
            uint маска = 0;
            foreach (var сеанс in Сеансы())
                lock (сеанс.Плеер.SyncRoot)
                    маска |= сеанс.Плеер.Камеры;
            return маска;
        }

        /// <summary>Test look: the packets that the archive players' acknowledgements still let the server send, together.</summary>
        public int РазрешеноАрхива() => Сеансы().Sum(с => { lock (с.Плеер.SyncRoot) return с.Плеер.Разрешено; });

        /// <summary>The end of the recorded time.</summary>
        public DateTime КонецАрхива => Архив.Конец;

        /// <summary>The server records on for those seconds: its archive grows by a new segment of both cameras, announced to
        /// every session that reads settings ("signal addfile=day folder/segment name", the name as a storage names it).</summary>
        public void Записать(int секунд)
        {
            var событие = Протокол.Текст(EPacketType.ptEvent, "signal addfile=" + Архив.Начало.ToString("yyyyMMdd") + "/" + Архив.Дописать(секунд));
            foreach (var сеанс in Сеансы().Where(s => s.ЧитаетНастройки))
                сеанс.Послать(событие);
        }
    }

    class Архив
    {
        public const int КадровВСекунду = 5;
        const byte ЖурналЗаписан = 8;

        public DateTime Начало { get; }
        public DateTime Конец => Начало.AddSeconds(записано);
        volatile int записано = 3600; // the recorded seconds from Начало
        int НачалоИндекс => Utils.TimeConverter.time2timeIndex(Начало);

        public Архив(DateTime запуск)
        {
            Начало = new DateTime(запуск.Year, запуск.Month, запуск.Day, запуск.Hour, 0, 0).AddHours(-1);
        }

        const uint МаскаКамер = (1u << Сервер.ЧислоКамер) - 1;

        /// <summary>The record of the recorded hour as the client reads it for 32 cameras (StorageItemRecord.FromBytes32Cams):
        /// index (a day index in the list of days, a time index in the records of a day), cameras, audio input 0, journal.</summary>
        static byte[] Запись(int индекс, int длительность, int длина)
        {
            return new StorageItemRecord(индекс, длительность, 0, 0, МаскаКамер, ЖурналЗаписан, 1).ToBytes32Cams(длина);
        }

        public void Команда(Сеанс сеанс, byte команда, byte[] данные)
        {
            var плеер = сеанс.Плеер;
            switch (команда)
            {
                case commandConsts.COMMAND_PLAYER_DAYSLIST:
                    сеанс.Послать(Протокол.Пакет(EPacketType.ptDaysList2,
                        Запись(Utils.TimeConverter.date2dayIndex(Начало), 0, ProtectedConsts.Cams32DaysListRecordSize)));
                    break;
                case commandConsts.COMMAND_PLAYER_DAYLIST:
                    if (данные.Length < 5)
                        return;
                    bool естьЗаписи = BitConverter.ToInt32(данные, 1) == Utils.TimeConverter.date2dayIndex(Начало);
                    сеанс.Послать(Протокол.Пакет(EPacketType.ptDayList2,
                        естьЗаписи ? Запись(НачалоИндекс, записано, ProtectedConsts.Cams32DaySegmentRecordSize) : new byte[4]));
                    break;
                case commandConsts.COMMAND_PLAYER_FILTER:
                    if (данные.Length >= 5)
                        lock (плеер.SyncRoot)
                        {
                            плеер.Камеры = BitConverter.ToUInt32(данные, 1) & МаскаКамер;
                            // the 32 cameras' filter (PlayerFilter_32): ext_audio_mask at 24, the audio input 0 recorded
                            плеер.Звуки = данные.Length >= 29 ? BitConverter.ToUInt32(данные, 25) & 1 : 0;
                            плеер.Секунд = данные.Length >= 25 ? BitConverter.ToInt32(данные, 21) : 0;
                        }
                    break;
                case commandConsts.COMMAND_PLAYER_REWIND:
                    if (данные.Length < 5)
                        return;
                    lock (плеер.SyncRoot)
                    {
                        // the player holds at the new position (its frames there sent) until it is told to play: the
                        // client's stop (■) sends no stop, it drops what comes and rewinds to the time it shows
                        плеер.ПозицияМс = BitConverter.ToInt32(данные, 1) * 1000L;
                        плеер.Направление = 0;
                        if (ВЗаписи(плеер.ПозицияМс))
                            ПослатьКадры(сеанс, плеер);
                    }
                    break;
                case commandConsts.COMMAND_PLAYER_ZOOMCAM:
                    if (данные.Length >= 2)
                        lock (плеер.SyncRoot)
                            плеер.КамераСДельтами = (sbyte)данные[1];
                    break;
                case commandConsts.COMMAND_PLAYER_PLAY:
                    if (данные.Length < 2)
                        return;
                    lock (плеер.SyncRoot)
                        плеер.Направление = (sbyte)данные[1];
                    Шаг(сеанс);
                    break;
                case commandConsts.COMMAND_PLAYER_ACK:
                    if (данные.Length < 2)
                        return;
                    lock (плеер.SyncRoot)
                        плеер.Разрешено += данные[1];
                    Шаг(сеанс);
                    break;
            }
        }

        /// <summary>Records those seconds more (a new segment after the recorded ones); the segment's file name.</summary>
        public string Дописать(int секунд)
        {
            var сегмент = new vi.StorageSegmentDescriptor { Index = (uint)(НачалоИндекс + записано), Duration = (uint)секунд,
                Recordmask = МаскаКамер, Miscmask = ЖурналЗаписан, Audiomask = 1 };
            записано += секунд;
            return сегмент.ToFileName();
        }

        bool ВЗаписи(long позицияМс)
        {
            return позицияМс >= НачалоИндекс * 1000L && позицияМс < (НачалоИндекс + записано) * 1000L;
        }

        /// <summary>Sends what the direction asks for: a step once (then holds), play while acknowledged; the end of the record
        /// (position 0) whenever it is met.</summary>
        public void Шаг(Сеанс сеанс)
        {
            var плеер = сеанс.Плеер;
            lock (плеер.SyncRoot)
                while (плеер.Направление != 0)
                {
                    int d = плеер.Направление;
                    // a frame; the filter's seconds (one at least) for a seconds' step, and for play with them set
                    long шаг = Math.Abs(d) == 2 || Math.Abs(d) == 3 && плеер.Секунд > 0 ? Math.Max(плеер.Секунд, 1) * 1000L : 1000 / КадровВСекунду;
                    long позиция = плеер.ПозицияМс + Math.Sign(d) * шаг;
                    if (d > 0 && позиция < НачалоИндекс * 1000L)
                        позиция = НачалоИндекс * 1000L; // forward through the time before the record: on to its start
                    if (!ВЗаписи(позиция))
                    {
                        плеер.Направление = 0;
                        сеанс.Послать(Протокол.Пакет(EPacketType.ptPlayerPos, new byte[4]));
                        return;
                    }
                    if (Math.Abs(d) == 3 && плеер.Разрешено <= 0)
                        return;
                    плеер.ПозицияМс = позиция;
                    ПослатьКадры(сеанс, плеер);
                    if (Math.Abs(d) < 3)
                        плеер.Направление = 0;
                    if (d == 3)
                        ПослатьЗвук(сеанс, плеер);
                }
        }

        /// <summary>Forward play: the recorded sound of the audio input 0 of the frame's step (200 ms of G.711 u-law), when the filter asks for it.</summary>
        void ПослатьЗвук(Сеанс сеанс, Воспроизведение плеер)
        {
            if (плеер.Звуки == 0)
                return;
            const int отсчётов = Картинка.ЧастотаЗвука / КадровВСекунду;
            long отсчёт = (плеер.ПозицияМс - НачалоИндекс * 1000L) * Картинка.ЧастотаЗвука / 1000;
            плеер.Разрешено--;
            сеанс.Послать(Протокол.Кадр(сеанс.PRO != null ? EPacketType.ptPROAudioFrame : EPacketType.ptAxisAudio, 0, (uint)(отсчёт / отсчётов), (int)(плеер.ПозицияМс / 1000),
                (int)(плеер.ПозицияМс % 1000), Картинка.Звук(отсчёт, отсчётов)));
        }

        void ПослатьКадры(Сеанс сеанс, Воспроизведение плеер)
        {
            int секунда = (int)(плеер.ПозицияМс / 1000);
            int мс = (int)(плеер.ПозицияМс % 1000);
            var время = Utils.TimeConverter.timeIndex2time(секунда).AddMilliseconds(мс);
            uint номер = (uint)((плеер.ПозицияМс - НачалоИндекс * 1000L) * КадровВСекунду / 1000);
            for (int камера = 0; камера < Сервер.ЧислоКамер; камера++)
                if ((плеер.Камеры & (1u << камера)) != 0)
                {
                    var кадр = сеанс.PRO != null ? сеанс.PRO.Кадр(камера, номер, время, true, плеер.Дельты(камера))
                        : Протокол.Кадр(EPacketType.ptMSJpeg, камера, номер, секунда, мс, Картинка.Кадр(камера, номер, время, true));
                    if (кадр != null) // a PRO delta frame not asked for is not sent
                        плеер.Разрешено--;
                    сеанс.Послать(кадр);
                }
        }
    }
}
