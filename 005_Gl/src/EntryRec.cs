/*
 * Typed record for one line of the entries table, where each property maps to one named column
 * through the base Record's strField, intField, decField, dateField and setField helpers. The
 * constructor clears the record, so a new instance starts blank. Two read-only flags derive KEPYO
 * inclusion from MyfKepyo. UpdateMyfDataOnly writes only the MYF columns back with a hand-built
 * UPDATE keyed on the entry's code and count.
 */
using System;
using EvriRio;

namespace Gl
{
	public class EntryRec : Record
	{
		public EntryRec(Table table) : base(table) { this.Clear(); }

		public string PermJournal { get { return strField("PERMJRN"); } set { setField("PERMJRN",value); } }
		public int    PermNum     { get { return intField("PERMNUM"); } set { setField("PERMNUM",value); } }
		public int    TempNum     { get { return intField("TEMPNUM"); } set { setField("TEMPNUM",value); } }
		public string Code        { get { return strField("RCODE"  ); } set { setField("RCODE"  ,value); } }
		public int    LineNo      { get { return intField("LINENO" ); } set { setField("LINENO" ,value); } }
		public string Description { get { return strField("RDESC"  ); } set { setField("RDESC"  ,value); } }
		public int    Count       { get { return intField("RCOUNT" ); } set { setField("RCOUNT" ,value); } }
		public DateTime Date      { get { return dateField("RDATE"); } set { setField("RDATE"  ,value); } }
		public string AcntCode    { get { return strField("RLOGCODE" ); } set { setField("RLOGCODE",value); } }
		public string AcntDescription { get { return strField("RLOGDESC" ); } set { setField("RLOGDESC",value); } }
		
		public decimal Debit      { get { return decField("RDEBIT" ); } set { setField("RDEBIT" ,value); } }
		public decimal Credit     { get { return decField("RCREDIT"); } set { setField("RCREDIT",value); } }
		/// <summary>
		/// True is stored as "1" and false as an empty string. When reading, any stored value other
		/// than "1" counts as false.
		/// </summary>
		public bool    WinFlag    { get { return strField("WINFLAG") == "1"; } set { setField("WINFLAG",value ? "1" : ""); } }

		public string Remark      { get { return strField("RREM"    ); } set { setField("RREM"    ,value); } }
		public string Parastatiko { get { return strField("RPARAST" ); } set { setField("RPARAST" ,value); } }

		public string	SyggCode  { get { return strField("SYGGCODE");     } set { setField("SYGGCODE",   value); } }
		public string	SyggDescription { get { return strField("SYGGDESC"); } set { setField("SYGGDESC", value); } }

		public int		SyggTimCount    { get { return intField("ARTIM");   } set { setField("ARTIM",     value); } }
		public int		SyggPisCount    { get { return intField("ARPIS");   } set { setField("ARPIS",     value); } }
		public decimal	SyggTimValue	{ get { return decField("AJXR");    } set { setField("AJXR",      value); } }
		public decimal	SyggPisValue	{ get { return decField("AJPI");    } set { setField("AJPI",      value); } }

		// Extra MYF related fields which go into entries table, to make KEPYO calculations easier for certain entries.

		public string MyfXondrPvl  { get { return strField("MYF_XONDR_PVL"  ); } set { setField("MYF_XONDR_PVL",   value); } }
		public string MyfLianPvl   { get { return strField("MYF_LIAN_PVL"   ); } set { setField("MYF_LIAN_PVL",    value); } }
		public string MyfXondrAgr  { get { return strField("MYF_XONDR_AGR"  ); } set { setField("MYF_XONDR_AGR",   value); } }
		public string MyfOtherExp  { get { return strField("MYF_OTHER_EXP"  ); } set { setField("MYF_OTHER_EXP",   value); } }
		public string MyfIsReverse { get { return strField("MYF_IS_REVERSE" ); } set { setField("MYF_IS_REVERSE",  value); } }
		public string MyfAfm	   { get { return strField("MYF_AFM"        ); } set { setField("MYF_AFM",         value); } }
		public string MyfCompany   { get { return strField("MYF_COMPANY"    ); } set { setField("MYF_COMPANY",     value); } }

