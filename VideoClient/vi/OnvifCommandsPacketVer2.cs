/*
 * Converts ONVIF command packets between objects and bytes, with a 4-byte tcp_hold_sock field
 * between the header and the data. Deserialize reads each fixed field at its offset and checks the
 * declared data size against the bytes left after the header before copying the data. Serialize
 * writes the same offsets through a pinned pointer, so a packet it produces can be read back by
 * Deserialize. PrepareOnvifCommandToServer builds a version 2 packet from a URI, id, camera number
 * and payload, with a fixed timeout of 12.
 */
using System;
using commonUtils;

namespace vi
{
    /// <summary>
    /// Version 2 layout: same as version 1 up to 36, then tcp_hold_sock as int32 at 36, with data
    /// from 40.
    /// </summary>
    public class OnvifCommandsPacketVer2 : IOnvifCommandsPacketWorker
    {
        /// <summary>
        /// Example: a 50-byte buffer accepts a datasize of 0 to 10. A buffer of 36 to 39 bytes is
        /// rejected by the size check, and a shorter one fails earlier when a field is read.
        /// </summary>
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
            // The header is 40 bytes here, so the room for data is measured from 40.
            if (packet.datasize < 0 || packet.datasize > buffer.Length - 40)
            {
                throw new ArgumentException("Data size does not match packet length.", "buffer");
            }
            packet.data = new byte[packet.datasize];
            packet.tcp_hold_sock = BitConverter.ToInt32(buffer, 36);
            Array.Copy(buffer, 40, packet.data, 0, packet.datasize);
            return packet;
        }

        /// <summary>
        /// Unlike version 1, the caller's tcp_hold_sock is kept in the packet; it is 0 when not
        /// given.
        /// </summary>
        public packetParser.OnvifCommandsPacket PrepareOnvifCommandToServer(Uri uri, int id, int camNo, byte[] dataToSend, int tcp_hold_sock = 0)
        {
            return new packetParser.OnvifCommandsPacket
            {
                data = dataToSend,
                datasize = dataToSend.Length,
                ip = DominationEncoding.EncodeString(uri.Host, 0),
                port = (ushort)uri.Port,
                timeout = 12,
                version = 2,
                camno = camNo,
                seqno = id,
                tcp_hold_sock = tcp_hold_sock,
            };
        }

        public unsafe byte[] Serialize(packetParser.OnvifCommandsPacket packet)
        {
            // 40-byte header plus data.
            var buffer = new byte[0x28 + packet.data.Length];
            // The size written comes from data.Length, not datasize, so the header always matches
            // the bytes that follow.
            fixed (byte* numRef = buffer)
            {
                *((int*) numRef) = packet.version;
                *((int*) (numRef + 4)) = packet.seqno;
                *((int*) (numRef + 8)) = packet.camno;
                // Ip bytes are copied as given; more than 16 would run into the port field.
                for (var i = 0; i < packet.ip.Length; i++)
                {
                    (numRef + 12)[i] = packet.ip[i];
                }
                *((ushort*) (numRef + 0x1c)) = packet.port;
                *((short*) (numRef + 30)) = packet.timeout;
                *((int*) (numRef + 0x20)) = packet.data.Length;
                *((int*) (numRef + 36)) = packet.tcp_hold_sock;
                // With empty data the buffer is just the 40-byte header.
                for (var j = 0; j < packet.data.Length; j++)
                {
                    (numRef + 0x28)[j] = packet.data[j];
                }
            }
            return buffer;
        }
    }
}
