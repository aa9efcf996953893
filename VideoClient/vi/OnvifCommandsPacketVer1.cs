/*
 * Converts ONVIF command packets to and from a fixed byte layout. Version, seqno and camno are
 * 32-bit integers at offsets 0, 4 and 8, followed by a 16-byte ip at 12, the port at 28, the
 * timeout at 30, the data size at 32 and the data from 36. Both directions use the machine's byte
 * order, through BitConverter when reading and raw pointer writes when writing.
 */
using System;
using commonUtils;

namespace vi
{
    public class OnvifCommandsPacketVer1 : IOnvifCommandsPacketWorker
    {
        public packetParser.OnvifCommandsPacket Deserialize(byte[] buffer)
        {
            var packet = new packetParser.OnvifCommandsPacket
            {
                version = BitConverter.ToInt32(buffer, 0),
                seqno = BitConverter.ToInt32(buffer, 4),
                camno = BitConverter.ToInt32(buffer, 8)
            };
            packet.ip = new byte[0x10];
            Array.Copy(buffer, 12, packet.ip, 0, 0x10);
            packet.port = BitConverter.ToUInt16(buffer, 0x1c);
            packet.timeout = BitConverter.ToInt16(buffer, 30);
            packet.datasize = BitConverter.ToInt32(buffer, 0x20);
            // For a 100-byte buffer the data size may be 0 to 64. A negative or larger value is
            // rejected before any data is copied.
            if (packet.datasize < 0 || packet.datasize > buffer.Length - 0x24)
            {
                throw new ArgumentException("Data size does not match packet length.", "buffer");
            }
            packet.data = new byte[packet.datasize];
            Array.Copy(buffer, 0x24, packet.data, 0, packet.datasize);
            return packet;
        }

        // метод создания пакета для команд
        public packetParser.OnvifCommandsPacket PrepareOnvifCommandToServer(Uri uri, int id, int camNo, byte[] dataToSend, int tcp_hold_sock = 0)
        {
            // Only fills the fields, with version 1 and timeout 12. Nothing becomes bytes until
            // Serialize is called.
            return new packetParser.OnvifCommandsPacket
            {
                data = dataToSend,
                datasize = dataToSend.Length,
                ip = DominationEncoding.EncodeString(uri.Host, 0),
                port = (ushort) uri.Port,
                timeout = 12,
                version = 1,
                camno = camNo,
                seqno = id,
                tcp_hold_sock = -1,
            };
        }

        public unsafe byte[] Serialize(packetParser.OnvifCommandsPacket packet)
        {
            // The buffer is sized from the data array, and the size written at offset 32 is also
            // taken from data.Length rather than from datasize.
            var buffer = new byte[0x24 + packet.data.Length];
            fixed (byte* numRef = buffer)
            {
                *((int*) numRef) = packet.version;
                *((int*) (numRef + 4)) = packet.seqno;
                *((int*) (numRef + 8)) = packet.camno;
                for (var i = 0; i < packet.ip.Length; i++)
                {
                    (numRef + 12)[i] = packet.ip[i];
                }
                *((ushort*) (numRef + 0x1c)) = packet.port;
                *((short*) (numRef + 30)) = packet.timeout;
                *((int*) (numRef + 0x20)) = packet.data.Length;
                for (var j = 0; j < packet.data.Length; j++)
                {
                    (numRef + 0x24)[j] = packet.data[j];
                }
            }
            return buffer;
        }
    }
}
