// Stand-in for the Ixlelin.Framework services, which can't be had: a small working replacement
// written from the screen's calls. The services read their own tables (stubs/framework.sql) through
// StreamContext; the sign-in service and the plain stand-ins at the end only let the screen run.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.Business
{
	public class BLogic
	{
		public StreamContext Trans { get; set; }
		public string ZZLiveBlock { get; set; } = "";
		public string ZZLOGON_ID { get; set; } = "";
	}

	public class XEventArgs
	{
		public string UDEF_CODE { get; set; } = "";
		public string Events { get; set; } = "";
		public string STATUS_CODE { get; set; } = "";
		public string Sender { get; set; } = "";
		public int Top { get; set; }
		public VContexts Data { get; } = new VContexts();
	}

	/// <summary>
	/// The page base and the host's entry: each request runs OnInit, Process (which dispatches the
	/// posted event) and Render.
	/// </summary>
	public class BaseAction : IHttpHandler, IRequiresSessionState
	{
		private HttpContext _Context;

		public StreamContext Trans { get; set; }
		public string DbName { get; set; } = "";
		public string ZZEventArgs { get; set; } = "";
		public string ZZVIEW_STATUS_CODE { get; set; } = "";

		public bool IsReusable
		{
			get { return false; }
		}

		public void ProcessRequest(HttpContext context)
		{
			_Context = context;
			context.Response.ContentType = "text/html";
			OnInit(context);
			Process();
			var writer = new HtmlTextWriter(context.Response.Output);
			Render(writer);
			writer.Flush();
		}

		public virtual void OnInit(HttpContext context) { }
		public virtual void Render(HtmlTextWriter writer) { }
		public virtual void OnRetrieve(string code) { }
		public virtual void OnDefault() { }
		public virtual void OnAddNew() { }
		public virtual void OnUpdate() { }
		public virtual void OnDelete() { }
		public virtual void OnUserDef(string action, string code) { }

		public virtual void Process()
		{
			switch (ZZEventArgs)
			{
				case "":
					break;
				case "DEFAULT":
					OnDefault();
					break;
				case "ADDNEW":
					OnAddNew();
					break;
				case "UPDATE":
					OnUpdate();
					break;
				case "DELETE":
					OnDelete();
					break;
				case "FIRST": case "LAST": case "NEXT": case "PREV": case "CANCEL":
				case "LOOKUP": case "PICKUP": case "ACTIVETAB": case "RETRIEVE":
					OnRetrieve(ZZEventArgs);
					break;
				default:
					OnUserDef(ZZEventArgs, ZZGeneral.Read(_Context, "ZZEventOpts") ?? "");
					break;
			}
		}
	}
}

namespace Ixlelin.Framework
{
	using Ixlelin.Framework.Business;

	/// <summary>Named values; a missing name reads as "".</summary>
	public class VContexts : Dictionary<string, string>
	{
		public VContexts() : base(StringComparer.OrdinalIgnoreCase) { }

		public new string this[string name]
		{
			get { string value; return TryGetValue(name, out value) ? value : ""; }
			set { base[name] = value ?? ""; }
		}

		public string getValue(string name)
		{
			return this[name];
		}

		public int getInteger(string name)
		{
			int value;
			int.TryParse(this[name], out value);
			return value;
		}

		public bool getBoolean(string name)
		{
			return new[] { "YES", "Y", "TRUE", "1" }.Contains(this[name].ToUpperInvariant());
		}

		internal static List<VContexts> Read(StreamContext trans, string sql, params object[] values)
		{
			var result = new List<VContexts>();
			foreach (DataRow row in trans.Select(sql, values).Rows)
			{
				var contexts = new VContexts();
				foreach (DataColumn column in row.Table.Columns)
					contexts[column.ColumnName] = Convert.ToString(row[column]);
				result.Add(contexts);
			}
			return result;
		}

		internal static VContexts First(StreamContext trans, string sql, params object[] values)
		{
			return Read(trans, sql, values).FirstOrDefault() ?? new VContexts();
		}
	}

	public class ZZDocsPermission : BLogic
	{
		public bool AccessRight(string uid, string logonId, string right)
		{
			return VContexts.Read(Trans, "SELECT 1 FROM ZZDOCS_RIGHT WHERE UID_CODE = ? AND LOGON_ID = ? AND RIGHT_CODE = ?", uid, logonId, right).Count > 0;
		}
	}

	/// <summary>The user's data right on a table: rows whose ZSECURITY_RIGHT is above the user's stay out.</summary>
	public class ZZDataPermission : BLogic
	{
		public string TABLE_NAME { get; set; } = "";
		public VContexts ACCESS_AUTH { get; private set; } = new VContexts();

		public void DataAccessRight()
		{
			ACCESS_AUTH = VContexts.First(Trans, "SELECT * FROM ZZDATA_RIGHT WHERE LOGON_ID = ? AND TABLE_NAME = ?", ZZLOGON_ID, TABLE_NAME);
		}

