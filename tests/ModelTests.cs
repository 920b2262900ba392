/*
 * These tests drive UID02117AM directly against the fresh database from Db. Model opens a writable
 * StreamContext on test.db for a given logon and initializes it, and Dispose closes every context
 * opened that way. The helpers build entities and send browse, lookup and retrieve events through
 * Retrieves, with the code set on the passed entity. They also flatten the entity's exceptions
 * into ordered "Name:Logistic" strings. A test commits a model's Trans before raw Sql or another
 * model is expected to see its rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dot.StreamObject;
using Ixlelin.Framework.Business;
using Xunit;

namespace Ixlelin.UserPanel.Tests
{
	/// <summary>The record jobs of UID02117AM on a fresh database.</summary>
	public class ModelTests : Db, IDisposable
	{
		/// <summary>
		/// This holds every context Model has opened. xUnit calls Dispose after each test, and a
		/// test may also call it itself to close contexts before it changes the database.
		/// </summary>
		private readonly List<StreamContext> _Opened = new List<StreamContext>();

		public void Dispose()
		{
			_Opened.ForEach(t => t.Close());
		}

		private UID02117AM Model(string user)
		{
			// Trans, the logon and Writeable are all set before Initialize runs. The context is
			// registered first, so Dispose still reaches it.
			var model = new UID02117AM { Trans = new StreamContext(Path.Combine(Bin, "test.db")), ZZLOGON_ID = user };
			_Opened.Add(model.Trans);
			model.Trans.Writeable = true;
			model.Initialize();
			return model;
		}

		private static UID02117AE Record(string code, string name = "")
		{
			return new UID02117AE { SVIA_CODE = code, SVIA_NAME01 = name };
		}

		private static string[] Errors(UID02117AE entity)
		{
			// Order is kept, so assertions compare whole ordered lists. For example, a blank code
			// and a blank name give {"SVIA_CODE:DataMiss","SVIA_NAME01:DataMiss"}.
			return entity.Exceptions.Select(e => e.Name + ":" + e.Logistic).ToArray();
		}

		private static UID02117AE Retrieve(UID02117AM model, string udef, string code = "", string column = "", string text = "")
		{
			var args = new XEventArgs { UDEF_CODE = udef };
			if (udef == "LOOKUP")
			{
				args.Data["LOOKUP_COLUMN_NAME"] = column;
				args.Data["LOOKUP_DATA"] = text;
			}
			// The code becomes the entity's SVIA_CODE. NEXT, PREV, RETRIEVE and ACTIVETAB start
			// from it.
			return model.Retrieves(args, Record(code));
		}

		private UID02117AM Seeded(params string[] codes)
		{
			UID02117AM model = Model("ADMIN");
			foreach (string code in codes)
				Assert.Empty(model.AddNew(Record(code, "Name " + code)).Exceptions);
			return model;
		}

		[Fact]
		public void AddNewStoresTheRecordWithAuditAndTheUsersSecurity()
		{
			UID02117AM model = Model("ADMIN");
			// The spaces around A1 are dropped, since the record reads back as "A1".
			UID02117AE added = model.AddNew(Record(" A1 ", "Alpha"));
			model.Trans.Commit();
			Assert.Empty(added.Exceptions);
			Assert.Equal("Verified", added.DATA_STATUS_CODE);
			Assert.Equal(90, added.USECURITY_RIGHT);

			UID02117AE read = Retrieve(Model("ADMIN"), "RETRIEVE", "A1");
			// A new record has an empty change date. ADMIN's security code reads back as HQ.
			Assert.Equal(new[] { "A1", "Alpha", "ADMIN", "HQ", "" }, new[] { read.SVIA_CODE, read.SVIA_NAME01, read.UZADD_USER, read.USECURITY_CODE1, read.UZCHG_DATE });
			Assert.NotEqual("", read.UZADD_DATE);
			Assert.Equal(90, read.USECURITY_RIGHT);
		}

		[Fact]
		public void AddNewRefusesMissingTakenOrUnallowedRecords()
		{
			UID02117AM model = Seeded("A1");
			// A code of one space counts as missing, the same as an empty one.
			Assert.Equal(new[] { "SVIA_CODE:DataMiss", "SVIA_NAME01:DataMiss" }, Errors(model.AddNew(Record(" ", ""))));
			Assert.Equal(new[] { "SVIA_CODE:DataExist" }, Errors(model.AddNew(Record("A1", "Again"))));
			Assert.Equal(new[] { "UID02117A:NotAddnewRight" }, Errors(Model("VIEWER").AddNew(Record("V1", "Viewer"))));
		}

		[Fact]
		public void UpdateStoresTheNameWithChangeAudit()
		{
			UID02117AM model = Seeded("A1");
			UID02117AE updated = model.Update(Record("A1", "Renamed"));
			Assert.Empty(updated.Exceptions);
			Assert.Equal("ADMIN", updated.UZCHG_USER);
			Assert.Equal(90, updated.USECURITY_RIGHT);
			UID02117AE read = Retrieve(model, "RETRIEVE", "A1");
			Assert.Equal("Renamed", read.SVIA_NAME01);
			Assert.NotEqual("", read.UZCHG_DATE);
		}

		[Fact]
		public void UpdateAndDeleteRefuseWhatIsMissingOutOfReachOrUnallowed()
		{
			Seeded("A1").Trans.Commit();
			// LOW gets access, update and delete document rights but a data right of only 10,
			// below the 90 on A1. LOW therefore gets DataNotFd rather than a rights error.
			Sql("INSERT INTO ZZDOCS_RIGHT VALUES ('UID02117A', 'LOW', 'ACCESS'), ('UID02117A', 'LOW', 'UPDATE'), ('UID02117A', 'LOW', 'DELETE');"
				+ "INSERT INTO ZZDATA_RIGHT (LOGON_ID, TABLE_NAME, SECURITY_RIGHT) VALUES ('LOW', 'SVIATBM', 10)");
			UID02117AM admin = Model("ADMIN"), low = Model("LOW"), viewer = Model("VIEWER");
			Assert.Equal(new[] { "SVIA_CODE:DataNotFd" }, Errors(admin.Update(Record("ZZ", "None"))));
			Assert.Equal(new[] { "SVIA_CODE:DataNotFd" }, Errors(low.Update(Record("A1", "Low"))));
			Assert.Equal(new[] { "UID02117A:NotUpdateRight" }, Errors(viewer.Update(Record("A1", "Viewer"))));
			Assert.Equal(new[] { "SVIA_CODE:DataMiss" }, Errors(admin.Delete(Record(""))));
			Assert.Equal(new[] { "SVIA_CODE:DataNotFd" }, Errors(admin.Delete(Record("ZZ"))));
			Assert.Equal(new[] { "SVIA_CODE:DataNotFd" }, Errors(low.Delete(Record("A1"))));
			Assert.Equal(new[] { "UID02117A:NotDeleteRight" }, Errors(viewer.Delete(Record("A1"))));
			// After every refused update and delete, A1 is still there.
			Assert.Equal("Verified", Retrieve(admin, "RETRIEVE", "A1").DATA_STATUS_CODE);
		}

		[Fact]
		public void DeleteRemovesTheRecord()
		{
			UID02117AM model = Seeded("A1", "B2");
			Assert.Empty(model.Delete(Record("A1")).Exceptions);
			Assert.Equal("B2", Retrieve(model, "FIRST").SVIA_CODE);
		}

		[Fact]
		public void BrowsingGoesByCodeAndReportsTheEnds()
		{
			UID02117AM model = Model("ADMIN");
			// On an empty table, LAST reports DataBlank, yet CANCEL still returns a Verified
			// entity.
			Assert.Equal(new[] { "SVIA_CODE:DataBlank" }, Errors(Retrieve(model, "LAST")));
			Assert.Equal("Verified", Retrieve(model, "CANCEL").DATA_STATUS_CODE);
			Dispose();

			// The records are inserted out of order. Browsing follows code order, A1, B2, C3.
			model = Seeded("B2", "A1", "C3");
			Assert.Equal("A1", Retrieve(model, "FIRST").SVIA_CODE);
			Assert.Equal("A1", Retrieve(model, "CANCEL").SVIA_CODE);
			Assert.Equal("C3", Retrieve(model, "LAST").SVIA_CODE);
			Assert.Equal("C3", Retrieve(model, "NEXT", "B2").SVIA_CODE);
			Assert.Equal("A1", Retrieve(model, "PREV", "B2").SVIA_CODE);
			Assert.Equal(new[] { "SVIA_CODE:DataBOF" }, Errors(Retrieve(model, "PREV", "A1")));
			Assert.Equal(new[] { "SVIA_CODE:DataEOF" }, Errors(Retrieve(model, "NEXT", "C3")));
			// The rows are committed and the contexts closed, so the model opened after the
			// setting change still sees them.
			model.Trans.Commit();
			Dispose();

			// With ZZOrderByAsc set to NO the order flips: FIRST is C3, NEXT from B2 is A1, and
			// NEXT from A1 is DataEOF.
			Sql("UPDATE ZZSETTING SET SETTING_VALUE = 'NO' WHERE SETTING_NAME = 'ZZOrderByAsc'");
			model = Model("ADMIN");
			Assert.Equal("C3", Retrieve(model, "FIRST").SVIA_CODE);
			Assert.Equal("A1", Retrieve(model, "NEXT", "B2").SVIA_CODE);
			Assert.Equal("C3", Retrieve(model, "PREV", "B2").SVIA_CODE);
			Assert.Equal(new[] { "SVIA_CODE:DataEOF" }, Errors(Retrieve(model, "NEXT", "A1")));
		}

		[Fact]
		public void LookupLoadsTheFirstMatchInOneColumnOrAny()
		{
			UID02117AM model = Seeded("A1", "B2", "XB");
			// A column list may start with ';' and name several columns. "name b" finds "Name B2",
			// so case does not matter here.
			Assert.Equal("B2", Retrieve(model, "LOOKUP", "", ";SVIATBM.SVIA_CODE;SVIATBM.SVIA_NAME01", "name b").SVIA_CODE);
			Assert.Equal("XB", Retrieve(model, "LOOKUP", "", "SVIATBM.SVIA_CODE", "xb").SVIA_CODE);
			Assert.Equal("B2", Retrieve(model, "LOOKUP", "", "SVIA_CODE", "B").SVIA_CODE);
			// When nothing matches, the result is Unproven with no exceptions.
			UID02117AE none = Retrieve(model, "LOOKUP", "", "SVIATBM.SVIA_CODE", "name");
			Assert.Equal("Unproven", none.DATA_STATUS_CODE);
			Assert.Empty(none.Exceptions);
			Assert.Equal("Name B2", Retrieve(model, "ACTIVETAB", "B2").SVIA_NAME01);
		}

		[Fact]
		public void RetrievesNeedAccessAndKeepRecordsAboveTheUsersRightOut()
		{
			Seeded("A1").Trans.Commit();
			// B2 is written straight to the table with right 10. A1, added by ADMIN, carries 90.
			Sql("INSERT INTO SVIATBM (SVIA_CODE, SVIA_NAME01, ZSECURITY_RIGHT) VALUES ('B2', 'Open', 10)");
			Assert.Equal(new[] { "UID02117A:NotAccessRight" }, Errors(Retrieve(Model("NOBODY"), "FIRST")));
			UID02117AM viewer = Model("VIEWER");
			Assert.Equal("B2", Retrieve(viewer, "FIRST").SVIA_CODE);
			// VIEWER cannot see A1, so RETRIEVE gives Unproven, and PREV from B2 hits DataBOF
			// because the hidden A1 is skipped.
			Assert.Equal("Unproven", Retrieve(viewer, "RETRIEVE", "A1").DATA_STATUS_CODE);
			Assert.Equal(new[] { "SVIA_CODE:DataBOF" }, Errors(Retrieve(viewer, "PREV", "B2")));
		}

		[Fact]
		public void DefaultFillsOnlyEmptyValuesFromTheStoredDefaults()
		{
			UID02117AE entity = Model("ADMIN").Default(Record("", ""));
			// Only the empty name is filled, with "New record". The code stays empty, and a given
			// name is kept.
			Assert.Equal(new[] { "", "New record" }, new[] { entity.SVIA_CODE, entity.SVIA_NAME01 });
			Assert.Equal("Given", Model("ADMIN").Default(Record("", "Given")).SVIA_NAME01);
		}

		[Fact]
		public void SearchReturnsTheStoredQuerysRowsWithTheirKeys()
		{
			UID02117AM model = Seeded("A1", "B2", "B3");
			var args = new XEventArgs { Top = 5 };
			// The criteria come in numbered pairs, T1/V1 and T2/V2. Here the code must match "b"
			// and the name must match "3", which leaves only B3.
			args.Data["T1"] = "SVIATBM.SVIA_CODE";
			args.Data["V1"] = "b";
			args.Data["T2"] = "SVIATBM.SVIA_NAME01";
			args.Data["V2"] = "3";
			Wxf rows = model.Search(args, Record("")).Wxf;
			Assert.Equal("B3", Assert.Single(rows.Rows)["SVIATBM.SVIA_CODE"]);
			// PK_DATA is Base64 of the UTF-8 text "SVIA_CODE=B3".
			Assert.Equal("SVIA_CODE=B3", Encoding.UTF8.GetString(System.Convert.FromBase64String((string)rows.Rows[0]["PK_DATA"])));
			Assert.Equal(3, model.Search(new XEventArgs { Top = 5 }, Record("")).Wxf.Rows.Count);
			Assert.Equal(new[] { "UID02117A:NotAccessRight" }, Errors(Model("NOBODY").Search(args, Record(""))));
			foreach (int i in Enumerable.Range(1, 9))
				model.AddNew(Record("D" + i, "Name D" + i));
			// Nine more records make twelve in all, and Top 11 caps the result at eleven.
			Assert.Equal(11, model.Search(new XEventArgs { Top = 11 }, Record("")).Wxf.Rows.Count);
		}
	}
}
