/*
 * Represents a camera of a local storage folder, known only by number and name, under a Хранилище
 * rather than a live server. It builds an archive wrapper (ВидеоВПлеере) around itself and sends
 * connect, disconnect, decoding, buffers and statistics calls to it. Playback therefore runs
 * through the storage's player the way a server camera's archive does. Rights come from the
 * storage, and setup and control are refused. Board and PTZ members return fixed values and do
 * nothing. Picture, caption, transform, sound and speed settings are stored here and announced
 * through this object's own events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Connections;
using Decoders;
using Domination.VideoOutput;
using PTZ;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A camera recorded in a storage folder (a local archive, no server behind it): it has a
    /// number and a name and is played back only, through its archive object (ВидеоВПлеере). A
    /// storage camera has no settings, no PTZ and no live stream, so those members stand still;
    /// the picture settings and the viewing speed are kept for the player's cells.
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class ВидеоВХранилище : IВидеовход
    {
        /// <summary>
        /// The owning storage. Host, rights and the tree parent come from it.
        /// </summary>
        protected readonly Хранилище сервер;
        /// <summary>
        /// Zero-based, so it is shown plus one in the default name.
        /// </summary>
        private readonly int порядковыйНомер;
        /// <summary>
        /// Made once in создатьВнутренниеОбъекты. It is protected so a subclass's override can
        /// build a different one.
        /// </summary>
        protected ВидеоВПлеере видеоВПлеере;
        protected Decorators decorators;
        private string название;
        /// <summary>
        /// Starts at 25. The setter applies no range check.
        /// </summary>
        private int скоростьПросмотра = 25;

        /// <summary>
        /// The virtual создатьВнутренниеОбъекты runs after both fields are assigned, so overrides
        /// can use them. It runs before any subclass constructor body.
        /// </summary>
        public ВидеоВХранилище(Хранилище сервер, int порядковыйНомер)
        {
            this.сервер = сервер;
            this.порядковыйНомер = порядковыйНомер;
            создатьВнутренниеОбъекты();
        }

        protected virtual void создатьВнутренниеОбъекты()
        {
            // Built right here, unlike the wrapper's decorators, which are built lazily on first
            // use.
            decorators = DecoratorsFactory.createDecorators(this);
            видеоВПлеере = new ВидеоВПлеере(this);
        }

        /// <summary>
        /// The name the storage's description gives the camera, or "Камера N".
        /// </summary>
        public string Название
        {
            // A null name falls back to the number plus one, so camera 0 shows as "Камера 1".
            // Assigning null restores that default.
            get { return название ?? "Камера " + (порядковыйНомер + 1); }
            set
            {
                // The name is stored first, then СменаИмени fires, then the node redraws. The
                // event fires even if the name is unchanged.
                название = value;
                if (СменаИмени != null)
                    СменаИмени(this);
                Refresh();
            }
        }

        public override string ToString()
        {
            return Название;
        }

        #region IИсточникСигнала

        public int ПорядковыйНомер { get { return порядковыйНомер; } }
        public Domination.Net.Host Host { get { return Сервер.Host; } }
        public ТипИсточникаEnum Категория { get { return ТипИсточникаEnum.Видео; } }
        public IСервер Сервер { get { return сервер; } }
        /// <summary>
        /// A new marker is built on every read from the storage's host, this number and the
        /// category Видео.
        /// </summary>
        public МаркерИсточника Маркер { get { return new МаркерИсточника(Host, порядковыйНомер, Категория); } }

        public int CompareTo(object obj)
        {
            var другой = obj as IИсточникСигнала;
            // Anything that is not a signal source, null included, compares as -1, so this camera
            // sorts before it.
            return другой == null ? -1 : Маркер.CompareTo(другой.Маркер);
        }

        #endregion

        #region права: хранилище открыто целиком

        public int Уровень_доступа { get { return Сервер.Уровень_доступа; } }
        public IДоступ Права { get { return Сервер.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return Сервер.ПолитикаБезопасности; } }
        public bool МожемПодключиться { get { return Сервер.МожемПодключиться; } }
        /// <summary>
        /// Setup and control are refused whatever rights the storage grants.
        /// </summary>
        public bool МожемНастраивать { get { return false; } }
        public bool МожемВоспроизводить { get { return Сервер.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return false; } }
        /// <summary>
        /// Always reports Вкл, and switching it on is not permitted.
        /// </summary>
        public ВклВыклType Состояние { get { return ВклВыклType.Вкл; } }
        public bool ВключениеРазрешено { get { return false; } }

        #endregion

        #region дерево

        public virtual int Отображение { get { return 1; } }
        /// <summary>
        /// Returns the decorators built in the constructor, not lazily.
        /// </summary>
        Decorators IОбъектВДереве.Декораторы { get { return decorators; } }
        /// <summary>
        /// A new empty list on each call, so a storage camera has no menu of its own.
        /// </summary>
        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню() { return new List<КоммандаКонтекстногоМеню>(); }
        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        /// <summary>
        /// The archive side is the wrapper, and the real side is this object.
        /// </summary>
        public IОбъектВДереве ОбъектВПлеере { get { return видеоВПлеере; } }
        public IОбъектВДереве ОбъектВРеале { get { return this; } }

        public void добавитьСебяВДерево()
        {
            // Added directly under the storage, while its wrapper adds itself under the storage's
            // player when that player is a tree object.
            ОбъектВДеревеHelper.добавитьСебяВДерево(Сервер, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        public bool камераПривязанаКЯчейке()
        {
            // Counts as bound whenever a display manager is set, unlike live inputs, which decide
            // this themselves.
            return управлениеОтображением != null;
        }

        #endregion

        #region поток: идёт только из архива (ВидеоВПлеере)

        /// <summary>
        /// Playback uses the wrapper's filter. The wrapper's play right forwards to this object and
        /// so comes from the storage.
        /// </summary>
        public void подключиться()
        {
            видеоВПлеере.подключиться();
        }

        public void отключиться()
        {
            видеоВПлеере.отключиться();
        }

        /// <summary>
        /// Decoding, buffers and statistics all go through the wrapper, which reads them from the
        /// storage's player.
        /// </summary>
        public bool Декодирование { set { видеоВПлеере.Декодирование = value; } }
        public IBuffersManager МенеджерБуферов { get { return видеоВПлеере.МенеджерБуферов; } set { видеоВПлеере.МенеджерБуферов = value; } }
        public bool РефрешитьПоСтатистике { set { видеоВПлеере.РефрешитьПоСтатистике = value; } }
        public void таймерСтатистики_Tick(int ms) { видеоВПлеере.таймерСтатистики_Tick(ms); }

        /// <summary>
        /// Stores the value and raises ИзмененаСкоростьПросмотра on every assignment, even an
        /// unchanged one.
        /// </summary>
        public int Скорость_просмотра
        {
            get { return скоростьПросмотра; }
            set
            {
                скоростьПросмотра = value;
                if (ИзмененаСкоростьПросмотра != null)
                    ИзмененаСкоростьПросмотра(this);
            }
        }

        /// <summary>
        /// Speed limits and stream speed have no effect on a storage camera.
        /// </summary>
        public void уcтановитьМаксимальнуюСкоростьПросмотра() { }
        public void снятьМаксимальнуюСкоростьПросмотра() { }
        public void уcтановитьМинимальнуюСкоростьПросмотра() { }
        public void снятьМинимальнуюСкоростьПросмотра() { }
        public void УстановитьСкоростьВидеоПотока(VideoStreamSpeed speed) { }
        public bool ПолучатьКадрыПоЗапросу { get; set; }

        #endregion

        #region изображение (декодирование на клиенте)

        /// <summary>
        /// Null until first set.
        /// </summary>
        private НастройкаИзображенияКамеры настройкиИзображения;
        public НастройкаИзображенияКамеры НастройкиИзображения
        {
            get { return настройкиИзображения; }
            set
            {
                настройкиИзображения = value;
                if (ИзменениеНастроекИзображения != null)
                    ИзменениеНастроекИзображения(this);
            }
        }

        /// <summary>
        /// Re-raises to this object's own subscribers, and does nothing when there are none.
        /// </summary>
        public void OnПолучениеГистограммы(IDecoder decoder, IStreamClient client)
        {
            if (ПолучениеГистограммы != null)
                ПолучениеГистограммы(decoder, client);
        }

        public void OnСменаНастроекДекомпрессора(НастройкаИзображенияКамеры sender)
        {
            if (СменаНастроекДекомпрессора != null)
                СменаНастроекДекомпрессора(sender);
        }

        /// <summary>
        /// The caption position, transform and sound below follow the same pattern: store the
        /// value, then raise their event on each assignment.
        /// </summary>
        private ПоложениеТитровType положениеТитров;
        public ПоложениеТитровType ПоложениеТитров
        {
            get { return положениеТитров; }
            set
            {
                положениеТитров = value;
                if (ИзмененоПоложениеТитров != null)
                    ИзмененоПоложениеТитров(this);
            }
        }

        private ImageTransformationType imageTransformation;
        public ImageTransformationType ImageTransformation
        {
            get { return imageTransformation; }
            set
            {
                imageTransformation = value;
                if (ImageTransformationChanged != null)
                    ImageTransformationChanged(this);
            }
        }

        public ПолучатьКартинкуEnum ПолучатьКартинку { get; set; }

        /// <summary>
        /// Starts at -1.
        /// </summary>
        private int выводимыйЗвук = -1;
        public int ВыводимыйЗвук
        {
            get { return выводимыйЗвук; }
            set
            {
                выводимыйЗвук = value;
                if (ВыводимыйЗвукИзменён != null)
                    ВыводимыйЗвукИзменён(this);
            }
        }

        public bool ПоддерживаемНастройкуУсиления { get { return false; } }
        /// <summary>
        /// Reports whether any handler is subscribed to Детектор.
        /// </summary>
        public bool ПодписаныНаТревогиИзвне { get { return Детектор != null; } }
        public VideoContextMenuCommander ContextMenuCommander { get; set; }

        #endregion

        #region плата и PTZ: у записи в хранилище их нет

        /// <summary>
        /// Fixed answers, so cells and menus treat this camera as a plain recording with no board
        /// and no PTZ.
        /// </summary>
        public bool IsAdam { get { return false; } }
        public bool IsIP { get { return false; } }
        public bool IsPRO25 { get { return false; } }
        public bool IsHLorD7 { get { return false; } }
        public bool IsD7MJPEG { get { return false; } }
        public bool IsD7H264 { get { return false; } }
        public bool IsPTZ { get { return false; } }
        public bool? IsContinuesPTZ { get { return null; } }
        public int PanTiltTimeInterval { get { return 0; } }
        public int ZoomTimeInterval { get { return 0; } }
        public bool ПоддерживаемПредпозиции { get { return false; } }
        public bool ПоддерживаемУстановкуДомашнейПредпозиции { get { return false; } }
        /// <summary>
        /// The setter ignores the value and raises no event.
        /// </summary>
        public bool ИспользоватьУправляемуюPTZКамеру { get { return false; } set { } }
        public void command_pantilt(int direction, int speed, bool использоватьПрограмный) { }
        public void command_zoom(int direction, int speed, bool использоватьПрограмный) { }
        public void command_focus(int direction, int speed) { }
        public void command_autopan(bool on) { }
        public void command_home() { }
        public void command_preset(int preset_no, bool store) { }
        /// <summary>
        /// Both ends of the preset range are 0.
        /// </summary>
        public void get_preset_range(out int max, out int min) { max = min = 0; }
        public void command_menu(PTZProtocolMenuCommands menu_cmd) { }
        public void command_setHomePosition() { }
        public void command_setHomePositionEnabled(bool homePosEnаbled) { }
        public void command_setHomePositionWaitMinutes(int waitMinutes) { }

        #endregion

        #region события

        /// <summary>
        /// Field-like events. Only the setters and On... methods above raise some of them.
        /// </summary>
        public event IВидеовходHadler ИзмененаСкоростьПросмотра;
        public event IВидеовходHadler СменаИмени;
        public event IВидеовходHadler Выкл;
        public event IВидеовходHadler Вкл;
        public event СменаНастроекДекомпрессораHandler СменаНастроекДекомпрессора;
        public event PTZHandler Программный_PTZ;
        public event IВидеовходHadler ИзменениеНастроекИзображения;
        public event Action<IDecoder, IStreamClient> ПолучениеГистограммы;
        public event IВидеовходHadler ИзмененоПоложениеТитров;
        public event Action<IВидеовход> ImageTransformationChanged;
        public event ДетекторHandler Детектор;
        public event IВидеовходHandler ВыводимыйЗвукИзменён;
        public event IВидеовходHadler ИзмененаИспользоватьУправляемуюPTZКамеру;
        public event ВидеовходHandler ПотеряСигнала;
        public event ВидеовходHandler НарисоватьРамкуПоПотереСигнала;
        public event IВидеовходHadler ОбновитьДетекторыВЯчейке;

        #endregion
    }
}
