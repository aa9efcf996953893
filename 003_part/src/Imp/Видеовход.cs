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
using Clients;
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
            сервер.ИзмененыВременныеЗоны += сервер_ИзмененыВременныеЗоны;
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
            изменитьНастройку("stream", speed.TimeGap);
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
        public override vi.ТипИсточникаEnum Категория { get { return vi.ТипИсточникаEnum.video; } }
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
                времяПотериСигнала = DateTime.Now;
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
            else if (параметр == "ptz.control.points" && точкиСоответствия != null)
            {
                точкиСоответствия.опознатьНастройку(параметр, value);
            }
            if (режимыРаботы != null)
                foreach (var режим in режимыРаботы)
                    if (режим.опознатьНастройку(параметр, value))
                        break;
            права.опознатьНастройку(параметр, value);
            OnParameterChanged(настройка, value);
            Refresh();
            return true;
        }

        public override ОбъектНастройки найтиОбъектНастройки(string настройка, string значение)
        {
            if (!настройка.StartsWith(строкаНастройки))
                return null;
            string параметр = настройка.Remove(0, строкаНастройки.Length);
            foreach (var режим in РежимыРаботы)
            {
                ОбъектНастройки объект = режим.найтиОбъектНастройки(параметр, значение);
                if (объект != null)
                    return объект;
            }
            return null;
        }

        /// <summary>The detectors' settings or editing mode changed: the cell shows them again.</summary>
        public void OnОбновитьДетекторыВЯчейке()
        {
            if (ОбновитьДетекторыВЯчейке != null)
                ОбновитьДетекторыВЯчейке(this);
        }

        /// <summary>The server's detector event for this camera (packetParser's event type).</summary>
        public void OnДетектор(packetParser.EEventType eventType)
        {
            if (Детектор != null)
                Детектор(this, eventType);
        }

        #endregion

        #region плата, режимы работы

        /// <summary>
        /// Values of the input's "type" setting (the capture board behind it). The numbers are
        /// this client's reading of the setting; no first-commit file names them.
        /// </summary>
        public const int ПлатаJPEG = 0, ПлатаPRO25 = 1, ПлатаHL = 2, ПлатаD7MJPEG = 3, ПлатаD7H264 = 4,
            ПлатаDahua25 = 5, ПлатаDahuaNew = 6, ПлатаEvveDex = 7, ПлатаФантом = 8;

        public virtual bool IsH264 { get { return ТипПлаты == ПлатаD7H264 || IsEvveDex || IsDahuaNew; } }
        public virtual bool IsDahuaNew { get { return ТипПлаты == ПлатаDahuaNew; } }
        public virtual bool IsEvveDex { get { return ТипПлаты == ПлатаEvveDex; } }
        public bool IsD7PROasMJPEG { get { return IsD7MJPEG; } }
        /// <summary>A phantom input: the server lets the user choose its source (board input or IP camera).</summary>
        public bool IsPhantom { get { return ТипПлаты == ПлатаФантом; } }
        public virtual bool IsXmRegChannel { get { return false; } }
        public virtual bool IsDahuaChannel { get { return false; } }

        [Description("Источник сигнала")]
        [Category("Общие")]
        [utils.Convertors.DisplayName("Источник")]
        [TypeConverter(typeof(CamSourceTypeConverter))]
        public CamSourceType CamSourceType
        {
            get { return (CamSourceType)получитьНастройкуInt("source", IsIP ? (int)CamSourceType.IP_камера : (int)CamSourceType.Аналоговый); }
            set { изменитьНастройку("source", (int)value); }
        }

        private РежимРаботыВоВременнойЗоне[] режимыРаботы;

        /// <summary>One work mode for each enabled time zone of the server, in the server's order.</summary>
        [Browsable(false)]
        public РежимРаботыВоВременнойЗоне[] РежимыРаботы
        {
            get { return режимыРаботы ?? (режимыРаботы = построитьРежимыРаботы()); }
        }

        private РежимРаботыВоВременнойЗоне[] построитьРежимыРаботы()
        {
            var режимы = new List<РежимРаботыВоВременнойЗоне>();
            foreach (IВременнаяЗона зона in сервер.Временные_зоны)
                if (зона.Включена)
                    режимы.Add(создатьРежимРаботы(зона));
            return режимы.ToArray();
        }

        /// <summary>The work mode of the input's board in a time zone.</summary>
        protected virtual РежимРаботыВоВременнойЗоне создатьРежимРаботы(IВременнаяЗона зона)
        {
            var камера = this as КамераСоЗвуком;
            if (камера != null)
            {
                switch (ТипПлаты)
                {
                    case ПлатаPRO25: return new РежимРаботыВоВременнойЗонеPRO25(камера, зона);
                    case ПлатаHL: return new РежимРаботыВоВременнойЗонеHL(камера, зона);
                    case ПлатаD7MJPEG: return new РежимРаботыВоВременнойЗонеD7MJPEG(камера, зона);
                    case ПлатаDahua25: return new РежимРаботыВоВременнойЗонеDahua25(камера, зона);
                    case ПлатаDahuaNew: return new РежимРаботыВоВременнойЗонеDahuaNew(камера, зона);
                }
            }
            if (ТипПлаты == ПлатаJPEG)
                return new РежимРаботыВоВременнойЗонеСЗоннымиДетекторами(this, зона);
            return new РежимРаботыВоВременнойЗоне(this, зона);
        }

        /// <summary>The time zones changed: the work modes are built again on the next read.</summary>
        private void сервер_ИзмененыВременныеЗоны(Сервер s)
        {
            режимыРаботы = null;
            Refresh();
        }

        public bool РежимРедактированияБегунками { get; set; }

        [Description("Яркость")]
        [Category("Изображение")]
        [utils.Convertors.DisplayName("Яркость")]
        public int Яркость
        {
            get { return получитьНастройкуInt("brightness", 50); }
            set { изменитьНастройку("brightness", value); }
        }

        [Description("Контраст")]
        [Category("Изображение")]
        [utils.Convertors.DisplayName("Контраст")]
        public int Контраст
        {
            get { return получитьНастройкуInt("contrast", 50); }
            set { изменитьНастройку("contrast", value); }
        }

        [Description("Цветность")]
        [Category("Изображение")]
        [utils.Convertors.DisplayName("Цветность")]
        public int Цветность
        {
            get { return получитьНастройкуInt("color", 50); }
            set { изменитьНастройку("color", value); }
        }

        [Description("Гребёнчатый фильтр (0..10)")]
        [Category("Изображение")]
        [utils.Convertors.DisplayName("Гребёнчатый фильтр")]
        public int ГребёнчатыйФильтр
        {
            get { return получитьНастройкуInt("combfilter"); }
            set { изменитьНастройку("combfilter", value); }
        }

        /// <summary>Boards that compress in hardware give the picture as it is: the acquisition mode is not adjustable.</summary>
        public bool ПолучатьКартинкуНеРегулируется
        {
            get { return IsPRO25 || IsHLorD7 || IsH264; }
        }

        /// <summary>Asks the server for one frame (cameras that send frames on request only).</summary>
        public void ЗапроситьОтдельныйКадр()
        {
            TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
            if (client != null)
                client.Subscribe();
        }

        #endregion

        #region сигнал, тревоги

        private DateTime времяПотериСигнала = DateTime.MinValue;
        private ТипСобытияEnum уровеньТревоги = ТипСобытияEnum.НетСобытия;
        private string звукТревоги;
        private bool подписаныДляOrion;

        public bool СигналПотерян
        {
            get { return получитьНастройкуInt("nosignal") != 0; }
        }

        /// <summary>When the server last told of the signal's loss.</summary>
        public DateTime ВремяПолученияИнфцииОПотереСигнала
        {
            get { return времяПотериСигнала; }
        }

        /// <summary>The level the camera's alarms are raised at (НетСобытия: off).</summary>
        public ТипСобытияEnum УровеньТревоги
        {
            get { return уровеньТревоги; }
            set { уровеньТревоги = value; Refresh(); }
        }

        public string ЗвукТревоги { get { return звукТревоги; } }

        /// <summary>The Orion link takes the camera's alarms: they are raised at the given level with the given sound.</summary>
        public void ПодпискаНаТревогиДляOrion(ТипСобытияEnum уровень, string звук)
        {
            подписаныДляOrion = true;
            звукТревоги = звук;
            УровеньТревоги = уровень;
        }

        public void ОтпискаНаТревогиДляOrion()
        {
            подписаныДляOrion = false;
            звукТревоги = null;
            УровеньТревоги = ТипСобытияEnum.НетСобытия;
        }

        public bool ПодписанаДляOrion { get { return подписаныДляOrion; } }

        public IНазванияЗонДетектора НазванияЗонДетектора
        {
            get { return названияЗонДетектора ?? (названияЗонДетектора = new НазванияЗонДетектора(this)); }
        }
        private НазванияЗонДетектора названияЗонДетектора;

        #endregion

        #region управляемая PTZ-камера

        private ТочкиСоответствия точкиСоответствия;
        private ПараметрыПоворотнойКамеры параметрыПоворотнойКамеры;
        private Логика.ДиспетчерПодчинённойКамеры диспетчерПодчинённойКамеры;

        public PTZ.ProtocolType PTZ_Протокол
        {
            get { return (PTZ.ProtocolType)получитьНастройкуInt("ptz.protocol"); }
            set { изменитьНастройку("ptz.protocol", (int)value); }
        }

        /// <summary>The PTZ camera this camera steers (a marker; Empty: none).</summary>
        public МаркерИсточника УправляемаяPTZКамера
        {
            get
            {
                МаркерИсточника маркер;
                return МаркерИсточника.TryParse(получитьНастройку("ptz.slave.camera", ""), out маркер) ? маркер : МаркерИсточника.Empty;
            }
            set { изменитьНастройку("ptz.slave.camera", value == null ? "" : value.ToString()); }
        }

        public ТочкиСоответствия ТочкиСоответствияСPTZКамерой
        {
            get
            {
                if (точкиСоответствия == null)
                {
                    точкиСоответствия = new ТочкиСоответствия(this);
                    точкиСоответствия.прочитатьТочки();
                }
                return точкиСоответствия;
            }
        }

        [Description("Калибровка поворотной камеры")]
        [Category("PTZ")]
        [utils.Convertors.DisplayName("Параметры поворотной камеры")]
        [Editor(typeof(utils.Editors.ПараметрыПоворотнойКамерыEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ПараметрыПоворотнойКамеры ПараметрыПоворотнойКамеры
        {
            get { return параметрыПоворотнойКамеры ?? (параметрыПоворотнойКамеры = new ПараметрыПоворотнойКамеры(this)); }
        }

        /// <summary>The steered camera may be used: it is another camera, the user may steer it and it is on.</summary>
        public bool проверитьДоступностьУправляемойPTZКамеры(Видеовход управляемаяКамера)
        {
            if (управляемаяКамера == null || управляемаяКамера == this)
                return false;
            if (!управляемаяКамера.МожемУправлять)
            {
                сервер.LogSystem.log_добавитьСобытие(new Событие("Внимание! Нет прав на управление камерой \"" + управляемаяКамера + "\".",
                    ТипСобытияEnum.ПредупреждениеВСистеме, управляемаяКамера.Маркер, null));
                return false;
            }
            return управляемаяКамера.Состояние == ВклВыклType.Вкл;
        }

        /// <summary>
        /// The calculator of the steered camera's position from this camera's picture: made again when
        /// the steered camera's calibration changed; null while the points or the calibration are missing.
        /// </summary>
        public Логика.ДиспетчерПодчинённойКамеры получитьДиспетчерПодчинённойКамеры(Видеовход управляемаяКамера)
        {
            var калибровка = управляемаяКамера.ПараметрыПоворотнойКамеры.Калибровка;
            if (диспетчерПодчинённойКамеры != null && диспетчерПодчинённойКамеры.КалибровкаСовпадает(калибровка))
                return диспетчерПодчинённойКамеры;
            if (диспетчерПодчинённойКамеры != null)
            {
                диспетчерПодчинённойКамеры.Dispose();
                диспетчерПодчинённойКамеры = null;
            }
            try
            {
                диспетчерПодчинённойКамеры = new Логика.ДиспетчерПодчинённойКамеры(калибровка, ТочкиСоответствияСPTZКамерой, управляемаяКамера.PTZ_Протокол);
            }
            catch (Exception ex)
            {
                сервер.LogSystem.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.ПредупреждениеВСистеме, Маркер, null));
            }
            return диспетчерПодчинённойКамеры;
        }

        #endregion

        /// <summary>The cell that shows this camera (null if none does).</summary>
        public IVideoCell найтиСоответствующуюЯчейку(Cells.VideoPanelsManager videoPanelsManager)
        {
            return Helpers.найтиСоответствующуюЯчейку(this, videoPanelsManager);
        }

        [БезопасностьМетода(ВидыПрав.Подключение | ВидыПрав.Проект)]
        public void комманда_Выводить(object sender, EventArgs e)
        {
            if (ContextMenuCommander != null)
                ContextMenuCommander.Выводить(this);
        }

        public virtual void Dispose()
        {
        }
    }
}
