/*
 * Writes installer messages, each prefixed with the local time, to a separate daily file through
 * one lazily created instance. Construction first runs the base constructor, which opens the main
 * daily log. It then closes those shared static streams and reopens them on the install file, so
 * later writes through either class go to whichever file was opened last. Every failure inside
 * AddLog is swallowed.
 */
using System;
using System.IO;

namespace Alrelin.Extentions.Loging {
    public class InstallLog : Log {
        private static InstallLog _log;

        private InstallLog() {
            string sFileName2 = DateTime.Now.ToString("yyyy-MM-dd") + "-Install.txt";
            string str = Path.Combine(_logDir, sFileName2);
            // A missing install file for today triggers a recursive delete of the whole log
            // directory, so earlier days' files are removed; delete and create errors are ignored.
            if (!File.Exists(str)) {
                try {
                    Directory.Delete(_logDir, true);
                } catch {
                }
                try {
                    Directory.CreateDirectory(_logDir);
                } catch {
                }
            }

            // The base constructor has already opened the main log on these shared fields; they
            // are closed here before being replaced.
            if (_sw != null)
                _sw.Close();
            if (_fs != null)
                _fs.Close();
            _fs = File.Open(str, FileMode.Append, FileAccess.Write);
            _sw = new StreamWriter(_fs);
        }

        public static void AddLog(string message) {
            try {
                if (_log == null)
                    _log = new InstallLog();

                _log.AddMessage(string.Format("{0}:  {1}", DateTime.Now, message));
            } catch {
            }
        }

        public static void AddLog(Exception ex) {
            AddLog(string.Format("Перехвачено исключение:\r\nТип:    {0}\r\nОписание:    \r\n{1}", (object) ex.GetType(), (object) ex));
        }

        public static void AddLog(object ob) {
            AddLog(ob.ToString());
        }
    }
}
