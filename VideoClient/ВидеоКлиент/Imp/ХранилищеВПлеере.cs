/*
 * Wraps one StoragePlayer so a local archive can stand where the archive view expects a server's
 * player: it serves as that player and, through IСерверПлеера, as the server behind it. Playback,
 * filter and selection calls go straight to the player object. Switching record viewing, image
 * listeners and the connection events are handed to the storage object passed in, so the storage's
 * state and handlers stay the single source. Day-list events skip the storage and attach to the
 * StoragePlayer's own callbacks. In the tree it takes its icon kind and menu from the storage and
 * points back to it as ОбъектВРеале.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Clients;
using Codecs;
using commonUtils;
using Connections;
using Decoders;
using Domination.Net;
using HWControllers;
using packetParser;
using vi;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A storage (an archive folder or disk read on this machine) as the archive view sees it: VideoClient's
    /// StoragePlayer reads the archive and is the player; the day lists come from it, the objects,
    /// rights and the other events are the storage's. Like Плеер, it keeps the archive's own
    /// settings: export folder and quotas, NVR and auto-export modes.
    /// </summary>
    public class ХранилищеВПлеере : IПлеер, IОбъектВДереве, IComponent
    {
        /// <summary>The object inspector's site while the object is in its property grid (see ПередатчикКомманды).</summary>
        ISite IComponent.Site { get; set; }
        event EventHandler IComponent.Disposed { add { } remove { } }
        /// <summary>
        /// Empty because this object owns neither the StoragePlayer nor the storage; Хранилище
        /// destroys the player in its own close step. Handlers added to Disposed are dropped.
        /// </summary>
        void IDisposable.Dispose() { }

        /// <summary>
        /// The storage this view belongs to; it must also implement IОбъектВДереве, since вДереве
        /// casts it.
        /// </summary>
        private readonly IСерверПлеера сервер;
        /// <summary>
        /// storage and player hold the same StoragePlayer. storage is kept with its own type to
        /// reach the day-list callbacks and to expose it as TClient, and player serves every
        /// IPlayer call.
        /// </summary>
        private readonly StoragePlayer storage;
        private readonly IPlayer player;
        /// <summary>
        /// Lock object handed out by SyncRoot; nothing in this class locks on it itself.
        /// </summary>
        private readonly NamedObject syncRoot = new NamedObject("ХранилищеВПлеере.SyncRoot");
        /// <summary>
        /// Made per instance by DecoratorsFactory in the constructor, whereas Хранилище uses
        /// Decorators.Empty.
        /// </summary>
        private readonly Decorators decorators;
        private PathString путьЭкспорта = PathString.Empty;

        public ХранилищеВПлеере(IСерверПлеера хранилище, StoragePlayer player)
        {
            this.сервер = хранилище;
            this.storage = player;
            this.player = player;
            decorators = DecoratorsFactory.createDecorators(this);
        }

        public NamedObject SyncRoot
        {
            get { return syncRoot; }
        }

        IPlayer IПлеер._Player
        {
            get { return player; }
        }

        /// <summary>
        /// The storage reader as a stream client (VideoClient's StoragePlayer is one).
        /// </summary>
        public TClient TClient
        {
            get { return storage; }
        }

        #region IPlayer: the connection's player channel

        /// <summary>
        /// Every member of this region forwards unchanged to the StoragePlayer without null checks.
        /// player is readonly and set once in the constructor, so these calls reach the same
        /// StoragePlayer for the life of this object.
        /// </summary>
        public Domination.Net.Host Host { get { return player.Host; } }
        public TimeSpan ПрошлоВремениСПредыдущегоAddFile { get { return player.ПрошлоВремениСПредыдущегоAddFile; } }
        public bool ReadyToPlay { get { return player.ReadyToPlay; } }
        public THWControllerList ControllerList { get { return player.ControllerList; } }
        public ВерсияСервера Version { get { return player.Version; } }
        public SStorageFilter filter { get { return player.filter; } set { player.filter = value; } }
        public SStorageFilter2 filter2 { get { return player.filter2; } }
        public void SetFilter2() { player.SetFilter2(); }
        public СостояниеПлеераEnum СостояниеПлеера { get { return player.СостояниеПлеера; } set { player.СостояниеПлеера = value; } }
        public bool ОткладыватьПосылкуФильров { set { player.ОткладыватьПосылкуФильров = value; } }
        public CamerasDecoders Decoders { get { return player.Decoders; } set { player.Decoders = value; } }
        public int PlaySpeed { get { return player.PlaySpeed; } set { player.PlaySpeed = value; } }
        public int КамераСДельтаКадрами { get { return player.КамераСДельтаКадрами; } set { player.КамераСДельтаКадрами = value; } }
        public uint ПозицияПлеера { get { return player.ПозицияПлеера; } set { player.ПозицияПлеера = value; } }
        public void SetFrameDownCounter() { player.SetFrameDownCounter(); }
        public int FrameDownCounter { get { return player.FrameDownCounter; } }
        public void InvokeOnPlayerPosCallback() { player.InvokeOnPlayerPosCallback(); }
        public event OnPosCallback OnPlayerPosCallback { add { player.OnPlayerPosCallback += value; } remove { player.OnPlayerPosCallback -= value; } }
        public event OnLogCallback OnLogEventCallback { add { player.OnLogEventCallback += value; } remove { player.OnLogEventCallback -= value; } }
        public event Action<TClient, VideoAnalyticsEvent> VideoAnalytics { add { player.VideoAnalytics += value; } remove { player.VideoAnalytics -= value; } }
        public void SetSkipSec(int skipsec) { player.SetSkipSec(skipsec); }
        public ICodecSetting[] CodecSettings { get { return player.CodecSettings; } }
        public StorageItemRecordCollection DaysList { get { return player.DaysList; } }
        public StorageItemRecordCollection DayList { get { return player.DayList; } }
        public int DayOfDayList { get { return player.DayOfDayList; } }
        public sbyte Direction { get { return player.Direction; } }
        public void SelectCamera(int camno, bool selected, bool motionOnly, bool alarmOnly, bool analyticsOnly) { player.SelectCamera(camno, selected, motionOnly, alarmOnly, analyticsOnly); }
        public void SelectAudio(AudioChannel channel, bool selected) { player.SelectAudio(channel, selected); }
        public void SelectHW(bool selected) { player.SelectHW(selected); }
        public void SelectLog(bool selected) { player.SelectLog(selected); }
        public void SetFilter() { player.SetFilter(); }
        public void GetDaysList() { player.GetDaysList(); }
        public void GetDayList(int day_index) { player.GetDayList(day_index); }
        public void Rewind(int timepos) { player.Rewind(timepos); }
        public void Play(sbyte direction, bool useFilterAsIs) { player.Play(direction, useFilterAsIs); }
        public bool NeedDecode { get { return player.NeedDecode; } set { player.NeedDecode = value; } }
        public bool CameraSelected(int camno) { return player.CameraSelected(camno); }
        public bool SoundSelected(AudioChannel channel) { return player.SoundSelected(channel); }
        public bool HWSelected() { return player.HWSelected(); }
        public bool LogSelected() { return player.LogSelected(); }
        public bool IsAnalyticsSelected { get { return player.IsAnalyticsSelected; } }
        public ExportModeEnum ExportMode { get { return player.ExportMode; } set { player.ExportMode = value; } }
        public IOutputManager OutputManager { get { return player.OutputManager; } set { player.OutputManager = value; } }
        public BitArray CamNeedDecodeMask { get { return player.CamNeedDecodeMask; } }
        public DecodeStatistic GetStatistic(int camNo) { return player.GetStatistic(camNo); }
        public IBuffersManager BuffersManager { get { return player.BuffersManager; } set { player.BuffersManager = value; } }
        public void SuspendACK() { player.SuspendACK(); }
        public void ResumeACK() { player.ResumeACK(); }
        public PlayerListContext PlayerListContext { get { return player.PlayerListContext; } }
        /// <summary>
        /// The explicit IOutputManager members pass a stream client's log and hardware
        /// notifications to the player's own handlers.
        /// </summary>
        void IOutputManager.OnLogEvent(IStreamClient client) { player.OnLogEvent(client); }
        void IOutputManager.OnHWevent(IStreamClient client) { player.OnHWevent(client); }
        public DateTime Now { get { return player.Now; } }
        #endregion

        #region IПлеер

        /// <summary>
        /// A storage knows its cameras by the records only: what is selected is in the reader's
        /// filter (cameras, analytics; sound channels, without the hardware and log bits).
        /// </summary>
        public bool НеПодписаныНаВидео()
        {
            // Reads the player's current filter: with cammask 0 and analitycsMask 0 the result is
            // true, while cammask 1 gives false.
            var f = player.filter;
            return f.cammask == 0 && f.analitycsMask == 0;
        }

        public bool НеПодписаныНаАудио()
        {
            // Bits 4 and 8 of audiomask are masked off before the test. An audiomask of 12 (only
            // those two bits) still counts as no audio, while 13 leaves 1 and counts as
            // subscribed; any bit in ext_audio_mask also counts.
            var f = player.filter;
            return (f.audiomask & ~(4 | 8)) == 0 && f.ext_audio_mask == 0;
        }

        public bool НиНаЧтоНеПодписаны()
        {
            // True only when no video, no audio, no hardware and no log stream is selected; the
            // hardware and log flags are asked of the player rather than read from the filter.
            return НеПодписаныНаВидео() && НеПодписаныНаАудио() && !player.HWSelected() && !player.LogSelected();
        }

        public event СменаПозицииHandler СменаПозиции;

        /// <summary>
        /// Moves the archive to the given moment and tells the views.
        /// </summary>
        public void сменаПозиции(DateTime time)
        {
            // The time is turned into the player's time index before rewinding, and the views hear
            // of the new moment only after Rewind returns. The handler is copied first, so a
            // listener removed in between does not lead to a null call.
            player.Rewind(ВремяConverter.time2timeIndex(time));
            var h = СменаПозиции;
            if (h != null)
                h(time);
        }

        #endregion

        #region IСерверПлеера: the storage's

        public ВерсияСервера Версия { get { return сервер.Версия; } }
        /// <summary>
        /// Ready needs both the storage's own readiness and the player's ReadyToPlay; either one
        /// alone gives false.
        /// </summary>
        public bool Готов { get { return сервер.Готов && player.ReadyToPlay; } }
        public string INN { get { return сервер.INN; } }
        /// <summary>
        /// This object is its own player, so ПлеерСоздан is always true, unlike on Хранилище, where
        /// it depends on whether a player has been made yet.
        /// </summary>
        IПлеер IСерверПлеера.Плеер { get { return this; } }
        public bool ПлеерСоздан { get { return true; } }
        /// <summary>
        /// These two modes are this object's own values and are neither passed to nor read from the
        /// storage's properties of the same names.
        /// </summary>
        public bool РежимNVR { get; set; }
        public bool РежимАвтоэкспорта { get; set; }

        /// <summary>
        /// Subscriptions go straight to the player by camera number or audio channel, without the
        /// null checks that Хранилище's versions make for a closed player.
        /// </summary>
        public bool подписаныНаВидеопоток(int номерПотока) { return player.CameraSelected(номерПотока); }
        public void подписатьсяНаВидеоПоток(IВидеовход камера) { player.SelectCamera(камера.ПорядковыйНомер, true, false, false, false); }
        public void отписатьсяСВидеопотока(IВидеовход камера, bool reconnect) { player.SelectCamera(камера.ПорядковыйНомер, false, false, false, false); }
        public bool подписаныНаАудиопоток(IАудиоустройство звук) { return player.SoundSelected(звук.AudioChannel); }
        public void подписатьсяНаАудиоПоток(IАудиоустройство звук) { player.SelectAudio(звук.AudioChannel, true); }
        public void отписатьсяСАудиоПотока(IАудиоустройство звук, bool reconnect) { player.SelectAudio(звук.AudioChannel, false); }
        /// <summary>
        /// Re-sends the current filter to the player instead of asking the storage to reconnect,
        /// which for a Хранилище would close it and read its folder again.
        /// </summary>
        public void ReconnectClients() { player.SetFilter(); }
        /// <summary>
        /// For a Хранилище, viewing on and off go through it, so its viewing flag, its readiness
        /// check and its ПлеерПодключен event stay in step with this view.
        /// </summary>
        public void выключитьПросмотрЗаписи() { сервер.выключитьПросмотрЗаписи(); }
        public void включитьПросмотрЗаписи(bool personalThread) { сервер.включитьПросмотрЗаписи(personalThread); }
        /// <summary>
        /// For a Хранилище, image listeners are attached to the player it holds at that moment;
        /// when it holds none, the call does nothing.
        /// </summary>
        public void removeOnImageListener(OnImageListener listener) { сервер.removeOnImageListener(listener); }
        public void setOnImageListener(OnImageListener listener) { сервер.setOnImageListener(listener); }

        /// <summary>
        /// Day-list handlers go directly onto the StoragePlayer's callbacks, not onto the storage's
        /// relay events. Both routes reach the same callbacks, since Хранилище relays them from
        /// this player.
        /// </summary>
        public event OnDayListCallback ПолучениеСпискаЗаписейДня { add { storage.OnDayListReadCallback += value; } remove { storage.OnDayListReadCallback -= value; } }
        public event OnDaysListCallback ПолучениеСпискаДнейСЗаписями { add { storage.OnDaysListReadCallback += value; } remove { storage.OnDaysListReadCallback -= value; } }
        /// <summary>
        /// The remaining events are the storage's own, so subscribing here is subscribing there.
        /// Connecting and disconnecting are raised once, by the storage, and for a Хранилище with
        /// the storage as sender.
        /// </summary>
        public event IСерверПлеераHandler СерверОтключён { add { сервер.СерверОтключён += value; } remove { сервер.СерверОтключён -= value; } }
        public event IСерверПлеераHandler СерверПодключён { add { сервер.СерверПодключён += value; } remove { сервер.СерверПодключён -= value; } }
        public event IСерверПлеераHandler ПлеерПодключен { add { сервер.ПлеерПодключен += value; } remove { сервер.ПлеерПодключен -= value; } }
        public event OnChangeRecordsCallback ДобавилиФайлЗаписи { add { сервер.ДобавилиФайлЗаписи += value; } remove { сервер.ДобавилиФайлЗаписи -= value; } }
        public event OnChangeRecordsCallback УдалилиФайлЗаписи { add { сервер.УдалилиФайлЗаписи += value; } remove { сервер.УдалилиФайлЗаписи -= value; } }
        public event IСерверПлеераHandler ОшибкаВхода { add { сервер.ОшибкаВхода += value; } remove { сервер.ОшибкаВхода -= value; } }
        public event ОшибкаДоступаHandler ОшибкаДоступа { add { сервер.ОшибкаДоступа += value; } remove { сервер.ОшибкаДоступа -= value; } }
        public event IСерверПлеераHandler PlayerConnectionFailed { add { сервер.PlayerConnectionFailed += value; } remove { сервер.PlayerConnectionFailed -= value; } }

        public int ПорядковыйНомер { get { return 0; } }
        /// <summary>
        /// Reported as a server, not as a storage. Маркер is built from the player's Host and this
        /// category, so it is not the storage's marker, and CompareTo orders this object by it.
        /// </summary>
        public ТипИсточникаEnum Категория { get { return ТипИсточникаEnum.Server; } }
        /// <summary>
        /// Returns the storage itself when it is an IСервер, as Хранилище is; otherwise returns the
        /// server it belongs to.
        /// </summary>
        public IСервер Сервер { get { return сервер as IСервер ?? сервер.Сервер; } }
        public void подключиться() { }
        /// <summary>
        /// отключиться only turns record viewing off and leaves the storage open, while
        /// подключиться does nothing.
        /// </summary>
        public void отключиться() { выключитьПросмотрЗаписи(); }
        public МаркерИсточника Маркер { get { return new МаркерИсточника(Host, 0, Категория); } }

        public int CompareTo(object obj)
        {
            var другой = obj as IИсточникСигнала;
            return другой == null ? 1 : Маркер.CompareTo(другой.Маркер);
        }

        public int Уровень_доступа { get { return сервер.Уровень_доступа; } }
        public IДоступ Права { get { return сервер.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return сервер.ПолитикаБезопасности; } }
        /// <summary>
        /// Connecting is allowed exactly when the storage may be played back. The other three
        /// rights come from the storage's matching ones.
        /// </summary>
        public bool МожемПодключиться { get { return сервер.МожемВоспроизводить; } }
        public bool МожемНастраивать { get { return сервер.МожемНастраивать; } }
        public bool МожемВоспроизводить { get { return сервер.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return сервер.МожемУправлять; } }

        #endregion

        #region экспорт и квоты

        [Description("Папка, в которую выгружается архив"), Category("Экспорт"), System.ComponentModel.DisplayName("Путь экспорта")]
        [Editor(typeof(ВидеоКлиент.utils.Editors.ВыборПутиЭкспортаEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public PathString ПутьЭкспорта
        {
            get { return путьЭкспорта; }
            // Each set raises ПутьЭкспортаИзменён, even when the value is unchanged; the handler
            // is copied to a local first.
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
            // Like the export path, every set raises КвотаИзменёна, whether or not the value
            // changed.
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

        /// <summary>
        /// Both memory quotas raise one shared event on every set, so a listener cannot tell which
        /// of the two changed.
        /// </summary>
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

        /// <summary>
        /// Casts on every use; a сервер that is not an IОбъектВДереве throws InvalidCastException
        /// here.
        /// </summary>
        private IОбъектВДереве вДереве { get { return (IОбъектВДереве)сервер; } }

        /// <summary>
        /// The icon kind and context menu are the storage's, so this node offers the same commands
        /// as the storage node.
        /// </summary>
        public int Отображение { get { return вДереве.Отображение; } }
        Decorators IОбъектВДереве.Декораторы { get { return decorators; } }
        public System.Collections.Generic.IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню() { return вДереве.ПолучитьКомандыДляКонтекстногоМеню(); }
        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            // Notifies this object's own factory, not the storage's, passing an empty property
            // name.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        /// <summary>
        /// Pairs with Хранилище.ОбъектВПлеере, which returns this object, so each side can reach
        /// the other.
        /// </summary>
        public IОбъектВДереве ОбъектВПлеере { get { return this; } }
        public IОбъектВДереве ОбъектВРеале { get { return вДереве; } }

        public void добавитьСебяВДерево()
        {
            // Added with a null parent, as the storage adds itself.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.добавитьОбъектВДерево(null, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion

        public override string ToString()
        {
            // Shows the storage's text, which for Хранилище is its host.
            return сервер.ToString();
        }
    }
}
