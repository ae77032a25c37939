// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe), whose Windows-only
// engine does not exist here. It holds only the members that SqlCeDatabase and Database call
// and hands the real work to SQLite through Mono.Data.Sqlite, giving the answers SQL Server
// Compact gives: case-insensitive strings, COUNT as an int, IDENTITY columns, sp_rename and
// INFORMATION_SCHEMA.TABLES, COLUMNS and INDEXES.

using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// How a transaction's changes reach the database file.
	/// </summary>
	public enum CommitMode
	{
		Deferred,
		Immediate
	}

	/// <summary>
	/// Creates database files.
	/// </summary>
	public class SqlCeEngine : IDisposable
	{
		private string connectionString;

		public SqlCeEngine(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Creates the empty database file that the connection string names.
		/// </summary>
		public void CreateDatabase()
		{
			SqliteConnection.CreateFile(SqlCeConnection.DataSource(connectionString));
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A connection to a database file.
	/// </summary>
	public class SqlCeConnection
	{
		private const string InformationSchema =
			"CREATE TABLE INFORMATION_SCHEMA.TABLES (TABLE_NAME nvarchar COLLATE NOCASE, TABLE_TYPE nvarchar COLLATE NOCASE);" +
			"CREATE TABLE INFORMATION_SCHEMA.COLUMNS (TABLE_NAME nvarchar COLLATE NOCASE, COLUMN_NAME nvarchar COLLATE NOCASE, " +
				"DATA_TYPE nvarchar COLLATE NOCASE, CHARACTER_MAXIMUM_LENGTH int, IS_NULLABLE nvarchar COLLATE NOCASE);" +
			"CREATE TABLE INFORMATION_SCHEMA.INDEXES (TABLE_NAME nvarchar COLLATE NOCASE, INDEX_NAME nvarchar COLLATE NOCASE, COLUMN_NAME nvarchar COLLATE NOCASE);";

		private const string RefreshInformationSchema =
			"DELETE FROM INFORMATION_SCHEMA.TABLES; DELETE FROM INFORMATION_SCHEMA.COLUMNS; DELETE FROM INFORMATION_SCHEMA.INDEXES;" +
			"INSERT INTO INFORMATION_SCHEMA.TABLES SELECT name, 'TABLE' FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%';" +
			"INSERT INTO INFORMATION_SCHEMA.COLUMNS SELECT t.TABLE_NAME, c.name, lower(trim(substr(c.type, 1, instr(c.type || '(', '(') - 1))), " +
				"CASE WHEN instr(c.type, '(') > 0 THEN CAST(substr(c.type, instr(c.type, '(') + 1) AS int) END, CASE c.\"notnull\" WHEN 0 THEN 'YES' ELSE 'NO' END " +
				"FROM INFORMATION_SCHEMA.TABLES AS t, pragma_table_info(t.TABLE_NAME, 'main') AS c ORDER BY t.TABLE_NAME, c.cid;" +
			"INSERT INTO INFORMATION_SCHEMA.INDEXES SELECT t.TABLE_NAME, l.name, i.name " +
				"FROM INFORMATION_SCHEMA.TABLES AS t, pragma_index_list(t.TABLE_NAME, 'main') AS l, pragma_index_info(l.name, 'main') AS i;";

		private string connectionString;
		private SqliteConnection inner;
		private SqlCeTransaction transaction;

		public SqlCeConnection(string connectionString)
		{
			this.connectionString = connectionString;
			inner = new SqliteConnection(string.Format("Data Source={0};Version=3;BinaryGUID=False", DataSource(connectionString)));
		}

		public string ConnectionString
		{
			get { return connectionString; }
		}

		public ConnectionState State
		{
			get { return inner.State; }
		}

		internal SqliteConnection Inner
		{
			get { return inner; }
		}

		internal SqlCeTransaction Transaction
		{
			get { return transaction != null && transaction.Open ? transaction : null; }
		}

		/// <summary>
		/// Opens the database and lays out its INFORMATION_SCHEMA views.
		/// </summary>
		public void Open()
		{
			inner.Open();
			Execute("ATTACH DATABASE ':memory:' AS INFORMATION_SCHEMA;" + InformationSchema);
		}

		public void Close()
		{
			inner.Close();
		}

		public SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(null, this);
		}

		public SqlCeTransaction BeginTransaction()
		{
			transaction = new SqlCeTransaction(inner.BeginTransaction());
			return transaction;
		}

		/// <summary>
		/// Fills the INFORMATION_SCHEMA tables from the database as it stands.
		/// </summary>
		internal void RefreshInformationSchemaTables()
		{
			Execute(RefreshInformationSchema);
		}

		private void Execute(string sql)
		{
			using (SqliteCommand command = new SqliteCommand(sql, inner))
			{
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Reads the file path out of a SQL Server Compact connection string.
		/// </summary>
		internal static string DataSource(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			return (string)builder["Data Source"];
		}
	}

	/// <summary>
	/// A transaction on a connection; disposed without a commit, it rolls back.
	/// </summary>
	public class SqlCeTransaction : IDisposable
	{
		private SqliteTransaction inner;
		private bool open;

		internal SqlCeTransaction(SqliteTransaction inner)
		{
			this.inner = inner;
			open = true;
		}

		internal SqliteTransaction Inner
		{
			get { return inner; }
		}

		internal bool Open
		{
			get { return open; }
		}

		public void Commit()
		{
			inner.Commit();
			open = false;
		}

		public void Commit(CommitMode mode)
		{
			Commit();
		}

		public void Dispose()
		{
			inner.Dispose();
			open = false;
		}
	}

	/// <summary>
	/// A parameter of a command, known by its name with or without the '@'.
	/// </summary>
	public class SqlCeParameter
	{
		private string name;
		private SqlDbType type;
		private bool typed;

		public SqlCeParameter(string name, SqlDbType type)
		{
			this.name = name;
			this.type = type;
			typed = true;
		}

		internal SqlCeParameter(string name, object value)
		{
			this.name = name;
			Value = value;
		}

		internal string ParameterName
		{
			get { return name; }
		}

		public int Size { get; set; }

		public object Value { get; set; }

		internal SqliteParameter ToSqlite()
		{
			SqliteParameter parameter = new SqliteParameter(name.StartsWith("@") ? name : "@" + name, Value ?? DBNull.Value);
			if (typed)
			{
				SqlParameter mapping = new SqlParameter();
				mapping.SqlDbType = type;
				parameter.DbType = mapping.DbType;
			}
			return parameter;
		}
	}

	/// <summary>
	/// The parameters of a command.
	/// </summary>
	public class SqlCeParameterCollection
	{
		private List<SqlCeParameter> parameters = new List<SqlCeParameter>();

		public SqlCeParameter this[string name]
		{
			get { return parameters.Find(p => string.Compare(p.ParameterName.TrimStart('@'), name.TrimStart('@'), true) == 0); }
		}

		internal List<SqlCeParameter> Items
		{
			get { return parameters; }
		}

		public SqlCeParameter Add(string name, SqlDbType type)
		{
			SqlCeParameter parameter = new SqlCeParameter(name, type);
			parameters.Add(parameter);
			return parameter;
		}

		public SqlCeParameter Add(string name, SqlDbType type, int size)
		{
			SqlCeParameter parameter = Add(name, type);
			parameter.Size = size;
			return parameter;
		}

		public SqlCeParameter AddWithValue(string name, object value)
		{
			SqlCeParameter parameter = new SqlCeParameter(name, value);
			parameters.Add(parameter);
			return parameter;
		}

		public void AddRange(SqlCeParameter[] values)
		{
			parameters.AddRange(values);
		}

		public void Clear()
		{
			parameters.Clear();
		}
	}

	/// <summary>
	/// A SQL statement run on a connection, inside the transaction open on it.
	/// </summary>
	public class SqlCeCommand : IDisposable
	{
		private static readonly Regex Rename = new Regex(@"^\s*sp_rename\s+'((?:[^']|'')*)'\s*,\s*'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);
		private static readonly Regex TableDefinition = new Regex(@"^\s*(?:CREATE|ALTER)\s+TABLE\s+(\[(?:[^\]]|\]\])*\]|\S+)", RegexOptions.IgnoreCase);
		private static readonly Regex IdentityColumn = new Regex(@"(\[(?:[^\]]|\]\])*\])\s+(\w+)\s+IDENTITY(\s+NOT\s+NULL)?", RegexOptions.IgnoreCase);
		private static readonly Regex TextType = new Regex(@"(?<=\]\s+)N(VAR)?CHAR\b(\s*\(\s*\d+\s*\))?", RegexOptions.IgnoreCase);
		private static readonly Regex Count = new Regex(@"^\s*SELECT\s+COUNT\s*\(", RegexOptions.IgnoreCase);

		private SqlCeConnection connection;
		private SqlCeParameterCollection parameters = new SqlCeParameterCollection();

		public SqlCeCommand(string commandText, SqlCeConnection connection)
		{
			CommandText = commandText;
			this.connection = connection;
		}

		public string CommandText { get; set; }

		public SqlCeParameterCollection Parameters
		{
			get { return parameters; }
		}

		internal SqlCeConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand command = Prepare())
			{
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Runs the command and returns its first value; a COUNT comes back as an int.
		/// </summary>
		public object ExecuteScalar()
		{
			using (SqliteCommand command = Prepare())
			{
				object value = command.ExecuteScalar();
				if (value is long && Count.IsMatch(CommandText))
				{
					return (int)(long)value;
				}
				return value;
			}
		}

		public SqlCeDataReader ExecuteReader()
		{
			return new SqlCeDataReader(Prepare().ExecuteReader());
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Turns the command into SQLite's dialect and binds its parameters.
		/// </summary>
		internal SqliteCommand Prepare()
		{
			string sql = CommandText;
			List<string> triggers = new List<string>();

			Match rename = Rename.Match(sql);
			if (rename.Success)
			{
				sql = string.Format("ALTER TABLE {0} RENAME TO {1}", Quote(rename.Groups[1].Value), Quote(rename.Groups[2].Value));
			}

			Match definition = TableDefinition.Match(sql);
			if (definition.Success)
			{
				string table = definition.Groups[1].Value;
				sql = IdentityColumn.Replace(sql, m =>
				{
					// SQLite numbers only INTEGER PRIMARY KEY columns: a trigger numbers the others.
					triggers.Add(string.Format("CREATE TRIGGER [identity {0} {1}] AFTER INSERT ON {2} WHEN NEW.{3} IS NULL BEGIN " +
						"UPDATE {2} SET {3} = (SELECT IFNULL(MAX({3}), 0) + 1 FROM {2}) WHERE rowid = NEW.rowid; END",
						table.Trim('[', ']'), m.Groups[1].Value.Trim('[', ']'), table, m.Groups[1].Value));
					return m.Groups[1].Value + " " + m.Groups[2].Value;
				});
				sql = TextType.Replace(sql, "$0 COLLATE NOCASE");
			}

			if (sql.IndexOf("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				connection.RefreshInformationSchemaTables();
			}

			if (triggers.Count > 0)
			{
				sql += ";" + string.Join(";", triggers.ToArray());
			}

			SqliteCommand command = new SqliteCommand(sql, connection.Inner);
			SqlCeTransaction transaction = connection.Transaction;
			if (transaction != null)
			{
				command.Transaction = transaction.Inner;
			}
			foreach (SqlCeParameter parameter in parameters.Items)
			{
				command.Parameters.Add(parameter.ToSqlite());
			}
			return command;
		}

		private static string Quote(string name)
		{
			return "[" + name.Replace("''", "'") + "]";
		}
	}

	/// <summary>
	/// Reads the rows a command returns.
	/// </summary>
	public class SqlCeDataReader : IDisposable
	{
		private SqliteDataReader inner;

		internal SqlCeDataReader(SqliteDataReader inner)
		{
			this.inner = inner;
		}

		public object this[string name]
		{
			get { return inner[name]; }
		}

		public bool Read()
		{
			return inner.Read();
		}

		public void Close()
		{
			inner.Close();
		}

		public void Dispose()
		{
			inner.Dispose();
		}
	}

	/// <summary>
	/// Fills data tables from a select command.
	/// </summary>
	public class SqlCeDataAdapter : IDisposable
	{
		private string connectionString;

		public SqlCeDataAdapter(SqlCeCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection)
		{
			SelectCommand = new SqlCeCommand(selectCommandText, connection);
		}

		public SqlCeDataAdapter(string selectCommandText, string connectionString)
		{
			SelectCommand = new SqlCeCommand(selectCommandText, null);
			this.connectionString = connectionString;
		}

		public SqlCeCommand SelectCommand { get; set; }

		/// <summary>
		/// Fills the table with the rows of the select command; an adapter given a connection
		/// string opens its own connection for the time it takes.
		/// </summary>
		public int Fill(DataTable dataTable)
		{
			SqlCeConnection own = null;
			if (connectionString != null)
			{
				own = new SqlCeConnection(connectionString);
				own.Open();
				SelectCommand.Connection = own;
			}

			try
			{
				using (SqliteCommand command = SelectCommand.Prepare())
				using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
				{
					return adapter.Fill(dataTable);
				}
			}
			finally
			{
				if (own != null)
				{
					own.Close();
				}
			}
		}

		public void Dispose()
		{
		}
	}
}
