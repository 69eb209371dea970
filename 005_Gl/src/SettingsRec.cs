/*
 * Typed record of company details and program settings, with each property reading and writing one
 * named column through the base Record's field helpers. Besides the company identity and contact
 * columns, it holds four report header lines, a KEPYO limit, user names and passwords for two
 * services, a count of blank lines, and the date of the last MYF transaction.
 */
using System;
using EvriRio;

namespace Gl
{
	/// <summary>
	/// This record holds company info used in reports.
	/// </summary>
	public class SettingsRec : Record
	{
		public SettingsRec(Table table) : base(table) { this.Clear(); }

		public string CompanyName            { get { return strField("COMPANY_NAME");     } set { setField("COMPANY_NAME",value);     } }
		public string CompanyCommercialTitle { get { return strField("COMPANY_TITLE");    } set { setField("COMPANY_TITLE",value);    } }
		public string CompanyIndustry        { get { return strField("COMPANY_INDUSTRY"); } set { setField("COMPANY_INDUSTRY",value); } }
		public string CompanyAfm             { get { return strField("COMPANY_AFM");      } set { setField("COMPANY_AFM",value);      } }
		public string CompanyDoy             { get { return strField("COMPANY_DOY");      } set { setField("COMPANY_DOY",value);      } }
		public string CompanyAddress1        { get { return strField("COMPANY_ADDRESS1"); } set { setField("COMPANY_ADDRESS1",value); } }
		public string CompanyAddress2        { get { return strField("COMPANY_ADDRESS2"); } set { setField("COMPANY_ADDRESS2",value); } }
		public string CompanyCity            { get { return strField("COMPANY_CITY");     } set { setField("COMPANY_CITY",value);     } }
		public string CompanyZip             { get { return strField("COMPANY_ZIP");      } set { setField("COMPANY_ZIP",value);      } }
		public string CompanyPhone           { get { return strField("COMPANY_PHONE");    } set { setField("COMPANY_PHONE",value);    } }
		public string CompanyFax             { get { return strField("COMPANY_FAX");      } set { setField("COMPANY_FAX",value);      } }
		public string CompanyEmail           { get { return strField("COMPANY_EMAIL");    } set { setField("COMPANY_EMAIL",value);    } }
		public string CompanyWebsite         { get { return strField("COMPANY_WEBSITE");  } set { setField("COMPANY_WEBSITE",value);  } }

		public string ReportsHeader1         { get { return strField("REPORTS_HEADER_1"); } set { setField("REPORTS_HEADER_1",value); } }
		public string ReportsHeader2         { get { return strField("REPORTS_HEADER_2"); } set { setField("REPORTS_HEADER_2",value); } }
		public string ReportsHeader3         { get { return strField("REPORTS_HEADER_3"); } set { setField("REPORTS_HEADER_3",value); } }
		public string ReportsHeader4         { get { return strField("REPORTS_HEADER_4"); } set { setField("REPORTS_HEADER_4",value); } }
		/// <summary>
		/// Builds a new four-element array on each call, in order 1 to 4. Changing the returned
		/// array does not change the record.
		/// </summary>
		public string[] ReportsHeaders       { get { return new string[] { ReportsHeader1, ReportsHeader2, ReportsHeader3, ReportsHeader4}; } }
		public decimal KepyoLimit			 { get { return decField("KEPYO_LIMIT"); } set { setField("KEPYO_LIMIT",value); } }
		
		public string MyfUserName			{ get { return strField("MYFUSERNAME"); } set { setField("MYFUSERNAME",value); } }
		public string MyfPassword			{ get { return strField("MYFPASSWORD"); } set { setField("MYFPASSWORD",value); } }
		public string CheckVatUserName		{ get { return strField("CHECKVATUSERNAME"); } set { setField("CHECKVATUSERNAME",value); } }
		public string CheckVatPassword		{ get { return strField("CHECKVATPASSWORD"); } set { setField("CHECKVATPASSWORD",value); } }

		/// <summary>
		/// Read with intField and written with setField, like the other integer columns.
		/// </summary>
		public int BlankLinesOnTheorimenes	{ get { return intField("THEOR_BLANK_LINES"); } set { setField("THEOR_BLANK_LINES",value); } }

		public DateTime LastMyfTxnDate      { get { return dateField("LAST_MYF_TXN_DATE"); } set { setField("LAST_MYF_TXN_DATE",value); } }
		
		public string IsozygioKepyoHeaderData
		{
			get { return strField("ISOZYGIO_KEPYO_DATA"); }
			// Unlike the other setters, this one writes through the record's indexer rather than
			// setField, while the getter still reads with strField.
			set { this["ISOZYGIO_KEPYO_DATA"] = value; }
		}
	}
}
