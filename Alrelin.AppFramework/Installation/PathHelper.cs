/*
 * Computes per-application data folders under the user's roaming application-data directory, moves
 * files from an older folder into them, and saves files through a temporary copy. The migration
 * overloads all end in the three-argument version. That version moves the files matching one mask
 * and reports failures by logging and a message box instead of throwing. UndirectSaveFile lets the
 * caller's delegate write to a temp path and then moves the result over the target.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using Alrelin.Extentions.Loging;

namespace Alrelin.AppFramework.Installation
{
    public class PathHelper
    {
        #region Private Const

        private const string CompanyName = "Torlarex";
        private const string MaskLog = "*.log";
        private const string MaskDominationProfile = "*.xml";
        private const string MaskProfile = "*.xmll";
        private const string LogDominationDirectoryName = "Log";

        #endregion

        #region Public static

        /// <summary>
        /// Путь где надо хранить данные
        /// </summary>
        public static string GetCommonDataPathForThisApp()
        {
            ApplicationType appType = App.ApplicationType;
            // Archive shares the Server data folder, so both application types read and write the
            // same location.
            if (appType == ApplicationType.Archive) appType = ApplicationType.Server;
            return GetCommonDataPath(appType);
        }

        public static string GetCommonDataPath(ApplicationType appType)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string appName = App.GetAppName(appType);
            // The path is the ApplicationData folder, then the company folder constant, then the
            // name App.GetAppName returns.
            return Path.Combine(path, CompanyName, appName);
        }

        public static string GetAssemblyFolderPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Перенос старых настроек пользователя
        /// </summary>
        public static void CopyOldProfileToCommonAppDataDir(string old_dir, string new_dir, string fileMask)
        {
            try
            {
                if (!Directory.Exists(new_dir))
                    Directory.CreateDirectory(new_dir);
                // Directory.GetFiles throws when old_dir does not exist; that lands in the outer
                // catch and shows the message box.
                foreach (var file_to_move in Directory.GetFiles(old_dir, fileMask))
                {
                    string file_name = Path.GetFileName(file_to_move);
                    string path_to_save = Path.Combine(new_dir, file_name);
                    // A file that already exists in new_dir is kept and the old one is deleted. A
                    // failed delete is only logged, so the loop goes on to the next file.
                    if (!File.Exists(path_to_save))
                        File.Move(file_to_move, path_to_save);
                    else
                    {
                        try
                        {
                            File.Delete(file_to_move);
                        }
                        catch (Exception exDel)
                        {
                            Log.AddLog(exDel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure stops the loop: files already moved stay moved, and the user
                // is asked to move the rest by hand.
                Log.AddLog(ex);
                MessageBox.Show("Ошибка при переносе настроек предыдущей версии: " + ex.Message +
                    Environment.NewLine + "Перенесите xml-файлы из папки \"" + old_dir + "\"" +
                    Environment.NewLine + "в папку \"" + new_dir + "\" вручную.");
            }
        }

        public static void CopyOldProfileToCommonAppDataDir(string oldDir, ApplicationType appType, string[] additionalMasks = null)
        {
            string newPath = GetCommonDataPath(appType);
            // Log files move first, then the two profile masks; each pass stands alone because the
            // called overload catches its own errors.
            CopyOldProfileToCommonAppDataDir(oldDir, newPath, MaskLog);
            CopyOldProfileToCommonAppDataDir(oldDir, newPath, MaskDominationProfile);
            CopyOldProfileToCommonAppDataDir(oldDir, newPath, MaskProfile);
            // Delete de log files
            try
            {
                // The old Log subfolder is deleted recursively, together with its contents, rather
                // than moved.
                var pathToDelete = Path.Combine(oldDir, LogDominationDirectoryName);
                if (Directory.Exists(pathToDelete))
                    Directory.Delete(pathToDelete, true);
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            // Caller-supplied masks are migrated the same way, after the built-in ones.
            if (additionalMasks != null)
                foreach (var s in additionalMasks)
                {
                    CopyOldProfileToCommonAppDataDir(oldDir, newPath, s);
                }
        }

        /// <summary>
        /// Перенос старых настроек этого приложения
        /// </summary>
        public static void CopyOldProfileToCommonAppDataDir(string oldDir)
        {
            CopyOldProfileToCommonAppDataDir(oldDir, App.ApplicationType);
        }

        /// <summary> 
        /// Функция для сохранения файлов на файловую систему через временный файл
        /// </summary> 
        /// <param name="saveFunc">Сохраняет в файл по переданному пути</param> 
        /// <param name="fullFileName">куда должен быть в итоге сохранен файл</param> 
        /// <returns>false в случае неудачи</returns> 
        public static bool UndirectSaveFile(PathHelperDelegate saveFunc, string fullFileName)
        {
            try
            {
                string fileName = Path.GetFileName(fullFileName);
                string tempPath = Path.GetTempPath();
                // Only the file name is kept, so the temp file is the target's name inside the
                // temp folder; a leftover from an earlier save is deleted first.
                tempPath = Path.Combine(tempPath, fileName);
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
                saveFunc(tempPath);
                // The target is removed only after saveFunc has returned, so a throwing saveFunc
                // leaves the existing file untouched and the method returns false.
                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);
                File.Move(tempPath, fullFileName);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion

        #region Internal

        public delegate void PathHelperDelegate(string fileName);

        #endregion
    }
}
