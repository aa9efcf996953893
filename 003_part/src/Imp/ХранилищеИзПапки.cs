using System;
using System.Linq;
using Clients;
using Domination.Net;
using packetParser;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// An archive in a folder of the client (what the export writes): read as a folder storage.
    /// </summary>
    public class ХранилищеИзПапки : Хранилище
    {
        public ХранилищеИзПапки(PathString path, СистемныеОбъекты системныеОбъекты)
            : base(path, системныеОбъекты)
        {
        }

        protected override StorageReader создатьЧитателя(IStorageFolder folder)
        {
            return new FolderStorageReader(Папка, folder, LogSystem);
        }

        /// <summary>
        /// The first day with records; DateTime.MinValue while none is known.
        /// </summary>
        public DateTime ДатаС
        {
            get { return граница(true); }
        }

        /// <summary>
        /// The last day with records; DateTime.MaxValue while none is known.
        /// </summary>
        public DateTime ДатаПо
        {
            get { return граница(false); }
        }

        private DateTime граница(bool первая)
        {
            var плеер = Плеер as Clients.IPlayer;
            if (плеер == null || плеер.DaysList == null)
                return первая ? DateTime.MinValue : DateTime.MaxValue;
            using (ReadLock.Lock(плеер.DaysList.Lock))
            {
                var дни = плеер.DaysList.Cast<StorageItemRecord>().Select(r => Utils.TimeConverter.dayIndex2Date((int)r.Index)).ToList();
                if (дни.Count == 0)
                    return первая ? DateTime.MinValue : DateTime.MaxValue;
                return первая ? дни.Min() : дни.Max();
            }
        }
    }
}
