/*
 * Tracks where the MySQL server used by the setup is installed and where its data lives, keeping
 * the paths in HKLM registry values and in the basedir, datadir and port entries of the server's
 * my.ini. Each my.ini access first resolves the file from the registry Location value, so that
 * value must be set before any ini method is called, or the method throws. The copy helpers let
 * the user pick a data folder, check it against the current datadir and copy the old data tree
 * into it, reporting errors through message boxes and the install log.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Alrelin.Extentions.Loging;

namespace Alrelin.SQLSetup.Services
{
	internal class SqlDirManager
	{
		/// <summary>
		/// Registry layout under HKLM: Location lives in _rootRegPath\_sqlSection, while the data
		/// directory and the old directory awaiting deletion live in
		/// _rootRegPath\_additionalSection.
		/// </summary>
		const string _rootRegPath = @"SOFTWARE\SQL DmnAuto";
		const string _sqlSection = "MySQL CR";
		const string _locationValueName = "Location";

		const string _additionalSection = "Const";				// секция для хранения путей к папкам
		const string _dataDirEntry_const = "DataDir";
		const string _oldDataDirEntry = "OldDataDir";

		/// <summary>
		/// Reads port from the [mysqld] section into a 20-char buffer and parses it. A missing key
		/// yields the empty default, which makes ushort.Parse throw FormatException; a value
		/// outside 0–65535 throws OverflowException.
		/// </summary>
		public ushort GetSQLServerPortFromIni()
		{
			string directoryPath = IniFilePath();
			const string section = "mysqld";
			const string key = "port";
			const string def = "";
			const uint size = 20;
			var returnedString = new System.Text.StringBuilder((int)size);
			string filePath = directoryPath;
			IniWorker.GetPrivateProfileString(section, key, def, returnedString, size, filePath);

			return ushort.Parse(returnedString.ToString());
		}

		#region Переменные уровня приложения

		// полный путь к файлу конфигураций my.ini
		internal string IniFilePath()
		{
			string result = GetInstalledCRSQLServerPath();

			if (string.IsNullOrEmpty(result))
				throw new Exception("Невозможно найти файл установок MySQl");

			return result + @"\my.ini";
		}

		// полный путь к исполняемому файлу db-сервера
		internal string ExeFilePath()
		{
			// No missing-location check here: a null install path yields just \bin\mysqld-nt.exe.
			return GetInstalledCRSQLServerPath() + @"\bin\mysqld-nt.exe";
		}

		// установленный путь из реестра
		internal string GetInstalledCRSQLServerPath()
		{
			string subkeyName = _rootRegPath + @"\" + _sqlSection;
			// An absent key is reported as a null path; the cast also gives null when the Location
			// value is missing.
			var key = Registry.LocalMachine.OpenSubKey(subkeyName);
			if (key == null) return null;

			string result = (string)key.GetValue(_locationValueName);
			key.Close();

			return result;
		}

		// получение корневой папки установки
		internal string GetInstalledBrandedMySQLServerPath()
		{
			try
			{
				// Scans the vendor key and returns the Location of the first subkey whose
				// lower-cased name contains both "server" and "mysql". Later matches are never
				// examined, and any registry error yields null.
				var mysql = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MySQL AB");
				if (mysql == null) return null;

				var names = mysql.GetSubKeyNames();

				foreach (var name in names)
				{
					var nm = name.ToLower();
					if (nm.IndexOf("server") != -1 && nm.IndexOf("mysql") != -1)
					{
						RegistryKey mydb = null;
						try
						{
							mydb = mysql.OpenSubKey(name);
							var path = (string) (mydb.GetValue(_locationValueName));
							mydb.Close();
							mysql.Close();
							return path;
						}
						catch
						{
							mysql.Close();
							if (mydb != null) mydb.Close();
							return null;
						}
					}
				}
				mysql.Close();
			}
			catch {}
			return null;
		}

		// создание ветки реестра
		internal void SetInstalledCRSQLServerPath(string path)
		{
			string subkeyName = _rootRegPath + @"\" + _sqlSection;
			// CreateSubKey opens the key if it already exists, so re-running only overwrites
			// Location. The ini write comes after the registry write because IniFilePath resolves
			// my.ini from that Location.
			var key = Registry.LocalMachine.CreateSubKey(subkeyName);
			if (key == null)
				throw new Exception("SetInstalledCRSQLServerPath : ошибка при обращении к реестру, не возможно создать ключ");

			key.SetValue(_locationValueName, path);
			key.Close();

			SetBaseDirToIni(path);
		}

		public void SetBaseDirToIni(string path)
		{
			SetPathToIniInternal(path, "basedir");
		}

		// пути в файле должны подаваться с разделителем '/'
		private void SetPathToIniInternal(string path, string entry)
		{
			string directoryPath = IniFilePath();
			if (Path.DirectorySeparatorChar == '\\')
				path = path.Replace(Path.DirectorySeparatorChar, '/');

			// Precondition: path is non-empty, otherwise indexing its last char throws. Example:
			// C:\MySQL\data becomes C:/MySQL/data/ and is written, quotes included, as
			// "C:/MySQL/data/" under [mysqld].
			if (path[path.Length - 1] != '/') path = path + "/";

			path = String.Format("\"{0}\"", path); // MySQL Connector 5.5

			const string section = "mysqld";
			string key = entry;
			string value = path;
			string filePath = directoryPath;
			IniWorker.WritePrivateProfileString(section, key, value, filePath);
		}

		public void SetDataDirToIni(string path)
		{
			SetPathToIniInternal(path, "datadir");
		}

		// место положение каталога данных
		public void SetDatabaseDirPath(string path)
		{
			// Stores the chosen data directory in the Const section, separately from the datadir
			// entry in my.ini.
			string subkeyName = _rootRegPath + @"\" + _additionalSection;
			var key = Registry.LocalMachine.CreateSubKey(subkeyName);
			if (key == null)
				throw new Exception("SetInstalledCRSQLServerPath : ошибка при обращении к реестру, не возможно создать ключ");

			key.SetValue(_dataDirEntry_const, path);
			key.Close();
		}

		public string GetDatabaseDirPath()
		{
			string subkeyName = _rootRegPath + @"\" + _additionalSection;
			var key = Registry.LocalMachine.OpenSubKey(subkeyName);
			if (key == null) return null;

			var result = (string)key.GetValue(_dataDirEntry_const);
			key.Close();

			return result;
		}

		public string GetDataDirFromIni()
		{
			string directoryPath = IniFilePath();
			const string section = "mysqld";
			const string key = "datadir";
			const string def = "";
			const uint size = 256;
			var returnedString = new System.Text.StringBuilder((int)size);
			string filePath = directoryPath;
			IniWorker.GetPrivateProfileString(section, key, def, returnedString, size, filePath);

			// Turns the forward slashes written by SetPathToIniInternal back into Windows
			// separators. A missing key gives an empty string, which SQLDatabaseDirectoryPath
			// treats as unset.
			return returnedString.ToString().Replace('/', '\\');
		}
		#endregion

		#region remove старый каталог
		public string OldDatabaseDirectoryToDelete
		{
			get
			{
				string subkeyName = _rootRegPath + @"\" + _additionalSection;
				var key = Registry.LocalMachine.OpenSubKey(subkeyName);
				if (key == null) return null;

				var result = (string)key.GetValue(_oldDataDirEntry);
				key.Close();

				return result;
			}
			set
			{
				string subkeyName = _rootRegPath + @"\" + _additionalSection;
				// Assigning null or empty deletes the remembered directory from disk and only then
				// removes the registry value. If the deletion throws, the value is kept, so a
				// later clear can retry it.
				if (string.IsNullOrEmpty(value))
				{
					// стираем значение

					string p = OldDatabaseDirectoryToDelete;
					if (string.IsNullOrEmpty(p))
						return;

					if (Directory.Exists(p))
					{
						try
						{
							Directory.Delete(p, true);
						}
						catch
						{
							return;
						}
					}

					var k1 = Registry.LocalMachine.OpenSubKey(subkeyName, true);
					if (k1 == null) return;

					k1.DeleteValue(_oldDataDirEntry, false);
					k1.Close();
					return;
				}

				// A new path first clears the previous one through this same setter, deleting that
				// directory before it is forgotten.
				OldDatabaseDirectoryToDelete = null;

				var key1 = Registry.LocalMachine.CreateSubKey(subkeyName);

				if (key1 == null)
					throw new Exception("OldDatabaseDirectoryToDelete_set : ошибка при обращении к реестру, не возможно создать ключ");

				key1.SetValue(_oldDataDirEntry, value);
				key1.Close();
			}
		}

		public void ClearAdditionalSection()
		{
			// перед чисткой комплетки, пытаемся не перенесенные каталоги, вдруг, опять не получится :(
			OldDatabaseDirectoryToDelete = null;
			string subkeyName = _rootRegPath + @"\" + _additionalSection;
			try
			{
				// Removes the whole Const subtree, including the data-dir path. Errors such as an
				// absent key are logged instead of thrown.
				Registry.LocalMachine.DeleteSubKeyTree(subkeyName);
			}
			catch (Exception e)
			{
				InstallLog.AddLog(e);
			}
		}
		#endregion

		#region Очистка

		// стираем установки из реестра .
		public void ClearReg()
		{
			string subkeyName = _rootRegPath + @"\" + _sqlSection;
			try
			{
				// Deleting this key removes Location, after which IsSQLInstalled reports false and
				// the ini methods throw.
				Registry.LocalMachine.DeleteSubKeyTree(subkeyName);
			}
			catch (Exception e)
			{
				InstallLog.AddLog(e);
			}
		}
		#endregion Очистка

		#region Проверка базы на наличие

		/// <summary>
		/// Если базы не установлено, то следует её установить
		/// </summary>
		/// <returns>false: не установлено / true: установлено</returns>
		public bool IsSQLInstalled()
		{
			try
			{
				// IniFilePath throws when Location is missing, so the catch also covers the
				// not-installed case and returns false.
				string installedCrSqlServerPath = GetInstalledCRSQLServerPath();
				string exPath = ExeFilePath();
				string iniPath = IniFilePath();

				return installedCrSqlServerPath != null
				       && File.Exists(exPath)
				       && File.Exists(iniPath);
			}
			catch (Exception e)
			{
				InstallLog.AddLog(e);
				return false;
			}
		}
		#endregion

		#region Методы копирования

		// Выбор каталога для хранения данных
		public string SelectDataDir()
		{
			var fbc = new FolderBrowserDialog
			{
				Description = "Выберите папку для сохранения данных"
			};

			fbc.ShowDialog();
			string newPath = fbc.SelectedPath;

			// An existing non-empty folder is rejected in favour of the current data directory,
			// and the user is told why.
			if (CheckNewDataFolder(newPath))
			{
				MessageBox.Show(
					String.Format(
						"Каталог задан не верно. Каталог {0} не пуст. Будет использован каталог по умолчанию.",
						newPath),
					"Domination АВТО Setup",
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);
				return SQLDatabaseDirectoryPath();
			}
			return newPath;
		}

		private bool CheckNewDataFolder(string path)
		{
			// True means rejection: the folder's parent differs from the current datadir's parent,
			// the folder exists, and it holds any file or subfolder. A folder that shares the
			// datadir's parent, or that does not exist yet, is accepted.
			return
				Path.GetDirectoryName(path) !=
				Path.GetDirectoryName(GetDataDirFromIni()) &&
				Directory.Exists(path) &&
				(Directory.GetDirectories(path).Length != 0 ||
				 Directory.GetFiles(path).Length != 0);
		}

		// функции пытается создать каталог, но не перебрасывает ошибки,а выводит их в messagebox
		internal bool CreateDataDir(string path)
		{
			// Also returns true when the folder already exists, because CreateDirectory does not
			// fail in that case.
			try
			{
				Directory.CreateDirectory(path);
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				MessageBox.Show(
					"Для создания этой папки необходимо обладать правами администратора",
					"Domination АВТО Setup",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			catch (Exception e)
			{
				MessageBox.Show(
					String.Format("Каталог для хранения записей базы данных задан неверно: {0}", e.Message),
					"Domination АВТО Setup",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			return false;
		}

		internal void MoveDataToNewFolder(string path, string oldPath)
		{
			// Skips the copy when both paths have the same parent, e.g. C:\db\new and C:\db\old.
			// Copy errors are logged and shown but not rethrown, so files copied before a failure
			// stay in place.
			if (Path.GetDirectoryName(path) == Path.GetDirectoryName(oldPath)) return;

			try
			{
				CopyFolder(oldPath, path);
			}
			catch (Exception e)
			{
				InstallLog.AddLog(e);
				MessageBox.Show(String.Format("При копировании произошла ошибка:\r\n{0}", e.Message), "Domination АВТО Setup", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		// полный путь для размещения БД
		private string SQLDatabaseDirectoryPath()
		{
			// Prefers the datadir from my.ini; if that is empty, it falls back to data\mysql under
			// the install path.
			string result = GetDataDirFromIni();
			if (!string.IsNullOrEmpty(result)) return result;

			result = GetInstalledCRSQLServerPath();
			return result + @"\data\mysql";
		}

		// копирование файлов папки БД
		// !!! Не кроссплатформенный вариант т.к. добавляем папку назначения и только потом проверяем её доступность
		private void CopyFolder(string src, string dist)
		{
			// Files are copied without overwrite, so an existing file with the same name throws an
			// IOException and stops the copy.
			if (!Directory.Exists(dist))
				Directory.CreateDirectory(dist);

			foreach (string file in Directory.GetFiles(src))
			{
				var fi = new FileInfo(file);
				fi.CopyTo(dist + "\\" + fi.Name);
			}
			foreach (string folder in Directory.GetDirectories(src))
			{
				var dir = new DirectoryInfo(folder);
				// Skips the subfolder that is dist itself, so copying into a folder nested inside
				// src does not recurse into its own output.
				if (dir.FullName != dist)
					CopyFolder(dir.FullName, dist + "\\" + dir.Name);
			}
		}

		#endregion Методы копирования

	}
}
