/*
 * Appends entries to a per-day text file under the user's application-data folder and echoes each
 * entry to Trace. Public static methods build the entry text and pass it to AddInternal, which
 * lazily creates one shared instance under a lock and hands the text to AddMessage. The file and
 * writer live in static fields shared with subclasses. CloseInstant closes them and drops the
 * instance, and the next call reopens today's file in append mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Alrelin.Extentions.Loging {
    public class Log {
        private static object _s_lockObj = new object();
        protected const string CompanyName = "Torlarex";
        protected const string ProductName = "Domination Auto Common";
        protected string _logDir;
        /// <summary>
        /// Volatile so the unlocked null check in AddInternal reads the latest reference written by
        /// another thread.
        /// </summary>
        private static volatile Log _log;
        private const string TEXT_FORMAT_STR = " {0: -13} : {1}\r\n";
        private const string TEXT_FORMAT_STR_AFTER = " {0: -13} : \r\n{1}";

        protected static FileStream _fs;
        protected static StreamWriter _sw;
        protected static string _path;
        protected string LogDir = "Log";

        protected Log() {
            var strLogDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Example path: <AppData>\Torlarex\Domination Auto Common\Log. LogDir is read here, so
            // a subclass must set it before this constructor runs.
            this._logDir = strLogDirectory + @"\" + "Torlarex" + @"\" + "Domination Auto Common" + @"\" + this.LogDir;

            string sFileName = DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            _path = Path.Combine(this._logDir, sFileName);
            // No file for today means a new day: the log directory is deleted recursively, so only
            // today's files remain; a delete failure, such as the directory not existing yet, is
            // ignored.
            if (!File.Exists(_path)) {
                try {
                    Directory.Delete(_logDir, true);
                } catch { }
                try {
                    Directory.CreateDirectory(this._logDir);
                } catch { }
            }
            // Append mode creates the file if it is absent and keeps entries already written
            // today.
            _fs = File.Open(_path, FileMode.Append, FileAccess.Write);
            _sw = new StreamWriter(_fs);
        }

        protected void Close() {
            if (_sw != null) {
                _sw.Flush();
                _sw.Close();
            }
            if (_fs != null)
                _fs.Close();
            _sw = null;
            _fs = null;
        }

        protected void AddMessage(string message) {
            // When the stream reports it cannot write, it unlocks a range from 0 sized by the
            // message's UTF-16 byte count plus the current file length.
            if (!_fs.CanWrite) {
                var asd = new UnicodeEncoding().GetByteCount(message) + _fs.Length;
                _fs.Unlock(0, asd);
            }
            _sw.WriteLine(message);
            // Flushing after every message puts each entry on disk before the call returns.
            _sw.Flush();
        }

        /// <summary>
        /// Counts the assembly version's Build number as days after the base date; Build 10 gives
        /// ten days after it.
        /// </summary>
        protected static DateTime BuidDate {
            get {
                var ver = Assembly.GetExecutingAssembly().GetName().Version;
                var buildDate = new DateTime(2000, 1, 1);
                buildDate = buildDate.AddDays(ver.Build);

                return buildDate;
            }
        }

        protected static string GetLogEntry() {
            // {0:F} is the full date-and-time pattern and {1:D} the long date pattern.
            return string.Format("{0:F}. Build : {1:D}", DateTime.Now, BuidDate);
        }

        public static void Add(string message) {
            AddInternal(message, true);
        }

        public static void AddString(string message) {
            AddInternal(message, false);
        }

        public static void Add(object ob) {
            try {
                if (ob != null)
                    Add(ob.ToString());
                else
                    Add("NULL");
            } catch (Exception ex) {
                // A throwing ToString is recorded as an exception entry instead of reaching the
                // caller.
                AddLog(ex);
            }
        }

        /// <summary>
        /// Double-checked locking on a volatile field creates the writer only once; the write
        /// itself is under the lock too, and reopens the writer if it was closed meanwhile.
        /// </summary>
        private static void AddInternal(string message, bool withStackTrace) {
            // Every exception is swallowed, so a logging failure never disturbs the caller.
            try {
                if (_log == null) {
                    lock (_s_lockObj) {
                        if (_log == null)
                            _log = new Log();

                    }
                }
                var sb = new StringBuilder();
                sb.Append(String.Format(TEXT_FORMAT_STR, "Log Entry", GetLogEntry()));
                sb.Append(message);
                if (withStackTrace) {
                    sb.Append(Environment.NewLine);
                    // A null reason adds no reason line; the captured stack includes the logging
                    // methods' own frames.
                    sb.Append(GetStackTrace(null));
                }
                // Each entry ends with a dashed separator line.
                sb.Append("\r\n----------------------");

                lock (_s_lockObj) {
                    if (_log == null)
                        _log = new Log();
                    _log.AddMessage(sb.ToString());
                }
                // Trace output is made after the lock is released.
                Trace.WriteLine(sb);
            } catch
                (Exception) {
            }
        }

        public static void AddLog(Exception ex, string addDescription) {
            if (ex != null) {
                var sb = new StringBuilder();
                // Newlines in the message become "; " so it fits one labelled line, while the
                // stack trace is written below its label.
                sb.Append(String.Format(TEXT_FORMAT_STR, "Исключение", ex.Message.Replace("\r\n", "; ")));
                sb.Append(String.Format(TEXT_FORMAT_STR, "Тип", ex.GetType()));
                if (addDescription != null) {
                    sb.Append(String.Format(TEXT_FORMAT_STR, "Описание", addDescription));
                }
                sb.Append(String.Format(TEXT_FORMAT_STR_AFTER, "Стек вызова", ex.StackTrace));

                AddInternal(sb.ToString(), false);
                return;
            }
            // With a null exception, the current call stack is logged instead, using the
            // description as the reason when one is given.
            if (addDescription != null) {
                AddToLogStackTrace(String.Format("Перехвачено исключение, равное null: {0}", addDescription));
                return;
            }
            AddToLogStackTrace("Перехвачено исключение, равное null");
        }

        public static void AddLog(Exception ex) {
            AddLog(ex, null);
        }

        public static StringBuilder GetStackTrace(string reason) {
            var st = new StackTrace();

            var sb = new StringBuilder();

            if (reason != null) {
                sb.Append(String.Format(TEXT_FORMAT_STR, "Причина", reason));
            }
            sb.Append(String.Format(TEXT_FORMAT_STR_AFTER, "Стек вызова", st));
            return sb;
        }

        public static void AddToLogStackTrace(string reason) {
            var sb = GetStackTrace(reason);

            AddInternal(sb.ToString(), false);
        }

        /// <summary>
        /// The outer check skips the lock when nothing is open; after closing, the next write
        /// creates a new instance and reopens today's file.
        /// </summary>
        public static void CloseInstant() {
            if (_log != null) {
                lock (_s_lockObj) {
                    if (_log != null) {
                        _log.Close();
                        _log = null;
                    }
                }
            }
        }
    }
}
