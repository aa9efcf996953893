/*
 * Pools byte arrays in nine fixed size classes, from 64 KB to 2 MB, so that buffers are reused
 * instead of allocated for each request. GetBuffer and Realloc round a request up to its class
 * through the sizeIndexes table. getBufferInternal then serves it from that class's free queue,
 * from a free block of a larger class, by reshaping a free block of a smaller class, or with a new
 * array. ReleaseBuffer only puts a block back on its class queue; bytes leave the pool only when
 * Collect, Dispose or the smaller-class path drop free blocks or replace their arrays. The queues,
 * the per-class counts and the allocated and used totals are shared state guarded by SyncRoot.
 */
using System;
using System.Collections;
using System.Threading;

using vi;

using Utils;

namespace Buffers
{
    public class CommonMemoryPool : IMemoryPool
    {
        /// <summary>
        /// Class sizes in ascending order. The constructor's table relies on that order and on the
        /// last entry being a whole number of 64 KB units.
        /// </summary>
        private uint[] sizes = new uint[]{ _64Kb, _64Kb * 2, 196608, _64Kb * 4, 393216, _64Kb * 8, 786432, _64Kb * 16, _64Kb * 32 };

        /// <summary>
        /// Entry n-1 maps a request of n 64 KB units to the smallest class that holds it.
        /// </summary>
        private int[] sizeIndexes;

        public const uint DefaultQuote = 0;

        /// <summary>
        /// Largest class; a bigger request throws.
        /// </summary>
        private uint SizeMax;

        /// <summary>
        /// Only stored here; Collect clears it, and callers decide when to set it.
        /// </summary>
        private bool needCollect = false;

        private const uint _64Kb = 64*1024;

        /// <summary>
        /// Per-class queues of released blocks that are ready for reuse.
        /// </summary>
        private Queue[] freeBlocks;

        /// <summary>
        /// Per-class count of blocks the pool accounts for, whether free or handed out.
        /// </summary>
        private int[] allBlocks;

        private NamedObject SyncRoot;

        /// <summary>
        /// allocated is the bytes of all tracked blocks; used is the bytes of blocks handed out and
        /// not yet released.
        /// </summary>
        private ulong allocated, used;

        public ulong Used
        {
            get { return used; }
        }

        public ulong Allocated
        {
            get { return allocated; }
        }

        
        public bool NeedCollect
        {
            get { return needCollect; }
            set { needCollect = value; }
        }

        public CommonMemoryPool()
        {
            SyncRoot = new NamedObject("CommonMemoryPool_SyncRoot");
            allBlocks = new int[sizes.Length];
            freeBlocks = new Queue[sizes.Length];
            for (int i = 0; i < sizes.Length; i++)
                freeBlocks[i] = new Queue();
            SizeMax = sizes[sizes.Length-1];
            // One entry per 64 KB step up to SizeMax, which gives 32 entries for 2 MB.
            sizeIndexes = new int[SizeMax / _64Kb];
            int ind = 0;
            for (int i = 0; i < sizeIndexes.Length; i++)
            {
                // Moves on to the next class once (i+1) units exceed the current one: i = 2 (192
                // KB) maps to class 2, i = 4 (320 KB) maps to the 384 KB class, and i = 5 (384 KB)
                // stays there. One step at a time is enough because neighbouring classes differ by
                // at least one unit.
                if ((i+1)*65536 > sizes[ind])
                    ind++;
                sizeIndexes[i] = ind;
            }
        }

