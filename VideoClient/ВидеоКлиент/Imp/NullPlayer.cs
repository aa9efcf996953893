/*
 * Stands in for a player that has no server behind it. Queries return fixed neutral values such as
 * false, 0, null, empty collections, the Stop state or the minimum time. Setters and commands drop
 * their input, and event add and remove accessors store no handler, so nothing is ever raised. The
 * Decoders property and the decode mask are the only state kept. The only outward action is
 * включитьПросмотрЗаписи, which runs the callback given to the constructor. OutputManager and
 * Плеер return this same object, so callers that expect a linked output manager or player keep
 * working with it.
 */
using Clients;
using Codecs;
using Connections;
using Decoders;
using Domination.Net;
using HWControllers;
using packetParser;
using System;
using System.Collections;
using vi;

namespace ВидеоКлиент.Imp
{
    public class NullPlayer : IПлеер
    {
        /// <summary>
        /// Optional callback run by включитьПросмотрЗаписи. It may be null, and then that call does
        /// nothing.
        /// </summary>
        NoArgsHandler createPlayer;
        public NullPlayer(NoArgsHandler createPlayer)
        {
            this.createPlayer = createPlayer;
        }

        /// <summary>
        /// Lock object owned by this instance and handed out unchanged by SyncRoot. No member of
        /// this class takes it.
        /// </summary>
        readonly NamedObject syncRoot = new NamedObject("NullPlayer.syncRoot");
        public NamedObject SyncRoot
        {
            get { return syncRoot; }
        }

        /// <summary>
        /// All three subscription checks report that nothing is subscribed, which matches the
        /// subscribe and unsubscribe methods below: they do nothing.
        /// </summary>
        public bool НиНаЧтоНеПодписаны()
        {
            return true;
        }

        public bool НеПодписаныНаВидео()
        {
            return true;
        }

        public bool НеПодписаныНаАудио()
        {
            return true;
        }

        public void сменаПозиции(DateTime time)
        {
        }

        /// <summary>
        /// The accessors neither store nor call handlers, so a subscriber never gets a position
        /// change, and removing one is also a no-op.
        /// </summary>
        public event СменаПозицииHandler СменаПозиции { add { } remove { } }

        /// <summary>
        /// The getter gives null, so callers must check it before use. Assigning a value has no
        /// effect.
        /// </summary>
        public IBuffersManager BuffersManager
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Reached only through an IПлеер reference. There is no inner player, so the result is
        /// null.
        /// </summary>
        IPlayer IПлеер._Player
        {
            get { return null; }
        }

        public void InvokeOnPlayerPosCallback()
        {
        }

        public PlayerListContext PlayerListContext
        {
            // Each read builds a fresh PlayerListContext. Changes made to the returned object are
            // lost, and two reads never give the same instance.
            get { return new PlayerListContext(); }
            set { }
        }
        /// <summary>
        /// TimeSpan.MaxValue compares as longer than any finite interval.
        /// </summary>
        public TimeSpan ПрошлоВремениСПредыдущегоAddFile
        { get { return TimeSpan.MaxValue; } }

        public void ResumeACK() { }
        public void SuspendACK() { }
        public bool ReadyToPlay { get { return false; } }

        public int КамераСДельтаКадрами 
        {
            get { return -1; }
            set { }             
        }

        /// <summary>
        /// Backing field for Decoders. This is the only property here whose setter stores a value,
        /// so a read returns what was last assigned, or null before any assignment.
        /// </summary>
        CamerasDecoders decoders;

        public CamerasDecoders Decoders
        {
            get { return decoders; }
            set { decoders = value; }
        }

        /// <summary>
        /// Write-only. The value is accepted and dropped.
        /// </summary>
        public bool ОткладыватьПосылкуФильров
        {
            set { }
        }

        public bool LogSelected()
        {
            return false;
        }

        public bool IsAnalyticsSelected
        {
            get { return false; }
        }

        public void SelectAudio(AudioChannel channel, bool selected)
        {
        }

        public void GetDaysList()
        {
        }

        public void SelectHW(bool selected)
        {
        }

        public sbyte Direction
        {
            get { return 0; }
        }

        public int PlaySpeed
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// A new default SStorageFilter2 on every read, so edits to the result do not persist.
        /// </summary>
        public SStorageFilter2 filter2
        {
            get { return new SStorageFilter2(); }
        }

        public event OnLogCallback OnLogEventCallback { add { } remove { } }

        public event Action<TClient, VideoAnalyticsEvent> VideoAnalytics { add { } remove { } }

