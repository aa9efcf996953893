/*
 * Holds, per camera, the latest decoded I-frame and a queue of requests for a picture near a given
 * timestamp. Put decodes a frame with one of three private FFmpeg decoders, stores it as the
 * camera's current record and offers it to waiting requests. Frames decoded by the decoders
 * manager are offered to waiting requests too but are never stored. UpdateImageAsync tries the
 * stored record first and queues the request only if that record doesn't mark it processed. A
 * timer every 10 seconds drops stale records and finished or stale requests; the two maps have
 * separate locks, and each request list has its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Buffers;
using Decoders;
using Domination.Net;
using packetParser;
using vi;
using vi.Decoders;

namespace DominationAnalytics.PluginLogic
{
    class ImageCache : IDisposable
    {
        private readonly IDecodersManager decodersManager;

        private readonly Timer gcTimer;


        #region CamBitmapWoth timestamp

        private readonly object cacheSyncRoot = new object();

        /// <summary>
        /// One record per camera: each Put replaces the previous frame, so only the newest I-frame
        /// is kept.
        /// </summary>
        private readonly Dictionary<CamDescriptor, CacheRecord> cache
             = new Dictionary<CamDescriptor, CacheRecord>();


        /// <summary>
        /// Cache key. Equality and hash use the host and the camera index, so two descriptors built
        /// separately for the same camera find the same entry.
        /// </summary>
        private class CamDescriptor
        {
            public Host Host { get; }
            public int Index { get; }
            public CamDescriptor(Host host, int index)
            {
                Host = host;
                Index = index;
            }

            protected bool Equals(CamDescriptor other)
            {
                return Equals(Host, other.Host) && Index == other.Index;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((CamDescriptor)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return ((Host != null ? Host.GetHashCode() : 0) * 397) ^ Index;
                }
            }
        }


        private class CacheRecord
        {
            public System.Drawing.Bitmap Bitmap { get; }
            public DateTime Timestamp { get; }

            /// <summary>
            /// Wall-clock time at which the record was made, not the frame timestamp. Expiry is
            /// measured from it.
            /// </summary>
            private DateTime timeForGarbageCollector;

            public bool IsExpired(DateTime systemNow)
            {
                // With MaxDistance of 10 seconds, a record expires more than 10 seconds after
                // creation. It is removed at the next timer tick, so it can live up to about 20
                // seconds unless a newer Put replaces it.
                return systemNow > timeForGarbageCollector.Add(UpdateImageOperation.MaxDistance);
            }

            public CacheRecord(System.Drawing.Bitmap bitmap, DateTime timestamp, DateTime systemNow)
            {
                Bitmap = bitmap;
                Timestamp = timestamp;
                timeForGarbageCollector = systemNow;
            }
        }

        #endregion



        #region Awaintings operations


        private readonly object awaintingOperationsSyncRoot = new object();

        private readonly Dictionary<CamDescriptor, List<UpdateImageOperation>> awaintingOperations
             = new Dictionary<CamDescriptor, List<UpdateImageOperation>>();

        /// <summary>
        /// A request to deliver a frame within 5 seconds either side of requestedTime. The callback
        /// may fire more than once: each in-range frame newer than the last one delivered is passed
        /// on, until a delivered frame is at or after requestedTime.
        /// </summary>
        private class UpdateImageOperation
        {
            private static readonly TimeSpan MinSpan = TimeSpan.FromSeconds(-5);
            private static readonly TimeSpan MaxSpan = TimeSpan.FromSeconds(5);

            /// <summary>
            /// 5 - (-5) = 10 seconds. The same span is the timer period and the lifetime of both
            /// records and requests.
            /// </summary>
            internal static readonly TimeSpan MaxDistance = MaxSpan.Subtract(MinSpan);

            private readonly DateTime requestedTime;

            private DateTime timeForGarbageCollector;

            private readonly Action<System.Drawing.Bitmap> updateImageAction;

            public bool IsProcessed => lastUpdateTime >= requestedTime;

            public bool IsExpired(DateTime now)
            {
                return now > timeForGarbageCollector.Add(MaxDistance);
            }

            private DateTime lastUpdateTime = DateTime.MinValue;

            public UpdateImageOperation(DateTime requestedTime, Action<System.Drawing.Bitmap> updateImageAction, DateTime systemNow)
            {
                this.requestedTime = requestedTime;
                this.updateImageAction = updateImageAction;
                timeForGarbageCollector = systemNow;
            }

            /// <summary>
            /// Example: requested 12:00:00. A frame at 11:59:57 (span -3 s) is delivered, but
            /// lastUpdateTime stays below requestedTime, so the request keeps waiting. A later
            /// frame at 12:00:02 (span +2 s) is delivered and marks it processed. A frame at
            /// 12:00:06 (span +6 s) would be out of range.
            /// </summary>
            public void TryOutput(DateTime bitmapTime, System.Lazy<System.Drawing.Bitmap> bitmap)
            {
                if (bitmap == null || IsProcessed)
                    return;

                var spanTime = bitmapTime.Subtract(requestedTime);
                if (spanTime < MinSpan || spanTime > MaxSpan)
                    return;

                if (bitmapTime <= lastUpdateTime)
                    return;

                // The lazy bitmap is forced only after the cheaper checks pass, so conversion
                // happens only for a frame that will be used. A null result, as Convert returns on
                // failure, is skipped without updating lastUpdateTime.
                if (bitmap.Value == null)
                    return;

                lastUpdateTime = bitmapTime;
                updateImageAction(bitmap.Value);
            }
        }

        #endregion


        /// <summary>
        /// Each decoder is created on first use, and Dispose releases only those that were created.
        /// </summary>
        private readonly System.Lazy<FFMPEGSyncDecoder> jpegDecoder = new System.Lazy<FFMPEGSyncDecoder>(() => new FFMPEGSyncDecoder(FFMPEG_CodecID.Mjpeg));
        private readonly System.Lazy<FFMPEGSyncDecoder> h264Decoder = new System.Lazy<FFMPEGSyncDecoder>(() => new FFMPEGSyncDecoder(FFMPEG_CodecID.H264));
        private readonly System.Lazy<FFMPEGSyncDecoder> h265Decoder = new System.Lazy<FFMPEGSyncDecoder>(() => new FFMPEGSyncDecoder(FFMPEG_CodecID.H265));

        public ImageCache(IDecodersManager decodersManager)
        {
            this.decodersManager = decodersManager;
            decodersManager.ImageDecoded += DecodersManagerOnImageDecoded;

            gcTimer = new Timer(state => CollectGarbage(), null, UpdateImageOperation.MaxDistance, UpdateImageOperation.MaxDistance);
        }

        public void Dispose()
        {
            gcTimer.Dispose();
            decodersManager.ImageDecoded -= DecodersManagerOnImageDecoded;

            if (jpegDecoder.IsValueCreated)
                jpegDecoder.Value.Dispose();

            if (h264Decoder.IsValueCreated)
                h264Decoder.Value.Dispose();

            if (h265Decoder.IsValueCreated)
                h265Decoder.Value.Dispose();
        }

        /// <summary>
        /// Decoding runs before any lock is taken. A buffer whose packet type has no decoder leaves
        /// the cache unchanged.
        /// </summary>
        public void Put(Host host, int camIndex, DateTime timeStamp, TBuffer buffer)
        {
            var bitmap = Decode(buffer);
            if (bitmap == null)
                return;

            var key = new CamDescriptor(host, camIndex);
            var record = new CacheRecord(bitmap, timeStamp, DateTime.Now);
            lock (cacheSyncRoot)
                cache[key] = record;

            // Waiting requests receive the same Bitmap object that is stored; here the Lazy only
            // wraps a value that already exists.
            CheckAwaintingOperations(key, record.Timestamp, new System.Lazy<System.Drawing.Bitmap>(() => record.Bitmap));
        }


        private System.Drawing.Bitmap Decode(TBuffer buffer)
        {
            // H265 is checked first, then the IsVideoGarnelio types go to the H264 decoder and
            // mjpg to the JPEG one. Any other type yields null.
            FFMPEGSyncDecoder SelectDecoder(EPacketType packetType)
            {
                if (PacketTypeHelper.IsH265(packetType))
                    return h265Decoder.Value;

                if (PacketTypeHelper.IsVideoGarnelio(packetType))
                    return h264Decoder.Value;

                if (packetType == EPacketType.mjpg)
                    return jpegDecoder.Value;

                return null;
            }

            return SelectDecoder(buffer.PacketType)?.Decode(buffer);
        }


        /// <summary>
        /// The callback can run synchronously inside this call when the stored frame is close
        /// enough. Otherwise it runs later, on whichever thread calls Put or raises ImageDecoded.
        /// </summary>
        public void UpdateImageAsync(Host host, int camIndex, DateTime timeStamp, Action<System.Drawing.Bitmap> updateImage)
        {
            var key = new CamDescriptor(host, camIndex);
            var operation = new UpdateImageOperation(timeStamp, updateImage, DateTime.Now);

            CacheRecord record;
            lock (cacheSyncRoot)
                cache.TryGetValue(key, out record);

            // A stored frame before requestedTime but within 5 seconds is delivered now. The
            // request is still queued in case a frame at or after that time arrives.
            if (record != null)
            {
                operation.TryOutput(record.Timestamp, new Lazy<System.Drawing.Bitmap>(() => record.Bitmap));
                if (operation.IsProcessed)
                    return;
            }

            // The list is created under the map lock. An existing list is also locked by itself,
            // because CheckAwaintingOperations iterates it without holding the map lock.
            lock (awaintingOperationsSyncRoot)
            {
                List<UpdateImageOperation> list;
                if (awaintingOperations.TryGetValue(key, out list))
                {
                    lock (list)
                        list.Add(operation);
                    return;
                }

                list = new List<UpdateImageOperation> { operation };
                awaintingOperations.Add(key, list);
            }
        }

        private void CheckAwaintingOperations(CamDescriptor key, DateTime bitmapTime, Lazy<System.Drawing.Bitmap> bitmap)
        {
            List<UpdateImageOperation> operations;
            // Only the lookup is done under the map lock. The list is then processed under its own
            // lock, so callbacks run while holding only that lock.
            lock (awaintingOperationsSyncRoot)
            {
                if (!awaintingOperations.TryGetValue(key, out operations))
                    return;

                if (operations.Count == 0)
                    return;
            }


            var toRemove = new List<UpdateImageOperation>();
            lock (operations)
            {
                foreach (var updateImageOperation in operations)
                {
                    updateImageOperation.TryOutput(bitmapTime, bitmap);
                    if (updateImageOperation.IsProcessed)
                        toRemove.Add(updateImageOperation);
                }

                foreach (var remove in toRemove)
                {
                    operations.Remove(remove);
                }
            }
        }

        private void CollectGarbage()
        {
            var now = DateTime.Now;
            lock (cacheSyncRoot)
                CheckExpiredRecordsThreadUnsafe(now);

            CheckExpiredOperations(now);
        }

        private void CheckExpiredOperations(DateTime now)
        {
            // Lock order is map then list, the same as in UpdateImageAsync. A key whose list
            // becomes empty is removed, so cameras with no pending requests leave the map.
            lock (awaintingOperationsSyncRoot)
            {
                var keysToRemove = new List<CamDescriptor>();
                foreach (var records in awaintingOperations)
                {
                    var list = records.Value;
                    var toRemove = new List<UpdateImageOperation>();
                    lock (list)
                    {
                        foreach (var record in list)
                        {
                            if (record.IsProcessed || record.IsExpired(now))
                                toRemove.Add(record);
                        }

                        foreach (var remove in toRemove)
                        {
                            list.Remove(remove);
                        }

                        if (list.Count == 0)
                            keysToRemove.Add(records.Key);
                    }
                }

                foreach (var key in keysToRemove)
                {
                    awaintingOperations.Remove(key);
                }
            }
        }

        private void CheckExpiredRecordsThreadUnsafe(DateTime now)
        {
            var toRemove = new List<CamDescriptor>();
            // lock outside
            foreach (var record in cache)
            {
                if (record.Value.IsExpired(now))
                    toRemove.Add(record.Key);
            }
            foreach (var remove in toRemove)
            {
                cache.Remove(remove);
            }
        }

        /// <summary>
        /// Frames decoded by the shared decoders manager feed waiting requests but are not stored
        /// in the cache. The key takes the camera index from the source field of the header copy.
        /// The timestamp is header time plus TimeOffset, the same computation the connection
        /// wrapper uses.
        /// </summary>
        private void DecodersManagerOnImageDecoded(IDecoder decoder, Connections.IStreamClient client, Buffers.TDecodedBuffer decodedBuffer)
        {
            var key = new CamDescriptor(client.Host, client.OutBuffer_ImageHeaderCopy.source);
            var timeStamp = global::Utils.TimeConverter.timeIndex2time((uint)((long)client.OutBuffer.ImageHeader.time + client.TimeOffset));
            // Conversion is deferred inside the Lazy, so a frame no request is waiting for is
            // never turned into a Bitmap.
            CheckAwaintingOperations(key, timeStamp, new System.Lazy<System.Drawing.Bitmap>(() => Convert(decodedBuffer.BmpBuf)));
        }

        /// <summary>
        /// Copies the decoded buffer into a new 32-bit ARGB bitmap through grabImageData, then
        /// scales it down if it is wider than 600 pixels. Any exception yields null, which
        /// TryOutput treats as no image.
        /// </summary>
        private System.Drawing.Bitmap Convert(TBitmapBuffer bmpBuffer)
        {
            try
            {
                var result = new System.Drawing.Bitmap(bmpBuffer.Width, bmpBuffer.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                var data = result.LockBits(new System.Drawing.Rectangle(0, 0, result.Width, result.Height),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly, result.PixelFormat);

                var format32Data = new DirectDrawUtils.LockedData(data.Scan0, data.Stride, data.Width, data.Height);
                try
                {
                    unsafe
                    {
                        // The source array is pinned so its address stays valid while
                        // grabImageData reads it with the buffer's own pitch.
                        fixed (byte* data24 = bmpBuffer.data)
                        {
                            Cells.TVideoCell.grabImageData(
                                new DirectDrawUtils.LockedData(new IntPtr(data24), bmpBuffer.Pitch, bmpBuffer.Width, bmpBuffer.Height),
                                bmpBuffer.ColorSpace, format32Data, false, false);
                        }
                    }
                }
                finally
                {
                    // UnlockBits runs even if the copy throws; the exception then reaches the
                    // outer catch.
                    result.UnlockBits(data);
                }

                const int limit = 600;
                if (result.Width > limit)
                {
                    using (result)
                    {
                        // The height keeps the aspect ratio and is truncated. For 1920x1080 the
                        // ratio is 1.777..., so 600 / 1.777... = 337.5 and the result is 600x337.
                        // The full-size bitmap is disposed after the scaled copy is made.
                        var ratio = (double)result.Width / result.Height;
                        var w = limit;
                        var calculatedHeight = (int)(limit / ratio);

                        return new System.Drawing.Bitmap(result, w, calculatedHeight);
                    }
                }

                return result;
            }
            catch (Exception)
            {
                // ignore
            }

            return null;
        }

    }
}
