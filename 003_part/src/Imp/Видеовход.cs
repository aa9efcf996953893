// PENDING (model2): not compiled yet. Written over ПередатчикКомманды (settings "video.input.[N].*")
// like its sibling Аудиовход; it waits, with the rest of pending/, for the names the interface
// files of Imp need and that exist nowhere yet:
//   - types: НастройкаИзображенияКамеры, VideoContextMenuCommander, PTZProtocolMenuCommands (033's
//     PTZ classes use it, nothing declares it), ImageTransformationType, VideoStreamSpeed,
//     ВидеоВПлеере, Детектор (+ДваДетектора/ДваДетектораPRO), НазванияЗонДетектора,
//     ОтпалВинтListener, КонтекстДобавленияСобытия, IPКамера (derives from this class);
//   - the PTZ path: how a protocol's command string (vi.IPTZ returns strings) reaches the server
//     is not settled (no TServer member sends it); the command_* members below go through
//     отправитьPTZ, which writes the camera's "ptz.command" setting — check that key against the
//     server before the file enters the build;
//   - members that callers name on the class beyond IВидеовход (~100, e.g. НазванияЗонДетектора,
//     PTZ, Режим_записи, Детекторы): collect them from an all-in build once this file compiles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Connections;
using Domination.Net;
using Domination.VideoOutput;
using PTZ;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.Imp.ОбъектыНастройки;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A camera input of the server (a capture-board input; IPКамера derives from it for the IP
    /// slots). Its settings live under "video.input.[N]." where N is the ordinal number.
    /// </summary>
    public partial class Видеовход : ПередатчикКомманды, IВидеовход, IDisposable
    {
        public const string базоваяCтрокаНастройки = "video.input";

        protected readonly Сервер сервер;
        protected Доступ права;
        private readonly utils.Decorators decorators;
        private УправлениеОтображением _управлениеОтображением;
        private int максимальнаяСкорость, минимальнаяСкорость;
        private bool получатьКадрыПоЗапросу;
        private bool рефрешитьПоСтатистике;
        private int мсСтатистики;
        private IPTZ ptz;

        public event IВидеовходHadler ИзмененаСкоростьПросмотра;
        public event IВидеовходHadler СменаИмени;
        public event IВидеовходHadler Выкл;
        public event IВидеовходHadler Вкл;
        public event СменаНастроекДекомпрессораHandler СменаНастроекДекомпрессора;
        public event PTZHandler Программный_PTZ;
        public event IВидеовходHadler ИзменениеНастроекИзображения;
        public event Action<Decoders.IDecoder, IStreamClient> ПолучениеГистограммы;
        public event IВидеовходHadler ИзмененоПоложениеТитров;
        public event Action<IВидеовход> ImageTransformationChanged;
        public event ДетекторHandler Детектор;
        public event IВидеовходHandler ВыводимыйЗвукИзменён;
        public event IВидеовходHadler ИзмененаИспользоватьУправляемуюPTZКамеру;
        public event ВидеовходHandler ПотеряСигнала;
        public event ВидеовходHandler НарисоватьРамкуПоПотереСигнала;
        public event IВидеовходHadler ОбновитьДетекторыВЯчейке;

        public Видеовход(Сервер сервер, ПередатчикКомманды передатчик, int порядковыйНомер)
            : base(передатчик, порядковыйНомер)
        {
            this.сервер = сервер;
            права = new Доступ(this, сервер.Версия);
            decorators = DecoratorsFactory.createDecorators(this);
        }

        protected override string строкаНастройки
        {
            get { return базоваяCтрокаНастройки + ".[" + порядковыйНомер + "]."; }
        }

        public override string ToString()
        {
            return Название;
        }

        #region общие

        [Description("Название")]
        [Category("Общие")]
        [utils.Convertors.DisplayName("Название")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public string Название
        {
            get { return GetTitle1251("caption.text") ?? "Камера " + (порядковыйНомер + 1); }
            set { SetTitle1251(value); }
        }

        [Description("Состояние")]
        [Category("Общие")]
        [utils.Convertors.DisplayName("Состояние")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Настройка)]
        public virtual ВклВыклType Состояние
        {
            get { return получитьНастройкуInt("enabled", 0) != 1 ? ВклВыклType.Выкл : ВклВыклType.Вкл; }
            set { изменитьНастройку("enabled", (int)value); }
        }

        public virtual bool IsAdam { get { return false; } }
        public virtual bool IsIP { get { return false; } }
        /// <summary>The board type the server reports for the input ("type").</summary>
        public int ТипПлаты { get { return получитьНастройкуInt("type"); } }
        public virtual bool IsPRO25 { get { return false; } }
        public virtual bool IsHLorD7 { get { return false; } }
        public virtual bool IsD7MJPEG { get { return false; } }
        public virtual bool IsD7H264 { get { return false; } }

        public bool ВключениеРазрешено
        {
            get { return МожемНастраивать; }
        }

        public bool ПодписаныНаТревогиИзвне
        {
            get { return Детектор != null; }
        }

        public bool камераПривязанаКЯчейке()
        {
            return _управлениеОтображением != null;
        }

        #endregion

        #region скорость просмотра

        [Description("Кадров в секунду при просмотре")]
        [Category("Режим работы")]
        [utils.Convertors.DisplayName("Скорость просмотра")]
        public int Скорость_просмотра
        {
            get
            {
                if (максимальнаяСкорость > 0) return 25;
                if (минимальнаяСкорость > 0) return 1;
                return получитьНастройкуInt("showspeed", 25);
            }
            set
            {
                изменитьНастройку("showspeed", value);
                применитьСкорость();
            }
        }

        private void применитьСкорость()
        {
            if (сервер.подписаныНаВидеопоток(порядковыйНомер))
                сервер.установитьСкоростьДляВидеоПотока(порядковыйНомер, Скорость_просмотра, -1);
            if (ИзмененаСкоростьПросмотра != null)
                ИзмененаСкоростьПросмотра(this);
        }

        public void уcтановитьМаксимальнуюСкоростьПросмотра() { максимальнаяСкорость++; применитьСкорость(); }
        public void снятьМаксимальнуюСкоростьПросмотра() { if (максимальнаяСкорость > 0) максимальнаяСкорость--; применитьСкорость(); }
        public void уcтановитьМинимальнуюСкоростьПросмотра() { минимальнаяСкорость++; применитьСкорость(); }
        public void снятьМинимальнуюСкоростьПросмотра() { if (минимальнаяСкорость > 0) минимальнаяСкорость--; применитьСкорость(); }

        public void УстановитьСкоростьВидеоПотока(VideoStreamSpeed speed)
        {
            изменитьНастройку("stream", (int)speed);
        }

        public bool ПолучатьКадрыПоЗапросу
        {
            get { return получатьКадрыПоЗапросу; }
            set
            {
                if (получатьКадрыПоЗапросу == value) return;
                получатьКадрыПоЗапросу = value;
                if (сервер.подписаныНаВидеопоток(порядковыйНомер))
                    сервер.подписатьсяНаВидеоПоток(this);
            }
        }

        public bool РефрешитьПоСтатистике { set { рефрешитьПоСтатистике = value; } }

        /// <summary>Refreshes the object's view once a second while the statistics are shown.</summary>
        public void таймерСтатистики_Tick(int ms)
        {
            if (!рефрешитьПоСтатистике) return;
            мсСтатистики += ms;
            if (мсСтатистики < 1000) return;
            мсСтатистики = 0;
            Refresh();
        }

        #endregion

        #region поток

        public bool Декодирование
        {
            set
            {
                TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
                if (client != null)
                    client.NeedDecode = value;
            }
        }

        public IBuffersManager МенеджерБуферов
        {
            get
            {
                TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
                return client != null ? client.BuffersManager : null;
            }
            set
            {
                TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
                if (client != null)
                    client.BuffersManager = value;
            }
        }

        [Безопасность_Подключение]
        public override void подключиться()
        {
            сервер.подписатьсяНаВидеоПоток(this);
        }

        public override void отключиться()
        {
            сервер.отписатьсяСВидеопотока(this, true);
        }

        #endregion

        #region изображение

        public НастройкаИзображенияКамеры НастройкиИзображения { get; set; }

        public void OnПолучениеГистограммы(Decoders.IDecoder decoder, IStreamClient client)
        {
            if (ПолучениеГистограммы != null)
                ПолучениеГистограммы(decoder, client);
        }

        public void OnСменаНастроекДекомпрессора(НастройкаИзображенияКамеры sender)
        {
            НастройкиИзображения = sender;
            if (СменаНастроекДекомпрессора != null)
                СменаНастроекДекомпрессора(sender);
            if (ИзменениеНастроекИзображения != null)
                ИзменениеНастроекИзображения(this);
        }

        public ПоложениеТитровType ПоложениеТитров
        {
            get { return (ПоложениеТитровType)получитьНастройкуInt("title.position"); }
            set { изменитьНастройку("title.position", (int)value); }
        }

        public ImageTransformationType ImageTransformation
        {
            get { return (ImageTransformationType)получитьНастройкуInt("transform"); }
            set { изменитьНастройку("transform", (int)value); }
        }

        public ПолучатьКартинкуEnum ПолучатьКартинку
        {
            get { return (ПолучатьКартинкуEnum)получитьНастройкуInt("picture"); }
            set { изменитьНастройку("picture", (int)value); }
        }

        /// <summary>The audio input whose sound plays with this camera (-1: none).</summary>
        public int ВыводимыйЗвук
        {
            get { return получитьНастройкуInt("sound", -1); }
            set { изменитьНастройку("sound", value); }
        }

        public bool ПоддерживаемНастройкуУсиления
        {
            get { return !IsIP; }
        }

        #endregion

        #region PTZ

        public IPTZ PTZ
        {
            get { return ptz; }
            set { ptz = value; }
        }

        public bool IsPTZ { get { return ptz != null; } }
        public virtual bool? IsContinuesPTZ { get { return null; } }
        public virtual int PanTiltTimeInterval { get { return получитьНастройкуInt("ptz.pantilt.interval", 200); } }
        public virtual int ZoomTimeInterval { get { return получитьНастройкуInt("ptz.zoom.interval", 200); } }

        public bool ИспользоватьУправляемуюPTZКамеру
        {
            get { return получитьНастройкуBool("ptz.slave"); }
            set { изменитьНастройку("ptz.slave", value); }
        }

        public bool ПоддерживаемПредпозиции
        {
            get { int max, min; get_preset_range(out max, out min); return max > min; }
        }

        public bool ПоддерживаемУстановкуДомашнейПредпозиции
        {
            get { return ptz != null && ptz.ПоддерживаемУстановкуДомашнейПредпозиции; }
        }

        private void отправитьPTZ(string комманда)
        {
            if (!string.IsNullOrEmpty(комманда))
                изменитьНастройку("ptz.command", комманда);
        }

        public void command_pantilt(int direction, int speed, bool использоватьПрограмный)
        {
            if (использоватьПрограмный)
            {
                if (Программный_PTZ != null)
                    Программный_PTZ(this, new КоммандаПрограммногоPTZ(КоммандаПрограммногоPTZType.pantilt, direction, speed));
                return;
            }
            if (ptz != null) отправитьPTZ(ptz.command_pantilt(direction, speed));
        }

        public void command_zoom(int direction, int speed, bool использоватьПрограмный)
        {
            if (использоватьПрограмный)
            {
                if (Программный_PTZ != null)
                    Программный_PTZ(this, new КоммандаПрограммногоPTZ(КоммандаПрограммногоPTZType.zoom, direction, speed));
                return;
            }
            if (ptz != null) отправитьPTZ(ptz.command_zoom(direction, speed));
        }

        public void command_focus(int direction, int speed) { if (ptz != null) отправитьPTZ(ptz.command_focus(direction, speed)); }
        public void command_autopan(bool on) { if (ptz != null) отправитьPTZ(ptz.command_autopan(on)); }
        public void command_home() { if (ptz != null) отправитьPTZ(ptz.command_home()); }
        public void command_preset(int preset_no, bool store) { if (ptz != null) отправитьPTZ(ptz.command_preset(preset_no, store)); }
        public void command_menu(PTZProtocolMenuCommands menu_cmd) { if (ptz != null) отправитьPTZ(ptz.command_menu(menu_cmd)); }
        public void command_setHomePosition() { if (ptz != null) отправитьPTZ(ptz.command_setHomePosition()); }
        public void command_setHomePositionEnabled(bool homePosEnаbled) { if (ptz != null) отправитьPTZ(ptz.command_setHomePositionEnabled(homePosEnаbled)); }
        public void command_setHomePositionWaitMinutes(int waitMinutes) { if (ptz != null) отправитьPTZ(ptz.command_setHomePositionWaitMinutes(waitMinutes)); }

        public void get_preset_range(out int max, out int min)
        {
            max = min = 0;
            if (ptz != null)
                ptz.get_preset_range(out max, out min);
        }

        #endregion

        #region дерево, права

        public VideoContextMenuCommander ContextMenuCommander { get; set; }

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            set { _управлениеОтображением = value; }
        }

        utils.Decorators IОбъектВДереве.Декораторы { get { return decorators; } }
        public int Отображение { get { return 1; } }
        public void добавитьСебяВДерево() { ОбъектВДеревеHelper.добавитьСебяВДерево(сервер, this); }
        public void убратьСебяИзДерева() { ОбъектВДеревеHelper.убратьСебяИзДерева(this); }
        public IОбъектВДереве ОбъектВПлеере { get; protected set; }
        IОбъектВДереве IОбъектВДереве.ОбъектВРеале { get { return this; } }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>();
            if (МожемНастраивать)
                результат.Add(new КоммандаКонтекстногоМеню(Состояние == ВклВыклType.Вкл ? "Отключить" : "Включить",
                    (s, e) => Состояние = Состояние == ВклВыклType.Вкл ? ВклВыклType.Выкл : ВклВыклType.Вкл, 1));
            return результат;
        }

        public void Refresh()
        {
            if (_управлениеОтображением != null)
                _управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, String.Empty);
        }

        public new Сервер Сервер { get { return сервер; } }
        public override vi.ТипИсточникаEnum Категория { get { return vi.ТипИсточникаEnum.Видео; } }
        public int Уровень_доступа { get { return сервер.Уровень_доступа; } }

        [Description("Права доступа")]
        [Category("Безопасность")]
        [utils.Convertors.DisplayName("Права")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public Доступ Права { get { return права; } set { права = value; } }
        IДоступ IОбъектСУровнемДоступа.Права { get { return права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return сервер.ПолитикиБезопасности.политикаНа(this); } }
        public bool МожемПодключиться { get { return ОбъектСУровнемДоступаHelper.МожемПодключиться(this); } }
        public bool МожемНастраивать { get { return ОбъектСУровнемДоступаHelper.МожемНастраивать(this); } }
        public bool МожемВоспроизводить { get { return сервер.МожемВоспроизводить && ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); } }
        public bool МожемУправлять { get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); } }

        #endregion

        #region настройки

        public override bool опознатьНастройку(string настройка, string value)
        {
            if (!настройка.StartsWith(строкаНастройки))
                return false;
            string параметр = настройка.Remove(0, строкаНастройки.Length);
            if (параметр == "caption.text" || параметр == Title1251)
            {
                if (СменаИмени != null) СменаИмени(this);
            }
            else if (параметр == "enabled")
            {
                var обработчик = value == "0" ? Выкл : Вкл;
                if (обработчик != null) обработчик(this);
            }
            else if (параметр == "nosignal" && value != "0")
            {
                if (ПотеряСигнала != null) ПотеряСигнала(this);
                if (НарисоватьРамкуПоПотереСигнала != null) НарисоватьРамкуПоПотереСигнала(this);
            }
            else if (параметр == "title.position")
            {
                if (ИзмененоПоложениеТитров != null) ИзмененоПоложениеТитров(this);
            }
            else if (параметр == "transform")
            {
                if (ImageTransformationChanged != null) ImageTransformationChanged(this);
            }
            else if (параметр == "sound")
            {
                if (ВыводимыйЗвукИзменён != null) ВыводимыйЗвукИзменён(this);
            }
            else if (параметр == "ptz.slave")
            {
                if (ИзмененаИспользоватьУправляемуюPTZКамеру != null) ИзмененаИспользоватьУправляемуюPTZКамеру(this);
            }
            else if (параметр == "detector" || параметр == "preddetector")
            {
                if (ОбновитьДетекторыВЯчейке != null) ОбновитьДетекторыВЯчейке(this);
            }
            права.опознатьНастройку(параметр, value);
            OnParameterChanged(настройка, value);
            Refresh();
            return true;
        }

        /// <summary>The server's detector event for this camera (packetParser's event type).</summary>
        public void OnДетектор(packetParser.EEventType eventType)
        {
            if (Детектор != null)
                Детектор(this, eventType);
        }

        #endregion

        public virtual void Dispose()
        {
        }
    }
}
