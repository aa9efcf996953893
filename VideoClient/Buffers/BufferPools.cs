/*
 * Provides three parts of the video receive path. BuffersPool recycles TBuffer objects for clients
 * that swap a filled receive buffer for an empty one, and it can pause frame intake.
 * H264TimegapCalculator estimates the milliseconds between frames from a sliding window of packet
 * timestamps, so it must be fed packets in arrival order. MemoryPool counts the bytes one consumer
 * has drawn from a shared CommonMemoryPool and raises Overflow when that count passes its quota.
 * BuffersPool allocates new buffers from the shared pool and reports OutOfMemoryException to the
 * MemoryWatcher.
 */
using NLog;

namespace Buffers
{
	using System;
	using System.Diagnostics;
	using System.Threading;

    using System.Collections.Concurrent;

    using commonUtils;
    using packetParser;
	using Connections;
	using Codecs;
	using Clients;
	using vi;






	public class BuffersPool : IBuffersManager
	{
        protected static readonly Logger log4 = LogManager.GetCurrentClassLogger ( );

        private MemoryWatcher memoryWatcher;
        private string name;

        /// <summary>
        /// Pause flag: while set, processRecivedData returns false and CheckOutputReaded leaves
        /// ReadyForRead false, so the client stops taking new frames.
        /// </summary>
        private bool тормоз;
				IPlayer player;


		public IPlayer Player 
		{ 
			set { player = value; }
		}


		/// <summary>
		/// Counts buffers handed to clients and not yet released, not buffers created; it is
		/// changed with Interlocked because giving out and releasing buffers can run on different
		/// threads.
		/// </summary>
		int buffersCounter;


		public int ЧислоБуферов
	    {
	        get { return buffersCounter; }
	    }

        private readonly ConcurrentQueue<TBuffer> buffersQueue
            = new ConcurrentQueue<TBuffer>();

        private readonly NamedObject буферы_SyncRoot = new NamedObject ( "буферы_SyncRoot" );

        
        private CommonMemoryPool memoryPool;


		public BuffersPool(string name, CommonMemoryPool memoryPool, MemoryWatcher memoryWatcher)
		{
			this.name = name;
			this.memoryPool = memoryPool;
            this.memoryWatcher = memoryWatcher;
		}

		/// <summary>
		/// A buffer may be processed until its consumer marks it read.
		/// </summary>
		public bool CanProcessOutputData(TBuffer outBuffer)
        {
		    return !outBuffer.Readed;
        }

		public void ProcessRecivedData(TClient client)
		{
            var videoClient = client as TVideoClient;
            if(null != videoClient) videoClient.OnReceive();

            // The swap result decides whether the client keeps reading, so a failed allocation or
            // the pause flag stops further receiving.
            client.ReadyForRead = processRecivedData(client);
		}

	    /// <summary>
	    /// Turns reading back on after a swap left it off, unless intake is paused.
	    /// </summary>
	    public bool CheckOutputReaded(TClient client)
	    {
            // если буфер освободился, пытаемся получить данные
	        if (!client.ReadyForRead && !тормоз) client.ReadyForRead = true;
            // решение о необходимости ожидания освобождения буфера принимается
            // в основной цикле потока клиента, в данной реализации всегда возвращаем false
            // дабы не осуществлять дополнительную конвертацию
            return false;
	    }

        /// <summary>
        /// Takes a recycled buffer from the queue, or allocates a new one named after the client
        /// and the current counter. If allocation throws OutOfMemoryException, the watcher is told
        /// and false is returned without touching the client's buffers.
        /// </summary>
        private bool processRecivedData(TClient client)
        {
            TBuffer outBuffer;
            if (!buffersQueue.TryDequeue(out outBuffer))
            {
                try
                {
                    outBuffer = new TBuffer(client + " buffer # " + buffersCounter, memoryPool);
                }
                catch (OutOfMemoryException)
                {
                    memoryWatcher.OnOutOfMemoryException();
                    return false;
                }
            }

            Interlocked.Increment(ref buffersCounter);

		    // The filled receive buffer is marked unread before the swap, so CanProcessOutputData
		    // reports it as ready for the consumer.
		    client.ReceiveBuffer.setUnreaded("BuffersPool.SwapBuffers()");
            // Hands the client the empty buffer together with the buffer that was just filled.
            client.SetBuffers(outBuffer, client.ReceiveBuffer);

            return !тормоз;
        }

