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
    }
}
