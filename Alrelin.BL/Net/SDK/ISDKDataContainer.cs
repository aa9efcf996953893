/*
 * Contract for objects read from a BinaryReader and written to a BinaryWriter with an options
 * value.
 */
using System.IO;

namespace Alrelin.BL.Net.SDK
{
    public interface ISDKDataContainer
    {
        void ReadData(BinaryReader bw);
        void WriteData(BinaryWriter bw, int options);
    }
}
