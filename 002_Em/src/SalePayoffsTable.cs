/*
 * Sets up the sales payoffs table "armastPayoffs", the sale-side counterpart of apmastPayoffs with
 * CUSTNO in place of VENDNO. Each row pairs one sale document in artran with one cash document in
 * arcasr and carries the covered amounts. The constructor declares relations, sub-table lookups,
 * columns, indexes and the lookup grid, and Create returns SalePayoffRec rows.
 */
using Em.Artabl;

namespace Em
{
    public class SalePayoffsTable : EvriRio.Table
    {
        #region Constructors..

        public SalePayoffsTable(EvriRio.DatabaseWithTables database)
            : base(database)
        {
            #region init..

            name = "armastPayoffs";
            caption = "Αξοφλήσεις Πωλήσεων";
            relations.Add(new EvriRio.Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
            // The first name in each link is this table's column and the second is artran's, so
            // INVSEIRA joins SEIRA.
            EvriRio.Relation relation = new EvriRio.Relation("artran", "txn", "Πώληση", string.Empty);
            relation.Links.Add("INVCODE", "INVCODE");
            relation.Links.Add("INVSEIRA", "SEIRA");
            relation.Links.Add("INVNO", "INVNO");
            relations.Add(relation);
            // The cash relation reuses the same variable. CASHSEIRA and CASHNUMBER map to SEIRA
            // and NUMBER in arcasr.
            relation = new EvriRio.Relation("arcasr", "cash", "Είσπραξη", string.Empty);
            relation.Links.Add("CASHCODE", "CASHCODE");
            relation.Links.Add("CASHSEIRA", "SEIRA");
            relation.Links.Add("CASHNUMBER", "NUMBER");
            relations.Add(relation);
            // INVCODE takes its codes from the sale types, and CASHCODE from the income types.
            subTableRelations.Add(new EvriRio.SubTableRelation("INVCODE", Pin.SaleTypes));
            subTableRelations.Add(new EvriRio.SubTableRelation("CASHCODE", Pin.IncomeTypes));
            
            // Apart from CUSTNO, the columns match PurchPayoffsTable in name, type and size. A
            // change to one table's layout may need the same change in the other.
            fields.Add("CUSTNO", "Κωδ.Πελάτη", EvriRio.FieldType.String, 20);       
            fields.Add("LINENO", "Α/Α", EvriRio.FieldType.Numeric, 10);
            fields.Add("INVCODE", "Παρ/κό", EvriRio.FieldType.String, 4);
            fields.Add("INVDESCR", "Τίτλος", EvriRio.FieldType.String, 30);
            fields.Add("INVSEIRA", "Σειρά", EvriRio.FieldType.Numeric, 2);
            fields.Add("INVNO", "Αριθμός", EvriRio.FieldType.Numeric, 8);
            fields.Add("INVDTE", "Ημ/νία", EvriRio.FieldType.Date, 10);
            fields.Add("INVTIME", "Ώρα", EvriRio.FieldType.String, 5);
            fields.Add("INVAMT", "Ποσό κίνησης", EvriRio.FieldType.Numeric, 15,2);
            fields.Add("CASHCODE", "Παρ/κό", EvriRio.FieldType.String, 4);
            fields.Add("CASHDESCR", "Τίτλος", EvriRio.FieldType.String, 30);
            fields.Add("CASHSEIRA", "Σειρά", EvriRio.FieldType.Numeric, 2);
            fields.Add("CASHNUMBER", "Αριθμός", EvriRio.FieldType.Numeric, 8);
            fields.Add("CASHDATE", "Ημ/νία", EvriRio.FieldType.Date, 10);
            fields.Add("CASHTIME", "Ώρα", EvriRio.FieldType.String, 5);
            fields.Add("CASHAMT", "Ποσό κίνησης", EvriRio.FieldType.Numeric, 15,2);
            fields.Add("AMOUNT_COVERED", "Ποσό κάλυψης", EvriRio.FieldType.Numeric, 15, 2);
            fields.Add("SUB_COVERED", "Κ.Αξία κάλυψης", EvriRio.FieldType.Numeric, 15, 2);
            fields.Add("TAX_COVERED", "ΦΠΑ κάλυψης", EvriRio.FieldType.Numeric, 15, 2);
            
            // The unique key is customer plus LINENO, so LINENO numbers payoff rows per customer.
            // k1 and k2 find rows from the sale side or the cash side.
            indexes.Add("pk", new string[] { "CUSTNO", "LINENO" }, true);
            indexes.Add("k1", new string[]{"INVCODE", "INVSEIRA", "INVNO" });   
            indexes.Add("k2", new string[]{"CASHCODE", "CASHSEIRA", "CASHNUMBER" });   

            captionFieldNames = new string[] { "CUSTNO", "LINENO" };
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("INVCODE", "Παρ", 4, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("INVSEIRA", "Σ", 2, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("INVNO", "Α/Α", 8, 0, System.Windows.Forms.HorizontalAlignment.Right));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("CASHCODE", "Παρ", 4, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("CASHDATE", "Ημ/νία", 10, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("CASHSEIRA", "Σ", 2, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("CASHNUMBER", "Α/Α", 8, 0, System.Windows.Forms.HorizontalAlignment.Right));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("AMOUNT_COVERED", "Ποσό", 12, 2, System.Windows.Forms.HorizontalAlignment.Right));
            // Rows are captioned and ordered by the same two columns as the key.
            lookupOrder = "CUSTNO, LINENO";
            #endregion
        }
        #endregion Constructors..

        #region Overrides..

        /// <summary>
        /// This is the factory for row objects, so rows from this table are built as SalePayoffRec.
        /// </summary>
        public override object Create()
        {
            return new SalePayoffRec(this);
        }
        #endregion Overrides.. 
 
    }
}
