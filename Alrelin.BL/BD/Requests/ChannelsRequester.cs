/*
 * Reads and writes rows of the channels table, each mapped to a ChannelDescription holding id,
 * index, name, host ip, port, camera index and application key. Every method that reads through a
 * MySqlDataReader gets its command from GetSqlCommand and closes command.Connection in a finally
 * block, so the connection is released even when the query throws. Names are written through
 * CodeString and mostly read back through DecodeString, and most lookups by name encode the
 * argument before comparing. SetChannels first removes channels whose key matches no known server
 * key, together with their access rows, and then inserts the new set. FlushCache and
 * UpdateChannels clear the two static caches, and ChannelsNamesByAppKey refills the name cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Data.MySql;
using Alrelin.AppFramework;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.Extentions.Loging;

namespace Alrelin.BL.BD.Requests
{
    public sealed class ChannelsRequester : DBRequester
    {
        /// <summary>
        /// Holds the names last returned with rows by ChannelsNamesByAppKey; FlushCache and
        /// UpdateChannels reset it to null.
        /// </summary>
        private static string[] _cacheChannelName;
        /// <summary>
        /// Reset together with _cacheChannelName by FlushCache and UpdateChannels.
        /// </summary>
        private static ChannelDescription[] _cacheChannels;

        /// <summary>Column of driveway_events that holds the channel.</summary>
        public const string FIELD_NAME_CHANNEL_INDEX_IN_TABLE_DRIVEWAYS_EVENTS = "channel_index";

        /// <summary>Drops the cached channel names (DBCache.FlushChannelNames).</summary>
        internal static void FlushCache()
        {
            _cacheChannelName = null;
            _cacheChannels = null;
        }

        /// <summary>
        /// Doubles each backslash and each single quote for use inside a single-quoted MySQL
        /// literal, and returns null for null. Example: a'b\c becomes a''b\\c.
        /// </summary>
        private static string EscapeString(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Runs the deletion first and then inserts one row per element in array order, each
        /// through its own ExecuteNonQueryCommand call. channels must not be null, and by the time
        /// the loop reads it the deletion has already run. The caches are not cleared here.
        /// </summary>
        public static void SetChannels(ChannelDescription[] channels, string appKey)
        {
            // сперва удаляем одноименные каналы, зарегистрированные ранее другими клиентами
            DeleteDublicateChannels();

            foreach (ChannelDescription info in channels)
            {
                // Because the iteration variable's member can be assigned, ChannelDescription is a
                // reference type, so the caller's element itself now holds the empty name.
                if (info.channelName == null)
                    info.channelName = string.Empty;

                MySqlCommand command = GetSqlCommand();
                // Values are positional and must follow the table's own column order, with NULL in
                // the first column. Numbers are formatted into the text and strings are bound as
                // parameters. Example: index 2, port 554 and camera 1 give INSERT INTO channels
                // VALUES (NULL,2,@channelName,@ip,554,1,@appKey).
                command.CommandText = String.Format(@"INSERT INTO channels VALUES (NULL,{0},@channelName,@ip,{1},{2},@appKey)",
                                         info.channelIndex, info.port, info.camIndex);
                // The name is stored in CodeString form, which the readers reverse with
                // DecodeString.
                command.Parameters.AddWithValue("@channelName", CodeString(info.channelName));
                // A null ip or key is stored as an empty string, not as a database NULL.
                command.Parameters.AddWithValue("@ip", info.ip ?? string.Empty);
                command.Parameters.AddWithValue("@appKey", appKey ?? string.Empty);

                ExecuteNonQueryCommand(command);
            }
        }

        /// <summary>
        /// Finds the channels whose app_key matches none of the keys from
        /// ServersRequester.GetAllKeys and deletes them along with their access rows. With no known
        /// keys nothing is deleted. The same check keeps SelectDublicateId from building a WHERE
        /// clause that has no operand.
        /// </summary>
        private static void DeleteDublicateChannels()
        {
            string[] allKeys = ServersRequester.GetAllKeys();
            if (allKeys.Length > 0)
            {
                int[] idChs = SelectDublicateId(allKeys);
                if (idChs.Length > 0)
                {
                    // сперва удаляем каналы из прав
                    AccessRequester.DeleteDublicateAccess(idChs);
                    if (idChs.Length > 0)
                    {
                        MySqlCommand command = GetSqlCommand();
                        string s = "DELETE FROM channels WHERE id_ch = ";

                        // Builds one OR chain in which only the last id lacks a trailing OR.
                        // Example: ids 3 and 7 give DELETE FROM channels WHERE id_ch = 3 OR id_ch
                        // = 7.
                        for (int i = 0; i < idChs.Length; i++)
                        {
                            if (i + 1 == idChs.Length)
                                s += String.Format("{0}", idChs[i]);
                            else
                                s += String.Format("{0} OR id_ch = ", idChs[i]);
                        }

                        command.CommandText = s;
                        ExecuteNonQueryCommand(command);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ids of channels whose app_key differs from every given key. keys must be
        /// non-empty, which DeleteDublicateChannels checks. An error is logged, and any ids read
        /// before it are still returned.
        /// </summary>
        private static int[] SelectDublicateId(string[] keys)
        {
            List<int> l = new List<int>();

            MySqlCommand command = GetSqlCommand();
            string s = "SELECT id_ch FROM channels WHERE app_key != ";

            // Keys a and b give WHERE app_key != @key0 AND app_key != @key1, each bound as a
            // parameter. A row whose app_key is NULL satisfies no != test in SQL, so it is never
            // selected.
            for (int i = 0; i < keys.Length; i++)
            {
                if (i + 1 == keys.Length)
                    s += String.Format("@key{0}", i);
                else
                    s += String.Format("@key{0} AND app_key != ", i);
                command.Parameters.AddWithValue("@key" + i, keys[i]);
            }

            command.CommandText = s;
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    l.Add(reader.GetInt32(0));
                }
                reader.Close();
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                command.Connection.Close();
            }

            return l.ToArray();
        }

        /// <summary>
        /// Pairs newChannels[i] with oldChannels[i] by position: the row is found by oldCh.ch_id
        /// and every column is overwritten from newCh. oldChannels needs at least as many elements
        /// as newChannels. Otherwise indexing throws after the earlier rows have already been
        /// updated.
        /// </summary>
        public static void UpdateChannels(ChannelDescription[] newChannels, ChannelDescription[] oldChannels, string appKey)
        {
            for (int i = 0; i < newChannels.Length; i++)
            {
                ChannelDescription newCh = newChannels[i];
                ChannelDescription oldCh = oldChannels[i];

                MySqlCommand command = GetSqlCommand();
                // host_port is written as a quoted literal, so port 554 gives host_port = '554',
                // while channel_index and cam_index go in unquoted.
                command.CommandText = String.Format("UPDATE channels SET channel_index = {0}, channel_name = @channelName, ", newCh.channelIndex) +
                           String.Format("host_ip = @ip, host_port = '{0}', cam_index = {1}, ", newCh.port, newCh.camIndex) +
                           String.Format("app_key = @appKey WHERE id_ch = {0}", oldCh.ch_id);
                command.Parameters.AddWithValue("@channelName", CodeString(newCh.channelName ?? string.Empty));
                command.Parameters.AddWithValue("@ip", newCh.ip ?? string.Empty);
                command.Parameters.AddWithValue("@appKey", appKey ?? string.Empty);

                ExecuteNonQueryCommand(command);
            }

            // Both caches are dropped after the loop, so names cached before the update are not
            // kept.
            _cacheChannelName = null;
            _cacheChannels = null;
        }

        /// <summary>
        /// Empties the channels table with one TRUNCATE statement and leaves the caches as they
        /// are.
        /// </summary>
        public static void TruncateChannels()
        {
            ExecuteNonQueryCommand("TRUNCATE TABLE channels");
        }

        /// <summary>
        /// Returns every row, or null when no row was read. A failure is logged rather than thrown,
        /// and rows read before it are still returned, so null covers both an empty table and an
        /// early failure.
        /// </summary>
        public static ChannelDescription[] GetAllChannels()
        {
            ChannelDescription[] array = null;
            MySqlCommand command = GetSqlCommand();
            command.CommandText = "SELECT id_ch, channel_index, channel_name, host_ip, host_port, cam_index, app_key FROM channels";
            ArrayList l = new ArrayList();
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // host_port is read as int and cast to ushort in the default unchecked
                    // context, so for example 65537 would become 1.
                    ChannelDescription info = new ChannelDescription(reader.GetInt32(0), reader.GetInt32(1), DecodeString(reader.GetString(2)), reader.GetString(3), (ushort)reader.GetInt32(4), reader.GetInt32(5), reader.GetString(6));
                    l.Add(info);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }

            if (l.Count != 0)
                array = (ChannelDescription[]) l.ToArray(typeof (ChannelDescription));

            return array;
        }

        /// <summary>
        /// Same mapping as GetAllChannels, limited to one application key, and it returns null when
        /// no row matches. It has no catch: a query error reaches the caller after the finally
        /// block closes the connection.
        /// </summary>
        public static ChannelDescription[] GetChannels(string appKey)
        {
            MySqlCommand command = GetSqlCommand();
            command.CommandText = "SELECT id_ch, channel_index, channel_name, host_ip, host_port, cam_index, app_key FROM channels WHERE app_key = @appKey";
            command.Parameters.AddWithValue("@appKey", appKey);

            ArrayList al;
            ChannelDescription[] array = null;
            try
            {
                MySqlDataReader dataReader = command.ExecuteReader();
                al = new ArrayList();
                while (dataReader.Read())
                {
                    ChannelDescription info = new ChannelDescription(dataReader.GetInt32(0), dataReader.GetInt32(1), DecodeString(dataReader.GetString(2)), dataReader.GetString(3), (ushort)dataReader.GetInt32(4), dataReader.GetInt32(5), dataReader.GetString(6));
                    al.Add(info);
                }
                dataReader.Close();
            }
            finally
            {
                command.Connection.Close();
            }

            if (al.Count != 0)
                array = (ChannelDescription[])al.ToArray(typeof(ChannelDescription));

            return array;
        }

        /// <summary>
        /// Looks up a channel by param.channelIndex within appKey and fills only index, name, ip,
        /// port and camera index from the first matching row. ch_id and appKey keep the values from
        /// ChannelDescription.Empty. With no match, or after a logged error, the unfilled Empty
        /// value is returned.
        /// </summary>
        public static ChannelDescription GetChannel(RecParams param, string appKey)
        {
            MySqlCommand command = GetSqlCommand();
            command.CommandText = String.Format("SELECT channel_name, host_ip, host_port, cam_index, app_key FROM channels WHERE channel_index = {0} AND app_key = @appKey", param.channelIndex);
            command.Parameters.AddWithValue("@appKey", appKey);

            ChannelDescription ch = ChannelDescription.Empty;
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    ch.channelIndex = param.channelIndex;
                    ch.channelName = DecodeString(reader.GetString(0));
                    ch.ip = reader.GetString(1);
                    ch.port = reader.GetUInt16(2);
                    ch.camIndex = reader.GetInt32(3);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }

            return ch;
        }

        /// <summary>
        /// Encodes the argument with CodeString to match the stored form, and puts the argument
        /// itself, not the stored text, into channelName. When several rows share the name, only
        /// the one the server returns first is used; GetChannelsByName returns all of them.
        /// </summary>
        public static ChannelDescription GetChannel(string channelName)
        {
            MySqlCommand command = GetSqlCommand();
            command.CommandText = "SELECT id_ch, channel_index, host_ip, host_port, cam_index, app_key FROM channels WHERE channel_name = @channelName";
            command.Parameters.AddWithValue("@channelName", CodeString(channelName));

            ChannelDescription ch = ChannelDescription.Empty;
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    ch.channelName = channelName;
                    ch.ch_id = reader.GetInt32(0);
                    ch.channelIndex = reader.GetInt32(1);
                    ch.ip = reader.GetString(2);
                    ch.port = reader.GetUInt16(3);
                    ch.camIndex = reader.GetInt32(4);
                    ch.appKey = reader.GetString(5);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }

            return ch;
        }

        /// <summary>
        /// Builds one ChannelDescription per matching row. It returns an empty array, not null,
        /// when nothing matches, and after a logged failure it returns the rows read before it.
        /// </summary>
        public static ChannelDescription[] GetChannelsByName(string channelName)
        {
            MySqlCommand command = GetSqlCommand();
            command.CommandText = "SELECT id_ch, channel_index, host_ip, host_port, cam_index, app_key FROM channels WHERE channel_name = @channelName";
            command.Parameters.AddWithValue("@channelName", CodeString(channelName));

            List<ChannelDescription> l = new List<ChannelDescription>();
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    ChannelDescription ch = ChannelDescription.Empty;
                    ch.channelName = channelName;
                    ch.ch_id = reader.GetInt32(0);
                    ch.channelIndex = reader.GetInt32(1);
                    ch.ip = reader.GetString(2);
                    ch.port = reader.GetUInt16(3);
                    ch.camIndex = reader.GetInt32(4);
                    ch.appKey = reader.GetString(5);

                    l.Add(ch);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }

            return l.ToArray();
        }

        /// <summary>
        /// Resolves the drive event through DriveEventsRequester.GetChannelIdByDriveId and passes
        /// the result to the GetChannel overload that matches its type.
        /// </summary>
        public static ChannelDescription GetChannel(ulong eventId)
        {
            return GetChannel(DriveEventsRequester.GetChannelIdByDriveId(eventId));
        }

        /// <summary>
        /// Loads the row with this id_ch into every field. ChannelDescription.Empty comes back when
        /// no row matches or after a logged failure.
        /// </summary>
        public static ChannelDescription GetChannel(int id)
        {
            MySqlCommand command = GetSqlCommand();
            command.CommandText = String.Format("SELECT id_ch, channel_index, channel_name, host_ip, host_port, cam_index, app_key FROM channels WHERE id_ch = {0}", id);

            ChannelDescription ch = ChannelDescription.Empty;
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    ch.ch_id = reader.GetInt32(0);
                    ch.channelIndex = reader.GetInt32(1);
                    ch.channelName = reader.GetString(2);
                    ch.ip = reader.GetString(3);
                    ch.port = reader.GetUInt16(4);
                    ch.camIndex = reader.GetInt32(5);
                    ch.appKey = reader.GetString(6);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }

            return ch;
        }

        /// <summary>
        /// Returns id_ch for this index and name, with the name encoded by CodeString before
        /// comparing. It returns -1 when nothing matches or the query fails.
        /// </summary>
        public static int GetIdChannel(int channelIndex, string name)
        {
            MySqlCommand command = GetSqlCommand();
            command.CommandText = String.Format("SELECT id_ch FROM channels WHERE channel_index = {0} AND channel_name = @name", channelIndex);
            command.Parameters.AddWithValue("@name", CodeString(name));

            int id = - 1;
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    id = reader.GetInt32(0);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }

            return id;
        }

        /// <summary>
        /// Maps a channel index within an application to its id_ch, and passes index -1 back
        /// unchanged without running a query. A missing row is logged and raised as
        /// ApplicationException. The outer catch logs it once more and rethrows, and the finally
        /// block still closes the connection.
        /// </summary>
        internal static int GetChannelId(int channelIndex, string appKey)
        {
            if (channelIndex == -1)
                return channelIndex;

            MySqlCommand command = GetSqlCommand();
            command.CommandText = String.Format("SELECT id_ch FROM channels WHERE channel_index = {0} AND app_key = @appKey", channelIndex);
            command.Parameters.AddWithValue("@appKey", appKey);

            int id;
            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    id = reader.GetInt32(0);
                }
                else
                {
                    var errMsg = "Не удалсь получить идентификатор канала по номеру ячейки и ключу приложения";
                    Log.AddString(errMsg);
                    throw new ApplicationException(errMsg);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
                throw;
            }
            finally
            {
                command.Connection.Close();
            }

            return id;
        }

        /// <summary>
        /// When no row matches, GetInt32 runs on a reader with no current row and throws. The inner
        /// and the outer catch each log that exception and rethrow it. When several rows share the
        /// name, the first one the server returns wins.
        /// </summary>
        public static int GetChannelIndex(string channelName)
        {
            MySqlCommand command = GetSqlCommand();
            try
            {
                command.CommandText = "SELECT channel_index FROM channels WHERE channel_name = @channelName";
                command.Parameters.AddWithValue("@channelName", channelName);
                MySqlDataReader reader = command.ExecuteReader();
                try
                {
                    reader.Read();
                    return reader.GetInt32(0);
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                    throw;
                }
                finally
                {
                    // Runs after the value has been read for return, and before the outer finally
                    // closes the connection.
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
                throw;
            }
            finally
            {
                command.Connection.Close();
            }
        }

        /// <summary>
        /// Same pattern as GetChannelIndex(string) but keyed by id_ch, so an unknown id throws
        /// after being logged twice.
        /// </summary>
        public static int GetChannelIndex(int id)
        {
            MySqlCommand command = GetSqlCommand();
            try
            {
                command.CommandText = String.Format("SELECT channel_index FROM channels WHERE id_ch = {0}", id);
                var reader = command.ExecuteReader();
                try
                {
                    reader.Read();
                    return reader.GetInt32(0);
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                    throw;
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
                throw;
            }
            finally
            {
                command.Connection.Close();
            }
        }

        /// <summary>
        /// Returns all decoded names in id_ch order. When nothing is read, because the table is
        /// empty or the query failed, it returns ConfigManager's DefaultChannalsNames instead of an
        /// empty array.
        /// </summary>
        public static string[] AllChannelNames()
        {
            MySqlCommand command = GetSqlCommand();
            ArrayList al = new ArrayList();
            try
            {
                command.CommandText = "SELECT channel_name FROM channels ORDER BY id_ch";
                var reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        al.Add(DecodeString(reader.GetString(0)));
                    }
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
                command.Connection.Close();
            }

            if (al.Count == 0)
                return ConfigManager.Instance.Current.DefaultChannalsNames;

            return (string[])al.ToArray(typeof(string));
        }

        /// <summary>
        /// Returns the decoded names of one application in channel_index order. When no row is read
        /// it returns the configured defaults and leaves the cache unchanged.
        /// </summary>
        public static string[] ChannelsNamesByAppKey(string appKey)
        {
            MySqlCommand command = GetSqlCommand();
            ArrayList al = new ArrayList();
            try
            {
                command.CommandText = "SELECT channel_name FROM channels WHERE app_key = @appKey ORDER BY channel_index";
                command.Parameters.AddWithValue("@appKey", appKey);
                var reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        al.Add(DecodeString(reader.GetString(0)));
                    }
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
                command.Connection.Close();
            }

            if (al.Count == 0)
                return ConfigManager.Instance.Current.DefaultChannalsNames;

            // The assignment stores the array and returns that same reference, so the cache and
            // the caller share one array.
            return _cacheChannelName = (string[])al.ToArray(typeof(string));
        }

        /// <summary>
        /// Returns the decoded names of rows whose cam_index is not -999, or null when none are
        /// read. Unlike AllChannelNames, it does not fall back to defaults.
        /// </summary>
        public static string[] RealChannelNames()
        {
            MySqlCommand command = GetSqlCommand();
            ArrayList al = new ArrayList();
            try
            {
                command.CommandText = String.Format("select channel_name from channels where cam_index <> {0}", -999);
                var reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        al.Add(DecodeString(reader.GetString(0)));
                    }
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
                command.Connection.Close();
            }

            if (al.Count == 0)
                return null;

            return (string[])al.ToArray(typeof(string));
        }

        /// <summary>
        /// On an empty table MAX yields one row holding NULL, reading it as Int32 fails inside the
        /// inner catch, and -1 is returned. Any other logged error also gives -1.
        /// </summary>
        public static int GetMaxId()
        {
            MySqlCommand command = GetSqlCommand();
            int id = -1;
            try
            {
                command.CommandText = "SELECT max(id_ch) as 'maxid' FROM channels";
                var reader = command.ExecuteReader();
                try
                {                    
                        reader.Read();
                        id = reader.GetInt32(0);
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
                command.Connection.Close();
            }
            return id;
        }

    }
}
