/*
 * Lists two H.264 content kinds, HikVision and Garnelio, as enum values.
 */
using packetParser;
using vi;

namespace Decoders
{
    public enum H264ContentType
    {
        HikVision,
        Garnelio
    }
}
