/*
 * Reorders a stream of I-frames and delta frames so that the next dispatcher gets each I-frame
 * followed only by the deltas that belong to it. Process sorts every incoming buffer into one of
 * two bounded queues and then calls ProcessQueues repeatedly. Each true result from ProcessQueues
 * means one buffer was forwarded or released. The key-frame index of the last forwarded I-frame,
 * kept in currKeyFrameIndex, decides whether the delta at the head of its queue is sent, dropped
 * as stale, or must wait for the next I-frame. Every forwarded buffer leaves through a new
 * ClientStub built from the calling VideoConnection.
 */
using System.Collections.Concurrent;
using Buffers;
using Connections;
using Decoders;
using packetParser;

namespace vi
{
    public class ManyDeltaMuxer : IBufferDispatcher
    {
        private readonly IBufferDispatcher nextDispatcher;
        /// <summary>
        /// Stays false until the first I-frame is forwarded, and while it is false a single queued
        /// I-frame is enough to start output. Clear sets it back to false.
        /// </summary>
        private bool inited;
        /// <summary>
        /// Key-frame index of the last I-frame sent downstream, which head deltas are matched
        /// against.
        /// </summary>
        private volatile uint currKeyFrameIndex;
        private readonly ConcurrentQueue<TBuffer> iFrames;
        private readonly ConcurrentQueue<TBuffer> deltaFrames;

        public ManyDeltaMuxer(IBufferDispatcher nextDispatcher)
        {
            this.nextDispatcher = nextDispatcher;
            deltaFrames = new ConcurrentQueue<TBuffer>();
            iFrames = new ConcurrentQueue<TBuffer>();
        }

        #region IBufferDispatcher Members

        public void Process(TClient client)
        {
            var buffer = client.OutBuffer;
            var packetType = buffer.PacketType;

            if (PacketTypeHelper.IsIFrame(packetType))
            {
                TryEnqueue(client, iFrames, 10, buffer, packetType);
            }
            else if (PacketTypeHelper.IsDelta(packetType))
            {
                TryEnqueue(client, deltaFrames, 1000, buffer, packetType);
            }
            else
            {
                // Packets that are neither I-frames nor deltas are released here and never
                // forwarded.
                buffer.Release("ManyDeltaMuxer.Process(" + client + "), packetType = " + packetType);
            }

            // Drains as far as possible: the loop ends only when no I-frame may be sent and the
            // head delta has to wait.
            while (ProcessQueues(client))
            {
            }
        }

        private void TryEnqueue(TClient client, ConcurrentQueue<TBuffer> frames, int framesThreshold, TBuffer buffer, EPacketType packetType)
        {
            // The drop happens only when the queue already holds more than the threshold, so a
            // queue can reach threshold plus one, which is 11 for I-frames.
            if (frames.Count > framesThreshold)
            {
                buffer.Release("ManyDeltaMuxer.Process(" + client + "), framesThreshold, packetType = " + packetType);
                client.GetDecodeStatistic(0).OnDropFrame();
            }
            else
            {
                // The client gets a new empty out buffer before the current one is queued, so the
                // client no longer holds the queued buffer as its out buffer.
                var temp = new TBuffer("ManyDeltaMuxer buffer");
                client.SetBuffers(client.ReceiveBuffer, temp);
                frames.Enqueue(buffer);
                // Integer division gives 10 / 4 = 2 and 1000 / 4 = 250, so acceleration is
                // requested once more than 2 I-frames or more than 250 deltas are waiting.
                client.GetDecodeStatistic(0).NeedAccelerateOutput = frames.Count > framesThreshold / 4;
            }
        }

