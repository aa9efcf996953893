/*
 * Writes media buffers into native storage through IStorageInterop and reports each new segment
 * file to subscribers. The constructor opens the native handle, optionally sets a new-file delay
 * and writes the version description file. Writes, callback registration and Destroy serialize on
 * SyncRoot, while the subscriber list has its own lock. Once Destroy runs or a native write fails,
 * WriteEnabled stays false and later writes return false. The native side calls back with a file
 * name, which is turned into segment info and passed to a snapshot of the subscribers.
 */
namespace Clients
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;

    using Domination.Net;

    using NLog;

    using vi;
    using vi.Storage;

    using Buffers;

    using Action = System.Action;
    using DWORD = System.UInt32;
    using WORD = System.UInt16;
    using BYTE = System.Byte;
    using BOOL = System.Boolean;

    public class StorageWriter
    {
        readonly PathString path;
        public PathString Path { get { return path; } }

        /// <summary>
        /// The value is passed as the native writer index by Write(WriterType, TBuffer) and comes
        /// back in the file-created callback.
        /// </summary>
        public enum WriterType
        {
            Player = 0, 
            Realtime = 1
        }

        /// <summary>
        /// Guards native calls on Stream, together with WriteEnabled and disposed.
        /// </summary>
        private readonly NamedObject SyncRoot = new NamedObject("StorageWriter.SyncRoot");

        #region события FileCreated
        private uint FLastFrameTime;

        public uint LastFrameTime 
        { 
            get { return FLastFrameTime; } 
            set { FLastFrameTime = value; } 
        }

        /// <summary>
        /// Keeps the delegate handed to the native side referenced, so the garbage collector does
        /// not reclaim it while native code may still call it.
        /// </summary>
        private FileCreatedCallback FileCreatedCopyToProtectFromGC = null;
        private readonly List<Action<StorageSegmentFilesInfo, PathString, WriterType>> fileCreatedEvents;
        private readonly NamedObject fileCreatedEvents_SyncRoot;

        public event Action<StorageSegmentFilesInfo, PathString, WriterType> FileCreated // эту функцию должен быть потокобезопасной
        {
            // Ignored after Destroy, and a handler already in the list is not added twice. The
            // native callback is set again on each successful add. That happens under SyncRoot,
            // with disposed checked once more, because Destroy may run between the two locks.
            add
            {
                if (disposed)
                    return;

                using (TimedLock.Lock(fileCreatedEvents_SyncRoot))
                {
                    if (fileCreatedEvents.Contains(value))
                        return;

                    fileCreatedEvents.Add(value);
                }

                if (fileCreatedEvents.Count > 0)
                {
                    using (TimedLock.Lock(SyncRoot))
                    {
                        if (disposed)
                            return;

                        FileCreatedCopyToProtectFromGC = OnFileCreated;
                        imp.SetFileCreatedCallback(Stream, FileCreatedCopyToProtectFromGC);
                    }
                }
            }
            // The native callback is cleared only when the last handler leaves. After Destroy the
            // list is still updated, but no native call is made.
            remove
            {
                bool needUnregister;
                using (TimedLock.Lock(fileCreatedEvents_SyncRoot))
                {
                    fileCreatedEvents.Remove(value);
                    needUnregister = fileCreatedEvents.Count == 0;
                }

                if (disposed)
                    return;

                if (needUnregister)
                {
                    using (TimedLock.Lock(SyncRoot))
                        imp.SetFileCreatedCallback(Stream, null);
                    FileCreatedCopyToProtectFromGC = null;
                }
            }
        }

        /// <summary>
        /// Runs when the native side reports a file. The UTF-16 name gets an underscore appended to
        /// form the index file name, and a name that fails to parse is logged and dropped.
        /// </summary>
        void OnFileCreated(IntPtr fileName, WriterType writer)
        {
            var fileNameString = Marshal.PtrToStringUni(fileName);
            StorageIndexFileName fullFileName;

            try
            {
                fullFileName = new StorageIndexFileName(fileNameString + "_");
            }
            catch (Exception e)
            {
                Debug.WriteLine("Ошибка обработки результата экспорта в \"" + path + "\" : имя файла \"" + fileNameString + "\" некорректно : " + e.Message);
                logSystem.log_добавитьСобытие(new Событие(@"Ошибка " + e.Message, ТипСобытияEnum.ОшибкаВСистеме, null, null));
                return;
            }

            var fullFileInfo = StorageSegmentFilesInfo.Create(fullFileName, fileInfoHelper.GetFileSize);

            // Handlers are copied under the list lock and invoked outside it, so a handler may add
            // or remove handlers without altering the loop in progress.
            Action<StorageSegmentFilesInfo, PathString, WriterType>[] fileCreatedEventsCopy;
            using (TimedLock.Lock(fileCreatedEvents_SyncRoot))
                fileCreatedEventsCopy = fileCreatedEvents.ToArray();

            foreach (var item in fileCreatedEventsCopy)
                item.Invoke(fullFileInfo, path, writer);
        }
        #endregion

        bool WriteEnabled = true;

        IntPtr Stream = new IntPtr(0);
        ILogSystem logSystem;
        /// <summary>
        /// Set after the first result of 1 from StorageWrite, so that case is logged only once per
        /// writer.
        /// </summary>
        bool сообщалиОбНеизвестномPacketType;
        private bool disposed;

        private IStorageInterop imp;
        private FileInfoHelper fileInfoHelper;

        /// <summary>
        /// An empty path throws before any native resource is created. A newFileDelay of 0 sends no
        /// settings change. A failure to write the version file is logged and construction goes on.
        /// </summary>
        public StorageWriter(PathString path, ILogSystem logSystem, uint newFileDelay = 0)
        {
            if (string.IsNullOrEmpty(path.ToString()))
                throw new ArgumentException("Путь задан неверно.", "path");

            this.path = path;
            this.logSystem = logSystem;

            imp = StorageInteropFactory.Create();
            fileInfoHelper = new FileInfoHelper(logSystem);

            if (imp.StorageCreate(path.ToString(), ref Stream) == -2147024882)
                throw new OutOfMemoryException("Недостаточно памяти для создания локального хранилища \"" + path + "\"");

            if (newFileDelay != 0)
            {
                var changeSettings = new StorageSettings {NewFileDelay = newFileDelay};
                imp.ChangeSettings(Stream, ref changeSettings);
            }

            try
            {
                StorageReader.WriteVersion(path.ToString());
            }
            catch (Exception ex)
            {
                var exceptionMessage = "Ошибка записи информации о версии хранилища " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(exceptionMessage, ТипСобытияEnum.ОшибкаВСистеме, null, null));
            }

            fileCreatedEvents = new List<Action<StorageSegmentFilesInfo, PathString, WriterType>>();
            fileCreatedEvents_SyncRoot = new NamedObject(path + ".fileCreatedEvents_SyncRoot");
        }

        public override string ToString()
        {
            return path.ToString();
        }

        /// <summary>
        /// Runs once, because later calls see disposed and return. Clearing WriteEnabled makes
        /// every later Write return false. An exception from the native destroy is swallowed so the
        /// subscriber list is still cleared.
        /// </summary>
        public void Destroy()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                if (disposed)
                    return;

                disposed = true;
                WriteEnabled = false;

                try
                {
                    imp.StorageDestroy(Stream);
                    FileCreatedCopyToProtectFromGC = null;
                }
                catch (Exception)
                { }

                fileCreatedEvents.Clear();
            }
        }

        #region Write

        /// <summary>
        /// Returns false when writing is disabled or the native write fails. An empty buffer or
        /// null data is logged and counted as success without a native call.
        /// </summary>
        unsafe private bool Write(int writerIndex, TBuffer Buffer, int source, int time, int msec)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                if (!WriteEnabled)
                    return false;

                var bufferLength = Buffer.DataSize;

                if (bufferLength == 0 || Buffer.buffer == null)
                {
                    log.Debug(ToString() + "[" + writerIndex + "]" + " packetType = " + Buffer.PacketType + ", size = " + bufferLength + ", buffer = " + Buffer.buffer);
                    return true;
                }

                // The three arrays are pinned only for the duration of the native call.
                fixed (BYTE* pHeader = Buffer.pheader, pImageHeader = Buffer.pimageheader, pBuffer = Buffer.buffer)
                {
                    var r = imp.StorageWrite(Stream, writerIndex, pHeader, pImageHeader, source, time, msec, pBuffer, bufferLength);
                    // A negative result disables the writer for good: this write and every later
                    // one return false.
                    if (r < 0)
                    {
                        log.Debug(ToString() + "[" + writerIndex + "]" + " packetType = " + Buffer.PacketType + ", size = " + bufferLength + ", buffer = " + Buffer.buffer + ", result = " + r);
                        WriteEnabled = false;
                        return false;
                    }

                    // A result of 1 means the data type was not recognized and nothing was
                    // written, yet the write still returns true.
                    if (r == 1 && !сообщалиОбНеизвестномPacketType)
                    {
                        сообщалиОбНеизвестномPacketType = true;
                        var message = "Попытка записать в \"" + path + "\" данные неизвестного типа. Данные не записаны. Обновите версию.";
                        logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null, null));
                    }
                }
            }

            return true;
        }

        public bool Write(TBuffer Buffer, int source, int time, int msec)
        {
            return Write(0, Buffer, source, time, msec);
        }

        /// <summary>
        /// Uses writer index 0 (Player), source -1, and zero time and milliseconds.
        /// </summary>
        public bool Write(TBuffer Buffer)
        {
            return Write(0, Buffer, -1, 0, 0);
        }

        /// <summary>
        /// The writer type picks the native writer index; source is -1 and the time values are
        /// zero.
        /// </summary>
        public bool Write(WriterType writer, TBuffer Buffer)
        {
            return Write((int)writer, Buffer, -1, 0, 0);
        }
        #endregion

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
