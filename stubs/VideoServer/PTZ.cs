// Stand-in of the video server (see Program.cs): the PTZ commands of the clients. The server would pass them on to
// the camera's control line; the stand-in keeps, per camera, what they ask: a text command (COMMAND_PTZ, an IP
// camera's COMMAND_IPPTZ: "N command", the camera's protocol bytes in hex, as 003 Видеовход.послатьКоммандуPTZ
// sends them) read as Pelco-D (pan/tilt direction and speed, zoom, focus; stop), and the commands of a command
// package (COMMAND_PTZ3: camera, delay, priority, then a 033 ptz.CommandPackage: the slave PTZ's absolute moves).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VideoServer
{
    /// <summary>What the clients asked of one camera's PTZ.</summary>
    public class СостояниеPTZ
    {
        /// <summary>-1 left, 1 right, 0 no pan; the same for tilt (1 up).</summary>
        public int Пан, Тилт;
        public int СкоростьПан, СкоростьТилт;
        /// <summary>1 tele (in), -1 wide (out), 0 still; focus: 1 far, -1 near.</summary>
        public int Зум, Фокус;
        /// <summary>The last text command as it came (hex), and the commands of the last package.</summary>
        public string ПоследняяКоманда;
        public byte[][] КомандыПакета = new byte[0][];
        public int ПакетовКоманд;

        internal СостояниеPTZ Копия() => (СостояниеPTZ)MemberwiseClone();
    }

    public partial class Сервер
    {
        readonly Dictionary<int, СостояниеPTZ> состоянияPTZ = new Dictionary<int, СостояниеPTZ>();

        /// <summary>A copy of what the clients asked of the camera's PTZ (a camera never asked: all still).</summary>
        public СостояниеPTZ PTZ(int камера)
        {
            lock (состоянияPTZ)
                return состоянияPTZ.TryGetValue(камера, out var с) ? с.Копия() : new СостояниеPTZ();
        }

        СостояниеPTZ СостояниеКамеры(int камера) => состоянияPTZ.TryGetValue(камера, out var с) ? с : состоянияPTZ[камера] = new СостояниеPTZ();

        /// <summary>"N hex": a Pelco-D message (ff, address, command 1, command 2, data 1, data 2, checksum) is read.</summary>
        internal void КомандаPTZ(string текст)
        {
            var части = текст.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (части.Length < 2 || !int.TryParse(части[0], out int камера))
                return;
            var hex = части[1].Trim();
            lock (состоянияPTZ)
            {
                var с = СостояниеКамеры(камера);
                с.ПоследняяКоманда = hex;
                if (hex.Length != 14 || !hex.StartsWith("ff", StringComparison.OrdinalIgnoreCase))
                    return;
                var б = Enumerable.Range(0, 7).Select(i => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber)).ToArray();
                if ((byte)(б[1] + б[2] + б[3] + б[4] + б[5]) != б[6] || (б[3] & 1) != 0)
                    return; // not a checksummed motion command (presets, auxiliary commands): kept as it came
                с.Пан = (б[3] & 0x02) != 0 ? 1 : (б[3] & 0x04) != 0 ? -1 : 0;
                с.Тилт = (б[3] & 0x08) != 0 ? 1 : (б[3] & 0x10) != 0 ? -1 : 0;
                с.СкоростьПан = с.Пан != 0 ? б[4] : 0;
                с.СкоростьТилт = с.Тилт != 0 ? б[5] : 0;
                с.Зум = (б[3] & 0x20) != 0 ? 1 : (б[3] & 0x40) != 0 ? -1 : 0;
                с.Фокус = (б[3] & 0x80) != 0 ? 1 : (б[2] & 0x01) != 0 ? -1 : 0;
            }
        }

        /// <summary>A command package: camera, delay (s), priority, the package.</summary>
        internal void ПакетPTZ(byte[] данные)
        {
            if (данные.Length < 4)
                return;
            global::ptz.CommandPackage пакет;
            try
            {
                пакет = new global::ptz.CommandPackage(данные.Skip(3).ToArray());
            }
            catch (ApplicationException)
            {
                return;
            }
            lock (состоянияPTZ)
            {
                var с = СостояниеКамеры(данные[0]);
                с.КомандыПакета = Enumerable.Range(0, пакет.CommandCountInPackage).Select(i => пакет[i].Cmd).ToArray();
                с.ПакетовКоманд++;
            }
        }
    }
}