        public int DayOfDayList
        {
            get { return 0; }
        }

        public bool NeedDecode
        {
            get { return false; }
            set { }
        }

        public StorageItemRecordCollection DaysList
        {
            get { return StorageItemRecordCollection.Empty; }
        }

        /// <summary>
        /// Like filter2, this returns a new default SStorageFilter on each read and ignores
        /// assignments.
        /// </summary>
        public SStorageFilter filter
        {
            get { return new SStorageFilter(); }
            set { }
        }

        public StorageItemRecordCollection DayList
        {
            get { return StorageItemRecordCollection.Empty; }
        }

        public СостояниеПлеераEnum СостояниеПлеера
        {
            // Always reports Stop, and assignments never change it.
            get { return СостояниеПлеераEnum.Stop; }
            set { }
        }

        public void SelectCamera(int camno, bool selected, bool motionOnly,
            bool alarmOnly, bool analyticsOnly)
        {
        }

        public ICodecSetting[] CodecSettings
        {
            // A new empty array on each call. It is created as CodecSetting[] and returned as
            // ICodecSetting[] through reference-array covariance.
            get { return new CodecSetting[0]; }
        }

        public void Play(sbyte direction, bool useFilterAsIs)
        {
        }

        public bool HWSelected()
        {
            return false;
        }

        public void GetDayList(int day_index)
        {
        }

        /// <summary>
        /// A new, empty-constructed controller list on every read.
        /// </summary>
        public THWControllerList ControllerList
        {
            get { return new THWControllerList();  }
        }

        public event OnPosCallback OnPlayerPosCallback { add { } remove { } }

        public uint ПозицияПлеера
        {
            get { return 0; }
            set { }
        }

        public void SetFrameDownCounter()
        {
        }

        public int FrameDownCounter
        {
            get { return 0; }
        }

        public bool CameraSelected(int camno)
        {
            return false;
        }

        public ВерсияСервера Version
        {
            get { return new ВерсияСервера(); }
            set { }
        }

        public void SetFilter2() { }
        public void SetFilter() { }

        public bool SoundSelected(AudioChannel channel)
        {
            return false;
        }

        public IOutputManager OutputManager
        {
            // Returns itself, so calls made through OutputManager, such as OnHWevent and
            // OnLogEvent, land on the empty explicit implementations below. Assignments are
            // ignored.
            get { return this; }
            set { }
        }

        public void Rewind(int timepos)
        {
        }

        public void SelectLog(bool selected)
        {
        }

        public void SetSkipSec(int skipsec)
        {
        }

        public ExportModeEnum ExportMode
        {
            get { return ExportModeEnum.No; }
            set { }
        }

        /// <summary>
        /// 128 bits, all set to true at construction. CamNeedDecodeMask hands out this same
        /// BitArray, so bits a caller changes are seen by later readers.
        /// </summary>
        readonly BitArray camNeedDecodeMask = new BitArray(128, true);

        public BitArray CamNeedDecodeMask
        {
            get { return camNeedDecodeMask; }
        }

        public DecodeStatistic GetStatistic(int camNo)
        {
            // The same empty statistic is returned whatever camNo is, including numbers beyond the
            // mask's 128 bits.
            return DecodeStatistic.Empty;
        }

        void IOutputManager.OnHWevent(IStreamClient client) { }

        void IOutputManager.OnLogEvent(IStreamClient client) { }


        public bool РежимNVR
        {
            get
            {
                return false;
            }
            set { }
        }

        public bool РежимАвтоэкспорта
        {
            get
            {
                return false;
            }
            set { }
        }

