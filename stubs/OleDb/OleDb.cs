// Stand-in for SQL Server reached through its OLE DB provider (Mono has no OleDb, and no SQL Server
// can be had here). It holds only what Form1 calls and hands the SQL to SQLite through Mono.Data.Sqlite:
// the connection string's Data Source/Server names a folder and Initial Catalog/Database the file
// <folder>/<database>.db. User Id, Password and Integrated Security are taken and not checked.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        VarWChar = 202
    }

    [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Now;
        }
    }

    public class OleDbConnection
    {
        internal SqliteConnection Sqlite;

        static OleDbConnection()
        {
            SqliteFunction.RegisterFunction(typeof(GetDateFunction));
        }

        public OleDbConnection(string connectionString)
        {
            string folder = "", database = "";
            foreach (string part in connectionString.Split(';'))
            {
                string[] pair = part.Split(new char[] { '=' }, 2);
                if (pair.Length < 2)
                    continue;
                string key = pair[0].Trim().ToLowerInvariant();
                if (key == "data source" || key == "server")
                    folder = pair[1].Trim();
                else if (key == "initial catalog" || key == "database")
                    database = pair[1].Trim();
            }
            Sqlite = new SqliteConnection("Data Source=" + Path.Combine(folder, database + ".db") + ";FailIfMissing=True");
        }

        public void Open()
        {
            Sqlite.Open();
        }

        public void Close()
        {
            Sqlite.Close();
        }
    }

    public class OleDbParameter
    {
        public object Value { get; set; }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter AddWithValue(string name, object value)
        {
            OleDbParameter parameter = new OleDbParameter { Value = value };
            Items.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// The name and type are dropped and the parameter gets a null value, unlike OleDb, which
        /// keeps both on the parameter it returns.
        /// </summary>
        public OleDbParameter Add(string name, OleDbType type)
        {
            return AddWithValue(name, null);
        }
    }

    public class OleDbCommand : IDisposable
    {
        readonly string _sql;
        readonly OleDbConnection _connection;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            // Strips the [dbo]. prefix from the SQL, which OleDb would pass to the provider
            // unchanged.
            _sql = Regex.Replace(sql, @"\[dbo\]\.", "", RegexOptions.IgnoreCase);
            _connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public OleDbParameterCollection Parameters { get; private set; }

        /// <summary>
        /// Stored but never applied here, unlike OleDb, where it sets the seconds a command may
        /// wait before failing and defaults to 30.
        /// </summary>
        public int CommandTimeout { get; set; }

        SqliteCommand Prepare()
        {
            SqliteCommand command = new SqliteCommand(_sql, _connection.Sqlite);
            foreach (OleDbParameter parameter in Parameters.Items)
            {
                object value = parameter.Value is Guid ? parameter.Value.ToString() : parameter.Value;
                command.Parameters.Add(new SqliteParameter { Value = value ?? DBNull.Value });
            }
            return command;
        }

        public OleDbDataReader ExecuteReader()
        {
            using (SqliteCommand command = Prepare())
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                return new OleDbDataReader(reader);
            }
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Prepare())
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike OleDb, which releases the command.
        /// </summary>
        public void Dispose()
        {
        }
    }

    // Takes all its rows when it is made, so readers left open never hold the connection.
    public class OleDbDataReader
    {
        readonly string[] _names;
        readonly List<object[]> _rows = new List<object[]>();
        int _current = -1;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            _names = new string[reader.FieldCount];
            for (int i = 0; i < _names.Length; i++)
                _names[i] = reader.GetName(i);
            while (reader.Read())
            {
                object[] row = new object[_names.Length];
                reader.GetValues(row);
                _rows.Add(row);
            }
        }

        public bool HasRows
        {
            get { return _rows.Count > 0; }
        }

        public bool Read()
        {
            _current++;
            return _current < _rows.Count;
        }

        public object this[string name]
        {
            get
            {
                for (int i = 0; i < _names.Length; i++)
                {
                    if (string.Equals(_names[i], name, StringComparison.OrdinalIgnoreCase))
                        return _rows[_current][i];
                }
                throw new IndexOutOfRangeException(name);
            }
        }

        public Guid GetGuid(int i)
        {
            object value = _rows[_current][i];
            return value is Guid ? (Guid)value : new Guid(value.ToString());
        }

        /// <summary>
        /// Does nothing; OleDb closes the reader here.
        /// </summary>
        public void Close()
        {
        }
    }
}
