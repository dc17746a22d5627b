// Stands in for the Access (Jet) data access layer of the DataAccessLayer library, which is not
// available here: the project database is an SQLite file, reached through Mono.Data.Sqlite. The
// tools' SQL is written for Jet, so the few parts SQLite reads otherwise are rewritten, and results
// come back with the .NET types Jet gave them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace DataAccessLayer
{
    /// <summary>
    /// The data access layer over one SQLite file. A relative Data Source is taken from the
    /// program's folder. A file that does not exist yet is created with the tables of Schema.sql,
    /// found beside the program.
    /// </summary>
    internal class SqliteDataAccessLayer : DataAccessLayerBaseClass
    {
        private const string SchemaFileName = "Schema.sql";

        // Jet SQL that SQLite reads otherwise: a quoted literal (kept, a double-quoted one turned into
        // a single-quoted one), "DELETE * FROM", and Len(.
        private static readonly Regex JetSql = new Regex(@"('(?:[^']|'')*')|(""(?:[^""]|"""")*"")|(\bDELETE\s+\*\s+FROM\b)|(\bLen\s*\()",
                                                         RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // Declared column types and the types Jet returned for them.
        private static readonly Dictionary<string, Type> DeclaredTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "TINYINT", typeof(byte) }, { "BYTE", typeof(byte) },
            { "SMALLINT", typeof(short) }, { "SHORT", typeof(short) },
            { "INT", typeof(int) }, { "INTEGER", typeof(int) }, { "LONG", typeof(int) }, { "COUNTER", typeof(int) },
            { "BIGINT", typeof(long) },
            { "BIT", typeof(bool) }, { "YESNO", typeof(bool) }, { "BOOLEAN", typeof(bool) },
            { "REAL", typeof(double) }, { "DOUBLE", typeof(double) }, { "FLOAT", typeof(double) },
            { "SINGLE", typeof(float) },
            { "DECIMAL", typeof(decimal) }, { "NUMERIC", typeof(decimal) }, { "CURRENCY", typeof(decimal) },
            { "TEXT", typeof(string) }, { "CHAR", typeof(string) }, { "VARCHAR", typeof(string) }, { "MEMO", typeof(string) },
            { "DATETIME", typeof(DateTime) }, { "DATE", typeof(DateTime) },
            { "BLOB", typeof(byte[]) }, { "BINARY", typeof(byte[]) }, { "LONGBINARY", typeof(byte[]) }
        };

        private readonly object _lock = new object();
        private readonly string _connectionString;
        private readonly string _fileName;
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;
        private int _transactionDepth;

        public SqliteDataAccessLayer(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object dataSource;
            if (!builder.TryGetValue("Data Source", out dataSource) || string.IsNullOrEmpty(dataSource as string))
            {
                throw new ArgumentException("The connection string names no Data Source.", "connectionString");
            }

            _fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)dataSource);
            builder["Data Source"] = _fileName;
            _connectionString = builder.ConnectionString;
        }

        #region DataAccessLayerBaseClass

        public override DataSet ExecuteDataSet(string sql, params object[] parameters)
        {
            lock (_lock)
            {
                DataSet dataSet = new DataSet();
                using (SqliteCommand command = CreateCommand(sql, parameters))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    // Tables are named as a DataAdapter names them: "Table", "Table1", ...
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            string tableName = dataSet.Tables.Count == 0 ? "Table" : "Table" + dataSet.Tables.Count;
                            dataSet.Tables.Add(ReadTable(reader, tableName));
                        }
                    }
                    while (reader.NextResult());
                }
                return dataSet;
            }
        }

        public override object ExecuteScalar(string sql, params object[] parameters)
        {
            lock (_lock)
            {
                using (SqliteCommand command = CreateCommand(sql, parameters))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0 || !reader.Read() || reader.IsDBNull(0))
                    {
                        return null;
                    }

                    Type type = GetDeclaredType(reader, 0);
                    object value = ConvertValue(reader.GetValue(0), type);
                    return type == null ? ToInt32IfFits(value) : value;
                }
            }
        }

        public override int ExecuteQuery(string sql, params object[] parameters)
        {
            lock (_lock)
            {
                using (SqliteCommand command = CreateCommand(sql, parameters))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        public override DataTable GetTables()
        {
            lock (_lock)
            {
                DataTable tables = new DataTable("Tables");
                tables.Columns.Add("TABLE_CATALOG", typeof(string));
                tables.Columns.Add("TABLE_SCHEMA", typeof(string));
                tables.Columns.Add("TABLE_NAME", typeof(string));
                tables.Columns.Add("TABLE_TYPE", typeof(string));

                using (SqliteCommand command = CreateCommand("SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' ORDER BY name", null))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tables.Rows.Add(DBNull.Value, DBNull.Value, reader.GetString(0), reader.GetString(1).ToUpperInvariant());
                    }
                }
                return tables;
            }
        }

        public override void BeginTransaction()
        {
            lock (_lock)
            {
                if (_transactionDepth == 0)
                {
                    _transaction = GetConnection().BeginTransaction();
                }
                _transactionDepth++;
            }
        }

        public override void CommitTransaction()
        {
            lock (_lock)
            {
                if (_transactionDepth == 0)
                {
                    throw new InvalidOperationException("No transaction is open.");
                }

                _transactionDepth--;
                if (_transactionDepth == 0)
                {
                    _transaction.Commit();
                    _transaction.Dispose();
                    _transaction = null;
                }
            }
        }

        public override void RollbackTransaction()
        {
            lock (_lock)
            {
                if (_transaction != null)
                {
                    _transaction.Rollback();
                    _transaction.Dispose();
                    _transaction = null;
                }
                _transactionDepth = 0;
            }
        }

        #endregion

        #region Connection and SQL

        /// <summary>
        /// Opens the connection on first use, creating the database from Schema.sql when its file does
        /// not exist. A database whose script fails is removed again.
        /// </summary>
        private SqliteConnection GetConnection()
        {
            if (_connection != null)
            {
                return _connection;
            }

            string schema = null;
            if (!File.Exists(_fileName))
            {
                schema = File.ReadAllText(FindSchema());
            }

            SqliteConnection connection = new SqliteConnection(_connectionString);
            connection.Open();
            if (schema != null)
            {
                try
                {
                    using (SqliteTransaction transaction = connection.BeginTransaction())
                    using (SqliteCommand command = new SqliteCommand(schema, connection, transaction))
                    {
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                catch
                {
                    connection.Dispose();
                    File.Delete(_fileName);
                    throw;
                }
            }

            _connection = connection;
            return _connection;
        }

        /// <summary>
        /// Schema.sql beside the program, or in its Database folder.
        /// </summary>
        private static string FindSchema()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(folder, SchemaFileName);
            if (!File.Exists(path))
            {
                path = Path.Combine(Path.Combine(folder, "Database"), SchemaFileName);
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The database does not exist and there is no " + SchemaFileName + " to create it from.", SchemaFileName);
            }
            return path;
        }

        /// <summary>
        /// A command for the Jet SQL, in the open transaction, with the values bound in order to its
        /// '?' placeholders.
        /// </summary>
        private SqliteCommand CreateCommand(string sql, object[] parameters)
        {
            SqliteCommand command = new SqliteCommand(ToSqlite(sql), GetConnection(), _transaction);
            if (parameters != null)
            {
                foreach (object value in parameters)
                {
                    SqliteParameter parameter = command.CreateParameter();
                    parameter.Value = value == null ? DBNull.Value : value is Enum ? Convert.ToInt64(value, CultureInfo.InvariantCulture) : value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        /// <summary>
        /// Rewrites the Jet SQL that SQLite reads otherwise; quoted literals are left as they are,
        /// except that a double-quoted one (a string in Jet) becomes a single-quoted one.
        /// </summary>
        private static string ToSqlite(string sql)
        {
            return JetSql.Replace(sql, delegate(Match match)
            {
                if (match.Groups[1].Success)
                {
                    return match.Value;
                }
                if (match.Groups[2].Success)
                {
                    string text = match.Value.Substring(1, match.Value.Length - 2).Replace("\"\"", "\"");
                    return "'" + text.Replace("'", "''") + "'";
                }
                if (match.Groups[3].Success)
                {
                    return "DELETE FROM";
                }
                return "length(";
            });
        }

        #endregion

        #region Result types

        /// <summary>
        /// Reads the current result into a table. Columns take the types their declared types stand
        /// for; a computed column, which has none, takes the type of its values, with integers as
        /// Int32 where they fit (so COUNT(*) is an Int32, as it was in Jet).
        /// </summary>
        private static DataTable ReadTable(SqliteDataReader reader, string tableName)
        {
            int count = reader.FieldCount;
            Type[] types = new Type[count];
            for (int i = 0; i < count; i++)
            {
                types[i] = GetDeclaredType(reader, i);
            }

            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    values[i] = reader.IsDBNull(i) ? DBNull.Value : ConvertValue(reader.GetValue(i), types[i]);
                }
                rows.Add(values);
            }

            DataTable table = new DataTable(tableName);
            for (int i = 0; i < count; i++)
            {
                if (types[i] == null)
                {
                    types[i] = GetComputedType(rows, i);
                }

                // Repeated names are numbered, as a DataAdapter numbers them.
                string name = reader.GetName(i);
                string columnName = name;
                for (int n = 1; table.Columns.Contains(columnName); n++)
                {
                    columnName = name + n;
                }
                table.Columns.Add(columnName, types[i]);
            }

            table.BeginLoadData();
            foreach (object[] values in rows)
            {
                for (int i = 0; i < count; i++)
                {
                    if (values[i] != DBNull.Value && values[i].GetType() != types[i] && types[i] != typeof(object))
                    {
                        values[i] = Convert.ChangeType(values[i], types[i], CultureInfo.InvariantCulture);
                    }
                }
                table.LoadDataRow(values, true);
            }
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// The type a declared column type stands for, such as Byte for TINYINT, or null when the
        /// column has no declared type that is known here.
        /// </summary>
        private static Type GetDeclaredType(SqliteDataReader reader, int i)
        {
            string declared = reader.GetDataTypeName(i);
            if (string.IsNullOrEmpty(declared))
            {
                return null;
            }

            // "TEXT(32)" is TEXT.
            int bracket = declared.IndexOf('(');
            if (bracket >= 0)
            {
                declared = declared.Substring(0, bracket);
            }

            Type type;
            return DeclaredTypes.TryGetValue(declared.Trim(), out type) ? type : null;
        }

        /// <summary>
        /// Int32 when every value is an integer that fits it, else the values' one type, else Object.
        /// </summary>
        private static Type GetComputedType(List<object[]> rows, int i)
        {
            Type type = null;
            bool fitsInt32 = true;
            foreach (object[] values in rows)
            {
                object value = values[i];
                if (value == DBNull.Value)
                {
                    continue;
                }

                if (!(value is long) || !(ToInt32IfFits(value) is int))
                {
                    fitsInt32 = false;
                }
                if (type == null)
                {
                    type = value.GetType();
                }
                else if (type != value.GetType())
                {
                    return typeof(object);
                }
            }

            if (type == typeof(long) && fitsInt32)
            {
                return typeof(int);
            }
            return type ?? typeof(object);
        }

        private static object ConvertValue(object value, Type type)
        {
            if (type == null || value.GetType() == type)
            {
                return value;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static object ToInt32IfFits(object value)
        {
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
            {
                return (int)(long)value;
            }
            return value;
        }

        #endregion
    }
}
