/*
 * Wraps the native dhplay.dll decoder and builds Dahua stream decoders on top of it. DahuaLib
 * opens a port by running a fixed chain of native setup calls that register a decode callback and
 * a source-buffer callback. DahuaDecoderBase owns one port. Decode pushes compressed bytes in
 * under SyncRoot, and the native library calls decodeCallback on its own thread. Derived classes
 * get frames through OnDataDecoded, where they can draw a motion grid or apply a brightness lookup
 * table. DahuaAsyncDecoderBase adds a single slot for a client whose frame was put off until the
 * buffer frees up, and resubmits it when the source-buffer callback fires.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Connections;
using packetParser;
using vi;
using commonUtils;
using System.Runtime.InteropServices;
using Codecs;
using NLog;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Decoders
{
    // ReSharper disable once InconsistentNaming
    public class DecodeArgs
    {
        #region Properties

        /// <summary>
        /// Starts false and only SetProcessed sets it; nothing here resets it, so one DecodeArgs
        /// records one decode outcome.
        /// </summary>
        public bool Processed { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Fixed at construction; the constructor default is true.
        /// </summary>
        public bool Wait { get; }

        #endregion

        #region ctor

        /// <param name="wait">Устанавливает сребует ли процесс декодирования</param>
        public DecodeArgs(bool wait = true)
        {
            Wait = wait;
        }

        #endregion

        #region Functions

        public void SetProcessed()
        {
            Processed = true;
        }

        #endregion
    }

    /// <summary>
    /// Абстрактный класс оболочки dhplay.dll (Dahua)
    /// </summary>
    public abstract class DahuaLib
    {
        #region Consts

        public const int PLAYM4_MAX_SUPPORTS = 100;
        public const uint INVALID_PORT_NUMBER = 0xFFFFFFFF; // Недопустимый номер порта

        //Buffer types
        public const int BUF_VIDEO_SRC = 1; // Видео поток
        public const int BUF_AUDIO_SRC = 2; // Аудио поток
        public const int BUF_VIDEO_RENDER = 3; // Видео кадры, буфер вывода
        public const int BUF_AUDIO_RENDER = 4; // Звук, буфер вывода

        public const int STREAM_REALTIME = 0; // Поток для декодирования в реалтайме
        public const int STREAME_FILE = 1; // Поток для декодирования файла с сохранением кадров

        public const int SOURCE_BUF_MAX = 1024 * 1000; // Максимальный размер буфера входных данных  1M
        public const int SOURCE_BUF_MIN = 1024 * 50; // Макс. буфер вх. данных Мин. 50K

        //Errors
        public const int PLAYM4_BUF_OVER = 11; // Буфер входных данных переполнен

        #endregion

        #region Enums

        public enum MODE_TYPE : uint
        {
            REALTIME, //实时预览
            PLAYER, //文件播放
        }

        /// <summary>
        /// COMPOSITE equals VIDEO | AUDIO, so the AUDIO bit test in Open is true for both AUDIO and
        /// COMPOSITE.
        /// </summary>
        public enum STREAM_TYPE : uint
        {
            VIDEO = 1, //0x0001
            AUDIO = 2, //0x0002
            COMPOSITE = 3,
            // (VIDEO | AUDIO)
        }

        #endregion

        #region Structs

        /// <summary>
        /// Marshalled by ref into StreamPlayerReadCallback, so field order and types must match the
        /// native frame-info layout; C# structs use sequential layout by default.
        /// </summary>
        public struct FRAME_INFO
        {
            public int nWidth;
            public int nHeight;
            public int nStamp;
            public int nType;
            public int nFrameRate;
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Signature the native library calls for each decoded frame; DahuaDecoderBase binds it to
        /// decodeCallback.
        /// </summary>
        public delegate void StreamPlayerReadCallback(uint nPort, IntPtr pBuf, int nSize,
            ref FRAME_INFO pFrameInfo, int nReserved1, int nReserved2);

        /// <summary>
        /// Signature of the native source-buffer notification; DahuaDecoderBase binds it to the
        /// abstract onSourceBufferThreshold.
        /// </summary>
        public delegate void StreamSourceBufferCallback(uint nPort, uint nBufSize, uint dwUser, int pResvered);

        #endregion

        #region PlayM4.dll functions import

        /// <summary>
        /// Open passes a null header with size 0, and nBufPoolSize receives the requested source
        /// buffer size.
        /// </summary>
        [DllImport("dhplay.dll", EntryPoint = "PLAY_OpenStream")]
        static extern bool PlayM4_OpenStream(uint nPort, byte[] pFileHeadBuf, int nSize, int nBufPoolSize);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_CloseStream")]
        static extern int PlayM4_CloseStream(uint nPort);

        /// <summary>
        /// Returns false when the data is not accepted; Decode then reads PlayM4_GetLastError to
        /// choose between a retry and an exception.
        /// </summary>
        [DllImport("dhplay.dll", EntryPoint = "PLAY_InputData")]
        public static extern bool PlayM4_InputData(uint nPort, byte[] pBuf, int nSize);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_SetDecCallBack")]
        static extern bool PlayM4_SetDecCallBack(uint nPort, StreamPlayerReadCallback InCSharpPlayerCallback);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_SetSourceBufCallBack")]
        static extern bool PlayM4_SetSourceBufCallBack(uint nPort, uint nThreShold,
            StreamSourceBufferCallback callback, int dwUser, int pReserved);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_Play")]
        static extern bool PlayM4_Play(uint nPort, IntPtr hWnd);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_Fast")]
        static extern bool PlayM4_Fast(uint nPort);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_Stop")]
        public static extern bool PlayM4_Stop(uint nPort);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_GetLastError")]
        public static extern int PlayM4_GetLastError(uint nPort);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_GetSourceBufferRemain")]
        public static extern int PlayM4_GetSourceBufferRemain(uint nPort);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_GetBufferValue")]
        public static extern int PlayM4_GetBufferValue(uint nPort, int nBufType);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_ResetBuffer")]
        public static extern int PlayM4_ResetBuffer(uint nPort, uint nBufType);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_SetDecCBStream")]
        public static extern bool PlayM4_SetDecCBStream(uint nPort, STREAM_TYPE nStream);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_PlaySound")]
        public static extern bool PlayM4_PlaySound(uint nPort);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_SetStreamOpenMode")]
        public static extern bool PlayM4_SetStreamOpenMode(uint nPort, MODE_TYPE mode);

        [DllImport("dhplay.dll", EntryPoint = "PLAY_ResetSourceBufFlag")]
        public static extern bool PlayM4_ResetSourceBufFlag(uint nPort);

        #endregion

        /// <summary>
        /// The native return value is discarded, so a failed close is not reported.
        /// </summary>
        public static void Close(uint playPort)
        {
            PlayM4_CloseStream(playPort);
        }

        /// <summary>
        /// Runs native setup in a fixed order: open stream, decode callback, source-buffer callback
        /// with threshold 1, player open mode, play with no window, callback stream type, then
        /// sound for audio streams. A step that returns false throws ProPlay4LibException with
        /// PlayM4_GetLastError and leaves the port partly set up, so the callers here close it on
        /// failure.
        /// </summary>
        public static void Open(uint playPort, int SourceBufferSize, StreamPlayerReadCallback dataDecoded, StreamSourceBufferCallback sourceBufferCallback, STREAM_TYPE streamType)
        {
            if (!PlayM4_OpenStream(playPort, null, 0, SourceBufferSize))
            {
                throw new ProPlay4LibException("Ошибка создания Dahua декодера (port = " + playPort + ") : ", PlayM4_GetLastError(playPort));
            }

            if (!PlayM4_SetDecCallBack(playPort, dataDecoded))
            {
                throw new ProPlay4LibException("Ошибка установки обратного вызова Dahua декодера (port = " + playPort + ") : ", PlayM4_GetLastError(playPort));
            }

            if (!PlayM4_SetSourceBufCallBack(playPort, 1, sourceBufferCallback, 0, 0))
            {
                throw new ProPlay4LibException("Ошибка установки обратного вызова 2 Dahua декодера (port = " + playPort + ") : ", PlayM4_GetLastError(playPort));
            }
            // Unlike the other setup steps, this call's result is not checked.
            PlayM4_SetStreamOpenMode(playPort, MODE_TYPE.PLAYER);
            // No window handle is passed; frames reach managed code through the decode callback
            // set above.
            if (!PlayM4_Play(playPort, IntPtr.Zero))
            {
                throw new ProPlay4LibException("Ошибка воспроизведения Dahua декодера (port = " + playPort + ") : ", PlayM4_GetLastError(playPort));
            }

            if (!PlayM4_SetDecCBStream(playPort, streamType))
            {
                throw new ProPlay4LibException("Ошибка установки режима обратного вызова Dahua декодера (port = " + playPort + ") : ", PlayM4_GetLastError(playPort));
            }

            // Sound is enabled only when the AUDIO bit is set, e.g. for AUDIO (2) or COMPOSITE (3)
            // but not VIDEO (1).
            if ((streamType & STREAM_TYPE.AUDIO) != 0 && !PlayM4_PlaySound(playPort))
            {
                throw new ProPlay4LibException("Ошибка установки режима декодирования звука Dahua декодера : ", PlayM4_GetLastError(playPort));
            }
        }
    }

    /// <summary>
    /// Абстрактный базовый класс декодировани¤ для Dahua камер. 
    /// В предке определены высокоуровневые функции управления декодированием. 
    /// </summary>
    public abstract class DahuaDecoderBase : IDisposable
    {
        #region fields
        protected ILogSystem logSystem;
        protected InvokationList invokationList;
        private NamedObject SyncRoot;
        private DahuaLib.StreamPlayerReadCallback dataDecoded;
        private DahuaLib.StreamSourceBufferCallback sourceBufferThreshold;
        protected const int ЗапасВБуфере = 1024 * 8;
        /// <summary>
        /// Current native source buffer size; Reopen replaces it.
        /// </summary>
        protected int SourceBufferSize;
        /// <summary>
        /// Native port number, fixed for the object's life and passed to every native call.
        /// </summary>
        private uint playPort;

        private const int MOTION_GRAPH_WIDTH = 24;
        private const int MOTION_GRAPH_WIDTH_PRO = 22;
        private const int MOTION_GRAPH_HEIGHT = 18;
        /// <summary>
        /// The motion grid is 24 cells per row by 18 rows, 432 bytes; only the first 22 columns of
        /// each row are drawn.
        /// </summary>
        private const int MOTION_GRAPH_SIZE = MOTION_GRAPH_WIDTH * MOTION_GRAPH_HEIGHT;
        /// <summary>
        /// Null until GrabMotionGraph gets a client, and set back to null when it gets null.
        /// </summary>
        private byte[] motionGraph = null;
        private NamedObject motionGraph_SyncRoot = new NamedObject("motionGraph_SyncRoot");
        private IStreamClient motionGraphsClient = null;
        /// <summary>
        /// Set under SyncRoot by CloseInternal; Decode checks it under the same lock and drops data
        /// once it is true.
        /// </summary>
        protected bool dispose = false;
        private NamedObject disposeProtection_SyncRoot = new NamedObject("disposeProtection_SyncRoot");
        /// <summary>
        /// True while decodeCallback runs; CloseInternal waits on it before closing the port.
        /// </summary>
        private bool disposeProtection = false;
        /// <summary>
        /// Makes the thread priority and name setup happen only on the first callback.
        /// </summary>
        private bool устанавливалиПриоритетПотока = false;
        /// <summary>
        /// Set at the start of closing and cleared by Reopen; derived classes can read it.
        /// </summary>
        protected bool закрываемся;
        protected static readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Debug
        /// <summary>
        /// With Conditional, the calls and the evaluation of their arguments are removed unless the
        /// DahuaLOG symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DahuaLOG")]
        static internal void log_Debug(string msg)
        {
            log.Debug(msg);
        }
        #endregion

        #region Events
        public event OnDecodeCallback OnPacketDecodeCallback;

        protected void OnPacketDecode(IDecoder decoder, Connections.IStreamClient client, DecodeArgs args)
        {
            // Copying the event to a local avoids a null call if the last handler unsubscribes
            // between the check and the invoke. With no handler, the client's decoded buffer is
            // marked read here instead.
            var onPacketDecodeCallback = OnPacketDecodeCallback;
            if (onPacketDecodeCallback == null)
            {
                client.OutDecodedBuffer.setReaded("OnPacketDecodeCallback == null");
                return;
            }

            onPacketDecodeCallback(decoder, client, args);
        }
        /// <summary>
        /// Called through sourceBufferThreshold when the native source-buffer callback fires.
        /// </summary>
        protected abstract void onSourceBufferThreshold(uint nPort, uint nBufSize, uint dwUser, int pResvered);

        /// <summary>
        /// Called once per decoded frame from decodeCallback, on the native decoder thread.
        /// </summary>
        protected abstract void OnDataDecoded(IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo);

        #endregion

        #region Properties

        public uint Port { get { return playPort; } }

        public abstract DahuaLib.STREAM_TYPE StreamType { get; }

        public DecoderType DecoderType
        {
            get
            {
                return DecoderType.Dahua;
            }
        }

        #endregion
        #region ctor
        /// <summary>
        /// The default source buffer is 1024 * 400 = 409600 bytes.
        /// </summary>
        public DahuaDecoderBase(uint playPort, ILogSystem logSystem)
            : this(playPort, 1024 * 400, logSystem) { }

        /// <summary>
        /// Opens the native port during construction, so StreamType is read from the derived
        /// override before the derived constructor body runs and must not depend on fields that
        /// body sets. On failure the port is closed and the exception rethrown, so no object is
        /// returned.
        /// </summary>
        public DahuaDecoderBase(uint playPort, int SourceBufferSize, ILogSystem logSystem)
        {
            SyncRoot = new NamedObject($"DahuaDecoderBase [{playPort}]");
            this.playPort = playPort;
            this.SourceBufferSize = SourceBufferSize;
            this.logSystem = logSystem;
          
            // Each delegate is created once and kept in a field, so it stays reachable for the
            // garbage collector while the native library holds it; Reopen passes the same
            // instances again.
            dataDecoded = decodeCallback;
            sourceBufferThreshold = onSourceBufferThreshold;

            try
            {
                DahuaLib.Open(playPort, SourceBufferSize, dataDecoded, sourceBufferThreshold, StreamType);
            }
            catch (Exception ex)
            {
                DahuaLib.Close(playPort);
                throw ex;
            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Отдает декодеру графики движения, которая будет отображаться во время декодирования
        /// </summary>
        public void GrabMotionGraph(IStreamClient client)
        {
            // Replaces the stored grid, and a null client clears both the client and the grid. The
            // array is allocated once and reused, and client.OutBuffer.buffer must hold at least
            // 432 bytes.
            using (TimedLock.Lock(motionGraph_SyncRoot))
            {
                if (client == null)
                {
                    motionGraphsClient = null;
                    motionGraph = null;
                    return;
                }

                motionGraphsClient = client;
                if (motionGraph == null)
                {
                    motionGraph = new byte[MOTION_GRAPH_SIZE];
                }

                for (int i = 0; i < MOTION_GRAPH_SIZE; i++)
                {
                    motionGraph[i] = client.OutBuffer.buffer[i];
                }
            }
        }

        /// <summary>
        /// Рисование на видении motion detection рамки по одному из вариантов алгоритмов
        /// </summary>
        protected void applyMotionGraph(IClient client, IntPtr bmp, int bmpWidth, int bmpHeigth)
        {
            using (TimedLock.Lock(motionGraph_SyncRoot))
            {
                // Draws only for the client whose grid was grabbed; frames of any other client
                // pass through unchanged.
                if (motionGraphsClient == null || !motionGraphsClient.Equals(client))
                    return;

                // Skips the first width*height bytes of the frame and writes into the plane after
                // them, whose rows are stepped by bmpWidth/2.
                IntPtr yuv = bmp + (bmpWidth * bmpHeigth);


                // Each grid cell covers width/22/2 by height/18/2 bytes in that plane; for
                // example, 704x576 gives 16 by 16 cells with a row stride of 352.
                int GraphItemWidth = bmpWidth / MOTION_GRAPH_WIDTH_PRO / 2;
                int GraphItemHeigth = bmpHeigth / MOTION_GRAPH_HEIGHT / 2;

                int bmpWidth_2 = bmpWidth / 2;

                for (int j = 0; j < MOTION_GRAPH_HEIGHT; j++)
                {
                    for (int i = 0; i < MOTION_GRAPH_WIDTH_PRO; i++)
                    {
                        // Cells are read with the 24-wide row stride although only 22 columns are
                        // drawn, so columns 22 and 23 of every row are ignored.
                        byte b = motionGraph[j * MOTION_GRAPH_WIDTH + i];
                        if (b == 0)
                            continue;

                        // A value of 0 leaves the cell untouched, 1 fills it with zero bytes and
                        // anything above 1 fills it with 0xFF bytes (Int32 -1).
                        int clr = b > 1 ? -1 : 0; // Белый / черный

                        {
                            IntPtr p = yuv;
                            // In the 704x576 example, cell j=2, i=3 starts 2*16*352 + 3*16 = 11312
                            // bytes into the plane.
                            p += j * GraphItemHeigth * bmpWidth_2 + i * GraphItemWidth;

                            for (int h = 0; h < GraphItemHeigth; h++)
                            {
                                // Writes four bytes per step, so the filled width is
                                // GraphItemWidth rounded up to a multiple of four.
                                for (int w = 0; w < GraphItemWidth; w += 4)
                                {
                                    Marshal.WriteInt32(p, w, clr);
                                }
                                p += bmpWidth_2;
                            }
                        }
                    }
                }
            }
        }

        protected void applyCodecSettings(Codecs.ICodecSetting codecSetting, IntPtr bmp, int bmpWidth, int bmpHeigth)
        {
            // Brightness 0, contrast 0 and gamma 1 are treated as no change, and the frame is left
            // as it is.
            if (codecSetting.Brightness == 0 && codecSetting.Contrast == 0 && codecSetting.Gamma == 1)
                return;

            // Maps each of the first width*height bytes through the table in place. The byte value
            // is the index, so LUT needs at least 256 entries. Bytes after the first plane are not
            // touched.
            byte[] LUT = codecSetting.LUT;
            for (int i = 0; i < bmpWidth * bmpHeigth; i++)
            {
                byte b = Marshal.ReadByte(bmp, i);
                b = LUT[b];
                Marshal.WriteByte(bmp, i, b);
            }
        }

        /// <summary>
        /// Runs on the native decoder thread for each decoded frame. disposeProtection is raised
        /// for the whole call so CloseInternal waits before closing the port. It is lowered with a
        /// Pulse at the end to wake that wait.
        /// </summary>
        private void decodeCallback(uint nPort, IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo, int nReserved1, int nReserved2)
        {
            using (TimedLock.Lock(disposeProtection_SyncRoot))
            {
                disposeProtection = true;
            }

            if (!устанавливалиПриоритетПотока)
            {
                // Raised once for the decoder thread; if the thread already has a name, it keeps
                // that name and no InvokationList is created here.
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "DahuaDecoder (" + Port + ")";
                    invokationList = new commonUtils.InvokationList
                    (
                        $"DahuaDecoderBase [{playPort}]",
                        Thread.CurrentThread
                    );
                    ThreadsTracker.Observe("DahuaDecoder (" + Port + ")", invokationList);
                }
                устанавливалиПриоритетПотока = true;
            }

            // Processed on every frame before the derived handler, on the thread it was bound to.
            invokationList.Process();

            OnDataDecoded(pBuf, nSize, ref pFrameInfo);

            using (TimedLock.Lock(disposeProtection_SyncRoot))
            {
                disposeProtection = false;
                Monitor.Pulse(disposeProtection_SyncRoot);
            }
        }

        /// <summary>
        /// Retries while the native buffer reports PLAYM4_BUF_OVER, sleeping 4 ms between tries
        /// outside SyncRoot so CloseInternal can take the lock. Attempts with cnt 0 to 79 retry and
        /// the attempt at cnt 80 throws, giving at most 81 attempts and about 320 ms of sleep. Data
        /// is dropped without an error once dispose is set or when the error code is 0.
        /// </summary>
        protected void Decode(byte[] data, int datasize)
        {
            int cnt = 0;
            while (true)
            {
                using (TimedLock.Lock(SyncRoot))
                {
                    if (dispose)
                    {
                        break;
                    }
                    if (DahuaLib.PlayM4_InputData(playPort, data, datasize))
                    {
                        DahuaLib.PlayM4_ResetSourceBufFlag(playPort); //очищает буфер checkSourceBufStatus()
                        break;
                    }
                    int error = DahuaLib.PlayM4_GetLastError(playPort);
                    // An error code of zero after a failed input is treated as nothing to retry,
                    // and the data is not resubmitted.
                    if (error == 0)
                    {
                        break;
                    }
                    else if (error == DahuaLib.PLAYM4_BUF_OVER && cnt < 80) //буфер декодера переполнен, нужно подождать
                    {
                        //повтор
                    }
                    else
                    {
                        throw new ProPlay4LibException("Ошибка записи данных в Dahua декодер : ", error);

                    }
                }
                Thread.Sleep(4);
                cnt++;
            }
        }

        public virtual void Dispose()
        {
            // Clearing the event first sends frames decoded while closing down the no-handler path
            // in OnPacketDecode.
            OnPacketDecodeCallback = null;
            CloseInternal();
        }

        private void CloseInternal()
        {
            // Order matters. Setting dispose stops Decode, Clear drops pending work, and the wait
            // lets a running decodeCallback finish. Only then is the port closed under SyncRoot.
            закрываемся = true;
            using (TimedLock.Lock(SyncRoot))
            {
                dispose = true;
            }
            Clear();

            using (TimedLock.Lock(disposeProtection_SyncRoot))
            {
                if (disposeProtection)
                {
                    // If no Pulse arrives within 10000 ms, the flag is forced to false and closing
                    // continues.
                    Monitor.Wait(disposeProtection_SyncRoot, 10000);
                    disposeProtection = false;
                }
            }
            using (TimedLock.Lock(SyncRoot))
            {
                DahuaLib.Close(this.playPort);
            }
        }

        /// <summary>
        /// Переоткрытие декодерана заново с заданным размером буфера
        /// </summary>
        protected void Reopen(int SourceBufferSize)
        {
            // Fully closes the port first, then reopens it with the same callbacks while holding
            // SyncRoot, so Decode cannot input data in between. If opening fails, the port is
            // closed again and the exception rethrown.
            CloseInternal();

            this.SourceBufferSize = SourceBufferSize;
            закрываемся = false;
            using (TimedLock.Lock(SyncRoot))
            {
                dispose = false;
                try
                {
                    DahuaLib.Open(this.playPort, SourceBufferSize, dataDecoded, sourceBufferThreshold, StreamType);
                }
                catch (Exception ex)
                {
                    DahuaLib.Close(this.playPort);
                    throw ex;
                }
            }
        }
        #endregion
        /// <summary>
        /// Called while closing; DahuaAsyncDecoderBase implements it by releasing its waiting
        /// client.
        /// </summary>
        public abstract void Clear();
    }

    public abstract class DahuaAsyncDecoderBase : DahuaDecoderBase
    {
        protected MemoryWatcher memoryWatcher;
        protected bool invertedYUV = false;
        protected IStopedDecodersController stopedDecodersController;
        /// <summary>
        /// The remaining-buffer value recorded by отложить, shown only by DebugInfo.
        /// </summary>
        protected int sourceBufferRemainForDebug;
        /// <summary>
        /// Holds at most one postponed client. addWaitingClient, releaseWaitingClient and DebugInfo
        /// guard it with waitingClient_SyncRoot.
        /// </summary>
        protected IStreamClient waitingClient = null;
        protected NamedObject waitingClient_SyncRoot = new NamedObject("waitingClient_SyncRoot");

        public abstract bool AddClient(IStreamClient client);

        #region DebugInfo
        public string DebugInfo()
        {
            using (TimedLock.Lock(waitingClient_SyncRoot))
            {
                if (waitingClient != null)
                {
                    return $" waitingClient.source = {waitingClient.OutBuffer.ImageHeader.source} sourceBufferRemain = {sourceBufferRemainForDebug} OutBuffer : {waitingClient.OutBuffer}";
                }
            }
            return " waitingClient = null";
        }
        #endregion

        public DahuaAsyncDecoderBase(uint playPort, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(playPort, logSystem)
        {
            this.stopedDecodersController = stopedDecodersController;
            this.memoryWatcher = memoryWatcher;
        }

        public DahuaAsyncDecoderBase(uint playPort, int SourceBufferSize, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(playPort, SourceBufferSize, logSystem)
        {
            this.stopedDecodersController = stopedDecodersController;
            this.memoryWatcher = memoryWatcher;
        }

        #region Functions
        public bool PacketTypeIsValid(EPacketType packetType)
        {
            return PacketTypeHelper.IsDahua(packetType);
        }

        /// <summary>
        /// Each native source-buffer notification retries the postponed client, if there is one.
        /// </summary>
        protected override void onSourceBufferThreshold(uint nPort, uint nBufSize, uint dwUser, int pResvered)
        {
            addWaitingClient();
        }

        /// <summary>
        /// Отложить обработку кадра, пока не освободится буфер
        /// </summary>
        protected bool отложить(IStreamClient client, int sourceBufferRemain)
        {
            // Only one client can wait; a second call returns false without storing its client.
            // This method takes no lock itself.
            if (waitingClient != null)
                return false;

            waitingClient = client;
            sourceBufferRemainForDebug = sourceBufferRemain;

            // Registers this decoder with the controller while a client waits;
            // releaseWaitingClient removes it.
            stopedDecodersController.Add(this);

            return true;
        }

        /// <summary>
        /// Вызов отложенной обработки кадра
        /// </summary>
        protected void addWaitingClient()
        {
            using (TimedLock.Lock(waitingClient_SyncRoot))
            {
                if (waitingClient != null)
                {
                    // The slot is emptied before AddClient, so AddClient can postpone the same
                    // client again through отложить, which needs an empty slot.
                    var _waitingClient = waitingClient;
                    waitingClient = null;
                    try
                    {
                        if (!AddClient(_waitingClient))
                        {
                            // A refused client is not kept, so its output buffer is released here.
                            _waitingClient.OutBuffer.Release($"DahuaAsyncDecoderBase[{Port}].addWaitingClient() : !AddClient({_waitingClient})");
                        }
                    }
                    catch (ProPlay4LibException ex)
                    {
                        var loc1 = new МаркерИсточника(
                                                _waitingClient.Host,
                                                _waitingClient.OutBuffer.ImageHeader.source,
                                                PacketTypeHelper.IsVideo(
                                                    _waitingClient.OutBuffer.PacketType)
                                                    ? ТипИсточникаEnum.video
                                                    : ТипИсточникаEnum.audio);

                        logSystem.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.ОшибкаВСистеме, loc1));
                        logSystem.logException(ex, "Постановка отложенного кадра в очередь на декодирование");

                        // With this class's Clear, putting the client back lets
                        // releaseWaitingClient take it, remove this decoder from the controller
                        // and release its buffer. A failed resubmit therefore ends with the frame
                        // dropped.
                        waitingClient = _waitingClient;
                        Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the client under the lock but releases its buffer only after leaving it.
        /// </summary>
        protected void releaseWaitingClient()
        {
            IStreamClient client = null;
            using (TimedLock.Lock(waitingClient_SyncRoot))
            {
                if (waitingClient != null)
                {
                    client = waitingClient;
                    waitingClient = null;
                    stopedDecodersController.Remove(this);
                }
            }
            if (client != null)
            {
                client.OutBuffer.Release($"DahuaAsyncDecoderBase[{Port}].releaseWaitingClient() : _waitingClient = {client}");
            }
        }

        public override void Clear()
        {
            releaseWaitingClient();
        }
        #endregion
    }
}
