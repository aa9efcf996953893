/*
 * Decodes H.264 and H.265 packets with one native decoder per instance and writes each picture
 * into the client's decoded bitmap as planar YUV 4:2:0. An I-frame packet holds a single frame. A
 * delta packet holds a run of frames, each preceded by a 4-byte size and a 1-byte time offset
 * counted in 10 ms steps. Decode checks whether a delta run may be decoded against the last
 * I-frame and stamps each frame's time. It hands every frame but the last to processDecoded itself
 * and returns true for the last. DecodeFrame wraps the native call in a one-second watchdog and a
 * static reader-writer lock, which restarts and disposal take for writing.
 */
using System;
using System.Threading;
using vi;
using Clients;
using Connections;
using Buffers;
using packetParser;
using Codecs;
using Decoders;
using Domination;

namespace Decoders
{
    public class FFMPEG_H265Decoder : FFMPEG_H26XDecoder
    {
        /// <summary>
        /// Builds the base with the HEVC codec id, so the native decoder is created for H.265.
        /// </summary>
        public FFMPEG_H265Decoder(ILogSystem logSystem, MemoryWatcher memoryWatcher, Domination.CodecDll dll) :
            base(FFMPEG_CodecID.AV_CODEC_ID_HEVC, logSystem, memoryWatcher, dll)
        { }

        public override bool PacketTypeIsValid(EPacketType packetType)
        {
            return PacketTypeHelper.IsH265(packetType);
        }
    }

    public class FFMPEG_H264Decoder : FFMPEG_H26XDecoder
    {
        /// <summary>
        /// Builds the base with the H.264 codec id; the packet filter below is the only other
        /// difference from the H.265 subclass.
        /// </summary>
        public FFMPEG_H264Decoder(ILogSystem logSystem, MemoryWatcher memoryWatcher, Domination.CodecDll dll) :
            base(FFMPEG_CodecID.AV_CODEC_ID_H264, logSystem, memoryWatcher, dll)
        { }

        public override bool PacketTypeIsValid(EPacketType packetType)
        {
            return PacketTypeHelper.IsVideoGarnelio(packetType);
        }
    }

    /// <summary>
    /// Holds all decoding logic for both codec subclasses; the subclasses supply only the codec id
    /// and the packet filter.
    /// </summary>
    public abstract class FFMPEG_H26XDecoder : TDecodeList
    {
        /// <summary>
        /// Static, so it is shared by every H.264 and H.265 decoder instance: decodes take it for
        /// reading and can run side by side, while a restart or dispose of any instance takes it
        /// for writing and waits until no instance is decoding.
        /// </summary>
        static readonly NamedReaderWriterLock Restart_SyncRoot = new NamedReaderWriterLock("ffmpeg_Restart_SyncRoot", false);
        Domination.CodecDll dll;
        Domination.VideoDecoder decoder;
        /// <summary>
        /// Set by Clear and reset to false at the start of each Decode call; if it becomes true
        /// while a delta run is being decoded, the remaining frames of that run are dropped.
        /// </summary>
        bool clear;
        /// <summary>
        /// Time base in ms for the frames of a delta packet; set when an I-frame is decoded and,
        /// after any packet that is not a one-delta packet, moved to the last decoded frame's time.
        /// </summary>
        long IFrameTimeStampMs;
        /// <summary>
        /// Time stamp of the last decoded frame from any packet; Clear sets it to 0.
        /// </summary>
        long prevTimeStamp;
        /// <summary>
        /// Difference in ms between the last two frame time stamps; used as the I-frame step when
        /// the statistic has no estimate, and passed as the wait hint while decoded output is
        /// pending.
        /// </summary>
        int calculatedTimegap;
        /// <summary>
        /// Counts decode failures and non-memory exceptions; once above NUM_ERRORS_TO_RESET the
        /// next Decode restarts the decoder. Only decoder_Restart sets it back to 0.
        /// </summary>
        int errorCounter;
        /// <summary>
        /// FrameIndex of the last I-frame taken; delta packets are measured against it, and every
        /// decode failure zeroes it.
        /// </summary>
        uint IFrameIndex;
        /// <summary>
        /// Counts delta frames decoded since the last I-frame; a value of 1 marks the first delta
        /// frame, which gets NeedSync.
        /// </summary>
        uint deltaFramesCounter;
        /// <summary>
        /// Created lazily by DecodeFrame and bound to the thread that made that first call.
        /// </summary>
        Timer watchDogTimer;

