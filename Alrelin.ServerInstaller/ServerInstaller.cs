/*
 * Hooks a server application into the .NET installer framework so that install, uninstall and
 * rollback each write progress to an install log. Install warns the user, without stopping, when
 * the database server or the required client is missing or too old. It then runs the base
 * installation and records the install directory and version under Registry.Server. Finally it
 * copies old profiles into the common application data directory. Each override logs any exception
 * and rethrows it, and calls Log.CloseInstant in a finally block whether the step succeeded or
 * threw.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;

using Alrelin.BL.BD;
using Alrelin.BL.Install.SQL;
using Alrelin.AppFramework;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.Extentions.Loging;

namespace Alrelin.ServerInstaller
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil or an MSI custom action find and
    /// run this class.
    /// </summary>
    [RunInstaller(true)]
    public class ServerInstaller : Installer
    {
        #region Constants

        /// <summary>
        /// Used as the caption of every warning box shown during installation.
        /// </summary>
        public const string AppName = "Domination АВТО Сервер Setup";

        #endregion
        #region Overrides

        public override void Install(IDictionary stateSaver)
        {
           

            try
            {
                InstallLog.AddLog("Установка Domination АВТО Сервер начата.");
               

                // A missing SQL server only produces a warning and the installation continues; the
                // user must install the database separately.
                if (!SQLTracer.IsSQLInstalled)
                {
                    InstallLog.AddLog("БД не была обнаружена, выдано предупреждение пользователю.");
                    MessageBox.Show(
                        @"Сервер базы данных, необходимый для работы программы Domination АВТО Сервер, не установлен. Базу данных необходимо установить вручную с помощью ""SQL\SQLSetup.exe"", размещенном на установочном диске.", 
                        AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // Runs any child installers; the extra steps below only happen if this succeeds.
                base.Install(stateSaver);
                InstallLog.AddLog("Базовая установка успешна");

                // Only OldVersion and NotInstalled show a warning; any other state passes through
                // silently, and installation goes on in every case.
                switch (DominationWatcher.DominationInstalledState)
                {
                    case ActiveXInstallState.OldVersion:
                        InstallLog.AddLog("Установленный Domination имеет слишком старую версию");
                        // The message includes the minimum client build date, formatted as a short
                        // date in the current culture.
                        MessageBox.Show(
                            string.Format(
                            "Для работы программы Domination АВТО Сервер необходима более новая версия клиента Domination.\r\n" +
                            "Не забудьте установить новую версию Domination после завершения текущей установки.\r\n" +
                            "Дата сборки указана в окне \"О программе\" ( Помощь -> О программе-> Дата сборки ).\r\n" +
                            "Domination должен быть собран не ранее {0}.",
                            App.DominationControlBuildDate.ToShortDateString()), 
                            AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case ActiveXInstallState.NotInstalled:
                        InstallLog.AddLog("Domination не был обнаружен, выдано предупреждение пользователю.");
                        MessageBox.Show(
                            "Domination, необходимый для работы программы Domination АВТО Сервер, не обнаружен. Не забудьте установить новую версию Domination после завершения текущей установки.",
                            AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                }
                // assemblypath is supplied by the installer context and holds the full path of
                // this assembly, so its directory is the install folder.
                var path = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
                IInstallConfig info = ConfigManager.Instance.Current;

                InstallLog.AddLog(string.Format("installPath = {0}", path));
                InstallLog.AddLog(string.Format("Version     = {0}", info.ServerVersion));

                // The registry is written only after the base install succeeds, so a failed base
                // install leaves these values unchanged.
                Registry.Server.InstallPath = path; 
                Registry.Server.Version = info.ServerVersion;

                // Перемещаем профиль туда, где чтение/запись разрешены
                InstallLog.AddLog("Перемещение старых профилей");
                // Takes the install folder so that profiles left there can be copied to the common
                // application data directory.
                Alrelin.AppFramework.Installation.PathHelper.CopyOldProfileToCommonAppDataDir(path);

                InstallLog.AddLog("Установка Domination АВТО Сервер успешна");
            }
            catch(Exception ex){
                InstallLog.AddLog(ex);
                // Rethrowing after logging lets the installer framework see the failure and start
                // Rollback.
                throw;
            }
            finally{
                Log.CloseInstant();
            }

        }

        /// <summary>
        /// Adds nothing beyond logging around the base uninstall; the registry values and copied
        /// profiles written by Install are not removed here.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                InstallLog.AddLog("Удаление Domination АВТО Сервер начато.");

                InstallLog.AddLog("Базовое удаление Domination АВТО Сервер");
                base.Uninstall(savedState);
                
                InstallLog.AddLog("Удаление Domination АВТО Сервер закончено.");
            }
            catch (Exception ex)
            {
                InstallLog.AddLog(ex);
                throw;
            }
            finally
            {
                Log.CloseInstant();
            }
        }

        /// <summary>
        /// Only the base rollback runs; registry values set during Install are not reverted here.
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            try
            {
                InstallLog.AddLog("Откат установки Domination АВТО Сервер начат.");

                InstallLog.AddLog("Базовый откат Domination АВТО Сервер начат.");
                base.Rollback(savedState);

                InstallLog.AddLog("Откат установки Domination АВТО Сервер закончен.");
            }
            catch (Exception ex)
            {
                InstallLog.AddLog(ex);
                throw;
            }
            finally
            {
                Log.CloseInstant();
            }
        }

        #endregion
    }
}
