/*
 * Implements the business logic for one maintenance screen over the SVIATBM table, keyed by
 * SVIA_CODE with a single name field SVIA_NAME01. Initialize must run first: it hands the
 * inherited transaction and live block to the default, conversion, permission and setting helpers
 * that every later method relies on. Search builds a configured query into a Wxf grid, and
 * Retrieves fetches one record for record-by-record navigation. AddNew, Update and Delete each
 * check a document right, validate the entity and then write through Trans. Results and failures
 * go back to the caller on the same entity, with errors collected in its Exceptions list rather
 * than thrown.
 */
using System;
using System.Collections.Generic;

namespace Ixlelin.UserPanel
{
    public class UID02117AM : Ixlelin.Framework.Business.BLogic
    {
        /// <summary>
        /// Used as the source tag for every ZZTrace.Debug call in Retrieves.
        /// </summary>
        private const string ZFILE_NAME = "UID02117AM";

        private const string IXLELIN_EDITION = "MIN";

        /// <summary>
        /// Shared criteria object that Retrieves, Update and Delete each replace at the start of
        /// their own query, so no query state carries over between calls.
        /// </summary>
        private Dot.StreamObject.CriteriaRetrieve  objRetrieveEntity;

        private List<Dot.StreamObject.EntityObject>  objEntityContainer;

        /// <summary>
        /// Root condition of the current objRetrieveEntity; it is recreated alongside it, and the
        /// permission helpers add their restrictions to it before the query runs.
        /// </summary>
        private Dot.StreamObject.Condition objCondition;

        private Ixlelin.Framework.ZZDefault objDefault = new Ixlelin.Framework.ZZDefault();

        /// <summary>
        /// Data-level permission helper for SVIATBM; it supplies the row filters for reads, updates
        /// and deletes and the security codes stamped on new rows.
        /// </summary>
        private Ixlelin.Framework.ZZDataPermission _DataPermission = new Ixlelin.Framework.ZZDataPermission();

        /// <summary>
        /// Document-level permission helper, checked against screen code UID02117A with ACCESS,
        /// ADDNEW, UPDATE or DELETE at the top of each public data method.
        /// </summary>
        private Ixlelin.Framework.ZZDocsPermission _DocsPermission = new Ixlelin.Framework.ZZDocsPermission();
        
        private Ixlelin.Framework.ZZSetting _Setting = new Ixlelin.Framework.ZZSetting(); 

