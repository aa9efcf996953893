/*
 * Reads and writes named options through OptionsRequester. It also converts the image deletion
 * setting between its stored form, a single signed number, and a pair made of a limit kind and a
 * value. The sign carries the kind: zero means none, a negative number means a size limit, and a
 * positive one means a time limit. Reads that fail to fetch or parse fall back to fixed defaults
 * rather than throwing.
 */
using System;
using Alrelin.Extentions.Loging;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD;

namespace Alrelin.BL.Net
{
    public abstract class Options
    {
        #region параметры ImageServer дополнительного видеомодуля

        internal static readonly string _imageServerDeleteImagesEntryName = "imageServer_deleteImagesFlag";

        public static long DeleteImagesNumber
        {
            get
            {
                try
                {
                    // Any exception from the lookup or from parsing, such as a missing or
                    // non-numeric value, gives 0, and DBImageNumberToConfigParams decodes that as
                    // SizeLimit.None.
                    return long.Parse(OptionsRequester.GetOption(_imageServerDeleteImagesEntryName));
                }
                catch
                { return 0; }
            }
            set
            {
                OptionsRequester.AddOption(_imageServerDeleteImagesEntryName, value.ToString());
            }
        }

        #endregion параметры ImageServer дополнительного видеомодуля
        #region параметры поиска

        private static readonly string _keepingTimeEntryName = "keepingRecordsTime";
        /// <summary>
        /// Write errors are logged and swallowed, so the caller gets no sign that the value was not
        /// saved.
        /// </summary>
        public static void SetKeepingTimeDBRecord(string value)
        {
            try
            {
                OptionsRequester.AddOption(_keepingTimeEntryName, value);
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
        }
        public static long GetKeepingTimeDBRecord()
        {
            try
            {
                // If the stored value can't be read or parsed as a long, the method returns 10000
                // instead.
                return long.Parse(OptionsRequester.GetOption(_keepingTimeEntryName));
            }
            catch (Exception)
            {
                return 10000;
            }
        }

        #endregion параметры поиска
        #region параметры работы с БД

        /// <summary> Конвертация из отрицательного числа целого длинного с DB в 
        /// стандартный параметр по ключу</summary>
        /// <param name="dbNumber">Параметр в базе данных</param>
        /// <param name="limit">параметр перечислит в конфиге</param>
        /// <param name="configParam">параметр</param>
        public static void DBImageNumberToConfigParams(long dbNumber, out SizeLimit limit,
            out long configParam)
        {
            if (dbNumber == 0)
            {
                limit = SizeLimit.None;
                configParam = 0;
                return;
            }

            // Example: -500 gives SizeLimit with 500, while 500 gives TimeLimit with 500.
            if (dbNumber < 0)
            {
                limit = SizeLimit.SizeLimit;
                configParam = -dbNumber;
            }
            else
            {
                limit = SizeLimit.TimeLimit;
                configParam = dbNumber;
            }

        }

        /// <summary>
        /// Decodes the value stored now; a failed read decodes as None with 0.
        /// </summary>
        public static void DBImageNumberToConfigParams(out SizeLimit limit,
            out long configParam)
        {
            DBImageNumberToConfigParams(DeleteImagesNumber, out limit, out configParam);
        }

        /// <summary>
        /// Reverses DBImageNumberToConfigParams: SizeLimit with 500 gives -500. None, or any other
        /// value, gives 0 and drops the number. The number passed in should be positive, because a
        /// negative one with SizeLimit is stored as a positive number and reads back as TimeLimit.
        /// </summary>
        public static long ConfigParamsToDBImageNumber(SizeLimit limit, long dbNumber)
        {
            switch (limit)
            {
                case SizeLimit.SizeLimit:
                    return -dbNumber;
                case SizeLimit.TimeLimit:
                    return dbNumber;
                default://none
                    return 0;
            }
        }

        public static void SaveConfigParams(SizeLimit limit, long dbNumber)
        {
            // Goes through the DeleteImagesNumber setter, so the pair is saved as a single signed
            // option value.
            DeleteImagesNumber = ConfigParamsToDBImageNumber(limit, dbNumber);
        }

        #endregion параметры работы с БД
    }
}
