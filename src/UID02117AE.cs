/*
 * Holds one row of table SVIATBM for the UID02117A panel: the mapped SVIA_CODE and SVIA_NAME01
 * columns, plus status, exception, security and audit values that are carried alongside the row.
 * The UI code passes an instance to the model and reads back a returned instance, checking
 * DATA_STATUS_CODE and Exceptions to decide whether to show it. String members start empty, so a
 * fresh instance returns "" rather than null.
 */
using System.Collections.Generic;
using System.Web;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.UserPanel
{
	public class UID02117AE : EntityObject
	{
		private string _SVIA_CODE = "";
		private string _SVIA_NAME01 = "";

        /// <summary>
        /// AttributeMapping ties this property to column SVIA_CODE of table SVIATBM. It is also the
        /// only value that goes into PK_DATA.
        /// </summary>
        [AttributeMapping(TableName="SVIATBM", ColumnName = "SVIA_CODE")]
		public string SVIA_CODE
		{
			get
			{
				return _SVIA_CODE;
			}
			set
			{
				_SVIA_CODE = value;
			}
		}

        [AttributeMapping(TableName="SVIATBM", ColumnName = "SVIA_NAME01")]
		public string SVIA_NAME01
		{
			get
			{
				return _SVIA_NAME01;
			}
			set
			{
				_SVIA_NAME01 = value;
			}
		}

		/// <summary>
		/// Collects LogisticException entries for the last model call. The UI copies this list to
		/// the view after each call and commits only when it is empty.
		/// </summary>
		public List<LogisticException> Exceptions = new List<LogisticException>();

		private string _DATA_ATVT_CODE = "";

		public string DATA_STATUS_CODE
		{
			get
			{
				return _DATA_STATUS_CODE;
			}
			set
			{
				_DATA_STATUS_CODE = value;
			}
		}

		public string DATA_ATVT_CODE
		{
			get
			{
				return _DATA_ATVT_CODE;
			}
			set
			{
				_DATA_ATVT_CODE = value;
			}
		}

		public string ATVT_CODE
		{
			get
			{
				return _ATVT_CODE;
			}
			set
			{
				_ATVT_CODE = value;
			}
		}

		public string P_DATA
		{
			get
			{
				return _P_DATA;
			}
			set
			{
				_P_DATA = value;
			}
		}

		public Wxf Wxf
		{
			get
			{
				return _Wxf;
			}
			set
			{
				_Wxf = value;
			}
		}

		/// <summary>
		/// Recomputed on every read from the current SVIA_CODE and never stored. For code "A1" the
		/// text "SVIA_CODE=A1" is Base64-encoded as a whole.
		/// </summary>
		public string PK_DATA
		{
			get
			{
				return ZZGeneral.Base64Encoder(
					"SVIA_CODE=" + SVIA_CODE
					);
			}
		}

		/// <summary>
		/// Starts as "Unproven". The UI accepts a retrieved entity only when this equals
		/// "Verified".
		/// </summary>
		private string _DATA_STATUS_CODE = "Unproven";
		private string _ATVT_CODE = "";
		private string _P_DATA = "";
		private Wxf _Wxf = new Wxf();

		public UID02117AE()
		{
		}

		private string _USECURITY_CODE1 = "";
		private string _USECURITY_CODE2 = "";
		private string _USECURITY_CODE3 = "";
		private string _USECURITY_CODE4 = "";
		private string _USECURITY_CODE5 = "";
		private string _USECURITY_CODE6 = "";
		/// <summary>
		/// Starts at 50, unlike the other security values, which start empty.
		/// </summary>
		private int    _USECURITY_RIGHT = 50 ;
		private string _UZADD_DATE = "";
		private string _UZADD_USER = "";
		private string _UZCHG_DATE = "";
		private string _UZCHG_USER = "";

		public string USECURITY_CODE1
		{
			get
			{
				return _USECURITY_CODE1;
			}
			set
			{
				_USECURITY_CODE1 = value;
			}
		}

		public string USECURITY_CODE2
		{
			get
			{
				return _USECURITY_CODE2;
			}
			set
			{
				_USECURITY_CODE2 = value;
			}
		}

		public string USECURITY_CODE3
		{
			get
			{
				return _USECURITY_CODE3;
			}
			set
			{
				_USECURITY_CODE3 = value;
			}
		}

		public string USECURITY_CODE4
		{
			get
			{
				return _USECURITY_CODE4;
			}
			set
			{
				_USECURITY_CODE4 = value;
			}
		}

		public string USECURITY_CODE5
		{
			get
			{
				return _USECURITY_CODE5;
			}
			set
			{
				_USECURITY_CODE5 = value;
			}
		}

		public string USECURITY_CODE6
		{
			get
			{
				return _USECURITY_CODE6;
			}
			set
			{
				_USECURITY_CODE6 = value;
			}
		}


		public int USECURITY_RIGHT
		{
			get
			{
				return _USECURITY_RIGHT;
			}
			set
			{
				_USECURITY_RIGHT = value;
			}
		}

		public string UZADD_DATE
		{
			get
			{
				return _UZADD_DATE;
			}
			set
			{
				_UZADD_DATE = value;
			}
		}

		public string UZADD_USER
		{
			get
			{
				return _UZADD_USER;
			}
			set
			{
				_UZADD_USER = value;
			}
		}

		public string UZCHG_DATE
		{
			get
			{
				return _UZCHG_DATE;
			}
			set
			{
				_UZCHG_DATE = value;
			}
		}

		public string UZCHG_USER
		{
			get
			{
				return _UZCHG_USER;
			}
			set
			{
				_UZCHG_USER = value;
			}
		}
	}
}
