using System;
using System.Collections.Generic;
using System.Net;
using Domination.Drawing;
using Domination.Net;
using macros;
using vi;
using HWControllers;
using packetParser;
using Buffers;

namespace Clients
{
    /// <summary>
    /// Minimal command channel shared by connections to a server or a player.
    /// </summary>
    public interface ICommander
    {
        bool Connected { get; }
        bool LoggedIn { get; }
        ВерсияСервера Version { get; }
        /// <summary>
        /// The command byte selects the operation; its argument goes as a string.
        /// </summary>
        void SendCommand(byte command, string str);

        /// <summary>
        /// Same as SendCommand, but the argument is raw bytes for player commands.
        /// </summary>
        void SendPlayerCommand(byte command, byte[] data);
    }

    /// <summary>
    /// Универсальный интерфейс подприсоединения к серверу
    /// </summary>
    public interface ISubscriber : ICommander
    {
        event TStreamClient.OnAcceptCallback OnClientLogin;
        event OnDeniedCallback OnAccessDeniedCallback;

        /// <summary>
        /// Access level granted to the logged-in user.
        /// </summary>
        int UserLevel { get; }

        /// <summary>
        /// True while a connection attempt is in progress, before Connected is reached.
        /// </summary>
        bool Connecting { get; }

        void Open();
        void Disconnect();
    }

    /// <summary>
    /// Интерфейс, обеспечиваюший отправку кадров в сетевое потоке на сервер или плеер
    /// </summary>
    public interface IVideoClient
    {
        Decoders.CamerasDecoders ServerDecoders { get; set; }
        int SourceNo { get; }
        bool ПолучаемКадрыПоЗапросу { get; }
    }


    /// <summary>
    /// Subscription to a camera stream: request, acknowledge and hang detection.
    /// </summary>
    public interface IVideoClientSubscribeLogic
    {
        void Dispose();
        void Clear();

        bool RequestedStreamVideo { get; }

        /// <summary>
        /// Time gap setting for the subscription.
        /// </summary>
        int Timegap { get; set; }
        /// <summary>
        /// Selects the camera's secondary stream instead of the main one.
        /// </summary>
        bool SubStream { get; set; }

        /// <summary>
        /// Acknowledges receipt of the I-frame with the given number.
        /// </summary>
        void SendIFrameAck(uint iFrameNum);

        void OnПолучилиКадр(Buffers.TBuffer buffer);
        void OnGettingAnyData();

        /// <summary>
        /// Takes the current tick and reports whether the stream is considered hung.
        /// </summary>
        bool Зависли(int tick);

        void Subscribe();
        void Unsubscribe();
        string GetDiagnosticInfo();
    }

    /// <summary>
    /// Интерфейс описывает серверную сторону системы. 
    /// </summary>
    public interface IServer
    {
        Decoders.CamerasDecoders Decoders { get; set; }
    }

    /// <summary>
    /// Интерфейс описывает клиентскую часть системы. При этом не важно к чему подключается клиент: к серверу или плееру.
    /// Плеер так же является клиентом, так как подключается к серверу как TVideoClient.
    /// </summary>
    public interface IPlayer : IOutputManager, ITimeService
    {
        /// <summary>
        /// Host this player is connected to.
        /// </summary>
        Domination.Net.Host Host { get; }

