/*
 * Builds one web screen: an entry form for SVIA_CODE and SVIA_NAME01, plus extra fields listed by
 * ZFFCDF, an optional block of audit captions, a lookup search box and a paged grid, all hosted in
 * one Window. OnInit must run first: it copies request status into the string properties, opens
 * the StreamContext that every helper shares, and wires every control into oXForm and oWindow.
 * setValue copies control text into the entity and getValue copies the entity back to the
 * controls. Render then builds the toolbar, pushes view status and stage into the window and grid,
 * applies any lookup filter and writes the HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

using System.Web.UI;

using Dot.StreamObject;
using Dot.StreamObject.Base;
using Dot.StreamObject.Extensions;
using Ixlelin.Framework.Util;
using Ixlelin.Framework;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Business;

namespace Ixlelin.UserPanel
{
	public class UID02117AV
	{
		/// <summary>
		/// Tag passed to every ZZTrace call in this class.
		/// </summary>
		private const string ZFILE_NAME = "UID02117AV";
		/// <summary>
		/// Handed to the grid panel as ZZMUKI_EDITION in OnInit.
		/// </summary>
		private const string IXLELIN_EDITION = "MIN";

		/// <summary>
		/// Stays null until OnInit creates it and fills it with every form control.
		/// </summary>
		private Ixlelin.Framework.UI.XForm oXForm;
		/// <summary>
		/// Created in OnInit from DbName and handed to every helper; calling Render before OnInit
		/// passes them null.
		/// </summary>
		private StreamContext Trans;

		/// <summary>
		/// Replaced in OnInit by the panels that dbTab loads, so any value set through ZZPanels
		/// before OnInit is lost.
		/// </summary>
		private WebPanels objWebPanels = new Ixlelin.Framework.UI.WebPanels();
		private XEventArgs objXEventArgs = new XEventArgs();
		private ZZDocsPermission _DocsPermission = new ZZDocsPermission();

		/// <summary>
		/// Per-request status store: setValue reads "IsPostBack" from it, OnInit reads the view and
		/// event values, and Render writes the view status and stage back.
		/// </summary>
		private XStatus _STATUS_DATA = new Ixlelin.Framework.UI.XStatus();
		private WebLookup _WebLookup = new Ixlelin.Framework.UI.WebLookup();
		private WebOption _WebOption = new WebOption();
		private Window oWindow = new Ixlelin.Framework.UI.Window();
		private Ixlelin.Framework.UI.WebBTNS objWebBTNS = new Ixlelin.Framework.UI.WebBTNS();
		private WebCellsPanel _WebCellsPanel = new WebCellsPanel();


		/// <summary>
		/// These captions are filled by getValue on every call, but they join the form only when
		/// the logon passes the SECURITY_CODE access check in OnInit.
		/// </summary>
		private WebCaption objSVIATBM_USECURITY_CODE1 = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_USECURITY_CODE2 = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_USECURITY_CODE3 = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_USECURITY_CODE4 = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_USECURITY_CODE5 = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_USECURITY_CODE6 = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_UZADD_DATE = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_UZADD_USER = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_UZCHG_DATE = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_UZCHG_USER = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_USECURITY_RIGHT = new Ixlelin.Framework.UI.WebCaption();
		private WebCaption objSVIATBM_USTAGE_CODE = new Ixlelin.Framework.UI.WebCaption();
		/// <summary>
		/// Hidden directory box, added to the form whatever the access check returns.
		/// </summary>
		private WebHideBox objDATA_VFS_UXDIR_CODE = new Ixlelin.Framework.UI.WebHideBox();
		private WebCaption objSVIATBM_XUID_CODE = new Ixlelin.Framework.UI.WebCaption();
		/// <summary>
		/// Holds every extra-field control OnInit builds, in the order ZZCDF lists them.
		/// </summary>
		private List<AComponent> _ZZCDFElect = new List<AComponent>();

		/// <summary>
		/// Handed to the window in Render so it can show them.
		/// </summary>
		public List<LogisticException> Exceptions = new List<LogisticException>();

		private string _ATVT_CODE = "";
		/// <summary>
		/// Reassigned to the same code at the start of OnInit.
		/// </summary>
		private string UID_CODE = "UID02117A";

		private string _DbName = "";
		/// <summary>
		/// Kept apart from the entity's DATA_STATUS_CODE, which is what Render gives the toolbars.
		/// </summary>
		private string _DATA_STATUS_CODE = "NONE";
		private string _LOGON_LANG = "";
		private string _ZZLiveBlock = "";
		private string _ZZEventOpts = "";
		private string _ZZVIEW_STATUS_CODE = "";
		private string _ZZVIEW_STAGEU_CODE = "";
		private string _ZZEventStatus = "";
		private string _ZZEventStage = "";
		private string _ZZEventArgs = "";
		private string _ZZLOGON_ID = "";
		private XConvert _Convert = new XConvert();
		private ZZCaptions _Captions = new ZZCaptions();
		/// <summary>
		/// The record shown on the screen; a caller can swap it through Entity before getValue or
		/// Render.
		/// </summary>
		private UID02117AE _UID02117AEntity = new UID02117AE();



		private WebTextBox objSVIATBM_SVIA_CODE = new Ixlelin.Framework.UI.WebTextBox();
		private WebTextBox objSVIATBM_SVIA_NAME01 = new Ixlelin.Framework.UI.WebTextBox();


		/// <summary>
		/// Copies form input into the entity. On the first request, when IsPostBack is empty, a
		/// non-empty lnk_SVIATBM_SVIA_CODE request value replaces the typed code: a first load with
		/// "A1" in that value and an empty box gives SVIA_CODE "A1", while a postback keeps the box
		/// text.
		/// </summary>
		public void setValue()
		{
			_UID02117AEntity.SVIA_CODE = _Convert.ToString(objSVIATBM_SVIA_CODE.Text);

			if (_STATUS_DATA["IsPostBack"] == "")
			{
				if (ZZGeneral.XRequest("lnk_SVIATBM_SVIA_CODE") != "")
				{
					_UID02117AEntity.SVIA_CODE = ZZGeneral.XRequest("lnk_SVIATBM_SVIA_CODE");
				}
			}


			_UID02117AEntity.SVIA_NAME01 = _Convert.ToString(objSVIATBM_SVIA_NAME01.Text);
		}

		/// <summary>
		/// Pushes the entity into the controls and stores the code under the panel key XSVIA_CODE;
		/// the audit captions get set even when they were never added to the form.
		/// </summary>
		public void getValue()
		{
			objWebPanels["UID02117A", "XSVIA_CODE"] = _Convert.ToString(_UID02117AEntity.SVIA_CODE);
			objSVIATBM_SVIA_CODE.Text = _Convert.ToString(_UID02117AEntity.SVIA_CODE);
			objSVIATBM_SVIA_NAME01.Text = _Convert.ToString(_UID02117AEntity.SVIA_NAME01);
			objSVIATBM_USECURITY_CODE1.Text = _UID02117AEntity.USECURITY_CODE1;
			objSVIATBM_USECURITY_CODE2.Text = _UID02117AEntity.USECURITY_CODE2;
			objSVIATBM_USECURITY_CODE3.Text = _UID02117AEntity.USECURITY_CODE3;
			objSVIATBM_USECURITY_CODE4.Text = _UID02117AEntity.USECURITY_CODE4;
			objSVIATBM_USECURITY_CODE5.Text = _UID02117AEntity.USECURITY_CODE5;
			objSVIATBM_USECURITY_CODE6.Text = _UID02117AEntity.USECURITY_CODE6;
			objSVIATBM_USECURITY_RIGHT.Text = _UID02117AEntity.USECURITY_RIGHT.ToString();
			objSVIATBM_UZADD_DATE.Text = _UID02117AEntity.UZADD_DATE;
			objSVIATBM_UZADD_USER.Text = _UID02117AEntity.UZADD_USER;
			objSVIATBM_UZCHG_DATE.Text = _UID02117AEntity.UZCHG_DATE;
			objSVIATBM_UZCHG_USER.Text = _UID02117AEntity.UZCHG_USER;
		}

		/// <summary>
		/// Order matters: DbName comes before the StreamContext, ZZLiveBlock is read before the
		/// live-block lookup, captions load before any Caption call, controls go into oXForm before
		/// it joins the window, and oWindow.OnInit runs last, after every part is added.
		/// </summary>
		public void OnInit(HttpContext objHttpContext)
		{
			UID_CODE = "UID02117A";
			DbName = ZZGeneral.DbName();
			_STATUS_DATA.OnInit(objHttpContext);

			_STATUS_DATA["ZZXUID_CODE"] = UID_CODE;
			_STATUS_DATA["ZZUSQL_CODE"] = "QID02117A";
			ZZEventOpts = _STATUS_DATA["ZZEventOpts"];
			ZZLiveBlock = _STATUS_DATA["ZZLiveBlock"];
			LOGON_LANG = _STATUS_DATA["LOGON_LANG"];
			ZZEventStatus = _STATUS_DATA["ZZEventStatus"];
			ZZEventStage = _STATUS_DATA["ZZEventStage"];
			ZZEventArgs = _STATUS_DATA["ZZEventArgs"];
			ZZVIEW_STATUS_CODE = _STATUS_DATA["ZZVIEW_STATUS_CODE"];
			ZZVIEW_STAGEU_CODE = _STATUS_DATA["ZZVIEW_STAGEU_CODE"];
			Trans = new StreamContext(DbName);

			ZZTrace.Debug(ZFILE_NAME, "...123456..." + "---" + ZZLiveBlock);
			XLiveManagement objXLiveManagement = XLiveManagement.getInstance();
			objXLiveManagement.DbName = DbName;
			// The logon id comes from the live block named in the status data; the SECURITY_CODE
			// access check below depends on it.
			ZZLOGON_ID = objXLiveManagement[ZZLiveBlock].getValue("LOGON_ID");
			// The language falls back to the live block only when the status data has none.
			if (LOGON_LANG == "")
				LOGON_LANG = objXLiveManagement[ZZLiveBlock].getValue("LOGON_LANG");

			_Convert.ZZLiveBlock = ZZLiveBlock;
			_Convert.Trans = Trans;
			_Captions = new ZZCaptions();
			_Captions.DbName = DbName;
			_DocsPermission.Trans = Trans;

			// The panels that dbTab loads for this UID_CODE replace objWebPanels and are attached
			// to the window.
			dbTab objdbTab = new dbTab();
			objdbTab.UID_CODE = UID_CODE;
			objdbTab.Trans = Trans;
			objdbTab.Create();
			objWebPanels = objdbTab.Panels;

			oWindow.AddPanels(objWebPanels);
			oWindow.Trans = Trans;
			oWindow.ZZLiveBlock = ZZLiveBlock;
			oWindow.LOGON_LANG = LOGON_LANG;

			ZZSetting _ZZSetting = new ZZSetting();
			_ZZSetting.Trans = Trans;

			_Captions.LoadCaption();

			_WebOption.Name = "Txt_Quick_Field";
			_WebOption.STATUS_CODE = "VIEW";
			_WebOption.VIEW_STATUS_CODE = "VIEW";
			// When the ZZLOOKUP_ANY_COLUMN setting is true, the "any column" choice is added first
			// and the option control's STATUS_CODE and VIEW_STAGEU_CODE become HIDDEN.
			bool IsLookUpAny = _ZZSetting.getBoolean("ZZLOOKUP_ANY_COLUMN", "YES");
			if (IsLookUpAny)
			{
				_WebOption.Add("ZZLOOKUP_ANY_COLUMN", _Captions.Caption(UID_CODE, "lbl_ZZLOOKUP_ANY_COLUMN"));

				_WebOption.STATUS_CODE = "HIDDEN";
				_WebOption.VIEW_STAGEU_CODE = "HIDDEN";
			}
			// Option keys are table.column names, so Render can pass a chosen key straight to
			// AddXWhereClause.
			_WebOption.Add("SVIATBM.SVIA_CODE", _Captions.Caption(UID_CODE, "lbl_SVIA_CODE"));
			_WebOption.Add("SVIATBM.SVIA_NAME01", _Captions.Caption(UID_CODE, "lbl_SVIA_NAME01"));

			_WebLookup.UGET_CODE = "QDD02117A";
			_WebLookup.Trans = Trans;
			_WebLookup.DbName = DbName;
			_WebLookup.XWebOption = _WebOption;
			oWindow.AddLookUp(_WebLookup);

			XOption _XOption = new XOption();
			_XOption.UID_CODE = UID_CODE;
			_XOption.Trans = Trans;

			XDepend _XDepend = new XDepend();
			_XDepend.UID_CODE = UID_CODE;
			_XDepend.Trans = Trans;

			ZZCDF _ZZCDF = new ZZCDF();
			_ZZCDF.UID_CODE = UID_CODE;
			_ZZCDF.Trans = Trans;


			oXForm = new XForm();
			oXForm.UID_CODE = UID_CODE;
			oXForm.DbName = DbName;

			// The code box is length 8 and has STATUS_CODE "ADDNEW" only, while the name box below
			// allows "ADDNEW,UPDATE". Index values are 102000 here, 102002 for the hidden
			// directory box and 103000 for the name box.
			objSVIATBM_SVIA_CODE.Name = "Txt_SVIATBM_SVIA_CODE";
			objSVIATBM_SVIA_CODE.OnBlurEvents = "";
			objSVIATBM_SVIA_CODE.Length = 8;
			objSVIATBM_SVIA_CODE.Height = 0;
			objSVIATBM_SVIA_CODE.Decimal_Point = 0;
			objSVIATBM_SVIA_CODE.STATUS_CODE = "ADDNEW";
			objSVIATBM_SVIA_CODE.Compulsory = true;
			objSVIATBM_SVIA_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_SVIA_CODE");
			objSVIATBM_SVIA_CODE.COLSPAN = 1;
			objSVIATBM_SVIA_CODE.ROWSPAN = 1;
			objSVIATBM_SVIA_CODE.Index = 102000;
			objSVIATBM_SVIA_CODE.NEW_LINE = true;
			objSVIATBM_SVIA_CODE.NEW_CELL = true;
			objSVIATBM_SVIA_CODE.LINE_REVEAL = false;
			oXForm.AddObject(objSVIATBM_SVIA_CODE);

			objSVIATBM_SVIA_NAME01.Name = "Txt_SVIATBM_SVIA_NAME01";
			objSVIATBM_SVIA_NAME01.OnBlurEvents = "";
			objSVIATBM_SVIA_NAME01.Length = 40;
			objSVIATBM_SVIA_NAME01.Height = 0;
			objSVIATBM_SVIA_NAME01.Decimal_Point = 0;
			objSVIATBM_SVIA_NAME01.STATUS_CODE = "ADDNEW,UPDATE";
			objSVIATBM_SVIA_NAME01.Compulsory = true;
			objSVIATBM_SVIA_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_SVIA_NAME01");
			objSVIATBM_SVIA_NAME01.COLSPAN = 1;
			objSVIATBM_SVIA_NAME01.ROWSPAN = 1;
			objSVIATBM_SVIA_NAME01.Index = 103000;
			objSVIATBM_SVIA_NAME01.NEW_LINE = true;
			objSVIATBM_SVIA_NAME01.NEW_CELL = true;
			objSVIATBM_SVIA_NAME01.LINE_REVEAL = false;
			oXForm.AddObject(objSVIATBM_SVIA_NAME01);

			AComponent objCDF;
			// Process must run before ZZCDFS is read.
			_ZZCDF.Process();

			// CDF_TP_CODE picks the control: "D" a date box, "L" a check box, "N" a float box, any
			// other value a text box. A row with CDF_CODE "X1", type "N" and COLUMN_NULLABLE false
			// becomes a compulsory WebFloatBox named Txt_CDF_X1.
			foreach (VContexts objContexts in _ZZCDF.ZZCDFS)
			{
				if (objContexts.getValue("CDF_TP_CODE") == "D")
					objCDF = new Ixlelin.Framework.UI.WebDateBox();
				else if (objContexts.getValue("CDF_TP_CODE") == "L")
					objCDF = new Ixlelin.Framework.UI.WebCheckBox();
				else if (objContexts.getValue("CDF_TP_CODE") == "N")
					objCDF = new Ixlelin.Framework.UI.WebFloatBox();
				else
					objCDF = new Ixlelin.Framework.UI.WebTextBox();

				objCDF.Name = "Txt_CDF_" + objContexts.getValue("CDF_CODE");
				objCDF.Length = objContexts.getInteger("CDF_LENGTH");
				objCDF.Height = 1;
				objCDF.Decimal_Point = objContexts.getInteger("DECIMAL_POINT");
				objCDF.STATUS_CODE = objContexts.getValue("STATUS_CODE");
				objCDF.Compulsory = !objContexts.getBoolean("COLUMN_NULLABLE");
				// The caption comes from LABEL_ID when that is set, and from CDF_NAME01 when it is
				// empty.
				if (objContexts.getValue("LABEL_ID") != "")
					objCDF.Caption = _Captions.Caption(UID_CODE, objContexts.getValue("LABEL_ID"));
				else
					objCDF.Caption = objContexts.getValue("CDF_NAME01");
				objCDF.COLSPAN = 1;
				objCDF.ROWSPAN = 1;
				// Extra fields take their Index from ORDINAL rather than from the fixed values
				// used above.
				objCDF.Index = objContexts.getInteger("ORDINAL");
				objCDF.NEW_LINE = true;
				objCDF.NEW_CELL = true;
				objCDF.LINE_REVEAL = false;

				_ZZCDFElect.Add(objCDF);

				oXForm.AddObject(objCDF);
			}

			// The audit captions go in through AuthObject rather than AddObject, and only when the
			// access check passes; a caption with NEW_LINE true starts a line, and the one added
			// after it is set no NEW_LINE here.
			if (_DocsPermission.AccessRight(UID_CODE, ZZLOGON_ID, "SECURITY_CODE"))
			{
				objSVIATBM_USECURITY_CODE1.NEW_LINE = true;
				objSVIATBM_USECURITY_CODE1.Name = "Txt_SVIATBM_USECURITY_CODE1";
				objSVIATBM_USECURITY_CODE1.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE1");
				oXForm.AuthObject(objSVIATBM_USECURITY_CODE1);
				objSVIATBM_USECURITY_CODE2.Name = "Txt_SVIATBM_USECURITY_CODE2";
				objSVIATBM_USECURITY_CODE2.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE2");
				oXForm.AuthObject(objSVIATBM_USECURITY_CODE2);
				objSVIATBM_USECURITY_CODE3.NEW_LINE = true;
				objSVIATBM_USECURITY_CODE3.Name = "Txt_SVIATBM_USECURITY_CODE3";
				objSVIATBM_USECURITY_CODE3.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE3");
				oXForm.AuthObject(objSVIATBM_USECURITY_CODE3);
				objSVIATBM_USECURITY_CODE4.Name = "Txt_SVIATBM_USECURITY_CODE4";
				objSVIATBM_USECURITY_CODE4.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE4");
				oXForm.AuthObject(objSVIATBM_USECURITY_CODE4);
				objSVIATBM_USECURITY_CODE5.NEW_LINE = true;
				objSVIATBM_USECURITY_CODE5.Name = "Txt_SVIATBM_USECURITY_CODE5";
				objSVIATBM_USECURITY_CODE5.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE5");
				oXForm.AuthObject(objSVIATBM_USECURITY_CODE5);
				objSVIATBM_USECURITY_CODE6.Name = "Txt_SVIATBM_USECURITY_CODE6";
				objSVIATBM_USECURITY_CODE6.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE6");
				oXForm.AuthObject(objSVIATBM_USECURITY_CODE6);
				objSVIATBM_USECURITY_RIGHT.NEW_LINE = true;
				objSVIATBM_USECURITY_RIGHT.Name = "Txt_SVIATBM_USECURITY_RIGHT";
				objSVIATBM_USECURITY_RIGHT.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_RIGHT");
				oXForm.AuthObject(objSVIATBM_USECURITY_RIGHT);
				objSVIATBM_USTAGE_CODE.NEW_LINE = false;
				objSVIATBM_USTAGE_CODE.Name = "Txt_SVIATBM_USTAGE_CODE";
				objSVIATBM_USTAGE_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_USTAGE_CODE");
				oXForm.AuthObject(objSVIATBM_USTAGE_CODE);
				objSVIATBM_UZADD_DATE.NEW_LINE = true;
				objSVIATBM_UZADD_DATE.Name = "Txt_SVIATBM_UZADD_DATE";
				objSVIATBM_UZADD_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_DATE");
				oXForm.AuthObject(objSVIATBM_UZADD_DATE);
				objSVIATBM_UZADD_USER.Name = "Txt_SVIATBM_UZADD_USER";
				objSVIATBM_UZADD_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_USER");
				oXForm.AuthObject(objSVIATBM_UZADD_USER);
				objSVIATBM_UZCHG_DATE.NEW_LINE = true;
				objSVIATBM_UZCHG_DATE.Name = "Txt_SVIATBM_UZCHG_DATE";
				objSVIATBM_UZCHG_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_DATE");
				oXForm.AuthObject(objSVIATBM_UZCHG_DATE);
				objSVIATBM_UZCHG_USER.Name = "Txt_SVIATBM_UZCHG_USER";
				objSVIATBM_UZCHG_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_USER");
				oXForm.AuthObject(objSVIATBM_UZCHG_USER);
			}

			// Added for every user with STATUS_CODE HIDDEN.
			objDATA_VFS_UXDIR_CODE.Name = "Txt_DATA_VFS_UXDIR_CODE";
			objDATA_VFS_UXDIR_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_UXDIR_CODE");
			objDATA_VFS_UXDIR_CODE.NEW_CELL = true;
			objDATA_VFS_UXDIR_CODE.NEW_LINE = true;
			objDATA_VFS_UXDIR_CODE.Index = 102002;
			objDATA_VFS_UXDIR_CODE.STATUS_CODE = "HIDDEN";
			oXForm.AddObject(objDATA_VFS_UXDIR_CODE);
			// Fixed text caption, added through AuthObject outside the access check.
			objSVIATBM_XUID_CODE.NEW_LINE = true;
			objSVIATBM_XUID_CODE.Name = "Txt_SVIATBM_XUID_CODE";
			objSVIATBM_XUID_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_XUID_CODE");
			objSVIATBM_XUID_CODE.Text = "UID02117A";
			oXForm.AuthObject(objSVIATBM_XUID_CODE);
			_Captions.Caption(UID_CODE, "lbl_XUID_CODE");

			// Dependencies are processed and attached after every control is on the form.
			_XDepend.Process();
			oXForm.AddXDepend(_XDepend.Depends);

			oWindow.AddWebForm(oXForm);

			// The grid runs its own OnInit before the USQL_CODE check and is added to the window
			// only when that code is non-empty; it shows 15 rows a page.
			_WebCellsPanel.ZZMUKI_EDITION = IXLELIN_EDITION;
			_WebCellsPanel.Name = "Wxf";
			_WebCellsPanel.UID_CODE = UID_CODE;
			_WebCellsPanel.USQL_CODE = "QID02117A";
			_WebCellsPanel.STATUS_CODE = "VIEW";
			_WebCellsPanel.IsRender = true;
			_WebCellsPanel.DbName = DbName;
			_WebCellsPanel.PageSize = 15;
			_WebCellsPanel.OnInit(objHttpContext);
			_WebCellsPanel.WxfLook_Up = true;
			if (_WebCellsPanel.USQL_CODE != "")
			{
				oWindow.AddWxfPanel(_WebCellsPanel);
			}

			oWindow.DbName = DbName;
			// Runs after the form, lookup, panels and grid are all attached.
			oWindow.OnInit(objHttpContext);
		}

		/// <summary>
		/// Needs OnInit first, and should follow getValue so the controls hold the entity's data.
		/// Writes view status and stage into the panels, window, status store and grid before the
		/// window renders.
		/// </summary>
		public void Render(HtmlTextWriter objTextWriter)
		{
			objWebPanels.setValue("UID02117A", "view_status", _WebCellsPanel.VIEW_STATUS);
			objWebPanels["UID02117A", "stage"] = ZZVIEW_STAGEU_CODE;

			// The BASIC button set, built against the entity's DATA_STATUS_CODE, becomes the
			// window toolbar.
			dbToolbar objdbToolbar = new dbToolbar();
			objdbToolbar.BTNS_CODE = "BASIC;";
			objdbToolbar.UID_CODE = UID_CODE;
			objdbToolbar.Trans = Trans;
			objdbToolbar.DATA_STATUS_CODE = _UID02117AEntity.DATA_STATUS_CODE;
			objdbToolbar.Process();
			objWebBTNS = objdbToolbar.XWebBTNS;

			// Two ZZBTNS passes process the FUNS and PRINT button classes against the entity's
			// DATA_STATUS_CODE; the PRINT pass also gets the view stage.
			ZZBTNS objZZBTNS = new ZZBTNS();
			objZZBTNS.BTNS_CODE = "UID02117A_FUNS;Basic_VFS";
			objZZBTNS.UID_CODE = UID_CODE;
			objZZBTNS.BTN_CLASS_CODE = "FUNS";
			objZZBTNS.Trans = Trans;
			objZZBTNS.DATA_STATUS_CODE = _UID02117AEntity.DATA_STATUS_CODE;
			objZZBTNS.Process();
			if (objZZBTNS.BTNS != null)
			{
			}

			objZZBTNS = new ZZBTNS();
			objZZBTNS.BTNS_CODE = "ADVANCE;UID02117A";
			objZZBTNS.UID_CODE = UID_CODE;
			objZZBTNS.BTN_CLASS_CODE = "PRINT";
			objZZBTNS.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
			objZZBTNS.Trans = Trans;
			objZZBTNS.DATA_STATUS_CODE = _UID02117AEntity.DATA_STATUS_CODE;
			objZZBTNS.Process();
			if (objZZBTNS.BTNS != null)
			{
			}

			oWindow.AddToolBar(objWebBTNS);

			objSVIATBM_USTAGE_CODE.Text = ZZVIEW_STAGEU_CODE;

			// Written back so the next request's OnInit reads the same view status and stage.
			_STATUS_DATA["ZZVIEW_STATUS_CODE"] = ZZVIEW_STATUS_CODE;
			_STATUS_DATA["ZZVIEW_STAGEU_CODE"] = ZZVIEW_STAGEU_CODE;
			oWindow.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
			oWindow.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;

			_WebCellsPanel.Trans = Trans;
			_WebCellsPanel.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
			_WebCellsPanel.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
			_WebCellsPanel.ZZEventArgs = ZZEventArgs;
			// The grid gets the entity's PK_DATA as its pointer value.
			_WebCellsPanel.Pointer_Value = _UID02117AEntity.PK_DATA;

			if (_WebCellsPanel.USQL_CODE != "")
			{
				// A filter is added only when both the chosen option and the search text are
				// non-empty. Option text holding ";" is passed as a column list, and exactly
				// "ZZLOOKUP_ANY_COLUMN" expands to the two columns. Any other text is one column:
				// option "SVIATBM.SVIA_NAME01" with text "abc" gives AddXWhereClause("",
				// "SVIATBM.SVIA_NAME01", "abc").
				if (_WebOption.Text != "" && _WebLookup.Text != "")
				{
					// Each column is prefixed with ";", giving
					// ";SVIATBM.SVIA_CODE;SVIATBM.SVIA_NAME01".
					string cColumnName = "";
					cColumnName += ";" + "SVIATBM.SVIA_CODE";
					cColumnName += ";" + "SVIATBM.SVIA_NAME01";

					ZZTrace.Error(ZFILE_NAME, "lookup_xxxxxx" + _WebOption.Text);
					if (_WebOption.Text.IndexOf(";") >= 0)
					{
						_WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", _WebOption.Text, _WebLookup.Text);
					}
					else if (_WebOption.Text == "ZZLOOKUP_ANY_COLUMN")
					{
						_WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", cColumnName, _WebLookup.Text);
					}
					else
					{
						_WebCellsPanel.AddXWhereClause("", _WebOption.Text, _WebLookup.Text);
					}
				}
			}
			// Runs after any where clause has been added.
			_WebCellsPanel.Process();

			// The window renders last, with the status store, exceptions and transaction set just
			// before.
			oWindow.WindowsStatus = _STATUS_DATA;
			oWindow.UID_CODE = "UID02117A";
			oWindow.Template = "";
			oWindow.Trans = Trans;
			oWindow.Exceptions = Exceptions;
			oWindow.Render(objTextWriter);
		}

		/// <summary>
		/// Render reads DATA_STATUS_CODE and PK_DATA from this entity, and getValue and setValue
		/// work on it.
		/// </summary>
		public UID02117AE Entity
		{
			set { _UID02117AEntity = value; }
			get
			{
				return _UID02117AEntity;
			}
		}

		/// <summary>
		/// Search text that Render checks before adding a grid filter.
		/// </summary>
		public string ZZLookup
		{
			set { _WebLookup.Text = value; }
			get
			{
				return _WebLookup.Text;
			}
		}

		/// <summary>
		/// Chosen search column or column list that Render uses to build the filter.
		/// </summary>
		public string ZZWebOption
		{
			set { _WebOption.Text = value; }
			get
			{
				return _WebOption.Text;
			}
		}

		/// <summary>
		/// OnInit overwrites this with the panels that dbTab loads.
		/// </summary>
		public WebPanels ZZPanels
		{
			set { objWebPanels = value; }
			get
			{
				return objWebPanels;
			}
		}


		/// <summary>
		/// OnInit overwrites this with ZZGeneral.DbName() before opening the transaction.
		/// </summary>
		public string DbName
		{
			set { _DbName = value; }
			get { return _DbName; }
		}

		/// <summary>
		/// OnInit reloads this and most of the status properties below from the status store, so
		/// values set before OnInit are lost.
		/// </summary>
		public string ZZLiveBlock
		{
			get { return _ZZLiveBlock; }
			set { _ZZLiveBlock = value; }
		}

		/// <summary>
		/// Filled in OnInit from the live block and used for the SECURITY_CODE access check.
		/// </summary>
		public string ZZLOGON_ID
		{
			get { return _ZZLOGON_ID; }
			set { _ZZLOGON_ID = value; }
		}

		public string ZZEventOpts
		{
			get { return _ZZEventOpts; }
			set { _ZZEventOpts = value; }
		}
		/// <summary>
		/// Render writes this value back to the status store, window and grid.
		/// </summary>
		public string ZZVIEW_STATUS_CODE
		{
			get { return _ZZVIEW_STATUS_CODE; }
			set { _ZZVIEW_STATUS_CODE = value; }
		}
		/// <summary>
		/// Render shows this in the stage caption and passes it to the PRINT buttons, the panels,
		/// window and grid.
		/// </summary>
		public string ZZVIEW_STAGEU_CODE
		{
			get { return _ZZVIEW_STAGEU_CODE; }
			set { _ZZVIEW_STAGEU_CODE = value; }
		}

		public string ZZEventStatus
		{
			get { return _ZZEventStatus; }
			set { _ZZEventStatus = value; }
		}

		public string ZZEventStage
		{
			get { return _ZZEventStage; }
			set { _ZZEventStage = value; }
		}

		/// <summary>
		/// Handed to the grid in Render.
		/// </summary>
		public string ZZEventArgs
		{
			get { return _ZZEventArgs; }
			set { _ZZEventArgs = value; }
		}

		/// <summary>
		/// Falls back to the live block's language in OnInit when the status store has none.
		/// </summary>
		public string LOGON_LANG
		{
			get { return _LOGON_LANG; }
			set { _LOGON_LANG = value; }
		}

		/// <summary>
		/// Only stored here; nothing in this class reads it.
		/// </summary>
		public string ATVT_CODE
		{
			get { return _ATVT_CODE; }
			set { _ATVT_CODE = value; }
		}

		/// <summary>
		/// This class's own status value, separate from the entity's DATA_STATUS_CODE that Render
		/// uses.
		/// </summary>
		public string DATA_STATUS_CODE
		{
			set { _DATA_STATUS_CODE = value; }
			get { return _DATA_STATUS_CODE; }
		}
	}
}
