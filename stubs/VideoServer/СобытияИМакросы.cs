// Stand-in of the video server (see Program.cs): the server's event list and macros, kept as the client sends them
// (TControlClient, TMacros). Player commands: 8 the event list (answered as ptEventList: the records as they came),
// 9 a new event list, 7 the macro list (ptMacrosList: id, caption length, 1251 caption), 5 a macro (ptMacros: the
// compiled macro as it came), 6 a macro stored (id, then its packets; the caption in a ptLog one), or removed (the id
// alone).
using System;
using System.Collections.Generic;
using System.Linq;
using packetParser;

namespace VideoServer
{
    class СобытияИМакросы
    {
        readonly object замок = new object();
        byte[] события = new byte[0];
        readonly SortedDictionary<int, byte[]> макросы = new SortedDictionary<int, byte[]>();

        /// <summary>Handles the command when it is one of these; the answer goes to the session.</summary>
        public bool Команда(Сеанс сеанс, byte команда, byte[] данные)
        {
            var тело = данные.Skip(1).ToArray();
            lock (замок)
                switch (команда)
                {
                    case commandConsts.COMMAND_GET_EVENTLIST:
                        сеанс.Послать(Протокол.Пакет(EPacketType.ptEventList, события.Length == 0 ? new byte[1] : события));
                        return true;
                    case commandConsts.COMMAND_SET_EVENTLIST:
                        события = тело.Take(тело.Length / 24 * 24).ToArray();
                        return true;
                    case commandConsts.COMMAND_GET_MACROSLIST:
                        var список = макросы.SelectMany(m => Заголовок(m.Key, m.Value)).ToArray();
                        сеанс.Послать(Протокол.Пакет(EPacketType.ptMacrosList, список.Length == 0 ? new byte[1] : список));
                        return true;
                    case commandConsts.COMMAND_MACROS_GET:
                        byte[] макрос;
                        if (тело.Length >= 4 && макросы.TryGetValue(BitConverter.ToInt32(тело, 0), out макрос))
                            сеанс.Послать(Протокол.Пакет(EPacketType.ptMacros, макрос));
                        return true;
                    case commandConsts.COMMAND_MACROS_SET:
                        if (тело.Length == 4)
                            макросы.Remove(BitConverter.ToInt32(тело, 0));
                        else if (тело.Length > 4)
                            макросы[BitConverter.ToInt32(тело, 0)] = тело;
                        return true;
                }
            return false;
        }

        /// <summary>The list entry of a macro: id, caption length, caption (from its ptLog packet).</summary>
        static byte[] Заголовок(int id, byte[] макрос)
        {
            var подпись = new byte[0];
            for (int смещение = 4; смещение + packetConsts.PHEADERSIZE <= макрос.Length;)
            {
                var h = new SPacketHeader();
                if (!TPacket.ParsePacketHeader(макрос, смещение, ref h) || h.size < 0)
                    break;
                смещение += packetConsts.PHEADERSIZE;
                if (h.PacketType == EPacketType.ptLog)
                    подпись = макрос.Skip(смещение).Take(h.size).TakeWhile(b => b != 0).ToArray();
                смещение += h.size;
            }
            return BitConverter.GetBytes(id).Concat(BitConverter.GetBytes(подпись.Length)).Concat(подпись).ToArray();
        }
    }
}