        /// <summary>
        /// Only forgets the bookkeeping: free blocks are dropped and the counters zeroed, and
        /// blocks still held by callers are no longer counted.
        /// </summary>
        public void Dispose()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                for (int i = 0; i < sizes.Length; i++)
                {
                    freeBlocks[i].Clear();
                    allBlocks[i] = 0;
                }
                allocated = 0;
                used = 0;
            }
        }

        /// <summary>
        /// Rounds up to whole 64 KB units: 65536 gives 1, 65537 gives 2 and 0 gives 0.
        /// </summary>
        private static int sizeToNum64Kblocks(uint size)
        {
            return (int)(size / _64Kb + (size % _64Kb > 0 ? 1 : 0));
        }

        public MemoryBlock GetBuffer(uint size)
        {
            if (size > SizeMax)
            {
                throw new OutOfMemoryException("Невозможно выделение памяти больше " + SizeConverter.convert(SizeMax));
            }

            // A zero request gives 0 units, which Math.Max turns into entry 0, the 64 KB class;
            // 100000 bytes gives 2 units, entry 1, the 128 KB class. The size is then replaced by
            // the class size, so the block always has the full class length.
            int retSizeIndex = sizeIndexes[Math.Max(0, sizeToNum64Kblocks(size) - 1)];
            size = sizes[retSizeIndex];

            using (TimedLock.Lock(SyncRoot))
            {
                return getBufferInternal(retSizeIndex, size);
            }
        }

        /// <summary>
        /// The block goes back to the class stored in the block itself, so a larger block handed
        /// out for a small request returns to its own class; allocated is unchanged.
        /// </summary>
        public void ReleaseBuffer(MemoryBlock memoryBlock)
        {

            using (TimedLock.Lock(SyncRoot))
            {
                freeBlocks[memoryBlock.sizeIndex].Enqueue(memoryBlock);
                used -= memoryBlock.size;
            }
        }

        /// <summary>
        /// Unlike GetBuffer, this throws ArgumentException for oversize requests. A size in the
        /// block's current class returns the same block with its data intact. Otherwise the old
        /// block is queued as free and a block for the new class is fetched, and no data is copied
        /// between them.
        /// </summary>
        public MemoryBlock Realloc(MemoryBlock memoryBlock, uint size)
        {
            if (size > SizeMax)
            {
                throw new ArgumentException("Невозможно выделение памяти больше " + SizeConverter.convert(SizeMax), "size");
            }
            int retSizeIndex = sizeIndexes[Math.Max(0, sizeToNum64Kblocks(size) - 1)];

            if (memoryBlock.sizeIndex == retSizeIndex)
                return memoryBlock;

            using (TimedLock.Lock(SyncRoot))
            {
                freeBlocks[memoryBlock.sizeIndex].Enqueue(memoryBlock);
                used -= memoryBlock.size;
                return getBufferInternal(retSizeIndex, sizes[retSizeIndex]);
            }
        }

        /// <summary>
        /// Drops free blocks of each class while the free share of that class is at least 10%: 3
        /// free of 10 shrinks to 0 free of 7, while 2 free of 20 drops one block and stops at 1 of
        /// 19. A class with free blocks but a zero total counts as fully free, and dropped blocks
        /// are subtracted from allocated.
        /// </summary>
        public void Collect()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                for (int i = 0; i < sizes.Length; i++)
                {
                    while (freeBlocks[i].Count > 0)
                    {
                        int allBlocksCount = allBlocks[i];
                        if ((allBlocksCount == 0 ? 1 : freeBlocks[i].Count / (float)allBlocksCount) >= 0.1f)
                        {
                            MemoryBlock mb = (MemoryBlock)freeBlocks[i].Dequeue();
                            allocated -= mb.size;
                            allBlocks[i]--;
                            if (allBlocks[i] < 0)
                                allBlocks[i] = 0;
                        }
                        else
                            break;
                    }
                }
            }
            needCollect = false;
        }

        /// <summary>
        /// Must run under SyncRoot. The order tried is a free block of the exact class, then a free
        /// block of a larger class, then a free smaller block reshaped to this size, and last a new
        /// block.
        /// </summary>
        private MemoryBlock getBufferInternal(int sizeIndex, uint size)
        {
            if (freeBlocks[sizeIndex].Count > 0)
            {
                MemoryBlock mb = (MemoryBlock)freeBlocks[sizeIndex].Dequeue();
                used += mb.size;
                return mb;
            }
            else
            {
                #region пытаемся найти свободный сегмент HD
                const double minRatio = .2; // 20 процентов
                int allocatedHDsizeIndex = -1;
                int freedHDsizeIndex = -1;
                double bestRatioInFreedHDblocks = minRatio;
                // allocatedHDsizeIndex keeps the smallest larger class that has a free block;
                // freedHDsizeIndex keeps the one whose free-to-total ratio is highest above
                // minRatio.
                for (int i = sizeIndex+1; i < sizes.Length; i++)
                {
                    if (freeBlocks[i].Count > 0)
                    {
                        if (allocatedHDsizeIndex < 0)
                            allocatedHDsizeIndex = i;
                        int allBlocksCount = allBlocks[i];
                        double ratio = allBlocksCount == 0 ? 1 : freeBlocks[i].Count / allBlocksCount;
                        if (ratio > bestRatioInFreedHDblocks)
                        {
                            bestRatioInFreedHDblocks = ratio;
                            freedHDsizeIndex = i;
                        }
                    }
                }
                // A class with many idle blocks gives one up to be reshaped to the requested size.
                // Otherwise the smallest larger free block is handed out unchanged, and its full
                // size goes into used.
                if (freedHDsizeIndex > 0)
                    return realloc((MemoryBlock)freeBlocks[freedHDsizeIndex].Dequeue(), size, sizeIndex);
                else if (allocatedHDsizeIndex > 0)
                {
                    MemoryBlock mb = (MemoryBlock)freeBlocks[allocatedHDsizeIndex].Dequeue();
                    used += mb.size;
                    return mb;
                }
                #endregion

                #region пытаемся ужать большие сегменты
                allocatedHDsizeIndex = -1;
                freedHDsizeIndex = -1;
                bestRatioInFreedHDblocks = minRatio;
                // Considers only smaller classes whose free blocks together exceed the requested
                // size, and picks the highest free ratio above minRatio.
                for (int i = sizeIndex-1; i >= 0; i--)
                {
                    if (freeBlocks[i].Count > 0)
                    {
                        int allBlocksCount = allBlocks[i];
                        double ratio = allBlocksCount == 0 ? 1 : freeBlocks[i].Count / allBlocksCount;
                        if (ratio > bestRatioInFreedHDblocks && freeBlocks[i].Count * sizes[i] > size)
                        {
                            bestRatioInFreedHDblocks = ratio;
                            freedHDsizeIndex = i;
                        }
                    }
                }
                if (freedHDsizeIndex >= 0)
                {
                    MemoryBlock mb1 = (MemoryBlock)freeBlocks[freedHDsizeIndex].Dequeue();
                    mb1 = realloc(mb1, size, sizeIndex);
                    // Besides the reshaped block, div more blocks of the smaller class are dropped
                    // so that the freed bytes roughly cover the new block. For a 256 KB request,
                    // 64 KB blocks give div 3, four blocks in all; for a 384 KB request, 256 KB
                    // blocks give 0, which is raised to 1.
                    uint div = (sizes[sizeIndex] - sizes[freedHDsizeIndex]) / sizes[freedHDsizeIndex];
                    if (div == 0) div = 1;
                    while (div > 0 && freeBlocks[freedHDsizeIndex].Count > 0)
                    {
                        MemoryBlock mb = (MemoryBlock)freeBlocks[freedHDsizeIndex].Dequeue();
                        allocated -= mb.size;
                        allBlocks[freedHDsizeIndex]--;
                        div--;
                    }
                    return mb1;
                }
                #endregion
                
                // A brand new block is counted in allocated, in used and in its class total.
                allocated += size;
                used += size;
                allBlocks[sizeIndex]++;
                return new MemoryBlock(size, sizeIndex);
            }
        }

        /// <summary>
        /// Moves a dequeued free block to another class by giving it a new array of newSize, so its
        /// old contents are lost. The class counts and allocated move across, and used grows
        /// because the block is now handed out.
        /// </summary>
        private MemoryBlock realloc(MemoryBlock memoryBlock, uint newSize, int newSizeIndex)
        {
            allBlocks[memoryBlock.sizeIndex]--;
            allocated -= memoryBlock.size;
            memoryBlock.realloc(newSize, newSizeIndex);
            allBlocks[newSizeIndex]++;
            allocated += newSize;
            used += newSize;
            return memoryBlock;
        }

        /// <summary>
        /// Produces "used / allocated : " followed by free / total for each class in ascending size
        /// order, with the trailing separator trimmed.
        /// </summary>
        public string GetStatistic()
        {
            string ret = SizeConverter.convert(used) + " / " + SizeConverter.convert(allocated) + " : ";
            using (TimedLock.Lock(SyncRoot))
            {
                for (int i = 0; i < sizes.Length; i++)
                    ret += freeBlocks[i].Count + " / " + allBlocks[i] + ", ";
            }
            return ret.TrimEnd(new char[] { ',', ' ' });
        }

        #region IMemoryPool
        /// <summary>
        /// The casts accept only this pool's MemoryBlock; any other IMemoryBlock throws
        /// InvalidCastException.
        /// </summary>
        IMemoryBlock IMemoryPool.Realloc(IMemoryBlock memoryBlock, uint size)
        {
            return Realloc((MemoryBlock)memoryBlock, size);
        }

        IMemoryBlock IMemoryPool.GetBuffer(uint size)
        {
            return GetBuffer(size);
        }

        void IMemoryPool.ReleaseBuffer(IMemoryBlock memoryBlock)
        {
            ReleaseBuffer((MemoryBlock)memoryBlock);
        }
        #endregion

        /// <summary>
        /// A pooled array tagged with its class. size is the class size, so Buffer is usually
        /// longer than the length that was requested.
        /// </summary>
        public class MemoryBlock : IMemoryBlock
        {
            public byte[] buffer;
            internal int sizeIndex;
            internal uint size;
            public byte[] Buffer
            {
                get { return buffer; }
            }

            public MemoryBlock(uint size, int sizeIndex)
            {
                this.size = size;
                this.sizeIndex = sizeIndex;
                this.buffer = new byte[size];
            }

            /// <summary>
            /// Replaces the array outright, so the previous contents are not carried over.
            /// </summary>
            internal void realloc(uint newSize, int newSizeIndex)
            {
                this.size = newSize;
                this.sizeIndex = newSizeIndex;
                this.buffer = new byte[size];
            }

        }
    }
}