        private bool ProcessQueues(TClient client)
        {
            TBuffer tmp;
            // After start-up an I-frame is taken here only when a second one is queued behind it,
            // so at least one stays queued for the delta checks below.
            if (!inited || iFrames.Count >= 2) // always need 2 iframes
            {
                if (iFrames.TryDequeue(out tmp))
                {
                    currKeyFrameIndex = GetKeyFrameIndex(tmp);
                    nextDispatcher_Process(client, tmp);
                    inited = true;
                    return true;
                }
            }

            TBuffer deltaPeeked;
            // With no delta queued the index is 0, which is never greater than currKeyFrameIndex,
            // so the method falls through and returns false.
            var deltaPeekedKeyFrameIndex = (uint)(deltaFrames.TryPeek(out deltaPeeked) ? GetKeyFrameIndex(deltaPeeked) : 0);

            if (deltaPeeked != null)
            {
                // A delta tied to an earlier key frame than the one last sent is released, for
                // example index 3 while currKeyFrameIndex is 4.
                if (deltaPeekedKeyFrameIndex < currKeyFrameIndex)
                {
                    deltaFrames.TryDequeue(out deltaPeeked);
                    deltaPeeked.Release("ManyDeltaMuxer.ProcessQueues(" + client + "), old delta");
                    return true;
                }

                if (deltaPeekedKeyFrameIndex == currKeyFrameIndex)
                {
                    deltaFrames.TryDequeue(out deltaPeeked);
                    nextDispatcher_Process(client, deltaPeeked);
                    return true;
                }
            }

            // The head delta belongs to a later key frame, so the next I-frame goes first. If no
            // I-frame is queued, the delta waits.
            if (deltaPeekedKeyFrameIndex > currKeyFrameIndex)
            {
                if (iFrames.TryDequeue(out tmp))
                {
                    currKeyFrameIndex = GetKeyFrameIndex(tmp);
                    nextDispatcher_Process(client, tmp);
                    return true;
                }
            }

            return false;
        }

        private void nextDispatcher_Process(TClient client, TBuffer buffer)
        {
            // The cast goes through object, so a client that is not a VideoConnection throws
            // InvalidCastException here. Each forwarded frame gets its own stub, with a null
            // receive buffer and the queued frame as its out buffer.
            var clientStub = new ClientStub((Clients.VideoConnection)(object)client)
                                 {
                                     TimeOffset = client.TimeOffset,
                                     NeedDecode = client.NeedDecode,
                                     BuffersManager = client.BuffersManager
                                 };
            clientStub.SetBuffers(null, buffer);
            nextDispatcher.Process(clientStub);
        }

        private static uint GetKeyFrameIndex(TBuffer buffer)
        {
            // A delta reports one less than its detectorMask, so a delta with mask 5 pairs with an
            // I-frame whose mask is 4.
            var detectorMask = buffer.ImageHeader.detectorMask;
            if (PacketTypeHelper.IsDelta(buffer.PacketType))
                return detectorMask - 1;

            return detectorMask;
        }

        public void Clear()
        {
            TBuffer queued;
            while (iFrames.TryDequeue(out queued))
                queued.Release("ManyDeltaMuxer.Clear()");
            while (deltaFrames.TryDequeue(out queued))
                queued.Release("ManyDeltaMuxer.Clear()");
            // currKeyFrameIndex is left as it is, but the next I-frame taken through the !inited
            // branch overwrites it.
            inited = false;
            nextDispatcher.Clear();
        }

        public void OnDisconnectedClient(Clients.TStreamClient streamClient)
        {
            Clear();
            nextDispatcher.OnDisconnectedClient(streamClient);
        }

        #endregion

        /// <summary>
        /// A downstream client built for each forwarded frame. It copies the owner's settings and
        /// decode context and has its own decoded buffers. Decode statistics and ServerDecoders
        /// pass through to the owner, so drop counts and decoder changes land on the real
        /// connection.
        /// </summary>
        public class ClientStub : TClient, Clients.IVideoClient
        {
            private readonly Clients.VideoConnection owner;

            public ClientStub(Clients.VideoConnection owner)
                : base(owner.Host)
            {
                this.owner = owner;
                SourceNo = owner.SourceNo;
                Host = owner.Host;
                BufferDispatcher = owner.BufferDispatcher;
                CodecSetting = owner.CodecSetting;
                ПолучаемКадрыПоЗапросу = owner.ПолучаемКадрыПоЗапросу;

                decodeContext = owner.DecodeContext;

                InDecodedBuffer = new TDecodedBuffer(this, 1);
                OutDecodedBuffer = new TDecodedBuffer(this, 2);
            }

            public override bool IsDecodeBuffersSharedBetweenChanels
            {
                get { return false; }
            }

            public override DecodeStatistic GetDecodeStatistic(int camIndex)
            {
                return owner.GetDecodeStatistic(camIndex);
            }

            public int SourceNo { get; private set; }
            public bool ПолучаемКадрыПоЗапросу { get; private set; }

            public CamerasDecoders ServerDecoders
            {
                get { return owner.ServerDecoders; }
                set { owner.ServerDecoders = value; }
            }
        }
    }
}
