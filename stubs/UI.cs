// Stand-in for Ixlelin.Framework.UI, which can't be had: a small working replacement written from
// the screen's calls. It reads the posted form and writes one plain HTML page.
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.UI
{
	public class AComponent
	{
		public string Name { get; set; } = "";
		public string Caption { get; set; } = "";
		public string Text { get; set; } = "";
		public int Length { get; set; }
		public int Height { get; set; }
		public int Decimal_Point { get; set; }
		public string STATUS_CODE { get; set; } = "";
		public bool Compulsory { get; set; }
		public int COLSPAN { get; set; }
		public int ROWSPAN { get; set; }
		public int Index { get; set; }
		public bool NEW_LINE { get; set; }
		public bool NEW_CELL { get; set; }
		public bool LINE_REVEAL { get; set; }

		internal virtual string Kind
		{
			get { return "text"; }
		}

		internal bool Hidden
		{
			get { return Kind == "hidden" || STATUS_CODE == "HIDDEN"; }
		}

		/// <summary>Editable when STATUS_CODE holds the view status, else read-only and still posted.</summary>
		internal virtual void Write(HtmlTextWriter writer, string viewStatus)
		{
			bool checkbox = Kind == "checkbox";
			writer.Write("<td>" + Window.E(Caption) + (Compulsory ? " *" : "") + "</td><td>" + Window.Input(Kind, Name, checkbox ? "1" : Text,
				"class=\"f\"" + (Length > 0 ? " maxlength=\"" + Length + "\"" : "") + (checkbox && Text == "1" ? " checked" : "")
				+ (STATUS_CODE.Split(',').Contains(viewStatus) ? "" : " readonly")) + "</td>");
		}
	}

	public class WebTextBox : AComponent
	{
		public string OnBlurEvents { get; set; } = "";
	}

	public class WebDateBox : AComponent
	{
		internal override string Kind { get { return "date"; } }
	}

	public class WebCheckBox : AComponent
	{
		internal override string Kind { get { return "checkbox"; } }
	}

	public class WebFloatBox : AComponent
	{
		internal override string Kind { get { return "number"; } }
	}

	public class WebHideBox : AComponent
	{
		internal override string Kind { get { return "hidden"; } }
	}

	public class WebCaption : AComponent
	{
		internal override void Write(HtmlTextWriter writer, string viewStatus)
		{
			writer.Write("<td>" + Window.E(Caption) + "</td><td id=\"" + Name + "\">" + Window.E(Text) + "</td>");
		}
	}

	/// <summary>The form's fields, shown by Index, then the captions given to AuthObject.</summary>
	public class XForm
	{
		private readonly List<AComponent> _Objects = new List<AComponent>();
		private readonly List<AComponent> _Captions = new List<AComponent>();

		public string UID_CODE { get; set; } = "";
		public string DbName { get; set; } = "";

		public void AddObject(AComponent component)
		{
			_Objects.Add(component);
		}

		public void AuthObject(AComponent component)
		{
			_Captions.Add(component);
		}

		public void AddXDepend(List<string> depends) { }

		internal IEnumerable<AComponent> Controls
		{
			get { return _Objects.OrderBy(c => c.Index).Concat(_Captions); }
		}

		internal void Write(HtmlTextWriter writer, string viewStatus)
		{
			foreach (AComponent hidden in Controls.Where(c => c.Hidden))
				writer.Write(Window.Input("hidden", hidden.Name, hidden.Text, ""));
			writer.Write("<table class=\"form\"><tr>");
			bool first = true;
			foreach (AComponent component in Controls.Where(c => !c.Hidden))
			{
				if (component.NEW_LINE && !first)
					writer.Write("</tr><tr>");
				component.Write(writer, viewStatus);
				first = false;
			}
			writer.Write("</tr></table>");
		}
	}

	/// <summary>A choice: its Text is the posted value, else the first option's. When HIDDEN it still posts it.</summary>
	public class WebOption
	{
		private readonly List<string[]> _Options = new List<string[]>();
		private string _Text;

		public string Name { get; set; } = "";
		public string STATUS_CODE { get; set; } = "";
		public string VIEW_STATUS_CODE { get; set; } = "";
		public string VIEW_STAGEU_CODE { get; set; } = "";

		public void Add(string value, string text)
		{
			_Options.Add(new[] { value, text });
		}

		public string Text
		{
			get { return _Text ?? (_Options.Count > 0 ? _Options[0][0] : ""); }
			set { _Text = value; }
		}

		internal void Write(HtmlTextWriter writer)
		{
			if (STATUS_CODE == "HIDDEN")
			{
				writer.Write(Window.Input("hidden", Name, Text, ""));
				return;
			}
			writer.Write("<select name=\"" + Name + "\">");
			foreach (string[] option in _Options)
				writer.Write("<option value=\"" + Window.E(option[0]) + "\"" + (option[0] == Text ? " selected" : "") + ">" + Window.E(option[1]) + "</option>");
			writer.Write("</select>");
		}
	}

	/// <summary>The quick search: its column choice, its text box and its button.</summary>
	public class WebLookup
	{
		internal const string NAME = "Txt_Quick_Search";

		public string UGET_CODE { get; set; } = "";
		public StreamContext Trans { get; set; }
		public string DbName { get; set; } = "";
		public WebOption XWebOption { get; set; } = new WebOption();
		public string Text { get; set; } = "";

		internal void Write(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"lookup\">");
			XWebOption.Write(writer);
			writer.Write(Window.Input("text", NAME, Text, "") + "<button type=\"button\" onclick=\"zz('LOOKUP','VIEW')\">Search</button></div>");
		}
	}

	/// <summary>
	/// The paged list of the stored query USQL_CODE. Each row has a pick that posts PICKUP with the
	/// row's PK_DATA; the row whose PK_DATA equals Pointer_Value is marked.
	/// </summary>
	public class WebCellsPanel
	{
		private readonly ZZQLite _Query = new ZZQLite();
		private readonly Wxf _Wxf = new Wxf();

		public string ZZMUKI_EDITION { get; set; } = "";
		public string Name { get; set; } = "";
		public string UID_CODE { get; set; } = "";
		public string USQL_CODE { get; set; } = "";
		public string STATUS_CODE { get; set; } = "";
		public bool IsRender { get; set; }
		public string DbName { get; set; } = "";
		public int PageSize { get; set; }
		public bool WxfLook_Up { get; set; }
		public VContexts VIEW_STATUS { get; set; } = new VContexts();
		public StreamContext Trans { get; set; }
		public string VIEW_STATUS_CODE { get; set; } = "";
		public string VIEW_STAGEU_CODE { get; set; } = "";
		public string ZZEventArgs { get; set; } = "";
		public string Pointer_Value { get; set; } = "";

		/// <summary>Reads the posted page.</summary>
		public void OnInit(HttpContext context)
		{
			VIEW_STATUS["PAGE"] = ZZGeneral.Read(context, Name + "_PAGE");
		}

		public void AddXWhereClause(string mode, string column, string text)
		{
			_Query.AddXWhereClause(mode, column, text);
		}

		public void Process()
		{
			var statement = new ZZSQLStatement { Trans = Trans, UID_CODE = UID_CODE, oZZQLite = _Query };
			statement.Process(USQL_CODE);
			_Query.Make();
			var keys = new ZZCOLUMN { Trans = Trans };
			var isKey = _Query.AttributeMappings.Select(a => { keys.getDefault(a.TableName, a.ColumnName); return keys.PK_COLUMN_BIT; }).ToList();
			var rows = new QueryRows(Trans) { CommandText = _Query.SQLStatement };
			rows.Open();
			_Wxf.XDeclareStart();
			_Query.AttributeMappings.ForEach(_Wxf.XDeclare);
			_Wxf.XDeclareFinal();
			for (; !rows.EOF; rows.MoveNext())
			{
				_Wxf.AddNew();
				var key = new List<string>();
				for (int i = 0; i < isKey.Count; i++)
				{
					AttributeMapping column = _Query.AttributeMappings[i];
					_Wxf[column.Name] = rows[i];
					if (isKey[i])
						key.Add(ZZGeneral.Base64Encoder(column.ColumnName + "=" + rows[i]));
				}
				_Wxf.PK_DATA = string.Join("|", key);
				_Wxf.Update();
			}
			rows.Close();
		}

		internal void Write(HtmlTextWriter writer)
		{
			if (!IsRender)
				return;
			var captions = new ZZCaptions { DbName = DbName };
			captions.LoadCaption();
			int pages = System.Math.Max(1, (_Wxf.Rows.Count + PageSize - 1) / PageSize);
			int page = ZZEventArgs == "LOOKUP" ? 1 : System.Math.Min(System.Math.Max(1, VIEW_STATUS.getInteger("PAGE")), pages);
			VIEW_STATUS["PAGE"] = page.ToString();
			writer.Write("<table class=\"list\"><tr><th></th>");
			foreach (AttributeMapping column in _Query.AttributeMappings)
				writer.Write("<th>" + Window.E(captions.Caption(UID_CODE, "lbl_" + column.ColumnName)) + "</th>");
			writer.Write("</tr>");
			foreach (var row in _Wxf.Rows.Skip((page - 1) * PageSize).Take(PageSize))
			{
				string key = (string)row["PK_DATA"];
				writer.Write("<tr" + (key == Pointer_Value ? " class=\"current\"" : "") + "><td><button type=\"button\" onclick=\"zz('PICKUP','VIEW','" + key + "')\">Pick</button></td>");
				foreach (string name in _Wxf.Columns)
					writer.Write("<td>" + Window.E(System.Convert.ToString(row[name])) + "</td>");
				writer.Write("</tr>");
			}
			writer.Write("</table>" + Window.Input("hidden", Name + "_PAGE", page.ToString(), "") + "<div class=\"pager\">");
			for (int i = 1; i <= pages; i++)
				writer.Write(i == page ? " <b>" + i + "</b>" : " <button type=\"button\" onclick=\"page('" + Name + "'," + i + ")\">" + i + "</button>");
			writer.Write("</div>");
		}
	}

	/// <summary>Values kept by screen and key; "" when unset.</summary>
	public class WebPanels
	{
		private readonly VContexts _Values = new VContexts();
		private readonly Dictionary<string, VContexts> _Contexts = new Dictionary<string, VContexts>();

		public string this[string uid, string key]
		{
			get { return _Values[uid + "." + key]; }
			set { _Values[uid + "." + key] = value; }
		}

		public void setValue(string uid, string key, VContexts contexts)
		{
			_Contexts[uid + "." + key] = contexts;
		}

		public VContexts getVContexts(string uid, string key)
		{
			VContexts contexts;
			return _Contexts.TryGetValue(uid + "." + key, out contexts) ? contexts : new VContexts();
		}
	}

	/// <summary>The request's status fields, from the form or the query string.</summary>
	public class XStatus : VContexts
	{
		private static readonly string[] Fields = { "ZZLiveBlock", "LOGON_LANG", "ZZVIEW_STATUS_CODE", "ZZVIEW_STAGEU_CODE", "IsPostBack", "ZZEventArgs", "ZZEventOpts", "ZZEventStatus", "ZZEventStage" };

		public void OnInit(HttpContext context)
		{
			foreach (string field in Fields)
				this[field] = ZZGeneral.Read(context, field);
		}
	}

	/// <summary>Toolbar buttons: caption, event, and the status the event posts.</summary>
	public class WebBTNS
	{
		/// <summary>The event of Save: ADDNEW or UPDATE, by the view status.</summary>
		internal const string SAVE = "SAVE";

		internal readonly List<string[]> Buttons = new List<string[]>();
	}

	/// <summary>One page: a form that posts back to itself with the status as hidden fields.</summary>
	public class Window
	{
		private const string SCRIPT = "function zz(a,s,o,c){var f=document.forms[0];if(c)f.querySelectorAll('.f').forEach(function(e){e.value='';});"
			+ "f.ZZEventArgs.value=a;f.ZZEventStatus.value=s;f.ZZEventOpts.value=o||'';f.submit();}"
			+ "function page(n,p){var f=document.forms[0];f[n+'_PAGE'].value=p;f.submit();}";

		private WebLookup _Lookup = new WebLookup();
		private XForm _Form = new XForm();
		private WebCellsPanel _List;
		private WebBTNS _Buttons = new WebBTNS();

		public StreamContext Trans { get; set; }
		public string ZZLiveBlock { get; set; } = "";
		public string LOGON_LANG { get; set; } = "";
		public string DbName { get; set; } = "";
		public string UID_CODE { get; set; } = "";
		public string Template { get; set; } = "";
		public XStatus WindowsStatus { get; set; } = new XStatus();
		public string VIEW_STATUS_CODE { get; set; } = "";
		public string VIEW_STAGEU_CODE { get; set; } = "";
		public List<LogisticException> Exceptions { get; set; } = new List<LogisticException>();

		public void AddPanels(WebPanels panels) { }

		public void AddLookUp(WebLookup lookup)
		{
			_Lookup = lookup;
		}

		public void AddWebForm(XForm form)
		{
			_Form = form;
		}

		public void AddWxfPanel(WebCellsPanel list)
		{
			_List = list;
		}

		public void AddToolBar(WebBTNS buttons)
		{
			_Buttons = buttons;
		}

		/// <summary>Loads the posted values into every control the window holds.</summary>
		public void OnInit(HttpContext context)
		{
			foreach (AComponent component in _Form.Controls)
				component.Text = ZZGeneral.Read(context, component.Name) ?? component.Text;
			_Lookup.Text = ZZGeneral.Read(context, WebLookup.NAME) ?? "";
			string option = ZZGeneral.Read(context, _Lookup.XWebOption.Name);
			if (option != null)
				_Lookup.XWebOption.Text = option;
		}

		public void Render(HtmlTextWriter writer)
		{
			writer.Write("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + UID_CODE + "</title><style>.current{background:#ffd}.err{color:#b00}</style><script>"
				+ SCRIPT + "</script></head><body><form method=\"post\" action=\"" + UID_CODE + ".aspx\">");
			foreach (var field in WindowsStatus)
				writer.Write(Input("hidden", field.Key, field.Key == "IsPostBack" ? "1" : field.Key == "ZZEventStage" ? VIEW_STAGEU_CODE : field.Key.StartsWith("ZZEvent") ? "" : field.Value, ""));
			writer.Write("<div class=\"toolbar\">");
			foreach (string[] button in _Buttons.Buttons)
			{
				string action = button[1] != WebBTNS.SAVE ? button[1] : VIEW_STATUS_CODE == "ADDNEW" || VIEW_STATUS_CODE == "UPDATE" ? VIEW_STATUS_CODE : "";
				if (action != "")
					writer.Write("<button type=\"button\" onclick=\"zz('" + action + "','" + button[2] + "',''," + (action == "DEFAULT" ? 1 : 0) + ")\">" + button[0] + "</button> ");
			}
			writer.Write("</div><ul class=\"err\">");
			foreach (LogisticException exception in Exceptions)
				writer.Write("<li>" + E(exception.Name) + ": " + E(exception.Logistic) + " " + E(exception.Refx) + "</li>");
			writer.Write("</ul>");
			_Lookup.Write(writer);
			_Form.Write(writer, VIEW_STATUS_CODE);
			if (_List != null)
				_List.Write(writer);
			writer.Write("</form></body></html>");
		}

		internal static string E(string text)
		{
			return HttpUtility.HtmlEncode(text);
		}

		internal static string Input(string type, string name, string value, string more)
		{
			return "<input type=\"" + type + "\" name=\"" + E(name) + "\" value=\"" + E(value) + "\" " + more + ">";
		}
	}
}
