/*
 * Wraps a native storage engine, reached through IStorageInterop, for playback and listing of
 * recorded segments. The base reader opens a native handle in its constructor. Derived readers
 * then call init, which subscribes to the folder's add and remove events and registers every
 * existing segment index with the native side. Playback calls (frame reads, direction, rewind,
 * filters) and day listings all use the same handle, while changes to the segment list take the
 * reader's write lock. Destroy releases the handle and detaches from the folder; static helpers
 * read and write the version description file and guess a segment name's format from its
 * characters.
 */
namespace Clients
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    using Domination.Net;

    using NLog;

    using packetParser;

    using vi;
    using vi.Storage;

    using Buffers;

    using Action = System.Action;

    using DWORD = System.UInt32;
    using WORD = System.UInt16;
    using BYTE = System.Byte;
    using BOOL = System.Boolean;


    /// <summary>
    /// Holds a native storage handle in Stream. Destroy sets it to zero, and calls that change the
    /// segment list check for zero under syncRoot before reaching the native side.
    /// </summary>
    public abstract class StorageReader : IStorageReader
    {
        /// <summary>The host text names a storage (a folder) rather than a network address.</summary>
        public static bool isStorage(string host) => Domination.Net.Host.TryParse(host) is Domination.Net.FileSystemSource;

        /// <summary>
        /// Created once per reader by the factory in the constructor; every native call goes
        /// through it.
        /// </summary>
        protected IStorageInterop Imp { get; private set; }

        /// <summary>
        /// Byte size of one record from the native day list: day at offset 0, first at 4, last at
        /// 8, a fourth DWORD at 12, a type byte at 16 and a tick count at 17, so 4+4+4+4+1+4 = 21.
        /// The tick count is unaligned, which is why every field is read through a byte offset.
        /// </summary>
        private const int DayRecordSize = 21;
        /// <summary>
        /// Size of one record of a single day's list: six DWORDs (time, source, first, last, index,
        /// tick count) at offsets 0 to 20, plus a type byte at 24, giving 25.
        /// </summary>
        public const int DayRecordSize_32Cams = 25;
        protected IntPtr Stream = new IntPtr(0);
        protected PathString path;
        /// <summary>
        /// Named lock guarding changes to the native segment list and the zeroing of Stream in
        /// Destroy.
        /// </summary>
        protected NamedReaderWriterLock syncRoot;
        private readonly ILogSystem logSystem;

        protected internal IStorageFolder storageFolder;

        #region vars & const

        private const string DescriptionFileName = "description";
        /// <summary>
        /// Characters of a version 1 segment name: lowercase hexadecimal digits.
        /// </summary>
        private const string StorageVersion1Chars = "0123456789abcdef";
        /// <summary>
        /// Characters that mark version 2. The digits repeat here but never count for version 2,
        /// because the version 1 set is checked first.
        /// </summary>
        private const string StorageVersion2ExclusiveChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ`ghijklmnopqrstuvwxyz!#@~";

        #endregion

        #region ctor

        /// <summary>
        /// Only opens the native handle; the segment list is filled later by init, which derived
        /// constructors call after this returns. A StorageCreate result of -2147024882 becomes
        /// OutOfMemoryException, and no other result is checked here.
        /// </summary>
        protected StorageReader(PathString path, IStorageFolder storageFolder, ILogSystem logSystem)
        {
            this.path = path;
            this.storageFolder = storageFolder;
            this.logSystem = logSystem;
            syncRoot = new NamedReaderWriterLock("StorageReader " + path, false);

            Imp = StorageInteropFactory.Create();

            if (Imp.StorageCreate(path.ToString(), ref Stream) == -2147024882)
                throw new OutOfMemoryException("Недостаточно памяти для создания локального хранилища \"" + path + "\"");
        }

        #endregion

        public override string ToString()
        {
            return path.ToString();
        }

        /// <summary>
        /// Called by derived constructors once the base constructor has created the native handle.
        /// </summary>
        protected void init()
        {
            BuildFileList();
        }

        #region BuildFileList

        protected void BuildFileList()
        {
            // файлы добавляются в список в последовательности по времени, так что нам гарантированно дадут список отсортированных по времени файлов
            storageFolder.AddFile += onAddFile;
            storageFolder.RemoveFile += onRemoveFile;

            // A nonzero folder version is sent to the native side before any segment is added.
            // Version 0 sends no settings change.
            if (storageFolder.Version != 0)
            {
                var changeSettings = new StorageSettings { Version = storageFolder.Version };
                Imp.ChangeSettings(Stream, ref changeSettings);
            }

            var stopwatch = Stopwatch.StartNew();

            // Segments are read under the folder's read lock. A segment that fails to add is
            // logged and skipped, so one bad index file does not stop the rest.
            using (var _ = ReadLock.Lock(storageFolder.SyncRoot))
                foreach (var indexFile in storageFolder.Segments.Select(item => item.IndexFile))
                    try
                    {
                        AddSegmentToList(indexFile);
                    }
                    catch (Exception e)
                    {
                        logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.ОшибкаВСистеме, new МаркерИсточника(path, 0, ТипИсточникаEnum.Storage), null));
                    }

            stopwatch.Stop();
        }

        #endregion

        #region список файлов

        /// <summary>
        /// Returns true whenever it does not throw, including when Stream is already zero after
        /// Destroy and nothing is sent. The native result -2147024882 becomes OutOfMemoryException
        /// and -2147024809 becomes ArgumentException; other values are ignored.
        /// </summary>
        protected bool AddSegmentToList(StorageIndexFileName indexFile)
        {
            int Result = 0;
            using (WriteLock.Lock(syncRoot))
                if (Stream != IntPtr.Zero)
                    Result = Imp.StorageAddSegmentToList(Stream, indexFile.ToString(), indexFile.FileName, indexFile.Version);

            if (Result == -2147024882)
                throw new OutOfMemoryException("Недостаточно памяти чтобы прочитать элемент хранилища");

            if (Result == -2147024809)
                throw new ArgumentException("Файл \"" + indexFile + "\" не являеся элеменом хранилища.");

            return true;
        }

        /// <summary>
        /// Folder event handler. Errors are logged instead of thrown, so an exception does not
        /// propagate back to the folder that raised the event.
        /// </summary>
        protected void onAddFile(StorageIndexFileName fullFileName, PathString storagePath)
        {
            try
            {
                AddSegmentToList(fullFileName);
            }
            catch (Exception e)
            {
                logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.ОшибкаВСистеме, new МаркерИсточника(path, 0, ТипИсточникаEnum.Storage), null));
            }
        }

        /// <summary>
        /// Removes the segment by its full index file name; this is skipped once Destroy has zeroed
        /// Stream.
        /// </summary>
        protected void onRemoveFile(StorageIndexFileName fullFileName, PathString storagePath)
        {
            using (WriteLock.Lock(syncRoot))
                if (Stream != IntPtr.Zero)
                    Imp.StorageRemoveSegmentFromList(Stream, fullFileName.ToString());
        }

        #endregion

        #region Destroy

        /// <summary>
        /// Zeroing Stream under the write lock makes later add and remove handlers skip their
        /// native calls. The handlers are also detached and storageFolder is cleared, so a second
        /// call only sets Stream to zero again.
        /// </summary>
        public void Destroy()
        {
            using (WriteLock.Lock(syncRoot))
            {
                if (Stream != IntPtr.Zero)
                    Imp.StorageDestroy(Stream);
                Stream = IntPtr.Zero;
            }

            if (storageFolder != null)
            {
                storageFolder.AddFile -= onAddFile;
                storageFolder.RemoveFile -= onRemoveFile;
                storageFolder = null;
            }
        }

        #endregion

        #region GetNewFrame

        /// <summary>
        /// Raw native read of the next frame into buffer; the return value is passed through
        /// unchanged.
        /// </summary>
        public int GetNewFrame(byte[] header, ref IntPtr buffer, ref byte stopptr, ref int timeposptr)
        {
            return Imp.StoragePlayerGetNewFrame(Stream, header, ref buffer, ref stopptr, ref timeposptr);
        }

        /// <summary>
        /// Wraps the raw read with a null header and turns its result into a packet.
        /// </summary>
        public TPacket GetNewFrame(ref byte stop)
        {
            var p = IntPtr.Zero;
            byte stopptr = 0;
            int timepos = 0;
            int ret = 0;
            TPacket r = null;
            ret = GetNewFrame(null, ref p, ref stopptr, ref timepos);
            stop = stopptr;

            // A positive result is the frame size in bytes, copied out of native memory into a new
            // managed array.
            if (ret > 0)
            {
                var a = new byte[ret];
                Marshal.Copy(p, a, 0, ret);
                r = new TPacket(a, ret);
            }
            else
            {
                // Zero or negative yields a ptPlayerPos packet holding timepos as 4 bytes, and a
                // negative result also forces stop to 1. For example, ret = -1 with timepos = 5000
                // gives a packet of BitConverter.GetBytes(5000) and stop = 1.
                if (ret < 0)
                    stop = 1;
                r = new TPacket(BitConverter.GetBytes(timepos), 0, EPacketType.ptPlayerPos);
            }
            return r;
        }

        #endregion

        #region SetDirection

        public void SetDirection(SByte direction)
        {
            Imp.StoragePlayerSetDirection(Stream, direction);
        }

        #endregion

        #region Rewind

        public void Rewind(int timepos)
        {
            Imp.StoragePlayerRewind(Stream, timepos);
        }

        #endregion

        #region фильтры

        #region SetFilter

        /// <summary>
        /// The filter is converted to its 32-camera form before being passed, so the native side
        /// receives that layout.
        /// </summary>
        public void SetFilter(ref SStorageFilter filter)
        {
            var storageFilter32 = filter.ToStorage32CamsVersion();
            Imp.StoragePlayerSetFilter(Stream, ref storageFilter32);
        }

        #endregion

        #region GetDaysList

        /// <summary>
        /// Clears daysList and refills it under the list's own lock. On the out-of-memory result
        /// the list is left empty. Integer division drops a trailing partial record, so 50 bytes
        /// give 2 records of 21 and the last 8 bytes are ignored. Every day record gets the fixed
        /// source value 300.
        /// </summary>
        public unsafe void GetDaysList(StorageItemRecordCollection daysList)
        {
            using (WriteLock.Lock(daysList.Lock))
            {
                daysList.Clear();

                byte* pRecords;
                int recordsSizeInBytes = 0;

                if (Imp.StorageGetDaysList(Stream, &pRecords, ref recordsSizeInBytes) == -2147024882)
                    throw new OutOfMemoryException("Ошибка получения списка записей дней : Недостаточно памяти.");

                var recordsCount = recordsSizeInBytes / StorageReader.DayRecordSize;

                for (int i = 0; i < recordsCount; i++)
                {
                    var day = (int)*(DWORD*)(&pRecords[i * StorageReader.DayRecordSize]);
                    var first = (uint)*(DWORD*)(&pRecords[i * StorageReader.DayRecordSize + 4]);
                    var last = (uint)*(DWORD*)(&pRecords[i * StorageReader.DayRecordSize + 8]);
                    var z = (uint)*(DWORD*)(&pRecords[i * StorageReader.DayRecordSize + 12]);
                    var type = (BYTE)pRecords[i * StorageReader.DayRecordSize + 16];
                    var tickCount = (uint)*(DWORD*)(&pRecords[i * StorageReader.DayRecordSize + 17]);

                    daysList.Add(new StorageItemRecord(day, 300, first, last, z, type, tickCount));
                }
            }
        }

        /// <summary>
        /// Returns a nonzero native result as it is, leaving dayList cleared and empty. Otherwise
        /// it fills the list from records of 25 bytes and returns 0.
        /// </summary>
        public unsafe int GetSpecificDayList(int dayIndex, ref StorageItemRecordCollection dayList)
        {
            using (WriteLock.Lock(dayList.Lock))
            {
                dayList.Clear();

                byte* pRecords;
                int recordsSizeInBytes = 0;

                var rez = Imp.StorageGetDayList(Stream, &pRecords, dayIndex, ref recordsSizeInBytes);
                if (rez != 0)
                    return rez;

                var recordsCount = recordsSizeInBytes / StorageReader.DayRecordSize_32Cams;

                for (int i = 0; i < recordsCount; i++)
                {
                    var pStart = &pRecords[i * StorageReader.DayRecordSize_32Cams];

                    var time = (int)*(DWORD*)(pStart);
                    var source = (int)*(DWORD*)(pStart + 4);
                    var first = (uint)*(DWORD*)(pStart + 8);
                    var last = (uint)*(DWORD*)(pStart + 12);
                    var index = (uint)*(DWORD*)(pStart + 16);
                    var tickCount = (uint)*(DWORD*)(pStart + 20);
                    var type = *(pStart + 24);

                    // A source of 0 is replaced by 300, the same value GetDaysList gives every day
                    // record.
                    dayList.Add(new StorageItemRecord(time, source == 0 ? 300 : source, first, last, index, type, tickCount));

                }
            }

            return 0;
        }

        #endregion

        public void SetFilter2(ref byte[] ptr)
        {
            Imp.StoragePlayerSetFilter2(Stream, ref ptr);
        }
        #endregion

        /// <summary>
        /// Reads the description file in the storage folder. A leading uint of at least 1 is
        /// followed by the version, which is returned; a leading 0 throws. A file written by
        /// WriteVersion holds 1 then 2, so this returns 2. A missing or too short file surfaces as
        /// the FileStream or BinaryReader exception.
        /// </summary>
        public static uint ReadVersion(PathString path)
        {
            using (var f = new FileStream(Path.Combine(path.ToString(), DescriptionFileName), FileMode.Open, FileAccess.Read))
            {
                var r = new BinaryReader(f);
                if (r.ReadUInt32() >= 1)
                    return r.ReadUInt32();
            }
            throw new Exception("Файл \"description\" имеет неверный формат.");
        }

        /// <summary>
        /// Writes the header value 1 and version 2 as two 4-byte values at the start of the
        /// description file, creating the file if it does not exist.
        /// </summary>
        public static void WriteVersion(string path)
        {
            using (var f = new FileStream(Path.Combine(path, DescriptionFileName), FileMode.OpenOrCreate, FileAccess.Write))
            {
                var writer = new BinaryWriter(f);
                writer.Write((uint)1);
                writer.Write((uint)2);
            }
        }

        /// <summary>Versions DetectStorageVersion tells apart (0: not a segment name of either).</summary>
        public const uint STORAGE_VERSION_1 = 1;
        public const uint STORAGE_VERSION_2 = 2;

        /// <summary>
        /// The last character is not scanned. Any character outside both sets returns 0; otherwise
        /// a version 2 character wins over version 1. For example, "0a9f_" scans "0a9f", all
        /// version 1 characters, and returns 1, while "0aG1_" returns 2 because G is only in the
        /// second set. An empty name gives len -1, so the loop is skipped and 0 is returned.
        /// </summary>
        public static uint DetectStorageVersion(string fileName)
        {
            var v1 = false;
            var v2 = false;
            var error = false;

            var len = fileName.Length - 1;

            if (len == 260)      // для совместимости с файлами версии 0, у которых max длина имени файла 260.
                return 0;

            for (var i = 0; i < len; i++)
                if (StorageVersion1Chars.IndexOf(fileName[i]) >= 0) v1 = true;
                else if (StorageVersion2ExclusiveChars.IndexOf(fileName[i]) >= 0) v2 = true;
                else { error = true; break; }

            if (error) return 0;
            if (v2) return 2;
            if (v1) return 1;
            return 0;
        }

        /// <summary>
        /// Calls are compiled only when LOCALSERVERLOG is defined; otherwise they are removed
        /// together with the evaluation of their argument.
        /// </summary>
        [Conditional("LOCALSERVERLOG")]
        void log(string msg)
        {
            nlog.Debug("[" + path + "] " + msg);
        }

        private static readonly Logger nlog = LogManager.GetCurrentClassLogger();
    }

    public class FolderStorageReader : StorageReader
    {
        #region ctor

        public FolderStorageReader(PathString path, IStorageFolder storageFolder, ILogSystem logSystem)
            : base(path, storageFolder, logSystem)
        {
            init();
        }

        #endregion

        /// <summary>
        /// Обход всех записей в хранилище. Фильтр не применяется. Не затрагивает внутреннее состояние объектов.
        /// </summary>
        /// <param name="path">Путь к Storage</param>
        /// <param name="действиеСзаписью">Действие с параметрами записи. Если посетитель возвращает false, работа заканчивается</param>
        /// <param name="logSystem"></param>
        public static void обходЗаписей(PathString path, Func<StorageSegmentFilesInfo, bool> действиеСзаписью, ILogSystem logSystem)
        {
            // Turns a file path into segment info with no further file details. A name that
            // StorageIndexFileName rejects is logged and yields null, which the query below
            // filters out.
            Func<string, StorageSegmentFilesInfo> createIndexFile = file =>
            {
                try
                {
                    return new StorageSegmentFilesInfo(new StorageIndexFileName(file), null, null);
                }
                catch (Exception e)
                {
                    logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.ОшибкаВСистеме, null, null));
                }
                return null;
            };

            // Only files in the top folder whose names end in an underscore are taken. OrderBy
            // buffers every parsed file before the first visit, so all names are parsed and sorted
            // by time index even if the visitor stops at the first one.
            var files = Directory.EnumerateFiles(path.ToString(), "*_")
                .Select(file => createIndexFile(file))
                .Where(item => item != null)
                .OrderBy(item => item.IndexFile.TimeIndex);

            foreach (var item in files)
            {
                if (!действиеСзаписью(item))
                    break;
            }
        }
    }
}
