/*
 * Deletes the data and index files of records in a time range. удаление passes the range to начать
 * from the base class, and the per-record action calls the static удалениеЗаписи, which the move
 * mechanism also uses. The data file and the index file are deleted in separate attempts, and each
 * failure is logged without stopping the other. Two subclasses differ in how records are found:
 * the drive variant reads ext3 from startTime, and the storage variant reads ext3 from
 * DateTime.MinValue and then the folder format.
 */
namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    using Domination.Net;

    using vi;


    public abstract class МеханизмУдаления : ДействиеСЗаписямиBase
    {
        public МеханизмУдаления(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        /// <summary>
        ///     Удалить содержимое хранилища.
        /// </summary>
        /// <param name="startTime">
        /// The start Time.
        /// </param>
        /// <param name="endTime">
        /// The end Time.
        /// </param>
        public void удаление(DateTime startTime, DateTime endTime)
        {
            this.начать(startTime, endTime);
        }

        protected override void действиеСЗаписью(Clients.StorageIndexFileName recordPath, string fileName, int времяЗаписи)
        {
            удалениеЗаписи(recordPath, this.logSystem);
        }

        /// <summary>
        /// Удаление записи.
        /// </summary>
        /// <param name="indexFile">
        /// Файл индекса записи.
        /// </param>
        /// <param name="logSystem">
        /// The log System.
        /// </param>
        public static void удалениеЗаписи(Clients.StorageIndexFileName indexFile, ILogSystem logSystem)
        {
            Clients.StorageDataFileName dataFile = indexFile.GetDataFileName();

            // The data file goes first; if that fails the index is still deleted, so either file
            // can remain alone.
            try
            {
                File.Delete(dataFile.ToString());
            }
            catch (Exception e)
            {
                string событие = "Ошибка удаления файла \"" + dataFile + "\" : " + e.Message;
                logSystem.log_добавитьСобытие(new Событие(событие, ТипСобытияEnum.Ошибка));
            }

            try
            {
                File.Delete(indexFile.ToString());
            }
            catch (Exception e)
            {
                // The file name comes from string concatenation of indexFile, which calls its
                // ToString.
                string событие = "Ошибка удаления файла \"" + indexFile + "\" : " + e.Message;
                logSystem.log_добавитьСобытие(new Событие(событие, ТипСобытияEnum.Ошибка));
            }
        }

        protected override void настроитьДиалогПрогресса()
        {
            this.диалогПрогресса.Caption = "Удаление";
            this.диалогПрогресса.Decription = "Удаление записей.";
        }
    }

    public class МеханизмУдаленияНаВинте : МеханизмУдаления
    {
        public МеханизмУдаленияНаВинте(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        protected override void обходЗаписей(
            PathString path, Func<vi.Storage.StorageSegmentFilesInfo, bool> handler)
        {
            // Passes startTime to the ext3 reader, while the storage variant below passes
            // DateTime.MinValue.
            Clients.Ext3DriveStorageReader.обходЗаписей(this.sourcePath, handler, startTime, this.logSystem);
        }
    }

    public class МеханизмУдаленияВХранилище : МеханизмУдаления
    {
        public МеханизмУдаленияВХранилище(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        protected override void обходЗаписей(PathString path, Func<vi.Storage.StorageSegmentFilesInfo, bool> handler)
        {
            // Both readers walk the same folder, so both of its record formats are covered.
            Clients.Ext3DriveStorageReader.обходЗаписей(this.sourcePath, handler, DateTime.MinValue, this.logSystem);
            Clients.FolderStorageReader.обходЗаписей(this.sourcePath, handler, logSystem);
        }
    }
}