        private Ixlelin.Framework.Util.XConvert  _Convert = new Ixlelin.Framework.Util.XConvert();
        /// <summary>
        /// Sets the screen code on the defaults helper at construction, before Trans and
        /// ZZLiveBlock are available, so Default can look up values for this screen.
        /// </summary>
        public UID02117AM()
	    {
            this.objDefault.UID_CODE = "UID02117A";
        }
        /// <summary>
        /// Has to run after the base class has set Trans, ZZLiveBlock and ZZLOGON_ID and before any
        /// other method, because the helpers only receive those values here.
        /// </summary>
        public void Initialize ()
        {
            this.objDefault.ZZLiveBlock = this.ZZLiveBlock;
            this.objDefault.Trans = this.Trans;
            this.objDefault.ZZLOGON_ID = this.ZZLOGON_ID; 
            
            this._Convert.ZZLiveBlock = this.ZZLiveBlock; 
            this._Convert.Trans = this.Trans; 
            
            this._DataPermission.ZZLiveBlock = this.ZZLiveBlock; 
            this._DataPermission.Trans = this.Trans; 
            this._DataPermission.TABLE_NAME = "SVIATBM";
            this._DataPermission.ZZLOGON_ID = this.ZZLOGON_ID;
            // Computes the logon user's data rights for SVIATBM once up front; AddNew sets the
            // table name again and recomputes them before reading ACCESS_AUTH.
            this._DataPermission.DataAccessRight();
            

            this._DocsPermission.ZZLiveBlock = this.ZZLiveBlock; 
            this._DocsPermission.Trans = this.Trans; 
            
            this._Setting.ZZLOGON_ID = this.ZZLOGON_ID;
            this._Setting.Trans = this.Trans;


        }
        /// <summary>
        /// Adds one DataMiss exception per missing required field and returns the same instance it
        /// was given, so callers can test Exceptions.Count right afterwards.
        /// </summary>
        public UID02117AE Verify(UID02117AE _Entity)
        {
            // Trims the key in place, so a code made only of spaces is treated as missing by the
            // check below, and the trimmed value is what AddNew and Update later store.
            _Entity.SVIA_CODE = _Entity.SVIA_CODE.Trim();
            if (Dot.StreamObject.Util.IsNullOrEmpty(_Entity.SVIA_CODE))
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataMiss",""));
            }
            if (Dot.StreamObject.Util.IsNullOrEmpty(_Entity.SVIA_NAME01))
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_NAME01","DataMiss",""));
            }
            return _Entity;
        }
        /// <summary>
        /// Returns a new list that holds the same entity instances, each validated in place, in
        /// input order; an empty input gives an empty list.
        /// </summary>
        public List<UID02117AE> Verify(List<UID02117AE> _Entitys)
        {
            List<UID02117AE> _Results = new List<UID02117AE>();
            foreach(UID02117AE _Entity in _Entitys) 
            {
                _Results.Add(Verify(_Entity));
            }
            return _Results;
        }
        /// <summary>
        /// Passes each field's current value to the defaults helper with the field name, which is
        /// keyed to this screen by the UID_CODE set in the constructor, and stores the result back
        /// on the entity.
        /// </summary>
        public UID02117AE Default(UID02117AE _Entity)
        {
            _Entity.SVIA_CODE = this.objDefault.getDefault("SVIA_CODE",_Entity.SVIA_CODE);
            _Entity.SVIA_NAME01 = this.objDefault.getDefault("SVIA_NAME01",_Entity.SVIA_NAME01);
            return _Entity;
        }
        /// <summary>
        /// Same one-by-one pattern as the list overload of Verify; the returned list holds the
        /// input instances after Default has changed them.
        /// </summary>
        public List<UID02117AE> Default(List<UID02117AE> _Entitys)
        {
            List<UID02117AE> _Results = new List<UID02117AE>();
            foreach(UID02117AE _Entity in _Entitys) 
            {
                _Results.Add(Default(_Entity));
            }
            return _Results;
        }
        
        /// <summary>
        /// Runs the screen's configured query QID02117A with up to three caller-supplied filters
        /// and loads every returned row into a Wxf grid, which is placed on the entity.
        /// </summary>
        public UID02117AE Search(Ixlelin.Framework.Business.XEventArgs objEventArgs,UID02117AE _Entity)
        {
            /* Access Right */
            if (!this._DocsPermission.AccessRight("UID02117A",this.ZZLOGON_ID,"ACCESS"))
            {
                // Without the ACCESS right the entity is returned with NotAccessRight and no query
                // runs.
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("UID02117A","NotAccessRight",""));
                return _Entity;
            }
            /* Process */
            Ixlelin.Framework.ZZSQLStatement  objZZSQLStatement = new Ixlelin.Framework.ZZSQLStatement(); 
            objZZSQLStatement.Trans = this.Trans; 
            objZZSQLStatement.UID_CODE = "UID02117A"; 
            objZZSQLStatement.ZZLiveBlock = this.ZZLiveBlock;
            // The statement builder is limited to one more row than the caller's Top, while the
            // row reader below is given Top itself.
            objZZSQLStatement.Restrict = objEventArgs.Top + 1;
            objZZSQLStatement.Process("QID02117A");
            Ixlelin.Framework.ZZQLite objZZQLite = objZZSQLStatement.oZZQLite; 
            // Each filter pairs a type-like key Tn with a value Vn from the event data, for n from
            // 1 to 3; all three pairs are read from objEventArgs.Data.
            objZZQLite.AddXWhereClause("",objEventArgs.Data["T1"],objEventArgs.Data["V1"]);
            objZZQLite.AddXWhereClause("",objEventArgs.Data["T2"],objEventArgs.Data["V2"]);
            objZZQLite.AddXWhereClause("",objEventArgs.Data["T3"],objEventArgs.Data["V3"]);
            // Make has to follow the where clauses so that SQLStatement contains them when it is
            // read below.
            objZZQLite.Make();


            Dot.StreamObject.QueryRows objRows = new Dot.StreamObject.QueryRows(this.Trans);
            objRows.CommandText = objZZQLite.SQLStatement;
            objRows.Top = objEventArgs.Top;
            objRows.Open();
            Dot.StreamObject.Wxf  objWxf = new Dot.StreamObject.Wxf();
            // The grid's columns are declared once, in AttributeMappings order, before any row is
            // added.
            objWxf.XDeclareStart();
            foreach(Dot.StreamObject.AttributeMapping _Attribute in objZZQLite.AttributeMappings) 
            {
                objWxf.XDeclare(_Attribute);
            }
            objWxf.XDeclareFinal();

            Ixlelin.Framework.ZZCOLUMN oZZCOLUMN = new Ixlelin.Framework.ZZCOLUMN();
            oZZCOLUMN.Trans = this.Trans;
            // Built anew for each row: every primary-key column adds one Base64Encoder result of
            // "COLUMN=value", with entries joined by "|". With two key columns the result is the
            // first encoded pair, a bar, then the second encoded pair.
            string pk_data = "";
            while (!objRows.EOF)
            {
                pk_data = "";
                objWxf.AddNew();

                int index = 0;
                foreach (Dot.StreamObject.AttributeMapping _Attribute in objZZQLite.AttributeMappings)
                {
                    // Values are read by position, so the query's column order has to match the
                    // order of AttributeMappings exactly, or values end up under the wrong names.
                    object _Value = objRows[index];
                    objWxf[_Attribute.Name] = _Value;

                    // Loads the column's metadata so that PK_COLUMN_BIT describes this column;
                    // this lookup runs for every column of every row.
                    oZZCOLUMN.getDefault(_Attribute.TableName,_Attribute.ColumnName);
                    if (oZZCOLUMN.PK_COLUMN_BIT)
                    { 
                        if (pk_data != "") 
                        {
                            pk_data += "|"; 
                        }
                        pk_data += Ixlelin.Framework.Util.ZZGeneral.Base64Encoder(_Attribute.ColumnName + "=" + _Value);
                    }
                    index++;
                }

                // The row's key string is stored with the row, so later actions can find the
                // source record from the grid row.
                objWxf.PK_DATA = pk_data;
                objWxf.Update();
                objRows.MoveNext();
            }
            objRows.Close();

            _Entity.Wxf = objWxf;
            return _Entity;
        }
        /// <summary>
        /// Loads at most one SVIATBM record, chosen by the navigation code in UDEF_CODE, and copies
        /// its fields and audit data onto the entity.
        /// </summary>
        public UID02117AE Retrieves(Ixlelin.Framework.Business.XEventArgs objEventArgs,UID02117AE _Entity)
        {
            /* Access Right */
            if (!this._DocsPermission.AccessRight("UID02117A",this.ZZLOGON_ID,"ACCESS"))
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("UID02117A","NotAccessRight",""));
                return _Entity;
            }
            List<UID02117AE> _Container = new List<UID02117AE>();
            /* Process */
            objRetrieveEntity = new Dot.StreamObject.CriteriaRetrieve(typeof(Ixlelin.Entity.SVIATBMEntity));
            objRetrieveEntity.Top = objEventArgs.Top;
            this.objCondition = objRetrieveEntity.NewCondition();

            // Sort direction comes from the ZZOrderByAsc setting, read with a default of YES.
            // Every branch orders by SVIA_CODE, and only the first row returned is used.
            bool UZORDERBY_ASC = this._Setting.getBoolean("ZZOrderByAsc","YES");
            string COLUMN_NAME, LOOKUP_DATA,COLUMN_NAME_TOKEN;
            Dot.StreamObject.Condition OR_CONDITION;

            switch (objEventArgs.UDEF_CODE)
            {
                case "FIRST" :
                    objRetrieveEntity.OrderBy("SVIA_CODE",UZORDERBY_ASC);
                    break;
                // Reversing the order makes the first row the last code, so no separate maximum
                // query is needed.
                case "LAST" :
                    objRetrieveEntity.OrderBy("SVIA_CODE",!UZORDERBY_ASC);
                    break;
                // P_DATA, when not empty, is the anchor in place of SVIA_CODE. Ascending, with
                // anchor B and codes A, B and C, the condition is greater than B in ascending
                // order, so the first row is C.
                case "NEXT": 
                    if (_Entity.P_DATA == "") 
                    {
                        if (UZORDERBY_ASC) {
                            this.objCondition.GreaterThan("SVIA_CODE",_Entity.SVIA_CODE);
                        } else {
                            this.objCondition.LessThan("SVIA_CODE",_Entity.SVIA_CODE);
                        }
                    } else {
                        if (UZORDERBY_ASC) {
                            this.objCondition.GreaterThan("SVIA_CODE",_Entity.P_DATA);
                        } else {
                            this.objCondition.LessThan("SVIA_CODE",_Entity.P_DATA);
                        }
                    }
                    this.objRetrieveEntity.OrderBy("SVIA_CODE",UZORDERBY_ASC);
                    break;
                // Mirror of NEXT with the order reversed: ascending from anchor B gives less than
                // B sorted descending, so the first row is A, the nearest smaller code. This
                // branch ignores P_DATA.
                case "PREV":
                    if (UZORDERBY_ASC) {
                        this.objCondition.LessThan("SVIA_CODE",_Entity.SVIA_CODE);
                    } else {
                        this.objCondition.GreaterThan("SVIA_CODE",_Entity.SVIA_CODE);
                    }
                    this.objRetrieveEntity.OrderBy("SVIA_CODE", !UZORDERBY_ASC);
                    break;
                case "CANCEL":
                    objRetrieveEntity.OrderBy("SVIA_CODE",UZORDERBY_ASC);
                    break;
                case "LOOKUP":
                    Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, "...LOOKUP_COLUMN_NAME..." + "[" + objEventArgs.Data["LOOKUP_COLUMN_NAME"]);
                    Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, "...LOOKUP_DATA..." + "[" + objEventArgs.Data["LOOKUP_DATA"]);

                    COLUMN_NAME = objEventArgs.Data["LOOKUP_COLUMN_NAME"];
                    LOOKUP_DATA = objEventArgs.Data["LOOKUP_DATA"];
                    // The appended semicolon makes Split always yield at least two tokens; "A;B"
                    // becomes "A;B;" and splits into "A", "B" and an empty string, and each token
                    // gets an Expression on LOOKUP_DATA.
                    COLUMN_NAME += ";";
                    string[] COLUMN_NAMES = COLUMN_NAME.Split(';');

                    for (int i = 0; i < COLUMN_NAMES.Length; i++)
                    {
                        COLUMN_NAME_TOKEN = COLUMN_NAMES[i];
                        // When the event data has more than one entry, each column's expression
                        // goes into its own sub-condition made by NewCondition; otherwise all
                        // expressions are added to the root condition.
                        if (objEventArgs.Data.Count>1) 
                        {
                            OR_CONDITION = this.objCondition.NewCondition(); 
                            OR_CONDITION.Expression(COLUMN_NAME_TOKEN,LOOKUP_DATA); 
                        } 
                        else 
                        {
                            this.objCondition.Expression(COLUMN_NAME_TOKEN,LOOKUP_DATA);            
                        }
                    }
                    this.objRetrieveEntity.OrderBy("SVIA_CODE",UZORDERBY_ASC);
                    break;
                case "ACTIVETAB":
                    // An empty code adds no filter, so ACTIVETAB and the default branch then
                    // return the first record in sort order.
                    if(_Entity.SVIA_CODE!="")
                    {
                        this.objCondition.Equals("SVIA_CODE",_Entity.SVIA_CODE);
                    } 
                    this.objRetrieveEntity.OrderBy("SVIA_CODE",UZORDERBY_ASC);
                    break;
                default :
                    if(_Entity.SVIA_CODE!="")
                    {
                        this.objCondition.Equals("SVIA_CODE",_Entity.SVIA_CODE);
                    } 
                    this.objRetrieveEntity.OrderBy("SVIA_CODE",UZORDERBY_ASC);
                    break;
            }
            // Data-permission filters are applied to the root condition after the navigation
            // branch is chosen, so every branch is limited to rows the user may read.
            this._DataPermission.AccessCondition(this.objCondition);
            List<Ixlelin.Entity.SVIATBMEntity> _Entitys = this.Trans.RetrieveEntitys<Ixlelin.Entity.SVIATBMEntity>(this.objRetrieveEntity);
            Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, "...123456..." + "[" + _Entitys.Count);
            // An empty result is reported as DataEOF for NEXT, DataBOF for PREV and DataBlank for
            // FIRST or LAST. Each of these returns without touching any other field.
            if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "NEXT")
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataEOF","DataEOF"));
                return _Entity;
            }
            else if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "PREV")
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE", "DataBOF", "DataBOF")); 
                return _Entity;
            }
            else if (_Entitys.Count == 0 && (objEventArgs.UDEF_CODE == "FIRST" || objEventArgs.UDEF_CODE =="LAST"))
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataBlank","DataBlank"));
                return _Entity;
            }
            else
            {
                // LOOKUP and ACTIVETAB with no match return the entity unchanged and add no
                // exception, so callers must detect the miss from the fields themselves.
                if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "LOOKUP")
                {
                }
                else if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "ACTIVETAB")
                {
                }
                else if(_Entitys.Count == 0)
                {
                    // Any other code with no match sets no exception either; only CANCEL also sets
                    // the status to Verified.
                    if (objEventArgs.UDEF_CODE == "CANCEL") 
                    {
                        _Entity.DATA_STATUS_CODE = "Verified";
                    }
                }
                else
                {
                    // Only the first row counts; because of the ordering above, for NEXT and PREV
                    // that is the neighbour closest to the anchor.
                    Ixlelin.Entity.SVIATBMEntity _RetrieveEntity = _Entitys[0];
                    Dot.StreamObject.ZZTrace.IXLELIN_DEBUG_LOG = true;
                    _Entity.SVIA_CODE = _RetrieveEntity.SVIA_CODE;
                    _Entity.SVIA_NAME01 = _RetrieveEntity.SVIA_NAME01;
                    // Stored dates are turned into display strings through the shared converter,
                    // while audit users and security codes are copied as they are.
                    _Entity.UZADD_DATE = this._Convert.ToDateTimeString(_RetrieveEntity.ZADD_DATE);
                    _Entity.UZADD_USER = _RetrieveEntity.ZADD_USER;
                    _Entity.UZCHG_DATE = this._Convert.ToDateTimeString(_RetrieveEntity.ZCHG_DATE);
                    _Entity.UZCHG_USER = _RetrieveEntity.ZCHG_USER;
                    _Entity.USECURITY_CODE1 = _RetrieveEntity.ZSECURITY_CODE1;
                    _Entity.USECURITY_CODE2 = _RetrieveEntity.ZSECURITY_CODE2;
                    _Entity.USECURITY_CODE3 = _RetrieveEntity.ZSECURITY_CODE3;
                    _Entity.USECURITY_CODE4 = _RetrieveEntity.ZSECURITY_CODE4;
                    _Entity.USECURITY_CODE5 = _RetrieveEntity.ZSECURITY_CODE5;
                    _Entity.USECURITY_CODE6 = _RetrieveEntity.ZSECURITY_CODE6;
                    _Entity.USECURITY_RIGHT = _RetrieveEntity.ZSECURITY_RIGHT;
                    _Entity.DATA_STATUS_CODE = "Verified";
                }
            }
            return _Entity;

        }
        /// <summary>
        /// Inserts a new SVIATBM record. The order is right check, validation, duplicate check,
        /// then stamping of audit and security data, and the write comes last.
        /// </summary>
        public UID02117AE AddNew(UID02117AE _Entity)
        {
            /* Access Right */
            if (!this._DocsPermission.AccessRight("UID02117A",this.ZZLOGON_ID,"ADDNEW"))
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("UID02117A","NotAddnewRight",""));
                return _Entity;
            }

            _Entity.ATVT_CODE = "ADDNEW";
            // Validation runs before any database access, so a missing code or name returns early
            // without a duplicate lookup.
            _Entity = this.Verify(_Entity);
            if (_Entity.Exceptions.Count > 0) 
            {
                return _Entity;
            }

            Ixlelin.Entity.SVIATBMEntity _AddnewEntity = new Ixlelin.Entity.SVIATBMEntity ();

            Ixlelin.Framework.ZZHDKeyLib objZZHDKey = new Ixlelin.Framework.ZZHDKeyLib();
            objZZHDKey.Trans = this.Trans;
            _AddnewEntity.SVIA_CODE = _Entity.SVIA_CODE;
            // Loads by key into a new entity; Verified being set afterwards means a record with
            // this code already exists, which is reported as DataExist with the code.
            this.Trans.RetrieveEntity(_AddnewEntity);
            if (_AddnewEntity.Verified)
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE", "DataExist", _Entity.SVIA_CODE));
                return _Entity;
            }
            /* Access Right */
            _AddnewEntity.ZADD_DATE = System.DateTime.Now;
            _AddnewEntity.ZADD_USER = this.ZZLOGON_ID;

            this._DataPermission.TABLE_NAME = "SVIATBM";
            // Data rights are recomputed for SVIATBM right before ACCESS_AUTH is read, so the six
            // security codes and the right value stamped on the row reflect the current user.
            this._DataPermission.DataAccessRight();
            _AddnewEntity.ZSECURITY_CODE1 = this._DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE1");
            _AddnewEntity.ZSECURITY_CODE2 = this._DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE2");
            _AddnewEntity.ZSECURITY_CODE3 = this._DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE3");
            _AddnewEntity.ZSECURITY_CODE4 = this._DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE4");
            _AddnewEntity.ZSECURITY_CODE5 = this._DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE5");
            _AddnewEntity.ZSECURITY_CODE6 = this._DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE6");
            _AddnewEntity.ZSECURITY_RIGHT = this._DataPermission.ACCESS_AUTH.getInteger("SECURITY_RIGHT");

            _Entity.UZADD_DATE = this._Convert.ToDateTimeString(_AddnewEntity.ZADD_DATE);
            _Entity.UZADD_USER = _AddnewEntity.ZADD_USER;
            _Entity.UZCHG_DATE = this._Convert.ToDateTimeString(_AddnewEntity.ZCHG_DATE);
            _Entity.UZCHG_USER = _AddnewEntity.ZCHG_USER;
            _Entity.USECURITY_CODE1 = _AddnewEntity.ZSECURITY_CODE1;
            _Entity.USECURITY_CODE2 = _AddnewEntity.ZSECURITY_CODE2;
            _Entity.USECURITY_CODE3 = _AddnewEntity.ZSECURITY_CODE3;
            _Entity.USECURITY_CODE4 = _AddnewEntity.ZSECURITY_CODE4;
            _Entity.USECURITY_CODE5 = _AddnewEntity.ZSECURITY_CODE5;
            _Entity.USECURITY_CODE6 = _AddnewEntity.ZSECURITY_CODE6;
            _Entity.USECURITY_RIGHT = _AddnewEntity.ZSECURITY_RIGHT;

            _AddnewEntity.SVIA_CODE = _Entity.SVIA_CODE;
            _AddnewEntity.SVIA_NAME01 = _Entity.SVIA_NAME01;
            // Saved only after every field is set; a successful insert is marked Verified on the
            // returned entity.
            this.Trans.SaveChanges(_AddnewEntity);

            _Entity.DATA_STATUS_CODE = "Verified";
            return _Entity;

        }
        /// <summary>
        /// Rewrites the name of an existing record found by its code, stamping change date and
        /// user, and returns the stored audit and security data on the entity.
        /// </summary>
        public UID02117AE Update(UID02117AE _Entity)
        {
            /* Access Right */
            if (!this._DocsPermission.AccessRight("UID02117A",this.ZZLOGON_ID,"UPDATE"))
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("UID02117A","NotUpdateRight",""));
                return _Entity;
            }
            _Entity.ATVT_CODE="UPDATE";

                // Checked before Verify, so a code that is empty before trimming collects a
                // DataMiss here and another from Verify; either way the method returns before
                // querying.
                if (_Entity.SVIA_CODE == "") 
                {
                    _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataMiss",""));
                }
            _Entity = this.Verify(_Entity);
            if (_Entity.Exceptions.Count>0) 
            {
                return _Entity;
            }
            objRetrieveEntity = new Dot.StreamObject.CriteriaRetrieve(typeof(Ixlelin.Entity.SVIATBMEntity));
            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("SVIA_CODE",_Entity.SVIA_CODE);
            // The update-permission filter is added to the key condition, so a record the user may
            // not change is treated the same as a missing one, giving DataNotFd.
            this._DataPermission.UpdateCondition(objCondition);
            Dot.StreamObject.EntityObject _SearchID = this.Trans.RetrieveEntity(objRetrieveEntity);
            if (_SearchID != null)
            {
                Ixlelin.Entity.SVIATBMEntity _UpdateEntity  
                = (Ixlelin.Entity.SVIATBMEntity)_SearchID;
                if (_UpdateEntity.Verified)
                {
                    _UpdateEntity.ZCHG_DATE = System.DateTime.Now;
                    _UpdateEntity.ZCHG_USER = this.ZZLOGON_ID;
                    // The code is written back with the same value it was found by, so the
                    // record's key stays unchanged.
                    _UpdateEntity.SVIA_CODE = _Entity.SVIA_CODE;
                    _UpdateEntity.SVIA_NAME01 = _Entity.SVIA_NAME01;

                    this.Trans.SaveChanges(_UpdateEntity);

                    // The entity is refreshed from the saved record, so the caller sees the new
                    // change stamp together with the original adding data.
                    _Entity.UZADD_DATE = this._Convert.ToDateTimeString(_UpdateEntity.ZADD_DATE);
                    _Entity.UZADD_USER = _UpdateEntity.ZADD_USER;
                    _Entity.UZCHG_DATE = this._Convert.ToDateTimeString(_UpdateEntity.ZCHG_DATE);
                    _Entity.UZCHG_USER = _UpdateEntity.ZCHG_USER;
                    _Entity.USECURITY_CODE1 = _UpdateEntity.ZSECURITY_CODE1;
                    _Entity.USECURITY_CODE2 = _UpdateEntity.ZSECURITY_CODE2;
                    _Entity.USECURITY_CODE3 = _UpdateEntity.ZSECURITY_CODE3;
                    _Entity.USECURITY_CODE4 = _UpdateEntity.ZSECURITY_CODE4;
                    _Entity.USECURITY_CODE5 = _UpdateEntity.ZSECURITY_CODE5;
                    _Entity.USECURITY_CODE6 = _UpdateEntity.ZSECURITY_CODE6;
                    _Entity.USECURITY_RIGHT = _UpdateEntity.ZSECURITY_RIGHT;
                    _Entity.DATA_STATUS_CODE = "Verified";
                }
                else
                {
                    _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataNotFd",""));
                }
            }
            else
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataNotFd",""));
            }
            return _Entity;
        }
        /// <summary>
        /// Deletes the record with the given code when the delete-permission filter allows it, and
        /// otherwise reports DataNotFd.
        /// </summary>
        public UID02117AE Delete(UID02117AE _Entity)
        {
            /* Access Right */
            if (!this._DocsPermission.AccessRight("UID02117A",this.ZZLOGON_ID,"DELETE"))
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("UID02117A","NotDeleteRight",""));
                return _Entity;
            }

            _Entity.ATVT_CODE="DELETE";

            // Unlike AddNew and Update, no trimming or Verify runs here, so the code is used
            // exactly as received.
            if (_Entity.SVIA_CODE == "") 
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataMiss",""));
                return _Entity;
            }
            objRetrieveEntity = new Dot.StreamObject.CriteriaRetrieve(typeof(Ixlelin.Entity.SVIATBMEntity)); 
            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("SVIA_CODE",_Entity.SVIA_CODE);
            // Delete-permission filters are added to the key condition, so a record outside the
            // user's delete rights is not found and cannot be removed.
            this._DataPermission.DeleteCondition(objCondition);
            Dot.StreamObject.EntityObject _SearchID = this.Trans.RetrieveEntity(objRetrieveEntity);
            if (_SearchID != null)
            {
                // A successful delete adds no exception and leaves DATA_STATUS_CODE unchanged, so
                // success shows only as an empty Exceptions list.
                if (_SearchID.Verified) {
                    this.Trans.DeleteEntity(_SearchID);
                } 
                else 
                {
                    _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataNotFd",""));
                    return _Entity;
                }
            }
            else
            {
                _Entity.Exceptions.Add(new Dot.StreamObject.LogisticException("SVIA_CODE","DataNotFd",""));
            }
            return _Entity;
        }
        /// <summary>
        /// Returns the entity exactly as received, whatever the method argument holds.
        /// </summary>
        public UID02117AE UserDefine(Ixlelin.Framework.Business.XEventArgs cMethod,UID02117AE _Entity)
        {
            return _Entity;
        }
    }
}
