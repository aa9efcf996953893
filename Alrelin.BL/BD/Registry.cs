/*
 * Reads and writes the application's install state in the HKEY_LOCAL_MACHINE registry hive and in
 * a MySQL ini file. The private _baseKey property opens the application's own key on every access,
 * creating it if needed, and the nested Server and Client classes store their version and install
 * path values under it. The nested MySQL class works under a separate root path, where it records
 * the database directory and a pending old directory to delete. Its Ini class rewrites the datadir
 * entry of the ini file located by SQLInstallPathViewer. Server also sets and clears an autorun
 * entry under the Windows Run key.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Security;
using System.IO;
using System.Windows.Forms;
using Alrelin.AppFramework.WinApi;
using Alrelin.BL.Install.SQL;
using Alrelin.BL.WinApi;
using Alrelin.Extentions.Loging;

namespace Alrelin.BL.BD
{
    public abstract class Registry
    {
        /// <summary>
        /// Full path of the same key that _baseKey opens segment by segment; the Client password
        /// methods use it directly instead of going through _baseKey.
        /// </summary>
        private const String _fullKeyName = @"SOFTWARE\Torlarex\CarRecognizer";
        private const String _myKeyName = "CarRecognizer";

        /// <summary>
        /// Backing field that is overwritten on every read of _baseKey, so it holds the most
        /// recently opened handle rather than a cached one.
        /// </summary>
        static RegistryKey __baseKey;
        /// <summary>
        /// Each read opens a fresh writable key. If the key is missing or the open is denied, an
        /// exception sends control to the catch, which creates the keys and opens them again. If
        /// the key still cannot be opened, the getter throws rather than returning null.
        /// </summary>
        private static RegistryKey _baseKey
        {
            get
            {
                try
                {
                    // If an intermediate key is absent, the next chained OpenSubKey call runs on
                    // null and throws NullReferenceException. The catch treats that the same as a
                    // missing application key.
                    __baseKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Torlarex").OpenSubKey(_myKeyName, true);
                    if (__baseKey == null)
                        throw new Exception();
                }
                catch
                {
                    // CreateSubKey also opens an existing key, so this path works whether the
                    // parent key is missing or only the application subkey is. If SOFTWARE cannot
                    // be opened for writing, this exception leaves the getter.
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE", true).CreateSubKey("Torlarex");
                    key.CreateSubKey(_myKeyName);
                    __baseKey = key.OpenSubKey(_myKeyName, true);
                    if (__baseKey == null)
                        throw new Exception("Нет доступа к реестру. Ключ не может быть открыт или создан");
                }
                return __baseKey;
            }
        }


        public abstract class MySQL
        {
            /// <summary>
            /// Root of a registry area that is separate from the application key. Its values live
            /// under the _sqlSection and _additionalSection subkeys.
            /// </summary>
            const string _rootRegPath = @"SOFTWARE\SQL DmnAuto";
            const string _sqlSection = @"MySQL CR";
            const string _additionalSection = @"Const";
            const string _locationValueName = @"Location";
            const String _dataDirEntry_const = @"DataDir";
            const String _oldDataDirEntry = @"OldDataDir";

            /// <summary>
            /// Returns the Location value of the SQL subkey, or null when the subkey or the value
            /// is missing. The cast throws if the value is stored as a non-string type.
            /// </summary>
            public static String GetInstalledCRSQLServerPath()
            {
                String fullPath = _rootRegPath + "\\" + _sqlSection;
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(fullPath);
                if (key == null)
                    return null;

                String val = (String)key.GetValue(_locationValueName);
                key.Close();
                return val;
            }

            /// <summary>
            /// Writes the DataDir value, creating the subkey path when it does not exist yet, and
            /// replaces any earlier value.
            /// </summary>
            public static void SetDatabaseDirPath(String path)
            {
                String fullPath = _rootRegPath + @"\" + _additionalSection;
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(fullPath);
                if (key == null)
                    throw new Exception("SetInstalledCRSQLServerPath : ошибка при обращении к реестру, не возможно создать ключ");
                key.SetValue(_dataDirEntry_const, path);
                key.Close();
            }

            /// <summary>
            /// Registry slot for a database directory that is waiting to be removed. The getter
            /// returns null when the subkey or value is absent. Setting null or empty acts as a
            /// cleanup command: it deletes the recorded directory recursively and only then removes
            /// the value. Setting a path first runs that cleanup for any earlier entry, then
            /// records the new path.
            /// </summary>
            public static String OldDatabaseDirectoryToDelete
            {
                get
                {
                    String fullPath = _rootRegPath + "\\" + _additionalSection;
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(fullPath);
                    if (key == null)
                        return null;

                    String val = (String)key.GetValue(_oldDataDirEntry);
                    key.Close();
                    return val;
                }
                set
                {
                    String fullPath = _rootRegPath + @"\" + _additionalSection;
                    if (String.IsNullOrEmpty(value))
                    {
                        // Uses this property's own getter to find the directory recorded earlier.
                        String oldDir = OldDatabaseDirectoryToDelete;
                        if (String.IsNullOrEmpty(oldDir))
                            return;

                        if (Directory.Exists(oldDir))
                        {
                            try
                            {
                                Directory.Delete(oldDir, true);
                            }
                            catch {
                                // If the deletion fails, for example because files are in use or
                                // rights are missing, the method returns before the value is
                                // removed. The path stays recorded so a later cleanup can retry
                                // it.
                                return;
                            }
                        }

                        RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(fullPath, true);
                        if (key == null)
                            return;

                        // Passing false means a value that is already gone is not an error.
                        key.DeleteValue(_oldDataDirEntry, false);
                        key.Close();
                    }
                    else
                    {
                        // Calls back into the empty-value branch. For example, with D:\old1
                        // recorded and D:\old2 assigned, D:\old1 is deleted and unrecorded before
                        // D:\old2 is written. If that deletion fails, D:\old2 still replaces the
                        // recorded path.
                        OldDatabaseDirectoryToDelete = null;
                        RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(fullPath);
                        if (key == null)
                            throw new Exception("OldDatabaseDirectoryToDelete_set : ошибка при обращении к реестру, не возможно создать ключ");
                        key.SetValue(_oldDataDirEntry, value);
                        key.Close();
                    }
                }
            }

            public abstract class Ini
            {
                /// <summary>
                /// Reads datadir from the mysqld section into a 256-character buffer, so longer
                /// values are truncated. It returns an empty string when the entry is missing, and
                /// turns forward slashes into backslashes, e.g. C:/db/data/ becomes C:\db\data\.
                /// </summary>
                public static String GetDataDirFromIni()
                {
                    String fileName = SQLInstallPathViewer.IniFilePath;
                    String section = "mysqld";
                    String key = "datadir";
                    String def = "";
                    uint size = 256;
		            StringBuilder returnedString = new StringBuilder((int)size);
                    IniWorker.GetPrivateProfileString(
                        section    //  section name
                        , key     // key name
                        , def  // default string
                        , returnedString  // destination buffer
                        , size     // size of destination buffer
                        , fileName      // initialization file name
                        );

                    String res = returnedString.ToString();
                    return res.Replace('/', '\\');
                }

                /// <summary>
                /// Normalises the path before writing it: backslashes become forward slashes, a
                /// trailing slash is added if absent, and the result is wrapped in double quotes.
                /// For example, C:\db\data becomes "C:/db/data/". An empty path throws at the
                /// last-character check.
                /// </summary>
                static void SetPathToIniInternal(String path, String entry)
                {
                    String fileName = SQLInstallPathViewer.IniFilePath;

                    // Separators are swapped only when the runtime separator is the backslash.
                    if (Path.DirectorySeparatorChar == '\\')
                        path = path.Replace(Path.DirectorySeparatorChar, '/');

                    if (path[path.Length - 1] != '/')
                        path += "/";

                    path = String.Format("\"{0}\"", path);
                                        

                    const String section = "mysqld";
                    String key = entry;
                    String value = path;
                    String initFileName = fileName;

                    // Creates the section or key if it is absent, and overwrites an existing
                    // value.
                    IniWorker.WritePrivateProfileString(
                        section   // section name
                        , key     // key name
                        , value // string to add
                        , initFileName  // initialization file 
                        );
                }

                /// <summary>
                /// Stores the path as the datadir entry, in the quoted forward-slash form produced
                /// by SetPathToIniInternal.
                /// </summary>
                public static void SetDataDirToIni(String path)
                {
                    SetPathToIniInternal(path, "datadir");
                }
            }
        }

        public abstract class Server
        {            
            /// <summary>
            /// Name of the value under the Run key; its data is the executable path started at
            /// logon.
            /// </summary>
            private static readonly String _autoRunValueName = "DmnAuto";
            private static String _autoRunKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            private static String _serverVersionKeyName = "ServerVersion";
            private static String _serverPathKeyName = "ServerInstallPath";
           

            /// <summary>
            /// Writes exePath under the machine-wide Run key, replacing any earlier path stored
            /// under the same name.
            /// </summary>
            public static void SetAutoRun(String exePath)
            {
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_autoRunKeyName, true);
                key.SetValue(_autoRunValueName, exePath);
                key.Close();
            }

            /// <summary>
            /// Returns true when the autorun value exists, whatever data it holds.
            /// </summary>
            public static Boolean IsAutoRunOn()
            {
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_autoRunKeyName, false);
                Boolean ret;

                if (key.GetValue(_autoRunValueName) != null)
                    ret = true;
                else
                    ret = false;

                key.Close();
                return ret;
            }

            /// <summary>
            /// Returns silently when the Run key cannot be opened. A missing value is also ignored.
            /// </summary>
            public static void ClearAutoRun()
            {
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_autoRunKeyName, true);
                if (key == null)
                    return;

                key.DeleteValue(_autoRunValueName, false);
                key.Close();
            }

            /// <summary>
            /// Stored under the application key. The getter returns null when the value is absent,
            /// because ToString on a null GetValue result throws and the catch handles it. It also
            /// returns null when _baseKey itself fails.
            /// </summary>
            public static String Version
            {
                set
                {
                    _baseKey.SetValue(_serverVersionKeyName, value);
                }
                get
                {
                    try
                    {
                        return _baseKey.GetValue(_serverVersionKeyName).ToString();
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// Same storage and null-on-failure behaviour as Version, using a different value name.
            /// </summary>
            public static String InstallPath
            {
                set
                {
                    _baseKey.SetValue(_serverPathKeyName, value);
                }
                get
                {
                    try
                    {
                        return _baseKey.GetValue(_serverPathKeyName).ToString();
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// Removes both server values. Values that are already missing are ignored.
            /// </summary>
            public static void ClearInstallEntrys ()
            {
                _baseKey.DeleteValue(Server._serverVersionKeyName, false);
                _baseKey.DeleteValue(Server._serverPathKeyName, false);
            }
        }

        public abstract class Client
        {
            private const String _clientVersionKeyName = "ClientVersion";
            private const String _clientPathKeyName = "ClientInstallPath";
            /// <summary>
            /// The password value is accessed through _fullKeyName, so reading it never creates the
            /// application key the way _baseKey does.
            /// </summary>
            private const String _clientPasswordKeyName = "CLPassword";

            public static String Version
            {
                set
                {
                    _baseKey.SetValue(_clientVersionKeyName, value);
                }
                get
                {
                    try
                    {
                        return _baseKey.GetValue(_clientVersionKeyName).ToString();
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            public static String InstallPath
            {
                set
                {
                    _baseKey.SetValue(_clientPathKeyName, value);
                }
                get
                {
                    try
                    {
                        return _baseKey.GetValue(_clientPathKeyName).ToString();
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// The getter logs any failure, such as the key being absent, and returns null. The
            /// setter lets exceptions reach the caller.
            /// </summary>
            public static String CryptedPassword
            {
                get
                {
                    try
                    {
                        return GetCryptedPassword();
                    }
                    catch (Exception ex)
                    {
                        Log.AddLog(ex, "Ошибка при попытке чтения пароля из реестра");
                        return null;
                    }
                }
                set
                {
                    SetCryptedPassword(value);
                }
            }

            /// <summary>
            /// Returns null when the value is missing or contains only spaces; for example, "   "
            /// yields null. Only space characters are stripped, so other whitespace counts as
            /// content.
            /// </summary>
            static String GetCryptedPassword()
            {
                RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_fullKeyName, false);
                Object value = rk.GetValue(_clientPasswordKeyName);
                rk.Close();
                if (value == null)
                    return null;

                String val = value.ToString();
                if (val == null || val.Replace(" ", String.Empty) == String.Empty)
                    return null;

                return val;
            }

            /// <summary>
            /// A null psw removes the stored password, and any other value is stored. If the key is
            /// absent and psw is null, there is nothing to delete, so the method returns without
            /// creating the key.
            /// </summary>
            static void SetCryptedPassword(String psw)
            {
                RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_fullKeyName, true);
                if (rk == null)
                {
                    if (psw == null)
                        return;

                    rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(_fullKeyName);
                    rk.SetValue(_clientPasswordKeyName, psw);
                }
                else
                {
                    if (psw == null)
                        rk.DeleteValue(_clientPasswordKeyName, false);
                    else
                        rk.SetValue(_clientPasswordKeyName, psw);
                }
                rk.Close();
            }

            /// <summary>
            /// Removes the client's version, path and password values from the application key,
            /// ignoring any that are already missing. If the key reads as null, it shows an
            /// informational message and stops.
            /// </summary>
            public static void ClearInstallEntrys()
            {
                if (Registry._baseKey == null)
                {
                    MessageBox.Show("Не удалось открыть ключ реестра. Приложение может оказаться не полностью удаленным", "Доступ к реестру запрещен", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                Registry._baseKey.DeleteValue(Client._clientVersionKeyName, false);
                Registry._baseKey.DeleteValue(Client._clientPathKeyName, false);
                Registry._baseKey.DeleteValue(Client._clientPasswordKeyName, false);
            }
        }
    }
}
