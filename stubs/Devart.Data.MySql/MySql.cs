// Stand-in for Devart dotConnect for MySQL (Devart.Data.MySql), which is not served: only the members
// the suite calls. The work is handed on to MySqlConnector; SQL keeps Devart's ":name" parameter markers,
// which are turned into MySqlConnector's "@name" outside quoted text.
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Impl = MySqlConnector;

namespace Devart.Data.MySql
{
    /// <summary>
    /// Devart's MySqlType has many more members than the four here. Add maps Int, Blob and DateTime
    /// to MySqlConnector types, and VarChar reaches MySqlConnector's VarChar through the default
    /// branch.
    /// </summary>
    public enum MySqlType
    {
        VarChar,
        Int,
        Blob,
        DateTime,
    }

    public class MySqlException : DbException
    {
        public MySqlException(string message, Exception inner) : base(message, inner) { }

        internal static Exception From(Exception ex)
        {
            var my = ex as Impl.MySqlException;
            return my != null ? new MySqlException(my.Message, my) : ex;
        }
    }

    /// <summary>
    /// Devart's MySqlConnection is an ADO.NET DbConnection. This one only implements IDisposable,
    /// so it cannot be passed where a DbConnection or IDbConnection is expected.
    /// </summary>
    public class MySqlConnection : IDisposable
    {
        internal readonly Impl.MySqlConnection Inner = new Impl.MySqlConnection();
        private string _connectionString = "";
        private int _connectionTimeout = 15;

        public MySqlConnection() { }

