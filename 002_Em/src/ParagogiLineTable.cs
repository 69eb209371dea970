/*
 * Defines one line of a production document and the table that stores these lines. ParagogiLineRec
 * exposes typed properties, and each reads or writes one named column. ParagogiLineTable declares
 * the "partran" schema: links to the master document and the item, foreign references and
 * code-list lookups per column, field sizes, indexes and lookup grid columns. ParagogiRec uses
 * this table as its lines table, reaching the header through the "mast" relation and the item
 * through "item". After a structure migration, the table numbers LINENO per document once, for
 * data where no line has a number yet.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;


namespace Em
{
    //----------------------------------------------------
    public class ParagogiLineRec : Record
    {
        /// <summary>
        /// The constructor calls Clear, so a new line starts in the cleared state the Record base
        /// defines instead of holding leftover values.
        /// </summary>
        public ParagogiLineRec(Table table): base(table) {
            Clear();
        }


//============================= FIELD PROPERTIES ===============================
//--------------------------------------------------------------------
        public string InvCode { 
            // Every property passes a column name string that must match a name added in
            // ParagogiLineTable's fields list exactly; for example the date is "INVDTE", not
            // "INVDATE".
            get { return base.strField("INVCODE"); }
            set { base.setField("INVCODE", value); }
        }
        public int Seira { 
            get { return base.intField("SEIRA"); }
            set { base.setField("SEIRA", value); }
        }
        public int InvNo { 
            get { return base.intField("INVNO"); }
            set { base.setField("INVNO", value); }
        }
        public int LineNo { 
            get { return base.intField("LINENO"); }
            set { base.setField("LINENO", value); }
        }
        public DateTime InvDate { 
            get { return base.dateField("INVDTE"); }
            set { base.setField("INVDTE", value); }
        }

        public string ApXvros {
            get { return base.strField("APXVROS"); }
            set { base.setField("APXVROS", value); }
        }
        public string SalesMan {
            get { return base.strField("SALESMN"); }
            set { base.setField("SALESMN", value); }
        }
        public string Territory {
            get { return base.strField("TERR"); }
            set { base.setField("TERR", value); }
        }
        public string Dromologio {
            get { return base.strField("DROM"); }
            set { base.setField("DROM", value); }
        }
        public string Item { 
            get { return base.strField("ITEM"); }
            set { base.setField("ITEM", value); }
        }
        public string Descrip { 
            get { return base.strField("DESCRIP"); }
            set { base.setField("DESCRIP", value); }
        }
        public decimal Price { 
            get { return base.decField("PRICE"); }
            set { base.setField("PRICE", value); }
        }
        public decimal Qty { 
            get { return base.decField("QTY"); }
            set { base.setField("QTY", value); }
        }
        public decimal QtyConverted { 
            // QtyConverted is stored in column QTY1. ParagogiRec.ConvertQty raises it toward Qty,
            // and IsFullyConverted compares the two.
            get { return base.decField("QTY1"); }
            set { base.setField("QTY1", value); }
        }
        public decimal ExtPrice { 
            get { return base.decField("EXTPRICE"); }
            set { base.setField("EXTPRICE", value); }
        }
        public string Reference { 
            get { return base.strField("REFERENCE"); }
            set { base.setField("REFERENCE", value); }
        }
        public string LotId {
            get { return base.strField("LOT_ID"); }
            set { base.setField("LOT_ID", value); }
        }
        public string SerialNumsList {
            get { return base.strField("SERIALNUMS_LIST"); }
            set { base.setField("SERIALNUMS_LIST", value); }
        }
        public string Shelf {
            get { return base.strField("SHELF"); }
            set { base.setField("SHELF", value); }
        }
        public decimal Weight {
            get { return base.decField("WEIGHT"); }
            set { base.setField("WEIGHT", value); }
        }
        public decimal Volume {
            get { return base.decField("VOLUME"); }
            set { base.setField("VOLUME", value); }
        }
        public string Notes { 
            get { return base.strField("NOTES"); }
            set { base.setField("NOTES", value); }
        }        
        public string DimColor {
            get { return base.strField("DIM_COLOR"); }
            set { base.setField("DIM_COLOR", value); }
        }
        public string DimSize {
            get { return base.strField("DIM_SIZE"); }
            set { base.setField("DIM_SIZE", value); }
        }
        public string Dim3D {
            get { return base.strField("DIM_3D"); }
            set { base.setField("DIM_3D", value); }
        }       

    //============== RELATED RECORD PROPERTIES ====================

        public ItemRec RelatedItem { get { return (ItemRec)this.getRelatedModel("item"); }} 
        /// <summary>
        /// RelatedItem and RelatedMaster resolve the relations named "item" and "mast" declared in
        /// the table constructor, and cast the result to the record type of that table.
        /// </summary>
        public ParagogiRec RelatedMaster { get { return (ParagogiRec)this.getRelatedModel("mast"); }}       

    }

    //---------------------------------------------
    public class ParagogiLineTable: Table
    {
        //------------------------------
        public ParagogiLineTable(DatabaseWithTables database): base(database) {
            // The name "partran" must equal what ParagogiRec.onGetLinesTableName returns, or the
            // header will not find its lines.
            this.name = "partran";  
            this.caption = "Γραμμές παραστατικών παραγωγής";

            // The master link joins on three columns, INVCODE, SEIRA and INVNO, which together
            // form the key of a production document.
            Relation rel = new Relation("parmast", "mast", "Παραστατικό", "");
            rel.Links.Add("INVCODE");
            rel.Links.Add("SEIRA");
            rel.Links.Add("INVNO");
            this.relations.Add(rel);
            // This single-column relation joins ITEM to the item table and backs RelatedItem.
            this.relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));

            // Each foreign reference ties a column to the record type of another table. All six
            // pass the same false, false and null arguments.
            this.foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "APXVROS", false, false, null));
            this.foreignReferences.Add(new ForeignReference(this, typeof(ParagogiTypeArtablRec), "INVCODE", false, false, null));
            this.foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, false, null));
            this.foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionColorArtablRec), "DIM_COLOR", false, false, null));
            this.foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionSizeArtablRec), "DIM_SIZE", false, false, null));
            this.foreignReferences.Add(new ForeignReference(this, typeof(ItemDimension3dArtablRec), "DIM_3D", false, false, null));

            // Sub-table relations map a column to a code list identified by a Pin value. CLASS is
            // mapped here even though the record has no property for it.
            this.subTableRelations.Add(new SubTableRelation("INVCODE", Pin.ParagogiTypes));
            this.subTableRelations.Add(new SubTableRelation("TERR", Pin.Territories));
            this.subTableRelations.Add(new SubTableRelation("DROM", Pin.Dromologia));
            this.subTableRelations.Add(new SubTableRelation("CLASS", Pin.ItemClasses));
            this.subTableRelations.Add(new SubTableRelation("APXVROS", Pin.Warehouses));
            this.subTableRelations.Add(new SubTableRelation("DIM_COLOR", Pin.ItemColors));
            this.subTableRelations.Add(new SubTableRelation("DIM_SIZE", Pin.ItemSizes));
            this.subTableRelations.Add(new SubTableRelation("DIM_3D", Pin.Item3dDim)); 

            // Arguments are column name, caption, type, width and decimals; for example PRICE is
            // 15 wide with 4 decimals and QTY keeps 3 decimals.
            this.fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4, 0);
            this.fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2, 0);
            this.fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8, 0);
            this.fields.Add("LINENO", "Αρ.γραμμής", FieldType.Numeric, 3, 0);
            this.fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10, 0);
            this.fields.Add("APXVROS", "Αποθηκευτικός χώρος", FieldType.String, 4, 0);
            this.fields.Add("PONUM", "", FieldType.String, 20, 0);
            this.fields.Add("TERR", "Περιοχή", FieldType.String, 4, 0);
            this.fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4, 0);
            this.fields.Add("CLASS", "", FieldType.String, 4, 0);
            this.fields.Add("ITEM", "Κωδ.Είδους", FieldType.String, 32, 0);
            this.fields.Add("ITEM2", "Κωδ.Είδους 2", FieldType.String, 18, 0);
            this.fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250, 0);
            this.fields.Add("DESCRIP2", "Περιγραφή 2 (Αγγλ)", FieldType.String, 250, 0);
            this.fields.Add("PRICE", "", FieldType.Numeric, 15, 4);
            this.fields.Add("QTY", "", FieldType.Numeric, 15, 3);
            this.fields.Add("QTY1", "", FieldType.Numeric, 15, 3);
            this.fields.Add("EXTPRICE", "", FieldType.Numeric, 15, 4);
            this.fields.Add("REFERENCE", "Αναφορά", FieldType.String, 100, 0);
            this.fields.Add("LOT_ID", "Αρ. Παρτίδας", FieldType.String, 18, 0);
            // 1024 * 4 gives room for 4096 characters of comma-separated serial numbers.
            this.fields.Add("SERIALNUMS_LIST", "Σειριακοί αριθμοί (με κόμμα)", FieldType.String, 1024 * 4, 0);
            this.fields.Add("SHELF", "Ράφι", FieldType.String, 12, 0);
            this.fields.Add("WEIGHT", "Βάρος", FieldType.Numeric, 15, 4);
            this.fields.Add("VOLUME", "Ογκος", FieldType.Numeric, 15, 4);
            this.fields.Add("DIM_COLOR", "Χρώμα", FieldType.String, 4, 0);
            this.fields.Add("DIM_SIZE", "Μέγεθος", FieldType.String, 4, 0);
            this.fields.Add("DIM_3D", "Διαστ.3", FieldType.String, 4, 0);
            this.fields.Add("NOTES", "Σχόλια γραμμής", FieldType.String, 1024 * 4, 0);
    
            // The unique key adds LINENO to the three document columns, so lines of one document
            // must carry distinct line numbers.
            this.indexes.Add("pk", new string[] {"INVCODE", "SEIRA", "INVNO", "LINENO"}, true);
            this.indexes.Add("k1", "ITEM", false);
            this.indexes.Add("k2", "INVDTE", false);

            this.lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
            // Numeric columns pass -1 and right alignment, while text columns use the shorter
            // constructor.
            this.lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right));
            this.lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18));
            this.lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
            this.lookupColumns.Add(new QuarofenGridColumn("QTY", "Ποσότ.", 12, -1, HorizontalAlignment.Right));
            this.lookupColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, -1, HorizontalAlignment.Right));
            this.lookupColumns.Add(new QuarofenGridColumn("EXTPRICE", "Σύνολο", 12, -1, HorizontalAlignment.Right));
            // Lookups list the newest document dates first.
            this.lookupOrder = "INVDTE DESC";
        }

        //-----------------------------------
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion) {
            // This runs after every structure migration whatever the versions, because
            // migrateLineNo itself decides whether there is work to do.
            migrateLineNo();
        }

        //----------------------------------------
        private void migrateLineNo() {
            //Προσθήκη Lineno στον παραγωγο
            if (base.Count("lineNo > 0") > 0) return;

            // A single transaction covers the renumbering of every document. The guard above means
            // it runs only while no line anywhere has a positive lineNo.
            database.Driver.BeginTransaction();            
            try {
                // LoadIdentities on the master table gives the key values of each production
                // document, and each key selects that document's lines.
                List<PrimaryKey> ix = ((EmDatabase)database).Paragogi.LoadIdentities();
                foreach (PrimaryKey id in ix) {
                    // Key values go through the driver's formatting, so text is quoted and numbers
                    // are written in the form the database expects.
                    string where = "INVCODE = " + database.Driver.FormatString(Cv.ToString(id["INVCODE"])) + 
                        " AND SEIRA = " + database.Driver.FormatDecimal(Cv.ToInteger(id["SEIRA"])) + 
                        " AND INVNO = " + database.Driver.FormatDecimal(Cv.ToInteger(id["INVNO"]));
                    // The lines are loaded before MassDelete, because after the delete this list
                    // is the only copy. They are then reinserted with LINENO 1, 2, 3 and so on in
                    // load order; three lines become 1, 2 and 3.
                    ModelList list = base.LoadMany(where);
                    base.MassDelete(where);
                    int lineno = 1;
                    foreach(Record rec in list){
                        rec["LINENO"] = lineno++;
                        rec.Insert();
                    }
                }
                database.Driver.CommitTransaction();
            } catch {
                // Any exception undoes the whole run and is not rethrown. Lines then keep lineNo
                // 0, so the guard lets the next migration try again.
                database.Driver.RollbackTransaction();
            }
        }

        //------------------------------
        public override object Create() {
            // Create is the factory the Table base uses to build records of this table, which lets
            // ParagogiRec cast its lines to ParagogiLineRec.
            return new ParagogiLineRec(this);
        }
    }
}
