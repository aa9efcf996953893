/*
 * Copies each buffer's first DataSize bytes into the file that начать creates, while начать first
 * closes any stream still open and закончить closes it and clears the field, so writes between a
 * закончить and the next начать are skipped.
 */
namespace ExportPanel.ExportPanel.Logic {
    using System;
    using System.IO;
    using Buffers;
    using vi;

    /// <summary>
    /// Dumps stream buffers unchanged to a single file; writes are ignored until начать succeeds.
    /// </summary>
    public class ЗаписьRAW {
        ILogSystem logSystem;
        string имяФайла;
        FileStream fileStream;
        /// <summary>
        /// Reset to 0 by each начать and raised by DataSize after each successful write.
        /// </summary>
        ulong bytesWrited;

        public ЗаписьRAW(string имяФайла, ILogSystem logSystem) {
            this.имяФайла = имяФайла;
            this.logSystem = logSystem;
        }

        public void записать(TBuffer buffer) {
            if (fileStream == null)
                return;
            try {
                fileStream.Write(buffer.buffer, 0, buffer.DataSize);
                bytesWrited += (uint)buffer.DataSize;
            } catch (Exception ex) {
                string msg = "Ошибка записи файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                // After a write failure the stream is closed, so later calls do nothing until
                // начать is called again.
                закончить();
            }
        }

        public bool начать() {
            if (fileStream != null)
                закончить();
            return начать(имяФайла);
        }

        bool начать(string имяФайла) {
            bytesWrited = 0;

            try {
                // File.Create truncates an existing file of the same name, so each начать starts
                // it empty.
                fileStream = File.Create(имяФайла);
            } catch (Exception ex) {
                string msg = "Ошибка создания файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                return false;
            }

            return true;
        }

        public bool закончить() {
            // With nothing open it reports success, so a repeated call does nothing.
            if (fileStream == null) return true;
            try {
                fileStream.Close();
            } catch (Exception ex) {
                string msg = "Ошибка закрытия файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                return false;
            } finally {
                // Cleared even when Close throws, so a failed close is not retried and the next
                // начать creates the file anew.
                fileStream = null;
            }
            return true;
        }
    }
}
