/*
 * Turns server event records (SEvent) into typed client event objects that a property grid can
 * edit, and turns them back into records. decode reads a record's type and splits the bit fields
 * of event_arg into one or more objects, one per camera, loop, contact, GPIO input or ADAM pin it
 * names. encode does the reverse: it adds an object's record to a master list, or merges it into a
 * matching record already in that list. Each object keeps its record in _event, and every property
 * reads or writes bit fields of that record. Activ decides whether getColor greys the object out.
 */
using System;
using System.Collections;
using System.Drawing;
using packetParser;
using vi;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.Логика;
using ListViewEx;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Convertors.События;
using ВидеоКлиент.utils.Editors;
using ВидеоКлиент.utils.Editors.События;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections.Generic;
using commonUtils;
using System.Linq;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp.События
{
    #region Event

    /// <summary>
    /// Base of all client event objects. It holds the server record, the signal source and the
    /// network address the event belongs to.
    /// </summary>
    public abstract class Event : IУправлениеЦветом, IУправлениеИконкой
    {
        /// <summary>
        /// The wrapped server record. Macro, behaviour, access, address and the type-specific
        /// event_arg bits are all read from and written to this record.
        /// </summary>
        protected SEvent _event;
        protected IИсточникСигнала источник;
        protected int права;
        /// <summary>
        /// 86400. СобытиеПоТаймеру uses it to split event_arg into a time of day (the remainder)
        /// and a period (the quotient).
        /// </summary>
        public const int секундВСутках = 24 * 60 * 60;

        /// <summary>
        /// Raised through OnEventChange. СобытиеНаПине raises it when its pin group's inversion
        /// changes.
        /// </summary>
        public event EventChangeHandler EventChange;

        public Domination.Net.NetAddress NetAddress { get; protected set; }

        #region constructors

        /// <summary>
        /// Stores the record, the source and the address as given; the subclass constructors shape
        /// event_arg.
        /// </summary>
        public Event(SEvent _event, IИсточникСигнала источник, Domination.Net.NetAddress netAddress)
        {
            this._event = _event;
            this.источник = источник;
            this.NetAddress = netAddress;
        }

        /// <summary>
        /// Does nothing here. СобытиеНаПине overrides it to detach its inversion handler.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion

        #region public methods

        protected void OnEventChange()
        {
            if (EventChange != null)
                EventChange(this);
        }

        /// <summary>
        /// Base equality compares the source (by CompareTo), the macro and the behaviour.
        /// Subclasses call it and then compare their own bit fields.
        /// </summary>
        public virtual Boolean _equals(Event obj)
        {
            if (obj == null)
                return false;

            return obj.источник.CompareTo(источник) == 0 && obj.Макрос == Макрос && obj.Поведение == Поведение;
        }

        /// <summary>
        /// An event is active when a source is bound. Subclasses also require their device not to
        /// be lost; getColor reads this value.
        /// </summary>
        protected virtual Boolean Activ
        {
            get
            {
                return источник != null;
            }
        }

        #endregion

        #region public properties

        public SEvent SEvent { get { return _event; } }

        /// <summary>
        /// Shared record factory used by every Новое method. It sets the behaviour to
        /// doCaptureRecord, access to 1 and macros_id to -1, and leaves event_arg at its default
        /// for the caller to fill.
        /// </summary>
        public static SEvent new_SEvent(EEventType type, int addr)
        {
            SEvent sevent = new SEvent();
            sevent.et = type;
            sevent.eb = EEventBehaviour.doCaptureRecord;
            sevent.access = 1;
            sevent.macros_id = -1;
            sevent.addr = addr;
            return sevent;
        }

        #endregion

        #region IУправлениеИконкой Members

        /// <summary>
        /// Takes the icon index from the source when the source is a tree object, otherwise returns
        /// -1. Timer and user events override it with fixed indexes.
        /// </summary>
        public virtual int ImageIndex
        {
            get
            {
                IОбъектВДереве obj = источник as IОбъектВДереве;

                if (obj == null)
                    return -1;

                return obj.Отображение;
            }
        }

        #endregion

        public IИсточникСигнала Источник
        {
            get { return источник; }
        }

        /// <summary>
        /// Shows the source's text in double quotes, or an empty string when there is no source;
        /// subclasses add their own details after it.
        /// </summary>
        public override string ToString()
        {
            if (Источник == null) return String.Empty;
            return "\"" + источник.ToString() + "\"";
        }

        #region Свойства в таблице свойств

        /// <summary>
        /// Macro and behaviour map straight onto macros_id and eb of the record; the converters
        /// control how the property grid shows them.
        /// </summary>
        [TypeConverter(typeof(МакросConverter))]
        public Int32 Макрос
        {
            get { return _event.macros_id; }
            set { _event.macros_id = value; }
        }

        [TypeConverter(typeof(ПоведениеConverter))]
        public EEventBehaviour Поведение
        {
            get { return _event.eb; }
            set { _event.eb = value; }
        }

        #endregion

        #region enum событиеШлейфаEnum

        /// <summary>
        /// Loop event codes kept in bits 24-26 of event_arg. Codes 1-3 have no name here.
        /// </summary>
        public enum событиеШлейфаEnum : byte
        {
            Снят_с_охраны = 0,
            Поставлен_на_охрану = 4,
            Тревога = 5,
            Повреждение = 6,
            Внимание = 7
        }

        #endregion

        #region static method decode

        /// <summary>
        /// Builds the client objects for one server record. A record can name several sources in
        /// event_arg, so the result can hold zero, one or many events. Several of them can wrap the
        /// same record, except contact and GPIO events, which rebuild their own.
        /// </summary>
        public static ArrayList decode(SEvent _event, Сервер сервер, IHotKeysManager hotKeysManager)
        {
            ArrayList events = new ArrayList();

            // Pairs of (user event id, presenter marker) for this server, used below to attach a
            // presenter to a user event.
            var presenters = PresentersForServersEventsManager.GetFor(сервер).ToList();

            switch (_event.et)
            {
                #region Camera events

                // These camera event types give one event for the video input at addr. Nothing is
                // added when no input has that address.
                case EEventType.etDetector:
                case EEventType.etSequence:
                case EEventType.etNetworkFail:
                case EEventType.etPlayFileEnded:
                case EEventType.etAnalytics:

                    Видеовход видеовход = сервер.Видеоустройства[_event.addr];

                    if (видеовход != null)
                        events.Add(
                            new СобытиеНаКамере(_event, видеовход));
                    break;

                #endregion

                #region Timer events

                case EEventType.etTimer:
                    events.Add(new СобытиеПоТаймеру(_event, сервер));
                    break;

                #endregion

                #region UserEvent

                // The presenter is the second item of the first pair whose id equals the event's
                // id (event_arg), or null when no pair matches.
                case EEventType.etUserEvent:
                    var userEvent = new ПользовательскоеСобытие(_event, сервер, hotKeysManager);

                    userEvent.Presenter =
                        presenters.Where(e => e.Item1 == userEvent.id).Select(e => e.Item2).FirstOrDefault();

                    events.Add(userEvent);

                    break;

                #endregion

                #region Virs events

                // Bits 0-23 of event_arg each pick one loop of the device at addr, and the top
                // byte holds the loop event code. For example, low bits 0x5 give two events, for
                // loops 0 and 2. Indexes that hold no loop are skipped.
                case EEventType.etVirs:

                    if (сервер.IODevices != null)
                    {
                        IГруппаКонтроллёров группаВэрсов = сервер.IODevices.Контроллёры;
                        Вэрс вэрс = группаВэрсов[_event.addr] as Вэрс;

                        if (вэрс != null)
                        {
                            int mask = 1;

                            for (int j = 0; j < 24; j++)
                            {
                                if ((_event.event_arg & mask) != 0)
                                {
                                    Шлейф шлейф = вэрс[j];

                                    if (шлейф != null)
                                        events.Add(new СобытиеНаШлейфе(_event, шлейф));
                                }

                                mask <<= 1;

                            }
                        }
                    }

                    break;

                #endregion

                #region IOPin event

                // Bits 8-15 pick contacts 0-7. For example, event_arg 0x0300 gives contacts 0 and
                // 1. When an index is at or past the contact count, a НовыйКонтакт is built for
                // that index, so the event is still listed.
                case EEventType.etIOPin:

                    if (сервер.IODevices != null)
                    {
                        IГруппаКонтактов контакты = сервер.IODevices.Контакты;

                        // Bit 8 stands for contact 0; this value is shifted left once per contact.
                        int koffset = 256;	// zero bit
                        int mask = 1;
                        for (int k = 0; k < 8; k++)
                        {
                            if ((_event.event_arg & koffset) != 0)
                            {
                                IКонтакт контакт = k >= контакты.Count ? new НовыйКонтакт(сервер.IODevices, k) : контакты[k];
                                events.Add(
                                    new СобытиеНаКонтакте(_event, контакт, сервер.Host));
                            }
                            koffset <<= 1;
                            mask <<= 1;
                        }
                    }
                    break;

                #endregion

                #region IPCamGPIO event

                // Sixteen camera inputs. _maskSrc puts inputs 0-7 on bits 8-15 and inputs 8-15 on
                // bits 24-31. Indexes past the camera's pin count get a GPIOInPinStub.
                case EEventType.etIpCamGPIO:

                    IPКамера ipCam = сервер.Видеоустройства[_event.addr] as IPКамера;
                    if (ipCam != null)
                    {
                        var gpios = ipCam.GPIO.InPins;

                        for (int k = 0; k < 16; k++)
                        {
                            int koffset = СобытиеIPCamGPIO._maskSrc(k);
                            if ((_event.event_arg & koffset) != 0)
                            {
                                IGPIOInPin gpio = k >= gpios.Count ? new GPIOInPinStub(ipCam, k) : gpios[k];
                                events.Add(new СобытиеIPCamGPIO(_event, gpio, сервер.Host));
                            }
                        }
                    }

                    break;

                #endregion

                #region EdamPin event

                // When more than one source bit is set, the whole record becomes a single
                // СобытиеНаАдаме. Otherwise the one set bit becomes a СобытиеНаПине.
                case EEventType.etEdamPin:

                    if (сервер.IODevices != null)
                    {
                        IГруппаКонтроллёров группаЭдамов = сервер.IODevices.Контроллёры;
                        Адам adam = группаЭдамов[_event.addr] as Адам;

                        if (adam != null)
                        {
                            if (СобытиеНаАдаме.БольшеОдногоИсточника(_event.event_arg))
                                events.Add(new СобытиеНаАдаме(_event, adam));
                            else
                            {
                                int mask = 1;

                                // Bits 0-6 select input pins 0-6, bit 7 (mask 128) is skipped, and
                                // bits 8-15 select output pins j % 8. For example, event_arg
                                // 0x0200 gives j = 9, which is output pin 1.
                                for (int j = 0; j < 16; j++)
                                {
                                    if ((_event.event_arg & mask) != 0 && mask != 128)
                                    {
                                        Pin pin = j < 7 ? adam.InPins[j] : adam.OutPins[j % 8];
                                        if (pin != null)
                                            events.Add(new СобытиеНаПине(_event, pin));
                                    }

                                    mask <<= 1;
                                }
                            }
                        }
                    }
                    break;

                // Record types not listed above give an empty list.
                default:
                    #endregion
                    break;
            }
            return events;
        }
        #endregion

        #region static method encode
        /// <param name="result">Мастер список</param>
        public static void encode(Event _event, List<SEvent> result)
        {
            // Adds one event's record to the master list; a null event adds nothing. An event with
            // a shared record replaces the first list entry it can merge with by the merged record
            // and returns. Otherwise its own record is appended.
            if (_event == null)
                return;

            // Whether a merge happens depends on the subclass's canCompositeWith; the first match
            // in list order wins.
            if (_event as СобытиеСОбщимSEvent != null)
                for (int i = 0; i < result.Count; i++)
                {
                    var evCurr = result[i];
                    if ((_event as СобытиеСОбщимSEvent).canCompositeWith(evCurr))
                    {
                        result[i] = (_event as СобытиеСОбщимSEvent).composite(evCurr);
                        return;
                    }
                }
            result.Add(_event.SEvent);
        }
        #endregion

        #region implement IУправлениеЦветом

        /// <summary>
        /// Returns the system grey-text colour for an inactive event, and the caller's colour
        /// otherwise.
        /// </summary>
        public Color getColor(Color defColor)
        {
            if (!Activ)
                return SystemColors.GrayText;
            return defColor;
        }

        #endregion
    }
    #endregion

    #region СобытиеНаКамере

    /// <summary>
    /// Event on a video input. For detector and sequence types, event_arg is a zone bit mask. For
    /// analytics, the low byte holds the analytics type and bit 31 holds the start flag.
    /// </summary>
    public class СобытиеНаКамере : Event
    {
        public const string Зоны_PropertyName = "Зоны";

        #region constructors

        public СобытиеНаКамере(SEvent _event, Видеовход источник) :
            base(_event, источник, источник.Host)
        {
            // Takes the detector zone names from the input once, at construction.
            названияЗонДетектора = источник.НазванияЗонДетектора;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds the event type and the whole event_arg (as Зоны) to base equality.
        /// </summary>
        public override bool _equals(Event obj)
        {
            СобытиеНаКамере obj2 = obj as СобытиеНаКамере;

            return
                obj != null &&
                base._equals(obj2) &&
                Параметр == obj2.Параметр &&
                Зоны == obj2.Зоны;
        }

        #endregion

        #region public properties

        IНазванияЗонДетектора названияЗонДетектора;
        public IНазванияЗонДетектора НазванияЗонДетектора
        {
            get { return названияЗонДетектора; }
            set { названияЗонДетектора = value; }
        }

        /// <summary>
        /// Зоны is event_arg read as unsigned. The setter stores the value only for detector and
        /// sequence types and writes 0 for any other type.
        /// </summary>
        [TypeConverter(typeof(ЗоныConverter))]
        [Editor(typeof(ЗоныEditor), typeof(UITypeEditor))]
        public UInt32 Зоны
        {
            get { return (uint)_event.event_arg; }
            set { _event.event_arg = Параметр == EEventType.etDetector || Параметр == EEventType.etSequence ? (int)value : 0; }
        }

        /// <summary>
        /// Changing the type to anything other than detector or sequence clears event_arg, so zone
        /// bits are not read as analytics data.
        /// </summary>
        [TypeConverter(typeof(СобытиеНаКамере_ПараметрConvertor))]
        public EEventType Параметр
        {
            get { return _event.et; }
            set
            {
                _event.et = value;

                if (value != EEventType.etDetector && value != EEventType.etSequence)
                    _event.event_arg = 0;
            }
        }

        /// <summary>
        /// Analytics type in the low 8 bits; the setter keeps the upper 24 bits. For example,
        /// 0x80000003 set to type 5 becomes 0x80000005.
        /// </summary>
        [TypeConverter(typeof(AnaliticsEventTypeIndexConverter))]
        public AnalyticsEventType AnalyticsEventType
        {
            get { return (AnalyticsEventType)(_event.event_arg & (0x000000FF)); }
            set { _event.event_arg = ((_event.event_arg & (unchecked((int)0xFFFFFF00))) | ((int)value & 0x000000FF)); }
        }

        /// <summary>
        /// The start flag is bit 31. Clearing it ANDs with 0x7FFFFFFF, so the other bits stay.
        /// </summary>
        [TypeConverter(typeof(AnalyticsEventTypeConvertor))]
        public Boolean AnaliticsStart
        {
            get { return ((_event.event_arg & unchecked((int)0x80000000)) != 0); }
            set
            {
                if (value)
                    _event.event_arg = _event.event_arg | unchecked((int)0x80000000);
                else
                    _event.event_arg = _event.event_arg & (0x7FFFFFFF);
            }
        }
        #endregion

        #region Новое

        /// <summary>
        /// A new camera event is a detector event on the input's ordinal number, with zone bits 0-7
        /// set (0xFF).
        /// </summary>
        public static СобытиеНаКамере Новое(Видеовход источник)
        {
            SEvent _event = new_SEvent(EEventType.etDetector, источник.ПорядковыйНомер);
            _event.event_arg = 0xFF;
            return new СобытиеНаКамере(_event, источник);
        }

        #endregion

        #region override ToString

        public override string ToString()
        {
            return base.ToString() + " " + СобытиеНаКамере_ПараметрConvertor.convert2string(Параметр);
        }

        #endregion
    }

    #endregion

    #region СобытиеПоТаймеру

    /// <summary>
    /// Timer event. event_arg holds period * 86400 + seconds since midnight.
    /// </summary>
    public class СобытиеПоТаймеру : Event
    {
        public Int32 TimeDescriptor { get { return _event.event_arg; } }

        #region constructors

        public СобытиеПоТаймеру(SEvent _event, Сервер источник) :
            base(_event, источник, источник.Host)
        {
        }

        #endregion

        public override int ImageIndex { get { return 38; } }

        #region public properties

        [Editor(typeof(ВремяEditor), typeof(UITypeEditor))]
        public TimeSpan Время
        {
            // For example, event_arg 176400 (2 * 86400 + 3600) gives Время 01:00:00 and Период 2.
            get { return new TimeSpan(0, 0, _event.event_arg % секундВСутках); }
            // Replaces only the time part and keeps the period. Setting 10:30 on the example above
            // gives 37800 + 2 * 86400.
            set { _event.event_arg = (int)value.TotalSeconds % секундВСутках + _event.event_arg / секундВСутках * секундВСутках; }
        }

        [TypeConverter(typeof(Таймер_ПериодConvertor))]
        public Int32 Период
        {
            get { return _event.event_arg / секундВСутках; }
            // Replaces only the period and keeps the time. The value is taken modulo 7, so setting
            // 9 stores period 2.
            set { _event.event_arg = _event.event_arg % секундВСутках + (value % 7 * секундВСутках); }
        }

        #endregion

        #region Новое

        public static СобытиеПоТаймеру Новое(Сервер источник)
        {
            SEvent _event = new_SEvent(EEventType.etTimer, 0);
            // A new timer starts at the current time of day with period 0, on record address 0.
            _event.event_arg = (int)DateTime.Now.TimeOfDay.TotalSeconds;
            return new СобытиеПоТаймеру(_event, источник);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Compares the whole event_arg, so time and period must both match.
        /// </summary>
        public override bool _equals(Event obj)
        {
            СобытиеПоТаймеру obj2 = obj as СобытиеПоТаймеру;

            return
                obj != null &&
                base._equals(obj2) &&
                (_event.event_arg == obj2._event.event_arg);
        }

        #endregion

        #region override ToString

        public override string ToString()
        {
            return
                Convert.ToString(Время) +
                " " + Таймер_ПериодConvertor.convert2string(Период);
        }

        #endregion
    }

    #endregion

    #region ПользовательскоеСобытие

    /// <summary>
    /// User-defined event. Its id is event_arg, its hot key lives in the hot key manager under
    /// (NetAddress, id), and every access-level member is taken from the server.
    /// </summary>
    [TypeConverter(typeof(СложныйОбъектConverter))]
    public class ПользовательскоеСобытие : Event, IСобытиеСМетодомУдаления, IОбъектСУровнемДоступа
    {
        protected Сервер сервер;
        protected IHotKeysManager hotKeysManager;

        #region constructors

        public ПользовательскоеСобытие(SEvent _event, Сервер источник, IHotKeysManager hotKeysManager) :
            base(_event, источник, источник.Host)
        {
            this.hotKeysManager = hotKeysManager;
            this.сервер = источник;
        }

        #endregion

        #region public methods

        public override bool _equals(Event obj)
        {
            ПользовательскоеСобытие obj2 = obj as ПользовательскоеСобытие;

            return
                obj != null &&
                base._equals(obj2) &&
                Права == obj2.Права;
        }

        #endregion

        #region свойства

        /// <summary>
        /// Converts the record's access field with Access.server2app for server version 2.0 when
        /// read, and with Access.app2server when written.
        /// </summary>
        [TypeConverter(typeof(ПользовательскоеСобытие_ПраваConvertor))]
        [СвойствоВидимоПриНехваткеПравНастройки]
        [DisplayName("Права")]
        new public int Права { get { return Access.server2app(_event.access, new ВерсияСервера(2, 0)); } set { _event.access = Access.app2server(value); } }

        public int id { get { return _event.event_arg; } }

        /// <summary>
        /// The hot key is not stored in the record. The setter passes the manager both the key
        /// currently bound (read through the getter) and the new one.
        /// </summary>
        [TypeConverter(typeof(КлавишаConverter))]
        [Editor(typeof(КлавишаEditor), typeof(UITypeEditor))]
        [СвойствоПроекта]
        [DisplayName("Горячая клавиша")]

        public Keys ГорячаяКлавиша
        {
            get { return hotKeysManager.GetHotKey(NetAddress, id); }
            set { hotKeysManager.SetHotKey(NetAddress, id, ГорячаяКлавиша, value); }
        }

        /// <summary>
        /// Not stored in the record; decode fills it from the presenter pairs.
        /// </summary>
        [TypeConverter(typeof(МаркерConverter))]
        [Editor(typeof(UserEventPresenterEditor), typeof(UITypeEditor))]
        [DisplayName("Presenter")]
        public vi.МаркерИсточника Presenter { get; set; }

        /// <summary>
        /// Redeclared only to add grid attributes; reading and writing go to the base properties.
        /// </summary>
        [СвойствоВидимоПриНехваткеПравНастройки]
        [DisplayName("Макрос")]
        new public int Макрос { get { return base.Макрос; } set { base.Макрос = value; } }

        [СвойствоВидимоПриНехваткеПравНастройки]
        [DisplayName("Поведение")]
        new public EEventBehaviour Поведение { get { return base.Поведение; } set { base.Поведение = value; } }

        #endregion

        #region Новое

        /// <summary>
        /// A new user event sits on address 0 with the given id in event_arg.
        /// </summary>
        public static ПользовательскоеСобытие Новое(Сервер источник, int id, IHotKeysManager hotKeysManager)
        {
            SEvent _event = new_SEvent(EEventType.etUserEvent, 0);
            _event.event_arg = id;
            return new ПользовательскоеСобытие(_event, источник, hotKeysManager);
        }

        #endregion

        #region override ImageIndex

        public override int ImageIndex { get { return 39; } }

        #endregion

        /// <summary>
        /// Shown in lists by its hot key text instead of the source name.
        /// </summary>
        public override string ToString()
        {
            return КлавишаConverter.convert2string(ГорячаяКлавиша);
        }

        #region Implement IСобытиеСМетодомУдаления

        /// <summary>
        /// Removes the hot key binding for this address and id, using the key currently bound.
        /// </summary>
        public void удалить()
        {
            hotKeysManager.RemoveHotKey(NetAddress, id, ГорячаяКлавиша);
        }

        #endregion

        #region Implement IОбъектСУровнемДоступа

        /// <summary>
        /// All access-level and permission members pass through to the owning server.
        /// </summary>
        public int Уровень_доступа { get { return сервер.Уровень_доступа; } }
        IДоступ IОбъектСУровнемДоступа.Права { get { return сервер.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return сервер.ПолитикаБезопасности; } }
        public bool МожемПодключиться { get { return сервер.МожемПодключиться; } }
        public bool МожемНастраивать { get { return сервер.МожемНастраивать; } }
        public bool МожемВоспроизводить { get { return сервер.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return сервер.МожемУправлять; } }

        #endregion
    }

    #endregion

    #region СобытиеСОбщимSEvent

    /// <summary>
    /// Объекты этих классов представлены на сервере объектом SEvent
    /// из поля event_arg которого выделены несколько биты генерализованных
    /// объектами этго класса.
    /// Смысл этих битов зависит от типа et элементов класса SEvent.
    /// </summary>
    public abstract class СобытиеСОбщимSEvent : Event
    {
        #region constructors

        /// <summary>
        /// Clears all source bits first, then sets only this object's source bit. A record that
        /// named several sources ends up naming just this one; the order matters because the OR
        /// must come after the clear.
        /// </summary>
        public СобытиеСОбщимSEvent(SEvent _event, IИсточникСигнала источник, Domination.Net.NetAddress netAddress) :
            base(_event, источник, netAddress)
        {
            clearSrcFields();
            this._event.event_arg |= this.maskSrc;
        }

        #endregion

        /// <summary>
        /// By default a shared-record event never merges into another record.
        /// </summary>
        public virtual Boolean canCompositeWith(SEvent sevent)
        {
            return false;
        }

        /// <summary>
        /// clearSrcFields clears the source-selection bits, composite merges this source into
        /// another record, maskSrc is the bit that names this source, and maskState covers its
        /// state bits.
        /// </summary>
        protected abstract void clearSrcFields();
        public abstract SEvent composite(SEvent sevent);
        protected abstract int maskSrc { get; }
        protected abstract int maskState { get; }

    }

    #endregion

    #region СобытиеНаШлейфе

    /// <summary>
    /// Loop event. Bits 0-23 name loops and bits 24-26 hold the loop event code.
    /// </summary>
    public class СобытиеНаШлейфе : СобытиеСОбщимSEvent
    {
        protected override void clearSrcFields()
        {
            // Keeps the top byte, which holds the event code, and clears the 24 loop bits.
            _event.event_arg = _event.event_arg & unchecked((int)0xFF000000);
        }

        /// <summary>
        /// Also requires the other record's event code to equal this one's.
        /// </summary>
        public override Boolean canCompositeWith(SEvent sevent)
        {
            return base.canCompositeWith(sevent) &&
              (byte)((sevent.event_arg >> 24) & 0x07) == (byte)this.событиеШлейфа;
        }

        /// <summary>
        /// Merging just adds this loop's bit to the other record.
        /// </summary>
        public override SEvent composite(SEvent sevent)
        {
            sevent.event_arg |= this.maskSrc;
            return sevent;
        }

        protected override int maskSrc
        {
            // For example, loop 3 gives mask 0x8.
            get { return 1 << источник.ПорядковыйНомер; }
        }

        protected override int maskState
        {
            get { return (0x07 << 24); }
        }

        #region constructors

        public СобытиеНаШлейфе(SEvent _event, Шлейф источник) :
            base(_event, источник, источник.Host)
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// Three-bit code at bits 24-26. The setter clears the field before writing, so Тревога (5)
        /// stores 0x05000000 there.
        /// </summary>
        public событиеШлейфаEnum событиеШлейфа
        {
            get { return (событиеШлейфаEnum)(byte)((_event.event_arg >> 24) & 0x7); }
            set
            {
                _event.event_arg = (_event.event_arg & ~maskState) |
                (((byte)value) << 24);
            }
        }
        #endregion

        #region protected override Activ

        protected override Boolean Activ
        {
            // Inactive when the loop is reported lost.
            get { return base.Activ && !(источник as Шлейф).isLost; }
        }

        #endregion

        #region Новое

        /// <summary>
        /// The record address is the address of the device that owns the loop group.
        /// </summary>
        public static СобытиеНаШлейфе Новое(Шлейф источник)
        {
            int addr = источник.ГруппаШлейфов.Вэрс.Адрес;
            return new СобытиеНаШлейфе(new_SEvent(EEventType.etVirs, addr), источник);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds the loop event code to base equality.
        /// </summary>
        public override Boolean _equals(Event obj)
        {
            СобытиеНаШлейфе obj2 = obj as СобытиеНаШлейфе;

            return
                obj != null &&
                base._equals(obj2) &&
                событиеШлейфа == obj2.событиеШлейфа;
        }

        #endregion

        #region override ToString

        public override string ToString()
        {
            // The enum name with underscores shown as spaces, for example "Снят с охраны".
            return base.ToString() + " " + событиеШлейфа.ToString().Replace('_', ' ');
        }

        #endregion
    }

    #endregion

    #region Общий предок классов инициирующих события по замыканию

    /// <summary>
    /// События, инициируемые устройствами, могущими определить, есть замыкание или нет,
    /// которые могут теоретически попасть на обработку одному и тому же классу.
    /// </summary>
    public abstract class СобытиеНаЗамыкание : СобытиеСОбщимSEvent
    {
        #region public methods

        /// <summary>
        /// Adds this source's bit to the other record and sets or clears this source's state bits
        /// to match Замыкание.
        /// </summary>
        public override SEvent composite(SEvent sevent)
        {
            sevent.event_arg |= this.maskSrc;
            if (Замыкание)
                sevent.event_arg |= this.maskState;
            else
                sevent.event_arg &= ~this.maskState;

            return sevent;
        }

        #endregion

        #region Constructors

        public СобытиеНаЗамыкание(SEvent _event, IИсточникСигнала источник, Domination.Net.NetAddress netAddress) :
            base(_event, источник, netAddress)
        { }

        #endregion

        /// <summary>
        /// Adds the contact state to equality.
        /// </summary>
        public override Boolean _equals(Event obj)
        {
            СобытиеНаЗамыкание obj2 = obj as СобытиеНаЗамыкание;

            return
                obj != null &&
                base._equals(obj2) &&
                Замыкание == obj2.Замыкание;
        }

        #region public properties

        [TypeConverter(typeof(ЗамыканиеConvertor))]
        public virtual Boolean Замыкание
        {
            // Closed when any bit of maskState is set. The setter also sets the source bit, so the
            // record keeps naming this source.
            get { return (_event.event_arg & maskState) != 0; }
            set
            {
                _event.event_arg = _event.event_arg | maskSrc;
                if (value)
                    _event.event_arg = _event.event_arg | maskState;
                else
                    _event.event_arg = _event.event_arg & ~maskState;
            }
        }
        #endregion

        #region override ToString

        public override string ToString()
        {
            return base.ToString() + " " + ЗамыканиеConvertor.convert2string(Замыкание);
        }

        #endregion
    }

    #endregion

    #region СобытиеНаПине

    /// <summary>
    /// Event on one ADAM pin. Inputs use source bit n and state bit 16 + n; outputs use source bit
    /// 8 + n and state bit 24 + n. For example, input 2 uses 0x4 and 0x40000.
    /// </summary>
    public class СобытиеНаПине : СобытиеНаЗамыкание
    {
        #region public properties

        /// <summary>
        /// The record keeps the raw state. When the pin group is inverted, both reading and writing
        /// flip it, so the grid shows the inverted meaning.
        /// </summary>
        [TypeConverter(typeof(ЗамыканиеConvertor))]
        public override Boolean Замыкание
        {
            get
            {
                if (!(источник as Pin).Pins.Инверсия)
                    return base.Замыкание;

                return !base.Замыкание;
            }
            set
            {
                base.Замыкание = (источник as Pin).Pins.Инверсия ? !value : value;
            }
        }
        #endregion

        /// <summary>
        /// Pin events never merge; each stays its own record.
        /// </summary>
        public override Boolean canCompositeWith(SEvent sevent)
        {
            return false;
        }

        protected override void clearSrcFields()
        {
            // Clears the 16 source bits and keeps the state bits 16-31.
            _event.event_arg = _event.event_arg & unchecked((int)0xFFFF0000);
        }

        #region constructors

        /// <summary>
        /// Subscribes to inversion changes of the pin group; Dispose detaches the handler again.
        /// </summary>
        public СобытиеНаПине(SEvent _event, Pin источник) :
            base(_event, источник, источник.Host)
        {
            источник.Pins.СменаИнверсии += Pins_СменаИнверсии;
        }

        #endregion

        #region override Dispose

        public override void Dispose()
        {
            (источник as IPin).Pins.СменаИнверсии -= Pins_СменаИнверсии;

            base.Dispose();
        }

        #endregion

        protected override int maskSrc
        {
            get
            {
                int add = источник is IOutPin ? 8 : 0;
                add = add + источник.ПорядковыйНомер;
                return 1 << add;
            }
        }

        protected override int maskState
        {
            get
            {

                int add = источник is OutPin ? 8 : 0;
                add = add + источник.ПорядковыйНомер;
                return 1 << 16 + add;
            }
        }

        #region protected override Activ

        protected override Boolean Activ
        {
            // Inactive when the ADAM's hardware controller is lost.
            get { return base.Activ && !((HWControllers.THWController)(источник as Pin).Pins.Адам.adam).isLost; }
        }

        #endregion

        #region Новое

        public static СобытиеНаПине Новое(Pin источник)
        {
            // The record address is the address of the ADAM that owns the pin.
            int addr = источник.Pins.Адам.Адрес;
            return new СобытиеНаПине(new_SEvent(EEventType.etEdamPin, addr), источник);
        }

        #endregion

        /// <summary>
        /// Raised again as EventChange, because the shown Замыкание value depends on the inversion.
        /// </summary>
        void Pins_СменаИнверсии(IPins pins)
        {
            OnEventChange();
        }
    }

    #endregion

    #region СобытиеНаАдаме

    /// <summary>
    /// One event covering several pins of an ADAM. Замыкание exposes the raw event_arg, with
    /// inversion applied to its data and control bytes.
    /// </summary>
    public class СобытиеНаАдаме : Event
    {
        #region public properties

        [TypeConverter(typeof(СобытиеНаАдаме_ЗамыканиеConverter))]
        [Editor(typeof(СобытиеНаАдаме_ЗамыканиеEditor), typeof(UITypeEditor))]
        public Int32 Замыкание
        {
            // _инверсия undoes itself when applied twice, so reading and writing the same value
            // gives it back unchanged.
            get { return _инверсия(_event.event_arg); }
            set { _event.event_arg = _инверсия(value); }
        }

        /// <summary>
        /// Keeps the low 16 bits. It complements bits 16-23 when inputs are inverted and bits 24-31
        /// when outputs are inverted. For example, 0x00010003 with inputs inverted becomes
        /// 0x00FE0003.
        /// </summary>
        int _инверсия(int value)
        {
            Адам адам = источник as Адам;

            if (!адам.InPins.Инверсия && !адам.OutPins.Инверсия)
                return value;

            int _wDefault = (value & 0x0000FFFF);
            int _newData = (value >> 16) & 0xFF;
            int _newControl = (value >> 24) & 0xFF;

            if (адам.InPins.Инверсия)
                _newData = ~_newData & 0xFF;

            if (адам.OutPins.Инверсия)
                _newControl = ~_newControl & 0xFF;

            return _wDefault | _newData << 16 | _newControl << 24;
        }
        #endregion

        /// <summary>
        /// Counts set bits among 0-15, skipping bit 7, and returns true as soon as two are found.
        /// For example, 0x0101 returns true and 0x0081 returns false.
        /// </summary>
        public static Boolean БольшеОдногоИсточника(int event_arg)
        {
            int counter = 0;

            var mask = 1;

            for (int i = 0; i < 16; i++)
            {
                if ((event_arg & mask) != 0 && mask != 128)
                    counter++;

                if (counter > 1)
                    return true;

                mask <<= 1;
            }

            return false;
        }

        #region constructors

        public СобытиеНаАдаме(SEvent _event, Адам источник) :
            base(_event, источник, источник.Host)
        {
        }

        #endregion

        public override Boolean _equals(Event obj)
        {
            СобытиеНаАдаме obj2 = obj as СобытиеНаАдаме;
            return
                obj != null &&
                base._equals(obj2) &&
                Замыкание == obj2.Замыкание;
        }

        #region protected override Activ

        protected override Boolean Activ
        {
            // Inactive when the ADAM's hardware controller is lost.
            get { return base.Activ && !((HWControllers.THWController)(источник as Адам).adam).isLost; }
        }

        #endregion

        #region Новое

        public static СобытиеНаАдаме Новое(Адам источник)
        {
            // The record address is the ADAM's address.
            int addr = источник.Адрес;
            return new СобытиеНаАдаме(new_SEvent(EEventType.etEdamPin, addr), источник);
        }

        #endregion
    }

    #endregion

    #region СобытиеНаКонтактеBase

    /// <summary>
    /// Base for server I/O contacts and IP camera GPIO inputs. Each source has one source bit and
    /// one state bit, and several sources can share one record through merging.
    /// </summary>
    public abstract class СобытиеНаКонтактеBase : СобытиеНаЗамыкание
    {
        public override bool canCompositeWith(SEvent sevent)
        {
            // Merging needs the same type, address, macro and behaviour. It is then allowed when
            // the other record does not name this source yet, or names it with the same state bit.
            if (sevent.et == this.SEvent.et &&
                sevent.addr == this.SEvent.addr &&
                sevent.macros_id == this.SEvent.macros_id &&
                sevent.eb == this.SEvent.eb)
            {
                if ((sevent.event_arg & this.maskSrc) == 0)
                    return true;

                // The XOR is zero on the state bit only when both records hold the same state for
                // this source.
                if (((sevent.event_arg ^ this.SEvent.event_arg) & this.maskState) == 0)
                    return true;
            }

            return false;
        }

        protected override void clearSrcFields()
        {
            // Clears bits 8-15, the contact source bits.
            _event.event_arg = _event.event_arg & unchecked((int)0xFFFF00FF);
        }

        #region constructors

        /// <summary>
        /// The base receives a new record from recreateSEvent, so this event keeps only its own
        /// source and state bits.
        /// </summary>
        protected СобытиеНаКонтактеBase(SEvent _event, IИсточникСигнала источник, Domination.Net.NetAddress netAddress)
            : base(recreateSEvent(_event, источник.ПорядковыйНомер, источник is IGPIOInPin), источник, netAddress) { }

        /// <summary>
        /// Copies every field and keeps only this index's source and state bits, using the GPIO
        /// masks for camera inputs. For example, contact 1 with 0x0302 gives 0x0202.
        /// </summary>
        private static SEvent recreateSEvent(SEvent value, int index, bool gpio)
        {
            return new SEvent
            {
                access = value.access,
                addr = value.addr,
                eb = value.eb,
                et = value.et,
                macros_id = value.macros_id,
                event_arg = gpio
                    ? value.event_arg & СобытиеIPCamGPIO._maskSrc(index) | value.event_arg & СобытиеIPCamGPIO._maskState(index)
                    : value.event_arg & _maskSrc(index) | value.event_arg & _maskState(index)
            };
        }

        #endregion

        #region методы рассчета масок

        /// <summary>
        /// Contact n: source bit 8 + n, state bit n.
        /// </summary>
        private static Int32 _maskSrc(Int32 index)
        {
            return (1 << (8 + index));
        }

        private static Int32 _maskState(Int32 index)
        {
            return 1 << index;
        }
        #endregion

        protected override int maskSrc
        {
            get { return _maskSrc(источник.ПорядковыйНомер); }
        }

        protected override int maskState
        {
            get { return _maskState(источник.ПорядковыйНомер); }
        }
    }

    #endregion

    #region СобытиеНаКонтакте

    /// <summary>
    /// Event on a contact of the server's I/O devices.
    /// </summary>
    public class СобытиеНаКонтакте : СобытиеНаКонтактеBase
    {
        #region constructors

        public СобытиеНаКонтакте(SEvent _event, IКонтакт источник, Domination.Net.NetAddress netAddress)
            : base(_event, источник, netAddress) { }

        #endregion

        #region protected override Activ

        protected override Boolean Activ
        {
            get
            {
                // Also requires the contact itself to report active.
                return base.Activ && (источник as IКонтакт).isActiv;
            }
        }

        #endregion

        #region Новое

        public static СобытиеНаКонтакте Новое(IКонтакт источник, Domination.Net.NetAddress netAddress)
        {
            // Created with record address 0; decode does not read addr for this type.
            return new СобытиеНаКонтакте(new_SEvent(EEventType.etIOPin, 0), источник, netAddress);
        }

        #endregion
    }

    #endregion

    #region СобытиеIPCamGPIO

    /// <summary>
    /// Event on a GPIO input of an IP camera; the record address is the camera's ordinal number.
    /// </summary>
    public class СобытиеIPCamGPIO : СобытиеНаКонтактеBase
    {
        #region constructors

        public СобытиеIPCamGPIO(SEvent _event, IGPIOInPin источник, Domination.Net.NetAddress netAddress)
            : base(_event, источник, netAddress) { }

        #endregion

        #region Новое

        public static СобытиеIPCamGPIO Новое(IGPIOInPin источник, Domination.Net.NetAddress netAddress)
        {
            return new СобытиеIPCamGPIO(new_SEvent(EEventType.etIpCamGPIO, источник.GPIO.Camera.ПорядковыйНомер), источник, netAddress);
        }

        #endregion

        #region методы рассчета масок

        /// <summary>
        /// Inputs 0-7 use source bits 8-15 and inputs 8-15 use bits 24-31. Their state bits are 0-7
        /// and 16-23, so input 10 gives source 1 &lt;&lt; 26 and state 1 &lt;&lt; 18.
        /// </summary>
        internal static Int32 _maskSrc(Int32 index)
        {
            if (index <= 7)
                return (1 << (8 + index));
            else
                return (1 << (24 + (index - 8)));
        }

        internal static Int32 _maskState(Int32 index)
        {
            if (index <= 7)
                return 1 << index;
            else
                return 1 << 16 + (index - 8);
        }
        #endregion

        protected override int maskSrc
        {
            get { return _maskSrc(источник.ПорядковыйНомер); }
        }

        protected override int maskState
        {
            get { return _maskState(источник.ПорядковыйНомер); }
        }
    }

    #endregion
}
