/*
 * Drives the UID02117A panel for one HTTP request, linking the view (_UID02117AV) to the model
 * (_UID02117AM). OnInit loads the view from the HttpContext and copies its database name, event
 * args and view status. Process opens a writeable StreamContext on that database, hands it to the
 * model and runs base.Process. The On* handlers pass the view's entity to the model, commit when
 * no exceptions come back, and then set the returned entity and status codes on the view.
 * Exceptions are always copied back to the view, and Render writes the view out.
 */
using System;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Business;
using Ixlelin.Framework;
using Ixlelin.Framework.Util;

namespace Ixlelin.UserPanel
{
	public class UID02117AUI : BaseAction
	{
		/// <summary>
		/// Tag passed to every ZZTrace call in this class.
		/// </summary>
		private const string ZFILE_NAME = "UID02117AC";
		private const string IXLELIN_EDITION     = "MIN" ;

		/// <summary>
		/// Shared by OnRetrieve and OnUserDef, so values set in one call stay on this instance.
		/// </summary>
		private XEventArgs _XEventArgs = new XEventArgs();
		private UID02117AM _UID02117AM = new UID02117AM();
		private WebLookup objWebLookup = new WebLookup();
		private WebOption objWebOption = new WebOption();
		private WebCellsPanel oWebWxfPanel = new WebCellsPanel();
		private ZZCaptions _Captions = new ZZCaptions();
		private UID02117AV _UID02117AV = new UID02117AV();

		public UID02117AUI() {}

		/// <summary>
		/// Prepares the entity according to cDefined_Code and then calls Retrieves. The result
		/// replaces the view's entity only if its status is "Verified".
		/// </summary>
		public override void OnRetrieve(string cDefined_Code)
		{
			_XEventArgs.UDEF_CODE = cDefined_Code;
			UID02117AE oUID02117AE = _UID02117AV.Entity;

			// LOOKUP has three cases keyed on ZZWebOption: empty, the ZZLOOKUP_ANY_COLUMN marker,
			// or a single column name that is passed through. In each case the lookup text and
			// column choice are saved in ZZPanels, where ACTIVETAB can read them back.
			if(cDefined_Code == "LOOKUP")
			{
				if(_UID02117AV.ZZWebOption != "")
				{
					if(_UID02117AV.ZZWebOption != "ZZLOOKUP_ANY_COLUMN")
					{
						_XEventArgs.Data["LOOKUP_DATA"] = _UID02117AV.ZZLookup;
						_XEventArgs.Data["LOOKUP_COLUMN_NAME"] = _UID02117AV.ZZWebOption;

						_UID02117AV.ZZPanels["UID02117A", "lookup"] = _UID02117AV.ZZLookup;
						_UID02117AV.ZZPanels["UID02117A", "column"] = _UID02117AV.ZZWebOption;
					}
					else
					{
						// Each column is prefixed with ';', giving
						// ";SVIATBM.SVIA_CODE;SVIATBM.SVIA_NAME01". The panel stores the marker
						// rather than this list, so a restored option comes back to this branch.
						string cColumnName = "";
                        cColumnName += ";SVIATBM.SVIA_CODE";
                        cColumnName += ";SVIATBM.SVIA_NAME01";

						_XEventArgs.Data["LOOKUP_DATA"] = _UID02117AV.ZZLookup;
						_XEventArgs.Data["LOOKUP_COLUMN_NAME"] = cColumnName;

						_UID02117AV.ZZPanels["UID02117A", "lookup"] = _UID02117AV.ZZLookup;
						_UID02117AV.ZZPanels["UID02117A", "column"] = "ZZLOOKUP_ANY_COLUMN";
					}
				}
				else
				{
                    // An empty option searches the SVIA_CODE column, but the panel stores the
                    // empty option itself.
                    _XEventArgs.Data["LOOKUP_DATA"] = _UID02117AV.ZZLookup;
                    _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = "SVIA_CODE";

					_UID02117AV.ZZPanels["UID02117A", "lookup"] = _UID02117AV.ZZLookup;
					_UID02117AV.ZZPanels["UID02117A", "column"] = _UID02117AV.ZZWebOption;
				}

			}
			else
			if(cDefined_Code == "PICKUP")
			{
				// Splits ZZEventOpts on '|' into key=value pairs with Base64 decoding enabled.
				// Only the SVIA_CODE key is copied onto the entity.
				Spliter oSpliter = new Spliter(_UID02117AV.ZZEventOpts);
				oSpliter.Separator = '|';
				oSpliter.Separatorb = '=';
				oSpliter.DecodeBase64 = true;
				oSpliter.Split();

				oUID02117AE.SVIA_CODE = oSpliter["SVIA_CODE"];
			}
			else
			if(cDefined_Code == "ACTIVETAB")
			{
				// Restores the lookup, column, stage, view status and key saved under "UID02117A".
				// The key is read from "XSVIA_CODE".
				_UID02117AV.ZZLookup = _UID02117AV.ZZPanels["UID02117A", "lookup"];
				_UID02117AV.ZZWebOption = _UID02117AV.ZZPanels["UID02117A", "column"];
				_UID02117AV.ZZEventStage = _UID02117AV.ZZPanels["UID02117A", "stage"];

				oWebWxfPanel.VIEW_STATUS = _UID02117AV.ZZPanels.getVContexts("UID02117A", "view_status");

				oUID02117AE.SVIA_CODE = _UID02117AV.ZZPanels["UID02117A", "XSVIA_CODE"];
			}

			ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE1 ");
			// Any other code, such as "NEXT" from OnDelete, reaches this call with the view's
			// entity unchanged.
			oUID02117AE = _UID02117AM.Retrieves(_XEventArgs, oUID02117AE);
			ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oUID02117AE.DATA_STATUS_CODE);