        TimeSpan ПрошлоВремениСПредыдущегоAddFile { get; }
        /// <summary>
        /// Запущен ли процесс, выкачивания кадров с сервера
        /// </summary>
        bool ReadyToPlay { get; }
        THWControllerList ControllerList { get; }
        /// <summary>
        /// Версия с сервера выяснена
        /// </summary>
        ВерсияСервера Version { get; }
        /// <summary>
        /// Filter for archive playback; filter2 is a second form set separately through SetFilter2.
        /// </summary>
        SStorageFilter filter { get; set; }
        SStorageFilter2 filter2 { get; }
        void SetFilter2();
        СостояниеПлеераEnum СостояниеПлеера { get; set; }
        /// <summary>
        /// Write-only: while set, filter changes are held back instead of being sent at once.
        /// </summary>
        bool ОткладыватьПосылкуФильров { set; }
        Decoders.CamerasDecoders Decoders { get; set; }
        int PlaySpeed { get; set; }
        /// <summary>
        /// Number of the camera whose delta frames are played.
        /// </summary>
        int КамераСДельтаКадрами { get; set; }
        /// <summary>
        /// Current playback position.
        /// </summary>
        uint ПозицияПлеера { get; set; }
        void SetFrameDownCounter();
        int FrameDownCounter { get; }
        void InvokeOnPlayerPosCallback();

        event OnPosCallback OnPlayerPosCallback;
        event OnLogCallback OnLogEventCallback;

        event Action<Connections.TClient, VideoAnalyticsEvent> VideoAnalytics;

        /// <summary>
        /// Sets the number of seconds to skip during playback.
        /// </summary>
        void SetSkipSec(int skipsec);
        /// <summary>
        /// Список настроек кодеков каждой камеры
        /// </summary>
        Codecs.ICodecSetting[] CodecSettings { get; }
        /// <summary>
        /// Список записей за все число
        /// </summary>
        StorageItemRecordCollection DaysList { get; }
        /// <summary>
        /// Список записей за день
        /// </summary>
        StorageItemRecordCollection DayList { get; }
        /// <summary>
        /// Индекс дня DayList по отношению к DaysList
        /// </summary>
        int DayOfDayList { get; }
        /// <summary>
        /// Направление, в котором проигрывается плеер
        /// </summary>
        sbyte Direction { get; }
        /// <summary>
        /// Сообщаем плееру выбираем или нет камеру
        /// </summary>
        /// <param name="camno">Номер камеры</param>
        /// <param name="selected">Выбрано?</param>
        /// <param name="motionOnly">Кадры с движением</param>
        /// <param name="alarmOnly">Кадры с тревогой</param>
        /// <param name="analyticsOnly">Кадры с видеоаналитикой</param>
        void SelectCamera(int camno, bool selected, bool motionOnly, bool alarmOnly, bool analyticsOnly);
        /// <summary>
        /// выбран канал для трансляции аудио с сервера
        /// </summary>
        void SelectAudio(AudioChannel channel, bool selected);
        /// <summary>
        /// выбор HW 
        /// </summary>
        void SelectHW(bool selected);
        /// <summary>
        /// выбор лога 
        /// </summary>
        void SelectLog(bool selected);
        void SetFilter();
        void GetDaysList();
        /// <summary>
        /// Loads the records of one day; the index refers to a day in DaysList, and DayOfDayList
        /// keeps it.
        /// </summary>
        void GetDayList(int day_index);
        /// <summary>
        /// Перейти к кадру
        /// </summary>
        /// <param name="timepos">кол-во секунд</param>
        void Rewind(int timepos);
        /// <summary>
        /// Starts playback in the given direction; useFilterAsIs selects whether the current filter
        /// is used unchanged.
        /// </summary>
        void Play(sbyte direction, bool useFilterAsIs);
        bool NeedDecode { get; set; }
        bool CameraSelected(int camno);
        bool SoundSelected(AudioChannel channel);
        bool HWSelected();
        bool LogSelected();
        bool IsAnalyticsSelected { get; }
        /// <summary>
        /// Режим экспорта (используется проигрывание кадров IFrames|AllFrames - без декомпрессиит.д.)
        /// </summary>
        ExportModeEnum ExportMode { get; set; }

        /// <summary>
        /// Вызывающий объект, который отображает кадры из потоков
        /// </summary>
        IOutputManager OutputManager { get; set; }

