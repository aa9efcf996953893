/*
 * Lists the machine's disk devices and drops those already attached in диспетчерХранилищ. It then
 * offers the rest in a side dialog, handing it a filter that keeps only disks with an EXT file
 * system. When the user confirms a disk, продолжениеДиалога checks again that it is not attached,
 * attaches it and sets it as the project's HDD. Failures and empty results are logged as events
 * and end the flow quietly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domination.Net;
using ВидеоКлиент.Imp;
using CommonControls.Dialogs;
using ВидеоКлиент.utils.Dialogs;
using static ВидеоКлиент.utils.Dialogs.СменныйНосительНаКлиентеДиалог;
using vi;
using commonUtils;
using IДиалог = CommonControls.Dialogs.IДиалог;

namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    public class ЛогикаПодключенияВинта
    {
        #region Зависимости

        private ДиспетчерХранилищ диспетчерХранилищ;
        private ILogSystem logManager;

        private TProject рабочийПроект;

        #endregion

        #region Конструкторы

        public ЛогикаПодключенияВинта(ILogSystem logManager, ДиспетчерХранилищ диспетчерХранилищ, TProject рабочийПроект)
        {
            this.logManager = logManager;
            this.диспетчерХранилищ = диспетчерХранилищ;
            this.рабочийПроект = рабочийПроект;
        }

        #endregion

        /// <summary>
        /// Entry point of the flow; the chosen disk is handled later in продолжениеДиалога, once
        /// the dialog ends.
        /// </summary>
        public void вызвать(IДиалогManager диалогManager)
        {
            IEnumerable<HddDescriptionWithTitle> дисковыеУстройства;
            try
            {
                // Select is lazy, but получитьОписания runs here, so its failures are caught. An
                // error is logged and the dialog is not shown.
                дисковыеУстройства = ДисковыеУстройства.получитьОписания().Select((Tuple<uint, string> item) => new HddDescriptionWithTitle()
                {
                    Index = item.Item1,
                    Title = item.Item2
                });
            }
            catch (Exception e)
            {
                logManager.logException(e, "Получение сведений о дисковых устройствах в системе");
                string msg = "Ошибка получения сведений о дисковых устройствах в системе : " + e.Message;
                logManager.log_добавитьСобытие(new Событие(msg, vi.ТипСобытияEnum.Ошибка));
                return;
            }
            // The list is materialised here, so Any() and the dialog do not call the device query
            // again.
            дисковыеУстройства = отфильтроватьУжеПодключённые(дисковыеУстройства);
            if (!дисковыеУстройства.Any())
            {
                string msg = "В системе нет дисковых устройств для подключения.";
                logManager.log_добавитьСобытие(new Событие(msg, vi.ТипСобытияEnum.Сообщение));
                return;
            }
            // The dialog gets the already-filtered list and the static filter; what it does with
            // the filter lies in the dialog itself.
            ПодключитьВинтДиалог диалог = new ПодключитьВинтДиалог(дисковыеУстройства, отфильтроватьСистемные);
            диалогManager.показатьДиалогСбоку(диалог, продолжениеДиалога);
        }

        private IEnumerable<HddDescriptionWithTitle> отфильтроватьУжеПодключённые(IEnumerable<HddDescriptionWithTitle> дисковыеУстройства)
        {
            // A disk is kept only when найтиВинт finds no Винт for its Index. Empty input gives an
            // empty list.
            List<HddDescriptionWithTitle> результат = new List<HddDescriptionWithTitle>();
            foreach (HddDescriptionWithTitle ду in дисковыеУстройства)
            {
                Винт винт = диспетчерХранилищ.найтиВинт(ду.Index);
                if (винт == null)
                    результат.Add(ду);
            }
            return результат;
        }

        /// <summary>
        /// Отфильтровывает системные диски. Возможно, потребует доработки для других ОС
        /// </summary>
        public static IEnumerable<HddDescriptionWithTitle> отфильтроватьСистемные(IEnumerable<HddDescriptionWithTitle> дисковыеУстройства)
        {
            // The result keeps a disk only if at least one of its volumes has a file system name
            // starting with EXT, compared case-insensitively by prefix. A disk with no such volume
            // is dropped. For example, a disk with only NTFS volumes is dropped, and one with an
            // EXT4 volume is kept.
            List<HddDescriptionWithTitle> результат = new List<HddDescriptionWithTitle>();
            foreach (HddDescriptionWithTitle ду in дисковыеУстройства)
            {
                try
                {
                    VolumeInfoHelper volumeInfoHelper = new VolumeInfoHelper(ду.Index);
                    if (!volumeInfoHelper.checkFileSystemIs("EXT"))
                        continue;
                    результат.Add(ду);
                }
                catch (Exception)
                {
                    // An error while checking one disk drops only that disk; the others are still
                    // checked.
                    continue;
                }
            }
            return результат;
        }

        private void продолжениеДиалога(IДиалог sender, IДиалогManager диалогManager)
        {
            ПодключитьВинтДиалог диалог = (ПодключитьВинтДиалог)sender;
            // Closing the dialog without OK, or without a selected device, attaches nothing.
            if (диалог.dialogResult != System.Windows.Forms.DialogResult.OK)
                return;
            HddDescriptionWithTitle устройство = диалог.ВыбранноеУстройство;
            if (устройство == null)
                return;
            // The check is repeated because the disk may have been attached while the dialog was
            // open.
            Винт винт = диспетчерХранилищ.найтиВинт(устройство.Index);
            if (винт != null)
            {
                string msg = "Устройство " + устройство + " уже подключено.";
                // The error event carries the Маркер of the already attached disk.
                logManager.log_добавитьСобытие(new Событие(msg, vi.ТипСобытияEnum.Ошибка, винт.Маркер));
                return;
            }
            // The disk is attached first and only then set on the project.
            диспетчерХранилищ.подключитьВинт(new HddDescription(устройство.Index));
            // Both calls use the same Index, so the project points to the disk just attached.
            рабочийПроект.SetHDD(new DiscDevice(устройство.Index));
        }
    }
}
