/*
 * Manages video connections for one camera source. VideoConnection is the shared base: it feeds
 * received frames into decode statistics, an overflow watcher and its subscribe logic, and it
 * records the last frame time. TVideoClient is the main connection. It picks an H264 buffers
 * manager for IP cameras, and its nested ConnectionsDispatcher turns the display and write
 * timegaps, the ManyDelta flag and the substream request into settings. Those settings go either
 * to a lazily created SubclientLogic or to the client's own SubscribeLogic. The key-frame and
 * many-delta sub-connections reuse the owner's host, source, server and decode statistic, so their
 * counters add up in one place.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Domination.Net;

using vi;
using Buffers;

namespace Clients
{
    public class TVideoClient : VideoConnection, IDiagnosticObject
    {
        private readonly ConnectionsDispatcher connectionsDispatcher;
        private readonly Lazy<SubclientLogic> subclientLogic;

        public const int КОД_IP_КАМЕР = 100;
        private bool isIP;
        private bool isHL;
        private bool isPRO25;
        private bool motionGraphRecieve;
        private bool _detectorNotify;

        public bool IsIP_H264
        {
            get;
            private set;
        }

		public bool IsIP
		{
			get { return isIP; }
		}

		public bool IsHLorD7
		{
			get { return isHL; }
		}

		public bool IsPRO25
		{
			get { return isPRO25; }
		}
		public TVideoClient(NetAddress host, int sourceNo, TServer server, bool получатьКадрыПоЗапросу,
            bool camIsPRO25, bool camIsHL, bool camIsIP, bool camIsIP_H264, ILogSystem logSystem, MemoryWatcher memoryWatcher, 
            Func<TVideoClient, SubclientLogic> subclientLogicCtor)
            : base(host, sourceNo, server, memoryWatcher, получатьКадрыПоЗапросу, new Decoders.DecodeStatisticRT())
        {
			isPRO25 = camIsPRO25;
			isHL = camIsHL;
			isIP = camIsIP;
			IsIP_H264 = camIsIP_H264;
			
		    BuffersManager = camIsIP
				? (Connections.IBuffersManager)new H264BuffersManager(this)
				: new VideoClientBuffersManager(this);
			
			OutDecodedBuffer = new Buffers.TDecodedBuffer(this, 1);
			InDecodedBuffer = new Buffers.TDecodedBuffer(this, 2);
            // ToString uses SourceNo, which the base constructor has already set, so the context
            // name includes the source.
            decodeContext = new Decoders.DecodeContext(this.ToString());

		    SubscribeLogic = new VideoClientSubscribeLogic(sourceNo, this, server, получатьКадрыПоЗапросу,
                                                           CalcTimegapBugCorrection(this), logSystem);

            connectionsDispatcher = new ConnectionsDispatcher(this);
		    // Created on the first read of Value, so the factory runs only once the dispatcher
		    // enters many-delta mode.
		    this.subclientLogic = new Lazy<SubclientLogic>(() => subclientLogicCtor(this));
		}

        internal static int CalcTimegapBugCorrection(TVideoClient videoClient)
        {
            // Returns 50 only for an IP camera that is not H264 on a server whose version reports
            // TimeGapBug as false; every other case gives 0.
            if (!videoClient.IsIP || videoClient.IsIP_H264 || videoClient.Server.Version.TimeGapBug)
            {
                return 0;
            }
            return 50;
        }

		protected override Connections.IBuffersManager new_BuffersManager()
		{
			// The constructor assigns BuffersManager directly, and this override returns null.
			return null;
		}

        public bool ManyDelta
        {
            get { return connectionsDispatcher.ManyDelta; }
            set { connectionsDispatcher.ManyDelta = value; }
        }

        public int ShowTimeGap
        {
            get { return connectionsDispatcher.ShowTimegap; }
            set { connectionsDispatcher.ShowTimegap = value; }
        }

        public int WriteTimeGap
        {
            get { return connectionsDispatcher.WriteTimegap; }
            set { connectionsDispatcher.WriteTimegap = value; }
        }

        public DateTime PrevFrameTime { get; set; }

        public bool MotionGraphRecieve
        {
            get { return motionGraphRecieve; }
        }
        public bool DetectorNotify
        {
            get
            {
                return _detectorNotify;
            }
            set
            {
                // Setting the current value again returns here, so no duplicate command is sent.
                if (_detectorNotify == value)
                {
                    return;
                }

                _detectorNotify = value;
                // Only protocol 0 sends a command: 11 to switch on, 12 to switch off, with
                // 200+SourceNo; source 3 sends "203". On other protocols only the flag changes.
                if (Server.Version.ProtocolVersion == 0)
                {
                    if (_detectorNotify)
                    {
                        Server.SendCommand(11, (200 + SourceNo).ToString());
                    }
                    else
                    {
                        Server.SendCommand(12, (200 + SourceNo).ToString());
                    }
                }
            }
        }

		public void RecieveMotionGraph(bool recieve)
		{
			// On a non-zero protocol the call returns before the flag is stored, so
			// MotionGraphRecieve keeps its old value.
			if (ProtocolVersion != 0) return;
			motionGraphRecieve = recieve;
		    if (motionGraphRecieve)
		    {
		        SendCommand(11, (SourceNo + 32).ToString());
		    }
		    else
		    {
		        SendCommand(12, (SourceNo + 32).ToString());
                // Switching off for a PRO25 or HL camera also clears the server's stored motion
                // graph for this client.
                if (isPRO25 || isHL) Server.ClearMotionGraph(this);
		    }
		}

		public void ReceiveSubstream(bool recieve)
		{
		    // Ignored unless the server version supports Поддерживаем_URL2, so the dispatcher
		    // never sees the request otherwise.
		    if (Server.Version.Поддерживаем_URL2)
		    {
		        connectionsDispatcher.ReceiveSubstream(recieve);
		    }
		}

        public override string ToString()
        {
            return "video [" + SourceNo + "] " + Host;
        }

        public string ToDiagnosticString()
        {
            return "Connected = " + Connected
                + ", lastFrameTime = " + Utils.TimeConverter.timeIndex2time((int)(lastFrameTime / 1000))
                + ", subscribeLogic: " + SubscribeLogic.GetDiagnosticInfo()
                + ", ReadDiagnostic: " + GetReadDiagnosticString()
                + ", ReceiveBuffer: " + ReceiveBuffer.ToDiagnosticString();
        }

        public IEnumerable<DiagnosticAction> GetDiagnosticActions()
        {
            return new List<DiagnosticAction> { 
                new DiagnosticAction("проверить Зависли(int ms)", (sender, args) =>
                {
                    int ms = 5000;
                    // Any parse failure, including null args, leaves the 5000 ms default.
                    try{ms = int.Parse(args);}catch{}
                    return sender+" Зависли("+ms+") return "+Зависли(ms);
                }),
                new DiagnosticAction("Subscribe", (sender, args) =>
                {
                    Subscribe();
                    return sender+" Subscribe()";
                }),
                new DiagnosticAction("Unsubscribe", (sender, args) =>
                {
                    Unsubscribe();
                    return sender+" Unsubscribe()";
                })
            };
        }

        public void Dispose()
        {
            // The dispatcher disposes the subclient logic only if it was ever created.
            connectionsDispatcher.Dispose();
        }

        public void SuspendSubscribeLogic()
        {
            connectionsDispatcher.SuspendSubscribeLogic();
        }

        public void ResumeSubscribeLogic()
        {
            connectionsDispatcher.ResumeSubscribeLogic();
        }

        /// <summary>
        /// Decides where the current stream settings go. Each setter stores its value and calls
        /// CheckState; while the subscribe logic is suspended, CheckState only records that the
        /// state changed.
        /// </summary>
        private class ConnectionsDispatcher
        {
            private readonly TVideoClient videoClient;
            private bool manyDelta;
            private bool receiveSubstream;

            /// <summary>
            /// Int32.MaxValue marks a timegap that was never set; CalcTimegap then prefers the
            /// other value.
            /// </summary>
            private int showTimegap = Int32.MaxValue;
            private int writeTimegap = Int32.MaxValue;
            private bool subscribeLogicSuspended;
            private bool stateChanged;

            public ConnectionsDispatcher(TVideoClient videoClient)
            {
                this.videoClient = videoClient;
            }

            public bool ManyDelta
            {
                get { return manyDelta; }
                set
                {
                    manyDelta = value;
                    CheckState();
                }
            }
            public int ShowTimegap
            {
                get { return showTimegap; }
                set
                {
                    showTimegap = value;
                    CheckState();
                }
            }
            public int WriteTimegap
            {
                get { return writeTimegap; }
                set
                {
                    writeTimegap = value;
                    CheckState();
                }
            }

            public void ReceiveSubstream(bool recieve)
            {
                receiveSubstream = recieve;
                CheckState();
            }

            private void CheckState()
            {
                // While suspended, only the flag is set, so ResumeSubscribeLogic can apply the
                // latest values in one pass.
                if (subscribeLogicSuspended)
                {
                    stateChanged = true;
                    return;
                }
                stateChanged = false;

                // With show 100 and write at its initial MaxValue, timegap is 100, which is below
                // 110. If ManyDelta is on and the server supports it, the first branch is taken.
                int timegap = CalcTimegap(showTimegap, writeTimegap);
                // убираем флажок Пачками если главное окно в режиме отображения плеера (таймгэп 100 - он и не надо выбирать) либо таймгэп в архиве не 0 - в этом случае пачками не нужно
                bool has110Timegap = timegap < 110;
                if (ManyDelta &
                    (has110Timegap)
                    && videoClient.Server.Version.SupportManyDeltaMode)
		        {
		            // Suspending around the changes lets the subclient take ManyDelta and the
		            // substream choice together before Resume; the first Value read here creates
		            // the subclient.
		            videoClient.subclientLogic.Value.Suspend();
		            videoClient.subclientLogic.Value.ManyDelta = true;

		            if (videoClient.Server.Version.SupportManyDeltaModeWithURL2)
		            {
		                videoClient.subclientLogic.Value.ReceiveSubstream
		                    (
		                        receiveSubstream && (WriteTimegap < 0 || WriteTimegap == Int32.MaxValue)
                            );
		            }
		            videoClient.subclientLogic.Value.Resume();
		        }
		        else
		        {
		            // Checked so that leaving many-delta mode never creates a subclient just to
		            // switch it off.
		            if (videoClient.subclientLogic.IsValueCreated)
		            {
		                videoClient.subclientLogic.Value.ManyDelta = false;
		            }
				
                    // Only this branch updates the client's own SubscribeLogic; in many-delta mode
                    // it keeps its previous timegap and substream settings.
                    videoClient.SubscribeLogic.Timegap = timegap;
		            videoClient.SubscribeLogic.SubStream =
		                (receiveSubstream && (WriteTimegap < 0 || WriteTimegap == Int32.MaxValue));
		        }
		    }
            private static int CalcTimegap(int showTimeGap, int writeTimeGap)
            {
                // If either value is negative, the larger one wins: (-1, 200) gives 200 and (-1,
                // -1) gives -1. Otherwise the smaller wins: (100, MaxValue) gives 100.
                if (writeTimeGap < 0 || showTimeGap < 0)
                {
                    return Math.Max(writeTimeGap, showTimeGap);
                }
                return Math.Min(writeTimeGap, showTimeGap);
            }

            public void Dispose()
            {
                if (videoClient.subclientLogic.IsValueCreated)
                {
                    videoClient.subclientLogic.Value.Dispose();
                }
            }

            public void SuspendSubscribeLogic()
            {
                subscribeLogicSuspended = true;
            }

            public void ResumeSubscribeLogic()
            {
                subscribeLogicSuspended = false;
                // Replays CheckState only if a change arrived during the suspension; otherwise
                // resuming does nothing.
                if (stateChanged)
                {
                    CheckState();
                }
            }
        }
    }


    public class KeyFramesSubClientVideoConnection : SubClientVideoConnectionBase
    {
        public KeyFramesSubClientVideoConnection(TVideoClient owner, MemoryWatcher memoryWatcher, ILogSystem logSystem)
            : base(owner, memoryWatcher, logSystem)
        {
            // Key-frame sub-connection with its own subscribe logic: frames are never fetched on
            // request, and it uses the owner's timegap correction.
            SubscribeLogic = new VideoClientSubscribeLogic(owner.SourceNo, this, owner.Server, false, 
                                                           TVideoClient.CalcTimegapBugCorrection(owner), logSystem)
                                 {
                                     Timegap = 110
                                 };
        }

        public override string ToString()
        {
            return "KeyFramesSubClientVideoConnection [" + SourceNo + "] " + Host;
        }
    }

    public class ManyDeltasSubClientVideoConnection : SubClientVideoConnectionBase
    {
        private readonly TVideoClient owner;

        public ManyDeltasSubClientVideoConnection(TVideoClient owner, MemoryWatcher memoryWatcher, ILogSystem logSystem) : base(owner, memoryWatcher, logSystem)
        {
            this.owner = owner;
            SubscribeLogic = new ManyDeltaVideoClientSubscribeLogic(owner.SourceNo, this, owner.Server, logSystem);
        }

        public override int ВычитыватьПакетовЗараз
        {
            // Reads 64 packets per pass, compared with 20 for the audio client.
            get { return 64; }
        }

        public override string ToString()
        {
            return "ManyDeltasSubClientVideoConnection [" + SourceNo + "] " + Host;
        }

        public override void OnDisconnected(string errorMessage)
        {
            // The statistic is the owner's shared one, so each disconnect of this sub-connection
            // is counted on the owner.
            GetDecodeStatistic(0).ManyDeltaConnectionDisconnectCounter++;
            base.OnDisconnected(errorMessage);
        }
    }

    public abstract class SubClientVideoConnectionBase : VideoConnection
    {
        protected SubClientVideoConnectionBase(TVideoClient owner, MemoryWatcher memoryWatcher, ILogSystem logSystem)
            : base(owner.Host, owner.SourceNo, owner.Server, memoryWatcher, false, owner.GetDecodeStatistic(0))
        {
            SourceNo = owner.SourceNo;
            // Always the plain video buffers manager, even when the owner is an IP camera using
            // the H264 manager.
            BuffersManager = new VideoClientBuffersManager(this);
            decodeContext = new Decoders.DecodeContext(this.ToString());
        }
    }

    public abstract class VideoConnection : TStreamClient, IVideoClient, ISubscriber, ICommander
    {
        protected Decoders.DecodeStatistic decodeStatistic;
        private protected vi.BuffersOverflowWatcher buffersOverflowWatcher;
        public IBuffersOverflowWatcher BuffersOverflowWatcher
        {
            get { return buffersOverflowWatcher; }
        }
        public IVideoClientSubscribeLogic SubscribeLogic { get; protected set; }

        public bool ПолучаемКадрыПоЗапросу { get; private set; }
        public int SubscribeCounter { get; set; }
        public ВерсияСервера Version
        {
            get { return Server.Version; }
        }


        protected VideoConnection(NetAddress host, int sourceNo, TServer server,
            MemoryWatcher memoryWatcher, bool получатьКадрыПоЗапросу, Decoders.DecodeStatistic decodeStatistic)
            : base(host, server, memoryWatcher)
        {
            SourceNo = sourceNo;
            this.decodeStatistic = decodeStatistic;
            ПолучаемКадрыПоЗапросу = получатьКадрыПоЗапросу;
            // One overflow watcher is made per connection from the server; OnPacketRead feeds it
            // frame sizes split into I-frames and deltas.
            buffersOverflowWatcher = vi.BuffersOverflowWatcher.CreateFor(server);
        }

        public override void OnPacketRead()
        {
            Buffers.TBuffer buf = OutBuffer;
            if (packetParser.PacketTypeHelper.IsVideo(buf.PacketType))
            {
                if (packetParser.PacketTypeHelper.IsIFrame(buf.PacketType))
                {
                    decodeStatistic.CheckIFrameMaxSize(buf.DataSize);
                    // The substream flag lets the watcher keep main-stream and substream sizes
                    // apart.
                    buffersOverflowWatcher.OnIFrame(buf.DataSize, packetParser.PacketTypeHelper.IsSubstream(buf.PacketType));
                }
                else
                {
                    decodeStatistic.CheckDeltaFrameMaxSize(buf.DataSize);
                    buffersOverflowWatcher.OnDelta(buf.DataSize, packetParser.PacketTypeHelper.IsSubstream(buf.PacketType));
                }
                uint stime = OutBuffer.ImageHeader.time;
                // Only video packets update lastFrameTime; other packet types pass to the base
                // without touching it.
                Interlocked.Exchange(ref lastFrameTime, (long) stime*1000);
            }
            base.OnPacketRead();
        }


        public override Decoders.DecodeStatistic GetDecodeStatistic(int camIndex)
        {
            return decodeStatistic;
        }

        public override bool IsDecodeBuffersSharedBetweenChanels
        {
            get { return false; }
        }

		public Decoders.CamerasDecoders ServerDecoders
		{
			get { return Server.Decoders; }
			set { Server.Decoders = value; }
		}

        public void Disconnect()
        {
            Server.disconnectStreamClient(this);
        }

        public override void Open()
        {
            // The socket opens only when the subscribe logic has requested video; otherwise Open
            // does nothing.
            if (SubscribeLogic.RequestedStreamVideo)
            {
                base.Open();
            }
        }

        public override void OnDisconnected(string errorMessage)
        {
            // Subscription state is cleared only when the client is disabled; a drop while still
            // enabled leaves it in place.
            if (!Enabled)
            {
                SubscribeLogic.Clear();
            }
            base.OnDisconnected(errorMessage);
        }

        public override void OnReceive()
        {
            packetParser.EPacketType pt = ReceiveBuffer.PacketType;

            if (packetParser.PacketTypeHelper.IsVideo(pt))
            {
                // Statistics and the subscribe logic see each video frame before the base handler
                // runs.
                decodeStatistic.CalcTimegap(ReceiveBuffer, ReceiveBuffer.RecieveTime);
                decodeStatistic.AddFramesSum(ReceiveBuffer.DataSize);
                decodeStatistic.CodecType = ReceiveBuffer.PacketType;
                SubscribeLogic.OnПолучилиКадр(ReceiveBuffer);
                if (packetParser.PacketTypeHelper.IsIFrame(pt))
                {
                    // Every received I-frame is acknowledged with the detector mask from its
                    // header.
                    SubscribeLogic.SendIFrameAck(ReceiveBuffer.ImageHeader.detectorMask);
                }
            }
            base.OnReceive();
        }

        public override void OnGettingAnyData()
        {
            SubscribeLogic.OnGettingAnyData();
        }
        public bool Зависли(int tick)
        {
            return SubscribeLogic.Зависли(tick);
        }
        public void Unsubscribe()
        {
            SubscribeLogic.Unsubscribe();
        }

        public void Subscribe()
        {
            SubscribeLogic.Subscribe();
            // Counts subscriptions since the last connect, because OnConnected resets the counter
            // to 0.
            SubscribeCounter++;
        }

        public override void OnConnected(string errorMessage)
        {
            SubscribeCounter = 0;
            base.OnConnected(errorMessage);
        }
    }
}
