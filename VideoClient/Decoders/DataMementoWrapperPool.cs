/*
 * Keeps a bounded pool of reusable memento wrappers. Get hands out a queued wrapper first and
 * otherwise creates a new one through the factory until max have been created; past that it
 * returns null. Release re-queues a wrapper unless it is already queued. Clear forgets queued
 * wrappers and resets the creation count, so later names restart at "wrapper 1". OneBufferWrapper
 * is a sync memento that uses one decoded buffer for both in and out and returns itself through
 * BackToPool.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Buffers;
using Connections;
using Decoders;
using vi;

namespace Decoders
{
    public class OneBufferWrapper : SyncClientDataMemento, IStreamClient
    {
        private DataMementoWrapperPool<OneBufferWrapper> parentPool;
        public string Name { get; private set; }

        public OneBufferWrapper(DataMementoWrapperPool<OneBufferWrapper> parentPool, string name)
        {
            this.parentPool = parentPool;
            Name = name;
        }

        public void BackToPool() { parentPool.Release(this);}
        public override string ToString() { return Name + " client = " + client; }

        /// <summary>
        /// The wrapper gets its buffer whether or not the client shares buffers, and in and out
        /// point to the same object. decodedBuffers_SyncRoot stays null, so DecodedBuffers_SyncRoot
        /// resolves to the client's lock.
        /// </summary>
        protected override void createDecodedBuffers()
        {
            if (inDecodedBuffer == null)
                inDecodedBuffer = outDecodedBuffer = new TDecodedBuffer(this, 1);
        }

        /// <summary>
        /// Calls made through IStreamClient get the single buffer back without a swap. Calls made
        /// through the class type reach the base method, which forwards the swap to the wrapped
        /// client because the sync root is null.
        /// </summary>
        Buffers.TDecodedBuffer IStreamClient.SwapDecodedBuffers() { return outDecodedBuffer; }
    }

    public class DataMementoWrapperPool<DataMementoT> where DataMementoT : ClientDataMemento
    {
        private readonly NamedObject SyncRoot = new NamedObject("DataMementoWrapperPool.SyncRoot");
        private Queue<DataMementoT> queue = new Queue<DataMementoT>();
        private int max;
        private int current;
        private Func<DataMementoWrapperPool<DataMementoT>, string, DataMementoT> new_DataMementoT;

        public DataMementoWrapperPool(int max, Func<DataMementoWrapperPool<DataMementoT>, string, DataMementoT> new_DataMementoT)
        {
            this.max = max;
            this.new_DataMementoT = new_DataMementoT;
        }

        /// <summary>
        /// Names follow the incremented counter. With max=2, the first two calls on an empty queue
        /// return "wrapper 1" and "wrapper 2", and a third returns null until something is
        /// released.
        /// </summary>
        public DataMementoT Get()
        {
            using(TimedLock.Lock(SyncRoot))
            {
                if (queue.Count > 0)
                    return queue.Dequeue();
                if (current < max)
                {
                    ++current;
                    return new_DataMementoT(this, "wrapper " + current);
                }
            }
            return null;
        }

        public void Release(DataMementoT wrapper)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                // The duplicate check compares references and scans the whole queue, so releasing
                // the same wrapper twice queues it once.
                foreach (DataMementoT item in queue)
                    if (item == wrapper)
                        return;
                queue.Enqueue(wrapper);
            }
        }

        public void Clear()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                queue.Clear();
                current = 0;
            }
        }
    }

    public class SyncClientDataMementoWrapperPool : DataMementoWrapperPool<SyncClientDataMemento>
    {
        /// <summary>
        /// No practical limit is set, and the factory ignores both the pool and the name, so these
        /// mementos hold no link back to their pool.
        /// </summary>
        public SyncClientDataMementoWrapperPool()
            : base(int.MaxValue, (_this, name) => new SyncClientDataMemento())
        { }
    }
}
