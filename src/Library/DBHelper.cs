/*
 * Holds the one SQLite connection that the whole program shares. SqliteDBPath names the open
 * company file (.ims); the connection is opened on first use and opened again on the new file
 * after the path changes or Close is called.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using Dapper;

namespace InventoryPlus
{
    public class DBHelper
    {
        private static readonly DBHelper instance = new DBHelper();
        private readonly object _lock = new object();
        private SQLiteConnection _DbConnection;
        private string _SqliteDBPath;

        private DBHelper()
        {
            SqlMapper.AddTypeHandler(new NumberHandler<decimal>());
            SqlMapper.AddTypeHandler(new NumberHandler<double>());
            SqlMapper.AddTypeHandler(new NumberHandler<float>());
        }

        /// <summary>
        /// SQLite keeps a whole amount as an integer and one with paise as a real, so one column of a
        /// result can hold both; Dapper would fix the column's type from its first row. This reads each value as it comes.
        /// </summary>
        private class NumberHandler<T> : SqlMapper.TypeHandler<T>
        {
            public override T Parse(object value)
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }

            public override void SetValue(IDbDataParameter parameter, T value)
            {
                parameter.Value = value;
            }
        }

        public static DBHelper Instance
        {
            get
            {
                return instance;
            }
        }

        public string SqliteDBPath
        {
            get
            {
                return _SqliteDBPath;
            }
            set
            {
                if (_SqliteDBPath != value)
                {
                    Close();
                }
                _SqliteDBPath = value;
            }
        }

        public string ConnectionString
        {
            get
            {
                return "Data Source=" + SqliteDBPath;
            }
        }

        public SQLiteConnection DbConnection
        {
            get
            {
                lock (_lock)
                {
                    if (_DbConnection == null || _DbConnection.State != System.Data.ConnectionState.Open)
                    {
                        _DbConnection = new SQLiteConnection(ConnectionString);
                        _DbConnection.Open();
                    }
                    return _DbConnection;
                }
            }
        }

        public void Close()
        {
            lock (_lock)
            {
                if (_DbConnection != null)
                {
                    _DbConnection.Close();
                    _DbConnection = null;
                }
            }
        }

        public void VACUUMdb()
        {
            DbConnection.Execute("VACUUM");
        }
    }
}
