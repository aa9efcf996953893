/*
 * Copies recorded segments, each a data file plus its index file, into an existing folder.
 * копирование checks that the folder exists, stores it without a trailing separator, and then
 * passes the time range to начать from the base class. Here the per-record callback
 * действиеСЗаписью copies one record through the static копированиеЗаписи. Subclasses supply how
 * records are found by overriding обходЗаписей. Errors are written to the log, not thrown, and the
 * static helpers are also used by the move mechanism.
 */
using Clients;
namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using ВидеоКлиент.Imp;

    using Domination.Net;

    using vi;
    using vi.Storage;

    public abstract class МеханизмКопирования : ДействиеСЗаписямиBase
    {
        /// <summary>
        /// Set only by копирование before начать, and read by both the record action and the
        /// progress dialog text.
        /// </summary>
        private string destinationPath;

        public МеханизмКопирования(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        /// <summary>
        ///     Копировать содержимое хранилища.
        /// </summary>
        /// <param name="destination">Папка назначения.</param>
        /// <param name="startTime">Начальная дата.</param>
        /// <param name="endTime">Конечная дата.</param>
        public void копирование(string destination, DateTime startTime, DateTime endTime)
        {
            if (!проверкаСуществованияПапки(destination, this.logSystem))
            {
                return;
            }

            // копированиеЗаписи adds its own separator, so a trailing one is trimmed first:
            // "D:\out\" becomes "D:\out", and a file then goes to "D:\out\name".
            this.destinationPath = destination.TrimEnd(Path.DirectorySeparatorChar);
            this.начать(startTime, endTime);
        }

        protected override void действиеСЗаписью(StorageIndexFileName indexFile, string fileName, int времяЗаписи)
        {
            // Failures are logged inside копированиеЗаписи and do not stop the walk over records.
            копированиеЗаписи(indexFile, this.destinationPath, this.logSystem);
        }

        /// <summary>
        ///     Скопировать запись.
        /// </summary>
        /// <param name="indexFile">Файл индекса записи.</param>
        /// <param name="destinationPath">
        /// The destination Path.
        /// </param>
        /// <param name="logSystem">
        /// The log System.
        /// </param>
        /// <returns>
        /// <c>true</c> в случае успешного копирования.
        /// </returns>
        public static bool копированиеЗаписи(StorageIndexFileName indexFile, string destinationPath, ILogSystem logSystem)
        {
            StorageDataFileName dataFile = indexFile.GetDataFileName();

            // Holds the file currently being copied, so the log message names the data file or the
            // index file, whichever failed.
            string файл = dataFile.ToString();
            try
            {
                string новыйФайл = destinationPath + Path.DirectorySeparatorChar + Path.GetFileName(dataFile.ToString());
                // The data file is copied first and overwrites any file of the same name in the
                // destination.
                File.Copy(dataFile.ToString(), новыйФайл, true);
                try
                {
                    файл = indexFile.ToString();
                    новыйФайл = destinationPath + Path.DirectorySeparatorChar + Path.GetFileName(indexFile.ToString());
                    File.Copy(indexFile.ToString(), новыйФайл, true);
                }
                catch (Exception exc)
                {
                    try
                    {
                        // If the index copy fails, the data file just copied is removed so the
                        // destination does not keep data without its index; errors from this
                        // cleanup are ignored.
                        File.Delete(destinationPath + Path.DirectorySeparatorChar + Path.GetFileName(dataFile.ToString()));
                    }
                    catch
                    {
                    }

                    // Passes the index-copy error to the outer catch, which logs it under the
                    // index file name and returns false.
                    throw exc;
                }
            }
            catch (Exception e)
            {
                string событие = "Ошибка копирования файла \"" + файл + "\" : " + e.Message;
                logSystem.log_добавитьСобытие(new Событие(событие, ТипСобытияEnum.Ошибка));
                return false;
            }

            return true;
        }

        protected override void настроитьДиалогПрогресса()
        {
            this.диалогПрогресса.Caption = "Копирование";
            // Uses destinationPath, which копирование sets before calling начать.
            this.диалогПрогресса.Decription = "Копирование записей в папку \"" + this.destinationPath + "\".";
        }

        /// <summary>
        /// Returns false after logging when the folder is missing or when the existence check
        /// itself throws.
        /// </summary>
        public static bool проверкаСуществованияПапки(string папка, ILogSystem logSystem)
        {
            try
            {
                if (!Directory.Exists(папка))
                {
                    logSystem.log_добавитьСобытие(new Событие("Папка \"" + папка + "\" не существует."));
                    return false;
                }
            }
            catch (Exception e)
            {
                logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.Ошибка));
                return false;
            }

            return true;
        }
    }
}
