/*
 * Builds and holds one process-wide MySQL connection string, then opens a fresh connection for
 * each helper call to run statements, read the schema version and check the database. Every
 * SetOptions variant overwrites the shared m_connStr, so it must run before any query, and a
 * scoped helper can roll that change back. Other helpers rewrite text for storage: they swap a few
 * quote-like characters for placeholders, and they map Cyrillic letters to Latin look-alikes so
 * plate-like numbers compare the same. CreateRequestSimilarNumbers turns such a number into a LIKE
 * condition that matches entries differing by one character or by the part after '|'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Data.MySql;
using Alrelin.Extentions.Loging;
using Alrelin.BL.Exeptions;
using Mirivio.Extentions.Configuration;


namespace Alrelin.BL.BD.Requests
{
	/// <summary>
	/// Static helper base; derived classes reach the connection through the protected m_connStr and
	/// GetSqlCommand.
	/// </summary>
	public class DBRequester
	{
		protected static string m_connStr;
		/// <summary>
		/// Rows pair a character with its placeholder; column 0 is the plain form and column 1 the
		/// coded form.
		/// </summary>
		private static readonly string[,] _s_codeHash;
		private static readonly int _s_codeHashLenght;

		/// <summary>
		/// Copied onto each connection created by GetSqlCommand, so a change affects only
		/// connections opened afterwards.
		/// </summary>
		public static int ConnectionTimeout { get; set; } = 15;

		public enum DatabaseStatus
		{
			OK = 0,
			WrongVersion = 1,
			DamagedDB = 2,
			NoLink = 3,
		}

		static DBRequester()
		{
            _s_codeHash = new string[,]{ { @"№", @"_#_#_" },
                                         { @"'", @"_#_#2_" }, 
                                         { @"""", @"_#_#3_" } };
            // Length counts every cell of the 3x2 array, so dividing by 2 gives the row count of
            // 3.
            _s_codeHashLenght = _s_codeHash.Length / 2;
		}

		public static void SetOptions(string hostIp, ushort port, string login, string pswd, string databaseName)
		{
            m_connStr = string.Format(@"Host={0};", hostIp) +
                        string.Format(@"Port={0};", port) +
                        string.Format(@"Uid={0};", login) +
                        string.Format(@"Pwd={0};", pswd) +
                        string.Format(@"Database={0};", databaseName) +
                        @"CharSet=koi8r;";
		}

		public static void SetOptions(IDbConfig conf)
		{
            m_connStr = string.Format(@"Host={0};", conf.DbHost) +
                        string.Format(@"Port={0};", conf.DbPort) +
                        string.Format(@"Uid={0};", conf.UserName) +
                        string.Format(@"Pwd={0};", conf.Password) +
                        string.Format(@"Database={0};", conf.DatabaseName) +
                        @"CharSet=koi8r;";
		}

        public static void SetOptionsForLocalhost(ushort port, string login, string pswd, string databaseName)
        {
            m_connStr = @"Host=localhost;" +
                        string.Format(@"Port={0};", port) +
                        string.Format(@"Uid={0};", login) +
                        string.Format(@"Pwd={0};", pswd) +
                        string.Format(@"Database={0};", databaseName) +
                        @"CharSet=koi8r;";
        }

        public static void SetOptionsForLocalhost(IDbConfig conf)
        {
            m_connStr = @"Host=localhost;" +
                        string.Format(@"Port={0};", conf.DbPort) +
                        string.Format(@"Uid={0};", conf.UserName) +
                        string.Format(@"Pwd={0};", conf.Password) +
                        string.Format(@"Database={0};", conf.DatabaseName) +
                        @"CharSet=koi8r;";
        }

        /// <summary>
        /// Snapshots m_connStr when created and restores it on Dispose unless Commit was called, so
        /// a using block can try new options and keep them only on success.
        /// </summary>
        public class DBRequesterConnectionStringHelper : IDisposable
        {
            bool _commit;
            readonly string _cnString;

            public void Dispose()
            {
                if (!_commit)
                    DBRequester.m_connStr = _cnString;
            }

            internal DBRequesterConnectionStringHelper()
            {
                _commit = false;
                _cnString = m_connStr;
            }

            public void Commit()
            {
                _commit = true;
            }
        }

        public static DBRequesterConnectionStringHelper GetDBRequesterConnectionStringHelper()
        {
            return new DBRequesterConnectionStringHelper();
        }

		/// <summary>
		/// Uses the Server key, the fixed root user and no Database, so statements must name their
		/// schema.
		/// </summary>
		public static void SetOptionsRoot(string host, ushort port, string password)
		{
			m_connStr = string.Format(@"Server={0};Port={1};Uid=root;Pwd={2};CharSet=koi8r;", host, port, password);
		}

		/// <summary>
		/// The returned command's connection is already open and the caller must close it; an open
		/// failure is logged and rethrown as SQLServerOpenException.
		/// </summary>
		protected static MySqlCommand GetSqlCommand()
		{

            MySqlConnection cn = new MySqlConnection(m_connStr);
            cn.ConnectionTimeout = ConnectionTimeout;
            MySqlCommand cmd = new MySqlCommand { Connection = cn };

		    try
		    {
		        cn.Open();
		    }
		    catch (MySqlException x)
		    {
		        Log.AddLog(x);
		        throw new SQLServerOpenException(x);
		    }

		    return cmd;
		}

		/// <summary>
		/// All commands share one connection in list order; the first failure stops the rest and is
		/// only logged, while an open failure from GetSqlCommand propagates because it happens
		/// before the try.
		/// </summary>
		public static void ExecuteNonQueryCommand(IList<string> commands)
		{
			var cmd = GetSqlCommand();
			try
			{
				foreach (var cmmand in commands)
				{
					cmd.CommandText = cmmand;    
					cmd.ExecuteNonQuery();
				}
			}
            catch (Exception x)
            {
                Log.AddLog(x);
            }
			finally
			{
				cmd.Connection.Close();
			    cmd.Dispose();
			}
		}

		public static void ExecuteNonQueryCommand(string command)
		{
			var cmd = GetSqlCommand();
			try
			{
				cmd.CommandText = command;
				cmd.ExecuteNonQuery();
			}
            catch (Exception x)
            {
                Log.AddLog(x);
            }
			finally
			{
				cmd.Connection.Close();
                cmd.Dispose();
            }
		}

		/// <summary>
		/// Expects a command whose connection is set but not yet open; the command is disposed
		/// afterwards and cannot be reused.
		/// </summary>
		public static void ExecuteNonQueryCommand(MySqlCommand cmd)
		{
			try
			{
				cmd.Connection.Open();
				cmd.ExecuteNonQuery();
			}
            catch (Exception x)
            {
                Log.AddLog(x);
            }
			finally
			{
				cmd.Connection.Close();
                cmd.Dispose();
			}
		}

		public static string CreateTimeStr(DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss");
		}

		public static string CreateTimeStrForDb(DateTime time)
		{
			string s = time.ToString("yyyy-MM-dd HH:mm:ss");
			// Wraps the timestamp in single quotes so it can be placed directly into SQL text.
			return "'" + s + "'";
		}

		public static string CodeString(string str)
		{
			if (str == null)
				return null;

			var sb = new StringBuilder(str);

			// Replacements run in row order over the whole string; DecodeString applies the same
			// rows in reverse direction.
			for (int i = 0; i < _s_codeHashLenght; i++)
				sb.Replace(_s_codeHash[i, 0], _s_codeHash[i, 1]);

			return sb.ToString();
		}

		public static string DecodeString(string str)
		{
			if (str == null)
				return null;

			var sb = new StringBuilder(str);

			for (int i = 0; i < _s_codeHashLenght; i++)
				sb.Replace(_s_codeHash[i, 1], _s_codeHash[i, 0]);

			return sb.ToString();
		}

		private static readonly string allowedSymbols = @"1234567890yYeoaxcETOPAHKXCBMукенхваросмтУКЕНХВАРОСМТ";
		public static char[,] template =
		{ 
			{'е', 'e'}, {'у', 'y'}, {'о', 'o'}, 
			{'р', 'p'}, {'а', 'a'}, {'к', 'k'}, 
			{'х', 'x'}, {'с', 'c'}, {'м', 'm'},
			{'Е', 'E'}, {'Т', 'T'}, {'У', 'Y'},
			{'О', 'O'}, {'Р', 'P'}, {'А', 'A'},
			{'Н', 'H'}, {'К', 'K'}, {'Х', 'X'},
			{'С', 'C'}, {'В', 'B'}, {'М', 'M'},
			{'т', 't'}, {'н', 'h'}, {'в', 'b'}
		};
		/// <summary>
		/// 24 rows, because Length counts both columns.
		/// </summary>
		private static readonly int _templateCount = template.Length / 2;

		public static bool CheckSymbolToAllowed(char symbol)
		{
			if (allowedSymbols.IndexOf(symbol) == -1)
				return false;
			return true;
		}

		public static bool CheckStringToAllowedSymbols(string str)
		{
			foreach (char symbol in str)
			{
				// '|' is accepted on top of allowedSymbols because it separates the parts of a
				// number; an empty string passes.
				if (!CheckSymbolToAllowed(symbol) && symbol != '|')
					return false;
			}

			return true;
		}

		/// <summary>
		/// Maps Cyrillic look-alikes to Latin and then lowercases, e.g. Cyrillic "А123ВС" becomes
		/// "a123bc".
		/// </summary>
		public static string StrToDataBaseStr(string str)
		{
			var sb = new StringBuilder(str);

			for (int i = 0; i < _templateCount; i++)
				sb.Replace(template[i, 0], template[i, 1]);

			return sb.ToString().ToLower();
		}

		/// <summary>
		/// Maps Latin back to Cyrillic without restoring case, so "a123bc" becomes Cyrillic
		/// "а123вс".
		/// </summary>
		public static string DataBaseStrToStr(string str)
		{
			var sb = new StringBuilder(str);

			for (int i = 0; i < _templateCount; i++)
				sb.Replace(template[i, 1], template[i, 0]);

			return sb.ToString();
		}

		/// <summary>
		/// Returns 0 when the server cannot be opened or when the read fails; both are logged
		/// rather than thrown.
		/// </summary>
		public static uint Version()
		{
			MySqlCommand cmd;

			uint number = 0;

			try
			{
				cmd = GetSqlCommand();
			}
			catch(SQLServerOpenException)
			{
				return number;
            }

			cmd.CommandText = @"select max(number) from version_number";

			try
			{
				using (MySqlDataReader dr = cmd.ExecuteReader())
				{
				    if (dr.Read())
				    {
				        number = dr.GetUInt32(0); //read only first Cell
				    }
				}
			}

		    catch (Exception ex)
            {

			    Log.AddLog(ex);

			}
			finally
			{
				cmd.Connection.Close();
			}

			return number;
		}

		private static string EscapeSqlValue(string value)
		{
			// Doubles backslashes and single quotes so a value stays inside the quoted LIKE
			// literal.
			return value.Replace(@"\", @"\\").Replace("'", "''");
		}

		protected static string CreateRequestSimilarNumbers(string carNo, bool fullCoincidenceExclude,
			string columnName)
		{
			// Appending '|' guarantees the later IndexOf('|') finds a split point.
			if (carNo.IndexOf('|') == -1)
				carNo += '|';

			char ch;

			var sb = new StringBuilder();

			// '*' becomes the LIKE single-character wildcard after normalisation.
			string strDataBase = StrToDataBaseStr(carNo).Replace('*', '_');
			char[] chars = strDataBase.ToCharArray();

			if (fullCoincidenceExclude)
				sb.Append(@"(");

			// Blanks one character at a time, e.g. "a1|" yields "col LIKE '_1|' OR col LIKE
			// 'a_|'"; '|' itself is never blanked.
			for (int i = 0; i < chars.Length; i++)
			{
				ch = chars[i];

				if (ch != '|')
				{
					chars[i] = '_';

					string str = new String(chars);

					chars[i] = ch;

					// The first clause gets no OR; with exclusion the builder already holds "(" so
					// length 1 marks the start.
					if (fullCoincidenceExclude && sb.Length == 1 || !fullCoincidenceExclude && sb.Length == 0)
					{
						sb.Append(string.Format(@" {1} LIKE '{0}'", EscapeSqlValue(str), columnName));
					}
					else
					{
						sb.Append(string.Format(@" OR {1} LIKE '{0}'", EscapeSqlValue(str), columnName));
					}
				}
			}

			int index = strDataBase.IndexOf('|');

			string str1 = strDataBase.Substring(0, index);

			// For "a1|" adds "OR col LIKE 'a1%'", matching any entry that begins with the first
			// part.
			sb.Append(string.Format(@" OR {1} LIKE '{0}%'", EscapeSqlValue(str1), columnName));

			chars = str1.ToCharArray();

			// Blanks each character of the first part while allowing any text after '|', giving
			// "col LIKE '_1|%'" and "col LIKE 'a_|%'".
			for (int i = 0; i < chars.Length; i++)
			{
				ch = chars[i];

				chars[i] = '_';

				string str = new string(chars);

				chars[i] = ch;

				sb.Append(string.Format(@" OR {1} LIKE '{0}|%'", EscapeSqlValue(str), columnName));
			}

			if (fullCoincidenceExclude)
			{
				// Closes the group and drops the exact normalised number, so only neighbours are
				// returned.
				sb.Append(String.Format(@") AND {1} <> '{0}'", EscapeSqlValue(strDataBase), columnName));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns NoLink if the connection cannot open, DamagedDB if the version query fails or
		/// returns no row, WrongVersion if the stored maximum differs from dbVersionNumber,
		/// otherwise OK.
		/// </summary>
		public static DatabaseStatus CheckDatabase(uint dbVersionNumber)
		{
			MySqlCommand cmd;

			//проверка соединения
			try
			{
				cmd = GetSqlCommand();
			}
            catch (SQLServerOpenException x)
			{
                Log.AddLog(x);
				return DatabaseStatus.NoLink;
			}

			//проверка структуры
			uint number;

			cmd.CommandText = @"select max(number) from version_number";

		    try
		    {
                using (var dr = cmd.ExecuteReader())
                {
                    try
                    {
                        if (dr.Read())
                        {
                            number = dr.GetUInt32(0); //read only first Cell
                        }
                        else
                        {
                            return DatabaseStatus.DamagedDB;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.AddLog(ex);
                        return DatabaseStatus.DamagedDB;
                    }
                }
		    }
		    catch (Exception ex)
		    {
		        Log.AddLog(ex);
		        return DatabaseStatus.DamagedDB;
		    }
		    finally
		    {
		        // Runs on the early DamagedDB returns too, so the connection is closed before any
		        // status is returned.
		        cmd.Connection.Close();
		    }

		    //проверка версии базы
			if (number != dbVersionNumber)
			{
				return DatabaseStatus.WrongVersion;
			}

			return DatabaseStatus.OK;
		}
	}
}
