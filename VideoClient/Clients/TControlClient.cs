/*
 * A TCP control connection to a video server. It logs in, mirrors the server's settings in a
 * locked string dictionary and turns incoming packets into events. OnPacketRead takes each packet
 * from OutBuffer and routes text packets to OnSignal or OnValue, and binary ones to decoders for
 * controllers, macros, event lists, detector masks, disks, clients and more, then releases the
 * buffer. Settings arrive as "value name=val" lines or in one AllSettings packet; both are quoted,
 * renamed and cached, then passed to OnReply. A "time" reply with at least five cached values sets
 * ValueListReady and raises Ready; this flag gates most signals and is cleared on disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Buffers;
using commonUtils;
using Connections;
using Decoders;
using Domination.Net;
using Domination.Utils;
using HWControllers;
using macros;
using packetParser;
using vi;

namespace Clients
{
    /// <summary>
    /// Класс реализует методы работы клиента с сервером
    /// </summary>
    public class TControlClient : TTCPClient
    {
        /// <summary>
        /// Размер маски детектора
        /// </summary>
        public const int РАЗМЕР_МАСКИ_ДЕТЕКТОРА = 0x1B0;

        /// <summary>
        /// Контроллеры видеосистемы
        /// </summary>
        THWControllerList ControllerList;

        /// <summary>
        /// Получено ли время от сервера
        /// </summary>
        public bool TimeResponse;

        /// <summary>
        /// Нужно ли выполнить самопроверку
        /// </summary>
        public bool SelfCheckNeeded;

        /// <summary>
        /// Кеш значений с сервера
        /// </summary>
        Dictionary<string, string> ValueList;

        /// <summary>
        /// Закончена ли инициализация списка значений
        /// </summary>
        public bool ValueListReady;

        /// <summary>
        /// Guards ValueList; every get, set, delete, clear, mask delete and export below takes this
        /// lock, so settings can be read from other threads while packets update them.
        /// </summary>
        readonly object ValueList_SyncRoot = new object();

        /// <summary>
        ///  Макросположения
        /// </summary>
        public List<SMacrosHeader> MacrosList { get; } = new List<SMacrosHeader>();

        /// <summary>
        /// Список событий
        /// </summary>
        public List<SEvent> EventList = new List<SEvent>();

        /// <summary>
        /// Taken by SetEventList for the whole time EventList is encoded and sent.
        /// </summary>
        readonly NamedObject EventList_SyncRoot = new NamedObject("EventList_SyncRoot");

        /// <summary>
        /// Текущий макрос
        /// </summary>
        public TMacros CurMacros = new TMacros();

        /// <summary>
        /// The time of recieve longtermhd_lib unmount
        /// </summary>
        public DateTime DiskUnmountRecieveTime = DateTime.MinValue;

        /// <summary>
        /// Mount/unmount HDD or perform disk format
        /// </summary>
        public bool WaitRmountSignal;

        /// <summary>
        /// Set by each "rmfile" signal to the adjusted time of the removed file in the older
        /// file-name format, or to 0 when the name can't be parsed or uses the Max32Cams format.
        /// </summary>
        public uint ErasePosition;

        public THWControllerList controllerList
        {
            get
            {
                return ControllerList;
            }
        }

        protected ILogSystem logSystem;
        /// <summary>
        /// Local clock reading taken when the last "time" reply arrived; Now adds the time elapsed
        /// since then to the server's time.
        /// </summary>
        private DateTime времяПолученияВремени = DateTime.MinValue;

        public DateTime Now
        {
            get
            {
                // Stays MinValue until a "time" reply whose value parses as an integer has come
                // in.
                if (!_lastRecivedTimeSec.HasValue)
                    return DateTime.MinValue;

                var elapsed = DateTime.Now.Subtract(времяПолученияВремени);
                // The server time index plus TimeOffset is converted to a DateTime and then
                // advanced by local time passed since the reply; a reply 30 s old gives that
                // converted time plus 30 s.
                return Utils.TimeConverter.timeIndex2time(_lastRecivedTimeSec.Value + TimeOffset).Add(elapsed);
            }
        }

        /// <summary>
        /// Версия сервера
        /// </summary>
        public ВерсияСервера Version { get; private set; }

        public TunnelsCollection Tunnels { get; private set; }

        /// <summary>
        /// Known records
        /// </summary>
        readonly StorageItemRecordCollection knownRecords = new StorageItemRecordCollection();

        /// <summary>
        /// Все файлы срабатываний
        /// </summary>
        public IEnumerable<StorageItemRecord> KnownRecords
        {
            get
            {
                using (var lock1 = ReadLock.Lock(knownRecords.Lock))
                {
                    // Copies the records under the read lock, so callers enumerate a snapshot that
                    // later addfile and rmfile signals do not change.
                    return knownRecords.ToArray();
                }
            }
        }

        /// <summary>
        /// Target of "addfile" signals through ProcessFileValue: the record is added under the
        /// write lock, and AddFile is raised only after the lock is released.
        /// </summary>
        private void AddFileInternal(object sender, uint time, uint duration, uint alarm, uint motion, uint record, byte sound, uint ex_sound)
        {
            using (var lock1 = WriteLock.Lock(knownRecords.Lock))
            {
                knownRecords.Add(new StorageItemRecord((int)time, (int)duration, alarm, motion, record, sound, ex_sound));
            }
            if (AddFile != null) AddFile(sender, time, duration, alarm, motion, record, sound, ex_sound);
        }

        /// <summary>
        /// Target of "rmfile" signals; a new record built from the same fields is handed to Remove,
        /// and RemoveFile is raised after the lock is released.
        /// </summary>
        private void RemoveFileInternal(object sender, uint time, uint duration, uint alarm, uint motion, uint record, byte sound, uint ex_sound)
        {
            using (var lock1 = WriteLock.Lock(knownRecords.Lock))
            {
                knownRecords.Remove(new StorageItemRecord((int)time, (int)duration, alarm, motion, record, sound, ex_sound));
            }
            if (RemoveFile != null) RemoveFile(sender, time, duration, alarm, motion, record, sound, ex_sound);
        }

        public override bool IsDecodeBuffersSharedBetweenChanels => false;

        public override DecodeStatistic GetDecodeStatistic(int camIndex)
        {
            // Returns the empty statistic for every camera index.
            return DecodeStatistic.Empty;
        }

        public override void OnAcceptFailed()
        {
            AcceptFailed?.Invoke(this);
        }
        public override void OnConnected(string errorMessage)
        {
            // The base handling runs first, so ConnectionAttemptCompleted handlers see the state
            // it leaves behind.
            base.OnConnected(errorMessage);
            ConnectionAttemptCompleted?.Invoke(this);
        }

        /// <summary>
        /// Инициализировать экземпляр
        /// </summary>
        public unsafe TControlClient(NetAddress host, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(host, memoryWatcher)
        {
            // A fresh client starts with a default version and an empty, not-ready cache;
            // OnDisconnected restores the same default Version and readiness.
            Version = new ВерсияСервера();
            ValueList = new Dictionary<string, string>();
            ValueListReady = false;

            ControllerList = new THWControllerList();
            this.logSystem = logSystem;

            // ClientsInfo gets a request callback that sends COMMAND_GET_CLIENTLIST, and hands
            // back setConnectedClients, which OnClientList calls with each parsed list.
            ClientsInfo = ServerObjectsCollection<ConnectedClientInfo>.Create(() =>
            {
                SendPlayerCommand(commandConsts.COMMAND_GET_CLIENTLIST, null, 0);
            }, out setConnectedClients);
            Tunnels = new TunnelsCollection(Host);
        }

        /// <summary>
        /// Запросить список макросов
        /// </summary>
        public unsafe void GetMacrosList()
        {
            // The answer comes back as a ptMacrosList packet, which OnPacketRead decodes into
            // MacrosList before raising MacrosListChanged.
            SendPlayerCommand(commandConsts.COMMAND_GET_MACROSLIST, null, 0);
        }

        /// <summary>
        /// Запросить содержимое макроса
        /// </summary>
        /// <param name="index"></param>
        public unsafe void GetMacros(int index)
        {
            // Sends the 4 bytes of the int index in the machine's byte order, read straight from
            // its stack address; the reply is a ptMacros packet loaded into CurMacros.
            SendPlayerCommand(commandConsts.COMMAND_MACROS_GET, (byte*)&index, 4);
        }

        /// <summary>
        /// Удаление макроса
        /// </summary>
        /// <param name="id"></param>
        public unsafe void DeleteMacros(int id)
        {
            // Deletion sends only the 4-byte id with COMMAND_MACROS_SET, the same command
            // SetMacros uses for a whole compiled macro.
            SendPlayerCommand(commandConsts.COMMAND_MACROS_SET, (byte*)&id, 4);
        }

        /// <summary>
        /// Передать макрос на сервер
        /// </summary>
        public void SetMacros(bool удаляем)
        {
            // Asm compiles CurMacros, with the delete flag, into CompiledMacros; that array is
            // then pinned and sent with CompiledMacrosSize bytes.
            CurMacros.Asm(удаляем);
            unsafe
            {
                fixed (byte* pData = CurMacros.CompiledMacros)
                    SendPlayerCommand(commandConsts.COMMAND_MACROS_SET, pData, CurMacros.CompiledMacrosSize);
            }
            //если не было запроса на удаление
            if (!удаляем)
                проверитьИмяМакросаИПодновитьЕслиНужно();
        }

        /// <summary>
        /// Keeps the cached caption in MacrosList in step with a macro just sent. The header is
        /// replaced at the same index, so the list order is kept, and only id and caption are
        /// carried over.
        /// </summary>
        private void проверитьИмяМакросаИПодновитьЕслиНужно()
        {
            var index = MacrosList.FindIndex(h =>
                            h.macros_id == CurMacros.macros_id);
            if (index < 0)//если нет, то выходим
                return;
            //если нашли, то сравним имена и если они различаются, то обновим их.
            var item = MacrosList[index];
            if (item.caption == CurMacros.caption)//если имена совпадают, то нет смысла в обновлении
                return;//выходим
            item = new SMacrosHeader()
            {
                macros_id = CurMacros.macros_id,
                caption = CurMacros.caption
            };
            MacrosList.RemoveAt(index);//удаляем старое значение
            MacrosList.Insert(index, item);//вставлям новое
        }

        /// <summary>
        /// Запросить установку списка событий
        /// </summary>
        public unsafe void SetEventList()
        {
            byte[] buffer;
            // The packet size is the event count times the unmanaged size of SEvent; an empty list
            // gives 0.
            var packetSize = EventList.Count * sizeof(SEvent);

            // At least one byte is allocated so the fixed statement gets a real pointer even for
            // an empty list, while packetSize 0 is still what gets sent.
            buffer = new byte[packetSize > 0 ? packetSize : 1];
            using (var lock1 = TimedLock.Lock(EventList_SyncRoot))
            {

                fixed (byte* dest = buffer)
                {
                    TMacros.EncodeEventList(dest, EventList);

                    // Encoding and sending both happen inside the lock, so code that also takes
                    // EventList_SyncRoot can't change EventList in between.
                    SendPlayerCommand(commandConsts.COMMAND_SET_EVENTLIST, dest, packetSize);
                }
            }
        }

        /// <summary>
        /// Запросить список событий
        /// </summary>
        public unsafe void GetEventList()
        {
            // The reply is a ptEventList packet, decoded into EventList in OnPacketRead.
            SendPlayerCommand(commandConsts.COMMAND_GET_EVENTLIST, null, 0);
        }
        //запросить информацию о дисках
        public unsafe void GetDiskInfo()
        {
            // The reply is a ptDiskInfo packet handled by OnRecieveDiskInfo.
            SendPlayerCommand(commandConsts.COMMAND_GET_DISKINFO, null, 0);
        }

        public void showErrorMessage(string msg)
        {
            if (InvokeShowErrorMessage != null)
                InvokeShowErrorMessage(msg);
        }

        /// <summary>
        /// Asks for the mask of the built-in motion detector of a camera in a time zone; it comes
        /// back as a ptDetector packet (DetectorDataReaded).
        /// </summary>
        public unsafe void GetDetector(byte camno, byte timezone)
        {
            // Two-byte request: the camera number, then the time zone.
            byte* buffer = stackalloc byte[2];
            buffer[0] = camno;
            buffer[1] = timezone;
            SendPlayerCommand(commandConsts.COMMAND_GET_DETECTOR, buffer, 2);
        }

        public unsafe void SetDetector(byte camno, byte timezone, byte[] mask)
        {
            // Layout is the camera, the time zone, then the 0x1B0 (432) byte mask. A shorter mask
            // leaves the tail zero, and a longer one makes CopyTo throw.
            var buffer = new byte[РАЗМЕР_МАСКИ_ДЕТЕКТОРА + 2];

            buffer[0] = camno;
            buffer[1] = timezone;
            mask.CopyTo(buffer, 2);

            fixed (byte* ptr = buffer)
                SendPlayerCommand(commandConsts.COMMAND_SET_DETECTOR, ptr, 2 + РАЗМЕР_МАСКИ_ДЕТЕКТОРА);
        }

        /// <summary>
        /// A ptDetector payload has the same layout: bytes 0 and 1 are the camera and time zone,
        /// and the 432 bytes after them are the mask.
        /// </summary>
        protected virtual void OnDetector(byte[] buffer)
        {
            var mask = new byte[РАЗМЕР_МАСКИ_ДЕТЕКТОРА];
            Array.Copy(buffer, 2, mask, 0, РАЗМЕР_МАСКИ_ДЕТЕКТОРА);

            if (DetectorDataReaded != null)
                DetectorDataReaded(buffer[0], buffer[1], mask);
        }

        /// <summary>
        /// Last server time index from a "time" reply; null until one parses as an integer.
        /// </summary>
        private int? _lastRecivedTimeSec;

        protected virtual void OnReady()
        {
            // Old settings are migrated before Ready is raised, so Ready handlers see the migrated
            // keys.
            TransformOldSettings();

            if (Ready != null)
                Ready(this);
        }

        /// <summary>
        /// Runs only for ProtocolVersion 1. For each user whose level is below the current user's,
        /// the camera-wide and sound-wide deny flags are moved to per-item keys, both locally and
        /// on the server.
        /// </summary>
        private void TransformOldSettings()
        {
            if (Version.ProtocolVersion == 1)
            {
                int userCount;
                // Without a numeric security.users value there is nothing to migrate.
                if (!int.TryParse(GetStrValue("security.users"), out userCount))
                    return;

                for (int i = 0; i < userCount; i++)
                {
                    var val = GetStrValue(string.Format("security.user.[{0}].accesslevel", i));
                    int accesslevel;
                    if ((val != null)
                        && int.TryParse(val, out accesslevel)
                        && CalcUserLevel(accesslevel) < UserLevel)
                    {
                        TransformSetting("security.user.[{0}].deny.camera.read", "security.user.[{0}].deny.camera.[{1}].read", i);
                        TransformSetting("security.user.[{0}].deny.camera.write", "security.user.[{0}].deny.camera.[{1}].write", i);
                        TransformSetting("security.user.[{0}].deny.camera.play", "security.user.[{0}].deny.camera.[{1}].play", i);
                        TransformSetting("security.user.[{0}].deny.camera.ptz", "security.user.[{0}].deny.camera.[{1}].ptz", i);

                        TransformSetting("security.user.[{0}].deny.sound.read", "security.user.[{0}].deny.sound.[{1}].read", i);
                        TransformSetting("security.user.[{0}].deny.sound.write", "security.user.[{0}].deny.sound.[{1}].write", i);
                        TransformSetting("security.user.[{0}].deny.sound.play", "security.user.[{0}].deny.sound.[{1}].play", i);
                        TransformSetting("security.user.[{0}].deny.sound.ptz", "security.user.[{0}].deny.sound.[{1}].ptz", i);
                    }
                }
            }
        }

        private void TransformSetting(string oldSettingNamePattern, string newSettingNamePattern, int userIndex)
        {
            // Only item 0 of the new pattern is filled. For user 2, camera read goes from
            // security.user.[2].deny.camera.read to security.user.[2].deny.camera.[0].read.
            var newKey = string.Format(newSettingNamePattern, userIndex, 0);
            var oldKey = string.Format(oldSettingNamePattern, userIndex);

            var oldValue = GetStrValue(oldKey);
            var newValue = GetStrValue(newKey);

            // Migrates only when the old key exists and the new one doesn't, so running it a
            // second time changes nothing.
            if ((oldValue != null)
                && (newValue == null))
            {
                // A "0" flag isn't copied, but the old key is still deleted below.
                if (oldValue != "0")
                {
                    SetValue(newKey, oldValue);
                    // Command 1 carries a name=value pair, as importConfiguration also sends;
                    // command 3 below carries only the old key.
                    SendCommand(1, newKey + "=" + oldValue);
                }

                SendCommand(3, oldKey);
            }
        }

        /// <summary>
        /// Добавить контроллер
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public THWController AddHWController(byte addr, EHWType type)
        {
            // The subscription id is 401 plus the address, so address 5 gives 406; nothing is sent
            // when AddController returns null.
            var ctrl = ControllerList.AddController(addr, type);

            if (ctrl != null)
                SendCommand(11, String.Format("{0}", 401 + addr));  // подписаться на контроллер

            return ctrl;
        }

        /// <summary>
        /// Удалить контроллер
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public void RemoveHWController(byte addr)
        {
            // Sends the unsubscribe only when the list actually held that address.
            if (ControllerList.RemoveController(addr))
                SendCommand(12, String.Format("{0}", 401 + addr));  // отписаться от контроллера
        }

        /// <summary>
        /// Отписаться от всех контроллеров
        /// </summary>
        public void RemoveAllHWControllers()
        {
            // Runs under the list's lock. While disconnected nothing is sent, but the list is
            // still cleared.
            using (var lock1 = TimedLock.Lock(ControllerList.SyncRoot))
            {
                if (Connected)
                    foreach (THWController ctrl in ControllerList)
                        SendCommand(12, String.Format("{0}", 401 + ctrl.Addr));  // отписаться от контроллера

                ControllerList.Clear();
            }
        }

        /// <summary>
        /// Подписаться на все контроллеры
        /// </summary>
        public void ReSubscribeAllHWControllers()
        {
            // Resends a subscription for every listed controller under the list's lock; nothing is
            // sent while disconnected.
            using (var lock1 = TimedLock.Lock(ControllerList.SyncRoot))
            {
                if (Connected)
                    foreach (THWController ctrl in ControllerList)
                        SendCommand(11, String.Format("{0}", 401 + ctrl.Addr));  // подписаться на контроллер
            }
        }

        /// <summary>
        /// Сигнал о результате процесса регистрации
        /// </summary>
        /// <param name="access_level"></param>
        protected virtual void OnLogin(int access_level)
        {
            // Access level 0 means the login was refused: the user level drops to 0 and
            // OnLoginDeniedCallback fires.
            if (access_level == 0)
            {
                UserLevel = 0;
                if (OnLoginDeniedCallback != null)
                    OnLoginDeniedCallback(this);
            }
            else
            {
                // When GetGateway returns a gateway, the connection is made through it instead,
                // and no settings are requested or LoginCompleted raised here.
                var gateway = GetGateway();
                if (gateway != null)
                {
                    ConnectThroughGateway(gateway);
                }
                else
                {
                    UserLevel = CalcUserLevel(access_level);
                    // server.caption.text is removed from the cache before settings are requested,
                    // so the caption comes from the new replies.
                    DeleteValue("server.caption.text");
                    AcquireSettings();

                    if (LoginCompleted != null)
                        LoginCompleted(this);
                }
            }
        }

        /// <summary>
        /// Maps a server access level to a user level: 101 gives 11, anything else gives level / 10
        /// with a floor of 1. For example, 35 gives 3, 7 gives 1 and 100 gives 10.
        /// </summary>
        public static int CalcUserLevel(int access_level)
        {
            if (access_level == 101)
                return 11;
            else
            {
                var result = access_level / 10;
                if (result == 0)
                    result = 1;

                return result;
            }
        }

        /// <summary>
        /// Подписаться на получение всех значений
        /// </summary>
        private void AcquireSettings()
        {
            // With ProtocolVersion 0 each key group is requested one by one and the
            // stub-controller group 400 is subscribed. Other versions ask for "all" and send the
            // real-time filter. Both paths then subscribe to group 100.
            if (ProtocolVersion == 0)
            {
                AcquireSettingsV1();
                SendCommand(11, "400");  // подписаться на группу контроллеров-заглушек
            }
            else
            {
                AcquireSettingsV2();
            }
            SendCommand(11, "100");      // подписаться на группу адаптеров
        }

        private void AcquireSettingsV2()
        {
            SendCommand(0, "all");
            SendCommand(0, "server.inn");
            SendCommand(0, "time");

            SendRealTimeFilter();
        }

        private void SendRealTimeFilter()
        {
            // A 4-byte header followed by one quality byte for each of the 128 cameras: 4 + 128 =
            // 132 bytes.
            var data = new byte[132];
            data[0] = 1; // ptPRODeltaFrame
            data[1] = 1; // ptPROAudioFrame
            data[2] = 128; // maxCamNo
            data[3] = 0; // Что за параметр не очень понятно
            for (int i = 0; i < 128; i++)
                data[i + 4] = 128; // 100% качество
            SendPlayerCommand(commandConsts.COMMAND_RT_FILTER, data);
        }

        private void AcquireSettingsV1()
        {
            //запрашиваем значения всех свойств конфигурации сервера
            SendCommand(0, "security.users");

            получитьНастройкиПользователей();

            SendCommand(0, "server.*");
            SendCommand(0, "server.uplink.*");
            SendCommand(0, "server.caption.text");
            SendCommand(0, "server.video.version");
            SendCommand(0, "server.Kis64");
            SendCommand(0, "server.access.*");
            SendCommand(0, "server.timezone.*.*");
            SendCommand(0, "server.ptz.*");
            SendCommand(0, "server.service.*");
            SendCommand(0, "server.userdata.*");
            SendCommand(0, "server.userdata.*.*");
            SendCommand(0, "server.userdata.*.*.*");
            SendCommand(0, vi.ServerElements.ServerDictionary.Server.Snmp.AllSnmpProperty);

            SendCommand(0, "anal.*.*");
            SendCommand(0, "anal.*.*.*");

            SendCommand(0, "hw.com1.*.*");
            SendCommand(0, "hw.com1.*.*.*");
            SendCommand(0, "hw.com1.*.*.*.*");
            SendCommand(0, "hw.contacts.enabled");
            SendCommand(0, "hw.contacts.access.read");
            SendCommand(0, "hw.contacts.*.caption");
            SendCommand(0, "hw.contacts.*.msg_on");
            SendCommand(0, "hw.contacts.*.msg_off");
            SendCommand(0, "hw.contacts.access.*");

            SendCommand(0, "video.*");
            SendCommand(0, "video.mode.*");
            SendCommand(0, "video.device.*.*");
            SendCommand(0, "video.device.*.*.*");
            SendCommand(0, "video.input.*.*.*");
            SendCommand(0, "video.input.*.*.*.*");
            SendCommand(0, "video.input.*.*.*.*.*");
            SendCommand(0, "video.input.*.*");

            SendCommand(0, "audio.*");
            SendCommand(0, "audio.*.*");
            SendCommand(0, "audio.*.*.*");
            SendCommand(0, "audio.*.*.*.*");

            SendCommand(0, "recorder.storage.*");
            SendCommand(0, "recorder.storage.*.*");
            SendCommand(0, "recorder.storage.*.*.*");

            SendCommand(0, "server.inn");
            SendCommand(0, "recorder.storage.enabled");
            SendCommand(0, "server.longTermHDNum");
            SendCommand(0, "server.longTermCamMask.[0]");

            // "time" is asked for last. Its reply is what can set ValueListReady once five or more
            // values are cached, so the other replies can arrive first.
            SendCommand(0, "time");
        }

        public void получитьНастройкиПользователей()
        {
            SendCommand(0, "security.*.*.*");
            SendCommand(0, "security.user.*.deny.*.*");
        }
        /// <summary>
        /// Установить значение #token — имя свойства, tokenizer.GetReminder() — значение
        /// </summary>
        /// <param name="tokenizer"></param>
        private void OnValue(StringTokenizer tokenizer)
        {
            // A line without '=' or with an empty name is ignored.
            var name = tokenizer.TryGetToken('=');
            if (string.IsNullOrEmpty(name))
                return;

            // Values of text-like keys are wrapped in quotes unless they already start with one.
            var value = добавлениеОтсутствующихКавычек(name, tokenizer.GetReminder());

            // изменились настройки контактов - перевыполняем подписку
            checkContactsResubscribe(name, value);
            //появление или исчезновение пользователя
            CheckUserRemoving(name, value);
            // Keys under this server's own nvr.[port].storage. prefix are stored without it. With
            // Host.Port 8000, nvr.[8000].storage.x becomes x.
            if (name.StartsWith("nvr.[" + Host.Port + "].storage."))
                name = name.Substring(("nvr.[" + Host.Port + "].storage.").Length);

            // ApplySettings repeats these same renaming and re-encoding steps for settings that
            // arrive in one AllSettings packet.
            if (name.EndsWith("title1251"))
            {
                value = DominationEncoding.ReencodeTo1251(value);
            }

            // The value is cached before OnReply runs, so NewValue handlers can read it back with
            // GetStrValue.
            SetValue(name, value);//устанавливаем значение
            OnReply(name, value);
        }

        protected virtual void OnReply(string name, string val)
        {
            // Each "time" reply restamps the local receive time used by Now; a value that isn't an
            // integer keeps the previous server time.
            if (name == "time")
            {
                TimeResponse = true;
                времяПолученияВремени = DateTime.Now;
                int v;
                if (int.TryParse(val, out v))
                    _lastRecivedTimeSec = v;

                // The first time reply seen with at least five cached values marks the cache ready
                // and raises Ready once. With fewer values it returns early, and NewValue is not
                // raised for that reply.
                if (!ValueListReady)
                {
                    if (ValueList.Count < 5)
                        return;

                    ValueListReady = true;
                    OnReady();
                }
            }
            // Any key ending in timeoffset updates TimeOffset, which Now adds to the server time,
            // and then calls OnTimeOffsetChanged.
            if (name.EndsWith("timeoffset"))
            {
                int tmp;
                if (int.TryParse(val, out tmp))
                {
                    TimeOffset = tmp;
                    OnTimeOffsetChanged();
                }
            }
            else if (name == "server.video.version")
            {
                try
                {
                    // A new version is parsed from the value with quotes removed. The audio input
                    // count and Dahua flag learned from earlier keys are kept, and if parsing
                    // throws, Version stays as it was.
                    var old = Version;
                    Version = new ВерсияСервера(val.Replace("\"", string.Empty));
                    Version.AudioInputs = old.AudioInputs;
                    Version.IsDahua = old.IsDahua;
                    Version.ProtocolVersion = ProtocolVersion;
                }
                catch
                {
                }
            }
            else if (name == "server.isDH")
            {
                try
                {
                    // A value that isn't an integer is ignored here, and the same holds for
                    // audio.inputs below.
                    Version.IsDahua = int.Parse(val) != 0;
                }
                catch
                {
                }
            }
            else if (name == "audio.inputs")
            {
                try
                {
                    Version.AudioInputs = int.Parse(val);
                }
                catch
                {
                }
            }

            // NewValue fires for every reply that gets this far, including names built from
            // signals such as nosignal or detector.
            if (NewValue != null) NewValue(name, val);
        }

        protected virtual void OnTimeOffsetChanged()
        {
            return;
        }

        /// <summary>
        /// Установить значения из сигнала, индекс первого тока.
        /// </summary>
        /// <param name="tokenizer"></param>
        private void OnSignal(StringTokenizer tokenizer)
        {
            // The first token ends at a space or '='. Login, password and nonce are handled here
            // at any time; every other signal goes to the overload below.
            string token = tokenizer.TryGetToken(' ', '=');
            if (string.IsNullOrEmpty(token))
                return;

            if (token == "login")
            {
                // The rest of the line must be an integer access level for int.Parse.
                OnLogin(int.Parse(tokenizer.GetReminder()));
                return;
            }
            else if (token == "password")
            {
                OnPasswordRequest(tokenizer);
                return;
            }
            else if (token == "nonce")
            {
                OnNonceLogin(tokenizer);
                return;
            }

            OnSignal(token, tokenizer);
        }

        private void OnSignal(string signal, StringTokenizer tokenizer)
        {
            // All signals below are dropped until the cache is ready.
            if (!ValueListReady) return;

            switch (signal)
            {
                case "nosignal":
                    {
                        // Reported to OnReply as video.input.[n].nosignal with value "0", without
                        // being cached.
                        var name = string.Format("video.input.[{0}].nosignal", tokenizer.GetReminder());
                        OnReply(name, "0");
                    }
                    break;
                case "detector":
                    {
                        // "detector n=mask" becomes video.input.[n].detector, and an empty value
                        // is reported as 65535; preddetector below follows the same rule.
                        var idx = tokenizer.GetTokenOrReminder('=');
                        var name = string.Format("video.input.[{0}].detector", idx);
                        var value = tokenizer.GetReminder();
                        OnReply(name, value == string.Empty ? "65535" : value);
                    }
                    break;
                case "preddetector":
                    {
                        var idx = tokenizer.GetTokenOrReminder('=');
                        var name = string.Format("video.input.[{0}].preddetector", idx);
                        var value = tokenizer.GetReminder();
                        OnReply(name, value == string.Empty ? "65535" : value);
                    }
                    break;
                case "removed":
                    {
                        // The named key is dropped from the cache and reported with an empty
                        // value.
                        var name = tokenizer.GetReminder();
                        DeleteValue(name);
                        OnReply(name, string.Empty);
                    }
                    break;
                case "addfile":
                    ProcessFileValue(tokenizer.GetReminder(), AddFileInternal);
                    break;
                case "rmfile":
                    // Only rmfile keeps the returned time, storing it in ErasePosition.
                    ErasePosition = ProcessFileValue(tokenizer.GetReminder(), RemoveFileInternal);
                    break;
                case "ipcam":
                    OnIPCam(tokenizer.GetReminder());
                    break;
                case "Rcp":
                    // Rcp and Rrm report copy and remove progress, while Rmnt and Rumnt report
                    // mount and unmount results. All of them pass an integer to the matching
                    // event.
                    OnDiskOperationProgressValue(tokenizer.GetReminder(), RecieveCopyFilesProgressValue);
                    break;
                case "Rrm":
                    OnDiskOperationProgressValue(tokenizer.GetReminder(), RecieveRemoveFilesProgressValue);
                    break;
                case "Rmnt":
                    // A mount result clears WaitRmountSignal; an unmount result below stamps
                    // DiskUnmountRecieveTime before its handler runs.
                    WaitRmountSignal = false;
                    OnDiskOperationProgressValue(tokenizer.GetReminder(), RecieveDiskMountResult);
                    break;
                case "Rumnt":
                    DiskUnmountRecieveTime = DateTime.Now;
                    OnDiskOperationProgressValue(tokenizer.GetReminder(), RecieveDiskUnmountResult);
                    break;
                case "camIO":
                    OnCamIO(tokenizer.GetReminder(), IPCamContacts);
                    break;
                case "uplink":
                    OnUplinkInfoChanged(tokenizer);
                    break;
                case "update":
                    // FirmwareUpdated gets true only when the rest of the line is exactly
                    // "complete".
                    FirmwareUpdated?.Invoke(this, tokenizer.GetReminder() == "complete");
                    break;
            }
        }

        /// <summary>
        /// An unparsable string or a missing handler drops the GPIO signal silently.
        /// </summary>
        public void OnCamIO(string s, Action<TControlClient, IPCameraGPIOEvent> handler)
        {
            if (handler == null)
                return;

            IPCameraGPIOEvent evnt;
            try
            {
                evnt = IPCameraGPIOEvent.Parse(s);
            }
            catch (Exception)
            {
                return;
            }
            handler(this, evnt);
        }

        /// <summary>
        /// The value must parse as an int, otherwise it is dropped; exceptions thrown by the
        /// handler are swallowed as well, because it runs inside the try.
        /// </summary>
        private void OnDiskOperationProgressValue(string value, RecieveDiskOperationProgressValueHandler handler)
        {
            if (handler == null)
                return;
            try
            {
                var ratio = int.Parse(value);
                handler(this, ratio);
            }
            catch { }
        }

        internal void OnIPCam(string str)
        {
            // The string is split into at most three parts: camera index, field name and value. "3
            // VA payload" is reported as video.input.[3].VA = payload and is also parsed, with
            // Host and Now, into a VideoAnalytics event.
            var ipcam_tokenizer = str.Split(new[] { ' ' }, 3);

            OnReply("video.input.[" + ipcam_tokenizer[0] + "]." + ipcam_tokenizer[1], ipcam_tokenizer.Length < 3 ? string.Empty : ipcam_tokenizer[2]);

            if (ipcam_tokenizer.Length == 3 && ipcam_tokenizer[1].Equals("VA"))
            {
                var evnt = VideoAnalyticsEventFactory.Parse(ipcam_tokenizer, Host, Now);
                if (evnt != null && VideoAnalytics != null)
                    VideoAnalytics(this, evnt);
            }
        }
        /// <summary>
        /// Поменять порядок байтов в строке длины 4
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string swapBytes(string value)
        {
            // Swaps the two-character halves of a four-hex-digit string, turning "3412" into
            // "1234" before it is parsed as a number.
            return value.Substring(2, 2) + value.Substring(0, 2);
        }

        /// <summary>
        /// Валидный индекс файла (с учётом сдвига по НТП (момента установки этого сервера))
        /// </summary>
        /// <param name="val"></param>
        /// <param name="handler"></param>
        private uint ProcessFileValue(string val, OnChangeRecordsCallback handler)
        {
            // Returns 0 when the name has no '/', on any parse error, and always for the Max32Cams
            // format; only the older format returns a time.
            if (!val.Contains('/'))
                return 0;
            try
            {
                //если файл расположен в поддиректории, то выделяем имя файла, отбросив относительный путь
                val = val.Substring(val.LastIndexOf('/') + 1);

                // Max32Cams servers use names read by StorageSegmentDescriptor; the record goes to
                // the handler with motion 0.
                if (Version.Max32Cams)
                {
                    var sd = StorageSegmentDescriptor.Parse(val);
                    // The index plus the segment's own time offset is computed in long and then
                    // cut to uint.
                    var index = (uint)((long)sd.Index + sd.Timeoffset);
                    //вызываем делегат сообщающий о добавлении срабатывания
                    if (handler != null) handler(this, index, sd.Duration, sd.Alarmmask, 0, sd.Recordmask, sd.Miscmask, sd.Audiomask);
                    return 0;
                }
                else
                {
                    //иначе вычленяем информацию из строкиы
                    var data1 = val.Substring(0, 8);
                    // The older name is hex: 8 digits time, 8 digits signed offset, 4 alarm mask,
                    // 4 motion mask, 4 more for the next value, 1 sound mask, and 4 extra sound
                    // digits only when the name has at least 33 characters.
                    var data2 = val.Substring(8, 8);
                    var data3 = val.Substring(16, 4);
                    var data4 = val.Substring(20, 4);
                    var data5 = val.Substring(24, 4);
                    var data6 = val.Substring(28, 1);
                    var data7 = val.Length >= 33 ? val.Substring(29, 4) : "0000";
                    //пересчитываем их из строки в целые числа
                    var time = uint.Parse(data1, System.Globalization.NumberStyles.HexNumber);
                    // The offset parses as a signed int, so FFFFFFF0 gives -16.
                    var timeOffset = int.Parse(data2, System.Globalization.NumberStyles.HexNumber);
                    var alrm_msk = ushort.Parse(swapBytes(data3), System.Globalization.NumberStyles.HexNumber);
                    var motn_msk = ushort.Parse(swapBytes(data4), System.Globalization.NumberStyles.HexNumber);
                    var dur = ushort.Parse(swapBytes(data5), System.Globalization.NumberStyles.HexNumber);
                    var snd_msk = byte.Parse(data6, System.Globalization.NumberStyles.HexNumber);
                    var ex_sound = ushort.Parse(swapBytes(data7), System.Globalization.NumberStyles.HexNumber);

                    // The signed offset is added in long and cast back, so time 0x1000 with offset
                    // -16 gives 0xFF0.
                    time = (uint)((long)time + timeOffset);
                    //вызываем делегат сообщающий о добавлении срабатывания
                    if (handler != null)
                        handler(this, time, 300, alrm_msk, motn_msk, dur, snd_msk, ex_sound);

                    return time;
                }
            }
            catch
            {
            }
            return 0;
        }
        protected static readonly char[] delimiter = new[] { '=', '\0' };

        /// <summary>
        /// Обработать буфер
        /// </summary>
        public override void OnPacketRead()
        {
            // Any incoming packet clears SelfCheckNeeded.
            SelfCheckNeeded = false;
            TBuffer buf = OutBuffer;
            // Capture here and Release at the end bracket all handling, so no handler may keep buf
            // after this method returns.
            buf.Capture(this.ToString() + " TControlClient.OnPacketRead(), PacketType = " + buf.PacketType);
            // Every video packet type goes to ImageRecieved; the switch handles all other types.
            if (PacketTypeHelper.IsVideo(buf.PacketType))
            {
                OnRecieveImage();
            }
            else
            {
                switch (buf.PacketType)
                {
                    case (EPacketType)1:
                    case (EPacketType)2:
                    case (EPacketType)3:
                        // Types 1 to 3 are text lines ending in one byte that is cut off (DataSize
                        // - 1). The first space-separated word chooses signal or value handling,
                        // and any other word is ignored.
                        var st = new StringTokenizer(DominationEncoding.GetString(buf.buffer, 0, buf.DataSize - 1));
                        var token = st.GetToken(' ');
                        if (token == "signal")
                            OnSignal(st);
                        else if (token == "value")
                            OnValue(st);
                        break;

                    case EPacketType.ptHW:
                        //вызываем обработчик пакета от контроллера с управляющей информацией
                        if (buf.DataSize > 0)
                            ControllerList.HWPacketDecode(buf, false);
                        break;

                    case EPacketType.ptLog:
                        {
                            string file;
                            byte level;
                            string component;
                            string message;
                            TPacket.parseLogPacket(buf, out file, out level, out component, out message);
                            if (OnLogEventCallback != null)
                                OnLogEventCallback(this, new LogEventArgs(file, component, level, message, buf.ImageHeader.time));
                        }
                        break;

                    case EPacketType.ptMacrosList:
                        //считываем список документов
                        TMacros.DecodeMacrosList(MacrosList, buf.buffer, buf.DataSize);
                        OnMacrosListChanged();
                        break;

                    case EPacketType.ptEventList:
                        //декодируем пакет с списком событий
                        TMacros.DecodeEventList(EventList, buf.buffer, buf.DataSize);
                        if (EventListChanged != null)
                            EventListChanged(this, EventList);
                        break;

                    case EPacketType.ptMacros:
                        //получен пакет с содержимым выбранного макро положения
                        CurMacros.Load(buf.buffer, buf.DataSize);
                        // Load copies the raw bytes into CurMacros and Disasm decodes them, so
                        // CurMacrosChanged handlers get the decoded macro.
                        CurMacros.Disasm();
                        if (CurMacrosChanged != null)
                            CurMacrosChanged(CurMacros);
                        break;

                    case EPacketType.ptDetector:
                        //вызываем обработчик пакета, содержащего маску встроенного детектора движения
                        OnDetector(buf.buffer);
                        break;
                    case EPacketType.ptOnvif:
                        OnRecieveOnvif(buf);
                        break;
                    case EPacketType.ptDiskInfo:
                        OnRecieveDiskInfo(buf);
                        break;
                    case EPacketType.ptPTZ3:
                        OnRecievePTZ3Answer(buf);
                        break;
                    case EPacketType.ptArecaInfo:
                        OnRecieveArecaInfo(buf);
                        break;
                    case EPacketType.ptClientList:
                        OnClientList(buf);
                        break;
                    case EPacketType.ptUplinkInfo:
                        OnUplinkInfo(buf);
                        break;
                    case EPacketType.AllSettings:
                        try
                        {
                            // The whole configuration comes as text and is applied key by key. On
                            // an XML or any other error, the client falls back to requesting keys
                            // one by one and logs the failure.
                            var settings = SettingsParser.ParseSettings(DominationEncoding.GetString(buf.buffer, 0, buf.DataSize - 1));
                            ApplySettings(settings);
                        }
                        catch (System.Xml.XmlException ex)
                        {
                            AcquireSettingsV1();
                            var message = $"Ошибка чтения конфигурации сервера \"{Host}\": {ex.Message}";
                            logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, new МаркерИсточника(Host, 0, ТипИсточникаEnum.Server), null));
                        }
                        catch (Exception ex)
                        {
                            AcquireSettingsV1();
                            var message = $"Ошибка подключения к серверу \"{Host}\": {ex.Message}";
                            logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, new МаркерИсточника(Host, 0, ТипИсточникаEnum.Server), null));
                        }
                        break;
                    case EPacketType.CamStat:
                        OnCameraStatistic(buf);
                        break;
                }
            }
            buf.Release(this.ToString() + " TControlClient.OnPacketRead(), PacketType = " + buf.PacketType);
        }

        /// <summary>
        /// Follows the same steps as OnValue, except for the contacts resubscription and
        /// user-removal checks.
        /// </summary>
        private void ApplySettings(KeyValuePair<string, string>[] settings)
        {
            foreach (var pair in settings)
            {
                var name = pair.Key;
                var value = добавлениеОтсутствующихКавычек(name, pair.Value);

                if (name.StartsWith("nvr.[" + Host.Port + "].storage."))
                    name = name.Substring(("nvr.[" + Host.Port + "].storage.").Length);

                if (name.EndsWith("title1251"))
                {
                    value = DominationEncoding.ReencodeTo1251(value);
                }

                SetValue(name, value);//устанавливаем значение
                OnReply(name, value);
            }
        }

        private void OnUplinkInfoChanged(StringTokenizer tokenizer)
        {
            // The first word must be connect or disconnect; other words are ignored, and errors
            // from the tunnel collection are logged.
            var command = tokenizer.TryGetToken(' ');
            if (string.IsNullOrEmpty(command))
                return;
            try
            {
                switch (command)
                {
                    case "connect":
                        Tunnels.OnConnect(tokenizer.GetReminder());
                        break;
                    case "disconnect":
                        Tunnels.OnDisconnect(tokenizer.GetReminder());
                        break;

                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                logSystem.log_добавитьСобытие(new Событие(exc.Message, ТипСобытияEnum.ОТК_Ошибка, null, null));
            }
        }

        private void OnUplinkInfo(TBuffer buf)
        {
            // The whole payload, without the trailing-byte cut used for text packets, is passed to
            // Tunnels as a connect.
            var data = DominationEncoding.GetString(buf.buffer, 0, buf.DataSize);
            try
            {
                Tunnels.OnConnect(data);
            }
            catch (Exception exc)
            {
                logSystem.log_добавитьСобытие(new Событие(exc.Message, ТипСобытияEnum.ОТК_Ошибка, null, null));
            }
        }

        #region Recieve Onvif
        private void OnRecieveOnvif(TBuffer buf)
        {
            // Nothing is deserialized when no handler is attached.
            if (RecieveOnvifAnswer == null)
                return;
            var answer = OnvifCommandsPacket.Deserialize(buf.buffer);
            RecieveOnvifAnswer(this, answer);
        }
        #endregion

        /// <summary>
        /// When security.user.&lt;n&gt;.enabled becomes "0", every cached key starting with
        /// security.user.&lt;n&gt; is removed, so security.user.[2].enabled = 0 drops
        /// security.user.[2].login.
        /// </summary>
        private void CheckUserRemoving(string name, string value)
        {
            var tokenizer = new StringTokenizer(name);
            if (tokenizer.TryGetToken('.') != "security")
                return;
            if (tokenizer.TryGetToken('.') != "user")
                return;
            var index = tokenizer.TryGetToken('.');
            if (tokenizer.GetTokenOrReminder('.') != "enabled")
                return;
            if (value == "0")
                DeleteValuesByMask("security.user." + index);
        }

        // изменились настройки контактов - перевыполняем подписку
        string contactsMaskOldValue = "0";

        /// <summary>
        /// Before the cache is ready it only remembers the value. Afterwards "0" unsubscribes from
        /// group 400, and a change from "0" to anything else subscribes again.
        /// </summary>
        private void checkContactsResubscribe(string name, string value)
        {
            if (name != "hw.contacts.enabled") return;

            if (!ValueListReady)
            {
                contactsMaskOldValue = value;
                return;
            }

            if (value == "0")
                SendCommand(12, "400");  // отписаться от группы контроллеров-заглушек
            else if (contactsMaskOldValue == "0")
                SendCommand(11, "400");  // подписаться на группу контроллеров-заглушек

            contactsMaskOldValue = value;
        }

        protected virtual void OnRecieveImage()
        {
            if (ImageRecieved != null) ImageRecieved(this);
        }

        public override void OnDisconnected(string errorMessage)
        {
            base.OnDisconnected(errorMessage);
            // Обнулить версию сервера (чтобы не запутать наложеные слои в плеере)
            Version = new ВерсияСервера();
            // Clearing readiness blocks ordinary signals until a later time reply raises Ready
            // again.
            ValueListReady = false;
            Tunnels.Clear();
            if (DisconnectCompleted != null)
                DisconnectCompleted(this);
        }

        #region RecievePTZ3

        private void OnRecievePTZ3Answer(TBuffer buf)
        {
            // Byte 0 is the camera number and the remaining DataSize - 1 bytes are the answer, so
            // a 1-byte packet gives empty data.
            var nDataLength = buf.DataSize - 1;
            var result = new PTZ3CommandsPacket()
            {
                CamNo = buf.buffer[0],
                dataLegth = nDataLength,
                data = new byte[nDataLength]
            };
            Array.Copy(buf.buffer, 1, result.data, 0, result.dataLegth);
            RecievePTZ3Answer?.Invoke(this, result);
        }
        #endregion
        #region RecieveDiskInfo

        private void OnRecieveArecaInfo(TBuffer buf)
        {
            var result = new ArecaInfo();
            // Fixed layout read in the machine's byte order: four uint32 masks at 0–15, three
            // uint16 values at 16–21, then 32 uint16 disk temperatures at 22–85.
            result.raidFailMask = BitConverter.ToUInt32(buf.buffer, 0);//бинарная маска отказавших RAID'ов
            result.volFailMask = BitConverter.ToUInt32(buf.buffer, 4);// бинарная маска отказавших томов
            result.volStatus = BitConverter.ToUInt32(buf.buffer, 8);// бинарная маска статуса процесса создания тома
            result.volProgress = BitConverter.ToUInt32(buf.buffer, 12);// бинарная маска прогресса создания тома
            result.fanSpeed = BitConverter.ToUInt16(buf.buffer, 16); //скорость вентилятора, оборотов/мин
            result.cpuTemp = BitConverter.ToUInt16(buf.buffer, 18);  //температура CPU °C
            result.controllerTemp = BitConverter.ToUInt16(buf.buffer, 20);//температура контроллера °C
            result.hddTemp = new ushort[32];
            for (int i = 0; i < 32; i++)
                result.hddTemp[i] = BitConverter.ToUInt16(buf.buffer, 22 + i * 2);//температура жестких дисков °C
            RecieveArecaInfo?.Invoke(this, result);
        }

        internal static void OnVideoAnalitics(TBuffer buf, TClient _this, Action<TClient, VideoAnalyticsEvent> onVideoAnalytics)
        {
            // Reads analytics events from the packet using the client's Host and TimeOffset, and
            // raises the callback for every event Read hands back.
            VideoAnalyticsEventFactory.Read(buf, _this.Host, _this.TimeOffset, ev =>
            {
                onVideoAnalytics?.Invoke(_this, ev);
            });
        }

        private void OnCameraStatistic(TBuffer buf)
        {
            var camera = CameraStatistic.Read(buf.buffer);
            CamStatistic?.Invoke(this, camera);
        }

        /// <summary>
        /// The last parsed disk list. Each ptDiskInfo packet replaces it with a new list, so a
        /// reader holding the old one keeps it unchanged.
        /// </summary>
        public IEnumerable<DiskInfo> DiskInfo => hddsInfo;

        List<DiskInfo> hddsInfo = new List<DiskInfo>();

        private void OnRecieveDiskInfo(TBuffer buf)
        {
            var hdds = new List<DiskInfo>();
            int pos = 0;
            // Records vary in length and start with an int32 size of at least 72. Newer fields are
            // read only when the size covers them: 76 for dropped frames, 88 for buffer sizes, 90
            // for slots, 92 for temperatures. Sizes 72 and 92 in 164 bytes give two disks, the
            // first without extras.
            while (buf.DataSize >= pos + 72)
            {
                var info = new DiskInfo();
                info.Size = BitConverter.ToInt32(buf.buffer, pos);
                // A size below 72, or one reaching past the data, stops parsing; the disks read so
                // far are kept.
                if (info.Size < 72 || buf.DataSize - pos < info.Size)
                    break;
                info.HostNo = buf.buffer[pos + 4];//HOSTNUM
                info.ID = buf.buffer[pos + 5];//диск, unsigned int
                info.Lun = buf.buffer[pos + 6];//unsigned int
                info.Channel = buf.buffer[pos + 7];//unsigned int
                info.Enabled = buf.buffer[pos + 8];//включен ли диск
                info.Type = (FileSystemType)buf.buffer[pos + 9];
                info.Stopped = buf.buffer[pos + 10];//отказал диск или нет
                info.IsRemovable = buf.buffer[pos + 11];//является складным или стационарным
                info.WasFormatted = (sbyte)buf.buffer[pos + 12];
                info.WasChecked = (sbyte)buf.buffer[pos + 13];
                info.TotalSpace = BitConverter.ToUInt32(buf.buffer, pos + 16);//размер диска в MB
                info.FreeSpace = BitConverter.ToUInt32(buf.buffer, pos + 20);//свободное место на диске в MB
                info.Model = DominationEncoding.GetString(buf.buffer, pos + 24, pos + 24 + 47);//модель жёсткого диска 48 символов unsigned char 24+48=72
                if (info.Size >= 76)
                {
                    info.DroppedFrames = BitConverter.ToUInt32(buf.buffer, pos + 72);
                }
                if (info.Size >= 88)
                {
                    info.CurBufSize = BitConverter.ToUInt32(buf.buffer, pos + 76);
                    info.MaxBufSize = BitConverter.ToUInt32(buf.buffer, pos + 80);
                    info.LimitBufSize = BitConverter.ToUInt32(buf.buffer, pos + 84);
                }
                if (info.Size >= 90)
                {
                    info.ControllerIndex = buf.buffer[pos + 88];
                    info.SlotIndex = buf.buffer[pos + 89];
                }
                if (info.Size >= 92)
                {
                    info.CurrentTemperature = buf.buffer[pos + 90];
                    info.MaxTemperature = buf.buffer[pos + 91];
                }
                pos += info.Size;
                info.Index = hdds.Count - 1;
                hdds.Add(info);
            }
            hddsInfo = hdds;
            RecieveDiskInfo?.Invoke(this, hddsInfo);
        }
        #endregion

        #region Clients

        public ServerObjectsCollection<ConnectedClientInfo> ClientsInfo { get; private set; }

        private readonly Action<List<ConnectedClientInfo>> setConnectedClients;

        private void OnClientList(TBuffer buf)
        {
            List<ConnectedClientInfo> clients = new List<ConnectedClientInfo>();
            int pos = 0;
            // Each record starts with an int32 size. Records of 16 or more bytes hold the user id,
            // port and host address, those of 19 or more add interface, player and notification
            // flags, and shorter ones are skipped by their size.
            while (buf.DataSize >= pos + sizeof(int))
            {
                int size = BitConverter.ToInt32(buf.buffer, pos);
                if (buf.DataSize < pos + size)
                    break;
                if (size >= 16)
                {
                    ConnectedClientInfo client;
                    if (size >= 19)
                        client = new ConnectedClientInfo2
                        {
                            ConnectedInterface = buf.buffer[pos + 16],
                            IsPlayer = buf.buffer[pos + 16 + 1] != 0,
                            IsNotificationSubscribed = buf.buffer[pos + 16 + 2] != 0
                        };
                    else
                        client = new ConnectedClientInfo();
                    client.UserId = BitConverter.ToInt32(buf.buffer, pos + 4);
                    client.Port = BitConverter.ToInt32(buf.buffer, pos + 8);
                    client.HostIP = BitConverter.ToInt32(buf.buffer, pos + 12);
                    clients.Add(client);
                }
                pos += size;
            }
            // The parsed list goes through the setter that ClientsInfo handed back in the
            // constructor.
            setConnectedClients(clients);
        }
        #endregion
        /// <summary>
        /// Wraps the value in double quotes for names in this fixed set, unless it already starts
        /// with a quote. The set covers captions, titles, logins, listed server fields and video
        /// camera addresses, URLs, tokens and credentials, so caption Hall becomes "Hall".
        /// </summary>
        public static string добавлениеОтсутствующихКавычек(string name, string value)
        {
            if ((name.EndsWith(".text") || name.EndsWith("caption") || name.EndsWith("title1251"))
                || (name.StartsWith("security.user")
                    && name.EndsWith("login"))
                || ((name.StartsWith("server")
                     && ((name.Substring("server".Length) == ".id")
                         || (name.Substring("server".Length) == ".ip")
                         || (name.Substring("server".Length) == ".ip2")
                         || (name.Substring("server".Length) == ".bcast")
                         || (name.Substring("server".Length) == ".mask")
                         || (name.Substring("server".Length) == ".mask2")
                         || (name.Substring("server".Length) == ".checkver")
                         || (name.Substring("server".Length) == ".video.version")
                         || (name.Substring("server".Length) == ".proxy_ip")
                         || (name.Substring("server".Length) == ".proxy_username")))
                    || (name.StartsWith("video")
                        && (name.EndsWith(".ptz.control.camhost") || name.EndsWith(".ptz.control.points")
                            || name.EndsWith(".url") || name.EndsWith(".url2") || (name.EndsWith(".onvif_events_url")) || name.EndsWith(".token")
                            || name.EndsWith(".onvifProfileToken")
                            || name.EndsWith(".onvifVideoSourceToken")
                            || name.EndsWith(".onvifPtzxAddr")
                            || name.EndsWith(".onvifImagingxAddr")
                            || name.EndsWith(".onvifContPanTiltVelSpace")
                            || name.EndsWith(".onvifContZoomVelSpace")
                            || name.EndsWith(".ip")
                            || name.EndsWith(".username")
                            || name.EndsWith(".cam_password")))))
            {
                return добавлениеКавычкиЕслиНужно(value);
            }
            else
                return value;
        }

        private static string добавлениеКавычкиЕслиНужно(string value)
        {
            // Only a leading quote is checked, and an empty value becomes two quotes.
            if (!value.StartsWith("\""))
                return "\"" + value + "\"";

            return value;
        }

        private void OnMacrosListChanged()
        {
            if (MacrosListChanged != null)
                MacrosListChanged(this, MacrosList);
        }

        #region get/set database
        /// <summary>
        /// Получить значение из справочника значений (Dictionary).
        /// </summary>
        /// <param name="key">Ключ.</param>
        /// <returns>Значение.</returns>
        public string GetStrValue(string key)
        {
            string val;
            // Returns null for a missing key, which callers such as TransformSetting treat as
            // absent.
            lock (ValueList_SyncRoot)
                if (ValueList.TryGetValue(key, out val))
                    return val;  //нашли запрашиваемый параметр
            return null;        //если не нашли, то возвращаем null
        }
        /// <summary>
        /// Очистить словарь с настройками
        /// </summary>
        public void ClearDictonary()
        {
            lock (ValueList_SyncRoot)
                ValueList.Clear();
        }

        public void exportConfiguration(ReadConfigurationDelegate handler)
        {
            // The handler runs inside the cache lock for each pair, so other threads' reads and
            // writes wait until the export finishes.
            lock (ValueList_SyncRoot)
                foreach (var kvp in ValueList)
                    handler(kvp.Key, kvp.Value);
        }

        public void importConfiguration(StreamReader reader)
        {
            // Only the first line of the reader is sent, as one set command.
            var line = reader.ReadLine();
            SendCommand(1, line);
        }

        /// <summary>
        /// Установить значение из справочника значений (Dictionary).
        /// </summary>
        /// <param name="key">Ключ.</param>
        /// <param name="val">Значение.</param>
        /// <returns></returns>
        public void SetValue(string key, string val)
        {
            lock (ValueList_SyncRoot)
                ValueList[key] = val;   //обновляем/добавляем значение в справочнике
        }

        /// <summary> Удалить значение из справочника значений (Dictionary).
        /// Ключ.</summary>
        public void DeleteValue(string key)
        {
            lock (ValueList_SyncRoot)
                ValueList.Remove(key);
        }

        public void DeleteValuesByMask(string mask)
        {
            // Removes every key starting with mask; matches are first copied to a list so the
            // dictionary isn't changed while it is enumerated.
            lock (ValueList_SyncRoot)
            {
                var filteredКаналы = ValueList.Where(pair =>
                        pair.Key.StartsWith(mask)).ToList();
                commonUtils.Utils.RemoveItems(ValueList, filteredКаналы);
            }
        }

        public bool IsStringValue(string key)
        {
            string strValue = GetStrValue(key);
            int v;
            // True for a missing or empty value and for anything that isn't an integer once
            // surrounding quotes are trimmed: "12" in quotes is not a string value, "abc" is.
            return string.IsNullOrEmpty(strValue) || !int.TryParse(strValue.Trim('"'), out v);
        }
        #endregion
        #region События

        public event OnReadyCallback Ready;

        public event OnNewValueCallback NewValue;

        public event OnDeniedCallback OnLoginDeniedCallback;

        public event OnLogCallback OnLogEventCallback;

        public event OnChangeRecordsCallback AddFile;

        public event OnChangeRecordsCallback RemoveFile;

        public event MacrosListChangedHandler MacrosListChanged;

        public event EventListChangedHandler EventListChanged;

        public event MacrosChangedHandler CurMacrosChanged;

        public event DetectorDataReadedHandler DetectorDataReaded;

        public event ShowErrorMessageHandler InvokeShowErrorMessage;

        /// <summary>
        /// Информация о дисках на сервере
        /// </summary>
        public event RecieveDiskInfoHandler RecieveDiskInfo;

        /// <summary>
        /// Информация о контроллере
        /// </summary>
        public event RecieveArecaInfoHandler RecieveArecaInfo;

        public event RecievePTZ3AnswerHandler RecievePTZ3Answer;

        public event RecieveOnvifAnswerHandler RecieveOnvifAnswer;

        public event RecieveDiskOperationProgressValueHandler RecieveCopyFilesProgressValue;

        public event RecieveDiskOperationProgressValueHandler RecieveRemoveFilesProgressValue;

        public event RecieveDiskOperationProgressValueHandler RecieveDiskMountResult;

        public event RecieveDiskOperationProgressValueHandler RecieveDiskUnmountResult;

        public event Action<TControlClient, IPCameraGPIOEvent> IPCamContacts;

        public event Action<IClient, VideoAnalyticsEvent> VideoAnalytics;

        public event Action<IClient, CameraStatistic> CamStatistic;

        public event Action<TControlClient, bool> FirmwareUpdated;

        /// <summary>
        /// Raised by OnRecieveImage for each video packet this connection reads.
        /// </summary>
        public event Action<TControlClient> ImageRecieved;

        public event Action<TControlClient> AcceptFailed;

        public event Action<TControlClient> ConnectionAttemptCompleted;

        public event Action<TControlClient> DisconnectCompleted;

        public event Action<TControlClient> LoginCompleted;
        #endregion

    }
}
