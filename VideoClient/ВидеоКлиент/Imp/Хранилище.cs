using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Clients;
using Domination.Net;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// An archive on the client's own file system (a folder or a server's disk moved to the
    /// client), viewed like a server in the archive view: its folder is read by VideoClient's storage
    /// reader and played by a StoragePlayer. Init reads the folder's index in the background and
    /// raises СерверПодключён when the archive can be played; включитьПросмотрЗаписи connects the
    /// player (ПлеерПодключен) and asks for the days with records. Its cameras and audio inputs
    /// are those its description (info.xml, StorageRecInfo) lists.
    /// </summary>
    public abstract class Хранилище : IСервер, IОбъектВДереве, IComponent
    {
        /// <summary>The object inspector's site while the object is in its property grid (see ПередатчикКомманды).</summary>
        ISite IComponent.Site { get; set; }
        event EventHandler IComponent.Disposed { add { } remove { } }

        private readonly ГруппаКамерВХранилище видеоустройства = new ГруппаКамерВХранилище();
        private readonly ГруппаЗвуковВХранилище аудиоустройства = new ГруппаЗвуковВХранилище();
        private Hardware.IODevicesВХранилище ioDevices;
        private StorageRecInfo devicesInfo;
        private readonly FileSystemSource host;
        protected readonly СистемныеОбъекты системныеОбъекты;
        private readonly Decorators decorators = Decorators.Empty;
        private readonly IДоступ права;
        private IStorageFolder storageFolder;
        private StoragePlayer player;
        private IПлеер плеер;
        private bool готов;
        private bool просмотрВключён;
        private bool закрыто;
        private PathString путьЭкспорта = PathString.Empty;

        protected Хранилище(FileSystemSource host, СистемныеОбъекты системныеОбъекты)
        {
            this.host = host;
            this.системныеОбъекты = системныеОбъекты;
            права = new ДоступЗаглушка(this);
        }

        public FileSystemSource Host
        {
            get { return host; }
        }

        Host IИсточникСигнала.Host
        {
            get { return host; }
        }

        /// <summary>
        /// The folder the archive lies in.
        /// </summary>
        public virtual PathString Папка
        {
            get { return host.GetPath(); }
        }

        /// <summary>
        /// Reads the storage of this folder: one reader kind a storage kind.
        /// </summary>
        protected abstract StorageReader создатьЧитателя(IStorageFolder folder);

        /// <summary>
        /// Prepares the storage before its folder is read (a disk is given its folder first);
        /// false when it can not be read.
        /// </summary>
        protected virtual bool подготовить()
        {
            return true;
        }

        /// <summary>
        /// Frees what подготовить took.
        /// </summary>
        protected virtual void освободить()
        {
        }

        private IStorageFolderManager МенеджерПапок
        {
            get
            {
                lock (системныеОбъекты)
                {
                    if (системныеОбъекты.StorageFolderManager == null)
                        системныеОбъекты.StorageFolderManager = new StorageFolderManager(системныеОбъекты.logSystem);
                    return системныеОбъекты.StorageFolderManager;
                }
            }
        }

        #region жизнь хранилища

        /// <summary>
        /// Starts reading the folder; СерверПодключён (or PlayerConnectionFailed) follows.
        /// </summary>
        public void Init()
        {
            закрыто = false;
            if (!подготовить() || Папка.IsEmpty)
            {
                OnСобытие(PlayerConnectionFailed);
                return;
            }
            МенеджерПапок.Acquire(Папка).ContinueWith(открыть);
        }

        private void открыть(Task<IStorageFolder> задача)
        {
            if (закрыто)
                return;
            if (задача.IsFaulted || задача.IsCanceled || задача.Result == null)
            {
                string причина = задача.Exception != null ? задача.Exception.GetBaseException().Message : "папка недоступна";
                LogSystem.log_добавитьСобытие(new Событие("Не удалось открыть хранилище \"" + host + "\": " + причина, ТипСобытияEnum.ОшибкаВСистеме, Маркер));
                OnСобытие(PlayerConnectionFailed);
                return;
            }
            try
            {
                обновитьИз(StorageRecInfo.загрузить(Папка) ?? new StorageRecInfo(Папка));
                storageFolder = задача.Result;
                player = new StoragePlayer(Папка, создатьЧитателя(storageFolder), системныеОбъекты.DecodersManager, LogSystem);
                player.OnDaysListReadCallback += p => { var h = ПолучениеСпискаДнейСЗаписями; if (h != null) h(p); };
                player.OnDayListReadCallback += p => { var h = ПолучениеСпискаЗаписейДня; if (h != null) h(p); };
                плеер = создатьПлеер(player);
            }
            catch (Exception ex)
            {
                LogSystem.log_добавитьСобытие(new Событие("Ошибка чтения хранилища \"" + host + "\": " + ex.Message, ТипСобытияEnum.ОшибкаВСистеме, Маркер));
                OnСобытие(PlayerConnectionFailed);
                return;
            }
            готов = true;
            Refresh();
            OnСобытие(СерверПодключён);
        }

        /// <summary>
        /// The archive view of this storage over its player.
        /// </summary>
        protected virtual IПлеер создатьПлеер(StoragePlayer storagePlayer)
        {
            return new ХранилищеВПлеере(this, storagePlayer);
        }

        /// <summary>
        /// Reads the folder anew (its records changed on disk).
        /// </summary>
        public void Обновить()
        {
            МенеджерПапок.Reset(Папка);
            bool былВключён = просмотрВключён;
            закрыть();
            if (былВключён)
                СерверПодключён += включитьПослеОбновления;
            Init();
        }

        private void включитьПослеОбновления(IСерверПлеера sender)
        {
            СерверПодключён -= включитьПослеОбновления;
            включитьПросмотрЗаписи(false);
        }

        /// <summary>
        /// Closes the storage: the player stops, the tree forgets it.
        /// </summary>
        public void Done()
        {
            закрыть();
            убратьСебяИзДерева();
        }

        private void закрыть()
        {
            закрыто = true;
            bool былГотов = готов;
            выключитьПросмотрЗаписи();
            готов = false;
            var p = player;
            player = null;
            плеер = null;
            if (p != null)
                p.Destroy();
            освободить();
            if (былГотов)
                OnСобытие(СерверОтключён);
        }

        private void OnСобытие(IСерверПлеераHandler handler)
        {
            if (handler != null)
                handler(this);
        }

        #endregion

        #region описание хранилища и его объекты

        /// <summary>
        /// What the storage holds records of: cameras, audio inputs, devices and the time span.
        /// </summary>
        public StorageRecInfo DevicesInfo
        {
            get { return devicesInfo ?? (devicesInfo = new StorageRecInfo(Папка)); }
        }

        /// <summary>
        /// The first moment with records; DateTime.MaxValue while the description knows none.
        /// </summary>
        public DateTime ДатаС
        {
            get { return DevicesInfo.Начало; }
        }

        /// <summary>
        /// The last moment with records; DateTime.MinValue while the description knows none.
        /// </summary>
        public DateTime ДатаПо
        {
            get { return DevicesInfo.Конец; }
        }

        /// <summary>
        /// Takes a (re)built description and makes the storage's objects after it.
        /// </summary>
        public void обновитьИз(StorageRecInfo info)
        {
            foreach (IОбъектВДереве прежний in this)
            {
                прежний.убратьСебяИзДерева();
                прежний.ОбъектВПлеере?.убратьСебяИзДерева(); // (shown as that in an archive view)
            }
            devicesInfo = info;
            var камеры = new List<IВидеовход>();
            foreach (ВидеоЗаглушка заглушка in DevicesInfo.Камеры)
            {
                var камера = new КамераСоЗвукомВХранилище(this, заглушка.ПорядковыйНомер);
                if (!string.IsNullOrEmpty(заглушка.Имя))
                    камера.Название = заглушка.Имя;
                камеры.Add(камера);
            }
            видеоустройства.Заменить(камеры);
            var звуки = new List<IАудиоустройство>();
            foreach (АудиоЗаглушка заглушка in DevicesInfo.Звуки)
                звуки.Add(new ЗвукВХранилище(this, заглушка.ПорядковыйНомер, заглушка.AudioChannel));
            аудиоустройства.Заменить(звуки);
            // the contacts and controllers the description names (shown once made)
            Hardware.IODevicesВХранилище новые = null;
            if (DevicesInfo.Контакты.Count > 0 || DevicesInfo.Контролёры.Count > 0)
            {
                новые = new Hardware.IODevicesВХранилище(this);
                foreach (Hardware.КонтактЗаглушка заглушка in DevicesInfo.Контакты)
                    новые._Контакты.добавитьКонтакт(new Hardware.НовыйКонтакт(новые, заглушка.ПорядковыйНомер) { Имя = заглушка.Имя });
                foreach (Hardware.КонтролёрЗаглушка заглушка in DevicesInfo.Контролёры)
                    новые.Контроллёры.добавитьКонтролёр(заглушка.создатьОбъект(новые));
            }
            var прежние = ioDevices;
            ioDevices = новые;
            if (прежние != null)
                прежние.Dispose();
            // shown under the storage in the tree, as a server's are
            foreach (IОбъектВДереве объект in this)
                объект.добавитьСебяВДерево();
            Refresh();
        }

        public IГруппаКамер Видеоустройства
        {
            get { return видеоустройства; }
        }

        public IГруппаЗвуков Аудиоустройства
        {
            get { return аудиоустройства; }
        }

        public ВидеоКлиент.Imp.Hardware.IIODevices IODevices
        {
            get { return ioDevices; }
        }

        public int ОбщееЧислоВидеоВходов
        {
            get { return видеоустройства.Count; }
        }

        public int ОбщееЧислоАудиовходовИсключаяIPКамеры
        {
            get { return аудиоустройства.Count; }
        }

        /// <summary>
        /// A storage does not tell board inputs from IP cameras.
        /// </summary>
        public int ЧислоIPКамер
        {
            get { return 0; }
        }

        /// <summary>
        /// Cameras, audio inputs, then the I/O devices.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            var все = new List<object>();
            все.AddRange(видеоустройства);
            foreach (var звук in аудиоустройства)
                все.Add(звук);
            if (ioDevices != null)
                все.Add(ioDevices);
            return все.GetEnumerator();
        }

        #endregion

        #region IСервер: what a storage does not have

        public СистемныеОбъекты СистемныеОбъекты
        {
            get { return системныеОбъекты; }
        }

        /// <summary>
        /// A storage has no users, no journal and no security policies of a server.
        /// </summary>
        public ПолитикиБезопасности ПолитикиБезопасности
        {
            get { return null; }
        }

        public IEnumerable<IПользователь> Пользователи
        {
            get { return Enumerable.Empty<IПользователь>(); }
        }

        public IЖурнал Журнал
        {
            get { return null; }
        }

        public event OnLogCallback OnLogEventCallback
        {
            add { if (player != null) player.OnLogEventCallback += value; }
            remove { if (player != null) player.OnLogEventCallback -= value; }
        }

        public int timeOffset
        {
            get { return 0; }
        }

        public bool ИзмененияРазрешены
        {
            get { return false; }
        }

        public void OnИзменениеНастроекБезопасности()
        {
        }

        public bool ТолькоПодводкаВремени
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing overwrites a storage.
        /// </summary>
        public DateTime ПозицияПерезаписи
        {
            get { return DateTime.MinValue; }
        }

        public System.Net.IPEndPoint LocalEndPoit
        {
            get { return null; }
        }

        /// <summary>
        /// The time of the record played.
        /// </summary>
        public DateTime Now
        {
            get { return player != null ? ((ITimeService)player).Now : DateTime.Now; }
        }

        #endregion

        #region IСерверПлеера

        public bool Готов
        {
            get { return готов; }
        }

        public ВерсияСервера Версия
        {
            get { return player != null ? player.Version : null; }
        }

        public string INN
        {
            get { return string.Empty; }
        }

        public IПлеер Плеер
        {
            get { return плеер; }
        }

        public bool ПлеерСоздан
        {
            get { return плеер != null; }
        }

        public bool РежимNVR { get; set; }
        public bool РежимАвтоэкспорта { get; set; }

        public void включитьПросмотрЗаписи(bool personalThread)
        {
            if (!готов || player == null)
                return;
            просмотрВключён = true;
            OnСобытие(ПлеерПодключен);
            player.GetDaysList();
        }

        public void выключитьПросмотрЗаписи()
        {
            if (!просмотрВключён)
                return;
            просмотрВключён = false;
            if (player != null)
                player.Play(0, false);
        }

        public bool подписаныНаВидеопоток(int номерПотока)
        {
            return player != null && player.CameraSelected(номерПотока);
        }

        public void подписатьсяНаВидеоПоток(IВидеовход камера)
        {
            if (player != null)
                player.SelectCamera(камера.ПорядковыйНомер, true, false, false, false);
        }

        public void отписатьсяСВидеопотока(IВидеовход камера, bool reconnect)
        {
            if (player != null)
                player.SelectCamera(камера.ПорядковыйНомер, false, false, false, false);
        }

        public bool подписаныНаАудиопоток(IАудиоустройство звук)
        {
            return player != null && player.SoundSelected(звук.AudioChannel);
        }

        public void подписатьсяНаАудиоПоток(IАудиоустройство звук)
        {
            if (player != null)
                player.SelectAudio(звук.AudioChannel, true);
        }

        public void отписатьсяСАудиоПотока(IАудиоустройство звук, bool reconnect)
        {
            if (player != null)
                player.SelectAudio(звук.AudioChannel, false);
        }

        /// <summary>
        /// A storage has no connections of its own; it reads its folder anew.
        /// </summary>
        public void ReconnectClients()
        {
            Обновить();
        }

        public void setOnImageListener(OnImageListener listener)
        {
            if (player != null)
                player.OnImageReadCallback += listener.OnImage;
        }

        public void removeOnImageListener(OnImageListener listener)
        {
            if (player != null)
                player.OnImageReadCallback -= listener.OnImage;
        }

        public event OnDayListCallback ПолучениеСпискаЗаписейДня;
        public event OnDaysListCallback ПолучениеСпискаДнейСЗаписями;

        public event OnPosCallback OnPlayerPosCallback
        {
            add { if (player != null) player.OnPlayerPosCallback += value; }
            remove { if (player != null) player.OnPlayerPosCallback -= value; }
        }

        public event IСерверПлеераHandler СерверОтключён;
        public event IСерверПлеераHandler СерверПодключён;
        public event IСерверПлеераHandler ПлеерПодключен;

        /// <summary>
        /// Files are added to a storage by the export, not by a server: no one raises these.
        /// </summary>
        public event OnChangeRecordsCallback ДобавилиФайлЗаписи { add { } remove { } }
        public event OnChangeRecordsCallback УдалилиФайлЗаписи { add { } remove { } }
        public event IСерверПлеераHandler ОшибкаВхода { add { } remove { } }
        public event ОшибкаДоступаHandler ОшибкаДоступа { add { } remove { } }

        public event IСерверПлеераHandler PlayerConnectionFailed;

        #endregion

        #region источник сигнала и права

        public int ПорядковыйНомер
        {
            get { return 0; }
        }

        public ТипИсточникаEnum Категория
        {
            get { return ТипИсточникаEnum.Хранилище; }
        }

        /// <summary>
        /// A storage belongs to no server.
        /// </summary>
        public IСервер Сервер
        {
            get { return null; }
        }

        public МаркерИсточника Маркер
        {
            get { return new МаркерИсточника(host, 0, Категория); }
        }

        public int CompareTo(object obj)
        {
            var другой = obj as IИсточникСигнала;
            return другой == null ? 1 : Маркер.CompareTo(другой.Маркер);
        }

        public ILogSystem LogSystem
        {
            get { return системныеОбъекты.logSystem; }
        }

        /// <summary>
        /// The client's own files: no server rights apply, it can be played and nothing else.
        /// </summary>
        public int Уровень_доступа
        {
            get { return 0; }
        }

        public IДоступ Права
        {
            get { return права; }
        }

        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
        {
            get { return null; }
        }

        public bool МожемПодключиться { get { return true; } }
        public bool МожемНастраивать { get { return false; } }
        public bool МожемВоспроизводить { get { return true; } }
        public bool МожемУправлять { get { return false; } }

        #endregion

        #region экспорт и квоты

        [Description("Папка, в которую выгружается архив"), Category("Экспорт"), DisplayName("Путь экспорта")]
        [Editor(typeof(ВидеоКлиент.utils.Editors.ВыборПутиЭкспортаEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public PathString ПутьЭкспорта
        {
            get { return путьЭкспорта; }
            set
            {
                путьЭкспорта = value;
                var h = ПутьЭкспортаИзменён;
                if (h != null)
                    h(this);
            }
        }

        public event IОбъектСПутёмЭкспортаHandler ПутьЭкспортаИзменён;

        private ulong квота;
        public ulong Квота
        {
            get { return квота; }
            set
            {
                квота = value;
                var h = КвотаИзменёна;
                if (h != null)
                    h(this);
            }
        }

        public event IОбъектСПутёмЭкспортаИКвотойHandler КвотаИзменёна;

        public ПоведениеПриПревышенииКвотыEnum ПоведениеПриПревышенииКвоты { get; set; }

        private ulong квотаПамятиВРеальномВремени;
        private ulong квотаПамятиВПлеере;

        public ulong КвотаПамятиВРеальномВремени
        {
            get { return квотаПамятиВРеальномВремени; }
            set { квотаПамятиВРеальномВремени = value; OnКвотаПамятиИзменёна(); }
        }

        public ulong КвотаПамятиВПлеере
        {
            get { return квотаПамятиВПлеере; }
            set { квотаПамятиВПлеере = value; OnКвотаПамятиИзменёна(); }
        }

        public event IОбъектСКвотамиПамятиHandler КвотаПамятиИзменёна;

        private void OnКвотаПамятиИзменёна()
        {
            var h = КвотаПамятиИзменёна;
            if (h != null)
                h(this);
        }

        #endregion

        #region дерево

        public int Отображение
        {
            get { return (int)Категория; }
        }

        Decorators IОбъектВДереве.Декораторы
        {
            get { return decorators; }
        }

        /// <summary>
        /// Takes the storage out of the client (the main form's Хранилище_Удалить), rebuilds its index.
        /// </summary>
        public StorageContextMenuCommander ContextMenuCommander { get; set; }

        public virtual IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>();
            if (ContextMenuCommander != null)
            {
                результат.Add(new КоммандаКонтекстногоМеню("Отключить хранилище", (sender, e) => ContextMenuCommander.Удалить(this)));
                результат.Add(new КоммандаКонтекстногоМеню("Построить описание", (sender, e) => ContextMenuCommander.ПостроитьОписание(this)));
            }
            return результат;
        }

        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере
        {
            get { return плеер as IОбъектВДереве ?? this; }
        }

        public IОбъектВДереве ОбъектВРеале
        {
            get { return this; }
        }

        public void добавитьСебяВДерево()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.добавитьОбъектВДерево(null, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion

        /// <summary>
        /// Closes the storage (as Done).
        /// </summary>
        public void Dispose()
        {
            Done();
        }

        public override string ToString()
        {
            return host.ToString();
        }
    }
}
