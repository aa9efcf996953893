/*
 * Locates the MySQL server installation and its data folder, and moves that folder elsewhere. The
 * data folder is read from the server's ini file, with data\mysql under the install path as the
 * fallback. MoveDataToNewFolder copies the current folder to the new path, then records the old
 * folder for later deletion and points both the ini and the stored path at the new one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using static Alrelin.BL.BD.Registry;
using Alrelin.Extentions.Loging;
using Alrelin.AppFramework;

namespace Alrelin.BL.Install.SQL
{
    	//MySQL
    
	public class DataDirDispatcher
	{
        #region Public Methods

        public static void MoveDataToNewFolder(string path)
        {
            string oldPath = SQLInstallPathViewer.SQLDatabaseDirectoryPath;

            // The full paths are compared, so only the current folder itself is treated as the
            // same place.
            if (String.Equals(path, oldPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // If the copy fails, the error is logged and shown, and the method returns before any
            // setting changes, so the ini and the stored path still name the old folder.
            try
            {
                DirectoryDispatcher.CopyFolder(oldPath, path);
            }
            catch (Exception ex)
            {
                 Log.AddLog(ex);
                 MessageBox.Show(
                    String.Format("При копировании произошла ошибка:\r\n{0}", ex.Message),
                    "Domination АВТО",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                    return;
            }

            // The old folder is only recorded here, not deleted. Deleting it is left to whatever
            // reads OldDatabaseDirectoryToDelete.
            MySQL.OldDatabaseDirectoryToDelete = oldPath;

            MySQL.Ini.SetDataDirToIni(path);
            MySQL.SetDatabaseDirPath(path);
        }

        #endregion Public Methods
    }

    public class SQLInstallPathViewer
    {
        #region Public Properties

        /// <summary>
        /// The install path is not checked here: a null path concatenates as empty and yields the
        /// relative "\bin\mysqld-nt.exe".
        /// </summary>
        public static string ExeFilePath
        { 
			get
			{
				return MySQL.GetInstalledCRSQLServerPath() + "\\bin\\mysqld-nt.exe";
			} 
        }

        public static string IniFilePath
        { 
			get
			{
				var installPath = MySQL.GetInstalledCRSQLServerPath();

				if (String.IsNullOrEmpty(installPath))
					throw new Exception("Невозможно найти файл установок MySQl");

				return installPath + "\\my.ini";
			}
        }

        public static string SQLDatabaseDirectoryPath
        { 
			get
			{
				string result = MySQL.Ini.GetDataDirFromIni();
				if (!String.IsNullOrEmpty(result))
					return result;

				// For example, with no datadir in the ini and an install path of C:\srv, this
				// gives C:\srv\data\mysql.
				result = MySQL.GetInstalledCRSQLServerPath();
				return result + "\\data\\mysql";
			}
        }

        #endregion Public Properties
    }

    public abstract class SQLTracer
    {
        #region Public Properties

        public static bool IsSQLInstalled
        {
            get
            {
                // True only when the install path is known and both the server executable and
                // my.ini exist. The null check runs first, so IniFilePath's exception for a
                // missing path is not reached through a null path.
                var installPath = MySQL.GetInstalledCRSQLServerPath();
                return
                    installPath != null &&
                    File.Exists(SQLInstallPathViewer.ExeFilePath) &&
                    File.Exists(SQLInstallPathViewer.IniFilePath);
            }
        }

        #endregion Public Properties
    }
}