        /// <summary>
        /// One bit per camera marking whether its frames must be decoded.
        /// </summary>
        System.Collections.BitArray CamNeedDecodeMask { get; }
        Decoders.DecodeStatistic GetStatistic(int camNo);

        Connections.IBuffersManager BuffersManager { get; set; }
        /// <summary>
        /// Приостановка подтверждения о приходе кадров.Актуально во время скачивания большого файла.
        /// </summary>
        void SuspendACK();
        /// <summary>
        /// Возобновление подтверждения о приходе кадров.
        /// </summary>
        void ResumeACK();

        PlayerListContext PlayerListContext { get; }
    }

    /// <summary>
    /// ВыкачиваемМусор is a third state besides Play and Stop.
    /// </summary>
    public enum СостояниеПлеераEnum { Play, Stop, ВыкачиваемМусор, Остановлен = Stop, Подключён = Play }

    public delegate void OnImageCallback(Connections.TClient sender, Buffers.TBuffer Buffer);
    public delegate bool OnNewValueCallback(string name, string value);
    public delegate void OnReadyCallback(Connections.TTCPClient client);
    public delegate void OnDeniedCallback(Connections.TTCPClient client);
    public delegate void OnLogCallback(Connections.TClient client, LogEventArgs args);
    public delegate void DetectorDataReadedHandler(byte camno, byte timezone, byte[] mask);
    public delegate void OnPosCallback(IPlayer player, int pos);
    /// <summary>
    /// Reports changed records for a time range with its alarm, motion, record and sound values.
    /// </summary>
    public delegate void OnChangeRecordsCallback(object sender, uint time, uint duration, uint alarm, uint motion, uint record, byte sound, uint ex_sound);
    public delegate void OnDaysListCallback(IPlayer player);
    public delegate void OnDayListCallback(IPlayer player);

    public interface IOutputManager
    {
        void OnLogEvent(Connections.IStreamClient client);
        void OnHWevent(Connections.IStreamClient client);
    }

    /// <summary>
    /// UDP channel for server discovery and remote network and time setup.
    /// </summary>
    public interface IUDPClient : IDisposable
    {
        event TUDPClient.OnPacketCallback OnPacketReadCallback;
        event EventHandler ServersRequest;
        void Hello();
        /// <summary>
        /// Sends network settings to the server with the given identifier; login and password go
        /// with the request.
        /// </summary>
        void NetIPCfg(string login, string password, string server_inn, string ip, string mask);
        void TimeCfg(string login, string password, int time);
        /// <summary>
        /// Returns true and sets IPFound when a free address is found.
        /// </summary>
        bool SearchFreeIPAddress(out string IPFound);
        /// <summary>
        /// Announces this host on the given port with its identifier.
        /// </summary>
        void HereIam(int port, string inn);
        System.Net.IPAddress IP { get; }
    }

    public interface IICMP : IDisposable
    {
        /// <summary>
        /// Pings the address n times and returns an integer result.
        /// </summary>
        int ping(string address, int n);
    }

    /// <summary>
    /// Интерфейс управления хранилищем.
    /// </summary>
    public interface IStorageReader
    {
        void Destroy();
        /// <summary>
        /// Fills the header and the buffer pointer; stop and time position come back through the
        /// ref arguments.
        /// </summary>
        int GetNewFrame(byte[] header, ref IntPtr buffer, ref byte stopptr, ref int timeposptr);
        TPacket GetNewFrame(ref byte stop);
        void SetDirection(sbyte direction);
        void Rewind(int timepos);
        void SetFilter(ref SStorageFilter filter);
        void GetDaysList(StorageItemRecordCollection daysList);
        /// <summary>
        /// Fills dayList with the records of the day at dayIndex and returns an integer result.
        /// </summary>
        int GetSpecificDayList(int dayIndex, ref StorageItemRecordCollection dayList);
        void SetFilter2(ref byte[] ptr);
    }

    public delegate void ReadConfigurationDelegate(string property, string value);

