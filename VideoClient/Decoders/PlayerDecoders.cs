/*
 * Holds the decoders of one player. Per-camera decoders live in the CamerasDecoders slots, which
 * are shared with the owner. Single decoders cover zoomed delta playback (MP4 and Dahua) and
 * key-frame playback (Hik, Dahua, DahuaNew). Each single decoder has its own lock, and its getter
 * builds it on first use. The Clear methods reset state in place, while ClearZoomDecoder and
 * OnDisconnected destroy decoders through the factory. ZoomedCam records which source the zoom
 * decoders serve, and the Cleared flags let a key-frame reset be skipped until the getter has
 * handed that decoder out again.
 */
namespace Decoders
{
    using Domination;

    using NLog;

    using packetParser;

    using vi;

    public class PlayerDecoders
    {
        private DecodersFactory decodersFactory;
        private CamerasDecoders camerasDecoders;

        private IDecoder _MP4ZoomPlayerDecoder;
        private IDecoder _DahuaZoomPlayerDecoder;

        private NamedObject MP4ZoomPlayerDecoder_SyncRoot = new NamedObject("MP4ZoomPlayerDecoder_SyncRoot");
        private NamedObject DahuaZoomPlayerDecoder_SyncRoot = new NamedObject("DahuaZoomPlayerDecoder_SyncRoot");

        #region constructor etc

        public PlayerDecoders(DecodersFactory decodersFactory,
            CamerasDecoders camerasDecoders)
        {
            this.decodersFactory = decodersFactory;
            this.camerasDecoders = camerasDecoders;
        }

        /// <summary>
        /// PRO video never uses a slot during playback and gets null. Garnelio, H265 and Dahua go
        /// to the shared slot for the index.
        /// </summary>
        public IDecoder this[int index, EPacketType packetType]
        {
            get
            {
                if (PacketTypeHelper.IsVideoPRO(packetType))
                {
                    return null;
                }
                else if (PacketTypeHelper.IsVideoGarnelio(packetType) || PacketTypeHelper.IsH265(packetType))
                {
                    return camerasDecoders[index, packetType];
                }
                else if (PacketTypeHelper.IsVideoDahua(packetType))
                {
                    return camerasDecoders[index, packetType];

                }
                return null;
            }
        }

        /// <summary>
        /// Resets the slots and key-frame decoders in place, but the zoom decoders are destroyed,
        /// and only when ZoomedCam is set.
        /// </summary>
        public void Clear()
        {
            camerasDecoders.Clear();
            ClearIFrameDecoderDahua();
            ClearIFrameDecoderDahuaNew();
            ClearIFrameDecoderHik();
            ClearZoomDecoder();
        }

        public void Clear(int index)
        {
            camerasDecoders.Clear(index);
        }

        public void OnDisconnected(int index)
        {
            camerasDecoders.OnDisconnected(index);
        }

        #endregion constructor etc

        #region MP4ZoomPlayerDecoder

        public IDecoder MP4ZoomPlayerDecoder
        {
            get
            {
                using (TimedLock tm = TimedLock.Lock(this.MP4ZoomPlayerDecoder_SyncRoot))
                {
                    if (this._MP4ZoomPlayerDecoder == null)
                    {
                        this._MP4ZoomPlayerDecoder = decodersFactory.createMP4ZoomVideoDecoder();
                    }

                    return this._MP4ZoomPlayerDecoder;
                }
            }
        }

        /// <summary>
        /// The packet type matters only when the decoder is first built; later calls return that
        /// same decoder whatever type they pass.
        /// </summary>
        public IDecoder getDahuaZoomPlayerDecoder(EPacketType packetType)
        {
            using (TimedLock tm = TimedLock.Lock(this.DahuaZoomPlayerDecoder_SyncRoot))
            {
                if (this._DahuaZoomPlayerDecoder == null)
                {
                    this._DahuaZoomPlayerDecoder = decodersFactory.createDahuaAdaptiveVideoDecoder(packetType);
                }

                return this._DahuaZoomPlayerDecoder;
            }
        }
        #endregion MP4ZoomPlayerDecoder

