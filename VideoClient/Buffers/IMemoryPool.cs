/*
 * Contract for obtaining, returning and resizing blocks from a memory pool.
 */
namespace Buffers {
    public interface IMemoryPool {
        IMemoryBlock GetBuffer(uint size);
        void ReleaseBuffer(IMemoryBlock memoryBlock);
        IMemoryBlock Realloc(IMemoryBlock memoryBlock, uint size);
    }
}
