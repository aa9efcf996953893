/*
 * Declares the video input: a tree object that is a video source, can be dragged into views and
 * has an on/off state. It groups events for name, speed, image, caption, detector, sound and
 * signal-loss changes. It also carries PTZ commands, viewing-speed controls, and decoding and
 * buffer settings. Several members are write-only setters, so callers cannot read those values
 * back through this interface.
 */
using System;
using Domination.Net;
using Domination.VideoOutput;
using ВидеоКлиент.utils;
using vi;
using PTZ;
using Connections;

namespace ВидеоКлиент.Imp
{
    public interface IВидеовход : IОбъектСУровнемДоступа, IИсточникВидеоСигналаВДереве, IИсточникВидеоСигнала, IОбъектВДереве, IУтаскиваемыйВВидОбъект, IУтаскиваемыйОбъект, IОбъектССостоянием
    {
        event IВидеовходHadler ИзмененаСкоростьПросмотра;
        event IВидеовходHadler СменаИмени;
        /// <summary>
        /// The new modifier hides same-named events from the base interfaces, so subscribers here
        /// receive an IВидеовход sender.
        /// </summary>
        new event IВидеовходHadler Выкл;
        new event IВидеовходHadler Вкл;

        event СменаНастроекДекомпрессораHandler СменаНастроекДекомпрессора;
        event PTZHandler Программный_PTZ;
        event IВидеовходHadler ИзменениеНастроекИзображения;
        event Action<Decoders.IDecoder, Connections.IStreamClient> ПолучениеГистограммы;
        event IВидеовходHadler ИзмененоПоложениеТитров;
        event Action<IВидеовход> ImageTransformationChanged;

        event ДетекторHandler Детектор;
        event IВидеовходHandler ВыводимыйЗвукИзменён;
        event IВидеовходHadler ИзмененаИспользоватьУправляемуюPTZКамеру;

        /// <summary>
        /// These two events use ВидеовходHandler, whose parameter is the concrete Видеовход rather
        /// than IВидеовход, so handlers get the class type.
        /// </summary>
        event ВидеовходHandler ПотеряСигнала;
        event ВидеовходHandler НарисоватьРамкуПоПотереСигнала;
        event IВидеовходHadler ОбновитьДетекторыВЯчейке;

        void OnПолучениеГистограммы(Decoders.IDecoder decoder, Connections.IStreamClient client);
        void OnСменаНастроекДекомпрессора(НастройкаИзображенияКамеры sender);
        НастройкаИзображенияКамеры НастройкиИзображения { get; set; }
        bool камераПривязанаКЯчейке();

        bool IsAdam { get; }
        bool IsIP { get; }
        bool IsPRO25 { get; }
        bool IsHLorD7 { get; }
        bool IsD7MJPEG { get; }
        bool IsD7H264 { get; }

        int PanTiltTimeInterval { get; }
        int ZoomTimeInterval { get;}
        /// <summary>
        /// Nullable, so an implementation may report no value instead of true or false; callers
        /// must handle null.
        /// </summary>
        bool? IsContinuesPTZ { get; }
        void command_pantilt(int direction, int speed, bool использоватьПрограмный);
        void command_zoom(int direction, int speed, bool использоватьПрограмный);
        void command_focus(int direction, int speed);
        void command_autopan(bool on);
        void command_home();
        void command_preset(int preset_no, bool store);
        /// <summary>
        /// Returns the preset range through two out parameters, max first and then min, so the
        /// argument order must not be swapped.
        /// </summary>
        void get_preset_range(out int max, out int min);
        void command_menu(PTZProtocolMenuCommands menu_cmd);
        bool ПоддерживаемПредпозиции { get; }
        bool ПоддерживаемУстановкуДомашнейПредпозиции { get; }
        void command_setHomePosition();
        void command_setHomePositionEnabled(bool homePosEnаbled);
        void command_setHomePositionWaitMinutes(int waitMinutes);
        bool IsPTZ { get; }

        /// <summary>
        /// Write-only: the decoding state cannot be read back through this interface.
        /// </summary>
        bool Декодирование { set; }

        int Скорость_просмотра { get;  set; }

        /// <summary>
        /// Each set call below has a matching clear call for the same limit, maximum or minimum.
        /// </summary>
        void уcтановитьМаксимальнуюСкоростьПросмотра();
        void снятьМаксимальнуюСкоростьПросмотра();
        void уcтановитьМинимальнуюСкоростьПросмотра();
        void снятьМинимальнуюСкоростьПросмотра();
        void УстановитьСкоростьВидеоПотока(VideoStreamSpeed speed);
        bool ПоддерживаемНастройкуУсиления { get; }
        int ВыводимыйЗвук { get; set; }
        bool ПодписаныНаТревогиИзвне { get; }
        bool ПолучатьКадрыПоЗапросу { get; set; }
        bool ВключениеРазрешено { get; }
        bool РефрешитьПоСтатистике { set; }
        /// <summary>
        /// Takes the elapsed statistics interval in milliseconds as an int, supplied by the
        /// caller's timer.
        /// </summary>
        void таймерСтатистики_Tick(int ms);
        IBuffersManager МенеджерБуферов { get; set; }
        VideoContextMenuCommander ContextMenuCommander { get; set; }
        bool ИспользоватьУправляемуюPTZКамеру { get; set; }
        ПолучатьКартинкуEnum ПолучатьКартинку { get; set; }
        ПоложениеТитровType ПоложениеТитров { get; set; }
        ImageTransformationType ImageTransformation { get; set; }
    }

    /// <summary>
    /// Both delegates take one IВидеовход and have the same shape, but C# treats them as distinct
    /// types, so a handler of one cannot be passed as the other without conversion.
    /// </summary>
    public delegate void IВидеовходHadler(IВидеовход sender);
    public delegate void IВидеовходHandler(IВидеовход камера);
}