        public MySqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value ?? "";
                Apply();
            }
        }

        public int ConnectionTimeout
        {
            get { return _connectionTimeout; }
            set
            {
                _connectionTimeout = value;
                Apply();
            }
        }

        // Devart lets "@var" user variables through; MySqlConnector needs AllowUserVariables for that.
        private void Apply()
        {
            if (Inner.State != ConnectionState.Closed)
                Inner.Close();
            var b = new Impl.MySqlConnectionStringBuilder(_connectionString)
            {
                ConnectionTimeout = (uint)_connectionTimeout,
                AllowUserVariables = true,
            };
            // Devart takes an empty host (the operator client's "локальный компьютер") as this computer.
            if (string.IsNullOrEmpty(b.Server))
                b.Server = "localhost";
            Inner.ConnectionString = b.ConnectionString;
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        /// <summary>Opening an open connection does nothing, as the callers expect.</summary>
        public void Open()
        {
            if (Inner.State == ConnectionState.Open)
                return;
            try
            {
                Inner.Open();
            }
            catch (Exception ex)
            {
                throw MySqlException.From(ex);
            }
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>
    /// Unlike Devart's parameter, this one has no public constructor, so a parameter can only come
    /// from Parameters.Add or AddWithValue. It also exposes nothing but Value.
    /// </summary>
    public class MySqlParameter
    {
        internal readonly Impl.MySqlParameter Inner;

        internal MySqlParameter(Impl.MySqlParameter inner)
        {
            Inner = inner;
        }

        public object Value
        {
            get { return Inner.Value; }
            set { Inner.Value = value; }
        }
    }

    public class MySqlParameterCollection
    {
        private readonly Impl.MySqlParameterCollection _inner;

        internal MySqlParameterCollection(Impl.MySqlParameterCollection inner)
        {
            _inner = inner;
        }

        private static string Name(string name)
        {
            return name.StartsWith("@") || name.StartsWith(":") ? "@" + name.Substring(1) : "@" + name;
        }

        public MySqlParameter Add(string name, MySqlType type)
        {
            Impl.MySqlDbType t;
            switch (type)
            {
                case MySqlType.Int: t = Impl.MySqlDbType.Int32; break;
                case MySqlType.Blob: t = Impl.MySqlDbType.LongBlob; break;
                case MySqlType.DateTime: t = Impl.MySqlDbType.DateTime; break;
                default: t = Impl.MySqlDbType.VarChar; break;
            }
            return new MySqlParameter(_inner.Add(Name(name), t));
        }

        public MySqlParameter AddWithValue(string name, object value)
        {
            return new MySqlParameter(_inner.AddWithValue(Name(name), value));
        }

        public void Clear()
        {
            _inner.Clear();
        }
    }

    /// <summary>
    /// Devart's MySqlCommand derives from DbCommand. This one only implements IDisposable, and its
    /// SQL is passed to MySqlConnector only when a command is executed.
    /// </summary>
    public class MySqlCommand : IDisposable
    {
        private readonly Impl.MySqlCommand _inner = new Impl.MySqlCommand();
        private MySqlConnection _connection;

        public MySqlCommand()
        {
            Parameters = new MySqlParameterCollection(_inner.Parameters);
        }

        public MySqlCommand(string commandText) : this()
        {
            CommandText = commandText;
        }

        public MySqlCommand(string commandText, MySqlConnection connection) : this(commandText)
        {
            Connection = connection;
        }

        public MySqlConnection Connection
        {
            get { return _connection; }
            set
            {
                _connection = value;
                _inner.Connection = value == null ? null : value.Inner;
            }
        }

        public string CommandText { get; set; }

        public MySqlParameterCollection Parameters { get; private set; }

        /// <summary>":name" markers outside quotes and comments become "@name".</summary>
        internal static string ToImplSql(string sql)
        {
            if (sql == null)
                return null;
            var sb = new StringBuilder(sql.Length);
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == '\\' && quote != '`' && i + 1 < sql.Length)
                    {
                        sb.Append(c).Append(sql[++i]);
                        continue;
                    }
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"' || c == '`')
                    quote = c;
                else if (c == ':' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_')
                         && (i == 0 || !char.IsLetterOrDigit(sql[i - 1])))
                    c = '@';
                sb.Append(c);
            }
            return sb.ToString();
        }

        private void Prepare()
        {
            _inner.CommandText = ToImplSql(CommandText);
        }

        public int ExecuteNonQuery()
        {
            Prepare();
            try
            {
                return _inner.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw MySqlException.From(ex);
            }
        }

        public MySqlDataReader ExecuteReader()
        {
            Prepare();
            try
            {
                return new MySqlDataReader(_inner.ExecuteReader());
            }
            catch (Exception ex)
            {
                throw MySqlException.From(ex);
            }
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }

    /// <summary>
    /// Like Devart's reader, the typed getters convert the stored value (an INT column read as a
    /// string, a BIGINT as Int32); a NULL value throws.
    /// </summary>
    public class MySqlDataReader : IDisposable
    {
        /// <summary>
        /// Devart's reader is a DbDataReader. This wrapper offers only index-based access, with no
        /// name indexer and no GetOrdinal.
        /// </summary>
        private readonly Impl.MySqlDataReader _inner;

        internal MySqlDataReader(Impl.MySqlDataReader inner)
        {
            _inner = inner;
        }

        public bool Read()
        {
            try
            {
                return _inner.Read();
            }
            catch (Exception ex)
            {
                throw MySqlException.From(ex);
            }
        }

        public bool IsDBNull(int i) { return _inner.IsDBNull(i); }

        public object GetValue(int i) { return _inner.GetValue(i); }

        public string GetString(int i)
        {
            var v = _inner.GetValue(i);
            if (v is DBNull)
                throw new InvalidCastException("NULL value at " + i);
            var bytes = v as byte[];
            if (bytes != null)
                return Encoding.UTF8.GetString(bytes);
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public short GetInt16(int i) { return Convert.ToInt16(_inner.GetValue(i)); }

        public int GetInt32(int i) { return Convert.ToInt32(_inner.GetValue(i)); }

        public long GetInt64(int i) { return Convert.ToInt64(_inner.GetValue(i)); }

        public DateTime GetDateTime(int i) { return Convert.ToDateTime(_inner.GetValue(i)); }

        public void Close() { _inner.Close(); }

        public void Dispose() { _inner.Dispose(); }
    }
}
