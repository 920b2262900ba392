// Stand-in for the Dot.StreamObject ORM, which can't be had: a small working replacement over SQLite
// (Mono.Data.Sqlite), written from the screen's calls. Tables and columns come from AttributeMapping,
// primary keys from the database's own schema, and every value goes as an SQL parameter.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using Dot.StreamObject.Base;
using Dot.StreamObject.Extensions;

namespace Dot.StreamObject
{
	public class EntityObject
	{
		public bool Verified { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AttributeMapping : Attribute
	{
		public string TableName { get; set; } = "";
		public string ColumnName { get; set; } = "";
		public string Name { get; set; } = "";
	}

	public class LogisticException : Exception
	{
		public string Name { get; set; }
		public string Logistic { get; set; }
		public string Refx { get; set; }

		public LogisticException(string name, string logistic, string refx) : base(name + " " + logistic + " " + refx)
		{
			Name = name;
			Logistic = logistic;
			Refx = refx;
		}
	}

	public static class ZZTrace
	{
		public static bool IXLELIN_DEBUG_LOG;

		public static void Debug(string file, string text)
		{
			if (IXLELIN_DEBUG_LOG)
				Console.Error.WriteLine(file + ": " + text);
		}

		public static void Error(string file, object error)
		{
			Console.Error.WriteLine(file + ": " + error);
		}
	}

	public static class Util
	{
		public static bool IsNullOrEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}
	}

	public class StreamContext : DbSession
	{
		// The values that ZZQLite.Make gave for each statement it built; QueryRows binds them.
		internal readonly Dictionary<string, object[]> Parameters = new Dictionary<string, object[]>();

		public StreamContext(string dbName) : base(dbName)
		{
		}

		public bool Writeable
		{
			set
			{
				if (value && Connection == null)
				{
					Connection = Open();
					Execute("BEGIN");
				}
			}
		}

		public void Commit()
		{
			Execute("COMMIT");
			Execute("BEGIN");
		}

		public void RollBack()
		{
			Execute("ROLLBACK");
			Execute("BEGIN");
		}

		public void Close()
		{
			if (Connection == null)
				return;
			Execute("ROLLBACK");
			Connection.Dispose();
			Connection = null;
		}

		public List<T> RetrieveEntitys<T>(CriteriaRetrieve criteria) where T : EntityObject
		{
			return Retrieve(criteria).Cast<T>().ToList();
		}

		public EntityObject RetrieveEntity(CriteriaRetrieve criteria)
		{
			criteria.Top = 1;
			return Retrieve(criteria).FirstOrDefault();
		}

		public void RetrieveEntity(EntityObject entity)
		{
			var map = Map(entity.GetType());
			var values = new List<object>();
			DataTable rows = Select("SELECT * FROM " + map[0].A.TableName + " WHERE " + KeyWhere(entity, map, values), values.ToArray());
			if (rows.Rows.Count > 0)
				Fill(entity, map, rows.Rows[0]);
		}

		public void SaveChanges(EntityObject entity)
		{
			var map = Map(entity.GetType());
			var values = map.Select(m => m.P.GetValue(entity)).ToList();
			string table = map[0].A.TableName;
			if (entity.Verified)
				Execute("UPDATE " + table + " SET " + string.Join(", ", map.Select(m => m.A.ColumnName + " = ?")) + " WHERE " + KeyWhere(entity, map, values), values.ToArray());
			else
				Execute("INSERT INTO " + table + " (" + string.Join(", ", map.Select(m => m.A.ColumnName)) + ") VALUES (" + string.Join(", ", map.Select(m => "?")) + ")", values.ToArray());
			entity.Verified = true;
		}

		public void DeleteEntity(EntityObject entity)
		{
			var map = Map(entity.GetType());
			var values = new List<object>();
			Execute("DELETE FROM " + map[0].A.TableName + " WHERE " + KeyWhere(entity, map, values), values.ToArray());
		}

		/// <summary>The primary key columns of a table, as the database's schema gives them.</summary>
		internal List<string> Keys(string table)
		{
			return Select("SELECT name FROM pragma_table_info(?) WHERE pk > 0 ORDER BY pk", table).Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
		}

