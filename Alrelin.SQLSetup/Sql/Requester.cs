/*
 * Provides one shared MySQL access point for a setup program. On first use it finds a working root
 * password for the local server by trying a series of configured passwords, keeps the opened
 * connection, and writes the password that worked back into the configuration. The other methods
 * build commands on that one connection through GetSqlCommand, which reopens it when closed. They
 * run schema statements, read event ids and times, copy car images, read options and the schema
 * version, or change a user's password. Most failures are only logged, so callers get empty lists,
 * MinValue, null or -1 instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Data.MySql;
using Alrelin.Extentions.Loging;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.SQLSetup.Services;
using Alrelin.SQLSetup.Controls;
using Alrelin.AppFramework.Utils;

namespace Alrelin.SQLSetup.Sql
{
    /// <summary>
    /// Only one instance exists per process, created through Instance; the private constructor
    /// connects immediately, so no command can be built before SetConnection has run.
    /// </summary>
    class Requester : IDisposable
    {
        /// <summary>
        /// Kept so SetConnection can call Save after it overwrites RootPassword in the current
        /// configuration.
        /// </summary>
        IConfigManager _configManager;
        /// <summary>
        /// Supplies the port, database name and the candidate root passwords read by SetConnection
        /// and the USE statements.
        /// </summary>
        IDbConfig _config;
        /// <summary>
        /// Строка подключения к базе данных sql.
        /// </summary>
        string _connString;
        const string _defaultImagePath = @"C:\CarImages\";
        /// <summary>
        /// Guards the creation of instance so concurrent first calls build a single Requester.
        /// </summary>
        private static object LockObj = new object();
        private static Requester instance;

        /// <summary>
        /// Метод возвращает экземпляр объекта класса <see cref="Requester"/>.
        /// </summary>
        public static Requester Instance(bool demoMode)
        {
            // The outer check skips the lock once the instance exists. The inner check stops a
            // second thread that also saw null from building another instance. demoMode only
            // matters on the call that creates the instance; later calls ignore it.
            if (instance == null)
            {
                lock (LockObj)
                {
                    if (instance == null)
                    {
                        instance = new Requester(demoMode);
                    }
                }
            }

            return instance;
        }

        #region Fields

        /// <summary>
        /// Ключ к пути сохранения изображений.
        /// </summary>
        readonly string _imagePath = "ImagesRootPath";
        #endregion
        /// <summary>
        /// Runs the full password search and may show a dialog, so the first Instance call can
        /// block. If it throws, instance stays null and the next Instance call starts over.
        /// </summary>
        private Requester(bool demoMode)
        {
            _configManager = ConfigManager.Instance;
            _config = _configManager.Current;
            // Must come after _config is set, because SetConnection reads DbPort and the password
            // fields from it.
            SetConnection(demoMode);
        }


        /// <summary>
        /// Sets parameters of this connection.
        /// </summary>
        /// <param name="dbPort">The port of database.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="rootPassword">The user's password.</param>
        /// <param name="databaseName">Name of the database.</param>
        internal void SetOptions(ushort dbPort, string userName, string rootPassword, string databaseName)
        {
            // Only replaces _connString; the connection object in _conn, which every command uses,
            // keeps its own connection string. Example: port 3306 gives "Port=3306;" inside the
            // string.
            _connString = "Host=localhost;" +
                          string.Format("Port={0};", dbPort) +
                          string.Format("Uid={0};", userName) +
                          string.Format("Pwd={0};", rootPassword) +
                          string.Format("Database={0};", databaseName) +
                          "CharSet=koi8r;";
        }

        /// <summary>
        /// Создает новый <see cref="MySqlCommand"/> и открывает для него подключение.
        /// </summary>
        internal MySqlCommand GetSqlCommand()
        {

            // Every command shares _conn, so statements such as USE change the session seen by
            // later commands.
            MySqlCommand cmd = new MySqlCommand { Connection = _conn };
            try
            {
                // The state check matters because AddCarImages closes the shared connection in its
                // finally block; the next command reopens it here. If Open fails, the error is
                // logged and the command is still returned, so execution then fails inside the
                // caller's own try.
                if (cmd.Connection.State != System.Data.ConnectionState.Open)
                    cmd.Connection.Open();
            }
            catch (MySqlException e)
            {
                Log.AddString("Не удалось открыть подключение");
                InstallLog.AddLog(e);
            }

            return cmd;
        }

        /// <summary>
        /// Методы выполнит коллекцию комманд.
        /// </summary>
        /// <param name="commands">Коллекция команд.</param>
        internal void ExecuteCommands(IList<string> commands)
        {
            // Commands run in list order, each on its own command object. One that fails is logged
            // by ExecuteCommand and the loop goes on with the next, so callers cannot tell which
            // statements succeeded.
            foreach (var item in commands)
            {
                ExecuteCommand(item);
            }
        }

        /// <summary>
        /// Выполняет  sql команду.
        /// </summary>
        /// <param name="command">Выполняемая команда</param>
        internal void ExecuteCommand(string command)
        {
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                cmd.CommandText = command;
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the caller continues as if the
                // statement had run.
                InstallLog.AddLog(e);
            }
        }

        /// <summary>
        /// Выполняет  sql команду.
        /// </summary>
        /// <param name="cmd">Выполняемая команда</param>
        internal static void ExecuteCommand(MySqlCommand cmd)
        {
            // Uses whatever connection is attached to cmd rather than _conn, and calls Open
            // without checking its state first.
            try
            {
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                InstallLog.AddLog(e);
            }
        }

        /// <summary>
        /// Sets the database.
        /// </summary>
        internal void SetDatabase()
        {
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                // Selects the database for the shared session. GetLostTime calls this before each
                // query, and GetVersionNumber and ChangeRootPsw issue their own USE before
                // querying.
                cmd.CommandText = string.Format("USE {0}", _config.DatabaseName);
                cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                Log.AddString("Не удалось выбрать бд");
                InstallLog.AddLog(e);
            }
        }


        /// <summary>
        /// Gets the all cars identifier.
        /// </summary>
        internal IList<ulong> GetAllCarsId()
        {
            var list = new List<ulong>();
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                // The ids are read as 32-bit integers and cast to ulong. If a later row fails, the
                // ids read before it are still returned; for example, an error on the third row
                // leaves two ids in the list.
                cmd.CommandText = "SELECT id FROM driveway_events";
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    try
                    {
                        while (reader.Read())
                        {
                            list.Add((ulong)reader.GetInt32(0));
                        }
                    }
                    catch (Exception e)
                    {
                        InstallLog.AddLog(e);
                    }
                }
            }
            catch (Exception e)
            {
                InstallLog.AddLog(e);
            }

            return list;
        }

        /// <summary>
        /// Each pass of the loop first tries an empty password. In demo mode it then tries only
        /// RootPasswordOld and ends the pass on failure. Otherwise it tries RootPassword,
        /// RootPasswordOld, RootPasswordOptional and NewRootPassword in turn. The first success
        /// stops the search.
        /// </summary>
        internal void SetConnection(bool demoMode)
        {
            MySqlConnection conn = new MySqlConnection();
            // Counts whole passes, not single attempts. Ten passes make at most 50 Open calls
            // outside demo mode and 20 in demo mode before the user is asked.
            int tryCount = 0;
            const int maxTryCount = 10;
            string rightPass = null;
            while (tryCount < maxTryCount)
            {

                try
                {
                    conn.ConnectionString =
                        string.Format("Server=localhost;Port={0};Uid=root;Pwd=;", _config.DbPort);
                    conn.Open();
                    // An empty string records that the empty password worked, so RootPassword is
                    // later saved as empty.
                    rightPass = "";
                    InstallLog.AddLog("Подключение успешно. Пароль администратора: 1");
                    break;
                }
                catch (MySqlException e)
                {
                    InstallLog.AddLog("Первое подключение, ошибка");
                    InstallLog.AddLog(e.Message);
                    if (demoMode)
                    {
                        conn.ConnectionString =
                            String.Format("Server=localhost;Port={0};Uid=root;Pwd={1};", _config.DbPort,
                                          _config.RootPasswordOld);
                        try
                        {
                            conn.Open();
                            rightPass = _config.RootPasswordOld;
                            InstallLog.AddLog("Подключение успешно в демо режиме. Используется старый пароль администратора");
                            break;
                        }
                        catch (MySqlException)
                        {
                            InstallLog.AddLog("Ошибка подключения при использовании старого пароля");
                            // The continue skips the remaining passwords, so in demo mode
                            // RootPassword, RootPasswordOptional and NewRootPassword are never
                            // tried.
                            tryCount++;
                            continue;
                        }
                    }
                    conn.ConnectionString =
                        string.Format("Server=localhost;Port={0};Uid=root;Pwd={1};", _config.DbPort,
                                      _config.RootPassword);
                    try
                    {
                        conn.Open();
                        rightPass = _config.RootPassword;
                        InstallLog.AddLog("Подключение успешно. Используется новый пароль администратора");
                        break;
                    }
                    catch (MySqlException)
                    {
                        InstallLog.AddLog("Второе подключение, ошибка");
                        conn.ConnectionString =
                        string.Format("Server=localhost;Port={0};Uid=root;Pwd={1};", _config.DbPort,
                                      _config.RootPasswordOld);
                        try
                        {
                            conn.Open();
                            rightPass = _config.RootPasswordOld;
                            InstallLog.AddLog("Подключение успешно. Используется старый пароль администратора");
                            break;
                        }
                        catch (MySqlException)
                        {
                            InstallLog.AddLog("Третье подключение, ошибка при использовании старого пароля");
                            try
                            {
                                conn.ConnectionString =
                                    string.Format("Server=localhost;Port={0};Uid=root;Pwd={1};", _config.DbPort,
                                                  _config.RootPasswordOptional);
                                conn.Open();
                                rightPass = _config.RootPasswordOptional;
                                InstallLog.AddLog("Подключение успешно. Используется дополнительный пароль администратора");
                                break;
                            }
                            catch (Exception)
                            {
                                InstallLog.AddLog("Четвертое подключение, ошибка");
                                conn.ConnectionString =
                                    string.Format("Server=localhost;Port={0};Uid=root;Pwd={1};", _config.DbPort,
                                                  _config.NewRootPassword);
                                try
                                {
                                    conn.Open();
                                    rightPass = _config.NewRootPassword;
                                    InstallLog.AddLog("Подключение успешно");
                                    break;
                                }
                                catch (MySqlException e5)
                                {
                                    InstallLog.AddLog("Пятое подключение, ошибка");
                                    InstallLog.AddLog(e5.Message);
                                }
                            }
                        }
                    }

                    // Reached only when every password in this pass failed; the loop then starts
                    // the same sequence again.
                    tryCount++;
                }
            }

            // Only true after all passes failed. AskRootPassword reuses conn, so on success conn
            // is left open with the password the user typed.
            if (tryCount >= maxTryCount)
            {
                rightPass = AskRootPassword(conn);
            }

            // The connection string of whichever attempt succeeded is kept, and conn becomes the
            // shared connection used by GetSqlCommand.
            _connString = conn.ConnectionString;
            _conn = conn;

            // The password that worked is stored as RootPassword and saved, so the next run tries
            // it right after the empty password.
            _config.RootPassword = rightPass;
            _configManager.Save();
        }

        /// <summary>
        /// Each wrong password calls this method again with an error message, showing a fresh
        /// dialog. There is no limit on attempts; only cancelling the dialog ends the loop.
        /// </summary>
        private string AskRootPassword(MySqlConnection connection, string errorMessage = null)
        {
            using (RootPasswordForm form = new RootPasswordForm(errorMessage))
            {
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var pass = form.Password;
                    try
                    {
                        connection.ConnectionString =
                        string.Format("Server=localhost;Port={0};Uid=root;Pwd={1};", _config.DbPort,
                                      pass);
                        connection.Open();
                        return pass;
                    }
                    catch (Exception)
                    {
                        InstallLog.AddLog("Подключение по пользовательскому паролью, ошибка");
                        return AskRootPassword(connection, "Неверный пароль");
                    }

                }
                else
                {
                    // The exception escapes SetConnection. When that happens inside the
                    // constructor, instance stays null and setup cannot continue.
                    throw new Exception("Неизвестный пароль для пользователя \"root\". Установка базы данных невозможна.");
                }
            }
        }


        /// <summary>
        /// Adds information to the the History of cars.
        /// </summary>
        /// <param name="carImg">The car image.</param>
        /// <param name="carNoImg">The car numbers image.</param>
        internal void AddCarImages(int id, byte[] carImg, byte[] carNoImg, string lostTime, bool demoMode)
        {
            // The image bytes are passed as parameters rather than formatted into the SQL text.
            MySqlCommand cmd = GetSqlCommand();
            cmd.CommandText =
                    "INSERT INTO car_images SET date = @date, car_id = @carId, car_image = @carImage, number_image = @numberImage";
            cmd.Parameters.Add("@date", MySqlType.DateTime).Value = lostTime;
            cmd.Parameters.Add("@carId", MySqlType.Int).Value = id;
            cmd.Parameters.Add("@carImage", MySqlType.Blob).Value = carImg;
            cmd.Parameters.Add("@numberImage", MySqlType.Blob).Value = carNoImg;
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                InstallLog.AddLog(string.Format("Изображение с индексом {0} не перемещено", id));
                InstallLog.AddLog(e);
                // Reconnecting reruns the whole password search, saves the configuration again and
                // replaces _conn with a new connection. The failed row is not retried.
                SetConnection(demoMode);
            }
            finally
            {
                cmd.Parameters.Clear();
                // On success this closes the shared connection, so the next GetSqlCommand reopens
                // it. After a failure it closes the connection the command was built on, which
                // SetConnection has already replaced.
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when no row has that id or when the query fails. Because index
        /// is a ulong, the formatted SQL holds only digits.
        /// </summary>
        internal DateTime GetLostTime(ulong index)
        {
            SetDatabase();
            DateTime lostTime = DateTime.MinValue;
            MySqlCommand cmd = GetSqlCommand();
            cmd.CommandText = string.Format("SELECT lost_time FROM driveway_events WHERE id = {0}", index);
            try
            {
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    try
                    {
                        if (reader.Read())
                            lostTime = reader.GetDateTime(0);
                    }
                    catch (Exception e)
                    {
                        InstallLog.AddLog(e);
                    }
                }
            }
            catch (Exception e)
            {
                InstallLog.AddLog(e);
            }
            return lostTime;
        }

        /// <summary>
        /// Returns the highest stored version number, or -1 when it cannot be read. An empty table
        /// makes MAX return NULL, and a missing table makes the query fail; both end as -1.
        /// </summary>
        internal int GetVersionNumber()
        {
            int versionNumber;
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                cmd.CommandText = string.Format("use {0}", _config.DatabaseName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "SELECT max(number) FROM version_number";
                var reader = cmd.ExecuteReader();
                // The result of Read is not checked; when there is no row, GetInt32 throws and the
                // method returns -1.
                reader.Read();
                {
                    try
                    {
                        versionNumber = reader.GetInt32(0);
                        InstallLog.AddLog(String.Format("Предыдущая версия {0}", versionNumber));
                    }
                    catch (Exception e)
                    {
                        InstallLog.AddLog(e);
                        // Rethrowing sends control to the outer catch, which logs the error a
                        // second time and sets -1.
                        throw;
                    }

                    finally
                    {
                        // Closes the reader before returning, on both the success and the rethrow
                        // path.
                        reader.Close();
                    }
                }
            }
            catch (Exception e)
            {
                InstallLog.AddLog(e);
                versionNumber = -1;
            }
            return versionNumber;
        }


        /// <summary>
        /// Достает путь сохранения изображений.
        /// </summary>
        public string GetImagePath()
        {
            // GetOption returns null both when no options row exists and when the query fails, and
            // both cases fall back to the default folder.
            var result = GetOption(_imagePath);
            if (result == null)
                return _defaultImagePath;
            return result;
        }


        /// <summary>
        /// Gets the option.
        /// </summary>
        public string GetOption(string name)
        {
            string result = null;
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                // The name is bound as a parameter, so any text can be looked up without changing
                // the query. When several rows match, only the first one read is used.
                cmd.CommandText = "SELECT value FROM options WHERE name = @name";
                cmd.Parameters.Add("@name", MySqlType.VarChar).Value = name;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    try
                    {
                        if (reader.Read())
                            result = reader.GetString(0);
                    }
                    catch (Exception e)
                    {
                        InstallLog.AddLog(e);
                    }
                }
            }
            catch (Exception e)
            {
                InstallLog.AddLog(e);
            }
            return result;
        }

        /// <summary>
        /// Stores the password as encoded by Crypher.Instance.CodeString. The USE runs on the
        /// shared connection, so the following UPDATE targets the configured database. Every row
        /// with that name is updated, and no matching user means no change and no error.
        /// </summary>
        public void ChangeRootPsw(string password, string adminName)
        {
            var passToDb = Crypher.Instance.CodeString(password);
            ExecuteCommand(string.Format("USE {0}", _config.DatabaseName));
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                cmd.CommandText = "UPDATE users SET password = @password WHERE name = @name";
                cmd.Parameters.Add("@password", MySqlType.VarChar).Value = passToDb;
                cmd.Parameters.Add("@name", MySqlType.VarChar).Value = adminName;
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                InstallLog.AddLog(e);
            }
        }


        #region IDisposable Members
        /// <summary>
        /// Set only by SetConnection, and replaced each time AddCarImages reconnects.
        /// </summary>
        private MySqlConnection _conn;

        /// <summary>
        /// Prevents a second Dispose call from doing the cleanup twice.
        /// </summary>
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from calling Dispose(false) after explicit disposal.
            GC.SuppressFinalize(this);
        }

        // Destructor.
        ~Requester()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        // Allow your Dispose method to be overridden.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Only the managed path closes the shared connection; the finalizer path
                    // leaves it alone.
                    _conn?.Close();
                }
            }
            // Instance keeps returning this object after disposal, and the next GetSqlCommand
            // reopens the connection because it only checks State.
            disposed = true;
        }
        #endregion
    }
}