        public DateTime Now
        {
            // DateTime.MinValue is returned as the current position time.
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Delegates to Version, so each read also builds a new ВерсияСервера.
        /// </summary>
        public ВерсияСервера Версия { get { return Version; } }

        public bool Готов { get { return false; } }


        public bool подписаныНаВидеопоток(int номерПотока)
        {
            return false;
        }

        public void подписатьсяНаВидеоПоток(IВидеовход камера)
        {
        }

        public void отписатьсяСВидеопотока(IВидеовход камера, bool reconnect)
        {
        }

        public bool подписаныНаАудиопоток(IАудиоустройство звук)
        {
            return false;
        }

        public void подписатьсяНаАудиоПоток(IАудиоустройство звук)
        {
        }

        public void отписатьсяСАудиоПотока(IАудиоустройство звук, bool reconnect)
        {
        }

        public void ReconnectClients()
        {
        }

        public string INN { get { return string.Empty; } }

        /// <summary>
        /// Returns itself, so this object serves both as the source and as its own player.
        /// </summary>
        public IПлеер Плеер
        {
            get
            {
                return this;
            }
        }

        public void выключитьПросмотрЗаписи()
        {
        }

        /// <summary>
        /// The only member with an effect outside the object. It runs the constructor's callback on
        /// the calling thread when one was given.
        /// </summary>
        public void включитьПросмотрЗаписи(bool personalThread)
        {
            if (createPlayer != null)
                createPlayer();
        }

        /// <summary>
        /// Stays false even after включитьПросмотрЗаписи has run the callback.
        /// </summary>
        public bool ПлеерСоздан
        {
            get { return false; }
        }

        public void removeOnImageListener(OnImageListener listener)
        {
        }

        public void setOnImageListener(OnImageListener listener)
        {
        }

        public event OnDayListCallback ПолучениеСпискаЗаписейДня { add { } remove { } }

        public event OnDaysListCallback ПолучениеСпискаДнейСЗаписями { add { } remove { } }

        public event IСерверПлеераHandler СерверОтключён { add { } remove { } }

        public event IСерверПлеераHandler СерверПодключён { add { } remove { } }

        public event IСерверПлеераHandler ПлеерПодключен { add { } remove { } }

        public event OnChangeRecordsCallback ДобавилиФайлЗаписи { add { } remove { } }

        public event OnChangeRecordsCallback УдалилиФайлЗаписи { add { } remove { } }

        public event IСерверПлеераHandler ОшибкаВхода { add { } remove { } }

        public event ОшибкаДоступаHandler ОшибкаДоступа { add { } remove { } }

        public event IСерверПлеераHandler PlayerConnectionFailed { add { } remove { } }

        public int ПорядковыйНомер
        {
            get { return 0; }
        }

        /// <summary>
        /// Host.Empty rather than null, so comparisons against this host need no null check.
        /// </summary>
        public Host Host
        {
            get { return Host.Empty; }
        }

        public ТипИсточникаEnum Категория
        {
            get
            {
                return ТипИсточникаEnum.Неопределён;
            }
        }

        public IСервер Сервер
        {
            get { return null; }
        }

        public void подключиться() { }
        public void отключиться() { }

        /// <summary>
        /// Gives -1 for any argument, including this object itself.
        /// </summary>
        public int CompareTo(object obj)
        {
            return -1;
        }

        public МаркерИсточника Маркер
        {
            get { return МаркерИсточника.Empty; }
        }


        public int Уровень_доступа
        {
            get { return 0; }
        }

        public IДоступ Права
        {
            // A new ДоступЗаглушка bound to this object on every read.
            get { return new ДоступЗаглушка(this); }
        }

        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
        {
            get
            {
                // A new policy bound to this object on each read, with all four flags passed as
                // true.
                return new ПолитикаБезопасностиОбъекта(this, true, true, true, true);
            }
        }

        /// <summary>
        /// The Можем… checks all report true, while access level, quotas and memory quotas all read
        /// 0.
        /// </summary>
        public bool МожемПодключиться
        {
            get { return true; }
        }

        public bool МожемНастраивать
        {
            get { return true; }
        }

        public bool МожемВоспроизводить
        {
            get { return true; }
        }

        public bool МожемУправлять { get { return true; } }

        public ulong Квота
        {
            get { return 0; }
        }

        public event IОбъектСПутёмЭкспортаИКвотойHandler КвотаИзменёна { add { } remove { } }


        public ПоведениеПриПревышенииКвотыEnum ПоведениеПриПревышенииКвоты
        {
            // The over-quota behaviour reads Остановить_запись even though Квота itself is 0.
            get { return ПоведениеПриПревышенииКвотыEnum.Остановить_запись; }
        }

        public ulong КвотаПамятиВРеальномВремени
        {
            get { return 0; }
        }

        public ulong КвотаПамятиВПлеере
        {
            get { return 0; }
        }

        public event IОбъектСКвотамиПамятиHandler КвотаПамятиИзменёна { add { } remove { } }

        /// <summary>
        /// Reads PathString.Empty, and assignments are dropped, like every other settable property
        /// here except Decoders.
        /// </summary>
        public PathString ПутьЭкспорта
        {
            get { return PathString.Empty; }
            set { }
        }

        public event IОбъектСПутёмЭкспортаHandler ПутьЭкспортаИзменён { add { } remove { } }
    }
}