		private List<EntityObject> Retrieve(CriteriaRetrieve criteria)
		{
			var map = Map(criteria.Type);
			var values = new List<object>();
			string where = criteria.Where.Sql(values);
			string sql = "SELECT * FROM " + map[0].A.TableName + (where == "" ? "" : " WHERE " + where)
				+ (criteria.Orders.Count > 0 ? " ORDER BY " + string.Join(", ", criteria.Orders) : "")
				+ (criteria.Top > 0 ? " LIMIT " + criteria.Top : "");
			var result = new List<EntityObject>();
			foreach (DataRow row in Select(sql, values.ToArray()).Rows)
			{
				var entity = (EntityObject)Activator.CreateInstance(criteria.Type);
				Fill(entity, map, row);
				result.Add(entity);
			}
			return result;
		}

		private string KeyWhere(EntityObject entity, List<(PropertyInfo P, AttributeMapping A)> map, List<object> values)
		{
			var keys = Keys(map[0].A.TableName);
			var parts = map.Where(m => keys.Contains(m.A.ColumnName, StringComparer.OrdinalIgnoreCase)).ToList();
			values.AddRange(parts.Select(m => m.P.GetValue(entity)));
			return string.Join(" AND ", parts.Select(m => m.A.ColumnName + " = ?"));
		}

		private static void Fill(EntityObject entity, List<(PropertyInfo P, AttributeMapping A)> map, DataRow row)
		{
			foreach (var m in map)
			{
				object value = row.Table.Columns.Contains(m.A.ColumnName) ? row[m.A.ColumnName] : DBNull.Value;
				if (m.P.PropertyType == typeof(string))
					m.P.SetValue(entity, Convert.ToString(value));
				else if (value != DBNull.Value)
					m.P.SetValue(entity, Convert.ChangeType(value, m.P.PropertyType));
			}
			entity.Verified = true;
		}

		private static List<(PropertyInfo P, AttributeMapping A)> Map(Type type)
		{
			return type.GetProperties().Select(p => (P: p, A: (AttributeMapping)Attribute.GetCustomAttribute(p, typeof(AttributeMapping)))).Where(m => m.A != null).ToList();
		}
	}

	public class CriteriaRetrieve
	{
		internal readonly Type Type;
		internal readonly Condition Where = new Condition();
		internal readonly List<string> Orders = new List<string>();

		public CriteriaRetrieve(Type type)
		{
			Type = type;
		}

		/// <summary>0: no limit.</summary>
		public int Top { get; set; }

		public Condition NewCondition()
		{
			return Where;
		}

		public void OrderBy(string column, bool ascending)
		{
			Orders.Add(column.Column() + (ascending ? " ASC" : " DESC"));
		}
	}

	/// <summary>
	/// Terms joined by AND; sibling sub-conditions are joined by OR, and that group by AND with the
	/// terms. An empty column adds nothing.
	/// </summary>
	public class Condition
	{
		private readonly List<string> _Terms = new List<string>();
		private readonly List<object> _Values = new List<object>();
		private readonly List<Condition> _Conditions = new List<Condition>();

		public Condition NewCondition()
		{
			var condition = new Condition();
			_Conditions.Add(condition);
			return condition;
		}

		public void Equals(string column, object value)
		{
			Add(column, "{0} = ?", value);
		}

		public void GreaterThan(string column, object value)
		{
			Add(column, "{0} > ?", value);
		}

		public void LessThan(string column, object value)
		{
			Add(column, "{0} < ?", value);
		}

		/// <summary>The column contains the text, whatever its case.</summary>
		public void Expression(string column, string text)
		{
			Add(column, "instr(lower({0}), lower(?)) > 0", text);
		}

		private void Add(string column, string test, object value)
		{
			if (column == "")
				return;
			_Terms.Add(string.Format(test, column.Column()));
			_Values.Add(value);
		}

