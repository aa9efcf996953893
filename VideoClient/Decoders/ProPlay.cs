/*
 * Declares P/Invoke bindings to the native HikPlayM4.dll stream player and a helper that opens a
 * port for stream decoding. Open sends a fixed stream header, registers the decoded-frame callback
 * and starts playback, in that order, and throws ProPlay4LibException with the native last-error
 * code if any step fails; Close ends the stream. Data is pushed with PlayM4_InputData, and the
 * callback receives a raw buffer with a FRAME_INFO. ProPlay4LibException turns the native error
 * code into a Russian description appended to its message.
 */
using System;
using System.Runtime.InteropServices;

namespace Decoders
{
    /// <summary>
    /// Обертка для HikVision HikPlayM4.dll
    /// </summary>
    public abstract class ProPlay4Lib
    {
        public const int PLAYM4_MAX_SUPPORTS = 100;
        /// <summary>
        /// All bits set, the same value as uint.MaxValue.
        /// </summary>
        public const uint INVALID_PORT_NUMBER = 0xffffffff;

        public const int BUF_VIDEO_SRC = 1;
        public const int BUF_AUDIO_SRC = 2;
        public const int BUF_VIDEO_RENDER = 3;
        public const int BUF_AUDIO_RENDER = 4;

        public const int STREAM_REALTIME = 0; //实时流
        public const int STREAME_FILE = 1; //文件流
        /// <summary>
        /// 1024 * 100 * 10 = 1,024,000 bytes.
        /// </summary>
        public const int SOURCE_BUF_MAX = 1024 * 100 * 10; //流实时模式下的源码流上限
        /// <summary>
        /// 1024 * 50 = 51,200 bytes.
        /// </summary>
        public const int SOURCE_BUF_MIN = 1024 * 50;   //流实时模式下的源码流下限（为0表示无限制）

        /// <summary>
        /// The same code that errorDescription reports as buffer overflow in case 11.
        /// </summary>
        public const int PLAYM4_BUF_OVER = 11;

        //HikVision seams to know the actual resolution (see STREAM_TYPE and DataStreamPlayer.readCallback)
        public const int ResolutionOffsetInHeader = 28;

        /// <returns>True on success</returns>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_SetStreamOpenMode")]
        private static extern bool PlayM4_SetStreamOpenMode(
            uint nPort, STREAM_TYPE mode);

        /// <summary>
        /// Public, while the matching setter stays private and is not called by Open.
        /// </summary>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_GetStreamOpenMode")]
        public static extern STREAM_TYPE PlayM4_GetStreamOpenMode(uint nPort);

        /// <summary>
        /// Инициализация декодера и обработчиков
        /// </summary>
        /// <returns>True on success</returns>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_OpenStream")]
        private static extern bool PlayM4_OpenStream(
            uint nPort, byte[] pFileHeadBuf, int nSize, int nBufPoolSize);

        /// <summary>
        /// Close does not check its int result.
        /// </summary>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_CloseStream")]
        private static extern int PlayM4_CloseStream(uint nPort);

        /// <summary>
        /// Декодирование
        /// </summary>
        /// <returns>True on success</returns>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_InputData")]
        public static extern bool PlayM4_InputData(
            uint nPort, byte[] pBuf, int nSize);

        /// <returns>True on success</returns>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_SetDecCallBack")]
        private static extern bool PlayM4_SetDecCallBack(
            uint nPort, StreamPlayerReadCallback InCSharpPlayerCallback);

        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_Play")]
        private static extern bool PlayM4_Play(uint nPort, IntPtr hWnd);

        /// <summary>
        /// Остановка декодера
        /// </summary>
        /// <returns>True on success</returns>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_Stop")]
        public static extern bool PlayM4_Stop(uint nPort);

        /// <summary>
        /// Open calls this after a failed step to fill ProPlay4LibException.ErrorCode.
        /// </summary>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_GetLastError")]
        public static extern int PlayM4_GetLastError(uint nPort);

        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_GetSourceBufferRemain")]
        public static extern int PlayM4_GetSourceBufferRemain(uint nPort);


        /// <summary>
        /// 获取Buf中剩余数据帧的个数
        /// </summary>
        /// <param name="nPort"></param>
        /// <param name="nBufType"></param>
        /// <returns></returns>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_GetBufferValue")]
        public static extern int PlayM4_GetBufferValue(uint nPort, int nBufType);


        /// <summary>
        /// 重置Buf中过期数据帧
        /// </summary>
        /// <param name="nBufType"></param>
        /// <param name="nPort"></param>
        /// <returns></returns>
        [DllImport("HikPlayM4.dll", EntryPoint = "Hik_PlayM4_ResetBuffer")]
        public static extern int PlayM4_ResetBuffer(uint nPort, uint nBufType);