        #region IFrameDecoderHik
        private IDecoder _IFrameDecoderHik;
        private NamedObject IFrameDecoderHik_SyncRoot = new NamedObject("IFrameDecoderHik_SyncRoot");
        /// <summary>
        /// True until the getter hands the decoder out, and set back to true by
        /// ClearIFrameDecoderHik.
        /// </summary>
        private bool IFrameDecoderHikCleared = true;
        public IDecoder IFrameDecoderHik
        {
            get
            {
                using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderHik_SyncRoot))
                {
                    if (this._IFrameDecoderHik == null)
                    {
                        this._IFrameDecoderHik = decodersFactory.createPlayerMP4IFrameDecoder();
                    }
                    this.IFrameDecoderHikCleared = false; //было очищение декодера - документация на чистку даем
                return this._IFrameDecoderHik;
                }
            }
        }

        public void ClearIFrameDecoderHik()
        {
            // Resets only if the getter ran since the last reset, so repeated clears of an idle
            // decoder cost nothing.
            if (!IFrameDecoderHikCleared)
            {
                IFrameDecoderHikCleared = true;
                using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderHik_SyncRoot))
                {
                    this._IFrameDecoderHik?.Clear();
                }
            }
        }
        #endregion IFrameDecoderHik

        #region IFrameDecoderDahua
        private IDecoder _IFrameDecoderDahua;
        private NamedObject IFrameDecoderDahua_SyncRoot = new NamedObject("IFrameDecoderDahua_SyncRoot");
        private bool IFrameDecoderDahuaCleared = true;
        public void ClearIFrameDecoderDahua()
        {
            if (!IFrameDecoderDahuaCleared)
            {
                IFrameDecoderDahuaCleared = true;
                using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderDahua_SyncRoot))
                {
                    this._IFrameDecoderDahua?.Clear();
                }
            }
        }

        public IDecoder IFrameDecoderDahua
        {
            get
            {
                using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderDahua_SyncRoot))
                {
                    if (this._IFrameDecoderDahua == null)
                    {
                        // Built by the same factory method as IFrameDecoderDahuaNew, but kept as a
                        // separate instance with its own lock and flag.
                        this._IFrameDecoderDahua = this.decodersFactory.createPlayerDahuaIFrameDecoder();
                    }
                    this.IFrameDecoderDahuaCleared = false; //было очищение декодера - документация на чистку даем
                    return this._IFrameDecoderDahua;
                }
            }
        }
        #endregion IFrameDecoderDahua

        #region IFrameDecoderDahuaNew
        private IDecoder _IFrameDecoderDahuaNew;
        private NamedObject IFrameDecoderDahuaNew_SyncRoot = new NamedObject("IFrameDecoderDahuaNew_SyncRoot");
        private bool IFrameDecoderDahuaNewCleared = true;
        public void ClearIFrameDecoderDahuaNew()
        {
            if (!IFrameDecoderDahuaNewCleared)
            {
                IFrameDecoderDahuaNewCleared = true;
                using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderDahuaNew_SyncRoot))
                {
                    this._IFrameDecoderDahuaNew?.Clear();
                }
            }
        }

        public IDecoder IFrameDecoderDahuaNew
        {
            get
            {
                using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderDahuaNew_SyncRoot))
                {
                    if (this._IFrameDecoderDahuaNew == null)
                    {
                        this._IFrameDecoderDahuaNew = this.decodersFactory.createPlayerDahuaIFrameDecoder();
                    }
                    this.IFrameDecoderDahuaNewCleared = false; //было очищение декодера - документация на чистку даем
                    return this._IFrameDecoderDahuaNew;
                }
            }
        }
        #endregion IFrameDecoderDahuaNew

        /// <summary>
        /// -1 means no source is zoomed. DecodersManager sets it when a delta-mode key frame
        /// arrives for a new source.
        /// </summary>
        public int ZoomedCam = -1;

        /// <summary>
        /// ZoomedCam also serves as the guard here. Resetting it to -1 means the next delta-mode
        /// packet must again be a key frame before a zoom decoder is handed out.
        /// </summary>
        public void ClearZoomDecoder()
        {
            if (ZoomedCam < 0)
            {
                return;
            }
            ZoomedCam = -1;
            using (TimedLock tm = TimedLock.Lock(this.MP4ZoomPlayerDecoder_SyncRoot))
            {
                if (this._MP4ZoomPlayerDecoder != null)
                {
                    decodersFactory.destroyDecoder(this._MP4ZoomPlayerDecoder);
                    this._MP4ZoomPlayerDecoder = null;
                }
            }

            using (TimedLock tm = TimedLock.Lock(this.DahuaZoomPlayerDecoder_SyncRoot))
            {
                if (this._DahuaZoomPlayerDecoder != null)
                {
                    decodersFactory.destroyDecoder(this._DahuaZoomPlayerDecoder);
                    this._DahuaZoomPlayerDecoder = null;
                }
            }
        }
        #region OnDisconnected
        /// <summary>
        /// The slots are destroyed both before and after the single decoders; the second pass finds
        /// them empty and does nothing.
        /// </summary>
        public void OnDisconnected()
        {
            camerasDecoders.destroyDecoders();

            using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderHik_SyncRoot))
            {
                if (this._IFrameDecoderHik != null)
                {
                    decodersFactory.destroyDecoder(this._IFrameDecoderHik);
                    this._IFrameDecoderHik = null;
                }
            }

            using (TimedLock tm = TimedLock.Lock(this.IFrameDecoderDahua_SyncRoot))
            {
                if (this._IFrameDecoderDahua != null)
                {
                    decodersFactory.destroyDecoder(this._IFrameDecoderDahua);
                    this._IFrameDecoderDahua = null;
                }
            }

            using (TimedLock tm = TimedLock.Lock(this.MP4ZoomPlayerDecoder_SyncRoot))
            {
                if (this._MP4ZoomPlayerDecoder != null)
                {
                    decodersFactory.destroyDecoder(this._MP4ZoomPlayerDecoder);
                    this._MP4ZoomPlayerDecoder = null;
                }
            }

            using (TimedLock tm = TimedLock.Lock(this.DahuaZoomPlayerDecoder_SyncRoot))
            {
                if (this._DahuaZoomPlayerDecoder != null)
                {
                    decodersFactory.destroyDecoder(this._DahuaZoomPlayerDecoder);
                    this._DahuaZoomPlayerDecoder = null;
                }
            }

            camerasDecoders.destroyDecoders();
        }
        #endregion OnDisconnected
    }
}
