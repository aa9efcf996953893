/*
 * Keeps one file in the application's common data folder open for reading and writing through a
 * single FileStream. That stream is wrapped on demand in either a StreamWriter or a StreamReader.
 * AddString and GetString switch between the two wrappers under a TimedLock on _syncRoot, while
 * Close and DeleteFile tear the stream down. ReadWriteLog gives one lazily created instance bound
 * to a fixed file name, which CloseInstant closes and forgets.
 */
using System.IO;
using Alrelin.AppFramework.Installation;
using Alrelin.AppFramework.Core.Lock;

namespace Alrelin.BL.Utils
{
    public abstract class ReadWriteLFileBase
    {
        private string _fileName;
        /// <summary>
        /// The one stream that both wrappers sit on; it is null after Close until DeleteFile opens
        /// it again.
        /// </summary>
        private FileStream _fs;
        private StreamWriter _sw;
        private StreamReader _sr;
        private NamedObject _syncRoot;
        protected ReadWriteLFileBase(string fileName)
        {
            var dataPath = PathHelper.GetCommonDataPathForThisApp();
            // Only the name part is kept, so the file always lands in the data folder:
            // "logs\\x.log" becomes "x.log".
            fileName = Path.GetFileName(fileName);
            _fileName = Path.Combine(dataPath, fileName);
            // OpenOrCreate keeps any existing content and starts at position 0, so the first
            // GetString on a new object reads from the start of the file.
            _fs = File.Open(_fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            _sw = null;
            _sr = null;
            _syncRoot = new NamedObject("ReadWriteLFileBase");
        }

        protected void Close()
        {
            using (var l = TimedLock.Lock(_syncRoot))
            {
                if (_sw != null)
                {
                    _sw.Close();
                }
                if (_sr != null)
                {
                    _sr.Close();
                }
                _fs.Close();
                _fs = null;
            }
        }

        public void AddString(string message)
        {
            using (var l = TimedLock.Lock(_syncRoot))
            {
                // Closing the other wrapper would also close the shared stream, so it is only
                // dropped when switching from reading to writing, or back.
                if (_sw == null)
                {
                    if (_sr != null)
                    {
                        _sr = null;
                    }
                    _sw = new StreamWriter(_fs);
                }

                _sw.WriteLine(message);
                // Flushing after every line moves the text into the file stream before the lock is
                // released.
                _sw.Flush();
            }
        }

        public string GetString()
        {
            using (var l = TimedLock.Lock(_syncRoot))
            {

                if (_sr == null)
                {
                    if (_sw != null)
                    {
                        // The writer's buffered text has to reach the stream before a reader is
                        // built on top of it.
                        _sw.Flush();
                        _sw = null;
                    }
                    _sr = new StreamReader(_fs);
                }
                // Reads one line from the stream's current position and returns null once the end
                // of the stream is reached.
                return _sr.ReadLine();
            }
        }

        protected void DeleteFile(bool needOpen)
        {
            using (var l = TimedLock.Lock(_syncRoot))
            {
                Close();
                if (File.Exists(_fileName))
                {
                    File.Delete(_fileName);
                }
                if (needOpen)
                {
                    // Clears the writer and reader fields so new wrappers are made on the new stream.
                    _sw = null;
                    _sr = null;
                    _fs = File.Open(_fileName, FileMode.OpenOrCreate);
                }
            }
        }
    }

    public class ReadWriteLog : ReadWriteLFileBase
    {
        public const string logFileName = "_oldFiles.log";

        private ReadWriteLog() : base(logFileName)
        {
        }

        /// <summary>
        /// Guards creating and closing the shared instance; _log is volatile, so the unlocked null
        /// checks see a fully constructed object.
        /// </summary>
        private static object _lockObj = new object();
         
        private static volatile ReadWriteLog _log;

        public static ReadWriteLog OldFilesInstance
        {
            get
            {
                if (_log == null)
                {
                    lock (_lockObj)
                    {
                        if (_log == null)
                        {
                            _log = new ReadWriteLog();
                        }
                    }
                }

                return _log;
            }
        }

        public static void CloseInstant()
        {
            if (_log != null)
            {
                lock (_lockObj)
                {
                    if (_log != null)
                    {
                        _log.Close();
                        // Clearing the field makes the next OldFilesInstance call open the file
                        // again.
                        _log = null;
                    }
                }
            }

        }
    }
}