		public void AccessCondition(Condition condition)
		{
			condition.LessThan("ZSECURITY_RIGHT", ACCESS_AUTH.getInteger("SECURITY_RIGHT") + 1);
		}

		public void UpdateCondition(Condition condition)
		{
			AccessCondition(condition);
		}

		public void DeleteCondition(Condition condition)
		{
			AccessCondition(condition);
		}
	}

	public class ZZSetting : BLogic
	{
		public bool getBoolean(string name, string defaultValue)
		{
			var setting = VContexts.Read(Trans, "SELECT SETTING_VALUE FROM ZZSETTING WHERE SETTING_NAME = ?", name);
			return (setting.Count > 0 ? setting[0]["SETTING_VALUE"] : defaultValue).ToUpperInvariant() == "YES";
		}
	}

	public class ZZDefault : BLogic
	{
		public string UID_CODE { get; set; } = "";

		public string getDefault(string column, string value)
		{
			if (!string.IsNullOrEmpty(value))
				return value;
			var set = VContexts.Read(Trans, "SELECT DEFAULT_VALUE FROM ZZDEFAULT WHERE UID_CODE = ? AND COLUMN_NAME = ?", UID_CODE, column);
			return set.Count > 0 ? set[0]["DEFAULT_VALUE"] : value;
		}
	}

	/// <summary>Loads a stored query (table ZZUSQL: its ';'-list of qualified columns and its FROM) into oZZQLite.</summary>
	public class ZZSQLStatement : BLogic
	{
		public string UID_CODE { get; set; } = "";
		public int Restrict { get; set; }
		public ZZQLite oZZQLite = new ZZQLite();

		public void Process(string usqlCode)
		{
			VContexts query = VContexts.First(Trans, "SELECT * FROM ZZUSQL WHERE USQL_CODE = ?", usqlCode);
			oZZQLite.Trans = Trans;
			oZZQLite.Columns = query["SQL_COLUMNS"];
			oZZQLite.From = query["SQL_FROM"];
			oZZQLite.Limit = Restrict;
			oZZQLite.AttributeMappings.Clear();
			foreach (string column in oZZQLite.Columns.Split(';'))
			{
				string[] parts = column.Split('.');
				oZZQLite.AttributeMappings.Add(new AttributeMapping { TableName = parts[0], ColumnName = parts[parts.Length - 1], Name = column });
			}
		}
	}

	/// <summary>A stored query with filters; Make builds SQLStatement, ordered by its first column.</summary>
	public class ZZQLite
	{
		internal StreamContext Trans;
		internal string Columns = "";
		internal string From = "";
		internal int Limit;
		private readonly List<Condition> _Clauses = new List<Condition>();

		public List<AttributeMapping> AttributeMappings { get; } = new List<AttributeMapping>();
		public string SQLStatement { get; private set; } = "";

		/// <summary>Mode "": the column contains the text; "ZZLOOKUP_ANY_COLUMN": any column of a ';'-list does.</summary>
		public void AddXWhereClause(string mode, string column, string text)
		{
			if (column == "" || text == "")
				return;
			var clause = new Condition();
			if (mode == "ZZLOOKUP_ANY_COLUMN")
				foreach (string each in column.Split(';'))
					clause.NewCondition().Expression(each, text);
			else
				clause.Expression(column, text);
			_Clauses.Add(clause);
		}

		public void Make()
		{
			var values = new List<object>();
			var where = _Clauses.Select(c => c.Sql(values)).Where(s => s != "").ToList();
			SQLStatement = "SELECT " + Columns.Replace(';', ',') + " FROM " + From
				+ (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "")
				+ " ORDER BY 1" + (Limit > 0 ? " LIMIT " + Limit : "");
			Trans.Parameters[SQLStatement] = values.ToArray();
		}
	}

	public class ZZCOLUMN : BLogic
	{
		public bool PK_COLUMN_BIT { get; private set; }

		public void getDefault(string table, string column)
		{
			PK_COLUMN_BIT = Trans.Keys(table).Contains(column, StringComparer.OrdinalIgnoreCase);
		}
	}

	public class ZZCaptions
	{
		private readonly VContexts _Captions = new VContexts();

		public string DbName { get; set; } = "";

		public void LoadCaption()
		{
			foreach (VContexts row in VContexts.Read(new StreamContext(DbName), "SELECT UID_CODE, LABEL_ID, CAPTION FROM ZZCAPTION"))
				_Captions[row["UID_CODE"] + "." + row["LABEL_ID"]] = row["CAPTION"];
		}

		public string Caption(string uid, string labelId)
		{
			string caption = _Captions[uid + "." + labelId];
			return caption == "" ? labelId : caption;
		}
	}

	/// <summary>Plain stand-in of the sign-in service: the live sessions are rows of table ZZLIVE.</summary>
	public class XLiveManagement
	{
		private static readonly XLiveManagement _Instance = new XLiveManagement();

		public static XLiveManagement getInstance()
		{
			return _Instance;
		}

		public string DbName { get; set; } = "";

