using packetParser;
using vi;
using EvveDex;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectDraw;

namespace Decoders
{
    public enum H264ContentType
    {
        HikVision,
        Garnelio
    }
}