		internal string Sql(List<object> values)
		{
			var parts = new List<string>(_Terms);
			values.AddRange(_Values);
			var any = _Conditions.Select(c => c.Sql(values)).Where(s => s != "").ToList();
			if (any.Count > 0)
				parts.Add("(" + string.Join(" OR ", any) + ")");
			return parts.Count == 0 ? "" : "(" + string.Join(" AND ", parts) + ")";
		}
	}

	public class QueryRows
	{
		private readonly StreamContext _Trans;
		private DataTable _Rows = new DataTable();
		private int _Row;

		public QueryRows(StreamContext trans)
		{
			_Trans = trans;
		}

		public string CommandText { get; set; } = "";
		public int Top { get; set; }

		public void Open()
		{
			object[] values;
			_Trans.Parameters.TryGetValue(CommandText, out values);
			_Rows = _Trans.Select(CommandText, values ?? new object[0]);
			_Row = 0;
		}

		public bool EOF
		{
			get { return _Row >= _Rows.Rows.Count || (Top > 0 && _Row >= Top); }
		}

		public object this[int index]
		{
			get { return _Rows.Rows[_Row][index]; }
		}

		public void MoveNext()
		{
			_Row++;
		}

		public void Close()
		{
			_Rows = new DataTable();
		}
	}

	/// <summary>Result rows: each row maps a declared column's Name to its value, and PK_DATA to the row's key.</summary>
	public class Wxf
	{
		internal readonly List<string> Columns = new List<string>();
		public readonly List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
		private Dictionary<string, object> _Row;

		public void XDeclareStart()
		{
			Columns.Clear();
		}

		public void XDeclare(AttributeMapping attribute)
		{
			Columns.Add(attribute.Name);
		}

		public void XDeclareFinal()
		{
			Rows.Clear();
		}

		public void AddNew()
		{
			_Row = new Dictionary<string, object>();
		}

		public object this[string name]
		{
			set { _Row[name] = value; }
		}

		public string PK_DATA
		{
			set { _Row["PK_DATA"] = value; }
		}

		public void Update()
		{
			Rows.Add(_Row);
		}
	}
}

namespace Dot.StreamObject.Base
{
	/// <summary>
	/// Stand-in: the SQLite plumbing under StreamContext. In a transaction a session keeps one
	/// connection; otherwise each command opens its own.
	/// </summary>
	public abstract class DbSession
	{
		private readonly string _File;
		internal SqliteConnection Connection;

		protected DbSession(string dbName)
		{
			_File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dbName);
		}

		internal DataTable Select(string sql, params object[] values)
		{
			var table = new DataTable();
			Run(sql, values, c =>
			{
				using (IDataReader reader = c.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
						table.Columns.Add(reader.GetName(i), typeof(object));
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						reader.GetValues(row);
						table.Rows.Add(row);
					}
				}
			});
			return table;
		}

		internal void Execute(string sql, params object[] values)
		{
			Run(sql, values, c => c.ExecuteNonQuery());
		}

		private void Run(string sql, object[] values, Action<SqliteCommand> work)
		{
			SqliteConnection conn = Connection ?? Open();
			try
			{
				using (var command = new SqliteCommand(sql, conn))
				{
					foreach (object value in values)
						command.Parameters.Add(new SqliteParameter { Value = value ?? DBNull.Value });
					work(command);
				}
			}
			finally
			{
				if (conn != Connection)
					conn.Dispose();
			}
		}

		internal SqliteConnection Open()
		{
			var conn = new SqliteConnection("Data Source=" + _File + ";Version=3;Default Timeout=30");
			conn.Open();
			return conn;
		}
	}
}

namespace Dot.StreamObject.Extensions
{
	/// <summary>Stand-in: SQL text helpers.</summary>
	internal static class SqlText
	{
		/// <summary>A column, bare or qualified, that is written into SQL text: only a plain name passes.</summary>
		internal static string Column(this string column)
		{
			if (!System.Text.RegularExpressions.Regex.IsMatch(column, @"^\w+(\.\w+)?$"))
				throw new ArgumentException("Not a column name: " + column);
			return column;
		}
	}
}
