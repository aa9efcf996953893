/*
 * Reads and writes users, their passwords and their channel access rights through the users,
 * access and channels tables. User names are stored encoded, so they pass through CodeString
 * before any comparison and DecodeString after reading. Most methods log errors and return a
 * fallback such as null, -1, an empty result or a default state. A lazily built id-to-name table
 * is cached, and every add, update or delete clears it so the next lookup reloads it.
 */
using System;
using System.Collections;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Utils;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Users;
using Alrelin.BL.Exeptions;
using Alrelin.Extentions.Loging;
using Devart.Data.MySql;

namespace Alrelin.BL.BD.Requests
{
    /// <summary>
    /// Id and name pair returned by UsersNames.
    /// </summary>
    public struct USER
    {
        public int id;
        public string name;

        public USER(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
    
    public class UserRequester : DBRequester
    {
        public const int RootId = 1;
        public const int WrongUserId = -1;

		/// <summary>
		/// Uses named parameters. A failed insert is logged and not rethrown, and the name cache is
		/// flushed either way.
		/// </summary>
		public static void AddUser ( UserRights user )
		{
			MySqlCommand sql = GetSqlCommand();
            sql.CommandText = "INSERT INTO users(name, password, flags) VALUES (:name, :password, :flags)";
            sql.Parameters.AddWithValue("name", CodeString(user.Name));
            sql.Parameters.AddWithValue("password", user.CryptedPassword);
            sql.Parameters.AddWithValue("flags", user.Flags);
			try
			{
                sql.ExecuteNonQuery();
			}
			catch(Exception error)
			{
				Log.AddLog(error);
			}
			finally
			{
				sql.Connection.Close();
			}
            FlushCache();
		}

		/// <summary>
		/// Returns the highest id_user, or -1 when the table is empty or the read fails. An
		/// exception from ExecuteReader itself happens before the try block and reaches the caller.
		/// </summary>
		public static int LastUserId()
        {
			MySqlCommand sql = GetSqlCommand();
			sql.CommandText = "SELECT id_user FROM users ORDER BY id_user DESC LIMIT 1";
			MySqlDataReader dr = sql.ExecuteReader();
			try
			{
			    if (dr.Read())
			    {
			        return dr.GetInt32(0);
			    }
			    throw new Exception("Не удалось прочитать данные последнего добавленного пользовтеля");
			}
			catch (Exception theError)
			{
				Log.AddLog(theError);
			}
			finally
			{
				dr.Close();
				sql.Connection.Close();
			}
			return -1;
		}

		/// <summary>
		/// There is no catch here. A failure reaches the caller after the connection is closed, and
		/// in that case the cache is not flushed.
		/// </summary>
		public static void UpdateUser ( UserRights user )
		{
            MySqlCommand sql = GetSqlCommand();
            sql.CommandText = "UPDATE users SET name = :name, password = :password, flags = :flags WHERE id_user = :id";
            sql.Parameters.AddWithValue("name", CodeString(user.Name));
            sql.Parameters.AddWithValue("password", user.CryptedPassword);
            sql.Parameters.AddWithValue("flags", user.Flags);
            sql.Parameters.AddWithValue("id", user.ID);
            try
            {
                sql.ExecuteNonQuery();
            }
            finally
            {
                sql.Connection.Close();
            }
            FlushCache();
		}

		/// <summary>
		/// The row fills defaultUser, which AccessRequester.GetUserAccess then turns into the
		/// returned user. UserNotExistsException is excluded from both catch filters, so a missing
		/// id reaches the caller after the reader and connection are closed. Other errors are
		/// logged. If the outer catch fires, the result is a bare UserRights for the id.
		/// </summary>
		public static UserRights GetUser ( int userId )
		{
			UserRights defaultUser = new UserRights ( userId );
			UserRights resultUser = new UserRights ( userId );
			MySqlCommand sql = GetSqlCommand();	
			sql.CommandText = string.Format("SELECT name, password, flags FROM users WHERE id_user = {0}", 
				userId);
			try 
			{
				MySqlDataReader dr = sql.ExecuteReader();
				try
				{
                    if (dr.Read())
                    {
                        defaultUser.Name = DecodeString(dr.GetString(0));
                        defaultUser.SetCryptedPsw ( dr.GetString( 1 ) );
                        defaultUser.Flags = dr.GetUInt32 ( 2 );
                    }
                    else
                    {
                        throw new UserNotExistsException();
                    }
				}
				catch(Exception error) when (!(error is UserNotExistsException))
				{
					Log.AddLog(error);
				}	
				finally
				{
					dr.Close();
				}
                resultUser = AccessRequester.GetUserAccess(defaultUser);
			}
			catch(Exception theError) when (!(theError is UserNotExistsException))
			{
				Log.AddLog(theError);
			}
			finally
			{
				sql.Connection.Close();
			}
			return resultUser;
		}



		/// <summary>
		/// An id of 0 is returned on without any query.
		/// </summary>
		public static void DeleteUser ( int userId )
		{
			if ( userId == 0 )
			{
				return;//Нельзя удалить пользователя с = 0
			}
		    ExecuteNonQueryCommand(string.Format("DELETE FROM users WHERE id_user = {0}", userId));
		    FlushCache();
		}

		/// <summary>
		/// The join with access means a root user with no access rows is not found. In that case,
		/// or on error, the result is null.
		/// </summary>
		public static string CryptedRootPsw()
		{
			MySqlCommand sql = GetSqlCommand();
			sql.CommandText = 
				string.Format("select u.password from users u, access a where u.name = '{0}' and u.id_user = a.user_id",
                "root");
			try 
			{
				MySqlDataReader dr = sql.ExecuteReader();
				try
				{
					if ( dr.Read () )
					{
						return dr.GetString ( 0 );
					}
				}
				catch(Exception error)
				{
					Log.AddLog(error);
				}
				finally
				{
					dr.Close();
				}
			}
			catch(Exception theError)
			{
				Log.AddLog(theError);
			}
			finally
			{
				sql.Connection.Close();
			}
			return null;
		}

        /// <summary>
        /// Null means the cache is not loaded. FlushCache sets it back to null.
        /// </summary>
        private static Hashtable _userNamesHash;

        /// <summary>
        /// A cache hit returns the stored name, or null for an unknown id. On a miss, all names are
        /// loaded in one query. If a read fails partway, the entries loaded so far stay cached
        /// until the next flush.
        /// </summary>
        public static string GetUserName(int id)
        {
            if (_userNamesHash != null)
            {
                return (string) _userNamesHash[id];
            }
			else
			{
				MySqlCommand sql = GetSqlCommand(); 
				sql.CommandText = "SELECT id_user, name FROM users";
				try 
				{
					MySqlDataReader dr = sql.ExecuteReader();
					try
					{
                        _userNamesHash = new Hashtable();
						while ( dr.Read () )
						{
							_userNamesHash.Add ( dr.GetInt32 ( 0 ), DecodeString(dr.GetString ( 1 )) );
						}
					}
					catch(Exception error)
					{
						Log.AddLog(error);
					}
					finally
                    {
						dr.Close();
                    }
				}
				catch(Exception theError)
				{
					Log.AddLog(theError);
				}
				finally
				{
					sql.Connection.Close();
				}

                if (_userNamesHash != null)
                {
                    return (string)_userNamesHash[id];
                }
			}
			return null;
		}

        private static void FlushCache()
        {
            _userNamesHash = null;
        }

        /// <summary>
        /// Returns null instead of an empty array when there are no users or the query fails.
        /// </summary>
        public static USER[] UsersNames ( )
		{
			MySqlCommand sql = GetSqlCommand();
			sql.CommandText = "SELECT id_user, name FROM users";
			try 
			{
                var users = new ArrayList();
				MySqlDataReader dr = sql.ExecuteReader();
				try
				{
					while ( dr.Read () )
					{
                        users.Add(new USER(dr.GetInt32(0), DecodeString(dr.GetString(1))));
					}

				}
				catch(Exception error)
				{
					Log.AddLog(error);
				}
				finally
				{
					dr.Close();
				}
                if (users.Count == 0)
                    return null;
                return (USER[])users.ToArray(typeof(USER));
			}
			catch(Exception theError)
			{
				Log.AddLog(theError);
			}
			finally
			{
				sql.Connection.Close();
			}
			return null;
        }

        /// <summary>
        /// pswCoded tells whether user.password is already in stored form. If not, it is encoded
        /// with Crypher before an exact string comparison. The join with access makes a user with
        /// no access rows report UserNotExists. On a query error the result stays WrongPassword,
        /// and userId keeps -1 unless it was already read.
        /// </summary>
        public static UserAuthorisationState GetAuthorisationState(User user, bool pswCoded, out int userId)
        {
            userId = -1;
            UserAuthorisationState authState = UserAuthorisationState.WrongPassword;
            MySqlCommand sql = GetSqlCommand();
            string name = user.name;
            string psw;
            if (pswCoded)
            {
            	psw = user.password;
            }
            else
            {
            	psw = Crypher.Instance.CodeString(user.password);
            }
			try
			{
                sql.CommandText = "SELECT id_user, password FROM users u, access a WHERE u.name = :name AND a.user_id = u.id_user";
                sql.Parameters.AddWithValue("name", CodeString(name));
                MySqlDataReader dr = sql.ExecuteReader();
                try
                {
                    if (dr.Read())
                    {
                        userId = dr.GetInt32(0);
						authState = dr.GetString ( 1 ) == psw ? UserAuthorisationState.OK : UserAuthorisationState.WrongPassword;
                    }
                    else
                    {
                        authState = UserAuthorisationState.UserNotExists;
                    }
                }
                catch (Exception error)
                {
                    Log.AddLog(error);
                }
                finally
                {
                    dr.Close();
                }
            }
            catch (Exception theError)
            {
                Log.AddLog(theError);
            }
            finally
            {
            	sql.Connection.Close();
            }
            return authState;
        }
        
		/// <summary>
		/// Returns one entry per access row. The realtime and archive permissions are decoded from
		/// the remote flags by RemoteSettings. The result is an empty array when there are no rows
		/// or on error.
		/// </summary>
		public static ChannelAccessDescription[] GetAllDescription(string userName)
		{
			ArrayList descrArr = new ArrayList ();
			MySqlCommand sql = GetSqlCommand();
			sql.CommandText = 
				"SELECT c.channel_name, a.channel_id, a.remote, c.app_key FROM access a, channels c, users u " + 
				"WHERE a.channel_id=c.id_ch AND u.id_user=a.user_id AND u.name=:name";
			sql.Parameters.AddWithValue("name", CodeString ( userName ));
			try 
			{
				MySqlDataReader dr = sql.ExecuteReader();
				try
				{
					while ( dr.Read () )
					{
                        var driveName = DecodeString(dr.GetString(0));
						var chIndex = dr.GetInt32(1);
                        var remoteFlags = dr.GetUInt32(2);
                        var appKey = dr.GetString(3);

                        var isRtAllowed = RemoteSettings.IsRealtimeEnabled(remoteFlags);
                        var isArchiveAllowed = RemoteSettings.IsArchiveEnabled(remoteFlags);
                        var channelAccess = new ChannelAccessDescription(chIndex, driveName, isRtAllowed, isArchiveAllowed, appKey);
                        descrArr.Add(channelAccess);
					}
				}
				catch(Exception error)
				{
					Log.AddLog(error);
				}
				finally
				{
					dr.Close();
				}
			}
			catch(Exception theError)
			{
				Log.AddLog(theError);
			}
			finally
			{
				sql.Connection.Close();
			}
			return (ChannelAccessDescription[])(descrArr.ToArray( typeof(ChannelAccessDescription) ));
		}
        
		/// <summary>
		/// Returns the names of the user's channels whose remote flags disable realtime, or null
		/// when there are none. This query joins channels on channel_index, not id_ch.
		/// </summary>
		public static string[] ProhibitedRealtimeNames(string userName)
		{
			MySqlCommand sql = GetSqlCommand();
			ArrayList nameList = new ArrayList();
			sql.CommandText = 
				"SELECT c.channel_name, a.remote FROM channels c, access a, users u " +
				"WHERE c.channel_index = a.channel_id AND u.name = :name and a.user_id = u.id_user";
			sql.Parameters.AddWithValue("name", CodeString ( userName ));
			try 
			{
				MySqlDataReader dr = sql.ExecuteReader();
				try
				{
					while ( dr.Read () )
					{
                        if (!RemoteSettings.IsRealtimeEnabled(dr.GetUInt32(1)))
                        {
                            nameList.Add(DecodeString(dr.GetString(0)));
                        }
					}
				}
				catch(Exception error)
				{
					Log.AddLog(error);
				}
				finally
				{
					dr.Close();
				}
			}
			catch(Exception theError)
			{
				Log.AddLog(theError);
			}
			finally
			{
				sql.Connection.Close();
			}
            if (nameList.Count == 0)
                return null;
			return (string[])(nameList.ToArray( typeof(string) ));
		}
        
		/// <summary>
		/// Returns the channel ids where the user's flags allow realtime.
		/// </summary>
		public static int[] ChannelIndexes ( string userName )
		{
			MySqlCommand sql = GetSqlCommand();
            var intList = new ArrayList();
			sql.CommandText = 
                "select a.channel_id, a.remote from access a, users u where u.name = :name and a.user_id = u.id_user";
			sql.Parameters.AddWithValue("name", CodeString ( userName ));
			int[] result;
            try 
			{
				MySqlDataReader dr = sql.ExecuteReader();
				try
				{
					while ( dr.Read () )
					{
                        if (RemoteSettings.IsRealtimeEnabled(dr.GetUInt32(1)))
                        {
                            intList.Add(dr.GetInt32(0));
                        }
					}
				}
				catch(Exception error)
				{
					Log.AddLog(error);
				}
				finally
				{
					dr.Close();
				}
			}
			catch(Exception theError)
			{
				Log.AddLog(theError);
			}
			finally
			{
				sql.Connection.Close();
			}
            if (intList.Count == 0)
                result = null;
			else
                result = (int[])(intList.ToArray(typeof(int)));

            // When nothing qualifies, the result is the single-element array {-1}, never null or
            // empty.
            return result == null ? new[] { -1 } : result;
		}
	}
}
