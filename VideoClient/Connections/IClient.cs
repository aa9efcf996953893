/*
 * Declares the base client contract: paired capture and release calls on the output buffer, tagged
 * with a caller string, and read access to its packet type, header copy, host and offset.
 */
using Domination.Net;
using packetParser;
using Buffers;

namespace Connections
{
    public interface IClient
    {
        void OutBuffer_Capture(string from);
        void OutBuffer_Release(string from);
        EPacketType OutBuffer_PacketType { get; }
        SImageHeader OutBuffer_ImageHeaderCopy { get; }
        Host Host { get; }

        int TimeOffset { get; }
    }
}
