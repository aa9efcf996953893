// Stand-in of the video server: the wire format, through the client's own packetParser classes (TPacket,
// packetConsts), as the client's code (Connections/TClient) writes and reads it. Header: magic, packet type
// (int), data size (int); video, sound and log packets carry the image header (detector mask, source, detector,
// speed, camera info, time) before their data. The client XORs what it sends with magic[key % 8] of the session
// key; what the server sends is plain (key 0).
using System;
using System.IO;
using System.Text;
using packetParser;

namespace VideoServer
{
    static class Протокол
    {
        /// <summary>The constant block that the client programs hand to packetConsts.Deserialize
        /// (TimeSync TimeSyncForm.magicDataStream): magic, header size, image header size, largest packet.</summary>
        static readonly byte[] блокКонстант = {
            0x56, 0x49, 0x50, 0x41, 0x4b, 0x53, 0x52, 0x55, 0x10, 0x00, 0x00, 0x00, 0x0c, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x10, 0x00, 0xc0, 0x00, 0x00, 0x00, 0x80, 0x00, 0x00, 0x00 };

        public static readonly Encoding Кодировка = Encoding.GetEncoding(1251);

        /// <summary>Loads the wire constants (in-process, the client in the same process shares them).</summary>
        public static void Загрузить()
        {
            packetConsts.Deserialize(блокКонстант);
        }

        public static byte[] Пакет(EPacketType тип, byte[] данные)
        {
            return new TPacket(данные, 0, тип).buffer;
        }

        /// <summary>A text packet: "value name=val", "signal login=101" …, ended by a zero byte.</summary>
        public static byte[] Текст(EPacketType тип, string текст)
        {
            return Пакет(тип, Кодировка.GetBytes(текст + "\0"));
        }

        /// <summary>A packet with the image header: number (detector mask), source, speed (ms / 40), time index.</summary>
        public static byte[] Кадр(EPacketType тип, int источник, uint номер, int время, int мс, byte[] данные)
        {
            var тело = new byte[packetConsts.PIMAGEHEADERSIZE + данные.Length];
            BitConverter.GetBytes(номер).CopyTo(тело, 0);
            тело[4] = (byte)источник;
            тело[6] = (byte)(мс / 40);
            BitConverter.GetBytes((uint)время).CopyTo(тело, 8);
            данные.CopyTo(тело, packetConsts.PIMAGEHEADERSIZE);
            return Пакет(тип, тело);
        }

        /// <summary>Reads one packet the client sent; false when the connection ends or the header is not a packet's.</summary>
        public static bool Прочитать(Stream поток, uint ключ, out EPacketType тип, out byte[] данные)
        {
            тип = EPacketType.ptNone;
            данные = null;
            var заголовок = new byte[packetConsts.PHEADERSIZE];
            if (!ПрочитатьВсё(поток, заголовок))
                return false;
            TPacket.xorData(заголовок, ключ);
            SPacketHeader h;
            if (!TPacket.ParsePacketHeader(заголовок, out h) || h.size < 0 || h.size > packetConsts.MAXPACKETSIZE)
                return false;
            тип = h.PacketType;
            данные = new byte[h.size];
            if (!ПрочитатьВсё(поток, данные))
                return false;
            TPacket.xorData(данные, ключ);
            return true;
        }

        /// <summary>A packet in a datagram (LAN discovery, not XORed); false when it is not one.</summary>
        public static bool Разобрать(byte[] буфер, int длина, out EPacketType тип, out byte[] данные)
        {
            тип = EPacketType.ptNone;
            данные = null;
            SPacketHeader h;
            if (длина <= packetConsts.PHEADERSIZE || !TPacket.ParsePacketHeader(буфер, out h) || h.size < 0)
                return false;
            тип = h.PacketType;
            данные = new byte[Math.Min(h.size, длина - packetConsts.PHEADERSIZE)];
            Array.Copy(буфер, packetConsts.PHEADERSIZE, данные, 0, данные.Length);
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
