/*
 * Records the video panel's rendered frames into an AVI file through a native FilterManager graph
 * using a chosen codec. GetFilters lists installed codec filters, optionally narrowed by an
 * allowed-name list. начать starts the graph, reconfigures the panel and subscribes to its
 * virtual-surface event; each invalidation then pushes the frame, repeated to fill time gaps so
 * output keeps a fixed 40-unit spacing. закончить must follow to unsubscribe, stop the graph and
 * restore the panel's settings. Native return codes become text through getErrorMessage, either
 * thrown from начать or raised on errorsHandling while writing.
 */
using System;
using Domination.VideoOutput;
using System.Drawing;
using System.Threading;
using MyMenu;
using System.Collections;
using NLog;
using DominationFilter;
using System.Diagnostics;

namespace ExportPanel.ExportPanel.Logic
{
    public class ЗаписьAVI
    {
        /// <summary>
        /// Return codes from FilterManager.start and pushImage; getErrorMessage maps each to a
        /// message, and any other value falls to its default case.
        /// </summary>
        public const int NO_IMPLEMENTATION_OBJECT = -1;
        public const int NO_ERROR_ = 0;
        public const int NOT_ALL_PINS_FOUND = 1;
        public const int NO_DATA_ = 2;
        public const int TIMEOUT = 3;
        public const int INVALIG_CODEC_GUID = 4;
        public const int CODEC_FIND_PINS_ERROR = 5;
        public const int CODEC_CONNECT_PINS_ERROR = 6;
        public const int SET_FILE_NAME_ERROR = 7;
        public const int RUN_GRAPH_ERROR = 8;
        public const int RUN_GRAPH_ERROR_W_CODEC = 9;
        
        const uint usedTimeGap = 40; /// 25 frames per second
        const UInt64 MaxTimeGap = 1000000; // Maximum time gap with no writing (current time - previous time)
        const int MaxPaddingFrames = 24; // Maximum number of padding frames per one frame

        /// <summary>
        /// Timing state for padding: prevTime holds the surface time of the last frame (0 means
        /// none yet), and time_gap_counter carries time not yet covered by written frames; all of
        /// these are reset in начать.
        /// </summary>
        private long prevTime; // previous time of frame insertion
        private UInt32 sum_frames;
        private UInt64 sum_time_gap;
        private UInt64 time_gap_counter;

        /// <summary>
        /// Name prefixes accepted by GetFilters when not every filter is requested; matching uses
        /// StartsWith, so any filter whose name begins with one of these is kept.
        /// </summary>
        static readonly string[] разрешённыеФильтры = new string[]
		{
			"Microsoft MPEG-4 Video Codec",
			"DivX",
			"Microsoft Video 1",
			"x264vfw"
		};

        delegate void EnumFiltersCallbackHandler(string name, IntPtr codec);

        /// <summary>
        /// Holds the target list and filter settings for one EnumFilters call, whose callback adds
        /// each accepted filter as a CodecInfo.
        /// </summary>
        private class FilterEnumeration
        {
            private ArrayList list;
            private bool использоватьВсеФильтры;
            private string[] разрешённыеФильтры;

            public FilterEnumeration(ArrayList list, bool использоватьВсеФильтры, string[] разрешённыеФильтры)
            {
                this.list = list;
                this.использоватьВсеФильтры = использоватьВсеФильтры;
                this.разрешённыеФильтры = разрешённыеФильтры;
            }

            public void EnumFiltersCallback(string name, IntPtr codec)
            {
                if (!использоватьВсеФильтры)
                {
                    bool hasPrefix = false;

                    foreach (string prefix in разрешённыеФильтры)
                    {
                        if (name.StartsWith(prefix))
                        {
                            hasPrefix = true;
                            break;
                        }
                    }

                    if (!hasPrefix) return;
                }

                list.Add(new CodecInfo(name, codec));
            }
        }

        public delegate void AviWriteErrorHandler(string message);
        public event AviWriteErrorHandler errorsHandling;

        /// <summary>
        /// Returns boxed CodecInfo values; the list is empty when no filter is reported or none
        /// matches the allowed prefixes.
        /// </summary>
        public static ArrayList GetFilters(bool использоватьВсеФильтры)
        {
            ArrayList list = new ArrayList();
            FilterManager.EnumFilters(new EnumFiltersCallbackHandler(
                new FilterEnumeration(list, использоватьВсеФильтры, разрешённыеФильтры).EnumFiltersCallback));
            return list;
        }

