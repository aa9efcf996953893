// Stand-in of the video server: its disks, a system disk and two archive disks in a case of four hot-swap bays, as the
// client reads them (TControlClient.OnRecieveDiskInfo: one 92-byte record a disk, the system disk first, which the
// client numbers -1) and switches one for a hot swap ("server.disk.[N].mount" 0 or 1, kept in the settings).
using System;
using System.Collections.Generic;
using packetParser;

namespace VideoServer
{
    static class Диски
    {
        public const int ЧислоДисков = 2;
        const int РазмерЗаписи = 92;

        /// <summary>The case and the number of archive disks, as the server's settings tell them.</summary>
        public static void Задать(Настройки настройки)
        {
            настройки.Задать("server.disks", ЧислоДисков.ToString());
            настройки.Задать("server.HddHotSwap", "4");
            настройки.Задать("server.caseid", "0");
            настройки.Задать("server.mptnum", "1");
        }

        /// <summary>The ptDiskInfo answer: the system disk, then each archive disk in its bay, on as long as its "mount" is not 0.</summary>
        public static byte[] Описание(Настройки настройки)
        {
            var записи = new List<byte>();
            записи.AddRange(Запись(0, true, "SYSTEM DISK", 255));
            for (int i = 0; i < ЧислоДисков; i++)
                записи.AddRange(Запись(i + 1, настройки["server.disk.[" + i + "].mount"] != "0", "ARCHIVE DISK " + (i + 1), (byte)i));
            return записи.ToArray();
        }

        static byte[] Запись(int id, bool включён, string модель, byte слот)
        {
            var з = new byte[РазмерЗаписи];
            BitConverter.GetBytes(РазмерЗаписи).CopyTo(з, 0);
            з[4] = (byte)(id == 0 ? 0 : 1); // SCSI host: the system disk on the board's, the bays on the hot-swap controller
            з[5] = (byte)id;
            з[8] = (byte)(включён ? 1 : 0);
            з[9] = (byte)FileSystemType.Ext2;
            з[12] = з[13] = 1;
            BitConverter.GetBytes(953869u).CopyTo(з, 16);
            BitConverter.GetBytes(включён ? 476934u : 0u).CopyTo(з, 20);
            Протокол.Кодировка.GetBytes(модель).CopyTo(з, 24);
            з[89] = слот;
            з[90] = 35;
            з[91] = 41;
            return з;
        }
    }
}
