/*
 * Stands for a live camera in the archive view. It passes identity, rights, events, picture
 * settings and PTZ calls straight to the wrapped input, and keeps only its own playback filter and
 * decoding statistics. A filter change raises СменаФильтра and redraws the tree node. The context
 * menu sets the filter and then selects or drops the camera on the server's player, which is
 * looked up through Сервер.Плеер on every use. A statistics tick copies the player's numbers for
 * this camera into the statistics object under its lock, and redraws only if РефрешитьПоСтатистике
 * was set.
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
    /// A camera as the archive view shows it: everything about the camera (name, rights, picture
    /// settings, PTZ) is the live input's; the filter that picks what of its archive is played
    /// (everything, motion, alarms, analytics) and its decoding statistics are its own. It
    /// subscribes to its stream on the server's player (VideoClient's TPlayer) with that filter.
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ВидеоВПлеереConvertor))]
    public class ВидеоВПлеере : IВидеовход, IОбъектСФильтром
    {
        /// <summary>
        /// Most members forward to this input. Event add and remove go straight to its events, so a
        /// handler attached through the wrapper is held by the input itself.
        /// </summary>
        protected readonly IВидеовход видеовход;
        /// <summary>
        /// Starts as Ничего, the same value for which the context menu disconnects the camera from
        /// the player.
        /// </summary>
        private ФильтрКамерыEnum фильтрКамеры = ФильтрКамерыEnum.Ничего;
        /// <summary>
        /// Created in the constructor with this wrapper as owner. The tick updates it only while
        /// holding its SyncRoot.
        /// </summary>
        private readonly СтатистикаКамерыВПлеере статистика;
        /// <summary>
        /// Built on first access through IОбъектВДереве.Декораторы, and only then.
        /// </summary>
        private Decorators decorators;
        /// <summary>
        /// Only writable. When true, every tick that gets statistics also redraws the node.
        /// </summary>
        private bool рефрешитьПоСтатистике;

        public ВидеоВПлеере(IВидеовход видеовход)
        {
            this.видеовход = видеовход;
            статистика = new СтатистикаКамерыВПлеере(this);
        }

        public override string ToString()
        {
            return видеовход.ToString();
        }

        #region фильтр и подписка на архив

        [Description("Что из архива камеры воспроизводить")]
        [Category("Воспроизведение")]
        [System.ComponentModel.DisplayName("Фильтр")]
        public ФильтрКамерыEnum ФильтрКамеры
        {
            get { return фильтрКамеры; }
            set
            {
                // An equal value returns early, so no event fires and nothing redraws. When the
                // input can't be played, the old value stays and the caller gets no notice.
                if (фильтрКамеры == value || !МожемВоспроизводить)
                    return;
                // The field is stored before the event fires, so handlers read the new filter.
                фильтрКамеры = value;
                if (СменаФильтра != null)
                    СменаФильтра(this);
                // This only redraws the node. Selecting or dropping the camera on the player is
                // left to подключиться and отключиться.
                Refresh();
            }
        }

        /// <summary>
        /// The enum field is returned as ФильтрОбщий, and an assigned value goes through
        /// ФильтрКамеры, so the same equality and rights checks apply.
        /// </summary>
        public ФильтрОбщий ФильтрОбъекта
        {
            get { return фильтрКамеры; }
            set { ФильтрКамеры = value; }
        }

        public event СменаФильтраHandler СменаФильтра;

        [Description("Статистика декодирования архива камеры")]
        [Category("Статистика")]
        [System.ComponentModel.DisplayName("Статистика")]
        public СтатистикаКамерыВПлеере Статистика
        {
            get { return статистика; }
        }

        /// <summary>
        /// Not cached: each use reads the player the server holds at that moment.
        /// </summary>
        private IПлеер плеер
        {
            get { return Сервер.Плеер; }
        }

        /// <summary>
        /// Selects the camera on the player with the flags of its filter (motion or alarm records
        /// only, analytics only) and sends the filter.
        /// </summary>
        public void подключиться()
        {
            // The filter is read once so all three flags come from one value. At most one flag is
            // true: Движение gives (true, false, false), and Всё or Ничего give all false.
            var ф = фильтрКамеры;
            плеер.SelectCamera(ПорядковыйНомер, true,
                ф == ФильтрКамерыEnum.Движение, ф == ФильтрКамерыEnum.Тревога, ф == ФильтрКамерыEnum.Аналитика);
            // The filter is sent after the camera's selection has changed, here and in
            // отключиться.
            плеер.SetFilter();
        }

        public void отключиться()
        {
            // Unsubscribes this wrapper from the player's stream, then resends the filter as
            // подключиться does.
            плеер.отписатьсяСВидеопотока(this, true);
            плеер.SetFilter();
        }

        public bool Декодирование
        {
            set
            {
                // The player's mask is indexed by camera number. A null mask, or a number past its
                // end, leaves everything unchanged: camera 8 with a mask of length 8 is skipped.
                var маска = плеер.CamNeedDecodeMask;
                if (маска != null && ПорядковыйНомер < маска.Length)
                    маска[ПорядковыйНомер] = value;
            }
        }

        public IBuffersManager МенеджерБуферов
        {
            // This is the player's single buffers manager, so setting it here replaces it for the
            // whole player, not just this camera.
            get { return плеер.BuffersManager; }
            set { плеер.BuffersManager = value; }
        }

        public bool РефрешитьПоСтатистике { set { рефрешитьПоСтатистике = value; } }

        /// <summary>
        /// Takes the player's decoding statistics of this camera; redraws while they are shown.
        /// </summary>
        public void таймерСтатистики_Tick(int ms)
        {
            // A null result returns at once, leaving both the statistics and the node as they
            // were.
            var stat = плеер.GetStatistic(ПорядковыйНомер);
            if (stat == null)
                return;
            // Обновить runs inside the statistics' SyncRoot, so code holding the same lock never
            // sees a half-updated set.
            using (TimedLock.Lock(статистика.SyncRoot))
                статистика.Обновить(ms, stat);
            if (рефрешитьПоСтатистике)
                Refresh();
        }

        #endregion

        #region IИсточникСигнала, права: живого видеовхода

        /// <summary>
        /// Identity is the input's, so the wrapper and the input share number, host, category and
        /// Маркер.
        /// </summary>
        public int ПорядковыйНомер { get { return видеовход.ПорядковыйНомер; } }
        public Domination.Net.Host Host { get { return видеовход.Host; } }
        public ТипИсточникаEnum Категория { get { return видеовход.Категория; } }
        public IСервер Сервер { get { return видеовход.Сервер; } }
        public МаркерИсточника Маркер { get { return видеовход.Маркер; } }
        /// <summary>
        /// Compares as the input does, so the wrapper sorts in the input's place.
        /// </summary>
        public int CompareTo(object obj) { return видеовход.CompareTo(obj); }
        public ВклВыклType Состояние { get { return видеовход.Состояние; } }

        public int Уровень_доступа { get { return видеовход.Уровень_доступа; } }
        public IДоступ Права { get { return видеовход.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return видеовход.ПолитикаБезопасности; } }
        /// <summary>
        /// Tied to the playback right rather than to the input's own connect right, because
        /// connecting here means archive playback.
        /// </summary>
        public bool МожемПодключиться { get { return МожемВоспроизводить; } }
        public bool МожемНастраивать { get { return видеовход.МожемНастраивать; } }
        public bool МожемВоспроизводить { get { return видеовход.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return видеовход.МожемУправлять; } }

        #endregion

        #region дерево

        public int Отображение { get { return видеовход.Отображение; } }

        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        Decorators IОбъектВДереве.Декораторы
        {
            get { return decorators ?? (decorators = создатьДекораторы()); }
        }

        /// <summary>
        /// Virtual, so a subclass can supply other decorators. They are built for this wrapper, not
        /// for the input.
        /// </summary>
        protected virtual Decorators создатьДекораторы()
        {
            return DecoratorsFactory.createDecorators(this);
        }

        /// <summary>
        /// Returns an empty list when the camera can't be played. Otherwise it offers each of the
        /// four filter choices except the current one. Аналитика has no item here.
        /// </summary>
        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var команды = new List<КоммандаКонтекстногоМеню>();
            if (!МожемВоспроизводить)
                return команды;
            добавитьКоманду(команды, "Всё", ФильтрКамерыEnum.Всё, 0);
            добавитьКоманду(команды, "Движение", ФильтрКамерыEnum.Движение, 1);
            добавитьКоманду(команды, "Тревога", ФильтрКамерыEnum.Тревога, 2);
            добавитьКоманду(команды, "Ничего", ФильтрКамерыEnum.Ничего, 3);
            return команды;
        }

        /// <summary>
        /// Skips the filter already in force, so the menu offers only changes. With Движение
        /// active, the items are Всё, Тревога and Ничего at orders 0, 2 and 3. In the handler, the
        /// filter is set before подключиться so the selection reads the new value.
        /// </summary>
        private void добавитьКоманду(List<КоммандаКонтекстногоМеню> команды, string текст, ФильтрКамерыEnum фильтр, int порядок)
        {
            // the archive view plays what the chosen filter asks for: the camera is selected on the player with it, as a cell's camera is
            if (фильтрКамеры != фильтр)
                команды.Add(new КоммандаКонтекстногоМеню(текст, (s, e) => { ФильтрКамеры = фильтр; if (фильтр == ФильтрКамерыEnum.Ничего) отключиться(); else подключиться(); }, порядок));
        }

        /// <summary>
        /// Set when the node is displayed. While it is null, Refresh does nothing.
        /// </summary>
        public УправлениеОтображением управлениеОтображением { get; set; }

        /// <summary>
        /// Asks the display factory to redraw this node. Nothing happens when no display is
        /// attached.
        /// </summary>
        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        /// <summary>
        /// Each side can reach its counterpart: this wrapper is the playback object, and the live
        /// input is the real one.
        /// </summary>
        public IОбъектВДереве ОбъектВПлеере { get { return this; } }
        public IОбъектВДереве ОбъектВРеале { get { return видеовход; } }

        public void добавитьСебяВДерево()
        {
            // The parent is the server's player when that player is a tree object, and the server
            // itself otherwise.
            ОбъектВДеревеHelper.добавитьСебяВДерево(Сервер.Плеер as IОбъектВДереве ?? Сервер, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        /// <summary>
        /// Whether the camera is bound to a cell is decided by the live input.
        /// </summary>
        public bool камераПривязанаКЯчейке()
        {
            return видеовход.камераПривязанаКЯчейке();
        }

        #endregion

        #region остальное - живого видеовхода

        /// <summary>
        /// Every event here adds and removes its handler directly on the input's event of the same
        /// name.
        /// </summary>
        public event IВидеовходHadler ИзмененаСкоростьПросмотра { add { видеовход.ИзмененаСкоростьПросмотра += value; } remove { видеовход.ИзмененаСкоростьПросмотра -= value; } }
        public event IВидеовходHadler СменаИмени { add { видеовход.СменаИмени += value; } remove { видеовход.СменаИмени -= value; } }
        public event IВидеовходHadler Выкл { add { видеовход.Выкл += value; } remove { видеовход.Выкл -= value; } }
        public event IВидеовходHadler Вкл { add { видеовход.Вкл += value; } remove { видеовход.Вкл -= value; } }
        public event СменаНастроекДекомпрессораHandler СменаНастроекДекомпрессора { add { видеовход.СменаНастроекДекомпрессора += value; } remove { видеовход.СменаНастроекДекомпрессора -= value; } }
        public event PTZHandler Программный_PTZ { add { видеовход.Программный_PTZ += value; } remove { видеовход.Программный_PTZ -= value; } }
        public event IВидеовходHadler ИзменениеНастроекИзображения { add { видеовход.ИзменениеНастроекИзображения += value; } remove { видеовход.ИзменениеНастроекИзображения -= value; } }
        public event Action<IDecoder, IStreamClient> ПолучениеГистограммы { add { видеовход.ПолучениеГистограммы += value; } remove { видеовход.ПолучениеГистограммы -= value; } }
        public event IВидеовходHadler ИзмененоПоложениеТитров { add { видеовход.ИзмененоПоложениеТитров += value; } remove { видеовход.ИзмененоПоложениеТитров -= value; } }
        public event Action<IВидеовход> ImageTransformationChanged { add { видеовход.ImageTransformationChanged += value; } remove { видеовход.ImageTransformationChanged -= value; } }
        public event ДетекторHandler Детектор { add { видеовход.Детектор += value; } remove { видеовход.Детектор -= value; } }
        public event IВидеовходHandler ВыводимыйЗвукИзменён { add { видеовход.ВыводимыйЗвукИзменён += value; } remove { видеовход.ВыводимыйЗвукИзменён -= value; } }
        public event IВидеовходHadler ИзмененаИспользоватьУправляемуюPTZКамеру { add { видеовход.ИзмененаИспользоватьУправляемуюPTZКамеру += value; } remove { видеовход.ИзмененаИспользоватьУправляемуюPTZКамеру -= value; } }
        public event ВидеовходHandler ПотеряСигнала { add { видеовход.ПотеряСигнала += value; } remove { видеовход.ПотеряСигнала -= value; } }
        public event ВидеовходHandler НарисоватьРамкуПоПотереСигнала { add { видеовход.НарисоватьРамкуПоПотереСигнала += value; } remove { видеовход.НарисоватьРамкуПоПотереСигнала -= value; } }
        public event IВидеовходHadler ОбновитьДетекторыВЯчейке { add { видеовход.ОбновитьДетекторыВЯчейке += value; } remove { видеовход.ОбновитьДетекторыВЯчейке -= value; } }

        /// <summary>
        /// Raising through these methods raises the input's events, so live and archive listeners
        /// hear the same calls.
        /// </summary>
        public void OnПолучениеГистограммы(IDecoder decoder, IStreamClient client) { видеовход.OnПолучениеГистограммы(decoder, client); }
        public void OnСменаНастроекДекомпрессора(НастройкаИзображенияКамеры sender) { видеовход.OnСменаНастроекДекомпрессора(sender); }

        /// <summary>
        /// These are the input's own settings object, so a change made from the archive view also
        /// changes the live camera.
        /// </summary>
        [Description("Яркость, контрастность и гамма изображения камеры при декодировании")]
        [Category("Изображение")]
        [System.ComponentModel.DisplayName("Изображение")]
        public НастройкаИзображенияКамеры НастройкиИзображения { get { return видеовход.НастройкиИзображения; } set { видеовход.НастройкиИзображения = value; } }

        public bool IsAdam { get { return видеовход.IsAdam; } }
        public bool IsIP { get { return видеовход.IsIP; } }
        public bool IsPRO25 { get { return видеовход.IsPRO25; } }
        public bool IsHLorD7 { get { return видеовход.IsHLorD7; } }
        public bool IsD7MJPEG { get { return видеовход.IsD7MJPEG; } }
        public bool IsD7H264 { get { return видеовход.IsD7H264; } }

        /// <summary>
        /// PTZ members go to the live camera, so commands from the archive view move the real
        /// device.
        /// </summary>
        public int PanTiltTimeInterval { get { return видеовход.PanTiltTimeInterval; } }
        public int ZoomTimeInterval { get { return видеовход.ZoomTimeInterval; } }
        public bool? IsContinuesPTZ { get { return видеовход.IsContinuesPTZ; } }
        public void command_pantilt(int direction, int speed, bool использоватьПрограмный) { видеовход.command_pantilt(direction, speed, использоватьПрограмный); }
        public void command_zoom(int direction, int speed, bool использоватьПрограмный) { видеовход.command_zoom(direction, speed, использоватьПрограмный); }
        public void command_focus(int direction, int speed) { видеовход.command_focus(direction, speed); }
        public void command_autopan(bool on) { видеовход.command_autopan(on); }
        public void command_home() { видеовход.command_home(); }
        public void command_preset(int preset_no, bool store) { видеовход.command_preset(preset_no, store); }
        public void get_preset_range(out int max, out int min) { видеовход.get_preset_range(out max, out min); }
        public void command_menu(PTZProtocolMenuCommands menu_cmd) { видеовход.command_menu(menu_cmd); }
        public bool ПоддерживаемПредпозиции { get { return видеовход.ПоддерживаемПредпозиции; } }
        public bool ПоддерживаемУстановкуДомашнейПредпозиции { get { return видеовход.ПоддерживаемУстановкуДомашнейПредпозиции; } }
        public void command_setHomePosition() { видеовход.command_setHomePosition(); }
        public void command_setHomePositionEnabled(bool homePosEnаbled) { видеовход.command_setHomePositionEnabled(homePosEnаbled); }
        public void command_setHomePositionWaitMinutes(int waitMinutes) { видеовход.command_setHomePositionWaitMinutes(waitMinutes); }
        public bool IsPTZ { get { return видеовход.IsPTZ; } }

        /// <summary>
        /// The viewing speed, sound, caption position and transform settings below are the input's
        /// and are shared with it.
        /// </summary>
        public int Скорость_просмотра { get { return видеовход.Скорость_просмотра; } set { видеовход.Скорость_просмотра = value; } }
        public void уcтановитьМаксимальнуюСкоростьПросмотра() { видеовход.уcтановитьМаксимальнуюСкоростьПросмотра(); }
        public void снятьМаксимальнуюСкоростьПросмотра() { видеовход.снятьМаксимальнуюСкоростьПросмотра(); }
        public void уcтановитьМинимальнуюСкоростьПросмотра() { видеовход.уcтановитьМинимальнуюСкоростьПросмотра(); }
        public void снятьМинимальнуюСкоростьПросмотра() { видеовход.снятьМинимальнуюСкоростьПросмотра(); }
        public void УстановитьСкоростьВидеоПотока(VideoStreamSpeed speed) { видеовход.УстановитьСкоростьВидеоПотока(speed); }
        public bool ПоддерживаемНастройкуУсиления { get { return видеовход.ПоддерживаемНастройкуУсиления; } }
        public int ВыводимыйЗвук { get { return видеовход.ВыводимыйЗвук; } set { видеовход.ВыводимыйЗвук = value; } }
        public bool ПодписаныНаТревогиИзвне { get { return видеовход.ПодписаныНаТревогиИзвне; } }
        public bool ПолучатьКадрыПоЗапросу { get { return видеовход.ПолучатьКадрыПоЗапросу; } set { видеовход.ПолучатьКадрыПоЗапросу = value; } }
        public bool ВключениеРазрешено { get { return видеовход.ВключениеРазрешено; } }
        public VideoContextMenuCommander ContextMenuCommander { get { return видеовход.ContextMenuCommander; } set { видеовход.ContextMenuCommander = value; } }
        public bool ИспользоватьУправляемуюPTZКамеру { get { return видеовход.ИспользоватьУправляемуюPTZКамеру; } set { видеовход.ИспользоватьУправляемуюPTZКамеру = value; } }
        public ПолучатьКартинкуEnum ПолучатьКартинку { get { return видеовход.ПолучатьКартинку; } set { видеовход.ПолучатьКартинку = value; } }
        public ПоложениеТитровType ПоложениеТитров { get { return видеовход.ПоложениеТитров; } set { видеовход.ПоложениеТитров = value; } }
        public ImageTransformationType ImageTransformation { get { return видеовход.ImageTransformation; } set { видеовход.ImageTransformation = value; } }

        #endregion
    }
}
