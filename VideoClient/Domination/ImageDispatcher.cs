using System;
using System.Runtime.InteropServices;
using NLog;
namespace Domination
{
    #region IImageDispatcher

    /// <summary>
    /// BaseImageDispatcher2Interface.<para/>
    /// Обеспечивает прием сжатых кадров и их продолжений с заданного сервера.
    /// ImageDispatcher должен быть инициализирован до вызова операции.<para/>
    /// При невыполнении данного требования методы и свойства будут возвращать ошибку ErrorCodes.NotConnected.
    /// </summary>
    [GuidAttribute("446B1DFE-066F-49e8-87E0-8FD255BDDE95"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IImageDispatcher
    {
        /// <summary>
        /// Подписка на получение кадров.
        /// </summary>
        /// <param name="camHost">Адрес сервера.</param>
        /// <param name="camIndex">Канал сервера.</param>
        /// <param name="receiveImages">Получить кадр с указанным номером</param>
        /// <param name="realtime">Признак получения кадров с видеосерверов реального времени.</param>
        /// <returns></returns>
        ErrorCodes subscribeImage(HOST camHost, Int32 camIndex, Boolean receiveImages, Boolean realtime);

        /// <summary>
        /// Установка скорости потока кадров.
        /// </summary>
        /// <param name="camHost">Адрес сервера.</param>
        /// <param name="camIndex">Канал сервера.</param>
        /// <param name="speed">Скорость потока</param>
        /// <returns></returns>
        ErrorCodes setSpeed(HOST camHost, Int32 camIndex, Int32 speed);

        /// <summary>
        /// Проверка поподписки на получение кадров.
        /// </summary>
        /// <param name="camHost">Адрес сервера.</param>
        /// <param name="camIndex">Канал сервера.</param>
        /// <param name="realtime">Признак получения кадров с видеосерверов реального времени.</param>
        /// <param name="subscribed">Признак подписки.</param>
        /// <returns></returns>
        ErrorCodes alreadySubscribed(HOST camHost, Int32 camIndex, bool realtime, ref Boolean subscribed);

        /// <summary>
        /// Событие возникает при получении полного кадра в формате I420.
        /// </summary>
        event ImageRecievedHandler ImageRecieved;
    }

    /// <summary>
    /// BaseImageDispatcher2Interface.<para/>
    /// Обеспечивает прием сжатых кадров и их продолжений с заданного сервера.
    /// ImageDispatcher должен быть инициализирован до вызова операции.<para/>
    /// При невыполнении данного требования методы и свойства будут возвращать ошибку ErrorCodes.NotConnected.
    /// </summary>
    [GuidAttribute("783DCEF0-5D09-4708-A650-BE58998962CA"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IImageDispatcher2 : IImageDispatcher
    {
        /// <summary>
        /// Подписка на получение кадров.
        /// </summary>
        /// <param name="camHost">Адрес сервера.</param>
        /// <param name="camIndex">Канал сервера.</param>
        /// <param name="receiveImages">Получить кадр с указанным номером</param>
        /// <param name="realtime">Признак получения кадров с видеосерверов реального времени.</param>
        /// <returns></returns>
        new ErrorCodes subscribeImage(HOST camHost, Int32 camIndex, Boolean receiveImages, Boolean realtime);

        /// <summary>
        /// Установка скорости потока кадров.
        /// </summary>
        /// <param name="camHost">Адрес сервера.</param>
        /// <param name="camIndex">Канал сервера.</param>
        /// <param name="speed">Скорость потока</param>
        /// <returns></returns>
        new ErrorCodes setSpeed(HOST camHost, Int32 camIndex, Int32 speed);

        /// <summary>
        /// Проверка поподписки на получение кадров.
        /// </summary>
        /// <param name="camHost">Адрес сервера.</param>
        /// <param name="camIndex">Канал сервера.</param>
        /// <param name="realtime">Признак получения кадров с видеосерверов реального времени.</param>
        /// <param name="subscribed">Признак подписки.</param>
        /// <returns></returns>
        new ErrorCodes alreadySubscribed(HOST camHost, Int32 camIndex, bool realtime, ref Boolean subscribed);

        /// <summary>
        /// Событие возникает при получении полного кадра в формате I420.
        /// </summary>
        new event ImageRecievedHandler ImageRecieved;

        /// <summary>
        /// Событие возникает при получении продолжения кадра.<para/>
        /// отослатьване заявки до сървъра се получават пакети които се бутат обратно по-нагоре и стигат до тук
        /// </summary>
        event VideoDataRecievedHandler VideoDataRecieved;
    }


    /// <summary>
    /// Unsafe because ConvertToColorModel takes raw pointers. Implementers must compile with
    /// /unsafe.
    /// </summary>
    [GuidAttribute("73380B56-9814-48d9-9328-451201BEEFFB"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    unsafe public interface IImageDispatcher3 : IImageDispatcher2
    {
        new ErrorCodes subscribeImage(HOST camHost, Int32 camIndex, Boolean receiveImages, Boolean realtime);

        new ErrorCodes setSpeed(HOST camHost, Int32 camIndex, Int32 speed);

        new ErrorCodes alreadySubscribed(HOST camHost, Int32 camIndex, bool realtime, ref Boolean subscribed);

        new event ImageRecievedHandler ImageRecieved;

        new event VideoDataRecievedHandler VideoDataRecieved;

        /// <summary>
        /// ImageRecieved2 uses a separate delegate type and delivers an ImageInfo2 in place of an
        /// ImageInfo.
        /// </summary>
        event ImageRecievedHandler2 ImageRecieved2;

        /// <summary>
        /// The caller owns both buffers. The destination must hold at least
        /// CalcBufferSize(destColorModel, height, destPitch) bytes, and false is returned if the
        /// conversion fails.
        /// </summary>
        Boolean ConvertToColorModel(ColorModel sourceColorModel, void* sourceData, int width, int height, int sourcePitch,
                                    ColorModel destColorModel, void* detsData, int destPitch);

        /// <summary>
        /// The size depends on the color model, the height and the row pitch. The width is not a
        /// parameter.
        /// </summary>
        int CalcBufferSize(ColorModel colorModel, int height, int pitch);
    }


    /// <summary>
    /// Adds Decoding for the current subscription. All earlier members are redeclared so that the
    /// vtable stays complete.
    /// </summary>
    [GuidAttribute("04845D02-9680-4D38-9E0C-18261E52B0EF"),
    ComVisible(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    unsafe public interface IImageDispatcher4 : IImageDispatcher3
    {
        new ErrorCodes subscribeImage(HOST camHost, Int32 camIndex, Boolean receiveImages, Boolean realtime);

        new ErrorCodes setSpeed(HOST camHost, Int32 camIndex, Int32 speed);

        new ErrorCodes alreadySubscribed(HOST camHost, Int32 camIndex, bool realtime, ref Boolean subscribed);

        new event ImageRecievedHandler ImageRecieved;

        new event VideoDataRecievedHandler VideoDataRecieved;

        new event ImageRecievedHandler2 ImageRecieved2;

        new Boolean ConvertToColorModel(ColorModel sourceColorModel, void* sourceData, int width, int height, int sourcePitch,
                                    ColorModel destColorModel, void* detsData, int destPitch);

        new int CalcBufferSize(ColorModel colorModel, int height, int pitch);

        /// <summary>
        /// Получить/установить режим декодирования для текущей подписки.
        /// </summary>
        Boolean Decoding { get; set; }
    }


    /// <summary>
    /// Adds Stretch, which works on managed byte arrays and not on pointers.
    /// </summary>
    [GuidAttribute("F708D8E3-7532-4B37-B80B-D8FC2FA5D135"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    unsafe public interface IImageDispatcher5 : IImageDispatcher4
    {
        new ErrorCodes subscribeImage(HOST camHost, Int32 camIndex, Boolean receiveImages, Boolean realtime);

        new ErrorCodes setSpeed(HOST camHost, Int32 camIndex, Int32 speed);

        new ErrorCodes alreadySubscribed(HOST camHost, Int32 camIndex, bool realtime, ref Boolean subscribed);

        new event ImageRecievedHandler ImageRecieved;

        new event VideoDataRecievedHandler VideoDataRecieved;

        new event ImageRecievedHandler2 ImageRecieved2;

        new Boolean ConvertToColorModel(ColorModel sourceColorModel, void* sourceData, int width, int height, int sourcePitch,
                                    ColorModel destColorModel, void* detsData, int destPitch);

        new int CalcBufferSize(ColorModel colorModel, int height, int pitch);

        new Boolean Decoding { get; set; }

        /// <summary>
        /// Scales from width by height to newWidth by newHeigth. dstBuffer must be large enough for
        /// the new size in the given color model.
        /// </summary>
        Boolean Stretch(int width, int height, int sourcePitch, ColorModel colorModel, byte[] sourceData, int newWidth, int newHeigth, byte[] dstBuffer);
    }


    /// <summary>
    /// Adds SetSubstream.
    /// </summary>
    [GuidAttribute("866A1A53-C25F-4732-A535-65D9E8EE1522"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    unsafe public interface IImageDispatcher6 : IImageDispatcher5
    {
        new ErrorCodes subscribeImage(HOST camHost, Int32 camIndex, Boolean receiveImages, Boolean realtime);

        new ErrorCodes setSpeed(HOST camHost, Int32 camIndex, Int32 speed);

        new ErrorCodes alreadySubscribed(HOST camHost, Int32 camIndex, bool realtime, ref Boolean subscribed);

        new event ImageRecievedHandler ImageRecieved;

        new event VideoDataRecievedHandler VideoDataRecieved;

        new event ImageRecievedHandler2 ImageRecieved2;

        new Boolean ConvertToColorModel(ColorModel sourceColorModel, void* sourceData, int width, int height, int sourcePitch,
                                    ColorModel destColorModel, void* detsData, int destPitch);

        new int CalcBufferSize(ColorModel colorModel, int height, int pitch);

        new Boolean Decoding { get; set; }

        new Boolean Stretch(int width, int height, int sourcePitch, ColorModel colorModel, byte[] sourceData, int newWidth, int newHeigth, byte[] dstBuffer);

        /// <summary>
        /// The bool? can be true, false or null, so a null is a third choice in addition to the two
        /// flag values.
        /// </summary>
        ErrorCodes SetSubstream(HOST camHost, Int32 camIndex, bool? substream);
    }

    #endregion

    #region IImageDispatcherEvents

    /// <summary>
    /// Dispatch sink for frames. ImageInfo is passed by ref, so the struct is not copied for each
    /// frame.
    /// </summary>
    [GuidAttribute("B72D6479-93E7-4037-9FFD-A86DEF77BA88"),
    ComVisibleAttribute(true)]
    public interface IImageDispatcherEvents
    {
        void ImageRecieved(ref ImageInfo imageInfo);
    }

    /// <summary>
    /// Each events version redeclares the earlier members with new and adds the new event.
    /// </summary>
    [GuidAttribute("F2D1D40E-6A75-47f5-999A-0B883F91FF09"),
    ComVisibleAttribute(true)]
    public interface IImageDispatcher2Events : IImageDispatcherEvents
    {
        new void ImageRecieved(ref ImageInfo imageInfo);

        void VideoDataRecieved(ref VideoDataInfo videoDataInfo);
    }

    /// <summary>
    /// ImageRecieved2 delivers ImageInfo2, so sinks must implement this interface to receive it.
    /// </summary>
    [GuidAttribute("AFE56E7A-703A-4937-82D0-399D8911BB21"),
    ComVisibleAttribute(true)]
    public interface IImageDispatcher3Events : IImageDispatcher2Events
    {
        new void ImageRecieved(ref ImageInfo imageInfo);

        new void VideoDataRecieved(ref VideoDataInfo videoDataInfo);

        void ImageRecieved2(ref ImageInfo2 imageInfo);
    }

    #endregion
}