			foreach(LogisticException ex in oUID02117AE.Exceptions)
			{
				ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + ex.Name + " - " + ex.Logistic + " - " + ex.Refx);
			}
			ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oUID02117AE.Exceptions.Count);
			ZZTrace.Debug(ZFILE_NAME, oUID02117AE.SVIA_CODE);

			// Both branches apply the same rule. A non-verified result leaves the view's previous
			// entity in place.
			if(cDefined_Code == "LOOKUP")
			{
				if(oUID02117AE.DATA_STATUS_CODE == "Verified")
				{
					_UID02117AV.Entity = oUID02117AE;
					_UID02117AV.ZZVIEW_STATUS_CODE = _UID02117AV.ZZEventStatus;
					_UID02117AV.ZZVIEW_STAGEU_CODE = _UID02117AV.ZZEventStage;

				}
			}
			else
			{
				if(oUID02117AE.DATA_STATUS_CODE == "Verified")
				{
					_UID02117AV.Entity = oUID02117AE;
					_UID02117AV.ZZVIEW_STATUS_CODE = _UID02117AV.ZZEventStatus;
					_UID02117AV.ZZVIEW_STAGEU_CODE = _UID02117AV.ZZEventStage;

				}
			}
			// Copied even when the status was not "Verified", so errors are still shown.
			_UID02117AV.Exceptions = oUID02117AE.Exceptions;
		}

		public override void OnDefault()
		{
			UID02117AE oUID02117AE = _UID02117AM.Default(_UID02117AV.Entity);

			if(oUID02117AE.Exceptions.Count == 0)
			{
				// Committed only when the model reported no exceptions, before the view is
				// updated.
				base.Trans.Commit();
				_UID02117AV.Entity = oUID02117AE;
				_UID02117AV.ZZVIEW_STATUS_CODE = _UID02117AV.ZZEventStatus;
				_UID02117AV.ZZVIEW_STAGEU_CODE = _UID02117AV.ZZEventStage;
			}

			_UID02117AV.Exceptions = oUID02117AE.Exceptions;
		}

		public override void OnUpdate()
		{
			// Same pattern as OnAddNew: trace the status and exceptions, then commit and update
			// the view only if the list is empty.
			UID02117AE oUID02117AE = _UID02117AM.Update(_UID02117AV.Entity);
			ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oUID02117AE.DATA_STATUS_CODE);

			foreach(LogisticException ex in oUID02117AE.Exceptions)
			{
				ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + ex.Name + " - " + ex.Logistic + " - " + ex.Refx);
			}
			ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oUID02117AE.Exceptions.Count);

			if(oUID02117AE.Exceptions.Count == 0)
			{
				base.Trans.Commit();
				_UID02117AV.Entity = oUID02117AE;
				_UID02117AV.ZZVIEW_STATUS_CODE = _UID02117AV.ZZEventStatus;
				_UID02117AV.ZZVIEW_STAGEU_CODE = _UID02117AV.ZZEventStage;
			}

			_UID02117AV.Exceptions = oUID02117AE.Exceptions;
		}

		public override void OnAddNew()
		{
			UID02117AE oUID02117AE = _UID02117AM.AddNew(_UID02117AV.Entity);
			ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oUID02117AE.DATA_STATUS_CODE);

			foreach(LogisticException ex in oUID02117AE.Exceptions)
			{
				ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + ex.Name + " - " + ex.Logistic + " - " + ex.Refx);
			}
			ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oUID02117AE.Exceptions.Count);

			if(oUID02117AE.Exceptions.Count == 0)
			{
				base.Trans.Commit();
				_UID02117AV.Entity = oUID02117AE;
				_UID02117AV.ZZVIEW_STATUS_CODE = _UID02117AV.ZZEventStatus;
				_UID02117AV.ZZVIEW_STAGEU_CODE = _UID02117AV.ZZEventStage;
			}

			_UID02117AV.Exceptions = oUID02117AE.Exceptions;
		}

		public override void OnDelete()
		{
			// After a successful delete, OnRetrieve("NEXT") reloads the view, and the status codes
			// are then set again.
			UID02117AE oUID02117AE = _UID02117AM.Delete(_UID02117AV.Entity);

			if(oUID02117AE.Exceptions.Count == 0)
			{
				base.Trans.Commit();
				OnRetrieve("NEXT");
				_UID02117AV.ZZVIEW_STATUS_CODE = _UID02117AV.ZZEventStatus;
				_UID02117AV.ZZVIEW_STAGEU_CODE = _UID02117AV.ZZEventStage;
			}

			_UID02117AV.Exceptions = oUID02117AE.Exceptions;
		}

		/// <summary>
		/// Fills the shared args with the action, defined code, current view status and sender.
		/// Unlike the other handlers, it never commits.
		/// </summary>
		public override void OnUserDef(string cAction_Code, string cDefined_Code)
		{
			_XEventArgs.UDEF_CODE = cDefined_Code;
			_XEventArgs.Events    = cAction_Code;
			_XEventArgs.STATUS_CODE = _UID02117AV.ZZVIEW_STATUS_CODE;
			_XEventArgs.Sender = "UID02117A";

			UID02117AE oUID02117AE = _UID02117AM.UserDefine(_XEventArgs, _UID02117AV.Entity);

			if(oUID02117AE.Exceptions.Count == 0)
			{
				_UID02117AV.Entity = oUID02117AE;
				_UID02117AV.ZZVIEW_STATUS_CODE = _UID02117AV.ZZEventStatus;
				_UID02117AV.ZZVIEW_STAGEU_CODE = _UID02117AV.ZZEventStage;

				ZZTrace.Debug(ZFILE_NAME, cAction_Code + "," + cDefined_Code);
			}
			_UID02117AV.Exceptions = oUID02117AE.Exceptions;
		}

		public override void Process()
		{
			try
			{
				// A new writeable context is opened on each call, using the DbName that OnInit
				// set.
				Trans = new StreamContext(DbName);
				Trans.Writeable = true;

				// The model gets the transaction and ZZLiveBlock before Initialize runs.
				_UID02117AM.Trans = Trans;
				_UID02117AM.ZZLiveBlock = _UID02117AV.ZZLiveBlock;
				_UID02117AM.Initialize();

				base.Process();
				ZZTrace.Debug(ZFILE_NAME, "Process");
			}
			catch(LogisticException leo)
			{
				// Logistic errors are added to the view so they are displayed. A failing rollback
				// is only logged.
				_UID02117AV.Exceptions.Add(leo);
				ZZTrace.Error(ZFILE_NAME, leo);

				try
				{
					Trans.RollBack();
				}
				catch(Exception ex)
				{
					ZZTrace.Error(ZFILE_NAME, ex);
				}
			}
			catch(Exception ex)
			{
				// Other exceptions are only logged and are not shown in the view. Rollback
				// failures here are ignored.
				ZZTrace.Error(ZFILE_NAME, ex);

				try
				{
					Trans.RollBack();
				} 
				catch(Exception) 
				{}
			}
			finally
			{
				// Runs on every path, so the context is closed even after a rollback.
				Trans.Close();
				ZZTrace.Debug(ZFILE_NAME, "Finally");
			}
		}

		public override void OnInit(HttpContext objHttpContext)
		{
			// The view is initialised from the HTTP context first, because the values below are
			// read from it. setValue runs last.
			_UID02117AV.OnInit(objHttpContext);
			DbName = _UID02117AV.DbName;

			ZZEventArgs = _UID02117AV.ZZEventArgs;
			ZZVIEW_STATUS_CODE = _UID02117AV.ZZVIEW_STATUS_CODE;

			_UID02117AM.ZZLOGON_ID = _UID02117AV.ZZLOGON_ID;
			_UID02117AV.setValue();
		}

		public override void Render(HtmlTextWriter objTextWriter)
		{
			// getValue runs before the view renders.
			_UID02117AV.getValue();
			_UID02117AV.Render(objTextWriter);
		}

	}
}