        public static bool фильтрНастраивается(IntPtr codec)
        {
            return FilterManager.filterConfigAvailable(codec);
        }

        public static void ОтобразитьНастройки(IntPtr codec, IntPtr hwnd)
        {
            FilterManager.ShowFilterConfigDialog(codec, hwnd);
        }

        public delegate long getTimeHandler();

        public interface IVideopanelService
        {
            bool EnableWaiting { get; set; }
            bool UseSystemMemory { get; set; }
            long VirtualSurfaceTime { get; }
            void createVirtualSurface(bool forServer, Size resolution);
            event Action<IntPtr, int> VirtualSurfaceInvalidated;
            void ResetVirtualSurfaceTime();
            void destroyVirtualSurface();
        }

        private string имяФайла;
        private IVideopanelService videopanel;

        /// <summary>
        /// Calls to this method are compiled in only where the AVILOG symbol is defined; elsewhere
        /// they and their argument expressions are dropped.
        /// </summary>
        [Conditional("AVILOG")]
        internal static void log_Debug(string msg)
        {
            log.Debug(msg);
        }

        protected static readonly Logger log = LogManager.GetCurrentClassLogger();

        private FilterManager manager = null;

        // Значение useSystemMemory перед началом записи
        bool useSystemMemory_oldValue;

        /// <summary>
        /// Counts every pushImage call since начать, padding copies and failed pushes included, so
        /// it can exceed the number of surface invalidations.
        /// </summary>
        int _sumWritableFrames;

        public int FramesWrittenInFileCount { get { return _sumWritableFrames; } }

        public string FilePath { get { return имяФайла; } }

        public ЗаписьAVI(IVideopanelService videopanel)
        {
            this.videopanel = videopanel;
        }

        /// <summary>
        /// Must run before any frame arrives or PushWave is called, since manager is null until set
        /// here. Order matters: counters are reset, the graph is started, then the surface is
        /// created, the handler subscribed, and the surface time reset last.
        /// </summary>
        public void начать(string имяФайла, CodecInfo info, Size resolution)
        {
            this.имяФайла = имяФайла;

            prevTime = 0;
            sum_frames = 0;
            sum_time_gap = 0;
            time_gap_counter = 0;
            _sumWritableFrames = 0;

            manager = new FilterManager();

            videopanel.EnableWaiting = false;

            useSystemMemory_oldValue = videopanel.UseSystemMemory;
            videopanel.UseSystemMemory = true;

            int errorCode = manager.start(имяФайла, info.codec, resolution.Width, resolution.Height);

            // On failure the exception leaves EnableWaiting off and UseSystemMemory on, with no
            // surface or handler set up; закончить restores both settings.
            if (errorCode != NO_ERROR_)
            {
                throw new Exception(getErrorMessage(errorCode, manager));
            }

            videopanel.createVirtualSurface(false, resolution);
            videopanel.VirtualSurfaceInvalidated += videopanel_VirtualSurfaceInvalidated;

            videopanel.ResetVirtualSurfaceTime();
        }

        public void закончить()
        {
            // Unsubscribing first keeps a late invalidation from pushing into a graph that is
            // being stopped.
            videopanel.VirtualSurfaceInvalidated -= videopanel_VirtualSurfaceInvalidated;
            if (manager != null)
            {
                manager.stop();
                manager.Dispose();
            }

            videopanel.destroyVirtualSurface();
            videopanel.EnableWaiting = true;

            videopanel.UseSystemMemory = useSystemMemory_oldValue;
            поправитьЗаголовок();
        }