        const int NUM_ERRORS_TO_RESET = 16;

        /// <summary>
        /// Largest distance, as computed in Decode, allowed between the last I-frame index and the
        /// delta packet's index minus one; a larger distance makes Decode skip the packet.
        /// </summary>
        public int MaxSkipIFrames { get; set; }

        /// <summary>
        /// Passes 0 to the base and creates a single native decoder for the given codec through
        /// dll.
        /// </summary>
        protected FFMPEG_H26XDecoder(FFMPEG_CodecID codecId, ILogSystem logSystem, MemoryWatcher memoryWatcher, Domination.CodecDll dll) :
            base(logSystem, memoryWatcher, 0)
        {
            this.dll = dll;
            decoder = new Domination.VideoDecoder(dll, (int)codecId);
        }

        /// <summary>
        /// Disposes the base first, then the native decoder under the write lock so that no decode
        /// on any instance is running at that moment; any exception is swallowed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            try
            {
                using (WriteLock.Lock(Restart_SyncRoot))
                    decoder.Dispose();
            }
            catch
            { }
        }

        /// <summary>
        /// Zeroes the counters before restarting, so they are cleared even if the restart throws.
        /// With IFrameIndex at 0, a delta packet with FrameIndex 3 gives (uint)(0 - 2), far above
        /// MaxSkipIFrames, so deltas are skipped until the next I-frame.
        /// </summary>
        void decoder_Restart()
        {
            errorCounter = 0;
            IFrameIndex = 0;
            deltaFramesCounter = 0;

            try
            {
                using (WriteLock.Lock(Restart_SyncRoot))
                    decoder.Restart();
            }
            catch
            { }
        }

        /// <summary>
        /// Called by Decode after too many errors: restarts the native decoder, then clears the
        /// decode state, which also sets the clear flag.
        /// </summary>
        void Reset()
        {
            decoder_Restart();
            this.Clear();
        }