		public void Release(TBuffer buffer)
		{
				// The buffer's contents are released first; the object itself is then queued and
				// reused by the next processRecivedData call.
				buffer.Release("BuffersPool.Release()");

            // decrement buffers counter before putting buffer back in queue
            Interlocked.Decrement(ref buffersCounter);

            buffersQueue.Enqueue(buffer);
		}

	    public void Collect()
	    {
            // Only flags the shared pool; the collection itself happens wherever CommonMemoryPool
            // checks NeedCollect.
            memoryPool.NeedCollect = true;
	    }

		public void притормозитьПолучениеКадров()
		{
            тормоз = true;
		}

        public void возобновитьПолучениеКадров()
        {
            тормоз = false;
        }

		
		/// <summary>
		/// Compiled in only when NVRLOG is defined; otherwise calls to it are removed.
		/// </summary>
		[Conditional ( "NVRLOG" )]
		private void log(string msg)
		{
            msg = name + " BuffersPool: " + msg;
			log4.Debug(msg);
		}
	    
	}

    /// <summary>
    /// Estimates the frame interval of an H.264 stream as the time between two I-frames divided by
    /// the number of frames between them, within a window of at most 5 seconds.
    /// </summary>
    public class H264TimegapCalculator
    {
        public class CalculatedValues
        {
            public int  prevCalculatedTimegap;
            public bool calcIsSignificant;

            public CalculatedValues(int prevCalculatedTimegap, bool calcIsSignificant)
            {
                this.prevCalculatedTimegap = prevCalculatedTimegap;
                this.calcIsSignificant     = calcIsSignificant ;
            }
        } 

        /// <summary>
        /// Snapshot and restore of the last significant estimate; a null value is ignored. A
        /// restored value is reported only at the next window reset, and only while the stream is
        /// full.
        /// </summary>
        public CalculatedValues CalculatedState
        {
            get
            {
                return new CalculatedValues(prevCalculatedTimegap, calcIsSignificant);
            }
            set
            {
                if(null != value)
                {
                    prevCalculatedTimegap = value.prevCalculatedTimegap;
                    calcIsSignificant     = value.calcIsSignificant    ;
                }
            }
        }

        private int  prevCalculatedTimegap;
        private int  framesCount          ;
        private bool wasSubstream         ;
        private bool firstFrameSkipped    ;
        private bool calcIsSignificant    ;
        private bool wasDequeuedIFrame    ;

        // It is necessary to detect time jump or unable to detect it in case 
        // of time reversal and error under same codecSetting.TimeStamp,
        // which also may have small PTS timegap.
        private DateTime              prevBuffer_timestamp;
        private readonly Deque<PacketDescription> times = new Deque<PacketDescription> ();
        private bool                  fullStream          ;
        private bool                  wasIFrame           ;

        public int CalculatedTimegap { get; private set; }

        private static readonly TimeSpan StatisticIntervalLength = TimeSpan.FromSeconds(5);

