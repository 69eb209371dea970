/*
 * Sets up the schema of the correction-line table "cortran". It declares relations to the master
 * document and to the item, foreign references and sub-table lookups for the code columns, the
 * column list, the indexes, and the columns and order of the lookup grid. All of this is filled
 * once in the constructor into collections inherited from the base table. Create then hands out
 * CorrectionLineRec objects, which is what lets CorrectionRec cast the rows of its "Lines" list to
 * that type.
 */
using Em.Artabl.Records;
using Em.Artabl;

namespace Em
{
    public class CorrectionLinesTable : EvriRio.Table
    {
        #region Constructors..

        public CorrectionLinesTable(EvriRio.DatabaseWithTables database)
            : base(database)
        {
            #region init..

            // This name must match what CorrectionRec.onGetLinesTableName returns, because the
            // master finds its lines by this string.
            name = "cortran";
            caption = "Γραμμές παραστατικών διορθώσεων";
            // The relation named "mast" points to cormast and backs
            // CorrectionLineRec.RelatedMaster. It joins on INVCODE, SEIRA and INVNO, the same
            // three values onSetLineInheritedFields copies from the master into each line.
            EvriRio.Relation masterRelation = new EvriRio.Relation("cormast", "mast", "Παραστατικό", "");
            masterRelation.Links.Add("INVCODE");
            masterRelation.Links.Add("SEIRA");
            masterRelation.Links.Add("INVNO");
            relations.Add(masterRelation);
            // The "item" relation joins ITEM to arinvt and backs CorrectionLineRec.RelatedItem.
            relations.Add(new EvriRio.Relation("arinvt", "item", "Είδος", "", "ITEM"));
            
            // Each foreign reference ties a code column to the record type it refers to. The three
            // dimension references below follow the same pattern.
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(ItemRec), "ITEM", false, false)); 
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(WarehouseArtablRec), "APXVROS", false, false));
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(CorrectionTypeArtablRec), "INVCODE", false, false)); 
            
            // Χαρακτηριστικά...
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(ItemDimensionColorArtablRec), "DIM_COLOR", false, false));
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(ItemDimensionSizeArtablRec), "DIM_SIZE", false, false));
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(ItemDimension3dArtablRec), "DIM_3D", false, false));

            // SubTables...
            subTableRelations.Add(new EvriRio.SubTableRelation("INVCODE", Pin.CorrectionTypes));
            // APXVROS and the three dimension columns each take their allowed codes from a
            // sub-table chosen by a Pin value. INVCODE above uses Pin.CorrectionTypes, which is
            // also what CorrectionRec.InvCodePin returns, so header and lines draw document codes
            // from one list.
            subTableRelations.Add(new EvriRio.SubTableRelation("APXVROS", Pin.Warehouses));
            subTableRelations.Add(new EvriRio.SubTableRelation("DIM_COLOR", Pin.ItemColors));
            subTableRelations.Add(new EvriRio.SubTableRelation("DIM_SIZE", Pin.ItemSizes));
            subTableRelations.Add(new EvriRio.SubTableRelation("DIM_3D", Pin.Item3dDim));
            
            // These column names must match the strings used by CorrectionLineRec's properties,
            // for example QTY1 for QtyConverted and INVDTE for InvDate. Renaming a column here
            // without changing the property would break that property.
            fields.Add("INVCODE", "Παρ/κό", EvriRio.FieldType.String, 4);        
            fields.Add("SEIRA", "Σειρά", EvriRio.FieldType.Numeric, 2);        
            fields.Add("INVNO", "Αριθμός", EvriRio.FieldType.Numeric, 8);       
            fields.Add("LINENO", "Αρ.γραμμής", EvriRio.FieldType.Numeric, 3);      
            fields.Add("INVDTE", "Ημ/νία", EvriRio.FieldType.Date, 10);       
            fields.Add("APXVROS", "Αποθηκευτικός χώρος", EvriRio.FieldType.String, 4);      
            fields.Add("ITEM", "Κωδ.Είδους", EvriRio.FieldType.String, 32);
            fields.Add("ITEM2", "Κωδ.Είδους 2", EvriRio.FieldType.String, 18);
            fields.Add("DESCRIP", "Περιγραφή", EvriRio.FieldType.String, 250);
            fields.Add("DESCRIP2", "Περιγραφή 2 (Αγγλ)", EvriRio.FieldType.String, 250);
            fields.Add("PRICE", "", EvriRio.FieldType.Numeric, 15, 4);
            fields.Add("QTY", "", EvriRio.FieldType.Numeric, 15, 3);
            fields.Add("QTY1", "", EvriRio.FieldType.Numeric, 15, 3);
            fields.Add("EXTPRICE", "", EvriRio.FieldType.Numeric, 15, 4);
            fields.Add("REFERENCE", "Αναφορά", EvriRio.FieldType.String, 100);
            fields.Add("LOT_ID", "Αρ. Παρτίδας", EvriRio.FieldType.String, 18);
            fields.Add("SERIALNUMS_LIST", "Σειριακοί αριθμοί (με κόμμα)", EvriRio.FieldType.String, 4096);
            fields.Add("SHELF", "Ράφι", EvriRio.FieldType.String, 12);
            fields.Add("DIM_COLOR", "Χρώμα", EvriRio.FieldType.String, 4);
            fields.Add("DIM_SIZE", "Μέγεθος", EvriRio.FieldType.String, 4);
            fields.Add("DIM_3D", "Διαστ.3", EvriRio.FieldType.String, 4);
            fields.Add("NOTES", "Σχόλια γραμμής", EvriRio.FieldType.String, 4096);
            
            // The key is unique (the last argument is true). A line is identified by its document
            // key plus LINENO, so two lines of one document cannot share a line number.
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO", "LINENO" }, true );
            // k1 and k2 index the item code and the date for lookups.
            indexes.Add("k1", "ITEM" );   
            indexes.Add("k2", "INVDTE");

            lookupColumns.Add(new EvriRio.QuarofenGridColumn("INVCODE", "Παρ", 4, - 1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("INVNO", "Α/Α", 8, -1, System.Windows.Forms.HorizontalAlignment.Right));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("ITEM", "Είδος", 18, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("QTY", "Ποσότ.", 12, -1, System.Windows.Forms.HorizontalAlignment.Right));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("PRICE", "Τιμή", 12, -1, System.Windows.Forms.HorizontalAlignment.Right));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("EXTPRICE", "Σύνολο", 12, -1, System.Windows.Forms.HorizontalAlignment.Right));
            // The lookup grid lists the newest lines first by INVDTE.
            lookupOrder = "INVDTE DESC";
            #endregion
        }
        #endregion Constructors..

        #region Overrides..

        /// <summary>
        /// This is the factory for row objects. Returning CorrectionLineRec is what makes the casts
        /// in CorrectionRec.Post and onSetLineInheritedFields hold.
        /// </summary>
        public override object Create()
        {
            return new CorrectionLineRec(this);
        }
        #endregion Overrides.. 
 
    }
}
