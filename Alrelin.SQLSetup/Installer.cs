/*
 * Installs and removes the bundled database server as a Windows service named by _serviceName,
 * reporting most problems through InstallLog and message boxes and returning false rather than
 * throwing. InstallSQL runs three guarded phases in order. First it checks for another server,
 * unpacks the archive through the NeedUnzip event and records the install and data paths via
 * SqlDirManager. Next it builds the service command line and opens DirectServiceInstaller. Last,
 * depending on the service's current state, it stops, removes, re-registers and starts the
 * service. UninstallSQL stops and removes the service, clears the stored settings and deletes
 * files under the recorded install directory; a handler must be attached to NeedUnzip before
 * InstallSQL is called, or it throws.
 */
namespace Alrelin.SQLSetup
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Alrelin.Extentions.Loging;
    using Alrelin.SQLSetup.Services;

    /// <summary>
    /// Declared abstract and holds only static members, so it is never instantiated and its state,
    /// including the NeedUnzip subscriber list, is shared process-wide.
    /// </summary>
    public abstract class Installer
    {
        /// <summary>
        /// Title used by the message boxes in this class; the data-directory question repeats the
        /// same text as a literal instead of using this field.
        /// </summary>
        private static readonly string _caption = "Domination АВТО Setup";
        /// <summary>
        /// Used as both the service name and the display name when the service is registered, for
        /// every status query, stop, start and removal, and as the last argument of serviceCommand.
        /// </summary>
        private static readonly string _serviceName = "SQLServerCR";
        private static readonly string _dataFolderName = "data";
        /// <summary>
        /// Begins with a backslash because it is appended directly to the Program Files path, e.g.
        /// C:\Program Files + \SQL\SQLCR gives C:\Program Files\SQL\SQLCR.
        /// </summary>
        private static readonly string _mySQLInternalInstallPath = @"\SQL\SQLCR";

        /// <summary>
        /// The handler receives the archive path and a target directory ending in a backslash;
        /// InstallSQL goes on to write paths and ini settings as soon as the call returns, so
        /// extraction must be finished by then.
        /// </summary>
        public delegate void NeedUnzipHandler(string zipPath, string targetDir);

        /// <summary>
        /// Static multicast event: subscriptions last for the process and nothing here removes
        /// them, so a handler attached twice runs the extraction twice.
        /// </summary>
        public static event NeedUnzipHandler NeedUnzip;

        /// <summary>
        /// Returns true only when every step of the branch chosen for the service's current state
        /// succeeds; each handled failure is logged, shown to the user and returns false.
        /// </summary>
        public static bool InstallSQL(string zipFilePath)
        {
            // Checked before any logging or disk work and outside every try block, so a missing
            // handler reaches the caller as an exception instead of a false result.
            if (NeedUnzip == null)
            {
                throw new Exception("Ошибка в программе. NeedUnzip == null");
            }

            InstallLog.AddLog("Установка SQL начата");

            // Stays false until the service switch completes without an exception.
            var result = false;
            string serviceCommand;
            DirectServiceInstaller installer;
            // The same manager serves all phases; IsSQLInstalled is asked again in the service
            // phase to choose how to treat an existing service.
            var manager = new SqlDirManager();

            var internalInstallPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            internalInstallPath += _mySQLInternalInstallPath;

            InstallLog.AddLog("Путь установки MySql: " + internalInstallPath);

            try
            {
                // A non-null path means another server was detected; if the user declines to
                // continue, the exception is caught by the file-phase catch below and the method
                // returns false.
                string brandedPath = manager.GetInstalledBrandedMySQLServerPath();
                InstallLog.AddLog("brandedPath: " + brandedPath);

                if (brandedPath != null)
                {
                    InstallLog.AddLog(string.Format("Обнаружен посторонний сервер MySQL: {0}. Установка отменена.", brandedPath));

                    if (DialogResult.Yes !=
                        MessageBox.Show(
                            "Возможно, установлен посторонний сервер MySQL. Перед продолжением установки его необходимо удалить.\r\n\r\nПродолжить установку?",
                            _caption,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning))
                    {
                        throw new Exception("Установлен посторонний сервер MySQL. Установка прервана пользователем.");
                    }
                }

                // The archive must exist even when the server is already installed, because this
                // check runs before IsSQLInstalled.
                var fi = new FileInfo(zipFilePath);
                if (!fi.Exists)
                {
                    InstallLog.AddLog("Распаковка отменена, zip файл не найден");

                    throw new Exception(string.Format("Файл не найден: {0}", fi.FullName));
                }

                // Unpacking and data-directory setup run only when IsSQLInstalled is false;
                // otherwise the existing files and settings are kept and control goes straight to
                // the service phase.
                if (!manager.IsSQLInstalled())
                {
                    InstallLog.AddLog(string.Format("Распаковка SQL {0}->{1}", zipFilePath, internalInstallPath));

                    // A trailing backslash is added so the handler gets a directory form, e.g.
                    // C:\Program Files\SQL\SQLCR\.
                    NeedUnzip(zipFilePath, internalInstallPath + "\\");

                    InstallLog.AddLog("Запись в реестр о установке");
                    // UninstallSQL later takes its deletion root from GetInstalledCRSQLServerPath.
                    manager.SetInstalledCRSQLServerPath(internalInstallPath);

                    // The answer is applied only after GetDatabaseDirPath has been read, so No
                    // keeps the stored data directory and Yes replaces it with the result of
                    // SelectDataDir.
                    var dr = MessageBox.Show(
                        string.Format("База данных будет установлена в дирректорию {0}\n\rИзменить дирректорию установки?", internalInstallPath),
                        "Domination АВТО Setup",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
 
                    // A null or empty value here means the default location under the install path
                    // is used.
                    var dataFolderPath = manager.GetDatabaseDirPath();
                    
                    if (dr == DialogResult.Yes)
                    {
                        dataFolderPath = manager.SelectDataDir();
                    }

                    if (!string.IsNullOrEmpty(dataFolderPath))
                    {
                        InstallLog.AddLog(string.Format("Корневой каталог данных отличается от стандартного. {0}", dataFolderPath));

                        if (Directory.Exists(dataFolderPath))
                        {
                            // каталог существует
                            InstallLog.AddLog(string.Format("Директория {0} существует. Эта директория задана в качестве корневой", dataFolderPath));

                            // The chosen root gets a data subfolder, e.g. D:\Db becomes
                            // D:\Db\data\, and that string is what the ini receives.
                            var newDataFolderPath = dataFolderPath + "\\data\\";

                            manager.SetDataDirToIni(newDataFolderPath);

                            // Default data folder produced by extracting the archive under the
                            // install path.
                            var oldDataFolderPath = internalInstallPath + "\\data\\";

                            // GetFullPath normalises both paths and the comparison ignores case,
                            // so picking the install path itself (in any letter case) leaves the
                            // data in place; only a different folder triggers create, move and
                            // delete.
                            if (!string.Equals(Path.GetFullPath(newDataFolderPath), Path.GetFullPath(oldDataFolderPath), StringComparison.OrdinalIgnoreCase))
                            {
                                manager.CreateDataDir(newDataFolderPath);
                                // Order matters: the target is created before the move, and the
                                // old folder is deleted recursively only after its contents have
                                // been moved.
                                manager.MoveDataToNewFolder(newDataFolderPath, oldDataFolderPath);

                                InstallLog.AddLog(string.Format("Удаление временного каталога {0}", oldDataFolderPath));
                                Directory.Delete(oldDataFolderPath, true);
                                manager.OldDatabaseDirectoryToDelete = oldDataFolderPath;
                            }
                        }
                        else
                        {
                            InstallLog.AddLog(string.Format("Директория {0} не существует. Запись из реестра удалена. Используется каталог по умолчанию", dataFolderPath));
                            
                            // A stored path that no longer exists falls back to the default:
                            // ClearAdditionalSection drops the custom setting and the ini is
                            // pointed at the install path's data folder.
                            manager.ClearAdditionalSection();
                            manager.SetDataDirToIni(internalInstallPath + "\\data\\");
                        }
                    }
                    else
                    {
                        InstallLog.AddLog(string.Format("Корневой каталог данных - стандартный. {0}", internalInstallPath + "\\data\\"));
                        // Reached when GetDatabaseDirPath returned nothing and the user kept that
                        // choice.
                        manager.SetDataDirToIni(internalInstallPath + "\\data\\");
                    }
                }
                else
                {
                    InstallLog.AddLog("База данных уже установлена, распаковка отменена");
                }
            }
            catch (Exception ex)
            {
                InstallLog.AddLog("\r\nОшибка при распаковке:");
                InstallLog.AddLog(ex);

                MessageBox.Show(
                    string.Format("В процессе установки возникла непредвиденная ошибка.\r\nОписание ошибки: {0}", ex.Message),
                    _caption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return false;
            }
            
            try
            {                
                // Both paths come from the manager and feed the command line registered for the
                // service.
                string path = manager.ExeFilePath();
                string cnffile = manager.IniFilePath();
    
                // Quotes keep paths with spaces intact, e.g. exe C:\P\bin\srv.exe and ini
                // C:\P\my.ini give "C:\P\bin\srv.exe" --defaults-file="C:\P\my.ini" SQLServerCR.
                serviceCommand = string.Format(@"""{0}"" --defaults-file=""{1}"" {2}", path, cnffile, _serviceName);

                // Construction has its own catch so a failure to open the Service Control Manager,
                // which the message ties to administrator rights, gets a specific explanation; the
                // outer catch covers errors while building the paths.
                try
                {
                    installer = new DirectServiceInstaller();
                }
                catch (Exception ex)
                {
                    InstallLog.AddLog("\r\nНевозможно открыть Service Control Manager:");
                    InstallLog.AddLog(ex);

                    MessageBox.Show(
                        string.Format("Служба не может быть запущена, невозможно открыть Service Control Manager. Для установки необходимо обладать правами администратора.\r\nОписание ошибки: {0}", ex.Message),
                        _caption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    
                    return false;
                }
            }
            catch (Exception ex)
            {
                InstallLog.AddLog("\r\nОшибка при подготовке службы к запуску:");
                InstallLog.AddLog(ex);

                MessageBox.Show(
                    string.Format("В процессе установки возникла непредвиденная ошибка.\r\nОписание ошибки: {0}", ex.Message),
                    _caption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return false;
            }
            
            try
            {                
                // The branch depends on this status; an exception from it or from any service call
                // below is caught at the end of this phase.
                var status = installer.GetStatus(_serviceName);

                switch (status)
                {
                    // When the server is installed, a running service is stopped, removed,
                    // re-registered with the current serviceCommand and started, so the
                    // registration uses the current paths; when it is not installed nothing is
                    // done and the method still reports success.
                    case Win32Service.SERVICE_STATE.SERVICE_RUNNING:
                        {
                            if (manager.IsSQLInstalled())
                            {
                                // Each step returns false as soon as it fails, leaving the service
                                // in whatever state it had reached, e.g. stopped but still
                                // registered.
                                if (!installer.StopService(_serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не была остановлена. Попробуйте остановить ее вручную.", _serviceName),
                                        _caption, 
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не остановлена");
                                    return false;
                                }

                                if (!installer.UnInstallService(_serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не была удалена", _serviceName),
                                        _caption, 
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не удалена");
                                    return false;
                                }

                                if (!installer.InstallService(serviceCommand, _serviceName, _serviceName))
                                {
                                   MessageBox.Show(
                                       string.Format("Служба {0} не была установлена", _serviceName),
                                       _caption,
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Error);

                                   InstallLog.AddLog("Ошибка установки, служба не установлена");
                                   return false;
                                }

                                if (!installer.StartService(_serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не запущена. Попробуйте запустить ее вручную.", _serviceName),
                                        _caption, 
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не запущена");
                                    return false;
                                }
                            }

                            break;
                        }

                    // Every other existing state: if the server is installed the service is only
                    // started with its current registration; otherwise it goes through the same
                    // stop, remove, register and start sequence as a running service.
                    case Win32Service.SERVICE_STATE.SERVICE_STOPPED:
                    case Win32Service.SERVICE_STATE.SERVICE_START_PENDING:
                    case Win32Service.SERVICE_STATE.SERVICE_STOP_PENDING:
                    case Win32Service.SERVICE_STATE.SERVICE_CONTINUE_PENDING:
                    case Win32Service.SERVICE_STATE.SERVICE_PAUSE_PENDING:
                    case Win32Service.SERVICE_STATE.SERVICE_PAUSED:
                        {
                            if (manager.IsSQLInstalled())
                            {
                                if (!installer.StartService(_serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не запущена. Попробуйте запустить ее вручную.", _serviceName), 
                                        _caption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не запущена");
                                    return false;
                                }
                            }
                            else
                            {
                                if (!installer.StopService(_serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не была остановлена. Попробуйте остановить ее вручную.", _serviceName), 
                                        _caption,
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не остановлена");
                                    return false;
                                }
 
                                if (!installer.UnInstallService(_serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не была удалена", _serviceName), 
                                        _caption,
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не удалена");
                                    return false;
                                }
                                
                                if (!installer.InstallService(serviceCommand, _serviceName, _serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не была установлена", _serviceName), 
                                        _caption,
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не установлена");
                                    return false;
                                }

                                if (!installer.StartService(_serviceName))
                                {
                                    MessageBox.Show(
                                        string.Format("Служба {0} не запущена. Попробуйте запустить ее вручную.", _serviceName), 
                                        _caption,
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);

                                    InstallLog.AddLog("Ошибка установки, служба не запущена");
                                    return false;
                                }
                            }

                            break;
                        }

                    // No service yet, so it is registered with serviceCommand and started, without
                    // checking IsSQLInstalled.
                    case Win32Service.SERVICE_STATE.MY_SERVICE_NOT_EXISTS:
                        {
                            if (!installer.InstallService(serviceCommand, _serviceName, _serviceName))
                            {
                                MessageBox.Show(
                                    string.Format("Служба {0} не была установлена", _serviceName), 
                                    _caption, 
                                    MessageBoxButtons.OK, 
                                    MessageBoxIcon.Error);

                                InstallLog.AddLog("Ошибка установки, служба не установлена");
                                return false;
                            }

                            if (!installer.StartService(_serviceName))
                            {
                                MessageBox.Show(
                                    string.Format("Служба {0} не запущена. Попробуйте запустить ее вручную.", _serviceName), 
                                    _caption,
                                    MessageBoxButtons.OK, 
                                    MessageBoxIcon.Error);

                                InstallLog.AddLog("Ошибка установки, служба не запущена");
                                return false;
                            }

                            break;
                        }
                }

                // Also reached for any status not listed in the switch, which takes no action.
                result = true;
            }
            catch (Exception ex)
            {
                InstallLog.AddLog("\r\nОшибка при запуске службы:");
                InstallLog.AddLog(ex);

                MessageBox.Show(
                    string.Format("В процессе установки возникла непредвиденная ошибка.\r\nОписание ошибки: {0}", ex.Message),
                    _caption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                result = false;
            }
            
            // Disposed once the service phase finishes, whether it succeeded or threw.
            installer.Dispose();

            return result;
        }

        /// <summary>
        /// Returns false only when the Service Control Manager cannot be opened or the service
        /// cannot be stopped or removed; once the service is gone, file-deletion problems are only
        /// logged and true is returned.
        /// </summary>
        public static bool UninstallSQL()
        {
            InstallLog.AddLog("Удаление службы SQL");

            DirectServiceInstaller installer;

            try
            {
                installer = new DirectServiceInstaller();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("Невозможно открыть Service Control Manager. Для установки необходимо обладать правами администратора.\r\nОписание ошибки: {0}", ex.Message),
                    _caption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                InstallLog.AddLog("Ошибка открытия Direct Service Installer");
                InstallLog.AddLog(ex);

                return false;
            }

            // The status query and the service calls below are not wrapped in a try, so their
            // exceptions propagate to the caller.
            var status = installer.GetStatus(_serviceName);
                
            switch (status)
            {
                // Any active, pending or paused state is stopped before removal.
                case Win32Service.SERVICE_STATE.SERVICE_START_PENDING:
                case Win32Service.SERVICE_STATE.SERVICE_STOP_PENDING:
                case Win32Service.SERVICE_STATE.SERVICE_RUNNING:
                case Win32Service.SERVICE_STATE.SERVICE_CONTINUE_PENDING:
                case Win32Service.SERVICE_STATE.SERVICE_PAUSE_PENDING:
                case Win32Service.SERVICE_STATE.SERVICE_PAUSED:
                    {
                        if (!installer.StopService(_serviceName))
                        {
                            MessageBox.Show(
                                "Служба не остановлена", 
                                _caption,
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);

                            InstallLog.AddLog("Ошибка удаления, служба не остановлена");
                            return false;
                        }

                        if (!installer.UnInstallService(_serviceName))
                        {
                            MessageBox.Show(
                                "Служба не удалена", 
                                _caption,
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);

                            InstallLog.AddLog("Ошибка удаления, служба не удалена");
                            return false;
                        }

                        break;
                    }

                // An already stopped service only needs to be removed.
                case Win32Service.SERVICE_STATE.SERVICE_STOPPED:
                {
                    if (!installer.UnInstallService(_serviceName))
                    {
                        MessageBox.Show(
                            "Служба не удалена", 
                            _caption,
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Error);

                        InstallLog.AddLog("Ошибка удаления, служба не удалена");
                        return false;
                    }

                    break;
                }

                // With no service or an unlisted state there is nothing to remove, and cleanup of
                // the settings and files continues.
                case Win32Service.SERVICE_STATE.MY_SERVICE_NOT_EXISTS:
                default:
                    break;
            }
            
            installer.Dispose();

            var manager = new SqlDirManager();
            // Read before ClearReg, which is called next, so the recorded install path is captured
            // before the stored settings are cleared.
            var saveDir = manager.GetInstalledCRSQLServerPath();
            
            InstallLog.AddLog("Рабочий каталог SQL " + saveDir);            
            
            manager.ClearReg();

            // Without a recorded path there is nothing to delete, and the uninstall still counts
            // as successful.
            if (string.IsNullOrEmpty(saveDir))
            {
                InstallLog.AddLog("Файлы БД не были найдены. Их удаление отменено.");
                return true;
            }
            
            try
            {
                // Each subdirectory is deleted recursively and then each root file, each in its
                // own try so one locked item does not stop the rest.
                var dirPaths = Directory.GetDirectories(saveDir);
                foreach (var p in dirPaths)
                {
                    var fn = Path.GetFileName(p);
                    try
                    {
                        Directory.Delete(p, true);
                        InstallLog.AddLog(string.Format("Удалена дирректория {0}", fn));
                    }
                    catch
                    {
                        InstallLog.AddLog(string.Format("Не могу удалить директорию {0}", p));
                    }
                }

                var files = Directory.GetFiles(saveDir);
                foreach (var f in files)
                {
                    try
                    {
                        File.Delete(f);
                        InstallLog.AddLog(string.Format("Удален файл {0}", f));
                    }
                    catch
                    {
                        InstallLog.AddLog(string.Format("Не могу удалить файл {0}", f));
                    }
                }

                // Files in the database directory are deleted separately because a custom data
                // folder chosen during install can lie outside saveDir; only its files are
                // removed, not its subfolders.
                files = Directory.GetFiles(manager.GetDatabaseDirPath());
                foreach (var f in files)
                {
                    try
                    {
                        File.Delete(f);
                        InstallLog.AddLog(string.Format("Удален файл БД {0}", f));
                    }
                    catch
                    {
                        InstallLog.AddLog(string.Format("Не могу удалить файл {0}", f));
                    }
                }

                manager.SetDatabaseDirPath(saveDir);

                InstallLog.AddLog("Файлы БД были удалены");
            }
            catch (Exception ex)
            {
                InstallLog.AddLog("\r\nОшибка при удаления");
                InstallLog.AddLog(ex);
            }

            return true;
        }
    }
}
