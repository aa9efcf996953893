/*
 * Appends timestamped entries to one trace file in the application's common data folder, through a
 * lazily created process-wide instance. The public static methods format a message, optionally
 * with the current call stack or an exception's details, and all funnel into AddInternal.
 * AddInternal creates the instance under a lock, writes and flushes the entry, and echoes it to
 * Trace. CloseInstant releases the file and clears the instance, so the next write reopens the
 * file in append mode.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using Alrelin.AppFramework.Installation;
using Alrelin.AppFramework.Utils.OS;
using Microsoft.Win32.SafeHandles;

namespace Alrelin.AppFramework
{
    /// <summary>
    /// Логирование событий в файле
    /// </summary>
    public class Log
    {
                const string logFileName = "_trace.log";
        /// <summary>
        /// One label/value line ending in CRLF; the AFTER variant puts the value on the following
        /// line with no trailing newline, which suits multi-line stack traces.
        /// </summary>
        const string TEXT_FORMAT_STR = " {0: -13} : {1}\r\n";
        const string TEXT_FORMAT_STR_AFTER = " {0: -13} : \r\n{1}";

        FileStream _fs;
        StreamWriter _sw;

        /// <summary>
        /// Guards creation, every write and closing, so entries from several threads never
        /// interleave in the file.
        /// </summary>
        static object _s_lockObj = new object();
        /// <summary>
        /// Volatile so the unlocked null checks in AddInternal and CloseInstant see an instance
        /// published by another thread.
        /// </summary>
        static volatile Log _log = null;


        Log()
        {
            string fileName = PathHelper.GetCommonDataPathForThisApp();
            fileName = Path.Combine(fileName, logFileName);

            // Append keeps earlier entries; any failure here surfaces inside AddInternal's catch
            // and the entry is dropped.
            _fs = File.Open(fileName, FileMode.Append, FileAccess.Write);
            _sw = new StreamWriter(_fs);
        }

        void Close()
        {
            // Flushes before closing so buffered text reaches the file; the nulled fields make
            // this instance unusable, which is why CloseInstant also drops the reference.
            _sw.Flush();
            _sw.Close();
            _fs.Close();
            _sw = null; 
            _fs = null; 
        }

        void AddMessage(string message)
        {
            _sw.WriteLine(message);
            // Flushing after every entry puts the text on disk even if the process ends without
            // CloseInstant.
            _sw.Flush();
        }

        static DateTime BuidDate
        {
            get
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                Version verInfo = asm.GetName().Version;
                DateTime buildDate = new DateTime(2000, 1, 1);
                // The version's build number is read as a day count from the base date, e.g. build
                // 100 gives the date 100 days later.
                buildDate = buildDate.AddDays(verInfo.Build);

                return buildDate;
            }
        }

        static string GetLogEntry()
        {
            return string.Format("{0:F}. Build : {1:D}", DateTime.Now, BuidDate);
        }

        /// <summary>
        /// Создает лог о ошибке
        /// Многопоточная реализация 
        /// </summary>
        /// <param name="message"></param>
        public static void Add(string message)
        {
            // Appends the caller's current stack after the message; AddString writes the message
            // alone.
            AddInternal(message, true);
        }

        /// <summary>
        /// Создает лог о ошибке
        /// Многопоточная реализация 
        /// </summary>
        /// <param name="message"></param>
        public static void AddString(string message)
        {
            AddInternal(message, false);
       }

        /// <summary>
        /// Создает лог о ошибке
        /// Многопоточная реализация 
        /// </summary>
        /// <param name="message"></param>
        public static void Add(object ob)
        {
            // ToString is called outside AddInternal's try, so a null argument throws to the
            // caller.
            Add(ob.ToString());
        }

        static void AddInternal(string message, bool withStackTrace)
        {
            try
            {
                // First, lock-free check avoids taking the lock once the instance exists.
                if (_log == null)
                {
                    lock (_s_lockObj)
                    {
                        if (_log == null)
                        {
                            _log = new Log();
                        }
                    }
                }
                // The entry is built outside the lock so formatting does not hold up other
                // writers.
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format(TEXT_FORMAT_STR, "Log Entry", GetLogEntry()));
                sb.Append(message);

                if (withStackTrace)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(GetStackTrace(null));
                }

                sb.Append("\r\n----------------------");

                lock (_s_lockObj)
                {
                    // Checked again because CloseInstant may have cleared the instance after the
                    // check above.
                    if (_log == null)
                    {
                        _log = new Log();
                    }
                    _log.AddMessage(sb.ToString());
                }
                Trace.WriteLine(sb);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Логировать исключение с указанием описания
        /// </summary>
        /// <param name="ex">Исключение</param>
        /// <param name="addDescription">Описание</param>
        public static void AddLog(Exception ex, string addDescription)
        {
            if (ex != null)
            {
                StringBuilder sb = new StringBuilder();
                // Newlines are folded into "; " so the exception message stays on one line.
                sb.Append(string.Format(TEXT_FORMAT_STR, "Исключение", ex.Message.Replace("\r\n", "; ")));
                sb.Append(string.Format(TEXT_FORMAT_STR, "Тип", ex.GetType()));

                if (addDescription != null)
                {
                    sb.Append(string.Format(TEXT_FORMAT_STR, "Описание", addDescription));
                }

                sb.Append(string.Format(TEXT_FORMAT_STR_AFTER, "Стек вызова", ex.StackTrace));
                // No extra stack is appended, since the exception's own stack trace is already
                // included.
                AddInternal(sb.ToString(), false);
            }
            else
            {
                if (addDescription != null)
                {
                    // With no exception, the current call stack is logged instead so the call site
                    // can still be found.
                    AddToLogStackTrace(string.Format("Перехвачено исключение, равное null: {0}", addDescription));
                }
                else
                {
                    AddToLogStackTrace("Перехвачено исключение, равное null");
                }
            }
        }

        /// <summary>
        /// Логировать исключение
        /// </summary>
        /// <param name="ex"></param>
        public static void AddLog(Exception ex)
        {
            AddLog(ex, null);
        }

        /// <summary>
        /// Получить стек вызова
        /// </summary>
        public static StringBuilder GetStackTrace(string reason)
        {
            // Captures the current thread's stack, including the logging methods' own frames.
            StackTrace st = new StackTrace();
            StringBuilder sb = new StringBuilder();

            if (reason != null)
            {
                sb.Append(string.Format(TEXT_FORMAT_STR, "Причина", reason));
            }

            sb.Append(string.Format(TEXT_FORMAT_STR_AFTER, "Стек вызова", st));

            return sb;
        }

        /// <summary>
        /// Написать в лог стек вызова
        /// </summary>
        public static void AddToLogStackTrace(string reason)
        {
            AddInternal(GetStackTrace(reason).ToString(), false);
        }

        /// <summary>
        /// запись в лог сразу закрывается
        /// </summary>
        public static void CloseInstant()
        {
            if (_log != null)
            {
                lock (_s_lockObj)
                {
                    if (_log != null)
                    {
                        _log.Close();
                        // Clearing the reference lets the next AddInternal call reopen the file.
                        _log = null;
                    }
                }
            }
        }
    }
}
