/*
 * Keeps the servers table keyed by application key and resolves which servers a user can reach.
 * Reads log their errors and return partial or empty results rather than throwing. Writes go
 * through ExecuteNonQueryCommand with values escaped by EscapeSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrelin.Extentions.Loging;
using Devart.Data.MySql;

namespace Alrelin.BL.BD.Requests
{
    public class ServersRequester : DBRequester
    {
        /// <summary>
        /// Order matters here. Rows with the same ip but another key are deleted first. Then the
        /// row with this key is updated, or inserted if none exists. Example: registering host H
        /// with key K removes H's rows under other keys, leaving at most one row for H.
        /// </summary>
        public static void SetServer(string host, string outerIp, ushort port, string appKey)
        {
            DeleteDubledServers(host, appKey);

            if (CheckExistServer(appKey))
            {
                UplateServer(host, outerIp, port, appKey);
            }
            else
            {
                AddServer(host, outerIp, port, appKey);
            }
        }

        public static void DeleteDubledServers(string host, string appKey)
        {
            ExecuteNonQueryCommand(string.Format(@"DELETE FROM servers WHERE ip = '{0}' AND app_key != '{1}'", EscapeSql(host), EscapeSql(appKey)));
        }
        
        /// <summary>
        /// Chains three lookups: user id to the channel ids in access, channel ids to their
        /// distinct app keys, and app keys to servers.
        /// </summary>
        public static IList<RemoteServer> GetServersByUserId(int userId)
        {
            return GetServersByAppKeys(GetAppKeysByChannelsId(AccessRequester.GetChannelsId(userId)));
        }

        /// <summary>
        /// The HashSet removes repeated keys. Errors are logged, and whatever keys were read before
        /// the failure are returned.
        /// </summary>
        public static string[] GetAllKeys()
        {
            var hashKeys = new HashSet<string>();
            MySqlCommand command = null;

            try
            {
                command = GetSqlCommand();
                command.CommandText = "SELECT app_key FROM servers";
                var reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        var key = reader.GetString(0);

                        if (!hashKeys.Any(s => s == key))
                            hashKeys.Add(key);
                    }
                }
                catch (Exception e)
                {
                    Log.AddLog(e);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                if (command != null)
                    command.Connection.Close();
            }

            return hashKeys.ToArray();
        }

        /// <summary>
        /// Reuses one command and runs one query per channel id. A read error is logged and the
        /// loop moves on to the next id. The connection is closed once, after the loop.
        /// </summary>
        private static IList<string> GetAppKeysByChannelsId(IList<int> keys)
        {
            var command = GetSqlCommand();
            var appKeys = new HashSet<string>();

            foreach (var key in keys)
	        {
                command.CommandText = string.Format("SELECT app_key FROM channels WHERE id_ch = '{0}'", key);
                var reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        appKeys.Add(reader.GetString(0));
                    }
		        }
	            catch (Exception e)
	            {
	                Log.AddLog(e);
	            }
	            finally
	            {
	                reader.Close();
	            }
	        }
            command.Connection.Close();

            return appKeys.ToList();
        }

        /// <summary>
        /// On success, builds a RemoteServer from the first row. With no row the result of Read is
        /// ignored, so GetInt32 throws; that path and any other error are logged and return an
        /// empty RemoteServer with a null AppKey.
        /// </summary>
        public static RemoteServer GetServerByAppKey(string key)
        {
            var sql = GetSqlCommand();
            sql.CommandText = string.Format(@"SELECT id, ip, outer_ip, port, app_key FROM servers WHERE app_key = '{0}' LIMIT 1",
                EscapeSql(key));
            int id;
            string ip;
            string outerIp;
            ushort port;
            string appKey;

            try
            {
                var reader = sql.ExecuteReader();
                try
                {
                    reader.Read();

                    id = reader.GetInt32(0);
                    ip = reader.GetString(1);
                    outerIp = reader.IsDBNull(2) ? null : reader.GetString(2);
                    // The cast is unchecked, so a port above 65535 wraps around. Example: 70000
                    // becomes 4464.
                    port = (ushort)reader.GetInt32(3);
                    appKey = reader.GetString(4);
                }
                catch (Exception e)
                {
                    Log.AddLog(e);
                    return new RemoteServer();
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
                    return new RemoteServer();
            }
            finally
            {
                sql.Connection.Close();
            }

            return new RemoteServer(id, ip, outerIp, port, appKey);
        }

        public static IList<RemoteServer> GetServersByAppKeys(IList<string> appKeys)
        {
            var existServers = new List<RemoteServer>();

            foreach ( var appKey in appKeys )
            {
                var existServer = GetServerByAppKey(appKey);
                
                // Keeps only successful lookups, which are the ones with a non-empty AppKey.
                if ( !string.IsNullOrEmpty ( existServer.AppKey ) && !( existServers.Any( s => s == existServer) ))
	            {
                    existServers.Add(existServer);
	            }
            }

            return existServers;
        }

        

        /// <summary>
        /// Returns true as soon as one row exists. A query error is logged and returns false, which
        /// makes SetServer go on to insert.
        /// </summary>
        private static bool CheckExistServer(string appKey)
        {
            var sql = GetSqlCommand();
            sql.CommandText = string.Format(@"SELECT id FROM servers WHERE app_key = '{0}'", EscapeSql(appKey));

            try
            {
                var reader = sql.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Log.AddLog(e);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                sql.Connection.Close();
            }
            return false;
        }



        /// <summary>
        /// A null outer IP is written as an unquoted SQL NULL; otherwise it is quoted. The values
        /// are positional, so they must follow the table's column order, with null in the first
        /// slot.
        /// </summary>
        private static void AddServer(string host, string outerIp, ushort port, string appKey)
        {
            outerIp = outerIp == null ? "null" : string.Format("'{0}'", EscapeSql(outerIp));
            ExecuteNonQueryCommand(string.Format(@"INSERT INTO servers values(null, '{0}', {1}, {2}, '{3}')",
                EscapeSql(host), outerIp, port, EscapeSql(appKey)));
        }

        private static void UplateServer(string host, string outerIp, ushort port, string appKey)
        {
            outerIp = outerIp == null ? "null" : string.Format("'{0}'", EscapeSql(outerIp));
            // The key appears both in SET and in WHERE with the same value, so the row's key never
            // changes here.
            ExecuteNonQueryCommand(string.Format(@"UPDATE servers SET ip = '{0}', outer_ip = {1}, port = {2}, app_key = '{3}' WHERE app_key = '{4}'",
                EscapeSql(host), outerIp, port, EscapeSql(appKey), EscapeSql(appKey)));
        }

        /// <summary>
        /// Same escaping as in SdkRequester: backslashes first, then quotes.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
