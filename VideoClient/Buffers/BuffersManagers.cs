using Clients;
using Connections;
using packetParser;

namespace Buffers
{
    /// <summary>
    /// A client's pair of packet buffers: the socket reads into ReceiveBuffer, the reader takes
    /// OutBuffer. A received packet is swapped out once the previous one has been read and let go;
    /// until then the client stops reading.
    /// </summary>
    public class TwoBufferBuffersManager : IBuffersManager
    {
        public TwoBufferBuffersManager(TClient client)
        {
            client.SetBuffers(new TBuffer(client + " receive buffer"), new TBuffer(client + " out buffer"));
        }

        public bool CanProcessOutputData(TBuffer outBuffer)
        {
            return !outBuffer.Readed;
        }

        public virtual void ProcessRecivedData(TClient client)
        {
            client.ReadyForRead = swap(client);
        }

        /// <summary>
        /// A packet held back in ReceiveBuffer goes out once OutBuffer is free; true then, so that
        /// the caller hands it on.
        /// </summary>
        public bool CheckOutputReaded(TClient client)
        {
            if (client.ReadyForRead || !swap(client))
                return false;
            client.ReadyForRead = true;
            return true;
        }

        protected static bool swap(TClient client)
        {
            TBuffer outBuffer = client.OutBuffer;
            if (!outBuffer.Readed || !outBuffer.IsFree)
                return false;
            client.ReceiveBuffer.setUnreaded("TwoBufferBuffersManager.swap()");
            client.SetBuffers(outBuffer, client.ReceiveBuffer);
            return true;
        }
    }

    /// <summary>
    /// Live video of a camera: a frame that arrives while the previous one is still being decoded
    /// is dropped, and reading goes on, so the picture stays current.
    /// </summary>
    public class VideoClientBuffersManager : TwoBufferBuffersManager
    {
        public VideoClientBuffersManager(TStreamClient client)
            : base(client)
        {
        }

        public override void ProcessRecivedData(TClient client)
        {
            var streamClient = (TStreamClient)client;
            streamClient.OnReceive();
            if (!swap(client))
                drop(streamClient);
            client.ReadyForRead = true;
        }

        protected virtual void drop(TStreamClient client)
        {
            if (client.Server != null)
                client.Server.AddTrafficOfDroppedFrame(client.ReceiveBuffer.DataSize);
        }
    }

    /// <summary>
    /// Live H.264/H.265 of an IP camera: a delta frame is useless without the frames before it, so
    /// once a frame was dropped the deltas are dropped too, up to the next key frame.
    /// </summary>
    public class H264BuffersManager : VideoClientBuffersManager
    {
        private bool waitingIFrame;

        public H264BuffersManager(TVideoClient client)
            : base(client)
        {
        }

        public override void ProcessRecivedData(TClient client)
        {
            var streamClient = (TStreamClient)client;
            EPacketType packetType = client.ReceiveBuffer.PacketType;
            if (waitingIFrame && packetType.IsDelta())
            {
                drop(streamClient);
                client.ReadyForRead = true;
                return;
            }
            if (packetType.IsIFrame())
                waitingIFrame = false;
            streamClient.OnReceive();
            if (!swap(client))
            {
                drop(streamClient);
                if (packetType.IsVideo())
                    waitingIFrame = true;
            }
            client.ReadyForRead = true;
        }
    }
}
