/*
 * Stores named string options in the options table and per-channel recognition parameters in
 * car_rec_param. The properties ImagePath and OldDataBaseFolderSize wrap GetOption and AddOption,
 * each supplying a fallback when the stored value is missing. AddOption first asks IsOptionExist
 * and then updates or inserts, so on this path each option name keeps a single row. Recognition
 * parameters are keyed by a channel id from ChannelsRequester.GetChannelId: GetRecParams reads
 * them and, when reading fails, writes defaults through SetRecParams, which serialises its writes
 * on a private lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Data.MySql;
using Alrelin.Extentions.Loging;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.BL.BD.Requests
{
    /// <summary>
    /// Класс предоставляет доступ к 
    /// ресурсам БД по таблице "параметры приложения"
    /// </summary>
    public sealed class OptionsRequester : DBRequester
    {
        #region Implimentation Fields

        /// <summary>
        /// Путь к папке с изображениями 
        /// (почти всегда определяет путь к фотографиям автовладельцев)
        /// </summary>
        internal static readonly string _imagePath = "ImagesRootPath";

        /// <summary>
        /// Показывает размер папки со всеми фотографиями перед последним сокращением
        /// </summary>
        private static readonly string _oldDataBaseFolderSize = "OldDatabaseFolderSize";

        /// <summary>
        /// Used only by SetRecParams, so that within this process two writers cannot interleave
        /// their check and write steps; other processes are not covered.
        /// </summary>
        private static object _locker = new object();

        #endregion

        #region "Public PropertyTemplate"

        /// <summary>
        /// Пусть к общей папке с изображениями автовладельцев
        /// </summary>
        static public string ImagePath
        {
            get
            {
                // A missing option yields the fixed default below; the default is not written
                // back, so every read queries the database again.
                string path = GetOption(_imagePath);
                if (path == null)
                {
                    // default значение
                    return @"C:\CarImages\";
                }
                else
                {
                    return path;
                }
            }
            set
            {
                // Writes through AddOption, which logs database errors instead of throwing; a null
                // value throws ApplicationException.
                AddOption(_imagePath, value);
            }
        }

        /// <summary>
        /// Свойство, *.Get показывает "размер" папки на момент последнего очищения БД
        /// </summary>
        static public Int64 OldDataBaseFolderSize
        {
            get
            {
                try
                {
                    // Any failure gives 0: a missing option (null passed to Parse), a value that
                    // is not numeric, or a database error from GetOption.
                    return Int64.Parse(GetOption(_oldDataBaseFolderSize));
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                // Stored as decimal text, for example 1048576 becomes "1048576".
                AddOption(_oldDataBaseFolderSize, value.ToString());
            }
        }

        #endregion

        #region "Public Interface"

        static public void DeleteOption(string name)
        {
            // A null name is rejected before a connection is used.
            if (name == null) throw new ApplicationException("Имя опции не задано");
            MySqlCommand sql = GetSqlCommand();
            try
            {
                // Removes every row with this name; errors are not caught here and reach the
                // caller after the command is closed and disposed.
                sql.CommandText = "DELETE FROM options WHERE name = :name";
                sql.Parameters.AddWithValue("name", name);
                sql.ExecuteNonQuery();
            }
            finally
            {
                sql.Connection.Close();
                sql.Dispose();
            }
        }

        #endregion

        #region "Static public Methods"

        /// <summary>
        /// Используется для обобщенного обращения к методу, так как параметр val в общем случае
        /// может быть объектом любого класса.
        /// </summary>
        static public void AddOption(string name, object val)
        {
            // Converts any value with ToString so it is stored as text; for example 5 is stored as
            // "5".
            AddOption(name, val.ToString());
        }

        /// <summary>
        /// Добавляет опцию в базу данных
        /// </summary>
        static public void AddOption(string name, string val)
        {
            if (name == null || val == null) throw new ApplicationException("Имя или значение опции не задано");
            MySqlCommand sql = GetSqlCommand();
            try
            {
                // IsOptionExist runs on its own command, so each call makes two queries; the check
                // chooses UPDATE for an existing name so that no second row is added.
                if (IsOptionExist(name))
                {
                    sql.CommandText = "UPDATE options SET VALUE = :val WHERE name = :name";
                }
                else
                {
                    // Positional insert: null for the first column, then name and value, so the
                    // table's columns must be in this order.
                    sql.CommandText = "INSERT INTO options VALUES(null, :name, :val )";
                }
                // Parameters are added after the text is chosen; both statements use the same two
                // names.
                sql.Parameters.AddWithValue("name", name);
                sql.Parameters.AddWithValue("val", val);
                sql.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are logged, not thrown, so the caller cannot see that a write failed.
                Log.AddLog(ex);

            }
            finally
            {
                sql.Connection.Close();
                sql.Dispose();
            }
        }

        static public int GetInt(string optionName)
        {
            // Throws when the option is missing (Parse of null) or is not an integer; no default
            // is applied, unlike OldDataBaseFolderSize.
            return Int32.Parse(GetOption(optionName));
        }

        /// <summary>
        /// Возвращает опцию value по имени name
        /// </summary>
        static public string GetOption(string name)
        {
            MySqlCommand sql = GetSqlCommand();
            try
            {
                sql.CommandText = "SELECT value FROM options WHERE name = :name";
                sql.Parameters.AddWithValue("name", name);
                using (MySqlDataReader dr = sql.ExecuteReader())
                {
                    // Only the first row's value is returned; null means no option with this name.
                    // Query errors propagate after cleanup.
                    if (dr.Read())
                    {
                        return dr.GetString(0);
                    }
                    return null;
                }
            }
            finally
            {
                sql.Connection.Close();
                sql.Dispose();
            }
        }

        /// <summary>
        /// Проверяет наличие опции в базе данных MySql по ее имени
        /// </summary>
        static public bool IsOptionExist(string name)
        {
            MySqlCommand sql = GetSqlCommand();

            try
            {
                sql.CommandText = "SELECT name FROM options WHERE name = :name";
                sql.Parameters.AddWithValue("name", name);
                using (MySqlDataReader dr = sql.ExecuteReader())
                {
                    // Read returns true as soon as at least one row exists.
                    return dr.Read();
                }
            }
            finally
            {
                sql.Connection.Close();
                sql.Dispose();
            }
        }

        static public RecParams GetRecParamsByDefault(Config config)
        {
            // DefaultCellKey is used as the channel index, so it must lie in the range that
            // GetRecParams accepts.
            return OptionsRequester.GetRecParams(config, config.DefaultCellKey);
        }

        /// <summary>
        /// Возвращает параметры распознавания по инедком канала.
        ///</summary>
        /// <remarks>
        /// Параметры распознавания,ограничивающие габариты машин, задаются отдельно для каждого канала ввода(!)
        /// </remarks>
        static public RecParams GetRecParams(Config config, int channelIndex)
        {
            // Accepted indexes are -1 through 3; anything else throws before the database is
            // touched.
            if (channelIndex < -1 || channelIndex > 3)
                throw new Exception("GetRecParams: channelIndex имел недопустимое значение");
            // The caller's index is translated into the stored channel id for this application
            // key; car_rec_param's channel_index column holds that id, not the index.
            int chId = ChannelsRequester.GetChannelId(channelIndex, config.ApplicationKey);
            RecParams res = new RecParams();
            MySqlCommand sql = GetSqlCommand();
            try
            {
                sql.CommandText = string.Format("SELECT zone_thr, car_thr, horizont_thr, vert_thr, binariz_lvl, min_pl_w, max_pl_w, carno_size_flags, borders_size, fps, channel_index, rec_interval, second_flow FROM car_rec_param WHERE channel_index = {0}", chId);
                MySqlDataReader dr = sql.ExecuteReader();
                try
                {
                    if (dr.Read())
                    {
                        // The result keeps the caller's index in channelIndex, while ch_id
                        // receives the stored id from column 10; SetRecParams turns channelIndex
                        // into an id again, so the two must not be swapped.
                        res.channelIndex = channelIndex;
                        res.zone_thr = dr.GetInt32(0);
                        res.car_thr = dr.GetInt32(1);
                        res.horizont_thr = dr.GetInt32(2);
                        res.vert_thr = dr.GetInt32(3);
                        res.binariz_lvl = dr.GetInt32(4);
                        res.min_pl_w = dr.GetInt32(5);
                        res.max_pl_w = dr.GetInt32(6);
                        res.carno_size_flags = dr.GetInt32(7);
                        res.Borders = dr.GetString(8);
                        res.fps = dr.GetInt32(9);
                        res.ch_id = dr.GetInt32(10);
                        res.rec_interval = dr.GetInt32(11);
                    }
                    else
                    {
                        // With no row the defaults are returned but not stored; only a read error
                        // leads to writing them.
                        res = res.GetDefault();
                    }
                }
                catch (Exception ex)
                {
                    Log.AddString("Не удалось прочитать параметры распознавания");
                    Log.AddLog(ex);
                    // After a failed read the defaults replace any partly filled result and are
                    // written through SetRecParams, which works on its own commands while this
                    // reader is still open.
                    res = res.GetDefault();
                    //запишем параметры по умолчанию в базу данных
                    //!! запись в БД параметров по умолчанию происходит тогда, когда мы не смогли их считать
                    SetRecParams(res);
                }
                finally
                {
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors from running the query are logged, and res is returned as a freshly
                // constructed RecParams without database values.
                Log.AddLog(ex);
            }
            finally
            {
                sql.Connection.Close();
                sql.Dispose();
            }
            return res;
        }

        /// <summary>
        /// Устанавливает в БД новые параметры распознавания
        /// </summary>
        static public void SetRecParams(RecParams param)
        {
            lock (_locker)
            {
                try
                {
                    // Uses the application key of the current configuration from ConfigManager,
                    // not a Config passed in, to map param.channelIndex to the channel id.
                    int channel = ChannelsRequester.GetChannelId(param.channelIndex, ConfigManager.Instance.Current.ApplicationKey);

                    // CheckRecParams returns false both when no row exists and when its own query
                    // failed.
                    bool isRead = CheckRecParams(channel);
                    List<string> commands = new List<string>();
                    if (isRead)
                    {
                        // The existing row is overwritten in place; channel_index is set to the
                        // same id it is matched by, and columns not listed here stay unchanged.
                        string strComm = string.Format("UPDATE" +
                            " car_rec_param SET channel_index = {0}, zone_thr = {1}, car_thr = {2}," +
                            " horizont_thr = {3}, vert_thr = {4}, binariz_lvl = {5}, min_pl_w = {6}," +
                            " max_pl_w = {7}, carno_size_flags = {8}, borders_size = '{9}', fps = {10}," +
                            " rec_interval = {11} WHERE channel_index = {0}",
                            channel, param.zone_thr, param.car_thr, param.horizont_thr, param.vert_thr,
                            param.binariz_lvl, param.min_pl_w, param.max_pl_w, param.carno_size_flags, param.Borders,
                            param.fps, param.rec_interval);
                        commands.Add(strComm);
                    }
                    else
                    {
                        // The delete clears any rows left for this id despite a false check, such
                        // as after a failed CheckRecParams query, so the channel ends up with one
                        // row after the insert; the delete must come first.
                        string strComm3 = string.Format("DELETE FROM car_rec_param WHERE channel_index = {0}", channel);
                        // Positional insert: null for the first column, then the channel id, the
                        // eleven parameter values and 0 for the last column, so the table's
                        // columns must be in this order.
                        string strComm = string.Format("INSERT INTO car_rec_param values" + 
                                "(null, {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, '{9}', {10}, {11}, 0)",
                            channel, param.zone_thr, param.car_thr, param.horizont_thr, param.vert_thr, param.binariz_lvl,
                            param.min_pl_w, param.max_pl_w, param.carno_size_flags, param.Borders, param.fps, param.rec_interval);
                        commands.Add(strComm3);
                        commands.Add(strComm);
                    }
                    ExecuteNonQueryCommand(commands);
                }
                catch (Exception ex)
                {
                    // Errors are logged and not thrown, so callers such as GetRecParams continue
                    // with their in-memory values.
                    Log.AddLog(ex);
                }
            }
        }

        #endregion

        #region "static private Methods"


        /// <summary>
        /// Проверяет, есть ли в БД записи для текущего канала.
        /// </summary>
        static private bool CheckRecParams(int id)
        {
            // Counts the rows for the channel id. Any error is logged and the count reached so far
            // decides the result, so a failed query gives false.
            MySqlCommand sql = GetSqlCommand();

            sql.CommandText = string.Format("SELECT id FROM car_rec_param WHERE channel_index = {0}", id);
            int index = 0;
            try
            {
                MySqlDataReader reader = sql.ExecuteReader();
                try
                {
                    while (reader.Read())
                        index++;
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                sql.Connection.Close();
                sql.Dispose();
            }
            return index > 0 ? true : false;
        }
        #endregion 
    }
}
