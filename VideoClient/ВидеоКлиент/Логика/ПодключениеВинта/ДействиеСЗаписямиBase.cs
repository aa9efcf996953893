/*
 * Runs an operation over stored recording segments that fall in a time range, on a low-priority
 * worker thread while a modal progress dialog is shown. начать converts the range to time indices
 * and builds the dialog, and the dialog's Load starts the worker. The worker lets the subclass
 * walk the records and calls обработкаЗаписи for each; that method picks the records in range and
 * hands them to действиеСЗаписью. Cancel in the dialog sets a flag that the next record sees, and
 * the worker closes the dialog when the walk ends or fails.
 */
using System;
using commonUtils;
using vi;
using vi.Storage;
using Domination.Net;
using System.Windows.Forms;
using System.IO;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs.Винты;
using Clients;

namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    public abstract class ДействиеСЗаписямиBase
    {
        protected Control parentDialog;
        protected ПрогрессОперацииСВинтом диалогПрогресса;
        protected ILogSystem logSystem;
        protected PathString sourcePath;
        /// <summary>
        /// Range bounds as time indices, set by начать and used both to select records and to scale
        /// progress.
        /// </summary>
        protected int начальноеВремя;
        protected int конечноеВремя;
        protected DateTime startTime;

        /// <summary>
        /// Storage format detected from the first record's file name, then reused for each later
        /// record.
        /// </summary>
        protected uint StorageVersion;
        private TrackedThread рабочийПоток;
        /// <summary>
        /// A record that started before the range but may still reach into it. It is held until the
        /// first record at or after the range start arrives.
        /// </summary>
        private StorageIndexFileName перваяНужнаяЗаписьPath;
        private string перваяНужнаяЗаписьFileName;
        private int перваяНужнаяЗаписьTime;

        private bool отмена;

        /// <summary>
        /// запись не может длится дольше этого лимита
        /// </summary>
        private const int MAX_RECORD_LENGTH = 300; // 5 минут

        /// <summary>
        /// Subclasses set up the dialog before it is shown, act on one record, and walk records
        /// under a path, calling the handler for each; the handler returns false once the walk
        /// should stop.
        /// </summary>
        protected abstract void настроитьДиалогПрогресса();
        protected abstract void действиеСЗаписью(StorageIndexFileName recordPath, string fileName, int времяЗаписи);
        protected abstract void обходЗаписей(PathString path, Func<StorageSegmentFilesInfo, bool> handler);

        #region Конструкторы

        protected ДействиеСЗаписямиBase(Control parentDialog, ILogSystem logSystem, PathString sourcePath)
        {
            this.parentDialog = parentDialog;
            this.logSystem = logSystem;
            this.sourcePath = sourcePath;
        }

        #endregion

        protected void начать(DateTime startTime, DateTime endTime)
        {
            this.startTime = startTime;
            начальноеВремя = utils.Convertors.ВремяConverter.time2timeIndex(startTime);
            конечноеВремя = utils.Convertors.ВремяConverter.time2timeIndex(endTime);
            // An empty or reversed range is logged and no walk is run.
            if (начальноеВремя >= конечноеВремя)
            {
                logSystem.log_добавитьСобытие(new Событие("Задан некорректный временной интервал.", ТипСобытияEnum.Предупреждение));
                return;
            }
            диалогПрогресса = new ПрогрессОперацииСВинтом();
            настроитьДиалогПрогресса();
            диалогПрогресса.Отмена += диалогПрогресса_Отмена;
            диалогПрогресса.Load += диалогПрогресса_Load;
            // The thread is only created here and is started from the dialog's Load handler, so
            // work begins after the dialog exists and its closing can be posted to it. ShowDialog
            // blocks until the worker closes the dialog.
            создатьРабочийПоток();
            диалогПрогресса.ShowDialog(parentDialog);
            if (рабочийПоток.ThreadState == System.Threading.ThreadState.Running)
                рабочийПоток.Join(TimedLock.DefaultTimeout);// немного ждём, потому что поток "на лету" остановит спулер, который сам запустил
        }

        #region Рабочий Поток

        private void диалогПрогресса_Load(object sender, EventArgs e)
        {
            рабочийПоток.Start();
        }

        private void создатьРабочийПоток()
        {
            рабочийПоток = new TrackedThread(рабочаяПроцедура, GetType().ToString(), System.Threading.ThreadPriority.Lowest);
        }

        private void рабочаяПроцедура(InvokationList invokationList)
        {
            // Reset so that a cancel or pending record from an earlier run does not carry over.
            отмена = false;
            перваяНужнаяЗаписьPath = null;
            try
            {
                обходЗаписей(sourcePath, обработкаЗаписи);
            }
            catch (Exception e)
            {
                // A failure in the walk is logged as an error rather than rethrown, so the dialog
                // is still closed and ShowDialog returns.
                logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.Ошибка));
            }
            закрытьДиалогПрогресса();
        }

        private bool обработкаЗаписи(StorageSegmentFilesInfo segmentInfo)
        {
            // Runs calls queued for this worker thread before each record is handled.
            рабочийПоток.InvokationList.Process();
            if (отмена)
                return false;
            StorageIndexFileName recordPath = segmentInfo.IndexFile;
            string fileName = Path.GetFileNameWithoutExtension(recordPath.ToString());
            // A subclass may preset StorageVersion; otherwise it comes from the first file name.
            // An unknown version throws, which ends the walk through the error log.
            if (StorageVersion == 0)
                StorageVersion = StorageReader.DetectStorageVersion(fileName);
            int времяЗаписи = 0;
            switch (StorageVersion)
            {
                case StorageReader.STORAGE_VERSION_1:
                    времяЗаписи = извлечьВремяЗаписиVersion1(fileName);
                    break;
                case StorageReader.STORAGE_VERSION_2:
                    времяЗаписи = извлечьВремяЗаписиVersion2(fileName);
                    break;
                default:
                    throw new Exception("Не могу определить версию хранилища");
            }
            // Records starting before the range are skipped, but the latest one starting no more
            // than MAX_RECORD_LENGTH seconds before it is remembered. With range start 1000, a
            // record at 750 is kept (750 + 300 ≥ 1000) and one at 650 is not.
            if (времяЗаписи < начальноеВремя)
            {
                if (времяЗаписи + MAX_RECORD_LENGTH >= начальноеВремя)
                {
                    перваяНужнаяЗаписьPath = recordPath;
                    перваяНужнаяЗаписьFileName = fileName;
                    перваяНужнаяЗаписьTime = времяЗаписи;
                }
                return true;
            }
            // The remembered record is handed over just before the first record at or past the
            // start, even if that record lies past the end. If no such record arrives, it is never
            // handed over.
            if (перваяНужнаяЗаписьPath != null)
            {
                действиеСЗаписью(перваяНужнаяЗаписьPath, перваяНужнаяЗаписьFileName, перваяНужнаяЗаписьTime);
                перваяНужнаяЗаписьPath = null;
            }
            // The first record past the end stops the walk without being handed over.
            if (времяЗаписи > конечноеВремя)
                return false;
            действиеСЗаписью(recordPath, fileName, времяЗаписи);
            выставитьЗначениеВПрогрессе(времяЗаписи);
            return true;
        }

        /// <summary>
        /// Возвращает время последнего файла в секундах
        /// </summary>
        private int извлечьВремяЗаписиVersion2(string fileName)
        {
            return (int)StorageSegmentDescriptor.Parse(fileName).Index;
        }

        protected void закрытьДиалогПрогресса()
        {
            // Called from the worker, so the close is posted to the dialog's own thread.
            if (диалогПрогресса.InvokeRequired)
            {
                диалогПрогресса.BeginInvoke(new NoArgsHandler(закрытьДиалогПрогресса));
                return;
            }
            диалогПрогресса.Close();
        }

        /// <summary>
        /// вычисляемое время новой записи
        /// </summary>
        private static int извлечьВремяЗаписиVersion1(string fileName)
        {
            // The first 8 hex digits give the time, and names of 30 or more characters add the
            // next 8 as an offset; for example, 0000000A followed by 00000005 gives 15.
            int time = StringValueHelper.hexStrToInt(fileName.Substring(0, 8));
            if (fileName.Length >= 30)
            {
                int tmp = StringValueHelper.hexStrToInt(fileName.Substring(8, 8));
                time += tmp;
            }
            return time;
        }

        private delegate void выставитьЗначениеВПрогрессеHandler(int pos);

        protected void выставитьЗначениеВПрогрессе(int pos)
        {
            if (диалогПрогресса.InvokeRequired)
            {
                диалогПрогресса.BeginInvoke(new выставитьЗначениеВПрогрессеHandler(выставитьЗначениеВПрогрессе), pos);
                return;
            }
            // Share of the range covered so far as a percentage; range 1000 to 2000 with pos 1500
            // gives 50. The divisor cannot be zero because начать returns early on an empty range.
            float progress = (float)(pos - начальноеВремя) / (конечноеВремя - начальноеВремя);
            диалогПрогресса.Progress = (int)(progress * 100);
        }

        #endregion

        private void диалогПрогресса_Отмена(object sender, System.EventArgs e)
        {
            // Only sets the flag; the walk stops when обработкаЗаписи next runs.
            отмена = true;
        }
    }
}
