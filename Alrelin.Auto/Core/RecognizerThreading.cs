/*
 * Moves recognition of a channel's frames off the capture thread using two preallocated buffers.
 * OnAddImage copies an incoming frame into whichever buffer is not being recognized, marks it
 * pending and signals an auto-reset event. The background thread wakes, swaps the pending buffer
 * into the working image and recognizes only every few frames, while a frame arriving with one
 * still pending is dropped. A failure on that thread sets a shared error flag and asks
 * RecognizerControl to restart all recognition threads, and Stop aborts and joins the thread.
 */
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Auto.Controls;
using Alrelin.Auto.Core.Exeptions;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.DominationWrapper;
using Alrelin.Extentions.Loging;
using Domination;
using System.Threading;
using System;

namespace Alrelin.Auto.Core
{
    public class RecognizerThreading : Recognizer
    {
        #region Fields
        /// <summary>
        /// Both buffer locks are static, so frame copies and buffer hand-offs of every channel wait
        /// on the same objects.
        /// </summary>
        private static NamedObject _syncWorkingBuffer = new NamedObject("синхронизация рабочего буфера");
        private static NamedObject _syncBuffer = new NamedObject("синхронизация дополнительного буфера");
        /// <summary>
        /// Held for this channel's recognition, outside _syncBuffer, so a frame's copy does not wait
        /// for it; SetupChannel waits for it, as it replaces the buffers and sizes the recognition reads.
        /// </summary>
        private readonly NamedObject _syncRecognition = new NamedObject("синхронизация распознавания");

        /// <summary>
        /// Sized in SetupChannel; the working image reads one buffer while the other receives the
        /// next frame.
        /// </summary>
        private byte[] _buffer1, _buffer2;
        /// <summary>
        /// Pending buffer: set when a frame arrives and cleared when the recognition thread takes
        /// it.
        /// </summary>
        private byte[] _nextBuffer;
        private ImageInfo2 _workingImage;
        private long _addImageTime;

        private AutoResetEvent Grabbed;
        private Thread _recognThread;
        protected int _count;

        private bool isNeedSaveToDisc;
        #endregion //Fields

        #region Konstructor
        public RecognizerThreading(RecParams param)
            : base(param)
        {
            Grabbed = new AutoResetEvent(false);

            CreateThread();
        }
        #endregion //Konstructor

        #region Private/Protected methods

        private void CreateThread()
        {
            _recognThread = new Thread(() => SafeExecute(Recognize, Handler))
            {
                IsBackground = true,
                Name = "recognize thread"
            };
            _recognThread.Start();
        }
        /// <summary>
        /// Sets the error flag and restarts all recognition threads while holding the shared buffer
        /// lock.
        /// </summary>
        private static void Handler(Exception exception)
        {
            _s_RecognizeErrorThrown = true;
            lock (_syncBuffer)
            {
                RecognizerControl.RestartAllRecognizeThreads();
            }
        }

        /// <summary>
        /// Exceptions other than a thread abort go to Handler; an abort just ends the thread.
        /// </summary>
        private static void SafeExecute(Action test, Action<Exception> handler)
        {
            try
            {
                test.Invoke();
            }
            catch (Exception e)
            {
                if (!(e is ThreadAbortException))
                {
                    Handler(e);
                }
            }
        }

        protected override void SetupChannel(uint sizeX, uint sizeY, ref ImageInfo2 imageInfo)
        {
            // Locks are taken recognition first, then buffer; Recognize never holds both at once,
            // so these two methods cannot wait on each other in a cycle.
            lock (_syncRecognition)
            lock (_syncBuffer)
            {
                base.SetupChannel(sizeX, sizeY, ref imageInfo);

                _workingImage.camHost = imageInfo.camHost;
                _workingImage.camIndex = imageInfo.camIndex;
                _workingImage.colorModel = imageInfo.colorModel;
                _workingImage.height = imageInfo.height;
                _workingImage.width = imageInfo.width;
                _workingImage.pitch = imageInfo.pitch;
                // Both buffers get the codec's buffer size, and the copy in OnAddImage reads that
                // many bytes, so incoming frame data must be at least that long.
                int bufferSize = Codec.GetBufferSize(ref imageInfo);
                _buffer1 = new byte[bufferSize];
                _buffer2 = new byte[bufferSize];

                // Any pending frame is discarded and buffer1 becomes the working buffer, so the
                // next frame goes into buffer2.
                _nextBuffer = null;
                _workingImage.data = _buffer1;
            }
        }

        protected override void OnAddImage(ref ImageInfo2 imageInfo)
        {
            // Drops the frame while an earlier one is still pending.
            if (_nextBuffer != null)
                return;
            _nextBuffer = (_workingImage.data == _buffer1)
                              ? _buffer2
                              : _buffer1;

            _addImageTime = imageInfo.time;

            if (_nextBuffer != null)
            {
                using (TimedLock.Lock(_syncWorkingBuffer))
                {
                    using (TimedLock.Lock(_syncBuffer))
                    {
                        lock (_syncBuffer)
                        {
                            Buffer.BlockCopy(imageInfo.data, 0, _nextBuffer, 0,
                                             _nextBuffer.Length);
                        }
                    }
                }
            }

            // Grabbed is null after Stop, so late frames do not signal a closed event.
            if (Grabbed != null)
            {
                Grabbed.Set();
            }
        }
        
        private void Recognize()
        {
            try
            {
                while (true)
                {
                    if (Grabbed != null)
                    {
                        // Several Set calls before the wait collapse into one wake-up; a wake-up
                        // with nothing pending goes back to waiting.
                        Grabbed.WaitOne();
                    }
                    bool recognize;
                    lock (_syncBuffer)
                    {
                        if (_nextBuffer == null)
                        {
                            continue;
                        }

                        _workingImage.data = _nextBuffer;
                        _workingImage.time = _addImageTime;
                        _nextBuffer = null;
                        // With rec_interval 2, the count runs 0, 1, 2, 3 over four frames, and the
                        // fourth frame is recognized and resets the count, so one frame in every
                        // rec_interval + 2 is recognized.
                        recognize = _count > _recognitionParams.rec_interval;
                        if (recognize)
                        {
                            _count = 0;
                        }
                        else
                        {
                            _count++;
                        }
                    }
                    if (recognize)
                    {
                        lock (_syncRecognition)
                        {
                            RecognizeImageInternal(ref _workingImage, isNeedSaveToDisc);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Завершение потока
            }
        }

        public override void Stop()
        {
            base.Stop();
            Grabbed.Close();
            Grabbed = null;
            // A thread cannot join itself, so when Stop runs on the recognition thread it skips
            // the abort and join.
            if (Thread.CurrentThread != _recognThread)
            {
                _recognThread.Abort();
                _recognThread.Join();
            }
        }
        #endregion //Private/Protected methods
    }
}
