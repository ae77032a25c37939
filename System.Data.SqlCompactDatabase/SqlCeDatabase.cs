/*
 * Wraps one SQL Server Compact database file, by default a new temporary one, and a single
 * read-write connection to it that every command here shares. The constructor creates the file if
 * it is missing and opens the connection; Dispose closes it and deletes the file unless
 * DeleteFileOnDisposition was cleared. Schema helpers create tables, columns and indexes only when
 * they are absent. Import methods read schema and rows from a SQL Server or another Compact
 * connection, build the destination table, and insert every row through a reused parameterized
 * INSERT inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.IO;

namespace System.Data.SqlCompactDatabase
{
	public class SqlCeDatabase : IDisposable
	{
		#region Private Member Fields

		/// <summary>
		/// Set to true by every constructor, so a caller-supplied existing file is also deleted on
		/// Dispose unless the property is cleared first.
		/// </summary>
		private bool deleteFileOnDispose;
		private string databaseFilePath;
		/// <summary>
		/// Opened in the constructor and used by all commands until Dispose closes it.
		/// </summary>
		private SqlCeConnection connection;

		#endregion

		#region Constructors

		public SqlCeDatabase() : this(GetTemporaryDatabaseFilePath()) {}
		public SqlCeDatabase(string filePath)
		{
			deleteFileOnDispose = true;
            databaseFilePath = filePath;

			// Must run before the connection is created, since opening needs the file to exist.
			CreateDatabase();
			connection = new SqlCeConnection(GetConnectionString(ConnectionMode.ReadWrite));
			connection.Open();
		}
		#endregion

		#region Public Properties

		public string DatabaseFilePath
		{
            get { return databaseFilePath; }        
		}

		public bool DeleteFileOnDisposition
		{
			get { return deleteFileOnDispose;  }
			set {  deleteFileOnDispose = value; }
		}

		protected SqlCeConnection Connection
		{
			get { return connection; }
		}

		#endregion

		public void Dispose()
		{
			if( connection.State == ConnectionState.Open)
			{
				connection.Close();
			}
            
			if ( deleteFileOnDispose )
			{
                File.Delete(databaseFilePath);
			}
		}

		#region Creation Methods

		/// <summary>
		/// When the table is missing it is created with every column and its primary key clause;
		/// when it exists, only columns not already present are added, existing columns are left as
		/// they are, and PrimaryKey flags are not applied.
		/// </summary>
		public void CreateTable(string tableName, List<SqlCeColumn> columns)
		{
			if ( TableExists(tableName) == false )
			{
				SqlCeCommand command = CreateCommand();
				command.CommandText = BuildCreateTableCommand(tableName, columns);

				command.ExecuteNonQuery();
				command.Dispose();
			}
			else
			{
				for ( int i = 0; i < columns.Count; i++) 
				{
					if ( ColumnExists(tableName, columns[i].Name) == false )
					{
						SqlCeCommand command = CreateCommand();
						command.CommandText = string.Format("ALTER TABLE {0} ADD {1}", QuoteIdentifier(tableName), columns[i].CreateTableString);
						command.ExecuteNonQuery();
						command.Dispose();
					}
				}                
			}
		}

		public void AddColumn(string tableName, SqlCeColumn column)
		{
			if( ColumnExists(tableName, column.Name) == false )
			{
				SqlCeCommand command = CreateCommand();
				command.CommandText = string.Format("ALTER TABLE {0} ADD {1}", QuoteIdentifier(tableName), column.CreateTableString);

				command.ExecuteNonQuery();
				command.Dispose();
			}
		}

		/// <summary>
		/// The index is named idx plus table name plus column name. Any existing index on that
		/// column, unique or not, makes this do nothing.
		/// </summary>
		public void CreateIndex(bool unique, string tableName, string columnName)
		{
			if ( IndexExists(tableName, columnName) == false )
			{
				string template = string.Format("CREATE {0}INDEX {1} ON {2} ({3})", 
					unique ? "UNIQUE " : string.Empty,
					QuoteIdentifier("idx" + tableName + columnName),
					QuoteIdentifier(tableName), 
					QuoteIdentifier(columnName));

				SqlCeCommand command = CreateCommand();
				command.CommandText = template;

				command.ExecuteNonQuery();
				command.Dispose();
			}
		}

		#endregion

		#region overloads ImportSqlTable

		/// <summary>
		/// Adds each source primary key column not already listed when includeKeyColumns is true;
		/// it changes and returns the list it was given.
		/// </summary>
		private List<string> BuildColumnList(SqlConnection databaseConnection, string sourceTableName, List<string> retrievedColumnList, bool includeKeyColumns)
		{   
			List<string> primaryKeyColumns = GetKeyColumns(databaseConnection, sourceTableName);

			if ( includeKeyColumns == true )
			{
				foreach ( string columnName in primaryKeyColumns )
				{
					if ( retrievedColumnList.Contains(columnName) == false )
					{
					 retrievedColumnList.Add(columnName);   
					}

				}
             
			}

			return retrievedColumnList;
		}

		/// <summary>
		/// Matches without regard to case against each SqlDbType's display name, so nvarchar finds
		/// NVarChar; a type name with no match throws ArgumentException.
		/// </summary>
		private SqlDbType GetDbTypeFromDisplayName(string displayName)
		{
			foreach ( SqlDbType type in Enum.GetValues(typeof(SqlDbType)) )
			{
				if ( string.Compare(type.DisplayName(), displayName, true) == 0 )
				{
					return type;
				}
			}

			throw new ArgumentException("The specified display name could not be found.");
		}
        
		/// <summary>
		/// Reads the source table's or view's column schema and builds a SqlCeColumn for each
		/// column named in retrievedColumnList, marking primary key columns. The result follows the
		/// order of the schema rows, not of the requested list.
		/// </summary>
		private List<SqlCeColumn> CreateColumnList(SqlConnection databaseConnection, string sourceTableName, List<string> retrievedColumnList)
		{                        
			List<SqlCeColumn> columns = new List<SqlCeColumn>();
			List<string> primaryKeyColumns = GetKeyColumns(databaseConnection, sourceTableName);

			string sql = "SELECT tc.COLUMN_NAME, tc.DATA_TYPE, tc.CHARACTER_MAXIMUM_LENGTH, tc.IS_NULLABLE FROM INFORMATION_SCHEMA.TABLES AS tb INNER JOIN INFORMATION_SCHEMA.COLUMNS AS tc ON tb.TABLE_CATALOG = tc.TABLE_CATALOG AND tb.TABLE_NAME = tc.TABLE_NAME AND tb.TABLE_SCHEMA = tc.TABLE_SCHEMA WHERE ((tb.TABLE_TYPE IN ('BASE TABLE', 'VIEW')) AND (tb.TABLE_NAME = @tableName))";

			SqlDataAdapter adapter = new SqlDataAdapter(sql, databaseConnection);
			adapter.SelectCommand.Parameters.AddWithValue("@tableName", sourceTableName ?? string.Empty);
        
			DataTable columnsTable = new DataTable();
			columnsTable.TableName = "columns";

			adapter.Fill(columnsTable);
			adapter.Dispose();
            
			for ( int index = 0; index < columnsTable.Rows.Count; ++index )
			{
				DataRow row = columnsTable.Rows[index];            

				string columnName = (string)row["COLUMN_NAME"];
                
				if ( retrievedColumnList.Contains(columnName) == true )
				{
					string sourceType = (string)row["DATA_TYPE"];
                
					// In .Net, CECommand.Parameters["type"] does not accept Varchar, but only NVarChar as data type.   

					if ( string.Compare(sourceType, "varchar", true) == 0 )
					{                
						sourceType = "nvarchar";
					}

					// Stays -1 when the source reports no character length, and then the
					// two-argument constructor picks the column's default length.
					int length = -1;
                
					if ( row["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value ) 
					{ 
						length = (int)row["CHARACTER_MAXIMUM_LENGTH"]; 
					}

					SqlCeColumn columnItem = null;

					if ( length != -1 )
					{
						columnItem = new SqlCeColumn(columnName, GetDbTypeFromDisplayName(sourceType), length);
					}
					else
					{
						columnItem = new SqlCeColumn(columnName, GetDbTypeFromDisplayName(sourceType));
					}

					if( primaryKeyColumns.Contains(columnName)) columnItem.PrimaryKey = true;
               
					if ( columnItem != null )
					{
						columns.Add(columnItem);
					}
				}
			}

			columnsTable.Dispose();

			return columns;            
		}

		private SqlCeCommand BuildInsertCommand(string tableName, List<SqlCeColumn> columns)
		{
			SqlCeCommand command = CreateCommand();
			
	        StringBuilder commandText = new StringBuilder("INSERT INTO ");
			commandText.Append(QuoteIdentifier(tableName));
			
	        commandText.Append(" (");
			for (int i = 0; i < columns.Count; i++)
			{
				commandText.Append(QuoteIdentifier(columns[i].Name));
				if (i < columns.Count - 1) commandText.Append(", ");
			}

			commandText.Append(") VALUES (");
	        for (int i = 0; i < columns.Count; i++)
			{
				commandText.Append('@');
				commandText.Append(columns[i].Name);
				
				if (i < columns.Count - 1) commandText.Append(", ");

				command.Parameters.Add(string.Format("@{0}", columns[i].Name), columns[i].Type);
				
				// Length can be used for any type but is only required for variable length types. 
				if (columns[i].Length > 0) command.Parameters[columns[i].Name].Size = columns[i].Length;
			}

			commandText.Append(')');
			command.CommandText = commandText.ToString();

			return command;
		}

		/// <summary>
		/// Does nothing unless the source connection is already open. The destination table takes
		/// the source table's name, so any table of that name here is replaced. A null columnNames
		/// throws from the List constructor.
		/// </summary>
		public void ImportSqlTable(SqlConnection databaseConnection, string sourceTableName, string[] columnNames, bool includeKeyColumns)
		{
            if ( databaseConnection.State == ConnectionState.Open )
			{
				// Get the columns we are going to import as a list so we can more easily work with them
				List<string> columnList= new List<string>(columnNames);

				// We're going to overwrite the table if it exists. There really isn't a better way 
				// to do this since this is from SQL Server into Compact Edition and won't provide the 
				// more functionality needed for doing anything else.         
				DropTable(sourceTableName);
            
				// Key columns must be added to the list before the schema is read, or
				// CreateColumnList would leave them out.
				columnList = BuildColumnList(databaseConnection, sourceTableName, columnList, includeKeyColumns);
				List<SqlCeColumn> columns = CreateColumnList(databaseConnection, sourceTableName, columnList);
				
				// Create the table if it doesn't exist.
				CreateTable(sourceTableName, columns);

				// The whole source table is loaded into memory before any insert runs.
				string sql = "SELECT * FROM " + QuoteIdentifier(sourceTableName);
            
				SqlDataAdapter adapter = new SqlDataAdapter(sql, databaseConnection);
				DataTable table = new DataTable(sourceTableName);

				adapter.Fill(table);
				adapter.Dispose();

				SqlCeCommand insertCommand = BuildInsertCommand(sourceTableName, columns);

				// Reason for doing a transaction instead of just issuing inserts is performance            
				using (SqlCeTransaction transaction = BeginTransaction())
				{
					foreach (DataRow row in table.Rows)
					{
						foreach (string columnName in columnList)
						{
							// Values are copied by column name, so each name in columnList is used
							// both as the source row column and as the insert parameter key.
							insertCommand.Parameters[columnName].Value = row[columnName];
						}

						insertCommand.ExecuteScalar();
					}   

					transaction.Commit(CommitMode.Immediate);
				}

				insertCommand.Dispose();
			}
		}

		/// <summary>
		/// Copies the named columns of SourceTableName on another Compact connection into a new
		/// DestTableName table in this database. Schema and rows are read through fresh adapters
		/// built from the source connection string, while CREATE TABLE and the inserts run on this
		/// instance's own connection. CREATE TABLE fails if DestTableName already exists.
		/// </summary>
		protected void ImportSqlCompactTable(SqlCeConnection DatabaseConnection, string SourceTableName, string DestTableName)
		{
			if ( DatabaseConnection.State == ConnectionState.Open )
			{
				List<string> columns = GetColumnNames(DatabaseConnection, SourceTableName);

				// First step, retrieve columns from the table and create them in the target table.
				StringBuilder columnNames = new StringBuilder();
				// Builds the list of string literals for the IN clause, doubling single quotes, so
				// O'Neil becomes 'O''Neil'.
				for ( int index = 0; index < columns.Count; index++ )
				{
					columnNames.Append("'");
					columnNames.Append(columns[index].Replace("'", "''"));
					columnNames.Append("'");
					if (index < columns.Count-1) columnNames.Append(", "); 
				}
                
				StringBuilder query = new StringBuilder("CREATE TABLE ");
				query.Append(QuoteIdentifier(DestTableName));
				query.Append(" (");
            
				string sql = "SELECT c.COLUMN_NAME, c.DATA_TYPE, c.CHARACTER_MAXIMUM_LENGTH, c.IS_NULLABLE FROM INFORMATION_SCHEMA.TABLES AS t INNER JOIN INFORMATION_SCHEMA.COLUMNS AS c ON t.TABLE_NAME = c.TABLE_NAME WHERE ((t.TABLE_TYPE = 'TABLE') AND (t.TABLE_NAME = @tableName) AND (c.COLUMN_NAME IN (" 
					+ columnNames.ToString() + ")))";
            
				SqlCeDataAdapter adapter = new SqlCeDataAdapter(sql, DatabaseConnection.ConnectionString);    
				adapter.SelectCommand.Parameters.AddWithValue("@tableName", SourceTableName ?? string.Empty);
				DataTable columnsTable = new DataTable();
				columnsTable.TableName = "columns";

				adapter.Fill(columnsTable);
				adapter.Dispose();

				
				List<SqlCeParameter> parameters = new List<SqlCeParameter>(columnsTable.Rows.Count);

				for ( int index = 0; index < columnsTable.Rows.Count; ++index )
				{
					DataRow row = columnsTable.Rows[index];

					string columnName = (string)row["COLUMN_NAME"];
					string columnType = (string)row["DATA_TYPE"];
					int length = -1;
                
					if ( row["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value ) { length = (int)row["CHARACTER_MAXIMUM_LENGTH"]; }

					query.Append(QuoteIdentifier(columnName));
					query.Append(' ');
					// The source DATA_TYPE text is written as is, followed by (length) when the
					// source reports one, for example nvarchar(100).
					query.Append(columnType);                

					if ( length >= 0 ) 
					{
						query.Append('(');
						query.Append(length);
						query.Append(')');
					}

					if ( index < columnsTable.Rows.Count-1 ) query.Append(", ");

					// The parameter type comes from parsing DATA_TYPE as a SqlDbType name without
					// regard to case; a type name that is not a member throws ArgumentException.
					SqlCeParameter parameter = new SqlCeParameter("@" + columnName, (SqlDbType)Enum.Parse(typeof(SqlDbType), columnType, true));
					if ( length >= 0 ) parameter.Size = length;
					
                    parameters.Add(parameter);
				}

				query.Append(')');
            
				SqlCeCommand command = connection.CreateCommand();
				command.CommandText = query.ToString();
				command.ExecuteNonQuery();
                
				command.Dispose();

				// Next, copy the data into the new table.            
				columnNames = new StringBuilder();
            
				for ( int index = 0; index < columns.Count; index++ )
				{
					columnNames.Append(QuoteIdentifier(columns[index]));
					if ( index < columns.Count-1 ) columnNames.Append(", "); 
				}

				// Rows are read only for the columns found in the source table, in the same order
				// as the INSERT column list built below.
				sql = "SELECT " + columnNames.ToString() + " FROM " + QuoteIdentifier(SourceTableName);                
            
				// Pilfer the old table.
				adapter = new SqlCeDataAdapter(sql, DatabaseConnection.ConnectionString);    
            
				DataTable sourceTable = new DataTable(DestTableName);
				adapter.Fill(sourceTable);
				adapter.Dispose();

				query = new StringBuilder("INSERT INTO ");
				query.Append(QuoteIdentifier(DestTableName));
				query.Append(" (");

				for ( int index = 0; index < columns.Count; index++ )
				{
					query.Append(QuoteIdentifier(columns[index]));
					if ( index < columns.Count-1 ) query.Append(", "); 
				}
            
				query.Append(") VALUES (");

				for ( int index = 0; index < columns.Count; index++ )
				{
					query.Append('@');
					query.Append(columns[index]);
					if ( index < columns.Count-1 ) query.Append(", "); 
				}

				query.Append(')');

				command = connection.CreateCommand();
				command.CommandText = query.ToString();

				// Parameters were created in schema row order; values are then assigned by name,
				// so the two orders need not match.
				command.Parameters.AddRange(parameters.ToArray());

				using (SqlCeTransaction transaction = connection.BeginTransaction())
				{
					foreach ( DataRow row in sourceTable.Rows )
					{
						foreach ( string columnName in columns )
						{
							command.Parameters[columnName].Value = row[columnName];
						}

						command.ExecuteScalar();
					}   

					transaction.Commit(CommitMode.Immediate);
				}

				command.Dispose();
			}
		}

		#endregion

		/// <summary>
		/// Commands made here are bound to the shared connection.
		/// </summary>
		protected SqlCeCommand CreateCommand()
		{
			return connection.CreateCommand();
		}

		protected SqlCeTransaction BeginTransaction()
		{
			return connection.BeginTransaction();
		}

		/// <summary>
		/// Does nothing when the table is absent.
		/// </summary>
		protected void DropTable(string tableName)
		{
			if ( TableExists(tableName) == true )
			{
				SqlCeCommand command = new SqlCeCommand(string.Format("DROP TABLE {0}", QuoteIdentifier(tableName)), connection);
				command.ExecuteNonQuery();
                
				command.Dispose();
			}
		}

		protected void RenameTable(string currentName, string newName)
		{

			// Runs only when the current name exists and the new name is free; otherwise nothing
			// happens. Both names go into sp_rename as string literals with single quotes doubled.
			if ( TableExists(currentName) && TableExists(newName) == false )
			{
				SqlCeCommand command = new SqlCeCommand(string.Format("sp_rename '{0}', '{1}'", (currentName ?? string.Empty).Replace("'", "''"), (newName ?? string.Empty).Replace("'", "''")), connection);
				command.ExecuteNonQuery();
                
				command.Dispose();
			}
		}

		/// <summary>
		/// Deletes every row and keeps the table and its schema.
		/// </summary>
		protected void EmptyTable(string tableName)
		{
			if ( TableExists(tableName) == true )
			{
				SqlCeCommand command = new SqlCeCommand(string.Format("DELETE FROM {0}", QuoteIdentifier(tableName)), connection);

				command.ExecuteNonQuery();
				command.Dispose();
			}
		}

		/// <summary>
		/// Doubles closing brackets and wraps the name, so a]b becomes [a]]b] and null becomes [].
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

		/// <summary>
		/// Returns the path of a .sdf file that does not exist yet. GetTempFileName creates an
		/// empty file, which is deleted before its extension is changed; the loop repeats while a
		/// file already sits at the .sdf path.
		/// </summary>
		private static string GetTemporaryDatabaseFilePath()
		{
			string filePath = string.Empty;

			do
			{
				filePath = System.IO.Path.GetTempFileName();
				if ( File.Exists(filePath) == true )
				{
					File.Delete(filePath);
				}
				
				filePath = System.IO.Path.ChangeExtension(filePath, "sdf");
			}
			while ( File.Exists(filePath) == true );
			
			return filePath;
		}

		/// <summary>
		/// Null names are sent as empty strings, which match no column.
		/// </summary>
		private bool ColumnExists(string tableName, string columnName)
		{
			using (SqlCeCommand command = CreateCommand())
			{
				command.CommandText = "SELECT COUNT(COLUMN_NAME) AS ColumnCount FROM INFORMATION_SCHEMA.Columns WHERE (COLUMN_NAME = @columnName) AND (TABLE_NAME = @tableName)";
				command.Parameters.AddWithValue("@columnName", columnName ?? string.Empty);
				command.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);

				return ((int)command.ExecuteScalar() > 0);
			}
		}

		/// <summary>
		/// Returns the first matching DATA_TYPE, or an empty string when the column is not found.
		/// </summary>
		protected string GetColumnType(string TableName, string ColumnName)
		{
			string sql = "SELECT DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE ((TABLE_NAME = @tableName) AND (COLUMN_NAME = @columnName))";
			StringBuilder builder = new StringBuilder();

			SqlCeCommand fetchColumns = CreateCommand();
			fetchColumns.CommandText = sql;
			fetchColumns.Parameters.AddWithValue("@tableName", TableName ?? string.Empty);
			fetchColumns.Parameters.AddWithValue("@columnName", ColumnName ?? string.Empty);

			SqlCeDataReader reader = fetchColumns.ExecuteReader();
			fetchColumns.Dispose();

			if ( reader.Read() == true ) 
			{
				object o = reader["DATA_TYPE"];                
				builder = new StringBuilder( (string)o ) ;
			}

			reader.Close();
			reader.Dispose();

			return builder.ToString();
		}

		/// <summary>
		/// Returns each column name of the source table once, in the order the schema query returns
		/// them.
		/// </summary>
		private List<string> GetColumnNames(SqlCeConnection DatabaseConnection, string SourceTableName)
		{
			List<string> columnNames = new List<string>();

			SqlCeDataAdapter adapter = new SqlCeDataAdapter("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.Columns where TABLE_NAME = @tableName", DatabaseConnection);
			adapter.SelectCommand.Parameters.AddWithValue("@tableName", SourceTableName ?? string.Empty);
			DataTable columnsTable = new DataTable();
			columnsTable.TableName = "columns";

			adapter.Fill(columnsTable);
			adapter.Dispose();
            
			for ( int index = 0; index < columnsTable.Rows.Count; ++index )
			{
				DataRow row = columnsTable.Rows[index];            
				
				string columnName = (string)row["COLUMN_NAME"];

				if ( columnNames.Contains(columnName) == false ) columnNames.Add( columnName );
			}

			columnsTable.Dispose();

			return columnNames;
		}
        
		/// <summary>
		/// Returns null both when the column is not found and when it has no character length.
		/// </summary>
		protected int? GetColumnLength(string TableName, string ColumnName)
		{
			string sql = "SELECT CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE ((TABLE_NAME = @tableName) AND (COLUMN_NAME = @columnName))";
			int? result = null;

			SqlCeCommand fetchColumns = CreateCommand();
			fetchColumns.CommandText = sql;
			fetchColumns.Parameters.AddWithValue("@tableName", TableName ?? string.Empty);
			fetchColumns.Parameters.AddWithValue("@columnName", ColumnName ?? string.Empty);

			SqlCeDataReader reader = fetchColumns.ExecuteReader();
			fetchColumns.Dispose();

			if ( reader.Read() == true ) 
			{
				object o = reader["CHARACTER_MAXIMUM_LENGTH"];                
				if ( !DBNull.Value.Equals(o) ) 
				{
					result = (int)o;
				}
			}

			reader.Close();
			reader.Dispose();

			return result;
		}

		/// <summary>
		/// Example: columns a and c marked as keys and b not gives CREATE TABLE [t] (a-clause,
		/// b-clause, c-clause, PRIMARY KEY ([a], [c])). After the first key column is seen, a comma
		/// follows every column clause because the PRIMARY KEY clause comes last; count then counts
		/// down so the last key gets no comma.
		/// </summary>
		private string BuildCreateTableCommand(string tableName, List<SqlCeColumn> columns)
		{
			StringBuilder commandText = new StringBuilder("CREATE TABLE ");
			commandText.Append(QuoteIdentifier(tableName));
			commandText.Append(" (");

			int count = 0;

			for ( int index = 0; index < columns.Count; ++index )
			{
				commandText.Append(columns[index].CreateTableString);

				if ( columns[index].PrimaryKey ) 
					count++;

				// Without any key column the last column gets no trailing comma.
				if( index < columns.Count-1 || count > 0 )
				{
					commandText.Append(", ");
				}				
			}

			if ( count > 0 )
			{
				commandText.Append("PRIMARY KEY (");

				for ( int index = 0; index < columns.Count; ++index )
				{
					if ( columns[index].PrimaryKey )
					{
						commandText.Append(QuoteIdentifier(columns[index].Name));
						count--;

						if( count > 0 )
						{
							commandText.Append(", ");
						}
					}
				}

				commandText.Append(")");
			}

			commandText.Append(")");

			return commandText.ToString();
		}

		/// <summary>
		/// Reads the SQL Server table's primary key columns in ordinal order, each name once.
		/// </summary>
		private List<string> GetKeyColumns(SqlConnection databaseConnection, string sourceTableName)
		{
			List<string> columns = new List<string>();

			string sql = "SELECT KU.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS TC INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KU ON TC.CONSTRAINT_TYPE = 'PRIMARY KEY' AND TC.CONSTRAINT_NAME = KU.CONSTRAINT_NAME WHERE KU.TABLE_NAME = @tableName ORDER BY KU.TABLE_NAME, KU.ORDINAL_POSITION";

			SqlDataAdapter adapter = new SqlDataAdapter(sql, databaseConnection);
			adapter.SelectCommand.Parameters.AddWithValue("@tableName", sourceTableName ?? string.Empty);
        
			DataTable keyColumnsTable = new DataTable();
			keyColumnsTable.TableName = "keycols";
			
			adapter.Fill(keyColumnsTable);
			adapter.Dispose();

			for ( int index = 0; index < keyColumnsTable.Rows.Count; ++index )
			{
				DataRow row = keyColumnsTable.Rows[index];            
				
				string columnName = (string)row["COLUMN_NAME"];
				
				if ( columns.Contains(columnName) == false )
				{
					columns.Add( columnName );
				}
			}
			
			keyColumnsTable.Dispose();

			return columns;
		}

		/// <summary>
		/// The same key column lookup as the SQL Server overload, run against a Compact connection.
		/// </summary>
		private List<string> GetKeyColumns(SqlCeConnection databaseConnection, string sourceTableName)
		{
			List<string> columns = new List<string>();

			string sql = "SELECT KU.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS TC INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KU ON TC.CONSTRAINT_TYPE = 'PRIMARY KEY' AND TC.CONSTRAINT_NAME = KU.CONSTRAINT_NAME WHERE KU.TABLE_NAME = @tableName ORDER BY KU.TABLE_NAME, KU.ORDINAL_POSITION";
            
			SqlCeDataAdapter adapter = new SqlCeDataAdapter(sql, databaseConnection);
			adapter.SelectCommand.Parameters.AddWithValue("@tableName", sourceTableName ?? string.Empty);
        
			DataTable keyColumnsTable = new DataTable();
			keyColumnsTable.TableName = "keycols";
			
			adapter.Fill(keyColumnsTable);
			adapter.Dispose();

			for ( int index = 0; index < keyColumnsTable.Rows.Count; ++index )
			{
				DataRow row = keyColumnsTable.Rows[index];
				
				string columnName = (string)row["COLUMN_NAME"];
				
				if ( columns.Contains(columnName) == false )
				{
					columns.Add( columnName );
				}
			}
			
			keyColumnsTable.Dispose();

			return columns;
		}

		/// <summary>
		/// Returns false for an empty key list; otherwise true only when every key column appears
		/// in the retrieved list, stopping at the first one missing.
		/// </summary>
		private bool AllKeyColumnsArePresent(List<string> keyColumnList, List<string> retrievedColumnList)
		{
			bool result = keyColumnList.Count > 0;

			for ( int index = 0; (index < keyColumnList.Count) && result; index++ )
			{
				result &= retrievedColumnList.Contains(keyColumnList[index]);
			}

			return result;
		}

		/// <summary>
		/// Checks the tables of this database through the shared connection.
		/// </summary>
		protected bool TableExists(string tableName)
		{
			bool result = false;

			using(SqlCeCommand command = new SqlCeCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @tableName", connection))
			{
				// the table name will allow a max of 128 characters (because of underlying storage engine constraints)
				command.Parameters.Add("@tableName", SqlDbType.NVarChar, 256);
				command.Parameters["tableName"].Value = tableName;

				int count = (int)command.ExecuteScalar();

				result = count > 0;
			}

			return result;
		}

		private bool IndexExists(string tableName, string columnName)
		{
			using (SqlCeCommand command = CreateCommand())
			{
				command.CommandText = "SELECT COUNT(INDEX_NAME) AS IndexCount FROM INFORMATION_SCHEMA.INDEXES WHERE (COLUMN_NAME = @columnName) AND (TABLE_NAME = @tableName)";
				command.Parameters.AddWithValue("@columnName", columnName ?? string.Empty);
				command.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);

				return ((int)command.ExecuteScalar() > 0);
			}
		}

		/// <summary>
		/// Example: a path of C:\t\a.sdf gives Data Source = 'C:\t\a.sdf'; Mode = followed by the
		/// mode's display name in quotes.
		/// </summary>
		private string GetConnectionString(ConnectionMode mode)
		{
            return string.Format("Data Source = '{0}'; Mode = '{1}'", databaseFilePath, mode.DisplayName());
		}

		private string GetConnectionString()
		{
			return GetConnectionString(ConnectionMode.ReadWrite);
		}

		/// <summary>
		/// An existing file is kept and opened as is; only a missing file is created.
		/// </summary>
		private void CreateDatabase()
		{
			if ( System.IO.File.Exists(databaseFilePath) == false )
			{
				SqlCeEngine engine = new SqlCeEngine(GetConnectionString());
                engine.CreateDatabase();
                engine.Dispose();
			}
		}
	}
}
