// Stand-in for the ADO COM library (ADODB), which has no COM to run on here. It holds only the
// members that ImportBuilder calls and hands the work on to ADO.NET: a Microsoft.Jet.OLEDB
// provider opens the Access database as an SQLite file (Mono.Data.Sqlite), any other provider
// goes to PostgreSQL (Npgsql) with the Provider pair left out.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Npgsql;

namespace ADODB
{
	public enum CursorLocationEnum { adUseClient = 3 }
	public enum CursorTypeEnum { adOpenKeyset = 1 }
	public enum LockTypeEnum { adLockOptimistic = 3 }

	public class Connection
	{
		internal DbConnection Db;
		internal DbTransaction Transaction;

		public CursorLocationEnum CursorLocation { get; set; }

		static Connection()
		{
			SqliteFunction.RegisterFunction(typeof(CDate));
		}

		public void Open(string connectionString, string userID, string password, int options)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			var provider = builder.ContainsKey("Provider") ? (string)builder["Provider"] : "";
			builder.Remove("Provider");
			if (provider.StartsWith("Microsoft.Jet.OLEDB", StringComparison.OrdinalIgnoreCase))
			{
				var file = ((string)builder["Data Source"]).Replace('\\', '/');
				Db = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
			}
			else
			{
				Db = new NpgsqlConnection(builder.ConnectionString);
			}
			Db.Open();
		}

		public void Close()
		{
			Db.Close();
		}

		public void BeginTrans()
		{
			Transaction = Db.BeginTransaction();
		}

		public void CommitTrans()
		{
			Transaction.Commit();
			Transaction = null;
		}

		internal DbCommand Command(string sql)
		{
			var cmd = Db.CreateCommand();
			cmd.CommandText = sql;
			cmd.Transaction = Transaction;
			return cmd;
		}
	}

	public class ConnectionClass : Connection
	{
	}

	/// <summary>
	/// Access's CDate: text to a date, read in the current culture.
	/// </summary>
	[SqliteFunction(Name = "CDate", Arguments = 1, FuncType = FunctionType.Scalar)]
	public class CDate : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return DateTime.Parse(Convert.ToString(args[0]), CultureInfo.CurrentCulture);
		}
	}

	public class Field
	{
		private readonly Recordset rs;
		private readonly int index;

		internal Field(Recordset recordset, int i)
		{
			rs = recordset;
			index = i;
		}

		public object Value
		{
			get { return rs.Rows[rs.Position][index]; }
			set
			{
				rs.Rows[rs.Position][index] = value ?? DBNull.Value;
				rs.Changed.Add(index);
			}
		}
	}

	public class Fields
	{
		private readonly Recordset rs;

		internal Fields(Recordset recordset)
		{
			rs = recordset;
		}

		public Field this[string name]
		{
			get
			{
				var i = Array.FindIndex(rs.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
				if (i < 0) throw new IndexOutOfRangeException("Item cannot be found: " + name);
				return new Field(rs, i);
			}
		}
	}

	/// <summary>
	/// Runs its SELECT and holds all rows client-side; AddNew and Update insert one row into the
	/// table that the SELECT reads and read it back, new identity included.
	/// </summary>
	public class Recordset
	{
		private Connection cn;
		private string table;
		internal string[] Names;
		internal List<object[]> Rows;
		internal int Position;
		internal HashSet<int> Changed = new HashSet<int>();

		public Fields Fields
		{
			get { return new Fields(this); }
		}

		public bool EOF
		{
			get { return Position >= Rows.Count; }
		}

		public int RecordCount
		{
			get { return Rows.Count; }
		}

		public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
		{
			cn = (Connection)activeConnection;
			table = Regex.Match((string)source, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
			Read(cn.Command((string)source));
		}

		private void Read(DbCommand cmd)
		{
			using (cmd)
			using (var reader = cmd.ExecuteReader())
			{
				Names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
				Rows = new List<object[]>();
				while (reader.Read())
				{
					var row = new object[reader.FieldCount];
					reader.GetValues(row);
					for (var i = 0; i < row.Length; i++)
					{
						if (row[i] is long) row[i] = Convert.ToInt32(row[i]);
					}
					Rows.Add(row);
				}
			}
			Position = 0;
		}

		public void MoveNext()
		{
			Position++;
		}

		public void AddNew()
		{
			Rows.Add(Enumerable.Repeat((object)DBNull.Value, Names.Length).ToArray());
			Position = Rows.Count - 1;
			Changed.Clear();
		}

		public void Update()
		{
			var columns = Changed.OrderBy(i => i).ToList();
			var cmd = cn.Command("INSERT INTO " + table + " (" + string.Join(", ", columns.Select(i => Names[i])) +
				") VALUES (" + string.Join(", ", columns.Select(i => "@p" + i)) + ") RETURNING *");
			foreach (var i in columns)
			{
				var p = cmd.CreateParameter();
				p.ParameterName = "@p" + i;
				p.Value = Rows[Position][i];
				cmd.Parameters.Add(p);
			}
			Read(cmd);
			Changed.Clear();
		}

		public void Close()
		{
			Rows = null;
		}
	}
}
