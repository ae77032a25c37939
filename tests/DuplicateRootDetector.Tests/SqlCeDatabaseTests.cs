/*
 * Checks the SqlCeDatabase base class through a subclass that republishes its protected helpers,
 * working on throwaway SQL Server Compact files. The tests cover the file's lifetime, creating and
 * altering tables, indexes, renaming, emptying and dropping, and copying a table with its rows
 * from another open database. Query and Execute run raw SQL on the same connection, so each
 * helper's effect is checked against the data and the INFORMATION_SCHEMA views.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlCompactDatabase;
using System.Data.SqlServerCe;
using System.IO;
using Xunit;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	public class SqlCeDatabaseTests
	{
		/// <summary>
		/// Reaches the helper's protected members, as Database does.
		/// </summary>
		private class TestDatabase : SqlCeDatabase
		{
			public TestDatabase() { }
			public TestDatabase(string path) : base(path) { }
			/// <summary>
			/// Each member hides the protected one with new and calls base, so tests see exactly
			/// what subclasses get.
			/// </summary>
			public new SqlCeConnection Connection { get { return base.Connection; } }
			public new bool TableExists(string name) { return base.TableExists(name); }
			public new void EmptyTable(string name) { base.EmptyTable(name); }
			public new void DropTable(string name) { base.DropTable(name); }
			public new void RenameTable(string from, string to) { base.RenameTable(from, to); }
			public new string GetColumnType(string table, string column) { return base.GetColumnType(table, column); }
			public new int? GetColumnLength(string table, string column) { return base.GetColumnLength(table, column); }
			public new void ImportSqlCompactTable(SqlCeConnection source, string from, string to) { base.ImportSqlCompactTable(source, from, to); }

			public DataTable Query(string sql)
			{
				DataTable table = new DataTable();
				new SqlCeDataAdapter(sql, Connection).Fill(table);
				return table;
			}

			public void Execute(string sql)
			{
				new SqlCeCommand(sql, Connection).ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Id is an identity primary key, Name a required nvarchar(40), Born a nullable datetime.
		/// </summary>
		private static List<SqlCeColumn> PeopleColumns()
		{
			SqlCeColumn id = new SqlCeColumn("Id", SqlDbType.Int);
			id.Identity = true;
			id.PrimaryKey = true;
			SqlCeColumn name = new SqlCeColumn("Name", SqlDbType.NVarChar, 40);
			name.Nullable = false;
			return new List<SqlCeColumn> { id, name, new SqlCeColumn("Born", SqlDbType.DateTime) };
		}

		[Fact]
		public void DatabaseFileIsCreatedOpenAndDeletedOnDispose()
		{
			string path;
			// The parameterless constructor creates a temporary .sdf file, opens the connection
			// and deletes the file on dispose.
			using (TestDatabase db = new TestDatabase())
			{
				path = db.DatabaseFilePath;
				Assert.True(File.Exists(path));
				Assert.Equal(".sdf", Path.GetExtension(path));
				Assert.Equal(ConnectionState.Open, db.Connection.State);
			}
			Assert.False(File.Exists(path));

			using (TestFolder folder = new TestFolder())
			{
				TestDatabase kept = new TestDatabase(folder["kept.sdf"]);
				kept.DeleteFileOnDisposition = false;
				kept.Dispose();
				Assert.True(File.Exists(folder["kept.sdf"]));
			}
		}

		[Fact]
		public void TablesAreShapedAsSqlServerCompactShapesThem()
		{
			using (TestDatabase db = new TestDatabase())
			{
				db.CreateTable("People", PeopleColumns());
				// Table and column names match without regard to case.
				Assert.True(db.TableExists("people"));
				Assert.Equal("nvarchar", db.GetColumnType("People", "Name"));
				Assert.Equal(40, db.GetColumnLength("People", "name"));
				// A type without a length gives null.
				Assert.Null(db.GetColumnLength("People", "Born"));
				Assert.Equal("NO", db.Query("SELECT IS_NULLABLE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'People' AND COLUMN_NAME = 'Name'").Rows[0][0]);

				db.Execute("INSERT INTO People (Name) VALUES ('Ann')");
				db.Execute("INSERT INTO People (Name) VALUES ('Bob')");
				// Name is NOT NULL, so a row without it is rejected.
				Assert.ThrowsAny<System.Data.Common.DbException>(() => db.Execute("INSERT INTO People (Born) VALUES ('2000-01-01')"));
				// Comparisons ignore case, so 'ANN' and 'bob' match; identity values start at 1.
				DataTable people = db.Query("SELECT Id, Name FROM People WHERE Name = 'ANN' OR Name = 'bob' ORDER BY Id");
				Assert.Equal(new object[] { 1, 2 }, new object[] { people.Rows[0]["Id"], people.Rows[1]["Id"] });

				// On an existing table CreateTable is expected to add only the missing Age, and
				// AddColumn to skip email because Email exists: Id, Name, Born, Age and Email make
				// five columns.
				db.CreateTable("People", new List<SqlCeColumn> { new SqlCeColumn("Name", SqlDbType.NVarChar, 40), new SqlCeColumn("Age", SqlDbType.Int) });
				db.AddColumn("People", new SqlCeColumn("Email", SqlDbType.NVarChar, 100));
				db.AddColumn("People", new SqlCeColumn("email", SqlDbType.NVarChar, 100));
				Assert.Equal("int", db.GetColumnType("People", "Age"));
				Assert.Equal(100, db.GetColumnLength("People", "Email"));
				Assert.Equal(5, db.Query("SELECT * FROM People").Columns.Count);

				db.CreateIndex(true, "People", "Email");
				// A second CreateIndex on the column keeps a single index, and the first call's
				// uniqueness still holds.
				db.CreateIndex(false, "People", "Email");
				Assert.Single(db.Query("SELECT INDEX_NAME FROM INFORMATION_SCHEMA.INDEXES WHERE COLUMN_NAME = 'Email'").Rows);
				db.Execute("UPDATE People SET Email = 'a@example.org' WHERE Id = 1");
				// The unique index compares without case, so an address differing only in case
				// collides.
				Assert.ThrowsAny<System.Data.Common.DbException>(() => db.Execute("UPDATE People SET Email = 'A@EXAMPLE.ORG' WHERE Id = 2"));

				db.RenameTable("People", "Persons");
				Assert.False(db.TableExists("People"));
				db.EmptyTable("Persons");
				Assert.Empty(db.Query("SELECT * FROM Persons").Rows);
				db.DropTable("Persons");
				Assert.False(db.TableExists("Persons"));
			}
		}

		[Fact]
		public void TablesAreCopiedFromAnotherDatabase()
		{
			using (TestDatabase source = new TestDatabase())
			using (TestDatabase copy = new TestDatabase())
			{
				source.CreateTable("People", PeopleColumns());
				source.Execute("INSERT INTO People (Name, Born) VALUES ('Ann', '1970-05-06 00:00:00')");
				source.Execute("INSERT INTO People (Name) VALUES ('Bob')");

				// The copy keeps column types, lengths, identity values and null cells of the
				// source rows.
				copy.ImportSqlCompactTable(source.Connection, "People", "Staff");

				Assert.Equal("nvarchar", copy.GetColumnType("Staff", "Name"));
				Assert.Equal(40, copy.GetColumnLength("Staff", "Name"));
				Assert.Equal("datetime", copy.GetColumnType("Staff", "Born"));
				DataTable staff = copy.Query("SELECT * FROM Staff ORDER BY Id");
				Assert.Equal(2, staff.Rows.Count);
				Assert.Equal(1, staff.Rows[0]["Id"]);
				Assert.Equal("Bob", staff.Rows[1]["Name"]);
				Assert.Equal(new System.DateTime(1970, 5, 6), staff.Rows[0]["Born"]);
				Assert.Equal(System.DBNull.Value, staff.Rows[1]["Born"]);
			}
		}
	}
}
