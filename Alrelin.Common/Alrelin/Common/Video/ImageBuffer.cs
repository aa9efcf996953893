/*
 * Double-buffers camera frames between the code that delivers them and the drawing pass. AddImage
 * copies a frame into whichever of two byte arrays is not the working image and marks it pending.
 * DrawImageInfo promotes the pending array to the working image and converts it to RGB on a locked
 * DirectX surface. The caller holds WorkingLock around that conversion, and AddImage takes the
 * same lock, so a new frame waits while one is converted.
 */
using System;
using System.Xml.Serialization;
using Domination;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Extentions.Loging;
using Alrelin.DominationWrapper;
using Alrelin.Common.Core;
using Alrelin.Common.Video.DirectX;

namespace Alrelin.Common.Video
{
    /// <summary>
    /// Frame size as last seen by the buffer; width 0 means no frame since construction or FreeMem.
    /// </summary>
    public struct ImageBufferParam
    {
        public readonly int Width;
        public readonly int Height;
        public ImageBufferParam(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public bool BuffIsInic()
        {
            return Width != 0;
        }
    }
    public class ImageBuffer
    {
        NamedObject _syncWorkingBuffer;
        NamedObject _syncBuffer;

        byte[] _buffer1;
        byte[] _buffer2;

        /// <summary>
        /// Array holding a frame not yet drawn, or null when none is pending; when set, it is the
        /// array _workingImage.data does not point to.
        /// </summary>
        byte[] _nextBuffer;

        int _width;
        int _height;
        ColorModel _colorModel;
       
        ImageInfo2 _workingImage;

        /// <summary>
        /// Time of the pending frame, copied to the working image when it is promoted.
        /// </summary>
        long _addImageTime;

        public ImageBuffer()
        {
            _syncWorkingBuffer = new NamedObject("синхронизация рабочего буфера");
            _syncBuffer = new NamedObject("синхронизация дополнительного буфера");
            _width = _height = 0;
        }

        public ImageBufferParam GetInicParam()
        {
            return new ImageBufferParam(_width, _height);
        }

        //Выделение памяти
        void Inicialize(ref ImageInfo2 imageInfo)
        {
            // Allocates two arrays of the size the codec reports for this format and points the
            // working image at the first, which holds no picture until the first swap.
            using (TimedLock.Lock(_syncWorkingBuffer))
            {
                using (TimedLock.Lock(_syncBuffer))
                {
                    _workingImage.camHost = imageInfo.camHost;
                    _workingImage.camIndex = imageInfo.camIndex;
                    _workingImage.colorModel = imageInfo.colorModel;
                    _workingImage.height = imageInfo.height;
                    _workingImage.width = imageInfo.width;
                    _workingImage.pitch = imageInfo.pitch;

                    int size = Codec.GetBufferSize(ref imageInfo);

                    _buffer1 = new byte[size];
                    _buffer2 = new byte[size];
                    _nextBuffer = null;

                    _workingImage.data = _buffer1;

                    _width = imageInfo.width;
                    _height = imageInfo.height;
                    _colorModel = imageInfo.colorModel;
                }
            }
        }
        //Очистка памяти
        public void FreeMem()
        {
            // Zero width makes GetInicParam report an uninitialized buffer and forces the next
            // AddImage to reallocate.
            using (TimedLock.Lock(_syncWorkingBuffer))
            {
                using (TimedLock.Lock(_syncBuffer))
                {
                    _buffer1 = null;
                    _buffer2 = null;
                    _nextBuffer = null;
                    _width = _height = 0;
                }
            }
        }
        //Добавление информации об изображении
        public void AddImage(ref ImageInfo2 imageInfo)
        {
            using (TimedLock.Lock(_syncWorkingBuffer))
            {
                using (TimedLock.Lock(_syncBuffer))
                {
                    // A change in width, height or color model reallocates both arrays and
                    // discards any pending frame.
                    if (_width != imageInfo.width || _height != imageInfo.height || _colorModel != imageInfo.colorModel)
                        Inicialize(ref imageInfo);

                    // A frame is still waiting to be drawn: the new one is dropped, so the older
                    // pending frame is kept until DrawImageInfo takes it.
                    if (_nextBuffer != null)
                        return
                            ;

                    if (_workingImage.data == _buffer1)
                        _nextBuffer = _buffer2;
                    else
                        _nextBuffer = _buffer1;

                    _addImageTime = imageInfo.time;
                    // Copies the codec's buffer size, so imageInfo.data must hold at least that
                    // many bytes or BlockCopy throws.
                    Buffer.BlockCopy(imageInfo.data, 0, _nextBuffer, 0, _nextBuffer.Length);
                }
            }
        }

        public NamedObject WorkingLock()
        {
            return _syncWorkingBuffer;
        }

        /// <summary>
        /// The caller must hold WorkingLock and unlock surf afterwards, as RealDraw does. Only the
        /// hand-over takes the buffer lock; with nothing pending, the same working frame is
        /// converted again.
        /// </summary>
        public unsafe LockedData DrawImageInfo(Surface surf)
        {
            //Перекачка буфера
            using (TimedLock.Lock(_syncBuffer))
            {
                if (_nextBuffer != null)
                {
                    _workingImage.data = _nextBuffer;
                    _workingImage.time = _addImageTime;
                    _nextBuffer = null;
                }
            }

            LockedData lockedData = surf.Lock();
            Codec.ConvertToRGB(ref _workingImage, lockedData.Data.ToPointer(), lockedData.Pitch);

            return lockedData;
        }
    }
}
