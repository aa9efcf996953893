/*
 * Holds a snapshot of a stream client's current output frame, so a decoder can work on that frame
 * through the IStreamClient interface. CopyFrom stores the wrapped client, the packet type, the
 * image header (through Clone()), the receive time and the codec setting. It may also give the
 * memento its own pair of decoded buffers. Members that are not stored are forwarded to the
 * wrapped client, while the buffer capture and release calls do nothing. SyncClientDataMemento
 * takes the client's frame time at copy and ignores later writes to it. AsyncClientDataMemento
 * keeps the base behaviour.
 */
using System;
using Buffers;
using Codecs;
using Connections;
using Domination.Net;
using packetParser;
using vi;

namespace Decoders
{
	public abstract class ClientDataMemento : IStreamClient
	{
        protected IStreamClient client;
        private EPacketType outBuffer_PacketType;
        private SImageHeader imageHeader;
        private DateTime recieveTime;
        protected TDecodedBuffer inDecodedBuffer;
        protected TDecodedBuffer outDecodedBuffer;
        protected NamedReaderWriterLock decodedBuffers_SyncRoot;
        private ICodecSetting codecSetting;
        protected long lastFrameTime;

        public override string ToString()
        {
            return client.ToString();
        }

        /// <summary>
        /// Two mementos are equal when their wrapped clients report the same Host and their stored
        /// headers carry the same source. Packet type, receive time and codec setting are not
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            ClientDataMemento other = obj as ClientDataMemento;
            return (other != null)&&(client.Host == other.client.Host)&&
                   (imageHeader.source == other.imageHeader.source);
        }


        public override int GetHashCode()
        {
            return client.GetHashCode();
        }

        public IStreamClient OriginalClient { get { return client; } }

        /// <summary>
        /// The client field must be assigned first, because createDecodedBuffers reads
        /// client.IsDecodeBuffersSharedBetweenChanels. The frame's own codec setting wins, and the
        /// client's setting is used only when the frame carries none.
        /// </summary>
        public virtual void CopyFrom(IStreamClient client)
        {
            this.client = client;
            this.outBuffer_PacketType = client.OutBuffer.PacketType;
            this.imageHeader = client.OutBuffer.ImageHeader.Clone();
            this.recieveTime = client.OutBuffer.RecieveTime;
            createDecodedBuffers();
            if (client.OutBuffer.CodecSetting != null)
                this.codecSetting = client.OutBuffer.CodecSetting;
            else
                this.codecSetting = client.CodecSetting;
        }

        /// <summary>
        /// Buffers are created once, guarded by the inDecodedBuffer null check, and only when the
        /// client shares decoded buffers between channels. Otherwise the three fields stay null,
        /// and the InDecodedBuffer, OutDecodedBuffer and DecodedBuffers_SyncRoot accessors fall
        /// through to the client's objects.
        /// </summary>
        protected virtual void createDecodedBuffers()
        {
            if ((inDecodedBuffer == null) && client.IsDecodeBuffersSharedBetweenChanels)
            {
                inDecodedBuffer = new TDecodedBuffer(this, 1);
                outDecodedBuffer = new TDecodedBuffer(this, 2);
                decodedBuffers_SyncRoot = new NamedReaderWriterLock("ClientDataMemento.decodedBuffers_SyncRoot", false);
            }
        }

        /// <summary>
        /// Changes only the memento's stored header, which is the value OutBuffer_ImageHeaderCopy
        /// returns.
        /// </summary>
        public void ImageHeader_SetTime(UInt32 time)
        {
            imageHeader.time = time;
        }

        public NamedReaderWriterLock DecodedBuffers_SyncRoot
        {
            get 
            {
                if (decodedBuffers_SyncRoot != null)
                    return decodedBuffers_SyncRoot;
                return client.DecodedBuffers_SyncRoot;
            }
        }

        public TDecodedBuffer OutDecodedBuffer
        {
            get
            {
                if (outDecodedBuffer != null)
                    return outDecodedBuffer;
                return client.OutDecodedBuffer;
            }
        }

        bool IStreamClient.IsDecodeBuffersSharedBetweenChanels { get { return client.IsDecodeBuffersSharedBetweenChanels; } }
        void IClient.OutBuffer_Capture(string from) { } //компонент, которого скопировали данные, ничего не знает про буфер родительского компонента
        void IClient.OutBuffer_Release(string from) { } //компонент, которого скопировали данные, ничего не знает про буфер родительского компонента
        public EPacketType OutBuffer_PacketType {  get { return outBuffer_PacketType; } }
        public SImageHeader OutBuffer_ImageHeaderCopy { get { return imageHeader; } }
        Host IClient.Host { get { return client.Host; } }
        public TDecodedBuffer InDecodedBuffer
        {
            get
            {
                if (inDecodedBuffer != null)
                    return inDecodedBuffer;
                return client.InDecodedBuffer;
            }
        }

        public DecodeContext DecodeContext { get; set; }

        /// <summary>
        /// With its own buffers, the memento swaps them under its write lock and returns the new
        /// out buffer. For example, in=A and out=B become in=B and out=A, and A is returned.
        /// Without its own lock, the swap is done by the wrapped client.
        /// </summary>
        public TDecodedBuffer SwapDecodedBuffers()
        {
            if (decodedBuffers_SyncRoot == null)
                return client.SwapDecodedBuffers();
            using (ImmediatelyWriteLock.Lock(decodedBuffers_SyncRoot))
            {
                TDecodedBuffer tmp = inDecodedBuffer;
                inDecodedBuffer = outDecodedBuffer;
                outDecodedBuffer = tmp;
            }
            return outDecodedBuffer;
        }
        
        int IClient.TimeOffset { get { return client.TimeOffset; } }
        DateTime IStreamClient.RecieveTime { get { return recieveTime; } }
        bool IStreamClient.NeedDecode { get { return client.NeedDecode; } }
        public virtual long LastFrameTime
        {
            get
            {
                return lastFrameTime;
            }
            set
            {
                this.lastFrameTime = value;
            }
        }
        public ICodecSetting CodecSetting { get { return codecSetting; } }


        public DecodeStatistic GetDecodeStatistic(int camIndex)
        {
            return client.GetDecodeStatistic(camIndex);
        }

        //value out of date
        public event NeedDecodeChangedEventHandler NeedDecodeChanged
        {
            // Handlers passed to add or remove are discarded, so nothing subscribed through a
            // memento is ever notified.
            add { }
            remove { }
        }

        #region Members not used

        public TBuffer OutBuffer { get { return client.OutBuffer; } }

        #endregion
    }

    /// <summary>
    /// Memento whose LastFrameTime is fixed at the value the client had when CopyFrom ran.
    /// </summary>
    public class SyncClientDataMemento : ClientDataMemento
    {
        public override long LastFrameTime
        {
            get
            {
                return base.LastFrameTime;
            }
            // Assignments are ignored, so the getter keeps returning the value captured in
            // CopyFrom.
            set
            {
                //do nothing. NVR сам должен проинкрементить метку времени кадра 
            }
        }

        public override void CopyFrom(IStreamClient client)
        {
            base.CopyFrom(client);
            // The value is written to the field directly, because the overridden setter discards
            // assignments.
            this.lastFrameTime = client.LastFrameTime;
        }
    }

    /// <summary>
    /// Adds nothing, so LastFrameTime stays settable through the base property.
    /// </summary>
    public class AsyncClientDataMemento : ClientDataMemento
    {
    }
}
