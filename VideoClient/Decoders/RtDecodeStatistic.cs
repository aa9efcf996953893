/*
 * Collects per-stream decode counters and the inter-frame time-gap estimates used by the decoders.
 * Counters that several threads bump are changed with Interlocked. Change is raised on packet
 * drops, decoder errors and each resolution report. Two H264TimegapCalculator instances, main
 * stream at index 0 and substream at 1, are created on first use by CalcTimegap or the
 * CalculatedState setter; until then GetCalculatedTimegap reports 0. CheckTxLimit keeps a
 * disconnect counter within a time window.
 */
using System;
using System.Linq;
using Buffers;
using Codecs;
using packetParser;

namespace Decoders
{
    public abstract class DecodeStatistic
    {
        /// <summary>
        /// Byte total added by AddFramesSum; FramesAmount reads and zeroes it together.
        /// </summary>
        private int framesSum;
        private int decoderErrors;
        private int dropframes;
        private int droppedLatecomed;

        public int IFrameMaxSize { get; set; }
        public int DeltaFrameMaxSize { get; set; }
        
        //returned value: for perfomance analysis
        public int FramesAmount
        {
            // Exchange returns the sum and sets it to 0 in one step: after AddFramesSum(1000)
            // twice this returns 2000, and the next read returns 0.
            get { return System.Threading.Interlocked.Exchange(ref framesSum, 0); }
        }

        public int DecoderErrors
        {
            get
            {
                // All three decoder failure kinds add to this one counter.
                return decoderErrors;
            }
        }

        public int PacketsDropped
        {
            get
            {
                return dropframes;
            }
        }

        public int LatecomedFramesDropped
        {
            get
            {
                return droppedLatecomed;
            }
        }

        public bool NeedAccelerateOutput { get; set; }

        /// <summary>
        /// Counts a dropped packet and raises Change.
        /// </summary>
        public void OnDropFrame()
        {
            System.Threading.Interlocked.Increment(ref dropframes);
            OnChange();
        }

        public void OnDecoderOutOfMemoryException()
        {
            System.Threading.Interlocked.Increment(ref decoderErrors);
            OnChange();
        }

        public void OnDecoderException()
        {
            System.Threading.Interlocked.Increment(ref decoderErrors);
            OnChange();
        }

        public void OnDecoderError()
        {
            System.Threading.Interlocked.Increment(ref decoderErrors);
            OnChange();
        }

        public void CheckIFrameMaxSize(int value)
        {
            // Keeps a running maximum; values not above the current one are ignored.
            if (value > IFrameMaxSize)
                IFrameMaxSize = value;
        }

        public void CheckDeltaFrameMaxSize(int value)
        {
            if (value > DeltaFrameMaxSize)
                DeltaFrameMaxSize = value;
        }

        public void AddFramesSum(int dataSize)
        {
            System.Threading.Interlocked.Add(ref framesSum, dataSize);
        }

        /// <summary>
        /// Unlike the other counters, this one does not raise Change.
        /// </summary>
        public void OnDropLatecomedFrame()
        {
            System.Threading.Interlocked.Increment(ref droppedLatecomed);
        }
        
        //сколько кадров декодировано с момента последнего сброса в 0
        public int FramesDecoded { get; private set; }

        public int FrameWidth { get; private set; }
        public int FrameHeigth { get; private set; }

        /// <summary>
        /// Дополнительный поток?
        /// </summary>
        public bool Substream { get; private set; }
        
        public byte FramesCaptured { get; private set; }

        public event Action<DecodeStatistic> Change;

        private void OnChange()
        {
            Change?.Invoke(this);
        }

        public void SetFrameResolution(int width, int height, bool substream = false)
        {
            // Counts every decoded frame, stores its size and raises Change.
            FramesDecoded++;
            FrameWidth = width;
            FrameHeigth = height;
            OnChange();
        }

        public void SetFramesCaptured(byte captured, bool substream)
        {
            FramesCaptured = captured;
            Substream = substream;
        }

        public void FramesDecoded_Reset()
        {
            FramesDecoded = 0;
        }