        public void CalcTimegap(
            TBuffer  buffer          ,
            DateTime buffer_timestamp)
        {

            // The window is rebuilt when it holds 1000 entries or when the stream switches between
            // full and I-frame-only or between main stream and substream. The last significant gap
            // is kept only for a full stream; otherwise 0 is reported.
            bool timesFull     = times.Count >= 1000;
            bool speedOrType_Changed = detectSpeedOrTypeChanged(buffer);
            if ( timesFull || speedOrType_Changed )
            {
                times.Clear();
                framesCount = 0;
                wasDequeuedIFrame = false;
                CalculatedTimegap   = fullStream && calcIsSignificant ? prevCalculatedTimegap : 0;
                // After construction or Reset, the first packet of a new window is dropped; later
                // rebuilds start the window with the current packet.
                if ( true == firstFrameSkipped )
                {
                    times_Add(
                        buffer          ,
                        buffer_timestamp);
                }
                else
                {
                    firstFrameSkipped = true;
                }
                return;
            }

            // при суб-потоке найденный интервал некорректен
            if(    false == fullStream )
            {
                return;
            }

            // time reversal
            if(prevBuffer_timestamp != DateTime.MinValue && buffer_timestamp < prevBuffer_timestamp)
            {
                Reset     ()    /* because of discontinuity error here */;
                return;
            }


            DateTime iFrameTS = buffer_timestamp;
            // Drops entries from the front until the front is an I-frame no older than 5 seconds.
            // Its timestamp becomes the start of the span. If the window empties, the span starts
            // at the current packet.
            while ( true )
            {
                if(times.Count < 1) { break; }
                var params_ = times.PeekFront();
                bool isIFrame = PacketTypeHelper.IsIFrame(params_.PacketType);
                if(isIFrame && buffer_timestamp.Subtract(params_.TimeStamp) <= StatisticIntervalLength
                    ) 
                {
                    iFrameTS = params_.TimeStamp;
                    break;
                }
                times.PopFront();

                framesCount -= params_.NumFrames;

                // Set once an I-frame leaves the window, meaning the window has slid past at least
                // one full I-frame interval.
                wasDequeuedIFrame |= isIFrame;

            }

            times_Add(
                buffer          ,
                buffer_timestamp);

            // AV-one delta packets are merged into the previous entry by times_Add, so they do not
            // move the reference timestamp used for reversal detection.
            if(  buffer.PacketType != EPacketType.ptAVOneDeltaPacket &&
                 buffer.PacketType != EPacketType.ptAVOneSubDeltaPacket)
            {
                prevBuffer_timestamp = buffer_timestamp;
            }

            // Computed only when the current packet is an I-frame. Example: front I-frame at 0 ms,
            // current I-frame at 2000 ms, framesCount 51 (both I-frames plus 49 deltas) gives 2000
            // / 50 = 40 ms.
            if(times.Count > 3 && wasDequeuedIFrame && 
                PacketTypeHelper.IsIFrame(buffer.PacketType) && 
                framesCount>1)
            {
                TimeSpan span         = (buffer_timestamp - iFrameTS);
                int      timegap      = (int)(span.TotalMilliseconds / (framesCount - 1));
                // A new gap more than twice the previous non-zero one, such as 90 ms after 40 ms,
                // is treated as a time jump and discards all state.
                if(detectTimeJump(timegap))
                {
                    Reset();
                    return;
                }

                CalculatedTimegap = timegap;

                bool isSubstream = PacketTypeHelper.IsSubstream(buffer.PacketType);

                prevCalculatedTimegap = CalculatedTimegap;
                calcIsSignificant = true;
            }

        }


        /// <summary>
        /// fullStream is false only when this packet and the previous one are both I-frames.
        /// Returns true when either fullStream or the substream flag differs from the previous
        /// packet.
        /// </summary>
        private bool detectSpeedOrTypeChanged(TBuffer buffer)
        {
            bool wasSubstream_ = wasSubstream;
            bool fullStream_ = fullStream;

            bool isIFrame = PacketTypeHelper.IsIFrame(buffer.PacketType);
            fullStream    = !isIFrame || !wasIFrame;
            wasIFrame     = isIFrame;

            wasSubstream  = PacketTypeHelper.IsSubstream(buffer.PacketType);

            return fullStream != fullStream_ || wasSubstream != wasSubstream_;
        }

        private bool detectTimeJump(
            int timegap)
        {
            return CalculatedTimegap != 0 && timegap > CalculatedTimegap * 2;
        }

        /// <summary>
        /// Keeps framesCount equal to the sum of NumFrames over the window. AV-one delta packets
        /// add one frame to the last entry when that entry is a delta; other delta packets count
        /// the frames detected in their payload; all others count as 1.
        /// </summary>
        private void times_Add(
            TBuffer  buffer          ,
            DateTime buffer_timestamp)
        {

            bool isAVDelta = EPacketType.ptAVOneDeltaPacket == buffer.PacketType ||
                             EPacketType.ptAVOneSubDeltaPacket == buffer.PacketType;

            if(isAVDelta && times.Count > 0)
            {
                PacketDescription params_ = times.PeekBack();

                if( PacketTypeHelper.IsDelta( params_.PacketType ) )
                {
                    ++(params_.NumFrames);
                    ++framesCount;
                    return;
                }
            }

            int numFrames = PacketTypeHelper.IsDelta(buffer.PacketType) && !isAVDelta ?
                Decoders.FFMPEG_H26XDecoder.detectNumDeltaFrames(buffer.buffer, buffer.DataSize) :
                1;

            times.PushBack(new PacketDescription() { 
                PacketType = buffer.PacketType,
                NumFrames  = numFrames,
                TimeStamp  = buffer_timestamp
            });
            framesCount += numFrames;

        }

