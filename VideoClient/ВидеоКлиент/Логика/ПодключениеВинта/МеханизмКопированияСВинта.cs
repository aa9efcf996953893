/*
 * Copies records read from a drive in ext3 format, passing sourcePath, the handler and startTime
 * to Ext3DriveStorageReader; the path argument itself is not used.
 */
namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    using System;
    using Clients;


    using Clients;
    using Domination.Net;

    using vi;
    using vi.Storage;

    using Control = System.Windows.Forms.Control;

    public class МеханизмКопированияСВинта : МеханизмКопирования
    {
        public МеханизмКопированияСВинта(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        protected override void обходЗаписей(PathString path, Func<StorageSegmentFilesInfo, bool> handler)
        {
            Ext3DriveStorageReader.обходЗаписей(this.sourcePath, handler, this.startTime, this.logSystem);
        }
    }
}
