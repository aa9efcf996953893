/*
 * Decodes Motion JPEG packets with one native MJPEG decoder per processor slot, chosen by the
 * processorNo that Decode receives. Each picture is written into the client's decoded bitmap as
 * planar YUV 4:2:0. Each slot also keeps its own error counter, so failures and restarts on one
 * slot leave the other slots alone. There is no watchdog timer or shared lock around the native
 * call, and every packet is a single frame stamped with the client's last frame time.
 */
using System;
using System.Threading;
using vi;
using Buffers;
using Connections;
using packetParser;
using Codecs;

namespace Decoders
{
    public class MJPEGDecodeList : TDecodeList
    {
        /// <summary>
        /// Indexed by processorNo; its length equals the processor count given to the constructor.
        /// </summary>
        private Domination.VideoDecoder[] decoders;
        /// <summary>
        /// Per-slot failure counts, checked at the start of each Decode for that slot.
        /// </summary>
        private int[] errorCounters;
        const int NUM_ERRORS_TO_RESET = 16;

        public override string Name
        {
            get { return "FFMPEG decoder"; }
        }

        public MJPEGDecodeList(ILogSystem logSystem, MemoryWatcher memoryWatcher, Domination.CodecDll dll, int numberOfProcessors)
            : base(logSystem, memoryWatcher, numberOfProcessors)
        {
            decoders = new Domination.VideoDecoder[numberOfProcessors];
            errorCounters = new int[numberOfProcessors];
            for (var i = 0; i < numberOfProcessors; i++)
                decoders[i] = new Domination.VideoDecoder(dll, (int)FFMPEG_CodecID.AV_CODEC_ID_MJPEG);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Disposes each slot's decoder after the base; unlike the H.26x list, an exception
            // here is not swallowed.
            for (var i = 0; i < decoders.Length; i++)
                decoders[i].Dispose();
        }

        public override void GrabMotionGraph(IStreamClient client)
        {
        }

        public override bool PacketTypeIsValid(EPacketType packetType)
        {
            return packetType == EPacketType.ptMSJpeg;
        }

        /// <summary>
        /// Returns true when the whole buffer decoded into client.InDecodedBuffer; each false
        /// return releases the client's output buffer once.
        /// </summary>
        protected override bool Decode(DecodeData decodeData, ICodecSetting codecSetting, IStreamClient client, int processorNo, DecodeContext decodeContext, DecodeStatistic decodeStatistic)
        {
            // Past 16 errors on this slot, only this slot's decoder is restarted and only its
            // counter is cleared.
            if (errorCounters[processorNo] > NUM_ERRORS_TO_RESET)
            {
                errorCounters[processorNo] = 0;
                try
                {
                    decoders[processorNo].Restart();
                }
                catch
                { }
            }

            var data = decodeData.Buffer;
            var dataSize = decodeData.DataSize;

            var decoder = decoders[processorNo];
            var dbuf = client.InDecodedBuffer;
            var bmpBuf = dbuf.BmpBuf;

            bool success = false;
            try
            {
                // The whole buffer, from offset 0 to dataSize, is decoded as one frame.
                success = DecodeFrame(decoder, data, dataSize, bmpBuf);
            }
            catch (OutOfMemoryException)
            {
                // Out of memory neither adds to the slot's error counter nor restarts its decoder.
                client.OutBuffer_Release(Name + ".Decode(" + client + ") OutOfMemoryException");
                decodeStatistic.OnDecoderOutOfMemoryException();
                return false;
            }
            catch (Exception e)
            {
                // Other exceptions add to the slot's counter, restart its decoder at once if the
                // list is enabled, and cancel a thread abort so the worker thread keeps running.
                errorCounters[processorNo]++;
                client.OutBuffer_Release(Name + ".Decode(" + client + ") decoder exception");
                decodeStatistic.OnDecoderException();
                if (this.Enabled)
                {
                    try
                    {
                        decoder.Restart();
                    }
                    catch
                    { }
                }
                if (e is ThreadAbortException)
                    Thread.ResetAbort();
                return false; //а надо ли жить...
            }

            if (!success)
            {
                // A failed decode adds to the slot's counter but, unlike an exception, is not
                // reported to the statistic.
                errorCounters[processorNo]++;
                client.OutBuffer_Release(Name + ".Decode(" + client + ") decoder error");
                return false;
            }

            // The packet carries no time offset, so the client's last frame time is used.
            dbuf.TimeStampMs = client.LastFrameTime;
            decodeStatistic.SetFrameResolution(dbuf.BmpBuf.Width, dbuf.BmpBuf.Height);

            return true;
        }

        /// <summary>
        /// Same conversion as the H.26x DecodeFrame: decode from offset 0, reject frames whose
        /// strides are below the widths, then copy Y and the two chroma planes, swapped, into the
        /// bitmap.
        /// </summary>
        unsafe private bool DecodeFrame(Domination.VideoDecoder decoder, byte[] data, int dataSize, TBitmapBuffer bmp_buffer)
        {
            var frame = new Domination.Frame();

            try
            {
                fixed (byte* src = data)
                    decoder.Decode(src, dataSize, frame);
            }
            catch (Exception )
            {                
                return false;
            }

            //Если в Frame указана ширина, которая меньше мнимой, то операции по копированию Y,U,V ниже могут привести к 
            //чтению и записи за пределы буфера. 
            if (frame.strideY < frame.width || frame.strideCRCB < frame.width / 2)
                return false;

            using (var l = ImmediatelyWriteLock.Lock(bmp_buffer.Sync_Root))
            {
                bmp_buffer.SetResolution(frame.width, frame.height, J_COLOR_SPACE.JCS_YUVH2V2);
                fixed (byte* voidFC = bmp_buffer.data)
                {
                    var U = voidFC + frame.width * frame.height;
                    var V = U + frame.width * frame.height / 4;
                    TJpeg.j_copy(voidFC, frame.Y, frame.width, frame.height, frame.width, frame.strideY, 1);
                    TJpeg.j_copy(V, frame.U, frame.width / 2, frame.height / 2, frame.width / 2, frame.strideCRCB, 1);
                    TJpeg.j_copy(U, frame.V, frame.width / 2, frame.height / 2, frame.width / 2, frame.strideCRCB, 1);
                }
            }

            return true;
        }

        private void Reset()
        {
            Array.Clear(errorCounters, 0, errorCounters.Length);
            Array.ForEach(decoders, decoder =>
            {
                try
                {
                    decoder.Restart();
                }
                catch
                { }
            });
        }
    }
}