        /// <summary>
        /// Calculated time gap between I and P frames
        /// </summary>
        /// <returns>Calculated time gap between I and P frames, in ms</returns>
        public int GetCalculatedTimegap(bool subStream)
        {
            // Reading does not create the calculators; before any H.264 or H.265 buffer has been
            // seen the result is 0, which the H.26x decoder treats as no estimate.
            if (!timegapCalculator.IsValueCreated)
                return 0;
            return timegapCalculator.Value[subStream ? 1 : 0].CalculatedTimegap;
        }

        /// <summary>
        /// Created on the first access of Value in the default thread-safe Lazy mode, so concurrent
        /// first calls build a single array.
        /// </summary>
        protected Lazy<H264TimegapCalculator[]> timegapCalculator;
        /// <summary>
        /// Milliseconds added up by CheckTxLimit since its last reset.
        /// </summary>
        private int txLimitTimeCounter;

        public void CalcTimegap(TBuffer buffer, DateTime buffer_timestamp)
        {
            // Вычислять gap только для H.264 и H.265
            if (PacketTypeHelper.IsVideoGarnelio(buffer.PacketType) || PacketTypeHelper.IsH265(buffer.PacketType))
            {
                // Only H.264 (the Garnelio packet check) and H.265 packets reach the calculators;
                // other codecs leave them uncreated.
                var stream = PacketTypeHelper.IsSubstream(buffer.PacketType) ? 1 : 0;
                timegapCalculator.Value[stream].CalcTimegap(buffer, buffer_timestamp);
            }
        }

        protected DecodeStatistic()
        {
            // Only sets up the factory; no calculator exists until first use.
            timegapCalculator = new Lazy<H264TimegapCalculator[]>(() => new[] { new H264TimegapCalculator(), new H264TimegapCalculator() });
        }

        public H264TimegapCalculator.CalculatedValues[] CalculatedState
        {
            get
            {
                // Null while nothing has been calculated yet.
                if (!timegapCalculator.IsValueCreated)
                    return null;
                return timegapCalculator.Value.Select(c => c.CalculatedState).ToArray();
            }
            set
            {
                // A null value is ignored; otherwise the calculators are created if needed and at
                // most two states are copied, with extra entries dropped.
                if (value == null)
                    return;
                for (var i = 0; i < value.Length && i < timegapCalculator.Value.Length; i++)
                    timegapCalculator.Value[i].CalculatedState = value[i];
            }
        }

        public void ResetTimegapStatistic()
        {
            // Does not create calculators when none exist yet.
            if (timegapCalculator.IsValueCreated)
            {
                timegapCalculator.Value[0].Reset();
                timegapCalculator.Value[1].Reset();
            }
        }

        /// <summary>
        /// One shared real-time instance for callers that have no statistic of their own; its
        /// counters are shared by all of them.
        /// </summary>
        public static readonly DecodeStatistic Empty = new DecodeStatisticRT();

        /// <summary>
        /// Set from outside; CheckTxLimit compares it against 4 and clears it.
        /// </summary>
        public int ManyDeltaConnectionDisconnectCounter { get; set; }

        /// <summary>
        /// Adds ms to a time window and returns true once the counter reaches 4. Both counters
        /// reset on a true result or when the window passes 8000 ms: with calls of 1000 ms and a
        /// counter below 4, the ninth call resets them and returns false.
        /// </summary>
        public bool CheckTxLimit(int ms)
        {
            txLimitTimeCounter += ms;
            var result = ManyDeltaConnectionDisconnectCounter >= 4;
            if (result || txLimitTimeCounter > 8000)
            {
                txLimitTimeCounter = 0;
                ManyDeltaConnectionDisconnectCounter = 0;
            }
            return result;
        }

        public EPacketType CodecType { get; set; }

    }

    /// <summary>
    /// Adds nothing to the base; its constructor is public, while the base constructor is
    /// protected.
    /// </summary>
    public class DecodeStatisticRT : DecodeStatistic
    {
        public DecodeStatisticRT()
        { }
    }

    public class DecodeStatisticPlayer : DecodeStatistic
    {
        public DecodeStatisticPlayer()
        { }

    }
}
