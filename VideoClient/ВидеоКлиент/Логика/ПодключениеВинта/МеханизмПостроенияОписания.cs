/*
 * Builds a description of a storage's contents: the cameras and audio channels that recorded, and
 * the covered time span. построитьОписание resets the accumulators, widens the range to whole
 * days, walks the records through начать, and then calls сохранитьРезультаты. For each record, the
 * file name is parsed according to StorageVersion, its bit masks are ORed into the fields, and the
 * min/max time index is kept. заполнитьStorageRecInfo turns these into entries of a
 * StorageRecInfo. One subclass writes the description for a local storage folder, and the other
 * updates a Хранилище object for a drive.
 */
using Clients;
namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    using System;
    using System.Windows.Forms;
    using ВидеоКлиент.Imp;
    using ВидеоКлиент.Imp.Hardware;
    using ВидеоКлиент.utils.Convertors;
    using Domination.Net;
    using vi;
    using vi.Storage;

    /// <summary>
    /// Механизм построения описания содержимого хранилища.
    /// </summary>
    public abstract class МеханизмПостроенияОписания : ДействиеСЗаписямиBase
    {
        /// <summary>
        /// Bit i set means camera i recorded; only bits 0..15 are read back.
        /// </summary>
        protected int recordMask = 0;
        /// <summary>
        /// Bits 0 and 1 add a second pair of channels starting at the highest sound channel; see
        /// заполнитьStorageRecInfo.
        /// </summary>
        protected int miscMask = 0;
        protected int soundMask = 0;
        /// <summary>
        /// The sentinels int.MinValue and int.MaxValue set in построитьОписание mean that no record
        /// was seen.
        /// </summary>
        protected int timeMax;
        protected int timeMin;
        protected bool перезаписатьСуществующее;

        /// <summary>
        /// Widths, in hex characters, of the fields in a version 1 record file name.
        /// </summary>
        private const int TimeMaskCount = 8;
        private const int TimeOffsetMaskCount = 8;
        private const int AlarmMaskCount = 4;
        private const int MotionMaskCount = 4;
        protected const int RecordMaskCount = 4;
        private const int MiscMaskCount = 1;
        protected const int SoundMaskCount = 4;

        /// <summary>
        /// Used by swapBytes as the group length: every 4 characters, the two halves of 2
        /// characters are swapped.
        /// </summary>
        protected const int BitsInHexChar = 4;

        protected abstract void сохранитьРезультаты();

        public МеханизмПостроенияОписания(
            Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        public void построитьОписание(DateTime startTime, DateTime endTime, bool перезаписатьСуществующее)
        {
            // Only the local storage subclass sets the version during the walk; if it stays 0,
            // действиеСЗаписью matches no case and no record is analysed.
            StorageVersion = 0;

            recordMask = 0;
            miscMask = 0;
            soundMask = 0;
            timeMin = int.MaxValue;
            timeMax = int.MinValue;
            this.перезаписатьСуществующее = перезаписатьСуществующее;

            // A start at 14:00 becomes 00:00 of that day, and an end at 09:00 becomes 23:59:59 of
            // its day.
            var duration = new TimeSpan(23, 59, 59);
            начать(startTime.Date, endTime.Date.Add(duration));

            // Runs even when no record matched; the time sentinels keep the stored range unchanged
            // in that case.
            сохранитьРезультаты();
        }

        protected override void действиеСЗаписью(
            StorageIndexFileName recordPath, string fileName, int времяЗаписи)
        {
            // Trailing underscores are removed so that the length checks in the version 1 parser
            // see only real characters.
            fileName = fileName.TrimEnd('_');

            switch (StorageVersion)
            {
                case 1:
                    АнализИмениЗаписиVersion1(fileName, времяЗаписи);
                    break;

                case 2:
                    АнализИмениЗаписиVersion2(fileName, времяЗаписи);
                    break;
            }
        }

        private void АнализИмениЗаписиVersion2(string fileName, int времяЗаписи)
        {
            // Version 2 names are decoded by StorageSegmentDescriptor instead of fixed offsets.
            var info = StorageSegmentDescriptor.Parse(fileName);
            recordMask |= (int)info.Recordmask;
            soundMask |= (int)info.Audiomask;
            miscMask |= info.Miscmask;
            timeMin = Math.Min(timeMin, времяЗаписи);
            timeMax = Math.Max(timeMax, времяЗаписи);
        }

        private void АнализИмениЗаписиVersion1(string fileName, int времяЗаписи)
        {
            // offset starts at 16 (8 time characters + 8). A name of length 29 or more moves it to
            // 24. Then alarm is at 16-19, camera masks at 20-23 and 24-27, misc at 28, and sound
            // at 29-32 if present. A 21-character name keeps 16, so the fields fall at 8-11,
            // 12-15, 16-19 and 20.
            int offset = TimeMaskCount + TimeOffsetMaskCount;

            // проверим, была ли в системе поддержка смещения часового пояса на момент создания записи
            if (fileName.Length >= offset + TimeOffsetMaskCount + MotionMaskCount + MiscMaskCount)
            {
                offset += TimeOffsetMaskCount;
            }

            // Too short for the motion and misc fields: a warning is logged, and the record adds
            // no masks and no time.
            if (fileName.Length < offset + MotionMaskCount + MiscMaskCount)
            {
                ругнуться(string.Empty, fileName);
                return;
            }

            string alarmMask = fileName.Substring(offset - TimeOffsetMaskCount, MotionMaskCount);
            string cameraMask0 = fileName.Substring(offset - MotionMaskCount, MotionMaskCount);
            string cameraMask1 = fileName.Substring(offset, MotionMaskCount);
            string miscMaskHex = fileName.Substring(offset + MotionMaskCount, MiscMaskCount);

            // The sound field is optional and read only when the name has 4 more characters after
            // misc.
            if (fileName.Length >= offset + MotionMaskCount + MiscMaskCount + SoundMaskCount)
            {
                string soundMaskStr = fileName.Substring(offset + MotionMaskCount + MiscMaskCount, SoundMaskCount);
                try
                {
                    // A bad hex field only logs a warning; the other fields and the record time
                    // are still used.
                    soundMask |= StringValueHelper.hexStrToInt(swapBytes(soundMaskStr));
                }
                catch
                {
                    ругнуться(string.Empty, fileName);
                }
            }

            try
            {
                // All three 4-character masks are byte-swapped and merged into the same camera bit
                // set.
                recordMask |= StringValueHelper.hexStrToInt(swapBytes(cameraMask1));
                recordMask |= StringValueHelper.hexStrToInt(swapBytes(alarmMask));
                recordMask |= StringValueHelper.hexStrToInt(swapBytes(cameraMask0));
            }
            catch
            {
                ругнуться(string.Empty, fileName);
            }

            try
            {
                // The misc field is a single hex character, so it is not swapped.
                miscMask |= StringValueHelper.hexStrToInt(miscMaskHex);
            }
            catch
            {
                ругнуться(string.Empty, fileName);
            }

            timeMin = Math.Min(timeMin, времяЗаписи);
            timeMax = Math.Max(timeMax, времяЗаписи);
        }

        /// <summary>
        ///     Функция поменяет 2 байта местами в имени файла.
        /// Например.
        ///     <code>1032 => 0103</code>
        /// (младшая тетрадка приходит первой).
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private static string swapBytes(string value)
        {
            // Trace: "ABCD" gives "CDAB"; "ABCDEF" gives "CDAB" followed by the leftover "EF"
            // unchanged; an empty string gives an empty string.
            string result = string.Empty;
            int index = 0;
            while (value.Length >= BitsInHexChar)
            {
                result += value.Substring(BitsInHexChar / 2, BitsInHexChar / 2);

                result += value.Substring(0, BitsInHexChar / 2);

                value = value.Substring(BitsInHexChar);

                index += BitsInHexChar;
            }

            result += value;
            return result;
        }

        /// <summary>
        /// Every call here passes an empty prefix, so the message starts with the file name.
        /// </summary>
        private void ругнуться(string началоРугани, string fileName)
        {
            logSystem.log_добавитьСобытие(
                new Событие(началоРугани + fileName + ". Запись пропущена.", ТипСобытияEnum.Предупреждение));
        }

        protected override void настроитьДиалогПрогресса()
        {
            this.диалогПрогресса.Caption = "Построение описания";
            this.диалогПрогресса.Decription = "Построение описания для " + sourcePath;
        }

        protected void заполнитьStorageRecInfo(ref StorageRecInfo info)
        {
            // With no records, the sentinels map to DateTime.MaxValue and DateTime.MinValue, which
            // never widen info's range.
            var началоЗаписи = timeMin == int.MaxValue ? DateTime.MaxValue : ВремяConverter.timeIndex2time(timeMin);
            var конецЗаписи = timeMax == int.MinValue ? DateTime.MinValue : ВремяConverter.timeIndex2time(timeMax);
            if (началоЗаписи < info.Начало)
            {
                info.Начало = началоЗаписи;
            }

            if (конецЗаписи > info.Конец)
            {
                info.Конец = конецЗаписи;
            }

            // Bit i maps to camera i for i 0..15, e.g. recordMask 0x5 adds cameras 0 and 2 unless
            // info already lists them.
            int cameraMaskIndex = 1;
            for (int i = 0; i < 16; i++)
            {
                if ((recordMask & cameraMaskIndex) != 0 && !ужеЕстьТакойИсточник(info.Камеры, i))
                {
                    info.добавитьКамеру(i);
                }

                cameraMaskIndex <<= 1;
            }

            // Ends as the highest sound bit index that was set, or 0 when soundMask is empty.
            int соднуемыйСЛевойЗвук = 0;
            int soundMaskIndex1 = 1;
            for (int i = 0; i < 16; i++)
            {
                if ((soundMask & soundMaskIndex1) != 0)
                {
                    AudioChannel уголокЛюбойМикрофонСтандартныйЗвук = new AudioChannel(i, false);
                    if (!ужеЕстьТакойИсточник(info.Звуки, уголокЛюбойМикрофонСтандартныйЗвук))
                    {
                        info.добавитьЗвук(уголокЛюбойМикрофонСтандартныйЗвук, i);
                    }

                    соднуемыйСЛевойЗвук = i;
                }

                soundMaskIndex1 <<= 1;
            }

            int soundMaskIndex = 1;
            // Misc bits 0 and 1 map to channels last and last+1 with the true flag; e.g. soundMask
            // 0x4 gives last = 2, and miscMask 0x3 then adds channels (2,true) and (3,true).
            for (int i = соднуемыйСЛевойЗвук; i < соднуемыйСЛевойЗвук + 2; i++)
            {
                if ((miscMask & soundMaskIndex) != 0)
                {
                    AudioChannel sound = new AudioChannel(i, true);
                    if (!ужеЕстьТакойИсточник(info.Звуки, sound))
                    {
                        info.добавитьЗвук(sound, i);
                    }
                }

                soundMaskIndex <<= 1;
            }
        }

        /// <summary>
        /// The foreach casts each item to АудиоЗаглушка, so the collection must hold only that
        /// type; the int overload below needs IЗаглушка items and compares ПорядковыйНомер.
        /// </summary>
        private bool ужеЕстьТакойИсточник(System.Collections.ICollection устройства, AudioChannel audioChannel)
        {
            foreach (АудиоЗаглушка устройство in устройства)
            {
                if (устройство.AudioChannel.Equals(audioChannel))
                {
                    return true;
                }
            }

            return false;
        }

        private bool ужеЕстьТакойИсточник(System.Collections.ICollection устройства, int index)
        {
            foreach (IЗаглушка устройство in устройства)
            {
                if (устройство.ПорядковыйНомер == index)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Построение описания для записей локального хранилища.
    /// </summary>
    public class МеханизмПостроенияОписанияХранилища : МеханизмПостроенияОписания
    {
        public МеханизмПостроенияОписанияХранилища(
            Control parentDialog, ILogSystem logSystem, PathString sourcePath)
            : base(parentDialog, logSystem, sourcePath)
        {
        }

        protected override void обходЗаписей(
            PathString path, Func<StorageSegmentFilesInfo, bool> handler)
        {
            try
            {
                // A failed read is ignored and StorageVersion stays 0, which leaves every record
                // unanalysed.
                StorageVersion = StorageReader.ReadVersion(path);
            }
            catch (Exception)
            {
            }

            // Both readers walk the same folder with the same handler; the ext3 reader starts from
            // DateTime.MinValue, so only the range given to начать limits it.
            Ext3DriveStorageReader.обходЗаписей(this.sourcePath, handler, DateTime.MinValue, this.logSystem);
            FolderStorageReader.обходЗаписей(this.sourcePath, handler, logSystem);
        }

        protected override void сохранитьРезультаты()
        {
            записатьInfoXML();
        }

        private void записатьInfoXML()
        {
            StorageRecInfo info = null;
            if (перезаписатьСуществующее)
            {
                // Overwriting starts from an empty description, so earlier cameras, channels and
                // times are dropped.
                info = new StorageRecInfo(sourcePath);
            }
            else
            {
                try
                {
                    // тут пытаемся прочитать существуюшую info-шку если есть если нет создаем
                    info = new StorageRecInfo(sourcePath, string.Empty);
                }
                catch (Exception e)
                {
                    string событие = "Ошибка создания описания хранилища: " + e.Message;
                    logSystem.log_добавитьСобытие(new Событие(событие, ТипСобытияEnum.Ошибка));
                    // If the existing description cannot be loaded, nothing is written.
                    return;
                }
            }

            заполнитьStorageRecInfo(ref info);

            try
            {
                // A save failure is logged, and the filled description is not kept anywhere else.
                info.сохранить(sourcePath);
            }
            catch (Exception e)
            {
                string mesg = "Ошибка при сохранении описания хранилища: " + e.Message;
                logSystem.log_добавитьСобытие(new Событие(mesg, ТипСобытияEnum.Ошибка));
            }
        }
    }

    /// <summary>
    /// Построение описания для записей на винте.
    /// </summary>
    public class МеханизмПостроенияОписанияВинта : МеханизмПостроенияОписания
    {
        public МеханизмПостроенияОписанияВинта(
            Control parentDialog, ILogSystem logSystem, Хранилище хранилище)
            : base(parentDialog, logSystem, хранилище.Папка)
        {
            this.хранилище = хранилище;
        }

        /// <summary>
        /// Supplies both the folder walked (through the base constructor) and the existing
        /// DevicesInfo that is merged into when not overwriting.
        /// </summary>
        private Хранилище хранилище;

        protected override void обходЗаписей(
            PathString path, Func<StorageSegmentFilesInfo, bool> handler)
        {
            Ext3DriveStorageReader.обходЗаписей(this.sourcePath, handler, DateTime.MinValue, this.logSystem);
        }

        protected override void сохранитьРезультаты()
        {
            // Without overwrite, new cameras, channels and a wider time range are added to the
            // current DevicesInfo; обновитьИз then applies the result to the storage.
            var info = перезаписатьСуществующее ? new StorageRecInfo() : хранилище.DevicesInfo;
            заполнитьStorageRecInfo(ref info);
            хранилище.обновитьИз(info);
        }
    }
}