        /// <summary>
        /// Копируется из доки:
        /// <para>Header of the stream file. Stream header information</para>
        /// <para>4HKH</para>
        /// <para>FE B3 D0 D6 - Device ID</para>
        /// <para>c0 02- передача потоков параметр2 (0x2c0 = 704)</para>
        /// <para>40 02 - передача потоков параметр3 (0x240 = 576)</para>
        /// </summary>
        public static readonly byte[] header = { 0x34, 0x48, 0x4B, 0x48, // 4HKH
                                                    0xFE, 0xB3, 0xD0, 0xD6,
                                                    0x08,
                                                    0x03, 
                                                    0x04, 0x20, 
                                                    0x00,
                                                    0x00, 0x00, 0x00,
                                                    0x03, 0x10,
                                                    0x01, 0x10,
                                                    0x01, 0x10,
                                                    0x10, 0x00,
                                                    0x80, 0x3e,
                                                    0x00, 0x00,
                                                    0xc0, 0x02,
                                                    0x40, 0x02,
                                                    0x11, 0x10,
                                                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Структура описывающая аудио-видео поток
        /// </summary>
        public struct FRAME_INFO
        {
            /// <summary>
            /// Fields must keep this order and type, since the struct is marshalled by reference
            /// into the callback in sequential layout as five 4-byte ints.
            /// </summary>
            public int nWidth;              //Width of the picture frame
            public int nHeight;             //Height of the picture frame
            public int nStamp;              //Time stamp of the current frame
            public int nType;               //T_AUDIO16, T_IYUV12 or T_UYVY
            public int nFrameRate;          //Video frame rate encoding the current frame
        }

        /// <summary>
        /// Backed by uint, so NONE to COMPOSITE marshal as 0 to 3.
        /// </summary>
        public enum STREAM_TYPE : uint
        {
            NONE,
            VIDEO,  //The video stream
            AUDIO,  //Audio stream
            COMPOSITE//The video and audio composite stream       
        }

        //Decoded data callback function, the current frame data for use in their own treatment
        public delegate void StreamPlayerReadCallback(uint nPort, IntPtr pBuf, int nSize,
                                                        ref FRAME_INFO pFrameInfo, //used ref there instead of out
                                                        int nReserved1, int nReserved2);

        ///<summary>
        ///<para>Создание декодера и его инициализация</para>
        ///</summary>
        /// <param name="playPort">Port number</param>
        /// <param name="SourceBufferSize">Stream source size</param>
        /// <param name="dataDecoded">callback for the next frame decoded</param>
        public static void Open(uint playPort, int SourceBufferSize, StreamPlayerReadCallback dataDecoded)
        {
            // The fixed header is passed as the stream header, with SourceBufferSize as the pool
            // size; if this fails, nothing has been set up yet.
            if (!ProPlay4Lib.PlayM4_OpenStream(playPort, header, header.Length, SourceBufferSize))
            {
                throw new ProPlay4LibException("Ошибка создания HikVision декодера (port = " + playPort + ") : ",
                                               ProPlay4Lib.PlayM4_GetLastError(playPort));
            }

            // The native side keeps only a function pointer to dataDecoded, so the caller has to
            // keep the delegate referenced until the port is closed; otherwise the garbage
            // collector may free it while frames still arrive.
            if (!ProPlay4Lib.PlayM4_SetDecCallBack(playPort, dataDecoded))
            {
                throw new ProPlay4LibException("Ошибка установки обратного вызова HikVision декодера (port = " + playPort + ") : ",
                                               ProPlay4Lib.PlayM4_GetLastError(playPort));
            }

            // IntPtr.Zero is passed as the window handle.
            if (!ProPlay4Lib.PlayM4_Play(playPort, IntPtr.Zero))
            {
                throw new ProPlay4LibException("Ошибка воспроизведения HikVision декодера (port = " + playPort + ") : ",
                                               ProPlay4Lib.PlayM4_GetLastError(playPort));
            }
        }

        /// <param name="playPort">Port number</param>
        public static void Close(uint playPort)
        {
            // The native result is ignored, so Close never throws for a failed close.
            ProPlay4Lib.PlayM4_CloseStream(playPort);
        }
    }

    /// <summary>
    /// Carries the native error code read after the failed call; Message appends its description.
    /// </summary>
    public class ProPlay4LibException : Exception
    {
        int errorCode;

        public int ErrorCode
        {
            get { return errorCode; }
        }

        public ProPlay4LibException(string message, int errorCode)
            : base(message)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// The messages built in Open end with " : ", so the description follows the port number
        /// and colon.
        /// </summary>
        public override string Message
        {
            get
            {
                return base.Message + errorDescription();
            }
        }

        /// <summary>
        /// Maps codes 0 to 23 to fixed Russian texts; any other code, e.g. 42, becomes "ошибка
        /// №42".
        /// </summary>
        private string errorDescription()
        {
            switch (errorCode)
            {
                case 0:
                    return "Операция завершена успешно";
                case 1:
                    return "Неверные параметры";
                case 2:
                    return "Неверный порядок вызова";
                case 3:
                    return "Ошибка создания таймера";
                case 4:
                    return "Ошибка декодирования видео данных";
                case 5:
                    return "Ошибка декодирования аудио данных";
                case 6:
                    return "Ошибка выделения памяти";
                case 7:
                    return "Ошибка открытия файла";
                case 8:
                    return "Ошибка создания внутреннего объекта декодера";
                case 9:
                    return "Ошибка создания объекта DirectDraw";
                case 10:
                    return "Ошибка создания вторичной поверхности DirectDraw";
                case 11:
                    return "Переполнение буфера";
                case 12:
                    return "Ошибка создания объекта воспроизведения звука";
                case 13:
                    return "Ошибка установки громкости звука";
                case 14:
                    return "Функция поддерживает воспроизведение только из файлов";
                case 15:
                    return "Функция поддерживает воспроизведение только из потоков";
                case 16:
                    return "Система не поддерживается";
                case 17:
                    return "Отсутствует заголовок";
                case 18:
                    return "Версия декодера не поддерживает этот поток данных";
                case 19:
                    return "Ошибка инициализации декодера";
                case 20:
                    return "Файл содержит неверные данные";
                case 21:
                    return "Ошибка инициализации таймера";
                case 22:
                    return "Ошибка операции Blt";
                case 23:
                    return "Ошибка операции Update";
                default:
                    return "ошибка №" + errorCode;
            }
        }
    }
}
