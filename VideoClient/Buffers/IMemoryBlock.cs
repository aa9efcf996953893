/*
 * Exposes the byte array that backs one pooled memory block.
 */
namespace Buffers {
    public interface IMemoryBlock {
        byte[] Buffer { get; }
    }
}
