/*
 * Typed view of one OLAP fact row: each property reads or writes one named column through the base
 * Record's strField, intField, decField and setField. DataCollector creates these through the
 * facts table, sets the properties and inserts them, one row per qualifying document line;
 * resolveDimensionCaption reads columns by name instead through the indexer. The column names here
 * are the same strings used there as dimension types.
 */
using System;
using EvriRio;

namespace Em.OLAP
{
    public class FactsRec : EvriRio.Record
    {
        /// <summary>
        /// Clear runs in the constructor, before any property is set by the caller.
        /// </summary>
        public FactsRec(Table table)
            : base(table)
        {
            Clear();
        }

        /// <summary>
        /// "PVL" for sales or "AGR" for purchases as written by DataCollector; every delete and
        /// distinct-value query filters on this column.
        /// </summary>
        public String Domain { get { return strField("DOMAIN"); } set { setField("DOMAIN", value); } }
        /// <summary>
        /// These Txn columns identify the source line: company, year, document code, series, number
        /// and line number, the last three stored as integers.
        /// </summary>
        public String TxnCompanyId { get { return strField("TXN_COMP_ID"); } set { setField("TXN_COMP_ID", value); } }
        public String TxnYearId { get { return strField("TXN_YEAR_ID"); } set { setField("TXN_YEAR_ID", value); } }
        public String TxnInvCode { get { return strField("TXN_INVCODE"); } set { setField("TXN_INVCODE", value); } }
        public Int32 TxnSeira { get { return intField("TXN_SEIRA"); } set { setField("TXN_SEIRA", value); } }
        public Int32 TxnInvNo { get { return intField("TXN_INVNO"); } set { setField("TXN_INVNO", value); } }
        public Int32 TxnLineNo { get { return intField("TXN_LINENO"); } set { setField("TXN_LINENO", value); } }
        /// <summary>
        /// The date columns are strings: year, year-quarter, year-two-digit-month,
        /// year-two-digit-week, weekday 0-6 and the full date.
        /// </summary>
        public String DateYear { get { return strField("DATE_YEAR"); } set { setField("DATE_YEAR", value); } }
        public String DateQuarter { get { return strField("DATE_QUARTER"); } set { setField("DATE_QUARTER", value); } }
        public String DateMonth { get { return strField("DATE_MONTH"); } set { setField("DATE_MONTH", value); } }
        public String DateWeek { get { return strField("DATE_WEEK"); } set { setField("DATE_WEEK", value); } }
        public String DateDow { get { return strField("DATE_DOW"); } set { setField("DATE_DOW", value); } }
        public String DateDate { get { return strField("DATE_DATE"); } set { setField("DATE_DATE", value); } }
        /// <summary>
        /// Filled from the customer for sales or the vendor for purchases; PERSON_SALESMN holds the
        /// salesman or the Antiprosopos accordingly.
        /// </summary>
        public String PersonCode { get { return strField("PERSON_CODE"); } set { setField("PERSON_CODE", value); } }
        public String PersonCommonCode { get { return strField("PERSON_COMMON_CODE"); } set { setField("PERSON_COMMON_CODE", value); } }
        public String PersonZip { get { return strField("PERSON_ZIP"); } set { setField("PERSON_ZIP", value); } }
        public String PersonJob { get { return strField("PERSON_JOB"); } set { setField("PERSON_JOB", value); } }
        public String PersonTerr { get { return strField("PERSON_TERR"); } set { setField("PERSON_TERR", value); } }
        public String PersonDrom { get { return strField("PERSON_DROM"); } set { setField("PERSON_DROM", value); } }
        public String PersonSalesMn { get { return strField("PERSON_SALESMN"); } set { setField("PERSON_SALESMN", value); } }
        public String PersonFeature { get { return strField("PERSON_FEATURE"); } set { setField("PERSON_FEATURE", value); } }
        public String PersonPraktoreio { get { return strField("PERSON_PRAKTOREIO"); } set { setField("PERSON_PRAKTOREIO", value); } }
        public String PersonGroup { get { return strField("PERSON_GROUP"); } set { setField("PERSON_GROUP", value); } }
        public String ItemCode { get { return strField("ITEM_CODE"); } set { setField("ITEM_CODE", value); } }
        public String ItemCommonCode { get { return strField("ITEM_COMMON_CODE"); } set { setField("ITEM_COMMON_CODE", value); } }
        public String ItemGroup { get { return strField("ITEM_GROUP"); } set { setField("ITEM_GROUP", value); } }
        public String ItemCategory { get { return strField("ITEM_CATEGORY"); } set { setField("ITEM_CATEGORY", value); } }
        public String ItemSupplier { get { return strField("ITEM_SUPPLIER"); } set { setField("ITEM_SUPPLIER", value); } }
        /// <summary>
        /// These columns come from the document header; LIAN_XONDR holds the Greek word for retail
        /// or wholesale.
        /// </summary>
        public String InvCode { get { return strField("INVCODE"); } set { setField("INVCODE", value); } }
        public String LianXondr { get { return strField("LIAN_XONDR"); } set { setField("LIAN_XONDR", value); } }
        public String PriceCode { get { return strField("PRICECODE"); } set { setField("PRICECODE", value); } }
        public String Drom { get { return strField("DROM"); } set { setField("DROM", value); } }
        public String ShipVia { get { return strField("SHIPVIA"); } set { setField("SHIPVIA", value); } }
        public String Praktoreio { get { return strField("PRAKTOREIO"); } set { setField("PRAKTOREIO", value); } }
        public String SalesMan { get { return strField("SALESMN"); } set { setField("SALESMN", value); } }
        /// <summary>
        /// These amounts are already multiplied by the document code's sign, so summing them nets
        /// returns against sales.
        /// </summary>
        public Decimal UnitPrice { get { return decField("UNIT_PRICE"); } set { setField("UNIT_PRICE", value); } }
        public Decimal Qty { get { return decField("QTY"); } set { setField("QTY", value); } }
        public Decimal CleanValue { get { return decField("CLEAN_VALUE"); } set { setField("CLEAN_VALUE", value); } }
    }
}