		public VContexts this[string liveBlock]
		{
			get { return VContexts.First(new StreamContext(DbName), "SELECT LOGON_ID, LOGON_LANG FROM ZZLIVE WHERE LIVE_BLOCK = ?", liveBlock); }
		}
	}

	/// <summary>The custom fields defined for a screen (table ZZCDF), by ORDINAL.</summary>
	public class ZZCDF : BLogic
	{
		public string UID_CODE { get; set; } = "";
		public List<VContexts> ZZCDFS { get; private set; } = new List<VContexts>();

		public void Process()
		{
			ZZCDFS = VContexts.Read(Trans, "SELECT * FROM ZZCDF WHERE UID_CODE = ? ORDER BY ORDINAL", UID_CODE);
		}
	}

	/// <summary>The screen's panels, kept in the user's session.</summary>
	public class dbTab : BLogic
	{
		public string UID_CODE { get; set; } = "";
		public WebPanels Panels { get; private set; }

		public void Create()
		{
			HttpSessionState session = HttpContext.Current == null ? null : HttpContext.Current.Session;
			Panels = (session == null ? null : session["dbTab." + UID_CODE] as WebPanels) ?? new WebPanels();
			if (session != null)
				session["dbTab." + UID_CODE] = Panels;
		}
	}

	/// <summary>The BASIC toolbar: caption, event and the status it posts.</summary>
	public class dbToolbar : BLogic
	{
		public string BTNS_CODE { get; set; } = "";
		public string UID_CODE { get; set; } = "";
		public string DATA_STATUS_CODE { get; set; } = "";
		public WebBTNS XWebBTNS { get; private set; } = new WebBTNS();

		public void Process()
		{
			XWebBTNS = new WebBTNS();
			if (BTNS_CODE.Split(';').Contains("BASIC"))
				XWebBTNS.Buttons.AddRange(new[]
				{
					new[] { "Add", "DEFAULT", "ADDNEW" }, new[] { "Edit", "RETRIEVE", "UPDATE" }, new[] { "Save", WebBTNS.SAVE, "VIEW" },
					new[] { "Delete", "DELETE", "VIEW" }, new[] { "First", "FIRST", "VIEW" }, new[] { "Prev", "PREV", "VIEW" },
					new[] { "Next", "NEXT", "VIEW" }, new[] { "Last", "LAST", "VIEW" }, new[] { "Cancel", "CANCEL", "VIEW" },
				});
		}
	}

	/// <summary>Plain stand-in.</summary>
	public class XOption : BLogic
	{
		public string UID_CODE { get; set; } = "";
	}

	/// <summary>Plain stand-in: no field depends on another here.</summary>
	public class XDepend : BLogic
	{
		public string UID_CODE { get; set; } = "";
		public List<string> Depends { get; } = new List<string>();

		public void Process() { }
	}

	/// <summary>Plain stand-in.</summary>
	public class ZZHDKeyLib : BLogic
	{
	}

	/// <summary>Plain stand-in: no function or print buttons are defined here.</summary>
	public class ZZBTNS : BLogic
	{
		public string BTNS_CODE { get; set; } = "";
		public string UID_CODE { get; set; } = "";
		public string BTN_CLASS_CODE { get; set; } = "";
		public string VIEW_STAGEU_CODE { get; set; } = "";
		public string DATA_STATUS_CODE { get; set; } = "";
		public WebBTNS BTNS { get; private set; }

		public void Process() { }
	}
}

namespace Ixlelin.Framework.Util
{
	using Ixlelin.Framework.Business;

	public class XConvert : BLogic
	{
		public string ToDateTimeString(DateTime date)
		{
			return date == DateTime.MinValue ? "" : date.ToString("yyyy-MM-dd HH:mm:ss");
		}

		public string ToString(string text)
		{
			return text ?? "";
		}
	}

	public static class ZZGeneral
	{
		public static string Base64Encoder(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		public static string DbName()
		{
			return ConfigurationManager.AppSettings["DbName"] ?? "";
		}

		public static string XRequest(string name)
		{
			return Read(HttpContext.Current, name) ?? "";
		}

		/// <summary>A posted field, else the query string's; null when neither has it.</summary>
		internal static string Read(HttpContext context, string name)
		{
			return context.Request.Form[name] ?? context.Request.QueryString[name];
		}
	}

	/// <summary>Reads back Separator-joined "NAME=value" pairs, each Base64-encoded when DecodeBase64 is set.</summary>
	public class Spliter : VContexts
	{
		private readonly string _Text;

		public Spliter(string text)
		{
			_Text = text ?? "";
		}

		public char Separator { get; set; } = '|';
		public char Separatorb { get; set; } = '=';
		public bool DecodeBase64 { get; set; }

		public void Split()
		{
			foreach (string piece in _Text.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
			{
				string pair = DecodeBase64 ? Encoding.UTF8.GetString(Convert.FromBase64String(piece)) : piece;
				int at = pair.IndexOf(Separatorb);
				if (at > 0)
					this[pair.Substring(0, at)] = pair.Substring(at + 1);
			}
		}
	}
}
