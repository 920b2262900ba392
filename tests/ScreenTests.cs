/*
 * These tests render UID02117A.aspx through the Site host and read the results back out of the
 * HTML with regular expressions. The ZZLiveBlock value picks whose rights apply: DEMO, VIEWER and
 * NOBODY each get different results. Post marks a request as a postback and adds form fields. The
 * cookie Site keeps ties one test's requests into a single session. The database is rebuilt for
 * each test while the host stays running.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ixlelin.UserPanel.Tests
{
	/// <summary>UID02117AUI as the ASP.NET host runs it from the project's Web.config, one user session a test.</summary>
	public class ScreenTests : Site
	{
		private string Post(string session, string fields)
		{
			return Page("ZZLiveBlock=" + session + "&IsPostBack=1&" + fields);
		}

		private static string Field(string page, string name)
		{
			// This needs the value attribute to follow the name attribute directly. It returns ""
			// when the field is not on the page.
			return Regex.Match(page, "name=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value;
		}

		private static bool Editable(string page, string name)
		{
			// A field counts as read-only only if "readonly" appears after its name inside the
			// same tag.
			return !Regex.IsMatch(page, "name=\"" + name + "\"[^>]*readonly");
		}

		private static string[] ListCodes(string page)
		{
			// This reads the cell after each Pick button, in page order, which is the list's
			// order.
			return Regex.Matches(page, "Pick</button></td><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		private static string Current(string page)
		{
			// The lazy match takes the first Pick cell after the current row's start. Without
			// Singleline, "." does not match newlines, so the row must sit on one line.
			return Regex.Match(page, "<tr class=\"current\">.*?Pick</button></td><td>([^<]*)</td>").Groups[1].Value;
		}

		private static string Errors(string page)
		{
			return string.Join(",", Regex.Matches(page, "<li>([^<]*)</li>").Cast<Match>().Select(m => m.Groups[1].Value.Trim()));
		}

		private static string Key(string code)
		{
			// This is built the same way as a list row's PK_DATA, then URL-escaped because Base64
			// can contain '+', '/' and '='.
			return Uri.EscapeDataString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("SVIA_CODE=" + code)));
		}

		[Fact]
		public void FirstRequestWritesTheFormCaptionsCustomFieldsAndSecurityCaptionsByRight()
		{
			// These are first requests with no IsPostBack, one for each user.
			string admin = Page("ZZLiveBlock=DEMO"), viewer = Page("ZZLiveBlock=VIEWER");
			foreach (string page in new[] { admin, viewer })
			{
				Assert.Contains("<td>Code *</td><td><input type=\"text\" name=\"Txt_SVIATBM_SVIA_CODE\"", page);
				Assert.Contains("<td>Name *</td><td><input type=\"text\" name=\"Txt_SVIATBM_SVIA_NAME01\"", page);
				Assert.Contains("<td>Review date</td><td><input type=\"date\" name=\"Txt_CDF_REVIEW\"", page);
				Assert.Contains("<td>Active</td><td><input type=\"checkbox\"", page);
				Assert.Contains("name=\"Txt_Quick_Search\"", page);
				Assert.Contains("zz('FIRST','VIEW','',0)", page);
			}
			// Only DEMO sees the security and audit captions.
			Assert.Contains("<td>Security code 1</td>", admin);
			Assert.Contains("<td>Added by</td>", admin);
			Assert.DoesNotContain("Security code 1", viewer);
			Assert.DoesNotContain("Added by", viewer);
		}

		[Fact]
		public void ToolbarEventsAddEditSaveDeleteAndBrowse()
		{
			// DEFAULT with status ADDNEW opens add mode, filled from the stored defaults.
			string page = Post("DEMO", "ZZEventArgs=DEFAULT&ZZEventStatus=ADDNEW");
			Assert.Equal("ADDNEW", Field(page, "ZZVIEW_STATUS_CODE"));
			Assert.Equal("New record", Field(page, "Txt_SVIATBM_SVIA_NAME01"));
			Assert.True(Editable(page, "Txt_SVIATBM_SVIA_CODE"));
			Assert.Contains("zz('ADDNEW','VIEW','',0)\">Save", page);

			// B2 is added before A1, yet the list shows them in code order.
			foreach (string code in new[] { "B2", "A1" })
				page = Post("DEMO", "ZZVIEW_STATUS_CODE=ADDNEW&ZZEventArgs=ADDNEW&ZZEventStatus=VIEW&Txt_SVIATBM_SVIA_CODE=" + code + "&Txt_SVIATBM_SVIA_NAME01=Name+" + code);
			Assert.Equal("VIEW", Field(page, "ZZVIEW_STATUS_CODE"));
			Assert.Equal(new[] { "A1", "B2" }, ListCodes(page));
			Assert.Contains("ADMIN", page);
			Assert.Equal("SVIA_CODE: DataExist A1", Errors(Post("DEMO", "ZZVIEW_STATUS_CODE=ADDNEW&ZZEventArgs=ADDNEW&ZZEventStatus=VIEW&Txt_SVIATBM_SVIA_CODE=A1&Txt_SVIATBM_SVIA_NAME01=X")));

			// RETRIEVE with status UPDATE opens editing: the code is read-only and the name can be
			// changed.
			page = Post("DEMO", "ZZEventArgs=RETRIEVE&ZZEventStatus=UPDATE&Txt_SVIATBM_SVIA_CODE=A1");
			Assert.Equal("UPDATE", Field(page, "ZZVIEW_STATUS_CODE"));
			Assert.False(Editable(page, "Txt_SVIATBM_SVIA_CODE"));
			Assert.True(Editable(page, "Txt_SVIATBM_SVIA_NAME01"));
			page = Post("DEMO", "ZZVIEW_STATUS_CODE=UPDATE&ZZEventArgs=UPDATE&ZZEventStatus=VIEW&Txt_SVIATBM_SVIA_CODE=A1&Txt_SVIATBM_SVIA_NAME01=Renamed");
			Assert.Equal("Renamed", Field(page, "Txt_SVIATBM_SVIA_NAME01"));

			Assert.Equal("B2", Field(Post("DEMO", "ZZEventArgs=LAST&ZZEventStatus=VIEW"), "Txt_SVIATBM_SVIA_CODE"));
			Assert.Equal("SVIA_CODE: DataBOF DataBOF", Errors(Post("DEMO", "ZZEventArgs=PREV&ZZEventStatus=VIEW&Txt_SVIATBM_SVIA_CODE=A1")));
			Assert.Equal("UID02117A: NotDeleteRight", Errors(Post("VIEWER", "ZZEventArgs=DELETE&ZZEventStatus=VIEW&Txt_SVIATBM_SVIA_CODE=A1")));
			// Deleting A1 moves the form to B2, the next remaining record.
			page = Post("DEMO", "ZZEventArgs=DELETE&ZZEventStatus=VIEW&Txt_SVIATBM_SVIA_CODE=A1");
			Assert.Equal("B2", Field(page, "Txt_SVIATBM_SVIA_CODE"));
			Assert.Equal(new[] { "B2" }, ListCodes(page));
			Assert.Equal("UID02117A: NotAccessRight", Errors(Post("NOBODY", "ZZEventArgs=FIRST&ZZEventStatus=VIEW")));
		}

		[Fact]
		public void ListPagesByFifteenMarksTheCurrentRecordAndItsPickLoadsIt()
		{
			// Sixteen rows, C10 to C25, are added, so the first list page shows only 15 of them.
			Sql(string.Concat(Enumerable.Range(10, 16).Select(i => "INSERT INTO SVIATBM (SVIA_CODE, SVIA_NAME01) VALUES ('C" + i + "', 'Name " + i + "');")));
			Assert.Equal(15, ListCodes(Page("ZZLiveBlock=DEMO")).Length);
			// Page 2 holds only the sixteenth row, C25, which PICKUP loads through its key.
			string page = Post("DEMO", "ZZEventArgs=PICKUP&ZZEventStatus=VIEW&Wxf_PAGE=2&ZZEventOpts=" + Key("C25"));
			Assert.Equal("Name 25", Field(page, "Txt_SVIATBM_SVIA_NAME01"));
			Assert.Equal(new[] { "C25" }, ListCodes(page));
			Assert.Equal("C25", Current(page));
		}

		[Fact]
		public void ActiveTabBringsBackTheSearchColumnStageAndRecord()
		{
			// With ZZLOOKUP_ANY_COLUMN set to NO, searching the name column for "b" matches Berry
			// and Blue but not Apple.
			Sql("UPDATE ZZSETTING SET SETTING_VALUE = 'NO' WHERE SETTING_NAME = 'ZZLOOKUP_ANY_COLUMN';"
				+ "INSERT INTO SVIATBM (SVIA_CODE, SVIA_NAME01) VALUES ('A1', 'Apple'), ('B2', 'Berry'), ('C3', 'Blue')");
			string page = Post("DEMO", "ZZEventArgs=LOOKUP&ZZEventStatus=VIEW&ZZEventStage=S1&Txt_Quick_Field=SVIATBM.SVIA_NAME01&Txt_Quick_Search=b");
			Assert.Equal("B2", Field(page, "Txt_SVIATBM_SVIA_CODE"));
			Assert.Equal(new[] { "B2", "C3" }, ListCodes(page));

			// ACTIVETAB brings back the search text, the chosen column, the stage and the record
			// from the session.
			page = Post("DEMO", "ZZEventArgs=ACTIVETAB&ZZEventStatus=VIEW");
			Assert.Equal("b", Field(page, "Txt_Quick_Search"));
			Assert.Contains("<option value=\"SVIATBM.SVIA_NAME01\" selected>", page);
			Assert.Equal("S1", Field(page, "ZZVIEW_STAGEU_CODE"));
			Assert.Equal("B2", Current(page));
			Assert.Equal(new[] { "B2", "C3" }, ListCodes(page));

			// An empty quick field with text "A" lands on A1, and afterwards the list holds all
			// three records.
			Post("DEMO", "ZZEventArgs=LOOKUP&ZZEventStatus=VIEW&Txt_Quick_Field=&Txt_Quick_Search=A");
			page = Post("DEMO", "ZZEventArgs=ACTIVETAB&ZZEventStatus=VIEW");
			Assert.Equal("A1", Field(page, "Txt_SVIATBM_SVIA_CODE"));
			Assert.Equal(new[] { "A1", "B2", "C3" }, ListCodes(page));
		}

		[Fact]
		public void FirstRequestTakesTheLinkedCode()
		{
			Sql("INSERT INTO SVIATBM (SVIA_CODE, SVIA_NAME01) VALUES ('A1', 'Apple'), ('B2', 'Berry')");
			// The linked code loads B2 on a first request. On a postback, the posted code A1 is
			// used instead of the link.
			Assert.Equal("Berry", Field(Page("ZZLiveBlock=DEMO&lnk_SVIATBM_SVIA_CODE=B2&ZZEventArgs=RETRIEVE&ZZEventStatus=VIEW"), "Txt_SVIATBM_SVIA_NAME01"));
			Assert.Equal("Apple", Field(Post("DEMO", "lnk_SVIATBM_SVIA_CODE=B2&ZZEventArgs=RETRIEVE&ZZEventStatus=VIEW&Txt_SVIATBM_SVIA_CODE=A1"), "Txt_SVIATBM_SVIA_NAME01"));
		}
	}
}
