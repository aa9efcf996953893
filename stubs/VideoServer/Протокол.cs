// Stand-in of the video server: the wire format, as the client's code (033 Connections/TClient, packetParser/TPacket)
// writes and reads it. Header: magic, packet type (int), data size (int); video, sound, log packets carry the image
// header (detector mask, source, detector, speed, camera info, time) before their data. The client XORs what it sends
// with magic[key % 8] of the session key; what the server sends is plain.
using System;
using System.IO;
using System.Text;
using packetParser;

namespace VideoServer
{
    static class Протокол
    {
        /// <summary>The constant block that the client programs hand to packetConsts.Deserialize
        /// (017 TimeSyncForm.magicDataStream): magic, header size, image header size, …</summary>
        static readonly byte[] блокКонстант = {
            0x56, 0x49, 0x50, 0x41, 0x4b, 0x53, 0x52, 0x55, 0x10, 0x00, 0x00, 0x00, 0x0c, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x10, 0x00, 0xc0, 0x00, 0x00, 0x00, 0x80, 0x00, 0x00, 0x00 };

        public static readonly byte[] Магия = new byte[8];
        public static readonly int РазмерЗаголовка;
        public static readonly int РазмерЗаголовкаКадра;
        public static readonly int НаибольшийПакет;

        public static readonly Encoding Кодировка = Encoding.GetEncoding(1251);

        static Протокол()
        {
            Array.Copy(блокКонстант, Магия, 8);
            РазмерЗаголовка = BitConverter.ToInt32(блокКонстант, 8);
            РазмерЗаголовкаКадра = BitConverter.ToInt32(блокКонстант, 12);
            НаибольшийПакет = BitConverter.ToInt32(блокКонстант, 16);
        }

        public static bool ЕстьЗаголовокКадра(EPacketType тип)
        {
            return тип == EPacketType.ptMSJpeg || тип == EPacketType.ptAxisAudio || тип == EPacketType.ptLog;
        }

        public static byte[] Пакет(EPacketType тип, byte[] данные)
        {
            var пакет = new byte[РазмерЗаголовка + данные.Length];
            Магия.CopyTo(пакет, 0);
            BitConverter.GetBytes((int)тип).CopyTo(пакет, 8);
            BitConverter.GetBytes(данные.Length).CopyTo(пакет, 12);
            данные.CopyTo(пакет, РазмерЗаголовка);
            return пакет;
        }

        /// <summary>A text packet: "value name=val", "signal login=101" …, ended by a zero byte.</summary>
        public static byte[] Текст(EPacketType тип, string текст)
        {
            return Пакет(тип, Кодировка.GetBytes(текст + "\0"));
        }

        /// <summary>A packet with the image header: number (detector mask), source, speed (ms / 40), time index.</summary>
        public static byte[] Кадр(EPacketType тип, int источник, uint номер, int время, int мс, byte[] данные)
        {
            var тело = new byte[РазмерЗаголовкаКадра + данные.Length];
            BitConverter.GetBytes(номер).CopyTo(тело, 0);
            тело[4] = (byte)источник;
            тело[6] = (byte)(мс / 40);
            BitConverter.GetBytes((uint)время).CopyTo(тело, 8);
            данные.CopyTo(тело, РазмерЗаголовкаКадра);
            return Пакет(тип, тело);
        }

        public static void Расшифровать(byte[] данные, int длина, uint ключ)
        {
            if (ключ == 0)
                return;
            byte k = Магия[ключ % 8u];
            for (int i = 0; i < длина; i++)
                данные[i] ^= k;
        }

        /// <summary>Reads one packet the client sent; null when the connection ends or the header is not a packet's.</summary>
        public static bool Прочитать(Stream поток, uint ключ, out EPacketType тип, out byte[] данные)
        {
            тип = EPacketType.ptNone;
            данные = null;
            var заголовок = new byte[РазмерЗаголовка];
            if (!ПрочитатьВсё(поток, заголовок))
                return false;
            Расшифровать(заголовок, заголовок.Length, ключ);
            for (int i = 0; i < 7; i++)
                if (заголовок[i] != Магия[i])
                    return false;
            тип = (EPacketType)BitConverter.ToInt32(заголовок, 8);
            int размер = BitConverter.ToInt32(заголовок, 12);
            if (размер < 0 || размер > НаибольшийПакет)
                return false;
            данные = new byte[размер];
            if (!ПрочитатьВсё(поток, данные))
                return false;
            Расшифровать(данные, размер, ключ);
            return true;
        }

        static bool ПрочитатьВсё(Stream поток, byte[] буфер)
        {
            int прочитано = 0;
            while (прочитано < буфер.Length)
            {
                int n = поток.Read(буфер, прочитано, буфер.Length - прочитано);
                if (n <= 0)
                    return false;
                прочитано += n;
            }
            return true;
        }

        /// <summary>The text of a command packet: after the command byte, up to the zero byte.</summary>
        public static string ТекстКоманды(byte[] данные)
        {
            if (данные.Length < 1)
                return string.Empty;
            int конец = Array.IndexOf(данные, (byte)0, 1);
            if (конец < 0)
                конец = данные.Length;
            return Кодировка.GetString(данные, 1, конец - 1);
        }
    }
}
