/*
 * Describes one column of a SQL Server Compact table and renders it as the column clause used by
 * CREATE TABLE and ALTER TABLE ADD. A new column is nullable, not a key and not an identity, and
 * only NChar and NVarChar carry their length into the clause.
 */
using System;
using System.Data;

namespace System.Data.SqlCompactDatabase
{
	public class SqlCeColumn
	{
		private string name;
		private SqlDbType type;
		private int length;
		private bool primaryKey;
		private bool identity;
		private bool nullable;

		public SqlCeColumn(string name, SqlDbType type)
		{
			this.name = name;
			this.type = type;
			// Length-bearing types start at 1 and all others at -1; the three-argument constructor
			// then overwrites this with whatever length it is given.
			length = LengthMatters ? 1 : -1;
			primaryKey = false;
			identity = false;
			nullable = true;
		}
		public SqlCeColumn(string name, SqlDbType type, int length)
			: this(name, type)
		{
			this.length = length;
		}

		// Properties

		public string Name { get { return name; } }
		public SqlDbType Type { get { return type; } }
		public int Length { get { return length; } }

		public bool PrimaryKey 
		{ 
			get { return primaryKey;  }
			set { primaryKey = value; } 
		}

		public bool Identity 
		{ 
			get { return identity; } 
			set 
			{ 
				// Setting identity back to false does not make the column nullable again.
				identity = value; 

				if (identity)
				{
					// Identity columns also accept no values 
					nullable = false;
				}
			} 
		}

		public bool Nullable
		{
			get { return nullable; }
			set { nullable = value; }
		}

		private bool LengthMatters
		{
			get
			{
				if (type == SqlDbType.NChar) return true;
				if (type == SqlDbType.NVarChar) return true;
				return false;
			}
		}

		private bool VerifyName()
		{
			return false;
		}
		
		public string CreateTableString
		{
			get
			{
				// Example: name a]b, NVarChar, length 50, Nullable false gives [a]]b] NVarChar
				// (50) NOT NULL.
				string template = "[{0}] {1}{2}{3}{4}";
				return string.Format(
					template, 
					name == null ? null : name.Replace("]", "]]"),
					type.DisplayName(),
					LengthMatters ? string.Format(" ({0})", length) : string.Empty,
					identity ? " IDENTITY" : string.Empty,
					nullable ? string.Empty : " NOT NULL");
			}
		}
	}
}