        /// <summary>
        /// Besides the base state, drops the I-frame index, delta count and previous time stamp, so
        /// the next live I-frame is stamped from 0 plus the gap.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.clear = true;
            this.prevTimeStamp = 0;
            this.IFrameIndex = 0;
            this.deltaFramesCounter = 0;
        }

        /// <summary>
        /// Both the H.264 and H.265 subclasses report this same name, which also prefixes every
        /// release message in Decode.
        /// </summary>
        public override string Name
        {
            get { return "FFMPEG_H264Decoder"; }
        }

        public override void GrabMotionGraph(IStreamClient client)
        {
        }

        public override bool Syncronize
        {
            get
            {
                return true; //always true
            }
            set
            {
                //do nothing
            }
        }

        /// <summary>
        /// Returns true when the last frame of the packet has been decoded into
        /// client.InDecodedBuffer; each false return first releases the client's output buffer,
        /// twice if the extra capture is held. For a delta packet of three frames, the first two
        /// are handed out inside this call and the third is left in the buffer on return.
        /// </summary>
        protected override bool Decode(DecodeData decodeData, Codecs.ICodecSetting codecSetting, IStreamClient client, int processorNo, DecodeContext decodeContext, DecodeStatistic decodeStatistic)
        {
            // Checked before anything else, so the restart happens on the call after the 17th
            // counted error.
            if (errorCounter > NUM_ERRORS_TO_RESET)
                this.Reset();

            var packetType = decodeData.PacketType;
            var data = decodeData.Buffer;
            var dataSize = decodeData.DataSize;
            var bufferAdditionalCaptured = false;

            // An empty packet is released and rejected without touching any decode state.
            if (dataSize == 0)
            {
                client.OutBuffer_Release(Name + ".Decode(" + client + ") DataSize == 0");
                return false;
            }

            // For an I-frame the whole buffer is one frame starting at offset 0; the delta branch
            // below overrides these values.
            int dataOffset = 0;
            int remainder = dataSize;
            int frameSize = dataSize;

            long periodTimeStamp;
            // Holds the 4 bytes after the current frame while they are zeroed for the decoder;
            // they are put back before the next frame header is read.
            byte[] memoryBytes = new byte[4];

            // A result of 0 means the statistic has no estimate yet; then the packet's offset byte
            // or calculatedTimegap is used instead.
            var calcTimegap = decodeStatistic.GetCalculatedTimegap(PacketTypeHelper.IsSubstream(packetType));
            var hasCalcTimegap = (calcTimegap != 0);
            clear = false;

            if (PacketTypeHelper.IsDelta(packetType))
            {
                deltaFramesCounter++;
                // Unsigned distance between the last I-frame index and this packet's index minus
                // one. After I-frame 5, delta packet 6 gives 0 and is decoded; packet 7 gives
                // (uint)(-1), far above MaxSkipIFrames, and is skipped; packet 5 gives 1 and is
                // decoded only while MaxSkipIFrames is at least 1 and no I-frame is required.
                var dist = (uint)(IFrameIndex - (decodeData.FrameIndex - 1));
                var skipDeltaFrame = dist > MaxSkipIFrames;
                if (!skipDeltaFrame && decodeContext.IFrameRequired && dist > 0)
                    skipDeltaFrame = true;

                if (skipDeltaFrame)
                {
                    client.OutBuffer_Release(Name + ".Decode(" + client + ") !wasIFrame");
                    return false;
                }

                // Delta layout: 4-byte frame size in machine byte order, one offset byte, then the
                // frame body, so the first body starts at offset 5.
                dataOffset = 5;
                frameSize = BitConverter.ToInt32(data, 0);
                // The offset byte counts 10 ms steps from the I-frame time, so a value of 4 means
                // 40 ms.
                var addValue10 = (int)data[4] * 10;
                if (addValue10 < 0)
                    addValue10 = 100;
                // With IFrameTimeStampMs at 5000 and no estimate, offset byte 4 gives 5040; with
                // an estimate of 33 ms the result is 5033 whatever the byte holds.
                periodTimeStamp = IFrameTimeStampMs + (hasCalcTimegap ? calcTimegap : addValue10);
            }
            else
            {
                deltaFramesCounter = 0;

                // An I-frame starts a new reference: it resets the delta count, records its index
                // and satisfies any pending I-frame request.
                IFrameIndex = decodeData.FrameIndex;
                decodeContext.IFrameRequired = false;
                if (client is IPlayer)
                {
                    // Players take the client's own frame time for the I-frame.
                    IFrameTimeStampMs = client.LastFrameTime;
                }
                else
                {
                    // Live streams advance from the previous frame by the estimated gap, or by the
                    // last measured gap when there is no estimate.
                    IFrameTimeStampMs = prevTimeStamp + (hasCalcTimegap ? calcTimegap : calculatedTimegap);

                    // Keeps stamps at least 10 ms apart: a previous stamp of 1000 and a gap of 4
                    // gives 1004, which is raised to 1010; a negative gap is raised the same way.
                    if (IFrameTimeStampMs - prevTimeStamp < 10 /*soft limit*/)
                        IFrameTimeStampMs = prevTimeStamp + 10;
                }

                periodTimeStamp = IFrameTimeStampMs;
            }

            int iframes = 1;

            for (; ; )
            {
                if (!Enabled)
                {
                    client.OutBuffer_Release(Name + ".Decode(" + client + ") !Enabled");
                    return false;
                }
                // A size that is negative or runs past the buffer, as read from a corrupt header,
                // rejects the rest of the packet.
                if (frameSize < 0 || dataOffset + frameSize > dataSize)
                {
                    client.OutBuffer_Release(Name + ".Decode(" + client + ") frameSize = " + frameSize);
                    return false;
                }

                // When another header follows, its first 4 bytes are saved and zeroed, so the
                // decoder sees zero padding after the frame instead of the next size field.
                if (dataOffset + frameSize + 4 <= dataSize) //header, body, padding - но буфер уже содержит все (содержит, именно), так что дублировать не имеет смысла
                {
                    Array.Copy(data, dataOffset + frameSize, memoryBytes, 0, 4);
                    Array.Clear(data, dataOffset + frameSize, 4);
                }

                var dbuf = client.InDecodedBuffer;
                var success = false;
                try
                {
                    success = DecodeFrame(data, dataOffset, frameSize, dbuf.BmpBuf);
                }
                catch (OutOfMemoryException)
                {
                    // Out of memory is reported to the memory watcher and the statistic, but it
                    // does not add to errorCounter.
                    memoryWatcher.OnOutOfMemoryException();
                    client.OutBuffer_Release(Name + ".Decode(" + client + ") OutOfMemoryException");
                    if (bufferAdditionalCaptured)
                        client.OutBuffer_Release(Name + ".Decode(" + client + ") decoder OutOfMemoryException, bufferAdditionalCaptured");
                    this.IFrameIndex = 0;
                    this.deltaFramesCounter = 0;
                    decodeStatistic.OnDecoderOutOfMemoryException();
                    return false;
                    //никак не рестартим NoWorkingDecoder, так как неизвестно,переживет ли он рестарт, полагаем что нет
                }
                catch (Exception e)
                {
                    // Any other exception counts as an error and restarts the decoder while this
                    // list is enabled; this includes the ThreadAbortException raised by the
                    // DecodeFrame watchdog.
                    errorCounter++;
                    client.OutBuffer_Release(Name + ".Decode(" + client + ") decoder exception");
                    if (bufferAdditionalCaptured)
                        client.OutBuffer_Release(Name + ".Decode(" + client + ") decoder exception, bufferAdditionalCaptured");
                    this.IFrameIndex = 0;
                    this.deltaFramesCounter = 0;
                    decodeStatistic.OnDecoderException();
                    if (this.Enabled)
                        decoder_Restart();
                    // Cancels the abort so that this decoding thread keeps running after a
                    // watchdog timeout.
                    if (e is ThreadAbortException)
                        Thread.ResetAbort();
                    return false; //а надо ли жить...
                }
                // A false result, such as a failed native decode or bad strides, counts as an
                // error but leaves the decoder running.
                if (!success)
                {
                    errorCounter++;
                    client.OutBuffer_Release(Name + ".Decode(" + client + ") decoder error");
                    if (bufferAdditionalCaptured)
                        client.OutBuffer_Release(Name + ".Decode(" + client + ") decoder error, bufferAdditionalCaptured");
                    this.IFrameIndex = 0;
                    this.deltaFramesCounter = 0;
                    decodeStatistic.OnDecoderError();
                    return false;
                }

                decodeStatistic.SetFrameResolution(dbuf.BmpBuf.Width, dbuf.BmpBuf.Height, PacketTypeHelper.IsSubstream(packetType));

                // Each frame uses its size plus 5 header bytes. For an I-frame this gives dataSize
                // - (dataSize + 5) = -5, so the loop ends after one frame. For delta sizes 10 and
                // 15 in a 35-byte packet, 35 - 15 = 20 remains after the first frame and 0 after
                // the second.
                remainder -= (frameSize + 5);

                if (PacketTypeHelper.IsDelta(packetType))
                {
                    // A Clear during this call ends the run after the current frame.
                    if (clear)
                        remainder = 0;

                    // Every frame that still has frames after it takes a capture on the client's
                    // output buffer. The first such frame also takes the extra capture tracked by
                    // bufferAdditionalCaptured, which the error paths release and the last frame
                    // gives back.
                    if (remainder > 0)
                    {
                        client.OutBuffer_Capture("FFMPEG_H264Decoder remaindProcessed = " + remainder);
                        if (!bufferAdditionalCaptured)
                        {
                            bufferAdditionalCaptured = true;
                            client.OutBuffer_Capture("FFMPEG_H264Decoder bufferAdditionalCaptured");
                        }
                    }
                    else if (bufferAdditionalCaptured)
                        client.OutBuffer_Release("FFMPEG_H264Decoder bufferAdditionalCaptured");
                }

                // The gap is measured from the previous frame of any packet; the absolute value is
                // published, so a backwards step still gives a positive gap.
                calculatedTimegap = (int)(periodTimeStamp - prevTimeStamp);
                prevTimeStamp = periodTimeStamp;
                decodeContext.CalculatedTimegap = Math.Abs(calculatedTimegap);
                dbuf.TimeStampMs = periodTimeStamp;
                // A decoder stamp of 0 is written when the statistic asks for accelerated output.
                dbuf.DecoderTimeStamp = decodeStatistic.NeedAccelerateOutput ? 0 : (int)periodTimeStamp;
                dbuf.CalculatedTimegap = Math.Abs(calculatedTimegap);

                // Only the first delta frame after an I-frame is marked for sync, since
                // deltaFramesCounter is 1 only then.
                dbuf.NeedSync = PacketTypeHelper.IsDelta(packetType) && deltaFramesCounter == 1;

                if (remainder <= 0)
                {
                    // After the last frame, later delta packets are timed from this frame, except
                    // after one-delta packets, which keep the earlier base.
                    if (!PacketTypeHelper.IsOneDelta(packetType))
                        IFrameTimeStampMs = periodTimeStamp;
                    return true;
                }
                else
                {
                    // Frames before the last are handed out from here: the buffer is marked
                    // unread, and this call blocks until processDecoded accepts it, passing the
                    // last gap to the wait between tries.
                    dbuf.setUnreaded("FFMpeg  #" + processorNo + " capture", this);

                    while (!processDecoded(decodeContext, decodeStatistic, (IStreamClient)client, (IStreamClient)client, processorNo))
                    {
                        waitNewClientAddedOrDecodedReaded(processorNo, calculatedTimegap);
                    }

                    // Restores the zeroed bytes of the next header, then steps past the frame and
                    // reads the next size and offset byte.
                    Array.Copy(memoryBytes, 0, data, dataOffset + frameSize, 4);
                    dataOffset += frameSize;
                    frameSize = BitConverter.ToInt32(data, dataOffset); dataOffset += 4;
                    var addValue10 = (int)data[dataOffset]; dataOffset++;
                    addValue10 *= 10;
                    if (addValue10 < 0)
                        addValue10 = 100;
                    
                    calcTimegap = decodeStatistic.GetCalculatedTimegap(PacketTypeHelper.IsSubstream(packetType));
                    hasCalcTimegap = (calcTimegap != 0);
                    // With an estimate each frame steps from the previous one by it; without one
                    // the offset byte is counted from the I-frame base, e.g. base 5000 and byte 7
                    // gives 5070.
                    if (hasCalcTimegap)
                        periodTimeStamp += calcTimegap;
                    else
                        periodTimeStamp = IFrameTimeStampMs + addValue10;

                    deltaFramesCounter++;
                }

                iframes++;
            }
        }

        /// <summary>
        /// Decodes one frame through the native decoder and copies the result into bmp_buffer;
        /// returns false if the native call throws or the frame's strides are smaller than its
        /// widths.
        /// </summary>
        unsafe bool DecodeFrame(byte[] data, int dataOffset, int dataSize, TBitmapBuffer bmp_buffer)
        {
            // On expiry the watched thread is set to lowest priority and aborted; the timer is
            // created disarmed (-1, -1).
            if (watchDogTimer == null)
                watchDogTimer = new Timer(state =>
                    {
                        var thread = (Thread)state;
                        thread.Priority = ThreadPriority.Lowest;
                        thread.Abort();
                    }, Thread.CurrentThread, -1, -1);
            
            // Arms a one-shot 1000 ms deadline for the native call, and the finally disarms it on
            // every exit. When it fires, the ThreadAbortException is caught below but raised again
            // at the end of that catch block, so it reaches the handler in Decode, which resets
            // it.
            watchDogTimer.Change(1000, -1);

            var frame = new Domination.Frame();
              
            try
            {
                // Decodes under the shared read lock, with the source bytes pinned at dataOffset
                // so the native side reads the frame in place.
                using (ReadLock.Lock(Restart_SyncRoot))
                fixed (byte* src = &data[dataOffset])
                    decoder.Decode(src, dataSize, frame);
            }
            catch (Exception)
            {                
                return false;
            }
            finally
            {
                watchDogTimer.Change(-1, -1);
            }

            //Если в Frame указана ширина, которая меньше мнимой, то операции по копированию Y,U,V ниже могут привести к 
            //чтению и записи за пределы буфера. 
            if (frame.strideY < frame.width || frame.strideCRCB < frame.width / 2)
                return false;

            // The resize and the plane copies happen while Sync_Root is held, so other holders of
            // that lock see them as one step.
            using (var l = ImmediatelyWriteLock.Lock(bmp_buffer.Sync_Root))
            {
                bmp_buffer.SetResolution(frame.width, frame.height, J_COLOR_SPACE.JCS_YUVH2V2);
                fixed (byte* voidFC = bmp_buffer.data)
                {
                    // Planes are packed back to back: Y takes width*height bytes and each chroma
                    // plane a quarter of that. For 640x480 the second plane starts at 307200 and
                    // the third at 384000; the decoder's V plane goes into the second slot and its
                    // U plane into the third.
                    var U = voidFC + frame.width * frame.height;
                    var V = U + frame.width * frame.height / 4;
                    TJpeg.j_copy(voidFC, frame.Y, frame.width, frame.height, frame.width, frame.strideY, 1);
                    TJpeg.j_copy(V, frame.U, frame.width / 2, frame.height / 2, frame.width / 2, frame.strideCRCB, 1);
                    TJpeg.j_copy(U, frame.V, frame.width / 2, frame.height / 2, frame.width / 2, frame.strideCRCB, 1);
                }
            }

            return true;
        }

        /// <summary>
        /// Counts the frames in a delta packet by walking the size headers in the same layout as
        /// Decode. Returns 0 for a null buffer, and stops when the remainder is used up or the next
        /// offset leaves the buffer.
        /// </summary>
        static public int detectNumDeltaFrames(byte[] buffer, int bufferSize)
        {
            if (buffer == null)
                return 0;

            var frameOffset = 5;
            var frameSize = System.BitConverter.ToInt32(buffer, 0);
            int remainder = bufferSize;
            int cnt = 1;
            while (true)
            {
                // With bufferSize 35 and sizes 10 and 15: offset 15 and remainder 20, so the
                // second size is read, the offset becomes 20 and the count 2; next the offset is
                // 35 and the remainder 0, so it returns 2.
                frameOffset += frameSize;
                remainder -= frameSize + 5;
                if (remainder <= 0 || frameOffset > bufferSize || frameOffset < 0)
                    return cnt;
                frameSize = System.BitConverter.ToInt32(buffer, frameOffset);
                frameOffset += 5;
                cnt++;
            }
        }
    }
}
