/*
 * Connects to one video server and turns the settings it reports into the objects of the tree. The
 * constructor builds the Соединение, makes it the command transmitter and subscribes to its
 * events. When the connection reports Ready, the cameras, audio inputs, I/O devices and users are
 * built and готов is set. A completed disconnect clears готов and raises the disconnection alarm.
 * Each incoming setting passes through опознатьНастройку, which tries in turn the root clock, the
 * statistics and analytics groups, the "server." parameters, the input counts, cameras, audio,
 * security and the I/O devices. Count changes rebuild the groups only while готов is true, because
 * the Ready handler builds them itself from the counts it has then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Clients;
using commonUtils;
using Connections;
using HWControllers;
using Domination.Net;
using packetParser;
using vi;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A video server the client connects to. It owns the connection (Соединение over VideoClient's
    /// TServer), keeps the server's settings under "server." and builds from the settings the
    /// objects the tree shows: cameras ("video.input.[N].", the capture-board inputs first and the
    /// IP cameras after them), audio inputs ("audio.input.[N]."), time zones, I/O devices and users.
    /// Every setting that arrives is offered to these objects.
    /// </summary>
    [TypeConverter(typeof(СерверConverter))]
    public partial class Сервер : ПередатчикКомманды, IСервер, IСерверВДиспетчере, IШтукаСВинтами, IОбъектСПользователями, IОбъектСИменем
    {
        /// <summary>
        /// Sizes the временныеЗоны array and the second dimension of the detector map that
        /// экспортЗонДетектора fills.
        /// </summary>
        public const int ЧислоВременныхЗон = ВременныеЗоныCollection.ЧислоЗон;

        /// <summary>
        /// The address given to the constructor; both Host properties return it and
        /// ToLongNameString prints it.
        /// </summary>
        private NetAddress host;
        /// <summary>
        /// The connection to the server; the settings of every object of this server go through it.
        /// </summary>
        public readonly Соединение соединение;
        private readonly СистемныеОбъекты системныеОбъекты;
        private readonly ДиспетчерСерверов диспетчерСерверов;
        private readonly Логика.ServerBiosTimeObserver serverBiosTimeObserver;
        private readonly Логика.ServerTimeObserver serverTimeObserver;
        private readonly ДоступДляСервера права;
        private readonly ПолитикиБезопасности политикиБезопасности;
        /// <summary>
        /// Filled in the constructor with one Временная_зона per index, so every slot is non-null
        /// for the server's whole life.
        /// </summary>
        private readonly Временная_зона[] временныеЗоны = new Временная_зона[ЧислоВременныхЗон];
        private readonly ГруппаКамер видеоустройства;
        private readonly ГруппаЗвуков аудиоустройства;
        private readonly List<Пользователь> пользователи = new List<Пользователь>();
        /// <summary>
        /// Null until построитьОбъекты or CreateIODevicesForTest creates it, and set back to null
        /// by сброситьОбъекты, so readers of IODevices must expect null.
        /// </summary>
        private IODevices ioDevices;
        /// <summary>
        /// Starts as a NullPlayer whose callback switches record viewing off.
        /// </summary>
        private IПлеер плеер;
        private УправлениеОтображением _управлениеОтображением;
        private Decorators decorators;
        /// <summary>
        /// Set by the Ready handler and cleared by the first DisconnectCompleted after it; the
        /// rebuilds on count and user settings depend on it.
        /// </summary>
        private bool готов;

        /// <summary>
        /// The base is built with no transmitter; it gets one only when передатчик is set to the
        /// new connection.
        /// </summary>
        public Сервер(NetAddress address, string имя, string пароль,
            Decoders.IDecodersManager decodersManager,
            СистемныеОбъекты системныеОбъекты,
            TTCPClientList clientList,
            TServerList serverList,
            ДиспетчерСерверов диспетчерСерверов,
            Логика.ServerBiosTimeObserver serverBiosTimeObserver,
            Логика.ServerTimeObserver serverTimeObserver,
            ICamSubscribeManager camSubscribeManager,
            bool isNVR)
            : base(null, 0)
        {
            host = address;
            this.системныеОбъекты = системныеОбъекты;
            this.диспетчерСерверов = диспетчерСерверов;
            this.serverBiosTimeObserver = serverBiosTimeObserver;
            this.serverTimeObserver = serverTimeObserver;

            // The connection must exist before права is built, because Версия reads
            // соединение.Version.
            соединение = new Соединение(this, address, имя, пароль, decodersManager, clientList, serverList, camSubscribeManager, isNVR, new MemoryWatcher());
            // Commands and setting changes made through the base class go out on this connection
            // from here on.
            передатчик = соединение;

            права = new ДоступДляСервера(this, Версия);
            политикиБезопасности = new ПолитикиБезопасности(this);
            for (int i = 0; i < временныеЗоны.Length; i++)
                временныеЗоны[i] = new Временная_зона(this, i);
            видеоустройства = new ГруппаКамер(this);
            аудиоустройства = new ГруппаЗвуков(this);
            плеер = new NullPlayer(() => включитьПросмотрЗаписи(false));
            // TunneledServers is created before the connection's Tunnels events are bound to its
            // handlers further down.
            TunneledServers = new TunneledServers(this);
            StateChecker = new ServerStateChecker(this, системныеОбъекты.logSystem, системныеОбъекты.диалогManager);
            ОтпалВинтListener = new ОтпалВинтListener(this);
            Журнал = new ЖурналБезОповещения(this);

            // Subscriptions come after every member the handlers touch (StateChecker,
            // TunneledServers, the device groups) has been created.
            соединение.Ready += соединение_Ready;
            соединение.CantConnect += соединение_CantConnect;
            соединение.LoginDenied += соединение_LoginDenied;
            соединение.AccessDenied += соединение_AccessDenied;
            соединение.ОшибкаПриПопыткеПодключения += соединение_ОшибкаПриПопыткеПодключения;
            соединение.ПлеерПодключен += соединение_ПлеерПодключен;
            соединение.PropertyChanged += соединение_PropertyChanged;
            соединение.Server.DisconnectCompleted += Server_DisconnectCompleted;
            соединение.Server.Tunnels.Added += TunneledServers.TunnelsOnAdded;
            соединение.Server.Tunnels.Removed += TunneledServers.TunnelsOnRemoved;
            соединение.Server.IPCamContacts += Server_IPCamContacts;
            соединение.Server.CamStatistic += Server_CamStatistic;
            соединение.Server.OnLogEventCallback += Server_OnLogEventCallback;

            decorators = DecoratorsFactory.createDecorators(this);
        }

        #region связь с сервером

        protected override string строкаНастройки
        {
            // The prefix opens the setting keys of this object; опознатьНастройку strips it, so
            // "server.uplink.port" reaches опознатьНастройкуСервера as "uplink.port".
            get { return "server."; }
        }

        IСервер IИсточникСигнала.Сервер
        {
            get { return this; }
        }

        public override NetAddress Host
        {
            get { return host; }
        }

        Host IИсточникСигнала.Host
        {
            get { return host; }
        }

        public override ТипИсточникаEnum Категория
        {
            get { return ТипИсточникаEnum.Server; }
        }

        public ВерсияСервера Версия
        {
            get { return соединение.Version; }
        }

        public ДиспетчерСерверов ДиспетчерСерверов
        {
            get { return диспетчерСерверов; }
        }

        public СистемныеОбъекты СистемныеОбъекты
        {
            get { return системныеОбъекты; }
        }

        public ILogSystem LogSystem
        {
            get { return системныеОбъекты.logSystem; }
        }

        public TunneledServers TunneledServers { get; private set; }

        public ServerStateChecker StateChecker { get; private set; }

        /// <summary>
        /// The server answered, logged in and sent its whole settings list.
        /// </summary>
        public bool Готов
        {
            get { return готов; }
        }

        public bool Готов_ДляActiveX
        {
            // Needs both flags, because готов stays true until the DisconnectCompleted handler
            // runs, even if the link has already dropped.
            get { return готов && соединение.Соединено(); }
        }

        public bool Соединен
        {
            get { return соединение.Соединено(); }
        }

        public bool Подключён
        {
            get { return соединение.подключены(); }
        }

        public string Login
        {
            get { return соединение.Login; }
        }

        public string Password
        {
            get { return соединение.Password; }
        }

        public IPEndPoint LocalEndPoit
        {
            get { return соединение.LocalEndPoit; }
        }

        public int timeOffset
        {
            get { return получитьНастройкуInt("timeoffset"); }
        }

        /// <summary>
        /// The server's clock as the client reckons it from the last time reply.
        /// </summary>
        public DateTime Now
        {
            get { return соединение.Server.Now; }
            // The DateTime is turned into the protocol's time index and written under the root
            // clock key, which изменитьНастройкуInternal routes past the "server." prefix.
            set { изменитьНастройку(vi.ServerElements.ServerDictionary.Time, Utils.TimeConverter.time2timeIndex(value)); }
        }

        /// <summary>
        /// The server's clock ("time") is a root setting, not one under "server.".
        /// </summary>
        protected override void изменитьНастройкуInternal(string настройка, string valueToSet, string valueToSend)
        {
            // Only the clock key is written straight to the connection; every other key takes the
            // base path.
            if (настройка == vi.ServerElements.ServerDictionary.Time)
                изменитьНастройкуВ(соединение, настройка, valueToSet, valueToSend);
            else
                base.изменитьНастройкуInternal(настройка, valueToSet, valueToSend);
        }

        public void послатьКомманду(byte комманда, string строка)
        {
            // Every command of the server object goes out here; SendUserMessage, for one, sends
            // command 1 with its text.
            соединение.комманда(комманда, строка);
        }

        public void послатьПакетPTZКоманд(int camIndex, int delay, int priority, byte[] data)
        {
            // The connection queues the PTZ packet for the camera with the given delay and
            // priority.
            соединение.послатьПакетPTZКоманд(camIndex, delay, priority, data);
        }

        /// <summary>
        /// A PTZ packet at the highest priority (0), which interrupts the camera's other commands.
        /// </summary>
        public void послатьПакетPTZКоманд(int camIndex, int delay, byte[] data)
        {
            послатьПакетPTZКоманд(camIndex, delay, 0, data);
        }

        public void setOnImageListener(OnImageListener listener)
        {
            соединение.setOnImageListener(listener);
        }

        public void removeOnImageListener(OnImageListener listener)
        {
            соединение.removeOnImageListener(listener);
        }

        public TVideoClient найтиВидеоКлиента(int номерПотока)
        {
            // Looks up the connection's video client by stream number.
            return соединение.найтиВидеоКлиента(номерПотока);
        }

        public TAudioClient найтиАудиоКлиента(int номерПотока)
        {
            return соединение.найтиАудиоКлиента(номерПотока);
        }

        public void ReconnectClients()
        {
            соединение.ReconnectClients();
        }

        #endregion

        #region подключение и отключение (IСерверВДиспетчере)

        /// <summary>
        /// A private delegate behind an explicitly implemented event: only the dispatcher, through
        /// IСерверВДиспетчере, can subscribe, and соединение_Ready raises it.
        /// </summary>
        private действиеССерверомВДиспетчереHandler подключён;
        event действиеССерверомВДиспетчереHandler IСерверВДиспетчере.Подключён
        {
            add { подключён += value; }
            remove { подключён -= value; }
        }
        public event действиеССерверомВДиспетчереHandler Отключён;
        public event действиеССерверомВДиспетчереHandler ОшибкаПриПопыткеПодключения;
        public event действиеССерверомВДиспетчереHandler ПлеерПодключён;
        public event действиеССерверомВДиспетчереHandler ПлеерОтключён;

        /// <summary>
        /// The IСерверПлеераHandler events are raised beside the dispatcher events in the same
        /// handlers, each with this server as argument.
        /// </summary>
        public event IСерверПлеераHandler СерверОтключён;
        public event IСерверПлеераHandler СерверПодключён;
        public event IСерверПлеераHandler ПлеерПодключен;
        public event IСерверПлеераHandler ОшибкаВхода;
        public event ОшибкаДоступаHandler ОшибкаДоступа;
        public event IСерверПлеераHandler PlayerConnectionFailed;

        /// <summary>
        /// The found server this connection was started for; the dispatcher compares its INN with
        /// the one that answered.
        /// </summary>
        public IНайденныйСервер Инициатор { get; set; }

        public override void подключиться()
        {
            соединение.подключиться();
        }

        /// <summary>
        /// Closes the connection and takes the server's objects out of the tree.
        /// </summary>
        public override void отключиться()
        {
            // The connection is closed first, then the objects are dropped; the alarm and the
            // Отключён events come from Server_DisconnectCompleted, and only if готов was set.
            соединение.отключится();
            сброситьОбъекты();
        }

        public void повторитьПопыткуПодключения()
        {
            // Calls the same ReconnectClients as the public method above.
            соединение.ReconnectClients();
        }

        /// <summary>
        /// Another server answered at the address (its INN differs from the one looked for): the
        /// objects built from the old settings are dropped and built again.
        /// </summary>
        public void OnПереподключениеКДругомуСерверу()
        {
            // Dropping first sets ioDevices to null, so the build that follows creates a fresh I/O
            // device object and adds it to the tree.
            сброситьОбъекты();
            построитьОбъекты();
        }

        private void соединение_Ready(Соединение sender)
        {
            // Objects are built before готов is set, and the events are raised last, so
            // subscribers see a ready server with all its objects.
            построитьОбъекты();
            готов = true;
            получитьСписокСобытий(); // the sources' menus offer the user events linked to them
            Статистика.сделатьЗапрос();
            // A new connection announces the links' state anew, once the server has reported it.
            StateChecker.Reset();
            // Starts a delayed Ethernet check after StateChecker.Reset.
            StateChecker.DelayedCheckEthernet();
            оповеститьОПодключении();
            Refresh();
            var h0 = подключён;
            if (h0 != null)
                h0(this);
            var h = СерверПодключён;
            if (h != null)
                h(this);
        }

        private void соединение_CantConnect(Соединение sender)
        {
            // Both connection failures are reported to listeners as the same
            // ОшибкаПриПопыткеПодключения with this server as sender.
            var h = ОшибкаПриПопыткеПодключения;
            if (h != null)
                h(this);
        }

        private void соединение_ОшибкаПриПопыткеПодключения(TServer sender)
        {
            var h = ОшибкаПриПопыткеПодключения;
            if (h != null)
                h(this);
        }

        private void соединение_LoginDenied(Соединение sender)
        {
            // The message is formatted with the server itself, so its text carries ToString, the
            // server's Название; LogSystem may be null here.
            LogSystem?.log_добавитьСобытие(new Событие(string.Format(Сообщение.ВходНаСерверОтклонён, this), ТипСобытияEnum.ОшибкаВхода, Маркер));
            var h = ОшибкаВхода;
            if (h != null)
                h(this);
        }

        private void соединение_AccessDenied(TTCPClient client)
        {
            var h = ОшибкаДоступа;
            if (h != null)
                h(this, this, Маркер);
        }

        private void соединение_ПлеерПодключен(Соединение sender)
        {
            var h = ПлеерПодключён;
            if (h != null)
                h(this);
            var h2 = ПлеерПодключен;
            if (h2 != null)
                h2(this);
        }

        private void Server_DisconnectCompleted(TControlClient client)
        {
            // Only the first disconnect after a Ready goes on; repeated reports, or ones before
            // any Ready, raise no alarm and no events.
            if (!готов)
                return;
            готов = false;
            Статистика.Сброс();
            оповеститьОбОтключении();
            // The GPIO states of the IP cameras are reset because the server can no longer report
            // them.
            foreach (var ip in видеоустройства.OfType<IPКамера>())
                ip.GPIO.ResetStates();
            Refresh();
            var h = Отключён;
            if (h != null)
                h(this);
            var h2 = СерверОтключён;
            if (h2 != null)
                h2(this);
        }

        #endregion

        #region объекты сервера

        /// <summary>
        /// Builds the cameras, audio inputs, I/O devices and users from the settings received.
        /// </summary>
        private void построитьОбъекты()
        {
            // The group takes the board-input count and the IP camera count as read at this
            // moment.
            видеоустройства.Построить(соединение, ЧислоВидеоВходовСПлатВидеоЗахвата, ЧислоIPКамер);
            аудиоустройства.Построить(соединение, получитьЧислоАудиовходов());
            // An existing I/O device object, such as one made by CreateIODevicesForTest, is kept
            // as it is and not added to the tree again.
            if (ioDevices == null)
            {
                ioDevices = new IODevices(this);
                ioDevices.добавитьСебяВДерево();
            }
            построитьПользователей();
            OnИзменениеПользователей();
        }

        private void сброситьОбъекты()
        {
            видеоустройства.Очистить();
            аудиоустройства.Очистить();
            if (ioDevices != null)
            {
                // Taken out of the tree before it is disposed, then nulled so the next build
                // creates a new one.
                ioDevices.убратьСебяИзДерева();
                ioDevices.Dispose();
                ioDevices = null;
            }
            пользователи.Clear();
        }

        private int получитьЧислоАудиовходов()
        {
            // Negative values are clamped: an "audio.inputs" of -1 gives 0 inputs.
            return Math.Max(0, соединение.получитьНастройкуInt("audio.inputs"));
        }

        public ГруппаКамер Видеоустройства
        {
            get { return видеоустройства; }
        }

        IГруппаКамер IСервер.Видеоустройства
        {
            get { return видеоустройства; }
        }

        public ГруппаЗвуков Аудиоустройства
        {
            get { return аудиоустройства; }
        }

        IГруппаЗвуков IСервер.Аудиоустройства
        {
            get { return аудиоустройства; }
        }

        public IODevices IODevices
        {
            get { return ioDevices; }
        }

        IIODevices IСервер.IODevices
        {
            get { return ioDevices; }
        }

        /// <summary>
        /// The server's event journal as a tree object; none is built by this client (no class of
        /// the code shows a server journal).
        /// </summary>
        public IЖурнал Журнал { get; private set; }

        [Category("Безопасность")]
        [utils.Convertors.DisplayName("Политика безопасности")]
        [Editor(typeof(utils.Editors.ПолитикаБезопасностиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ПолитикиБезопасности ПолитикиБезопасности
        {
            get { return политикиБезопасности; }
        }

        /// <summary>
        /// Number of inputs of the capture boards ("video.totalChannels").
        /// </summary>
        public int ЧислоВидеоВходовСПлатВидеоЗахвата
        {
            // Clamped at zero like the other counts, so a negative value builds no board inputs.
            get { return Math.Max(0, соединение.получитьНастройкуInt("video.totalChannels")); }
        }

        /// <summary>
        /// Number of IP cameras the server is set up for ("video.ipcams"); they follow the board
        /// inputs.
        /// </summary>
        [Category("Служебные")]
        [utils.Convertors.DisplayName("Число IP камер")]
        [Editor(typeof(utils.Editors.ЧислоIPКамерEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public int ЧислоIPКамер
        {
            get { return Math.Max(0, соединение.получитьНастройкуInt("video.ipcams")); }
            // The setter only sends "video.ipcams"; the camera group is rebuilt when that key
            // later comes through опознатьНастройку while готов is true.
            set { изменитьЧислоIPКамер(value); }
        }

        /// <summary>
        /// Number of video inputs of the server ("video.inputs"): the board inputs and the slots IP
        /// cameras may take (the IP camera count's editor and the registrators' managers bound it so).
        /// </summary>
        public int ОбщееЧислоВидеоВходов
        {
            get { return Math.Max(0, соединение.получитьНастройкуInt("video.inputs")); }
        }

        /// <summary>
        /// IP cameras that have a model set (the slots actually in use).
        /// </summary>
        public int ЧислоДобавленыхIPКамер
        {
            // Counts only IPКамера objects whose Состояние is Вкл; board inputs are never counted.
            get { return видеоустройства.OfType<IPКамера>().Count(c => c.Состояние == ВклВыклType.Вкл); }
        }

        /// <summary>
        /// Audio inputs of the server's own sound boards ("audio.inputs"); the sound of IP cameras
        /// is counted with the cameras.
        /// </summary>
        public int ОбщееЧислоАудиовходовИсключаяIPКамеры
        {
            get { return получитьЧислоАудиовходов(); }
        }

        public IEnumerable<Временная_зона> ВременныеЗоны
        {
            get { return временныеЗоны; }
        }

        [Category("Время")]
        [utils.Convertors.DisplayName("Временные зоны")]
        [Editor(typeof(utils.Editors.ВременнаяЗонаEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ВременныеЗоныCollection Временные_зоны
        {
            // Every read makes a new ВременныеЗоныCollection over the zone array.
            get { return new ВременныеЗоныCollection(временныеЗоны); }
        }

        public event СерверHandler ИзмененыВременныеЗоны;

        /// <summary>
        /// Writes the start and state of each zone; the objects that hang on zones are rebuilt when
        /// the server confirms.
        /// </summary>
        public void установитьВременныеЗоны(ВременныеЗоныCollection зоны)
        {
            // Bounded by both lengths, so a longer collection's extra zones are ignored and a
            // shorter one leaves the rest untouched.
            for (int i = 0; i < зоны.Length && i < временныеЗоны.Length; i++)
            {
                // A property is assigned only when its value differs, so unchanged zones are not
                // written again.
                if (временныеЗоны[i].Начало != зоны[i].Начало)
                    временныеЗоны[i].Начало = зоны[i].Начало;
                if (временныеЗоны[i].Включена != зоны[i].Включена)
                    временныеЗоны[i].Включена = зоны[i].Включена;
            }
        }

        #endregion

        #region настройки, пришедшие с сервера

        /// <summary>
        /// Every setting the server reports is offered to the object it belongs to.
        /// </summary>
        private bool соединение_PropertyChanged(string name, string value)
        {
            // Any exception from a handler is logged as a warning naming the setting, and the
            // setting counts as unrecognized, so it does not reach the connection.
            try
            {
                return опознатьНастройку(name, value);
            }
            catch (Exception ex)
            {
                // Unlike the login-denied path, LogSystem is used here without a null check.
                LogSystem.log_добавитьСобытие(new Событие("Ошибка разбора настройки " + name + ": " + ex.Message, ТипСобытияEnum.Предупреждение, Маркер));
                return false;
            }
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // The root clock key is consumed even when its value does not parse or no BIOS time
            // observer was given.
            if (настройка == "time")
            {
                int time;
                if (int.TryParse(value, out time) && serverBiosTimeObserver != null)
                    serverBiosTimeObserver.Check(this, time);
                return true;
            }
            // The statistics and analytics groups see each key before the prefix checks below, so
            // a key they accept goes nowhere else.
            if (опознатьНастройкуГрупп(настройка, value))
                return true;
            // The stripped name goes to the parameter handlers and the full key to StateChecker;
            // "server.eth0..." arrives as "eth0..." and as itself.
            if (настройка.StartsWith(строкаНастройки))
                return опознатьНастройкуСервера(настройка.Substring(строкаНастройки.Length), настройка, value);
            // Before Ready the counts are only accepted; the Ready handler builds the camera group
            // from them.
            if (настройка == "video.totalChannels" || настройка == "video.ipcams")
            {
                if (готов)
                    видеоустройства.Построить(соединение, ЧислоВидеоВходовСПлатВидеоЗахвата, ЧислоIPКамер);
                return true;
            }
            if (настройка.StartsWith(Видеовход.базоваяCтрокаНастройки))
                return видеоустройства.опознатьНастройку(настройка, value);
            if (настройка.StartsWith(Аудиовход.базоваяCтрокаНастройки))
            {
                // The audio count key also starts with the audio prefix, so it is caught here
                // before the group could take it as an input setting.
                if (настройка == "audio.inputs")
                {
                    if (готов)
                        аудиоустройства.Построить(соединение, получитьЧислоАудиовходов());
                    return true;
                }
                return аудиоустройства.опознатьНастройку(настройка, value);
            }
            // Every security key raises the security-changed event; users are rebuilt only for
            // "security.user" keys, and only once the server is ready.
            if (настройка.StartsWith("security."))
            {
                if (готов && настройка.StartsWith("security.user"))
                {
                    построитьПользователей();
                    OnИзменениеПользователей();
                }
                OnИзменениеНастроекБезопасности();
                return true;
            }
            // The I/O devices see only the keys everything above declined, and nothing while
            // ioDevices is null.
            if (ioDevices != null && ioDevices.опознатьНастройку(настройка, value))
                return true;
            return false;
        }

        private bool опознатьНастройкуСервера(string параметр, string настройка, string value)
        {
            // The first zone that accepts the parameter raises ИзмененыВременныеЗоны and returns
            // at once, skipping OnParameterChanged and Refresh.
            foreach (var зона in временныеЗоны)
            {
                if (зона.опознатьНастройку(параметр, value))
                {
                    var h = ИзмененыВременныеЗоны;
                    if (h != null)
                        h(this);
                    return true;
                }
            }
            // The current-zone parameter raises the zone event but, like the access rights, names
            // and Ethernet keys, then goes on to the common tail.
            if (параметр == Временная_зона.CURRENTTZ)
            {
                var h = ИзмененыВременныеЗоны;
                if (h != null)
                    h(this);
            }
            else if (права.опознатьНастройку(параметр, value))
            {
            }
            else if (параметр == "caption.text" || параметр == Title1251)
            {
                // Both the caption text and the Title1251 parameter count as a change of name.
                OnСменаИмени();
            }
            else if (параметр.StartsWith("eth"))
            {
                // The full key is passed, not the stripped one.
                StateChecker.CheckEthernet(настройка, value);
            }
            // Every "server." key that no zone took reaches OnParameterChanged and Refresh and is
            // reported as recognized.
            OnParameterChanged(параметр, value);
            Refresh();
            return true;
        }

        public event СерверHandler ИзменениеНастроекБезопасности;

        public void OnИзменениеНастроекБезопасности()
        {
            var h = ИзменениеНастроекБезопасности;
            if (h != null)
                h(this);
        }

        #endregion

        #region IEnumerable: камеры, звук, журнал, устройства

        public IEnumerator GetEnumerator()
        {
            // Each call returns a new СерверEnumerator over this server.
            return new СерверEnumerator(this);
        }

        #endregion

        public override string ToString()
        {
            // The display name alone; messages that also need the address use ToLongNameString.
            return Название;
        }

        /// <summary>
        /// The name with the address, for messages about this server.
        /// </summary>
        public string ToLongNameString()
        {
            // The name is followed by the address's text in parentheses.
            return Название + " (" + host + ")";
        }
    }
}