        /// <summary>
        /// For codes 6 to 9 and unknown codes, the text of manager.HResult() in the current
        /// thread's culture is appended when that value is nonzero, so manager must be non-null for
        /// those codes.
        /// </summary>
        internal static string getErrorMessage(int errorCode, FilterManager manager)
        {
            string msg = string.Empty;

            switch (errorCode)
            {
                case NO_ERROR_:
                    msg = "Нет ошибки.";
                    break;

                case NO_IMPLEMENTATION_OBJECT:
                    msg = "Ошибка. Предыдущее обращение к механизму записи в avi-файл закончилось неудачно.";
                    break;

                case NOT_ALL_PINS_FOUND:
                    msg = "Ошибка в фильтрах DirectShow. Попробуйте переустановить DirectX.";
                    break;

                case NO_DATA_:
                    msg = "Ошибка записи avi-файла: нет данных для записи.";
                    break;

                case TIMEOUT:
                    msg = "Ошибка записи avi-файла: очередной кадр не был записан, либо запись происходит очень долго.";
                    break;

                case INVALIG_CODEC_GUID:
                    msg = "Ошибка создания компрессора. Попробуйте зарегистрировать компрессор снова.";
                    break;

                case CODEC_FIND_PINS_ERROR:
                    msg = "Выбранный компрессор не подходит: нет поддержки нужного формата данных.";
                    break;

                case CODEC_CONNECT_PINS_ERROR:
                    msg = "Выбранный компрессор не подходит.";
                    if (manager.HResult() != 0)
                    {
                        msg += " " + Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
                    }
                    break;

                case SET_FILE_NAME_ERROR:
                    msg = "Ошибка при открытии avi-файла.";
                    if (manager.HResult() != 0)
                    {
                        msg += " " + Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
                    }
                    break;

                case RUN_GRAPH_ERROR:
                    msg = "Ошибка при старте DirectShow.";
                    if (manager.HResult() != 0)
                    {
                        msg += " " + Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
                    }
                    break;

                case RUN_GRAPH_ERROR_W_CODEC:
                    msg = "Ошибка при старте DirectShow.";
                    if (manager.HResult() != 0)
                    {
                        msg += " " + Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
                    }
                    msg += " Попробуйте настроить компрессор иначе.";
                    break;

                default:
                    msg = "Неизвестная ошибка.";
                    if (manager.HResult() != 0)
                    {
                        msg += " " + Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
                    }
                    break;
            }

            return msg;
        }

        private void поправитьЗаголовок()
        {
        }

        /// <summary>
        /// Runs once per rendered surface frame and writes it 1 to 25 times: the elapsed time is
        /// clamped to MaxTimeGap, raised to at least usedTimeGap, added to the carried remainder,
        /// and every full 40 beyond the first becomes a padding copy, capped at MaxPaddingFrames.
        /// </summary>
        void videopanel_VirtualSurfaceInvalidated(IntPtr data, int pitch)
        {
            long time_now_ = videopanel.VirtualSurfaceTime;
            bool isFirstFrame = (prevTime == 0);
            
            // The first frame counts as exactly one gap of 40 rather than a difference from
            // prevTime, which is still 0.
            UInt64 deltaTimeChecked = isFirstFrame ? usedTimeGap : Math.Min(MaxTimeGap, (UInt64)(time_now_ - prevTime));
            sum_time_gap += deltaTimeChecked;
            // The raise happens after sum_time_gap is updated, so that total keeps the true short
            // gaps while the counter always advances by at least 40.
            if (deltaTimeChecked < usedTimeGap) deltaTimeChecked = usedTimeGap;
            time_gap_counter += deltaTimeChecked;

            int outputFramesCount = 0;
            if (!isFirstFrame)
            {
                // Example: remainder 20 and a gap of 100 give 120; 120 / 40 - 1 = 2 padding copies
                // with remainder 0, so three pushes in all. A gap under 40 adds 40, so with a
                // remainder below 40 the result is 0 copies.
                outputFramesCount = (int)(time_gap_counter / usedTimeGap) - 1;
                time_gap_counter %= usedTimeGap;
                // Caps the copies at 24 so a long stall, whose gap is already limited to
                // MaxTimeGap, cannot flood the file.
                outputFramesCount = Math.Max(0, Math.Min(MaxPaddingFrames, outputFramesCount));
            }

            prevTime = time_now_;
            sum_frames++;

            for (int evenFrameNumber = 0; evenFrameNumber < 1 + outputFramesCount; evenFrameNumber++)
            {
                // Each copy is pushed with the fixed duration usedTimeGap, never the measured gap.
                int rc = manager.pushImage(data, pitch, usedTimeGap);
                _sumWritableFrames++;

                if (rc != 0)
                {
                    // The event is copied to a local before the null check so a handler removed on
                    // another thread between check and call cannot cause a null invocation; it is
                    // raised once per failing copy and recording continues.
                    AviWriteErrorHandler handler = this.errorsHandling;
                    if (handler != null)
                    {
                        string errorText = getErrorMessage(rc, manager);
                        handler(errorText);
                    }
                }
            }
        }

        /// <summary>
        /// Passes audio straight to the graph; usable only after начать, which creates manager.
        /// </summary>
        unsafe public void PushWave(void* data, int size, uint time)
        {
            manager.pushWave(new IntPtr(data), size, time);
        }
    }
}
