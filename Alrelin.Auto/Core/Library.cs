/*
 * Declares the managed side of a native video capture and licence-plate recognition library:
 * numeric codes and bit flags, P/Invoke entry points, structs laid out for marshaling, and two
 * helpers. Every import targets the same native library with the C calling convention and an
 * underscore-prefixed entry name. The imports fall into families by prefix: MP* set up and tear
 * down the library, ID* take a device handle plus a channel, CH* and CFCH* take a channel alone,
 * CF* drive recognition, and the last group converts raw pixel buffers. Recognition results come
 * back in TZoneResult, whose resolution code GetResolution turns into pixel dimensions.
 * RecogResult, outside Library, extends a shared result base with zone rectangles, lost plates and
 * cars, and a frame time for one channel.
 */
using Alrelin.BL.BD;
using Alrelin.Common.Core;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Alrelin.Auto.Core
{
    /// <summary>
    /// Holds only constants, static fields, static methods and nested types, so it carries no
    /// per-instance state and is used without creating an object.
    /// </summary>
    public class Library
    {
        /// <summary>
        /// A const, so its value is copied into every assembly that reads it at compile time;
        /// changing it means rebuilding those callers, unlike the static readonly fields below.
        /// </summary>
        public const uint CurrentVersion = 0x602;

        #region Resources

        /// <summary>
        /// The values 0 to 5 line up with the return codes listed for MPCreate and MPCreateEx. As
        /// static readonly fields they are read at run time and cannot be used as switch case
        /// labels; compare with == or if chains instead.
        /// </summary>
        public static readonly uint ERRORDEVICESLIMIT = 0;
        public static readonly uint ERRORDEVICESECURITY = 1;
        public static readonly uint ERRORDEVICELOAD = 2;
        public static readonly uint ERRORDEVICEOPEN = 3;
        public static readonly uint ERRORDEVICEUSE = 4;
        public static readonly uint ERRORDEVICECODE = 5;

        /// <summary>
        /// Consecutive codes starting at 0, so they are compared for equality rather than tested as
        /// bits; 0 has no bit to test.
        /// </summary>
        public static readonly uint NOPICTURE = 0;
        public static readonly uint PICTUREREADY = 1;
        public static readonly uint INPUTUNCONNECTED = 2;

        #endregion

        #region CF Functions

        /// <summary>
        /// Read at run time like the other static readonly fields; its value is not derived from
        /// CurrentVersion.
        /// </summary>
        public static readonly uint CFVERSION = 0x600;

        /// <summary>
        /// Bit 7 (0x80), above every RESULT_ bit that follows, so it never overlaps them when
        /// values are combined with OR.
        /// </summary>
        public static readonly uint DOUBLE_FRAME = 0b10000000;

        // результат коррекции зоны
        public static readonly uint RESULT_CORRECTION = 0b00000001;
        // ошибка коррекции зоны
        public static readonly uint RESULT_LOST = 0b00000010;
        // Результат предварительного поиска зоны
        public static readonly uint RESULT_PRELOST = 0b0000100;
        // Позиции автомобиля
        public static readonly uint RESULT_CARPOSITION = 0b0001000;
        // нашли трубку
        public static readonly uint RESULT_FINDZONE = 0b00010000;

        /// <summary>
        /// Each pixel constant in this group is a distinct single bit: WIDE 0x01, SQUARE 0x02,
        /// DOUBLEFIELD 0x04, GRAY 0x08, RGB 0x10, UYVY 0x20, so several can be ORed into one word
        /// and tested with AND.
        /// </summary>
        public static readonly uint SQUARE_PIXELS = 0b00000010;
        public static readonly uint DOUBLEFIELD_PIXELS = 0b00000100;

        /// <summary>
        /// Bit 0 of the same pixel group, placed out of numeric order in the source; it still does
        /// not collide with any other bit here.
        /// </summary>
        public static readonly uint WIDE_PIXELS = 0b00000001;
        public static readonly uint GRAY_PIXELS = 0b00001000;

        /// <summary>
        /// RGB and UYVY take bits 4 and 5; together with GRAY they give three separate format bits,
        /// so a mask of 0x38 covers all three.
        /// </summary>
        public static readonly uint RGB_PIXELS = 0b00010000;
        public static readonly uint UYVY_PIXELS = 0b00100000;

        /// <summary>
        /// Zero has no bits, so ORing it into a mask changes nothing and testing (mask &amp;
        /// NSENABLED) is always false; only equality with 0 detects it.
        /// </summary>
        public static readonly uint NSENABLED = 0b00000000;

        /// <summary>
        /// Engine bits 0x1, 0x2 and 0x4 in a low word. The DEV variants below carry the same three
        /// bits shifted left by 16, for example CFENABLED 0x0001 becomes DEVCFENABLED 0x10000.
        /// </summary>
        public static readonly uint CFENABLED = 0x0001;
        public static readonly uint MDENABLED = 0x0002;
        public static readonly uint TFENABLED = 0x0004;

        /// <summary>
        /// Bit 0 picks frame or field: RUN_FIELD is 0, so leaving bit 0 clear means field.
        /// RUN_ZONEONLY is bit 1 and can be ORed with either, giving 3 for frame plus zone-only or
        /// 2 for field plus zone-only.
        /// </summary>
        public static readonly uint RUN_FRAME = 0x000001;
        public static readonly uint RUN_FIELD = 0x000000;
        public static readonly uint RUN_ZONEONLY = 0x000002;

        /// <summary>
        /// A separate bit set from the *_PIXELS group above; similar names map to different bits
        /// here, for example SQUAREPIXELS is 0x4 while SQUARE_PIXELS is 0x2, so values from the two
        /// groups must not be mixed in one mask.
        /// </summary>
        public static readonly uint TVSTANDARD = 0x0001;
        public static readonly uint PROGRESIVE = 0x0002;
        public static readonly uint SQUAREPIXELS = 0x0004;
        public static readonly uint WIDEPIXELS = 0x0008;
        public static readonly uint ADJUSTENABLED = 0x0010;
        public static readonly uint PRIORITYENABLED = 0x0020;
        public static readonly uint RGBPIXELS = 0x0040;
        public static readonly uint UYVYPIXELS = 0x0080;
        public static readonly uint GRAYPIXELS = 0x0100;
        /// <summary>
        /// The three DEV bits sit at 16 to 18, clear of the low 0x0001 to 0x0100 bits, so device
        /// and mode bits can share one 32-bit word.
        /// </summary>
        public static readonly uint DEVCFENABLED = 0x10000;
        public static readonly uint DEVMDENABLED = 0x20000;
        public static readonly uint DEVTFENABLED = 0x40000;

        /// <summary>
        /// Declared const, unlike the fields above, so these codes can serve as switch case labels
        /// and are baked into callers at compile time.
        /// </summary>
        public const uint NOT_FOUND = 0;
        public const uint NUMBER_CORRECTED = 1;
        public const uint ONLY_ZONE = 2;
        public const uint FATAL_ERROR = 3;
        /// <summary>
        /// 16 matches the USB key code listed for MPCreateEx, while ERROR_KEY_2 uses 4, the same
        /// number as ERRORDEVICEUSE; a bare 4 means different things depending on which set it is
        /// compared against.
        /// </summary>
        public const uint ERROR_KEY = 16;
        public const uint ERROR_KEY_2 = 4;


        /// <summary>
        /// Инициализация библиотеки
        /// </summary>
        /// <returns>0 - нет доступных устройств
        ///1 - ошибка системы безопасности лайбрари
        ///2 - ошибка загрузки файла драйвера
        ///3 - ошибка открытия файла драйвера
        ///4 - динамическая библиотека megalib1.dll используется в момент инициализации
        ///5 - неверный код Direct Show Internal Codec</returns>
        [DllImport("megalib1.dll", EntryPoint = "_MPCreate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MPCreate();

        /// <summary>
        /// Ручная инициализация библиотеки
        /// </summary>
        /// <param name="In"></param>
        /// <returns>0 - нет доступных устройств
        ///1 - ошибка системы безопасности лайбрари
        ///2 - ошибка загрузки файла драйвера
        ///3 - ошибка открытия файла драйвера
        ///4 - динамическая библиотека megalib1.dll используется в момент инициализации
        ///5 - неверный код Direct Show Internal Codec
        ///16 - проблема с USB-ключом</returns>
        [DllImport("megalib1.dll", EntryPoint = "_MPCreateEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MPCreateEx(uint In, uint Md, uint Cf, uint Tf);

        /// <summary>
        /// запрос ресурсов
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>0 — ресурсов нет
        ///1 — запрос ресурсов успешно выполнен</returns>
        [DllImport("megalib1.dll", EntryPoint = "_MPResource", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MPResource(uint mode);

        /// <summary>
        /// деинициализация библиотеки
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_MPRelease", CallingConvention = CallingConvention.Cdecl)]
        public static extern void MPRelease();

        /// <summary>
        /// открыть видео-устройство
        /// </summary>
        /// <param name="DeviceName"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_IDAdd", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint IDAdd(string DeviceName, uint mode);

        /// <summary>
        /// закрыть видео-устройство
        /// </summary>
        /// <param name="Hdv"></param>
        [DllImport("megalib1.dll", EntryPoint = "_IDClose", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDClose(uint Hdv);

        /// <summary>
        /// закрыть все устройства
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_IDCloseAll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDCloseAll();

        /// <summary>
        /// Получение количество устройств доступных библиотеке для использования
        /// </summary>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_IDGetNumberDevices", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint IDGetNumberDevices();

        /// <summary>
        /// Получение количество каналов для ввода-вывода на устройство приема-передачи информации
        /// </summary>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_IDGetMaxChannels", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint IDGetMaxChannels();

        /// <summary>
        /// TDeviceProperty holds only uint fields, so it is blittable and passed by ref as a plain
        /// pointer; the get call fills it and the set call reads it, both using the field order
        /// declared below.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_IDGetDeviceProperty", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDGetDeviceProperty(uint Hdv, ref TDeviceProperty devProp);

        [DllImport("megalib1.dll", EntryPoint = "_IDSetDeviceProperty", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDSetDeviceProperty(uint Hdv, ref TDeviceProperty devProp);

        [DllImport("megalib1.dll", EntryPoint = "_IDGetChannelProperty", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDGetChannelProperty(uint Hdv, uint Channel, ref TChannelProperty chProp);

        /// <summary>
        /// The marshaler passes both caller-allocated arrays as pointers and [Out, In] brings
        /// native writes back into them. No length is passed, so each array must already have the
        /// size the native side expects.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_IDGetPicture", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDGetPicture(uint Hdv, [Out, In] uint[] ImgTegg, [Out, In] IntPtr[] images);

        [DllImport("megalib1.dll", EntryPoint = "_IDSetParams", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDSetParams(uint Hdv, uint Channel, ref TInputParam inputParams);

        /// <summary>
        /// The channel array is passed as a pointer to its first element; its length is not sent,
        /// so the native side relies on the caller sizing it.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_IDInput", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDInput(uint Hdv, [Out, In] uint[] usesChannels);

        [DllImport("megalib1.dll", EntryPoint = "_IDSetOutLine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void IDSetOutLine(uint Hdv, uint Line, uint val);

        [DllImport("megalib1.dll", EntryPoint = "_IDGetInLine", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint IDGetInLine(uint Hdv, uint Line);

        /// <summary>
        /// The native return value is converted to a managed string by the marshaler, using ANSI
        /// characters by default for DllImport.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_IDGetName", CallingConvention = CallingConvention.Cdecl)]
        public static extern String IDGetName(uint Hdv);

        [DllImport("megalib1.dll", EntryPoint = "_IDGetSN", CallingConvention = CallingConvention.Cdecl)]
        public static extern String IDGetSN(uint Hdv);

        [DllImport("megalib1.dll", EntryPoint = "_IDGetDevices", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint IDGetDevices(uint number);

        /// <summary>
        /// Возвращает хэндл первого доступного устройства, если все устройства открыты - возвращается ноль
        /// </summary>
        /// <param name="Hdv"></param>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_IDGetFirstChannel", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint IDGetFirstChannel(uint Hdv);

        /// <summary>
        /// CH* functions mirror their ID* counterparts but identify the target by channel alone,
        /// with no device handle argument.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_CHGetProperty", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CHGetProperty(uint Channel, ref TChannelProperty chProp);

        /// <summary>
        /// Single-value counterpart of IDGetPicture: one tag and one image pointer are written back
        /// through the ref parameters instead of arrays.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_CHGetPicture", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CHGetPicture(ref uint ImgTegg, ref IntPtr images);

        [DllImport("megalib1.dll", EntryPoint = "_CHSetParams", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CHSetParams(uint Channel, ref TInputParam inputParams);

        [DllImport("megalib1.dll", EntryPoint = "_CHInput", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CHInput(uint[] UsesChannels);

        [DllImport("megalib1.dll", EntryPoint = "_CHStart", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CHStart(uint Channel, uint Priority);

        [DllImport("megalib1.dll", EntryPoint = "_CHStop", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CHStop(uint Channel);

        [DllImport("megalib1.dll", EntryPoint = "_CHSetOutLine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CHSetOutLine(uint Line, uint val);

        [DllImport("megalib1.dll", EntryPoint = "_CHGetInLine", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CHGetInLine(uint Line);

        [DllImport("megalib1.dll", EntryPoint = "_CHGetDevice", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CHGetDevice(uint Channel);

        /// <summary>
        /// Получить текущую дату и номер версии
        /// </summary>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_CFGetVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFGetVersion();

        /// <summary>
        /// Загрузка и инициализация библиотеки распознавания
        /// </summary>
        /// <param name="country">11 — Германия</param>
        /// <param name="libpath">LIBS</param>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_CFOpen", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFOpen(uint country, string libpath);

        /// <summary>
        /// Закрыть библиотеку распознавания
        /// </summary>
        /// <param name="error"></param>
        [DllImport("megalib1.dll", EntryPoint = "_CFClose", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFClose(uint error);

        /// <summary>
        /// Инициализация распознавания
        /// </summary>
        /// <param name="Hdv"></param>
        /// <param name="Channel"></param>
        /// <param name="initParams"></param>
        [DllImport("megalib1.dll", EntryPoint = "_CFRestart", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFRestart(uint Hdv, uint Channel, ref TNumInitParam initParams);

        /// <summary>
        /// Запуск распознавания кадра - включает анализ кадра и вычисляет положения зон
        /// </summary>
        /// <param name="Hdv"></param>
        /// <param name="Channel"></param>
        /// <param name="imgbuf"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_CFRun", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFRun(uint Hdv, uint Channel, IntPtr imgbuf, uint flag);

        /// <summary>
        /// Функция приостанавливает дальнейший процесс распознавания, до тех пор пока не будет получен запрашиваемый результат или 
        /// не завершится обработка кадра. Совместно с функцией CFRun используется для проверки окончания распознавания текущего 
        /// кадра с запрашиваемыми параметрами, а также для экономии ресурсов системы.
        /// </summary>
        /// <param name="Hdv"></param>
        /// <param name="Channel"></param>
        /// <param name="QueryFlag"></param>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_CFQuery", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFQuery(uint Hdv, uint Channel, uint QueryFlag);

        /// <summary>
        /// Функция предназначена для анализа кадра и получения параметров распознавания
        /// </summary>
        /// <param name="Hdv"></param>
        /// <param name="Channel"></param>
        /// <param name="QueryFlag"></param>
        /// <param name="NumberQuery"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        [DllImport("megalib1.dll", EntryPoint = "_CFGetResult", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFGetResult(uint Hdv, uint Channel, uint QueryFlag, uint NumberQuery, ref TZoneResult result);

        /// <summary>
        /// Корректирует видеопараметры выбранного канала устройства приема-обработки информации
        /// </summary>
        /// <param name="Hdv"></param>
        /// <param name="Channel"></param>
        /// <param name="sizex"></param>
        /// <param name="sizey"></param>
        /// <param name="PixelMode"></param>
        [DllImport("megalib1.dll", EntryPoint = "_CFSetChannelProperty", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFSetChannelProperty(uint Hdv, uint Channel, uint sizex, uint sizey, uint PixelMode);

        /// <summary>
        /// Корректирует видеопараметры устройства приема-обработки информации
        /// </summary>
        /// <param name="Hdv"></param>
        /// <param name="sizex"></param>
        /// <param name="sizey"></param>
        /// <param name="PixelMode"></param>
        [DllImport("megalib1.dll", EntryPoint = "_CFSetProperty", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFSetProperty(uint Hdv, uint sizex, uint sizey, uint PixelMode);

        /// <summary>
        /// CFCH* functions repeat the CF* recognition calls with the Hdv argument dropped, so the
        /// channel value alone selects the target.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_CFCHRestart", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFCHRestart(uint Channel, ref  TNumInitParam initParams);

        [DllImport("megalib1.dll", EntryPoint = "_CFCHRun", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFCHRun(uint Channel, IntPtr imgbuf, uint flag);

        [DllImport("megalib1.dll", EntryPoint = "_CFCHQuery", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFCHQuery(uint Channel, uint QueryFlag);

        [DllImport("megalib1.dll", EntryPoint = "_CFCHGetResult", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CFCHGetResult(uint Channel, uint QueryFlag, uint NumberQuery, ref TZoneResult result);

        [DllImport("megalib1.dll", EntryPoint = "_CFCHSetChannelProperty", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFCHSetChannelProperty(uint Channel, uint sizex, uint sizey, uint PixelMode);

        /// <summary>
        /// Each converter works on caller-owned unmanaged buffers given as raw pointers plus width
        /// and height; nothing on the managed side checks that the output buffer is large enough
        /// for sizeX by sizeY pixels.
        /// </summary>
        [DllImport("megalib1.dll", EntryPoint = "_UYVYtoRGB", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UYVYtoRGB(IntPtr inb, IntPtr obuf, uint sizeX, uint sizeY);

        [DllImport("megalib1.dll", EntryPoint = "_UYVYtoGRAY", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UYVYtoGRAY(IntPtr inb, IntPtr oim, uint sizeX, uint sizeY);

        [DllImport("megalib1.dll", EntryPoint = "_GRAYtoUYVY", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GRAYtoUYVY(IntPtr inb, IntPtr oim, uint sizeX, uint sizeY);

        [DllImport("megalib1.dll", EntryPoint = "_RGBtoGRAY", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RGBtoGRAY(IntPtr inb, IntPtr oim, uint sizeX, uint sizeY);

        [DllImport("megalib1.dll", EntryPoint = "_GRAYHREDUCE", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GRAYHREDUCE(IntPtr inb, IntPtr oim, uint sizeX, uint sizeY);

        [DllImport("megalib1.dll", EntryPoint = "_UYVYHREDUCE", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UYVYHREDUCE(IntPtr inb, IntPtr oim, uint sizeX, uint sizeY);

        [DllImport("megalib1.dll", EntryPoint = "_RGBHREDUCE", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RGBHREDUCE(IntPtr inb, IntPtr obuf, uint sizeX, uint sizeY);

        #endregion

        #region Structures

        /// <summary>
        /// Информация об устройстве - обработки видеоинформации
        /// </summary>
        public struct TDeviceProperty
        {
            /// <summary>
            /// кол-во входов
            /// </summary>
            public uint NumberInLines;

            /// <summary>
            /// кол-во выходов
            /// </summary>
            public uint NumberOutLines;

            /// <summary>
            /// кол-во каналов
            /// </summary>
            public uint NumberChannels;

            /// <summary>
            /// максимальная ширина кадра видеопотока
            /// </summary>
            public uint MaxHorFrameSize;

            /// <summary>
            /// максимальная высота кадра видеопотока
            /// </summary>
            public uint MaxVerFrameSize;

            /// <summary>
            /// Field order and count must stay as declared, since structs are laid out sequentially
            /// for marshaling; Reserved keeps the managed size equal to the block the native call
            /// fills.
            /// </summary>
            public uint DeviceFlags;
            public uint Reserved;
        }

        /// <summary>
        /// Параметры видеоканала - потока данных видеоаппаратуры
        /// </summary>
        public struct TChannelProperty
        {
            /// <summary>
            /// Sequential layout of six uint fields; inserting or reordering fields shifts every
            /// value the native side writes after that point.
            /// </summary>
            public uint HorFrameSize;
            public uint VerFrameSize;
            public uint PixelMode;
            public uint ColorCode;
            public uint ChannelFlags;
            public uint Reserved;
        }

        /// <summary>
        /// Параметры видеовхода:
        /// </summary>
        public struct TInputParam
        {
            /// <summary>
            /// All seven fields are uint and marshaled in this order; CHSetParams and IDSetParams
            /// read the struct through a pointer, so the order is part of the native contract.
            /// </summary>
            public uint ColorMode;
            public uint InputMode;
            public uint Brightness;
            public uint Contrast;
            public uint ChromaV;
            public uint ChromaU;
            public uint Hue;
        }

        /// <summary>
        /// Результаты обработки кадра
        /// </summary>
        public struct TZoneResult
        {
            /// <summary>
            /// Because of the char arrays this struct is not blittable, so when passed by ref the
            /// marshaler copies it out to native memory and back after the call; native code never
            /// sees the managed instance itself.
            /// </summary>
            public uint Flag;
            public uint Status;
            /// <summary>
            /// ZONE_RESOLUTION is backed by uint, so this field occupies 4 bytes in the layout
            /// exactly like the uint fields around it.
            /// </summary>
            public ZONE_RESOLUTION Resolution;
            public RECT Position;
            /// <summary>
            /// Fixed slots of 16 characters copied inline; text shorter than 16 is padded with
            /// '\0', which ToString trims.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public char[] PlateNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public char[] PlateGipotiz;
            public uint Heght;
            public int Angle;
            public uint Weight;
            public uint Width;
            public uint Color;
            public uint PeekValue;
            public int Direction;
            public uint Speed;
            /// <summary>
            /// These are raw addresses copied as numbers; reading them needs Marshal methods or
            /// unsafe code, and the memory they point to is allocated by the native side, not by
            /// this struct.
            /// </summary>
            public IntPtr Image_Gray;
            public IntPtr Image_Bin;
            public IntPtr Image_Lap;
            public IntPtr Image_Mask;
            public IntPtr Image_Pipe;

            /// <summary>
            /// Builds a multi-line report, one label and value per line separated by CRLF, in a
            /// fixed order that differs from the field order.
            /// </summary>
            public override string ToString()
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.Append("Угол наклона ");
                builder.Append(Angle);
                builder.Append("\r\nЦвет ");
                // Color is printed as the character with that numeric code, not as a number; for
                // example 65 prints as 'A'.
                builder.Append((char)Color);
                builder.Append("\r\nНаправление ");
                builder.Append(Direction);
                builder.Append("\r\nФлаг ");
                builder.Append(Flag);
                builder.Append("\r\nМаксимум захвата зоны ");
                builder.Append(PeekValue);
                builder.Append("\r\nГипотеза ");
                // On a default-constructed struct the arrays are null and the string constructor
                // yields an empty string, so the line still appears with no text.
                builder.Append(new string(PlateGipotiz).TrimEnd('\0'));
                builder.Append("\r\nНомер ");
                builder.Append(new string(PlateNumber).TrimEnd('\0'));
                builder.Append("\r\nСкорость ");
                // Speed is reinterpreted as a signed int, so 0xFFFFFFFF prints as -1 rather than
                // 4294967295.
                builder.Append((int)Speed);
                builder.Append("\r\nСтатус ");
                builder.Append(Status);
                builder.Append("\r\nВес распознавания ");
                builder.Append(Weight);
                builder.Append("\r\nВысота символов номерного знака ");
                builder.Append(Heght);
                builder.Append("\r\nШирина номерного знака в процентах ");
                builder.Append(Width);
                return builder.ToString();
            }
        }

        /// <summary>
        /// Параметры инициализации для процесса распознавания. Использутся только на усройствах Линия.
        /// </summary>
        public struct TNumInitParam
        {
            /// <summary>
            /// Sequential layout of uint fields with a RECT in the middle; CFRestart and
            /// CFCHRestart read it by ref, so order and sizes must not change.
            /// </summary>
            public uint CarThreshold;
            public uint ZoneThreshold;
            public uint ZoneMode;
            public RECT Zone_visio;
            public uint Thhory;
            public uint Thhorx;
            public uint Thbin;
            public uint Min_Pipe_Size;
            public uint Max_Pipe_Size;
        }

        /// <summary>
        /// Структура описывает прямоугольник с помощью координат его верхнего левого и нижнего правого угла
        /// </summary>
        public struct RECT
        {
            /// <summary>
            /// Four 32-bit ints in this order give a 16-byte rectangle, the layout the native side
            /// uses inside TZoneResult and TNumInitParam.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Produces text such as "left=10, top=20, right=110, bottom=50"; the values are
            /// printed as stored, with no width or height derived.
            /// </summary>
            public override string ToString()
            {
                return String.Format("left={0}, top={1}, right={2}, bottom={3}", left, top, right, bottom);
            }
        }
        #endregion

        #region Enums

        /// <summary>
        /// The numeric values are not in size order, which is why GetResolution needs an explicit
        /// switch rather than arithmetic. Values 7 to 9 are not defined, and the square sizes start
        /// at 10.
        /// </summary>
        public enum ZONE_RESOLUTION : uint
        {
            ZONE_RESOLUTION_96x24 = 0,
            ZONE_RESOLUTION_128x32 = 1,
            /// <summary>
            /// 160x40 is 3 and 192x48 is 2, the reverse of their order in the list, so code must
            /// use the names rather than assume the value grows with size.
            /// </summary>
            ZONE_RESOLUTION_160x40 = 3,
            ZONE_RESOLUTION_192x48 = 2,
            ZONE_RESOLUTION_256x64 = 4,
            ZONE_RESOLUTION_320x80 = 5,
            ZONE_RESOLUTION_384x96 = 6,

            /// <summary>
            /// The square resolutions run 10 to 16 in size order; 48x48 is 10 and 192x192 is 16.
            /// </summary>
            ZONE_RESOLUTION_48x48 = 10,
            ZONE_RESOLUTION_64x64 = 11,
            ZONE_RESOLUTION_80x80 = 12,
            ZONE_RESOLUTION_96x96 = 13,
            ZONE_RESOLUTION_128x128 = 14,
            ZONE_RESOLUTION_160x160 = 15,
            ZONE_RESOLUTION_192x192 = 16,
        }

        /// <summary>
        /// Single-bit flags, so several sizes can be ORed into one value. For the seven wide sizes
        /// each flag is 1 shifted left by the matching ZONE_RESOLUTION value, for example 160x40 is
        /// 3 and 0x8 is 1&lt;&lt;3; for the square sizes the shift is the value minus 3, for
        /// example 64x64 is 11 and 0x100 is 1&lt;&lt;8.
        /// </summary>
        public enum ZONE_MODE
        {
            /// <summary>
            /// Backed by int, not uint like ZONE_RESOLUTION; the highest flag 0x2000 still fits
            /// easily.
            /// </summary>
            ZONE_MODE_96x24 = 0x00000001,
            ZONE_MODE_128x32 = 0x000000002,
            ZONE_MODE_160x40 = 0x000000008,
            ZONE_MODE_192x48 = 0x000000004,
            ZONE_MODE_256x64 = 0x000000010,
            ZONE_MODE_320x80 = 0x000000020,
            ZONE_MODE_384x96 = 0x000000040,

            ZONE_MODE_48x48 = 0x000000080,
            ZONE_MODE_64x64 = 0x0000000100,
            ZONE_MODE_80x80 = 0x0000000200,
            ZONE_MODE_96x96 = 0x0000000400,
            ZONE_MODE_128x128 = 0x0000000800,
            ZONE_MODE_160x160 = 0x0000001000,
            ZONE_MODE_192x192 = 0x0000002000,
        };

        #endregion

        #region Other functions

        /// <summary>
        /// Packs four characters into one number with ch0 in the lowest byte. Each char is cut to
        /// its low 8 bits by the byte cast, so characters above 255 lose their high bits. Example:
        /// 'U','Y','V','Y' gives 0x55 | 0x5900 | 0x560000 | 0x59000000 = 0x59565955.
        /// </summary>
        public static long MAKEFOURCC(char ch0, char ch1, char ch2, char ch3)
        {
            // The (long) casts keep the shifted bytes from overflowing int; a fourth byte of 0x80
            // or more shifted by 24 would set the int sign bit, while as long the result stays
            // positive.
            return ((byte)ch0) | ((long)(byte)ch1 << 8) | ((long)(byte)ch2 << 16) | ((long)(byte)ch3 << 24);
        }

        /// <summary>
        /// Maps a resolution code to a Point whose X is the width and Y the height of the zone in
        /// pixels, for example ZONE_RESOLUTION_192x48 (value 2) gives Point(192, 48).
        /// </summary>
        public static Point GetResolution(ZONE_RESOLUTION resolution)
        {
            int x, y;
            // The enum is uint-backed, so any uint can be cast to it; only the fourteen named
            // values are handled.
            switch (resolution)
            {
                case ZONE_RESOLUTION.ZONE_RESOLUTION_128x128:
                    x = 128;
                    y = 128;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_128x32:
                    x = 128;
                    y = 32;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_160x160:
                    x = 160;
                    y = 160;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_160x40:
                    x = 160;
                    y = 40;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_192x192:
                    x = 192;
                    y = 192;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_192x48:
                    x = 192;
                    y = 48;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_256x64:
                    x = 256;
                    y = 64;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_320x80:
                    x = 320;
                    y = 80;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_384x96:
                    x = 384;
                    y = 96;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_48x48:
                    x = 48;
                    y = 48;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_64x64:
                    x = 64;
                    y = 64;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_80x80:
                    x = 80;
                    y = 80;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_96x24:
                    x = 96;
                    y = 24;
                    break;

                case ZONE_RESOLUTION.ZONE_RESOLUTION_96x96:
                    x = 96;
                    y = 96;
                    break;

                // Undefined codes such as (ZONE_RESOLUTION)7 land here and raise a plain
                // Exception, so callers converting native results should expect it.
                default:
                    throw new Exception("Неизвестное значение resolution");
            }
            return new Point(x, y);
        }

        #endregion
    }

    /// <summary>
    /// Per-channel recognition result; the channel index is handed to the base class, and every
    /// array field below starts as null until filled by the code that builds the result.
    /// </summary>
    public class RecogResult : RecogResultBase
    {
        /// <summary>
        /// Declared with new, so it hides the inherited member of the same name: code holding a
        /// RecogResultBase reference reaches the base member, not this Rectangle.
        /// </summary>
        public new Rectangle recZone;

        /// <summary>
        /// Arrays with no set length or initial value; a consumer must check for null before
        /// reading them.
        /// </summary>
        public Rectangle[] findZones;
        public CarnoZones[] correctionsZones;
        public string[] lostNumbers;
        public CarDescription[] lostCars;
        public Point[] carMarker;
        public bool undefCar;
        public DateTime frameTime;

        /// <summary>
        /// Only forwards channelIndex to the base constructor; undefCar stays false and frameTime
        /// stays DateTime.MinValue until assigned.
        /// </summary>
        public RecogResult(int channelIndex) : base(channelIndex) { }
    }
}