        [Conditional("VIDEOCHAIN")]
        private void log_videoChain(string msg)
        {
        }

        private class PacketDescription
        {
            public EPacketType PacketType;
            public int         NumFrames ;
            public DateTime    TimeStamp ;
        }

        /// <summary>
        /// Returns to the state after construction, including firstFrameSkipped, so the next packet
        /// is dropped again.
        /// </summary>
        public void Reset()
        {
            times.Clear();
            framesCount             = 0;
            wasDequeuedIFrame       = false;


            CalculatedTimegap       = 0;
            prevBuffer_timestamp    = DateTime.MinValue;
            fullStream              = false;
            wasIFrame               = false;

            firstFrameSkipped       = false;

            wasSubstream            = false;
            calcIsSignificant       = false;
        }
    }


    /// <summary>
    /// Tracks how many bytes one consumer has drawn from a shared CommonMemoryPool against a quota.
    /// </summary>
    public class MemoryPool : IMemoryPool
    {
        public bool Overflow
        {
            get { return overflow; }
        }

        /// <summary>
        /// A quota of 0 makes Overflow true after any allocation of non-zero size.
        /// </summary>
        public const uint DefaultQuote = 0;

        private bool    overflow;

        private readonly string name;
        private ulong   quote;
        private ulong   usage50percents;
        private ulong   usage75percents;

        private readonly NamedObject SyncRoot;
        private ulong used;

        private CommonMemoryPool commonMemoryPool;

        public MemoryPool ( string name , ulong quote , CommonMemoryPool commonMemoryPool )
        {
            this.commonMemoryPool = commonMemoryPool;

            this.name = name;
            this.SyncRoot = new NamedObject ( name + ".MemoryPool_SyncRoot" );

            this.quote = (quote > 0 ) ? quote : 0;

            // Half and three quarters of the quota, e.g. 500 and 750 for a quota of 1000.
            this.usage50percents = quote / 2;
            this.usage75percents = usage50percents + usage50percents / 2;
        }

        public ulong Used
        {
            get { return this.used; }
        }

        public ulong Quote
        {
            get { return this.quote; }
            set
            {
                this.quote = ( value > 0 ) ? value : 0;
                // Overflow is recomputed against the new quota.
                overflow = used > quote;
            }
        }

        /// <summary>
        /// Zeroes the byte count and asks the shared pool to collect; the blocks themselves are not
        /// released here.
        /// </summary>
        public void Dispose()
        {
            this.used = 0;
            this.commonMemoryPool.NeedCollect = true;
        }

        #region IMemoryPool Members


        public IMemoryBlock GetBuffer( uint size )
        {
            CommonMemoryPool.MemoryBlock buf = this.commonMemoryPool.GetBuffer( size );
            this.used += buf.size;
            // Overflow is raised as soon as used exceeds the quota.
            overflow = used > quote;
            return buf;
        }

        public void ReleaseBuffer( IMemoryBlock memoryBlock )
        {
            CommonMemoryPool.MemoryBlock mb = (CommonMemoryPool.MemoryBlock)memoryBlock;
            this.commonMemoryPool.ReleaseBuffer( mb );
            this.used -= mb.size;

            // Overflow clears only when used falls strictly below the quota; used equal to the
            // quota keeps the previous state.
            if (used < quote) 
            {
                overflow = false;
            }
        }


        public IMemoryBlock Realloc( IMemoryBlock memoryBlock, uint size )
        {
            CommonMemoryPool.MemoryBlock mem = (CommonMemoryPool.MemoryBlock)memoryBlock;
            uint _prev_size = mem.size;
            uint _new_size = 0;

            try
            {
                CommonMemoryPool.MemoryBlock buf = this.commonMemoryPool.Realloc( mem, size );
                _new_size = buf.size;
                return buf;
            }
            finally
            {
                // The difference is computed in unsigned arithmetic, so shrinking wraps around and
                // still lands on the right total. Example: 100 to 60 adds 2^64 - 40, which leaves
                // used 40 lower.
                this.used += (ulong)_new_size - (ulong)_prev_size;
            }

        }

        #endregion

        public string GetStatistic()
        {
            // Returns the used byte count in readable form, or an empty string if the converter
            // returns null.
            return global::Utils.SizeConverter.convert ( used ) ?? "";
        }


    }
}
