/*
 * Holds PurchLineRec, a record for one purchase line, and PurchLineTable, the schema of the
 * "aptran" table that creates those records. PostImport takes the posting signs and update flags
 * from the line's document type, reached through the "invcode" relation, and puts them into an
 * ItemPostingStrategy. It then fills in the line's item, warehouse, date, quantity and value and
 * runs the strategy forwards or backwards. After a structure migration the table first renumbers
 * lines whose LINENO is missing. Then, only when moving from version 53 or lower to 54 or higher,
 * it prefixes document codes above '50' with 'Ω'.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;


namespace Em
{
    //-------------------------------------
    public class PurchLineRec : SaleLinePurchLineBaseRec
    {
        public PurchLineRec(Table table)
            : base(table)
        {
            // Clear runs after the base constructor has bound the record to its table.
            Clear();
        }
        //-------------------------------------
        #region Fields
        public string VendNo
        {
            get { return strField("VENDNO"); }
            set { setField("VENDNO", value); }
        }
        #endregion

       //-------------------------------------
        #region Related records
        public PurchTypeArtablRec RelatedInvCode
        {
            // The name "invcode" must match the relation declared in PurchLineTable's constructor,
            // which filters artabl on PIN_CODE='AGR'. PostImport treats a null result as an
            // unknown document code and throws.
            get { return (PurchTypeArtablRec)getRelatedModel("invcode"); }
        }
        public PurchRec RelatedMaster
        {
            // Resolves the "mast" relation, which joins apmast on INVCODE, SEIRA and INVNO.
            get { return (PurchRec)getRelatedModel("mast"); }
        }
        #endregion
       //-------------------------------------
        #region Posting
        public void PostImport(bool forwards)
        {
            // The log entry is written before any check, so attempts that later throw are still
            // recorded together with their direction.
            QuarofenLog.Info("Posting Import " + InvCode + "-" + Cv.ToString(InvNo) + " " + (forwards ? "forwards" : "backwards"));

            //--------
            if (RelatedInvCode == null)
                throw new Exception("PostExport: Ο κωδικός παρ/κού '" + InvCode + "' δεν βρέθηκε");

            //--------
            ItemPostingStrategy strategy = new ItemPostingStrategy((EmDatabase)table.Database);
            // Marks the movement as not outbound, since this posts a purchase line.
            strategy.IsOutboundTxn = false;


            // Each of the seven groups below copies one sign and two flags, one for quantity and
            // one for value, from the document type, so the document type alone decides which
            // balances change and in which direction.
            strategy.ApografiSign = RelatedInvCode.ApografiPostingSign;
            strategy.UpdateApografiQty = RelatedInvCode.ApografiPostingItemsQty;
            strategy.UpdateApografiVal = RelatedInvCode.ApografiPostingItemsValue;

            strategy.OfferSign = RelatedInvCode.OfferPostingSign;
            strategy.UpdateOfferQty = RelatedInvCode.OfferPostingItemsQty;
            strategy.UpdateOfferVal = RelatedInvCode.OfferPostingItemsValue;

            strategy.OrderSign = RelatedInvCode.OrderPostingSign;
            strategy.UpdateOrderQty = RelatedInvCode.OrderPostingItemsQty;
            strategy.UpdateOrderVal = RelatedInvCode.OrderPostingItemsValue;

            strategy.DelApSign = RelatedInvCode.DelApPostingSign;
            strategy.UpdateDelApQty = RelatedInvCode.DelApPostingItemsQty;
            strategy.UpdateDelApVal = RelatedInvCode.DelApPostingItemsValue;

            strategy.LianikiSign = RelatedInvCode.LianikiPostingSign;
            strategy.UpdateLianikiQty = RelatedInvCode.LianikiPostingItemsQty;
            strategy.UpdateLianikiVal = RelatedInvCode.LianikiPostingItemsValue;

            strategy.XondrikiSign = RelatedInvCode.XondrikiPostingSign;
            strategy.UpdateXondrikiQty = RelatedInvCode.XondrikiPostingItemsQty;
            strategy.UpdateXondrikiVal = RelatedInvCode.XondrikiPostingItemsValue;

            // The import/export group is fed from the document type's Eisagogi settings.
            strategy.ImportExportSign = RelatedInvCode.EisagogiPostingSign;
            strategy.UpdateImportExportQty = RelatedInvCode.EisagogiPostingItemsQty;
            strategy.UpdateImportExportVal = RelatedInvCode.EisagogiPostingItemsValue;

            //--------
            strategy.Item = this.Item;
            strategy.ApXvros = this.ApXvros;
            strategy.LotId = string.Empty;
            strategy.SerialNumsList = string.Empty;
            strategy.DimColor = string.Empty;
            strategy.DimSize   = string.Empty;
            strategy.Dim3D = string.Empty;
            strategy.TxnDate = InvDate;
            strategy.TxnQty = Qty;
            strategy.TxnExtPrice = ExtPrice;
            // The same ExtPrice is passed both as the plain value and as the Epibared value.
            strategy.TxnExtPriceEpibared = ExtPrice;

            //--------
            decimal txnId = 9911001199;
            // txnId starts at a fixed value and is passed by reference; whatever Run writes back
            // is not used after the call.
            strategy.Run(forwards, ref txnId);
        }
        #endregion
    }
    //-------------------------------------
    public class PurchLineTable : Table
    {
        public PurchLineTable(DatabaseWithTables database)
            : base(database)
        {
            // Physical table name, which migrations use in their counts and mass updates.
            name = "aptran";
            caption = "Γραμμές αγορών";

            // Relations
            relations.Add(new Relation("artabl", "invcode", "Παραστατικό",
                "PIN_CODE='AGR'",
                "INVCODE", "PA_CODE"));

            // Joins apmast on the three document columns that also lead this table's pk, so each
            // line resolves to its own document.
            Relation rel = new Relation("apmast", "mast", "Παραστατικό", "");
            rel.Links.Add("INVCODE");
            rel.Links.Add("SEIRA");
            rel.Links.Add("INVNO");
            relations.Add(rel);
            
            relations.Add(new Relation("arinvt", "item", "Είδος", "",
            "ITEM"));

            relations.Add(new Relation("apvend", "vend", "Προμηθευτής", "",
                "VENDNO"));

            // Sub table relations
            subTableRelations.Add(new SubTableRelation("INVCODE", Pin.PurchTypes));
            // Each of these maps a column of the line to the Pin list whose entries are valid
            // codes for it.
            subTableRelations.Add(new SubTableRelation("SALESMN", Pin.Salesmen));
            subTableRelations.Add(new SubTableRelation("TERR", Pin.Territories));
            subTableRelations.Add(new SubTableRelation("DROM", Pin.Dromologia));
            subTableRelations.Add(new SubTableRelation("CLASS", Pin.ItemClasses));
            subTableRelations.Add(new SubTableRelation("APXVROS", Pin.Warehouses));
            subTableRelations.Add(new SubTableRelation("CATEGORY", Pin.ItemCategories));
            subTableRelations.Add(new SubTableRelation("DIM_COLOR", Pin.ItemColors));
            subTableRelations.Add(new SubTableRelation("DIM_SIZE", Pin.ItemSizes));
            subTableRelations.Add(new SubTableRelation("DIM_3D", Pin.Item3dDim));

            // Foreign references
            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "APXVROS", false, false));
            // Only the VendorRec reference passes true as the fifth argument, unlike the
            // references on the other columns.
            foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", false, true));
            foreignReferences.Add(new ForeignReference(this, typeof(PurchTypeArtablRec), "INVCODE", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionColorArtablRec), "DIM_COLOR", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionSizeArtablRec), "DIM_SIZE", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemDimension3dArtablRec), "DIM_3D", false, false));

            // Fields
            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
            fields.Add("LINENO", "Αρ.γραμμής", FieldType.Numeric, 3);
            fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
            fields.Add("PONUM", "", FieldType.String, 20);
            fields.Add("SALESMN", "Πωλητής", FieldType.String, 4);
            fields.Add("TERR", "Περιοχή", FieldType.String, 4);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            fields.Add("CLASS", "", FieldType.String, 4);
            fields.Add("VENDNO", "Κωδ.Προμ/τή", FieldType.String, 20);
            fields.Add("ITEM", "Κωδ.Είδους", FieldType.String, 32);
            fields.Add("ITEM2", "Κωδ.Είδους 2", FieldType.String, 18);
            fields.Add("BARCODE", "BARCODE", FieldType.String, 30);
            fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250);
            fields.Add("DESCRIP2", "Περιγραφή 2 (Αγγλ)", FieldType.String, 250);
            // Discounts hold 11 digits with 8 decimals, which is more precision than prices (4) or
            // quantities (3).
            fields.Add("DISC", "Εκπτωση", FieldType.Numeric, 11, 8);
            fields.Add("DISC2", "Εκπτωση 2", FieldType.Numeric, 11, 8);
            fields.Add("TAXCODE", "ΦΠΑ", FieldType.String, 1);
            fields.Add("COST", "", FieldType.Numeric, 15, 4);
            fields.Add("PRICE", "", FieldType.Numeric, 15, 4);
            fields.Add("QTY", "", FieldType.Numeric, 15, 3);
            fields.Add("QTY1", "", FieldType.Numeric, 15, 3);
            fields.Add("EXTPRICE", "", FieldType.Numeric, 15, 4);
            fields.Add("PROM", "", FieldType.Numeric, 5, 2);
            fields.Add("FPITEM", "Αξία ΦΠΑ γραμμής", FieldType.Numeric, 13, 4);
            fields.Add("APXVROS", "Αποθηκευτικός χώρος", FieldType.String, 4);
            fields.Add("CATEGORY", "Κατηγορία είδους", FieldType.String, 4);
            fields.Add("DISCAMT", "Ποσό έκπτωσης", FieldType.Numeric, 15, 4);
            fields.Add("REFERENCE", "Αναφορά", FieldType.String, 30);
            fields.Add("LOT_ID", "Αρ. Παρτίδας", FieldType.String, 18);
            // Stores serial numbers as one comma-separated string of up to 4096 characters.
            fields.Add("SERIALNUMS_LIST", "Σειριακοί αριθμοί (με κόμμα)", FieldType.String, 4096);
            fields.Add("SHELF", "Ράφι", FieldType.String, 12);
            fields.Add("WEIGHT", "Βάρος", FieldType.Numeric, 15, 4);
            fields.Add("VOLUME", "Ογκος", FieldType.Numeric, 15, 4);
            fields.Add("DIM_COLOR", "Χρώμα", FieldType.String, 4);
            fields.Add("DIM_SIZE", "Μέγεθος", FieldType.String, 4);
            fields.Add("DIM_3D", "Διαστ.3", FieldType.String, 4);
            fields.Add("IS_KENO", "Είναι κενό Κάβας", FieldType.Numeric, 1);
            fields.Add("NOTES", "Σχόλια γραμμής", FieldType.String, 4096);

            // Indexes
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO", "LINENO" }, true);
            // Secondary indexes for searches by item, vendor and date; only pk is unique.
            indexes.Add("k1", "ITEM", false);
            indexes.Add("k2", "VENDNO", false);
            indexes.Add("k3", "INVDTE", false);
          
            // Lookup fields
            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right, null));
            lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("QTY", "Ποσότ.", 12, -1, HorizontalAlignment.Right, null));
            lookupColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, -1, HorizontalAlignment.Right, null));
            lookupColumns.Add(new QuarofenGridColumn("EXTPRICE", "Σύνολο", 12, -1, HorizontalAlignment.Right, null));
            lookupOrder = "INVDTE DESC";
        }
        #region Overrides for migration
        /// <summary>
        /// Both migrations run after every structure migration, and each one decides for itself
        /// whether there is anything to do.
        /// </summary>
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            migrateLineNo();
            migrateImportExportInvCodes(existingVersion, targetVersion);
        }

        private void migrateLineNo()
        {
            // If no row has LINENO 0 or NULL, the method returns without opening a transaction.
            if (Count("(lineNo = 0) OR (lineNo IS NULL)") == 0)
                return; // Migration not needed

            // All deletes, re-inserts and the final update share this one transaction, so a
            // failure part way through can undo the lines already deleted.
            database.Driver.BeginTransaction();
            try
            {
                foreach (PrimaryKey primaryKey in ((EmDatabase)Database).Purchases.LoadIdentities())
                {
                    // For INVCODE 'A1', SEIRA 1 and INVNO 25 this builds INVCODE = 'A1' AND SEIRA
                    // = 1 AND INVNO = 25, with each value formatted by the database driver.
                    string where = "INVCODE = " + database.Driver.FormatString(Cv.ToString(primaryKey["INVCODE"])) +
                        " AND SEIRA = " + database.Driver.FormatDecimal(Cv.ToInteger(primaryKey["SEIRA"])) +
                        " AND INVNO = " + database.Driver.FormatDecimal(Cv.ToInteger(primaryKey["INVNO"]));

                    // The lines are loaded into memory before MassDelete removes them; if the two
                    // steps were swapped, the document's lines would be lost.
                    ModelList lines = LoadMany(where);
                    MassDelete(where);

                    // Numbering restarts at 1 for each document and covers all of its lines,
                    // including lines that already had a LINENO. For example, three lines get 1, 2
                    // and 3 in the order LoadMany returned them.
                    int lineNo = 1;
                    foreach (Record rec in lines)
                    {
                        rec["LINENO"] = lineNo++;
                        // The old rows are inserted again rather than updated, because LINENO is
                        // part of the unique pk and the old rows have already been deleted.
                        rec.Insert();
                    }
                }
                //Catch-all update. Update records with lineNo = null or 0
                //At this point, all remaining rows contain null values in the PK fields
                MassUpdate("LINENO = 1", "(lineNo = 0) OR (lineNo IS NULL)");
                database.Driver.CommitTransaction();
            }
            catch
            {
                // On any exception every delete and insert done so far is rolled back, so the
                // table stays as it was before the method ran.
                database.Driver.RollbackTransaction();
            }
        }

        private void migrateImportExportInvCodes(int existingVersion, int targetVersion)
        {
            // Runs only on a migration that crosses from version 53 or lower to 54 or higher. If
            // any INVCODE already ends in 'Ω51', the prefix is not applied a second time.
            if (existingVersion <= 53 && targetVersion >= 54 && Count("INVCODE LIKE '%Ω51'") == 0)
            {
                // The concatenation SQL comes from the driver, so it suits the database in use. As
                // a string comparison, a code such as '51' passes > '50' and becomes 'Ω51'.
                MassUpdate(
                    "INVCODE = " + database.Driver.GenerateConcatenationExpression("'Ω'", "INVCODE"),
                    "INVCODE > '50'");
            }
        }
        #endregion
        //-------------------------------------
        #region Creation
        public override object Create()
        {
            // Every record this table creates is a PurchLineRec bound to it, so the casts in its
            // related-record properties work against this schema.
            return new PurchLineRec(this);
        }//Create
        #endregion
    }
    //-------------------------------------
}
