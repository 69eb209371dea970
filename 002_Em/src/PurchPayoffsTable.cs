/*
 * Sets up the purchase payoffs table "apmastPayoffs". Each row pairs one purchase document with
 * one payment document and carries the covered amounts. The constructor links a row to its vendor,
 * to the purchase transaction and to the payment record, then declares the columns, indexes and
 * lookup grid. Create returns PurchPayoffRec rows.
 */
using Em.Artabl;

namespace Em
{
    public class PurchPayoffsTable : EvriRio.Table
    {
        #region Constructors..

        public PurchPayoffsTable(EvriRio.DatabaseWithTables database)
            : base(database)
        {
            #region init..

            name = "apmastPayoffs";
            caption = "Αξοφλήσεις Αγορών";
            relations.Add(new EvriRio.Relation("apvend", "vend", "Προμηθευτής", "", "VENDNO"));
            // In the two-argument Links.Add, the first name is this table's column and the second
            // is the target's, so INVSEIRA here joins aptran's SEIRA.
            EvriRio.Relation relation = new EvriRio.Relation("aptran", "txn", "Αγορά", string.Empty);
            relation.Links.Add("INVCODE", "INVCODE");
            relation.Links.Add("INVSEIRA", "SEIRA");
            relation.Links.Add("INVNO", "INVNO");
            relations.Add(relation);
            // The payment relation reuses the same variable. CASHSEIRA and CASHNUMBER map to SEIRA
            // and NUMBER in apcass.
            relation = new EvriRio.Relation("apcass", "cash", "Πληρωμή", string.Empty);
            relation.Links.Add("CASHCODE", "CASHCODE");
            relation.Links.Add("CASHSEIRA", "SEIRA");
            relation.Links.Add("CASHNUMBER", "NUMBER");
            relations.Add(relation);
            // INVCODE takes its codes from the purchase types, and CASHCODE from the payment
            // types.
            subTableRelations.Add(new EvriRio.SubTableRelation("INVCODE", Pin.PurchTypes));
            subTableRelations.Add(new EvriRio.SubTableRelation("CASHCODE", Pin.PaymentTypes));
            
            fields.Add("VENDNO", "Κωδ.Προμηθευτή", EvriRio.FieldType.String, 20);       
            fields.Add("LINENO", "Α/Α", EvriRio.FieldType.Numeric, 10);
            // The INV and CASH column groups mirror each other, one set per linked document, with
            // code, title, seira, number, date, time and amount.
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
            // The three covered amounts are declared with the same width and decimals as INVAMT
            // and CASHAMT.
            fields.Add("AMOUNT_COVERED", "Ποσό κάλυψης", EvriRio.FieldType.Numeric, 15, 2);
            fields.Add("SUB_COVERED", "Κ.Αξία κάλυψης", EvriRio.FieldType.Numeric, 15, 2);
            fields.Add("TAX_COVERED", "ΦΠΑ κάλυψης", EvriRio.FieldType.Numeric, 15, 2);
            
            // The unique key is vendor plus LINENO, so LINENO numbers the payoff rows within one
            // vendor. k1 and k2 let rows be found from either the purchase side or the payment
            // side.
            indexes.Add("pk", new string[] { "VENDNO", "LINENO" }, true);
            indexes.Add("k1", new string[]{"INVCODE", "INVSEIRA", "INVNO" });   
            indexes.Add("k2", new string[]{"CASHCODE", "CASHSEIRA", "CASHNUMBER" });   

            captionFieldNames = new string[] { "VENDNO", "LINENO" };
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
            lookupOrder = "VENDNO, LINENO";
            #endregion
        }
        #endregion Constructors..

        #region Overrides..

        /// <summary>
        /// This is the factory for row objects, so rows read from this table come back as
        /// PurchPayoffRec.
        /// </summary>
        public override object Create()
        {
            return new PurchPayoffRec(this);
        }
        #endregion Overrides.. 
 

    }
}