    /// <summary>
    /// None plays normally; IFrames and AllFrames choose which frames go out during export. The
    /// later members are the other names the callers give the same modes.
    /// </summary>
    public enum ExportModeEnum
    {
        None,
        IFrames,
        AllFrames,
        NotExporting = None,
        No = None,
        обычный = None,
        Some_iFramesAndDeltasBeatween = None,
        экспортРежим = AllFrames,
    }    
    
    /// <summary>
    /// Интерфейс работы хранилища кадров.
    /// </summary>
    public interface IStorageFolder
    {
        /// <summary>
        /// Raised when an index file is added to the storage at the given path.
        /// </summary>
        event Action<StorageIndexFileName,Domination.Net.PathString> AddFile;
        event Action<StorageIndexFileName, Domination.Net.PathString> RemoveFile;

        /// <summary>
        /// The folder of the storage.
        /// </summary>
        Domination.Net.PathString Folder { get; }

        /// <summary>
        /// Текущие сегменты хранилища
        /// </summary>
        IEnumerable<vi.Storage.StorageSegmentFilesInfo> Segments { get; }

        /// <summary>
        /// Reader-writer lock for access to Segments.
        /// </summary>
        vi.NamedReaderWriterLock SyncRoot{ get;}

        /// <summary>
        /// Версия снимка Segments
        /// </summary>
        uint Version { get; }

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="cancellationToken">используется для отмены файлов таймстемпов выполняемых длительное время</param>
        void Init(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Ищет и возвращает самый древний сегмент в хранилище. 
        /// </summary>
         vi.Storage.StorageSegmentFilesInfo FindTheEarliestSegment();
    }

    /// <summary>
    /// Интерфейс описывает менеджер <see cref="IStorageFolder"/> . 
    /// <see cref="IStorageFolder"/> содержит информацию о сегментах хранилища.
    /// Хранилище обновляет объекты при записи и удалении из хранилища файлов
    /// </summary>
    public interface IStorageFolderManager:IDisposable
    {
        /// <summary>
        /// Возвращает <see cref="IStorageFolder"/> соответствующие <paramref name="path"/>
        /// </summary>       
        System.Threading.Tasks.Task<IStorageFolder> Acquire(Domination.Net.PathString path);

        /// <summary>
        /// Вызывается перед удалением хранилища
        /// </summary>       
        void RemoveFile(vi.Storage.StorageSegmentFilesInfo filesInfo ,Domination.Net.PathString storagePath);

     
        /// <summary>
        /// Вызывается после записи хранилища
        /// </summary>
        void AddFile(vi.Storage.StorageSegmentFilesInfo filesInfo, Domination.Net.PathString storagePath);

        /// <summary>
        /// Вызывается перед удалением хранилища
        /// </summary>
        void Reset(Domination.Net.PathString pathString);

        /// <summary>
        /// File system access used by the manager.
        /// </summary>
        vi.Storage.IFileSystemService FileSystem { get; }
    }

    public delegate void ShowErrorMessageHandler(string msg);

    public delegate void RecieveDiskInfoHandler(TControlClient sender, List<DiskInfo> info);
    public delegate void RecieveArecaInfoHandler(TControlClient sender, ArecaInfo arecaInfo);
    public delegate void RecieveDiskOperationProgressValueHandler(TControlClient sender, int time);
    public delegate void RecieveOnvifAnswerHandler(TControlClient sender, OnvifCommandsPacket commandsPacket);
    public delegate void RecievePTZ3AnswerHandler(TControlClient sender, PTZ3CommandsPacket commandsPacket);
    public delegate void MacrosListChangedHandler(TControlClient sender, IEnumerable<packetParser.SMacrosHeader> macrosList);
    public delegate void MacrosChangedHandler(TMacros macros);
    public delegate void EventListChangedHandler(TControlClient sender, IEnumerable<packetParser.SEvent> eventsList);
}
