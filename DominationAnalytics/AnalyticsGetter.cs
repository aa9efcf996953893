/*
 * Fetches video-analytics events from a server archive for one camera, pairs them with decoded
 * frame images and hands them on in batches. Initialize connects and opens a player filtered to
 * that camera's analytics, and StartGetEventsImages starts playback. During playback,
 * Player_VideoAnalytics queues raw events, and each decoder output runs ProcessImage over that
 * queue, turning events into AnalyticsEvent items through a shared transformer. Playback stops
 * when FramesCountManager reaches its limit or the player reports position 0. The batch is raised
 * through NewEventsReceived once every received frame has been decoded. Frame images are converted
 * to WPF bitmaps on the synchronization context captured in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Buffers;
using Clients;
using DominationAnalytics.PluginLogic;
using Domination.Net;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Convertors;
using Decoders;
using packetParser;
using Utils;
using vi;
using vi.ServerElements;
using Connections;

namespace DominationAnalytics
{
    /// <summary>
    /// Counts items in one fetch session against a limit held in 1..200. AnalyticsGetter calls
    /// OnNewElement for each frame that yielded kept events, polls Filled, and resets with
    /// RestartSession when a batch is delivered.
    /// </summary>
    public class FramesCountManager
    {
        int _readedEventsCount;
        int _eventsCountToRead;

        public int EventsCountToRead
        {
            get
            {
                return _eventsCountToRead;
            }
            // Clamps the value into 1..200: 0 becomes 1 and 500 becomes 200.
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                if (value > 200)
                {
                    value = 200;
                }


                _eventsCountToRead = value;
            }
        }

        public FramesCountManager(int count)
        {
            EventsCountToRead = count;
        }


        internal void RestartSession()
        {
            _readedEventsCount = 0;
        }

        internal void OnNewElement()
        {
            _readedEventsCount++;
        }

        /// <summary>
        /// True once the count reaches the limit. With a limit of 50, the 50th OnNewElement makes
        /// it true, and it stays true until RestartSession.
        /// </summary>
        internal bool Filled { get { return _readedEventsCount >= EventsCountToRead; } }

    }

    /// <summary>
    /// Turns raw frame buffers into GDI+ bitmaps, shrinking wide ones.
    /// </summary>
    static class BitmapConverter
    {

        public static System.Drawing.Bitmap DecodeBitmap(byte[] encodedBytes)
        {
            using (var ms = new System.IO.MemoryStream(encodedBytes))
            {
                return new System.Drawing.Bitmap(ms);
            }
        }


        /// <summary>
        /// Scales to exactly the given size; ToResizedBitmap computes the height that keeps the
        /// proportions.
        /// </summary>
        private static System.Drawing.Bitmap ResizeBitmap(System.Drawing.Bitmap sourceBmp, int width, int height)
        {
            return new System.Drawing.Bitmap(sourceBmp, width, height);
        }

        /// <summary>
        /// The decoded frame as a bitmap at most maxWidth wide (its proportions kept): an RGB frame as it is,
        /// a YUV or grey frame by its brightness plane.
        /// </summary>
        public static System.Drawing.Bitmap ToResizedBitmap(TBitmapBuffer buffer, int maxWidth)
        {
            int w = buffer.Width, h = buffer.Height;
            // One 32-bit pixel per int, row-major with no padding, so whole rows can later be
            // copied into the bitmap's stride-aligned rows.
            var pixels = new int[w * h];
            var rgb = buffer.ColorSpace == Codecs.J_COLOR_SPACE.JCS_RGB;
            if (rgb)
                System.Buffer.BlockCopy(buffer.data, 0, pixels, 0, pixels.Length * 4);
            else
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = buffer.data[i] * 0x010101;
            var bmp = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            var bits = bmp.LockBits(new System.Drawing.Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
            // Copied row by row because Stride may be wider than w * 4 bytes.
            for (int y = 0; y < h; y++)
                System.Runtime.InteropServices.Marshal.Copy(pixels, y * w, bits.Scan0 + y * bits.Stride, w);
            bmp.UnlockBits(bits);
            // A frame that is already narrow enough is returned unscaled, and the caller owns it.
            if (w <= maxWidth)
                return bmp;
            // The full-size bitmap is disposed after scaling. The height keeps the ratio:
            // 1920x1080 with maxWidth 600 gives 1080 * 600 / 1920 = 337, and Math.Max keeps it at
            // least 1.
            using (bmp)
                return ResizeBitmap(bmp, maxWidth, Math.Max(1, h * maxWidth / w));
        }
    }

    class AnalyticsGetter : IAnalyticsGetter, IDisposable
    {
        /// <summary>
        /// Passed straight to the manager, so the same 1..200 clamp applies. It counts frames that
        /// produced at least one kept event, not events.
        /// </summary>
        public int FramesToLoadCount
        {
            get
            {
                return _framesCountManager.EventsCountToRead;
            }
            set
            {
                _framesCountManager.EventsCountToRead = value;
            }
        }

        readonly FramesCountManager _framesCountManager = new FramesCountManager(50);

        private readonly Decoders.DecodersManager _decodersManager;
        private readonly ILogSystem _logSystem;
        private readonly TTCPClientList _clientList;
        private readonly MemoryWatcher _memoryWatcher;
        private readonly TServerList _serversList;
        private readonly string _serverIp;
        private readonly int _serverPort;
        private readonly string _user;
        private readonly string _pass;
        private readonly uint _cameraMask;
        private DateTime _fromTime;
        private readonly PluginLogic.ArchiveAnalyticsEventsTransformer _transformer = new PluginLogic.ArchiveAnalyticsEventsTransformer();
        
        /// <summary>
        /// Only transformed events whose type is in this array are kept.
        /// </summary>
        private readonly KnownEventType[] _eventTypes;

        /// <summary>
        /// Raw events queued between decoded frames; cleared after every frame, whether or not the
        /// frame was processed.
        /// </summary>
        private readonly List<VideoAnalyticsEvent> _receivedEvents = new List<VideoAnalyticsEvent>();
        /// <summary>
        /// Accepted events of the current session, handed out and cleared by
        /// VerifyThatGettingStopped.
        /// </summary>
        private readonly List<AnalyticsEvent> _processedEvents = new List<AnalyticsEvent>();
        private TServer _server;

        public DateTime FromTime
        {
            get
            {
                return _fromTime;
            }
            set
            {
                _fromTime = value;
                // Before Initialize there is no server, so the value is only stored and used later
                // for the first rewind. Afterwards, setting it also rewinds the running player.
                _server?.Player?.Rewind(global::Utils.TimeConverter.time2timeIndex(_fromTime));
            }
        }

        /// <summary>
        /// Cumulative counts of frames read from the server and frames decoded. They are never
        /// reset, so VerifyThatGettingStopped compares totals since construction.
        /// </summary>
        private int _numberOfReceivedFrames;
        private int _numberOfDecodedFrames;

        public bool InProcess { get; set; }

        public bool Initialized { get; private set; }
        public event Action<AnalyticsEvent[]> NewEventsReceived;
        public event Action<AnalyticsEvent> OnNewEventAction;
        private readonly TaskFactory _dispatcher;

        public AnalyticsGetter(string serverIp, int serverPort, string user, string password, int channelID, KnownEventType[] eventTypes)
        {
            // Captures the synchronization context of the constructing thread, where bitmap
            // conversion later runs. TaskScheduler.FromCurrentSynchronizationContext throws if
            // that thread has none, so the object must be created on a thread that has one, such
            // as the WPF UI thread.
            _dispatcher = new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext());
            _serverIp = serverIp;
            _serverPort = serverPort;
            _user = user;
            _pass = password;

            // The channel number becomes a single-bit mask: channel 3 gives 1 << 3 = 8.
            _cameraMask = GetCamMaskFromCamNo(channelID);
            _eventTypes = eventTypes;


            _logSystem = new LogSystem(Console.WriteLine);
            _clientList = new TTCPClientList(_logSystem, false);
            _memoryWatcher = new MemoryWatcher();
            var таймер = CreateSecTimer();
            таймер.Start();
            var dm = new DecodersFactory(_logSystem, _memoryWatcher, таймер, 0);
            // Video, audio and log-event outputs all go to CameraFrameDecoded, so each is
            // processed against the queued events and counted as decoded.
            dm.кадрВывести += CameraFrameDecoded;
            dm.звукВывести += CameraFrameDecoded;
            dm.logEventProcess += CameraFrameDecoded;

            _decodersManager = new DecodersManager(dm, _logSystem, () => false) { СкоростьПросмотраВПлеере = 3 };
            _serversList = new TServerList(_logSystem);
        }

        private static uint GetCamMaskFromCamNo(int camno)
        {
            return (1u << camno);

        }

        /// <summary>
        /// Returns a task that completes with true once the player is accepted and configured. If a
        /// player position has already been reported, it completes at once with false.
        /// </summary>
        public System.Threading.Tasks.Task Initialize()
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            if (Initialized)
            {
                tcs.TrySetResult(false);
                return tcs.Task;
            }

            // An unset start time defaults to now.
            if (FromTime == default(DateTime))
                FromTime = DateTime.Now;
            var addr = NetAddress.Create(_serverIp, _serverPort);
            _server = new TServer(addr, _decodersManager, _clientList, _logSystem, _memoryWatcher, null, _user, _pass, false);
           // The handlers are nested in order: the server must be ready before the player is
           // added, and the player must be accepted before its events, filter and start position
           // are set.
           _server.Ready += client =>
            {

                _server.PlayerAccepted += (sender, args) =>
                {
                    _server.OnImageReadCallback += Server_OnImageReadCallback; ;
                    _server.Player.VideoAnalytics += Player_VideoAnalytics;
                    _server.Player.OnPlayerPosCallback += Player_OnPlayerPosCallback;
                    _server.Player.filter = GetAnalyticsFilter(_cameraMask);
                    // The filter is applied after it is assigned, and only then is the player
                    // moved to FromTime.
                    _server.Player.SetFilter();
                    _server.Player.Rewind(ВремяConverter.time2timeIndex(FromTime));

                    tcs.TrySetResult(true);
                };
                _server.PlayerAdd(true);
            };

            _server.OnServerCantConnectCallback += Server_CantConnectCallback;
            _serversList.AddServer(_server);
            return tcs.Task;
        }

        /// <summary>
        /// Only analitycsMask takes the camera's bit; the other masks and positions are zero.
        /// </summary>
        private static SStorageFilter GetAnalyticsFilter(uint cammask)
        {
            return new SStorageFilter
            {
                alarmmask = 0,
                audiomask = 0x10,
                cammask = 0,
                direction = 3,
                ext_audio_mask = 0,
                motionmask = 0,
                analitycsMask = cammask,
                skipsec = 0,
                timepos = 0
            };
        }

        /// <summary>
        /// Starts a session. InProcess marks it running, the counter direction is read once for the
        /// whole session, and the player starts with Play(3, true), whereas PlayerStop calls
        /// Play(0, true).
        /// </summary>
        public void StartGetEventsImages()
        {
            InProcess = true;
            _transformer.CounterInvertDirection = IsCounterDirectionInverted();
            _server.Player.Play(3, true);
        }

        /// <summary>
        /// Only a server value of exactly "1" inverts in/out counting.
        /// </summary>
        private bool IsCounterDirectionInverted()
        {
            var key = ServerDictionary.GetString("anal.[{0}].counter.direction", "0");
            return _server.GetStrValue(key) == "1";
        }

        public void PlayerStop()
        {
            _server?.Player?.Play(0, true);
        }


        /// <summary>
        /// Any position report marks the getter initialized. Position 0 ends the session and may
        /// deliver the batch.
        /// </summary>
        private void Player_OnPlayerPosCallback(Clients.IPlayer player, int pos)
        {
            Initialized = true;
            if (pos == 0)
            {
                InProcess = false;
                VerifyThatGettingStopped();
            }
        }

        void Player_VideoAnalytics(TClient client, VideoAnalyticsEvent vaEvent)
        {
            _receivedEvents.Add(vaEvent);
        }

        void Server_OnImageReadCallback(TClient client, TBuffer buffer)
        {
            _numberOfReceivedFrames++;
        }

        /// <summary>
        /// Runs on every decoder output. The finally block acknowledges the frame, drops the queued
        /// events, frees the buffers and checks for the end even when ProcessImage throws. This
        /// keeps a bad frame from stalling the decoder or leaving stale events for the next frame.
        /// </summary>
        void CameraFrameDecoded(IDecoder decoder, IStreamClient client, DecodeArgs args)
        {
            _numberOfDecodedFrames++;
            try
            {
                ProcessImage(client.OutDecodedBuffer.BmpBuf);
            }
            finally
            {
                args.SetProcessed();
                _receivedEvents.Clear();
               ReleaseClient(decoder, client);
                VerifyThatGettingStopped();
            }
        }

        /// <summary>
        /// Frames with no queued events return before any image conversion.
        /// </summary>
        private void ProcessImage(TBitmapBuffer sourceImage)
        {
           
            var distinctEvents = GetDistinctEvents(_receivedEvents);
            if (distinctEvents.Count == 0)
            {
                return;
            }
            var bitmapSource = ToResizedBitmapSource(sourceImage);
            // CurrentImage is shared state read by _transformer.Process, so it is set before the
            // loop and cleared after. It can be null when conversion failed.
            _transformer.CurrentImage = bitmapSource;

            bool wasAddedAtLeastOneEvent = false;
            foreach (var e in distinctEvents)
            {

                var archiveEvent = _transformer.Process(e);

                if (archiveEvent != null && _eventTypes.Contains(archiveEvent.EventType))
                {
                    wasAddedAtLeastOneEvent = true;
                    _processedEvents.Add(archiveEvent);
                    OnNewEventAction?.Invoke(archiveEvent);
                }
            }

            _transformer.CurrentImage = null;

            if (wasAddedAtLeastOneEvent)
            {
                _framesCountManager.OnNewElement();
                // Stops playback once enough frames have yielded kept events; with the default of
                // 50, the 50th such frame calls PlayerStop.
                if (_framesCountManager.Filled)
                {
                    PlayerStop();
                }
            }
        }

        /// <summary>
        /// Keeps the first event of each EventType plus every DominationFaceEvent, preserving
        /// order. For example, types [A, A, face B, face B] give [A, face B, face B].
        /// </summary>
        private static List<VideoAnalyticsEvent> GetDistinctEvents(List<VideoAnalyticsEvent> src)
        {
            var result = new List<VideoAnalyticsEvent>();
            foreach (var ev in src)
            {
                if (ev is DominationFaceEvent || !result.Any(e => e.EventType == ev.EventType))
                {
                    result.Add(ev);
                }
            }

            return result;


        }

        /// <summary>
        /// Scales on the calling thread, then converts on the captured context and blocks on
        /// Result. Any failure, which Result wraps in an AggregateException, is traced and gives
        /// null. The scaled GDI+ bitmap is disposed after conversion, since ConvertToBitmapSource
        /// copies its pixels.
        /// </summary>
        private BitmapSource ToResizedBitmapSource(TBitmapBuffer sourceImage, int maxWidth = 600)
        {
            BitmapSource bmp = null;
            using (var resizedBmp = BitmapConverter.ToResizedBitmap(sourceImage, maxWidth))
            {
                try
                {
                   bmp = _dispatcher.StartNew(o => BitmapToBitmapSource.ConvertToBitmapSource((System.Drawing.Bitmap)o), resizedBmp).Result;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex); //skip some errors, because we don`t need all images

                }
            }
            return bmp;



        }

        /// <summary>
        /// Delivers only when the session is no longer running and every received frame has been
        /// decoded. It then resets the frame counter, raises NewEventsReceived with a copy of the
        /// accepted events (possibly empty) and clears them.
        /// </summary>
        void VerifyThatGettingStopped()
        {
            if (!InProcess && _numberOfDecodedFrames == _numberOfReceivedFrames)
            {
                InProcess = false;
                _framesCountManager.RestartSession();
                NewEventsReceived?.Invoke(_processedEvents.ToArray());
                _processedEvents.Clear();
            }
        }



        private void Server_CantConnectCallback(TServer server)
        {
        }

        /// <summary>
        /// The raw buffer is released only for synchronized decoders; the decoded buffer is always
        /// marked read.
        /// </summary>
        private static void ReleaseClient(IDecoder decoder, IStreamClient client)
        {
            if (decoder.IsSynchronized)
                client.OutBuffer_Release($"AnalyticsGetter.КадрДекодирован({client})");
            client.OutDecodedBuffer.setReaded($"AnalyticsGetter.КадрДекодирован({client})");
        }

        private static Таймер CreateSecTimer()
        {
            return new Таймер
            {
                Interval = 1000,
            };
        }

        /// <summary>
        /// Detaches the player and the server; requires Initialize to have run, since _server is
        /// set there.
        /// </summary>
        public void Dispose()
        {
            _server.PlayerRemove();
            _serversList.RemoveServer(_server);
        }


    }
}
