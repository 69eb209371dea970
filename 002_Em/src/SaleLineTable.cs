/*
 * Declares the artran sales-line schema: the table name and caption, relations to the sales-type,
 * header, item and customer tables, sub-table and foreign-key references, columns, indexes and the
 * lookup grid. Create hands out SaleLineRec instances bound to this table. After a structure
 * migration, two fix-ups run in order. First, lines of documents with zero or null LINENO are
 * renumbered within their document. Then, on the step to version 54, sales codes above '50'
 * receive an 'Ω' prefix.
 */
using Em.Artabl;
using Em.Artabl.Records;
using EvriRio;
using System;

namespace Em
{
	/// <summary>
	/// Schema for artran
	/// </summary>
	public class SaleLineTable: Table
	{
		/// <summary>
		/// Ctor
		/// </summary>
		public SaleLineTable(DatabaseWithTables database)
            : base(database)
		{
			name = "artran";
			caption = "Γραμμές πωλήσεων";
			// SaleLineRec.RelatedInvCode reads this relation by its name "invcode". The
			// PIN_CODE='PVL' filter restricts which artabl rows it can match.
			relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='PVL'", "INVCODE", "PA_CODE"));
			// This relation uses a three-column link, so it is built and its Links are added one
			// by one. The columns are the header's key fields and also the first three columns of
			// the primary key below.
			var artranArmast = new Relation("armast", "mast", "Παραστατικό", "");
			artranArmast.Links.Add("INVCODE");
			artranArmast.Links.Add("SEIRA");
			artranArmast.Links.Add("INVNO");
			relations.Add(artranArmast);
			relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));
			relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
			subTableRelations.Add(new SubTableRelation("INVCODE", Pin.SaleTypes));
			subTableRelations.Add(new SubTableRelation("SALESMN", Pin.Salesmen));
			subTableRelations.Add(new SubTableRelation("TERR", Pin.Territories));
			subTableRelations.Add(new SubTableRelation("DROM", Pin.Dromologia));
			subTableRelations.Add(new SubTableRelation("CLASS", Pin.ItemClasses));
			subTableRelations.Add(new SubTableRelation("APXVROS", Pin.Warehouses));
			subTableRelations.Add(new SubTableRelation("CATEGORY", Pin.ItemCategories));
			subTableRelations.Add(new SubTableRelation("DIM_COLOR", Pin.ItemColors));
			subTableRelations.Add(new SubTableRelation("DIM_SIZE", Pin.ItemSizes));
			subTableRelations.Add(new SubTableRelation("DIM_3D", Pin.Item3dDim));
			// Of these references, only the CUSTNO one passes true as its last flag.
			foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, false));
			foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "APXVROS", false, false));
			foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, true));
			foreignReferences.Add(new ForeignReference(this, typeof(SalesTypeArtablRec), "INVCODE", false, false));
			foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionColorArtablRec), "DIM_COLOR", false, false));
			foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionSizeArtablRec), "DIM_SIZE", false, false));
			foreignReferences.Add(new ForeignReference(this, typeof(ItemDimension3dArtablRec), "DIM_3D", false, false));
			fields.Add("INVCODE","Παρ/κό" , FieldType.String, 4);
			fields.Add("SEIRA"  ,"Σειρά"  , FieldType.Numeric, 2);
			fields.Add("INVNO"  ,"Αριθμός", FieldType.Numeric, 8);
			fields.Add("LINENO" ,"Αρ.γραμμής", FieldType.Numeric, 3);
			fields.Add("INVDTE" ,"Ημ/νία" , FieldType.Date, 10);
			fields.Add("PONUM"  ,"" , FieldType.String, 20);
			fields.Add("SALESMN","Πωλητής", FieldType.String, 4);
			fields.Add("TERR"   ,"Περιοχή", FieldType.String, 4);
			fields.Add("DROM"   ,"Δρομολόγιο", FieldType.String, 4);
			fields.Add("CLASS"  ,"" , FieldType.String, 4);
			fields.Add("CUSTNO" ,"Κωδ.Πελάτη" , FieldType.String, 20);
			fields.Add("ITEM"   ,"Κωδ.Είδους" , FieldType.String, 32);
			fields.Add("ITEM2"   ,"Κωδ.Είδους 2" , FieldType.String, 18);
			fields.Add("BARCODE" ,"BARCODE" , FieldType.String, 30);
			fields.Add("DESCRIP","Περιγραφή" , FieldType.String, 250);
			fields.Add("DESCRIP2","Περιγραφή 2 (Αγγλ)" , FieldType.String, 250);
			// Both discount columns hold 11 digits with 8 decimals.
			fields.Add("DISC"   ,"Εκπτωση", FieldType.Numeric, 11, 8);
			fields.Add("DISC2"   ,"Εκπτωση 2", FieldType.Numeric, 11, 8);
			fields.Add("TAXCODE","ΦΠΑ" , FieldType.String, 1);
			fields.Add("COST"   ,"" , FieldType.Numeric, 15, 4);
			fields.Add("PRICE"  ,"" , FieldType.Numeric, 15, 4);
			fields.Add("QTY"    ,"" , FieldType.Numeric, 15, 3);
			fields.Add("QTY1"    ,"" , FieldType.Numeric, 15, 3);
			fields.Add("EXTPRICE","" , FieldType.Numeric, 15, 4);
			fields.Add("PROM"   ,"" , FieldType.Numeric, 5, 2);
			fields.Add("FPITEM"   ,"Αξία ΦΠΑ γραμμής" , FieldType.Numeric, 13, 4);
			fields.Add("APXVROS","Αποθηκευτικός χώρος" , FieldType.String, 4);
			fields.Add("CATEGORY"  , "Κατηγορία είδους", FieldType.String, 4);
			fields.Add("REFERENCE","Αναφορά", FieldType.String, 30);
			fields.Add("LOT_ID","Αρ. Παρτίδας", FieldType.String, 18);
			fields.Add("SERIALNUMS_LIST","Σειριακοί αριθμοί (με κόμμα)", FieldType.String, 4096);
			fields.Add("SHELF","Ράφι", FieldType.String, 12);
			fields.Add("WEIGHT","Βάρος", FieldType.Numeric, 15, 4);
			fields.Add("VOLUME","Ογκος", FieldType.Numeric, 15, 4);
			fields.Add("DIM_COLOR","Χρώμα", FieldType.String, 4);
			fields.Add("DIM_SIZE","Μέγεθος", FieldType.String, 4);
			fields.Add("DIM_3D","Διαστ.3", FieldType.String, 4);
			fields.Add("IS_KENO" ,"Είναι κενό Κάβας" , FieldType.Numeric, 1);
			fields.Add("NOTES"   ,"Σχόλια γραμμής", FieldType.String, 4096);
			// The primary key is unique per document and line, so rows left with LINENO 0 or null
			// are what migrateLineNo renumbers.
			indexes.Add("pk", new[]{"INVCODE", "SEIRA", "INVNO", "LINENO"},true);
			indexes.Add("k1", "ITEM",false);
			indexes.Add("k2", "CUSTNO",false);
			indexes.Add("k3", "INVDTE",false);
			lookupColumns.Add(new QuarofenGridColumn("INVCODE","Παρ",4,-1,System.Windows.Forms.HorizontalAlignment.Left));
			lookupColumns.Add(new QuarofenGridColumn("INVNO","Α/Α",8,-1,System.Windows.Forms.HorizontalAlignment.Right));
			lookupColumns.Add(new QuarofenGridColumn("ITEM","Είδος",18,-1,System.Windows.Forms.HorizontalAlignment.Left));
			lookupColumns.Add(new QuarofenGridColumn("INVDTE","Ημ/νία",10,-1,System.Windows.Forms.HorizontalAlignment.Left));
			lookupColumns.Add(new QuarofenGridColumn("QTY","Ποσότ.",12,-1,System.Windows.Forms.HorizontalAlignment.Right));
			lookupColumns.Add(new QuarofenGridColumn("PRICE","Τιμή",12,-1,System.Windows.Forms.HorizontalAlignment.Right));
			lookupColumns.Add(new QuarofenGridColumn("EXTPRICE","Σύνολο",12,-1,System.Windows.Forms.HorizontalAlignment.Right));
			// Lookups list the newest invoice dates first.
			lookupOrder = "INVDTE DESC";
		}

        /// <summary>
        /// migrateLineNo runs on every migration and returns early when it has nothing to fix. The
        /// code migration runs only for a specific version step.
        /// </summary>
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            migrateLineNo();
            migrateImportExportInvCodes(existingVersion, targetVersion);
        }
        private void migrateLineNo()
        {
            // The check skips the transaction and the full scan of sales documents when every line
            // already has a LINENO.
            if (Count("(lineNo = 0) OR (lineNo IS NULL)") == 0) { return; }
            // One transaction covers every document, so a failure undoes all renumbering done so
            // far.
            database.Driver.BeginTransaction();
            try
            {
                // Enumerate sale documents
                foreach (var key in ((EmDatabase)database).Sales.LoadIdentities(string.Empty, null))
                {
                    // The filter is built from the header's key values through the driver's
                    // formatters, for example INVCODE A1, SEIRA 1 and INVNO 42 select that
                    // document's lines.
                    var whereClause = "INVCODE = " + database.Driver.FormatString(Cv.ToString(key["INVCODE"]))
                        + " AND SEIRA = " + database.Driver.FormatDecimal(Cv.ToInteger(key["SEIRA"]))
                        + " AND INVNO = " + database.Driver.FormatDecimal(Cv.ToInteger(key["INVNO"]));
                    // The lines must be loaded before the delete below, because the re-inserted
                    // in-memory copies are the only surviving data.
                    var saleLines = LoadMany(whereClause);
                    MassDelete(whereClause);
                    int line = 1;
                    // Numbering follows LoadMany order, so three lines numbered 0, 0 and 0 become
                    // 1, 2 and 3. Documents whose lines were already numbered are renumbered as
                    // well.
                    foreach (Record line2 in saleLines) { line2["LINENO"] = line++; line2.Insert(); }
                }
                // Lines that no loaded header matched are not touched by the loop, so any still at
                // zero or null get LINENO 1.
                MassUpdate("LINENO = 1", "(lineNo = 0) OR (lineNo IS NULL)");
                database.Driver.CommitTransaction();
            }
            catch
            {
                // The error is not rethrown, so the code migration in onAfterStructureMigration
                // still runs afterwards.
                database.Driver.RollbackTransaction();
            }
        }
        private void migrateImportExportInvCodes(int existingVersion, int targetVersion)
        {
            // The step applies only when moving from version 53 or lower to 54 or higher. It is
            // skipped if any code already ends in 'Ω51', which avoids adding the prefix twice.
            if (existingVersion <= 53 && targetVersion >= 54 && Count("INVCODE LIKE '%Ω51'") == 0)
            {
                // Codes comparing greater than '50' as strings get 'Ω' prepended, so "51" becomes
                // "Ω51".
                MassUpdate("INVCODE = " + database.Driver.GenerateConcatenationExpression("'Ω'", "INVCODE"), "INVCODE > '50'");
            }
        }

		/// <summary>
		/// See <see cref="Table.Create"/>
		/// </summary>
		public override object Create() { return new SaleLineRec(this); }
	}
}
