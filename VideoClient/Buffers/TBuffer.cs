/*
 * Carries one received media packet: its payload bytes, its raw packet and image headers and its
 * parsed image header, along with a reference count that decides when the buffer may be reused.
 * Capture and Release change the count under SyncRoot. When the count returns to zero, the payload
 * size is reset, any pooled block is handed back, Released is raised and waitReleased is woken.
 * The payload array comes either from an IMemoryPool, fetched and resized through the DataSize
 * setter, or from a private array that grows with 32 KB of slack. Readed is a separate flag that
 * consumers set and clear.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Codecs;
using Clients;
using vi;
using NLog;

namespace Buffers
{
    public class TBuffer : IDiagnosticObject
    {
        private readonly NamedObject SyncRoot;
        /// <summary>
        /// Slack added whenever a private array grows, and the starting size when no pool is given.
        /// </summary>
        private const int Increment = 32768;
        public byte[] buffer;                                             //буфер для данных
        public byte[] pheader, pimageheader;                              //указатели на структуры заголовков
        /// <summary>
        /// Number of current holders; zero or less means the buffer is free.
        /// </summary>
        private volatile int UseCounter;                      //счетчик ссылок
        private int bufsize;                                              //реальный размер буфера
        private volatile int datasize;                           //размер media-data в буфере        
        public int curpos;                                                //вспомагательная переменная для указания текущей позиции

        public packetParser.SImageHeader ImageHeader = new packetParser.SImageHeader();
        // время создания буфера - для отладки
        public DateTime RecieveTime = DateTime.MinValue;

        private volatile bool readed = true;

        public packetParser.EPacketType PacketType;

        public ICodecSetting CodecSetting;

        public uint IFrameIndex { get { return ImageHeader.detectorMask; } }

        public event Action<TBuffer> Released;

        /// <summary>
        /// Starts signalled; it is set when the count reaches zero and reset after each wait.
        /// </summary>
        private System.Threading.ManualResetEventSlim releaseEvent;

        private string name = null;

        private IMemoryPool memoryPool;
        private IMemoryBlock memoryBlock;

        public bool Readed
        {
            get { return readed; }
        }
        public void setUnreaded(string from)
        {
            readed = false;
        }
        public void setReaded(string from)
        {
            readed = true;
        }

        /// <summary>
        /// Waits up to timeout ms and then resets the event whether or not it was signalled, so
        /// each call waits for the next release. The first call returns at once because the event
        /// starts signalled.
        /// </summary>
        public void waitReleased(int timeout)
        {
            releaseEvent.Wait(timeout);
            releaseEvent.Reset();
        }

        public bool IsFree
        {
            get { return UseCounter <= 0; }
        }

        [System.Diagnostics.Conditional("TRACE_BUFFERS")]
        private void log_Debug(string message)
        {
            log.Debug(message);
        }

        public IMemoryPool MemoryPool
        {
            get { return memoryPool; }
            set { memoryPool = value; }
        }

        /// <summary>
        /// For a pooled buffer bufsize is zero, so no array is made here and the DataSize setter
        /// later supplies one from the pool.
        /// </summary>
        private void Init()
        {
            this.releaseEvent = new ManualResetEventSlim(true);
            UseCounter = 0;
            curpos = 0;
            readed = true;
            if (bufsize > 0)
                buffer = new byte[bufsize];
            pheader = new byte[packetParser.packetConsts.PHEADERSIZE];
            pimageheader = new byte[packetParser.packetConsts.PIMAGEHEADERSIZE];
        }

        public TBuffer(string name) : this(name, null)
        {
        }

        public TBuffer(string name, IMemoryPool memoryPool)
        {
            this.name = name;
            this.SyncRoot = new NamedObject("Buffer(" + name + ").SyncRoot");
            this.memoryPool = memoryPool;
            // A pooled buffer starts without an array; any other buffer gets a 32 KB array.
            this.bufsize = memoryPool == null ? Increment : 0;
            this.datasize = 0;
            Init();
        }

        /// <summary>
        /// Fixed-size buffer without a pool: the array and DataSize both start at size, and the
        /// array is replaced only if DataSize is later set higher.
        /// </summary>
        public TBuffer(int size, string name)
        {
            this.name = name;
            this.SyncRoot = new NamedObject("Buffer(" + name + ").SyncRoot");
            this.bufsize = size;
            this.datasize = size;
            Init();
        }

        public int DataSize
        {
            // With a pool, every set fetches or reallocates a block of at least the new size and
            // replaces buffer with that block's array, so earlier contents may be gone. Without a
            // pool, a size above capacity replaces the array with one 32 KB larger, again without
            // copying: 40000 on a 32768-byte array gives a 72768-byte array.
            set
            {
                datasize = value;
                if (memoryPool != null)
                {
                    using (TimedLock.Lock(SyncRoot))
                    {
                        if (memoryBlock != null)
                            memoryBlock = memoryPool.Realloc(memoryBlock, (uint)datasize);
                        else
                            memoryBlock = memoryPool.GetBuffer((uint)datasize);
                        buffer = memoryBlock.Buffer;
                    }
                }
                else if (datasize > bufsize)
                {
                    using (TimedLock.Lock(SyncRoot))
                    {
                        bufsize = datasize + Increment;
                        buffer = new byte[bufsize];
                    }
                }
            }
            get
            { return datasize; }
        }

        /// <summary>
        /// Each holder calls this once and must pair it with one Release.
        /// </summary>
        public void Capture(string from)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                UseCounter++;
            }
        }
        /// <summary>
        /// Only the call that brings the count to exactly zero frees the pool block, raises
        /// Released (with SyncRoot still held) and signals waiters. Extra calls that push the count
        /// below zero are clamped back to zero and raise nothing.
        /// </summary>
        public void Release(string from)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                UseCounter--;
                if (UseCounter == 0)
                {
                    datasize = 0;
                    if (memoryPool != null && memoryBlock != null)
                    {
                        buffer = null;
                        memoryPool.ReleaseBuffer(memoryBlock);
                        memoryBlock = null;
                    }
                    var evHandler = Released;
                    if (evHandler != null)
                        evHandler(this);
                    releaseEvent.Set();
                }
                else if (UseCounter < 0)
                {
                    UseCounter = 0;
                    datasize = 0;
                }
            }
        }

        /// <summary>
        /// Drops all holders at once and does nothing if the buffer is already free. Like Release
        /// it raises Released, but it does not signal releaseEvent.
        /// </summary>
        public void Free(string from)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                if (UseCounter <= 0)
                    return;
                UseCounter = 0;
                datasize = 0;
                if (memoryPool != null && memoryBlock != null)
                {
                    buffer = null;
                    memoryPool.ReleaseBuffer(memoryBlock);
                    memoryBlock = null;
                }
                var evHandler = Released;
                if (evHandler != null)
                    evHandler(this);
            }
        }

        /// <summary>
        /// DataSize is set first because in pooled mode it may replace this.buffer; only after that
        /// can the destination array be pinned for the payload copy. The headers follow with
        /// Array.Copy, and the result is marked unread.
        /// </summary>
        public unsafe void CopyFrom(TBuffer buffer)
        {
            ImageHeader.CopyFrom(buffer.ImageHeader);
            
            DataSize = buffer.DataSize;
            PacketType = buffer.PacketType;
            RecieveTime = buffer.RecieveTime;

            fixed (byte* pDest = this.buffer, pSrc = buffer.buffer)
                TJpeg.j_copy(pDest, pSrc, DataSize, 1, 0, 0, 1);

            Array.Copy(buffer.pheader, pheader, packetParser.packetConsts.PHEADERSIZE);
            Array.Copy(buffer.pimageheader, pimageheader, packetParser.packetConsts.PIMAGEHEADERSIZE);

            setUnreaded("CopyFrom()");
        }

        public string Name { get { return name; } }

        public override string ToString()
        {
            return "Buffer \"" + name + "\" : UseCounter = " + UseCounter + 
                ", Readed = " + Readed + ", DataSize = " + DataSize +
                ", PacketType = " + PacketType + ", time = " + ImageHeader.time + ", source = " + ImageHeader.source;
        }

        /// <summary>
        /// Hex dump of the payload bytes, for diagnostics.
        /// </summary>
        public string Dump()
        {
            string ret = "Buffer \"" + name + "\" : DataSize = " + DataSize + 
                ", PacketType = " + PacketType + Environment.NewLine;
            for (int i = 0; i < DataSize; i++)
            {
                ret += buffer[i].ToString("X") + " ";
                if (i % 16 == 0)
                    ret += Environment.NewLine;
            }
            return ret;
        }

        #region IDiagnosticObject members

        public string ToDiagnosticString()
        {
            return ToString();
        }

        /// <summary>
        /// Exposes Capture and Release as named diagnostic actions, each of which reports the
        /// counter afterwards.
        /// </summary>
        public System.Collections.Generic.IEnumerable<DiagnosticAction> GetDiagnosticActions()
        {
            return new List<DiagnosticAction>(
            new[]
            {
                new DiagnosticAction("Capture", (sender, args) =>
                {
                    Capture("Diagnostic action");
                    return sender + " Capture() : UseCounter = " + UseCounter;
                }),
                new DiagnosticAction("Release", (sender, args) =>
                {
                    Release("Diagnostic action");
                    return sender + " Release() : UseCounter = " + UseCounter;
                })
            });
        }

        #endregion

        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
    }

}
