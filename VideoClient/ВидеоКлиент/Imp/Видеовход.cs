// A camera input of the server over ПередатчикКомманды ("video.input.[N].*", keys as the server's
// dictionary (vi.ServerDictionary.Video.Input) names them where it does: caption.text, enabled,
// source, brightness, contrast, saturation, deinterlace, nosignal, protocol (PTZ),
// ptz.address, ptz.control.points/camhost/camno/calibration1/maxzoom/interpolation_*), and the detector
// signals as TControlClient writes them (detector, preddetector: the zones). This client's own names
// (no caller, dictionary entry or stand-in names them): type (the board; the dictionary has only the
// device flags video.device.[N].isHSI/isCX and server.d7/isDH), showspeed, stream, title.position,
// transform, picture, sound, ptz.slave, ptz.*.interval. PTZ commands go to the server as its
// COMMAND_PTZ/COMMAND_IPPTZ ("N text").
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
    [System.ComponentModel.TypeConverter(typeof(utils.Convertors.ВидеовходConverter))]
    public partial class Видеовход : ПередатчикКомманды, IВидеовход, IОбъектСИменем, IDisposable
    {
        /// <summary>
        /// Every setting key of a camera input starts with this prefix. строкаНастройки adds the
        /// ordinal in brackets and a trailing dot, so input 3 reads its state from
        /// "video.input.[3].enabled".
        /// </summary>
        public const string базоваяCтрокаНастройки = "video.input";

        /// <summary>
        /// The server stays with the input for its whole life. It finds the input's stream client
        /// by ordinal, sends commands, and supplies the time zones, the log and the security
        /// policies.
        /// </summary>
        protected readonly Сервер сервер;
        protected Доступ права;
        private readonly utils.Decorators decorators;
        /// <summary>
        /// The view that shows the camera sets this. While it is null, Refresh does nothing and
        /// добавитьСебяВДерево skips the alarm wiring.
        /// </summary>
        private УправлениеОтображением _управлениеОтображением;
        /// <summary>
        /// These are counters, not flags. Each request to force the top or bottom viewing speed
        /// adds one, and each release takes one away down to zero, so requests from several callers
        /// stack. While both are above zero, the maximum wins.
        /// </summary>
        private int максимальнаяСкорость, минимальнаяСкорость;
        /// <summary>
        /// On-demand frame mode. Changing it while subscribed replaces the stream subscription (see
        /// ПолучатьКадрыПоЗапросу).
        /// </summary>
        private bool получатьКадрыПоЗапросу;
        private bool рефрешитьПоСтатистике;
        /// <summary>
        /// Milliseconds gathered by таймерСтатистики_Tick since the last statistics refresh.
        /// </summary>
        private int мсСтатистики;
        /// <summary>
        /// The cached PTZ protocol object. опознатьНастройку clears it when "protocol",
        /// "ptz.address" or "ptz.ipptz" change, so the next read of PTZ builds it again.
        /// </summary>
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
            // The access object is built against the server's version before anything else reads
            // the rights.
            права = new ДоступСУправлением(this, сервер.Версия);
            decorators = DecoratorsFactory.createDecorators(this);
            // The player-side counterpart wraps this same input and is exposed through
            // ОбъектВПлеере.
            ОбъектВПлеере = new ВидеоВПлеере(this);
            // When the server's time zones change, the cached work modes are dropped and the view
            // is refreshed (see сервер_ИзмененыВременныеЗоны).
            сервер.ИзмененыВременныеЗоны += сервер_ИзмененыВременныеЗоны;
        }

        protected override string строкаНастройки
        {
            // For ordinal 0 this gives "video.input.[0].". The trailing dot lets a parameter name
            // be appended directly, and lets опознатьНастройку strip the prefix with one Remove.
            get { return базоваяCтрокаНастройки + ".[" + порядковыйНомер + "]."; }
        }

        public override string ToString()
        {
            // The caption is returned, so lists and log lines show the same name as the inspector.
            return Название;
        }

        #region общие

        [Description("Название")]
        [Category("Общие")]
        [utils.Convertors.DisplayName("Название")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public string Название
        {
            // With no caption stored, the getter falls back to a one-based label: input 0 shows
            // "Камера 1". This is the same label ВидеоЗаглушка builds.
            get { return GetTitle1251("caption.text") ?? "Камера " + (порядковыйНомер + 1); }
            set { SetTitle1251(value); }
        }

        [Description("Состояние")]
        [Category("Общие")]
        [utils.Convertors.DisplayName("Состояние")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Настройка)]
        public virtual ВклВыклType Состояние
        {
            // Only an exact 1 counts as on. A missing setting defaults to 0, and any other number,
            // such as 2, reads as Выкл.
            get { return получитьНастройкуInt("enabled", 0) != 1 ? ВклВыклType.Выкл : ВклВыклType.Вкл; }
            // The setter only writes the number. The Вкл and Выкл events are raised in
            // опознатьНастройку when the "enabled" setting arrives.
            set { изменитьНастройку("enabled", (int)value); }
        }

        /// <summary>
        /// These board and kind flags are virtual. Derived inputs, such as the IP slots, override
        /// them, and IsH264, ПолучатьКартинкуНеРегулируется and the PTZ command choice follow the
        /// overrides.
        /// </summary>
        public virtual bool IsAdam { get { return false; } }
        public virtual bool IsIP { get { return false; } }
        /// <summary>The board type the server reports for the input ("type").</summary>
        public int ТипПлаты { get { return получитьНастройкуInt("type"); } }
        /// <summary>
        /// This is the only base flag read from "type"; it matches board number 1.
        /// </summary>
        public virtual bool IsPRO25 { get { return ТипПлаты == ПлатаPRO25; } }
        public virtual bool IsHLorD7 { get { return false; } }
        public virtual bool IsD7MJPEG { get { return false; } }
        public virtual bool IsD7H264 { get { return false; } }

        public bool ВключениеРазрешено
        {
            // Turning the input on or off depends on configure rights alone.
            get { return МожемНастраивать; }
        }

        /// <summary>
        /// The explicit wish, set through ПодписаныНаТревогиИзвне, kept apart from the Orion link
        /// and the Детектор subscribers.
        /// </summary>
        private bool подписаныИзвне;

        /// <summary>
        /// The camera's alarms are taken outside the cell (the ActiveX host, the Orion link, a
        /// detector subscriber); setting it asks the server for the camera's detector notices.
        /// </summary>
        public bool ПодписаныНаТревогиИзвне
        {
            // The getter is true if any of three sources wants alarms. Subscribing to Детектор
            // alone makes it true even while the stored flag is false.
            get { return подписаныИзвне || подписаныДляOrion || Детектор != null; }
            set
            {
                // The flag is stored even when no stream client exists; DetectorNotify is updated
                // only on a client that exists at the time of the call.
                подписаныИзвне = value;
                TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
                if (client != null)
                    client.DetectorNotify = value;
            }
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
                // A forced maximum reports 25 frames per second and a forced minimum reports 1,
                // whatever "showspeed" holds. Otherwise the stored value is used, defaulting to
                // 25.
                if (максимальнаяСкорость > 0) return 25;
                if (минимальнаяСкорость > 0) return 1;
                return получитьНастройкуInt("showspeed", 25);
            }
            set
            {
                изменитьНастройку("showspeed", value);
                // After storing, the speed is applied at once. While a maximum request is active,
                // the value sent is still 25, not the one just set.
                применитьСкорость();
            }
        }

        private void применитьСкорость()
        {
            // The speed goes to the server only while the input is subscribed to its stream. The
            // -1 is passed through as given.
            if (сервер.подписаныНаВидеопоток(порядковыйНомер))
                сервер.установитьСкоростьДляВидеоПотока(порядковыйНомер, Скорость_просмотра, -1);
            // The change event is raised even when nothing was sent to the server.
            if (ИзмененаСкоростьПросмотра != null)
                ИзмененаСкоростьПросмотра(this);
        }

        /// <summary>
        /// Every call applies the speed again. For example, two calls here followed by one release
        /// leave the counter at 1, so the speed stays at 25.
        /// </summary>
        public void уcтановитьМаксимальнуюСкоростьПросмотра() { максимальнаяСкорость++; применитьСкорость(); }
        /// <summary>
        /// The guard at zero keeps an unmatched release from driving the counter negative.
        /// </summary>
        public void снятьМаксимальнуюСкоростьПросмотра() { if (максимальнаяСкорость > 0) максимальнаяСкорость--; применитьСкорость(); }
        public void уcтановитьМинимальнуюСкоростьПросмотра() { минимальнаяСкорость++; применитьСкорость(); }
        public void снятьМинимальнуюСкоростьПросмотра() { if (минимальнаяСкорость > 0) минимальнаяСкорость--; применитьСкорость(); }

        public void УстановитьСкоростьВидеоПотока(VideoStreamSpeed speed)
        {
            // Only the stream's TimeGap is stored, under "stream"; the viewing speed is not
            // changed.
            изменитьНастройку("stream", speed.TimeGap);
        }

        /// <summary>Drops the viewing-speed requests and the on-demand mode before a fresh subscription.</summary>
        public void ResetSubscribeParams()
        {
            // Outstanding requests are dropped without applying a speed or touching a
            // subscription. The caller subscribes afterwards.
            максимальнаяСкорость = 0;
            минимальнаяСкорость = 0;
            получатьКадрыПоЗапросу = false;
        }

        public bool ПолучатьКадрыПоЗапросу
        {
            get { return получатьКадрыПоЗапросу; }
            set
            {
                // An unchanged value returns early, so the stream is not resubscribed for nothing.
                if (получатьКадрыПоЗапросу == value) return;
                получатьКадрыПоЗапросу = value;
                // Without a current subscription, the new mode takes effect at the next
                // подключиться.
                if (сервер.подписаныНаВидеопоток(порядковыйНомер))
                {
                    // a client of the new mode takes the old one's place (beside it, the old one would stream on)
                    сервер.отписатьсяСВидеопотока(this, false);
                    // The input subscribes again right after the unsubscribe, so the server builds
                    // a client in the new mode.
                    сервер.подписатьсяНаВидеоПоток(this);
                }
            }
        }

        /// <summary>
        /// This property is write-only. Only таймерСтатистики_Tick reads the field.
        /// </summary>
        public bool РефрешитьПоСтатистике { set { рефрешитьПоСтатистике = value; } }

        /// <summary>
        /// The reporter is made on the first tick that finds a stream client, and reused after
        /// that.
        /// </summary>
        private ServerSideBuffersOverflowReporter buffersOverflowReporter;

        /// <summary>Warns in the log of frames near the size of the server's buffers; refreshes the
        /// object's view once a second while the statistics are shown.</summary>
        public void таймерСтатистики_Tick(int ms)
        {
            TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
            if (client != null)
                (buffersOverflowReporter ?? (buffersOverflowReporter = new ServerSideBuffersOverflowReporter(сервер.LogSystem, this))).Check(client.BuffersOverflowWatcher);
            if (!рефрешитьПоСтатистике) return;
            мсСтатистики += ms;
            // Ticks of 300 ms gather 300, 600, 900, then 1200, so the fourth tick refreshes. The
            // counter then goes back to 0, and the extra 200 is not carried over.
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
                // This is set-only and passed to the current stream client. Nothing happens
                // without one.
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
                // The buffers manager belongs to the stream client, so without a client the getter
                // returns null and the setter is ignored.
                return client != null ? client.BuffersManager : null;
            }
            set
            {
                TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
                if (client != null)
                    client.BuffersManager = value;
            }
        }

        /// <summary>
        /// The attribute ties connecting to the connect right. The subscription itself is made by
        /// the server.
        /// </summary>
        [Безопасность_Подключение]
        public override void подключиться()
        {
            сервер.подписатьсяНаВидеоПоток(this);
        }

        public override void отключиться()
        {
            // This unsubscribe passes true, unlike the mode switch in ПолучатьКадрыПоЗапросу,
            // which passes false.
            сервер.отписатьсяСВидеопотока(this, true);
        }

        #endregion

        #region изображение

        private НастройкаИзображенияКамеры настройкиИзображения;

        /// <summary>The client decoder's picture settings of the camera (neutral until changed).</summary>
        public НастройкаИзображенияКамеры НастройкиИзображения
        {
            // The settings object is made on the first read. OnСменаНастроекДекомпрессора replaces
            // it with the object it receives.
            get { return настройкиИзображения ?? (настройкиИзображения = new НастройкаИзображенияКамеры(this)); }
            set { настройкиИзображения = value; }
        }

        public void OnПолучениеГистограммы(Decoders.IDecoder decoder, IStreamClient client)
        {
            if (ПолучениеГистограммы != null)
                ПолучениеГистограммы(decoder, client);
        }

        public void OnСменаНастроекДекомпрессора(НастройкаИзображенияКамеры sender)
        {
            // The sender is stored first, so handlers of both events below already read the new
            // settings through НастройкиИзображения.
            НастройкиИзображения = sender;
            // The decoder values are pushed only when a stream client exists and its codec setting
            // implements ICodecSetting.
            if (сервер.найтиВидеоКлиента(порядковыйНомер)?.CodecSetting is Codecs.ICodecSetting кодек)
            {
                // the live stream's decoder takes them from its client
                кодек.Brightness = sender.ЯркостьДекодера;
                кодек.Contrast = sender.КонтрастДекодера;
                кодек.Gamma = sender.ГаммаДекодера;
            }
            // Two events follow: one carries the settings object, the other the input.
            if (СменаНастроекДекомпрессора != null)
                СменаНастроекДекомпрессора(sender);
            if (ИзменениеНастроекИзображения != null)
                ИзменениеНастроекИзображения(this);
        }

        public ПоложениеТитровType ПоложениеТитров
        {
            // The raw number is cast with no range check, so an unknown number from the server
            // becomes an enum value with no name. The same holds for "transform" and "picture".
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
            // -1 stands for no sound input when the setting is missing.
            get { return получитьНастройкуInt("sound", -1); }
            set { изменитьНастройку("sound", value); }
        }

        public bool ПоддерживаемНастройкуУсиления
        {
            // Gain settings are offered only for inputs that are not IP.
            get { return !IsIP; }
        }

        #endregion

        #region PTZ

        /// <summary>
        /// The PTZ protocol of the camera, made from its PTZ protocol ("protocol") and address
        /// ("ptz.address") when first asked and again after either changes; null: no PTZ.
        /// </summary>
        public IPTZ PTZ
        {
            // A null from создатьPTZ is not cached, so an input without PTZ runs the protocol
            // switch again on every read.
            get { return ptz ?? (ptz = создатьPTZ()); }
            set { ptz = value; }
        }

        public int PTZ_Адрес
        {
            // The PTZ address defaults to 1 when it is not set.
            get { return получитьНастройкуInt("ptz.address", 1); }
            set { изменитьНастройку("ptz.address", value); }
        }

        protected virtual IPTZ создатьPTZ()
        {
            // The address is read once and handed to the protocol object. A later address change
            // rebuilds the object through опознатьНастройку.
            int адрес = PTZ_Адрес;
            switch (PTZ_Протокол)
            {
                case ProtocolType.PelcoD:
                // PelcoD_Intellect uses the same PelcoD implementation.
                case ProtocolType.PelcoD_Intellect: return new PelcoD(адрес);
                case ProtocolType.Panasonic_850: return new Panas850(адрес);
                case ProtocolType.DTRX: return new DTRX(адрес);
                case ProtocolType.CNB800: return new CNB800(адрес);
                case ProtocolType.LILIN: return new LILIN(адрес);
                case ProtocolType.Fastrax: return new Fastrax(адрес);
                case ProtocolType.Everfocus: return new Everfocus(адрес);
                // The ipCam protocol ignores the address.
                case ProtocolType.ipCam: return new PTZ_ipCam();
            }
            // Any other protocol, including _UNDEFINE, gives null. IsPTZ is then false, and every
            // command_ method does nothing.
            return null;
        }

        /// <summary>
        /// Reading IsPTZ may build the PTZ object as a side effect.
        /// </summary>
        public bool IsPTZ { get { return PTZ != null; } }
        /// <summary>
        /// Null means the base input does not know; derived inputs may answer.
        /// </summary>
        public virtual bool? IsContinuesPTZ { get { return null; } }
        /// <summary>
        /// Both intervals default to 200 and can be overridden by derived inputs.
        /// </summary>
        public virtual int PanTiltTimeInterval { get { return получитьНастройкуInt("ptz.pantilt.interval", 200); } }
        public virtual int ZoomTimeInterval { get { return получитьНастройкуInt("ptz.zoom.interval", 200); } }

        [Category("Поворотное устройство")]
        [utils.Convertors.DisplayName("Использовать управляемую камеру")]
        public bool ИспользоватьУправляемуюPTZКамеру
        {
            get { return получитьНастройкуBool("ptz.slave"); }
            set { изменитьНастройку("ptz.slave", value); }
        }

        public bool ПоддерживаемПредпозиции
        {
            // A protocol that reports presets 1 to 64 gives true. With no PTZ, both values are 0
            // and the result is false.
            get { int max, min; get_preset_range(out max, out min); return max > min; }
        }

        public bool ПоддерживаемУстановкуДомашнейПредпозиции
        {
            // The null check comes first, so an input without PTZ answers false without touching
            // the protocol.
            get { return PTZ != null && PTZ.ПоддерживаемУстановкуДомашнейПредпозиции; }
        }

        /// <summary>
        /// A PTZ command to the camera: an ONVIF camera's own manager carries it; otherwise it goes
        /// to the server as its PTZ command (COMMAND_PTZ, an IP camera's COMMAND_IPPTZ): the input's
        /// number and the protocol's command text.
        /// </summary>
        public virtual void послатьКоммандуPTZ(Domination.PTZ.PTZCommand комманда)
        {
            // Null or empty commands are dropped before anything is sent.
            if (комманда == null || комманда.IsEmpty)
                return;
            // The text is the ordinal, a space and the command's text: input 2 sends "2 " followed
            // by the protocol string. IsIP is virtual, so derived inputs pick COMMAND_IPPTZ, and
            // this method is virtual too.
            сервер.послатьКомманду(IsIP ? packetParser.commandConsts.COMMAND_IPPTZ : packetParser.commandConsts.COMMAND_PTZ,
                порядковыйНомер + " " + комманда);
        }

        private void отправитьPTZ(Domination.PTZ.PTZCommands вид, string комманда, int direction = 0, int speed = 0)
        {
            // Commands without motion keep direction and speed at 0.
            послатьКоммандуPTZ(new Domination.PTZ.PTZCommand(вид, комманда, direction, speed));
        }

        public void command_pantilt(int direction, int speed, bool sign = false)
        {
            // the third argument: the software PTZ of the cell (IВидеовход names it использоватьПрограмный)
            bool использоватьПрограмный = sign;
            // In software mode, the event is raised and nothing goes to the server, even if no
            // handler is attached.
            if (использоватьПрограмный)
            {
                if (Программный_PTZ != null)
                    Программный_PTZ(this, new КоммандаПрограммногоPTZ(КоммандаПрограммногоPTZType.pantilt, direction, speed));
                return;
            }
            // Without a protocol object, the hardware path sends nothing.
            if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.Pantilt, PTZ.command_pantilt(direction, speed), direction, speed);
        }

        public void command_zoom(int direction, int speed, bool использоватьПрограмный = false)
        {
            if (использоватьПрограмный)
            {
                if (Программный_PTZ != null)
                    Программный_PTZ(this, new КоммандаПрограммногоPTZ(КоммандаПрограммногоPTZType.zoom, direction, speed));
                return;
            }
            // This mirrors command_pantilt. The protocol builds the text, and direction and speed
            // travel with the command.
            if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.Zoom, PTZ.command_zoom(direction, speed), direction, speed);
        }

        /// <summary>
        /// Each method below needs a protocol object. Only focus also passes direction and speed;
        /// the rest send the protocol's text with zeros.
        /// </summary>
        public void command_focus(int direction, int speed) { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.Focus, PTZ.command_focus(direction, speed), direction, speed); }
        public void command_autopan(bool on) { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.AutoPan, PTZ.command_autopan(on)); }
        public void command_home() { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.Home, PTZ.command_home()); }
        public void command_preset(int preset_no, bool store = false) { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.Preset, PTZ.command_preset(preset_no, store)); }
        public void command_menu(PTZProtocolMenuCommands menu_cmd) { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.Menu, PTZ.command_menu(menu_cmd)); }
        public void command_setHomePosition() { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.SetHome, PTZ.command_setHomePosition()); }
        public void command_setHomePositionEnabled(bool homePosEnаbled) { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.SetHomeEnabled, PTZ.command_setHomePositionEnabled(homePosEnаbled)); }
        public void command_setHomePositionWaitMinutes(int waitMinutes) { if (PTZ != null) отправитьPTZ(Domination.PTZ.PTZCommands.SetHomeWait, PTZ.command_setHomePositionWaitMinutes(waitMinutes)); }

        public void get_preset_range(out int max, out int min)
        {
            // Both outputs are zeroed first, so they are defined when there is no PTZ.
            max = min = 0;
            if (PTZ != null)
                PTZ.get_preset_range(out max, out min);
        }

        #endregion

        #region дерево, права

        /// <summary>
        /// The UI sets this. While it is null, rename and add-to-view do nothing.
        /// </summary>
        public VideoContextMenuCommander ContextMenuCommander { get; set; }

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            set { _управлениеОтображением = value; }
        }

        utils.Decorators IОбъектВДереве.Декораторы { get { return decorators; } }
        /// <summary>
        /// Every camera reports display kind 1.
        /// </summary>
        public int Отображение { get { return 1; } }
        public virtual void добавитьСебяВДерево()
        {
            // The helper adds the node first. Alarm wiring follows only while the camera is bound
            // to a cell.
            ОбъектВДеревеHelper.добавитьСебяВДерево(сервер, this);
            // the camera's alarms reach the client's journal and sound (as a pin's do)
            if (_управлениеОтображением != null)
                _управлениеОтображением.управление.настроитьСигналTревоги(this);
        }
        public void убратьСебяИзДерева() { ОбъектВДеревеHelper.убратьСебяИзДерева(this); }
        /// <summary>
        /// The constructor sets this to a ВидеоВПлеере wrapping this input.
        /// </summary>
        public IОбъектВДереве ОбъектВПлеере { get; protected set; }
        IОбъектВДереве IОбъектВДереве.ОбъектВРеале { get { return this; } }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            // As the sound input's menu: on/off and rename need configure rights; adding to the
            // view needs the server to allow changes, the connect right and the camera on.
            var результат = new List<КоммандаКонтекстногоМеню>();
            // Configure rights gate the separator, the on/off toggle and rename. The numbers are
            // passed as given.
            if (МожемНастраивать)
            {
                результат.Add(new КоммандаКонтекстногоМеню("-", null, 100));
                // The label reflects the state when the menu is built, but the handler reads
                // Состояние on click, so it flips whatever the state is then.
                результат.Add(new КоммандаКонтекстногоМеню(Состояние == ВклВыклType.Вкл ? "Отключить" : "Включить",
                    (s, e) => Состояние = Состояние == ВклВыклType.Вкл ? ВклВыклType.Выкл : ВклВыклType.Вкл, 101));
                результат.Add(new КоммандаКонтекстногоМеню("Переименовать", (s, e) =>
                {
                    if (ContextMenuCommander != null)
                        ContextMenuCommander.Переименовать(this);
                }, 4));
            }
            // Adding to the view needs all three: the server allows changes, the user may connect,
            // and the camera is on.
            if (сервер.ИзмененияРазрешены && МожемПодключиться && Состояние == ВклВыклType.Вкл)
                результат.Add(new КоммандаКонтекстногоМеню("Добавить камеру в вид", комманда_Выводить, 3));
            return результат;
        }

        public void Refresh()
        {
            // An empty property name is passed; nothing happens while no cell is bound.
            if (_управлениеОтображением != null)
                _управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, String.Empty);
        }

        /// <summary>
        /// The new modifier hides the base member and returns the concrete server type.
        /// </summary>
        public new Сервер Сервер { get { return сервер; } }
        public override vi.ТипИсточникаEnum Категория { get { return vi.ТипИсточникаEnum.video; } }
        public int Уровень_доступа { get { return сервер.Уровень_доступа; } }

        [Description("Права доступа")]
        [Category("Безопасность")]
        [utils.Convertors.DisplayName("Права")]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public Доступ Права { get { return права; } set { права = value; } }
        IДоступ IОбъектСУровнемДоступа.Права { get { return права; } }
        /// <summary>
        /// The policy is looked up again on every read.
        /// </summary>
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return сервер.ПолитикиБезопасности.политикаНа(this); } }
        public bool МожемПодключиться { get { return ОбъектСУровнемДоступаHelper.МожемПодключиться(this); } }
        public bool МожемНастраивать { get { return ОбъектСУровнемДоступаHelper.МожемНастраивать(this); } }
        /// <summary>
        /// Playback needs both the server-level and the object-level right.
        /// </summary>
        public bool МожемВоспроизводить { get { return сервер.МожемВоспроизводить && ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); } }
        public bool МожемУправлять { get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); } }

        #endregion

        #region настройки

        public override bool опознатьНастройку(string настройка, string value)
        {
            // Keys of other objects return false so the caller can try the next one. The brackets
            // keep input 3's prefix "video.input.[3]." from matching "video.input.[30].enabled".
            if (!настройка.StartsWith(строкаНастройки))
                return false;
            // "video.input.[3].ptz.address" becomes "ptz.address".
            string параметр = настройка.Remove(0, строкаНастройки.Length);
            if (параметр == "caption.text" || параметр == Title1251)
            {
                if (СменаИмени != null) СменаИмени(this);
            }
            else if (параметр == "enabled")
            {
                // Here only the text "0" selects Выкл; any other value raises Вкл.
                var обработчик = value == "0" ? Выкл : Вкл;
                if (обработчик != null) обработчик(this);
            }
            else if (параметр == "nosignal" && value != "0")
            {
                // The time and a lost flag are recorded, so a later zero from "detector" can
                // report the restore. A "0" for "nosignal" matches no branch but still reaches the
                // common steps below.
                времяПотериСигнала = DateTime.Now;
                сигналБылПотерян = true;
                if (ПотеряСигнала != null) ПотеряСигнала(this);
                if (НарисоватьРамкуПоПотереСигнала != null) НарисоватьРамкуПоПотереСигнала(this);
                // The loss also goes to the journal as etSignalLost, with zone mask 0.
                оповестить(packetParser.EEventType.etSignalLost, 0);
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
                // the server's detector signal (TControlClient: "signal detector=N=zones" comes as
                // this setting): a non-zero zone mask is the camera's alarm or motion in those zones;
                // the detector's 0 after a loss is the signal's return (as the journal reads "signal detector=N=0")
                uint зоны;
                // A positive numeric mask raises the event. "detector" maps to etAlarm and
                // "preddetector" to etMotion; for example, "5" passes mask 5 (bits 0 and 2). Text
                // that does not parse, and zero, go to the restore check.
                if (uint.TryParse(value, out зоны) && зоны != 0)
                    OnДетектор(параметр == "detector" ? packetParser.EEventType.etAlarm : packetParser.EEventType.etMotion, зоны);
                else if (параметр == "detector" && value == "0" && сигналБылПотерян)
                {
                    // The flag is cleared so one loss reports one restore.
                    сигналБылПотерян = false;
                    оповестить(packetParser.EEventType.etSignalRestore, 0);
                }
                // The cell refresh is raised for every detector setting, zeros included.
                if (ОбновитьДетекторыВЯчейке != null) ОбновитьДетекторыВЯчейке(this);
            }
            else if (параметр == "protocol" || параметр == "ptz.address" || параметр == "ptz.ipptz")
            {
                // Only the cache is dropped here. The next read of PTZ builds the protocol object
                // again.
                ptz = null;
            }
            else if (параметр == "ptz.control.points" && точкиСоответствия != null)
            {
                // The points are forwarded only if they were already loaded. Otherwise the first
                // read of ТочкиСоответствияСPTZКамерой loads them from the settings.
                точкиСоответствия.опознатьНастройку(параметр, value);
            }
            // The field is used, not the property, so the modes are not built just to process a
            // setting. The first mode that recognizes the parameter stops the loop.
            if (режимыРаботы != null)
                foreach (var режим in режимыРаботы)
                    if (режим.опознатьНастройку(параметр, value))
                        break;
            // The rights object sees every parameter of this input.
            права.опознатьНастройку(параметр, value);
            OnParameterChanged(настройка, value);
            Refresh();
            // True is returned for any key with this input's prefix, even when no branch matched.
            // The full key goes to OnParameterChanged, and the view is refreshed.
            return true;
        }

        public override ОбъектНастройки найтиОбъектНастройки(string настройка, string значение)
        {
            if (!настройка.StartsWith(строкаНастройки))
                return null;
            string параметр = настройка.Remove(0, строкаНастройки.Length);
            // The property is used here, so the work modes are built on demand. The first mode
            // that returns an object wins.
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

        /// <summary>The server's detector event for this camera (packetParser's event type) in those zones.</summary>
        public void OnДетектор(packetParser.EEventType eventType, uint зоны = uint.MaxValue)
        {
            // Детектор handlers get only the event type. оповестить also gets the zones, and
            // uint.MaxValue is the default when a caller gives none.
            if (Детектор != null)
                Детектор(this, eventType);
            оповестить(eventType, зоны);
        }

        #endregion

        #region плата, режимы работы

        /// <summary>
        /// Values of the input's "type" setting (the capture board behind it). The numbers are
        /// this client's reading of the setting; no first-commit file names them.
        /// </summary>
        public const int ПлатаJPEG = 0, ПлатаPRO25 = 1, ПлатаHL = 2, ПлатаD7MJPEG = 3, ПлатаD7H264 = 4,
            ПлатаDahua25 = 5, ПлатаDahuaNew = 6, ПлатаEvveDex = 7, ПлатаФантом = 8;

        /// <summary>The inputs of these boards carry their sound (their work modes take a КамераСоЗвуком).</summary>
        public static bool ПлатаСоЗвуком(int типПлаты)
        {
            // These are the same five boards that get board-specific work modes in
            // создатьРежимРаботы. JPEG, D7H264, EvveDex and Фантом are not among them.
            return типПлаты == ПлатаPRO25 || типПлаты == ПлатаHL || типПлаты == ПлатаD7MJPEG || типПлаты == ПлатаDahua25 || типПлаты == ПлатаDahuaNew;
        }

        /// <summary>
        /// This combines virtual flags, so derived inputs that override IsEvveDex or IsDahuaNew
        /// change the result.
        /// </summary>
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
            // With no "source" stored, IP inputs read as IP_камера and the others as Аналоговый.
            get { return (CamSourceType)получитьНастройкуInt("source", IsIP ? (int)CamSourceType.IP_камера : (int)CamSourceType.Аналоговый); }
            set { изменитьНастройку("source", (int)value); }
        }

        private PrivacyZone privacyZone;

        /// <summary>The part of the picture the server hides (the row the converter names "PrivacyZone"; chosen in the
        /// inspector, it is drawn in the camera's cell).</summary>
        [Description("Скрываемая часть кадра")]
        [Category("Изображение")]
        [utils.Convertors.DisplayName("Зона приватности")]
        public PrivacyZone PrivacyZone
        {
            // The zone object is made on first read and kept.
            get { return privacyZone ?? (privacyZone = new PrivacyZone(this)); }
        }

        /// <summary>
        /// The field is null until the first read, and again after the server's time zones change.
        /// </summary>
        private РежимРаботыВоВременнойЗоне[] режимыРаботы;

        /// <summary>One work mode for each enabled time zone of the server, in the server's order (shown as the audio input's are).</summary>
        [Description("Настройки записи во временных зонах")]
        [Category("Режим работы")]
        [TypeConverter(typeof(utils.Convertors.РежимыРаботыConvertor))]
        [Editor(typeof(System.Drawing.Design.UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [utils.Convertors.DisplayName("Режимы записи")]
        public РежимРаботыВоВременнойЗоне[] РежимыРаботы
        {
            get { return режимыРаботы ?? (режимыРаботы = построитьРежимыРаботы()); }
        }

        private РежимРаботыВоВременнойЗоне[] построитьРежимыРаботы()
        {
            var режимы = new List<РежимРаботыВоВременнойЗоне>();
            // Disabled zones are skipped, and the server's order is kept. With no enabled zone,
            // the result is an empty array.
            foreach (IВременнаяЗона зона in сервер.Временные_зоны)
                if (зона.Включена)
                    режимы.Add(создатьРежимРаботы(зона));
            return режимы.ToArray();
        }

        /// <summary>The work mode of the input's board in a time zone.</summary>
        protected virtual РежимРаботыВоВременнойЗоне создатьРежимРаботы(IВременнаяЗона зона)
        {
            // Board-specific modes need both a КамераСоЗвуком and one of the five sound boards.
            // For example, type 3 gives the D7MJPEG mode, while type 4 falls through to the plain
            // mode.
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
            // JPEG boards get the mode with zone detectors whether or not the input is a
            // КамераСоЗвуком.
            if (ТипПлаты == ПлатаJPEG)
                return new РежимРаботыВоВременнойЗонеСЗоннымиДетекторами(this, зона);
            return new РежимРаботыВоВременнойЗоне(this, зона);
        }

        /// <summary>The time zones changed: the work modes are built again on the next read.</summary>
        private void сервер_ИзмененыВременныеЗоны(Сервер s)
        {
            // Dropping the cache is enough: the next read of РежимыРаботы rebuilds the modes from
            // the new zones.
            режимыРаботы = null;
            Refresh();
        }

        public bool РежимРедактированияБегунками { get; set; }

        [Description("Яркость")]
        [Category("Изображение")]
        [utils.Convertors.DisplayName("Яркость")]
        public int Яркость
        {
            // Brightness, contrast and saturation default to 50 when not set.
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
            get { return получитьНастройкуInt("saturation", 50); }
            set { изменитьНастройку("saturation", value); }
        }

        [Description("Гребёнчатый фильтр (0..10)")]
        [Category("Изображение")]
        [utils.Convertors.DisplayName("Гребёнчатый фильтр")]
        public int ГребёнчатыйФильтр
        {
            get { return получитьНастройкуInt("deinterlace"); }
            set { изменитьНастройку("deinterlace", value); }
        }

        /// <summary>Boards that compress in hardware give the picture as it is: the acquisition mode is not adjustable.</summary>
        public bool ПолучатьКартинкуНеРегулируется
        {
            // These boards, and anything overriding the flags to true, hide the acquisition mode
            // setting.
            get { return IsPRO25 || IsHLorD7 || IsH264; }
        }

        /// <summary>Asks the server for one frame (cameras that send frames on request only).</summary>
        public void ЗапроситьОтдельныйКадр()
        {
            TVideoClient client = сервер.найтиВидеоКлиента(порядковыйНомер);
            // The request goes over the stream client's server connection with the ordinal as
            // text. Nothing is sent without a client.
            if (client != null)
                client.Server.SendCommand(packetParser.CommandAndNotifyCode.GetImage, порядковыйНомер.ToString());
        }

        #endregion

        #region сигнал, тревоги

        /// <summary>
        /// This stays at MinValue until the first "nosignal" report.
        /// </summary>
        private DateTime времяПотериСигнала = DateTime.MinValue;
        /// <summary>
        /// Set on a loss and cleared when the detector reports 0 afterwards; it links the two
        /// branches of опознатьНастройку.
        /// </summary>
        private bool сигналБылПотерян;
        private ТипСобытияEnum уровеньТревоги = ТипСобытияEnum.НетСобытия;
        private string звукТревоги;
        private bool подписаныДляOrion;

        public bool СигналПотерян
        {
            // This is read from the stored setting, not from сигналБылПотерян, so it follows the
            // server's current value.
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
            // Every set notifies and refreshes, even when the level is unchanged.
            set { уровеньТревоги = value; OnОповещениеОТревогахИзменено(); Refresh(); }
        }

        public string ЗвукТревоги { get { return звукТревоги; } }

        /// <summary>The Orion link takes the camera's alarms: they are raised at the given level with the given sound.</summary>
        public void ПодпискаНаТревогиДляOrion(ТипСобытияEnum уровень, string звук)
        {
            // The link flag and sound are stored before the level. The notification raised by the
            // УровеньТревоги setter then already sees them.
            подписаныДляOrion = true;
            звукТревоги = звук;
            УровеньТревоги = уровень;
        }

        public void ОтпискаНаТревогиДляOrion()
        {
            подписаныДляOrion = false;
            // The sound is cleared before the level drops to НетСобытия, in the same order as the
            // subscribe.
            звукТревоги = null;
            УровеньТревоги = ТипСобытияEnum.НетСобытия;
        }

        public bool ПодписанаДляOrion { get { return подписаныДляOrion; } }

        public IНазванияЗонДетектора НазванияЗонДетектора
        {
            // The zone names object is made on first read and kept.
            get { return названияЗонДетектора ?? (названияЗонДетектора = new НазванияЗонДетектора(this)); }
        }
        private НазванияЗонДетектора названияЗонДетектора;

        #endregion

        #region управляемая PTZ-камера

        private ТочкиСоответствия точкиСоответствия;
        private ПараметрыПоворотнойКамеры параметрыПоворотнойКамеры;
        private Логика.ДиспетчерПодчинённойКамеры диспетчерПодчинённойКамеры;

        [Category("Поворотное устройство")]
        [utils.Convertors.DisplayName("Протокол")]
        public PTZ.ProtocolType PTZ_Протокол
        {
            // With no protocol stored, _UNDEFINE is read, which makes создатьPTZ return null.
            get { return (PTZ.ProtocolType)получитьНастройкуInt("protocol", (int)global::PTZ.ProtocolType._UNDEFINE); } // none set: undefined, as the inspector's PTZ rows read it
            set { изменитьНастройку("protocol", (int)value); }
        }

        /// <summary>The PTZ camera this camera steers ("ptz.control.camhost"/"ptz.control.camno"; Empty: none).</summary>
        [Category("Поворотное устройство")]
        [utils.Convertors.DisplayName("Управляемая камера")]
        [TypeConverter(typeof(utils.Convertors.МаркерConverter))]
        [Editor(typeof(utils.Editors.МаркерУправляемойPTZКамерыEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public МаркерИсточника УправляемаяPTZКамера
        {
            get
            {
                Domination.Net.Host host;
                // Both a number of 0 or more and a host that parses are needed; otherwise Empty is
                // returned.
                int номер = получитьНастройкуInt("ptz.control.camno", -1);
                if (номер < 0 || !Domination.Net.Host.TryParse(получитьНастройку("ptz.control.camhost", ""), out host))
                    return МаркерИсточника.Empty;
                return new МаркерИсточника(host, номер, ТипИсточникаEnum.video);
            }
            set
            {
                // Null or Empty erases both keys, so the getter reads Empty again.
                if (value == null || value.IsEmpty())
                {
                    стеретьНастройку("ptz.control.camhost");
                    стеретьНастройку("ptz.control.camno");
                    return;
                }
                изменитьНастройку("ptz.control.camhost", value.Host.ToString());
                изменитьНастройку("ptz.control.camno", value.Номер);
            }
        }

        [Description("Точки соответствия изображения камеры положениям управляемой поворотной камеры")]
        [Category("Поворотное устройство")]
        [utils.Convertors.DisplayName("Точки соответствия")]
        [Editor(typeof(utils.Editors.ТочкиСоответствияEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ТочкиСоответствия ТочкиСоответствияСPTZКамерой
        {
            get
            {
                if (точкиСоответствия == null)
                {
                    // The points are created once and filled from the settings at creation. After
                    // that, опознатьНастройку keeps them current.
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
            // The parameters object is made on first read and kept.
            get { return параметрыПоворотнойКамеры ?? (параметрыПоворотнойКамеры = new ПараметрыПоворотнойКамеры(this)); }
        }

        /// <summary>The steered camera may be used: it is another camera, the user may steer it and it is on.</summary>
        public bool проверитьДоступностьУправляемойPTZКамеры(Видеовход управляемаяКамера)
        {
            // Null or this same camera is refused outright.
            if (управляемаяКамера == null || управляемаяКамера == this)
                return false;
            if (!управляемаяКамера.МожемУправлять)
            {
                // The warning is logged on every failed check, naming the steered camera.
                сервер.LogSystem.log_добавитьСобытие(new Событие("Внимание! Нет прав на управление камерой \"" + управляемаяКамера + "\".",
                    ТипСобытияEnum.ПредупреждениеВСистеме, управляемаяКамера.Маркер, null));
                return false;
            }
            // With rights in place, availability follows only the steered camera's on/off state.
            return управляемаяКамера.Состояние == ВклВыклType.Вкл;
        }

        /// <summary>
        /// The calculator of the steered camera's position from this camera's picture: made again when
        /// the steered camera's calibration changed; null while the points or the calibration are missing.
        /// </summary>
        public Логика.ДиспетчерПодчинённойКамеры получитьДиспетчерПодчинённойКамеры(Видеовход управляемаяКамера)
        {
            // Reading the calibration may create the steered camera's parameters object.
            var калибровка = управляемаяКамера.ПараметрыПоворотнойКамеры.Калибровка;
            // A dispatcher is reused only while its calibration matches.
            if (диспетчерПодчинённойКамеры != null && диспетчерПодчинённойКамеры.КалибровкаСовпадает(калибровка))
                return диспетчерПодчинённойКамеры;
            if (диспетчерПодчинённойКамеры != null)
            {
                // The old dispatcher is disposed and cleared before a new one is built, so a
                // failed build leaves null.
                диспетчерПодчинённойКамеры.Dispose();
                диспетчерПодчинённойКамеры = null;
            }
            try
            {
                диспетчерПодчинённойКамеры = new Логика.ДиспетчерПодчинённойКамеры(калибровка, ТочкиСоответствияСPTZКамерой, управляемаяКамера.PTZ_Протокол);
            }
            catch (Exception ex)
            {
                // A failing build is logged as a warning against this camera, and the method
                // returns null.
                сервер.LogSystem.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.ПредупреждениеВСистеме, Маркер, null));
            }
            return диспетчерПодчинённойКамеры;
        }

        #endregion

        /// <summary>The cell that shows this camera (null if none does).</summary>
        public IVideoCell найтиСоответствующуюЯчейку(Cells.VideoPanelsManager videoPanelsManager)
        {
            // The search is done by the helper over the given panels manager.
            return Helpers.найтиСоответствующуюЯчейку(this, videoPanelsManager);
        }

        [БезопасностьМетода(ВидыПрав.Подключение | ВидыПрав.Проект)]
        public void комманда_Выводить(object sender, EventArgs e)
        {
            // Nothing happens while no commander is set.
            if (ContextMenuCommander != null)
                ContextMenuCommander.Выводить(this);
        }

        /// <summary>
        /// Nothing is released here; the method is virtual for derived inputs to override.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
