using System;
using System.Linq;
using Clients;
using commonUtils;
using Domination.Net;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A server's archive disk put into the client: its partition is given a free drive letter
    /// (unless Windows shows it already) and its archive is read as the server wrote it.
    /// </summary>
    public class Винт : Хранилище
    {
        private readonly HddDescription hdd;
        private char? буква;

        public Винт(HddDescription hdd, СистемныеОбъекты системныеОбъекты)
            : base(hdd, системныеОбъекты)
        {
            this.hdd = hdd;
        }

        public uint Номер
        {
            get { return hdd.Index; }
        }

        public override PathString Папка
        {
            get { return hdd.GetPath(); }
        }

        /// <summary>
        /// The disk was brought from a server (the client mounted its partition itself), so its
        /// records may be moved off and deleted; a disk Windows shows on its own is not.
        /// </summary>
        public bool Съёмный { get; private set; }

        /// <summary>
        /// The disk has a folder to read (Windows showed it or the client mounted it).
        /// </summary>
        public bool ДискПодмонтирован
        {
            get { return !hdd.GetPath().IsEmpty; }
        }

        protected override bool подготовить()
        {
            if (!hdd.GetPath().IsEmpty)
                return true;
            try
            {
                var диск = ДисковыеУстройства.получитьLogicalDisks(hdd.Index)
                    .OfType<ДисковыеУстройства.LogicalDiskInfo>()
                    .FirstOrDefault(d => !string.IsNullOrEmpty(d.Name));
                if (диск != null)
                {
                    Съёмный = диск.DriveType == ДисковыеУстройства.DriveTypeEnum.Removable;
                    hdd.SetPath(new PathString(диск.Name + System.IO.Path.DirectorySeparatorChar));
                    return true;
                }
                char свободная = ДисковыеУстройства.найтиСвободнуюБукву();
                ДисковыеУстройства.mount(hdd.Index, 1, свободная, IntPtr.Zero);
                буква = свободная;
                Съёмный = true;
                hdd.SetPath(new PathString(свободная + ":" + System.IO.Path.DirectorySeparatorChar));
                return true;
            }
            catch (Exception ex)
            {
                LogSystem.log_добавитьСобытие(new Событие("Не удалось подключить носитель " + hdd + ": " + ex.Message, ТипСобытияEnum.ОшибкаВСистеме, Маркер));
                return false;
            }
        }

        protected override void освободить()
        {
            if (буква == null)
                return;
            try
            {
                ДисковыеУстройства.unmount(буква.Value);
            }
            catch (Exception ex)
            {
                LogSystem.log_добавитьСобытие(new Событие("Не удалось отключить носитель " + hdd + ": " + ex.Message, ТипСобытияEnum.ОшибкаВСистеме, Маркер));
            }
            буква = null;
            hdd.SetPath(PathString.Empty);
        }

        protected override StorageReader создатьЧитателя(IStorageFolder folder)
        {
            return new Ext3DriveStorageReader(Папка, folder, LogSystem);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(hdd.Title) ? hdd.ToString() : hdd.Title;
        }
    }
}
