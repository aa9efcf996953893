// Stand-in of the video server (see Program.cs): the built-in detectors' masks of the cameras, one a camera and time
// zone, kept as the client sends them (033 TControlClient: player command 11 camera, zone, mask; command 10 camera,
// zone asks for it, answered as ptDetector: camera, zone, mask; a mask never set is all clear).
using System;
using System.Collections.Generic;
using System.Linq;
using packetParser;

namespace VideoServer
{
    class МаскиДетекторов
    {
        const int РазмерМаски = Clients.TControlClient.РАЗМЕР_МАСКИ_ДЕТЕКТОРА;
        readonly Dictionary<int, byte[]> маски = new Dictionary<int, byte[]>();

        /// <summary>Handles the command when it is one of these; the answer goes to the session.</summary>
        public bool Команда(Сеанс сеанс, byte команда, byte[] данные)
        {
            if ((команда != 10 && команда != 11) || данные.Length < 3)
                return false;
            int ключ = данные[1] * 256 + данные[2];
            lock (маски)
                if (команда == 11)
                    маски[ключ] = данные.Skip(3).Concat(new byte[РазмерМаски]).Take(РазмерМаски).ToArray();
                else
                {
                    byte[] маска;
                    if (!маски.TryGetValue(ключ, out маска))
                        маска = new byte[РазмерМаски];
                    сеанс.Послать(Протокол.Пакет(EPacketType.ptDetector, new[] { данные[1], данные[2] }.Concat(маска).ToArray()));
                }
            return true;
        }
    }
}