		/// <summary>
		/// Y: include this one.
		/// 1: include this one, although it is not obliged for KEPYO.
		/// otherwise, not included.
		/// </summary>
		public string MyfKepyo     { get { return strField("MYF_KEPYO"      ); } set { setField("MYF_KEPYO",       value); } }
		public string MyfCashRegister    { get { return strField("MYF_CASHREG"    ); } set { setField("MYF_CASHREG",     value); } }
		public decimal MyfCleanAmount    { get { return decField("MYF_CLEAN_AMOUNT"); } set { setField("MYF_CLEAN_AMOUNT", value); } }
		public decimal MyfVatAmount    { get { return decField("MYF_VAT_AMOUNT"); } set { setField("MYF_VAT_AMOUNT", value); } }
		public int MyfTxnsCount    { get { return intField("MYF_TXNS_COUNT"); } set { setField("MYF_TXNS_COUNT", value); } }

		/// <summary>
		/// Those fields are meant for listing purposes.
		/// </summary>
		public bool MyfIncludeInKepyo			 { get { return QuarofenStr.Yes(MyfKepyo) || (MyfKepyo == "1"); } }
		/// <summary>
		/// This flag is true only for "1", while MyfIncludeInKepyo accepts "1" and also whatever
		/// QuarofenStr.Yes accepts. For example, MyfKepyo = "1" makes both flags true.
		/// </summary>
		public bool MyfNonObligedForKepyo		 { get { return MyfKepyo == "1"; } }

		/// <summary>
		/// Update only the Myf* fields of an entry, without storing its lines which are supposed to be intact
		/// inside the database.
		/// </summary>
		public void UpdateMyfDataOnly()
		{
			// The table name is written directly and must match EntriesTable's "glentr". The
			// statement sets twelve MYF columns: strings are quoted through FormatString, and
			// numbers go through FormatDecimal, including the int MyfTxnsCount, which converts
			// implicitly to decimal.
			string sql  = "UPDATE glentr SET ";

			sql+=	"MYF_XONDR_PVL = "		+ table.Database.Driver.FormatString  (MyfXondrPvl)    + ", ";
			sql+=	"MYF_LIAN_PVL = "		+ table.Database.Driver.FormatString  (MyfLianPvl)     + ", ";
			sql+=	"MYF_XONDR_AGR = "		+ table.Database.Driver.FormatString  (MyfXondrAgr)    + ", ";
			sql+=	"MYF_OTHER_EXP = "		+ table.Database.Driver.FormatString  (MyfOtherExp)    + ", ";
			sql+=	"MYF_IS_REVERSE = "		+ table.Database.Driver.FormatString  (MyfIsReverse)   + ", ";
			sql+=	"MYF_AFM = "			+ table.Database.Driver.FormatString  (MyfAfm)         + ", ";
			sql+=	"MYF_COMPANY = "		+ table.Database.Driver.FormatString  (MyfCompany)     + ", ";
			sql+=	"MYF_KEPYO = "			+ table.Database.Driver.FormatString  (MyfKepyo)       + ", ";
			sql+=	"MYF_CASHREG = "		+ table.Database.Driver.FormatString  (MyfCashRegister) + ", ";
			sql+=	"MYF_CLEAN_AMOUNT = "	+ table.Database.Driver.FormatDecimal (MyfCleanAmount) + ", ";
			sql+=	"MYF_VAT_AMOUNT = "		+ table.Database.Driver.FormatDecimal (MyfVatAmount)   + ", ";
			sql+=	"MYF_TXNS_COUNT = "		+ table.Database.Driver.FormatDecimal (MyfTxnsCount);
			// The filter has no LINENO, so every line of the compound entry with this Code and
			// Count gets the same values. For example, an entry with three lines updates three
			// rows. Only rows with winflag = 1 are touched.
			sql+=	" WHERE " + "rcode = "    + table.Database.Driver.FormatString (Code) + " AND rcount = " + table.Database.Driver.FormatDecimal (Count) + " AND winflag = 1";

			
			// The statement runs directly on the driver, not through the record's own save. Other
			// fields changed on this object in memory are therefore not written.
			table.Database.Driver.ExecuteNonQuery(sql);
		}
	}
}
