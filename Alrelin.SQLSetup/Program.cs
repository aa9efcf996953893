/*
 * Entry point of the setup tool, returning 0 on success and -1 on cancel or failure. It first
 * checks the protection key through HaspHelper, letting the user retry, cancel or fall back to a
 * demo (onlyMedia) install. On Windows it then installs and starts the bundled server via
 * Installer, with ZipWorker as the unzip handler, and copies the server port from the ini into the
 * shared configuration. After that it creates the database with DBCreator, configures Requester
 * with either the old root password (demo) or the configured one, and optionally changes the root
 * password.
 */
namespace Alrelin.SQLSetup
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Alrelin.Extentions.HaspWrapper;
    using Alrelin.Extentions.Loging;
    using Alrelin.SQLSetup.Controls;
    using Alrelin.SQLSetup.Services;
    using Alrelin.SQLSetup.Sql;
    using Mirivio.Extentions.Configuration;
    using Mirivio.Extentions.Configuration.Implimentation;
    
    public class App
    {
        public const string AppName = "Domination АВТО Setup";

        /// <summary>
        /// Relative file name, resolved against the folder of the running executable.
        /// </summary>
        private const string _zipFilePath = "sql.zip";

        /// <summary>
        /// Format string whose {0} receives the key error text; Yes, No and Cancel map to demo
        /// install, retry and abort.
        /// </summary>
        private const string MassageHaspError = 
            @"Ключ защиты HASP не обнаружен. Продолжить установку базы данных в демонстрационом режиме?

Для того, чтобы установить базу данных в демонстрационном режиме, нажмите кнопку ""Да"".

Для того, чтобы установить полную версию базы данных, вставьте ключ, дождитесь установки устройства и нажмите кнопку ""Нет"".

Для того, чтобы отменить установку, нажмите кнопку ""Отмена"".



Описание ошибки: {0}";

        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                InstallLog.AddLog("Установка базы данных начата");

                var onlyMedia = false;

                // A non-null error repeats the dialog: No queries the key again, Yes ends the loop
                // in demo mode and Cancel exits with -1; the default button is No, so pressing
                // Enter retries.
                var hasError = HaspHelper.Instance.GetHaspError();
                while (hasError != null)
                {
                    InstallLog.AddLog(string.Format("Ошибка Hasp: {0}", hasError));

                    var dr =
                        MessageBox.Show(
                            string.Format(MassageHaspError, hasError),
                            AppName,
                            MessageBoxButtons.YesNoCancel,
                            MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button2);
                    
                    if (dr == DialogResult.Cancel)
                    {
                        // пользователь прервал установку
                        InstallLog.AddLog("Пользователь прервал установку во время проверки ключа HASP.");
                        return -1;
                    }

                    if (dr == DialogResult.Yes)
                    {
                        // установка в демо режиме
                        onlyMedia = true;
                        hasError = null;

                        InstallLog.AddLog("Выбрана установка в демо режиме.");
                    }
                    else
                    {
                        hasError = HaspHelper.Instance.GetHaspError();
                    }
                }
                
                // E.g. an executable in C:\Setup gives C:\Setup\sql.zip.
                var zipPath = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + _zipFilePath;

                InstallLog.AddLog(string.Format("полный путь до zip файла: {0}", zipPath));

                // Shared configuration object; its DbPort is overwritten only on Windows, and its
                // credentials drive Requester below.
                var conf = ConfigManager.Instance.Current;
                // The bundled server (sql.zip) is installed as a Windows service only on Windows;
                // elsewhere the database is the server already running at the configured port.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // Attached before InstallSQL, which throws if NeedUnzip has no handler.
                    Installer.NeedUnzip += Installer_NeedUnzip;
                    // A false result is turned into an exception, which the outer catch shows
                    // before returning -1.
                    if (!Installer.InstallSQL(zipPath))
                    {
                        InstallLog.AddLog("Не удалось запустить сервер БД");
                        Log.CloseInstant();
                        throw new Exception("Не удалось запустить сервер БД. Перезагрузите компьютер и попробуйте еще раз.");
                    }
                
                    var manager = new SqlDirManager();
                    var dbPort = manager.GetSQLServerPortFromIni();


                    conf.DbPort = dbPort;
                }
                InstallLog.AddLog(string.Format("sql port = {0}", conf.DbPort));
 
                // A failed CreateDB aborts only in demo mode; a full install continues to
                // Requester regardless.
                var success = DBCreator.CreateDB(onlyMedia);
                if (onlyMedia && !success)
                {
                    MessageBox.Show("Установить базу данных в демонстрационном режиме не удалось. Возможно, база данных была уже установлена в полной версии.", AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -1;
                }

                var requester = Requester.Instance(onlyMedia);
                requester.SetDatabase();

                if (onlyMedia)
                {
                    // Demo mode connects with RootPasswordOld, the full install with Password.
                    requester.SetOptions(conf.DbPort, conf.UserName, conf.RootPasswordOld, conf.DatabaseName);
                }
                else
                {
                    requester.SetOptions(conf.DbPort, conf.UserName, conf.Password, conf.DatabaseName);    
                }
                
                // Optional: a Yes with a confirmed dialog changes the root password for
                // conf.AdminName.
                var dr2 = MessageBox.Show("Изменить пароль администратора (пользователя 'root')?", AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                if (dr2 == DialogResult.Yes)
                {
                    using (var frm = new UserPasswordForm("Пароль администратора", false, null))
                    {
                        frm.SetName(conf.AdminName);
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            requester.ChangeRootPsw(frm.Password, conf.AdminName);
                            requester.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("Ошибка при установке базы данных:\r\n{0}", ex.Message), 
                    AppName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);
 
                return -1;
            }
            
            // The success message is shown only when no command-line arguments were given, so a
            // caller passing any argument gets exit code 0 silently.
            if (args.Length == 0)
            {
                MessageBox.Show(
                    "Сервер базы данных успешно установлен",
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }

            return 0;
        }

        /// <summary>
        /// Exceptions from ZipWorker.Unzip propagate into InstallSQL's file-phase catch, which
        /// makes it return false.
        /// </summary>
        private static void Installer_NeedUnzip(string zipPath, string targetDir)
        {
            ZipWorker.Unzip(zipPath, targetDir);
        }
    }
}
