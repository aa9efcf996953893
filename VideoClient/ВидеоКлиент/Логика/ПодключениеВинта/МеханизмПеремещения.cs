/*
 * Moves records to an existing folder by copying each record and then deleting the source. It
 * reuses the folder check and the copy helper of МеханизмКопирования and the delete helper of
 * МеханизмУдаления. The concrete subclass reads records from an ext3 drive starting at startTime.
 */
using Clients;
namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    using System;
    using System.Windows.Forms;


    using Domination.Net;

    using vi;
    using vi.Storage;

    public abstract class МеханизмПеремещения : ДействиеСЗаписямиBase
    {
        private string destinationPath;

        public МеханизмПеремещения(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        public void перемещение(string destination, DateTime startTime, DateTime endTime)
        {
            if (!МеханизмКопирования.проверкаСуществованияПапки(destination, this.logSystem))
            {
                return;
            }

            // Trimmed because копированиеЗаписи inserts the separator between folder and file
            // name.
            this.destinationPath = destination.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            this.начать(startTime, endTime);
        }

        protected override void действиеСЗаписью(StorageIndexFileName recordPath, string fileName, int времяЗаписи)
        {
            // The source is deleted only when both the data and index copies succeeded, so a
            // failed copy leaves the original record in place.
            if (МеханизмКопирования.копированиеЗаписи(recordPath, this.destinationPath, logSystem))
            {
                МеханизмУдаления.удалениеЗаписи(recordPath, logSystem);
            }
        }

        protected override void настроитьДиалогПрогресса()
        {
            this.диалогПрогресса.Caption = "Перемещение";
            this.диалогПрогресса.Decription = "Перемещение записей в папку \"" + this.destinationPath + "\".";
        }
    }

    public class МеханизмПеремещенияСВинта : МеханизмПеремещения
    {
        public МеханизмПеремещенияСВинта(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        protected override void обходЗаписей(
            PathString path, Func<StorageSegmentFilesInfo, bool> handler)
        {
            Ext3DriveStorageReader.обходЗаписей(this.sourcePath, handler, startTime, this.logSystem);
        }
    }
}
