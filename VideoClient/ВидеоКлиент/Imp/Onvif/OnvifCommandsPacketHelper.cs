/*
 * Extension methods that decode a packet's byte fields into strings with one shared encoding.
 */
using System.Text;
using packetParser;

namespace ВидеоКлиент.Imp.Onvif
{
    public static class OnvifCommandsPacketHelper
    {
        public static string GetIP(this OnvifCommandsPacket packet)
        {
            // Decodes the whole ip array, unlike GetResponse, which stops at datasize.
            return commonUtils.DominationEncoding.GetString(packet.ip, 0, packet.ip.Length);
        }

        public static string GetResponse(this OnvifCommandsPacket packet)
        {
            // Only the first datasize bytes of data are decoded; anything after them is ignored.
            return commonUtils.DominationEncoding.GetString(packet.data, 0, packet.datasize);
        }
    }
}
