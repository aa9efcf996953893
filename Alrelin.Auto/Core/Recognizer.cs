/*
 * Runs a native licence-plate recognition library on video frames, one channel per instance, and
 * turns its per-frame output into display results, database records and alerts. A process-wide
 * Start() must succeed first: it opens the library and the protection device, and BreakAll() tears
 * them down. All instances share that static state, a four-slot table of library channels, one
 * lock around library start-up and slot allocation, and a second lock around each recognition run.
 * Each frame enters through AddImage, which calls SetupChannel when the frame size changes and
 * then hands the frame to the subclass's OnAddImage. That path reaches RecognizeImageInternal,
 * which builds a gray picture, runs the library and calls LibRun. LibRun reads four result sets in
 * a fixed order, fills a RecogResult for the ResultCame event, and passes CarDescription objects
 * to the DB dispatcher, the alert dispatcher and the last-cars helper.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Auto.Core.Exeptions;
using Alrelin.Auto.Core.Images;
using Alrelin.BL.Net;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.DominationUtils;
using Alrelin.Extentions.HaspWrapper;
using Alrelin.Extentions.Loging;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.Auto.Core
{
    /// <summary>
    /// Base for one recognition channel; a subclass supplies OnAddImage and decides per frame
    /// whether to recognize or just forward. The instance holds a library channel slot from
    /// construction until Stop releases it.
    /// </summary>
    public abstract class Recognizer
    {
        /// <summary>
        /// Working-mode flag. When false, LibRun also fills display data (rec zone, car markers,
        /// find zones) and AddCarToDatabase raises an event on the dispatcher instead of storing
        /// the car.
        /// </summary>
        protected bool _needSaveToDB;
        /// <summary>
        /// Set after an unknown-car record is written, so a run of frames with cars in the zone but
        /// no plate produces only one such record; any frame outside that condition clears it.
        /// </summary>
        private bool _prevCarIsUnknown;
        /// <summary>
        /// _width and _height stay zero until the first SetupChannel; Enabled, IsWorkingMode and
        /// ConvertToLibParam treat a zero height as "size not known yet".
        /// </summary>
        protected uint _width;
        protected uint _height;
        /// <summary>
        /// Run mode passed to CFCHRun; SetupChannel sets it to RUN_FIELD only after the library is
        /// started.
        /// </summary>
        private uint _runMode;
        /// <summary>
        /// Channel index taken from the parameters; it tags results, descriptions, the images
        /// buffer and the last-cars entries. It is separate from _channelNumber, the library slot.
        /// </summary>
        protected int _index;
        private bool _isRun;
        private string _channelName;
        private DBCarDispatcher _dbDispatcher;
        protected RecParams _recognitionParams;
        /// <summary>
        /// Area of the 1-bit binary plate image: 384 x 96 pixels, which is 4608 bytes, the same
        /// size as _binBytes.
        /// </summary>
        private static readonly Rectangle _s_binBitmapRect = new Rectangle(0, 0, 384, 96);
        private BitmapBuffer _imagesBuffer;
        private bool _callbackNeeded;
        /// <summary>
        /// 192 * 192 * 4 = 147456 bytes. _licplateBytes gets this size so the gray plate copies in
        /// LibRun fit into one reused array.
        /// </summary>
        private const int MAX_GRAY_IMAGE_SIZE = 192 * 192 * 4;

        public event BitmapHandler BitmapCallback;
        public event ImageAndResultDelegate ResultCame;

        public RecParams RecognitionParams
        {
            get { return _recognitionParams; }
        }

        public string ChannelName
        {
            get { return _channelName; }
        }

        /// <summary>
        /// Switching working mode on pushes the current parameters through OptionsRequester, but
        /// only once a frame size is known.
        /// </summary>
        public virtual bool IsWorkingMode
        {
            get { return _needSaveToDB; }
            set
            {
                _needSaveToDB = value;
                if (value && _height > 0)
                {
                    OptionsRequester.SetRecParams(_recognitionParams);
                }
            }
        }
        public bool IsRun
        {
            get { return _isRun; }
        }
        /// <summary>
        /// 704- or 768-wide frames with 288 lines are handled in wide-pixel mode. In this mode the
        /// library works on half-width x coordinates, so ConvertToLibParam halves x values going in
        /// and LibRun doubles them coming out. For example, a library left of 50 becomes x 100 on
        /// the frame.
        /// </summary>
        public bool IsWidePixels { get { return (_width == 704 || _width == 768) && _height == 288; } }
        public bool CallbackNeeded { get { return _callbackNeeded; } set { _callbackNeeded = value; } }
        public bool Enabled
        {
            // Before the library is started, a channel counts as enabled once a frame size is
            // known. After start, it counts as enabled only while it has an images buffer, that
            // is, when the dispatchers were created.
            get { return !_s_started && _height > 0 || _s_started && _imagesBuffer != null; }
        }
        #region Control functions
        /// <summary>
        /// Construction order matters: the static _config is set first, because ChannelsRequester
        /// needs its ApplicationKey and Start reuses it. The library slot is then claimed and is -1
        /// when all four slots are taken.
        /// </summary>
        public Recognizer(RecParams param)
        {
            _config = ConfigManager.Instance.Current;
            _index = param.channelIndex;
            _recognitionParams = param;
            _channelNumber = GetFreeChannelIndex();
            _channelName = ChannelsRequester.GetChannel(param, _config.ApplicationKey).channelName;
            // Dispatchers are created only when the library is running and HaspHelper allows this
            // slot. Otherwise the buffer stays null, and LibRun then answers every frame with an
            // empty RecogResult.
            if (HaspHelper.Instance.IsChannelEnabled(_channelNumber) && _s_started)
                StartDBDispatchers();
            else
            {
                _imagesBuffer = null;
                _dbDispatcher = null;
            }
            // _isRun gates RecognizeImageInternal and LibRun and makes a second Stop throw.
            _isRun = true;
        }

        /// <summary>
        /// Creates the images buffer and the DB dispatcher and starts the dispatcher. An existing
        /// dispatcher makes the call return at once, so calling it twice does not replace running
        /// objects.
        /// </summary>
        protected void StartDBDispatchers()
        {
            if (_dbDispatcher != null)
                return;
            _imagesBuffer = new BitmapBuffer(_index);
            _dbDispatcher = new DBCarDispatcher();
            _dbDispatcher.Start();
        }

        public void RememberFps(int fps)
        {
            _recognitionParams.fps = fps;
        }

        public void SetRecInterval(int interval)
        {
            _recognitionParams.rec_interval = interval;
        }

        /// <summary>
        /// Forwards to the dispatcher; it does nothing while no dispatcher exists.
        /// </summary>
        public void Flush()
        {
            if (_dbDispatcher != null)
                _dbDispatcher.Flush();
        }

        /// <summary>
        /// Throws when the channel is already stopped. Otherwise it frees the library slot for
        /// another instance, disposes the images buffer, stops and drops the dispatcher and clears
        /// _isRun. After that, frames passed to RecognizeImageInternal are ignored.
        /// </summary>
        public virtual void Stop()
        {
            if (!_isRun)
            {
                throw new Exception("Попытка остановить не запушенный процесс распознования");
            }
            if (_channelNumber != -1)
                ReleaseChannel(_channelNumber);
            if (_imagesBuffer != null)
                _imagesBuffer.Dispose();
            if (_dbDispatcher != null)
            {
                _dbDispatcher.Stop();
                _dbDispatcher = null;
            }
            _isRun = false;
        }

        /// <summary>
        /// Copies the thresholds and builds the visible zone from the margins in indention1
        /// (left/top) and indention2 (right/bottom). For example, 720x576 with indention1 (10,20)
        /// and indention2 (30,40) gives left 10, top 20, right 690, bottom 536. In wide mode,
        /// 704x288 with indention1.X 100 and indention2.X 104 gives left 50 and right 300. An
        /// unknown size gives an all-zero zone.
        /// </summary>
        private Library.TNumInitParam ConvertToLibParam(RecParams param)
        {
            Library.TNumInitParam tparam;

            tparam.CarThreshold = (uint)param.car_thr;
            tparam.ZoneThreshold = (uint)param.zone_thr;
            tparam.ZoneMode = (uint)param.carno_size_flags;
            tparam.Max_Pipe_Size = (uint)param.max_pl_w;
            tparam.Min_Pipe_Size = (uint)param.min_pl_w;
            tparam.Thbin = (uint)param.binariz_lvl;
            tparam.Thhorx = (uint)param.horizont_thr;
            tparam.Thhory = (uint)param.vert_thr;
            Library.RECT zoneVisio;
            if (_width < 1 || _height < 1)
            {
                zoneVisio.left = 0;
                zoneVisio.top = 0;
                zoneVisio.right = 0;
                zoneVisio.bottom = 0;
            }
            else
            {
                if (IsWidePixels)
                {
                    zoneVisio.left = param.indention1.X / 2;
                    zoneVisio.top = param.indention1.Y;
                    zoneVisio.right = ((int)_width - param.indention2.X) / 2;
                    zoneVisio.bottom = (int)_height - param.indention2.Y;
                }
                else
                {
                    zoneVisio.left = param.indention1.X;
                    zoneVisio.top = param.indention1.Y;
                    zoneVisio.right = (int)_width - param.indention2.X;
                    zoneVisio.bottom = (int)_height - param.indention2.Y;
                }
            }
            tparam.Zone_visio = zoneVisio;
            return tparam;
        }

        /// <summary>
        /// Same field mapping as ConvertToLibParam, but static, so no frame size is available and
        /// the zone is left empty.
        /// </summary>
        public static Library.TNumInitParam ConvertParam(RecParams param)
        {
            Library.TNumInitParam tparam = new Library.TNumInitParam();

            tparam.CarThreshold = (uint)param.car_thr;
            tparam.ZoneThreshold = (uint)param.zone_thr;
            tparam.ZoneMode = (uint)param.carno_size_flags;
            tparam.Max_Pipe_Size = (uint)param.max_pl_w;
            tparam.Min_Pipe_Size = (uint)param.min_pl_w;
            tparam.Thbin = (uint)param.binariz_lvl;
            tparam.Thhorx = (uint)param.horizont_thr;
            tparam.Thhory = (uint)param.vert_thr;
            tparam.Zone_visio = new Library.RECT();
            return tparam;
        }

        /// <summary>
        /// The caller's Zone_visio is overwritten with the zone computed from the current margins,
        /// so only the thresholds and size flags change. They are stored back into
        /// _recognitionParams and, while the library runs, applied at once through CFRestart on
        /// this slot.
        /// </summary>
        public void SetNewRecParamsWithoutZoneVizio(Library.TNumInitParam param)
        {
            param.Zone_visio = ConvertToLibParam(_recognitionParams).Zone_visio;
            _recognitionParams.car_thr = (int)param.CarThreshold;
            _recognitionParams.zone_thr = (int)param.ZoneThreshold;
            _recognitionParams.binariz_lvl = (int)param.Thbin;
            _recognitionParams.horizont_thr = (int)param.Thhorx;
            _recognitionParams.vert_thr = (int)param.Thhory;
            _recognitionParams.min_pl_w = (int)param.Min_Pipe_Size;
            _recognitionParams.max_pl_w = (int)param.Max_Pipe_Size;
            _recognitionParams.carno_size_flags = (int)param.ZoneMode;            
            if (_s_started)
            {
                Library.CFRestart(_s_Hdv, (uint)_channelNumber, ref param);
            }
        }

        /// <summary>
        /// Turns a zone rectangle into margins measured against the current frame size. For
        /// example, width 720, height 576 and zone (10,20,680,516) give indention2 (30,40). While
        /// the library runs, the channel is restarted with the new zone.
        /// </summary>
        public void SetNewZoneVisio(Rectangle zone)
        {
            _recognitionParams.indention1.X = zone.X;
            _recognitionParams.indention1.Y = zone.Y;
            _recognitionParams.indention2.X = (int)_width - zone.Right;
            _recognitionParams.indention2.Y = (int)_height - zone.Bottom;
            if (_s_started)
            {
                var param = ConvertToLibParam(_recognitionParams);
                Library.CFRestart(_s_Hdv, (uint)_channelNumber, ref param);
            }
        }

        #endregion

        #region Static Functions

        /// <summary>
        /// Device handle from IDAdd. Start treats values below 16 as error codes 0 to 5 (or
        /// unknown).
        /// </summary>
        private static uint _s_Hdv;
        /// <summary>
        /// Result of CFOpen, later passed to CFClose. CFErrorNotStarted marks that CFOpen has not
        /// run, so BreakAll skips CFClose.
        /// </summary>
        private static uint _s_CFError;
        private const uint CFErrorNotStarted = 9999957;
        private const uint CFErrorGood = 0;
        private const uint LibVersion = 1538;
        private static string _s_errorMessage;
        /// <summary>
        /// Shared by all instances. Start sets it before any library call so that BreakAll, called
        /// on a failure path, tears down whatever was opened. BreakAll clears it.
        /// </summary>
        protected static bool _s_started;
        private static IServerConfig _config;
        /// <summary>
        /// Serializes Start, BreakAll and slot allocation across all instances.
        /// </summary>
        private static NamedObject _s_staticSync = new NamedObject("cинхронизация библиотеки распознавания");
        private static readonly TimeSpan _s_waitLockTimeout = new TimeSpan(0, 0, 0, 20);
        /// <summary>
        /// Set by any instance when a library call throws. Every instance then skips recognition
        /// and sends empty results until a later Start succeeds and clears it.
        /// </summary>
        protected static volatile bool _s_RecognizeErrorThrown;
        /// <summary>
        /// Holds the device's channel count during Start, then the count reported by HaspHelper,
        /// which ChannelsNumber exposes.
        /// </summary>
        private static int _channelsCount;

        public static string ErrorMessage { get { return _s_errorMessage; } }

        private static bool _allowEmptyRecognizer = false;

        public static bool DemoMode { get { return !_s_started; } }

        public static void SetAllowEmptyRecognizer()
        {
            _allowEmptyRecognizer = true;
        }

        public static bool IsAllowEmptyRecognizer
        {
            get
            {
                return _allowEmptyRecognizer;
            }
        }

        /// <summary>
        /// Start returns these codes in the order of its checks; only Success means the library is
        /// usable.
        /// </summary>
        public enum StartErrorCode : int
        {
            LibError,
            DeviceError,
            FunctionsBlockError,
            WrongChannelCount,
            NoAvailibleChanels,
            LibVersionFailed,
            Success
        }

        /// <summary>
        /// Opens the library in a fixed order: a restart first calls BreakAll, then MPCreateEx,
        /// CFOpen, the device via IDAdd, the device-flag check and two channel-count checks. All of
        /// this runs under _s_staticSync. Each failure logs, calls BreakAll and returns its code,
        /// and an exception on any step returns DeviceError. The version check runs after the lock
        /// is released.
        /// </summary>
        public static StartErrorCode Start()
        {
            var config = _config ?? ConfigManager.Instance.Current;

            string dir = Path.GetDirectoryName(Application.ExecutablePath);
            string guardDllPath = dir + "\\Guardant.dll";
            string megaLibPath = dir + "\\megalib1.dll";  //По идее библиотека megalib должна находыться рядом с приложением
            uint hardError;
            lock (_s_staticSync)
            {
                try
                {
                    if (_s_started)
                    {
                        Log.Add("Повторный старт библиотеки распознавания");
                        BreakAll();
                    }
                    // Set before MPCreateEx so that a failure there leads BreakAll to skip
                    // CFClose.
                    _s_CFError = CFErrorNotStarted;
                    _s_started = true;
                    uint libraryError = Library.MPCreateEx((uint)config.MaxChannelCount, 0, (uint)config.MaxChannelCount, 0);
                    if (libraryError != 0)
                    {
                        // Caught by the handler below, which turns it into DeviceError after
                        // BreakAll.
                        throw new Exception("Библиотека не инициализировалась. Код ошибки " + libraryError);
                    }

                    _s_CFError = Library.CFOpen(CFErrorGood, dir);
                    // A CFOpen error stops start-up only when megalib1.dll is also missing next to
                    // the executable; otherwise start-up goes on.
                    if (_s_CFError != CFErrorGood && !File.Exists(megaLibPath))
                    {
                        string str = string.Format("Ошибка при инициализации библиотеки распознавания. error={0}. Путь к библиотеке MegaLib {1}.", _s_CFError, dir);
                        Log.Add(string.Format("{0} \r\nБиблиотека Megalib не найдена", str));
                        BreakAll();
                        return StartErrorCode.LibError;
                    }

                    // The protection DLL is loaded from a copy in the temp folder. An old copy is
                    // deleted first. If the delete fails, the old copy is assumed to be in use and
                    // is loaded as it is; because File.Copy does not overwrite, copying happens
                    // only when no copy remains.
                    string guardDllPath2Copy = Path.GetTempPath() + "DominationAuto\\Guardant.dll";
                    bool isExists = false;
                    if (File.Exists(guardDllPath2Copy))
                        try
                        {
                            File.Delete(guardDllPath2Copy);
                        }
                        catch
                        {
                            isExists = true;
                        }

                    if (!isExists)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(guardDllPath2Copy));
                        File.Copy(guardDllPath, guardDllPath2Copy, false);
                    }

                    _s_Hdv = Library.IDAdd(guardDllPath2Copy, 0);
                    // A handle below 16 is an error code. The log tells which of the two DLLs is
                    // missing, the switch maps codes 0 to 5 to a message in ErrorMessage, and any
                    // other code gets the unknown-error text.
                    if (_s_Hdv < 16)
                    {

                        Log.Add(string.Format("Ошибка при инициализации библиотеки Guardant. Hdv={0}. Путь к библиотеке Guardant {1}.", _s_Hdv, guardDllPath));
                        if (!File.Exists(guardDllPath))
                        {
                            Log.Add(string.Format("Библиотека Guardant '{0}' не найдена", guardDllPath));
                        }

                        if (!File.Exists(megaLibPath))
                        {
                            Log.Add(string.Format("Библиотека Megalib '{0}' не найдена", megaLibPath));
                        }

                        switch (_s_Hdv)
                        {
                            case 0:
                                _s_errorMessage = "Превышение количества возможных устройств.";
                                break;
                            case 1:
                                _s_errorMessage = "Проверка защиты показала наличие использования несанкционированного устройства.";
                                break;
                            case 2:
                                _s_errorMessage = "Ошибка загрузки DLL или одной из функций устройства.";
                                break;
                            case 3:
                                _s_errorMessage = "Ошибка открытия управляющей библиотеки.";
                                break;
                            case 4:
                                _s_errorMessage = "Устройство не предназначено для работы с данной библиотекой. Возможно, ключ не установлен.";
                                break;
                            case 5:
                                _s_errorMessage = "Библиотека создана сторонним лицом или была попытка взлома.";
                                break;
                            default:
                                _s_errorMessage = "Неизвестный код ошибки.";
                                break;
                        }
                        Log.Add(string.Format("Код ошибки {0}, описание ошибки: {1}", _s_Hdv, _s_errorMessage));
                        BreakAll();
                        return StartErrorCode.DeviceError;
                    }

                    var device_property = new Library.TDeviceProperty();
                    Library.IDGetDeviceProperty(_s_Hdv, ref device_property);

                    // The device property flags must contain DEVCFENABLED, or plate recognition is
                    // refused with FunctionsBlockError.
                    if ((device_property.DeviceFlags & Library.DEVCFENABLED) != Library.DEVCFENABLED)
                    {
                        Log.Add("Проверка показала, что использование функций определения автомобильных номеров запрешено.");
                        BreakAll();
                        return StartErrorCode.FunctionsBlockError;
                    }

                    _channelsCount = (int)device_property.NumberChannels;
                    // The device must provide at least MaxChannelCount channels. For example, a
                    // configured 4 against a device value of 2 returns WrongChannelCount.
                    if (_channelsCount < config.MaxChannelCount)
                    {
                        Log.Add(string.Format("В ключ Guardant прошито неверное количество каналов = {0}.", _channelsCount));
                        BreakAll();
                        return StartErrorCode.WrongChannelCount;
                    }

                    // The usable channel count then comes from HaspHelper, and zero of them ends
                    // start-up with NoAvailibleChanels.
                    _channelsCount = HaspHelper.Instance.GetChannelsNumber(); //доступное кколичество каналов
                    if (_channelsCount == 0)
                    {
                        Log.Add("Нет доступных каналов для распознавания.");
                        BreakAll();
                        return StartErrorCode.NoAvailibleChanels;
                    }
                }
                catch (Exception e)
                {
                    _s_errorMessage = "Неожидаемая ошибка библиотеки распознавания " + e.Message;
                    Log.AddLog(e);
                    BreakAll();
                    return StartErrorCode.DeviceError;
                }
            }
            // The library version must equal LibVersion exactly; any other value shuts everything
            // down again.
            hardError = Library.CFGetVersion();
            if (hardError != LibVersion)
            {
                _s_errorMessage = "Библиотека распознавания имеет неправильную версию " + hardError;
                Log.Add(_s_errorMessage);
                BreakAll();
                return StartErrorCode.LibVersionFailed;
            }
            // The shared error flag is cleared only after a complete successful start, which
            // re-enables recognition on all instances.
            _s_RecognizeErrorThrown = false;
            return StartErrorCode.Success;
        }

        /// <summary>
        /// Four library slots shared by all instances, where 1 means taken. The slot index is the
        /// channel number given to every CF call, so a fifth instance gets -1.
        /// </summary>
        private static int[] _s_usesChannel = new int[4];

        public static int ChannelsNumber { get { return _channelsCount; } }

        /// <summary>
        /// Claims the lowest free slot under the static lock. For example, slots {1,0,1,0} return 1
        /// and become {1,1,1,0}; a full table returns -1.
        /// </summary>
        private static int GetFreeChannelIndex()
        {
            int md = _s_usesChannel.Length;
            lock (_s_staticSync)
            {
                for (int i = 0; i < md; i++)
                {
                    if (_s_usesChannel[i] == 0)
                    {
                        _s_usesChannel[i] = 1;
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Marks the slot free again so the next constructor can claim it.
        /// </summary>
        private void ReleaseChannel(int channelIndex)
        {
            _s_usesChannel[channelIndex] = 0;
        }

        /// <summary>
        /// Inner lock of BreakAll, always taken after _s_staticSync.
        /// </summary>
        private static readonly object RunCloseSync = new object();

        /// <summary>
        /// Does nothing unless the library was started. It closes the devices, then the CF part
        /// (only if CFOpen ran), then the MP part, each in its own try so one failure does not skip
        /// the rest. It clears _s_started and then waits half a second while still holding both
        /// locks. Channel slots and instance dispatchers are left as they are.
        /// </summary>
        public static void BreakAll()
        {
            lock (_s_staticSync)
            {
                lock (RunCloseSync)
                {
                    if (_s_started)
                    {
                        try
                        {
                            Library.IDCloseAll();
                        }
                        catch (Exception e)
                        {
                            Log.AddLog(e, "BreakAll, Library.IDCloseAll");
                        }

                        try
                        {
                            if (_s_CFError != CFErrorNotStarted)
                                Library.CFClose(_s_CFError);
                        }
                        catch (Exception e)
                        {
                            Log.AddLog(e, "BreakAll, Library.CFClose");
                        }

                        try
                        {
                            Library.MPRelease();
                        }
                        catch (Exception e)
                        {
                            Log.AddLog(e, "BreakAll, Library.MPRelease");
                        }
                        _s_started = false;
                        Thread.Sleep(500);  //  Пауза 0.5 сек
                    }
                }
            }
        }
        #endregion

        #region RunFunctions

        /// <summary>
        /// Library slot from GetFreeChannelIndex; -1 when none was free.
        /// </summary>
        private int _channelNumber = -1;

        /// <summary>
        /// Records the new size and reallocates the per-frame arrays at one byte per pixel, for
        /// example 720x576 giving 414720 bytes. In demo mode it stops there. Otherwise it restarts
        /// the channel with the new zone, sets gray input with wide or square pixels, reads the
        /// channel properties and selects RUN_FIELD.
        /// </summary>
        protected virtual void SetupChannel(uint sizeX, uint sizeY, ref Domination.ImageInfo2 imageInfo)
        {
            _width = sizeX;
            _height = sizeY;

            _carLostImage = new byte[_width * _height];
            _imageBytes = new byte[_width * _height];

            if (!_s_started)
                return;

            var tparam = ConvertToLibParam(_recognitionParams);
            Library.CFRestart(_s_Hdv, (uint)_channelNumber, ref tparam);
            uint mode = Library.GRAY_PIXELS;
            // Same size test as IsWidePixels; the mode chosen here decides the half-width
            // coordinates handled elsewhere.
            if ((_width == 704 || _width == 768) && _height == 288)
            {
                mode |= Library.WIDE_PIXELS;
            }
            else
            {
                mode |= Library.SQUARE_PIXELS;
            }
            Library.CFSetChannelProperty(_s_Hdv, (uint)_channelNumber, sizeX, sizeY, mode);
            Library.TChannelProperty ch_property = new Library.TChannelProperty();
            Library.IDGetChannelProperty(_s_Hdv, (uint)_channelNumber, ref ch_property);
            _runMode = Library.RUN_FIELD;
        }

        /// <summary>
        /// Time of the last accepted lost plate. For DBCarDispatcher.SilensTime seconds after it,
        /// the unknown-car record is suppressed.
        /// </summary>
        private DateTime _carLostLastTime = DateTime.MinValue;

        /// <summary>
        /// Cuts the trailing NUL padding from the library's fixed character buffer and replaces
        /// every character DBRequester does not allow with '*', keeping '|'. For example,
        /// "A12|B\0\0" becomes "A12|*" if 'B' is not allowed.
        /// </summary>
        private static string CheckStr(string carNumber)
        {
            var carNumberMask = new StringBuilder(carNumber.TrimEnd('\0'));
            for (var i = 0; i < carNumberMask.Length; i++)
            {
                var c = carNumberMask[i];
                if (c != '|' && !DBRequester.CheckSymbolToAllowed(c))
                    carNumberMask[i] = '*';
            }
            return carNumberMask.ToString();
        }

        /// <summary>
        /// 384 * 96 / 8 = 4608 bytes, one bit per pixel of the binary plate image sent to
        /// BitmapCallback.
        /// </summary>
        private byte[] _binBytes = new byte[384 * 96 / 8];
        private byte[] _licplateBytes = new byte[MAX_GRAY_IMAGE_SIZE];
        /// <summary>
        /// Reused scratch list. Within one LibRun call it holds Points, then Rectangles, then
        /// CarnoZones, then strings, and it is emptied after each ToArray so the next stage's typed
        /// ToArray sees only its own kind.
        /// </summary>
        private ArrayList _libRunList = new ArrayList();
        /// <summary>
        /// Lost-car descriptions gathered during one LibRun call for result.lostCars.
        /// </summary>
        private ArrayList _carDescriptionList = new ArrayList();
        /// <summary>
        /// One-byte placeholders until SetupChannel allocates frame-sized arrays.
        /// </summary>
        private byte[] _carLostImage = new byte[1];
        private byte[] _imageBytes = new byte[1];

        /// <summary>
        /// Static, so runs and result reads are serialized across every channel; the results read
        /// after CFCHRun then belong to that run.
        /// </summary>
        private static object _s_syncRecognize = new object();

        /// <summary>
        /// Per-channel record of the directions seen for each plate; GetResultDirection combines
        /// them and ClearDirection resets a plate once it is lost.
        /// </summary>
        private readonly DirectionStoradge DirectionStoradge = new DirectionStoradge();

        private IntPtr ErrorAddress = IntPtr.Zero;

        /// <summary>
        /// Uses strict comparisons, so a point on a margin edge is outside. For example, with width
        /// 720 and indention2.X 30, x must be below 690.
        /// </summary>
        private bool CheckPointInRecZone(int x, int y)
        {
            if (x > _recognitionParams.indention1.X && y > _recognitionParams.indention1.Y
               && x < (int)_width - _recognitionParams.indention2.X
               && y < ((int)_height - _recognitionParams.indention2.Y))
                return true;
            return false;
        }

        /// <summary>
        /// Plate box size from the size flags. Bit 4 wins over bit 2, and neither bit gives 96x24;
        /// for example, flags 6 give 192x48.
        /// </summary>
        public Rectangle GetRectangleCarNoSize()
        {
            Size size;
            if ((4 & _recognitionParams.carno_size_flags) == 4)
                size = new Size(192, 48);
            else if ((2 & _recognitionParams.carno_size_flags) == 2)
                size = new Size(128, 32);
            else
                size = new Size(96, 24);
            return new Rectangle(Point.Empty, size);
        }

        /// <summary>
        /// Reads the results of the latest run on this slot in a fixed order: car positions, find
        /// zones, corrected plates, lost plates. Then come the unknown-car check, disposal of a
        /// frame bitmap nobody took, and the ResultCame event. Any failing library call sets the
        /// shared error flag and throws RecognizeException, leaving the result unsent.
        /// </summary>
        private void LibRun(ref Domination.ImageInfo2 imageInfo, ref byte[] grayPicture, uint imageIndex)
        {
            if (!_isRun) return;
            // Without an images buffer, or after a library error, only an empty result is sent, so
            // listeners still get one result per frame.
            if (_imagesBuffer == null || _s_RecognizeErrorThrown)
            {
                if (ResultCame != null)
                {
                    RecogResult res = new RecogResult(_index);
                    ResultCame(ref imageInfo, res);
                }
                return;
            }

            // At most one full-frame bitmap is made per call, either by the images buffer or by
            // CreateJpegBitmap. saved records that this bitmap itself has been given to a
            // description that keeps it. Later users then take clones and the final Dispose is
            // skipped; the finally blocks take the frame back from a car before Release and clear
            // saved.
            Bitmap frameBitmap = null;
            bool saved = false;
            RecogResult result = new RecogResult(_index);
            // imageInfo.time is read as a UTC file time.
            DateTime time = DateTime.FromFileTimeUtc(imageInfo.time);
            result.frameTime = time;

            int zonesNumber = 0;
            Library.TZoneResult tres = new Library.TZoneResult();
            uint libChannelNumber = (uint)_channelNumber;
            // The display zone's width and height are the frame size minus both margins. For
            // example, 720 - 30 - 10 = 680.
            if (!_needSaveToDB)
                result.recZone = new Rectangle(_recognitionParams.indention1.X, _recognitionParams.indention1.Y, (int)_width - _recognitionParams.indention2.X - _recognitionParams.indention1.X, (int)_height - _recognitionParams.indention2.Y - _recognitionParams.indention1.Y);
            else
                result.recZone = Rectangle.Empty;

            uint carPositions = 0;
            try
            {
                // Car positions are counted toward zonesNumber only when they fall inside the
                // zone, and that count drives the unknown-car check below.
                carPositions = Library.CFCHQuery(libChannelNumber, Library.RESULT_CARPOSITION); //определяет кол-во позиций автомобилей
            }
            catch (Exception e)
            {
                _s_RecognizeErrorThrown = true;
                throw new RecognizeException(_channelNumber, "CFCHQuery, RESULT_CARPOSITION", e);
            }
            for (uint i = 0; i < carPositions; i++)
            {
                try
                {
                    Library.CFCHGetResult(libChannelNumber, Library.RESULT_CARPOSITION, i, ref tres);
                }
                catch (Exception e)
                {
                    _s_RecognizeErrorThrown = true;
                    throw new RecognizeException(_channelNumber, "CFCHGetResult, RESULT_CARPOSITION", e);
                }
                System.Drawing.Point markerPositionCenter;
                int yPos = tres.Position.top;
                int xPos;
                // Library x coordinates are half-width in wide mode, so they are doubled before
                // the zone test.
                if (IsWidePixels)
                    xPos = tres.Position.left * 2;
                else
                    xPos = tres.Position.left;
                //проверка попадания в зону распознования
                if (CheckPointInRecZone(xPos, yPos))
                {
                    zonesNumber++;
                    // Markers are kept only outside working mode; in working mode only the count
                    // is used.
                    if (!_needSaveToDB)
                    {
                        markerPositionCenter = new Point(xPos, yPos);
                        _libRunList.Add(markerPositionCenter);
                    }
                }
            }
            if (_libRunList.Count > 0)
            {
                result.carMarker = (Point[])_libRunList.ToArray(typeof(Point));
                _libRunList.Clear();
            }
            else
            {
                result.carMarker = null;
            }
            try
            {
                carPositions = Library.CFCHQuery(libChannelNumber, Library.RESULT_FINDZONE); //поиск зон
            }
            catch (Exception e)
            {
                _s_RecognizeErrorThrown = true;
                throw new RecognizeException(_channelNumber, "CFCHQuery, RESULT_FINDZONE", e);
            }
            for (uint i = 0; i < carPositions; i++)
            {
                try
                {
                    Library.CFCHGetResult(libChannelNumber, Library.RESULT_FINDZONE, i, ref tres);
                }
                catch (Exception e)
                {
                    _s_RecognizeErrorThrown = true;
                    throw new RecognizeException(_channelNumber, "CFCHGetResult, RESULT_FINDZONE", e);
                }

                // Find-zone rectangles are doubled in x and width in wide mode, like the car
                // positions.
                if (!_needSaveToDB)
                {
                    Rectangle markerPositionCenter;
                    if (IsWidePixels)
                    {
                        markerPositionCenter = new Rectangle(tres.Position.left * 2, tres.Position.top,
                            (tres.Position.right - tres.Position.left) * 2, tres.Position.bottom - tres.Position.top);
                    }
                    else
                    {
                        markerPositionCenter = new Rectangle(tres.Position.left, tres.Position.top,
                            tres.Position.right - tres.Position.left, tres.Position.bottom - tres.Position.top);
                    }
                    _libRunList.Add(markerPositionCenter);
                }
            }
            if (_libRunList.Count > 0)
            {
                result.findZones = (Rectangle[])_libRunList.ToArray(typeof(Rectangle));
                _libRunList.Clear();
            }
            else
            {
                result.findZones = null;
            }
            uint recognitionResults;
            try
            {
                // Both counts are read before any corrected plate is handled, because a non-zero
                // lost count blocks sending corrected plates to the last-cars helper below.
                recognitionResults = Library.CFCHQuery(libChannelNumber, Library.RESULT_CORRECTION);
            }
            catch (Exception e)
            {
                _s_RecognizeErrorThrown = true;
                throw new RecognizeException(_channelNumber, "CFCHQuery, RESULT_CORRECTION", e);
            }
            uint lostResults;
            try
            {
                lostResults = Library.CFCHQuery(libChannelNumber, Library.RESULT_LOST); //lost - потерянные номера
            }
            catch (Exception e)
            {
                _s_RecognizeErrorThrown = true;
                throw new RecognizeException(_channelNumber, "CFCHQuery, RESULT_LOST", e);
            }

            // Разбирается весь массив распознаных номеров
            if (recognitionResults != 0)
            {
                // Each corrected plate records its direction, may become the frame's buffered
                // bitmap, adds a CarnoZones entry for display, and then goes either to buffering
                // or to the per-car alert.
                for (uint i = 0; i < recognitionResults; ++i)
                {
                    try
                    {
                        Library.CFCHGetResult(libChannelNumber, Library.RESULT_CORRECTION, i, ref tres);
                    }
                    catch (Exception e)
                    {
                        _s_RecognizeErrorThrown = true;
                        throw new RecognizeException(_channelNumber, "CFCHGetResult, RESULT_CORRECTION", e);
                    }
                    //тут номер накладывается маску из хаспа
                    string carnoKeyMask = CheckStr(new string(tres.PlateNumber));

                    // Only the first corrected plate's binary image is sent, as 4608 bytes with
                    // its angle and height.
                    if (i == 0 && _callbackNeeded && BitmapCallback != null)
                    {
                        Marshal.Copy(tres.Image_Bin, _binBytes, 0, _binBytes.Length);
                        BitmapCallback(_binBytes, tres.Angle, (int)tres.Heght);
                    }
                    DirectionStoradge.AddDirection(carnoKeyMask, tres.Direction, tres.Position.top, DateTime.Now);


                    // The images buffer decides whether this frame is kept, stored under
                    // imageIndex. Only the first plate it accepts creates the bitmap, and that
                    // bitmap starts with saved false, so it is disposed at the end unless a
                    // description keeps it.
                    if (frameBitmap == null && _imagesBuffer.IsNeedSave(tres.Weight, tres.Direction, carnoKeyMask, tres.Status))
                    {
                        frameBitmap = _imagesBuffer.Add(imageIndex, tres, carnoKeyMask, ref imageInfo);

                    }

                    // CarnoZones entries are collected in both modes; in wide mode the rectangle
                    // is doubled in x and width.
                    CarnoZones cz;
                    cz.carNo = carnoKeyMask;
                    if (IsWidePixels)
                    {
                        cz.carNoZone = new Rectangle(tres.Position.left * 2, tres.Position.top, (tres.Position.right - tres.Position.left) * 2, tres.Position.bottom - tres.Position.top);
                    }
                    else
                    {
                        cz.carNoZone = new Rectangle(tres.Position.left, tres.Position.top, tres.Position.right - tres.Position.left, tres.Position.bottom - tres.Position.top);
                    }
                    GroupDescription groupDescription = RegCarsRequester.GetDescription(carnoKeyMask);
                    cz.info = groupDescription;
                    _libRunList.Add(cz);

                    // Buffered plates get the direction combined over earlier frames instead of
                    // this frame's raw direction.
                    if (_dbDispatcher.IsThisCarnoNeededToBufferize(carnoKeyMask))
                    {
                        CarDescription car = new CarDescription();
                        try
                        {
                            car.carNo = carnoKeyMask;
                            car.time = time;
                            car.timeOnLocalComputer = DateTime.Now;
                            car.channelName = this._channelName;
                            car.channelIndex = this._index;
                            car.carDirection = DirectionStoradge.GetResultDirection(carnoKeyMask);
                            car.recognitionWeight = (int)tres.Weight;
                            car.speed = (int)tres.Speed;
                            car.groupDescription = groupDescription;
                            car.carInfo = groupDescription.Information;
                            car.access = groupDescription.Access;

                            Bitmap carnoimage;
                            {
                                int width, height;
                                // Plate image size from the zone resolution, so 2304, 4096 or 9216
                                // bytes are copied; every other resolution is treated as 192x48.
                                switch (tres.Resolution)
                                {
                                    case Library.ZONE_RESOLUTION.ZONE_RESOLUTION_96x24:
                                        width = 96;
                                        height = 24;
                                        break;
                                    case Library.ZONE_RESOLUTION.ZONE_RESOLUTION_128x32:
                                        width = 128;
                                        height = 32;
                                        break;
                                    default:
                                        width = 192;
                                        height = 48;
                                        break;
                                }
                                Marshal.Copy(tres.Image_Gray, _licplateBytes, 0, width * height);
                                carnoimage = DrawGrayBitmap(ref _licplateBytes, width, height);
                            }
                            // Short-circuit order: the last-cars helper is asked only when no
                            // plate was lost in this frame, and only the first plate is sent. The
                            // helper is still asked for every plate that passes the first
                            // condition.
                            if (lostResults == 0 && IsNewDescription_SendToNet(ref car) && i == 0)
                            {
                                // The copy gets its own clone of the plate image. When it receives
                                // the frame itself, saved stays true, so the frame is not disposed
                                // here or at the end.
                                CarDescription copyCarDescription = car.FieldsCopy();
                                copyCarDescription.carNoImage = (Bitmap)carnoimage.Clone();
                                try
                                {
                                    if (frameBitmap == null)
                                    {
                                        frameBitmap = BitmapCreator.CreateJpegBitmap(ref imageInfo);
                                        copyCarDescription.carImage = frameBitmap;
                                        saved = true;
                                    }
                                    else if (saved)
                                        copyCarDescription.carImage = (Bitmap)frameBitmap.Clone();
                                    else
                                    {
                                        copyCarDescription.carImage = frameBitmap;
                                        saved = true;
                                    }
                                    SetLastDescription_SendToNet(ref copyCarDescription);
                                }
                                finally
                                {
                                    copyCarDescription.Release();
                                }
                            }

                            // Plate and frame images are attached only when the plate's group asks
                            // for images to be saved.
                            if (groupDescription.IsImageNeedSave)
                            {
                                car.carNoImage = carnoimage; //тоже тяжелая операция
                                if (frameBitmap == null)
                                {
                                    frameBitmap = BitmapCreator.CreateJpegBitmap(ref imageInfo);
                                    car.carImage = frameBitmap;
                                    saved = true;
                                }
                                else if (saved)
                                    car.carImage = (Bitmap)frameBitmap.Clone();
                                else
                                {
                                    car.carImage = frameBitmap;
                                    saved = true;
                                }
                            }
                            _dbDispatcher.AddCorrectionCar(ref car);
                        }
                        finally
                        {
                            if (frameBitmap != null && frameBitmap == car.carImage)
                            {
                                car.carImage = null;
                                saved = false;
                            }
                            car.Release();
                        }
                    }
                    else if (_needSaveToDB && AlertDispather.Instance.IsNeedEachDetectedCar(_channelNumber))
                    {
                        CarDescription car = new CarDescription();
                        try
                        {
                            car.carNo = carnoKeyMask;
                            car.time = time;
                            car.timeOnLocalComputer = DateTime.Now;
                            car.channelName = this._channelName;
                            car.channelIndex = this._index;
                            car.carDirection = tres.Direction;
                            car.recognitionWeight = (int)tres.Weight;
                            car.speed = (int)tres.Speed;
                            car.groupDescription = groupDescription;
                            car.carInfo = groupDescription.Information;
                            car.access = groupDescription.Access;
                            if (frameBitmap == null)
                            {
                                frameBitmap = BitmapCreator.CreateJpegBitmap(ref imageInfo);
                                car.carImage = frameBitmap;
                                saved = true;
                            }
                            else if (saved)
                                car.carImage = (Bitmap)frameBitmap.Clone();
                            else
                            {
                                car.carImage = frameBitmap;
                                saved = true;
                            }
                            AlertDispather.Instance.OnCarDetectedByRecognizer(ref car);
                        }
                        finally
                        {
                            if (frameBitmap != null && frameBitmap == car.carImage)
                            {
                                car.carImage = null;
                                saved = false;
                            }
                            car.Release();
                        }
                    }
                }
            }
            else
            {
                //Вызывается только при назначенном callback'е
                if (_callbackNeeded && BitmapCallback != null)
                {
                    BitmapCallback(null, 0, 0);
                }
            }

            if (_libRunList.Count > 0)
            {
                result.correctionsZones = (CarnoZones[])_libRunList.ToArray(typeof(CarnoZones));
                _libRunList.Clear();
            }
            else
            {
                result.correctionsZones = null;
            }
            // Разбирается массив потерянных номеров
            for (uint i = 0; i < lostResults; ++i)
            {
                try
                {
                    Library.CFCHGetResult(libChannelNumber, Library.RESULT_LOST, i, ref tres);
                }
                catch (Exception e)
                {
                    _s_RecognizeErrorThrown = true;
                    throw new RecognizeException(_channelNumber, "CFCHGetResult, RESULT_LOST", e);
                }
                string carnoValue = new string(tres.PlateNumber);
                carnoValue = CheckStr(carnoValue);
                // Accepted only with a square zone resolution or a masked number of at least 8
                // characters. For example, "A123BC77" at 96x24 passes, while a 6-character strip
                // plate is dropped.
                if (tres.Resolution == Library.ZONE_RESOLUTION.ZONE_RESOLUTION_128x128 ||
                    tres.Resolution == Library.ZONE_RESOLUTION.ZONE_RESOLUTION_96x96 ||
                    tres.Resolution == Library.ZONE_RESOLUTION.ZONE_RESOLUTION_192x192 ||
                    carnoValue.Length >= 8) // проверка на то, что распознаются только номера-квадраты и длинные полосы
                {
                    DirectionStoradge.AddDirection(carnoValue, tres.Direction, tres.Position.top, DateTime.Now);
                    _libRunList.Add(carnoValue);
                    CarDescription car = new CarDescription();
                    try
                    {
                        car.carNo = carnoValue;
                        car.time = time;
                        car.timeOnLocalComputer = DateTime.Now;
                        car.channelName = this._channelName;
                        car.carDirection = DirectionStoradge.GetResultDirection(carnoValue);
                        car.recognitionWeight = (int)tres.Weight;
                        car.channelIndex = this._index;
                        car.speed = (int)tres.Speed;
                        GroupDescription lostGroupDescription = RegCarsRequester.GetDescription(carnoValue);
                        car.carInfo = lostGroupDescription.Information;
                        // Access here is converted from the group's GroupAccess, while corrected
                        // plates take groupDescription.Access directly.
                        car.access = AccessConventer.ConvertToAccess(lostGroupDescription.GroupAccess);
                        car.groupDescription = lostGroupDescription;
                        if (!lostGroupDescription.IsImageNeedSave)
                        {
                            car.carImage = null;
                            car.carNoImage = null;
                        }
                        else
                        {
                            // The full-frame image comes from the images buffer by the key read
                            // from the lost result. When the buffer has no entry for that key, the
                            // library's full-frame bytes, one per pixel at the current size, are
                            // drawn as gray.
                            Point resolution = Library.GetResolution(tres.Resolution);
                            Marshal.Copy(tres.Image_Gray, _licplateBytes, 0, resolution.X * resolution.Y);
                            Bitmap carNoBitmap = DrawGrayBitmap(ref _licplateBytes, resolution.X, resolution.Y);
                            Bitmap carLostBitmap;
                            {
                                uint ticket;
                                {
                                    byte[] ticketbytes = new byte[4];
                                    Marshal.Copy(tres.Image_Lap, ticketbytes, 0, 4);
                                    ticket = KeyCreator.ExtractKey(ticketbytes);
                                }
                                carLostBitmap = _imagesBuffer[ticket];
                                if (carLostBitmap == null)
                                {
                                    Marshal.Copy(tres.Image_Lap, _carLostImage, 0, _carLostImage.Length);
                                    carLostBitmap = DrawGrayBitmap(ref _carLostImage, (int)_width, (int)_height);
                                }
                            }
                            car.carImage = carLostBitmap;
                            car.carNoImage = carNoBitmap;
                        }
                        _carDescriptionList.Add(car);
                        // Only the first lost plate goes to the last-cars helper, and only when
                        // the helper reports it as new.
                        if (i == 0 && IsNewDescription_SendToNet(ref car))
                        {
                            SetLastDescription_SendToNet(ref car);
                        }
                        // Records the time of the loss to suppress the unknown-car record, and
                        // clears the plate's direction history so a later pass starts fresh.
                        _carLostLastTime = DateTime.Now;
                        DirectionStoradge.ClearDirection(carnoValue);
                        AddCarToDatabase(car);
                    }
                    finally
                    {
                        car.Release();
                    }
                }
            }
            // Both lists are filled together, so lostNumbers and lostCars have matching entries.
            // With no accepted lost plate, lostCars keeps the RecogResult default.
            if (_libRunList.Count > 0)
            {
                result.lostNumbers = (string[])_libRunList.ToArray(typeof(string));
                _libRunList.Clear();
                result.lostCars = (CarDescription[])_carDescriptionList.ToArray(typeof(CarDescription));
                _carDescriptionList.Clear();
            }
            else
            {
                result.lostNumbers = null;
            }


            // A car in the zone with no corrected plate counts as an unknown car (the count is
            // unsigned, so <= 0 means 0). Within SilensTime seconds of a lost plate nothing is
            // written. Otherwise one record with the plate "|" is written and blocked for
            // following frames. For example, with SilensTime 5 and a loss at 12:00:00, a frame at
            // 12:00:03 writes nothing.
            if (zonesNumber > 0 && recognitionResults <= 0)
            {
                TimeSpan ts = new TimeSpan(0, 0, DBCarDispatcher.SilensTime);
                if (DateTime.Now <= _carLostLastTime + ts)
                {
                    _prevCarIsUnknown = false;
                }
                else
                {
                    if (!_prevCarIsUnknown)
                    {
                        CarDescription car = new CarDescription();
                        try
                        {
                            car.carNo = "|";
                            car.time = time;
                            car.timeOnLocalComputer = DateTime.Now;
                            car.channelName = this._channelName;
                            car.channelIndex = this._index;
                            car.carNoImage = null;
                            car.access = Access.Неизвестно;
                            car.carInfo = "Неопознаный автомобиль";
                            GroupDescription undefinedGroupDescription = DBCache.DefaultPolicyDscr;
                            car.groupDescription = undefinedGroupDescription;
                            if (frameBitmap == null)
                            {
                                car.carImage = BitmapCreator.CreateJpegBitmap(ref imageInfo);
                            }
                            else if (saved)
                                car.carImage = (Bitmap)frameBitmap.Clone();
                            else
                            {
                                car.carImage = frameBitmap;
                                saved = true;
                            }
                            // The unknown car always goes to the last-cars helper. If the default
                            // policy keeps images, the description itself is stored; otherwise a
                            // FieldsCopy is stored and released right after.
                            SetLastDescription_SendToNet(ref car);
                            CarDescription c;
                            if (undefinedGroupDescription.IsImageNeedSave)
                            {
                                c = car;
                            }
                            else
                            {
                                c = car.FieldsCopy();
                            }
                            try
                            {
                                AddCarToDatabase(c);
                            }
                            finally
                            {
                                if (!undefinedGroupDescription.IsImageNeedSave)
                                    c.Release();
                            }
                        }
                        finally
                        {
                            car.Release();
                        }
                        _prevCarIsUnknown = true;
                    }
                }

                // undefCar reports the condition even when the record was suppressed.
                result.undefCar = true;

            }
            else
            {
                result.undefCar = false;
                _prevCarIsUnknown = false;
            }

            // A frame bitmap not handed to any description is disposed here; a failure is only
            // logged.
            if (frameBitmap != null && !saved)
            {
                try
                {
                    frameBitmap.Dispose();
                }
                catch
                {
                    Log.AddString("Перехвачена ошибка при освобождения памяти в LibRun");
                }
            }
            if (ResultCame != null)
                ResultCame(ref imageInfo, result);
            _libRunList.Clear();
        }

        /// <summary>
        /// The dispatcher must exist. LibRun calls this only after its images-buffer check. Working
        /// mode stores the car; otherwise it is only raised as an event.
        /// </summary>
        public void AddCarToDatabase(CarDescription car)
        {
            if (_needSaveToDB)
            {
                _dbDispatcher.AddLostCar1(car);
            }
            else
            {
                _dbDispatcher.RaiseEvent(car);
            }
        }

        /// <summary>
        /// 384 pixels at 1 bit per pixel is 48 bytes per row, a multiple of four, so the 4608 plate
        /// bytes can be copied to Scan0 in one block.
        /// </summary>
        public static Bitmap CreateBinBitmap(byte[] bytes)
        {
            Bitmap outImg = new Bitmap(384, 96, PixelFormat.Format1bppIndexed);
            BitmapData data = outImg.LockBits(_s_binBitmapRect, ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            outImg.UnlockBits(data);
            return outImg;
        }

        /// <summary>
        /// Both helpers key the last-car state by _index, so each channel has its own last
        /// description.
        /// </summary>
        private bool IsNewDescription_SendToNet(ref CarDescription dsc)
        {
            bool res = LastCarsHelper.Instance.IsNewDescription(_index, ref dsc);
            return res;
        }

        private void SetLastDescription_SendToNet(ref CarDescription dsc)
        {
            LastCarsHelper.Instance.SetLastDescription(_index, ref dsc);
        }
        #endregion

        /// <summary>
        /// Recognizes one frame: its luma rows go to the library as the gray picture, with the
        /// frame's key in its first four bytes (a lost plate's full-frame image brings the key back,
        /// and the images buffer finds the frame by it), then LibRun collects the results.
        /// </summary>
        protected void RecognizeImageInternal(ref Domination.ImageInfo2 imageInfo, bool isNeedSaveToDisc)
        {
            if (!_isRun) return;
            // In these states the library is not run; LibRun is still called with index 0 so a
            // result goes out for the frame.
            if (_imagesBuffer == null || _s_RecognizeErrorThrown || !_s_started)
            {
                LibRun(ref imageInfo, ref _imageBytes, 0);
                return;
            }
            int width = (int)_width, height = (int)_height;
            for (int y = 0; y < height; y++)
            {
                // The three weights add up to 256, so the shift by 8 keeps the value in 0..255.
                // For example, white 255,255,255 gives 255. The weights are BT.601 luma with the
                // bytes in blue, green, red order, four bytes per pixel.
                if (imageInfo.colorModel == Domination.ColorModel.RGB)
                {
                    for (int x = 0, s = y * imageInfo.pitch; x < width; x++, s += 4)
                        _imageBytes[y * width + x] = (byte)((imageInfo.data[s] * 29 + imageInfo.data[s + 1] * 150 + imageInfo.data[s + 2] * 77) >> 8);
                }
                else
                {
                    // the other colour models begin with the full luma plane
                    Buffer.BlockCopy(imageInfo.data, y * imageInfo.pitch, _imageBytes, y * width, width);
                }
            }
            // This key is passed to LibRun, which stores a kept frame in the images buffer under
            // it.
            uint imageIndex = KeyCreator.EnterKey(_imageBytes);

            // The same static lock covers the run and the result read, so another channel cannot
            // run between them.
            lock (_s_syncRecognize)
            {
                // The array is pinned so the garbage collector cannot move it during the native
                // call; it is unpinned in finally even when the call throws.
                GCHandle picture = GCHandle.Alloc(_imageBytes, GCHandleType.Pinned);
                try
                {
                    Library.CFCHRun((uint)_channelNumber, picture.AddrOfPinnedObject(), _runMode);
                }
                catch (Exception e)
                {
                    _s_RecognizeErrorThrown = true;
                    throw new RecognizeException(_channelNumber, "CFCHRun", e);
                }
                finally
                {
                    picture.Free();
                }
                LibRun(ref imageInfo, ref _imageBytes, imageIndex);
            }
        }

        /// <summary>
        /// The first frame always triggers SetupChannel, because the stored size starts at zero; a
        /// later size change reallocates buffers and restarts the channel before the subclass sees
        /// the frame.
        /// </summary>
        public void AddImage(ref Domination.ImageInfo2 imageInfo)
        {
            if (imageInfo.width != _width || imageInfo.height != _height)
            {
                SetupChannel((uint)imageInfo.width, (uint)imageInfo.height, ref imageInfo);
            }
            OnAddImage(ref imageInfo);
        }

        /// <summary>
        /// The subclass chooses per frame between RecognizeImageInternal and
        /// SendImageWithoutRecognize.
        /// </summary>
        protected abstract void OnAddImage(ref Domination.ImageInfo2 imageInfo);

        /// <summary>
        /// Sends an empty result for this channel so listeners still get one result per frame
        /// without recognition.
        /// </summary>
        protected void SendImageWithoutRecognize(ref Domination.ImageInfo2 info)
        {
            if (ResultCame != null)
            {
                RecogResult recogResult = new RecogResult(_index);
                ResultCame(ref info, recogResult);
            }
        }

        protected void SendImageWithoutRecognize(ref Domination.ImageInfo2 info, RecogResult res)
        {
            ResultCame?.Invoke(ref info, res);
        }

        #region Misq

        /// <summary>
        /// Starts at 704 * 576 * 3 = 1216512 bytes. DrawGrayBitmap replaces it with a larger array
        /// when an image needs more and never shrinks it.
        /// </summary>
        private byte[] _tempGrayData = new byte[704 * 576 * 3];

        /// <summary>
        /// Expands each gray byte into three equal bytes for a 24-bit bitmap and writes width *
        /// height * 3 bytes in one copy. For example, a 96x24 plate is 2304 bytes in and 6912 bytes
        /// out.
        /// </summary>
        private Bitmap DrawGrayBitmap(ref byte[] grayData, int width, int height)
        {
            Bitmap curimage = new Bitmap(width, height);
            Rectangle rect = new Rectangle(0, 0, width, height);
            BitmapData bdata = curimage.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            int length = width * height * 3;
            if (_tempGrayData.Length < length)
            {
                _tempGrayData = new byte[length];
            }
            for (int i = 0; i < width * height; i++)
            {
                _tempGrayData[3 * i] = grayData[i];
                _tempGrayData[3 * i + 1] = grayData[i];
                _tempGrayData[3 * i + 2] = grayData[i];
            }
            Marshal.Copy(_tempGrayData, 0, bdata.Scan0, length);
            curimage.UnlockBits(bdata);
            return curimage;
        }
        #endregion
    }
}
