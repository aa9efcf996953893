// Stand-in of the video server (see Program.cs): the PTZ commands of the clients. The server would pass them on to
// the camera's control line; the stand-in keeps, per camera, what they ask: a text command (COMMAND_PTZ, an IP
// camera's COMMAND_IPPTZ: "N command", the camera's protocol bytes in hex, as ВидеоКлиент Видеовход.послатьКоммандуPTZ
// sends them) read as Pelco-D (pan/tilt direction and speed, zoom, focus; stop), and the commands of a command
// package (COMMAND_PTZ3: camera, delay, priority, then a ptz.CommandPackage: the slave PTZ's absolute moves).
// A Panasonic camera's position (its absolute pan and tilt moves) is kept, and its position queries in a package are
// answered as the server passes the camera's answers back: a ptPTZ3 packet whose commands carry the answers as masks.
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
        /// <summary>Where the camera points (degrees): its last absolute moves.</summary>
        public double ПоложениеПан, ПоложениеТилт;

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

        /// <summary>The camera turned by hand (a test switch): where it points now.</summary>
        public void ПовернутьPTZ(int камера, double пан, double тилт)
        {
            lock (состоянияPTZ)
            {
                var с = СостояниеКамеры(камера);
                с.ПоложениеПан = пан;
                с.ПоложениеТилт = тилт;
            }
        }

        /// <summary>A command package: camera, delay (s), priority, the package; the camera's answers to its queries (null: none).</summary>
        internal byte[] ПакетPTZ(byte[] данные)
        {
            if (данные.Length < 4)
                return null;
            global::ptz.CommandPackage пакет;
            try
            {
                пакет = new global::ptz.CommandPackage(данные.Skip(3).ToArray());
            }
            catch (ApplicationException)
            {
                return null;
            }
            var ответы = new global::ptz.CommandPackage();
            lock (состоянияPTZ)
            {
                var с = СостояниеКамеры(данные[0]);
                с.КомандыПакета = Enumerable.Range(0, пакет.CommandCountInPackage).Select(i => пакет[i].Cmd).ToArray();
                с.ПакетовКоманд++;
                foreach (var команда in с.КомандыПакета)
                {
                    // Panasonic: STX "AD" address ";GCN:20214C" 0|1 (pan|tilt) ":2022" dd "8:2022" dd "1" ETX sets the position
                    // in tenths of a degree; ";GCF:20203A0:20203B0" (pan) or "3C0..3D0" (tilt) asks it
                    var т = System.Text.Encoding.ASCII.GetString(команда);
                    if (т.Length >= 34 && т.Substring(6, 4) == "GCN:" && т.Substring(14, 2) == "4C")
                    {
                        double значение = int.Parse("" + т[22] + т[23] + т[30] + т[31]) / 10.0;
                        if (т[16] == '0') с.ПоложениеПан = значение; else с.ПоложениеТилт = значение;
                    }
                    else if (т.Length >= 26 && т.Substring(6, 4) == "GCF:" && (т.Substring(13, 3) == "03A" || т.Substring(13, 3) == "03C"))
                    {
                        char первая = т[15];
                        var д = ((int)Math.Round((первая == 'A' ? с.ПоложениеПан : с.ПоложениеТилт) * 10)).ToString("0000");
                        var ответ = "\u0006\u0002AD" + т.Substring(3, 2) + ";GC7:2023" + первая + д.Substring(0, 2) + "\u0003\u0002AD" + т.Substring(3, 2)
                            + ";GC7:2023" + (char)(первая + 1) + д.Substring(2, 2) + "\u0003";
                        ответы.AddCommand(new global::ptz.Command(команда, System.Text.Encoding.ASCII.GetBytes(ответ), global::PTZ.PTZHelper.waitingAfterCommandTime, 1));
                    }
                }
            }
            return ответы.CommandCountInPackage == 0 ? null : new[] { данные[0] }.Concat(ответы.GetBytes()).ToArray();
        }
    }
}
