/*
 * Reads and writes the access table, where each row ties one user to one channel with four rights
 * flags: correction, remote, request and parking. Writes are built as SQL text and passed, singly
 * or as a list, to ExecuteNonQueryCommand; reads take a command from GetSqlCommand, log exceptions
 * and close the reader and connection in finally blocks. Default rights are written in two steps:
 * the user's rows for the given channels are deleted, then fresh rows are inserted, so repeating
 * the call does not pile up duplicate rows. Channel lists come from ChannelsRequester and user
 * lists from UserRequester.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Data.MySql;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Users;
using Alrelin.Extentions.Loging;

namespace Alrelin.BL.BD.Requests
{
    public class AccessRequester: DBRequester
    {
        #region FullRights
        /// <summary>
        /// The i-th entry of each rights array belongs to channels[i]; all arrays must be at least
        /// as long as Channals or indexing throws.
        /// </summary>
        public static void UpdateUserAccess(UserRights user)
        {
            int[] channels = user.Channals;
            List <string> sqlCommands=new List<string>();
            for (int i = 0; i < channels.Length; i++)
            {
                // channel_id is set to the same value the WHERE matches on, so the row is not
                // moved. A channel with no existing row for this user is not created here, because
                // the UPDATE simply matches nothing.
                string sql = string.Format("UPDATE access SET channel_id = {0}, correction = {1}, remote = {2}, ",
                channels[i], user.Correction[i], user.Remote[i]);
                sql += string.Format("request = {0}, parking = {1} WHERE user_id = {2} AND channel_id = {3}",
                    user.Request[i], user.Parking[i], user.ID, channels[i]);
                sqlCommands.Add(sql);
            }
            ExecuteNonQueryCommand(sqlCommands);
        }

        public static IList<int> GetChannelsId(int userId)
		{
            MySqlCommand cmd = GetSqlCommand();
			cmd.CommandText = string.Format("SELECT channel_id FROM access WHERE user_id = {0}", userId);
			// ExecuteReader runs outside the try, so a failure there reaches the caller unlogged
			// and this method does not close the connection.
			MySqlDataReader reader = cmd.ExecuteReader();
            List<int> channels = new List<int>();
			try
			{
				while (reader.Read())
				{
					channels.Add(reader.GetInt32(0));
				}
			}
            catch (System.Exception ex)
			{
                Log.AddLog(ex);
            }
			finally
			{
                reader.Close();
                cmd.Connection.Close();
            }
            // If reading fails partway, the ids read before the error are still returned.
            return channels;
        }

        /// <summary>
        /// Deletes by channel for every user, not for one user.
        /// </summary>
        public static void DeleteDublicateAccess(int[] dbulicateIds)
        {
            List<string> sqlCommands = new List<string>();
            foreach (int id in dbulicateIds)
            {
                sqlCommands.Add(string.Format("DELETE FROM access WHERE channel_id = {0}", id));
            }
            ExecuteNonQueryCommand(sqlCommands);
        }

        public static void SetDefaultRightForNewUser(int userId)
        {
            // All channels are used here. The user always gets the ordinary defaults, even user id
            // 1; only SetDefaultUserRigths grants root flags.
            ChannelDescription[] channels = ChannelsRequester.GetAllChannels();
            ClearAccess(userId, channels);
            SetDefaultRight(userId, channels);
        }
        public static void ClearAccess(int userId)
        {
            // User 0 is skipped, which prevents an unsaved user from clearing rows.
            if (userId == 0)
                return;
            string sql = string.Format("DELETE FROM access WHERE user_id = {0}", userId);
            ExecuteNonQueryCommand(sql);
        }
        public static void ClearAccess(int userId, ChannelDescription[] channels)
        {
            // A null or empty channel array runs no SQL at all.
            if (channels == null || !channels.Any()) return;
            List<string> sqlCommands = new List<string>();
            foreach (var item in channels)
            {
                string sql = string.Format("DELETE FROM access WHERE user_id = {0} AND channel_id = {1}", userId, item.ch_id);
                sqlCommands.Add(sql);
            }
            ExecuteNonQueryCommand(sqlCommands);
        }

        public static void SetDefaultRigthForChannels(string appKey)
        {
            // Only the channels for this appKey are reset, but every user returned by UsersNames
            // is reset on them.
            ChannelDescription[] channels = ChannelsRequester.GetChannels(appKey);
            USER[] users = UserRequester.UsersNames();
            for (int i = 0; i < users.Length; i++)
            {
                SetDefaultUserRigths(users[i].id, channels);
            }
        }

        public static void SetDefaultUserRigths(int userId, ChannelDescription[] channels)
        {
            ClearAccess(userId, channels);
            // User id 1 gets root flags: request 7 and parking 15, against 0 and 0 for everyone
            // else.
            if (userId == 1)
            {
                SetRootRight(userId, channels);
            }
            else
            {
                SetDefaultRight(userId, channels);
            }
        }
        private static void SetRootRight(int userId, ChannelDescription[] channels)
        {
            List<string> sqlCommands = new List<string>();
            foreach (var item in channels)
            {
                // For channel 5 and user 1 this inserts (null, 5, 1, 0, 3, 7, 15). Correction and
                // remote match the default rows; only request and parking differ.
                string sqlCommand = "INSERT INTO access (id_access, channel_id, user_id, correction, remote, request, parking) " +
                                    string.Format("values(null, {0}, {1}, 0, 3, 7, 15)", item.ch_id, userId);
                sqlCommands.Add(sqlCommand);
            }
            ExecuteNonQueryCommand(sqlCommands);
        }
        private static void SetDefaultRight(int userId, ChannelDescription[] channels)
        {
            List<string> sqlCommands = new List<string>();
            foreach (var item in channels)
            {
                // Each default row is correction 0, remote 3, request 0, parking 0.
                string sqlCommand = "INSERT INTO access (id_access, channel_id, user_id, correction, remote, request, parking) " +
                                    string.Format("values(null, {0}, {1}, 0, 3, 0, 0)", item.ch_id, userId);
                sqlCommands.Add(sqlCommand);
            }
            ExecuteNonQueryCommand(sqlCommands);
        }
        #endregion
        #region ForDid
        /// <summary>
        /// Fills and returns the same object that was passed in. If reading fails, that object
        /// keeps its earlier arrays.
        /// </summary>
        public static UserRights GetUserAccess(UserRights rights)
        {
            UserRights userAccess = rights;
            // The same count sizes the four builders and limits the query, so no more rows are
            // read than the builders were created for.
            int channelsLength = GetChannelsLength();
                MySqlCommand cmd = GetSqlCommand();
            // Rows are ordered by channel_id, so Channals and the flag arrays line up by index.
            cmd.CommandText = string.Format("SELECT channel_id, correction, remote, request, parking " +
                "FROM access WHERE user_id = {0} ORDER BY channel_id LIMIT {1}", rights.ID, channelsLength);
				try
				{
					MySqlDataReader reader = cmd.ExecuteReader();
					try
					{
						List<int> channels = new List<int>();
						// There is one builder per flag column. Each is fed in the same row order
						// as channels, which keeps index i of every array on the same channel.
						SettingsBuilder correction = new SettingsBuilder(SettingsBase.SettingsMode.Correction, channelsLength);
						SettingsBuilder remote = new SettingsBuilder(SettingsBase.SettingsMode.Remote, channelsLength);
						SettingsBuilder request = new SettingsBuilder(SettingsBase.SettingsMode.Request, channelsLength);
						SettingsBuilder parkinf = new SettingsBuilder(SettingsBase.SettingsMode.Parking, channelsLength);

						while (reader.Read())
						{
							channels.Add(reader.GetInt32(0));
							correction.AddFlags(reader.GetUInt32(1));
							remote.AddFlags(reader.GetUInt32(2));
							request.AddFlags(reader.GetUInt32(3));
							parkinf.AddFlags(reader.GetUInt32(4));
						}
						// The arrays are assigned only after the whole result has been read. An
						// error inside the loop therefore leaves all five arrays of the object as
						// they were.
						userAccess.Channals = channels.ToArray();
						userAccess.Correction = correction.ToSettings();
						userAccess.Remote = remote.ToSettings();
						userAccess.Request = request.ToSettings();
						userAccess.Parking = parkinf.ToSettings();
					}
					catch (System.Exception ex)
					{
						Log.AddLog(ex);
					}
					finally
					{
						reader.Close();
					}
				}
                catch (System.Exception ex)
			{
                Log.AddLog(ex);
            }
			finally
			{
                // This runs even when ExecuteReader throws, because that call is inside the outer
                // try, unlike in GetChannelsId.
                cmd.Connection.Close();
            }
            return userAccess;
        }
        /// <summary>
        /// Falls back to the configured maximum when no channels exist, so the LIMIT and builder
        /// sizes are never zero from this path.
        /// </summary>
        private static int GetChannelsLength()
        {
            ChannelDescription[] channels = ChannelsRequester.GetAllChannels();
            if (channels == null || channels.Length == 0)
                return Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current.MaxChannelCount;
            return channels.Length;
        }
        #endregion
        #region For separating channels selection
        /// <summary>
        /// Issues one DELETE per key, each a separate call, with no shared transaction in this
        /// code.
        /// </summary>
        public static void DeleteRights(IList<int> listKeys)
        {
            foreach (var item in listKeys)
            {
                // If one DELETE throws partway through the list, the keys already handled stay
                // deleted.
                DeleteRights(item);
            }
        }
        public static void DeleteRights(int key)
        {
            // Like DeleteDublicateAccess, this removes the channel's rows for every user, not for
            // one user.
            string sqlCommand = string.Format("DELETE FROM access WHERE channel_id = {0}", key);
            ExecuteNonQueryCommand(sqlCommand);
        }
        #endregion
    }
}
