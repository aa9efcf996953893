/*
 * Chooses once, in the constructor, between the version 1 and version 2 packet layouts according
 * to the server's Поддерживаем_Onvif1 flag, and forwards every call to that choice.
 */
using System;

namespace vi
{
    public class OnvifCommandsPacketWork : IOnvifCommandsPacketWorker
    {
        private readonly IOnvifCommandsPacketWorker _strategy;

        public OnvifCommandsPacketWork(ВерсияСервера serverVersion)
        {
            // Version 1 is used only when the flag is true; otherwise version 2 is used.
            _strategy = !serverVersion.Поддерживаем_Onvif1 ? new OnvifCommandsPacketVer2() : (IOnvifCommandsPacketWorker) new OnvifCommandsPacketVer1();
        }

        public packetParser.OnvifCommandsPacket Deserialize(byte[] buffer)
        {
            return _strategy.Deserialize(buffer);
        }

        public byte[] Serialize(packetParser.OnvifCommandsPacket packet)
        {
            return _strategy.Serialize(packet);
        }

        public packetParser.OnvifCommandsPacket PrepareOnvifCommandToServer(Uri uri, int id, int camNo, byte[] data, int tcp_hold_sock = 0)
        {
            return _strategy.PrepareOnvifCommandToServer(uri, id, camNo, data, tcp_hold_sock);
        }
    }
}
